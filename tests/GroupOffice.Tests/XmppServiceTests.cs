using System;
using System.Linq;
using System.Threading;
using agsXMPP;
using agsXMPP.protocol.client;
using GroupOffice.Chat.TransObject;
using GroupOffice.Common;
using GroupOffice.Common.Server;
using GroupOffice.Login.TransObject;
using GroupOffice.Service;
using GroupOfficeServer;
using Xunit;

namespace GroupOffice.Tests
{
    /// <summary>XmppService against the server stand-in's chat port, with the XMPP host its login answer gives.</summary>
    [Collection("program")]
    public class XmppServiceTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own server on a free
        /// port.
        /// </summary>
        readonly StandInServer server = TestEnvironment.StartServer();

        public XmppServiceTests()
        {
            // as LoginWorker.LoginToServer keeps the login answer
            LoginTO login = TestEnvironment.Login("alice", "alice-pw");
            ApplicationCommonData.data.Xmpp.XmppDomain = login.data.xmppDomain;
            ApplicationCommonData.data.Xmpp.XmppHost = login.data.xmppHost;
            ApplicationCommonData.data.My.UserId = "1001"; // as GetUserSessionData keeps it
        }

        public void Dispose()
        {
            server.Stop();
        }

        /// <summary>
        /// Turns the asynchronous connection result into a return value, failing if none arrives
        /// within 30 seconds. ClearConnectionDelegate is called after each result, before the same
        /// service can be opened again.
        /// </summary>
        static XmppConnectionResult Open(XmppService xmpp)
        {
            XmppConnectionResult result = XmppConnectionResult.None;
            ManualResetEvent done = new ManualResetEvent(false);
            xmpp.OnXmppConnectionResult += xcr => { result = xcr; done.Set(); };
            xmpp.open();
            Assert.True(done.WaitOne(TimeSpan.FromSeconds(30)), "no connection result in time");
            xmpp.ClearConnectionDelegate();
            return result;
        }

        static void WaitUntil(Func<bool> condition, string what)
        {
            // Polls up to 300 times at 100 ms, about 30 seconds, then checks once more so the
            // assert reports the last state with its message.
            for (int i = 0; i < 300 && !condition(); i++) Thread.Sleep(100);
            Assert.True(condition(), what);
        }

        [Fact]
        public void OpenStartsSessionAsUserSeqThenAleadyAndCloseEndsIt()
        {
            XmppService xmpp = new XmppService("alice");
            // The session is opened as the user seq "1001", not the login id "alice", and its
            // resource is the shared Xmpp.Resource, which contains "_pc_".
            Assert.Equal(XmppConnectionResult.StartSession, Open(xmpp));
            ChatConnectionInfo conn = server.Chat.Connections.Single();
            Assert.Equal("1001", conn.User);
            Assert.Equal(ApplicationCommonData.data.Xmpp.Resource, conn.Resource);
            Assert.Contains("_pc_", conn.Resource);

            // A second open on a connected service reports ALEADY and leaves the server with still
            // only one connection.
            Assert.Equal(XmppConnectionResult.ALEADY, Open(xmpp));
            Assert.Single(server.Chat.Connections);

            xmpp.close();
            // The close is checked on the server side, where disconnection is seen only after some
            // delay.
            WaitUntil(() => !server.Chat.IsConnected("1001"), "the chat port still sees the connection");
        }

        [Fact]
        public void RefusedUserAndUnreachableHostAreFailures()
        {
            ApplicationCommonData.data.My.UserId = "9999";
            // The chat port refuses user seq 9999, which yields AuthError and leaves no connection
            // behind.
            Assert.Equal(XmppConnectionResult.AuthError, Open(new XmppService("nobody")));
            Assert.Empty(server.Chat.Connections);

            // The user seq is restored first, so the following failure comes from the stopped chat
            // port (ConnectError) rather than from authentication.
            ApplicationCommonData.data.My.UserId = "1001";
            server.Chat.Stop();
            Assert.Equal(XmppConnectionResult.ConnectError, Open(new XmppService("alice")));
        }

        [Fact]
        public void PresenceReachesTheChatPortAndMessagesComeIn()
        {
            XmppService xmpp = new XmppService("alice");
            ChatMessageTO body = null;
            // The handler is attached before Open so no message pushed after connecting is missed.
            // It runs on another thread, which is why the test polls for body.
            xmpp.OnChatMessage += b => body = b;
            Assert.Equal(XmppConnectionResult.StartSession, Open(xmpp));

            // the relay to another user: MyStatusTests
            xmpp.sendPresence(new Presence(ShowType.away, "away:off") { Type = PresenceType.available });
            WaitUntil(() => server.Chat.ReceivedPresences.Any(p => p.User == "1001"), "presence not received");
            Assert.Equal("away", server.Chat.ReceivedPresences.Single(p => p.User == "1001").Show);

            // The payload uses a JSON escape, so the message arrives with a real newline, as
            // asserted below.
            server.Chat.PushToUser("1001", "{\"type\":\"chat\",\"subtype\":\"single\",\"messageId\":\"m1\",\"message\":\"hi\\nthere\"}");
            WaitUntil(() => body != null, "message not received");
            Assert.Equal("chat", body.type);
            Assert.Equal("m1", body.messageId);
            Assert.Equal("hi\nthere", body.message);

            xmpp.close();
        }
    }
}
