/*
 * Builds customer account enquiry data from a JSON web service: one method turns a single JSON
 * record into a quote record, and the other produces the invoice line report. The quote method
 * reads each field only when the export mapping names it, and applies optional filters whose
 * switches and values come from requestParams. It returns null for a record that a filter rejects,
 * so that record is never added to the caller's list. The report method fills request values into
 * four templates (URI, SQL statement, post body and headers). It passes them to requestRecordData
 * with addCustomerAccountEnquiryInvoiceLineRecordToList as the per-record callback, and copies the
 * collected lines into the result document only when that request reports success.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;
using System.Web;
using ConnectorLibrary;
using EcommerceStandardsDocuments;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;
using Newtonsoft.Json.Linq;

namespace AdaptorGeneric1
{
    public partial class AdaptorDataSourceTypeWSJSONDataExporter
    {
        //// DOCUMENT: Customer Account Enquiry Quote

        public static ESDRecordCustomerAccountEnquiryQuote addCustomerAccountEnquiryQuoteRecordToList(AdaptorDataMapping export, JToken dataRecord, int recordNumber, int recordSetIndex, int recordIndex, int pageNumber, ref string lastKeyRecordID, ref string lastKeyRecordID2, ref string lastKeyRecordID3, List<ESDRecordCustomerAccountEnquiryQuote> recordList, HashSet<string> uniqueKeyRecordIDList, JObject requestParams)
        {
            // The record is created before the key check, so a record with a blank account key is
            // still returned to the caller even though it is never added to recordList.
            ESDRecordCustomerAccountEnquiryQuote record = new ESDRecordCustomerAccountEnquiryQuote();
            // The account key is read without checking exportFieldMap, unlike every other field
            // below, because the rest of the mapping depends on it.
            record.keyCustomerAccountID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyCustomerAccountID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            // A blank or whitespace key skips all field mapping and filtering, and skips the list
            // insert. Execution then falls through to the lastKeyRecordID assignment with
            // keyQuoteID never read from the data.
            if (!string.IsNullOrWhiteSpace(record.keyCustomerAccountID))
            {
                // Each field is read only when exportFieldMap contains it, so an unmapped field
                // keeps the value the new record starts with. A filter tied to an unmapped field
                // never runs, even if its flag is set in requestParams.
                if (export.exportFieldMap.ContainsKey("quoteDate"))
                {
                    // Dates are read as long values, the same type compared against beginDate and
                    // endDate below.
                    record.quoteDate = UtilsDataParserWebServiceJSON.getRecordFieldValueLong(export.getDataMappingSourceField("quoteDate"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                    //// FILTER CHECK: Date Range
                    if (Convert.ToBoolean(requestParams["filterRecordsByDate"])) {
                        // The range bounds are taken from requestParams and converted to long on
                        // every call. If isDateWithinRange reports the quote date outside them,
                        // the record is dropped.
                        if (!isDateWithinRange(Convert.ToInt64(requestParams["beginDate"]), Convert.ToInt64(requestParams["endDate"]), record.quoteDate, true)) {
                            // Returning null here leaves recordList and lastKeyRecordID untouched,
                            // so a filtered record does not move the caller's last key.
                            return null;
                        }
                    }
                }

                if (export.exportFieldMap.ContainsKey("keyQuoteID"))
                {
                    // keyQuoteID is read before the ID filter, and it is also the value later
                    // written to lastKeyRecordID.
                    record.keyQuoteID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyQuoteID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                    //// FILTER CHECK: keyQuoteID
                    if (Convert.ToBoolean(requestParams["filterRecordsByKeyRecordID"]))
                    {
                        // The record starts as rejected and is only accepted once a match is found
                        // in the allowed list.
                        bool keyRecordIDAllowed = false;
                        // This is a linear scan over allowedKeyRecordIDs, which must be a JSON
                        // array whenever filterRecordsByKeyRecordID is true. Each element is cast
                        // to string for the comparison.
                        foreach (JToken keyRecordIDToken in ((JArray)requestParams["allowedKeyRecordIDs"]))
                        {
                            string allowedKeyRecordID = (string) keyRecordIDToken;
                            // Matching is exact, case-sensitive string equality. For example, with
                            // allowed IDs ["Q1","Q2"], a keyQuoteID of "Q2" is kept but "q2" is
                            // dropped.
                            if (record.keyQuoteID == allowedKeyRecordID) {
                                keyRecordIDAllowed = true;
                                // The scan stops at the first match, so duplicate entries in the
                                // allowed list make no difference.
                                break;
                            }
                        }
                
                        // When no allowed ID matched, including the case of an empty allowed
                        // array, the record is dropped.
                        if (!keyRecordIDAllowed) {
                            return null;
                        }
                    }
                }

                // referenceType is read before referenceNumber because the reference number filter
                // below compares against it. Moving this block after that filter would make the
                // type check see the unset value.
                if (export.exportFieldMap.ContainsKey("referenceType"))
                {
                    record.referenceType = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("referenceType"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("referenceNumber"))
                {
                    // The reference number is stored whether or not the filter that follows keeps
                    // the record.
                    record.referenceNumber = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("referenceNumber"), dataRecord, recordIndex, recordSetIndex, pageNumber);

                    //// FILTER CHECK: referenceNumber
                    if (Convert.ToBoolean(requestParams["filterRecordsByReferenceNumber"]))
                    {
                        // The record passes by default. Only an invoice-type reference can fail
                        // this filter, so other reference types pass whatever their number is.
                        bool recordOK = true;
                        // The type check only happens when referenceType is mapped; without it,
                        // this filter never rejects anything.
                        if (export.exportFieldMap.ContainsKey("referenceType"))
                        {
                            // The match is an ordinal, case-sensitive substring test against
                            // searchString. For example, searchString "100" keeps reference number
                            // "INV1005" but drops "INV2005".
                            if (record.referenceType == ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_INVOICE && !record.referenceNumber.Contains(((JToken)requestParams["searchString"]).ToString()))
                            {
                                recordOK = false;
                            }
                        }

                        // Failing the reference check ends mapping early, so none of the later
                        // fields are read for this record.
                        if (!recordOK) { 
                            return null;
                        }
                    }
                }

                if (export.exportFieldMap.ContainsKey("quoteNumber"))
                {
                    // quoteNumber is the value tested by the search string filter that follows.
                    record.quoteNumber = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("quoteNumber"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                    //// FILTER CHECK: orderNumber
                    if (Convert.ToBoolean(requestParams["filterRecordsByOrderNumber"])) {
                        // The test uses the same searchString as the reference filter, but here it
                        // applies to every record regardless of type. A quote number not
                        // containing the string, compared case-sensitively, is dropped.
                        if (!record.quoteNumber.Contains(((JToken)requestParams["searchString"]).ToString()))
                        {
                            return null;
                        }
                    }
                }

                if (export.exportFieldMap.ContainsKey("balance"))
                {
                    // Decimal reads pass 0m ahead of recordSetIndex, as every decimal field in
                    // this method does.
                    record.balance = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("balance"), dataRecord, recordIndex, 0m, recordSetIndex, pageNumber);
                    //// FILTER CHECK: balance
                    if (Convert.ToBoolean(requestParams["filterRecordsByBalance"]))
                    {
                        // Only a strictly positive balance survives when the balance filter is on.
                        // For example, 0 and -5.00 are dropped while 0.01 is kept.
                        if (record.balance <= 0m)
                        {
                            return null;
                        }
                    }
                }

                if (export.exportFieldMap.ContainsKey("quoteID"))
                {
                    // The remaining string fields are copied as-is and have no filter attached.
                    record.quoteID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("quoteID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("referenceKeyID"))
                {
                    record.referenceKeyID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("referenceKeyID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("customerAccountCode"))
                {
                    record.customerAccountCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("customerAccountCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("billingAddress1"))
                {
                    record.billingAddress1 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("billingAddress1"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("billingAddress2"))
                {
                    record.billingAddress2 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("billingAddress2"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("billingAddress3"))
                {
                    record.billingAddress3 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("billingAddress3"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("billingCountry"))
                {
                    record.billingCountry = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("billingCountry"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("billingStateProvince"))
                {
                    record.billingStateProvince = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("billingStateProvince"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("comment"))
                {
                    record.comment = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("comment"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("creationDate"))
                {
                    // creationDate is read as a long like quoteDate, but no date filter is applied
                    // to it.
                    record.creationDate = UtilsDataParserWebServiceJSON.getRecordFieldValueLong(export.getDataMappingSourceField("creationDate"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("currencyCode"))
                {
                    record.currencyCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("currencyCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("deliveryAddress1"))
                {
                    record.deliveryAddress1 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("deliveryAddress1"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("deliveryAddress2"))
                {
                    record.deliveryAddress2 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("deliveryAddress2"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("deliveryAddress3"))
                {
                    record.deliveryAddress3 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("deliveryAddress3"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("deliveryCountry"))
                {
                    record.deliveryCountry = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("deliveryCountry"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("deliveryStateProvince"))
                {
                    record.deliveryStateProvince = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("deliveryStateProvince"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("deliveryContact"))
                {
                    record.deliveryContact = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("deliveryContact"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("deliveryOrgName"))
                {
                    record.deliveryOrgName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("deliveryOrgName"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("deliveryCountryCodeISO2"))
                {
                    record.deliveryCountryCodeISO2 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("deliveryCountryCodeISO2"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("deliveryCountryCodeISO3"))
                {
                    record.deliveryCountryCodeISO3 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("deliveryCountryCodeISO3"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("deliveryPostcode"))
                {
                    record.deliveryPostcode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("deliveryPostcode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("deliveryPurchaseOrderCode"))
                {
                    record.deliveryPurchaseOrderCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("deliveryPurchaseOrderCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("billingContact"))
                {
                    record.billingContact = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("billingContact"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("billingOrgName"))
                {
                    record.billingOrgName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("billingOrgName"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("billingCountryCodeISO2"))
                {
                    record.billingCountryCodeISO2 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("billingCountryCodeISO2"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("billingCountryCodeISO3"))
                {
                    record.billingCountryCodeISO3 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("billingCountryCodeISO3"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("billingPostcode"))
                {
                    record.billingPostcode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("billingPostcode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("expectedDeliveryDate"))
                {
                    // expectedDeliveryDate and expiryDate below are read with the same long reader
                    // as the other dates.
                    record.expectedDeliveryDate = UtilsDataParserWebServiceJSON.getRecordFieldValueLong(export.getDataMappingSourceField("expectedDeliveryDate"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("freightCarrierCode"))
                {
                    record.freightCarrierCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("freightCarrierCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("customerReference"))
                {
                    record.customerReference = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("customerReference"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("freightCarrierName"))
                {
                    record.freightCarrierName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("freightCarrierName"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("freightSystemRefCode"))
                {
                    record.freightSystemRefCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("freightSystemRefCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("freightCarrierConsignCode"))
                {
                    record.freightCarrierConsignCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("freightCarrierConsignCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("freightCarrierTrackingCode"))
                {
                    record.freightCarrierTrackingCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("freightCarrierTrackingCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("freightCarrierServiceCode"))
                {
                    record.freightCarrierServiceCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("freightCarrierServiceCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("freightCarrierAccountCode"))
                {
                    record.freightCarrierAccountCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("freightCarrierAccountCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("description"))
                {
                    record.description = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("description"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("expiryDate"))
                {
                    record.expiryDate = UtilsDataParserWebServiceJSON.getRecordFieldValueLong(export.getDataMappingSourceField("expiryDate"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("language"))
                {
                    record.language = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("language"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("locationCode"))
                {
                    record.locationCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("locationCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("keyLocationID"))
                {
                    record.keyLocationID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyLocationID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("locationLabel"))
                {
                    record.locationLabel = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("locationLabel"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("locationType"))
                {
                    record.locationType = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("locationType"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("salesRepCode"))
                {
                    record.salesRepCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("salesRepCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("salesRepName"))
                {
                    record.salesRepName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("salesRepName"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("taxNumber"))
                {
                    record.taxNumber = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("taxNumber"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("taxLabel"))
                {
                    record.taxLabel = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("taxLabel"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("taxRate"))
                {
                    // taxRate and the totals that follow are read as decimals with the same 0m
                    // argument as balance. None of them is checked against any filter.
                    record.taxRate = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("taxRate"), dataRecord, recordIndex, 0m, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("totalDiscountsExTax"))
                {
                    record.totalDiscountsExTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalDiscountsExTax"), dataRecord, recordIndex, 0m, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("totalDiscountsIncTax"))
                {
                    record.totalDiscountsIncTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalDiscountsIncTax"), dataRecord, recordIndex, 0m, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("totalExTax"))
                {
                    record.totalExTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalExTax"), dataRecord, recordIndex, 0m, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("totalExtraChargesExTax"))
                {
                    record.totalExtraChargesExTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalExtraChargesExTax"), dataRecord, recordIndex, 0m, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("totalExtraChargesIncTax"))
                {
                    record.totalExtraChargesIncTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalExtraChargesIncTax"), dataRecord, recordIndex, 0m, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("totalFreightExTax"))
                {
                    record.totalFreightExTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalFreightExTax"), dataRecord, recordIndex, 0m, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("totalFreightIncTax"))
                {
                    record.totalFreightIncTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalFreightIncTax"), dataRecord, recordIndex, 0m, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("totalIncTax"))
                {
                    record.totalIncTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalIncTax"), dataRecord, recordIndex, 0m, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("totalLeviesExTax"))
                {
                    record.totalLeviesExTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalLeviesExTax"), dataRecord, recordIndex, 0m, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("totalLeviesIncTax"))
                {
                    record.totalLeviesIncTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalLeviesIncTax"), dataRecord, recordIndex, 0m, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("totalPaid"))
                {
                    record.totalPaid = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalPaid"), dataRecord, recordIndex, 0m, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("totalQuantity"))
                {
                    record.totalQuantity = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalQuantity"), dataRecord, recordIndex, 0m, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("totalTax"))
                {
                    record.totalTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalTax"), dataRecord, recordIndex, 0m, recordSetIndex, pageNumber);
                }
                // A record only reaches the list when it has a non-blank account key and has
                // passed every enabled filter.
                recordList.Add(record);    
            }
            // lastKeyRecordID is a ref parameter, so the caller sees the quote ID of the last
            // record that got this far. That includes a blank-key record that was not added to the
            // list.
            lastKeyRecordID = record.keyQuoteID;
            // Callers must tell a kept record from a dropped one by null, not by whether it was
            // added: a blank-key record is returned non-null without being listed.
            return record;
        }


        ////
        //// DOCUMENT: Customer Account Enquiry Invoice Line
        ////
        public static ESDocumentCustomerAccountEnquiryLine getCustomerAccountEnquiryLineReport(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, string keyCustomerAccountID, string recordType, string reportID, string orderByField, string orderByDirection, int pageNumber, int numberOfRecords, string dataSourceSessionID)
        {
            //// Set Automatic Result Defaults
            ESDocumentCustomerAccountEnquiryLine result = new ESDocumentCustomerAccountEnquiryLine(
                WebResultConstants.RESULT_ERROR_UNKNOWN,
                Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry Line Report", 5, "", AdaptorDataSourceTypeWSJSONDataImporter.DATA_SOURCE_INTERNAL_NAME),
                null);

            // invoiceLines stays null unless the invoice record type branch runs; it is only read
            // inside that branch.
            List<ESDRecordCustomerAccountEnquiryInvoiceLine> invoiceLines = null;

            // The data source is cast inside the try block, so a data source of another type is
            // caught below rather than escaping the method.
            AdaptorDataSourceWSJSON dataSourceParams = null;

            // returnResult is the only switch for the success path at the end. Every failure path
            // leaves it false and sets resultStatus itself.
            bool returnResult = false;
            // configs only receives entries on success and is attached to the result at the end.
            Dictionary<string, string> configs = new Dictionary<string, string>();

            // An empty built query is treated as a configuration error before any request is
            // attempted.
            if (dataExport.builtDataQuery.Length > 0)
            {
                try
                {
                    // If the mapping's data source is not a WSJSON source, this cast throws and
                    // the catch below reports a missing data source connection.
                    dataSourceParams = (AdaptorDataSourceWSJSON) dataExport.adaptorDataSource;

                    //// REQUIRED: Customer Account Enquiry records
                    if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE)
                    {
                            // Only the invoice record type is handled. Any other recordType leaves
                            // the result with the unknown-error status and message set at
                            // construction.
                            invoiceLines = new List<ESDRecordCustomerAccountEnquiryInvoiceLine>();

                            //// Initialise Output Variables
                            JObject requestParams = new JObject();
                            // These values are collected into requestParams, which is passed whole
                            // to requestRecordData along with the filled templates.
                            requestParams.Add("keyCustomerAccountID", keyCustomerAccountID);
                            requestParams.Add("recordType", recordType);
                            requestParams.Add("reportID", reportID);
                            requestParams.Add("orderByField", orderByField);
                            requestParams.Add("orderByDirection", orderByDirection);
                            // pageNumber and numberOfRecords are stored as JSON numbers;
                            // numberOfRecords is also put into the templates as text.
                            requestParams.Add("pageNumber", pageNumber);
                            requestParams.Add("numberOfRecords", numberOfRecords);
                            requestParams.Add("dataSourceSessionID", dataSourceSessionID);

                            ////
                            //// Define Request Params
                            ////
                            requestParams.Add("lastKeyRecordID", "");
                            // The order clause stays empty unless a mapped order field is given,
                            // so {orderByClause} can safely resolve to nothing.
                            string orderByClause =
                                "";
                            // An empty or null orderByField skips clause building entirely.
                            if (!string.IsNullOrEmpty(orderByField))
                            {
                                // Only a field present in exportFieldMap is turned into a clause,
                                // so an unknown field name never reaches the source query through
                                // {orderByClause}.
                                if (dataExport.exportFieldMap.ContainsKey(orderByField))
                                {
                                    // The clause is the mapped source field followed by the data
                                    // source's descending or ascending suffix. The direction test
                                    // is case-insensitive, so "desc" and "DESC" both select
                                    // descending and anything else selects ascending. For example,
                                    // "quoteDate" mapped to source field QDATE with direction
                                    // "desc" gives QDATE followed by the descending value.
                                    orderByClause =
                                        dataExport.getDataMappingSourceField(orderByField) +
                                        (!string.IsNullOrWhiteSpace(orderByDirection) &&
                                         orderByDirection.ToUpper() == "DESC"
                                            ? dataSourceParams.dataSourceURLOrderDescendingValue
                                            : dataSourceParams.dataSourceURLOrderAscendingValue);
                                }
                            }

                            //// Replace {tags} in URI declaration
                            string WSURI = dataExport.sourceURILocation;
                            // The SQL statement template comes from the mapping's sourceTable
                            // setting.
                            string SQLStatement = dataExport.sourceTable; //// NB: For APIs, the SQL statement is defined within the URI with {tags} wherever required
                            string postParams = dataExport.sourceContent;
                            string requestHeaders = dataExport.sourceHeaders;
                            // The array order is fixed and must match the switch below, which
                            // writes each filled template back by index (0 URI, 1 SQL, 2 post
                            // body, 3 headers).
                            string[] tagReplacementURIList = {WSURI, SQLStatement, postParams, requestHeaders};

                            // Each template is filled independently with the same tags, except for
                            // the SQL-only adjustments made when i is 1.
                            for(int i = 0;i < tagReplacementURIList.Length;i++) 
                            {
                                // The loop works on a copy taken from the array, so the original
                                // template strings are not changed in place.
                                string tagReplacementURI = tagReplacementURIList[i];
                                //// Raw values placed within the SQL statement have their quotes escaped as SQL string literals
                                string keyCustomerAccountIDRawValue = (i == 1 && keyCustomerAccountID != null) ? keyCustomerAccountID.Replace("'", "''") : keyCustomerAccountID;
                                // Like the account key, the report ID has single quotes doubled
                                // only in the SQL statement. For example, "O'B" becomes "O''B"
                                // there, while the other three templates receive it unchanged.
                                string reportIDRawValue = (i == 1 && reportID != null) ? reportID.Replace("'", "''") : reportID;
                                //// Only mapped field names are placed within the SQL statement as the order by field
                                string orderByFieldValue = (i == 1 && !string.IsNullOrEmpty(orderByField) && !dataExport.exportFieldMap.ContainsKey(orderByField)) ? "" : orderByField;
                                // The plain tags are URL-encoded, so "AB 12" becomes "AB+12",
                                // while the Raw tags receive the per-template values worked out
                                // above. recordType and orderByClause are inserted unchanged, and
                                // numberOfRecords is turned into text by concatenation with an
                                // empty string.
                                tagReplacementURI = tagReplacementURI.Replace("{keyCustomerAccountID}", HttpUtility.UrlEncode(keyCustomerAccountID))
                                .Replace("{keyCustomerAccountIDRaw}", keyCustomerAccountIDRawValue)

                                .Replace("{recordType}", recordType)

                                .Replace("{reportID}", HttpUtility.UrlEncode(reportID))
                                .Replace("{reportIDRaw}", reportIDRawValue)
                
                                .Replace("{orderByField}", orderByFieldValue)
                                .Replace("{numberOfRecords}", numberOfRecords + "")
                                .Replace("{orderByClause}", orderByClause);

                                // Each filled template is written back to the variable it came
                                // from; these variables are then passed to requestRecordData.
                                switch (i) {
                                    case 0: WSURI = tagReplacementURI; break;
                                    case 1: SQLStatement = tagReplacementURI; break;
                                    case 2: postParams = tagReplacementURI; break;
                                    case 3: requestHeaders = tagReplacementURI; break;
                                }
                            }
                
                            //// Save Invoice Line Records
                
                            ESDocument documentSA =
                                requestRecordData<ESDRecordCustomerAccountEnquiryInvoiceLine>(
                                    addCustomerAccountEnquiryInvoiceLineRecordToList, invoiceLines, null, adaptor, dataExport,
                                    "Customer Account Enquiry Line Report", requestParams, dataSourceSessionID, WSURI, SQLStatement, postParams, requestHeaders,
                                    dataExport.sourceResult);
                            // A status of 1 from the request is treated as success here; any other
                            // value is passed back to the caller.
                            if (documentSA.resultStatus == 1)
                            {
                                // The dataFields entry lists the mapped columns, built from the
                                // same exportFieldMap that drove field reading and ordering.
                                configs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));

                                // The collected lines are copied to an array only on success, so
                                // on failure invoiceLineRecords is never set.
                                result.invoiceLineRecords = invoiceLines.ToArray();
                                returnResult = true;
                            } else
                            {
                                // On failure, the request's own status and message replace the
                                // defaults, and returnResult stays false.
                                result.resultStatus = documentSA.resultStatus;
                                result.message = documentSA.message;
                            }

                    }
                }
                catch (Exception ex)
                {
                    // Any exception leads here, including a failed cast, a failed request or an
                    // unexpected token type, with the exception message passed in.
                    Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME,
                        "Customer Account Enquiry Line Report", 3, ex.Message,
                        AdaptorDataSourceTypeWSJSONDataImporter.DATA_SOURCE_INTERNAL_NAME);

                    // Every caught exception is reported with the same status, whatever its actual
                    // cause.
                    result.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }
            }
            else
            {
                // This path is reached only when builtDataQuery is empty.
                Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry Line Report", 2, "",
                    AdaptorDataSourceTypeWSJSONDataImporter.DATA_SOURCE_INTERNAL_NAME);

                // An empty built query is reported as an incorrect connector configuration.
                result.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // This success block runs only when the invoice branch completed with request status
            // 1.
            if (returnResult)
            {
                // Incomplete response data files for this export are cleaned up only on success;
                // failure paths do not call this.
                removeDataExportsResponseDataDirectoryIncompleteFiles(returnResult, new List<AdaptorDataMapping> {dataExport});
                // configs, holding the dataFields column list, is attached to the result only on
                // success.
                result.configs = configs;
                // The success status overwrites the unknown-error default that was set when the
                // result was created.
                result.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            // The result is returned on every path; callers should check resultStatus before
            // reading invoiceLineRecords.
            return result;
        }
    }
}
