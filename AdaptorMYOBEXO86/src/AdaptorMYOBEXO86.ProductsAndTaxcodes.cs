/*
 * Reads product and taxcode records from a SQL Server data source, using queries held in the
 * adaptor's data mappings, and packs them into ecommerce standards documents. Both methods follow
 * the same path. They log the request, create a return document set to an unknown-error status,
 * and fetch the mapping under a fixed key ("inventory" or "taxcode"). They then open a connection
 * from adaptor properties, run the mapping's built query, turn each row into a record, and set a
 * success flag only after every row has been read. A failure at configuration, connection or query
 * stage replaces the message and status with a more specific error. Records and configs reach the
 * document only when the flag is set.
 */
using ConnectorLibrary;
using EcommerceStandardsDocuments;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace AdaptorMYOBEXO86
{
    public partial class AdaptorMYOBEXO86 : Adaptor
    {

        /// <summary>
        /// Returns a product document whose status tells the caller which stage failed:
        /// configuration, connection or query. Rows are attached only when the whole query has been
        /// read.
        /// </summary>
        public override ESDocumentProduct getProducts()
        {
            // Debug entry so each export request can be traced in the message log before any work
            // starts.
            MessageLogEvent.addMessage(
               CONNECTOR_INTERNAL_NAME,
               "Request called to get products in " + CONNECTOR_INTERNAL_NAME + ".",
               "",
               MessageLogEvent.DEBUG);

            //Setup return document
            //Defaults declared
            ESDocumentProduct returnESDocProducts = new ESDocumentProduct(WebResultConstants.RESULT_ERROR_UNKNOWN,
                "An unknown error occurred whilst try to obtain products from the accounting system. Please inform us of this issue.");

            // Collects one record per row. It is attached to the document only on success, so a
            // partial list from a failed read is dropped.
            List<ESDRecordProduct> products = new List<ESDRecordProduct>();
            // Holds the record for the current row. A fresh instance is made for each row, so
            // records added to the list are never shared.
            ESDRecordProduct product = null;

            // Receives a single "dataFields" entry after a successful read. It stays empty and
            // unused on any failure.
            Dictionary<string, string> configs = new Dictionary<string, string>();
            // Becomes true only after the reader loop and the configs entry finish without an
            // exception. It is the one gate for writing the success status further down.
            bool success = false;

            AdaptorDataMapping dataMap = null;

            // A missing "inventory" key leaves dataMap null, which sends control to the
            // incorrect-configuration branch rather than raising an error.
            if (adaptorDataMappingList.ContainsKey("inventory"))
            {
                dataMap = adaptorDataMappingList["inventory"];
            }
          
            // One base sell unit instance is built before the loop and placed into every product's
            // sellUnits array. All products share the same object, so a change to it shows on each
            // of them.
            ESDRecordSellUnit baseSellUnit = new ESDRecordSellUnit();
            // Each product is also given KEY_SELL_UNIT_ID_EACH as its own keySellUnitID below,
            // which ties the product to this unit.
            baseSellUnit.keySellUnitID = KEY_SELL_UNIT_ID_EACH;
            baseSellUnit.sellUnitCode = "EA";
            baseSellUnit.sellUnitLabel = "EACH";
            // Flags in these documents are "Y"/"N" strings rather than booleans, matching the
            // values read from the data source further down.
            baseSellUnit.isBaseUnit = "Y";
            baseSellUnit.baseQuantity = 1;
            baseSellUnit.isPricedOffBaseUnit = "Y";

            // Both a missing mapping and an empty built query lead to the same configuration
            // error. Nothing is sent to the database in either case.
            if (dataMap != null && dataMap.builtDataQuery.Length > 0)
            {
                //Setup connection
                try
                {
                    // The connection string comes from four adaptor properties: server, database,
                    // user ID and password. It is rebuilt on every call, so property changes take
                    // effect on the next export.
                    SqlConnectionStringBuilder sqlConnectionBuilder = new SqlConnectionStringBuilder();
                    sqlConnectionBuilder.DataSource = properties.getAdaptorProperty("DataSourceURI");
                    sqlConnectionBuilder.InitialCatalog = properties.getAdaptorProperty("DataSourceSchema");
                    sqlConnectionBuilder.UserID = properties.getAdaptorProperty("DataSourceUserID");
                    sqlConnectionBuilder.Password = properties.getAdaptorProperty("DataSourcePassword");
                    // If Open throws, control jumps straight to the outer catch and reports a
                    // missing connection. The inner query handler is never reached.
                    SqlConnection dataSourceConn = new SqlConnection(sqlConnectionBuilder.ConnectionString);
                    dataSourceConn.Open();

                    //Run query
                    try
                    {
                        // The mapping's built query is run as plain command text with no
                        // parameters. Its column names or aliases have to match what
                        // getDataMappingFieldAlias returns for each field.
                        SqlCommand dataCommand = new SqlCommand(dataMap.builtDataQuery, dataSourceConn);
                        SqlDataReader dataReader = dataCommand.ExecuteReader();

                        // Each row produces exactly one product record. An empty result set still
                        // counts as success and returns an empty record array.
                        while (dataReader.Read())
                        {
                            product = new ESDRecordProduct();

                            // A field is read only when the mapping exports it. Unmapped fields
                            // keep the record's default values. For the plain text fields below, a
                            // column missing from the result set makes the reader indexer throw,
                            // which ends the whole read in the query catch.
                            if (dataMap.exportFieldMap.ContainsKey("keyProductID"))
                            {
                                // A null column becomes an empty string through DBNull's ToString,
                                // and surrounding spaces are trimmed. Text fields therefore never
                                // carry DBNull and may carry "".
                                product.keyProductID = dataReader[dataMap.getDataMappingFieldAlias("keyProductID")].ToString().Trim();
                            }

                            if (dataMap.exportFieldMap.ContainsKey("productCode"))
                            {
                                product.productCode = dataReader[dataMap.getDataMappingFieldAlias("productCode")].ToString().Trim();
                            }

                            if (dataMap.exportFieldMap.ContainsKey("productSearchCode"))
                            {
                                product.productSearchCode = dataReader[dataMap.getDataMappingFieldAlias("productSearchCode")].ToString().Trim();
                            }

                            if (dataMap.exportFieldMap.ContainsKey("name"))
                            {
                                product.name = dataReader[dataMap.getDataMappingFieldAlias("name")].ToString().Trim();
                            }

                            if (dataMap.exportFieldMap.ContainsKey("barcode"))
                            {
                                product.barcode = dataReader[dataMap.getDataMappingFieldAlias("barcode")].ToString().Trim();
                            }

                            if (dataMap.exportFieldMap.ContainsKey("description1"))
                            {
                                product.description1 = dataReader[dataMap.getDataMappingFieldAlias("description1")].ToString().Trim();
                            }

                            if (dataMap.exportFieldMap.ContainsKey("description2"))
                            {
                                product.description2 = dataReader[dataMap.getDataMappingFieldAlias("description2")].ToString().Trim();
                            }

                            if (dataMap.exportFieldMap.ContainsKey("description3"))
                            {
                                product.description3 = dataReader[dataMap.getDataMappingFieldAlias("description3")].ToString().Trim();
                            }

                            if (dataMap.exportFieldMap.ContainsKey("description4"))
                            {
                                product.description4 = dataReader[dataMap.getDataMappingFieldAlias("description4")].ToString().Trim();
                            }

                            if (dataMap.exportFieldMap.ContainsKey("metaTitle"))
                            {
                                product.metaTitle = dataReader[dataMap.getDataMappingFieldAlias("metaTitle")].ToString().Trim();
                            }

                            if (dataMap.exportFieldMap.ContainsKey("metaDescription"))
                            {
                                product.metaDescription = dataReader[dataMap.getDataMappingFieldAlias("metaDescription")].ToString().Trim();
                            }

                            if (dataMap.exportFieldMap.ContainsKey("metaKeywords"))
                            {
                                product.metaKeywords = dataReader[dataMap.getDataMappingFieldAlias("metaKeywords")].ToString().Trim();
                            }

                            if (dataMap.exportFieldMap.ContainsKey("productClass"))
                            {
                                product.productClass = dataReader[dataMap.getDataMappingFieldAlias("productClass")].ToString().Trim();
                            }

                            if (dataMap.exportFieldMap.ContainsKey("unit"))
                            {
                                product.unit = dataReader[dataMap.getDataMappingFieldAlias("unit")].ToString().Trim();
                            }

                            if (dataMap.exportFieldMap.ContainsKey("packQuantity"))
                            {
                                // The numeric fields below catch their own conversion errors. A
                                // null, non-numeric or missing column sets that one field to 0 and
                                // the row is still kept.
                                try
                                {
                                    // Converted to int first, then widened to decimal. A numeric
                                    // 12.0 becomes 12 and a decimal 2.5 rounds to 2, while a text
                                    // value "2.5" fails to parse and falls back to 0. The result
                                    // drives the pack sell unit further down.
                                    product.packQuantity = (decimal)Convert.ToInt32(dataReader[dataMap.getDataMappingFieldAlias("packQuantity")]);
                                }
                                catch (Exception)
                                {
                                    product.packQuantity = 0M;
                                }
                            }

                            if (dataMap.exportFieldMap.ContainsKey("packUnit"))
                            {
                                product.packUnit = dataReader[dataMap.getDataMappingFieldAlias("packUnit")].ToString().Trim();
                            }

                            if (dataMap.exportFieldMap.ContainsKey("weight"))
                            {
                                try
                                {
                                    // Convert.ToDecimal throws on DBNull, so a null weight falls
                                    // into the catch and becomes 0 rather than staying unset.
                                    // Width, height, depth, cost and the stock quantities below
                                    // behave the same way.
                                    product.weight = Convert.ToDecimal(dataReader[dataMap.getDataMappingFieldAlias("weight")]);
                                }
                                catch (Exception)
                                {
                                    product.weight = 0M;
                                }
                            }

                            if (dataMap.exportFieldMap.ContainsKey("weightUnitMeasureCode"))
                            {
                                product.weightUnitMeasureCode = dataReader[dataMap.getDataMappingFieldAlias("weightUnitMeasureCode")].ToString().Trim();
                            }

                            if (dataMap.exportFieldMap.ContainsKey("width"))
                            {
                                try
                                {
                                    product.width = Convert.ToDecimal(dataReader[dataMap.getDataMappingFieldAlias("width")]);
                                }
                                catch (Exception)
                                {
                                    product.width = 0M;
                                }
                            }

                            if (dataMap.exportFieldMap.ContainsKey("widthUnitMeasureCode"))
                            {
                                product.widthUnitMeasureCode = dataReader[dataMap.getDataMappingFieldAlias("widthUnitMeasureCode")].ToString().Trim();
                            }

                            if (dataMap.exportFieldMap.ContainsKey("height"))
                            {
                                try
                                {
                                    product.height = Convert.ToDecimal(dataReader[dataMap.getDataMappingFieldAlias("height")]);
                                }
                                catch (Exception)
                                {
                                    product.height = 0M;
                                }
                            }

                            if (dataMap.exportFieldMap.ContainsKey("heightUnitMeasureCode"))
                            {
                                product.heightUnitMeasureCode = dataReader[dataMap.getDataMappingFieldAlias("heightUnitMeasureCode")].ToString().Trim();
                            }

                            if (dataMap.exportFieldMap.ContainsKey("depth"))
                            {
                                try
                                {
                                    product.depth = Convert.ToDecimal(dataReader[dataMap.getDataMappingFieldAlias("depth")]);
                                }
                                catch (Exception)
                                {
                                    product.depth = 0M;
                                }
                            }

                            if (dataMap.exportFieldMap.ContainsKey("depthUnitMeasureCode"))
                            {
                                product.depthUnitMeasureCode = dataReader[dataMap.getDataMappingFieldAlias("depthUnitMeasureCode")].ToString().Trim();
                            }

                            if (dataMap.exportFieldMap.ContainsKey("averageCost"))
                            {
                                try
                                {
                                    product.averageCost = Convert.ToDecimal(dataReader[dataMap.getDataMappingFieldAlias("averageCost")]);
                                }
                                catch (Exception)
                                {
                                    product.averageCost = 0M;
                                }
                            }

                            if (dataMap.exportFieldMap.ContainsKey("warehouse"))
                            {
                                product.warehouse = dataReader[dataMap.getDataMappingFieldAlias("warehouse")].ToString().Trim();
                            }

                            if (dataMap.exportFieldMap.ContainsKey("supplier"))
                            {
                                product.supplier = dataReader[dataMap.getDataMappingFieldAlias("supplier")].ToString().Trim();
                            }

                            if (dataMap.exportFieldMap.ContainsKey("brand"))
                            {
                                product.brand = dataReader[dataMap.getDataMappingFieldAlias("brand")].ToString().Trim();
                            }

                            if (dataMap.exportFieldMap.ContainsKey("deliveryTimeNoStock"))
                            {
                                product.deliveryTimeNoStock = dataReader[dataMap.getDataMappingFieldAlias("deliveryTimeNoStock")].ToString().Trim();
                            }

                            if (dataMap.exportFieldMap.ContainsKey("deliveryTimeInStock"))
                            {
                                product.deliveryTimeInStock = dataReader[dataMap.getDataMappingFieldAlias("deliveryTimeInStock")].ToString().Trim();
                            }

                            if (dataMap.exportFieldMap.ContainsKey("stockQuantity"))
                            {
                                try
                                {
                                    product.stockQuantity = Convert.ToDecimal(dataReader[dataMap.getDataMappingFieldAlias("stockQuantity")]);
                                }
                                catch (Exception)
                                {
                                    product.stockQuantity = 0M;
                                }
                            }

                            if (dataMap.exportFieldMap.ContainsKey("stockNoneQuantity"))
                            {
                                try
                                {
                                    product.stockNoneQuantity = Convert.ToDecimal(dataReader[dataMap.getDataMappingFieldAlias("stockNoneQuantity")]);
                                }
                                catch (Exception)
                                {
                                    product.stockNoneQuantity = 0M;
                                }
                            }

                            if (dataMap.exportFieldMap.ContainsKey("stockLowQuantity"))
                            {
                                try
                                {
                                    product.stockLowQuantity = Convert.ToDecimal(dataReader[dataMap.getDataMappingFieldAlias("stockLowQuantity")]);
                                }
                                catch (Exception)
                                {
                                    product.stockLowQuantity = 0M;
                                }
                            }

                            // The null check comes before any parsing, so a null column leaves
                            // stockAvailableSinceDate at its default. Only non-null values are
                            // converted.
                            if (dataMap.exportFieldMap.ContainsKey("stockAvailableSinceDate") && dataReader[dataMap.getDataMappingFieldAlias("stockAvailableSinceDate")] != System.DBNull.Value)
                            {
                                string availSince = dataReader[dataMap.getDataMappingFieldAlias("stockAvailableSinceDate")].ToString().Trim();
                                long epoch = 0;

                                // A value that is already an integer is stored unchanged. The date
                                // branch below produces milliseconds since 1 January 1970, so the
                                // two paths agree only when the stored number uses that unit.
                                if (Int64.TryParse(availSince, out epoch))
                                {
                                    product.stockAvailableSinceDate = epoch;
                                }
                                else
                                {
                                    try
                                    {
                                        // The text is parsed with the current culture's date rules
                                        // and subtracted from the 1970 start with no time zone
                                        // adjustment. For example, a value one day after that
                                        // start yields 86400000.
                                        product.stockAvailableSinceDate = (long)(DateTime.Parse(availSince) - new System.DateTime(1970, 1, 1)).TotalMilliseconds;
                                    }
                                    catch
                                    {
                                        // Text that is neither an integer nor a parseable date
                                        // gets the milliseconds of the fixed far-future date built
                                        // here. The row is kept instead of failing.
                                        product.stockAvailableSinceDate = (long)(new System.DateTime(9999, 12, 12) - new System.DateTime(1970, 1, 1)).TotalMilliseconds;
                                    }
                                }
                            }

                            // Defaults to "Y" whenever the field is mapped. Only a trimmed value
                            // exactly equal to "N" gives "N"; "n", "" or a null column all stay
                            // "Y".
                            if (dataMap.exportFieldMap.ContainsKey("isPriceTaxInclusive"))
                            {
                                product.isPriceTaxInclusive = "Y";
                                if (dataReader[dataMap.getDataMappingFieldAlias("isPriceTaxInclusive")].ToString().Trim() == "N"){
                                    product.isPriceTaxInclusive = "N";
                                }
                            }

                            if (dataMap.exportFieldMap.ContainsKey("keyTaxcodeID"))
                            {
                                product.keyTaxcodeID = dataReader[dataMap.getDataMappingFieldAlias("keyTaxcodeID")].ToString().Trim();
                            }

                            // The opposite default to the tax flag. Only an exact trimmed "Y"
                            // marks the product as kitted, and any other value, including null,
                            // gives "N".
                            if (dataMap.exportFieldMap.ContainsKey("isKitted"))
                            {
                                product.isKitted = "N";
                                if(dataReader[dataMap.getDataMappingFieldAlias("isKitted")].ToString().Trim() == "Y")
                                {
                                    product.isKitted = "Y";
                                }
                            }

                            // Same rule as isKitted: only an exact trimmed "Y" turns the flag on.
                            if (dataMap.exportFieldMap.ContainsKey("kitProductsSetPrice"))
                            {
                                product.kitProductsSetPrice = "N";
                                if (dataReader[dataMap.getDataMappingFieldAlias("kitProductsSetPrice")].ToString().Trim() == "Y")
                                {
                                    product.kitProductsSetPrice = "Y";
                                }
                            }

                            // A failed conversion is ignored here, so ordering keeps the record's
                            // default instead of being set to 0 as the decimal fields are.
                            if (dataMap.exportFieldMap.ContainsKey("ordering"))
                            {
                                try
                                {
                                    product.ordering = Convert.ToInt32(dataReader[dataMap.getDataMappingFieldAlias("ordering")]);
                                }
                                catch (Exception)
                                {

                                }
                            }

                            //Assign sell units 
                            product.keySellUnitID = KEY_SELL_UNIT_ID_EACH;

                            // A second sell unit is added only for pack quantities above 1. A
                            // quantity of 12 gives the label "12 Pack" with base and parent
                            // quantities of 12. A quantity of 0 or 1, including the 0 from a
                            // failed conversion, leaves only the EACH unit.
                            if(product.packQuantity > 1)
                            {
                                // A new pack unit is created per product, unlike the shared base
                                // unit, because its label and quantities depend on the row.
                                ESDRecordSellUnit packSellUnit = new ESDRecordSellUnit();

                                // The key "2" is fixed, so every product's pack unit carries the
                                // same ID whatever its quantity.
                                packSellUnit.keySellUnitID = "2";
                                packSellUnit.sellUnitLabel = product.packQuantity+" Pack";
                                packSellUnit.isBaseUnit = "N";
                                // The pack points at the EACH unit as its parent, and
                                // parentQuantity equals baseQuantity because the parent is the
                                // base unit itself.
                                packSellUnit.keySellUnitParentID = baseSellUnit.keySellUnitID;
                                packSellUnit.baseQuantity = product.packQuantity;
                                packSellUnit.parentQuantity = product.packQuantity;
                                packSellUnit.isPricedOffBaseUnit = "Y";

                                // The base unit is listed first, followed by the pack unit.
                                product.sellUnits = new ESDRecordSellUnit[] { baseSellUnit, packSellUnit };
                            }
                            else
                            {
                                product.sellUnits = new ESDRecordSellUnit[] { baseSellUnit };
                            }

                            // The record is added only after every mapped field and the sell units
                            // are set, so the list never holds a half-built product.
                            products.Add(product);
                        }

                        // The mapped column list is sent with "isKitted" and "keySellUnitID"
                        // appended, whether or not isKitted is mapped. keySellUnitID is listed
                        // because every product gets it above.
                        configs.Add("dataFields", generateColumnList(dataMap.exportFieldMap) + ",isKitted,keySellUnitID");
                        // Reached only if no row threw an exception. A failure on any row skips
                        // this line and the partial product list is discarded.
                        success = true;

                        // The query text goes into the detail field, so a successful export can be
                        // checked against the exact SQL that ran.
                        MessageLogEvent.addMessage(
                            CONNECTOR_INTERNAL_NAME,
                            "Product data obtained from " + CONNECTOR_INTERNAL_NAME + " data source.",
                            dataMap.builtDataQuery,
                            MessageLogEvent.DEBUG);
                    }
                    catch (Exception dataQueryEx)
                    {
                        // The failing query is logged with the exception message so the mapping
                        // that produced it can be traced.
                        MessageLogEvent.addMessage(
                            CONNECTOR_INTERNAL_NAME,
                            "Error whilst trying to obtain product data from " + CONNECTOR_INTERNAL_NAME + " data source.",
                            dataQueryEx.Message + " Query: " + dataMap.builtDataQuery,
                            MessageLogEvent.ERROR);

                        // Only the message and status are replaced. dataSourceConn.Close() still
                        // runs after this catch, because the catch sits inside the connection
                        // block.
                        returnESDocProducts.message = "An error occurred whilst trying to obtain product data from " + CONNECTOR_EXTERNAL_NAME + ". Either " + CONNECTOR_EXTERNAL_NAME + "'s data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.";
                        // The status set here is kept, because success stays false and the final
                        // block leaves it alone.
                        returnESDocProducts.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }

                    //Close connection
                    dataSourceConn.Close();
                }
                catch (Exception sqlConnErr)
                {
                    // Reached when the connection string cannot be built, Open fails, or Close
                    // throws. In the Close case it overwrites a processing error already recorded
                    // by the inner catch.
                    MessageLogEvent.addMessage(
                        CONNECTOR_INTERNAL_NAME,
                        "Unable to connect to " + CONNECTOR_EXTERNAL_NAME + " datasource or close its connection.",
                        sqlConnErr.Message,
                        MessageLogEvent.ERROR);

                    returnESDocProducts.message = "The products could not be retrived from " + CONNECTOR_EXTERNAL_NAME + " due to Accounting connector application being unable to connect to " + CONNECTOR_EXTERNAL_NAME + ". Please review the credentials of " + CONNECTOR_EXTERNAL_NAME + " within the Accounting Connector application.";
                    // Tells the caller the data source could not be reached, as opposed to the
                    // processing error for a failed query.
                    returnESDocProducts.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }
            }
            else
            {
                // Covers both a missing "inventory" mapping and an empty built query. The log
                // detail names only the empty query.
                MessageLogEvent.addMessage(
                    CONNECTOR_INTERNAL_NAME,
                    "Export query was not generated.",
                    "The generated export query was empty.",
                    MessageLogEvent.ERROR);

                returnESDocProducts.message = "The products could not be retrives from " + CONNECTOR_EXTERNAL_NAME + " due to the Product Export not being configured correctly. Please review the Accounting Connector application's Product export.";
                // This status comes from the connector's own settings, not the data source.
                returnESDocProducts.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Only here do the records, configs, success status and message replace the error
            // defaults set earlier.
            if (success)
            {
                returnESDocProducts.dataRecords = products.ToArray();
                returnESDocProducts.configs = configs;
                returnESDocProducts.resultStatus = WebResultConstants.RESULT_SUCCESS;
                returnESDocProducts.message = "Data successfully obtained.";
            }

            // The same document instance is returned on every path, carrying whichever status the
            // last branch set.
            return returnESDocProducts;
        }

        /// <summary>
        /// Follows the same stages and statuses as getProducts for the "taxcode" mapping. Three
        /// fields are read on every row without checking the mapping, and none of the text values
        /// are trimmed.
        /// </summary>
        public override ESDocumentTaxcode getTaxcodes()
        {
            MessageLogEvent.addMessage(
               CONNECTOR_INTERNAL_NAME,
               "Request called to get taxcodes in " + CONNECTOR_INTERNAL_NAME + ".",
               "",
               MessageLogEvent.DEBUG);

            //Setup return document
            //Defaults declared
            ESDocumentTaxcode returnESDocTaxcodes = new ESDocumentTaxcode(WebResultConstants.RESULT_ERROR_UNKNOWN,
                "An unknown error occurred whilst try to obtain taxcodes from the accounting system. Please inform us of this issue.");

            // Taxcode records collected per row, attached only once the whole read succeeds.
            List<ESDRecordTaxcode> taxcodes = new List<ESDRecordTaxcode>();
            // Reused for each row but given a fresh instance each time, so stored records stay
            // separate.
            ESDRecordTaxcode taxcode = null;

            // Set only after every taxcode row has been read and configs populated.
            bool success = false;

            // Receives the "dataFields" entry on success, with no appended columns this time.
            Dictionary<string, string> configs = new Dictionary<string, string>();

            AdaptorDataMapping dataMap = null;

            // A missing "taxcode" key leaves dataMap null and leads to the configuration error
            // branch.
            if (adaptorDataMappingList.ContainsKey("taxcode"))
            {
                dataMap = adaptorDataMappingList["taxcode"];
            }

            // Same gate as for products: no mapping or an empty query means no database access.
            if (dataMap != null && dataMap.builtDataQuery.Length > 0)
            {
                //Setup connection
                try
                {
                    // Connection settings come from the same four adaptor properties as the
                    // product export.
                    SqlConnectionStringBuilder sqlConnectionBuilder = new SqlConnectionStringBuilder();
                    sqlConnectionBuilder.DataSource = properties.getAdaptorProperty("DataSourceURI");
                    sqlConnectionBuilder.InitialCatalog = properties.getAdaptorProperty("DataSourceSchema");
                    sqlConnectionBuilder.UserID = properties.getAdaptorProperty("DataSourceUserID");
                    sqlConnectionBuilder.Password = properties.getAdaptorProperty("DataSourcePassword");
                    SqlConnection dataSourceConn = new SqlConnection(sqlConnectionBuilder.ConnectionString);
                    // An Open failure goes to the outer catch and is reported as a missing
                    // connection.
                    dataSourceConn.Open();

                    //Run query
                    try
                    {
                        // Runs the mapping's built query as plain text without parameters.
                        SqlCommand dataCommand = new SqlCommand(dataMap.builtDataQuery, dataSourceConn);
                        SqlDataReader dataReader = dataCommand.ExecuteReader();

                        // Each returned row becomes one taxcode record. No rows still counts as
                        // success.
                        while (dataReader.Read())
                        {
                            taxcode = new ESDRecordTaxcode();
                            // The ID, description and rate are read without checking
                            // exportFieldMap, so the query has to return all three columns. A
                            // missing column, or a null rate that Convert.ToDecimal cannot handle,
                            // ends the whole read in the query catch.
                            taxcode.keyTaxcodeID = dataReader[dataMap.getDataMappingFieldAlias("keyTaxcodeID")].ToString();
                            taxcode.description = dataReader[dataMap.getDataMappingFieldAlias("description")].ToString();
                            // A numeric rate such as 10 is stored as the decimal 10. Values are
                            // not rounded or trimmed.
                            taxcode.taxcodePercentageRate = Convert.ToDecimal(dataReader[dataMap.getDataMappingFieldAlias("taxcodePercentageRate")]);

                            // Optional fields must be both mapped and non-null. A null column
                            // leaves the field unset instead of becoming an empty string as the
                            // product text fields do.
                            if (dataMap.exportFieldMap.ContainsKey("taxcode") && dataReader[dataMap.getDataMappingFieldAlias("taxcode")] != System.DBNull.Value)
                            {
                                taxcode.taxcode = dataReader[dataMap.getDataMappingFieldAlias("taxcode")].ToString();
                            }

                            if (dataMap.exportFieldMap.ContainsKey("taxcodeLabel") && dataReader[dataMap.getDataMappingFieldAlias("taxcodeLabel")] != System.DBNull.Value)
                            {
                                taxcode.taxcodeLabel = dataReader[dataMap.getDataMappingFieldAlias("taxcodeLabel")].ToString();
                            }

                            // Added only after all fields for the row are assigned.
                            taxcodes.Add(taxcode);
                        }

                        // Unlike the product export, nothing is appended to the mapped column
                        // list.
                        configs.Add("dataFields", generateColumnList(dataMap.exportFieldMap));
                        // Reached only when no row threw an exception, so a partial taxcode list
                        // is never returned.
                        success = true;

                        MessageLogEvent.addMessage(
                            CONNECTOR_INTERNAL_NAME,
                            "Taxcode data obtained from " + CONNECTOR_INTERNAL_NAME + " data source.",
                            dataMap.builtDataQuery,
                            MessageLogEvent.DEBUG);
                    }
                    catch (Exception dataQueryEx)
                    {
                        // Only the exception message is logged here, not the query text as in the
                        // product export.
                        MessageLogEvent.addMessage(
                            CONNECTOR_INTERNAL_NAME,
                            "Error whilst trying to obtain taxcode data from " + CONNECTOR_INTERNAL_NAME + " data source.",
                            dataQueryEx.Message,
                            MessageLogEvent.ERROR);

                        returnESDocTaxcodes.message = "An error occurred whilst trying to obtain taxcode data from " + CONNECTOR_EXTERNAL_NAME + ". Either " + CONNECTOR_EXTERNAL_NAME + "'s data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.";
                        // The connection is still closed after this catch, and a Close failure
                        // would replace this status with the connection error.
                        returnESDocTaxcodes.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }

                    //Close connection
                    dataSourceConn.Close();
                }
                catch (Exception sqlConnErr)
                {
                    // Covers connection string, Open and Close failures for the taxcode export.
                    MessageLogEvent.addMessage(
                        CONNECTOR_INTERNAL_NAME,
                        "Unable to connect to " + CONNECTOR_EXTERNAL_NAME + " datasource or close its connection.",
                        sqlConnErr.Message,
                        MessageLogEvent.ERROR);

                    returnESDocTaxcodes.message = "The taxcodes could not be retrived from " + CONNECTOR_EXTERNAL_NAME + " due to Accounting connector application being unable to connect to " + CONNECTOR_EXTERNAL_NAME + ". Please review the credentials of " + CONNECTOR_EXTERNAL_NAME + " within the Accounting Connector application.";
                    // Marks the data source as unreachable, separate from query processing errors.
                    returnESDocTaxcodes.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }
            }
            else
            {
                // Logged when the "taxcode" mapping is missing or its built query is empty.
                MessageLogEvent.addMessage(
                    CONNECTOR_INTERNAL_NAME,
                    "Export query was not generated.",
                    "The generated export query was empty.",
                    MessageLogEvent.ERROR);

                returnESDocTaxcodes.message = "The taxcodes could not be retrives from " + CONNECTOR_EXTERNAL_NAME + " due to the Taxcode Export not being configured correctly. Please review the Accounting Connector application's Taxcode export.";
                // A configuration status, so the caller knows the taxcode export settings need
                // attention.
                returnESDocTaxcodes.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Only after a complete read are the records, configs and success status written over
            // the defaults.
            if (success)
            {
                returnESDocTaxcodes.dataRecords = taxcodes.ToArray();
                returnESDocTaxcodes.configs = configs;
                returnESDocTaxcodes.resultStatus = WebResultConstants.RESULT_SUCCESS;
                returnESDocTaxcodes.message = "Data successfully obtained.";
            }

            // Returns the single document with the status of the last stage reached.
            return returnESDocTaxcodes;
        }
    }
}
