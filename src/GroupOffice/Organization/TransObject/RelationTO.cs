/*
 * Holds one page of the department relation response, plus paging data and a revision string. Each
 * RelationData is one department with its company, root marker and sort values, its child
 * department references and its member entries. Every value, flags and timestamps included, is a
 * string, so each JSON key must match its property name exactly.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using GroupOffice.Common;

namespace GroupOffice.Organization.TransObject
{
    /// <summary>
    /// 부서 관계 응답 (페이지 단위, date: 리비전)
    /// </summary>
    [Serializable, DataContract]
    class RelationTO : BaseTransObject
    {
        [DataMember]
        public List<RelationData> data { get; set; }

        [DataMember]
        public PageData page { get; set; }

        [DataMember]
        public string date { get; set; }
    }

    /// <summary>
    /// 부서 하나와 그 하위 부서, 소속 사용자
    /// </summary>
    [Serializable, DataContract]
    public class RelationData
    {
        [DataMember]
        public string id { get; set; }

        [DataMember]
        public string sortOrder { get; set; }

        [DataMember]
        public string companyId { get; set; }

        /// <summary>
        /// 최상위 부서이면 "true"
        /// </summary>
        [DataMember]
        public string root { get; set; }

        [DataMember]
        public string sortFlag { get; set; }

        /// <summary>
        /// Child departments are listed by id with their own sort values and creation time; names
        /// and other details of those departments are not carried here.
        /// </summary>
        [DataMember]
        public List<RelationDeptData> depts { get; set; }

        [DataMember]
        public List<RelationDeptMemberData> deptMembers { get; set; }
    }

    [Serializable, DataContract]
    public class RelationDeptData
    {
        [DataMember]
        public string id { get; set; }

        [DataMember]
        public string sortOrder { get; set; }

        [DataMember]
        public string sortFlag { get; set; }

        [DataMember]
        public string createdAt { get; set; }
    }

    [Serializable, DataContract]
    public class RelationDeptMemberData
    {
        [DataMember]
        public string userId { get; set; }

        [DataMember]
        public string sortOrder { get; set; }

        /// <summary>
        /// The duty id and name come as a pair and give the member's duty within the department
        /// that owns this list.
        /// </summary>
        [DataMember]
        public string dutyId { get; set; }

        [DataMember]
        public string dutyName { get; set; }

        [DataMember]
        public string memberType { get; set; }

        [DataMember]
        public string createdAt { get; set; }
    }
}
