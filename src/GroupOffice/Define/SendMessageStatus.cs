/*
 * States of sending a message: in progress, succeeded or failed.
 */
namespace GroupOffice.Define
{
    public enum SendMessageStatus
    {
        Sending, Success, Fail
    }
}
