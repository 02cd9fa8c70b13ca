/*
 * Loads the per-adaptor settings of the Generic1 adaptor from the local connector database by
 * reading one row of adaptor_properties_Generic1 joined to connector_adaptor by adaptor id. An
 * instance calls loadAdaptorProperties, which fills its private name-to-value map on success, and
 * then serves single values through getAdaptorProperty. The static getAdaptorProperties runs a
 * similar query against a database file the caller names, without touching any instance. It hands
 * the values back through an out dictionary and reports problems in the returned dbResult's
 * message. Both paths accept exactly one matching row and treat zero or several rows as an error.
 */
using System;
using System.Collections.Generic;
using ConnectorLibrary;
using Newtonsoft.Json;

namespace AdaptorGeneric1
{
    public class AdaptorPropertiesGeneric1
    {
        /// <summary>
        /// Starts empty and is replaced as a whole by loadAdaptorProperties, so it holds either
        /// nothing or the complete set of six values from the last successful load.
        /// </summary>
        private Dictionary<string, string> properties = new Dictionary<string, string>();

        /// <summary>
        /// Looks up a value stored by loadAdaptorProperties. An unknown name, or any name asked for
        /// before a successful load, yields an empty string rather than null or an exception, so
        /// callers cannot tell a missing setting from one stored as empty.
        /// </summary>
        public string getAdaptorProperty(string propertyName)
        {
            if (this.properties.ContainsKey(propertyName))
            {
                return this.properties[propertyName];
            }
            else
                return "";
        }

        /// <summary>
        /// Returns true only when the query succeeds, exactly one row comes back and all six
        /// columns cast to string. Every failure path logs an ERROR_SEVERE message and returns
        /// false, leaving the previously loaded properties in place.
        /// </summary>
        public bool loadAdaptorProperties(int adaptorID)
        {
            string query = "SELECT `OrdersImportAutomatically`"
                + ",`ProductImageDirectory`"
                + ",`ProductAttachmentDirectory`"
                + ",`SupplierAccountEnquiryPOSetTextLinesInInstructions`"
                + ",`CategoryImageDirectory`"
                + ",`CategoryTreeImageDirectory`"
                + " FROM adaptor_properties_Generic1 "
                + " INNER JOIN connector_adaptor ON (connector_adaptor.connectorAdaptor_id = adaptor_properties_Generic1.connectorAdaptor_id) "
                + " WHERE connector_adaptor.ConnectorAdaptor_id = " + adaptorID + "";
            MessageLogEvent.addMessage("GENERIC1 Adaptor Properties", "Attempting to get adaptor properties for local database.", query, MessageLogEvent.DEBUG);
            dbResult localDataSourceResult = LocalDatabaseConnector.executeQuery(query, ConnectorHostConfig.localDataSourceLocation);
            Dictionary<string, string> adaptorProperties = new Dictionary<string, string>();

            if (localDataSourceResult.result)
            {
                // Zero rows means the adaptor has no property record, and more than one row would
                // leave the choice ambiguous, so both fall to the error branch.
                if (localDataSourceResult.resultSet.Rows.Count == 1)
                {
                    try
                    {
                        // Values are collected in a separate dictionary. A database NULL or
                        // non-text column makes the (string) cast throw InvalidCastException,
                        // which abandons the load before this.properties is replaced.
                        adaptorProperties.Add("OrdersImportAutomatically", (string)localDataSourceResult.resultSet.Rows[0]["OrdersImportAutomatically"]);
                        adaptorProperties.Add("ProductImageDirectory", (string)localDataSourceResult.resultSet.Rows[0]["ProductImageDirectory"]);
                        adaptorProperties.Add("ProductAttachmentDirectory", (string)localDataSourceResult.resultSet.Rows[0]["ProductAttachmentDirectory"]);
                        adaptorProperties.Add("CategoryImageDirectory", (string)localDataSourceResult.resultSet.Rows[0]["CategoryImageDirectory"]);
                        adaptorProperties.Add("CategoryTreeImageDirectory", (string)localDataSourceResult.resultSet.Rows[0]["CategoryTreeImageDirectory"]);
                        adaptorProperties.Add("SupplierAccountEnquiryPOSetTextLinesInInstructions", (string)localDataSourceResult.resultSet.Rows[0]["SupplierAccountEnquiryPOSetTextLinesInInstructions"]);

                        // Assigned only after all six reads succeed, so a failed load never leaves
                        // a half-filled map.
                        this.properties = adaptorProperties;

                        MessageLogEvent.addMessage("GENERIC1 Adaptor Properties", "Adaptor properties loaded.", "", MessageLogEvent.DEBUG);
                        return true;
                    }
                    catch (InvalidCastException e)
                    {
                        MessageLogEvent.addMessage("GENERIC1 Adaptor Properties", "An error has occurred whilst trying to load in the adaptor properties.", e.Message, MessageLogEvent.ERROR_SEVERE);
                    }
                }
                else
                {
                    MessageLogEvent.addMessage("GENERIC1 Adaptor Properties", "An error has occurred whilst trying to load in the adaptor properties.", "The adaptor properties could not be found most likely due to a installation or upgrade issue.", MessageLogEvent.ERROR_SEVERE);
                }
            }
            else
            {
                MessageLogEvent.addMessage("GENERIC1 Adaptor Properties", "An error has occurred whilst trying to load in the adaptor properties.", localDataSourceResult.message, MessageLogEvent.ERROR_SEVERE);
            }

            return false;
        }

        /// <summary>
        /// Unlike loadAdaptorProperties, this reads five columns from the database file the caller
        /// names, leaving out OrdersImportAutomatically, and stores nothing on the class.
        /// </summary>
        public static dbResult getAdaptorProperties(string connectorDatabaseFile, int adaptorID, out Dictionary<string, string> adaptorProperties)
        {
            // Created before the query so the out parameter is never null, even when the query
            // fails.
            adaptorProperties = new Dictionary<string, string>();

            string query = "SELECT `ProductImageDirectory`"
                + ",`ProductAttachmentDirectory`"
                + ",`SupplierAccountEnquiryPOSetTextLinesInInstructions`"
                + ",`CategoryImageDirectory`"
                + ",`CategoryTreeImageDirectory`"
                + " FROM adaptor_properties_Generic1 "
                + " INNER JOIN connector_adaptor ON (connector_adaptor.connectorAdaptor_id = adaptor_properties_Generic1.connectorAdaptor_id) "
                + " WHERE connector_adaptor.ConnectorAdaptor_id = " + adaptorID + "";

            dbResult localDataSourceResult = LocalDatabaseConnector.executeQuery(query, connectorDatabaseFile);
            Dictionary<string, string> props = new Dictionary<string, string>();

            if (localDataSourceResult.result)
            {
                if (localDataSourceResult.resultSet.Rows.Count == 1)
                {
                    try
                    {
                        // If a later column fails its cast, the entries added before it stay in
                        // adaptorProperties, so the caller may receive a partial dictionary
                        // alongside the error message.
                        adaptorProperties.Add("ProductImageDirectory", (string)localDataSourceResult.resultSet.Rows[0]["ProductImageDirectory"]);
                        adaptorProperties.Add("ProductAttachmentDirectory", (string)localDataSourceResult.resultSet.Rows[0]["ProductAttachmentDirectory"]);
                        adaptorProperties.Add("CategoryImageDirectory", (string)localDataSourceResult.resultSet.Rows[0]["CategoryImageDirectory"]);
                        adaptorProperties.Add("CategoryTreeImageDirectory", (string)localDataSourceResult.resultSet.Rows[0]["CategoryTreeImageDirectory"]);
                        adaptorProperties.Add("SupplierAccountEnquiryPOSetTextLinesInInstructions", (string)localDataSourceResult.resultSet.Rows[0]["SupplierAccountEnquiryPOSetTextLinesInInstructions"]);
                    }
                    catch (InvalidCastException e)
                    {
                        // Errors here only rewrite message, and result keeps the value the query
                        // produced. For a bad cast or a wrong row count it is therefore still
                        // true, and only the message text carries the error.
                        localDataSourceResult.message = "An error has occurred whilst trying to obtain in the adaptor properties. Error: " + e.Message;
                    }
                }
                else
                {
                    localDataSourceResult.message = "An error has occurred whilst trying to obtain in the adaptor properties. Error: The adaptor properties could not be found most likely due to a installation or upgrade issue.";
                }
            }
            else
            {
                // Prefixes the query's own error text so the caller sees both the context and the
                // database reason.
                localDataSourceResult.message = "An error has occurred whilst trying to obtain in the adaptor properties. Error: " + localDataSourceResult.message;
            }

            return localDataSourceResult;
        }

    }
}
