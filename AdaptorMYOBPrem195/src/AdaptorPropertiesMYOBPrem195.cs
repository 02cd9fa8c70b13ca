/*
 * Loads one row of per-connector settings for this adaptor from the local database into an
 * in-memory string map, and answers lookups from that map. loadAdaptorProperties must run first.
 * It joins the adaptor properties table to the connector adaptor table for one connector adaptor
 * ID and turns each column into a string. The stored map is replaced only once every column has
 * been added. getAdaptorProperty then reads that shared map, and returns an empty string for
 * unknown names or when no load has succeeded. Progress and failures go to MessageLogEvent instead
 * of being thrown.
 */
using ConnectorLibrary;
using System;
using System.Collections.Generic;

namespace AdaptorMYOBPrem195
{
    public class AdaptorPropertiesMYOBPrem195
    {

        /// <summary>
        /// Starts empty, so lookups made before a successful load return an empty string instead of
        /// failing. loadAdaptorProperties replaces it as a whole and never merges into it.
        /// </summary>
        private Dictionary<string, string> properties = new Dictionary<string, string>();

        /// <summary>
        /// Provides access to the adapter properties that are loaded
        /// </summary>
        /// <param name="propertyName">The adaptor property you want to find</param>
        /// <value>
        /// The default value will be an empty string if not found or 
        /// the value associated with the defined property
        /// </value>
        public string getAdaptorProperty(string propertyName)
        {

            // The ContainsKey check avoids the KeyNotFoundException the indexer would throw.
            // Callers cannot tell a missing property from one stored as an empty string.
            if (properties.ContainsKey(propertyName))
            {
                return properties[propertyName];
            }
            return "";

        }

        /// <summary>
        /// Returns true only when the query succeeds, returns exactly one row and every column
        /// converts. Each other path logs a severe error and returns false, and the previously
        /// loaded properties stay as they were.
        /// </summary>
        public bool loadAdaptorProperties(int connectorAdaptorID)
        {

            // SendOrderEmail is qualified and aliased because it is read from connector_adaptor.
            // Every column named here must match a key read below. The ID is an int, so only its
            // decimal digits are appended, for example 7 gives "ConnectorAdaptor_id = 7".
            string loadPropertiesQuery = "SELECT `OrdersImportAutomatically`,`DataSourceName`,`DepositGLAccount`,`MultiWareHouseOn`,`OrderWarehouseLocation`,`OrderCategory`,`OrderDeliveryStatus`,`UseWebProductDesc`,`OrdersDisplayTaxInclusive`, `InstallDirectory`, connector_adaptor.`SendOrderEmail` AS SendOrderEmail,`DataSourceNameWrite`,`SetPaymentTerms`,`PaymentTermsRule`,`PaymentTermsDiscountDays`,`PaymentTermsDueDays`,`PaymentTermsEarlyDiscount`,`PaymentTermsLateCharge`,`OrderDescriptionPrefix`,`GetProductPOArrivalDates`,`ProductPOArrivalFromDateTime`,`ProductPOArrivalWebField`,`ProductPOArrivalDateDelimiter`,`SalesOrderSetLocation`,`AccountEnquiryInvoiceDescPrefix`,`SalesOrderSalesRepPrefix`,`SalesOrderSalesRepCommentShow`,`SalesOrderEcommerceUserPrefix`,`SalesOrderEcommerceUserCommentShow`,`SalesOrderImportSaleStatus`,`OrderDeliveryAddressOrgNameLineNumber`,`RecordCommentItemNumber`, `OrderDeliveryAddressContactPrefix`,`OrderLineTextProductCode`,`SalesOrderCustomerIDField` FROM adaptor_properties_MYOBPrem195 INNER JOIN connector_adaptor ON (connector_adaptor.connectorAdaptor_id = adaptor_properties_MYOBPrem195.connectorAdaptor_id) WHERE connector_adaptor.ConnectorAdaptor_id = " + connectorAdaptorID;

            MessageLogEvent.addMessage("MYOBPrem195 Connector Properties", "Attempting to get connector properties for local database.", loadPropertiesQuery, MessageLogEvent.DEBUG);

            // The returned dbResult carries a success flag, the rows in resultSet, and an error
            // text in message, which the branches below use.
            dbResult result = LocalDatabaseConnector.executeQuery(loadPropertiesQuery, ConnectorHostConfig.localDataSourceLocation);

            // Collected in a local map, so a failure partway through the column reads leaves
            // this.properties unchanged.
            Dictionary<string, string> propertiesResult = new Dictionary<string, string>();

            // Determine if the query works properly, if it does, load the properties in as an array
            if (result.result)
            {

                // Check to see that exactly one record was loaded
                if (result.resultSet.Rows.Count == 1)
                {

                    // Check to see we can properly address the properties
                    try
                    {
                        // The first twelve text columns have each pair of backslash characters
                        // collapsed to one. For example, a stored C:\\MYOB (two backslashes)
                        // becomes C:\MYOB. A direct string cast of a NULL column (DBNull) throws
                        // InvalidCastException, which the catch below handles.
                        propertiesResult.Add("OrdersImportAutomatically", ((string)result.resultSet.Rows[0]["OrdersImportAutomatically"]).Replace("\\\\", "\\"));
                        propertiesResult.Add("DataSourceName", ((string)result.resultSet.Rows[0]["DataSourceName"]).Replace("\\\\", "\\"));
                        propertiesResult.Add("DataSourceNameWrite", ((string)result.resultSet.Rows[0]["DataSourceNameWrite"]).Replace("\\\\", "\\"));
                        propertiesResult.Add("DepositGLAccount", ((string)result.resultSet.Rows[0]["DepositGLAccount"]).Replace("\\\\", "\\"));
                        propertiesResult.Add("MultiWareHouseOn", ((string)result.resultSet.Rows[0]["MultiWareHouseOn"]).Replace("\\\\", "\\"));
                        propertiesResult.Add("OrderWarehouseLocation", ((string)result.resultSet.Rows[0]["OrderWarehouseLocation"]).Replace("\\\\", "\\"));
                        propertiesResult.Add("OrderCategory", ((string)result.resultSet.Rows[0]["OrderCategory"]).Replace("\\\\", "\\"));
                        propertiesResult.Add("OrderDeliveryStatus", ((string)result.resultSet.Rows[0]["OrderDeliveryStatus"]).Replace("\\\\", "\\"));
                        propertiesResult.Add("UseWebProductDesc", ((string)result.resultSet.Rows[0]["UseWebProductDesc"]).Replace("\\\\", "\\"));
                        propertiesResult.Add("OrdersDisplayTaxInclusive", ((string)result.resultSet.Rows[0]["OrdersDisplayTaxInclusive"]).Replace("\\\\", "\\"));
                        propertiesResult.Add("InstallDirectory", ((string)result.resultSet.Rows[0]["InstallDirectory"]).Replace("\\\\", "\\"));
                        propertiesResult.Add("SendOrderEmail", ((string)result.resultSet.Rows[0]["SendOrderEmail"]).Replace("\\\\", "\\"));
                        // From here on, text columns are stored as read, with no backslash
                        // collapsing.
                        propertiesResult.Add("SetPaymentTerms", ((string)result.resultSet.Rows[0]["SetPaymentTerms"]));
                        // Numeric columns go through Convert and back to a string, so callers must
                        // parse them again. For example, 30 is stored as "30". A NULL here also
                        // raises InvalidCastException.
                        propertiesResult.Add("PaymentTermsRule", (Convert.ToInt32(result.resultSet.Rows[0]["PaymentTermsRule"])).ToString());
                        propertiesResult.Add("PaymentTermsDiscountDays", (Convert.ToInt32(result.resultSet.Rows[0]["PaymentTermsDiscountDays"])).ToString());
                        propertiesResult.Add("PaymentTermsDueDays", (Convert.ToInt32(result.resultSet.Rows[0]["PaymentTermsDueDays"])).ToString());
                        // Decimal ToString uses the current culture, so 2.5 may be written as
                        // "2,5" where the comma is the decimal separator. Readers should parse
                        // with the same culture.
                        propertiesResult.Add("PaymentTermsEarlyDiscount", (Convert.ToDecimal(result.resultSet.Rows[0]["PaymentTermsEarlyDiscount"])).ToString());
                        propertiesResult.Add("PaymentTermsLateCharge", (Convert.ToDecimal(result.resultSet.Rows[0]["PaymentTermsLateCharge"])).ToString());
                        propertiesResult.Add("OrderDescriptionPrefix", ((string)result.resultSet.Rows[0]["OrderDescriptionPrefix"]));
                        propertiesResult.Add("GetProductPOArrivalDates", ((string)result.resultSet.Rows[0]["GetProductPOArrivalDates"]));
                        propertiesResult.Add("ProductPOArrivalFromDateTime", (Convert.ToInt32(result.resultSet.Rows[0]["ProductPOArrivalFromDateTime"])).ToString());
                        propertiesResult.Add("ProductPOArrivalWebField", ((string)result.resultSet.Rows[0]["ProductPOArrivalWebField"]));
                        propertiesResult.Add("ProductPOArrivalDateDelimiter", ((string)result.resultSet.Rows[0]["ProductPOArrivalDateDelimiter"]));
                        propertiesResult.Add("SalesOrderSetLocation", ((string)result.resultSet.Rows[0]["SalesOrderSetLocation"]));
                        propertiesResult.Add("AccountEnquiryInvoiceDescPrefix", ((string)result.resultSet.Rows[0]["AccountEnquiryInvoiceDescPrefix"]));
                        propertiesResult.Add("SalesOrderSalesRepPrefix", ((string)result.resultSet.Rows[0]["SalesOrderSalesRepPrefix"]));
                        propertiesResult.Add("SalesOrderSalesRepCommentShow", ((string)result.resultSet.Rows[0]["SalesOrderSalesRepCommentShow"]));
                        propertiesResult.Add("SalesOrderEcommerceUserPrefix", ((string)result.resultSet.Rows[0]["SalesOrderEcommerceUserPrefix"]));
                        propertiesResult.Add("SalesOrderEcommerceUserCommentShow", ((string)result.resultSet.Rows[0]["SalesOrderEcommerceUserCommentShow"]));
                        propertiesResult.Add("SalesOrderImportSaleStatus", ((string)result.resultSet.Rows[0]["SalesOrderImportSaleStatus"]));
                        // Stored as an integer string, for example 2 becomes "2". Callers convert
                        // it back before using it as a line number.
                        propertiesResult.Add("OrderDeliveryAddressOrgNameLineNumber", (Convert.ToInt32(result.resultSet.Rows[0]["OrderDeliveryAddressOrgNameLineNumber"])).ToString());
                        propertiesResult.Add("RecordCommentItemNumber", ((string)result.resultSet.Rows[0]["RecordCommentItemNumber"]));
                        propertiesResult.Add("OrderDeliveryAddressContactPrefix", ((string)result.resultSet.Rows[0]["OrderDeliveryAddressContactPrefix"]));
                        propertiesResult.Add("OrderLineTextProductCode", ((string)result.resultSet.Rows[0]["OrderLineTextProductCode"]));
                        propertiesResult.Add("SalesOrderCustomerIDField", ((string)result.resultSet.Rows[0]["SalesOrderCustomerIDField"]));

                        // Assigned only after all keys were added, so readers never see a
                        // half-filled map.
                        this.properties = propertiesResult;

                        MessageLogEvent.addMessage("MYOBPrem195 Connector Properties", "Connector properties loaded.", "", MessageLogEvent.DEBUG);

                        return true;

                    }
                    catch (InvalidCastException e)
                    {
                        // Only InvalidCastException is caught here, for example from a NULL
                        // column. Any other exception from Convert leaves the method uncaught.
                        // After logging, control falls through to return false.
                        MessageLogEvent.addMessage("MYOBPrem195 Connector Properties", "An error has occurred whilst trying to load in the connector credentials.", e.Message, MessageLogEvent.ERROR_SEVERE);
                    }
                }
                else
                {
                    // Reached both when no row exists for the ID and when more than one row
                    // matches.
                    MessageLogEvent.addMessage("MYOBPrem195 Connector Properties", "An error has occurred whilst trying to load in the connector credentials.", "The connector credentials could not be found most likely due to a installation or upgrade issue.", MessageLogEvent.ERROR_SEVERE);
                }
            }
            else
            {
                // result.message carries the database error text for the failed query.
                MessageLogEvent.addMessage("MYOBPrem195 Connector Properties", "An error has occurred whilst trying to load in the connector credentials.", result.message, MessageLogEvent.ERROR_SEVERE);
            }

            // The common exit for every failure branch. The previously loaded properties remain in
            // place.
            return false;
        }

    }
}
