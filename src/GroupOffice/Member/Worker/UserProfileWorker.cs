/*
 * Fetches one user's profile from the server on a background worker and hands it back as an
 * IndividualProfileModel. GetUserProfileCommand stores the user id in mParamMap and then starts
 * the command. excuteCommand reads the id back and calls Request; when SuccessCheckProc passes, it
 * converts the transfer object and sets a SUCCESS result. Any exception is logged with the user id
 * and becomes a workflow error result that carries the exception.
 */
using System;
using System.ComponentModel;
using GroupOffice.Common;
using GroupOffice.Common.Server;
using GroupOffice.Member.Model;
using GroupOffice.Member.TransObject;
using GroupOffice.Properties;
using GroupOffice.Util;

namespace GroupOffice.Member.Worker
{
    /// <summary>
    /// 사용자 한 명의 프로필 (URL_USER_PROFILE/{userId}).
    /// CommandComplete 의 obj 는 노출 설정이 반영된 IndividualProfileModel
    /// </summary>
    public class UserProfileWorker : ServerWorkerBase
    {
        private const int CMD_USER_PROFILE = 1;

        private const string F_USERID = "USERID";

        public void GetUserProfileCommand(string userId)
        {
            // The id must be in mParamMap before initCommand runs, because excuteCommand reads it
            // from there under F_USERID.
            mParamMap.Add(F_USERID, userId);
            initCommand(CMD_USER_PROFILE);
        }

        protected override void excuteCommand(object sender, DoWorkEventArgs e)
        {
            string userId = mParamMap[F_USERID] as string;
            try
            {
                UserProfileTO to = Request(userId);
                // When SuccessCheckProc returns false, no result is set in this method.
                if (SuccessCheckProc(to))
                {
                    SetResult(MakeResult(GOExCode.SUCCESS, "", IndividualProfileModel.convertModelFromTO(to)));
                }
            }
            catch (Exception ex)
            {
                Logger.writeError("UserProfileWorker/excuteCommand userId=" + userId + ", Exception " + ex.Message);
                SetResult(MakeResult(GOExCode.ERR_C_WORKFLOW, Resources.MSG_ERR_WORKFLOW, ex));
            }
        }

        /// <summary>
        /// 세션이 끊겼으면 재로그인 후 다시
        /// </summary>
        private UserProfileTO Request(string userId)
        {
            // The URL is the server context, the profile path, a slash and the raw user id, so id
            // u1 ends in URL_USER_PROFILE/u1. No request object is sent.
            UserProfileTO to = new ServerData().GetSyncCommand<UserProfileTO>(UrlManager.GetServerContext() + UrlManager.URL_USER_PROFILE + "/" + userId, (BaseReqTransObject)null);
            if (IsUnAuthenticate<UserProfileTO>(to))
            {
                // An unauthenticated response sends the same request again with the same id, and
                // the caller gets the response from that later attempt.
                return Request(userId);
            }
            return to;
        }
    }
}
