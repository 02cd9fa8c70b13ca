using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.IO;
using ConnectorLibrary;
using EcommerceStandardsDocuments;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace AdaptorGeneric1
{
    public partial class AdaptorDataSourceTypeWSJSONDataExporter
    {
        /// <param name="recordDictionary">The stored records are accumulated in this dictionary</param>
        /// <param name="uniqueKeyRecordIDList">This is a list or uniqie key ids if records are know to be duplicated and must be ignored in the record store. NOTE: declaring it here to avoid concurrency issues with multi threaded parsers by declaring it in the callng function</param>
        public static ESDocument requestRecordData<T>(AddRecordToDataExportDictionary<T> addRecordToDictionaryMethod, Dictionary<string,T> recordDictionary, HashSet<string> uniqueKeyRecordIDList, 
            AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, string dataExportLabel, JObject requestParams, string dataSourceSessionID) 
        {
            // The mapping's own source fields are used, with sourceResult as the expected
            // response.
            return AdaptorDataSourceTypeWSJSONDataExporter.requestRecordData<T>(addRecordToDictionaryMethod, recordDictionary, uniqueKeyRecordIDList,
                adaptor, dataExport, dataExportLabel, requestParams, dataSourceSessionID,
                dataExport.sourceURILocation, dataExport.sourceTable, dataExport.sourceContent, dataExport.sourceHeaders, dataExport.sourceResult);
        }

        /// <param name="recordDictionary">The stored records are accumulated in this dictionary</param>
        /// <param name="uniqueKeyRecordIDList">This is a list or uniqie key ids if records are know to be duplicated and must be ignored in the record store. NOTE: declaring it here to avoid concurrency issues with multi threaded parsers by declaring it in the callng function</param>
        public static ESDocument requestRecordData<T>(AddRecordToDataExportDictionary<T> addRecordToDictionaryMethod, Dictionary<string, T> recordDictionary, HashSet<string> uniqueKeyRecordIDList,
            AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, string dataExportLabel, JObject requestParams, string dataSourceSessionID,
            string sourceURILocation, string sourceTable, string sourceContent, string sourceHeaders, string responseExpectedResult) 
        {
            List<JToken> jsonDataDocuments = new List<JToken>();

            // Null record data means the records are read from the URI instead of being supplied.
            return AdaptorDataSourceTypeWSJSONDataExporter.requestRecordData<T>(addRecordToDictionaryMethod, recordDictionary, uniqueKeyRecordIDList,
                adaptor, dataExport, dataExportLabel, requestParams, dataSourceSessionID,
                sourceURILocation, sourceTable, sourceContent, sourceHeaders, responseExpectedResult, null, false, ref jsonDataDocuments);
        }

        /// <param name="recordDictionary">The stored records are accumulated in this dictionary</param>
        /// <param name="uniqueKeyRecordIDList">This is a list or uniqie key ids if records are know to be duplicated and must be ignored in the record store.</param>
        public static ESDocument requestRecordData<T>(AddRecordToDataExportDictionary<T> addRecordToDictionaryMethod, Dictionary<string, T> recordDictionary, HashSet<string> uniqueKeyRecordIDList,
            AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, string dataExportLabel, JObject requestParams, string dataSourceSessionID, 
            string sourceURILocation, string sourceTable, string sourceContent, string sourceHeaders, string responseExpectedResult, 
            List<JToken> jsonRecordData, Boolean returnJsonDocuments, ref List<JToken> returnedJsonDocuments)
        {
            ESDocument esDataRecords = new ESDocument(WebResultConstants.RESULT_ERROR_UNKNOWN,"");
            AdaptorDataSourceWSJSON wsSource = (AdaptorDataSourceWSJSON)dataExport.adaptorDataSource;

            String apiIntervalContent = "";
            String apiIntervalContent2 = "";
            String apiIntervalContent3 = "";
            String apiIntervalPage = "";

            bool successful = true;
            Boolean hasMoreData = true;
            int pageNumber = 1;
            int recordCount = 0;
            // Both indexes start at -1 so the first increment makes them 0.
            int recordSetIndex = -1;
            int recordDocumentIndex = -1;
            bool requestPerformed = true;
            string[] exportLocalFilePathList = new string[0];           //this array is across all export local files in the target file. It is a list of the datasets in each file

            JObject profileAndBookmarkData = new JObject();             //this object has the profiles and bookmarks in it for easy access if they are stored locally
            bool isDataStoredLocallyInTable = true;                     //this indicates if data and tables are stored locally

            try
            {
                // A null set is replaced by a local one so the callback always receives a set. The
                // caller does not see the replacement.
                if (uniqueKeyRecordIDList == null) 
                {
                    uniqueKeyRecordIDList = new HashSet<string>();
                }

                while (hasMoreData)
                {
                    // Each page must earn a further pass. Only the local-file branch or
                    // hasMorePagesOfRecords can set this back to true.
                    hasMoreData = false;

                    List<JToken> webRecordData = new List<JToken>();
                    WebResultHTTPResponse webResult = new WebResultHTTPResponse(1,"");

                    String requestURI = wsSource.dataSourceHTTPProtocol + wsSource.dataSourceAddress + replaceDataExportMappingHooks(sourceURILocation, wsSource.recordsPerPageCount, pageNumber, apiIntervalContent, apiIntervalContent2, apiIntervalContent3, apiIntervalPage);
                    String sourceContentEvaluated = replaceDataExportMappingHooks(sourceContent, wsSource.recordsPerPageCount, pageNumber, apiIntervalContent, apiIntervalContent2, apiIntervalContent3, apiIntervalPage);
                    String sourceHeadersEvaluated = replaceDataExportMappingHooks(sourceHeaders, wsSource.recordsPerPageCount, pageNumber, apiIntervalContent, apiIntervalContent2, apiIntervalContent3, apiIntervalPage);

                    // requestParams must not be null here. These values are set before the request
                    // so the service call sees the current page and identifier.
                    requestParams["pageNumber"] = pageNumber;
                    requestParams["pageIdentifier"] = apiIntervalPage;

                    ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, dataExportLabel, 10, "API URI: " + requestURI + " Page Number: " + pageNumber);

                    ///from local file or HTTP?
                    if (jsonRecordData != null && jsonRecordData.Count > 0)             //if the data was sent manually in the array
                    {
                        // Supplied documents are processed once. hasMoreData stays false, and the
                        // paging check is skipped because no request was made.
                        webRecordData = jsonRecordData;
                        requestPerformed = false;
                    }
                    else
                    {
                        if (requestURI.StartsWith("file:///"))
                        {
                            //only generate the filenames on the first process
                            if (pageNumber == 1)
                            {
                                // The file list, the profile and bookmark data and the local-table
                                // flag are built only on page 1 and reused by every later page.
                                exportLocalFilePathList = AdaptorDataSourceTypeWSJSONDataExporter.getExportDataLocalFileList(requestURI, requestParams, out profileAndBookmarkData, out isDataStoredLocallyInTable);
                            }

                            //if we have exceeded the number of files to work on then moe on

                            if (pageNumber > exportLocalFilePathList.Length)
                            {
                                // This also covers an empty file list on page 1. webRecordData
                                // becomes null, so the loop leaves through the failure branch with
                                // the status 1 and empty message the result was created with, and
                                // the cleanup of incomplete files is not run.
                                hasMoreData = false;
                                requestPerformed = false;
                                webRecordData = null;
                            }
                            else
                            {
                                hasMoreData = true; ;
                                // Pages are 1-based and each local file is one page. With 3 files,
                                // pages 1 to 3 read indexes 0 to 2.
                                webResult = AdaptorDataSourceTypeWSJSONDataExporter.getExportDataFromLocalFile(adaptor, wsSource, new String[] { exportLocalFilePathList[pageNumber - 1] }, dataExportLabel, out webRecordData, profileAndBookmarkData, isDataStoredLocallyInTable);

                                // After the last file the paging check is skipped, since the file
                                // list alone decides how many pages there are.
                                if (pageNumber >= exportLocalFilePathList.Length)
                                {
                                    hasMoreData = false;
                                    requestPerformed = false;
                                }
                                else
                                {
                                    hasMoreData = true;
                                }
                            }
                        }
                        else
                        {
                            // The service call can hand back a different requestParams object. All
                            // later pages and record set paths use the returned one.
                            webResult = AdaptorDataSourceTypeWSJSONDataExporter.getExportDataFromWebService(adaptor, wsSource, requestURI, dataSourceSessionID, dataExportLabel, sourceContentEvaluated, sourceHeadersEvaluated, responseExpectedResult, dataExport.sourceMethod, dataExport.sourceResponseStorageLocation, pageNumber, requestParams, out webRecordData, out requestParams);
                        }
                    }

                    // A status other than 1, or no documents at all, ends the export as a failure.
                    if (webResult.resultStatus == 1 && webRecordData != null)
                    {
                        // The count restarts on every page, so hasMorePagesOfRecords sees only
                        // this page's records. The callback gets the count both 1-based
                        // (recordCount + 1) and 0-based.
                        recordCount = 0;

                        foreach (JToken record_JSON in webRecordData)
                        {
                            recordSetIndex = -1;
                            // This index is never reset between pages, so the error message
                            // reports a document index across the whole export. The record set
                            // index restarts at 0 for each document.
                            recordDocumentIndex++;
                      
                            // The paths are resolved again for each document because they may
                            // depend on requestParams and the page number, which change between
                            // pages.
                            string[] recordSetPathList = getRecordSetPaths(sourceTable, requestParams, pageNumber);
                            foreach (string recordSetPath in recordSetPathList)
                            {
                                recordSetIndex++;

                                ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, dataExportLabel, 10, "Record Set Path: " + recordSetPath);
                                // A path that matches nothing yields no tokens, so that record set
                                // adds no records instead of failing.
                                IEnumerable<JToken> recordSet_JSON = record_JSON.SelectTokens(recordSetPath.Trim());
                                foreach (JToken recordData_JSON in recordSet_JSON)
                                {
                                    //NOTE: we need to use ref since this arguement is passed into the function and may need to be modified
                                    // if some logic for example where a response is wrongly escaped json when it should have been unescaped
                                    addRecordToDictionaryMethod(dataExport, recordData_JSON, recordCount + 1, recordSetIndex, recordCount, pageNumber, ref apiIntervalContent, ref apiIntervalContent2, ref apiIntervalContent3, recordDictionary, uniqueKeyRecordIDList, requestParams);

                                    recordCount++;
                                }
                            }
                            // Each document overwrites the page identifier, so when a page holds
                            // several documents the last one decides the identifier for the next
                            // request.
                            if (!String.IsNullOrWhiteSpace(dataExport.intervalField))
                            {
                                apiIntervalPage = UtilsDataParserWebServiceJSON.getRecordFieldValueString(UtilsDataParserWebServiceJSON.evaluateJSONExpression(replaceDataExportMappingHooks(dataExport.intervalField, wsSource.recordsPerPageCount, pageNumber, null, null, null, apiIntervalPage), requestParams, 0, 0, pageNumber), record_JSON, 0, 0, pageNumber);
                            }

                            // Documents are only collected when asked. The shorter overloads pass
                            // false and a fresh list that is then discarded.
                            if (returnJsonDocuments) { returnedJsonDocuments.Add(record_JSON); }
                        }

                        // The paging check is only asked when the file branch has not already
                        // decided and a real request was made. With local files this keeps the
                        // page count tied to the file list.
                        if (!hasMoreData && requestPerformed)
                        {
                            hasMoreData = hasMorePagesOfRecords(adaptor, dataExportLabel, recordCount, wsSource.recordsPerPageCount, pageNumber, apiIntervalPage, requestParams, dataExport.intervalTable, webRecordData);
                        }
                    }
                    else
                    {
                        // The break skips pageNumber++ and the success block, so the
                        // incomplete-file cleanup only runs when every page succeeded.
                        esDataRecords.resultStatus = webResult.resultStatus;
                        esDataRecords.message = webResult.message;
                        successful = false;
                        break;
                    }
                    pageNumber++;
                }

                if (successful)
                {
                    esDataRecords.resultStatus = WebResultConstants.RESULT_SUCCESS;
                    esDataRecords.message = "";

                    removeDataExportsResponseDataDirectoryIncompleteFiles(successful, new List<AdaptorDataMapping>() { dataExport });
                }
            }
            catch (Exception e)
            {
                // The indexes show where processing stopped. An exception also skips the
                // incomplete-file cleanup.
                esDataRecords.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, dataExportLabel, 4, e.Message + " Document Index: " + recordDocumentIndex + " Record Set Index: " + recordSetIndex + " Record Index: " + recordCount);
                esDataRecords.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
            }

            return esDataRecords;
        }

        /// <param name="recordList">The stored records are accumulated in this list</param>
        public static ESDocument requestRecordData<T>(AddRecordToDataExportList<T> addRecordToListMethod, List<T> recordList, HashSet<string> uniqueKeyRecordIDList,
            AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, string dataExportLabel, JObject requestParams, string dataSourceSessionID) 
        {
            return AdaptorDataSourceTypeWSJSONDataExporter.requestRecordData<T>(addRecordToListMethod, recordList, uniqueKeyRecordIDList,
                adaptor, dataExport, dataExportLabel, requestParams, dataSourceSessionID, dataExport.sourceURILocation, dataExport.sourceTable, 
                dataExport.sourceContent, dataExport.sourceHeaders, dataExport.sourceResult);
        }

        /// <param name="recordList">The stored records are accumulated in this list</param>
        public static ESDocument requestRecordData<T>(AddRecordToDataExportList<T> addRecordToListMethod, List<T> recordList, HashSet<string> uniqueKeyRecordIDList, 
            AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, string dataExportLabel, JObject requestParams, string dataSourceSessionID,
            string sourceURILocation, string sourceTable, string sourceContent, string sourceHeaders, string responseExpectedResult) 
        {
            List<JToken> jsonDataDocuments = new List<JToken>();

            return AdaptorDataSourceTypeWSJSONDataExporter.requestRecordData<T>(addRecordToListMethod, recordList, uniqueKeyRecordIDList,
                adaptor, dataExport, dataExportLabel, requestParams, dataSourceSessionID, sourceURILocation, sourceTable, 
                sourceContent, sourceHeaders, responseExpectedResult, null, false, ref jsonDataDocuments);
        }


        /// <summary>
        /// Requests a bunch of records from a data source
        /// This outer function handles the processing of the data to get it out a raw form in a datasource and store it in various forms.
        /// The inner function then takes this and manipulates it based on the user wishes specified in the mappings
        /// </summary>
        /// <param name="requestParams">These are the parameters that might be needed in replacing fields from previously downloaded values</param>
        public static ESDocument requestRecordData<T>(AddRecordToDataExportList<T> addRecordToListMethod, List<T> recordList, HashSet<string> uniqueKeyRecordIDList,
            AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, string dataExportLabel, JObject requestParams, string dataSourceSessionID, 
            string sourceURILocation, string sourceTable, string sourceContent, string sourceHeaders, string responseExpectedResult, 
            List<JToken> jsonRecordData, Boolean returnJsonDocuments, ref List<JToken> returnedJsonDocuments)
        {
            ESDocument esDataRecords = new ESDocument(WebResultConstants.RESULT_ERROR_UNKNOWN,"");
            AdaptorDataSourceWSJSON wsSource = (AdaptorDataSourceWSJSON)dataExport.adaptorDataSource;

            String apiIntervalContent = "";
            String apiIntervalContent2 = "";
            String apiIntervalContent3 = "";
            String apiIntervalPage = "";

            bool successful = true;
            Boolean hasMoreData = true;
            // This plays the same role as requestPerformed in the dictionary version: false stops
            // the paging check from being consulted.
            Boolean hasMoreRecordsLastResortCounter = true;
            int pageNumber = 1;
            int recordCount = 0;
            int recordSetIndex = -1;
            int recordDocumentIndex = -1;

            string[] exportLocalFilePathList = new string[0];               //this array is across all export local files in the target file. It is a list of the datasets in each file

            JObject profileAndBookmarkData = new JObject();                 //this object has the profiles and bookmarks in it for easy access if they are stored locally
            bool isDataStoredLocallyInTable = true;                         //this indicates if data and tables are stored locally

            try
            {
                if (uniqueKeyRecordIDList == null) 
                {
                    uniqueKeyRecordIDList = new HashSet<string>();
                }

                while (hasMoreData)
				{
				    hasMoreData = false;

                    List<JToken> webRecordData = new List<JToken>();
                    WebResultHTTPResponse webResult = new WebResultHTTPResponse(1,"");

                        requestParams["pageNumber"] = pageNumber;
                        requestParams["pageIdentifier"] = apiIntervalPage;
                        // The last key values from the previous page are published so the hooks
                        // below and the service can build the next request from them. All three
                        // are empty on page 1.
                        requestParams["lastKeyRecordID"] = apiIntervalContent;
                        requestParams["lastKeyRecordID2"] = apiIntervalContent2;
                        requestParams["lastKeyRecordID3"] = apiIntervalContent3;

                        String requestURI = wsSource.dataSourceHTTPProtocol + wsSource.dataSourceAddress + replaceDataExportMappingHooks(sourceURILocation, wsSource.recordsPerPageCount, pageNumber, apiIntervalContent, apiIntervalContent2, apiIntervalContent3, apiIntervalPage, requestParams);
                        String requestContent = replaceDataExportMappingHooks(sourceContent, wsSource.recordsPerPageCount, pageNumber, apiIntervalContent, apiIntervalContent2, apiIntervalContent3, apiIntervalPage, requestParams);
                        String dataRequestHeaders = replaceDataExportMappingHooks(sourceHeaders, wsSource.recordsPerPageCount, pageNumber, apiIntervalContent, apiIntervalContent2, apiIntervalContent3, apiIntervalPage, requestParams);

                        ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, dataExportLabel, 10, "API URI: " + requestURI + " Page Number: " + pageNumber);

                        ///from local file or HTTP?
                        if (jsonRecordData != null && jsonRecordData.Count > 0)             //if the data was sent manually in the array
                        {
                            webRecordData = jsonRecordData;
                            // Supplied documents are processed in one pass with no paging check.
                            hasMoreRecordsLastResortCounter = false;
                        }
                        else
                        {
                            if (requestURI.StartsWith("file:///"))
                            {
                                //only generate the filenames on the first process
                                if (pageNumber == 1)
                                {
                                    // The file list, the profile and bookmark data and the
                                    // local-table flag are built only on page 1 and reused by
                                    // later pages.
                                    exportLocalFilePathList = AdaptorDataSourceTypeWSJSONDataExporter.getExportDataLocalFileList(requestURI, requestParams, out profileAndBookmarkData, out isDataStoredLocallyInTable);
                                }

                                //if we have exceeded the number of files to work on then moe on

                                if (pageNumber > exportLocalFilePathList.Length)
                                {
                                    hasMoreData = false;
                                    hasMoreRecordsLastResortCounter = false;
                                    // An empty file list reaches the failure branch with status 1
                                    // and an empty message, and the cleanup of incomplete files is
                                    // skipped.
                                    webRecordData = null;
                                }
                                else
                                {
                                    hasMoreData = true; ;
                                    // Page N reads file N - 1; with 3 files, pages 1 to 3 read
                                    // indexes 0 to 2.
                                    webResult = AdaptorDataSourceTypeWSJSONDataExporter.getExportDataFromLocalFile(adaptor, wsSource, new String[] { exportLocalFilePathList[pageNumber - 1] }, dataExportLabel, out webRecordData, profileAndBookmarkData, isDataStoredLocallyInTable);

                                    // The last file ends paging without consulting
                                    // hasMorePagesOfRecords.
                                    if (pageNumber >= exportLocalFilePathList.Length)
                                    {
                                        hasMoreData = false;
                                        hasMoreRecordsLastResortCounter = false;
                                    }
                                    else
                                    {
                                        hasMoreData = true;
                                    }
                                }
                            }
                            else
                            {
                                // requestParams may be replaced by the service call, and the
                                // returned object is used from here on.
                                webResult = AdaptorDataSourceTypeWSJSONDataExporter.getExportDataFromWebService(adaptor, wsSource, requestURI, dataSourceSessionID, dataExportLabel, requestContent, dataRequestHeaders, responseExpectedResult, dataExport.sourceMethod, dataExport.sourceResponseStorageLocation, pageNumber, requestParams, out webRecordData, out requestParams);
                            }
                        }

                        // A status other than 1, or null data, ends the export as a failure.
                        if (webResult.resultStatus == 1 && webRecordData != null)
                        {
                            // The count restarts per page, so the paging check sees only this
                            // page's records.
                            recordCount = 0;
                            foreach (JToken recordDocumentData_JSON in webRecordData)
                            {
                                recordSetIndex = -1;
                                recordDocumentIndex++;
                                //when the data source is ther same as the server being read then we have multiple record sets in a document
                                string[] recordSetPathList = getRecordSetPaths(sourceTable, requestParams, pageNumber);
                                foreach (string recordSetPath in recordSetPathList)
                                {
                                    recordSetIndex++;

                                    ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, dataExportLabel, 10, "Record Set Path: " + recordSetPath);
                                    IEnumerable<JToken> recordSet_JSON = recordDocumentData_JSON.SelectTokens(recordSetPath.Trim());

                                    foreach (JToken recordData_JSON in recordSet_JSON)
                                    {
                                        //NOTE: we need to use ref since this arguement is passed into the function and may need to be modified
                                        // if some logic for example where a response is wrongly escaped json when it should have been unescaped
                                        addRecordToListMethod(dataExport, recordData_JSON, recordCount + 1, recordSetIndex, recordCount, pageNumber, ref apiIntervalContent, ref apiIntervalContent2, ref apiIntervalContent3, recordList, uniqueKeyRecordIDList, requestParams);
                                        recordCount++;
                                    }
                                }

                                if (!String.IsNullOrWhiteSpace(dataExport.intervalField)) 
                                {
                                    // The last document in a page decides the identifier for the
                                    // next request.
                                    apiIntervalPage = UtilsDataParserWebServiceJSON.getRecordFieldValueString(UtilsDataParserWebServiceJSON.evaluateJSONExpression(replaceDataExportMappingHooks(dataExport.intervalField, wsSource.recordsPerPageCount, pageNumber, null, null, null, apiIntervalPage), requestParams, 0, 0, pageNumber), recordDocumentData_JSON, 0, 0, pageNumber);
                                }

                                if (returnJsonDocuments) { returnedJsonDocuments.Add(recordDocumentData_JSON); }
                            }

                            // This only runs when the file branch has not decided and the data was
                            // not supplied directly.
                            if (!hasMoreData && hasMoreRecordsLastResortCounter)
                            {
                                hasMoreData = hasMorePagesOfRecords(adaptor, dataExportLabel, recordCount, wsSource.recordsPerPageCount, pageNumber, apiIntervalPage, requestParams, dataExport.intervalTable, webRecordData);
                            }
                        }
                        else
                        {
                            esDataRecords.resultStatus = webResult.resultStatus;
                            esDataRecords.message = webResult.message;
                            successful = false;
                            // The break skips pageNumber++ and the success block, so cleanup only
                            // runs when every page succeeded.
                            break;
                        }
                    pageNumber++;
				}

                if (successful)
                {
                    esDataRecords.resultStatus = WebResultConstants.RESULT_SUCCESS;
                    esDataRecords.message = "";

                    removeDataExportsResponseDataDirectoryIncompleteFiles(successful, new List<AdaptorDataMapping>() { dataExport });
                }
            }
            catch (Exception e)
            {
                // An exception also skips the incomplete-file cleanup; the indexes show where
                // processing stopped.
                esDataRecords.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, dataExportLabel, 4, e.Message + " Document Index: " + recordDocumentIndex + " Record Set Index: " + recordSetIndex + " Record Index: " + recordCount);
                esDataRecords.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
            }

            return esDataRecords;
        }

        /// <summary>
        /// Passes null request parameters to the full overload; the out requestParams is whatever
        /// that overload returns.
        /// </summary>
        private static WebResultHTTPResponse getExportDataFromWebService(AdaptorGeneric1 adaptor, AdaptorDataSourceWSJSON dataSource, string requestURL, string dataSourceSessionID, string dataMappingLabel, string requestContent, string dataRequestHeaders, string expectedResponseRegex, string requestMethod, string responseDataFilePath, int pageNumber, out List<JToken> jsonDataDocuments, out JObject requestParams) 
        {
            return AdaptorDataSourceTypeWSJSONDataExporter.getExportDataFromWebService(adaptor, dataSource, requestURL, dataSourceSessionID, dataMappingLabel, requestContent, dataRequestHeaders, expectedResponseRegex, requestMethod, responseDataFilePath, pageNumber, null, out jsonDataDocuments, out requestParams);
        }
    }
}
