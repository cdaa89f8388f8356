/*
 * Exercises AlimTalkWorker's company-notice commands against a StandInServer that each test starts
 * and signs into as user 1001. The single test opens chat connections for users 1003 and 1004 and
 * sends a circle notice whose access list holds department 120 and whose exception list holds
 * person 1004. It checks that 1003 receives that notice, while 1004's next chat message is a later
 * company-wide notice. It then pages the notice list, reads one notice's detail, removes that
 * notice and checks that it has left both the list and the detail lookup. Every command goes
 * through TestEnvironment.Run with the worker type and the expected answer type.
 */
using System;
using System.Linq;
using GroupOffice.AlimTalk.TransObject;
using GroupOffice.AlimTalk.Worker;
using GroupOffice.Chat.TransObject;
using GroupOffice.Common;
using GroupOffice.Organization.Model;
using GroupOfficeServer;
using Xunit;

namespace GroupOffice.Tests
{
    /// <summary>
    /// The "program" xUnit collection keeps this class from running in parallel with the other
    /// classes in it, which share the static ApplicationCommonData and the signed-in session.
    /// </summary>
    [Collection("program")]
    public class AlimTalkTests : IDisposable
    {
        private readonly StandInServer server;

        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own server and sign-in,
        /// and Dispose stops that server.
        /// </summary>
        public AlimTalkTests()
        {
            server = TestEnvironment.StartServer();
            TestEnvironment.SignIn("alice", "1001");
        }

        public void Dispose()
        {
            server.Stop();
        }
        /// <summary>
        /// A circle as the notice window's CircleCollectionManager holds it.
        /// </summary>
        private static CircleData Circle(params object[] circleViewModels)
        {
            // Turns the view models (department or person entries) into the CircleData form that
            // the send command takes for both the access list and the exception list.
            return CircleData.convertCircleViewModelToCircleData(circleViewModels);
        }

        /// <summary>
        /// The subtype is upper-cased before it is compared with SUBTYPE_PUBSUB, and the notice id
        /// must come back both as messageId and as toSeq, sent by user 1001 of company 1.
        /// </summary>
        private static void AssertNotice(ChatMessageTO pushed, string messageId, string message)
        {
            Assert.Equal(ChatMessageTO.SUBTYPE_PUBSUB, pushed.subtype.ToUpper());
            Assert.Equal(messageId, pushed.messageId);
            Assert.Equal(messageId, pushed.toSeq);
            Assert.Equal(message, pushed.message);
            Assert.Equal("1001", pushed.from.userSeq);
            Assert.Equal("1", pushed.from.companyId);
        }

        [Fact]
        public void CircleNoticeReachesTheDepartmentButNotTheException()
        {
            // The listeners log in before anything is sent, so no push is missed; each waits for
            // its login in its constructor.
            using (ChatTests.ChatListener carol = new ChatTests.ChatListener(server, "1003"))
            using (ChatTests.ChatListener dave = new ChatTests.ChatListener(server, "1004"))
            {
                CircleData access = Circle(new CircleDepartmentViewModel() { DeptId = "120", DepartmentName = "Development" });
                CircleData exception = Circle(new CirclePersonViewModel() { UserInfo = new UserInfoModel() { UserId = "1004" } });
                string messageId = TestEnvironment.Run<AlimTalkWorker, SendMessageTO>(w => w.SendPubsubCircleCommand("1001", "Release on Friday", access, exception)).data.messageId;
                AssertNotice(carol.Next(ChatMessageTO.TYPE_CHAT), messageId, "Release on Friday");

                // the excepted one's next message is the later company notice
                string companyNoticeId = TestEnvironment.Run<AlimTalkWorker, SendMessageTO>(w => w.SendPubsubCompanyCommand("1001", "Office closed")).data.messageId;
                // Next skips messages of other types and returns the first chat message, so this
                // proves the circle notice never reached 1004: the first chat message 1004 gets is
                // the company notice.
                AssertNotice(dave.Next(ChatMessageTO.TYPE_CHAT), companyNoticeId, "Office closed");

                AlimTalkListTO list = TestEnvironment.Run<AlimTalkWorker, AlimTalkListTO>(w => w.GetTalkListCommand(0, 10));
                // The list comes back newest first: the company notice, then the circle notice.
                Assert.Equal(new[] { companyNoticeId, messageId }, list.data.Select(n => n.messageId));
                // Page 1 with size 1 holds only the second, older notice, and with two notices in
                // all it is also the last page.
                AlimTalkListTO second = TestEnvironment.Run<AlimTalkWorker, AlimTalkListTO>(w => w.GetTalkListCommand(1, 1));
                Assert.Equal(messageId, second.data.Single().messageId);
                Assert.Equal(PageData.LASTPAGE_TRUE, second.page.lastPage);

                AlimTalkData detail = TestEnvironment.Run<AlimTalkWorker, AlimTalkDetailTO>(w => w.GetTalkDetailCommand(messageId, "1001")).data;
                Assert.Equal("Release on Friday", detail.message);

                TestEnvironment.Run<AlimTalkWorker, BaseTransObject>(w => w.RemoveTalkCommand(messageId, "1001"));
                Assert.Equal(new[] { companyNoticeId }, TestEnvironment.Run<AlimTalkWorker, AlimTalkListTO>(w => w.GetTalkListCommand(0, 10)).data.Select(n => n.messageId));
                // After removal, the "404" argument expects the detail lookup for that id to be
                // answered as not found.
                TestEnvironment.Run<AlimTalkWorker, AlimTalkDetailTO>(w => w.GetTalkDetailCommand(messageId, "1001"), "404");
            }
        }
    }
}
