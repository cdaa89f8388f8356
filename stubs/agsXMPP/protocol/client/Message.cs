// Stand-in for the agsXMPP client library: agsXMPP.protocol.client.Message.
// Wire form: <message from="..." to="..." type="chat"><body>text (a ChatMessageTO's JSON)</body></message>
using System;
using System.Xml.Linq;

namespace agsXMPP.protocol.client
{
    public class Message
    {
        public Message()
        {
            Type = MessageType.normal;
        }

        public Jid From { get; set; }
        public Jid To { get; set; }
        public MessageType Type { get; set; }
        public string Body { get; set; }

        /// <summary>The stanza as one line of XML.</summary>
        public override string ToString()
        {
            return StanzaWire.ToLine(ToXml());
        }

        internal XElement ToXml()
        {
            XElement e = new XElement("message");
            if (From != null) e.SetAttributeValue("from", From.ToString());
            if (To != null) e.SetAttributeValue("to", To.ToString());
            if (Type != MessageType.normal) e.SetAttributeValue("type", Type.ToString());
            if (Body != null) e.Add(new XElement("body", Body));
            return e;
        }

        internal static Message FromXml(XElement e)
        {
            Message m = new Message();
            string from = StanzaWire.Attr(e, "from");
            string to = StanzaWire.Attr(e, "to");
            if (from != null) m.From = new Jid(from);
            if (to != null) m.To = new Jid(to);
            MessageType type;
            string typeText = StanzaWire.Attr(e, "type");
            if (typeText != null && Enum.TryParse(typeText, false, out type)) m.Type = type;
            m.Body = StanzaWire.Child(e, "body");
            return m;
        }
    }
}
