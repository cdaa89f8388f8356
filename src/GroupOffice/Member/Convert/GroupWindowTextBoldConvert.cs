/*
 * Two converters turn a "Y"/other flag into text styling for group window entries. An exact "Y"
 * gives extra-bold weight and the colour string "#557DC8"; anything else gives normal weight and
 * "#555555". ConvertBack in both returns the value unchanged.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace GroupOffice.Member.Convert
{
    class GroupWindowTextBoldConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if(value.ToString().Equals("Y"))
            {
                return FontWeights.ExtraBold;
            }
            else
            {
                return FontWeights.Normal;
            }

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }

    class GroupWindowTextColorConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Compared case-sensitively, so "y" gets the default colour.
            if (value.ToString().Equals("Y"))
            {
                return "#557DC8";
            }
            else
            {
                return "#555555";
            }

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }

}
