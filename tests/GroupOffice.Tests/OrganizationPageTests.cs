using System;
using System.Collections.Generic;
using System.Linq;
using GroupOffice.Common;
using GroupOffice.Common.Sqlite;
using GroupOffice.Define;
using GroupOffice.Member;
using GroupOffice.Member.Model;
using GroupOffice.Organization.Model;
using GroupOffice.Organization.Worker;
using GroupOfficeServer;
using Xunit;

namespace GroupOffice.Tests
{
    /// <summary>
    /// What the organisation page, its favorites tab and the member picker run below their WPF, signed in
    /// as carol (1003 in company 1, 2003 in company 2) with the organisation synced as in OrganizationTests.
    /// The tooltip converters (OrgMemberExtProfileConvert, OrgNonDeptMemberExtProfileConvert) are IValueConverters: their
    /// classes do not load under Mono (no PresentationFramework), so their static text builders are not called here.
    /// </summary>
    [Collection("program")]
    public class OrganizationPageTests : IDisposable
    {
        readonly StandInServer server = TestEnvironment.StartServer();

        public OrganizationPageTests()
        {
            // The database version check comes first, before the tables are emptied.
            new SqliteData().CheckDatabaseVersion();
            // Without a revision or any company settings, the sync below starts from nothing.
            ApplicationConfigData.GetConfig().ClearOrgRevision();
            ApplicationConfigData.GetConfig().SetCompanyConfigs(new List<CompanyConfigInfo>());
            Assert.Equal(GOExCode.SUCCESS, OrganizationTests.Run(task => task.DeleteAllTable()).code);
            Assert.Equal(GOExCode.SUCCESS, TestEnvironment.Login("carol", "carol-pw").code);
            // The session fills shared user and company data, which the sync and the map load
            // below then use.
            OrganizationTests.LoadSession();
            OrganizationTests.Sync();
            // Fills UsersInfoMap, which User() reads.
            Assert.Equal(GOExCode.SUCCESS, OrganizationTests.Run(task => task.GetUserInfoMap()).code);
        }

        public void Dispose()
        {
            server.Stop();
        }

        [Fact]
        public void FavoriteAddedAndDeletedOnTheServerAndLocally()
        {
            // The server appends 1004 after carol's two existing favorites. Locally only 1004 is
            // present, since the server list was not inserted into favorite_user in this test.
            CommandResultTO result = Favorite(worker => worker.AddFavoriteCommand("1004"));
            Assert.Equal(GOExCode.SUCCESS, result.code);
            Assert.Equal(new[] { "1001", "2002", "1004" }, server.State.Favorites["1003"]);
            Assert.Equal(new[] { "1004" }, TestEnvironment.Column("SELECT id FROM favorite_user"));
            Assert.Equal(FavoriteStatusType.On, User("1004").FavoriteFlag);

            // The flag is turned on by hand, so the delete can be seen turning it off.
            User("1001").FavoriteFlag = FavoriteStatusType.On;
            Assert.Equal(GOExCode.SUCCESS, Favorite(worker => worker.DeleteFavoriteCommand("1001")).code);
            Assert.Equal(new[] { "2002", "1004" }, server.State.Favorites["1003"]);
            Assert.Equal(FavoriteStatusType.Off, User("1001").FavoriteFlag);

            // the server does not know the user: nothing changes here
            Assert.Equal("404", Favorite(worker => worker.AddFavoriteCommand("9999")).code);
            Assert.Equal(new[] { "1004" }, TestEnvironment.Column("SELECT id FROM favorite_user"));
        }

        [Fact]
        public void MemberPickerKeepsCurrentMembersAndReturnsCheckedPeople()
        {
            // Adds each company's root rows before the picker's list is read.
            foreach (CompanyInfo company in new[] { "1", "2" }.Select(ApplicationCommonData.data.GroupCompany.GetCompanyInfo))
            {
                OrganizationTests.Run(task => task.MakeSiteRootOrg(company.CompanyId, company.CompanyName));
            }
            // Alice is passed in as a member the chat already has.
            GroupViewModel alice = new GroupViewModel() { UserInfo = User("1001") };
            GroupWindowDataContext ctx = new GroupWindowDataContext(new List<GroupViewModel> { alice });

            ctx.SetGroupCollection((List<GroupViewModel>)OrganizationTests.Run(task => task.GetGroupViewModel()).obj);
            // everyone but carol's own accounts; the chat's member stays checked and fixed
            Assert.Equal(new[] { "1001", "1002", "1004", "2001", "2002" }, ctx.GroupCollection.Select(g => g.UserInfo.UserId).OrderBy(id => id));
            // The list reuses the given instance for 1001, marked isConCreate and checked "Y".
            // Unchecking it leaves IsChecked true.
            Assert.Same(alice, ctx.GroupCollection.Single(g => g.UserInfo.UserId == "1001"));
            Assert.True(alice.isConCreate);
            Assert.Equal("Y", alice.CheckedFlag);
            ctx.SetChecked(alice, false);
            Assert.True(alice.IsChecked);

            GroupViewModel bob = ctx.GroupCollection.Single(g => g.UserInfo.UserId == "1002");
            ctx.SetChecked(bob, true);
            Assert.Equal("Y", bob.CheckedFlag);

            // a search shows bob checked still; unchecked he leaves the result
            ctx.SetGroupCollection((List<GroupViewModel>)OrganizationTests.Run(task => task.SearchGroupViewModel("Lee")).obj);
            // The search for "Lee" returns only bob, as the same checked instance.
            Assert.Same(bob, ctx.GroupCollection.Single());
            Assert.Equal(new[] { "1001", "1002" }, ctx.SelectedGroupCollection.Select(g => g.UserInfo.UserId));
            // Filtering out isConCreate leaves only the people newly picked in the dialog.
            Assert.Equal(new[] { "1002" }, ctx.SelectedGroupCollection.Where(g => !g.isConCreate).Select(g => g.UserInfo.UserId));
            ctx.SetChecked(bob, false);
            Assert.Equal(new[] { "1001" }, ctx.SelectedGroupCollection.Select(g => g.UserInfo.UserId));
            Assert.Equal("N", bob.CheckedFlag);
        }

        /// <summary>
        /// Casts the map entry for the id to the model type.
        /// </summary>
        static UserInfoModel User(string userId)
        {
            return (UserInfoModel)UsersInfoMap.Instance().usersInfoMap[userId];
        }

        /// <summary>
        /// Uses a new worker for each call and subscribes to its completion before the command
        /// starts. The result handed to done is what is returned.
        /// </summary>
        static CommandResultTO Favorite(Action<FavoriteWorker> start)
        {
            return TestEnvironment.Wait<CommandResultTO>(done =>
            {
                FavoriteWorker worker = new FavoriteWorker();
                worker.CommandComplete += result => done(result);
                start(worker);
            });
        }
    }
}
