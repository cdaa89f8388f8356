/*
 * Checks shared building blocks on their own. ApplicationConfigData settings must survive a fresh
 * read of the config XML. BaseTransObject must read JSON answers, and BaseReqTransObject must
 * write query strings and JSON. BaseWindowSqliteTask operations must run in turn and answer
 * ERR_C_SQL when a table is missing. The nested Sample types are minimal subclasses that exist
 * only for the serialization test. The SQLite test drops a real table and rebuilds the database in
 * a finally block, so later tests still find the window table.
 */
using System.Collections.Generic;
using System.IO;
using GroupOffice.Common;
using GroupOffice.Common.BaseWindow.Data;
using GroupOffice.Common.Server;
using GroupOffice.Common.Sqlite;
using System.Runtime.Serialization;
using Xunit;

namespace GroupOffice.Tests
{
    [Collection("program")]
    public class FoundationTests
    {
        /// <summary>
        /// DataContract and DataMember mark the fields the JSON reader fills; data and page match
        /// the "data" and "page" keys in the sample answer.
        /// </summary>
        [DataContract]
        class SampleTO : BaseTransObject
        {
            [DataMember] public SampleData data { get; set; }
            [DataMember] public PageData page { get; set; }
        }

        [DataContract]
        class SampleData
        {
            [DataMember] public string id { get; set; }
            [DataMember] public List<string> names { get; set; }
        }

        /// <summary>
        /// Carries no attributes; its public properties are what ToQueryStringParam and ToJsonParam
        /// write, and empty stays null.
        /// </summary>
        class SampleReqTO : BaseReqTransObject
        {
            public string userSeq { get; set; }
            public string keyword { get; set; }
            public string empty { get; set; }
        }

        [Fact]
        public void SettingsAreReadBackAfterConfigXmlIsLoadedAgain()
        {
            // Each setter stores its value so that a new ApplicationConfigXml reads it back: true
            // and false come back as "Y" and "N", and the company's department-order flag comes
            // back as "1".
            ApplicationConfigData config = ApplicationConfigData.GetConfig();
            config.SetAutoLoginFlag(true);
            config.SetMobileAlimFlag(false);
            config.SetOrgUsersRevnum("20261210");
            config.SetCompanyDeptOrderConfigUse("c1", true);
            config.SetCompanySortFlag("c1", "1");

            ApplicationConfigXml reloaded = new ApplicationConfigXml();
            Assert.Equal("Y", reloaded.GetAutoLogin());
            Assert.Equal("N", reloaded.GetPcConMobileAlim());
            Assert.Equal("20261210", reloaded.GetOrgUsersRevNum());
            CompanyConfigInfo company = reloaded.GetCompanyConfigInfos().Find(c => c.CompanyId == "c1");
            Assert.Equal("1", company.DeptOrderConfigUse);
            Assert.Equal("1", company.SortFlag);

            // Clearing empties the users revision and resets the company sort flag to "0", while
            // the department-order setting stays, and an unknown company reports false.
            config.ClearOrgRevision();
            config.ClearSortFlag();
            Assert.Equal("", new ApplicationConfigXml().GetOrgUsersRevNum());
            Assert.Equal("0", config.GetCompanyConfig("c1").SortFlag);
            Assert.True(config.isDeptOrderConfigUse("c1"));
            Assert.False(config.isDeptOrderConfigUse("unknown"));
        }

        [Fact]
        public void TransObjectsReadAnswersAndWriteRequests()
        {
            // The string "200" in code compares equal to GOExCode.SUCCESS, and the nested data and
            // page objects are filled from the DataMember properties.
            SampleTO to = BaseTransObject.DeserializeJson<SampleTO>(
                "{\"code\":\"200\",\"message\":\"ok\",\"data\":{\"id\":\"7\",\"names\":[\"a\",\"b\"]},\"page\":{\"page\":\"0\",\"lastPage\":\"true\"}}");
            Assert.Equal(GOExCode.SUCCESS, to.code);
            Assert.Equal("ok", to.message);
            Assert.Equal("7", to.data.id);
            Assert.Equal(new[] { "a", "b" }, to.data.names);
            Assert.Equal(PageData.LASTPAGE_TRUE, to.page.lastPage);

            SampleReqTO req = new SampleReqTO() { userSeq = "12", keyword = "a b&c" };
            // The null empty property is left out, and values are URL-encoded: "a b&c" becomes
            // "a+b%26c", with the space as + and the ampersand as %26.
            Assert.Equal("userSeq=12&keyword=a+b%26c", req.ToQueryStringParam());
            string json = req.ToJsonParam();
            Assert.Contains("\"userSeq\":\"12\"", json);
            // The JSON holds the request's own properties and no IsQueryString text.
            Assert.DoesNotContain("IsQueryString", json);
        }

        [Fact]
        public void SqliteTasksRunInTurnAndReportSqlFailure()
        {
            // The database is prepared before either task runs.
            new SqliteData().CheckDatabaseVersion();

            BaseWindowSqliteTask save = new BaseWindowSqliteTask();
            BaseWindowSqliteTask get = new BaseWindowSqliteTask();
            SqliteResultTO saved = null;
            // The save and the get run on separate task objects, both started before any wait, and
            // done fires only on the get. The test therefore relies on the tasks running in turn,
            // so the get sees the saved size and saved is already set when the wait returns.
            SqliteResultTO read = TestEnvironment.Wait<SqliteResultTO>(done =>
            {
                save.delegateTaskComplete += obj => saved = obj as SqliteResultTO;
                get.delegateTaskComplete += obj => done(obj as SqliteResultTO);
                save.SaveWindowSize("ChatWindow", 420, 640);
                get.GetWindowSize("ChatWindow");
            });
            Assert.Equal(GOExCode.SUCCESS, saved.code);
            Assert.Equal(GOExCode.SUCCESS, read.code);
            // The window size comes back in obj as a double array of the two saved values, 420 and
            // 640.
            Assert.Equal(new double[] { 420, 640 }, (double[])read.obj);

            // a database whose window table is missing: the task answers ERR_C_SQL
            SqliteResultTO failed;
            // The table is dropped through a direct System.Data.SQLite connection to the same file
            // the tasks use.
            using (var connection = new System.Data.SQLite.SQLiteConnection("Data Source=" + SqliteData.GetDatabasePath()))
            {
                connection.Open();
                new System.Data.SQLite.SQLiteCommand("DROP TABLE " + SqliteData.TABLE_WINDOW, connection).ExecuteNonQuery();
            }
            try
            {
                failed = TestEnvironment.Wait<SqliteResultTO>(done =>
                {
                    BaseWindowSqliteTask task = new BaseWindowSqliteTask();
                    task.delegateTaskComplete += obj => done(obj as SqliteResultTO);
                    task.GetWindowSize("ChatWindow");
                });
            }
            finally
            {
                // Running this in finally means it happens even when the wait throws, so the
                // database is rebuilt for the tests after this one.
                new SqliteData().CheckDatabaseVersion();
            }
            // A missing table is reported through the result code ERR_C_SQL, not thrown back to
            // the caller.
            Assert.Equal(GOExCode.ERR_C_SQL, failed.code);
        }
    }
}
