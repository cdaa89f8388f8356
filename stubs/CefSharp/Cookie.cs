// Stand-in for the CefSharp Chromium embedding (a renderer: not rebuilt): CefSharp.Cookie and the cookie
// manager, which keeps the cookies it is given per URL (the pages the browsers would ask for carry them).
using System.Collections.Generic;

namespace CefSharp
{
    public class Cookie
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public string Domain { get; set; }
        public string Path { get; set; }
    }

    public interface ICookieManager
    {
        bool SetCookie(string url, Cookie cookie);
    }

    class CookieManager : ICookieManager
    {
        private readonly Dictionary<string, Cookie> cookies = new Dictionary<string, Cookie>();

        public bool SetCookie(string url, Cookie cookie)
        {
            lock (cookies) cookies[url + " " + cookie.Name] = cookie;
            return true;
        }
    }
}
