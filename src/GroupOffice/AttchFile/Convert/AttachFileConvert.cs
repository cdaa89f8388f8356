/*
 * Builds the chat-bubble content for an attached file: a grid loaded from a XAML file in the
 * startup folder, whose image element shows an icon chosen from the file's type. The image is
 * tagged with the attachment, and its left-button release is routed to the owning
 * AttachFileWindow, which reads the tag to know which file was clicked. Any failure is logged and
 * yields null. A first value that is not exactly an AttachFileSpeech also yields null.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media.Imaging;
using GroupOffice.AttchFile.Model;
using GroupOffice.Define;
using GroupOffice.Util;
using GroupOffice.attchFile;

namespace GroupOffice.AttchFile.Convert
{
    class AttachFileConvert : IMultiValueConverter
    {

        /** INNER DEF */

        private BitmapImage getFileTypeToIconImage(FileType ft)
        {
            // Maps each listed file type to its document, media or photo icon; any type not listed
            // falls through to the executable icon.
            BitmapImage _resDefImage;
            if (ft == FileType.doc)
            {
                _resDefImage = ImageUtil.ResourceToBitmapImage(Properties.Resources.file_docu_doc);
            }
            else if (ft == FileType.hwp)
            {
                _resDefImage = ImageUtil.ResourceToBitmapImage(Properties.Resources.file_docu_hwp);
            }
            else if (ft == FileType.pdf)
            {
                _resDefImage = ImageUtil.ResourceToBitmapImage(Properties.Resources.file_docu_pdf);
            }
            else if (ft == FileType.ppt)
            {
                _resDefImage = ImageUtil.ResourceToBitmapImage(Properties.Resources.file_docu_ppt);
            }
            else if (ft == FileType.txt)
            {
                _resDefImage = ImageUtil.ResourceToBitmapImage(Properties.Resources.file_docu_txt);
            }
            else if (ft == FileType.xls)
            {
                _resDefImage = ImageUtil.ResourceToBitmapImage(Properties.Resources.file_docu_xls);
            }
            else if (ft == FileType.movie)
            {
                _resDefImage = ImageUtil.ResourceToBitmapImage(Properties.Resources.file_movie);
            }
            else if (ft == FileType.music)
            {
                _resDefImage = ImageUtil.ResourceToBitmapImage(Properties.Resources.file_music);
            }
            else if (ft == FileType.photo)
            {
                _resDefImage = ImageUtil.ResourceToBitmapImage(Properties.Resources.file_photo);
            }
            else // etc
            {
                _resDefImage = ImageUtil.ResourceToBitmapImage(Properties.Resources.file_exe);
            }
            return _resDefImage;
        }

        public Object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // The second value must be the window that owns the handler. If it is null or not
                // an AttachFileWindow, subscribing throws and the catch returns null.
                AttachFileWindow attachFileWindow = value[1] as AttachFileWindow;
                // This is an exact type comparison, so a subclass of AttachFileSpeech is not
                // matched and gets null.
                if (value[0].GetType() == typeof(AttachFileSpeech))
                {
                    AttachFileSpeech item = value[0] as AttachFileSpeech;

                    // message_image.xaml
                    System.IO.FileStream fs;
                    String uiPath = System.Windows.Forms.Application.StartupPath + "/AttachFile/UIContent/message_image.xaml";
                    // The template is read from disk and parsed on every conversion, so each item
                    // gets its own control tree. A missing file throws and ends in null.
                    fs = new System.IO.FileStream(uiPath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                    Grid newChatBubble = XamlReader.Load(fs) as Grid;
                    fs.Close();

                    /* CONTROLS IN XAML FILE */
                    Image _resImage = (Image)newChatBubble.FindName("_image");
                    // The icon's file type is derived from the attachment's name by
                    // StringUtil.getFileTypeFromPath.
                    _resImage.Source = getFileTypeToIconImage(StringUtil.getFileTypeFromPath(item.uploadFile.attName));
                    // The tag carries the attachment to the click handler.
                    _resImage.Tag = item;
                    _resImage.MouseLeftButtonUp += new MouseButtonEventHandler(attachFileWindow.BubbleAttImage_MouseLeftButtonUp);

                    return newChatBubble;
                }
            }
            catch (System.Exception e)
            {
                Logger.writeError(new string[] { "AttachFileConvert Exception " + e.Message });
            }
            return null;
        }

        public Object[] ConvertBack(Object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
