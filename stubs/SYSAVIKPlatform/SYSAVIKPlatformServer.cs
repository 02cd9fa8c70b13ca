// Stand-in for the SYSAVIK ecommerce platform's REST API (which can't be had here), as ConnectorLibrary's
// EcommerceSystemSYSAVIK calls it for AdaptorGeneric1's routine 11 (Emedia e-mail send-out): an HttpListener
// serving HTTPS on 127.0.0.1 with the certificate made by setup.sh, answering from a data file and keeping what it
// receives.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Mono.Security.Interface;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SYSAVIKPlatform
{
    /// <summary>
    /// The platform API on https://127.0.0.1:port/view;jsessionid=SESSION?pkey=PROJECTKEY&amp;command=util_api_rest&amp;util_api_rest_action=ACTION.
    /// Data folder: projects.json, by project key: {"PKEY": {"users": {"login": "password"}, "emedia": {"EMEDIAID": ["to@example.test"]}}},
    /// the project's users and each Emedia's recipient addresses. Every request is kept as received/N-ACTION.json
    /// (the session id and query parameters). Actions, answering JSON with "result" ("success" or an error code) and "message":
    /// - create_user_session &amp;user= &amp;pass=: a new jsessionid with product_image_folder_key and product_attachment_folder_key.
    /// - validate_user_session: session_valid "Y" when the session exists for the project, else "N".
    /// - destroy_user_session: ends the session.
    /// - send_emedia_email &amp;emarket_media_id= &amp;send_test_email=Y|N [&amp;test_email=]: sends the Emedia to its
    ///   recipients (or to the test address only), kept as received/N-email.json per e-mail; answers
    ///   emails_attempted_sending and emails_sent (the addresses that are well formed).
    /// </summary>
    public class SYSAVIKPlatformServer
    {
        private readonly HttpListener listener;
        private readonly string dataFolder;
        private readonly Dictionary<string, string> sessions = new Dictionary<string, string>();
        private int receivedCount = 0;

        public SYSAVIKPlatformServer(int port, string dataFolder, string certificateFile)
        {
            this.dataFolder = dataFolder;
            listener = MonoTlsProviderFactory.CreateHttpListener(new X509Certificate2(certificateFile, ""));
            listener.Prefixes.Add("https://127.0.0.1:" + port + "/");
        }

        public void run()
        {
            Directory.CreateDirectory(Path.Combine(dataFolder, "received"));
            listener.Start();
            while (listener.IsListening)
            {
                HttpListenerContext context = listener.GetContext();
                JObject answer;
                try
                {
                    answer = handle(context.Request.RawUrl, context.Request.QueryString);
                }
                catch (Exception e)
                {
                    answer = error("ERROR", e.Message);
                }
                byte[] answerBytes = Encoding.UTF8.GetBytes(answer.ToString(Formatting.None));
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(answerBytes, 0, answerBytes.Length);
                context.Response.Close();
            }
        }

        private JObject handle(string rawUrl, NameValueCollection query)
        {
            string path = rawUrl.Split('?')[0];
            string sessionID = path.Contains(";jsessionid=") ? path.Substring(path.IndexOf(";jsessionid=") + ";jsessionid=".Length) : "";
            string action = query["util_api_rest_action"] ?? "";
            JObject request = new JObject { ["path"] = path, ["jsessionid"] = sessionID };
            foreach (string name in query.AllKeys)
            {
                request[name] = query[name];
            }
            keep(action, request);

            string projectKey = query["pkey"] ?? "";
            JObject project = JObject.Parse(File.ReadAllText(Path.Combine(dataFolder, "projects.json")))[projectKey] as JObject;
            if (path != "/view;jsessionid=" + sessionID || query["command"] != "util_api_rest" || project == null)
            {
                return error(EcommerceResult.ERROR_INVALID_ACTION_CALL, "No project with the key, or not an API call.");
            }

            if (action == "create_user_session")
            {
                string password = (string)project["users"]?[query["user"] ?? ""];
                if (password == null || password != query["pass"])
                {
                    return error(EcommerceResult.ERROR_INVALID_CREDENTIALS, "The user login or password is not valid for the project.");
                }
                string newSessionID = Guid.NewGuid().ToString("N");
                sessions[newSessionID] = projectKey;
                JObject answer = success("The session has been created.");
                answer["jsessionid"] = newSessionID;
                answer["product_image_folder_key"] = "images-" + newSessionID;
                answer["product_attachment_folder_key"] = "attachments-" + newSessionID;
                return answer;
            }

            string sessionProjectKey;
            bool sessionValid = sessions.TryGetValue(sessionID, out sessionProjectKey) && sessionProjectKey == projectKey;
            switch (action)
            {
                case "validate_user_session":
                    JObject validation = success(sessionValid ? "The session is valid." : "The session does not exist.");
                    validation["jsessionid"] = sessionID;
                    validation["session_valid"] = sessionValid ? "Y" : "N";
                    return validation;

                case "destroy_user_session":
                    if (!sessionValid)
                    {
                        return error("ERROR_INVALID_SESSION", "The session does not exist.");
                    }
                    sessions.Remove(sessionID);
                    return success("The session has been destroyed.");

                case "send_emedia_email":
                    if (!sessionValid)
                    {
                        return error("ERROR_INVALID_SESSION", "The session does not exist.");
                    }
                    JArray recipients = project["emedia"]?[query["emarket_media_id"] ?? ""] as JArray;
                    if (recipients == null)
                    {
                        return error("ERROR_EMEDIA_NOT_FOUND", "No Emedia with the ID in the project.");
                    }
                    List<string> addresses = query["send_test_email"] == "Y" ? new List<string> { query["test_email"] ?? "" } : recipients.ToObject<List<string>>();
                    int sent = 0;
                    foreach (string address in addresses.Where(isWellFormed))
                    {
                        keep("email", new JObject { ["emarket_media_id"] = query["emarket_media_id"], ["to"] = address });
                        sent++;
                    }
                    JObject sendout = success("The Emedia has been sent.");
                    sendout["emails_attempted_sending"] = addresses.Count;
                    sendout["emails_sent"] = sent;
                    return sendout;
            }
            return error(EcommerceResult.ERROR_INVALID_ACTION_CALL, "No action " + action);
        }

        private static bool isWellFormed(string address)
        {
            try
            {
                return new MailAddress(address).Address == address;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        private void keep(string name, JObject request)
        {
            receivedCount++;
            File.WriteAllText(Path.Combine(dataFolder, "received", receivedCount.ToString("D4") + "-" + name + ".json"), request.ToString(Formatting.Indented));
        }

        private static JObject success(string message)
        {
            return new JObject { ["result"] = EcommerceResult.SUCCESS, ["result_code"] = EcommerceResult.SUCCESS, ["message_code"] = EcommerceResult.SUCCESS, ["message"] = message, ["api_version"] = "1" };
        }

        private static JObject error(string code, string message)
        {
            return new JObject { ["result"] = code, ["result_code"] = code, ["message_code"] = code, ["message"] = message, ["api_version"] = "1" };
        }

        /// <summary>
        /// The "result" values the connector compares with.
        /// </summary>
        private static class EcommerceResult
        {
            public const string SUCCESS = "success";
            public const string ERROR_INVALID_CREDENTIALS = "ERROR_INVALID_CREDENTIALS";
            public const string ERROR_INVALID_ACTION_CALL = "ERROR_INVALID_ACTION_CALL";
        }
    }
}
