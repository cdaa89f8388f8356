using System;
using System.Windows.Controls;

namespace GroupOffice.Chat
{
    /// <summary>
    /// ChatWindow.xaml 의 TitleButtonContextMenu 를 TitleButton 에 템플릿이 적용될 때 붙인다.
    /// Loaded 의 SetOnTitleButton (ChatContextMenuMgt) 보다 먼저다
    /// </summary>
    public partial class ChatWindow
    {
        /// <summary>
        /// InitializeComponent 끝: 메뉴를 붙이고 ChatContextMenuManager 를 미리 둔다. InitTopMost 의 SQLite 완료가
        /// Loaded (SetOnTitleButton 이 이벤트를 단 관리자로 바꾼다) 보다 먼저 와도 같은 메뉴 항목에 체크한다
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            _ChatContextMenuButton = AttachTitleMenu();
            // Created early so the InitTopMost callback can check the menu item before Loaded.
            // SetOnTitleButton later replaces this instance with one whose events are wired.
            ChatContextMenuManager = new ChatContextMenuMgt(this);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            AttachTitleMenu();
        }

        private Button AttachTitleMenu()
        {
            Button titleButton = (Button)FindResource("TitleButton");
            // FindResource runs again on every template apply, so a menu that is already attached
            // is kept.
            if (titleButton.ContextMenu == null)
            {
                titleButton.ContextMenu = (ContextMenu)FindResource("TitleButtonContextMenu");
            }
            return titleButton;
        }
    }
}
