/*
 * Collects small application-wide helpers that share no state: reading the program's version and
 * product name, adding and removing its per-user startup entry in the registry, checking the
 * runtime version, raising the HTTP connection limit, playing a notification sound, building and
 * opening a groupware "gate" address that carries the current session token, and finding a
 * ScrollViewer inside a WPF visual tree.
 */
using System;
using System.Diagnostics;
using System.Media;
using System.Net;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using GroupOffice.Common;
using GroupOffice.Common.Server;
using Microsoft.Win32;

namespace GroupOffice.Util
{
    public static class ControlUtil
    {
        /// <summary>
        /// The per-user Run key: programs listed here under a value name are started when the user
        /// signs in to Windows.
        /// </summary>
        private const string STARTUP_REGISTRY = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";
        private const string STARTUP_NAME = "GroupOfficeMessenger";
        private const string URL_GOGATE = "/api/gate";

        public static string GetAppVersionString()
        {
            return Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        public static string GetAppTitleString()
        {
            return System.Windows.Forms.Application.ProductName;
        }

        /// <summary>
        /// 윈도우 시작 시 자동실행 등록
        /// </summary>
        public static void AddStartUpRegist()
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(STARTUP_REGISTRY))
            {
                // The path is wrapped in quotes so that an install path containing spaces is read
                // as a single command.
                key.SetValue(STARTUP_NAME, "\"" + Assembly.GetExecutingAssembly().Location + "\"");
            }
        }

        public static void RemoveStartUpRegist()
        {
            // CreateSubKey opens the key writable and creates it if absent. DeleteValue with false
            // does not throw when the value is missing, so removing twice is harmless.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(STARTUP_REGISTRY))
            {
                key.DeleteValue(STARTUP_NAME, false);
            }
        }

        public static bool IsValidDotNetVersion()
        {
            // Environment.Version is the CLR version, so any .NET Framework 4.x runtime passes.
            bool valid = Environment.Version.Major >= 4;
            if (!valid)
            {
                Logger.writeError("ControlUtil/IsValidDotNetVersion invalid version=" + Environment.Version);
            }
            return valid;
        }

        public static void ResetMaxConnection()
        {
            // The limit applies per host, and only to ServicePoint objects created after this
            // call, so it should run before the first request.
            ServicePointManager.DefaultConnectionLimit = 100;
        }

        public static void PlayAlimSound()
        {
            SystemSounds.Asterisk.Play();
        }

        /// <summary>
        /// 세션 토큰으로 그룹웨어 페이지를 여는 gate 주소
        /// </summary>
        public static string getGOGateURL(string url, string companyId)
        {
            // The pieces are joined without URL-encoding, in the order companyId, token, url, with
            // url as the last parameter.
            return UrlManager.getDefaultServerURL(ApplicationCommonData.data.IsHttps) + UrlManager.GetServerContext() + URL_GOGATE
                + "?companyId=" + companyId + "&token=" + CookieManager.getCurrentCookieSessionID() + "&url=" + url;
        }

        public static void OpenGOGate(string url, string companyId)
        {
            // Starting a URL as a process hands it to the shell, which opens it in the default
            // browser.
            Process.Start(getGOGateURL(url, companyId));
        }

        /// <summary>
        /// Depth-first search in child order that returns the first ScrollViewer found, the element
        /// itself included, or null. It walks the visual tree, so it finds nothing until the
        /// control's template has been applied.
        /// </summary>
        public static DependencyObject GetScrollViewer(DependencyObject element)
        {
            if (element is ScrollViewer)
                return element;

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                DependencyObject result = GetScrollViewer(VisualTreeHelper.GetChild(element, i));
                if (result != null)
                    return result;
            }
            return null;
        }

        public static ScrollViewer GetScrollVeiwerFromTreeView(TreeView treeView)
        {
            // Null when the TreeView has no ScrollViewer in its visual tree yet.
            return GetScrollViewer(treeView) as ScrollViewer;
        }
    }
}
