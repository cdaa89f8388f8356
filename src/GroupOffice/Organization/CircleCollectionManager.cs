/*
 * Manages the CompositeCollection that backs the selected notice targets of the organization
 * chart: departments, people and domain codes. Each AddCircleFromModel overload copies fields from
 * a chart model into a new Circle view model. It appends that view model only when no item of the
 * same runtime type with the same id is already present. Items are removed by the object passed
 * in. GetConvertCircleData turns the whole collection into CircleData.
 */
using System.Collections.Generic;
using System.Windows.Data;
using GroupOffice.AlimTalk.TransObject;
using GroupOffice.Organization.Model;

namespace GroupOffice.Organization
{
    //툴바 공지 대상 조직도의 아이템을 컨트롤하기 위한 클래스
    class CircleCollectionManager
    {
        //조직도 CompositeCollection의 ItemsSource에 해당되는 데이터
        private CompositeCollection targetCircleDataSource;

        /// <summary>
        /// Starts with an empty collection for callers that bind to it afterwards through
        /// GetItemsSource.
        /// </summary>
        public CircleCollectionManager()
        {
            targetCircleDataSource = new CompositeCollection();
        }

        /// <summary>
        /// Keeps the caller's collection reference rather than a copy, so adds and removes here
        /// show up in whatever is bound to it.
        /// </summary>
        public CircleCollectionManager(CompositeCollection data)
        {
            targetCircleDataSource = data;
        }

        /// <summary>
        /// 관리하고 있는 CompositeCollection을 조회한다.
        /// </summary>
        /// <returns></returns>
        public CompositeCollection GetItemsSource()
        {
            return targetCircleDataSource;
        }

        public void SetItemsSource(CompositeCollection data)
        {
            targetCircleDataSource = data;
        }

        public CircleData GetConvertCircleData()
        {
            return CircleData.convertCircleViewModelToCircleData(targetCircleDataSource);
        }

        //중복 추가 체크
        private bool isExistTargetCircle(object target)
        {
            // Only items of the exact same runtime type are compared, so a department and a person
            // never match even with equal ids; for any other type isExist stays false and the item
            // is always added.
            bool isExist = false;

            for (int i = 0; i < targetCircleDataSource.Count; i++)
            {
                if (targetCircleDataSource[i].GetType() == target.GetType())
                {
                    if (target.GetType() == typeof(CircleDepartmentViewModel))
                    {
                        // Departments match on DeptId alone, so adding a department that is
                        // already present with a different IsSubInclude value is treated as a
                        // duplicate and ignored.
                        isExist = ((CircleDepartmentViewModel)target).DeptId.Equals(((CircleDepartmentViewModel)targetCircleDataSource[i]).DeptId);
                    }
                    else if (target.GetType() == typeof(CirclePersonViewModel))
                    {
                        // People match on UserInfo.UserId, which is compared through the existing
                        // item's UserInfo as well.
                        isExist = ((CirclePersonViewModel)target).UserInfo.UserId.Equals(((CirclePersonViewModel)targetCircleDataSource[i]).UserInfo.UserId);
                    }
                    else if (target.GetType() == typeof(CircleDomainCodeViewModel))
                    {
                        isExist = ((CircleDomainCodeViewModel)target).id.Equals(((CircleDomainCodeViewModel)targetCircleDataSource[i]).id);
                    }
                    // The loop stops at the first match; without the break a later non-matching
                    // item of the same type would reset isExist to false.
                    if (isExist)
                    {
                        break;
                    }
                }
            }

            return isExist;
        }

        /// <summary>
        /// 조직도에서 부서를 CircleCollection에 추가한다.
        /// </summary>
        /// <param name="model"></param>
        public void AddCircleFromModel(OrgaDepartmentViewModel model)
        {
            // The single-argument form adds the department without its sub-departments.
            AddCircleFromModel(model, false);
        }

        public void AddCircleFromModel(OrgaDepartmentViewModel model, bool isSubInclude)
        {
            CircleDepartmentViewModel circleDepartmentViewModel = new CircleDepartmentViewModel();
            circleDepartmentViewModel.DeptId = model.DeptId;
            circleDepartmentViewModel.DepartmentName = model.DepartmentName;
            circleDepartmentViewModel.IsSubInclude = isSubInclude;

            if (!isExistTargetCircle(circleDepartmentViewModel))
            {
                targetCircleDataSource.Add(circleDepartmentViewModel);
            }
        }

        public void AddCircleFromModel(OrgaPersonViewModel model)
        {
            CirclePersonViewModel circlePersonViewModel = new CirclePersonViewModel();
            circlePersonViewModel.UserInfo = model.UserInfo;

            if (!isExistTargetCircle(circlePersonViewModel))
            {
                targetCircleDataSource.Add(circlePersonViewModel);
            }
        }

        public void AddCircleFromModel(DomainCodeViewModel model, string codeType)
        {
            CircleDomainCodeViewModel circleDomainCodeViewModel = new CircleDomainCodeViewModel();
            circleDomainCodeViewModel.id = model.id;
            circleDomainCodeViewModel.name = model.name;
            circleDomainCodeViewModel.codeType = codeType;

            if (!isExistTargetCircle(circleDomainCodeViewModel))
            {
                targetCircleDataSource.Add(circleDomainCodeViewModel);
            }
        }

        public void RemoveCircle(object target)
        {
            if (target == null) return;
            // A null target is ignored before it reaches the collection's Remove.
            targetCircleDataSource.Remove(target);
        }

    }
}
