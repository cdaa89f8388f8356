/*
 * Wraps one UserInfoModel; replacing UserInfo raises no change notice.
 */
using GroupOffice.Common;

namespace GroupOffice.Organization.Model
{
    public class CirclePersonViewModel : DataContextBase
    {
        public UserInfoModel UserInfo { get; set; }
    }
}
