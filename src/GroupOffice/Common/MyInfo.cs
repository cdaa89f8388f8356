/*
 * Holds the logged-in user's identifiers and name as plain settable properties, without logic.
 */
namespace GroupOffice.Common
{
    /// <summary>
    /// 로그인 사용자
    /// </summary>
    public class MyInfo
    {
        public string UserId { get; set; }
        public string UserName { get; set; }
        public string LoginId { get; set; }
        public string RepId { get; set; }
        public string RepDeptId { get; set; }
    }
}
