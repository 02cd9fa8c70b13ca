/*
 * Builds a product document from web-service JSON data exports by handing each JSON record to a
 * callback that fills a shared collection. getProducts may first pull sell units through
 * requestRecordData with addProductSellUnitRecordToDictionary, which groups them by upper-cased
 * product ID. It then pulls products with addProductRecordToList into a list and attaches each
 * product's sell units by the same upper-cased key. Both callbacks skip rows with blank keys and
 * rows that repeat the previous keys, using ref strings that the caller threads between calls. The
 * result document starts as an unknown-error document and becomes a success, with records and a
 * dataFields config, only when the product request returns status 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EcommerceStandardsDocuments;
using ConnectorLibrary;
using Newtonsoft.Json.Linq;

namespace AdaptorGeneric1 {
    public partial class AdaptorDataSourceTypeWSJSONDataExporter {

        /// <summary>
        /// Public constant giving the name of the lock file tied to incomplete data files, so every
        /// user of the class refers to the same file name.
        /// </summary>
        public const String DATA_FILES_INCOMPLETE_FILE_NAME = "Data-Files-Incomplete.lock";
        /// <summary>
        /// Public constant holding a query-string fragment that starts with '?' and whose name ties
        /// it to ignoring the incomplete-data-files lock; it has only the parameter name and no
        /// value.
        /// </summary>
        public const String DATA_FILES_INCOMPLETE_FILE_PARAM_NAME_IGNORE = "?ignore-data-files-incomplete-lock";

        /// <summary>
        /// Returns a product document for the mapping dataExport, optionally enriched with sell
        /// units from sellUnitsDataExport. The same dataSourceSessionID and a single requestParams
        /// object are passed to both record requests. On every failure path the document keeps its
        /// empty record array and carries the failing status and message. Records are filled in
        /// only on success.
        /// </summary>
        public static ESDocumentProduct getProducts(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, AdaptorDataMapping sellUnitsDataExport, String dataSourceSessionID) {
            // Starts as an unknown-error result with an empty record array, no configs and the
            // message built with code 5. Any path that never reaches the success block therefore
            // still returns a complete document.
            ESDocumentProduct apiResult = new ESDocumentProduct(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME,
                                                                                                                                        "Product",
                                                                                                                                        5, ""), new ESDRecordProduct[0], null);

            // export is the same object as dataExport; the configuration check and the column list
            // use export, while the product record request uses dataExport.
            AdaptorDataMapping export = dataExport;
            // Filled by addProductRecordToList during the product request; copied into the result
            // only on success.
            List<ESDRecordProduct> recordList = new List<ESDRecordProduct>();
            // Receives the single dataFields entry on success and becomes the result's configs.
            Dictionary<String, String> configs = new Dictionary<string, string>();
            // Sell units grouped by product ID, upper-cased by
            // addProductSellUnitRecordToDictionary. It stays empty when no sell-unit mapping
            // qualifies, and products then get no sell units attached.
            Dictionary<String, List<ESDRecordSellUnit>> sellUnitsDictionary = new Dictionary<string, List<ESDRecordSellUnit>>();
            // Set only after a product request with status 1; gates the block that fills the
            // result and calls the cleanup.
            bool success = false;
            // Cleared only when the sell-unit request fails. That stops the product request, so a
            // product list without its sell units is never built.
            bool allowRecordRequests = true;
            // A single parameter object shared by the sell-unit request and the product request,
            // and passed on to every callback call of both.
            JObject requestParams = new JObject();

            // A null mapping or an empty built query skips all requests and reports an
            // incorrect-configuration error instead.
            if (export != null && export.builtDataQuery.Length > 0) {
                try {
                    // Sell units are fetched only when their mapping exists, its data source is
                    // the JSON web-service type and both key fields are mapped; otherwise products
                    // are exported without sell units and no error is raised. They are fetched
                    // before products so that the dictionary is complete when products are matched
                    // against it.
                    if ((sellUnitsDataExport != null) 
                        && ((sellUnitsDataExport.adaptorDataSource != null) && (sellUnitsDataExport.adaptorDataSource.dataSourceTypeID == AdaptorDataSource.DATA_SOURCE_TYPE_WEB_SERVICE_JSON))
                        && (sellUnitsDataExport.exportFieldMap.ContainsKey("keySellUnitID") && sellUnitsDataExport.exportFieldMap.ContainsKey("keyProductID"))) { //Get the product sell units.
                        // The callback adds each qualifying JSON record to sellUnitsDictionary;
                        // the returned document only carries a status and a message.
                        ESDocument sellUnitDataRequestResult = requestRecordData<List<ESDRecordSellUnit>>(addProductSellUnitRecordToDictionary, sellUnitsDictionary, null, adaptor,
                                                                                                            sellUnitsDataExport, "Product",
                                                                                                            requestParams, dataSourceSessionID);
                        // Any status other than 1 is copied into the product result, so the caller
                        // sees the sell-unit failure instead of the initial unknown error.
                        if (sellUnitDataRequestResult.resultStatus != 1) {
                            apiResult.resultStatus = sellUnitDataRequestResult.resultStatus;
                            apiResult.message = sellUnitDataRequestResult.message;

                            allowRecordRequests = false;
                        }
                    }
                    // Skipped after a failed sell-unit request, leaving that failure as the
                    // returned status.
                    if (allowRecordRequests) {
                        // The product callback fills recordList directly; dataRequestResult only
                        // reports the status and message of the whole request.
                        ESDocument dataRequestResult = requestRecordData<ESDRecordProduct>(addProductRecordToList, recordList, null, adaptor, dataExport,
                                                                                            "Product", requestParams, dataSourceSessionID);
                        // Only a status of 1 counts as success; on any other status, records
                        // already gathered in recordList are never returned.
                        if (dataRequestResult.resultStatus == 1) {
                            foreach (ESDRecordProduct record in recordList) {
                                List<ESDRecordSellUnit> recordSellUnits = null;
                                // The lookup upper-cases the product ID the same way the sell-unit
                                // callback did when storing it, so a product with ID 'abc-1'
                                // matches sell units stored under 'ABC-1'. Products with no entry
                                // keep their sellUnits unchanged.
                                if (sellUnitsDictionary.TryGetValue(record.keyProductID.ToUpper(), out recordSellUnits)) {
                                    // Copies the grouped list into an array, keeping the order in
                                    // which the sell-unit rows were read.
                                    record.sellUnits = recordSellUnits.ToArray();
                                }
                            }
                            // Records the mapped columns as the dataFields config; Dictionary.Add
                            // would throw on a repeated key, and it runs only once per call.
                            configs.Add("dataFields", generateColumnList(export.exportFieldMap));
                            success = true;
                        }
                        else {
                            // Copies the product request's failure into the result, replacing the
                            // initial unknown error.
                            apiResult.resultStatus = dataRequestResult.resultStatus;
                            apiResult.message = dataRequestResult.message;
                        }
                    }
                }
                catch (Exception apiException) {
                    // The exception text goes into the message built with code 4, replacing any
                    // earlier message.
                    apiResult.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME,
                                                                        "Product",
                                                                        4,
                                                                        apiException.Message);
                    // The processing-error status overrides whatever status an earlier failure had
                    // set.
                    apiResult.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }
            }
            else {
                // Reached when the product mapping is null or its built query is empty; the
                // message is built with code 6 and no request is made.
                apiResult.message = Adaptor.setDataExportMessage( adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME,
                                                                        "Product",
                                                                        6, "");
                apiResult.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // success is set only after a product request with status 1, so this block and its
            // cleanup run only when records are actually returned.
            if (success) {
                // Passes both mappings, sell units first; sellUnitsDataExport can be null here
                // when no sell-unit mapping was given.
                removeDataExportsResponseDataDirectoryIncompleteFiles(success, new List<AdaptorDataMapping>() { sellUnitsDataExport, dataExport });
                // ToArray copies the list, so the document does not change if recordList is
                // changed afterwards.
                apiResult.dataRecords = recordList.ToArray();
                apiResult.configs = configs;

                apiResult.resultStatus = WebResultConstants.RESULT_SUCCESS;
                // Replaces the initial message with the success message built with code 1.
                apiResult.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME,
                                                                    "Product",
                                                                    1, "");
            }

            return apiResult;
        }

        /// <summary>
        /// Per-record callback for requestRecordData. It turns one JSON record into a sell unit and
        /// appends it to recordDictionary under the upper-cased product ID. lastKeyRecordID and
        /// lastKeyRecordID2 hold the product and sell-unit IDs of the previous row and are
        /// overwritten on every call. It returns the product's existing list when the sell unit was
        /// appended to one, and null when a new list was created or the row was skipped.
        /// </summary>
        public static List<ESDRecordSellUnit> addProductSellUnitRecordToDictionary(AdaptorDataMapping dataExport, JToken dataRecord, int recordNumber,
                                                                                    int recordSetIndex, int recordIndex, int pageNumber,
                                                                                    ref string lastKeyRecordID, ref string lastKeyRecordID2, ref string lastKeyRecordID3,
                                                                                    Dictionary<String, List<ESDRecordSellUnit>> recordDictionary, HashSet<String> uniqueKeyRecordIDList,
                                                                                    JObject requestParams) {

            // Both keys come from the mapped source fields of this record; either may be null or
            // blank when the source has no value there.
            String sellUnitID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(dataExport.getDataMappingSourceField("keySellUnitID"),
                                                                                        dataRecord, recordIndex, recordSetIndex, pageNumber);
            String keyProductID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(dataExport.getDataMappingSourceField("keyProductID"),
                                                                                        dataRecord, recordIndex, recordSetIndex, pageNumber);

            List<ESDRecordSellUnit> recordProductUnits = null;
            // Skips rows with a blank key and rows whose product and sell-unit IDs both equal the
            // previous row's. Only adjacent repeats are caught: rows (P1,EA), (P1,EA), (P1,BOX),
            // (P1,EA) add EA, BOX and EA again, because the last EA follows BOX. The comparison is
            // case-sensitive, unlike the upper-cased dictionary key.
            if(!String.IsNullOrWhiteSpace(sellUnitID) && !String.IsNullOrWhiteSpace(keyProductID) && (keyProductID != lastKeyRecordID || sellUnitID != lastKeyRecordID2)) {
                ESDRecordSellUnit sellUnit = new ESDRecordSellUnit();
                sellUnit.keySellUnitID = sellUnitID;

                // Each optional field is read only when the mapping includes it; unmapped fields
                // keep the ESDRecordSellUnit defaults. Quantities and dimensions use
                // getRecordFieldValueDecimal and the text fields use getRecordFieldValueString.
                // None of these reads has a try/catch, so an exception from one leaves this method
                // before anything is stored.
                if (dataExport.exportFieldMap.ContainsKey("baseQuantity")) {
                    sellUnit.baseQuantity = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal( dataExport.getDataMappingSourceField("baseQuantity"),
                                                                                                        dataRecord, recordIndex, 0, recordSetIndex, pageNumber);
                }
                if (dataExport.exportFieldMap.ContainsKey("parentQuantity")) {
                    sellUnit.parentQuantity = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal( dataExport.getDataMappingSourceField("parentQuantity"),
                                                                                                        dataRecord, recordIndex, 0, recordSetIndex, pageNumber);
                }
                if (dataExport.exportFieldMap.ContainsKey("minOrderQuantity")) {
                    sellUnit.minOrderQuantity = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(dataExport.getDataMappingSourceField("minOrderQuantity"),
                                                                                                        dataRecord, recordIndex, 0, recordSetIndex, pageNumber);
                }
                if (dataExport.exportFieldMap.ContainsKey("incrementOrderQuantity")) {
                    sellUnit.incrementOrderQuantity = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(dataExport.getDataMappingSourceField("incrementOrderQuantity"),
                                                                                                        dataRecord, recordIndex, 0, recordSetIndex, pageNumber);
                }
                if (dataExport.exportFieldMap.ContainsKey("width")) {
                    sellUnit.width = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(dataExport.getDataMappingSourceField("width"),
                                                                                                dataRecord, recordIndex, 0, recordSetIndex, pageNumber);
                }
                if (dataExport.exportFieldMap.ContainsKey("packageWidth")) {
                    sellUnit.packageWidth = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(dataExport.getDataMappingSourceField("packageWidth"),
                                                                                                        dataRecord, recordIndex, 0, recordSetIndex, pageNumber);
                }
                if (dataExport.exportFieldMap.ContainsKey("widthUnitMeasureCode")) {
                    sellUnit.widthUnitMeasureCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString( dataExport.getDataMappingSourceField("widthUnitMeasureCode"),
                                                                                                        dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (dataExport.exportFieldMap.ContainsKey("height")) {
                    sellUnit.height = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(dataExport.getDataMappingSourceField("height"),
                                                                                           dataRecord, recordIndex, 0, recordSetIndex, pageNumber);
                }
                if (dataExport.exportFieldMap.ContainsKey("packageHeight")) {
                    sellUnit.packageHeight = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(dataExport.getDataMappingSourceField("packageHeight"),
                                                                                                        dataRecord, recordIndex, 0, recordSetIndex, pageNumber);
                }
                if (dataExport.exportFieldMap.ContainsKey("heightUnitMeasureCode")) {
                    sellUnit.heightUnitMeasureCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(dataExport.getDataMappingSourceField("heightUnitMeasureCode"),
                                                                                                        dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (dataExport.exportFieldMap.ContainsKey("depth")) {
                    sellUnit.depth = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(dataExport.getDataMappingSourceField("depth"),
                                                                                           dataRecord, recordIndex, 0, recordSetIndex, pageNumber);
                }
                if (dataExport.exportFieldMap.ContainsKey("packageDepth")) {
                    sellUnit.packageDepth = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(dataExport.getDataMappingSourceField("packageDepth"),
                                                                                                        dataRecord, recordIndex, 0, recordSetIndex, pageNumber);
                }
                if (dataExport.exportFieldMap.ContainsKey("depthUnitMeasureCode")) {
                    sellUnit.depthUnitMeasureCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(dataExport.getDataMappingSourceField("depthUnitMeasureCode"),
                                                                                                        dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (dataExport.exportFieldMap.ContainsKey("weight")) {
                    sellUnit.weight = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal( dataExport.getDataMappingSourceField("weight"),
                                                                                                         dataRecord, recordIndex, 0, recordSetIndex, pageNumber);
                }
                if (dataExport.exportFieldMap.ContainsKey("packageWeight")) {
                    sellUnit.packageWeight = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(dataExport.getDataMappingSourceField("packageWeight"),
                                                                                                        dataRecord, recordIndex, 0, recordSetIndex, pageNumber);
                }
                if (dataExport.exportFieldMap.ContainsKey("weightUnitMeasureCode")) {
                    sellUnit.weightUnitMeasureCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(dataExport.getDataMappingSourceField("weightUnitMeasureCode"),
                                                                                                        dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (dataExport.exportFieldMap.ContainsKey("isPricedOffBaseUnit")) {
                    sellUnit.isPricedOffBaseUnit = UtilsDataParserWebServiceJSON.getRecordFieldValueString( dataExport.getDataMappingSourceField("isPricedOffBaseUnit"),
                                                                                                        dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (dataExport.exportFieldMap.ContainsKey("sellUnitLabel")) {
                    sellUnit.sellUnitLabel = UtilsDataParserWebServiceJSON.getRecordFieldValueString(dataExport.getDataMappingSourceField("sellUnitLabel"),
                                                                                                        dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
				if (dataExport.exportFieldMap.ContainsKey("keySellUnitParentID")) {
                    sellUnit.keySellUnitParentID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(dataExport.getDataMappingSourceField("keySellUnitParentID"),
                                                                                                        dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

				// Normalises the flag to exactly 'Y' or 'N', even when isPricedOffBaseUnit is not
				// mapped. Only the exact string 'Y' is kept, so null, 'y' and 'Yes' all become
				// 'N'.
				if( sellUnit.isPricedOffBaseUnit == "Y" ) {
					sellUnit.isPricedOffBaseUnit = "Y";
				}else{
					sellUnit.isPricedOffBaseUnit = "N";
				}

                // Keys are upper-cased so getProducts can match products whatever letter case
                // either source uses. When the key exists, recordProductUnits receives that list
                // and the sell unit is appended. Otherwise TryGetValue leaves it null and a new
                // single-item list is stored.
                if (recordDictionary.TryGetValue(keyProductID.ToUpper(), out recordProductUnits)) {
                    recordProductUnits.Add(sellUnit);
                } else {
                    recordDictionary.Add(keyProductID.ToUpper(), new List<ESDRecordSellUnit>() { sellUnit });
                }
            }

            // Updated for every row, skipped and blank ones included, so a blank row between two
            // identical rows breaks the repeat check: (P1,EA), (P1,blank), (P1,EA) adds EA twice.
            lastKeyRecordID = keyProductID;
            lastKeyRecordID2 = sellUnitID;

            // Non-null only when the sell unit was appended to a list that already existed for
            // this product.
            return recordProductUnits;
        }

        /// <summary>
        /// Per-record callback for requestRecordData. It builds one product from a JSON record and
        /// appends it to recordList when its key qualifies. lastKeyRecordID holds the ID of the
        /// last product added, not of the last row seen. The product is returned whether or not it
        /// was added, so a skipped row still yields an object with only keyProductID set.
        /// </summary>
        public static ESDRecordProduct addProductRecordToList(  AdaptorDataMapping export, JToken dataRecord, int recordNumber,
                                                                int recordSetIndex, int recordIndex, int pageNumber,
                                                                ref string lastKeyRecordID, ref string lastKeyRecordID2, ref string lastKeyRecordID3,
                                                                List<ESDRecordProduct> recordList, HashSet<String> uniqueKeyRecordIDList,
                                                                JObject requestParams) {
            ESDRecordProduct product = new ESDRecordProduct();

            // keyProductID is read without a ContainsKey check, unlike every other field in this
            // method.
            product.keyProductID = UtilsDataParserWebServiceJSON.getRecordFieldValueString( export.getDataMappingSourceField("keyProductID"),
                                                                                            dataRecord, recordIndex, recordSetIndex, pageNumber);
            // Skips blank IDs and an ID equal to the last product added. Because lastKeyRecordID
            // changes only when a product is added, blank rows do not reset it: IDs P1, blank, P1
            // add P1 once, while P1, P2, P1 add P1 twice. The comparison is case-sensitive.
            if (!String.IsNullOrWhiteSpace(product.keyProductID) && product.keyProductID != lastKeyRecordID) {
                // Text fields are copied only when mapped and without a try/catch, so an exception
                // from a string read leaves this method and the product is not added. Unmapped
                // fields keep the ESDRecordProduct defaults.
                if (export.exportFieldMap.ContainsKey("productCode")) {
                    product.productCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString( export.getDataMappingSourceField("productCode"),
                                                                                                        dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("productSearchCode")) {
                    product.productSearchCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString( export.getDataMappingSourceField("productSearchCode"),
                                                                                                        dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("name")) {
                    product.name = UtilsDataParserWebServiceJSON.getRecordFieldValueString( export.getDataMappingSourceField("name"),
                                                                                            dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("barcode")) {
                    product.barcode = UtilsDataParserWebServiceJSON.getRecordFieldValueString( export.getDataMappingSourceField("barcode"),
                                                                                                dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("barcodeInner")) {
                    product.barcodeInner = UtilsDataParserWebServiceJSON.getRecordFieldValueString( export.getDataMappingSourceField("barcodeInner"),
                                                                                                    dataRecord, recordIndex, recordSetIndex, pageNumber); ;
                }
                if (export.exportFieldMap.ContainsKey("description1")) {
                    product.description1 = UtilsDataParserWebServiceJSON.getRecordFieldValueString( export.getDataMappingSourceField("description1"),
                                                                                                    dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("description2")) {
                    product.description2 = UtilsDataParserWebServiceJSON.getRecordFieldValueString( export.getDataMappingSourceField("description2"),
                                                                                                dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("description3")) {
                    product.description3 = UtilsDataParserWebServiceJSON.getRecordFieldValueString( export.getDataMappingSourceField("description3"),
                                                                                                    dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("description4")) {
                    product.description4 = UtilsDataParserWebServiceJSON.getRecordFieldValueString( export.getDataMappingSourceField("description4"),
                                                                                                    dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("metaTitle")) {
                    product.metaTitle = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("metaTitle"),
                                                                                                dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("metaDescription")) {
                    product.metaDescription = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("metaDescription"),
                                                                                                    dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("metaKeywords")) {
                    product.metaKeywords = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("metaKeywords"),
                                                                                                    dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("productClass")) {
                    product.productClass = UtilsDataParserWebServiceJSON.getRecordFieldValueString( export.getDataMappingSourceField("productClass"),
                                                                                                    dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("unit")) {
                    product.unit = UtilsDataParserWebServiceJSON.getRecordFieldValueString( export.getDataMappingSourceField("unit"),
                                                                                                dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("packQuantity")) {
                    // Numeric reads are wrapped so that an exception while reading or converting
                    // the value stores 0 and the product is still added. The same pattern covers
                    // weight, the dimensions, averageCost and the three stock quantities.
                    try {
                        product.packQuantity = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("packQuantity"),
                                                                                                        dataRecord, recordIndex, 0, recordSetIndex, pageNumber);
                    }catch(Exception) {
                        product.packQuantity = 0;
                    }
                }
                if (export.exportFieldMap.ContainsKey("packUnit")) {
                    product.packUnit = UtilsDataParserWebServiceJSON.getRecordFieldValueString( export.getDataMappingSourceField("packUnit"),
                                                                                                dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("weightUnitMeasureCode")) {
                    product.weightUnitMeasureCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString( export.getDataMappingSourceField("weightUnitMeasureCode"),
                                                                                                            dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("weight")) {
                    try {
                        product.weight = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal( export.getDataMappingSourceField("weight"),
                                                                                                            dataRecord, recordIndex, 0, recordSetIndex, pageNumber);
                    }catch(Exception) {
                        product.weight = 0;
                    }
                }
                if (export.exportFieldMap.ContainsKey("widthUnitMeasureCode")) {
                    product.widthUnitMeasureCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString( export.getDataMappingSourceField("widthUnitMeasureCode"),
                                                                                                            dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("width")) {
                    try {
                        product.width = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("width"),
                                                                                                        dataRecord, recordIndex, 0, recordSetIndex, pageNumber);
                    }catch(Exception) {
                        product.width = 0;
                    }
                }
                if (export.exportFieldMap.ContainsKey("heightUnitMeasureCode")) {
                    product.heightUnitMeasureCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString( export.getDataMappingSourceField("heightUnitMeasureCode"),
                                                                                                            dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("height")) {
                    try {
                        product.height = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal( export.getDataMappingSourceField("height"),
                                                                                                            dataRecord, recordIndex, 0, recordSetIndex, pageNumber);
                    }catch(Exception) {
                        product.height = 0;
                    }
                }
                if (export.exportFieldMap.ContainsKey("depthUnitMeasureCode")) {
                    product.depthUnitMeasureCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString( export.getDataMappingSourceField("depthUnitMeasureCode"),
                                                                                                            dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("depth")) {
                    try {
                        product.depth = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("depth"),
                                                                                                        dataRecord, recordIndex, 0, recordSetIndex, pageNumber);
                    }catch(Exception) {
                        product.depth = 0;
                    }
                }
                if (export.exportFieldMap.ContainsKey("averageCost")) {
                    try {
                        product.averageCost = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal( export.getDataMappingSourceField("averageCost"),
                                                                                                        dataRecord, recordIndex, 0, recordSetIndex, pageNumber);
                    }catch(Exception) {
                        product.averageCost = 0;
                    }
                }
                if (export.exportFieldMap.ContainsKey("warehouse")) {
                    product.warehouse = UtilsDataParserWebServiceJSON.getRecordFieldValueString( export.getDataMappingSourceField("warehouse"),
                                                                                                        dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("supplier")) {
                    product.supplier = UtilsDataParserWebServiceJSON.getRecordFieldValueString( export.getDataMappingSourceField("supplier"),
                                                                                                dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("brand")) {
                    product.brand = UtilsDataParserWebServiceJSON.getRecordFieldValueString( export.getDataMappingSourceField("brand"),
                                                                                                dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("deliveryTimeNoStock")) {
                    product.deliveryTimeNoStock = UtilsDataParserWebServiceJSON.getRecordFieldValueString( export.getDataMappingSourceField("deliveryTimeNoStock"),
                                                                                                            dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("deliveryTimeInStock")) {
                    product.deliveryTimeInStock = UtilsDataParserWebServiceJSON.getRecordFieldValueString( export.getDataMappingSourceField("deliveryTimeInStock"),
                                                                                                            dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("stockQuantity")) {
                    try {
                        product.stockQuantity = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal( export.getDataMappingSourceField("stockQuantity"),
                                                                                                            dataRecord, recordIndex, 0, recordSetIndex, pageNumber);
                    }catch(Exception) {
                        product.stockQuantity = 0;
                    }
                }
                if (export.exportFieldMap.ContainsKey("stockNoneQuantity")) {
                    try {
                        product.stockNoneQuantity = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal( export.getDataMappingSourceField("stockNoneQuantity"),
                                                                                                            dataRecord, recordIndex, 0, recordSetIndex, pageNumber);
                    }catch(Exception) {
                        product.stockNoneQuantity = 0;
                    }
                }
                if (export.exportFieldMap.ContainsKey("stockLowQuantity")) {
                    try {
                        product.stockLowQuantity = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal( export.getDataMappingSourceField("stockLowQuantity"),
                                                                                                            dataRecord, recordIndex, 0, recordSetIndex, pageNumber);
                    }catch(Exception) {
                        product.stockLowQuantity = 0;
                    }
                }
                // Accepts either a whole number, which is stored as is, or any text DateTime.Parse
                // understands, which is converted to milliseconds since the Unix epoch. Unlike the
                // other fields, this one never makes the product fail.
                if (export.exportFieldMap.ContainsKey("stockAvailableSinceDate")) {
                    String stockAvailableSinceDate = UtilsDataParserWebServiceJSON.getRecordFieldValueString( export.getDataMappingSourceField("stockAvailableSinceDate"),
                                                                                                                        dataRecord, recordIndex, recordSetIndex, pageNumber);
                    long stockAvailableSinceDateLong = 0;
                    // A numeric string such as '1500' is stored unchanged as 1500, on the same
                    // scale as the millisecond values of the date branch, and skips date parsing.
                    if (Int64.TryParse(stockAvailableSinceDate, out stockAvailableSinceDateLong)) {
                        product.stockAvailableSinceDate = stockAvailableSinceDateLong;
                    } else {
                        try {
                            // DateTime.Parse uses the current culture, so the same text can give
                            // different results under different culture settings. Subtracting two
                            // DateTime values ignores their Kind, so no time-zone conversion is
                            // applied. The fractional milliseconds are dropped by the cast to
                            // long.
                            product.stockAvailableSinceDate = (long)(DateTime.Parse(stockAvailableSinceDate) - new DateTime(1970, 1, 1)).TotalMilliseconds;
                        }catch(Exception) {
                            // Text that parses neither as an integer nor as a date, null included,
                            // falls back to a fixed far-future timestamp instead of failing the
                            // product.
                            product.stockAvailableSinceDate = (long)((new DateTime(9999, 12, 12) - new DateTime(1970, 1, 1)).TotalMilliseconds);
                        }
                    }
                }
                // Unlike the sell-unit flag, the product's Y/N flags are normalised only when
                // mapped; an unmapped flag keeps the ESDRecordProduct default.
                if (export.exportFieldMap.ContainsKey("isPriceTaxInclusive")) {
                    product.isPriceTaxInclusive = UtilsDataParserWebServiceJSON.getRecordFieldValueString( export.getDataMappingSourceField("isPriceTaxInclusive"),
                                                                                                            dataRecord, recordIndex, recordSetIndex, pageNumber);
                    // Only the exact string 'Y' stays 'Y'; any other value, including null,
                    // lowercase 'y' or 'true', becomes 'N'.
                    if(product.isPriceTaxInclusive == "Y") {
                        product.isPriceTaxInclusive = "Y";
                    }else{
                        product.isPriceTaxInclusive = "N";
                    }
                }
                if (export.exportFieldMap.ContainsKey("keyTaxcodeID")) {
                    product.keyTaxcodeID = UtilsDataParserWebServiceJSON.getRecordFieldValueString( export.getDataMappingSourceField("keyTaxcodeID"),
                                                                                                    dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("keySellUnitID")) {
                    product.keySellUnitID = UtilsDataParserWebServiceJSON.getRecordFieldValueString( export.getDataMappingSourceField("keySellUnitID"),
                                                                                                    dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("isKitted")) {
                    product.isKitted = UtilsDataParserWebServiceJSON.getRecordFieldValueString( export.getDataMappingSourceField("isKitted"),
                                                                                                dataRecord, recordIndex, recordSetIndex, pageNumber);
                    // Same exact-'Y' normalisation as isPriceTaxInclusive: anything other than 'Y'
                    // is stored as 'N'.
                    if(product.isKitted == "Y") {
                        product.isKitted = "Y";
                    }else{
                        product.isKitted = "N";
                    }
                }
                if (export.exportFieldMap.ContainsKey("kitProductsSetPrice")) {
                    product.kitProductsSetPrice = UtilsDataParserWebServiceJSON.getRecordFieldValueString( export.getDataMappingSourceField("kitProductsSetPrice"),
                                                                                                            dataRecord, recordIndex, recordSetIndex, pageNumber);
                    // Same exact-'Y' normalisation: 'Y' stays, every other value, null included,
                    // becomes 'N'.
                    if(product.kitProductsSetPrice == "Y") {
                        product.kitProductsSetPrice = "Y";
                    }else{
                        product.kitProductsSetPrice = "N";
                    }
                }
                // ordering is read as an int with no try/catch, so an exception from this read
                // propagates and the product is not added.
                if (export.exportFieldMap.ContainsKey("ordering")) {
                    product.ordering = UtilsDataParserWebServiceJSON.getRecordFieldValueInt( export.getDataMappingSourceField("ordering"),
                                                                                            dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                // Set after every field has been read and just before the add, so a row that
                // throws partway through leaves the previous ID in place for the next comparison.
                lastKeyRecordID = product.keyProductID;
                recordList.Add(product);
            }

            // Callers get the product even when it was skipped; only membership in recordList
            // shows whether it was kept.
            return product;
        }
    }
}
