/*
 * Places a chat window beside its parent inside the screen work area. It first tries the right
 * side of the parent with a fixed gap, uses the left side when the right would overflow, and then
 * clamps the left and top edges to the work area. The start location is set to manual so that the
 * computed Left and Top take effect.
 */
using System.Windows;

namespace GroupOffice.Chat
{
    /// <summary>
    /// 채팅창을 부모 창 옆에 (오른쪽, 화면을 넘으면 왼쪽) 둔다
    /// </summary>
    public class ChatWinodwPositionHelper
    {
        public static void SetChatWindowBesideParentWindow(Window parent, Window chatWindow)
        {
            if (parent == null || chatWindow == null)
                return;

            Rect workArea = SystemParameters.WorkArea;
            // Width is NaN when it was never set explicitly, so MinWidth is used for the fit check
            // in that case.
            double width = double.IsNaN(chatWindow.Width) ? chatWindow.MinWidth : chatWindow.Width;
            double left = parent.Left + parent.ActualWidth + ChatWindow.BETEWEEN_PARENTWINDOW_CAHTWINDOW;
            if (left + width > workArea.Right)
            {
                left = parent.Left - width - ChatWindow.BETEWEEN_PARENTWINDOW_CAHTWINDOW;
            }
            if (left < workArea.Left)
            {
                left = workArea.Left;
            }

            double top = parent.Top;
            double height = double.IsNaN(chatWindow.Height) ? chatWindow.MinHeight : chatWindow.Height;
            // A bottom overflow moves the window up until its bottom meets the work area. The top
            // clamp below wins if the window is taller than the work area.
            if (top + height > workArea.Bottom)
            {
                top = workArea.Bottom - height;
            }
            if (top < workArea.Top)
            {
                top = workArea.Top;
            }

            chatWindow.WindowStartupLocation = WindowStartupLocation.Manual;
            chatWindow.Left = left;
            chatWindow.Top = top;
        }
    }
}
