using System.Collections.Generic;
using System.IO;

using GroupOffice.AttchFile.Model;
using GroupOffice.Chat.Worker;
using GroupOffice.Common;
using GroupOffice.Define;
using GroupOffice.Util;

namespace GroupOffice.attchFile
{
    /// <summary>
    /// 첨부 받기: 넣은 순서대로 하나씩 설정의 다운로드 폴더에 받는다 (ChatWorker.DownloadFileCommand).
    /// 같은 이름의 파일이 있으면 "이름 (n).확장자". WPF 없이: 완료는 받기를 시작한 쓰레드 (화면) 로 온다
    /// </summary>
    public class AttachDownloadQueue
    {
        public delegate void DelegateDownloadStatus(AttachFileSpeech item);

        /// <summary>
        /// 항목의 uploadFile.uploadStatus 가 바뀌면 (Downloading, DownloadComplete, DownloadFail, 취소는 DownloadReady)
        /// </summary>
        public event DelegateDownloadStatus DownloadStatusChanged;

        /// <summary>
        /// Items waiting to download. The item being downloaded is never in this list; it is held
        /// in current.
        /// </summary>
        private readonly List<AttachFileSpeech> waitItems = new List<AttachFileSpeech>();
        /// <summary>
        /// Null when idle. Only one item is downloaded at a time.
        /// </summary>
        private AttachFileSpeech current;
        private ChatWorker currentWorker;

        /// <summary>
        /// 받기 대기열에 넣는다. 이미 대기열에 있거나, 받은 파일이 그대로 있는 항목은 넣지 않는다
        /// </summary>
        public void EnQueue(List<AttachFileSpeech> items)
        {
            foreach (AttachFileSpeech item in items)
            {
                AttachFileFileEntity file = item.uploadFile;
                // Skips duplicates, whether the item is waiting or being downloaded now.
                if (item == current || waitItems.Contains(item))
                    continue;
                // Skips an item only if it was downloaded and the file on disk still has the
                // expected size. Otherwise the item is downloaded again.
                if (file.uploadStatus == FileDownUploadStatus.DownloadComplete && FileUtil.isValidationFileSize(file.attFilePath, file.attSize))
                    continue;

                waitItems.Add(item);
                // Waiting items already show as Downloading.
                SetStatus(item, FileDownUploadStatus.Downloading);
            }

            // Starts only when idle. Otherwise the completion handler of the current download
            // moves on to the next item.
            if (current == null)
                DownloadNext();
        }

        /// <summary>
        /// 기다리는 항목은 빼고, 받는 중이면 멈춘다
        /// </summary>
        public void Cancel(AttachFileSpeech item)
        {
            if (waitItems.Remove(item))
            {
                SetStatus(item, FileDownUploadStatus.DownloadReady);
            }
            else if (item == current)
            {
                // The result arrives through CommandComplete as ERR_C_WORK_CANCEL, which sets
                // DownloadReady, and the next item starts. An item that is neither waiting nor
                // current is ignored.
                currentWorker.CancelCommand();
            }
        }

        private void DownloadNext()
        {
            if (waitItems.Count == 0)
            {
                current = null;
                currentWorker = null;
                return;
            }

            current = waitItems[0];
            // Removed before starting, so Cancel on this item goes to the worker.
            waitItems.RemoveAt(0);
            AttachFileSpeech item = current;
            string filePath;
            try
            {
                filePath = GetDownloadFilePath(item.uploadFile.attName);
            }
            catch (System.Exception)
            {
                // 받을 곳을 정하지 못한 항목 (파일 이름에 쓸 수 없는 글자, 만들 수 없는 폴더) 은 실패로 두고 다음 항목으로
                SetStatus(item, FileDownUploadStatus.DownloadFail);
                // Recurses once per item that fails here. The rest of the queue still runs.
                DownloadNext();
                return;
            }

            // Each item gets a new worker and its own CommandComplete handler.
            currentWorker = new ChatWorker();
            currentWorker.CommandComplete += delegate (CommandResultTO result)
            {
                if (GOExCode.SUCCESS.Equals(result.code))
                {
                    // attFilePath is set only on success.
                    item.uploadFile.attFilePath = filePath;
                    SetStatus(item, FileDownUploadStatus.DownloadComplete);
                }
                else
                {
                    Logger.writeError("AttachDownloadQueue/DownloadNext attId=" + item.uploadFile.attId + ", code=" + result.code + ", message=" + result.message);
                    // Removes the partial file after a failure or a cancel.
                    if (File.Exists(filePath))
                        File.Delete(filePath);
                    SetStatus(item, GOExCode.ERR_C_WORK_CANCEL.Equals(result.code) ? FileDownUploadStatus.DownloadReady : FileDownUploadStatus.DownloadFail);
                }
                DownloadNext();
            };
            currentWorker.DownloadFileCommand(item.uploadFile.attId, item.uploadFile.attName, filePath);
        }

        /// <summary>
        /// 다운로드 폴더의 attName (폴더를 뺀 파일 이름), 있으면 "이름 (n).확장자"
        /// </summary>
        internal static string GetDownloadFilePath(string attName)
        {
            // Drops any folder parts from attName, so "a/b.txt" is saved as "b.txt" in the
            // download folder.
            attName = Path.GetFileName(attName);
            string folder = ApplicationConfigData.GetConfig().GetDownloadPath();
            Directory.CreateDirectory(folder);
            string filePath = Path.Combine(folder, attName);
            // If "b.txt" exists, tries "b (1).txt", then "b (2).txt", and so on. The chosen file
            // is not created here.
            for (int i = 1; File.Exists(filePath); i++)
            {
                filePath = Path.Combine(folder, Path.GetFileNameWithoutExtension(attName) + " (" + i + ")" + Path.GetExtension(attName));
            }
            return filePath;
        }

        /// <summary>
        /// 상태를 바꾸고 uploadFile 바인딩을 다시 읽게 한다
        /// </summary>
        private void SetStatus(AttachFileSpeech item, FileDownUploadStatus status)
        {
            item.uploadFile.uploadStatus = status;
            // Makes the uploadFile bindings read again, because the status changed on the same
            // object.
            item.InvalidateProperty("uploadFile");
            if (DownloadStatusChanged != null)
                DownloadStatusChanged(item);
        }
    }
}
