using GroupOffice.AttchFile.Model;
using GroupOffice.Common;

namespace GroupOffice.Chat.Model
{
    /// <summary>
    /// 받은 파일
    /// </summary>
    public class LeftFileSpeech : DataContextBase
    {
        public string messageId { get; set; }
        public AttachFileFileEntity uploadFile { get; set; }
    }
}
