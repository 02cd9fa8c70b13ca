// Stand-in for the MYOB AccountRight API: runs AccountRightAPIServer until Ctrl+C.
using System;
using System.Threading;

namespace AccountRightAPI
{
    public static class Program
    {
        /// <summary>
        /// AccountRightAPI.exe dataFolder port
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("Usage: AccountRightAPI.exe dataFolder port");
                return 1;
            }
            AccountRightAPIServer server = new AccountRightAPIServer(args[0], Convert.ToInt32(args[1]));
            server.start();
            Console.WriteLine("AccountRight API stand-in on http://127.0.0.1:" + args[1] + "/" + AccountRightAPIServer.API_ROOT + "/");
            ManualResetEvent stopped = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stopped.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => stopped.Set();
            stopped.WaitOne();
            server.stop();
            return 0;
        }
    }
}
