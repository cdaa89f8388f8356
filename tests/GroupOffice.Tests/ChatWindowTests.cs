/*
 * Tests two parts of the chat window code. ImageLoader must load the emoticon themes with indexes
 * in order, and each theme must hold named emoticons. ChatMessageDispatcher must apply presence
 * stanzas to the process-wide UsersInfoMap. The presence test keys stanzas by the sender's user
 * id, while the flags it checks show up on every entry that shares that user's RepId. It tracks PC
 * resources ("_pc_" prefix) and other resources as separate device sets, each with a flag that
 * stays set while any device of that kind remains.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using agsXMPP;
using agsXMPP.protocol.client;
using GroupOffice.Chat;
using GroupOffice.Chat.Model;
using GroupOffice.Organization.Model;
using GroupOffice.Service;
using GroupOffice.Service.TransObject;
using Xunit;

namespace GroupOffice.Tests
{
    /// <summary>
    /// The chat window's WPF-free parts: the shipped emoticons, presence into UsersInfoMap.
    /// (SendMessageMgt does not load under Mono: its ChatWindow field needs PresentationFramework.)
    /// </summary>
    [Collection("program")]
    public class ChatWindowTests
    {
        [Fact]
        public void ImageLoaderReadsTheShippedThemesAndTheirEmoticons()
        {
            List<EmoticonItem> themes = ImageLoader.LoadTheme();
            Assert.NotEmpty(themes);
            // Theme indexes must run 0, 1, 2 and so on in list order, since each index is passed
            // back to LoadEmoticon.
            Assert.Equal(Enumerable.Range(0, themes.Count), themes.Select(t => t.index));
            foreach (EmoticonItem theme in themes)
            {
                List<EmoticonItem> emoticons = ImageLoader.LoadEmoticon(theme.index);
                Assert.NotEmpty(emoticons);
                Assert.All(emoticons, emoticon => Assert.False(string.IsNullOrEmpty(emoticon.emoticonName)));
            }
        }

        [Fact]
        public void DispatchPresenceSetsDeviceFlagsOnEveryAccountOfThePerson()
        {
            // pc and other share one RepId, so they stand for one person with two accounts;
            // stranger has a RepId of its own.
            UserInfoModel pc = new UserInfoModel() { UserId = "presence-u1", RepId = "presence-rep" };
            UserInfoModel other = new UserInfoModel() { UserId = "presence-u2", RepId = "presence-rep" };
            UserInfoModel stranger = new UserInfoModel() { UserId = "presence-u3", RepId = "presence-rep3" };
            // UsersInfoMap is a singleton shared with other tests, so the ids are distinct here
            // and the finally block removes them again.
            UsersInfoMap.Instance().AddUserInfo(pc.UserId, pc);
            UsersInfoMap.Instance().AddUserInfo(other.UserId, other);
            UsersInfoMap.Instance().AddUserInfo(stranger.UserId, stranger);
            try
            {
                ChatMessageDispatcher dispatcher = new ChatMessageDispatcher();

                dispatcher.dispatchPresence(Presence("presence-u1", "_pc_a", PresenceType.available, ShowType.NONE));
                // A second PC resource reporting away turns the shared PC flag to Away, with two
                // PC devices now counted.
                dispatcher.dispatchPresence(Presence("presence-u1", "_pc_b", PresenceType.available, ShowType.away));
                // A resource without the "_pc_" prefix is counted as a mobile device and sets the
                // mobile flag to Online.
                dispatcher.dispatchPresence(Presence("presence-u1", "phone1", PresenceType.available, ShowType.NONE));
                // The presence came only from presence-u1, yet both accounts of the person carry
                // the same flags and device counts.
                foreach (UserInfoModel account in new[] { pc, other })
                {
                    Assert.Equal(XmppPresenceType.Away, account.PcConnectFlag);
                    Assert.Equal(2, account.PCConnectDevices.Count);
                    Assert.Equal(XmppPresenceType.Online, account.MobileConnectFlag);
                    Assert.Single(account.MobileConnectDevices);
                }
                // The account with another RepId keeps its Offline flag and empty device set.
                Assert.Equal(XmppPresenceType.Offline, stranger.PcConnectFlag);
                Assert.Empty(stranger.PCConnectDevices);

                // one PC leaves: the flag stays while another PC is connected, then goes offline with the last one
                dispatcher.dispatchPresence(Presence("presence-u1", "_pc_a", PresenceType.unavailable, ShowType.NONE));
                // Only the first PC left, so the device count drops to one while the flag keeps
                // its Away value.
                Assert.Equal(XmppPresenceType.Away, pc.PcConnectFlag);
                Assert.Single(pc.PCConnectDevices);
                dispatcher.dispatchPresence(Presence("presence-u1", "_pc_b", PresenceType.unavailable, ShowType.NONE));
                Assert.Equal(XmppPresenceType.Offline, pc.PcConnectFlag);
                Assert.Empty(pc.PCConnectDevices);
                Assert.Equal(XmppPresenceType.Online, pc.MobileConnectFlag);

                // The mobile leave from presence-u1 is checked on the other account, since both
                // share the RepId.
                dispatcher.dispatchPresence(Presence("presence-u1", "phone1", PresenceType.unavailable, ShowType.NONE));
                Assert.Equal(XmppPresenceType.Offline, other.MobileConnectFlag);
                Assert.Empty(other.MobileConnectDevices);

                // someone not in the directory changes nothing
                dispatcher.dispatchPresence(Presence("presence-nobody", "_pc_x", PresenceType.available, ShowType.NONE));
            }
            finally
            {
                UsersInfoMap.Instance().usersInfoMap.Remove(pc.UserId);
                UsersInfoMap.Instance().usersInfoMap.Remove(other.UserId);
                UsersInfoMap.Instance().usersInfoMap.Remove(stranger.UserId);
            }
        }

        private static Presence Presence(string user, string resource, PresenceType type, ShowType show)
        {
            // The JID's user part is the user id and its resource names the device, which is what
            // the dispatcher keys on.
            return new Presence(show, null) { Type = type, From = new Jid(user, "chat.test", resource) };
        }
    }
}
