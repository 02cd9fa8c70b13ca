// Stand-in for the MYOB AccountRight API (the company file API of AccountRight and the MYOB cloud OAuth service), as
// AdaptorMYOBAccountRight2016 calls it: an HttpListener on 127.0.0.1 that answers from data files and keeps what is
// posted (in memory).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace AccountRightAPI
{
    /// <summary>
    /// The AccountRight API on http://127.0.0.1:port/.
    ///
    /// Data folder: one folder per company file, named by its GUID, holding companyfile.json
    /// ({"Cloud": false, "Users": {"Administrator": ""}}) and one JSON array of records per resource, the resource path
    /// being the file's path: Inventory/Item.json is the resource Inventory/Item. oauth.json at the top
    /// ({"client_id": "...", "client_secret": "...", "refresh_tokens": ["..."]}) holds the developer key that the cloud
    /// accepts.
    ///
    /// Company file API, under /AccountRight/{companyFileGUID}/: every request needs x-myobapi-version v2 and
    /// x-myobapi-cftoken (Base64 of "user:password" of a user of the company file); a cloud company file also needs
    /// x-myobapi-key (the developer key) and "Authorization: Bearer" with an access token the OAuth service issued.
    /// - GET {resource}: {"Items": [...], "NextPageLink": ..., "Count": n} with the records of the resource and of the
    ///   resources below it (Sale/Order lists Sale/Order/Item too), after $filter, $orderby, $skip and $top (default 400,
    ///   at most 1000). GET {resource}/{UID}: the record itself.
    /// - POST {resource}: stores the record with a new UID (and Number, RowVersion, BalanceDueAmount), answers 201 Created
    ///   with its Location. A Customer or Supplier UID must name a record of Contact/Customer or Contact/Supplier.
    /// - POST Sale/CustomerPayment/RecordWithDiscountsAndFees: stores the payment in Sale/CustomerPayment, takes each
    ///   line's AmountApplied off the BalanceDueAmount of the sale it names, answers 200 OK.
    /// Errors answer 400/401/404 with {"Errors": [{"Name", "Message"}]}.
    ///
    /// OAuth service: GET /oauth2/account/authorize?client_id&amp;redirect_uri&amp;response_type=code&amp;scope (the sign-in,
    /// taken as given consent) redirects to redirect_uri?code=...; POST /oauth2/v1/authorize (form: client_id,
    /// client_secret and grant_type authorization_code with code and redirect_uri, or refresh_token with refresh_token)
    /// answers {"access_token", "token_type", "expires_in", "refresh_token", "scope"} (a refresh
    /// token stays good; a refresh answers with the same one).
    /// </summary>
    public class AccountRightAPIServer
    {
        public const string API_ROOT = "AccountRight";
        public const int DEFAULT_PAGE_SIZE = 400;
        public const int MAX_PAGE_SIZE = 1000;

        private readonly HttpListener listener = new HttpListener();
        private Thread listenerThread = null;
        private readonly object dataLock = new object();

        /// <summary>
        /// Company files by GUID (upper case): their settings and their resources (path, lower case, to records).
        /// </summary>
        private readonly Dictionary<string, JObject> companyFiles = new Dictionary<string, JObject>();
        private readonly Dictionary<string, Dictionary<string, List<JObject>>> resources = new Dictionary<string, Dictionary<string, List<JObject>>>();

        private JObject oauthSettings = new JObject();
        private readonly HashSet<string> accessTokens = new HashSet<string>();
        private readonly HashSet<string> refreshTokens = new HashSet<string>();
        private readonly Dictionary<string, string> authorizationCodes = new Dictionary<string, string>();

        /// <summary>
        /// Every request received, as "METHOD /path?query" (unescaped), in order.
        /// </summary>
        private readonly List<string> requestLog = new List<string>();

        public readonly int port;

        /// <summary>
        /// Loads the data folder; start() then serves it on http://127.0.0.1:port/.
        /// </summary>
        public AccountRightAPIServer(string dataFolder, int port)
        {
            this.port = port;
            string oauthFile = Path.Combine(dataFolder, "oauth.json");
            if (File.Exists(oauthFile))
            {
                oauthSettings = JObject.Parse(File.ReadAllText(oauthFile));
                foreach (JToken token in (oauthSettings["refresh_tokens"] as JArray) ?? new JArray())
                {
                    refreshTokens.Add(token.ToString());
                }
            }
            foreach (string companyFileFolder in Directory.GetDirectories(dataFolder))
            {
                string settingsFile = Path.Combine(companyFileFolder, "companyfile.json");
                if (!File.Exists(settingsFile))
                {
                    continue;
                }
                string guid = Path.GetFileName(companyFileFolder).ToUpperInvariant();
                companyFiles[guid] = JObject.Parse(File.ReadAllText(settingsFile));
                Dictionary<string, List<JObject>> companyResources = new Dictionary<string, List<JObject>>();
                resources[guid] = companyResources;
                foreach (string dataFile in Directory.GetFiles(companyFileFolder, "*.json", SearchOption.AllDirectories))
                {
                    string resource = dataFile.Substring(companyFileFolder.Length + 1).Replace('\\', '/');
                    resource = resource.Substring(0, resource.Length - ".json".Length);
                    if (resource == "companyfile")
                    {
                        continue;
                    }
                    JArray records = (JArray)readJSON(File.ReadAllText(dataFile));
                    companyResources[resource.ToLowerInvariant()] = records.Cast<JObject>().ToList();
                }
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
        /// The records of a company file's resource (those posted included), as the API holds them now.
        /// </summary>
        public List<JObject> getRecords(string companyFileGUID, string resource)
        {
            lock (dataLock)
            {
                List<JObject> records;
                if (resources[companyFileGUID.ToUpperInvariant()].TryGetValue(resource.Trim('/').ToLowerInvariant(), out records))
                {
                    return records.Select(record => (JObject)record.DeepClone()).ToList();
                }
                return new List<JObject>();
            }
        }

        /// <summary>
        /// The requests received so far, as "METHOD /path?query" (unescaped), in order.
        /// </summary>
        public List<string> getRequests()
        {
            lock (dataLock)
            {
                return new List<string>(requestLog);
            }
        }

        private void handle(HttpListenerContext context)
        {
            int status = 500;
            JToken body = null;
            string location = null;
            try
            {
                string rawUrl = context.Request.RawUrl;
                int queryStart = rawUrl.IndexOf('?');
                string path = Uri.UnescapeDataString(queryStart < 0 ? rawUrl : rawUrl.Substring(0, queryStart)).Trim('/');
                Dictionary<string, string> query = parseForm(queryStart < 0 ? "" : rawUrl.Substring(queryStart + 1));
                string requestBody = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                string method = context.Request.HttpMethod;
                lock (dataLock)
                {
                    requestLog.Add(method + " /" + path + (query.Count > 0 ? "?" + String.Join("&", query.Select(entry => entry.Key + "=" + entry.Value)) : ""));
                    string[] segments = path.Split('/');
                    if (path.Equals("oauth2/account/authorize", StringComparison.OrdinalIgnoreCase) && method == "GET")
                    {
                        status = signIn(query, out body, out location);
                    }
                    else if (path.Equals("oauth2/v1/authorize", StringComparison.OrdinalIgnoreCase) && method == "POST")
                    {
                        status = issueToken(parseForm(requestBody), out body);
                    }
                    else if (segments.Length >= 3 && segments[0].Equals(API_ROOT, StringComparison.OrdinalIgnoreCase))
                    {
                        status = companyFileRequest(context, method, segments[1].ToUpperInvariant(), String.Join("/", segments, 2, segments.Length - 2), query, requestBody, out body, out location);
                    }
                    else
                    {
                        status = error(404, "NotFound", "No such resource: /" + path, out body);
                    }
                }
            }
            catch (Exception e)
            {
                status = error(400, "BadRequest", e.Message, out body);
            }

            try
            {
                context.Response.StatusCode = status;
                if (location != null)
                {
                    context.Response.RedirectLocation = location;
                }
                byte[] responseBytes = Encoding.UTF8.GetBytes(body == null ? "" : body.ToString(Formatting.None));
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.ContentLength64 = responseBytes.Length;
                context.Response.OutputStream.Write(responseBytes, 0, responseBytes.Length);
                context.Response.Close();
            }
            catch (Exception)
            {
                // The client went away.
            }
        }

        #region company file API

        private int companyFileRequest(HttpListenerContext context, string method, string guid, string resource, Dictionary<string, string> query, string requestBody, out JToken body, out string location)
        {
            body = null;
            location = null;
            JObject companyFile;
            if (!companyFiles.TryGetValue(guid, out companyFile))
            {
                return error(404, "CompanyFileNotFound", "No company file with the ID " + guid, out body);
            }
            if (context.Request.Headers["x-myobapi-version"] != "v2")
            {
                return error(400, "InvalidApiVersion", "The x-myobapi-version header must be v2.", out body);
            }
            if ((bool?)companyFile["Cloud"] == true)
            {
                string authorization = context.Request.Headers["Authorization"] ?? "";
                // Access tokens are never removed from accessTokens, so one stays valid for the
                // life of the server, unlike the MYOB cloud service, where it lapses after
                // expires_in seconds.
                if (!authorization.StartsWith("Bearer ") || !accessTokens.Contains(WebUtility.UrlDecode(authorization.Substring("Bearer ".Length))))
                {
                    return error(401, "OAuthTokenIsInvalid", "The access token is missing, invalid or expired.", out body);
                }
                if (context.Request.Headers["x-myobapi-key"] != (string)oauthSettings["client_id"])
                {
                    return error(403, "InvalidDeveloperKey", "The x-myobapi-key header does not hold a known developer key.", out body);
                }
            }
            if (!isCompanyFileUser(companyFile, context.Request.Headers["x-myobapi-cftoken"]))
            {
                return error(401, "InvalidCredentials", "The company file user name or password is incorrect.", out body);
            }

            string resourceKey = resource.ToLowerInvariant();
            Dictionary<string, List<JObject>> companyResources = resources[guid];
            if (method == "GET")
            {
                return get(companyResources, resourceKey, query, context.Request.Url, out body);
            }
            if (method == "POST")
            {
                JObject record = readJSON(requestBody) as JObject;
                if (record == null)
                {
                    return error(400, "ValidationError", "The request body must be a JSON object.", out body);
                }
                if (resourceKey == "sale/customerpayment/recordwithdiscountsandfees")
                {
                    return recordCustomerPayment(companyResources, record, out body);
                }
                return post(companyResources, resource, record, context.Request.Url, out body, out location);
            }
            // PUT and DELETE, which the AccountRight API uses to update and delete records, get
            // 405 from this server.
            return error(405, "MethodNotAllowed", "The stand-in answers GET and POST only.", out body);
        }

        private static bool isCompanyFileUser(JObject companyFile, string cfToken)
        {
            if (String.IsNullOrEmpty(cfToken))
            {
                return false;
            }
            string credentials;
            try
            {
                credentials = Encoding.UTF8.GetString(Convert.FromBase64String(cfToken));
            }
            catch (FormatException)
            {
                return false;
            }
            int separator = credentials.IndexOf(':');
            if (separator < 0)
            {
                return false;
            }
            JToken password = ((JObject)companyFile["Users"] ?? new JObject())[credentials.Substring(0, separator)];
            return password != null && password.ToString() == credentials.Substring(separator + 1);
        }

        private int get(Dictionary<string, List<JObject>> companyResources, string resourceKey, Dictionary<string, string> query, Uri requestUrl, out JToken body)
        {
            List<JToken> records = new List<JToken>();
            bool found = false;
            foreach (KeyValuePair<string, List<JObject>> entry in companyResources.OrderBy(entry => entry.Key, StringComparer.Ordinal))
            {
                if (entry.Key == resourceKey || entry.Key.StartsWith(resourceKey + "/"))
                {
                    found = true;
                    records.AddRange(entry.Value);
                }
            }
            if (!found)
            {
                // {resource}/{UID}: one record.
                int lastSlash = resourceKey.LastIndexOf('/');
                if (lastSlash > 0)
                {
                    string uid = resourceKey.Substring(lastSlash + 1);
                    string parentKey = resourceKey.Substring(0, lastSlash);
                    foreach (KeyValuePair<string, List<JObject>> entry in companyResources)
                    {
                        if (entry.Key == parentKey || entry.Key.StartsWith(parentKey + "/"))
                        {
                            JObject record = entry.Value.FirstOrDefault(candidate => String.Equals((string)candidate["UID"], uid, StringComparison.OrdinalIgnoreCase));
                            if (record != null)
                            {
                                body = record;
                                return 200;
                            }
                        }
                    }
                }
                return error(404, "ResourceNotFound", "No such resource: " + resourceKey, out body);
            }

            string filter, orderBy, topText, skipText;
            query.TryGetValue("$filter", out filter);
            query.TryGetValue("$orderby", out orderBy);
            int top = query.TryGetValue("$top", out topText) ? Int32.Parse(topText.Trim(), CultureInfo.InvariantCulture) : DEFAULT_PAGE_SIZE;
            int skip = query.TryGetValue("$skip", out skipText) ? Int32.Parse(skipText.Trim(), CultureInfo.InvariantCulture) : 0;
            if (top < 0 || top > MAX_PAGE_SIZE || skip < 0)
            {
                return error(400, "InvalidPaging", "$top must be from 0 to " + MAX_PAGE_SIZE + " and $skip 0 or more.", out body);
            }

            List<JToken> matching = ODataQuery.orderBy(records.Where(record => ODataQuery.matches(filter, record)).ToList(), orderBy);
            JArray page = new JArray(matching.Skip(skip).Take(top).Select(record => record.DeepClone()));
            JObject result = new JObject();
            result["Items"] = page;
            string nextPageLink = null;
            if (skip + top < matching.Count)
            {
                Dictionary<string, string> nextQuery = new Dictionary<string, string>(query);
                nextQuery["$top"] = top.ToString(CultureInfo.InvariantCulture);
                nextQuery["$skip"] = (skip + top).ToString(CultureInfo.InvariantCulture);
                nextPageLink = requestUrl.GetLeftPart(UriPartial.Path) + "?" + String.Join("&", nextQuery.Select(entry => entry.Key + "=" + Uri.EscapeDataString(entry.Value)));
            }
            result["NextPageLink"] = nextPageLink;
            result["Count"] = matching.Count;
            body = result;
            return 200;
        }

        private int post(Dictionary<string, List<JObject>> companyResources, string resource, JObject record, Uri requestUrl, out JToken body, out string location)
        {
            body = null;
            location = null;
            foreach (string[] reference in new string[][] { new string[] { "Customer", "contact/customer" }, new string[] { "Supplier", "contact/supplier" } })
            {
                JObject referenced = record[reference[0]] as JObject;
                if (referenced != null && findRecord(companyResources, reference[1], (string)referenced["UID"]) == null)
                {
                    return error(400, "ValidationError", "The " + reference[0] + " UID " + (string)referenced["UID"] + " does not name a record of " + reference[1] + ".", out body);
                }
            }

            string resourceKey = resource.ToLowerInvariant();
            List<JObject> records;
            if (!companyResources.TryGetValue(resourceKey, out records))
            {
                records = new List<JObject>();
                companyResources[resourceKey] = records;
            }
            string uid = Guid.NewGuid().ToString();
            record["UID"] = uid;
            if (String.IsNullOrEmpty((string)record["Number"]))
            {
                record["Number"] = (records.Count + 1).ToString("D8", CultureInfo.InvariantCulture);
            }
            if (record["TotalAmount"] != null && record["BalanceDueAmount"] == null)
            {
                record["BalanceDueAmount"] = record["TotalAmount"];
            }
            record["RowVersion"] = DateTime.UtcNow.Ticks.ToString(CultureInfo.InvariantCulture);
            records.Add(record);
            location = requestUrl.GetLeftPart(UriPartial.Path).TrimEnd('/') + "/" + uid;
            return 201;
        }

        private int recordCustomerPayment(Dictionary<string, List<JObject>> companyResources, JObject payment, out JToken body)
        {
            JObject customer = payment["Customer"] as JObject;
            if (customer == null || findRecord(companyResources, "contact/customer", (string)customer["UID"]) == null)
            {
                return error(400, "ValidationError", "The payment's Customer UID does not name a customer.", out body);
            }
            JArray lines = payment["Lines"] as JArray;
            if (lines == null || lines.Count == 0)
            {
                return error(400, "ValidationError", "The payment has no lines.", out body);
            }
            List<KeyValuePair<JObject, decimal>> applied = new List<KeyValuePair<JObject, decimal>>();
            foreach (JToken line in lines)
            {
                string type = (string)line["Type"];
                string saleUID = (string)line.SelectToken("Sale.UID");
                JObject sale = findRecord(companyResources, type == "Order" ? "sale/order" : "sale/invoice", saleUID);
                if (sale == null)
                {
                    return error(400, "ValidationError", "The line's Sale UID " + saleUID + " does not name a sale of the type " + type + ".", out body);
                }
                applied.Add(new KeyValuePair<JObject, decimal>(sale, line.Value<decimal?>("AmountApplied") ?? 0));
            }
            foreach (KeyValuePair<JObject, decimal> entry in applied)
            {
                entry.Key["BalanceDueAmount"] = (entry.Key.Value<decimal?>("BalanceDueAmount") ?? 0) - entry.Value;
            }

            List<JObject> payments;
            if (!companyResources.TryGetValue("sale/customerpayment", out payments))
            {
                payments = new List<JObject>();
                companyResources["sale/customerpayment"] = payments;
            }
            payment["UID"] = Guid.NewGuid().ToString();
            payment["RowVersion"] = DateTime.UtcNow.Ticks.ToString(CultureInfo.InvariantCulture);
            payments.Add(payment);
            body = payment;
            return 200;
        }

        private static JObject findRecord(Dictionary<string, List<JObject>> companyResources, string resourceKey, string uid)
        {
            if (String.IsNullOrEmpty(uid))
            {
                return null;
            }
            foreach (KeyValuePair<string, List<JObject>> entry in companyResources)
            {
                if (entry.Key == resourceKey || entry.Key.StartsWith(resourceKey + "/"))
                {
                    JObject record = entry.Value.FirstOrDefault(candidate => String.Equals((string)candidate["UID"], uid, StringComparison.OrdinalIgnoreCase));
                    if (record != null)
                    {
                        return record;
                    }
                }
            }
            return null;
        }

        #endregion

        #region OAuth service

        private int signIn(Dictionary<string, string> query, out JToken body, out string location)
        {
            body = null;
            location = null;
            string clientID, redirectURI, responseType;
            query.TryGetValue("client_id", out clientID);
            query.TryGetValue("redirect_uri", out redirectURI);
            query.TryGetValue("response_type", out responseType);
            if (clientID != (string)oauthSettings["client_id"] || responseType != "code" || String.IsNullOrEmpty(redirectURI))
            {
                return error(400, "invalid_request", "Unknown client_id, or response_type is not code, or redirect_uri is missing.", out body);
            }
            string code = Guid.NewGuid().ToString("N");
            authorizationCodes[code] = redirectURI;
            location = redirectURI + (redirectURI.Contains("?") ? "&" : "?") + "code=" + Uri.EscapeDataString(code);
            return 302;
        }

        private int issueToken(Dictionary<string, string> form, out JToken body)
        {
            string clientID, clientSecret, grantType;
            form.TryGetValue("client_id", out clientID);
            form.TryGetValue("client_secret", out clientSecret);
            form.TryGetValue("grant_type", out grantType);
            if (clientID != (string)oauthSettings["client_id"] || clientSecret != (string)oauthSettings["client_secret"])
            {
                return oauthError("invalid_client", out body);
            }
            if (grantType == "authorization_code")
            {
                string code, redirectURI, codeRedirectURI;
                form.TryGetValue("code", out code);
                form.TryGetValue("redirect_uri", out redirectURI);
                if (code == null || !authorizationCodes.TryGetValue(code, out codeRedirectURI) || codeRedirectURI != redirectURI)
                {
                    return oauthError("invalid_grant", out body);
                }
                // A code is good for one exchange.
                authorizationCodes.Remove(code);
            }
            else if (grantType == "refresh_token")
            {
                string refreshToken;
                form.TryGetValue("refresh_token", out refreshToken);
                if (refreshToken == null || !refreshTokens.Contains(refreshToken))
                {
                    return oauthError("invalid_grant", out body);
                }
            }
            else
            {
                return oauthError("unsupported_grant_type", out body);
            }

            // A refresh token stays good for later refreshes; the code grant issues a new one.
            string accessToken = Convert.ToBase64String(Guid.NewGuid().ToByteArray());
            string newRefreshToken = grantType == "refresh_token" ? form["refresh_token"] : Guid.NewGuid().ToString("N");
            accessTokens.Add(accessToken);
            refreshTokens.Add(newRefreshToken);
            JObject token = new JObject();
            token["access_token"] = accessToken;
            token["token_type"] = "bearer";
            token["expires_in"] = "1200";
            token["refresh_token"] = newRefreshToken;
            token["scope"] = "CompanyFile";
            body = token;
            return 200;
        }

        private static int oauthError(string errorName, out JToken body)
        {
            JObject result = new JObject();
            result["error"] = errorName;
            body = result;
            return 400;
        }

        #endregion

        private static int error(int status, string name, string message, out JToken body)
        {
            JObject errorRecord = new JObject();
            errorRecord["Name"] = name;
            errorRecord["Message"] = message;
            JObject result = new JObject();
            result["Errors"] = new JArray(errorRecord);
            body = result;
            return status;
        }

        private static JToken readJSON(string json)
        {
            using (JsonTextReader reader = new JsonTextReader(new StringReader(json)))
            {
                // Dates stay text, as the API sends them.
                reader.DateParseHandling = DateParseHandling.None;
                return JToken.ReadFrom(reader);
            }
        }

        /// <summary>
        /// Name/value pairs of a query string or a form body (+ and %XX decoded).
        /// </summary>
        private static Dictionary<string, string> parseForm(string text)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            foreach (string pair in text.Split('&'))
            {
                if (pair.Length == 0)
                {
                    continue;
                }
                int equals = pair.IndexOf('=');
                string name = equals < 0 ? pair : pair.Substring(0, equals);
                string value = equals < 0 ? "" : pair.Substring(equals + 1);
                values[Uri.UnescapeDataString(name.Replace('+', ' '))] = Uri.UnescapeDataString(value.Replace('+', ' '));
            }
            return values;
        }
    }
}
