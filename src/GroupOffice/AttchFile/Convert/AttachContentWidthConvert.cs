/*
 * Derives a content width from an available width and the attachment's chat type: room chats get
 * the width minus 270, other chats the width minus 170. For example, 800 gives 530 in a room and
 * 630 otherwise. An exception is logged and the value reached so far is returned: 0 when a cast
 * fails, or the width minus 300 when the attachment is null.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using GroupOffice.AttchFile.Model;
using GroupOffice.Define;
using GroupOffice.Util;

namespace GroupOffice.AttchFile.Convert
{

    class AttachContentWidthConvert : IMultiValueConverter
    {
        public Object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Double result = 0;
            try
            {
                AttachFileSpeech _att = (AttachFileSpeech)value[1];
                result = (Double)value[0] - 300;
                if (_att.chatType == ChatType.room)
                {
                    result = 30 + result;
                }
                else
                {
                    result = 130 + result;
                }
            }
            catch (System.Exception e)
            {
                Logger.writeError(new string[] { "AttachContentWidthConvert Exception "+ e.Message });
            }
            return result;
        }

        public Object[] ConvertBack(Object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
