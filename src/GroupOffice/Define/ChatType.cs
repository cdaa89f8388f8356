/*
 * Kinds of chat, each with a Description string equal to its name, as read by
 * DefineString.GetDescription.
 */
using System.ComponentModel;

namespace GroupOffice.Define
{
    public enum ChatType
    {
        [Description("single")]
        single,
        [Description("room")]
        room,
        [Description("pubsub")]
        pubsub
    }
}
