/*
 * Data contract types for the session data of a logged-in user. They carry identity, company,
 * locale and time zone, plus a list of SessionCompanies entries. Each [DataMember] property is
 * serialized under its own property name, and TimeZoneData nests inside UserSessionData.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace GroupOffice.Member.TransObject
{
    [System.Serializable, DataContract]
    public class UserSessionData
    {
        [DataMember]
        public string id { get; set; }

        [DataMember]
        public string name { get; set; }

        [DataMember]
        public string email { get; set; }

        [DataMember]
        public string position { get; set; }

        [DataMember]
        public string thumbnail { get; set; }

        [DataMember]
        public string companyId { get; set; }

        [DataMember]
        public string companyName { get; set; }

        [DataMember]
        public string loginId { get; set; }

        [DataMember]
        public string lastLoginedAt { get; set; }

        [DataMember]
        public string locale { get; set; }

        /// <summary>
        /// Values such as lastLoginedAt, serviceAdmin and useOrg are kept as plain strings; this
        /// code does no parsing or type conversion.
        /// </summary>
        [DataMember]
        public string serviceAdmin { get; set; }

        [DataMember]
        public TimeZoneData timeZone { get; set; }

        [DataMember]
        public string useOrg { get; set; }

        [DataMember]
        public string repId { get; set; }

        [DataMember]
        public List<SessionCompanies> companies { get; set; }
    }

    /// <summary>
    /// Nested contract for the user's time zone; its four values are all strings.
    /// </summary>
    [System.Serializable, DataContract]
    public class TimeZoneData
    {
        [DataMember]
        public string location { get; set; }

        [DataMember]
        public string gmt { get; set; }

        [DataMember]
        public string offset { get; set; }

        [DataMember]
        public string displayName { get; set; }
    }
}
