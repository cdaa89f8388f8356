/*
 * Keeps one attachment window per chat by tagging each window with a unique name and finding it
 * again by scanning the application's open windows. ShowAttachFileWindow either creates and shows
 * a new window or brings the existing one forward.
 */
using System;

using GroupOffice.Define;

namespace GroupOffice.attchFile
{
    /// <summary>
    /// 파일 함께 보기 창 (대화마다 하나), AttachImageWindowManager 와 같은 방식
    /// </summary>
    public class AttachFileWindowManager
    {
        public static string GetAttachFileWindowUniqueName(ChatType chatType, string chatSeq, string chatUserSeq)
        {
            // Room windows are keyed by type and chatSeq only. Other chat types add chatUserSeq,
            // so one chatSeq can have a separate window per user.
            if (chatType == ChatType.room)
                return "AFW-" + DefineString.GetDescription<ChatType>(chatType) + chatSeq;
            else
                return "AFW-" + DefineString.GetDescription<ChatType>(chatType) + chatSeq + chatUserSeq;
        }

        /// <returns>새로 열었으면 true</returns>
        public Boolean ShowAttachFileWindow(System.Windows.Window parent, Chat.Model.ChatWindowDataContext mDataCtx, string chatRoomName, string chatUserSeq)
        {
            Boolean isNew = false;
            AttachFileWindow attFileWindow = GetAttachFileWindow(mDataCtx.mChatType, mDataCtx.ChatSeq, chatUserSeq);
            if (attFileWindow == null)
            {
                isNew = true;
                attFileWindow = new AttachFileWindow(parent, mDataCtx, mDataCtx.ChatSeq, chatRoomName, chatUserSeq);
                attFileWindow.Show();
                attFileWindow.Focus();
                attFileWindow.Activate();
            }
            else
            {
                // Restores a minimized window before activating it.
                attFileWindow.WindowState = System.Windows.WindowState.Normal;
                attFileWindow.Activate();
                attFileWindow.Focus();
            }
            return isNew;
        }

        public static AttachFileWindow GetAttachFileWindow(ChatType chatType, string chatSeq, string chatUserSeq)
        {
            AttachFileWindow result = null;
            foreach (System.Windows.Window w in System.Windows.Application.Current.Windows)
            {
                // Returns the first window whose Tag matches. The cast relies on only
                // AttachFileWindow carrying an AFW- name.
                if (w.Tag != null && w.Tag.ToString().Equals(GetAttachFileWindowUniqueName(chatType, chatSeq, chatUserSeq)))
                {
                    result = (AttachFileWindow)w;
                    break;
                }
            }
            return result;
        }
    }
}
