namespace GroupOffice.Config
{
    /// <summary>
    /// 조직도 툴팁에 보일 수 있는 사용자 항목 (회사 설정 ProfileVisibleItems 의 값들)
    /// </summary>
    public class ProfileVisibleItemManager
    {
        /// <summary>
        /// OrgMemberExtProfileConvert / OrgNonDeptMemberExtProfileConvert 가 값으로 바꾸는 항목
        /// </summary>
        public static string[] POSSBLE_VISIBLE_ITEMS = { "position", "grade", "duty", "job", "directTel", "mobileNo", "repTel", "fax", "selfInfo", "birthday", "anniversary" };
    }
}
