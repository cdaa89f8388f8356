/*
 * Relays chat notifications through one shared instance, so the code that raises a notification
 * and the code that listens for it need not reference each other.
 */
namespace GroupOffice.Chat
{
    using GroupOffice.Define;
    using System;

    internal class ChatEventHandler
    {
        /// <summary>
        /// Created on the first Instance() call and reused after that.
        /// </summary>
        private static ChatEventHandler instance;
        /// <summary>
        /// Starts with an empty handler, so raising it with no subscribers does nothing.
        /// </summary>
        public event EventHandler Notify = delegate {
        };
        public event ChatContentHandler ChatNotify = delegate {
        };

        public static ChatEventHandler Instance()
        {
            if (instance == null)
            {
                instance = new ChatEventHandler();
            }
            return instance;
        }

        /// <summary>
        /// Passes all four arguments unchanged to ChatNotify subscribers.
        /// </summary>
        public void notyChatContent(ChatType chatType, string chatSeq, string message, bool isNew)
        {
            this.ChatNotify(chatType, chatSeq, message, isNew);
        }

        public void notyReflashRecentChatPage(string chatName)
        {
            this.Notify(chatName);
        }

        public delegate void ChatContentHandler(ChatType chatType, string chatSeq, string message, bool isNew);

        public delegate void EventHandler(string chatName);
    }
}
