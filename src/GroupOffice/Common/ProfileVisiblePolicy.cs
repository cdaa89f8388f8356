/*
 * Holds a company's profile-visibility flag and allowed item keys.
 */
using System.Collections.Generic;

namespace GroupOffice.Common
{
    /// <summary>
    /// 회사의 프로필 노출 항목
    /// </summary>
    public class ProfileVisiblePolicy
    {
        public ProfileVisiblePolicy()
        {
            // Starts empty, not null, so a new policy lists no items.
            visibleProfileItems = new List<string>();
        }

        public bool allowed { get; set; }
        public List<string> visibleProfileItems { get; set; }
    }
}
