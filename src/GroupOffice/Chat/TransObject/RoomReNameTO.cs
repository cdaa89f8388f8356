/*
 * Room rename response type that adds nothing to BaseTransObject's fields.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using GroupOffice.Common;

namespace GroupOffice.Chat.TransObject
{
    [DataContract]
    [Serializable]
    class RoomReNameTo : BaseTransObject
    {

    }
}
