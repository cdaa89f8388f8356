/*
 * Handles a chat window's outgoing texts, outgoing files and file downloads as three separate
 * queues, each sent through its own ChatWorker one item at a time. Every queue follows the same
 * pattern. Enqueueing adds the bubble and calls a Next method, which returns while an item is
 * current; otherwise it takes the head, marks it current and starts the worker. The completion
 * callback records the result, clears the current item and calls Next again. Sending first passes
 * through EnsureRoom, which creates a room that has no ChatSeq yet and resumes both send queues
 * when creation succeeds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GroupOffice.AttchFile.Model;
using GroupOffice.attchFile;
using GroupOffice.Chat.Model;
using GroupOffice.Chat.TransObject;
using GroupOffice.Chat.Worker;
using GroupOffice.Common;
using GroupOffice.Config;
using GroupOffice.Define;
using GroupOffice.Util;

namespace GroupOffice.Chat
{
    /// <summary>
    /// 채팅창의 보내기와 받기: 글 (이모티콘) 대기열, 파일 대기열, 파일 받기 대기열을 각각 하나씩 ChatWorker 로 처리한다.
    /// 말풍선은 ChatHistoryController 가 만들고 여기서 상태 (SendState, uploadFile.uploadStatus) 를 바꾼다.
    /// 아직 만들지 않은 대화방이면 먼저 만든다
    /// </summary>
    public class SendMessageMgt
    {
        private readonly ChatWindow parent;

        /// <summary>
        /// Texts waiting to be sent, head first. currentText is the one in flight, set before
        /// textWorker starts and cleared in its callback.
        /// </summary>
        private readonly List<RightTextSpeech> textQueue = new List<RightTextSpeech>();
        private RightTextSpeech currentText;
        private ChatWorker textWorker;

        private readonly List<RightFileSpeech> fileQueue = new List<RightFileSpeech>();
        private RightFileSpeech currentFile;
        private ChatWorker fileWorker;

        /// <summary>
        /// 받을 파일 말풍선 (LeftFileSpeech: 받은 파일, RightFileSpeech: 올린 파일) 과 저장할 경로
        /// </summary>
        private readonly List<object> downQueue = new List<object>();
        /// <summary>
        /// Save path chosen for each queued download. A null value means DownloadNext picks a path
        /// in the download folder when the item starts.
        /// </summary>
        private readonly Dictionary<object, string> downPaths = new Dictionary<object, string>();
        private object currentDown;
        private ChatWorker downWorker;

        /// <summary>
        /// Set while a room creation request is out, so further send attempts wait instead of
        /// creating the room twice.
        /// </summary>
        private bool isCreatingRoom;

        public SendMessageMgt(ChatWindow window)
        {
            this.parent = window;
        }

        #region 첨부 크기

        /// <summary>
        /// 여러 파일: 1 = 모두 보낼 수 있다, -1 = 모두 크다, 0 = 일부가 크다 (message 에 큰 파일들)
        /// </summary>
        public static int ValidAttachFileSize(string[] filePaths, ref string message)
        {
            // Every path is checked so that message collects all oversized files, not only the
            // first. Example: 3 files with 1 too large gives validCount 2, which is neither 3 nor
            // 0, so the result is 0. An empty array gives 0 == 0, so the result is 1.
            int validCount = 0;
            foreach (string filePath in filePaths)
            {
                if (ValidAttachFileSize(filePath, ref message))
                    validCount++;
            }
            if (validCount == filePaths.Length)
                return 1;
            return validCount == 0 ? -1 : 0;
        }

        public static bool ValidAttachFileSize(string filePath)
        {
            // The collected text is discarded; only the yes/no answer is returned.
            string message = string.Empty;
            return ValidAttachFileSize(filePath, ref message);
        }

        /// <summary>
        /// 채팅 정책 (ChatPolicy) 의 첨부 크기 제한 (MaxAttachSize MB) 안이면 true, 넘으면 message 에 "이름 (크기)" 줄을 더한다
        /// </summary>
        public static bool ValidAttachFileSize(string filePath, ref string message)
        {
            ChatPolicy policy = ApplicationCommonData.data.functionPolicy.chatPolicy;
            // FileInfo.Length throws if the file does not exist.
            long size = new FileInfo(filePath).Length;
            // With no policy or with the limit switched off, any size passes. The limit is in MB:
            // MaxAttachSize 10 gives 10485760 bytes, and a file of exactly that size still passes.
            // The long cast makes the multiplication use long arithmetic.
            if (policy == null || !policy.AttachSizeLimit || size <= (long)policy.MaxAttachSize * 1024 * 1024)
                return true;

            // One line is appended per rejected file, each ending in a newline.
            message += Path.GetFileName(filePath) + " (" + StringUtil.byteToStr(size) + ")\n";
            return false;
        }

        #endregion

        #region 글, 이모티콘

        public void SendMessageEnQueue(string message, string chatUserSeq)
        {
            // The bubble gets a new cid and is added to the history before it is queued, so it
            // shows at once and a retry can find it by that cid.
            textQueue.Add(parent.chatHistoryController.AddSendMessage(NewCid(), message, chatUserSeq));
            SendNextText();
        }

        public void RetrySendMessageEnQueue(string cid, string message, string chatUserSeq)
        {
            // If the failed bubble is no longer in the history, the text is sent again as a new
            // message with a new cid.
            RightTextSpeech speech = parent.chatHistoryController.FindSendMessage(cid);
            if (speech == null)
            {
                SendMessageEnQueue(message, chatUserSeq);
                return;
            }
            // The existing bubble keeps its cid, is reset to Sending and goes to the end of the
            // queue.
            SetSendState(speech, SendMessageStatus.Sending);
            textQueue.Add(speech);
            SendNextText();
        }

        private void SendNextText()
        {
            // Only one text is in flight at a time. While the room is being created, EnsureRoom
            // returns false and the queue waits until its callback calls SendNextText.
            if (currentText != null || textQueue.Count == 0 || !EnsureRoom())
                return;

            RightTextSpeech speech = textQueue[0];
            textQueue.RemoveAt(0);
            currentText = speech;

            textWorker = new ChatWorker();
            textWorker.CommandComplete += delegate (CommandResultTO result)
            {
                SetSendResult(speech, result);
                // currentText is cleared before SendNextText is called, so the next queued text
                // can start; this chains the queue until it is empty.
                currentText = null;
                textWorker = null;
                SendNextText();
            };
            // Chat type and seq are read when the send starts, so texts queued before the room
            // existed use the values set after creation.
            textWorker.SendMessageCommand(parent.mDataCtx.mChatType, parent.mDataCtx.ChatSeq, speech.chatUserSeq, speech.message, speech.cid);
        }

        /// <summary>
        /// 보낸 결과: 채팅 포트로 먼저 돌아와 보냄이 된 말풍선은 실패로 바꾸지 않는다
        /// </summary>
        private void SetSendResult(RightTextSpeech speech, CommandResultTO result)
        {
            SendMessageTO to = result.obj as SendMessageTO;
            if (GOExCode.SUCCESS.Equals(result.code) && to != null && to.data != null)
            {
                // An id already on the bubble is kept; only an empty one is filled from the
                // response.
                if (StringUtil.isEmpty(speech.messageId))
                    speech.messageId = to.data.messageId;
                SetSendState(speech, SendMessageStatus.Success);
            }
            else if (speech.SendState != SendMessageStatus.Success)
            {
                // Failure is applied only to a bubble not already marked Success, so a late error
                // does not overwrite a success.
                Logger.writeError("SendMessageMgt/SetSendResult cid=" + speech.cid + ", code=" + result.code + ", message=" + result.message);
                SetSendState(speech, SendMessageStatus.Fail);
            }
        }

        private static void SetSendState(RightTextSpeech speech, SendMessageStatus state)
        {
            speech.SendState = state;
            // SendState is a plain auto-property that raises nothing itself, so InvalidateProperty
            // is called after it is set.
            speech.InvalidateProperty("SendState");
        }

        #endregion

        #region 파일 보내기

        public void SendFileEnQueue(string filePath, string chatUserSeq)
        {
            fileQueue.Add(parent.chatHistoryController.AddSendFile(NewCid(), filePath, chatUserSeq));
            SendNextFile();
        }

        public void RetrySendFileEnQueue(string cid, string filePath, string chatUserSeq)
        {
            // The as cast gives null for a non-file bubble with this cid, which is then handled
            // like a missing bubble and sent as a new file.
            RightFileSpeech speech = parent.chatHistoryController.FindSendMessage(cid) as RightFileSpeech;
            if (speech == null)
            {
                SendFileEnQueue(filePath, chatUserSeq);
                return;
            }
            SetSendState(speech, SendMessageStatus.Sending);
            SetFileStatus(speech, speech.uploadFile, FileDownUploadStatus.UploadFileUploading);
            fileQueue.Add(speech);
            SendNextFile();
        }

        public void SendFileCancel(string cid)
        {
            // The file currently uploading is cancelled through its worker, and its completion
            // callback maps ERR_C_WORK_CANCEL to UploadCancel. A queued file is instead removed
            // and marked here.
            if (currentFile != null && currentFile.cid == cid)
            {
                fileWorker.CancelCommand();
                return;
            }
            // A cid that is neither current nor queued leaves everything unchanged.
            RightFileSpeech speech = fileQueue.Find(s => s.cid == cid);
            if (speech != null)
            {
                fileQueue.Remove(speech);
                SetSendState(speech, SendMessageStatus.Fail);
                SetFileStatus(speech, speech.uploadFile, FileDownUploadStatus.UploadCancel);
            }
        }

        private void SendNextFile()
        {
            if (currentFile != null || fileQueue.Count == 0 || !EnsureRoom())
                return;

            RightFileSpeech speech = fileQueue[0];
            fileQueue.RemoveAt(0);
            currentFile = speech;

            fileWorker = new ChatWorker();
            fileWorker.CommandComplete += delegate (CommandResultTO result)
            {
                SetSendResult(speech, result);
                // SetSendResult sets SendState first, and the file status follows it. Success
                // gives UploadComplete, the cancel code gives UploadCancel, and any other result
                // gives UploadFail. A bubble already marked Success stays UploadComplete even if
                // the request then errors.
                if (speech.SendState == SendMessageStatus.Success)
                    SetFileStatus(speech, speech.uploadFile, FileDownUploadStatus.UploadComplete);
                else
                    SetFileStatus(speech, speech.uploadFile, GOExCode.ERR_C_WORK_CANCEL.Equals(result.code) ? FileDownUploadStatus.UploadCancel : FileDownUploadStatus.UploadFail);
                currentFile = null;
                fileWorker = null;
                SendNextFile();
            };
            fileWorker.SendFileCommand(parent.mDataCtx.mChatType, parent.mDataCtx.ChatSeq, speech.chatUserSeq, speech.uploadFile.attFilePath, speech.cid);
        }

        #endregion

        #region 파일 받기

        /// <summary>
        /// 다운로드 폴더에 받는다 (같은 이름이 있으면 "이름 (n).확장자")
        /// </summary>
        public void DownloadFileEnQueue(string attId, string messageId, string attName, FileDownType downType)
        {
            // The bubble found by messageId supplies the file. The null path makes DownloadNext
            // pick a path in the download folder.
            EnQueueDownload(messageId, null);
        }

        public void DownloadAsFileEnQueue(string attId, string messageId, string saveFilePath, FileDownType downType)
        {
            // The given path is used as it is.
            EnQueueDownload(messageId, saveFilePath);
        }

        public void DownFileCancel(string messageId)
        {
            object speech = parent.chatHistoryController.FindFileSpeech(messageId);
            if (speech == null)
                return;
            // An in-flight download is cancelled through its worker, whose callback deletes the
            // partial file and marks the bubble. A queued one is dropped together with its path
            // and set back to a cancelled state.
            if (speech == currentDown)
            {
                downWorker.CancelCommand();
            }
            else if (downQueue.Remove(speech))
            {
                downPaths.Remove(speech);
                SetDownCancel(speech);
            }
        }

        private void EnQueueDownload(string messageId, string saveFilePath)
        {
            object speech = parent.chatHistoryController.FindFileSpeech(messageId);
            if (speech == null)
            {
                Logger.writeWarn("SendMessageMgt/EnQueueDownload no file message, messageId=" + messageId);
                return;
            }
            // A file already downloading or queued is ignored, so repeated clicks do not fetch it
            // twice.
            if (speech == currentDown || downQueue.Contains(speech))
                return;

            downQueue.Add(speech);
            downPaths[speech] = saveFilePath;
            // The downloading status is shown as soon as the item is queued, not only when it
            // starts.
            SetDownStatus(speech, FileDownUploadStatus.Downloading, FileDownUploadStatus.UploadFileDowning);
            DownloadNext();
        }

        private void DownloadNext()
        {
            if (currentDown != null || downQueue.Count == 0)
                return;

            object speech = downQueue[0];
            downQueue.RemoveAt(0);
            currentDown = speech;
            // FileOf treats anything that is not a LeftFileSpeech as a RightFileSpeech.
            AttachFileFileEntity file = FileOf(speech);
            string filePath;
            try
            {
                // ?? falls back to a generated path in the download folder. An exception while
                // choosing the path turns into a failed item in the catch below.
                filePath = downPaths[speech] ?? AttachDownloadQueue.GetDownloadFilePath(file.attName);
            }
            catch (Exception)
            {
                // 받을 곳을 정하지 못한 파일은 실패로 두고 다음 파일로
                downPaths.Remove(speech);
                SetDownStatus(speech, FileDownUploadStatus.DownloadFail, FileDownUploadStatus.UploadFileDownFail);
                // currentDown is cleared before the recursive call so the next item can start.
                currentDown = null;
                DownloadNext();
                return;
            }
            // Once the path is captured in filePath, which the callback closes over, the entry is
            // no longer needed.
            downPaths.Remove(speech);

            downWorker = new ChatWorker();
            downWorker.CommandComplete += delegate (CommandResultTO result)
            {
                if (GOExCode.SUCCESS.Equals(result.code))
                {
                    // attFilePath is set only on success, so an empty path still means the file
                    // has not been received.
                    file.attFilePath = filePath;
                    SetDownStatus(speech, FileDownUploadStatus.DownloadComplete, FileDownUploadStatus.UploadFileDownComplete);
                }
                else
                {
                    Logger.writeError("SendMessageMgt/DownloadNext attId=" + file.attId + ", code=" + result.code + ", message=" + result.message);
                    // Whatever is at the target path is deleted on any failure, including a
                    // cancel.
                    if (File.Exists(filePath))
                        File.Delete(filePath);
                    if (GOExCode.ERR_C_WORK_CANCEL.Equals(result.code))
                        SetDownCancel(speech);
                    else
                        SetDownStatus(speech, FileDownUploadStatus.DownloadFail, FileDownUploadStatus.UploadFileDownFail);
                }
                currentDown = null;
                downWorker = null;
                DownloadNext();
            };
            downWorker.DownloadFileCommand(file.attId, file.attName, filePath);
        }

        /// <summary>
        /// 받은 파일 (LeftFileSpeech) 은 received, 올린 파일은 uploaded 상태로
        /// </summary>
        private static void SetDownStatus(object speech, FileDownUploadStatus received, FileDownUploadStatus uploaded)
        {
            // Left bubbles get the download statuses; right bubbles, which are your own uploads,
            // get the matching UploadFile statuses.
            SetFileStatus((DataContextBase)speech, FileOf(speech), speech is LeftFileSpeech ? received : uploaded);
        }

        private static void SetDownCancel(object speech)
        {
            // A cancelled received file goes back to DownloadReady so it can be fetched again.
            SetDownStatus(speech, FileDownUploadStatus.DownloadReady, FileDownUploadStatus.UploadFileDownCancel);
        }

        private static AttachFileFileEntity FileOf(object speech)
        {
            // An object that is neither bubble type would throw InvalidCastException here.
            return speech is LeftFileSpeech ? ((LeftFileSpeech)speech).uploadFile : ((RightFileSpeech)speech).uploadFile;
        }

        private static void SetFileStatus(DataContextBase speech, AttachFileFileEntity file, FileDownUploadStatus status)
        {
            file.uploadStatus = status;
            // The status lives on the file entity, so the bubble's uploadFile property is
            // invalidated instead.
            speech.InvalidateProperty("uploadFile");
        }

        #endregion

        /// <summary>
        /// 아직 만들지 않은 대화방 (멤버만 고른 창) 이면 만든다: 만들고 나면 대기열을 다시 보낸다
        /// </summary>
        /// <returns>보낼 수 있으면 true</returns>
        private bool EnsureRoom()
        {
            // Only a room with no ChatSeq needs creating; one-to-one chats and existing rooms send
            // at once.
            if (parent.mDataCtx.mChatType != ChatType.room || StringUtil.isNotEmpty(parent.mDataCtx.ChatSeq))
                return true;
            // A second caller during creation just returns false; the queues are resumed from the
            // callback.
            if (isCreatingRoom)
                return false;

            isCreatingRoom = true;
            ChatWorker worker = new ChatWorker();
            worker.CommandComplete += delegate (CommandResultTO result)
            {
                isCreatingRoom = false;
                CreateRoomTO to = result.obj as CreateRoomTO;
                if (GOExCode.SUCCESS.Equals(result.code) && to != null && to.data != null)
                {
                    // After the window is updated with the new roomSeq, SendNextText and
                    // SendNextFile run EnsureRoom again, and it passes once ChatSeq is set.
                    parent.UpdateCreateRoomChatWindow(to.data.roomSeq);
                    parent.ChatMemberManager.InitializeChatMemberList();
                    SendNextText();
                    SendNextFile();
                    return;
                }

                // On failure every queued text and file is marked failed and the queues are
                // emptied. No send is current at this point, because EnsureRoom stopped both
                // queues before anything started.
                GOMsgBox.Show(result, parent);
                foreach (RightTextSpeech speech in textQueue)
                    SetSendState(speech, SendMessageStatus.Fail);
                foreach (RightFileSpeech speech in fileQueue)
                {
                    SetSendState(speech, SendMessageStatus.Fail);
                    SetFileStatus(speech, speech.uploadFile, FileDownUploadStatus.UploadFail);
                }
                textQueue.Clear();
                fileQueue.Clear();
            };
            // Members come from the pre-chosen member list. Returning false tells the caller to
            // keep its queue until the callback runs.
            worker.CreateRoomCommand(parent.ChatMemberManager.mPreChatMembers.items);
            return false;
        }

        private static string NewCid()
        {
            // A GUID written as 32 hex digits without dashes, new for each bubble.
            return Guid.NewGuid().ToString("N");
        }

        /// <summary>
        /// 보내거나 받는 중인 것이 있다
        /// </summary>
        public bool isWorkingProcess()
        {
            // True while anything is in flight or queued in any of the three queues.
            return currentText != null || textQueue.Count > 0 || currentFile != null || fileQueue.Count > 0 || currentDown != null || downQueue.Count > 0;
        }

        /// <summary>
        /// 기다리는 것은 실패/취소로 두고, 진행 중인 것은 멈춘다
        /// </summary>
        public void CancelAllWorkinProcess()
        {
            // Waiting items are marked here. In-flight ones are only cancelled through their
            // workers; their callbacks set the final state and then call Next on queues that are
            // already empty.
            foreach (RightTextSpeech speech in textQueue)
                SetSendState(speech, SendMessageStatus.Fail);
            textQueue.Clear();
            foreach (RightFileSpeech speech in fileQueue)
            {
                SetSendState(speech, SendMessageStatus.Fail);
                SetFileStatus(speech, speech.uploadFile, FileDownUploadStatus.UploadCancel);
            }
            fileQueue.Clear();
            foreach (object speech in downQueue)
                SetDownCancel(speech);
            downQueue.Clear();
            downPaths.Clear();

            if (textWorker != null) textWorker.CancelCommand();
            if (fileWorker != null) fileWorker.CancelCommand();
            if (downWorker != null) downWorker.CancelCommand();
        }
    }
}
