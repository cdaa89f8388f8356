namespace GroupOffice.NoteMail.Define
{
    /// <summary>
    /// 쪽지 창 종류
    /// </summary>
    public enum NoteWindowType
    {
        /// <summary>
        /// Values are implicit, 0 to 4, so inserting or reordering members changes them.
        /// </summary>
        LIST,
        PREVIEW,
        READ,
        WRITE,
        /// <summary>받는 사람을 넣어 둔 쓰기</summary>
        WRITE_DIRECT
    }
}
