/*
 * Builds the main screen after login and keeps it current. The constructor fills the data context
 * with my profile, tab colors and link menu button, then sets up the organization and favorite
 * pages, the company selector, the status list and the note counter. While loaded, the page
 * follows chat events to keep a recent-chat list ordered by last message and to track unread
 * counts, whose total goes out through UnreadChanged. Flags keep selectors set from code from
 * sending a company switch or a status.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using GroupOffice.Chat;
using GroupOffice.Chat.TransObject;
using GroupOffice.Chat.Worker;
using GroupOffice.Common;
using GroupOffice.Config;
using GroupOffice.Define;
using GroupOffice.Login.Worker;
using GroupOffice.Main.Model;
using GroupOffice.Main.Status;
using GroupOffice.Oranization;
using GroupOffice.Organization.Model;
using GroupOffice.Service.TransObject;
using GroupOffice.Util;

namespace GroupOffice.Main
{
    /// <summary>
    /// 로그인 후 메인 화면: 내 정보, 회사 전환, 링크 메뉴 버튼, 조직도 / 즐겨찾기 / 대화 탭
    /// </summary>
    public partial class MainPage : Page
    {
        /// <summary>
        /// Tab header backgrounds: white for the selected tab, grey for the others; SetTabColor
        /// writes them to the data context.
        /// </summary>
        private const string TAB_COLOR_SELECTED = "#FFFFFF";
        private const string TAB_COLOR = "#E4E4E4";

        private MainPageDataContext mDataCtx;
        /// <summary>
        /// Kept so the organization can be reloaded after a company switch or member sync; the
        /// favorite page is not kept.
        /// </summary>
        private OrganizationPage mOrganizationPage;
        /// <summary>
        /// True while the company selector is set from code or a switch is in flight; its
        /// SelectionChanged handler then does nothing.
        /// </summary>
        private bool isSwitching = false;
        /// <summary>
        /// Most recent first; each pair of chat type and number appears once, because GetRecentChat
        /// looks an entry up before adding one.
        /// </summary>
        private readonly ObservableCollection<RecentChatItem> recentChats = new ObservableCollection<RecentChatItem>();

        /// <summary>
        /// 읽지 않은 메시지 수 (모든 대화의 합) 가 바뀌면
        /// </summary>
        public event Action<int> UnreadChanged;

        public MainPage()
        {
            InitializeComponent();
            mDataCtx = new MainPageDataContext();
            DataContext = mDataCtx;

            // The data context must exist before these calls, since SetMyInfo and
            // SetLinkMenuButton write into it.
            SetMyInfo();
            SetTabColor();
            SetLinkMenuButton();

            mOrganizationPage = new OrganizationPage(TabType.ORGANIZATION);
            _OrganizationFrame.Navigate(mOrganizationPage);
            _FavoriteFrame.Navigate(new OrganizationPage(TabType.FAVORITE));
            SetCompanies();
            SetMyStatusItems();
            StartNoteMailCount();

            _RecentChatList.ItemsSource = recentChats;
            Loaded += MainPage_Loaded;
            Unloaded += MainPage_Unloaded;
        }

        private void SetLinkMenuButton()
        {
            LinkMenuModel linkMenu = ApplicationCommonData.data.LegacyLinkMenu;
            // Shown only when a link menu exists and IsShow is set; a failed load also gets the
            // failure tooltip.
            _LinkMenuButton.Visibility = linkMenu != null && linkMenu.IsShow ? Visibility.Visible : Visibility.Collapsed;
            if (linkMenu != null && linkMenu.IsLoadFail)
            {
                mDataCtx.LegacyLinkMenuButtonTooltip = LinkMenuManager.MSG_LOAD_FAIL;
            }
        }

        private void MainPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Added here and removed in MainPage_Unloaded, so each load and unload pair leaves one
            // subscription.
            ChatEventHandler.Instance().ChatNotify += ChatEvent_ChatNotify;
            ChatEventHandler.Instance().Notify += ChatEvent_Notify;
            // Fetched fresh on every load, since chat events were not received while the page was
            // unloaded.
            RefreshUnread();
        }

        private void MainPage_Unloaded(object sender, RoutedEventArgs e)
        {
            ChatEventHandler.Instance().ChatNotify -= ChatEvent_ChatNotify;
            ChatEventHandler.Instance().Notify -= ChatEvent_Notify;
            // Null when the company does not use notes.
            if (mNoteCountTimer != null)
            {
                mNoteCountTimer.Stop();
            }
        }

        #region 대화 탭

        // 메시지가 오간 대화를 맨 위로
        private void ChatEvent_ChatNotify(ChatType chatType, string chatSeq, string message, bool isNew)
        {
            // 알림톡 (pubsub) 은 대화 번호 없이 알린다: 대화 목록에 넣지 않는다
            if (chatSeq == null)
            {
                return;
            }
            // Finds or creates the entry, then moves it to the top; a new entry is appended first
            // and moved from the end to index 0.
            RecentChatItem item = GetRecentChat(chatType, chatSeq);
            item.Message = message;
            recentChats.Move(recentChats.IndexOf(item), 0);
            if (isNew)
            {
                // Only a new message raises the count; otherwise just the preview text and order
                // change.
                item.UnreadCount++;
                RaiseUnreadChanged();
            }
        }

        // 채팅창이 닫히거나 읽혔거나 이름이 바뀌면: 읽지 않은 수를 다시 읽는다
        private void ChatEvent_Notify(string chatName)
        {
            // The chat name is not used; any such event reloads all unread counts from the server.
            RefreshUnread();
        }

        /// <summary>
        /// 대화별 읽지 않은 수 (ChatWorker.GetUnreadCommand)
        /// </summary>
        public void RefreshUnread()
        {
            ChatWorker worker = new ChatWorker();
            worker.CommandComplete += delegate (CommandResultTO result)
            {
                // A missing or wrongly typed result object counts as failure and leaves the counts
                // as they were.
                ChatUnreadTO to = result.obj as ChatUnreadTO;
                if (!GOExCode.SUCCESS.Equals(result.code) || to == null)
                {
                    Logger.writeError("MainPage/RefreshUnread code=" + result.code + ", message=" + result.message);
                    return;
                }
                // All counts are zeroed first, so chats absent from the reply end at zero instead
                // of keeping old values.
                foreach (RecentChatItem item in recentChats)
                {
                    item.UnreadCount = 0;
                }
                foreach (ChatUnreadData data in to.data ?? new List<ChatUnreadData>())
                {
                    int count;
                    // A count that does not parse becomes 0, as TryParse sets the output to 0 on
                    // failure.
                    int.TryParse(data.unreadCount, out count);
                    // Any chatType other than "room" is treated as one-to-one; chats not yet
                    // listed are added at the end.
                    GetRecentChat("room".Equals(data.chatType) ? ChatType.room : ChatType.single, data.chatSeq).UnreadCount = count;
                }
                // The total is reported once after all updates, not per chat.
                RaiseUnreadChanged();
            };
            worker.GetUnreadCommand(ApplicationCommonData.data.My.UserId);
        }

        private RecentChatItem GetRecentChat(ChatType chatType, string chatSeq)
        {
            foreach (RecentChatItem item in recentChats)
            {
                // Matched on both type and number; string == compares text, so equal numbers from
                // different sources match.
                if (item.chatType == chatType && item.chatSeq == chatSeq)
                {
                    return item;
                }
            }
            // For one-to-one chats chatSeq is looked up as a user id; the title falls back to
            // chatSeq when no UserInfoModel comes back, and rooms get the group chat label.
            UserInfoModel user = chatType == ChatType.single && chatSeq != null ? UsersInfoMap.Instance().usersInfoMap[chatSeq] as UserInfoModel : null;
            RecentChatItem recent = new RecentChatItem()
            {
                chatType = chatType,
                chatSeq = chatSeq,
                Title = chatType == ChatType.room ? Properties.Resources.LAB_GROUPCHAT : (user == null ? chatSeq : user.Name)
            };
            // New entries go to the end; callers that want them on top move them afterwards.
            recentChats.Add(recent);
            return recent;
        }

        private void RaiseUnreadChanged()
        {
            // Example: chats with 2, 0 and 3 unread report 5.
            int total = 0;
            foreach (RecentChatItem item in recentChats)
            {
                total += item.UnreadCount;
            }
            if (UnreadChanged != null)
            {
                UnreadChanged(total);
            }
        }

        // 대화 지우기 (DeleteChatAlert): 방은 나가고, 1:1 은 목록에서 지우며 "대화 내용 삭제" 면 서버의 내 대화 내용도 지운다
        private void RecentChatDelete_Click(object sender, RoutedEventArgs e)
        {
            RecentChatItem item = ((FrameworkElement)sender).DataContext as RecentChatItem;
            if (item == null)
            {
                return;
            }
            // Modal; only a confirmed dialog (ShowDialog returning true) goes on.
            DeleteChatAlert alert = new DeleteChatAlert() { Owner = Window.GetWindow(this), mParentWindow = Window.GetWindow(this) };
            if (alert.ShowDialog() != true)
            {
                return;
            }
            string me = ApplicationCommonData.data.My.UserId;
            // A room is left on the server whatever the checkbox says; a one-to-one chat is
            // removed on the server only when delete is checked.
            if (item.chatType == ChatType.room)
            {
                new Chat.Worker.ChatWorker().RoomLeaveCommand(item.chatSeq, me);
            }
            else if (alert.GetDeleteChecked())
            {
                new Chat.Worker.ChatWorker().ChatRemoveCommand(item.chatSeq, item.chatType, me);
            }
            // The entry leaves the local list in every confirmed case, and the unread total is
            // recomputed without it.
            recentChats.Remove(item);
            RaiseUnreadChanged();
        }

        private void RecentChat_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            RecentChatItem item = ((FrameworkElement)sender).DataContext as RecentChatItem;
            // Only a double click opens the chat.
            if (e.ClickCount == 2 && item != null)
            {
                // 1:1 대화는 상대 회사의 내 계정으로 (두 회사에 계정이 있는 사람)
                UserInfoModel user = item.chatType == ChatType.single ? UsersInfoMap.Instance().usersInfoMap[item.chatSeq] as UserInfoModel : null;
                if (user != null)
                {
                    // A known user opens the chat window by user rather than by chat number.
                    ChatWindowManager.ShowChatWindow(Window.GetWindow(this), new List<UserInfoModel>() { user });
                }
                else
                {
                    // Otherwise by type and number; rooms pass null for the user id and one-to-one
                    // chats pass my own id.
                    ChatWindowManager.ShowChatWindow(Window.GetWindow(this), item.chatType, item.chatSeq, item.chatType == ChatType.room ? null : ApplicationCommonData.data.My.UserId);
                }
            }
        }

        #endregion

        // 내 사진, 이름과 직위, 부서 (로그인 때 채운 UsersInfoMap)
        private void SetMyInfo()
        {
            // A null user id becomes an empty string before the lookup.
            UserInfoModel me = UsersInfoMap.Instance().usersInfoMap[ApplicationCommonData.data.My.UserId ?? string.Empty] as UserInfoModel;
            if (me == null)
            {
                // Without a profile entry only my login name is shown; photo and department stay
                // unset.
                mDataCtx.UserNamePosition = ApplicationCommonData.data.My.UserName;
                return;
            }
            mDataCtx.UserImage = me.Thumbnail;
            // Name and position are joined with one space; only the first department is shown, or
            // nothing when there is none.
            mDataCtx.UserNamePosition = me.Name + " " + me.Position;
            mDataCtx.Department = me.Depts != null && me.Depts.Count > 0 ? me.Depts[0].DepartmentName : string.Empty;
        }

        private void SetTabColor()
        {
            // At most one tab color is white, the one matching the selected tab.
            mDataCtx.OrgTabColor = _MainTabControl.SelectedItem == _OrganizationTab ? TAB_COLOR_SELECTED : TAB_COLOR;
            mDataCtx.FavTabColor = _MainTabControl.SelectedItem == _FavoriteTab ? TAB_COLOR_SELECTED : TAB_COLOR;
            mDataCtx.ChatTabColor = _MainTabControl.SelectedItem == _ChatTab ? TAB_COLOR_SELECTED : TAB_COLOR;
        }

        #region 회사 전환

        // 세션의 회사가 여럿이면 고를 수 있게 보인다
        private void SetCompanies()
        {
            List<CompanyInfo> companies = ApplicationCommonData.data.GroupCompany.GetCompanies();
            // With fewer than two companies there is nothing to choose, so the selector is neither
            // filled nor shown.
            if (companies.Count < 2)
            {
                return;
            }
            // Set around the fill so that assigning ItemsSource and SelectedValue does not start a
            // switch.
            isSwitching = true;
            _CompanyComboBox.ItemsSource = companies;
            _CompanyComboBox.SelectedValue = ApplicationCommonData.data.CurruntCompany.CompanyId;
            _CompanyComboBox.Visibility = Visibility.Visible;
            isSwitching = false;
        }

        /// <summary>
        /// 고른 회사로 세션을 전환 (SessionSwitchWorker) 하고 내 정보, 링크 메뉴, 그 회사의 조직도를 다시 보인다.
        /// 서버가 거절하면 worker 가 이전 회사로 되돌린다
        /// </summary>
        private void _CompanyComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            string companyId = _CompanyComboBox.SelectedValue as string;
            // Ignored while a switch runs or the selector is set from code, when nothing is
            // selected, or when the current company is chosen again.
            if (isSwitching || companyId == null || companyId.Equals(ApplicationCommonData.data.CurruntCompany.CompanyId))
            {
                return;
            }
            isSwitching = true;
            // Disabled during the request so only one switch runs at a time.
            _CompanyComboBox.IsEnabled = false;
            SessionSwitchWorker worker = new SessionSwitchWorker();
            worker.CommandComplete += delegate (CommandResultTO result)
            {
                // Applied through Dispatcher.Invoke so the controls are touched on the UI thread
                // whichever thread the worker reports on.
                Dispatcher.Invoke(() =>
                {
                    // Reset to the current company while isSwitching is still true, so this
                    // assignment does not start another switch.
                    _CompanyComboBox.SelectedValue = ApplicationCommonData.data.CurruntCompany.CompanyId;
                    _CompanyComboBox.IsEnabled = true;
                    isSwitching = false;
                    if (!GOExCode.SUCCESS.Equals(result.code))
                    {
                        GOMsgBox.Show(result, Window.GetWindow(this));
                        return;
                    }
                    // Only on success: the new company id is saved to the settings, then my info,
                    // the link menu button and the organization are refreshed for it.
                    ApplicationConfigData.GetConfig().SetCompanyId(ApplicationCommonData.data.CurruntCompany.CompanyId);
                    SetMyInfo();
                    SetLinkMenuButton();
                    mOrganizationPage.LoadOrganization();
                });
            };
            worker.sessionSwitchCommand(companyId);
        }

        #endregion

        // 링크 메뉴: 바로가기 목록 (NEW / EXE / SELF 로 연다)
        private void _LinkMenuButton_Click(object sender, RoutedEventArgs e)
        {
            LinkMenuManager.ShowLinkMenu(_LinkMenuButton);
        }

        private void _MainTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles up from selectors inside the tabs, so only the tab
            // control's own event counts; mDataCtx is checked because the handler can run before
            // the constructor creates it.
            if (e.Source == _MainTabControl && mDataCtx != null)
            {
                SetTabColor();
            }
        }

        #region 내 상태, 잠금
        private List<MyStatus> myStatusItems;
        /// <summary>
        /// Kept apart because it shares the Away value with the away entry and can only be told
        /// apart by reference.
        /// </summary>
        private MyStatus lockStatusItem;
        // 보여주기만 할 때 (ShowMyStatus) 선택 이벤트가 상태를 다시 보내지 않도록
        private bool isShowingMyStatus = false;

        /// <summary>
        /// 잠금 상태 (MainWindow 의 잠금 메뉴)
        /// </summary>
        public bool IsLocked { get; private set; }

        private void SetMyStatusItems()
        {
            myStatusItems = new List<MyStatus>();
            myStatusItems.Add(new MyStatus(Properties.Resources.LAB_STATUS_ONLINE, XmppPresenceType.Online));
            myStatusItems.Add(new MyStatus(Properties.Resources.LAB_STATUS_AWAY, XmppPresenceType.Away));
            // 잠금: 자리비움을 보내고 메신저를 잠근다
            lockStatusItem = new MyStatus(Properties.Resources.MENU_LOCK, XmppPresenceType.Away);
            myStatusItems.Add(lockStatusItem);
            _MyStatusComboBox.ItemsSource = myStatusItems;
            // Starts by showing online without sending anything.
            ShowMyStatus(XmppPresenceType.Online);
        }

        /// <summary>
        /// 내 상태를 선택란에 보인다 (보내지 않는다)
        /// </summary>
        public void ShowMyStatus(XmppPresenceType type)
        {
            isShowingMyStatus = true;
            // Find returns the first entry with that value, so Away always selects the plain away
            // entry, never the lock entry.
            _MyStatusComboBox.SelectedItem = myStatusItems.Find(item => item.value == type);
            isShowingMyStatus = false;
        }

        // 사용자가 고른 상태를 보낸다: 자리비움은 직접 고른 것 (입력이 있어도 온라인으로 돌아가지 않는다)
        private void _MyStatusComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            MyStatus status = _MyStatusComboBox.SelectedItem as MyStatus;
            if (isShowingMyStatus || status == null)
            {
                return;
            }
            Logger.writeInfo("MainPage/MyStatus selected " + status.value);
            // The lock entry also takes this branch, since its value is Away.
            if (status.value == XmppPresenceType.Away)
            {
                MyStatusManager.getInstance().SetExplicitAway(true);
                MyStatusManager.getInstance().sendAwayPresence();
            }
            else
            {
                MyStatusManager.getInstance().SetExplicitAway(false);
                MyStatusManager.getInstance().sendOnlinePresence();
            }
            // Listeners hear the chosen value after the presence has been sent.
            MyStatusChangeEventHandler.getInstance().statusChange(status.value);
            // Compared by reference to tell lock from plain away.
            if (status == lockStatusItem)
            {
                MyStatusChangeEventHandler.getInstance().lockMessenger();
            }
        }

        /// <summary>
        /// 잠그면 상태 선택과 탭을 숨기고 잠금 화면 (잠금 해제 버튼) 을 보인다
        /// </summary>
        public void SetLock(bool isLock)
        {
            IsLocked = isLock;
            _LockPanel.Visibility = isLock ? Visibility.Visible : Visibility.Collapsed;
            _MyStatusComboBox.Visibility = isLock ? Visibility.Collapsed : Visibility.Visible;
            _MainTabControl.Visibility = isLock ? Visibility.Collapsed : Visibility.Visible;
        }

        private void _UnlockButton_Click(object sender, RoutedEventArgs e)
        {
            ((App)Application.Current).MainWindow.UnlockMessenger();
        }
        #endregion
    
        #region 쪽지, 알림톡

        private const int NOTE_COUNT_INTERVAL_MINUTES = 1;
        private System.Windows.Threading.DispatcherTimer mNoteCountTimer;
        /// <summary>
        /// -1 means no count has arrived yet, so the first result never opens the note list.
        /// </summary>
        private int mNoteCount = -1;

        // 쪽지를 쓰는 회사면 쪽지 버튼과 안 읽은 수 (1분마다)
        private void StartNoteMailCount()
        {
            if (!ApplicationCommonData.data.functionPolicy.UseNoteMail)
            {
                return;
            }
            _NoteButton.Visibility = Visibility.Visible;
            mNoteCountTimer = new System.Windows.Threading.DispatcherTimer() { Interval = System.TimeSpan.FromMinutes(NOTE_COUNT_INTERVAL_MINUTES) };
            mNoteCountTimer.Tick += NoteCountTimer_Tick;
            mNoteCountTimer.Start();
            // The first count is fetched at once; the timer then repeats every minute.
            RefreshNoteMailCount();
        }

        private void NoteCountTimer_Tick(object sender, System.EventArgs e)
        {
            RefreshNoteMailCount();
        }

        // 안 읽은 쪽지 수를 보이고, 늘었으면 (쪽지 자동 열기 설정일 때) 쪽지함을 연다
        private void RefreshNoteMailCount()
        {
            Common.Server.ServerData sd = new Common.Server.ServerData();
            sd.delegateServerData += result =>
            {
                NoteMail.TransObject.NoteMailNewCountTO to = result as NoteMail.TransObject.NoteMailNewCountTO;
                int count;
                // A missing or non-numeric count is logged and leaves both the button text and
                // mNoteCount unchanged.
                if (to == null || to.data == null || !int.TryParse(to.data.count, out count))
                {
                    Logger.writeInfo("MainPage/RefreshNoteMailCount fail result=" + result);
                    return;
                }
                _NoteButton.Content = "Notes (" + count + ")";
                // Opens the list only when an earlier count exists, the new one is higher and auto
                // open is set; for example 2 then 3 opens it, 3 then 1 does not.
                if (mNoteCount >= 0 && count > mNoteCount && ApplicationConfigData.GetConfig().GetNoteMailAutoOpenFlag())
                {
                    NoteMail.NoteWindowCallManager.GetInstance().callNoteList(Common.Server.UrlManager.APP_NOTEMAIL);
                }
                // Stored even when the list was not opened, so 3, then 1, then 2 opens it on the
                // rise to 2.
                mNoteCount = count;
            };
            sd.GetAsyncCommand<NoteMail.TransObject.NoteMailNewCountTO>(Common.Server.UrlManager.GetServerContext() + Common.Server.UrlManager.URL_NOTEMAIL_NEWCOUNT);
        }

        private void _NoteButton_Click(object sender, RoutedEventArgs e)
        {
            NoteMail.NoteWindowCallManager.GetInstance().callNoteList(Common.Server.UrlManager.APP_NOTEMAIL);
        }

        /// <summary>
        /// 구성원 동기화 뒤 조직도를 다시 읽는다
        /// </summary>
        public void ReloadOrganization()
        {
            // Reloads only the organization tab; the favorite page is left as it is.
            mOrganizationPage.LoadOrganization();
        }

        private void _NoteWriteButton_Click(object sender, RoutedEventArgs e)
        {
            NoteMail.NoteWindowCallManager.GetInstance().callNoteWrite(Common.Server.UrlManager.APP_NOTEMAIL_WRITE);
        }

        private void _AlimTalkButton_Click(object sender, RoutedEventArgs e)
        {
            Common.BaseWindow.BaseWindow.ShowActiveSingleWindow(typeof(AlimTalk.AlimTalkListWindow), null, null);
        }

        #endregion
    }
}
