/*
 * Button subclass that only declares dependency properties and has no logic of its own, so the
 * control template decides how each value is drawn. Values set in XAML or by binding are stored
 * through GetValue and SetValue, with no change callbacks, coercion or validation.
 */
using System.Windows;
using System.Windows.Controls;

namespace GroupOffice.Common.Control
{
    /// <summary>
    /// 이미지 버튼: ImageSource (가운데 이미지), ImageCenter (버튼 바탕 이미지), BorderContent (바탕 테두리)
    /// 이미지 값은 "res:NAME" (Properties.Resources) 또는 BitmapSource (ResourceImageConvert in this namespace)
    /// 템플릿은 ControlStyleDictionary.xaml
    /// </summary>
    public class HybridImageButton : Button
    {
        /// <summary>
        /// Typed object so it accepts either a "res:NAME" string or an ImageSource;
        /// ResourceImageConvert.GetImageSource turns both into an ImageSource.
        /// </summary>
        public static readonly DependencyProperty ImageSourceProperty = DependencyProperty.Register("ImageSource", typeof(object), typeof(HybridImageButton));
        /// <summary>
        /// Typed string, unlike ImageSource, so only a string such as "res:NAME" can be set here,
        /// not a BitmapSource.
        /// </summary>
        public static readonly DependencyProperty ImageCenterProperty = DependencyProperty.Register("ImageCenter", typeof(string), typeof(HybridImageButton));
        public static readonly DependencyProperty BorderContentProperty = DependencyProperty.Register("BorderContent", typeof(object), typeof(HybridImageButton));
        /// <summary>
        /// The NaN default is WPF's Auto value for sizes, so the image sizes by layout when the
        /// template binds to ImageWidth and ImageHeight.
        /// </summary>
        public static readonly DependencyProperty ImageWidthProperty = DependencyProperty.Register("ImageWidth", typeof(double), typeof(HybridImageButton), new PropertyMetadata(double.NaN));
        public static readonly DependencyProperty ImageHeightProperty = DependencyProperty.Register("ImageHeight", typeof(double), typeof(HybridImageButton), new PropertyMetadata(double.NaN));
        /// <summary>
        /// The default of 1.0 is full opacity; no range is enforced, so values outside 0 to 1 are
        /// accepted.
        /// </summary>
        public static readonly DependencyProperty ImageHoverOpacityProperty = DependencyProperty.Register("ImageHoverOpacity", typeof(double), typeof(HybridImageButton), new PropertyMetadata(1.0));

        public object ImageSource
        {
            get { return GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }

        public string ImageCenter
        {
            get { return (string)GetValue(ImageCenterProperty); }
            set { SetValue(ImageCenterProperty, value); }
        }

        public object BorderContent
        {
            get { return GetValue(BorderContentProperty); }
            set { SetValue(BorderContentProperty, value); }
        }

        public double ImageWidth
        {
            get { return (double)GetValue(ImageWidthProperty); }
            set { SetValue(ImageWidthProperty, value); }
        }

        public double ImageHeight
        {
            get { return (double)GetValue(ImageHeightProperty); }
            set { SetValue(ImageHeightProperty, value); }
        }

        public double ImageHoverOpacity
        {
            get { return (double)GetValue(ImageHoverOpacityProperty); }
            set { SetValue(ImageHoverOpacityProperty, value); }
        }
    }
}
