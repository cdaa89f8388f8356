/*
 * A modal message dialog with three button layouts. The constructor sets the title, text and owner
 * (centering on screen when there is none) and shows only the buttons for the given
 * MsgBoxButtonType. Each button handler sets DialogResult, which closes the dialog. The Show
 * overloads build and ShowDialog it, returning that result. ShowRetry returns the window unshown,
 * so the caller can show it and then read RetryDelResult.
 */
using System.Windows;

using GroupOffice.Common;
using GroupOffice.Define;

namespace GroupOffice.Config
{
    /// <summary>
    /// 메시지 창 (확인, 예/아니오, 재전송/삭제). Show 는 ShowDialog 결과를 돌려준다
    /// </summary>
    public partial class GOMsgBox : Window
    {
        /// <summary>
        /// Both values differ from the int default 0, so 0 means neither retry nor delete was
        /// pressed.
        /// </summary>
        public const int RETRYDELRESULT_RETRY = 1;
        public const int RETRYDELRESULT_DEL = 2;

        /// <summary>
        /// RETRYDEL 창에서 누른 버튼 (RETRYDELRESULT_RETRY / RETRYDELRESULT_DEL, 그냥 닫으면 0)
        /// </summary>
        public int RetryDelResult { get; set; }

        public GOMsgBox(string title, string message, MsgBoxButtonType buttonType, Window owner)
        {
            InitializeComponent();
            Title = title;
            _Message.Text = message;
            if (owner != null)
            {
                Owner = owner;
            }
            else
            {
                // With no owner, the dialog centers on screen instead of over a parent window.
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }

            // 종류별 버튼만 보이고, 첫 버튼이 Enter
            _OkButton.Visibility = buttonType == MsgBoxButtonType.OK ? Visibility.Visible : Visibility.Collapsed;
            // If buttonType is none of OK, YESNO or RETRYDEL, all five buttons are collapsed.
            _YesButton.Visibility = buttonType == MsgBoxButtonType.YESNO ? Visibility.Visible : Visibility.Collapsed;
            _NoButton.Visibility = buttonType == MsgBoxButtonType.YESNO ? Visibility.Visible : Visibility.Collapsed;
            _RetryButton.Visibility = buttonType == MsgBoxButtonType.RETRYDEL ? Visibility.Visible : Visibility.Collapsed;
            _DelButton.Visibility = buttonType == MsgBoxButtonType.RETRYDEL ? Visibility.Visible : Visibility.Collapsed;
            // Only the first visible button of each layout becomes the Enter default.
            _OkButton.IsDefault = buttonType == MsgBoxButtonType.OK;
            _YesButton.IsDefault = buttonType == MsgBoxButtonType.YESNO;
            _RetryButton.IsDefault = buttonType == MsgBoxButtonType.RETRYDEL;
        }

        public static bool? Show(string message, Window owner)
        {
            // Uses the LAB_ALIM resource as the title and a single OK button.
            return Show(Properties.Resources.LAB_ALIM, message, MsgBoxButtonType.OK, owner);
        }

        public static bool? Show(CommandResultTO result, Window owner)
        {
            // Only the message is shown; the result code is not displayed.
            return Show(result.message, owner);
        }

        public static bool? Show(BaseTransObject result, Window owner)
        {
            return Show(result.message, owner);
        }

        public static bool? Show(string title, string message, MsgBoxButtonType buttonType, Window owner)
        {
            // Returns true for OK, Yes, Retry and Delete, and false for No.
            return new GOMsgBox(title, message, buttonType, owner).ShowDialog();
        }

        /// <summary>
        /// 재전송/삭제 창을 만든다. 호출한 쪽이 ShowDialog() 후 RetryDelResult 를 읽는다
        /// </summary>
        public static GOMsgBox ShowRetry(string title, string message, MsgBoxButtonType buttonType, Window owner)
        {
            return new GOMsgBox(title, message, buttonType, owner);
        }

        private void _OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void _YesButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void _NoButton_Click(object sender, RoutedEventArgs e)
        {
            // False is the only negative answer among these handlers.
            DialogResult = false;
        }

        private void _RetryButton_Click(object sender, RoutedEventArgs e)
        {
            RetryDelResult = RETRYDELRESULT_RETRY;
            // Retry and Delete both set DialogResult to true, so only RetryDelResult tells them
            // apart.
            DialogResult = true;
        }

        private void _DelButton_Click(object sender, RoutedEventArgs e)
        {
            RetryDelResult = RETRYDELRESULT_DEL;
            DialogResult = true;
        }
    }
}
