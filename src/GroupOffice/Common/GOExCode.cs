/*
 * Result codes as strings, grouped by prefix: plain digits for server codes, C for client codes
 * and X for XMPP codes.
 */
namespace GroupOffice.Common
{
    /// <summary>
    /// 결과 코드. 서버 코드 (SUCCESS "200", "401" 세션 없음, ...) 와 클라이언트 코드 (C...), XMPP 코드 (X...)
    /// </summary>
    public static class GOExCode
    {
        /// <summary>
        /// Codes are compared by string equality, as in ServerWorkerBase, where only "200" counts
        /// as success.
        /// </summary>
        public const string SUCCESS = "200";
        public const string ERR_S_UNAUTHORIZED = "401";
        public const string ERR_S_UPGRADE = "503";

        public const string ERR_C_SYSTEM = "C001";
        public const string ERR_C_WORKFLOW = "C002";
        public const string ERR_C_SQL = "C003";
        public const string ERR_C_HTTPWEBREQUEST = "C004";
        public const string ERR_C_SERVER_NOTALLOWMETHOD = "C005";
        public const string ERR_C_TRUSTFAIL = "C006";
        public const string ERR_C_DOWNLOAD_FAIL = "C007";
        public const string ERR_C_WORK_CANCEL = "C008";
        public const string ERR_C_SYNC_FAIL = "C009";
        public const string ERR_C_OTP = "C010";
        public const string ERR_C_OTP_FAIL = "C011";
        public const string ERR_C_CERT = "C012";
        public const string ERR_C_CERT_REDIRECT = "C013";
        public const string ERR_C_SSO_FAIL = "C014";
        /// <summary>
        /// Part of the C series even though its name has no _C_ infix.
        /// </summary>
        public const string ERR_CONFICT_SESSION = "C015";

        /// <summary>
        /// X401 differs from the server's "401", so IsUnAuthenticate does not relogin on it.
        /// </summary>
        public const string ERR_X_UNAUTH = "X401";
    }
}
