/*
 * Chooses and wires the download area of an attachment item according to its download status. The
 * ready, downloading and complete statuses each load their own XAML template from the application
 * folder; every other status loads the failure template. After loading, the converter finds the
 * named buttons and text in the template and tags them with the attachment. It also sets their
 * labels from resources and subscribes them to handlers of the AttachFileWindow matching the
 * attachment's chat type, chat sequence and user sequence, so that window must be open when the
 * conversion runs. Errors are logged and give null.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Controls;

using GroupOffice.Common.Control;
using GroupOffice.Config;
using GroupOffice.Define;
using GroupOffice.Properties;
using GroupOffice.Util;
using GroupOffice.AttchFile.Model;
using GroupOffice.attchFile;
namespace GroupOffice.AttchFile.Convert
{
    class AttachFileDownloadConvert : IMultiValueConverter
    {

        public Object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                AttachFileSpeech speech = value[0] as AttachFileSpeech;

                // An attachment without file data shows no download area at all.
                if(speech.uploadFile == null)
                {
                    return null;
                }

                string strUiPath;

                // The first three statuses map to their own templates; any other status value, not
                // only a failure, falls to the failure template.
                if (speech.uploadFile.uploadStatus == FileDownUploadStatus.DownloadReady)
                {
                    strUiPath = FileUtil.GetApplicationPath() + "/AttachFile/UIContent/file_download.xaml";
                }
                else if (speech.uploadFile.uploadStatus == FileDownUploadStatus.Downloading)
                {
                    strUiPath = FileUtil.GetApplicationPath() + "/AttachFile/UIContent/file_downloading.xaml";
                }
                else if (speech.uploadFile.uploadStatus == FileDownUploadStatus.DownloadComplete)
                {
                    strUiPath = FileUtil.GetApplicationPath() + "/AttachFile/UIContent/file_download_complete.xaml";
                }
                else
                {
                    strUiPath = FileUtil.GetApplicationPath() + "/AttachFile/UIContent/file_download_fail.xaml";
                }
                System.IO.FileStream fs;
                // The stream is closed right after parsing; a missing template throws and the item
                // gets null.
                fs = new System.IO.FileStream(strUiPath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
    
                Grid stack = XamlReader.Load(fs) as Grid;
                fs.Close();

                // Wiring follows the same status order as the template choice, so each branch
                // looks up only the controls its own template names.
                if(speech.uploadFile.uploadStatus == FileDownUploadStatus.DownloadReady)
                {
                    Button _DownloadButton = (Button)stack.FindName("_DownloadButton");
                    // Tags carry the attachment so the window's shared handlers know which file to
                    // act on.
                    _DownloadButton.Tag = speech;
                     _DownloadButton.Content = Resources.LAB_DOWNLOAD;

                    TextBlock _AttNameText = (TextBlock)stack.FindName("_AttNameText");
                    _AttNameText.Tag = speech;

                    // The window is looked up on every conversion; if none matches, subscribing
                    // throws and the item shows nothing.
                    AttachFileWindow attachFileWindow = AttachFileWindowManager.GetAttachFileWindow(speech.chatType, speech.chatSeq, speech.chatUserSeq);
                    _AttNameText.MouseLeftButtonUp += new MouseButtonEventHandler(attachFileWindow.DownFileName_MouseLeftButtonUp);

                    
                    _DownloadButton.Click += new RoutedEventHandler(attachFileWindow.AttachFileDownload_Click);
                }
                else if (speech.uploadFile.uploadStatus == FileDownUploadStatus.Downloading)
                {
                    Button _DownCancelButton = (Button)stack.FindName("_DownCancelButton");
                    _DownCancelButton.Tag = speech;
                    _DownCancelButton.Content = Resources.LAB_CANCEL;

                    AttachFileWindow attachFileWindow = AttachFileWindowManager.GetAttachFileWindow(speech.chatType, speech.chatSeq, speech.chatUserSeq);
                    _DownCancelButton.Click += new RoutedEventHandler(attachFileWindow.FileDownCancel_Click);
                }
                else if (speech.uploadFile.uploadStatus == FileDownUploadStatus.DownloadComplete)
                {
                    Button _FolderOpenButton = (Button)stack.FindName("_FolderOpenButton");
                    _FolderOpenButton.Content = Resources.LAB_FOLDER_OPEN;
                    _FolderOpenButton.Tag = speech;

                    TextBlock _AttNameText = (TextBlock)stack.FindName("_AttNameText");
                    _AttNameText.Tag = speech;
                       
                    AttachFileWindow attachFileWindow = AttachFileWindowManager.GetAttachFileWindow(speech.chatType, speech.chatSeq, speech.chatUserSeq);
                    _AttNameText.MouseLeftButtonUp += new MouseButtonEventHandler(attachFileWindow.DownFileName_MouseLeftButtonUp);
                    _FolderOpenButton.Click += new RoutedEventHandler(attachFileWindow.FolderOpen_Click);
                }
                else
                {
                    // The failure template reuses the download button name. It is relabelled as
                    // retry and sent to the same download handler, so retrying goes through the
                    // same path as a first download.
                    Button _DownloadButton = (Button)stack.FindName("_DownloadButton");
                    _DownloadButton.Tag = speech;
                    _DownloadButton.Content = Resources.LAB_RETRY;
                    AttachFileWindow attachFileWindow = AttachFileWindowManager.GetAttachFileWindow(speech.chatType, speech.chatSeq, speech.chatUserSeq);
                    _DownloadButton.Click += new RoutedEventHandler(attachFileWindow.AttachFileDownload_Click);
                }

                return stack;
            }
            catch (Exception e)
            {
                // value is the binding's array, so its ToString gives the array type name rather
                // than the attachment.
                Logger.writeError(new string[] { "ChatFileDownloadConvert value=", value.ToString(), " Exception ", e.Message });
                return null;
            }
        }

        public Object[] ConvertBack(Object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
