// Stand-in for the CefSharp Chromium embedding (a renderer: not rebuilt): a browser and its host, through
// which MyChromiumWebBrowser hands typed characters to the renderer. There is no renderer, so a key goes nowhere.
namespace CefSharp
{
    public interface IBrowser
    {
        IBrowserHost GetHost();
    }

    public interface IBrowserHost
    {
        void SendKeyEvent(int message, int wParam, int lParam);
    }

    class Browser : IBrowser, IBrowserHost
    {
        public IBrowserHost GetHost()
        {
            return this;
        }

        public void SendKeyEvent(int message, int wParam, int lParam)
        {
        }
    }
}
