using System.Collections;
using System.ComponentModel;
using System.Threading;

namespace GroupOffice.Common.Sqlite
{
    /// <summary>
    /// SqliteTaskMgt 가 차례로 실행하는 로컬 DB 작업
    /// </summary>
    public abstract class SqliteTask
    {
        public delegate void DelegateTaskComplete(object obj);

        /// <summary>
        /// 작업을 요청한 쪽에 결과 (mResultObject) 전달.
        /// 작업을 push 한 뒤에 붙이는 호출부가 있어 (OrganizationWorker), 결과가 나온 뒤에 붙은 delegate 는 바로 받는다.
        /// </summary>
        public event DelegateTaskComplete delegateTaskComplete
        {
            add
            {
                bool completed;
                lock (mCompleteLock)
                {
                    mTaskComplete += value;
                    completed = mCompleted;
                }
                if (completed)
                    value(mResultObject);
            }
            remove
            {
                lock (mCompleteLock)
                {
                    mTaskComplete -= value;
                }
            }
        }
        /// <summary>
        /// SqliteTaskMgt 에 완료 알림 (다음 작업 실행)
        /// </summary>
        public event DelegateTaskComplete CompleteDelegate;

        private readonly object mCompleteLock = new object();
        private readonly SynchronizationContext mCallerContext = SynchronizationContext.Current;
        private DelegateTaskComplete mTaskComplete;
        private bool mCompleted;

        protected Hashtable mParamMap = new Hashtable();

        private int command;
        /// <summary>
        /// 요청 메소드가 push 전에 정한다: 새 요청이므로 이전 결과는 완료로 보지 않는다
        /// </summary>
        protected int mCommand
        {
            get { return command; }
            set
            {
                lock (mCompleteLock)
                {
                    mCompleted = false;
                }
                command = value;
            }
        }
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
                DelegateTaskComplete taskComplete;
                lock (mCompleteLock)
                {
                    mCompleted = true;
                    taskComplete = mTaskComplete;
                }
                if (taskComplete != null)
                {
                    // 작업을 만든 스레드 (화면이면 UI 스레드) 로 결과를 돌려준다: 앞 작업이 다른 스레드에서 끝나 이어 실행되었어도
                    object result = mResultObject;
                    if (mCallerContext != null && SynchronizationContext.Current != mCallerContext)
                        mCallerContext.Post(state => taskComplete(result), null);
                    else
                        taskComplete(result);
                }
                if (CompleteDelegate != null)
                    CompleteDelegate(mResultObject);
            };
            backgroundWorker.RunWorkerAsync();
        }
    }
}
