/*
 * Opens note windows as WPF windows that host a Chromium browser, and keeps every window it opens
 * in mWindows until that window closes. Each Show method builds a NoteWindowArg and passes it to
 * ShowWindow with a fixed size. For list and read windows, an open window with the same URL is
 * restored and activated instead of opening a new one. Write windows, both plain and direct,
 * always open a new window. AllCloseNoteMailWindow closes every window still tracked.
 */
using System.Collections.Generic;
using System.Windows;
using GroupOffice.Common.Server;
using GroupOffice.NoteMail.Define;

namespace GroupOffice.NoteMail.ChromiumWPF
{
    /// <summary>
    /// 쪽지 창을 WPF Chromium 창으로 (설정 NoteMailWPFChromiumUse). 목록/읽기 창은 같은 URL 이면 다시 띄운다.
    /// </summary>
    class NoteMailWPFCaller : INoteMailCaller
    {
        private const int READ_WIN_WIDTH = 420;
        private const int READ_WIN_HEIGHT = 465;
        private const int LIST_WIN_WIDTH = 740;
        private const int LIST_WIN_HEIGHT = 590;
        private const int WRITE_WIN_WIDTH = 745;
        private const int WRITE_WIN_HEIGHT = 635;

        /// <summary>
        /// Holds only open windows, because each window removes itself in its Closed handler. The
        /// URL lookup in ShowWindow relies on this.
        /// </summary>
        private readonly List<NoteMailWPFWindow> mWindows = new List<NoteMailWPFWindow>();

        private void ShowWindow(NoteWindowArg arg, int width, int height)
        {
            NoteMailWPFWindow window = null;
            if (arg.winType == NoteWindowType.LIST || arg.winType == NoteWindowType.READ)
            {
                // The match is on the URL after '#' has been removed, so a#b and ab find the same
                // window.
                window = mWindows.Find(w => w.Arg.url == arg.url);
            }
            if (window != null)
            {
                // A minimized window is set back to Normal before Activate, so it is shown again
                // and not just focused in the taskbar.
                window.WindowState = WindowState.Normal;
                window.Activate();
                return;
            }
            window = new NoteMailWPFWindow(arg);
            window.Width = width;
            window.Height = height;
            // The handler is registered before Show so a closed window always leaves the list.
            // Without it, the URL lookup could return a closed window.
            window.Closed += (sender, e) => mWindows.Remove((NoteMailWPFWindow)sender);
            mWindows.Add(window);
            window.Show();
        }

        public void ShowNoteList(string url)
        {
            // '#' is stripped from list and read URLs before they are stored, which is what makes
            // them comparable in the reuse lookup.
            ShowWindow(new NoteWindowArg(url.Replace("#", ""), NoteWindowType.LIST), LIST_WIN_WIDTH, LIST_WIN_HEIGHT);
        }

        public void ShowNoteRead(string url)
        {
            ShowWindow(new NoteWindowArg(url.Replace("#", ""), NoteWindowType.READ), READ_WIN_WIDTH, READ_WIN_HEIGHT);
        }

        public void ShowNoteWrite(string url)
        {
            ShowWindow(new NoteWindowArg(url, NoteWindowType.WRITE), WRITE_WIN_WIDTH, WRITE_WIN_HEIGHT);
        }

        public void ShowNoteWrite(string url, string email, string name)
        {
            ShowNoteWrite(url, new List<ToMailUser>() { new ToMailUser() { email = email, name = name } });
        }

        public void ShowNoteWrite(string url, List<ToMailUser> users)
        {
            // WRITE_DIRECT carries the recipients in toMailUsers. The list object is passed on as
            // given.
            NoteWindowArg arg = new NoteWindowArg(url, NoteWindowType.WRITE_DIRECT);
            arg.toMailUsers = users;
            ShowWindow(arg, WRITE_WIN_WIDTH, WRITE_WIN_HEIGHT);
        }

        public void AllCloseNoteMailWindow()
        {
            // The list is copied to an array first, because each Close raises Closed, which
            // removes that window from mWindows while the loop is running.
            foreach (NoteMailWPFWindow window in mWindows.ToArray())
            {
                window.Close();
            }
        }
    }

    /// <summary>
    /// WPF 쪽지 창: MyChromiumWebBrowser 로 서버의 쪽지 페이지를 로그인 세션 쿠키로 연다
    /// </summary>
    class NoteMailWPFWindow : Window
    {
        /// <summary>
        /// The login cookies are copied into Chromium before Address is set, so the first page
        /// request goes out with the session.
        /// </summary>
        public NoteMailWPFWindow(NoteWindowArg arg)
        {
            Arg = arg;
            Title = Properties.Resources.LAB_NOTEMAIL;
            NoteMailChromWindow.SetSessionCookie();
            Content = new MyChromiumWebBrowser() { Address = UrlManager.getDefaultServerURL() + arg.url };
        }

        public NoteWindowArg Arg { get; private set; }
    }
}
