/*
 * Reads export data from local files, turns XML or CSV content into JSON, and gathers each file's
 * result as a JSON token. It also holds helpers shared by the data exporter: placeholder
 * substitution in paging templates, a date filter clause builder, the decision on whether to
 * request another page, record set path splitting, and saving paged response data to a directory.
 * A lock file named by DATA_FILES_INCOMPLETE_FILE_NAME ties the file methods together.
 * saveResponseDataToDirectory places it on page 1 before clearing old files.
 * getExportDataFromLocalFile refuses to read a directory that still holds it when
 * checkDataLockFile is set. removeResponseDataDirectoryIncompleteFile deletes it once the data is
 * whole.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ConnectorLibrary;
using EcommerceStandardsDocuments;
using System.IO;
using System.Data;
using System.Data.SQLite;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Converters;
using System.Windows.Forms;
using System.Net;
using System.Text.RegularExpressions;
using System.Xml;
using System.Web;
using AdaptorGeneric1;

namespace AdaptorGeneric1
{
    public partial class AdaptorDataSourceTypeWSJSONDataExporter
    {
        #region local file import
        private static WebResultHTTPResponse getExportDataFromLocalFile(AdaptorGeneric1 adaptor, AdaptorDataSourceWSJSON dataSource, string[] filePaths, string dataMappingLabel, out List<JToken> jsonDataDocuments, JObject requestParams, bool checkDataLockFile)
        {
            // The out list is created before anything can fail, so callers always receive a list,
            // possibly empty or partly filled.
            jsonDataDocuments = new List<JToken>();
            WebResultHTTPResponse response = new WebResultHTTPResponse(WebResultConstants.RESULT_ERROR_UNKNOWN, "");
            // Falls back to the default request parameters so expression evaluation of the path
            // always has a parameter object.
            if (requestParams == null)
            {
                requestParams = UtilsDataParserWebServiceJSON.getRequestParams();
            }

            try
            {
                // A null entry in filePaths throws at the Replace below, outside the inner try,
                // and lands in the outer catch.
                foreach (string filePath in filePaths)
                {
                    FileWebRequest request = null;
                    FileWebResponse responseData = null;
                    StreamReader readerData = null;
                    Stream receiveStream = null;
                    int requestTimeoutSeconds = 60;
                    // Strips the ignore marker from the configured path before it is evaluated.
                    string evaluatedFilePath = filePath.Replace(DATA_FILES_INCOMPLETE_FILE_PARAM_NAME_IGNORE, "");
                    try
                    {
                        evaluatedFilePath = UtilsDataParserWebServiceJSON.evaluateJSONExpression("file:///" + evaluatedFilePath.Replace("\\", "/"), requestParams, 0, 0, 1);

                        Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, dataMappingLabel, 10, "File Path:" + "\n\n" +  evaluatedFilePath);

                        // The lock check uses the directory of the raw configured path, not the
                        // evaluated one, and only applies when checkDataLockFile is true. The
                        // thrown exception is caught below, recorded as a processing error, and
                        // ends the loop.
                        if (System.IO.File.Exists(Path.GetDirectoryName(filePath) + "\\" + AdaptorDataSourceTypeWSJSONDataExporter.DATA_FILES_INCOMPLETE_FILE_NAME) && checkDataLockFile)
                        {
                            throw new Exception("Unable to read file since its directory contains a " + AdaptorDataSourceTypeWSJSONDataExporter.DATA_FILES_INCOMPLETE_FILE_NAME + " file, indicating that the directory contains incomplete data that failed to download in full previously. It's advisable to re-run the data export that saves data to this directory.");
                        }
                        // The cast holds because the URI built above uses the file scheme.
                        request = (FileWebRequest)WebRequest.Create(evaluatedFilePath);

                        // Timeout is given in milliseconds, so 60 seconds becomes 60000.
                        request.Timeout = (requestTimeoutSeconds * 1000);

                        responseData = (FileWebResponse)request.GetResponse();
                        // File content is decoded as UTF-8 and read whole into responseBodyRaw
                        // before it is parsed.
                        readerData = new StreamReader(responseData.GetResponseStream(), System.Text.Encoding.UTF8);
                        response.responseBodyRaw = readerData.ReadToEnd();

                        ///Save the response as JSON data
                        if (dataSource.dataSourceDataType == "XML")
                        {
                            // XML is converted to JSON text with Newtonsoft's SerializeXmlNode and
                            // then parsed as JSON like any other response.
                            XmlDocument jsonXMLDocument = new XmlDocument();
                            try
                            {
                                jsonXMLDocument.LoadXml(response.responseBodyRaw);
                                response.responseBodyRaw = Newtonsoft.Json.JsonConvert.SerializeXmlNode(jsonXMLDocument);
                                if (response.parseResponse("JSON"))
                                {
                                    jsonDataDocuments.Add(response.getJSONresponse());
                                    response.resultStatus = WebResultConstants.RESULT_SUCCESS;
                                    response.message = "";
                                }
                                else
                                {
                                    response.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                    response.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, dataMappingLabel, 4, "Invalid data returned from API that was not it the JSON format. File: " + filePath);
                                    // break leaves the foreach over files, so remaining files are
                                    // not read; the finally block still releases this file's
                                    // handles.
                                    break;
                                }
                            }
                            catch (Exception e)
                            {
                                response.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                response.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, dataMappingLabel, 4, "Unable to convert XML data into JSON. Error: " + e.Message + " File: " + filePath);
                                break;
                            }
                        }
                        else if (dataSource.dataSourceDataType == "CSV")
                        {
                            try
                            {
                                string[] headers;
                                JToken jsonData;
                                string errorMessage = "";
                                // The CSV settings come from the data source after
                                // replaceControlChars, and a first row counts as header only when
                                // dataRowFirstIsHeader is "Y". On success the parser hands back
                                // the whole file as one JSON token.
                                if (UtilsDataParserTextFile.tryParseTextFileToJSON("", response.responseBodyRaw, false, UtilsDataParserTextFile.replaceControlChars(dataSource.dataRowDelimiter), UtilsDataParserTextFile.replaceControlChars(dataSource.dataFieldDelimiter), UtilsDataParserTextFile.replaceControlChars(dataSource.dataFieldEnclosingCharacter), UtilsDataParserTextFile.replaceControlChars(dataSource.dataFieldEscapingCharacter), (dataSource.dataRowFirstIsHeader == "Y"), new string[0], out headers, out jsonData, out errorMessage))
                                {
                                    jsonDataDocuments.Add(jsonData);
                                    response.resultStatus = WebResultConstants.RESULT_SUCCESS;
                                    response.message = "";
                                }
                                else
                                {
                                    response.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                    response.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, dataMappingLabel, 4, "Invalid data returned from API that was not it the JSON format. Error: " + errorMessage + " File: " + filePath);
                                    break;
                                }
                            }
                            catch (Exception e)
                            {
                                response.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                response.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, dataMappingLabel, 4, "Unable to convert CSV text data into JSON. Error: " + e.Message + " File: " + filePath);
                                break;
                            }
                        }
                        else
                        {
                            // Any data type other than XML or CSV is treated as JSON text.
                            if (response.parseResponse("JSON"))
                            {
                                jsonDataDocuments.Add(response.getJSONresponse());
                                response.resultStatus = WebResultConstants.RESULT_SUCCESS;
                                response.message = "";
                            }
                            else
                            {
                                response.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                response.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, dataMappingLabel, 4, "Invalid data returned from API that was not it the JSON format. File: " + filePath);
                                break;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        response.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        response.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, dataMappingLabel, 4, ex.Message + " File: " + evaluatedFilePath);
                        break;
                    }
                    finally
                    {
                        // Runs after every file, including on break, so each request, response and
                        // reader is released before the next file or the return.
                        if (request != null)
                        {
                            request.Abort();
                            request = null;
                        }
                        if (responseData != null)
                        {
                            responseData.Close();
                            responseData = null;
                        }
                        if (readerData != null)
                        {
                            readerData.Close();
                            readerData = null;
                        }
                        if (receiveStream != null)
                        {
                            receiveStream = null;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached only for exceptions outside the per-file try, such as a null path entry.
                // It is reported as a configuration error and lists every requested path.
                response.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, dataMappingLabel, 4, "Error processing data from local file: " + ex.Message + " Request URL: " + string.Join(",", filePaths));
                response.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }
            return response;
        }
        #endregion
        #region common
        /// <summary>
        /// Replaces each {name} with the matching request parameter's text first, then the paging
        /// placeholders. A parameter value that itself contains {pageNumber} is therefore still
        /// substituted. For recordsPerPage 50 and pageNumber 3, {pageOffset} becomes 100,
        /// {pageIndex} 2 and {pageNumber} 3. Null key IDs or a null pageIdentifier become empty
        /// text. The URL variants are UrlEncoded and the XML variants HtmlEncoded. requestParams
        /// must not be null.
        /// </summary>
        public static string replaceDataExportMappingHooks(string textValue, int recordsPerPage, int pageNumber, string lastKeyRecordID, string lastKeyRecordID2, string lastKeyRecordID3 , string pageIdentifier, JObject requestParams)
        {
            // Names are copied to a list first so the loop does not enumerate the JObject's
            // properties live while strings are rebuilt.
            foreach (var prop in requestParams.Properties().Select(p => p.Name).ToList())
            {
                // JToken.ToString gives the bare text of a string value, but the JSON text of an
                // object or array value.
                textValue = textValue.Replace("{" + prop + "}", requestParams[prop].ToString());
            }
            string retVal = textValue.Replace("{recordsPerPage}", recordsPerPage.ToString())
                .Replace("{pageOffset}", ((pageNumber - 1) * recordsPerPage).ToString())
                .Replace("{pageNumber}", pageNumber.ToString())
                .Replace("{pageIndex}", (pageNumber - 1).ToString())
                .Replace("{lastKeyRecordID}", lastKeyRecordID != null ? lastKeyRecordID : "")
                .Replace("{pageIdentifier}", pageIdentifier != null ? pageIdentifier : "")
                .Replace("{lastKeyRecordIDURL}", lastKeyRecordID != null ? System.Web.HttpUtility.UrlEncode(lastKeyRecordID) : "")
                .Replace("{lastKeyRecordIDXML}", lastKeyRecordID != null ? System.Web.HttpUtility.HtmlEncode(lastKeyRecordID) : "")
                .Replace("{lastKeyRecordID2}", lastKeyRecordID2 != null ? lastKeyRecordID2 : "")
                .Replace("{lastKeyRecordID2URL}", lastKeyRecordID2 != null ? System.Web.HttpUtility.UrlEncode(lastKeyRecordID2) : "")
                .Replace("{lastKeyRecordID2XML}", lastKeyRecordID2 != null ? System.Web.HttpUtility.HtmlEncode(lastKeyRecordID2) : "")
                .Replace("{lastKeyRecordID3}", lastKeyRecordID3 != null ? lastKeyRecordID3 : "")
                .Replace("{lastKeyRecordID3URL}", lastKeyRecordID3 != null ? System.Web.HttpUtility.UrlEncode(lastKeyRecordID3) : "")
                .Replace("{lastKeyRecordID3XML}", lastKeyRecordID3 != null ? System.Web.HttpUtility.HtmlEncode(lastKeyRecordID3) : "")                                
                ;
            return retVal;
        }
        /// <summary>
        /// Same paging and key substitution as the overload above, without request parameter
        /// placeholders. hasMorePagesOfRecords uses this form with blank key IDs.
        /// </summary>
        public static string replaceDataExportMappingHooks(string textValue, int recordsPerPage, int pageNumber, string lastKeyRecordID, string lastKeyRecordID2, string lastKeyRecordID3, string pageIdentifier)
        {            
            string retVal = textValue.Replace("{recordsPerPage}", recordsPerPage.ToString())
                .Replace("{pageOffset}", ((pageNumber - 1) * recordsPerPage).ToString())
                .Replace("{pageNumber}", pageNumber.ToString()).Replace("{pageIndex}", (pageNumber - 1).ToString()).Replace("{lastKeyRecordID}", lastKeyRecordID != null ? lastKeyRecordID : "").Replace("{pageIdentifier}", pageIdentifier != null ? pageIdentifier : "").Replace("{lastKeyRecordIDURL}", lastKeyRecordID != null ? HttpUtility.UrlEncode(lastKeyRecordID) : "").Replace("{lastKeyRecordIDXML}", lastKeyRecordID != null ? HttpUtility.HtmlEncode(lastKeyRecordID) : "").Replace("{lastKeyRecordID2}", lastKeyRecordID2 != null ? lastKeyRecordID2 : "").Replace("{lastKeyRecordID2URL}", lastKeyRecordID2 != null ? HttpUtility.UrlEncode(lastKeyRecordID2) : "").Replace("{lastKeyRecordID2XML}", lastKeyRecordID2 != null ? HttpUtility.HtmlEncode(lastKeyRecordID2) : "").Replace("{lastKeyRecordID3}", lastKeyRecordID3 != null ? lastKeyRecordID3 : "").Replace("{lastKeyRecordID3URL}", lastKeyRecordID3 != null ? HttpUtility.UrlEncode(lastKeyRecordID3) : "").Replace("{lastKeyRecordID3XML}", lastKeyRecordID3 != null ? HttpUtility.HtmlEncode(lastKeyRecordID3) : "")
                ;
            return retVal;
        }
        /// <summary>
        /// Returns the number stored at index 1 of the source field's mapping entry, or -1 when the
        /// field has no mapping. A non-numeric entry makes Convert.ToInt32 throw.
        /// </summary>
        private static int getFieldMappingPos(Dictionary<string, string[]> dataFieldMappings, string sourceFieldName)
        {
            if (dataFieldMappings.ContainsKey(sourceFieldName))
                return Convert.ToInt32(dataFieldMappings[sourceFieldName][1]);
            else
                return -1;
        }
        /// <summary>
        /// Callback shape for turning one JSON record into a T and storing it in a keyed
        /// dictionary. The ref key IDs let the callback hand updated last key record IDs back to
        /// its caller.
        /// </summary>
        public delegate T AddRecordToDataExportDictionary<T>(AdaptorDataMapping dataMapping, JToken dataRecord, int recordNumber, int recordSetIndex, int recordIndex, int pageNumber, ref string lastKeyRecordID, ref string lastKeyRecordID2, ref string lastKeyRecordID3, Dictionary<string, T> recordList, HashSet<string> uniqueKeyRecordIDList, JObject requestParams);        
        /// <summary>
        /// List-based counterpart of the dictionary callback above, with the same ref key ID
        /// contract.
        /// </summary>
        public delegate T AddRecordToDataExportList<T>(AdaptorDataMapping dataMapping, JToken dataRecord, int recordNumber, int recordSetIndex, int recordIndex, int pageNumber, ref string lastKeyRecordID, ref string lastKeyRecordID2, ref string lastKeyRecordID3, List<T> recordList, HashSet<string> uniqueKeyRecordIDList, JObject requestParams);
        /// <summary>
        /// Always appends one field. If the field is mapped, its value is read from the record by
        /// dataType; otherwise, or for an unknown dataType, defaultValue is kept. Type 0 is a
        /// string escaped for a JSON string literal, 4 a raw string, 1 an int, 2 a long, and 3 a
        /// decimal read with 0 as its default.
        /// </summary>
        private static void addDataRecordFieldToImportFieldList(string fieldName, int dataType, string defaultValue, ref List<DataMappingImportField> recordFields, AdaptorDataMapping adaptorDataMapping, JToken dataRecord, int recordIndex)
        {
            if(adaptorDataMapping.exportFieldMap.ContainsKey(fieldName))
            {
                switch (dataType)
                {
                    case 0:
                        // Backslashes are escaped first so the backslashes added for quotes,
                        // newlines and tabs are not doubled. For example a"b\c becomes a\"b\\c.
                        // Carriage returns are dropped rather than escaped.
                        defaultValue = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField(fieldName), dataRecord, recordIndex).Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n").Replace("\t", "\\t").Replace("\r", "");
                        break;
                    case 4:
                        defaultValue = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField(fieldName), dataRecord, recordIndex);
                        break;
                    case 1:
                        defaultValue = UtilsDataParserWebServiceJSON.getRecordFieldValueInt(adaptorDataMapping.getDataMappingSourceField(fieldName), dataRecord, recordIndex).ToString();
                        break;
                    case 2:
                        defaultValue = UtilsDataParserWebServiceJSON.getRecordFieldValueLong(adaptorDataMapping.getDataMappingSourceField(fieldName), dataRecord, recordIndex).ToString();
                        break;
                    case 3:
                        defaultValue = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField(fieldName), dataRecord, recordIndex, 0m).ToString();
                        break;                       
                    default:
                        break;
                }
            }
            // The field is added even when unmapped, so the record always carries every requested
            // field name.
            DataMappingImportField dataMappingImportField = new DataMappingImportField(fieldName, defaultValue);
            recordFields.Add(dataMappingImportField);
        }
        /// <summary>
        /// Builds a filter fragment in the OData datetime literal form from Unix epoch
        /// milliseconds, where 0 means no bound on that side. It starts with " and " so it can be
        /// appended to an existing condition. Both zero gives an empty string. Example: beginDate
        /// 86400000 only gives " and col ge datetime'1970-01-02T00:00:00'".
        /// </summary>
        public static string setRecordDateClause(long beginDate, long endDate, string columnName)
        {
            string append = "";
                
                // The epoch is marked UTC so the millisecond offsets are read as UTC times; the
                // format string carries no zone suffix.
                DateTime utc = DateTime.SpecifyKind(new DateTime(1970, 1, 1), DateTimeKind.Utc);
                if (beginDate != 0 && endDate != 0)
                {
                    DateTime targetDateTime = utc.AddMilliseconds(beginDate);
                    DateTime targetDateTime2 = utc.AddMilliseconds(endDate);
                    append = " and " + columnName + " ge datetime'" + targetDateTime.ToString("yyyy-MM-ddTHH:mm:ss") + "' and " + columnName + " le datetime'" + targetDateTime2.ToString("yyyy-MM-ddTHH:mm:ss") + "'";
                }
                else if (beginDate != 0)
                {
                    DateTime targetDateTime = utc.AddMilliseconds(beginDate);
                    append = " and " + columnName + " ge datetime'" + targetDateTime.ToString("yyyy-MM-ddTHH:mm:ss") + "'";
                }
                else if (endDate != 0)
                {
                    DateTime targetDateTime = utc.AddMilliseconds(endDate);
                    append = " and " + columnName + " le datetime'" + targetDateTime.ToString("yyyy-MM-ddTHH:mm:ss") + "'";
                }            
            return append;
        }
        /// <summary>
        /// Decides whether to request another page. A page size of zero or less always means no
        /// more pages. Without a page record count path it compares the caller's recordCount with
        /// the page size, so a full page such as 100 of 100 means more and 99 means done. With a
        /// path, any one response document reporting a full page is enough.
        /// </summary>
        private static Boolean hasMorePagesOfRecords(AdaptorGeneric1 adaptor, string dataExportLabel, int recordCount, int recordsPerPageCount, int pageNumber, string pageIdentifier, JToken requestParams, string pageRecordCountJsonPath, List<JToken> jsonDataDocuments)
        {
            Boolean morePages = false;
            if (recordsPerPageCount > 0)
            {
                if (!string.IsNullOrWhiteSpace(pageRecordCountJsonPath))
                {
                    //Check the page record count by the Page record count JSON path (if provided) against each data document in all input response data from each paginated request.
                    foreach (JToken jsonData in jsonDataDocuments)
                    {
                        Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, dataExportLabel, 10, "Page Record Count JSON Path: " + pageRecordCountJsonPath + " Page Number: " + pageNumber);
                        // The path is run through the paging hooks with blank key IDs, then
                        // evaluated against the request parameters, not against the document.
                        string recordCountPath = UtilsDataParserWebServiceJSON.evaluateJSONExpression(AdaptorDataSourceTypeWSJSONDataExporter.replaceDataExportMappingHooks(pageRecordCountJsonPath.Trim(), recordsPerPageCount, pageNumber, "", "", "", pageIdentifier), requestParams, 0, 0, pageNumber);
                        Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, dataExportLabel, 10, "Evaluated Page Record Count JSON Path: " + recordCountPath + " Page Number: " + pageNumber);
                        JToken pageRecords = null;
                        if(!string.IsNullOrWhiteSpace(recordCountPath))
                        {
                            // A blank evaluated path leaves pageRecords null, which can only lead
                            // to the JSON-FUNC-EVAL fallback below.
                            pageRecords = jsonData.SelectToken(recordCountPath);
                        }
                        // Only an array counts here; a token that exists but is not an array
                        // neither sets morePages nor triggers the fallback.
                        if(pageRecords != null && pageRecords is JArray && pageRecords.Children().Count() >= recordsPerPageCount)
                        {
                            morePages = true;
                            break;
                        }
                        else if(pageRecords == null && pageRecordCountJsonPath.Trim().StartsWith("==JSON-FUNC-EVAL=="))
                        {
                            // Fallback for paths marked ==JSON-FUNC-EVAL==: the same expression is
                            // evaluated again with the response document itself as input, and the
                            // result is read as a number.
                            Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, dataExportLabel, 10, "No JSON Array found to count page records, checking for direct numeric value from path instead, Page Record Count JSON Path: " + pageRecordCountJsonPath + " Page Number: " + pageNumber);
                            recordCountPath = UtilsDataParserWebServiceJSON.evaluateJSONExpression(AdaptorDataSourceTypeWSJSONDataExporter.replaceDataExportMappingHooks(pageRecordCountJsonPath.Trim(), recordsPerPageCount, pageNumber, "", "", "", pageIdentifier), jsonData, 0, 0, pageNumber);
                            Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, dataExportLabel, 10, "Evaluated JSON path value: " + recordCountPath + ", Page Record Count JSON Path: " + pageRecordCountJsonPath + " Page Number: " + pageNumber);
                            // A null or non-numeric result leaves this document as not indicating
                            // more pages. For example, "100" with a page size of 100 gives true.
                            if (recordCountPath != null && int.TryParse(recordCountPath, out int number) && number >= recordsPerPageCount)
                            {
                                morePages = true;
                                break;
                            }

                        }
                    }
                }
                else
                {
                    if (recordCount >= recordsPerPageCount)
                    {
                        morePages = true;
                    }
                }
            }
            return morePages;
        }
        /// <summary>
        /// Evaluates the record set path expression, then splits it on the literal separator
        /// --UNION-- into several paths. For example "$.a--UNION--$.b" gives two paths, and a path
        /// without the separator gives a one-element array.
        /// </summary>
        private static string[] getRecordSetPaths(string recordSetPath, JObject requestParams, int pageNumber)
        {            
            return Regex.Split(UtilsDataParserWebServiceJSON.evaluateJSONExpression(recordSetPath, requestParams, 0, 0, pageNumber), "--UNION--");
        }
        /// <summary>
        /// Saves one page of response data. A {pageNumber} marker in the file name is replaced by
        /// the page number, so C:\out\orders_{pageNumber}.json on page 3 is written as
        /// C:\out\orders_3.json. Page 1 must come first: it places the lock file and deletes
        /// earlier files matching the name with the marker turned into *. Each step runs only if no
        /// earlier step failed. The lock file is left in place for
        /// removeResponseDataDirectoryIncompleteFile to clear.
        /// </summary>
        private static ESDocument saveResponseDataToDirectory(string responseData, string filePath, int pageNumber, AdaptorGeneric1 adaptor, string dataMappingLabel)
        {
            ESDocument esDocument = new ESDocument(WebResultConstants.RESULT_SUCCESS, "");
            // Directory paths are joined with a Windows backslash.
            string directoryPath = System.IO.Path.GetDirectoryName(filePath) + "\\";
            string fileName = Path.GetFileName(filePath);
            string pagedIndicator = "{pageNumber}";
            if (pageNumber == 1)
            {
                try
                {
                    Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, dataMappingLabel, 10, "Attempt to place data save response data lock file at location: " + directoryPath + AdaptorDataSourceTypeWSJSONDataExporter.DATA_FILES_INCOMPLETE_FILE_NAME);
                    // An existing lock file is kept, so a directory left incomplete by an earlier
                    // run stays marked.
                    if (!System.IO.File.Exists(directoryPath + AdaptorDataSourceTypeWSJSONDataExporter.DATA_FILES_INCOMPLETE_FILE_NAME))
                    {
                        System.IO.File.WriteAllText(directoryPath + AdaptorDataSourceTypeWSJSONDataExporter.DATA_FILES_INCOMPLETE_FILE_NAME, "This file denotes that the data in this directory is saved in an incomplete state by the Connector.");
                    }
                }
                catch (Exception e)
                {
                    esDocument.resultStatus = WebResultConstants.RESULT_ERROR;
                    esDocument.message = "Unable to place Data Incomplete Locking file to the response data directory. Error: " + e.Message + " File Path: " + directoryPath + AdaptorDataSourceTypeWSJSONDataExporter.DATA_FILES_INCOMPLETE_FILE_NAME;
                    Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, dataMappingLabel, 10, esDocument.message);

                }
                // Old files are cleared only once the lock is in place, so a failure between
                // clearing and saving still leaves the directory marked incomplete.
                if (esDocument.resultStatus == 1)
                {
                    Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, dataMappingLabel, 10, "Attempt to clear previously saved response data files at the location: " + directoryPath + fileName.Replace(pagedIndicator, "*"));
                    string filePathDelete = "";
                    try
                    {
                        // With no {pageNumber} marker the pattern is the exact file name, so only
                        // that one file is deleted and later pages overwrite the same file.
                        foreach (String file in System.IO.Directory.GetFiles(directoryPath, fileName.Replace(pagedIndicator, "*")))
                        {
                            filePathDelete = file;
                            // A broad pattern such as * could match the lock file itself;
                            // comparing upper-cased paths keeps it from being deleted.
                            if (file.ToUpper() != (directoryPath + DATA_FILES_INCOMPLETE_FILE_NAME).ToUpper())
                            {
                                System.IO.File.Delete(file);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        esDocument.resultStatus = WebResultConstants.RESULT_ERROR;
                        esDocument.message = "Unable to delete old data files from the response data directory. Error: " + e.Message + " File Path: " + directoryPath + DATA_FILES_INCOMPLETE_FILE_NAME;
                        Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, dataMappingLabel, 10, esDocument.message);
                    }
                }
            }
            if (esDocument.resultStatus == 1)
            {
                Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, dataMappingLabel, 10, "Attempt to save response data file, file name: " + fileName, " file path: " + filePath.Replace(pagedIndicator, pageNumber.ToString()));
                // A path ending in a separator has an empty file name and is rejected rather than
                // written.
                if (!string.IsNullOrWhiteSpace(fileName))
                {
                    string filePathToSave = filePath.Replace(pagedIndicator, pageNumber.ToString());
                    try
                    {
                        System.IO.File.WriteAllText(filePathToSave, responseData);
                        Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, dataMappingLabel, 10, "Response data file successfully saved at file path: " + filePathToSave);
                    }
                    catch (Exception e)
                    {
                        esDocument.resultStatus = WebResultConstants.RESULT_ERROR;
                        esDocument.message = "Unable to save response data files from the response directory. Error: " + e.Message + " File Path: " + filePathToSave;
                        Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, dataMappingLabel, 10, "Failed to save response data to file. Error: " + e.Message + " file path: " + filePathToSave);

                    }
                }
                else
                {
                    esDocument.resultStatus = WebResultConstants.RESULT_ERROR;
                    esDocument.message = "Empty response data file name is not allowed.";
                    Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, dataMappingLabel, 10, "Failed to save response data to file due to no file name set.");
                }
            }
            return esDocument;
        }
        /// <summary>
        /// Removes the lock file from each mapping's response storage directory when removeFiles is
        /// true. Mappings that are null or have a blank storage location are skipped, and the
        /// result of each removal is not inspected.
        /// </summary>
        private static void removeDataExportsResponseDataDirectoryIncompleteFiles(bool removeFiles, List<AdaptorDataMapping> dataExports)
        {
            if (removeFiles)
            {
                foreach(AdaptorDataMapping dataMapping in dataExports)
                {
                    if(dataMapping != null && !string.IsNullOrWhiteSpace(dataMapping.sourceResponseStorageLocation))
                    {
                        removeResponseDataDirectoryIncompleteFile(dataMapping.sourceResponseStorageLocation);
                    }
                }
            }
        }
        /// <summary>
        /// Deletes the lock file in the directory of filePath if it exists. A null or empty path
        /// returns success without touching the disk. A failed delete is reported in the returned
        /// document rather than thrown.
        /// </summary>
        private static ESDocument removeResponseDataDirectoryIncompleteFile(string filePath)
        {
            ESDocument esDocument = new ESDocument(WebResultConstants.RESULT_SUCCESS, "");
            if (!string.IsNullOrEmpty(filePath))
            {
                string directoryPath = System.IO.Path.GetDirectoryName(filePath) + "\\";
                try
                {
                    if (System.IO.File.Exists(directoryPath + DATA_FILES_INCOMPLETE_FILE_NAME))
                    {
                        System.IO.File.Delete(directoryPath + DATA_FILES_INCOMPLETE_FILE_NAME);
                    }
                }
                catch (Exception e)
                {
                    esDocument.resultStatus = WebResultConstants.RESULT_ERROR;
                    esDocument.message = "Unable to remove the Data Incomplete Locking file to the response data directory. Any data files in this directory may not be able to be read by the Connector until this file is removed. Error: " + e.Message + " File Path: " + directoryPath + AdaptorDataSourceTypeWSJSONDataExporter.DATA_FILES_INCOMPLETE_FILE_NAME;
                }
            }
            return esDocument;
        }
        #endregion

    }
}
