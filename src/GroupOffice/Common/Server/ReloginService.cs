/*
 * Serializes re-login after authentication failures: ReLoginCommand callers are queued, one
 * BackgroundWorker logs in again, and every queued callback receives that single LoginTO. The
 * worker holds Lock for the whole re-login. If the re-login's own request gets a 401,
 * Monitor.IsEntered detects this and the call fails at once instead of queueing behind itself.
 * When the configured host differs from the host in use, the new session is afterwards switched to
 * the previous host's company. A separate check compares the cookie session id with a target id.
 */
using GroupOffice.Login.TransObject;
using GroupOffice.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;

namespace GroupOffice.Common.Server
{
    class ReloginService
    {
        private static ReloginService instance;
        private static object Lock = new Object();

        /// <summary>
        /// Read and written under lock(mQueue); true from worker start until every queued callback
        /// has been called.
        /// </summary>
        private static bool isRuning = false;
        private static Queue<DelegateReLoginTask> mQueue = new Queue<DelegateReLoginTask>();

        public delegate void DelegateReLoginTask(LoginTO result);
        public DelegateReLoginTask mConflictSessionDelegate;

        private BackgroundWorker mWorker;
        private string checkTargetSessionId;
        
        private ReloginService()
        {
        }

        public static ReloginService GetInstance()
        {            
            if (instance == null)
            {
                instance = new ReloginService();
            }
            return instance;
        }

        public void ReLoginCommand(DelegateReLoginTask delegateLogin)
        {
            // 재로그인 요청 자체가 인증 실패 (401) 면 다시 재로그인을 기다리지 않는다: worker 가 자신을 기다리게 된다
            if (Monitor.IsEntered(Lock))
            {
                // This reaches Relogin, which wraps it as "Relogin Failed"; RunTask then gives
                // ERR_C_SYSTEM to all waiting callers.
                throw new System.Net.WebException(Properties.Resources.MSG_ERR_AUTH_FAIL);
            }

            // 대기열과 isRuning 은 RunTask 의 결과 전달과 같은 lock 안에서만 바꾼다
            lock (mQueue)
            {
                mQueue.Enqueue(delegateLogin);

                if (Logger.isDebug())
                {
                    Logger.writeDebug("ReloginService/ReLoginCommand EnqueueCount=" + mQueue.Count);
                }

                // Only the first caller starts a worker; callers arriving while it runs wait in
                // the queue for the same result. Draining the queue and clearing isRuning happen
                // under this lock, so no callback is left queued with no worker to run it.
                if (isRuning == false)
                {
                    isRuning = true;
                    mWorker = new BackgroundWorker();
                    mWorker.WorkerReportsProgress = true;
                    mWorker.DoWork += new DoWorkEventHandler(RunTask);
                    mWorker.ProgressChanged += progressChanged;
                    mWorker.RunWorkerCompleted += CommandTaskComplete;
                    
                    mWorker.RunWorkerAsync();
                }
            }
        }

        private void RunTask(object sender, DoWorkEventArgs e)
        {
            if (Logger.isDebug())
            {
                Logger.writeDebug("ReloginTask/RunTask ");
            }

            lock (Lock)
            {
                LoginTO result = new LoginTO();

                try
                {
                    string preHost = ApplicationCommonData.data.WasHost;
                    // Re-login targets the configured host; if Relogin throws, WasHost stays on
                    // that host.
                    ApplicationCommonData.data.WasHost = ApplicationConfigData.GetConfig().GetHost();

                    result = Relogin();
                    // Example: with previous host A and configured host B, login happens on B,
                    // then SessionSwitchToServer moves the session to A's company. A null previous
                    // host skips the switch.
                    if (preHost != null && preHost.Equals(ApplicationCommonData.data.WasHost) == false)
                    {
                        SessionSwitchToServer(preHost);
                    }
                }
                catch (Exception ex)
                {
                    Logger.writeError("ReloginService/RunTask Exception " + ex.Message + (ex.StackTrace));
                    result.code = GOExCode.ERR_C_SYSTEM;
                    result.message = Properties.Resources.MSG_ERR_SYSTEM;
                }

                // Every queued caller waits this extra second before its callback runs.
                Thread.Sleep(1000);

                lock (mQueue)
                {
                    // Dequeues exactly the entries present now; callbacks run on the worker thread
                    // while both locks are held.
                    int count = mQueue.Count;

                    if (Logger.isDebug())
                    {
                        Logger.writeDebug("ReloginService/Runtask Complete Sleep with Delegate Count = " + count);
                    }
                    for (int i = 0; i < count; i++)
                    {
                        if (Logger.isDebug())
                        {
                            Logger.writeDebug("ReloginService/Runtask Complete Delegate " + i);
                        }

                        DelegateReLoginTask task = mQueue.Dequeue();

                        task(result);
                    }

                    isRuning = false;
                }
            }
        }

        public void CheckConflictSessionCommand(string sessionId, DelegateReLoginTask delegateLogin)
        {
            checkTargetSessionId = sessionId;
            mConflictSessionDelegate = delegateLogin;

            // While a re-login is running, no check is made here and the delegate is not called.
            if (isRuning == false)
            {
                mConflictSessionDelegate(CheckConflictSession());
            }            
        }

        void progressChanged(Object sender, ProgressChangedEventArgs e)
        {
            mConflictSessionDelegate(e.UserState as LoginTO);
        }

        protected void CommandTaskComplete(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        private LoginTO Relogin()
        {
            try
            {
                Server.Restful.RestfulService restfulService = new Server.Restful.RestfulService();
                               
                if(ApplicationCommonData.data.functionPolicy.UseSSOLogin)
                {                    
                    // SSO mode logs in again with the key passed at start-up under "--sso-key"
                    // instead of stored credentials.
                    String ssoKey = ApplicationCommonData.data.StartArgument.ArgumentDictionary["--sso-key"];
                    return restfulService.POST<LoginTO>(UrlManager.GetServerContext() + UrlManager.URL_SSO_LOGIN + "?authKey=" + ssoKey);
                }
                else
                {
                    LoginReqTO loginTO = new LoginReqTO();
                    loginTO.username = ApplicationConfigData.GetConfig().GetUserID();
                    loginTO.password = ApplicationConfigData.GetConfig().GetPassword();
                    loginTO.companyId = ApplicationConfigData.GetConfig().GetCompanyId();

                    Restful.GORestRequest request;
                    request = new Restful.GORestRequest(UrlManager.GetServerContext() + UrlManager.URL_LOGIN + "?lang=" + LocaleUtil.GetLocaleStringToLogin(), RestSharp.Method.POST);
                    request.AddHeader("GO-Keep", "Authentication");
                    request.AddJsonBody(loginTO);

                    // A 401 here reaches ReLoginCommand on this worker thread, which throws
                    // because Lock is held.
                    return restfulService.Execute<LoginTO>(request, 0);
                }
            }
            catch (Exception e)
            {
                // Every failure, including that rejection, leaves as a WebException carrying the
                // cause.
                throw new System.Net.WebException("Relogin Failed", e);
            }
        }

        private void SessionSwitchToServer(string preHost)
        {
            SessionSwitchTO sessionSwitchTO = new SessionSwitchTO();
            try
            {
                string currentSessionID = CookieManager.getCurrentCookieSessionID();
                CompanyInfo preCompanyInfo = ApplicationCommonData.data.GroupCompany.GetHostInCompanyInfo(preHost);

                // WasHost returns to the previous host before the token login is posted.
                ApplicationCommonData.data.WasHost = preHost;

                Restful.RestfulService restfulService = new Restful.RestfulService();
                // The current session cookie id is sent as the token, together with the previous
                // host's company id.
                sessionSwitchTO = restfulService.POST<SessionSwitchTO>(UrlManager.GetServerContext() + UrlManager.URL_TOKENLOGIN + "?token=" + currentSessionID + "&companyId=" + preCompanyInfo.CompanyId);

                // The current company and user id come from the company the server answers with.
                ApplicationCommonData.data.CurruntCompany.CompanyId = sessionSwitchTO.data.companyId;

                CompanyInfo afterCompanyInfo = ApplicationCommonData.data.GroupCompany.GetCompanyInfo(sessionSwitchTO.data.companyId);

                ApplicationCommonData.data.CurruntCompany.CompanyName = afterCompanyInfo.CompanyName;
                ApplicationCommonData.data.My.UserId = afterCompanyInfo.UserId;
            }
            catch (Exception e)
            {
                throw new System.Net.WebException("SessionSwitchToServer Failed", e);
            }
        }

        private LoginTO CheckConflictSession()
        {
            LoginTO result = new LoginTO();
            result.code = GOExCode.SUCCESS;
            string currentSessionId = CookieManager.getCurrentCookieSessionID();
            
            // Example: target "A" with cookie id "B" reports ERR_CONFICT_SESSION; an empty cookie
            // id, or "A", reports SUCCESS.
            if(currentSessionId != System.String.Empty && !currentSessionId.Equals(checkTargetSessionId))
            {
                if(Logger.isInfo())
                {
                    Logger.writeInfo("CheckConflictSession/OtherPCClient Connected! " + "checkTargetSessionId=" + checkTargetSessionId + ", sessionID=" + currentSessionId);
                }

                result.code = GOExCode.ERR_CONFICT_SESSION;
            }

            // Cleared after each check, so a later check needs a new target from
            // CheckConflictSessionCommand.
            checkTargetSessionId = "";
            return result;
        }
    }
}
