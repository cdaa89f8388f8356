using System.Windows;
using GroupOffice.Define;

namespace GroupOffice.Chat
{
    /// <summary>
    /// 있는 대화 (1:1, 대화방, 알림) 의 채팅창을 여는 인자.
    /// userId 는 내 계정 (여러 회사), 1:1 의 chatSeq 는 상대, 대화방은 roomSeq
    /// </summary>
    public class ChatWindowArg
    {
        public Window parent;
        public ChatWindow.ChatWindowOpenType openType;
        public ChatType chatType;
        public string chatSeq;
        public string userId;
        public string name;
        public string jobTitle;
        public string thumbNailPath;
        public string pubsubUserSeq;
    }
}
