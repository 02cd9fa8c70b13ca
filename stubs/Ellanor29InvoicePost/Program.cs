// Runs the xCBL 3.0 invoice receiver stand-in (InvoicePostServer.cs) on its own:
// Ellanor29InvoicePost.exe port user password [saveFolder]; Ctrl+C stops it.
using System;
using System.Threading;

namespace Ellanor29InvoicePost
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            InvoicePostServer server = new InvoicePostServer(Convert.ToInt32(args[0]), args[1], args[2], args.Length > 3 ? args[3] : null);
            server.start();
            Console.WriteLine("xCBL invoice receiver listening at " + server.url + "invoices");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
