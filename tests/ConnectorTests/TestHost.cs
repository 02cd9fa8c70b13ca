/*
 * Provides one per-process SQLite database and one running host shared by all the tests. The
 * static constructor runs before any member is used: it creates the folder and database, points
 * LocalDatabaseConnector and ConnectorHostConfig at them, and sets the network port. Start runs
 * the host program on its first call and reloads configuration after that. Execute and Query fail
 * the calling test when the library reports an error. Get and Post both go through request to
 * localhost on Port. SmtpSink accepts SMTP sessions on loopback one at a time and stores the body
 * of each DATA command.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ConnectorLibrary;
using Xunit;

namespace ConnectorTests
{
    /// <summary>
    /// Shared by the tests: one local database in a temporary folder, created as the host creates it, and the host's
    /// services started on it once (ConnectorHost.Program.start); helpers to add rows and to call the REST service.
    /// </summary>
    public static class TestHost
    {
        /// <summary>
        /// Static field initializers run in text order before the static constructor body, so Port
        /// and Folder are set before the database is made.
        /// </summary>
        public static readonly int Port = freePortWithNext();
        /// <summary>
        /// Adding the process id keeps the folders of concurrent test processes apart.
        /// </summary>
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "connector-tests-" + Process.GetCurrentProcess().Id);
        public static readonly string Database = Path.Combine(Folder, "connector.db");
        /// <summary>
        /// Set only after Program.start has succeeded, so a failed start is tried again on the next
        /// call.
        /// </summary>
        private static bool started;

        static TestHost()
        {
            Directory.CreateDirectory(Folder);
            LocalDatabaseConnector.LOCALDBFOLDERPATH = Folder + Path.DirectorySeparatorChar;
            // If creation fails, this throws inside the type initializer, and every later use of
            // TestHost fails too.
            Assert.True(LocalDatabaseConnector.createDatabaseIfMissing(Database));
            ConnectorHostConfig.localDataSourceLocation = Database;
            // All connector_properties rows are updated, so the host listens on the same Port that
            // request targets.
            Execute("UPDATE connector_properties SET NetworkHost = 'localhost', NetworkPort = @port", ("@port", Port));
        }

        /// <summary>
        /// Starts the host's services once; later calls reload the adaptors and schedules from the database.
        /// </summary>
        public static void Start()
        {
            // The adaptor reload is asserted, but the schedule reload's return value is not
            // checked here.
            if (!started)
            {
                Assert.True(ConnectorHost.Program.start());
                started = true;
            }
            else
            {
                Assert.True(ConnectorHostConfig.reloadAdaptors());
                ConnectorHostConfig.reloadScheduleDataExports();
            }
        }

        /// <summary>
        /// Adds an adaptor of the connector type with the given key (its authentication key is the key too) and
        /// any other connector_adaptor columns; returns its ConnectorAdaptor_id.
        /// </summary>
        public static int AddAdaptor(int connectorTypeID, string key, params (string column, object value)[] columns)
        {
            // The key fills three columns: ConnectorKey, AdaptorName and AdaptorAuthenticationKey.
            string names = "ConnectorType_id, ConnectorKey, AdaptorName, AdaptorAuthenticationKey";
            string values = "@type, @key, @key, @key";
            List<(string, object)> parameters = new List<(string, object)> { ("@type", connectorTypeID), ("@key", key) };
            // Each extra column gets parameter @c0, @c1 and so on; for example ("Enabled", "Y")
            // adds ", Enabled" and ", @c0". Column names go into the SQL as given.
            for (int i = 0; i < columns.Length; i++)
            {
                names += ", " + columns[i].column;
                values += ", @c" + i;
                parameters.Add(("@c" + i, columns[i].value));
            }
            Execute("INSERT INTO connector_adaptor (" + names + ") VALUES (" + values + ")", parameters.ToArray());
            // If several adaptors share the key, the first returned row is used.
            return Convert.ToInt32(Query("SELECT ConnectorAdaptor_id FROM connector_adaptor WHERE ConnectorKey = @key", ("@key", key)).Rows[0][0]);
        }

        public static void Execute(string sql, params (string name, object value)[] values)
        {
            // A failed statement fails the test with the library's message.
            dbResult result = LocalDatabaseConnector.executeNonQuery(sql, Database, toDictionary(values));
            Assert.True(result.result, result.message);
        }

        public static System.Data.DataTable Query(string sql, params (string name, object value)[] values)
        {
            dbResult result = LocalDatabaseConnector.executeQuery(sql, Database, toDictionary(values));
            Assert.True(result.result, result.message);
            return result.resultSet;
        }

        /// <summary>
        /// GETs the path from the REST service with the adaptor's Authorization header; returns the body.
        /// </summary>
        public static string Get(string pathAndQuery, string authenticationKey)
        {
            // For a GET the status is discarded, and a null body means no content is written.
            return request("GET", pathAndQuery, authenticationKey, null, out HttpStatusCode status, null);
        }

        /// <summary>
        /// POSTs the JSON body to the REST service with the adaptor's Authorization header; returns the body.
        /// </summary>
        public static string Post(string pathAndQuery, string authenticationKey, string json, out HttpStatusCode status, string contentType = "application/json")
        {
            // A null json still sends a body of length 0 with a content type.
            return request("POST", pathAndQuery, authenticationKey, json ?? "", out status, contentType);
        }

        private static string request(string method, string pathAndQuery, string authenticationKey, string body, out HttpStatusCode status, string contentType)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create("http://localhost:" + Port + "/" + pathAndQuery);
            request.Method = method;
            // The timeout is 120000 ms, or two minutes.
            request.Timeout = 120000;
            request.AutomaticDecompression = DecompressionMethods.GZip;
            if (authenticationKey != null)
            {
                // The key follows "Basic " exactly as given, without Base64 encoding.
                request.Headers["Authorization"] = "Basic " + authenticationKey;
            }
            if (body != null)
            {
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                request.ContentType = contentType;
                request.ContentLength = bytes.Length;
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(bytes, 0, bytes.Length);
                }
            }
            HttpWebResponse response;
            try
            {
                // HttpWebRequest throws WebException for 4xx and 5xx statuses.
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException e) when (e.Response != null)
            {
                response = (HttpWebResponse)e.Response;
            }
            using (response)
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                status = response.StatusCode;
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Runs the action on a thread of its own in a single-threaded apartment, as a window needs, and fails with what
        /// it threw.
        /// </summary>
        public static void OnWindowThread(Action action)
        {
            Exception failure = null;
            // failure is written on the worker thread and read only after Join has returned.
            Thread thread = new Thread(() =>
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    failure = e;
                }
            }) { IsBackground = true };
            // The apartment state must be set before Start, or it throws.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // The test fails if the action takes longer than 60 s.
            Assert.True(thread.Join(60000));
            Assert.Null(failure);
        }

        /// <summary>
        /// A port of 127.0.0.1 that is free now.
        /// </summary>
        public static int FreePort()
        {
            // Port 0 lets the OS pick; the listener is stopped at once so the caller can bind that
            // port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// A port that is free now, with the next one (the internal service's) free too.
        /// </summary>
        private static int freePortWithNext()
        {
            // port + 1 must also bind; on SocketException a new pair is tried, so this returns
            // only once both were free.
            while (true)
            {
                int port = FreePort();
                try
                {
                    TcpListener next = new TcpListener(IPAddress.Loopback, port + 1);
                    next.Start();
                    next.Stop();
                    return port;
                }
                catch (SocketException)
                {
                }
            }
        }

        private static Dictionary<string, object> toDictionary((string name, object value)[] values)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            foreach ((string name, object value) in values)
            {
                // Dictionary.Add throws on a repeated parameter name.
                parameters.Add(name, value);
            }
            return parameters;
        }
    }

    /// <summary>
    /// An SMTP server on 127.0.0.1 that accepts every message and keeps it.
    /// </summary>
    public class SmtpSink
    {
        /// <summary>
        /// The worker thread adds under lock(messages), so readers should lock the list too.
        /// </summary>
        public readonly List<string> messages = new List<string>();
        public readonly int port;

        public SmtpSink()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // Clients are served one after another; the next connection is accepted only after
            // QUIT or disconnect.
            new Thread(() =>
            {
                while (true)
                {
                    using (TcpClient client = listener.AcceptTcpClient())
                    using (StreamReader reader = new StreamReader(client.GetStream(), Encoding.ASCII))
                    using (StreamWriter writer = new StreamWriter(client.GetStream(), Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" })
                    {
                        writer.WriteLine("220 sink");
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            // Upper-casing makes command matching case-insensitive.
                            string command = line.ToUpperInvariant();
                            if (command.StartsWith("DATA"))
                            {
                                writer.WriteLine("354 go ahead");
                                StringBuilder message = new StringBuilder();
                                // Body lines are collected until a line holding a single dot,
                                // which SMTP uses to end DATA.
                                while ((line = reader.ReadLine()) != null && line != ".")
                                {
                                    message.AppendLine(line);
                                }
                                lock (messages)
                                {
                                    messages.Add(message.ToString());
                                }
                                writer.WriteLine("250 kept");
                            }
                            else if (command.StartsWith("QUIT"))
                            {
                                writer.WriteLine("221 bye");
                                // break closes this session, and the outer loop waits for the next
                                // client.
                                break;
                            }
                            else
                            {
                                // Every other command (HELO, MAIL, RCPT and so on) is accepted
                                // with 250.
                                writer.WriteLine("250 ok");
                            }
                        }
                    }
                }
            }) { IsBackground = true }.Start();
        }
    }
}
