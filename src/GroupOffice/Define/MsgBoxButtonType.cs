/*
 * Button sets a message box can show: OK, yes/no, or retry/delete.
 */
namespace GroupOffice.Define
{
    public enum MsgBoxButtonType
    {
        OK, YESNO, RETRYDEL
    }
}
