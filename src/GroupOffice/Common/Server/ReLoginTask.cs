/*
 * Runs re-login on a background worker and hands one shared result to every caller that asked
 * while it ran. ReLoginCommand queues callbacks and starts the worker only when none is running.
 * RunTask logs in, may switch the session back to the earlier host, waits a second, then drains
 * the queue and clears the running flag under the queue lock. CheckConflictSessionCommand compares
 * the current session cookie with an expected id. It answers at once when no re-login is running.
 */
using GroupOffice.Login.TransObject;
using GroupOffice.Properties;
using GroupOffice.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;

namespace GroupOffice.Common.Server
{
    [Obsolete("해당 class가 아닌 ReloginService class 사용 권장")]
    class ReLoginTask
    {
        /// <summary>
        /// The queue and running flag are static, so they are shared across the whole process. Lock
        /// serializes whole login runs, while mQueue guards the queue and the flag.
        /// </summary>
        private static ReLoginTask instance = null;
        private static object Lock = new object();
        private static bool isRuning = false;
        private static Queue<DelegateReLoginTask> mQueue = new Queue<DelegateReLoginTask>();
        public delegate void DelegateReLoginTask(LoginTO result);
        public DelegateReLoginTask mConflictSessionDelegate;

        private BackgroundWorker mWorker;
        /// <summary>
        /// Set by CheckConflictSessionCommand, read and then cleared by CheckConflictSession.
        /// </summary>
        private string checkTargetSessionId;

        private ReLoginTask()
        {

        }

        /// <summary>
        /// Creates the single instance on first call.
        /// </summary>
        public static ReLoginTask GetInstance()
        {
            if (instance == null)
            {
                instance = new ReLoginTask();
            }

            return instance;
        }

        //모든 쿠키가 만료되었을 경우 재로그인(세션이 만료되었을경우 중복 로그인이 발생해서 막음)
        public void ReLoginCommand(DelegateReLoginTask delegateLogin)
        {
            // 대기열과 isRuning 은 RunTask 의 결과 전달과 같은 lock 안에서만 바꾼다
            lock (mQueue)
            {
                mQueue.Enqueue(delegateLogin);

                if (Logger.isDebug())
                    Logger.writeDebug("ReloginTask/ReLoginCommand EnqueueCount=", mQueue.Count.ToString());

                // Only the first request in a burst starts a worker. Later requests just wait in
                // the queue for the same result.
                if (!isRuning)
                {
                    isRuning = true;
                    mWorker = new BackgroundWorker();
                    mWorker.WorkerReportsProgress = true;
                    mWorker.DoWork += RunTask;
                    mWorker.ProgressChanged += progressChanged;
                    mWorker.RunWorkerCompleted += CommandTaskComplete;
                    mWorker.RunWorkerAsync();
                }
            }
        }

        public void CheckConflictSessionCommand(string sessionId, DelegateReLoginTask delegateLogin)
        {
            checkTargetSessionId = sessionId;
            mConflictSessionDelegate = delegateLogin;
            // While a re-login is running, the delegate is only stored and is not invoked here.
            if (!isRuning)
            {
                mConflictSessionDelegate(CheckConflictSession());
            }
        }

        private void RunTask(object sender, DoWorkEventArgs e)
        {
            if (Logger.isDebug())
                Logger.writeDebug("ReloginTask/RunTask ");

            lock (Lock)
            {
                // WasHost is pointed at the configured host for the login. If the host was
                // different before, SessionSwitchToServer sets it back to the earlier host.
                string preHost = ApplicationCommonData.data.WasHost;
                ApplicationCommonData.data.WasHost = ApplicationConfigData.GetConfig().GetHost();
                LoginTO loginResult = LoginToServer();
                // When the host changed, the result reports the session switch's code and message
                // instead of the login's.
                if (preHost != null && !preHost.Equals(ApplicationCommonData.data.WasHost))
                {
                    SessionSwitchTO sessionResult = SessionSwitchToServer(preHost);
                    loginResult.code = sessionResult.code;
                    loginResult.message = sessionResult.message;
                }
                System.Threading.Thread.Sleep(1000);

                // 프로세스 수행후 event queue 확인
                lock (mQueue)
                {
                    // The count is read once under the lock, and each queued callback is invoked
                    // on the worker thread with the same result.
                    int queueCount = mQueue.Count;

                    if (Logger.isDebug())
                        Logger.writeDebug("ReloginTask/Runtask Complete Sleep with Delegate Count = " + queueCount);

                    for (int i = 0; i < queueCount; i++)
                    {

                        if (Logger.isDebug())
                            Logger.writeDebug("ReloginTask/Runtask Complete Delegate " + i);

                        DelegateReLoginTask delegateLogin = mQueue.Dequeue();
                        delegateLogin(loginResult);
                    }

                    // Clearing the flag inside the queue lock means any request queued after this
                    // point starts a fresh worker rather than being stranded.
                    isRuning = false;
                }
            }
        }

        private void progressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Passes the progress report's UserState, cast to LoginTO, to the stored conflict
            // delegate.
            mConflictSessionDelegate(e.UserState as LoginTO);
        }

        protected void CommandTaskComplete(object sender, RunWorkerCompletedEventArgs e)
        {

        }

        private LoginTO CheckConflictSession()
        {
            LoginTO result = new LoginTO();
            result.code = GOExCode.SUCCESS;

            string sessionId = CookieManager.getCurrentCookieSessionID();

            // Success is reported unless a non-empty current cookie id differs from the expected
            // one, which gives ERR_CONFICT_SESSION.
            if (sessionId != string.Empty)
            {
                if (!sessionId.Equals(checkTargetSessionId))
                {
                    if (Logger.isInfo()) Logger.writeInfo("CheckConflictSession/OtherPCClient Connected!");
                    result.code = GOExCode.ERR_CONFICT_SESSION;
                }
            }

            checkTargetSessionId = "";

            return result;
        }

        private LoginTO LoginToServer()
        {
            if (Logger.isInfo()) Logger.writeInfo("ReLoginTask/LoginToServer()");

            LoginTO result;
            try
            {
                ServerData serverData = new ServerData();

                // SSO login sends the --sso-key start argument as authKey. Otherwise the
                // configured user, password and company are posted.
                if (ApplicationCommonData.data.functionPolicy.UseSSOLogin)
                {
                    var AUTH_KEY = ApplicationCommonData.data.StartArgument.ArgumentDictionary["--sso-key"];
                    result = serverData.PostSyncCommand<LoginTO>(UrlManager.GetServerContext() + UrlManager.URL_SSO_LOGIN + "?authKey=" + AUTH_KEY, (BaseReqTransObject)null);
                }
                else
                {
                    LoginReqTO loginReq = new LoginReqTO();
                    loginReq.username = ApplicationConfigData.GetConfig().GetUserID();
                    loginReq.password = ApplicationConfigData.GetConfig().GetPassword();
                    loginReq.companyId = ApplicationConfigData.GetConfig().GetCompanyId();
                    loginReq.IsQueryString = false;
                    serverData.SetUseSSL(ApplicationCommonData.data.IsHttps);
                    serverData.SetGOKeep(true);
                    serverData.SetIgnoreSSL(ApplicationCommonData.data.IgnoreSSL);
                    result = serverData.PostSyncCommand<LoginTO>(UrlManager.GetServerContext() + UrlManager.URL_LOGIN + "?lang=" + LocaleUtil.GetLocaleStringToLogin(), loginReq);
                }

                if (Logger.isDebug()) Logger.writeDebug("ReLoginTask/LoginToServer Complete");
            }
            catch (Exception e)
            {
                Logger.writeError("ReLoginTask/LoginToServer Exception ", e.Message);

                // Any exception becomes an ERR_C_SYSTEM result, so the caller still gets a LoginTO
                // to pass on.
                result = new LoginTO();
                result.code = GOExCode.ERR_C_SYSTEM;
                result.message = Resources.MSG_ERR_SYSTEM;

            }

            return result;
        }

        private SessionSwitchTO SessionSwitchToServer(string preHost)
        {
            if (Logger.isInfo()) Logger.writeInfo("ReLoginTask/SessionSwitchToServer()");

            SessionSwitchTO result;
            try
            {
                string sessionId = CookieManager.getCurrentCookieSessionID();
                CompanyInfo companyInfo = ApplicationCommonData.data.GroupCompany.GetHostInCompanyInfo(preHost);

                ApplicationCommonData.data.WasHost = preHost;

                // The asynchronous PUT is made blocking: the callback stores the response and
                // signals the event, and WaitOne parks this worker thread until then.
                AutoResetEvent waitHandle = new AutoResetEvent(false);
                object _object = null;
                ServerData serverData = new ServerData();
                serverData.SetContentType(ServerData.CONTENTTYPE_FORM_URLENCODE);
                serverData.delegateServerData += (object obj) =>
                {
                    _object = obj;
                    waitHandle.Set();
                };
                serverData.PutAsyncCommand<SessionSwitchTO>(UrlManager.GetServerContext() + UrlManager.URL_TOKENLOGIN, "token=" + sessionId + "&companyId=" + companyInfo.CompanyId);

                Logger.writeDebug("ReloginTask/SessionSwitchToServer CompanyId=", companyInfo.CompanyId);
                waitHandle.WaitOne();

                result = (SessionSwitchTO)_object;
                // On success the current company and user id are switched to the company named in
                // the response.
                if (result.code.Equals(GOExCode.SUCCESS))
                {
                    ApplicationCommonData.data.CurruntCompany.CompanyId = result.data.companyId;
                    CompanyInfo company = ApplicationCommonData.data.GroupCompany.GetCompanyInfo(result.data.companyId);
                    ApplicationCommonData.data.CurruntCompany.CompanyName = company.CompanyName;
                    ApplicationCommonData.data.My.UserId = company.UserId;
                }
            }
            catch (Exception e)
            {
                result = new SessionSwitchTO();
                result.code = GOExCode.ERR_C_SYSTEM;
                result.message = Resources.MSG_ERR_SYSTEM;
                Logger.writeError("ReloginTask/SessionSwitchToServer Exception ", e.Message);
            }


            return result;
        }
    }
}
