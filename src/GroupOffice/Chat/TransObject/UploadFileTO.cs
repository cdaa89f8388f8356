/*
 * Deserializes the chat file upload reply. data gives the stored file's id, name, size and path,
 * all as strings.
 */
using System.Runtime.Serialization;
using GroupOffice.Common;

namespace GroupOffice.Chat.TransObject
{
    /// <summary>
    /// URL_CHAT_FILES 업로드 응답
    /// </summary>
    [System.Serializable, DataContract]
    public class UploadFileTO : BaseTransObject
    {
        [DataMember]
        public UploadFileData data { get; set; }
    }

    [System.Serializable, DataContract]
    public class UploadFileData
    {
        [DataMember]
        public string id { get; set; }

        [DataMember]
        public string name { get; set; }

        /// <summary>
        /// Text, not a number, so it must be parsed before any arithmetic.
        /// </summary>
        [DataMember]
        public string size { get; set; }

        [DataMember]
        public string path { get; set; }
    }
}
