// Stand-in for the groupware server: the notices' state — notices (pubsub) sent to a whole
// company or to a circle, each with the users it reached. Starts empty; AlimTalkRoutes.cs changes it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GroupOfficeServer
{
    public class AlimTalkState
    {
        public readonly List<Notice> Notices = new List<Notice>();
        private long noticeSeq = 70000;

        public Notice Add(string senderSeq, string text, string resource, string targetName, List<string> receivers)
        {
            var n = new Notice {
                Id = (++noticeSeq).ToString(), SenderSeq = senderSeq, Text = text, Resource = resource,
                TargetName = targetName, Receivers = receivers, At = DateTime.Now };
            Notices.Add(n);
            return n;
        }

        public Notice Find(string id)
        {
            return Notices.FirstOrDefault(n => n.Id == id);
        }
    }

    public class Notice
    {
        /// <summary>The notice's messageId; also the toSeq (pubsub chat) of the ChatMessageTO pushed for it.</summary>
        public string Id;
        public string SenderSeq, Text, Resource;
        /// <summary>The company's name, or the circle's target names (and its exceptions).</summary>
        public string TargetName;
        public List<string> Receivers;
        public DateTime At;
    }
}
