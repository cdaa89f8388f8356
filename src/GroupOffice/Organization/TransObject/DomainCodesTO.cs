/*
 * Data contracts for a paged response of domain codes. Each DomainCodeData row holds its id, code,
 * name, code type, sort order and company as strings, and codeType tells which kind of code the
 * row is.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using GroupOffice.Common;

namespace GroupOffice.Organization.TransObject
{
    /// <summary>
    /// 도메인 코드 (직위, 직급, 직책) 응답 (페이지 단위)
    /// </summary>
    [Serializable, DataContract]
    class DomainCodesTO : BaseTransObject
    {
        [DataMember]
        public List<DomainCodeData> data { get; set; }

        [DataMember]
        public PageData page { get; set; }
    }

    [Serializable, DataContract]
    public class DomainCodeData
    {
        [DataMember]
        public string id { get; set; }

        [DataMember]
        public string code { get; set; }

        [DataMember]
        public string name { get; set; }

        /// <summary>
        /// POSITION, GRADE, DUTY
        /// </summary>
        [DataMember]
        public string codeType { get; set; }

        [DataMember]
        public string sortOrder { get; set; }

        [DataMember]
        public string companyId { get; set; }
    }
}
