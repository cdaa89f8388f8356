/*
 * A common base for app windows. It fills the title area and restores or saves the window size,
 * and it opens one window per type and identity. `ShowActiveSingleWindow` reuses an open window
 * with the same exact type and `Tag`, or creates and shows a new one. A derived window calls
 * `initializeBaseWindow` after loading; this applies the template, passes each title part to a
 * virtual hook, and asks `BaseWindowSqliteTask` for the saved size under a key of type name plus
 * `Tag`. `OnClosing` saves the size under the same key. Positioning helpers place the window
 * relative to a parent, and Win32 helpers remove the maximize box or flash the taskbar.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;

using GroupOffice.Common.BaseWindow.Data;
using GroupOffice.Common.Sqlite;
using GroupOffice.Util;

namespace GroupOffice.Common.BaseWindow
{
    /// <summary>
    /// 공통 창: 타이틀 영역 (왼쪽/가운데/버튼), 닫기, ESC, 창 크기 저장/복원, 부모 창 기준 위치
    /// 스타일과 템플릿은 Common/Control/ControlStyleDictionary.xaml
    /// </summary>
    public class BaseWindow : Window
    {
        /// <summary>
        /// Element names looked up in the control template. If one is missing, the matching hook
        /// receives a null presenter and the close button is not wired.
        /// </summary>
        public const string PART_TITLE_LEFT = "_TitleLeftContent";
        public const string PART_TITLE_CENTER = "_TitleCenterContent";
        public const string PART_TITLE_BUTTON = "_TitleButtonContent";
        public const string PART_CLOSE_BUTTON = "_CloseButton";

        private const string DEFAULT_TITLE_COLOR = "#333333";

        /// <summary>
        /// When set, it takes precedence over `Owner` for the positioning helpers.
        /// </summary>
        public Window mParentWindow;
        protected object baseArgs;
        /// <summary>
        /// Starts as the runtime type. `SetWindowIdentityValue` can replace it, which changes the
        /// key used for the saved size.
        /// </summary>
        private Type mWindowType;

        public object EventTag { get; set; }

        /// <summary>
        /// Registered without metadata, so the value defaults to null until it is set.
        /// </summary>
        public static readonly DependencyProperty BottomBackgroundProperty = DependencyProperty.Register("BottomBackground", typeof(Brush), typeof(BaseWindow));

        public Brush BottomBackground
        {
            get { return (Brush)GetValue(BottomBackgroundProperty); }
            set { SetValue(BottomBackgroundProperty, value); }
        }

        public BaseWindow()
        {
            // 암시적 스타일은 파생 창 (ChatWindow 등) 에 적용되지 않으므로 직접 참조
            SetResourceReference(StyleProperty, typeof(BaseWindow));
            mWindowType = GetType();
            // ESC calls `EscCloseEvent`, which does nothing unless a derived window overrides it.
            KeyDown += BaseWindow_KeyDown;
        }

        /// <summary>
        /// 같은 종류, 같은 identity 의 창이 열려 있으면 활성화, 없으면 새로 만들어 연다
        /// </summary>
        public static void ShowActiveSingleWindow(Type windowType, string identity, object arg)
        {
            // A match needs the exact type, not a subclass, and equal `Tag` text. Because
            // `string.Equals` treats two nulls as equal, a null identity matches a window with no
            // `Tag`.
            foreach (Window w in Application.Current.Windows)
            {
                string tag = w.Tag == null ? null : w.Tag.ToString();
                if (w.GetType() == windowType && string.Equals(tag, identity))
                {
                    // `windowType` must derive from `BaseWindow`, or this cast and the one after
                    // `CreateInstance` throw.
                    BaseWindow opened = (BaseWindow)w;
                    if (opened.WindowState == WindowState.Minimized)
                    {
                        opened.WindowState = WindowState.Normal;
                    }
                    // The new argument goes to the hook, but `baseArgs` keeps the argument from
                    // the first opening.
                    opened.OnBaseWindowParams(arg);
                    opened.Activate();
                    return;
                }
            }

            // `Activator` needs a public parameterless constructor on `windowType`.
            BaseWindow window = (BaseWindow)Activator.CreateInstance(windowType);
            if (identity != null)
            {
                // With a null identity, `Tag` stays null and the size key is just the type name.
                window.SetWindowIdentityValue(windowType, identity);
            }
            window.SetBaseWindowParam(arg);
            window.Show();
            window.Activate();
        }

        public void SetBaseWindowParam(object arg)
        {
            baseArgs = arg;
            OnBaseWindowParams(arg);
        }

        /// <summary>
        /// 창 identity (Tag): 열린 창 찾기와 창 크기 저장에 쓰인다
        /// </summary>
        public void SetWindowIdentityValue(Type windowType, string identity)
        {
            mWindowType = windowType;
            Tag = identity;
        }

        private string GetWindowSizeIdentity()
        {
            // For example, type `Ns.MyWindow` with `Tag` "r1` gives "Ns.MyWindow/r1"; with no
            // `Tag` the key is "Ns.MyWindow".
            return Tag == null ? mWindowType.FullName : mWindowType.FullName + "/" + Tag.ToString();
        }

        /// <summary>
        /// Loaded 에서 호출: 타이틀 영역 채우기, 저장된 창 크기 복원
        /// </summary>
        protected void initializeBaseWindow()
        {
            // Builds the template now, so `FindName` below can find the title parts.
            ApplyTemplate();
            SetOnTitleLeft(Template.FindName(PART_TITLE_LEFT, this) as ContentPresenter);
            SetOnTitleCenter(Template.FindName(PART_TITLE_CENTER, this) as ContentPresenter);
            SetOnTitleButton(Template.FindName(PART_TITLE_BUTTON, this) as ContentPresenter);

            BaseWindowSqliteTask task = new BaseWindowSqliteTask();
            task.delegateTaskComplete += delegate (object obj)
            {
                SqliteResultTO result = obj as SqliteResultTO;
                // The saved size is used only on a success code with a `double[]` result; index 0
                // is the width and index 1 the height.
                double[] size = result != null && GOExCode.SUCCESS.Equals(result.code) ? result.obj as double[] : null;
                if (size != null)
                {
                    Width = size[0];
                    Height = size[1];
                }
                // The hook runs in both cases and is told whether a size was restored.
                OnRestoreWindowSize(size != null);
            };
            task.GetWindowSize(GetWindowSizeIdentity());
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            Button closeButton = GetTemplateChild(PART_CLOSE_BUTTON) as Button;
            if (closeButton != null)
            {
                // The lambda calls the virtual method, so a derived override of `WindowCloseClick`
                // takes effect.
                closeButton.Click += (sender, e) => WindowCloseClick(sender, e);
            }
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
            // The size is saved only if closing was not cancelled and the window is in the normal
            // state, so maximized and minimized sizes are never stored.
            if (!e.Cancel && WindowState == WindowState.Normal)
            {
                new BaseWindowSqliteTask().SaveWindowSize(GetWindowSizeIdentity(), ActualWidth, ActualHeight);
            }
        }

        private void BaseWindow_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                EscCloseEvent(sender, e);
            }
        }

        #region 하위 창이 재정의

        protected virtual void OnBaseWindowParams(object arg)
        {
        }

        protected virtual void OnRestoreWindowSize(bool isRestore)
        {
        }

        protected virtual void SetOnTitleLeft(ContentPresenter presenter)
        {
        }

        protected virtual void SetOnTitleCenter(ContentPresenter presenter)
        {
        }

        protected virtual void SetOnTitleButton(ContentPresenter presenter)
        {
        }

        protected virtual void EscCloseEvent(object sender, KeyEventArgs e)
        {
        }

        protected virtual void WindowCloseClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        #endregion

        protected void SetTitleText(string title, ContentPresenter presenter)
        {
            SetTitleText(title, presenter, DEFAULT_TITLE_COLOR);
        }

        protected void SetTitleText(string title, ContentPresenter presenter, string color)
        {
            TextBlock text = new TextBlock();
            text.Text = title;
            // `BrushConverter` parses strings such as "#333333"; a string it cannot parse throws.
            // `presenter` must not be null.
            text.Foreground = (Brush)new BrushConverter().ConvertFromString(color);
            text.VerticalAlignment = VerticalAlignment.Center;
            text.TextTrimming = TextTrimming.CharacterEllipsis;
            presenter.Content = text;

            // 작업 표시줄 이름 (Title 을 바인딩하는 창은 그대로)
            if (!BindingOperations.IsDataBound(this, TitleProperty))
            {
                Title = title;
            }
        }

        #region 위치

        private Window GetParentWindow()
        {
            return mParentWindow != null ? mParentWindow : Owner;
        }

        public void SetParentWindowCenterPosition()
        {
            Window parent = GetParentWindow();
            // With no parent, the window is centered in the work area. For example, a 1920-wide
            // area and a 400-wide window give `Left` = 760.
            if (parent == null)
            {
                Rect area = SystemParameters.WorkArea;
                Left = area.Left + (area.Width - ActualWidth) / 2;
                Top = area.Top + (area.Height - ActualHeight) / 2;
                return;
            }
            Left = parent.Left + (parent.ActualWidth - ActualWidth) / 2;
            Top = parent.Top + (parent.ActualHeight - ActualHeight) / 2;
        }

        /// <summary>
        /// 부모 창 오른쪽 (화면을 넘으면 왼쪽), 위쪽 맞춤
        /// </summary>
        public void SetParentWindowSidePosition()
        {
            Window parent = GetParentWindow();
            if (parent == null)
            {
                return;
            }
            Left = GetSideLeft(parent);
            Top = parent.Top;
        }

        /// <summary>
        /// 부모 창 오른쪽 (화면을 넘으면 왼쪽), 아래쪽 맞춤
        /// </summary>
        public void SetParentWindowSideBottomPosition()
        {
            Window parent = GetParentWindow();
            if (parent == null)
            {
                return;
            }
            Left = GetSideLeft(parent);
            // Aligns bottom edges: the parent's top plus the parent's height minus this window's
            // height.
            Top = parent.Top + parent.ActualHeight - ActualHeight;
        }

        private double GetSideLeft(Window parent)
        {
            // For example, with a work area right edge of 1920 and a 400-wide window: a parent at
            // 100 with width 800 gives 900, which fits. A parent at 1200 with width 600 gives
            // 1800; 1800 + 400 passes 1920, so `Left` becomes 1200 - 400 = 800.
            double left = parent.Left + parent.ActualWidth;
            if (left + ActualWidth > SystemParameters.WorkArea.Right)
            {
                left = parent.Left - ActualWidth;
            }
            return left;
        }

        #endregion

        #region Win32

        /// <summary>
        /// The Win32 style index and the maximize-box style bit.
        /// </summary>
        private const int GWL_STYLE = -16;
        private const int WS_MAXIMIZEBOX = 0x10000;

        private const uint FLASHW_STOP = 0;
        private const uint FLASHW_ALL = 3;
        /// <summary>
        /// The `FLASHWINFO` flag values used by `Flash`.
        /// </summary>
        private const uint FLASHW_TIMERNOFG = 12;

        [StructLayout(LayoutKind.Sequential)]
        private struct FLASHWINFO
        {
            public uint cbSize;
            public IntPtr hwnd;
            public uint dwFlags;
            public uint uCount;
            public uint dwTimeout;
        }

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool FlashWindowEx(ref FLASHWINFO pwfi);

        public void DisableMaximizeButton()
        {
            IntPtr hwnd = new WindowInteropHelper(this).Handle;
            // Clears only the maximize-box bit. The window handle must already exist, so call this
            // after the window's source is created.
            SetWindowLong(hwnd, GWL_STYLE, GetWindowLong(hwnd, GWL_STYLE) & ~WS_MAXIMIZEBOX);
        }

        /// <summary>
        /// 작업 표시줄 깜빡임 (flash=false 이면 멈춤)
        /// </summary>
        public void Flash(bool flash, int count)
        {
            IntPtr hwnd = new WindowInteropHelper(this).Handle;
            // Before the window has a handle there is nothing to flash, so the call is ignored.
            if (hwnd == IntPtr.Zero)
            {
                return;
            }
            FLASHWINFO info = new FLASHWINFO();
            // `FlashWindowEx` requires `cbSize` to hold the struct's size.
            info.cbSize = (uint)Marshal.SizeOf(info);
            info.hwnd = hwnd;
            // When flashing, both the caption and the taskbar button flash until the window comes
            // to the foreground; otherwise flashing stops. A `dwTimeout` of 0 uses the default
            // blink rate.
            info.dwFlags = flash ? FLASHW_ALL | FLASHW_TIMERNOFG : FLASHW_STOP;
            info.uCount = (uint)count;
            info.dwTimeout = 0;
            FlashWindowEx(ref info);
        }

        #endregion
    }
}
