/*
 * Holds the adaptor's configuration: fixed names for property keys, flag values and export field
 * names, plus a string dictionary filled from one row of the local adaptor properties table.
 * loadAdaptorProperties runs one joined query for the given connector adaptor ID and copies every
 * selected column into a fresh dictionary. It swaps that dictionary into place only when every
 * column converts, so a failed load leaves the earlier values readable. getAdaptorProperty reads
 * from the dictionary and answers an empty string for unknown names or before any successful load.
 * The adaptor builds a new instance in its own loadAdaptorProperties and reads values through it.
 */
using System;
using System.Collections.Generic;
using ConnectorLibrary;
using EcommerceStandardsDocuments;


namespace AdaptorWelbedexWMS9
{
    /// <summary>
    /// Each instance carries its own dictionary; only the constants are shared between instances.
    /// </summary>
    public class AdaptorPropertiesWelbedexWMS9
    {
        /// <summary>
        /// Names of the adaptor properties read by the exports, as loaded by loadAdaptorProperties.
        /// </summary>
        public const string CLIENTPROPERTY_DATASOURCEURI = "DataSourceURI";
        /// <summary>
        /// The data source URI, schema, user ID and password names are the same keys the adaptor's
        /// getAdaptorStatus reads to open the warehouse database connection.
        /// </summary>
        public const string CLIENTPROPERTY_DATASOURCESCHEMA = "DataSourceSchema";
        public const string CLIENTPROPERTY_DATASOURCEUSERID = "DataSourceUserID";
        public const string CLIENTPROPERTY_DATASOURCEPASSWORD = "DataSourcePassword";
        public const string CLIENTPROPERTY_GETPRODUCTPOARRIVALDATES = "GetProductPOArrivalDates";
        /// <summary>
        /// This entry and ProductPOArrivalDatesLimit hold decimal integer text rather than raw
        /// column text, because the loader converts both columns with Convert.ToInt32 before
        /// storing them.
        /// </summary>
        public const string CLIENTPROPERTY_PRODUCTPOARRIVALFROMDATETIME = "ProductPOArrivalFromDateTime";
        public const string CLIENTPROPERTY_PRODUCTPOARRIVALESDFIELD = "ProductPOArrivalESDField";
        public const string CLIENTPROPERTY_PRODUCTPOARRIVALDATEDELIMITER = "ProductPOArrivalDateDelimiter";
        public const string CLIENTPROPERTY_PRODUCTPOARRIVALDATESLIMIT = "ProductPOArrivalDatesLimit";

        /// <summary>
        /// Yes and no values of the flag properties and flag columns.
        /// </summary>
        public const string WEBPROPERTYVALUE_YES = "Y";
        public const string WEBPROPERTYVALUE_NO = "N";

        /// <summary>
        /// Field names of the data mappings' exportFieldMap, named as the ecommerce document record fields they fill.
        /// </summary>
        public const string SYSTEMFIELD_KEYPRODUCTID = "keyProductID";
        public const string SYSTEMFIELD_PRODUCTCODE = "productCode";
        public const string SYSTEMFIELD_PRODUCTSEARCHCODE = "productSearchCode";
        public const string SYSTEMFIELD_NAME = "name";
        public const string SYSTEMFIELD_BARCODE = "barcode";
        public const string SYSTEMFIELD_BARCODEINNER = "barcodeInner";
        public const string SYSTEMFIELD_DESCRIPTION = "description";
        public const string SYSTEMFIELD_DESCRIPTION1 = "description1";
        public const string SYSTEMFIELD_DESCRIPTION2 = "description2";
        public const string SYSTEMFIELD_DESCRIPTION3 = "description3";
        public const string SYSTEMFIELD_DESCRIPTION4 = "description4";
        public const string SYSTEMFIELD_METATITLE = "metaTitle";
        public const string SYSTEMFIELD_METADESCRIPTION = "metaDescription";
        public const string SYSTEMFIELD_METAKEYWORDS = "metaKeywords";
        public const string SYSTEMFIELD_PRODUCTCLASS = "productClass";
        public const string SYSTEMFIELD_UNIT = "unit";
        public const string SYSTEMFIELD_PACKQUANTITY = "packQuantity";
        public const string SYSTEMFIELD_PACKUNIT = "packUnit";
        public const string SYSTEMFIELD_WEIGHT = "weight";
        public const string SYSTEMFIELD_WEIGHTUNITMEASURECODE = "weightUnitMeasureCode";
        public const string SYSTEMFIELD_WIDTH = "width";
        public const string SYSTEMFIELD_WIDTHUNITMEASURECODE = "widthUnitMeasureCode";
        public const string SYSTEMFIELD_HEIGHT = "height";
        public const string SYSTEMFIELD_HEIGHTUNITMEASURECODE = "heightUnitMeasureCode";
        public const string SYSTEMFIELD_DEPTH = "depth";
        public const string SYSTEMFIELD_DEPTHUNITMEASURECODE = "depthUnitMeasureCode";
        public const string SYSTEMFIELD_AVERAGECOST = "averageCost";
        public const string SYSTEMFIELD_WAREHOUSE = "warehouse";
        public const string SYSTEMFIELD_SUPPLIER = "supplier";
        public const string SYSTEMFIELD_BRAND = "brand";
        public const string SYSTEMFIELD_DELIVERYTIMEINSTOCK = "deliveryTimeInStock";
        public const string SYSTEMFIELD_DELIVERYTIMENOSTOCK = "deliveryTimeNoStock";
        public const string SYSTEMFIELD_STOCKQUANTITY = "stockQuantity";
        public const string SYSTEMFIELD_STOCKLOWQUANTITY = "stockLowQuantity";
        public const string SYSTEMFIELD_STOCKNONEQUANTITY = "stockNoneQuantity";
        public const string SYSTEMFIELD_STOCKAVAILABLESINCEDATE = "stockAvailableSinceDate";
        public const string SYSTEMFIELD_ISPRICETAXINCLUSIVE = "isPriceTaxInclusive";
        public const string SYSTEMFIELD_KEYTAXCODEID = "keyTaxcodeID";
        public const string SYSTEMFIELD_ISKITTED = "isKitted";
        public const string SYSTEMFIELD_KITPRODUCTSSETPRICE = "kitProductsSetPrice";
        public const string SYSTEMFIELD_ORDERING = "ordering";
        public const string SYSTEMFIELD_TAXCODE = "taxcode";
        public const string SYSTEMFIELD_TAXCODELABEL = "taxcodeLabel";
        public const string SYSTEMFIELD_TAXCODEPERCENTAGERATE = "taxcodePercentageRate";

        /// <summary>
        /// Field of the "productkit" data mapping holding the kit's product ID, matched against the inventory's keyProductID.
        /// </summary>
        public const string SYSTEMFIELD_KITACCOUNTINGPRODUCTID = "keyKitProductID";

        /// <summary>
        /// Starts empty, so every lookup gives an empty string until loadAdaptorProperties
        /// succeeds; it is only ever replaced as a whole, never updated key by key, so readers see
        /// either the previous set or the complete new one.
        /// </summary>
        private Dictionary<string, string> properties = new Dictionary<string, string>();

        /// <summary>
        /// Gets an adaptor property by its name.
        /// </summary>
        /// <param name="propertyName">The property name to get.</param>
        /// <returns>The value stored for the property, or an empty string if not found.</returns>
        public string getAdaptorProperty(string propertyName)
        {
            // The ContainsKey check avoids the KeyNotFoundException the indexer throws for a
            // missing name; a null name still throws ArgumentNullException. An empty result cannot
            // be told apart from a property stored as an empty string.
            if (properties.ContainsKey(propertyName))
            {
                return properties[propertyName];
            }
            else
                return "";
        }


        /// <summary>
        /// Loads the adaptor properties from the local database.
        /// </summary>
        /// <param name="adaptorID">The connector adaptor ID to load the properties for.</param>
        /// <returns>True if the properties were loaded, otherwise false.</returns>
        public bool loadAdaptorProperties(int adaptorID)
        {
            // adaptorID is an int, so only digits are concatenated into the text; the inner join
            // ties the property row to its connector_adaptor row. The 22 selected columns are
            // stored below under their own column names.
            string sqlQuery = "SELECT `OrdersImportAutomatically`,`DataSourceURI`,`DataSourceSchema`,`DataSourceUserID`,`DataSourcePassword`,`WMSAPIURIAddress`,`WMSAPIURIUsername`,`WMSAPIURIPassword`,`ODBCAccountRightDSN`, `SalesOrderDefaultLocation`, `WMSCurrencyCode`,`WMSPaymentMethodCredit`,`WMSPaymentMethodPayPal`,`WMSSalesOrderImportMode`,`GetProductPOArrivalDates`,`ProductPOArrivalFromDateTime`,`ProductPOArrivalESDField`,`ProductPOArrivalDateDelimiter`,`ProductPOArrivalDatesLimit`,`SalesOrderImportRecalculatePricing`,`OrderLineTextProductCode`,`SalesOrderImportShowKitComponents` FROM adaptor_properties_WelbedexWMS9 INNER JOIN connector_adaptor ON (connector_adaptor.connectorAdaptor_id = adaptor_properties_WelbedexWMS9.connectorAdaptor_id) WHERE connector_adaptor.ConnectorAdaptor_id = " + adaptorID;

            MessageLogEvent.addMessage("MYOBEXO86 Connector Properties", "Attempting to get adaptor properties for local database.", sqlQuery, MessageLogEvent.DEBUG);

            // The query runs against the local connector database named by ConnectorHostConfig;
            // results.result reports whether it ran, and results.message carries the failure text
            // logged in the final else branch.
            dbResult results = LocalDatabaseConnector.executeQuery(sqlQuery, ConnectorHostConfig.localDataSourceLocation);


            // Values are gathered in a separate dictionary so that a failure part way through
            // leaves this.properties untouched.
            Dictionary<string, string> adaptorProperties = new Dictionary<string, string>();

            if (results.result)
            {
                // Zero rows and more than one row are both treated as a missing or broken setup
                // and return false without changing the stored properties.
                if (results.resultSet.Rows.Count == 1)
                {
                    // Each text column is cast directly, so a NULL column arrives as DBNull and
                    // raises InvalidCastException; Convert.ToInt32 on DBNull raises the same
                    // exception, which is why only that type is caught.
                    try
                    {
                        //Set ESD Required Values.
                        adaptorProperties.Add("OrdersImportAutomatically", (string)results.resultSet.Rows[0]["OrdersImportAutomatically"]);
                        //Set datasource properties.
                        adaptorProperties.Add("DataSourceURI", (string)results.resultSet.Rows[0]["DataSourceURI"]);
                        adaptorProperties.Add("DataSourceSchema", (string)results.resultSet.Rows[0]["DataSourceSchema"]);
                        adaptorProperties.Add("DataSourceUserID", (string)results.resultSet.Rows[0]["DataSourceUserID"]);
                        adaptorProperties.Add("DataSourcePassword", (string)results.resultSet.Rows[0]["DataSourcePassword"]);
                        adaptorProperties.Add("WMSAPIURIAddress", (string)results.resultSet.Rows[0]["WMSAPIURIAddress"]);
                        adaptorProperties.Add("WMSAPIURIUsername", (string)results.resultSet.Rows[0]["WMSAPIURIUsername"]);
                        adaptorProperties.Add("WMSAPIURIPassword", (string)results.resultSet.Rows[0]["WMSAPIURIPassword"]);
                        adaptorProperties.Add("ODBCAccountRightDSN", (string)results.resultSet.Rows[0]["ODBCAccountRightDSN"]);                        
                        adaptorProperties.Add("SalesOrderDefaultLocation", (string)results.resultSet.Rows[0]["SalesOrderDefaultLocation"]);
                        adaptorProperties.Add("WMSCurrencyCode", (string)results.resultSet.Rows[0]["WMSCurrencyCode"]);
                        adaptorProperties.Add("WMSPaymentMethodCredit", (string)results.resultSet.Rows[0]["WMSPaymentMethodCredit"]);
                        adaptorProperties.Add("WMSPaymentMethodPayPal", (string)results.resultSet.Rows[0]["WMSPaymentMethodPayPal"]);
                        adaptorProperties.Add("WMSSalesOrderImportMode", (string)results.resultSet.Rows[0]["WMSSalesOrderImportMode"]);
                        adaptorProperties.Add("GetProductPOArrivalDates", (string)results.resultSet.Rows[0]["GetProductPOArrivalDates"]);
                        // The number is converted to an Int32 and back to text so the dictionary
                        // holds only strings; for example a stored 7 becomes "7".
                        adaptorProperties.Add("ProductPOArrivalFromDateTime", Convert.ToInt32(results.resultSet.Rows[0]["ProductPOArrivalFromDateTime"]).ToString());
                        adaptorProperties.Add("ProductPOArrivalESDField", (string)results.resultSet.Rows[0]["ProductPOArrivalESDField"]);
                        adaptorProperties.Add("ProductPOArrivalDateDelimiter", (string)results.resultSet.Rows[0]["ProductPOArrivalDateDelimiter"]);
                        adaptorProperties.Add("ProductPOArrivalDatesLimit", Convert.ToInt32(results.resultSet.Rows[0]["ProductPOArrivalDatesLimit"]).ToString());
                        adaptorProperties.Add("SalesOrderImportRecalculatePricing", (string)results.resultSet.Rows[0]["SalesOrderImportRecalculatePricing"]);
                        adaptorProperties.Add("OrderLineTextProductCode", (string)results.resultSet.Rows[0]["OrderLineTextProductCode"]);
                        adaptorProperties.Add("SalesOrderImportShowKitComponents", (string)results.resultSet.Rows[0]["SalesOrderImportShowKitComponents"]);

                        // Assigned only after all 22 entries were added, which makes the
                        // replacement all or nothing.
                        this.properties = adaptorProperties;
                        MessageLogEvent.addMessage("WELBEDEXWMS9 Adaptor Properties", "Adaptor properties loaded.", "", MessageLogEvent.DEBUG);
                        return true;

                    }
                    catch (InvalidCastException e)
                    {
                        // After logging, control leaves the try and reaches the final return
                        // false, keeping the earlier properties.
                        MessageLogEvent.addMessage("WELBEDEXWMS9 Adaptor Properties", "An error has occurred whilst trying to load in the adaptor properties.", e.Message, MessageLogEvent.ERROR_SEVERE);
                    }

                }
                else
                {
                    MessageLogEvent.addMessage("WELBEDEXWMS9 Adaptor Properties", "An error has occurred whilst trying to load in the adaptor properties.", "The adaptor properties could not be found most likely due to a installation or upgrade issue.", MessageLogEvent.ERROR_SEVERE);
                    return false;
                }
            }
            else
                MessageLogEvent.addMessage("WELBEDEXWMS9 Adaptor Properties", "An error has occurred whilst trying to load in the adaptor properties.", results.message, MessageLogEvent.ERROR_SEVERE);

            // Reached when the query fails or a column fails to convert; the row-count branch
            // returns on its own.
            return false;

        }
    }
}
