namespace GroupOffice.NoteMail
{
    /// <summary>
    /// 쪽지 받는 사람
    /// </summary>
    public class ToMailUser
    {
        public string name { get; set; }
        public string email { get; set; }
    }
}
