using System;
using System.Windows.Input;
using CefSharp;
using CefSharp.Wpf;
using System.Runtime.InteropServices;
using System.Text;
using System.Globalization;

namespace GroupOffice.NoteMail.ChromiumWPF
{
    /// <summary>
    /// ChromiumWebBrowser that logs keyboard and IME input. In native IME mode it sends committed
    /// letters straight to the browser host.
    /// </summary>
    class MyChromiumWebBrowser : ChromiumWebBrowser
    {
        // Win32 constants that are used for filtering Window messages
        private const Int32 WM_KEY_DOWN = 0x0100;
        private const Int32 WM_KEY_UP = 0x0101;
        private const Int32 WM_IME_STARTCOMPOSITION = 0x010D;
        private const Int32 WM_IME_COMPOSITION = 0x010F;
        private const Int32 WM_IME_SETCONTEXT = 0x0281;

        // This value is passed in the LPARAM of WM_IME_SETCONTEXT to display
        // the default composition window.
        private const Int32 ISC_SHOWUICANDIDATEWINDOW = 0x0001;

        // LPARAM of WM_IME_SETCONTEXT that indicates IME status is being displayed.
        private const UInt32 ISC_SHOWUICOMPOSITIONWINDOW = 0x80000000;

        // LPARAM of WM_IME_SETCONTEXT that indicates candidate strings are being set.
        private const UInt32 ISC_SHOWUIALLCANDIDATEWINDOW = 0x000F;

        /// <summary>
        /// Bit in the lParam of WM_IME_COMPOSITION meaning the composition string changed.
        /// </summary>
        private const Int32 GCS_COMPSTR = 0x0008;

        /// <summary>
        /// Gets the context.
        /// </summary>
        /// <param name="hwnd">The hwnd.</param>
        /// <returns></returns>
        [DllImport("imm32.dll")]
        private static extern IntPtr ImmGetContext(IntPtr hwnd);

        /// <summary>
        /// Releases the context.
        /// </summary>
        /// <param name="hwnd">The hwnd.</param>
        /// <param name="himc">The himc.</param>
        /// <returns></returns>
        [DllImport("imm32.dll")]
        private static extern Int32 ImmReleaseContext(IntPtr hwnd, IntPtr himc);

        /// <summary>
        /// Gets the composition string.
        /// </summary>
        /// <param name="himc">The himc.</param>
        /// <param name="dw">The dw.</param>
        /// <param name="lpv">The LPV.</param>
        /// <param name="dw2">The DW2.</param>
        /// <returns></returns>
        [DllImport("imm32.dll")]
        private static extern Int32 ImmGetCompositionString(IntPtr himc, Int32 dw, StringBuilder lpv, Int32 dw2);

        /// <summary>
        /// Gets the composition string.
        /// </summary>
        /// <param name="himc">The himc.</param>
        /// <param name="dw">The dw.</param>
        /// <param name="lpv">The LPV.</param>
        /// <param name="dw2">The DW2.</param>
        /// <returns></returns>
        [DllImport("imm32.dll")]
        private static extern Int32 ImmGetCompositionString(IntPtr himc, Int32 dw, Int32 lpv, Int32 dw2);

        /// <summary>
        /// To the unicode.
        /// </summary>
        /// <param name="wVirtKey">The w virt key.</param>
        /// <param name="wScanCode">The w scan code.</param>
        /// <param name="lpKeyState">State of the lp key.</param>
        /// <param name="pwszBuff">The PWSZ buff.</param>
        /// <param name="cchBuff">The CCH buff.</param>
        /// <param name="wFlags">The w flags.</param>
        /// <returns></returns>
        [DllImport("user32.dll")]
        public static extern int ToUnicode(uint wVirtKey, uint wScanCode, byte[] lpKeyState, [Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pwszBuff, int cchBuff, uint wFlags);

        /// <summary>
        /// Gets the state of the keyboard.
        /// </summary>
        /// <param name="lpKeyState">State of the lp key.</param>
        /// <returns></returns>
        [DllImport("user32.dll")]
        public static extern bool GetKeyboardState(byte[] lpKeyState);

        /// <summary>
        /// Maps the virtual key.
        /// </summary>
        /// <param name="uCode">The u code.</param>
        /// <param name="uMapType">Type of the u map.</param>
        /// <returns></returns>
        [DllImport("user32.dll")]
        public static extern uint MapVirtualKey(uint uCode, MapType uMapType);

        /// <summary>
        /// MapVirtualKey translation modes. Only MAPVK_VK_TO_VSC is used, in GetCharFromKey.
        /// </summary>
        public enum MapType : uint
        {
            MAPVK_VK_TO_VSC = 0x0,
            MAPVK_VSC_TO_VK = 0x1,
            MAPVK_VK_TO_CHAR = 0x2,
            MAPVK_VSC_TO_VK_EX = 0x3,
        }

        protected override void OnInitialized(EventArgs e)
        {
            System.Console.WriteLine("MyChromiumWebBrowser/ OnInitialized");
            base.OnInitialized(e);
        }

        /// <summary>
        /// Windows 메시지 처리
        ///  ref : https://www.chromium.org/developers/design-documents/cross-platform-input-handling-architecture  
        /// </summary>
        /// <param name="hWnd"></param>
        /// <param name="message"></param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        /// <param name="handled"></param>
        /// <returns></returns>
        protected override IntPtr SourceHook(IntPtr hWnd, int message, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // No case sets handled, so every message still reaches base.SourceHook and CefSharp's
            // own handling.
            switch (message)
            {
                // Windows Vista and above
                case WM_IME_SETCONTEXT:
                    break;
                case WM_IME_COMPOSITION:
                case WM_IME_STARTCOMPOSITION:
                    {
                        // ToInt32 throws OverflowException on a 64-bit process if lParam does not
                        // fit in 32 bits.
                        var lParamValue = lParam.ToInt32();

                        if ((lParamValue & GCS_COMPSTR) > 0)
                        {
                            var imeCompContext = IntPtr.Zero;

                            imeCompContext = ImmGetContext(hWnd);
                            // Calling with a zero buffer and length returns the byte size needed,
                            // which then sizes the second call.
                            var iCompLen = ImmGetCompositionString(imeCompContext, GCS_COMPSTR, 0, 0);


                            if (iCompLen != 0)
                            {
                                var sbCompStr = new StringBuilder(iCompLen);
                                iCompLen = ImmGetCompositionString(imeCompContext, GCS_COMPSTR, sbCompStr, iCompLen);
                                var str = sbCompStr.ToString();
                            }

                            // Runs whenever a context was taken, including when the composition is
                            // empty.
                            ImmReleaseContext(hWnd, imeCompContext);
                        }
                        break;
                    }
                case WM_KEY_DOWN:
                    {
                        break;
                    }
            }
            return base.SourceHook(hWnd, message, wParam, lParam, ref handled);
        }

        /// <summary>
        /// Gets the char from key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        public static char GetCharFromKey(Key key)
        {
            char ch = ' ';
            int virtualKey = KeyInterop.VirtualKeyFromKey(key);
            // GetKeyboardState requires a 256-byte array, one byte per virtual key.
            byte[] keyboardState = new byte[256];
            GetKeyboardState(keyboardState);

            var scanCode = MapVirtualKey((uint)virtualKey, MapType.MAPVK_VK_TO_VSC);
            StringBuilder stringBuilder = new StringBuilder(2);

            // wFlags 0x4: 키보드 상태 (dead key) 를 바꾸지 않는다. 로그용 변환이 악센트 입력을 지우지 않도록
            var result = ToUnicode((uint)virtualKey, scanCode, keyboardState, stringBuilder, stringBuilder.Capacity, 0x4);
            switch (result)
            {
                case -1:
                    break;
                case 0:
                    break;
                case 1:
                    {
                        ch = stringBuilder[0];
                        break;
                    }
                default:
                    {
                        ch = stringBuilder[0];
                        break;
                    }
            }
            return ch;
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            System.Console.WriteLine("MyChromiumWebBrowser/OnKeyUp key=" + GetCharFromKey(e.Key));
            base.OnKeyUp(e);
        }

        protected override void OnTextInput(TextCompositionEventArgs e)
        {
            System.Console.WriteLine("MyChromiumWebBrowser/OnTextInput e.Text=" + e.Text);
            base.OnTextInput(e);
        }

        /// <summary>
        /// In native conversion mode, each OtherLetter character is sent to the host as WM_CHAR
        /// (258) and base handling is skipped, so the text is not delivered twice. Any other
        /// characters in the same text, such as digits, are then dropped.
        /// </summary>
        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            Console.WriteLine("MyChromiumWebBrowser/OnPreviewTextInput e.Text=" + e.Text + ", Device=" + e.Device + ", InputMethod.Current.ImeConversionMode="+ System.Windows.Input.InputMethod.Current.ImeConversionMode + ", InputMethod.Current.ImeSentenceMode =" + System.Windows.Input.InputMethod.Current.ImeSentenceMode);
            if (System.Windows.Input.InputMethod.Current.ImeConversionMode == ImeConversionModeValues.Native)
            {
                // IME 가 여러 글자를 한 번에 확정해도 그 글자를 모두 보낸다
                bool isSent = false;
                foreach (char c in e.Text)
                {
                    if (char.GetUnicodeCategory(c) == UnicodeCategory.OtherLetter)
                    {
                        // The third argument passes no modifier flags.
                        GetBrowser().GetHost().SendKeyEvent(258, (int)c, 0);
                        isSent = true;
                    }
                }
                if (isSent)
                {
                    return;
                }
            }
            base.OnPreviewTextInput(e);
        }
    }
}
