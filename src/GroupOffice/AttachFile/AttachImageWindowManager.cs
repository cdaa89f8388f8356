/*
 * Finds, opens and closes attached-image windows by a string key stored in each window's Tag. The
 * key is "AIW-" plus the chat type's description plus the chat sequence, and the chat user
 * sequence is appended only for non-room chats. AttachImageWindow sets its own Tag from
 * GetAttachImageWindowUniqueName, so the lookups here match it. ShowAttachImageWindow reuses an
 * open window for a key or creates one, and AllCloseAttachImageWindow closes every window whose
 * tag contains the prefix.
 */
using System;
using System.Linq;

using GroupOffice.Define;
using GroupOffice.attchFile;

namespace GroupOffice.AttachFile{
    class AttachImageWindowManager{
        public static string GetAttachImageWindowUniqueName(ChatType chatType, string chatSeq,string chatUserSeq)
        {
            // Room windows ignore chatUserSeq, so a room has one window whatever user sequence is
            // passed; other chat types get one window per user sequence.
            if (chatType == ChatType.room)
                return "AIW-" + DefineString.GetDescription<ChatType>(chatType) + chatSeq;
            else
                return "AIW-" + DefineString.GetDescription<ChatType>(chatType) + chatSeq + chatUserSeq;
        }
        /// <summary>
        /// Returns true only when a new window had to be created; an existing window is only
        /// brought forward.
        /// </summary>
        internal Boolean ShowAttachImageWindow(System.Windows.Window parent, Chat.Model.ChatWindowDataContext mDataCtx, string chatRoomName,string chatUserSeq)
        {
            Boolean isNew = false;
            AttachImageWindow attImageWindow = GetAttachImageWindow(mDataCtx.mChatType, mDataCtx.ChatSeq, chatUserSeq);
            if (attImageWindow == null)
            {
                isNew = true;
                attImageWindow = new AttachImageWindow(parent,  mDataCtx, mDataCtx.ChatSeq, chatRoomName,chatUserSeq);
                attImageWindow.Show();
                attImageWindow.Focus();
                attImageWindow.Activate();
            }
            else
            {
                // Restores a minimized window before activating it, so the user actually sees it.
                attImageWindow.WindowState = System.Windows.WindowState.Normal;
                attImageWindow.Activate();
                attImageWindow.Focus();
            }
            return isNew;
        }
         
        public static AttachImageWindow GetAttachImageWindow(ChatType chatType,string chatSeq,string chatUserSeq)
        {
            AttachImageWindow result = null;
            // Scans every open application window and returns the first whose Tag text equals the
            // key, or null when none matches.
            foreach (System.Windows.Window w in System.Windows.Application.Current.Windows)
            {
                if (w.Tag != null && w.Tag.ToString().Equals(GetAttachImageWindowUniqueName(chatType, chatSeq, chatUserSeq)))
                {
                    result = (AttachImageWindow)w;
                    break;
                }
            }
            return result;
        }

        public static void AllCloseAttachImageWindow()
        {
            try
            {
                foreach (System.Windows.Window w in System.Windows.Application.Current.Windows)
                {
                    // Matches by substring, so every window whose tag contains the prefix is
                    // closed, whatever chat it belongs to. An exception is logged and ends the
                    // loop, so windows after the failing one stay open.
                    if (w.Tag != null && w.Tag.ToString().Contains("AIW-"))
                    {
                        w.Close();
                    }
                }
            }
            catch (System.Exception e)
            {
                Util.Logger.writeError(new string[] { "AllCloseImageAttachFileWindow Exception "+ e.Message });
            }
        }
    }
}
