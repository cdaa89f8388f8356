namespace GroupOffice.Common
{
    /// <summary>
    /// 채팅 첨부 정책
    /// </summary>
    public class ChatPolicy
    {
        public bool AttachSizeLimit { get; set; }
        public int MaxAttachSize { get; set; }
    }
}
