/*
 * Builds three kinds of price documents from JSON web service data: product prices per price
 * level, product prices per price level and quantity break, and product prices per customer
 * account or price group. Each public get method checks that the export mapping has a built query.
 * It then hands a per-row callback and a result collection to requestRecordData, and turns the
 * returned status into success or error fields on an ESDocumentPrice. The callbacks read mapped
 * fields from each JSON row, keep only rows whose key fields pass their checks, and track the
 * previous row's keys through ref strings. Customer account pricing makes two requests in order:
 * it first collects price group to account memberships, then prices, so that group IDs on price
 * rows can be checked against the groups found.
 */
using EcommerceStandardsDocuments;
using ConnectorLibrary;
using Newtonsoft.Json.Linq;
using System;
using System.Runtime.CompilerServices;
using System.Collections.Generic;

namespace AdaptorGeneric1 {

    public partial class AdaptorDataSourceTypeWSJSONDataExporter {

        #region Pricing

        #region ESD4 Level Pricing

        /// <summary>
        /// Returns a price level document for the given export. An export that is null or has an
        /// empty built query yields an incorrect-configuration result without any request. Records
        /// and the dataFields config are attached only when the request reports status 1.
        /// </summary>
        public static ESDocumentPrice getProductPriceLevelPricing(
            AdaptorGeneric1 adaptor,
            AdaptorDataMapping dataExport,
            string dataSourceSessionID
        ) {
            // Default document with an unknown-error status, an empty record array and no configs;
            // every branch below overwrites the status and message before it is returned.
            ESDocumentPrice eSDocument = new ESDocumentPrice(
                WebResultConstants.RESULT_ERROR_UNKNOWN,
                Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Price Level Pricing", 5, ""),
                new ESDRecordPrice[0],
                null
            );
            AdaptorDataMapping export = dataExport;
            List<ESDRecordPrice> recordList = new List<ESDRecordPrice>();
            Dictionary<string, string> configs = new Dictionary<string, string>();
            bool returnRecords = false;
            JObject requestParams = new JObject();

            // A null export short-circuits here, so builtDataQuery is never read on null; an empty
            // query counts as misconfiguration too.
            if (export != null && export.builtDataQuery.Length > 0) {

                try {
                    // No key set is passed (null) for this export; each parsed row goes through
                    // addPriceLevelUnitPriceRecordToList, which appends valid records to
                    // recordList.
                    ESDocument resultStatus = requestRecordData<ESDRecordPrice>(
                        addPriceLevelUnitPriceRecordToList, recordList, null, adaptor, dataExport, "Product Price Level Pricing",
                        requestParams, dataSourceSessionID
                    );

                    // Any status other than 1 is copied through unchanged with its message, and
                    // records gathered so far are discarded because returnRecords stays false.
                    if (resultStatus.resultStatus == 1) {
                        configs.Add("dataFields", generateColumnList(export.exportFieldMap));
                        returnRecords = true;
                    }
                    else {
                        eSDocument.resultStatus = resultStatus.resultStatus;
                        eSDocument.message = resultStatus.message;
                    }
                }
                catch (Exception e) {
                    // Any exception from the request or from column list generation becomes a data
                    // source processing error carrying the exception text.
                    eSDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Price Level Pricing", 4, e.Message);
                    eSDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }

            } else {
                eSDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Price Level Pricing", 6, "");
                eSDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Only a successful request reaches this block. It replaces the default empty array
            // with the collected records and sets the success status and message.
            if (returnRecords) {
                removeDataExportsResponseDataDirectoryIncompleteFiles(returnRecords, new List<AdaptorDataMapping> { export });
                eSDocument.dataRecords = recordList.ToArray();
                eSDocument.configs = configs;
                eSDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
                eSDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Price Level Pricing", 1, "");
            }

            return eSDocument;
        }

        /// <summary>
        /// Row callback for level pricing. It builds a record from one JSON row and appends it only
        /// when both keyProductID and keyPriceLevelID are non-blank. The record is returned whether
        /// or not it was appended.
        /// </summary>
        public static ESDRecordPrice addPriceLevelUnitPriceRecordToList(AdaptorDataMapping export, JToken dataRecord, int recordNumber, int recordSetIndex, int recordIndex, int pageNumber, ref string lastKeyRecordID, ref string lastKeyRecordID2, ref string lastKeyRecordID3, List<ESDRecordPrice> recordList, HashSet<string> uniqueKeyRecordIDList, JObject requestParams) {

            ESDRecordPrice esdRecord = new ESDRecordPrice();

            // The two key fields are read even when unmapped in exportFieldMap, since they decide
            // whether the row is kept.
            esdRecord.keyProductID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyProductID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            esdRecord.keyPriceLevelID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyPriceLevelID"), dataRecord, recordIndex, recordSetIndex, pageNumber);

            if (!string.IsNullOrWhiteSpace(esdRecord.keyProductID) && !string.IsNullOrWhiteSpace(esdRecord.keyPriceLevelID)) {

                // Optional fields are read only when mapped; missing or unparsable decimals fall
                // back to 0M through the default passed to the parser.
                if (export.exportFieldMap.ContainsKey("price")) {
                    esdRecord.price = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("price"), dataRecord, recordIndex, 0M, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("keySellUnitID")) {
                    esdRecord.keySellUnitID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keySellUnitID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("taxRate")) {
                    esdRecord.taxRate = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("taxRate"), dataRecord, recordIndex, 0M, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("referenceID")) {
                    esdRecord.referenceID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("referenceID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("referenceType")) {
                    esdRecord.referenceType = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("referenceType"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                recordList.Add(esdRecord);
                // The upper-cased level ID is stored, so "Gold" and "GOLD" count as one entry in
                // the key set.
                uniqueKeyRecordIDList.Add(esdRecord.keyPriceLevelID.ToUpper());

            }

            // Set even for rejected rows, so the next row always sees the key of the row just
            // before it, including a blank one.
            lastKeyRecordID = esdRecord.keyPriceLevelID;

            return esdRecord;
        }

        #endregion

        #region ESD5 Level X Quantity Pricing

        /// <summary>
        /// Same flow as getProductPriceLevelPricing, but rows go through
        /// addPriceLevelQuantityPriceRecordToList, so each kept record also carries a positive
        /// quantity break.
        /// </summary>
        public static ESDocumentPrice getProductPriceLevelQuantityPricing(
            AdaptorGeneric1 adaptor,
            AdaptorDataMapping dataExport,
            string dataSourceSessionID
        ) {
            ESDocumentPrice eSDocument = new ESDocumentPrice(
                WebResultConstants.RESULT_ERROR_UNKNOWN,
                Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Price Level Quantity Pricing", 5, ""),
                new ESDRecordPrice[0],
                null
            );
            AdaptorDataMapping export = dataExport;
            List<ESDRecordPrice> recordList = new List<ESDRecordPrice>();
            Dictionary<string, string> configs = new Dictionary<string, string>();
            bool returnRecords = false;
            JObject requestParams = new JObject();

            // A null export or an empty built query skips the request and returns the
            // incorrect-configuration result set below.
            if (export != null && export.builtDataQuery.Length > 0) {

                try {
                    // As with level pricing, no key set is passed and recordList is filled by the
                    // row callback.
                    ESDocument resultStatus = requestRecordData<ESDRecordPrice>(
                        addPriceLevelQuantityPriceRecordToList, recordList, null, adaptor, dataExport, "Product Price Level Quantity Pricing",
                        requestParams, dataSourceSessionID
                    );

                    // Only status 1 leads to records being returned; other statuses and messages
                    // are passed straight to the caller.
                    if (resultStatus.resultStatus == 1) {
                        configs.Add("dataFields", generateColumnList(export.exportFieldMap));
                        returnRecords = true;
                    }
                    else {
                        eSDocument.resultStatus = resultStatus.resultStatus;
                        eSDocument.message = resultStatus.message;
                    }
                }
                catch (Exception e) {
                    // Exceptions are reported with the exception message rather than rethrown.
                    eSDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Price Level Quantity Pricing", 4, e.Message);
                    eSDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }

            } else {
                eSDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Price Level Quantity Pricing", 6, "");
                eSDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Success path: attaches records, the dataFields config built from the mapped columns,
            // and the success message.
            if (returnRecords) {
                removeDataExportsResponseDataDirectoryIncompleteFiles(returnRecords, new List<AdaptorDataMapping> { export });
                eSDocument.dataRecords = recordList.ToArray();
                eSDocument.configs = configs;
                eSDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
                eSDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Price Level Quantity Pricing", 1, "");
            }

            return eSDocument;
        }

        /// <summary>
        /// Row callback for quantity-break pricing. It differs from the level pricing callback only
        /// in also requiring quantity above zero. For example, a row with product "P1", level "L2"
        /// and quantity 0 is returned but not appended.
        /// </summary>
        public static ESDRecordPrice addPriceLevelQuantityPriceRecordToList(AdaptorDataMapping export, JToken dataRecord, int recordNumber, int recordSetIndex, int recordIndex, int pageNumber, ref string lastKeyRecordID, ref string lastKeyRecordID2, ref string lastKeyRecordID3, List<ESDRecordPrice> recordList, HashSet<string> uniqueKeyRecordIDList, JObject requestParams) {

            ESDRecordPrice esdRecord = new ESDRecordPrice();

            esdRecord.keyProductID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyProductID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            esdRecord.keyPriceLevelID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyPriceLevelID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            // Quantity is read unconditionally and defaults to 0M, which then fails the positive
            // check, so rows without a usable quantity are dropped.
            esdRecord.quantity = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("quantity"), dataRecord, recordIndex, 0M, recordSetIndex, pageNumber);

            // All three conditions must hold. A blank key or a quantity of zero or less rejects
            // the row before any optional field is read.
            if (!string.IsNullOrWhiteSpace(esdRecord.keyProductID) && !string.IsNullOrWhiteSpace(esdRecord.keyPriceLevelID) && esdRecord.quantity > 0M) {

                if (export.exportFieldMap.ContainsKey("price")) {
                    esdRecord.price = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("price"), dataRecord, recordIndex, 0M, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("keySellUnitID")) {
                    esdRecord.keySellUnitID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keySellUnitID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("taxRate")) {
                    esdRecord.taxRate = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("taxRate"), dataRecord, recordIndex, 0M, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("referenceID")) {
                    esdRecord.referenceID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("referenceID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("referenceType")) {
                    esdRecord.referenceType = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("referenceType"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                recordList.Add(esdRecord);
                // As in the level pricing callback, the level ID is stored upper-cased in the key
                // set.
                uniqueKeyRecordIDList.Add(esdRecord.keyPriceLevelID.ToUpper());

            }

            // Updated on every row, kept or not.
            lastKeyRecordID = esdRecord.keyPriceLevelID;

            return esdRecord;
        }

        #endregion

        #region Product x Customer Account Pricing

        /// <summary>
        /// Returns customer-specific prices. When a suitable price group export is supplied, it
        /// first loads which accounts belong to which price groups, then loads price rows and keeps
        /// each row only if it names an account or a known price group. The group-to-accounts map
        /// is attached as priceGroups on success.
        /// </summary>
        public static ESDocumentPrice getProductCustomerAccountPricing(
            AdaptorGeneric1 adaptor,
            AdaptorDataMapping dataExport,
            AdaptorDataMapping pricingGroupsDataExport,
            string dataSourceSessionID
        ) {
            ESDocumentPrice eSDocument = new ESDocumentPrice(
                WebResultConstants.RESULT_ERROR_UNKNOWN,
                Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Customer Account Pricing", 5, ""),
                new ESDRecordPrice[0],
                null
            );
            AdaptorDataMapping export = dataExport;
            List<ESDRecordPrice> recordList = new List<ESDRecordPrice>();
            // Filled by addPriceGroupRecordToDictionary: price group key to the account keys read
            // for it, in row order.
            Dictionary<string, List<string>> priceGroupDictionary = new Dictionary<string, List<string>>();
            Dictionary<string, string[]> priceGroups = new Dictionary<string, string[]>();
            // Keys of the groups loaded above. It is passed with the pricing request so rows can
            // be checked against known groups, and stays empty when no group export runs.
            HashSet<string> priceGroupKeyIdList = new HashSet<string>();
            Dictionary<string, string> configs = new Dictionary<string, string>();
            bool returnRecords = false;
            // Cleared only when the price group request fails, which stops the pricing request
            // from running.
            bool proceed = true;
            JObject requestParams = new JObject();

            if (export != null && export.builtDataQuery.Length > 0) {

                try {

                    // The group request runs only for a non-null export whose data source is the
                    // JSON web service type and that maps both keyPriceGroupID and keyAccountID.
                    // Otherwise it is skipped silently and pricing still runs, with an empty group
                    // key set.
                    if (pricingGroupsDataExport != null &&pricingGroupsDataExport.adaptorDataSource != null && pricingGroupsDataExport.adaptorDataSource.dataSourceTypeID == AdaptorDataSource.DATA_SOURCE_TYPE_WEB_SERVICE_JSON &&
                        pricingGroupsDataExport.exportFieldMap.ContainsKey("keyPriceGroupID") && pricingGroupsDataExport.exportFieldMap.ContainsKey("keyAccountID")) {
                        ESDocument priceGroupResultStatus = requestRecordData<List<string>>(
                            addPriceGroupRecordToDictionary, priceGroupDictionary, null, adaptor, pricingGroupsDataExport, "Product Customer Account Pricing",
                            requestParams, dataSourceSessionID
                        );

                        if (priceGroupResultStatus.resultStatus == 1) {
                            // Each account list is copied to an array for the document, and its
                            // group key joins the set used to check price rows.
                            foreach (KeyValuePair<string, List<string>> priceGroup in priceGroupDictionary) {
                                priceGroups.Add(priceGroup.Key, priceGroup.Value.ToArray());
                                priceGroupKeyIdList.Add(priceGroup.Key);
                            }
                        }
                        else {
                            // A failed group request's status and message become the result, and
                            // no pricing request is made.
                            eSDocument.resultStatus = priceGroupResultStatus.resultStatus;
                            eSDocument.message = priceGroupResultStatus.message;
                            returnRecords = false;
                            proceed = false;
                        }
                    }

                    if (proceed) {
                        // A fresh parameter object, so the pricing request starts empty rather
                        // than reusing the one given to the price group request.
                        requestParams = new JObject();
                        ESDocument pricingResultStatus = requestRecordData<ESDRecordPrice>(
                            addProductCustomerAccountPriceRecordToList, recordList, priceGroupKeyIdList, adaptor, dataExport, "Product Customer Account Pricing",
                            requestParams, dataSourceSessionID
                        );

                        // Same handling as the other exports: status 1 enables records, any other
                        // status is reported as-is.
                        if (pricingResultStatus.resultStatus == 1) {
                            configs.Add("dataFields", generateColumnList(export.exportFieldMap));
                            returnRecords = true;
                        }
                        else {
                            eSDocument.resultStatus = pricingResultStatus.resultStatus;
                            eSDocument.message = pricingResultStatus.message;
                        }
                    }
                }
                catch (Exception e) {
                    eSDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Customer Account Pricing", 4, e.Message);
                    eSDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }

            } else {
                eSDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Customer Account Pricing", 6, "");
                eSDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            if (returnRecords) {
                // Both mappings used by this export are passed, the group mapping first.
                removeDataExportsResponseDataDirectoryIncompleteFiles(returnRecords, new List<AdaptorDataMapping> { pricingGroupsDataExport, export });
                eSDocument.dataRecords = recordList.ToArray();
                eSDocument.configs = configs;
                eSDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
                eSDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Customer Account Pricing", 1, "");
                // Attached only on success, so a failed request never returns partial group data.
                eSDocument.priceGroups = priceGroups;
            }

            return eSDocument;
        }

        /// <summary>
        /// Row callback for the price group export. It adds the row's account key under its price
        /// group key. It returns the existing account list it appended to, or null when the group
        /// was new or the row was skipped.
        /// </summary>
        public static List<string> addPriceGroupRecordToDictionary(AdaptorDataMapping dataExport, JToken dataRecord, int recordNumber, int recordSetIndex, int recordIndex, int pageNumber, ref string lastKeyRecordID, ref string lastKeyRecordID2, ref string lastKeyRecordID3, Dictionary<string, List<string>> recordDictionary, HashSet<string> uniqueKeyRecordIDList, JObject requestParams) {

            string priceGroupKeyID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(dataExport.getDataMappingSourceField("keyPriceGroupID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            string accountKeyID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(dataExport.getDataMappingSourceField("keyAccountID"), dataRecord, recordIndex, recordSetIndex, pageNumber);

            List<string> accountKeyIDList = null;

            // Rows with a blank key are skipped, and so is a row whose group and account both
            // equal the previous row's. Only adjacent repeats are caught. For rows (G1,A1),
            // (G1,A1), (G1,A2), (G1,A1), G1 ends up with [A1, A2, A1].
            if (!string.IsNullOrWhiteSpace(priceGroupKeyID) && !string.IsNullOrWhiteSpace(accountKeyID) && (priceGroupKeyID != lastKeyRecordID || accountKeyID != lastKeyRecordID2)) {
                if (recordDictionary.TryGetValue(priceGroupKeyID, out accountKeyIDList)) {
                    accountKeyIDList.Add(accountKeyID);
                } else {
                    recordDictionary.Add(priceGroupKeyID, new List<string> { accountKeyID });
                }
            }
            // Both last keys are updated even for skipped rows, which is what limits the duplicate
            // check to the row immediately before.
            lastKeyRecordID = priceGroupKeyID;
            lastKeyRecordID2 = accountKeyID;

            return accountKeyIDList;
        }

        /// <summary>
        /// Row callback for customer pricing. A row needs a product key, a quantity above zero and
        /// a price above zero. It must also still have either an account key or a price group key
        /// found in uniqueKeyRecordIDList.
        /// </summary>
        public static ESDRecordPrice addProductCustomerAccountPriceRecordToList(AdaptorDataMapping export, JToken dataRecord, int recordNumber, int recordSetIndex, int recordIndex, int pageNumber, ref string lastKeyRecordID, ref string lastKeyRecordID2, ref string lastKeyRecordID3, List<ESDRecordPrice> recordList, HashSet<string> uniqueKeyRecordIDList, JObject requestParams) {

            ESDRecordPrice esdRecord = new ESDRecordPrice();

            esdRecord.keyProductID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyProductID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            // Quantity and price are read unconditionally with a 0M default, so a missing value
            // fails the positive checks below.
            esdRecord.quantity = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("quantity"), dataRecord, recordIndex, 0M, recordSetIndex, pageNumber);
            esdRecord.price = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("price"), dataRecord, recordIndex, 0M, recordSetIndex, pageNumber);

            if (!string.IsNullOrWhiteSpace(esdRecord.keyProductID) && esdRecord.quantity > 0M && esdRecord.price > 0M) {

                if (export.exportFieldMap.ContainsKey("keyAccountID")) {
                    esdRecord.keyAccountID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyAccountID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("keyPriceGroupID")) {
                    esdRecord.keyPriceGroupID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyPriceGroupID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                    // An unknown group is cleared rather than rejected outright. For example,
                    // product "P1", quantity 1, price 10, group "G9" not in the set and no account
                    // key: the group becomes null and the row is dropped. The same row with
                    // account "A5" is kept, with no group. The check is case-sensitive.
                    if (!uniqueKeyRecordIDList.Contains(esdRecord.keyPriceGroupID)) {
                        esdRecord.keyPriceGroupID = null;
                    }
                }

                // The remaining optional fields are read only once the row is known to target an
                // account or a group.
                if (!string.IsNullOrWhiteSpace(esdRecord.keyAccountID) || !string.IsNullOrWhiteSpace(esdRecord.keyPriceGroupID)) {

                    if (export.exportFieldMap.ContainsKey("keySellUnitID")) {
                        esdRecord.keySellUnitID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keySellUnitID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                    }
                    if (export.exportFieldMap.ContainsKey("taxRate")) {
                        esdRecord.taxRate = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("taxRate"), dataRecord, recordIndex, 0M, recordSetIndex, pageNumber);
                    }
                    if (export.exportFieldMap.ContainsKey("referenceID")) {
                        esdRecord.referenceID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("referenceID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                    }
                    if (export.exportFieldMap.ContainsKey("referenceType")) {
                        esdRecord.referenceType = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("referenceType"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                    }

                    recordList.Add(esdRecord);

                }

            }

            // Product and account keys of every row, kept or not, are passed back to the caller
            // through the ref arguments.
            lastKeyRecordID = esdRecord.keyProductID;
            lastKeyRecordID2 = esdRecord.keyAccountID;

            return esdRecord;
        }

        #endregion

        #endregion

    }

}
