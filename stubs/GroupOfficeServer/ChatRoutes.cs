// Stand-in for the groupware server: chat paths — rooms and 1:1 chats, their messages, history,
// search, read confirm, push setting, attachment lists and unread counts, computed from ChatState. Every call acts as
// `userSeq` (query or JSON body; one of the session person's accounts), else as the session's current account.
// Each sent message is stored and pushed to every member's chat-port connections as a ChatMessageTO JSON (type chat,
// subtype single/group; unreadCount: the members other than its sender who have not read it); a read confirm is pushed
// as type confirm (to the sender of each message it newly reads: messageId and its unreadCount now), room joins/leaves/
// kick-outs as type presence with subtype roomjoin/roomleave/roomkickout. Types and subtypes go out in lower case (the
// client compares them upper-cased).
//   rooms   (/api/chat/rooms)    POST                        create {userSeq, members:[userSeq]} -> {roomSeq}
//                                GET    /{room}              history (below)
//                                POST   /{room}              send {userSeq, message, cid, resource, attId?} -> {messageId, regDate}
//                                DELETE /{room}              leave it and clear the caller's history
//                                PUT    /{room}/name         rename {userSeq, chatRoomName}
//                                POST   /{room}/members      invite {userSeq, members:[userSeq]}
//                                DELETE /{room}/members/{u}  leave (u = caller) or kick out u
//                                POST   /{room}/confirm      read up to {messageId}
//   1:1     (/api/chat/buddies)  the same on /{buddySeq} (a 1:1 chat is made by its first message), DELETE clears the
//                                caller's history, PUT /{buddy}/name keeps the caller's own name for it,
//                                PUT /{buddy}/push {push:"true"|"false"} the caller's push setting (rooms too)
//   history: ?size&messageId&arrow (prev|next|center): without messageId the newest `size`; data oldest first;
//            page {page: position of the first one (oldest = 0), offset: size, total, lastPage: newest reached}
//   search  (/api/chat/buddies/search) ?chatType(single|room)&chatSeq&keyword&page&size -> newest first, paged
//   attachments (/api/chat/buddies/attaches/{buddy}, /api/chat/rooms/attaches/{room}) ?fileType(image|file)&page&size
//                                newest first, paged; attach {attId, attName, attSize, thumbnailPath (AttachRoutes.cs)}
//   members (/api/chat/members) ?chatType&chatSeq -> {roomName, pushSetting, members:[user]}
//   unread  (/api/chat/unread) -> [{chatType, chatSeq, unreadCount}] for the chats with unread messages
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.Script.Serialization;

namespace GroupOfficeServer
{
    public partial class StandInServer
    {
        public const string UrlChatRooms = "/api/chat/rooms";
        public const string UrlChatBuddies = "/api/chat/buddies";
        public const string UrlSearchChat = "/api/chat/buddies/search";
        public const string UrlAttachBuddy = "/api/chat/buddies/attaches";
        public const string UrlAttachRoom = "/api/chat/rooms/attaches";
        public const string UrlChatMembers = "/api/chat/members";
        public const string UrlChatUnread = "/api/chat/unread";

        static readonly JavaScriptSerializer ChatJson = new JavaScriptSerializer { MaxJsonLength = int.MaxValue };
        static readonly string[] ImageExtensions = { ".jpg", ".jpeg", ".png", ".gif", ".bmp" };

        public readonly ChatState Chats = new ChatState();

        void RegisterChatRoutes()
        {
            foreach (string method in new[] { "GET", "POST", "PUT", "DELETE" })
            {
                Map(method, UrlChatRooms, Rooms);
                Map(method, UrlChatBuddies, Buddies);
            }
            Map("GET", UrlSearchChat, SearchChat);
            Map("GET", UrlAttachBuddy, c => Attaches(c, true));
            Map("GET", UrlAttachRoom, c => Attaches(c, false));
            Map("GET", UrlChatMembers, ChatMembers);
            Map("GET", UrlChatUnread, ChatUnread);
        }

        /// <summary>The account a chat call acts as (null: userSeq is not the session person's).</summary>
        User ChatActor(Call c)
        {
            string userSeq = c.Param("userSeq");
            if (string.IsNullOrEmpty(userSeq)) return CurrentUser(c.Session);
            return State.Accounts(c.Session.RepId).FirstOrDefault(u => u.userId == userSeq);
        }

        static List<string> ParamList(Call c, string name)
        {
            object o;
            var list = c.Json().TryGetValue(name, out o) ? o as System.Collections.IEnumerable : null;
            return list == null || o is string ? new List<string>() : list.Cast<object>().Select(Convert.ToString).ToList();
        }

        object Rooms(Call c)
        {
            User me = ChatActor(c);
            if (me == null) return c.Fail(200, "400", "userSeq is not an account of the session");
            string[] sub = c.Sub.Length == 0 ? new string[0] : c.Sub.Split('/');
            if (sub.Length == 0)
                return c.Method == "POST" ? CreateRoom(c, me) : c.Fail(405, "405", c.Method + " not allowed on " + c.Path);

            ChatRoom room = Chats.Room(sub[0]);
            if (room == null) return c.Fail(404, "404", "no room " + sub[0]);
            string what = c.Method + " " + (sub.Length > 1 ? sub[1] : "");
            if (what == "DELETE ")
            {
                room.ClearedUpTo[me.userId] = Chats.Messages.Where(m => m.Room == room).Select(m => m.Id).DefaultIfEmpty(0).Max();
                if (room.Members.Contains(me.userId)) RemoveMember(room, me, me.userId);
                return Ok();
            }
            if (!room.Members.Contains(me.userId)) return c.Fail(200, "400", "not a member of room " + room.Seq);
            switch (what)
            {
                case "GET ": return History(c, room, me);
                case "POST ": return Send(c, room, me);
                case "PUT name":
                    room.Name = c.Param("chatRoomName");
                    return Ok();
                case "POST members": return Invite(c, room, me);
                case "DELETE members":
                    string member = sub.Length > 2 ? sub[2] : me.userId;
                    if (!room.Members.Contains(member)) return c.Fail(404, "404", "no member " + member + " in room " + room.Seq);
                    RemoveMember(room, me, member);
                    return Ok();
                case "POST confirm": return Confirm(c, room, me);
                case "PUT push":
                    if (c.Param("push") == "false") room.PushOff.Add(me.userId);
                    else room.PushOff.Remove(me.userId);
                    return Ok();
            }
            return c.Fail(404, "404", "unknown path " + c.Method + " " + c.Path);
        }

        object Buddies(Call c)
        {
            User me = ChatActor(c);
            if (me == null) return c.Fail(200, "400", "userSeq is not an account of the session");
            string[] sub = c.Sub.Length == 0 ? new string[0] : c.Sub.Split('/');
            User buddy = sub.Length == 0 ? null : State.UserById(sub[0]);
            if (buddy == null) return c.Fail(404, "404", "no user " + c.Sub);
            string what = c.Method + " " + (sub.Length > 1 ? sub[1] : "");
            ChatRoom room = Chats.Buddy(me.userId, buddy.userId, what == "POST " || what.StartsWith("PUT "));
            switch (what)
            {
                case "GET ": return History(c, room, me);
                case "POST ": return Send(c, room, me);
                case "DELETE ":
                    if (room != null)
                        room.ClearedUpTo[me.userId] = Chats.Messages.Where(m => m.Room == room).Select(m => m.Id).DefaultIfEmpty(0).Max();
                    return Ok();
                case "PUT name":
                    room.Names[me.userId] = c.Param("chatRoomName");
                    return Ok();
                case "PUT push":
                    if (c.Param("push") == "false") room.PushOff.Add(me.userId);
                    else room.PushOff.Remove(me.userId);
                    return Ok();
                case "POST confirm": return room == null ? Ok() : Confirm(c, room, me);
            }
            return c.Fail(404, "404", "unknown path " + c.Method + " " + c.Path);
        }

        object CreateRoom(Call c, User me)
        {
            var members = new List<string> { me.userId };
            members.AddRange(ParamList(c, "members"));
            members = members.Distinct().ToList();
            string unknown = members.FirstOrDefault(m => State.UserById(m) == null);
            if (unknown != null) return c.Fail(404, "404", "no user " + unknown);
            if (members.Count < 2) return c.Fail(200, "400", "a room needs members");
            ChatRoom room = Chats.AddRoom(members);
            return Ok(new Dictionary<string, object> { { "roomSeq", room.Seq } });
        }

        object Invite(Call c, ChatRoom room, User me)
        {
            List<string> ids = ParamList(c, "members");
            string unknown = ids.FirstOrDefault(m => State.UserById(m) == null);
            if (unknown != null) return c.Fail(404, "404", "no user " + unknown);
            foreach (string id in ids.Where(id => !room.Members.Contains(id)).Distinct())
            {
                room.Members.Add(id);
                var presence = PresenceShape(room, "roomjoin", me, id, State.UserById(id).name + " joined the room.");
                foreach (string member in room.Members) Push(member, presence);
            }
            return Ok();
        }

        /// <summary>Leave (member is the caller) or kick-out; the members before the change get the presence.</summary>
        void RemoveMember(ChatRoom room, User me, string member)
        {
            var targets = room.Members.ToList();
            room.Members.Remove(member);
            User gone = State.UserById(member);
            string name = gone == null ? member : gone.name;
            var presence = member == me.userId
                ? PresenceShape(room, "roomleave", me, member, name + " left the room.")
                : PresenceShape(room, "roomkickout", me, member, name + " was removed from the room.");
            foreach (string target in targets) Push(target, presence);
        }

        object Send(Call c, ChatRoom room, User me)
        {
            string attId = c.Param("attId");
            StoredFile file = null;
            if (!string.IsNullOrEmpty(attId) && !State.Files.TryGetValue(attId, out file)) return c.Fail(404, "404", "no file " + attId);
            string text = c.Param("message");
            if (string.IsNullOrEmpty(text) && file == null) return c.Fail(200, "400", "empty message");

            ChatMessage m = Chats.AddMessage(room, me.userId, text ?? file.Name);
            m.File = file;
            m.Cid = c.Param("cid");
            m.Resource = c.Param("resource");
            foreach (string member in room.Members) Push(member, MessageShape(m, member));
            return Ok(new Dictionary<string, object> { { "messageId", m.Id.ToString() }, { "regDate", State.Format(m.At) } });
        }

        // read up to messageId: each message this newly reads goes to its sender as a confirm with that messageId and its
        // unreadCount now (the sender's window shows it); the reader's devices get one confirm for messageId
        object Confirm(Call c, ChatRoom room, User me)
        {
            long id;
            if (!long.TryParse(c.Param("messageId"), out id)) return c.Fail(200, "400", "no messageId");
            long before = room.Mark(room.ReadUpTo, me.userId);
            if (id <= before) return Ok();
            room.ReadUpTo[me.userId] = id;

            var read = Chats.Messages.Where(m => m.Room == room && m.Id > before && m.Id <= id && m.SenderSeq != me.userId)
                .OrderByDescending(m => m.Id).ToList();
            foreach (ChatMessage m in read) Push(m.SenderSeq, ConfirmShape(c, room, me, m.SenderSeq, m.Id));
            Push(me.userId, ConfirmShape(c, room, me, me.userId, id));
            return Ok();
        }

        Dictionary<string, object> ConfirmShape(Call c, ChatRoom room, User me, string target, long messageId)
        {
            ChatMessage m = Chats.Messages.FirstOrDefault(x => x.Room == room && x.Id == messageId);
            return new Dictionary<string, object> {
                { "type", "confirm" }, { "subtype", room.Single ? "single" : "group" }, { "messageId", messageId.ToString() },
                { "message", "" }, { "from", UserShape(me.userId) },
                { "senderSeq", room.Single ? room.Other(me.userId) : target },
                { "to", room.Single ? room.Other(me.userId) : room.Seq }, { "toSeq", room.Single ? room.Other(me.userId) : room.Seq },
                { "unreadCount", m == null ? "0" : Unread(m).ToString() },
                { "resource", c.Param("resource") ?? "" }, { "usePush", "true" }, { "regDate", State.Format(DateTime.Now) } };
        }

        static int Unread(ChatMessage m)
        {
            return m.Room.Members.Count(u => u != m.SenderSeq && m.Room.Mark(m.Room.ReadUpTo, u) < m.Id);
        }

        object History(Call c, ChatRoom room, User me)
        {
            List<ChatMessage> all = room == null ? new List<ChatMessage>() : Chats.Visible(room, me.userId);
            int size = c.IntParam("size", 20);
            if (size <= 0) size = 20;
            int first = Math.Max(0, all.Count - size), count = size;
            long id;
            if (long.TryParse(c.Param("messageId"), out id))
            {
                int at = all.FindIndex(m => m.Id == id);
                if (at < 0) return c.Fail(404, "404", "no message " + id);
                switch (c.Param("arrow"))
                {
                    case "next": first = at + 1; break;
                    case "center": first = Math.Max(0, at - size / 2); break;
                    default: first = Math.Max(0, at - size); count = at - first; break;
                }
            }
            var page = all.Skip(first).Take(count).ToList();
            var a = Ok(page.Select(m => (object)MessageShape(m, me.userId)).ToList());
            a["page"] = new Dictionary<string, object> {
                { "page", first.ToString() }, { "offset", size.ToString() }, { "total", all.Count.ToString() },
                { "lastPage", Bool(first + page.Count >= all.Count) } };
            return a;
        }

        /// <summary>The chat named by chatType/chatSeq for a search, attachment or member call (room null: a 1:1 chat
        /// without messages yet); false after answering 404 when the user or room is unknown.</summary>
        bool ChatFor(Call c, User me, bool single, string chatSeq, out ChatRoom room)
        {
            room = single ? Chats.Buddy(me.userId, chatSeq ?? "", false) : Chats.Room(chatSeq);
            if (single ? State.UserById(chatSeq) != null : room != null && room.Members.Contains(me.userId)) return true;
            c.Fail(404, "404", "no chat " + chatSeq);
            return false;
        }

        object SearchChat(Call c)
        {
            User me = ChatActor(c);
            if (me == null) return c.Fail(200, "400", "userSeq is not an account of the session");
            string keyword = c.Param("keyword");
            if (string.IsNullOrEmpty(keyword)) return c.Fail(200, "400", "no keyword");
            ChatRoom room;
            if (!ChatFor(c, me, c.Param("chatType") != "room", c.Param("chatSeq"), out room)) return null;
            var found = (room == null ? new List<ChatMessage>() : Chats.Visible(room, me.userId))
                .Where(m => m.Text.IndexOf(keyword, StringComparison.OrdinalIgnoreCase) >= 0).Reverse().ToList();
            return Paged(found, c.IntParam("page", 0), c.IntParam("size", 20), null, m => MessageShape(m, me.userId));
        }

        object Attaches(Call c, bool single)
        {
            User me = ChatActor(c);
            if (me == null) return c.Fail(200, "400", "userSeq is not an account of the session");
            ChatRoom room;
            if (!ChatFor(c, me, single, c.Sub, out room)) return null;
            string fileType = c.Param("fileType");
            var files = (room == null ? new List<ChatMessage>() : Chats.Visible(room, me.userId))
                .Where(m => m.File != null && (string.IsNullOrEmpty(fileType) || (fileType == "image") == IsImage(m.File.Name)))
                .Reverse().ToList();
            return Paged(files, c.IntParam("page", 0), c.IntParam("size", 20), null, m => MessageShape(m, me.userId));
        }

        object ChatMembers(Call c)
        {
            User me = ChatActor(c);
            if (me == null) return c.Fail(200, "400", "userSeq is not an account of the session");
            bool single = c.Param("chatType") != "room";
            string chatSeq = c.Param("chatSeq");
            ChatRoom room;
            if (!ChatFor(c, me, single, chatSeq, out room)) return null;
            List<string> members = single ? new List<string> { me.userId, chatSeq } : room.Members;
            string name = null;
            if (room != null && single) room.Names.TryGetValue(me.userId, out name);
            else if (room != null) name = room.Name;
            return Ok(new Dictionary<string, object> {
                { "roomName", name ?? "" }, { "pushSetting", Bool(room == null || !room.PushOff.Contains(me.userId)) },
                { "members", members.Select(UserShape).ToList() } });
        }

        object ChatUnread(Call c)
        {
            User me = ChatActor(c);
            if (me == null) return c.Fail(200, "400", "userSeq is not an account of the session");
            return Ok(Chats.Rooms.Where(r => r.Members.Contains(me.userId))
                .Select(r => new { r, n = Chats.Visible(r, me.userId).Count(m => m.SenderSeq != me.userId && m.Id > r.Mark(r.ReadUpTo, me.userId)) })
                .Where(x => x.n > 0)
                .Select(x => (object)new Dictionary<string, object> {
                    { "chatType", x.r.Single ? "single" : "room" }, { "chatSeq", x.r.Single ? x.r.Other(me.userId) : x.r.Seq },
                    { "unreadCount", x.n.ToString() } }).ToList());
        }

        // ---- shapes and push ----

        Dictionary<string, object> UserShape(string userSeq)
        {
            User u = State.UserById(userSeq);
            return new Dictionary<string, object> {
                { "userSeq", userSeq }, { "userName", u == null ? userSeq : u.name }, { "userImg", u == null ? "" : u.thumbnail ?? "" },
                { "userPosition", u == null ? "" : u.position ?? "" }, { "companyId", u == null ? "" : u.companyId } };
        }

        /// <summary>A ChatMessageTO as the viewer gets it (usePush: the viewer's push setting).</summary>
        Dictionary<string, object> MessageShape(ChatMessage m, string viewer)
        {
            ChatRoom r = m.Room;
            string toSeq = r.Single ? r.Other(m.SenderSeq) : r.Seq;
            Dictionary<string, object> attach = null;
            if (m.File != null)
            {
                attach = new Dictionary<string, object> {
                    { "attId", m.File.Id }, { "attName", m.File.Name }, { "attSize", m.File.Bytes.Length.ToString() },
                    { "thumbnailPath", ThumbnailPath(m.File) } };
            }
            return new Dictionary<string, object> {
                { "type", "chat" }, { "subtype", r.Single ? "single" : "group" }, { "messageId", m.Id.ToString() },
                { "message", m.Text }, { "from", UserShape(m.SenderSeq) }, { "senderSeq", m.SenderSeq },
                { "to", toSeq }, { "toSeq", toSeq }, { "resource", m.Resource ?? "" }, { "cid", m.Cid ?? "" },
                { "regDate", State.Format(m.At) },
                { "unreadCount", Unread(m).ToString() },
                { "usePush", Bool(!r.PushOff.Contains(viewer)) }, { "attach", attach } };
        }

        Dictionary<string, object> PresenceShape(ChatRoom room, string subtype, User actor, string target, string text)
        {
            return new Dictionary<string, object> {
                { "type", "presence" }, { "subtype", subtype }, { "messageId", "" }, { "message", text },
                { "from", UserShape(actor.userId) }, { "senderSeq", actor.userId }, { "to", target }, { "toSeq", room.Seq },
                { "resource", "" }, { "usePush", "true" }, { "regDate", State.Format(DateTime.Now) } };
        }

        /// <summary>To every chat-port connection of the person (any of their accounts: the program connects as the account it
        /// signed in with); nothing when the chat port is not running.</summary>
        void Push(string userSeq, Dictionary<string, object> message)
        {
            if (Chat == null || !Chat.IsRunning) return;
            User user = State.UserById(userSeq);
            string json = ChatJson.Serialize(message);
            foreach (string account in user == null ? new List<string> { userSeq } : State.Accounts(user.repId).Select(u => u.userId).ToList())
                Chat.PushToUser(account, json);
        }

        static bool IsImage(string name)
        {
            return ImageExtensions.Contains((Path.GetExtension(name) ?? "").ToLowerInvariant());
        }
    }
}
