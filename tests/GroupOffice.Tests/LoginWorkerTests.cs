/*
 * Runs LoginWorker's sign-in chains against a StandInServer and checks what each chain leaves
 * behind. That includes the session data in ApplicationCommonData, the company configs, the SQLite
 * member, department and favorite tables, and UsersInfoMap. The steps cover the plain password
 * login, the follow-up member sync, the OTP, certificate and SSO steps, and the re-login that
 * answers an expired session. Each worker call goes through Run, which waits for CommandComplete.
 * The constructor resets the SQLite schema and the user map, so counts start from nothing in each
 * test.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Security;
using GroupOffice.Common;
using GroupOffice.Common.Server;
using GroupOffice.Common.Sqlite;
using GroupOffice.Login.TransObject;
using GroupOffice.Login.Worker;
using GroupOffice.Member.Model;
using GroupOffice.Member.Worker;
using GroupOffice.Organization.Model;
using GroupOfficeServer;
using Xunit;

namespace GroupOffice.Tests
{
    /// <summary>
    /// LoginWorker against the stand-in. Its login chain ends at the XMPP step, which takes the WPF App
    /// (App.Current): the tests assert what the chain did before it, not the worker's last code.
    /// </summary>
    [Collection("program")]
    public class LoginWorkerTests : IDisposable
    {
        /// <summary>
        /// The field initializer starts a new server for each test instance, and Dispose stops it.
        /// </summary>
        readonly StandInServer server = TestEnvironment.StartServer();

        public LoginWorkerTests()
        {
            new SqliteData().CheckDatabaseVersion();
            // The map is a process-wide singleton, so it is cleared for the counts below to hold.
            UsersInfoMap.Instance().usersInfoMap.Clear();
        }

        public void Dispose()
        {
            server.Stop();
        }

        [Fact]
        public void LoginStoresSessionOrganisationFavoritesAndUsersUpToTheXmppStep()
        {
            // carol: one person with an account in both companies
            Run(worker => worker.loginCommand(new LoginReqTO() { username = "carol" }, Secure("carol-pw")));

            // The session takes the signed-in account 1003 and makes company 1 current, while
            // company 2 is still known to GroupCompany.
            Assert.Equal("1003", ApplicationCommonData.data.My.UserId);
            Assert.Equal("Carol Park", ApplicationCommonData.data.My.UserName);
            Assert.Equal("1", ApplicationCommonData.data.CurruntCompany.CompanyId);
            Assert.Equal("Beta Industries", ApplicationCommonData.data.GroupCompany.GetCompanyInfo("2").CompanyName);
            Assert.Equal(new[] { "1", "2" }, ApplicationConfigData.GetConfig().GetCompanyConfigs().Select(c => c.CompanyId).OrderBy(id => id));
            // The XMPP host is set to the local server's address, even though the chain stops
            // before the XMPP login.
            Assert.StartsWith("127.0.0.1:", ApplicationCommonData.data.Xmpp.XmppHost);

            // The login writes the whole organization to SQLite: 7 members, 4 departments and the
            // two favorites.
            Assert.Equal(7, TestEnvironment.Column("SELECT mem_id FROM member").Count);
            Assert.Equal(4, TestEnvironment.Column("SELECT id FROM department").Count);
            Assert.Equal(new[] { "1001", "2002" }, TestEnvironment.Column("SELECT id FROM favorite_user ORDER BY id"));

            Assert.Equal(7, UsersInfoMap.Instance().usersInfoMap.Count);
            // ApnsFlag is true only for the accounts the server lists as having the mobile app,
            // here 1002 and not 1003.
            Assert.True(((UserInfoModel)UsersInfoMap.Instance().usersInfoMap["1002"]).ApnsFlag);   // bob has the mobile app
            Assert.False(((UserInfoModel)UsersInfoMap.Instance().usersInfoMap["1003"]).ApnsFlag);
            Assert.Empty(server.Chat.Connections);
        }

        [Fact]
        public void MemberSyncRunsItsWholeChainWithTheOrganisationInSqlite()
        {
            Run(worker => worker.loginCommand(new LoginReqTO() { username = "alice" }, Secure("alice-pw")));
            // Emptying the table and the map makes the sync fill them again from the server.
            TestEnvironment.Execute("DELETE FROM member");
            UsersInfoMap.Instance().usersInfoMap.Clear();

            CommandResultTO result = Run(worker => worker.MemberSyncCommand());

            Assert.Equal(GOExCode.SUCCESS, result.code);
            // The sync ends with the mobile-app user list as its result object, after writing
            // company 1's four members and the signed-in user's favorites.
            Assert.IsType<ApnsUsersTO>(result.obj);
            Assert.Equal(new[] { "1001", "1002", "1003", "1004" }, TestEnvironment.Column("SELECT mem_id FROM member WHERE companyid=1 ORDER BY mem_id"));
            Assert.Equal(new[] { "1002", "1003" }, TestEnvironment.Column("SELECT id FROM favorite_user ORDER BY id"));
            Assert.True(((UserInfoModel)UsersInfoMap.Instance().usersInfoMap["1002"]).ApnsFlag);
        }

        [Fact]
        public void OtpCertificateAndSsoSignInSteps()
        {
            LoginReqTO dave = new LoginReqTO() { username = "dave" };
            // This account needs a second step: the password login answers ERR_C_OTP, and a wrong
            // code gets ERR_C_OTP_FAIL.
            Assert.Equal(GOExCode.ERR_C_OTP, Run(worker => worker.loginCommand(dave, Secure("dave-pw"))).code);
            Assert.Equal(GOExCode.ERR_C_OTP_FAIL, Run(worker => worker.otpLoginCommand(new OTPLoginReqTO() { otp = "135790" }, dave)).code);
            Run(worker => worker.otpLoginCommand(new OTPLoginReqTO() { otp = "246810" }, dave));
            Assert.Equal("1004", ApplicationCommonData.data.My.UserId);   // went on to the session data
            // A direct alive call with no request object succeeds, showing the OTP step left a
            // working session.
            Assert.Equal(GOExCode.SUCCESS, new ServerData().GetSyncCommand<AliveTO>(UrlManager.URL_ALIVE, (BaseReqTransObject)null).code);

            LoginReqTO erin = new LoginReqTO() { username = "erin" };
            // This account must pass the certificate step: an unknown serial number fails, and the
            // matching serial and DN sign in 2001.
            Assert.Equal(GOExCode.ERR_C_CERT, Run(worker => worker.loginCommand(erin, Secure("erin-pw"))).code);
            Assert.NotEqual(GOExCode.SUCCESS, Run(worker => worker.CheckCertCommand(new CheckCertReqTO() { sn = "CERT-9999" })).code);
            Run(worker => worker.CheckCertCommand(new CheckCertReqTO() { sn = "CERT-2001", dn = "CN=Erin Jung" }));
            Assert.Equal("2001", ApplicationCommonData.data.My.UserId);

            // SSO: the key from the start arguments (--sso-key), the signed-in login id kept in the settings
            ApplicationCommonData.data.functionPolicy.UseSSOLogin = true;
            try
            {
                // The SSO step reads its key from the start arguments: an unknown key answers
                // ERR_C_SSO_FAIL, while a known key signs in 1002 and stores "bob" as the login
                // id.
                ApplicationCommonData.data.StartArgument.ArgumentDictionary["--sso-key"] = "sso-nobody";
                Assert.Equal(GOExCode.ERR_C_SSO_FAIL, Run(worker => worker.ssoLoginCommand()).code);
                ApplicationCommonData.data.StartArgument.ArgumentDictionary["--sso-key"] = "sso-bob";
                Run(worker => worker.ssoLoginCommand());
                Assert.Equal("1002", ApplicationCommonData.data.My.UserId);
                Assert.Equal("bob", ApplicationConfigData.GetConfig().GetUserID());
            }
            finally
            {
                // The policy flag and the argument live in the shared ApplicationCommonData, so
                // both are undone even when an assertion fails.
                ApplicationCommonData.data.functionPolicy.UseSSOLogin = false;
                ApplicationCommonData.data.StartArgument.ArgumentDictionary.Remove("--sso-key");
            }
        }

        [Fact]
        public void OtpAccountsExpiredSessionIsAnsweredByAReloginThatWorks()
        {
            LoginReqTO dave = new LoginReqTO() { username = "dave" };
            Run(worker => worker.loginCommand(dave, Secure("dave-pw")));
            Run(worker => worker.otpLoginCommand(new OTPLoginReqTO() { otp = "246810" }, dave));
            // as the login page after sign-in
            ApplicationConfigData.GetConfig().SetUserID("dave");
            ApplicationConfigData.GetConfig().SetPassword("dave-pw", false);

            // a worker that meets the 401 has ReloginService sign in again (no OTP step) and asks once more
            server.State.DropSessions();
            IndividualProfileModel alice = TestEnvironment.Run<UserProfileWorker, IndividualProfileModel>(worker => worker.GetUserProfileCommand("1001"));
            Assert.Equal("Alice Kim", alice.name);
        }

        /// <summary>
        /// Each call makes a new LoginWorker and blocks until its CommandComplete, returning that
        /// result. Because the chain ends at the XMPP step, some tests ignore the returned code and
        /// check side effects instead.
        /// </summary>
        static CommandResultTO Run(Action<LoginWorker> start)
        {
            return TestEnvironment.Wait<CommandResultTO>(done =>
            {
                LoginWorker worker = new LoginWorker();
                worker.CommandComplete += result => done(result);
                start(worker);
            });
        }

        /// <summary>
        /// loginCommand takes its password as a SecureString, built here one character at a time.
        /// </summary>
        static SecureString Secure(string text)
        {
            SecureString secure = new SecureString();
            foreach (char c in text) secure.AppendChar(c);
            return secure;
        }
    }
}
