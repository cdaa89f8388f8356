// Stand-in for the groupware server: sign-in and session paths — login, alive, token login
// (company switch), logout, the user session, and attachment upload / download.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GroupOfficeServer
{
    public partial class StandInServer
    {
        public const string UrlLogin = "/api/login";
        public const string UrlAlive = "/api/alive";
        public const string UrlTokenLogin = "/api/tokenlogin";
        public const string UrlLogout = "/api/logout";
        public const string UrlUserSession = "/api/user/session";
        /// <summary>POST multipart: upload; GET {UrlFiles}/{id}[/{name}]: download.</summary>
        public const string UrlFiles = "/api/chat/files";

        void RegisterSessionRoutes()
        {
            Map("POST", UrlLogin, Login, true);
            Map("GET", UrlAlive, c => new Dictionary<string, object> { { "code", "200" }, { "message", "" } });
            Map("POST", UrlTokenLogin, TokenLogin, true);
            Map("PUT", UrlTokenLogin, TokenLogin, true);
            Map("POST", UrlLogout, Logout);
            Map("GET", UrlUserSession, UserSession);
            Map("POST", UrlFiles, Upload);
            Map("GET", UrlFiles, Download);
        }

        /// <summary>The account a session stands for now: the person's account in the session's company.</summary>
        public User CurrentUser(Session s)
        {
            return State.Accounts(s.RepId).FirstOrDefault(u => u.companyId == s.CompanyId);
        }

        static string SessionCookie(string id)
        {
            return CookieName + "=" + id + "; Path=/";
        }

        // body LoginReqTO {username, password, companyId?} -> LoginTO {code, data:{xmppDomain, xmppHost, redirect, certType}}
        object Login(Call c)
        {
            string username = c.Param("username"), password = c.Param("password"), companyId = c.Param("companyId");
            var accounts = State.Users.Where(u => u.DeletedAt == null && u.loginId == username).ToList();
            User user = accounts.FirstOrDefault(u => u.companyId == companyId) ?? accounts.FirstOrDefault();
            if (user == null || user.password != password)
                return new Dictionary<string, object> { { "code", "E100" }, { "message", "Invalid user ID or password." } };

            // GO-Keep: Authentication is the program's relogin of a signed-in user: no OTP or certificate step again
            bool keep = c.Request.Headers["GO-Keep"] == "Authentication";
            var s = new Session { Id = Guid.NewGuid().ToString("N"), RepId = user.repId, CompanyId = user.companyId, Created = DateTime.Now };
            if (!keep && user.otp) s.Pending = "otp";
            else if (!keep && !string.IsNullOrEmpty(user.certType)) s.Pending = "cert";
            State.Sessions[s.Id] = s;
            c.SetCookies.Add(SessionCookie(s.Id));
            return Ok(new Dictionary<string, object> {
                { "xmppDomain", State.XmppDomain },
                { "xmppHost", Host + ":" + ChatPortNumber },
                { "redirect", s.Pending == "otp" ? "/otpLogin" : null },
                { "certType", s.Pending == "cert" ? user.certType : null } });
        }

        // token=<session id>&companyId=<id> (query or form body) -> SessionSwitchTO {code, data:{companyId}}
        object TokenLogin(Call c)
        {
            Session s = c.Session;
            string token = c.Param("token");
            if (!string.IsNullOrEmpty(token))
            {
                State.Sessions.TryGetValue(token, out s);
                if (s != null && s.Pending != null) s = null;
            }
            if (s == null) return c.Fail(401, "401", "no live session");

            string companyId = c.Param("companyId");
            if (!State.Accounts(s.RepId).Any(u => u.companyId == companyId))
                return new Dictionary<string, object> { { "code", "400" }, { "message", "not a member of company " + companyId } };
            s.CompanyId = companyId;
            c.SetCookies.Add(SessionCookie(s.Id));
            return Ok(new Dictionary<string, object> { { "companyId", companyId } });
        }

        object Logout(Call c)
        {
            State.Sessions.Remove(c.Session.Id);
            c.SetCookies.Add(CookieName + "=; Path=/; Expires=Thu, 01 Jan 1970 00:00:00 GMT");
            return Ok();
        }

        // -> UserSessionTO {code, data: UserSessionData}
        object UserSession(Call c)
        {
            Session s = c.Session;
            User me = CurrentUser(s);
            if (me == null) return c.Fail(404, "404", "no account in company " + s.CompanyId);
            Company company = State.CompanyOf(me.companyId);
            TimeZoneInfo tz = TimeZoneInfo.Local;
            TimeSpan offset = tz.GetUtcOffset(DateTime.Now);
            var companies = State.Accounts(s.RepId).Select(u => (object)new Dictionary<string, object> {
                { "id", u.companyId },
                { "companyName", State.CompanyOf(u.companyId).name },
                { "siteUrl", Host + ":" + Port },
                { "userId", u.userId },
                { "userLoginId", u.loginId },
                { "userUseOrg", Bool(State.CompanyOf(u.companyId).useOrg) },
                { "userPcMessengerAccessible", Bool(State.CompanyOf(u.companyId).pcMessengerAccessible) },
                { "groupDepth", State.CompanyOf(u.companyId).groupDepth } }).ToList();
            return Ok(new Dictionary<string, object> {
                { "id", me.userId }, { "name", me.name }, { "email", me.email }, { "position", me.position },
                { "thumbnail", me.thumbnail ?? "" }, { "companyId", me.companyId }, { "companyName", company.name },
                { "loginId", me.loginId }, { "lastLoginedAt", State.Format(s.Created) },
                { "locale", me.locale ?? "en" }, { "serviceAdmin", Bool(me.serviceAdmin) },
                { "timeZone", new Dictionary<string, object> {
                    { "location", tz.Id },
                    { "gmt", (offset < TimeSpan.Zero ? "-" : "+") + offset.ToString("hh\\:mm") },
                    { "offset", ((int)offset.TotalMinutes).ToString() },
                    { "displayName", tz.DisplayName } } },
                { "useOrg", Bool(company.useOrg) }, { "repId", me.repId }, { "companies", companies } });
        }

        // multipart/form-data (ServerData.UploadFiles): the "file" part is stored, the other parts kept as its fields
        // -> {code, data:{id, name, size, path, contentType}}; path is the download path
        object Upload(Call c)
        {
            List<Multipart.Part> parts = Multipart.Parse(c.Request.ContentType, c.Body);
            Multipart.Part file = parts.FirstOrDefault(p => p.FileName != null);
            if (file == null) return c.Fail(200, "400", "no file part");
            var fields = parts.Where(p => p.FileName == null).ToDictionary(p => p.Name, p => p.Text);
            StoredFile f = State.AddFile(file.FileName, file.ContentType ?? "application/octet-stream", file.Data, fields, CurrentUser(c.Session)?.userId);
            return Ok(FileInfo(f));
        }

        public static Dictionary<string, object> FileInfo(StoredFile f)
        {
            return new Dictionary<string, object> {
                { "id", f.Id }, { "name", f.Name }, { "size", f.Bytes.Length.ToString() },
                { "path", UrlFiles + "/" + f.Id + "/" + Uri.EscapeDataString(f.Name) }, { "contentType", f.ContentType } };
        }

        // GET /api/chat/files/{id}[/{name}] -> the bytes with their content type. Unknown: HTTP 200, content type
        // "text/json" (not application/*: ServerData.Download writes any application/* answer to the file) and
        // {code:"404", message} — that is what makes ServerData report the server's error TO.
        object Download(Call c)
        {
            string id = c.Sub.Split('/')[0];
            StoredFile f;
            if (!State.Files.TryGetValue(id, out f))
            {
                c.Fail(200, "404", "no file " + id);
                c.ContentType = "text/json; charset=utf-8";
                return null;
            }
            c.ContentType = f.ContentType;
            c.Output = f.Bytes;
            return null;
        }
    }
}
