/*
 * Backs the chat window's bindings. Each of the eight display properties raises OnPropertyChanged
 * on every set, even when the value is unchanged. mChatType, ChatSeq, PubsubUserSeq and UserInfo
 * are plain auto properties that notify nothing, so the UI does not refresh when they change.
 */
using System.Windows;
using GroupOffice.Common;
using GroupOffice.Define;
using GroupOffice.Organization.Model;

namespace GroupOffice.Chat.Model
{
    /// <summary>
    /// ChatWindow 의 DataContext (WPF: GridLength)
    /// </summary>
    public class ChatWindowDataContext : DataContextBase
    {
        private string chatTitle;
        /// <summary>
        /// Starts as an empty string rather than null.
        /// </summary>
        private string roomLabel = string.Empty;
        private int memberCount;
        private string memberImage;
        private string memberExtInfo;
        /// <summary>
        /// Zero pixels by default, so the member column takes no width until one is set.
        /// </summary>
        private GridLength memberLayoutWidth = new GridLength(0);
        private string emoticonPreviewImage;
        /// <summary>
        /// Defaults to on until a value is assigned.
        /// </summary>
        private bool pushSetting = true;

        public ChatType mChatType { get; set; }
        /// <summary>
        /// While this is empty, read receipts and history search do nothing for the window.
        /// </summary>
        public string ChatSeq { get; set; }
        public string PubsubUserSeq { get; set; }
        public UserInfoModel UserInfo { get; set; }

        public string ChatTitle
        {
            get { return chatTitle; }
            set { chatTitle = value; OnPropertyChanged("ChatTitle"); }
        }

        public string RoomLabel
        {
            get { return roomLabel; }
            set { roomLabel = value; OnPropertyChanged("RoomLabel"); }
        }

        public int MemberCount
        {
            get { return memberCount; }
            set { memberCount = value; OnPropertyChanged("MemberCount"); }
        }

        public string MemberImage
        {
            get { return memberImage; }
            set { memberImage = value; OnPropertyChanged("MemberImage"); }
        }

        public string MemberExtInfo
        {
            get { return memberExtInfo; }
            set { memberExtInfo = value; OnPropertyChanged("MemberExtInfo"); }
        }

        public GridLength MemberLayoutWidth
        {
            get { return memberLayoutWidth; }
            set { memberLayoutWidth = value; OnPropertyChanged("MemberLayoutWidth"); }
        }

        public string EmoticonPreviewImage
        {
            get { return emoticonPreviewImage; }
            set { emoticonPreviewImage = value; OnPropertyChanged("EmoticonPreviewImage"); }
        }

        /// <summary>
        /// 1:1 대화의 알림 사용
        /// </summary>
        public bool PushSetting
        {
            get { return pushSetting; }
            set { pushSetting = value; OnPropertyChanged("PushSetting"); }
        }
    }
}
