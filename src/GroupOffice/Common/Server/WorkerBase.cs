/*
 * Runs one command, defined by a subclass, on a BackgroundWorker and reports the outcome through
 * CommandComplete, with optional progress through CommandStatus. A subclass starts a run with
 * initCommand, initCommandSingleton or ReCommand. That stores the command number and progress
 * flag, then RunCommand builds a fresh worker wired to excuteCommand. While the work runs, the
 * subclass calls ReportStatus and SetResult. On completion, the stored result gives way to a
 * system error, a cancel or a missing-result code before listeners are called. mResult,
 * mLastReportPercent and mBaseCommandWorker carry state across runs, and RunCommand resets them.
 */
using System.Collections;
using System.ComponentModel;
using GroupOffice.Util;

namespace GroupOffice.Common.Server
{
    /// <summary>
    /// BackgroundWorker 로 command 를 실행하고 결과를 CommandComplete 로 알린다
    /// </summary>
    public abstract class WorkerBase
    {
        public delegate void DelegateCommandComplete(CommandResultTO result);
        public delegate void DelegateCommandStatus(object status);

        /// <summary>
        /// BackgroundWorker raises RunWorkerCompleted through the SynchronizationContext that was
        /// current at RunWorkerAsync, so a run started from the UI thread raises this event on that
        /// thread.
        /// </summary>
        public event DelegateCommandComplete CommandComplete;
        public event DelegateCommandStatus CommandStatus;

        protected Hashtable mParamMap = new Hashtable();
        /// <summary>
        /// Kept after initCommand so ReCommand can repeat the same command; it is also written into
        /// the error log.
        /// </summary>
        protected int mCommand;
        protected BackgroundWorker mBaseCommandWorker;
        /// <summary>
        /// 진행 보고 간격 (%), 0 이면 모두 보고
        /// </summary>
        protected int mReportStatusPercent;

        private CommandResultTO mResult;
        private bool mUseProgress;
        /// <summary>
        /// -1 means no percent has been reported yet in this run, so the first Doing status always
        /// passes the throttle in ReportStatus.
        /// </summary>
        private int mLastReportPercent = -1;

        protected bool isWorkerCancel
        {
            // False before the first run, when no worker exists yet.
            get { return mBaseCommandWorker != null && mBaseCommandWorker.CancellationPending; }
        }

        /// <summary>
        /// Runs on the worker thread. An exception thrown here is reported as ERR_C_SYSTEM with the
        /// exception as obj. Returning without calling SetResult also ends as ERR_C_SYSTEM.
        /// </summary>
        protected abstract void excuteCommand(object sender, DoWorkEventArgs e);

        protected void initCommand(int command)
        {
            initCommand(command, false);
        }

        /// <summary>
        /// The new worker replaces mBaseCommandWorker. A worker that is already running is not
        /// stopped by this.
        /// </summary>
        protected void initCommand(int command, bool useProgress)
        {
            mCommand = command;
            mUseProgress = useProgress;
            RunCommand();
        }

        /// <summary>
        /// 실행 중인 command 가 있으면 새로 실행하지 않는다
        /// </summary>
        protected void initCommandSingleton(int command, bool useProgress)
        {
            // IsBusy stays true from RunWorkerAsync until the completion handler has run.
            if (mBaseCommandWorker != null && mBaseCommandWorker.IsBusy)
            {
                Logger.writeInfo("WorkerBase/initCommandSingleton busy, command=" + command + " ignored");
                return;
            }
            initCommand(command, useProgress);
        }

        /// <summary>
        /// 같은 command 를 다시 실행
        /// </summary>
        protected void ReCommand()
        {
            // Reuses mCommand and mUseProgress from the last initCommand call.
            RunCommand();
        }

        public void CancelCommand()
        {
            if (mBaseCommandWorker != null && mBaseCommandWorker.IsBusy)
            {
                // CancelAsync only sets CancellationPending. excuteCommand must check
                // isWorkerCancel and return, and completion then reports ERR_C_WORK_CANCEL.
                mBaseCommandWorker.CancelAsync();
            }
        }

        public void ClearCommandCompleteDelegate()
        {
            // Drops every subscriber, so a run still in progress finishes without notifying
            // anyone.
            CommandComplete = null;
        }

        protected void SetResult(CommandResultTO result)
        {
            // Called from excuteCommand on the worker thread and read later by the completion
            // handler.
            mResult = result;
        }

        protected CommandResultTO MakeResult(string code, string message, object obj)
        {
            return MakeResult(code, message, null, obj);
        }

        protected CommandResultTO MakeResult(string code, string message, string name, object obj)
        {
            return new CommandResultTO() { code = code, message = message, name = name, obj = obj };
        }

        /// <summary>
        /// Without useProgress the worker is built with WorkerReportsProgress false, and
        /// ReportProgress would throw, so the method returns early.
        /// </summary>
        protected void ReportStatus(int percent, object status)
        {
            if (!mUseProgress)
                return;

            DownUploadStatusInfo info = status as DownUploadStatusInfo;
            // Throttles only Doing statuses with a positive total; other statuses always pass.
            // Example: with mReportStatusPercent 10 and a last report of 20, a current value of 27
            // is skipped (7 < 10), while 30 is reported and becomes the new last value.
            if (info != null && info.status == DownUploadStatus.Doing && mReportStatusPercent > 0 && info.totalSize > 0)
            {
                // Widening to long before multiplying by 100 keeps large sizes from overflowing
                // int.
                int current = (int)((long)info.currentSize * 100 / info.totalSize);
                if (mLastReportPercent >= 0 && current - mLastReportPercent < mReportStatusPercent)
                    return;
                mLastReportPercent = current;
            }
            // 진행 보고는 비동기로 전달된다: 계속 바뀌는 상태 객체는 보고 시점의 값으로 넘긴다
            if (info != null)
            {
                status = new DownUploadStatusInfo() { status = info.status, totalSize = info.totalSize, currentSize = info.currentSize, messageKey = info.messageKey };
            }
            // The caller's percent is passed through unchanged; the computed current value is used
            // only for throttling.
            mBaseCommandWorker.ReportProgress(percent, status);
        }

        private void RunCommand()
        {
            // Clearing the result and the throttle point per run keeps one run's values out of the
            // next.
            mResult = null;
            mLastReportPercent = -1;
            // A new worker per run gets its handlers attached exactly once.
            mBaseCommandWorker = new BackgroundWorker();
            mBaseCommandWorker.WorkerReportsProgress = mUseProgress;
            mBaseCommandWorker.WorkerSupportsCancellation = true;
            mBaseCommandWorker.DoWork += excuteCommand;
            mBaseCommandWorker.ProgressChanged += (sender, e) =>
            {
                // UserState is the status object, or the snapshot made in ReportStatus.
                if (CommandStatus != null)
                    CommandStatus(e.UserState);
            };
            mBaseCommandWorker.RunWorkerCompleted += (sender, e) =>
            {
                // Precedence is exception first, then cancel, then a missing result. A result set
                // by excuteCommand is used only when none of these apply.
                CommandResultTO result = mResult;
                if (e.Error != null)
                {
                    Logger.writeError("WorkerBase/RunWorkerCompleted command=" + mCommand + ", Exception " + e.Error.Message);
                    // The exception itself goes in obj so listeners can inspect it.
                    result = MakeResult(GOExCode.ERR_C_SYSTEM, Properties.Resources.MSG_ERR_SYSTEM, e.Error);
                }
                else if (isWorkerCancel)
                {
                    result = MakeResult(GOExCode.ERR_C_WORK_CANCEL, string.Empty, null);
                }
                else if (result == null)
                {
                    result = MakeResult(GOExCode.ERR_C_SYSTEM, Properties.Resources.MSG_ERR_SYSTEM, null);
                }
                if (CommandComplete != null)
                    CommandComplete(result);
            };
            mBaseCommandWorker.RunWorkerAsync();
        }
    }
}
