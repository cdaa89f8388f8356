/*
 * Routes clicks from two menus into one set of events and keeps those menus in step with the
 * session state: the WPF context menu on the main window's button and a WinForms NotifyIcon tray
 * menu that this class builds itself. Each click handler raises a MenuEvent that the owning window
 * subscribes to, so the window reacts in one place whichever menu was used.
 * SetMainContextMenuVisible enables or disables items by fixed index for the init, login, lock and
 * unlock states, and also swaps the tray icon. SetLoginUI and SetLogoutUI wrap it with tooltip
 * text and, on logout, navigation back to the login page. The expected order is: the constructor,
 * then InitializeMainContextMenuEvent and InitializeTrayNotifyIcon, then the state methods, with
 * DisposeTrayIcon last.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using System.Windows.Forms;
using GroupOffice.Common;
using GroupOffice.Properties;
using MenuItem = System.Windows.Controls.MenuItem;
using ContextMenu = System.Windows.Forms.ContextMenu;
using System.Windows;

namespace GroupOffice.Main
{
    /// <summary>
    /// MainWindow의 상태에 따라 동작을 관리하는 Class
    /// </summary>
    internal class MainWindowStatusManager
    {
        /// <summary>
        /// BaseContextMenu(MainContextMenu, TrayContextMenu)의 Index 정보 - Profile
        /// </summary>
        private const int BCM_PROFILE = 0;
        /// <summary>
        /// BaseContextMenu(MainContextMenu, TrayContextMenu)의 Index 정보 - SaveChat
        /// </summary>
        private const int BCM_SAVECHAT = 1;
        /// <summary>
        /// BaseContextMenu(MainContextMenu, TrayContextMenu)의 Index 정보 - Config
        /// </summary>
        private const int BCM_CONFIG = 2;
        /// <summary>
        /// BaseContextMenu(MainContextMenu, TrayContextMenu)의 Index 정보 - TodayConfig
        /// </summary>
        private const int BCM_TODAY_CONFIG = 4;
        /// <summary>
        /// BaseContextMenu(MainContextMenu, TrayContextMenu)의 Index 정보 - Version
        /// </summary>
        private const int BCM_VERSION = 6;
        /// <summary>
        /// BaseContextMenu(MainContextMenu, TrayContextMenu)의 Index 정보 - Lock
        /// </summary>
        private const int BCM_LOCK = 8;
        /// <summary>
        /// BaseContextMenu(MainContextMenu, TrayContextMenu)의 Index 정보 - Logout
        /// </summary>
        private const int BCM_LOGOUT = 9;
        /// <summary>
        /// BaseContextMenu(MainContextMenu, TrayContextMenu)의 Index 정보 - ServerInit
        /// </summary>
        private const int BCM_SERVER_INIT = 10;
        /// <summary>
        /// BaseContextMenu(MainContextMenu, TrayContextMenu)의 Index 정보 - Exit
        /// </summary>
        private const int BCM_EXIT = 11;

        /// <summary>
        /// TrayContextMenu의 Index 정보 - Open
        /// </summary>
        private const int CCM_OPEN = 0;
        /// <summary>
        /// TrayContextMenu의 Index 정보 - Config
        /// </summary>
        private const int CCM_CONFIG = 1;
        /// <summary>
        /// TrayContextMenu의 Index 정보 - Today Config
        /// </summary>
        private const int CCM_TODAY_CONFIG = 2;
        /// <summary>
        /// TrayContextMenu의 Index 정보 - Version
        /// </summary>
        private const int CCM_VERSION = 3;
        /// <summary>
        /// TrayContextMenu의 Index 정보 - Lock
        /// </summary>
        private const int CCM_LOCK = 4;
        /// <summary>
        /// TrayContextMenu의 Index 정보 - Logout
        /// </summary>
        private const int CCM_LOGOUT = 5;
        /// <summary>
        /// TrayContextMenu의 Index 정보 - Exit
        /// </summary>
        private const int CCM_EXIT = 6;

        /// <summary>
        /// 메뉴 클릭 시 호출되는 이벤트 delegate
        /// </summary>
        public delegate void MenuEvent(object sender);

        /// <summary>
        /// MainWindow.xaml의 tray icon을 관리하기 위한 객체
        /// </summary>
        private NotifyIcon trayIconController;
        /// <summary>
        /// Parent MainWindow
        /// </summary>
        private MainWindow parent;

        /// <summary>
        /// MainContextMenu, TrayContextMenu의 Open 버튼에 이벤트 할당
        /// </summary>
        public event MenuEvent OpenEvent;
        /// <summary>
        /// MainContextMenu, TrayContextMenu의 Version 버튼에 이벤트 할당
        /// </summary>
        public event MenuEvent VersionEvent;
        /// <summary>
        /// MainContextMenu, TrayContextMenu의 Config 버튼에 이벤트 할당
        /// </summary>
        public event MenuEvent ConfigEvent;
        /// <summary>
        /// MainContextMenu, TrayContextMenu의 Config Today 버튼에 이벤트 할당
        /// </summary>
        public event MenuEvent TodayConfigEvent;
        /// <summary>
        /// MainContextMenu의 Profile 버튼에 이벤트 할당
        /// </summary>
        public event MenuEvent ProfileEvent;
        /// <summary>
        /// MainContextMenu, TrayContextMenu의 Logout 버튼에 이벤트 할당
        /// </summary>
        public event MenuEvent LogoutEvent;
        /// <summary>
        /// MainContextMenu, TrayContextMenu의 Lock 버튼에 이벤트 할당
        /// </summary>
        public event MenuEvent LockEvent;
        /// <summary>
        /// MainContextMenu, TrayContextMenu의 ServerInit 버튼에 이벤트 할당
        /// </summary>
        public event MenuEvent ServerInitEvent;
        /// <summary>
        /// MainContextMenu, TrayContextMenu의 Exit 버튼에 이벤트 할당
        /// </summary>
        public event MenuEvent ExitEvent;
        /// <summary>
        /// MainContextMenu의 SaveChat 버튼에 이벤트 할당
        /// </summary>
        public event MenuEvent SaveChatEvent;

        /// <summary>
        /// MainWindowStatusManager 생성자
        /// </summary>
        /// <param name="mw"> MainWindowStatusManager Parent MainWindow </param>
        public MainWindowStatusManager(MainWindow mw)
        {
            // Only the reference is stored. The window's _MainContextMenuButton menu, loginPage
            // and _MainFrame are read each time a method runs, so the window's content must exist
            // before InitializeMainContextMenuEvent or any state method is called.
            this.parent = mw;
        }

        /// <summary>
        /// MainWindow.xaml.cs에 Context Menu에 대한 click event를 할당
        /// </summary>
        public void InitializeMainContextMenuEvent()
        {
            ((MenuItem)(parent._MainContextMenuButton.ContextMenu.Items.GetItemAt(BCM_PROFILE))).Click += new System.Windows.RoutedEventHandler(this.ProfileContextMenu_Click);
            ((MenuItem)(parent._MainContextMenuButton.ContextMenu.Items.GetItemAt(BCM_SAVECHAT))).Click += new System.Windows.RoutedEventHandler(this.SaveChatContextMenu_Click);
            ((MenuItem)(parent._MainContextMenuButton.ContextMenu.Items.GetItemAt(BCM_CONFIG))).Click += new System.Windows.RoutedEventHandler(this.ConfigContextMenu_Click);
            ((MenuItem)(parent._MainContextMenuButton.ContextMenu.Items.GetItemAt(BCM_TODAY_CONFIG))).Click += new System.Windows.RoutedEventHandler(this.TodayConfigContextMenu_Click);
            ((MenuItem)(parent._MainContextMenuButton.ContextMenu.Items.GetItemAt(BCM_VERSION))).Click += new System.Windows.RoutedEventHandler(this.VersionContextMenu_Click);
            ((MenuItem)(parent._MainContextMenuButton.ContextMenu.Items.GetItemAt(BCM_LOCK))).Click += new System.Windows.RoutedEventHandler(this.LockContextMenu_Click);
            ((MenuItem)(parent._MainContextMenuButton.ContextMenu.Items.GetItemAt(BCM_LOGOUT))).Click += new System.Windows.RoutedEventHandler(this.LogoutContextMenu_Click);
            ((MenuItem)(parent._MainContextMenuButton.ContextMenu.Items.GetItemAt(BCM_SERVER_INIT))).Click += new System.Windows.RoutedEventHandler(this.ServerInitContextMenu_Click);
            ((MenuItem)(parent._MainContextMenuButton.ContextMenu.Items.GetItemAt(BCM_EXIT))).Click += new System.Windows.RoutedEventHandler(this.ExitContextMenu_Click);
        }

        /// <summary>
        /// MainWindow.xaml.cs NotifyIcon(TrayIcon) 객체 설정
        /// </summary>
        public void InitializeTrayNotifyIcon()
        {
            // The tray uses the WinForms NotifyIcon because WPF has no tray icon control of its
            // own, which is why this class imports both menu namespaces.
            trayIconController = new NotifyIcon();
            // The icon starts as the normal icon; SetMainContextMenuVisible later switches between
            // icon16 and lock_icon16.
            trayIconController.Icon = Resources.icon16;
            // A double-click raises the same OpenEvent as the tray Open item, so OpenEvent needs a
            // subscriber before the icon is shown.
            trayIconController.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.TrayIcon_MouseDoubleClick);
            // This text is the hover tooltip. SetLogoutUI restores this same pre-login message,
            // and SetLoginUI replaces it with the company and user text.
            trayIconController.Text = Resources.MSG_PRELOGIN_TASK;
            // Setting Visible shows the icon at once, even before the menu is attached on the next
            // line.
            trayIconController.Visible = true;
            // The tray menu is attached last. SetMainContextMenuVisible indexes into
            // trayIconController.ContextMenu.MenuItems, so it must not run before this method has
            // finished.
            SetTrayContextMenu();
        }

        /// <summary>
        /// Tray Context Menu를 설정 및 등록
        /// </summary>
        private void SetTrayContextMenu()
        {
            // ContextMenu resolves to the WinForms type through the alias at the top, as
            // NotifyIcon takes only a WinForms menu. Each item is built as
            // System.Windows.Forms.MenuItem, spelled out in full, because the bare name MenuItem
            // is aliased to the WPF type.
            ContextMenu menu = new ContextMenu();

            // Items are appended in a fixed order, and that order defines the CCM_ constants: Open
            // 0, Config 1, TodayConfig 2, Version 3, Lock 4, Logout 5, Exit 6. Inserting or
            // reordering an item here means updating those constants, or SetMainContextMenuVisible
            // will toggle the wrong entries.
            System.Windows.Forms.MenuItem itemToAdd = new System.Windows.Forms.MenuItem();
            itemToAdd.Text = Resources.MENU_OPEN;
            itemToAdd.Click += new System.EventHandler(this.OpenTrayContextMenu_Click);
            menu.MenuItems.Add(itemToAdd);

            // Index 1. It raises the same ConfigEvent as the main menu's Config item; the sender
            // is a WinForms MenuItem here and a WPF MenuItem when the click comes from the main
            // menu.
            itemToAdd = new System.Windows.Forms.MenuItem();
            itemToAdd.Text = Resources.MENU_CONFIG;
            itemToAdd.Click += new System.EventHandler(this.ConfigTrayContextMenu_Click);
            menu.MenuItems.Add(itemToAdd);

            // Index 2, shares TodayConfigEvent with the main menu.
            itemToAdd = new System.Windows.Forms.MenuItem();
            itemToAdd.Text = Resources.TODAY_CONFIG;
            itemToAdd.Click += new System.EventHandler(this.TodayConfigTrayContextMenu_Click);
            menu.MenuItems.Add(itemToAdd);

            // Index 3. Version is enabled in all four states that SetMainContextMenuVisible
            // handles.
            itemToAdd = new System.Windows.Forms.MenuItem();
            itemToAdd.Text = Resources.MENU_VERSION;
            itemToAdd.Click += new System.EventHandler(this.VersionTrayContextMenu_Click);
            menu.MenuItems.Add(itemToAdd);

            // Index 4. The same item also serves as unlock: in the lock state
            // SetMainContextMenuVisible changes its text to MENU_UNLOCK, but a click still raises
            // LockEvent, so the handler must tell locking from unlocking by its own state.
            itemToAdd = new System.Windows.Forms.MenuItem();
            itemToAdd.Text = Resources.MENU_LOCK;
            itemToAdd.Click += new System.EventHandler(this.LockTrayContextMenu_Click);
            menu.MenuItems.Add(itemToAdd);

            // Index 5, shares LogoutEvent with the main menu.
            itemToAdd = new System.Windows.Forms.MenuItem();
            itemToAdd.Text = Resources.MENU_LOGOUT;
            itemToAdd.Click += new System.EventHandler(this.LogoutTrayContextMenu_Click);
            menu.MenuItems.Add(itemToAdd);

            // Index 6. Exit is enabled in all four handled states. The tray menu has no Profile,
            // SaveChat or ServerInit entries, so those actions can be reached only from the main
            // menu.
            itemToAdd = new System.Windows.Forms.MenuItem();
            itemToAdd.Text = Resources.MENU_EXIT;
            itemToAdd.Click += new System.EventHandler(this.ExitTrayContextMenu_Click);
            menu.MenuItems.Add(itemToAdd);

            // The completed menu is attached only after all seven items are in place, so every
            // CCM_ index is valid from here on.
            trayIconController.ContextMenu = menu;
        }

        /// <summary>
        /// MainWindow Tray Icon(NotifyIcon) 더블 클릭 이벤트
        /// </summary>
        private void TrayIcon_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // The event is invoked with no null check, so a double-click with no OpenEvent
            // subscriber throws NullReferenceException. The same precondition applies to every
            // handler below.
            OpenEvent(sender);
        }

        /// <summary>
        /// Tray Context Menu의 Open 클릭 이벤트
        /// </summary>
        private void OpenTrayContextMenu_Click(object sender, System.EventArgs e)
        {
            // Both this item and a double-click raise OpenEvent; a subscriber can tell them apart
            // only by sender, which is the NotifyIcon for a double-click and the WinForms MenuItem
            // here.
            OpenEvent(sender);
        }
        /// <summary>
        /// Tray Context Menu의 Config 클릭 이벤트
        /// </summary>
        private void ConfigTrayContextMenu_Click(object sender, System.EventArgs e)
        {
            // Tray Config forwards to ConfigEvent, the same event the main menu's Config item
            // raises.
            ConfigEvent(sender);
        }
        /// <summary>
        /// Tray Context Menu의 Config Today 클릭 이벤트
        /// </summary>
        private void TodayConfigTrayContextMenu_Click(object sender, System.EventArgs e)
        {
            // Tray TodayConfig forwards to TodayConfigEvent, which the main menu also raises.
            TodayConfigEvent(sender);
        }
        /// <summary>
        /// Tray Context Menu의  Version 클릭 이벤트
        /// </summary>
        private void VersionTrayContextMenu_Click(object sender, System.EventArgs e)
        {
            // Tray Version forwards to VersionEvent, which the main menu also raises.
            VersionEvent(sender);
        }
        /// <summary>
        /// Context Menu의  Server Init 클릭 이벤트
        /// </summary>
        private void ServerInitContextMenu_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // ServerInitEvent is raised only from the main menu, because the tray menu has no
            // matching item.
            ServerInitEvent(sender);
        }
        /// <summary>
        /// Context Menu의  Lock 클릭 이벤트
        /// </summary>
        private void LockContextMenu_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The main menu's Lock raises the same LockEvent as the tray item, but its header text
            // is never changed here, unlike the tray item's text.
            LockEvent(sender);
        }
        /// <summary>
        /// Context Menu의  Logout 클릭 이벤트
        /// </summary>
        private void LogoutContextMenu_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Main menu Logout forwards to LogoutEvent, which the tray Logout also raises.
            LogoutEvent(sender);
        }
        /// <summary>
        /// Context Menu의 Exit 클릭 이벤트
        /// </summary>
        private void ExitContextMenu_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Exit from the WPF menu; the tray handler below raises the same ExitEvent with a
            // WinForms sender.
            ExitEvent(sender);
        }
        /// <summary>
        /// Tray Context Menu의 Exit 클릭 이벤트
        /// </summary>
        private void ExitTrayContextMenu_Click(object sender, System.EventArgs e)
        {
            // Tray Exit forwards to the same ExitEvent as the main menu's Exit.
            ExitEvent(sender);
        }
        /// <summary>
        /// Tray Context Menu의 Logout 클릭 이벤트
        /// </summary>
        private void LogoutTrayContextMenu_Click(object sender, System.EventArgs e)
        {
            // Tray Logout forwards to the same LogoutEvent as the main menu.
            LogoutEvent(sender);
        }
        /// <summary>
        /// Tray Context Menu의 Lock 클릭 이벤트
        /// </summary>
        private void LockTrayContextMenu_Click(object sender, System.EventArgs e)
        {
            // Tray Lock raises LockEvent whether its text currently reads lock or unlock.
            LockEvent(sender);
        }
        /// <summary>
        /// Main Context Menu의 Profile 클릭 이벤트
        /// </summary>
        private void ProfileContextMenu_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // ProfileEvent has only this source; the tray menu has no Profile item.
            ProfileEvent(sender);
        }
        /// <summary>
        /// Main Context Menu의 Config 클릭 이벤트
        /// </summary>
        private void ConfigContextMenu_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Main menu Config forwards to ConfigEvent, shared with the tray.
            ConfigEvent(sender);
        }
        /// <summary>
        /// Main Context Menu의 Config Today 클릭 이벤트
        /// </summary>
        private void TodayConfigContextMenu_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Main menu TodayConfig forwards to TodayConfigEvent, shared with the tray.
            TodayConfigEvent(sender);
        }
        /// <summary>
        /// Main Context Menu의 SaveChat 클릭 이벤트
        /// </summary>
        private void SaveChatContextMenu_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // SaveChatEvent has only this source; the tray menu has no SaveChat item.
            SaveChatEvent(sender);
        }
        /// <summary>
        /// Main Context Menu의 Version 클릭 이벤트
        /// </summary>
        private void VersionContextMenu_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Main menu Version forwards to VersionEvent, shared with the tray.
            VersionEvent(sender);
        }

        /// <summary>
        /// 로그아웃하면 MainWindow 에 로그아웃 상태일 때 UI 세팅
        /// </summary>
        public void SetLogoutUI(LogoutType type)
        {
            // The menus are updated first, then the tooltip, and the page change comes last.
            SetMainContextMenuVisible(ContextMenuType.TYPE_LOGOUT);
            // Restores the pre-login tooltip that InitializeTrayNotifyIcon first set, so the tray
            // no longer shows the company and user text from SetLoginUI.
            trayIconController.Text = Resources.MSG_PRELOGIN_TASK;
            // USER and SERVER_INIT call the login page's LogoutEvent; any other LogoutType value
            // calls ReloginEvent instead. For example, type USER calls LogoutEvent, and any type
            // other than those two calls ReloginEvent.
            if (type == LogoutType.USER || type == LogoutType.SERVER_INIT)
                parent.loginPage.LogoutEvent();
            else
                parent.loginPage.ReloginEvent();
            // Navigation runs after one of the two calls above has acted on loginPage, so the page
            // is shown in the state that call left it in.
            parent._MainFrame.Navigate(parent.loginPage);
        }

        /// <summary>
        /// 로그인하면 MainWindow 에 로그인 상태일 때 UI 세팅
        /// </summary>
        public void SetLoginUI()
        {
            // This enables the items for a logged-in session; the TYPE_LOGIN case also applies the
            // SSO policy that disables lock and logout.
            SetMainContextMenuVisible(ContextMenuType.TYPE_LOGIN);
            // Builds the tooltip as company name, " - ", user name, then MSG_LOGIN_TASK. For
            // company "X" and user "Y" it starts with "X - Y". This needs
            // ApplicationCommonData.data.CurruntCompany and My to be set already. NotifyIcon.Text
            // throws ArgumentException if the string exceeds its length limit.
            trayIconController.Text = ApplicationCommonData.data.CurruntCompany.CompanyName + " - " + ApplicationCommonData.data.My.UserName + Resources.MSG_LOGIN_TASK;
        }

        /// <summary>
        /// TrayIcon 제거. 업데이트 하기 전 시행
        /// </summary>
        public void DisposeTrayIcon()
        {
            // The icon is hidden before Dispose so it leaves the notification area right away.
            trayIconController.Visible = false;
            // Dispose releases the NotifyIcon, including its icon in the notification area.
            trayIconController.Dispose();
            // Nulling the field lets ShowTrayMessage detect disposal. ShowTrayMessage is the only
            // method here that checks for null; the state methods and DisposeTrayIcon itself would
            // throw if called afterwards.
            trayIconController = null;
        }

        /// <summary>
        /// 트레이 알림 풍선 (ChatMessageDispatcher 의 새 메시지)
        /// </summary>
        public void ShowTrayMessage(string title, string message)
        {
            // The check makes balloon calls after DisposeTrayIcon harmless no-ops instead of
            // throwing.
            if (trayIconController != null)
            {
                // Asks for a 3000 millisecond info balloon; the operating system has final control
                // over how long it stays.
                trayIconController.ShowBalloonTip(3000, title, message, ToolTipIcon.Info);
            }
        }

        /// <summary>
        /// Context Menu가 현재 상황에서 사용가능하도록 UI 제어
        /// </summary>
        public void SetMainContextMenuVisible(ContextMenuType type)
        {
            // Cases assign flags outright rather than toggling them, so calling with the same type
            // twice leaves the same result. The BCM_ and CCM_ constants must match the XAML item
            // order and the order in SetTrayContextMenu.
            switch (type)
            {
                // Before login only Version and Exit are usable in the main menu; the tray also
                // keeps Open enabled.
                case ContextMenuType.TYPE_INIT:
                    ((MenuItem)(parent._MainContextMenuButton.ContextMenu.Items.GetItemAt(BCM_PROFILE))).IsEnabled = false;
                    ((MenuItem)(parent._MainContextMenuButton.ContextMenu.Items.GetItemAt(BCM_SAVECHAT))).IsEnabled = false;
                    ((MenuItem)(parent._MainContextMenuButton.ContextMenu.Items.GetItemAt(BCM_CONFIG))).IsEnabled = false;
                    ((MenuItem)(parent._MainContextMenuButton.ContextMenu.Items.GetItemAt(BCM_TODAY_CONFIG))).IsEnabled = false;
                    ((MenuItem)(parent._MainContextMenuButton.ContextMenu.Items.GetItemAt(BCM_VERSION))).IsEnabled = true;
                    ((MenuItem)(parent._MainContextMenuButton.ContextMenu.Items.GetItemAt(BCM_LOCK))).IsEnabled = false;
                    ((MenuItem)(parent._MainContextMenuButton.ContextMenu.Items.GetItemAt(BCM_LOGOUT))).IsEnabled = false;
                    ((MenuItem)(parent._MainContextMenuButton.ContextMenu.Items.GetItemAt(BCM_SERVER_INIT))).IsEnabled = false;
                    ((MenuItem)(parent._MainContextMenuButton.ContextMenu.Items.GetItemAt(BCM_EXIT))).IsEnabled = true;

                    // Open stays enabled before login, so the window can be brought up from the
                    // tray to log in.
                    trayIconController.ContextMenu.MenuItems[CCM_OPEN].Enabled = true;
                    trayIconController.ContextMenu.MenuItems[CCM_CONFIG].Enabled = false;
                    trayIconController.ContextMenu.MenuItems[CCM_TODAY_CONFIG].Enabled = false;
                    trayIconController.ContextMenu.MenuItems[CCM_VERSION].Enabled = true;
                    // The text is reset to MENU_LOCK before the item is disabled, so an unlock
                    // label left over from the lock state does not persist.
                    trayIconController.ContextMenu.MenuItems[CCM_LOCK].Text = Resources.MENU_LOCK;
                    trayIconController.ContextMenu.MenuItems[CCM_LOCK].Enabled = false;
                    trayIconController.ContextMenu.MenuItems[CCM_LOGOUT].Enabled = false;
                    trayIconController.ContextMenu.MenuItems[CCM_EXIT].Enabled = true;

                    // Restores the normal icon in case the lock icon was set earlier.
                    trayIconController.Icon = global::GroupOffice.Properties.Resources.icon16;
                    break;
                // Login first enables every main menu and tray item; the SSO check after this can
                // disable some of them again.
                case ContextMenuType.TYPE_LOGIN:
                    ((MenuItem)(parent._MainContextMenuButton.ContextMenu.Items.GetItemAt(BCM_PROFILE))).IsEnabled = true;
                    ((MenuItem)(parent._MainContextMenuButton.ContextMenu.Items.GetItemAt(BCM_SAVECHAT))).IsEnabled = true;
                    ((MenuItem)(parent._MainContextMenuButton.ContextMenu.Items.GetItemAt(BCM_CONFIG))).IsEnabled = true;
                    ((MenuItem)(parent._MainContextMenuButton.ContextMenu.Items.GetItemAt(BCM_TODAY_CONFIG))).IsEnabled = true;
                    ((MenuItem)(parent._MainContextMenuButton.ContextMenu.Items.GetItemAt(BCM_VERSION))).IsEnabled = true;
                    ((MenuItem)(parent._MainContextMenuButton.ContextMenu.Items.GetItemAt(BCM_LOCK))).IsEnabled = true;
                    ((MenuItem)(parent._MainContextMenuButton.ContextMenu.Items.GetItemAt(BCM_LOGOUT))).IsEnabled = true;
                    ((MenuItem)(parent._MainContextMenuButton.ContextMenu.Items.GetItemAt(BCM_SERVER_INIT))).IsEnabled = true;
                    ((MenuItem)(parent._MainContextMenuButton.ContextMenu.Items.GetItemAt(BCM_EXIT))).IsEnabled = true;

                    // Every tray item is enabled after login.
                    trayIconController.ContextMenu.MenuItems[CCM_OPEN].Enabled = true;
                    trayIconController.ContextMenu.MenuItems[CCM_CONFIG].Enabled = true;
                    trayIconController.ContextMenu.MenuItems[CCM_TODAY_CONFIG].Enabled = true;
                    trayIconController.ContextMenu.MenuItems[CCM_VERSION].Enabled = true;
                    // Text goes back to MENU_LOCK in case the previous state was locked.
                    trayIconController.ContextMenu.MenuItems[CCM_LOCK].Text = Resources.MENU_LOCK;
                    trayIconController.ContextMenu.MenuItems[CCM_LOCK].Enabled = true;
                    trayIconController.ContextMenu.MenuItems[CCM_LOGOUT].Enabled = true;
                    trayIconController.ContextMenu.MenuItems[CCM_EXIT].Enabled = true;

                    // Normal icon for a logged-in session.
                    trayIconController.Icon = global::GroupOffice.Properties.Resources.icon16;

                    // Runs after the general enabling so the policy wins. With UseSSOLogin true,
                    // main menu Lock, Logout and ServerInit and tray Lock and Logout end disabled,
                    // while every other item stays enabled.
                    if (ApplicationCommonData.data.functionPolicy.UseSSOLogin == true)
                    {
                        ((MenuItem)(parent._MainContextMenuButton.ContextMenu.Items.GetItemAt(BCM_LOCK))).IsEnabled = false;
                        ((MenuItem)(parent._MainContextMenuButton.ContextMenu.Items.GetItemAt(BCM_LOGOUT))).IsEnabled = false;
                        ((MenuItem)(parent._MainContextMenuButton.ContextMenu.Items.GetItemAt(BCM_SERVER_INIT))).IsEnabled = false;

                        // Only Lock and Logout have tray entries to disable; there is no tray
                        // ServerInit item.
                        trayIconController.ContextMenu.MenuItems[CCM_LOCK].Enabled = false;
                        trayIconController.ContextMenu.MenuItems[CCM_LOGOUT].Enabled = false;
                    }

                    break;
                // While locked, the listed main menu items are enabled, and the tray menu is
                // restricted more tightly below.
                case ContextMenuType.TYPE_LOCK:
                    ((MenuItem)(parent._MainContextMenuButton.ContextMenu.Items.GetItemAt(BCM_PROFILE))).IsEnabled = true;
                    ((MenuItem)(parent._MainContextMenuButton.ContextMenu.Items.GetItemAt(BCM_SAVECHAT))).IsEnabled = true;
                    ((MenuItem)(parent._MainContextMenuButton.ContextMenu.Items.GetItemAt(BCM_CONFIG))).IsEnabled = true;
                    ((MenuItem)(parent._MainContextMenuButton.ContextMenu.Items.GetItemAt(BCM_TODAY_CONFIG))).IsEnabled = true;
                    ((MenuItem)(parent._MainContextMenuButton.ContextMenu.Items.GetItemAt(BCM_VERSION))).IsEnabled = true;
                    ((MenuItem)(parent._MainContextMenuButton.ContextMenu.Items.GetItemAt(BCM_LOGOUT))).IsEnabled = true;
                    ((MenuItem)(parent._MainContextMenuButton.ContextMenu.Items.GetItemAt(BCM_SERVER_INIT))).IsEnabled = true;
                    ((MenuItem)(parent._MainContextMenuButton.ContextMenu.Items.GetItemAt(BCM_EXIT))).IsEnabled = true;

                    // Open, Config and TodayConfig are disabled in the tray while locked; Version,
                    // Lock (now reading unlock), Logout and Exit remain usable.
                    trayIconController.ContextMenu.MenuItems[CCM_OPEN].Enabled = false;
                    trayIconController.ContextMenu.MenuItems[CCM_CONFIG].Enabled = false;
                    trayIconController.ContextMenu.MenuItems[CCM_TODAY_CONFIG].Enabled = false;
                    trayIconController.ContextMenu.MenuItems[CCM_VERSION].Enabled = true;
                    trayIconController.ContextMenu.MenuItems[CCM_TODAY_CONFIG].Enabled = false;
                    trayIconController.ContextMenu.MenuItems[CCM_LOCK].Enabled = true;
                    // The item now reads MENU_UNLOCK, but a click still raises LockEvent through
                    // LockTrayContextMenu_Click.
                    trayIconController.ContextMenu.MenuItems[CCM_LOCK].Text = Resources.MENU_UNLOCK;
                    trayIconController.ContextMenu.MenuItems[CCM_LOGOUT].Enabled = true;
                    trayIconController.ContextMenu.MenuItems[CCM_EXIT].Enabled = true;

                    // The lock icon marks the locked state in the notification area; every other
                    // case sets icon16.
                    trayIconController.Icon = global::GroupOffice.Properties.Resources.lock_icon16;
                    break;
                // Unlock enables every main menu item and every tray item, matching the login case
                // before its SSO check.
                case ContextMenuType.TYPE_UNLOCK:
                    ((MenuItem)(parent._MainContextMenuButton.ContextMenu.Items.GetItemAt(BCM_PROFILE))).IsEnabled = true;
                    ((MenuItem)(parent._MainContextMenuButton.ContextMenu.Items.GetItemAt(BCM_SAVECHAT))).IsEnabled = true;
                    ((MenuItem)(parent._MainContextMenuButton.ContextMenu.Items.GetItemAt(BCM_CONFIG))).IsEnabled = true;
                    ((MenuItem)(parent._MainContextMenuButton.ContextMenu.Items.GetItemAt(BCM_TODAY_CONFIG))).IsEnabled = true;
                    ((MenuItem)(parent._MainContextMenuButton.ContextMenu.Items.GetItemAt(BCM_VERSION))).IsEnabled = true;
                    ((MenuItem)(parent._MainContextMenuButton.ContextMenu.Items.GetItemAt(BCM_LOCK))).IsEnabled = true;
                    ((MenuItem)(parent._MainContextMenuButton.ContextMenu.Items.GetItemAt(BCM_LOGOUT))).IsEnabled = true;
                    ((MenuItem)(parent._MainContextMenuButton.ContextMenu.Items.GetItemAt(BCM_SERVER_INIT))).IsEnabled = true;
                    ((MenuItem)(parent._MainContextMenuButton.ContextMenu.Items.GetItemAt(BCM_EXIT))).IsEnabled = true;

                    // Open, Config and TodayConfig come back after being disabled by the lock
                    // state.
                    trayIconController.ContextMenu.MenuItems[CCM_OPEN].Enabled = true;
                    trayIconController.ContextMenu.MenuItems[CCM_CONFIG].Enabled = true;
                    trayIconController.ContextMenu.MenuItems[CCM_TODAY_CONFIG].Enabled = true;
                    trayIconController.ContextMenu.MenuItems[CCM_VERSION].Enabled = true;
                    trayIconController.ContextMenu.MenuItems[CCM_TODAY_CONFIG].Enabled = true;
                    trayIconController.ContextMenu.MenuItems[CCM_LOCK].Enabled = true;
                    // The label returns from MENU_UNLOCK to MENU_LOCK.
                    trayIconController.ContextMenu.MenuItems[CCM_LOCK].Text = Resources.MENU_LOCK;
                    trayIconController.ContextMenu.MenuItems[CCM_LOGOUT].Enabled = true;
                    trayIconController.ContextMenu.MenuItems[CCM_EXIT].Enabled = true;

                    // Swaps lock_icon16 back to the normal icon.
                    trayIconController.Icon = global::GroupOffice.Properties.Resources.icon16;
                    
                    break;
            }
        }
    }
}
