namespace GroupOffice.Organization.Model
{
    /// <summary>
    /// 즐겨찾기 사용자
    /// </summary>
    public class OrgaFavViewModel : OrgaPersonViewModel
    {
    }
}
