using GroupOffice.Common;

namespace GroupOffice.AlimTalk.TransObject
{
    /// <summary>
    /// 보낸 공지 목록 요청 (page 는 0 부터)
    /// </summary>
    public class AlimTalkListReqTO : BaseReqTransObject
    {
        public string page { get; set; }
        public string size { get; set; }
    }
}
