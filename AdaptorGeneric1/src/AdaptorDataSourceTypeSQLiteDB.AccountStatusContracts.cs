/*
 * Reads customer account status and customer account contracts from a SQLite database file
 * described by adaptor data mappings, and wraps the results in ecommerce standards documents. Each
 * export method starts with a document in an error state and runs a mapping's prebuilt query on
 * its own connection. It copies each row into a record by looking up every mapped field's column
 * alias, and marks the document successful only once reading finishes without an exception. The
 * contract export runs up to three queries in order: contract-to-product links, then
 * contract-to-account links, both gathered into dictionaries keyed by contract ID, and finally the
 * contracts themselves, which pick up their linked IDs from those dictionaries. Failures are
 * caught at two levels, so a failing query and a failing setup report different result statuses.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using ConnectorLibrary;
using EcommerceStandardsDocuments;

namespace AdaptorGeneric1
{
    /// <summary>
    /// Data source access methods for the connection to an SQLite database
    /// </summary>
    partial class AdaptorDataSourceTypeSQLiteDB
    {
        /// <summary>
        /// Get Account status
        /// </summary>
        /// <param name="adaptor"></param>
        /// <param name="dataExport"></param>
        /// <param name="keyCustomerAccountID"></param>
        /// <param name="checkOnHold"></param>
        /// <param name="checkBalance"></param>
        /// <param name="checkTerms"></param>
        /// <returns></returns>
        public static ESDocumentCustomerAccount getCustomerAccountStatus(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, string keyCustomerAccountID, string checkOnHold, string checkBalance, string checkTerms)
        {
            // Create a new export document with an initial result status of error
            ESDocumentCustomerAccount doc = new ESDocumentCustomerAccount(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Status", 5, "", DATA_SOURCE_INTERNAL_NAME), null, null);

            // The list of records is a list
            List<ESDRecordCustomerAccount> records = new List<ESDRecordCustomerAccount>();
            // A single record variable is reused for the row being mapped and is added to the list
            // at the end of the loop body.
            ESDRecordCustomerAccount record = null;
            // Gates success: it is set only after the reader loop and config setup finish, so any
            // exception leaves the document with the error status written by a catch block, or
            // with the initial unknown-error status.
            bool exportCompleted = false;

            // Returned with the document and holds the "dataFields" entry describing the mapped
            // columns.
            Dictionary<string, string> configs = new Dictionary<string, string>();
            Dictionary<string, List<string>> accountIdMap = new Dictionary<string, List<string>>();

            // The outer try catches setup failures such as a bad cast of the data source, the
            // connection string or opening the connection, and reports an incorrect configuration.
            // The inner try catches failures while querying and reading.
            try
            {
                // Build the where clause for the dataset that is to be processed by this export
                string whereClause = " 1=0 ";
                // By default the account ID is a quoted SQL string literal with embedded single
                // quotes doubled, so AB'1 becomes 'AB''1'. A null account ID throws here, which
                // the outer catch reports as a configuration error.
                string accountIDValue = "'" + keyCustomerAccountID.Replace("'", "''") + "'";
                // Without a keyCustomerAccountID mapping the where clause stays " 1=0 ", which
                // matches no rows, so the query returns an empty result rather than every account.
                if (dataExport.exportFieldMap.ContainsKey("keyCustomerAccountID"))
                {
                    // When the mapped field counts as a number and the ID parses as a long, the
                    // value is inserted unquoted, so "1024" becomes 1024 while "A1024" stays as
                    // 'A1024'.
                    bool isDataMappingFieldNumber = AdaptorDataSourceTypeSQLiteDB.isDataMappingFieldANumber(dataExport.exportFieldMap, "keyCustomerAccountID", true);
                    long keyIDNum = 0;
                    if ((isDataMappingFieldNumber) && (long.TryParse(keyCustomerAccountID, out keyIDNum)))
                    {
                        accountIDValue = keyCustomerAccountID;
                    }

                    // The where clause compares the mapping's source field, while the reader below
                    // looks values up by the field's alias.
                    whereClause = " " + dataExport.getDataMappingSourceField("keyCustomerAccountID") + "=" + accountIDValue + " ";
                }

                // Build the top level query with the where clause
                string exportQuery = dataExport.builtDataQuery.Replace("{keyCustomerAccountID}", accountIDValue).Replace("{checkOnHold}", (checkOnHold == "Y") ? "Y" : "N").Replace("{checkBalance}", (checkBalance == "Y") ? "Y" : "N").Replace("{checkTerms}", (checkTerms == "Y") ? "Y" : "N").Replace("{whereClause}", whereClause);

                // Get the database connection
                AdaptorDataSourceSQLiteDB dataSource = (AdaptorDataSourceSQLiteDB)dataExport.adaptorDataSource;
                // The export query above fills each placeholder in the prebuilt query: the account
                // value (quoted or numeric), the three check flags, each forced to "N" unless
                // exactly "Y", and the where clause.
                SQLiteConnection dataConn = new SQLiteConnection(getDatabaseConnectionString(dataSource.dataSourceFilePath));

                // Run the export
                SQLiteCommand dataCommand = new SQLiteCommand(exportQuery, dataConn);
                // The connection is opened outside the inner try, so a failure to open it reaches
                // the outer catch and is reported as an incorrect configuration.
                dataConn.Open();
                try
                {
                    SQLiteDataReader dataReader = dataCommand.ExecuteReader();
                    // The loop body ends with a break, so at most the first returned row becomes a
                    // record. No rows still completes the export, giving an empty record array
                    // with a success status.
                    while (dataReader.Read())
                    {
                        // Create a record
                        record = new ESDRecordCustomerAccount();

                        // Map the fields from the datasource
                        if (dataExport.exportFieldMap.ContainsKey("keyCustomerAccountID") && !(dataReader[dataExport.getDataMappingFieldAlias("keyCustomerAccountID")] == DBNull.Value))
                        {
                            // Each text field is copied only when the mapping contains it and the
                            // column is not DBNull, and its value is trimmed. Otherwise the record
                            // property keeps its default.
                            record.keyCustomerAccountID = dataReader[dataExport.getDataMappingFieldAlias("keyCustomerAccountID")].ToString().Trim();
                        }

                        if (dataExport.exportFieldMap.ContainsKey("customerAccountCode") && !(dataReader[dataExport.getDataMappingFieldAlias("customerAccountCode")] == DBNull.Value))
                        {
                            record.customerAccountCode = dataReader[dataExport.getDataMappingFieldAlias("customerAccountCode")].ToString().Trim();
                        }

                        if (dataExport.exportFieldMap.ContainsKey("accountName") && !(dataReader[dataExport.getDataMappingFieldAlias("accountName")] == DBNull.Value))
                        {
                            record.accountName = dataReader[dataExport.getDataMappingFieldAlias("accountName")].ToString().Trim();
                        }

                        if (dataExport.exportFieldMap.ContainsKey("contactName") && !(dataReader[dataExport.getDataMappingFieldAlias("contactName")] == DBNull.Value))
                        {
                            record.contactName = dataReader[dataExport.getDataMappingFieldAlias("contactName")].ToString().Trim();
                        }

                        if (dataExport.exportFieldMap.ContainsKey("orgName") && !(dataReader[dataExport.getDataMappingFieldAlias("orgName")] == DBNull.Value))
                        {
                            record.orgName = dataReader[dataExport.getDataMappingFieldAlias("orgName")].ToString().Trim();
                        }

                        // The three status flags are read only when the matching check argument is
                        // exactly "Y". Otherwise they stay unset and are cleared to null by the
                        // Y/N checks further down.
                        if ((dataExport.exportFieldMap.ContainsKey("isOnHold")) && !(dataReader[dataExport.getDataMappingFieldAlias("isOnHold")] == DBNull.Value) && checkOnHold == "Y")
                        {
                            record.isOnHold = dataReader[dataExport.getDataMappingFieldAlias("isOnHold")].ToString().Trim();
                        }

                        if ((dataExport.exportFieldMap.ContainsKey("isOutsideBalance")) && !(dataReader[dataExport.getDataMappingFieldAlias("isOutsideBalance")] == DBNull.Value) && checkBalance == "Y")
                        {
                            record.isOutsideBalance = dataReader[dataExport.getDataMappingFieldAlias("isOutsideBalance")].ToString().Trim();
                        }

                        if ((dataExport.exportFieldMap.ContainsKey("isOutsideTerms")) && !(dataReader[dataExport.getDataMappingFieldAlias("isOutsideTerms")] == DBNull.Value) && checkTerms == "Y")
                        {
                            record.isOutsideTerms = dataReader[dataExport.getDataMappingFieldAlias("isOutsideTerms")].ToString().Trim();
                        }

                        if ((dataExport.exportFieldMap.ContainsKey("balance")) && !(dataReader[dataExport.getDataMappingFieldAlias("balance")] == DBNull.Value))
                        {
                            try
                            {
                                // Convert.ToDecimal works on the raw column value. Text that does
                                // not convert, such as "abc", throws and is caught, so the balance
                                // becomes zero and the export still completes.
                                record.balance = Convert.ToDecimal(dataReader[dataExport.getDataMappingFieldAlias("balance")]);
                            }
                            catch (Exception)
                            {
                                record.balance = decimal.Zero;
                            }
                        }

                        if ((dataExport.exportFieldMap.ContainsKey("limit")) && !(dataReader[dataExport.getDataMappingFieldAlias("limit")] == DBNull.Value))
                        {
                            try
                            {
                                // Same handling as the balance: an unconvertible limit becomes
                                // zero instead of failing the row.
                                record.limit = Convert.ToDecimal(dataReader[dataExport.getDataMappingFieldAlias("limit")]);
                            }
                            catch (Exception)
                            {
                                record.limit = decimal.Zero;
                            }
                        }

                        if ((dataExport.exportFieldMap.ContainsKey("termsType")) && !(dataReader[dataExport.getDataMappingFieldAlias("termsType")] == DBNull.Value))
                        {
                            // The trimmed terms type is kept only if it equals one of the five
                            // known payment terms constants. Any other value, including one that
                            // differs only in case, is replaced with the not-applicable constant.
                            record.termsType = dataReader[dataExport.getDataMappingFieldAlias("termsType")].ToString().Trim();
                            if (!(record.termsType == ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_CASH_ON_DELIVERY) && !(record.termsType == ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_DAY_OF_MONTH) && !(record.termsType == ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_DAY_OF_MONTH_AFTER_DAY_OF_MONTH) && !(record.termsType == ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_GIVEN_NO_DAYS) && !(record.termsType == ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_NO_DAYS_AFTER_END_OF_MONTH))
                            {
                                record.termsType = ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_NA;
                            }
                        }

                        // Force a general YN value
                        if (!(record.isOnHold == "Y") && !(record.isOnHold == "N"))
                        {
                            // The comparison is case-sensitive, so "y", "1" or an empty string all
                            // become null. Only exact "Y" or "N" survive.
                            record.isOnHold = null;
                        }

                        // The three action codes are copied as trimmed text here and filtered
                        // against the known codes below.
                        if ((dataExport.exportFieldMap.ContainsKey("onHoldAction")) && !(dataReader[dataExport.getDataMappingFieldAlias("onHoldAction")] == DBNull.Value))
                        {
                            record.onHoldAction = dataReader[dataExport.getDataMappingFieldAlias("onHoldAction")].ToString().Trim();
                        }

                        if ((dataExport.exportFieldMap.ContainsKey("outTermsAction")) && !(dataReader[dataExport.getDataMappingFieldAlias("outTermsAction")] == DBNull.Value))
                        {
                            record.outTermsAction = dataReader[dataExport.getDataMappingFieldAlias("outTermsAction")].ToString().Trim();
                        }

                        if ((dataExport.exportFieldMap.ContainsKey("outCreditAction")) && !(dataReader[dataExport.getDataMappingFieldAlias("outCreditAction")] == DBNull.Value))
                        {
                            record.outCreditAction = dataReader[dataExport.getDataMappingFieldAlias("outCreditAction")].ToString().Trim();
                        }

                        // Set either null or leave as found for known SC export values
                        if (!(record.onHoldAction == "OFF") && !(record.onHoldAction == "BLOCK") && !(record.onHoldAction == "WARN") && !(record.onHoldAction == "WARNCC"))
                        {
                            // Anything outside the four known action codes is cleared to null.
                            record.onHoldAction= null;
                        }

                        // Uses the same four accepted codes as the on-hold action. For example,
                        // "block" in lower case is cleared to null.
                        if (!(record.outTermsAction == "OFF") && !(record.outTermsAction == "BLOCK") && !(record.outTermsAction == "WARN") && !(record.outTermsAction == "WARNCC"))
                        {
                            record.outTermsAction = null;
                        }

                        // Uses the same rule for the out-of-credit action: anything but OFF,
                        // BLOCK, WARN or WARNCC becomes null.
                        if (!(record.outCreditAction == "OFF") && !(record.outCreditAction == "BLOCK") && !(record.outCreditAction == "WARN") && !(record.outCreditAction == "WARNCC"))
                        {
                            record.outCreditAction = null;
                        }

                        // The terms description and the two terms values are passed through as
                        // trimmed text with no validation.
                        if (dataExport.exportFieldMap.ContainsKey("termsDescription") && !(dataReader[dataExport.getDataMappingFieldAlias("termsDescription")] == DBNull.Value))
                        {
                            record.termsDescription = dataReader[dataExport.getDataMappingFieldAlias("termsDescription")].ToString().Trim();
                        }

                        if (dataExport.exportFieldMap.ContainsKey("termsValue1") && !(dataReader[dataExport.getDataMappingFieldAlias("termsValue1")] == DBNull.Value))
                        {
                            record.termsValue1 = dataReader[dataExport.getDataMappingFieldAlias("termsValue1")].ToString().Trim();
                        }

                        if (dataExport.exportFieldMap.ContainsKey("termsValue2") && !(dataReader[dataExport.getDataMappingFieldAlias("termsValue2")] == DBNull.Value))
                        {
                            record.termsValue2 = dataReader[dataExport.getDataMappingFieldAlias("termsValue2")].ToString().Trim();
                        }

                        // Force a general YN value
                        if (!(record.isOnHold == "Y") && !(record.isOnHold == "N"))
                        {
                            record.isOnHold = null;
                        }

                        // Force a general YN value
                        if (!(record.isOutsideBalance == "Y") && !(record.isOutsideBalance == "N"))
                        {
                            // The balance flag follows the same exact "Y"/"N" rule, so a flag
                            // skipped because checkBalance was not "Y" ends up null.
                            record.isOutsideBalance = null;
                        }

                        // Force a general YN value
                        if (!(record.isOutsideTerms == "Y") && !(record.isOutsideTerms == "N"))
                        {
                            // The terms flag follows the same rule, and ends up null when
                            // checkTerms was not "Y".
                            record.isOutsideTerms = null;
                        }

                        // Add record to the collection
                        records.Add(record);
                        // Leaving after the first record keeps the document to one account even if
                        // the where clause matches several rows.
                        break;
                    }
                    dataReader.Close();

                    // The column list is built from the export field map, not from the columns the
                    // reader returned.
                    configs.Add("dataFields", AdaptorDataSourceTypeSQLiteDB.generateColumnList(dataExport.exportFieldMap));
                    exportCompleted = true;
                    // On success the message carries the executed query text.
                    doc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Status", 1, exportQuery, DATA_SOURCE_INTERNAL_NAME);
                }
                catch (Exception e2)
                {
                    // For a query or reading failure the message holds the exception text followed
                    // by the query, and exportCompleted stays false, so no records are attached.
                    doc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Status", 4, e2.Message + " Query: " + exportQuery, DATA_SOURCE_INTERNAL_NAME);
                    doc.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }

                // Close the connection
                dataConn.Close();
            }
            catch (Exception e1)
            {
                // Setup failures keep only the exception message and use a different status from
                // data source processing errors.
                doc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Status", 3, e1.Message, DATA_SOURCE_INTERNAL_NAME);
                doc.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Records, configs and success are attached only when the inner block completed.
            // Otherwise dataRecords and configs stay null as passed to the constructor.
            if (exportCompleted)
            {
                // Return the documents as an array
                doc.dataRecords = records.ToArray();

                // Add a set of misc configs
                doc.configs = configs;

                doc.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            // The document is always returned, never thrown, so callers read the outcome from
            // resultStatus and message.
            return doc;
        }

        /// <summary>
        /// Get product and customer account prices
        /// </summary>
        /// <param name="adaptor"></param>
        /// <param name="keyCustomerAccountID"></param>
        /// <param name="keyProductID"></param>
        /// <param name="quantity"></param>
        /// <returns></returns>
        public static ESDocumentCustomerAccountEnquiryProductPrice getProductCustomerAccountPrice(AdaptorGeneric1 adaptor, string keyCustomerAccountID, string keyProductID, decimal quantity)
        {
            // Create a new export document with a result status of success and no records
            // This always returns success with an empty record array and empty configs, whatever
            // account, product or quantity is passed.
            return new ESDocumentCustomerAccountEnquiryProductPrice(WebResultConstants.RESULT_SUCCESS, "No data is set to return from the accounting connector.", new ESDRecordCustomerAccountEnquiryProductPrice[0], new Dictionary<string, string>());
        }

        /// <summary>
        /// Get customer account contract info
        /// </summary>
        /// <param name="adaptor"></param>
        /// <param name="contractExport"></param>
        /// <param name="contractCustomerAccountExport"></param>
        /// <param name="contractProductExport"></param>
        /// <returns></returns>
        public static ESDocumentCustomerAccountContract getContracts(AdaptorGeneric1 adaptor, AdaptorDataMapping contractExport, AdaptorDataMapping contractCustomerAccountExport, AdaptorDataMapping contractProductExport)
        {
            // Create a new export document with an initial result status of error
            ESDocumentCustomerAccountContract doc = new ESDocumentCustomerAccountContract(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Contract", 5, "", DATA_SOURCE_INTERNAL_NAME), null, null);

            // The list of records is a list
            List<ESDRecordCustomerAccountContract> records = new List<ESDRecordCustomerAccountContract>();
            // Reused for each contract row read by the final query.
            ESDRecordCustomerAccountContract record = null;
            // Maps a contract ID to the product IDs linked to it, in row order. Repeated pairs are
            // appended again. For example, rows (C1,P1), (C1,P2), (C2,P1) give C1:[P1,P2] and
            // C2:[P1].
            Dictionary<string, List<string>> productIdMap = new Dictionary<string, List<string>>();
            // Maps a contract ID to its linked account IDs, built the same way as the product map.
            Dictionary<string, List<string>> accountIdMap = new Dictionary<string, List<string>>();
            bool exportCompleted = false;
            Dictionary<string, string> configs = new Dictionary<string, string>();

            // Set to false when a link query fails. This skips every later query, so the document
            // keeps the message and status from the first stage that failed.
            bool isExportMap_OK = true;

            // Exceptions outside the per-query try blocks, such as casts or opening a connection,
            // are reported as an incorrect configuration.
            try
            {
                // Run the contract product map
                if ((contractProductExport.adaptorDataSource != null) && (contractProductExport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.SQLITE3) && (contractProductExport.exportFieldMap.ContainsKey("keyContractID")) && (contractProductExport.exportFieldMap.ContainsKey("keyProductID")))
                {
                    // Get the database connection
                    AdaptorDataSourceSQLiteDB dataSource = (AdaptorDataSourceSQLiteDB)contractProductExport.adaptorDataSource;
                    // The product link query runs only when its data source is set, is SQLite3,
                    // and maps both keyContractID and keyProductID. Otherwise it is skipped
                    // without error, and contracts get no product IDs.
                    SQLiteConnection dataConn = new SQLiteConnection(getDatabaseConnectionString(dataSource.dataSourceFilePath));

                    // Run the export
                    SQLiteCommand dataCommand = new SQLiteCommand(contractProductExport.builtDataQuery, dataConn);
                    dataConn.Open();
                    try
                    {
                        SQLiteDataReader dataReader = dataCommand.ExecuteReader();
                        // Every row of the link query is read. None are filtered except those with
                        // missing IDs.
                        while (dataReader.Read())
                        {
                            // Rows where either column is DBNull, or either trimmed value is empty
                            // or whitespace, add nothing to the map.
                            if (!(dataReader[contractProductExport.getDataMappingFieldAlias("keyContractID")] == DBNull.Value) && !(dataReader[contractProductExport.getDataMappingFieldAlias("keyProductID")] == DBNull.Value))
                            {
                                string keyContractID = dataReader[contractProductExport.getDataMappingFieldAlias("keyContractID")].ToString().Trim();
                                string keyProductID = dataReader[contractProductExport.getDataMappingFieldAlias("keyProductID")].ToString().Trim();
                                if ((!String.IsNullOrWhiteSpace(keyContractID)) && (!String.IsNullOrWhiteSpace(keyProductID)))
                                {
                                    List<string> tempProductList;
                                    // Existing contracts get the product appended to their list,
                                    // and new contracts start a one-item list.
                                    if (productIdMap.TryGetValue(keyContractID, out tempProductList))
                                    {
                                        tempProductList.Add(keyProductID);
                                    }
                                    else
                                    {
                                        productIdMap.Add(keyContractID, new List<string>() { keyProductID });
                                    }
                                }
                            }
                        }
                        dataReader.Close();
                    }
                    catch (Exception ex)
                    {
                        // The failure is recorded with its exception text and stops the account
                        // link and contract queries from running.
                        doc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Contract", 4, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                        doc.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        isExportMap_OK = false;
                    }
                    // Close the connection
                    dataConn.Close();
                }

                // Run the contract account map
                if (isExportMap_OK)
                {
                    // The account link query has the same preconditions as the product link query,
                    // with keyAccountID required in place of keyProductID.
                    if ((contractCustomerAccountExport.adaptorDataSource != null) && (contractCustomerAccountExport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.SQLITE3) && (contractCustomerAccountExport.exportFieldMap.ContainsKey("keyContractID")) && (contractCustomerAccountExport.exportFieldMap.ContainsKey("keyAccountID")))
                    {
                        // Get the database connection
                        AdaptorDataSourceSQLiteDB dataSource = (AdaptorDataSourceSQLiteDB)contractCustomerAccountExport.adaptorDataSource;
                        SQLiteConnection dataConn = new SQLiteConnection(getDatabaseConnectionString(dataSource.dataSourceFilePath));

                        // Run the export
                        SQLiteCommand dataCommand = new SQLiteCommand(contractCustomerAccountExport.builtDataQuery, dataConn);
                        dataConn.Open();
                        try
                        {
                            SQLiteDataReader dataReader = dataCommand.ExecuteReader();
                            while (dataReader.Read())
                            {
                                // Rows with a null or blank contract or account ID are ignored.
                                if (!(dataReader[contractCustomerAccountExport.getDataMappingFieldAlias("keyContractID")] == DBNull.Value) && !(dataReader[contractCustomerAccountExport.getDataMappingFieldAlias("keyAccountID")] == DBNull.Value))
                                {
                                    string keyContractID = dataReader[contractCustomerAccountExport.getDataMappingFieldAlias("keyContractID")].ToString().Trim();
                                    string keyAccountID = dataReader[contractCustomerAccountExport.getDataMappingFieldAlias("keyAccountID")].ToString().Trim();
                                    if ((!String.IsNullOrWhiteSpace(keyContractID)) && (!String.IsNullOrWhiteSpace(keyAccountID)))
                                    {
                                        List<string> tempAccountList;
                                        // Accounts are grouped under their contract ID the same
                                        // way products are.
                                        if (accountIdMap.TryGetValue(keyContractID, out tempAccountList))
                                        {
                                            tempAccountList.Add(keyAccountID);
                                        }
                                        else
                                        {
                                            accountIdMap.Add(keyContractID, new List<string>() { keyAccountID });
                                        }
                                    }
                                }
                            }
                            dataReader.Close();
                        }
                        catch (Exception ex)
                        {
                            // An account link failure also blocks the contract query, so no
                            // contracts are exported without their account links.
                            doc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Contract", 4, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                            doc.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                            isExportMap_OK = false;
                        }
                        // Close the connection
                        dataConn.Close();
                    }
                }

                // Run the contract export
                if (isExportMap_OK)
                {
                    // Get the database connection
                    AdaptorDataSourceSQLiteDB dataSource = (AdaptorDataSourceSQLiteDB)contractExport.adaptorDataSource;
                    // Unlike the link queries, the contract query has no data source type check. A
                    // cast or connection failure here falls to the outer catch.
                    SQLiteConnection dataConn = new SQLiteConnection(getDatabaseConnectionString(dataSource.dataSourceFilePath));

                    // Run the export
                    SQLiteCommand dataCommand = new SQLiteCommand(contractExport.builtDataQuery, dataConn);
                    dataConn.Open();
                    try
                    {
                        // Run the data reader to populate the container root record
                        dataCommand = new SQLiteCommand(contractExport.builtDataQuery, dataConn);
                        // The reader runs the contract mapping's prebuilt query unchanged, with no
                        // placeholders substituted.
                        SQLiteDataReader dataReader = dataCommand.ExecuteReader();
                        while (dataReader.Read())
                        {
                            // A row becomes a record only if keyContractID is mapped and not
                            // DBNull. Rows without it are skipped entirely.
                            if (contractExport.exportFieldMap.ContainsKey("keyContractID") && !(dataReader[contractExport.getDataMappingFieldAlias("keyContractID")] == DBNull.Value))
                            {
                                // Create a record
                                record = new ESDRecordCustomerAccountContract();

                                // Map the fields from the datasource
                                record.keyContractID = dataReader[contractExport.getDataMappingFieldAlias("keyContractID")].ToString().Trim();

                                // Contract code, description and type are copied as trimmed text
                                // when mapped and not null.
                                if (contractExport.exportFieldMap.ContainsKey("contractCode") && !(dataReader[contractExport.getDataMappingFieldAlias("contractCode")] == DBNull.Value))
                                {
                                    record.contractCode = dataReader[contractExport.getDataMappingFieldAlias("contractCode")].ToString().Trim();
                                }

                                if (contractExport.exportFieldMap.ContainsKey("description") && !(dataReader[contractExport.getDataMappingFieldAlias("description")] == DBNull.Value))
                                {
                                    record.description = dataReader[contractExport.getDataMappingFieldAlias("description")].ToString().Trim();
                                }

                                if (contractExport.exportFieldMap.ContainsKey("type") && !(dataReader[contractExport.getDataMappingFieldAlias("type")] == DBNull.Value))
                                {
                                    record.type = dataReader[contractExport.getDataMappingFieldAlias("type")].ToString().Trim();
                                }

                                if (contractExport.exportFieldMap.ContainsKey("expireDate") && !(dataReader[contractExport.getDataMappingFieldAlias("expireDate")] == DBNull.Value))
                                {
                                    // The expiry date may arrive either as a number or as date
                                    // text, and both are converted to a long.
                                    string expireDateText = dataReader[contractExport.getDataMappingFieldAlias("expireDate")].ToString().Trim();

                                    long expireValue = 0;
                                    // Text that parses as a whole number is used unchanged as the
                                    // expiry value.
                                    if (Int64.TryParse(expireDateText, out expireValue))
                                    {
                                        record.expireDate = expireValue;
                                    }
                                    else
                                    {
                                        try
                                        {
                                            // Other text is parsed as a date and converted to
                                            // milliseconds since 1970-01-01. For example,
                                            // 1970-01-02 gives 86400000.
                                            record.expireDate = (long)(DateTime.Parse(expireDateText) - new DateTime(1970, 1, 1)).TotalMilliseconds;
                                        }
                                        catch
                                        {
                                            // Text that is not a number and not a date gets the
                                            // millisecond count up to 9999-12-12, a far-future
                                            // expiry, instead of failing the row.
                                            record.expireDate = (long)(new DateTime(9999, 12, 12) - new DateTime(1970, 1, 1)).TotalMilliseconds;
                                        }
                                    }
                                }

                                if (contractExport.exportFieldMap.ContainsKey("forceContractPrice") && !(dataReader[contractExport.getDataMappingFieldAlias("forceContractPrice")] == DBNull.Value))
                                {
                                    string forceContractPrice = dataReader[contractExport.getDataMappingFieldAlias("forceContractPrice")].ToString().Trim();
                                    // Any value other than exactly "Y", such as "y" or "1", is
                                    // stored as "N". A null or unmapped column leaves the field
                                    // unset.
                                    record.forceContractPrice = "N";
                                    if (forceContractPrice == "Y")
                                    {
                                        record.forceContractPrice = "Y";
                                    }
                                }

                                List<string> tempProductList = null;
                                // Lookups use the trimmed contract ID, so link rows match only if
                                // their trimmed IDs are equal. Contracts with no link rows keep
                                // the default product list.
                                if (productIdMap.TryGetValue(record.keyContractID, out tempProductList))
                                {
                                    record.keyProductIDs = tempProductList.ToArray();
                                }
                                List<string> tempAccountList = null;
                                // Contracts with no account link rows keep the default account
                                // list.
                                if (accountIdMap.TryGetValue(record.keyContractID, out tempAccountList))
                                {
                                    record.keyAccountIDs = tempAccountList.ToArray();
                                }

                                // Add record to the collection
                                records.Add(record);
                            }
                        }

                        // The dataFields config describes the contract mapping's columns only, not
                        // the two link mappings.
                        configs.Add("dataFields", AdaptorDataSourceTypeSQLiteDB.generateColumnList(contractExport.exportFieldMap));
                        exportCompleted = true;
                        // On success the message carries the contract query text.
                        doc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Contract", 1, contractExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                    }
                    catch (Exception ex)
                    {
                        // A contract query failure leaves exportCompleted false, so no records or
                        // configs are attached even if some rows were read.
                        doc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Contract", 4, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                        doc.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }

                    // Close the connection
                    dataConn.Close();
                }
            }
            catch (Exception ex)
            {
                // Exceptions escaping the per-query handlers are reported as an incorrect
                // configuration.
                doc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Contract", 3, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                doc.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Success requires that the contract query finished. Skipped link queries do not
            // prevent it.
            if (exportCompleted)
            {
                // Return the documents as an array
                doc.dataRecords = records.ToArray();

                // Add a set of configs
                doc.configs = configs;

                doc.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            // The document is always returned, and the outcome is read from resultStatus and
            // message.
            return doc;
        }
    }
}
