/*
 * Loads the settings row for one connector adaptor ID from the local database into a
 * name-to-string map, which getAdaptorProperty then reads. loadAdaptorProperties has to succeed
 * before lookups return anything but empty strings. Every failure is logged and returns false. The
 * new map only replaces the old one once all fourteen columns have been read, so a failed reload
 * keeps the earlier values.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using ConnectorLibrary;

namespace AdaptorAttache7
{
    public class AdaptorPropertiesAttache7
    {
        /// <summary>
        /// Replaced as a whole only on a fully successful load, and never edited key by key, so
        /// readers see either the old set or the complete new set.
        /// </summary>
        private Dictionary<string, string> properties = new Dictionary<string, string>();

        public AdaptorPropertiesAttache7()
        {
        }

        /// <summary>
        /// An unknown name, or any name before a successful load, gives an empty string, so callers
        /// can't tell a missing setting from one stored as empty.
        /// </summary>
        public string getAdaptorProperty(string propertyName)
        {
            if (properties.ContainsKey(propertyName))
            {
                return properties[propertyName];
            }
            else
            {
                return "";
            }
        }

        public bool loadAdaptorProperties(int connectorAdaptorID)
        {
            // The inner join means a row comes back only if a matching connector_adaptor record
            // also exists for the ID.
            string query = "SELECT `OrdersImportAutomatically`, `DataSourceName`,`FolderPathKFIImport`,`FlagSpecialPricedProducts`,`SpecialPricedProductFlagID`,`PreferredProductsContractLabel`,`EmailInvalidAccount`,`SendOrderEmail`, `UseProductCustomField`, `ProductCustomFieldID`, `SupplierAccountEnquiryPOSetTextLinesInInstructions`, `DataTableNamePrefix`, `DataSourceUserID`, `DataSourceUserPassword` FROM adaptor_properties_Attache7 INNER JOIN connector_adaptor ON (connector_adaptor.connectorAdaptor_id = adaptor_properties_Attache7.connectorAdaptor_id) WHERE connector_adaptor.ConnectorAdaptor_id = " + connectorAdaptorID;
            MessageLogEvent.addMessage("Attache7 Connector Properties", "Attempting to get connector properties for local database.", query, MessageLogEvent.DEBUG);
            dbResult result = LocalDatabaseConnector.executeQuery(query, ConnectorHostConfig.localDataSourceLocation);

            // Filled in a local map first, so a cast failure partway through leaves the existing
            // properties untouched.
            Dictionary<string, string> dict = new Dictionary<string, string>();
            if (result.result)
            {
                // Exactly one row is accepted; zero rows and several rows both fall through to the
                // error log and return false.
                if (result.resultSet.Rows.Count == 1)
                {
                    try
                    {
                        // Each column is cast straight to string, so a DBNull or non-string value
                        // throws InvalidCastException and reaches the catch below. Replace
                        // collapses doubled backslashes, for example a stored C:\\data becomes
                        // C:\data.
                        dict.Add("OrdersImportAutomatically", ((string)result.resultSet.Rows[0]["OrdersImportAutomatically"]).Replace("\\\\", "\\"));
                        dict.Add("DataSourceName", ((string)result.resultSet.Rows[0]["DataSourceName"]).Replace("\\\\", "\\"));
                        dict.Add("FolderPathKFIImport", (string)result.resultSet.Rows[0]["FolderPathKFIImport"]);
                        dict.Add("FlagSpecialPricedProducts", ((string)result.resultSet.Rows[0]["FlagSpecialPricedProducts"]).Replace("\\\\", "\\"));
                        dict.Add("SpecialPricedProductFlagID", ((string)result.resultSet.Rows[0]["SpecialPricedProductFlagID"]).Replace("\\\\", "\\"));
                        dict.Add("PreferredProductsContractLabel", ((string)result.resultSet.Rows[0]["PreferredProductsContractLabel"]).Replace("\\\\", "\\"));
                        dict.Add("EmailInvalidAccount", ((string)result.resultSet.Rows[0]["EmailInvalidAccount"]).Replace("\\\\", "\\"));
                        dict.Add("SendOrderEmail", ((string)result.resultSet.Rows[0]["SendOrderEmail"]).Replace("\\\\", "\\"));
                        dict.Add("UseProductCustomField", ((string)result.resultSet.Rows[0]["UseProductCustomField"]).Replace("\\\\", "\\"));
                        // This column is converted as a number and turned back into text, so a
                        // numeric column type is accepted; a stored 12 becomes "12".
                        dict.Add("ProductCustomFieldID", Convert.ToInt32(result.resultSet.Rows[0]["ProductCustomFieldID"]).ToString().Replace("\\\\", "\\"));
                        dict.Add("SupplierAccountEnquiryPOSetTextLinesInInstructions", ((string)result.resultSet.Rows[0]["SupplierAccountEnquiryPOSetTextLinesInInstructions"]).Replace("\\\\", "\\"));
                        dict.Add("DataTableNamePrefix", ((string)result.resultSet.Rows[0]["DataTableNamePrefix"]).Replace("\\\\", "\\"));
                        dict.Add("DataSourceUserID", ((string)result.resultSet.Rows[0]["DataSourceUserID"]).Replace("\\\\", "\\"));
                        dict.Add("DataSourceUserPassword", ((string)result.resultSet.Rows[0]["DataSourceUserPassword"]).Replace("\\\\", "\\"));
                        properties = dict;
                        MessageLogEvent.addMessage("Attache7 Connector Properties", "Connector properties loaded.", "", MessageLogEvent.DEBUG);
                        return true;
                    }
                    catch (InvalidCastException e)
                    {
                        MessageLogEvent.addMessage("Attache7 Connector Properties", "An error has occurred whilst trying to load in the connector credentials.", e.Message, MessageLogEvent.ERROR_SEVERE);
                    }
                }
                else
                {
                    MessageLogEvent.addMessage("Attache7 Connector Properties", "An error has occurred whilst trying to load in the connector credentials.", "The connector credentials could not be found most likely due to a installation or upgrade issue.", MessageLogEvent.ERROR_SEVERE);
                }
            }
            else
            {
                MessageLogEvent.addMessage("Attache7 Connector Properties", "An error has occurred whilst trying to load in the connector credentials.", result.message, MessageLogEvent.ERROR_SEVERE);
            }
            // The query-failure, wrong-row-count and cast-failure paths all end here.
            return false;
        }
    }
}
