/*
 * Lists a chat's files page by page through AttachListPager, downloads them one at a time through
 * this window's own AttachDownloadQueue, and opens files or folders with the shell.
 * BaseWindow_Loaded asks for the first page. Pager_PageLoaded appends each page and keeps the
 * single more entry at the tail; that entry's button fetches the next page. The public handlers
 * cast the sender's Tag to AttachFileSpeech, so the item templates must set it.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

using GroupOffice.AttchFile.Model;
using GroupOffice.Chat.Model;
using GroupOffice.Chat.Worker;
using GroupOffice.Common;
using GroupOffice.Common.BaseWindow;
using GroupOffice.Config;
using GroupOffice.Define;
using GroupOffice.Util;

namespace GroupOffice.attchFile
{
    /// <summary>
    /// 파일 함께 보기: 대화의 파일을 최근 것부터 한 페이지씩 (끝에 "더 보기"), 받기, 취소, 폴더 열기, 파일 열기.
    /// 항목 화면은 AttachFile/Convert 의 converter 들이 만들고 아래 public 핸들러를 붙인다
    /// </summary>
    public partial class AttachFileWindow : BaseWindow
    {
        private const int PAGE_SIZE = 30;

        private readonly string chatRoomName;
        private readonly string chatSeq;
        private readonly string chatUserSeq;
        private readonly ChatType chatType;

        /// <summary>
        /// This is the window's DataContext: the loaded items, followed by moreItem while more
        /// pages remain.
        /// </summary>
        private readonly CompositeCollection attachFileListData = new CompositeCollection();
        private readonly AttachListPager pager = new AttachListPager(ChatWorker.FILETYPE_FILE, PAGE_SIZE);
        private readonly AttachDownloadQueue downloadQueue = new AttachDownloadQueue();
        /// <summary>
        /// One instance serves every page, so removing it before appending keeps exactly one more
        /// entry, at the end.
        /// </summary>
        private readonly AttachMoreItem moreItem = new AttachMoreItem();

        /// <summary>
        /// The Tag built from chatType, chatSeq and chatUserSeq is how
        /// AttachFileWindowManager.GetAttachFileWindow finds this window again.
        /// </summary>
        public AttachFileWindow(Window parent, ChatWindowDataContext dataCtx, string chatSeq, string chatRoomName, string chatUserSeq)
        {
            InitializeComponent();
            this.chatRoomName = chatRoomName;
            this.chatUserSeq = chatUserSeq;
            this.mParentWindow = parent;
            this.chatSeq = chatSeq;
            this.chatType = dataCtx.mChatType;
            // unique name
            Tag = AttachFileWindowManager.GetAttachFileWindowUniqueName(chatType, chatSeq, chatUserSeq);
            DataContext = attachFileListData;
            // This is subscribed before Loaded requests the first page, so no page result is
            // missed.
            pager.PageLoaded += Pager_PageLoaded;
        }

        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            initializeBaseWindow();
            SetParentWindowSidePosition();
            DisableMaximizeButton();
            pager.FirstPage(chatType, chatSeq, chatUserSeq);
        }

        protected override void SetOnTitleCenter(ContentPresenter presenter)
        {
            SetTitleText(chatRoomName, presenter, "#768ba2");
        }

        private void Pager_PageLoaded(CommandResultTO result, List<AttachFileSpeech> items)
        {
            // On failure the message is shown and the list, including any more entry, stays as it
            // was.
            if (!GOExCode.SUCCESS.Equals(result.code))
            {
                GOMsgBox.Show(result, this);
                return;
            }

            // This does nothing on the first page. Later it lifts the more entry so new items land
            // after the old ones.
            attachFileListData.Remove(moreItem);
            foreach (AttachFileSpeech item in items)
            {
                attachFileListData.Add(item);
            }
            if (!pager.IsLastPage)
            {
                attachFileListData.Add(moreItem);
            }
        }

        private void AttachMore_Button_Click(object sender, RoutedEventArgs e)
        {
            pager.NextPage(chatType, chatSeq, chatUserSeq);
        }

        #region converter 가 붙이는 핸들러

        public void AttachFileDownload_Click(object sender, RoutedEventArgs e)
        {
            // EnQueue skips an item that is already waiting or downloading, and one whose finished
            // file still has the expected size.
            downloadQueue.EnQueue(new List<AttachFileSpeech> { (AttachFileSpeech)((Button)sender).Tag });
        }

        public void FileDownCancel_Click(object sender, RoutedEventArgs e)
        {
            // The queue drops a waiting item or stops the current download; any other item is
            // ignored.
            downloadQueue.Cancel((AttachFileSpeech)((Button)sender).Tag);
        }

        public void FolderOpen_Click(object sender, RoutedEventArgs e)
        {
            AttachFileSpeech speech = (AttachFileSpeech)((Button)sender).Tag;
            // A null path becomes empty and yields an empty folder, so a file not yet downloaded
            // opens the download folder instead.
            string folderPath = StringUtil.getPathExtractFromFilePath(speech.uploadFile.attFilePath ?? string.Empty);
            if (StringUtil.isEmpty(folderPath))
            {
                folderPath = ApplicationConfigData.GetConfig().GetDownloadPath();
            }
            try
            {
                // Starting a folder path opens it in the shell. A missing folder raises
                // Win32Exception, which is shown as a message.
                Process.Start(folderPath);
            }
            catch (System.ComponentModel.Win32Exception exception)
            {
                GOMsgBox.Show(exception.Message, this);
            }
        }

        public void DownFileName_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ExecuteFile((AttachFileSpeech)((FrameworkElement)sender).Tag);
        }

        public void BubbleAttImage_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ExecuteFile((AttachFileSpeech)((FrameworkElement)sender).Tag);
        }

        #endregion

        /// <summary>
        /// 받은 파일이면 열고, 아니면 받는다
        /// </summary>
        private void ExecuteFile(AttachFileSpeech speech)
        {
            AttachFileFileEntity file = speech.uploadFile;
            // A file marked downloaded but now missing, or of another size, is downloaded again
            // rather than opened.
            if (file.uploadStatus != FileDownUploadStatus.DownloadComplete || !FileUtil.isValidationFileSize(file.attFilePath, file.attSize))
            {
                downloadQueue.EnQueue(new List<AttachFileSpeech> { speech });
                return;
            }

            try
            {
                Process.Start(file.attFilePath);
            }
            catch (System.ComponentModel.Win32Exception exception)
            {
                GOMsgBox.Show(exception.Message, this);
            }
        }
    }
}
