// Stand-in for the groupware server: notice paths — notices (pubsub) to the sender's whole
// company or to a circle, the sender's list of them, detail and remove, and the user groups. Every call acts as
// `userSeq` (query or JSON body; one of the session person's accounts), else as the session's current account.
//   notices (/api/chat/pubsubs/circle)
//       POST            send {userSeq, message, resource, accessTarget?, exceptionTarget?} -> {messageId, regDate}
//                       accessTarget null: every user of the sender's company; else the users of the sender's company
//                       in accessTarget less those in exceptionTarget. A circle (CircleData) lists ids: departments,
//                       subDepartments (with every department below), users, domainCodes (position, grade or duty),
//                       userGroups. Each receiver's chat-port connections get a ChatMessageTO JSON: type chat,
//                       subtype pubsub (lower case on the wire), messageId and toSeq the notice's id, from the sender.
//       GET             ?page&size -> the caller's sent notices, newest first, paged
//       GET    /{id}    ?userSeq -> the notice with its receivers' names
//       DELETE /{id}    ?userSeq -> removes it from the sender's notices
//   notice: {messageId, message, regDate, senderSeq, senderName, targetName, receivers?}
//   user groups (/api/usergroup/list) -> [{id, name, companyId}] of the session person's companies
using System;
using System.Collections.Generic;
using System.Linq;

namespace GroupOfficeServer
{
    public partial class StandInServer
    {
        public const string UrlPubsubCircle = "/api/chat/pubsubs/circle";
        public const string UrlUserGroups = "/api/usergroup/list";

        public readonly AlimTalkState AlimTalks = new AlimTalkState();

        void RegisterAlimTalkRoutes()
        {
            foreach (string method in new[] { "GET", "POST", "DELETE" })
                Map(method, UrlPubsubCircle, PubsubCircle);
            // a received notice in the receiver's chat window: read confirm (POST .../{id}/confirm) and remove (DELETE .../{id})
            Map("POST", UrlPubsubs, ReceivedNotice);
            Map("DELETE", UrlPubsubs, ReceivedNotice);
            Map("GET", UrlUserGroups, c => Ok(State.UserGroups.Where(g => State.CompanyIds(c.Session).Contains(g.companyId))
                .Select(g => (object)new Dictionary<string, object> { { "id", g.id }, { "name", g.name }, { "companyId", g.companyId } }).ToList()));
        }

        public const string UrlPubsubs = "/api/chat/pubsubs";

        object ReceivedNotice(Call c)
        {
            Notice notice = AlimTalks.Find((c.Sub ?? "").Trim('/').Split('/')[0]);
            User me = ChatActor(c);
            if (notice == null || me == null || !notice.Receivers.Contains(me.userId))
                return c.Fail(404, "404", "no such notice for this user");
            if (c.Method == "DELETE") notice.Receivers.Remove(me.userId);
            return Ok();
        }

        object PubsubCircle(Call c)
        {
            User me = ChatActor(c);
            if (me == null) return c.Fail(200, "400", "userSeq is not an account of the session");
            if (c.Sub.Length == 0)
            {
                if (c.Method == "POST") return SendNotice(c, me);
                if (c.Method == "DELETE") return c.Fail(405, "405", c.Method + " not allowed on " + c.Path);
                var mine = AlimTalks.Notices.Where(n => n.SenderSeq == me.userId).Reverse().ToList();
                return Paged(mine, c.IntParam("page", 0), c.IntParam("size", 20), null, n => NoticeShape(n, false));
            }
            Notice notice = AlimTalks.Find(c.Sub);
            if (notice == null || notice.SenderSeq != me.userId) return c.Fail(404, "404", "no notice " + c.Sub);
            if (c.Method == "DELETE")
            {
                AlimTalks.Notices.Remove(notice);
                return Ok();
            }
            if (c.Method == "GET") return Ok(NoticeShape(notice, true));
            return c.Fail(405, "405", c.Method + " not allowed on " + c.Path);
        }

        object SendNotice(Call c, User me)
        {
            string text = c.Param("message");
            if (string.IsNullOrEmpty(text)) return c.Fail(200, "400", "empty message");
            object o;
            var access = c.Json().TryGetValue("accessTarget", out o) ? o as Dictionary<string, object> : null;
            var exception = c.Json().TryGetValue("exceptionTarget", out o) ? o as Dictionary<string, object> : null;
            var company = State.Users.Where(u => u.companyId == me.companyId && u.DeletedAt == null).ToList();

            List<string> receivers;
            string targetName;
            if (access == null)
            {
                receivers = company.Select(u => u.userId).ToList();
                targetName = State.CompanyOf(me.companyId).name;
            }
            else
            {
                HashSet<string> except = CircleUsers(exception, company);
                receivers = CircleUsers(access, company).Where(u => !except.Contains(u)).ToList();
                string exceptNames = CircleNames(exception);
                targetName = CircleNames(access) + (exceptNames.Length == 0 ? "" : " (except " + exceptNames + ")");
            }
            if (receivers.Count == 0) return c.Fail(200, "400", "no receivers");

            Notice n = AlimTalks.Add(me.userId, text, c.Param("resource"), targetName, receivers);
            foreach (string receiver in receivers)
            {
                Push(receiver, new Dictionary<string, object> {
                    { "type", "chat" }, { "subtype", "pubsub" }, { "messageId", n.Id }, { "message", n.Text },
                    { "from", UserShape(n.SenderSeq) }, { "senderSeq", n.SenderSeq }, { "to", receiver }, { "toSeq", n.Id },
                    { "resource", n.Resource ?? "" }, { "cid", "" }, { "regDate", State.Format(n.At) }, { "usePush", "true" } });
            }
            return Ok(new Dictionary<string, object> { { "messageId", n.Id }, { "regDate", State.Format(n.At) } });
        }

        static List<string> CircleIds(Dictionary<string, object> circle, string name)
        {
            object o;
            var list = circle != null && circle.TryGetValue(name, out o) ? o as System.Collections.IEnumerable : null;
            return list == null ? new List<string>() : list.Cast<object>().Select(Convert.ToString).ToList();
        }

        /// <summary>The department and every live department below it.</summary>
        List<string> DepartmentTree(string deptId)
        {
            var tree = new List<string> { deptId };
            for (int i = 0; i < tree.Count; i++)
                tree.AddRange(State.Departments.Where(d => d.parentId == tree[i] && d.DeletedAt == null).Select(d => d.id));
            return tree;
        }

        /// <summary>The users of the company a circle names (none for no circle).</summary>
        HashSet<string> CircleUsers(Dictionary<string, object> circle, List<User> company)
        {
            var depts = CircleIds(circle, "departments");
            foreach (string d in CircleIds(circle, "subDepartments")) depts.AddRange(DepartmentTree(d));
            var users = CircleIds(circle, "users");
            var codes = CircleIds(circle, "domainCodes");
            var groups = CircleIds(circle, "userGroups");
            var grouped = State.UserGroups.Where(g => groups.Contains(g.id)).SelectMany(g => g.members ?? new List<string>()).ToList();
            return new HashSet<string>(company.Where(u => depts.Contains(u.deptId) || users.Contains(u.userId) || grouped.Contains(u.userId)
                || codes.Contains(u.positionId) || codes.Contains(u.gradeId) || codes.Contains(u.dutyId)).Select(u => u.userId));
        }

        string CircleNames(Dictionary<string, object> circle)
        {
            Func<string, string> dept = id => { var d = State.Departments.FirstOrDefault(x => x.id == id); return d == null ? id : d.name; };
            var names = CircleIds(circle, "departments").Select(dept)
                .Concat(CircleIds(circle, "subDepartments").Select(id => dept(id) + " and below"))
                .Concat(CircleIds(circle, "users").Select(id => { var u = State.UserById(id); return u == null ? id : u.name; }))
                .Concat(CircleIds(circle, "domainCodes").Select(id => { var d = State.DomainCodes.FirstOrDefault(x => x.id == id); return d == null ? id : d.name; }))
                .Concat(CircleIds(circle, "userGroups").Select(id => { var g = State.UserGroups.FirstOrDefault(x => x.id == id); return g == null ? id : g.name; }));
            return string.Join(", ", names);
        }

        Dictionary<string, object> NoticeShape(Notice n, bool detail)
        {
            User sender = State.UserById(n.SenderSeq);
            var shape = new Dictionary<string, object> {
                { "messageId", n.Id }, { "message", n.Text }, { "regDate", State.Format(n.At) }, { "senderSeq", n.SenderSeq },
                { "senderName", sender == null ? n.SenderSeq : sender.name },
                { "targetName", n.TargetName } };
            if (detail)
                shape["receivers"] = n.Receivers.Select(id => { var u = State.UserById(id); return u == null ? id : u.name; }).ToList();
            return shape;
        }
    }
}
