using System;
using System.Collections.Generic;
using ConnectorLibrary;
using EcommerceStandardsDocuments;


namespace AdaptorWelbedexWMS9
{
    /// <summary>
    /// This holds the adaptor's settings keyed by column name. Every value is kept as text, numeric
    /// ones included.
    /// </summary>
    public class AdaptorPropertiesWelbedexWMS9
    {
        private Dictionary<string, string> properties = new Dictionary<string, string>();

        /// <summary>
        /// Gets an adaptor property by its name.
        /// </summary>
        /// <param name="propertyName">The property name to get.</param>
        /// <returns>The value stored for the property, or an empty string if not found.</returns>
        public string getAdaptorProperty(string propertyName)
        {
            // A missing name gives an empty string, never null or an exception.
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
            // Exactly one settings row is expected per connector adaptor ID. The selected column
            // names must match the names read below.
            string sqlQuery = "SELECT `OrdersImportAutomatically`,`DataSourceURI`,`DataSourceSchema`,`DataSourceUserID`,`DataSourcePassword`,`WMSAPIURIAddress`,`WMSAPIURIUsername`,`WMSAPIURIPassword`,`ODBCAccountRightDSN`, `SalesOrderDefaultLocation`, `WMSCurrencyCode`,`WMSPaymentMethodCredit`,`WMSPaymentMethodPayPal`,`WMSSalesOrderImportMode`,`GetProductPOArrivalDates`,`ProductPOArrivalFromDateTime`,`ProductPOArrivalESDField`,`ProductPOArrivalDateDelimiter`,`ProductPOArrivalDatesLimit`,`SalesOrderImportRecalculatePricing`,`OrderLineTextProductCode`,`SalesOrderImportShowKitComponents` FROM adaptor_properties_WelbedexWMS9 INNER JOIN connector_adaptor ON (connector_adaptor.connectorAdaptor_id = adaptor_properties_WelbedexWMS9.connectorAdaptor_id) WHERE connector_adaptor.ConnectorAdaptor_id = " + adaptorID;

            MessageLogEvent.addMessage("MYOBEXO86 Connector Properties", "Attempting to get adaptor properties for local database.", sqlQuery, MessageLogEvent.DEBUG);

            dbResult results = LocalDatabaseConnector.executeQuery(sqlQuery, ConnectorHostConfig.localDataSourceLocation);


            // Values are collected in a local dictionary and assigned to the field only after
            // every column was read, so a failed read keeps the earlier properties.
            Dictionary<string, string> adaptorProperties = new Dictionary<string, string>();

            if (results.result)
            {
                // Zero rows and more than one row are both treated as missing properties.
                if (results.resultSet.Rows.Count == 1)
                {
                    try
                    {
                        //Set ESD Required Values.
                        adaptorProperties.Add("OrdersImportAutomatically", (string)results.resultSet.Rows[0]["OrdersImportAutomatically"]);
                        //Set datasource properties.
                        adaptorProperties.Add("DataSourceURI", (string)results.resultSet.Rows[0]["DataSourceURI"]);
                        // A (string) cast throws InvalidCastException for a NULL column (DBNull)
                        // or a non-text value, and the catch below logs it.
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
                        // These two columns are converted to int and back to text. Convert.ToInt32
                        // throws InvalidCastException on DBNull, but an OverflowException or
                        // FormatException is not caught here and reaches the caller.
                        adaptorProperties.Add("ProductPOArrivalFromDateTime", Convert.ToInt32(results.resultSet.Rows[0]["ProductPOArrivalFromDateTime"]).ToString());
                        adaptorProperties.Add("ProductPOArrivalESDField", (string)results.resultSet.Rows[0]["ProductPOArrivalESDField"]);
                        adaptorProperties.Add("ProductPOArrivalDateDelimiter", (string)results.resultSet.Rows[0]["ProductPOArrivalDateDelimiter"]);
                        adaptorProperties.Add("ProductPOArrivalDatesLimit", Convert.ToInt32(results.resultSet.Rows[0]["ProductPOArrivalDatesLimit"]).ToString());
                        adaptorProperties.Add("SalesOrderImportRecalculatePricing", (string)results.resultSet.Rows[0]["SalesOrderImportRecalculatePricing"]);
                        adaptorProperties.Add("OrderLineTextProductCode", (string)results.resultSet.Rows[0]["OrderLineTextProductCode"]);
                        adaptorProperties.Add("SalesOrderImportShowKitComponents", (string)results.resultSet.Rows[0]["SalesOrderImportShowKitComponents"]);

                        this.properties = adaptorProperties;
                        MessageLogEvent.addMessage("WELBEDEXWMS9 Adaptor Properties", "Adaptor properties loaded.", "", MessageLogEvent.DEBUG);
                        return true;

                    }
                    catch (InvalidCastException e)
                    {
                        // After a logged cast failure, execution falls through to the final return
                        // false.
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

            return false;

        }
    }
}
