/*
 * Shows a searchable list of people with checkboxes and collects the checked ones for a chat. On
 * load and on every text change, LoadGroup starts an OrganizationSqliteTask. The task's callback
 * hands the rows to the GroupWindowDataContext on the dispatcher, and checkbox clicks go to
 * SetChecked. The checked set lives only in the data context, so it survives new searches.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using GroupOffice.Common.BaseWindow;
using GroupOffice.Common.Sqlite;
using GroupOffice.Member.Model;
using GroupOffice.Organization.Data;
using GroupOffice.Util;

namespace GroupOffice.Member
{
    /// <summary>
    /// 대화에 초대할 사람 고르기 (ChatWindow, ChatMemberMgt 가 ShowDialog 로 연다).
    /// 확인이면 DialogResult true, 고른 사람은 mDataCtx.SelectedGroupCollection (이미 멤버인 사람은 isConCreate)
    /// </summary>
    public partial class GroupWindow : BaseWindow
    {
        public GroupWindowDataContext mDataCtx;

        /// <param name="currentMembers">대화의 현재 멤버: 체크된 채로 바꿀 수 없다</param>
        public GroupWindow(List<GroupViewModel> currentMembers)
        {
            InitializeComponent();
            mDataCtx = new GroupWindowDataContext(currentMembers);
            DataContext = mDataCtx;
        }

        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            initializeBaseWindow();
            SetParentWindowCenterPosition();
            DisableMaximizeButton();
            // The empty string loads the full list, and it matches the empty, trimmed box, so the
            // result is kept.
            LoadGroup("");
            _SearchTextBox.Focus();
        }

        protected override void SetOnTitleLeft(ContentPresenter presenter)
        {
            SetTitleText("Select people", presenter);
        }

        /// <summary>
        /// 검색어가 없으면 전체 (GetGroupViewModel), 있으면 검색 (SearchGroupViewModel)
        /// </summary>
        private void LoadGroup(string searchText)
        {
            OrganizationSqliteTask task = new OrganizationSqliteTask();
            task.delegateTaskComplete += delegate (object obj)
            {
                // The check and the list update run on the window's dispatcher because they read
                // the text box and replace bound data.
                Dispatcher.Invoke(() =>
                {
                    SqliteResultTO result = obj as SqliteResultTO;
                    List<GroupViewModel> list = result == null ? null : result.obj as List<GroupViewModel>;
                    // 그 사이에 검색어가 바뀌었으면 버린다
                    if (list == null || !searchText.Equals(_SearchTextBox.Text.Trim()))
                    {
                        // Example: typing "ki" then "kim" starts two tasks. If the "ki" result
                        // arrives last, the box reads "kim" and that result is dropped, as is a
                        // null result.
                        Logger.writeDebug("GroupWindow/LoadGroup skip searchText=" + searchText);
                        return;
                    }
                    mDataCtx.SetGroupCollection(list);
                });
            };
            if (searchText.Length == 0)
            {
                task.GetGroupViewModel();
            }
            else
            {
                task.SearchGroupViewModel(searchText);
            }
        }

        private void _SearchTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            LoadGroup(_SearchTextBox.Text.Trim());
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox check = (CheckBox)sender;
            // The row's DataContext is its GroupViewModel. IsChecked == true maps an indeterminate
            // checkbox to unchecked.
            mDataCtx.SetChecked((GroupViewModel)check.DataContext, check.IsChecked == true);
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a window opened with ShowDialog closes it and makes
            // ShowDialog return true.
            DialogResult = true;
        }
    }
}
