/*
 * Holds feature switches and the chat attachment policy as plain settable properties.
 */
namespace GroupOffice.Common
{
    /// <summary>
    /// 서버 설정에 따른 기능 사용 정책
    /// </summary>
    public class FunctionPolicy
    {
        public FunctionPolicy()
        {
            // Created here so chatPolicy is never null on a new instance; it stays settable,
            // including to null.
            chatPolicy = new ChatPolicy();
        }

        public bool UseSSOLogin { get; set; }
        public bool UseNoteMail { get; set; }
        public bool UseConference { get; set; }
        public bool UsePubsubCircle { get; set; }
        public bool UseSiteNameConfig { get; set; }
        public bool UseOrgUnfoldConfig { get; set; }
        public string ExcludeExtension { get; set; }
        public ChatPolicy chatPolicy { get; set; }
    }
}
