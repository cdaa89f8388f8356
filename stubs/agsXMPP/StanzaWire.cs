// Stand-in for the agsXMPP client library: writing and reading one XML stanza per line (the chat-port protocol of
// the groupware-server stand-in, ChatPort.cs). Line breaks inside text and attributes are written as character references (&#xA;) so
// that a stanza always stays on one line.
using System.IO;
using System.Xml;
using System.Xml.Linq;

namespace agsXMPP
{
    internal static class StanzaWire
    {
        private static readonly XmlWriterSettings Settings = new XmlWriterSettings
        {
            OmitXmlDeclaration = true,
            Indent = false,
            NewLineHandling = NewLineHandling.Entitize
        };

        public static string ToLine(XElement element)
        {
            StringWriter sw = new StringWriter();
            using (XmlWriter w = XmlWriter.Create(sw, Settings))
            {
                Write(w, element);
            }
            return sw.ToString();
        }

        // XmlWriter keeps '\n' in text as it is (only attributes are entitized), so text is written piecewise with
        // line breaks as character references.
        private static void Write(XmlWriter w, XElement e)
        {
            w.WriteStartElement(e.Name.LocalName);
            foreach (XAttribute a in e.Attributes()) w.WriteAttributeString(a.Name.LocalName, a.Value);
            foreach (XNode n in e.Nodes())
            {
                XElement child = n as XElement;
                XText text = n as XText;
                if (child != null) Write(w, child);
                else if (text != null) WriteText(w, text.Value);
            }
            w.WriteEndElement();
        }

        private static void WriteText(XmlWriter w, string s)
        {
            int start = 0;
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\n' && s[i] != '\r') continue;
                if (i > start) w.WriteString(s.Substring(start, i - start));
                w.WriteCharEntity(s[i]);
                start = i + 1;
            }
            if (start < s.Length) w.WriteString(s.Substring(start));
        }

        public static XElement Parse(string line)
        {
            return XElement.Parse(line, LoadOptions.PreserveWhitespace);
        }

        public static string Attr(XElement e, string name)
        {
            XAttribute a = e.Attribute(name);
            return a == null ? null : a.Value;
        }

        public static string Child(XElement e, string name)
        {
            XElement c = e.Element(name);
            return c == null ? null : c.Value;
        }
    }
}
