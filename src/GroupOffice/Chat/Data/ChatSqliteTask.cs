/*
 * Runs always-on-top reads and writes for a window tag on the shared SqliteTaskMgt queue. Each
 * public call stores a command code and the tag, then pushes the task. worker later opens a
 * ChatSqliteData, runs the matching query and leaves a SqliteResultTO in mResultObject, whose obj
 * is a row count or a changed-row count. A SQLiteException becomes an ERR_C_SQL result carrying
 * the resource message, and the connection is closed whenever it was opened.
 */
using System;
using System.ComponentModel;
using System.Data.SQLite;
using GroupOffice.Common;
using GroupOffice.Common.Sqlite;
using GroupOffice.Util;

namespace GroupOffice.Chat.Data
{
    /// <summary>
    /// 채팅창 항상 위 표시 저장/조회 (결과 obj: int)
    /// </summary>
    class ChatSqliteTask : SqliteTask
    {
        private const int GET_TOPMOST = 1;
        private const int ADD_TOPMOST = 2;
        private const int REMOVE_TOPMOST = 3;

        private const string F_WINDOWTAG = "WINDOWTAG";

        /// <summary>
        /// 결과 obj: 표시되어 있으면 1 이상
        /// </summary>
        public void GetChatTopMost(string windowTag)
        {
            push(GET_TOPMOST, windowTag);
        }

        public void AddChatTopMost(string windowTag)
        {
            push(ADD_TOPMOST, windowTag);
        }

        public void RemoveChatTopMost(string windowTag)
        {
            push(REMOVE_TOPMOST, windowTag);
        }

        /// <summary>
        /// Stores what worker will read before pushing, so the command and tag are in place when
        /// the queue runs the task.
        /// </summary>
        private void push(int command, string windowTag)
        {
            mCommand = command;
            mParamMap.Add(F_WINDOWTAG, windowTag);
            SqliteTaskMgt.getInstance().push(this);
        }

        public override void worker(Object sender, DoWorkEventArgs e)
        {
            SqliteResultTO resultData = new SqliteResultTO();
            // Starts as success. A command code that matches no case leaves obj null and the code
            // still success.
            resultData.code = GOExCode.SUCCESS;

            ChatSqliteData sqliteObject = null;
            try
            {
                // Opened inside the try, so a SQLiteException thrown while opening also becomes an
                // error result.
                sqliteObject = new ChatSqliteData();
                string windowTag = mParamMap[F_WINDOWTAG] as string;
                switch (mCommand)
                {
                    case GET_TOPMOST:
                        resultData.obj = sqliteObject.getChatTopMost(windowTag);
                        break;
                    case ADD_TOPMOST:
                        resultData.obj = sqliteObject.addChatTopMost(windowTag);
                        break;
                    case REMOVE_TOPMOST:
                        resultData.obj = sqliteObject.removeChatTopMost(windowTag);
                        break;
                }
            }
            catch (SQLiteException ex)
            {
                resultData.code = GOExCode.ERR_C_SQL;
                resultData.message = Properties.Resources.MSG_ERR_SQL;
                Logger.writeError("ChatSqliteTask/worker SQLiteException msg - " + ex.Message + ", Command=" + mCommand);
            }
            finally
            {
                // Null when opening failed, in which case there is nothing to close.
                if (sqliteObject != null)
                    sqliteObject.Close();
            }

            // Set after the finally block, so the result is stored on both the success and the SQL
            // error paths.
            this.mResultObject = resultData;
        }
    }
}
