namespace GroupOffice.Config.Today
{
    /// <summary>
    /// 오늘업무 메일 기간
    /// </summary>
    public enum TodayMailTerm
    {
        ALLDAY, TODAY, WEEK
    }
}
