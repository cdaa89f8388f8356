/*
 * Turns a bool selection flag into a checked or unchecked checkbox image for a WPF binding. Each
 * image is built once from its embedded resource bitmap and then kept in the shared ConnectIconMap
 * under the resource name. Later conversions reuse that cached BitmapSource.
 */
using System;
using System.Windows.Data;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using GroupOffice.Common;

namespace GroupOffice.AttachFile.Convert
{
    class SelectionConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a bool; null or any other type makes this cast throw.
            bool isSelected = (bool)value;
            if (isSelected)
            {
                BitmapSource AT_bmpimg = ApplicationCommonData.data.ConnectIconMap.getConnectBitmap("bt_check_on");
                // On a cache miss the GDI bitmap is converted to a full-size BitmapSource and
                // stored under the same key, so the conversion runs only until the first store.
                if (AT_bmpimg == null)
                {
                    AT_bmpimg = Imaging.CreateBitmapSourceFromHBitmap(Properties.Resources.bt_check_on.GetHbitmap(), IntPtr.Zero, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    ApplicationCommonData.data.ConnectIconMap.setConnectBitmap("bt_check_on", AT_bmpimg);
                }
                return AT_bmpimg;
            }
            else
            {
                BitmapSource AT_bmpimg = ApplicationCommonData.data.ConnectIconMap.getConnectBitmap("bt_check_off");
                if (AT_bmpimg == null)
                {
                    AT_bmpimg = Imaging.CreateBitmapSourceFromHBitmap(Properties.Resources.bt_check_off.GetHbitmap(), IntPtr.Zero, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    ApplicationCommonData.data.ConnectIconMap.setConnectBitmap("bt_check_off", AT_bmpimg);
                }
                return AT_bmpimg;
            }
        }

        /// <summary>
        /// Returns the value unchanged; no image is mapped back to a bool.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}
