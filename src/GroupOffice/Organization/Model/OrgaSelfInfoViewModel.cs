namespace GroupOffice.Organization.Model
{
    /// <summary>
    /// 조직도의 내 계정
    /// </summary>
    public class OrgaSelfInfoViewModel : OrgaPersonViewModel
    {
    }
}
