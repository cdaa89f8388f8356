/*
 * Code-behind for a page that shows either the current company's organization tree with search, or
 * the favorite users, depending on the TabType passed in. Data comes from OrganizationSqliteTask
 * calls. Their completion callbacks go through Dispatcher.Invoke before the UI is touched, and
 * results are shown by setting DataContext. mMultiSelectedUser holds the Ctrl+clicked people and
 * is cleared whenever a new tree or search result is shown; the double-click and chat handlers
 * read it. Tree item mouse events are forwarded to OrgDragNDrop, and the right-clicked item is
 * remembered in mContextItem for the menu handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using GroupOffice.Chat;
using GroupOffice.Common;
using GroupOffice.Common.BaseWindow;
using GroupOffice.Common.Sqlite;
using GroupOffice.Config;
using GroupOffice.Define;
using GroupOffice.Main;
using GroupOffice.Member;
using GroupOffice.Organization.Component;
using GroupOffice.Organization.Data;
using GroupOffice.Organization.Model;
using GroupOffice.Organization.Worker;
using GroupOffice.Util;

namespace GroupOffice.Oranization
{
    /// <summary>
    /// 메인 화면의 조직도 탭 (TabType.ORGANIZATION: 현재 회사의 조직도와 검색) 과
    /// 즐겨찾기 탭 (TabType.FAVORITE: 즐겨찾기 사용자).
    /// Ctrl+클릭으로 여러 사용자 선택, 사용자/부서 끌어 놓기 (OrgDragNDrop), 더블클릭으로 프로필
    /// </summary>
    public partial class OrganizationPage : Page
    {
        /// <summary>
        /// This field is public. Every call to Show clears it, so a selection lasts only while the
        /// tree contents stay the same.
        /// </summary>
        public MultiSelectedUserManager mMultiSelectedUser = new MultiSelectedUserManager();

        private readonly TabType mTabType;
        private readonly OrgDragNDrop mDragNDrop;
        private OrganizationModel mOrganization;
        /// <summary>
        /// Holds the header of the last right-clicked tree item, or null. The menu click handlers
        /// cast it to OrgaPersonViewModel, which is safe to do because ContextMenuOpening cancels
        /// the menu for anything else.
        /// </summary>
        private object mContextItem;
        /// <summary>
        /// Set before LoadOrganization is called, so a repeated Loaded event never starts a second
        /// load.
        /// </summary>
        private bool isLoaded = false;

        public OrganizationPage(TabType tabType)
        {
            InitializeComponent();
            mTabType = tabType;
            mDragNDrop = new OrgDragNDrop(this);
            if (tabType == TabType.FAVORITE)
            {
                // With the box hidden its text stays empty, so ShowOrganization always displays
                // the favorites.
                _SearchTextBox.Visibility = Visibility.Collapsed;
            }
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // 즐겨찾기는 탭에 보일 때마다 다시 읽는다, 조직도는 처음 한 번 (회사를 바꾸면 다시)
            if (mTabType == TabType.FAVORITE)
            {
                LoadFavorite();
            }
            else if (!isLoaded)
            {
                isLoaded = true;
                LoadOrganization();
                // 즐겨찾기를 읽으면 그 사용자들의 FavoriteFlag 가 켜진다 (메뉴의 즐겨찾기 추가/삭제)
                new OrganizationSqliteTask().SelectFavorite();
            }
        }

        #region 조직도, 즐겨찾기, 검색

        /// <summary>
        /// 현재 회사 (CurruntCompany) 의 조직도. 회사가 여럿이면 그 회사만 (회사를 바꾼 뒤 MainPage 가 다시 부른다)
        /// </summary>
        public void LoadOrganization()
        {
            // If the box held text, clearing it fires TextChanged with empty text, which shows the
            // old mOrganization until the new tree arrives.
            _SearchTextBox.Text = "";
            string companyId = ApplicationCommonData.data.CurruntCompany.CompanyId;
            OrganizationSqliteTask deptTask = new OrganizationSqliteTask();
            // Two chained queries: first the signed-in user's default department in this company,
            // then the tree built from that department. A failed or missing first result passes a
            // null id on.
            deptTask.delegateTaskComplete += delegate (object obj)
            {
                SqliteResultTO result = obj as SqliteResultTO;
                string firstDeptId = result != null ? result.obj as string : null;

                OrganizationSqliteTask task = new OrganizationSqliteTask();
                task.delegateTaskComplete += delegate (object org)
                {
                    // ShowOrganization touches UI controls, so it runs on the page's Dispatcher.
                    Dispatcher.Invoke(() => ShowOrganization(org as SqliteResultTO));
                };
                // With more than one company the tree is limited to companyId. With only one
                // company the plain query is used.
                if (ApplicationCommonData.data.GroupCompany.GetAllCompaniesCount() > 1)
                {
                    task.SelectOrganizationByCompany(firstDeptId, companyId);
                }
                else
                {
                    task.SelectOrganization(firstDeptId);
                }
            };
            deptTask.GetOrgDefaultDeptId(ApplicationCommonData.data.My.UserId, companyId);
        }

        public void LoadFavorite()
        {
            OrganizationSqliteTask task = new OrganizationSqliteTask();
            task.delegateTaskComplete += delegate (object obj)
            {
                Dispatcher.Invoke(() => ShowOrganization(obj as SqliteResultTO));
            };
            task.SelectFavorite();
        }

        private void ShowOrganization(SqliteResultTO result)
        {
            // A failed load only logs. The previous mOrganization and the tree on screen stay as
            // they were.
            if (result == null || !GOExCode.SUCCESS.Equals(result.code))
            {
                Logger.writeError("OrganizationPage/ShowOrganization tab=" + mTabType + ", result=" + (result == null ? "null" : result.message));
                return;
            }
            mOrganization = result.obj as OrganizationModel;
            // While a search is showing, a newly loaded tree is stored but not shown. Clearing the
            // search box shows it.
            if (_SearchTextBox.Text.Length == 0)
            {
                Show(mOrganization);
            }
        }

        /// <summary>
        /// 트리에 보인다 (조직도/즐겨찾기 또는 검색 결과). 여러 사용자 선택은 비운다
        /// </summary>
        private void Show(OrganizationModel model)
        {
            mMultiSelectedUser.Clear();
            DataContext = model;
        }

        private void _SearchTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The text is trimmed, so input that is only whitespace counts as empty and restores
            // the full tree.
            string searchText = _SearchTextBox.Text.Trim();
            if (searchText.Length == 0)
            {
                _SearchCount.Visibility = Visibility.Collapsed;
                Show(mOrganization);
                return;
            }

            // Each text change starts its own query. searchText is captured in the callback so the
            // result can be checked against the text it was made for.
            OrganizationSqliteTask task = new OrganizationSqliteTask();
            task.delegateTaskComplete += delegate (object obj)
            {
                Dispatcher.Invoke(() => ShowSearchResult(obj as SqliteResultTO, searchText));
            };
            if (ApplicationCommonData.data.GroupCompany.GetAllCompaniesCount() > 1)
            {
                task.SearchOrganizationByCompany(searchText, ApplicationCommonData.data.CurruntCompany.CompanyId);
            }
            else
            {
                task.SearchOrganization(searchText);
            }
        }

        private void ShowSearchResult(SqliteResultTO result, string searchText)
        {
            // 그 사이에 검색어가 바뀌었으면 버린다
            if (result == null || !GOExCode.SUCCESS.Equals(result.code) || !searchText.Equals(_SearchTextBox.Text.Trim()))
            {
                return;
            }
            OrganizationModel found = (OrganizationModel)result.obj;
            // Example: a totalCount of "3" shows "3 found".
            _SearchCount.Text = found.totalCount + " found";
            _SearchCount.Visibility = Visibility.Visible;
            Show(found);
        }

        #endregion

        #region 선택, 끌어 놓기, 프로필

        private static TreeViewItem FindTreeViewItem(object source)
        {
            DependencyObject d = source as DependencyObject;
            // Walks upward from the clicked element. Visual parents are used for visuals and
            // logical parents for other elements, such as text runs inside a header. Returns null
            // when there is no TreeViewItem above.
            while (d != null && !(d is TreeViewItem))
            {
                d = d is Visual ? VisualTreeHelper.GetParent(d) : LogicalTreeHelper.GetParent(d);
            }
            return d as TreeViewItem;
        }

        /// <summary>
        /// Ctrl+클릭: 사용자를 선택 목록에 넣거나 뺀다. 그냥 클릭: 선택 목록 밖이면 목록을 비운다 (목록 안이면 목록째 끌 수 있게 둔다)
        /// </summary>
        private void _OrganizationTree_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            TreeViewItem item = FindTreeViewItem(e.OriginalSource);
            OrgaPersonViewModel person = item == null ? null : item.Header as OrgaPersonViewModel;
            if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                // The self entry (OrgaSelfInfoViewModel) is never added to the multi-selection.
                if (person != null && !(person is OrgaSelfInfoViewModel))
                {
                    mMultiSelectedUser.ToggleItem(person);
                }
            }
            else if (person == null || !mMultiSelectedUser.GetItems().Contains(person))
            {
                // A plain click on a department, on empty space or on an unselected person clears
                // the selection. A plain click on a selected person keeps it.
                mMultiSelectedUser.Clear();
            }
        }

        private void TreeItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            mDragNDrop.PreviewMouseLeftButtonDown(sender, e);
        }

        private void TreeItem_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            mDragNDrop.PreviewMouseLeftButtonUp(sender, e);
        }

        private void TreeItem_MouseMove(object sender, MouseEventArgs e)
        {
            mDragNDrop.MouseMove(sender, e);
        }

        private void TreeItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // 상위 항목마다 올라오는 MouseDoubleClick 은 두 번 누른 항목에서만 처리
            if (e.Handled || FindTreeViewItem(e.OriginalSource) != sender)
            {
                return;
            }
            object header = ((TreeViewItem)sender).Header;
            OrgaPersonViewModel person = header as OrgaPersonViewModel;
            List<OrgaPersonViewModel> selected = mMultiSelectedUser.GetItems();
            // The group profile opens only when the double-clicked person belongs to a selection
            // of two or more. Otherwise a single profile opens, even if other people are selected.
            if (person != null && selected.Count > 1 && selected.Contains(person))
            {
                // 여러 사람을 골랐으면 그 사람들의 프로필 (대화, 쪽지, 알림톡)
                e.Handled = true;
                // The selection is copied, so later changes to mMultiSelectedUser do not change
                // the window's list.
                new ProfileWindow(new List<OrgaPersonViewModel>(selected), ProfileWindow.ProfileWindowOpenType.GROUP) { Owner = Window.GetWindow(this) }.Show();
            }
            else if (person != null)
            {
                e.Handled = true;
                ShowProfile(person);
            }
            else if (header is OrgaDepartmentViewModel)
            {
                // 부서 프로필: 부서원 대화, 쪽지, 알림톡, 부서 메일
                e.Handled = true;
                new ProfileWindow(header, ProfileWindow.ProfileWindowOpenType.DEPARTMENT) { Owner = Window.GetWindow(this) }.Show();
            }
        }

        private static void ShowProfile(OrgaPersonViewModel person)
        {
            string userId = person.UserInfo.UserId;
            // The user id is passed both as the window key and as the single argument.
            BaseWindow.ShowActiveSingleWindow(typeof(IndividualProfileWindow), userId, new string[] { userId });
        }

        #endregion

        #region 메뉴: 프로필, 대화, 즐겨찾기

        private void _OrganizationTree_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            TreeViewItem item = FindTreeViewItem(e.OriginalSource);
            // Recorded on right-button down so ContextMenuOpening can read it. Right-clicking
            // empty space sets it to null, which suppresses the menu.
            mContextItem = item == null ? null : item.Header;
        }

        private void _OrganizationTree_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            OrgaPersonViewModel person = mContextItem as OrgaPersonViewModel;
            if (person == null)
            {
                // Cancelling here keeps the menu closed for departments and empty space, which is
                // what lets the click handlers cast mContextItem without checking.
                e.Handled = true;
                return;
            }
            // The header text follows the same FavoriteFlag test that Favorite_MenuClick uses to
            // choose between delete and add.
            _FavoriteMenuItem.Header = person.UserInfo.FavoriteFlag == FavoriteStatusType.On ? "Remove from favorites" : "Add to favorites";
        }

        private void Profile_MenuClick(object sender, RoutedEventArgs e)
        {
            ShowProfile((OrgaPersonViewModel)mContextItem);
        }

        private void Chat_MenuClick(object sender, RoutedEventArgs e)
        {
            OrgaPersonViewModel person = (OrgaPersonViewModel)mContextItem;
            Logger.writeInfo("OrganizationPage/Chat_MenuClick userId=" + person.UserInfo.UserId);
            // 이 사람 (선택 목록이 있으면 그 사람들과 함께) 과 대화: 한 명이면 1:1, 여럿이면 새 대화방
            List<UserInfoModel> people = mMultiSelectedUser.GetItems().Select(item => item.UserInfo).ToList();
            people.Add(person.UserInfo);
            ChatWindowManager.ShowChatWindow(Window.GetWindow(this), people);
        }

        private void Favorite_MenuClick(object sender, RoutedEventArgs e)
        {
            OrgaPersonViewModel person = (OrgaPersonViewModel)mContextItem;
            FavoriteWorker worker = new FavoriteWorker();
            // On failure a message box is shown. On success only the favorites tab reloads its
            // list.
            worker.CommandComplete += delegate (CommandResultTO result)
            {
                Dispatcher.Invoke(() =>
                {
                    if (!GOExCode.SUCCESS.Equals(result.code))
                    {
                        GOMsgBox.Show(result, Window.GetWindow(this));
                    }
                    else if (mTabType == TabType.FAVORITE)
                    {
                        LoadFavorite();
                    }
                });
            };
            // The current flag chooses the action: On deletes the favorite, and any other value
            // adds it.
            if (person.UserInfo.FavoriteFlag == FavoriteStatusType.On)
            {
                worker.DeleteFavoriteCommand(person.UserInfo.UserId);
            }
            else
            {
                worker.AddFavoriteCommand(person.UserInfo.UserId);
            }
        }

        #endregion
    }
}
