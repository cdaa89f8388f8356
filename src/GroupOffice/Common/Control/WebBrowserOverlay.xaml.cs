using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Runtime.InteropServices;
using System.Windows.Controls.Primitives;

namespace GroupOffice.Common.Control
{
    /// <summary>
    /// WebBrowserOverlay.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class WebBrowserOverlay : Window
    {
        /// <summary>
        /// Host 윈도우에서 Overlay 될 대상 Place를 지정한다
        /// </summary>
        private readonly FrameworkElement _placementTarget;

        /// <summary>
        /// Exposes _wb so callers can navigate the overlay's browser.
        /// </summary>
        public System.Windows.Controls.WebBrowser WebBrowser
        {
            get { return _wb; }
        }
        /// <summary>
        /// When false, the popup is closed in the constructor and every later popup change is
        /// skipped.
        /// </summary>
        private bool isLoadingUI = false;
        /// <summary>
        /// LoadCompete sets this and nothing clears it, so restoring the parent window after
        /// loading has finished does not reopen the popup.
        /// </summary>
        private bool isComplete = false;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="placementTarget">Overlay될 대상 대상</param>
        public WebBrowserOverlay(FrameworkElement placementTarget, bool isLoadingUI)
        {
            // popup is used right after this, so this call has to come first.
            InitializeComponent();
            this.isLoadingUI = isLoadingUI;
            if (!this.isLoadingUI) {
                popup.IsOpen = false;
            }

            // Overlay 될 대상 지정
            _placementTarget = placementTarget;

            // Overlay 대상의 윈도우
            Window owner = Window.GetWindow(placementTarget);

            // 대상 윈도우 위치변경시 Event 등록
            owner.LocationChanged += (sender, e) => { this.OnSizeLocationChanged(); };

            // 대상 SIZE 변경시 Event 등록
            _placementTarget.SizeChanged += (sender, e) => { OnSizeLocationChanged(); };

            // 대상 윈도우가 열려있는 상태이면 Overlay창을 바로 띄우도록 한다
            if (owner.IsVisible)
            {
                // 1. Set window's owner to parent wpf window.
                this.Owner = owner;

                // 2. Show this window.
                Show();

                // 3. 대상 위치와 SIZE 로 바로 맞춘다 (이미 보이는 창은 다음 변경 Event 까지 기다리지 않도록)
                OnSizeLocationChanged();
                // Returning here skips the IsVisibleChanged handler, so an owner that is already
                // visible never leads to a second Show.
                return;
            }

            // 대상 윈도우가 닫혀 있을 경우 Visible 변경시 Event 등록
            owner.IsVisibleChanged += (sender, e) =>
            {
                // Only the change to visible is handled, so hiding the owner later does not hide
                // this window. Here placement waits for the next LocationChanged or SizeChanged.
                if (owner.IsVisible)
                {
                    // 1. Set window's owner to parent wpf window.
                    this.Owner = owner;

                    // 2. Show this window.
                    Show();
                }
            };  
        }
        /// <summary>
        /// Hides the loading popup and records that loading is complete. When isLoadingUI is false,
        /// only the flag changes.
        /// </summary>
        public void LoadCompete()
        {
            if (isLoadingUI)
            {
                popup.IsOpen = false;
            }
            isComplete = true;
        }

        /// <summary>
        /// The caller passes in the owner's window state. Minimized hides the popup. Normal reopens
        /// it only while loading is not complete. Maximized leaves it as it is.
        /// </summary>
        public void ParentWindowStateChange(WindowState state)
        {
            if (isLoadingUI)
            {
                if (state == WindowState.Minimized)
                {
                    popup.IsOpen = false;
                }
                else if (state == WindowState.Normal && isComplete == false)
                {
                    popup.IsOpen = true;
                }
            }
        }

        /// <summary>
        /// Closing the overlay also closes its owner, but only when no handler cancelled the close.
        /// BeginInvoke defers Owner.Close until this handler has returned, so the owner is not
        /// closed from inside this window's Closing.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);

            if (!e.Cancel)
            {
                Dispatcher.BeginInvoke(new Action(() => { Owner.Close(); }));
            }
        }

        /// <summary>
        /// Overlay 대상 스트 위치 또는 SIZE 변경시 OVerlay 창 위치 재조정
        /// </summary>
        private void OnSizeLocationChanged()
        {
            // Raising and then lowering HorizontalOffset leaves it unchanged, but it makes the
            // Popup recompute its screen position. A Popup does not follow on its own when the
            // host window moves.
            if (isLoadingUI)
            {
                popup.HorizontalOffset += 1;
                popup.HorizontalOffset -= 1;
            }
            // Overlay 대상 Control이 속한 윈도우 Visual 가져오기
            var hwndSource = (HwndSource)PresentationSource.FromVisual(this.Owner);
            // Owner must be set and already shown, because FromVisual returns null for a visual
            // that has no HWND yet.
            var compositionTarget = hwndSource.CompositionTarget;

            // 대상 윈도우 기준의 Overlay 대상 Control 위치좌표
            Point translatePoint = _placementTarget.TranslatePoint(new Point(), this.Owner);

            // Overlay 대상 Control의 Size
            Point translatePoint2 = new Point(_placementTarget.ActualWidth, _placementTarget.ActualHeight);

            // DPI Setting에 따른 좌표 변경
            translatePoint = compositionTarget.TransformToDevice.Transform(translatePoint);
            // The size goes through the same transform as a point. This works because
            // TransformToDevice only scales. At 1.5x (144 DPI), a 400x300 control becomes 600x450
            // pixels.
            translatePoint2 = compositionTarget.TransformToDevice.Transform(translatePoint2);

            // Screen 기준의 Overlay 대상 Control 위치 좌표
            var newPoint = new Win32.POINT(translatePoint);
            // Converts client pixels to screen pixels. A control at (10,20) in a client area whose
            // origin is at (100,50) on screen ends up at (110,70).
            Win32.ClientToScreen(hwndSource.Handle, ref newPoint);
            
            // DPI Setting에 따른 Overlay 대상 Control의 SIZE 변경
            var newSize = new Win32.POINT(translatePoint2);

            // Overlay 대상 컨트롤위치 및 SIZE에 연동하여 Screen 기준의 translatePoint 위치, translatePoint2 SIZE 지정
            Win32.MoveWindow(((HwndSource)PresentationSource.FromVisual(this)).Handle,
                                 newPoint.X,
                                 newPoint.Y,
                                 newSize.X,
                                 newSize.Y,
                                 true);
        }
    }

    /// <summary>
    /// Win32 API Method Wrapper
    /// </summary>
    internal static class Win32
    {
        /// <summary>
        /// Converts the client-area coordinates of the specified point to screen coordinates.
        /// </summary>
        /// <param name="hWnd">The HWND.</param>
        /// <param name="lpPoint">The LP point.</param>
        [DllImport("user32.dll")]
        internal static extern bool ClientToScreen(IntPtr hWnd, ref POINT lpPoint);

        /// <summary>
        /// Changes the position and dimensions of the specified window.
        /// </summary>
        /// <param name="hWnd">The handle to the window.</param>
        /// <param name="X">The new position of the left side of the window.</param>
        /// <param name="Y">The new position of the top of the window.</param>
        /// <param name="nWidth">The new width of the window.</param>
        /// <param name="nHeight">The new height of the window.</param>
        /// <param name="bRepaint">
        ///     True if the window is to be repainted;
        ///     Otherwise false
        /// </param>
        [DllImport("user32.dll")]
        internal static extern bool MoveWindow(IntPtr hWnd,
                                               int X,
                                               int Y,
                                               int nWidth,
                                               int nHeight,
                                               bool bRepaint);

        /// <summary>
        /// Point Structure. Defines the x- and y- coordinates of a point.
        /// </summary>
        public struct POINT
        {
            /// <summary>
            /// x-coordinate
            /// </summary>
            public int X;

            /// <summary>
            /// y-coordinate
            /// </summary>
            public int Y;

            public POINT(int x, int y)
            {
                X = x;
                Y = y;
            }

            public POINT(Point pt)
            {
                // Convert.ToInt32 rounds half to even, so 2.5 becomes 2 and 3.5 becomes 4. It
                // throws OverflowException outside the int range.
                X = Convert.ToInt32(pt.X);
                Y = Convert.ToInt32(pt.Y);
            }
        }
    }
}
