/*
 * Formats an attachment's time and size into a small grid defined in a XAML file. The first value
 * is the time text and the second is the size in bytes as a string. The result is shown as "time (
 * size )", with the size rendered by StringUtil.byteToStr.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;

using GroupOffice.Util;

namespace GroupOffice.AttchFile.Convert
{
    class AttachFileTimeAndSizeConvert : IMultiValueConverter
    {
        public Object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                System.IO.FileStream fs;
                String uiPath = System.Windows.Forms.Application.StartupPath + "/AttachFile/UIContent/file_time_size.xaml";
                fs = new System.IO.FileStream(uiPath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                Grid newChatBubble = XamlReader.Load(fs) as Grid;
                fs.Close();

                /* CONTROLS IN XAML FILE */
                TextBlock _resTextBlock = (TextBlock)newChatBubble.FindName("_tb");

                string fileSize = (value[1] as String) ;
                // Parsed with the current culture. A null or non-numeric size throws; the error is
                // logged and null is returned, so the item shows no time line.
                Double sizeDouble = Double.Parse(fileSize);
                _resTextBlock.Text = (value[0] as String) + " ( " + StringUtil.byteToStr(sizeDouble) + " )";
                return newChatBubble;
            }
            catch (System.Exception e)
            {
                Logger.writeError(new string[] { "AttachFileTimeAndSizeConvert Exception " + e.Message });
            }
            return null;
        }

        public Object[] ConvertBack(Object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
