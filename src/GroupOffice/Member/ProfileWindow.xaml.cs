/*
 * Shows a profile window either for one organization department or for a group of selected people,
 * and turns that target into group chat, note mail or AlimTalk actions. The constructor receives
 * the target as an object and casts it according to the open type. It then loads the DeptProfile
 * grid, finds its buttons and checkbox by name, and wires each button to the department or group
 * handler. On load, the header, email and member count go into ProfileWindowDataContext, which the
 * bound view reads through property-change notifications. The _ImportDownRoot checkbox decides
 * whether sub-departments are walked recursively, both for the shown count and for the chat member
 * list.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GroupOffice.Common.BaseWindow;
using GroupOffice.Common;
using GroupOffice.Properties;
using GroupOffice.Chat;
using GroupOffice.Chat.Model;
using GroupOffice.Config;
using GroupOffice.Util;
using GroupOffice.NoteMail;
using GroupOffice.AlimTalk;
using GroupOffice.Common.Server;
using GroupOffice.Organization.Model;

namespace GroupOffice.Member
{
    public partial class ProfileWindow : BaseWindow
    {
        /// <summary>
        /// 프로필 창을 여는 방식을 나타내는 enum 변수
        /// DEPARTMENT : 부서클릭시 호출
        /// GROUP : 여러 사용자를 선택했을 때 호출
        /// </summary>
        public enum ProfileWindowOpenType
        {
            DEPARTMENT,
            GROUP
        }
        /// <summary>
        /// Bound as the window's DataContext; handlers change the view only by setting its
        /// properties.
        /// </summary>
        private ProfileWindowDataContext mDataCtx = new ProfileWindowDataContext();
        /// <summary>
        /// Every init method, the Loaded handler and the click wiring branch on this value, so it
        /// is assigned before any of them run.
        /// </summary>
        private ProfileWindowOpenType mCurrentWindowType;
        /// <summary>
        /// Only one of these two fields is set, depending on the open type; the other stays null.
        /// </summary>
        private OrgaDepartmentViewModel mDepartmentViewModel;
        private List<OrgaPersonViewModel> mMultiSelectedItem;
        private CheckBox mImportDownRoot;
        /// <summary>
        /// Kept as a field because SetDepartmentChatMemberCount enables or disables it whenever the
        /// count changes.
        /// </summary>
        private Button groupChatButton;
        #region Constructors
        /// <summary>
        /// deptViewModel must be an OrgaDepartmentViewModel for DEPARTMENT and a
        /// List&lt;OrgaPersonViewModel&gt; for GROUP; any other type makes the explicit cast in
        /// initGroupChat throw InvalidCastException.
        /// </summary>
        public ProfileWindow(object deptViewModel, ProfileWindowOpenType openType)
        {
            this.mCurrentWindowType = openType;
            this.InitializeComponent();
            this.Icon = ImageUtil.IconToBitmapFram(Properties.Resources.icon32, 0);

            Grid _DeptGrid = (Grid)FindResource("DeptProfile");
            _ProfileContent.Content = _DeptGrid;

            // The named buttons in the grid map as follows: _DButton1 is group chat, _DButton2 is
            // close, _DButton3 is note mail and _DButton4 is AlimTalk.
            groupChatButton = (Button)LogicalTreeHelper.FindLogicalNode(_DeptGrid, "_DButton1");
            Button closeButton = (Button)LogicalTreeHelper.FindLogicalNode(_DeptGrid, "_DButton2");
            Button noteMailButton = (Button)LogicalTreeHelper.FindLogicalNode(_DeptGrid, "_DButton3");
            Button alimTalkButton = (Button)LogicalTreeHelper.FindLogicalNode(_DeptGrid, "_DButton4");
            mImportDownRoot = (CheckBox)LogicalTreeHelper.FindLogicalNode(_DeptGrid, "_ImportDownRoot");

            closeButton.Content = Properties.Resources.LAB_CLOSE;
            closeButton.Click += new RoutedEventHandler(_CloseButtom_Click);
            initAlimTalk(alimTalkButton);
            initNoteMail(noteMailButton);
            // Runs after mImportDownRoot has been found, because the GROUP branch collapses that
            // checkbox.
            initGroupChat(deptViewModel);
            // Assigned last; the bound values themselves are filled in BaseWindow_Loaded.
            this.DataContext = this.mDataCtx;
        }
        #endregion Constructors

        #region Event handles
        /// <summary>
        /// Stores the cast target and attaches the matching chat handler. For an open type value
        /// other than the two enum members, the button gets no click handler.
        /// </summary>
        private void initGroupChat(object deptViewModel)
        {
            groupChatButton.Content = Properties.Resources.LAB_GROUPCHAT;
            if (this.mCurrentWindowType == ProfileWindowOpenType.DEPARTMENT)
            {
                this.mDepartmentViewModel = (OrgaDepartmentViewModel)deptViewModel;
                groupChatButton.Click += new RoutedEventHandler(_DeptChatButton_Click);
            }
            else if (this.mCurrentWindowType == ProfileWindowOpenType.GROUP)
            {
                this.mMultiSelectedItem = (List<OrgaPersonViewModel>)deptViewModel;
                this.mImportDownRoot.Visibility = System.Windows.Visibility.Collapsed;
                groupChatButton.Click += new RoutedEventHandler(_GroupChatButton_Click);
            }
        }

        private void initNoteMail(Button _Button)
        {
            // When the note mail policy is off, the button is collapsed and no handler is
            // attached, so it can never be clicked.
            if (ApplicationCommonData.data.functionPolicy.UseNoteMail)
            {
                _Button.Visibility = System.Windows.Visibility.Visible;
                _Button.Content = Properties.Resources.LAB_NOTEMAIL;
                if (this.mCurrentWindowType == ProfileWindowOpenType.DEPARTMENT)
                {
                    _Button.Click += new RoutedEventHandler(_DeptNotMailButton_Click);
                }
                else if (this.mCurrentWindowType == ProfileWindowOpenType.GROUP)
                {
                    _Button.Click += new RoutedEventHandler(_GroupNotMailButton_Click);
                }
            }
            else
            {
                _Button.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        private void initAlimTalk(Button _Button)
        {
            // Same pattern as initNoteMail, driven by the UsePubsubCircle policy flag.
            if (ApplicationCommonData.data.functionPolicy.UsePubsubCircle)
            {
                _Button.Visibility = System.Windows.Visibility.Visible;
                _Button.Content = Properties.Resources.PUBSUB_TALK;
                if (this.mCurrentWindowType == ProfileWindowOpenType.DEPARTMENT)
                {
                    _Button.Click += new RoutedEventHandler(_DeptAlimTalkButton_Click);
                }
                else if (this.mCurrentWindowType == ProfileWindowOpenType.GROUP)
                {
                    _Button.Click += new RoutedEventHandler(_GroupAlimTalkButton_Click);
                }
            }
            else
            {
                _Button.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        #region Base Initialize 메소드
        /// <summary>
        /// Fills the data context only after the window has loaded; department mode also computes
        /// the chat member count, which reads the checkbox state.
        /// </summary>
        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            initializeBaseWindow();
            this.DisableMaximizeButton();
            this.SetParentWindowCenterPosition();

            if (this.mCurrentWindowType == ProfileWindowOpenType.DEPARTMENT)
            {
                this.SetDepartmentInfo();
            }
            else if (this.mCurrentWindowType == ProfileWindowOpenType.GROUP)
            {
                this.SetGroupInfo();
            }
        }
        #endregion

        #region Languauge Setting Methods
        protected override void SetOnTitleLeft(ContentPresenter presenter)
        {
            SetTitleText(Properties.Resources.LAB_PROFILE, presenter);
        }
        #endregion Languauge Setting Methods

        #region Set To Control
        /// <summary>
        /// Example: with 3 people selected, the department line shows LAB_GROUPCHATMEMBER formatted
        /// with "3". The email row is always hidden in group mode.
        /// </summary>
        private void SetGroupInfo()
        {
            this.mDataCtx.UserNameTitle = Properties.Resources.LAB_PROFILE_MULTI;
            this.mDataCtx.UserEmailVisibility = System.Windows.Visibility.Collapsed;
        
            this.mDataCtx.UserDepartmentName = string.Format(Properties.Resources.LAB_GROUPCHATMEMBER, this.mMultiSelectedItem.Count.ToString());
        }
        /// <summary>
        /// The department email is shown only when the company's profile policy lists "email" and
        /// DeptEmail is neither null nor empty; otherwise the row is collapsed.
        /// </summary>
        private void SetDepartmentInfo()
        {
            this.mDataCtx.UserNameTitle = this.mDepartmentViewModel.DepartmentName;
            bool visiableEmail = false;
            if (ApplicationCommonData.data.GroupCompany.GetCompanyInfo(this.mDepartmentViewModel.CompanyId).profileVisiblePolicy.visibleProfileItems.Contains("email"))
            {
                if (this.mDepartmentViewModel.DeptEmail != null && !this.mDepartmentViewModel.DeptEmail.Equals(""))
                {
                    visiableEmail = true;
                }
            }
            // No visibility is set in the shown case because the data context's visibility field
            // starts as Visibility.Visible, the enum's default value.
            if (visiableEmail)
            {
                this.mDataCtx.UserEmail = this.mDepartmentViewModel.DeptEmail;
            }
            else
            {
                this.mDataCtx.UserEmailVisibility = System.Windows.Visibility.Collapsed;
            }
            this.SetDepartmentChatMemberCount();
        }

        /// <summary>
        /// Called at load and on every checkbox toggle, so the shown count and the chat button's
        /// enabled state follow the checkbox.
        /// </summary>
        private void SetDepartmentChatMemberCount()
        {
            int departmentMemberCount = 0;
            for (int i = 0; i < mDepartmentViewModel.Children.Count; i++)
            {
                // The type test is exact, so a subclass of either view model counts as neither a
                // person nor a department.
                if (mDepartmentViewModel.Children[i].GetType() == typeof(OrgaPersonViewModel))
                {
                    departmentMemberCount++;
                }
                else if (mDepartmentViewModel.Children[i].GetType() == typeof(OrgaDepartmentViewModel))
                {
                    // Example: with 2 direct people and one sub-department holding 3, the count is
                    // 2 when unchecked and 5 when checked.
                    if (this.mImportDownRoot.IsChecked.Value)
                    {
                        departmentMemberCount += GetDepartmentChatMemberCount((OrgaDepartmentViewModel)mDepartmentViewModel.Children[i]);
                    }
                }
            }

            // This count includes every person node. It does not apply the UserInfo,
            // ExistGroupInUser and duplicate checks used when the chat list is built, so it can
            // exceed the members actually added.
            if (departmentMemberCount == 0)
            {
                if (this.groupChatButton != null)
                {
                    this.groupChatButton.IsEnabled = false;
                }
            }
            else
            {
                if (this.groupChatButton != null)
                {
                    this.groupChatButton.IsEnabled = true;
                }
            }
            this.mDataCtx.UserDepartmentName = string.Format(Properties.Resources.LAB_GROUPCHATMEMBER, departmentMemberCount.ToString());
        }

        /// <summary>
        /// Recurses through all lower levels without looking at the checkbox; its caller only
        /// reaches it when the checkbox is checked.
        /// </summary>
        private int GetDepartmentChatMemberCount(OrgaDepartmentViewModel od)
        {
            int departmentMemberCount = 0;
            for (int i = 0; i < od.Children.Count; i++)
            {
                if (od.Children[i].GetType() == typeof(OrgaPersonViewModel))
                {
                    departmentMemberCount++;
                }
                else if (od.Children[i].GetType() == typeof(OrgaDepartmentViewModel))
                {
                    departmentMemberCount += GetDepartmentChatMemberCount((OrgaDepartmentViewModel)od.Children[i]);
                }
            }
            return departmentMemberCount;
        }
        #endregion Set To Control

        /// <summary>
        /// Linear scan by memberSeq; it keeps a person who appears in several sub-departments from
        /// being added twice.
        /// </summary>
        private bool isExistChatMember(ChatMemberModel cmm, string userId)
        {
            bool isExist = false;
            foreach (ChatMemberModelItem _item in cmm.items)
            {
                if (_item.memberSeq.Equals(userId))
                {
                    isExist = true;
                    break;
                }
            }
            return isExist;
        }

        private void _GroupAlimTalkButton_Click(object sender, RoutedEventArgs e)
        {
            AlimTalkWriteWindow alimTalkWindow = new AlimTalkWriteWindow(null);
            // AddCircleFromModel returns false for selections it will not accept. In that case the
            // message is shown and this window stays open instead of closing.
            bool addNextMode = alimTalkWindow.AddCircleFromModel(this.mMultiSelectedItem);
            if (addNextMode)
            {
                alimTalkWindow.Show();
                this.Close();
            }
            else
            {
                GOMsgBox.Show(Properties.Resources.PUBSUB_CROSS_COMPANY_MSG, this);
            }
        }

        private void _DeptAlimTalkButton_Click(object sender, RoutedEventArgs e)
        {
            AlimTalkWriteWindow alimTalkWindow = new AlimTalkWriteWindow(null);
            // The checkbox value is passed through so the AlimTalk window decides itself whether
            // sub-departments are included; this path always opens that window and closes this
            // one.
            alimTalkWindow.AddCircleFromModel(mDepartmentViewModel, mImportDownRoot.IsChecked.Value);
            alimTalkWindow.Show();
            this.Close();
        }

        private void _DeptChatButton_Click(object sender, RoutedEventArgs e)
        {
            ChatMemberModel _members = new ChatMemberModel();
            for (int i = 0; i < mDepartmentViewModel.Children.Count; i++)
            {
                if (mDepartmentViewModel.Children[i].GetType() == typeof(OrgaPersonViewModel))
                {
                    OrgaPersonViewModel opvm = (OrgaPersonViewModel)mDepartmentViewModel.Children[i];
                    //사용자 정보가 없을경우
                    // 그룹웨어에 접근 불가능한 사용자는 채팅목록에 넣지 않아야 한다.
                    if (opvm.UserInfo != null && !ApplicationCommonData.data.GroupCompany.ExistGroupInUser(opvm.UserInfo.UserId) && !isExistChatMember(_members, opvm.UserInfo.UserId))
                    {
                        ChatMemberModelItem _item = new ChatMemberModelItem();
                        _item.memberImage = opvm.UserInfo.Thumbnail;
                        _item.memberName = opvm.UserInfo.Name;
                        _item.memberSeq = opvm.UserInfo.UserId;
                        _item.jobTitle = opvm.UserInfo.Position;
                        _members.items.Add(_item);
                    }
                }
                else if (mDepartmentViewModel.Children[i].GetType() == typeof(OrgaDepartmentViewModel))
                {
                    if (mImportDownRoot.IsChecked.Value)
                    {
                        GetDepartmentChatMember(_members, (OrgaDepartmentViewModel)mDepartmentViewModel.Children[i]);
                    }
                }
            }

            // A chat opens only with at least two members. With one eligible person, or none, the
            // window just closes without opening a chat.
            if (_members.items.Count > 1)
            {
                OpenMultiChatWindow(_members);
            }

            // Closes even when OpenMultiChatWindow refused the list for size, so the size alert is
            // the only feedback.
            this.Close();
        }

        private void _GroupNotMailButton_Click(object sender, RoutedEventArgs e)
        {
            List<ToMailUser> mailUsers = new List<ToMailUser>();
            foreach (OrgaPersonViewModel onm in this.mMultiSelectedItem)
            {
                // People without an email are skipped; a person whose name is null or empty is
                // labelled by their email address instead.
                if (onm.UserInfo.Email != null && !onm.UserInfo.Email.Equals(""))
                {
                    ToMailUser tmu = new ToMailUser();
                    if (onm.UserInfo.Name == null || onm.UserInfo.Name.Equals(""))
                    {
                        tmu.name = onm.UserInfo.Email;
                    }
                    else
                    {
                        tmu.name = onm.UserInfo.Name;
                    }
                    tmu.email = onm.UserInfo.Email;
                    mailUsers.Add(tmu);
                }
            }
            NoteWindowCallManager.GetInstance().callNoteWrite(UrlManager.APP_NOTEMAIL_WRITE, mailUsers);
            this.Close();
        }

        private void _DeptNotMailButton_Click(object sender, RoutedEventArgs e)
        {
            // Passes the department's own email and name to the note-write call, whether or not
            // the email was shown in this window.
            NoteWindowCallManager.GetInstance().callNoteWrite(UrlManager.APP_NOTEMAIL_WRITE, this.mDepartmentViewModel.DeptEmail, this.mDepartmentViewModel.DepartmentName);
            this.Close();
        }

        /// <summary>
        /// Adds eligible people to model in place under the same rules as _DeptChatButton_Click. It
        /// re-checks the checkbox at each level before descending.
        /// </summary>
        private void GetDepartmentChatMember(ChatMemberModel model, OrgaDepartmentViewModel od)
        {
            for (int i = 0; i < od.Children.Count; i++)
            {
                if (od.Children[i].GetType() == typeof(OrgaPersonViewModel))
                {
                    OrgaPersonViewModel opvm = (OrgaPersonViewModel)od.Children[i];
                    if (opvm.UserInfo != null && !ApplicationCommonData.data.GroupCompany.ExistGroupInUser(opvm.UserInfo.UserId) && !isExistChatMember(model, opvm.UserInfo.UserId))
                    {
                        ChatMemberModelItem _item = new ChatMemberModelItem();
                        _item.memberImage = opvm.UserInfo.Thumbnail;
                        _item.memberName = opvm.UserInfo.Name;
                        _item.memberSeq = opvm.UserInfo.UserId;
                        _item.jobTitle = opvm.UserInfo.Position;
                        model.items.Add(_item);
                    }

                }
                else if (od.Children[i].GetType() == typeof(OrgaDepartmentViewModel))
                {
                    if (mImportDownRoot.IsChecked.Value)
                    {
                        GetDepartmentChatMember(model, (OrgaDepartmentViewModel)od.Children[i]);
                    }
                }
            }
        }

        private void _CloseButtom_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// ESC키를 누르면 해당 창을 닫음.
        /// </summary>
        protected override void EscCloseEvent(object sender, KeyEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Checked and Unchecked both recount, so the label and button state update immediately on
        /// each toggle.
        /// </summary>
        private void _ImportDownRoot_Checked(object sender, RoutedEventArgs e)
        {
            SetDepartmentChatMemberCount();
        }

        private void _ImportDownRoot_Unchecked(object sender, RoutedEventArgs e)
        {
            SetDepartmentChatMemberCount();
        }

        /// <summary>
        /// Unlike the department path, every selected person is added without UserInfo, group or
        /// duplicate checks, and the chat is requested even for a single member.
        /// </summary>
        private void _GroupChatButton_Click(object sender, RoutedEventArgs e)
        {
            ChatMemberModel _members = new ChatMemberModel();
            foreach (OrgaPersonViewModel om in this.mMultiSelectedItem)
            {
                ChatMemberModelItem _item = new ChatMemberModelItem();
                _item.memberImage = om.UserInfo.Thumbnail;
                _item.memberName = om.UserInfo.Name;
                _item.memberSeq = om.UserInfo.UserId;
                _item.jobTitle = om.UserInfo.Position;
                _members.items.Add(_item);
            }
            OpenMultiChatWindow(_members);
            this.Close();
        }

        private void OpenMultiChatWindow(ChatMemberModel cmm)
        {
            string chatMemberSizeMaxMsg;
            // The limit is 150 members: 149 passes, while 150 or more shows ALERT_MAX_MEMBER
            // formatted with 150 and returns without opening a chat.
            if (cmm.items.Count > 149)
            {
                //채팅방 멤버의 최대 수 150명을 제한을 둠. 컴퓨터의 리소스 고려.
                //보내는 메시지 글자 최대 수촤와 같이 input태그에 채팅방 멤버 최대 수 제한을 두는 방식이 아니라
                //채팅방의 멤버의 수가 큰 경우, 컴퓨터의 리소스와 성능을 생각해서 해결해야 할 문제라고 생각함.
                chatMemberSizeMaxMsg = string.Format(Properties.Resources.ALERT_MAX_MEMBER, 150);
                GOMsgBox.Show(chatMemberSizeMaxMsg, this);
                return;
            }
            ChatNewWindowArg arg = new ChatNewWindowArg();

            arg.parent = this;
            arg.members = cmm;

            // The chat window receives this window as its parent together with the member list.
            ShowActiveSingleWindow(typeof(ChatWindow), null, arg);
        }

        private void Send_Email_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The recipient is either the bare email, when UserName is null or empty, or a quoted
            // "name" <email> string URL-encoded. The whole URL is then encoded once more before it
            // is handed to OpenGOGate.
            System.Text.StringBuilder gateReqUrl = new System.Text.StringBuilder(UrlManager.MAIL_BASIC_URL + "?work=write&toAddr=");
            if (this.mDataCtx.UserName == null || this.mDataCtx.UserName.Equals(""))
            {
                gateReqUrl.Append(this.mDataCtx.UserEmail);
            }
            else
            {
                System.Text.StringBuilder names = new System.Text.StringBuilder();
                names.Append("\"").Append(this.mDataCtx.UserName).Append("\" <").Append(this.mDataCtx.UserEmail).Append(">");
                gateReqUrl.Append(StringUtil.UrlEncode(names.ToString()));
            }
            ControlUtil.OpenGOGate(StringUtil.UrlEncode(gateReqUrl.ToString()), ApplicationCommonData.data.CurruntCompany.CompanyId);
        }
        #endregion Event handles
    }

    /// <summary>
    /// View state for the profile window; every setter raises OnPropertyChanged with the property's
    /// name so bindings refresh.
    /// </summary>
    public class ProfileWindowDataContext : DataContextBase
    {
        private string userImage;
        public string UserImage
        {
            set
            {
                // Null or empty values are ignored: the previous image is kept and no change
                // notification is raised.
                if (value != null && !value.Equals(""))
                {
                    userImage = value;
                    OnPropertyChanged("UserImage");
                }
            }
            get { return userImage; }
        }

        private string userNameTitle = "";
        public string UserNameTitle
        {
            set
            {
                userNameTitle = value;
                OnPropertyChanged("UserNameTitle");
            }
            get { return userNameTitle; }
        }

        private string userName = "";
        public string UserName
        {
            set
            {
                userName = value;
                OnPropertyChanged("UserName");
            }
            get { return userName; }
        }

        private string userDepartmentName = "";
        public string UserDepartmentName
        {
            set
            {
                userDepartmentName = value;
                OnPropertyChanged("UserDepartmentName");
            }
            get { return userDepartmentName; }
        }

        private Visibility userEmailVisibility;
        public Visibility UserEmailVisibility
        {
            set
            {
                userEmailVisibility = value;
                OnPropertyChanged("UserEmailVisibility");
            }
            get { return userEmailVisibility; }
        }

        private string userEmail;
        public string UserEmail
        {
            set
            {
                // Same rule as UserImage: a null or empty email leaves the old value and raises no
                // notification.
                if (value != null && !value.Equals(""))
                {
                    userEmail = value;
                    OnPropertyChanged("UserEmail");
                }
            }
            get { return userEmail; }
        }
    }
}
