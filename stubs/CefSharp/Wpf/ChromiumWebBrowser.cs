// Stand-in for the CefSharp Chromium embedding (a renderer: not rebuilt): CefSharp.Wpf.ChromiumWebBrowser,
// a WPF control that keeps the address it is given; SourceHook is where the real one sees the window's messages.
using System;
using System.Windows.Controls;

namespace CefSharp.Wpf
{
    public class ChromiumWebBrowser : Control
    {
        private readonly IBrowser browser = new Browser();

        public string Address { get; set; }

        public IBrowser GetBrowser()
        {
            return browser;
        }

        protected virtual IntPtr SourceHook(IntPtr hWnd, int message, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Leaves handled false; CefSharp's hook sends key messages on to the browser host.
            return IntPtr.Zero;
        }
    }
}
