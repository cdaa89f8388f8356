using System.Collections.Generic;
using System.Runtime.Serialization;
using GroupOffice.Common;

namespace GroupOffice.Chat.TransObject
{
    /// <summary>
    /// 메시지 목록 (대화 내역, 검색, 첨부 목록).
    /// 대화 내역의 page: page = 첫 메시지의 위치 (가장 오래된 것이 0), total = 전체 수, lastPage = 가장 최근 메시지까지 왔으면 "true"
    /// </summary>
    [System.Serializable, DataContract]
    public class ChatHistoryTO : BaseTransObject
    {
        [DataMember]
        public List<ChatMessageTO> data { get; set; }

        [DataMember]
        public PageData page { get; set; }
    }
}
