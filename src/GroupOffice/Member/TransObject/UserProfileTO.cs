/*
 * Data contracts for the user profile response. UserProfileTO wraps UserProfileData, which holds
 * the profile text fields, the user's departments and a ProfileExposureInfoModel of per-field
 * visibility flags. Members bind to JSON keys by their own names, so spellings such as messanger
 * must stay as they are. Values are carried as received, with no parsing or checks.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using GroupOffice.Common;

namespace GroupOffice.Member.TransObject
{
    /// <summary>
    /// 사용자 한 명의 프로필 (URL_USER_PROFILE/{userId}) 응답
    /// </summary>
    [System.Serializable, DataContract]
    public class UserProfileTO : BaseTransObject
    {
        /// <summary>
        /// Left null when the response has no data key.
        /// </summary>
        [DataMember]
        public UserProfileData data { get; set; }
    }

    [System.Serializable, DataContract]
    public class UserProfileData
    {
        [DataMember]
        public string name { get; set; }

        [DataMember]
        public string thumbSmall { get; set; }

        [DataMember]
        public string thumbLarge { get; set; }

        [DataMember]
        public string companyName { get; set; }

        [DataMember]
        public string position { get; set; }

        [DataMember]
        public string repTel { get; set; }

        [DataMember]
        public string directTel { get; set; }

        [DataMember]
        public string mobileNo { get; set; }

        [DataMember]
        public string fax { get; set; }

        [DataMember]
        public string email { get; set; }

        [DataMember]
        public string selfInfo { get; set; }

        [DataMember]
        public string employeeNumber { get; set; }

        [DataMember]
        public string job { get; set; }

        [DataMember]
        public string location { get; set; }

        [DataMember]
        public string homePage { get; set; }

        [DataMember]
        public string messanger { get; set; }

        /// <summary>
        /// Kept as raw text. Whether it is a lunar date is carried separately in lunarCal.
        /// </summary>
        [DataMember]
        public string birthday { get; set; }

        /// <summary>
        /// "true" 면 음력 생일
        /// </summary>
        [DataMember]
        public string lunarCal { get; set; }

        [DataMember]
        public string anniversary { get; set; }

        [DataMember]
        public string address { get; set; }

        [DataMember]
        public string memo { get; set; }

        /// <summary>
        /// Null if the key is absent, so check for null before counting or looping.
        /// </summary>
        [DataMember]
        public List<DeptMembers> deptMembers { get; set; }

        /// <summary>
        /// Pairs with the fields above by name. A flag missing from the JSON deserializes as false,
        /// which counts as not exposed.
        /// </summary>
        [DataMember]
        public ProfileExposureInfoModel profileExposureInfoModel { get; set; }
    }

    /// <summary>
    /// 사용자가 속한 부서
    /// </summary>
    [System.Serializable, DataContract]
    public class DeptMembers
    {
        [DataMember]
        public string deptName { get; set; }

        [DataMember]
        public string dutyName { get; set; }

        /// <summary>
        /// 상위 부서 경로
        /// </summary>
        [DataMember]
        public string parentsDeptPath { get; set; }
    }

    /// <summary>
    /// 프로필 항목별 노출 여부 (JSON true/false)
    /// </summary>
    [System.Serializable, DataContract]
    public class ProfileExposureInfoModel
    {
        /// <summary>
        /// Unlike lunarCal, these are real booleans, so the JSON must send true or false, not
        /// quoted text.
        /// </summary>
        [DataMember]
        public bool position { get; set; }

        [DataMember]
        public bool repTel { get; set; }

        [DataMember]
        public bool directTel { get; set; }

        [DataMember]
        public bool mobileNo { get; set; }

        [DataMember]
        public bool fax { get; set; }

        [DataMember]
        public bool email { get; set; }

        [DataMember]
        public bool duty { get; set; }

        [DataMember]
        public bool selfInfo { get; set; }

        [DataMember]
        public bool employeeNumber { get; set; }

        [DataMember]
        public bool job { get; set; }

        [DataMember]
        public bool location { get; set; }

        [DataMember]
        public bool homePage { get; set; }

        [DataMember]
        public bool messanger { get; set; }

        [DataMember]
        public bool birthday { get; set; }

        [DataMember]
        public bool anniversary { get; set; }

        [DataMember]
        public bool address { get; set; }

        [DataMember]
        public bool memo { get; set; }
    }
}
