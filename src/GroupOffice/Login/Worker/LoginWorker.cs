/*
 * Runs the client's sign-in sequence on a background command worker. Public command methods put
 * parameters into mParamMap and start a command code, and excuteCommand dispatches on that code.
 * Password, delayed, OTP, SSO and certificate logins each authenticate against the server and then
 * meet in GetUserSessionData, which fills the shared application data with the user's companies.
 * From there each step calls the next directly, through organization sync, local cleanup,
 * favorites, push-token flags, XMPP connection, menus and policies, site roots and news; the final
 * step sets the result. Local SQLite tasks report back through callbacks, and an AutoResetEvent
 * wait keeps the chain sequential on the worker thread.
 */
using System;
using System.Threading;
using System.ComponentModel;
using System.Collections;
using System.Security;
using System.Windows;
using System.Web;
using System.Web.Script.Serialization;
using System.Collections.Generic;

using GroupOffice.Common;
using GroupOffice.Common.Server;
using GroupOffice.Common.Sqlite;
using GroupOffice.Common.Server.Restful;

using GroupOffice.Util;
using GroupOffice.Organization.Model;
using GroupOffice.Login.TransObject;
using GroupOffice.Organization.Data;
using GroupOffice.Organization.Worker;
using GroupOffice.Organization.TransObject;
using System.Diagnostics;
using GroupOffice.Main.Model;

using dbg = System.Diagnostics;
using GroupOffice.LinkMenu.TransObject;
using GroupOffice.Service;
using GroupOffice.Notice.TransObject;
using GroupOffice.Member.TransObject;
using GroupOffice.Properties;

namespace GroupOffice.Login.Worker
{
    public class LoginWorker : ServerWorkerBase
    {
        /// <summary>
        /// Command codes stored in mCommand by the command methods and switched on in
        /// excuteCommand; GetApnsUsers and MakeSiteRootOrg also read mCommand so that a member-sync
        /// run ends before the XMPP and news steps.
        /// </summary>
        private const int CMD_LOGIN = 10001;
        private const int CMD_DELAY_LOGIN = 10002;
        private const int CMD_INIT_APP_ACCOUNT = 10005;
        private const int CMD_OTP_LOGIN = 10006;
        private const int CMD_SSO_LOGIN = 10010;
        private const int CMD_CHECK_CERT = 10007;
        private const int CMD_MEMBERSYNC = 10009;

        /// <summary>
        /// Keys into mParamMap: the public command methods write under these keys on the caller's
        /// side, and the step methods read them back on the worker thread.
        /// </summary>
        private const string F_LOGINREQTO = "LOGINREQTO";
        private const string F_SECUREPWD = "SECUREPWD";
        private const string F_OTPLOGINREQTO = "OTPLOGINREQTO";
        private const string F_SSOLOGINREQTO = "SSOLOGINREQTO";
        private const string F_DELAYSEC = "DELAYSEC";
        private const string F_CHECKCERTTO = "CHECKCERTTO";

        /// <summary>
        /// Company configs that were stored locally but are absent from the current session (or not
        /// messenger-accessible); SetCompaniesRevisionToConfigData fills it and
        /// DeleteOrgCompanyData hands it to the local delete task, so the first must run before the
        /// second.
        /// </summary>
        private List<CompanyConfigInfo> removeCompaniesRevision = new List<CompanyConfigInfo>();

        /// <summary>
        /// The password stays a SecureString in the map until LoginToServer runs; it is converted
        /// to a plain string only there, just before the request is sent.
        /// </summary>
        public void loginCommand(LoginReqTO lrto, SecureString securePassword)
        {
            mParamMap.Add(F_LOGINREQTO, lrto);
            mParamMap.Add(F_SECUREPWD, securePassword);

            initCommandSingleton(CMD_LOGIN, true);
        }

        /// <summary>
        /// The LoginReqTO is stored as well as the OTP request, so StartXmppService can later take
        /// the XMPP id from its username rather than from the stored config.
        /// </summary>
        public void otpLoginCommand(OTPLoginReqTO otprto, LoginReqTO lrto)
        {
            mParamMap.Add(F_OTPLOGINREQTO, otprto);
            mParamMap.Add(F_LOGINREQTO, lrto);

            initCommandSingleton(CMD_OTP_LOGIN, true);
        }

        /// <summary>
        /// Takes no parameters: SSOLoginToServer reads the key from the application's start
        /// arguments instead.
        /// </summary>
        public void ssoLoginCommand()
        {
            initCommandSingleton(CMD_SSO_LOGIN, true);
        }

        /// <summary>
        /// Stores the same login parameters as loginCommand plus a countdown length; Delay counts
        /// it down and then runs the normal LoginToServer path.
        /// </summary>
        public void delayLoginCommand(LoginReqTO lrto, SecureString securePassword, int delaySecon)
        {
            mParamMap.Add(F_LOGINREQTO, lrto);
            mParamMap.Add(F_SECUREPWD, securePassword);
            mParamMap.Add(F_DELAYSEC, delaySecon);

            initCommandSingleton(CMD_DELAY_LOGIN, true);
        }

        /// <summary>
        /// Starts a certificate check whose success continues straight into the session and sync
        /// chain without a new password login.
        /// </summary>
        public void CheckCertCommand(CheckCertReqTO certrto) {
            mParamMap.Add(F_CHECKCERTTO, certrto);
            initCommand(CMD_CHECK_CERT, true);
        }

        /// <summary>
        /// Clears the local organization data and config revisions and reports success without
        /// contacting the login endpoints.
        /// </summary>
        public void InitAppAccountInfoCommand()
        {
            initCommand(CMD_INIT_APP_ACCOUNT, false);
        }

        /// <summary>
        /// Re-downloads organization data for an already signed-in user: local tables are wiped
        /// first, then the sync chain runs up to the push-token step.
        /// </summary>
        public void MemberSyncCommand()
        {
            initCommand(CMD_MEMBERSYNC, true);
        }

        /// <summary>
        /// Runs on the background worker thread; each case starts a chain of calls that ends with a
        /// SetResult deeper in the chain, not here.
        /// </summary>
        protected override void excuteCommand(object sender, DoWorkEventArgs e)
        {
            try
            {
                switch (mCommand)
                {
                    case CMD_LOGIN: LoginToServer(); break;
                    // The delay value was boxed into the map as an int by delayLoginCommand, so
                    // the unboxing cast matches that type.
                    case CMD_DELAY_LOGIN: Delay((int)mParamMap[F_DELAYSEC]); break;
                    case CMD_INIT_APP_ACCOUNT: initAppAccountInfo(false); break;
                    case CMD_OTP_LOGIN: OTPLoginToServer(); break;
                    case CMD_SSO_LOGIN: SSOLoginToServer(); break;
                    case CMD_CHECK_CERT: CheckCertToServer( (CheckCertReqTO)mParamMap[F_CHECKCERTTO] ); break;
                    // initAppAccountInfo(false) sets a success result after clearing local data,
                    // then SyncOrganizationChart refills it; GetApnsUsers sets the result again
                    // once the member sync finishes.
                    case CMD_MEMBERSYNC:
                        initAppAccountInfo(false);
                        SyncOrganizationChart();

                        break;
                }
            }
            catch (Exception ex)
            {
                // Only logs: no result is set here, so a failure that escapes a step surfaces only
                // in the log.
                Logger.writeError("LoginWorker/excuteCommand Exception " + ex.Message);
            }
        }

        /// <summary>
        /// Resets the favorite revision number, org revision and sort flag, then deletes every
        /// local organization table; fromLogin picks whether the login chain continues (true) or a
        /// plain success is reported (false).
        /// </summary>
        private void initAppAccountInfo(bool fromLogin)
        {
            Logger.writeInfo("LoginWorker/initAppAccountInfo() fromLogin=" + fromLogin);

            ApplicationConfigData.GetConfig().SetFavoriteRevnum("");
            ApplicationConfigData.GetConfig().ClearOrgRevision();
            ApplicationConfigData.GetConfig().ClearSortFlag();

            // The delete runs asynchronously; the callback stores its result and signals the
            // event. It is subscribed before the task starts, and AutoResetEvent stays signalled,
            // so a callback that fires before WaitOne still releases the wait.
            AutoResetEvent waitHandle = new AutoResetEvent(false);
            object taskResult = null;

            OrganizationSqliteTask task = new OrganizationSqliteTask();
            task.delegateTaskComplete +=
                delegate (object obj)
                {
                    taskResult = obj;
                    waitHandle.Set();
                };
            task.DeleteAllTable();
            waitHandle.WaitOne();

            // On a failed delete this method stops without continuing the chain or setting a
            // success result.
            if (SuccessCheckProc(taskResult))
            {
                if (fromLogin)
                {
                    GetUserSessionData();
                }
                else {
                    SetResult(MakeResult(GOExCode.SUCCESS, string.Empty, null));
                }
            }
        }

        /// <summary>
        /// Counts down one second per step, reporting the remaining seconds as both progress value
        /// and state: sec = 3 reports 3, 2, 1 and logs in after about three seconds; sec &lt;= 0
        /// skips the loop and logs in at once.
        /// </summary>
        private void Delay(int sec)
        {
            for (int i = sec; i > 0; i--)
            {
                // Cancellation is checked every second, so a cancelled countdown returns without
                // logging in.
                if (isWorkerCancel) return;
                mBaseCommandWorker.ReportProgress(i, i);
                Thread.Sleep(1000);
            }

            LoginToServer();
        }

        /// <summary>
        /// True when the server sent version data, unless that data is marked "urgent" and its
        /// version equals the running app's version string. Example: urgent with the same version
        /// gives false; urgent with a different version, or any non-urgent data, gives true.
        /// </summary>
        private bool isAppUpdate(VersionTO param)
        {
            bool result = false;

            if (param.data != null) 
            {
                result = true;

                if (param.data.importance.Equals("urgent")) {
                    if (param.data.version.Equals(ControlUtil.GetAppVersionString()))
                    {
                        result = false;
                    }
                }

            }

            return result;
        }

        /// <summary>
        /// Posts the username and password to the login URL with the locale appended, interprets
        /// the redirect and certificate fields of the reply, and on a plain success continues to
        /// the session step, first wiping local data if a different user signs in.
        /// </summary>
        private void LoginToServer()
        {
            Logger.writeInfo("LoginWorker/LoginToServer()");
            if (isWorkerCancel) return;

            object taskResult = null;
            LoginReqTO param = mParamMap[F_LOGINREQTO] as LoginReqTO;
            SecureString securePassword = mParamMap[F_SECUREPWD] as SecureString;
            try
            {
                param.IsQueryString = false;
                // The plain-text copy lives only in the request object, which the finally block
                // disposes once the request and every step it triggered have finished.
                param.password = StringUtil.convertUnSecureString(securePassword);
                ServerData sd = new ServerData();
                Console.WriteLine("LoginToServer id=" + param.username + ", app_id=" + ApplicationConfigData.GetConfig().GetUserID());
                sd.SetUseSSL(ApplicationCommonData.data.IsHttps);
                sd.SetGOKeep(false);
                sd.SetIgnoreSSL(ApplicationCommonData.data.IgnoreSSL);
                taskResult = sd.PostSyncCommand<LoginTO>(UrlManager.GetServerContext() + UrlManager.URL_LOGIN + "?lang=" + LocaleUtil.GetLocaleStringToLogin(), param);


                // The XMPP domain and host are saved before the redirect and certificate checks,
                // so they are already set when an OTP or certificate result is returned.
                if (SuccessCheckProc(taskResult))
                {
                    ApplicationCommonData.data.Xmpp.XmppDomain = ((LoginTO)taskResult).data.xmppDomain;
                    ApplicationCommonData.data.Xmpp.XmppHost = ((LoginTO)taskResult).data.xmppHost;

                    // A redirect to "/otpLogin" means a second factor is needed: ERR_C_OTP is
                    // returned and the caller is expected to follow with otpLoginCommand.
                    if (((LoginTO)taskResult).data.redirect != null && ((LoginTO)taskResult).data.redirect.Equals("/otpLogin"))
                    {
                        SetResult(MakeResult(GOExCode.ERR_C_OTP, string.Empty, null));
                        return;
                    }

                    // Certificate states: "normal" returns ERR_C_CERT with the reply so a
                    // certificate check can follow; "expireRegist" and "regist" return
                    // ERR_C_CERT_REDIRECT with an expired or missing message. Any other value, or
                    // null, continues to the session step.
                    if (((LoginTO)taskResult).data.certType != null) {
                        if (((LoginTO)taskResult).data.certType.Equals("normal"))
                        {
                            SetResult(MakeResult(GOExCode.ERR_C_CERT, string.Empty, taskResult));
                            return;
                        }
                        else if (((LoginTO)taskResult).data.certType.Equals("expireRegist") )
                        {
                            SetResult(MakeResult(GOExCode.ERR_C_CERT_REDIRECT, Resources.MSG_CERT_EXPIRE, taskResult));
                            return;
                        }
                        else if (((LoginTO)taskResult).data.certType.Equals("regist"))
                        {
                            SetResult(MakeResult(GOExCode.ERR_C_CERT_REDIRECT, Resources.MSG_CERT_NONE, taskResult));
                            return;
                        }
                    }

                    // When the stored user id differs from the name just used, e.g. stored "alice"
                    // and login "bob", local organization data is wiped before the session loads
                    // so another user's cached data is not reused.
                    if (!StringUtil.strEqual(ApplicationConfigData.GetConfig().GetUserID(),param.username) )
                    {
                        initAppAccountInfo(true);
                    }
                    else
                    {
                        GetUserSessionData();
                    }
                }
            }
            catch (GOException e)
            {
                Logger.writeError("LoginWorker/LoginToServer Exception " + e.Message);
                SetResult(MakeResult(e.GoCode, e.GoMessage, null));
                
            }
            catch (Exception e)
            {
                Logger.writeError("LoginWorker/LoginToServer Exception " + e.Message);
                SetResult(MakeResult(GOExCode.ERR_C_SYSTEM, Resources.MSG_ERR_SYSTEM, null));
            }
            finally
            {
                // Runs after the whole chain started in the try has returned, because each step
                // calls the next synchronously.
                param.Dispose();
                GC.Collect();
            }
        }

        /// <summary>
        /// 인증서 체크 & 로그인
        /// </summary>
        /// <param name="certrto"></param>
        private void CheckCertToServer(CheckCertReqTO certrto) {

            Logger.writeInfo("LoginWorker/CheckCertToServer()");
            if (isWorkerCancel) return;
            try
            {
                object taskResult = null;
                certrto.IsQueryString = false;

                ServerData sd = new ServerData();
                taskResult = sd.PostSyncCommand<CheckCertTO>(UrlManager.GetServerContext() + UrlManager.URL_CHECK_CERT, certrto);
                // The direct cast throws if the server call produced anything other than
                // CheckCertTO; the catch below turns that into ERR_C_SYSTEM.
                CheckCertTO certTo = (CheckCertTO)taskResult;

                // Any code other than SUCCESS is passed back unchanged to the caller, together
                // with the missing-certificate message.
                if (certTo.code.Equals(GOExCode.SUCCESS))
                {
                    GetUserSessionData();
                }
                else {
                    SetResult(MakeResult(certTo.code, Resources.MSG_CERT_MISS, null));
                }
            }
            catch (Exception e) {
                Logger.writeError("CheckCertToServer Exception " + e.Message);
                SetResult(MakeResult(GOExCode.ERR_C_SYSTEM, Resources.MSG_ERR_SYSTEM, null));
            }
        }

        /// <summary>
        /// Logs in with the key passed at start-up instead of a password, then stores the XMPP
        /// address and continues to the session step.
        /// </summary>
        private void SSOLoginToServer()
        {
            Logger.writeInfo("LoginWorker/SSOLoginToServer()");
            if (isWorkerCancel) return;

            try
            {
                object taskResult = null;

                ServerData sd = new ServerData();
                // The indexer throws when the start arguments carry no "--sso-key"; the catch
                // reports that as ERR_C_SYSTEM.
                string sso_key = ApplicationCommonData.data.StartArgument.ArgumentDictionary["--sso-key"];
                taskResult = sd.PostSyncCommand<LoginTO>(UrlManager.GetServerContext() + UrlManager.URL_SSO_LOGIN + "?authKey=" + sso_key, (BaseReqTransObject)null);

                // Any non-success reply is relabelled ERR_C_SSO_FAIL before SuccessCheckProc sees
                // it: a GOException gets a new GoCode, a LoginTO a new code. A result of any other
                // type makes the LoginTO cast throw and lands in the catch as ERR_C_SYSTEM.
                if (taskResult.GetType() != typeof(LoginTO)
                    || !((LoginTO)taskResult).code.Equals(GOExCode.SUCCESS)) {
                    Logger.writeInfo("LoginWorker/SSOLoginToServer() ERROR");
                    if (taskResult.GetType() == typeof(GOException)) {
                        ((GOException)taskResult).GoCode = GOExCode.ERR_C_SSO_FAIL;
                    }
                    else {
                        ((LoginTO)taskResult).code = GOExCode.ERR_C_SSO_FAIL;
                    }
                }
                // Only a successful LoginTO gets past this check, so the casts below are guarded.
                if (SuccessCheckProc(taskResult))
                {
                    ApplicationCommonData.data.Xmpp.XmppDomain = ((LoginTO)taskResult).data.xmppDomain;
                    ApplicationCommonData.data.Xmpp.XmppHost = ((LoginTO)taskResult).data.xmppHost;

                    GetUserSessionData();
                }
            }
            catch (Exception e)
            {
                Logger.writeError("LoginWorker/SSOLoginToServer Exception " + e.Message);
                SetResult(MakeResult(GOExCode.ERR_C_SYSTEM, Resources.MSG_ERR_SYSTEM, null));
            }
        }

        /// <summary>
        /// Sends the one-time-password request stored by otpLoginCommand; a non-success reply is
        /// relabelled ERR_C_OTP_FAIL the same way SSO failures are, and success continues to the
        /// session step.
        /// </summary>
        private void OTPLoginToServer()
        {
            Logger.writeInfo("LoginWorker/OTPLoginToServer()");
            if (isWorkerCancel) return;

            try
            {
                object taskResult = null;
                ServerData sd = new ServerData();

                OTPLoginReqTO param = mParamMap[F_OTPLOGINREQTO] as OTPLoginReqTO;
                param.IsQueryString = false;

                taskResult = sd.PostSyncCommand<OTPLoginTO>(UrlManager.GetServerContext() + UrlManager.URL_OTP_LOGIN, param);

                if (taskResult.GetType() != typeof(OTPLoginTO)
                    || !((OTPLoginTO)taskResult).code.Equals(GOExCode.SUCCESS))
                {
                    if (taskResult.GetType() == typeof(GOException))
                    {
                        ((GOException)taskResult).GoCode = GOExCode.ERR_C_OTP_FAIL;
                    }
                    else
                    {
                        ((OTPLoginTO)taskResult).code = GOExCode.ERR_C_OTP_FAIL;
                    }
                }

                if (SuccessCheckProc(taskResult))
                {
                    GetUserSessionData();
                }
            }
            catch (Exception e)
            {
                Logger.writeError("LoginWorker/OTPLoginToServer Exception " + e.Message);
                SetResult(MakeResult(GOExCode.ERR_C_SYSTEM, Resources.MSG_ERR_SYSTEM, null));
            }
        }


        /// <summary>
        /// Loads the signed-in user's session: own ids, current company and the full company list,
        /// then rebuilds company configs and starts the organization sync that drives the rest of
        /// the chain.
        /// </summary>
        private void GetUserSessionData()
        {
            Logger.writeInfo("LoginWorker/GetUserSessionData()");

            if (isWorkerCancel) return;

            ServerData sd = new ServerData();
            try
            {
                UserSessionTO userAccount = sd.GetSyncCommand<UserSessionTO>(UrlManager.GetServerContext() + UrlManager.URL_USER_SESSION, (BaseReqTransObject)null);

                if (SuccessCheckProc(userAccount))
                {
                    ApplicationCommonData.data.My.UserId = userAccount.data.id;
                    ApplicationCommonData.data.My.UserName = userAccount.data.name;
                    ApplicationCommonData.data.My.LoginId = userAccount.data.loginId;

                    // SSO로그인할 경우 로그인아이디를 DB에 넣어준다.
                    if (ApplicationCommonData.data.functionPolicy.UseSSOLogin)
                    {
                        ApplicationConfigData.GetConfig().SetUserID(userAccount.data.loginId);
                    }

                    ApplicationCommonData.data.My.RepId = userAccount.data.repId;
                    ApplicationCommonData.data.CurruntCompany.CompanyName = userAccount.data.companyName;
                    ApplicationCommonData.data.CurruntCompany.CompanyId = userAccount.data.companyId;

                    // Cleared so companies from an earlier session do not survive a re-login; the
                    // loop below fills the table only from this reply.
                    ApplicationCommonData.data.GroupCompany.clearCompanies();

                    // Companies are numbered in server order starting at 1, e.g. three companies
                    // get sortOrder 1, 2, 3.
                    int orderNum = 1;
                    string myRepId = userAccount.data.repId;

                    foreach (SessionCompanies sc in userAccount.data.companies)
                    {
                        // RepUserLoginId comes from the company entry whose userId equals the
                        // representative id; if several match, the last one wins.
                        if (sc.userId != null && sc.userId.Equals(myRepId))
                        {
                            ApplicationCommonData.data.RepUserLoginId = sc.userLoginId;
                        }

                        CompanyInfo companyInfo = ApplicationCommonData.data.GroupCompany.GetCompanyInfo(sc.id);

                        companyInfo.CompanyId = sc.id;
                        companyInfo.CompanyName = sc.companyName;
                        // With exactly one company the configured server host is used as its site
                        // URL and the server's siteUrl is ignored.
                        if (userAccount.data.companies.Count == 1)
                        {
                            companyInfo.SiteUrl = ApplicationCommonData.data.WasHost;
                        }
                        else
                        {
                            companyInfo.SiteUrl = sc.siteUrl;
                        }
                        companyInfo.UserId = sc.userId;
                        companyInfo.UserLoginId = sc.userLoginId;
                        // These flags arrive as strings and are compared without regard to case,
                        // so "True" and "TRUE" both count as true.
                        companyInfo.UserUseOrg = sc.userUseOrg.ToLower().Equals("true");
                        companyInfo.UserPcMessengerAccessible = sc.userPcMessengerAccessible.ToLower().Equals("true");
                        companyInfo.GroupDepth = sc.groupDepth;
                        companyInfo.sortOrder = orderNum;
                        orderNum++;
                    }

                    // Company configs must be reconciled before build defaults and the sync,
                    // because later steps iterate GetCompanyConfigs rather than the session list.
                    SetCompaniesRevisionToConfigData();
                    initCompanyBuildConfig();

                    Logger.writeInfo("LoginWorker/usersession :: server:: success ");
                    SyncOrganizationChart();
                }
            }
            catch (Exception e)
            {
                Logger.writeInfo("LoginWorker/usersession :: server:: exception " + e.Message);
                Logger.writeError("GetUserSessionData Exception " + e.Message + " StackTrace " + e.StackTrace);
                SetResult(MakeResult(GOExCode.ERR_C_SYSTEM, Resources.MSG_ERR_SYSTEM, null));
            }
        }

        /// <summary>
        /// Applies default build settings for every company in the group table, including those not
        /// accessible to the messenger.
        /// </summary>
        private void initCompanyBuildConfig() {
            foreach (DictionaryEntry ht in ApplicationCommonData.data.GroupCompany.GetCompaniesHashtable())
            {
                CompanyInfo ci = (CompanyInfo)ht.Value;
                BuildConfigExcutor.InitCompanyDefaultConfig(ci.CompanyId);
            }
        }

        /// <summary>
        /// Rebuilds the stored company configs from the session: accessible companies keep their
        /// existing config or get a new one, and every stored config left unmatched goes to
        /// removeCompaniesRevision. Example: stored A, B; session A and C accessible, D not; saved
        /// becomes [A, new C] and B is queued for deletion.
        /// </summary>
        private void SetCompaniesRevisionToConfigData()
        {

            List<CompanyConfigInfo> revisions = ApplicationConfigData.GetConfig().GetCompanyConfigs();
            List<CompanyConfigInfo> newRevisions = new List<CompanyConfigInfo>();


            foreach (DictionaryEntry ht in ApplicationCommonData.data.GroupCompany.GetCompaniesHashtable())
            {
                CompanyInfo companyInfo = (CompanyInfo)ht.Value;

                // Companies without messenger access get no config, so every later per-company
                // step skips them.
                if (companyInfo.UserPcMessengerAccessible) 
                {
                    CompanyConfigInfo revision = GetCompanyRevision(revisions, companyInfo.CompanyId);

                    if (revision == null)
                    {
                        // 새로운 Company 저장
                        CompanyConfigInfo ciTemp = new CompanyConfigInfo();
                        ciTemp.CompanyId = companyInfo.CompanyId;
                        newRevisions.Add(ciTemp);
                    }
                    else
                    {
                        // Company가 존재하면 유지
                        newRevisions.Add(revision);
                        revisions.Remove(revision);
                    }
                }
            }

            // Whatever is left in revisions after the matched entries were removed is stale; it is
            // copied so DeleteOrgCompanyData can purge its local data.
            removeCompaniesRevision.Clear();
            if (revisions != null)
            {
                foreach (CompanyConfigInfo info in revisions)
                {
                    removeCompaniesRevision.Add(info);
                }
            }

            ApplicationConfigData.GetConfig().SetCompanyConfigs(newRevisions);
        }

        /// <summary>
        /// Linear scan over the whole list; with duplicate company ids the last match is returned,
        /// and a null list gives null.
        /// </summary>
        private CompanyConfigInfo GetCompanyRevision(List<CompanyConfigInfo> revisions, string companyId)
        {
            if (revisions == null) return null;
            CompanyConfigInfo retVal = null;
            foreach (CompanyConfigInfo info in revisions)
            {
                if (info.CompanyId.Equals(companyId))
                {
                    retVal = info;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Syncs departments, users, changed company relations and domain codes, then loads
        /// sort-order and profile-visibility settings, and finally hands over to the local cleanup
        /// that continues the chain.
        /// </summary>
        private void SyncOrganizationChart()
        {
            try {
                mBaseCommandWorker.ReportProgress(0, Resources.LAB_LOGIN_SYNC);

                OrganizationWorker organizationWorker = new OrganizationWorker();
                organizationWorker.SyncDepartments(0);
                organizationWorker.SyncUsers(0);

                RelationTargetTO revisionInfo = organizationWorker.GetRelationChangedCompanies(HttpUtility.UrlEncode(ApplicationConfigData.GetConfig().GetOrgRelationRevnum()));
                // Relations are synced only when the server lists companies changed since the
                // stored relation revision; the revision is URL-encoded before being passed.
                if (revisionInfo != null && revisionInfo.data.Count > 0) {// 변경된 회사가 있을 경우 sync
                    organizationWorker.SyncRelations(0, revisionInfo);
                }

                organizationWorker.SyncDomainCodes(0);

                // Organization 정렬 순서 Config를 가져오는 프로세스
                SyncDeptMemberSortOrderConfig();

                // 상세보기 내 정보 제한 기능 셋팅하는 프로세스
                SetProfileVisibleItems();

                // Checked before the delete so a cancelled sync leaves local company data in
                // place.
                if (isWorkerCancel)
                {
                    return;
                }

                DeleteOrgCompanyData();
            }
            catch (Exception e) {
                Logger.writeError("LoginWorker/SyncOrganizationChart ", e.Message, e.StackTrace);
                // The exception itself is passed as the result payload along with ERR_C_SYNC_FAIL,
                // and the chain stops here.
                SetResult(MakeResult(GOExCode.ERR_C_SYNC_FAIL, e.Message, e));
            }
        }

        /// <summary>
        /// Fetches per-company profile visibility rules and stores them in each company's policy; a
        /// failure is only logged and the login continues.
        /// </summary>
        private void SetProfileVisibleItems()
        {
            if (isWorkerCancel) return;

            try
            {
                RestfulService rs = new RestfulService();

                // An exception for one company leaves the ForEach, so companies after it keep
                // their previous settings.
                ApplicationConfigData.GetConfig().GetCompanyConfigs().ForEach(target =>
                {
                    ProfileVisibleItemsTO data = rs.GET<ProfileVisibleItemsTO>(UrlManager.GetServerContext() + UrlManager.URL_PROFILE_VISIBLE_ITEMS + "?companyId=" + target.CompanyId);
                    ApplicationCommonData.data.GroupCompany.GetCompanyInfo( target.CompanyId ).profileVisiblePolicy.allowed = Convert.ToBoolean( data.data.allowed );
                    ApplicationCommonData.data.GroupCompany.GetCompanyInfo( target.CompanyId ).profileVisiblePolicy.visibleProfileItems = data.data.visibleProfileItems;
                });
            }
            catch (Exception e) {
                Logger.writeError("LoginWorker/setProfileVisibleItems Exception ", e.Message, e.StackTrace);
            }
        }

        /// <summary>
        /// Deletes local organization data for the companies collected in removeCompaniesRevision,
        /// waiting for the async task, and continues to favorites only on success.
        /// </summary>
        private void DeleteOrgCompanyData()
        {
            if (isWorkerCancel) return;

            object taskResult = null;
            try
            {
                AutoResetEvent waitHandle = new AutoResetEvent(false);
                OrganizationSqliteTask task = new OrganizationSqliteTask();
                task.delegateTaskComplete +=
                    delegate (object obj)
                    {
                        taskResult = obj;
                        waitHandle.Set();
                    };
                task.DeleteExistOrgCompanyData(removeCompaniesRevision);
                waitHandle.WaitOne();
            }
            catch (Exception e)
            {
                Logger.writeError("LoginWorker/DeleteOrgCompanyData :: Exception :: " + e.Message + " " + e.StackTrace);
                // The exception becomes the task result so SuccessCheckProc handles it like any
                // other failure.
                taskResult = e;
            }

            if (SuccessCheckProc(taskResult))
            {
                GetFavoriteUser();
            }

        }

        /// <summary>
        /// Downloads the user's favorite list and passes it to the local insert step; an exception
        /// becomes the result checked below.
        /// </summary>
        private void GetFavoriteUser()
        {
            Logger.writeInfo("LoginWorker/GetFavoriteUser()");

            if (isWorkerCancel)
            {
                return;
            }

            object taskResult;
            try
            {
                ServerData sd = new ServerData();
                GetFavoriteReqTO param = new GetFavoriteReqTO();
                taskResult = sd.GetSyncCommand<GetFavoriteUserTO>(UrlManager.GetServerContext() + UrlManager.URL_USER_FAVORITE, param);
            }
            catch (Exception e)
            {
                taskResult = e;
                Logger.writeError("LoginWorker/GetFavoriteUser Exception " + e.Message);
            }

            if (SuccessCheckProc(taskResult))
            {
                GetFavoriteUserTO gfuto = taskResult as GetFavoriteUserTO;
                InsertFavoriteUser(gfuto.data);
            }
        }

        /// <summary>
        /// Writes favorites into the local database, waits for completion, and on success moves on
        /// to building the user map.
        /// </summary>
        private void InsertFavoriteUser(List<FavoriteUserData> data)
        {
            Logger.writeInfo("LoginWorker/InsertFavoriteUser()");

            if (isWorkerCancel)
            {
                return;
            }

            AutoResetEvent waitHandle = new AutoResetEvent(false);
            object taskResult = null;

            OrganizationSqliteTask task = new OrganizationSqliteTask();
            task.delegateTaskComplete +=
                delegate (object obj)
                {
                    taskResult = obj;
                    waitHandle.Set();
                };
            task.InsertFavorite(data);
            waitHandle.WaitOne();

            if (SuccessCheckProc(taskResult))
            {
                GetUsersInfoMap();
            }
        }

        /// <summary>
        /// Asks the local task to build the in-memory user map that GetApnsUsers reads, waiting
        /// until it completes.
        /// </summary>
        private void GetUsersInfoMap()
        {
            Logger.writeInfo("LoginWorker/GetUsersInfoMap()");

            if (isWorkerCancel)
            {
                return;
            }

            AutoResetEvent waitHandle = new AutoResetEvent(false);
            object taskResult = null;

            OrganizationSqliteTask task = new OrganizationSqliteTask();
            task.delegateTaskComplete +=
                delegate (object obj)
                {
                    taskResult = obj;
                    waitHandle.Set();
                };
            task.GetUserInfoMap();
            waitHandle.WaitOne();

            if (SuccessCheckProc(taskResult))
            {
                GetApnsUsers();
            }
        }

        /// <summary>
        /// Marks every user who shares a representative id with any user holding a push token, then
        /// ends a member sync or continues to the XMPP connection.
        /// </summary>
        private void GetApnsUsers()
        {
            Logger.writeInfo("LoginWorker/GetApnsUsers()");
            if (isWorkerCancel)
            {
                return;
            }
            ApnsUsersTO apnsTO = null;
            try {
                ServerData sd = new ServerData();
                apnsTO = sd.GetSyncCommand<ApnsUsersTO>(UrlManager.GetServerContext() + UrlManager.URL_APNS_TOKENS, (BaseReqTransObject)null);

                if (apnsTO.code.Equals(GOExCode.SUCCESS))
                {
                    UserInfoModel userInfo;
                    string apnsRepId;
                    foreach (string userId in apnsTO.data)
                    {
                        // User ids in the token list that are not in the map are skipped.
                        userInfo = (UserInfoModel) UsersInfoMap.Instance().usersInfoMap[userId];
                        if (userInfo != null)
                        {
                            apnsRepId = userInfo.RepId;
                            // Example: token list [u1], u1 and u2 both have RepId r1: both get
                            // ApnsFlag, so all accounts of one person are flagged together.
                            foreach (DictionaryEntry userInfoMap in UsersInfoMap.Instance().usersInfoMap)
                            {
                                UserInfoModel targetUserInfo = (UserInfoModel)userInfoMap.Value;
                                if (apnsRepId.Equals(targetUserInfo.RepId))
                                {
                                    targetUserInfo.ApnsFlag = true;
                                }
                            }
                        }
                    }
                }
            } catch (Exception e) {
                Logger.writeInfo("LoginWorker/GetApnsUsers :: server :: Exception " + e.Message);
            }

            // For a member sync, site roots are built and the token reply becomes the final
            // result; MakeSiteRootOrg returns without fetching news in that mode.
            if (mCommand == CMD_MEMBERSYNC) {
                MakeSiteRootOrg();
                SetResult(MakeResult(apnsTO.code, apnsTO.message, apnsTO));
            } else {
                StartXmppService();
            }
        }

        /// <summary>
        /// Opens the XMPP connection for the signed-in id and waits for its result; a started or
        /// already-open session continues to the link menus, anything else destroys the service and
        /// reports ERR_X_UNAUTH.
        /// </summary>
        public void StartXmppService()
        {
            Logger.writeInfo("LoginWorker/StartXmppService()");
            if (isWorkerCancel)
            {
                return;
            }

            mBaseCommandWorker.ReportProgress(0, Resources.LAB_LOGIN_XMPP_CONNETING);

            AutoResetEvent waitHandle = new AutoResetEvent(false);
            XmppConnectionResult taskResult = XmppConnectionResult.None;

            LoginReqTO param = mParamMap[F_LOGINREQTO] as LoginReqTO;
            try
            {
                string strID = "";
                // When the map yields no LoginReqTO, the stored user id is used instead.
                if (param == null)
                {
                    strID = ApplicationConfigData.GetConfig().GetUserID();
                }
                else
                {
                    strID = param.username;
                }

                App app = App.Current as App;
                XmppService xmppService = app.GetXmppService(strID);

                // Subscribed before open() so the connection result is not missed; the handler
                // stores it and releases the wait.
                xmppService.OnXmppConnectionResult +=
                    delegate (XmppConnectionResult xcr)
                    {
                        taskResult = xcr;
                        waitHandle.Set();
                    };

                xmppService.open();
                waitHandle.WaitOne();

                // Clears the handler so this method's callback is not kept by the service after
                // the wait.
                xmppService.ClearConnectionDelegate();

                if (taskResult == XmppConnectionResult.StartSession || taskResult == XmppConnectionResult.ALEADY )
                {
                    GetLinkMenus();
                }
                else
                {
                    // The failed service is destroyed so a later attempt starts from a new one.
                    app.DestroyXmppService();
                    SetResult(MakeResult(GOExCode.ERR_X_UNAUTH, Resources.MSG_XMPP_AUTH_ERR, null));
                }
            }
            catch (Exception e)
            {
                Logger.writeError("StartXmppService Exception " + e.Message);
                SetResult(MakeResult(GOExCode.ERR_X_UNAUTH, Resources.MSG_XMPP_AUTH_ERR, null));
            }
            finally
            {
                if (param != null)
                {
                    param.Dispose();
                }
                GC.Collect();
            }
        }

        /// <summary>
        /// Loads the messenger link menu into a fresh model; a failure still creates a model marked
        /// IsShow and IsLoadFail, and the chain continues either way.
        /// </summary>
        private void GetLinkMenus()
        {
            Logger.writeInfo("LoginWorker/GetLinkMenus()");

            if (isWorkerCancel)
            {
                return;
            }

            object taskResult = null;
            try
            {
                ServerData sd = new ServerData();
                taskResult = sd.GetSyncCommand<LinkMenuTO>(UrlManager.GetServerContext() + UrlManager.URL_MESSENGER_LINKS, (BaseReqTransObject)null);
            }
            catch (Exception e)
            {
                taskResult = e;
                Logger.writeError("LoginWorker/GetLinkMenus Exception " + e.Message);
            }

            if (SuccessCheckProc(taskResult))
            {
                if (taskResult.GetType() == typeof(LinkMenuTO))
                {
                    // A new LinkMenuModel replaces any earlier one before loading, so entries from
                    // a previous login are not merged in.
                    if (ApplicationCommonData.data.LegacyLinkMenu == null)
                    {
                        ApplicationCommonData.data.LegacyLinkMenu = new LinkMenuModel();
                    }
                    else
                    {
                        ApplicationCommonData.data.LegacyLinkMenu = null;
                        ApplicationCommonData.data.LegacyLinkMenu = new LinkMenuModel();
                    }

                    ApplicationCommonData.data.LegacyLinkMenu.LoadLinkMenu(taskResult as LinkMenuTO);
                }
            }
            else
            {
                Logger.writeInfo("LoginWorker/GetLinkMenus ERROR");
                if (ApplicationCommonData.data.LegacyLinkMenu == null)
                {
                    ApplicationCommonData.data.LegacyLinkMenu = new LinkMenuModel();
                }

                ApplicationCommonData.data.LegacyLinkMenu.IsShow = true; // 에러 메세지는 보여주기 위해서
                ApplicationCommonData.data.LegacyLinkMenu.IsLoadFail = true; // 로드 실패를 구별하기 위해서
            }

            // Called on both success and failure, so a missing link menu does not block login.
            GetMobileBaseConfig();
        }
        /// <summary>
        /// Copies service feature switches and chat attachment limits into the function policy; the
        /// chain continues even when the request fails.
        /// </summary>
        private void GetMobileBaseConfig()
        {
            if (isWorkerCancel) return;

            object taskResult = null;
            try
            {
                ServerData sd = new ServerData();
                taskResult = sd.GetSyncCommand<MobileBaseConfigTO>(UrlManager.GetServerContext() + UrlManager.URL_MOBILE_BASE_CONFIG, (BaseReqTransObject)null);
            }
            catch (Exception e)
            {
                taskResult = e;
                Logger.writeError("LoginWorker/GetMobileBaseConfig Exception " + e.Message);
            }

            if (SuccessCheckProc(taskResult))
            {
                if (taskResult.GetType() == typeof(MobileBaseConfigTO))
                {
                    MobileBaseConfigTO mbCTO = (MobileBaseConfigTO)taskResult;
                    ApplicationCommonData.data.functionPolicy.UseNoteMail = mbCTO.data.noteService;
                    ApplicationCommonData.data.functionPolicy.UseConference = mbCTO.data.conference;
                    ApplicationCommonData.data.functionPolicy.UsePubsubCircle = mbCTO.data.usePubsubCircle;
                    ApplicationCommonData.data.functionPolicy.UseSiteNameConfig = mbCTO.data.useSiteNameConfig;
                    ApplicationCommonData.data.functionPolicy.UseOrgUnfoldConfig = mbCTO.data.useOrgUnfoldConfig;

                    // Without a chat config the attachment limit is turned off and MaxAttachSize
                    // keeps its previous value.
                    if (mbCTO.data.chatConfigModel != null)
                    {
                        ApplicationCommonData.data.functionPolicy.chatPolicy.AttachSizeLimit = mbCTO.data.chatConfigModel.attachSizeLimit;
                        ApplicationCommonData.data.functionPolicy.chatPolicy.MaxAttachSize = mbCTO.data.chatConfigModel.maxAttachSize;
                    }
                    else {
                        ApplicationCommonData.data.functionPolicy.chatPolicy.AttachSizeLimit = false;
                    }
                }
            }

            // Reached whether or not the config was applied.
            getChatConfig();
        }

        /// <summary>
        /// Applies the excluded-extension setting from the chat config and then builds site roots
        /// regardless of the outcome.
        /// </summary>
        private void getChatConfig()
        {
            if (isWorkerCancel) return;
            
            object taskResult = null;
            try
            {
                ServerData sd = new ServerData();
                taskResult = sd.GetSyncCommand<ChatConfigTO>(UrlManager.GetServerContext() + UrlManager.URL_CHAT_CONFIG, (BaseReqTransObject)null);
            }
            catch (Exception e)
            {
                taskResult = e;
                Logger.writeError("LoginWorker/GetChatConfig Exception " + e.Message);
            }

            if (SuccessCheckProc(taskResult) && taskResult.GetType() == typeof(ChatConfigTO))
            {
                ChatConfigTO configTO = (ChatConfigTO)taskResult;
                // An empty value leaves the previous ExcludeExtension in place instead of clearing
                // it.
                if (StringUtil.isNotEmpty(configTO.data.excludeExtension)) 
                {
                    ApplicationCommonData.data.functionPolicy.ExcludeExtension = configTO.data.excludeExtension;
                }
            }

            MakeSiteRootOrg();
        }

        /// <summary>
        /// Creates a root organization entry in the local database for each stored company config,
        /// one at a time, then continues to news unless this is a member sync.
        /// </summary>
        private void MakeSiteRootOrg()
        {
            if (isWorkerCancel) return;

            // 로컬 DB에 사이트 정보 넣기.
            ApplicationConfigData.GetConfig().GetCompanyConfigs().ForEach(target =>
            {
                // Each company waits for its own task before the next starts; the task's result is
                // not checked.
                AutoResetEvent waitHandle = new AutoResetEvent(false);
                OrganizationSqliteTask task = new OrganizationSqliteTask();
                task.delegateTaskComplete +=
                    delegate (object obj)
                    {
                        waitHandle.Set();
                    };
                task.MakeSiteRootOrg(target.CompanyId, ApplicationCommonData.data.GroupCompany.GetCompanyInfo(target.CompanyId).CompanyName);
                waitHandle.WaitOne();
            });

            // The member-sync result is set by GetApnsUsers after this returns.
            if (mCommand == CMD_MEMBERSYNC)
            {
                return;
            } else {
                GetMyNews();
            }
        }

        /// <summary>
        /// Last step of a login: the news reply's own code, message and object become the worker
        /// result.
        /// </summary>
        private void GetMyNews()
        {
            if (isWorkerCancel) return;

            object taskResult = null;
            try
            {
                ServerData sd = new ServerData();
                taskResult = sd.GetSyncCommand<MyNewsTO>(UrlManager.GetServerContext() + UrlManager.URL_MY_NEWS, (BaseReqTransObject)null);
            }
            catch (Exception e)
            {
                taskResult = e;
                Logger.writeError("LoginWorker/GetMyNews Exception " + e.Message);
            }

            if (SuccessCheckProc(taskResult))
            {
                SetResult(MakeResult(((BaseTransObject)taskResult).code, ((BaseTransObject)taskResult).message, taskResult));
            }
        }

        /// <summary>
        /// Loads department member sort orders per company: listed companies get the order switched
        /// on and their items stored comma-joined, e.g. ["name","position"] becomes
        /// "name,position". A null reply turns the order off for every stored company; errors are
        /// only logged.
        /// </summary>
        public void SyncDeptMemberSortOrderConfig()
        {
            try {
                RestfulService rs = new RestfulService();
                DeptMemberOrderConfigTO deptMSOConfigTO = rs.GET<DeptMemberOrderConfigTO>(UrlManager.GetServerContext() + UrlManager.URL_DEPT_MEMBER_ORDER);

                if ( deptMSOConfigTO != null )
                {
                    // Companies missing from a non-null reply keep whatever setting they had
                    // before.
                    deptMSOConfigTO.data.ForEach(delegate(DeptMemberOrderConfigData data)
                    {
                        ApplicationConfigData.GetConfig().SetCompanyDeptOrderConfigUse(data.companyId, true);
                        ApplicationConfigData.GetConfig().SetCompanyDeptOrderConfigByString(data.companyId, string.Join(",", data.orderItems));
                    });
                } else
                {
                    ApplicationConfigData.GetConfig().GetCompanyConfigs().ForEach(delegate(CompanyConfigInfo companyConfig)
                    {
                        ApplicationConfigData.GetConfig().SetCompanyDeptOrderConfigUse(companyConfig.CompanyId, false);
                    });
                }
            }
            catch (Exception e)
            {
                Logger.writeError("LoginWorker/GetDeptMemberSortOrderConfig Exception ", e.Message ,e.StackTrace);
            }
        }
    }
}
