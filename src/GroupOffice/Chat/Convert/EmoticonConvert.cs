/*
 * Turns a bound EmoticonItem into a BitmapImage loaded from its filePath. If the value is not an
 * EmoticonItem or the path cannot form a URI, the exception is logged with the value, so the
 * binding receives no image. Converting back is refused.
 */
using System;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using System.Globalization;
using GroupOffice.Chat.Model;
using GroupOffice.Util;

namespace GroupOffice.Chat.Convert
{
    class EmoticonConvert : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                EmoticonItem emoticonItem = (EmoticonItem)value;
                var uri = new Uri(emoticonItem.filePath);

                return new BitmapImage(uri);
            }
            catch (Exception e)
            {
                Logger.writeError("EmoticonConvert Exception " + e.Message + ", value=" + value);
            }

            // Null is reached only after a logged failure.
            return null;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
