namespace GroupOffice.Chat.Controller
{
    /// <summary>
    /// 대화 내역 범위 조회의 방향: messageId 앞뒤
    /// </summary>
    public enum ChatHistoryRangeArrow
    {
        center
    }
}
