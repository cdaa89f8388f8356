/*
 * One-way converter that shows an element only when the bound value is exactly false.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace GroupOffice.Common.Control
{
    /// <summary>
    /// false -> Visible, true 나 null -> Collapsed (BooleanToVisibilityConverter 의 반대쪽)
    /// </summary>
    public class FalseToVisibleConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a boxed false yields Visible; true, null and any non-bool value yield
            // Collapsed.
            return value is bool && !(bool)value ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Throws, so this converter works only in one-way bindings.
            throw new NotSupportedException();
        }
    }
}
