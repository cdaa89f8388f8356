/*
 * Fills a window's image list one page at a time. It binds the window to a CompositeCollection,
 * appends each page from AttachListPager, and keeps the shared "more" item at index 0 while more
 * pages remain. It passes selected images to AttachDownloadQueue and highlights each image while
 * it downloads.
 */
using System.Collections.Generic;
using System.Windows.Data;

using GroupOffice.AttchFile.Model;
using GroupOffice.Chat.Worker;
using GroupOffice.Common;
using GroupOffice.Config;
using GroupOffice.Define;

namespace GroupOffice.attchFile
{
    /// <summary>
    /// 이미지 함께 보기 목록: 최근 이미지부터 한 페이지씩, 맨 앞에 "더 보기" 항목 (AttachImageWindow 가 선택 순번에서 뺀다). 선택한 이미지를 다운로드 폴더에 받는다.
    /// 페이지 읽기는 AttachListPager, 받기는 AttachDownloadQueue
    /// </summary>
    public class AttachImageMgt
    {
        private const int PAGE_SIZE = 30;
        /// <summary>
        /// ThumbnailConvert 가 기본 이미지로 그린다
        /// </summary>
        private const string MORE_THUMBNAIL = "res:groupchat_thumb";

        /// <summary>
        /// Set as the window's DataContext, so items added or removed here appear in the bound list
        /// right away.
        /// </summary>
        public CompositeCollection _attachtImageListData = new CompositeCollection();

        private readonly AttachImageWindow window;
        private readonly AttachListPager pager = new AttachListPager(ChatWorker.FILETYPE_IMAGE, PAGE_SIZE);
        private readonly AttachDownloadQueue downloadQueue = new AttachDownloadQueue();
        /// <summary>
        /// A single instance, so removing it before each page finds it by reference and only one
        /// copy is ever shown.
        /// </summary>
        private readonly AttachMoreItem moreItem = new AttachMoreItem() { uploadFile = new AttachFileFileEntity() { photoSmallFullPath = MORE_THUMBNAIL } };

        public AttachImageMgt(AttachImageWindow window, string chatUserSeq)
        {
            this.window = window;
            window.DataContext = _attachtImageListData;
            // Page results come only through this handler, for both the first page and later
            // pages.
            pager.PageLoaded += Pager_PageLoaded;
            // 받는 중인 이미지는 강조
            downloadQueue.DownloadStatusChanged += item => item.FocusState = item.uploadFile.uploadStatus == FileDownUploadStatus.Downloading ? true : (bool?)null;
        }

        public void InitializeAttachImageList(string chatUserSeq, ChatType chatType)
        {
            // Clearing also removes the "more" item. FirstPage resets the pager to page 0 before
            // loading.
            _attachtImageListData.Clear();
            pager.FirstPage(chatType, window.mDataCtx.ChatSeq, chatUserSeq);
        }

        public void MoreAttachImageList(string chatUserSeq, ChatType chatType)
        {
            // The pager ignores this call while a page is loading or after the last page has been
            // read.
            pager.NextPage(chatType, window.mDataCtx.ChatSeq, chatUserSeq);
        }

        public void DownloadFileEnQueue(List<AttachFileSpeech> items)
        {
            downloadQueue.EnQueue(items);
        }

        private void Pager_PageLoaded(CommandResultTO result, List<AttachFileSpeech> items)
        {
            // On failure the list is left unchanged and the result is shown as a message box owned
            // by the window.
            if (!GOExCode.SUCCESS.Equals(result.code))
            {
                GOMsgBox.Show(result, window);
                return;
            }

            // The item is taken out first and put back only if more pages remain. For example, a
            // full page of 30 that is not the last ends with the item at index 0; the last page
            // leaves no item.
            _attachtImageListData.Remove(moreItem);
            foreach (AttachFileSpeech item in items)
            {
                _attachtImageListData.Add(item);
            }
            if (!pager.IsLastPage)
            {
                _attachtImageListData.Insert(0, moreItem);
            }
            // Called after every successful page, so the title reflects the new count.
            window.setSelectedTitleText();
        }
    }
}
