/*
 * States of a chat attachment transfer: a download sequence, an upload sequence, and a sequence
 * for downloading a file the user uploaded.
 */
namespace GroupOffice.Define
{
    /// <summary>
    /// 채팅 첨부파일 업로드/다운로드 상태
    /// </summary>
    public enum FileDownUploadStatus
    {
        DownloadReady, Downloading, DownloadComplete, DownloadFail,
        UploadReady, UploadFileUploading, UploadComplete, UploadCancel, UploadFail,
        UploadFileDowning, UploadFileDownComplete, UploadFileDownCancel, UploadFileDownFail
    }
}
