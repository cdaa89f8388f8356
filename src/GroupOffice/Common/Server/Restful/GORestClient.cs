/*
 * RestSharp client preset with a "GO-PC/" plus app-version user agent and the application's
 * CookieContainer. Requests sent through either constructor therefore carry the cookies held in
 * ApplicationCommonData.
 */
using GroupOffice.Util;
using RestSharp;

namespace GroupOffice.Common.Server.Restful
{
    class GORestClient : RestClient
    {
        public GORestClient()
        {
            this.UserAgent = "GO-PC/" + ControlUtil.GetAppVersionString();
            this.CookieContainer = ApplicationCommonData.data.CookieContainer;
        }

        public GORestClient(string baseUrl)
        : base(baseUrl)
        {
            this.UserAgent = "GO-PC/" + ControlUtil.GetAppVersionString();
            this.CookieContainer = ApplicationCommonData.data.CookieContainer;
        }
    }
}
