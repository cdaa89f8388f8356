/*
 * Response of a history removal, with no fields beyond those of the base transfer object.
 */
using System.Runtime.Serialization;
using GroupOffice.Common;

namespace GroupOffice.Chat.TransObject
{
    [System.Serializable, DataContract]
    public class RemoveChatHistoryTO : BaseTransObject
    {
    }
}
