/*
 * Reads pricing data from a SQLite database file and returns it as standard price documents, one
 * public method per kind of export (price levels, price level pricing, quantity pricing and
 * customer account pricing). Each method casts the mapping's data source to the SQLite type, opens
 * its own connection, runs the mapping's prebuilt query and reads the result rows into records. A
 * field is copied only when its key is in exportFieldMap and the row's value is not DBNull, so
 * unmapped or null columns leave the record's default. Records, a "dataFields" config entry and a
 * success status are attached only after the whole read finishes; otherwise the document keeps
 * null records and an error status whose kind depends on which try block caught the failure.
 * Customer account pricing may first run a second query that groups account IDs by price group,
 * and it runs the main query only if that first read did not fail.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Data.SQLite;
namespace AdaptorGeneric1
{
    partial class AdaptorDataSourceTypeSQLiteDB
    {
        /// <summary>
        /// Builds a price level document from dataExport's query, making at most one record per
        /// row; unlike the pricing methods below, rows without a usable price level ID are dropped.
        /// </summary>
        public static EcommerceStandardsDocuments.ESDocumentPriceLevel getPriceLevels(AdaptorGeneric1 adaptor, ConnectorLibrary.AdaptorDataMapping dataExport)
        {
            // The document starts as an unknown error with null records and configs; later
            // branches replace the status and message, and records are attached only on success.
            EcommerceStandardsDocuments.ESDocumentPriceLevel results = new EcommerceStandardsDocuments.ESDocumentPriceLevel(ConnectorLibrary.WebResultConstants.RESULT_ERROR_UNKNOWN, ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Price Level", 5, string.Empty, DATA_SOURCE_INTERNAL_NAME), null, null);

            // Records build up here and become the document's array only when querySuccessful is
            // set, so a failure partway through never returns a partial list.
            List<EcommerceStandardsDocuments.ESDRecordPriceLevel> exportResults = new List<EcommerceStandardsDocuments.ESDRecordPriceLevel>();
            EcommerceStandardsDocuments.ESDRecordPriceLevel resultRecord = null;

            // Set only after every row has been read and the configs entry added, and it gates the
            // success block at the end of the method.
            Boolean querySuccessful = false;
            // Receives a single "dataFields" entry describing the mapped columns.
            Dictionary<string, string> queryConfigs = new Dictionary<string, string>();

            try
            {
                // If the mapping's data source is not the SQLite type, this cast throws and the
                // outer catch reports an incorrect configuration instead of a processing error.
                ConnectorLibrary.AdaptorDataSourceSQLiteDB dataSource = (ConnectorLibrary.AdaptorDataSourceSQLiteDB)dataExport.adaptorDataSource;
                // The connection string comes from getDatabaseConnectionString applied to the
                // configured file path.
                SQLiteConnection conn = new SQLiteConnection(getDatabaseConnectionString(dataSource.dataSourceFilePath));
                SQLiteCommand cmd = new SQLiteCommand(dataExport.builtDataQuery, conn);
                // An error while opening the file lands in the outer catch, so open and
                // configuration failures are reported apart from query failures.
                conn.Open();
                // Kept null until ExecuteReader returns, so the cleanup below can tell whether a
                // reader was ever created.
                SQLiteDataReader dr = null;

                try
                {
                    // From here on, errors from executing the query or reading rows go to the
                    // inner catch and produce a data source processing status.
                    dr = cmd.ExecuteReader();

                    while (dr.Read())
                    {
                        // A row becomes a record only when the mapping includes keyPriceLevelID
                        // and the row's value is not null; for example, three rows with one null
                        // ID give two records.
                        if (dataExport.exportFieldMap.ContainsKey("keyPriceLevelID"))
                        {
                            // Columns are looked up by the alias that getDataMappingFieldAlias
                            // returns for the field key, so the query must expose the column under
                            // that alias.
                            if (dr[dataExport.getDataMappingFieldAlias("keyPriceLevelID")] != System.DBNull.Value)
                            {
                                resultRecord = new EcommerceStandardsDocuments.ESDRecordPriceLevel();
                                // The value is converted to text and trimmed, so " RETAIL " is
                                // stored as "RETAIL".
                                resultRecord.keyPriceLevelID = dr[dataExport.getDataMappingFieldAlias("keyPriceLevelID")].ToString().Trim();

                                // The label is optional: if it is unmapped or null the record is
                                // still added without it.
                                if (dataExport.exportFieldMap.ContainsKey("label"))
                                {
                                    if (dr[dataExport.getDataMappingFieldAlias("label")] != System.DBNull.Value)
                                    {
                                        resultRecord.label = dr[dataExport.getDataMappingFieldAlias("label")].ToString().Trim();
                                    }
                                }

                                exportResults.Add(resultRecord);
                            }
                        }
                    }

                    // Added after the loop, so the column list only appears in a document whose
                    // read ran to completion.
                    queryConfigs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));

                    // The success flag is raised only after the configs entry exists, keeping
                    // records and configs consistent at the end of the method.
                    querySuccessful = true;
                    // The success message carries the built query text as its detail, rather than
                    // an error text.
                    results.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Price Level", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                }
                catch (Exception e)
                {
                    // The exception message is passed through as the detail; the status marks the
                    // failure as coming from processing the data source.
                    results.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Price Level", 4, e.Message, DATA_SOURCE_INTERNAL_NAME);
                    results.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }

                // dr is still null when ExecuteReader itself threw, so there is no reader to
                // close.
                if (dr != null)
                {
                    dr.Close();
                }
                // This cleanup runs whether the inner try completed or ended in its catch.
                cmd.Dispose();
                conn.Close();
            }
            catch (Exception e)
            {
                // Catches failures outside the query read: the cast, the connection string,
                // opening the file and the cleanup calls, all reported as incorrect connector
                // configuration.
                results.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Price Level", 3, e.Message, DATA_SOURCE_INTERNAL_NAME);
                results.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Only a completed read attaches records and configs and sets success; every other
            // path returns the document with null records and the error status set earlier.
            if (querySuccessful)
            {
                results.dataRecords = exportResults.ToArray();
                results.configs = queryConfigs;
                results.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_SUCCESS;
            }

            return results;
        }
        /// <summary>
        /// Builds a price document from dataExport's query, turning every row into a record whether
        /// or not any mapped field had a value.
        /// </summary>
        public static EcommerceStandardsDocuments.ESDocumentPrice getProductPriceLevelPricing(AdaptorGeneric1 adaptor, ConnectorLibrary.AdaptorDataMapping dataExport)
        {
            // Same starting state as the other methods: unknown error, a message naming this
            // export, and null records and configs.
            EcommerceStandardsDocuments.ESDocumentPrice results = new EcommerceStandardsDocuments.ESDocumentPrice(ConnectorLibrary.WebResultConstants.RESULT_ERROR_UNKNOWN, ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Price Level Pricing", 5, string.Empty, DATA_SOURCE_INTERNAL_NAME), null, null);

            List<EcommerceStandardsDocuments.ESDRecordPrice> exportResults = new List<EcommerceStandardsDocuments.ESDRecordPrice>();
            EcommerceStandardsDocuments.ESDRecordPrice resultRecord = null;

            Boolean querySuccessful = false;
            Dictionary<string, string> queryConfigs = new Dictionary<string, string>();

            try
            {
                // The cast is inside the outer try, so a non-SQLite data source is reported as a
                // configuration error.
                ConnectorLibrary.AdaptorDataSourceSQLiteDB dataSource = (ConnectorLibrary.AdaptorDataSourceSQLiteDB)dataExport.adaptorDataSource;
                SQLiteConnection conn = new SQLiteConnection(getDatabaseConnectionString(dataSource.dataSourceFilePath));
                SQLiteCommand cmd = new SQLiteCommand(dataExport.builtDataQuery, conn);
                conn.Open();
                SQLiteDataReader dr = null;

                try
                {
                    // Query and row-reading failures from here go to the inner catch and are
                    // reported as processing errors.
                    dr = cmd.ExecuteReader();

                    while (dr.Read())
                    {
                        // A fresh record for each row, so fields never carry over from the
                        // previous row.
                        resultRecord = new EcommerceStandardsDocuments.ESDRecordPrice();

                        // Each optional field follows the same rule: it is copied as trimmed text
                        // only if its key is mapped and the value is not DBNull.
                        if (dataExport.exportFieldMap.ContainsKey("keyPriceLevelID"))
                        {
                            if (dr[dataExport.getDataMappingFieldAlias("keyPriceLevelID")] != System.DBNull.Value)
                            {
                                resultRecord.keyPriceLevelID = dr[dataExport.getDataMappingFieldAlias("keyPriceLevelID")].ToString().Trim();
                            }
                        }

                        if (dataExport.exportFieldMap.ContainsKey("keyProductID"))
                        {
                            if (dr[dataExport.getDataMappingFieldAlias("keyProductID")] != System.DBNull.Value)
                            {
                                resultRecord.keyProductID = dr[dataExport.getDataMappingFieldAlias("keyProductID")].ToString().Trim();
                            }
                        }

                        if (dataExport.exportFieldMap.ContainsKey("keySellUnitID"))
                        {
                            if (dr[dataExport.getDataMappingFieldAlias("keySellUnitID")] != System.DBNull.Value)
                            {
                                resultRecord.keySellUnitID = dr[dataExport.getDataMappingFieldAlias("keySellUnitID")].ToString().Trim();
                            }
                        }

                        if (dataExport.exportFieldMap.ContainsKey("referenceID"))
                        {
                            if (dr[dataExport.getDataMappingFieldAlias("referenceID")] != System.DBNull.Value)
                            {
                                resultRecord.referenceID = dr[dataExport.getDataMappingFieldAlias("referenceID")].ToString().Trim();
                            }
                        }

                        if (dataExport.exportFieldMap.ContainsKey("referenceType"))
                        {
                            if (dr[dataExport.getDataMappingFieldAlias("referenceType")] != System.DBNull.Value)
                            {
                                resultRecord.referenceType = dr[dataExport.getDataMappingFieldAlias("referenceType")].ToString().Trim();
                            }
                        }

                        // Price is converted from whatever type the column returns; a value that
                        // cannot be converted becomes 0 instead of failing the whole export, while
                        // a null keeps the record's default.
                        if (dataExport.exportFieldMap.ContainsKey("price"))
                        {
                            if (dr[dataExport.getDataMappingFieldAlias("price")] != System.DBNull.Value)
                            {
                                try
                                {
                                    // Convert.ToDecimal accepts numeric values and numeric text,
                                    // so an integer 12 or a real 12.5 become 12M and 12.5M.
                                    resultRecord.price = Convert.ToDecimal(dr[dataExport.getDataMappingFieldAlias("price")]);
                                }
                                catch (Exception e)
                                {
                                    // A non-convertible price, such as text that is not a number,
                                    // is stored as zero and the row is still exported.
                                    resultRecord.price = 0.0M;
                                }
                            }
                        }

                        // Tax rate uses the same conversion rule as price: a bad value becomes 0,
                        // a null leaves the default.
                        if (dataExport.exportFieldMap.ContainsKey("taxRate"))
                        {
                            if (dr[dataExport.getDataMappingFieldAlias("taxRate")] != System.DBNull.Value)
                            {
                                try
                                {
                                    resultRecord.taxRate = Convert.ToDecimal(dr[dataExport.getDataMappingFieldAlias("taxRate")]);
                                }
                                catch (Exception e)
                                {
                                    resultRecord.taxRate = 0.0M;
                                }
                            }
                        }

                        // Added even when none of the mapped fields had values, so row count and
                        // record count match.
                        exportResults.Add(resultRecord);
                    }

                    // The column list is generated from the mapping only after the loop has
                    // finished without an exception.
                    queryConfigs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));

                    querySuccessful = true;
                    // Success message for this export, carrying the executed query text.
                    results.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Price Level Pricing", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                }
                catch (Exception e)
                {
                    results.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Price Level Pricing", 4, e.Message, DATA_SOURCE_INTERNAL_NAME);
                    // Reader or query failure: the document keeps null records because
                    // querySuccessful stays false.
                    results.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }

                // Closes the reader only if ExecuteReader returned one.
                if (dr != null)
                {
                    dr.Close();
                }
                cmd.Dispose();
                conn.Close();
                // The connection is disposed after it is closed, so its resources are released
                // once the read is finished.
                conn.Dispose();
            }
            catch (Exception e)
            {
                results.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Price Level Pricing", 3, e.Message, DATA_SOURCE_INTERNAL_NAME);
                // Covers the cast, opening the file and cleanup failures; these are reported as
                // configuration errors.
                results.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Attaches records, the "dataFields" config and success status only when the read loop
            // completed.
            if (querySuccessful)
            {
                results.dataRecords = exportResults.ToArray();
                results.configs = queryConfigs;
                results.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_SUCCESS;
            }

            return results;
        }
        /// <summary>
        /// Like the price level pricing export but also reads a quantity per row, so one product
        /// and price level can carry several quantity-based prices.
        /// </summary>
        public static EcommerceStandardsDocuments.ESDocumentPrice getProductPriceLevelQuantityPricing(AdaptorGeneric1 adaptor, ConnectorLibrary.AdaptorDataMapping dataExport)
        {
            // Starts as an unknown error with null records and configs until a branch below
            // replaces status and message.
            EcommerceStandardsDocuments.ESDocumentPrice results = new EcommerceStandardsDocuments.ESDocumentPrice(ConnectorLibrary.WebResultConstants.RESULT_ERROR_UNKNOWN, ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Price Level Quantity Pricing", 5, string.Empty, DATA_SOURCE_INTERNAL_NAME), null, null);

            List<EcommerceStandardsDocuments.ESDRecordPrice> exportResults = new List<EcommerceStandardsDocuments.ESDRecordPrice>();
            EcommerceStandardsDocuments.ESDRecordPrice resultRecord = null;

            Boolean querySuccessful = false;
            Dictionary<string, string> queryConfigs = new Dictionary<string, string>();

            try
            {
                ConnectorLibrary.AdaptorDataSourceSQLiteDB dataSource = (ConnectorLibrary.AdaptorDataSourceSQLiteDB)dataExport.adaptorDataSource;
                SQLiteConnection conn = new SQLiteConnection(getDatabaseConnectionString(dataSource.dataSourceFilePath));
                SQLiteCommand cmd = new SQLiteCommand(dataExport.builtDataQuery, conn);
                conn.Open();
                SQLiteDataReader dr = null;

                try
                {
                    // Errors from executing or reading go to the inner catch and give a processing
                    // status.
                    dr = cmd.ExecuteReader();

                    while (dr.Read())
                    {
                        // Every row yields one record, even when none of its mapped fields have
                        // values.
                        resultRecord = new EcommerceStandardsDocuments.ESDRecordPrice();

                        // Text keys are copied trimmed and only when mapped and not null.
                        if (dataExport.exportFieldMap.ContainsKey("keyPriceLevelID"))
                        {
                            if (dr[dataExport.getDataMappingFieldAlias("keyPriceLevelID")] != System.DBNull.Value)
                            {
                                resultRecord.keyPriceLevelID = dr[dataExport.getDataMappingFieldAlias("keyPriceLevelID")].ToString().Trim();
                            }
                        }

                        if (dataExport.exportFieldMap.ContainsKey("keyProductID"))
                        {
                            if (dr[dataExport.getDataMappingFieldAlias("keyProductID")] != System.DBNull.Value)
                            {
                                resultRecord.keyProductID = dr[dataExport.getDataMappingFieldAlias("keyProductID")].ToString().Trim();
                            }
                        }

                        if (dataExport.exportFieldMap.ContainsKey("keySellUnitID"))
                        {
                            if (dr[dataExport.getDataMappingFieldAlias("keySellUnitID")] != System.DBNull.Value)
                            {
                                resultRecord.keySellUnitID = dr[dataExport.getDataMappingFieldAlias("keySellUnitID")].ToString().Trim();
                            }
                        }

                        if (dataExport.exportFieldMap.ContainsKey("referenceID"))
                        {
                            if (dr[dataExport.getDataMappingFieldAlias("referenceID")] != System.DBNull.Value)
                            {
                                resultRecord.referenceID = dr[dataExport.getDataMappingFieldAlias("referenceID")].ToString().Trim();
                            }
                        }

                        if (dataExport.exportFieldMap.ContainsKey("referenceType"))
                        {
                            if (dr[dataExport.getDataMappingFieldAlias("referenceType")] != System.DBNull.Value)
                            {
                                resultRecord.referenceType = dr[dataExport.getDataMappingFieldAlias("referenceType")].ToString().Trim();
                            }
                        }

                        // Price becomes 0 when the value cannot be converted; a null keeps the
                        // default.
                        if (dataExport.exportFieldMap.ContainsKey("price"))
                        {
                            if (dr[dataExport.getDataMappingFieldAlias("price")] != System.DBNull.Value)
                            {
                                try
                                {
                                    resultRecord.price = Convert.ToDecimal(dr[dataExport.getDataMappingFieldAlias("price")]);
                                }
                                catch (Exception e)
                                {
                                    resultRecord.price = 0.0M;
                                }
                            }
                        }

                        // Quantity follows the same rule as price: a non-convertible value becomes
                        // 0 and the row is still kept.
                        if (dataExport.exportFieldMap.ContainsKey("quantity"))
                        {
                            if (dr[dataExport.getDataMappingFieldAlias("quantity")] != System.DBNull.Value)
                            {
                                try
                                {
                                    // A numeric column value of 10 becomes 10M here.
                                    resultRecord.quantity = Convert.ToDecimal(dr[dataExport.getDataMappingFieldAlias("quantity")]);
                                }
                                catch(Exception e)
                                {
                                    resultRecord.quantity = 0.0M;
                                }
                            }
                        }

                        // Tax rate is converted the same way, with 0 as the fallback.
                        if (dataExport.exportFieldMap.ContainsKey("taxRate"))
                        {
                            if (dr[dataExport.getDataMappingFieldAlias("taxRate")] != System.DBNull.Value)
                            {
                                try
                                {
                                    resultRecord.taxRate = Convert.ToDecimal(dr[dataExport.getDataMappingFieldAlias("taxRate")]);
                                }
                                catch (Exception e)
                                {
                                    resultRecord.taxRate = 0.0M;
                                }
                            }
                        }

                        // Added unconditionally so each result row becomes exactly one record.
                        exportResults.Add(resultRecord);
                    }

                    // Written only after the loop completes, keeping records and configs in step.
                    queryConfigs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));

                    querySuccessful = true;
                    // Success message carrying the query text as detail.
                    results.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Price Level Quantity Pricing", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                }
                catch (Exception e)
                {
                    results.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Price Level Quantity Pricing", 4, e.Message, DATA_SOURCE_INTERNAL_NAME);
                    // On failure querySuccessful stays false, so no records are returned.
                    results.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }

                // dr is null when ExecuteReader threw; otherwise the reader is closed here.
                if (dr != null)
                {
                    dr.Close();
                }
                cmd.Dispose();
                conn.Close();
            }
            catch (Exception e)
            {
                results.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Price Level Quantity Pricing", 3, e.Message, DATA_SOURCE_INTERNAL_NAME);
                // Failures in the cast, the open or the cleanup are reported as incorrect
                // configuration.
                results.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Only a completed read attaches records and configs and marks success.
            if (querySuccessful)
            {
                results.dataRecords = exportResults.ToArray();
                results.configs = queryConfigs;
                results.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_SUCCESS;
            }

            return results;
        }
        /// <summary>
        /// Builds customer account pricing from dataExport's query and, when
        /// pricingGroupsDataExport is a usable SQLite mapping, also returns a map from each price
        /// group ID to its account IDs.
        /// </summary>
        public static EcommerceStandardsDocuments.ESDocumentPrice getProductCustomerAccountPricing(AdaptorGeneric1 adaptor, ConnectorLibrary.AdaptorDataMapping dataExport, ConnectorLibrary.AdaptorDataMapping pricingGroupsDataExport)
        {
            // Initial state: unknown error, this export's message, and null records and configs.
            EcommerceStandardsDocuments.ESDocumentPrice results = new EcommerceStandardsDocuments.ESDocumentPrice(ConnectorLibrary.WebResultConstants.RESULT_ERROR_UNKNOWN, ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Customer Account Pricing", 5, string.Empty, DATA_SOURCE_INTERNAL_NAME), null, null);

            List<EcommerceStandardsDocuments.ESDRecordPrice> exportResults = new List<EcommerceStandardsDocuments.ESDRecordPrice>();
            EcommerceStandardsDocuments.ESDRecordPrice resultRecord = null;

            Boolean querySuccessful = false;
            Dictionary<string, string> queryConfigs = new Dictionary<string, string>();

            // Accumulates account IDs for each price group while the group rows are read.
            Dictionary<string, List<string>> priceGroups = new Dictionary<string, List<string>>();
            // Array form of priceGroups, attached to the document only when the main read
            // succeeds.
            Dictionary<string, string[]> priceGroupFinal = new Dictionary<string, string[]>();

            // Cleared only when the price group read fails, which then stops the main query from
            // running.
            Boolean proceed = true;

            try
            {
                // The group step is skipped when there is no data source, when it is not SQLite,
                // or when either key field is unmapped; priceGroupFinal then stays empty and the
                // main query still runs.
                if (pricingGroupsDataExport.adaptorDataSource != null)
                {
                    // The type is checked before the cast below, so a group source of another type
                    // is skipped instead of throwing.
                    if (pricingGroupsDataExport.adaptorDataSource.dataSourceTypeID == (int)ConnectorLibrary.AdaptorDataSource.DataSourceTypes.SQLITE3)
                    {
                        // Retrieve price groups, such accounts can be added to a list of accounts with applicable pricing
                        if (pricingGroupsDataExport.exportFieldMap.ContainsKey("keyAccountID") && pricingGroupsDataExport.exportFieldMap.ContainsKey("keyPriceGroupID"))
                        {
                            // The group query may use a different database file from the main
                            // pricing query, since each mapping supplies its own data source.
                            ConnectorLibrary.AdaptorDataSourceSQLiteDB dataSource = (ConnectorLibrary.AdaptorDataSourceSQLiteDB)pricingGroupsDataExport.adaptorDataSource;
                            SQLiteConnection conn = new SQLiteConnection(getDatabaseConnectionString(dataSource.dataSourceFilePath));
                            SQLiteCommand cmd = new SQLiteCommand(pricingGroupsDataExport.builtDataQuery, conn);
                            conn.Open();
                            SQLiteDataReader dr = null;

                            try
                            {
                                // Errors from this query go to the catch below, which marks the
                                // document failed and stops the main read.
                                dr = cmd.ExecuteReader();

                                while (dr.Read())
                                {
                                    // A pair is only used when both the group ID and the account
                                    // ID are present in the row.
                                    if (dr[pricingGroupsDataExport.getDataMappingFieldAlias("keyPriceGroupID")] != System.DBNull.Value && dr[pricingGroupsDataExport.getDataMappingFieldAlias("keyAccountID")] != System.DBNull.Value)
                                    {
                                        string keyPriceGroupID = dr[pricingGroupsDataExport.getDataMappingFieldAlias("keyPriceGroupID")].ToString().Trim();
                                        string keyAccountID = dr[pricingGroupsDataExport.getDataMappingFieldAlias("keyAccountID")].ToString().Trim();

                                        // Blank IDs after trimming are ignored, so a row with an
                                        // empty or whitespace-only group or account adds nothing.
                                        if (!String.IsNullOrWhiteSpace(keyPriceGroupID) && !String.IsNullOrWhiteSpace(keyAccountID))
                                        {
                                            List<string> accounts;
                                            // TryGetValue leaves accounts null for an unseen
                                            // group, which decides between appending and creating
                                            // a new list; rows (G1,A1), (G1,A2), (G2,A1) give
                                            // G1:[A1,A2] and G2:[A1].
                                            priceGroups.TryGetValue(keyPriceGroupID, out accounts);

                                            if (accounts != null)
                                            {
                                                // Accounts are appended without checking for
                                                // duplicates, so a repeated pair lists the same
                                                // account twice in that group.
                                                accounts.Add(keyAccountID);
                                            }
                                            else
                                            {
                                                priceGroups.Add(keyPriceGroupID, new List<string> { keyAccountID });
                                            }
                                        }
                                    }
                                }

                                // The reader is closed before the groups are converted to arrays.
                                dr.Close();
                                // transform price groups for the final results
                                foreach (KeyValuePair<string, List<string>> priceGroup in priceGroups)
                                {
                                    // Keys come from a dictionary so they are unique and Add
                                    // cannot collide; each list becomes an array for the final
                                    // document.
                                    priceGroupFinal.Add(priceGroup.Key, priceGroup.Value.ToArray());
                                }
                            }
                            catch (Exception e)
                            {
                                // A failed group read sets the processing error and clears
                                // proceed, so querySuccessful stays false and no records or groups
                                // are returned.
                                results.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Customer Account Pricing", 4, e.Message, DATA_SOURCE_INTERNAL_NAME);
                                results.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                proceed = false;
                            }

                            // Cleanup for the group query runs whether or not its catch ran.
                            if (dr != null)
                            {
                                dr.Close();
                            }
                            cmd.Dispose();
                            conn.Close();
                        }
                    }
                }

                // only proceed if Price groups loaded correctly if they exist in the configuration
                if (proceed)
                {
                    // The main query uses dataExport's own data source; if that is not the SQLite
                    // type the cast throws into the outer catch.
                    ConnectorLibrary.AdaptorDataSourceSQLiteDB dataSource = (ConnectorLibrary.AdaptorDataSourceSQLiteDB)dataExport.adaptorDataSource;
                    SQLiteConnection conn = new SQLiteConnection(getDatabaseConnectionString(dataSource.dataSourceFilePath));
                    SQLiteCommand cmd = new SQLiteCommand(dataExport.builtDataQuery, conn);
                    conn.Open();
                    SQLiteDataReader dr = null;

                    try
                    {
                        // Failures while executing or reading the main query go to the inner catch
                        // and produce a processing error.
                        dr = cmd.ExecuteReader();

                        while (dr.Read())
                        {
                            // One record per row, whatever fields are mapped.
                            resultRecord = new EcommerceStandardsDocuments.ESDRecordPrice();

                            if (dataExport.exportFieldMap.ContainsKey("keyProductID"))
                            {
                                if (dr[dataExport.getDataMappingFieldAlias("keyProductID")] != System.DBNull.Value)
                                {
                                    resultRecord.keyProductID = dr[dataExport.getDataMappingFieldAlias("keyProductID")].ToString().Trim();
                                }
                            }

                            // A row may carry an account ID, a price group ID or both, depending
                            // on what the mapping and query supply.
                            if (dataExport.exportFieldMap.ContainsKey("keyAccountID"))
                            {
                                if (dr[dataExport.getDataMappingFieldAlias("keyAccountID")] != System.DBNull.Value)
                                {
                                    resultRecord.keyAccountID = dr[dataExport.getDataMappingFieldAlias("keyAccountID")].ToString().Trim();
                                }
                            }

                            if (dataExport.exportFieldMap.ContainsKey("keyPriceGroupID"))
                            {
                                if (dr[dataExport.getDataMappingFieldAlias("keyPriceGroupID")] != System.DBNull.Value)
                                {
                                    resultRecord.keyPriceGroupID = dr[dataExport.getDataMappingFieldAlias("keyPriceGroupID")].ToString().Trim();
                                }
                            }

                            if (dataExport.exportFieldMap.ContainsKey("keySellUnitID"))
                            {
                                if (dr[dataExport.getDataMappingFieldAlias("keySellUnitID")] != System.DBNull.Value)
                                {
                                    resultRecord.keySellUnitID = dr[dataExport.getDataMappingFieldAlias("keySellUnitID")].ToString().Trim();
                                }
                            }

                            // keyProductUnitID is written into keySellUnitID after that field's
                            // own block, so when both are mapped and present the keyProductUnitID
                            // value is what remains.
                            if (dataExport.exportFieldMap.ContainsKey("keyProductUnitID"))
                            {
                                if (dr[dataExport.getDataMappingFieldAlias("keyProductUnitID")] != System.DBNull.Value)
                                {
                                    resultRecord.keySellUnitID = dr[dataExport.getDataMappingFieldAlias("keyProductUnitID")].ToString().Trim();
                                }
                            }

                            if (dataExport.exportFieldMap.ContainsKey("referenceID"))
                            {
                                if (dr[dataExport.getDataMappingFieldAlias("referenceID")] != System.DBNull.Value)
                                {
                                    resultRecord.referenceID = dr[dataExport.getDataMappingFieldAlias("referenceID")].ToString().Trim();
                                }
                            }

                            if (dataExport.exportFieldMap.ContainsKey("referenceType"))
                            {
                                if (dr[dataExport.getDataMappingFieldAlias("referenceType")] != System.DBNull.Value)
                                {
                                    resultRecord.referenceType = dr[dataExport.getDataMappingFieldAlias("referenceType")].ToString().Trim();
                                }
                            }

                            // Price falls back to 0 on a value that cannot be converted; a null
                            // leaves the default.
                            if (dataExport.exportFieldMap.ContainsKey("price"))
                            {
                                if (dr[dataExport.getDataMappingFieldAlias("price")] != System.DBNull.Value)
                                {
                                    try
                                    {
                                        resultRecord.price = Convert.ToDecimal(dr[dataExport.getDataMappingFieldAlias("price")]);
                                    }
                                    catch (Exception e)
                                    {
                                        resultRecord.price = 0.0M;
                                    }
                                }
                            }

                            // Quantity is optional and converted with the same zero fallback.
                            if (dataExport.exportFieldMap.ContainsKey("quantity"))
                            {
                                if (dr[dataExport.getDataMappingFieldAlias("quantity")] != System.DBNull.Value)
                                {
                                    try
                                    {
                                        resultRecord.quantity = Convert.ToDecimal(dr[dataExport.getDataMappingFieldAlias("quantity")]);
                                    }
                                    catch(Exception e)
                                    {
                                        resultRecord.quantity = 0.0M;
                                    }
                                }
                            }

                            // Tax rate uses the same conversion and fallback as price and
                            // quantity.
                            if (dataExport.exportFieldMap.ContainsKey("taxRate"))
                            {
                                if (dr[dataExport.getDataMappingFieldAlias("taxRate")] != System.DBNull.Value)
                                {
                                    try
                                    {
                                        resultRecord.taxRate = Convert.ToDecimal(dr[dataExport.getDataMappingFieldAlias("taxRate")]);
                                    }
                                    catch (Exception e)
                                    {
                                        resultRecord.taxRate = 0.0M;
                                    }
                                }
                            }

                            // Each row is added whether or not its fields had values.
                            exportResults.Add(resultRecord);
                        }

                        // Written only after the main loop finishes, keeping records and configs
                        // consistent.
                        queryConfigs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));

                        querySuccessful = true;
                        // Success message with the main query text as detail.
                        results.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Customer Account Pricing", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                    }
                    catch (Exception e)
                    {
                        results.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Customer Account Pricing", 4, e.Message, DATA_SOURCE_INTERNAL_NAME);
                        // A main query failure leaves querySuccessful false, so neither records
                        // nor price groups are attached.
                        results.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }

                    // Closes the main reader only if one was created.
                    if (dr != null)
                    {
                        dr.Close();
                    }
                    cmd.Dispose();
                    conn.Close();
                }
            }
            catch (Exception e)
            {
                // Catches errors outside the two inner reads, such as casts, connection strings
                // and opening either database file, and reports them as configuration errors.
                results.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Customer Account Pricing", 3, e.Message, DATA_SOURCE_INTERNAL_NAME);
                results.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Records, configs, success status and the price group map are attached together, so a
            // caller sees either all of them or none.
            if (querySuccessful)
            {
                results.dataRecords = exportResults.ToArray();
                results.configs = queryConfigs;
                results.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_SUCCESS;
                // Empty when the group step was skipped, but never null on success.
                results.priceGroups = priceGroupFinal;
            }

            return results;
        }
    }
}
