/*
 * A notice overlay that starts collapsed. ShowHandlerDialog sets the bound Message text and makes
 * it visible. The cancel button hides it again and then raises Cancel, so handlers run after the
 * dialog is already collapsed.
 */
using System.Windows;
using System.Windows.Controls;

namespace GroupOffice.Common.Control
{
    public partial class ModalDialog : UserControl
    {
        private UIElement _parent = null;

        public ModalDialog()
        {
            InitializeComponent();
            this.Visibility = Visibility.Collapsed;
        }

        public void SetParent(UIElement parent)
        {
            this._parent = parent;
        }

        public static readonly DependencyProperty MessageProperty = DependencyProperty.Register("Message", typeof(string), typeof(ModalDialog), new UIPropertyMetadata(string.Empty));

        public string Message
        {
            get { return (string)GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
        }

        public void ShowHandlerDialog(string message)
        {
            Message = message;
            this.Visibility = Visibility.Visible;
        }
        public void HideHandlerDialog()
        {
            this.Visibility = Visibility.Collapsed;
        }

        public delegate void DelegateCancel();
        /// <summary>
        /// Starting the event with an empty delegate lets CancelButton_Click invoke Cancel even
        /// when nobody has subscribed, with no null check.
        /// </summary>
        public event DelegateCancel Cancel = delegate { };

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            HideHandlerDialog();
            Cancel();
        }
    }
}
