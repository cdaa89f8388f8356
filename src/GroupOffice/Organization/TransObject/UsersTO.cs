/*
 * Holds one page of the user list response: a list of UsersData accounts, paging data and a
 * revision string. Each account carries identity, contact, job and custom fields, a status, its
 * company and its creation, update and deletion times. Every member is a string, bound with its
 * property name as the JSON key.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using GroupOffice.Common;

namespace GroupOffice.Organization.TransObject
{
    /// <summary>
    /// 사용자 목록 응답 (페이지 단위, date: 리비전)
    /// </summary>
    [Serializable, DataContract]
    class UsersTO : BaseTransObject
    {
        [DataMember]
        public List<UsersData> data { get; set; }

        [DataMember]
        public PageData page { get; set; }

        [DataMember]
        public string date { get; set; }
    }

    /// <summary>
    /// 사용자 (회사별 계정, 같은 사람의 계정은 repId 가 같다)
    /// </summary>
    [Serializable, DataContract]
    public class UsersData
    {
        /// <summary>
        /// Ids, phone numbers, dates and status all stay strings here; nothing in this type parses
        /// or validates them.
        /// </summary>
        [DataMember]
        public string userId { get; set; }

        [DataMember]
        public string repId { get; set; }

        [DataMember]
        public string name { get; set; }

        [DataMember]
        public string searchName { get; set; }

        [DataMember]
        public string email { get; set; }

        [DataMember]
        public string position { get; set; }

        [DataMember]
        public string positionId { get; set; }

        [DataMember]
        public string grade { get; set; }

        [DataMember]
        public string gradeId { get; set; }

        [DataMember]
        public string employeeNumber { get; set; }

        [DataMember]
        public string mobileNo { get; set; }

        [DataMember]
        public string directTel { get; set; }

        [DataMember]
        public string repTel { get; set; }

        [DataMember]
        public string fax { get; set; }

        [DataMember]
        public string thumbnail { get; set; }

        /// <summary>
        /// The five custom fields have no meaning defined in this type; they hold whatever text the
        /// server sends.
        /// </summary>
        [DataMember]
        public string customFieldA { get; set; }

        [DataMember]
        public string customFieldB { get; set; }

        [DataMember]
        public string customFieldC { get; set; }

        [DataMember]
        public string customFieldD { get; set; }

        [DataMember]
        public string customFieldE { get; set; }

        [DataMember]
        public string job { get; set; }

        [DataMember]
        public string selfInfo { get; set; }

        [DataMember]
        public string birthday { get; set; }

        [DataMember]
        public string anniversary { get; set; }

        [DataMember]
        public string status { get; set; }

        [DataMember]
        public string companyId { get; set; }

        [DataMember]
        public string createdAt { get; set; }

        [DataMember]
        public string updatedAt { get; set; }

        /// <summary>
        /// deletedAt, like createdAt and updatedAt, is passed through as the server's text without
        /// conversion.
        /// </summary>
        [DataMember]
        public string deletedAt { get; set; }
    }
}
