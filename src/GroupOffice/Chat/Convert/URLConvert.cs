/*
 * Fills a link-preview Grid with Open Graph metadata, finding each child control by name through
 * FindName. Title, description and URL text are written only when present. The image comes from a
 * local cache file when one is valid. Otherwise a download starts and a placeholder is shown until
 * its callback swaps in the result. Pending downloads are tracked per URL in the shared
 * MetaUrlReqManager under a lock. setDefaultUrlPreview fills the same kind of grid when no
 * metadata is available.
 */
using GroupOffice.Chat.UrlMeta;
using GroupOffice.Chat.TransObject;
using GroupOffice.Common;
using GroupOffice.Common.Server;
using GroupOffice.Define;
using GroupOffice.Properties;
using GroupOffice.Util;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace GroupOffice.Chat.Convert
{
    class UrlConvert
    {
        /// <summary>
        /// These are the names the preview grid's XAML must declare, with matching element types,
        /// or the casts below fail or yield null.
        /// </summary>
        private static string URL_FRAME = "Url_Frame";
        private static string URL_NO_FRAME = "Url_noFrame";
        private static string URL_CONTENT_FRAME = "Url_contents_Frame";
        private static string URL_TITLE = "Url_title";
        private static string URL_IMAGE = "Url_Image";
        private static string URL_NO_IMAGE = "Url_noImage";
        private static string URL_NO_IMAGE_TEXT = "Url_noImageText";
        private static string URL_DISCRIPTION = "Url_discription";
        private static string URL = "Url_url";

        /// <summary>
        /// The chat window is found from the speech's chat type, chat sequence and user sequence. A
        /// null result only means no click handler is attached later.
        /// </summary>
        public static void convertRightUrlView(Model.RightTextSpeech rightTextSpeech, Grid g)
        {
            ChatWindow chatWindow = ChatWindowManager.GetChatWindow(rightTextSpeech.chatType, rightTextSpeech.chatSeq, rightTextSpeech.chatUserSeq);
            convertUrlView(chatWindow, g, rightTextSpeech.ogMetaData , rightTextSpeech.message);
        }

        public static void convertLeftUrlView(Model.LeftTextSpeech leftTextSpeech, Grid g)
        {
            ChatWindow chatWindow = ChatWindowManager.GetChatWindow(leftTextSpeech.chatType, leftTextSpeech.chatSeq, leftTextSpeech.chatUserSeq);
            convertUrlView(chatWindow, g, leftTextSpeech.ogMetaData, leftTextSpeech.message);
        }

        /// <summary>
        /// Each field is overwritten only when non-empty, so the template's defaults remain
        /// otherwise. The description is written only together with a non-empty title.
        /// </summary>
        public static void convertUrlView(ChatWindow cw, Grid g, OGMeta ogMeta, string message)
        {
            if (StringUtil.isNotEmpty(ogMeta.Title))
            {
                ((TextBlock)g.FindName(URL_TITLE)).Text = ogMeta.Title;
                ((TextBlock)g.FindName(URL_DISCRIPTION)).Text = ogMeta.Description;
            }
            if (StringUtil.isNotEmpty(ogMeta.Url)) 
            {
                ((TextBlock)g.FindName(URL)).Text = ogMeta.Url;
            }
            
            // With an image, the framed layout is shown on white and the no-frame layout hidden.
            // Without one, both keep whatever visibility the template gives them.
            if (StringUtil.isNotEmpty(ogMeta.Image))
            {
                Grid frame = ((Grid)g.FindName(URL_FRAME));
                frame.Visibility = Visibility.Visible;
                frame.Background = (Brush)new BrushConverter().ConvertFrom("#ffffff");

                Grid noFrame = ((Grid)g.FindName(URL_NO_FRAME));
                noFrame.Visibility = Visibility.Hidden;

                Image image = ((Image)g.FindName(URL_IMAGE));

                // For an uncached image this is a placeholder. The Image control is passed on so
                // the download callback can replace its Source later.
                image.Source = getUrlOGImage(ogMeta.Image, image);
            }

            // The contents area always gets the fixed light blue background, whether or not an
            // image exists.
            setContentsBackGround(g);

            if (g != null && cw != null)
            {
                // The handler and the metadata in Tag are attached only when the chat window was
                // found.
                g.MouseLeftButtonUp += cw.UrlMeta_MouseLeftButtonUp;
                g.Tag = ogMeta;
            }
        }

        private static void setContentsBackGround(Grid g)
        {
            Grid contentsFrame = ((Grid)g.FindName(URL_CONTENT_FRAME));
            BrushConverter brushConverter = new BrushConverter();
            Brush brush = (Brush)brushConverter.ConvertFrom("#D1E6FF");
            contentsFrame.Background = brush;
        }

        /// <summary>
        /// The cache file name comes from the URL via StringUtil.getUrlFileNameFromUrl and sits in
        /// the URL-meta cache folder. The same URL therefore always maps to the same file.
        /// </summary>
        private static System.Windows.Media.Imaging.BitmapSource getUrlOGImage(String fullUrl, Image ib)
        {
            string downfileName = StringUtil.getUrlFileNameFromUrl(fullUrl);
            string downfileBase = FileUtil.GetApplicationUrlMetaCachePath() + "\\";
            string downfile = downfileBase + downfileName;

            // A cached file that passes image validation is loaded directly. The photo-box
            // resource is the fallback passed to the loader.
            if (FileUtil.isValidationImageFile(downfile))
            {
                return ImageUtil.GetBitmapImageFromLocalPath(downfile, Properties.Resources.img_photo_box);
            }
            else
            {
                // The check for a pending request and its registration happen under one lock, so
                // two previews of the same uncached URL cannot both start a download.
                lock (ApplicationCommonData.data.MetaUrlReqManager)
                {
                    if(ApplicationCommonData.data.MetaUrlReqManager.getDownloadRequest(fullUrl) == null)
                    {
                        var serverData = new ServerData();
                        // The callback first removes the pending entry so a later preview can
                        // request the URL again. It then loads the downloaded file on success, or
                        // the placeholder on any other result.
                        serverData.delegateServerData += delegate (Object obj)
                        {
                            DownloadFileTO to = obj as DownloadFileTO;
                            ApplicationCommonData.data.MetaUrlReqManager.removeDownloadRequest(fullUrl);
                            if (to != null && to.code.Equals(GOExCode.SUCCESS))
                            {
                                ib.Source = ImageUtil.GetBitmapImageFromLocalPath(downfile, Properties.Resources.img_photo_box);
                            }
                            else
                            {
                                ib.Source = ImageUtil.ResourceToBitmapImage(Properties.Resources.img_photo_box);
                            }
                        };

                        serverData.DownloadFileWithFullPath<DownloadFileTO>(
                            fullUrl, 
                            downfile,
                            new DownloadFileTO());

                        // The request is registered right after the download is started, still
                        // inside the lock.
                        ApplicationCommonData.data.MetaUrlReqManager.addDownloadRequest(fullUrl);
                        Logger.writeDebug("ImageViewer.Convert/ThumbnailConvert DownloadFile url=" + fullUrl);
                    }
                }

                // The placeholder is returned at once. If another preview already had this URL
                // pending, only that preview's Image is updated by its callback, and this one
                // keeps the placeholder.
                return ImageUtil.ResourceToBitmapImage(Properties.Resources.img_photo_box);
            }
        }

        /// <summary>
        /// Fallback when there is no metadata: the no-image picture is shown, both the image
        /// caption and the title show the no-preview label, and the URL text comes from
        /// StringUtil.getUrlText.
        /// </summary>
        public static void setDefaultUrlPreview(Grid urlPreviewGrid, string url)
        {
            Image urlPreviewImage = (Image)urlPreviewGrid.FindName(URL_NO_IMAGE);
            TextBlock urlPreviewImageText = (TextBlock)urlPreviewGrid.FindName(URL_NO_IMAGE_TEXT);
            TextBlock urlPreviewTitle = (TextBlock)urlPreviewGrid.FindName(URL_TITLE);
            TextBlock urlPreviewUrl = (TextBlock)urlPreviewGrid.FindName(URL);
            TextBlock urlPreviewDescript = (TextBlock)urlPreviewGrid.FindName(URL_DISCRIPTION);

            urlPreviewImage.Source = ImageUtil.ResourceToBitmapImage(Properties.Resources.talk_url_img);
            urlPreviewImageText.Text = Properties.Resources.LAB_NO_PREVIEW;
            urlPreviewTitle.Text = Properties.Resources.LAB_NO_PREVIEW;
            urlPreviewUrl.Text = StringUtil.getUrlText(url);
        }
    }
}
