/*
 * Data contract for a department member ordering configuration response: a list of per-company
 * entries, each with a use value and an ordered list of item strings.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using GroupOffice.Common;

namespace GroupOffice.Organization.TransObject
{
    [Serializable, DataContractAttribute]
    class DeptMemberOrderConfigTO : BaseTransObject
    {
        [DataMember]
        public List<DeptMemberOrderConfigData> data { set; get; }
    }

    [Serializable, DataContractAttribute]
    public class DeptMemberOrderConfigData
    {
        [DataMember]
        public string use { get; set; }
        [DataMember]
        public List<string> orderItems { get; set; }
        [DataMember]
        public String companyId { get; set; }
    }
}
