/*
 * Links a chat window's context menu to four events that subscribers can handle, and changes which
 * menu items are enabled or visible for each kind of chat. The owner builds it with the window,
 * calls InitializeChatContextMenuEvent once to attach the click handlers, and then subscribes to
 * the events. SetChatContextMenuType and SetTopmostContextMenu then change the menu items
 * directly. All state lives in the window's menu, which every method finds through the parent
 * field and fixed item positions.
 */
namespace GroupOffice.Chat
{
    using GroupOffice;
    using System.Windows;
    using System.Windows.Controls;

    public class ChatContextMenuMgt
    {
        /// <summary>
        /// These are positions in ContextMenu.Items. The menu must hold MenuItems at 0, 1, 2 and 4
        /// and a Separator at 3, or the casts below throw InvalidCastException. A shorter item list
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        private const int BCM_MOSTTOP = 0;
        private const int BCM_SAVECHAT = 1;
        private const int BCM_ROOMNAME = 2;
        private const int BCM_SAPERATOR = 3;
        private const int BCM_EXIT = 4;
        /// <summary>
        /// Set once by the constructor; every method reaches _ChatContextMenuButton's context menu
        /// through it.
        /// </summary>
        private ChatWindow parent;

        /// <summary>
        /// Raised with the clicked MenuItem as sender; subscribers must be attached before the menu
        /// can be clicked, since the event is invoked directly.
        /// </summary>
        public event MenuEvent TopMostEvent;

        public event MenuEvent SaveChatEvent;

        public event MenuEvent SetRoomNameEvent;

        public event MenuEvent ExitEvent;

        public ChatContextMenuMgt(ChatWindow cw)
        {
            this.parent = cw;
        }

        /// <summary>
        /// Each call adds another set of handlers, so calling it twice raises each event twice per
        /// click. Index 3, the separator, gets no handler.
        /// </summary>
        public void InitializeChatContextMenuEvent()
        {
            ((MenuItem) this.parent._ChatContextMenuButton.ContextMenu.Items.GetItemAt(BCM_MOSTTOP)).Click += new RoutedEventHandler(this.MostTopContextMenu_Click);
            ((MenuItem) this.parent._ChatContextMenuButton.ContextMenu.Items.GetItemAt(BCM_SAVECHAT)).Click += new RoutedEventHandler(this.SaveChatContextMenu_Click);
            ((MenuItem) this.parent._ChatContextMenuButton.ContextMenu.Items.GetItemAt(BCM_ROOMNAME)).Click += new RoutedEventHandler(this.SetRoomNameContextMenu_Click);
            ((MenuItem) this.parent._ChatContextMenuButton.ContextMenu.Items.GetItemAt(BCM_EXIT)).Click += new RoutedEventHandler(this.ExitContextMenu_Click);
        }

        /// <summary>
        /// Passes the clicked MenuItem on as sender and drops the RoutedEventArgs.
        /// </summary>
        private void MostTopContextMenu_Click(object sender, RoutedEventArgs e)
        {
            this.TopMostEvent(sender);
        }

        private void SaveChatContextMenu_Click(object sender, RoutedEventArgs e)
        {
            this.SaveChatEvent(sender);
        }

        private void SetRoomNameContextMenu_Click(object sender, RoutedEventArgs e)
        {
            this.SetRoomNameEvent(sender);
        }

        private void ExitContextMenu_Click(object sender, RoutedEventArgs e)
        {
            this.ExitEvent(sender);
        }

        /// <summary>
        /// Only sets the check mark on the top-most item; it neither raises TopMostEvent nor
        /// changes the window itself.
        /// </summary>
        public void SetTopmostContextMenu(bool istop)
        {
            ((MenuItem) this.parent._ChatContextMenuButton.ContextMenu.Items.GetItemAt(BCM_MOSTTOP)).IsChecked = istop;
        }

        /// <summary>
        /// A value that matches no branch leaves the menu unchanged. The top-most item is enabled
        /// in every branch. For example, TYPE_MULTIOFF enables top-most and save, disables room
        /// name, and shows the separator and exit item but greys exit out. TYPE_MULTION enables all
        /// of them. TYPE_PUBSUB changes visibility rather than enabled state for save and room
        /// name, and leaves exit's IsEnabled as an earlier call set it.
        /// </summary>
        public void SetChatContextMenuType(ChatContextMenuType type)
        {
            // Both single-chat kinds collapse the separator and exit item. TYPE_SINGLE_FIRST also
            // disables save and room name, as TYPE_MULTI_FIRST does.
            if (type == ChatContextMenuType.TYPE_SINGLE)
            {
                ((MenuItem) this.parent._ChatContextMenuButton.ContextMenu.Items.GetItemAt(BCM_MOSTTOP)).IsEnabled = true;
                ((MenuItem) this.parent._ChatContextMenuButton.ContextMenu.Items.GetItemAt(BCM_SAVECHAT)).IsEnabled = true;
                ((MenuItem) this.parent._ChatContextMenuButton.ContextMenu.Items.GetItemAt(BCM_ROOMNAME)).IsEnabled = true;
                ((Separator) this.parent._ChatContextMenuButton.ContextMenu.Items.GetItemAt(BCM_SAPERATOR)).Visibility = Visibility.Collapsed;
                ((MenuItem) this.parent._ChatContextMenuButton.ContextMenu.Items.GetItemAt(BCM_EXIT)).Visibility = Visibility.Collapsed;
            }
            else if (type == ChatContextMenuType.TYPE_SINGLE_FIRST)
            {
                ((MenuItem) this.parent._ChatContextMenuButton.ContextMenu.Items.GetItemAt(BCM_MOSTTOP)).IsEnabled = true;
                ((MenuItem) this.parent._ChatContextMenuButton.ContextMenu.Items.GetItemAt(BCM_SAVECHAT)).IsEnabled = false;
                ((MenuItem) this.parent._ChatContextMenuButton.ContextMenu.Items.GetItemAt(BCM_ROOMNAME)).IsEnabled = false;
                ((Separator) this.parent._ChatContextMenuButton.ContextMenu.Items.GetItemAt(BCM_SAPERATOR)).Visibility = Visibility.Collapsed;
                ((MenuItem) this.parent._ChatContextMenuButton.ContextMenu.Items.GetItemAt(BCM_EXIT)).Visibility = Visibility.Collapsed;
            }
            else if (type == ChatContextMenuType.TYPE_MULTIOFF)
            {
                ((MenuItem) this.parent._ChatContextMenuButton.ContextMenu.Items.GetItemAt(BCM_MOSTTOP)).IsEnabled = true;
                ((MenuItem) this.parent._ChatContextMenuButton.ContextMenu.Items.GetItemAt(BCM_SAVECHAT)).IsEnabled = true;
                ((MenuItem) this.parent._ChatContextMenuButton.ContextMenu.Items.GetItemAt(BCM_ROOMNAME)).IsEnabled = false;
                ((Separator) this.parent._ChatContextMenuButton.ContextMenu.Items.GetItemAt(BCM_SAPERATOR)).Visibility = Visibility.Visible;
                ((MenuItem) this.parent._ChatContextMenuButton.ContextMenu.Items.GetItemAt(BCM_EXIT)).Visibility = Visibility.Visible;
                ((MenuItem) this.parent._ChatContextMenuButton.ContextMenu.Items.GetItemAt(BCM_EXIT)).IsEnabled = false;
            }
            else if (type == ChatContextMenuType.TYPE_MULTION)
            {
                ((MenuItem) this.parent._ChatContextMenuButton.ContextMenu.Items.GetItemAt(BCM_MOSTTOP)).IsEnabled = true;
                ((MenuItem) this.parent._ChatContextMenuButton.ContextMenu.Items.GetItemAt(BCM_SAVECHAT)).IsEnabled = true;
                ((MenuItem) this.parent._ChatContextMenuButton.ContextMenu.Items.GetItemAt(BCM_ROOMNAME)).IsEnabled = true;
                ((Separator) this.parent._ChatContextMenuButton.ContextMenu.Items.GetItemAt(BCM_SAPERATOR)).Visibility = Visibility.Visible;
                ((MenuItem) this.parent._ChatContextMenuButton.ContextMenu.Items.GetItemAt(BCM_EXIT)).Visibility = Visibility.Visible;
                ((MenuItem) this.parent._ChatContextMenuButton.ContextMenu.Items.GetItemAt(BCM_EXIT)).IsEnabled = true;
            }
            else if (type == ChatContextMenuType.TYPE_MULTI_FIRST)
            {
                ((MenuItem) this.parent._ChatContextMenuButton.ContextMenu.Items.GetItemAt(BCM_MOSTTOP)).IsEnabled = true;
                ((MenuItem) this.parent._ChatContextMenuButton.ContextMenu.Items.GetItemAt(BCM_SAVECHAT)).IsEnabled = false;
                ((MenuItem) this.parent._ChatContextMenuButton.ContextMenu.Items.GetItemAt(BCM_ROOMNAME)).IsEnabled = false;
                ((Separator) this.parent._ChatContextMenuButton.ContextMenu.Items.GetItemAt(BCM_SAPERATOR)).Visibility = Visibility.Visible;
                ((MenuItem) this.parent._ChatContextMenuButton.ContextMenu.Items.GetItemAt(BCM_EXIT)).Visibility = Visibility.Visible;
                ((MenuItem) this.parent._ChatContextMenuButton.ContextMenu.Items.GetItemAt(BCM_EXIT)).IsEnabled = true;
            }
            else if (type == ChatContextMenuType.TYPE_PUBSUB)
            {
                ((MenuItem) this.parent._ChatContextMenuButton.ContextMenu.Items.GetItemAt(BCM_MOSTTOP)).IsEnabled = true;
                ((MenuItem) this.parent._ChatContextMenuButton.ContextMenu.Items.GetItemAt(BCM_SAVECHAT)).Visibility = Visibility.Collapsed;
                ((MenuItem) this.parent._ChatContextMenuButton.ContextMenu.Items.GetItemAt(BCM_ROOMNAME)).Visibility = Visibility.Collapsed;
                ((Separator) this.parent._ChatContextMenuButton.ContextMenu.Items.GetItemAt(BCM_SAPERATOR)).Visibility = Visibility.Visible;
                ((MenuItem) this.parent._ChatContextMenuButton.ContextMenu.Items.GetItemAt(BCM_EXIT)).Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Handler signature for all four menu events; it carries only the clicked item.
        /// </summary>
        public delegate void MenuEvent(object sender);
    }
}
