// Stand-in for the agsXMPP client library: the handler delegates of XmppClientConnection's events.
using System;

namespace agsXMPP
{
    public delegate void ObjectHandler(object sender);

    public delegate void ErrorHandler(object sender, Exception ex);

    /// <summary>Authentication refused by the server; reason is the server's failure reason (may be empty).</summary>
    public delegate void AuthErrorHandler(object sender, string reason);
}
