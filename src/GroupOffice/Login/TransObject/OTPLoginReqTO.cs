using GroupOffice.Common;

namespace GroupOffice.Login.TransObject
{
    /// <summary>
    /// OTP 인증 요청 (로그인 후 redirect "/otpLogin" 일 때)
    /// </summary>
    public class OTPLoginReqTO : BaseReqTransObject
    {
        public string otp { get; set; }
    }
}
