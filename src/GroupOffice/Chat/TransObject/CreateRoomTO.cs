/*
 * Deserializes the create-room response, whose data carries the new room's seq as a string.
 */
using System.Runtime.Serialization;
using GroupOffice.Common;

namespace GroupOffice.Chat.TransObject
{
    [System.Serializable, DataContract]
    public class CreateRoomTO : BaseTransObject
    {
        [DataMember]
        public CreateRoomData data { get; set; }
    }

    [System.Serializable, DataContract]
    public class CreateRoomData
    {
        [DataMember]
        public string roomSeq { get; set; }
    }
}
