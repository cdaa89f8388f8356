/*
 * Queues window-size reads and writes for a window identity onto the shared SQLite task manager.
 * When the manager runs the task, it performs the chosen database call and stores the result. A
 * public method records the command and its parameters in base-class fields, then pushes this
 * task. worker later switches on that command, calls BaseWindowSqliteData and wraps the outcome
 * with a status code.
 */
using System;
using System.ComponentModel;
using System.Data.SQLite;

using GroupOffice.Common.Sqlite;
using GroupOffice.Util;

namespace GroupOffice.Common.BaseWindow.Data
{
    class BaseWindowSqliteTask : SqliteTask
    {
        /// <summary>
        /// Command codes set by the public methods and matched in worker's switch.
        /// </summary>
        private const int SAVE_WINDOWINFO = 1;
        private const int GET_WINDOWINFO = 2;

        /// <summary>
        /// Keys shared by the public methods that fill mParamMap and by worker, which reads the
        /// values back as strings.
        /// </summary>
        private const string F_IDENTITY = "IDENTITY";
        private const string F_WIDTH = "WIDTH";
        private const string F_HEIGHT = "HEIGHT";
        

        public void SaveWindowSize(string indentity, double width, double height)
        {
            mCommand = SAVE_WINDOWINFO;

            mParamMap.Add(F_IDENTITY, indentity);
            // Sizes are formatted with the current culture and reach saveWindowSize as strings.
            mParamMap.Add(F_WIDTH, width.ToString());
            mParamMap.Add(F_HEIGHT, height.ToString());
            

            SqliteTaskMgt.getInstance().push(this);
        }

        public void GetWindowSize(string indentity)
        {
            mCommand = GET_WINDOWINFO;

            mParamMap.Add(F_IDENTITY, indentity);
            SqliteTaskMgt.getInstance().push(this);
        }

        public override void worker(Object sender, DoWorkEventArgs e)
        {
            BaseWindowSqliteData sqliteObject = new BaseWindowSqliteData();
            SqliteResultTO resultData = new SqliteResultTO();
            // Starts as success, so a command matching neither case reports success with obj
            // unset.
            resultData.code = GOExCode.SUCCESS;

            try
            {
                switch (mCommand)
                {
                    case SAVE_WINDOWINFO:
                        resultData.obj = sqliteObject.saveWindowSize(mParamMap[F_IDENTITY] as string, mParamMap[F_WIDTH] as string, mParamMap[F_HEIGHT] as string);
                        break;
                    case GET_WINDOWINFO:
                        resultData.obj = sqliteObject.getWindowSize(mParamMap[F_IDENTITY] as string);
                        break;
                }
            }
            catch (SQLiteException ex)
            {
                // SQL and null-reference failures both become ERR_C_SQL with the same message. Any
                // other exception escapes worker after the finally block closes the connection,
                // and mResultObject is left unset.
                resultData.code = GOExCode.ERR_C_SQL;
                resultData.message = Properties.Resources.MSG_ERR_SQL;

                Logger.writeError("BaseWindowSqliteTask/worker SQLiteException msg - " + ex.Message + ", Source=" + ex.Source + ", Command=" + mCommand);
            }
            catch (NullReferenceException ex)
            {
                resultData.code = GOExCode.ERR_C_SQL;
                resultData.message = Properties.Resources.MSG_ERR_SQL;

                Logger.writeError("BaseWindowSqliteTask/worker Command=" + mCommand + ", NullReferenceException msg - " + ex.Message + ", Source=" + ex.Source);
            }
            finally
            {
                sqliteObject.Close();
            }

            this.mResultObject = resultData;
        }
    }
}
