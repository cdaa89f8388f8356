/*
 * Pairs a display title with the XMPP presence type it selects, as a plain holder with no
 * behaviour.
 */
using GroupOffice.Service.TransObject;

namespace GroupOffice.Main.Status
{
    class MyStatus
    {
        public string title { get; set; }
        public XmppPresenceType value { get; set; }

        public MyStatus(string title, XmppPresenceType value)
        {
            this.title = title;
            this.value = value;
        }
    }
}
