/*
 * Reads the session id from the shared cookie container, either for the default server or for a
 * group company's site. Both paths build a host URL and return the value of the cookie named
 * gossocookie, or an empty string when none is found.
 */
using GroupOffice.Common.Server;
using System;
using System.Net;

namespace GroupOffice.Common.Server
{
    class CookieManager
    {
        public static string getCurrentCookieSessionID()
        {
            string host = UrlManager.getDefaultServerURL();
            return GetCookieSessionId(host);
        }

        public static string getCompanyCookieSessionID(string companyId)
        {
            // The company URL uses https only when HTTPS is on and its scope is ALL.
            bool isHttps = ApplicationCommonData.data.IsHttps && ApplicationCommonData.data.HttpsScope == HttpsScope.ALL;
            string host = UrlManager.getServerURL(isHttps, ApplicationCommonData.data.GroupCompany.GetCompanyInfo(companyId).SiteUrl);
            return GetCookieSessionId(host);
        }

        private static string GetCookieSessionId(string host)
        {
            string sessionId = string.Empty;
            CookieCollection cookie = ApplicationCommonData.data.CookieContainer.GetCookies(new Uri(host));


            foreach (Cookie ck in cookie)
            {
                // The name match ignores case, and if several cookies match, the last one wins.
                if (ck.Name.ToLower().Equals("gossocookie"))
                {
                    sessionId = ck.Value;
                }
            }

            return sessionId;
        }
    }
}
