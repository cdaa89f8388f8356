/*
 * Device categories for XMPP, numbered from 0 in declared order.
 */
namespace GroupOffice.Service.TransObject
{
    public enum XmppDeviceType
    {
        All, PC, Mobile, Web
    }
}
