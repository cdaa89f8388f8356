/*
 * Holds one selectable member for a new chat: the member's seq, name, image, job title and the
 * matching organization UserInfoModel.
 */
using GroupOffice.Organization.Model;

namespace GroupOffice.Chat.Model
{
    public class ChatMemberModelItem
    {
        public string memberSeq { get; set; }
        public string memberName { get; set; }
        public string memberImage { get; set; }
        public string jobTitle { get; set; }
        public UserInfoModel userInfoModel { get; set; }
    }
}
