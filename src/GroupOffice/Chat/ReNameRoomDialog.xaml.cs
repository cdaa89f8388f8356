/*
 * Dialog for renaming a chat room, with the name bound through RoomNameContext and a counter
 * showing length out of 50. Confirm or Enter rejects blank names, then sends the rename command.
 * The server reply closes the dialog with DialogResult true whether or not it succeeded. Only on
 * success is roomName set and the recent chat page refreshed, so callers must check roomName as
 * well. Cancel and Escape close with false.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using GroupOffice.Common.BaseWindow;
using GroupOffice.Properties;
using GroupOffice.Util;
using GroupOffice.Config;
using GroupOffice.Chat.Worker;
using GroupOffice.Common;
using GroupOffice.Define;
using System.Windows.Input;

namespace GroupOffice.Chat {
    public partial class ReNameRoomDialog : BaseWindow {

        public string roomName = String.Empty;
        RoomNameContext dataContext = new RoomNameContext();

        String userSeq = String.Empty;
        String chatSeq = String.Empty;
        ChatType chatType;

        //생성자.
        public ReNameRoomDialog(String existRoomName, String userSeq, String chatSeq, ChatType chatType) {

            //기존 방 이름.
            if (existRoomName.Length > 50)
                existRoomName = StringUtil.ellipsis(existRoomName, 47);

            // A 60-character name exceeds 50 and is shortened by StringUtil.ellipsis with 47; a
            // 50-character name is kept unchanged.
            dataContext.RoomName = existRoomName;
            this.userSeq = userSeq;
            this.chatSeq = chatSeq;
            this.chatType = chatType;

            InitializeComponent();
        }

        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            initializeBaseWindow();
            DisableMaximizeButton();
            Icon = ImageUtil.IconToBitmapFram(Properties.Resources.icon32, 0);
            // Bindings to RoomName take effect only once DataContext is set here, after the window
            // has loaded.
            this.DataContext = this.dataContext;

            // The counter starts from the possibly shortened name; after that, the text-changed
            // handler keeps it current.
            setRoomNameLengthText(dataContext.RoomName.Length);
            SetParentWindowCenterPosition();
        }

        #region Method Override

        protected override void SetOnTitleLeft(ContentPresenter presenter) {
            SetTitleText(Properties.Resources.LAB_ROOM_RENAME_TITLE, presenter);
        }

        #endregion

        private void _Confirm_Click(object sender, RoutedEventArgs e)
        {
            // Trimming means a name of only spaces is rejected with a message, and the dialog
            // stays open.
            if (dataContext.RoomName.Trim().Length == 0)
            {
                GOMsgBox.Show(Properties.Resources.LAB_NEED_ROOMNAME, this);
                return;
            }

            SetRoomName();
        }

        private void _Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        protected override void EscCloseEvent(object sender, KeyEventArgs e)
        {
            DialogResult = false;
        }

        private void _Host_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter applies the same blank-name check as the Confirm button before sending.
            if (e.Key == Key.Return)
            {
                if (dataContext.RoomName.Trim().Length == 0)
                {
                    GOMsgBox.Show(Properties.Resources.LAB_NEED_ROOMNAME, this);
                    return;
                }

                SetRoomName();
            }
        }

        private void SetRoomName()
        {
            ChatWorker chatWorker = new ChatWorker();

            if (chatWorker != null)
            {
                chatWorker.ClearCommandCompleteDelegate();
            }

            chatWorker = new ChatWorker();
            // This delegate runs when the server answers. Each branch sets DialogResult, which
            // closes the dialog.
            chatWorker.CommandComplete += delegate (CommandResultTO resultSet)
            {
                CommandResultTO serverResult = resultSet;

                if (serverResult.code.Equals(GOExCode.SUCCESS))
                {
                    // The refresh key is chatType's string form followed directly by chatSeq.
                    ChatEventHandler.Instance().notyReflashRecentChatPage(chatType + chatSeq);
                    if (Logger.isDebug()) Logger.writeDebug("ReNameRoomDialog/SetRoomName CommandResultTO[" + serverResult.ToString() + "]");
                    // The stored name is the text as entered, untrimmed.
                    this.roomName = dataContext.RoomName;
                    DialogResult = true;
                }
                else
                {
                    if (Logger.isDebug()) Logger.writeDebug("ReNameRoomDialog/SetRoomName CommandResultTO[" + serverResult.ToString() + "]");
                    // A failed rename also closes with true and leaves roomName unchanged.
                    DialogResult = true;
                }
            };

            chatWorker.SetRoomReNameCommand(chatSeq, dataContext.RoomName, userSeq, chatType);
        }

        private void _RoomName_TextChangeEvent(object sender, TextChangedEventArgs e)
        {
            setRoomNameLengthText(((TextBox)sender).Text.Length);
        }

        private void setRoomNameLengthText(int currentLength)
        {
            // For example, 12 typed characters show "12/50"; the length counts spaces.
            TextLength.Text = currentLength + "/50";
        }

    }

    /// <summary>
    /// Bindable holder for the edited room name. Every set raises PropertyChanged for RoomName,
    /// even when the value is unchanged.
    /// </summary>
    public class RoomNameContext : DataContextBase
    {
        private string roomName = "";

        public string RoomName
        {
            get { return roomName; }
            set { roomName = value; OnPropertyChanged("RoomName"); }
        }
    }
}
