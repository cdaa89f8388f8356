// Stand-in for the agsXMPP client library: agsXMPP.XmppConnectionState (the subset this stand-in passes through).
namespace agsXMPP
{
    public enum XmppConnectionState
    {
        Disconnected,
        Connecting,
        Authenticating,
        SessionStarted
    }
}
