/*
 * Deserializes the chat members response. data holds the room name, the push setting as the text
 * "true" or "false", and the members as ChatMessageFrom records.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using GroupOffice.Common;

namespace GroupOffice.Chat.TransObject
{
    /// <summary>
    /// 대화의 멤버와 이름, 알림 설정 (URL_CHAT_MEMBERS)
    /// </summary>
    [System.Serializable, DataContract]
    public class ChatMembersTO : BaseTransObject
    {
        [DataMember]
        public ChatMembersData data { get; set; }
    }

    [System.Serializable, DataContract]
    public class ChatMembersData
    {
        [DataMember]
        public string roomName { get; set; }

        /// <summary>
        /// "true" / "false"
        /// </summary>
        [DataMember]
        public string pushSetting { get; set; }

        /// <summary>
        /// Uses the same shape as a message's sender, so each member carries a seq, name, image,
        /// position and company id.
        /// </summary>
        [DataMember]
        public List<ChatMessageFrom> members { get; set; }
    }
}
