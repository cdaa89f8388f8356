namespace GroupOffice.Organization.Model
{
    /// <summary>
    /// 조직도의 회사 (여러 회사를 쓸 때 최상위 항목)
    /// </summary>
    public class OrgCompanyViewModel : OrgaDepartmentViewModel
    {
    }
}
