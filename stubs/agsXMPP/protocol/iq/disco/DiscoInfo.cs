// Stand-in for the agsXMPP client library: ChatMessageDispatcher imports agsXMPP.protocol.iq.disco but uses
// no type from it; this empty placeholder only makes that namespace exist.
namespace agsXMPP.protocol.iq.disco
{
    public class DiscoInfo
    {
    }
}
