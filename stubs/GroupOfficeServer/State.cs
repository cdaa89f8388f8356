// Stand-in for the groupware server: its state (companies, departments, users, domain codes, favorites,
// sessions, stored files), seeded from seed.json. Every department and user carries a modification stamp, so the
// organisation paths can answer only what changed after a client's revision (`rdate`). Tests change the state through
// the public members; call Touch after changing a department or user so that the change gets a new stamp.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Web.Script.Serialization;

namespace GroupOfficeServer
{
    public class State
    {
        public const string StampFormat = "yyyy-MM-dd'T'HH:mm:ss.fff";

        // ---- seeded from seed.json ----
        public string XmppDomain { get; set; }
        /// <summary>Largest page the server gives for departments, users and relations (the client asks 1000-5000).</summary>
        public int PageSizeLimit { get; set; }
        public List<Company> Companies { get; set; }
        public List<Department> Departments { get; set; }
        public List<User> Users { get; set; }
        public List<DomainCode> DomainCodes { get; set; }
        /// <summary>User groups (notice targets).</summary>
        public List<UserGroup> UserGroups { get; set; }
        /// <summary>Favorite user ids, keyed by the repId of the person who keeps them.</summary>
        public Dictionary<string, List<string>> Favorites { get; set; }
        /// <summary>The messenger version the version check answers, and its importance (normal, urgent).</summary>
        public string MessengerVersion { get; set; }
        public string MessengerImportance { get; set; }
        /// <summary>The server's install language (the link menu's fallback for link names).</summary>
        public string InstallLocale { get; set; }

        // ---- run time ----
        [ScriptIgnore] public Dictionary<string, Session> Sessions = new Dictionary<string, Session>();
        [ScriptIgnore] public Dictionary<string, StoredFile> Files = new Dictionary<string, StoredFile>();
        /// <summary>When set, every path answers HTTP 503 with this message (server upgrade).</summary>
        [ScriptIgnore] public string UpgradeMessage;
        /// <summary>The latest stamp handed out: the revision (`date`) the organisation answers carry.</summary>
        [ScriptIgnore] public DateTime Revision;
        private int fileSeq;
        private static readonly string RunStamp = DateTime.Now.ToString("HHmmss");

        public static State Load(string path)
        {
            var s = new JavaScriptSerializer().Deserialize<State>(File.ReadAllText(path));
            s.Companies = s.Companies ?? new List<Company>();
            s.Departments = s.Departments ?? new List<Department>();
            s.Users = s.Users ?? new List<User>();
            s.DomainCodes = s.DomainCodes ?? new List<DomainCode>();
            s.UserGroups = s.UserGroups ?? new List<UserGroup>();
            s.Favorites = s.Favorites ?? new Dictionary<string, List<string>>();
            if (s.PageSizeLimit <= 0) s.PageSizeLimit = int.MaxValue;
            DateTime now = DateTime.Now;
            s.Revision = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second, now.Millisecond);
            foreach (var c in s.Companies) c.RelationStamp = s.Revision;
            foreach (var d in s.Departments) d.CreatedAt = d.Stamp = s.Revision;
            foreach (var u in s.Users)
            {
                u.CreatedAt = u.Stamp = s.Revision;
                if (string.IsNullOrEmpty(u.repId)) u.repId = u.userId;
            }
            return s;
        }

        /// <summary>A new stamp, later than every earlier one.</summary>
        public DateTime NextStamp()
        {
            DateTime now = DateTime.Now;
            now = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second, now.Millisecond);
            Revision = now > Revision ? now : Revision.AddMilliseconds(1);
            return Revision;
        }

        public static string Format(DateTime? stamp)
        {
            return stamp == null ? null : stamp.Value.ToString(StampFormat, CultureInfo.InvariantCulture);
        }

        /// <summary>A client's revision; null (everything) when empty or not one of ours.</summary>
        public static DateTime? ParseStamp(string rdate)
        {
            DateTime d;
            if (!string.IsNullOrEmpty(rdate) && DateTime.TryParseExact(rdate, StampFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out d))
                return d;
            return null;
        }

        // ---- changes (for tests) ----

        /// <summary>Marks a changed user (added, edited, moved or deleted) so the next sync after the current revision returns it.</summary>
        public void Touch(User u, bool relationChanged = false)
        {
            u.Stamp = NextStamp();
            if (u.CreatedAt == default(DateTime)) { u.CreatedAt = u.Stamp; relationChanged = true; }
            if (u.DeletedAt != null) relationChanged = true;
            if (relationChanged) CompanyOf(u.companyId).RelationStamp = u.Stamp;
        }

        public void Touch(Department d, bool relationChanged = false)
        {
            d.Stamp = NextStamp();
            if (d.CreatedAt == default(DateTime)) { d.CreatedAt = d.Stamp; relationChanged = true; }
            if (d.DeletedAt != null) relationChanged = true;
            if (relationChanged) CompanyOf(d.companyId).RelationStamp = d.Stamp;
        }

        public void RenameUser(string userId, string name)
        {
            User u = UserById(userId);
            u.name = name;
            Touch(u);
        }

        public void DeleteUser(string userId)
        {
            User u = UserById(userId);
            u.DeletedAt = NextStamp();
            Touch(u, true);
        }

        /// <summary>Ends every session (the next call answers 401, the client logs in again).</summary>
        public void DropSessions()
        {
            Sessions.Clear();
        }

        // ---- lookups ----

        public Company CompanyOf(string companyId)
        {
            return Companies.FirstOrDefault(c => c.id == companyId);
        }

        public User UserById(string userId)
        {
            return Users.FirstOrDefault(u => u.userId == userId && u.DeletedAt == null);
        }

        /// <summary>The live accounts of one person (same repId), in data-file order.</summary>
        public List<User> Accounts(string repId)
        {
            return Users.Where(u => u.repId == repId && u.DeletedAt == null).ToList();
        }

        /// <summary>The ids of the companies a session's person belongs to.</summary>
        public List<string> CompanyIds(Session s)
        {
            return Accounts(s.RepId).Select(u => u.companyId).Distinct().ToList();
        }

        public StoredFile AddFile(string name, string contentType, byte[] bytes, Dictionary<string, string> fields, string userId)
        {
            // ids differ from one run to the next: the program caches thumbnails by id
            var f = new StoredFile { Id = RunStamp + (++fileSeq).ToString(), Name = name, ContentType = contentType, Bytes = bytes, Fields = fields, UserId = userId };
            Files[f.Id] = f;
            return f;
        }
    }

    public class Company
    {
        public string id { get; set; }
        public string name { get; set; }
        public string groupDepth { get; set; }
        public string profileAllowed { get; set; }
        public List<string> visibleProfileItems { get; set; }
        /// <summary>Member order columns (positionCode, gradeCode, titleCode, empCode); none: no order config.</summary>
        public List<string> memberOrder { get; set; }
        // configuration the program reads after sign-in
        public List<Link> links { get; set; }
        public bool noteService { get; set; }
        public bool usePubsubCircle { get; set; }
        public bool conference { get; set; }
        public bool useSiteNameConfig { get; set; }
        public bool useOrgUnfoldConfig { get; set; }
        /// <summary>Whether the company's accounts see the organisation chart and may use the PC messenger.</summary>
        public bool useOrg { get; set; }
        public bool pcMessengerAccessible { get; set; }
        /// <summary>Largest chat attachment in MB; 0: no limit.</summary>
        public int maxAttachSize { get; set; }
        public string excludeExtension { get; set; }
        [ScriptIgnore] public DateTime RelationStamp;
    }

    public class Department
    {
        public string id { get; set; }
        public string companyId { get; set; }
        /// <summary>Empty for the company's top department.</summary>
        public string parentId { get; set; }
        public string name { get; set; }
        public string email { get; set; }
        public string sortOrder { get; set; }
        public string sortFlag { get; set; }
        [ScriptIgnore] public DateTime CreatedAt, Stamp;
        [ScriptIgnore] public DateTime? DeletedAt;
    }

    /// <summary>One account: a person in one company. Accounts of one person share repId (the userId of the main one).</summary>
    public class User
    {
        public string userId { get; set; }
        public string repId { get; set; }
        public string companyId { get; set; }
        public string loginId { get; set; }
        public string password { get; set; }
        /// <summary>Login answers redirect "/otpLogin"; the session waits for the OTP step.</summary>
        public bool otp { get; set; }
        /// <summary>Login answers this certType ("normal", "regist", "expireRegist"); the session waits for the certificate step.</summary>
        public string certType { get; set; }
        public bool serviceAdmin { get; set; }
        /// <summary>The OTP number the OTP step accepts, the certificate serial the certificate step accepts, the SSO key.</summary>
        public string otpCode { get; set; }
        public string certSn { get; set; }
        public string ssoKey { get; set; }
        /// <summary>Has the mobile app (answers in the APNS users list).</summary>
        public bool mobileApp { get; set; }
        public string locale { get; set; }
        /// <summary>Unread notes in the note folder (the unread note count answers it).</summary>
        public int noteUnread { get; set; }
        public string name { get; set; }
        public string email { get; set; }
        public string position { get; set; }
        public string positionId { get; set; }
        public string grade { get; set; }
        public string gradeId { get; set; }
        public string employeeNumber { get; set; }
        public string mobileNo { get; set; }
        public string directTel { get; set; }
        public string repTel { get; set; }
        public string fax { get; set; }
        public string thumbnail { get; set; }
        public string customFieldA { get; set; }
        public string customFieldB { get; set; }
        public string customFieldC { get; set; }
        public string customFieldD { get; set; }
        public string customFieldE { get; set; }
        public string job { get; set; }
        public string selfInfo { get; set; }
        public string birthday { get; set; }
        /// <summary>The birthday is on the lunar calendar.</summary>
        public bool lunarCal { get; set; }
        public string anniversary { get; set; }
        // further profile fields (the profile path answers them)
        public string location { get; set; }
        public string homePage { get; set; }
        public string messanger { get; set; }
        public string address { get; set; }
        public string memo { get; set; }
        public string status { get; set; }
        // place in the organisation
        public string deptId { get; set; }
        public string dutyId { get; set; }
        public string dutyName { get; set; }
        public string memberType { get; set; }
        public string sortOrder { get; set; }
        [ScriptIgnore] public DateTime CreatedAt, Stamp;
        [ScriptIgnore] public DateTime? DeletedAt;
    }

    public class DomainCode
    {
        public string id { get; set; }
        public string code { get; set; }
        public string name { get; set; }
        /// <summary>POSITION, GRADE or DUTY (the client's SQL joins on these).</summary>
        public string codeType { get; set; }
        public string sortOrder { get; set; }
        public string companyId { get; set; }
    }

    /// <summary>A named group of users of one company.</summary>
    public class UserGroup
    {
        public string id { get; set; }
        public string name { get; set; }
        public string companyId { get; set; }
        public List<string> members { get; set; }
    }

    public class Session
    {
        public string Id;
        /// <summary>The person (repId); the current account is the person's account in CompanyId.</summary>
        public string RepId;
        public string CompanyId;
        public DateTime Created;
        /// <summary>"otp" or "cert" while a login step is missing; such a session is not live yet.</summary>
        public string Pending;
    }

    public class StoredFile
    {
        public string Id, Name, ContentType, UserId;
        public byte[] Bytes;
        public Dictionary<string, string> Fields;
    }
}
