using ConnectorLibrary;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml;

namespace AdaptorGeneric1
{
    /// <summary>
    /// Data Source Type Class - CUSTOMIZATIONS: NO CUSTOMIZATIONS - WEB SERVICE JSON CLASS
    /// </summary>
    public partial class AdaptorDataSourceTypeWSJSONDataImporter
    {
        /// <summary>
        /// Represents the internal data source type name
        /// </summary>
        public static string DATA_SOURCE_INTERNAL_NAME = "WSJSON";

        /// <summary>
        /// Unix epoch in UTC.
        /// </summary>
        public static DateTime epochDateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Joins the keys in the dictionary's enumeration order, comma-separated with no spaces,
        /// quoting or escaping. For keys Id and Name the result is "Id,Name"; an empty dictionary
        /// gives "".
        /// </summary>
        public static string generateColumnList(Dictionary<string, string[]> columnDictionary)
        {
            string columnList = "";
            string columnDelimiter = "";

            foreach (var column in columnDictionary)
            {
                columnList += columnDelimiter + column.Key;
                columnDelimiter = ",";
            }

            return columnList;
        }


        // ~  Web Service Access Methods  ~

        // Import Data Into Web Service
        private static WebResultHTTPResponse importDataIntoWebService(AdaptorGeneric1 adaptor, AdaptorDataSourceWSJSON dataSource, string dataSourceDataType, string requestURL, string dataSourceSessionID, string dataMappingLabel, string requestContent, string dataRequestHeaders, string expectedResponseRegex, string requestMethod, string paginatorIdentifierJSONPath, int pageNumber, out string pageIdentifier)
        {
            WebResultHTTPResponse wr = new WebResultHTTPResponse(WebResultConstants.RESULT_ERROR_UNKNOWN, "Unable to upload the ESD data to the data source.");
            HttpWebRequest httpRequest = null;
            HttpWebResponse httpResponse = null;
            StreamReader httpReader = null;
            Stream dataStream = null;

            bool isGZIPUploadData = false;

            // Set default data source URL
            string requestURLCompiled = requestURL;

            // Set default request headers
            string requestHeaders = "";

            // Set default request data content
            string requestContentCompiled = "";

            // Set the default page identifier response
            pageIdentifier = "";

            // pageIdentifier is assigned before this block, so on any failure below, including a
            // thrown exception, the caller gets an empty page identifier.
            try
            {
                // Output the message to the client connector host
                Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, dataMappingLabel, 108, "Attempting to upload data to the web service: " + requestURL.Replace(AdaptorDataSourceTypeWSJSONDataImporter.DATA_SOURCE_SESSION_HOOK_NAME, dataSourceSessionID), AdaptorDataSourceTypeWSJSONDataImporter.DATA_SOURCE_INTERNAL_NAME);

                // Get JSON Request Parameters
                JObject requestParams = UtilsDataParserWebServiceJSON.getRequestParams();

                // Replace the data source hook for the session id
                requestURLCompiled = UtilsDataParserWebServiceJSON.evaluateJSONExpression(requestURL.Replace(AdaptorDataSourceTypeWSJSONDataImporter.DATA_SOURCE_SESSION_HOOK_NAME, dataSourceSessionID), requestParams, 0, 0, 1);

                Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, dataMappingLabel, 108, "Request URL: " + requestURLCompiled, AdaptorDataSourceTypeWSJSONDataImporter.DATA_SOURCE_INTERNAL_NAME);

                // Add the request URL to the request parameters
                requestParams.Add("request_url", requestURLCompiled);
                // Records the trimmed, upper-cased method exactly as configured, even a value the
                // switch below does not know and sends as POST.
                requestParams.Add("request_http_method", requestMethod.Trim().ToUpper());

                // Create the request
                httpRequest = (HttpWebRequest)WebRequest.Create(requestURLCompiled);
                // Timeout is in milliseconds; 30 configured seconds become 30000.
                httpRequest.Timeout = dataSource.connectionTimeoutSeconds * 1000;

                // Set request headers for decompression
                httpRequest.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;

                // Set the web headers
                WebHeaderCollection webHeaders = httpRequest.Headers;

                // Get the request headers
                requestHeaders = (!string.IsNullOrEmpty(dataSource.dataSourceRequestHeaders) ? dataSource.dataSourceRequestHeaders + "\n" : "") + dataRequestHeaders;

                // Replace the data source hook for the session id in the request headers
                requestHeaders = UtilsDataParserWebServiceJSON.evaluateJSONExpression(requestHeaders.Replace(AdaptorDataSourceTypeWSJSONDataImporter.DATA_SOURCE_SESSION_HOOK_NAME, dataSourceSessionID), requestParams, 0, 0, 1);

                Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, dataMappingLabel, 108, "Request Headers:\n\n" + requestHeaders, AdaptorDataSourceTypeWSJSONDataImporter.DATA_SOURCE_INTERNAL_NAME);

                // Define a variable to indicate if the content-type header was found in the header request list
                bool contentTypeHeaderFound = false;

                // Define a variable to indicate if the user-agent header was found in the header request list
                bool userAgentHeaderFound = false;

                // Split the request headers by new lines
                string[] requestHeaderLines = requestHeaders.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);

                if (requestHeaderLines.Length > 0)
                {
                    // Itemize the additional request headers
                    for (int dataRequestHeadersPos = 0; dataRequestHeadersPos < requestHeaderLines.Length; dataRequestHeadersPos++)
                    {
                        // A matching line only turns on gzip for the request body; it still falls
                        // through to the checks below and is also sent as an ordinary header.
                        if (requestHeaderLines[dataRequestHeadersPos].Trim().ToUpper() == AdaptorDataSourceTypeWSJSONDataImporter.HTTP_HEADER_CONTENT_ENCODING_GZIP.ToUpper())
                        {
                            isGZIPUploadData = true;
                        }

                        // Check if a content type header was found
                        if (requestHeaderLines[dataRequestHeadersPos].Trim().ToUpper().StartsWith(HTTP_HEADER_CONTENT_TYPE_NAME.ToUpper()))
                        {
                            // Content type, user agent and accept are restricted headers on
                            // HttpWebRequest and must be set through their properties, because
                            // adding them to Headers throws. When several lines match the same
                            // header, the last one wins.
                            httpRequest.ContentType = requestHeaderLines[dataRequestHeadersPos].Trim().Substring(HTTP_HEADER_CONTENT_TYPE_NAME.Length).Trim();

                            contentTypeHeaderFound = true;
                        }
                        else if (requestHeaderLines[dataRequestHeadersPos].Trim().ToUpper().StartsWith(HTTP_HEADER_USER_AGENT_NAME.ToUpper())) // Check if a user agent header is supplied
                        {
                            httpRequest.UserAgent = requestHeaderLines[dataRequestHeadersPos].Trim().Substring(HTTP_HEADER_USER_AGENT_NAME.Length).Trim();

                            userAgentHeaderFound = true;
                        }
                        else if (requestHeaderLines[dataRequestHeadersPos].Trim().ToUpper().StartsWith(HTTP_HEADER_ACCEPT.ToUpper())) // Accept format request header found
                        {
                            httpRequest.Accept = requestHeaderLines[dataRequestHeadersPos].Trim().Substring(HTTP_HEADER_ACCEPT.Length).Trim();
                        }
                        else // Default Request Headers
                        {
                            // Headers.Add expects a "name: value" line; a line without a colon, or
                            // one naming another restricted header, throws and ends in the general
                            // catch below.
                            webHeaders.Add(requestHeaderLines[dataRequestHeadersPos].Replace(AdaptorDataSourceTypeWSJSONDataImporter.DATA_SOURCE_SESSION_HOOK_NAME, dataSourceSessionID));
                        }
                    }
                }

                // Check if the content type was not found in the data request headers
                if (!contentTypeHeaderFound)
                {
                    // Check if the data source data type is XML
                    if (dataSourceDataType == "XML") // XML
                    {
                        httpRequest.ContentType = AdaptorDataSourceTypeWSJSONDataImporter.HTTP_HEADER_CONTENT_TYPE_XML;
                    }
                    else if (dataSourceDataType == "CSV") // Delimited
                    {
                        httpRequest.ContentType = AdaptorDataSourceTypeWSJSONDataImporter.HTTP_HEADER_CONTENT_TYPE_CSV;
                    }
                    else // Default - JSON
                    {
                        httpRequest.ContentType = AdaptorDataSourceTypeWSJSONDataImporter.HTTP_HEADER_CONTENT_TYPE_JSON;
                    }
                }

                // Check if the user agent was not found in the data request headers
                if (!userAgentHeaderFound)
                {
                    // Set the default user agent string
                    httpRequest.UserAgent = ConnectorHostConfig.CONNECTOR_HTTP_USER_AGENT;
                }

                // Set the default request method type to POST
                httpRequest.Method = "POST";

                // Check if a different request method was supplied
                switch (requestMethod.Trim().ToUpper()) // Check the method
                {
                    // Any value other than PUT, DELETE or GET, including an empty one, leaves the
                    // method as POST.
                    case "PUT": // Put
                        httpRequest.Method = "PUT";
                        break;
                    case "DELETE": // Delete
                        httpRequest.Method = "DELETE";
                        break;
                    case "GET": // Get
                        httpRequest.Method = "GET";
                        break;
                }

                // Check if this is not a get request and upload the request content
                if (httpRequest.Method != "GET")
                {
                    // Send in the body for the request
                    using (StreamWriter requestWriter = new StreamWriter(httpRequest.GetRequestStream()))
                    {
                        // Create a memory stream
                        using (MemoryStream ms = new MemoryStream())
                        {
                            // Create a buffer
                            using (StreamWriter msWriter = new StreamWriter(ms))
                            {
                                // Replace the data source hook for the session id
                                requestContentCompiled = UtilsDataParserWebServiceJSON.evaluateJSONExpression(requestContent, requestParams, 0, 0, 1);

                                Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, dataMappingLabel, 108, "Request Content:\n\n" + requestContentCompiled, AdaptorDataSourceTypeWSJSONDataImporter.DATA_SOURCE_INTERNAL_NAME);

                                // Write the buffer to the stream
                                msWriter.Write(requestContentCompiled);

                                // Check if the gzip compression option was set
                                if (isGZIPUploadData) // Gzip
                                {
                                    // Create a GZip stream wrapper
                                    using (GZipStream gzipStream = new GZipStream(httpRequest.GetRequestStream(), CompressionMode.Compress, false))
                                    {
                                        // StreamWriter buffers its output, so it must be flushed
                                        // before ToArray; without this the memory stream can be
                                        // empty or short and a truncated body gets compressed.
                                        msWriter.Flush();

                                        // Get the memory stream as an array
                                        byte[] buffer = ms.ToArray();

                                        // Write the data stream to the gzip stream
                                        gzipStream.Write(buffer, 0, buffer.Length);
                                    }
                                }
                                else // Default
                                {
                                    // Without gzip the text goes straight to the request stream;
                                    // StreamWriter encodes it as UTF-8 without a byte order mark.
                                    requestWriter.Write(requestContentCompiled);
                                }
                            }
                        }

                        requestWriter.Flush();
                        requestWriter.Close();
                    }
                }

                // Attempt to get the response from the server
                httpResponse = (HttpWebResponse)httpRequest.GetResponse();

                // Get the HTTP response code
                HttpStatusCode responseCode = httpResponse.StatusCode;

                Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, dataMappingLabel, 108, "Data attempted to be sent via HTTP to data source. Response Code: " + responseCode, AdaptorDataSourceTypeWSJSONDataImporter.DATA_SOURCE_INTERNAL_NAME);

                // GetResponse throws a WebException for error status codes, so those reach the
                // WebException handler. Any other status that does not throw, such as 204, leaves
                // the result at the unknown error it was created with.
                if (responseCode == HttpStatusCode.OK || responseCode == HttpStatusCode.Accepted || responseCode == HttpStatusCode.Created || responseCode == HttpStatusCode.Found) // Successful response
                {
                    // Check if an expected response regular expression was supplied
                    if (!string.IsNullOrWhiteSpace(expectedResponseRegex)) // Regular expression supplied
                    {
                        // Regex.Match is unanchored, so the check passes if the pattern occurs
                        // anywhere in the body; an invalid pattern throws and is reported by the
                        // general catch.
                        Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, dataMappingLabel, 108, "Attempting to check if the response from the data source contains successful response body data. Regular Expression: " + expectedResponseRegex, AdaptorDataSourceTypeWSJSONDataImporter.DATA_SOURCE_INTERNAL_NAME);

                        // Create an input stream reader for the HTTP response
                        httpReader = new StreamReader(httpResponse.GetResponseStream(), System.Text.UTF8Encoding.UTF8);

                        // Read the raw response body
                        wr.responseBodyRaw = httpReader.ReadToEnd();

                        // Check if the regular expression matches anything in the response body
                        Regex rx = new Regex(expectedResponseRegex);

                        //Match instance
                        Match mx = rx.Match(wr.responseBodyRaw);

                        if (mx.Success) // The response data matched the regular expression
                        {
                            wr.resultStatus = WebResultConstants.RESULT_SUCCESS;
                        }
                        else // The response data did not match the regular expression
                        {
                            wr.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING;

                            wr.message = Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, dataMappingLabel, 104, "The response returned from the data source does not match the expected response. Response data: " + wr.responseBodyRaw + " Matching Regular Expression: " + expectedResponseRegex, AdaptorDataSourceTypeWSJSONDataImporter.DATA_SOURCE_INTERNAL_NAME);
                        }
                    }
                    else // No regular expression
                    {
                        wr.resultStatus = WebResultConstants.RESULT_SUCCESS;
                    }
                }

                // Do not check the page identifier if no paginator path was supplied
                if (!string.IsNullOrWhiteSpace(paginatorIdentifierJSONPath))
                {
                    // Check if the response was not already stored
                    if (string.IsNullOrWhiteSpace(expectedResponseRegex))
                    {
                        // Create an input stream reader for the HTTP response
                        httpReader = new StreamReader(httpResponse.GetResponseStream(), System.Text.UTF8Encoding.UTF8);

                        // Read the raw response body
                        wr.responseBodyRaw = httpReader.ReadToEnd();
                    }

                    // Check if there is a response and convert XML to JSON
                    if (!string.IsNullOrWhiteSpace(wr.responseBodyRaw))
                    {
                        // Check the data source data type
                        if (dataSource.dataSourceDataType == "XML")
                        {
                            // Convert the XML response to JSON
                            XmlDocument xmlDocument = new XmlDocument();

                            // Paging is attempted whatever the status check above decided, and the
                            // response format here follows dataSource.dataSourceDataType, not the
                            // dataSourceDataType argument used for the default content type. The
                            // body is replaced by its JSON serialization, so the paginator path
                            // must address the converted shape and callers get JSON rather than
                            // the original XML in responseBodyRaw.
                            try
                            {
                                // Parse the XML response
                                xmlDocument.LoadXml(wr.responseBodyRaw);

                                // Set the response to serialize the XML into JSON
                                wr.responseBodyRaw = Newtonsoft.Json.JsonConvert.SerializeXmlNode(xmlDocument);

                                // Parse the JSON response
                                if (wr.parseResponse("JSON"))
                                {
                                    // Try and find the paginator record value
                                    pageIdentifier = UtilsDataParserWebServiceJSON.getRecordFieldValueString(UtilsDataParserWebServiceJSON.evaluateJSONExpression(AdaptorDataSourceTypeWSJSONDataExporter.replaceDataExportMappingHooks(paginatorIdentifierJSONPath, 0, pageNumber, null, null, null, ""), requestParams, 0, 0, pageNumber), wr.getJSONresponse(), 0, 0, pageNumber);
                                }
                                else // Unable to parse
                                {
                                    // A failed parse leaves pageIdentifier empty and marks the
                                    // result as a processing error even if the status check above
                                    // succeeded.
                                    wr.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;

                                    wr.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, dataMappingLabel, 4, "Invalid data returned that was not it the JSON format.");
                                }
                            }
                            catch (Exception err)
                            {
                                wr.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                wr.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, dataMappingLabel, 4, "Unable to convert response XML data into JSON. Error: " + err.Message);
                            }
                        }
                        else if (dataSource.dataSourceDataType == "CSV") // Delimited data type
                        {
                            // Declare the data headers
                            string[] csvDataHeaders = null;

                            // Declare the data records
                            JToken csvDataRecords;

                            string errorMessage = "";

                            // Delimiters come from the data source settings with control-character
                            // names replaced, and the first row is a header only when
                            // dataRowFirstIsHeader is exactly "Y". The paginator path is evaluated
                            // against the parsed records, not the raw text.
                            try
                            {
                                // Parse the CSV text data response to JSON
                                if (UtilsDataParserTextFile.tryParseTextFileToJSON("", wr.responseBodyRaw, false,
                                   UtilsDataParserTextFile.replaceControlChars(dataSource.dataRowDelimiter),
                                   UtilsDataParserTextFile.replaceControlChars(dataSource.dataFieldDelimiter),
                                   UtilsDataParserTextFile.replaceControlChars(dataSource.dataFieldEnclosingCharacter),
                                   UtilsDataParserTextFile.replaceControlChars(dataSource.dataFieldEscapingCharacter),
                                   (dataSource.dataRowFirstIsHeader == "Y"), new string[0], out csvDataHeaders, out csvDataRecords, out errorMessage))
                                {
                                    // Try and find the paginator record value
                                    pageIdentifier = UtilsDataParserWebServiceJSON.getRecordFieldValueString(UtilsDataParserWebServiceJSON.evaluateJSONExpression(AdaptorDataSourceTypeWSJSONDataExporter.replaceDataExportMappingHooks(paginatorIdentifierJSONPath, 0, pageNumber, null, null, null, ""), requestParams, 0, 0, pageNumber), csvDataRecords, 0, 0, pageNumber);
                                }
                                else // Unable to parse
                                {
                                    wr.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;

                                    wr.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, dataMappingLabel, 4, "Invalid data returned from API that was not it the JSON format. Error: " + errorMessage);
                                }

                            }
                            catch (Exception err)
                            {
                                wr.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                wr.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, dataMappingLabel, 4, "Unable to convert CSV text data into JSON. Error: " + err.Message);
                            }
                        }
                        else // Parse the response as JSON
                        {
                            // Parse the JSON response
                            if (wr.parseResponse("JSON"))
                            {
                                // Try and find the paginator record value
                                pageIdentifier = UtilsDataParserWebServiceJSON.getRecordFieldValueString(UtilsDataParserWebServiceJSON.evaluateJSONExpression(AdaptorDataSourceTypeWSJSONDataExporter.replaceDataExportMappingHooks(paginatorIdentifierJSONPath, 0, pageNumber, null, null, null, ""), requestParams, 0, 0, pageNumber), wr.getJSONresponse(), 0, 0, pageNumber);
                            }
                            else // Unable to parse
                            {
                                wr.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;

                                wr.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, dataMappingLabel, 4, "Invalid data returned from API that was not it the JSON format.");
                            }
                        }
                    }
                }
            }
            catch (WebException wex)
            {
                // Create a variable to hold the API call response body
                string wexResponseBody = "";

                // Reached for timeouts and for error status codes, which GetResponse reports by
                // throwing.
                wr.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING;

                if (wex.Status == WebExceptionStatus.Timeout) // Timeout
                {
                    wr.message = "The data import was aborted since it was taking too long for the data source to return a success response. Timed out after: " + dataSource.connectionTimeoutSeconds + " seconds";
                }
                else // Default
                {
                    wr.message = wex.Message;

                    // Get the response error
                    if (wex.Response != null)
                    {
                        // The error body is read only for the log below; wr.message keeps the
                        // exception text and responseBodyRaw is not set.
                        Stream requestResponseStream = wex.Response.GetResponseStream();

                        using (StreamReader readWebResponse = new StreamReader(requestResponseStream))
                        {
                            wexResponseBody = readWebResponse.ReadToEnd();
                        }
                    }
                }

                Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, dataMappingLabel, 104, "An error occurred while trying to import data to the data source web service. Error: " + wr.message + " Response Body:\n\n" + wexResponseBody, AdaptorDataSourceTypeWSJSONDataImporter.DATA_SOURCE_INTERNAL_NAME);
            }
            catch (Exception err)
            {
                // Covers failures such as a malformed header line or an invalid response pattern,
                // as well as anything thrown before the request is sent.
                wr.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING;
                wr.message = Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, dataMappingLabel, 104, "An error occurred while trying to import data to the data source web service. Error: " + err.Message, AdaptorDataSourceTypeWSJSONDataImporter.DATA_SOURCE_INTERNAL_NAME);
            }
            finally
            {
                // Clean up HTTP Prototcol Connection
                if (httpRequest != null)
                {
                    // Runs on every path, so the request and response are released after success
                    // as well as failure.
                    httpRequest.Abort();
                    httpRequest = null;
                }

                // Clean up HTTP Prototcol Connection
                if (httpResponse != null)
                {
                    httpResponse.Close();
                    httpResponse = null;
                }

                // Clean up HTTP Prototcol Connection
                if (httpReader != null)
                {
                    httpReader.Close();
                    httpReader = null;
                }

                // Clean up memory stream
                if (dataStream != null)
                {
                    dataStream = null;
                }
            }

            return wr;
        }

        // Replace the paging and last key record hooks within the text value
        private static string replaceDataExportMappingHooks(string textValue, int recordsPerPage, int pageNumber, string lastKeyRecordID, string lastKeyRecordID2, string lastKeyRecordID3)
        {
            // pageNumber is 1-based: with recordsPerPage 50 and pageNumber 3, pageOffset is 100
            // and pageIndex is 2. A null key record ID becomes an empty string in all three of its
            // forms, and the URL form uses form encoding, so "a b" becomes "a+b". Replacements run
            // in sequence, so a substituted value that itself contains a later hook is replaced
            // too.
            return textValue.Replace("{recordsPerPage}", recordsPerPage.ToString())
                .Replace("{pageOffset}", ((pageNumber - 1) * recordsPerPage).ToString())
                .Replace("{pageNumber}", pageNumber.ToString())
                .Replace("{pageIndex}", (pageNumber - 1).ToString())
                .Replace("{lastKeyRecordID}", lastKeyRecordID != null ? lastKeyRecordID : "")
                .Replace("{lastKeyRecordIDURL}", lastKeyRecordID != null ? HttpUtility.UrlEncode(lastKeyRecordID) : "")
                .Replace("{lastKeyRecordIDXML}", lastKeyRecordID != null ? HttpUtility.HtmlEncode(lastKeyRecordID) : "")
                .Replace("{lastKeyRecordID2}", lastKeyRecordID2 != null ? lastKeyRecordID2 : "")
                .Replace("{lastKeyRecordID2URL}", lastKeyRecordID2 != null ? HttpUtility.UrlEncode(lastKeyRecordID2) : "")
                .Replace("{lastKeyRecordID2XML}", lastKeyRecordID2 != null ? HttpUtility.HtmlEncode(lastKeyRecordID2) : "")
                .Replace("{lastKeyRecordID3}", lastKeyRecordID3 != null ? lastKeyRecordID3 : "")
                .Replace("{lastKeyRecordID3URL}", lastKeyRecordID3 != null ? HttpUtility.UrlEncode(lastKeyRecordID3) : "")
                .Replace("{lastKeyRecordID3XML}", lastKeyRecordID3 != null ? HttpUtility.HtmlEncode(lastKeyRecordID3) : "");
        }

        // Get field mapping position
        private static int getFieldMappingPos(Dictionary<string, string[]> dataFieldMappings, string sourceFieldName)
        {
            // Returns -1 when the field is not mapped. Otherwise element 1 of the mapping array
            // holds the position as text; a non-numeric value throws, and so does an array shorter
            // than two elements.
            int returnValue = -1;

            if (dataFieldMappings.ContainsKey(sourceFieldName)) // The source field is mapped
            {
                returnValue = Convert.ToInt32(dataFieldMappings[sourceFieldName][1]);
            }

            return returnValue;
        }

        /// <summary>
        /// Returns the value that was added. An unmapped field, or a dataType outside 0 to 4, keeps
        /// the supplied defaultValue.
        /// </summary>
        private static object addDataRecordFieldToImportFieldList(string fieldName, int dataType, string defaultValue, ref List<DataMappingImportField> recordFields, AdaptorDataMapping adaptorDataMapping, JToken dataRecord, int recordIndex)
        {
            // Check if the field is mapped to the document object
            if (adaptorDataMapping.exportFieldMap.ContainsKey(fieldName)) // Mapped field
            {
                switch (dataType)
                {
                    case 0: // String data type

                        // Backslashes are escaped first so the ones added for quotes are not
                        // doubled, and carriage returns are dropped. For a"b\c the stored value is
                        // a\"b\\c.
                        defaultValue = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField(fieldName), dataRecord, recordIndex).Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n").Replace("\t", "\\t").Replace("\r", "");
                        break;

                    case 4: // Product category tree data type

                        // Unlike the string case, this value is added without escaping.
                        defaultValue = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField(fieldName), dataRecord, recordIndex);
                        break;

                    case 1: // Integer data type

                        defaultValue = UtilsDataParserWebServiceJSON.getRecordFieldValueInt(adaptorDataMapping.getDataMappingSourceField(fieldName), dataRecord, recordIndex).ToString();
                        break;

                    case 2: // Long data type

                        defaultValue = UtilsDataParserWebServiceJSON.getRecordFieldValueLong(adaptorDataMapping.getDataMappingSourceField(fieldName), dataRecord, recordIndex).ToString();
                        break;

                    case 3: // Decimal data type

                        // ToString uses the current culture, so the decimal separator follows the
                        // machine's settings.
                        defaultValue = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField(fieldName), dataRecord, recordIndex, decimal.Zero).ToString();
                        break;
                }
            }

            // Add the field to the import field fist
            DataMappingImportField newField = new DataMappingImportField(fieldName, defaultValue);
            recordFields.Add(newField);

            return defaultValue;
        }

        /// <summary>
        /// Dates are milliseconds since the Unix epoch in UTC, and zero means no bound on that
        /// side. Both bounds are inclusive, and the clause begins with " and " so it can be
        /// appended to an existing filter; with both dates zero it is empty.
        /// </summary>
        public static string setRecordDateClause(long beginDate, long endDate, string columnName)
        {
            string dateClause = "";

            DateTime epoch = DateTime.SpecifyKind(new DateTime(1970, 1, 1), DateTimeKind.Utc);

            if (beginDate != 0 && endDate != 0) // Both begin and end dates found
            {
                DateTime beginDateTime = epoch.AddMilliseconds(beginDate);
                DateTime endDateTime = epoch.AddMilliseconds(endDate);

                // The format drops milliseconds; 86400000 gives datetime'1970-01-02T00:00:00'.
                dateClause = " and " + columnName + " ge datetime'" + beginDateTime.ToString("yyyy-MM-ddTHH:mm:ss") + "' and " + columnName + " le datetime'" + endDateTime.ToString("yyyy-MM-ddTHH:mm:ss") + "'";
            }
            else if (beginDate != 0) // Begin only
            {
                DateTime beginDateTime = epoch.AddMilliseconds(beginDate);

                dateClause = " and " + columnName + " ge datetime'" + beginDateTime.ToString("yyyy-MM-ddTHH:mm:ss") + "'";
            }
            else if (endDate != 0) // End date only
            {
                DateTime endDateTime = epoch.AddMilliseconds(endDate);

                dateClause = " and " + columnName + " le datetime'" + endDateTime.ToString("yyyy-MM-ddTHH:mm:ss") + "'";
            }

            return dateClause;
        }

        private static string[] getRecordSetPaths(string recordSetPath, JObject requestParams, int pageNumber)
        {
            // The path is evaluated first, then split on the literal marker; "a--UNION--b" gives
            // ["a","b"], and a path without the marker gives a single element.
            return Regex.Split(UtilsDataParserWebServiceJSON.evaluateJSONExpression(recordSetPath, requestParams, 0, 0, pageNumber), "--UNION--");
        }

        private static string[] getDataImportRequests(string requestData)
        {
            // Text without the marker comes back as a one-element array holding the whole string;
            // consecutive markers yield empty entries.
            string[] dataRequests = Regex.Split(requestData, "==DATA-REQUEST==");

            return dataRequests;
        }
    }
}
