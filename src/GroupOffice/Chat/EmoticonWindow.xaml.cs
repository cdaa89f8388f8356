/*
 * Emoticon picker tied to a chat window. On load it lists the themes and selects the first one.
 * Each theme selection reloads the emoticon list for that theme's index. Picking an emoticon hands
 * it straight to the parent chat window's SendEmoticon. The window sits at its parent's side
 * bottom, and Window_LocationReload repeats that placement.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using GroupOffice.Common.BaseWindow;
using GroupOffice.Chat.Model;

namespace GroupOffice.Chat {

    public partial class EmoticonWindow : BaseWindow {

        public const Int32 MIN_WINDOW_WIDTH = 200;
        public const Int32 MIN_WINDOW_HEIGHT = 200;

        public ChatWindow parentChatWin;

        //생성자.
        public EmoticonWindow(ChatWindow win) {
            InitializeComponent();

            this.parentChatWin = win;
            this.MinWidth = MIN_WINDOW_WIDTH;
            this.MinHeight = MIN_WINDOW_HEIGHT;

            this.Owner = mParentWindow;
        }

        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            base.initializeBaseWindow();
            DisableMaximizeButton();
            SetParentWindowSideBottomPosition();
            ThemeListBox.ItemsSource = ImageLoader.LoadTheme();
            // Setting the index fires ThemeListBox_SelectionChanged, which fills the emoticon list
            // for the first theme.
            ThemeListBox.SelectedIndex = 0;
        }

        #region Method Override

        protected override void SetOnTitleCenter(ContentPresenter presenter) {
            SetTitleText(Properties.Resources.LAB_EMOTICON, presenter, "#768ba2");
        }

        #endregion

        private void ThemeListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            EmoticonItem theme = (EmoticonItem) ThemeListBox.SelectedItem;

            // theme.index is the position LoadTheme gave the theme, so it selects the same theme
            // element in the XML.
            EmoticonListBox.ItemsSource = ImageLoader.LoadEmoticon(theme.index);
        }

        private void EmoticonListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Replacing ItemsSource clears the selection and raises this event with no item, which
            // the null check skips. Clicking the emoticon that is already selected raises no
            // event.
            if (EmoticonListBox.SelectedItem != null)
            {
                parentChatWin.SendEmoticon((EmoticonItem)EmoticonListBox.SelectedItem);
            }
        }

        public void Window_LocationReload()
        {
            SetParentWindowSideBottomPosition();
        }

    }
}
