/*
 * Base for server workers, built on WorkerBase. SuccessCheckProc reads a code, message and name
 * from a result of one of four known types; on any code other than "200", it hands a failure
 * result to SetResult. IsUnAuthenticate detects a "401" response and runs a relogin synchronously,
 * so the caller can resend the request.
 */
using System;
using System.Threading;
using GroupOffice.Common.Sqlite;
using GroupOffice.Login.TransObject;
using GroupOffice.Util;

namespace GroupOffice.Common.Server
{
    /// <summary>
    /// 서버 작업 worker 공통: 결과 확인, 세션 만료 시 재로그인
    /// </summary>
    public abstract class ServerWorkerBase : WorkerBase
    {
        /// <summary>
        /// 성공이면 true, 아니면 실패 결과를 SetResult 하고 false
        /// </summary>
        protected bool SuccessCheckProc(object result)
        {
            string code;
            string message;
            // Stays null for SqliteResultTO and GOException, which carry no name.
            string name = null;

            if (result is BaseTransObject)
            {
                code = ((BaseTransObject)result).code;
                message = ((BaseTransObject)result).message;
                name = ((BaseTransObject)result).name;
            }
            else if (result is SqliteResultTO)
            {
                code = ((SqliteResultTO)result).code;
                message = ((SqliteResultTO)result).message;
            }
            else if (result is CommandResultTO)
            {
                code = ((CommandResultTO)result).code;
                message = ((CommandResultTO)result).message;
                name = ((CommandResultTO)result).name;
            }
            else if (result is GOException)
            {
                code = ((GOException)result).GoCode;
                message = ((GOException)result).GoMessage;
            }
            else
            {
                // Any other type, including a plain Exception or null, is logged and treated as a
                // C001 system error; Convert.ToString gives an empty string for null.
                Logger.writeError("ServerWorkerBase/SuccessCheckProc result=" + (result is Exception ? ((Exception)result).Message : Convert.ToString(result)));
                code = GOExCode.ERR_C_SYSTEM;
                message = Properties.Resources.MSG_ERR_SYSTEM;
            }

            if (GOExCode.SUCCESS.Equals(code))
                return true;

            // The original result object is passed along with the code, message and name.
            SetResult(MakeResult(code, message, name, result));
            return false;
        }

        /// <summary>
        /// 세션이 만료된 응답이면 재로그인한다
        /// </summary>
        /// <returns>재로그인 했으면 true (요청을 다시 보낸다)</returns>
        protected bool IsUnAuthenticate<T>(T to) where T : BaseTransObject
        {
            // Null or any code other than "401" returns false without a relogin.
            if (to == null || !GOExCode.ERR_S_UNAUTHORIZED.Equals(to.code))
                return false;

            Logger.writeInfo("ServerWorkerBase/IsUnAuthenticate relogin by " + GetType().Name);

            LoginTO loginResult = null;
            AutoResetEvent waitHandle = new AutoResetEvent(false);
            ReloginService.GetInstance().ReLoginCommand(delegate (LoginTO result)
            {
                loginResult = result;
                waitHandle.Set();
            });
            // Blocks the calling thread until the relogin callback signals with its result.
            waitHandle.WaitOne();

            // True only when the relogin result is non-null and has code "200".
            return loginResult != null && GOExCode.SUCCESS.Equals(loginResult.code);
        }
    }
}
