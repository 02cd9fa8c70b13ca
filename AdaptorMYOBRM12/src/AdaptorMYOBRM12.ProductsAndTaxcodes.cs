/*
 * Exports products and tax codes from the accounting data source over ODBC and wraps them as
 * standards documents. Both methods follow the same path. Each picks its mapping entry
 * ("inventory" or "taxcode") from adaptorDataMappingList and runs that mapping's prebuilt query
 * against a DSN built from adaptor properties. It copies each row into a record through the
 * mapping's field aliases, then attaches the records and a "dataFields" config. A result starts as
 * an unknown error and is replaced by a configuration, connection or processing error, or by
 * success once every row has been read.
 */
using ConnectorLibrary;
using EcommerceStandardsDocuments;
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Windows.Forms;

namespace AdaptorMYOBRM12
{
    public partial class AdaptorMYOBRM12 : ConnectorLibrary.Adaptor
    {
        /// <summary>
        /// This function will retrieve products from the MYOB account. This function generates a query, executes it
        /// and uses the EcommerceStandardsDocuments library to return the products in the correct standards format.
        /// </summary>
        /// <returns>ESDocumentProduct - This the products to be returned. It will either contain products or be empty if an issue occurred.</returns>
        public override ESDocumentProduct getProducts()
        {
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get products in " + CONNECTOR_INTERNAL_NAME + ".", "", MessageLogEvent.DEBUG);

            // The document starts as an unknown error. It is only turned into a success by the
            // tmp_isData block at the end, so any path that neither sets a specific error nor
            // finishes reading still reports a failure.
            ESDocumentProduct esDocumentProduct = new ESDocumentProduct(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain products from the accounting system. Please inform us of this issue.", null);
        
            // Records are gathered here and only attached to the document after the whole reader
            // loop finishes. Rows read before an exception are discarded with the list.
            List<ESDRecordProduct> tmp_recordList = new List<ESDRecordProduct>();
            ESDRecordProduct tmp_recordProduct = null;
            Dictionary<string, string> tmp_configs = new Dictionary<string, string>();

            // Becomes true only after the reader loop ends without an exception. It is the single
            // switch that decides whether the result is a success.
            bool tmp_isData = false;

            AdaptorDataMapping tmp_exportSetup = null;
            // The product export is configured under the mapping key "inventory". A missing key
            // leaves tmp_exportSetup null, which sends control to the incorrect-configuration
            // branch below.
            if (adaptorDataMappingList.ContainsKey("inventory"))
            {
                tmp_exportSetup = adaptorDataMappingList["inventory"];
            }

            // One base unit object is created per call and placed in every product's sellUnits
            // array, so all records share this same instance. Its ID "1" matches the keySellUnitID
            // given to every product and the parent ID of any pack unit.
            ESDRecordSellUnit baseUnit = new ESDRecordSellUnit();
            baseUnit.keySellUnitID = "1";
            baseUnit.sellUnitCode = "EA";
            baseUnit.sellUnitLabel = "EACH";
            baseUnit.isBaseUnit = "Y";
            baseUnit.baseQuantity = 1;
            baseUnit.isPricedOffBaseUnit = "Y";

            // A mapping must exist and carry a non-empty built query. Otherwise no connection is
            // attempted and the result reports incorrect configuration.
            if (tmp_exportSetup != null && tmp_exportSetup.builtDataQuery.Length > 0)
            {
                try
                {
                    // ODBC connection string built from the DataSourceName, DataSourceUser and
                    // DataSourcePass adaptor properties, concatenated exactly as stored.
                    string connetionString = "DSN=" + this.properties.getAdaptorProperty("DataSourceName") + ";UID=" + this.properties.getAdaptorProperty("DataSourceUser") + ";PWD=" + this.properties.getAdaptorProperty("DataSourcePass") + ";";

                    // ADO
                    OdbcConnection connection = new OdbcConnection(connetionString);
                    OdbcCommand cmd = new OdbcCommand(tmp_exportSetup.builtDataQuery, connection);

                    // If Open throws, the outer catch reports a missing data source connection
                    // rather than a processing error.
                    connection.Open();

                    // Anything that fails after the connection is open is reported as a
                    // data-source processing error, including executing the query, reading rows or
                    // converting a value. Close still runs afterwards.
                    try
                    {
                        // ADO
                        OdbcDataReader reader = cmd.ExecuteReader();
                        // Each row becomes one product record. A query that returns no rows still
                        // completes the loop, so it yields a success with zero records.
                        while (reader.Read())
                        {
                            // Every field is copied only when exportFieldMap has that key, and the
                            // column is read by the alias the mapping gives for it. Text fields
                            // here have no DBNull check; DBNull.Value.ToString() is an empty
                            // string, so a null column arrives as "".
                            tmp_recordProduct = new ESDRecordProduct();

                            // ADD ALL APPLICABLE FIELDS
                            if (tmp_exportSetup.exportFieldMap.ContainsKey("keyProductID")) { tmp_recordProduct.keyProductID = reader[tmp_exportSetup.getDataMappingFieldAlias("keyProductID")].ToString().Trim(); }
                            if (tmp_exportSetup.exportFieldMap.ContainsKey("productCode")) { tmp_recordProduct.productCode = reader[tmp_exportSetup.getDataMappingFieldAlias("productCode")].ToString().Trim(); }
                            if (tmp_exportSetup.exportFieldMap.ContainsKey("productSearchCode")) { tmp_recordProduct.productSearchCode = reader[tmp_exportSetup.getDataMappingFieldAlias("productSearchCode")].ToString().Trim(); }
                            if (tmp_exportSetup.exportFieldMap.ContainsKey("name")) { tmp_recordProduct.name = reader[tmp_exportSetup.getDataMappingFieldAlias("name")].ToString().Trim(); }
                            if (tmp_exportSetup.exportFieldMap.ContainsKey("barcode")) { tmp_recordProduct.barcode = reader[tmp_exportSetup.getDataMappingFieldAlias("barcode")].ToString().Trim(); }
                            if (tmp_exportSetup.exportFieldMap.ContainsKey("description1")) { tmp_recordProduct.description1 = reader[tmp_exportSetup.getDataMappingFieldAlias("description1")].ToString().Trim(); }
                            if (tmp_exportSetup.exportFieldMap.ContainsKey("description2")) { tmp_recordProduct.description2 = reader[tmp_exportSetup.getDataMappingFieldAlias("description2")].ToString().Trim(); }
                            if (tmp_exportSetup.exportFieldMap.ContainsKey("description3")) { tmp_recordProduct.description3 = reader[tmp_exportSetup.getDataMappingFieldAlias("description3")].ToString().Trim(); }
                            if (tmp_exportSetup.exportFieldMap.ContainsKey("description4")) { tmp_recordProduct.description4 = reader[tmp_exportSetup.getDataMappingFieldAlias("description4")].ToString().Trim(); }
                            if (tmp_exportSetup.exportFieldMap.ContainsKey("metaTitle")) { tmp_recordProduct.metaTitle = reader[tmp_exportSetup.getDataMappingFieldAlias("metaTitle")].ToString().Trim(); }
                            if (tmp_exportSetup.exportFieldMap.ContainsKey("metaDescription")) { tmp_recordProduct.metaDescription = reader[tmp_exportSetup.getDataMappingFieldAlias("metaDescription")].ToString().Trim(); }
                            if (tmp_exportSetup.exportFieldMap.ContainsKey("metaKeywords")) { tmp_recordProduct.metaKeywords = reader[tmp_exportSetup.getDataMappingFieldAlias("metaKeywords")].ToString().Trim(); }
                            if (tmp_exportSetup.exportFieldMap.ContainsKey("productClass")) { tmp_recordProduct.productClass = reader[tmp_exportSetup.getDataMappingFieldAlias("productClass")].ToString().Trim(); }
                            // Translates the numeric unit code into a unit name. Any other value,
                            // including an empty or null column, keeps the default "EACH". For
                            // example, "3" becomes "Pound", "7" stays "EACH", and "0" gives "Each"
                            // in mixed case, unlike the default.
                            if (tmp_exportSetup.exportFieldMap.ContainsKey("unit")) {
                                tmp_recordProduct.unit = "EACH";
                                switch (reader[tmp_exportSetup.getDataMappingFieldAlias("unit")].ToString().Trim())
                                {
                                    case "0":
                                        tmp_recordProduct.unit = "Each";
                                        break;
                                    case "1":
                                        tmp_recordProduct.unit = "Kilogram";
                                        break;
                                    case "2":
                                        tmp_recordProduct.unit = "Gram";
                                        break;
                                    case "3":
                                        tmp_recordProduct.unit = "Pound";
                                        break;
                                    case "4":
                                        tmp_recordProduct.unit = "Ounce";
                                        break;
                                    case "5":
                                        tmp_recordProduct.unit = "Litre";
                                        break;
                                    case "6":
                                        tmp_recordProduct.unit = "Millilitre";
                                        break;
                                }
                            }
                            // Numeric fields are checked for DBNull first because Convert.ToInt32
                            // and Convert.ToDecimal throw on it. A non-numeric value still throws,
                            // and that aborts the whole export through the processing-error catch.
                            if (tmp_exportSetup.exportFieldMap.ContainsKey("packQuantity") && reader[tmp_exportSetup.getDataMappingFieldAlias("packQuantity")] != System.DBNull.Value) { tmp_recordProduct.packQuantity = Convert.ToInt32(reader[tmp_exportSetup.getDataMappingFieldAlias("packQuantity")]); }
                            if (tmp_exportSetup.exportFieldMap.ContainsKey("packUnit") && reader[tmp_exportSetup.getDataMappingFieldAlias("packUnit")] != System.DBNull.Value) { tmp_recordProduct.packUnit = reader[tmp_exportSetup.getDataMappingFieldAlias("packUnit")].ToString().Trim(); }
                            if (tmp_exportSetup.exportFieldMap.ContainsKey("weight") && reader[tmp_exportSetup.getDataMappingFieldAlias("weight")] != System.DBNull.Value) { tmp_recordProduct.weight = Convert.ToDecimal(reader[tmp_exportSetup.getDataMappingFieldAlias("weight")]); }
                            // The unit-of-measure codes are read without a DBNull check, so a null
                            // column becomes an empty string.
                            if (tmp_exportSetup.exportFieldMap.ContainsKey("weightUnitMeasureCode")) { tmp_recordProduct.weightUnitMeasureCode = reader[tmp_exportSetup.getDataMappingFieldAlias("weightUnitMeasureCode")].ToString().Trim(); }
                            if (tmp_exportSetup.exportFieldMap.ContainsKey("width") && reader[tmp_exportSetup.getDataMappingFieldAlias("width")] != System.DBNull.Value) { tmp_recordProduct.width = Convert.ToDecimal(reader[tmp_exportSetup.getDataMappingFieldAlias("width")]); }
                            if (tmp_exportSetup.exportFieldMap.ContainsKey("widthUnitMeasureCode")) { tmp_recordProduct.widthUnitMeasureCode = reader[tmp_exportSetup.getDataMappingFieldAlias("widthUnitMeasureCode")].ToString().Trim(); }
                            if (tmp_exportSetup.exportFieldMap.ContainsKey("height") && reader[tmp_exportSetup.getDataMappingFieldAlias("height")] != System.DBNull.Value) { tmp_recordProduct.height = Convert.ToDecimal(reader[tmp_exportSetup.getDataMappingFieldAlias("height")]); }
                            if (tmp_exportSetup.exportFieldMap.ContainsKey("heightUnitMeasureCode")) { tmp_recordProduct.heightUnitMeasureCode = reader[tmp_exportSetup.getDataMappingFieldAlias("heightUnitMeasureCode")].ToString().Trim(); }
                            if (tmp_exportSetup.exportFieldMap.ContainsKey("depth") && reader[tmp_exportSetup.getDataMappingFieldAlias("depth")] != System.DBNull.Value) { tmp_recordProduct.depth = Convert.ToDecimal(reader[tmp_exportSetup.getDataMappingFieldAlias("depth")]); }
                            if (tmp_exportSetup.exportFieldMap.ContainsKey("depthUnitMeasureCode")) { tmp_recordProduct.depthUnitMeasureCode = reader[tmp_exportSetup.getDataMappingFieldAlias("depthUnitMeasureCode")].ToString().Trim(); }
                            if (tmp_exportSetup.exportFieldMap.ContainsKey("averageCost") && reader[tmp_exportSetup.getDataMappingFieldAlias("averageCost")] != System.DBNull.Value) { tmp_recordProduct.averageCost = Convert.ToDecimal(reader[tmp_exportSetup.getDataMappingFieldAlias("averageCost")]); }
                            // Text fields such as warehouse, supplier and brand are left unset
                            // when the column is DBNull, instead of being set to "".
                            if (tmp_exportSetup.exportFieldMap.ContainsKey("warehouse") && reader[tmp_exportSetup.getDataMappingFieldAlias("warehouse")] != System.DBNull.Value) { tmp_recordProduct.warehouse = reader[tmp_exportSetup.getDataMappingFieldAlias("warehouse")].ToString().Trim(); }
                            if (tmp_exportSetup.exportFieldMap.ContainsKey("supplier") && reader[tmp_exportSetup.getDataMappingFieldAlias("supplier")] != System.DBNull.Value) { tmp_recordProduct.supplier = reader[tmp_exportSetup.getDataMappingFieldAlias("supplier")].ToString().Trim(); }
                            if (tmp_exportSetup.exportFieldMap.ContainsKey("brand") && reader[tmp_exportSetup.getDataMappingFieldAlias("brand")] != System.DBNull.Value) { tmp_recordProduct.brand = reader[tmp_exportSetup.getDataMappingFieldAlias("brand")].ToString().Trim(); }
                            if (tmp_exportSetup.exportFieldMap.ContainsKey("deliveryTimeNoStock") && reader[tmp_exportSetup.getDataMappingFieldAlias("deliveryTimeNoStock")] != System.DBNull.Value) { tmp_recordProduct.deliveryTimeNoStock = reader[tmp_exportSetup.getDataMappingFieldAlias("deliveryTimeNoStock")].ToString().Trim(); }
                            if (tmp_exportSetup.exportFieldMap.ContainsKey("deliveryTimeInStock") && reader[tmp_exportSetup.getDataMappingFieldAlias("deliveryTimeInStock")] != System.DBNull.Value) { tmp_recordProduct.deliveryTimeInStock = reader[tmp_exportSetup.getDataMappingFieldAlias("deliveryTimeInStock")].ToString().Trim(); }
                            if (tmp_exportSetup.exportFieldMap.ContainsKey("stockQuantity") && reader[tmp_exportSetup.getDataMappingFieldAlias("stockQuantity")] != System.DBNull.Value) { tmp_recordProduct.stockQuantity = Convert.ToDecimal(reader[tmp_exportSetup.getDataMappingFieldAlias("stockQuantity")]); }
                            if (tmp_exportSetup.exportFieldMap.ContainsKey("stockNoneQuantity") && reader[tmp_exportSetup.getDataMappingFieldAlias("stockNoneQuantity")] != System.DBNull.Value) { tmp_recordProduct.stockNoneQuantity = Convert.ToDecimal(reader[tmp_exportSetup.getDataMappingFieldAlias("stockNoneQuantity")]); }
                            if (tmp_exportSetup.exportFieldMap.ContainsKey("stockLowQuantity") && reader[tmp_exportSetup.getDataMappingFieldAlias("stockLowQuantity")] != System.DBNull.Value) { tmp_recordProduct.stockLowQuantity = Convert.ToDecimal(reader[tmp_exportSetup.getDataMappingFieldAlias("stockLowQuantity")]); }
                            // Stored as milliseconds since 1970-01-01. The column may hold either
                            // a millisecond count or date text.
                            if (tmp_exportSetup.exportFieldMap.ContainsKey("stockAvailableSinceDate") && reader[tmp_exportSetup.getDataMappingFieldAlias("stockAvailableSinceDate")] != System.DBNull.Value)
                            {
                                string sinceDateString = reader[tmp_exportSetup.getDataMappingFieldAlias("stockAvailableSinceDate")].ToString().Trim();
                                long sinceDateMillis = 0;
                                // A value that parses as a whole number is taken as milliseconds
                                // already. For example, "1500" is stored as 1500.
                                if (long.TryParse(sinceDateString, out sinceDateMillis))
                                {
                                    tmp_recordProduct.stockAvailableSinceDate = sinceDateMillis;
                                }
                                else
                                {
                                    try
                                    {
                                        // Otherwise the text is parsed as a date under the current
                                        // culture's rules and measured from the epoch, with no
                                        // time zone conversion applied.
                                        tmp_recordProduct.stockAvailableSinceDate = (long)(DateTime.Parse(sinceDateString) - new DateTime(1970, 1, 1)).TotalMilliseconds;
                                    }
                                    catch
                                    {
                                        // Unparseable text does not fail the row. It is stored as
                                        // the milliseconds from the epoch to 12 December 9999.
                                        tmp_recordProduct.stockAvailableSinceDate = (long)(new DateTime(9999, 12, 12) - new DateTime(1970, 1, 1)).TotalMilliseconds;
                                    }
                                }
                            }
                            // Defaults to "Y". Only an exact "N" after trimming gives "N"; "n",
                            // "No" or an empty column stay "Y".
                            if (tmp_exportSetup.exportFieldMap.ContainsKey("isPriceTaxInclusive")) {
                                tmp_recordProduct.isPriceTaxInclusive = "Y";
                                if (reader[tmp_exportSetup.getDataMappingFieldAlias("isPriceTaxInclusive")].ToString().Trim() == "N")
                                {
                                    tmp_recordProduct.isPriceTaxInclusive = "N";
                                }
                            }
                            if (tmp_exportSetup.exportFieldMap.ContainsKey("keyTaxcodeID")) { tmp_recordProduct.keyTaxcodeID = reader[tmp_exportSetup.getDataMappingFieldAlias("keyTaxcodeID")].ToString().Trim(); }
                            // A kitted product is forced to tax-inclusive "Y", overriding whatever
                            // the isPriceTaxInclusive block set. This block must stay after that
                            // one for the override to hold. Any value other than an exact "Y"
                            // gives "N".
                            if (tmp_exportSetup.exportFieldMap.ContainsKey("isKitted"))
                            {
                                if (reader[tmp_exportSetup.getDataMappingFieldAlias("isKitted")].ToString().Trim() == "Y")
                                {
                                    tmp_recordProduct.isKitted = "Y";
                                    tmp_recordProduct.isPriceTaxInclusive = "Y";
                                }
                                else
                                {
                                    tmp_recordProduct.isKitted = "N";
                                }
                            }
                            // Defaults to "N". Only an exact "Y" after trimming gives "Y".
                            if (tmp_exportSetup.exportFieldMap.ContainsKey("kitProductsSetPrice")) { 
                                tmp_recordProduct.kitProductsSetPrice = "N";
                                if (reader[tmp_exportSetup.getDataMappingFieldAlias("kitProductsSetPrice")].ToString().Trim() == "Y")
                                {
                                    tmp_recordProduct.kitProductsSetPrice = "Y";
                                }
                            }
                            // Any conversion failure here is swallowed, whether from DBNull or
                            // from text. ordering keeps its default, so a bad ordering value never
                            // aborts the export, unlike the other numeric fields.
                            if (tmp_exportSetup.exportFieldMap.ContainsKey("ordering")) { 
                                try
                                {
                                    tmp_recordProduct.ordering = Convert.ToInt32(reader[tmp_exportSetup.getDataMappingFieldAlias("ordering")]);
                                }
                                catch (Exception)
                                {

                                }
                            }

                            // Every product is sold in the shared base unit "1", whatever the
                            // mapping holds.
                            tmp_recordProduct.keySellUnitID = "1";
                            // A pack unit is added only when packQuantity is above 1. A quantity
                            // of 0 or 1, or an unmapped or null column, leaves just the base unit.
                            // For example, packQuantity 12 gives unit "2" labelled "12 Pack", with
                            // parent "1" and both baseQuantity and parentQuantity set to 12.
                            if(tmp_recordProduct.packQuantity > 1)
                            {
                                ESDRecordSellUnit packSellUnit = new ESDRecordSellUnit();
                                packSellUnit.keySellUnitID = "2";
                                packSellUnit.sellUnitLabel = tmp_recordProduct.packQuantity + " Pack";
                                packSellUnit.isBaseUnit = "N";
                                packSellUnit.keySellUnitParentID = baseUnit.keySellUnitID;
                                packSellUnit.baseQuantity = tmp_recordProduct.packQuantity;
                                packSellUnit.parentQuantity = tmp_recordProduct.packQuantity;
                                packSellUnit.isPricedOffBaseUnit = "Y";

                                // A new pack unit object is built for each product, while the base
                                // unit is the shared instance.
                                tmp_recordProduct.sellUnits = new ESDRecordSellUnit[] { baseUnit, packSellUnit };
                            }
                            else
                            {
                                tmp_recordProduct.sellUnits = new ESDRecordSellUnit[] { baseUnit };
                            }
                            
                            tmp_recordList.Add(tmp_recordProduct);
                        }

                        // Runs only after every row has been read. The mapped column list from
                        // generateColumnList gets isKitted and keySellUnitID appended;
                        // keySellUnitID is set on every record even though it never comes from the
                        // mapping.
                        tmp_configs.Add("dataFields", generateColumnList(tmp_exportSetup.exportFieldMap) + ",isKitted,keySellUnitID");
                        // Set only here, so any exception in the loop or in building the config
                        // leaves the result as an error.
                        tmp_isData = true;

                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Product data obtained from " + CONNECTOR_INTERNAL_NAME + " data source.", tmp_exportSetup.builtDataQuery, MessageLogEvent.DEBUG);
                    }
                    catch (Exception processErr)
                    {
                        // Records already read are dropped because tmp_isData stays false. The
                        // status becomes a processing error, replacing the unknown-error default.
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain product data from " + CONNECTOR_INTERNAL_NAME + " data source.", processErr.Message, MessageLogEvent.ERROR);
                        esDocumentProduct.message = "An error occurred whilst trying to obtain product data from " + this.CONNECTOR_EXTERNAL_NAME + ". Either " + this.CONNECTOR_EXTERNAL_NAME + "'s data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.";
                        esDocumentProduct.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }
                    // Sits outside the inner try, so the connection is closed after a processing
                    // error too. If Close throws after a complete read, the outer catch sets a
                    // connection error. tmp_isData is already true in that case, so the final
                    // block still reports success and replaces that message.
                    connection.Close();
                }
                catch (Exception connectErr) 
                { 
                    // Reached when Open fails, or when Close fails after the inner block.
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to " + CONNECTOR_EXTERNAL_NAME + " datasource or close its connection.", connectErr.Message, MessageLogEvent.ERROR);
                    esDocumentProduct.message = "The products could not be retrived from " + this.CONNECTOR_EXTERNAL_NAME + " due to Accounting connector application being unable to connect to " + this.CONNECTOR_EXTERNAL_NAME + ". Please review the credentials of " + this.CONNECTOR_EXTERNAL_NAME + " within the Accounting Connector application.";
                    esDocumentProduct.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }
            }
            else
            {
                // Also reached when the "inventory" mapping exists but its built query is empty.
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Export query was not generated.", "The generated export query was empty.", MessageLogEvent.ERROR);
                esDocumentProduct.message = "The products could not be retrives from " + this.CONNECTOR_EXTERNAL_NAME + " due to the Product Export not being configured correctly. Please review the Accounting Connector application's Product export.";
                esDocumentProduct.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Success overwrites any status and message set earlier. In this path, that can only
            // be one left by a failed Close after a full read.
            if (tmp_isData)
            {
                // The records go out in the order the query returned them.
                esDocumentProduct.dataRecords = tmp_recordList.ToArray();
                esDocumentProduct.configs = tmp_configs;

                esDocumentProduct.resultStatus = WebResultConstants.RESULT_SUCCESS;
                esDocumentProduct.message = "Data successfully obtained.";
            }

            return esDocumentProduct;
        }

        /// <summary>
        /// This function will retrieve the taxcodes from the MYOB account. This function generates a query, executes it
        /// and uses the EcommerceStandardsDocuments library to return the taxcodes in the correct standards format.
        /// </summary>
        /// <returns>ESDocumentTaxcode - This the taxcodes to be returned. It will either contain taxcodes or be empty if an issue occurred.</returns>
        public override EcommerceStandardsDocuments.ESDocumentTaxcode getTaxcodes()
        {
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get taxcodes in " + CONNECTOR_INTERNAL_NAME + ".", "", MessageLogEvent.DEBUG);

            // Same starting state as the product export: unknown error until the tmp_isData block
            // at the end runs.
            ESDocumentTaxcode esDocmuentTaxcode = new ESDocumentTaxcode(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain taxcodes from the accounting system. Please inform us of this issue.", null);
        
            List<ESDRecordTaxcode> tmp_recordList = new List<ESDRecordTaxcode>();
            ESDRecordTaxcode tmp_recordTaxcode = null;
            bool tmp_isData = false;

            Dictionary<string, string> tmp_configs = new Dictionary<string, string>();

            AdaptorDataMapping tmp_exportSetup = null;
            // Tax codes use the mapping key "taxcode". A missing key leads to the
            // incorrect-configuration branch.
            if (adaptorDataMappingList.ContainsKey("taxcode"))
            {
                tmp_exportSetup = adaptorDataMappingList["taxcode"];
            }

            // Same precondition as products: a mapping with a non-empty built query, otherwise no
            // connection is attempted.
            if (tmp_exportSetup != null && tmp_exportSetup.builtDataQuery.Length > 0)
            {
                try
                {
                    string connetionString = "DSN=" + this.properties.getAdaptorProperty("DataSourceName") + ";UID=" + this.properties.getAdaptorProperty("DataSourceUser") + ";PWD=" + this.properties.getAdaptorProperty("DataSourcePass") + ";";

                    // Logs the DSN name and the query text at debug level. The user name and
                    // password are not part of this message.
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "DSN=" + this.properties.getAdaptorProperty("DataSourceName"), tmp_exportSetup.builtDataQuery, MessageLogEvent.DEBUG);

                    // ADO
                    OdbcConnection connection = new OdbcConnection(connetionString);

                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "connection opened", "", MessageLogEvent.DEBUG);

                    OdbcCommand cmd = new OdbcCommand(tmp_exportSetup.builtDataQuery, connection);

                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "command executed", "", MessageLogEvent.DEBUG);

                    // An Open failure is caught by the outer catch and reported as a missing
                    // connection.
                    connection.Open();

                    
                    try
                    {
                        // Query execution, row reading and value conversion all fall under the
                        // processing-error catch below.
                        OdbcDataReader reader = cmd.ExecuteReader();
                        while (reader.Read())
                        {
                            // One record per row. Tax code values are copied without Trim, unlike
                            // the product fields.
                            tmp_recordTaxcode = new ESDRecordTaxcode();

                            // ADD ALL APPLICABLE FIELDS
                            tmp_recordTaxcode.keyTaxcodeID = reader[tmp_exportSetup.getDataMappingFieldAlias("keyTaxcodeID")].ToString();
                            // keyTaxcodeID, description and the rate are read without checking
                            // exportFieldMap, so the query must return columns under these aliases
                            // for every row.
                            tmp_recordTaxcode.description = reader[tmp_exportSetup.getDataMappingFieldAlias("description")].ToString();
                            // A DBNull or non-numeric rate makes Convert.ToDecimal throw. That
                            // discards all tax codes read so far and reports a processing error.
                            tmp_recordTaxcode.taxcodePercentageRate = Convert.ToDecimal(reader[tmp_exportSetup.getDataMappingFieldAlias("taxcodePercentageRate")]);

                            // The optional taxcode and taxcodeLabel fields are copied only when
                            // mapped and not DBNull; otherwise they stay unset.
                            if (tmp_exportSetup.exportFieldMap.ContainsKey("taxcode") && reader[tmp_exportSetup.getDataMappingFieldAlias("taxcode")] != System.DBNull.Value) { tmp_recordTaxcode.taxcode = reader[tmp_exportSetup.getDataMappingFieldAlias("taxcode")].ToString(); }
                            if (tmp_exportSetup.exportFieldMap.ContainsKey("taxcodeLabel") && reader[tmp_exportSetup.getDataMappingFieldAlias("taxcodeLabel")] != System.DBNull.Value) { tmp_recordTaxcode.taxcodeLabel = reader[tmp_exportSetup.getDataMappingFieldAlias("taxcodeLabel")].ToString(); }

                            tmp_recordList.Add(tmp_recordTaxcode);
                        }

                        // Unlike products, the dataFields config lists only the mapped columns,
                        // with nothing appended.
                        tmp_configs.Add("dataFields", generateColumnList(tmp_exportSetup.exportFieldMap));
                        // Set only after the loop and the config complete, so it alone marks the
                        // read as successful.
                        tmp_isData = true;

                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Taxcode data obtained from " + CONNECTOR_INTERNAL_NAME + " data source.", tmp_exportSetup.builtDataQuery, MessageLogEvent.DEBUG);
                    }
                    catch (Exception processErr)
                    {
                        // Rows read so far are discarded because tmp_isData stays false. The
                        // status becomes a processing error.
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain taxcode data from " + CONNECTOR_INTERNAL_NAME + " data source.", processErr.Message, MessageLogEvent.ERROR);
                        esDocmuentTaxcode.message = "An error occurred whilst trying to obtain taxcode data from " + this.CONNECTOR_EXTERNAL_NAME + ". Either " + this.CONNECTOR_EXTERNAL_NAME + "'s data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.";
                        esDocmuentTaxcode.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }

                    // Closes the connection after both a normal read and a processing error. A
                    // Close failure after a full read is logged, but the success block still wins.
                    connection.Close();

                }
                catch (Exception connectErr) 
                { 
                    // Reached when Open fails, or when Close fails after the inner block.
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to " + CONNECTOR_EXTERNAL_NAME + " datasource or close its connection.", connectErr.Message, MessageLogEvent.ERROR);
                    esDocmuentTaxcode.message = "The taxcodes could not be retrived from " + this.CONNECTOR_EXTERNAL_NAME + " due to Accounting connector application being unable to connect to " + this.CONNECTOR_EXTERNAL_NAME + ". Please review the credentials of " + this.CONNECTOR_EXTERNAL_NAME + " within the Accounting Connector application.";
                    esDocmuentTaxcode.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }
            }
            else
            {
                // Also reached when the "taxcode" mapping exists but has an empty built query.
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Export query was not generated.", "The generated export query was empty.", MessageLogEvent.ERROR);
                esDocmuentTaxcode.message = "The user accounts could not be retrives from " + this.CONNECTOR_EXTERNAL_NAME + " due to the Taxcode Export not being configured correctly. Please review the Accounting Connector application's Taxcode export.";
                esDocmuentTaxcode.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Success replaces any earlier status and message, and attaches the records and
            // config.
            if (tmp_isData)
            {
                esDocmuentTaxcode.dataRecords = tmp_recordList.ToArray();
                esDocmuentTaxcode.configs = tmp_configs;

                esDocmuentTaxcode.resultStatus = WebResultConstants.RESULT_SUCCESS;
                esDocmuentTaxcode.message = "Data successfully obtained.";
            }

            return esDocmuentTaxcode;
        }
    }
}
