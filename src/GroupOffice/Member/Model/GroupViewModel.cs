using GroupOffice.Common;
using GroupOffice.Organization.Model;

namespace GroupOffice.Member.Model
{
    /// <summary>
    /// 사용자 선택 목록의 사용자
    /// </summary>
    public class GroupViewModel : DataContextBase
    {
        public UserInfoModel UserInfo { get; set; }
    }
}
