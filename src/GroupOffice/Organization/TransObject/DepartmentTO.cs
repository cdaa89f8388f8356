/*
 * Data contracts for a paged department list response, carrying the department rows, the page data
 * and a date string. Each DepartmentData row holds every value as a string, including sortOrder,
 * and records its change state through the createdAt, updatedAt and deletedAt fields.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using GroupOffice.Common;

namespace GroupOffice.Organization.TransObject
{
    /// <summary>
    /// 부서 목록 응답 (페이지 단위, date: 리비전)
    /// </summary>
    [Serializable, DataContract]
    class DepartmentTO : BaseTransObject
    {
        [DataMember]
        public List<DepartmentData> data { get; set; }

        [DataMember]
        public PageData page { get; set; }

        [DataMember]
        public string date { get; set; }
    }

    /// <summary>
    /// 부서 (createdAt/updatedAt 이 있으면 추가/수정, deletedAt 이 있으면 삭제)
    /// </summary>
    [Serializable, DataContract]
    public class DepartmentData
    {
        [DataMember]
        public string id { get; set; }

        [DataMember]
        public string name { get; set; }

        [DataMember]
        public string searchName { get; set; }

        /// <summary>
        /// sortOrder is text, so comparing it as text puts "10" before "9".
        /// </summary>
        [DataMember]
        public string sortOrder { get; set; }

        [DataMember]
        public string email { get; set; }

        [DataMember]
        public string companyId { get; set; }

        [DataMember]
        public string createdAt { get; set; }

        [DataMember]
        public string updatedAt { get; set; }

        [DataMember]
        public string deletedAt { get; set; }
    }
}
