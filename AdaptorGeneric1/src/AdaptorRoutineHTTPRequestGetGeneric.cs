/*
 * Runs a configured HTTP GET request and judges success by the response status code and,
 * optionally, a regular expression matched against the body. runRoutine reads the URL, protocol,
 * expected code, expected pattern and timeout from the routine properties; only requestURL and
 * requestProtocol are required, and the rest fall back to defaults. The routine's data fields
 * become request headers, and the request, response and reader are released in a finally block
 * whatever the outcome. Every failure is collapsed to WEB_RESULT_STATUS_FAIL at the end, with the
 * detail left in the message built by Adaptor.setRoutineMessage.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using ConnectorLibrary;
using Newtonsoft.Json;

namespace AdaptorGeneric1
{
    public class AdaptorRoutineHTTPRequestGetGeneric
    {
        //Routine Constants
        public const int ROUTINE_TYPE_ID_GENERIC_HTTP_GET_REQUEST = 5;

        //Routine Constants
        public const string HTTP_HEADER_CONTENT_TYPE_NAME = "Content-Type:";
        public const string HTTP_HEADER_CONTENT_TYPE_JSON = "application/json; charset=utf-8";
        public const string HTTP_HEADER_CONTENT_TYPE_XML = "application/xml; charset=utf-8";
        public const string HTTP_HEADER_CONTENT_TYPE_CSV = "text/csv; charset=utf-8";
        public const string HTTP_HEADER_CONTENT_ENCODING_GZIP = "Content-Encoding: Gzip";
        public const string HTTP_HEADER_ACCEPT = "Accept:";
        public const string HTTP_HEADER_USER_AGENT_NAME = "User-Agent:";

        public static WebResult runRoutine(AccountingAdaptorRoutine routine, AdaptorGeneric1 adaptor)
        {
            // Starts as an unknown error carrying the generic message for code 1005, so any path
            // that does not set a result explicitly reports failure.
            WebResult returnResult = new WebResult(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setRoutineMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, routine.routineLabel, 1005));
            bool continueProcessing = true;

            AccountingAdaptorRoutineProperty requestURL = null;
            AccountingAdaptorRoutineProperty requestProtocol = null;
            AccountingAdaptorRoutineProperty expectedResponseRegex = null;
            AccountingAdaptorRoutineProperty expectedResponseCode = null;
            AccountingAdaptorRoutineProperty requestTimeoutSeconds = null;
            string requestExpectedResponseRegex = "";
            // Defaults used when the optional properties are absent: expect HTTP 200 and wait 60
            // seconds.
            int requestExpectedResponseCode = (int)HttpStatusCode.OK;
            int requestTimeout = 60;

            // requestURL and requestProtocol are mandatory. A missing one sets status 1004 and
            // clears continueProcessing, which every later step checks, so no request is made.
            if (!routine.routineProperties.TryGetValue("requestURL", out requestURL))
            {
                Adaptor.setRoutineMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, routine.routineLabel, 1004, "RequestURL routine property not found");
                returnResult.resultStatus = 1004;
                continueProcessing = false;
            }

            if (continueProcessing)
            {
                if (!routine.routineProperties.TryGetValue("requestProtocol", out requestProtocol))
                {
                    Adaptor.setRoutineMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, routine.routineLabel, 1004, "RequestProtocol routine property not found");
                    returnResult.resultStatus = 1004;
                    continueProcessing = false;
                }
            }

            if (continueProcessing)
            {
                if (routine.routineProperties.TryGetValue("expectedResponseRegex", out expectedResponseRegex))
                {
                    requestExpectedResponseRegex = expectedResponseRegex.propertyValue;
                }
            }

            if (continueProcessing)
            {
                if (routine.routineProperties.TryGetValue("expectedResponseCode", out expectedResponseCode))
                {
                    // A value that does not parse as an integer is ignored, so "OK" keeps the
                    // default 200.
                    try { requestExpectedResponseCode = Convert.ToInt32(expectedResponseCode.propertyValue); } catch { }
                }
            }

            if (continueProcessing)
            {
                if (routine.routineProperties.TryGetValue("timeoutSeconds", out requestTimeoutSeconds))
                {
                    try { requestTimeout = Convert.ToInt32(requestTimeoutSeconds.propertyValue); } catch { }
                }
            }

            if (continueProcessing)
            {
                try
                {
                    HttpWebRequest httpWebRequest = null;
                    HttpWebResponse httpWebResponse = null;
                    HttpStatusCode httpRequestResult = 0;
                    StreamReader httpWebResponseReader = null;
                    Stream responseStream = null;
                    bool customUserAgent = false;

                    try
                    {
                        Adaptor.setRoutineMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, routine.routineLabel, 1012, "URL: " + requestProtocol.propertyValue + requestURL.propertyValue);

                        httpWebRequest = (HttpWebRequest)WebRequest.Create(requestProtocol.propertyValue + requestURL.propertyValue);
                        httpWebRequest.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
                        // The timeout property is in seconds while HttpWebRequest.Timeout takes
                        // milliseconds, so 30 becomes 30000.
                        httpWebRequest.Timeout = (requestTimeout * 1000);

                        WebHeaderCollection requestHeaders = httpWebRequest.Headers;

                        foreach (AccountingAdaptorRoutineField fld in routine.routineDataFields)
                        {
                            // Each data field forms one "name:value" header: a colon is added
                            // after sourceField unless it already ends with one, and
                            // destinationField is trimmed, so X-Key with " abc " gives X-Key:abc.
                            // A null destinationField makes Trim throw, and the inner catch
                            // reports it.
                            string httpHeader = fld.sourceField + (fld.sourceField.EndsWith(":") ? "" : ":") + fld.destinationField.Trim();

                            // Content-Type, User-Agent and Accept are restricted headers that
                            // WebHeaderCollection rejects for HttpWebRequest. They are therefore
                            // matched by prefix, ignoring case, and set through the request
                            // properties instead.
                            if (httpHeader.ToUpper().StartsWith(HTTP_HEADER_CONTENT_TYPE_NAME.ToUpper()))
                            {
                                httpWebRequest.ContentType = httpHeader.Substring(HTTP_HEADER_CONTENT_TYPE_NAME.Length).Trim();
                            }
                            else if (httpHeader.ToUpper().StartsWith(HTTP_HEADER_USER_AGENT_NAME.ToUpper()))
                            {
                                httpWebRequest.UserAgent = httpHeader.Substring(HTTP_HEADER_USER_AGENT_NAME.Length).Trim();
                                customUserAgent = true;
                            }
                            else if (httpHeader.ToUpper().StartsWith(HTTP_HEADER_ACCEPT.ToUpper()))
                            {
                                httpWebRequest.Accept = httpHeader.Substring(HTTP_HEADER_ACCEPT.Length).Trim();
                            }
                            else
                            {
                                // Add(string) expects the name:value form built above and throws
                                // on a malformed header, which fails the routine through the inner
                                // catch.
                                requestHeaders.Add(httpHeader);
                            }
                        }

                        // Applies the connector's own user agent unless a data field supplied one.
                        if (!customUserAgent)
                        {
                            httpWebRequest.UserAgent = ConnectorHostConfig.CONNECTOR_HTTP_USER_AGENT;
                        }

                        httpWebRequest.Method = "GET";

                        // HttpWebRequest throws a WebException for error status codes such as 404
                        // or 500, so those reach the catch below rather than the code comparison.
                        // The comparison only decides among codes that are returned normally.
                        httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                        httpRequestResult = httpWebResponse.StatusCode;

                        if ((int)httpRequestResult == requestExpectedResponseCode)
                        {
                            httpWebResponseReader = new StreamReader(httpWebResponse.GetResponseStream(), Encoding.UTF8);
                            string requestResponse = httpWebResponseReader.ReadToEnd();

                            // Without a pattern, a matching status code alone counts as success,
                            // and the body is read but not inspected.
                            if (!string.IsNullOrWhiteSpace(requestExpectedResponseRegex))
                            {
                                Adaptor.setRoutineMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, routine.routineLabel, 1012, "Attempting to check if the response from the server contains successful response body data. Regular Expression: " + requestExpectedResponseRegex + "\nResponse Body:\n" + requestResponse);

                                // Match looks for the pattern anywhere in the body, so OK is found
                                // in "status: OK". An invalid pattern throws here and is reported
                                // by the inner catch.
                                Regex regEx = new Regex(requestExpectedResponseRegex);
                                Match regExResult = regEx.Match(requestResponse);

                                if (regExResult.Success)
                                {
                                    returnResult.resultStatus = WebResultConstants.RESULT_SUCCESS;
                                    returnResult.message = Adaptor.setRoutineMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, routine.routineLabel, 1001);
                                }
                                else
                                {
                                    returnResult.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING;
                                    returnResult.message = Adaptor.setRoutineMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, routine.routineLabel, 1004, "The response returned from the server does not match the expected response. Response data: " + requestResponse + " Matching Regular Expression: " + requestExpectedResponseRegex);
                                }
                            }
                            else
                            {
                                returnResult.resultStatus = WebResultConstants.RESULT_SUCCESS;
                                returnResult.message = Adaptor.setRoutineMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, routine.routineLabel, 1001);
                            }
                        }
                        else
                        {
                            returnResult.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING;
                            returnResult.message = Adaptor.setRoutineMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, routine.routineLabel, 1004, "HTTP Response Code: " + (int)httpRequestResult + " doesn't match expected code: " + requestExpectedResponseCode);
                        }
                    }
                    catch (Exception x)
                    {
                        returnResult.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        returnResult.message = Adaptor.setRoutineMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, routine.routineLabel, 1004, x.Message);
                    }
                    finally
                    {
                        if (httpWebRequest != null)
                        {
                            httpWebRequest.Abort();
                            httpWebRequest = null;
                        }

                        if (httpWebResponse != null)
                        {
                            httpWebResponse.Close();
                            httpWebResponse = null;
                        }

                        if (httpWebResponseReader != null)
                        {
                            httpWebResponseReader.Close();
                            httpWebResponseReader = null;
                        }

                        if (responseStream != null)
                        {
                            responseStream = null;
                        }
                    }
                }
                catch (Exception e)
                {
                    returnResult.message = Adaptor.setRoutineMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, routine.routineLabel, 1002, e.Message);
                    returnResult.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                }
            }

            // Any specific error code, such as 1004 or RESULT_ERROR_DATA_SOURCE_PROCESSING, is
            // replaced by the generic fail status. Callers therefore see only success or fail and
            // must read the message for the cause.
            if (returnResult.resultStatus != WebResultConstants.RESULT_SUCCESS)
            {
                returnResult.resultStatus = WebResult.WEB_RESULT_STATUS_FAIL;
            }

            return returnResult;
        }
    }
}
