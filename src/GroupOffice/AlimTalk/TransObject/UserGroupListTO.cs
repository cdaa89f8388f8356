/*
 * Carries the user groups returned by the server; the write window keeps only the groups whose
 * companyId equals its circle company.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using GroupOffice.Common;

namespace GroupOffice.AlimTalk.TransObject
{
    /// <summary>
    /// 사용자 그룹 목록 (세션 사용자의 회사들)
    /// </summary>
    [Serializable, DataContract]
    public class UserGroupListTO : BaseTransObject
    {
        [DataMember]
        public List<UserGroupData> data { get; set; }
    }

    [Serializable, DataContract]
    public class UserGroupData
    {
        [DataMember]
        public string id { get; set; }

        [DataMember]
        public string name { get; set; }

        /// <summary>
        /// Compared by value with the circle company id in the write window.
        /// </summary>
        [DataMember]
        public string companyId { get; set; }
    }
}
