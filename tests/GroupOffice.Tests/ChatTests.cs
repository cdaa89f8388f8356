/*
 * Drives ChatWorker's room, history, file and unread commands against a StandInServer started per
 * test, and watches what the server pushes over chat connections opened through the agsXMPP client
 * types. ChatListener logs a user in and queues each pushed ChatMessageTO, and the tests pull
 * those messages by type while the worker calls are made as user 1001 (or later as 1002). Other
 * tests cover link previews through OGMeta against a local HttpListener, and the chat top-most
 * flag in SQLite through ChatSqliteTask. Commands go through TestEnvironment.Run, or through
 * TestEnvironment.Wait when the test must wire up events itself.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using agsXMPP;
using GroupOffice.Chat.Data;
using GroupOffice.Chat.Model;
using GroupOffice.Chat.TransObject;
using GroupOffice.Chat.UrlMeta;
using GroupOffice.Chat.Worker;
using GroupOffice.Common;
using GroupOffice.Common.Sqlite;
using GroupOffice.Define;
using GroupOffice.Service;
using GroupOfficeServer;
using Xunit;

namespace GroupOffice.Tests
{
    [Collection("program")]
    public class ChatTests : IDisposable
    {
        /// <summary>
        /// A user's chat-port connection (the agsXMPP stand-in), collecting the ChatMessageTOs pushed to it.
        /// </summary>
        internal class ChatListener : IDisposable
        {
            /// <summary>
            /// One connection per listener; it stays open until Dispose closes it.
            /// </summary>
            private readonly XmppClientConnection connection = new XmppClientConnection();
            /// <summary>
            /// Messages arrive on the connection's own thread, so a BlockingCollection lets Next
            /// wait for them from the test thread.
            /// </summary>
            private readonly BlockingCollection<ChatMessageTO> received = new BlockingCollection<ChatMessageTO>();

            public ChatListener(StandInServer server, string userSeq)
            {
                ManualResetEvent login = new ManualResetEvent(false);
                // The JID domain comes from the server state, while the TCP connection goes to the
                // loopback address on the server's chat port.
                connection.Server = server.State.XmppDomain;
                connection.ConnectServer = "127.0.0.1";
                connection.Port = server.ChatPortNumber;
                connection.Username = userSeq;
                // The chat password is derived from the user number by EncryptRule, so the
                // listener needs no secret of its own.
                connection.Password = EncryptRule.encryptChatRule(userSeq);
                // A "_pc_" resource prefix is the form the presence tests in ChatWindowTests treat
                // as a PC device.
                connection.Resource = "_pc_" + userSeq;
                // The event is set only when the login succeeds; the wait below blocks the
                // constructor for up to 10 seconds, so a test only sends once the user is online.
                connection.OnLogin += sender => login.Set();
                // Each message body is parsed as a JSON ChatMessageTO and queued in arrival order.
                connection.OnMessage += (sender, msg) => received.Add(BaseTransObject.DeserializeJson<ChatMessageTO>(msg.Body));
                connection.Open();
                Assert.True(login.WaitOne(TimeSpan.FromSeconds(10)), "no chat login");
            }

            /// <summary>
            /// Takes queued messages in order, drops any whose upper-cased type differs from the
            /// argument, and returns the first match. Dropped messages are gone for later calls,
            /// and each take waits up to 10 seconds.
            /// </summary>
            public ChatMessageTO Next(string type)
            {
                ChatMessageTO cmto;
                while (received.TryTake(out cmto, TimeSpan.FromSeconds(10)))
                {
                    if (cmto.type.ToUpper() == type) return cmto;
                }
                // Reached when 10 seconds pass with nothing queued.
                throw new TimeoutException("no " + type + " message");
            }

            public void Dispose()
            {
                connection.Close();
            }
        }

        private readonly StandInServer server;

        public ChatTests()
        {
            server = TestEnvironment.StartServer();
            TestEnvironment.SignIn("alice", "1001");
        }

        public void Dispose()
        {
            server.Stop();
        }
        /// <summary>
        /// Only the invited members are passed; the creator 1001 also ends up in the room, as the
        /// member list check shows.
        /// </summary>
        private string CreateRoom(params string[] members)
        {
            List<ChatMemberModelItem> items = members.Select(m => new ChatMemberModelItem() { memberSeq = m }).ToList();
            return TestEnvironment.Run<ChatWorker, CreateRoomTO>(w => w.CreateRoomCommand(items)).data.roomSeq;
        }

        private List<string> Members(string roomSeq)
        {
            // The members are read as user 1001 and returned in the order the server lists them.
            return TestEnvironment.Run<ChatWorker, ChatMembersTO>(w => w.GetChatMembersCommand(ChatType.room, roomSeq, "1001")).data.members.Select(m => m.userSeq).ToList();
        }

        [Fact]
        public void RoomIsCreatedRenamedAndLosesMembers()
        {
            string roomSeq = CreateRoom("1002", "1003");
            Assert.Equal(new[] { "1001", "1002", "1003" }, Members(roomSeq));

            Assert.IsType<RoomReNameTo>(TestEnvironment.Run<ChatWorker, RoomReNameTo>(w => w.SetRoomReNameCommand(roomSeq, "Launch plans", "1001", ChatType.room)));
            Assert.Equal("Launch plans", TestEnvironment.Run<ChatWorker, ChatMembersTO>(w => w.GetChatMembersCommand(ChatType.room, roomSeq, "1001")).data.roomName);

            using (ChatListener carol = new ChatListener(server, "1003"))
            {
                // User 1001 removes 1003, and 1003's connection must get a presence message of the
                // room-kickout subtype, addressed to 1003, with the room number in toSeq.
                TestEnvironment.Run<ChatWorker, BaseTransObject>(w => w.RoomKickoutCommand(roomSeq, "1001", "1003"));
                ChatMessageTO kickout = carol.Next(ChatMessageTO.TYPE_PRESENCE);
                Assert.Equal(ChatMessageTO.SUBTYPE_ROOMKICKOUT, kickout.subtype.ToUpper());
                Assert.Equal("1003", kickout.to);
                Assert.Equal(roomSeq, kickout.toSeq);
            }
            Assert.Equal(new[] { "1001", "1002" }, Members(roomSeq));

            TestEnvironment.Run<ChatWorker, BaseTransObject>(w => w.RoomLeaveCommand(roomSeq, "1001"));
            // Once 1001 leaves, the server's room holds only 1002, and the member query made as
            // 1001 is expected to answer "404".
            Assert.Equal(new[] { "1002" }, server.Chats.Room(roomSeq).Members);
            TestEnvironment.Run<ChatWorker, ChatMembersTO>(w => w.GetChatMembersCommand(ChatType.room, roomSeq, "1001"), "404");
        }

        [Fact]
        public void ChatRemoveClearsTheCallersHistory()
        {
            // The arguments are the chat type, the partner 1002, the sender 1001, the text and the
            // client id "c1".
            TestEnvironment.Run<ChatWorker, SendMessageTO>(w => w.SendMessageCommand(ChatType.single, "1002", "1001", "see you", "c1"));
            Assert.Single(TestEnvironment.Run<ChatWorker, ChatHistoryTO>(w => w.GetChatHistoryCommand(ChatType.single, "1002", "1001", null, null, 20)).data);

            // Removing the chat clears only 1001's history with 1002, so the same history query
            // then comes back empty.
            Assert.IsType<RemoveChatHistoryTO>(TestEnvironment.Run<ChatWorker, RemoveChatHistoryTO>(w => w.ChatRemoveCommand("1002", ChatType.single, "1001")));
            Assert.Empty(TestEnvironment.Run<ChatWorker, ChatHistoryTO>(w => w.GetChatHistoryCommand(ChatType.single, "1002", "1001", null, null, 20)).data);
        }

        [Fact]
        public void RoomMessageIsStoredPushedAndConfirmed()
        {
            string roomSeq = CreateRoom("1002", "1003");
            using (ChatListener alice = new ChatListener(server, "1001"))
            using (ChatListener bob = new ChatListener(server, "1002"))
            {
                // Three notes plus the later "hello room" make four messages, the count the unread
                // checks rely on.
                for (int i = 1; i <= 3; i++)
                    TestEnvironment.Run<ChatWorker, SendMessageTO>(w => w.SendMessageCommand(ChatType.room, roomSeq, "1001", "note " + i, "c" + i));
                string messageId = TestEnvironment.Run<ChatWorker, SendMessageTO>(w => w.SendMessageCommand(ChatType.room, roomSeq, "1001", "hello room", "c4")).data.messageId;

                // With no anchor id and no direction, a page of 2 holds the newest two messages,
                // oldest first, and counts as the last page.
                ChatHistoryTO page = TestEnvironment.Run<ChatWorker, ChatHistoryTO>(w => w.GetChatHistoryCommand(ChatType.room, roomSeq, "1001", null, null, 2));
                Assert.Equal(new[] { "note 3", "hello room" }, page.data.Select(m => m.message));
                Assert.Equal(messageId, page.data[1].messageId);
                Assert.Equal(PageData.LASTPAGE_TRUE, page.page.lastPage);
                // Going back from "note 3" with ARROW_PREV gives the two messages before it, again
                // oldest first, reported as page "0".
                ChatHistoryTO older = TestEnvironment.Run<ChatWorker, ChatHistoryTO>(w => w.GetChatHistoryCommand(ChatType.room, roomSeq, "1001", page.data[0].messageId, ChatWorker.ARROW_PREV, 2));
                Assert.Equal(new[] { "note 1", "note 2" }, older.data.Select(m => m.message));
                Assert.Equal("0", older.page.page);
                // The search for "NOTE" finds the lower-case notes, newest first; page 0 of size 2
                // holds "note 3" and "note 2", and since "note 1" is still left, lastPage is
                // false.
                ChatHistoryTO found = TestEnvironment.Run<ChatWorker, ChatHistoryTO>(w => w.SearchChatHistoryCommand(ChatType.room, roomSeq, "1001", "NOTE", 0, 2));
                Assert.Equal(new[] { "note 3", "note 2" }, found.data.Select(m => m.message));
                Assert.Equal(PageData.LASTPAGE_FALSE, found.page.lastPage);

                ChatMessageTO pushed = null;
                // User 1002 gets all four group pushes in send order; the loop keeps the last one,
                // which is "hello room".
                for (int i = 0; i < 4; i++) pushed = bob.Next(ChatMessageTO.TYPE_CHAT);
                Assert.Equal(ChatMessageTO.SUBTYPE_GROUP, pushed.subtype.ToUpper());
                Assert.Equal(messageId, pushed.messageId);
                Assert.Equal("hello room", pushed.message);
                Assert.Equal("1001", pushed.from.userSeq);
                Assert.Equal("Alice Kim", pushed.from.userName);
                Assert.Equal(roomSeq, pushed.toSeq);
                // The push carries the sending client's own XMPP resource from
                // ApplicationCommonData.
                Assert.Equal(ApplicationCommonData.data.Xmpp.Resource, pushed.resource);
                // "2" counts the room's members other than the sender, 1002 and 1003, who have not
                // read the message yet.
                Assert.Equal("2", pushed.unreadCount);

                // The session switches to user 1002, so the unread and confirm commands below run
                // as that user.
                TestEnvironment.SignIn("bob", "1002");
                ChatUnreadData unread = TestEnvironment.Run<ChatWorker, ChatUnreadTO>(w => w.GetUnreadCommand("1002")).data.Single();
                // All four room messages are still unread for 1002.
                Assert.Equal("4", unread.unreadCount);
                // Confirming the newest message clears all four for 1002; the sender's connection
                // then gets a confirm push whose count "1" leaves only 1003 unread.
                TestEnvironment.Run<ChatWorker, BaseTransObject>(w => w.ConfirmCommand(ChatType.room, roomSeq, "1002", messageId));
                ChatMessageTO confirm = alice.Next(ChatMessageTO.TYPE_CONFIRM);
                Assert.Equal(messageId, confirm.messageId);
                Assert.Equal("1002", confirm.from.userSeq);
                Assert.Equal(roomSeq, confirm.toSeq);
                Assert.Equal("1", confirm.unreadCount);
                Assert.Empty(TestEnvironment.Run<ChatWorker, ChatUnreadTO>(w => w.GetUnreadCommand("1002")).data);
            }
        }

        [Fact]
        public void SentFileIsListedAndDownloads()
        {
            // The file is written under TestEnvironment.DataHome, the same place the downloaded
            // copy goes.
            string source = Path.Combine(TestEnvironment.DataHome, "minutes.bin");
            byte[] bytes = new byte[30000];
            // The fixed seed gives the same 30000 bytes on every run, and the download is later
            // compared with them byte for byte.
            new Random(9).NextBytes(bytes);
            File.WriteAllBytes(source, bytes);

            ConcurrentQueue<object> statuses = new ConcurrentQueue<object>();
            // The worker is set up by hand so its CommandStatus progress events can be collected;
            // done fires from CommandComplete.
            CommandResultTO sent = TestEnvironment.Wait<CommandResultTO>(done =>
            {
                ChatWorker worker = new ChatWorker();
                worker.CommandStatus += status => statuses.Enqueue(status);
                worker.CommandComplete += r => done(r);
                worker.SendFileCommand(ChatType.single, "1002", "1001", source, "f1");
            });
            Assert.Equal(GOExCode.SUCCESS, sent.code);
            // progress comes through the thread pool, possibly after the completion
            Assert.True(SpinWait.SpinUntil(() => statuses.Any(s => s is DownUploadStatusInfo), 5000));

            // The .bin file is listed under FILETYPE_FILE, with its name and its size as text,
            // while the image list stays empty.
            ChatHistoryTO files = TestEnvironment.Run<ChatWorker, ChatHistoryTO>(w => w.GetAttachListCommand(ChatType.single, "1002", "1001", ChatWorker.FILETYPE_FILE, 0, 20));
            ChatMessageAttach attach = files.data.Single().attach;
            Assert.Equal("minutes.bin", attach.attName);
            Assert.Equal("30000", attach.attSize);
            Assert.Empty(TestEnvironment.Run<ChatWorker, ChatHistoryTO>(w => w.GetAttachListCommand(ChatType.single, "1002", "1001", ChatWorker.FILETYPE_IMAGE, 0, 20)).data);

            string target = Path.Combine(TestEnvironment.DataHome, "minutes-copy.bin");
            // The download looks the attachment up by attId and writes it to target.
            TestEnvironment.Run<ChatWorker, DownloadFileTO>(w => w.DownloadFileCommand(attach.attId, attach.attName, target));
            Assert.Equal(bytes, File.ReadAllBytes(target));
            // An unknown attachment id is expected to answer "404".
            TestEnvironment.Run<ChatWorker, DownloadFileTO>(w => w.DownloadFileCommand("999", "none.bin", target + ".none"), "404");
        }

        [Fact]
        public void OGMetaReadsOgTagsAndFallsBack()
        {
            // Binding to port 0 lets the system pick a free port; the probe is stopped at once so
            // HttpListener can take that port.
            var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string baseUrl = "http://127.0.0.1:" + port + "/";
            Dictionary<string, string> pages = new Dictionary<string, string>
            {
                { "/og", "<html><head><title>Plain</title><meta property=\"og:title\" content=\"Launch &amp; plans\"/>"
                    + "<meta property=\"og:description\" content=\"Q3 launch\"/><meta property=\"og:url\" content=\"http://go.example/launch\"/>"
                    + "<meta property=\"og:image\" content=\"/img/launch.png\"/></head><body></body></html>" },
                { "/plain", "<html><head><title> Team page </title><meta name=\"description\" content=\"Who we are\"/></head></html>" }
            };
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(baseUrl);
            listener.Start();
            // GetContext blocks on a pool thread, one request at a time. When the finally block
            // closes the listener, GetContext throws and the empty catch ends the loop; a path
            // missing from pages ends the loop the same way.
            ThreadPool.QueueUserWorkItem(_ =>
            {
                try
                {
                    while (listener.IsListening)
                    {
                        HttpListenerContext ctx = listener.GetContext();
                        byte[] body = Encoding.UTF8.GetBytes(pages[ctx.Request.Url.AbsolutePath]);
                        ctx.Response.ContentType = "text/html; charset=utf-8";
                        ctx.Response.OutputStream.Write(body, 0, body.Length);
                        ctx.Response.Close();
                    }
                }
                catch (Exception) { }
            });
            try
            {
                // The og: tags win over the plain title. The &amp; entity is decoded, and the
                // relative og:image path is resolved against the page address, giving baseUrl +
                // "img/launch.png".
                OGMeta og = OGMeta.GetMetaData(baseUrl + "og");
                Assert.Equal("Launch & plans", og.Title);
                Assert.Equal("Q3 launch", og.Description);
                Assert.Equal("http://go.example/launch", og.Url);
                Assert.Equal(baseUrl + "img/launch.png", og.Image);

                // With no og: tags, the title is taken from <title> with its spaces trimmed, the
                // description from the meta description, the Url from the requested address, and
                // the image is left null.
                OGMeta plain = OGMeta.GetMetaData(baseUrl + "plain");
                Assert.Equal("Team page", plain.Title);
                Assert.Equal("Who we are", plain.Description);
                Assert.Equal(baseUrl + "plain", plain.Url);
                Assert.Null(plain.Image);
            }
            finally
            {
                listener.Close();
            }
        }

        [Fact]
        public void ChatTopMostIsKeptAcrossAReload()
        {
            // CheckDatabaseVersion runs before any task uses the database, and runs again after
            // the add, like a program restart, which the top-most mark must survive.
            new SqliteData().CheckDatabaseVersion();
            // Each call makes a new ChatSqliteTask, starts one operation on it and blocks until
            // delegateTaskComplete hands back the SqliteResultTO.
            Func<Action<ChatSqliteTask>, SqliteResultTO> task = start => TestEnvironment.Wait<SqliteResultTO>(done =>
            {
                ChatSqliteTask t = new ChatSqliteTask();
                t.delegateTaskComplete += obj => done(obj as SqliteResultTO);
                start(t);
            });

            Assert.Equal(GOExCode.SUCCESS, task(t => t.AddChatTopMost("room9001_1001")).code);
            new SqliteData().CheckDatabaseVersion();
            // obj is an int: 1 for the marked chat key and 0 for a key never marked.
            Assert.Equal(1, (int)task(t => t.GetChatTopMost("room9001_1001")).obj);
            Assert.Equal(0, (int)task(t => t.GetChatTopMost("single1002_1001")).obj);

            task(t => t.RemoveChatTopMost("room9001_1001"));
            Assert.Equal(0, (int)task(t => t.GetChatTopMost("room9001_1001")).obj);
        }
    }
}
