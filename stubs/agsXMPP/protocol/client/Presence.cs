// Stand-in for the agsXMPP client library: agsXMPP.protocol.client.Presence.
// Wire form: <presence from="user@domain/resource" to="..." type="available"><show>away</show><status>text</status></presence>
using System;
using System.Xml.Linq;

namespace agsXMPP.protocol.client
{
    /// <summary>
    /// Converts presence to and from XML: ToXml always writes type, and writes from, to, show and
    /// status only when set; FromXml keeps the available and NONE defaults when a value is absent
    /// or unparsable.
    /// </summary>
    public class Presence
    {
        public Presence()
        {
            Type = PresenceType.available;
            Show = ShowType.NONE;
        }

        public Presence(ShowType show, string status) : this()
        {
            Show = show;
            Status = status;
        }

        public PresenceType Type { get; set; }
        public ShowType Show { get; set; }
        public string Status { get; set; }
        public Jid From { get; set; }
        public Jid To { get; set; }

        /// <summary>The stanza as one line of XML.</summary>
        public override string ToString()
        {
            return StanzaWire.ToLine(ToXml());
        }

        internal XElement ToXml()
        {
            XElement e = new XElement("presence");
            if (From != null) e.SetAttributeValue("from", From.ToString());
            if (To != null) e.SetAttributeValue("to", To.ToString());
            e.SetAttributeValue("type", Type.ToString());
            if (Show != ShowType.NONE) e.Add(new XElement("show", Show.ToString()));
            if (Status != null) e.Add(new XElement("status", Status));
            return e;
        }

        internal static Presence FromXml(XElement e)
        {
            Presence p = new Presence();
            string from = StanzaWire.Attr(e, "from");
            string to = StanzaWire.Attr(e, "to");
            if (from != null) p.From = new Jid(from);
            if (to != null) p.To = new Jid(to);
            PresenceType type;
            string typeText = StanzaWire.Attr(e, "type");
            if (typeText != null && Enum.TryParse(typeText, false, out type)) p.Type = type;
            ShowType show;
            string showText = StanzaWire.Child(e, "show");
            if (showText != null && showText != "NONE" && Enum.TryParse(showText, false, out show)) p.Show = show;
            p.Status = StanzaWire.Child(e, "status");
            return p;
        }
    }
}
