/*
 * Loads one adaptor's configuration row from the local connector database into a string
 * dictionary, then serves lookups from it. getAdaptorProperty returns "" for every name until
 * loadAdaptorProperties succeeds. A failed load logs the reason, returns false and keeps whatever
 * properties were loaded before.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;

using ConnectorLibrary;

namespace AdaptorMYOBEXO86
{
    public class AdaptorPropertiesMYOBEXO86
    {
        //Properties dictionary
        private Dictionary<string, string> properties = new Dictionary<string, string>();

        /// <summary>
        /// A missing name gives "", so callers cannot tell an absent property from one stored as an
        /// empty string.
        /// </summary>
        public String getAdaptorProperty(String propertyName)
        {
            if (properties.ContainsKey(propertyName))
            {
                return properties[propertyName];
            }
            else return "";
        }

        /// <summary>
        /// The integer ID is appended to the SQL text; the query must return exactly one row for
        /// the load to succeed.
        /// </summary>
        public bool loadAdaptorProperties(int connectorAdaptorID)
        {
            string databaseQuery = @"SELECT 
                    `OosURI`, 
                    `OosNetworkPort`, 
                    `OosAdminUserLoginID`, 
                    `OosAdminUserPassword`, 
                    `OrdersImportAutomatically`,
                    `DataSourceURI`,
                    `DataSourceSchema`,
                    `DataSourceUserID`,
                    `DataSourcePassword`,
                    `ProductImageExportDirectory`,
                    `ProductAttachmentExportDirectory`,
                    `SalesOrderProductCalculateDiscount`,
                    `SalesOrderDispatchFieldFormat`,
                    `SalesOrderCustomImport`,
                    `SalesOrderImportDueDays`,
                    `SalesOrderImportShowIncTax`,
                    `SalesOrderImportProductIncTaxField`,
                    `SalesOrderImportApplyPayments`,
                    `SalesOrderImportPaymentGLCode`,
                    `SalesOrderImportPaymentStaffNumber`,
                    `SalesOrderImportPaymentNumberProprietary`,
                    `SalesOrderImportPaymentNumberCreditCard`
                FROM adaptor_properties_MYOBEXO86
                INNER JOIN connector_adaptor ON (connector_adaptor.connectorAdaptor_id = adaptor_properties_MYOBEXO86.connectorAdaptor_id)
                WHERE connector_adaptor.ConnectorAdaptor_id = " + connectorAdaptorID;

            // The full query text is logged at debug level before it runs.
            MessageLogEvent.addMessage("MYOBEXO86 Connector Properties", "Attempting to get connector properties for local database.",
                databaseQuery, MessageLogEvent.DEBUG);

            dbResult localDbResult = LocalDatabaseConnector.executeQuery(databaseQuery, ConnectorHostConfig.localDataSourceLocation);

            // A fresh dictionary is filled and swapped in only after every value is added, so a
            // half-loaded set is never visible.
            Dictionary<string, string> dictionary = new Dictionary<string, string>();

            if (localDbResult.result)
            {
                // Zero rows, or more than one, count as a missing configuration.
                if (localDbResult.resultSet.Rows.Count == 1)
                {
                    //Load in the data from the database into the Adaptor object
                    try
                    {
                        // Casting a null column (DBNull) to string throws InvalidCastException,
                        // which the catch below turns into a logged error.
                        dictionary.Add("OrdersImportAutomatically", (string)localDbResult.resultSet.Rows[0]["OrdersImportAutomatically"]);
                        
                        dictionary.Add("DataSourceURI", (string)localDbResult.resultSet.Rows[0]["DataSourceURI"]);
                        dictionary.Add("DataSourceSchema", (string)localDbResult.resultSet.Rows[0]["DataSourceSchema"]);
                        dictionary.Add("DataSourceUserID", (string)localDbResult.resultSet.Rows[0]["DataSourceUserID"]);
                        dictionary.Add("DataSourcePassword", (string)localDbResult.resultSet.Rows[0]["DataSourcePassword"]);
                        dictionary.Add("ProductImageExportDirectory", (string)localDbResult.resultSet.Rows[0]["ProductImageExportDirectory"]);
                        dictionary.Add("ProductAttachmentExportDirectory", (string)localDbResult.resultSet.Rows[0]["ProductAttachmentExportDirectory"]);
                        dictionary.Add("SalesOrderProductCalculateDiscount", (string)localDbResult.resultSet.Rows[0]["SalesOrderProductCalculateDiscount"]);
                        dictionary.Add("SalesOrderDispatchFieldFormat", (string)localDbResult.resultSet.Rows[0]["SalesOrderDispatchFieldFormat"]);
                        dictionary.Add("SalesOrderCustomImport", (string)localDbResult.resultSet.Rows[0]["SalesOrderCustomImport"]);
                        // The due-days column is numeric, so it is converted to an integer and
                        // stored as text; a null value also throws InvalidCastException.
                        dictionary.Add("SalesOrderImportDueDays", Convert.ToInt32(localDbResult.resultSet.Rows[0]["SalesOrderImportDueDays"]).ToString());
                        dictionary.Add("SalesOrderImportShowIncTax", (string)localDbResult.resultSet.Rows[0]["SalesOrderImportShowIncTax"]);
                        dictionary.Add("SalesOrderImportProductIncTaxField", (string)localDbResult.resultSet.Rows[0]["SalesOrderImportProductIncTaxField"]);
                        dictionary.Add("SalesOrderImportApplyPayments", (string)localDbResult.resultSet.Rows[0]["SalesOrderImportApplyPayments"]);
                        dictionary.Add("SalesOrderImportPaymentGLCode", (string)localDbResult.resultSet.Rows[0]["SalesOrderImportPaymentGLCode"]);
                        dictionary.Add("SalesOrderImportPaymentStaffNumber", (string)localDbResult.resultSet.Rows[0]["SalesOrderImportPaymentStaffNumber"]);
                        dictionary.Add("SalesOrderImportPaymentNumberProprietary", (string)localDbResult.resultSet.Rows[0]["SalesOrderImportPaymentNumberProprietary"]);
                        dictionary.Add("SalesOrderImportPaymentNumberCreditCard", (string)localDbResult.resultSet.Rows[0]["SalesOrderImportPaymentNumberCreditCard"]);
                        

                        properties = dictionary;
                        MessageLogEvent.addMessage("MYOBEXO86 Connector Properties", "Connector properties loaded.",
                            "", MessageLogEvent.DEBUG);
                        return true;
                    }
                    catch (InvalidCastException e)
                    {
                        // Only InvalidCastException is caught; any other exception leaves this
                        // method.
                        MessageLogEvent.addMessage("MYOBEXO86 Connector Properties", "An error has occurred whilst trying to load in the connector credentials.",
                            e.Message, MessageLogEvent.ERROR_SEVERE);
                    }
                }
                else
                {
                    MessageLogEvent.addMessage("MYOBEXO86 Connector Properties", "An error has occurred whilst trying to load in the connector credentials.",
                    "The connector credentials could not be found most likely due to a installation or upgrade issue.", MessageLogEvent.ERROR_SEVERE);
                }
            }
            else
            {
                MessageLogEvent.addMessage("MYOBEXO86 Connector Properties", "An error has occurred whilst trying to load in the connector credentials.",
                    localDbResult.message, MessageLogEvent.ERROR_SEVERE);
            }

            // Every failure path ends here after logging.
            return false;
        }

    }
}
