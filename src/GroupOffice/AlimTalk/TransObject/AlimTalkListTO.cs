using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using GroupOffice.Common;

namespace GroupOffice.AlimTalk.TransObject
{
    /// <summary>
    /// 보낸 공지 목록 (최근 것부터, 페이지 단위)
    /// </summary>
    [Serializable, DataContract]
    public class AlimTalkListTO : BaseTransObject
    {
        [DataMember]
        public List<AlimTalkData> data { get; set; }

        [DataMember]
        public PageData page { get; set; }
    }

    /// <summary>
    /// 공지 하나 (목록과 상세)
    /// </summary>
    [Serializable, DataContract]
    public class AlimTalkData
    {
        [DataMember]
        public string messageId { get; set; }

        [DataMember]
        public string message { get; set; }

        [DataMember]
        public string regDate { get; set; }

        [DataMember]
        public string senderSeq { get; set; }

        [DataMember]
        public string senderName { get; set; }

        /// <summary>
        /// 받는 대상: 회사 이름 또는 공지 대상 이름들 (제외 대상 포함)
        /// </summary>
        [DataMember]
        public string targetName { get; set; }

        /// <summary>
        /// 받은 사람 이름 (상세에만)
        /// </summary>
        [DataMember]
        public List<string> receivers { get; set; }
    }
}
