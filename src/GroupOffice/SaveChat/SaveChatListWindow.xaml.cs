/*
 * Lists saved chats newest first and lets the user open, rename, delete or export the selected
 * one. The list lives in an ObservableCollection bound as DataContext, and RefreshList fills it
 * from a queued SaveChatSqliteTask. Rename and delete write to the database first and, on success,
 * broadcast through SaveChatEventHandler. This window changes its own list only in
 * SaveChat_Notify, so it and any open detail windows apply the same change. The subscription is
 * made in the constructor and removed on Closed.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using GroupOffice.Common;
using GroupOffice.Common.BaseWindow;
using GroupOffice.Common.Sqlite;
using GroupOffice.Config;
using GroupOffice.Define;
using GroupOffice.SaveChat.Data;
using GroupOffice.SaveChat.Model;
using GroupOffice.SaveChat.Worker;

namespace GroupOffice.SaveChat
{
    /// <summary>
    /// 저장한 대화 목록: 열기, 제목 바꾸기, 삭제, 파일로 내보내기. 바뀐 것은 SaveChatEventHandler 의 Notify 로 따라간다
    /// </summary>
    public partial class SaveChatListWindow : BaseWindow
    {
        /// <summary>
        /// Adding, removing or clearing items updates the bound list view, but a changed Title does
        /// not, since the model raises no change events.
        /// </summary>
        private readonly ObservableCollection<SaveChatDetailModel> saveChatList = new ObservableCollection<SaveChatDetailModel>();

        public SaveChatListWindow(Window parent)
        {
            InitializeComponent();
            // Stored so Loaded can place this window beside its parent.
            this.mParentWindow = parent;
            DataContext = saveChatList;
            SaveChatEventHandler.Instance().Notify += SaveChat_Notify;
        }

        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            initializeBaseWindow();
            SetParentWindowSidePosition();
            RefreshList();
        }

        private void BaseWindow_Closed(object sender, System.EventArgs e)
        {
            SaveChatEventHandler.Instance().Notify -= SaveChat_Notify;
        }

        protected override void SetOnTitleCenter(ContentPresenter presenter)
        {
            SetTitleText("Saved chats", presenter);
        }

        public void RefreshList()
        {
            SaveChatSqliteTask task = new SaveChatSqliteTask();
            task.delegateTaskComplete += delegate (object obj)
            {
                SqliteResultTO result = obj as SqliteResultTO;
                if (!GOExCode.SUCCESS.Equals(result.code))
                {
                    GOMsgBox.Show(result.message, this);
                    return;
                }
                // The whole collection is replaced, in the order the query returned.
                saveChatList.Clear();
                foreach (SaveChatDetailModel item in (List<SaveChatDetailModel>)result.obj)
                {
                    saveChatList.Add(item);
                }
            };
            task.GetSaveChatList();
        }

        private void SaveChat_Notify(SaveChatEventEntity obj)
        {
            if (obj.Action == SaveChatEventEntity.EventType.DELETE)
            {
                // An id not found in the list is ignored.
                SaveChatDetailModel item = FindItem((string)obj.Param);
                if (item != null)
                {
                    saveChatList.Remove(item);
                }
            }
            else if (obj.Action == SaveChatEventEntity.EventType.TITLE_UPDATE)
            {
                Hashtable param = (Hashtable)obj.Param;
                SaveChatDetailModel item = FindItem((string)param["id"]);
                if (item != null)
                {
                    item.Title = (string)param["title"];
                    // Forces the view to re-read Title, which the collection alone would not
                    // report.
                    _SaveChatList.Items.Refresh();
                }
            }
        }

        /// <summary>
        /// Searches in order by string Id and returns the first match, or null if none matches.
        /// </summary>
        private SaveChatDetailModel FindItem(string id)
        {
            foreach (SaveChatDetailModel item in saveChatList)
            {
                if (item.Id == id)
                {
                    return item;
                }
            }
            return null;
        }

        private SaveChatDetailModel SelectedItem()
        {
            return _SaveChatList.SelectedItem as SaveChatDetailModel;
        }

        private void _SaveChatList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SaveChatDetailModel item = SelectedItem();
            // Selecting an item copies its title into the edit box, so Rename starts from the
            // current name.
            _TitleBox.Text = item == null ? "" : item.Title;
        }

        private void _SaveChatList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Open_Click(sender, e);
        }

        private void Open_Click(object sender, RoutedEventArgs e)
        {
            SaveChatDetailModel item = SelectedItem();
            if (item != null)
            {
                SaveChatWindowManager.GetInstance().ShowSaveChatDetailWindow(item.Id);
            }
        }

        private void Rename_Click(object sender, RoutedEventArgs e)
        {
            SaveChatDetailModel item = SelectedItem();
            // The title is trimmed, so "  Notes " becomes "Notes". An empty or all-space title, or
            // no selection, does nothing.
            string title = _TitleBox.Text.Trim();
            if (item == null || title.Length == 0)
            {
                return;
            }

            // The id is captured now, so the callback uses the item that was selected when the
            // request was made.
            string id = item.Id;
            SaveChatSqliteTask task = new SaveChatSqliteTask();
            task.delegateTaskComplete += delegate (object obj)
            {
                SqliteResultTO result = obj as SqliteResultTO;
                if (GOExCode.SUCCESS.Equals(result.code))
                {
                    // The list item is not edited here; the broadcast reaches SaveChat_Notify in
                    // this window and in any open detail window.
                    SaveChatEventHandler.Instance().UpdateTitle(id, title);
                }
                else
                {
                    GOMsgBox.Show(result.message, this);
                }
            };
            task.UpdateSaveChatTitle(id, title);
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            SaveChatDetailModel item = SelectedItem();
            // Any dialog result other than true cancels.
            if (item == null || GOMsgBox.Show(Properties.Resources.LAB_ALIM, "Delete the saved chat \"" + item.Title + "\"?", MsgBoxButtonType.YESNO, this) != true)
            {
                return;
            }

            string id = item.Id;
            SaveChatSqliteTask task = new SaveChatSqliteTask();
            task.delegateTaskComplete += delegate (object obj)
            {
                SqliteResultTO result = obj as SqliteResultTO;
                if (GOExCode.SUCCESS.Equals(result.code))
                {
                    // Removal from the list happens through this broadcast, only after the row is
                    // gone from the database.
                    SaveChatEventHandler.Instance().SaveChatDelete(id);
                }
                else
                {
                    GOMsgBox.Show(result.message, this);
                }
            };
            task.DeleteSaveChat(id);
        }

        private void Export_Click(object sender, RoutedEventArgs e)
        {
            SaveChatDetailModel item = SelectedItem();
            if (item != null)
            {
                // Export goes by id with this window as owner, leaving the content read to
                // SaveChatToFile.
                new SaveChatToFile().SaveChatFileFromID(item.Id, this);
            }
        }
    }
}
