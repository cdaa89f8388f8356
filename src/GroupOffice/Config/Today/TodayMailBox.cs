namespace GroupOffice.Config.Today
{
    /// <summary>
    /// 오늘업무 메일함
    /// </summary>
    public enum TodayMailBox
    {
        ALL, INBOX
    }
}
