using GroupOffice.AttchFile.Model;
using GroupOffice.Chat.UrlMeta;
using GroupOffice.Common;
using GroupOffice.Define;

namespace GroupOffice.Chat.Model
{
    /// <summary>
    /// 내가 보낸 메시지 (오른쪽 말풍선)
    /// </summary>
    public class RightTextSpeech : DataContextBase
    {
        public ChatType chatType { get; set; }
        public string chatSeq { get; set; }
        public string chatUserSeq { get; set; }
        /// <summary>
        /// 보낼 때 붙인 전송 id (재전송, 실패 삭제)
        /// </summary>
        public string cid { get; set; }
        public string messageId { get; set; }
        public string message { get; set; }
        public SendMessageStatus SendState { get; set; }
        public OGMeta ogMetaData { get; set; }
        public AttachFileFileEntity uploadFile { get; set; }
        public string regDate { get; set; }

        private int unreadCount;
        /// <summary>
        /// 아직 읽지 않은 멤버 수 (0 이면 표시 안 함): 보낸/내역 메시지의 unreadCount, 읽음 알림 (CONFIRM) 이 낮춘다
        /// </summary>
        public int UnreadCount
        {
            get { return unreadCount; }
            set { unreadCount = value; OnPropertyChanged("UnreadCount"); }
        }
    }
}
