/*
 * Data contract adding two string fields, sn and dn, to the common BaseTransObject response
 * fields.
 */
using System;
using System.Runtime.Serialization;

namespace GroupOffice.Login.TransObject
{
    [DataContract]
    [Serializable]
    class SecuCertTO : Common.BaseTransObject
    {
        [DataMember]
        public String sn { set; get; }
        [DataMember]
        public String dn { set; get; }
    }
}
