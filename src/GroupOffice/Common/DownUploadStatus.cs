/*
 * Transfer stages valued 0, 1 and 2 in declaration order.
 */
namespace GroupOffice.Common
{
    public enum DownUploadStatus
    {
        Start, Doing, Finish
    }
}
