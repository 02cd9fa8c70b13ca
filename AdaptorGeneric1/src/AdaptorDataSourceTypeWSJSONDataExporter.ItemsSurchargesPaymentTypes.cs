/*
 * Exports item relations, item groups, surcharge types and payment types from a JSON web service
 * data source into ecommerce standards documents. Each get method checks its data mapping and
 * passes a per-record callback plus a target collection to the shared requestRecordData call. On
 * success it fills the document with the collected records, a "dataFields" config and a success
 * status; otherwise it copies the failing status and message, or reports a configuration or
 * processing error. The callbacks copy only the fields present in the export field map, and all
 * but the item relation callback use the ref lastKeyRecordID values to skip a record whose key
 * repeats the one just before it. Item groups take two passes: group-to-product links are first
 * gathered into a dictionary keyed by upper-cased group ID, then attached to the group records
 * loaded in the second pass.
 */
using EcommerceStandardsDocuments;
using ConnectorLibrary;
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using System.Data.SQLite;
using System.Linq;

namespace AdaptorGeneric1
{
    //
    // ITEM RELATIONS
    public partial class AdaptorDataSourceTypeWSJSONDataExporter
    {

        /// <summary>
        /// Builds the item relation document from one data mapping. Records reach exportRecordList
        /// through addItemRelationRecordToList while requestRecordData runs. The list is only
        /// copied into the document when that request reports success, so a failed run returns no
        /// records even if some were collected before the failure.
        /// </summary>
        public static ESDocumentItemRelation getItemRelations(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, string dataSourceSessionID)
        {
            // Starts as an unknown-error document with a placeholder message. Each path below that
            // reaches the return replaces both the status and the message.
            ESDocumentItemRelation returnDocument = new ESDocumentItemRelation(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Item Relations", 5, "", AdaptorDataSourceTypeWSJSONDataImporter.DATA_SOURCE_INTERNAL_NAME));

            //common outputs
            List<ESDRecordItemRelation> exportRecordList = new List<ESDRecordItemRelation>();
            // Holds the "dataFields" column list. It is attached to the document only on the
            // success path.
            Dictionary<string, string> returnConfigs = new Dictionary<string, string>();

            //flow control
            bool lastPageOfResults = false;

            // A null mapping or an empty built query skips the web service entirely and falls
            // through to the incorrect-configuration result.
            if (dataExport != null && dataExport.builtDataQuery.Length > 0)
            {
                // Exceptions from the request or from building the column list are turned into a
                // data source processing error that carries the exception text, instead of
                // escaping to the caller.
                try
                {
                    //LOOP PAGES OF RESULTS
                    //create object to hold the parameters to send to the web service
                    JObject requestParams = new JObject();

                    // The returned document supplies only the status and message checked here. The
                    // records themselves arrive through the callback, which appends each one to
                    // exportRecordList.
                    ESDocument requestResult = requestRecordData<ESDRecordItemRelation>(addItemRelationRecordToList, exportRecordList, null,
                        adaptor, dataExport, "Item Relations", requestParams, dataSourceSessionID);

                    // Success is the only case that sets lastPageOfResults, and that flag alone
                    // decides whether the collected records are published below.
                    if (requestResult.resultStatus == WebResultConstants.RESULT_SUCCESS)
                    {
                        // The column list is built from the mapping's exportFieldMap, so it
                        // reflects the fields configured for export, not the fields actually found
                        // in the data.
                        returnConfigs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
                        // Set only after the column list is added. If generateColumnList throws,
                        // the flag stays false and the catch reports the error.
                        lastPageOfResults = true;
                    }
                    else
                    {
                        // The failing request's own status and message are passed up unchanged.
                        // lastPageOfResults stays false, so any partial records are discarded.
                        returnDocument.resultStatus = requestResult.resultStatus;
                        returnDocument.message = requestResult.message;
                    }


                }
                catch (Exception ex)
                {
                    // The exception text goes into the message so the cause is visible. The status
                    // marks a processing failure, not a configuration failure.
                    returnDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Item Relations", 4, ex.Message);
                    returnDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }
            }
            else
            {
                // Reached when the mapping is null or has no built query.
                returnDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Item Relations", 6, "");
                // Uses the configuration error status, so a caller can tell a mapping problem
                // apart from a failure while talking to the data source.
                returnDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            //prepare exports to complete processed status, and remove data files if required
            if (lastPageOfResults == true)
            {
                // The single mapping is wrapped in a list. This call sits outside the try, so an
                // exception here leaves this method unhandled.
                removeDataExportsResponseDataDirectoryIncompleteFiles(lastPageOfResults, new List<AdaptorDataMapping>() { dataExport });

                // Copies the accumulated list into an array for the document.
                returnDocument.dataRecords = exportRecordList.ToArray();
                // Attaches the configs collected on the success path, which hold the "dataFields"
                // entry.
                returnDocument.configs = returnConfigs;
                // Overwrites the placeholder status and message, which until now still held the
                // unknown-error values.
                returnDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
                returnDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Item Relations", 1, "");
            }

            return returnDocument;

        }

        /// <summary>
        /// Record callback for item relations. It maps each configured key field from the JSON
        /// record, appends every record with no blank or repeat check, and records the product and
        /// related product keys in the ref variables.
        /// </summary>
        public static ESDRecordItemRelation addItemRelationRecordToList(AdaptorDataMapping export, JToken dataRecord, int recordNumber,
            int recordSetIndex, int recordIndex, int pageNumber, ref string lastKeyRecordID, ref string lastKeyRecordID2, ref string lastKeyRecordID3,
            List<ESDRecordItemRelation> recordList, HashSet<string> uniqueKeyRecordIDList, JObject requestParams)
        {
            // A new record is built per call, so fields that are not mapped keep their default
            // values.
            ESDRecordItemRelation record = new ESDRecordItemRelation();

            // Each key is read only when it appears in exportFieldMap. For example, a mapping with
            // only keyProductID and keyRelatedProductID leaves the download and labour keys unset.
            if (export.exportFieldMap.ContainsKey("keyProductID")) record.keyProductID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyProductID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            if (export.exportFieldMap.ContainsKey("keyDownloadID")) record.keyDownloadID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyDownloadID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            if (export.exportFieldMap.ContainsKey("keyLabourID")) record.keyLabourID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyLabourID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            if (export.exportFieldMap.ContainsKey("keyRelatedProductID")) record.keyRelatedProductID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyRelatedProductID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            if (export.exportFieldMap.ContainsKey("keyRelatedDownloadID")) record.keyRelatedDownloadID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyRelatedDownloadID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            if (export.exportFieldMap.ContainsKey("keyRelatedLabourID")) record.keyRelatedLabourID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyRelatedLabourID"), dataRecord, recordIndex, recordSetIndex, pageNumber);

            if (export.exportFieldMap.ContainsKey("keyRelatedLabourID")) record.keyRelatedLabourID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyRelatedLabourID"), dataRecord, recordIndex, recordSetIndex, pageNumber);

            //add to the exporting list
            recordList.Add(record);

            // Because these parameters are ref, the caller's last-key values are updated. This
            // callback never reads them, unlike the other callbacks in this class.
            lastKeyRecordID = record.keyProductID;
            lastKeyRecordID2 = record.keyRelatedProductID;

            // The same record object that was just added to recordList is also returned to the
            // caller.
            return record;
        }


        //
        // ITEM GROUPS

        public static ESDocumentItemGroup getItemGroups(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, AdaptorDataMapping groupProductsExport, string dataSourceSessionID)
        {
            // Unlike the other exports, this document starts with an empty record array and null
            // configs. A failure path therefore carries an empty array instead of relying on the
            // constructor's default.
            ESDocumentItemGroup returnDocument = new ESDocumentItemGroup(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Item Groups", 5, ""), new ESDRecordItemGroup[0], null);

            //common outputs
            List<ESDRecordItemGroup> exportRecordList = new List<ESDRecordItemGroup>();
            // Filled with "dataFields" only after both requests succeed.
            Dictionary<string, string> returnConfigs = new Dictionary<string, string>();

            // Maps an upper-cased item group ID to the product IDs linked to it. It is filled by
            // the first request and read when the group records are finalised.
            Dictionary<string, List<string>> itemGroupProductList = new Dictionary<string, List<string>>();

            //flow control
            bool lastPageOfResults = false;
            // Cleared only when the group-products request fails. That stops the item group
            // request from running at all.
            bool readyToExport = true;

            // This parameter object is shared with the group-products request. It is replaced
            // before the group request so that request starts from an empty object.
            JObject requestParams = new JObject();
            // Unlike the other exports here, this also requires the data source type to be JSON
            // web service; any other type takes the configuration-error branch.
            if (dataExport != null && dataExport.adaptorDataSource.dataSourceTypeID == AdaptorDataSource.DATA_SOURCE_TYPE_WEB_SERVICE_JSON
                && dataExport.builtDataQuery.Length > 0)
            {
                // Covers both requests and the product merge. An exception in either request
                // becomes a processing error.
                try
                {
                    //read item group product list if required
                    if (groupProductsExport.adaptorDataSource != null && groupProductsExport.adaptorDataSource.dataSourceTypeID == AdaptorDataSource.DATA_SOURCE_TYPE_WEB_SERVICE_JSON
                        && groupProductsExport.exportFieldMap.ContainsKey("keyItemGroupID") && groupProductsExport.exportFieldMap.ContainsKey("keyProductID"))
                    {
                        // Loading group products is optional. It runs only when that mapping has a
                        // JSON web service source and maps both keyItemGroupID and keyProductID;
                        // otherwise groups are exported without product lists.
                        ESDocument productResult = requestRecordData<List<string>>(addItemGroupProductRecordToDictionary, itemGroupProductList, null,
                            adaptor, groupProductsExport, "Item Groups", requestParams, dataSourceSessionID);
                        // A failed product load stops the whole export: the error is passed up and
                        // no group records are requested.
                        if (productResult.resultStatus != WebResultConstants.RESULT_SUCCESS)
                        {
                            returnDocument.resultStatus = productResult.resultStatus;
                            returnDocument.message = productResult.message;

                            readyToExport = false;
                        }

                    }

                    // True when the product load succeeded or was skipped.
                    if (readyToExport == true)
                    {

                        //load item groups
                        requestParams = new JObject();

                        //LOOP PAGES OF RESULTS
                        ESDocument requestResult = requestRecordData<ESDRecordItemGroup>(addItemGroupRecordToList, exportRecordList, null,
                            adaptor, dataExport, "Item Groups", requestParams, dataSourceSessionID);

                        // Product lists are attached only after the group request succeeds,
                        // because the loop needs every group record already collected.
                        if (requestResult.resultStatus == WebResultConstants.RESULT_SUCCESS)
                        {

                            //add product lists that match this item group
                            foreach (ESDRecordItemGroup recordON in exportRecordList)
                            {
                                // Groups with no linked products keep keyProductIDs unset, since
                                // TryGetValue fails for them.
                                List<string> productList = null;
                                // keyItemGroupID is never blank here, because
                                // addItemGroupRecordToList only adds records with a non-blank ID.
                                // Upper-casing it matches the dictionary keys, so "g1" and "G1"
                                // share one list.
                                if (itemGroupProductList.TryGetValue(recordON.keyItemGroupID.ToUpper(), out productList))
                                {
                                    // ToArray gives each record its own array, so repeated group
                                    // records do not share one array instance.
                                    recordON.keyProductIDs = productList.ToArray();
                                }
                            }

                            // Column names come from the group mapping only, not from the
                            // group-products mapping.
                            returnConfigs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
                            // Set only after the product lists have been merged, so records are
                            // published only once both steps are complete.
                            lastPageOfResults = true;
                        }
                        else
                        {
                            // A failure in the group request is passed up, and the product
                            // dictionary gathered earlier is dropped.
                            returnDocument.resultStatus = requestResult.resultStatus;
                            returnDocument.message = requestResult.message;
                        }
                    }


                }
                catch (Exception ex)
                {
                    // Catches failures from either request, reporting them under the item groups
                    // label with the exception text.
                    returnDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Item Groups", 4, ex.Message);
                    // Marks this as a data source processing failure rather than a configuration
                    // problem.
                    returnDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }
            }
            else
            {
                // Reached when the mapping is null, is not a JSON web service source, or has an
                // empty query.
                returnDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Item Groups", 6, "");
                returnDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            //prepare exports to complete processed status, and remove data files if required
            if (lastPageOfResults == true)
            {
                // Both mappings are passed, product mapping first, because both were used to build
                // the result.
                removeDataExportsResponseDataDirectoryIncompleteFiles(lastPageOfResults, new List<AdaptorDataMapping>() { groupProductsExport, dataExport });

                // The group records returned here already have their product arrays attached by
                // the merge loop above.
                returnDocument.dataRecords = exportRecordList.ToArray();
                returnDocument.configs = returnConfigs;
                returnDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
                // Final success message for the item groups export.
                returnDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Item Groups", 1, "");
            }

            // On every failure path the document still holds the empty record array set at
            // construction.
            return returnDocument;

        }

        /// <summary>
        /// Record callback for the group-products pass. It adds each non-blank group/product pair
        /// to the list for its upper-cased group ID. A pair identical to the one just before it is
        /// skipped; for example, rows (G1,P1),(G1,P1),(G1,P2) give G1 → [P1,P2].
        /// </summary>
        public static List<string> addItemGroupProductRecordToDictionary(AdaptorDataMapping dataExport, JToken dataRecord, int recordNumber, 
            int recordSetIndex, int recordIndex, int pageNumber, ref string lastKeyRecordID, ref string lastKeyRecordID2, ref string lastKeyRecordID3,
            Dictionary<string, List<string>> recordDictionary, HashSet<string> uniqueKeyRecordIDList, JObject requestParams)
        {
            //get record values
            string keyItemGroupID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(dataExport.getDataMappingSourceField("keyItemGroupID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            // Both keys are read without checking exportFieldMap; the caller guarantees both are
            // mapped before starting this request.
            string keyProductID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(dataExport.getDataMappingSourceField("keyProductID"), dataRecord, recordIndex, recordSetIndex, pageNumber);

            //set return record as current list, or null
            List<string> currentList = null;

            // Only consecutive duplicates are caught. Rows (G1,P1),(G2,P3),(G1,P1) store P1 twice
            // under G1. The comparison uses the original case, while storage uses upper case.
            if (!String.IsNullOrWhiteSpace(keyItemGroupID) && !String.IsNullOrWhiteSpace(keyProductID) && (lastKeyRecordID != keyItemGroupID || lastKeyRecordID2 != keyProductID))
            {
                // An existing list is appended in place, so the dictionary sees the new product
                // without being reassigned.
                if (recordDictionary.TryGetValue(keyItemGroupID.ToUpper(), out currentList))
                {
                    currentList.Add(keyProductID);
                }
                else
                {
                    // The first pair for a group creates its list. currentList stays null on this
                    // path, so the return value is null.
                    recordDictionary.Add(keyItemGroupID.ToUpper(), new List<string>() { keyProductID });
                }
            }

            // Updated even for skipped or blank rows, so the duplicate check always compares
            // against the row just seen.
            lastKeyRecordID = keyItemGroupID;
            // Tracks the product key alongside the group key, so the pair is compared as a whole.
            lastKeyRecordID2 = keyProductID;

            // Returns the list that was appended to, or null when a new list was created or the
            // row was skipped.
            return currentList;

        }

        /// <summary>
        /// Record callback for item groups. It keeps a record only when its ID is non-blank and
        /// differs from the previous row's ID. For IDs A, A, B, A it adds A, B, A, so three
        /// records.
        /// </summary>
        public static ESDRecordItemGroup addItemGroupRecordToList(AdaptorDataMapping export, JToken dataRecord, int recordNumber, int recordSetIndex, int recordIndex, int pageNumber, 
            ref string lastKeyRecordID, ref string lastKeyRecordID2, ref string lastKeyRecordID3,
            List<ESDRecordItemGroup> recordList, HashSet<string> uniqueKeyRecordIDList, JObject requestParams)
        {
            // The ID is read first and unconditionally, since the skip decision depends on it.
            ESDRecordItemGroup record = new ESDRecordItemGroup();
            // keyItemGroupID is read without checking exportFieldMap, unlike the optional fields
            // below.
            record.keyItemGroupID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyItemGroupID"), dataRecord, recordIndex, recordSetIndex, pageNumber);


            //add to the exporting list
            if (!String.IsNullOrWhiteSpace(record.keyItemGroupID) && lastKeyRecordID != record.keyItemGroupID)
            {
                // Optional fields are read only for records that will be kept, and only when
                // mapped.
                if (export.exportFieldMap.ContainsKey("groupCode")) record.groupCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("groupCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                if (export.exportFieldMap.ContainsKey("groupDescription")) record.groupDescription = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("groupDescription"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                if (export.exportFieldMap.ContainsKey("groupLabel")) record.groupLabel = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("groupLabel"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                if (export.exportFieldMap.ContainsKey("keyDefaultDownloadID")) record.keyDefaultDownloadID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyDefaultDownloadID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                if (export.exportFieldMap.ContainsKey("keyDefaultLabourID")) record.keyDefaultLabourID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyDefaultLabourID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                if (export.exportFieldMap.ContainsKey("keyDefaultProductID")) record.keyDefaultProductID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyDefaultProductID"), dataRecord, recordIndex, recordSetIndex, pageNumber);

                // Only kept records enter the list, and that list is what the product merge in
                // getItemGroups iterates.
                recordList.Add(record);
            }

            // Updated even for skipped records, so a blank ID resets the comparison; for example,
            // A, blank, A adds A twice.
            lastKeyRecordID = record.keyItemGroupID;

            // The record is returned whether or not it was added to the list.
            return record;
        }

        //
        // SURCHARGE TYPES

        public static ESDocumentSurcharge getSurcharges(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, string dataSourceSessionID)
        {
            // Placeholder unknown-error document, replaced on every path that reaches the return.
            ESDocumentSurcharge returnDocument = new ESDocumentSurcharge(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Surcharges", 5, "", AdaptorDataSourceTypeWSJSONDataImporter.DATA_SOURCE_INTERNAL_NAME));

            //speed up data access, all data exports used by this loop
            AdaptorDataMapping export = dataExport;

            //common outputs
            List<ESDRecordSurcharge> exportRecordList = new List<ESDRecordSurcharge>();
            // Holds the "dataFields" entry, attached only on success.
            Dictionary<string, string> returnConfigs = new Dictionary<string, string>();

            //flow control
            bool lastPageOfResults = false;


            // Passed empty into the request.
            JObject requestParams = new JObject();
            // A null mapping or an empty query gives a configuration error without calling the
            // service.
            if (export != null && export.builtDataQuery.Length > 0)
            {
                // Turns exceptions from the request or from the column list into a processing
                // error.
                try
                {
                    //LOOP PAGES OF RESULTS

                    ESDocument requestResult = requestRecordData<ESDRecordSurcharge>(addSurchargeRecordToList, exportRecordList, null,
                        adaptor, dataExport, "Surcharges", requestParams, dataSourceSessionID);

                    // Only a successful request lets the collected surcharge records be published.
                    if (requestResult.resultStatus == WebResultConstants.RESULT_SUCCESS)
                    {
                        // Column names come from the configured export fields.
                        returnConfigs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
                        // Set last, so an exception from generateColumnList leaves it false.
                        lastPageOfResults = true;
                    }
                    else
                    {
                        // The request's status and message are passed through, and partial records
                        // are dropped.
                        returnDocument.resultStatus = requestResult.resultStatus;
                        returnDocument.message = requestResult.message;
                    }


                }
                catch (Exception ex)
                {
                    // Carries the exception message under the surcharges label.
                    returnDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Surcharges", 4, ex.Message);
                    // Marks this as a processing failure.
                    returnDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }
            }
            else
            {
                // Reached for a null mapping or an empty built query.
                returnDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Surcharges", 6, "");
                // Uses the configuration error status, as the other exports do.
                returnDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            //prepare exports to complete processed status, and remove data files if required
            if (lastPageOfResults == true)
            {
                // Runs only after success, and outside the try.
                removeDataExportsResponseDataDirectoryIncompleteFiles(lastPageOfResults, new List<AdaptorDataMapping>() { export });

                // Publishes the deduplicated surcharge records.
                returnDocument.dataRecords = exportRecordList.ToArray();
                returnDocument.configs = returnConfigs;
                returnDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
                // Replaces the placeholder message with the success message.
                returnDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Surcharges", 1, "");
            }

            // A failure returns the document with no records assigned.
            return returnDocument;
        }

        /// <summary>
        /// Record callback for surcharges. It keeps a record with a non-blank keySurchargeID that
        /// differs from the previous row's, filling only mapped fields.
        /// </summary>
        public static ESDRecordSurcharge addSurchargeRecordToList(AdaptorDataMapping export, JToken dataRecord, int recordNumber, int recordSetIndex, int recordIndex, int pageNumber, 
            ref string lastKeyRecordID, ref string lastKeyRecordID2, ref string lastKeyRecordID3,
            List<ESDRecordSurcharge> recordList, HashSet<string> uniqueKeyRecordIDList, JObject requestParams)
        {
            // New record per row; unmapped fields stay at their defaults.
            ESDRecordSurcharge record = new ESDRecordSurcharge();
            // The key is read unconditionally to decide whether the row is kept.
            record.keySurchargeID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keySurchargeID"), dataRecord, recordIndex, recordSetIndex, pageNumber);


            //add to the exporting list
            if (!String.IsNullOrWhiteSpace(record.keySurchargeID) && lastKeyRecordID != record.keySurchargeID)
            {
                // Optional text fields are copied as strings, unchanged.
                if (export.exportFieldMap.ContainsKey("surchargeCode")) record.surchargeCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("surchargeCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                if (export.exportFieldMap.ContainsKey("surchargeLabel")) record.surchargeLabel = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("surchargeLabel"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                if (export.exportFieldMap.ContainsKey("description")) record.description = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("description"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                if (export.exportFieldMap.ContainsKey("surchargeType")) record.surchargeType = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("surchargeType"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                if (export.exportFieldMap.ContainsKey("keyTaxcodeID")) record.keyTaxcodeID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyTaxcodeID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                // When mapped, alwaysShowInOrders is normalised to exactly "Y" or "N"; when not
                // mapped it stays unset.
                if (export.exportFieldMap.ContainsKey("alwaysShowInOrders"))
                {
                    // Read as a string so it can be compared with "Y" below.
                    string exportValue = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("alwaysShowInOrders"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                    // Defaults to "N", so null, "y", "Yes" or any other value all become "N".
                    record.alwaysShowInOrders = "N";
                    // Only the exact, case-sensitive "Y" keeps the flag on.
                    if (exportValue == "Y")
                    {
                        record.alwaysShowInOrders = "Y";
                    }
                }

                // Only rows that pass the key check are added.
                recordList.Add(record);
            }

            // Updated for every row, so only back-to-back repeats of a key are skipped.
            lastKeyRecordID = record.keySurchargeID;

            // Returned whether or not the record was added to the list.
            return record;
        }


        //
        // PAYMENT TYPES

        public static ESDocumentPaymentType getPaymentTypes(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, string dataSourceSessionID)
        {
            // Placeholder unknown-error document; each path that reaches the return replaces it.
            ESDocumentPaymentType returnDocument = new ESDocumentPaymentType(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Payment Types", 5, "", AdaptorDataSourceTypeWSJSONDataImporter.DATA_SOURCE_INTERNAL_NAME));

            //speed up data access, all data exports used by this loop
            AdaptorDataMapping export = dataExport;

            //common outputs
            List<ESDRecordPaymentType> exportRecordList = new List<ESDRecordPaymentType>();
            // Filled with "dataFields" only on success.
            Dictionary<string, string> returnConfigs = new Dictionary<string, string>();

            //flow control
            bool lastPageOfResults = false;


            // Passed empty into the request.
            JObject requestParams = new JObject();
            // Configuration guard: a null mapping or an empty query skips the request.
            if (export != null && export.builtDataQuery.Length > 0)
            {
                // Exceptions here become a processing error that carries their message.
                try
                {
                    //LOOP PAGES OF RESULTS

                    ESDocument requestResult = requestRecordData<ESDRecordPaymentType>(addPaymentTypeRecordToList, exportRecordList, null,
                        adaptor, dataExport, "Payment Types", requestParams, dataSourceSessionID);

                    // Success is the only case that allows the collected records to be published.
                    if (requestResult.resultStatus == WebResultConstants.RESULT_SUCCESS)
                    {
                        // Column names are taken from the mapping's export fields.
                        returnConfigs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
                        // Set after the column list, so a failure in building it keeps records
                        // unpublished.
                        lastPageOfResults = true;
                    }
                    else
                    {
                        // Passes the request's failure status and message upward.
                        returnDocument.resultStatus = requestResult.resultStatus;
                        returnDocument.message = requestResult.message;
                    }


                }
                catch (Exception ex)
                {
                    // Processing error with the exception text under the payment types label.
                    returnDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Payment Types", 4, ex.Message);
                    // Marks this as a processing failure.
                    returnDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }
            }
            else
            {
                // Reached for a null mapping or an empty built query.
                returnDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Payment Types", 6, "");
                // Configuration error status for a missing or empty mapping.
                returnDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            //prepare exports to complete processed status, and remove data files if required
            if (lastPageOfResults == true)
            {
                // Runs only after success, and outside the try block.
                removeDataExportsResponseDataDirectoryIncompleteFiles(lastPageOfResults, new List<AdaptorDataMapping>() { export });

                // Publishes the deduplicated payment type records.
                returnDocument.dataRecords = exportRecordList.ToArray();
                returnDocument.configs = returnConfigs;
                returnDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
                // Replaces the placeholder message with the success message.
                returnDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Payment Types", 1, "");
            }

            // A failure returns the document with no records assigned.
            return returnDocument;
        }

        /// <summary>
        /// Record callback for payment types. It keeps a record with a non-blank keyPaymentTypeID
        /// that differs from the previous row's, copying only the mapped fields.
        /// </summary>
        public static ESDRecordPaymentType addPaymentTypeRecordToList(AdaptorDataMapping export, JToken dataRecord, int recordNumber, int recordSetIndex, int recordIndex, int pageNumber, 
            ref string lastKeyRecordID, ref string lastKeyRecordID2, ref string lastKeyRecordID3,
            List<ESDRecordPaymentType> recordList, HashSet<string> uniqueKeyRecordIDList, JObject requestParams)
        {
            // A fresh record per row, so unmapped fields keep their default values.
            ESDRecordPaymentType record = new ESDRecordPaymentType();
            // The key is read unconditionally, since the keep-or-skip decision depends on it.
            record.keyPaymentTypeID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyPaymentTypeID"), dataRecord, recordIndex, recordSetIndex, pageNumber);


            //add to the exporting list
            if (!String.IsNullOrWhiteSpace(record.keyPaymentTypeID) && lastKeyRecordID != record.keyPaymentTypeID)
            {
                // Each optional field is copied only when it appears in exportFieldMap.
                if (export.exportFieldMap.ContainsKey("paymentTypeCode")) record.paymentTypeCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("paymentTypeCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                if (export.exportFieldMap.ContainsKey("paymentTypeLabel")) record.paymentTypeLabel = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("paymentTypeLabel"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                if (export.exportFieldMap.ContainsKey("description")) record.description = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("description"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                if (export.exportFieldMap.ContainsKey("paymentMethod")) record.paymentMethod = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("paymentMethod"), dataRecord, recordIndex, recordSetIndex, pageNumber);

                // Only kept rows reach the export list.
                recordList.Add(record);
            }

            // Updated even for skipped rows, so only consecutive repeats are removed; for example,
            // X, X, Y, X adds X, Y, X.
            lastKeyRecordID = record.keyPaymentTypeID;

            // Returned regardless of whether it was added to the list.
            return record;
        }



    }
}
