/*
 * Reuses one save-chat list window, and one detail window per saved-chat id, inside the WPF
 * application. No separate registry is kept. Windows are found again by scanning
 * Application.Current.Windows for the Tag string built by GetWindowUniqueName. The Get helpers
 * return true only when they had to create a window, so the Show methods either show a new window
 * or restore and focus the one found. AllCloseSaveChatWindow closes every window whose Tag
 * contains "SAVECHAT".
 */
using GroupOffice.Util;
using System;
using System.Windows;

namespace GroupOffice.SaveChat.Worker
{
    class SaveChatWindowManager
    {
        enum WindowType
        {
            SAVECHATLIST,
            SAVECHATDETAIL
        };

        private static SaveChatWindowManager instance;

        private SaveChatWindowManager()
        {
        }

        public static SaveChatWindowManager GetInstance()
        {
            if ( instance == null )
            {
                instance = new SaveChatWindowManager();
            }
            return instance;
        }

        /// <summary>
        /// The list window has one fixed key, "SAVECHATLIST", and ignores id. A detail window for
        /// id "42" gets "SAVECHATDETAIL-42".
        /// </summary>
        private String GetWindowUniqueName( WindowType type, String id )
        {
            if ( type == WindowType.SAVECHATLIST )
            {
                return type.ToString();
            }
            else
            {
                return type.ToString() + "-" + id;
            }
        }

        /// <summary>
        /// refresh only affects a window that already existed. A newly created list window is shown
        /// without calling RefreshList.
        /// </summary>
        public void ShowSaveChatListWindow( Boolean refresh, Window parent )
        {
            SaveChatListWindow win = null;
            if( GetSaveChatListWindow( ref win, parent ) )
            {
                win.Show();
                win.Focus();
                win.Activate();
            }
            else
            {
                if( refresh )
                {
                    win.RefreshList();
                }
                // Restores a minimized window before activating and focusing it.
                win.WindowState = WindowState.Normal;
                win.Activate();
                win.Focus();
            }
        }        

        public void ShowSaveChatDetailWindow(String id )
        {
            SaveChatDetailWindow win = null;
            if (GetSaveChatDetailWindow(ref win, id))
            {
                win.Show();
                win.Focus();
                win.Activate();
            }
            else
            {
                win.WindowState = WindowState.Normal;
                win.Activate();
                win.Focus();
            }
        }

        /// <summary>
        /// win must come in as null. A non-null value would skip creation and return false with the
        /// passed window.
        /// </summary>
        private Boolean GetSaveChatListWindow( ref SaveChatListWindow win, Window parent )
        {
            Boolean result = false;

            foreach ( Window w in Application.Current.Windows )
            {
                // Any window whose Tag text matches is taken. The cast throws InvalidCastException
                // if that window is not a SaveChatListWindow.
                if ( w.Tag != null && w.Tag.ToString().Equals( GetWindowUniqueName( WindowType.SAVECHATLIST, "" ) ) )
                {
                    win = (SaveChatListWindow)w;
                    break;
                }
            }

            if ( win == null )
            {
                win = new SaveChatListWindow( parent );
                win.Tag = GetWindowUniqueName( WindowType.SAVECHATLIST, "" );
                result = true;
            }
            return result;
        }      


        private Boolean GetSaveChatDetailWindow(ref SaveChatDetailWindow win, String id )
        {
            Boolean result = false;

            foreach (Window w in Application.Current.Windows)
            {
                if ( w.Tag != null && w.Tag.ToString().Equals( GetWindowUniqueName( WindowType.SAVECHATDETAIL, id ) ) )
                {
                    win = (SaveChatDetailWindow)w;
                    break;
                }
            }

            if (win == null)
            {
                // Detail windows are keyed by id, so different ids open separate windows and a
                // repeated id brings back the same one.
                win = new SaveChatDetailWindow( id );
                win.Tag = GetWindowUniqueName( WindowType.SAVECHATDETAIL, id );
                result = true;
            }
            return result;
        }

        public static void AllCloseSaveChatWindow()
        {
            try
            {
                foreach ( Window w in Application.Current.Windows )
                {
                    // Contains matches both the list tag and every "SAVECHATDETAIL-" tag. An
                    // exception ends the loop and is only logged, so windows not yet reached stay
                    // open.
                    if ( w.Tag != null && w.Tag.ToString().Contains( "SAVECHAT" ) )
                    {
                        w.Close();
                    }
                }
            }
            catch ( Exception ex )
            {
                Logger.writeError( new string[] { "AllCloseChatWindow Exception " + ex.Message } );
            }

        }
    }
}
