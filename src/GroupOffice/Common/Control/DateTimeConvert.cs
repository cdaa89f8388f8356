/*
 * One-way WPF converter that formats a DateTime itself and hands any other value to
 * TimeUtil.ConvertProfileTime as a string.
 */
using System;
using System.Globalization;
using System.Windows.Data;

using GroupOffice.Util;

namespace GroupOffice.Common.Control
{
    /// <summary>
    /// 날짜 (DateTime 또는 서버 시간 문자열) -> yyyy-MM-dd
    /// </summary>
    public class DateTimeConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is DateTime)
            {
                // Only the date part is kept; the time of day is dropped.
                return ((DateTime)value).ToString("yyyy-MM-dd");
            }
            // Values that are neither DateTime nor string reach this call as null.
            return TimeUtil.ConvertProfileTime(value as string);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
