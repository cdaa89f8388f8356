// Stand-in for the agsXMPP client library: agsXMPP.protocol.client.MessageType (values as in agsXMPP).
namespace agsXMPP.protocol.client
{
    public enum MessageType
    {
        normal = -1,
        error,
        chat,
        groupchat,
        headline
    }
}
