/*
 * Bindable department node for the organization tree. Children is a CompositeCollection, so
 * sub-departments and people can sit in one list. IsExpanded raises a change notification whenever
 * it is set. ChildCount is held as a string.
 */
using System;
using System.Windows.Data;
using GroupOffice.Common;

namespace GroupOffice.Organization.Model
{
    /// <summary>
    /// 조직도의 부서 (하위 부서와 사용자를 Children 에 가진다)
    /// </summary>
    public class OrgaDepartmentViewModel : DataContextBase
    {
        public OrgaDepartmentViewModel()
        {
            Children = new CompositeCollection();
        }

        public String DeptId { get; set; }
        public String DepartmentName { get; set; }
        public String DeptEmail { get; set; }
        public String CompanyId { get; set; }
        public int depth { get; set; }
        public int companyDepth { get; set; }
        public String ChildCount { get; set; }
        public CompositeCollection Children { get; set; }

        private bool isExpanded;
        public bool IsExpanded
        {
            get { return isExpanded; }
            set
            {
                isExpanded = value;
                this.OnPropertyChanged("IsExpanded");
            }
        }
    }
}
