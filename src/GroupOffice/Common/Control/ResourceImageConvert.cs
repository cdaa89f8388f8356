/*
 * Turns an image value into an ImageSource for WPF bindings. GetImageSource is public and static,
 * so it can also be called outside a binding.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using GroupOffice.Util;

namespace GroupOffice.Common.Control
{
    /// <summary>
    /// 이미지 값 -> ImageSource
    /// "res:NAME" = Properties.Resources 의 NAME 이미지, 그 밖의 문자열 = 파일 경로/URL, ImageSource 는 그대로
    /// </summary>
    public class ResourceImageConvert : IValueConverter
    {
        public const string RES_SCHEME = "res:";

        public static ImageSource GetImageSource(object value)
        {
            if (value is ImageSource)
            {
                return (ImageSource)value;
            }
            string text = value as string;
            if (string.IsNullOrEmpty(text))
            {
                // Null, empty and non-string, non-ImageSource values all give null.
                return null;
            }
            if (text.StartsWith(RES_SCHEME))
            {
                string name = text.Substring(RES_SCHEME.Length);
                // Example: "res:icon_close" looks up a static property named icon_close; NonPublic
                // lets the lookup also find internal properties.
                PropertyInfo property = typeof(Properties.Resources).GetProperty(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
                System.Drawing.Bitmap bitmap = property == null ? null : property.GetValue(null, null) as System.Drawing.Bitmap;
                // Both a missing property and one whose value is not a System.Drawing.Bitmap end
                // up here and are logged.
                if (bitmap == null)
                {
                    Logger.writeError("ResourceImageConvert/GetImageSource no resource image " + name);
                    return null;
                }
                return ImageUtil.ResourceToBitmapImage(bitmap);
            }
            // Any other text is taken as a relative or absolute URI; Uri throws UriFormatException
            // on text it cannot parse.
            return new BitmapImage(new Uri(text, UriKind.RelativeOrAbsolute));
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return GetImageSource(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
