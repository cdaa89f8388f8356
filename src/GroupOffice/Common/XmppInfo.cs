namespace GroupOffice.Common
{
    /// <summary>
    /// 채팅 서버 접속 정보 (로그인 응답)
    /// </summary>
    public class XmppInfo
    {
        /// <summary>
        /// Each instance gets a fresh resource: "_pc_" plus the first eight hex digits of a new
        /// GUID, twelve characters in all.
        /// </summary>
        public XmppInfo()
        {
            // PC 단말을 나타내는 리소스 (ChatMessageDispatcher 가 "_pc_" 로 구분)
            Resource = "_pc_" + System.Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        public string Resource { get; set; }
        public string XmppDomain { get; set; }
        public string XmppHost { get; set; }
    }
}
