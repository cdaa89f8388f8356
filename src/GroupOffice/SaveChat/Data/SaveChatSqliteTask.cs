/*
 * Queues saved-chat database work: each public method records one command code and its arguments,
 * then pushes this task onto the SqliteTaskMgt queue. worker later opens a SaveChatSqliteData,
 * runs the matching call and closes the connection. It then leaves a SqliteResultTO in
 * mResultObject, which the windows receive through delegateTaskComplete. Each instance carries one
 * command, so callers create a new task per operation.
 */
using System;
using System.ComponentModel;
using System.Data.SQLite;
using System.Globalization;
using GroupOffice.Common;
using GroupOffice.Common.Sqlite;
using GroupOffice.Util;

namespace GroupOffice.SaveChat.Data
{
    /// <summary>
    /// 대화 저장, 목록 (List&lt;SaveChatDetailModel&gt;), 상세 (SaveChatDetailModel), 제목 수정, 삭제
    /// </summary>
    class SaveChatSqliteTask : SqliteTask
    {
        /// <summary>
        /// T is copied as a literal, and the invariant culture keeps digits and separators
        /// independent of the user's locale, with hours on a 24-hour clock.
        /// </summary>
        public const string SAVEAT_FORMAT = "yyyy-MM-ddTHH:mm:ss";

        private const int SAVE_CHAT = 1;
        private const int GET_LIST = 2;
        private const int GET_DETAIL = 3;
        private const int UPDATE_TITLE = 4;
        private const int DELETE_CHAT = 5;

        private const string F_ID = "ID";
        private const string F_TITLE = "TITLE";
        private const string F_SAVEAT = "SAVEAT";
        private const string F_CONTENT = "CONTENT";

        /// <summary>
        /// 대화 내용을 제목과 지금 시각으로 저장. 결과 obj: 새 id
        /// </summary>
        public void SaveChat(string title, string content)
        {
            mCommand = SAVE_CHAT;
            mParamMap.Add(F_TITLE, title);
            // The save time is fixed in local time when SaveChat is called, not when the queued
            // work runs.
            mParamMap.Add(F_SAVEAT, DateTime.Now.ToString(SAVEAT_FORMAT, CultureInfo.InvariantCulture));
            mParamMap.Add(F_CONTENT, content);
            SqliteTaskMgt.getInstance().push(this);
        }

        public void GetSaveChatList()
        {
            mCommand = GET_LIST;
            SqliteTaskMgt.getInstance().push(this);
        }

        /// <summary>
        /// 결과 obj: SaveChatDetailModel (없으면 null)
        /// </summary>
        public void GetSaveChatDetail(string id)
        {
            mCommand = GET_DETAIL;
            mParamMap.Add(F_ID, id);
            SqliteTaskMgt.getInstance().push(this);
        }

        public void UpdateSaveChatTitle(string id, string title)
        {
            mCommand = UPDATE_TITLE;
            mParamMap.Add(F_ID, id);
            mParamMap.Add(F_TITLE, title);
            SqliteTaskMgt.getInstance().push(this);
        }

        public void DeleteSaveChat(string id)
        {
            mCommand = DELETE_CHAT;
            mParamMap.Add(F_ID, id);
            SqliteTaskMgt.getInstance().push(this);
        }

        public override void worker(Object sender, DoWorkEventArgs e)
        {
            SqliteResultTO resultData = new SqliteResultTO();
            resultData.code = GOExCode.SUCCESS;

            SaveChatSqliteData sqliteObject = null;
            try
            {
                sqliteObject = new SaveChatSqliteData();
                string id = mParamMap[F_ID] as string;
                string title = mParamMap[F_TITLE] as string;
                // A command code matching no case leaves obj null while code stays SUCCESS.
                switch (mCommand)
                {
                    case SAVE_CHAT:
                        // obj is the new id as a string; UPDATE_TITLE and DELETE_CHAT instead give
                        // the affected row count as an int.
                        resultData.obj = sqliteObject.saveChat(title, mParamMap[F_SAVEAT] as string, mParamMap[F_CONTENT] as string);
                        break;
                    case GET_LIST:
                        resultData.obj = sqliteObject.getSaveChatList();
                        break;
                    case GET_DETAIL:
                        resultData.obj = sqliteObject.getSaveChatDetail(id);
                        break;
                    case UPDATE_TITLE:
                        resultData.obj = sqliteObject.updateTitle(id, title);
                        break;
                    case DELETE_CHAT:
                        resultData.obj = sqliteObject.deleteSaveChat(id);
                        break;
                }
            }
            catch (SQLiteException ex)
            {
                resultData.code = GOExCode.ERR_C_SQL;
                resultData.message = Properties.Resources.MSG_ERR_SQL;
                Logger.writeError("SaveChatSqliteTask/worker SQLiteException msg - " + ex.Message + ", Command=" + mCommand);
            }
            finally
            {
                // Close runs on success and on error; the null check covers a constructor that
                // threw before an object existed.
                if (sqliteObject != null)
                    sqliteObject.Close();
            }

            // The result is published only after the connection is closed.
            this.mResultObject = resultData;
        }
    }
}
