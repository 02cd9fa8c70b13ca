/*
 * Pulls the product catalogue and the tax codes out of the accounting system's database over ODBC,
 * and wraps each set in a standards document for the connector. Both methods follow one pattern.
 * Each looks up a prebuilt query in adaptorDataMappingList, opens a connection from
 * getDatabaseConnectionString(properties) and reads rows into records. Each starts from an error
 * document and switches it to success only after the read has finished. getProducts also reads the
 * kit item table to flag kitted products, can copy purchase-order arrival dates into a chosen
 * description field, and gives each product a base sell unit plus a pack unit when packQuantity
 * exceeds 1. getTaxcodes reads a single row whose columns each hold one tax rate and turns every
 * non-null rate column into a tax code record.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;

using EcommerceStandardsDocuments;

using ConnectorLibrary;

namespace AdaptorEllanor29
{
    public partial class AdaptorEllanor29 : Adaptor
    {
        /**
        * 
        * Used to get the products from the data source.
        * 
        */
        public override ESDocumentProduct getProducts()
        {
            // The returned status depends on where the run stops. A missing mapping or empty query
            // gives incorrect configuration. A failure while opening the connection, fetching
            // arrival dates or closing gives connection missing. A failure while reading the kit
            // table or products gives data-source processing. Only a completed read gives success.
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get products in " + CONNECTOR_INTERNAL_NAME + ".", "", MessageLogEvent.DEBUG);

            //--It has no configs or status code to start with
            ESDocumentProduct returnDoc = new ESDocumentProduct(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain products from the accounting system. Please inform us of this issue.", null);

            // Gathers one record per row of the inventory query; it becomes the document's array
            // only on success.
            List<ESDRecordProduct> dataRecords = new List<ESDRecordProduct>();

            // Holds the record being filled for the current row; each row gets a fresh instance,
            // so values never carry over between rows.
            ESDRecordProduct selectedRecord = null;

            // Receives a single dataFields entry naming the populated record fields, added only
            // after every row has been read.
            Dictionary<string, string> configs = new Dictionary<string, string>();

            // Maps a product key to its next arrival date text, as returned by PurchaseOrderUtils.
            // It stays empty when arrival dates are off or the month offset fails to convert, so
            // the per-row lookup then finds nothing.
            Dictionary<string, string> productPOStockDates = new Dictionary<string, string>();

            // Turns true only after the product loop and the dataFields entry are complete; the
            // check near the end uses it to choose between the error already set and success.
            bool dataFetchOK = false;//--Used as an indicator if all ok baby and the other was done ni :D

            //--Data mapping should be available here
            AdaptorDataMapping dataMapping = null;
            // Without an "inventory" mapping, dataMapping stays null and the else branch near the
            // end reports incorrect configuration. The null test comes first in the condition
            // below, so builtDataQuery is never read on a null mapping.
            if (adaptorDataMappingList.ContainsKey("inventory"))
            {
                dataMapping = adaptorDataMappingList["inventory"];
            }

            //--Add a default sell unit
            ESDRecordSellUnit sellUnit = new ESDRecordSellUnit();
            // The same sellUnit is placed in every product's sellUnits array as the base unit, and
            // pack units name its ID as their parent.
            sellUnit.keySellUnitID = PRODUCT_PRICE_KEY_SELL_UNIT_ID;
            sellUnit.sellUnitCode = "EA";
            sellUnit.sellUnitLabel = "EACH";
            // Base quantity 1 with the base-unit flag makes EACH the unit that other units are
            // counted in; a 6 pack below has a baseQuantity of 6 of this unit.
            sellUnit.isBaseUnit = "Y";
            sellUnit.baseQuantity = 1;
            sellUnit.isPricedOffBaseUnit = "Y";

            //--Data query was generated
            if (dataMapping != null && dataMapping.builtDataQuery.Length > 0)
            {
                // The outer try covers opening the connection, the arrival-date lookup and
                // closing. Errors while reading rows are caught by the inner try instead, so they
                // report a processing error rather than a connection error.
                try
                {
                    string dbConnectionString = getDatabaseConnectionString(properties);

                    OdbcConnection cnn = new OdbcConnection(dbConnectionString);

                    // Runs the query built from the inventory mapping; cmd2 below reads kit item
                    // numbers, and both share cnn, so the Open call must come before either runs.
                    OdbcCommand cmd = new OdbcCommand(dataMapping.builtDataQuery, cnn);

                    OdbcCommand cmd2 = new OdbcCommand("SELECT KIT_KITITMNO FROM KIT_FILE", cnn);

                    // Opening inside the outer try means bad credentials or an unreachable source
                    // end in the connection-missing catch near the end.
                    cnn.Open();

                    //--Next stock arrival date
                    String getNextStockArrivalDates = properties.getAdaptorProperty("GetProductPOStockArrivalDates");
                    // Both properties are read once and used for every row. Only the exact value
                    // "Y" turns arrival dates on, and the date is written only if the web field
                    // names description1, description2, description3 or description4.
                    String nextStockArrivalWebField = properties.getAdaptorProperty("ProductPOStockArrivalWebField");
                    if (getNextStockArrivalDates == "Y")
                    {
                        //--Get from what date
                        DateTime fromDate = DateTime.MinValue;
                        // An offset that Convert.ToInt32 rejects throws here and is swallowed, so
                        // fromDate stays at MinValue and the arrival-date lookup is skipped;
                        // products still export without dates.
                        try
                        {
                            int monthNumber = Convert.ToInt32(properties.getAdaptorProperty("ProductPOStockArrivalFromDateTime"));
                            // Example: an offset of 3 passes a date three months before the
                            // current time as the lower bound for the lookup.
                            fromDate = DateTime.Now.AddMonths(-monthNumber);
                        }
                        catch (Exception ex)
                        {

                        }

                        // DateTime.MinValue serves as the marker for an unusable offset.
                        if (fromDate != DateTime.MinValue)
                        {
                            // The backslashes in the date format are doubled only in the logged
                            // text; the lookup below receives the format unchanged.
                            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Attempting to obtain next product stock arrival dates from purchase orders in " + CONNECTOR_INTERNAL_NAME + " data source.", " from date: " + fromDate.ToString("yyyy-MM-dd HH:mm:ss") + " Date Format: " + properties.getAdaptorProperty("ProductPOStockArrivalDateFormat").Replace(@"\", @"\\"), MessageLogEvent.DEBUG);
                            // The lookup gets an empty-text command bound to the already open
                            // connection. Because this call is outside the inner try, an exception
                            // here is reported by the outer catch as a connection failure.
                            productPOStockDates = PurchaseOrderUtils.getProductStockNextArrivalDates(new OdbcCommand("", cnn), properties.getAdaptorProperty("ProductPOStockArrivalDateFormat"), fromDate);
                        }
                    }

                    // Any exception while reading the kit table or the product rows stops the
                    // export. dataFetchOK stays false, so rows read so far are discarded and a
                    // data-source processing error is returned.
                    try
                    {
                        // Used as a set of kitted item numbers; the value 1 has no meaning, and
                        // repeated kit numbers just overwrite the same key. Keys are stored
                        // untrimmed and compared exactly, so "A1 " would not match a trimmed
                        // product key "A1".
                        Dictionary<string, int> kitted = new Dictionary<string, int>();

                        // The kit table is read in full first because every product row checks
                        // this set as soon as it is built.
                        OdbcDataReader rdr2 = cmd2.ExecuteReader();
                        while (rdr2.Read())
                        {
                            // Null kit numbers are skipped rather than stored as an empty key.
                            if (!(rdr2["KIT_KITITMNO"] is DBNull))
                            {
                                kitted[rdr2["KIT_KITITMNO"].ToString()] = 1;
                            }
                        }

                        // Each row of the mapped query becomes exactly one product record.
                        OdbcDataReader rdr = cmd.ExecuteReader();
                        while (rdr.Read())
                        {
                            selectedRecord = new ESDRecordProduct();

                            // This ID is replaced by "1" in the sell unit step before the record
                            // is stored.
                            selectedRecord.keySellUnitID = PRODUCT_PRICE_KEY_SELL_UNIT_ID;

                            //--Products
                            if (dataMapping.exportFieldMap.ContainsKey("keyProductID"))
                            {
                                // Every field below follows the same rule. A field is read only
                                // when the export map names it and its column, found through the
                                // mapping's alias, is not null; otherwise the record keeps its
                                // default. Text values are trimmed, so "ABC  " becomes "ABC".
                                if (!(rdr[dataMapping.getDataMappingFieldAlias("keyProductID")] is DBNull))
                                {
                                    // keyProductID is the key for both the kit set and the
                                    // arrival-date lookup below, so those matches see the trimmed
                                    // value.
                                    selectedRecord.keyProductID = rdr[dataMapping.getDataMappingFieldAlias("keyProductID")].ToString().Trim();
                                }
                            }
                            if (dataMapping.exportFieldMap.ContainsKey("productCode"))
                            {
                                if (!(rdr[dataMapping.getDataMappingFieldAlias("productCode")] is DBNull))
                                {
                                    selectedRecord.productCode = rdr[dataMapping.getDataMappingFieldAlias("productCode")].ToString().Trim();
                                }
                            }
                            if (dataMapping.exportFieldMap.ContainsKey("productSearchCode"))
                            {
                                if (!(rdr[dataMapping.getDataMappingFieldAlias("productSearchCode")] is DBNull))
                                {
                                    selectedRecord.productSearchCode = rdr[dataMapping.getDataMappingFieldAlias("productSearchCode")].ToString().Trim();
                                }
                            }
                            if (dataMapping.exportFieldMap.ContainsKey("name"))
                            {
                                if (!(rdr[dataMapping.getDataMappingFieldAlias("name")] is DBNull))
                                {
                                    selectedRecord.name = rdr[dataMapping.getDataMappingFieldAlias("name")].ToString().Trim();
                                }
                            }
                            if (dataMapping.exportFieldMap.ContainsKey("barcode"))
                            {
                                if (!(rdr[dataMapping.getDataMappingFieldAlias("barcode")] is DBNull))
                                {
                                    selectedRecord.barcode = rdr[dataMapping.getDataMappingFieldAlias("barcode")].ToString().Trim();
                                }
                            }
                            if (dataMapping.exportFieldMap.ContainsKey("barcodeInner"))
                            {
                                if (!(rdr[dataMapping.getDataMappingFieldAlias("barcodeInner")] is DBNull))
                                {
                                    selectedRecord.barcodeInner = rdr[dataMapping.getDataMappingFieldAlias("barcodeInner")].ToString().Trim();
                                }
                            }
                            if (dataMapping.exportFieldMap.ContainsKey("description1"))
                            {
                                if (!(rdr[dataMapping.getDataMappingFieldAlias("description1")] is DBNull))
                                {
                                    selectedRecord.description1 = rdr[dataMapping.getDataMappingFieldAlias("description1")].ToString().Trim();
                                }
                            }
                            if (dataMapping.exportFieldMap.ContainsKey("description2"))
                            {
                                if (!(rdr[dataMapping.getDataMappingFieldAlias("description2")] is DBNull))
                                {
                                    selectedRecord.description2 = rdr[dataMapping.getDataMappingFieldAlias("description2")].ToString().Trim();
                                }
                            }
                            if (dataMapping.exportFieldMap.ContainsKey("description3"))
                            {
                                if (!(rdr[dataMapping.getDataMappingFieldAlias("description3")] is DBNull))
                                {
                                    selectedRecord.description3 = rdr[dataMapping.getDataMappingFieldAlias("description3")].ToString().Trim();
                                }
                            }
                            if (dataMapping.exportFieldMap.ContainsKey("description4"))
                            {
                                if (!(rdr[dataMapping.getDataMappingFieldAlias("description4")] is DBNull))
                                {
                                    selectedRecord.description4 = rdr[dataMapping.getDataMappingFieldAlias("description4")].ToString().Trim();
                                }
                            }
                            if (dataMapping.exportFieldMap.ContainsKey("productClass"))
                            {
                                if (!(rdr[dataMapping.getDataMappingFieldAlias("productClass")] is DBNull))
                                {
                                    selectedRecord.productClass = rdr[dataMapping.getDataMappingFieldAlias("productClass")].ToString().Trim();
                                }
                            }
                            if (dataMapping.exportFieldMap.ContainsKey("unit"))
                            {
                                if (!(rdr[dataMapping.getDataMappingFieldAlias("unit")] is DBNull))
                                {
                                    selectedRecord.unit = rdr[dataMapping.getDataMappingFieldAlias("unit")].ToString().Trim();
                                }
                            }
                            // A value that fails to convert, such as "six", sets packQuantity to 0
                            // instead of failing the row. packQuantity also decides the sell units
                            // below: 0 or 1 gives only the base unit.
                            if (dataMapping.exportFieldMap.ContainsKey("packQuantity"))
                            {
                                if (!(rdr[dataMapping.getDataMappingFieldAlias("packQuantity")] is DBNull))
                                {
                                    try
                                    {
                                        selectedRecord.packQuantity = Convert.ToInt32(rdr[dataMapping.getDataMappingFieldAlias("packQuantity")]);
                                    }
                                    catch (Exception ex)
                                    {
                                        selectedRecord.packQuantity = 0;
                                    }
                                }
                            }
                            if (dataMapping.exportFieldMap.ContainsKey("packUnit"))
                            {
                                if (!(rdr[dataMapping.getDataMappingFieldAlias("packUnit")] is DBNull))
                                {
                                    selectedRecord.packUnit = rdr[dataMapping.getDataMappingFieldAlias("packUnit")].ToString().Trim();
                                }
                            }
                            // Weight, width, height, depth and averageCost use the same fallback:
                            // a value Convert.ToDecimal cannot handle becomes 0. A 0 in the output
                            // can therefore mean either a real zero or an unreadable value.
                            if (dataMapping.exportFieldMap.ContainsKey("weight"))
                            {
                                if (!(rdr[dataMapping.getDataMappingFieldAlias("weight")] is DBNull))
                                {
                                    try
                                    {
                                        selectedRecord.weight = Convert.ToDecimal(rdr[dataMapping.getDataMappingFieldAlias("weight")]);
                                    }
                                    catch (Exception ex)
                                    {
                                        selectedRecord.weight = 0;
                                    }
                                }
                            }
                            if (dataMapping.exportFieldMap.ContainsKey("width"))
                            {
                                if (!(rdr[dataMapping.getDataMappingFieldAlias("width")] is DBNull))
                                {
                                    try
                                    {
                                        selectedRecord.width = Convert.ToDecimal(rdr[dataMapping.getDataMappingFieldAlias("width")]);
                                    }
                                    catch (Exception ex)
                                    {
                                        selectedRecord.width = 0;
                                    }
                                }
                            }
                            if (dataMapping.exportFieldMap.ContainsKey("height"))
                            {
                                if (!(rdr[dataMapping.getDataMappingFieldAlias("height")] is DBNull))
                                {
                                    try
                                    {
                                        selectedRecord.height = Convert.ToDecimal(rdr[dataMapping.getDataMappingFieldAlias("height")]);
                                    }
                                    catch (Exception ex)
                                    {
                                        selectedRecord.height = 0;
                                    }
                                }
                            }
                            if (dataMapping.exportFieldMap.ContainsKey("depth"))
                            {
                                if (!(rdr[dataMapping.getDataMappingFieldAlias("depth")] is DBNull))
                                {
                                    try
                                    {
                                        selectedRecord.depth = Convert.ToDecimal(rdr[dataMapping.getDataMappingFieldAlias("depth")]);
                                    }
                                    catch (Exception ex)
                                    {
                                        selectedRecord.depth = 0;
                                    }
                                }
                            }
                            if (dataMapping.exportFieldMap.ContainsKey("averageCost"))
                            {
                                if (!(rdr[dataMapping.getDataMappingFieldAlias("averageCost")] is DBNull))
                                {
                                    try
                                    {
                                        selectedRecord.averageCost = Convert.ToDecimal(rdr[dataMapping.getDataMappingFieldAlias("averageCost")]);
                                    }
                                    catch (Exception ex)
                                    {
                                        selectedRecord.averageCost = 0;
                                    }
                                }
                            }
                            if (dataMapping.exportFieldMap.ContainsKey("warehouse"))
                            {
                                if (!(rdr[dataMapping.getDataMappingFieldAlias("warehouse")] is DBNull))
                                {
                                    selectedRecord.warehouse = rdr[dataMapping.getDataMappingFieldAlias("warehouse")].ToString().Trim();
                                }
                            }
                            if (dataMapping.exportFieldMap.ContainsKey("supplier"))
                            {
                                if (!(rdr[dataMapping.getDataMappingFieldAlias("supplier")] is DBNull))
                                {
                                    selectedRecord.supplier = rdr[dataMapping.getDataMappingFieldAlias("supplier")].ToString().Trim();
                                }
                            }
                            if (dataMapping.exportFieldMap.ContainsKey("brand"))
                            {
                                if (!(rdr[dataMapping.getDataMappingFieldAlias("brand")] is DBNull))
                                {
                                    selectedRecord.brand = rdr[dataMapping.getDataMappingFieldAlias("brand")].ToString().Trim();
                                }
                            }
                            if (dataMapping.exportFieldMap.ContainsKey("deliveryTimeNoStock"))
                            {
                                if (!(rdr[dataMapping.getDataMappingFieldAlias("deliveryTimeNoStock")] is DBNull))
                                {
                                    selectedRecord.deliveryTimeNoStock = rdr[dataMapping.getDataMappingFieldAlias("deliveryTimeNoStock")].ToString().Trim();
                                }
                            }
                            if (dataMapping.exportFieldMap.ContainsKey("deliveryTimeInStock"))
                            {
                                if (!(rdr[dataMapping.getDataMappingFieldAlias("deliveryTimeInStock")] is DBNull))
                                {
                                    selectedRecord.deliveryTimeInStock = rdr[dataMapping.getDataMappingFieldAlias("deliveryTimeInStock")].ToString().Trim();
                                }
                            }
                            // The three stock quantities share the same decimal conversion and the
                            // same fallback to 0.
                            if (dataMapping.exportFieldMap.ContainsKey("stockQuantity"))
                            {
                                if (!(rdr[dataMapping.getDataMappingFieldAlias("stockQuantity")] is DBNull))
                                {
                                    try
                                    {
                                        selectedRecord.stockQuantity = Convert.ToDecimal(rdr[dataMapping.getDataMappingFieldAlias("stockQuantity")]);
                                    }
                                    catch (Exception ex)
                                    {
                                        selectedRecord.stockQuantity = 0;
                                    }
                                }
                            }
                            if (dataMapping.exportFieldMap.ContainsKey("stockNoneQuantity"))
                            {
                                if (!(rdr[dataMapping.getDataMappingFieldAlias("stockNoneQuantity")] is DBNull))
                                {
                                    try
                                    {
                                        selectedRecord.stockNoneQuantity = Convert.ToDecimal(rdr[dataMapping.getDataMappingFieldAlias("stockNoneQuantity")]);
                                    }
                                    catch (Exception ex)
                                    {
                                        selectedRecord.stockNoneQuantity = 0;
                                    }
                                }
                            }
                            if (dataMapping.exportFieldMap.ContainsKey("stockLowQuantity"))
                            {
                                if (!(rdr[dataMapping.getDataMappingFieldAlias("stockLowQuantity")] is DBNull))
                                {
                                    try
                                    {
                                        selectedRecord.stockLowQuantity = Convert.ToDecimal(rdr[dataMapping.getDataMappingFieldAlias("stockLowQuantity")]);
                                    }
                                    catch (Exception ex)
                                    {
                                        selectedRecord.stockLowQuantity = 0;
                                    }
                                }
                            }

                            // Any non-null value other than exactly "N" after trimming, including
                            // "n", "No" or an empty string, marks the price as tax inclusive.
                            if (dataMapping.exportFieldMap.ContainsKey("isPriceTaxInclusive"))
                            {
                                if (!(rdr[dataMapping.getDataMappingFieldAlias("isPriceTaxInclusive")] is DBNull))
                                {
                                    selectedRecord.isPriceTaxInclusive = "Y";
                                    if (rdr[dataMapping.getDataMappingFieldAlias("isPriceTaxInclusive")].ToString().Trim() == "N")
                                    {
                                        selectedRecord.isPriceTaxInclusive = "N";
                                    }
                                }
                            }

                            if (dataMapping.exportFieldMap.ContainsKey("keyTaxcodeID"))
                            {
                                if (!(rdr[dataMapping.getDataMappingFieldAlias("keyTaxcodeID")] is DBNull))
                                {
                                    selectedRecord.keyTaxcodeID = rdr[dataMapping.getDataMappingFieldAlias("keyTaxcodeID")].ToString().Trim();
                                }
                            }

                            // The flag is only ever set to "Y"; products missing from the kit set
                            // keep the record's default isKitted value.
                            if (kitted.ContainsKey(selectedRecord.keyProductID))
                            {
                                selectedRecord.isKitted = "Y";
                            }

                            // Unlike the other numeric fields, this one has no null check.
                            // Convert.ToInt32 throws on DBNull or on text it cannot convert, and
                            // the empty catch leaves ordering at its default.
                            if (dataMapping.exportFieldMap.ContainsKey("ordering"))
                            {
                                try
                                {
                                    selectedRecord.ordering = Convert.ToInt32(rdr[dataMapping.getDataMappingFieldAlias("ordering")]);
                                }
                                catch (Exception ex)
                                {

                                }
                            }

                            // When enabled, a non-blank arrival date for this product replaces
                            // whatever the mapping put into the chosen description field.
                            if (getNextStockArrivalDates == "Y")
                            {
                                string nextStockDate = "";
                                // If the product has no entry, TryGetValue sets nextStockDate to
                                // null, which the blank test below rejects.
                                productPOStockDates.TryGetValue(selectedRecord.keyProductID, out nextStockDate);

                                if (!String.IsNullOrWhiteSpace(nextStockDate))
                                {
                                    // Any other web field value, including an empty one, means the
                                    // date is not written anywhere.
                                    if (nextStockArrivalWebField == "description1")
                                    {
                                        selectedRecord.description1 = nextStockDate;
                                    }
                                    else if (nextStockArrivalWebField == "description2")
                                    {
                                        selectedRecord.description2 = nextStockDate;
                                    }
                                    else if (nextStockArrivalWebField == "description3")
                                    {
                                        selectedRecord.description3 = nextStockDate;
                                    }
                                    else if (nextStockArrivalWebField == "description4")
                                    {
                                        selectedRecord.description4 = nextStockDate;
                                    }
                                }
                            }

                            //--Sell units
                            selectedRecord.keySellUnitID = "1";
                            // A pack unit is added only when packQuantity is above 1. Example:
                            // packQuantity 12 yields unit "2" labelled "12 Pack", child of the
                            // base unit, with baseQuantity and parentQuantity both 12 and priced
                            // off the base unit. With 0 or 1, the product sells only as EACH.
                            if (selectedRecord.packQuantity > 1)
                            {
                                ESDRecordSellUnit packsellUnit = new ESDRecordSellUnit();
                                packsellUnit.keySellUnitID = "2";
                                packsellUnit.sellUnitLabel = selectedRecord.packQuantity + " Pack";
                                packsellUnit.isBaseUnit = "N";
                                // The parent link is the ID of the sellUnit, the base unit every
                                // product shares.
                                packsellUnit.keySellUnitParentID = sellUnit.keySellUnitID;
                                packsellUnit.baseQuantity = selectedRecord.packQuantity;
                                packsellUnit.parentQuantity = selectedRecord.packQuantity;
                                packsellUnit.isPricedOffBaseUnit = "Y";
                                // The base unit comes first and the pack unit second.
                                selectedRecord.sellUnits = new ESDRecordSellUnit[] { sellUnit, packsellUnit };
                            }
                            else
                            {
                                selectedRecord.sellUnits = new ESDRecordSellUnit[] { sellUnit };
                            }

                            dataRecords.Add(selectedRecord);
                        }

                        // generateColumnList derives the field list from the export map. isKitted
                        // and keySellUnitID are appended because this loop sets them itself rather
                        // than reading them through the map.
                        configs.Add("dataFields", generateColumnList(dataMapping.exportFieldMap) + ",isKitted,keySellUnitID");
                        // Reached only after every row has been read without an exception.
                        dataFetchOK = true;

                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Product data obtained from " + CONNECTOR_INTERNAL_NAME + " data source.", dataMapping.builtDataQuery, MessageLogEvent.DEBUG);
                    }
                    catch (Exception ex)
                    {
                        // The logged detail carries the SQL text alongside the exception message,
                        // so the failing query can be matched to the mapping.
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain product data from " + CONNECTOR_INTERNAL_NAME + " data source.", ex.Message + " SQL Query: " + dataMapping.builtDataQuery, MessageLogEvent.ERROR);

                        returnDoc.message = "An error occurred whilst trying to obtain product data from " + CONNECTOR_EXTERNAL_NAME + ". Either " + CONNECTOR_EXTERNAL_NAME + "'s data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.";
                        // This replaces the unknown-error status. Records collected before the
                        // failure never reach the document.
                        returnDoc.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }

                    // Close sits inside the outer try, so it also runs after the inner catch, and
                    // an exception from it is reported as a connection failure.
                    cnn.Close();//--Close the connection
                }
                catch (Exception f)
                {
                    // Reached when opening fails, when the arrival-date lookup throws, or when
                    // closing fails. The user message points at the stored credentials.
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to " + CONNECTOR_EXTERNAL_NAME + " datasource or close its connection.", f.Message, MessageLogEvent.ERROR);

                    returnDoc.message = "The products could not be retrived from " + CONNECTOR_EXTERNAL_NAME + " due to Accounting connector application being unable to connect to " + CONNECTOR_EXTERNAL_NAME + ". Please review the credentials of " + CONNECTOR_EXTERNAL_NAME + " within the Accounting Connector application.";
                    returnDoc.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }
            }//--The query was not generated for whatever reason
            else
            {
                // Reached when there is no inventory mapping or its query is empty. Unlike
                // getTaxcodes, an empty product query counts as misconfiguration, not as an empty
                // success.
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Export query was not generated.", "The generated export query was empty.", MessageLogEvent.ERROR);

                returnDoc.message = "The products could not be retrives from " + CONNECTOR_EXTERNAL_NAME + " due to the Product Export not being configured correctly. Please review the Accounting Connector application's Product export.";
                returnDoc.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Records, configs and the success status are attached only here, so a failure
            // document never carries partly read rows.
            if (dataFetchOK == true)
            {
                returnDoc.dataRecords = dataRecords.ToArray();

                returnDoc.configs = configs;
                returnDoc.resultStatus = WebResultConstants.RESULT_SUCCESS;
                returnDoc.message = "Data successfully obtained.";
            }

            return returnDoc;
        }

        /**
        * 
        * Used to get the taxcodes from the data source.
        * 
        */
        public override ESDocumentTaxcode getTaxcodes()
        {
            // Tax codes come from columns of a single row, each column holding one rate, instead
            // of from one row per code as in getProducts. The status codes otherwise follow the
            // same scheme.
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get taxcodes in " + CONNECTOR_INTERNAL_NAME + ".", "", MessageLogEvent.DEBUG);

            //--It has no configs or status code to start with
            ESDocumentTaxcode returnDoc = new ESDocumentTaxcode(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain taxcodes from the accounting system. Please inform us of this issue.", null);

            // Gets one record per non-null rate column in the first result row.
            List<ESDRecordTaxcode> dataRecords = new List<ESDRecordTaxcode>();

            ESDRecordTaxcode selectedRecord = null;

            // Has the same role as in getProducts: it picks success at the end, and it is also set
            // for an empty query.
            bool dataFetchOK = false;

            Dictionary<string, string> configs = new Dictionary<string, string>();

            //--Data mapping should be available here
            AdaptorDataMapping dataMapping = null;
            // Without a "taxcode" mapping, dataMapping stays null and the final else reports
            // incorrect configuration.
            if (adaptorDataMappingList.ContainsKey("taxcode"))
            {
                dataMapping = adaptorDataMappingList["taxcode"];
            }

            // A missing mapping is a configuration error. A mapping whose query is empty instead
            // takes the inner else and succeeds with no tax codes.
            if (dataMapping != null)
            {
                //--Data query was generated
                if (dataMapping.builtDataQuery.Length > 0)
                {
                    // The outer try covers opening and closing the connection; the inner try
                    // covers reading the row and building records.
                    try
                    {
                        string dbConnectionString = getDatabaseConnectionString(properties);

                        OdbcConnection cnn = new OdbcConnection(dbConnectionString);

                        OdbcCommand cmd = new OdbcCommand(dataMapping.builtDataQuery, cnn);

                        cnn.Open();

                        try
                        {
                            OdbcDataReader rdr = cmd.ExecuteReader();
                            // Only the first row is read and any further rows are ignored. A query
                            // that returns no rows still succeeds, with an empty record list.
                            if (rdr.Read())
                            {
                                // Records come out in the map's enumeration order. For each entry
                                // the key names a rate column, and Value[1] is converted to an
                                // integer and used as that column's position in the result.
                                foreach (KeyValuePair<string, string[]> pair in dataMapping.exportFieldMap)
                                {
                                    // Keys ending in "Label" hold the description for a rate
                                    // column, not a rate, so they are skipped here and read
                                    // through their partner key below.
                                    if (!pair.Key.EndsWith("Label"))
                                    {
                                        // A null rate column produces no record, so unused tax
                                        // slots are left out. A Value[1] that is not a whole
                                        // number throws and fails the whole export.
                                        if (!(rdr[Convert.ToInt32(pair.Value[1])] is DBNull))
                                        {
                                            selectedRecord = new ESDRecordTaxcode();

                                            //--The actual ID comes + 1
                                            selectedRecord.keyTaxcodeID = (Convert.ToInt32(pair.Key.Replace("taxcode", "")) + 1).ToString();

                                            if (dataMapping.exportFieldMap.ContainsKey(pair.Key + "Label"))
                                            {
                                                // The label column has no null check; a null label
                                                // turns into an empty description, because DBNull's
                                                // ToString gives an empty string.
                                                selectedRecord.description = rdr[dataMapping.getDataMappingFieldAlias(pair.Key + "Label")].ToString();
                                            }
                                            else
                                            {
                                                // Without a label mapping, the key itself, for
                                                // example "taxcode2", becomes the description.
                                                selectedRecord.description = pair.Key;
                                            }

                                            // The code and label both copy the description, so
                                            // these three fields always match.
                                            selectedRecord.taxcode = selectedRecord.description;
                                            selectedRecord.taxcodeLabel = selectedRecord.description;

                                            // The rate comes from the same column that passed the
                                            // null check. A value Convert.ToDecimal rejects throws
                                            // and fails the whole export.
                                            selectedRecord.taxcodePercentageRate = Convert.ToDecimal(rdr[Convert.ToInt32(pair.Value[1])]);

                                            dataRecords.Add(selectedRecord);
                                        }
                                    }
                                }
                            }

                            // A fixed list is used because every field is set in code here rather
                            // than read through the export map.
                            configs.Add("dataFields", "keyTaxcodeID,description,taxcodePercentageRate,taxcode,taxcodeLabel");

                            // Reached only after the first row, if any, has been fully processed.
                            dataFetchOK = true;

                            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Taxcode data obtained from " + CONNECTOR_INTERNAL_NAME + " data source.", dataMapping.builtDataQuery, MessageLogEvent.DEBUG);
                        }
                        catch (Exception ex)
                        {
                            // Any exception from reading, parsing a key or converting a rate lands
                            // here, and all tax codes collected so far are discarded.
                            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain taxcode data from " + CONNECTOR_INTERNAL_NAME + " data source.", ex.Message, MessageLogEvent.ERROR);

                            returnDoc.message = "An error occurred whilst trying to obtain taxcode data from " + CONNECTOR_EXTERNAL_NAME + ". Either " + CONNECTOR_EXTERNAL_NAME + "'s data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.";
                            returnDoc.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        }

                        // Also runs after the inner catch; an exception from Close falls to the
                        // connection-missing catch.
                        cnn.Close();//--Close the connection
                    }
                    catch (Exception f)
                    {
                        // Reached when the connection cannot be opened or closed; the user message
                        // points at the stored credentials.
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to " + CONNECTOR_EXTERNAL_NAME + " datasource or close its connection.", f.Message, MessageLogEvent.ERROR);

                        returnDoc.message = "The taxcodes could not be retrived from " + CONNECTOR_EXTERNAL_NAME + " due to Accounting connector application being unable to connect to " + CONNECTOR_EXTERNAL_NAME + ". Please review the credentials of " + CONNECTOR_EXTERNAL_NAME + " within the Accounting Connector application.";
                        returnDoc.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                    }
                }
                else
                {
                    // An empty query is treated as a valid setup with no tax codes, so the
                    // document succeeds with an empty record list.
                    configs.Add("dataFields", "keyTaxcodeID,description,taxcodePercentageRate,taxcode,taxcodeLabel");

                    dataFetchOK = true;
                }
            }//--The query was not generated for whatever reason
            else
            {
                // Reached only when there is no "taxcode" mapping at all.
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Export query was not generated.", "The generated export query was empty.", MessageLogEvent.ERROR);

                returnDoc.message = "The user accounts could not be retrives from " + CONNECTOR_EXTERNAL_NAME + " due to the Taxcode Export not being configured correctly. Please review the Accounting Connector application's Taxcode export.";
                returnDoc.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // As in getProducts, records and configs are attached only on success, which replaces
            // the error status set at the start.
            if (dataFetchOK == true)
            {
                returnDoc.dataRecords = dataRecords.ToArray();

                returnDoc.configs = configs;
                returnDoc.resultStatus = WebResultConstants.RESULT_SUCCESS;
                returnDoc.message = "Data successfully obtained.";
            }

            return returnDoc;
        }
    }
}
