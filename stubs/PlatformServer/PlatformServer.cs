// Stand-in for the platform API (the platform of the connector's maker, which can't be had here), as the
// Generic1 adaptor's routines call it through the platform API client stand-in (stubs/SquizzPlatformAPI): an
// HttpListener on 127.0.0.1 that answers from a data file and keeps what is posted.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PlatformStandIn
{
    /// <summary>
    /// The platform API on http://127.0.0.1:port/. Data folder: organisations.json, by organisation ID:
    /// {"SUPPLIERORG": {"api_org_key": "...", "api_org_password": "...", "customers": {"CUSTOMERORG": ["ACC1"]}}}, where
    /// customers lists the customer organisations an organisation trades with and its supplier account codes in each.
    /// Every endpoint takes a POSTed JSON object and answers {"result": "SUCCESS"|"ERROR", "result_code", "result_message"}:
    /// - create_session {org_id, api_org_key, api_org_password}: a session_id for the organisation.
    /// - destroy_session?session_id=: ends the session.
    /// - send_customer_invoice?session_id= and send_customer_delivery_notice?session_id= {customer_org_id,
    ///   supplier_account_code, esDocument}: kept as received/ENDPOINT-N.json when the session is valid and the
    ///   customer organisation knows the supplier account code; send_customer_invoice answers an esDocument too.
    /// - import_esd?session_id= {document_type, esDocument}: kept as received/import_esd-N.json.
    /// </summary>
    public class PlatformServer
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string dataFolder;
        private readonly Dictionary<string, string> sessions = new Dictionary<string, string>();
        private int receivedCount = 0;

        public PlatformServer(int port, string dataFolder)
        {
            this.dataFolder = dataFolder;
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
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
                    string body;
                    using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    {
                        body = reader.ReadToEnd();
                    }
                    answer = handle(context.Request.Url.AbsolutePath.Trim('/'), context.Request.QueryString["session_id"] ?? "", body);
                }
                catch (Exception e)
                {
                    answer = error("SERVER_ERROR", e.Message);
                }
                byte[] answerBytes = Encoding.UTF8.GetBytes(answer.ToString(Formatting.None));
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(answerBytes, 0, answerBytes.Length);
                context.Response.Close();
            }
        }

        private JObject handle(string endpoint, string sessionID, string body)
        {
            JObject request = JObject.Parse(body);
            JObject organisations = JObject.Parse(File.ReadAllText(Path.Combine(dataFolder, "organisations.json")));

            if (endpoint == "create_session")
            {
                string orgID = (string)request["org_id"] ?? "";
                JObject organisation = organisations[orgID] as JObject;
                if (organisation == null || (string)organisation["api_org_key"] != (string)request["api_org_key"] || (string)organisation["api_org_password"] != (string)request["api_org_password"])
                {
                    return error("SERVER_ERROR_ORG_NOT_FOUND", "The organisation or its API credentials are not valid.");
                }
                string newSessionID = Guid.NewGuid().ToString("N");
                sessions[newSessionID] = orgID;
                JObject answer = success();
                answer["session_id"] = newSessionID;
                return answer;
            }

            string sessionOrgID;
            if (!sessions.TryGetValue(sessionID, out sessionOrgID))
            {
                return error("SERVER_ERROR_SESSION_INVALID", "The session does not exist.");
            }

            switch (endpoint)
            {
                case "destroy_session":
                    sessions.Remove(sessionID);
                    return success();

                case "send_customer_invoice":
                case "send_customer_delivery_notice":
                    JArray supplierAccountCodes = organisations[sessionOrgID]["customers"]?[(string)request["customer_org_id"] ?? ""] as JArray;
                    if (supplierAccountCodes == null)
                    {
                        return error("SERVER_ERROR_CUSTOMER_ORG_NOT_FOUND", "The customer organisation does not trade with the organisation.");
                    }
                    if (!supplierAccountCodes.ToObject<List<string>>().Contains((string)request["supplier_account_code"] ?? ""))
                    {
                        return error("SERVER_ERROR_SUPPLIER_ACCOUNT_NOT_FOUND", "The customer organisation has no supplier account with the code.");
                    }
                    keep(endpoint, request);
                    JObject answer = success();
                    if (endpoint == "send_customer_invoice")
                    {
                        answer["esDocument"] = new JObject { ["resultStatus"] = 1, ["message"] = "", ["configs"] = new JObject() };
                    }
                    return answer;

                case "import_esd":
                    keep(endpoint, request);
                    return success();
            }
            return error("SERVER_ERROR_ENDPOINT_NOT_FOUND", "No endpoint " + endpoint);
        }

        private void keep(string endpoint, JObject request)
        {
            receivedCount++;
            File.WriteAllText(Path.Combine(dataFolder, "received", endpoint + "-" + receivedCount + ".json"), request.ToString(Formatting.Indented));
        }

        private static JObject success()
        {
            return new JObject { ["result"] = "SUCCESS", ["result_code"] = "SERVER_SUCCESS", ["result_message"] = "" };
        }

        private static JObject error(string code, string message)
        {
            return new JObject { ["result"] = "ERROR", ["result_code"] = code, ["result_message"] = message };
        }
    }
}
