// Stand-in for the Welbedex Warehouse Management System's HTTP API: runs WelbedexWMSServer until Ctrl+C.
using System;
using System.Threading;

namespace WelbedexWMS
{
    public static class Program
    {
        /// <summary>
        /// WelbedexWMS.exe dataFolder port
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("Usage: WelbedexWMS.exe dataFolder port");
                return 1;
            }
            WelbedexWMSServer server = new WelbedexWMSServer(args[0], Convert.ToInt32(args[1]));
            server.start();
            Console.WriteLine("Welbedex WMS API stand-in on http://127.0.0.1:" + args[1] + "/");
            ManualResetEvent stopped = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stopped.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => stopped.Set();
            stopped.WaitOne();
            server.stop();
            return 0;
        }
    }
}
