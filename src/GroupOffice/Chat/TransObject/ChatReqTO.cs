using System.Collections.Generic;
using GroupOffice.Common;

namespace GroupOffice.Chat.TransObject
{
    /// <summary>
    /// 채팅 요청 파라미터 (각 경로는 필요한 것만 읽는다, null 은 query 에서 빠진다)
    /// </summary>
    public class ChatReqTO : BaseReqTransObject
    {
        public string userSeq { get; set; }
        public List<string> members { get; set; }
        public string message { get; set; }
        public string cid { get; set; }
        public string resource { get; set; }
        public string attId { get; set; }
        public string messageId { get; set; }
        /// <summary>
        /// 대화 내역: prev (messageId 이전), next (이후), center (앞뒤)
        /// </summary>
        public string arrow { get; set; }
        public string chatType { get; set; }
        public string chatSeq { get; set; }
        public string keyword { get; set; }
        /// <summary>
        /// 첨부 목록: image / file
        /// </summary>
        public string fileType { get; set; }
        public string push { get; set; }
        public string page { get; set; }
        public string size { get; set; }
    }
}
