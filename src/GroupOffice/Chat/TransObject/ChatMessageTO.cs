using System.Runtime.Serialization;
using GroupOffice.Common;

namespace GroupOffice.Chat.TransObject
{
    /// <summary>
    /// 채팅 메시지: 채팅 포트로 받은 메시지 (body 의 JSON) 이자 대화 내역의 한 항목.
    /// type/subtype 은 서버가 소문자로 보낸다 (비교는 ToUpper 또는 대소문자 무시), message 는 본문
    /// </summary>
    [System.Serializable, DataContract]
    public class ChatMessageTO : BaseTransObject
    {
        public const string TYPE_CHAT = "CHAT";
        public const string TYPE_CONFIRM = "CONFIRM";
        public const string TYPE_PRESENCE = "PRESENCE";

        public const string SUBTYPE_SINGLE = "SINGLE";
        public const string SUBTYPE_GROUP = "GROUP";
        public const string SUBTYPE_PUBSUB = "PUBSUB";
        public const string SUBTYPE_ROOMJOIN = "ROOMJOIN";
        public const string SUBTYPE_ROOMLEAVE = "ROOMLEAVE";
        public const string SUBTYPE_ROOMKICKOUT = "ROOMKICKOUT";

        [DataMember]
        public string type { get; set; }

        [DataMember]
        public string subtype { get; set; }

        [DataMember]
        public string messageId { get; set; }

        /// <summary>
        /// 보낸 기기의 XMPP resource
        /// </summary>
        [DataMember]
        public string resource { get; set; }

        /// <summary>
        /// 보낸 사람 (CONFIRM: 읽힌 메시지를 보낸 사람)
        /// </summary>
        [DataMember]
        public string senderSeq { get; set; }

        /// <summary>
        /// 받는 사람 (강퇴/초대: 대상 사용자)
        /// </summary>
        [DataMember]
        public string to { get; set; }

        /// <summary>
        /// 1:1 은 받는 사람, 대화방은 roomSeq
        /// </summary>
        [DataMember]
        public string toSeq { get; set; }

        /// <summary>
        /// "false" 면 받는 사람이 이 대화의 알림을 껐다
        /// </summary>
        [DataMember]
        public string usePush { get; set; }

        [DataMember]
        public ChatMessageFrom from { get; set; }

        /// <summary>
        /// 보낸 쪽이 붙인 전송 id (보낸 메시지의 상태를 맞춘다)
        /// </summary>
        [DataMember]
        public string cid { get; set; }

        [DataMember]
        public string regDate { get; set; }

        /// <summary>
        /// 아직 읽지 않은 멤버 수
        /// </summary>
        [DataMember]
        public string unreadCount { get; set; }

        /// <summary>
        /// 파일 메시지의 첨부 (없으면 null)
        /// </summary>
        [DataMember]
        public ChatMessageAttach attach { get; set; }
    }

    [System.Serializable, DataContract]
    public class ChatMessageFrom
    {
        [DataMember]
        public string userSeq { get; set; }

        [DataMember]
        public string userName { get; set; }

        [DataMember]
        public string userImg { get; set; }

        [DataMember]
        public string userPosition { get; set; }

        [DataMember]
        public string companyId { get; set; }
    }

    [System.Serializable, DataContract]
    public class ChatMessageAttach
    {
        [DataMember]
        public string attId { get; set; }

        [DataMember]
        public string attName { get; set; }

        [DataMember]
        public string attSize { get; set; }

        /// <summary>
        /// 이미지의 썸네일 경로 (이미지가 아니면 비어 있다)
        /// </summary>
        [DataMember]
        public string thumbnailPath { get; set; }
    }
}
