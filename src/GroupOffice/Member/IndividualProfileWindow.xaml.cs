using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GroupOffice.Chat;
using GroupOffice.Common;
using GroupOffice.Common.BaseWindow;
using GroupOffice.Config;
using GroupOffice.Member.Worker;
using GroupOffice.Organization.Model;

namespace GroupOffice.Member
{
    /// <summary>
    /// 사용자 한 명의 프로필 (노출 설정에 따라 보이는 항목만).
    /// BaseWindow.ShowActiveSingleWindow(typeof(IndividualProfileWindow), userId, new string[] { userId }) 로 연다
    /// </summary>
    public partial class IndividualProfileWindow : BaseWindow
    {
        private string mUserId;

        public IndividualProfileWindow()
        {
            InitializeComponent();
        }

        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            initializeBaseWindow();
            DisableMaximizeButton();
        }

        protected override void SetOnTitleLeft(ContentPresenter presenter)
        {
            SetTitleText(Properties.Resources.LAB_PROFILE, presenter);
        }

        /// <summary>
        /// arg: string[] { userId }
        /// </summary>
        protected override void OnBaseWindowParams(object arg)
        {
            string[] data = arg as string[];
            if (data == null || data.Length == 0)
            {
                return;
            }
            mUserId = data[0];
            _ChatButton.Visibility = ApplicationCommonData.data.GroupCompany.ExistGroupInUser(mUserId) ? Visibility.Collapsed : Visibility.Visible;
            UserProfileWorker worker = new UserProfileWorker();
            worker.CommandComplete += delegate (CommandResultTO result)
            {
                Dispatcher.Invoke(() =>
                {
                    if (GOExCode.SUCCESS.Equals(result.code))
                    {
                        DataContext = result.obj;
                    }
                    else
                    {
                        GOMsgBox.Show(result, this);
                    }
                });
            };
            worker.GetUserProfileCommand(data[0]);
        }

        private void _ChatButton_Click(object sender, RoutedEventArgs e)
        {
            UserInfoModel user = UsersInfoMap.Instance().usersInfoMap[mUserId] as UserInfoModel ?? new UserInfoModel() { UserId = mUserId };
            ChatWindowManager.ShowChatWindow(this, new List<UserInfoModel>() { user });
        }

        protected override void EscCloseEvent(object sender, KeyEventArgs e)
        {
            Close();
        }
    }
}
