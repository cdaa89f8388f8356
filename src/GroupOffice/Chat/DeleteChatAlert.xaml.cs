/*
 * Modal confirmation dialog for deleting a chat. Yes and No set DialogResult to true or false,
 * which closes the window and hands that value to the ShowDialog caller. The caller can then read
 * the checkbox through GetDeleteChecked. On load it centres on its parent and disables maximizing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using GroupOffice.Common.BaseWindow;
using GroupOffice.Util;

namespace GroupOffice.Chat {
    public partial class DeleteChatAlert : BaseWindow {

        public DeleteChatAlert() {
            InitializeComponent();
        }

        #region Method Override

        //본 Window가 초기화 되었을 때 발생하는 이벤트.
        private void BaseWindow_Loaded(object sender, RoutedEventArgs e) {
            initializeBaseWindow();
            DisableMaximizeButton();
            SetParentWindowCenterPosition();
        }

        protected override void SetOnTitleLeft(ContentPresenter presenter) {
            SetTitleText(Properties.Resources.LAB_ALIM, presenter);
            base.SetOnTitleLeft(presenter);
        }

        public Boolean GetDeleteChecked()
        {
            // IsChecked is a nullable bool, and Value throws if the checkbox is in its
            // indeterminate (null) state.
            return DeleteChecked.IsChecked.Value;
        }

        #endregion

        #region CustomMethod

        private void Yes_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;

        }

        private void No_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        #endregion
    }

}
