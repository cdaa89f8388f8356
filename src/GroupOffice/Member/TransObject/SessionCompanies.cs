/*
 * Data contract for one company the session user belongs to, mapped by member name, so renaming a
 * property breaks the mapping. Every value, flag-like ones included, is kept as a string.
 */
using System.Runtime.Serialization;

namespace GroupOffice.Member.TransObject
{
    /// <summary>
    /// 세션 사용자가 속한 회사 (회사별 계정)
    /// </summary>
    [System.Serializable, DataContract]
    public class SessionCompanies
    {
        [DataMember]
        public string id { get; set; }

        [DataMember]
        public string companyName { get; set; }

        [DataMember]
        public string siteUrl { get; set; }

        [DataMember]
        public string userId { get; set; }

        [DataMember]
        public string userLoginId { get; set; }

        [DataMember]
        public string userUseOrg { get; set; }

        [DataMember]
        public string userPcMessengerAccessible { get; set; }

        [DataMember]
        public string groupDepth { get; set; }
    }
}
