// Stand-in for the agsXMPP client library: agsXMPP.protocol.client.ShowType (values as in agsXMPP).
namespace agsXMPP.protocol.client
{
    public enum ShowType
    {
        NONE = -1,
        away,
        chat,
        dnd,
        xa
    }
}
