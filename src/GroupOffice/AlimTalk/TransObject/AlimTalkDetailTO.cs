using System;
using System.Runtime.Serialization;
using GroupOffice.Common;

namespace GroupOffice.AlimTalk.TransObject
{
    /// <summary>
    /// 공지 상세 (받은 사람 포함)
    /// </summary>
    [Serializable, DataContract]
    public class AlimTalkDetailTO : BaseTransObject
    {
        [DataMember]
        public AlimTalkData data { get; set; }
    }
}
