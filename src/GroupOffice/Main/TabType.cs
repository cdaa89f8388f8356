namespace GroupOffice.Main
{
    /// <summary>
    /// 메인 화면 탭
    /// </summary>
    public enum TabType
    {
        TODAY, ORGANIZATION, FAVORITE
    }
}
