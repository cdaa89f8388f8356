namespace GroupOffice.Chat.Model
{
    /// <summary>
    /// 대화 내역 맨 위의 "이전" 버튼 (ChatWindow.xaml 의 PreChatHistoryTemplate)
    /// </summary>
    public class PreChatHistory
    {
    }
}
