using GroupOffice.Common;
using GroupOffice.Define;

namespace GroupOffice.Main.Model
{
    /// <summary>
    /// 메인 화면 대화 탭의 한 줄: 대화, 마지막 메시지, 읽지 않은 수
    /// </summary>
    public class RecentChatItem : DataContextBase
    {
        private string message;
        private int unreadCount;

        public ChatType chatType { get; set; }
        public string chatSeq { get; set; }
        public string Title { get; set; }

        public string Message
        {
            get { return message; }
            set { message = value; OnPropertyChanged("Message"); }
        }

        public int UnreadCount
        {
            get { return unreadCount; }
            set { unreadCount = value; OnPropertyChanged("UnreadCount"); }
        }
    }
}
