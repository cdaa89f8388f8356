using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Threading;
using GroupOffice.Common;
using GroupOffice.Common.Server;
using GroupOffice.Common.Sqlite;
using GroupOffice.Login.TransObject;
using GroupOfficeServer;
using Xunit;

namespace GroupOffice.Tests
{
    /// <summary>
    /// Every test runs in this one collection: the program keeps its state in statics. The per-user folder
    /// (config.xml, database, log) is a fresh temporary folder.
    /// </summary>
    [CollectionDefinition("program")]
    public class ProgramCollection : ICollectionFixture<TestEnvironment>
    {
    }

    public class TestEnvironment
    {
        /// <summary>
        /// WPF is there (Windows). Under Mono it is not: a call that reaches a WPF type (App, Application.SetCookie) stops there.
        /// </summary>
        public static readonly bool HasWpf = Type.GetType("System.Windows.Application, PresentationFramework, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35") != null;

        /// <summary>
        /// A new Guid per run keeps config.xml and the database apart from any earlier or parallel
        /// run.
        /// </summary>
        public static readonly string DataHome = Path.Combine(Path.GetTempPath(), "go-tests-" + Guid.NewGuid().ToString("N"));

        static TestEnvironment()
        {
            Directory.CreateDirectory(DataHome);
            // Both are set in the static constructor, before any program code looks up the
            // per-user folder. XDG_CONFIG_HOME serves Mono and APPDATA serves Windows, so either
            // way the folder resolves to DataHome.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", DataHome);
            Environment.SetEnvironmentVariable("APPDATA", DataHome);
            // completions of BackgroundWorker go to the thread pool, where a test can wait for them
            SynchronizationContext.SetSynchronizationContext(null);
        }

        /// <summary>
        /// The server stand-in on a free loopback port; the program pointed at it with a fresh session store.
        /// </summary>
        public static StandInServer StartServer()
        {
            StandInServer server = new StandInServer();
            // Port 0 lets the OS pick a free port, which server.Port then reports.
            server.Start("127.0.0.1", 0);
            // A new container drops the session cookies left over from the previous test's server.
            ApplicationCommonData.data.CookieContainer = new System.Net.CookieContainer();
            ApplicationCommonData.data.WasHost = "127.0.0.1:" + server.Port;
            ApplicationConfigData.GetConfig().SetHost(ApplicationCommonData.data.WasHost);
            return server;
        }

        /// <summary>
        /// Signs in as LoginWorker.LoginToServer does (ServerData POST of a LoginReqTO as JSON).
        /// </summary>
        public static LoginTO Login(string id, string password)
        {
            LoginReqTO request = new LoginReqTO() { username = id, password = password, IsQueryString = false };
            return new ServerData().PostSyncCommand<LoginTO>(UrlManager.GetServerContext() + UrlManager.URL_LOGIN, request);
        }

        /// <summary>
        /// Signs in and keeps the account's user seq as GetUserSessionData does.
        /// </summary>
        public static void SignIn(string loginId, string userSeq)
        {
            // The seed's password for every login id is the id followed by "-pw".
            Assert.Equal(GOExCode.SUCCESS, Login(loginId, loginId + "-pw").code);
            // The user seq differs from the login id, for example "carol" and "1003".
            ApplicationCommonData.data.My.UserId = userSeq;
        }

        /// <summary>
        /// Runs one worker command; returns the answer object after checking the result code.
        /// </summary>
        public static T Run<TWorker, T>(Action<TWorker> start, string code = GOExCode.SUCCESS) where TWorker : WorkerBase, new() where T : class
        {
            CommandResultTO result = Wait<CommandResultTO>(done =>
            {
                TWorker worker = new TWorker();
                worker.CommandComplete += r => done(r);
                start(worker);
            });
            Assert.Equal(code, result.code);
            // "as" gives null rather than an exception when obj is of another type.
            return result.obj as T;
        }

        /// <summary>
        /// The first column of a query on the program's database.
        /// </summary>
        public static List<string> Column(string sql)
        {
            List<string> values = new List<string>();
            using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + SqliteData.GetDatabasePath()))
            {
                connection.Open();
                using (SQLiteDataReader reader = new SQLiteCommand(sql, connection).ExecuteReader())
                {
                    while (reader.Read()) values.Add(reader.GetValue(0).ToString());
                }
            }
            return values;
        }

        public static void Execute(string sql)
        {
            using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + SqliteData.GetDatabasePath()))
            {
                connection.Open();
                new SQLiteCommand(sql, connection).ExecuteNonQuery();
            }
        }

        /// <summary>
        /// start must call the callback at least once. A later call overwrites result, and the
        /// value read is the one set before WaitOne returned.
        /// </summary>
        public static T Wait<T>(Action<Action<T>> start) where T : class
        {
            T result = null;
            ManualResetEvent done = new ManualResetEvent(false);
            start(value => { result = value; done.Set(); });
            Assert.True(done.WaitOne(TimeSpan.FromSeconds(30)), "no answer in time");
            return result;
        }
    }
}
