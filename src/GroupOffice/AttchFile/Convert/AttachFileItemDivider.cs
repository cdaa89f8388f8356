/*
 * Shows a bound item only when it is exactly an AttachFileSpeech and collapses anything else, such
 * as the non-attachment entries mixed into the attachment list. A null value makes GetType throw,
 * so the binding must not pass null.
 */
using System;
using System.Windows;
using System.Windows.Data;
using GroupOffice.AttchFile.Model;

namespace GroupOffice.AttchFile.Convert
{
    /* Dependency converter */
    class AttachFileItemDivider : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value.GetType() == typeof(AttachFileSpeech))
            {
                return Visibility.Visible;
            }
            else
            {
                return Visibility.Collapsed;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}
