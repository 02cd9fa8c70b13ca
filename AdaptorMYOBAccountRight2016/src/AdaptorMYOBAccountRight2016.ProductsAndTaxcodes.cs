/*
 * Exports products and tax codes from an AccountRight web service into ecommerce standards
 * documents. Each of the two methods picks its data mapping by key. It then pages through the web
 * service by filling the record-count and offset placeholders in the mapping's URI, selects record
 * tokens from each JSON response with the mapping's source table path, and copies only the fields
 * listed in the mapping's export field map. Both methods start from a document marked as an
 * unknown error with an empty record array. Only a run with no failure replaces that with the
 * collected records, a dataFields column list and a success status. Within one call, an auth key
 * is carried from page to page by passing it by reference to each request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using static ConnectorLibrary.UtilsDataParserWebServiceJSON;

using EcommerceStandardsDocuments;


namespace AdaptorMYOBAccountRight2016
{
    public partial class AdaptorMYOBAccountRight2016 : ConnectorLibrary.Adaptor
    {
        /// <summary>
        /// Returns the document on every path shown; exceptions raised inside the paging block are
        /// caught and turned into a status and message on the document rather than thrown to the
        /// caller.
        /// </summary>
        public override ESDocumentProduct getProducts()
        {
            // Starts as an unknown error with an empty record array and null configs. These stay
            // as the result unless the success branch at the end overwrites them, so every failure
            // path returns no records.
            ESDocumentProduct products = new ESDocumentProduct(ConnectorLibrary.WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Product", ConnectorLibrary.WebResultConstants.PROCESS_START_COMPLETE), new ESDRecordProduct[0], null);
            ConnectorLibrary.AdaptorDataMapping adaptorDataMapping = null;
            // Collects kept records across all pages; it is only copied into the document when the
            // whole export succeeds.
            List<ESDRecordProduct> productList = new List<ESDRecordProduct>();
            // Holds only the dataFields entry, and only after every page has been read without
            // error.
            Dictionary<string, string> configs = new Dictionary<string, string>();
            // Cleared by each failure path; it gates both the dataFields config and the final
            // success branch.
            bool error_free = true;
            // Empty on the first request and passed by ref, so whatever the web service call
            // writes into it is reused by the later pages of this same export.
            string authKey = "";
            ESDRecordProduct record = null;

            // Without an "exportproduct" mapping the mapping stays null and the method goes to the
            // configuration error branch.
            if (adaptorDataMappingList.ContainsKey("exportproduct"))
            {
                adaptorDataMapping = adaptorDataMappingList["exportproduct"];
            }


            // One sell unit instance is shared by every record: each record's sellUnits array
            // holds this same object, so changing it after records are built changes all of them.
            // Its ID "1" matches the keySellUnitID forced onto every record below.
            ESDRecordSellUnit baseSellUnit = new ESDRecordSellUnit();
            baseSellUnit.keySellUnitID = "1";
            baseSellUnit.sellUnitCode = "EA";
            baseSellUnit.sellUnitLabel = "EACH";
            baseSellUnit.isBaseUnit = "Y";
            baseSellUnit.baseQuantity = 1;
            baseSellUnit.isPricedOffBaseUnit = "Y";

            // Both a mapping and a non-empty built query are required; an empty builtDataQuery is
            // treated the same as a missing mapping and no request is made.
            if (adaptorDataMapping != null && adaptorDataMapping.builtDataQuery.Length > 0)
            {
                //call web service and get resulting data
                try
                {
                    // Starts true so the first page is always requested; each pass resets it, and
                    // only a full page turns it back on.
                    bool nextPageExists = true;
                    int pageNo = 1;
                    while (nextPageExists)
                    {
                        nextPageExists = false;
                        JToken response = null;
                        // The offset is zero-based. With a page size of 100, page 1 asks for
                        // offset 0, page 2 for 100 and page 3 for 200. The placeholders are
                        // replaced within sourceURILocation before it is appended to the base URI.
                        string URI = this.getWebServiceURI() + adaptorDataMapping.sourceURILocation
                                .Replace("{recordsPerPage}", API_RECORDS_PER_PAGE.ToString())
                                .Replace("{pageOffset}", ((pageNo - 1) * API_RECORDS_PER_PAGE).ToString());
                        // The returned message is not stored; this progress step keeps only
                        // whatever the call itself does.
                        setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Product", ConnectorLibrary.WebResultConstants.PROCESS_PROGRESS, "API URI: " + URI);
                        // The response comes back through the out parameter. A resultStatus of 1
                        // with a non-null response is the only case treated as data.
                        ConnectorLibrary.WebResultHTTPResponse webresult = getExportDataFromWebService(adaptorDataMapping, URI, "Product", properties.getAdaptorProperty("AccountRightEnvironment"), ref authKey, out response);

                        // Any other status, or a null response, marks the export as failed. Since
                        // nextPageExists is already false, the loop stops after this pass.
                        if (webresult.resultStatus == 1 && response != null)
                        {
                            //process and convert JSON object to IEnumerable records
                            IEnumerable<JToken> dataRecords = response.SelectTokens(adaptorDataMapping.sourceTable);
                            // Counts every token taken from the page, including skipped ones. It
                            // is passed to each field read as the record index and decides whether
                            // another page is fetched.
                            int recCount = 0;

                            // sourceTable is used as a JSON path against the response, so each
                            // matched token is treated as one source record.
                            foreach (JToken data in dataRecords)
                            {
                                // A fresh object is made for each token even though the variable
                                // is declared outside the loop, so no two list entries share a
                                // record.
                                record = new ESDRecordProduct();

                                // The key is read whether or not the field map lists it, because
                                // it decides whether the record is kept at all.
                                record.keyProductID = getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("keyProductID"), data, recCount);
                                

                                // Tokens whose key is null, empty or whitespace are dropped but
                                // still counted by recCount. A full page of such tokens therefore
                                // still triggers a request for the next page.
                                if (!String.IsNullOrWhiteSpace(record.keyProductID))
                                {

                                    // Each optional field is read only when its name is in
                                    // exportFieldMap; unmapped fields keep the record's default
                                    // value.
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("productCode"))
                                    {
                                        record.productCode = getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("productCode"), data, recCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("productSearchCode"))
                                    {
                                        record.productSearchCode = getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("productSearchCode"), data, recCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("name"))
                                    {
                                        record.name = getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("name"), data, recCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("barcode"))
                                    {
                                        record.barcode = getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("barcode"), data, recCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("barcodeInner"))
                                    {
                                        record.barcodeInner = getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("barcodeInner"), data, recCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("description1"))
                                    {
                                        record.description1 = getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("description1"), data, recCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("description2"))
                                    {
                                        record.description2 = getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("description2"), data, recCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("description3"))
                                    {
                                        record.description3 = getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("description3"), data, recCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("description4"))
                                    {
                                        record.description4 = getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("description4"), data, recCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("metaTitle"))
                                    {
                                        record.metaTitle = getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("metaTitle"), data, recCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("metaDescription"))
                                    {
                                        record.metaDescription = getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("metaDescription"), data, recCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("metaKeywords"))
                                    {
                                        record.metaKeywords = getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("metaKeywords"), data, recCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("productClass"))
                                    {
                                        record.productClass = getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("productClass"), data, recCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("unit"))
                                    {
                                        record.unit = getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("unit"), data, recCount);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("packQuantity"))
                                    {
                                        // Numeric reads are each wrapped, so if reading this field
                                        // throws, only this field becomes 0.00m and the record is
                                        // still kept. The string reads have no such guard, and an
                                        // exception from one reaches the outer catch.
                                        try
                                        {
                                            // The last argument, 0.00m, is the default handed to
                                            // the reader, separate from the 0.00m set in the
                                            // catch.
                                            record.packQuantity = getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("packQuantity"), data, recCount, 0.00m);
                                        }
                                        catch (Exception)
                                        {
                                            record.packQuantity = 0.00m;
                                        }
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("packUnit"))
                                    {
                                        record.packUnit = getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("packUnit"), data, recCount);
                                    }

                                    // Same per-field fallback as packQuantity: a throw while
                                    // reading weight leaves it at 0.00m without affecting the
                                    // other fields.
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("weight"))
                                    {
                                        try
                                        {
                                            record.weight = getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("weight"), data, recCount, 0.00m);
                                        }
                                        catch (Exception)
                                        {
                                            record.weight = 0.00m;
                                        }
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("weightUnitMeasureCode"))
                                    {
                                        record.weightUnitMeasureCode = getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("weightUnitMeasureCode"), data, recCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("width"))
                                    {
                                        try
                                        {
                                            record.width = getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("width"), data, recCount, 0.00m);
                                        }
                                        catch (Exception)
                                        {
                                            record.width = 0.00m;
                                        }
                                    }


                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("widthUnitMeasureCode"))
                                    {
                                        record.widthUnitMeasureCode = getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("widthUnitMeasureCode"), data, recCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("height"))
                                    {
                                        try
                                        {
                                            record.height = getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("height"), data, recCount, 0.00m);
                                        }
                                        catch (Exception)
                                        {
                                            record.height = 0.00m;
                                        }
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("heightUnitMeasureCode"))
                                    {
                                        record.heightUnitMeasureCode = getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("heightUnitMeasureCode"), data, recCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("depth"))
                                    {
                                        try
                                        {
                                            record.depth = getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("depth"), data, recCount, 0.00m);
                                        }
                                        catch (Exception)
                                        {
                                            record.depth = 0.00m;
                                        }
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("depthUnitMeasureCode"))
                                    {
                                        record.depthUnitMeasureCode = getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("depthUnitMeasureCode"), data, recCount);
                                    }

                                    // A failed averageCost read becomes 0.00m, which cannot be
                                    // told apart from a real zero cost in the output.
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("averageCost"))
                                    {
                                        try
                                        {
                                            record.averageCost = getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("averageCost"), data, recCount, 0.00m);
                                        }
                                        catch (Exception)
                                        {
                                            record.averageCost = 0.00m;
                                        }
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("warehouse"))
                                    {
                                        record.warehouse = getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("warehouse"), data, recCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("supplier"))
                                    {
                                        record.supplier = getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("supplier"), data, recCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("brand"))
                                    {
                                        record.brand = getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("brand"), data, recCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("deliveryTimeNoStock"))
                                    {
                                        record.deliveryTimeNoStock = getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("deliveryTimeNoStock"), data, recCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("deliveryTimeInStock"))
                                    {
                                        record.deliveryTimeInStock = getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("deliveryTimeInStock"), data, recCount);
                                    }

                                    // The three stock quantities each fall back to 0.00m on their
                                    // own, so one bad value does not zero the others.
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("stockQuantity"))
                                    {
                                        try
                                        {
                                            record.stockQuantity = getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("stockQuantity"), data, recCount, 0.00m);
                                        }
                                        catch (Exception)
                                        {
                                            record.stockQuantity = 0.00m;
                                        }
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("stockNoneQuantity"))
                                    {
                                        try
                                        {
                                            record.stockNoneQuantity = getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("stockNoneQuantity"), data, recCount, 0.00m);
                                        }
                                        catch (Exception)
                                        {
                                            record.stockNoneQuantity = 0.00m;
                                        }
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("stockLowQuantity"))
                                    {
                                        try
                                        {
                                            record.stockLowQuantity = getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("stockLowQuantity"), data, recCount, 0.00m);
                                        }
                                        catch (Exception)
                                        {
                                            record.stockLowQuantity = 0.00m;
                                        }
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("stockAvailableSinceDate"))
                                    {
                                        // Read as text so the source may hold either a number or a
                                        // date string.
                                        string dateAvailableSince = getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("stockAvailableSinceDate"), data, recCount);
                                        long uxTime = 0;
                                        // A value that parses as a whole number is taken to
                                        // already be milliseconds since 1970-01-01 and stored
                                        // unchanged; for example "86400000" stays 86400000.
                                        if (long.TryParse(dateAvailableSince, out uxTime))
                                        {
                                            record.stockAvailableSinceDate = uxTime;
                                        }
                                        else
                                        {
                                            // Otherwise the text is parsed as a date. If parsing
                                            // throws, the catch stores a timestamp in the year
                                            // 9999 instead, so an unreadable date becomes one far
                                            // in the future.
                                            try
                                            {

                                                // The parsed date is subtracted from 1970-01-01 as
                                                // is, with no time zone conversion. Midnight one day
                                                // after that epoch gives 86400000, and the cast to
                                                // long drops any fractional millisecond.
                                                record.stockAvailableSinceDate = (long)(DateTime.Parse(dateAvailableSince) - new DateTime(1970, 01, 01)).TotalMilliseconds;
                                            }
                                            catch
                                            {
                                                //large date to skip since import check is <
                                                record.stockAvailableSinceDate = (long)(new DateTime(9999, 12, 12) - new DateTime(1970, 01, 01)).TotalMilliseconds;
                                            }
                                            
                                        }
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("isPriceTaxInclusive"))
                                    {
                                        // The flag is normalised to exactly "Y" or "N". Only the
                                        // exact string "Y" stays "Y"; "y", "Yes", an empty string
                                        // or null all become "N".
                                        record.isPriceTaxInclusive = getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("isPriceTaxInclusive"), data, recCount);

                                        if (record.isPriceTaxInclusive == "Y")
                                        {
                                            record.isPriceTaxInclusive = "Y";
                                        }
                                        else
                                        {
                                            record.isPriceTaxInclusive = "N";
                                        }

                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("keyTaxcodeID"))
                                    {
                                        // The mapped value is passed through; no lookup against
                                        // the tax codes exported by getTaxcodes is made here.
                                        record.keyTaxcodeID = getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("keyTaxcodeID"), data, recCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("keySellUnitID"))
                                    {
                                        // This mapped value is overwritten with "1" below, so
                                        // mapping keySellUnitID has no effect on the exported
                                        // record.
                                        record.keySellUnitID = getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("keySellUnitID"), data, recCount);
                                    }

                                    // Same exact-"Y" normalisation as isPriceTaxInclusive; any
                                    // other value becomes "N".
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("isKitted"))
                                    {
                                        record.isKitted = getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("isKitted"), data, recCount);
                                        if (record.isKitted == "Y")
                                        {
                                            record.isKitted = "Y";
                                        }
                                        else
                                        {
                                            record.isKitted = "N";
                                        }
                                    }

                                    // Also normalised to "Y" or "N". Reading it does not depend on
                                    // isKitted, so a non-kitted product can still carry "Y" here.
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("kitProductsSetPrice"))
                                    {
                                        record.kitProductsSetPrice = getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("kitProductsSetPrice"), data, recCount);
                                        if (record.kitProductsSetPrice == "Y")
                                        {
                                            record.kitProductsSetPrice = "Y";
                                        }
                                        else
                                        {
                                            record.kitProductsSetPrice = "N";
                                        }
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("ordering"))
                                    {
                                        // Unlike the decimal fields, this read has no local
                                        // fallback. An exception from it reaches the outer catch
                                        // and ends the whole product export with a processing
                                        // error.
                                        record.ordering = getRecordFieldValueInt(adaptorDataMapping.getDataMappingSourceField("ordering"), data, recCount);

                                    }


                                    // Every product points at base unit "1" built above, whatever
                                    // the mapping supplied.
                                    record.keySellUnitID = "1"; //base unit is ALWAYS this value

                                    // Only a pack quantity above 1 adds a pack unit. A value of 1,
                                    // 0 or a negative number, an unmapped field, or the 0.00m
                                    // fallback all leave just the base unit.
                                    if (record.packQuantity > 1m)
                                    {
                                        ESDRecordSellUnit packSellUnit = new ESDRecordSellUnit();
                                        packSellUnit.keySellUnitID = "2";
                                        // The label uses the decimal's own formatting, so a pack
                                        // quantity of 12m gives "12 Pack" while 12.00m gives
                                        // "12.00 Pack".
                                        packSellUnit.sellUnitLabel = record.packQuantity + " Pack";
                                        packSellUnit.isBaseUnit = "N";
                                        // The pack unit is a child of the base unit. Because its
                                        // parent is the base unit itself, a pack of 12 gets 12 for
                                        // both baseQuantity and parentQuantity.
                                        packSellUnit.keySellUnitParentID = baseSellUnit.keySellUnitID;
                                        packSellUnit.baseQuantity = record.packQuantity;
                                        packSellUnit.parentQuantity = record.packQuantity;
                                        packSellUnit.isPricedOffBaseUnit = "Y";

                                        // The base unit is listed first and the pack unit second;
                                        // both arrays reference the shared baseSellUnit.
                                        record.sellUnits = new ESDRecordSellUnit[] { baseSellUnit, packSellUnit };
                                    }
                                    else
                                    {
                                        record.sellUnits = new ESDRecordSellUnit[] { baseSellUnit };
                                    }


                                    // Only records with a non-blank key reach the list.
                                    productList.Add(record);
                                }

                                // Incremented for every token, kept or skipped, so it matches the
                                // index given to the field reads.
                                recCount++;
                            }

                            //if first result is exact size of API page then try next page as well
                            if (recCount >= API_RECORDS_PER_PAGE)
                            {
                                // When the total is an exact multiple of the page size, the last
                                // request returns fewer tokens, possibly zero, and the loop ends
                                // there. For example, with a page size of 100 and 200 products,
                                // three requests are made.
                                nextPageExists = true;
                            }
                        }
                        else
                        {
                            //actual data import issue
                            products.resultStatus = webresult.resultStatus;
                            // The web service's message is copied as is, not built by
                            // setDataExportMessage. Products already gathered from earlier pages
                            // are discarded, because error_free is now false.
                            products.message = webresult.message;
                            error_free = false;

                        }

                        // Advanced even after a failure, but by then the loop condition is already
                        // false.
                        pageNo++;
                    }
                    //setup configuration return array
                    if (error_free)
                    {
                        // The column list is built from the export field map, not from the data,
                        // so it is present even when no records came back.
                        configs.Add("dataFields", generateColumnList(adaptorDataMapping.exportFieldMap));
                    }                    

                }
                catch (Exception ex)
                {
                    // Any exception inside the paging block lands here, including one from a
                    // string or ordering read. Records gathered so far are dropped, because
                    // error_free becomes false.
                    products.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Product", ConnectorLibrary.WebResultConstants.PROCESS_FAIL, ex.Message);
                    products.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    error_free = false;
                }
            }
            else
            {
                // Reached when the "exportproduct" mapping is missing or its built query is empty;
                // no request is made.
                products.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Product", ConnectorLibrary.WebResultConstants.PROCESS_FAIL_CONFIG);
                products.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                error_free = false;
            }

            // Only here are records, configs and the success status set. Every failure path keeps
            // the empty array and null configs from the start, together with its own status and
            // message.
            if (error_free == true)
            {

                products.dataRecords = productList.ToArray();
                products.configs = configs;
                products.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_SUCCESS;
                products.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Product", ConnectorLibrary.WebResultConstants.PROCESS_COMPLETE);
            }



            return products;
        }


        /// <summary>
        /// Builds the tax code document with the same mapping lookup, paging, failure handling and
        /// success rules as getProducts. It uses the "exporttaxcode" mapping and has no sell units
        /// and no key filter. The variable productclasses holds this tax code document.
        /// </summary>
        public override ESDocumentTaxcode getTaxcodes()
        {
            // Starts as an unknown error with an empty array and null configs; only the success
            // branch at the end replaces them.
            ESDocumentTaxcode productclasses = new ESDocumentTaxcode(ConnectorLibrary.WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Taxcode", ConnectorLibrary.WebResultConstants.PROCESS_START_COMPLETE), new ESDRecordTaxcode[0], null);
            ConnectorLibrary.AdaptorDataMapping adaptorDataMapping = null;
            List<ESDRecordTaxcode> recordList = new List<ESDRecordTaxcode>();
            Dictionary<string, string> configs = new Dictionary<string, string>();
            // Cleared by the web, exception and configuration failure paths; it gates the
            // dataFields config and the success branch.
            bool error_free = true;
            // Separate from the product export's key: each call starts empty, and the key is
            // shared only by that call's own pages.
            string authKey = "";
            ESDRecordTaxcode record = null;

            // A missing "exporttaxcode" mapping leaves the mapping null and leads to the
            // configuration error branch.
            if (adaptorDataMappingList.ContainsKey("exporttaxcode"))
            {
                adaptorDataMapping = adaptorDataMappingList["exporttaxcode"];
            }

            // An empty builtDataQuery is treated like a missing mapping, exactly as for products.
            if (adaptorDataMapping != null && adaptorDataMapping.builtDataQuery.Length > 0)
            {
                //call web service and get resulting data
                try
                {
                    // Starts true so at least one page is always requested.
                    bool nextPageExists = true;
                    int pageNo = 1;
                    while (nextPageExists)
                    {
                        nextPageExists = false;
                        JToken response = null;

                        // Same zero-based offset as products: page n asks from (n - 1) times the
                        // page size, so page 2 with a page size of 50 starts at 50.
                        string URI = this.getWebServiceURI() + adaptorDataMapping.sourceURILocation
                            .Replace("{recordsPerPage}", API_RECORDS_PER_PAGE.ToString())
                            .Replace("{pageOffset}", ((pageNo - 1) * API_RECORDS_PER_PAGE).ToString());
                        setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Taxcode", ConnectorLibrary.WebResultConstants.PROCESS_PROGRESS, "API URI: " + URI);

                        // Shares the product export's environment property. A resultStatus of 1
                        // with a non-null response is the only case processed as data.
                        ConnectorLibrary.WebResultHTTPResponse webresult = getExportDataFromWebService(adaptorDataMapping, URI, "Taxcode", properties.getAdaptorProperty("AccountRightEnvironment"), ref authKey, out response);

                        if (webresult.resultStatus == 1 && response != null)
                        {
                            //process and convert JSON object to IEnumerable records
                            IEnumerable<JToken> dataRecords = response.SelectTokens(adaptorDataMapping.sourceTable);
                            // Every matched token is kept here, so this count equals the number of
                            // tax codes added from this page.
                            int recCount = 0;

                            foreach (JToken data in dataRecords)
                            {
                                record = new ESDRecordTaxcode();

                                // Read unconditionally and never checked, so a token with a blank
                                // key is still added, unlike in the product export.
                                record.keyTaxcodeID = getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("keyTaxcodeID"), data, recCount);

                                if (adaptorDataMapping.exportFieldMap.ContainsKey("description"))
                                {
                                    record.description = getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("description"), data, recCount);
                                }

                                if (adaptorDataMapping.exportFieldMap.ContainsKey("taxcodePercentageRate"))
                                {
                                    // This read has no local fallback, unlike the product
                                    // decimals. An exception from it reaches the outer catch and
                                    // ends the whole tax code export with a processing error.
                                    record.taxcodePercentageRate = getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("taxcodePercentageRate"), data, recCount, 0.00m);
                                }

                                if (adaptorDataMapping.exportFieldMap.ContainsKey("taxcode"))
                                {
                                    record.taxcode = getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("taxcode"), data, recCount);
                                }

                                if (adaptorDataMapping.exportFieldMap.ContainsKey("taxcodeLabel"))
                                {
                                    record.taxcodeLabel = getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("taxcodeLabel"), data, recCount);
                                }

                                // Each token becomes a record in the list whatever its field
                                // values.
                                recordList.Add(record);
                                recCount++;
                            }

                            //if first result is exact size of API page then try next page as well
                            if (recCount >= API_RECORDS_PER_PAGE)
                            {
                                // A page holding at least the page size of tax codes causes one
                                // more request; a short or empty page ends the loop.
                                nextPageExists = true;
                            }
                        }
                        else
                        {
                            //actual data import issue
                            productclasses.resultStatus = webresult.resultStatus;
                            // The web service's message is copied unchanged, and tax codes from
                            // earlier pages are discarded because error_free is now false.
                            productclasses.message = webresult.message;
                            error_free = false;
                        }
                        // Advanced after a failure too, but the loop has already been told to
                        // stop.
                        pageNo++;
                    }

                    // The dataFields entry is added only when every page succeeded. configs is a
                    // fresh dictionary on each call, so Add never meets an existing key.
                    if (error_free)
                    {
                        //setup configuration return array
                        configs.Add("dataFields", generateColumnList(adaptorDataMapping.exportFieldMap));
                    }
                }
                catch (Exception ex)
                {
                    // Any exception inside the paging block, such as a failed rate read, lands
                    // here and drops the records gathered so far.
                    productclasses.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Taxcode", ConnectorLibrary.WebResultConstants.PROCESS_FAIL, ex.Message);
                    productclasses.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    error_free = false;
                }
            }
            else
            {
                // Reached when the tax code mapping is missing or its built query is empty; no
                // request is made.
                productclasses.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Taxcode", ConnectorLibrary.WebResultConstants.PROCESS_FAIL_CONFIG);
                productclasses.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                error_free = false;
            }

            // Only a run with no failure sets the records, the dataFields config and the success
            // status; otherwise the empty array and null configs from the start are returned.
            if (error_free == true)
            {
                productclasses.dataRecords = recordList.ToArray();
                productclasses.configs = configs;
                productclasses.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_SUCCESS;
                productclasses.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Taxcode", ConnectorLibrary.WebResultConstants.PROCESS_COMPLETE);
            }

            return productclasses;
        }


    }


}
