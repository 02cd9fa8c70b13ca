/*
 * Builds sales order line records, order line tax records and order line attribute profile records
 * from one JSON data record per call, using the export's field mapping to decide which fields to
 * read. Each method creates a new record and reads its identifying field or fields first. Only
 * when those are not blank does it read the remaining mapped fields and append the record to the
 * caller's list. Every read goes through UtilsDataParserWebServiceJSON, with the mapping's source
 * field for that name plus the same record, record index, record set index and page number; text
 * fields use the string reader, while amounts, quantities and dimensions use the decimal reader.
 * Each method returns the record it built whether or not it was added, so the return value alone
 * does not show whether the list grew.
 */
using System;
using System.Collections.Generic;
using ConnectorLibrary;
using EcommerceStandardsDocuments;
using Newtonsoft.Json.Linq;

namespace AdaptorGeneric1
{
    public partial class AdaptorDataSourceTypeWSJSONDataExporter
    {
        #region Record type processing functions

        /// <summary>
        /// Process and add an order sales line record to the supplied record list.
        /// </summary>
        /// <param name="recordList">List of records to add the procesed record to.</param>
        /// <param name="dataRecord">JSON data record.</param>
        /// <param name="recordNumber">Current record number, in all exported record sets.</param>
        public static ESDRecordOrderSaleLine addSalesOrderLineRecordToList(
            AdaptorDataMapping export, JToken dataRecord, int recordNumber, int recordSetIndex, int recordIndex,
            int pageNumber,
            ref string lastKeyRecordID, ref string lastKeyRecordID2, ref string lastKeyRecordID3,
            List<ESDRecordOrderSaleLine> recordList, HashSet<string> uniqueKeyRecordIDList, JObject requestParams)
        {
            // The record is created before any check so that there is always something to return.
            // When lineType turns out blank, the caller still receives this object, but it was
            // never put into recordList and holds only the lineType value.
            var record =
                new ESDRecordOrderSaleLine();
            // lineType is the one field in this method read without first checking exportFieldMap.
            // Whatever the string reader returns for it alone decides whether any other field is
            // read and whether the line is added to the list.
            record.lineType =
                UtilsDataParserWebServiceJSON.getRecordFieldValueString(
                    export.getDataMappingSourceField("lineType"),
                    dataRecord, recordIndex, recordSetIndex, pageNumber);
            // Example: lineType reads as "   ". IsNullOrWhiteSpace returns true, so none of the
            // blocks below run, recordList keeps its count, and the returned record carries only
            // that whitespace lineType.
            if (!String.IsNullOrWhiteSpace(
                record.lineType)) //if there is no line type given for this record, then do not process it
            {
                #region Standard order sale line fields

                // Every block below follows the same rule: a field is read only when its name is a
                // key in exportFieldMap. Otherwise the property keeps the value the new record
                // starts with. The ContainsKey string and the getDataMappingSourceField string
                // must match, or one mapping entry would be read under another entry's key.
                if (export.exportFieldMap.ContainsKey("purchaseOrderLineCode"))
                {
                    // The string reader receives the mapped source field and the same recordIndex,
                    // recordSetIndex and pageNumber as every other read in this method. That keeps
                    // all fields of one line taken from the same position in the paged JSON data.
                    record.purchaseOrderLineCode =
                        UtilsDataParserWebServiceJSON.getRecordFieldValueString(
                            export.getDataMappingSourceField("purchaseOrderLineCode"), dataRecord,
                            recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("purchaseOrderLineNumber"))
                {
                    // purchaseOrderLineNumber goes through the string reader, not the decimal
                    // reader, so no numeric conversion of the line number happens here.
                    record.purchaseOrderLineNumber =
                        UtilsDataParserWebServiceJSON.getRecordFieldValueString(
                            export.getDataMappingSourceField("purchaseOrderLineNumber"), dataRecord,
                            recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("purchaseOrderUnitName"))
                {
                    // The purchase order unit name and its key ID are separate mapping entries.
                    // Mapping one without the other leaves the unmapped one at its starting value;
                    // nothing here checks that the two agree.
                    record.purchaseOrderUnitName =
                        UtilsDataParserWebServiceJSON.getRecordFieldValueString(
                            export.getDataMappingSourceField("purchaseOrderUnitName"), dataRecord,
                            recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("purchaseOrderKeyPurchaseUnitID"))
                {
                    record.purchaseOrderKeyPurchaseUnitID =
                        UtilsDataParserWebServiceJSON.getRecordFieldValueString(
                            export.getDataMappingSourceField("purchaseOrderKeyPurchaseUnitID"), dataRecord,
                            recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("purchaseOrderPriceExTax"))
                {
                    // Amount fields use the decimal reader, which takes one more argument than the
                    // string reader. Here that argument is 0, placed between recordIndex and
                    // recordSetIndex. Keep that order when adding decimal fields, because shifting
                    // it would pass an index where 0 is expected.
                    record.purchaseOrderPriceExTax =
                        UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(
                            export.getDataMappingSourceField("purchaseOrderPriceExTax"), dataRecord,
                            recordIndex, 0, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("purchaseOrderPriceIncTax"))
                {
                    record.purchaseOrderPriceIncTax =
                        UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(
                            export.getDataMappingSourceField("purchaseOrderPriceIncTax"), dataRecord,
                            recordIndex, 0, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("purchaseOrderPriceTax"))
                {
                    // The purchase order ex tax, inc tax and tax prices are each read from their
                    // own mapping entry; none is computed from the others. A mapping that supplies
                    // only the ex tax and inc tax prices leaves purchaseOrderPriceTax at its
                    // starting value rather than their difference.
                    record.purchaseOrderPriceTax =
                        UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(
                            export.getDataMappingSourceField("purchaseOrderPriceTax"),
                            dataRecord, recordIndex, 0, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("purchaseOrderPriceTotalExTax"))
                {
                    // Purchase order totals are also read rather than derived. A unit price of 10
                    // and a quantity of 3 produce no total of 30 here unless the mapped source
                    // field itself holds that value.
                    record.purchaseOrderPriceTotalExTax =
                        UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(
                            export.getDataMappingSourceField("purchaseOrderPriceTotalExTax"), dataRecord,
                            recordIndex, 0, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("purchaseOrderPriceTotalIncTax"))
                {
                    record.purchaseOrderPriceTotalIncTax =
                        UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(
                            export.getDataMappingSourceField("purchaseOrderPriceTotalIncTax"), dataRecord,
                            recordIndex, 0, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("purchaseOrderPriceTotalTax"))
                {
                    record.purchaseOrderPriceTotalTax =
                        UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(
                            export.getDataMappingSourceField("purchaseOrderPriceTotalTax"), dataRecord,
                            recordIndex, 0, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("locationCode"))
                {
                    // locationCode, locationName and keyLocationID are read independently, and any
                    // subset of them may be mapped.
                    record.locationCode =
                        UtilsDataParserWebServiceJSON.getRecordFieldValueString(
                            export.getDataMappingSourceField("locationCode"),
                            dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("locationName"))
                {
                    record.locationName =
                        UtilsDataParserWebServiceJSON.getRecordFieldValueString(
                            export.getDataMappingSourceField("locationName"),
                            dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("keyLocationID"))
                {
                    record.keyLocationID =
                        UtilsDataParserWebServiceJSON.getRecordFieldValueString(
                            export.getDataMappingSourceField("keyLocationID"),
                            dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("UNSPSC"))
                {
                    // UNSPSC is stored as text exactly as the string reader returns it; no format
                    // check is made here.
                    record.UNSPSC =
                        UtilsDataParserWebServiceJSON.getRecordFieldValueString(
                            export.getDataMappingSourceField("UNSPSC"), dataRecord,
                            recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("language"))
                {
                    // The line's language is read from the mapping entry named "language". The tax
                    // method below reads the same mapping name for its own record.
                    record.language =
                        UtilsDataParserWebServiceJSON.getRecordFieldValueString(
                            export.getDataMappingSourceField("language"),
                            dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("quantity"))
                {
                    // quantity is read as a decimal, so fractional quantities can be represented.
                    // It is not multiplied into any price or total within this method.
                    record.quantity =
                        UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(
                            export.getDataMappingSourceField("quantity"),
                            dataRecord, recordIndex, 0, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("priceExTax"))
                {
                    // The unit prices ex tax, inc tax and tax are three separate mapped reads.
                    // Supplying a consistent set is up to the data mapping, since nothing here
                    // computes one from the other two.
                    record.priceExTax =
                        UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(
                            export.getDataMappingSourceField("priceExTax"),
                            dataRecord, recordIndex, 0, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("priceIncTax"))
                {
                    record.priceIncTax =
                        UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(
                            export.getDataMappingSourceField("priceIncTax"),
                            dataRecord, recordIndex, 0, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("priceTax"))
                {
                    record.priceTax =
                        UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(
                            export.getDataMappingSourceField("priceTax"),
                            dataRecord, recordIndex, 0, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("priceUndiscountedExTax"))
                {
                    // The undiscounted unit prices sit beside the discounted ones, each with its
                    // own mapping entry. No discount amount is worked out from the difference
                    // here.
                    record.priceUndiscountedExTax =
                        UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(
                            export.getDataMappingSourceField("priceUndiscountedExTax"), dataRecord, recordIndex, 0,
                            recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("priceUndiscountedIncTax"))
                {
                    record.priceUndiscountedIncTax =
                        UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(
                            export.getDataMappingSourceField("priceUndiscountedIncTax"), dataRecord, recordIndex, 0,
                            recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("priceUndiscountedTax"))
                {
                    record.priceUndiscountedTax =
                        UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(
                            export.getDataMappingSourceField("priceUndiscountedTax"),
                            dataRecord, recordIndex, 0, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("priceTotalExTax"))
                {
                    // Line totals are read as given, not computed as price times quantity. With
                    // priceExTax 5 and quantity 4, priceTotalExTax is 20 only if the source field
                    // holds 20.
                    record.priceTotalExTax =
                        UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(
                            export.getDataMappingSourceField("priceTotalExTax"),
                            dataRecord, recordIndex, 0, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("priceTotalIncTax"))
                {
                    record.priceTotalIncTax =
                        UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(
                            export.getDataMappingSourceField("priceTotalIncTax"),
                            dataRecord, recordIndex, 0, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("priceTotalTax"))
                {
                    record.priceTotalTax =
                        UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(
                            export.getDataMappingSourceField("priceTotalTax"),
                            dataRecord, recordIndex, 0, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("priceTotalUndiscountedExTax"))
                {
                    // The undiscounted totals follow the same pattern as the discounted totals:
                    // three independent decimal reads.
                    record.priceTotalUndiscountedExTax =
                        UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(
                            export.getDataMappingSourceField("priceTotalUndiscountedExTax"), dataRecord, recordIndex,
                            0, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("priceTotalUndiscountedIncTax"))
                {
                    record.priceTotalUndiscountedIncTax =
                        UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(
                            export.getDataMappingSourceField("priceTotalUndiscountedIncTax"), dataRecord, recordIndex,
                            0, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("priceTotalUndiscountedTax"))
                {
                    record.priceTotalUndiscountedTax =
                        UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(
                            export.getDataMappingSourceField("priceTotalUndiscountedTax"), dataRecord, recordIndex,
                            0, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("isPriceFree"))
                {
                    // isPriceFree is read with the string reader. It keeps whatever text the
                    // reader returns, with no conversion to a boolean here, so code comparing it
                    // must match that text form.
                    record.isPriceFree =
                        UtilsDataParserWebServiceJSON.getRecordFieldValueString(
                            export.getDataMappingSourceField("isPriceFree"),
                            dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("entitySetPrice"))
                {
                    // entitySetPrice is also read with the string reader, so no decimal conversion
                    // is applied to it in this method.
                    record.entitySetPrice =
                        UtilsDataParserWebServiceJSON.getRecordFieldValueString(
                            export.getDataMappingSourceField("entitySetPrice"),
                            dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("keySellUnitID"))
                {
                    // keySellUnitID, unitName and sellUnitBaseQuantity each have their own mapping
                    // entry. Only sellUnitBaseQuantity is read as a decimal.
                    record.keySellUnitID =
                        UtilsDataParserWebServiceJSON.getRecordFieldValueString(
                            export.getDataMappingSourceField("keySellUnitID"),
                            dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("priceTotalUndiscountedTax"))
                {
                    record.priceTotalUndiscountedTax =
                        UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(
                            export.getDataMappingSourceField("priceTotalUndiscountedTax"),
                            dataRecord, recordIndex, 0, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("sellUnitBaseQuantity"))
                {
                    // sellUnitBaseQuantity uses the decimal reader with the same 0 argument as the
                    // other amounts.
                    record.sellUnitBaseQuantity =
                        UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(
                            export.getDataMappingSourceField("sellUnitBaseQuantity"),
                            dataRecord, recordIndex, 0, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("unitName"))
                {
                    record.unitName =
                        UtilsDataParserWebServiceJSON.getRecordFieldValueString(
                            export.getDataMappingSourceField("unitName"),
                            dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("priceReferenceCode"))
                {
                    // priceReferenceCode and priceReferenceType are independent string reads. A
                    // code without a type, or the reverse, is kept as read.
                    record.priceReferenceCode =
                        UtilsDataParserWebServiceJSON.getRecordFieldValueString(
                            export.getDataMappingSourceField("priceReferenceCode"),
                            dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("priceReferenceType"))
                {
                    record.priceReferenceType =
                        UtilsDataParserWebServiceJSON.getRecordFieldValueString(
                            export.getDataMappingSourceField("priceReferenceType"),
                            dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("isKitted"))
                {
                    // isKitted, kittedProductSetPrice and isReserved are all read as strings, like
                    // isPriceFree, with no boolean or numeric conversion in this method.
                    record.isKitted =
                        UtilsDataParserWebServiceJSON.getRecordFieldValueString(
                            export.getDataMappingSourceField("isKitted"),
                            dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("kittedProductSetPrice"))
                {
                    record.kittedProductSetPrice =
                        UtilsDataParserWebServiceJSON.getRecordFieldValueString(
                            export.getDataMappingSourceField("kittedProductSetPrice"),
                            dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("isReserved"))
                {
                    record.isReserved =
                        UtilsDataParserWebServiceJSON.getRecordFieldValueString(
                            export.getDataMappingSourceField("isReserved"),
                            dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("keyProductID"))
                {
                    // The product identity fields (key ID, code, name and description) are read
                    // independently. The line is accepted on lineType alone, whether or not any
                    // product field is mapped or filled.
                    record.keyProductID =
                        UtilsDataParserWebServiceJSON.getRecordFieldValueString(
                            export.getDataMappingSourceField("keyProductID"),
                            dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("productCode"))
                {
                    record.productCode =
                        UtilsDataParserWebServiceJSON.getRecordFieldValueString(
                            export.getDataMappingSourceField("productCode"),
                            dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("productName"))
                {
                    record.productName =
                        UtilsDataParserWebServiceJSON.getRecordFieldValueString(
                            export.getDataMappingSourceField("productName"),
                            dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("productDescription"))
                {
                    record.productDescription =
                        UtilsDataParserWebServiceJSON.getRecordFieldValueString(
                            export.getDataMappingSourceField("productDescription"),
                            dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("purchaseOrderProductCode"))
                {
                    // purchaseOrderProductCode is a separate mapping entry from productCode, so a
                    // line can carry both codes with different values.
                    record.purchaseOrderProductCode =
                        UtilsDataParserWebServiceJSON.getRecordFieldValueString(
                            export.getDataMappingSourceField("purchaseOrderProductCode"), dataRecord,
                            recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("width"))
                {
                    // The dimension values width, height, depth, volume and weight are decimal
                    // reads. volume is read directly, not computed from width, height and depth.
                    record.width =
                        UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(
                            export.getDataMappingSourceField("width"),
                            dataRecord, recordIndex, 0, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("height"))
                {
                    record.height =
                        UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(
                            export.getDataMappingSourceField("height"),
                            dataRecord, recordIndex, 0, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("depth"))
                {
                    record.depth =
                        UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(
                            export.getDataMappingSourceField("depth"),
                            dataRecord, recordIndex, 0, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("volume"))
                {
                    record.volume =
                        UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(
                            export.getDataMappingSourceField("volume"),
                            dataRecord, recordIndex, 0, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("weight"))
                {
                    record.weight =
                        UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(
                            export.getDataMappingSourceField("weight"),
                            dataRecord, recordIndex, 0, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("widthUnitMeasureCode"))
                {
                    // Each unit-of-measure code is a separate string read from its matching
                    // dimension. For example, a mapped weight without a mapped
                    // weightUnitMeasureCode leaves the code at its starting value.
                    record.widthUnitMeasureCode =
                        UtilsDataParserWebServiceJSON.getRecordFieldValueString(
                            export.getDataMappingSourceField("widthUnitMeasureCode"), dataRecord, recordIndex,
                            recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("heightUnitMeasureCode"))
                {
                    record.heightUnitMeasureCode =
                        UtilsDataParserWebServiceJSON.getRecordFieldValueString(
                            export.getDataMappingSourceField("heightUnitMeasureCode"), dataRecord, recordIndex,
                            recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("depthUnitMeasureCode"))
                {
                    record.depthUnitMeasureCode =
                        UtilsDataParserWebServiceJSON.getRecordFieldValueString(
                            export.getDataMappingSourceField("depthUnitMeasureCode"), dataRecord, recordIndex,
                            recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("volumeUnitMeasureCode"))
                {
                    record.volumeUnitMeasureCode =
                        UtilsDataParserWebServiceJSON.getRecordFieldValueString(
                            export.getDataMappingSourceField("volumeUnitMeasureCode"), dataRecord, recordIndex,
                            recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("weightUnitMeasureCode"))
                {
                    record.weightUnitMeasureCode =
                        UtilsDataParserWebServiceJSON.getRecordFieldValueString(
                            export.getDataMappingSourceField("weightUnitMeasureCode"), dataRecord, recordIndex,
                            recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("keyDownloadID"))
                {
                    // The download fields mirror the product fields: key ID, code, name,
                    // description and a purchase order code, each read only when mapped.
                    record.keyDownloadID =
                        UtilsDataParserWebServiceJSON.getRecordFieldValueString(
                            export.getDataMappingSourceField("keyDownloadID"),
                            dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("downloadCode"))
                {
                    record.downloadCode =
                        UtilsDataParserWebServiceJSON.getRecordFieldValueString(
                            export.getDataMappingSourceField("downloadCode"),
                            dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("downloadName"))
                {
                    record.downloadName =
                        UtilsDataParserWebServiceJSON.getRecordFieldValueString(
                            export.getDataMappingSourceField("downloadName"),
                            dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("downloadDescription"))
                {
                    record.downloadDescription =
                        UtilsDataParserWebServiceJSON.getRecordFieldValueString(
                            export.getDataMappingSourceField("downloadDescription"),
                            dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("purchaseOrderDownloadCode"))
                {
                    record.purchaseOrderDownloadCode =
                        UtilsDataParserWebServiceJSON.getRecordFieldValueString(
                            export.getDataMappingSourceField("purchaseOrderDownloadCode"), dataRecord,
                            recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("keyLabourID"))
                {
                    // The labour fields follow the same shape as the download fields. A line may
                    // have product, download and labour fields all filled if the mapping supplies
                    // them.
                    record.keyLabourID =
                        UtilsDataParserWebServiceJSON.getRecordFieldValueString(
                            export.getDataMappingSourceField("keyLabourID"),
                            dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("labourCode"))
                {
                    record.labourCode =
                        UtilsDataParserWebServiceJSON.getRecordFieldValueString(
                            export.getDataMappingSourceField("labourCode"),
                            dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("labourName"))
                {
                    record.labourName =
                        UtilsDataParserWebServiceJSON.getRecordFieldValueString(
                            export.getDataMappingSourceField("labourName"),
                            dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("labourDescription"))
                {
                    record.labourDescription =
                        UtilsDataParserWebServiceJSON.getRecordFieldValueString(
                            export.getDataMappingSourceField("labourDescription"),
                            dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("purchaseOrderLabourCode"))
                {
                    record.purchaseOrderLabourCode =
                        UtilsDataParserWebServiceJSON.getRecordFieldValueString(
                            export.getDataMappingSourceField("purchaseOrderLabourCode"), dataRecord, recordIndex,
                            recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("textDescription"))
                {
                    // textDescription is the last field read before the record is added. New
                    // fields belong above the add so they are set before the record enters the
                    // list.
                    record.textDescription =
                        UtilsDataParserWebServiceJSON.getRecordFieldValueString(
                            export.getDataMappingSourceField("textDescription"),
                            dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                #endregion

                // The add comes after all mapped fields are set, so recordList never receives a
                // partly filled line from this method. recordList is the caller's own list, and it
                // grows by exactly one entry per call that passes the lineType test.
                recordList.Add(record); //add new record to the list
            }

            return record; //return the full record reference, in case inheriting methods want to add more fields to this object
        }

        /// <summary>
        /// Process and add an order sales line tax record to the supplied record list.
        /// </summary>
        /// <param name="recordList">List of records to add the procesed record to.</param>
        /// <param name="dataRecord">JSON data record.</param>
        /// <param name="recordNumber">Current record number, in all exported record sets.</param>
        public static ESDRecordOrderLineTax addSalesOrderLineTaxRecordToList(
            AdaptorDataMapping export, JToken dataRecord, int recordNumber, int recordSetIndex, int recordIndex,
            int pageNumber,
            ref string lastKeyRecordID, ref string lastKeyRecordID2, ref string lastKeyRecordID3,
            List<ESDRecordOrderLineTax> recordList, HashSet<string> uniqueKeyRecordIDList, JObject requestParams)
        {
            // Like the sale line, the tax record is created first so that it can be returned even
            // when it is not added.
            var record =
                new ESDRecordOrderLineTax();

            // keyTaxcodeID and taxcode must be read before the test below, because that test
            // depends only on these two values. Unlike lineType, both are gated by exportFieldMap.
            if (export.exportFieldMap.ContainsKey("keyTaxcodeID"))
            {
                record.keyTaxcodeID =
                    UtilsDataParserWebServiceJSON.getRecordFieldValueString(
                        export.getDataMappingSourceField("keyTaxcodeID"), dataRecord,
                        recordIndex, recordSetIndex, pageNumber);
            }

            if (export.exportFieldMap.ContainsKey("taxcode"))
            {
                // If neither keyTaxcodeID nor taxcode is in exportFieldMap, neither read runs. The
                // test below then sees only the values the new record starts with.
                record.taxcode =
                    UtilsDataParserWebServiceJSON.getRecordFieldValueString(
                        export.getDataMappingSourceField("taxcode"), dataRecord,
                        recordIndex, recordSetIndex, pageNumber);
            }


            // Example: keyTaxcodeID reads blank and taxcode reads "T1". The second condition is
            // true, so the remaining fields are read and the record is added. If both read blank
            // or whitespace, nothing else is read and recordList is unchanged.
            if ((!String.IsNullOrWhiteSpace(record.keyTaxcodeID)) ||
                (!String.IsNullOrWhiteSpace(record.taxcode)))
            {
                // add all the other props, these are only meaningful if we have at least some identifying taxcode info

                if (export.exportFieldMap.ContainsKey("taxcodeLabel"))
                {
                    // taxcodeLabel is read only after an identifying value has been found, so a
                    // label never reaches the list without a key ID or a code.
                    record.taxcodeLabel =
                        UtilsDataParserWebServiceJSON.getRecordFieldValueString(
                            export.getDataMappingSourceField("taxcodeLabel"),
                            dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("language"))
                {
                    // language uses the same mapping name as the sale line's language field, read
                    // from this record's own export mapping.
                    record.language =
                        UtilsDataParserWebServiceJSON.getRecordFieldValueString(
                            export.getDataMappingSourceField("language"), dataRecord,
                            recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("taxRate"))
                {
                    // taxRate is read as a decimal and stored as given. It is not used to compute
                    // priceTax or priceTotalTax in this method.
                    record.taxRate =
                        UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(
                            export.getDataMappingSourceField("taxRate"), dataRecord,
                            recordIndex, 0, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("quantity"))
                {
                    // quantity on the tax record is its own mapped read. Nothing here ties it to
                    // the quantity of any sale line record.
                    record.quantity =
                        UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(
                            export.getDataMappingSourceField("quantity"), dataRecord,
                            recordIndex, 0, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("priceTax"))
                {
                    // priceTax and priceTotalTax are independent decimal reads. With taxRate 10
                    // and quantity 2, an unmapped priceTotalTax stays at its starting value rather
                    // than being calculated.
                    record.priceTax =
                        UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(
                            export.getDataMappingSourceField("priceTax"), dataRecord,
                            recordIndex, 0, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("priceTotalTax"))
                {
                    record.priceTotalTax =
                        UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(
                            export.getDataMappingSourceField("priceTotalTax"),
                            dataRecord, recordIndex, 0, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("internalID"))
                {
                    // internalID is read as a string and is only set on tax records that passed
                    // the identifying test.
                    record.internalID =
                        UtilsDataParserWebServiceJSON.getRecordFieldValueString(
                            export.getDataMappingSourceField("internalID"),
                            dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                // As with sale lines, the tax record enters recordList only after all its mapped
                // fields are set. The list grows by at most one per call.
                recordList.Add(record); //add new record to the list
            }

            // When both identifying values are blank, this return hands back a record that holds
            // only those two reads and is not in recordList.
            return record; //return the full record reference, in case inheriting methods want to add more fields to this object
        }

        /// <summary>
        /// Process and add an order sales line attribute profile record to the supplied record list.
        /// </summary>
        /// <param name="recordList">List of records to add the procesed record to.</param>
        /// <param name="dataRecord">JSON data record.</param>
        /// <param name="recordNumber">Current record number, in all exported record sets.</param>
        public static ESDRecordOrderLineAttributeProfile addSalesOrderLineAttributeProfileRecordToList(
            AdaptorDataMapping export, JToken dataRecord, int recordNumber, int recordSetIndex, int recordIndex,
            int pageNumber,
            ref string lastKeyRecordID, ref string lastKeyRecordID2, ref string lastKeyRecordID3,
            List<ESDRecordOrderLineAttributeProfile> recordList, HashSet<string> uniqueKeyRecordIDList,
            JObject requestParams)
        {
            // The attribute profile record follows the same create, identify, fill and add
            // sequence as the tax record.
            var record =
                new ESDRecordOrderLineAttributeProfile();
            if (export.exportFieldMap.ContainsKey("keyAttributeProfileID"))
            {
                // keyAttributeProfileID and profileCode are read first because the test below
                // depends on them. Each is gated by exportFieldMap, so an unmapped one keeps its
                // starting value when that test runs.
                record.keyAttributeProfileID =
                    UtilsDataParserWebServiceJSON.getRecordFieldValueString(
                        export.getDataMappingSourceField("keyAttributeProfileID"), dataRecord,
                        recordIndex, recordSetIndex, pageNumber);
            }

            if (export.exportFieldMap.ContainsKey("profileCode"))
            {
                // profileCode is a separate mapping entry from keyAttributeProfileID; either one
                // alone is enough for the profile to be accepted.
                record.profileCode =
                    UtilsDataParserWebServiceJSON.getRecordFieldValueString(
                        export.getDataMappingSourceField("profileCode"),
                        dataRecord, recordIndex, recordSetIndex, pageNumber);
            }


            // Either keyAttributeProfileID or profileCode being non-blank is enough to read
            // profileName and internalID and add the profile. When both are blank, those two fields
            // are not read and the profile is not added, as for tax lines.
            if ((!String.IsNullOrWhiteSpace(record.keyAttributeProfileID)) ||
                (!String.IsNullOrWhiteSpace(record.profileCode)))
            {
                // add all the other props, these are only meaningful if we have at least some identifying attribute info
                if (export.exportFieldMap.ContainsKey("profileName"))
                {
                    // profileName is read only for accepted profiles, so a name without an
                    // identifying key or code is never added to the list.
                    record.profileName =
                        UtilsDataParserWebServiceJSON.getRecordFieldValueString(
                            export.getDataMappingSourceField("profileName"), dataRecord, recordIndex,
                            recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("internalID"))
                {
                    // internalID here uses the same mapping name as on the tax record, read
                    // against this call's export mapping.
                    record.internalID =
                        UtilsDataParserWebServiceJSON.getRecordFieldValueString(
                            export.getDataMappingSourceField("internalID"),
                            dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                // The profile is added after profileName and internalID are set. A blank profile
                // makes no change to recordList.
                recordList.Add(record); //add new record to the list
            }

            // As with the other two methods, this return also runs for a profile that failed the
            // identifying test and was never added to recordList.
            return record; //return the full record reference, in case inheriting methods want to add more fields to this object
        }

        #endregion
    }
}
