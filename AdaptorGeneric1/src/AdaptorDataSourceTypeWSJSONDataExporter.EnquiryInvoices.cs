/*
 * Turns one JSON record from a web service response into a customer account enquiry invoice
 * record, copying only the fields that the export mapping lists and applying the request's
 * optional filters as it goes. Each filter is tested right after its own field is read. A record
 * that fails a filter makes the method return null, before the remaining fields are read and
 * before anything is added to the list. A record that passes is appended to the caller's list, and
 * its invoice key is written back through lastKeyRecordID. A record with a blank customer account
 * key skips the mapping and the list entirely, yet is still returned.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using EcommerceStandardsDocuments;
using System.Windows.Forms;

using ConnectorLibrary;
using AdaptorGeneric1;

namespace AdaptorGeneric1
{
    public partial class AdaptorDataSourceTypeWSJSONDataExporter
    {
        /// <summary>
        /// Called once per JSON record. export supplies exportFieldMap, which decides which fields
        /// are read, and getDataMappingSourceField, which gives the source for each field.
        /// recordIndex, recordSetIndex and pageNumber are passed unchanged to every field reader so
        /// it can locate the value in the current page and record set. requestParams carries the
        /// filter flags and their arguments. Returns null when a filter rejects the record;
        /// otherwise returns the record built here.
        /// </summary>
        public static ESDRecordCustomerAccountEnquiryInvoice addCustomerAccountEnquiryInvoiceRecordToList(AdaptorDataMapping export, JToken dataRecord, int recordNumber, int recordSetIndex, int recordIndex, int pageNumber, ref string lastKeyRecordID, ref string lastKeyRecordID2, ref string lastKeyRecordID3, List<ESDRecordCustomerAccountEnquiryInvoice> recordList, HashSet<string> uniqueKeyRecordIDList, JObject requestParams)
        {
            // A fresh record is made per call. Fields whose names are not in exportFieldMap keep
            // whatever values the type gives them by default, so the output depends on the mapping
            // as much as on the data.
            ESDRecordCustomerAccountEnquiryInvoice recordInvoice = new ESDRecordCustomerAccountEnquiryInvoice();

            // The customer account key is read without checking exportFieldMap, unlike every other
            // field, because the whole mapping block below is gated on it.
            recordInvoice.keyCustomerAccountID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyCustomerAccountID"), dataRecord, recordIndex, recordSetIndex, pageNumber);

            // With a blank or whitespace-only key, none of the filters run and nothing is added to
            // recordList. Execution falls straight through to the lastKeyRecordID assignment, and
            // the caller still gets a non-null record back, so a non-null return does not by
            // itself mean the record was listed.
            if (!String.IsNullOrWhiteSpace(recordInvoice.keyCustomerAccountID))
            {
                // The date filter sits inside this check. When invoiceDate is not mapped,
                // filterRecordsByDate has no effect and every record passes the date test.
                if (export.exportFieldMap.ContainsKey("invoiceDate"))
                {
                    // Dates are read as long values and compared as such against beginDate and
                    // endDate, so all three must use the same numeric date form.
                    recordInvoice.invoiceDate = UtilsDataParserWebServiceJSON.getRecordFieldValueLong(export.getDataMappingSourceField("invoiceDate"), dataRecord, recordIndex, recordSetIndex, pageNumber);

                    // Convert.ToBoolean on a missing key receives null and yields false, so a
                    // request that omits a flag simply leaves that filter off. The same holds for
                    // every flag below.
                    if (Convert.ToBoolean(requestParams["filterRecordsByDate"]))
                    {
                        // A missing beginDate or endDate converts to 0 in the same way. The final
                        // argument, true, is passed through to isDateWithinRange unchanged.
                        if (!AdaptorDataSourceTypeWSJSONDataExporter.isDateWithinRange(Convert.ToInt64(requestParams["beginDate"]), Convert.ToInt64(requestParams["endDate"]), recordInvoice.invoiceDate, true))
                        {
                            // Returning here skips the remaining fields, the list append and the
                            // lastKeyRecordID update. The caller's last key keeps the value it had
                            // before this call.
                            return null;
                        }
                    }
                }

                // keyInvoiceID is both the subject of the allow-list filter here and the value
                // later written to lastKeyRecordID.
                if (export.exportFieldMap.ContainsKey("keyInvoiceID"))
                {
                    // Read only when mapped. If keyInvoiceID is unmapped, the allow-list filter
                    // cannot run, and lastKeyRecordID later receives the field's default.
                    recordInvoice.keyInvoiceID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyInvoiceID"), dataRecord, recordIndex, recordSetIndex, pageNumber);

                    // When this flag is on, requestParams must hold allowedKeyRecordIDs as a JSON
                    // array, since it is cast and enumerated without a null check.
                    if (Convert.ToBoolean(requestParams["filterRecordsByKeyRecordID"]))
                    {
                        // Starts false, so the record is rejected unless the loop finds a match.
                        bool foundAllowedRecord = false;

                        // Linear scan of the allow list that stops at the first match. The cost
                        // grows with the list length for each record processed.
                        foreach (JToken allowedKeyRecordID in (JArray)requestParams["allowedKeyRecordIDs"])
                        {
                            // Each array element is cast to a string, and == compares string
                            // content exactly and case-sensitively, so "INV100" does not match
                            // "inv100".
                            if (recordInvoice.keyInvoiceID == (string)allowedKeyRecordID)
                            {
                                foundAllowedRecord = true;
                                break;
                            }
                        }

                        // No match rejects the record, and so does an empty allow list: an enabled
                        // filter with [] excludes every record.
                        if (!foundAllowedRecord)
                        {
                            return null;
                        }
                    }
                }

                // Read before referenceNumber because the reference number filter below tests
                // recordInvoice.referenceType, which must already be set. Moving this block after
                // that filter would make the comparison see the default value.
                if (export.exportFieldMap.ContainsKey("referenceType"))
                {
                    recordInvoice.referenceType = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("referenceType"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                // If referenceNumber is unmapped, the reference number filter never runs, whatever
                // its flag says.
                if (export.exportFieldMap.ContainsKey("referenceNumber"))
                {
                    recordInvoice.referenceNumber = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("referenceNumber"), dataRecord, recordIndex, recordSetIndex, pageNumber);

                    // filterRecordsByReferenceNumber and filterRecordsByOrderNumber share the same
                    // searchString. Both may be on, and a record must then pass each one that
                    // applies to it.
                    if (Convert.ToBoolean(requestParams["filterRecordsByReferenceNumber"]))
                    {
                        // The search applies only to records whose type is the invoice line type.
                        // Records of any other type, or records read without a referenceType
                        // mapping, pass this filter unchecked.
                        if (
                            (export.exportFieldMap.ContainsKey("referenceType"))
                                &&
                            (recordInvoice.referenceType == ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_INVOICE)
                               )
                        {
                            // Ordinal, case-sensitive substring match. A searchString of "10"
                            // keeps referenceNumber "INV-1002" and drops "INV-2002", and an empty
                            // searchString keeps every record.
                            if (!recordInvoice.referenceNumber.Contains(requestParams["searchString"].ToString()))
                            {
                                return null;
                            }
                        }
                    }
                }

                // Same gating as the other filters: when invoiceNumber is unmapped,
                // filterRecordsByOrderNumber is ignored.
                if (export.exportFieldMap.ContainsKey("invoiceNumber"))
                {
                    recordInvoice.invoiceNumber = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("invoiceNumber"), dataRecord, recordIndex, recordSetIndex, pageNumber);

                    // The filterRecordsByOrderNumber flag drives a test on invoiceNumber, against
                    // the same searchString. Unlike the reference number filter, it does not check
                    // referenceType.
                    if (Convert.ToBoolean(requestParams["filterRecordsByOrderNumber"]))
                    {
                        // Same case-sensitive substring rule as above: "10" keeps invoiceNumber
                        // "1105" and drops "2205".
                        if (!recordInvoice.invoiceNumber.Contains(requestParams["searchString"].ToString()))
                        {
                            return null;
                        }
                    }
                }

                // The balance filter can only run when balance is mapped. An unmapped balance
                // leaves every record passing.
                if (export.exportFieldMap.ContainsKey("balance"))
                {
                    // The extra 0.0m argument goes to the decimal reader here, as it does for
                    // every decimal field below.
                    recordInvoice.balance = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("balance"), dataRecord, recordIndex, 0.0m, recordSetIndex, pageNumber);

                    // This filter is independent of the search filters and can be combined with
                    // them; every enabled check must pass.
                    if (Convert.ToBoolean(requestParams["filterRecordsByBalance"]))
                    {
                        // Only strictly positive balances survive: 0.01 is kept, while 0.00 and
                        // -15.50 are dropped. A balance that comes back as 0.0m, the same value
                        // passed as the reader's extra argument, is dropped too.
                        if (recordInvoice.balance <= 0.0m)
                        {
                            return null;
                        }
                    }
                }

                // From here on, fields are copied without filters, each one only when its name is
                // in exportFieldMap. Their order does not matter, since none of them depends on
                // another.
                if (export.exportFieldMap.ContainsKey("invoiceID"))
                {
                    recordInvoice.invoiceID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("invoiceID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("referenceKeyID"))
                {
                    recordInvoice.referenceKeyID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("referenceKeyID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("customerAccountCode"))
                {
                    recordInvoice.customerAccountCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("customerAccountCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                // Billing address parts are read one field each and stored as given; nothing here
                // joins them or checks them.
                if (export.exportFieldMap.ContainsKey("billingAddress1"))
                {
                    recordInvoice.billingAddress1 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("billingAddress1"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("billingAddress2"))
                {
                    recordInvoice.billingAddress2 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("billingAddress2"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("billingAddress3"))
                {
                    recordInvoice.billingAddress3 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("billingAddress3"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("billingCountry"))
                {
                    recordInvoice.billingCountry = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("billingCountry"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("billingStateProvince"))
                {
                    recordInvoice.billingStateProvince = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("billingStateProvince"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("comment"))
                {
                    recordInvoice.comment = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("comment"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                // creationDate, dueDate and deliveredDate use the long reader like invoiceDate,
                // but they are never range-checked.
                if (export.exportFieldMap.ContainsKey("creationDate"))
                {
                    recordInvoice.creationDate = UtilsDataParserWebServiceJSON.getRecordFieldValueLong(export.getDataMappingSourceField("creationDate"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("dueDate"))
                {
                    recordInvoice.dueDate = UtilsDataParserWebServiceJSON.getRecordFieldValueLong(export.getDataMappingSourceField("dueDate"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("deliveredDate"))
                {
                    recordInvoice.deliveredDate = UtilsDataParserWebServiceJSON.getRecordFieldValueLong(export.getDataMappingSourceField("deliveredDate"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("currencyCode"))
                {
                    recordInvoice.currencyCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("currencyCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                // The delivery fields mirror the billing fields one for one. The two country code
                // fields are stored as read, with no check of their length or format.
                if (export.exportFieldMap.ContainsKey("deliveryAddress1"))
                {
                    recordInvoice.deliveryAddress1 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("deliveryAddress1"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("deliveryAddress2"))
                {
                    recordInvoice.deliveryAddress2 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("deliveryAddress2"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("deliveryAddress3"))
                {
                    recordInvoice.deliveryAddress3 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("deliveryAddress3"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("deliveryCountry"))
                {
                    recordInvoice.deliveryCountry = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("deliveryCountry"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("deliveryStateProvince"))
                {
                    recordInvoice.deliveryStateProvince = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("deliveryStateProvince"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("deliveryContact"))
                {
                    recordInvoice.deliveryContact = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("deliveryContact"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("deliveryOrgName"))
                {
                    recordInvoice.deliveryOrgName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("deliveryOrgName"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("deliveryCountryCodeISO2"))
                {
                    recordInvoice.deliveryCountryCodeISO2 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("deliveryCountryCodeISO2"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("deliveryCountryCodeISO3"))
                {
                    recordInvoice.deliveryCountryCodeISO3 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("deliveryCountryCodeISO3"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("deliveryPostcode"))
                {
                    recordInvoice.deliveryPostcode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("deliveryPostcode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("deliveryPurchaseOrderCode"))
                {
                    recordInvoice.deliveryPurchaseOrderCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("deliveryPurchaseOrderCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("billingContact"))
                {
                    recordInvoice.billingContact = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("billingContact"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("billingOrgName"))
                {
                    recordInvoice.billingOrgName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("billingOrgName"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("billingCountryCodeISO2"))
                {
                    recordInvoice.billingCountryCodeISO2 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("billingCountryCodeISO2"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("billingCountryCodeISO3"))
                {
                    recordInvoice.billingCountryCodeISO3 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("billingCountryCodeISO3"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("billingPostcode"))
                {
                    recordInvoice.billingPostcode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("billingPostcode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                // expectedDeliveryDate is another long date value with no filter applied.
                if (export.exportFieldMap.ContainsKey("expectedDeliveryDate"))
                {
                    recordInvoice.expectedDeliveryDate = UtilsDataParserWebServiceJSON.getRecordFieldValueLong(export.getDataMappingSourceField("expectedDeliveryDate"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                // The freight fields are plain strings copied as read; none of them is required
                // for the record to be listed.
                if (export.exportFieldMap.ContainsKey("freightCarrierCode"))
                {
                    recordInvoice.freightCarrierCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("freightCarrierCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("freightCarrierName"))
                {
                    recordInvoice.freightCarrierName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("freightCarrierName"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("freightSystemRefCode"))
                {
                    recordInvoice.freightSystemRefCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("freightSystemRefCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("freightCarrierConsignCode"))
                {
                    recordInvoice.freightCarrierConsignCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("freightCarrierConsignCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("freightCarrierTrackingCode"))
                {
                    recordInvoice.freightCarrierTrackingCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("freightCarrierTrackingCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("freightCarrierServiceCode"))
                {
                    recordInvoice.freightCarrierServiceCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("freightCarrierServiceCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("freightCarrierAccountCode"))
                {
                    recordInvoice.freightCarrierAccountCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("freightCarrierAccountCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("description"))
                {
                    recordInvoice.description = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("description"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("customerReference"))
                {
                    recordInvoice.customerReference = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("customerReference"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("language"))
                {
                    recordInvoice.language = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("language"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                // locationCode, keyLocationID, locationLabel and locationType are copied
                // independently; nothing here ties the key to the code or the label.
                if (export.exportFieldMap.ContainsKey("locationCode"))
                {
                    recordInvoice.locationCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("locationCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("keyLocationID"))
                {
                    recordInvoice.keyLocationID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyLocationID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("locationLabel"))
                {
                    recordInvoice.locationLabel = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("locationLabel"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("locationType"))
                {
                    recordInvoice.locationType = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("locationType"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("salesRepCode"))
                {
                    recordInvoice.salesRepCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("salesRepCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("salesRepName"))
                {
                    recordInvoice.salesRepName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("salesRepName"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                // taxNumber and taxLabel are read as strings, while taxRate below is read as a
                // decimal.
                if (export.exportFieldMap.ContainsKey("taxNumber"))
                {
                    recordInvoice.taxNumber = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("taxNumber"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("taxLabel"))
                {
                    recordInvoice.taxLabel = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("taxLabel"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                // Every amount from here down uses the decimal reader with the same 0.0m argument
                // as balance. None of them is recomputed or checked against another, so
                // totalIncTax is not derived from totalExTax plus totalTax here.
                if (export.exportFieldMap.ContainsKey("taxRate"))
                {
                    recordInvoice.taxRate = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("taxRate"), dataRecord, recordIndex, 0.0m, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("totalDiscountsExTax"))
                {
                    recordInvoice.totalDiscountsExTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalDiscountsExTax"), dataRecord, recordIndex, 0.0m, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("totalDiscountsIncTax"))
                {
                    recordInvoice.totalDiscountsIncTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalDiscountsIncTax"), dataRecord, recordIndex, 0.0m, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("totalExTax"))
                {
                    recordInvoice.totalExTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalExTax"), dataRecord, recordIndex, 0.0m, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("totalExtraChargesExTax"))
                {
                    recordInvoice.totalExtraChargesExTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalExtraChargesExTax"), dataRecord, recordIndex, 0.0m, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("totalExtraChargesIncTax"))
                {
                    recordInvoice.totalExtraChargesIncTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalExtraChargesIncTax"), dataRecord, recordIndex, 0.0m, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("totalFreightExTax"))
                {
                    recordInvoice.totalFreightExTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalFreightExTax"), dataRecord, recordIndex, 0.0m, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("totalFreightIncTax"))
                {
                    recordInvoice.totalFreightIncTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalFreightIncTax"), dataRecord, recordIndex, 0.0m, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("totalIncTax"))
                {
                    recordInvoice.totalIncTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalIncTax"), dataRecord, recordIndex, 0.0m, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("totalLeviesExTax"))
                {
                    recordInvoice.totalLeviesExTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalLeviesExTax"), dataRecord, recordIndex, 0.0m, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("totalLeviesIncTax"))
                {
                    recordInvoice.totalLeviesIncTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalLeviesIncTax"), dataRecord, recordIndex, 0.0m, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("totalPaid"))
                {
                    recordInvoice.totalPaid = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalPaid"), dataRecord, recordIndex, 0.0m, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("totalQuantity"))
                {
                    recordInvoice.totalQuantity = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalQuantity"), dataRecord, recordIndex, 0.0m, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("totalTax"))
                {
                    recordInvoice.totalTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalTax"), dataRecord, recordIndex, 0.0m, recordSetIndex, pageNumber);
                }

                // The append happens only after every filter has passed, so recordList holds just
                // the accepted records, in the order this method is called.
                recordList.Add(recordInvoice);
            }

            // Runs both for listed records and for blank-account records. In the blank case
            // keyInvoiceID was never read here, so the caller's last key is overwritten with the
            // record's unread default.
            lastKeyRecordID = recordInvoice.keyInvoiceID;

            // Callers can detect a rejected record by a null result. A non-null result may still
            // be unlisted, as the blank-account case shows.
            return recordInvoice;
        }
    }

}
