/*
 * Turns one JSON data record into either a back-order or a payment record for a customer account
 * enquiry, using the export's field map to decide which fields to read. Each builder first reads
 * the customer account ID and does nothing more with the row when that ID is blank. Each optional
 * field is copied only when its name is in exportFieldMap. Request parameters then act as filters
 * that reject the row by returning null before it is added. A row that passes every filter is
 * appended to the caller's list, and its key ID is handed back through the ref lastKeyRecordID.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

using EcommerceStandardsDocuments;

using ConnectorLibrary;
using static ConnectorLibrary.UtilsDataParserWebServiceJSON;

namespace AdaptorGeneric1
{
    public partial class AdaptorDataSourceTypeWSJSONDataExporter
    {
        #region Enquiry : Customer Account - Back Order Record

        /// <summary>
        /// Returns null when a request filter rejects the row, and in that case nothing is added to
        /// recordList and lastKeyRecordID keeps its earlier value. When keyCustomerAccountID is
        /// non-blank and every filter passes, the record is both appended and returned. When the
        /// account ID is blank the new record is still returned but never appended, so a caller
        /// that only tests for null will receive a record that is missing from the list.
        /// </summary>
        public static ESDRecordCustomerAccountEnquiryBackOrder addCustomerAccountEnquiryBackOrderRecordToList(
            AdaptorDataMapping export, JToken dataRecord, int recordNumber, int recordSetIndex, int recordIndex, int pageNumber,
            ref string lastKeyRecordID, ref string lastKeyRecordID2, ref string lastKeyRecordID3, List<ESDRecordCustomerAccountEnquiryBackOrder> recordList,
            HashSet<string> uniqueKeyRecordIDList,
            JObject requestParams
            )
        {
            // Every later assignment sits behind a field-map check, so any field not mapped in
            // export keeps whatever value the record type starts with.
            ESDRecordCustomerAccountEnquiryBackOrder rec = new ESDRecordCustomerAccountEnquiryBackOrder();

            // This is the only field read without a ContainsKey guard, and its value alone decides
            // whether any other field is loaded or any filter runs.
            rec.keyCustomerAccountID = getRecordFieldValueString(export.getDataMappingSourceField("keyCustomerAccountID"), dataRecord, recordIndex, recordSetIndex, pageNumber); //Required Field

            // Whitespace-only counts as blank, so an account ID of "   " skips loading and
            // filtering entirely and the row never reaches recordList.
            if (!string.IsNullOrWhiteSpace(rec.keyCustomerAccountID))
            {
                //Conditional Load based on Request parameter - but may not be set
                if (export.exportFieldMap.ContainsKey("backOrderDate"))
                {
                    // The date filter below lives inside this mapping check, so when backOrderDate
                    // is not mapped, filterRecordsByDate has no effect on the row.
                    rec.backOrderDate = getRecordFieldValueLong(export.getDataMappingSourceField("backOrderDate"), dataRecord, recordIndex, recordSetIndex, pageNumber);

                    //Validate - may be required IF filter on Dates
                    if (Convert.ToBoolean(requestParams["filterRecordsByDate"]))
                    {
                        // A missing flag key yields a null token, which Convert.ToBoolean turns
                        // into false, so absent flags here and below leave rows unfiltered. A
                        // missing beginDate or endDate converts to 0 in the same way. The range
                        // rule itself, including what the final true argument selects, belongs to
                        // isDateWithinRange.
                        if (!isDateWithinRange(Convert.ToInt64(requestParams["beginDate"]), Convert.ToInt64(requestParams["endDate"]), rec.backOrderDate, true))
                            return null;
                    }
                }

                // Key filtering also depends on the mapping: with no keyBackOrderID mapping,
                // filterRecordsByKeyRecordID is ignored.
                if (export.exportFieldMap.ContainsKey("keyBackOrderID"))
                {
                    // This value is also what gets copied into lastKeyRecordID at the end of the
                    // method.
                    rec.keyBackOrderID = getRecordFieldValueString(export.getDataMappingSourceField("keyBackOrderID"), dataRecord, recordIndex, recordSetIndex, pageNumber);

                    //Validate - may not be required in certain cases - but usually to identify records
                    if (Convert.ToBoolean(requestParams["filterRecordsByKeyRecordID"]))
                    {   //Only let the Record through if the BackOrderID is found otherwise return null
                        // found starts false, so an empty allowedKeyRecordIDs array rejects every
                        // row while key filtering is on.
                        bool found = false;
                        // The foreach casts each array element to string. When the flag is true
                        // the array has to exist, because a missing key casts to null and the loop
                        // cannot enumerate it. The == test is ordinal and case-sensitive: an
                        // allowed ID "BO100" keeps "BO100" but rejects "bo100".
                        foreach (string backOrderID in (JArray)requestParams["allowedKeyRecordIDs"])
                        {
                            if (rec.keyBackOrderID == backOrderID)
                            {
                                found = true;
                                // Stopping at the first match means duplicate entries in the
                                // allowed list change nothing.
                                break;
                            }
                        }
                        //If not a valid Back Order ID for this request
                        if (!found)
                            return null;
                    }
                }

                //Conditional Load based on Request parameter - but may not be set
                if (export.exportFieldMap.ContainsKey("referenceType"))
                {   //Backorder records - can be linked to other document types - that need to be common across documents
                    // referenceType has to be loaded before the referenceNumber block, because the
                    // invoice check there reads it. If this block were moved below, that check
                    // would compare against an unloaded value.
                    rec.referenceType = getRecordFieldValueString(export.getDataMappingSourceField("referenceType"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                //Conditional Load based on Request parameter - but may not be set
                if (export.exportFieldMap.ContainsKey("referenceNumber"))
                {   //Backorder records - can be linked to other document types - that need to be common across documents
                    // The reference number is stored whether or not filtering is requested, and
                    // the filter below only decides whether the row survives.
                    rec.referenceNumber = getRecordFieldValueString(export.getDataMappingSourceField("referenceNumber"), dataRecord, recordIndex, recordSetIndex, pageNumber);

                    //Validate - may be required IF filter on Reference Number
                    if (Convert.ToBoolean(requestParams["filterRecordsByReferenceNumber"]))
                    {
                        // When referenceType is not mapped, filterRecordsByReferenceNumber has no
                        // effect even though referenceNumber was loaded.
                        if (export.exportFieldMap.ContainsKey("referenceType"))
                        {   //Only apply Filter by Reference Number for some Record Line Types 
                            // Only rows whose referenceType exactly equals the invoice line-type
                            // constant are filtered, and rows of every other type pass untouched.
                            if (rec.referenceType == ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_INVOICE)
                            {
                                // This is an ordinal, case-sensitive substring test. With
                                // referenceNumber "INV-10023", a searchString of "1002" keeps the
                                // row and "1003" returns null. An empty searchString matches every
                                // value. A missing searchString key leaves ToString with nothing
                                // to call on, so the key has to be present whenever this flag is
                                // set.
                                if (!rec.referenceNumber.Contains(requestParams["searchString"].ToString()))
                                    return null;
                            }
                        }
                    }
                }

                //Conditional Load based on Request parameter - but may not be set
                if (export.exportFieldMap.ContainsKey("backOrderNumber"))
                {
                    // The order number is stored first and filtered afterwards, just as the
                    // reference number is.
                    rec.backOrderNumber = getRecordFieldValueString(export.getDataMappingSourceField("backOrderNumber"), dataRecord, recordIndex, recordSetIndex, pageNumber);

                    //Validate - may be required IF filter on Order Numbers
                    if (Convert.ToBoolean(requestParams["filterRecordsByOrderNumber"]))
                    {
                        // This check uses the same searchString as the reference-number filter. If
                        // both flags are set for an invoice row, both values must contain it:
                        // "BO-77" and "INV-77" both pass for "77", but "BO-78" fails.
                        if (!rec.backOrderNumber.Contains(requestParams["searchString"].ToString()))
                            return null;
                    }
                }

                //Conditional Load based on Request parameter - but may not be set
                if (export.exportFieldMap.ContainsKey("balance"))
                {
                    // decimal.Zero is passed to the decimal getter as its default argument, and
                    // every decimal field in this file passes the same value.
                    rec.balance = getRecordFieldValueDecimal(export.getDataMappingSourceField("balance"), dataRecord, recordIndex, decimal.Zero, recordSetIndex, pageNumber);

                    //Validate - may be required IF filter on Balance
                    if (Convert.ToBoolean(requestParams["filterRecordsByBalance"]))
                    {
                        // Only strictly positive balances survive. A balance of 0.00 or -12.50
                        // returns null, while 0.01 is kept.
                        if (rec.balance <= decimal.Zero)
                            return null;
                    }
                }

                // From here down to the totals there are only plain copies with no filters. They
                // are reached only after every filter has passed, so a rejected row never reads
                // them.
                if (export.exportFieldMap.ContainsKey("backOrderID"))
                {   //Backorder records - can be linked to other document types - that need to be common across documents
                    rec.backOrderID = getRecordFieldValueString(export.getDataMappingSourceField("backOrderID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("referenceKeyID"))
                {   //Backorder records - can be linked to other document types - that need to be common across documents
                    rec.referenceKeyID = getRecordFieldValueString(export.getDataMappingSourceField("referenceKeyID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("customerAccountCode"))
                {
                    rec.customerAccountCode = getRecordFieldValueString(export.getDataMappingSourceField("customerAccountCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("billingAddress1"))
                {
                    rec.billingAddress1 = getRecordFieldValueString(export.getDataMappingSourceField("billingAddress1"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("billingAddress2"))
                {
                    rec.billingAddress2 = getRecordFieldValueString(export.getDataMappingSourceField("billingAddress2"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("billingAddress3"))
                {
                    rec.billingAddress3 = getRecordFieldValueString(export.getDataMappingSourceField("billingAddress3"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("billingCountry"))
                {
                    rec.billingCountry = getRecordFieldValueString(export.getDataMappingSourceField("billingCountry"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("billingStateProvince"))
                {
                    rec.billingStateProvince = getRecordFieldValueString(export.getDataMappingSourceField("billingStateProvince"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("comment"))
                {
                    rec.comment = getRecordFieldValueString(export.getDataMappingSourceField("comment"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("creationDate"))
                {
                    // creationDate and dueDate use the same long getter as backOrderDate, but no
                    // date filter is ever applied to them.
                    rec.creationDate = getRecordFieldValueLong(export.getDataMappingSourceField("creationDate"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("dueDate"))
                {
                    rec.dueDate = getRecordFieldValueLong(export.getDataMappingSourceField("dueDate"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("currencyCode"))
                {
                    rec.currencyCode = getRecordFieldValueString(export.getDataMappingSourceField("currencyCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("deliveryAddress1"))
                {
                    rec.deliveryAddress1 = getRecordFieldValueString(export.getDataMappingSourceField("deliveryAddress1"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("deliveryAddress2"))
                {
                    rec.deliveryAddress2 = getRecordFieldValueString(export.getDataMappingSourceField("deliveryAddress2"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("deliveryAddress3"))
                {
                    rec.deliveryAddress3 = getRecordFieldValueString(export.getDataMappingSourceField("deliveryAddress3"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("deliveryCountry"))
                {
                    rec.deliveryCountry = getRecordFieldValueString(export.getDataMappingSourceField("deliveryCountry"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("deliveryStateProvince"))
                {
                    rec.deliveryStateProvince = getRecordFieldValueString(export.getDataMappingSourceField("deliveryStateProvince"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("deliveryContact"))
                {
                    rec.deliveryContact = getRecordFieldValueString(export.getDataMappingSourceField("deliveryContact"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("deliveryOrgName"))
                {
                    rec.deliveryOrgName = getRecordFieldValueString(export.getDataMappingSourceField("deliveryOrgName"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("deliveryCountryCodeISO2"))
                {
                    rec.deliveryCountryCodeISO2 = getRecordFieldValueString(export.getDataMappingSourceField("deliveryCountryCodeISO2"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("deliveryCountryCodeISO3"))
                {
                    rec.deliveryCountryCodeISO3 = getRecordFieldValueString(export.getDataMappingSourceField("deliveryCountryCodeISO3"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("deliveryPostcode"))
                {
                    rec.deliveryPostcode = getRecordFieldValueString(export.getDataMappingSourceField("deliveryPostcode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("deliveryPurchaseOrderCode"))
                {
                    rec.deliveryPurchaseOrderCode = getRecordFieldValueString(export.getDataMappingSourceField("deliveryPurchaseOrderCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("billingContact"))
                {
                    rec.billingContact = getRecordFieldValueString(export.getDataMappingSourceField("billingContact"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("billingOrgName"))
                {
                    rec.billingOrgName = getRecordFieldValueString(export.getDataMappingSourceField("billingOrgName"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("billingCountryCodeISO2"))
                {
                    rec.billingCountryCodeISO2 = getRecordFieldValueString(export.getDataMappingSourceField("billingCountryCodeISO2"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("billingCountryCodeISO3"))
                {
                    rec.billingCountryCodeISO3 = getRecordFieldValueString(export.getDataMappingSourceField("billingCountryCodeISO3"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("billingPostcode"))
                {
                    rec.billingPostcode = getRecordFieldValueString(export.getDataMappingSourceField("billingPostcode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("description"))
                {
                    rec.description = getRecordFieldValueString(export.getDataMappingSourceField("description"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("customerReference"))
                {
                    rec.customerReference = getRecordFieldValueString(export.getDataMappingSourceField("customerReference"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("language"))
                {
                    rec.language = getRecordFieldValueString(export.getDataMappingSourceField("language"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("locationCode"))
                {
                    rec.locationCode = getRecordFieldValueString(export.getDataMappingSourceField("locationCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("keyLocationID"))
                {
                    rec.keyLocationID = getRecordFieldValueString(export.getDataMappingSourceField("keyLocationID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("locationLabel"))
                {
                    rec.locationLabel = getRecordFieldValueString(export.getDataMappingSourceField("locationLabel"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("locationType"))
                {
                    rec.locationType = getRecordFieldValueString(export.getDataMappingSourceField("locationType"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("salesRepCode"))
                {
                    rec.salesRepCode = getRecordFieldValueString(export.getDataMappingSourceField("salesRepCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("salesRepName"))
                {
                    rec.salesRepName = getRecordFieldValueString(export.getDataMappingSourceField("salesRepName"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("taxNumber"))
                {
                    rec.taxNumber = getRecordFieldValueString(export.getDataMappingSourceField("taxNumber"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("taxLabel"))
                {
                    rec.taxLabel = getRecordFieldValueString(export.getDataMappingSourceField("taxLabel"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("taxRate"))
                {
                    // The monetary and quantity totals below are copied as read, and nothing here
                    // checks them against each other.
                    rec.taxRate = getRecordFieldValueDecimal(export.getDataMappingSourceField("taxRate"), dataRecord, recordIndex, decimal.Zero, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("totalDiscountsExTax"))
                {
                    rec.totalDiscountsExTax = getRecordFieldValueDecimal(export.getDataMappingSourceField("totalDiscountsExTax"), dataRecord, recordIndex, decimal.Zero, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("totalDiscountsIncTax"))
                {
                    rec.totalDiscountsIncTax = getRecordFieldValueDecimal(export.getDataMappingSourceField("totalDiscountsIncTax"), dataRecord, recordIndex, decimal.Zero, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("totalExTax"))
                {
                    rec.totalExTax = getRecordFieldValueDecimal(export.getDataMappingSourceField("totalExTax"), dataRecord, recordIndex, decimal.Zero, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("totalExtraChargesExTax"))
                {
                    rec.totalExtraChargesExTax = getRecordFieldValueDecimal(export.getDataMappingSourceField("totalExtraChargesExTax"), dataRecord, recordIndex, decimal.Zero, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("totalExtraChargesIncTax"))
                {
                    rec.totalExtraChargesIncTax = getRecordFieldValueDecimal(export.getDataMappingSourceField("totalExtraChargesIncTax"), dataRecord, recordIndex, decimal.Zero, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("totalFreightExTax"))
                {
                    rec.totalFreightExTax = getRecordFieldValueDecimal(export.getDataMappingSourceField("totalFreightExTax"), dataRecord, recordIndex, decimal.Zero, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("totalFreightIncTax"))
                {
                    rec.totalFreightIncTax = getRecordFieldValueDecimal(export.getDataMappingSourceField("totalFreightIncTax"), dataRecord, recordIndex, decimal.Zero, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("totalIncTax"))
                {
                    rec.totalIncTax = getRecordFieldValueDecimal(export.getDataMappingSourceField("totalIncTax"), dataRecord, recordIndex, decimal.Zero, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("totalLeviesExTax"))
                {
                    rec.totalLeviesExTax = getRecordFieldValueDecimal(export.getDataMappingSourceField("totalLeviesExTax"), dataRecord, recordIndex, decimal.Zero, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("totalLeviesIncTax"))
                {
                    rec.totalLeviesIncTax = getRecordFieldValueDecimal(export.getDataMappingSourceField("totalLeviesIncTax"), dataRecord, recordIndex, decimal.Zero, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("totalPaid"))
                {
                    rec.totalPaid = getRecordFieldValueDecimal(export.getDataMappingSourceField("totalPaid"), dataRecord, recordIndex, decimal.Zero, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("totalQuantity"))
                {
                    rec.totalQuantity = getRecordFieldValueDecimal(export.getDataMappingSourceField("totalQuantity"), dataRecord, recordIndex, decimal.Zero, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("totalTax"))
                {
                    rec.totalTax = getRecordFieldValueDecimal(export.getDataMappingSourceField("totalTax"), dataRecord, recordIndex, decimal.Zero, recordSetIndex, pageNumber);
                }

                // This is the only place the record joins the list, after every filter has passed.
                // An early return of null therefore means the row is absent from recordList.
                recordList.Add(rec);
            }

            // The ref parameter lets the caller see the key of the last record processed. This
            // line also runs for blank-account rows, where keyBackOrderID was never loaded and so
            // carries the fresh record's initial value.
            lastKeyRecordID = rec.keyBackOrderID;

            // The returned object is the same instance that was added to recordList, so any change
            // the caller makes to it also shows in the list.
            return rec;
        }

        #endregion

        #region Enquiry : Customer Account -  Payment Record

        /// <summary>
        /// Follows the same steps as the back-order builder, but it is keyed on keyPaymentID,
        /// filters by paymentDate and paymentNumber, and has no balance filter. It returns null for
        /// a rejected row, and returns an unappended record when the account ID is blank.
        /// </summary>
        public static ESDRecordCustomerAccountEnquiryPayment addCustomerAccountEnquiryPaymentRecordToList(
            AdaptorDataMapping export, JToken dataRecord, int recordNumber, int recordSetIndex, int recordIndex, int pageNumber,
            ref string lastKeyRecordID, ref string lastKeyRecordID2, ref string lastKeyRecordID3, List<ESDRecordCustomerAccountEnquiryPayment> recordList,
            HashSet<string> uniqueKeyRecordIDList,
            JObject requestParams
            )
        {
            // Unmapped fields keep the record type's initial values, because each assignment below
            // depends on a ContainsKey check.
            ESDRecordCustomerAccountEnquiryPayment rec = new ESDRecordCustomerAccountEnquiryPayment();

            // As in the back-order builder, this unguarded read decides whether anything else in
            // the method runs.
            rec.keyCustomerAccountID = getRecordFieldValueString(export.getDataMappingSourceField("keyCustomerAccountID"), dataRecord, recordIndex, recordSetIndex, pageNumber); //Required Field

            // A blank or whitespace account ID skips every filter, so such rows can never be
            // rejected with null, and they are never appended either.
            if (!string.IsNullOrWhiteSpace(rec.keyCustomerAccountID))
            {
                //Conditional Load based on Request parameter - but may not be set
                if (export.exportFieldMap.ContainsKey("paymentDate"))
                {
                    // Without a paymentDate mapping the date filter cannot run, even when
                    // filterRecordsByDate is true.
                    rec.paymentDate = getRecordFieldValueLong(export.getDataMappingSourceField("paymentDate"), dataRecord, recordIndex, recordSetIndex, pageNumber);

                    //Validate - may be required IF filter on Dates
                    if (Convert.ToBoolean(requestParams["filterRecordsByDate"]))
                    {
                        // Absent flags convert to false and absent bounds to 0. The range test and
                        // the meaning of its last argument are left to isDateWithinRange, the same
                        // call the back-order builder makes.
                        if (!isDateWithinRange(Convert.ToInt64(requestParams["beginDate"]), Convert.ToInt64(requestParams["endDate"]), rec.paymentDate, true))
                            return null;
                    }
                }

                // With keyPaymentID unmapped, filterRecordsByKeyRecordID is ignored for payment
                // rows.
                if (export.exportFieldMap.ContainsKey("keyPaymentID"))
                {
                    // keyPaymentID is read here and later copied into lastKeyRecordID.
                    rec.keyPaymentID = getRecordFieldValueString(export.getDataMappingSourceField("keyPaymentID"), dataRecord, recordIndex, recordSetIndex, pageNumber);

                    //Validate - may not be required in certain cases - but usually to identify records
                    if (Convert.ToBoolean(requestParams["filterRecordsByKeyRecordID"]))
                    {   //Only let the Record through if the PaymentID is found otherwise return null
                        // Because found starts false, an empty allowed list rejects every payment
                        // row while this filter is on.
                        bool found = false;
                        // Each element is cast to string and compared with case-sensitive ==.
                        // allowedKeyRecordIDs must be present when the flag is true, because a
                        // null array cannot be enumerated.
                        foreach (string paymentID in (JArray)requestParams["allowedKeyRecordIDs"])
                        {
                            if (rec.keyPaymentID == paymentID)
                            {
                                found = true;
                                // The first match ends the search, so the position and any repeats
                                // of an ID in the list do not matter.
                                break;
                            }
                        }
                        //If not a valid Payment ID for this request
                        if (!found)
                            return null;
                    }
                }

                //Conditional Load based on Request parameter - but may not be set
                if (export.exportFieldMap.ContainsKey("referenceType"))
                {   //Payment records - can be linked to other document types - that need to be common across documents
                    // This has to come before the referenceNumber block, whose invoice test reads
                    // referenceType.
                    rec.referenceType = getRecordFieldValueString(export.getDataMappingSourceField("referenceType"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                //Conditional Load based on Request parameter - but may not be set
                if (export.exportFieldMap.ContainsKey("referenceNumber"))
                {   //Payment records - can be linked to other document types - that need to be common across documents
                    rec.referenceNumber = getRecordFieldValueString(export.getDataMappingSourceField("referenceNumber"), dataRecord, recordIndex, recordSetIndex, pageNumber);

                    //Validate - may be required IF filter on Reference Number
                    if (Convert.ToBoolean(requestParams["filterRecordsByReferenceNumber"]))
                    {
                        // The reference-number filter needs a referenceType mapping, and without
                        // one the flag does nothing for payments.
                        if (export.exportFieldMap.ContainsKey("referenceType"))
                        {   //Only apply Filter by Reference Number for some Record Line Types 
                            // Payments whose referenceType is not the invoice constant skip the
                            // substring test and stay in the result.
                            if (rec.referenceType == ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_INVOICE)
                            {
                                // This is an ordinal, case-sensitive substring match. With
                                // referenceNumber "INV-500", a searchString of "50" keeps the row,
                                // "INV-600" rejects it, and an empty string keeps every row.
                                if (!rec.referenceNumber.Contains(requestParams["searchString"].ToString()))
                                    return null;
                            }
                        }
                    }
                }

                //Conditional Load based on Request parameter - but may not be set
                if (export.exportFieldMap.ContainsKey("paymentNumber"))
                {
                    // The payment number is stored before it is filtered, so a row that passes the
                    // filter keeps it.
                    rec.paymentNumber = getRecordFieldValueString(export.getDataMappingSourceField("paymentNumber"), dataRecord, recordIndex, recordSetIndex, pageNumber);

                    //Validate - may be required IF filter on Payment Numbers
                    if (Convert.ToBoolean(requestParams["filterRecordsByOrderNumber"]))
                    {
                        // Payment numbers are filtered by the filterRecordsByOrderNumber flag, the
                        // same flag name the back-order builder uses for backOrderNumber, and they
                        // are matched against the same searchString. "PAY-1200" passes for "1200"
                        // and fails for "1201".
                        if (!rec.paymentNumber.Contains(requestParams["searchString"].ToString()))
                            return null;
                    }
                }

                // Unlike keyPaymentID, paymentID is never filtered and is never copied into
                // lastKeyRecordID.
                if (export.exportFieldMap.ContainsKey("paymentID"))
                {   //Payment records - can be linked to other document types - that need to be common across documents
                    rec.paymentID = getRecordFieldValueString(export.getDataMappingSourceField("paymentID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("referenceKeyID"))
                {   //Payment records - can be linked to other document types - that need to be common across documents
                    rec.referenceKeyID = getRecordFieldValueString(export.getDataMappingSourceField("referenceKeyID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("customerAccountCode"))
                {
                    rec.customerAccountCode = getRecordFieldValueString(export.getDataMappingSourceField("customerAccountCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("comment"))
                {
                    rec.comment = getRecordFieldValueString(export.getDataMappingSourceField("comment"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("creationDate"))
                {
                    // creationDate is read with the long getter but, unlike paymentDate, is not
                    // range-checked.
                    rec.creationDate = getRecordFieldValueLong(export.getDataMappingSourceField("creationDate"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("currencyCode"))
                {
                    rec.currencyCode = getRecordFieldValueString(export.getDataMappingSourceField("currencyCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("description"))
                {
                    rec.description = getRecordFieldValueString(export.getDataMappingSourceField("description"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("language"))
                {
                    rec.language = getRecordFieldValueString(export.getDataMappingSourceField("language"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                
                if (export.exportFieldMap.ContainsKey("customerReference"))
                {
                    rec.customerReference = getRecordFieldValueString(export.getDataMappingSourceField("customerReference"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("totalAmount"))
                {
                    // totalAmount is taken as read, with no sign or range check, so zero or
                    // negative payments are kept.
                    rec.totalAmount = getRecordFieldValueDecimal(export.getDataMappingSourceField("totalAmount"), dataRecord, recordIndex, decimal.Zero, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("totalSurchargeItems"))
                {
                    // A count of surcharge items is read with the int getter, which takes no
                    // default argument, unlike the decimal fields around it.
                    rec.totalSurchargeItems = getRecordFieldValueInt(export.getDataMappingSourceField("totalSurchargeItems"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("totalSurchargeIncTax"))
                {
                    // This and the following surcharge totals are plain copies, and nothing
                    // compares them with totalAmount.
                    rec.totalSurchargeIncTax = getRecordFieldValueDecimal(export.getDataMappingSourceField("totalSurchargeIncTax"), dataRecord, recordIndex, decimal.Zero, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("totalSurchargeTax"))
                {
                    rec.totalSurchargeTax = getRecordFieldValueDecimal(export.getDataMappingSourceField("totalSurchargeTax"), dataRecord, recordIndex, decimal.Zero, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("totalSurchargeTax"))
                {
                    rec.totalSurchargeTax = getRecordFieldValueDecimal(export.getDataMappingSourceField("totalSurchargeTax"), dataRecord, recordIndex, decimal.Zero, recordSetIndex, pageNumber);
                }

                // Only rows that reach this point are appended, and an earlier return of null
                // leaves recordList unchanged.
                recordList.Add(rec);
            }

            // This also runs for blank-account rows, where keyPaymentID was never loaded and so
            // holds the fresh record's initial value. The caller reads the result through the ref
            // parameter.
            lastKeyRecordID = rec.keyPaymentID;

            // The returned reference is the same instance that was added to recordList, so later
            // edits by the caller also show in the list.
            return rec;
        }

        #endregion

    }
}
