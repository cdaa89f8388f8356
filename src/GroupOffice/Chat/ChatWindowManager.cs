using System;
using System.Collections.Generic;
using System.Windows;
using GroupOffice.Define;
using GroupOffice.Util;

namespace GroupOffice.Chat
{
    /// <summary>
    /// 열린 채팅창 찾기: 창 Tag 가 대화의 고유 이름 (대화방은 roomSeq, 1:1 과 알림은 상대 + 내 계정)
    /// </summary>
    public class ChatWindowManager
    {
        private const string PREFIX = "CW-";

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
                List<ChatWindow> windows = new List<ChatWindow>();
                foreach (Window w in Application.Current.Windows)
                {
                    if (w is ChatWindow)
                        windows.Add((ChatWindow)w);
                }
                foreach (ChatWindow cw in windows)
                {
                    cw.EventTag = eventTag;
                    cw.SendMessageManager.CancelAllWorkinProcess();
                    cw.Close();
                }
            }
            catch (Exception e)
            {
                Logger.writeError("ChatWindowManager/AllCloseChatWindow Exception " + e.Message);
            }
        }
    }
}
