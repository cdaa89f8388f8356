/*
 * Callback signature taking an XmppConnectionResult; XmppService raises OnXmppConnectionResult
 * through it.
 */
namespace GroupOffice.Service
{
    public delegate void XmppConnectionResultHandler(XmppConnectionResult result);
}
