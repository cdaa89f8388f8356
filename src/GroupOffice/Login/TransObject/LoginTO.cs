/*
 * Login response contract. LoginTO wraps LoginData, which carries the XMPP domain and host for
 * chatting, the redirect path that marks an OTP step, and the certificate login type; all are
 * plain strings taken as sent.
 */
using System.Runtime.Serialization;
using GroupOffice.Common;

namespace GroupOffice.Login.TransObject
{
    [System.Serializable, DataContract]
    public class LoginTO : BaseTransObject
    {
        [DataMember]
        public LoginData data { get; set; }
    }

    [System.Serializable, DataContract]
    public class LoginData
    {
        [DataMember]
        public string xmppDomain { get; set; }

        [DataMember]
        public string xmppHost { get; set; }

        /// <summary>
        /// "/otpLogin" 이면 OTP 인증이 필요하다
        /// </summary>
        [DataMember]
        public string redirect { get; set; }

        /// <summary>
        /// 인증서 로그인: normal, expireRegist, regist
        /// </summary>
        [DataMember]
        public string certType { get; set; }
    }
}
