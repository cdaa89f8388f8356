using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using GroupOffice.Common;
using GroupOffice.Config;
using GroupOffice.Login.Worker;
using GroupOffice.Main.Model;
using GroupOffice.Oranization;
using GroupOffice.Organization.Model;

namespace GroupOffice.Main
{
    /// <summary>
    /// 로그인 후 메인 화면: 내 정보, 회사 전환, 링크 메뉴 버튼, 조직도 / 즐겨찾기 / 대화 탭
    /// </summary>
    public partial class MainPage : Page
    {
        private const string TAB_COLOR_SELECTED = "#FFFFFF";
        private const string TAB_COLOR = "#E4E4E4";

        private MainPageDataContext mDataCtx;
        private OrganizationPage mOrganizationPage;
        private bool isSwitching = false;

        public MainPage()
        {
            InitializeComponent();
            mDataCtx = new MainPageDataContext();
            DataContext = mDataCtx;

            SetMyInfo();
            SetTabColor();
            SetLinkMenuButton();

            mOrganizationPage = new OrganizationPage(TabType.ORGANIZATION);
            _OrganizationFrame.Navigate(mOrganizationPage);
            _FavoriteFrame.Navigate(new OrganizationPage(TabType.FAVORITE));
            SetCompanies();
        }

        private void SetLinkMenuButton()
        {
            LinkMenuModel linkMenu = ApplicationCommonData.data.LegacyLinkMenu;
            _LinkMenuButton.Visibility = linkMenu != null && linkMenu.IsShow ? Visibility.Visible : Visibility.Collapsed;
        }

        // 내 사진, 이름과 직위, 부서 (로그인 때 채운 UsersInfoMap)
        private void SetMyInfo()
        {
            UserInfoModel me = UsersInfoMap.Instance().usersInfoMap[ApplicationCommonData.data.My.UserId ?? string.Empty] as UserInfoModel;
            if (me == null)
            {
                mDataCtx.UserNamePosition = ApplicationCommonData.data.My.UserName;
                return;
            }
            mDataCtx.UserImage = me.Thumbnail;
            mDataCtx.UserNamePosition = me.Name + " " + me.Position;
            mDataCtx.Department = me.Depts != null && me.Depts.Count > 0 ? me.Depts[0].DepartmentName : string.Empty;
        }

        private void SetTabColor()
        {
            mDataCtx.OrgTabColor = _MainTabControl.SelectedItem == _OrganizationTab ? TAB_COLOR_SELECTED : TAB_COLOR;
            mDataCtx.FavTabColor = _MainTabControl.SelectedItem == _FavoriteTab ? TAB_COLOR_SELECTED : TAB_COLOR;
            mDataCtx.ChatTabColor = _MainTabControl.SelectedItem == _ChatTab ? TAB_COLOR_SELECTED : TAB_COLOR;
        }

        #region 회사 전환

        // 세션의 회사가 여럿이면 고를 수 있게 보인다
        private void SetCompanies()
        {
            Hashtable companies = ApplicationCommonData.data.GroupCompany.GetCompaniesHashtable();
            if (companies.Count < 2)
            {
                return;
            }
            isSwitching = true;
            _CompanyComboBox.ItemsSource = companies.Values.Cast<CompanyInfo>().OrderBy(c => c.sortOrder).ToList();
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
            if (isSwitching || companyId == null || companyId.Equals(ApplicationCommonData.data.CurruntCompany.CompanyId))
            {
                return;
            }
            isSwitching = true;
            _CompanyComboBox.IsEnabled = false;
            SessionSwitchWorker worker = new SessionSwitchWorker();
            worker.CommandComplete += delegate (CommandResultTO result)
            {
                Dispatcher.Invoke(() =>
                {
                    _CompanyComboBox.SelectedValue = ApplicationCommonData.data.CurruntCompany.CompanyId;
                    _CompanyComboBox.IsEnabled = true;
                    isSwitching = false;
                    if (!GOExCode.SUCCESS.Equals(result.code))
                    {
                        GOMsgBox.Show(result, Window.GetWindow(this));
                        return;
                    }
                    SetMyInfo();
                    SetLinkMenuButton();
                    mOrganizationPage.LoadOrganization();
                });
            };
            worker.sessionSwitchCommand(companyId);
        }

        #endregion

        private void _MainTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.Source == _MainTabControl && mDataCtx != null)
            {
                SetTabColor();
            }
        }
    }
}
