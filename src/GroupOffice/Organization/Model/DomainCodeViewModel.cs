using GroupOffice.Common;

namespace GroupOffice.Organization.Model
{
    /// <summary>
    /// 도메인 코드 (직위, 직급, 직책)
    /// </summary>
    public class DomainCodeViewModel : DataContextBase
    {
        public string id { get; set; }
        public string code { get; set; }
        public string name { get; set; }
    }
}
