using GroupOffice.Common;

namespace GroupOffice.AlimTalk.TransObject
{
    /// <summary>
    /// 공지 보내기 (JSON body): accessTarget 이 없으면 회사 전체, 있으면 공지 대상에서 exceptionTarget 을 뺀 사람들
    /// </summary>
    public class SendPubsubReqTO : BaseReqTransObject
    {
        public string userSeq { get; set; }
        public string message { get; set; }
        public string resource { get; set; }
        public CircleData accessTarget { get; set; }
        public CircleData exceptionTarget { get; set; }
    }
}
