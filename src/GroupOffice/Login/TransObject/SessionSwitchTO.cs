/*
 * Response contract for switching the session to another company; its data carries only the id of
 * the company switched to.
 */
using System.Runtime.Serialization;
using GroupOffice.Common;

namespace GroupOffice.Login.TransObject
{
    /// <summary>
    /// 세션 토큰으로 다른 회사로 전환 (URL_TOKENLOGIN) 응답
    /// </summary>
    [System.Serializable, DataContract]
    public class SessionSwitchTO : BaseTransObject
    {
        [DataMember]
        public SessionSwitchData data { get; set; }
    }

    [System.Serializable, DataContract]
    public class SessionSwitchData
    {
        [DataMember]
        public string companyId { get; set; }
    }
}
