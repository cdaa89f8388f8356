namespace GroupOffice.Chat.Model
{
    /// <summary>
    /// 대화 내역 끝의 "다음" 버튼: source 는 NextChatHistoryType 이름
    /// </summary>
    public class NextChatHistory
    {
        public string source { get; set; }
    }
}
