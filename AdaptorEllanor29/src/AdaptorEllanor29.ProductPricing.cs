/*
 * Builds the price-level, per-product price and quantity-break price documents by running ODBC
 * queries against the accounting database and turning the returned rows into records. Each of the
 * three methods looks up its own data mapping by name. If that mapping is missing or unusable, the
 * method returns a configuration error. Otherwise it opens a connection from
 * getDatabaseConnectionString(properties), reads the rows and fills a record list. Pack-quantity
 * and sale-unit divisions turn stored prices into prices for a single sell unit, and the
 * ProductPricingStoredFor adaptor property controls when they apply. Every document starts as an
 * unknown-error result and switches to success only after its data has been gathered; query
 * failures and connection failures each leave their own status and message.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using Microsoft.Win32;
using EcommerceStandardsDocuments;
using ConnectorLibrary;
using System.Linq;
using System.Security.Cryptography;
using System.Net.Sockets;

namespace AdaptorEllanor29
{
    public partial class AdaptorEllanor29 : Adaptor
    {
        /// <summary>
        /// Returns one record per entry in the pricelevel mapping's export field map, labelled from
        /// the first row of the mapping's query. The key is the field map key. The label comes from
        /// the column whose ordinal is stored as the second element of that field's value array,
        /// and falls back to the key when that column is null. An existing mapping with an empty
        /// built query yields success with no records.
        /// </summary>
        public override ESDocumentPriceLevel getPriceLevels()
        {
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get price levels in " + CONNECTOR_INTERNAL_NAME + ".", "", MessageLogEvent.DEBUG);

            //Create document to fill
            ESDocumentPriceLevel document = new ESDocumentPriceLevel(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain price levels from the accounting system. Please inform us of this issue.", null, null);

            //Create data list
            List<ESDRecordPriceLevel> dataList = new List<ESDRecordPriceLevel>();

            //Setup data etc
            ESDRecordPriceLevel dataRecord = null;
            // Set only on the two success paths; every other route leaves the document with the
            // error status and message assigned along the way.
            bool resultSuccess = false;
            // Holds the dataFields entry that names the record fields; it is attached to the
            // document only when the result is a success.
            Dictionary<string, string> configs = new Dictionary<string, string>();

            //Get correct data mapping
            AdaptorDataMapping exporter = null;
            // A missing "pricelevel" mapping leaves exporter null, which sends control to the
            // incorrect-configuration branch at the end.
            if (adaptorDataMappingList.ContainsKey("pricelevel"))
            {
                exporter = adaptorDataMappingList["pricelevel"];
            }

            //Is the exporter valid
            if (exporter != null)
            {
                //Check query has Data to business with
                if (exporter.builtDataQuery.Length > 0)
                {
                    //Connect to data source
                    try
                    {
                        //Get connection string
                        string connectionString = getDatabaseConnectionString(properties);

                        //Create connection and query
                        OdbcConnection connection = new OdbcConnection(connectionString);
                        // The mapping's built query runs unchanged; this method adds no columns to
                        // it.
                        OdbcCommand adoQuery = new OdbcCommand(exporter.builtDataQuery, connection);

                        //Open the Ellanor DB connection
                        connection.Open();
                        // This inner try separates query and read failures from connection
                        // failures. A read failure sets the data-source processing status and
                        // still reaches the Close call below. A failure in Open or Close drops to
                        // the outer catch instead.
                        try
                        {
                            //Execute and obtain reader
                            OdbcDataReader adoRecordSet = adoQuery.ExecuteReader();

                            //Loop data
                            if (adoRecordSet.Read())
                            {
                                //Loop though each field mapping
                                foreach (KeyValuePair<string,string[]> field in exporter.exportFieldMap) {
                                    // Only the first row is read, because this is an if rather
                                    // than a loop. Each field map entry produces one record from
                                    // that single row, so three mapped fields give three records
                                    // however many rows the query returns.
                                    dataRecord = new ESDRecordPriceLevel();
                                    dataRecord.keyPriceLevelID = field.Key;

                                    // field.Value[1] must parse as an integer column ordinal.
                                    // Convert.ToInt32 throws on a non-numeric string and the
                                    // reader throws on an out-of-range ordinal; both end in the
                                    // data-source processing error.
                                    if(adoRecordSet[Convert.ToInt32(field.Value[1])] != System.DBNull.Value){
                                        dataRecord.label = adoRecordSet[Convert.ToInt32(field.Value[1])].ToString();
                                    }
                                    else{
                                        // A null column still produces a record, so every mapped
                                        // level appears with at least its key as its label.
                                        dataRecord.label = dataRecord.keyPriceLevelID;
                                    }

                                    //Add record
                                    dataList.Add(dataRecord);
                                }
                            }

                            //Configs
                            configs.Add("dataFields", "keyPriceLevelID,label");

                            //done
                            resultSuccess = true;

                            // Logged only after success, with the query that was run as the
                            // detail.
                            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Pricelevel data obtained from " + CONNECTOR_INTERNAL_NAME + " data source.", exporter.builtDataQuery, MessageLogEvent.DEBUG);
                        }
                        catch (Exception ex)
                        {
                            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain price level data from " + CONNECTOR_INTERNAL_NAME + " data source.", ex.Message, MessageLogEvent.ERROR);

                            document.message = "An error occurred whilst trying to obtain price level data from " + CONNECTOR_EXTERNAL_NAME + ". Either " + CONNECTOR_EXTERNAL_NAME + "'s data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.";
                            // resultSuccess stays false, so the final block leaves this status and
                            // message in place.
                            document.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        }

                        //Close connection
                        connection.Close();
                    }
                    catch (Exception ex)
                    {
                        // Reached by exceptions from building the connection string, creating the
                        // connection or command, and Open or Close. Query and read errors are
                        // already handled by the inner catch.
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to " + CONNECTOR_EXTERNAL_NAME + " datasource or close its connection.", ex.Message, MessageLogEvent.ERROR);

                        document.message = "The price levels could not be retrived from " + CONNECTOR_EXTERNAL_NAME + " due to Accounting connector application being unable to connect to " + CONNECTOR_EXTERNAL_NAME + ". Please review the credentials of " + CONNECTOR_EXTERNAL_NAME + " within the Accounting Connector application.";
                        document.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                    }
                }
                else
                {
                    //Configs
                    configs.Add("dataFields", "keyPriceLevelID,label");

                    //done
                    resultSuccess = true;
                }
            }
            else
            {
                // Only a missing mapping reaches here; an empty built query is treated as success
                // instead.
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Export query was not generated.", "The generated export query was empty.", MessageLogEvent.ERROR);

                document.message = "The price levels could not be retrives from " + CONNECTOR_EXTERNAL_NAME + " due to the Price Level Export not being configured correctly. Please review the Accounting Connector application's Price Level export.";
                document.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            //Succcess data found and log on
            if(resultSuccess) {
                //Add data to doc
                document.dataRecords = dataList.ToArray();
                // configs carries the dataFields list keyPriceLevelID,label, which names the
                // fields set on each record.
                document.configs = configs;

                //Update result status
                document.resultStatus = WebResultConstants.RESULT_SUCCESS;
                document.message = "Data successfully obtained.";
            }

            return document;
        }

        /// <summary>
        /// Returns one price record per product row and mapped price level, with each price
        /// converted to a single sell-unit price. It does not run the mapping's query as built.
        /// Instead it rebuilds the select list from the mapping's keyProductID, packQuantity and
        /// saleUnitQty expressions, adds a price column and a break column for every entry in
        /// ELLANOR_PRICE_LEVELS, and then appends the mapping's query from FROM onward. A level
        /// with no mapping field still gets its price and break columns from the database's own
        /// trade or retail columns, so the next-level lookups below can read them by alias.
        /// </summary>
        public override ESDocumentPrice getProductPricing()
        {
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get product price level prices in " + CONNECTOR_INTERNAL_NAME + ".", "", MessageLogEvent.DEBUG);

            //Create document to fill
            ESDocumentPrice document = new ESDocumentPrice(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain product price level pricing from the accounting system. Please inform us of this issue.", null, null);

            //Create data list
            List<ESDRecordPrice> dataList = new List<ESDRecordPrice>();

            //Setup data etc
            ESDRecordPrice dataRecord = null;
            // Set only on the success paths; error branches leave their own status and message on
            // the document.
            bool resultSuccess = false;
            Dictionary<string, string> configs = new Dictionary<string, string>();

            //Get correct data mapping
            AdaptorDataMapping exporter = null;
            // The mapping must exist, have a non-empty built query and map keyProductID; if any of
            // the three is missing, the result is the incorrect-configuration error.
            if (adaptorDataMappingList.ContainsKey("productpricing"))
            {
                exporter = adaptorDataMappingList["productpricing"];
            }

            //Is the exporter valid
            if (exporter != null && exporter.builtDataQuery.Length > 0 && exporter.exportFieldMap.ContainsKey("keyProductID"))
            {
                //Get export ellanor price level fields
                List<string> exporterEllanorPriceLevels = new List<string>();
                // Keeps only the levels whose prefixed name is in the field map, in
                // ELLANOR_PRICE_LEVELS order. This list decides which levels produce records,
                // while the select list built below covers every level.
                for (int i = 0; i < ELLANOR_PRICE_LEVELS.Length; i++) {
                    if(exporter.exportFieldMap.ContainsKey(ELLANOR_PRICE_LEVEL_PREFIX + ELLANOR_PRICE_LEVELS[i])){
                        exporterEllanorPriceLevels.Add(ELLANOR_PRICE_LEVELS[i]);
                    }
                }

                //Ellanor price levels
                string[] exporterEllanorPriceLevelArray = exporterEllanorPriceLevels.ToArray();

                //Check if exporter has sale unit quantity
                string exporterSaleUnitQty = "";
                if (exporter.exportFieldMap.ContainsKey("saleUnitQty"))
                {
                    // The mapping's first value element is used as a raw SQL expression and
                    // aliased, so rows can be read by the fixed name saleUnitQty. The leading
                    // comma lets it be appended straight after keyProductID.
                    exporterSaleUnitQty = "," + exporter.exportFieldMap["saleUnitQty"][0] + " AS saleUnitQty";
                }

                //Check if exporter has pack quantity
                string exporterPackQuantity = "";
                if (exporter.exportFieldMap.ContainsKey("packQuantity"))
                {
                    // Same pattern for packQuantity. When either field is unmapped, its string
                    // stays empty and adds nothing to the select list.
                    exporterPackQuantity = "," + exporter.exportFieldMap["packQuantity"][0] + " AS packQuantity";
                }

                //Setup export query
                string exportQuery = "SELECT " + exporter.exportFieldMap["keyProductID"][0] + " AS keyProductID" + exporterPackQuantity + exporterSaleUnitQty;
                // Iterates every configured level, not only the mapped ones, so each level
                // contributes both a price alias and a break alias to the query.
                for (int i = 0; i < ELLANOR_PRICE_LEVELS.Length; i++)
                {
                    // For a level code of "03" the suffix is "3", which gives column names such as
                    // ITM_TRADE3 and ITM_WSALEBRK3.
                    string ellanorPlSuffix = ELLANOR_PRICE_LEVELS[i].Substring(1); //Strip the first char from ellanor price levels index

                    // These are the defaults for the first eight positions; positions after 7
                    // switch to the retail price and retail break columns.
                    string ellanorPriceColumn = "ITM_TRADE";
                    string ellanorPriceBreaksColumn = "ITM_WSALEBRK";

                    // Break aliases follow the position in the array. Positions 0 to 7 become
                    // break0 to break7. From position 8 on, the number is shifted by two, so
                    // position 8 is break10 and position 9 is break11, and nothing is ever aliased
                    // break8 or break9.
                    string priceBreakSuffix = "" + i;
                    if (i > 7) {
                        ellanorPriceColumn = "ITM_RETAIL";
                        ellanorPriceBreaksColumn = "ITM_RTAILBRK";
                        priceBreakSuffix = "" + (i + 2);
                    }
                    

                    //Is main exporter supplying price
                    if (exporter.exportFieldMap.ContainsKey(ELLANOR_PRICE_LEVEL_PREFIX + ELLANOR_PRICE_LEVELS[i]))
                    {
                        // A mapped level takes its price from the mapped expression but always
                        // takes its break from the database break column.
                        exportQuery = exportQuery + "," + exporter.exportFieldMap[ELLANOR_PRICE_LEVEL_PREFIX + ELLANOR_PRICE_LEVELS[i]][0] + " AS " + ELLANOR_PRICE_LEVEL_PREFIX + ELLANOR_PRICE_LEVELS[i] + "," +  ellanorPriceBreaksColumn + ellanorPlSuffix + " AS break" + priceBreakSuffix;
                    }
                    else
                    {
                        // For an unmapped level, both price and break come straight from the
                        // database columns, so later reads by alias still find them.
                        exportQuery = exportQuery + "," + ellanorPriceColumn + ellanorPlSuffix + " AS " + ELLANOR_PRICE_LEVEL_PREFIX + ELLANOR_PRICE_LEVELS[i]  + "," + ellanorPriceBreaksColumn + ellanorPlSuffix + " AS break" + priceBreakSuffix;
                    }
                }

                //Add from/where etc to query
                string fullExportQuery = exportQuery + " " + exporter.builtDataQuery.Substring(exporter.builtDataQuery.IndexOf("FROM"));

                //Check query has Data to business with
                if (exporterEllanorPriceLevelArray.Length > 0)
                {
                    //Connect to data source
                    try
                    {
                        //Get connection string
                        string connectionString = getDatabaseConnectionString(properties);

                        //Create connection and query
                        OdbcConnection connection = new OdbcConnection(connectionString);
                        // fullExportQuery keeps everything from the first case-sensitive
                        // occurrence of "FROM" in the built query. The mapping's tables, joins and
                        // filters are therefore reused with the select list built above, so the
                        // built query must contain that text.
                        OdbcCommand adoQuery = new OdbcCommand(fullExportQuery, connection);

                        //Open the Ellanor DB connection
                        connection.Open();
                        // As in getPriceLevels, the inner catch handles query and read errors and
                        // the outer catch handles connection errors; here both also log the
                        // generated SQL.
                        try
                        {
                            //Execute and obtain reader
                            OdbcDataReader adoRecordSet = adoQuery.ExecuteReader();

                            //Loop data
                            while (adoRecordSet.Read())
                            {
                                //Loop price levels in exporter
                                for (int i = 0; i < exporterEllanorPriceLevelArray.Length; i++)
                                {
                                    //Get price
                                    decimal currentPrice = Convert.ToDecimal(adoRecordSet["priceLevel" + exporterEllanorPriceLevelArray[i]]);
                                    // The price was just read by the literal name "priceLevel"
                                    // plus the level code. Both factors start at 1, so a row
                                    // without pack or sale-unit fields keeps the price as read.
                                    decimal exporterPackQuantityValue = 1;
                                    decimal exporterSaleUnitQtyValue = 1;

                                    //Check if export has pack quantity and prices are stored for packs
                                    if (exporter.exportFieldMap.ContainsKey("packQuantity") && getAdaptorProperty("ProductPricingStoredFor") == "PACK")
                                    {
                                        //Get pack quantity
                                        exporterPackQuantityValue = Convert.ToDecimal(adoRecordSet["packQuantity"]);

                                        //Divide by a valid pack quantity to get cost per sell unit, otherwise ignore it
                                        if (exporterPackQuantityValue > 0)
                                        {
                                            // Pack division happens only when packQuantity is
                                            // mapped and ProductPricingStoredFor is exactly
                                            // "PACK". For example, a pack price of 120 with a pack
                                            // quantity of 12 gives 10.0000, rounded to four
                                            // decimals with midpoints away from zero.
                                            currentPrice = Math.Round(currentPrice / exporterPackQuantityValue, 4, MidpointRounding.AwayFromZero);
                                        }
                                        else
                                        {
                                            // A zero or negative pack quantity leaves the price as
                                            // read and keeps the factor at 1 for the break
                                            // adjustment below.
                                            exporterPackQuantityValue = 1;
                                        }
                                    }

                                    //Get sell unit value
                                    if (exporter.exportFieldMap.ContainsKey("saleUnitQty"))
                                    {
                                        //Get sell unit qty
                                        exporterSaleUnitQtyValue = Convert.ToDecimal(adoRecordSet["saleUnitQty"]);

                                        //Calculate correct price using a valid sell unit qty, otherwise ignore it
                                        if (exporterSaleUnitQtyValue > 0)
                                        {
                                            // Sale-unit division applies whenever saleUnitQty is
                                            // mapped, whatever the PACK setting. Continuing the
                                            // example, 10 with a sale unit quantity of 2 gives
                                            // 5.0000.
                                            currentPrice = Math.Round(currentPrice / exporterSaleUnitQtyValue, 4, MidpointRounding.AwayFromZero);
                                        }
                                        else
                                        {
                                            // Reset to 1 so the later break-price division never
                                            // uses the invalid quantity.
                                            exporterSaleUnitQtyValue = 1;
                                        }
                                    }

                                    //Only add if greater than zero (don't bother storing stuff without currentPricing
                                    if (currentPrice > 0)
                                    {
                                        //Create data record
                                        dataRecord = new ESDRecordPrice();
                                        // Records are created only for positive prices. A zero or
                                        // negative base price produces no record, and the break
                                        // check below is skipped for it.
                                        dataRecord.price = currentPrice;
                                        dataRecord.keyProductID = adoRecordSet["keyProductID"].ToString().Trim();
                                        dataRecord.keyPriceLevelID = "priceLevel" + exporterEllanorPriceLevelArray[i];
                                        // dataRecord is still referenced after being added, so the
                                        // -1 break handling below can overwrite its price in the
                                        // output list. That replacement raw price is divided by
                                        // the pack and sale-unit quantities only under the PACK
                                        // setting; otherwise it is used as read, with no sale-unit
                                        // division.
                                        dataRecord.keySellUnitID = PRODUCT_PRICE_KEY_SELL_UNIT_ID;

                                        //Add data
                                        dataList.Add(dataRecord);

                                        //Sort out exceptions in pricing
                                        int microstarSuffix = Convert.ToInt32(exporterEllanorPriceLevelArray[i]);
                                        // The level code is parsed as an integer and incremented
                                        // to find the following number's break alias; indexes 8, 9
                                        // and 18 or more are skipped. For example, level "03"
                                        // gives index 4, which reads break4 and, when that break
                                        // is -1, priceLevel04. Level "10" gives 11, which reads
                                        // break11 and priceLevel11. Level "07" gives 8 and level
                                        // "17" gives 18, so neither is checked. A replacement
                                        // price must be positive to take effect.
                                        int plBreakIndex = microstarSuffix + 1;

                                        //Price Exceptions, Price break 10 doesn't exist
                                        if ( plBreakIndex < 18 && ( plBreakIndex < 8 || plBreakIndex > 9 ) )
                                        {
                                            //Price break value
                                            decimal currentBreak = Convert.ToDecimal(adoRecordSet["break" + plBreakIndex]);

                                            //A break of -1 means the next price level's price applies
                                            if (currentBreak == -1)
                                            {
                                                //Get raw value
                                                decimal rawPrice = Convert.ToDecimal(adoRecordSet["priceLevel" + (plBreakIndex < 8 ? "0" + plBreakIndex : ""+ plBreakIndex)]);

                                                //Check if export has pack quantity and prices are stored for packs
                                                if (exporter.exportFieldMap.ContainsKey("packQuantity") && getAdaptorProperty("ProductPricingStoredFor") == "PACK")
                                                {
                                                    //Divide by pack quantity to get cost per sell unit and sell unit qty to get actual price based on sell unit qty
                                                    rawPrice = Math.Round(rawPrice / exporterPackQuantityValue / exporterSaleUnitQtyValue, 4, MidpointRounding.AwayFromZero);
                                                }

                                                //Only bother if greater than 0
                                                if (rawPrice > 0)
                                                {
                                                    //Set data
                                                    dataRecord.price = rawPrice;
                                                }
                                            }

                                        }
                                    }
                                }
                            }

                            //Configs
                            configs.Add("dataFields", "keyProductID,keyPriceLevelID,price,keySellUnitID");

                            //done
                            resultSuccess = true;

                            // Success is logged with the generated query, which is the one that
                            // actually ran.
                            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Product pricing data obtained from " + CONNECTOR_INTERNAL_NAME + " data source.", fullExportQuery, MessageLogEvent.DEBUG);
                        }
                        catch (Exception ex)
                        {

                            // Also reached when a price, break or quantity column holds a null or
                            // non-numeric value, because Convert.ToDecimal throws on those.
                            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain product price data from " + CONNECTOR_INTERNAL_NAME + " data source.", ex.Message + " SQL Query: " + fullExportQuery, MessageLogEvent.ERROR);

                            document.message = "An error occurred whilst trying to obtain product price data from " + CONNECTOR_EXTERNAL_NAME + ". Either the data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.";
                            document.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        }

                        //Close connection
                        connection.Close();
                    }
                    catch (Exception ex)
                    {
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to " + CONNECTOR_INTERNAL_NAME + " or close its connection.", ex.Message + " SQL Query: " + fullExportQuery, MessageLogEvent.ERROR);

                        document.message = "The product prices could not be retrived from " + CONNECTOR_EXTERNAL_NAME + " due to Accounting connector application being unable to connect to " + CONNECTOR_EXTERNAL_NAME + ". Please review the credentials of " + CONNECTOR_EXTERNAL_NAME + " within the Accounting Connector application.";
                        document.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                    }
                }
                else
                {
                    //Configs
                    configs.Add("dataFields", "keyProductID,keyPriceLevelID,price");

                    //done
                    resultSuccess = true;

                    // With no mapped price levels, the generated query is never run and an empty
                    // success document is returned; its dataFields list omits keySellUnitID.
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "No product pricing data obtained from " + CONNECTOR_INTERNAL_NAME + " data source since no price level fields are active.", "", MessageLogEvent.DEBUG);
                }
            }
            else
            {
                // Reached when the mapping is missing, its built query is empty or keyProductID is
                // unmapped.
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Export query was not generated.", "The generated export query was empty.", MessageLogEvent.ERROR);

                document.message = "The product prices could not be retrives from " + CONNECTOR_EXTERNAL_NAME + " due to the Price Level Export not being configured correctly. Please review the Accounting Connector application's Product Price export.";
                document.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            //Succcess data found and log on
            if (resultSuccess)
            {
                //Add data to doc
                document.dataRecords = dataList.ToArray();
                document.configs = configs;

                //Update result status
                document.resultStatus = WebResultConstants.RESULT_SUCCESS;
                document.message = "Data successfully obtained.";
            }

            return document;
        }

        /// <summary>
        /// Returns quantity-break price records. For each product row and each mapped level from
        /// 00–07 and 10–17, the lower-numbered levels in the same group act as breaks. A record
        /// with the break quantity and that earlier level's price is emitted when the price
        /// undercuts the level's own price. The level's own price is never emitted; it serves only
        /// as the ceiling that break prices must fall below. Unlike getProductPricing, this method
        /// runs the mapping's built query unchanged and reads every column through
        /// getDataMappingFieldAlias.
        /// </summary>
        public override ESDocumentPrice getProductQuantityPricing()
        {
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get product quantity price level prices in " + CONNECTOR_INTERNAL_NAME + ".", "", MessageLogEvent.DEBUG);

            //Create document to fill
            ESDocumentPrice document = new ESDocumentPrice(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain product quantity price level pricing from the accounting system. Please inform us of this issue.", null, null);

            //Create data list
            List<ESDRecordPrice> dataList = new List<ESDRecordPrice>();

            //Setup data etc
            ESDRecordPrice dataRecord = null;
            bool resultSuccess = false;
            Dictionary<string, string> configs = new Dictionary<string, string>();

            //Setup available price levels and prioritized price levels
            string[] availablePriceLevels = { "00", "01", "02", "03", "04", "05", "06", "07", "10", "11", "12", "13", "14", "15", "16", "17" };
            // The levels are split into two groups by leading digit. A level takes breaks only
            // from levels of its own group that are listed before it, so levels 00 and 10 never
            // get break records. The full list skips 08, 09 and everything after 17.
            string[] safePriceLevels = { "00", "01", "02", "03", "04", "05", "06", "07"};
            string[] unsafePriceLevels = {"10", "11", "12", "13", "14", "15", "16", "17"};

            //Create price breaks map
            Dictionary<decimal, ESDRecordPrice> priceBreakMap = new Dictionary<decimal, ESDRecordPrice>();

            //Get product pricing stored for
            string productPricingStoredFor = getAdaptorProperty("ProductPricingStoredFor");

            //Get correct data mapping
            AdaptorDataMapping exporter = null;
            // Without a "productquantitypricing" mapping, exporter stays null and the
            // incorrect-configuration branch runs.
            if (adaptorDataMappingList.ContainsKey("productquantitypricing"))
            {
                exporter = adaptorDataMappingList["productquantitypricing"];
            }

            //Calculation vars
            bool hasPackQuantity = false;
            // Declared outside the row loop and reassigned only under the PACK setting, so in
            // every other case it stays 1.
            decimal packQuantityValue = 1;

            //Is the exporter valid
            if (exporter != null && exporter.builtDataQuery.Length > 0 && exporter.exportFieldMap.ContainsKey("keyProductID"))
            {
                //Get available price levels to get prices for
                List<string> availablePriceLevelsToGet = new List<string>();
                for (int i = 0; i < availablePriceLevels.Length; i++)
                {
                    // The filter uses the literal "priceLevel" prefix, and order follows
                    // availablePriceLevels, so levels are processed from 00 upward.
                    if (exporter.exportFieldMap.ContainsKey("priceLevel" + availablePriceLevels[i]))
                    {
                        availablePriceLevelsToGet.Add(availablePriceLevels[i]);
                    }
                }

                //Convert to array for easy access
                string[] availablePriceLevelsToGetArray = availablePriceLevelsToGet.ToArray();

                //Check pack quantity details
                if (exporter.exportFieldMap.ContainsKey("packQuantity")) {
                    // hasPackQuantity alone changes nothing; every pack adjustment below also
                    // requires ProductPricingStoredFor to equal "PACK", which was read once before
                    // the loop.
                    hasPackQuantity = true;
                }

                //Check query has data to business with
                if (availablePriceLevelsToGetArray.Length > 0)
                {
                    //Connect to data source
                    try
                    {
                        //Get connection string
                        string connectionString = getDatabaseConnectionString(properties);

                        //Create connection and query
                        OdbcConnection connection = new OdbcConnection(connectionString);
                        // The built query runs as is, so every column read below must be in its
                        // select list under the alias that getDataMappingFieldAlias returns.
                        OdbcCommand adoQuery = new OdbcCommand(exporter.builtDataQuery, connection);

                        //Open the Ellanor DB connection
                        connection.Open();
                        try
                        {
                            //Execute and obtain reader
                            OdbcDataReader adoRecordSet = adoQuery.ExecuteReader();

                            //Current Price and break level
                            decimal currentPrice = 0;
                            // Both variables keep values across iterations, but each is reassigned
                            // before every use.
                            decimal currentBreakValue = 0;

                            //Loop data
                            while (adoRecordSet.Read())
                            {
                                //Get pack quantity value if certain export config
                                if (hasPackQuantity && productPricingStoredFor == "PACK") {
                                    //Get pack quantity
                                    packQuantityValue = Convert.ToDecimal(adoRecordSet[exporter.getDataMappingFieldAlias("packQuantity")]);

                                    //Minus 1 means no pack qty, so ignore it otherwise get valid pack qty
                                    if (packQuantityValue <= 0)
                                    {
                                        // A zero or negative pack quantity, such as -1, becomes 1,
                                        // so the division leaves the price unchanged.
                                        packQuantityValue = 1;
                                    }
                                }

                                //Sell unit quantity helper to sell units
                                decimal exporterSaleUnitQtyValue = 1;
                                if (exporter.exportFieldMap.ContainsKey("saleUnitQty"))
                                {
                                    // Read per row whenever saleUnitQty is mapped, but used as a
                                    // divisor only under the PACK setting below.
                                    exporterSaleUnitQtyValue = Convert.ToDecimal(adoRecordSet[exporter.getDataMappingFieldAlias("saleUnitQty")]);

                                    //Ignore invalid sell unit qty
                                    if (exporterSaleUnitQtyValue <= 0)
                                    {
                                        // An invalid value becomes 1, so dividing by it has no
                                        // effect.
                                        exporterSaleUnitQtyValue = 1;
                                    }
                                }

                                //Sort out base prices
                                for (int i = 0; i < availablePriceLevelsToGetArray.Length; i++)
                                {
                                    //Clear break recorded prices
                                    priceBreakMap.Clear();

                                    //Get price for the single sell unit
                                    currentPrice = 0;
                                    // priceBreakMap was just cleared, so equal break quantities
                                    // are merged only within one product and one level. Under PACK
                                    // the base price is divided by the pack and sale-unit
                                    // quantities, so 60 / 6 / 1 gives 10. Next, both the QtyBreak
                                    // field and the price field of the following number must be
                                    // mapped. For level 03 that number is written as 04. For 07 it
                                    // is written as 8 without a leading zero, and for 17 as 18.
                                    if (exporter.exportFieldMap.ContainsKey(ELLANOR_PRICE_LEVEL_PREFIX + availablePriceLevelsToGetArray[i]))
                                    {
                                        //Get the base price
                                        currentPrice = Convert.ToDecimal(adoRecordSet[exporter.getDataMappingFieldAlias(ELLANOR_PRICE_LEVEL_PREFIX + availablePriceLevelsToGetArray[i])]);

                                        //Alter price for pack qty
                                        if (hasPackQuantity && productPricingStoredFor == "PACK")
                                        {
                                            //Divide by pack quantity to get pack price and divide by sell unit quantity to get correct single sell unit price
                                            currentPrice = Math.Round(currentPrice / packQuantityValue / exporterSaleUnitQtyValue, 4, MidpointRounding.AwayFromZero);
                                        }

                                        //Get next price level from ellanor
                                        int microstarPriceLevelSuffix = Convert.ToInt32(availablePriceLevelsToGetArray[i]) + 1;

                                        //Obtain break level if possible
                                        if (exporter.exportFieldMap.ContainsKey(ELLANOR_PRICE_LEVEL_PREFIX + (microstarPriceLevelSuffix < 8 ? "0" + microstarPriceLevelSuffix : "" + microstarPriceLevelSuffix) + "QtyBreak") &&
                                            exporter.exportFieldMap.ContainsKey(ELLANOR_PRICE_LEVEL_PREFIX + (microstarPriceLevelSuffix < 8 ? "0" + microstarPriceLevelSuffix : "" + microstarPriceLevelSuffix)))
                                        {
                                            //Get value current price break
                                            currentBreakValue = Convert.ToDecimal(adoRecordSet[exporter.getDataMappingFieldAlias(ELLANOR_PRICE_LEVEL_PREFIX + (microstarPriceLevelSuffix < 8 ? "0" + microstarPriceLevelSuffix : "" + microstarPriceLevelSuffix) + "QtyBreak")]);

                                            //Does price exist? then ignore this..
                                            if (currentBreakValue == -1)
                                            {
                                                //Obtain current price break
                                                decimal currentBreakPrice = Convert.ToDecimal(adoRecordSet[exporter.getDataMappingFieldAlias(ELLANOR_PRICE_LEVEL_PREFIX + (microstarPriceLevelSuffix < 8 ? "0" + microstarPriceLevelSuffix : "" + microstarPriceLevelSuffix))]);

                                                //Alter price for pack qty
                                                if (hasPackQuantity && productPricingStoredFor == "PACK")
                                                {
                                                    //Divide by pack quantity to get pack price and divide by sell unit quantity to get correct single sell unit price
                                                    currentBreakPrice = Math.Round(currentBreakPrice / packQuantityValue / exporterSaleUnitQtyValue, 4, MidpointRounding.AwayFromZero);
                                                }

                                                //Set if valid
                                                if (currentBreakPrice > 0)
                                                {
                                                    // When the following number's break is -1 and its
                                                    // adjusted price is positive, that price replaces
                                                    // the base price as the ceiling for break records.
                                                    currentPrice = currentBreakPrice;
                                                }
                                            }
                                        }
                                    }

                                    //Assume no other break exists, just obtain a break for the price level if there is one
                                    if (currentPrice > 0)
                                    {
                                        //Price level to use safe or unsafe
                                        string[] priceLevelsToUseAvailable = safePriceLevels;
                                        // The first character of the code picks the group: codes
                                        // starting with 1 use the 10–17 list, and all other codes
                                        // use the 00–07 list.
                                        if (Convert.ToInt32(availablePriceLevelsToGetArray[i].Substring(0,1)) == 1)
                                        {
                                            priceLevelsToUseAvailable = unsafePriceLevels;
                                        }

                                        //Get a break price
                                        for (int o = 0; o < priceLevelsToUseAvailable.Length; o++)
                                        {
                                            //Look for only lesser price levels
                                            if (priceLevelsToUseAvailable[o] == availablePriceLevelsToGetArray[i])
                                            {
                                                // Stops at the level's own position, so only levels
                                                // listed before it are considered; level 03 checks
                                                // 00, 01 and 02.
                                                break;
                                            }
                                            else
                                            {
                                                //Check if price breaks are active for certain price break and has price
                                                if (exporter.exportFieldMap.ContainsKey(ELLANOR_PRICE_LEVEL_PREFIX + priceLevelsToUseAvailable[o] + "QtyBreak") && 
                                                    exporter.exportFieldMap.ContainsKey(ELLANOR_PRICE_LEVEL_PREFIX + priceLevelsToUseAvailable[o]))
                                                {
                                                    //Current price and quantityBreak
                                                    decimal currentPriceBreak = Convert.ToDecimal(adoRecordSet[exporter.getDataMappingFieldAlias(ELLANOR_PRICE_LEVEL_PREFIX + priceLevelsToUseAvailable[o] + "QtyBreak")]);
                                                    // Both the break quantity and the price of the
                                                    // earlier level are read. Under PACK the price is
                                                    // divided by the pack and sale-unit quantities,
                                                    // while the quantity is multiplied by both. For
                                                    // example, a break of 2 with pack quantity 6 and
                                                    // sale unit 1 becomes quantity 12, at a price of 60
                                                    // / 6 = 10.
                                                    decimal currentBreakPrice = Convert.ToDecimal(adoRecordSet[exporter.getDataMappingFieldAlias(ELLANOR_PRICE_LEVEL_PREFIX + priceLevelsToUseAvailable[o])]);

                                                    //Alter price for pack qty
                                                    if (hasPackQuantity && productPricingStoredFor == "PACK")
                                                    {
                                                        //Divide by pack quantity to get pack price and divide by sell unit quantity to get correct single sell unit price
                                                        currentBreakPrice = Math.Round(currentBreakPrice / packQuantityValue / exporterSaleUnitQtyValue, 4, MidpointRounding.AwayFromZero);

                                                        //Change break price to fit our system
                                                        currentPriceBreak = currentPriceBreak * packQuantityValue * exporterSaleUnitQtyValue;
                                                    }

                                                    //Break price must be lower than current price, can't have highest sell price lower than break price and break price nor price can be lower or at zero
                                                    if (currentBreakPrice > 0 && currentPriceBreak > 0 && currentBreakPrice < currentPrice)
                                                    {
                                                        //Check if price level is suffice (these are ignored by POS systems) 
                                                        if (currentPriceBreak == -1)
                                                        {
                                                            currentPriceBreak = 1;
                                                        }

                                                        //If record exists then update price? pick lower one, if not then create a new one
                                                        if (priceBreakMap.TryGetValue(currentPriceBreak, out dataRecord))
                                                        {
                                                            //Keep lower price
                                                            if (currentBreakPrice < dataRecord.price)
                                                            {
                                                                // Records are made only when the break price and
                                                                // quantity are both positive and the price is below
                                                                // the level's own price. When two earlier levels
                                                                // give the same quantity, the map keeps one record
                                                                // and lowers its price to the smaller one.
                                                                dataRecord.price = currentBreakPrice;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            //Create data record
                                                            dataRecord = new ESDRecordPrice();
                                                            // The record is stored in both dataList and
                                                            // priceBreakMap, so a later lower price for the same
                                                            // quantity updates the record already in the output.
                                                            dataRecord.price = currentBreakPrice;
                                                            dataRecord.quantity = currentPriceBreak;
                                                            // The product key is read through the mapped alias
                                                            // and trimmed of surrounding whitespace.
                                                            dataRecord.keyProductID = adoRecordSet[exporter.getDataMappingFieldAlias("keyProductID")].ToString().Trim();
                                                            // The record belongs to the level being exported,
                                                            // not to the earlier level whose price and break it
                                                            // took.
                                                            dataRecord.keyPriceLevelID = ELLANOR_PRICE_LEVEL_PREFIX + availablePriceLevelsToGetArray[i];
                                                            dataRecord.keySellUnitID = PRODUCT_PRICE_KEY_SELL_UNIT_ID;

                                                            //Add data
                                                            dataList.Add(dataRecord);

                                                            //Add to price break map
                                                            priceBreakMap.Add(currentPriceBreak, dataRecord);
                                                        }
                                                        
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            //Configs
                            configs.Add("dataFields", "keyProductID,keyPriceLevelID,price,quantity,keySellUnitID");

                            //done
                            resultSuccess = true;

                            // Logged only after every row has been read, with the mapping's
                            // unchanged query as the detail.
                            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Product quantity pricing data obtained from " + CONNECTOR_INTERNAL_NAME + " data source.", exporter.builtDataQuery, MessageLogEvent.DEBUG);
                        }
                        catch (Exception ex)
                        {

                            // Also reached when a mapped column is missing from the query or holds
                            // a null or non-numeric value, because the alias lookup or
                            // Convert.ToDecimal throws.
                            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain product quantity price data from " + CONNECTOR_INTERNAL_NAME + " data source.", ex.Message, MessageLogEvent.ERROR);

                            document.message = "An error occurred whilst trying to obtain product quantity price data from " + CONNECTOR_EXTERNAL_NAME + ". Either the data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.";
                            document.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        }

                        //Close connection
                        connection.Close();
                    }
                    catch (Exception ex)
                    {
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to " + CONNECTOR_INTERNAL_NAME + " or close its connection.", ex.Message, MessageLogEvent.ERROR);

                        document.message = "The product quantity prices could not be retrived from " + CONNECTOR_EXTERNAL_NAME + " due to Accounting connector application being unable to connect to " + CONNECTOR_EXTERNAL_NAME + ". Please review the credentials of " + CONNECTOR_EXTERNAL_NAME + " within the Accounting Connector application.";
                        document.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                    }
                }
                else
                {
                    //Configs
                    configs.Add("dataFields", "keyProductID,keyPriceLevelID,price");

                    //done
                    resultSuccess = true;

                    // With no mapped levels the query is never run; the empty success document's
                    // dataFields list omits quantity and keySellUnitID.
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "No product quantity pricing data obtained from " + CONNECTOR_INTERNAL_NAME + " data source since no export fields are active.", "", MessageLogEvent.DEBUG);
                }
            }
            else
            {
                // Reached when the mapping is missing, its built query is empty or keyProductID is
                // unmapped.
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Export query was not generated.", "The generated export query was empty.", MessageLogEvent.ERROR);

                document.message = "The product quantity prices could not be retrives from " + CONNECTOR_EXTERNAL_NAME + " due to the Product Quantity Pricing Export not being configured correctly. Please review the Accounting Connector application's Product Quantity Pricing export.";
                document.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            //Succcess data found and log on
            if (resultSuccess)
            {
                //Add data to doc
                document.dataRecords = dataList.ToArray();
                document.configs = configs;

                //Update result status
                document.resultStatus = WebResultConstants.RESULT_SUCCESS;
                document.message = "Data successfully obtained.";
            }

            return document;
        }
    }
}
