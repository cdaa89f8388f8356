namespace GroupOffice.Config.Today
{
    /// <summary>
    /// 오늘업무 메일 읽음 상태
    /// </summary>
    public enum TodayMailIsRead
    {
        UNREAD, ALL
    }
}
