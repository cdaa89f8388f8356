/*
 * Deserializes unread counts per chat. Each ChatUnreadData entry names a chat by type and seq and
 * carries its count as a string.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using GroupOffice.Common;

namespace GroupOffice.Chat.TransObject
{
    /// <summary>
    /// 읽지 않은 메시지 수, 대화별 (URL_CHAT_UNREAD)
    /// </summary>
    [System.Serializable, DataContract]
    public class ChatUnreadTO : BaseTransObject
    {
        [DataMember]
        public List<ChatUnreadData> data { get; set; }
    }

    [System.Serializable, DataContract]
    public class ChatUnreadData
    {
        /// <summary>
        /// single / room
        /// </summary>
        [DataMember]
        public string chatType { get; set; }

        [DataMember]
        public string chatSeq { get; set; }

        /// <summary>
        /// Sent as text, so a reader must parse it before comparing or adding counts.
        /// </summary>
        [DataMember]
        public string unreadCount { get; set; }
    }
}
