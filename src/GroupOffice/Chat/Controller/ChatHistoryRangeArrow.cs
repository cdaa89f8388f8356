namespace GroupOffice.Chat.Controller
{
    /// <summary>
    /// 대화 내역 범위 조회의 방향: messageId 이전, 이후, 앞뒤 (ChatWorker.ARROW_*)
    /// </summary>
    public enum ChatHistoryRangeArrow
    {
        prev,
        next,
        center
    }
}
