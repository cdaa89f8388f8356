/*
 * A lazily created single relay for taskbar notifications. Calling MyNewUpdateEvent, NotyNotiEvent
 * or ForbiddenLogoutEvent passes an object straight to the subscribers of the matching event. Each
 * event starts with an empty delegate, so raising it never needs a null check.
 */
using System;

namespace GroupOffice.Main
{
    class TaskBarNotiEventHandler
    {
        private static TaskBarNotiEventHandler instance;

        public delegate void EventHandler(object obj);
        public event EventHandler XmppNotify = delegate { };            // XMPP
        public event EventHandler MyNewsUpdate = delegate { };          // MyNews Update
        public event EventHandler ForbiddenLogout = delegate { };       // Portal금지 알림


        public static TaskBarNotiEventHandler Instance()
        {
            if (instance == null)
            {
                instance = new TaskBarNotiEventHandler();
            }
            return instance;
        }

        public void MyNewUpdateEvent(object obj)
        {
            MyNewsUpdate(obj);
        }

        public void NotyNotiEvent(object obj)
        {
            XmppNotify(obj);
        }

        public void ForbiddenLogoutEvent(object obj)
        {
            ForbiddenLogout(obj);
        }

    }
}
