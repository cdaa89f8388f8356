// Stand-in for the groupware server ("WAS"): an HttpListener on a host and port that answers the REST paths
// of UrlManager from its State. Paths are found in a route table keyed by method and path prefix (the longest prefix
// wins; the rest of the path is Call.Sub). Each area registers its paths in its own Register... method (partial class,
// one file per area) called from the constructor. Without a live GOSSOcookie session a path answers 401, unless it
// is registered as open. Handlers run one at a time under lock(State).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;

namespace GroupOfficeServer
{
    public partial class StandInServer
    {
        public const string CookieName = "GOSSOcookie";
        public const string JsonType = "application/json; charset=utf-8";

        class Route
        {
            public string Method, Prefix;
            public bool Open;
            public Func<Call, object> Handler;
        }

        readonly List<Route> routes = new List<Route>();
        HttpListener listener;
        Thread loop;

        public State State { get; private set; }
        public string Host { get; private set; }
        public int Port { get; private set; }
        /// <summary>The chat port given at start (0: a free one, then the one it got); the login answer's xmppHost is "Host:ChatPortNumber".</summary>
        public int ChatPortNumber { get; set; }
        /// <summary>The chat port (ChatPort.cs), started and stopped with the server.</summary>
        public ChatPort Chat { get; private set; }
        public string BaseUrl { get { return "http://" + Host + ":" + Port; } }

        /// <param name="seedPath">the data file; default: seed.json beside this assembly</param>
        public StandInServer(string seedPath = null)
        {
            State = State.Load(seedPath ?? Path.Combine(Path.GetDirectoryName(typeof(StandInServer).Assembly.Location), "seed.json"));
            RegisterSessionRoutes();       // login, alive, token login, logout, user session, files
            RegisterOrganizationRoutes();  // departments, users, relations, domain codes, favorites, configs
            RegisterLoginRoutes();         // OTP, certificate, SSO, version, link menu, mobile and chat config
            RegisterNoteRoutes();          // unread note count
            RegisterChatRoutes();          // rooms, messages, history, confirm, attachments
            RegisterAttachRoutes();        // thumbnails of attached images
            RegisterAlimTalkRoutes();      // notices (pubsub) to a company or a circle, user groups
            RegisterProfileRoutes();       // one user's profile with its exposure flags
        }

        /// <summary>Adds a path. open: answered without a session (login and the like).</summary>
        public void Map(string method, string prefix, Func<Call, object> handler, bool open = false)
        {
            routes.Add(new Route { Method = method, Prefix = prefix, Handler = handler, Open = open });
        }

        /// <param name="port">0: a free port</param>
        public void Start(string host, int port)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Parse(host == "localhost" ? "127.0.0.1" : host), 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Host = host;
            Port = port;
            listener = new HttpListener();
            listener.Prefixes.Add("http://" + host + ":" + port + "/");
            listener.Start();
            loop = new Thread(Listen) { IsBackground = true, Name = "GroupOfficeServer" };
            loop.Start();

            // The chat port, next to the HTTP listener; the login answer's xmppHost is Host:ChatPortNumber.
            // Handlers that push (PushToUser) run under lock(State).
            Chat = new ChatPort();
            Chat.IsKnownUser = seq => { lock (State) return State.UserById(seq) != null; };
            Chat.Start(Host, ChatPortNumber);
            ChatPortNumber = Chat.Port;
        }

        public void Stop()
        {
            if (Chat != null) Chat.Stop();
            if (listener == null) return;
            listener.Close();
            listener = null;
        }

        void Listen()
        {
            HttpListener l = listener;
            while (l.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = l.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
            }
        }

        void Handle(HttpListenerContext ctx)
        {
            var c = new Call(ctx.Request);
            try
            {
                lock (State) Dispatch(c);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("GroupOfficeServer: " + c.Method + " " + c.Path + ": " + e);
                c.Fail(500, "500", e.Message);
            }
            var resp = ctx.Response;
            try
            {
                resp.StatusCode = c.Status;
                resp.ContentType = c.ContentType;
                foreach (string cookie in c.SetCookies) resp.AppendHeader("Set-Cookie", cookie);
                resp.ContentLength64 = c.Output.Length;
                resp.OutputStream.Write(c.Output, 0, c.Output.Length);
                resp.Close();
            }
            catch (Exception) { resp.Abort(); }
        }

        void Dispatch(Call c)
        {
            if (State.UpgradeMessage != null) { c.Fail(503, "503", State.UpgradeMessage); return; }

            var matches = routes.Where(r => c.Path == r.Prefix || c.Path.StartsWith(r.Prefix + "/")).ToList();
            if (matches.Count == 0) { c.Fail(404, "404", "unknown path " + c.Path); return; }
            int longest = matches.Max(r => r.Prefix.Length);
            Route route = matches.FirstOrDefault(r => r.Prefix.Length == longest && r.Method == c.Method);
            if (route == null) { c.Fail(405, "405", c.Method + " not allowed on " + c.Path); return; }

            c.Sub = c.Path.Substring(route.Prefix.Length).Trim('/');
            string sid = c.Cookie(CookieName);
            Session s;
            if (sid != null && State.Sessions.TryGetValue(sid, out s) && s.Pending == null) c.Session = s;
            if (!route.Open && c.Session == null) { c.Fail(401, "401", "no live session"); return; }

            object answer = route.Handler(c);
            if (answer != null) c.Json(answer);
        }

        // ---- answer shapes (BaseTransObject: code, name, message, data, page, date) ----

        public static Dictionary<string, object> Ok(object data = null)
        {
            var a = new Dictionary<string, object> { { "code", "200" } };
            if (data != null) a["data"] = data;
            return a;
        }

        /// <summary>One page of a list: data, page {page, offset, total, lastPage} and date (when given).</summary>
        public static Dictionary<string, object> Paged<T>(List<T> all, int page, int size, string date, Func<T, object> shape)
        {
            if (size <= 0) size = all.Count > 0 ? all.Count : 1;
            if (page < 0) page = 0;
            long first = (long)page * size;
            var a = Ok(all.Skip((int)Math.Min(first, all.Count)).Take(size).Select(shape).ToList());
            a["page"] = new Dictionary<string, object> {
                { "page", page.ToString() }, { "offset", size.ToString() }, { "total", all.Count.ToString() },
                { "lastPage", Bool(first + size >= all.Count) } };
            if (date != null) a["date"] = date;
            return a;
        }

        public static string Bool(bool b) { return b ? "true" : "false"; }
    }

    /// <summary>One request and its answer.</summary>
    public class Call
    {
        static readonly JavaScriptSerializer Serializer = new JavaScriptSerializer { MaxJsonLength = int.MaxValue };

        public readonly HttpListenerRequest Request;
        public readonly string Method, Path;
        /// <summary>The path after the route's prefix, without slashes around it.</summary>
        public string Sub;
        public readonly Dictionary<string, string> Query;
        public readonly byte[] Body;
        /// <summary>The caller's live session (null on an open path without one).</summary>
        public Session Session;

        public int Status = 200;
        public string ContentType = StandInServer.JsonType;
        public byte[] Output = new byte[0];
        public readonly List<string> SetCookies = new List<string>();

        Dictionary<string, string> form;
        Dictionary<string, object> json;

        public Call(HttpListenerRequest request)
        {
            Request = request;
            Method = request.HttpMethod.ToUpperInvariant();
            string raw = request.RawUrl ?? "/";
            int q = raw.IndexOf('?');
            string path = Uri.UnescapeDataString(q < 0 ? raw : raw.Substring(0, q));
            while (path.StartsWith("//")) path = path.Substring(1);   // context "/" + "/api/..."
            Path = path.Length > 1 ? path.TrimEnd('/') : path;
            Query = ParsePairs(q < 0 ? "" : raw.Substring(q + 1));
            using (var ms = new MemoryStream())
            {
                if (request.HasEntityBody) request.InputStream.CopyTo(ms);
                Body = ms.ToArray();
            }
        }

        public string BodyText { get { return Encoding.UTF8.GetString(Body); } }

        /// <summary>A parameter from the query, else the url-encoded form body, else the JSON body's top level.</summary>
        public string Param(string name)
        {
            string v;
            if (Query.TryGetValue(name, out v)) return v;
            string type = Request.ContentType ?? "";
            if (type.StartsWith("application/x-www-form-urlencoded"))
            {
                if (form == null) form = ParsePairs(BodyText);
                return form.TryGetValue(name, out v) ? v : null;
            }
            object o;
            return Json().TryGetValue(name, out o) && o != null ? Convert.ToString(o, System.Globalization.CultureInfo.InvariantCulture) : null;
        }

        public int IntParam(string name, int fallback)
        {
            int i;
            return int.TryParse(Param(name), out i) ? i : fallback;
        }

        /// <summary>The JSON body's top-level object (empty when the body is not a JSON object).</summary>
        public Dictionary<string, object> Json()
        {
            if (json == null)
            {
                try { json = Serializer.DeserializeObject(BodyText) as Dictionary<string, object>; }
                catch (Exception) { }
                json = json ?? new Dictionary<string, object>();
            }
            return json;
        }

        public string Cookie(string name)
        {
            foreach (string part in (Request.Headers["Cookie"] ?? "").Split(';'))
            {
                int eq = part.IndexOf('=');
                if (eq > 0 && part.Substring(0, eq).Trim() == name) return part.Substring(eq + 1).Trim();
            }
            return null;
        }

        public void Json(object answer)
        {
            ContentType = StandInServer.JsonType;
            Output = Encoding.UTF8.GetBytes(Serializer.Serialize(answer));
        }

        /// <summary>Error answer: HTTP status and the JSON body {code, message}.</summary>
        public object Fail(int status, string code, string message)
        {
            Status = status;
            Json(new Dictionary<string, object> { { "code", code }, { "message", message } });
            return null;
        }

        public static Dictionary<string, string> ParsePairs(string text)
        {
            var d = new Dictionary<string, string>();
            foreach (string pair in text.Split('&'))
            {
                if (pair.Length == 0) continue;
                int eq = pair.IndexOf('=');
                string k = eq < 0 ? pair : pair.Substring(0, eq), v = eq < 0 ? "" : pair.Substring(eq + 1);
                d[Decode(k)] = Decode(v);
            }
            return d;
        }

        static string Decode(string s)
        {
            return Uri.UnescapeDataString(s.Replace('+', ' '));
        }
    }
}
