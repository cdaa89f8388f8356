using GroupOffice.Common;

namespace GroupOffice.Login.TransObject
{
    /// <summary>
    /// 인증서 확인 요청: 선택한 인증서의 sn/dn (SecuCertTO)
    /// </summary>
    public class CheckCertReqTO : BaseReqTransObject
    {
        public string sn { get; set; }
        public string dn { get; set; }
    }
}
