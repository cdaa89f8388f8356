namespace GroupOffice.Chat
{
    /// <summary>
    /// 받은 알림 (pubsub) 메시지로 여는 채팅창: chatMessage 는 그 ChatMessageTO
    /// </summary>
    public class ChatPubsubRecvArg : ChatWindowArg
    {
        public object chatMessage;
    }
}
