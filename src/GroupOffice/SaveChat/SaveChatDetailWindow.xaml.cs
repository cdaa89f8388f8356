/*
 * Shows one saved chat by id. The constructor subscribes to the shared SaveChatEventHandler, and
 * Loaded reads the row through a queued SaveChatSqliteTask and fills in the title, save time and
 * content. Closed unsubscribes so the singleton stops calling into a closed window. Notifications
 * close this window when its chat is deleted and retitle it when its title changes.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;

using GroupOffice.Common;
using GroupOffice.Common.BaseWindow;
using GroupOffice.Common.Sqlite;
using GroupOffice.Config;
using GroupOffice.SaveChat.Data;
using GroupOffice.SaveChat.Model;
using GroupOffice.SaveChat.Worker;

namespace GroupOffice.SaveChat
{
    /// <summary>
    /// 저장한 대화 하나: 제목, 저장 시각, 내용, 파일로 내보내기. 제목 변경과 삭제는 SaveChatEventHandler 의 Notify 로 따라간다
    /// </summary>
    public partial class SaveChatDetailWindow : BaseWindow
    {
        private readonly string id;
        private SaveChatDetailModel detail;
        /// <summary>
        /// Kept from SetOnTitleCenter so later title updates can redraw the same title area.
        /// </summary>
        private ContentPresenter titlePresenter;

        public SaveChatDetailWindow(string id)
        {
            InitializeComponent();
            this.id = id;
            SaveChatEventHandler.Instance().Notify += SaveChat_Notify;
        }

        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            initializeBaseWindow();

            SaveChatSqliteTask task = new SaveChatSqliteTask();
            task.delegateTaskComplete += delegate (object obj)
            {
                SqliteResultTO result = obj as SqliteResultTO;
                if (!GOExCode.SUCCESS.Equals(result.code))
                {
                    GOMsgBox.Show(result.message, this);
                    return;
                }
                // detail stays null until this callback runs, so until then Export_Click and title
                // notifications do nothing.
                detail = (SaveChatDetailModel)result.obj;
                SetTitleText(detail.Title, titlePresenter);
                _SaveAt.Text = detail.SaveAt;
                _Content.Text = detail.Content;
            };
            task.GetSaveChatDetail(id);
        }

        private void BaseWindow_Closed(object sender, System.EventArgs e)
        {
            SaveChatEventHandler.Instance().Notify -= SaveChat_Notify;
        }

        protected override void SetOnTitleCenter(ContentPresenter presenter)
        {
            titlePresenter = presenter;
        }

        private void SaveChat_Notify(SaveChatEventEntity obj)
        {
            if (obj.Action == SaveChatEventEntity.EventType.DELETE)
            {
                // Deletes of other ids are ignored; Param is compared as a string id.
                if (id == (string)obj.Param)
                {
                    Close();
                }
            }
            else if (obj.Action == SaveChatEventEntity.EventType.TITLE_UPDATE)
            {
                Hashtable param = (Hashtable)obj.Param;
                if (id == (string)param["id"] && detail != null)
                {
                    // The cached title is kept in step with the one shown.
                    detail.Title = (string)param["title"];
                    SetTitleText(detail.Title, titlePresenter);
                }
            }
        }

        private void Export_Click(object sender, RoutedEventArgs e)
        {
            if (detail != null)
            {
                // Passes the content and save time already loaded, without another database read.
                new SaveChatToFile().SaveChatFile(detail.Content, detail.SaveAt);
            }
        }
    }
}
