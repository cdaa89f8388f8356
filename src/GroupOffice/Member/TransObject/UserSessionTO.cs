/*
 * Wraps a UserSessionData payload in the data member of a BaseTransObject for data-contract
 * serialization.
 */
using System.Runtime.Serialization;
using GroupOffice.Common;

namespace GroupOffice.Member.TransObject
{
    [System.Serializable, DataContract]
    class UserSessionTO : BaseTransObject
    {
        [DataMember]
        public UserSessionData data { set; get; }
    }
}
