// Stand-in for the CefSharp Chromium embedding (DESIGN 4; a renderer: not rebuilt): CefSharp.WinForms.ChromiumWebBrowser,
// a plain Windows Forms control that keeps the address it last loaded.
using System.Windows.Forms;

namespace CefSharp.WinForms
{
    public class ChromiumWebBrowser : Control
    {
        public string Address { get; private set; }

        public void Load(string url)
        {
            Address = url;
        }
    }
}
