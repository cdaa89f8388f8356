using System.Windows;
using System.Windows.Controls;

using GroupOffice.Common;
using GroupOffice.Main.Model;
using GroupOffice.Organization.Model;

namespace GroupOffice.Main
{
    /// <summary>
    /// 로그인 후 메인 화면: 내 정보, 링크 메뉴 버튼, 조직도 / 즐겨찾기 / 대화 탭
    /// </summary>
    public partial class MainPage : Page
    {
        private const string TAB_COLOR_SELECTED = "#FFFFFF";
        private const string TAB_COLOR = "#E4E4E4";

        private MainPageDataContext mDataCtx;

        public MainPage()
        {
            InitializeComponent();
            mDataCtx = new MainPageDataContext();
            DataContext = mDataCtx;

            SetMyInfo();
            SetTabColor();
            LinkMenuModel linkMenu = ApplicationCommonData.data.LegacyLinkMenu;
            _LinkMenuButton.Visibility = linkMenu != null && linkMenu.IsShow ? Visibility.Visible : Visibility.Collapsed;
            if (linkMenu != null && linkMenu.IsLoadFail)
            {
                mDataCtx.LegacyLinkMenuButtonTooltip = LinkMenuManager.MSG_LOAD_FAIL;
            }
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

        // 링크 메뉴: 바로가기 목록 (NEW / EXE / SELF 로 연다)
        private void _LinkMenuButton_Click(object sender, RoutedEventArgs e)
        {
            LinkMenuManager.ShowLinkMenu(_LinkMenuButton);
        }

        private void _MainTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.Source == _MainTabControl && mDataCtx != null)
            {
                SetTabColor();
            }
        }
    }
}
