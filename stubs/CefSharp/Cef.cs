// Stand-in for the CefSharp Chromium embedding (a renderer: not rebuilt): CefSharp.Cef, the start and end of
// the embedded Chromium (App.cs) and its global cookie store (the note windows put the session cookie there).
namespace CefSharp
{
    public static class Cef
    {
        private static readonly ICookieManager cookieManager = new CookieManager();

        public static bool Initialize()
        {
            return true;
        }

        public static void Shutdown()
        {
        }

        public static ICookieManager GetGlobalCookieManager()
        {
            return cookieManager;
        }
    }
}
