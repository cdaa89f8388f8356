using GroupOffice.Common;
using GroupOffice.Properties;
using System.Windows.Controls;

namespace GroupOffice.Main
{
    /// <summary>
    /// 로그인 후 메인화면에 필요한 데이터를 담고 있는 Data Context
    /// </summary>
    public class MainPageDataContext : DataContextBase
    {
        private string userImage;
        private string userNamePosition;
        private string department;
        private string orgTabColor;
        private string favTabColor;
        private string chatTabColor;

        /// <summary>
        /// 사용자 이미지의 경로
        /// </summary>
        public string UserImage
        {
            set
            {
                this.userImage = value;
                OnPropertyChanged("UserImage");
            }
            get
            {
                return userImage;
            }
        }

        /// <summary>
        /// 현재 사용자의 이름과 직위 string
        /// </summary>
        public string UserNamePosition
        {
            set
            {
                this.userNamePosition = value;
                OnPropertyChanged("UserNamePosition");
            }
            get
            {
                return userNamePosition;
            }
        }

        /// <summary>
        /// 현재 사용자의 부서 string
        /// </summary>
        public string Department
        {
            set
            {
                this.department = value;
                OnPropertyChanged("Department");
            }
            get
            {
                return department;
            }
        }
        /// <summary>
        /// 메인 화면 조직도 탭의 배경 색깔
        /// </summary>
        public string OrgTabColor
        {
            set
            {
                this.orgTabColor = value;
                OnPropertyChanged("OrgTabColor");
            }
            get
            {
                return orgTabColor;
            }
        }
        /// <summary>
        /// 메인 화면 즐겨찾기 탭의 배경 색깔
        /// </summary>
        public string FavTabColor
        {
            set
            {
                this.favTabColor = value;
                OnPropertyChanged("FavTabColor");
            }
            get
            {
                return favTabColor;
            }
        }
        /// <summary>
        /// 메인 화면 탭의 배경 색깔
        /// </summary>
        public string ChatTabColor
        {
            set
            {
                this.chatTabColor = value;
                OnPropertyChanged("ChatTabColor");
            }
            get
            {
                return chatTabColor;
            }
        }

        // 좌측 메뉴버튼에 표시되는 이미지
        private string legacyLinkMenuButton = "Image/btn_close_legacy.png";
        /// <summary>
        /// 좌측 메뉴버튼에 표시되는 이미지
        /// </summary>
        public string LegacyLinkMenuButton
        {
            get { return legacyLinkMenuButton; }
            set
            {
                legacyLinkMenuButton = value;
                OnPropertyChanged("LegacyLinkMenuButton");
            }
        }

        // 좌측 메뉴버튼의 툴팁
        private string legacyLinkMenuButtonTooltip = Resources.LAB_LINKMENU_OPEN;
        public string LegacyLinkMenuButtonTooltip
        {
            get { return legacyLinkMenuButtonTooltip; }
            set
            {
                legacyLinkMenuButtonTooltip = value;
                OnPropertyChanged("LegacyLinkMenuButtonTooltip");
            }
        }
    }
}
