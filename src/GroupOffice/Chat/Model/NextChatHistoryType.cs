namespace GroupOffice.Chat.Model
{
    /// <summary>
    /// HISTORY: 범위 조회의 다음 페이지, SEARCH: 검색 결과의 다음 페이지
    /// </summary>
    public enum NextChatHistoryType
    {
        HISTORY, SEARCH
    }
}
