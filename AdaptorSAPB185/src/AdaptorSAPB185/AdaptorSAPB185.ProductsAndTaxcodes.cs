/*
 * Reads product and taxcode records from a SAP Business One SQL Server database and wraps them in
 * ecommerce standards documents for the connector. Both methods follow the same path: they build a
 * SQL connection string from the adaptor properties, look up a prebuilt query and field map in
 * adaptorDataMappingList under "inventory" or "taxcode", run the query, and copy each mapped
 * column of each row into a record. Each response starts as an unknown-error document. A
 * configuration, connection or processing failure overwrites it with an error, and it gets the
 * record array, a "dataFields" config entry and a success status only when every row was read.
 * Products also get one or two sell units that are built in code, not read from the database.
 */
using ConnectorLibrary;
using EcommerceStandardsDocuments;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace AdaptorSAPB185
{
    public partial class AdaptorSAPB185 : Adaptor
    {
        #region Adaptor Functions



        /// <summary>
        /// Gets products from SAPB185.
        /// </summary>
        /// <returns></returns>
        public override ESDocumentProduct getProducts()
        {
            MessageLogEvent.addMessage("SAPB185 Connector", "Request called to get products in SAPB185.", "", MessageLogEvent.DEBUG);
            // The response starts as an unknown-error document. Each path below replaces its
            // status and message: the configuration, connection or processing error branches, or
            // the success block at the end.
            ESDocumentProduct response = new ESDocumentProduct(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain products from the accounting system. Please inform us of this issue.", null);
            // Rows are collected here as they are read. The list only reaches the response when
            // dataObtained is set, so rows gathered before a failure partway through the read are
            // dropped.
            List<ESDRecordProduct> productList = new List<ESDRecordProduct>();
            ESDRecordProduct product = null;
            // Holds a single "dataFields" entry, which is added only after every row has been
            // read.
            Dictionary<string, string> configs = new Dictionary<string, string>();
            // Set to true only at the end of a complete read. It alone decides whether the success
            // response is built below.
            bool dataObtained = false;

            //connection parameters
            SqlConnectionStringBuilder connectionStringBuilder = new SqlConnectionStringBuilder();
            //set the properties of the sql connection
            connectionStringBuilder.DataSource = properties.getAdaptorProperty("DataSourceURI");
            // getTaxcodes reads the same four adaptor properties, so both exports connect to the
            // same database using a user ID and password rather than integrated security.
            connectionStringBuilder.InitialCatalog = properties.getAdaptorProperty("DataSourceSchema");
            connectionStringBuilder.UserID = properties.getAdaptorProperty("DataSourceUserID");
            connectionStringBuilder.Password = properties.getAdaptorProperty("DataSourcePassword");
            
            // Stays null when no "inventory" mapping is configured. That sends control to the
            // configuration-error branch, and no connection is made.
            AdaptorDataMapping inventoryDataMapping = null;
            if (adaptorDataMappingList.ContainsKey("inventory"))
            {
                inventoryDataMapping = adaptorDataMappingList["inventory"];
            }
            // One base unit is shared by every product: this same object goes into each product's
            // sellUnits array, so changing it inside the loop would change all products at once.
            // Its keySellUnitID of "1" is the parent that the pack unit built below points to.
            ESDRecordSellUnit sellUnitOuter = new ESDRecordSellUnit();
            sellUnitOuter.keySellUnitID = "1";
            sellUnitOuter.sellUnitCode = "EA";
            sellUnitOuter.sellUnitLabel = "EACH";
            sellUnitOuter.isBaseUnit = "Y";
            sellUnitOuter.baseQuantity = 1;
            sellUnitOuter.isPricedOffBaseUnit = "Y";

            //if the dataexport object could be found
            if (inventoryDataMapping != null && inventoryDataMapping.builtDataQuery.Length > 0)
            {
                // The outer try covers opening and closing the connection. Failures there are
                // reported as a missing connection, not as a processing error.
                try
                {
                    //open a sql connection and create command
                    SqlConnection sqlConnection = new SqlConnection(connectionStringBuilder.ConnectionString);
                    // If this fails, for example because of bad credentials or an unreachable
                    // server, the inner block is skipped and control goes to the connection catch.
                    sqlConnection.Open();
                    // The inner catch takes every exception from the query and the row mapping. A
                    // query or conversion error therefore still reaches the Close call that
                    // follows it.
                    try
                    {
                        // builtDataQuery is run as it stands, with no parameters added. Its column
                        // aliases must match what getDataMappingFieldAlias returns for each mapped
                        // field, because those aliases are the names used to index the reader.
                        SqlCommand sqlCommand = new SqlCommand(inventoryDataMapping.builtDataQuery, sqlConnection);
                        SqlDataReader sqlReader = sqlCommand.ExecuteReader();

                        // Each row becomes one product. Fields that are unmapped, or null in the
                        // row, keep the defaults of a new ESDRecordProduct.
                        while (sqlReader.Read())
                        {
                            product = new ESDRecordProduct();
                            // Every field uses the same pattern: it is read only if its name is a
                            // key of exportFieldMap and only if the column value is not DBNull. If
                            // a field is mapped but its alias is missing from the query result,
                            // the reader's name indexer throws, and the whole export ends in the
                            // processing-error catch.
                            if (inventoryDataMapping.exportFieldMap.ContainsKey("productCode") && sqlReader[inventoryDataMapping.getDataMappingFieldAlias("productCode")] != DBNull.Value)
                            {
                                // ToString keeps the value as text whatever the column's SQL type,
                                // so numeric codes arrive in their string form.
                                product.productCode = sqlReader[inventoryDataMapping.getDataMappingFieldAlias("productCode")].ToString();
                            }
                            if (inventoryDataMapping.exportFieldMap.ContainsKey("productSearchCode") && sqlReader[inventoryDataMapping.getDataMappingFieldAlias("productSearchCode")] != DBNull.Value)
                            {
                                product.productSearchCode = sqlReader[inventoryDataMapping.getDataMappingFieldAlias("productSearchCode")].ToString();
                            }
                            if (inventoryDataMapping.exportFieldMap.ContainsKey("name") && sqlReader[inventoryDataMapping.getDataMappingFieldAlias("name")] != DBNull.Value)
                            {
                                product.name = sqlReader[inventoryDataMapping.getDataMappingFieldAlias("name")].ToString();
                            }
                            if (inventoryDataMapping.exportFieldMap.ContainsKey("keyProductID") && sqlReader[inventoryDataMapping.getDataMappingFieldAlias("keyProductID")] != DBNull.Value)
                            {
                                product.keyProductID = sqlReader[inventoryDataMapping.getDataMappingFieldAlias("keyProductID")].ToString();
                            }
                            if (inventoryDataMapping.exportFieldMap.ContainsKey("barcode") && sqlReader[inventoryDataMapping.getDataMappingFieldAlias("barcode")] != DBNull.Value)
                            {
                                product.barcode = sqlReader[inventoryDataMapping.getDataMappingFieldAlias("barcode")].ToString();
                            }
                            if (inventoryDataMapping.exportFieldMap.ContainsKey("barcodeInner") && sqlReader[inventoryDataMapping.getDataMappingFieldAlias("barcodeInner")] != DBNull.Value)
                            {
                                product.barcodeInner = sqlReader[inventoryDataMapping.getDataMappingFieldAlias("barcodeInner")].ToString();
                            }
                            if (inventoryDataMapping.exportFieldMap.ContainsKey("brand") && sqlReader[inventoryDataMapping.getDataMappingFieldAlias("brand")] != DBNull.Value)
                            {
                                product.brand = sqlReader[inventoryDataMapping.getDataMappingFieldAlias("brand")].ToString();
                            }
                            if (inventoryDataMapping.exportFieldMap.ContainsKey("description1") && sqlReader[inventoryDataMapping.getDataMappingFieldAlias("description1")] != DBNull.Value)
                            {
                                product.description1 = sqlReader[inventoryDataMapping.getDataMappingFieldAlias("description1")].ToString();
                            }
                            if (inventoryDataMapping.exportFieldMap.ContainsKey("description2") && sqlReader[inventoryDataMapping.getDataMappingFieldAlias("description2")] != DBNull.Value)
                            {
                                product.description2 = sqlReader[inventoryDataMapping.getDataMappingFieldAlias("description2")].ToString();
                            }
                            if (inventoryDataMapping.exportFieldMap.ContainsKey("description3") && sqlReader[inventoryDataMapping.getDataMappingFieldAlias("description3")] != DBNull.Value)
                            {
                                product.description3 = sqlReader[inventoryDataMapping.getDataMappingFieldAlias("description3")].ToString();
                            }
                            if (inventoryDataMapping.exportFieldMap.ContainsKey("description4") && sqlReader[inventoryDataMapping.getDataMappingFieldAlias("description4")] != DBNull.Value)
                            {
                                product.description4 = sqlReader[inventoryDataMapping.getDataMappingFieldAlias("description4")].ToString();
                            }
                            if (inventoryDataMapping.exportFieldMap.ContainsKey("metaTitle") && sqlReader[inventoryDataMapping.getDataMappingFieldAlias("metaTitle")] != DBNull.Value)
                            {
                                product.metaTitle = sqlReader[inventoryDataMapping.getDataMappingFieldAlias("metaTitle")].ToString();
                            }
                            if (inventoryDataMapping.exportFieldMap.ContainsKey("metaDescription") && sqlReader[inventoryDataMapping.getDataMappingFieldAlias("metaDescription")] != DBNull.Value)
                            {
                                product.metaDescription = sqlReader[inventoryDataMapping.getDataMappingFieldAlias("metaDescription")].ToString();
                            }
                            if (inventoryDataMapping.exportFieldMap.ContainsKey("metaKeywords") && sqlReader[inventoryDataMapping.getDataMappingFieldAlias("metaKeywords")] != DBNull.Value)
                            {
                                product.metaKeywords = sqlReader[inventoryDataMapping.getDataMappingFieldAlias("metaKeywords")].ToString();
                            }
                            if (inventoryDataMapping.exportFieldMap.ContainsKey("productClass") && sqlReader[inventoryDataMapping.getDataMappingFieldAlias("productClass")] != DBNull.Value)
                            {
                                product.productClass = sqlReader[inventoryDataMapping.getDataMappingFieldAlias("productClass")].ToString();
                            }
                            if (inventoryDataMapping.exportFieldMap.ContainsKey("unit") && sqlReader[inventoryDataMapping.getDataMappingFieldAlias("unit")] != DBNull.Value)
                            {
                                product.unit = sqlReader[inventoryDataMapping.getDataMappingFieldAlias("unit")].ToString();
                            }
                            if (inventoryDataMapping.exportFieldMap.ContainsKey("packQuantity") && sqlReader[inventoryDataMapping.getDataMappingFieldAlias("packQuantity")] != DBNull.Value)
                            {
                                // Convert.ToInt32 accepts numeric and numeric-text columns. A
                                // value it cannot convert throws and fails the whole export, not
                                // just this product. A decimal is rounded to the nearest even
                                // integer, so 2.5 becomes 2. The result decides below whether a
                                // pack sell unit is added.
                                product.packQuantity = Convert.ToInt32(sqlReader[inventoryDataMapping.getDataMappingFieldAlias("packQuantity")]);
                            }
                            if (inventoryDataMapping.exportFieldMap.ContainsKey("packUnit") && sqlReader[inventoryDataMapping.getDataMappingFieldAlias("packUnit")] != DBNull.Value)
                            {
                                product.packUnit = sqlReader[inventoryDataMapping.getDataMappingFieldAlias("packUnit")].ToString();
                            }
                            if (inventoryDataMapping.exportFieldMap.ContainsKey("weight") && sqlReader[inventoryDataMapping.getDataMappingFieldAlias("weight")] != DBNull.Value)
                            {
                                // Weight, dimensions and cost go through Convert.ToDecimal. A
                                // value it cannot convert throws into the processing catch and
                                // discards every row read so far.
                                product.weight = Convert.ToDecimal(sqlReader[inventoryDataMapping.getDataMappingFieldAlias("weight")]);
                            }
                            if (inventoryDataMapping.exportFieldMap.ContainsKey("weightUnitMeasureCode") && sqlReader[inventoryDataMapping.getDataMappingFieldAlias("weightUnitMeasureCode")] != DBNull.Value)
                            {
                                product.weightUnitMeasureCode = sqlReader[inventoryDataMapping.getDataMappingFieldAlias("weightUnitMeasureCode")].ToString();
                            }
                            if (inventoryDataMapping.exportFieldMap.ContainsKey("width") && sqlReader[inventoryDataMapping.getDataMappingFieldAlias("width")] != DBNull.Value)
                            {
                                product.width = Convert.ToDecimal(sqlReader[inventoryDataMapping.getDataMappingFieldAlias("width")]);
                            }
                            if (inventoryDataMapping.exportFieldMap.ContainsKey("widthUnitMeasureCode") && sqlReader[inventoryDataMapping.getDataMappingFieldAlias("widthUnitMeasureCode")] != DBNull.Value)
                            {
                                product.widthUnitMeasureCode = sqlReader[inventoryDataMapping.getDataMappingFieldAlias("widthUnitMeasureCode")].ToString();
                            }
                            if (inventoryDataMapping.exportFieldMap.ContainsKey("height") && sqlReader[inventoryDataMapping.getDataMappingFieldAlias("height")] != DBNull.Value)
                            {
                                product.height = Convert.ToDecimal(sqlReader[inventoryDataMapping.getDataMappingFieldAlias("height")]);
                            }
                            if (inventoryDataMapping.exportFieldMap.ContainsKey("heightUnitMeasureCode") && sqlReader[inventoryDataMapping.getDataMappingFieldAlias("heightUnitMeasureCode")] != DBNull.Value)
                            {
                                product.heightUnitMeasureCode = sqlReader[inventoryDataMapping.getDataMappingFieldAlias("heightUnitMeasureCode")].ToString();
                            }
                            if (inventoryDataMapping.exportFieldMap.ContainsKey("depth") && sqlReader[inventoryDataMapping.getDataMappingFieldAlias("depth")] != DBNull.Value)
                            {
                                product.depth = Convert.ToDecimal(sqlReader[inventoryDataMapping.getDataMappingFieldAlias("depth")]);
                            }
                            if (inventoryDataMapping.exportFieldMap.ContainsKey("depthUnitMeasureCode") && sqlReader[inventoryDataMapping.getDataMappingFieldAlias("depthUnitMeasureCode")] != DBNull.Value)
                            {
                                product.depthUnitMeasureCode = sqlReader[inventoryDataMapping.getDataMappingFieldAlias("depthUnitMeasureCode")].ToString();
                            }
                            if (inventoryDataMapping.exportFieldMap.ContainsKey("averageCost") && sqlReader[inventoryDataMapping.getDataMappingFieldAlias("averageCost")] != DBNull.Value)
                            {
                                product.averageCost = Convert.ToDecimal(sqlReader[inventoryDataMapping.getDataMappingFieldAlias("averageCost")]);
                            }
                            if (inventoryDataMapping.exportFieldMap.ContainsKey("warehouse") && sqlReader[inventoryDataMapping.getDataMappingFieldAlias("warehouse")] != DBNull.Value)
                            {
                                product.warehouse = sqlReader[inventoryDataMapping.getDataMappingFieldAlias("warehouse")].ToString();
                            }
                            if (inventoryDataMapping.exportFieldMap.ContainsKey("supplier") && sqlReader[inventoryDataMapping.getDataMappingFieldAlias("supplier")] != DBNull.Value)
                            {
                                product.supplier = sqlReader[inventoryDataMapping.getDataMappingFieldAlias("supplier")].ToString();
                            }
                            if (inventoryDataMapping.exportFieldMap.ContainsKey("deliveryTimeNoStock") && sqlReader[inventoryDataMapping.getDataMappingFieldAlias("deliveryTimeNoStock")] != DBNull.Value)
                            {
                                product.deliveryTimeNoStock = sqlReader[inventoryDataMapping.getDataMappingFieldAlias("deliveryTimeNoStock")].ToString();
                            }
                            if (inventoryDataMapping.exportFieldMap.ContainsKey("deliveryTimeInStock") && sqlReader[inventoryDataMapping.getDataMappingFieldAlias("deliveryTimeInStock")] != DBNull.Value)
                            {
                                product.deliveryTimeInStock = sqlReader[inventoryDataMapping.getDataMappingFieldAlias("deliveryTimeInStock")].ToString();
                            }
                            if (inventoryDataMapping.exportFieldMap.ContainsKey("stockQuantity") && sqlReader[inventoryDataMapping.getDataMappingFieldAlias("stockQuantity")] != DBNull.Value)
                            {
                                // Stock levels are kept as decimals, so fractional quantities from
                                // the source pass through unchanged.
                                product.stockQuantity = Convert.ToDecimal(sqlReader[inventoryDataMapping.getDataMappingFieldAlias("stockQuantity")]);
                            }
                            if (inventoryDataMapping.exportFieldMap.ContainsKey("stockNoneQuantity") && sqlReader[inventoryDataMapping.getDataMappingFieldAlias("stockNoneQuantity")] != DBNull.Value)
                            {
                                product.stockNoneQuantity = Convert.ToDecimal(sqlReader[inventoryDataMapping.getDataMappingFieldAlias("stockNoneQuantity")]);
                            }
                            if (inventoryDataMapping.exportFieldMap.ContainsKey("stockLowQuantity") && sqlReader[inventoryDataMapping.getDataMappingFieldAlias("stockLowQuantity")] != DBNull.Value)
                            {
                                product.stockLowQuantity = Convert.ToDecimal(sqlReader[inventoryDataMapping.getDataMappingFieldAlias("stockLowQuantity")]);
                            }
                            if (inventoryDataMapping.exportFieldMap.ContainsKey("stockAvailableSinceDate") && sqlReader[inventoryDataMapping.getDataMappingFieldAlias("stockAvailableSinceDate")] != DBNull.Value)
                            {
                                // Trimmed so that surrounding spaces from a text column do not
                                // defeat the whole-number parse below.
                                string stockAvailableSinceDate = sqlReader[inventoryDataMapping.getDataMappingFieldAlias("stockAvailableSinceDate")].ToString().Trim();
                                long number = 0;
                                // A value that is already a whole number is taken as the timestamp
                                // as it stands, so "1500" stays 1500. Anything else is treated as
                                // date text.
                                if (long.TryParse(stockAvailableSinceDate, out number))
                                {
                                    product.stockAvailableSinceDate = number;
                                }
                                else
                                {
                                    try
                                    {
                                        // Converts the parsed date to milliseconds since the Unix
                                        // epoch by subtracting the epoch DateTime. For example, a
                                        // value exactly one day after the epoch gives 86400000.
                                        // The parsed clock time is used as it stands, with no
                                        // time-zone conversion.
                                        product.stockAvailableSinceDate = (long)(DateTime.Parse(stockAvailableSinceDate) - new DateTime(1970, 1, 1)).TotalMilliseconds;
                                    }
                                    catch
                                    {
                                        // Text that DateTime.Parse rejects falls back to the
                                        // millisecond value of the fixed far-future date in this
                                        // line. The row and the export still go ahead.
                                        product.stockAvailableSinceDate = (long)(new DateTime(9999, 12, 12) - new DateTime(1970, 1, 1)).TotalMilliseconds;
                                    }
                                }
                            }
                            if (inventoryDataMapping.exportFieldMap.ContainsKey("isPriceTaxInclusive") && sqlReader[inventoryDataMapping.getDataMappingFieldAlias("isPriceTaxInclusive")] != DBNull.Value)
                            {
                                // Starts at "N", so any non-null value other than exactly "Y"
                                // counts as no. The comparison is case-sensitive, so "y" and "Yes"
                                // also give "N". A DBNull value skips the block and leaves the
                                // record's default.
                                product.isPriceTaxInclusive = "N";
                                if (sqlReader[inventoryDataMapping.getDataMappingFieldAlias("isPriceTaxInclusive")].ToString() == "Y")
                                {
                                    product.isPriceTaxInclusive = "Y";
                                }
                            }
                            if (inventoryDataMapping.exportFieldMap.ContainsKey("keyTaxcodeID") && sqlReader[inventoryDataMapping.getDataMappingFieldAlias("keyTaxcodeID")] != DBNull.Value)
                            {
                                // Copied as text. Nothing here checks it against the records that
                                // getTaxcodes returns.
                                product.keyTaxcodeID = sqlReader[inventoryDataMapping.getDataMappingFieldAlias("keyTaxcodeID")].ToString();
                            }
                            if (inventoryDataMapping.exportFieldMap.ContainsKey("isKitted") && sqlReader[inventoryDataMapping.getDataMappingFieldAlias("isKitted")] != DBNull.Value)
                            {
                                // Same rule as isPriceTaxInclusive: only an exact "Y" gives "Y",
                                // and any other non-null value gives "N".
                                product.isKitted = "N";
                                if (sqlReader[inventoryDataMapping.getDataMappingFieldAlias("isKitted")].ToString() == "Y")
                                {
                                    product.isKitted = "Y";
                                }
                            }
                            if (inventoryDataMapping.exportFieldMap.ContainsKey("kitProductsSetPrice") && sqlReader[inventoryDataMapping.getDataMappingFieldAlias("kitProductsSetPrice")] != DBNull.Value)
                            {
                                // Same Y/N rule again. A DBNull value leaves the field at the
                                // record's default instead of "N".
                                product.kitProductsSetPrice = "N";
                                if (sqlReader[inventoryDataMapping.getDataMappingFieldAlias("kitProductsSetPrice")].ToString() == "Y")
                                {
                                    product.kitProductsSetPrice = "Y";
                                }
                            }
                            if (inventoryDataMapping.exportFieldMap.ContainsKey("ordering") && sqlReader[inventoryDataMapping.getDataMappingFieldAlias("ordering")] != DBNull.Value)
                            {
                                // Unlike packQuantity, a value that cannot be converted here is
                                // ignored and ordering keeps its default. A bad ordering value
                                // never fails the export.
                                try
                                {
                                    product.ordering = Convert.ToInt32(sqlReader[inventoryDataMapping.getDataMappingFieldAlias("ordering")]);
                                }
                                catch (Exception) { }
                            }

                            //sell units
                            //outer
                            product.keySellUnitID = "1";
                            // The pack unit is added only when packQuantity is above 1. Any value
                            // of 1 or less leaves the product with just the shared base unit.
                            if (product.packQuantity > 1)
                            {
                                ESDRecordSellUnit sellUnitInner = new ESDRecordSellUnit();
                                sellUnitInner.keySellUnitID = "2";
                                // With packQuantity 12, this builds the label "12 Pack", and
                                // baseQuantity and parentQuantity are both 12: one pack holds 12
                                // of base unit "1".
                                sellUnitInner.sellUnitLabel = product.packQuantity + " Pack";
                                sellUnitInner.isBaseUnit = "N";
                                // Points at the shared base unit's ID, which is why the base unit
                                // is built once, before the loop, with keySellUnitID "1".
                                sellUnitInner.keySellUnitParentID = sellUnitOuter.keySellUnitID;
                                sellUnitInner.baseQuantity = product.packQuantity;
                                sellUnitInner.parentQuantity = product.packQuantity;
                                sellUnitInner.isPricedOffBaseUnit = "Y";
                                // The base unit comes first and the pack unit second. A new array
                                // is made per product, but both arrays hold the same base-unit
                                // object.
                                product.sellUnits = new ESDRecordSellUnit[] { sellUnitOuter, sellUnitInner };
                            }
                            else
                            {
                                product.sellUnits = new ESDRecordSellUnit[] { sellUnitOuter };
                            }

                            // The product is added only after all its fields and sell units are
                            // set, so every entry in the list is complete.
                            productList.Add(product);
                        }
                        // keySellUnitID is added to the column list because every product is given
                        // it above, whether or not the field map names it.
                        configs.Add("dataFields", generateColumnList(inventoryDataMapping.exportFieldMap) + ",keySellUnitID");
                        // Set only after the last row. Any exception during the read leaves it
                        // false, and the rows collected so far are discarded.
                        dataObtained = true;
                        // The built query goes into the log's detail text, so a logged result can
                        // be matched to the SQL that produced it.
                        MessageLogEvent.addMessage("SAPB185 Connector", "Product data obtained from SAPB185 data source.", inventoryDataMapping.builtDataQuery, MessageLogEvent.DEBUG);
                    }
                    catch (Exception sel)
                    {
                        // Covers errors in running the query and in mapping any row, including
                        // failed conversions. The status tells the caller that the data source was
                        // reached but processing failed.
                        MessageLogEvent.addMessage("SAPB185 Connector", "Error whilst trying to obtain product data from SAPB185 data source.", sel.Message, MessageLogEvent.ERROR);
                        response.message = "An error occurred whilst trying to obtain product data from SAP Business One. Either SAP's data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.";
                        response.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }
                    // Reached after both the success path and the inner catch, so an opened
                    // connection is closed whether or not the read worked. An exception from Close
                    // itself falls into the connection catch below.
                    sqlConnection.Close();
                }
                catch (Exception connect)
                {
                    // Catches failures of Open, of Close, and of anything thrown out of the inner
                    // catch. In each case the response reports a missing connection.
                    MessageLogEvent.addMessage("SAPB185 Connector", "Unable to connect to SAPB1 datasource or close its connection.", connect.Message, MessageLogEvent.ERROR);
                    response.message = "The products could not be retrived from SAP Business One due to Accounting connector application being unable to connect to SAP Business One. Please review the credentials of SAP Business One within the Accounting Connector application.";
                    response.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }
            }
            else
            {
                // Reached when there is no "inventory" mapping or its built query is empty.
                // Nothing is sent to the database.
                MessageLogEvent.addMessage("SAPB185 Connector", "Export query was not generated.", "The generated export query was empty.", MessageLogEvent.ERROR);
                response.message = "The products could not be retrives from SAP Business One due to the Product Export not being configured correctly. Please review the Accounting Connector application's Product export.";
                response.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            //if the data obtain was succesful build the response
            if (dataObtained)
            {
                // The default error text is replaced only when the read finished, so the caller
                // gets either every row or none.
                response.dataRecords = productList.ToArray();
                response.configs = configs;
                response.resultStatus = WebResultConstants.RESULT_SUCCESS;
                response.message = "Data successfully obtained.";
            }

            // Database and mapping failures are reported through resultStatus and message rather
            // than thrown. Callers check resultStatus to tell success from the configuration,
            // connection and processing errors.
            return response;
        }

        /// <summary>
        /// Gets taxcodes from SAPB185.
        /// </summary>
        /// <returns></returns>
        public override ESDocumentTaxcode getTaxcodes()
        {
            MessageLogEvent.addMessage("SAPB185 Connector", "Request called to get taxcodes in SAPB185.", "", MessageLogEvent.DEBUG);
            // Same default-then-overwrite pattern as getProducts, with wording about taxcodes.
            ESDocumentTaxcode response = new ESDocumentTaxcode(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain taxcodes from the accounting system. Please inform us of this issue.", null);
            List<ESDRecordTaxcode> taxcodeList = new List<ESDRecordTaxcode>();
            ESDRecordTaxcode taxcode = null;
            // As in getProducts, only a complete read sets this and lets the success response be
            // built.
            bool dataObtained = false;
            // Receives only the "dataFields" entry, after the last row.
            Dictionary<string, string> configs = new Dictionary<string, string>();

            //connection parameters
            SqlConnectionStringBuilder connectionStringBuilder = new SqlConnectionStringBuilder();
            //set the properties of the sql connection
            connectionStringBuilder.DataSource = properties.getAdaptorProperty("DataSourceURI");
            // Same connection properties as getProducts, so both exports read from one database.
            connectionStringBuilder.InitialCatalog = properties.getAdaptorProperty("DataSourceSchema");
            connectionStringBuilder.UserID = properties.getAdaptorProperty("DataSourceUserID");
            connectionStringBuilder.Password = properties.getAdaptorProperty("DataSourcePassword");

            // Looked up under "taxcode". A missing entry leads to the configuration-error branch
            // with no connection made.
            AdaptorDataMapping taxcodeExport = null;
            if (adaptorDataMappingList.ContainsKey("taxcode"))
            {
                taxcodeExport = adaptorDataMappingList["taxcode"];
            }
            //if the dataexport object could be found
            if (taxcodeExport != null && taxcodeExport.builtDataQuery.Length > 0)
            {
                // Same two-level structure as getProducts: the outer catch reports connection
                // failures and the inner one reports processing failures.
                try
                {
                    //open a sql connection and create command
                    SqlConnection sqlConnection = new SqlConnection(connectionStringBuilder.ConnectionString);
                    sqlConnection.Open();
                    try
                    {
                        // The built query runs unchanged. Its aliases must match
                        // getDataMappingFieldAlias for every mapped field, or the reader indexer
                        // throws.
                        SqlCommand sqlCommand = new SqlCommand(taxcodeExport.builtDataQuery, sqlConnection);
                        SqlDataReader sqlReader = sqlCommand.ExecuteReader();
                        // One ESDRecordTaxcode per row. There are no sell units, Y/N flags or date
                        // conversions here.
                        while (sqlReader.Read())
                        {
                            taxcode = new ESDRecordTaxcode();
                            // keyTaxcodeID is read without a DBNull check. DBNull.ToString returns
                            // an empty string, so a null key becomes "" instead of being skipped.
                            if (taxcodeExport.exportFieldMap.ContainsKey("keyTaxcodeID"))
                            {
                                taxcode.keyTaxcodeID = sqlReader[taxcodeExport.getDataMappingFieldAlias("keyTaxcodeID")].ToString();
                            }
                            if (taxcodeExport.exportFieldMap.ContainsKey("taxcode") && sqlReader[taxcodeExport.getDataMappingFieldAlias("taxcode")] != DBNull.Value)
                            {
                                taxcode.taxcode = sqlReader[taxcodeExport.getDataMappingFieldAlias("taxcode")].ToString();
                            }
                            if (taxcodeExport.exportFieldMap.ContainsKey("taxcodeLabel") && sqlReader[taxcodeExport.getDataMappingFieldAlias("taxcodeLabel")] != DBNull.Value)
                            {
                                taxcode.taxcodeLabel = sqlReader[taxcodeExport.getDataMappingFieldAlias("taxcodeLabel")].ToString();
                            }
                            // Like keyTaxcodeID, a null description becomes an empty string
                            // instead of keeping the record's default.
                            if (taxcodeExport.exportFieldMap.ContainsKey("description"))
                            {
                                taxcode.description = sqlReader[taxcodeExport.getDataMappingFieldAlias("description")].ToString();
                            }
                            // A null rate is skipped and leaves the record's default, so the row
                            // is still exported.
                            if (taxcodeExport.exportFieldMap.ContainsKey("taxcodePercentageRate") && sqlReader[taxcodeExport.getDataMappingFieldAlias("taxcodePercentageRate")] != DBNull.Value)
                            {
                                // Convert.ToDecimal keeps the number as stored, so a column value
                                // of 10 gives 10, not 0.1. A value it cannot convert throws and
                                // fails the whole export.
                                taxcode.taxcodePercentageRate = Convert.ToDecimal(sqlReader[taxcodeExport.getDataMappingFieldAlias("taxcodePercentageRate")]);
                            }

                            // Every row is added, including rows whose optional fields were null.
                            taxcodeList.Add(taxcode);
                        }
                        // Unlike products, no extra column name is appended, because every taxcode
                        // field set above comes from the field map.
                        configs.Add("dataFields", generateColumnList(taxcodeExport.exportFieldMap));
                        // Set only after the last row, so an exception partway through leaves it
                        // false and discards the collected taxcodes.
                        dataObtained = true;
                        MessageLogEvent.addMessage("SAPB185 Connector", "Taxcode data obtained from SAPB185 data source.", taxcodeExport.builtDataQuery, MessageLogEvent.DEBUG);
                    }
                    catch (Exception sel)
                    {
                        // Covers query and row-mapping failures, such as an alias missing from the
                        // result or a rate that cannot be converted.
                        MessageLogEvent.addMessage("SAPB185 Connector", "Error whilst trying to obtain taxcode data from SAPB185 data source.", sel.Message, MessageLogEvent.ERROR);
                        response.message = "An error occurred whilst trying to obtain taxcode data from SAP Business One. Either SAP's data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.";
                        response.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }
                    // Runs after both the success path and the inner catch. An exception here goes
                    // to the connection catch.
                    sqlConnection.Close();
                }
                catch (Exception connect)
                {
                    // Catches failures of Open, of Close, and anything thrown out of the inner
                    // catch.
                    MessageLogEvent.addMessage("SAPB185 Connector", "Unable to connect to SAPB1 datasource or close its connection.", connect.Message, MessageLogEvent.ERROR);
                    response.message = "The taxcodes could not be retrived from SAP Business One due to Accounting connector application being unable to connect to SAP Business One. Please review the credentials of SAP Business One within the Accounting Connector application.";
                    response.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }
            }
            else
            {
                // Reached when no "taxcode" mapping exists or its built query is empty. The
                // database is not contacted.
                MessageLogEvent.addMessage("SAPB185 Connector", "Export query was not generated.", "The generated export query was empty.", MessageLogEvent.ERROR);
                response.message = "The taxcodes could not be retrives from SAP Business One due to the Taxcode Export not being configured correctly. Please review the Accounting Connector application's Taxcode export.";
                response.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            //if the data obtain was succesful build the response
            if (dataObtained)
            {
                // Only a full read replaces the default error, so a partial taxcode list is never
                // returned.
                response.dataRecords = taxcodeList.ToArray();
                response.configs = configs;
                response.resultStatus = WebResultConstants.RESULT_SUCCESS;
                response.message = "Data successfully obtained.";
            }

            // Failures come back as a status and message on the document, not as exceptions.
            return response;
        }
        #endregion
    }
}
