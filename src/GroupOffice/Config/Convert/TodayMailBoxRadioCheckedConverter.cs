using System;
using System.Globalization;
using System.Windows.Data;

namespace GroupOffice.Config.Convert
{
    /// <summary>
    /// Binds radio buttons to one value. A button shows as checked when the value equals its
    /// ConverterParameter, and when checked it writes that parameter back. Unchecking returns
    /// DoNothing, so the source keeps its value.
    /// </summary>
    public class TodayMailBoxRadioCheckedConverter : IValueConverter
    {
        public object Convert(
            object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value.Equals(parameter);
        }
        public object ConvertBack(
            object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value.Equals(true) ? parameter : Binding.DoNothing;
        }
    }
}
