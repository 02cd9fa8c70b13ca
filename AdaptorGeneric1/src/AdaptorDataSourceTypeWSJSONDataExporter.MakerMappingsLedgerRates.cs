/*
 * Exports three kinds of data from a JSON web service into ecommerce standards records: maker
 * model mapping attribute values, general ledger accounts and currency exchange rates. The
 * attribute export runs its own paging loop. Each pass fills hook placeholders in the URI, body
 * and headers with the page size, page number, last keys and interval identifier. It fetches the
 * page through getExportDataFromWebService, walks each record set path and groups the values in a
 * dictionary, then asks hasMorePagesOfRecords whether to continue. The ledger and rate exports
 * hand paging to requestRecordData and pass it a per-record callback, which appends to a shared
 * list and uses a ref last key to skip adjacent duplicates. All three report progress through
 * Adaptor.setDataExportMessage and clear incomplete response files.
 */
using ConnectorLibrary;
using EcommerceStandardsDocuments;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace AdaptorGeneric1
{
    public partial class AdaptorDataSourceTypeWSJSONDataExporter
    {
        /// <summary>
        /// Builds a dictionary keyed by (maker model, category, product, download, labour) IDs,
        /// where each value lists every attribute value read for that combination across all pages.
        /// The out flag is false when the mapping is missing or has no built query, when any page
        /// returns no record list, or when an exception is thrown. The dictionary is returned in
        /// every case, so callers must check the flag before trusting it.
        /// </summary>
        public static Dictionary<Tuple<string, string, string, string, string>, List<ESDRecordAttributeValue>> getMakerModelMappingAttributeRecords(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, string dataSourceSessionID, out bool dataReturned)
        {
            // Progress is reported before any validation, so this message appears even when the
            // export turns out to be misconfigured.
            Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Model Mapping Attributes", 5, ""
                , AdaptorDataSourceTypeWSJSONDataImporter.DATA_SOURCE_INTERNAL_NAME)
                ;

            // export and dataExport refer to the same mapping object, so reads through either name
            // see the same field map.
            AdaptorDataMapping export = dataExport;
            Dictionary<Tuple<string, string, string, string, string>, List<ESDRecordAttributeValue>> contentList =
                new Dictionary<Tuple<string, string, string, string, string>, List<ESDRecordAttributeValue>>();
            // A new instance is assigned for every evaluated record, so each list entry is a
            // distinct object even though the variable lives outside the loops.
            ESDRecordAttributeValue contentRecord = null; // can be used in evaluations so needs initialisation 
            // Starts true so that the first page's result check can pass; only the failure paths
            // below set it false.
            dataReturned = true;

            AdaptorDataSourceWSJSON dataSource;

            // These three last-key values are substituted into the next page's hooks. They hold
            // the keys of the last record that was accepted; lastKeyAttributeProfileID receives
            // the product ID.
            string lastKeySubStockID = "";
            string lastKeySubStockID2 = "";
            string lastKeyAttributeProfileID = "";
            // Replaced after each request by the out value of getExportDataFromWebService, so
            // hooks and record set paths for a page come from that page's response.
            JObject jtokenHookObjects = new JObject(); // contains all the page specific results ie the jtokenPathHookTable fields

            // Empty for the first page; after each page it is re-read from intervalField so the
            // next request can resume from that identifier.
            string dataExportIntervalTableDateTime = "";

            // A null export short-circuits before builtDataQuery is read; either failure goes to
            // the else branch, which logs and clears dataReturned.
            if ((export != null) && (export.builtDataQuery.Length > 0))
            {
                try
                {

                    bool dataSourceDownload = true; // loop variable to control the download sub
                    // Counts from 1 and rises once per loop pass, including a pass that fails.
                    int pageNumber = 1; // number the returned JSON result pages into one JObject sequentially

                    while (dataSourceDownload)
                    {
                        // Cleared at the top of every pass so the loop ends unless
                        // hasMorePagesOfRecords asks for another page. The failure branch leaves
                        // it false, which stops paging.
                        dataSourceDownload = false;
                        // need a list of records to reset the index for each page as the pot of JToken
                        // data is paged
                        List<JToken> jsonRecords = new List<JToken>();
                        // A direct cast, so a data source of any other type throws
                        // InvalidCastException, which the outer catch turns into a failed export.
                        dataSource = (ConnectorLibrary.AdaptorDataSourceWSJSON)dataExport.adaptorDataSource;
                        // inject paging parameters, this service may not support page iteration;
                        string dataSourceExportURIString = (dataSource.dataSourceHTTPProtocol + dataSource.dataSourceAddress
                            + replaceDataExportMappingHooks(export.sourceURILocation, dataSource.recordsPerPageCount, pageNumber
                            , lastKeySubStockID, lastKeySubStockID2, lastKeyAttributeProfileID, dataExportIntervalTableDateTime));
                        // The request body is filled with the same hook values as the URI.
                        string dataSourceExportContent = replaceDataExportMappingHooks(export.sourceContent, dataSource.recordsPerPageCount, pageNumber
                            , lastKeySubStockID, lastKeySubStockID2, lastKeyAttributeProfileID, dataExportIntervalTableDateTime);
                        // Headers receive only the first last key; the other two key hooks are
                        // filled with empty strings.
                        string dataSourceExportHeaders = replaceDataExportMappingHooks(export.sourceHeaders, dataSource.recordsPerPageCount, pageNumber
                            , lastKeySubStockID, "", "", dataExportIntervalTableDateTime);

                        // Written before the request so that the page number and current interval
                        // identifier are available to hook evaluation for this page.
                        jtokenHookObjects["pageNumber"] = pageNumber;
                        jtokenHookObjects["pageIdentifier"] = dataExportIntervalTableDateTime;

                        
                        // Logs the fully substituted URI for each page.
                        Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Model Mapping Attributes", 10, "API URI: "
                        + dataSourceExportURIString + " Page Number: " + pageNumber);

                        // need some HTTP content from somewhere
                        // for this API it is bound in the datamapping export query
                        WebResultHTTPResponse response = getExportDataFromWebService(adaptor, dataSource, dataSourceExportURIString, dataSourceSessionID, "Maker Model Mapping Attributes"
                            , dataSourceExportContent, dataSourceExportHeaders, export.sourceResult, export.sourceMethod
                                                                   , export.sourceResponseStorageLocation, pageNumber
                                                                   , jtokenHookObjects
                            , out jsonRecords, out jtokenHookObjects);
                        // only process data if the results are okay
                        if ((dataReturned) && (jsonRecords != null))
                        {
                            // Counts every record visited on this page, including records skipped
                            // for missing mappings. It restarts at zero per page and is passed to
                            // hasMorePagesOfRecords.
                            int recordNumber = 0;
                            foreach (JToken jtokenRecord in jsonRecords)
                            {
                                // Starts at -1 so that the first path gets index 0 after the
                                // increment below.
                                int recordSetIndex = -1;
                                // One response token may expose several record set paths. Each
                                // path's matches are processed in turn, and its index is passed to
                                // the field readers.
                                foreach (string recordSetPath in getRecordSetPaths(export.sourceTable, jtokenHookObjects, pageNumber))
                                {
                                    recordSetIndex++;
                                    Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Model Mapping Attributes", 10, "Record Set Path: " + recordSetPath);

                                // Evaluated as a JSONPath on the trimmed path. A path that matches
                                // nothing yields an empty sequence and contributes no records.
                                IEnumerable<JToken> recordSet = jtokenRecord.SelectTokens(recordSetPath.Trim());

                                foreach (JToken record in recordSet)
                                {
                                    #region EVALUATE DATA EXPORT LIST DATA

                                        // All four required key fields must be mapped. If any is
                                        // missing, every record is skipped but recordNumber still
                                        // advances.
                                        if (export.exportFieldMap.ContainsKey("keyAttributeProfileID") && 
                                            export.exportFieldMap.ContainsKey("keyAttributeID") &&
                                            export.exportFieldMap.ContainsKey("keyMakerModelID") &&                                            
                                            export.exportFieldMap.ContainsKey("keyCategoryID"))
                                        {

                                            // Both flags depend only on which fields are mapped,
                                            // not on the values read. A mapping with keyProductID
                                            // and stringValue keeps a record even when its product
                                            // value is empty.
                                            bool haveFieldData = false;
                                            bool validOptionalIDs = false;
                                            // every field may nt be included in the export mapping, don't crash

                                            contentRecord = new ESDRecordAttributeValue();

                                            // Unmapped optional IDs stay as empty strings, so
                                            // records without them share the same empty components
                                            // in the dictionary key.
                                            string keyProductID = "";
                                            string keyDownloadID = "";
                                            string keyLabourID = "";                                            

                                            // Mapping any one of the three optional IDs is enough
                                            // to mark the optional IDs as valid.
                                            if (export.exportFieldMap.ContainsKey("keyProductID"))
                                            {
                                                keyProductID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyProductID"), record, recordNumber, recordSetIndex, pageNumber);
                                                validOptionalIDs = true;
                                            }

                                            if (export.exportFieldMap.ContainsKey("keyDownloadID"))
                                            {
                                                keyDownloadID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyDownloadID"), record, recordNumber, recordSetIndex, pageNumber);
                                                validOptionalIDs = true;
                                            }

                                            if (export.exportFieldMap.ContainsKey("keyLabourID"))
                                            {
                                                keyLabourID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyLabourID"), record, recordNumber, recordSetIndex, pageNumber);
                                                validOptionalIDs = true;
                                            }
                                            
                                            if (dataExport.exportFieldMap.ContainsKey("numberValue"))
                                            {
                                                // A value that cannot be read as a decimal is stored
                                                // as 0 and still counts as field data.
                                                try
                                                {
                                                    contentRecord.numberValue = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("numberValue"), record, recordNumber, 0, recordSetIndex, pageNumber);
                                                }
                                                catch (Exception)
                                                {
                                                    contentRecord.numberValue = 0;
                                                }
                                                haveFieldData = true;
                                            }

                                            // When both value fields are mapped, a record carries
                                            // both the number and the string.
                                            if (dataExport.exportFieldMap.ContainsKey("stringValue"))
                                            {
                                                contentRecord.stringValue = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("stringValue"), record, recordNumber, recordSetIndex, pageNumber);
                                                haveFieldData = true;
                                            }

                                            if (haveFieldData && validOptionalIDs)
                                            {
                                                // The profile, attribute, maker model and category
                                                // keys are trimmed and upper-cased, so " m1 " and
                                                // "M1" group together. The optional IDs are used
                                                // exactly as read.
                                                contentRecord.keyAttributeProfileID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyAttributeProfileID"), record, recordNumber, recordSetIndex, pageNumber).Trim().ToUpper();
                                                contentRecord.keyAttributeID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyAttributeID"), record, recordNumber, recordSetIndex, pageNumber).Trim().ToUpper();
                                                
                                                string keyMakerModelID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyMakerModelID"), record, recordNumber, recordSetIndex, pageNumber).Trim().ToUpper();
                                                string keyCategoryID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyCategoryID"), record, recordNumber, recordSetIndex, pageNumber).Trim().ToUpper();


                                                        // A blank maker model ID drops the record from the
                                                        // result, but it still updates the last keys below.
                                                        if (!String.IsNullOrWhiteSpace(keyMakerModelID))
                                                        {
                                                            // Example: records with maker model M1, category C1,
                                                            // product P9 and no download or labour ID share the
                                                            // key (M1, C1, P9, "", ""). Two attribute values for
                                                            // that key produce a list of two entries.
                                                            Tuple<string, string, string, string, string> uniqueKeyIndex = new Tuple<string, string, string, string, string>(keyMakerModelID, keyCategoryID, keyProductID, keyDownloadID, keyLabourID);

                                                            List<ESDRecordAttributeValue> attributeRecordsList;

                                                            // The list is created only the first time a key is
                                                            // seen. Later records with an equal key append to
                                                            // the same list.
                                                            if (!contentList.TryGetValue(uniqueKeyIndex, out attributeRecordsList))
                                                            {
                                                                attributeRecordsList = new List<ESDRecordAttributeValue>();
                                                                contentList[uniqueKeyIndex] = attributeRecordsList;
                                                            }
                                                            attributeRecordsList.Add(contentRecord);
                                                        }                                                
                                                // track primary key changes on both levels to minimise reevaluation
                                                lastKeySubStockID = keyMakerModelID;
                                                // Updated only for records that passed both flag
                                                // checks, so skipped records never move the paging
                                                // keys.
                                                lastKeySubStockID2 = keyCategoryID;
                                                lastKeyAttributeProfileID = keyProductID;
                                            }
                                        }

                                        #endregion

                                        recordNumber++;
                                    }
                                }

                                // Evaluated after each response token's records. The hooks in
                                // intervalField are filled with null last keys, the result is
                                // evaluated as an expression against the hook objects, and the
                                // value is read from the token. When a page has several tokens,
                                // the last one's value is used.
                                if (!String.IsNullOrWhiteSpace(dataExport.intervalField))
                                {
                                    // this expression needs to be processed with the content of the data source classes for interval fields such as stock id etc
                                    dataExportIntervalTableDateTime = UtilsDataParserWebServiceJSON.getRecordFieldValueString(UtilsDataParserWebServiceJSON.evaluateJSONExpression(
                                        replaceDataExportMappingHooks(dataExport.intervalField, dataSource.recordsPerPageCount, pageNumber, null, null, null, dataExportIntervalTableDateTime)
                                        , jtokenHookObjects, 0, 0, pageNumber)
                                        , jtokenRecord, 0, 0, pageNumber);
                                }

                            }
                            // Decides whether to fetch another page from the record count, page
                            // size, interval identifier, hook objects and raw records of this
                            // page.
                            if (!dataSourceDownload)
                            {
                                // test for more pages
                                dataSourceDownload = hasMorePagesOfRecords(adaptor, "Maker Model Mapping Attributes", recordNumber, dataSource.recordsPerPageCount, pageNumber, dataExportIntervalTableDateTime, jtokenHookObjects
                                                           , export.intervalTable, jsonRecords);                                

                            } // if no more

                        }
                        else
                        {
                            // if dataReturned = false, this means the API content type returned failure
                            // so it cannot be tested with normal mechanisms
                            Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Model Mapping Attributes", 4, response.message);
                            // Leaving dataSourceDownload false ends the loop after this page, and
                            // pages fetched earlier keep their records in contentList.
                            dataReturned = false; // fail the entire export - dont even attempt the single pages :)
                        }

                        // Runs for success and failure alike, before the loop condition is
                        // checked.
                        pageNumber++;
                    }
                }
                catch (Exception exc)
                {
                    // Any exception during paging is logged and marks the export failed. Records
                    // collected before the exception stay in the returned dictionary.
                    Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Model Mapping Attributes", 4, exc.Message);
                    dataReturned = false;
                }
            }
            else
            {
                // Reached when the mapping is null or its built query is empty; no request is
                // made.
                Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Model Mapping Attributes", 6, "");
                dataReturned = false;
            }

            // Called on every path with the final flag, so the cleanup can tell a completed export
            // from a failed one.
            removeDataExportsResponseDataDirectoryIncompleteFiles(dataReturned, new List<AdaptorDataMapping> { export });

            return contentList;
        }

        /// <summary>
        /// Returns a general ledger account document. It starts as an unknown error with no records
        /// and is overwritten with success, with the records and column list, only when
        /// requestRecordData reports status 1.
        /// </summary>
        public static ESDocumentGeneralLedgerAccount getGeneralLedgerAccounts(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, string dataSourceSessionID)
        {
            ESDocumentGeneralLedgerAccount esDocument = new ESDocumentGeneralLedgerAccount(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "General Ledger Accounts", 5, ""), new ESDRecordGeneralLedgerAccount[] { }, null);

            AdaptorDataMapping export = dataExport;
            List<ESDRecordGeneralLedgerAccount> contentList = new List<ESDRecordGeneralLedgerAccount>();
            Dictionary<string, string> configs = new Dictionary<string, string>();

            // Stays false unless the paged request succeeds, which keeps the records and success
            // status off every failure path.
            bool dataReturned = false;
            // An empty parameter object, passed to requestRecordData, which can hand it to the
            // record callback.
            JObject requestParams = new JObject();

            if ((export != null) && (export.builtDataQuery.Length > 0))
            {
                try
                {

                    // requestRecordData drives paging and calls
                    // addGeneralLedgerAccountRecordToList for each record, and that callback
                    // appends to contentList.
                    ESDocument dataExportResult = requestRecordData<ESDRecordGeneralLedgerAccount>(addGeneralLedgerAccountRecordToList, contentList, null
                                                            , adaptor, export, "General Ledger Accounts", requestParams, dataSourceSessionID);

                    // Only a result status of 1 counts as success. Any other status and its
                    // message are copied into the returned document unchanged.
                    if (dataExportResult.resultStatus == 1)
                    {
                        // Lists the mapped columns so the receiver knows which record fields were
                        // filled.
                        configs.Add("dataFields", generateColumnList(export.exportFieldMap));
                        dataReturned = true;
                    }
                    else
                    {
                        esDocument.resultStatus = dataExportResult.resultStatus;
                        esDocument.message = dataExportResult.message;
                    }
                }
                catch (Exception exc)
                {
                    esDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "General Ledger Accounts", 4, exc.Message);
                    // An exception sets the data source processing error status, with the
                    // exception message in the document.
                    esDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }
            }
            else
            {
                esDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "General Ledger Accounts", 6, ""
                    );
                // A missing mapping or empty built query is reported as a configuration error, and
                // no request is made.
                esDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // On failure, dataRecords stays the empty array from the constructor and no response
            // file cleanup happens in this method.
            if (dataReturned)
            {
                removeDataExportsResponseDataDirectoryIncompleteFiles(dataReturned, new List<AdaptorDataMapping> { export });
                esDocument.dataRecords = contentList.ToArray();
                esDocument.configs = configs;
                esDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
                esDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "General Ledger Accounts", 1, "");
            }

            return esDocument;
        }
        // need to parse the fields individually, and add to the list.
        public static ESDRecordGeneralLedgerAccount addGeneralLedgerAccountRecordToList(AdaptorDataMapping export, JToken dataRecord, int recordNumber, int recordSetIndex, int recordIndex, int pageNumber
            , ref string lastKeyRecordID, ref string lastKeyRecordID2, ref string lastKeyRecordID3
            , List<ESDRecordGeneralLedgerAccount> recordList
            , HashSet<string> uniqueKeyRecordIDList
            , JObject requestParams)
        {
            #region CONTENT/SUBSTOCK etc record
            // A fresh record is built on every call and returned even when it is not added to the
            // list.
            ESDRecordGeneralLedgerAccount newRecord = new ESDRecordGeneralLedgerAccount();
            newRecord.keyGLAccountID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyGLAccountID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            // Compares only with the previous call's key, so just adjacent repeats are dropped.
            // Keys A, A, B, A add records A, B, A. Blank keys are never added.
            if (!String.IsNullOrWhiteSpace(newRecord.keyGLAccountID) && (lastKeyRecordID != newRecord.keyGLAccountID))
            {
                // turns out that optional fields need to be taken care of in all export types, otherwise exceptions are thrown!
                if (export.exportFieldMap.ContainsKey("glAccountCode"))
                {
                    newRecord.glAccountCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("glAccountCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("name"))
                {
                    newRecord.name = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("name"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("description"))
                {
                    newRecord.description = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("description"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("accountClass"))
                {
                    newRecord.accountClass = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("accountClass"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("balance"))
                {
                    // Read as a decimal, unlike the other fields, which are read as strings.
                    newRecord.balance = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("balance"), dataRecord, recordIndex, 0, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("keyTaxcodeID"))
                {
                    newRecord.keyTaxcodeID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyTaxcodeID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("keyParentGLAccountID"))
                {
                    newRecord.keyParentGLAccountID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyParentGLAccountID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("accountType"))
                {
                    newRecord.accountType = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("accountType"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                // add it to the content list passed in by the parent
                recordList.Add(newRecord);
            }

            // Updated on every call, including blank or skipped keys. The sequence A, blank, A
            // therefore adds A twice, because the blank key breaks the run.
            lastKeyRecordID = newRecord.keyGLAccountID;
            #endregion

            // The caller receives the record whether or not it was appended to recordList.
            return newRecord;
        }

        /// <summary>
        /// Returns a currency exchange rate document, following the same success and failure
        /// handling as the ledger export. On success it also removes an incomplete file at the
        /// mapping's response storage location before the general cleanup.
        /// </summary>
        public static ESDocumentCurrencyExchangeRate getCurrencyExchangeRates(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, string dataSourceSessionID)
        {
            ESDocumentCurrencyExchangeRate esDocument = new ESDocumentCurrencyExchangeRate(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Currency Exchange Rates", 5, ""), new ESDRecordCurrencyExchangeRate[] { }, null);

            AdaptorDataMapping export = dataExport;
            List<ESDRecordCurrencyExchangeRate> contentList = new List<ESDRecordCurrencyExchangeRate>();
            Dictionary<string, string> configs = new Dictionary<string, string>();

            bool dataReturned = false;
            // An empty parameter object, passed to requestRecordData and on to the record
            // callback.
            JObject requestParams = new JObject();
           
            if ((export != null) && (export.builtDataQuery.Length > 0))
            {
                try
                {

                    // addCurrencyExchangeRateRecordToList receives each record and appends
                    // accepted ones to contentList.
                    ESDocument dataExportResult = requestRecordData<ESDRecordCurrencyExchangeRate>(addCurrencyExchangeRateRecordToList, contentList, null
                                                            , adaptor, export, "Currency Exchange Rates", requestParams, dataSourceSessionID);

                    // Only status 1 is treated as success; otherwise the request's own status and
                    // message are reported.
                    if (dataExportResult.resultStatus == 1)
                    {
                        configs.Add("dataFields", generateColumnList(export.exportFieldMap));
                        dataReturned = true;
                    }
                    else
                    {
                        esDocument.resultStatus = dataExportResult.resultStatus;
                        esDocument.message = dataExportResult.message;
                    }
                }
                catch (Exception exc)
                {
                    esDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Currency Exchange Rates", 4, exc.Message);
                    // Exceptions are reported with the data source processing error status.
                    esDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }
            }
            else
            {
                esDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Currency Exchange Rates", 6, ""
                    );
                // Reached when the mapping is null or its built query is empty.
                esDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Runs only on success and only when a storage location is set. It targets this
            // mapping's single response location, ahead of the mapping-wide cleanup below.
            if (dataReturned && (export != null) && !String.IsNullOrWhiteSpace(export.sourceResponseStorageLocation))
            {
                removeResponseDataDirectoryIncompleteFile(export.sourceResponseStorageLocation);
            }

            if (dataReturned)
            {
                // Records and the column list are attached only here, so a failed export returns
                // an empty record array.
                removeDataExportsResponseDataDirectoryIncompleteFiles(dataReturned, new List<AdaptorDataMapping> { export });
                esDocument.dataRecords = contentList.ToArray();
                esDocument.configs = configs;
                esDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
                esDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Currency Exchange Rates", 1, "");
            }

            return esDocument;
        }
        // need to parse the fields individually, and add to the list.
        public static ESDRecordCurrencyExchangeRate addCurrencyExchangeRateRecordToList(AdaptorDataMapping export, JToken dataRecord, int recordNumber, int recordSetIndex, int recordIndex, int pageNumber
            , ref string lastKeyRecordID, ref string lastKeyRecordID2, ref string lastKeyRecordID3
            , List<ESDRecordCurrencyExchangeRate> recordList
            , HashSet<string> uniqueKeyRecordIDList
            , JObject requestParams)
        {
            #region CONTENT/SUBSTOCK etc record
            ESDRecordCurrencyExchangeRate newRecord = new ESDRecordCurrencyExchangeRate();
            // The rate ID alone decides whether the record is kept; the buy and sell fields do not
            // take part in the duplicate check.
            newRecord.keyCurrencyExchangeRateID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyCurrencyExchangeRateID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            // Skips blank IDs and an ID equal to the previous call's. Non-adjacent repeats such as
            // R1, R2, R1 are all added.
            if (!String.IsNullOrWhiteSpace(newRecord.keyCurrencyExchangeRateID) && (lastKeyRecordID != newRecord.keyCurrencyExchangeRateID))
            {

                // Each currency field is read only when mapped; unmapped fields keep their
                // defaults.
                if (export.exportFieldMap.ContainsKey("sellCurrencyCode"))
                {
                    newRecord.sellCurrencyCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("sellCurrencyCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("sellCurrencyName"))
                {
                    newRecord.sellCurrencyName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("sellCurrencyName"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("sellCurrencyType"))
                {
                    newRecord.sellCurrencyType = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("sellCurrencyType"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("buyCurrencyCode"))
                {
                    newRecord.buyCurrencyCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("buyCurrencyCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("buyCurrencyName"))
                {
                    newRecord.buyCurrencyName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("buyCurrencyName"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("buyCurrencyType"))
                {
                    newRecord.buyCurrencyType = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("buyCurrencyType"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("exchangeRate"))
                {
                    // The rate is read as a decimal; every other field in this record is read as a
                    // string.
                    newRecord.exchangeRate = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("exchangeRate"), dataRecord, recordIndex, 0, recordSetIndex, pageNumber);
                }
                // add it to the content list passed in by the parent
                recordList.Add(newRecord);
            }

            // Always overwritten with the current key, so a blank key between two equal IDs lets
            // the second one be added.
            lastKeyRecordID = newRecord.keyCurrencyExchangeRateID;
            #endregion

            // Returned even when the record was skipped, so the caller gets the parsed values
            // either way.
            return newRecord;
        }
        
    }
}
