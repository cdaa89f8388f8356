/*
 * Finds, opens and closes chat windows by a tag built from the chat type, the chat id and, except
 * for rooms, my account. GetChatWindowUniqueName builds that tag, GetChatWindow scans the
 * application's open windows for it, and ShowChatWindow passes it to
 * BaseWindow.ShowActiveSingleWindow. Rooms not yet created get no tag. AllCloseChatWindow stamps
 * each chat window with the close reason and cancels its sends before closing it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using GroupOffice.Chat.Model;
using GroupOffice.Common;
using GroupOffice.Common.BaseWindow;
using GroupOffice.Define;
using GroupOffice.Organization.Model;
using GroupOffice.Util;

namespace GroupOffice.Chat
{
    /// <summary>
    /// 열린 채팅창 찾기: 창 Tag 가 대화의 고유 이름 (대화방은 roomSeq, 1:1 과 알림은 상대 + 내 계정)
    /// </summary>
    public class ChatWindowManager
    {
        private const string PREFIX = "CW-";

        /// <summary>
        /// Example: room "R1" gives the prefix, the room type's description and "R1". A one-to-one
        /// chat with "U2" from my account "U9" appends "U9" too, so the same partner reached from
        /// two of my company accounts gets two windows.
        /// </summary>
        public static string GetChatWindowUniqueName(ChatType chatType, string chatSeq, string userId)
        {
            if (chatType == ChatType.room)
                return PREFIX + DefineString.GetDescription<ChatType>(chatType) + chatSeq;
            else
                return PREFIX + DefineString.GetDescription<ChatType>(chatType) + chatSeq + userId;
        }

        /// <returns>열려 있지 않으면 null</returns>
        public static ChatWindow GetChatWindow(ChatType chatType, string chatSeq, string userId)
        {
            string uniqueName = GetChatWindowUniqueName(chatType, chatSeq, userId);
            foreach (Window w in Application.Current.Windows)
            {
                // The tag is compared as a string; windows without a tag are skipped and the first
                // match wins.
                if (w is ChatWindow && w.Tag != null && w.Tag.ToString().Equals(uniqueName))
                {
                    return (ChatWindow)w;
                }
            }
            return null;
        }

        /// <summary>
        /// 채팅창을 모두 닫는다. eventTag 는 창의 EventTag (로그아웃이면 LogoutType.LOGOUT: 최근 대화 갱신을 하지 않는다)
        /// </summary>
        public static void AllCloseChatWindow(object eventTag)
        {
            try
            {
                // Collected first so closing does not change Application.Current.Windows while it
                // is being enumerated.
                List<ChatWindow> windows = new List<ChatWindow>();
                foreach (Window w in Application.Current.Windows)
                {
                    if (w is ChatWindow)
                        windows.Add((ChatWindow)w);
                }
                foreach (ChatWindow cw in windows)
                {
                    // Set before Close so the window's closing code sees the reason.
                    cw.EventTag = eventTag;
                    cw.SendMessageManager.CancelAllWorkinProcess();
                    cw.Close();
                }
            }
            catch (Exception e)
            {
                // An exception stops the remaining windows from closing and is only logged.
                Logger.writeError("ChatWindowManager/AllCloseChatWindow Exception " + e.Message);
            }
        }

        /// <summary>
        /// 있는 대화의 창을 연다 (열려 있으면 그 창). userId 는 내 계정 (대화방은 null 이어도 된다)
        /// </summary>
        public static void ShowChatWindow(Window parent, ChatType chatType, string chatSeq, string userId)
        {
            ChatWindowArg arg = new ChatWindowArg();
            arg.parent = parent;
            arg.openType = ChatWindow.ChatWindowOpenType.USER;
            arg.chatType = chatType;
            arg.chatSeq = chatSeq;
            arg.userId = userId;
            // Only one-to-one chats look up the partner's name and position; for other types they
            // stay null.
            UserInfoModel userInfo = chatType == ChatType.single ? UsersInfoMap.Instance().usersInfoMap[chatSeq] as UserInfoModel : null;
            if (userInfo != null)
            {
                arg.name = userInfo.Name;
                arg.jobTitle = userInfo.Position;
            }
            // The tag lets an already open window of this chat be matched.
            BaseWindow.ShowActiveSingleWindow(typeof(ChatWindow), GetChatWindowUniqueName(chatType, chatSeq, userId), arg);
        }

        /// <summary>
        /// 사람들과 대화 (조직도, 즐겨찾기, 프로필): 한 명이면 1:1 창, 여럿이면 아직 만들지 않은 대화방 창. 나는 뺀다
        /// </summary>
        public static void ShowChatWindow(Window parent, List<UserInfoModel> people)
        {
            ChatMemberModel members = new ChatMemberModel();
            foreach (UserInfoModel person in people)
            {
                // My accounts and repeated people are skipped, so a list holding only me opens
                // nothing.
                if (ApplicationCommonData.data.GroupCompany.ExistGroupInUser(person.UserId) || members.items.Exists(item => item.memberSeq == person.UserId))
                    continue;
                members.items.Add(new ChatMemberModelItem() { memberSeq = person.UserId, memberName = person.Name, memberImage = person.Thumbnail, jobTitle = person.Position, userInfoModel = person });
            }

            if (members.items.Count == 1)
            {
                UserInfoModel person = members.items[0].userInfoModel;
                CompanyInfo company = ApplicationCommonData.data.GroupCompany.GetCompanyInfo(person.CompanyId);
                // The account is my user id in the partner's company when that id is set,
                // otherwise my main id; this account also becomes part of the window tag.
                ShowChatWindow(parent, ChatType.single, person.UserId, company != null && StringUtil.isNotEmpty(company.UserId) ? company.UserId : ApplicationCommonData.data.My.UserId);
            }
            else if (members.items.Count > 1)
            {
                ChatNewWindowArg arg = new ChatNewWindowArg();
                arg.parent = parent;
                arg.members = members;
                // Null tag, because a room that does not exist yet has no id to build a unique
                // name from.
                BaseWindow.ShowActiveSingleWindow(typeof(ChatWindow), null, arg);
            }
        }
    }
}
