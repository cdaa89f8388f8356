/*
 * Response contract for which profile items the company shows: a permission flag kept as a string
 * and the list of visible item names.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using GroupOffice.Common;

namespace GroupOffice.Login.TransObject
{
    /// <summary>
    /// 회사의 프로필 노출 항목 (URL_PROFILE_VISIBLE_ITEMS)
    /// </summary>
    [System.Serializable, DataContract]
    public class ProfileVisibleItemsTO : BaseTransObject
    {
        [DataMember]
        public ProfileVisibleItemsData data { get; set; }
    }

    [System.Serializable, DataContract]
    public class ProfileVisibleItemsData
    {
        /// <summary>
        /// A string rather than a bool, so its exact values are whatever the server sends.
        /// </summary>
        [DataMember]
        public string allowed { get; set; }

        [DataMember]
        public List<string> visibleProfileItems { get; set; }
    }
}
