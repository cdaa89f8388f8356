using System.Windows;
using GroupOffice.Chat.Model;

namespace GroupOffice.Chat
{
    /// <summary>
    /// 새 대화: members 가 한 명이면 1:1, 여럿이면 아직 만들지 않은 대화방 (첫 메시지를 보낼 때 만든다)
    /// </summary>
    public class ChatNewWindowArg
    {
        public Window parent;
        public ChatMemberModel members;
    }
}
