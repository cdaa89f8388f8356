namespace GroupOffice.Chat.Model
{
    /// <summary>
    /// 대화 검색 결과 한 줄
    /// </summary>
    public class SearchResult
    {
        public string messageId { get; set; }
        public string message { get; set; }
    }
}
