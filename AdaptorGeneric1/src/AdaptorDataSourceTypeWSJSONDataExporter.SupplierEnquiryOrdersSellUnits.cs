/*
 * Converts JSON records returned by a web service into supplier purchase-order enquiry records and
 * sell-unit records for export. Each add...ToList method is a per-record callback. It reads mapped
 * source fields from one JToken through UtilsDataParserWebServiceJSON, applies any filters
 * switched on in requestParams, appends accepted records to the caller's list and writes a key
 * back through the ref parameter lastKeyRecordID. getSellUnits drives the sell-unit export: it
 * hands addSellUnitRecordToList and a fresh list to requestRecordData, then turns the outcome into
 * an ESDocumentSellUnit carrying a status, a message, the records and a column list. A field is
 * only read when its name is a key of export.exportFieldMap, so unmapped fields keep whatever the
 * new record object holds by default.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ConnectorLibrary;
using EcommerceStandardsDocuments;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace AdaptorGeneric1
{
    public partial class AdaptorDataSourceTypeWSJSONDataExporter
    {
        #region RecordType Supplier

        /// <summary>
        /// Builds one purchase-order enquiry record from dataRecord and returns null when a filter
        /// rejects it. Filters run in a fixed order: order date, key order ID, reference number,
        /// order number, then balance. Each filter reads its own field just before testing it, so a
        /// rejected row never has its later fields read. A row whose supplier account key is blank
        /// is neither filtered nor added to recordList but is still returned. recordList only grows
        /// for rows that have a key and pass every enabled filter.
        /// </summary>
        public static ESDRecordSupplierAccountEnquiryOrderPurchase addSupplierAccountEnquiryOrderPurchaseRecordToList(AdaptorDataMapping export, JToken dataRecord,
            int recordNumber, int recordSetIndex, int recordIndex, int pageNumber, ref string lastKeyRecordID, ref string lastKeyRecordID2, ref string lastKeyRecordID3,
            List<ESDRecordSupplierAccountEnquiryOrderPurchase> recordList, HashSet<string> uniqueKeyRecordIDList, JObject requestParams)
        {
            // A new record per call; the same instance is appended to recordList and returned, so
            // the caller and the list hold the same object.
            ESDRecordSupplierAccountEnquiryOrderPurchase record = new ESDRecordSupplierAccountEnquiryOrderPurchase();
            // The supplier account key is read without an exportFieldMap check because every later
            // step depends on it: it decides whether the row is processed at all.
            record.keySupplierAccountID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keySupplierAccountID"), dataRecord, recordIndex, recordSetIndex, pageNumber);

            // IsNullOrWhiteSpace treats null, "" and "   " alike, so a key made only of spaces
            // skips the row just like a missing one.
            if (!String.IsNullOrWhiteSpace(record.keySupplierAccountID))
            {
                #region Filtering (Dates)

                // The date filter can only run when orderDate is mapped; with no mapping, no row
                // is dropped by date even if filterRecordsByDate is true.
                if (export.exportFieldMap.ContainsKey("orderDate"))
                {
                    // orderDate is kept as a long and compared below with beginDate and endDate
                    // from requestParams, which are also converted to Int64.
                    record.orderDate = UtilsDataParserWebServiceJSON.getRecordFieldValueLong(export.getDataMappingSourceField("orderDate"), dataRecord, recordIndex,
                        recordSetIndex, pageNumber);

                    // Convert.ToBoolean given a missing key receives null and yields false, so an
                    // absent flag leaves the filter off. The trailing true is passed to
                    // isDateWithinRange as is. Returning null here leaves lastKeyRecordID
                    // unchanged for this row.
                    if (Convert.ToBoolean(requestParams["filterRecordsByDate"]) && !isDateWithinRange(Convert.ToInt64(requestParams["beginDate"]), Convert.ToInt64(requestParams["endDate"]), record.orderDate, true))
                        return null;
                }

                #endregion

                #region Filtering (Key Record IDs)

                if (export.exportFieldMap.ContainsKey("keyOrderPurchaseID"))
                {
                    // keyOrderPurchaseID is read even when the key filter is off, because it is
                    // also the value written to lastKeyRecordID at the end.
                    record.keyOrderPurchaseID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyOrderPurchaseID"), dataRecord, recordIndex, recordSetIndex, pageNumber);

                    // When this flag is true, allowedKeyRecordIDs must hold a JSON array, since it
                    // is cast to JArray and enumerated directly.
                    if (Convert.ToBoolean(requestParams["filterRecordsByKeyRecordID"]))
                    {
                        bool blnFound = false;

                        // Each array element is converted to string and compared with ==, which is
                        // exact and case-sensitive. The scan is linear, so with n allowed IDs each
                        // row costs up to n comparisons. Example: allowed ["PO1","PO2"] and a
                        // record ID "po1" finds no match, so the row is rejected.
                        foreach (string keyID in (JArray)requestParams["allowedKeyRecordIDs"])
                        {
                            if (record.keyOrderPurchaseID == keyID)
                            {
                                blnFound = true;
                                break;
                            }
                        }

                        // An empty allowed array leaves blnFound false for every row, so every row
                        // is rejected while this filter is on.
                        if (!blnFound)
                            return null;
                    }
                }

                #endregion

                #region Filtering (References)

                // referenceType is read before referenceNumber because the reference filter below
                // tests it.
                if (export.exportFieldMap.ContainsKey("referenceType"))
                    record.referenceType = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("referenceType"), dataRecord, recordIndex, recordSetIndex, pageNumber);

                if (export.exportFieldMap.ContainsKey("referenceNumber"))
                {
                    record.referenceNumber = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("referenceNumber"), dataRecord, recordIndex, recordSetIndex, pageNumber);

                    // The reference filter needs both the flag and a mapped referenceType; with
                    // referenceType unmapped the flag has no effect, and referenceType keeps its
                    // default.
                    if (Convert.ToBoolean(requestParams["filterRecordsByReferenceNumber"]) && export.exportFieldMap.ContainsKey("referenceType"))
                    {
                        // Only rows whose referenceType equals the invoice line-type constant from
                        // ESDocumentCustomerAccountEnquiry are tested; rows of any other type
                        // pass. String.Contains is an ordinal, case-sensitive substring test. With
                        // searchString "100", "INV1001" is kept and "INV2001" is dropped.
                        if (record.referenceType == ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_INVOICE && !record.referenceNumber.Contains(requestParams["searchString"].ToString()))
                            return null;
                    }
                }

                #endregion

                #region Filtering (Order Number)

                if (export.exportFieldMap.ContainsKey("orderNumber"))
                {
                    // orderNumber is read whenever mapped and is matched against the same
                    // searchString used by the reference filter.
                    record.orderNumber = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("orderNumber"), dataRecord, recordIndex, recordSetIndex, pageNumber);

                    // Unlike the reference filter, this test applies to every row regardless of
                    // type. With searchString "55", order "SO5512" is kept and "SO5612" is
                    // dropped; "so55" would be dropped for "SO55" because the match is
                    // case-sensitive.
                    if (Convert.ToBoolean(requestParams["filterRecordsByOrderNumber"]) && !record.orderNumber.Contains(requestParams["searchString"].ToString()))
                        return null;
                }

                #endregion

                #region Filtering (Balance)

                if (export.exportFieldMap.ContainsKey("balance"))
                {
                    // balance is read as a decimal. The 0 argument is passed in the same position
                    // in every decimal read in this file.
                    record.balance = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("balance"), dataRecord, recordIndex, 0, recordSetIndex, pageNumber);

                    // Only strictly positive balances survive this filter: 0.00 and -5.00 are
                    // dropped, 0.01 is kept.
                    if (Convert.ToBoolean(requestParams["filterRecordsByBalance"]) && record.balance <= 0)
                        return null;
                }

                #endregion


                #region OrderID
                // From here on, fields are plain copies with no filtering. Each one is guarded by
                // exportFieldMap, so a field missing from the mapping is never looked up in the
                // JSON.
                if (export.exportFieldMap.ContainsKey("orderID"))
                    record.orderID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("orderID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                #endregion

                #region Reference Key ID
                if (export.exportFieldMap.ContainsKey("referenceKeyID"))
                    record.referenceKeyID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("referenceKeyID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                #endregion

                #region Supplier Account Code
                // supplierAccountCode is copied separately from keySupplierAccountID, and the two
                // are never compared.
                if (export.exportFieldMap.ContainsKey("supplierAccountCode"))
                    record.supplierAccountCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("supplierAccountCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                #endregion

                #region Billing - Address Line 1
                if (export.exportFieldMap.ContainsKey("billingAddress1"))
                    record.billingAddress1 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("billingAddress1"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                #endregion

                #region Billing - Address Line 2
                if (export.exportFieldMap.ContainsKey("billingAddress2"))
                    record.billingAddress2 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("billingAddress2"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                #endregion

                #region Billing - Address Line 3
                if (export.exportFieldMap.ContainsKey("billingAddress3"))
                    record.billingAddress3 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("billingAddress3"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                #endregion

                #region Billing - Country
                if (export.exportFieldMap.ContainsKey("billingCountry"))
                    record.billingCountry = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("billingCountry"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                #endregion

                #region Billing - State or Province
                if (export.exportFieldMap.ContainsKey("billingStateProvince"))
                    record.billingStateProvince = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("billingStateProvince"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                #endregion

                #region Comment
                if (export.exportFieldMap.ContainsKey("comment"))
                    record.comment = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("comment"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                #endregion

                #region Order Creation Date
                // creationDate is read as a long in the same way as orderDate, but no range filter
                // is applied to it.
                if (export.exportFieldMap.ContainsKey("creationDate"))
                {
                    record.creationDate = UtilsDataParserWebServiceJSON.getRecordFieldValueLong(export.getDataMappingSourceField("creationDate"), dataRecord, recordIndex,
                        recordSetIndex, pageNumber);
                }
                #endregion

                #region Currency
                if (export.exportFieldMap.ContainsKey("currencyCode"))
                    record.currencyCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("currencyCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                #endregion

                #region Delivery - Address Line 1
                if (export.exportFieldMap.ContainsKey("deliveryAddress1"))
                    record.deliveryAddress1 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("deliveryAddress1"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                #endregion

                #region Delivery - Address Line 2
                if (export.exportFieldMap.ContainsKey("deliveryAddress2"))
                    record.deliveryAddress2 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("deliveryAddress2"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                #endregion

                #region Delivery - Address Line 3
                if (export.exportFieldMap.ContainsKey("deliveryAddress3"))
                    record.deliveryAddress3 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("deliveryAddress3"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                #endregion

                #region Delivery - Country
                if (export.exportFieldMap.ContainsKey("deliveryCountry"))
                    record.deliveryCountry = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("deliveryCountry"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                #endregion

                #region Delivery - State or Province
                if (export.exportFieldMap.ContainsKey("deliveryStateProvince"))
                    record.deliveryStateProvince = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("deliveryStateProvince"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                #endregion

                #region Delivery - Contact
                if (export.exportFieldMap.ContainsKey("deliveryContact"))
                    record.deliveryContact = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("deliveryContact"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                #endregion

                #region Delivery - Organisation's Name
                if (export.exportFieldMap.ContainsKey("deliveryOrgName"))
                    record.deliveryOrgName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("deliveryOrgName"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                #endregion

                #region Delivery - Country Code ISO2
                if (export.exportFieldMap.ContainsKey("deliveryCountryCodeISO2"))
                    record.deliveryCountryCodeISO2 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("deliveryCountryCodeISO2"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                #endregion

                #region Delivery - Country Code ISO3
                if (export.exportFieldMap.ContainsKey("deliveryCountryCodeISO3"))
                    record.deliveryCountryCodeISO3 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("deliveryCountryCodeISO3"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                #endregion

                #region Delivery - Purchase Order Code
                if (export.exportFieldMap.ContainsKey("deliveryPurchaseOrderCode"))
                    record.deliveryPurchaseOrderCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("deliveryPurchaseOrderCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                #endregion

                #region Delivery - Postcode
                if (export.exportFieldMap.ContainsKey("deliveryPostcode"))
                    record.deliveryPostcode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("deliveryPostcode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                #endregion

                #region Biling - Contact
                // The billing contact and organisation fields follow the delivery ones here. Their
                // position in this sequence has no effect, because each read is independent.
                if (export.exportFieldMap.ContainsKey("billingContact"))
                    record.billingContact = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("billingContact"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                #endregion

                #region Billing - Organisation's Name
                if (export.exportFieldMap.ContainsKey("billingOrgName"))
                    record.billingOrgName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("billingOrgName"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                #endregion

                #region Billing - Country Code ISO2
                if (export.exportFieldMap.ContainsKey("billingCountryCodeISO2"))
                    record.billingCountryCodeISO2 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("billingCountryCodeISO2"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                #endregion

                #region Billing - Country Code ISO3
                if (export.exportFieldMap.ContainsKey("billingCountryCodeISO3"))
                    record.billingCountryCodeISO3 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("billingCountryCodeISO3"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                #endregion

                #region Biling - Postcode
                if (export.exportFieldMap.ContainsKey("billingPostcode"))
                    record.billingPostcode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("billingPostcode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                #endregion

                #region Expected Delivery Date
                // expectedDeliveryDate and deliveredDate are stored as read; no ordering between
                // them or with orderDate is checked.
                if (export.exportFieldMap.ContainsKey("expectedDeliveryDate"))
                {
                    record.expectedDeliveryDate = UtilsDataParserWebServiceJSON.getRecordFieldValueLong(export.getDataMappingSourceField("expectedDeliveryDate"), dataRecord, recordIndex,
                        recordSetIndex, pageNumber);
                }
                #endregion

                #region Delivery Date
                if (export.exportFieldMap.ContainsKey("deliveredDate"))
                {
                    record.deliveredDate = UtilsDataParserWebServiceJSON.getRecordFieldValueLong(export.getDataMappingSourceField("deliveredDate"), dataRecord, recordIndex,
                        recordSetIndex, pageNumber);
                }
                #endregion

                #region Freight Carrier Code
                if (export.exportFieldMap.ContainsKey("freightCarrierCode"))
                    record.freightCarrierCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("freightCarrierCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                #endregion

                #region Freight Carrier Name
                if (export.exportFieldMap.ContainsKey("freightCarrierName"))
                    record.freightCarrierName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("freightCarrierName"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                #endregion

                #region Freight System Reference Code
                if (export.exportFieldMap.ContainsKey("freightSystemRefCode"))
                    record.freightSystemRefCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("freightSystemRefCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                #endregion

                #region Freight Carrier Consignment Code
                if (export.exportFieldMap.ContainsKey("freightCarrierConsignCode"))
                    record.freightCarrierConsignCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("freightCarrierConsignCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                #endregion

                #region Freight Carrier Tracking Code
                if (export.exportFieldMap.ContainsKey("freightCarrierTrackingCode"))
                    record.freightCarrierTrackingCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("freightCarrierTrackingCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                #endregion

                #region Freight Carrier Service Code
                if (export.exportFieldMap.ContainsKey("freightCarrierServiceCode"))
                    record.freightCarrierServiceCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("freightCarrierServiceCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                #endregion

                #region Freight Carrier Account Code
                if (export.exportFieldMap.ContainsKey("freightCarrierAccountCode"))
                    record.freightCarrierAccountCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("freightCarrierAccountCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                #endregion

                #region Description
                if (export.exportFieldMap.ContainsKey("description"))
                    record.description = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("description"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                #endregion

                #region Due Date
                // dueDate is a long like the other dates and, like them, is only filtered when it
                // is orderDate.
                if (export.exportFieldMap.ContainsKey("dueDate"))
                {
                    record.dueDate = UtilsDataParserWebServiceJSON.getRecordFieldValueLong(export.getDataMappingSourceField("dueDate"), dataRecord, recordIndex,
                        recordSetIndex, pageNumber);
                }
                #endregion

                #region Language
                if (export.exportFieldMap.ContainsKey("language"))
                    record.language = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("language"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                #endregion

                #region Location Code
                if (export.exportFieldMap.ContainsKey("locationCode"))
                    record.locationCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("locationCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                #endregion

                #region Key Location ID
                if (export.exportFieldMap.ContainsKey("keyLocationID"))
                    record.keyLocationID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyLocationID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                #endregion

                #region Location Label
                if (export.exportFieldMap.ContainsKey("locationLabel"))
                    record.locationLabel = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("locationLabel"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                #endregion

                #region Location Type
                if (export.exportFieldMap.ContainsKey("locationType"))
                    record.locationType = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("locationType"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                #endregion

                #region Purchaser's Code
                if (export.exportFieldMap.ContainsKey("purchaserCode"))
                    record.purchaserCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("purchaserCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                #endregion

                #region Purchaser's Name
                if (export.exportFieldMap.ContainsKey("purchaserName"))
                    record.purchaserName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("purchaserName"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                #endregion

                #region Tax - Heading ID
                // taxNumber is filled from the source field named taxNumber, whatever the region
                // heading says.
                if (export.exportFieldMap.ContainsKey("taxNumber"))
                    record.taxNumber = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("taxNumber"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                #endregion

                #region Tax - Heading Label
                if (export.exportFieldMap.ContainsKey("taxLabel"))
                    record.taxLabel = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("taxLabel"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                #endregion

                #region Tax - Rate
                // taxRate is copied as a decimal; nothing here derives it from totalTax or the
                // totals.
                if (export.exportFieldMap.ContainsKey("taxRate"))
                    record.taxRate = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("taxRate"), dataRecord, recordIndex, 0, recordSetIndex, pageNumber);
                #endregion

                #region Total - Discounts (Ex. Tax)
                // The totals are copied independently. No sum is computed and no check ties the
                // ex-tax, inc-tax and tax amounts together, so they are only as consistent as the
                // source data.
                if (export.exportFieldMap.ContainsKey("totalDiscountsExTax"))
                    record.totalDiscountsExTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalDiscountsExTax"), dataRecord, recordIndex, 0, recordSetIndex, pageNumber);
                #endregion

                #region Total - Discounts (Inc. Tax)
                if (export.exportFieldMap.ContainsKey("totalDiscountsIncTax"))
                    record.totalDiscountsIncTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalDiscountsIncTax"), dataRecord, recordIndex, 0, recordSetIndex, pageNumber);
                #endregion

                #region Total - Amount (Ex. Tax)
                if (export.exportFieldMap.ContainsKey("totalExTax"))
                    record.totalExTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalExTax"), dataRecord, recordIndex, 0, recordSetIndex, pageNumber);

                #endregion

                #region Total - Extra Charges (Ex. Tax)
                if (export.exportFieldMap.ContainsKey("totalExtraChargesExTax"))
                    record.totalExtraChargesExTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalExtraChargesExTax"), dataRecord, recordIndex, 0, recordSetIndex, pageNumber);
                #endregion

                #region Total - Extra Charges (Inc. Tax)
                if (export.exportFieldMap.ContainsKey("totalExtraChargesIncTax"))
                    record.totalExtraChargesIncTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalExtraChargesIncTax"), dataRecord, recordIndex, 0, recordSetIndex, pageNumber);
                #endregion

                #region Total - Freight (Ex. Tax)
                if (export.exportFieldMap.ContainsKey("totalFreightExTax"))
                    record.totalFreightExTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalFreightExTax"), dataRecord, recordIndex, 0, recordSetIndex, pageNumber);
                #endregion

                #region Total - Freight (Inc. Tax)
                if (export.exportFieldMap.ContainsKey("totalFreightIncTax"))
                    record.totalFreightIncTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalFreightIncTax"), dataRecord, recordIndex, 0, recordSetIndex, pageNumber);
                #endregion

                #region Total - Amount (Inc. Tax)
                if (export.exportFieldMap.ContainsKey("totalIncTax"))
                    record.totalIncTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalIncTax"), dataRecord, recordIndex, 0, recordSetIndex, pageNumber);
                #endregion

                #region Total - Levies (Ex. Tax)
                if (export.exportFieldMap.ContainsKey("totalLeviesExTax"))
                    record.totalLeviesExTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalLeviesExTax"), dataRecord, recordIndex, 0, recordSetIndex, pageNumber);
                #endregion

                #region Total - Levies (Inc. Tax)
                if (export.exportFieldMap.ContainsKey("totalLeviesIncTax"))
                    record.totalLeviesIncTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalLeviesIncTax"), dataRecord, recordIndex, 0, recordSetIndex, pageNumber);
                #endregion

                #region Total - Amount Paid
                // totalPaid is copied as read; it is not compared with balance, which is the only
                // amount used for filtering.
                if (export.exportFieldMap.ContainsKey("totalPaid"))
                    record.totalPaid = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalPaid"), dataRecord, recordIndex, 0, recordSetIndex, pageNumber);
                #endregion

                #region Total - Quantity
                // totalQuantity is read with the decimal reader, so fractional quantities are
                // kept.
                if (export.exportFieldMap.ContainsKey("totalQuantity"))
                    record.totalQuantity = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalQuantity"), dataRecord, recordIndex, 0, recordSetIndex, pageNumber);
                #endregion

                #region Total - Tax Amount
                if (export.exportFieldMap.ContainsKey("totalTax"))
                    record.totalTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalTax"), dataRecord, recordIndex, 0, recordSetIndex, pageNumber);
                #endregion

                // Reached only when the key is non-blank and every enabled filter has passed; a
                // rejected row has already returned null above.
                recordList.Add(record);
            }

            // Runs for blank-key rows too. In that case keyOrderPurchaseID was never assigned in
            // this call, so lastKeyRecordID takes whatever the new record holds for it by default.
            // No comparison with lastKeyRecordID happens before adding, so rows that repeat an
            // order ID are each added.
            lastKeyRecordID = record.keyOrderPurchaseID;

            // A non-null return covers both added rows and skipped blank-key rows, so it does not
            // by itself mean the record is in recordList.
            return record;
        }

        #endregion RecordType Supplier

        #region RecordType SellUnit

        /// <summary>
        /// Runs the sell-unit export for one data mapping and always returns a document rather than
        /// throwing. Errors inside the request are caught and reported through resultStatus and
        /// message. Records are attached only when the request reports status 1; on every other
        /// path dataRecords stays the empty array set at construction.
        /// </summary>
        public static ESDocumentSellUnit getSellUnits(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, string dataSourceSessionID)
        {
            // Starts from an unknown-error status, message code 5 and an empty record array. Any
            // path that skips the success block therefore returns an error document with no
            // partial data.
            ESDocumentSellUnit sellUnits = new ESDocumentSellUnit(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(
                adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Sell Units", 5, ""), new ESDRecordSellUnit[0], null);

            // Filled by addSellUnitRecordToList as requestRecordData feeds it rows; it is only
            // copied into the result on success.
            List<ESDRecordSellUnit> recordList = new List<ESDRecordSellUnit>();
            Dictionary<string, string> configsList = new Dictionary<string, string>();
            bool success = false;
            // Left empty, so no filter flags reach the callback; addSellUnitRecordToList does not
            // read requestParams anyway.
            JObject requestParams = new JObject();

            // The null test runs first and short-circuits, so builtDataQuery is never read on a
            // null mapping. An empty query string counts as a missing configuration.
            if (dataExport != null && dataExport.builtDataQuery.Length > 0)
            {
                try
                {
                    // The callback and recordList are passed together: requestRecordData calls
                    // addSellUnitRecordToList for each row it parses, and the callback appends to
                    // this same list.
                    ESDocument resultData = requestRecordData<ESDRecordSellUnit>(addSellUnitRecordToList, recordList, null, adaptor, dataExport,
                        "Sell Units", requestParams, dataSourceSessionID);

                    // Only the literal status 1 counts as success. Any other status is copied into
                    // sellUnits together with its message, success stays false, and records
                    // already collected are discarded.
                    if (resultData.resultStatus == 1)
                    {
                        // The dataFields config lists the mapped columns, generated from
                        // exportFieldMap, so a receiver knows which record fields were actually
                        // filled.
                        configsList.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
                        success = true;
                    }
                    else
                    {
                        sellUnits.resultStatus = resultData.resultStatus;
                        sellUnits.message = resultData.message;
                    }
                }
                catch (Exception ex)
                {
                    // The exception text is wrapped through setDataExportMessage with message code
                    // 4, and the status marks a data source processing error. recordList is
                    // dropped even if some rows were parsed before the failure.
                    sellUnits.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME,
                        "Sell Units", 4, ex.Message);

                    sellUnits.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }
            }
            else
            {
                // A missing mapping or an empty query is reported with message code 6 and the
                // incorrect-configuration status, without calling the data source.
                sellUnits.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME,
                    "Sell Units", 6, "");

                sellUnits.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // success is set in one place only, after requestRecordData returned status 1 and the
            // column list was added.
            if (success)
            {
                // Called only on the success path, with a one-element list holding this export and
                // success passed as true.
                removeDataExportsResponseDataDirectoryIncompleteFiles(success, new List<AdaptorDataMapping>() { dataExport });

                // ToArray keeps list order, which is the order in which the callback appended
                // rows.
                sellUnits.dataRecords = recordList.ToArray();
                sellUnits.configs = configsList;
                sellUnits.resultStatus = WebResultConstants.RESULT_SUCCESS;
                sellUnits.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME,
                    "Sell Units", 1, "");
            }

            return sellUnits;
        }

        /// <summary>
        /// Builds one sell-unit record and adds it unless its key is blank or equals the key of the
        /// row just before it. Only consecutive repeats are collapsed. Keys A, A, B, A give three
        /// records, A, B and A, because the later A follows B.
        /// </summary>
        public static ESDRecordSellUnit addSellUnitRecordToList(AdaptorDataMapping export, JToken dataRecord, int recordNumber, int recordSetIndex,
                        int recordIndex, int pageNumber, ref string lastKeyRecordID, ref string lastKeyRecordID2, ref string lastKeyRecordID3,
                        List<ESDRecordSellUnit> recordList, HashSet<string> uniqueKeyRecordIDList, JObject requestParams)
        {
            ESDRecordSellUnit record = new ESDRecordSellUnit();
            // The key is read without an exportFieldMap check because it drives both the blank
            // test and the repeat test.
            record.keySellUnitID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keySellUnitID"), dataRecord, recordIndex, recordSetIndex, pageNumber);

            // lastKeyRecordID holds the previous row's key, passed by reference from the caller,
            // so the comparison only works when the caller hands the same variable to every call
            // in order.
            if (!String.IsNullOrWhiteSpace(record.keySellUnitID) && lastKeyRecordID != record.keySellUnitID)
            {
                #region

                if (export.exportFieldMap.ContainsKey("sellUnitCode"))
                    record.sellUnitCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("sellUnitCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);

                if (export.exportFieldMap.ContainsKey("sellUnitLabel"))
                    record.sellUnitLabel = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("sellUnitLabel"), dataRecord, recordIndex, recordSetIndex, pageNumber);

                // isBaseUnit is read as a string and then reduced to one of two flag values.
                if (export.exportFieldMap.ContainsKey("isBaseUnit"))
                {
                    string isBaseUnit = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("isBaseUnit"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                    // Only an exact uppercase "Y" stays "Y". Null, "y", "Yes", "1" and "N" all
                    // become "N", so a mapped field never leaves other values in the record.
                    record.isBaseUnit = (isBaseUnit == "Y" ? "Y" : "N");
                }

                // The parent ID is copied verbatim; nothing checks that a sell unit with that key
                // exists in recordList.
                if (export.exportFieldMap.ContainsKey("keySellUnitParentID"))
                    record.keySellUnitParentID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keySellUnitParentID"), dataRecord, recordIndex, recordSetIndex, pageNumber);

                // Reached only for a non-blank key that differs from the previous row's key.
                recordList.Add(record);
                #endregion
            }

            // Updated on every call, including skipped repeats and blank keys. A blank row between
            // two equal keys resets the chain: for A, blank, A, both A rows are added.
            lastKeyRecordID = record.keySellUnitID;

            // Returns the record even when it was skipped, so a non-null result does not mean it
            // was added to recordList.
            return record;
        }

        #endregion RecordType SellUnit

    }
}
