/*
 * Window that lists a chat's attached images, lets the user select up to twenty of them, and
 * either saves the selection or opens the images in a viewer. The list data lives in an
 * AttachImageMgt created by the constructor and filled when the window loads. It is a
 * CompositeCollection in which any entry that is not an AttachFileSpeech is treated as a
 * more-button entry and skipped by the counts. The window's Tag holds the key that
 * AttachImageWindowManager searches for. The title shows the room name with the selected and total
 * counts after each selection change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

using GroupOffice.Common.BaseWindow;
using GroupOffice.Common.Control;
using GroupOffice.Config;
using GroupOffice.Define;
using GroupOffice.Properties;
using GroupOffice.AttchFile.Model;
using System.Windows.Threading;
using GroupOffice.ImageViewer;
using GroupOffice.ImageViewer.Entity;
using GroupOffice.AttachFile;
using GroupOffice.Chat.Model;

namespace GroupOffice.attchFile
{
    public partial class AttachImageWindow : BaseWindow
    {
        /// <summary>
        /// Selection limit: an unselected image can be picked only while fewer than this many are
        /// selected.
        /// </summary>
        private const int DOWN_LOAD_MAX_COUNT = 20;
        /* INNER ELEMENT */
        string chatRoomName = null;
        string chatSeq = null;

        public ChatWindowDataContext mDataCtx = null;
        public AttachImageMgt AttachImageManager;
        private ChatType chatType;

        /* PASSIVE ELEMENT */
        public string GetChatUserSeq()
        {
            return chatUserSeq;
        }

        string chatUserSeq = string.Empty;

        /* FUNCTION */
        public AttachImageWindow()
        {
            InitializeComponent();
            /* MODAL INITIALIZE */
            ModalDialog.SetParent(ModalDialogParent);
        }

        /// <summary>
        /// The chat type is taken from the data context, so list loading and the window key use the
        /// same value.
        /// </summary>
        public AttachImageWindow(Window parent, ChatWindowDataContext dataCtx, string chatSeq, string chatRoomName, string chatUserSeq)
        {
            InitializeComponent();
            this.chatRoomName = chatRoomName;
            this.chatUserSeq = chatUserSeq;
            this.mParentWindow = parent;
            this.chatSeq = chatSeq;
            this.chatType = dataCtx.mChatType;
            AttachImageManager = new AttachImageMgt(this, chatUserSeq);
            // The Tag set next, built from the same chat type, sequence and user sequence, is what
            // AttachImageWindowManager compares when looking for an open window.
            mDataCtx = dataCtx;
            // unique name
            Tag = AttachImageWindowManager.GetAttachImageWindowUniqueName(mDataCtx.mChatType, chatSeq, chatUserSeq);
        }
         

        #region EVENT HANDLER
        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            initializeBaseWindow();
            /* 모달 다이얼로그의 Parent 는 Visible이 먼저 되야 한다 */
            ModalDialog.SetParent(this);
            SetParentWindowSidePosition();
            DisableMaximizeButton();
            // List loading starts only after the window is shown and positioned, using the same
            // user sequence and chat type as the key.
            AttachImageManager.InitializeAttachImageList(chatUserSeq, chatType);
        }
        protected override void SetOnTitleCenter(ContentPresenter presenter)
        {
            SetTitleText(chatRoomName, presenter, "#768ba2");
        }

        public void setSelectedTitleText()
        {
            // Example: with 3 of 12 images selected, the title reads the room name followed by
            // (3/12). More-button entries are left out of both numbers.
            SetTitleText(chatRoomName + "(" + getSelectedItemCount() + "/" + getAllCountExceptMoreButton() + ")", Template.FindName("_TitleCenterContent", this) as ContentPresenter, "#768ba2");
        }

        private void _attchImageList_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            CompositeCollection datas = AttachImageManager._attachtImageListData;
            // A click on empty space leaves the index at -1 and changes nothing.
            if (_attchImageList.SelectedIndex == -1) return;
            AttachFileSpeech attach = (AttachFileSpeech)datas[_attchImageList.SelectedIndex];
            // Deselecting is always allowed; selecting is allowed only below the limit. With 20
            // selected, clicking a selected image drops the count to 19, while clicking an
            // unselected one shows the limit alert.
            if (attach.IsSelected || getSelectedItems().Count < DOWN_LOAD_MAX_COUNT)
            {
                attach.IsSelected = !attach.IsSelected;
                IList selectedItems = getSelectedItems();
                // The save button is enabled only while at least one image is selected.
                SaveImageButton.IsEnabled = selectedItems.Count > 0;
            }
            else
            {
                GOMsgBox.Show(Properties.Resources.ALERT_LIMIT_DOWNLOAD_IMAGE_COUNT, this);
            }
            // The title is refreshed even when the limit alert was shown.
            setSelectedTitleText();
        }

        private void PhotosListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (_attchImageList.SelectedIndex == -1) return;
            ImageViewerWindowManager imViewer = new ImageViewerWindowManager();

            List<ImageViewerItem> imageViewerItems = new List<ImageViewerItem>();
            CompositeCollection totalDatas = AttachImageManager._attachtImageListData;

            // The viewer receives only AttachFileSpeech entries, so the start index is the list
            // index minus the number of other entries. For example, index 5 with one more-button
            // entry opens the viewer at 4.
            int more_buttonCount = 0; // more_button은 뺀다. 
            for (int i = 0; i < totalDatas.Count; i++)
            {
                if (typeof(AttachFileSpeech) == totalDatas[i].GetType())
                {
                    imageViewerItems.Add(convertAttachFileToImageViewerItem(totalDatas[i] as AttachFileSpeech));
                }
                else
                {
                    more_buttonCount++;
                }
            }
            // The window's own key and the user sequence go to the viewer along with the image
            // list.
            imViewer.ShowImageViewerWindow(this, imageViewerItems, _attchImageList.SelectedIndex - more_buttonCount, mDataCtx.mChatType, Tag as string, Properties.Resources.LAB_IMAGE_VIEWER,chatUserSeq);
            setSelectedTitleText();
        }

        private ImageViewerItem convertAttachFileToImageViewerItem(AttachFileSpeech attachImage)
        {
            AttachFileFileEntity uploadFile = attachImage.uploadFile;
            // Only the name, size, id and small photo path are copied into the viewer item.
            return new ImageViewerItem
            {
                attName = uploadFile.attName,
                attSize = uploadFile.attSize,
                attId = uploadFile.attId,
                photoSmallFullPath = uploadFile.photoSmallFullPath
            };
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Hands every selected image to the manager's download queue; the click handler's cap
        /// keeps clicks from selecting more than twenty.
        /// </summary>
        private void SaveImageButton_Click(object sender, RoutedEventArgs e)
        {
            /* FILE DOWN LOAD */
            AttachImageManager.DownloadFileEnQueue(getSelectedItems());

        }
        /// <summary>
        /// Counts only exact AttachFileSpeech entries, giving the total shown after the slash in
        /// the title.
        /// </summary>
        private int getAllCountExceptMoreButton()
        {
            CompositeCollection totalDatas = AttachImageManager._attachtImageListData;
            int cnt = 0;
            for (int i = 0; i < totalDatas.Count; i++)
            {
                if (typeof(AttachFileSpeech) == totalDatas[i].GetType())
                {
                    cnt++;
                }
            }
            return cnt;
        }
        private int getSelectedItemCount()
        {
            CompositeCollection totalDatas = AttachImageManager._attachtImageListData;
            int cnt = 0;
            for (int i = 0; i < totalDatas.Count; i++)
            {
                if (typeof(AttachFileSpeech) == totalDatas[i].GetType())
                {
                    AttachFileSpeech _attach = totalDatas[i] as AttachFileSpeech;
                    if (_attach.IsSelected)
                    {
                        cnt++;
                    }
                }
            }
            return cnt;
        }
        /// <summary>
        /// Builds a new list on each call, so a caller can keep it while the selection changes.
        /// </summary>
        private List<AttachFileSpeech> getSelectedItems()
        {
            CompositeCollection totalDatas = AttachImageManager._attachtImageListData;
            List<AttachFileSpeech> resItems = new List<AttachFileSpeech>();
            for (int i = 0; i < totalDatas.Count; i++)
            {
                if (typeof(AttachFileSpeech) == totalDatas[i].GetType())
                {
                    AttachFileSpeech _attach = totalDatas[i] as AttachFileSpeech;
                    if (_attach.IsSelected)
                    {
                        resItems.Add(_attach);
                    }
                }
            }
            return resItems;
        }

        /// <summary>
        /// Asks the manager to append more images for the same user sequence and chat type.
        /// </summary>
        private void AttachMore_Button_Click(object sender, RoutedEventArgs e)
        {
            AttachImageManager.MoreAttachImageList(chatUserSeq, chatType);
        }
        #endregion EVENT HANDLER

    }
}
