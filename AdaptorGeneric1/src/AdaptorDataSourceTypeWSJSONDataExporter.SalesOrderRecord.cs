/*
 * Turns one JSON sales order record from a web service response into an ESDRecordOrderSale,
 * copying only the order fields that the export's field map names. Each field name is resolved to
 * its source field through the data mapping, then read from the JSON token by the reader that
 * matches the target type: string, long, int or decimal. The caller supplies the output list and
 * the set of upper-cased order IDs, and both are shared across calls. As long as that set is
 * empty, a record whose ID is not blank is filled in and added to both. Once the set holds an
 * entry, later calls only read the ID, update the caller's last-key reference and return a record
 * with just the ID set.
 */
#region ================ NAMESPACE IMPORTS ================

#region ================ SYSTEM NAMESPACE IMPORTS ================

using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

#endregion

#region ================ THIRD PARTY NAMESPACE IMPORTS ================

using EcommerceStandardsDocuments;
using ConnectorLibrary;

#endregion

#endregion

namespace AdaptorGeneric1
{
    public partial class AdaptorDataSourceTypeWSJSONDataExporter
    { 
        // Static Methods: AdaptorDataSourceTypeWSJSONDataExporter
        public static ESDRecordOrderSale addSalesOrderRecordToList(AdaptorDataMapping export, JToken dataRecord, int recordNumber, int recordSetIndex, int recordIndex, int pageNumber, 
            ref string lastKeyRecordID, ref string lastKeyRecordID2, ref string lastKeyRecordID3, List<ESDRecordOrderSale> recordList, HashSet<string> uniqueKeyRecordIDList, JObject requestParams)
        { 
            // Build Line Record
            ESDRecordOrderSale salesOrderRecord = new ESDRecordOrderSale();
            // The ID is read before the field map is consulted and without the ContainsKey guard
            // used for every other field. The gate below depends on it, so a mapping entry for
            // keySalesOrderID is expected to be present for any record to be built. The same
            // recordIndex, recordSetIndex and pageNumber position arguments are passed to every
            // reader call in this method, so all fields come from the same record in the response.
            salesOrderRecord.keySalesOrderID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keySalesOrderID"), dataRecord, recordIndex, recordSetIndex, pageNumber); // sales order id must be within the line as it is not sent in the order header
            // Two conditions decide whether the full order is built. The ID must hold
            // non-whitespace text, and the shared ID set must still be empty. The gate tests the
            // set's count, not whether this ID is already in it. Example: the first call reads
            // "so-1001" with an empty set, so the record is filled and the set becomes
            // {"SO-1001"}. The next call reads "so-1002", sees a count of 1, skips this block and
            // returns a record holding only its ID. A blank ID also skips the block, whatever the
            // set holds.
            if (!String.IsNullOrWhiteSpace(salesOrderRecord.keySalesOrderID) && (uniqueKeyRecordIDList.Count == 0))
            { 
                // Build Order
                if (export.exportFieldMap.ContainsKey("internalID")) { salesOrderRecord.internalID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("internalID"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                // Every field assignment follows one pattern. If the export's field map contains
                // the target name, getDataMappingSourceField turns that name into a source field
                // and a typed reader pulls the value from dataRecord. Fields the map leaves out
                // are never assigned, so they keep whatever value a new ESDRecordOrderSale starts
                // with. Adding a field means adding the same guarded line with the matching
                // property name and the reader for its type.
                if (export.exportFieldMap.ContainsKey("salesOrderNumber")) { salesOrderRecord.salesOrderNumber = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("salesOrderNumber"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                if (export.exportFieldMap.ContainsKey("salesOrderCode")) { salesOrderRecord.salesOrderCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("salesOrderCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                if (export.exportFieldMap.ContainsKey("keyCustomerAccountID")) { salesOrderRecord.keyCustomerAccountID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyCustomerAccountID"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                if (export.exportFieldMap.ContainsKey("customerAccountCode")) { salesOrderRecord.customerAccountCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("customerAccountCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                if (export.exportFieldMap.ContainsKey("customerAccountName")) { salesOrderRecord.customerAccountName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("customerAccountName"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                // The date fields are read as long integers through getRecordFieldValueLong. Any
                // conversion from the text or number in the JSON into that long value happens
                // inside the reader, not here. A source that holds a date format the reader does
                // not handle will surface in that call, not in this method.
                if (export.exportFieldMap.ContainsKey("sentDate")) { salesOrderRecord.sentDate = UtilsDataParserWebServiceJSON.getRecordFieldValueLong(export.getDataMappingSourceField("sentDate"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                if (export.exportFieldMap.ContainsKey("processedDate")) { salesOrderRecord.processedDate = UtilsDataParserWebServiceJSON.getRecordFieldValueLong(export.getDataMappingSourceField("processedDate"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                if (export.exportFieldMap.ContainsKey("dispatchedDate")) { salesOrderRecord.dispatchedDate = UtilsDataParserWebServiceJSON.getRecordFieldValueLong(export.getDataMappingSourceField("dispatchedDate"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                if (export.exportFieldMap.ContainsKey("receivedDate")) { salesOrderRecord.receivedDate = UtilsDataParserWebServiceJSON.getRecordFieldValueLong(export.getDataMappingSourceField("receivedDate"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                if (export.exportFieldMap.ContainsKey("createdDate")) { salesOrderRecord.createdDate = UtilsDataParserWebServiceJSON.getRecordFieldValueLong(export.getDataMappingSourceField("createdDate"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                if (export.exportFieldMap.ContainsKey("createdDate")) { salesOrderRecord.createdDate = UtilsDataParserWebServiceJSON.getRecordFieldValueLong(export.getDataMappingSourceField("createdDate"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                // The eCommerce user and system identifiers are copied as plain strings. No lookup
                // or validation against other records happens here.
                if (export.exportFieldMap.ContainsKey("eCommerceUserID")) { salesOrderRecord.eCommerceUserID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("eCommerceUserID"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                if (export.exportFieldMap.ContainsKey("eCommerceSystemID")) { salesOrderRecord.eCommerceSystemID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("eCommerceSystemID"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                if (export.exportFieldMap.ContainsKey("eCommerceUserName")) { salesOrderRecord.eCommerceUserName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("eCommerceUserName"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                // The sales rep fields are filled independently of one another. A map can name the
                // rep code without the rep ID, and the record then carries only the code.
                if (export.exportFieldMap.ContainsKey("keySalesRepID")) { salesOrderRecord.keySalesRepID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keySalesRepID"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                if (export.exportFieldMap.ContainsKey("salesRepCode")) { salesOrderRecord.salesRepCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("salesRepCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                if (export.exportFieldMap.ContainsKey("salesRepName")) { salesOrderRecord.salesRepName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("salesRepName"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                if (export.exportFieldMap.ContainsKey("salesRepIndividual")) { salesOrderRecord.salesRepIndividual = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("salesRepIndividual"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                // The customer entity and name fields are copied as they appear in the source.
                // This method does nothing to reconcile the person name with the organisation
                // name.
                if (export.exportFieldMap.ContainsKey("customerEntity")) { salesOrderRecord.customerEntity = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("customerEntity"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                if (export.exportFieldMap.ContainsKey("customerPersonName")) { salesOrderRecord.customerPersonName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("customerPersonName"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                if (export.exportFieldMap.ContainsKey("customerOrgName")) { salesOrderRecord.customerOrgName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("customerOrgName"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                // The authority number fields are arrays on the record, but the mapping supplies a
                // single source field, so each is filled with a one-element array. Whatever the
                // reader returns becomes that single element, so a mapped field always produces an
                // array of length 1, never an empty array. The labels and types arrays built below
                // are filled the same way, with one element each from separate reads. They line up
                // at index 0 only because each holds exactly one entry.
                if (export.exportFieldMap.ContainsKey("customerAuthorityNumbers")) { salesOrderRecord.customerAuthorityNumbers = new string[] { UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("customerAuthorityNumbers"), dataRecord, recordIndex, recordSetIndex, pageNumber) };}
                if (export.exportFieldMap.ContainsKey("customerAuthorityNumberLabels")) { salesOrderRecord.customerAuthorityNumberLabels = new string[] { UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("customerAuthorityNumberLabels"), dataRecord, recordIndex, recordSetIndex, pageNumber) };}
                // The types array is read through the int reader, so its single element is
                // whatever integer that reader gives for this record's source value.
                if (export.exportFieldMap.ContainsKey("customerAuthorityNumberTypes")) { salesOrderRecord.customerAuthorityNumberTypes = new int[] { UtilsDataParserWebServiceJSON.getRecordFieldValueInt(export.getDataMappingSourceField("customerAuthorityNumberTypes"), dataRecord, recordIndex, recordSetIndex, pageNumber) };}
                // The currency code is kept as the source string. No check here confirms that it
                // is a valid ISO currency code.
                if (export.exportFieldMap.ContainsKey("currencyISOCode")) { salesOrderRecord.currencyISOCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("currencyISOCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                if (export.exportFieldMap.ContainsKey("keyPaymentTypeID")) { salesOrderRecord.keyPaymentTypeID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyPaymentTypeID"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                if (export.exportFieldMap.ContainsKey("paymentStatus")) { salesOrderRecord.paymentStatus = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("paymentStatus"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                if (export.exportFieldMap.ContainsKey("paymentMethod")) { salesOrderRecord.paymentMethod = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("paymentMethod"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                if (export.exportFieldMap.ContainsKey("paymentProprietaryCode")) { salesOrderRecord.paymentProprietaryCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("paymentProprietaryCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                if (export.exportFieldMap.ContainsKey("paymentReceipt")) { salesOrderRecord.paymentReceipt = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("paymentReceipt"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                // The decimal reader is the only one called with an extra argument, 0m, placed
                // between recordIndex and recordSetIndex. Every decimal field in this method
                // passes the same 0m, and the string, int and long readers take no such argument.
                if (export.exportFieldMap.ContainsKey("paymentAmount")) { salesOrderRecord.paymentAmount = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("paymentAmount"), dataRecord, recordIndex, 0m, recordSetIndex, pageNumber);}
                // The purchase order and purchaser system fields are plain strings, each read on
                // its own. Mapping one of them does not require mapping the others.
                if (export.exportFieldMap.ContainsKey("purchaseOrderNumber")) { salesOrderRecord.purchaseOrderNumber = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("purchaseOrderNumber"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                if (export.exportFieldMap.ContainsKey("purchaserSystemCode")) { salesOrderRecord.purchaserSystemCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("purchaserSystemCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                if (export.exportFieldMap.ContainsKey("purchaserSystemID")) { salesOrderRecord.purchaserSystemID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("purchaserSystemID"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                if (export.exportFieldMap.ContainsKey("purchaserSystemName")) { salesOrderRecord.purchaserSystemName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("purchaserSystemName"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                // The seller system fields mirror the purchaser group above. They are read only
                // when named in the map.
                if (export.exportFieldMap.ContainsKey("sellerSystemID")) { salesOrderRecord.sellerSystemID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("sellerSystemID"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                if (export.exportFieldMap.ContainsKey("sellerSystemName")) { salesOrderRecord.sellerSystemName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("sellerSystemName"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                if (export.exportFieldMap.ContainsKey("sellerSystemCode")) { salesOrderRecord.sellerSystemCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("sellerSystemCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                // As with the authority numbers, the invoiceNumbers array gets exactly one element
                // from a single mapped source field. A source field that lists several invoices in
                // one value therefore arrives as one string, not split into separate entries.
                if (export.exportFieldMap.ContainsKey("invoiceNumbers")) { salesOrderRecord.invoiceNumbers = new string[] { UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("invoiceNumbers"), dataRecord, recordIndex, recordSetIndex, pageNumber) };}

                // The delivery address block is a run of independent string fields. Address lines,
                // region, country names and both ISO country code lengths are each copied only if
                // mapped. No field is derived from another, so mapping the country name does not
                // fill in the ISO2 or ISO3 codes.
                if (export.exportFieldMap.ContainsKey("deliveryDescription")) { salesOrderRecord.deliveryDescription = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("deliveryDescription"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                if (export.exportFieldMap.ContainsKey("deliveryContact")) { salesOrderRecord.deliveryContact = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("deliveryContact"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                if (export.exportFieldMap.ContainsKey("deliveryOrgName")) { salesOrderRecord.deliveryOrgName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("deliveryOrgName"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                if (export.exportFieldMap.ContainsKey("deliveryEmail")) { salesOrderRecord.deliveryEmail = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("deliveryEmail"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                if (export.exportFieldMap.ContainsKey("deliveryPhone")) { salesOrderRecord.deliveryPhone = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("deliveryPhone"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                if (export.exportFieldMap.ContainsKey("deliveryFax")) { salesOrderRecord.deliveryFax = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("deliveryFax"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                if (export.exportFieldMap.ContainsKey("deliveryAddress1")) { salesOrderRecord.deliveryAddress1 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("deliveryAddress1"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                if (export.exportFieldMap.ContainsKey("deliveryAddress2")) { salesOrderRecord.deliveryAddress2 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("deliveryAddress2"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                if (export.exportFieldMap.ContainsKey("deliveryAddress3")) { salesOrderRecord.deliveryAddress3 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("deliveryAddress3"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                if (export.exportFieldMap.ContainsKey("deliveryPostcode")) { salesOrderRecord.deliveryPostcode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("deliveryPostcode"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                if (export.exportFieldMap.ContainsKey("deliveryRegionName")) { salesOrderRecord.deliveryRegionName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("deliveryRegionName"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                if (export.exportFieldMap.ContainsKey("deliveryCountryName")) { salesOrderRecord.deliveryCountryName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("deliveryCountryName"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                if (export.exportFieldMap.ContainsKey("deliveryCountryCodeISO2")) { salesOrderRecord.deliveryCountryCodeISO2 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("deliveryCountryCodeISO2"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                if (export.exportFieldMap.ContainsKey("deliveryCountryCodeISO3")) { salesOrderRecord.deliveryCountryCodeISO3 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("deliveryCountryCodeISO3"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                // The delivery purchase order code is a separate field from purchaseOrderNumber
                // above, and each is read from its own mapped source field.
                if (export.exportFieldMap.ContainsKey("deliveryPurchaseOrderCode")) { salesOrderRecord.deliveryPurchaseOrderCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("deliveryPurchaseOrderCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);}

                // The billing block repeats the delivery block's fields and order field for field,
                // apart from the purchase order code. A value mapped for delivery is not copied
                // into billing when the billing field is unmapped, so the two addresses stay
                // independent.
                if (export.exportFieldMap.ContainsKey("billingDescription")) { salesOrderRecord.billingDescription = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("billingDescription"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                if (export.exportFieldMap.ContainsKey("billingContact")) { salesOrderRecord.billingContact = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("billingContact"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                if (export.exportFieldMap.ContainsKey("billingOrgName")) { salesOrderRecord.billingOrgName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("billingOrgName"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                if (export.exportFieldMap.ContainsKey("billingEmail")) { salesOrderRecord.billingEmail = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("billingEmail"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                if (export.exportFieldMap.ContainsKey("billingPhone")) { salesOrderRecord.billingPhone = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("billingPhone"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                if (export.exportFieldMap.ContainsKey("billingFax")) { salesOrderRecord.billingFax = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("billingFax"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                if (export.exportFieldMap.ContainsKey("billingAddress1")) { salesOrderRecord.billingAddress1 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("billingAddress1"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                if (export.exportFieldMap.ContainsKey("billingAddress2")) { salesOrderRecord.billingAddress2 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("billingAddress2"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                if (export.exportFieldMap.ContainsKey("billingAddress3")) { salesOrderRecord.billingAddress3 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("billingAddress3"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                if (export.exportFieldMap.ContainsKey("billingPostcode")) { salesOrderRecord.billingPostcode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("billingPostcode"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                if (export.exportFieldMap.ContainsKey("billingRegionName")) { salesOrderRecord.billingRegionName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("billingRegionName"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                if (export.exportFieldMap.ContainsKey("billingCountryName")) { salesOrderRecord.billingCountryName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("billingCountryName"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                if (export.exportFieldMap.ContainsKey("billingCountryCodeISO2")) { salesOrderRecord.billingCountryCodeISO2 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("billingCountryCodeISO2"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                if (export.exportFieldMap.ContainsKey("billingCountryCodeISO3")) { salesOrderRecord.billingCountryCodeISO3 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("billingCountryCodeISO3"), dataRecord, recordIndex, recordSetIndex, pageNumber);}

                // The order-level email is distinct from deliveryEmail and billingEmail. It is
                // read from its own mapped source field.
                if (export.exportFieldMap.ContainsKey("email")) { salesOrderRecord.email = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("email"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                // The line, product, labour and download counts go through the int reader. The
                // method does not compare them with one another or with any line records, so a
                // count that disagrees with the actual lines passes through unchanged.
                if (export.exportFieldMap.ContainsKey("totalLines")) { salesOrderRecord.totalLines = UtilsDataParserWebServiceJSON.getRecordFieldValueInt(export.getDataMappingSourceField("totalLines"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                if (export.exportFieldMap.ContainsKey("totalProducts")) { salesOrderRecord.totalProducts = UtilsDataParserWebServiceJSON.getRecordFieldValueInt(export.getDataMappingSourceField("totalProducts"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                if (export.exportFieldMap.ContainsKey("totalLabour")) { salesOrderRecord.totalLabour = UtilsDataParserWebServiceJSON.getRecordFieldValueInt(export.getDataMappingSourceField("totalLabour"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                if (export.exportFieldMap.ContainsKey("totalDownloads")) { salesOrderRecord.totalDownloads = UtilsDataParserWebServiceJSON.getRecordFieldValueInt(export.getDataMappingSourceField("totalDownloads"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                // The ex-tax, inc-tax and tax totals are each read separately as decimals. No
                // total is computed from the others here. A source with ex 100.00 and inc 110.00
                // but no tax field leaves totalTax unassigned rather than setting it to 10.00.
                if (export.exportFieldMap.ContainsKey("totalPriceExTax")) { salesOrderRecord.totalPriceExTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalPriceExTax"), dataRecord, recordIndex, 0m, recordSetIndex, pageNumber);}
                if (export.exportFieldMap.ContainsKey("totalPriceIncTax")) { salesOrderRecord.totalPriceIncTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalPriceIncTax"), dataRecord, recordIndex, 0m, recordSetIndex, pageNumber);}
                if (export.exportFieldMap.ContainsKey("totalTax")) { salesOrderRecord.totalTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalTax"), dataRecord, recordIndex, 0m, recordSetIndex, pageNumber);}
                // Weight and volume are decimal amounts, and their units come from the separate
                // measure-code fields read at the end of this block.
                if (export.exportFieldMap.ContainsKey("totalWeight")) { salesOrderRecord.totalWeight = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalWeight"), dataRecord, recordIndex, 0m, recordSetIndex, pageNumber);}
                if (export.exportFieldMap.ContainsKey("totalVolume")) { salesOrderRecord.totalVolume = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalVolume"), dataRecord, recordIndex, 0m, recordSetIndex, pageNumber);}
                // The surcharge item count is the only integer among the surcharge fields, and the
                // three surcharge money totals are decimals read the same way as the order totals.
                if (export.exportFieldMap.ContainsKey("totalSurchargeItems")) { salesOrderRecord.totalSurchargeItems = UtilsDataParserWebServiceJSON.getRecordFieldValueInt(export.getDataMappingSourceField("totalSurchargeItems"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                if (export.exportFieldMap.ContainsKey("totalSurchargeExTax")) { salesOrderRecord.totalSurchargeExTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalSurchargeExTax"), dataRecord, recordIndex, 0m, recordSetIndex, pageNumber);}
                if (export.exportFieldMap.ContainsKey("totalSurchargeIncTax")) { salesOrderRecord.totalSurchargeIncTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalSurchargeIncTax"), dataRecord, recordIndex, 0m, recordSetIndex, pageNumber);}
                if (export.exportFieldMap.ContainsKey("totalSurchargeTax")) { salesOrderRecord.totalSurchargeTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalSurchargeTax"), dataRecord, recordIndex, 0m, recordSetIndex, pageNumber);}
                // The undiscounted totals are read directly from the source like the discounted
                // ones above. Nothing derives a discount amount by subtracting one from the other.
                if (export.exportFieldMap.ContainsKey("totalPriceUndiscountedExTax")) { salesOrderRecord.totalPriceUndiscountedExTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalPriceUndiscountedExTax"), dataRecord, recordIndex, 0m, recordSetIndex, pageNumber);}
                if (export.exportFieldMap.ContainsKey("totalPriceUndiscountedIncTax")) { salesOrderRecord.totalPriceUndiscountedIncTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalPriceUndiscountedIncTax"), dataRecord, recordIndex, 0m, recordSetIndex, pageNumber);}
                if (export.exportFieldMap.ContainsKey("totalPriceUndiscountedTax")) { salesOrderRecord.totalPriceUndiscountedTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalPriceUndiscountedTax"), dataRecord, recordIndex, 0m, recordSetIndex, pageNumber);}
                // The instructions text is copied as a single string, with any line breaks or
                // formatting left as the reader returns them.
                if (export.exportFieldMap.ContainsKey("instructions")) { salesOrderRecord.instructions = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("instructions"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                // The freight carrier fields are read one by one as strings. None is required, and
                // the carrier name is not looked up from the code.
                if (export.exportFieldMap.ContainsKey("freightCarrierCode")) { salesOrderRecord.freightCarrierCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("freightCarrierCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                if (export.exportFieldMap.ContainsKey("freightCarrierName")) { salesOrderRecord.freightCarrierName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("freightCarrierName"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                if (export.exportFieldMap.ContainsKey("freightSystemRefCode")) { salesOrderRecord.freightSystemRefCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("freightSystemRefCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                if (export.exportFieldMap.ContainsKey("freightCarrierConsignCode")) { salesOrderRecord.freightCarrierConsignCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("freightCarrierConsignCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                if (export.exportFieldMap.ContainsKey("freightCarrierTrackingCode")) { salesOrderRecord.freightCarrierTrackingCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("freightCarrierTrackingCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                if (export.exportFieldMap.ContainsKey("freightCarrierServiceCode")) { salesOrderRecord.freightCarrierServiceCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("freightCarrierServiceCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                if (export.exportFieldMap.ContainsKey("freightCarrierAccountCode")) { salesOrderRecord.freightCarrierAccountCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("freightCarrierAccountCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                // isDropship is kept as a string on the record rather than parsed into a boolean
                // here. Whatever text the source holds, such as "true", "1" or "Y", is passed
                // through for the receiving side to interpret.
                if (export.exportFieldMap.ContainsKey("isDropship")) { salesOrderRecord.isDropship = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("isDropship"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                // The location fields describe the order's own location, while the external
                // location fields below carry the other system's IDs and codes. Both sets are read
                // independently.
                if (export.exportFieldMap.ContainsKey("keyLocationID")) { salesOrderRecord.keyLocationID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyLocationID"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                if (export.exportFieldMap.ContainsKey("locationCode")) { salesOrderRecord.locationCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("locationCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                if (export.exportFieldMap.ContainsKey("locationName")) { salesOrderRecord.locationName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("locationName"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                // isMultiLocation, like isDropship, is stored as raw text with no conversion in
                // this method.
                if (export.exportFieldMap.ContainsKey("isMultiLocation")) { salesOrderRecord.isMultiLocation = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("isMultiLocation"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                if (export.exportFieldMap.ContainsKey("externalKeyLocationID")) { salesOrderRecord.externalKeyLocationID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("externalKeyLocationID"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                if (export.exportFieldMap.ContainsKey("externalLocationCode")) { salesOrderRecord.externalLocationCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("externalLocationCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                if (export.exportFieldMap.ContainsKey("externalLocationName")) { salesOrderRecord.externalLocationName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("externalLocationName"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                if (export.exportFieldMap.ContainsKey("shippingMethod")) { salesOrderRecord.shippingMethod = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("shippingMethod"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                if (export.exportFieldMap.ContainsKey("shippingMethod")) { salesOrderRecord.shippingMethod = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("shippingMethod"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                // The account discount rate is a decimal read with the same 0m argument as the
                // other decimal fields. No scaling is applied here, so a source value of 15 stays
                // 15 and is not turned into 0.15.
                if (export.exportFieldMap.ContainsKey("accountDiscountRate")) { salesOrderRecord.accountDiscountRate = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("accountDiscountRate"), dataRecord, recordIndex, 0m, recordSetIndex, pageNumber);}
                if (export.exportFieldMap.ContainsKey("accountTerritory")) { salesOrderRecord.accountTerritory = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("accountTerritory"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                // isProductsDelivered is another text flag passed through without being parsed.
                if (export.exportFieldMap.ContainsKey("isProductsDelivered")) { salesOrderRecord.isProductsDelivered = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("isProductsDelivered"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                // The measure codes pair with totalVolume and totalWeight above. The numbers are
                // not converted between units in this method.
                if (export.exportFieldMap.ContainsKey("totalVolumeMeasureCode")) { salesOrderRecord.totalVolumeMeasureCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("totalVolumeMeasureCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);}
                if (export.exportFieldMap.ContainsKey("totalWeightMeasureCode")) { salesOrderRecord.totalWeightMeasureCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("totalWeightMeasureCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);}

                // Add To Lists
                recordList.Add(salesOrderRecord);
                // The ID is stored upper-cased, so later lookups in this set must upper-case their
                // key too, or "so-1001" and "SO-1001" would not match. The surrounding block has
                // already checked that the ID is not null or whitespace, so ToUpper always has a
                // string to act on. After this line the set is no longer empty, which closes the
                // gate above for every later call that shares the same set.
                uniqueKeyRecordIDList.Add(salesOrderRecord.keySalesOrderID.ToUpper());
            }
            // This assignment runs on every path: after a full build, when the gate was closed,
            // and when the ID was blank. The caller's reference therefore always ends up holding
            // the ID just read, in its source casing, even for records that were not added to the
            // list.
            lastKeyRecordID = salesOrderRecord.keySalesOrderID; // record id for last added record
            // The returned object is the same instance that was added to recordList when the gate
            // was open. Otherwise it is a new record not held in the list, with only
            // keySalesOrderID assigned.
            return salesOrderRecord;
        }   
    }

}
