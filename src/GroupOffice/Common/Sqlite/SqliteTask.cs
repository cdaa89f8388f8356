using System.Collections;
using System.ComponentModel;

namespace GroupOffice.Common.Sqlite
{
    /// <summary>
    /// SqliteTaskMgt 가 차례로 실행하는 로컬 DB 작업
    /// </summary>
    public abstract class SqliteTask
    {
        public delegate void DelegateTaskComplete(object obj);

        /// <summary>
        /// 작업을 요청한 쪽에 결과 (mResultObject) 전달
        /// </summary>
        public event DelegateTaskComplete delegateTaskComplete;
        /// <summary>
        /// SqliteTaskMgt 에 완료 알림 (다음 작업 실행)
        /// </summary>
        public event DelegateTaskComplete CompleteDelegate;

        protected Hashtable mParamMap = new Hashtable();
        protected int mCommand;
        protected object mResultObject;

        public abstract void worker(object sender, DoWorkEventArgs e);

        public void run()
        {
            BackgroundWorker backgroundWorker = new BackgroundWorker();
            backgroundWorker.DoWork += worker;
            backgroundWorker.RunWorkerCompleted += (sender, e) =>
            {
                if (e.Error != null)
                {
                    Util.Logger.writeError("SqliteTask/run command=" + mCommand + ", Exception " + e.Error.Message);
                    mResultObject = new SqliteResultTO() { code = GOExCode.ERR_C_SQL, message = Properties.Resources.MSG_ERR_SQL };
                }
                if (delegateTaskComplete != null)
                    delegateTaskComplete(mResultObject);
                if (CompleteDelegate != null)
                    CompleteDelegate(mResultObject);
            };
            backgroundWorker.RunWorkerAsync();
        }
    }
}
