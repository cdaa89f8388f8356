/*
 * Checks whether the server session is still alive. SessionChecker runs one alive request on the
 * ServerWorkerBase background path. It can answer from a five-minute cache of the last success,
 * and it treats an unauthenticated reply as success after copying the stored cookies into the
 * application cookie store. SessionCheckerTask serializes these checks: callers queue a callback,
 * a BackgroundWorker is started only while isRuning is clear, and every callback still queued when
 * that worker finishes receives the same AliveTO.
 */
using System;
using System.Collections.Generic;

using System.Windows;
using System.ComponentModel;
using System.Net;
using System.Collections;

using GroupOffice.Util;
using GroupOffice.Common;
using GroupOffice.Common.Server;
using GroupOffice.Login.TransObject;

namespace GroupOffice.Login.Worker
{
    /// <summary>
    /// SessionChecker
    /// alive 체크를 이용하거나, SessionCheckerTask를 사용합니다.
    /// </summary>
    class SessionChecker : ServerWorkerBase
    {
        /// <summary>
        /// Sole command id handled by excuteCommand; isAliveCommand passes it to initCommand.
        /// </summary>
        private const int CMD_ISALIVE = 0x01;
        /// <summary>
        /// Set by isAliveCommand before the command starts; true allows checkSessionAlive to answer
        /// from the cache.
        /// </summary>
        private bool cacheUse = true;

        /// <summary>
        /// Static, so it is shared by all SessionChecker instances: the TickCount of the last
        /// success or unauthenticated reply, with 0 meaning none has been recorded yet.
        /// </summary>
        private static long cacheAliveCheckTime;
        public void isAliveCommand(bool cacheUse)
        {
            this.cacheUse = cacheUse;
            initCommand(CMD_ISALIVE);
        }

        protected override void excuteCommand(object sender, DoWorkEventArgs e)
        {
            try
            {
                switch (mCommand)
                {
                    case CMD_ISALIVE:
                        checkSessionAlive();
                        break;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged here; checkSessionAlive sets its own result on each
                // path that returns normally.
                Logger.writeError("SessionChecker/excuteCommand Exception " + ex.Message);
            }
        }

        private void checkSessionAlive()
        {
            //  cacheUse가 설정이 TRUE 이면, 5분이내면 alive 체크를 하지 않고 TRUE 리턴합니다.
            //  사용처에서는 IntervalCheckTime 을 5분 이상으로 설정해 주어야 합니다
            if (cacheUse)
            {
                // Milliseconds since the cached time, computed with int arithmetic on TickCount.
                // Example: a cached value of 1,000,000 and a current value of 1,120,000 give
                // 120,000, which is under 300,000, so SUCCESS is returned without a request. A
                // negative difference or a stored value of 0 forces a real check.
                int tickTime = Environment.TickCount - (int)cacheAliveCheckTime;
                if (cacheAliveCheckTime != 0 && tickTime >= 0 && tickTime < (5 * 60 * 1000))
                {
                    SetResult(MakeResult(GOExCode.SUCCESS, null, null));
                    return;
                }
            }

            Object taskResult = null;

            ServerData serverData = new ServerData();

            Logger.writeInfo("LoginServerData/alive");

            try
            {
                // The request runs synchronously on the worker thread; a thrown exception is kept
                // as the result so SuccessCheckProc judges it like any other reply.
                taskResult = serverData.GetSyncCommand<AliveTO>(UrlManager.GetServerContext() + UrlManager.URL_ALIVE, (BaseReqTransObject)null);
                Logger.writeInfo("LoginServerData/alive [" + taskResult + "]");
            }
            catch(Exception ex)
            {
                taskResult = ex;
            }

            if (SuccessCheckProc(taskResult) == true)
            {
                // Only successful or unauthenticated replies refresh the cache time.
                cacheAliveCheckTime = Environment.TickCount;
                SetResult(MakeResult(GOExCode.SUCCESS, String.Empty, taskResult));
                return;
            }
            else
            {
                BaseTransObject to = taskResult as BaseTransObject;
                // An unauthenticated reply is still reported as SUCCESS with no object, after
                // SetSessionCookie copies the cookies out.
                if (to != null && IsUnAuthenticate(to) == true)
                {
                    cacheAliveCheckTime = Environment.TickCount;
                    SetSessionCookie();
                    SetResult(MakeResult(GOExCode.SUCCESS, null, null));
                    return;
                }

                // The result is not a BaseTransObject, for example a caught exception, so a
                // generic system error is reported.
                if (to == null)
                {
                    SetResult(MakeResult(GOExCode.ERR_C_SYSTEM, Properties.Resources.MSG_ERR_SYSTEM, null));
                    return;
                }
                
                // Otherwise the server's code, message and name are passed through together with
                // the reply object.
                SetResult(MakeResult(to.code, to.message, to.name, taskResult));
                return;
            }
        }

        private void SetSessionCookie()
        {
            // Copies every cookie held for the default server URL in the shared CookieContainer
            // into the WPF process cookie store through Application.SetCookie, using each cookie's
            // string form.
            Uri uri = new Uri(UrlManager.getDefaultServerURL());
            CookieCollection cookies = ApplicationCommonData.data.CookieContainer.GetCookies(uri);
            foreach (Cookie cookie in cookies)
            {
                Logger.writeDebug("NoteMailWindow/SetSessionCookie/cookieName =" + cookie.Name);
                Application.SetCookie(uri, cookie.ToString());
            }
        }
    }

    /// <summary>
    /// 요구사항에 의해 새로 작성 
    /// 이미 완료된 소스가 있어서 UI로직에서 호출이 지점이 다양하여 Singleton 으로 구현함
    /// </summary>
    public class SessionCheckerTask
    {
        /// <summary>
        /// Static lock, held only by RunTask around the check and its one-second pause.
        /// </summary>
        private static Object Lock = new object();
        /// <summary>
        /// True from the moment a worker is started until CommandTaskComplete runs; while it is
        /// set, new requests only join the queue.
        /// </summary>
        private static bool        isRuning = false;
        /// <summary>
        /// Callbacks waiting for the next result; static, so it outlives any single worker.
        /// </summary>
        private static Queue<DelegateSessionCheckerTask> mQueue = new Queue<DelegateSessionCheckerTask>();

        public delegate void DelegateSessionCheckerTask( AliveTO result );

        /// <summary>
        /// Created on the first GetInstance call and returned on every later call.
        /// </summary>
        private static SessionCheckerTask instance;
        /// <summary>
        /// Last result produced by RunTask, handed to every dequeued callback.
        /// </summary>
        private AliveTO mAliveResult = null;

        private SessionCheckerTask() 
        {
        }

        public static SessionCheckerTask GetInstance()
        {
            if (instance == null) 
            {
                instance = new SessionCheckerTask();
            }
            return instance;
        }

        /// <summary>
        /// Queues the callback and starts a worker only when none is running. Example: three calls
        /// made while a check is running leave three callbacks queued, and all three are answered
        /// with that check's result.
        /// </summary>
        public void SessionCheckerCommand( DelegateSessionCheckerTask delegateSessionChecker )
        {
            mQueue.Enqueue(delegateSessionChecker);

            Logger.writeInfo("SessionCheckerTask/SessionCheckerCommand EnqueueCount=" + mQueue.Count);
            if (!isRuning)
            {
                isRuning = true;
                BackgroundWorker worker = new BackgroundWorker();
                worker.DoWork += new DoWorkEventHandler(RunTask);
                worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(CommandTaskComplete);
                worker.RunWorkerAsync();
            }
        }

        private void RunTask(Object sender, DoWorkEventArgs e)
        {
            Logger.writeDebug("SessionCheckerTask/RunTask ");
            lock (Lock)
            {
                mAliveResult = checkSessionAlive();
                // The extra second keeps isRuning set longer, so requests that arrive right after
                // the check still share its result.
                System.Threading.Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// 백그라운드 처리가 완료된 직후 호출 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void CommandTaskComplete(object sender, RunWorkerCompletedEventArgs e)
        {
            // 대기열은 요청한 (UI) 쓰레드에서만: 여기서 멈춤을 알려야 그 사이에 온 요청도 이 결과로 답한다
            isRuning = false;
            DelegateSessionCheckerTask listener;
            // The count is taken once, so only callbacks present at this moment are dequeued, and
            // each receives the same mAliveResult.
            int count = mQueue.Count;
            Logger.writeInfo("SessionCheckerTask/CommandTaskComplete  Delegate Count = " + count);
           
            for (int i = 0; i < count; i++)
            {
                Logger.writeInfo("SessionCheckerTask/CommandTaskComplete Complete Delegate " + i);
                listener = mQueue.Dequeue();
                listener(mAliveResult);
            }
        }


        /// <summary>
        /// SessionChecker를 동기화 하여 한다.. 
        /// </summary>
        private AliveTO checkSessionAlive()
        {
            // Turns the event-driven SessionChecker into a blocking call: this background thread
            // waits on the handle until CommandComplete stores the result and signals.
            System.Threading.AutoResetEvent waitHandle = new System.Threading.AutoResetEvent(false);
            Object oResult = null;

            SessionChecker sessionChecker = new SessionChecker();

            sessionChecker.CommandComplete += new WorkerBase.DelegateCommandComplete((CommandResultTO obj) =>
            {
                oResult = obj;
                waitHandle.Set();
            });
            // Passing false skips the five-minute cache, so every check made through the task asks
            // the server.
            sessionChecker.isAliveCommand(false);

            waitHandle.WaitOne();

            CommandResultTO commandResult = oResult as CommandResultTO;
            // Paths that return no object, such as the unauthenticated or system-error cases, get
            // an AliveTO built from the result's code, name and message.
            if (commandResult.obj == null)
            {
                return new AliveTO() { code = commandResult.code, name = commandResult.name, message = commandResult.message };
            }
            return (AliveTO)commandResult.obj;
        }


    }
}
