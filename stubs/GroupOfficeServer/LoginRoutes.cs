// Stand-in for the groupware server: the sign-in steps and the configuration the program reads after
// sign-in — OTP and certificate steps, SSO login, version, mobile-app users, link menu, mobile base config,
// chat config and news. Values come from seed.json (companies' config and links, users' OTP code, certificate, SSO key).
using System;
using System.Collections.Generic;
using System.Linq;

namespace GroupOfficeServer
{
    public partial class StandInServer
    {
        public const string UrlOtpLogin = "/api/otpLogin";
        public const string UrlSsoLogin = "/public/common/sso/pc";
        public const string UrlCheckCert = "/api/check/cert";
        public const string UrlVersion = "/api/device/version/check";
        public const string UrlApnsTokens = "/api/apns/tokens/online";
        public const string UrlMessengerLinks = "/api/messenger/links";
        public const string UrlMobileBaseConfig = "/api/mobile/baseconfig";
        public const string UrlChatConfig = "/api/chatconfig";
        public const string UrlMyNews = "/api/my/news";

        void RegisterLoginRoutes()
        {
            Map("POST", UrlOtpLogin, c => PendingStep(c, "otp", u => u.otpCode == c.Param("otp")), true);
            Map("POST", UrlCheckCert, c => PendingStep(c, "cert", u => u.certSn == c.Param("sn")), true);
            Map("POST", UrlSsoLogin, SsoLogin, true);
            Map("GET", UrlVersion, c => Ok(new Dictionary<string, object> { { "version", State.MessengerVersion }, { "importance", State.MessengerImportance } }), true);
            Map("GET", UrlApnsTokens, c => Ok(State.Users.Where(u => u.DeletedAt == null && u.mobileApp).Select(u => u.userId).ToList()));
            Map("GET", UrlMessengerLinks, MessengerLinks);
            Map("GET", UrlMobileBaseConfig, MobileBaseConfig);
            Map("GET", UrlChatConfig, c => Ok(new Dictionary<string, object> { { "excludeExtension", State.CompanyOf(c.Session.CompanyId).excludeExtension } }));
            Map("GET", UrlMyNews, c => Ok());
        }

        // the OTP number or the certificate of a session that login left waiting for that step
        object PendingStep(Call c, string step, Func<User, bool> passes)
        {
            Session s;
            string sid = c.Cookie(CookieName);
            if (sid == null || !State.Sessions.TryGetValue(sid, out s) || s.Pending != step)
                return c.Fail(401, "401", "no session waiting for " + step);
            if (!passes(State.Accounts(s.RepId).First(u => u.companyId == s.CompanyId)))
                return new Dictionary<string, object> { { "code", "E101" }, { "message", step + " check failed" } };
            s.Pending = null;
            return Ok();
        }

        // ?authKey=<the user's SSO key> -> LoginTO, as login does
        object SsoLogin(Call c)
        {
            User user = State.Users.FirstOrDefault(u => u.DeletedAt == null && u.ssoKey != null && u.ssoKey == c.Param("authKey"));
            if (user == null)
                return new Dictionary<string, object> { { "code", "E100" }, { "message", "Invalid SSO key." } };
            var s = new Session { Id = Guid.NewGuid().ToString("N"), RepId = user.repId, CompanyId = user.companyId, Created = DateTime.Now };
            State.Sessions[s.Id] = s;
            c.SetCookies.Add(SessionCookie(s.Id));
            return Ok(new Dictionary<string, object> { { "xmppDomain", State.XmppDomain }, { "xmppHost", Host + ":" + ChatPortNumber } });
        }

        // LinkMenuTO: id, popupWidth and popupHeight are numbers (the client reads int)
        object MessengerLinks(Call c)
        {
            Company company = State.CompanyOf(c.Session.CompanyId);
            var links = (company.links ?? new List<Link>()).Select(l => (object)new Dictionary<string, object> {
                { "id", l.id }, { "url", l.url }, { "location", l.location }, { "systemLink", Bool(l.systemLink) },
                { "popupWidth", l.popupWidth }, { "popupHeight", l.popupHeight }, { "useQuickLink", Bool(l.useQuickLink) },
                { "koname", l.koname }, { "jpname", l.jpname }, { "zhcnname", l.zhcnname }, { "zhtwname", l.zhtwname },
                { "viname", l.viname }, { "enname", l.enname } }).ToList();
            return Ok(new Dictionary<string, object> { { "links", links }, { "installLocale", State.InstallLocale } });
        }

        // MobileBaseConfigTO: booleans and a number, as the client's data class reads them
        object MobileBaseConfig(Call c)
        {
            Company company = State.CompanyOf(c.Session.CompanyId);
            return Ok(new Dictionary<string, object> {
                { "noteService", company.noteService }, { "usePubsubCircle", company.usePubsubCircle },
                { "conference", company.conference }, { "useSiteNameConfig", company.useSiteNameConfig }, { "useOrgUnfoldConfig", company.useOrgUnfoldConfig },
                { "chatConfigModel", new Dictionary<string, object> { { "attachSizeLimit", company.maxAttachSize > 0 }, { "maxAttachSize", company.maxAttachSize } } } });
        }
    }

    /// <summary>A quick link of a company's link menu.</summary>
    public class Link
    {
        public int id { get; set; }
        /// <summary>The link's name in each language (none: the program falls back on the install language's).</summary>
        public string koname { get; set; }
        public string jpname { get; set; }
        public string zhcnname { get; set; }
        public string zhtwname { get; set; }
        public string viname { get; set; }
        public string enname { get; set; }
        public string url { get; set; }
        /// <summary>NEW (browser), EXE (program) or SELF (inside the messenger).</summary>
        public string location { get; set; }
        public bool systemLink { get; set; }
        public bool useQuickLink { get; set; }
        public int popupWidth { get; set; }
        public int popupHeight { get; set; }
    }
}
