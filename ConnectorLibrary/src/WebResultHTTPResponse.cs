using System;
using Newtonsoft.Json.Linq;

namespace ConnectorLibrary
{
    /// <summary>
    /// The result of an HTTP request: the raw response body, and the body parsed once parseResponse succeeds.
    /// </summary>
    public class WebResultHTTPResponse : WebResult
    {
        public string responseBodyRaw = "";
        public int totalDataRecords;

        private JToken jsonResponse = null;

        public WebResultHTTPResponse(int resultStatus, string message) : base(resultStatus, message)
        {
        }

        /// <summary>
        /// Parses responseBodyRaw in the given format (WebResultConstants.RESULT_RESPONSE_TYPE_JSON). Returns false when
        /// the body is not in that format.
        /// </summary>
        public bool parseResponse(string responseType)
        {
            jsonResponse = null;
            if (responseType != WebResultConstants.RESULT_RESPONSE_TYPE_JSON || String.IsNullOrWhiteSpace(responseBodyRaw))
            {
                return false;
            }

            try
            {
                jsonResponse = JToken.Parse(responseBodyRaw);
            }
            catch (Exception)
            {
                jsonResponse = null;
            }

            return jsonResponse != null;
        }

        /// <summary>
        /// The JSON parsed by the last successful parseResponse, otherwise null.
        /// </summary>
        public JToken getJSONresponse()
        {
            return jsonResponse;
        }
    }
}
