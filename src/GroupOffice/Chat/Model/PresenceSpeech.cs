namespace GroupOffice.Chat.Model
{
    /// <summary>
    /// 대화방 알림 줄 (들어옴, 나감, 내보냄, 대화방 만들기)
    /// </summary>
    public class PresenceSpeech
    {
        public string message { get; set; }
    }
}
