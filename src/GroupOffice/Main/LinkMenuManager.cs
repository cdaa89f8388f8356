using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using GroupOffice.Common;
using GroupOffice.Common.Server;
using GroupOffice.Main.Model;
using GroupOffice.Util;

namespace GroupOffice.Main
{
    /// <summary>
    /// 메인 화면 링크 메뉴 버튼: 바로가기 목록 (로그인 때 읽은 ApplicationCommonData.data.LegacyLinkMenu) 과 링크 열기
    /// </summary>
    public static class LinkMenuManager
    {
        public const string MSG_LOAD_FAIL = "The link menu could not be loaded.";

        /// <summary>
        /// 버튼 아래에 바로가기 목록을 연다. 읽기에 실패했으면 그 안내만 보인다
        /// </summary>
        public static void ShowLinkMenu(FrameworkElement target)
        {
            LinkMenuModel linkMenu = ApplicationCommonData.data.LegacyLinkMenu;
            ContextMenu menu = new ContextMenu();
            if (linkMenu == null || linkMenu.IsLoadFail)
            {
                menu.Items.Add(new MenuItem() { Header = MSG_LOAD_FAIL, IsEnabled = false });
            }
            else
            {
                foreach (LinkMenuItem item in linkMenu.GetLinkMenuCollection())
                {
                    MenuItem menuItem = new MenuItem() { Header = item.AppName };
                    menuItem.Click += (sender, e) => OpenLink(item);
                    menu.Items.Add(menuItem);
                }
            }
            menu.PlacementTarget = target;
            menu.Placement = PlacementMode.Bottom;
            menu.IsOpen = true;
        }

        /// <summary>
        /// NEW: 기본 브라우저, EXE: 프로그램 실행, SELF: 메신저 안의 창 (LinkMenuWindow)
        /// </summary>
        public static void OpenLink(LinkMenuItem item)
        {
            string url = GetLinkUrl(item);
            Logger.writeInfo("LinkMenuManager/OpenLink id=" + item.LinkId + ", location=" + item.LocationType + ", url=" + url);
            try
            {
                if (item.LocationType == LinkLocationType.SELF)
                {
                    Common.BaseWindow.BaseWindow.ShowActiveSingleWindow(typeof(LinkMenuWindow), item.LinkId.ToString(), item);
                }
                else
                {
                    Process.Start(url);
                }
            }
            catch (Exception e)
            {
                Logger.writeError("LinkMenuManager/OpenLink Exception " + e.Message);
            }
        }

        /// <summary>
        /// 링크 주소: 프로그램은 그대로, 시스템 링크는 세션으로 여는 gate 주소, 서버 경로 ("/app/mail") 는 서버 주소를 붙인다
        /// </summary>
        public static string GetLinkUrl(LinkMenuItem item)
        {
            if (item.LocationType == LinkLocationType.EXE)
            {
                return item.Url;
            }
            if (item.IsSystemLink())
            {
                return ControlUtil.getGOGateURL(StringUtil.UrlEncode(item.Url), ApplicationCommonData.data.CurruntCompany.CompanyId);
            }
            if (item.Url.StartsWith("/"))
            {
                return UrlManager.getDefaultServerURL(ApplicationCommonData.data.IsHttps) + item.Url;
            }
            return item.Url;
        }
    }
}
