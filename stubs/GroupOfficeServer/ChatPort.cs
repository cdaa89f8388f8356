// Stand-in for the groupware server's chat push: the chat port that the agsXMPP stand-in connects to.
// Its line protocol, one XML element per '\n'-terminated UTF-8 line:
//   <- <auth user="USERSEQ" domain="XMPPDOMAIN" resource="RESOURCE" password="TOKEN"/>
//      TOKEN must equal GroupOffice.Service.EncryptRule.encryptChatRule(USERSEQ) (the program's own EncryptRule.cs,
//      linked into this project), and USERSEQ must be known (IsKnownUser, when set)
//   -> <success/> (then the current presences of the other connections)  or  <failure reason="..."/> (then closes)
//   <- <presence type=".."><show>..</show><status>..</status></presence>: kept as the connection's last presence and
//      relayed, with from="user@domain/resource" filled in, to every other connection
//   -> <message from=".." to=".." type="chat"><body>JSON</body></message> through PushToUser
//   <- </stream> (or the socket closing): the connection ends; if its last presence was available, the others get
//      <presence from=".." type="unavailable"/>
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using GroupOffice.Service;

namespace GroupOfficeServer
{
    /// <summary>A presence as the chat port received it from a connection (from filled in by the port).</summary>
    public sealed class ChatPresence
    {
        public string User { get; internal set; }
        public string Domain { get; internal set; }
        public string Resource { get; internal set; }
        /// <summary>"available", "unavailable", ... as on the wire ("available" when the stanza has no type).</summary>
        public string Type { get; internal set; }
        /// <summary>"away", "chat", "dnd", "xa", or null when the stanza has no show.</summary>
        public string Show { get; internal set; }
        public string Status { get; internal set; }
        public string From { get { return User + "@" + Domain + "/" + Resource; } }
        public bool IsAvailable { get { return Type == "available"; } }
        public override string ToString() { return ChatPort.PresenceLine(this); }
    }

    /// <summary>A snapshot of one authenticated connection.</summary>
    public sealed class ChatConnectionInfo
    {
        public string User { get; internal set; }
        public string Domain { get; internal set; }
        public string Resource { get; internal set; }
        /// <summary>The last presence the connection sent, or null.</summary>
        public ChatPresence LastPresence { get; internal set; }
    }

    public sealed class ChatPort : IDisposable
    {
        private static readonly XmlWriterSettings LineSettings = new XmlWriterSettings
        {
            OmitXmlDeclaration = true, Indent = false, NewLineHandling = NewLineHandling.Entitize
        };

        private readonly object sync = new object();
        private readonly List<Connection> connections = new List<Connection>();
        private readonly List<ChatPresence> received = new List<ChatPresence>();
        private TcpListener listener;
        private volatile bool stopped = true;

        /// <summary>Raised (on the connection's thread) after a presence from a client has been kept and relayed.</summary>
        public event Action<ChatPresence> PresenceReceived;
        /// <summary>Raised after a connection authenticated and got its &lt;success/&gt;.</summary>
        public event Action<ChatConnectionInfo> ConnectionOpened;
        /// <summary>Raised after an authenticated connection ended (and its unavailable was relayed).</summary>
        public event Action<ChatConnectionInfo> ConnectionClosed;

        /// <summary>When set, a user seq it answers false for is refused (the server knows its accounts).</summary>
        public Func<string, bool> IsKnownUser { get; set; }

        public string Host { get; private set; }
        public int Port { get; private set; }
        public bool IsRunning { get { return !stopped; } }

        /// <summary>Listens on host (an IP address or a host name) and port (0: a free port, then read Port).</summary>
        public void Start(string host, int port)
        {
            lock (sync)
            {
                if (!stopped) throw new InvalidOperationException("ChatPort is already started");
                IPAddress address;
                if (!IPAddress.TryParse(host, out address))
                {
                    IPAddress[] all = Dns.GetHostAddresses(host);
                    address = all.FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork) ?? all[0];
                }
                listener = new TcpListener(address, port);
                listener.Start();
                Host = host;
                Port = ((IPEndPoint)listener.LocalEndpoint).Port;
                received.Clear();
                stopped = false;
            }
            TcpListener l = listener;
            new Thread(() => AcceptLoop(l)) { IsBackground = true, Name = "ChatPort accept" }.Start();
        }

        /// <summary>Stops listening and drops every connection (without relaying unavailable).</summary>
        public void Stop()
        {
            Connection[] all;
            lock (sync)
            {
                if (stopped) return;
                stopped = true;
                listener.Stop();
                all = connections.ToArray();
                connections.Clear();
            }
            foreach (Connection c in all) c.Abort();
        }

        public void Dispose()
        {
            Stop();
        }

        /// <summary>Presences received from clients so far, oldest first (a copy).</summary>
        public IList<ChatPresence> ReceivedPresences
        {
            get { lock (sync) return received.ToList(); }
        }

        /// <summary>The authenticated connections now open (a copy).</summary>
        public IList<ChatConnectionInfo> Connections
        {
            get { lock (sync) return connections.Select(c => c.Info()).ToList(); }
        }

        /// <summary>True when the user has at least one authenticated connection.</summary>
        public bool IsConnected(string userSeq)
        {
            lock (sync) return connections.Any(c => c.User == userSeq);
        }

        /// <summary>Sends &lt;message type="chat"&gt; with messageJson as body to every connection of the user;
        /// from is the connection's domain. Returns the number of connections it was sent to.</summary>
        public int PushToUser(string userSeq, string messageJson)
        {
            return PushToUser(userSeq, messageJson, null);
        }

        /// <summary>As PushToUser(userSeq, messageJson), with the given from address (null: the domain).</summary>
        public int PushToUser(string userSeq, string messageJson, string from)
        {
            Connection[] targets;
            lock (sync) targets = connections.Where(c => c.User == userSeq).ToArray();
            foreach (Connection c in targets)
            {
                XElement m = new XElement("message",
                    new XAttribute("from", from ?? c.Domain),
                    new XAttribute("to", c.Jid),
                    new XAttribute("type", "chat"),
                    new XElement("body", messageJson ?? ""));
                c.Send(ToLine(m));
            }
            return targets.Length;
        }

        private void AcceptLoop(TcpListener l)
        {
            while (!stopped)
            {
                TcpClient tcp;
                try
                {
                    tcp = l.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return; // listener stopped
                }
                new Thread(() => Serve(tcp)) { IsBackground = true, Name = "ChatPort connection" }.Start();
            }
        }

        private void Serve(TcpClient tcp)
        {
            Connection conn = new Connection(tcp);
            bool added = false;
            try
            {
                string first = conn.Reader.ReadLine();
                if (first == null) return;
                XElement auth = TryParse(first);
                if (auth == null || auth.Name.LocalName != "auth")
                {
                    conn.Send(ToLine(new XElement("failure", new XAttribute("reason", "bad-request"))));
                    return;
                }
                conn.User = Attr(auth, "user") ?? "";
                conn.Domain = Attr(auth, "domain") ?? "";
                conn.Resource = Attr(auth, "resource") ?? "";
                string password = Attr(auth, "password") ?? "";
                Func<string, bool> known = IsKnownUser;
                if (conn.User.Length == 0 || password != EncryptRule.encryptChatRule(conn.User)
                    || (known != null && !known(conn.User)))
                {
                    conn.Send(ToLine(new XElement("failure", new XAttribute("reason", "not-authorized"))));
                    return;
                }

                // Holding the newcomer's write lock: presences relayed meanwhile by other threads follow <success/>.
                lock (conn.WriteLock)
                {
                    ChatPresence[] others;
                    lock (sync)
                    {
                        if (stopped) return;
                        connections.Add(conn);
                        added = true;
                        others = connections.Where(c => c != conn && c.Last != null).Select(c => c.Last).ToArray();
                    }
                    conn.SendLocked(ToLine(new XElement("success")));
                    foreach (ChatPresence p in others) conn.SendLocked(PresenceLine(p));
                }
                Action<ChatConnectionInfo> opened = ConnectionOpened;
                if (opened != null) opened(conn.Info());

                string line;
                while ((line = conn.Reader.ReadLine()) != null)
                {
                    string trimmed = line.Trim();
                    if (trimmed.Length == 0) continue;
                    if (trimmed == "</stream>") break;
                    XElement e = TryParse(trimmed);
                    if (e != null && e.Name.LocalName == "presence") OnPresence(conn, e);
                }
            }
            catch (Exception)
            {
                // socket closed or broken: the connection ends
            }
            finally
            {
                conn.Abort();
                if (added) Ended(conn);
            }
        }

        private void OnPresence(Connection from, XElement e)
        {
            ChatPresence p = new ChatPresence
            {
                User = from.User, Domain = from.Domain, Resource = from.Resource,
                Type = Attr(e, "type") ?? "available",
                Show = e.Element("show") == null ? null : e.Element("show").Value,
                Status = e.Element("status") == null ? null : e.Element("status").Value
            };
            Connection[] targets;
            lock (sync)
            {
                from.Last = p;
                received.Add(p);
                targets = connections.Where(c => c != from).ToArray();
            }
            string line = PresenceLine(p);
            foreach (Connection c in targets) c.Send(line);
            Action<ChatPresence> h = PresenceReceived;
            if (h != null) h(p);
        }

        private void Ended(Connection conn)
        {
            Connection[] targets;
            lock (sync)
            {
                connections.Remove(conn);
                targets = stopped ? new Connection[0] : connections.ToArray();
            }
            if (conn.Last != null && conn.Last.IsAvailable)
            {
                string line = PresenceLine(new ChatPresence
                {
                    User = conn.User, Domain = conn.Domain, Resource = conn.Resource, Type = "unavailable"
                });
                foreach (Connection c in targets) c.Send(line);
            }
            Action<ChatConnectionInfo> closed = ConnectionClosed;
            if (closed != null && !stopped) closed(conn.Info());
        }

        internal static string PresenceLine(ChatPresence p)
        {
            XElement e = new XElement("presence", new XAttribute("from", p.From), new XAttribute("type", p.Type ?? "available"));
            if (p.Show != null) e.Add(new XElement("show", p.Show));
            if (p.Status != null) e.Add(new XElement("status", p.Status));
            return ToLine(e);
        }

        private static string ToLine(XElement e)
        {
            StringWriter sw = new StringWriter();
            using (XmlWriter w = XmlWriter.Create(sw, LineSettings)) Write(w, e);
            return sw.ToString();
        }

        // XmlWriter keeps '\n' in text as it is (only attributes are entitized), so text is written piecewise with
        // line breaks as character references (&#xA;): a stanza stays on one line.
        private static void Write(XmlWriter w, XElement e)
        {
            w.WriteStartElement(e.Name.LocalName);
            foreach (XAttribute a in e.Attributes()) w.WriteAttributeString(a.Name.LocalName, a.Value);
            foreach (XNode n in e.Nodes())
            {
                XElement child = n as XElement;
                XText text = n as XText;
                if (child != null) { Write(w, child); continue; }
                if (text == null) continue;
                string s = text.Value;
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
            w.WriteEndElement();
        }

        private static XElement TryParse(string line)
        {
            try { return XElement.Parse(line, LoadOptions.PreserveWhitespace); }
            catch (XmlException) { return null; }
        }

        private static string Attr(XElement e, string name)
        {
            XAttribute a = e.Attribute(name);
            return a == null ? null : a.Value;
        }

        private sealed class Connection
        {
            public readonly object WriteLock = new object();
            public readonly StreamReader Reader;
            private readonly TcpClient tcp;
            private readonly StreamWriter writer;
            public string User, Domain, Resource;
            public ChatPresence Last;

            public Connection(TcpClient tcp)
            {
                this.tcp = tcp;
                NetworkStream s = tcp.GetStream();
                Reader = new StreamReader(s, new UTF8Encoding(false));
                writer = new StreamWriter(s, new UTF8Encoding(false)) { NewLine = "\n", AutoFlush = true };
            }

            public string Jid { get { return User + "@" + Domain + "/" + Resource; } }

            public ChatConnectionInfo Info()
            {
                return new ChatConnectionInfo { User = User, Domain = Domain, Resource = Resource, LastPresence = Last };
            }

            public void Send(string line)
            {
                lock (WriteLock) SendLocked(line);
            }

            public void SendLocked(string line)
            {
                try { writer.WriteLine(line); }
                catch (Exception) { Abort(); } // its reader notices and ends the connection
            }

            public void Abort()
            {
                try { tcp.Close(); } catch (Exception) { }
            }
        }
    }
}
