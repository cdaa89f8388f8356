using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Web;
using GroupOffice.Common;
using GroupOffice.Common.Server;
using GroupOffice.Common.Sqlite;
using GroupOffice.Login.TransObject;
using GroupOffice.Member.Model;
using GroupOffice.Member.TransObject;
using GroupOffice.Organization.Data;
using GroupOffice.Organization.Model;
using GroupOffice.Organization.TransObject;
using GroupOffice.Organization.Worker;
using GroupOfficeServer;
using Xunit;

namespace GroupOffice.Tests
{
    /// <summary>
    /// Organisation chart sync against the server stand-in, signed in as carol: one person with an
    /// account in each of the seed's two companies (1003 in company 1, 2003 in company 2; repId 1003). The seed's
    /// page size limit is 3, so departments (4), users (7) and relations (6) come in more than one page.
    /// SelectOrganization, SelectFavorite and SearchOrganization build WPF collections (CompositeCollection), which
    /// do not exist under Mono; they are not called here.
    /// </summary>
    [Collection("program")]
    public class OrganizationTests : IDisposable
    {
        /// <summary>
        /// A new server for each test instance; Dispose stops it.
        /// </summary>
        readonly StandInServer server = TestEnvironment.StartServer();

        public OrganizationTests()
        {
            new SqliteData().CheckDatabaseVersion();

            // as LoginWorker.initAppAccountInfo: no revision, empty tables
            ApplicationConfigData.GetConfig().ClearOrgRevision();
            ApplicationConfigData.GetConfig().SetCompanyConfigs(new List<CompanyConfigInfo>());
            Assert.Equal(GOExCode.SUCCESS, Run(task => task.DeleteAllTable()).code);

            LoginReqTO login = new LoginReqTO() { username = "carol", password = "carol-pw", IsQueryString = false };
            // Posts the login request directly with IsQueryString false and requires a SUCCESS
            // code before the session is read.
            Assert.Equal(GOExCode.SUCCESS, new ServerData().PostSyncCommand<LoginTO>(UrlManager.GetServerContext() + UrlManager.URL_LOGIN, login).code);
            LoadSession();
        }

        public void Dispose()
        {
            server.Stop();
        }

        [Fact]
        public void FirstSyncFillsTablesPageByPageAndNextSyncAppliesOnlyTheChange()
        {
            Sync();

            // After a first sync, all three stored revisions equal the server's current revision
            // in State.Format form.
            string revision = State.Format(server.State.Revision);
            ApplicationConfigData config = ApplicationConfigData.GetConfig();
            Assert.Equal(revision, config.GetOrgDeptsRevnum());
            Assert.Equal(revision, config.GetOrgUsersRevnum());
            Assert.Equal(revision, config.GetOrgRelationRevnum());

            // Four departments with a page limit of 3 come in two pages (3 + 1), and the seven
            // users in three (3 + 3 + 1), so these rows show that every page was stored.
            Assert.Equal(new[] { "110", "111", "120", "210" }, TestEnvironment.Column("SELECT id FROM department ORDER BY id"));
            Assert.Equal(new[] { "1001", "1002", "1003", "1004", "2001", "2002", "2003" }, TestEnvironment.Column("SELECT mem_id FROM member ORDER BY mem_id"));
            // The grade and the company id are stored on the member row.
            Assert.Equal(new[] { "Bob Lee|Junior|1" }, TestEnvironment.Column("SELECT name || '|' || grade || '|' || companyid FROM member WHERE mem_id=1002"));
            // a row per child department and per member, under its department
            Assert.Equal(new[] { "100>110", "100>120", "110>111", "200>210" },
                TestEnvironment.Column("SELECT parent_id || '>' || child_depts_id FROM relation WHERE child_depts_id IS NOT NULL ORDER BY 1"));
            // child_mem_sort is the member's order inside its department: in 120, 1003 is 1 and
            // 1004 is 2.
            Assert.Equal(new[] { "110>1001:1", "111>1002:1", "120>1003:1", "120>1004:2", "200>2001:1", "210>2002:1", "210>2003:2" },
                TestEnvironment.Column("SELECT parent_id || '>' || child_member_id || ':' || child_mem_sort FROM relation WHERE child_member_id IS NOT NULL ORDER BY 1"));
            Assert.Equal(12, TestEnvironment.Column("SELECT id FROM domain_codes").Count);

            // the local row of another user is left alone by the next sync: only changes since the revision come
            TestEnvironment.Execute("UPDATE member SET name='kept' WHERE mem_id=1001");
            // Only user 1002 changes on the server.
            server.State.RenameUser("1002", "Robert Lee");
            Sync();

            Assert.Equal(new[] { "Robert Lee" }, TestEnvironment.Column("SELECT name FROM member WHERE mem_id=1002"));
            Assert.Equal(new[] { "kept" }, TestEnvironment.Column("SELECT name FROM member WHERE mem_id=1001"));
            // Only the users revision moves forward; departments and relations keep the first
            // sync's revision.
            Assert.Equal(State.Format(server.State.Revision), config.GetOrgUsersRevnum());
            Assert.Equal(revision, config.GetOrgDeptsRevnum());
            Assert.Equal(revision, config.GetOrgRelationRevnum());
            // Still seven rows: the changed user replaced its row and did not add one.
            Assert.Equal(7, TestEnvironment.Column("SELECT mem_id FROM member").Count);
        }

        [Fact]
        public void UserInfoMapGroupsAccountsByRepIdAndSearchFindsPartOfName()
        {
            Sync();

            SqliteResultTO result = Run(task => task.GetUserInfoMap());
            Assert.Equal(GOExCode.SUCCESS, result.code);
            UserInfoModel bob = (UserInfoModel)UsersInfoMap.Instance().usersInfoMap["1002"];
            Assert.Equal("Bob Lee", bob.Name);
            Assert.Equal("Staff", bob.Position);       // domain code of positionId
            Assert.Equal("Junior", bob.Grade);
            Assert.Equal("Sales Team A", bob.Depts.Single().DepartmentName);
            Assert.Equal("Member", bob.Depts.Single().DutyName);

            // Both accounts sharing repId 1003 are returned for either of them, while a user with
            // no second account gets only itself.
            Assert.Equal(new[] { "1003", "2003" }, UsersInfoMap.Instance().GetRepUsers("2003").Select(u => u.UserId).OrderBy(id => id));
            Assert.Equal(new[] { "1002" }, UsersInfoMap.Instance().GetRepUsers("1002").Select(u => u.UserId));

            // OrganizationWorker adds its delegate after the push: one added after the result still gets it
            OrganizationSqliteTask codes = new OrganizationSqliteTask();
            SqliteResultTO positions = TestEnvironment.Wait<SqliteResultTO>(done =>
            {
                codes.delegateTaskComplete += obj => done(obj as SqliteResultTO);
                codes.GetDomainCodes("POSITION", "1");
            });
            SqliteResultTO late = null;
            codes.delegateTaskComplete += obj => late = obj as SqliteResultTO;
            // Same passes right after the +=, so a result that is already complete reaches a new
            // handler during the subscription.
            Assert.Same(positions, late);
            // The POSITION codes for company 1, in this order.
            Assert.Equal(new[] { "Manager", "Staff" }, ((List<DomainCodeViewModel>)positions.obj).Select(c => c.name));

            // blanks are taken out of the search text, as out of searchName
            List<GroupViewModel> found = (List<GroupViewModel>)Run(task => task.SearchGroupViewModel("ob L")).obj;
            Assert.Equal(new[] { "1002" }, found.Select(g => g.UserInfo.UserId));
            // The lower-case "park" still finds both of carol's accounts.
            found = (List<GroupViewModel>)Run(task => task.SearchGroupViewModel("park")).obj;
            Assert.Equal(new[] { "1003", "2003" }, found.Select(g => g.UserInfo.UserId).OrderBy(id => id));
            // a stopped member is not found, by name or by any other field
            TestEnvironment.Execute("UPDATE member SET status='stop' WHERE mem_id=1004");
            // After 1004 is set to 'stop', a search on text from another field finds nothing.
            Assert.Empty((List<GroupViewModel>)Run(task => task.SearchGroupViewModel("dave@")).obj);
        }

        [Fact]
        public void FavoritesFromTheServerThenAddedAndDeletedLocally()
        {
            Sync();

            // Reads carol's favorites straight from the server and stores them locally.
            GetFavoriteUserTO favorites = new ServerData().GetSyncCommand<GetFavoriteUserTO>(
                UrlManager.GetServerContext() + UrlManager.URL_USER_FAVORITE, new GetFavoriteReqTO());
            Assert.Equal(GOExCode.SUCCESS, Run(task => task.InsertFavorite(favorites.data)).code);
            // Each row is id, name and company id; 2002 is in company 2.
            Assert.Equal(new[] { "1001|Alice Kim|1", "2002|Frank Yoon|2" }, Favorites());

            // a second insert replaces the list
            Assert.Equal(GOExCode.SUCCESS, Run(task => task.InsertFavorite(favorites.data)).code);
            Assert.Equal(2, Favorites().Count);

            // The added row gets name and company from the member row, as 1002|Bob Lee|1 shows.
            Assert.Equal(1, Run(task => task.AddFavorite("1002")).obj);
            Assert.Equal(new[] { "1001|Alice Kim|1", "1002|Bob Lee|1", "2002|Frank Yoon|2" }, Favorites());

            Assert.Equal(1, Run(task => task.DeleteFavorite("1001")).obj);
            Assert.Equal(new[] { "1002|Bob Lee|1", "2002|Frank Yoon|2" }, Favorites());
        }

        [Fact]
        public void TwoCompanySyncListsEachDepartmentOnce()
        {
            // as LoginWorker after the sync: a row for each company (MakeSiteRootOrg), under the companies' top (-1)
            Sync();
            // The company settings come from LoadSession, which the constructor ran.
            foreach (CompanyConfigInfo company in ApplicationConfigData.GetConfig().GetCompanyConfigs())
            {
                Run(task => task.MakeSiteRootOrg(company.CompanyId, ApplicationCommonData.data.GroupCompany.GetCompanyInfo(company.CompanyId).CompanyName));
            }
            // Each department appears once over both companies and all pages, and only 100 and 200
            // are marked as companies.
            Assert.Equal(new[] { "100|1|Alpha Corporation", "110|0|Sales", "111|0|Sales Team A", "120|0|Development", "200|1|Beta Industries", "210|0|Research" },
                TestEnvironment.Column("SELECT id || '|' || isCompany || '|' || name FROM department ORDER BY id"));
            // Both company rows hang under -1.
            Assert.Equal(new[] { "100", "200" }, TestEnvironment.Column("SELECT child_depts_id FROM relation WHERE parent_id=-1 ORDER BY 1"));
        }

        [Fact]
        public void CompanyThatLeftTheSessionIsDeleted()
        {
            Sync();
            foreach (CompanyConfigInfo company in ApplicationConfigData.GetConfig().GetCompanyConfigs())
            {
                Run(task => task.MakeSiteRootOrg(company.CompanyId, ApplicationCommonData.data.GroupCompany.GetCompanyInfo(company.CompanyId).CompanyName));
            }
            Assert.Equal(new[] { "100|1", "200|2" }, TestEnvironment.Column("SELECT id || '|' || companyid FROM department WHERE isCompany=1 ORDER BY id"));

            // carol's account in company 2 is gone: the next session has company 1 only
            server.State.DeleteUser("2003");
            // With settings {1, 2} and a session of {1}, the returned list is the settings for
            // company 2.
            List<CompanyConfigInfo> removed = LoadSession();
            Assert.Equal(new[] { "2" }, removed.Select(c => c.CompanyId));

            // Removes company 2's departments, relations and members, and every isCompany row,
            // including company 1's root row 100. That leaves 110, 111 and 120.
            Run(task => task.DeleteExistOrgCompanyData(removed));
            Assert.Empty(TestEnvironment.Column("SELECT id FROM department WHERE companyid=2 OR isCompany=1"));
            Assert.Empty(TestEnvironment.Column("SELECT parent_id FROM relation WHERE companyid=2"));
            Assert.Empty(TestEnvironment.Column("SELECT mem_id FROM member WHERE companyid=2"));
            Assert.Equal(new[] { "110", "111", "120" }, TestEnvironment.Column("SELECT id FROM department ORDER BY id"));
            // The four members of company 1 remain.
            Assert.Equal(4, TestEnvironment.Column("SELECT mem_id FROM member").Count);
        }

        /// <summary>
        /// As LoginWorker.GetUserSessionData: the session's user and companies, then the company settings
        /// (SetCompaniesRevisionToConfigData). Returns the settings of the companies no longer in the session.
        /// </summary>
        internal static List<CompanyConfigInfo> LoadSession()
        {
            UserSessionTO session = new ServerData().GetSyncCommand<UserSessionTO>(UrlManager.GetServerContext() + UrlManager.URL_USER_SESSION);
            Assert.Equal(GOExCode.SUCCESS, session.code);
            ApplicationCommonData data = ApplicationCommonData.data;
            data.My.UserId = session.data.id;
            data.My.UserName = session.data.name;
            data.My.LoginId = session.data.loginId;
            data.My.RepId = session.data.repId;
            data.CurruntCompany.CompanyId = session.data.companyId;
            data.CurruntCompany.CompanyName = session.data.companyName;
            // Companies are cleared first, so only those in this session are filled in below.
            data.GroupCompany.clearCompanies();
            int orderNum = 1;
            foreach (SessionCompanies sc in session.data.companies)
            {
                CompanyInfo companyInfo = data.GroupCompany.GetCompanyInfo(sc.id);
                companyInfo.CompanyName = sc.companyName;
                // With a single company, the site URL is the shared WasHost, not the company's
                // siteUrl.
                companyInfo.SiteUrl = session.data.companies.Count == 1 ? data.WasHost : sc.siteUrl;
                companyInfo.UserId = sc.userId;
                companyInfo.UserLoginId = sc.userLoginId;
                // The text is compared to "true" ignoring case; any other value gives false.
                companyInfo.UserUseOrg = sc.userUseOrg.ToLower().Equals("true");
                companyInfo.UserPcMessengerAccessible = sc.userPcMessengerAccessible.ToLower().Equals("true");
                companyInfo.GroupDepth = sc.groupDepth;
                // sortOrder numbers the companies 1, 2, … in the session's order.
                companyInfo.sortOrder = orderNum++;
            }

            List<CompanyConfigInfo> configs = ApplicationConfigData.GetConfig().GetCompanyConfigs();
            // Settings of companies still in the session are kept, so their stored revisions
            // survive.
            List<CompanyConfigInfo> kept = configs.Where(c => data.GroupCompany.GetCompaniesHashtable().ContainsKey(c.CompanyId)).ToList();
            // Each session company without a setting gets a new one that holds only its id.
            kept.AddRange(session.data.companies.Where(sc => !kept.Any(c => c.CompanyId == sc.id)).Select(sc => new CompanyConfigInfo() { CompanyId = sc.id }));
            // The kept entries are the same objects taken from configs, so Except leaves only the
            // settings that were dropped.
            List<CompanyConfigInfo> removed = configs.Except(kept).ToList();
            ApplicationConfigData.GetConfig().SetCompanyConfigs(kept);
            return removed;
        }

        /// <summary>
        /// The organisation part of LoginWorker.SyncOrganizationChart.
        /// </summary>
        internal static void Sync()
        {
            OrganizationWorker organizationWorker = new OrganizationWorker();
            // Each sync starts at page 0.
            organizationWorker.SyncDepartments(0);
            organizationWorker.SyncUsers(0);
            // The stored relation revision is URL-encoded for the request. Relations are synced
            // only when the reply lists at least one changed company.
            RelationTargetTO revisionInfo = organizationWorker.GetRelationChangedCompanies(HttpUtility.UrlEncode(ApplicationConfigData.GetConfig().GetOrgRelationRevnum()));
            if (revisionInfo != null && revisionInfo.data.Count > 0)
            {
                organizationWorker.SyncRelations(0, revisionInfo);
            }
            organizationWorker.SyncDomainCodes(0);
        }

        internal static SqliteResultTO Run(Action<OrganizationSqliteTask> start)
        {
            // Subscribes to the task's completion before starting it and returns the result handed
            // to done as a SqliteResultTO.
            return TestEnvironment.Wait<SqliteResultTO>(done =>
            {
                OrganizationSqliteTask task = new OrganizationSqliteTask();
                task.delegateTaskComplete += obj => done(obj as SqliteResultTO);
                start(task);
            });
        }

        static List<string> Favorites()
        {
            // Rows as id|name|companyid, in id order.
            return TestEnvironment.Column("SELECT id || '|' || name || '|' || companyid FROM favorite_user ORDER BY id");
        }
    }
}
