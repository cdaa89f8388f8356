using System;
using System.Collections.Generic;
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
    [Collection("program")]
    public class AlimTalkTests : IDisposable
    {
        private readonly StandInServer server;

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
            return CircleData.convertCircleViewModelToCircleData(circleViewModels);
        }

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
            using (ChatTests.ChatListener carol = new ChatTests.ChatListener(server, "1003"))
            using (ChatTests.ChatListener dave = new ChatTests.ChatListener(server, "1004"))
            {
                CircleData access = Circle(new CircleDepartmentViewModel() { DeptId = "120", DepartmentName = "Development" });
                CircleData exception = Circle(new CirclePersonViewModel() { UserInfo = new UserInfoModel() { UserId = "1004" } });
                string messageId = TestEnvironment.Run<AlimTalkWorker, SendMessageTO>(w => w.SendPubsubCircleCommand("1001", "Release on Friday", access, exception)).data.messageId;
                AssertNotice(carol.Next(ChatMessageTO.TYPE_CHAT), messageId, "Release on Friday");

                // the excepted one's next message is the later company notice
                string companyNoticeId = TestEnvironment.Run<AlimTalkWorker, SendMessageTO>(w => w.SendPubsubCompanyCommand("1001", "Office closed")).data.messageId;
                AssertNotice(dave.Next(ChatMessageTO.TYPE_CHAT), companyNoticeId, "Office closed");

                AlimTalkListTO list = TestEnvironment.Run<AlimTalkWorker, AlimTalkListTO>(w => w.GetTalkListCommand(0, 10));
                Assert.Equal(new[] { companyNoticeId, messageId }, list.data.Select(n => n.messageId));
                AlimTalkListTO second = TestEnvironment.Run<AlimTalkWorker, AlimTalkListTO>(w => w.GetTalkListCommand(1, 1));
                Assert.Equal(messageId, second.data.Single().messageId);
                Assert.Equal(PageData.LASTPAGE_TRUE, second.page.lastPage);

                AlimTalkData detail = TestEnvironment.Run<AlimTalkWorker, AlimTalkDetailTO>(w => w.GetTalkDetailCommand(messageId, "1001")).data;
                Assert.Equal("Release on Friday", detail.message);
                Assert.Equal("Development (except Dave Choi)", detail.targetName);
                Assert.Equal(new[] { "Carol Park" }, detail.receivers);

                TestEnvironment.Run<AlimTalkWorker, BaseTransObject>(w => w.RemoveTalkCommand(messageId, "1001"));
                Assert.Equal(new[] { companyNoticeId }, TestEnvironment.Run<AlimTalkWorker, AlimTalkListTO>(w => w.GetTalkListCommand(0, 10)).data.Select(n => n.messageId));
                TestEnvironment.Run<AlimTalkWorker, AlimTalkDetailTO>(w => w.GetTalkDetailCommand(messageId, "1001"), "404");
            }
        }

        [Fact]
        public void CompanyNoticeReachesEveryMemberAsPubsub()
        {
            List<ChatTests.ChatListener> members = new[] { "1001", "1002", "1003", "1004" }.Select(u => new ChatTests.ChatListener(server, u)).ToList();
            ChatTests.ChatListener frank = new ChatTests.ChatListener(server, "2002");
            try
            {
                string messageId = TestEnvironment.Run<AlimTalkWorker, SendMessageTO>(w => w.SendPubsubCompanyCommand("1001", "All hands at three")).data.messageId;
                foreach (ChatTests.ChatListener member in members)
                {
                    AssertNotice(member.Next(ChatMessageTO.TYPE_CHAT), messageId, "All hands at three");
                }
                Assert.Equal("4", TestEnvironment.Run<AlimTalkWorker, AlimTalkDetailTO>(w => w.GetTalkDetailCommand(messageId, "1001")).data.receiverCount);

                // another company's member: the next message is his own company's notice
                TestEnvironment.SignIn("frank", "2002");
                string betaNoticeId = TestEnvironment.Run<AlimTalkWorker, SendMessageTO>(w => w.SendPubsubCompanyCommand("2002", "Lab closed")).data.messageId;
                Assert.Equal(betaNoticeId, frank.Next(ChatMessageTO.TYPE_CHAT).messageId);
            }
            finally
            {
                members.ForEach(m => m.Dispose());
                frank.Dispose();
            }
        }

        [Fact]
        public void CircleResolvesSubDepartmentsDomainCodesAndUserGroups()
        {
            UserGroupData group = TestEnvironment.Run<AlimTalkWorker, UserGroupListTO>(w => w.GetUserGroupListCommand()).data.Single(g => g.companyId == "1");
            Assert.Equal("Launch Team", group.name);

            // Sales and below (alice, bob) + Launch Team (bob, dave) + managers (alice, carol), except juniors (bob, dave)
            CircleData access = Circle(
                new CircleDepartmentViewModel() { DeptId = "110", IsSubInclude = true },
                new CircleDomainCodeViewModel() { id = group.id, name = group.name, codeType = CircleData.CODETYPE_USERGROUP },
                new CircleDomainCodeViewModel() { id = "11", name = "Manager", codeType = "POSITION" });
            CircleData exception = Circle(new CircleDomainCodeViewModel() { id = "14", name = "Junior", codeType = "GRADE" });
            string messageId = TestEnvironment.Run<AlimTalkWorker, SendMessageTO>(w => w.SendPubsubCircleCommand("1001", "Quarterly numbers", access, exception)).data.messageId;

            AlimTalkData detail = TestEnvironment.Run<AlimTalkWorker, AlimTalkDetailTO>(w => w.GetTalkDetailCommand(messageId, "1001")).data;
            Assert.Equal(new[] { "Alice Kim", "Carol Park" }, detail.receivers);
            Assert.Equal("Sales and below, Manager, Launch Team (except Junior)", detail.targetName);
        }
    }
}
