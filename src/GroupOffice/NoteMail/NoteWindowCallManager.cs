/*
 * Routes note window requests to one of two INoteMailCaller implementations, choosing on every
 * call by the NoteMailWPFChromiumUse setting. GetInstance hands out one shared manager. Each
 * caller is created on first use and then kept. If the setting is switched, new windows go to the
 * other caller while windows the first caller opened stay tracked. AllCloseNoteMailWindow closes
 * windows through each caller that has been created.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using GroupOffice.Common;
using GroupOffice.NoteMail.Chromium;
using GroupOffice.NoteMail.ChromiumWPF;

namespace GroupOffice.NoteMail
{
    /// <summary>
    /// 쪽지 창 호출: WinForm Chromium 창 (NoteMailCRWinformCaller), 설정 NoteMailWPFChromiumUse 이면 WPF Chromium 창
    /// </summary>
    class NoteWindowCallManager
    {
        /// <summary>
        /// The instance is created on the first GetInstance call.
        /// </summary>
        private static NoteWindowCallManager instance;

        private INoteMailCaller mWinformCaller;
        private INoteMailCaller mWPFCaller;

        public static NoteWindowCallManager GetInstance()
        {
            if (instance == null)
            {
                instance = new NoteWindowCallManager();
            }
            return instance;
        }

        private INoteMailCaller GetCaller()
        {
            // The setting is read on every call, so a change takes effect on the next window
            // without a restart.
            if (ApplicationConfigData.GetConfig().GetNoteMailWPFChromiumUse())
            {
                if (mWPFCaller == null)
                {
                    mWPFCaller = NewWPFCaller();
                }
                return mWPFCaller;
            }
            // The WinForms caller is the default whenever the WPF setting is off.
            if (mWinformCaller == null)
            {
                mWinformCaller = new NoteMailCRWinformCaller();
            }
            return mWinformCaller;
        }

        // WPF 형식은 이 메서드에서만 (WinForm 창만 쓸 때 WPF 를 불러오지 않도록)
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static INoteMailCaller NewWPFCaller()
        {
            return new NoteMailWPFCaller();
        }

        public void callNoteList(string url)
        {
            GetCaller().ShowNoteList(url);
        }

        public void callNoteWrite(string url)
        {
            GetCaller().ShowNoteWrite(url);
        }

        public void callNoteWrite(string url, string email, string name)
        {
            GetCaller().ShowNoteWrite(url, email, name);
        }

        public void callNoteWrite(string url, List<ToMailUser> users)
        {
            GetCaller().ShowNoteWrite(url, users);
        }

        /// <summary>
        /// 로그아웃/종료: 열린 쪽지 창 모두 닫기 (설정이 바뀌었어도 양쪽 모두)
        /// </summary>
        public void AllCloseNoteMailWindow()
        {
            // A caller that was never created has opened no windows, so a null caller is skipped.
            if (mWinformCaller != null)
            {
                mWinformCaller.AllCloseNoteMailWindow();
            }
            if (mWPFCaller != null)
            {
                mWPFCaller.AllCloseNoteMailWindow();
            }
        }
    }
}
