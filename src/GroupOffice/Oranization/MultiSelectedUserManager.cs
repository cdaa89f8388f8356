using System.Collections.Generic;
using GroupOffice.Organization.Model;

namespace GroupOffice.Oranization
{
    /// <summary>
    /// 조직도에서 Ctrl+클릭으로 고른 사용자들 (끌어 놓기는 이 목록을 넘긴다)
    /// </summary>
    public class MultiSelectedUserManager
    {
        private readonly List<OrgaPersonViewModel> mItems = new List<OrgaPersonViewModel>();

        public List<OrgaPersonViewModel> GetItems()
        {
            return mItems;
        }

        /// <summary>
        /// 없으면 넣고 있으면 뺀다. 같은 사용자 (UserId) 는 한 번만
        /// </summary>
        public void ToggleItem(OrgaPersonViewModel item)
        {
            OrgaPersonViewModel selected = mItems.Find(x => x.UserInfo.UserId == item.UserInfo.UserId);
            if (selected != null)
            {
                mItems.Remove(selected);
                selected.IsSelected = false;
                item.IsSelected = false;
            }
            else
            {
                mItems.Add(item);
                item.IsSelected = true;
            }
        }

        public void Clear()
        {
            foreach (OrgaPersonViewModel item in mItems)
            {
                item.IsSelected = false;
            }
            mItems.Clear();
        }
    }
}
