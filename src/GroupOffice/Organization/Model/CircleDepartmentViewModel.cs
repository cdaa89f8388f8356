/*
 * Bindable department entry holding a name, an id and an IsSubInclude flag. Each setter stores its
 * value and then raises a change notice with the property's name, so bound views refresh.
 */
using System;
using GroupOffice.Common;

namespace GroupOffice.Organization.Model
{
    class CircleDepartmentViewModel : DataContextBase
    {
        private String departmentName;
        public String DepartmentName
        {
            get { return departmentName; }
            // No equality check is done, so assigning the same value still raises the notice.
            set
            {
                departmentName = value;
                this.OnPropertyChanged("DepartmentName");
            }
        }
        private String deptId;
        public String DeptId
        {
            get { return deptId; }
            set
            {
                deptId = value;
                this.OnPropertyChanged("DeptId");
            }
        }
        private bool isSubInclude;
        public bool IsSubInclude
        {
            get { return isSubInclude; }
            set
            {
                isSubInclude = value;
                this.OnPropertyChanged("IsSubInclude");
            }
        }
    }
}
