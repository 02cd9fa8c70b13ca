using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Windows.Forms;
using Newtonsoft.Json;

using Newtonsoft.Json.Linq;

using EcommerceStandardsDocuments;
using ConnectorLibrary;

namespace AdaptorGeneric1
{
    public partial class AdaptorDataSourceTypeWSJSONDataExporter
    {
        #region Create Record Series for Each Document Type  - Contains Generic Parser Logic!!! - CUSTOM INTEGRATIONS - DOCUMENT MAPPING STEP

        /// <summary>
        /// Builds one credit line from a JSON record and appends it to recordList, but only when
        /// its parent credit was already picked. It returns null and adds nothing when the line is
        /// skipped, so callers must check for null before using the result. Fields that have no
        /// entry in exportFieldMap keep the record's default values and are never read from the
        /// JSON.
        /// </summary>
        public static ESDRecordCustomerAccountEnquiryCreditLine addCustomerAccountEnquiryCreditLineRecordToList(AdaptorDataMapping export, JToken dataRecord, int recordNumber, int recordSetIndex, int recordIndex, int pageNumber, ref string lastKeyRecordID, ref string lastKeyRecordID2, ref string lastKeyRecordID3, List<ESDRecordCustomerAccountEnquiryCreditLine> recordList, HashSet<string> uniqueKeyRecordIDList, JObject requestParams)
        {
            ESDRecordCustomerAccountEnquiryCreditLine record = new ESDRecordCustomerAccountEnquiryCreditLine();

            #region Include only new records if configured
            // The parent filter runs only when keyCreditID is mapped. Without that mapping, every
            // credit line is kept, whatever its parent.
            if (export.exportFieldMap.ContainsKey("keyCreditID"))
            {
                // The parent ID is read only for this check and is never stored on the line
                // record, so the line keeps no link to its credit unless another mapped field
                // supplies one.
                string uniqueKeyRecordID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyCreditID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                // uniqueKeyRecordIDList holds the IDs of the parent documents picked earlier. A
                // line passes only if its parent ID matches one of them exactly. If the mapped
                // value resolves to null or to an empty string, the line passes only when that
                // same value is in the set.
                if (!uniqueKeyRecordIDList.Contains(uniqueKeyRecordID))
                {
                    return null; //Skip this record
                }
            }
            #endregion Include only new records if configured
            // Each field is read only if it is mapped, so a mapping that names a field the JSON
            // lacks is handled by the parser, not here. Any of these fields may be left unset.
            if (export.exportFieldMap.ContainsKey("keyCreditLineID")) { record.keyCreditLineID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyCreditLineID"), dataRecord, recordIndex, recordSetIndex, pageNumber); }
            if (export.exportFieldMap.ContainsKey("description")) { record.description = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("description"), dataRecord, recordIndex, recordSetIndex, pageNumber); }
            if (export.exportFieldMap.ContainsKey("currencyCode")) { record.currencyCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("currencyCode"), dataRecord, recordIndex, recordSetIndex, pageNumber); }
            if (export.exportFieldMap.ContainsKey("lineItemCode")) { record.lineItemCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("lineItemCode"), dataRecord, recordIndex, recordSetIndex, pageNumber); }
            if (export.exportFieldMap.ContainsKey("lineItemID")) { record.lineItemID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("lineItemID"), dataRecord, recordIndex, recordSetIndex, pageNumber); }
            if (export.exportFieldMap.ContainsKey("lineType")) { record.lineType = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("lineType"), dataRecord, recordIndex, recordSetIndex, pageNumber); }
            // Decimal fields go through the decimal reader with 0 passed in the same position each
            // time. String fields use the string reader without that argument.
            if (export.exportFieldMap.ContainsKey("quantity")) { record.quantity = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("quantity"), dataRecord, recordIndex, 0, recordSetIndex, pageNumber); }
            if (export.exportFieldMap.ContainsKey("taxCode")) { record.taxCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("taxCode"), dataRecord, recordIndex, recordSetIndex, pageNumber); }
            if (export.exportFieldMap.ContainsKey("taxCodeRatePercent")) { record.taxCodeRatePercent = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("taxCodeRatePercent"), dataRecord, recordIndex, 0, recordSetIndex, pageNumber); }
            if (export.exportFieldMap.ContainsKey("totalPriceExTax")) { record.totalPriceExTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalPriceExTax"), dataRecord, recordIndex, 0, recordSetIndex, pageNumber); }
            if (export.exportFieldMap.ContainsKey("totalPriceIncTax")) { record.totalPriceIncTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalPriceIncTax"), dataRecord, recordIndex, 0, recordSetIndex, pageNumber); }
            if (export.exportFieldMap.ContainsKey("totalPriceTax")) { record.totalPriceTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalPriceTax"), dataRecord, recordIndex, 0, recordSetIndex, pageNumber); }
            if (export.exportFieldMap.ContainsKey("unit")) { record.unit = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("unit"), dataRecord, recordIndex, recordSetIndex, pageNumber); }
            if (export.exportFieldMap.ContainsKey("priceExTax")) { record.priceExTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("priceExTax"), dataRecord, recordIndex, 0, recordSetIndex, pageNumber); }
            if (export.exportFieldMap.ContainsKey("priceIncTax")) { record.priceIncTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("priceIncTax"), dataRecord, recordIndex, 0, recordSetIndex, pageNumber); }
            if (export.exportFieldMap.ContainsKey("priceTax")) { record.priceTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("priceTax"), dataRecord, recordIndex, 0, recordSetIndex, pageNumber); }
            if (export.exportFieldMap.ContainsKey("language")) { record.language = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("language"), dataRecord, recordIndex, recordSetIndex, pageNumber); }

            // The record is appended to recordList before it is returned, so a line that passed
            // the filter is always in the list.
            recordList.Add(record);
            return record;
        }

        /// <summary>
        /// Builds one payment line the same way as a credit line: it returns null and adds nothing
        /// when the parent payment was not picked. Only mapped fields are filled.
        /// </summary>
        public static ESDRecordCustomerAccountEnquiryPaymentLine addCustomerAccountEnquiryPaymentLineRecordToList(AdaptorDataMapping export, JToken dataRecord, int recordNumber, int recordSetIndex, int recordIndex, int pageNumber, ref string lastKeyRecordID, ref string lastKeyRecordID2, ref string lastKeyRecordID3, List<ESDRecordCustomerAccountEnquiryPaymentLine> recordList, HashSet<string> uniqueKeyRecordIDList, JObject requestParams)
        {
            ESDRecordCustomerAccountEnquiryPaymentLine record = new ESDRecordCustomerAccountEnquiryPaymentLine();

            #region Include only new records if configured
            // The filter on the parent payment applies only when keyPaymentID is mapped.
            // Otherwise, every payment line is kept.
            if (export.exportFieldMap.ContainsKey("keyPaymentID"))
            {
                // The parent ID is used only for the filter and is not copied onto the line.
                string uniqueKeyRecordID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyPaymentID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                if (!uniqueKeyRecordIDList.Contains(uniqueKeyRecordID))
                {
                    return null; //Skip this record
                }
            }
            #endregion Include only new records if configured
            // amount is the only decimal field on a payment line. Every other mapped field is read
            // as a string.
            if (export.exportFieldMap.ContainsKey("keyPaymentLineID")) { record.keyPaymentLineID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyPaymentLineID"), dataRecord, recordIndex, recordSetIndex, pageNumber); }
            if (export.exportFieldMap.ContainsKey("description")) { record.description = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("description"), dataRecord, recordIndex, recordSetIndex, pageNumber); }
            if (export.exportFieldMap.ContainsKey("currencyCode")) { record.currencyCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("currencyCode"), dataRecord, recordIndex, recordSetIndex, pageNumber); }
            if (export.exportFieldMap.ContainsKey("lineItemCode")) { record.lineItemCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("lineItemCode"), dataRecord, recordIndex, recordSetIndex, pageNumber); }
            if (export.exportFieldMap.ContainsKey("lineItemID")) { record.lineItemID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("lineItemID"), dataRecord, recordIndex, recordSetIndex, pageNumber); }
            if (export.exportFieldMap.ContainsKey("lineType")) { record.lineType = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("lineType"), dataRecord, recordIndex, recordSetIndex, pageNumber); }
            if (export.exportFieldMap.ContainsKey("amount")) { record.amount = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("amount"), dataRecord, recordIndex, 0, recordSetIndex, pageNumber); }
            if (export.exportFieldMap.ContainsKey("language")) { record.language = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("language"), dataRecord, recordIndex, recordSetIndex, pageNumber); }

            recordList.Add(record);
            return record;
        }

        /// <summary>
        /// Builds one quote line with the same skip rule, keyed on the parent quote. It returns
        /// null and leaves recordList unchanged when the quote was not picked. It fills more fields
        /// than the other line types: location, reference and quantity quoted.
        /// </summary>
        public static ESDRecordCustomerAccountEnquiryQuoteLine addCustomerAccountEnquiryQuoteLineRecordToList(AdaptorDataMapping export, JToken dataRecord, int recordNumber, int recordSetIndex, int recordIndex, int pageNumber, ref string lastKeyRecordID, ref string lastKeyRecordID2, ref string lastKeyRecordID3, List<ESDRecordCustomerAccountEnquiryQuoteLine> recordList, HashSet<string> uniqueKeyRecordIDList, JObject requestParams)
        {
            ESDRecordCustomerAccountEnquiryQuoteLine record = new ESDRecordCustomerAccountEnquiryQuoteLine();

            #region Include only new records if configured
            // When keyQuoteID is not mapped, no quote lines are filtered out.
            if (export.exportFieldMap.ContainsKey("keyQuoteID"))
            {
                // The quote ID decides only whether the line is kept. It is not stored on the
                // record.
                string uniqueKeyRecordID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyQuoteID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                if (!uniqueKeyRecordIDList.Contains(uniqueKeyRecordID))
                {
                    return null; //Skip this record
                }
            }
            #endregion Include only new records if configured
            // Unmapped fields keep their default values on the record, so a quote line can come
            // out with only some of these fields set.
            if (export.exportFieldMap.ContainsKey("keyQuoteLineID")) { record.keyQuoteLineID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyQuoteLineID"), dataRecord, recordIndex, recordSetIndex, pageNumber); }
            if (export.exportFieldMap.ContainsKey("description")) { record.description = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("description"), dataRecord, recordIndex, recordSetIndex, pageNumber); }
            if (export.exportFieldMap.ContainsKey("currencyCode")) { record.currencyCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("currencyCode"), dataRecord, recordIndex, recordSetIndex, pageNumber); }
            if (export.exportFieldMap.ContainsKey("lineItemCode")) { record.lineItemCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("lineItemCode"), dataRecord, recordIndex, recordSetIndex, pageNumber); }
            if (export.exportFieldMap.ContainsKey("lineItemID")) { record.lineItemID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("lineItemID"), dataRecord, recordIndex, recordSetIndex, pageNumber); }
            if (export.exportFieldMap.ContainsKey("lineType")) { record.lineType = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("lineType"), dataRecord, recordIndex, recordSetIndex, pageNumber); }
            // The location code and keyLocationID are read independently. Mapping one does not
            // fill the other.
            if (export.exportFieldMap.ContainsKey("locationCode")) { record.locationCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("locationCode"), dataRecord, recordIndex, recordSetIndex, pageNumber); }
            if (export.exportFieldMap.ContainsKey("keyLocationID")) { record.keyLocationID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyLocationID"), dataRecord, recordIndex, recordSetIndex, pageNumber); }
            // quantityQuoted is read as a decimal in the same way as the price and tax fields.
            if (export.exportFieldMap.ContainsKey("quantityQuoted")) { record.quantityQuoted = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("quantityQuoted"), dataRecord, recordIndex, 0, recordSetIndex, pageNumber); }
            if (export.exportFieldMap.ContainsKey("taxCode")) { record.taxCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("taxCode"), dataRecord, recordIndex, recordSetIndex, pageNumber); }
            if (export.exportFieldMap.ContainsKey("taxCodeRatePercent")) { record.taxCodeRatePercent = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("taxCodeRatePercent"), dataRecord, recordIndex, 0, recordSetIndex, pageNumber); }
            if (export.exportFieldMap.ContainsKey("totalPriceExTax")) { record.totalPriceExTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalPriceExTax"), dataRecord, recordIndex, 0, recordSetIndex, pageNumber); }
            if (export.exportFieldMap.ContainsKey("totalPriceIncTax")) { record.totalPriceIncTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalPriceIncTax"), dataRecord, recordIndex, 0, recordSetIndex, pageNumber); }
            if (export.exportFieldMap.ContainsKey("totalPriceTax")) { record.totalPriceTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("totalPriceTax"), dataRecord, recordIndex, 0, recordSetIndex, pageNumber); }
            if (export.exportFieldMap.ContainsKey("unit")) { record.unit = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("unit"), dataRecord, recordIndex, recordSetIndex, pageNumber); }
            if (export.exportFieldMap.ContainsKey("priceExTax")) { record.priceExTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("priceExTax"), dataRecord, recordIndex, 0, recordSetIndex, pageNumber); }
            if (export.exportFieldMap.ContainsKey("priceIncTax")) { record.priceIncTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("priceIncTax"), dataRecord, recordIndex, 0, recordSetIndex, pageNumber); }
            if (export.exportFieldMap.ContainsKey("priceTax")) { record.priceTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("priceTax"), dataRecord, recordIndex, 0, recordSetIndex, pageNumber); }
            if (export.exportFieldMap.ContainsKey("language")) { record.language = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("language"), dataRecord, recordIndex, recordSetIndex, pageNumber); }
            if (export.exportFieldMap.ContainsKey("referenceLineCode")) { record.referenceLineCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("referenceLineCode"), dataRecord, recordIndex, recordSetIndex, pageNumber); }
            if (export.exportFieldMap.ContainsKey("referenceLineItemCode")) { record.referenceLineItemCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("referenceLineItemCode"), dataRecord, recordIndex, recordSetIndex, pageNumber); }
            if (export.exportFieldMap.ContainsKey("referenceLineItemCode")) { record.referenceLineItemCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("referenceLineItemCode"), dataRecord, recordIndex, recordSetIndex, pageNumber); }

            // Only lines that passed the parent check reach this point, so recordList holds no
            // line whose quote was absent from uniqueKeyRecordIDList when keyQuoteID is mapped.
            recordList.Add(record);
            return record;
        }
        #endregion Create Record Series for Each Document Type - Contains Generic Parser Logic!!!
    }
}
