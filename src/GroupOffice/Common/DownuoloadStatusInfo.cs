/*
 * Mutable progress record holding a status value, total and current sizes as ints, and a message
 * key.
 */
namespace GroupOffice.Common
{
    public class DownUploadStatusInfo
    {
        public DownUploadStatus status;

        public int totalSize { get; set; }

        public int currentSize { get; set; }

        public string messageKey { get; set; }
    }
}
