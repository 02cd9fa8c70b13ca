/*
 * Builds supplier account enquiry data from JSON web service records.
 * getSupplierAccountEnquiryRecord handles one purchase order: it fetches the order headers, picks
 * the requested order, then loads that order's lines through requestRecordData, with
 * addSupplierAccountEnquiryOrderPurchaseLineRecordToList as the callback for each record. Both
 * record callbacks copy each mapped field from a JSON record onto a new record object. They then
 * decide whether it joins the caller's list, using a shared HashSet of keys either to skip repeats
 * or to filter rows. The enquiry method and the line callback also share one JObject of request
 * parameters, through which text lines are folded into the order comment.
 */
using ConnectorLibrary;
using EcommerceStandardsDocuments;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace AdaptorGeneric1
{
    public partial class AdaptorDataSourceTypeWSJSONDataExporter
    {

        /// <summary>
        /// Maps one JSON record to a supplier account address and appends it to recordList when it
        /// has a non-blank supplier account ID and an address ID not seen before. It returns the
        /// built object whether or not it was added, so the return value does not tell the caller
        /// that the record was kept. Duplicate detection works only through uniqueKeyRecordIDList,
        /// so the caller must pass the same set for every record of a run.
        /// </summary>
        public static ESDRecordSupplierAccountAddress addSupplierAccountAddressRecordToList(AdaptorDataMapping export, JToken dataRecord, int recordNumber, int recordSetIndex, int recordIndex, int pageNumber, ref string lastKeyRecordID, ref string lastKeyRecordID2, ref string lastKeyRecordID3, List<ESDRecordSupplierAccountAddress> recordList, HashSet<string> uniqueKeyRecordIDList, JObject requestParams)
        {
            ESDRecordSupplierAccountAddress supplierAccountAddress = new ESDRecordSupplierAccountAddress();
            // The two key fields are always read, even before the keep-or-skip decision, because
            // the decision depends on both of them.
            supplierAccountAddress.keySupplierAccountID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keySupplierAccountID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            supplierAccountAddress.keyAddressID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyAddressID"), dataRecord, recordIndex, recordSetIndex, pageNumber);

            // The blank check is on the supplier account ID, but uniqueness is on the address ID,
            // upper-cased so that the check ignores case. For example, if "addr1" was already
            // kept, a later record with "ADDR1" is skipped even when its account ID differs.
            if (string.IsNullOrWhiteSpace(supplierAccountAddress.keySupplierAccountID) == false && uniqueKeyRecordIDList.Contains(supplierAccountAddress.keyAddressID.ToUpper()) == false)
            {
                // Each optional field is read only when the mapping defines it. Unmapped fields
                // keep whatever default the record object starts with, rather than being set to an
                // empty string.
                if (export.exportFieldMap.ContainsKey("description"))
                {
                    supplierAccountAddress.description = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("description"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("contact"))
                {
                    supplierAccountAddress.contact = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("contact"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("orgName"))
                {
                    supplierAccountAddress.orgName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("orgName"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("orgName"))
                {
                    supplierAccountAddress.orgName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("orgName"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("phone"))
                {
                    supplierAccountAddress.phone = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("phone"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("fax"))
                {
                    supplierAccountAddress.fax = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("fax"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("address1"))
                {
                    supplierAccountAddress.address1 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("address1"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("address2"))
                {
                    supplierAccountAddress.address2 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("address2"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("address3"))
                {
                    supplierAccountAddress.address3 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("address3"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("region"))
                {
                    supplierAccountAddress.region = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("region"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("country"))
                {
                    supplierAccountAddress.country = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("country"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("postcode"))
                {
                    supplierAccountAddress.postcode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("postcode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("freightCode"))
                {
                    supplierAccountAddress.freightCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("freightCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("isDelivery"))
                {
                    // Reads the source value and then forces it to a strict flag. Only the exact
                    // string "Y" stays "Y"; every other value, including "y", "Yes", empty or
                    // null, becomes "N".
                    supplierAccountAddress.isDelivery = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("isDelivery"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                    if (supplierAccountAddress.isDelivery == "Y")
                    {
                        supplierAccountAddress.isDelivery = "Y";
                    }
                    else
                    {
                        supplierAccountAddress.isDelivery = "N";
                    }
                }
                if (export.exportFieldMap.ContainsKey("isPrimary"))
                {
                    // Same strict normalisation as isDelivery: only an exact "Y" is kept, anything
                    // else is stored as "N".
                    supplierAccountAddress.isPrimary = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("isPrimary"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                    if (supplierAccountAddress.isPrimary == "Y")
                    {
                        supplierAccountAddress.isPrimary = "Y";
                    }
                    else
                    {
                        supplierAccountAddress.isPrimary = "N";
                    }
                }

                // The record is added first and its upper-cased address key is registered second,
                // both inside the guard, so only kept records reserve a key.
                recordList.Add(supplierAccountAddress);
                uniqueKeyRecordIDList.Add(supplierAccountAddress.keyAddressID.ToUpper());
            }

            // The last-key outputs are written for every record, including skipped ones, so the
            // caller sees the keys of the most recent record processed, not of the most recent
            // record kept.
            lastKeyRecordID = supplierAccountAddress.keySupplierAccountID;
            lastKeyRecordID2 = supplierAccountAddress.keyAddressID;

            return supplierAccountAddress;
        }

        /// <summary>
        /// Returns one purchase order with its lines for a supplier account. dataExport fetches the
        /// header and dataLinesExport fetches the lines. Only recordType "ORDER_PURCHASE" is
        /// handled; any other type falls through and returns the initial unknown-error document.
        /// The header result itself is returned when the header fetch fails, finds no usable order,
        /// or no JSON lines mapping is configured.
        /// </summary>
        public static ESDocumentSupplierAccountEnquiry getSupplierAccountEnquiryRecord(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, AdaptorDataMapping dataLinesExport, string keySupplierAccountID, string recordType, string keyRecordID, string supplierAccountEnquiryPOSetTextLinesInInstructions, string dataSourceSessionID)
        {
            // Starts as an unknown error, so any path that never sets success or a specific error
            // reports failure by default.
            ESDocumentSupplierAccountEnquiry result = new ESDocumentSupplierAccountEnquiry(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", 5, ""), null);
            bool retrieveData = false;
            // The lines mapping supplies the URI, table, content and header templates below, while
            // the header fetch uses dataExport.
            AdaptorDataMapping export = dataLinesExport;
            AdaptorDataSourceWSJSON jsonDataSource = null;
            string dataSourceWhereClause = "";
            Dictionary<string, string> configs = new Dictionary<string, string>();
            Dictionary<string, int> internalRecordLimits = new Dictionary<string, int>();

            List<ESDRecordSupplierAccountEnquiryOrderPurchase> orderPurchases = null;
            ESDRecordSupplierAccountEnquiryOrderPurchase orderPurchase = null;

            List<ESDRecordSupplierAccountEnquiryOrderPurchaseLine> orderPurchaseLines = null;
            DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);


            // build export data
            try
            {
                // The cast throws if the header data source is not a JSON web service source; the
                // catch below reports that as a configuration error.
                jsonDataSource = (AdaptorDataSourceWSJSON)dataExport.adaptorDataSource;

                // These parameters travel with the lines request; the line callback reads and
                // rewrites two of them that are added later.
                JObject requestParams = new JObject();
                requestParams.Add("keySupplierAccountID", keySupplierAccountID);
                requestParams.Add("recordType", recordType);
                requestParams.Add("keyRecordID", keyRecordID);
                requestParams.Add("dataSourceSessionID", dataSourceSessionID);

                // Fills the placeholders in the lines URI template. Single quotes in the account
                // ID are doubled here, while the record type and record ID are inserted unchanged.
                // {whereClause} is always replaced by the empty dataSourceWhereClause, so it
                // simply disappears.
                string sourceFileLocation = export.sourceURILocation.Replace("{keySupplierAccountID}", keySupplierAccountID.Replace("'", "''")).Replace("{recordType}", recordType).Replace("{keyRecordID}", keyRecordID).Replace("{whereClause}", dataSourceWhereClause);
                // In the table, content and header templates, single quotes in the record ID and
                // account ID are escaped with a backslash instead of being doubled, e.g. O'Brien
                // becomes O\'Brien.
                string sourceTable = export.sourceTable.Replace("{recordType}", recordType).Replace("{keyRecordID}", keyRecordID.Replace("'", "\\'")).Replace("{whereClause}", dataSourceWhereClause).Replace("{keySupplierAccountID}", keySupplierAccountID.Replace("'", "\\'"));
                string sourceContent = export.sourceContent.Replace("{recordType}", recordType).Replace("{keyRecordID}", keyRecordID.Replace("'", "\\'")).Replace("{whereClause}", dataSourceWhereClause).Replace("{keySupplierAccountID}", keySupplierAccountID.Replace("'", "\\'"));
                string sourceHeaders = export.sourceHeaders.Replace("{recordType}", recordType).Replace("{keyRecordID}", keyRecordID.Replace("'", "\\'")).Replace("{whereClause}", dataSourceWhereClause).Replace("{keySupplierAccountID}", keySupplierAccountID.Replace("'", "\\'"));

                // Only purchase orders are supported; every other record type skips all data
                // retrieval.
                if (recordType == "ORDER_PURCHASE")
                {
                    // Fetches the order headers for the account using the header mapping, with the
                    // record ID URL-encoded for the request and the other paging and filter
                    // arguments zeroed or empty.
                    ESDocumentSupplierAccountEnquiry dataRecords = getSupplierAccountEnquiryRecords(adaptor, dataExport, keySupplierAccountID, recordType, 0, 0, 0, 0, "false", "", HttpUtility.UrlEncode(keyRecordID), "", "", "", dataSourceSessionID);

                    // Lines are loaded only when the header fetch succeeded with at least one
                    // order and the lines mapping has a JSON web service data source.
                    if (dataRecords.resultStatus == WebResultConstants.RESULT_SUCCESS && dataRecords.orderPurchaseRecords.Length >= 1 && dataLinesExport != null && dataLinesExport.adaptorDataSource != null && dataLinesExport.adaptorDataSource.dataSourceTypeID == AdaptorDataSource.DATA_SOURCE_TYPE_WEB_SERVICE_JSON)
                    {
                        orderPurchases = new List<ESDRecordSupplierAccountEnquiryOrderPurchase>();
                        orderPurchaseLines = new List<ESDRecordSupplierAccountEnquiryOrderPurchaseLine>();

                        // From here the lines data source replaces the header source.
                        jsonDataSource = (AdaptorDataSourceWSJSON)dataLinesExport.adaptorDataSource;

                        // With several headers returned, the requested one is chosen by an exact,
                        // case-sensitive ID match; with exactly one, it is taken without comparing
                        // IDs.
                        if (dataRecords.orderPurchaseRecords.Length > 1)
                        {
                            for (int i = 0; i < dataRecords.orderPurchaseRecords.Length; i++)
                            {
                                if (dataRecords.orderPurchaseRecords[i].keyOrderPurchaseID == keyRecordID)
                                {
                                    orderPurchase = dataRecords.orderPurchaseRecords[i];
                                    break;
                                }
                            }

                        }
                        else
                        {
                            orderPurchase = dataRecords.orderPurchaseRecords[0];
                        }

                        // No header matched the requested ID, so the unfiltered header result is
                        // returned as it is.
                        if (orderPurchase == null)
                        {
                            return dataRecords;
                        }
                        orderPurchases.Add(orderPurchase);

                        // request params for lines
                        requestParams["purchaseOrderComment"] = orderPurchase.comment;
                        // The callback checks this flag on every line; "Y" makes it append text
                        // lines to purchaseOrderComment instead of listing them.
                        requestParams["supplierAccountEnquiryPOSetTextLinesInInstructions"] = supplierAccountEnquiryPOSetTextLinesInInstructions;

                        // The HashSet is seeded with the requested order ID and works here as a
                        // filter: the line callback drops any line whose keyOrderPurchaseID is not
                        // in it. The callback appends kept lines to orderPurchaseLines.
                        ESDocument lineDataRecords = requestRecordData(addSupplierAccountEnquiryOrderPurchaseLineRecordToList, orderPurchaseLines, new HashSet<string> { keyRecordID }, adaptor, export, "Supplier Account Enquiry", requestParams, dataSourceSessionID, sourceFileLocation, sourceTable, sourceContent, sourceHeaders, export.sourceResult);
                        if (lineDataRecords.resultStatus == WebResultConstants.RESULT_SUCCESS)
                        {
                            // Copies back the comment the callback built. For example, the comment
                            // "Deliver AM" with one text line " Gate 3 " becomes "Deliver AM Gate
                            // 3".
                            if (supplierAccountEnquiryPOSetTextLinesInInstructions == "Y")
                            {
                                orderPurchase.comment = requestParams["purchaseOrderComment"].ToString();
                            }

                            // The column list comes from the lines mapping, so the reported data
                            // fields describe the lines, not the header.
                            configs.Add("dataFields", generateColumnList(export.exportFieldMap));
                            // Lines are attached only after the whole lines request succeeded, so
                            // a failed request leaves the order without lines.
                            orderPurchase.lines = orderPurchaseLines.ToArray();
                            retrieveData = true;
                        }
                        else
                        {
                            // A failed lines request passes its status and message through, and
                            // retrieveData stays false, so the success block below is skipped.
                            result.resultStatus = lineDataRecords.resultStatus;
                            result.message = lineDataRecords.message;
                        }
                    }
                    else
                    {
                        // The header fetch failed or returned no orders, or the lines source is
                        // missing or not JSON; the header result is returned unchanged, carrying
                        // its own status.
                        return dataRecords;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception in the steps above, such as the data source cast failing, is
                // reported as an incorrect connector configuration with the exception message.
                result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", 2, ex.Message, AdaptorDataSourceTypeWSJSONDataImporter.DATA_SOURCE_INTERNAL_NAME);
                result.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Reached with retrieveData true only when the lines request succeeded, so the success
            // result below is built only after both fetches worked.
            if (retrieveData)
            {
                List<AdaptorDataMapping> exports = new List<AdaptorDataMapping> { dataExport };
                // Called with the header export only, and only after a successful retrieval.
                removeDataExportsResponseDataDirectoryIncompleteFiles(retrieveData, exports);

                if (recordType == "ORDER_PURCHASE" && orderPurchases != null)
                {
                    // Normally holds exactly one order, the one selected above, so
                    // totalDataRecords is 1.
                    result.orderPurchaseRecords = orderPurchases.ToArray();
                    result.totalDataRecords = result.orderPurchaseRecords.Length;
                }

                result.configs = configs;
                result.resultStatus = WebResultConstants.RESULT_SUCCESS;
                // The success message carries the header export's built query, not the lines
                // query.
                result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", 1, dataExport.builtDataQuery, AdaptorDataSourceTypeWSJSONDataImporter.DATA_SOURCE_INTERNAL_NAME);
            }

            return result;
        }

        /// <summary>
        /// Maps one JSON line record to a purchase order line. It returns null, without touching
        /// the list, when the line belongs to another order. It returns the line whether it was
        /// listed or folded into the order comment, so callers cannot tell those two cases apart
        /// from the return value.
        /// </summary>
        public static ESDRecordSupplierAccountEnquiryOrderPurchaseLine addSupplierAccountEnquiryOrderPurchaseLineRecordToList(AdaptorDataMapping export, JToken dataRecord, int recordNumber, int recordSetIndex, int recordIndex, int pageNumber, ref string lastKeyRecordID, ref string lastKeyRecordID2, ref string lastKeyRecordID3, List<ESDRecordSupplierAccountEnquiryOrderPurchaseLine> recordList, HashSet<string> uniqueKeyRecordIDList, JObject requestParams)
        {
            ESDRecordSupplierAccountEnquiryOrderPurchaseLine orderPurchaseLine = new ESDRecordSupplierAccountEnquiryOrderPurchaseLine();

            // Filtering happens only when keyOrderPurchaseID is mapped; without that mapping every
            // line is accepted.
            if (export.exportFieldMap.ContainsKey("keyOrderPurchaseID"))
            {
                string tmpString = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyOrderPurchaseID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                // Exact, case-sensitive membership test against the IDs in the shared set; in the
                // enquiry path this is the single requested order ID.
                if (uniqueKeyRecordIDList.Contains(tmpString) == false)
                {
                    return null;
                }
            }
            if (export.exportFieldMap.ContainsKey("keyOrderPurchaseLineID"))
            {
                orderPurchaseLine.keyOrderPurchaseLineID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyOrderPurchaseLineID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            }
            if (export.exportFieldMap.ContainsKey("description"))
            {
                orderPurchaseLine.description = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("description"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            }
            if (export.exportFieldMap.ContainsKey("currencyCode"))
            {
                orderPurchaseLine.currencyCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("currencyCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            }
            if (export.exportFieldMap.ContainsKey("lineItemCode"))
            {
                orderPurchaseLine.lineItemCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("lineItemCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            }
            if (export.exportFieldMap.ContainsKey("lineItemID"))
            {
                orderPurchaseLine.lineItemID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("lineItemID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            }
            if (export.exportFieldMap.ContainsKey("lineType"))
            {
                orderPurchaseLine.lineType = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("lineType"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            }
            if (export.exportFieldMap.ContainsKey("locationCode"))
            {
                orderPurchaseLine.locationCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("locationCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            }
            if (export.exportFieldMap.ContainsKey("keyLocationID"))
            {
                orderPurchaseLine.keyLocationID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyLocationID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            }
            if (export.exportFieldMap.ContainsKey("quantityBackordered"))
            {
                // Decimal fields fall back to zero, passed as the default argument, when the
                // source gives no usable value.
                orderPurchaseLine.quantityBackordered = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("quantityBackordered"), dataRecord, recordIndex, decimal.Zero, recordSetIndex, pageNumber);
            }
            if (export.exportFieldMap.ContainsKey("quantityDelivered"))
            {
                orderPurchaseLine.quantityDelivered = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("quantityDelivered"), dataRecord, recordIndex, decimal.Zero, recordSetIndex, pageNumber);
            }
            if (export.exportFieldMap.ContainsKey("quantityOrdered"))
            {
                orderPurchaseLine.quantityOrdered = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("quantityOrdered"), dataRecord, recordIndex, decimal.Zero, recordSetIndex, pageNumber);
            }
            if (export.exportFieldMap.ContainsKey("taxCode"))
            {
                orderPurchaseLine.taxCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("taxCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            }
            if (export.exportFieldMap.ContainsKey("totalPriceExTax"))
            {
                orderPurchaseLine.totalPriceExTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalPriceExTax"), dataRecord, recordIndex, decimal.Zero, recordSetIndex, pageNumber);
            }
            if (export.exportFieldMap.ContainsKey("totalPriceIncTax"))
            {
                orderPurchaseLine.totalPriceIncTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalPriceIncTax"), dataRecord, recordIndex, decimal.Zero, recordSetIndex, pageNumber);
            }
            if (export.exportFieldMap.ContainsKey("totalPriceTax"))
            {
                orderPurchaseLine.totalPriceTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalPriceTax"), dataRecord, recordIndex, decimal.Zero, recordSetIndex, pageNumber);
            }
            if (export.exportFieldMap.ContainsKey("unit"))
            {
                orderPurchaseLine.unit = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("unit"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            }
            if (export.exportFieldMap.ContainsKey("priceExTax"))
            {
                orderPurchaseLine.priceExTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("priceExTax"), dataRecord, recordIndex, decimal.Zero, recordSetIndex, pageNumber);
            }
            if (export.exportFieldMap.ContainsKey("priceIncTax"))
            {
                orderPurchaseLine.priceIncTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("priceIncTax"), dataRecord, recordIndex, decimal.Zero, recordSetIndex, pageNumber);
            }
            if (export.exportFieldMap.ContainsKey("priceTax"))
            {
                orderPurchaseLine.priceTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("priceTax"), dataRecord, recordIndex, decimal.Zero, recordSetIndex, pageNumber);
            }
            if (export.exportFieldMap.ContainsKey("language"))
            {
                orderPurchaseLine.language = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("language"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            }
            if (export.exportFieldMap.ContainsKey("referenceLineCode"))
            {
                orderPurchaseLine.referenceLineCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("referenceLineCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            }
            if (export.exportFieldMap.ContainsKey("referenceLineItemCode"))
            {
                orderPurchaseLine.referenceLineItemCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("referenceLineItemCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            }
            if (export.exportFieldMap.ContainsKey("referenceLineItemCode"))
            {
                orderPurchaseLine.referenceLineItemCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("referenceLineItemCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            }
            if (export.exportFieldMap.ContainsKey("supplierItemCode"))
            {
                orderPurchaseLine.supplierItemCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("supplierItemCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            }
            // The line type is compared without regard to case, so "text" and "Text" both match.
            // The flag must be exactly "Y". The caller must have put both request parameters in
            // place before the first line, because they are read here without checks.
            if (orderPurchaseLine.lineType != null && orderPurchaseLine.lineType.ToUpper() == "TEXT" && requestParams["supplierAccountEnquiryPOSetTextLinesInInstructions"].ToString() == "Y")
            {
                // Adds a space and the trimmed description to the running comment; a null
                // description still adds the space.
                requestParams["purchaseOrderComment"] = requestParams["purchaseOrderComment"].ToString() + " " + (orderPurchaseLine.description != null ? orderPurchaseLine.description.Trim() : "");
            }
            else
            {
                // Non-text lines, or all lines when the flag is not "Y", are kept as order lines.
                recordList.Add(orderPurchaseLine);
            }

            return orderPurchaseLine;

        }
    }
}
