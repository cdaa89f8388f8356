/*
 * Opens the note-mail browser windows (list, preview, read and write) as WinForms forms that load
 * pages from the default server URL, and closes them all on request. List, preview and read
 * windows go through ExistCheckNoteWindow, which looks each one up in the shared
 * NoteProcessManager by its URL with '#' removed. On a hit, the existing window is restored and
 * activated; on a miss, a sized window is created, registered under that key, and then shown by
 * the caller. Write windows skip the lookup, so each call opens a new one, which is registered as
 * a write window after Show. AllCloseNoteMailWindow posts a close signal to every registered
 * window.
 */
using System;
using System.Collections.Generic;
using GroupOffice.Common;
using GroupOffice.Common.Server;
using GroupOffice.NoteMail.Define;
using GroupOffice.Util;
using System.Windows.Forms;

namespace GroupOffice.NoteMail.Chromium
{
    /// <summary>
    /// Holds no state of its own; all window bookkeeping lives in
    /// ApplicationCommonData.data.NoteProcessManager, so every instance of this class sees the same
    /// windows.
    /// </summary>
    class NoteMailCRWinformCaller : INoteMailCaller
    {
        /// <summary>
        /// 읽기 창 default width
        /// </summary>
        private const int READ_WIN_WIDTH = 420;
        /// <summary>
        /// 읽기 창 defalut height
        /// </summary>
        private const int READ_WIN_HEIGHT = 465;
        /// <summary>
        /// 라즈 목록 창 default width
        /// </summary>
        private const int LIST_WIN_WIDTH = 740;
        /// <summary>
        /// 리스트 창 defalut heigth
        /// </summary>
        private const int LIST_WIN_HEIGHT = 590;

        /// <summary>
        /// 미리보기창 default width
        /// </summary>
        private const int PREVIEW_WIN_WIDTH = 710;
        /// <summary>
        /// 미리보기창 defalut heigth
        /// </summary>
        private const int PREVIEW_WIN_HEIGHT = 550;
        /// <summary>
        /// 쓰기창 default width
        /// </summary>
        private const int WRITE_WIN_WIDTH = 745;
        /// <summary>
        /// 쓰기창 defalut heigth
        /// </summary>
        private const int WRITE_WIN_HEIGHT = 635;

        /**
         * 존재한다면 확인 show
         */
        private bool ExistCheckNoteWindow(string url, ref NoteMailChromWindow window, int width, int height, NoteWindowType type)
        {
            // Stripping '#' makes "a#b" and "ab" the same registry key, and the new window's
            // server URL below is built from the stripped value too.
            url = url.Replace("#", "");
            // A non-null result means a window for this key already exists; it is handed back
            // through the ref parameter and the method answers false, so the caller only brings it
            // forward.
            window = ApplicationCommonData.data.NoteProcessManager.getRecycleWindow(url);
            if (window == null)
            {
                // Width, height and type apply only to a newly created window; a reused window
                // keeps whatever size it currently has.
                window = new NoteMailChromWindow(UrlManager.getDefaultServerURL() + url, type);
                window.Width = width;
                window.Height = height;
                //창 생성시 필요에 의해 put해둠. 창으로 부터 close singna 처리데이터 담기.
                ApplicationCommonData.data.NoteProcessManager.setWindow(url, window);
                // true tells the caller the window is new, registered but not yet shown, so the
                // caller must call Show.
                return true;
            }
            return false;
        }

        /**
         * 목록 
         */
        public void ShowNoteList(string url)
        {
            NoteMailChromWindow window = null;
            if (ExistCheckNoteWindow(url, ref window, LIST_WIN_WIDTH, LIST_WIN_HEIGHT, NoteWindowType.LIST))
            {
                // Manual start position makes the form use the Location set by
                // SetParentWindowSidePosition; with another StartPosition, Windows would choose
                // the position when Show runs.
                window.StartPosition = FormStartPosition.Manual;
                WinFormPositionControl winCtrl = new WinFormPositionControl();
                winCtrl.SetParentWindowSidePosition(window);

                window.Show();
            }
            else
            {
                // Restoring to Normal first brings a minimized window back before Activate gives
                // it focus.
                window.WindowState = FormWindowState.Normal;
                window.Activate();
            }
        }

        /**
         * 미리보기
         */
        public void ShowNotePreview(string url)
        {
            NoteMailChromWindow window = null;
            if (ExistCheckNoteWindow(url, ref window, PREVIEW_WIN_WIDTH, PREVIEW_WIN_HEIGHT, NoteWindowType.PREVIEW))
            {
                // Unlike the list window, the preview window gets no side placement and opens at
                // the form's default start position.
                window.Show();
            }
            else
            {
                window.WindowState = FormWindowState.Normal;
                window.Activate();
            }
        }

        /**
         * 새창 쓰기
         */
        public void ShowNoteWrite(string url)
        {
            // Write windows bypass the URL registry, so opening the same URL twice gives two
            // windows; they are tracked only through setWriteWindow.
            NoteMailChromWindow window = new NoteMailChromWindow(UrlManager.getDefaultServerURL() + url, NoteWindowType.WRITE);
            window.Width = WRITE_WIN_WIDTH;
            window.Height = WRITE_WIN_HEIGHT;
            window.Show();
            ApplicationCommonData.data.NoteProcessManager.setWriteWindow(window);
        }

        /**
         * 새창 쓰기
         * 즉시 답장 전송
         */
        public void ShowNoteWrite(string url, string email, string name)
        {
            // The one recipient is handed to the WRITE_DIRECT window before Show, so it is set
            // before the window first appears.
            NoteMailChromWindow window = new NoteMailChromWindow(UrlManager.getDefaultServerURL() + url, NoteWindowType.WRITE_DIRECT);
            window.Width = WRITE_WIN_WIDTH;
            window.Height = WRITE_WIN_HEIGHT;
            window.AddToMailUser(email, name);
            window.Show();
            ApplicationCommonData.data.NoteProcessManager.setWriteWindow(window);
        }

        /// <summary>
        /// Same as the single-recipient overload, but the whole list of recipients is handed over
        /// at once.
        /// </summary>
        public void ShowNoteWrite(string url, List<ToMailUser> users)
        {
            NoteMailChromWindow window = new NoteMailChromWindow(UrlManager.getDefaultServerURL() + url, NoteWindowType.WRITE_DIRECT);
            window.Width = WRITE_WIN_WIDTH;
            window.Height = WRITE_WIN_HEIGHT;
            window.AddToMailUsers(users);
            window.Show();
            ApplicationCommonData.data.NoteProcessManager.setWriteWindow(window);
        }

        /**
         * 읽기창
         */
        public void ShowNoteRead(string url)
        {
            NoteMailChromWindow window = null;
            // Read windows use the smallest default size (420 by 465) and no placement step.
            if (ExistCheckNoteWindow(url, ref window, READ_WIN_WIDTH, READ_WIN_HEIGHT, NoteWindowType.READ))
            {
                window.Show();
            }
            else
            {
                window.WindowState = FormWindowState.Normal;
                window.Activate();
            }
        }

        /// <summary>
        /// NoteMail 관련 Window 모두 닫기
        /// </summary>
        public void AllCloseNoteMailWindow()
        {
            // BeginInvoke only queues CloseSignalEvent on each window's UI thread and returns at
            // once, so the windows close after this method returns, and the try covers only
            // enumeration and posting, not errors raised later inside CloseSignalEvent.
            try
            {
                foreach (NoteMailChromWindow window in ApplicationCommonData.data.NoteProcessManager.GetAllWindows())
                {
                    window.BeginInvoke(new EventHandler(delegate
                    {
                        window.CloseSignalEvent(null);
                    }));
                }

                foreach (NoteMailChromWindow window in ApplicationCommonData.data.NoteProcessManager.GetAllWriteWindows())
                {
                    window.BeginInvoke(new EventHandler(delegate
                    {
                        window.CloseSignalEvent(null);
                    }));
                }

                // The window stored under UrlManager.APP_NOTEMAIL is fetched separately with
                // getWindow and signalled only when present.
                NoteMailChromWindow listWindow = ApplicationCommonData.data.NoteProcessManager.getWindow(UrlManager.APP_NOTEMAIL);
                if (listWindow != null)
                {
                    listWindow.BeginInvoke(new EventHandler(delegate
                    {
                        listWindow.CloseSignalEvent(null);
                    }));
                }
            }
            catch (Exception e)
            {
                // Only the message is logged and the exception is swallowed, so callers never see
                // a failure here.
                Logger.writeError("AllCloseNoteMailWindow Exception " + e.Message);
            }
        }
    }
}
