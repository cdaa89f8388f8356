/*
 * Places a WinForms window beside the WPF main window, kept inside the working area of the screen
 * that holds the main window. The main window's bounds are read only if the WPF
 * PresentationFramework assembly is already loaded. Otherwise an empty rectangle at the origin is
 * used.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace GroupOffice.NoteMail
{
    /// <summary>
    /// WinForm 창 위치: 메인 창 옆 (화면 작업 영역 안)
    /// </summary>
    class WinFormPositionControl
    {
        public void SetParentWindowSidePosition(Form form)
        {
            Rectangle parent = GetParentWindowBounds();
            Rectangle screen = Screen.FromRectangle(parent).WorkingArea;

            int left = parent.Right;
            // The window goes right of the parent if it fits, otherwise left of it. Example: a
            // parent ending at 900 and a form 740 wide give 1640, which fits a 1920 screen, so
            // left is 900.
            if (left + form.Width > screen.Right)
            {
                left = parent.Left - form.Width;
            }
            left = Math.Max(screen.Left, left);
            // Example: a parent top of 600, a form 590 tall and a screen bottom of 1040 give
            // min(600, 450) = 450.
            int top = Math.Max(screen.Top, Math.Min(parent.Top, screen.Bottom - form.Height));
            form.Location = new Point(left, top);
        }

        // 메인 창은 WPF 창: WPF 가 올라와 있을 때만 본다 (없으면 화면 왼쪽 위)
        private Rectangle GetParentWindowBounds()
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.GetName().Name == "PresentationFramework")
                {
                    return GetMainWindowBounds();
                }
            }
            return Rectangle.Empty;
        }

        /// <summary>
        /// NoInlining keeps the WPF types inside this method, so they are only resolved after the
        /// assembly check has passed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Rectangle GetMainWindowBounds()
        {
            System.Windows.Application app = System.Windows.Application.Current;
            if (app == null || app.MainWindow == null)
            {
                return Rectangle.Empty;
            }
            System.Windows.Window main = app.MainWindow;
            return new Rectangle((int)main.Left, (int)main.Top, (int)main.ActualWidth, (int)main.ActualHeight);
        }
    }
}
