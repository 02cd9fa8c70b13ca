using ConnectorLibrary;
using EcommerceStandardsDocuments;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using static ConnectorLibrary.WebResult;

namespace AdaptorGeneric1
{

    /*
	 * This class exports data from an AdaptorDataSourceTypeWSJSON data source.
	 */
    public partial class AdaptorDataSourceTypeWSJSONDataExporter
    {

        /**
		 * Gets the export data from the web service data source. 
		 */
        private static WebResultHTTPResponse getExportDataFromWebService(AdaptorGeneric1 adaptor, AdaptorDataSourceWSJSON dataSource, String requestURL, String dataSourceSessionID, String dataMappingLabel, String requestContent, String dataRequestHeaders, String expectedResponseRegex, String requestMethod, String responseDataFilePath, Int32 pageNumber, JObject intialRequestParams, out List<JToken> jsonDataDocuments, out JObject requestParams)
        {
            // Set default result status values...

            jsonDataDocuments = new List<JToken>();

            // The result starts as an unknown error with an empty message, and each route
            // overwrites it; an HTTP status outside the handled set, such as 206 Partial Content,
            // leaves it this way with no documents returned.
            WebResultHTTPResponse webRequestResult = new WebResultHTTPResponse(WebResultConstants.RESULT_ERROR_UNKNOWN, "");

            // A fresh parameter set is built first, so requestParams is never null for the rest of
            // the method even when intialRequestParams is null; it is also the out value the
            // caller receives, including the request_url and request_http_method entries added on
            // the HTTP route.
            requestParams = ConnectorLibrary.UtilsDataParserWebServiceJSON.getRequestParams();

            // Values from an earlier call, such as the previous page's request, are layered over
            // the fresh set so expressions can keep referring to them.
            if (intialRequestParams != null)
            {

                // Set each request parameter to what is passed in, so it 
                // can be reused, skip over the values that shouldn't be 
                // applied more than once...

                foreach (var key in intialRequestParams.Properties().Select(p => p.Name).ToList())
                {

                    // The nonce and datetimenow_utc_unix entries are skipped, so those two keep
                    // whatever the fresh set from getRequestParams gave them instead of the
                    // caller's earlier values; every other key, including a request_url left by an
                    // earlier call, is copied over.
                    if (key != "nonce" && key != "datetimenow_utc_unix")
                    {

                        requestParams[key] = intialRequestParams[key];

                    }

                }

            }

            if (requestURL.StartsWith("file:///"))
            {

                // For a file handler, grab the incoming parameters, and use 
                // them to get the list of files that should be encompassed in 
                // this request...

                Boolean checkDataLockFile = true;
                // Both values are overwritten by getExportDataLocalFileList, which assigns its out
                // parameters before it lists the files.
                JObject fileRequestParams = new JObject();

                // The file list is built from the URL with its prefix removed, and the local-file
                // reader receives the separate copy of the parameters, fileRequestParams, rather
                // than requestParams. No try surrounds these two calls, so an exception from the
                // directory listing leaves this method and reaches its caller.
                String[] filesList = getExportDataLocalFileList(requestURL, requestParams, out fileRequestParams, out checkDataLockFile);

                // Whatever status, message and documents getExportDataFromLocalFile produces are
                // returned unchanged by this method.
                webRequestResult = getExportDataFromLocalFile(adaptor, dataSource, filesList, dataMappingLabel, out jsonDataDocuments, fileRequestParams, checkDataLockFile);

            }
            else if (requestURL.StartsWith("content-body:///"))
            {

                // For data content contained as the request body, the 
                // content will be in the requestContent parameter...

                webRequestResult = getExportDataFromContentBody(adaptor, dataSource, requestContent, dataMappingLabel, out jsonDataDocuments, requestParams);

            }
            else
            {

                // Data is to be retrieved the data source web service, 
                // process the service request and handle any web exceptions 
                // that occur, such as timeouts, etc...

                try
                {

                    // These are declared outside the inner try so the finally block can release
                    // whichever of them were created before a failure.
                    HttpWebRequest request = null;
                    HttpWebResponse response = null;
                    HttpStatusCode responseStatusCode = 0;
                    StreamReader streamReader = null;
                    Stream dataStream = null;
                    String responseData = "";

                    // These flags record what the header lines supplied, so defaults are applied
                    // afterwards only for values that were not given.
                    Boolean customRequestContentTypeSpecified = false;
                    Boolean customRequestUserAgentSpecified = false;
                    // Set only by an exact "Content-Encoding: Gzip" header line, and used later to
                    // gzip the request body.
                    Boolean compressedRequest = false;

                    // Kept outside the try so the catch blocks can include the evaluated URL in
                    // their messages; it is still empty if the failure happened during URL
                    // evaluation itself.
                    String urlEscaped = "";
                    String requestHeadersEscaped = "";
                    String requestContentEscaped = "";

                    try
                    {

                        // Create the HTTP request to be made with an 
                        // optional timeout, include compression, and 
                        // setup the optional request headers...

                        urlEscaped = UtilsDataParserWebServiceJSON.evaluateJSONExpression(requestURL.Replace("{dataSourceSessionID}", dataSourceSessionID), requestParams, 0, 0, pageNumber);

                        // The literal {dataSourceSessionID} token was replaced before expression
                        // evaluation, so the logged URL is the final one sent, with page-dependent
                        // parts resolved through pageNumber.
                        Adaptor.setDataExportMessage(
                            adaptor.CONNECTOR_INTERNAL_NAME,
                            adaptor.CONNECTOR_EXTERNAL_NAME,
                            dataMappingLabel,
                            10,
                            "Request URL: " + urlEscaped
                        );

                        // Recording the final URL and the upper-cased method in requestParams lets
                        // the header and body expressions evaluated below refer to them, and the
                        // caller sees them through the out parameter. The method is stored as
                        // given, so "PATCH" is recorded here even though the request itself will
                        // be sent as GET.
                        requestParams["request_url"] = urlEscaped;
                        requestParams["request_http_method"] = requestMethod.Trim().ToUpper();

                        // WebRequest.Create picks the request class from the URL scheme, so a
                        // scheme other than http or https yields a different class, the cast
                        // throws, and the general catch below reports it.
                        request = (HttpWebRequest)WebRequest.Create(urlEscaped);

                        // This only affects how the response is read; compressing the outgoing
                        // body is handled separately through compressedRequest.
                        request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
                        // The timeout setting is in milliseconds, so a data source configured with
                        // 30 seconds gives 30000.
                        request.Timeout = dataSource.connectionTimeoutSeconds * 1000;

                        // Data source headers come first and the mapping's headers follow on a new
                        // line, so "A: 1" and "B: 2" combine to "A: 1\nB: 2"; with no data source
                        // headers only the mapping's text is used.
                        String requestHeaders = (string.IsNullOrEmpty(dataSource.dataSourceRequestHeaders) ? "" : dataSource.dataSourceRequestHeaders + "\n") + dataRequestHeaders;
                        // Headers are evaluated the same way as the URL, after request_url and
                        // request_http_method have been placed in requestParams.
                        requestHeadersEscaped = UtilsDataParserWebServiceJSON.evaluateJSONExpression(requestHeaders.Replace("{dataSourceSessionID}", dataSourceSessionID), requestParams, 0, 0, pageNumber);

                        Adaptor.setDataExportMessage(
                            adaptor.CONNECTOR_INTERNAL_NAME,
                            adaptor.CONNECTOR_EXTERNAL_NAME,
                            dataMappingLabel,
                            10,
                            "Request Headers:\n\n" + requestHeadersEscaped + "\n"
                        );

                        WebHeaderCollection headers = request.Headers;
                        // Blank lines are dropped, so a trailing newline or an empty header string
                        // gives no entries and the loop does nothing.
                        String[] headersArray = requestHeadersEscaped.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);

                        if (headersArray.Length > 0)
                        {

                            for (Int32 x = 0; x < headersArray.Length; x++)
                            {

                                // This comparison ignores case but must match the whole trimmed
                                // line, so "content-encoding: gzip" counts while
                                // "Content-Encoding: gzip, deflate" does not. It sits apart from
                                // the chain below, so the line is still added as an ordinary
                                // header by the final else branch.
                                if (headersArray[x].Trim().ToUpper() == "Content-Encoding: Gzip".ToUpper())
                                {

                                    compressedRequest = true;

                                }

                                // Content-Type, User-Agent and Accept are restricted headers on
                                // HttpWebRequest and have to be set through its properties, which
                                // is why they are taken out of the header text here. The value is
                                // the rest of the line after the name, trimmed, so "Content-Type:
                                // text/plain" sets text/plain. If a name appears twice, the later
                                // line wins.
                                if (headersArray[x].Trim().ToUpper().StartsWith("Content-Type:".ToUpper()))
                                {

                                    request.ContentType = headersArray[x].Trim().Substring("Content-Type:".Length).Trim();
                                    customRequestContentTypeSpecified = true;

                                }
                                else if (headersArray[x].Trim().ToUpper().StartsWith("User-Agent:".ToUpper()))
                                {

                                    request.UserAgent = headersArray[x].Trim().Substring("User-Agent:".Length).Trim();
                                    customRequestUserAgentSpecified = true;

                                }
                                else if (headersArray[x].Trim().ToUpper().StartsWith("Accept:".ToUpper()))
                                {

                                    request.Accept = headersArray[x].Trim().Substring("Accept:".Length).Trim();

                                }
                                else
                                {

                                    // Any other line is passed whole to WebHeaderCollection.Add,
                                    // which expects the "name: value" form; a line without a colon
                                    // throws and is reported by the general catch below.
                                    headers.Add(headersArray[x]);

                                }

                            }

                        }

                        // When no Content-Type line was given, the type follows the data source's
                        // data type: XML and CSV get their own types, and every other value,
                        // including an empty one, gets JSON.
                        if (!customRequestContentTypeSpecified)
                        {

                            if (dataSource.dataSourceDataType == "XML")
                            {

                                request.ContentType = "application/xml; charset=utf-8";

                            }
                            else if (dataSource.dataSourceDataType == "CSV")
                            {

                                request.ContentType = "text/csv; charset=utf-8";

                            }
                            else
                            {

                                request.ContentType = "application/json; charset=utf-8";

                            }

                        }

                        if (!customRequestUserAgentSpecified)
                        {

                            // The connector host's configured agent is used unless a User-Agent
                            // line overrode it.
                            request.UserAgent = ConnectorHostConfig.CONNECTOR_HTTP_USER_AGENT;

                        }

                        // Set the request method to GET by default...

                        request.Method = "GET";

                        // Only PUT, DELETE and POST change the method; any other value, such as
                        // "PATCH" or "HEAD", leaves the request as GET and so sends no body.
                        switch (requestMethod.Trim().ToUpper())
                        {

                            case "PUT":

                                request.Method = "PUT";
                                break;

                            case "DELETE":

                                request.Method = "DELETE";
                                break;

                            case "POST":

                                request.Method = "POST";
                                break;

                        }

                        // Only non-GET requests open the request stream, so a GET request never
                        // writes requestContent.
                        if (request.Method != "GET")
                        {

                            // Write the data that is being sent as the 
                            // request's content as a stream of bytes, 
                            // encoded in UTF8...

                            Adaptor.setDataExportMessage(
                                adaptor.CONNECTOR_INTERNAL_NAME,
                                adaptor.CONNECTOR_EXTERNAL_NAME,
                                dataMappingLabel,
                                10,
                                "HTTP Request Body: \n\n" + requestContent + "\n"
                            );

                            // The writer wraps the request stream and carries the body directly
                            // when compressedRequest is false; it is flushed and closed after the
                            // inner blocks end.
                            using (StreamWriter streamWriter = new StreamWriter(request.GetRequestStream()))
                            {

                                using (MemoryStream memoryStream = new MemoryStream())
                                {

                                    using (StreamWriter memoryStreamWriter = new StreamWriter(memoryStream))
                                    {

                                        // The body is evaluated with a page number argument of 1,
                                        // whereas the URL and headers receive pageNumber, so
                                        // page-dependent body expressions see page 1 on every
                                        // call. The raw body was logged just above and the
                                        // evaluated body is logged next.
                                        requestContentEscaped = UtilsDataParserWebServiceJSON.evaluateJSONExpression(requestContent.Replace("{dataSourceSessionID}", dataSourceSessionID), requestParams, 0, 0, 1);

                                        Adaptor.setDataExportMessage(
                                            adaptor.CONNECTOR_INTERNAL_NAME,
                                            adaptor.CONNECTOR_EXTERNAL_NAME,
                                            dataMappingLabel,
                                            10,
                                            "Request Content:\n\n" + requestContentEscaped + "\n"
                                        );

                                        // The evaluated text is also written into a memory buffer
                                        // as UTF-8 so its bytes are available for compression. The
                                        // flush is needed because the writer buffers until
                                        // flushed, and ToArray would otherwise miss the text.
                                        memoryStreamWriter.Write(requestContentEscaped);
                                        memoryStreamWriter.Flush();

                                        if (compressedRequest)
                                        {

                                            // The bytes are written through a GZipStream over the
                                            // request stream; disposing it at the end of this
                                            // block writes the gzip footer and, because leaveOpen
                                            // is false, closes the stream it wraps.
                                            using (System.IO.Compression.GZipStream compressedStream = new System.IO.Compression.GZipStream(request.GetRequestStream(), System.IO.Compression.CompressionMode.Compress, false))
                                            {

                                                Byte[] memoryStreamBytes = memoryStream.ToArray();
                                                compressedStream.Write(memoryStreamBytes, 0, memoryStreamBytes.Length);

                                            }

                                        }
                                        else
                                        {

                                            // Without compression the evaluated text goes straight
                                            // to the request stream.
                                            streamWriter.Write(requestContentEscaped);

                                        }

                                    }

                                }

                                // The body has to be flushed and the stream closed before
                                // GetResponse is called below, so that the complete content is
                                // sent.
                                streamWriter.Flush();
                                streamWriter.Close();

                            }

                        }

                        // Extract the response body, and decompress it if 
                        // necessary based on the response being gziped...

                        response = (HttpWebResponse)request.GetResponse();
                        // HttpWebRequest.GetResponse throws a WebException for error statuses such
                        // as 404 or 500, so those reach the WebException catch and only non-error
                        // statuses are seen by this switch.
                        responseStatusCode = response.StatusCode;

                        switch (responseStatusCode)
                        {

                            // These four statuses are treated as carrying a body to read and
                            // parse; every other status goes to the default branch.
                            case HttpStatusCode.OK:
                            case HttpStatusCode.Accepted:
                            case HttpStatusCode.Created:
                            case HttpStatusCode.Found:

                                // The body is always decoded as UTF-8, whatever charset the
                                // response declares, and kept in responseBodyRaw so it can be
                                // saved, matched and parsed.
                                streamReader = new StreamReader(response.GetResponseStream(), Encoding.UTF8);
                                webRequestResult.responseBodyRaw = streamReader.ReadToEnd();

                                // Starts true and is cleared by a failed save or a failed
                                // expected-response match; once cleared, no later step runs and
                                // the status set by that failure stands.
                                Boolean httpStatusAccepted = true;

                                // Save the HTTP response data to disk, for replay and debugging purposes, if it was specified...

                                if (!String.IsNullOrEmpty(responseDataFilePath))
                                {

                                    Adaptor.setDataExportMessage(
                                        adaptor.CONNECTOR_INTERNAL_NAME,
                                        adaptor.CONNECTOR_EXTERNAL_NAME,
                                        dataMappingLabel,
                                        10,
                                        "Attempting to save response data to file, with the path: " + responseDataFilePath + " page number" + pageNumber
                                    );

                                    // The raw body and the page number are passed to
                                    // saveResponseDataToDirectory; any result status other than 1
                                    // is treated as a failure and stops processing of this
                                    // response.
                                    ESDocument saveResponseDataToDirectoryResult = saveResponseDataToDirectory(webRequestResult.responseBodyRaw, responseDataFilePath, pageNumber, adaptor, dataMappingLabel);

                                    if (saveResponseDataToDirectoryResult.resultStatus != 1)
                                    {

                                        webRequestResult.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;

                                        webRequestResult.message = Adaptor.setDataExportMessage(
                                            adaptor.CONNECTOR_INTERNAL_NAME,
                                            adaptor.CONNECTOR_EXTERNAL_NAME,
                                            dataMappingLabel,
                                            4,
                                            "Unable to save HTTP response data to file. " + saveResponseDataToDirectoryResult.message
                                        );

                                        httpStatusAccepted = false;

                                    }

                                }

                                // Check for a regex expected response match, to detect success...

                                if (httpStatusAccepted && !string.IsNullOrWhiteSpace(expectedResponseRegex))
                                {

                                    Adaptor.setDataImportMessage(
                                        adaptor.CONNECTOR_INTERNAL_NAME,
                                        adaptor.CONNECTOR_EXTERNAL_NAME,
                                        dataMappingLabel,
                                        108,
                                        "Attempting to check if the response from the data source contains successful response body data. Regular Expression: " + expectedResponseRegex,
                                        AdaptorDataSourceTypeWSJSONDataImporter.DATA_SOURCE_INTERNAL_NAME
                                    );

                                    // The pattern is matched anywhere in the body, not against the
                                    // whole text, so a pattern like "success" passes for any body
                                    // containing that word. An invalid pattern throws and is
                                    // reported by the general catch below.
                                    Regex regex = new Regex(expectedResponseRegex);
                                    Match match = regex.Match(webRequestResult.responseBodyRaw);

                                    if (match.Success)
                                    {

                                        // A match sets success here, but the parsing step that
                                        // follows still runs and overwrites this status with its
                                        // own outcome.
                                        webRequestResult.resultStatus = WebResultConstants.RESULT_SUCCESS;

                                    }
                                    else
                                    {

                                        // A mismatch is reported as a connector processing error
                                        // rather than a data source one, and the message includes
                                        // the whole response body.
                                        webRequestResult.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING;

                                        webRequestResult.message = Adaptor.setDataImportMessage(
                                            adaptor.CONNECTOR_INTERNAL_NAME,
                                            adaptor.CONNECTOR_EXTERNAL_NAME,
                                            dataMappingLabel,
                                            104,
                                            "The response returned from the data source does not match the expected response. Response data: " + webRequestResult.responseBodyRaw + " Matching Regular Expression: " + expectedResponseRegex,
                                            AdaptorDataSourceTypeWSJSONDataImporter.DATA_SOURCE_INTERNAL_NAME
                                        );

                                        httpStatusAccepted = false;

                                    }

                                }

                                if (httpStatusAccepted)
                                {

                                    // The data source's data type chooses the conversion: XML and
                                    // CSV are converted, and anything else is parsed as JSON
                                    // directly.
                                    if (dataSource.dataSourceDataType == "XML")
                                    {

                                        // XML to JSON conversion, then to parse objects...

                                        XmlDocument xmlDoc = new XmlDocument();

                                        try
                                        {

                                            xmlDoc.LoadXml(webRequestResult.responseBodyRaw);
                                            // The converted JSON replaces responseBodyRaw, so from
                                            // here on the result holds JSON, not the original XML;
                                            // for example "<a><b>1</b></a>" becomes
                                            // {"a":{"b":"1"}}.
                                            webRequestResult.responseBodyRaw = JsonConvert.SerializeXmlNode(xmlDoc);

                                            // The token from getJSONresponse is added only when
                                            // parseResponse reports success, so each response adds
                                            // at most one document.
                                            if (webRequestResult.parseResponse("JSON"))
                                            {

                                                jsonDataDocuments.Add(webRequestResult.getJSONresponse());

                                                webRequestResult.resultStatus = WebResultConstants.RESULT_SUCCESS;
                                                webRequestResult.message = "";

                                            }
                                            else
                                            {

                                                webRequestResult.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;

                                                webRequestResult.message = Adaptor.setDataExportMessage(
                                                    adaptor.CONNECTOR_INTERNAL_NAME,
                                                    adaptor.CONNECTOR_EXTERNAL_NAME,
                                                    dataMappingLabel,
                                                    4,
                                                    "Invalid data returned from API that was not it the JSON format."
                                                );

                                            }

                                        }
                                        catch (Exception e)
                                        {

                                            // Malformed XML makes LoadXml throw, and the failure
                                            // is reported here instead of in the general catch.
                                            webRequestResult.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;

                                            webRequestResult.message = Adaptor.setDataExportMessage(
                                                adaptor.CONNECTOR_INTERNAL_NAME,
                                                adaptor.CONNECTOR_EXTERNAL_NAME,
                                                dataMappingLabel,
                                                4,
                                                "Unable to convert XML data into JSON. Error: " + e.Message
                                            );

                                        }

                                    }
                                    else if (dataSource.dataSourceDataType == "CSV")
                                    {

                                        try
                                        {

                                            String[] csvFieldNames = null;
                                            JToken csvParsedJSON = null;
                                            String csvParsedError = "";

                                            // The raw body is parsed as it is, with the delimiter
                                            // settings passed through replaceControlChars first.
                                            // The header flag is true only for exactly "Y", so "y"
                                            // or "Yes" treat the first row as data. Unlike the
                                            // content-body route, line endings are not normalized
                                            // before parsing.
                                            if (UtilsDataParserTextFile.tryParseTextFileToJSON(
                                                    "",
                                                    webRequestResult.responseBodyRaw,
                                                    false,
                                                    UtilsDataParserTextFile.replaceControlChars(dataSource.dataRowDelimiter),
                                                    UtilsDataParserTextFile.replaceControlChars(dataSource.dataFieldDelimiter),
                                                    UtilsDataParserTextFile.replaceControlChars(dataSource.dataFieldEnclosingCharacter),
                                                    UtilsDataParserTextFile.replaceControlChars(dataSource.dataFieldEscapingCharacter),
                                                    dataSource.dataRowFirstIsHeader == "Y" ? true : false,
                                                    new String[] { },
                                                    out csvFieldNames,
                                                    out csvParsedJSON,
                                                    out csvParsedError
                                                ))
                                            {

                                                // The whole CSV body becomes a single token in the
                                                // list.
                                                jsonDataDocuments.Add(csvParsedJSON);

                                                webRequestResult.resultStatus = WebResultConstants.RESULT_SUCCESS;
                                                webRequestResult.message = "";

                                            }
                                            else
                                            {

                                                webRequestResult.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;

                                                webRequestResult.message = Adaptor.setDataExportMessage(
                                                    adaptor.CONNECTOR_INTERNAL_NAME,
                                                    adaptor.CONNECTOR_EXTERNAL_NAME,
                                                    dataMappingLabel,
                                                    4,
                                                    "Invalid data returned from API that was not it the JSON format. Error: " + csvParsedError
                                                );

                                            }

                                        }
                                        catch (Exception e)
                                        {

                                            webRequestResult.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;

                                            webRequestResult.message = Adaptor.setDataExportMessage(
                                                adaptor.CONNECTOR_INTERNAL_NAME,
                                                adaptor.CONNECTOR_EXTERNAL_NAME,
                                                dataMappingLabel,
                                                4,
                                                "Unable to convert CSV text data into JSON. Error: " + e.Message
                                            );

                                        }

                                    }
                                    else
                                    {

                                        // The data sources data is in the JSON Format, assume that 
                                        // the body of the HTTP response contains JSON data...

                                        if (webRequestResult.parseResponse("JSON"))
                                        {

                                            // Only this JSON branch parses responseBodyRaw exactly
                                            // as it was received.
                                            jsonDataDocuments.Add(webRequestResult.getJSONresponse());

                                            webRequestResult.resultStatus = WebResultConstants.RESULT_SUCCESS;
                                            webRequestResult.message = "";

                                        }
                                        else
                                        {

                                            webRequestResult.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;

                                            webRequestResult.message = Adaptor.setDataExportMessage(
                                                adaptor.CONNECTOR_INTERNAL_NAME,
                                                adaptor.CONNECTOR_EXTERNAL_NAME,
                                                dataMappingLabel,
                                                4,
                                                "Invalid data returned from API that was not it the JSON format."
                                            );

                                        }

                                    }

                                }

                                break;

                            default:

                                // A 204 No Content response has no body, so its response headers
                                // are returned instead as one document shaped like
                                // {"httpResponseHeaders": {"Content-Length": "0"}}. Any other
                                // status reaching this branch, such as 206, adds nothing and
                                // leaves the result as the initial unknown error.
                                if (responseStatusCode == HttpStatusCode.NoContent)
                                {

                                    JObject responseHeaders = new JObject();

                                    for (Int32 i = 0; i < response.Headers.Count; ++i)
                                    {

                                        // Each header name is read by index from Keys and paired
                                        // with the value at the same index.
                                        responseHeaders[response.Headers.Keys[i]] = response.Headers[i];

                                    }

                                    JObject httpResponseJson = new JObject();

                                    httpResponseJson["httpResponseHeaders"] = responseHeaders;
                                    jsonDataDocuments.Add(httpResponseJson);

                                    webRequestResult.resultStatus = WebResultConstants.RESULT_SUCCESS;
                                    webRequestResult.message = "";

                                }

                                break;

                        }

                    }
                    catch (WebException e)
                    {

                        // A timeout gets a message naming the configured seconds, and no body is
                        // read. For other failures, the body of the error response, when there is
                        // one, is read so that the service's own error text appears in the
                        // message.
                        String message = e.Message;
                        String responseBody = "";

                        if (e.Status == WebExceptionStatus.Timeout)
                        {

                            message = "The data export was aborted since it was taking too long for the data source to return a success response. Timed out after: " + dataSource.connectionTimeoutSeconds + " seconds. " + message;

                        }
                        else
                        {

                            if (e.Response != null)
                            {

                                // The error body is read with StreamReader's default UTF-8
                                // decoding, and both the stream and the reader are disposed here.
                                using (Stream errorResponseStream = e.Response.GetResponseStream())
                                {

                                    using (StreamReader streamReader2 = new StreamReader(errorResponseStream))
                                    {

                                        responseBody = streamReader2.ReadToEnd();

                                    }

                                }

                            }

                        }

                        // All web exceptions, timeouts included, are reported as data source
                        // processing errors with the evaluated URL attached.
                        webRequestResult.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;

                        webRequestResult.message = Adaptor.setDataExportMessage(
                            adaptor.CONNECTOR_INTERNAL_NAME,
                            adaptor.CONNECTOR_EXTERNAL_NAME,
                            dataMappingLabel,
                            4,
                            "Error occurred when trying to make HTTP request. Error: " + message + " \nURL: " + urlEscaped + " \nResponse Body: " + responseBody
                        );

                    }
                    catch (Exception e)
                    {

                        // Anything else thrown in the inner try lands here as a data source
                        // processing error, such as a failed cast, a malformed header line, an
                        // invalid regular expression or a failed expression evaluation.
                        webRequestResult.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;

                        webRequestResult.message = Adaptor.setDataExportMessage(
                            adaptor.CONNECTOR_INTERNAL_NAME,
                            adaptor.CONNECTOR_EXTERNAL_NAME,
                            dataMappingLabel,
                            4,
                            "Error occurred when trying to make HTTP request. Error: " + e.Message + " \nURL: " + urlEscaped
                        );

                    }
                    finally
                    {

                        // The finally block runs on success and failure alike; aborting the
                        // request and closing the response release the connection once the body
                        // has been read or the attempt has failed.
                        if (request != null)
                        {

                            request.Abort();
                            request = null;

                        }

                        if (response != null)
                        {

                            response.Close();
                            response = null;

                        }

                        if (streamReader != null)
                        {

                            streamReader.Close();
                            streamReader = null;

                        }

                        if (dataStream != null)
                        {

                            dataStream = null;

                        }

                    }

                }
                catch (Exception e)
                {

                    // The inner catch blocks take every exception from the inner try, so this
                    // outer handler only sees exceptions thrown from within those handlers or the
                    // finally block, for example while reading an error response body. It reports
                    // them as an incorrect configuration.
                    webRequestResult.message = Adaptor.setDataExportMessage(
                        adaptor.CONNECTOR_INTERNAL_NAME,
                        adaptor.CONNECTOR_EXTERNAL_NAME,
                        dataMappingLabel,
                        4,
                        "Error occurred when trying to process data from HTTP Request, error: " + e.Message
                    );

                    webRequestResult.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;

                }

            }

            // All three routes end here with the result set by whichever route ran.
            return webRequestResult;
        }

        /**
		 * Gets the export data from a data source data mapping that's the content body.
		 * For this web service to work, there is no HTTP request to be made, any URL or other request parameters can be ignored.
		 * All data is to be handled within the post body sent, note that the post content body will be evaluated for any JSON 
		 * expressions, in the same way a HTTP request is.
		 */
        private static WebResultHTTPResponse getExportDataFromContentBody(AdaptorGeneric1 adaptor, AdaptorDataSourceWSJSON dataSource, String requestContent, String dataMappingLabel, out List<JToken> jsonDataDocuments, JObject requestParams)
        {

            // The output list is created before anything else so the caller always receives a
            // list, which is empty when parsing fails.
            jsonDataDocuments = new List<JToken>();

            String[] csvFieldNames = null;
            // As in the HTTP route, the result starts as an unknown error until a branch sets it.
            WebResultHTTPResponse webRequestResult = new WebResultHTTPResponse(WebResultConstants.RESULT_ERROR_UNKNOWN, "");

            // Starts as the raw content and is replaced by the evaluated text just below.
            String requestContentEscaped = requestContent;

            // A null parameter set is replaced with a fresh one so expression evaluation always
            // has parameters; the reassignment is local, and the caller's reference is unchanged.
            if (requestParams == null)
            {

                requestParams = ConnectorLibrary.UtilsDataParserWebServiceJSON.getRequestParams();

            }

            try
            {

                // Expressions in the content are evaluated with page number 1, the same way the
                // HTTP route evaluates a request body; no {dataSourceSessionID} substitution is
                // made here.
                requestContentEscaped = UtilsDataParserWebServiceJSON.evaluateJSONExpression(requestContent, requestParams, 0, 0, 1);

                Adaptor.setDataExportMessage(
                    adaptor.CONNECTOR_INTERNAL_NAME,
                    adaptor.CONNECTOR_EXTERNAL_NAME,
                    dataMappingLabel,
                    10,
                    "Content:\n\n" + requestContentEscaped
                );

                // The data type picks the conversion, the same way as for an HTTP response: XML,
                // CSV, or JSON for any other value.
                if (dataSource.dataSourceDataType == "XML")
                {

                    // XML to JSON conversion, then to parse objects...

                    XmlDocument xmlDoc = new XmlDocument();

                    try
                    {

                        xmlDoc.LoadXml(requestContentEscaped);
                        // As in the HTTP route, the XML is converted to JSON text and stored in
                        // responseBodyRaw so parseResponse can read it.
                        webRequestResult.responseBodyRaw = JsonConvert.SerializeXmlNode(xmlDoc);

                        if (webRequestResult.parseResponse("JSON"))
                        {

                            jsonDataDocuments.Add(webRequestResult.getJSONresponse());

                            webRequestResult.resultStatus = WebResultConstants.RESULT_SUCCESS;
                            webRequestResult.message = "";

                        }
                        else
                        {

                            webRequestResult.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;

                            webRequestResult.message = Adaptor.setDataExportMessage(
                                adaptor.CONNECTOR_INTERNAL_NAME,
                                adaptor.CONNECTOR_EXTERNAL_NAME,
                                dataMappingLabel,
                                4,
                                "Invalid data returned from the content-body that was not it the JSON format."
                            );

                        }

                    }
                    catch (Exception e)
                    {

                        webRequestResult.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;

                        webRequestResult.message = Adaptor.setDataExportMessage(
                            adaptor.CONNECTOR_INTERNAL_NAME,
                            adaptor.CONNECTOR_EXTERNAL_NAME,
                            dataMappingLabel,
                            4,
                            "Unable to convert XML data into JSON. Error: " + e.Message
                        );

                    }

                }
                else if (dataSource.dataSourceDataType == "CSV")
                {

                    try
                    {

                        String csvParsedError = "";
                        JToken csvParsedJSON = null;

                        // Lone newline characters are turned into CRLF pairs before parsing while
                        // existing CRLF pairs are left alone, so "a,b\nc,d" becomes "a,b\r\nc,d"
                        // and "a,b\r\nc,d" is unchanged. The header flag is true only for exactly
                        // "Y".
                        if (UtilsDataParserTextFile.tryParseTextFileToJSON(
                                "",
                                Regex.Replace(requestContentEscaped, "(?<!\r)\n", "\r\n"),
                                false,
                                UtilsDataParserTextFile.replaceControlChars(dataSource.dataRowDelimiter),
                                UtilsDataParserTextFile.replaceControlChars(dataSource.dataFieldDelimiter),
                                UtilsDataParserTextFile.replaceControlChars(dataSource.dataFieldEnclosingCharacter),
                                UtilsDataParserTextFile.replaceControlChars(dataSource.dataFieldEscapingCharacter),
                                dataSource.dataRowFirstIsHeader == "Y" ? true : false,
                                new String[] { },
                                out csvFieldNames,
                                out csvParsedJSON,
                                out csvParsedError
                            ))
                        {
                            
                            // The parsed CSV is added as a single token.
                            jsonDataDocuments.Add(csvParsedJSON);

                            webRequestResult.resultStatus = WebResultConstants.RESULT_SUCCESS;
                            webRequestResult.message = "";

                        }
                        else
                        {

                            webRequestResult.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;

                            webRequestResult.message = Adaptor.setDataExportMessage(
                                adaptor.CONNECTOR_INTERNAL_NAME,
                                adaptor.CONNECTOR_EXTERNAL_NAME,
                                dataMappingLabel,
                                4,
                                "Invalid data returned from content-body that was not it the JSON format. Error: " + csvParsedError
                            );

                        }

                    }
                    catch (Exception e)
                    {

                        webRequestResult.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;

                        webRequestResult.message = Adaptor.setDataExportMessage(
                            adaptor.CONNECTOR_INTERNAL_NAME,
                            adaptor.CONNECTOR_EXTERNAL_NAME,
                            dataMappingLabel,
                            4,
                            "Unable to convert CSV text data into JSON. Error: " + e.Message
                        );

                    }

                }
                else
                {

                    // The data sources data is in the JSON Format, assume that 
                    // the body of the HTTP response contains JSON data...

                    webRequestResult.responseBodyRaw = requestContentEscaped;

                    // parseResponse reads the evaluated content that was placed in responseBodyRaw
                    // just above, as if it were an HTTP response body.
                    if (webRequestResult.parseResponse("JSON"))
                    {

                        jsonDataDocuments.Add(webRequestResult.getJSONresponse());

                        webRequestResult.resultStatus = WebResultConstants.RESULT_SUCCESS;
                        webRequestResult.message = "";

                    }
                    else
                    {

                        webRequestResult.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;

                        webRequestResult.message = Adaptor.setDataExportMessage(
                            adaptor.CONNECTOR_INTERNAL_NAME,
                            adaptor.CONNECTOR_EXTERNAL_NAME,
                            dataMappingLabel,
                            4,
                            "Invalid data returned from content-body that was not it the JSON format."
                        );

                    }

                }

            }
            catch (Exception e)
            {

                webRequestResult.message = Adaptor.setDataExportMessage(
                    adaptor.CONNECTOR_INTERNAL_NAME,
                    adaptor.CONNECTOR_EXTERNAL_NAME,
                    dataMappingLabel,
                    4,
                    "An error occurred while trying to read data from content body, error: " + e.Message
                );

                // Failures outside the inner try blocks, such as expression evaluation or logging,
                // are reported as an incorrect configuration rather than a data source processing
                // error.
                webRequestResult.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;

            }

            return webRequestResult;
        }

        private static String[] getExportDataLocalFileList(String requestURL, JObject requestParams, out JObject fileRequestParams, out Boolean checkDataLockFile)
        {

            String[] filesList = new String[] { };

            // The lock check stays on unless the URL carries the ignore marker.
            checkDataLockFile = true;

            fileRequestParams = new JObject();

            // The caller's parameters are copied again with nonce and datetimenow_utc_unix left
            // out, so fileRequestParams holds neither of them; only a null set falls back to a
            // fresh one.
            if (requestParams != null)
            {

                // Set each request parameter to what is passed in, so it 
                // can be reused, skip over the values that shouldn't be 
                // applied more than once...

                foreach (var key in requestParams.Properties().Select(p => p.Name).ToList())
                {

                    if (key != "nonce" && key != "datetimenow_utc_unix")
                    {

                        fileRequestParams[key] = requestParams[key];

                    }

                }

            }
            else
            {

                fileRequestParams = ConnectorLibrary.UtilsDataParserWebServiceJSON.getRequestParams();

            }

            if (requestURL.StartsWith("file:///"))
            {

                // Compute the Windows version of the file names 
                // from the Unix version...

                requestURL = requestURL.Substring("file:///".Length, requestURL.Length - "file:///".Length);

            }

            // Check to see if the data lock file check should be skipped 
            // for the file(s)...

            if (requestURL.Contains(DATA_FILES_INCOMPLETE_FILE_PARAM_NAME_IGNORE))
            {

                // Every occurrence of the marker is removed from the path before listing, and the
                // lock file check is turned off for all files this URL matches.
                requestURL = requestURL.Replace(DATA_FILES_INCOMPLETE_FILE_PARAM_NAME_IGNORE, "");

                checkDataLockFile = false;

            }

            // The directory part is listed using the file name part as a search pattern, so
            // wildcards such as * and ? work only in the last segment, and subfolders are not
            // searched. Directory.GetFiles throws if the folder does not exist, and the returned
            // paths include the directory as given.
            filesList = Directory.GetFiles(Path.GetDirectoryName(requestURL), Path.GetFileName(requestURL));

            return filesList;
        }

    }

    /*
	 * End of AdaptorDataSourceTypeWSJSONDataExporter class.
	 */

}
/*
 * End of AdaptorGeneric1 name space.
 */
