/*
 * Builds export documents of makers, maker models, maker model attributes and maker model mappings
 * from records returned by a JSON web service data source. getMakers, getMakerModels and
 * getMakerModelAttributeRecords hand requestRecordData a per-record callback and the collection it
 * should fill; each callback reads the mapped fields of one JSON record and keeps it only when its
 * key fields are non-blank. getMakerModelMappings instead runs its own paging loop: it substitutes
 * paging state into the request URL, content and headers, fetches each page, walks every record
 * set path and asks hasMorePagesOfRecords whether to fetch again. Every document method starts
 * from RESULT_ERROR_UNKNOWN and attaches records, configs and a success status only when a flag
 * shows the whole export succeeded; otherwise the error status and message explain why.
 */
using System;
using System.Collections.Generic;
using ConnectorLibrary;
using EcommerceStandardsDocuments;
using Newtonsoft.Json.Linq;

namespace AdaptorGeneric1
{
    public partial class AdaptorDataSourceTypeWSJSONDataExporter
    {
        /// <summary>
        /// Returns the makers document. A missing mapping or an empty built query gives an
        /// incorrect-configuration error, a thrown exception gives a data-source-processing error,
        /// and a non-1 status from requestRecordData is copied through; only a status of 1 attaches
        /// the collected records.
        /// </summary>
        public static ESDocumentMaker getMakers(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, string dataSourceSessionID)
        {
            // Starts as an unknown error with null records and configs, so any path that never
            // reaches the success block returns no data.
            ESDocumentMaker exportMakers = new ESDocumentMaker(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Makers", 5, "", AdaptorDataSourceTypeWSJSONDataImporter.DATA_SOURCE_INTERNAL_NAME), null, null);

            // The cast is to the parameter's own type, so export and dataExport are the same
            // object and are used interchangeably below.
            AdaptorDataMapping export = (AdaptorDataMapping)dataExport;
            // Handed to requestRecordData together with addMakerRecordToList, which appends
            // accepted records to the list it receives.
            List<ESDRecordMaker> recordList = new List<ESDRecordMaker>();
            Dictionary<string, string> configs = new Dictionary<string, string>();
            bool hadDataForExport = false;

            JObject requestParams = new JObject();
            // The null test runs first, so builtDataQuery is only read on a real mapping; an empty
            // query string counts as misconfiguration.
            if(export != null && export.builtDataQuery.Length > 0)
            {
                try
                {
                    // requestParams starts as an empty JSON object for this request sequence.
                    ESDocument exportResults = requestRecordData<ESDRecordMaker>(addMakerRecordToList, recordList, null, adaptor, dataExport, "Makers", requestParams, dataSourceSessionID);

                    // Only a status of exactly 1 counts as success; anything else copies the
                    // status and message onto the returned document and leaves the flag false, so
                    // no records are attached.
                    if(exportResults.resultStatus == 1)
                    {
                        // The "dataFields" config lists the columns generated from exportFieldMap,
                        // the same map the callback uses to decide which optional fields to read.
                        configs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
                        hadDataForExport = true;
                    }
                    else
                    {
                        exportMakers.resultStatus = exportResults.resultStatus;
                        exportMakers.message = exportResults.message;
                    }

                }
                catch(Exception ex)
                {
                    // Any exception, including one thrown inside the callback, replaces the result
                    // with the exception message; records gathered before the throw are dropped
                    // because the flag stays false.
                    exportMakers.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Makers", 4, ex.Message);
                    exportMakers.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    hadDataForExport = false;
                }
            }
            else
            {
                // Reached when the mapping is null or its built query is empty.
                exportMakers.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Makers", 6, "");
                exportMakers.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                hadDataForExport = false;
            }

            if(hadDataForExport)
            {
                // Called here only on success, so its first argument is always true at this point.
                removeDataExportsResponseDataDirectoryIncompleteFiles(hadDataForExport, new List<AdaptorDataMapping> { export });

                // The list is copied into an array, so later changes to recordList do not reach
                // the document.
                exportMakers.dataRecords = recordList.ToArray();
                exportMakers.configs = configs;

                // Overwrites the initial unknown error status and message only after records and
                // configs are in place.
                exportMakers.resultStatus = WebResultConstants.RESULT_SUCCESS;
                exportMakers.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Makers", 1, "");
            }
            return exportMakers;
        }
        /// <summary>
        /// Builds one maker record and appends it when keyMakerID is non-blank and differs from the
        /// key of the record handled just before, so only consecutive repeats are merged: keys A,
        /// A, B, A add A, B, A. The record is returned whether or not it was added.
        /// </summary>
        public static ESDRecordMaker addMakerRecordToList(AdaptorDataMapping export, JToken dataRecord, int recordNumber, int recordSetIndex, int recordIndex, int pageNumber, ref string lastKeyRecordID, ref string lastKeyRecordID2, ref string lastKeyRecordID3, List<ESDRecordMaker> recordList, HashSet<string> uniqueKeyRecordIDList, JObject requestParams)
        {
            ESDRecordMaker exportRecord = new ESDRecordMaker();

            // keyMakerID is read without checking exportFieldMap, unlike every optional field
            // below.
            exportRecord.keyMakerID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyMakerID"), dataRecord, recordIndex, recordSetIndex, pageNumber);

            // Compared through the ref parameter, which carries the previous record's key from one
            // call to the next.
            if(!String.IsNullOrWhiteSpace(exportRecord.keyMakerID) && (lastKeyRecordID != exportRecord.keyMakerID))
            {
                // Each optional field is read only when mapped; unmapped fields keep the defaults
                // of a new ESDRecordMaker.
                if(export.exportFieldMap.ContainsKey("makerCode"))
                {
                    exportRecord.makerCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("makerCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if(export.exportFieldMap.ContainsKey("name"))
                {
                    exportRecord.name = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("name"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if(export.exportFieldMap.ContainsKey("makerSearchCode"))
                {
                    exportRecord.makerSearchCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("makerSearchCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if(export.exportFieldMap.ContainsKey("groupClass"))
                {
                    exportRecord.groupClass = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("groupClass"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if(export.exportFieldMap.ContainsKey("ordering"))
                {
                    // Ordering is read as a decimal with 0 passed as its default.
                    exportRecord.ordering = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("ordering"), dataRecord, recordIndex, 0, recordSetIndex, pageNumber);
                }
                if(export.exportFieldMap.ContainsKey("establishedDate"))
                {
                    exportRecord.establishedDate = UtilsDataParserWebServiceJSON.getRecordFieldValueLong(export.getDataMappingSourceField("establishedDate"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if(export.exportFieldMap.ContainsKey("orgName"))
                {
                    exportRecord.orgName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("orgName"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if(export.exportFieldMap.ContainsKey("authorityNumbers"))
                {
                    // Split on commas without trimming, so "A, B" yields "A" and " B", and an
                    // empty string yields one empty element.
                    exportRecord.authorityNumbers = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("authorityNumbers"), dataRecord, recordIndex, recordSetIndex, pageNumber).Split(',');
                }
                if(export.exportFieldMap.ContainsKey("authorityNumberLabels"))
                {
                    exportRecord.authorityNumberLabels = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("authorityNumberLabels"), dataRecord, recordIndex, recordSetIndex, pageNumber).Split(',');
                }

                if(export.exportFieldMap.ContainsKey("authorityNumberTypes"))
                {
                    // Types arrive as one comma-separated string and are converted to integers one
                    // by one.
                    string[] authNumberTypes = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("authorityNumberTypes"), dataRecord, recordIndex, recordSetIndex, pageNumber).Split(',');
                    List<int> authNumberTypesInt = new List<int>();
                    foreach(string authNumber in authNumberTypes)
                    {
                        try
                        {
                            // Convert.ToInt32 accepts surrounding whitespace, so "1, 2" gives 1
                            // and 2.
                            authNumberTypesInt.Add(Convert.ToInt32(authNumber));
                        }
                        catch
                        {
                            //continue on
                        }
                    }
                    // Parts that fail conversion were skipped, so "1,x,3" becomes [1, 3] and an
                    // empty string becomes an empty array.
                    exportRecord.authorityNumberTypes = authNumberTypesInt.ToArray();
                }

                recordList.Add(exportRecord);
            }

            // Updated for skipped records too, so a blank key breaks a run: keys A, blank, A add A
            // twice.
            lastKeyRecordID = exportRecord.keyMakerID;

            return exportRecord;
        }
        /// <summary>
        /// Returns the maker models document through the same flow as getMakers: configuration
        /// check, requestRecordData with a per-record callback, and records attached only after a
        /// status of 1.
        /// </summary>
        public static ESDocumentMakerModel getMakerModels(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, string dataSourceSessionID)
        {
            ESDocumentMakerModel exportMakerModels = new ESDocumentMakerModel(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Models", 5, "", AdaptorDataSourceTypeWSJSONDataImporter.DATA_SOURCE_INTERNAL_NAME), null, null);
            AdaptorDataMapping export = (AdaptorDataMapping)dataExport;
            List<ESDRecordMakerModel> recordList = new List<ESDRecordMakerModel>();
            Dictionary<string, string> configs = new Dictionary<string, string>();
            bool hadDataForExport = false;

            JObject requestParams = new JObject();

            if(export != null && export.builtDataQuery.Length > 0)
            {
                try
                {
                    // addMakerModelRecordToList fills recordList as requestRecordData supplies
                    // records.
                    ESDocument exportResults = requestRecordData<ESDRecordMakerModel>(addMakerModelRecordToList, recordList, null, adaptor, dataExport, "Maker Models", requestParams, dataSourceSessionID);

                    // Any status other than 1 is copied onto the document with its message and the
                    // flag stays false.
                    if(exportResults.resultStatus == 1)
                    {
                        configs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
                        hadDataForExport = true;
                    }
                    else
                    {
                        exportMakerModels.resultStatus = exportResults.resultStatus;
                        exportMakerModels.message = exportResults.message;
                    }

                }
                catch(Exception ex)
                {
                    // An exception leaves the flag false, so records collected before it are not
                    // attached.
                    exportMakerModels.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Models", 4, ex.Message);
                    exportMakerModels.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }
            }
            else
            {
                exportMakerModels.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Models", 6, "");
                exportMakerModels.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // The records, configs and success status are set together, only when the request
            // sequence reported status 1.
            if(hadDataForExport)
            {
                removeDataExportsResponseDataDirectoryIncompleteFiles(hadDataForExport, new List<AdaptorDataMapping> { export });

                exportMakerModels.dataRecords = recordList.ToArray();
                exportMakerModels.configs = configs;

                exportMakerModels.resultStatus = WebResultConstants.RESULT_SUCCESS;
                exportMakerModels.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Models", 1, "");
            }
            return exportMakerModels;
        }
        /// <summary>
        /// Builds one maker model record keyed by keyMakerModelID and appends it when that key is
        /// non-blank and differs from the previous record's key; here keyMakerID is optional and
        /// read only when mapped.
        /// </summary>
        public static ESDRecordMakerModel addMakerModelRecordToList(AdaptorDataMapping export, JToken dataRecord, int recordNumber, int recordSetIndex, int recordIndex, int pageNumber, ref string lastKeyRecordID, ref string lastKeyRecordID2, ref string lastKeyRecordID3, List<ESDRecordMakerModel> recordList, HashSet<string> uniqueKeyRecordIDList, JObject requestParams)
        {
            ESDRecordMakerModel exportRecord = new ESDRecordMakerModel();

            exportRecord.keyMakerModelID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyMakerModelID"), dataRecord, recordIndex, recordSetIndex, pageNumber);

            // Same consecutive-key rule as the maker callback: M1, M1, M2 adds M1 and M2.
            if(!String.IsNullOrWhiteSpace(exportRecord.keyMakerModelID) && (lastKeyRecordID != exportRecord.keyMakerModelID))
            {
                if(export.exportFieldMap.ContainsKey("keyMakerID"))
                {
                    exportRecord.keyMakerID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyMakerID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if(export.exportFieldMap.ContainsKey("modelCode"))
                {
                    exportRecord.modelCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("modelCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if(export.exportFieldMap.ContainsKey("modelSubCode"))
                {
                    exportRecord.modelSubCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("modelSubCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if(export.exportFieldMap.ContainsKey("name"))
                {
                    exportRecord.name = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("name"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if(export.exportFieldMap.ContainsKey("modelSearchCode"))
                {
                    exportRecord.modelSearchCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("modelSearchCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if(export.exportFieldMap.ContainsKey("groupClass"))
                {
                    exportRecord.groupClass = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("groupClass"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if(export.exportFieldMap.ContainsKey("releasedDate"))
                {
                    // Released and created dates are read as long values.
                    exportRecord.releasedDate = UtilsDataParserWebServiceJSON.getRecordFieldValueLong(export.getDataMappingSourceField("releasedDate"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if(export.exportFieldMap.ContainsKey("createdDate"))
                {
                    exportRecord.createdDate = UtilsDataParserWebServiceJSON.getRecordFieldValueLong(export.getDataMappingSourceField("createdDate"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                recordList.Add(exportRecord);
            }
            // Set for every record, accepted or not, so the next call compares against this
            // record's key.
            lastKeyRecordID = exportRecord.keyMakerModelID;

            return exportRecord;
        }
        /// <summary>
        /// Collects attribute values grouped by maker model ID and returns the dictionary in every
        /// case; success is reported through dataReturned, which starts true and becomes false on a
        /// non-1 status, an exception or a missing or empty query. The message strings built here
        /// are not stored, so failures reach the caller only through that flag.
        /// </summary>
        public static Dictionary<string, List<ESDRecordAttributeValue>> getMakerModelAttributeRecords(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, string dataSourceSessionID, out bool dataReturned)
        {
            Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Model Attributes", 5, "", AdaptorDataSourceTypeWSJSONDataImporter.DATA_SOURCE_INTERNAL_NAME);
            AdaptorDataMapping export = (AdaptorDataMapping)dataExport;
            Dictionary<string, List<ESDRecordAttributeValue>> recordDictionary = new Dictionary<string, List<ESDRecordAttributeValue>>();

            // Set before any work so every path assigns the out parameter.
            dataReturned = true;

            JObject requestParams = new JObject();

            if(export != null && export.builtDataQuery.Length > 0)
            {
                try
                {
                    // The dictionary is passed where the other methods pass a list, and the
                    // callback adds to it by maker model ID.
                    ESDocument exportResults = requestRecordData<List<ESDRecordAttributeValue>>(addMakerModelAttributeValueRecordToDictionary, recordDictionary, null, adaptor, dataExport, "Maker Model Attributes", requestParams, dataSourceSessionID);

                    if(exportResults.resultStatus == 1)
                    {
                        Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Models", 1, "");
                    }
                    else
                    {
                        Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Model Attributes", 4, exportResults.message);
                        dataReturned = false;
                    }
                }
                catch(Exception ex)
                {
                    Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Model Attributes", 4, ex.Message);
                    dataReturned = false;
                }
            }
            else
            {
                Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Model Attributes", 6, "");
                dataReturned = false;
            }

            // Called with dataReturned as it stands, so the cleanup runs after failures as well as
            // successes.
            removeDataExportsResponseDataDirectoryIncompleteFiles(dataReturned, new List<AdaptorDataMapping> { export });
            return recordDictionary;
        }
        /// <summary>
        /// Turns one JSON record into an attribute value and files it under its maker model ID. It
        /// is kept only when numberValue or stringValue is mapped and the profile, attribute and
        /// maker model keys are all non-blank. Returns the list it was added to, or null when it
        /// was rejected.
        /// </summary>
        public static List<ESDRecordAttributeValue> addMakerModelAttributeValueRecordToDictionary(AdaptorDataMapping dataExport, JToken dataRecord, int recordNumber, int recordSetIndex, int recordIndex, int pageNumber, ref string lastKeyRecordID, ref string lastKeyRecordID2, ref string lastKeyRecordID3, Dictionary<string, List<ESDRecordAttributeValue>> recordDictionary, HashSet<string> uniqueKeyRecordIDList, JObject requestParams)
        {
            bool hasValue = false;
            ESDRecordAttributeValue exportRecord = new ESDRecordAttributeValue();

            // The three key fields are read without checking exportFieldMap, since each is needed
            // to accept the record.
            exportRecord.keyAttributeProfileID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(dataExport.getDataMappingSourceField("keyAttributeProfileID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            exportRecord.keyAttributeID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(dataExport.getDataMappingSourceField("keyAttributeID"), dataRecord, recordIndex, recordSetIndex, pageNumber);

            string keyMakerModelID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(dataExport.getDataMappingSourceField("keyMakerModelID"), dataRecord, recordIndex, recordSetIndex, pageNumber);

            List<ESDRecordAttributeValue> attributeValueList = null;

            if(dataExport.exportFieldMap.ContainsKey("numberValue"))
            {
                try
                {
                    // A missing number falls back to 0.0M through the default argument, and any
                    // exception also yields 0.0M, so a mapped number field always marks the record
                    // as having a value.
                    exportRecord.numberValue = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(dataExport.getDataMappingSourceField("numberValue"), dataRecord, recordIndex, 0.0M, recordSetIndex, pageNumber);
                }
                catch(Exception)
                {
                    exportRecord.numberValue = 0.0M;
                }
                hasValue = true;
            }
            if(dataExport.exportFieldMap.ContainsKey("stringValue"))
            {
                // Mapping stringValue marks the record as having a value even when the string read
                // is blank.
                exportRecord.stringValue = UtilsDataParserWebServiceJSON.getRecordFieldValueString(dataExport.getDataMappingSourceField("stringValue"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                hasValue = true;
            }

            // Unlike the maker callbacks, no comparison with the previous keys is made, so every
            // qualifying row is kept.
            if(hasValue && !String.IsNullOrWhiteSpace(exportRecord.keyAttributeProfileID) && !String.IsNullOrWhiteSpace(exportRecord.keyAttributeID) && !String.IsNullOrWhiteSpace(keyMakerModelID))
            {
                // Creates the list on first sight of a maker model ID: rows for M1, M1, M2 give M1
                // with two values and M2 with one.
                if(!recordDictionary.TryGetValue(keyMakerModelID, out attributeValueList))
                {
                    attributeValueList = new List<ESDRecordAttributeValue>();
                    recordDictionary[keyMakerModelID] = attributeValueList;
                }
                attributeValueList.Add(exportRecord);
            }

            // All three previous-key values are updated for every row, including rejected ones.
            lastKeyRecordID = keyMakerModelID;
            lastKeyRecordID2 = exportRecord.keyAttributeProfileID;
            lastKeyRecordID3 = exportRecord.keyAttributeID;

            return attributeValueList;
        }
        /// <summary>
        /// Returns the maker model mappings document by paging through the web service directly.
        /// Each accepted record needs non-blank keyMakerModelID and keyCategoryID. hadDataForExport
        /// starts true and becomes false on a failed page, an exception or misconfiguration; only a
        /// true flag attaches records.
        /// </summary>
        public static ESDocumentMakerModelMapping getMakerModelMappings(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, string dataSourceSessionID)
        {
            ESDocumentMakerModelMapping exportMakerModelMappings = new ESDocumentMakerModelMapping(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage
                                                                                                    (adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Model Mappings",
                                                                                                    5, "", AdaptorDataSourceTypeWSJSONDataImporter.DATA_SOURCE_INTERNAL_NAME), null, null);

            AdaptorDataMapping export = (AdaptorDataMapping)dataExport;
            List<ESDRecordMakerModelMapping> recordList = new List<ESDRecordMakerModelMapping>();
            Dictionary<string, string> configs = new Dictionary<string, string>();
            bool hadDataForExport = true;
            AdaptorDataSourceWSJSON exportDataSource;

            ESDRecordMakerModelMapping exportRecord = null;

            // Paging state fed into the hook replacement of each next request: the keys of the
            // last accepted record and the identifier read from the interval field.
            string lastMakerModelID = "";
            string lastCategoryID = "";
            string lastProductID = "";
            
            JObject requestParams = new JObject();
            string lastIdentifier = "";

            if(export != null && export.builtDataQuery.Length > 0)
            {
                try
                {
                    // Reset to false at the start of each pass, so the loop continues only when
                    // hasMorePagesOfRecords returns true.
                    bool isRequesting = true;

                    int requestNumber = 1;
                    while(isRequesting)
                    {
                        isRequesting = false;
                        List<JToken> exportData = new List<JToken>();
                        // The mapping's data source is cast to the JSON web service type to reach
                        // its address, protocol and page size.
                        exportDataSource = (AdaptorDataSourceWSJSON)dataExport.adaptorDataSource;

                        // URL is protocol plus address plus the source URI with page size, page
                        // number, last keys and identifier substituted.
                        string dataSourceURL = exportDataSource.dataSourceHTTPProtocol + exportDataSource.dataSourceAddress + replaceDataExportMappingHooks(export.sourceURILocation, exportDataSource.recordsPerPageCount, requestNumber, lastMakerModelID, lastCategoryID, lastProductID, lastIdentifier);
                        string sourceRequestContent = replaceDataExportMappingHooks(export.sourceContent, exportDataSource.recordsPerPageCount, requestNumber, lastMakerModelID, lastCategoryID, lastProductID, lastIdentifier);
                        // Headers get the last maker model ID and identifier, but empty strings in
                        // place of the category and product IDs.
                        string sourceRequestHeaders = replaceDataExportMappingHooks(export.sourceHeaders, exportDataSource.recordsPerPageCount, requestNumber, lastMakerModelID, "", "", lastIdentifier);

                        // Page number and identifier are written into requestParams before the
                        // request; the call below replaces requestParams through its out
                        // parameter, and that object is what record set paths and the interval
                        // field are evaluated against.
                        requestParams["pageNumber"] = requestNumber;
                        requestParams["pageIdentifier"] = lastIdentifier;

                        Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Model Mappings", 10, "API URI: " + dataSourceURL + " Page Number: " + requestNumber);

                        // Both the raw header template and the hook-replaced headers are passed.
                        WebResultHTTPResponse responseResult = getExportDataFromWebService(adaptor, exportDataSource, dataSourceURL, dataSourceSessionID, "Maker Model Mappings", sourceRequestContent, export.sourceHeaders, sourceRequestHeaders, export.sourceMethod, export.sourceResponseStorageLocation, requestNumber, requestParams, out exportData, out requestParams);

                        // A non-1 status or null data ends paging, because isRequesting stays
                        // false; the error is copied onto the document and earlier pages' records
                        // are not attached.
                        if(responseResult.resultStatus == 1 && exportData != null)
                        {
                            // Counts every record on this page across all containers and record
                            // sets, rejected ones included; it is the record index for field reads
                            // and the count given to hasMorePagesOfRecords.
                            int recordCount = 0;
                    
                            foreach(JToken dataRecordContainer in exportData)
                            {
                                // Starts at -1 so the first record set path gets index 0.
                                int recordSetIndex = -1;
                                foreach(string recordSetPath in getRecordSetPaths(export.sourceTable, requestParams, requestNumber))
                                {
                                    recordSetIndex++;
                                    Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Model Mappings", 10, "Record Set Path: " + recordSetPath);
                                    // Newtonsoft SelectTokens evaluates the trimmed path against
                                    // the container; a path that matches nothing yields no
                                    // records.
                                    IEnumerable<JToken> recordSet = dataRecordContainer.SelectTokens(recordSetPath.Trim());
                            
                                    foreach(JToken dataRecord in recordSet)
                                    {
                                        exportRecord = new ESDRecordMakerModelMapping();
                                        exportRecord.keyMakerModelID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyMakerModelID"), dataRecord, recordCount, recordSetIndex, requestNumber);

                                        exportRecord.keyCategoryID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyCategoryID"), dataRecord, recordCount, recordSetIndex, requestNumber);

                                        // Both keys are required; no check against the previous
                                        // record is made, so repeated rows are all kept.
                                        if(!String.IsNullOrWhiteSpace(exportRecord.keyMakerModelID) && !String.IsNullOrWhiteSpace(exportRecord.keyCategoryID))
                                        {
                                            if(export.exportFieldMap.ContainsKey("keyProductID"))
                                            {
                                                exportRecord.keyProductID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyProductID"), dataRecord, recordCount, recordSetIndex, requestNumber);
                                            }
                                            if(export.exportFieldMap.ContainsKey("keyDownloadID"))
                                            {
                                                exportRecord.keyDownloadID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyDownloadID"), dataRecord, recordCount, recordSetIndex, requestNumber);
                                            }
                                            if(export.exportFieldMap.ContainsKey("keyLabourID"))
                                            {
                                                exportRecord.keyLabourID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyLabourID"), dataRecord, recordCount, recordSetIndex, requestNumber);
                                            }
                                            if(export.exportFieldMap.ContainsKey("quantity"))
                                            {
                                                exportRecord.quantity = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("quantity"), dataRecord, recordCount, 0.0M, recordSetIndex, requestNumber);
                                            }

                                            recordList.Add(exportRecord);

                                            // Last keys change only for accepted records and feed
                                            // the hook replacement of the next page's request.
                                            lastMakerModelID = exportRecord.keyMakerModelID;
                                            lastCategoryID = exportRecord.keyCategoryID;
                                            lastProductID = exportRecord.keyProductID;
                                        }

                                        recordCount++;

                                    }
                                }

                                // With an interval field, the hooks in it are replaced, the result
                                // is evaluated against requestParams and the resulting field is
                                // read from the container; with several containers on a page the
                                // last one's value is kept.
                                if (!String.IsNullOrWhiteSpace(dataExport.intervalField))
                                {
                                    lastIdentifier = UtilsDataParserWebServiceJSON.getRecordFieldValueString(UtilsDataParserWebServiceJSON.evaluateJSONExpression(replaceDataExportMappingHooks(dataExport.intervalField, exportDataSource.recordsPerPageCount, requestNumber, null, null, null, lastIdentifier), requestParams, 0, 0, requestNumber), dataRecordContainer, 0, 0, requestNumber);
                                }
                            }
                            if(!isRequesting)
                            {
                                // Decides on another page from this page's record count, the
                                // configured page size, the page number, the latest identifier and
                                // the raw page data.
                                isRequesting = hasMorePagesOfRecords(adaptor, "Maker Model Mappings", recordCount, exportDataSource.recordsPerPageCount, requestNumber, lastIdentifier, requestParams, dataExport.intervalTable, exportData);
                            }
                        }
                        else
                        {
                            exportMakerModelMappings.resultStatus = responseResult.resultStatus;
                            exportMakerModelMappings.message = responseResult.message;

                            hadDataForExport = false;
                        }

                        // Incremented after every pass, so the first request is page 1.
                        requestNumber++;
                    }

                    if(hadDataForExport)
                    {
                        // Configs are added only when no page failed.
                        configs.Add("dataFields", generateColumnList(export.exportFieldMap));
                    }
                }
                catch(Exception ex)
                {
                    // An exception at any point in paging replaces the result and discards records
                    // gathered so far.
                    exportMakerModelMappings.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Model Mappings", 4, ex.Message);
                    exportMakerModelMappings.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;

                    hadDataForExport = false;
                }
            }
            else
            {
                exportMakerModelMappings.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Model Mappings", 6, "");
                exportMakerModelMappings.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;

                hadDataForExport = false;
            }


            // Records, configs and success status are attached together only when every page
            // succeeded.
            if(hadDataForExport)
            {
                removeDataExportsResponseDataDirectoryIncompleteFiles(hadDataForExport, new List<AdaptorDataMapping> { export });

                exportMakerModelMappings.dataRecords = recordList.ToArray();
                exportMakerModelMappings.configs = configs;

                exportMakerModelMappings.resultStatus = WebResultConstants.RESULT_SUCCESS;
                exportMakerModelMappings.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Model Mappings", 1, "");
            }

            return exportMakerModelMappings;
        }
    }
}
