/*
 * Sends REST calls to the default server and turns each response into a typed object or an
 * exception. The GET, POST, PUT and DELETE helpers build a GORestRequest and call Execute with a
 * try count of zero. On a 401, Execute blocks until ReloginService finishes a re-login, then
 * resends the same request with the count raised by one.
 */
using GroupOffice.Login.TransObject;
using GroupOffice.Util;
using RestSharp;
using System;
using System.Net;
using System.Threading;

namespace GroupOffice.Common.Server.Restful
{
    class RestfulService
    {
        /// <summary>
        /// Example: attempts with counts 0, 1 and 2 are sent; after a third 401, the call with
        /// count 3 throws the auth-failure WebException.
        /// </summary>
        static readonly int MAX_RELOGIN_TRY_COUNT = 3;

        public T GET<T>(string subUrl)
        {
            GORestRequest restRequest = new GORestRequest(subUrl, Method.GET);
            return Execute<T>(restRequest, 0);
        }

        public T POST<T>(string subUrl, object requestTo = null)
        {
            GORestRequest restRequest = new GORestRequest(subUrl, Method.POST);
            restRequest.AddJsonBody(requestTo);

            return Execute<T>(restRequest, 0);
        }

        public T PUT<T>(string subUrl, object requestTo = null)
        {
            GORestRequest restRequest = new GORestRequest(subUrl, Method.PUT);
            restRequest.AddJsonBody(requestTo);

            return Execute<T>(restRequest, 0);
        }

        public T DELETE<T>(string subUrl, object requestTo = null)
        {
            GORestRequest restRequest = new GORestRequest(subUrl, Method.DELETE);
            restRequest.AddJsonBody(requestTo);

            return Execute<T>(restRequest, 0);
        }

        public T Execute<T>(GORestRequest restRequest, int tryCount)
        {
            if(tryCount >= MAX_RELOGIN_TRY_COUNT)
            {
                Logger.writeError("RestfulService/Execute Max Relogin Try Count Over, requestUrl=" + restRequest.Resource);

                throw new WebException(Properties.Resources.MSG_ERR_AUTH_FAIL);
            }

            // A new client is built for each attempt, using the scheme chosen by IsHttps.
            GORestClient restClient = new GORestClient(UrlManager.getDefaultServerURL(ApplicationCommonData.data.IsHttps));
            
            IRestResponse iResponse = restClient.Execute(restRequest);
            
            if(iResponse.StatusCode == HttpStatusCode.OK)
            {
                return BaseTransObject.DeserializeJson<T>(iResponse.Content);
            }
            else if (iResponse.StatusCode == HttpStatusCode.Unauthorized)
            {
                Logger.writeInfo("RestfulService/Execute Relogin Process By Authentication failure. tryCount=" + tryCount);

                // The callback only releases the wait; the re-login result is not checked, so a
                // failed re-login still leads to a resend.
                AutoResetEvent waitHandle = new AutoResetEvent(false);

                ReloginService.GetInstance().ReLoginCommand(delegate(LoginTO loginResult)
                {
                    waitHandle.Set();
                });

                waitHandle.WaitOne();

                return Execute<T>(restRequest, tryCount += 1);
            }
            else
            {                
                string exceptionMsg = String.Format("RestfulService/Execute Exception StatusCode= {0} Resource= {1} Method= {2}", iResponse.StatusCode.ToString(), iResponse.Request.Resource, iResponse.Request.Method.ToString());
                
                Logger.writeError(exceptionMsg);

                // The transport exception is thrown when present; otherwise a WebException reports
                // the status, resource and method.
                throw iResponse.ErrorException ?? new WebException(exceptionMsg);
            }
        }
    }
}
