// Stand-in for the groupware server: console start.
//   mono GroupOfficeServer.exe [host] [port] [chatPort]     (defaults: 127.0.0.1 18080 0 = a free chat port)
using System;
using System.Threading;

namespace GroupOfficeServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string host = args.Length > 0 ? args[0] : "127.0.0.1";
            int port = args.Length > 1 ? int.Parse(args[1]) : 18080;
            var server = new StandInServer { ChatPortNumber = args.Length > 2 ? int.Parse(args[2]) : 0 };
            server.Start(host, port);
            Console.WriteLine("GroupOfficeServer stand-in at " + server.BaseUrl
                + (server.ChatPortNumber > 0 ? ", chat port " + server.ChatPortNumber : "") + "; Ctrl+C stops it.");
            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            stop.WaitOne();
            server.Stop();
            return 0;
        }
    }
}
