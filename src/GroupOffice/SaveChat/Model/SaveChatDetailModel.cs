namespace GroupOffice.SaveChat.Model
{
    /// <summary>
    /// 저장한 대화 (SaveAt: 저장 시각 yyyy-MM-ddTHH:mm:ss)
    /// </summary>
    public class SaveChatDetailModel
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string SaveAt { get; set; }
        public string Content { get; set; }
    }
}
