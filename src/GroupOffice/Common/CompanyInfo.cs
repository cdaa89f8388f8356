/*
 * Holds one company's session values for the signed-in user; GroupCompanyInfo keys these by
 * CompanyId and orders them by sortOrder.
 */
namespace GroupOffice.Common
{
    /// <summary>
    /// 세션의 회사 정보
    /// </summary>
    public class CompanyInfo
    {
        public CompanyInfo()
        {
            // Created here so a new instance never starts with a null profileVisiblePolicy.
            profileVisiblePolicy = new ProfileVisiblePolicy();
        }

        public string CompanyId { get; set; }
        public string CompanyName { get; set; }
        public string SiteUrl { get; set; }
        public string UserId { get; set; }
        public string UserLoginId { get; set; }
        public bool UserUseOrg { get; set; }
        public bool UserPcMessengerAccessible { get; set; }
        public string GroupDepth { get; set; }
        public int sortOrder { get; set; }
        public ProfileVisiblePolicy profileVisiblePolicy { get; set; }
    }
}
