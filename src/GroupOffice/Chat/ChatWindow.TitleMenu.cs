using System.Windows.Controls;

namespace GroupOffice.Chat
{
    /// <summary>
    /// ChatWindow.xaml 의 TitleButton 리소스는 한 줄 (메뉴를 안에 둘 수 없다): 그 메뉴 (TitleButtonContextMenu) 를
    /// 템플릿이 적용될 때 붙인다. Loaded 의 SetOnTitleButton (ChatContextMenuMgt) 보다 먼저다
    /// </summary>
    public partial class ChatWindow
    {
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            Button titleButton = (Button)FindResource("TitleButton");
            if (titleButton.ContextMenu == null)
            {
                titleButton.ContextMenu = (ContextMenu)FindResource("TitleButtonContextMenu");
            }
        }
    }
}
