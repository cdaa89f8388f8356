/*
 * Holds the id lists of one notice target or exception set and builds them from the view models of
 * a CircleCollectionManager; SendPubsubReqTO carries one for targets and one for exceptions. Each
 * view model goes to exactly one list, chosen by its type and its flags.
 */
using System.Collections;
using System.Collections.Generic;
using GroupOffice.Organization.Model;

namespace GroupOffice.AlimTalk.TransObject
{
    /// <summary>
    /// 공지 대상 (또는 제외 대상): 부서, 하위 부서 포함 부서, 사용자, 도메인 코드 (직위, 직급, 직책), 사용자 그룹의 id
    /// </summary>
    public class CircleData
    {
        /// <summary>
        /// CircleDomainCodeViewModel.codeType 중 사용자 그룹 (나머지는 POSITION, GRADE, DUTY)
        /// </summary>
        public const string CODETYPE_USERGROUP = "USERGROUP";

        public CircleData()
        {
            // Every list starts empty rather than null, so the conversion can add without checks
            // and kinds with no entries stay empty lists.
            departments = new List<string>();
            subDepartments = new List<string>();
            users = new List<string>();
            domainCodes = new List<string>();
            userGroups = new List<string>();
        }

        public List<string> departments { get; set; }
        public List<string> subDepartments { get; set; }
        public List<string> users { get; set; }
        public List<string> domainCodes { get; set; }
        public List<string> userGroups { get; set; }

        /// <summary>
        /// CircleCollectionManager 의 항목 (CircleDepartmentViewModel, CirclePersonViewModel, CircleDomainCodeViewModel) 을 옮긴다
        /// </summary>
        public static CircleData convertCircleViewModelToCircleData(IEnumerable circleViewModels)
        {
            CircleData circleData = new CircleData();
            // Items of any other type are skipped without error.
            foreach (object item in circleViewModels)
            {
                if (item is CircleDepartmentViewModel)
                {
                    CircleDepartmentViewModel department = (CircleDepartmentViewModel)item;
                    // Example: a department added with sub-departments goes to subDepartments, and
                    // the same department added without them goes to departments.
                    if (department.IsSubInclude)
                        circleData.subDepartments.Add(department.DeptId);
                    else
                        circleData.departments.Add(department.DeptId);
                }
                else if (item is CirclePersonViewModel)
                {
                    circleData.users.Add(((CirclePersonViewModel)item).UserInfo.UserId);
                }
                else if (item is CircleDomainCodeViewModel)
                {
                    CircleDomainCodeViewModel code = (CircleDomainCodeViewModel)item;
                    // Any code type other than USERGROUP, such as POSITION, GRADE or DUTY, counts
                    // as a domain code.
                    if (CODETYPE_USERGROUP.Equals(code.codeType))
                        circleData.userGroups.Add(code.id);
                    else
                        circleData.domainCodes.Add(code.id);
                }
            }
            return circleData;
        }
    }
}
