/*
 * Shows one user's profile and offers chat, note, AlimTalk and mail actions for that user.
 * OnBaseWindowParams takes the user id and sets which buttons are visible. It then asks
 * UserProfileWorker for the profile and, on the dispatcher, either binds the returned object or
 * shows the error. Each action button builds the user through GetUser from the shared users map.
 */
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
using GroupOffice.Util;

namespace GroupOffice.Member
{
    /// <summary>
    /// 사용자 한 명의 프로필 (노출 설정에 따라 보이는 항목만).
    /// BaseWindow.ShowActiveSingleWindow(typeof(IndividualProfileWindow), userId, new string[] { userId }) 로 연다
    /// </summary>
    public partial class IndividualProfileWindow : BaseWindow
    {
        /// <summary>
        /// Set from the window parameters and read by GetUser, so it stays null if no id was
        /// passed.
        /// </summary>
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
                // Without an id nothing is loaded and the buttons keep their default visibility.
                return;
            }
            mUserId = data[0];
            // The whole action panel is hidden when ExistGroupInUser reports this id. The note and
            // AlimTalk buttons each follow their own function-policy flag.
            _ActionPanel.Visibility = ApplicationCommonData.data.GroupCompany.ExistGroupInUser(mUserId) ? Visibility.Collapsed : Visibility.Visible;
            _NoteButton.Visibility = ApplicationCommonData.data.functionPolicy.UseNoteMail ? Visibility.Visible : Visibility.Collapsed;
            _AlimTalkButton.Visibility = ApplicationCommonData.data.functionPolicy.UsePubsubCircle ? Visibility.Visible : Visibility.Collapsed;
            UserProfileWorker worker = new UserProfileWorker();
            worker.CommandComplete += delegate (CommandResultTO result)
            {
                Dispatcher.Invoke(() =>
                {
                    if (GOExCode.SUCCESS.Equals(result.code))
                    {
                        // Whatever object the worker returned becomes the binding source for the
                        // window.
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

        private UserInfoModel GetUser()
        {
            // When the map entry is not a UserInfoModel, a model holding only the id is used, so
            // Name and Email can be empty for the buttons below.
            return UsersInfoMap.Instance().usersInfoMap[mUserId] as UserInfoModel ?? new UserInfoModel() { UserId = mUserId };
        }

        private void _ChatButton_Click(object sender, RoutedEventArgs e)
        {
            ChatWindowManager.ShowChatWindow(this, new List<UserInfoModel>() { GetUser() });
        }

        // 쪽지 쓰기 (받는 사람: 이 사람)
        private void _NoteButton_Click(object sender, RoutedEventArgs e)
        {
            UserInfoModel user = GetUser();
            NoteMail.NoteWindowCallManager.GetInstance().callNoteWrite(Common.Server.UrlManager.APP_NOTEMAIL_WRITE, user.Email, user.Name);
        }

        // 알림톡 쓰기 (대상: 이 사람)
        private void _AlimTalkButton_Click(object sender, RoutedEventArgs e)
        {
            AlimTalk.AlimTalkWriteWindow window = new AlimTalk.AlimTalkWriteWindow(null);
            // If AddCircleFromModel refuses the user, the window is never shown and the
            // cross-company message appears instead.
            if (window.AddCircleFromModel(new List<OrgaPersonViewModel>() { new OrgaPersonViewModel() { UserInfo = GetUser() } }))
            {
                window.Show();
            }
            else
            {
                GOMsgBox.Show(Properties.Resources.PUBSUB_CROSS_COMPANY_MSG, this);
            }
        }

        // 메일 쓰기 (그룹웨어 메일, ProfileWindow 의 메일 쓰기와 같은 gate 주소)
        private void _EmailButton_Click(object sender, RoutedEventArgs e)
        {
            UserInfoModel user = GetUser();
            // With a name the address becomes "Name" <email>. With an empty name the bare email is
            // used.
            string toAddr = StringUtil.isEmpty(user.Name) ? user.Email : "\"" + user.Name + "\" <" + user.Email + ">";
            string url = Common.Server.UrlManager.MAIL_BASIC_URL + "?work=write&toAddr=" + StringUtil.UrlEncode(toAddr);
            // toAddr is encoded into the query, and then the whole mail URL is encoded again as
            // one argument for the gate call, along with the current company id.
            ControlUtil.OpenGOGate(StringUtil.UrlEncode(url), ApplicationCommonData.data.CurruntCompany.CompanyId);
        }

        protected override void EscCloseEvent(object sender, KeyEventArgs e)
        {
            Close();
        }
    }
}
