/*
 * Reads a conversation's attachments from the server one page at a time through a new ChatWorker
 * for each request. It tracks the next page index, whether the last page was reached, and whether
 * a request is in flight, so only one request runs at a time. Each reply becomes a list of
 * AttachFileSpeech passed to PageLoaded, together with the raw result so callers can report
 * failures.
 */
using System.Collections.Generic;

using GroupOffice.AttchFile.Model;
using GroupOffice.Chat.TransObject;
using GroupOffice.Chat.Worker;
using GroupOffice.Common;
using GroupOffice.Common.Server;
using GroupOffice.Define;
using GroupOffice.Util;

namespace GroupOffice.attchFile
{
    /// <summary>
    /// 대화의 첨부 목록 (이미지/파일) 을 최근 것부터 한 페이지씩 읽는다 (ChatWorker.GetAttachListCommand).
    /// WPF 없이: AttachImageMgt, AttachFileWindow 가 화면 목록에 옮긴다
    /// </summary>
    public class AttachListPager
    {
        public delegate void DelegatePageLoaded(CommandResultTO result, List<AttachFileSpeech> items);

        /// <summary>
        /// 한 페이지를 읽으면 (실패면 items 는 비어 있다)
        /// </summary>
        public event DelegatePageLoaded PageLoaded;

        private readonly string fileType;
        private readonly int pageSize;
        /// <summary>
        /// Zero-based page index sent with the request. It advances only on success, so a failed
        /// page is requested again on the next call.
        /// </summary>
        private int nextPage;
        private bool isLastPage;
        /// <summary>
        /// Cleared in the callback before PageLoaded is raised, so a handler can call NextPage
        /// again.
        /// </summary>
        private bool isLoading;

        /// <param name="fileType">ChatWorker.FILETYPE_IMAGE / FILETYPE_FILE</param>
        public AttachListPager(string fileType, int pageSize)
        {
            this.fileType = fileType;
            this.pageSize = pageSize;
        }

        /// <summary>
        /// 더 읽을 페이지가 없다
        /// </summary>
        public bool IsLastPage
        {
            get { return isLastPage; }
        }

        /// <summary>
        /// 첫 페이지부터 다시
        /// </summary>
        public void FirstPage(ChatType chatType, string chatSeq, string chatUserSeq)
        {
            // While a request is still in flight, the counters are reset but NextPage returns
            // without sending a new request.
            nextPage = 0;
            isLastPage = false;
            NextPage(chatType, chatSeq, chatUserSeq);
        }

        /// <summary>
        /// 다음 페이지 (읽는 중이거나 마지막 페이지까지 읽었으면 무시)
        /// </summary>
        public void NextPage(ChatType chatType, string chatSeq, string chatUserSeq)
        {
            if (isLoading || isLastPage)
                return;

            isLoading = true;
            // A fresh worker for each request. Its completion handler is attached before the
            // command is sent.
            ChatWorker worker = new ChatWorker();
            worker.CommandComplete += delegate (CommandResultTO result)
            {
                isLoading = false;
                List<AttachFileSpeech> items = new List<AttachFileSpeech>();
                ChatHistoryTO to = result.obj as ChatHistoryTO;
                if (GOExCode.SUCCESS.Equals(result.code) && to != null)
                {
                    nextPage++;
                    // A reply without page information counts as the last page, so no further
                    // requests are made.
                    isLastPage = to.page == null || PageData.LASTPAGE_TRUE.Equals(to.page.lastPage);
                    // Null data is read as an empty list. Messages without an attachment are
                    // skipped, so a page can yield fewer than pageSize items, or none, without
                    // being the last.
                    foreach (ChatMessageTO message in to.data ?? new List<ChatMessageTO>())
                    {
                        if (message.attach != null)
                            items.Add(ToAttachFileSpeech(message, chatType, chatSeq, chatUserSeq));
                    }
                }
                else
                {
                    // On failure, items stays empty and nextPage and isLastPage keep their values.
                    Logger.writeError("AttachListPager/NextPage fileType=" + fileType + ", code=" + result.code + ", message=" + result.message);
                }

                if (PageLoaded != null)
                    PageLoaded(result, items);
            };
            worker.GetAttachListCommand(chatType, chatSeq, chatUserSeq, fileType, nextPage, pageSize);
        }

        private static AttachFileSpeech ToAttachFileSpeech(ChatMessageTO message, ChatType chatType, string chatSeq, string chatUserSeq)
        {
            ChatMessageAttach attach = message.attach;
            // The thumbnail address is the default server URL plus the server's relative path; an
            // empty path gives null. Every entry starts as DownloadReady.
            return new AttachFileSpeech
            {
                chatType = chatType,
                chatSeq = chatSeq,
                chatUserSeq = chatUserSeq,
                photoDate = message.regDate,
                uploadFile = new AttachFileFileEntity
                {
                    attId = attach.attId,
                    attName = attach.attName,
                    attSize = attach.attSize,
                    photoSmallFullPath = StringUtil.isEmpty(attach.thumbnailPath) ? null : UrlManager.getDefaultServerURL() + attach.thumbnailPath,
                    uploadStatus = FileDownUploadStatus.DownloadReady
                }
            };
        }
    }
}
