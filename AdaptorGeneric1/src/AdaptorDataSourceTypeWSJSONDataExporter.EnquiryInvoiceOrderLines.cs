/*
 * Turns single JSON data records into customer-account enquiry line records for invoices, sale
 * orders and back orders, one static method per record type. Each method checks whether the
 * record's parent key is in a caller-supplied set of wanted parents, and returns null without
 * touching the output list when it is not. Otherwise it copies every field named in the export's
 * field map out of the JSON token, using the string or decimal parser helper to match the field's
 * type. It then appends the finished record to the caller's list and returns it, so the caller
 * both gathers records through the shared list and sees each outcome through the return value.
 */
using ConnectorLibrary;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SQLite;
using System.Windows.Forms;
using EcommerceStandardsDocuments;

namespace AdaptorGeneric1
{
    public partial class AdaptorDataSourceTypeWSJSONDataExporter
    {
        /// <summary>
        /// Builds one invoice line record from dataRecord and appends it to recordList, or returns
        /// null when the line's parent invoice key is not in uniqueKeyRecordIDList. The record
        /// index, record-set index and page number are passed with every field lookup, so the
        /// parser helper can locate the value within paged, nested results. A null return means the
        /// list was left unchanged; a non-null return is the same object that was just appended.
        /// </summary>
        public static ESDRecordCustomerAccountEnquiryInvoiceLine addCustomerAccountEnquiryInvoiceLineRecordToList(AdaptorDataMapping export, JToken dataRecord, int recordNumber, int recordSetIndex, int recordIndex, int pageNumber, ref string lastKeyRecordID, ref string lastKeyRecordID2, ref string lastKeyRecordID3, List<ESDRecordCustomerAccountEnquiryInvoiceLine> recordList, HashSet<string> uniqueKeyRecordIDList, JObject requestParams)
        {
            // The record is created before the parent filter runs, but it only reaches recordList
            // once every mapped field has been copied onto it.
            ESDRecordCustomerAccountEnquiryInvoiceLine esdrecord = new ESDRecordCustomerAccountEnquiryInvoiceLine();

            // The parent filter only applies when the export maps keyInvoiceID. With no such
            // mapping, every line passes and is appended.
            if (export.exportFieldMap.ContainsKey("keyInvoiceID"))
            {
                // The parent invoice key is read only for the membership test below and is never
                // stored on the record. To export it as well, it would need its own assignment.
                string keyInvoiceID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyInvoiceID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                // A null set turns filtering off here, so every line passes when the caller has no
                // list of wanted invoices.
                if (uniqueKeyRecordIDList != null)
                {
                    // Membership is an exact lookup using the set's own comparer. Example: with
                    // the set holding "INV1", a line whose mapped keyInvoiceID reads "INV2"
                    // returns null and recordList is not touched. A line reading "INV1" carries on
                    // to field mapping.
                    if ((!uniqueKeyRecordIDList.Contains(keyInvoiceID)))
                    {
                        //Not a unique record - do not add to record.
                        return null;
                    }
                }

            }

            // From here on, each block copies one field only when the export's field map has an
            // entry for it. Unmapped fields keep whatever value the newly constructed record gives
            // them, and the source field lookup is skipped for them. Identifier and text fields go
            // through the string helper.
            if (export.exportFieldMap.ContainsKey("keyInvoiceLineID"))
            {
                esdrecord.keyInvoiceLineID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyInvoiceLineID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            }
            if (export.exportFieldMap.ContainsKey("description"))
            {
                esdrecord.description = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("description"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            }
            if (export.exportFieldMap.ContainsKey("currencyCode"))
            {
                esdrecord.currencyCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("currencyCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            }
            if (export.exportFieldMap.ContainsKey("lineItemCode"))
            {
                esdrecord.lineItemCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("lineItemCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            }
            if (export.exportFieldMap.ContainsKey("lineItemID"))
            {
                esdrecord.lineItemID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("lineItemID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            }
            if (export.exportFieldMap.ContainsKey("lineType"))
            {
                esdrecord.lineType = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("lineType"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            }
            if (export.exportFieldMap.ContainsKey("locationCode"))
            {
                esdrecord.locationCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("locationCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            }
            if (export.exportFieldMap.ContainsKey("keyLocationID"))
            {
                esdrecord.keyLocationID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyLocationID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            }
            // Quantity, price and tax fields go through the decimal helper. The named
            // recordSetIndex and pageNumber arguments bind to the same parameters the string calls
            // fill by position.
            if (export.exportFieldMap.ContainsKey("quantityBackordered"))
            {
                esdrecord.quantityBackordered = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("quantityBackordered"), dataRecord, recordIndex, recordSetIndex: recordSetIndex, pageNumber: pageNumber);
            }
            if (export.exportFieldMap.ContainsKey("quantityDelivered"))
            {
                esdrecord.quantityDelivered = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("quantityDelivered"), dataRecord, recordIndex, recordSetIndex: recordSetIndex, pageNumber: pageNumber);
            }
            if (export.exportFieldMap.ContainsKey("quantityOrdered"))
            {
                esdrecord.quantityOrdered = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("quantityOrdered"), dataRecord, recordIndex, recordSetIndex: recordSetIndex, pageNumber: pageNumber);
            }
            if (export.exportFieldMap.ContainsKey("taxCode"))
            {
                esdrecord.taxCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("taxCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            }
            // The tax rate is copied as a separate mapped value. None of the price, tax or total
            // fields below are worked out from one another, so each must be mapped to be filled.
            if (export.exportFieldMap.ContainsKey("taxCodeRatePercent"))
            {
                esdrecord.taxCodeRatePercent = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("taxCodeRatePercent"), dataRecord, recordIndex, recordSetIndex: recordSetIndex, pageNumber: pageNumber);
            }
            if (export.exportFieldMap.ContainsKey("totalPriceExTax"))
            {
                esdrecord.totalPriceExTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalPriceExTax"), dataRecord, recordIndex, recordSetIndex: recordSetIndex, pageNumber: pageNumber);
            }
            if (export.exportFieldMap.ContainsKey("totalPriceIncTax"))
            {
                esdrecord.totalPriceIncTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalPriceIncTax"), dataRecord, recordIndex, recordSetIndex: recordSetIndex, pageNumber: pageNumber);
            }
            if (export.exportFieldMap.ContainsKey("totalPriceTax"))
            {
                esdrecord.totalPriceTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalPriceTax"), dataRecord, recordIndex, recordSetIndex: recordSetIndex, pageNumber: pageNumber);
            }
            if (export.exportFieldMap.ContainsKey("unit"))
            {
                esdrecord.unit = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("unit"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            }
            // Unit prices and line totals are independent mappings. Mapping priceExTax alone fills
            // only priceExTax; priceIncTax and priceTax are not derived from it.
            if (export.exportFieldMap.ContainsKey("priceExTax"))
            {
                esdrecord.priceExTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("priceExTax"), dataRecord, recordIndex, recordSetIndex: recordSetIndex, pageNumber: pageNumber);
            }
            if (export.exportFieldMap.ContainsKey("priceIncTax"))
            {
                esdrecord.priceIncTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("priceIncTax"), dataRecord, recordIndex, recordSetIndex: recordSetIndex, pageNumber: pageNumber);
            }
            if (export.exportFieldMap.ContainsKey("priceTax"))
            {
                esdrecord.priceTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("priceTax"), dataRecord, recordIndex, recordSetIndex: recordSetIndex, pageNumber: pageNumber);
            }
            // The language and the two reference-code fields are plain string copies, like the
            // other text fields above.
            if (export.exportFieldMap.ContainsKey("language"))
            {
                esdrecord.language = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("language"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            }
            // referenceLineCode and referenceLineItemCode are read from their own mapped source
            // fields, separate from lineItemCode.
            if (export.exportFieldMap.ContainsKey("referenceLineCode"))
            {
                esdrecord.referenceLineCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("referenceLineCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            }
            if (export.exportFieldMap.ContainsKey("referenceLineItemCode"))
            {
                esdrecord.referenceLineItemCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("referenceLineItemCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            }

            // The record is appended whether or not any fields were mapped, so an export that maps
            // only keyInvoiceID still adds one record per passing line. No check is made here for
            // a line ID already in the list.
            recordList.Add(esdrecord);

            //Set return value:
            return esdrecord;
        }
        /// <summary>
        /// Builds one sale order line record from dataRecord and appends it to recordList, or
        /// returns null when the parent order key is not wanted. It follows the same steps as the
        /// invoice variant but uses the keyOrderSaleID and keyOrderSaleLineID mappings.
        /// </summary>
        public static ESDRecordCustomerAccountEnquiryOrderSaleLine addCustomerAccountEnquiryOrderSaleLineRecordToList(AdaptorDataMapping export, JToken dataRecord, int recordNumber, int recordSetIndex, int recordIndex, int pageNumber, ref string lastKeyRecordID, ref string lastKeyRecordID2, ref string lastKeyRecordID3, List<ESDRecordCustomerAccountEnquiryOrderSaleLine> recordList, HashSet<string> uniqueKeyRecordIDList, JObject requestParams)
        {
            // As with invoices, a record created here is discarded unless it passes the filter.
            ESDRecordCustomerAccountEnquiryOrderSaleLine esdrecord = new ESDRecordCustomerAccountEnquiryOrderSaleLine();

            // Filtering happens only when keyOrderSaleID is mapped; without that mapping every
            // line is appended.
            if (export.exportFieldMap.ContainsKey("keyOrderSaleID"))
            {
                // The order key is used only for the membership test and is not copied onto the
                // record.
                string keyOrderSaleID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyOrderSaleID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                // The set is used here with no null check, so callers must pass a set whenever the
                // export maps keyOrderSaleID. Example: with the set holding "SO5", a line whose
                // key reads "SO6" returns null and adds nothing.
                if (!uniqueKeyRecordIDList.Contains(keyOrderSaleID))
                {
                    //Not a unique record - do not add to record.
                    return null;
                }
            }

            // The mapped fields are copied in the same order and with the same helpers as for
            // invoice lines. Each field is read only when it appears in the export's field map.
            if (export.exportFieldMap.ContainsKey("keyOrderSaleLineID"))
            {
                esdrecord.keyOrderSaleLineID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyOrderSaleLineID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            }
            if (export.exportFieldMap.ContainsKey("description"))
            {
                esdrecord.description = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("description"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            }
            if (export.exportFieldMap.ContainsKey("currencyCode"))
            {
                esdrecord.currencyCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("currencyCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            }
            if (export.exportFieldMap.ContainsKey("lineItemCode"))
            {
                esdrecord.lineItemCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("lineItemCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            }
            if (export.exportFieldMap.ContainsKey("lineItemID"))
            {
                esdrecord.lineItemID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("lineItemID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            }
            if (export.exportFieldMap.ContainsKey("lineType"))
            {
                esdrecord.lineType = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("lineType"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            }
            if (export.exportFieldMap.ContainsKey("locationCode"))
            {
                esdrecord.locationCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("locationCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            }
            if (export.exportFieldMap.ContainsKey("keyLocationID"))
            {
                esdrecord.keyLocationID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyLocationID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            }
            // Quantities are parsed as decimals through the named-argument form of the decimal
            // helper.
            if (export.exportFieldMap.ContainsKey("quantityBackordered"))
            {
                esdrecord.quantityBackordered = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("quantityBackordered"), dataRecord, recordIndex, recordSetIndex: recordSetIndex, pageNumber: pageNumber);
            }
            if (export.exportFieldMap.ContainsKey("quantityDelivered"))
            {
                esdrecord.quantityDelivered = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("quantityDelivered"), dataRecord, recordIndex, recordSetIndex: recordSetIndex, pageNumber: pageNumber);
            }
            if (export.exportFieldMap.ContainsKey("quantityOrdered"))
            {
                esdrecord.quantityOrdered = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("quantityOrdered"), dataRecord, recordIndex, recordSetIndex: recordSetIndex, pageNumber: pageNumber);
            }
            if (export.exportFieldMap.ContainsKey("taxCode"))
            {
                esdrecord.taxCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("taxCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            }
            // As with invoice lines, the tax rate and the price fields below are each taken
            // straight from their own mapping, with no arithmetic between them.
            if (export.exportFieldMap.ContainsKey("taxCodeRatePercent"))
            {
                esdrecord.taxCodeRatePercent = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("taxCodeRatePercent"), dataRecord, recordIndex, recordSetIndex: recordSetIndex, pageNumber: pageNumber);
            }
            if (export.exportFieldMap.ContainsKey("totalPriceExTax"))
            {
                esdrecord.totalPriceExTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalPriceExTax"), dataRecord, recordIndex, recordSetIndex: recordSetIndex, pageNumber: pageNumber);
            }
            if (export.exportFieldMap.ContainsKey("totalPriceIncTax"))
            {
                esdrecord.totalPriceIncTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalPriceIncTax"), dataRecord, recordIndex, recordSetIndex: recordSetIndex, pageNumber: pageNumber);
            }
            if (export.exportFieldMap.ContainsKey("totalPriceTax"))
            {
                esdrecord.totalPriceTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalPriceTax"), dataRecord, recordIndex, recordSetIndex: recordSetIndex, pageNumber: pageNumber);
            }
            if (export.exportFieldMap.ContainsKey("unit"))
            {
                esdrecord.unit = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("unit"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            }
            // Each unit-price field needs its own mapping entry to be filled.
            if (export.exportFieldMap.ContainsKey("priceExTax"))
            {
                esdrecord.priceExTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("priceExTax"), dataRecord, recordIndex, recordSetIndex: recordSetIndex, pageNumber: pageNumber);
            }
            if (export.exportFieldMap.ContainsKey("priceIncTax"))
            {
                esdrecord.priceIncTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("priceIncTax"), dataRecord, recordIndex, recordSetIndex: recordSetIndex, pageNumber: pageNumber);
            }
            if (export.exportFieldMap.ContainsKey("priceTax"))
            {
                esdrecord.priceTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("priceTax"), dataRecord, recordIndex, recordSetIndex: recordSetIndex, pageNumber: pageNumber);
            }
            if (export.exportFieldMap.ContainsKey("language"))
            {
                esdrecord.language = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("language"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            }
            // The reference codes are copied as strings when mapped, just as for invoice lines.
            if (export.exportFieldMap.ContainsKey("referenceLineCode"))
            {
                esdrecord.referenceLineCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("referenceLineCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            }
            if (export.exportFieldMap.ContainsKey("referenceLineItemCode"))
            {
                esdrecord.referenceLineItemCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("referenceLineItemCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            }

            // Every line that passes the parent filter is appended once per call. The caller's
            // list collects the results in the order calls are made.
            recordList.Add(esdrecord);

            //Set return value:
            return esdrecord;
        }
        /// <summary>
        /// Builds one back-order line record from dataRecord and appends it to recordList, or
        /// returns null when the parent back-order key is not in the wanted set. It follows the
        /// same steps as the other two methods, adding a quantityAvailable field.
        /// </summary>
        public static ESDRecordCustomerAccountEnquiryBackOrderLine addCustomerAccountEnquiryBackOrderLineRecordToList(AdaptorDataMapping export, JToken dataRecord, int recordNumber, int recordSetIndex, int recordIndex, int pageNumber, ref string lastKeyRecordID, ref string lastKeyRecordID2, ref string lastKeyRecordID3, List<ESDRecordCustomerAccountEnquiryBackOrderLine> recordList, HashSet<string> uniqueKeyRecordIDList, JObject requestParams)
        {
            // The record stays local until the filter passes and all mapped fields have been
            // copied onto it.
            ESDRecordCustomerAccountEnquiryBackOrderLine esdrecord = new ESDRecordCustomerAccountEnquiryBackOrderLine();

            // Filtering applies only when keyBackOrderID is mapped. Without that mapping, all
            // lines are kept.
            if (export.exportFieldMap.ContainsKey("keyBackOrderID"))
            {
                string keyBackOrderID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyBackOrderID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                // As in the sale order variant, the set is used without a null check, so a set
                // must be supplied whenever keyBackOrderID is mapped. A key that is not in the set
                // makes the method return null before any field is parsed.
                if (!uniqueKeyRecordIDList.Contains(keyBackOrderID))
                {
                    //Not a unique record - do not add to record.
                    return null;
                }
            }

            // The line's own key is copied as a string when mapped. The parent back-order key read
            // above is not stored on the record.
            if (export.exportFieldMap.ContainsKey("keyBackOrderLineID"))
            {
                esdrecord.keyBackOrderLineID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyBackOrderLineID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            }
            if (export.exportFieldMap.ContainsKey("description"))
            {
                esdrecord.description = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("description"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            }
            if (export.exportFieldMap.ContainsKey("currencyCode"))
            {
                esdrecord.currencyCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("currencyCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            }
            if (export.exportFieldMap.ContainsKey("lineItemCode"))
            {
                esdrecord.lineItemCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("lineItemCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            }
            if (export.exportFieldMap.ContainsKey("lineItemID"))
            {
                esdrecord.lineItemID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("lineItemID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            }
            if (export.exportFieldMap.ContainsKey("lineType"))
            {
                esdrecord.lineType = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("lineType"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            }
            if (export.exportFieldMap.ContainsKey("locationCode"))
            {
                esdrecord.locationCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("locationCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            }
            if (export.exportFieldMap.ContainsKey("keyLocationID"))
            {
                esdrecord.keyLocationID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyLocationID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            }
            if (export.exportFieldMap.ContainsKey("quantityBackordered"))
            {
                esdrecord.quantityBackordered = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("quantityBackordered"), dataRecord, recordIndex, recordSetIndex: recordSetIndex, pageNumber: pageNumber);
            }
            if (export.exportFieldMap.ContainsKey("quantityDelivered"))
            {
                esdrecord.quantityDelivered = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("quantityDelivered"), dataRecord, recordIndex, recordSetIndex: recordSetIndex, pageNumber: pageNumber);
            }
            if (export.exportFieldMap.ContainsKey("quantityOrdered"))
            {
                esdrecord.quantityOrdered = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("quantityOrdered"), dataRecord, recordIndex, recordSetIndex: recordSetIndex, pageNumber: pageNumber);
            }
            // quantityAvailable is the one field this method copies that the invoice and sale
            // order variants do not. Like the other quantities, it is parsed as a decimal and only
            // when mapped.
            if (export.exportFieldMap.ContainsKey("quantityAvailable"))
            {
                esdrecord.quantityAvailable = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("quantityAvailable"), dataRecord, recordIndex, recordSetIndex: recordSetIndex, pageNumber: pageNumber);
            }
            // The tax code is stored as text, while the rate that follows is parsed as a decimal.
            if (export.exportFieldMap.ContainsKey("taxCode"))
            {
                esdrecord.taxCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("taxCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            }
            if (export.exportFieldMap.ContainsKey("taxCodeRatePercent"))
            {
                esdrecord.taxCodeRatePercent = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("taxCodeRatePercent"), dataRecord, recordIndex, recordSetIndex: recordSetIndex, pageNumber: pageNumber);
            }
            if (export.exportFieldMap.ContainsKey("totalPriceExTax"))
            {
                esdrecord.totalPriceExTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalPriceExTax"), dataRecord, recordIndex, recordSetIndex: recordSetIndex, pageNumber: pageNumber);
            }
            if (export.exportFieldMap.ContainsKey("totalPriceIncTax"))
            {
                esdrecord.totalPriceIncTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalPriceIncTax"), dataRecord, recordIndex, recordSetIndex: recordSetIndex, pageNumber: pageNumber);
            }
            if (export.exportFieldMap.ContainsKey("totalPriceTax"))
            {
                esdrecord.totalPriceTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalPriceTax"), dataRecord, recordIndex, recordSetIndex: recordSetIndex, pageNumber: pageNumber);
            }
            if (export.exportFieldMap.ContainsKey("unit"))
            {
                esdrecord.unit = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("unit"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            }
            if (export.exportFieldMap.ContainsKey("priceExTax"))
            {
                esdrecord.priceExTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("priceExTax"), dataRecord, recordIndex, recordSetIndex: recordSetIndex, pageNumber: pageNumber);
            }
            if (export.exportFieldMap.ContainsKey("priceIncTax"))
            {
                esdrecord.priceIncTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("priceIncTax"), dataRecord, recordIndex, recordSetIndex: recordSetIndex, pageNumber: pageNumber);
            }
            if (export.exportFieldMap.ContainsKey("priceTax"))
            {
                esdrecord.priceTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("priceTax"), dataRecord, recordIndex, recordSetIndex: recordSetIndex, pageNumber: pageNumber);
            }
            if (export.exportFieldMap.ContainsKey("language"))
            {
                esdrecord.language = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("language"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            }
            if (export.exportFieldMap.ContainsKey("referenceLineCode"))
            {
                esdrecord.referenceLineCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("referenceLineCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            }
            // This is the last optional field mapping; after it, the record holds every mapped
            // value the source provided.
            if (export.exportFieldMap.ContainsKey("referenceLineItemCode"))
            {
                esdrecord.referenceLineItemCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("referenceLineItemCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            }

            // The passing record is appended to the shared list and also returned, so the caller
            // can work on it further.
            recordList.Add(esdrecord);

            //Set return value:
            return esdrecord;
        }
    }
}
