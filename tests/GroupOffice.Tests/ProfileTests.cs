/*
 * Each test starts the StandInServer, signs in as alice and fetches profiles through
 * UserProfileWorker, turning its CommandComplete event into a return value with
 * TestEnvironment.Wait. Between fetches the tests change the server's company and user state,
 * showing how exposed items, the lunar birthday label and the extra-data flag follow that state.
 * Profile requires SUCCESS and casts obj to IndividualProfileModel, while Run returns the raw
 * CommandResultTO so error codes can be checked. Dispose stops the server after each test, as
 * xUnit builds a new instance for every test.
 */
using System;
using System.Linq;
using GroupOffice.Common;
using GroupOffice.Member.Model;
using GroupOffice.Member.Worker;
using GroupOfficeServer;
using Xunit;

namespace GroupOffice.Tests
{
    /// <summary>
    /// One user's profile as IndividualProfileWindow gets it: UserProfileWorker reads the stand-in's profile
    /// path and IndividualProfileModel.convertModelFromTO keeps what the exposure flags allow. The stand-in exposes the
    /// items in the company's visibleProfileItems (company 1 of the seed: email, mobileNo, position, selfInfo).
    /// </summary>
    [Collection("program")]
    public class ProfileTests : IDisposable
    {
        /// <summary>
        /// The field initializer runs before the constructor body, so the server is up when Login
        /// is called.
        /// </summary>
        readonly StandInServer server = TestEnvironment.StartServer();

        public ProfileTests()
        {
            // A failed sign-in fails the test here, at construction, rather than later inside a
            // fetch.
            Assert.Equal(GOExCode.SUCCESS, TestEnvironment.Login("alice", "alice-pw").code);
        }

        public void Dispose()
        {
            server.Stop();
        }

        [Fact]
        public void HiddenFieldsStayEmptyAndExtraDataOnlyWhenAnExtraFieldShows()
        {
            IndividualProfileModel alice = Profile("1001");
            Assert.Equal("Alice Kim", alice.name);
            Assert.Equal("Alpha Corporation", alice.companyName);
            Assert.Equal("Manager", alice.position);
            Assert.Equal("alice@alpha.example", alice.email);
            Assert.Equal("010-1111-0001", alice.mobileNo);
            Assert.Equal("Ask me about deals", alice.selfInfo);
            // Set against bob below, who has no selfInfo and gets false, this shows that an
            // exposed, non-empty selfInfo counts as extra data.
            Assert.True(alice.isExtraData);
            // the server sends them, the flags hide them
            Assert.Null(alice.directTel);
            Assert.Null(alice.repTel);
            Assert.Null(alice.employeeNumber);
            Assert.Null(alice.job);
            Assert.Null(alice.location);
            Assert.Null(alice.birthday);
            Assert.Empty(alice.deptInfos);

            // bob has no self introduction; his employee number is hidden
            IndividualProfileModel bob = Profile("1002");
            Assert.Equal("Staff", bob.position);
            Assert.Null(bob.selfInfo);
            Assert.Null(bob.employeeNumber);
            Assert.False(bob.isExtraData);

            // The change goes into the server's live state, so the next fetch sees the new items
            // without a restart; deptInfos, empty for alice before, now holds bob's department.
            server.State.CompanyOf("1").visibleProfileItems.AddRange(new[] { "employeeNumber", "duty" });
            bob = Profile("1002");
            Assert.Equal("A-002", bob.employeeNumber);
            Assert.True(bob.isExtraData);
            MemberDeptInfo dept = bob.deptInfos.Single();
            // Department name and grade are joined with " | ", and the path runs from the company
            // down, joined with " > ".
            Assert.Equal("Sales Team A | Member", dept.deptNameGrades);
            Assert.Equal("Alpha Corporation > Sales > Sales Team A", dept.deptPaths);

            // a company that exposes nothing: name and company only
            IndividualProfileModel erin = Profile("2001");
            Assert.Equal("Erin Jung", erin.name);
            Assert.Equal("Beta Industries", erin.companyName);
            Assert.Null(erin.position);
            Assert.Null(erin.email);
            Assert.Null(erin.mobileNo);
            Assert.False(erin.isExtraData);
        }

        [Fact]
        public void LunarBirthdayGetsItsLabel()
        {
            // Without birthday among the exposed items, alice.birthday stays null, as in the first
            // test.
            server.State.CompanyOf("1").visibleProfileItems.Add("birthday");

            IndividualProfileModel alice = Profile("1001");
            Assert.True(alice.lunarCal);
            // The expected text is built from the same LAB_LUNAR resource, so the check holds in
            // any UI language.
            Assert.Equal("(" + Properties.Resources.LAB_LUNAR + ")1985-03-01", alice.birthday);

            // lunarCal is read from the server's user data on every fetch; with false the date
            // comes back bare.
            server.State.UserById("1001").lunarCal = false;
            alice = Profile("1001");
            Assert.False(alice.lunarCal);
            Assert.Equal("1985-03-01", alice.birthday);

            // a birthday on an exposed item only makes the extra part show
            server.State.UserById("1002").birthday = "1990-07-15";
            Assert.True(Profile("1002").isExtraData);
        }

        [Fact]
        public void UnknownUserAnswersTheServersError()
        {
            // The worker passes the server's "404" through as result.code instead of turning it
            // into SUCCESS or throwing.
            CommandResultTO result = Run("9999");
            Assert.Equal("404", result.code);
        }

        static IndividualProfileModel Profile(string userId)
        {
            CommandResultTO result = Run(userId);
            Assert.Equal(GOExCode.SUCCESS, result.code);
            return (IndividualProfileModel)result.obj;
        }

        static CommandResultTO Run(string userId)
        {
            // A new worker per call means a CommandComplete handler is never attached twice to the
            // same worker.
            return TestEnvironment.Wait<CommandResultTO>(done =>
            {
                UserProfileWorker worker = new UserProfileWorker();
                worker.CommandComplete += result => done(result);
                worker.GetUserProfileCommand(userId);
            });
        }
    }
}
