/*
 * TextBox that adds one WaterMark string property for its template to show as hint text.
 */
using System.Windows;
using System.Windows.Controls;

namespace GroupOffice.Common.Control
{
    /// <summary>
    /// 비어 있을 때 WaterMark 글자를 보여주는 TextBox (템플릿은 ControlStyleDictionary.xaml)
    /// </summary>
    public class TextBoxWaterMark : TextBox
    {
        /// <summary>
        /// Defaults to string.Empty rather than null, so an unset watermark reads as empty text.
        /// </summary>
        public static readonly DependencyProperty WaterMarkProperty = DependencyProperty.Register("WaterMark", typeof(string), typeof(TextBoxWaterMark), new PropertyMetadata(string.Empty));

        public string WaterMark
        {
            get { return (string)GetValue(WaterMarkProperty); }
            set { SetValue(WaterMarkProperty, value); }
        }
    }
}
