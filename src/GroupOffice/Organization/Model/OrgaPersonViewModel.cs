/*
 * Bindable person node for the organization tree. IsSelected raises a change notification whenever
 * it is set, and MultiSelectedUserManager sets it as people are added to or removed from the
 * multi-selection.
 */
using System;
using GroupOffice.Common;

namespace GroupOffice.Organization.Model
{
    /// <summary>
    /// 조직도의 사용자
    /// </summary>
    public class OrgaPersonViewModel : DataContextBase
    {
        public UserInfoModel UserInfo { get; set; }
        public int depth { get; set; }
        public int companyDepth { get; set; }
        public String parentDeptId { get; set; }

        private bool isSelected;
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                this.OnPropertyChanged("IsSelected");
            }
        }
    }
}
