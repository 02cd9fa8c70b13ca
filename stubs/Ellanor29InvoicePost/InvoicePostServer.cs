// Stand-in for the trading partner's xCBL 3.0 invoice receiver that AdaptorEllanor29's "xCBL3.0 Reconcilliation
// Invoice Export" routine posts invoices to (the routine's documentXCBL3InvoicePostURL setting). It listens on
// 127.0.0.1, takes POSTed XML with HTTP Basic credentials, keeps every invoice it accepted (in memory and, when a
// folder is given, as a file) and answers 200, or 401 when the credentials differ from the expected ones.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace Ellanor29InvoicePost
{
    /// <summary>
    /// An invoice received by the stand-in: the user name of its Basic credentials and the XML posted.
    /// </summary>
    public class PostedInvoice
    {
        public string userName = "";
        public string body = "";
    }

    /// <summary>
    /// The HTTP listener of the stand-in. Start it, point the routine at url + "invoices", read posted.
    /// </summary>
    public class InvoicePostServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string expectedUser;
        private readonly string expectedPass;
        private readonly string saveFolder;
        private Thread listenThread;

        /// <summary>
        /// The invoices accepted so far, in the order received.
        /// </summary>
        public readonly List<PostedInvoice> posted = new List<PostedInvoice>();

        /// <summary>
        /// The address the server listens on, such as http://127.0.0.1:18450/
        /// </summary>
        public readonly string url;

        public InvoicePostServer(int port, string expectedUser, string expectedPass, string saveFolder)
        {
            this.url = "http://127.0.0.1:" + port + "/";
            this.expectedUser = expectedUser;
            this.expectedPass = expectedPass;
            this.saveFolder = saveFolder;
            listener.Prefixes.Add(url);
        }

        public void start()
        {
            listener.Start();
            listenThread = new Thread(listen) { IsBackground = true };
            listenThread.Start();
        }

        private void listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                answer(context);
            }
        }

        private void answer(HttpListenerContext context)
        {
            int status = 200;
            string userName = "";
            string password = "";
            string authorization = context.Request.Headers["Authorization"] ?? "";
            if (authorization.StartsWith("Basic "))
            {
                string[] credentials = Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring(6))).Split(new char[] { ':' }, 2);
                userName = credentials[0];
                password = credentials.Length > 1 ? credentials[1] : "";
            }

            if (context.Request.HttpMethod != "POST")
            {
                status = 405;
            }
            else if (userName != expectedUser || password != expectedPass)
            {
                status = 401;
            }
            else
            {
                string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                lock (posted)
                {
                    posted.Add(new PostedInvoice { userName = userName, body = body });
                    if (!String.IsNullOrEmpty(saveFolder))
                    {
                        File.WriteAllText(Path.Combine(saveFolder, "invoice-" + posted.Count + ".xml"), body);
                    }
                }
            }

            byte[] reply = Encoding.UTF8.GetBytes(status == 200 ? "OK" : "Rejected");
            context.Response.StatusCode = status;
            context.Response.ContentType = "text/plain";
            context.Response.OutputStream.Write(reply, 0, reply.Length);
            context.Response.Close();
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
