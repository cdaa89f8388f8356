using System;
using System.Threading;
using agsXMPP;
using agsXMPP.protocol.client;
using GroupOffice.Common;
using GroupOffice.Login.TransObject;
using GroupOffice.Main.Status;
using GroupOffice.Service;
using GroupOfficeServer;
using Xunit;

namespace GroupOffice.Tests
{
    /// <summary>MyStatusManager: the smart-alarm suffix from the settings, and my presence as another user receives it.</summary>
    [Collection("program")]
    public class MyStatusTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own server, which
        /// Dispose stops.
        /// </summary>
        readonly StandInServer server = TestEnvironment.StartServer();

        public MyStatusTests()
        {
            LoginTO login = TestEnvironment.Login("alice", "alice-pw");
            // The XmppService and the second client read the domain from shared data, so it is set
            // before either connects.
            ApplicationCommonData.data.Xmpp.XmppDomain = login.data.xmppDomain;
            ApplicationCommonData.data.Xmpp.XmppHost = login.data.xmppHost;
            // The second client keeps only presences whose sender user is this id.
            ApplicationCommonData.data.My.UserId = "1001";
        }

        public void Dispose()
        {
            ApplicationConfigData.GetConfig().SetMobileAlimFlag(false);
            server.Stop();
        }

        /// <summary>
        /// Polls every 100 ms for at most 300 rounds (about 30 s), then checks once more, so a
        /// condition that turns true during the last sleep still passes and a timeout fails with
        /// the given message.
        /// </summary>
        static void WaitUntil(Func<bool> condition, string what)
        {
            for (int i = 0; i < 300 && !condition(); i++) Thread.Sleep(100);
            Assert.True(condition(), what);
        }

        [Fact]
        public void SmartAlarmSuffixFollowsMobileAlimSetting()
        {
            ApplicationConfigData.GetConfig().SetMobileAlimFlag(true);
            Assert.Equal("on", MyStatusManager.getSmartAlarmConfig());
            ApplicationConfigData.GetConfig().SetMobileAlimFlag(false);
            Assert.Equal("off", MyStatusManager.getSmartAlarmConfig());

            // The part after the colon is the suffix; a status with no colon, such as "online",
            // gives the empty string.
            Assert.Equal("on", MyStatusManager.getSmartAlarmOnOffFromStatus("away:on"));
            Assert.Equal("off", MyStatusManager.getSmartAlarmOnOffFromStatus("online:off"));
            Assert.Equal("", MyStatusManager.getSmartAlarmOnOffFromStatus("online"));
        }

        [Fact]
        public void AwayAndOnlinePresenceReachAnotherUser()
        {
            XmppService xmpp = new XmppService("alice");
            ManualResetEvent opened = new ManualResetEvent(false);
            // Any connection result releases the wait; which result came is not checked.
            xmpp.OnXmppConnectionResult += xcr => opened.Set();
            xmpp.open();
            Assert.True(opened.WaitOne(TimeSpan.FromSeconds(30)), "no connection result in time");

            Presence relayed = null;
            XmppClientConnection bob = new XmppClientConnection()
            {
                Server = ApplicationCommonData.data.Xmpp.XmppDomain, ConnectServer = "127.0.0.1", Port = server.Chat.Port,
                Username = "1002", Password = EncryptRule.encryptChatRule("1002"), Resource = "_mobile_bob"
            };
            // Overwrites with each presence from 1001, so the field holds the latest one; it is
            // set on the client's own thread, which is why the checks below poll.
            bob.OnPresence += (s, p) => { if (p.From.User == "1001") relayed = p; };
            bob.Open();
            // Alice's presences are sent only after the server reports 1002 connected.
            WaitUntil(() => server.Chat.IsConnected("1002"), "second user not connected");

            // With the flag on, the away presence's status must read "away:on".
            ApplicationConfigData.GetConfig().SetMobileAlimFlag(true);
            MyStatusManager.getInstance().sendAwayPresence(xmpp);
            WaitUntil(() => relayed != null && relayed.Status == "away:on", "away not relayed");
            Assert.Equal(ShowType.away, relayed.Show);
            Assert.Equal(PresenceType.available, relayed.Type);
            Assert.Equal("on", MyStatusManager.getSmartAlarmOnOffFromStatus(relayed.Status));

            ApplicationConfigData.GetConfig().SetMobileAlimFlag(false);
            MyStatusManager.getInstance().sendOnlinePresence(xmpp);
            // The field is already set from the away step, so only the status tells that the
            // online presence came.
            WaitUntil(() => relayed.Status == "online:off", "online not relayed");
            Assert.Equal(ShowType.NONE, relayed.Show);
            Assert.Equal(PresenceType.available, relayed.Type);
            Assert.Equal("off", MyStatusManager.getSmartAlarmOnOffFromStatus(relayed.Status));

            bob.Close();
            xmpp.close();
        }
    }
}
