/*
 * Turns one JSON record from a web service into a customer account enquiry credit record and adds
 * it to the caller's list. Each standard field is read through the source field that the export's
 * mappings give for it. A record with a blank customer account ID is neither mapped nor added.
 * Request parameters can reject a record by credit date, by an allowed list of credit IDs, by an
 * invoice reference number search or by a credit number search. A rejected record returns null and
 * is not added. Any record that is not rejected sets the caller's lastKeyRecordID to its credit
 * ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using EcommerceStandardsDocuments;
using ConnectorLibrary;

namespace AdaptorGeneric1
{
    public partial class AdaptorDataSourceTypeWSJSONDataExporter
    {

        /// <summary>
        /// Read a data record from a data source of type web service and JSON data and parse it into the standard data document format and add it to the record list
        /// </summary>
        public static ESDRecordCustomerAccountEnquiryCredit addCustomerAccountEnquiryCreditRecordToList(AdaptorDataMapping export, JToken dataRecord, int recordNumber, int recordSetIndex, int recordIndex, int pageNumber, ref string lastKeyRecordID, ref string lastKeyRecordID2, ref string lastKeyRecordID3, List<ESDRecordCustomerAccountEnquiryCredit> recordList, HashSet<string> uniqueKeyRecordIDList, JObject requestParams)
        {
            // The record is created before any check, so it exists to be returned even when the
            // account ID turns out blank. Any field that is not mapped below keeps whatever value
            // the record type gives it on construction.
            ESDRecordCustomerAccountEnquiryCredit rec = new ESDRecordCustomerAccountEnquiryCredit();
            // Unlike every other field, the account ID is read without first checking
            // exportFieldMap. Its mapped value alone decides whether the record is mapped,
            // filtered and added at all.
            rec.keyCustomerAccountID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyCustomerAccountID"), dataRecord, recordIndex, recordSetIndex, pageNumber);  
            // A null, empty or whitespace-only account ID skips all mapping and filtering. That
            // record is not added to recordList, but it is still returned rather than null. So a
            // null return from this method means only that one of the filters below rejected the
            // record.
            if (!String.IsNullOrWhiteSpace(rec.keyCustomerAccountID))
            {
                // Each filter sits inside the check for its own field, so a filter flag has no
                // effect when that field is missing from exportFieldMap. For example,
                // filterRecordsByDate is ignored for a source that does not map creditDate, and
                // every record then passes by date.
                if (export.exportFieldMap.ContainsKey("creditDate"))
                {
                    // The credit date is read as a long and is later compared with the long
                    // beginDate and endDate request values. The mapped source and the request must
                    // therefore express dates on the same scale for the range test to mean
                    // anything.
                    rec.creditDate = UtilsDataParserWebServiceJSON.getRecordFieldValueLong(export.getDataMappingSourceField("creditDate"), dataRecord, recordIndex, recordSetIndex, pageNumber);  
                    // A flag key missing from requestParams indexes to null, and Convert.ToBoolean
                    // on a null object returns false. An absent flag therefore leaves this filter
                    // off, which is the same for the other flags read below.
                    if (Convert.ToBoolean(requestParams["filterRecordsByDate"]))
                    {
                        // beginDate and endDate are converted to long on each call. How the bounds
                        // and the final true argument are applied is decided inside
                        // isDateWithinRange. A date outside the range ends the method before any
                        // later field is read or any later filter runs.
                        if (!AdaptorDataSourceTypeWSJSONDataExporter.isDateWithinRange(Convert.ToInt64(requestParams["beginDate"]), Convert.ToInt64(requestParams["endDate"]), rec.creditDate, true))
                        {
                            // Returning null here also leaves lastKeyRecordID unchanged, so a
                            // record rejected by date does not move the caller's last key forward.
                            return null;  //required record not found
                        }
                    }
                }
                if (export.exportFieldMap.ContainsKey("keyCreditID"))
                {
                    // The credit ID read here is used twice: by the allowed-list filter just below
                    // and, at the end, as the value handed back through lastKeyRecordID.
                    rec.keyCreditID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyCreditID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                    // When this flag is on, allowedKeyRecordIDs must hold a JSON array, because it
                    // is cast to JArray and iterated, with each element converted to a string. The
                    // list is walked in full for each record, so the cost grows with the list's
                    // length times the number of records.
                    if (Convert.ToBoolean(requestParams["filterRecordsByKeyRecordID"]))
                    {
                        // result starts false, so an empty allowed list rejects every record once
                        // the flag is on. For example, with the list ["C1","C2"] and keyCreditID
                        // "C2", the match is found at the second element and the loop stops. "c2"
                        // would not match, because string == compares ordinally and is
                        // case-sensitive.
                        bool result = false;
                        foreach (string allowedKeyRecordID in (JArray)requestParams["allowedKeyRecordIDs"])
                        {
                            if (rec.keyCreditID == allowedKeyRecordID)
                            {
                                result = true;  //key record id allowed
                                break;
                            }
                        }
                        // A credit ID that is not in the allowed list returns null. The record
                        // stays out of the list and the remaining fields are never read.
                        if (!result) return null; //required record not found
                    }
                }
                // referenceType is read before referenceNumber so that the reference number filter
                // below can test the type of this same record. Moving this block below that filter
                // would leave the type test looking at an unfilled value.
                if (export.exportFieldMap.ContainsKey("referenceType"))
                {
                    rec.referenceType = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("referenceType"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                // Even with its flag on, the reference number filter only runs when referenceType
                // is also mapped. A source that maps referenceNumber without referenceType is
                // therefore never filtered here.
                if (export.exportFieldMap.ContainsKey("referenceNumber"))
                {
                    rec.referenceNumber = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("referenceNumber"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                    // This filter and the credit number filter below both search with the same
                    // searchString parameter. searchString must be present whenever either flag is
                    // on, since its token is turned into text with ToString.
                    if (Convert.ToBoolean(requestParams["filterRecordsByReferenceNumber"]))
                    {
                        // Only records whose type equals RECORD_LINE_TYPE_INVOICE are searched;
                        // any other type passes whatever its number. Contains is an ordinal,
                        // case-sensitive substring test. With searchString "1005", an invoice-type
                        // record numbered "INV-10052" passes, while one numbered "INV-2001" is
                        // rejected.
                        if (export.exportFieldMap.ContainsKey("referenceType"))
                        {
                            //search order number in reference number ie for apply credit records only
                            if ((rec.referenceType == ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_INVOICE) && (!rec.referenceNumber.Contains(requestParams["searchString"].ToString())))
                            {
                                // A rejected invoice line returns null before creditNumber and the
                                // later fields are read. Its filterRecordsByOrderNumber check is
                                // never reached.
                                return null; //required record not found
                            }
                        }
                    }
                }
                // The credit number is read whenever it is mapped, whether or not any search flag
                // is set.
                if (export.exportFieldMap.ContainsKey("creditNumber"))
                {
                    rec.creditNumber = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("creditNumber"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                    // This search is switched on by filterRecordsByOrderNumber and is not limited
                    // by record type. If both search flags are on, a record must pass both. With
                    // searchString "77", creditNumber "CR770" is kept and "CR100" is rejected,
                    // because the test is a case-sensitive substring match.
                    if (Convert.ToBoolean(requestParams["filterRecordsByOrderNumber"]))
                    {
                        //search credit number in credit number field
                        if (!(rec.creditNumber.Contains(requestParams["searchString"].ToString())))
                        {
                            return null; //required record not found
                        }
                    }
                }
                // From here to the end no filter applies. Each mapped field is copied as the
                // reader returns it, and fields missing from exportFieldMap keep their constructed
                // values. The mapped blocks do not depend on one another, so their order does not
                // matter.
                if (export.exportFieldMap.ContainsKey("creditID"))
                {
                    rec.creditID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("creditID"), dataRecord, recordIndex, recordSetIndex, pageNumber);    
                }
                if (export.exportFieldMap.ContainsKey("referenceKeyID"))
                {
                    rec.referenceKeyID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("referenceKeyID"), dataRecord, recordIndex, recordSetIndex, pageNumber);    
                }
                if (export.exportFieldMap.ContainsKey("customerAccountCode"))
                {
                    rec.customerAccountCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("customerAccountCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);    
                }
                if (export.exportFieldMap.ContainsKey("billingAddress1"))
                {
                    rec.billingAddress1 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("billingAddress1"), dataRecord, recordIndex, recordSetIndex, pageNumber);    
                }
                if (export.exportFieldMap.ContainsKey("billingAddress2"))
                {
                    rec.billingAddress2 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("billingAddress2"), dataRecord, recordIndex, recordSetIndex, pageNumber);    
                }
                if (export.exportFieldMap.ContainsKey("billingAddress3"))
                {
                    rec.billingAddress3 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("billingAddress3"), dataRecord, recordIndex, recordSetIndex, pageNumber);    
                }
                if (export.exportFieldMap.ContainsKey("billingCountry"))
                {
                    rec.billingCountry = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("billingCountry"), dataRecord, recordIndex, recordSetIndex, pageNumber);    
                }
                if (export.exportFieldMap.ContainsKey("billingStateProvince"))
                {
                    rec.billingStateProvince = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("billingStateProvince"), dataRecord, recordIndex, recordSetIndex, pageNumber);    
                }
                if (export.exportFieldMap.ContainsKey("comment"))
                {
                    rec.comment = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("comment"), dataRecord, recordIndex, recordSetIndex, pageNumber);    
                }
                // creationDate is read as a long, like creditDate, but no filter uses it. Only
                // creditDate is checked against the request's date range.
                if (export.exportFieldMap.ContainsKey("creationDate"))
                {
                    rec.creationDate = UtilsDataParserWebServiceJSON.getRecordFieldValueLong(export.getDataMappingSourceField("creationDate"), dataRecord, recordIndex, recordSetIndex, pageNumber);    
                }
                if (export.exportFieldMap.ContainsKey("currencyCode"))
                {
                    rec.currencyCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("currencyCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);    
                }
                if (export.exportFieldMap.ContainsKey("deliveryAddress1"))
                {
                    rec.deliveryAddress1 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("deliveryAddress1"), dataRecord, recordIndex, recordSetIndex, pageNumber);    
                }
                if (export.exportFieldMap.ContainsKey("deliveryAddress2"))
                {
                    rec.deliveryAddress2 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("deliveryAddress2"), dataRecord, recordIndex, recordSetIndex, pageNumber);    
                }
                if (export.exportFieldMap.ContainsKey("deliveryAddress3"))
                {
                    rec.deliveryAddress3 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("deliveryAddress3"), dataRecord, recordIndex, recordSetIndex, pageNumber);    
                }
                if (export.exportFieldMap.ContainsKey("deliveryCountry"))
                {
                    rec.deliveryCountry = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("deliveryCountry"), dataRecord, recordIndex, recordSetIndex, pageNumber);    
                }
                if (export.exportFieldMap.ContainsKey("deliveryStateProvince"))
                {
                    rec.deliveryStateProvince = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("deliveryStateProvince"), dataRecord, recordIndex, recordSetIndex, pageNumber);    
                }
                if (export.exportFieldMap.ContainsKey("deliveryContact"))
                {
                    rec.deliveryContact = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("deliveryContact"), dataRecord, recordIndex, recordSetIndex, pageNumber);    
                }
                if (export.exportFieldMap.ContainsKey("deliveryOrgName"))
                {
                    rec.deliveryOrgName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("deliveryOrgName"), dataRecord, recordIndex, recordSetIndex, pageNumber);    
                }
                if (export.exportFieldMap.ContainsKey("deliveryCountryCodeISO2"))
                {
                    rec.deliveryCountryCodeISO2 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("deliveryCountryCodeISO2"), dataRecord, recordIndex, recordSetIndex, pageNumber);    
                }
                if (export.exportFieldMap.ContainsKey("deliveryCountryCodeISO3"))
                {
                    rec.deliveryCountryCodeISO3 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("deliveryCountryCodeISO3"), dataRecord, recordIndex, recordSetIndex, pageNumber);    
                }
                if (export.exportFieldMap.ContainsKey("deliveryPostcode"))
                {
                    rec.deliveryPostcode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("deliveryPostcode"), dataRecord, recordIndex, recordSetIndex, pageNumber);    
                }
                if (export.exportFieldMap.ContainsKey("deliveryPurchaseOrderCode"))
                {
                    rec.deliveryPurchaseOrderCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("deliveryPurchaseOrderCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);    
                }
                if (export.exportFieldMap.ContainsKey("billingContact"))
                {
                    rec.billingContact = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("billingContact"), dataRecord, recordIndex, recordSetIndex, pageNumber);    
                }
                if (export.exportFieldMap.ContainsKey("billingOrgName"))
                {
                    rec.billingOrgName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("billingOrgName"), dataRecord, recordIndex, recordSetIndex, pageNumber);    
                }
                if (export.exportFieldMap.ContainsKey("billingCountryCodeISO2"))
                {
                    rec.billingCountryCodeISO2 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("billingCountryCodeISO2"), dataRecord, recordIndex, recordSetIndex, pageNumber);    
                }
                if (export.exportFieldMap.ContainsKey("billingCountryCodeISO3"))
                {
                    rec.billingCountryCodeISO3 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("billingCountryCodeISO3"), dataRecord, recordIndex, recordSetIndex, pageNumber);    
                }
                if (export.exportFieldMap.ContainsKey("billingPostcode"))
                {
                    rec.billingPostcode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("billingPostcode"), dataRecord, recordIndex, recordSetIndex, pageNumber);    
                }
                if (export.exportFieldMap.ContainsKey("description"))
                {
                    rec.description = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("description"), dataRecord, recordIndex, recordSetIndex, pageNumber);    
                }
                if (export.exportFieldMap.ContainsKey("customerReference"))
                {
                    rec.customerReference = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("customerReference"), dataRecord, recordIndex, recordSetIndex, pageNumber);    
                }
                if (export.exportFieldMap.ContainsKey("language"))
                {
                    rec.language = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("language"), dataRecord, recordIndex, recordSetIndex, pageNumber);    
                }
                if (export.exportFieldMap.ContainsKey("locationCode"))
                {
                    rec.locationCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("locationCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);    
                }
                if (export.exportFieldMap.ContainsKey("keyLocationID"))
                {
                    rec.keyLocationID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyLocationID"), dataRecord, recordIndex, recordSetIndex, pageNumber);    
                }
                if (export.exportFieldMap.ContainsKey("locationLabel"))
                {
                    rec.locationLabel = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("locationLabel"), dataRecord, recordIndex, recordSetIndex, pageNumber);    
                }
                if (export.exportFieldMap.ContainsKey("locationType"))
                {
                    rec.locationType = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("locationType"), dataRecord, recordIndex, recordSetIndex, pageNumber);    
                }
                if (export.exportFieldMap.ContainsKey("salesRepCode"))
                {
                    rec.salesRepCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("salesRepCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);    
                }
                if (export.exportFieldMap.ContainsKey("salesRepName"))
                {
                    rec.salesRepName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("salesRepName"), dataRecord, recordIndex, recordSetIndex, pageNumber);    
                }
                if (export.exportFieldMap.ContainsKey("taxNumber"))
                {
                    rec.taxNumber = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("taxNumber"), dataRecord, recordIndex, recordSetIndex, pageNumber);    
                }
                if (export.exportFieldMap.ContainsKey("taxLabel"))
                {
                    rec.taxLabel = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("taxLabel"), dataRecord, recordIndex, recordSetIndex, pageNumber);    
                }
                if (export.exportFieldMap.ContainsKey("taxRate"))
                {
                    // The tax rate and every amount below use the decimal reader. Unlike the
                    // string and long readers, it takes 0M as an extra argument after recordIndex.
                    // These values are copied without checking that the ex-tax, inc-tax and tax
                    // totals agree with one another.
                    rec.taxRate = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("taxRate"), dataRecord, recordIndex, 0M, recordSetIndex, pageNumber);    
                }
                if (export.exportFieldMap.ContainsKey("totalDiscountsExTax"))
                {
                    rec.totalDiscountsExTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalDiscountsExTax"), dataRecord, recordIndex, 0M, recordSetIndex, pageNumber);    
                }
                if (export.exportFieldMap.ContainsKey("totalDiscountsIncTax"))
                {
                    rec.totalDiscountsIncTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalDiscountsIncTax"), dataRecord, recordIndex, 0M, recordSetIndex, pageNumber);    
                }
                if (export.exportFieldMap.ContainsKey("totalExTax"))
                {
                    rec.totalExTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalExTax"), dataRecord, recordIndex, 0M, recordSetIndex, pageNumber);    
                }
                if (export.exportFieldMap.ContainsKey("totalExtraChargesExTax"))
                {
                    rec.totalExtraChargesExTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalExtraChargesExTax"), dataRecord, recordIndex, 0M, recordSetIndex, pageNumber);    
                }
                if (export.exportFieldMap.ContainsKey("totalExtraChargesIncTax"))
                {
                    rec.totalExtraChargesIncTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalExtraChargesIncTax"), dataRecord, recordIndex, 0M, recordSetIndex, pageNumber);    
                }
                if (export.exportFieldMap.ContainsKey("totalFreightExTax"))
                {
                    rec.totalFreightExTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalFreightExTax"), dataRecord, recordIndex, 0M, recordSetIndex, pageNumber);    
                }
                if (export.exportFieldMap.ContainsKey("totalFreightIncTax"))
                {
                    rec.totalFreightIncTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalFreightIncTax"), dataRecord, recordIndex, 0M, recordSetIndex, pageNumber);    
                }
                if (export.exportFieldMap.ContainsKey("totalIncTax"))
                {
                    rec.totalIncTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalIncTax"), dataRecord, recordIndex, 0M, recordSetIndex, pageNumber);    
                }
                if (export.exportFieldMap.ContainsKey("totalLeviesExTax"))
                {
                    rec.totalLeviesExTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalLeviesExTax"), dataRecord, recordIndex, 0M, recordSetIndex, pageNumber);    
                }
                if (export.exportFieldMap.ContainsKey("totalLeviesIncTax"))
                {
                    rec.totalLeviesIncTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalLeviesIncTax"), dataRecord, recordIndex, 0M, recordSetIndex, pageNumber);    
                }
                if (export.exportFieldMap.ContainsKey("appliedAmount"))
                {
                    rec.appliedAmount = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("appliedAmount"), dataRecord, recordIndex, 0M, recordSetIndex, pageNumber);    
                }
                if (export.exportFieldMap.ContainsKey("totalQuantity"))
                {
                    rec.totalQuantity = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalQuantity"), dataRecord, recordIndex, 0M, recordSetIndex, pageNumber);    
                }
                if (export.exportFieldMap.ContainsKey("totalTax"))
                {
                    rec.totalTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalTax"), dataRecord, recordIndex, 0M, recordSetIndex, pageNumber);    
                }
                // This line is reached only when the account ID is not blank and no filter
                // rejected the record. Each call therefore adds at most one record to the caller's
                // list.
                recordList.Add(rec);
            }
            // This runs for every record that was not rejected, including one with a blank account
            // ID. In that case keyCreditID was never read, so lastKeyRecordID takes whatever value
            // the record held from construction.
            lastKeyRecordID = rec.keyCreditID;
            // The record is returned whether or not it was added to recordList. Null is returned
            // only from the filter exits above.
            return rec;
        }
    }
}
