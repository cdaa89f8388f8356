/*
 * Presence states for XMPP; Offline is the default value 0.
 */
namespace GroupOffice.Service.TransObject
{
    public enum XmppPresenceType
    {
        Offline, Online, Away
    }
}
