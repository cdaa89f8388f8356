/*
 * Keeps the rows now shown in the person picker and the people checked so far. The constructor
 * marks current members fixed and checked. SetGroupCollection swaps each fresh row for its
 * already-checked instance, so check marks survive a new search, and SetChecked adds or removes
 * people by user id. FindSelected is the id lookup both rely on.
 */
using System.Collections.Generic;
using GroupOffice.Common;
using GroupOffice.Member.Model;

namespace GroupOffice.Member
{
    /// <summary>
    /// 사용자 선택 창 (GroupWindow): 보이는 목록과 체크된 사용자들
    /// </summary>
    public class GroupWindowDataContext : DataContextBase
    {
        private List<GroupViewModel> groupCollection = new List<GroupViewModel>();

        /// <summary>
        /// 보이는 목록 (전체 또는 검색 결과)
        /// </summary>
        public List<GroupViewModel> GroupCollection
        {
            get { return groupCollection; }
            set
            {
                // A new List is assigned and announced as a whole, because changing the existing
                // List in place raises no change.
                groupCollection = value;
                OnPropertyChanged("GroupCollection");
            }
        }

        /// <summary>
        /// 체크된 사용자: 이미 대화 멤버인 사람 (isConCreate) 과 새로 고른 사람
        /// </summary>
        public List<GroupViewModel> SelectedGroupCollection { get; set; }

        public GroupWindowDataContext(List<GroupViewModel> currentMembers)
        {
            SelectedGroupCollection = new List<GroupViewModel>();
            if (currentMembers != null)
            {
                foreach (GroupViewModel member in currentMembers)
                {
                    // The caller's own objects are changed in place and kept, not copied.
                    member.isConCreate = true;
                    member.IsChecked = true;
                    SelectedGroupCollection.Add(member);
                }
            }
        }

        /// <summary>
        /// 목록을 보인다: 내 계정은 빼고, 체크된 사용자는 체크된 채로
        /// </summary>
        public void SetGroupCollection(List<GroupViewModel> list)
        {
            List<GroupViewModel> shown = new List<GroupViewModel>();
            foreach (GroupViewModel item in list)
            {
                if (item.UserInfo == null || ApplicationCommonData.data.GroupCompany.ExistGroupInUser(item.UserInfo.UserId))
                {
                    continue;
                }
                GroupViewModel selected = FindSelected(item.UserInfo.UserId);
                // Example: A is checked while searching "a". Clearing the search returns a new
                // object for A, but the stored checked instance is shown instead, so its box stays
                // ticked.
                shown.Add(selected != null ? selected : item);
            }
            GroupCollection = shown;
        }

        /// <summary>
        /// 체크가 바뀐 사용자를 체크 목록에 넣거나 뺀다
        /// </summary>
        public void SetChecked(GroupViewModel item, bool isChecked)
        {
            if (item.isConCreate)
            {
                // Fixed members ignore clicks, so this method can never take them out of the
                // selection.
                return;
            }
            item.IsChecked = isChecked;
            GroupViewModel selected = FindSelected(item.UserInfo.UserId);
            // Looking up by user id keeps duplicates out. It also removes the stored instance even
            // when item is a different object for the same user.
            if (isChecked && selected == null)
            {
                SelectedGroupCollection.Add(item);
            }
            else if (!isChecked && selected != null)
            {
                SelectedGroupCollection.Remove(selected);
            }
        }

        private GroupViewModel FindSelected(string userId)
        {
            return SelectedGroupCollection.Find(x => x.UserInfo != null && x.UserInfo.UserId == userId);
        }
    }
}
