/*
 * Response contract whose data holds the chat settings: the extensions that cannot be attached,
 * sent as one string.
 */
using System.Runtime.Serialization;
using GroupOffice.Common;

namespace GroupOffice.Login.TransObject
{
    [System.Serializable, DataContract]
    public class ChatConfigTO : BaseTransObject
    {
        [DataMember]
        public ChatConfigData data { get; set; }
    }

    [System.Serializable, DataContract]
    public class ChatConfigData
    {
        /// <summary>
        /// 첨부할 수 없는 확장자
        /// </summary>
        [DataMember]
        public string excludeExtension { get; set; }
    }
}
