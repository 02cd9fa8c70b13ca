/*
 * Reads price rows from SQL Server and turns them into price documents for three exports: price
 * level prices, price level quantity prices and customer account prices. Each method builds a
 * connection string from the mapping's data source and runs the mapping's prebuilt query. It
 * copies each mapped, non-null column into a record, and attaches the records only once the whole
 * reader has been read. The account pricing method can first run a second query that groups
 * account IDs under price group IDs, and it runs its main query only if that step didn't fail.
 * Failures inside the query work come back through the result's status and message instead of
 * being thrown.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using EcommerceStandardsDocuments;
using ConnectorLibrary;

namespace AdaptorGeneric1
{
    public partial class AdaptorDataSourceTypeMSSQLServer
    {
        /// <summary>
        /// Returns one price record per row of the mapping's query, filled only with the mapped
        /// price level, product, sell unit, reference, price and tax rate columns.
        /// </summary>
        public static ESDocumentPrice getProductPriceLevelPricing(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport)
        {
            // The status and the placeholder message set here are the fallback. Every path through
            // the try below overwrites the status: success, a query processing error or a
            // configuration error.
            ESDocumentPrice RESULT = new ESDocumentPrice(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Price Level Pricing", 5, "", DATA_SOURCE_INTERNAL_NAME), null, null);
            // Records collect here while the reader is read, but they reach the result only if
            // retrievedRecords ends up true.
            List<ESDRecordPrice> dataRecords = new List<ESDRecordPrice>();
            ESDRecordPrice dataRecord = null;
            // Becomes true only after the read loop finishes without an exception, so a failure
            // part way through the rows returns none of them.
            bool retrievedRecords = false;
            Dictionary<string, string> configs = new Dictionary<string, string>();

            try
            {
                // If the mapping's data source is not the SQL Server type, this cast throws
                // InvalidCastException. The outer catch then reports an incorrect configuration.
                AdaptorDataSourceMSSQLServer dataSource = (AdaptorDataSourceMSSQLServer)dataExport.adaptorDataSource;

                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();

                // Server, database and credentials all come from the data source settings. Nothing
                // else is added to the connection string, so options such as timeouts keep the
                // builder's defaults.
                builder.DataSource = dataSource.dataSourceLocation;
                builder.InitialCatalog = dataSource.dataSourceName;
                builder.UserID = dataSource.dataSourceUserName;
                builder.Password = dataSource.dataSourceUserPassword;

                SqlConnection connection = new SqlConnection(builder.ConnectionString);
                // A failed open, such as a bad server name or login, skips the inner try and lands
                // in the outer catch with the configuration error status.
                connection.Open();

                try
                {
                    // The query text is run exactly as the mapping built it, with no parameters
                    // added here.
                    SqlCommand command = new SqlCommand(dataExport.builtDataQuery, connection);
                    SqlDataReader dataReader = command.ExecuteReader();

                    // Each row gives one new record. A query with zero rows still succeeds, with
                    // an empty record array. A mapped field whose alias is not a column in the
                    // result set makes the reader indexer throw IndexOutOfRangeException, which
                    // fails the whole export through the inner catch.
                    while (dataReader.Read())
                    {
                        // instantiate new record
                        dataRecord = new ESDRecordPrice();

                        // start processing of mapped fields into return record
                        if (dataExport.exportFieldMap.ContainsKey("keyPriceLevelID") && dataReader[dataExport.getDataMappingFieldAlias("keyPriceLevelID")] != DBNull.Value)
                        {
                            // Text keys are converted with ToString and trimmed, so a fixed-width
                            // column value such as " P100 " is stored as "P100". Unmapped or
                            // DBNull columns leave the record's field at its default.
                            dataRecord.keyPriceLevelID = dataReader[dataExport.getDataMappingFieldAlias("keyPriceLevelID")].ToString().Trim();
                        }
                        if (dataExport.exportFieldMap.ContainsKey("keyProductID") && dataReader[dataExport.getDataMappingFieldAlias("keyProductID")] != DBNull.Value)
                        {
                            dataRecord.keyProductID = dataReader[dataExport.getDataMappingFieldAlias("keyProductID")].ToString().Trim();
                        }
                        if (dataExport.exportFieldMap.ContainsKey("keySellUnitID") && dataReader[dataExport.getDataMappingFieldAlias("keySellUnitID")] != DBNull.Value)
                        {
                            dataRecord.keySellUnitID = dataReader[dataExport.getDataMappingFieldAlias("keySellUnitID")].ToString().Trim();
                        }
                        if (dataExport.exportFieldMap.ContainsKey("referenceID") && dataReader[dataExport.getDataMappingFieldAlias("referenceID")] != DBNull.Value)
                        {
                            dataRecord.referenceID = dataReader[dataExport.getDataMappingFieldAlias("referenceID")].ToString().Trim();
                        }
                        if (dataExport.exportFieldMap.ContainsKey("referenceType") && dataReader[dataExport.getDataMappingFieldAlias("referenceType")] != DBNull.Value)
                        {
                            dataRecord.referenceType = dataReader[dataExport.getDataMappingFieldAlias("referenceType")].ToString().Trim();
                        }
                        if (dataExport.exportFieldMap.ContainsKey("price") && dataReader[dataExport.getDataMappingFieldAlias("price")] != DBNull.Value)
                        {
                            try
                            {
                                // Convert.ToDecimal accepts numeric column types directly and
                                // parses strings with the current culture. A decimal(10,2) value
                                // of 12.50 stays 12.50.
                                dataRecord.price = Convert.ToDecimal(dataReader[dataExport.getDataMappingFieldAlias("price")]);
                            }
                            catch (Exception)
                            {
                                // A value that can't be converted, such as the string "n/a", gives
                                // FormatException and is stored as 0. It then can't be told apart
                                // from a real zero price, and the row is still kept.
                                dataRecord.price = 0;
                            }
                        }
                        if (dataExport.exportFieldMap.ContainsKey("taxRate") && dataReader[dataExport.getDataMappingFieldAlias("taxRate")] != DBNull.Value)
                        {
                            try
                            {
                                // Same conversion rule as price: an unconvertible tax rate becomes
                                // 0 instead of failing the row.
                                dataRecord.taxRate = Convert.ToDecimal(dataReader[dataExport.getDataMappingFieldAlias("taxRate")]);
                            }
                            catch (Exception)
                            {
                                dataRecord.taxRate = 0;
                            }
                        }
                        // end of processing of mapped fields into return record

                        dataRecords.Add(dataRecord);
                    }

                    // Records the mapped column list, built by generateColumnList from the export
                    // field map, under the "dataFields" key. The dictionary is new for each call,
                    // so Add can't meet an existing key.
                    configs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
                    retrievedRecords = true;
                    // On success the message is rebuilt with code 1 and the query text as its
                    // detail, replacing the placeholder.
                    RESULT.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Price Level Pricing", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                }
                catch (Exception e)
                {
                    // Any error while running the command or reading rows is caught here, and its
                    // exception text becomes the message detail. Because retrievedRecords stays
                    // false, the records read so far are dropped.
                    RESULT.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Price Level Pricing", 4, e.Message, DATA_SOURCE_INTERNAL_NAME);
                    RESULT.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }

                // The inner catch swallows query errors, so the connection is closed after both
                // success and query failure. An exception from Open or the cast skips this line.
                connection.Close();
            }
            catch (Exception e)
            {
                // Catches failures before the query runs, such as the cast, the connection string
                // or Open, and also any failure from Close. All of them are reported as an
                // incorrect configuration.
                RESULT.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Price Level Pricing", 3, e.Message, DATA_SOURCE_INTERNAL_NAME);
                RESULT.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Records, configs and the success status are attached together, and only when the
            // loop finished. A failed call returns null records and configs from the constructor.
            if (retrievedRecords)
            {
                RESULT.dataRecords = dataRecords.ToArray();
                RESULT.configs = configs;
                RESULT.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            // The document is always returned, whatever happened above.
            return RESULT;
        }

        /// <summary>
        /// Works like the price level pricing export, but also reads a mapped quantity column, so
        /// each record can carry a quantity break as well as its price.
        /// </summary>
        public static ESDocumentPrice getProductPriceLevelQuantityPricing(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport)
        {
            // Placeholder status and message, overwritten on every path through the try, as in the
            // price level method.
            ESDocumentPrice RESULT = new ESDocumentPrice(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Price Level Quantity Pricing", 5, "", DATA_SOURCE_INTERNAL_NAME), null, null);
            List<ESDRecordPrice> dataRecords = new List<ESDRecordPrice>();
            ESDRecordPrice dataRecord = null;
            bool retrievedRecords = false;
            Dictionary<string, string> configs = new Dictionary<string, string>();

            try
            {
                // A data source that is not the SQL Server type fails this cast and is reported by
                // the outer catch as an incorrect configuration.
                AdaptorDataSourceMSSQLServer dataSource = (AdaptorDataSourceMSSQLServer)dataExport.adaptorDataSource;

                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();

                builder.DataSource = dataSource.dataSourceLocation;
                builder.InitialCatalog = dataSource.dataSourceName;
                builder.UserID = dataSource.dataSourceUserName;
                builder.Password = dataSource.dataSourceUserPassword;

                SqlConnection connection = new SqlConnection(builder.ConnectionString);
                // Connection failures go straight to the outer catch; the query is never
                // attempted.
                connection.Open();

                try
                {
                    SqlCommand command = new SqlCommand(dataExport.builtDataQuery, connection);
                    SqlDataReader dataReader = command.ExecuteReader();

                    // One record per row. An alias missing from the result set throws and fails
                    // the whole export, not just that row.
                    while (dataReader.Read())
                    {
                        // instantiate new record
                        dataRecord = new ESDRecordPrice();

                        // start processing of mapped fields into return record
                        if (dataExport.exportFieldMap.ContainsKey("keyPriceLevelID") && dataReader[dataExport.getDataMappingFieldAlias("keyPriceLevelID")] != DBNull.Value)
                        {
                            // Key values are trimmed, so trailing padding from char columns
                            // doesn't reach the record.
                            dataRecord.keyPriceLevelID = dataReader[dataExport.getDataMappingFieldAlias("keyPriceLevelID")].ToString().Trim();
                        }
                        if (dataExport.exportFieldMap.ContainsKey("keyProductID") && dataReader[dataExport.getDataMappingFieldAlias("keyProductID")] != DBNull.Value)
                        {
                            dataRecord.keyProductID = dataReader[dataExport.getDataMappingFieldAlias("keyProductID")].ToString().Trim();
                        }
                        if (dataExport.exportFieldMap.ContainsKey("keySellUnitID") && dataReader[dataExport.getDataMappingFieldAlias("keySellUnitID")] != DBNull.Value)
                        {
                            dataRecord.keySellUnitID = dataReader[dataExport.getDataMappingFieldAlias("keySellUnitID")].ToString().Trim();
                        }
                        if (dataExport.exportFieldMap.ContainsKey("referenceID") && dataReader[dataExport.getDataMappingFieldAlias("referenceID")] != DBNull.Value)
                        {
                            dataRecord.referenceID = dataReader[dataExport.getDataMappingFieldAlias("referenceID")].ToString().Trim();
                        }
                        if (dataExport.exportFieldMap.ContainsKey("referenceType") && dataReader[dataExport.getDataMappingFieldAlias("referenceType")] != DBNull.Value)
                        {
                            dataRecord.referenceType = dataReader[dataExport.getDataMappingFieldAlias("referenceType")].ToString().Trim();
                        }
                        if (dataExport.exportFieldMap.ContainsKey("price") && dataReader[dataExport.getDataMappingFieldAlias("price")] != DBNull.Value)
                        {
                            try
                            {
                                // An unconvertible price is kept as 0 and the row still goes into
                                // the results.
                                dataRecord.price = Convert.ToDecimal(dataReader[dataExport.getDataMappingFieldAlias("price")]);
                            }
                            catch (Exception)
                            {
                                dataRecord.price = 0;
                            }
                        }
                        if (dataExport.exportFieldMap.ContainsKey("quantity") && dataReader[dataExport.getDataMappingFieldAlias("quantity")] != DBNull.Value)
                        {
                            try
                            {
                                // Quantity is converted the same way as price. A value of 10 from
                                // an int column becomes 10m, and an unparsable text value becomes
                                // 0.
                                dataRecord.quantity = Convert.ToDecimal(dataReader[dataExport.getDataMappingFieldAlias("quantity")]);
                            }
                            catch (Exception)
                            {
                                dataRecord.quantity = 0;
                            }
                        }
                        if (dataExport.exportFieldMap.ContainsKey("taxRate") && dataReader[dataExport.getDataMappingFieldAlias("taxRate")] != DBNull.Value)
                        {
                            try
                            {
                                // Tax rate gets the same fallback to 0 on a failed conversion.
                                dataRecord.taxRate = Convert.ToDecimal(dataReader[dataExport.getDataMappingFieldAlias("taxRate")]);
                            }
                            catch (Exception)
                            {
                                dataRecord.taxRate = 0;
                            }
                        }
                        // end of processing of mapped fields into return record

                        dataRecords.Add(dataRecord);
                    }

                    // The column list and success message are set only after every row was read
                    // without error.
                    configs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
                    retrievedRecords = true;
                    RESULT.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Price Level Quantity Pricing", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                }
                catch (Exception e)
                {
                    // A query or reading failure leaves retrievedRecords false, so no partial
                    // records are returned.
                    RESULT.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Price Level Quantity Pricing", 4, e.Message, DATA_SOURCE_INTERNAL_NAME);
                    RESULT.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }

                // Reached after both success and a caught query failure, since the inner catch
                // does not rethrow.
                connection.Close();
            }
            catch (Exception e)
            {
                // Covers the cast, connection open and close failures for this export.
                RESULT.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Price Level Quantity Pricing", 3, e.Message, DATA_SOURCE_INTERNAL_NAME);
                RESULT.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Only a completed read attaches records, configs and the success status.
            if (retrievedRecords)
            {
                RESULT.dataRecords = dataRecords.ToArray();
                RESULT.configs = configs;
                RESULT.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            return RESULT;
        }

        /// <summary>
        /// Returns customer account price records from dataExport. It can also return a map from
        /// price group ID to the account IDs in that group, read from pricingGroupsDataExport. The
        /// group query runs first on its own connection, and its failure stops the price query from
        /// running.
        /// </summary>
        public static ESDocumentPrice getProductCustomerAccountPricing(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, AdaptorDataMapping pricingGroupsDataExport)
        {
            ESDocumentPrice RESULT = new ESDocumentPrice(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Customer Account Pricing", 5, "", DATA_SOURCE_INTERNAL_NAME), null, null);
            List<ESDRecordPrice> dataRecords = new List<ESDRecordPrice>();
            ESDRecordPrice dataRecord = null;
            bool retrievedRecords = false;
            Dictionary<string, string> configs = new Dictionary<string, string>();
            // Builds the group lists while rows are read. They are copied to arrays in
            // priceGroupsWithAccounts once the reader is done.
            Dictionary<string, List<string>> priceGroups = new Dictionary<string, List<string>>();
            Dictionary<string, string[]> priceGroupsWithAccounts = new Dictionary<string, string[]>();
            // Stays true when no group query is configured, so the price query still runs. It
            // turns false only when the group query itself throws.
            bool doPriceGroups = true;

            try
            {
                // retrieve the account price group relationship
                if (pricingGroupsDataExport != null && pricingGroupsDataExport.adaptorDataSource != null && pricingGroupsDataExport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER && pricingGroupsDataExport.exportFieldMap.ContainsKey("keyAccountID") && pricingGroupsDataExport.exportFieldMap.ContainsKey("keyPriceGroupID"))
                {
                    // getting price groups with accounts

                    AdaptorDataSourceMSSQLServer dataSource = (AdaptorDataSourceMSSQLServer)pricingGroupsDataExport.adaptorDataSource;

                    // Reached only when a pricing groups mapping exists, uses a SQL Server data
                    // source and maps both keyAccountID and keyPriceGroupID. Otherwise grouping is
                    // skipped and success returns an empty price group map.
                    SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();

                    builder.DataSource = dataSource.dataSourceLocation;
                    builder.InitialCatalog = dataSource.dataSourceName;
                    builder.UserID = dataSource.dataSourceUserName;
                    builder.Password = dataSource.dataSourceUserPassword;

                    SqlConnection connection = new SqlConnection(builder.ConnectionString);
                    // An open failure here goes to the outer catch as a configuration error, and
                    // the price query is never run.
                    connection.Open();

                    try
                    {
                        // Runs the group mapping's own prebuilt query, separate from the price
                        // query.
                        SqlCommand command = new SqlCommand(pricingGroupsDataExport.builtDataQuery, connection);
                        SqlDataReader dataReader = command.ExecuteReader();

                        while (dataReader.Read())
                        {
                            // Rows with a DBNull group or account ID are skipped instead of
                            // failing the whole read.
                            if (dataReader[pricingGroupsDataExport.getDataMappingFieldAlias("keyPriceGroupID")] != DBNull.Value && dataReader[pricingGroupsDataExport.getDataMappingFieldAlias("keyAccountID")] != DBNull.Value)
                            {
                                string keyPriceGroupID = dataReader[pricingGroupsDataExport.getDataMappingFieldAlias("keyPriceGroupID")].ToString().Trim();
                                string keyAccountID = dataReader[pricingGroupsDataExport.getDataMappingFieldAlias("keyAccountID")].ToString().Trim();

                                // After trimming, empty or whitespace-only IDs are skipped too, so
                                // a row with group "  " adds nothing.
                                if (!string.IsNullOrWhiteSpace(keyPriceGroupID) && !string.IsNullOrWhiteSpace(keyAccountID))
                                {
                                    List<string> accountIDs = null;

                                    // Appends to an existing group or starts a new list. Rows
                                    // (G1,A1), (G1,A2), (G2,A1) give G1 → [A1, A2] and G2 → [A1].
                                    // Repeated pairs are not removed, so two (G1,A1) rows give
                                    // [A1, A1].
                                    if (priceGroups.TryGetValue(keyPriceGroupID, out accountIDs))
                                    {
                                        accountIDs.Add(keyAccountID);
                                    }
                                    else
                                    {
                                        priceGroups.Add(keyPriceGroupID, new List<string>() { keyAccountID });
                                    }
                                }
                            }
                        }

                        // The reader is closed before the lists are copied.
                        dataReader.Close();

                        // Turns each list into an array for the document's price group map. Keys
                        // are unique because they came from priceGroups.
                        foreach (KeyValuePair<string, List<string>> priceGroup in priceGroups)
                        {
                            priceGroupsWithAccounts.Add(priceGroup.Key, priceGroup.Value.ToArray());
                        }
                    }
                    catch (Exception e)
                    {
                        // A group query failure sets the processing error status here. Since
                        // doPriceGroups is cleared, that status stays and no price records are
                        // read.
                        RESULT.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Customer Account Pricing", 4, e.Message, DATA_SOURCE_INTERNAL_NAME);
                        RESULT.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        doPriceGroups = false;
                    }

                    // Closes the group connection whether the group read succeeded or was caught.
                    connection.Close();
                }

                // The price query runs only when the group step succeeded or was not configured.
                if (doPriceGroups)
                {
                    // This connection is opened separately from the group connection, using the
                    // price mapping's own data source settings.
                    AdaptorDataSourceMSSQLServer dataSource = (AdaptorDataSourceMSSQLServer)dataExport.adaptorDataSource;

                    SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();

                    builder.DataSource = dataSource.dataSourceLocation;
                    builder.InitialCatalog = dataSource.dataSourceName;
                    builder.UserID = dataSource.dataSourceUserName;
                    builder.Password = dataSource.dataSourceUserPassword;

                    SqlConnection connection = new SqlConnection(builder.ConnectionString);
                    connection.Open();

                    try
                    {
                        SqlCommand command = new SqlCommand(dataExport.builtDataQuery, connection);
                        // Runs the price query. Its rows aren't matched against the price groups;
                        // the group map is returned next to the records.
                        SqlDataReader dataReader = command.ExecuteReader();

                        // One record per row, and a missing alias fails the whole read.
                        while (dataReader.Read())
                        {
                            // instantiate new record
                            dataRecord = new ESDRecordPrice();

                            // start processing of mapped fields into return record
                            if (dataExport.exportFieldMap.ContainsKey("keyProductID") && dataReader[dataExport.getDataMappingFieldAlias("keyProductID")] != DBNull.Value)
                            {
                                // Account and price group keys come straight from the row, trimmed
                                // like the other keys.
                                dataRecord.keyProductID = dataReader[dataExport.getDataMappingFieldAlias("keyProductID")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("keyAccountID") && dataReader[dataExport.getDataMappingFieldAlias("keyAccountID")] != DBNull.Value)
                            {
                                dataRecord.keyAccountID = dataReader[dataExport.getDataMappingFieldAlias("keyAccountID")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("keyPriceGroupID") && dataReader[dataExport.getDataMappingFieldAlias("keyPriceGroupID")] != DBNull.Value)
                            {
                                dataRecord.keyPriceGroupID = dataReader[dataExport.getDataMappingFieldAlias("keyPriceGroupID")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("keySellUnitID") && dataReader[dataExport.getDataMappingFieldAlias("keySellUnitID")] != DBNull.Value)
                            {
                                // Fills keySellUnitID from the keySellUnitID column.
                                dataRecord.keySellUnitID = dataReader[dataExport.getDataMappingFieldAlias("keySellUnitID")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("keyProductUnitID") && dataReader[dataExport.getDataMappingFieldAlias("keyProductUnitID")] != DBNull.Value)
                            {
                                // The keyProductUnitID column also writes to keySellUnitID.
                                // Because it is checked later, it replaces the value from the
                                // keySellUnitID column whenever both are mapped and non-null.
                                dataRecord.keySellUnitID = dataReader[dataExport.getDataMappingFieldAlias("keyProductUnitID")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("referenceID") && dataReader[dataExport.getDataMappingFieldAlias("referenceID")] != DBNull.Value)
                            {
                                dataRecord.referenceID = dataReader[dataExport.getDataMappingFieldAlias("referenceID")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("referenceType") && dataReader[dataExport.getDataMappingFieldAlias("referenceType")] != DBNull.Value)
                            {
                                dataRecord.referenceType = dataReader[dataExport.getDataMappingFieldAlias("referenceType")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("price") && dataReader[dataExport.getDataMappingFieldAlias("price")] != DBNull.Value)
                            {
                                try
                                {
                                    // Unconvertible price, quantity and tax rate values fall back
                                    // to 0 and the row is still kept.
                                    dataRecord.price = Convert.ToDecimal(dataReader[dataExport.getDataMappingFieldAlias("price")]);
                                }
                                catch (Exception)
                                {
                                    dataRecord.price = 0;
                                }
                            }
                            if (dataExport.exportFieldMap.ContainsKey("quantity") && dataReader[dataExport.getDataMappingFieldAlias("quantity")] != DBNull.Value)
                            {
                                try
                                {
                                    dataRecord.quantity = Convert.ToDecimal(dataReader[dataExport.getDataMappingFieldAlias("quantity")]);
                                }
                                catch (Exception)
                                {
                                    dataRecord.quantity = 0;
                                }
                            }
                            if (dataExport.exportFieldMap.ContainsKey("taxRate") && dataReader[dataExport.getDataMappingFieldAlias("taxRate")] != DBNull.Value)
                            {
                                try
                                {
                                    dataRecord.taxRate = Convert.ToDecimal(dataReader[dataExport.getDataMappingFieldAlias("taxRate")]);
                                }
                                catch (Exception)
                                {
                                    dataRecord.taxRate = 0;
                                }
                            }
                            // end of processing of mapped fields into return record

                            dataRecords.Add(dataRecord);
                        }

                        // The column list and success message are set only after every price row
                        // was read.
                        configs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
                        retrievedRecords = true;
                        // The success message carries the price query text, not the group query.
                        RESULT.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Customer Account Pricing", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                    }
                    catch (Exception e)
                    {
                        // A price query failure discards the rows read so far and leaves the group
                        // map unattached.
                        RESULT.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Customer Account Pricing", 4, e.Message, DATA_SOURCE_INTERNAL_NAME);
                        RESULT.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }

                    // Runs after success or a caught price query failure.
                    connection.Close();
                }
            }
            catch (Exception e)
            {
                // Covers cast, open and close failures from either the group step or the price
                // step, all reported as a configuration error.
                RESULT.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Customer Account Pricing", 3, e.Message, DATA_SOURCE_INTERNAL_NAME);
                RESULT.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Success needs the price query to finish. A failed group query leaves
            // retrievedRecords false.
            if (retrievedRecords)
            {
                RESULT.dataRecords = dataRecords.ToArray();
                RESULT.configs = configs;
                RESULT.resultStatus = WebResultConstants.RESULT_SUCCESS;
                // The group map is attached only with a successful price read. It is empty when no
                // group query ran or no valid rows came back.
                RESULT.priceGroups = priceGroupsWithAccounts;
            }

            // Returned in every case, with its status telling the caller which step failed.
            return RESULT;
        }
    }
}
