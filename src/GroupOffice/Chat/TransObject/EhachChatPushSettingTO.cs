/*
 * Empty serializable transfer type that adds no members to BaseTransObject.
 */
using GroupOffice.Common;
using System;
using System.Runtime.Serialization;

namespace GroupOffice.Chat.TransObject
{
    [DataContract]
    [Serializable]
    class EhachChatPushSettingTO : BaseTransObject
    {
    }
}
