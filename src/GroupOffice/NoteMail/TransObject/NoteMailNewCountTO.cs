/*
 * Serializable data contract for the unread note count response. The count sits inside the nested
 * data object and is held as a string, not a number.
 */
using System.Runtime.Serialization;
using GroupOffice.Common;

namespace GroupOffice.NoteMail.TransObject
{
    /// <summary>
    /// 안 읽은 쪽지 수 (URL_NOTEMAIL_NEWCOUNT)
    /// </summary>
    [System.Serializable, DataContract]
    public class NoteMailNewCountTO : BaseTransObject
    {
        [DataMember]
        public NoteMailNewCountData data { get; set; }
    }

    [System.Serializable, DataContract]
    public class NoteMailNewCountData
    {
        [DataMember]
        public string count { get; set; }
    }
}
