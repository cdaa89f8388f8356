/*
 * Drives ServerData, RestfulService and ReloginService against a StandInServer started for each
 * test. The tests cover synchronous and asynchronous GET, PUT and DELETE with the session cookie,
 * single and multi-file upload, download with progress, relogin after dropped sessions, and
 * mapping of server errors to GOExCode values. Asynchronous calls become return values through
 * TestEnvironment.Wait on delegateServerData or CommandComplete. The tests change server.State
 * (sessions, favorites, upgrade message) between calls to force each server answer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Threading;
using GroupOffice.Common;
using GroupOffice.Common.Server;
using GroupOffice.Common.Server.Restful;
using GroupOffice.Login.TransObject;
using GroupOfficeServer;
using Xunit;

namespace GroupOffice.Tests
{
    [Collection("program")]
    public class ServerTests : IDisposable
    {
        /// <summary>
        /// Only DataMember-marked members take part in serialization, so these properties mirror
        /// the upload answer and expose the name, size and download path the server assigns.
        /// </summary>
        [DataContract]
        class UploadedTO : BaseTransObject
        {
            [DataMember] public UploadedData data { get; set; }
        }

        [DataContract]
        class UploadedData
        {
            [DataMember] public string id { get; set; }
            [DataMember] public string name { get; set; }
            [DataMember] public string size { get; set; }
            [DataMember] public string path { get; set; }
        }

        class TokenLoginReqTO : BaseReqTransObject
        {
            public string token { get; set; }
            public string companyId { get; set; }
        }

        // several files in one upload request (ServerData.UploadFile sends one)
        class FilesUpload : ServerData
        {
            /// <summary>
            /// The content type is set first, then UploadFilesCommand sends the whole list to
            /// URL_CHAT_FILES; the outcome arrives later on CommandComplete.
            /// </summary>
            public void Upload(List<UploadFile> files)
            {
                SetContentType(CONTENTTYPE_MULTIPARTFORM);
                UploadFilesCommand(UrlManager.URL_CHAT_FILES, files, null);
            }
        }

        /// <summary>
        /// Assigned in the constructor and stopped in Dispose, so every test talks to its own
        /// server.
        /// </summary>
        private readonly StandInServer server;

        public ServerTests()
        {
            server = TestEnvironment.StartServer();
        }

        public void Dispose()
        {
            server.Stop();
        }

        [Fact]
        public void SyncAndAsyncCallsCarryTheSessionCookie()
        {
            LoginTO login = TestEnvironment.Login("alice", "alice-pw");
            Assert.Equal(GOExCode.SUCCESS, login.code);
            // The answer's xmppHost points at the loopback address of the running server.
            Assert.StartsWith("127.0.0.1:", login.data.xmppHost);
            string sessionId = CookieManager.getCurrentCookieSessionID();
            // The cookie's session id must be one the server recorded, tying client cookie to
            // server state.
            Assert.True(server.State.Sessions.ContainsKey(sessionId));

            // Casting null picks the GetSyncCommand overload whose second parameter is
            // BaseReqTransObject.
            Assert.Equal(GOExCode.SUCCESS, new ServerData().GetSyncCommand<AliveTO>(UrlManager.URL_ALIVE, (BaseReqTransObject)null).code);

            ServerData formData = new ServerData();
            formData.SetContentType(ServerData.CONTENTTYPE_FORM_URLENCODE);
            // The current session id serves as the token; the form-urlencoded PUT switches the
            // session to company 1, and the answer echoes that company.
            SessionSwitchTO switched = formData.PutSyncCommand<SessionSwitchTO>(UrlManager.URL_TOKENLOGIN,
                new TokenLoginReqTO() { token = sessionId, companyId = "1" });
            Assert.Equal("1", switched.data.companyId);

            BaseTransObject removed = new ServerData().DeleteSyncCommand<BaseTransObject>(UrlManager.URL_USER_FAVORITE + "/1002", (BaseReqTransObject)null);
            Assert.Equal(GOExCode.SUCCESS, removed.code);
            // Deleting favorite 1002 removes it from alice's (1001) list in server state.
            Assert.DoesNotContain("1002", server.State.Favorites["1001"]);

            object answer = TestEnvironment.Wait<object>(done =>
            {
                ServerData serverData = new ServerData();
                serverData.delegateServerData += result => done(result);
                serverData.GetAsyncCommand<AliveTO>(UrlManager.URL_ALIVE);
            });
            // IsType both checks the asynchronous result's type and casts it for the code read.
            Assert.Equal(GOExCode.SUCCESS, Assert.IsType<AliveTO>(answer).code);

            server.State.DropSessions();
            // With the session dropped, plain ServerData reports ERR_S_UNAUTHORIZED as a code; it
            // neither throws nor signs in again.
            Assert.Equal(GOExCode.ERR_S_UNAUTHORIZED, new ServerData().GetSyncCommand<AliveTO>(UrlManager.URL_ALIVE, (BaseReqTransObject)null).code);
        }

        [Fact]
        public void FilesUploadAndDownloadWithProgress()
        {
            TestEnvironment.Login("alice", "alice-pw");
            string source = Path.Combine(TestEnvironment.DataHome, "report.bin");
            byte[] bytes = new byte[50000];
            // Seed 3 gives the same 50000 bytes on every run; the server reports the size as the
            // string "50000".
            new Random(3).NextBytes(bytes);
            File.WriteAllBytes(source, bytes);

            UploadedTO uploaded = TestEnvironment.Wait<UploadedTO>(done =>
            {
                ServerData serverData = new ServerData();
                serverData.delegateServerData += result => done(result as UploadedTO);
                // The handler's as-cast gives null for any other answer type, which then fails at
                // the code check.
                serverData.UploadFile(UrlManager.URL_CHAT_FILES, source, new UploadedTO());
            });
            Assert.Equal(GOExCode.SUCCESS, uploaded.code);
            Assert.Equal("report.bin", uploaded.data.name);
            Assert.Equal("50000", uploaded.data.size);

            string target = Path.Combine(TestEnvironment.DataHome, "report-copy.bin");
            List<DownUploadStatus> statuses = new List<DownUploadStatus>();
            object downloaded = TestEnvironment.Wait<object>(done =>
            {
                ServerData serverData = new ServerData();
                // The lock is needed because status callbacks can run at the same time as other
                // callbacks adding to the list.
                serverData.delegateServerDataStatus += status => { lock (statuses) statuses.Add(((DownUploadStatusInfo)status).status); };
                serverData.delegateServerData += result => done(result);
                serverData.DownloadFile(uploaded.data.path, target, new BaseTransObject());
            });
            Assert.Equal(GOExCode.SUCCESS, ((BaseTransObject)downloaded).code);
            Assert.Equal(bytes, File.ReadAllBytes(target));
            // progress is posted through the thread pool: neither its order nor its arrival before the result is kept
            for (int i = 0; i < 50 && !statuses.Contains(DownUploadStatus.Finish); i++) System.Threading.Thread.Sleep(100);
            Assert.Contains(DownUploadStatus.Start, statuses);
            Assert.Contains(DownUploadStatus.Doing, statuses);
            Assert.Contains(DownUploadStatus.Finish, statuses);

            // two files: the declared length counts the line end after each of them
            CommandResultTO both = TestEnvironment.Wait<CommandResultTO>(done =>
            {
                FilesUpload upload = new FilesUpload();
                upload.CommandComplete += result => done(result);
                // Both parts use the field name "file"; the second is the downloaded copy, so two
                // 50000-byte parts go up.
                upload.Upload(new List<UploadFile> { new UploadFile() { Name = "file", Filename = source }, new UploadFile() { Name = "file", Filename = target } });
            });
            Assert.Equal(GOExCode.SUCCESS, both.code);

            BaseTransObject unknown = new ServerData().DownloadFileSync(UrlManager.URL_CHAT_FILES + "/nothing/none.txt",
                Path.Combine(TestEnvironment.DataHome, "none.txt"), new BaseTransObject());
            // A path the server lacks comes back as "404" in the returned object's code, not as an
            // exception.
            Assert.Equal("404", unknown.code);
        }

        [Fact]
        public void RestfulServiceRelogsInOnceAndGivesUpAfterTheLimit()
        {
            TestEnvironment.Login("alice", "alice-pw");
            // Relogin signs in from these stored values, so they are set before any session is
            // dropped.
            ApplicationConfigData.GetConfig().SetUserID("alice");
            ApplicationConfigData.GetConfig().SetPassword("alice-pw", false);
            string firstSession = CookieManager.getCurrentCookieSessionID();

            server.State.DropSessions();
            // RestfulService meets the 401, signs in once and repeats the GET, so the call
            // succeeds under a new session id.
            AliveTO alive = new RestfulService().GET<AliveTO>(UrlManager.URL_ALIVE);
            Assert.Equal(GOExCode.SUCCESS, alive.code);
            Assert.NotEqual(firstSession, CookieManager.getCurrentCookieSessionID());

            LoginTO conflict = TestEnvironment.Wait<LoginTO>(done => ReloginService.GetInstance().CheckConflictSessionCommand(firstSession, result => done(result)));
            // The old session id now conflicts with the current one; the current id itself answers
            // SUCCESS.
            Assert.Equal(GOExCode.ERR_CONFICT_SESSION, conflict.code);
            LoginTO same = TestEnvironment.Wait<LoginTO>(done => ReloginService.GetInstance().CheckConflictSessionCommand(CookieManager.getCurrentCookieSessionID(), result => done(result)));
            Assert.Equal(GOExCode.SUCCESS, same.code);

            ApplicationConfigData.GetConfig().SetPassword("wrong", false);
            server.State.DropSessions();
            // With a wrong stored password the relogin fails, and RestfulService throws the
            // WebException instead of trying again.
            Assert.Throws<WebException>(() => new RestfulService().GET<AliveTO>(UrlManager.URL_ALIVE));

            // a server that answers the relogin itself with 401: the waiting caller gets a failure, not a wait on the relogin
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string refusingHost = "127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            HttpListener refusing = new HttpListener();
            refusing.Prefixes.Add("http://" + refusingHost + "/");
            refusing.Start();
            new Thread(() =>
            {
                // Every request gets 401 until Close makes GetContext throw and ends the loop;
                // IsBackground keeps the thread from holding the process open.
                try { while (true) { HttpListenerContext call = refusing.GetContext(); call.Response.StatusCode = 401; call.Response.Close(); } }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
            // Both the host in ApplicationCommonData and the configured host point at the refusing
            // listener, so the relogin's sign-in goes there.
            ApplicationCommonData.data.WasHost = refusingHost;
            ApplicationConfigData.GetConfig().SetHost(refusingHost);
            LoginTO refused = TestEnvironment.Wait<LoginTO>(done => ReloginService.GetInstance().ReLoginCommand(result => done(result)));
            refusing.Close();
            // Any failure code passes, as long as ReLoginCommand calls back at all.
            Assert.NotEqual(GOExCode.SUCCESS, refused.code);
        }

        [Fact]
        public void ReloginAnswersEveryWaitingCaller()
        {
            TestEnvironment.Login("alice", "alice-pw");
            ApplicationConfigData.GetConfig().SetUserID("alice");
            ApplicationConfigData.GetConfig().SetPassword("alice-pw", false);
            // The starting count lets the test show that eight overlapping callers add exactly one
            // server session.
            int sessions = server.State.Sessions.Count;
            List<LoginTO> answers = new List<LoginTO>();
            // Nine signals are expected: eight from the threads below and one from the caller
            // started inside the later callback.
            CountdownEvent answered = new CountdownEvent(9);
            ReloginService.DelegateReLoginTask answer = result => { lock (answers) answers.Add(result); answered.Signal(); };

            // requests that meet the 401 together wait for one relogin
            Barrier together = new Barrier(8);
            for (int i = 0; i < 8; i++)
            {
                new Thread(() => { together.SignalAndWait(); ReloginService.GetInstance().ReLoginCommand(answer); }).Start();
            }
            // CurrentCount 1 means all eight overlapping callers have been answered.
            Assert.True(SpinWait.SpinUntil(() => answered.CurrentCount == 1, TimeSpan.FromSeconds(30)), "not every caller was answered");
            Assert.Equal(sessions + 1, server.State.Sessions.Count);

            // one that comes while a relogin hands out its answers gets the next relogin
            ReloginService.GetInstance().ReLoginCommand(result =>
            {
                new Thread(() => ReloginService.GetInstance().ReLoginCommand(answer)).Start();
                Thread.Sleep(500);
            });
            Assert.True(answered.Wait(TimeSpan.FromSeconds(30)), "a caller was left waiting");
            // answers holds the nine results of the shared delegate, and each one must be SUCCESS.
            Assert.All(answers, result => Assert.Equal(GOExCode.SUCCESS, result.code));
        }

        [Fact]
        public void ServerErrorsMapToResultCodes()
        {
            TestEnvironment.Login("alice", "alice-pw");

            // A DELETE on the alive URL, which the server refuses for that method, makes the
            // synchronous call throw ERR_C_SERVER_NOTALLOWMETHOD.
            GOException notAllowed = Assert.Throws<GOException>(() => new ServerData().DeleteSyncCommand<AliveTO>(UrlManager.URL_ALIVE, (BaseReqTransObject)null));
            Assert.Equal(GOExCode.ERR_C_SERVER_NOTALLOWMETHOD, notAllowed.GoCode);

            server.State.UpgradeMessage = "Please update the messenger";
            GOException upgrade = Assert.Throws<GOException>(() => new ServerData().GetSyncCommand<AliveTO>(UrlManager.URL_ALIVE, (BaseReqTransObject)null));
            Assert.Equal(GOExCode.ERR_S_UPGRADE, upgrade.GoCode);
            // GoMessage carries the server's upgrade text through unchanged.
            Assert.Equal("Please update the messenger", upgrade.GoMessage);

            // the worker path: CommandComplete hands the failure on as a GOException
            server.Stop();
            object unreachable = TestEnvironment.Wait<object>(done =>
            {
                ServerData serverData = new ServerData();
                serverData.delegateServerData += result => done(result);
                serverData.GetAsyncCommand<AliveTO>(UrlManager.URL_ALIVE);
            });
            // With the server stopped the connection fails, and the asynchronous result is a
            // GOException carrying ERR_C_HTTPWEBREQUEST.
            Assert.Equal(GOExCode.ERR_C_HTTPWEBREQUEST, Assert.IsType<GOException>(unreachable).GoCode);
        }
    }
}
