// Stand-in for the platform API client's organisation session (the platform of the connector's maker, which can't be
// had here): plain HTTP calls to the endpoint address given by the caller, written from the callers in this repository.
using System;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Squizz.Platform.API.v1.endpoint;

namespace Squizz.Platform.API.v1
{
    /// <summary>
    /// A session of an organisation with the platform's API at endpointURL. Each call posts a JSON object to
    /// endpointURL + the endpoint's path (with ?session_id= once a session exists) and reads back a JSON object holding
    /// result ("SUCCESS" or "ERROR"), result_code and result_message.
    /// </summary>
    public class APIv1OrgSession
    {
        public const string RESULT_SUCCESS = "SUCCESS";
        private const string RESULT_ERROR = "ERROR";
        private const string RESULT_CODE_ERROR_CONNECTION = "ERROR_CONNECTION";
        private const string RESULT_CODE_ERROR_RESPONSE_FORMAT = "ERROR_RESPONSE_FORMAT";

        public string endpointURL = "";
        public string orgID = "";
        public string apiOrgKey = "";
        public string apiOrgPassword = "";
        public int sessionTimeoutMilliseconds;
        public string sessionID = "";

        public APIv1OrgSession(string endpointURL, string orgID, string apiOrgKey, string apiOrgPassword, int sessionTimeoutMilliseconds)
        {
            this.endpointURL = endpointURL.EndsWith("/") ? endpointURL : endpointURL + "/";
            this.orgID = orgID;
            this.apiOrgKey = apiOrgKey;
            this.apiOrgPassword = apiOrgPassword;
            this.sessionTimeoutMilliseconds = sessionTimeoutMilliseconds;
        }

        /// <summary>
        /// Logs the organisation in with its API key and password, and keeps the session ID the platform returns.
        /// </summary>
        public APIv1EndpointResponse createOrgSession()
        {
            APIv1EndpointResponse endpointResponse = new APIv1EndpointResponse();
            sessionID = "";

            JObject requestContent = new JObject();
            requestContent["org_id"] = orgID;
            requestContent["api_org_key"] = apiOrgKey;
            requestContent["api_org_password"] = apiOrgPassword;

            JObject responseContent = callEndpoint("create_session", requestContent, sessionTimeoutMilliseconds, endpointResponse);
            if (endpointResponse.result == RESULT_SUCCESS)
            {
                sessionID = responseContent.Value<string>("session_id") ?? "";
                if (sessionID.Length == 0)
                {
                    endpointResponse.result = RESULT_ERROR;
                    endpointResponse.result_code = RESULT_CODE_ERROR_RESPONSE_FORMAT;
                    endpointResponse.result_message = "The platform did not return a session ID.";
                }
            }

            return endpointResponse;
        }

        public bool doesSessionExist()
        {
            return sessionID.Length > 0;
        }

        /// <summary>
        /// Ends the session on the platform. The session is forgotten whatever the platform answers.
        /// </summary>
        public APIv1EndpointResponse destroyOrgSession()
        {
            APIv1EndpointResponse endpointResponse = new APIv1EndpointResponse();
            callEndpoint("destroy_session", new JObject(), sessionTimeoutMilliseconds, endpointResponse);
            sessionID = "";
            return endpointResponse;
        }

        /// <summary>
        /// Posts requestContent to the endpoint and sets the result fields of endpointResponse from the platform's answer.
        /// Returns the answer, or null when none could be read.
        /// </summary>
        internal JObject callEndpoint(string endpointPath, JObject requestContent, int timeoutMilliseconds, APIv1EndpointResponse endpointResponse)
        {
            JObject responseContent = null;
            string responseBody = "";

            try
            {
                Uri requestAddress = new Uri(endpointURL + endpointPath + (doesSessionExist() ? "?session_id=" + Uri.EscapeDataString(sessionID) : ""));
                if (requestAddress.Scheme != Uri.UriSchemeHttp && requestAddress.Scheme != Uri.UriSchemeHttps)
                {
                    throw new Exception("The API address is not an http or https address: " + endpointURL);
                }

                HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(requestAddress);
                webRequest.Method = "POST";
                webRequest.ContentType = "application/json; charset=utf-8";
                webRequest.Timeout = timeoutMilliseconds;

                byte[] requestBody = Encoding.UTF8.GetBytes(requestContent.ToString(Formatting.None));
                using (Stream requestStream = webRequest.GetRequestStream())
                {
                    requestStream.Write(requestBody, 0, requestBody.Length);
                }

                // An HTTP error status still carries the platform's JSON answer.
                WebResponse webResponse;
                try
                {
                    webResponse = webRequest.GetResponse();
                }
                catch (WebException ex) when (ex.Response != null)
                {
                    webResponse = ex.Response;
                }

                using (webResponse)
                using (StreamReader responseReader = new StreamReader(webResponse.GetResponseStream(), Encoding.UTF8))
                {
                    responseBody = responseReader.ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                endpointResponse.result = RESULT_ERROR;
                endpointResponse.result_code = RESULT_CODE_ERROR_CONNECTION;
                endpointResponse.result_message = ex.Message;
                return null;
            }

            try
            {
                responseContent = JObject.Parse(responseBody);
                endpointResponse.result = (responseContent.Value<string>("result") ?? RESULT_ERROR).ToUpper();
                endpointResponse.result_code = responseContent.Value<string>("result_code") ?? "";
                endpointResponse.result_message = responseContent.Value<string>("result_message") ?? "";
            }
            catch (Exception)
            {
                responseContent = null;
                endpointResponse.result = RESULT_ERROR;
                endpointResponse.result_code = RESULT_CODE_ERROR_RESPONSE_FORMAT;
                endpointResponse.result_message = "The platform's response was not a JSON object: " + responseBody;
            }

            return responseContent;
        }
    }
}
