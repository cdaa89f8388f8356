namespace GroupOffice.SaveChat.Model
{
    /// <summary>
    /// SaveChatEventHandler 가 알리는 변경 (DELETE: Param 은 id, TITLE_UPDATE: Param 은 Hashtable id/title)
    /// </summary>
    public class SaveChatEventEntity
    {
        public enum EventType
        {
            DELETE,
            TITLE_UPDATE
        }

        public EventType Action { get; set; }
        public object Param { get; set; }
    }
}
