using System.Collections.Generic;

namespace GroupOffice.Chat.Model
{
    /// <summary>
    /// 새 대화를 열 멤버들 (자신은 빼고)
    /// </summary>
    public class ChatMemberModel
    {
        public ChatMemberModel()
        {
            items = new List<ChatMemberModelItem>();
        }

        public List<ChatMemberModelItem> items { get; set; }
    }
}
