using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ConnectorLibrary;
using Newtonsoft.Json.Linq;
using SYSAVIKPlatform;
using Xunit;

namespace ConnectorTests
{
    /// <summary>
    /// AdaptorGeneric1's routine 11 (Emedia e-mail send-out on the SYSAVIK platform) run through the REST service's
    /// runRoutine against the HTTPS stand-in of stubs/SYSAVIKPlatform, whose project, user and Emedia recipients are
    /// data/generic1sysavik/projects.json. The stand-in's certificate is made and trusted in Mono's user certificate
    /// store by stubs/SYSAVIKPlatform/setup.sh, and taken out again after the test.
    /// </summary>
    public class Generic1SYSAVIKTests
    {
        /// <summary>
        /// The parent of the test's base directory; the data file, the SQL script and the stub
        /// script are all found from it.
        /// </summary>
        private static readonly string Repository = Path.GetFullPath(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, ".."));
        private static readonly string PlatformFolder = Path.Combine(TestHost.Folder, "generic1sysavik");

        [Fact]
        public void EmediaEmailRoutine_LogsInOnceAndSendsTheEmediaToItsWellFormedAddresses()
        {
            // Runs before the try block, so the removal in finally happens only when this setup
            // succeeded.
            string certificate = setup("");
            try
            {
                Directory.CreateDirectory(PlatformFolder);
                // Overwrites a copy left by an earlier run.
                File.Copy(Path.Combine(Repository, "tests/ConnectorTests/data/generic1sysavik/projects.json"), Path.Combine(PlatformFolder, "projects.json"), true);
                int port = TestHost.FreePort();
                // A background thread so the server cannot keep the test process alive; the same
                // port goes into the adaptor's properties below.
                new Thread(new SYSAVIKPlatformServer(port, PlatformFolder, certificate).run) { IsBackground = true }.Start();
                TestHost.Execute(File.ReadAllText(Path.Combine(Repository, "AdaptorGeneric1/database/generic1_routine_types.sql")));
                int adaptorID = TestHost.AddAdaptor(ConnectorHostConfig.CONNECTOR_TYPE_GENERIC1, "gen1sysavik", ("OosURI", "127.0.0.1:" + port), ("OosNetworkPort", port.ToString()),
                    ("OosAdminUserLoginID", "connector"), ("OosAdminUserPassword", "s3cret"), ("OOSProjectKey", "PROJ1"));
                TestHost.Execute("INSERT INTO adaptor_properties_Generic1 (ConnectorAdaptor_id) VALUES (@id)", ("@id", adaptorID));
                // Started after the adaptor rows exist, because HostTests shows that adaptors
                // added after the host loads need a reload.
                TestHost.Start();
                string message;
                Assert.True(AdaptorRoutine.createRoutine(adaptorID, AdaptorGeneric1.AdaptorRoutineSYSAVIKPlatformSendEmediaEmail.ROUTINE_TYPE_ID_SYSAVIK_PLATFORM_SEND_EMEDIA_EMAIL, TestHost.Database, out message), message);
                // MAX takes the highest routine ID of this adaptor, taken here as the one just
                // created.
                int routineID = System.Convert.ToInt32(TestHost.Query("SELECT MAX(AdaptorRoutine_id) FROM adaptor_routine WHERE ConnectorAdaptor_id = @id", ("@id", adaptorID)).Rows[0][0]);
                // The log assertion below looks for this media ID in the technical message.
                TestHost.Execute("UPDATE adaptor_routine_property SET PropertyValue = 'EM-42' WHERE AdaptorRoutine_id = @id AND PropertyName = 'emarketMediaID'", ("@id", routineID));

                Assert.Equal(WebResult.WEB_RESULT_STATUS_SUCCESS, runRoutine(routineID));
                Assert.Equal(WebResult.WEB_RESULT_STATUS_SUCCESS, runRoutine(routineID));

                // the second run checks the session of the first instead of logging in again
                JObject[] received = Directory.GetFiles(Path.Combine(PlatformFolder, "received")).OrderBy(f => f).Select(f => JObject.Parse(File.ReadAllText(f))).ToArray();
                // File names are sorted, so the request order follows their naming; only saved
                // bodies that carry an action count.
                Assert.Equal(new[] { "create_user_session", "send_emedia_email", "validate_user_session", "send_emedia_email" },
                    received.Where(r => r["util_api_rest_action"] != null).Select(r => (string)r["util_api_rest_action"]));
                Assert.Equal(new[] { "ann@example.test", "bob@example.test", "ann@example.test", "bob@example.test" }, received.Where(r => r["to"] != null).Select(r => (string)r["to"]));
                // One log row per run; each row reports 2 of 3 e-mails, matching the two addresses
                // per run asserted above.
                Assert.Equal(2, TestHost.Query("SELECT Message FROM connector_log WHERE TechnicalMessage = 'Emedia ID: EM-42 Adaptor: gen1sysavik' AND Message LIKE '%sent out 2 out of 3 Emails.'").Rows.Count);
            }
            finally
            {
                setup("remove");
            }
        }

        /// <summary>
        /// Posts an empty JSON body with the adaptor key and returns the answer's resultStatus; the
        /// HTTP status is not checked.
        /// </summary>
        private static int runRoutine(int routineID)
        {
            HttpStatusCode status;
            return (int)JObject.Parse(TestHost.Post("runRoutine?key=gen1sysavik&adaptorRoutineID=" + routineID, "gen1sysavik", "{}", out status))["resultStatus"];
        }

        /// <summary>
        /// Runs stubs/SYSAVIKPlatform/setup.sh with the argument; returns what it prints (the certificate file).
        /// </summary>
        private static string setup(string argument)
        {
            ProcessStartInfo start = new ProcessStartInfo("bash", Path.Combine(Repository, "stubs/SYSAVIKPlatform/setup.sh") + " " + argument) { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process process = Process.Start(start))
            {
                // Standard output is read to its end before WaitForExit, so a full pipe cannot
                // block the script; a non-zero exit fails the test.
                string output = process.StandardOutput.ReadToEnd().Trim();
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
                return output;
            }
        }
    }
}
