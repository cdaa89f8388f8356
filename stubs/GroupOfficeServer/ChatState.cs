// Stand-in for the groupware server: the chat's state — chats (rooms and 1:1 chats) and their
// messages. Starts empty; ChatRoutes.cs changes it. A 1:1 chat is made by its first message; each member has its own
// read mark, cleared-history mark, push setting and (1:1) chat name.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GroupOfficeServer
{
    public class ChatState
    {
        public readonly List<ChatRoom> Rooms = new List<ChatRoom>();
        public readonly List<ChatMessage> Messages = new List<ChatMessage>();
        private int roomSeq = 9000;
        private long messageSeq;

        public ChatRoom Room(string roomSeq)
        {
            return Rooms.FirstOrDefault(r => !r.Single && r.Seq == roomSeq);
        }

        /// <summary>The 1:1 chat of two users (made when create is set), or null.</summary>
        public ChatRoom Buddy(string userSeq, string buddySeq, bool create)
        {
            string key = string.CompareOrdinal(userSeq, buddySeq) < 0 ? userSeq + ":" + buddySeq : buddySeq + ":" + userSeq;
            ChatRoom room = Rooms.FirstOrDefault(r => r.Single && r.Seq == key);
            if (room == null && create)
            {
                room = new ChatRoom { Seq = key, Single = true, Members = new List<string> { userSeq, buddySeq } };
                Rooms.Add(room);
            }
            return room;
        }

        public ChatRoom AddRoom(List<string> members)
        {
            var room = new ChatRoom { Seq = (++roomSeq).ToString(), Members = members };
            Rooms.Add(room);
            return room;
        }

        public ChatMessage AddMessage(ChatRoom room, string senderSeq, string text)
        {
            var m = new ChatMessage { Id = ++messageSeq, Room = room, SenderSeq = senderSeq, Text = text, At = DateTime.Now };
            Messages.Add(m);
            room.ReadUpTo[senderSeq] = m.Id;
            return m;
        }

        /// <summary>The chat's messages a member sees (not cleared by that member), oldest first.</summary>
        public List<ChatMessage> Visible(ChatRoom room, string userSeq)
        {
            long cleared = room.Mark(room.ClearedUpTo, userSeq);
            return Messages.Where(m => m.Room == room && m.Id > cleared).ToList();
        }
    }

    public class ChatRoom
    {
        /// <summary>Room: its roomSeq; 1:1 chat: "userSeq:userSeq" (the client calls it by the other user's seq).</summary>
        public string Seq;
        public bool Single;
        public List<string> Members;
        /// <summary>Room name (rooms).</summary>
        public string Name;
        /// <summary>Chat name per member (1:1 chats).</summary>
        public readonly Dictionary<string, string> Names = new Dictionary<string, string>();
        public readonly Dictionary<string, long> ReadUpTo = new Dictionary<string, long>();
        public readonly Dictionary<string, long> ClearedUpTo = new Dictionary<string, long>();
        public readonly HashSet<string> PushOff = new HashSet<string>();

        /// <summary>The other member of a 1:1 chat.</summary>
        public string Other(string userSeq)
        {
            return Members.FirstOrDefault(m => m != userSeq) ?? userSeq;
        }

        public long Mark(Dictionary<string, long> marks, string userSeq)
        {
            long mark;
            return marks.TryGetValue(userSeq, out mark) ? mark : 0;
        }
    }

    public class ChatMessage
    {
        public long Id;
        public ChatRoom Room;
        public string SenderSeq, Text, Cid, Resource;
        /// <summary>The attachment (a file uploaded to the files path), or null.</summary>
        public StoredFile File;
        public DateTime At;
    }
}
