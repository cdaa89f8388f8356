// Stand-in for the agsXMPP client library: agsXMPP.protocol.client.PresenceType (values as in agsXMPP).
namespace agsXMPP.protocol.client
{
    public enum PresenceType
    {
        available = -1,
        subscribe,
        subscribed,
        unsubscribe,
        unsubscribed,
        unavailable,
        invisible,
        error,
        probe
    }
}
