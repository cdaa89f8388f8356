/*
 * Deserializes the send response. data gives the server's message id and registration date for the
 * sent message, both as strings.
 */
using System.Runtime.Serialization;
using GroupOffice.Common;

namespace GroupOffice.Chat.TransObject
{
    [System.Serializable, DataContract]
    public class SendMessageTO : BaseTransObject
    {
        [DataMember]
        public SendMessageData data { get; set; }
    }

    [System.Serializable, DataContract]
    public class SendMessageData
    {
        [DataMember]
        public string messageId { get; set; }

        [DataMember]
        public string regDate { get; set; }
    }
}
