// Stand-in for the CefSharp Chromium embedding (a renderer: not rebuilt): CefSharp.WinForms.ChromiumWebBrowser,
// a plain Windows Forms control; loading a page shows nothing.
using System.Windows.Forms;

namespace CefSharp.WinForms
{
    public class ChromiumWebBrowser : Control
    {
        public void Load(string url)
        {
        }
    }
}
