/*
 * Shows a SELF link inside the messenger. The link arrives through OnBaseWindowParams, which also
 * sizes the window from the link's popup size. The page loads only after the window has rendered,
 * into a WebBrowserOverlay over the browser area, and the overlay then follows the window's state
 * changes. Esc closes the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using GroupOffice.Common.BaseWindow;
using GroupOffice.Common.Control;
using GroupOffice.Main.Model;

namespace GroupOffice.Main
{
    /// <summary>
    /// 링크 메뉴의 SELF 링크를 메신저 안에서 보는 창. 페이지는 WebBrowserOverlay (WPF WebBrowser) 에, 다 읽을 때까지 로딩 표시
    /// </summary>
    public partial class LinkMenuWindow : BaseWindow
    {
        private LinkMenuItem mItem;
        private WebBrowserOverlay mOverlay;

        public LinkMenuWindow()
        {
            InitializeComponent();
        }

        // ShowActiveSingleWindow 의 arg: LinkMenuItem (창 크기는 링크의 popup 크기)
        protected override void OnBaseWindowParams(object arg)
        {
            // Only the first argument is taken; a later call with another item leaves the open
            // page and size unchanged.
            if (mItem != null)
            {
                return;
            }
            mItem = (LinkMenuItem)arg;
            // A zero or negative popup size keeps the window's default size.
            if (mItem.PopupWidth > 0)
            {
                Width = mItem.PopupWidth;
            }
            if (mItem.PopupHeight > 0)
            {
                Height = mItem.PopupHeight;
            }
        }

        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            initializeBaseWindow();
            SetParentWindowCenterPosition();
        }

        protected override void SetOnTitleLeft(ContentPresenter presenter)
        {
            SetTitleText(mItem.AppName, presenter);
        }

        // 창이 보인 뒤 덮개 창을 띄우고 페이지를 연다
        private void BaseWindow_ContentRendered(object sender, EventArgs e)
        {
            mOverlay = new WebBrowserOverlay(_BrowserArea, true);
            // The overlay's loading display is cleared once the page finishes loading.
            mOverlay.WebBrowser.LoadCompleted += (s, args) => mOverlay.LoadCompete();
            mOverlay.WebBrowser.Navigate(LinkMenuManager.GetLinkUrl(mItem));
        }

        private void BaseWindow_StateChanged(object sender, EventArgs e)
        {
            // State changes can arrive before ContentRendered has created the overlay.
            if (mOverlay != null)
            {
                mOverlay.ParentWindowStateChange(WindowState);
            }
        }

        protected override void EscCloseEvent(object sender, KeyEventArgs e)
        {
            Close();
        }
    }
}
