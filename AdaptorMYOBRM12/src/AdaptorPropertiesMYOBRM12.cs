/*
 * Loads one row of adaptor settings for a connector adaptor ID from the local database into a
 * string dictionary and answers lookups from it. getAdaptorProperty returns only empty strings
 * until loadAdaptorProperties has succeeded. A failed load logs an error and keeps whatever set
 * was loaded before. Every loaded value has doubled backslashes collapsed to single ones.
 */
using System;
using System.Collections.Generic;
using ConnectorLibrary;

namespace AdaptorMYOBRM12
{
    public class AdaptorPropertiesMYOBRM12
    {
        /// <summary>
        /// Holds the last set that loaded in full; a load replaces it as a whole and never merges
        /// into it.
        /// </summary>
        private Dictionary<string, string> properties = new Dictionary<string, string>();

        /// <summary>
        /// Returns "" both for an unknown key and before any load, so callers cannot tell a missing
        /// setting from an empty one.
        /// </summary>
        public String getAdaptorProperty(string propertyName)
        {
            if (properties.ContainsKey(propertyName))
            {
                return properties[propertyName];
            }
            else return "";
        }

        public bool loadAdaptorProperties(int connectorAdaptorID)
        {
            // The ID is an int and goes into the query unquoted. The inner join means a properties
            // row with no matching connector_adaptor row is not found.
            string query = "SELECT " +
                "`OrdersImportAutomatically`," +
              
                "`DataSourceName`, " +
                "`DataSourceUser`, " +
                "`DataSourcePass`," +
                "`UseOrderProductItemIDForBarcode`," +
                "`UseCategoryIDForName`," +
                "`AssignParentCategoryID`,"+
                "`SendOrderEmail` " +
              
                "FROM adaptor_properties_MYOBRM12 " +
                "INNER JOIN connector_adaptor ON (connector_adaptor.connectorAdaptor_id = adaptor_properties_MYOBRM12.connectorAdaptor_id) " +
                "WHERE connector_adaptor.ConnectorAdaptor_id = " + connectorAdaptorID;

            MessageLogEvent.addMessage("MYOBRM12 Connector Properties", "Attempting to get connector properties for local database.", query, MessageLogEvent.DEBUG);

            dbResult databaseResult = LocalDatabaseConnector.executeQuery(query, ConnectorHostConfig.localDataSourceLocation);

            // This local dictionary hides the field and is filled first, so a cast failure partway
            // through leaves the field untouched.
            Dictionary<string, string> properties = new Dictionary<string, string>();

            if (databaseResult.result == true)
            {
                // Zero rows or more than one row both count as failure and return false.
                if (databaseResult.resultSet.Rows.Count == 1)//there should only be one row
                {
                    try
                    {
                        // The literal "\\\\" is two backslashes, so a stored value like a\\b
                        // becomes a\b. The cast throws InvalidCastException if the column is
                        // DBNull or not a string.
                        properties.Add("OrdersImportAutomatically", ((String)databaseResult.resultSet.Rows[0]["OrdersImportAutomatically"]).Replace("\\\\", "\\"));
                        properties.Add("DataSourceName", ((String)databaseResult.resultSet.Rows[0]["DataSourceName"]).Replace("\\\\", "\\")); 
                        properties.Add("DataSourceUser", ((String)databaseResult.resultSet.Rows[0]["DataSourceUser"]).Replace("\\\\", "\\"));
                        properties.Add("DataSourcePass", ((String)databaseResult.resultSet.Rows[0]["DataSourcePass"]).Replace("\\\\", "\\"));
                        properties.Add("UseOrderProductItemIDForBarcode", ((String)databaseResult.resultSet.Rows[0]["UseOrderProductItemIDForBarcode"]).Replace("\\\\", "\\"));
                        properties.Add("UseCategoryIDForName", ((String)databaseResult.resultSet.Rows[0]["UseCategoryIDForName"]).Replace("\\\\", "\\"));
                        properties.Add("AssignParentCategoryID", ((String)databaseResult.resultSet.Rows[0]["AssignParentCategoryID"]).Replace("\\\\", "\\"));
                        properties.Add("SendOrderEmail", ((String)databaseResult.resultSet.Rows[0]["SendOrderEmail"]).Replace("\\\\", "\\"));
                      
                        // The swap happens only after all eight keys have been added.
                        this.properties = properties;

                        MessageLogEvent.addMessage("MYOBRM12 Connector Properties", "Connector properties loaded.", "", MessageLogEvent.DEBUG);

                        return true;
                    }
                    catch (InvalidCastException e)
                    {
                        // Only cast failures are caught here; any other exception from reading the
                        // row passes to the caller.
                        MessageLogEvent.addMessage("MYOBRM12 Connector Properties", "An error has occurred whilst trying to load in the connector credentials.", e.Message, MessageLogEvent.ERROR_SEVERE);
                    }
                }
                else
                {
                    MessageLogEvent.addMessage("MYOBRM12 Connector Properties", "An error has occurred whilst trying to load in the connector credentials.", "The connector credentials could not be found most likely due to a installation or upgrade issue.", MessageLogEvent.ERROR_SEVERE);
                }
            }
            else
            {
                MessageLogEvent.addMessage("MYOBRM12 Connector Properties", "An error has occurred whilst trying to load in the connector credentials.", databaseResult.message, MessageLogEvent.ERROR_SEVERE);
            }
            // Reached on every failure path, each of which has already logged its reason.
            return false;
        }
    }
}
