using GroupOffice.Common;
using GroupOffice.Organization.Model;

namespace GroupOffice.Member.Model
{
    /// <summary>
    /// 사용자 선택 목록의 사용자
    /// </summary>
    public class GroupViewModel : DataContextBase
    {
        public UserInfoModel UserInfo { get; set; }

        /// <summary>
        /// 이미 대화 멤버 (GroupWindow 에서 체크된 채로 바꿀 수 없다)
        /// </summary>
        public bool isConCreate { get; set; }

        private bool isChecked;
        public bool IsChecked
        {
            get { return isChecked; }
            set
            {
                isChecked = value;
                OnPropertyChanged("IsChecked");
                OnPropertyChanged("CheckedFlag");
            }
        }

        /// <summary>
        /// "Y"/"N": GroupWindowTextBoldConvert, GroupWindowTextColorConvert 가 읽는다
        /// </summary>
        public string CheckedFlag
        {
            get { return isChecked ? "Y" : "N"; }
        }
    }
}
