/*
 * Turns save-chat changes (delete and title update) into SaveChatEventEntity objects and raises
 * them to every subscriber of Notify. Callers reach the one shared object through Instance().
 * Subscribers tell the actions apart by Action and must cast Param to match it.
 */
using System;
using System.Collections;
using GroupOffice.SaveChat.Model;

namespace GroupOffice.SaveChat.Worker
{
    class SaveChatEventHandler
    {
        private static SaveChatEventHandler instance;

        public delegate void EventHandler( SaveChatEventEntity obj );

        /// <summary>
        /// Starts with an empty delegate, so raising it never meets null, even with no subscribers
        /// or after all have unsubscribed.
        /// </summary>
        private event EventHandler notifyHandler = delegate( SaveChatEventEntity obj )
        {
        };

        public event EventHandler Notify
        {
            add { notifyHandler += value; }
            remove { notifyHandler -= value; }
        }

        /// <summary>
        /// Creates the shared object on the first call and returns that same object on every later
        /// call.
        /// </summary>
        public static SaveChatEventHandler Instance()
        {
            if( instance == null )
            {
                instance = new SaveChatEventHandler();
            }
            return instance;
        }

        public void SaveChatDelete( string id )
        {
            SaveChatEventEntity ce = new SaveChatEventEntity();
            ce.Action = SaveChatEventEntity.EventType.DELETE;
            // For DELETE the parameter is the bare id string. For TITLE_UPDATE it is a Hashtable
            // with "id" and "title" keys.
            ce.Param = id;
            notifyHandler( ce );
        }

        public void UpdateTitle( string id, string title )
        {
            Hashtable param = new Hashtable();
            param.Add( "id", id );
            param.Add( "title", title );

            SaveChatEventEntity ce = new SaveChatEventEntity();
            ce.Action = SaveChatEventEntity.EventType.TITLE_UPDATE;
            ce.Param = param;

            notifyHandler( ce );
        }
    }
}
