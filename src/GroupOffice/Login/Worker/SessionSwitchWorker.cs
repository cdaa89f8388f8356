/*
 * Switches the logged-in session to another company in the group. sessionSwitchCommand stores the
 * company id and starts the worker. SessionSwitchToServer then posts a token login and, on
 * success, updates the current company and user; GetMobileBaseConfig reloads feature policies, and
 * GetLinkMenus rebuilds the link menu before SUCCESS is reported with the switch reply. The
 * previous host and company id are saved first, and rollbackCompany restores them, along with the
 * matching name and user id, when a step fails.
 */
using System;

using System.Windows;
using System.ComponentModel;

using GroupOffice.Util;
using GroupOffice.Common;
using GroupOffice.Common.Server;
using GroupOffice.Login.TransObject;

namespace GroupOffice.Login.Worker
{
    class SessionSwitchWorker : ServerWorkerBase
    {
        /// <summary>
        /// Sole command id handled by excuteCommand.
        /// </summary>
        private const int CMD_SWITCH    = 0x01;
        /// <summary>
        /// Key under which the target company id is kept in mParamMap between sessionSwitchCommand
        /// and the background run.
        /// </summary>
        private const string F_COMPANYID   = "COMPANYID";
        /// <summary>
        /// Reply of the token login, kept so GetLinkMenus can return it as the final result.
        /// </summary>
        private SessionSwitchTO sessionSwitchTO;
        /// <summary>
        /// Host and company id from before the switch; rollbackCompany restores from these, so they
        /// must be saved before WasHost is changed.
        /// </summary>
        private string preHost;
        private string preCompanyId;

        public void sessionSwitchCommand(String companyId)
        {
            mParamMap.Add(F_COMPANYID, companyId);
            initCommand(CMD_SWITCH, true);
        }

        protected override void excuteCommand(object sender, DoWorkEventArgs e)
        {
            try
            {
                switch (mCommand)
                {
                    case CMD_SWITCH:
                        SessionSwitchToServer(mParamMap[F_COMPANYID].ToString());
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.writeError("SessionSwitchWorker/excuteCommand Exception " + ex.Message);
            }
        }

        private void SessionSwitchToServer(String companyId)
        {
            Logger.writeInfo("SessionSwitchWorker/SessionSwitchToServer()");
            // A cancelled worker returns before anything has been changed, so there is nothing to
            // roll back.
            if (isWorkerCancel == true) { return; }

            try
            {
                // Cookie에 있는 Session를 Server로 전송
                String sessionID = CookieManager.getCurrentCookieSessionID();
                // The previous values are captured first; WasHost is then switched to the target
                // company's SiteUrl before the token-login post is sent.
                preHost = ApplicationCommonData.data.WasHost;
                preCompanyId = ApplicationCommonData.data.CurruntCompany.CompanyId;
                ApplicationCommonData.data.WasHost = ApplicationCommonData.data.GroupCompany.GetCompanyInfo(companyId).SiteUrl;

                Object taskResult = null;

                ServerData serverData = new ServerData();
                // The body below is a form string of the shape token=<session id>&companyId=<id>.
                serverData.SetContentType(ServerData.CONTENTTYPE_FORM_URLENCODE);

                Logger.writeDebug("SessionSwitchWorker/SessionSwitchToServer companyId=" + companyId);
                try
                {
                    // A thrown exception becomes the result, so SuccessCheckProc decides failure
                    // the same way it does for an error reply.
                    taskResult = serverData.PostSyncCommand<SessionSwitchTO>(UrlManager.GetServerContext() + UrlManager.URL_TOKENLOGIN, "token=" + sessionID + "&companyId=" + companyId);
                }
                catch (Exception ex)
                {
                    taskResult = ex;
                    Logger.writeError("SessionSwitchWorker/SessionSwitchToServer Exception " + ex.Message);
                }

                if (SuccessCheckProc(taskResult) == true)
                {
                    // The current company id is taken from the server's reply rather than from the
                    // requested id, and the name and user id are looked up for that id in
                    // GroupCompany.
                    sessionSwitchTO = (SessionSwitchTO)taskResult;
                    
                    // 전환된 회사 정보로 TEAM OFFICE ID를 가져온다
                    ApplicationCommonData.data.CurruntCompany.CompanyId = sessionSwitchTO.data.companyId;
                    
                    CompanyInfo SelectedCompany = ApplicationCommonData.data.GroupCompany.GetCompanyInfo(sessionSwitchTO.data.companyId);
                    ApplicationCommonData.data.CurruntCompany.CompanyName = SelectedCompany.CompanyName;
                    ApplicationCommonData.data.My.UserId = SelectedCompany.UserId;

                    // 모빌 기본 설정 가져오기
                    GetMobileBaseConfig();
                }
                else
                {
                    // The token login failed, so the host and company are restored.
                    rollbackCompany();
                }
            }
            catch (Exception ex)
            {
                // Any exception in this chain, including ones from the company lookups or the
                // later steps, rolls back the switch and reports a system error.
                rollbackCompany();
                Logger.writeError("SessionSwitchWorker/SessionSwitchToServer Exception " + ex.Message);
                SetResult(MakeResult(GOExCode.ERR_C_SYSTEM, Properties.Resources.MSG_ERR_SYSTEM, null));
            }
        }

        /// <summary>
        /// Restores WasHost and the company id from the saved values, then re-reads the name and
        /// user id for the previous company from GroupCompany.
        /// </summary>
        private void rollbackCompany()
        {
            ApplicationCommonData.data.WasHost = preHost;
            ApplicationCommonData.data.CurruntCompany.CompanyId = preCompanyId;
            CompanyInfo SelectedCompany = ApplicationCommonData.data.GroupCompany.GetCompanyInfo(preCompanyId);
            ApplicationCommonData.data.CurruntCompany.CompanyName = SelectedCompany.CompanyName;
            ApplicationCommonData.data.My.UserId = SelectedCompany.UserId;
        }

        private void GetMobileBaseConfig()
        {
            // The steps run in sequence on the worker thread; each one checks for cancellation
            // first, and only on success does it call the next step.
            if (isWorkerCancel == true) { return; }

            Object taskResult = null;
            try
            {
                ServerData serverData = new ServerData();
                taskResult = serverData.GetSyncCommand<MobileBaseConfigTO>(UrlManager.GetServerContext() + UrlManager.URL_MOBILE_BASE_CONFIG, (BaseReqTransObject)null);
            }
            catch (Exception ex)
            {
                taskResult = ex;
                Logger.writeError("SessionSwitchWorker/GetMobileBaseConfig Exception " + ex.Message);
            }

            if (SuccessCheckProc(taskResult) == true)
            {
                // Policies are copied only when the reply is exactly a MobileBaseConfigTO;
                // otherwise the chain still moves on to GetLinkMenus.
                if (taskResult.GetType() == typeof(MobileBaseConfigTO))
                {
                    MobileBaseConfigTO to = (MobileBaseConfigTO)taskResult;
                    // noteService sets UseNoteMail and conference sets UseConference.
                    ApplicationCommonData.data.functionPolicy.UseNoteMail = to.data.noteService;
                    ApplicationCommonData.data.functionPolicy.UseConference = to.data.conference;
                    if (to.data.chatConfigModel != null)
                    {
                        ApplicationCommonData.data.functionPolicy.chatPolicy.AttachSizeLimit = to.data.chatConfigModel.attachSizeLimit;
                        ApplicationCommonData.data.functionPolicy.chatPolicy.MaxAttachSize = to.data.chatConfigModel.maxAttachSize;
                    }
                    else
                    {
                        // Without a chat config the size limit is switched off, and MaxAttachSize
                        // keeps its previous value.
                        ApplicationCommonData.data.functionPolicy.chatPolicy.AttachSizeLimit = false;
                    }
                }
                GetLinkMenus();
            }
            else
            {
                // A failed config fetch undoes the company switch.
                rollbackCompany();
            }
        }

        private void GetLinkMenus()
        {
            Logger.writeInfo("SessionSwitchWorker/GetLinkMenus()");
            if (isWorkerCancel == true) { return; }

            Object taskResult = null;
            try
            {
                ServerData serverData = new ServerData();
                taskResult = serverData.GetSyncCommand<LinkMenu.TransObject.LinkMenuTO>(UrlManager.GetServerContext() + UrlManager.URL_MESSENGER_LINKS, (BaseReqTransObject)null);
            }
            catch (Exception ex)
            {
                taskResult = ex;
                Logger.writeError("SessionSwitchWorker/GetLinkMenus Exception " + ex.Message);
            }

            if (SuccessCheckProc(taskResult) == true)
            {
                if (taskResult.GetType() == typeof(LinkMenu.TransObject.LinkMenuTO))
                {
                    // Either branch ends with a fresh LinkMenuModel, so menus from the previous
                    // company are not mixed with the new ones.
                    if (ApplicationCommonData.data.LegacyLinkMenu == null)
                    {
                        ApplicationCommonData.data.LegacyLinkMenu = new Main.Model.LinkMenuModel();
                    }
                    else
                    {
                        ApplicationCommonData.data.LegacyLinkMenu = null;
                        ApplicationCommonData.data.LegacyLinkMenu = new Main.Model.LinkMenuModel();
                    }
                    ApplicationCommonData.data.LegacyLinkMenu.LoadLinkMenu(taskResult as LinkMenu.TransObject.LinkMenuTO);
                }
                // Reports SUCCESS carrying the token-login reply, even when the type check above
                // skipped the menu load.
                SetResult(MakeResult(GOExCode.SUCCESS, "", sessionSwitchTO));
            }
            else
            {
                Logger.writeInfo("SessionSwitchWorker/GetLinkMenus ERROR ");
                // A failed link-menu fetch also rolls back the company switch.
                rollbackCompany();
            }
        }
    }
}
