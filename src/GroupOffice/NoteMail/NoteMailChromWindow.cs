/*
 * A WinForms window filled by a Chromium browser that loads a note page after the app's login
 * cookies have been copied into Chromium's global cookie store. It records its window type and a
 * recipient list that callers can extend for write windows. When it closes, it removes itself from
 * NoteProcessManager. CloseSignalEvent lets a logout or shutdown signal close it. SetSessionCookie
 * is static, and the WPF note window calls it too.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Windows.Forms;
using CefSharp;
using CefSharp.WinForms;
using GroupOffice.Common;
using GroupOffice.Common.Server;
using GroupOffice.NoteMail.Define;
using GroupOffice.Properties;
using GroupOffice.Util;

namespace GroupOffice.NoteMail
{
    /// <summary>
    /// 쪽지 창 (WinForm + Chromium): 서버의 쪽지 페이지를 로그인 세션 쿠키로 연다
    /// </summary>
    public class NoteMailChromWindow : Form
    {
        private readonly ChromiumWebBrowser mBrowser;

        public NoteMailChromWindow(string url, NoteWindowType type)
        {
            WindowType = type;
            ToMailUsers = new List<ToMailUser>();
            Text = Resources.LAB_NOTEMAIL;

            mBrowser = new ChromiumWebBrowser();
            mBrowser.Dock = DockStyle.Fill;
            Controls.Add(mBrowser);

            // Cookies are set before Load so the first request already carries them.
            SetSessionCookie();
            mBrowser.Load(url);
            Logger.writeDebug("NoteMailChromWindow/" + type + " url=" + url);

            // This runs on every close path, including CloseSignalEvent, so NoteProcessManager
            // does not keep closed windows.
            FormClosed += (sender, e) => ApplicationCommonData.data.NoteProcessManager.removeWindow(this);
        }

        public NoteWindowType WindowType { get; private set; }

        /// <summary>쓰기 창의 받는 사람</summary>
        public List<ToMailUser> ToMailUsers { get; private set; }

        public void AddToMailUser(string email, string name)
        {
            ToMailUsers.Add(new ToMailUser() { email = email, name = name });
        }

        public void AddToMailUsers(List<ToMailUser> users)
        {
            ToMailUsers.AddRange(users);
        }

        /// <summary>
        /// 닫기 신호 (로그아웃, 종료)
        /// </summary>
        public void CloseSignalEvent(object arg)
        {
            // A signal that arrives after the form has been disposed does nothing.
            if (!IsDisposed)
            {
                Close();
            }
        }

        /// <summary>
        /// 로그인 세션 쿠키를 Chromium 에 넣는다 (SessionChecker.SetSessionCookie 와 같이)
        /// </summary>
        public static void SetSessionCookie()
        {
            // Cookies are read for the default server URL only, so cookies held for other hosts
            // are not copied.
            Uri uri = new Uri(UrlManager.getDefaultServerURL());
            CookieCollection cookies = ApplicationCommonData.data.CookieContainer.GetCookies(uri);
            foreach (System.Net.Cookie cookie in cookies)
            {
                Logger.writeDebug("NoteMailWindow/SetSessionCookie/cookieName =" + cookie.Name);
                // Only name, value, domain and path are copied, and every cookie is set against
                // the server root URL. Expiry and the other attributes are left at the CefSharp
                // defaults.
                Cef.GetGlobalCookieManager().SetCookie(uri.ToString(), new CefSharp.Cookie()
                {
                    Name = cookie.Name,
                    Value = cookie.Value,
                    Domain = cookie.Domain,
                    Path = cookie.Path
                });
            }
        }
    }
}
