// Stand-in for the agsXMPP client library: the handler delegates of XmppClientConnection's stanza events.
namespace agsXMPP.protocol.client
{
    public delegate void PresenceHandler(object sender, Presence pres);

    public delegate void MessageHandler(object sender, Message msg);
}
