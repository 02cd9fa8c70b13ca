// Stand-in for the HTTP API of the Welbedex Warehouse Management System, as AdaptorWelbedexWMS9 calls it to submit
// sales orders: an HttpListener on 127.0.0.1 that takes its API users from its data folder and keeps the orders posted
// to it (in memory).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using System.Xml;
using Newtonsoft.Json.Linq;

namespace WelbedexWMS
{
    /// <summary>
    /// The warehouse API on http://127.0.0.1:port/.
    ///
    /// Data folder: users.json ({"Users": {"username": "password"}}) holds the API users.
    /// - POST /session (form: username, password): opens a session, answers 200 with the cookie WMSSESSION; 401 for
    ///   an unknown user or a wrong password.
    /// - POST /orders/sale?importMode=... (body: the order XML, a NewDataSet holding tREMOTETransHeader): needs the
    ///   WMSSESSION cookie of an open session and "Authorization: Basic" with the same user's credentials (else 401);
    ///   XML without a header answers 400. A good order is kept and answered 200 with
    ///   &lt;Result&gt;&lt;OrderNumber&gt;n&lt;/OrderNumber&gt;&lt;/Result&gt;.
    /// - GET /orders/sale/{n}: the n-th kept order (from 1) as it was posted, its import mode in the header X-Import-Mode.
    /// </summary>
    public class WelbedexWMSServer
    {
        public const string SESSION_COOKIE = "WMSSESSION";

        /// <summary>
        /// An order as it was posted.
        /// </summary>
        public class PostedOrder
        {
            public string username;
            public string importMode;
            public string xml;
        }

        private readonly HttpListener listener = new HttpListener();
        private Thread listenerThread = null;
        private readonly object dataLock = new object();
        private readonly Dictionary<string, string> users = new Dictionary<string, string>();
        private readonly Dictionary<string, string> sessions = new Dictionary<string, string>();

        private readonly List<PostedOrder> postedOrders = new List<PostedOrder>();

        public readonly int port;

        /// <summary>
        /// Loads the data folder; start() then serves it on http://127.0.0.1:port/.
        /// </summary>
        public WelbedexWMSServer(string dataFolder, int port)
        {
            this.port = port;
            JObject settings = JObject.Parse(File.ReadAllText(Path.Combine(dataFolder, "users.json")));
            foreach (JProperty user in ((JObject)settings["Users"]).Properties())
            {
                users[user.Name] = user.Value.ToString();
            }
        }

        public void start()
        {
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            listenerThread = new Thread(() =>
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
                    handle(context);
                }
            });
            listenerThread.IsBackground = true;
            listenerThread.Start();
        }

        public void stop()
        {
            listener.Close();
        }

        /// <summary>
        /// The orders posted so far, in order.
        /// </summary>
        public List<PostedOrder> getPostedOrders()
        {
            lock (dataLock)
            {
                return new List<PostedOrder>(postedOrders);
            }
        }

        private void handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string path = request.Url.AbsolutePath.Trim('/');
            string body;
            using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }

            try
            {
                lock (dataLock)
                {
                    if (request.HttpMethod == "POST" && path == "session")
                    {
                        openSession(context, HttpUtility.ParseQueryString(body));
                    }
                    else if (request.HttpMethod == "POST" && path == "orders/sale")
                    {
                        takeOrder(context, body);
                    }
                    else if (request.HttpMethod == "GET" && path.StartsWith("orders/sale/"))
                    {
                        int orderNumber;
                        if (Int32.TryParse(path.Substring("orders/sale/".Length), out orderNumber) && orderNumber >= 1 && orderNumber <= postedOrders.Count)
                        {
                            context.Response.Headers["X-Import-Mode"] = postedOrders[orderNumber - 1].importMode;
                            answer(context, 200, "application/xml", postedOrders[orderNumber - 1].xml);
                        }
                        else
                        {
                            answer(context, 404, "text/plain", "No order " + path.Substring("orders/sale/".Length));
                        }
                    }
                    else
                    {
                        answer(context, 404, "text/plain", "Unknown resource " + request.HttpMethod + " /" + path);
                    }
                }
            }
            catch (Exception e)
            {
                answer(context, 500, "text/plain", e.Message);
            }
        }

        private void openSession(HttpListenerContext context, NameValueCollection form)
        {
            string username = form["username"] ?? "";
            string password;
            if (!users.TryGetValue(username, out password) || password != (form["password"] ?? ""))
            {
                answer(context, 401, "text/plain", "Unknown user or wrong password.");
                return;
            }
            string sessionID = Guid.NewGuid().ToString("N");
            sessions[sessionID] = username;
            context.Response.Headers.Add("Set-Cookie", SESSION_COOKIE + "=" + sessionID + "; Path=/");
            answer(context, 200, "text/plain", "Session opened.");
        }

        private void takeOrder(HttpListenerContext context, string body)
        {
            Cookie sessionCookie = context.Request.Cookies[SESSION_COOKIE];
            string sessionUser;
            if (sessionCookie == null || !sessions.TryGetValue(sessionCookie.Value, out sessionUser))
            {
                answer(context, 401, "text/plain", "No open session.");
                return;
            }
            string[] credentials = readBasicAuthorization(context.Request.Headers["Authorization"]);
            string password;
            if (credentials == null || credentials[0] != sessionUser || !users.TryGetValue(sessionUser, out password) || password != credentials[1])
            {
                answer(context, 401, "text/plain", "The credentials do not match the session's user.");
                return;
            }

            XmlDocument order = new XmlDocument();
            try
            {
                order.LoadXml(body);
            }
            catch (XmlException e)
            {
                answer(context, 400, "text/plain", "The order is not well-formed XML: " + e.Message);
                return;
            }
            if (order.DocumentElement.Name != "NewDataSet" || order.DocumentElement["tREMOTETransHeader"] == null)
            {
                answer(context, 400, "text/plain", "The order must be a NewDataSet holding a tREMOTETransHeader.");
                return;
            }

            PostedOrder postedOrder = new PostedOrder();
            postedOrder.username = sessionUser;
            postedOrder.importMode = context.Request.QueryString["importMode"] ?? "";
            postedOrder.xml = body;
            postedOrders.Add(postedOrder);
            answer(context, 200, "application/xml", "<Result><OrderNumber>" + postedOrders.Count + "</OrderNumber></Result>");
        }

        /// <summary>
        /// The user and password of a "Basic" Authorization header, or null.
        /// </summary>
        private static string[] readBasicAuthorization(string header)
        {
            if (header == null || !header.StartsWith("Basic "))
            {
                return null;
            }
            try
            {
                string credentials = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring("Basic ".Length).Trim()));
                int separator = credentials.IndexOf(':');
                return separator < 0 ? null : new string[] { credentials.Substring(0, separator), credentials.Substring(separator + 1) };
            }
            catch (FormatException)
            {
                return null;
            }
        }

        private static void answer(HttpListenerContext context, int statusCode, string contentType, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            context.Response.StatusCode = statusCode;
            context.Response.ContentType = contentType + "; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.OutputStream.Close();
        }
    }
}
