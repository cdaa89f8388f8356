namespace GroupOffice.Organization.Model
{
    /// <summary>
    /// 조직도 검색 결과의 사용자
    /// </summary>
    public class SearchOrgaPersonViewModel : OrgaPersonViewModel
    {
    }
}
