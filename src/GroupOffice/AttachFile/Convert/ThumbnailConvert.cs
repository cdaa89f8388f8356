/*
 * Supplies a thumbnail for a multi-binding whose first value is an image location and whose second
 * is the Image control to update. Local locations are returned as they are. For http and https
 * URLs the code looks in the application's thumbnail folder first and, when the file is missing,
 * downloads it in the background. A shared request manager, guarded by a lock, records pending
 * download keys so a thumbnail is requested only once while its download is outstanding. The
 * placeholder is returned at once, and the completion callback sets the control's Source directly.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

using GroupOffice.Chat.TransObject;
using GroupOffice.Common;
using GroupOffice.Common.Control;
using GroupOffice.Common.Server;
using GroupOffice.Config;
using GroupOffice.Properties;
using GroupOffice.Util;

namespace GroupOffice.AttachFile.Convert
{
    class ThumbnailConvert : IMultiValueConverter
    {

        /* FUCTNION */
        public Object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            // Null, fewer than two values, or an empty first value all fall back to the
            // placeholder photo box.
            if (value == null || value.Count() < 2 || value[0] == null || value[0].ToString().Equals(""))
            {
                return ImageUtil.ResourceToBitmapImage(Properties.Resources.img_photo_box);
            }

            if (!value[0].ToString().ToLower().Contains("http://") && !value[0].ToString().ToLower().Contains("https://"))
            {
                // This marker string is shown as the placeholder; any other non-URL string is
                // returned as-is for the binding to use as a path.
                if(value[0].Equals("res:groupchat_thumb"))
                {
                    return ImageUtil.ResourceToBitmapImage(Properties.Resources.img_photo_box);
                }

                return value[0].ToString();
            }


            /* DOWNLOAD SMALL PHOTO IMAGE */

            string downfile = FileUtil.GetApplicationThumnailPath() + "\\" + StringUtil.getFileNameExtractFromUrl(value[0].ToString());
            string url = value[0].ToString();
            // The local file name and the request key are both derived from the URL. The same URL
            // therefore maps to the same cached file and the same pending-request entry.
            string requestKey = StringUtil.getSubExtractFromUrl(url);

            Image imgButton = (Image)value[1];

            /* DOWNFILE EXIST OR NOT */
            if (FileUtil.isValidationImageFile(downfile))
            {
                // A valid cached file is shown at once, and no request is made.
                return ImageUtil.GetBitmapImageFromLocalPath(downfile, Properties.Resources.img_photo_box);
            }
            else
            {
                // The lock makes the check and the registration of a request key one step for all
                // conversions using the same manager, so items bound to the same URL start a
                // single download.
                lock (ApplicationCommonData.data.UserImageReqManager)
                {
                    if(ApplicationCommonData.data.UserImageReqManager.getDownloadRequest(requestKey) == null)
                    {
                        ServerData servData = new ServerData();
                        DownloadFileTO dfto = null;

                        servData.delegateServerData += delegate (Object obj)
                        {
                            dfto = obj as DownloadFileTO;

                            // The key is removed on success and on failure alike. If the file is
                            // still missing, a later conversion of the same URL can request it
                            // again.
                            ApplicationCommonData.data.UserImageReqManager.removeDownloadRequest(requestKey);

                            if (dfto != null && dfto.code.Equals(GOExCode.SUCCESS))
                            {
                                imgButton.Source = ImageUtil.GetBitmapImageFromLocalPath(downfile, Properties.Resources.img_photo_box);
                            }
                            else
                            {
                                imgButton.Source = ImageUtil.ResourceToBitmapImage(Properties.Resources.img_photo_box);
                            }
                        };
                        servData.DownloadFile(requestKey, downfile, new DownloadFileTO());

                        ApplicationCommonData.data.UserImageReqManager.addDownloadRequest(requestKey);
                        Logger.writeDebug(new string[] { "ImageViewer.Convert/ThumbnailConvert DownloadFile url=" + requestKey });

                    } // if not exist request
                } // end lock
            }

            /* RETURN WAITING IMAGE */
            return ImageUtil.ResourceToBitmapImage(Properties.Resources.img_photo_box);
        }

        public Object[] ConvertBack(Object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
