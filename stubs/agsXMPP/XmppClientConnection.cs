// Stand-in for the agsXMPP client library: agsXMPP.XmppClientConnection. No XMPP stream negotiation: it
// speaks the chat-port line protocol of the groupware-server stand-in (ChatPort.cs), one XML stanza per
// '\n'-terminated UTF-8 line over TCP:
//   -> <auth user="Username" domain="Server" resource="Resource" password="Password"/>
//   <- <success/>  or  <failure reason="..."/>
//   <-> <presence .../>, <- <message .../>, -> </stream> on Close().
// Events are raised on the connection's background reader thread (or, for OnClose after Close(), on the caller's).
// Each Open() ends in exactly one OnClose; before it, exactly one of OnLogin (session started), OnAuthError (credentials
// refused) or OnError (could not connect / connection lost before the answer). After OnLogin, a broken connection
// raises OnError and then OnClose, the server ending the stream and Close() raise only OnClose. An exception thrown by
// an event handler on the reader thread counts as a broken connection: handlers should catch their own.
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using agsXMPP.protocol.client;

namespace agsXMPP
{
    public class XmppClientConnection
    {
        private readonly object sync = new object();
        private Session current;
        private XmppConnectionState state = XmppConnectionState.Disconnected;

        public XmppClientConnection()
        {
            Port = 5222;
        }

        /// <summary>The XMPP domain (the "domain" of the auth line and of this connection's Jid).</summary>
        public string Server { get; set; }
        /// <summary>Host to connect to; when empty, Server is used.</summary>
        public string ConnectServer { get; set; }
        public int Port { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string Resource { get; set; }

        public XmppConnectionState XmppConnectionState
        {
            get { lock (sync) return state; }
        }

        public bool Authenticated
        {
            get { return XmppConnectionState == XmppConnectionState.SessionStarted; }
        }

        public event ObjectHandler OnLogin;
        public event AuthErrorHandler OnAuthError;
        public event ErrorHandler OnError;
        public event ObjectHandler OnClose;
        public event PresenceHandler OnPresence;
        public event MessageHandler OnMessage;

        /// <summary>Connects and authenticates in the background; the outcome comes through the events.</summary>
        /// <exception cref="InvalidOperationException">The connection is not Disconnected.</exception>
        public void Open()
        {
            Session s;
            lock (sync)
            {
                if (state != XmppConnectionState.Disconnected)
                    throw new InvalidOperationException("XmppClientConnection is already open (" + state + ")");
                s = new Session
                {
                    Host = string.IsNullOrEmpty(ConnectServer) ? Server : ConnectServer,
                    Port = Port,
                    AuthLine = StanzaWire.ToLine(new XElement("auth",
                        new XAttribute("user", Username ?? ""),
                        new XAttribute("domain", Server ?? ""),
                        new XAttribute("resource", Resource ?? ""),
                        new XAttribute("password", Password ?? "")))
                };
                current = s;
                state = XmppConnectionState.Connecting;
            }
            Thread t = new Thread(() => Run(s)) { IsBackground = true, Name = "agsXMPP reader" };
            t.Start();
        }

        /// <summary>Sends "&lt;/stream&gt;" and closes the socket; raises OnClose (once). Does nothing when not open.</summary>
        public void Close()
        {
            Session s;
            lock (sync)
            {
                s = current;
                if (s == null) return;
                s.ClosedByUser = true;
            }
            try { s.WriteLine("</stream>"); } catch (Exception) { }
            Finish(s);
        }

        /// <summary>Sends a presence (From is filled in by the server).</summary>
        /// <exception cref="InvalidOperationException">No session has been started.</exception>
        public void Send(Presence presence)
        {
            if (presence == null) throw new ArgumentNullException("presence");
            Session s;
            lock (sync)
            {
                if (state != XmppConnectionState.SessionStarted)
                    throw new InvalidOperationException("XmppClientConnection has no session (" + state + ")");
                s = current;
            }
            try
            {
                s.WriteLine(presence.ToString());
            }
            catch (Exception)
            {
                // A broken socket: the reader thread notices it and reports OnError + OnClose.
                s.Abort();
            }
        }

        private void Run(Session s)
        {
            Exception error = null;
            try
            {
                s.Tcp = new TcpClient();
                s.Tcp.Connect(s.Host, s.Port);
                NetworkStream stream = s.Tcp.GetStream();
                s.Reader = new StreamReader(stream, new UTF8Encoding(false));
                s.Writer = new StreamWriter(stream, new UTF8Encoding(false)) { NewLine = "\n", AutoFlush = true };
                if (!SetState(s, XmppConnectionState.Authenticating)) return;
                s.WriteLine(s.AuthLine);

                string answer = s.Reader.ReadLine();
                if (answer == null) throw new IOException("The server closed the connection before answering the auth line");
                XElement reply = StanzaWire.Parse(answer);
                if (reply.Name.LocalName != "success")
                {
                    string reason = reply.Name.LocalName == "failure" ? (StanzaWire.Attr(reply, "reason") ?? "") : "unexpected answer: " + answer;
                    if (!s.ClosedByUser)
                    {
                        AuthErrorHandler h = OnAuthError;
                        if (h != null) h(this, reason);
                    }
                    return;
                }
                if (!SetState(s, XmppConnectionState.SessionStarted)) return;
                ObjectHandler login = OnLogin;
                if (login != null) login(this);

                string line;
                while ((line = s.Reader.ReadLine()) != null)
                {
                    if (s.ClosedByUser) break;
                    if (line.Trim().Length == 0) continue;
                    if (line.Trim() == "</stream>") break;
                    XElement e = StanzaWire.Parse(line);
                    if (e.Name.LocalName == "presence")
                    {
                        PresenceHandler h = OnPresence;
                        if (h != null) h(this, Presence.FromXml(e));
                    }
                    else if (e.Name.LocalName == "message")
                    {
                        MessageHandler h = OnMessage;
                        if (h != null) h(this, Message.FromXml(e));
                    }
                }
            }
            catch (Exception ex)
            {
                error = ex;
            }
            finally
            {
                if (error != null && !s.ClosedByUser)
                {
                    ErrorHandler h = OnError;
                    if (h != null) h(this, error);
                }
                Finish(s);
                s.Abort(); // also when Close() ran before the socket existed
            }
        }

        // Moves the session on, unless Close() ended it meanwhile.
        private bool SetState(Session s, XmppConnectionState newState)
        {
            lock (sync)
            {
                if (current != s) return false;
                state = newState;
                return true;
            }
        }

        // Ends the session once: closes the socket, returns to Disconnected and raises OnClose.
        private void Finish(Session s)
        {
            if (Interlocked.Exchange(ref s.Finished, 1) != 0) return;
            lock (sync)
            {
                if (current == s)
                {
                    current = null;
                    state = XmppConnectionState.Disconnected;
                }
            }
            s.Abort();
            ObjectHandler h = OnClose;
            if (h != null) h(this);
        }

        private sealed class Session
        {
            public string Host;
            public int Port;
            public string AuthLine;
            public TcpClient Tcp;
            public StreamReader Reader;
            public StreamWriter Writer;
            public volatile bool ClosedByUser;
            public int Finished;
            private readonly object writeLock = new object();

            public void WriteLine(string line)
            {
                lock (writeLock)
                {
                    if (Writer == null) throw new IOException("not connected");
                    Writer.WriteLine(line);
                }
            }

            public void Abort()
            {
                try { if (Tcp != null) Tcp.Close(); } catch (Exception) { }
            }
        }
    }
}
