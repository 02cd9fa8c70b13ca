/*
 * Reads three kinds of setup data (surcharges, payment types and purchasers) from a Microsoft SQL
 * Server database and packs each into its own standard document for export. Each method builds a
 * connection from the data source settings held in the mapping, runs the mapping's prebuilt query,
 * and turns each row with a non-null key into a record. Only fields present in the export field
 * map are copied, each read through its mapped column alias. Connection or setup failures mark the
 * document as an incorrect configuration, and query or read failures mark it as a processing
 * error. Only a complete read sets success and attaches the records and the data field list; the
 * methods share no state and need no call order.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Windows.Forms;
using EcommerceStandardsDocuments;
using ConnectorLibrary;
using Newtonsoft.Json;
using System.Security.Policy;

namespace AdaptorGeneric1
{
    public partial class AdaptorDataSourceTypeMSSQLServer
    {
        #region Setup Data exports

        /// <summary>
        /// Returns a surcharge document whose status and message describe the outcome; exceptions
        /// raised inside the try blocks become a status and message instead of propagating to the
        /// caller.
        /// </summary>
        public static ESDocumentSurcharge getSurcharges(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport)
        {
            // The document starts as an unknown error with message code 5, and that default stays
            // until a later step overwrites it with success or a specific failure.
            ESDocumentSurcharge surcharges = new ESDocumentSurcharge(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Surcharges", 5, "", DATA_SOURCE_INTERNAL_NAME));
            List<ESDRecordSurcharge> rows = new List<ESDRecordSurcharge>();
            ESDRecordSurcharge row = null;
            // Set only after every row has been read and the field list built, and it alone
            // decides whether records are attached and success is set at the end.
            bool begin = false;
            Dictionary<string, string> Configs = new Dictionary<string, string>();
            Dictionary<string, int> columnOrdinals = new Dictionary<string, int>();
            try
            {
                // The cast throws if the mapping holds a different data source type, and the outer
                // catch then reports it as incorrect configuration.
                AdaptorDataSourceMSSQLServer dataSource = (AdaptorDataSourceMSSQLServer)dataExport.adaptorDataSource;
                // The connection uses SQL Server authentication, with the user ID and password
                // taken from the data source settings.
                SqlConnectionStringBuilder stringBuilder = new SqlConnectionStringBuilder();
                stringBuilder.DataSource = dataSource.dataSourceLocation;
                stringBuilder.InitialCatalog = dataSource.dataSourceName;
                stringBuilder.UserID = dataSource.dataSourceUserName;
                stringBuilder.Password = dataSource.dataSourceUserPassword;
                SqlConnection sqlConn = new SqlConnection(stringBuilder.ConnectionString);
                // A failed Open, for example an unreachable server or rejected credentials, falls
                // to the outer catch, so it is reported as configuration (code 3) rather than
                // processing.
                sqlConn.Open();
                try
                {
                    // The query text is used exactly as built in the mapping; nothing is added,
                    // parameterised or filtered here.
                    SqlCommand sqlComm = new SqlCommand(dataExport.builtDataQuery, sqlConn);
                    SqlDataReader sqlReader = sqlComm.ExecuteReader();
                    while (sqlReader.Read())
                    {
                        // Rows whose key column is null are skipped entirely. If keySurchargeID is
                        // not in the field map, no row is ever added, yet the method can still
                        // return success with an empty record array. Reading by an alias that is
                        // not a column of the result throws, and the inner catch reports that as a
                        // processing error.
                        if (dataExport.exportFieldMap.ContainsKey("keySurchargeID") && sqlReader[dataExport.getDataMappingFieldAlias("keySurchargeID")] != System.DBNull.Value)
                        { 
                            row = new ESDRecordSurcharge();
                            // Every value goes through ToString and Trim, so a numeric key 42
                            // becomes "42" and a padded char value "ABC  " becomes "ABC".
                            row.keySurchargeID = sqlReader[dataExport.getDataMappingFieldAlias("keySurchargeID")].ToString().Trim();
                            // Each optional field follows the same rule: it is copied only when it
                            // is mapped and not null, and otherwise keeps the record's default
                            // value.
                            if (dataExport.exportFieldMap.ContainsKey("surchargeCode") && sqlReader[dataExport.getDataMappingFieldAlias("surchargeCode")] != System.DBNull.Value)
                            {
                                row.surchargeCode = sqlReader[dataExport.getDataMappingFieldAlias("surchargeCode")].ToString().Trim();

                            }
                            if (dataExport.exportFieldMap.ContainsKey("surchargeLabel") && sqlReader[dataExport.getDataMappingFieldAlias("surchargeLabel")] != System.DBNull.Value)
                            {
                                row.surchargeLabel = sqlReader[dataExport.getDataMappingFieldAlias("surchargeLabel")].ToString().Trim();

                            }
                            if (dataExport.exportFieldMap.ContainsKey("description") && sqlReader[dataExport.getDataMappingFieldAlias("description")] != System.DBNull.Value)
                            {
                                row.description = sqlReader[dataExport.getDataMappingFieldAlias("description")].ToString().Trim();

                            }
                            if (dataExport.exportFieldMap.ContainsKey("surchargeType") && sqlReader[dataExport.getDataMappingFieldAlias("surchargeType")] != System.DBNull.Value)
                            {
                                row.surchargeType = sqlReader[dataExport.getDataMappingFieldAlias("surchargeType")].ToString().Trim();

                            }
                            if (dataExport.exportFieldMap.ContainsKey("keyTaxcodeID") && sqlReader[dataExport.getDataMappingFieldAlias("keyTaxcodeID")] != System.DBNull.Value)
                            {
                                row.keyTaxcodeID = sqlReader[dataExport.getDataMappingFieldAlias("keyTaxcodeID")].ToString().Trim();

                            }
                            if (dataExport.exportFieldMap.ContainsKey("alwaysShowInOrders") && sqlReader[dataExport.getDataMappingFieldAlias("alwaysShowInOrders")] != System.DBNull.Value)
                            {
                                // The flag is normalised so that only an exact "Y" after trimming
                                // stays "Y". Any other text, such as "y", "1" or "Yes", becomes
                                // "N".
                                string temp = sqlReader[dataExport.getDataMappingFieldAlias("alwaysShowInOrders")].ToString().Trim();
                                row.alwaysShowInOrders = "N";
                                if (temp == "Y")
                                {
                                    row.alwaysShowInOrders = "Y";
                                }
                            }
                            // Added only inside the key check, so the record count equals the
                            // number of rows with a non-null key. For example, 3 rows with one
                            // null key give 2 records.
                            rows.Add(row);
                        }
                    }
                    // The list of exported fields is produced from the field map by
                    // generateColumnList. It is added after the loop, so it appears only on a
                    // successful read.
                    Configs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
                    begin = true;
                    // On success the message uses code 1 and carries the query that was run.
                    surcharges.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Surcharges", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                }
                catch (Exception e)
                {
                    // Query execution or read failures use code 4 with the exception text. Because
                    // begin stays false, any rows read before the failure are discarded.
                    surcharges.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Surcharges", 4, e.Message, DATA_SOURCE_INTERNAL_NAME);
                    surcharges.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }
                // Reached both after a successful read and after a caught read failure. When Open
                // itself fails, control skips this line because no connection was opened.
                sqlConn.Close();
            }
            catch (Exception e)
            {
                // Setup failures (cast, connection string or Open) use code 3 with the exception
                // text.
                surcharges.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Surcharges", 3, e.Message, DATA_SOURCE_INTERNAL_NAME);
                surcharges.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }
            // Only here are the records, configs and success status attached. A failed run returns
            // the error status with no records assigned.
            if (begin)
            {
                surcharges.dataRecords = rows.ToArray();
                surcharges.configs = Configs;
                surcharges.resultStatus = WebResultConstants.RESULT_SUCCESS;

            }
            return surcharges;
        }

        /// <summary>
        /// Follows the same connect, query, map and status flow as getSurcharges, but builds
        /// payment type records and labels its messages "Payment Types".
        /// </summary>
        public static ESDocumentPaymentType getPaymentTypes(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport)
        {
            // Defaults to an unknown error with code 5 until the run either succeeds or records a
            // specific failure.
            ESDocumentPaymentType paymentTypes = new ESDocumentPaymentType(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Payment Types", 5, "", DATA_SOURCE_INTERNAL_NAME));
            List<ESDRecordPaymentType> rows = new List<ESDRecordPaymentType>();
            ESDRecordPaymentType row = null;
            bool begin = false;
            Dictionary<string, string> Configs = new Dictionary<string, string>();
            Dictionary<string, int> columnOrdinals = new Dictionary<string, int>();
            try
            {
                // A data source of another type fails this cast and is reported as incorrect
                // configuration by the outer catch.
                AdaptorDataSourceMSSQLServer dataSource = (AdaptorDataSourceMSSQLServer)dataExport.adaptorDataSource;
                SqlConnectionStringBuilder stringBuilder = new SqlConnectionStringBuilder();
                stringBuilder.DataSource = dataSource.dataSourceLocation;
                stringBuilder.InitialCatalog = dataSource.dataSourceName;
                stringBuilder.UserID = dataSource.dataSourceUserName;
                stringBuilder.Password = dataSource.dataSourceUserPassword;
                SqlConnection sqlConn = new SqlConnection(stringBuilder.ConnectionString);
                // Open failures go to the outer catch and not the inner one, so they are classed
                // as configuration errors.
                sqlConn.Open();
                try
                {
                    SqlCommand sqlComm = new SqlCommand(dataExport.builtDataQuery, sqlConn);
                    SqlDataReader sqlReader = sqlComm.ExecuteReader();
                    while (sqlReader.Read())
                    {
                        // A row is kept only when keyPaymentTypeID is mapped and its column is
                        // non-null. Without that mapping the result is an empty record array that
                        // can still be marked success.
                        if (dataExport.exportFieldMap.ContainsKey("keyPaymentTypeID") && sqlReader[dataExport.getDataMappingFieldAlias("keyPaymentTypeID")] != System.DBNull.Value)
                        {
                            row = new ESDRecordPaymentType();
                            // The key is stored as trimmed text whatever its column type.
                            row.keyPaymentTypeID = sqlReader[dataExport.getDataMappingFieldAlias("keyPaymentTypeID")].ToString().Trim();
                            if (dataExport.exportFieldMap.ContainsKey("paymentTypeCode") && sqlReader[dataExport.getDataMappingFieldAlias("paymentTypeCode")] != System.DBNull.Value)
                            {
                                row.paymentTypeCode = sqlReader[dataExport.getDataMappingFieldAlias("paymentTypeCode")].ToString().Trim();

                            }
                            if (dataExport.exportFieldMap.ContainsKey("paymentTypeLabel") && sqlReader[dataExport.getDataMappingFieldAlias("paymentTypeLabel")] != System.DBNull.Value)
                            {
                                row.paymentTypeLabel = sqlReader[dataExport.getDataMappingFieldAlias("paymentTypeLabel")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("description") && sqlReader[dataExport.getDataMappingFieldAlias("description")] != System.DBNull.Value)
                            {
                                row.description = sqlReader[dataExport.getDataMappingFieldAlias("description")].ToString().Trim();
                            }
                            // The payment method is copied as trimmed text with no translation of
                            // its values, unlike the Y/N flags handled elsewhere in this class.
                            if (dataExport.exportFieldMap.ContainsKey("paymentMethod") && sqlReader[dataExport.getDataMappingFieldAlias("paymentMethod")] != System.DBNull.Value)
                            {
                                row.paymentMethod = sqlReader[dataExport.getDataMappingFieldAlias("paymentMethod")].ToString().Trim();
                            }
                            // One record is added per row with a key, in the order the query
                            // returns them.
                            rows.Add(row);
                        }
                    }
                    // The field list is built after all rows are read, so a read failure leaves it
                    // out.
                    Configs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
                    begin = true;
                    paymentTypes.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Payment Types", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                }
                catch (Exception e)
                {
                    // Read or query failures give a processing error status with code 4, and the
                    // rows gathered so far are dropped.
                    paymentTypes.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Payment Types", 4, e.Message, DATA_SOURCE_INTERNAL_NAME);
                    paymentTypes.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }
                // Closed after both the success path and a caught read failure.
                sqlConn.Close();
            }
            catch (Exception e)
            {
                // Cast, connection string and Open failures give a configuration error status with
                // code 3.
                paymentTypes.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Payment Types", 3, e.Message, DATA_SOURCE_INTERNAL_NAME);
                paymentTypes.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }
            // Success, records and configs are set together, and only after a complete read.
            if (begin)
            {
                paymentTypes.dataRecords = rows.ToArray();
                paymentTypes.configs = Configs;
                paymentTypes.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }
            return paymentTypes;
        }

        /// <summary>
        /// Follows the same flow as the other two methods for purchasers, with message label
        /// "Purchasers" and one Y/N column turned into a boolean.
        /// </summary>
        public static ESDocumentPurchaser getPurchasers(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport)
        {
            // Starts as an unknown error with code 5, and that is overwritten on every path that
            // reaches the catches or the success block.
            ESDocumentPurchaser dataPurchaser = new ESDocumentPurchaser(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Purchasers", 5, "", DATA_SOURCE_INTERNAL_NAME));
            List<ESDRecordPurchaser> rows = new List<ESDRecordPurchaser>();
            ESDRecordPurchaser row = null;
            bool begin = false;
            Dictionary<string, string> Configs = new Dictionary<string, string>();
            Dictionary<string, int> columnOrdinals = new Dictionary<string, int>();
            try
            {
                AdaptorDataSourceMSSQLServer dataSource = (AdaptorDataSourceMSSQLServer)dataExport.adaptorDataSource;
                SqlConnectionStringBuilder stringBuilder = new SqlConnectionStringBuilder();
                stringBuilder.DataSource = dataSource.dataSourceLocation;
                stringBuilder.InitialCatalog = dataSource.dataSourceName;
                stringBuilder.UserID = dataSource.dataSourceUserName;
                stringBuilder.Password = dataSource.dataSourceUserPassword;
                SqlConnection sqlConn = new SqlConnection(stringBuilder.ConnectionString);
                // Failing here is reported by the outer catch as incorrect configuration.
                sqlConn.Open();
                try
                {
                    SqlCommand sqlComm = new SqlCommand(dataExport.builtDataQuery, sqlConn);
                    SqlDataReader sqlReader = sqlComm.ExecuteReader();
                    while (sqlReader.Read())
                    {
                        // Rows without a non-null keyPurchaserID are skipped. If the key is
                        // unmapped, the document can succeed with no records.
                        if (dataExport.exportFieldMap.ContainsKey("keyPurchaserID") && sqlReader[dataExport.getDataMappingFieldAlias("keyPurchaserID")] != System.DBNull.Value)
                        {
                            row = new ESDRecordPurchaser();
                            // The key becomes trimmed text, so a padded value "P01  " is stored as
                            // "P01".
                            row.keyPurchaserID = sqlReader[dataExport.getDataMappingFieldAlias("keyPurchaserID")].ToString().Trim();
                            if (dataExport.exportFieldMap.ContainsKey("purchaserCode") && sqlReader[dataExport.getDataMappingFieldAlias("purchaserCode")] != System.DBNull.Value)
                            {
                                row.purchaserCode = sqlReader[dataExport.getDataMappingFieldAlias("purchaserCode")].ToString().Trim();

                            }
                            if (dataExport.exportFieldMap.ContainsKey("name") && sqlReader[dataExport.getDataMappingFieldAlias("name")] != System.DBNull.Value)
                            {
                                row.name = sqlReader[dataExport.getDataMappingFieldAlias("name")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("contact") && sqlReader[dataExport.getDataMappingFieldAlias("contact")] != System.DBNull.Value)
                            {
                                row.contact = sqlReader[dataExport.getDataMappingFieldAlias("contact")].ToString().Trim();
                            }
                            // Converted to a boolean only when mapped and non-null. Otherwise the
                            // record keeps its default.
                            if (dataExport.exportFieldMap.ContainsKey("isIndividual") && sqlReader[dataExport.getDataMappingFieldAlias("isIndividual")] != System.DBNull.Value)
                            {
                                string temp = sqlReader[dataExport.getDataMappingFieldAlias("isIndividual")].ToString().Trim();
                                row.isIndividual = false;
                                // Only an exact "Y" after trimming gives true. "y", "1", "Yes" or
                                // "N" all give false.
                                if (temp == "Y")
                                {
                                    row.isIndividual = true;
                                }
                            }
                            // Each record is added only after all of its mapped fields are filled.
                            rows.Add(row);
                        }
                    }
                    // Records which fields were exported, built from the field map once all rows
                    // are read.
                    Configs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
                    begin = true;
                    dataPurchaser.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Purchasers", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                }
                catch (Exception e)
                {
                    // Query or read failures give a processing error with code 4. Rows read before
                    // the failure are not returned.
                    dataPurchaser.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Purchasers", 4, e.Message, DATA_SOURCE_INTERNAL_NAME);
                    dataPurchaser.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }
                // Runs after the inner try whether it succeeded or its failure was caught.
                sqlConn.Close();
            }
            catch (Exception e)
            {
                // Setup and connection failures give a configuration error with code 3.
                dataPurchaser.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Purchasers", 3, e.Message, DATA_SOURCE_INTERNAL_NAME);
                dataPurchaser.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }
            // The flag is true only after a full read, so only then are records, configs and
            // success attached together.
            if (begin)
            {
                dataPurchaser.dataRecords = rows.ToArray();
                dataPurchaser.configs = Configs;
                dataPurchaser.resultStatus = WebResultConstants.RESULT_SUCCESS;

            }
            return dataPurchaser;
        }
        #endregion 
    }
}
