/*
 * Keeps one adaptor's settings as name/value strings read from the local database.
 * loadAdaptorProperties queries the SAPB185 properties row joined to its connector adaptor, copies
 * twelve columns into a fresh dictionary, and swaps it in only when every column reads cleanly,
 * logging each outcome. getAdaptorProperty then serves lookups from whichever dictionary is
 * current, so callers should load before they read.
 */
using ConnectorLibrary;
using System;
using System.Collections.Generic;

namespace AdaptorSAPB185
{
    /// <summary>
    /// This class holds the adaptor properties specific to this adaptor.
    /// </summary>
    public class AdaptorPropertiesSAPB185
    {
        #region properties

        /// <summary>
        /// Starts empty, so every lookup returns an empty string until a load succeeds; a failed
        /// load leaves the previous contents in place.
        /// </summary>
        Dictionary<string, string> properties = new Dictionary<string, string>();

        #endregion
        #region "Get and Setters"

        /// <summary>
        /// Returns the value of the named adaptor property, or an empty string if it is not set.
        /// </summary>
        public string getAdaptorProperty(string propertyName)
        {
            // A missing or misspelled name falls back to an empty string rather than throwing, so
            // callers cannot tell an unset property from one stored as empty.
            if (this.properties.ContainsKey(propertyName))
            {
                return this.properties[propertyName];
            }
            else
                return "";
        }

        /// <summary>
        /// This method loads up the adaptor properties that have been saved in the local database
        /// </summary>
        public bool loadAdaptorProperties(int connectorAdaptorID)
        {
            // The id is appended straight into the query text. Because of the inner join, an
            // adaptor id with no matching connector_adaptor row yields zero rows.
            string sql = "SELECT `OrdersImportAutomatically`, `DataSourceURI`, `DataSourceSchema`, `DataSourceUserID`, `DataSourcePassword`, `DataSourceType`, `SAPB1UserName`, `SAPB1Password`, `SAPB1CompanyName`,`SendOrderEmail`,`OrderFieldPONumberPrefix`,`OrderFieldInstructions` FROM adaptor_properties_SAPB185 INNER JOIN connector_adaptor ON (connector_adaptor.connectorAdaptor_id = adaptor_properties_SAPB185.connectorAdaptor_id) WHERE connector_adaptor.ConnectorAdaptor_id = "+connectorAdaptorID;
            MessageLogEvent.addMessage("SAPB185 Connector Properties", "Attempting to get connector properties for local database.", sql, MessageLogEvent.DEBUG);
            dbResult dbResults = LocalDatabaseConnector.executeQuery(sql, ConnectorHostConfig.localDataSourceLocation);

            // Built apart from the live dictionary so that a cast failure part-way through never
            // leaves a half-filled set.
            Dictionary<string, string> newProperties = new Dictionary<string, string>();

            if (dbResults.result)
            {
                // Zero rows and duplicate rows are both treated as a missing configuration and
                // logged as severe.
                if (dbResults.resultSet.Rows.Count == 1)
                {
                    try
                    {
                        // Doubled backslashes are collapsed, so a stored value of a\\b becomes
                        // a\b. Only this column, DataSourceURI and SendOrderEmail get this
                        // treatment.
                        newProperties.Add("OrdersImportAutomatically", ((string)dbResults.resultSet.Rows[0]["OrdersImportAutomatically"]).Replace(@"\\",@"\"));
                        newProperties.Add("DataSourceURI", ((string)dbResults.resultSet.Rows[0]["DataSourceURI"]).Replace(@"\\", @"\"));
                        // A NULL column comes back as DBNull, whose cast to string throws
                        // InvalidCastException, which is handled in the catch below.
                        newProperties.Add("DataSourceSchema", (string)dbResults.resultSet.Rows[0]["DataSourceSchema"]);
                        newProperties.Add("DataSourceUserID", (string)dbResults.resultSet.Rows[0]["DataSourceUserID"]);
                        newProperties.Add("DataSourcePassword", (string)dbResults.resultSet.Rows[0]["DataSourcePassword"]);
                        newProperties.Add("DataSourceType", (string)dbResults.resultSet.Rows[0]["DataSourceType"]);
                        newProperties.Add("SAPB1UserName", (string)dbResults.resultSet.Rows[0]["SAPB1UserName"]);
                        newProperties.Add("SAPB1Password", (string)dbResults.resultSet.Rows[0]["SAPB1Password"]);
                        newProperties.Add("SAPB1CompanyName", (string)dbResults.resultSet.Rows[0]["SAPB1CompanyName"]);
                        newProperties.Add("SendOrderEmail", ((string)dbResults.resultSet.Rows[0]["SendOrderEmail"]).Replace(@"\\", @"\"));
                        newProperties.Add("OrderFieldPONumberPrefix", (string)dbResults.resultSet.Rows[0]["OrderFieldPONumberPrefix"]);
                        newProperties.Add("OrderFieldInstructions", (string)dbResults.resultSet.Rows[0]["OrderFieldInstructions"]);
                        
                        // The whole dictionary is replaced in one assignment, only after all
                        // twelve keys have been added.
                        this.properties = newProperties;
                        MessageLogEvent.addMessage("SAPB185 Connector Properties", "Connector properties loaded.", "", MessageLogEvent.DEBUG);
                        return true;
                    }
                    catch (InvalidCastException exInvCast)
                    {
                        // After this log entry the method falls through to return false, and the
                        // old properties are kept.
                        MessageLogEvent.addMessage("SAPB185 Connector Properties", "An error has occurred whilst trying to load in the connector credentials.", exInvCast.Message, MessageLogEvent.ERROR_SEVERE);
                    }
                }
                else
                {
                    MessageLogEvent.addMessage("SAPB185 Connector Properties", "An error has occurred whilst trying to load in the connector credentials.", "The connector credentials could not be found most likely due to a installation or upgrade issue.", MessageLogEvent.ERROR_SEVERE);
                }
            }
            else
            {
                MessageLogEvent.addMessage("SAPB185 Connector Properties", "An error has occurred whilst trying to load in the connector credentials.", dbResults.message, MessageLogEvent.ERROR_SEVERE);
            }

            // Reached on a query failure, a wrong row count or a cast error.
            return false;
        }

        #endregion
    }
}
