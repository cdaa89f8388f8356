/*
 * Adds or removes one favorite user in three ordered steps: the server request, then the local
 * SQLite favorites, then the cached user's FavoriteFlag. AddFavoriteCommand or
 * DeleteFavoriteCommand stores the user id and starts the command. excuteCommand runs it and
 * blocks until the queued SQLite task reports back. A failed check after either of the first two
 * steps returns before the later steps, so local data changes only after the server accepts the
 * request.
 */
using System;
using System.ComponentModel;
using System.Threading;
using GroupOffice.Common;
using GroupOffice.Common.Server;
using GroupOffice.Common.Sqlite;
using GroupOffice.Define;
using GroupOffice.Organization.Data;
using GroupOffice.Organization.Model;
using GroupOffice.Organization.TransObject;
using GroupOffice.Properties;
using GroupOffice.Util;

namespace GroupOffice.Organization.Worker
{
    /// <summary>
    /// 즐겨찾기 추가/삭제: 서버 (URL_USER_FAVORITE/{userId}) 에 반영한 뒤 로컬 DB 와 사용자의 FavoriteFlag 를 바꾼다.
    /// CommandComplete 의 obj 는 서버 응답 (GetFavoriteUserTO)
    /// </summary>
    public class FavoriteWorker : ServerWorkerBase
    {
        private const int CMD_ADD = 1;
        private const int CMD_DELETE = 2;

        private const string F_USERID = "USERID";

        public void AddFavoriteCommand(string userId)
        {
            mParamMap.Add(F_USERID, userId);
            initCommand(CMD_ADD);
        }

        public void DeleteFavoriteCommand(string userId)
        {
            mParamMap.Add(F_USERID, userId);
            initCommand(CMD_DELETE);
        }

        protected override void excuteCommand(object sender, DoWorkEventArgs e)
        {
            string userId = mParamMap[F_USERID] as string;
            // Any command other than CMD_ADD is treated as a delete, both on the server and
            // locally.
            bool add = mCommand == CMD_ADD;
            try
            {
                GetFavoriteUserTO to = Request(add, userId);
                if (!SuccessCheckProc(to))
                {
                    return;
                }

                // 로컬 즐겨찾기 (조직도 즐겨찾기 탭의 SelectFavorite 가 읽는다)
                object local = null;
                // The SQLite task completes through a callback, so this event makes the worker
                // wait for it. The handler is attached before the task is queued, and WaitOne has
                // no timeout.
                ManualResetEvent done = new ManualResetEvent(false);
                OrganizationSqliteTask task = new OrganizationSqliteTask();
                task.delegateTaskComplete += delegate (object obj)
                {
                    local = obj;
                    done.Set();
                };
                if (add)
                {
                    task.AddFavorite(userId);
                }
                else
                {
                    task.DeleteFavorite(userId);
                }
                done.WaitOne();
                if (!SuccessCheckProc(local))
                {
                    return;
                }

                // With as, an entry that is not a UserInfoModel gives null and only the flag
                // update is skipped; the server and local changes stay in place.
                UserInfoModel user = UsersInfoMap.Instance().usersInfoMap[userId] as UserInfoModel;
                if (user != null)
                {
                    user.FavoriteFlag = add ? FavoriteStatusType.On : FavoriteStatusType.Off;
                }
                SetResult(MakeResult(GOExCode.SUCCESS, "", to));
            }
            catch (Exception ex)
            {
                Logger.writeError("FavoriteWorker/excuteCommand userId=" + userId + ", Exception " + ex.Message);
                SetResult(MakeResult(GOExCode.ERR_C_WORKFLOW, Resources.MSG_ERR_WORKFLOW, ex));
            }
        }

        /// <summary>
        /// 세션이 끊겼으면 재로그인 후 다시
        /// </summary>
        private GetFavoriteUserTO Request(bool add, string userId)
        {
            // For example, user id 42 makes the URL end in URL_USER_FAVORITE followed by "/42".
            string url = UrlManager.GetServerContext() + UrlManager.URL_USER_FAVORITE + "/" + userId;
            ServerData serverData = new ServerData();
            GetFavoriteUserTO to = add ? serverData.PostSyncCommand<GetFavoriteUserTO>(url, new GetFavoriteReqTO())
                : serverData.DeleteSyncCommand<GetFavoriteUserTO>(url, new GetFavoriteReqTO());
            // Each retry builds a new URL and request body; the recursion stops only when
            // IsUnAuthenticate returns false.
            if (IsUnAuthenticate<GetFavoriteUserTO>(to))
            {
                return Request(add, userId);
            }
            return to;
        }
    }
}
