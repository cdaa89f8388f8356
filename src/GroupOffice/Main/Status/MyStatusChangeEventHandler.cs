/*
 * A lazily created single instance relays status changes and messenger-lock requests. Callers
 * invoke statusChange or lockMessenger, and every subscriber to StatusChane or LockMessenger runs
 * synchronously on the caller's thread.
 */
using GroupOffice.Util;
using GroupOffice.Service.TransObject;

namespace GroupOffice.Main.Status
{
    class MyStatusChangeEventHandler
    {
        private static MyStatusChangeEventHandler instance;

        public delegate void StatusChangeEvent(XmppPresenceType type);
        /// <summary>
        /// Initialised with an empty delegate, so raising it with no subscribers does nothing
        /// instead of failing.
        /// </summary>
        public event StatusChangeEvent StatusChane = delegate { };

        public delegate void LockMessengerEvent();
        public event LockMessengerEvent LockMessenger = delegate { };


        public static MyStatusChangeEventHandler getInstance()
        {
            if (instance == null)
            {
                instance = new MyStatusChangeEventHandler();
            }
            return instance;
        }


        public void statusChange(XmppPresenceType type)
        {
            StatusChane(type);
        }

        public void lockMessenger()
        {
            LockMessenger();
        }


    }
}
