/*
 * Builds category, flag and kit export documents from JSON web service data sources, each as an
 * ESDocument whose records are collected through per-record callbacks handed to requestRecordData.
 * Each get method starts from an unknown-error response and runs its requests in a fixed order,
 * stopping at the first one whose result status is not 1. Only when every request succeeds are the
 * collected lists copied into the response, column lists added to configs, incomplete response
 * files removed and the status set to success. The add callbacks turn one JSON record into an
 * output record, skip blank keys and duplicates, and return null for skipped records.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Newtonsoft.Json.Linq;
using EcommerceStandardsDocuments;
using ConnectorLibrary;

namespace AdaptorGeneric1
{
    public partial class AdaptorDataSourceTypeWSJSONDataExporter
    {
        /// <summary>
        /// Builds the category document from up to three mappings: an optional category tree
        /// export, an optional category-to-product export and the required category export. Tree
        /// records and product links are fetched before categories so that, once categories arrive,
        /// each one can be given its product ID list from the dictionary filled in the earlier
        /// step.
        /// </summary>
        public static ESDocumentCategory getCategories(AdaptorGeneric1 adaptor, AdaptorDataMapping categoryExport, AdaptorDataMapping categoryProductExport, AdaptorDataMapping categoryTreeExport, string dataSourceSessionID)
        {
            // Starts as an unknown-error result with message code 5 and an empty record array, so
            // any path that never reaches success returns this, or the status and message copied
            // from a failed step.
            ESDocumentCategory response = new ESDocumentCategory(ConnectorLibrary.WebResultConstants.RESULT_ERROR_UNKNOWN, ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category", 5, ""), new ESDRecordCategory[] { }, null);
            List<ESDRecordCategory> dataRecords = new List<ESDRecordCategory>();
            List<ESDRecordCategoryTree> dataTreeRecords = new List<ESDRecordCategoryTree>();
            Dictionary<string, string> configs = new Dictionary<string, string>();
            // Maps an upper-cased category ID to the product IDs linked to it, filled by
            // addCategoryProductRecordToDictionary and read back during the merge.
            Dictionary<string, List<string>> recordProductIDDictionary = new Dictionary<string, List<string>>();
            bool resultSet = false;
            // Cleared by the first failed request so that later requests are skipped and the
            // failure status and message stay in the response.
            bool runExport = true;
            // The same JObject instance is passed to every requestRecordData call made by this
            // method.
            JObject requestParams = new JObject();

            // The category export is required: it must exist, use the JSON web service data source
            // type and have a non-empty built query; otherwise the result is an
            // incorrect-configuration error.
            if (categoryExport != null && categoryExport.adaptorDataSource.dataSourceTypeID == AdaptorDataSource.DATA_SOURCE_TYPE_WEB_SERVICE_JSON && categoryExport.builtDataQuery.Length > 0)
            {
                try
                {
                    //Export Records
                    if (categoryTreeExport != null && categoryTreeExport.adaptorDataSource != null && categoryTreeExport.adaptorDataSource.dataSourceTypeID == AdaptorDataSource.DATA_SOURCE_TYPE_WEB_SERVICE_JSON && categoryTreeExport.exportFieldMap.ContainsKey("keyCategoryTreeID"))
                    {
                        // The tree export runs only when it uses the JSON web service type and
                        // maps keyCategoryTreeID; if it is absent or not mapped, categories are
                        // exported with no tree records.
                        ESDocument responseRecordData = AdaptorDataSourceTypeWSJSONDataExporter.requestRecordData<ESDRecordCategoryTree>(addCategoryTreeRecordToList, dataTreeRecords, null, adaptor, categoryTreeExport, "Category", requestParams, dataSourceSessionID);

                        if (responseRecordData.resultStatus == 1)
                        {
                            // The tree column list is stored under its own config key so that it
                            // does not collide with the category column list added under
                            // "dataFields".
                            configs.Add("dataFieldsCategoryTree", generateColumnList(categoryTreeExport.exportFieldMap));
                        }
                        else
                        {
                            // A failed tree request ends the export here: runExport becomes false,
                            // so neither the product links nor the categories are requested.
                            response.resultStatus = responseRecordData.resultStatus;
                            response.message = responseRecordData.message;
                            runExport = false;
                        }
                    }
                    // Product links are optional but need both keyCategoryID and keyProductID
                    // mapped; without them, every category is left without keyProductIDs.
                    if (runExport && categoryProductExport != null && categoryProductExport.adaptorDataSource != null && categoryProductExport.adaptorDataSource.dataSourceTypeID == AdaptorDataSource.DATA_SOURCE_TYPE_WEB_SERVICE_JSON && categoryProductExport.exportFieldMap.ContainsKey("keyCategoryID") && categoryProductExport.exportFieldMap.ContainsKey("keyProductID"))
                    {
                        // The callback groups the product IDs into recordProductIDDictionary
                        // instead of returning records in a list, which is why the type argument
                        // is List<string>.
                        ESDocument responseRecordData = AdaptorDataSourceTypeWSJSONDataExporter.requestRecordData<List <string>>(addCategoryProductRecordToDictionary, recordProductIDDictionary, null, adaptor, categoryProductExport, "Category", requestParams, dataSourceSessionID);

                        if (responseRecordData.resultStatus != 1)
                        {
                            response.resultStatus = responseRecordData.resultStatus;
                            response.message = responseRecordData.message;
                            runExport = false;
                        }
                    }
                    if (runExport)
                    {
                        // Categories are requested last, once all optional data has been gathered,
                        // because the merge below needs the product dictionary to be complete.
                        ESDocument responseRecordData = AdaptorDataSourceTypeWSJSONDataExporter.requestRecordData<ESDRecordCategory>(addCategoryRecordToList, dataRecords, null, adaptor, categoryExport, "Category", requestParams, dataSourceSessionID);

                        if (responseRecordData.resultStatus == 1)
                        {
                            //merge category and product data
                            foreach (ESDRecordCategory categoryRecord in dataRecords)
                            {
                                List<string> productIDList = null;

                                // The lookup upper-cases the category ID because the dictionary
                                // keys were upper-cased when stored. For example, a category "ab1"
                                // picks up the products stored under "AB1"; categories with no
                                // entry keep keyProductIDs unset.
                                if (recordProductIDDictionary.TryGetValue(categoryRecord.keyCategoryID.ToUpper(), out productIDList))
                                {
                                    categoryRecord.keyProductIDs = productIDList.ToArray();
                                }
                            }

                            // Only added on success, so configs never holds a category column list
                            // for a failed export.
                            configs.Add("dataFields", generateColumnList(categoryExport.exportFieldMap));

                            resultSet = true;
                        }
                        else
                        {
                            response.resultStatus = responseRecordData.resultStatus;
                            response.message = responseRecordData.message;
                        }
                    }

                }
                catch (Exception e)
                {
                    // Any exception from the requests or the merge becomes a
                    // data-source-processing error with message code 4 carrying the exception
                    // text; resultSet stays false, so no records are returned.
                    response.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category", 4, e.Message);
                    response.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }

            }
            else
            {
                // Reached only when the category export fails the configuration check above; no
                // request is made.
                response.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category", 6, "");
                response.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            if (resultSet)
            {
                // Only the product and category mappings are listed for cleanup; the tree mapping
                // is not.
                removeDataExportsResponseDataDirectoryIncompleteFiles(resultSet, new List<AdaptorDataMapping>() { categoryProductExport, categoryExport });

                // Tree records are copied even when no tree export ran, in which case the array is
                // empty.
                response.categoryTreeRecords = dataTreeRecords.ToArray();
                response.dataRecords = dataRecords.ToArray();
                response.configs = configs;

                response.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_SUCCESS;
                response.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category", 1, "");
            }

            return response;
        }
        /// <summary>
        /// Callback for category tree records. It reads keyCategoryTreeID, drops blank IDs and IDs
        /// already seen, fills the optional fields only when they are mapped, and records the
        /// upper-cased ID so later duplicates are dropped.
        /// </summary>
        public static ESDRecordCategoryTree addCategoryTreeRecordToList(AdaptorDataMapping export, JToken dataRecord, int recordNumber, int recordSetIndex, int recordIndex, int pageNumber, ref string lastKeyRecordID, ref string lastKeyRecordID2, ref string lastKeyRecordID3, List<ESDRecordCategoryTree> recordList, HashSet<string> uniqueKeyRecordIDList, JObject requestParams)
        {
            ESDRecordCategoryTree responseRecord = new ESDRecordCategoryTree();

            responseRecord.keyCategoryTreeID = ConnectorLibrary.UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyCategoryTreeID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            // lastKeyRecordID is set before the skip check, so it holds the ID of the last record
            // read, whether or not that record was kept.
            lastKeyRecordID = responseRecord.keyCategoryTreeID;

            // The duplicate check ignores case: "t1" is skipped after "T1" because both are stored
            // and looked up in upper case.
            if (!string.IsNullOrWhiteSpace(responseRecord.keyCategoryTreeID) && !uniqueKeyRecordIDList.Contains(responseRecord.keyCategoryTreeID.ToUpper()))
            {
                //optional fields

                if (export.exportFieldMap.ContainsKey("categoryTreeCode"))
                {
                    responseRecord.categoryTreeCode = ConnectorLibrary.UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("categoryTreeCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("name"))
                {
                    responseRecord.name = ConnectorLibrary.UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("name"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("description"))
                {
                    responseRecord.description = ConnectorLibrary.UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("description"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("ordering"))
                {
                    responseRecord.ordering = ConnectorLibrary.UtilsDataParserWebServiceJSON.getRecordFieldValueInt(export.getDataMappingSourceField("ordering"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                recordList.Add(responseRecord);
                uniqueKeyRecordIDList.Add(responseRecord.keyCategoryTreeID.ToUpper());
            }
            else
            {
                // Null tells the caller that this record was skipped.
                responseRecord = null;
            }

            return responseRecord;
        }
        /// <summary>
        /// Callback for category-to-product links. It reads both keys and appends the product ID to
        /// the list stored under the upper-cased category ID, creating the list on first use.
        /// lastKeyRecordID and lastKeyRecordID2 keep the previous pair.
        /// </summary>
        public static List<String> addCategoryProductRecordToDictionary(AdaptorDataMapping dataExport, JToken dataRecord, int recordNumber, int recordSetIndex, int recordIndex, int pageNumber, ref string lastKeyRecordID, ref string lastKeyRecordID2, ref string lastKeyRecordID3, Dictionary<string, List<string>> recordDictionary, HashSet<string> uniqueKeyRecordIDList, JObject requestParams)
        {
            string keyCategoryID = ConnectorLibrary.UtilsDataParserWebServiceJSON.getRecordFieldValueString(dataExport.getDataMappingSourceField("keyCategoryID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            string keyProductID = ConnectorLibrary.UtilsDataParserWebServiceJSON.getRecordFieldValueString(dataExport.getDataMappingSourceField("keyProductID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            List<string> productIDList = null;

            // Only a pair equal to the one just before it is skipped, and that comparison is
            // case-sensitive. For example, (C1,P1), (C1,P1), (C1,P2) gives C1:[P1,P2], but
            // (C1,P1), (C2,P5), (C1,P1) stores P1 under C1 twice.
            if (!string.IsNullOrWhiteSpace(keyCategoryID) && !string.IsNullOrWhiteSpace(keyProductID) && (keyCategoryID != lastKeyRecordID || keyProductID != lastKeyRecordID2))
            {
                // Keys are upper-cased here, so "c1" and "C1" share one list, while the product ID
                // is stored exactly as read.
                if (recordDictionary.TryGetValue(keyCategoryID.ToUpper(), out productIDList))
                {
                    productIDList.Add(keyProductID);
                }
                else
                {
                    recordDictionary.Add(keyCategoryID.ToUpper(), new List<string> { keyProductID });
                }
            }

            // Updated for every record, skipped or not, so the duplicate check always compares
            // with the record read just before.
            lastKeyRecordID = keyCategoryID;
            lastKeyRecordID2 = keyProductID;

            // Returns the list that was appended to when the category already had one; for a
            // category's first product, and for skipped records, the value is null.
            return productIDList;
        }
        /// <summary>
        /// Callback for category records. Blank IDs, and IDs already seen ignoring case, are
        /// skipped. Each optional field is read only when it is present in exportFieldMap, so
        /// unmapped fields keep their default values.
        /// </summary>
        public static ESDRecordCategory addCategoryRecordToList(AdaptorDataMapping export, JToken dataRecord, int recordNumber, int recordSetIndex, int recordIndex, int pageNumber, ref string lastKeyRecordID, ref string lastKeyRecordID2, ref string lastKeyRecordID3, List<ESDRecordCategory> recordList, HashSet<string> uniqueKeyRecordIDList, JObject requestParams)
        {
            ESDRecordCategory responseRecord = new ESDRecordCategory();

            responseRecord.keyCategoryID = ConnectorLibrary.UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyCategoryID"), dataRecord, recordIndex, recordSetIndex, pageNumber);

            // The upper-cased unique set is what stops repeated categories from appearing in the
            // document; unlike the link callbacks, this also catches duplicates that are not
            // adjacent.
            if (!string.IsNullOrWhiteSpace(responseRecord.keyCategoryID) && !uniqueKeyRecordIDList.Contains(responseRecord.keyCategoryID.ToUpper()))
            {
                //optional fields
                if (export.exportFieldMap.ContainsKey("categoryCode"))
                {
                    responseRecord.categoryCode = ConnectorLibrary.UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("categoryCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("name"))
                {
                    responseRecord.name = ConnectorLibrary.UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("name"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("description1"))
                {
                    responseRecord.description1 = ConnectorLibrary.UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("description1"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("description2"))
                {
                    responseRecord.description2 = ConnectorLibrary.UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("description2"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("description3"))
                {
                    responseRecord.description3 = ConnectorLibrary.UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("description3"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("description4"))
                {
                    responseRecord.description4 = ConnectorLibrary.UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("description4"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("keyCategoryParentID"))
                {
                    responseRecord.keyCategoryParentID = ConnectorLibrary.UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyCategoryParentID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("keyCategoryTreeID"))
                {
                    responseRecord.keyCategoryTreeID = ConnectorLibrary.UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyCategoryTreeID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("metaDescription"))
                {
                    responseRecord.metaDescription = ConnectorLibrary.UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("metaDescription"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("metaKeywords"))
                {
                    responseRecord.metaKeywords = ConnectorLibrary.UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("metaKeywords"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("metaTitle"))
                {
                    responseRecord.metaTitle = ConnectorLibrary.UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("metaTitle"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("ordering"))
                {
                    responseRecord.ordering = ConnectorLibrary.UtilsDataParserWebServiceJSON.getRecordFieldValueInt(export.getDataMappingSourceField("ordering"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                recordList.Add(responseRecord);
                uniqueKeyRecordIDList.Add(responseRecord.keyCategoryID.ToUpper());
                // Both branches set lastKeyRecordID to the ID just read, so it holds the ID of the
                // last record read whether it was kept or skipped.
                lastKeyRecordID = responseRecord.keyCategoryID;
            }
            else
            {
                lastKeyRecordID = responseRecord.keyCategoryID;
                responseRecord = null;
            }

            return responseRecord;
        }
        /// <summary>
        /// Builds the flag document: first the flag definitions from flagExport, then the
        /// flag-to-product mappings from flagProductExport. Both sets are returned together only
        /// when both requests succeed.
        /// </summary>
        public static ESDocumentFlag getFlaggedProducts(AdaptorGeneric1 adaptor, AdaptorDataMapping flagProductExport, AdaptorDataMapping flagExport, string dataSourceSessionID)
        {
            ESDocumentFlag response = new ESDocumentFlag(ConnectorLibrary.WebResultConstants.RESULT_ERROR_UNKNOWN, ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Flag", 5, ""), new ESDRecordFlagMapping[] { }, null);
            List<ESDRecordFlag> flagRecords = new List<ESDRecordFlag>();
            List<ESDRecordFlagMapping> dataRecords = new List<ESDRecordFlagMapping>();
            Dictionary<string, string> configs = new Dictionary<string, string>();
            bool resultSet = false;
            bool runExport = true;
            JObject requestParams = new JObject();

            try
            {
                // Only flagExport is checked here. If it fails the check, no request is made and
                // the response keeps its initial unknown-error status with message code 5, because
                // there is no configuration-error branch.
                if (flagExport != null && flagExport.adaptorDataSource.dataSourceTypeID == AdaptorDataSource.DATA_SOURCE_TYPE_WEB_SERVICE_JSON && flagExport.builtDataQuery.Length > 0)
                {
                    // Flags are requested first; a failure copies its status and message and stops
                    // the mapping request.
                    ESDocument responseRecordData = AdaptorDataSourceTypeWSJSONDataExporter.requestRecordData<ESDRecordFlag>(addFlagRecordToList, flagRecords, null, adaptor, flagExport, "Flag", requestParams, dataSourceSessionID);

                    if (responseRecordData.resultStatus != 1)
                    {
                        response.resultStatus = responseRecordData.resultStatus;
                        response.message = responseRecordData.message;
                        runExport = false;
                    }

                    // The mapping request uses flagProductExport, which is not checked by the
                    // condition above; if it is null, the resulting exception is caught below as a
                    // processing error.
                    if (runExport)
                    {
                        //Export Records
                        responseRecordData = AdaptorDataSourceTypeWSJSONDataExporter.requestRecordData<ESDRecordFlagMapping>(addFlagProductRecordToList, dataRecords, null, adaptor, flagProductExport, "Flag", requestParams, dataSourceSessionID);

                        if (responseRecordData.resultStatus == 1)
                        {
                            // The column list comes from the mapping export only; flagExport's
                            // fields are not listed in configs.
                            configs.Add("dataFields", generateColumnList(flagProductExport.exportFieldMap));

                            resultSet = true;
                        }
                        else
                        {
                            response.resultStatus = responseRecordData.resultStatus;
                            response.message = responseRecordData.message;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Because the try block wraps the whole export here, any exception becomes a
                // data-source-processing error with message code 4 and no records are returned.
                response.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Flag", 4, e.Message);
                response.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
            }

            if (resultSet)
            {
                // Both mappings are passed for cleanup, and only after both requests have
                // succeeded.
                removeDataExportsResponseDataDirectoryIncompleteFiles(resultSet, new List<AdaptorDataMapping>() { flagExport, flagProductExport });

                response.dataRecords = dataRecords.ToArray();
                response.flagRecords = flagRecords.ToArray();
                response.configs = configs;

                response.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_SUCCESS;
                response.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Flag", 1, "");
            }

            return response;
        }
        /// <summary>
        /// Callback for flag definitions. It skips blank IDs and IDs already seen (ignoring case),
        /// and reads flagName only when it is mapped.
        /// </summary>
        public static ESDRecordFlag addFlagRecordToList(AdaptorDataMapping export, JToken dataRecord, int recordNumber, int recordSetIndex, int recordIndex, int pageNumber, ref string lastKeyRecordID, ref string lastKeyRecordID2, ref string lastKeyRecordID3, List<ESDRecordFlag> recordList, HashSet<string> uniqueKeyRecordIDList, JObject requestParams)
        {
            ESDRecordFlag responseRecord = new ESDRecordFlag();

            responseRecord.keyFlagID = ConnectorLibrary.UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyFlagID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            // Set for every record read, whether kept or skipped.
            lastKeyRecordID = responseRecord.keyFlagID;

            if (!string.IsNullOrWhiteSpace(responseRecord.keyFlagID) && !uniqueKeyRecordIDList.Contains(responseRecord.keyFlagID.ToUpper()))
            {
                //optional fields

                if (export.exportFieldMap.ContainsKey("flagName"))
                {
                    responseRecord.flagName = ConnectorLibrary.UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("flagName"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                recordList.Add(responseRecord);
                uniqueKeyRecordIDList.Add(responseRecord.keyFlagID.ToUpper());
            }
            else
            {
                responseRecord = null;
            }

            return responseRecord;
        }
        /// <summary>
        /// Callback for flag-to-product mappings. It keeps a pair unless a key is blank or the pair
        /// exactly matches the one just before it; non-adjacent repeats are kept.
        /// </summary>
        public static ESDRecordFlagMapping addFlagProductRecordToList(AdaptorDataMapping export, JToken dataRecord, int recordNumber, int recordSetIndex, int recordIndex, int pageNumber, ref string lastKeyRecordID, ref string lastKeyRecordID2, ref string lastKeyRecordID3, List<ESDRecordFlagMapping> recordList, HashSet<string> uniqueKeyRecordIDList, JObject requestParams)
        {
            ESDRecordFlagMapping responseRecord = new ESDRecordFlagMapping();

            responseRecord.keyFlagID = ConnectorLibrary.UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyFlagID"), dataRecord, recordIndex, recordSetIndex, pageNumber);

            // When keyProductID is not mapped it stays null, and the blank check below then skips
            // every record.
            if (export.exportFieldMap.ContainsKey("keyProductID"))
            {
                responseRecord.keyProductID = ConnectorLibrary.UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyProductID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            }

            // Example: (F1,P1), (F1,P1), (F1,P2) keeps the first and third records. The comparison
            // is case-sensitive, so (f1,P1) after (F1,P1) is also kept.
            if (!string.IsNullOrWhiteSpace(responseRecord.keyFlagID) && !string.IsNullOrWhiteSpace(responseRecord.keyProductID) && (responseRecord.keyFlagID != lastKeyRecordID || responseRecord.keyProductID != lastKeyRecordID2))
            {
                recordList.Add(responseRecord);
                lastKeyRecordID = responseRecord.keyFlagID;
                lastKeyRecordID2 = responseRecord.keyProductID;
            }
            else
            {
                // The previous pair is updated even for skipped records, so a run of identical
                // pairs collapses to its first record.
                lastKeyRecordID = responseRecord.keyFlagID;
                lastKeyRecordID2 = responseRecord.keyProductID;
                responseRecord = null;
            }

            return responseRecord;
        }
        /// <summary>
        /// Builds the kit document from one export of kit-to-component rows. Unlike the category
        /// and flag exports, the data source type is not checked; only the mapping and its built
        /// query are.
        /// </summary>
        public static ESDocumentKit getKits(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, string dataSourceSessionID)
        {
            ESDocumentKit response = new ESDocumentKit(ConnectorLibrary.WebResultConstants.RESULT_ERROR_UNKNOWN, ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Kit", 5, ""), new ESDRecordKitComponent[] { }, null);
            List<ESDRecordKitComponent> dataRecords = new List<ESDRecordKitComponent>();
            Dictionary<string, string> configs = new Dictionary<string, string>();
            bool resultSet = false;

            // A null mapping or an empty built query gives an incorrect-configuration error with
            // message code 6, and no request is made.
            if (dataExport != null && dataExport.builtDataQuery.Length > 0)
            {
                try
                {
                    // Created inside the try block, so it is scoped to this single request.
                    JObject requestParams = new JObject();

                    //Export Records
                    ESDocument responseRecordData = AdaptorDataSourceTypeWSJSONDataExporter.requestRecordData<ESDRecordKitComponent>(addKitComponentRecordToList, dataRecords, null, adaptor, dataExport, "Kit", requestParams, dataSourceSessionID);

                    // Status 1 marks success; any other status and its message are copied into the
                    // response, and no records are returned.
                    if (responseRecordData.resultStatus == 1)
                    {
                        configs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));

                        resultSet = true;
                    }
                    else
                    {
                        response.resultStatus = responseRecordData.resultStatus;
                        response.message = responseRecordData.message;
                    }
                }
                catch (Exception e)
                {
                    response.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Kit", 4, e.Message);
                    response.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }

            }
            else
            {
                response.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Kit", 6, "");
                response.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            if (resultSet)
            {
                // Cleanup runs only after a successful request, for the single kit mapping.
                removeDataExportsResponseDataDirectoryIncompleteFiles(resultSet, new List<AdaptorDataMapping>() { dataExport });

                response.dataRecords = dataRecords.ToArray();
                response.configs = configs;

                response.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_SUCCESS;
                response.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Kit", 1, "");
            }

            return response;
        }
        /// <summary>
        /// Callback for kit components. Each row pairs a kit product with a component product; both
        /// keys are required, and only a repeat of the previous pair is dropped.
        /// </summary>
        public static ESDRecordKitComponent addKitComponentRecordToList(AdaptorDataMapping export, JToken dataRecord, int recordNumber, int recordSetIndex, int recordIndex, int pageNumber, ref string lastKeyRecordID, ref string lastKeyRecordID2, ref string lastKeyRecordID3, List<ESDRecordKitComponent> recordList, HashSet<string> uniqueKeyRecordIDList, JObject requestParams)
        {
            ESDRecordKitComponent responseRecord = new ESDRecordKitComponent();

            responseRecord.keyKitProductID = ConnectorLibrary.UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyKitProductID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            responseRecord.keyComponentProductID = ConnectorLibrary.UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyComponentProductID"), dataRecord, recordIndex, recordSetIndex, pageNumber);

            // Example: rows (K1,A), (K1,A), (K1,B) give two components, A and B. The same pair
            // appearing later, after other rows, is kept again.
            if (!string.IsNullOrWhiteSpace(responseRecord.keyKitProductID) && !string.IsNullOrWhiteSpace(responseRecord.keyComponentProductID) && (responseRecord.keyKitProductID != lastKeyRecordID || responseRecord.keyComponentProductID != lastKeyRecordID2))
            {
                //optional fields
                if (export.exportFieldMap.ContainsKey("ordering"))
                {
                    responseRecord.ordering = ConnectorLibrary.UtilsDataParserWebServiceJSON.getRecordFieldValueInt(export.getDataMappingSourceField("ordering"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("quantity"))
                {
                    // Quantity is read as a decimal, and 0M is passed to this read, which the
                    // integer and string reads in this file do not take.
                    responseRecord.quantity = ConnectorLibrary.UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("quantity"), dataRecord, recordIndex, 0M, recordSetIndex, pageNumber);
                }

                recordList.Add(responseRecord);
                lastKeyRecordID = responseRecord.keyKitProductID;
                lastKeyRecordID2 = responseRecord.keyComponentProductID;
            }
            else
            {
                // The previous pair is updated on the skip path as well, so the next row is
                // compared with this one.
                lastKeyRecordID = responseRecord.keyKitProductID;
                lastKeyRecordID2 = responseRecord.keyComponentProductID;
                responseRecord = null;
            }

            return responseRecord;
        }
    }
}
