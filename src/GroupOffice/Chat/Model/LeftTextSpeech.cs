using GroupOffice.Chat.UrlMeta;
using GroupOffice.Common;
using GroupOffice.Define;

namespace GroupOffice.Chat.Model
{
    /// <summary>
    /// 받은 메시지 (왼쪽 말풍선)
    /// </summary>
    public class LeftTextSpeech : DataContextBase
    {
        public ChatType chatType { get; set; }
        public string chatSeq { get; set; }
        public string chatUserSeq { get; set; }
        public string message { get; set; }
        public OGMeta ogMetaData { get; set; }
    }
}
