using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows.Forms;
using GroupOffice.Common;
using GroupOffice.Common.Server;
using GroupOffice.NoteMail;
using GroupOffice.NoteMail.Chromium;
using GroupOffice.NoteMail.Define;
using GroupOfficeServer;
using Xunit;

namespace GroupOffice.Tests
{
    /// <summary>
    /// Note windows (Windows Forms, which runs under Mono) on their own message-pumping STA thread, as the program's
    /// UI thread would hold them; the callers are invoked into that thread.
    /// </summary>
    [Collection("program")]
    public class NoteMailTests : IDisposable
    {
        private readonly StandInServer server;
        /// <summary>
        /// A caller for each test instance; the static UI thread is shared by all of them.
        /// </summary>
        private readonly NoteMailCRWinformCaller caller = new NoteMailCRWinformCaller();

        // one UI thread for all the tests: Mono's Windows Forms does not start a second message loop after one ended
        private static readonly Control ui = StartUiThread();

        /// <summary>
        /// The Control is created on the new thread, so its handle belongs to that thread, and
        /// CreateControl makes the handle exist so Invoke can be used at once. The event holds the
        /// caller until then; without it the method could return null. Application.Run with no form
        /// pumps until the thread ends, and IsBackground lets the test process exit while it still
        /// runs.
        /// </summary>
        private static Control StartUiThread()
        {
            Control control = null;
            ManualResetEvent ready = new ManualResetEvent(false);
            Thread thread = new Thread(() =>
            {
                control = new Control();
                control.CreateControl();
                ready.Set();
                Application.Run();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            ready.WaitOne();
            return control;
        }

        public NoteMailTests()
        {
            server = TestEnvironment.StartServer();
            // A fresh manager, so windows tracked by an earlier test are not counted here.
            ApplicationCommonData.data.NoteProcessManager = new NoteProcessManagerInfo();
        }

        public void Dispose()
        {
            // The windows are closed on the UI thread that created them.
            OnUi(() => caller.AllCloseNoteMailWindow());
            server.Stop();
        }

        private void OnUi(Action action)
        {
            // Invoke blocks until the action has run on the UI thread, so the checks after it see
            // its effects.
            ui.Invoke(action);
        }

        private T OnUi<T>(Func<T> func)
        {
            // Invoke returns object; the cast gives back the function's own result type.
            return (T)ui.Invoke(func);
        }

        /// <summary>
        /// Read on each use, because the constructor replaces the manager for every test.
        /// </summary>
        private static NoteProcessManagerInfo Windows
        {
            get { return ApplicationCommonData.data.NoteProcessManager; }
        }

        [Fact]
        public void NoteListOpensOnceAndTheSameWindowComesBackForTheSameUrl()
        {
            TestEnvironment.Login("alice", "alice-pw");
            OnUi(() => caller.ShowNoteList(UrlManager.APP_NOTEMAIL));
            NoteMailChromWindow list = Windows.getWindow(UrlManager.APP_NOTEMAIL);
            Assert.NotNull(list);
            Assert.Equal(NoteWindowType.LIST, list.WindowType);
            Assert.True(OnUi(() => list.Visible));

            OnUi(() => list.WindowState = FormWindowState.Minimized);
            // The same URL with "#" appended still finds the minimized list. Only one window
            // exists, and it is restored to Normal.
            OnUi(() => caller.ShowNoteList(UrlManager.APP_NOTEMAIL + "#"));
            Assert.Same(list, Assert.Single(Windows.GetAllWindows()));
            Assert.Equal(FormWindowState.Normal, OnUi(() => list.WindowState));

            // a closed window is not brought back: the next call opens a new one
            OnUi(() => list.Close());
            // Closing the window removes it from the manager's list.
            Assert.Empty(Windows.GetAllWindows());
            OnUi(() => caller.ShowNoteList(UrlManager.APP_NOTEMAIL));
            Assert.NotSame(list, Windows.getRecycleWindow(UrlManager.APP_NOTEMAIL));
        }

        [Fact]
        public void NoteWriteWindowToTwoUsersCarriesBoth()
        {
            List<ToMailUser> users = new List<ToMailUser>()
            {
                new ToMailUser() { email = "bob@alpha.example", name = "Bob Lee" },
                new ToMailUser() { email = "carol@alpha.example", name = "Carol Park" },
            };
            // as the profile window calls it (setting NoteMailWPFChromiumUse off: the Windows Forms window)
            OnUi(() => NoteWindowCallManager.GetInstance().callNoteWrite(UrlManager.APP_NOTEMAIL_WRITE, users));
            // Both recipients go into one WRITE_DIRECT window, in the order given.
            NoteMailChromWindow write = Assert.Single(Windows.GetAllWriteWindows());
            Assert.Equal(NoteWindowType.WRITE_DIRECT, write.WindowType);
            Assert.Equal(new[] { "bob@alpha.example", "carol@alpha.example" }, write.ToMailUsers.ConvertAll(u => u.email));
            Assert.Equal(new[] { "Bob Lee", "Carol Park" }, write.ToMailUsers.ConvertAll(u => u.name));

            // A second write call opens another window and does not reuse the first; the new one
            // is second in the list.
            OnUi(() => caller.ShowNoteWrite(UrlManager.APP_NOTEMAIL_WRITE, "sales@alpha.example", "Sales"));
            Assert.Equal(2, Windows.GetAllWriteWindows().Count);
            Assert.Equal("sales@alpha.example", Assert.Single(Windows.GetAllWriteWindows()[1].ToMailUsers).email);
        }

        [Fact]
        public void AllCloseNoteMailWindowClosesEveryWindowItOpened()
        {
            OnUi(() =>
            {
                caller.ShowNoteList(UrlManager.APP_NOTEMAIL);
                caller.ShowNoteRead(UrlManager.APP_NOTEMAIL_READ + "/7");
                caller.ShowNotePreview(UrlManager.APP_NOTEMAIL_READ + "/8");
                caller.ShowNoteWrite(UrlManager.APP_NOTEMAIL_WRITE);
                caller.ShowNoteWrite(UrlManager.APP_NOTEMAIL_WRITE, "bob@alpha.example", "Bob Lee");
            });
            List<NoteMailChromWindow> opened = Windows.GetAllWindows();
            opened.AddRange(Windows.GetAllWriteWindows());
            // Three windows come from GetAllWindows (list, read, preview) and two from
            // GetAllWriteWindows, five in all.
            Assert.Equal(5, opened.Count);

            OnUi(() => caller.AllCloseNoteMailWindow());
            // Disposal is polled for, in 50 ms steps for at most 10 s, and not taken for done when
            // the invoked call returns.
            Stopwatch clock = Stopwatch.StartNew();
            while (!opened.TrueForAll(w => w.IsDisposed) && clock.ElapsedMilliseconds < 10000)
            {
                Thread.Sleep(50);
            }
            Assert.All(opened, w => Assert.True(w.IsDisposed));
            Assert.Empty(Windows.GetAllWindows());
            Assert.Empty(Windows.GetAllWriteWindows());
        }
    }
}
