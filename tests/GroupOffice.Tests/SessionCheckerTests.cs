using System;
using GroupOffice.Common;
using GroupOffice.Common.Server;
using GroupOffice.Login.TransObject;
using GroupOffice.Login.Worker;
using GroupOfficeServer;
using Xunit;

namespace GroupOffice.Tests
{
    /// <summary>SessionChecker and SessionCheckerTask against the stand-in: alive, relogin of an expired session, the 5-minute cache.</summary>
    [Collection("program")]
    public class SessionCheckerTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance per test, so each test gets its own server; Dispose stops
        /// it.
        /// </summary>
        readonly StandInServer server = TestEnvironment.StartServer();

        public SessionCheckerTests()
        {
            TestEnvironment.Login("alice", "alice-pw");
            // relogin signs in with the stored ID and password
            ApplicationConfigData.GetConfig().SetUserID("alice");
            ApplicationConfigData.GetConfig().SetPassword("alice-pw", false);
        }

        public void Dispose()
        {
            server.Stop();
        }

        static AliveTO CheckTask()
        {
            // SessionCheckerTask is one shared instance, and its answer arrives through the
            // callback.
            return TestEnvironment.Wait<AliveTO>(done => SessionCheckerTask.GetInstance().SessionCheckerCommand(result => done(result)));
        }

        static CommandResultTO IsAlive(bool cacheUse)
        {
            return TestEnvironment.Wait<CommandResultTO>(done =>
            {
                SessionChecker checker = new SessionChecker();
                checker.CommandComplete += result => done(result);
                // With cacheUse true, a check within five minutes of the last success skips the
                // server call.
                checker.isAliveCommand(cacheUse);
            });
        }

        [Fact]
        public void TaskAnswersLiveSessionAndRelogsInExpiredOne()
        {
            AliveTO live = CheckTask();
            Assert.Equal(GOExCode.SUCCESS, live.code);

            string expired = CookieManager.getCurrentCookieSessionID();
            // With the sessions gone, the next check meets 401 and relogs in with the stored
            // account.
            server.State.DropSessions();
            AliveTO relogged = CheckTask();
            string renewed = CookieManager.getCurrentCookieSessionID();
            Assert.NotEqual(expired, renewed);
            Assert.True(server.State.Sessions.ContainsKey(renewed));
            // after the relogin SessionChecker hands the session cookie to WPF (Application.SetCookie): without WPF it
            // stops there and the task answers the server's first 401
            Assert.Equal(TestEnvironment.HasWpf ? GOExCode.SUCCESS : GOExCode.ERR_S_UNAUTHORIZED, relogged.code);
        }

        [Fact]
        public void CacheSkipsTheCallForFiveMinutes()
        {
            // A real call that succeeds fills the cache for the next check.
            CommandResultTO called = IsAlive(false);
            Assert.Equal(GOExCode.SUCCESS, called.code);
            Assert.IsType<AliveTO>(called.obj);

            server.State.DropSessions();
            // The check just before succeeded, so the cached answer is SUCCESS with no obj even
            // though the session is gone.
            CommandResultTO cached = IsAlive(true);
            Assert.Equal(GOExCode.SUCCESS, cached.code);
            Assert.Null(cached.obj);
            Assert.Empty(server.State.Sessions); // no call, so no relogin
        }
    }
}
