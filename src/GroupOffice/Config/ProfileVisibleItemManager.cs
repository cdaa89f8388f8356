using System;
using System.Collections.Generic;
using GroupOffice.Common;

namespace GroupOffice.Config
{
    /// <summary>
    /// 조직도 툴팁에 보일 프로필 항목. 회사별 선택은 CompanyConfigInfo.ProfileVisibleItems ("grade,job,...")
    /// </summary>
    public class ProfileVisibleItemManager
    {
        /// <summary>
        /// 고를 수 있는 항목 (UserInfoModel 값)
        /// </summary>
        public static string[] POSSBLE_VISIBLE_ITEMS = { "grade", "duty", "position", "job", "directTel", "mobileNo", "repTel", "fax", "selfInfo", "birthday", "anniversary" };

        // POSSBLE_VISIBLE_ITEMS 순서의 표시 이름
        private static string[] VISIBLE_ITEM_NAMES = { "Grade", "Duty", "Position", "Job", "Direct phone", "Mobile phone", "Main phone", "Fax", "About me", "Birthday", "Anniversary" };

        public static string GetItemName(string item)
        {
            int index = Array.IndexOf(POSSBLE_VISIBLE_ITEMS, item);
            return index > -1 ? VISIBLE_ITEM_NAMES[index] : item;
        }

        /// <summary>
        /// 회사 정책 (로그인 때 받은 profileVisiblePolicy) 이 허락하는 항목. 허락하지 않는 회사는 없다
        /// </summary>
        public static List<string> GetPossibleItems(string companyId)
        {
            List<string> items = new List<string>();
            ProfileVisiblePolicy policy = ApplicationCommonData.data.GroupCompany.GetCompanyInfo(companyId).profileVisiblePolicy;
            foreach (string item in POSSBLE_VISIBLE_ITEMS)
            {
                if (policy.allowed && policy.visibleProfileItems.Contains(item))
                {
                    items.Add(item);
                }
            }
            return items;
        }

        /// <summary>
        /// 회사가 고른 항목 중 정책이 허락하는 것 (고른 순서)
        /// </summary>
        public static List<string> GetVisibleItems(string companyId)
        {
            List<string> items = new List<string>();
            List<string> possibleItems = GetPossibleItems(companyId);
            CompanyConfigInfo info = ApplicationConfigData.GetConfig().GetCompanyConfig(companyId);
            if (info == null || info.ProfileVisibleItems == null || info.ProfileVisibleItems.Equals(""))
            {
                return items;
            }
            foreach (string item in info.ProfileVisibleItems.Split(','))
            {
                if (possibleItems.Contains(item))
                {
                    items.Add(item);
                }
            }
            return items;
        }

        public static void SetVisibleItems(string companyId, List<string> items)
        {
            ApplicationConfigData.GetConfig().SetCompanyProfileVisibleItems(companyId, string.Join(",", items));
        }
    }
}
