/*
 * Provides this adaptor's export stubs, property loading and HTTP plumbing for the AccountRight
 * web API. Each of the four export getters returns an empty document with an error status and a
 * message saying export is not supported. loadAdaptorProperties must run first, because it fills
 * the shared properties object and the data-mapping dictionary that getAdaptorProperty,
 * reloadAdaptorDataMapping and the request helpers read. The GET and POST helpers get a cloud
 * OAuth access token through getOAuthToken when the hosted-cloud environment is used and no token
 * is held, attach the bearer and API headers, and report the outcome in a WebResultHTTPResponse
 * instead of letting exceptions escape. getOauthRefreshToken exchanges an authorization code for a
 * refresh token and an access token, and getOAuthToken later trades a refresh token for a new
 * access token.
 */
using System;
using System.Collections.Generic;

using ConnectorLibrary;


using System.Windows.Forms;
using System.Net;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

using EcommerceStandardsDocuments;
using System.IO;
using System.Text;

namespace AdaptorMYOBAccountRight2016
{
    public partial class AdaptorMYOBAccountRight2016 : Adaptor
    {
        #region EXPORT METHODS

        /// <summary>
        /// Return all the available maker models to be used with this adaptor.
        /// </summary>
        /// <returns>This method returns an ESDocumentMakerModel containing all the maker models for this adaptor.</returns>
        public override ESDocumentMakerModel getMakerModels()
        {
            ESDocumentMakerModel makerModelResult = new ESDocumentMakerModel(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Maker Models", 5, ""), new ESDRecordMakerModel[0]);
            bool getResult = false;
            
            AdaptorDataMapping dataExport = null;
            
            // Every call ends here with RESULT_ERROR_UNKNOWN, an empty record array and a message
            // stating export is unsupported, so callers always get a non-null, empty record list.
            makerModelResult = new ESDocumentMakerModel(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Maker Models", 1, "Adaptor does not support exporting data."), new ESDRecordMakerModel[0]);
            return makerModelResult;
        }

        /// <summary>
        /// Return all the available maker model mappings to be used with this adaptor.
        /// </summary>
        /// <returns>This method returns an ESDocumentMakerModelMapping containing all the maker model mappings for this adaptor.</returns>
        public override ESDocumentMakerModelMapping getMakerModelMappings()
        {
            ESDocumentMakerModelMapping makerModelMappingResult = new ESDocumentMakerModelMapping(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Maker Model Mappings", 5, ""), new ESDRecordMakerModelMapping[0]);
            bool getResult = false;

            AdaptorDataMapping dataExport = null;

            // As with maker models, the result is always an error status with a zero-length
            // mapping array.
            makerModelMappingResult = new ESDocumentMakerModelMapping(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Maker Model Mappings", 1, "Adaptor does not support exporting data."), new ESDRecordMakerModelMapping[0]);
            return makerModelMappingResult;
        }

        /// <summary>
        /// Return all the available General Ledger Accounts.
        /// </summary>
        /// <returns>This method returns an ESDocumentGeneralLedgerAccounts containing all the General Ledger Accounts.</returns>
        public override ESDocumentGeneralLedgerAccount getGeneralLedgerAccounts()
        {
            ESDocumentGeneralLedgerAccount documentGeneralLedgerAccountsResult = new ESDocumentGeneralLedgerAccount(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "General Ledger Accounts", 5, ""), new ESDRecordGeneralLedgerAccount[0]);
            bool getResult = false;

            AdaptorDataMapping dataExport = null;

            // The result is always an error status with a zero-length account array, whatever the
            // data source holds.
            documentGeneralLedgerAccountsResult = new ESDocumentGeneralLedgerAccount(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "General Ledger Accounts", 1, "Adaptor does not support exporting data."), new ESDRecordGeneralLedgerAccount[0]);
            return documentGeneralLedgerAccountsResult;
        }

        /// <summary>
        /// Return all the available Currency Exchange Rates.
        /// </summary>
        /// <returns>This method returns an ESDocumentCurrencyExchangeRate containing all the Currency Exchange Rates.</returns>
        public override ESDocumentCurrencyExchangeRate getCurrencyExchangeRates()
        {
            ESDocumentCurrencyExchangeRate documentCurrencyExchangeRatesResult = new ESDocumentCurrencyExchangeRate(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Currency Exchange Rates", 5, ""), new ESDRecordCurrencyExchangeRate[0]);
            bool getResult = false;

            AdaptorDataMapping dataExport = null;

            // The result is always an error status with a zero-length exchange-rate array.
            documentCurrencyExchangeRatesResult = new ESDocumentCurrencyExchangeRate(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Currency Exchange Rates", 1, "Adaptor does not support exporting data."), new ESDRecordCurrencyExchangeRate[0]);
            return documentCurrencyExchangeRatesResult;
        }
        #endregion


        #region ADAPTOR PROPERTIES

        /// <summary>
        /// Load any adaptor specific properties from the database.
        /// </summary>
        /// <returns>Returns false if any errors occur.</returns>
        public override bool loadAdaptorProperties(Dictionary<string, AdaptorDataMapping> adaptorDataMappings)
        {
            // A fresh properties object replaces any previous one, so values loaded earlier are
            // discarded. The load is keyed by connectorAdaptorID, which must already be set on
            // this adaptor.
            properties = new AdaptorPropertiesMYOBAccountRight2016();
            // The result is kept and combined at the end, so the data-mapping step below still
            // runs even when property loading fails.
            bool loadAdaptorSpecificPropertiesSuccess = properties.loadAdaptorProperties(connectorAdaptorID);

            bool loadAdaptorDataMappingSuccess = false; //Used to check if the import and export data mappings were successfully loaded.
            try
            {
                // A null dictionary leaves adaptorDataMappingList unchanged and makes the method
                // return false.
                if (adaptorDataMappings != null)
                {
                    // Only the dictionary reference is stored, so entries later replaced through
                    // reloadAdaptorDataMapping also change the dictionary the caller passed in.
                    this.adaptorDataMappingList = adaptorDataMappings;

                    loadAdaptorDataMappingSuccess = true;
                }
            }
            catch (Exception e)
            {
                // Any failure here is logged and leaves loadAdaptorDataMappingSuccess false, so
                // the method returns false.
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "An error whilst loading adaptor exports and imports.", e.Message, MessageLogEvent.ERROR);
            }
            
            // Both steps must succeed. For example, properties loaded but a null mapping
            // dictionary gives false.
            if (loadAdaptorSpecificPropertiesSuccess && loadAdaptorDataMappingSuccess) { return true; } else { return false; }
        }

        /// <summary>
        /// Reload a specific data mapping with a new data mapping after a successful update of the adaptor properties.
        /// </summary>
        /// <param name="dataMappingName">The name of the new return data mapping.</param>
        /// <param name="dataMapping">The new return data mapping.</param>
        public override bool reloadAdaptorDataMapping(String dataMappingName, AdaptorDataMapping dataMapping)
        {
            // Returns false until loadAdaptorProperties has stored a mapping dictionary.
            if(adaptorDataMappingList != null)
            {
                // The indexer adds the key if it is absent and overwrites it if present, so an
                // unknown name is added instead of rejected. A null name makes Dictionary throw
                // ArgumentNullException.
                adaptorDataMappingList[dataMappingName] = dataMapping;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Get a specific adaptor property.
        /// </summary>
        /// <param name="propertyName">The name of the adaptor property.</param>
        /// <returns>Returns a string containing the adaptor property.</returns>
        public override String getAdaptorProperty(String propertyName)
        {
            // Before loadAdaptorProperties runs, this returns an empty string instead of null, so
            // string concatenation in callers still works.
            if (properties != null)
            {
                return properties.getAdaptorProperty(propertyName);
            }

            return "";
        }

        #endregion

        #region WEB SERVICE METHODS

        /// <summary>
        /// Return the web service URI.
        /// </summary>
        /// <returns>This method returns a string containing the web service URI.</returns>
        String getWebServiceURI()
        {
          // Joins the API base and the company file GUID with one slash. For example, base "A" and
          // GUID "G" give "A/G". No slash is trimmed, so a base ending in "/" gives a double
          // slash, and with no properties loaded the result is just "/".
          return getAdaptorProperty("AccountRightAPIURI") +  "/" + getAdaptorProperty("AccountRightCompanyFileGUID");
        }
        #endregion

        #region API INTERACTION HELP METHODS

        /// <summary>
        /// Sends an authenticated GET to requestURL and parses the body as JSON into jsonData.
        /// oauthAccessToken is passed by ref, so a token obtained here goes back to the caller and
        /// is reused on the next call instead of being requested again. A success status means the
        /// body parsed as JSON. Every other outcome leaves jsonData null and sets an error status
        /// and message.
        /// </summary>
        private WebResultHTTPResponse getExportDataFromWebService(AdaptorDataMapping dataExport, String requestURL, String dataMappingLabel
            , String accountRightEnvironment, ref String oauthAccessToken, out JToken jsonData)
        {
            // Cleared first so that every early return and failure path leaves jsonData null.
            jsonData = null;

            WebResultHTTPResponse webResultHttpResponse = new WebResultHTTPResponse(WebResultConstants.RESULT_ERROR_UNKNOWN, "");

            try
            {

                // A token is fetched only for the hosted-cloud environment and only when none is
                // held. A non-empty token is reused as-is. Other environments send no
                // Authorization header unless the caller passes a token.
                if (accountRightEnvironment == ACCOUNT_RIGHT_ENVIRONMENT_HOSTED_CLOUD
                  && string.IsNullOrWhiteSpace(oauthAccessToken))
                {
                    // properties.getAdaptorProperty is called directly here, so a null properties
                    // object throws; the outer catch then reports an incorrect-configuration
                    // error.
                    WebResultHTTPResponse oauthHttpResult = getOAuthToken(getAdaptorProperty("CloudAuthenticationURI")
                      , properties.getAdaptorProperty("MYOBDeveloperKey")
                      , properties.getAdaptorProperty("MYOBDeveloperPass")
                      , properties.getAdaptorProperty("CloudOAuthRefreshToken")
                      , out oauthAccessToken);

                    // The OAuth result is returned unchanged, for example with
                    // RESULT_ERROR_CONNECTOR_INVALID_CREDENTIALS and the server's response body,
                    // and no data request is made.
                    if (oauthHttpResult.resultStatus != WebResultConstants.RESULT_SUCCESS)
                    {
                        return oauthHttpResult;
                    }
                }

                HttpWebRequest webRequest = null;
                HttpWebResponse webResponse = null;
                StreamReader streamReader = null;
                Stream requestStream = null;
                // HttpWebRequest.Timeout is in milliseconds, so 60 seconds becomes 60 * 1000 =
                // 60000.
                int receiveTimeout = 60; //Timeout in seconds to process the request.

                try
                {
                    webRequest = (HttpWebRequest)WebRequest.Create(requestURL);

                    // Lets the server send gzip or deflate content, which is decompressed before
                    // ReadToEnd sees it.
                    webRequest.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
                    webRequest.Timeout = receiveTimeout * 1000;

                    WebHeaderCollection webRequestHeaders = webRequest.Headers;

                    // The token is URL-encoded before it goes into the header value.
                    if (!string.IsNullOrWhiteSpace(oauthAccessToken))
                    {
                        webRequestHeaders.Add("Authorization: Bearer " + WebUtility.UrlEncode(oauthAccessToken));
                    }

                    // The company file credentials are sent on every request, whatever the
                    // environment: the bytes of "username:password" in the system default
                    // encoding, base64-encoded. For example, user "u" and password "p" give "u:p",
                    // which encodes to "dTpw".
                    webRequestHeaders.Add("x-myobapi-cftoken: " + Convert.ToBase64String(Encoding.Default.GetBytes(properties.getAdaptorProperty("AccountRightUserName") + ":" + properties.getAdaptorProperty("AccountRightUserPassword"))));
                    // Every request asks for version v2 of the API.
                    webRequestHeaders.Add("x-myobapi-version: v2");
                    webRequestHeaders.Add("x-myobapi-key: " + WebUtility.UrlEncode(properties.getAdaptorProperty("MYOBDeveloperKey")));

                    // HttpWebRequest throws WebException for error statuses (4xx and 5xx), so
                    // those go to the catch below with only the exception message and no body.
                    webResponse = (HttpWebResponse)webRequest.GetResponse();
                    streamReader = new StreamReader(webResponse.GetResponseStream(), Encoding.UTF8);

                    webResultHttpResponse.responseBodyRaw = streamReader.ReadToEnd();

                    // Only a successful JSON parse sets jsonData and success and clears the
                    // message. The raw body stays in responseBodyRaw either way.
                    if (webResultHttpResponse.parseResponse("JSON"))
                    {
                        jsonData = webResultHttpResponse.getJSONresponse();
                        webResultHttpResponse.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_SUCCESS;
                        webResultHttpResponse.message = "";
                    }
                    else
                    {
                        // A non-JSON body is reported as a data-source processing error, and
                        // jsonData stays null.
                        webResultHttpResponse.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        webResultHttpResponse.message = Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, dataMappingLabel, 4, "Invalid data returned from API that was not it the JSON format.");
                    }

                }
                catch (Exception e)
                {
                    // Network failures, timeouts, HTTP error statuses and read errors all end up
                    // here with the same data-source processing status.
                    webResultHttpResponse.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    webResultHttpResponse.message = Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, dataMappingLabel, 4, e.Message);
                }
                finally
                {
                    // Runs on every path, success included. Aborting after completion is harmless,
                    // and closing the response and reader releases the connection for reuse.
                    if (webRequest != null)
                    { webRequest.Abort(); webRequest = null; }
                    if (webResponse != null)
                    { webResponse.Close(); webResponse = null; }
                    if (streamReader != null)
                    { streamReader.Close(); streamReader = null; }
                    if (requestStream != null)
                    { requestStream = null; }
                }
            }
            catch (Exception e)
            {
                // Reached by exceptions outside the request block, such as during token
                // acquisition or with a null properties object, and reported as incorrect
                // configuration.
                webResultHttpResponse.message = Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, dataMappingLabel, 2, e.Message);
                webResultHttpResponse.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            return webResultHttpResponse;
        }

        /// <summary>
        /// Sends postBodyData as a POST to requestURL with the same token logic and headers as the
        /// GET helper. Success depends only on the status code matching successResponseCode, which
        /// is 200 unless the caller passes another, such as HttpStatusCode.Created for 201. The
        /// response body is read only when the status does not match, and no parsed data is
        /// returned.
        /// </summary>
        private WebResultHTTPResponse postExportDataFromWebService(AdaptorDataMapping dataImport, String requestURL
            , String dataMappingLabel, String postBodyData, String accountRightEnvironment, ref String oauthAccessToken
            , HttpStatusCode successResponseCode = HttpStatusCode.OK)
        {
            WebResultHTTPResponse webResultHttpResponse = new WebResultHTTPResponse(WebResultConstants.RESULT_ERROR_UNKNOWN, "");

            try
            {

                // As in the GET helper, a token is obtained only for hosted cloud when none is
                // held, and the updated token flows back through the ref parameter.
                if (accountRightEnvironment == ACCOUNT_RIGHT_ENVIRONMENT_HOSTED_CLOUD
                  && string.IsNullOrWhiteSpace(oauthAccessToken))
                {
                    WebResultHTTPResponse oauthHttpResult = getOAuthToken(getAdaptorProperty("CloudAuthenticationURI")
                      , properties.getAdaptorProperty("MYOBDeveloperKey")
                      , properties.getAdaptorProperty("MYOBDeveloperPass")
                      , properties.getAdaptorProperty("CloudOAuthRefreshToken")
                      , out oauthAccessToken);

                    if (oauthHttpResult.resultStatus != WebResultConstants.RESULT_SUCCESS)
                    {
                        return oauthHttpResult;
                    }
                }


                HttpWebRequest webRequest = null;
                HttpWebResponse webResponse = null;
                StreamReader streamReader = null;
                Stream requestStream = null;
                int receiveTimeout = 60; //Timeout in seconds to process the request.

                try
                {
                    webRequest = (HttpWebRequest)WebRequest.Create(requestURL);

                    webRequest.Method = "POST";
                    webRequest.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
                    webRequest.Timeout = receiveTimeout * 1000;

                    // The body is declared as "text/json", and the caller's string is sent as-is
                    // without being checked as JSON.
                    webRequest.ContentType = "text/json";

                    WebHeaderCollection webRequestHeaders = webRequest.Headers;

                    if (!string.IsNullOrWhiteSpace(oauthAccessToken))
                    {
                        webRequestHeaders.Add("Authorization: Bearer " + WebUtility.UrlEncode(oauthAccessToken));
                    }

                    webRequestHeaders.Add("x-myobapi-cftoken: " + Convert.ToBase64String(Encoding.Default.GetBytes(properties.getAdaptorProperty("AccountRightUserName") + ":" + properties.getAdaptorProperty("AccountRightUserPassword"))));
                    webRequestHeaders.Add("x-myobapi-version: v2");
                    webRequestHeaders.Add("x-myobapi-key: " + WebUtility.UrlEncode(properties.getAdaptorProperty("MYOBDeveloperKey")));

                    // ContentLength counts UTF-8 bytes, not characters; for example, "é" is one
                    // character but two bytes. A null postBodyData throws here and is reported by
                    // the general catch below.
                    byte[] postBodyRequest = Encoding.UTF8.GetBytes(postBodyData.ToString());
                    webRequest.ContentLength = postBodyRequest.Length;
                    // The body must be fully written and the stream closed before GetResponse,
                    // which sends the request and waits for the reply.
                    Stream postRequestStream = webRequest.GetRequestStream();
                    postRequestStream.Write(postBodyRequest, 0, postBodyRequest.Length);

                    postRequestStream.Close();

                    webResponse = (HttpWebResponse)webRequest.GetResponse();

                    // Error statuses raise WebException, so the else branch only sees non-error
                    // statuses that differ from the expected one, such as 200 when 201 was
                    // expected. That body is kept and added to the message.
                    if(webResponse.StatusCode == successResponseCode)
                    {
                        webResultHttpResponse.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_SUCCESS;
                        webResultHttpResponse.message = "";
                    }
                    else
                    {
                        streamReader = new StreamReader(webResponse.GetResponseStream(), Encoding.UTF8);

                        webResultHttpResponse.responseBodyRaw = streamReader.ReadToEnd();

                        webResultHttpResponse.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        webResultHttpResponse.message = Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, dataMappingLabel, 4
                          , "Data failed to import. HTTP response body: " + webResultHttpResponse.responseBodyRaw);
                    } 

                }
                catch (WebException we)
                {
                    // Transport and HTTP errors are reported as connector processing errors,
                    // unlike the GET helper, which reports them as data-source errors.
                    webResultHttpResponse.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING;
                    if (we.Status == WebExceptionStatus.Timeout)
                    {
                        webResultHttpResponse.message = "The data import was aborted since it was taking too long for the data source to return a success response. Timed out after: " + receiveTimeout + " seconds";
                    }
                    else
                    {
                        webResultHttpResponse.message = we.Message;

                        // Protocol errors carry a response whose body is added to the message, so
                        // the API's error details reach the log. Connection failures have a null
                        // Response, and only the exception message is kept.
                        System.IO.Stream respStream = we.Response != null ? we.Response.GetResponseStream() : null;
                        if (respStream != null)
                        {
                            // Assigned to the shared streamReader variable so that the finally
                            // block closes it.
                            streamReader = new StreamReader(respStream, Encoding.UTF8);

                            webResultHttpResponse.responseBodyRaw = streamReader.ReadToEnd();

                            webResultHttpResponse.message = we.Message + " Response Body: " + webResultHttpResponse.responseBodyRaw;
                        }
                    }
                }
                catch (Exception e)
                {
                    // Any other exception, such as a null body, is a data-source processing error.
                    webResultHttpResponse.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    webResultHttpResponse.message = Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, dataMappingLabel, 4, e.Message);
                }
                finally
                {
                    if (webRequest != null)
                    { webRequest.Abort(); webRequest = null; }
                    if (webResponse != null)
                    { webResponse.Close(); webResponse = null; }
                    if (streamReader != null)
                    { streamReader.Close(); streamReader = null; }
                    if (requestStream != null)
                    { requestStream = null; }
                }
            }
            catch (Exception e)
            {
                // Exceptions outside the request block, for example from token acquisition, are
                // reported as incorrect configuration.
                webResultHttpResponse.message = Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, dataMappingLabel, 2, e.Message);
                webResultHttpResponse.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            return webResultHttpResponse;
        }

        /// <summary>
        /// Obtain an accounts right OAuth token for an account right cloud account.
        /// </summary>
        public static WebResultHTTPResponse getOAuthToken(String webServiceURI, string myobDeveloperKey
            , string myobDeveloperPass, string oauthRefreshToken, out string oauthAccessToken)
        {
            // Static, so it can run without an adaptor instance; all inputs come from parameters.
            // Uses the refresh_token grant: it posts the client key, secret and refresh token as a
            // form to the authorize endpoint. Both tokens must be present in the response, but
            // only the access token is handed back. Errors come back in the returned
            // WebResultHTTPResponse instead of being thrown.
            WebResultHTTPResponse webResultHttpResponse = new WebResultHTTPResponse(WebResultConstants.RESULT_ERROR_UNKNOWN, "");

            // Set to empty first, so every failure leaves an empty token, which the request
            // helpers' IsNullOrWhiteSpace checks treat as no token.
            oauthAccessToken = "";

            String dataMappingLabel = "OAUTH Refresh Token Request";

            try
            {
                HttpWebRequest webRequest = null;
                HttpWebResponse webResponse = null;
                StreamReader streamReader = null;
                Stream requestStream = null;
                int receiveTimeout = 60; //Timeout in seconds to process the request.

                // For example, base "A" gives "A/oauth2/v1/authorize". The same endpoint serves
                // both grants, and grant_type tells them apart.
                String requestOauthURI = webServiceURI + "/oauth2/v1/authorize";

                // Each value is URL-encoded so that a "&" or "=" inside a secret cannot break the
                // form. For example, "&" becomes "%26" and a space becomes "+".
                string requestOauthAccessURIbody = "client_id=" + WebUtility.UrlEncode(myobDeveloperKey) + "&client_secret=" + WebUtility.UrlEncode(myobDeveloperPass)
                  + "&refresh_token=" + WebUtility.UrlEncode(oauthRefreshToken) + "&grant_type=refresh_token";

                try
                { 
                    webRequest = (HttpWebRequest)WebRequest.Create(requestOauthURI);

                    webRequest.Method = "POST";
                    webRequest.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
                    webRequest.Timeout = receiveTimeout * 1000;

                    webRequest.ContentType = "application/x-www-form-urlencoded";

                    WebHeaderCollection webRequestHeaders = webRequest.Headers;
                    
                    // ContentLength is the UTF-8 byte count of the form body, and the stream is
                    // closed before GetResponse sends the request.
                    byte[] postBodyRequest = Encoding.UTF8.GetBytes(requestOauthAccessURIbody.ToString());
                    webRequest.ContentLength = postBodyRequest.Length;
                    Stream postRequestStream = webRequest.GetRequestStream();
                    postRequestStream.Write(postBodyRequest, 0, postBodyRequest.Length);

                    postRequestStream.Close();

                    webResponse = (HttpWebResponse)webRequest.GetResponse();

                    // Only status 200 is accepted; other non-error statuses go to the else branch
                    // as invalid credentials.
                    if(webResponse.StatusCode == HttpStatusCode.OK)
                    {
                        streamReader = new StreamReader(webResponse.GetResponseStream(), Encoding.UTF8);

                        webResultHttpResponse.responseBodyRaw = streamReader.ReadToEnd();

                        webResultHttpResponse.parseResponse(WebResultConstants.RESULT_RESPONSE_TYPE_JSON);

                        JToken checkOauthRefreshTokenForNoErrors = webResultHttpResponse.getJSONresponse().SelectToken("refresh_token");
                        JToken checkOauthAccessTokenForNoErrors = webResultHttpResponse.getJSONresponse().SelectToken("access_token");

                        // Both tokens must be present and non-blank. For example, a 200 body
                        // carrying only an error field fails this check and is reported as invalid
                        // credentials, with the body in the message.
                        if(checkOauthRefreshTokenForNoErrors != null 
                            && !string.IsNullOrWhiteSpace(checkOauthRefreshTokenForNoErrors.ToString())
                            && checkOauthAccessTokenForNoErrors != null 
                            && !string.IsNullOrWhiteSpace(checkOauthAccessTokenForNoErrors.ToString()))
                        {
                            // JToken.ToString gives the token's text; for a string token it has no
                            // surrounding quotes.
                            oauthAccessToken = checkOauthAccessTokenForNoErrors.ToString();

                            webResultHttpResponse.resultStatus = WebResultConstants.RESULT_SUCCESS;

                            webResultHttpResponse.message = webResultHttpResponse.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, dataMappingLabel, 1, "Successfully obtain OAuth token.");
                        }
                        else
                        {
                            webResultHttpResponse.message = webResultHttpResponse.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, dataMappingLabel, 4
                              , "Unable to pass cloud authorization and obtain OAUTH Refresh Token from returned HTTP request. HTTP response body: " + webResultHttpResponse.responseBodyRaw);

                            webResultHttpResponse.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_CREDENTIALS;
                        }
                    }
                    else
                    {
                        // Handles non-error statuses other than 200, such as 204. The body is read
                        // into the message so the cause can be seen.
                        streamReader = new StreamReader(webResponse.GetResponseStream(), Encoding.UTF8);

                        webResultHttpResponse.responseBodyRaw = streamReader.ReadToEnd();

                        webResultHttpResponse.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_CREDENTIALS;
                        webResultHttpResponse.message = Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, dataMappingLabel, 4
                          , "Unable to pass cloud authorization and obtain OAUTH Token Check adaptor settings. HTTP response body: " + webResultHttpResponse.responseBodyRaw);
                    }
                  
                }
                catch (WebException we)
                {
                    // Timeouts get a message naming the 60-second limit. Other web errors get the
                    // exception message plus any response body.
                    webResultHttpResponse.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING;
                    if (we.Status == WebExceptionStatus.Timeout)
                    {
                        webResultHttpResponse.message = "The oauth authorization Refresh Token request was aborted since it was taking too long for the data source to return a success response. Timed out after: " + receiveTimeout + " seconds";
                    }
                    else
                    {
                        webResultHttpResponse.message = we.Message;

                        System.IO.Stream respStream = we.Response != null ? we.Response.GetResponseStream() : null;
                        if (respStream != null)
                        {
                            streamReader = new StreamReader(respStream, Encoding.UTF8);

                            webResultHttpResponse.responseBodyRaw = streamReader.ReadToEnd();

                            webResultHttpResponse.message = we.Message + " Response Body: " + webResultHttpResponse.responseBodyRaw;
                        }
                    }
                }
                catch (Exception e)
                {
                    webResultHttpResponse.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    webResultHttpResponse.message = Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, dataMappingLabel, 4, e.Message);
                }
                finally
                {
                    // Runs on every path to release the request, response and reader.
                    if (webRequest != null)
                    { webRequest.Abort(); webRequest = null; }
                    if (webResponse != null)
                    { webResponse.Close(); webResponse = null; }
                    if (streamReader != null)
                    { streamReader.Close(); streamReader = null; }
                    if (requestStream != null)
                    { requestStream = null; }
                }
            }
            catch (Exception e)
            {
                // Exceptions outside the request block are reported as incorrect configuration,
                // and oauthAccessToken stays empty.
                webResultHttpResponse.message = Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, dataMappingLabel, 2, e.Message);
                webResultHttpResponse.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            return webResultHttpResponse;
        }


        /// <summary>
        /// Obtain an accounts right OAuth token for an account right cloud account.
        /// </summary>
        public static WebResultHTTPResponse getOauthRefreshToken(String webServiceURI
            , string cloudAccessCode , string cloudAppRedirectURL, string myobDeveloperKey
            , string myobDeveloperPass, out string oauthRefreshToken, out string oauthAccessToken)
        {
            // Static; uses the authorization_code grant. It exchanges the access code from the
            // authorization redirect, with the same redirect URL, the client key and secret and
            // scope CompanyFile, for a refresh token and an access token. The refresh token
            // returned is the kind getOAuthToken takes as input. Failures return empty strings in
            // both out parameters.
            WebResultHTTPResponse webResultHttpResponse = new WebResultHTTPResponse(WebResultConstants.RESULT_ERROR_UNKNOWN, "");

            String dataMappingLabel = "OAUTH Authorization Token Request";

            // Both outputs start empty, so every failure path returns empty tokens.
            oauthAccessToken = "";
            oauthRefreshToken = "";

            try
            {
                HttpWebRequest webRequest = null;
                HttpWebResponse webResponse = null;
                StreamReader streamReader = null;
                Stream requestStream = null;
                int receiveTimeout = 60; //Timeout in seconds to process the request.

                String requestOauthURI = webServiceURI + "/oauth2/v1/authorize";

                // Every value is URL-encoded, including the redirect URL, whose ":" and "/" become
                // "%3A" and "%2F". The scope value is fixed and sent without encoding.
                string requestOauthAccessURIbody = "code=" + WebUtility.UrlEncode(cloudAccessCode) + "&redirect_uri=" 
                    + WebUtility.UrlEncode(cloudAppRedirectURL) + "&client_id=" + WebUtility.UrlEncode(myobDeveloperKey) + "&scope=CompanyFile&client_secret=" 
                    + WebUtility.UrlEncode(myobDeveloperPass) + "&grant_type=authorization_code";

                try
                { 
                    webRequest = (HttpWebRequest)WebRequest.Create(requestOauthURI);

                    webRequest.Method = "POST";
                    webRequest.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
                    webRequest.Timeout = receiveTimeout * 1000;

                    webRequest.ContentType = "application/x-www-form-urlencoded";

                    WebHeaderCollection webRequestHeaders = webRequest.Headers;

                    // The form body is sent as UTF-8 with its byte length, and the request stream
                    // is closed before GetResponse.
                    byte[] postBodyRequest = Encoding.UTF8.GetBytes(requestOauthAccessURIbody.ToString());
                    webRequest.ContentLength = postBodyRequest.Length;
                    Stream postRequestStream = webRequest.GetRequestStream();
                    postRequestStream.Write(postBodyRequest, 0, postBodyRequest.Length);

                    postRequestStream.Close();

                    webResponse = (HttpWebResponse)webRequest.GetResponse();

                    // Only a 200 response is parsed for tokens.
                    if(webResponse.StatusCode == HttpStatusCode.OK)
                    {
                        streamReader = new StreamReader(webResponse.GetResponseStream(), Encoding.UTF8);

                        webResultHttpResponse.responseBodyRaw = streamReader.ReadToEnd();

                        webResultHttpResponse.parseResponse(WebResultConstants.RESULT_RESPONSE_TYPE_JSON);

                        JToken checkOauthAccessTokenForNoErrors = 
                          webResultHttpResponse.getJSONresponse().SelectToken("access_token");
                        JToken checkRefreshTokenForNoErrors = 
                          webResultHttpResponse.getJSONresponse().SelectToken("refresh_token");

                        // Both tokens must be present and non-blank before either is returned. A
                        // response with only one of them counts as invalid credentials, and both
                        // outputs stay empty.
                        if (checkRefreshTokenForNoErrors != null 
                                  && !string.IsNullOrWhiteSpace(checkRefreshTokenForNoErrors.ToString())
                                  && checkOauthAccessTokenForNoErrors != null 
                                  && !string.IsNullOrWhiteSpace(checkOauthAccessTokenForNoErrors.ToString()))
                        {
                            // Both tokens come from the same response.
                            oauthAccessToken = checkOauthAccessTokenForNoErrors.ToString();
                            oauthRefreshToken = checkRefreshTokenForNoErrors.ToString();

                            webResultHttpResponse.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_SUCCESS;
                            webResultHttpResponse.message = webResultHttpResponse.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, dataMappingLabel, 1
                              , "Successfully obtain OAuth Refresh Token and OAuth token.");
                        }
                        else
                        {
                            webResultHttpResponse.message = webResultHttpResponse.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, dataMappingLabel, 4
                              , "Unable to pass cloud authorization and obtain OAUTH Refresh Token from returned HTTP request. HTTP response body: " + webResultHttpResponse.responseBodyRaw);

                            webResultHttpResponse.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_CREDENTIALS;
                        }
                    }
                    else
                    {
                        // A non-error status other than 200 is treated as invalid credentials,
                        // with the body added to the message.
                        streamReader = new StreamReader(webResponse.GetResponseStream(), Encoding.UTF8);

                        webResultHttpResponse.responseBodyRaw = streamReader.ReadToEnd();

                        webResultHttpResponse.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_CREDENTIALS;
                        webResultHttpResponse.message = Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, dataMappingLabel, 4
                          , "Unable to pass cloud authorization and obtain OAUTH Token Check adaptor settings. HTTP response body: " + webResultHttpResponse.responseBodyRaw);
                    }
                  
                }
                catch (WebException we)
                {
                    // Timeouts and other web errors are reported as connector processing errors,
                    // with the response body added when there is one.
                    webResultHttpResponse.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING;
                    if (we.Status == WebExceptionStatus.Timeout)
                    {
                        webResultHttpResponse.message = "The oauth authorization request was aborted since it was taking too long for the data source to return a success response. Timed out after: " + receiveTimeout + " seconds";
                    }
                    else
                    {
                        webResultHttpResponse.message = we.Message;

                        System.IO.Stream respStream = we.Response != null ? we.Response.GetResponseStream() : null;
                        if (respStream != null)
                        {
                            streamReader = new StreamReader(respStream, Encoding.UTF8);

                            webResultHttpResponse.responseBodyRaw = streamReader.ReadToEnd();

                            webResultHttpResponse.message = we.Message + " Response Body: " + webResultHttpResponse.responseBodyRaw;
                        }
                    }
                }
                catch (Exception e)
                {
                    webResultHttpResponse.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    webResultHttpResponse.message = Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, dataMappingLabel, 4, e.Message);
                }
                finally
                {
                    // Runs on every path to release the request, response and reader.
                    if (webRequest != null)
                    { webRequest.Abort(); webRequest = null; }
                    if (webResponse != null)
                    { webResponse.Close(); webResponse = null; }
                    if (streamReader != null)
                    { streamReader.Close(); streamReader = null; }
                    if (requestStream != null)
                    { requestStream = null; }
                }
            }
            catch (Exception e)
            {
                // Exceptions outside the request block become incorrect-configuration errors, and
                // both token outputs remain empty.
                webResultHttpResponse.message = Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, dataMappingLabel, 2, e.Message);
                webResultHttpResponse.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            return webResultHttpResponse;
        }
        #endregion
    }
}
