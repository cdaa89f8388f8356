using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using GroupOffice.Common;

namespace GroupOffice.Organization.TransObject
{
    /// <summary>
    /// 관계가 바뀐 회사 ID 목록
    /// </summary>
    [Serializable, DataContract]
    class RelationTargetTO : BaseTransObject
    {
        [DataMember]
        public List<string> data { get; set; }
    }
}
