using System;
using System.Linq;
using GroupOffice.Common;
using GroupOffice.Common.Server;
using GroupOffice.LinkMenu.TransObject;
using GroupOffice.Login.Worker;
using GroupOffice.Main.Model;
using GroupOffice.Member.TransObject;
using GroupOfficeServer;
using Xunit;

namespace GroupOffice.Tests
{
    /// <summary>
    /// Company switch as the organisation page runs it: SessionSwitchWorker against the stand-in, signed in
    /// as carol, who has an account in each of the seed's companies (1003 in Alpha Corporation, 2003 in Beta Industries).
    /// </summary>
    [Collection("program")]
    public class SessionSwitchTests : IDisposable
    {
        /// <summary>
        /// The field initializer runs before the constructor, so the server is up and the program
        /// points at it before the sign-in below. Each test gets a new instance, hence a new server
        /// and cookie store, and Dispose stops it.
        /// </summary>
        readonly StandInServer server = TestEnvironment.StartServer();

        public SessionSwitchTests()
        {
            Assert.Equal(GOExCode.SUCCESS, TestEnvironment.Login("carol", "carol-pw").code);
            OrganizationTests.LoadSession();
            // the link menu of company 1, as sign-in leaves it
            ApplicationCommonData.data.LegacyLinkMenu = new LinkMenuModel();
            ApplicationCommonData.data.LegacyLinkMenu.LoadLinkMenu(new ServerData().GetSyncCommand<LinkMenuTO>(
                UrlManager.GetServerContext() + UrlManager.URL_MESSENGER_LINKS, (BaseReqTransObject)null));
            // Set to true so the switch can show it turning false under company 2 and true again
            // on the way back.
            ApplicationCommonData.data.functionPolicy.UseNoteMail = true;
        }

        public void Dispose()
        {
            server.Stop();
        }

        [Fact]
        public void SwitchesToTheOtherCompanyAndBack()
        {
            // Kept so later checks can tell whether the switch replaced this exact instance.
            LinkMenuModel companyOneMenu = ApplicationCommonData.data.LegacyLinkMenu;
            Assert.True(companyOneMenu.IsShow);

            Assert.Equal(GOExCode.SUCCESS, Switch("2").code);
            ApplicationCommonData data = ApplicationCommonData.data;
            Assert.Equal("2", data.CurruntCompany.CompanyId);
            Assert.Equal("Beta Industries", data.CurruntCompany.CompanyName);
            Assert.Equal("2003", data.My.UserId);
            // Single(): the switch moves the one existing server session to the other company
            // rather than opening a second one.
            Assert.Equal("2", server.State.Sessions.Values.Single().CompanyId);
            // company 2's configuration and link menu (no links, no notes)
            Assert.NotSame(companyOneMenu, data.LegacyLinkMenu);
            Assert.False(data.LegacyLinkMenu.IsShow);
            Assert.False(data.functionPolicy.UseNoteMail);
            // the session now answers as the account in company 2
            Assert.Equal("2003", new ServerData().GetSyncCommand<UserSessionTO>(UrlManager.GetServerContext() + UrlManager.URL_USER_SESSION).data.id);

            Assert.Equal(GOExCode.SUCCESS, Switch("1").code);
            Assert.Equal("1", data.CurruntCompany.CompanyId);
            Assert.Equal("Alpha Corporation", data.CurruntCompany.CompanyName);
            Assert.Equal("1003", data.My.UserId);
            Assert.Equal(3, data.LegacyLinkMenu.GetLinkMenuCollection().Count);
            Assert.True(data.functionPolicy.UseNoteMail);
        }

        [Fact]
        public void RollsBackToThePreviousCompanyWhenTheServerRefuses()
        {
            LinkMenuModel companyOneMenu = ApplicationCommonData.data.LegacyLinkMenu;
            // carol's account in company 2 is gone on the server; the program still offers the company
            server.State.DeleteUser("2003");

            CommandResultTO result = Switch("2");
            // The refusal code is compared as the string "400", not a GOExCode constant.
            Assert.Equal("400", result.code);
            ApplicationCommonData data = ApplicationCommonData.data;
            Assert.Equal("1", data.CurruntCompany.CompanyId);
            Assert.Equal("Alpha Corporation", data.CurruntCompany.CompanyName);
            Assert.Equal("1003", data.My.UserId);
            Assert.Equal("127.0.0.1:" + server.Port, data.WasHost);
            // Same instance: the rollback puts the previous menu object back instead of loading a
            // new one.
            Assert.Same(companyOneMenu, data.LegacyLinkMenu);
            Assert.Equal("1", server.State.Sessions.Values.Single().CompanyId);
        }

        static CommandResultTO Switch(string companyId)
        {
            return TestEnvironment.Wait<CommandResultTO>(done =>
            {
                SessionSwitchWorker worker = new SessionSwitchWorker();
                worker.CommandComplete += result => done(result);
                worker.sessionSwitchCommand(companyId);
            });
        }
    }
}
