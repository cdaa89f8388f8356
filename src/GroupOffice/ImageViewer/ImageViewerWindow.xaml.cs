/*
 * Shows one image at a time from a list, with previous/next and save. ShowImage does the work: it
 * records the index, updates the position text and buttons, and shows the local original if
 * FileUtil accepts its size against attSize. Otherwise it shows a placeholder and has a ChatWorker
 * download the original into the thumbnail folder, swapping it in when done. Saving asks for a
 * target file and downloads the attachment straight there. SetItems lets an open viewer take a new
 * list.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

using GroupOffice.Chat.Worker;
using GroupOffice.Common;
using GroupOffice.Common.BaseWindow;
using GroupOffice.Config;
using GroupOffice.ImageViewer.Entity;
using GroupOffice.Util;

namespace GroupOffice.ImageViewer
{
    /// <summary>
    /// 이미지 뷰어: 선택한 이미지의 원본을 크게, 이전/다음, 저장.
    /// 원본은 썸네일 폴더에 받아 두고 (original_{attId}.확장자) 보여 준다
    /// </summary>
    public partial class ImageViewerWindow : BaseWindow
    {
        private readonly string title;
        private List<ImageViewerItem> items;
        /// <summary>
        /// Index into items of the shown image; the download callback compares against it to drop
        /// results for an image no longer shown.
        /// </summary>
        private int selectedIndex;

        public ImageViewerWindow(Window parent, List<ImageViewerItem> items, int selectedIndex, string title)
        {
            InitializeComponent();
            this.mParentWindow = parent;
            this.title = title;
            // Must follow InitializeComponent, because ShowImage writes to the named controls.
            SetItems(items, selectedIndex);
        }

        /// <summary>
        /// 목록과 보여 줄 이미지
        /// </summary>
        public void SetItems(List<ImageViewerItem> items, int selectedIndex)
        {
            this.items = items;
            // The caller must pass an index inside items, as ShowImage indexes the list directly.
            ShowImage(selectedIndex);
        }

        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            initializeBaseWindow();
            SetParentWindowCenterPosition();
        }

        protected override void SetOnTitleCenter(ContentPresenter presenter)
        {
            SetTitleText(title, presenter, "#768ba2");
        }

        private void ShowImage(int index)
        {
            selectedIndex = index;
            ImageViewerItem item = items[index];
            // Shown one-based: index 0 of 5 items reads "1 / 5".
            _PositionText.Text = (index + 1) + " / " + items.Count;
            // Both buttons are disabled at the ends, which keeps the Prev/Next handlers in range;
            // a single image disables both.
            _PrevButton.IsEnabled = index > 0;
            _NextButton.IsEnabled = index < items.Count - 1;

            string originalPath = GetOriginalPath(item);
            // A cached original is reused only when FileUtil.isValidationFileSize accepts it
            // against attSize; otherwise it is downloaded again.
            if (FileUtil.isValidationFileSize(originalPath, item.attSize))
            {
                _Image.Source = ImageUtil.GetBitmapImageFromLocalPath(originalPath, Properties.Resources.img_photo_box);
                return;
            }

            // Placeholder shown while the original downloads.
            _Image.Source = ImageUtil.ResourceToBitmapImage(Properties.Resources.img_photo_box);
            ChatWorker worker = new ChatWorker();
            worker.CommandComplete += delegate (CommandResultTO result)
            {
                if (!GOExCode.SUCCESS.Equals(result.code))
                {
                    // On failure the placeholder stays and the error is only logged.
                    Logger.writeError("ImageViewerWindow/ShowImage attId=" + item.attId + ", code=" + result.code + ", message=" + result.message);
                    return;
                }
                // 그 사이 다른 이미지로 넘어갔으면 그대로
                if (items[selectedIndex] == item)
                {
                    _Image.Source = ImageUtil.GetBitmapImageFromLocalPath(originalPath, Properties.Resources.img_photo_box);
                }
            };
            // The download writes to originalPath, so a later ShowImage for this item can find the
            // file locally.
            worker.DownloadFileCommand(item.attId, item.attName, originalPath);
        }

        private static string GetOriginalPath(ImageViewerItem item)
        {
            // Example: attId "12" with attName "a.png" gives original_12.png in the thumbnail
            // folder; the extension comes from the attachment name.
            return Path.Combine(FileUtil.GetApplicationThumnailPath(), "original_" + item.attId + Path.GetExtension(item.attName));
        }

        private void PrevButton_Click(object sender, RoutedEventArgs e)
        {
            ShowImage(selectedIndex - 1);
        }

        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            ShowImage(selectedIndex + 1);
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            ImageViewerItem item = items[selectedIndex];
            SaveFileDialog dialog = new SaveFileDialog()
            {
                Filter = "All(*.*)|*",
                FileName = item.attName,
                InitialDirectory = ApplicationConfigData.GetConfig().GetDownloadPath()
            };
            // ShowDialog returns bool?, so cancel or close (false or null) aborts the save.
            if (dialog.ShowDialog(this) != true)
                return;

            ChatWorker worker = new ChatWorker();
            worker.CommandComplete += delegate (CommandResultTO result)
            {
                if (!GOExCode.SUCCESS.Equals(result.code))
                {
                    GOMsgBox.Show(result, this);
                }
            };
            // Downloads directly to the chosen path, apart from the cached original; only failures
            // are reported, through a message box.
            worker.DownloadFileCommand(item.attId, item.attName, dialog.FileName);
        }
    }
}
