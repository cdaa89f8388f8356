using GroupOffice.Common;

namespace GroupOffice.Login.TransObject
{
    /// <summary>
    /// 로그인 요청 (ID, 비밀번호, 회사)
    /// </summary>
    public class LoginReqTO : BaseReqTransObject
    {
        public string username { get; set; }
        public string password { get; set; }
        public string companyId { get; set; }

        /// <summary>
        /// 요청 후 비밀번호를 지운다
        /// </summary>
        public override void Dispose()
        {
            password = null;
        }
    }
}
