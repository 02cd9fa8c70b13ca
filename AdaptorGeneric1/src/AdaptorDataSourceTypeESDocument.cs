/*
 * Moves Ecommerce Standards Documents between the connector and an HTTP data source. The
 * requestESDocumentOverHTTP overloads download JSON into an instance of T, and four post methods
 * serialize an order, payment or invoice document to JSON and upload it. Both URL-building
 * overloads end in the overload that takes a full URL, which applies headers from the data
 * source's newline-separated header text, deserializes the body, and returns the document with a
 * message and status through out parameters. Each post method builds its own URL, applies the same
 * header rules plus an optional gzip body, and maps the JSON reply's resultStatus and message onto
 * a new ESDocument. The only instance state is the stored document, which downloads overwrite and
 * the post methods never touch.
 */
using ConnectorLibrary;
using EcommerceStandardsDocuments;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;

//------------------------------------------------------------------------------------------
namespace AdaptorGeneric1
{
    /// <summary>
    /// Generic over the document type T that a download yields, with no constraint beyond what
    /// Newtonsoft's JsonSerializer can build from the response. A failed download hands back the
    /// constructor's document, or an earlier download's result on the same instance.
    /// </summary>
    public class AdaptorDataSourceTypeESDocument<T>
    {
        //==========================================================================================
        public static int MESSAGE_TYPE_PRE_REQUEST = 1;
        /// <summary>
        /// Message-type codes that logConnectorMessage compares against. The values are distinct,
        /// so each code selects one log branch, and a code matching none logs nothing. POST_REQUEST
        /// is 3 and REQUEST_SUCCESS is 2, so the numbering does not follow call order.
        /// </summary>
        public static int MESSAGE_TYPE_POST_REQUEST = 3;
        public static int MESSAGE_TYPE_REQUEST_SUCCESS = 2;

        /// <summary>
        /// Used as the source name of every log entry and passed to the export and import message
        /// builders, so changing it affects both logged and returned message text.
        /// </summary>
        public static string DATA_SOURCE_INTERNAL_NAME = "ESD Web Service";
        /// <summary>
        /// Compared for exact equality with a header line after that line is trimmed and
        /// upper-cased, so "content-encoding: GZIP" matches. "Content-Encoding:gzip" without the
        /// space does not match, and the body is then sent uncompressed.
        /// </summary>
        public const string HTTP_HEADER_CONTENT_ENCODING_GZIP = "Content-Encoding: gzip";
        public const string HTTP_HEADER_CONTENT_TYPE_JSON = "application/json; charset=utf-8";
        public const string HTTP_HEADER_ACCEPT = "Accept:";
        /// <summary>
        /// These prefixes are matched case-insensitively at the start of trimmed header lines.
        /// Their lengths, 11 for "User-Agent:" and 13 for "Content-Type:", are what Substring
        /// strips to leave the header value.
        /// </summary>
        public const string HTTP_HEADER_USER_AGENT_NAME = "User-Agent:";
        public const string HTTP_HEADER_CONTENT_TYPE_NAME = "Content-Type:";

        //==========================================================================================
        private T esDocument;

        //==========================================================================================
        public AdaptorDataSourceTypeESDocument(T esDocument) { this.esDocument = esDocument; }

        //==========================================================================================
        // ESD document getter methods
        //==========================================================================================
        public T requestESDocumentOverHTTP(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, string dataMappingLabel, string requestURL, out string message, out int resultStatus)
        {
            // These defaults stay in place on the success path. Nothing in the inner try changes
            // resultStatus or message after a good download, so a caller gets RESULT_ERROR_UNKNOWN with this
            // message-code-5 text together with the document.
            message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, dataMappingLabel, 5, "", DATA_SOURCE_INTERNAL_NAME);
            resultStatus = WebResultConstants.RESULT_ERROR_UNKNOWN;

            // The outer try covers work outside the inner try, chiefly the cast of the mapping's
            // data source. A failure there is reported as incorrect configuration with message
            // code 2 instead of as a data-source error.
            try
            {
                // A data source of another type throws InvalidCastException and reaches the outer
                // catch. A null data source casts without error, then throws
                // NullReferenceException at the timeout line inside the inner try, which reports
                // it as a data-source processing error.
                AdaptorDataSourceESD dataSource = (AdaptorDataSourceESD)dataExport.adaptorDataSource;
                WebResultHTTPResponse responseObject = new WebResultHTTPResponse(WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING, "");

                // Declared outside the inner try so the finally block can release whatever was
                // created before a failure.
                HttpWebRequest httpWebRequest = null;
                HttpWebResponse httpWebResponse = null;
                StreamReader streamReader = null;
                Stream requestStream = null;
                string requestResponse = "";

                // Anything that fails from request creation to deserialization becomes
                // RESULT_ERROR_DATA_SOURCE_PROCESSING, with message code 4 and the exception text.
                try
                {
                    // Writes the pre-request debug entry with the full URL. The 3 and 0 arguments
                    // are not shown for this message type.
                    logConnectorMessage(dataMappingLabel, MESSAGE_TYPE_PRE_REQUEST, requestURL, 3, 0, MessageLogEvent.DEBUG);
                    // Create throws for a URL it cannot parse, for example when the protocol or
                    // address is empty. The inner catch reports that as a data-source error.
                    httpWebRequest = (HttpWebRequest)HttpWebRequest.Create(requestURL);
                    // Lets the framework inflate gzip or deflate responses before the JSON reader
                    // sees them, and makes the request advertise both encodings.
                    httpWebRequest.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;

                    // Converts seconds to milliseconds, so 30 becomes 30000. A negative setting
                    // makes the Timeout setter throw ArgumentOutOfRangeException, which lands in
                    // the inner catch.
                    httpWebRequest.Timeout = dataSource.connectionTimeoutSeconds * 1000;

                    bool isUserAgentHeaderProvided = false;
                    // The header text holds one header per line, and empty entries are dropped, so
                    // blank lines are skipped. Null header text throws here and is reported by the
                    // inner catch.
                    string[] requestHeaders = dataSource.dataSourceRequestHeaders.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);

                    // With no header lines the loop is skipped, and only the default User-Agent
                    // below is applied.
                    if (requestHeaders.Length > 0)
                    {
                        WebHeaderCollection headers = httpWebRequest.Headers;

                        for (int i = 0; i < requestHeaders.Length; i++)
                        {
                            // Content-Type and User-Agent are restricted headers that
                            // HttpWebRequest refuses in its Headers collection, so they are routed
                            // to the matching properties. For example, "content-type: text/plain"
                            // sets ContentType to "text/plain". When several Content-Type lines
                            // appear, the last one wins.
                            if (requestHeaders[i].Trim().ToUpper().StartsWith(HTTP_HEADER_CONTENT_TYPE_NAME.ToUpper()))
                            {
                                httpWebRequest.ContentType = requestHeaders[i].Trim().Substring(HTTP_HEADER_CONTENT_TYPE_NAME.Length).Trim();
                            }
                            else if (requestHeaders[i].Trim().ToUpper().StartsWith(HTTP_HEADER_USER_AGENT_NAME.ToUpper()))
                            {
                                // Substring removes the 11-character prefix from the trimmed line,
                                // so " User-Agent:  Agent-X " yields "Agent-X".
                                httpWebRequest.UserAgent = requestHeaders[i].Trim().Substring(HTTP_HEADER_USER_AGENT_NAME.Length).Trim();
                                // Records that the configuration supplied an agent, so the host
                                // default below does not replace it.
                                isUserAgentHeaderProvided = true;
                            }
                            else
                            {
                                // Any other line goes to Add(string), which expects "Name: value"
                                // form. A line without a colon, or one naming another restricted
                                // header, throws and ends the download through the inner catch.
                                headers.Add(requestHeaders[i]);
                            }
                        }
                    }

                    // Falls back to the host configuration's agent only when no User-Agent line
                    // was configured.
                    if (!isUserAgentHeaderProvided)
                    {
                        httpWebRequest.UserAgent = ConnectorHostConfig.CONNECTOR_HTTP_USER_AGENT;
                    }

                    // GetResponse throws WebException for timeouts and non-success HTTP statuses,
                    // so an error reply never reaches the deserializer.
                    using (httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse())
                    {
                        // Decodes the body as UTF-8 regardless of any charset the server declares.
                        using (streamReader = new StreamReader(httpWebResponse.GetResponseStream(), Encoding.UTF8))
                        {
                            // The streaming reader feeds the serializer directly, so the body is
                            // never held as one string.
                            using (var jsonTextReader = (JsonReader)new JsonTextReader(streamReader))
                            {
                                var serializer = new JsonSerializer();
                                // The stored document is overwritten only once deserialization
                                // completes. If deserialization throws, the field keeps its
                                // earlier value, and that value is returned. Default serializer
                                // settings apply, so unknown JSON members are ignored.
                                this.esDocument = serializer.Deserialize<T>(jsonTextReader);

                                // Written only after a successful parse, so its presence in the
                                // log marks a completed download.
                                logConnectorMessage(dataMappingLabel, MESSAGE_TYPE_POST_REQUEST, requestURL, 3, 0, MessageLogEvent.DEBUG);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Any failure inside the request lands here as a data-source processing error
                    // with message code 4, for example a timeout WebException or a
                    // JsonReaderException from malformed JSON.
                    resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, dataMappingLabel, 4, e.Message, DATA_SOURCE_INTERNAL_NAME);
                }
                finally
                {
                    // Runs on success and failure alike. Aborting releases the request, whether or
                    // not a response was read.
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
                    if (streamReader != null)
                    {
                        streamReader.Close();
                        streamReader = null;
                    }
                    if (requestStream != null)
                    {
                        requestStream = null;
                    }
                }
            }
            catch (Exception e)
            {
                // Reached when code outside the inner try throws, such as the data source cast at
                // the top. The status becomes incorrect configuration and the message uses code 2.
                message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, dataMappingLabel, 2, e.Message, DATA_SOURCE_INTERNAL_NAME);
                resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Returns the field, not a local: the downloaded document on success, otherwise
            // whatever the instance held before. Callers must read the out status and message to
            // tell these apart.
            return esDocument;
        }

        /// <summary>
        /// Builds the URL from the protocol, the address and the mapping's source location, then
        /// delegates to the URL overload.
        /// </summary>
        public T requestESDocumentOverHTTP(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, string dataMappingLabel, out string message, out int resultStatus)
        {
            string sourceURILocation = "";
            // A blank location adds nothing, so the URL is just protocol plus address. Otherwise a
            // slash is inserted, so location "products" is appended as "/products".
            if (!String.IsNullOrWhiteSpace(dataExport.sourceURILocation))
            {
                sourceURILocation = "/" + dataExport.sourceURILocation;
            }

            // This cast sits outside any try, so a data source of the wrong type throws
            // InvalidCastException to the caller before the URL overload and its catch blocks run.
            AdaptorDataSourceESD dataSource = (AdaptorDataSourceESD)dataExport.adaptorDataSource;

            string requestURL = dataSource.dataSourceHTTPProtocol + dataSource.dataSourceAddress + sourceURILocation;

            return requestESDocumentOverHTTP(adaptor, dataExport, dataMappingLabel, requestURL, out message, out resultStatus);
        }

        /// <summary>
        /// Works like the overload above, except that the location is treated as an expression and
        /// filled in from request parameters before it is appended.
        /// </summary>
        public T requestESDocumentOverHTTP(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, string dataMappingLabel, JObject requestParams, out string message, out int resultStatus)
        {
            string sourceURILocation = "";
            if (!String.IsNullOrWhiteSpace(dataExport.sourceURILocation))
            {
                sourceURILocation = "/" + dataExport.sourceURILocation;
            }

            // Starts from the parameter set that UtilsDataParserWebServiceJSON supplies, then
            // copies the caller's properties over it. A caller key therefore replaces a default of
            // the same name, and new keys are added.
            JObject requestParamsObj = UtilsDataParserWebServiceJSON.getRequestParams();
            // Null requestParams leaves the default parameters unchanged.
            if (requestParams != null)
            {
                // The property names are copied into a list first, and the loop then looks each
                // value up in requestParams by name.
                List<String> requestParamsKeys = requestParams.Properties().Select(p => p.Name).ToList<String>();
                foreach (string key in requestParamsKeys)
                {
                    requestParamsObj[key] = requestParams[key];
                }
            }

            AdaptorDataSourceESD dataSource = (AdaptorDataSourceESD)dataExport.adaptorDataSource;

            // Only the slash-prefixed location is evaluated against the merged parameters. The
            // protocol and address are concatenated unchanged, and a blank location passes an
            // empty string to the evaluator.
            string requestURL = dataSource.dataSourceHTTPProtocol + dataSource.dataSourceAddress + UtilsDataParserWebServiceJSON.evaluateJSONExpression(sourceURILocation, requestParamsObj, 0, 0, 1);

            // The status and message come straight from the URL overload.
            T result = requestESDocumentOverHTTP(adaptor, dataExport, dataMappingLabel, requestURL, out message, out resultStatus);
            return result;
        }

        //==========================================================================================
        public ESDocument postOrderSale(AdaptorGeneric1 adaptor, ESDocumentOrderSale esDocumentSalesOrder, AdaptorDataMapping orderSaleImport)
        {
            // The result document starts as RESULT_ERROR_UNKNOWN with import message code 105.
            // Every branch below replaces the message, and all but the non-JSON branch also
            // replace the status.
            ESDocument esDocument = new ESDocument(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", 105, "", DATA_SOURCE_INTERNAL_NAME));

            HttpWebRequest httpWebRequest = null;
            HttpWebResponse httpWebResponse = null;
            StreamReader streamReader = null;
            Stream requestStream = null;

            // Holds the raw reply and its parsed form once the upload finishes. Its initial values
            // are never copied into the returned document.
            WebResultHTTPResponse responseObject = new WebResultHTTPResponse(10, "Unable to upload the ESD data to the data source.");

            // The cast and URL building sit before the try, so a wrong data source type or a null
            // mapping throws to the caller instead of becoming a result status.
            AdaptorDataSourceESD dataSource = (AdaptorDataSourceESD)orderSaleImport.adaptorDataSource;
            // The location is appended directly, without the slash that the download overloads
            // insert, so any separator must be part of the configured location.
            string requestURL = dataSource.dataSourceHTTPProtocol + dataSource.dataSourceAddress + orderSaleImport.sourceURILocation;

            // Set in the header loop, and read later when choosing between a compressed and a
            // plain body.
            bool isGZipHeaderProvided = false;


            // Everything from request creation to reading the reply is inside this try, so
            // failures come back as RESULT_ERROR_CONNECTOR_PROCESSING in the returned document
            // rather than as exceptions.
            try
            {
                // Logs the upload as a pre-request entry. No post-request entry is written for
                // uploads.
                logConnectorMessage("Order Sale", MESSAGE_TYPE_PRE_REQUEST, requestURL, 3, 0, MessageLogEvent.DEBUG);
                httpWebRequest = (HttpWebRequest)HttpWebRequest.Create(requestURL);
                // JSON in UTF-8 is the default body type, and a Content-Type header line overrides
                // it in the loop below.
                httpWebRequest.ContentType = HTTP_HEADER_CONTENT_TYPE_JSON;
                httpWebRequest.Method = "POST";
                // Converts seconds to milliseconds as the download path does. The timeout message
                // below reports the configured seconds.
                httpWebRequest.Timeout = dataSource.connectionTimeoutSeconds * 1000;
                httpWebRequest.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;

                WebHeaderCollection headers = httpWebRequest.Headers;

                bool isUserAgentHeaderProvided = false;
                // Parses lines as the download path does: Content-Type and User-Agent lines go to
                // properties, and every other line goes to headers.Add, which throws for lines it
                // cannot accept.
                string[] requestHeaders = dataSource.dataSourceRequestHeaders.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);

                if (requestHeaders.Length > 0)
                {

                    for (var i = 0; i < requestHeaders.Length; i++)
                    {
                        if (requestHeaders[i].Trim().ToUpper().StartsWith(HTTP_HEADER_CONTENT_TYPE_NAME.ToUpper()))
                        {
                            httpWebRequest.ContentType = requestHeaders[i].Trim().Substring(HTTP_HEADER_CONTENT_TYPE_NAME.Length).Trim();
                        }
                        else if (requestHeaders[i].Trim().ToUpper().StartsWith(HTTP_HEADER_USER_AGENT_NAME.ToUpper()))
                        {
                            httpWebRequest.UserAgent = requestHeaders[i].Trim().Substring(HTTP_HEADER_USER_AGENT_NAME.Length).Trim();
                            isUserAgentHeaderProvided = true;
                        }
                        else
                        {
                            // A Content-Encoding line is added here as an ordinary header as well,
                            // so when the flag below is set, the server is told the body is gzip.
                            headers.Add(requestHeaders[i]);
                        }

                        // Used to then change JSON writer to GZipped
                        if (requestHeaders[i].Trim().ToUpper() == HTTP_HEADER_CONTENT_ENCODING_GZIP.ToUpper())
                        {
                            // Set only on an exact match after trimming and upper-casing.
                            // "Content-Encoding: gzip" matches, but extra inner spaces or a second
                            // encoding in the value do not.
                            isGZipHeaderProvided = true;
                        }

                    }
                }

                // The host's default agent applies when no User-Agent line was configured.
                if (!isUserAgentHeaderProvided)
                {
                    httpWebRequest.UserAgent = ConnectorHostConfig.CONNECTOR_HTTP_USER_AGENT;
                }

                // Opening the request stream sends the headers, so every header and property must
                // already be set. Changing them after this point throws.
                using (StreamWriter requestStreamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                {
                    // The document is serialized into memory first, so its bytes can afterwards be
                    // either compressed or copied as text.
                    using (var memoryStream = new MemoryStream())
                    {
                        // A StreamWriter built on a stream alone writes UTF-8 without a byte-order
                        // mark, so the buffer holds plain UTF-8 JSON.
                        using (var streamWriter = new StreamWriter(memoryStream))
                        {
                            using (var jsonTextWriter = (JsonWriter)new JsonTextWriter(streamWriter))
                            {
                                var serializer = new JsonSerializer();
                                // Null properties are left out of the JSON, so the server sees
                                // missing keys rather than explicit nulls.
                                serializer.NullValueHandling = NullValueHandling.Ignore;
                                serializer.MissingMemberHandling = MissingMemberHandling.Ignore;

                                serializer.Serialize(jsonTextWriter, esDocumentSalesOrder);
                                // Pushes the JSON through the writer chain into the memory stream.
                                // Without this flush, ToArray below could miss buffered text.
                                jsonTextWriter.Flush();

                                if (isGZipHeaderProvided == true)
                                {
                                    // Compresses the buffered bytes straight onto the request
                                    // stream. Passing false for leaveOpen closes that stream when
                                    // the block ends.
                                    using (var gzipStream = new GZipStream(httpWebRequest.GetRequestStream(), CompressionMode.Compress, false))
                                    {
                                        // ToArray copies the whole buffer regardless of the
                                        // stream's current position.
                                        byte[] dataToCompress = memoryStream.ToArray();
                                        gzipStream.Write(dataToCompress, 0, dataToCompress.Length);
                                    }
                                }
                                else
                                {
                                    var memoryStreamReader = new StreamReader(memoryStream, Encoding.UTF8);
                                    // The buffered bytes are decoded back to a string and written
                                    // through requestStreamWriter, which encodes them as UTF-8
                                    // again.
                                    String jsonString = Encoding.UTF8.GetString(memoryStream.ToArray());
                                    memoryStreamReader.Close();
                                    requestStreamWriter.Write(jsonString);
                                }
                            }
                        }
                    }

                    // Pushes the text written in the plain-body branch into the request stream
                    // before the stream is closed.
                    requestStreamWriter.Flush();
                    requestStreamWriter.Close();
                }

                // The reply is requested only after the body is fully written and closed. A
                // non-success HTTP status throws WebException here, which the first catch handles.
                httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();

                streamReader = new StreamReader(httpWebResponse.GetResponseStream(), Encoding.UTF8);
                // Reads the whole reply as UTF-8 text into the response object, which parses it
                // next.
                responseObject.responseBodyRaw = streamReader.ReadToEnd();

                // Only a body that parses as JSON is inspected. Otherwise only the message
                // changes, and the status stays RESULT_ERROR_UNKNOWN.
                if (responseObject.parseResponse("JSON"))
                {
                    // Both tokens are looked up at the top level of the reply. Either may be
                    // absent, in which case it is null.
                    JToken resultStatusObj = responseObject.getJSONresponse().SelectToken("resultStatus");
                    JToken messageObj = responseObject.getJSONresponse().SelectToken("message");

                    if (resultStatusObj != null)
                    {
                        // Compares text forms, so a numeric 1 and the string "1" both count as
                        // success, while 0, 2 or "true" fall to the error branch.
                        if (resultStatusObj.ToString() == 1.ToString())
                        {
                            esDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
                            esDocument.message = "The data has been successfully uploaded.";
                        }
                        else
                        {
                            esDocument.resultStatus = WebResultConstants.RESULT_ERROR;
                            // Appends the message token in its string form. Without a message
                            // token, the text says that no message was given.
                            esDocument.message = "An error occurred whilst trying to upload the data. Error message: " + ((messageObj != null) ? messageObj : "no message given");
                        }
                    }
                    else
                    {
                        // A reply with no resultStatus key has an unexpected shape. If a message
                        // is present, it is passed through as the error text.
                        if (messageObj != null)
                        {
                            esDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_DATA;
                            esDocument.message = messageObj.ToString();
                        }
                        else
                        {
                            esDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_DATA;
                            esDocument.message = "Unable to understand the server response after uploading the data to the ESD data source.";
                        }
                    }
                }
                else
                {
                    // The status is left at the initial RESULT_ERROR_UNKNOWN in this branch.
                    esDocument.message = "Unable to understand the server response after uploading the data to the data source since its response was not in the JSON data format.";
                }
            }
            catch (WebException e)
            {
                // WebException covers timeouts, connection failures and HTTP error statuses raised
                // by GetRequestStream or GetResponse.
                esDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING;

                // Only a timeout gets a custom message; a 30-second setting reports "Timed out
                // after: 30 seconds". Other failures use the exception text.
                if (e.Status == WebExceptionStatus.Timeout)
                {
                    esDocument.message = "The data import was aborted since it was taking too long for the data source to return a success response. Timed out after: " + dataSource.connectionTimeoutSeconds + " seconds";
                }
                else
                {
                    esDocument.message = e.Message;
                }
            }
            catch (Exception e)
            {
                // Any other failure ends here with the same status, for example a serialization
                // error, a header line that Add refused, or a negative timeout.
                esDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING;
                esDocument.message = e.Message;
            }
            finally
            {
                // Runs on every path. The response and reader are closed here because this method
                // does not wrap them in using blocks.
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
                if (streamReader != null)
                {
                    streamReader.Close();
                    streamReader = null;
                }
                if (requestStream != null)
                {
                    requestStream = null;
                }
            }

            // For any failure inside the try, the caller still receives this document and no
            // exception.
            return esDocument;
        }

        public ESDocument postOrderPurchase(AdaptorGeneric1 adaptor, ESDocumentOrderPurchase esDocumentPurchaseOrder, AdaptorDataMapping orderPurchaseImport)
        {
            // Follows the same steps as postOrderSale, differing only in the label and the
            // document it serializes. "Order Purchase" appears in the initial message and the log
            // entry.
            ESDocument esDocument = new ESDocument(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", 105, "", DATA_SOURCE_INTERNAL_NAME));

            HttpWebRequest httpWebRequest = null;
            HttpWebResponse httpWebResponse = null;
            StreamReader streamReader = null;
            Stream requestStream = null;

            WebResultHTTPResponse responseObject = new WebResultHTTPResponse(10, "Unable to upload the ESD data to the data source.");

            // The cast and URL building are outside the try, so a wrong data source type throws to
            // the caller rather than setting a status.
            AdaptorDataSourceESD dataSource = (AdaptorDataSourceESD)orderPurchaseImport.adaptorDataSource;
            // The location is appended with no inserted slash, as in postOrderSale.
            string requestURL = dataSource.dataSourceHTTPProtocol + dataSource.dataSourceAddress + orderPurchaseImport.sourceURILocation;

            bool isGZipHeaderProvided = false;


            try
            {
                logConnectorMessage("Order Purchase", MESSAGE_TYPE_PRE_REQUEST, requestURL, 3, 0, MessageLogEvent.DEBUG);
                httpWebRequest = (HttpWebRequest)HttpWebRequest.Create(requestURL);
                httpWebRequest.ContentType = HTTP_HEADER_CONTENT_TYPE_JSON;
                httpWebRequest.Method = "POST";
                httpWebRequest.Timeout = dataSource.connectionTimeoutSeconds * 1000;
                httpWebRequest.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;

                WebHeaderCollection headers = httpWebRequest.Headers;

                bool isUserAgentHeaderProvided = false;
                // Header lines are parsed as in postOrderSale; a line that headers.Add rejects
                // becomes RESULT_ERROR_CONNECTOR_PROCESSING in the catch below.
                string[] requestHeaders = dataSource.dataSourceRequestHeaders.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);

                if (requestHeaders.Length > 0)
                {

                    for (var i = 0; i < requestHeaders.Length; i++)
                    {
                        if (requestHeaders[i].Trim().ToUpper().StartsWith(HTTP_HEADER_CONTENT_TYPE_NAME.ToUpper()))
                        {
                            httpWebRequest.ContentType = requestHeaders[i].Trim().Substring(HTTP_HEADER_CONTENT_TYPE_NAME.Length).Trim();
                        }
                        else if (requestHeaders[i].Trim().ToUpper().StartsWith(HTTP_HEADER_USER_AGENT_NAME.ToUpper()))
                        {
                            httpWebRequest.UserAgent = requestHeaders[i].Trim().Substring(HTTP_HEADER_USER_AGENT_NAME.Length).Trim();
                            isUserAgentHeaderProvided = true;
                        }
                        else
                        {
                            headers.Add(requestHeaders[i]);
                        }

                        // Used to then change JSON writer to GZipped
                        if (requestHeaders[i].Trim().ToUpper() == HTTP_HEADER_CONTENT_ENCODING_GZIP.ToUpper())
                        {
                            // Selects the gzip branch only on an exact, case-insensitive match of
                            // the whole trimmed line.
                            isGZipHeaderProvided = true;
                        }

                    }
                }

                if (!isUserAgentHeaderProvided)
                {
                    httpWebRequest.UserAgent = ConnectorHostConfig.CONNECTOR_HTTP_USER_AGENT;
                }

                // Every header and property must be set before this line, because opening the
                // request stream sends them.
                using (StreamWriter requestStreamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                {
                    using (var memoryStream = new MemoryStream())
                    {
                        using (var streamWriter = new StreamWriter(memoryStream))
                        {
                            using (var jsonTextWriter = (JsonWriter)new JsonTextWriter(streamWriter))
                            {
                                var serializer = new JsonSerializer();
                                serializer.NullValueHandling = NullValueHandling.Ignore;
                                serializer.MissingMemberHandling = MissingMemberHandling.Ignore;

                                // Serializes the purchase order with null properties omitted, into
                                // the memory buffer that feeds either body branch.
                                serializer.Serialize(jsonTextWriter, esDocumentPurchaseOrder);
                                jsonTextWriter.Flush();

                                if (isGZipHeaderProvided == true)
                                {
                                    using (var gzipStream = new GZipStream(httpWebRequest.GetRequestStream(), CompressionMode.Compress, false))
                                    {
                                        byte[] dataToCompress = memoryStream.ToArray();
                                        gzipStream.Write(dataToCompress, 0, dataToCompress.Length);
                                    }
                                }
                                else
                                {
                                    var memoryStreamReader = new StreamReader(memoryStream, Encoding.UTF8);
                                    String jsonString = Encoding.UTF8.GetString(memoryStream.ToArray());
                                    memoryStreamReader.Close();
                                    requestStreamWriter.Write(jsonString);
                                }
                            }
                        }
                    }

                    requestStreamWriter.Flush();
                    requestStreamWriter.Close();
                }

                // The reply is requested only after the body is closed. An HTTP error status
                // throws WebException here.
                httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();

                streamReader = new StreamReader(httpWebResponse.GetResponseStream(), Encoding.UTF8);
                responseObject.responseBodyRaw = streamReader.ReadToEnd();

                if (responseObject.parseResponse("JSON"))
                {
                    JToken resultStatusObj = responseObject.getJSONresponse().SelectToken("resultStatus");
                    JToken messageObj = responseObject.getJSONresponse().SelectToken("message");

                    if (resultStatusObj != null)
                    {
                        // Both the number 1 and the string "1" count as success, because the text
                        // forms are compared.
                        if (resultStatusObj.ToString() == 1.ToString())
                        {
                            esDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
                            esDocument.message = "The data has been successfully uploaded.";
                        }
                        else
                        {
                            esDocument.resultStatus = WebResultConstants.RESULT_ERROR;
                            esDocument.message = "An error occurred whilst trying to upload the data. Error message: " + ((messageObj != null) ? messageObj : "no message given");
                        }
                    }
                    else
                    {
                        // Without a resultStatus key, the reply's message, or a fixed text,
                        // becomes the error message.
                        if (messageObj != null)
                        {
                            esDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_DATA;
                            esDocument.message = messageObj.ToString();
                        }
                        else
                        {
                            esDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_DATA;
                            esDocument.message = "Unable to understand the server response after uploading the data to the ESD data source.";
                        }
                    }
                }
                else
                {
                    // A non-JSON reply leaves the status at RESULT_ERROR_UNKNOWN.
                    esDocument.message = "Unable to understand the server response after uploading the data to the data source since its response was not in the JSON data format.";
                }
            }
            catch (WebException e)
            {
                esDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING;

                // A timeout reports the configured seconds; other web failures use the exception
                // text.
                if (e.Status == WebExceptionStatus.Timeout)
                {
                    esDocument.message = "The data import was aborted since it was taking too long for the data source to return a success response. Timed out after: " + dataSource.connectionTimeoutSeconds + " seconds";
                }
                else
                {
                    esDocument.message = e.Message;
                }
            }
            catch (Exception e)
            {
                esDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING;
                esDocument.message = e.Message;
            }
            finally
            {
                // Releases the request, response and reader on every path, success or failure.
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
                if (streamReader != null)
                {
                    streamReader.Close();
                    streamReader = null;
                }
                if (requestStream != null)
                {
                    requestStream = null;
                }
            }

            // Failures inside the try are returned in this document rather than thrown.
            return esDocument;
        }

        public ESDocument postCustomerAccountPayment(AdaptorGeneric1 adaptor, ESDocumentCustomerAccountPayment esDocumentCustomerAccountPayment, AdaptorDataMapping customerAccountPaymentImport)
        {
            // Same flow as postOrderSale. The "Customer Account Payment" label appears in the
            // initial message and the log entry.
            ESDocument esDocument = new ESDocument(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Payment", 105, "", DATA_SOURCE_INTERNAL_NAME));

            HttpWebRequest httpWebRequest = null;
            HttpWebResponse httpWebResponse = null;
            StreamReader streamReader = null;
            Stream requestStream = null;

            WebResultHTTPResponse responseObject = new WebResultHTTPResponse(10, "Unable to upload the ESD data to the data source.");

            // A wrong data source type throws to the caller here, because the cast is outside the
            // try.
            AdaptorDataSourceESD dataSource = (AdaptorDataSourceESD)customerAccountPaymentImport.adaptorDataSource;
            // The configured location must supply its own leading separator, since none is
            // inserted.
            string requestURL = dataSource.dataSourceHTTPProtocol + dataSource.dataSourceAddress + customerAccountPaymentImport.sourceURILocation;

            bool isGZipHeaderProvided = false;


            try
            {
                logConnectorMessage("Customer Account Payment", MESSAGE_TYPE_PRE_REQUEST, requestURL, 3, 0, MessageLogEvent.DEBUG);
                httpWebRequest = (HttpWebRequest)HttpWebRequest.Create(requestURL);
                httpWebRequest.ContentType = HTTP_HEADER_CONTENT_TYPE_JSON;
                httpWebRequest.Method = "POST";
                httpWebRequest.Timeout = dataSource.connectionTimeoutSeconds * 1000;
                httpWebRequest.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;

                WebHeaderCollection headers = httpWebRequest.Headers;

                bool isUserAgentHeaderProvided = false;
                // Parses header lines as the other post methods do. Content-Type and User-Agent go
                // to properties, and other lines go to headers.Add.
                string[] requestHeaders = dataSource.dataSourceRequestHeaders.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);

                if (requestHeaders.Length > 0)
                {

                    for (var i = 0; i < requestHeaders.Length; i++)
                    {
                        if (requestHeaders[i].Trim().ToUpper().StartsWith(HTTP_HEADER_CONTENT_TYPE_NAME.ToUpper()))
                        {
                            httpWebRequest.ContentType = requestHeaders[i].Trim().Substring(HTTP_HEADER_CONTENT_TYPE_NAME.Length).Trim();
                        }
                        else if (requestHeaders[i].Trim().ToUpper().StartsWith(HTTP_HEADER_USER_AGENT_NAME.ToUpper()))
                        {
                            httpWebRequest.UserAgent = requestHeaders[i].Trim().Substring(HTTP_HEADER_USER_AGENT_NAME.Length).Trim();
                            isUserAgentHeaderProvided = true;
                        }
                        else
                        {
                            headers.Add(requestHeaders[i]);
                        }

                        // Used to then change JSON writer to GZipped
                        if (requestHeaders[i].Trim().ToUpper() == HTTP_HEADER_CONTENT_ENCODING_GZIP.ToUpper())
                        {
                            // Turns on gzip compression of the body for an exact
                            // "Content-Encoding: gzip" line.
                            isGZipHeaderProvided = true;
                        }

                    }
                }

                if (!isUserAgentHeaderProvided)
                {
                    httpWebRequest.UserAgent = ConnectorHostConfig.CONNECTOR_HTTP_USER_AGENT;
                }

                // All headers are fixed from here on, because opening the request stream sends
                // them.
                using (StreamWriter requestStreamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                {
                    using (var memoryStream = new MemoryStream())
                    {
                        using (var streamWriter = new StreamWriter(memoryStream))
                        {
                            using (var jsonTextWriter = (JsonWriter)new JsonTextWriter(streamWriter))
                            {
                                var serializer = new JsonSerializer();
                                serializer.NullValueHandling = NullValueHandling.Ignore;
                                serializer.MissingMemberHandling = MissingMemberHandling.Ignore;

                                // Serializes the payment document with null properties omitted.
                                serializer.Serialize(jsonTextWriter, esDocumentCustomerAccountPayment);
                                jsonTextWriter.Flush();

                                if (isGZipHeaderProvided == true)
                                {
                                    using (var gzipStream = new GZipStream(httpWebRequest.GetRequestStream(), CompressionMode.Compress, false))
                                    {
                                        byte[] dataToCompress = memoryStream.ToArray();
                                        gzipStream.Write(dataToCompress, 0, dataToCompress.Length);
                                    }
                                }
                                else
                                {
                                    var memoryStreamReader = new StreamReader(memoryStream, Encoding.UTF8);
                                    String jsonString = Encoding.UTF8.GetString(memoryStream.ToArray());
                                    memoryStreamReader.Close();
                                    requestStreamWriter.Write(jsonString);
                                }
                            }
                        }
                    }

                    requestStreamWriter.Flush();
                    requestStreamWriter.Close();
                }

                // A non-success HTTP status throws WebException, so error replies are never parsed
                // as JSON.
                httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();

                streamReader = new StreamReader(httpWebResponse.GetResponseStream(), Encoding.UTF8);
                responseObject.responseBodyRaw = streamReader.ReadToEnd();

                if (responseObject.parseResponse("JSON"))
                {
                    JToken resultStatusObj = responseObject.getJSONresponse().SelectToken("resultStatus");
                    JToken messageObj = responseObject.getJSONresponse().SelectToken("message");

                    if (resultStatusObj != null)
                    {
                        // A resultStatus of 1, as a number or a string, is the only value treated
                        // as success.
                        if (resultStatusObj.ToString() == 1.ToString())
                        {
                            esDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
                            esDocument.message = "The data has been successfully uploaded.";
                        }
                        else
                        {
                            esDocument.resultStatus = WebResultConstants.RESULT_ERROR;
                            esDocument.message = "An error occurred whilst trying to upload the data. Error message: " + ((messageObj != null) ? messageObj : "no message given");
                        }
                    }
                    else
                    {
                        // With no resultStatus key, the status becomes
                        // RESULT_ERROR_CONNECTOR_INVALID_DATA whether or not a message is present.
                        if (messageObj != null)
                        {
                            esDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_DATA;
                            esDocument.message = messageObj.ToString();
                        }
                        else
                        {
                            esDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_DATA;
                            esDocument.message = "Unable to understand the server response after uploading the data to the ESD data source.";
                        }
                    }
                }
                else
                {
                    // The status stays RESULT_ERROR_UNKNOWN when the reply is not JSON.
                    esDocument.message = "Unable to understand the server response after uploading the data to the data source since its response was not in the JSON data format.";
                }
            }
            catch (WebException e)
            {
                esDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING;

                // Only timeouts get the message that reports the configured seconds.
                if (e.Status == WebExceptionStatus.Timeout)
                {
                    esDocument.message = "The data import was aborted since it was taking too long for the data source to return a success response. Timed out after: " + dataSource.connectionTimeoutSeconds + " seconds";
                }
                else
                {
                    esDocument.message = e.Message;
                }
            }
            catch (Exception e)
            {
                esDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING;
                esDocument.message = e.Message;
            }
            finally
            {
                // Cleanup runs whether the upload succeeded or failed.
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
                if (streamReader != null)
                {
                    streamReader.Close();
                    streamReader = null;
                }
                if (requestStream != null)
                {
                    requestStream = null;
                }
            }

            // For failures inside the try, the outcome is reported only through this document's
            // status and message.
            return esDocument;
        }

        public ESDocument postSupplierInvoice(AdaptorGeneric1 adaptor, ESDocumentSupplierInvoice esDocumentSupplierInvoice, AdaptorDataMapping SupplierInvoiceImport)
        {
            // Same flow as postOrderSale. The "Supplier Invoice" label appears in the initial
            // message and the log entry.
            ESDocument esDocument = new ESDocument(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Invoice", 105, "", DATA_SOURCE_INTERNAL_NAME));

            HttpWebRequest httpWebRequest = null;
            HttpWebResponse httpWebResponse = null;
            StreamReader streamReader = null;
            Stream requestStream = null;

            WebResultHTTPResponse responseObject = new WebResultHTTPResponse(10, "Unable to upload the ESD data to the data source.");

            // The cast is outside the try, so a data source of another type throws to the caller.
            AdaptorDataSourceESD dataSource = (AdaptorDataSourceESD)SupplierInvoiceImport.adaptorDataSource;
            // The location is appended directly after the address, with no slash inserted.
            string requestURL = dataSource.dataSourceHTTPProtocol + dataSource.dataSourceAddress + SupplierInvoiceImport.sourceURILocation;

            bool isGZipHeaderProvided = false;


            try
            {
                logConnectorMessage("Supplier Invoice", MESSAGE_TYPE_PRE_REQUEST, requestURL, 3, 0, MessageLogEvent.DEBUG);
                httpWebRequest = (HttpWebRequest)HttpWebRequest.Create(requestURL);
                httpWebRequest.ContentType = HTTP_HEADER_CONTENT_TYPE_JSON;
                httpWebRequest.Method = "POST";
                httpWebRequest.Timeout = dataSource.connectionTimeoutSeconds * 1000;
                httpWebRequest.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;

                WebHeaderCollection headers = httpWebRequest.Headers;

                bool isUserAgentHeaderProvided = false;
                // Parses header lines as the other post methods do. Null header text throws inside
                // the try and becomes RESULT_ERROR_CONNECTOR_PROCESSING.
                string[] requestHeaders = dataSource.dataSourceRequestHeaders.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);

                if (requestHeaders.Length > 0)
                {

                    for (var i = 0; i < requestHeaders.Length; i++)
                    {
                        if (requestHeaders[i].Trim().ToUpper().StartsWith(HTTP_HEADER_CONTENT_TYPE_NAME.ToUpper()))
                        {
                            httpWebRequest.ContentType = requestHeaders[i].Trim().Substring(HTTP_HEADER_CONTENT_TYPE_NAME.Length).Trim();
                        }
                        else if (requestHeaders[i].Trim().ToUpper().StartsWith(HTTP_HEADER_USER_AGENT_NAME.ToUpper()))
                        {
                            httpWebRequest.UserAgent = requestHeaders[i].Trim().Substring(HTTP_HEADER_USER_AGENT_NAME.Length).Trim();
                            isUserAgentHeaderProvided = true;
                        }
                        else
                        {
                            headers.Add(requestHeaders[i]);
                        }

                        // Used to then change JSON writer to GZipped
                        if (requestHeaders[i].Trim().ToUpper() == HTTP_HEADER_CONTENT_ENCODING_GZIP.ToUpper())
                        {
                            // An exact "Content-Encoding: gzip" line switches the body to the
                            // compressed branch.
                            isGZipHeaderProvided = true;
                        }

                    }
                }

                if (!isUserAgentHeaderProvided)
                {
                    httpWebRequest.UserAgent = ConnectorHostConfig.CONNECTOR_HTTP_USER_AGENT;
                }

                // Headers and properties must all be set by this point, because opening the
                // request stream sends them.
                using (StreamWriter requestStreamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                {
                    using (var memoryStream = new MemoryStream())
                    {
                        using (var streamWriter = new StreamWriter(memoryStream))
                        {
                            using (var jsonTextWriter = (JsonWriter)new JsonTextWriter(streamWriter))
                            {
                                var serializer = new JsonSerializer();
                                serializer.NullValueHandling = NullValueHandling.Ignore;
                                serializer.MissingMemberHandling = MissingMemberHandling.Ignore;

                                // Serializes the invoice with null properties omitted.
                                serializer.Serialize(jsonTextWriter, esDocumentSupplierInvoice);
                                jsonTextWriter.Flush();

                                if (isGZipHeaderProvided == true)
                                {
                                    using (var gzipStream = new GZipStream(httpWebRequest.GetRequestStream(), CompressionMode.Compress, false))
                                    {
                                        byte[] dataToCompress = memoryStream.ToArray();
                                        gzipStream.Write(dataToCompress, 0, dataToCompress.Length);
                                    }
                                }
                                else
                                {
                                    var memoryStreamReader = new StreamReader(memoryStream, Encoding.UTF8);
                                    String jsonString = Encoding.UTF8.GetString(memoryStream.ToArray());
                                    memoryStreamReader.Close();
                                    requestStreamWriter.Write(jsonString);
                                }
                            }
                        }
                    }

                    requestStreamWriter.Flush();
                    requestStreamWriter.Close();
                }

                // Requests the reply after the body is closed. HTTP error statuses throw
                // WebException into the first catch.
                httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();

                streamReader = new StreamReader(httpWebResponse.GetResponseStream(), Encoding.UTF8);
                responseObject.responseBodyRaw = streamReader.ReadToEnd();

                if (responseObject.parseResponse("JSON"))
                {
                    JToken resultStatusObj = responseObject.getJSONresponse().SelectToken("resultStatus");
                    JToken messageObj = responseObject.getJSONresponse().SelectToken("message");

                    if (resultStatusObj != null)
                    {
                        // A numeric 1 and the string "1" both give RESULT_SUCCESS; any other value
                        // gives RESULT_ERROR.
                        if (resultStatusObj.ToString() == 1.ToString())
                        {
                            esDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
                            esDocument.message = "The data has been successfully uploaded.";
                        }
                        else
                        {
                            esDocument.resultStatus = WebResultConstants.RESULT_ERROR;
                            esDocument.message = "An error occurred whilst trying to upload the data. Error message: " + ((messageObj != null) ? messageObj : "no message given");
                        }
                    }
                    else
                    {
                        // A reply with no resultStatus key is treated as invalid data, and its
                        // message is passed through when present.
                        if (messageObj != null)
                        {
                            esDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_DATA;
                            esDocument.message = messageObj.ToString();
                        }
                        else
                        {
                            esDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_DATA;
                            esDocument.message = "Unable to understand the server response after uploading the data to the ESD data source.";
                        }
                    }
                }
                else
                {
                    // A non-JSON reply changes only the message, so the status remains
                    // RESULT_ERROR_UNKNOWN.
                    esDocument.message = "Unable to understand the server response after uploading the data to the data source since its response was not in the JSON data format.";
                }
            }
            catch (WebException e)
            {
                esDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING;

                // A timeout reports the configured seconds; other web failures use the exception
                // text.
                if (e.Status == WebExceptionStatus.Timeout)
                {
                    esDocument.message = "The data import was aborted since it was taking too long for the data source to return a success response. Timed out after: " + dataSource.connectionTimeoutSeconds + " seconds";
                }
                else
                {
                    esDocument.message = e.Message;
                }
            }
            catch (Exception e)
            {
                esDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING;
                esDocument.message = e.Message;
            }
            finally
            {
                // Releases the request, response and reader whether or not the upload succeeded.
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
                if (streamReader != null)
                {
                    streamReader.Close();
                    streamReader = null;
                }
                if (requestStream != null)
                {
                    requestStream = null;
                }
            }

            // For failures inside the try, the caller gets a document with a status and message
            // rather than an exception.
            return esDocument;
        }

        //==========================================================================================
        // Message logging methods
        //==========================================================================================
        public void logConnectorMessage(string dataMappingTypeLabel, int messageType, string requestURL, int resultStatus, int dataRecordsLength, string messageLogEventType)
        {
            // The message type selects a single log entry: pre-request, post-request or success.
            // Any other code writes nothing.
            if (messageType == MESSAGE_TYPE_PRE_REQUEST)
            {
                // The request URL goes in the detail line, and the label names the mapping whose
                // data is being fetched.
                MessageLogEvent.addMessage(DATA_SOURCE_INTERNAL_NAME, "Requesting " + dataMappingTypeLabel + " data from Ecommerce Standards Document Data Source", "GET Request URL: " + requestURL, messageLogEventType);
            }
            else if (messageType == MESSAGE_TYPE_POST_REQUEST)
            {
                // Uses the same detail line as the pre-request entry, so the two entries can be
                // paired by URL in the log.
                MessageLogEvent.addMessage(DATA_SOURCE_INTERNAL_NAME, "Response received from " + dataMappingTypeLabel + " data from Ecommerce Standards Document Data Source", "GET Request URL: " + requestURL, messageLogEventType);
            }
            else if (messageType == MESSAGE_TYPE_REQUEST_SUCCESS)
            {
                // Only this branch reports resultStatus and dataRecordsLength; the other branches
                // ignore both arguments.
                MessageLogEvent.addMessage(DATA_SOURCE_INTERNAL_NAME, dataMappingTypeLabel + "Ecommerce Standards Document has been obtained from the data source.", "Result Status: " + resultStatus + " Records: " + dataRecordsLength, messageLogEventType);
            }
        }

    }
    //------------------------------------------------------------------------------------------
    
}
