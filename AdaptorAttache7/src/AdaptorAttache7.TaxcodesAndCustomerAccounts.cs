/*
 * Reads tax codes, customer accounts and customer account addresses from an Attache ODBC data
 * source and wraps each set of rows in an ESDocument response. Each method starts from an
 * unknown-error document and opens a connection built from the DataSourceName, DataSourceUserID
 * and DataSourceUserPassword adaptor properties. It fills records from a reader inside a nested
 * try, where the outer catch reports connection failures and the inner one reports query or
 * mapping failures. Tax codes come from a fixed query, while accounts and addresses run the
 * queries held in adaptorDataMappingList and copy only the fields that each mapping's
 * exportFieldMap contains. Records, the dataFields config and a success status are attached only
 * when the exportOK flag ends true, so a failed export returns its error status and message
 * without the records collected so far.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EcommerceStandardsDocuments;
using ConnectorLibrary;
using System.Data.Odbc;
using System.Text.RegularExpressions;

namespace AdaptorAttache7 {
    /// <summary>
    /// Data Export from Attache7 via ODBC database.
    /// </summary>
    public partial class AdaptorAttache7 : Adaptor
    {
        /// <summary>
        /// The method to obtain Taxcodes from Attache.
        /// </summary>
        /// <returns>An instance of utility ESDocumentTaxcode. Includes a list of taxcodes.</returns>
        public override ESDocumentTaxcode getTaxcodes()
        {
            // Log the request call generated via the SOAP Method.
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get taxcodes in " + CONNECTOR_INTERNAL_NAME + ".", "", MessageLogEvent.DEBUG);

            // Create response document.
            ESDocumentTaxcode resultDocument = new ESDocumentTaxcode(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain taxcodes from the adaptor's data source. Please inform us of this issue.", null);

            // Create Data records for response.
            List<ESDRecordTaxcode> ESDataRecords = new List<ESDRecordTaxcode>();

            // Create Data Record for iteration.
            ESDRecordTaxcode ESDataRecord = null;

            // Create boolean flag to indicate whether export has been successful.
            bool exportOK = false;

            // Create Configs.
            Dictionary<string, string> Configs = new Dictionary<string, string>();

            // Build the taxcode query (rates in the first 12 columns, descriptions in the next 12).
            string taxcodeQuery = setDatabaseSQLQueryHooks("SELECT TaxRate01, TaxRate02, TaxRate03, TaxRate04, TaxRate05, TaxRate06, TaxRate07, TaxRate08, TaxRate09, TaxRate10, TaxRate11, TaxRate12, TaxDesc01, TaxDesc02, TaxDesc03, TaxDesc04, TaxDesc05, TaxDesc06, TaxDesc07, TaxDesc08, TaxDesc09, TaxDesc10, TaxDesc11, TaxDesc12 FROM {dataTableNamePrefix}SYSFILE WHERE RecType=2");

            // Connect to database
            try
            {
                // The connection is created inside the outer try, so a failure to build or open it
                // lands in the outer catch and yields RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING
                // rather than a processing error.
                OdbcConnection DbConnection = new OdbcConnection(getODBCConnectionString(properties.getAdaptorProperty("DataSourceName"), properties.getAdaptorProperty("DataSourceUserID"), properties.getAdaptorProperty("DataSourceUserPassword")));

                // The command uses the query after setDatabaseSQLQueryHooks has processed it, so
                // the {dataTableNamePrefix} placeholder in the SYSFILE table name has already
                // passed through the hooks.
                OdbcCommand DbCommand = new OdbcCommand(taxcodeQuery, DbConnection);

                // Open Connection.
                DbConnection.Open();

                // Reading and mapping sit in their own try, so a failure there sets a processing
                // error but still reaches DbConnection.Close below. If Close itself throws, the
                // outer catch replaces that status with the connection error.
                try
                {
                    // Lock and load DbReader.
                    OdbcDataReader DbReader = DbCommand.ExecuteReader();

                    // Fetch results until empty.
                    while (DbReader.Read())
                    {
                        // Every row read is spread into twelve records, one per tax slot. If more
                        // than one SYSFILE row has RecType 2, the keys 1 to 12 repeat in the
                        // output.
                        for (int taxIndex = 0; taxIndex < 12; taxIndex++)
                        {
                            // Map to dataRecord.
                            ESDataRecord = new ESDRecordTaxcode();
                            // The key is the one-based slot number, so taxIndex 0 becomes "1" and
                            // taxIndex 11 becomes "12".
                            ESDataRecord.keyTaxcodeID = (taxIndex + 1).ToString();

                            // Descriptions sit twelve columns after their rates in the SELECT
                            // list. For example, taxIndex 2 reads its rate from column 2
                            // (TaxRate03) and its description from column 14 (TaxDesc03).
                            if (DbReader[taxIndex + 12] != DBNull.Value)
                            {
                                ESDataRecord.description = DbReader[taxIndex + 12].ToString();
                            }
                            else
                            {
                                // A null description falls back to a two-digit slot name built
                                // with the D2 format, so taxIndex 4 gives "Taxcode05" and taxIndex
                                // 11 gives "Taxcode12". An empty but non-null description is kept
                                // as it is.
                                ESDataRecord.description = "Taxcode" + (taxIndex + 1).ToString("D2");
                            }

                            // The rate has no DBNull check, and Convert.ToDecimal throws on
                            // DBNull. A null rate therefore ends the whole read in the inner
                            // catch, and no tax codes are returned at all.
                            ESDataRecord.taxcodePercentageRate = Convert.ToDecimal(DbReader[taxIndex]);
                            // Label and code both repeat the description, so two slots sharing a
                            // description produce records with the same taxcode.
                            ESDataRecord.taxcodeLabel = ESDataRecord.description;
                            ESDataRecord.taxcode = ESDataRecord.description;

                            // Records are only collected here; they reach the response after the
                            // connection is closed, and only if exportOK is set.
                            ESDataRecords.Add(ESDataRecord);
                        }
                    }

                    // Fill configs.
                    Configs.Add("dataFields", "accountingTaxcodeID,description,taxcodePercentageRate");

                    // Set success flag.
                    exportOK = true;

                    // The query text goes into the log detail, so the SQL that ran can be seen
                    // alongside the debug message.
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Taxcode data obtained from Attache7 data source.", taxcodeQuery, MessageLogEvent.DEBUG);
                }
                catch (Exception excp)
                {
                    // Log a message.
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain taxcode data from " + CONNECTOR_INTERNAL_NAME + " data source.", excp.Message, MessageLogEvent.ERROR);

                    // exportOK stays false on this path, so this message and status survive to the
                    // return and no partial records are attached.
                    resultDocument.message = "An error occurred whilst trying to obtain taxcode data from Attache. Either Attache's data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.";
                    resultDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }

                // Close Connection.
                DbConnection.Close();
            }
            catch (Exception excp)
            {
                // Log a message.
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to Attache datasource or close its connection.", excp.Message, MessageLogEvent.ERROR);

                // Reached when creating or opening the connection fails, or when closing it
                // throws. In the closing case it overwrites any processing error the inner catch
                // set.
                resultDocument.message = "The taxcodes could not be retrived from Attache due to Accounting connector application being unable to connect to Attache. Please review the credentials of Attache within the Accounting Connector application.";
                resultDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
            }

            // Configure response.
            if (exportOK)
            {
                // Configure the written data if the export was successfull.
                resultDocument.dataRecords = ESDataRecords.ToArray();

                // Configs is attached only on success, and its dataFields entry is a fixed string
                // rather than one generated from a field map.
                resultDocument.configs = Configs;

                // The success status and message overwrite the unknown-error defaults set when the
                // document was created.
                resultDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
                resultDocument.message = "Data successfully obtained.";
            }

            // Return response.
            return resultDocument;
        }

        /// <summary>
        /// The method to obtain Customer Accounts from Attache.
        /// </summary>
        /// <returns>An instance of utility ESDocumentCustomerAccount. Includes a list of customer accounts.</returns>
        public override ESDocumentCustomerAccount getCustomerAccounts()
        {
            // Log the request call generated via the SOAP Method.
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get user accounts in " + CONNECTOR_INTERNAL_NAME + ".", "", MessageLogEvent.DEBUG);

            // Create response document.
            ESDocumentCustomerAccount resultDocument = new ESDocumentCustomerAccount(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain user accounts from the accounting system. Please inform us of this issue.", null, null);

            // Create Data records for response.
            List<ESDRecordCustomerAccount> ESDataRecords = new List<ESDRecordCustomerAccount>();

            // Create Data Record for iteration.
            ESDRecordCustomerAccount ESDataRecord = null;

            // Create boolean flag to indicate whether export has been successful.
            bool exportOK = false;

            // Create Configs.
            Dictionary<string, string> Configs = new Dictionary<string, string>();

            // The export depends on a mapping registered under the key "useraccount". Without it,
            // or with an empty builtDataQuery, no connection is opened and the configuration error
            // further down is returned.
            AdaptorDataMapping exportDataCustomerAccount = null;

            if (adaptorDataMappingList.ContainsKey("useraccount"))
            {
                exportDataCustomerAccount = adaptorDataMappingList["useraccount"];
            }

            //Check for empty query!!!
            if ((exportDataCustomerAccount != null) && (exportDataCustomerAccount.builtDataQuery.Length > 0))
            {
                // Connect to database
                try
                {
                    // Same connection handling as the tax code export: a failure to build, open or
                    // close the connection yields RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING.
                    OdbcConnection DbConnection = new OdbcConnection(getODBCConnectionString(properties.getAdaptorProperty("DataSourceName"), properties.getAdaptorProperty("DataSourceUserID"), properties.getAdaptorProperty("DataSourceUserPassword")));

                    // The mapping's stored query goes through setDatabaseSQLQueryHooks before use,
                    // the same step applied to the fixed tax code query.
                    OdbcCommand DbCommand = new OdbcCommand(setDatabaseSQLQueryHooks(exportDataCustomerAccount.builtDataQuery), DbConnection);

                    // Open Connection.
                    DbConnection.Open();

                    // Any exception while reading or converting a row, such as a null discount,
                    // ends the whole read. Records collected before it are discarded because
                    // exportOK stays false.
                    try
                    {
                        // Lock and load DbReader.
                        OdbcDataReader DbReader = DbCommand.ExecuteReader();

                        // Fetch results until empty.
                        while (DbReader.Read())
                        {
                            // Map to dataRecord.
                            ESDataRecord = new ESDRecordCustomerAccount();

                            // Each field is read only if exportFieldMap has that key. The reader
                            // is then indexed by the alias from getDataMappingFieldAlias, which
                            // must match a column name in the query's result.
                            if (exportDataCustomerAccount.exportFieldMap.ContainsKey("keyCustomerAccountID"))
                            {
                                // A null column becomes an empty string here, since DBNull's
                                // ToString returns an empty string. After this line the key is
                                // null only when the mapping lacks keyCustomerAccountID.
                                ESDataRecord.keyCustomerAccountID = DbReader[exportDataCustomerAccount.getDataMappingFieldAlias("keyCustomerAccountID")].ToString().Trim();
                            }

                            // Reject account IDs containing illegal characters.
                            Regex illegalCharacters = new Regex("[\\<\\>\\$&'\\\"\\\\\\[\\]]+");

                            // A row is skipped with a warning when its key is unmapped or contains
                            // any of < > $ & ' " \ [ ], and one such character anywhere is enough.
                            // For example, "ACC&01" is rejected while "ACC-01" is kept, and the
                            // loop carries on with the next row.
                            if (ESDataRecord.keyCustomerAccountID == null || illegalCharacters.Match(ESDataRecord.keyCustomerAccountID).Success)
                            {
                                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to export customer account " + ESDataRecord.keyCustomerAccountID + " since it has illegal characters in its Key Customer Account ID.", "The Key Customer Account ID must not contain the characters <>$&'\"[].", MessageLogEvent.WARNING);
                            }
                            else
                            {
                                // The account code is always a copy of the key; no separate column
                                // is read for it.
                                ESDataRecord.customerAccountCode = ESDataRecord.keyCustomerAccountID;

                                if (exportDataCustomerAccount.exportFieldMap.ContainsKey("keyPriceLevelID"))
                                {
                                    ESDataRecord.keyPriceLevelID = DbReader[exportDataCustomerAccount.getDataMappingFieldAlias("keyPriceLevelID")].ToString().Trim();
                                }

                                // accountName is written into contactName. When contactName is
                                // also mapped, the assignment below runs second and its value is
                                // the one kept.
                                if (exportDataCustomerAccount.exportFieldMap.ContainsKey("accountName"))
                                {
                                    ESDataRecord.contactName = DbReader[exportDataCustomerAccount.getDataMappingFieldAlias("accountName")].ToString().Trim();
                                }

                                if (exportDataCustomerAccount.exportFieldMap.ContainsKey("contactName"))
                                {
                                    ESDataRecord.contactName = DbReader[exportDataCustomerAccount.getDataMappingFieldAlias("contactName")].ToString().Trim();
                                }

                                if (exportDataCustomerAccount.exportFieldMap.ContainsKey("orgName"))
                                {
                                    ESDataRecord.orgName = DbReader[exportDataCustomerAccount.getDataMappingFieldAlias("orgName")].ToString().Trim();
                                }

                                if (exportDataCustomerAccount.exportFieldMap.ContainsKey("email"))
                                {
                                    ESDataRecord.email = DbReader[exportDataCustomerAccount.getDataMappingFieldAlias("email")].ToString().Trim();
                                }

                                if (exportDataCustomerAccount.exportFieldMap.ContainsKey("accountClass"))
                                {
                                    ESDataRecord.accountClass = DbReader[exportDataCustomerAccount.getDataMappingFieldAlias("accountClass")].ToString().Trim();
                                }

                                if (exportDataCustomerAccount.exportFieldMap.ContainsKey("paymentTypes"))
                                {
                                    ESDataRecord.paymentTypes = DbReader[exportDataCustomerAccount.getDataMappingFieldAlias("paymentTypes")].ToString().Trim();
                                }

                                if (exportDataCustomerAccount.exportFieldMap.ContainsKey("keySalesRepID"))
                                {
                                    ESDataRecord.keySalesRepID = DbReader[exportDataCustomerAccount.getDataMappingFieldAlias("keySalesRepID")].ToString().Trim();
                                }

                                if (exportDataCustomerAccount.exportFieldMap.ContainsKey("territory"))
                                {
                                    ESDataRecord.territory = DbReader[exportDataCustomerAccount.getDataMappingFieldAlias("territory")].ToString().Trim();
                                }

                                if (exportDataCustomerAccount.exportFieldMap.ContainsKey("discount"))
                                {
                                    // Unlike balance and limit, discount has no DBNull check, so a
                                    // null discount column throws in Convert.ToDecimal and fails
                                    // the whole export.
                                    ESDataRecord.discount = Convert.ToDecimal(DbReader[exportDataCustomerAccount.getDataMappingFieldAlias("discount")]);
                                }
                                else
                                {
                                    // An unmapped discount is set to zero explicitly, whereas
                                    // unmapped balance and limit stay at the record's default.
                                    ESDataRecord.discount = decimal.Zero;
                                }

                                if (exportDataCustomerAccount.exportFieldMap.ContainsKey("shippingMethod"))
                                {
                                    ESDataRecord.shippingMethod = DbReader[exportDataCustomerAccount.getDataMappingFieldAlias("shippingMethod")].ToString().Trim();
                                }

                                // The raw value is stored here and checked against Y and N further
                                // down, after all fields are read.
                                if (exportDataCustomerAccount.exportFieldMap.ContainsKey("isOnHold"))
                                {
                                    ESDataRecord.isOnHold = DbReader[exportDataCustomerAccount.getDataMappingFieldAlias("isOnHold")].ToString().Trim();
                                }

                                if (exportDataCustomerAccount.exportFieldMap.ContainsKey("onHoldAction"))
                                {
                                    ESDataRecord.onHoldAction = DbReader[exportDataCustomerAccount.getDataMappingFieldAlias("onHoldAction")].ToString().Trim();
                                }

                                if (exportDataCustomerAccount.exportFieldMap.ContainsKey("outTermsAction"))
                                {
                                    ESDataRecord.outTermsAction = DbReader[exportDataCustomerAccount.getDataMappingFieldAlias("outTermsAction")].ToString().Trim();
                                }

                                if (exportDataCustomerAccount.exportFieldMap.ContainsKey("outCreditAction"))
                                {
                                    ESDataRecord.outCreditAction = DbReader[exportDataCustomerAccount.getDataMappingFieldAlias("outCreditAction")].ToString().Trim();
                                }

                                // Balance and limit are converted only when mapped and non-null,
                                // so a null column leaves the field untouched rather than failing
                                // the export.
                                if (exportDataCustomerAccount.exportFieldMap.ContainsKey("balance") && (DbReader[exportDataCustomerAccount.getDataMappingFieldAlias("balance")] != DBNull.Value))
                                {
                                    ESDataRecord.balance = Convert.ToDecimal(DbReader[exportDataCustomerAccount.getDataMappingFieldAlias("balance")]);
                                }

                                if (exportDataCustomerAccount.exportFieldMap.ContainsKey("limit") && (DbReader[exportDataCustomerAccount.getDataMappingFieldAlias("limit")] != DBNull.Value))
                                {
                                    ESDataRecord.limit = Convert.ToDecimal(DbReader[exportDataCustomerAccount.getDataMappingFieldAlias("limit")]);
                                }

                                if (exportDataCustomerAccount.exportFieldMap.ContainsKey("termsType") && (DbReader[exportDataCustomerAccount.getDataMappingFieldAlias("termsType")] != DBNull.Value))
                                {
                                    // Terms type is trimmed and upper-cased before the comparison
                                    // below, so the column's casing does not affect matching
                                    // against the constants.
                                    ESDataRecord.termsType = DbReader[exportDataCustomerAccount.getDataMappingFieldAlias("termsType")].ToString().Trim().ToUpper();

                                    // Only allow known payment terms types.
                                    if (ESDataRecord.termsType != ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_CASH_ON_DELIVERY &&
                                        ESDataRecord.termsType != ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_DAY_OF_MONTH &&
                                        ESDataRecord.termsType != ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_DAY_OF_MONTH_AFTER_DAY_OF_MONTH &&
                                        ESDataRecord.termsType != ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_GIVEN_NO_DAYS &&
                                        ESDataRecord.termsType != ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_NO_DAYS_AFTER_END_OF_MONTH)
                                    {
                                        // Any value matching none of the five listed constants
                                        // becomes ACCOUNT_PAYMENT_TERMS_NA. If termsType is
                                        // unmapped or null, this check is never reached and the
                                        // field keeps its default.
                                        ESDataRecord.termsType = ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_NA;
                                    }
                                }

                                // The comparison is exact and not upper-cased, so "Y" and "N"
                                // survive while "y", "Yes", an empty string or an unmapped null
                                // all become null.
                                if (ESDataRecord.isOnHold != "Y" && ESDataRecord.isOnHold != "N")
                                {
                                    ESDataRecord.isOnHold = null;
                                }

                                // Only OFF, BLOCK, WARN and WARNCC are kept, case-sensitive, so
                                // "warn" or an empty string from a null column ends up null. The
                                // two checks below apply the same rule to outTermsAction and
                                // outCreditAction.
                                if (ESDataRecord.onHoldAction != "OFF" && ESDataRecord.onHoldAction != "BLOCK" && ESDataRecord.onHoldAction != "WARN" && ESDataRecord.onHoldAction != "WARNCC")
                                {
                                    ESDataRecord.onHoldAction = null;
                                }

                                if (ESDataRecord.outTermsAction != "OFF" && ESDataRecord.outTermsAction != "BLOCK" && ESDataRecord.outTermsAction != "WARN" && ESDataRecord.outTermsAction != "WARNCC")
                                {
                                    ESDataRecord.outTermsAction = null;
                                }

                                if (ESDataRecord.outCreditAction != "OFF" && ESDataRecord.outCreditAction != "BLOCK" && ESDataRecord.outCreditAction != "WARN" && ESDataRecord.outCreditAction != "WARNCC")
                                {
                                    ESDataRecord.outCreditAction = null;
                                }

                                // Payment types are a comma-separated list, and RemoveEmptyEntries
                                // drops the blanks left by doubled or trailing commas. For
                                // example, "CASH,,CC," gives ["CASH", "CC"].
                                if (!string.IsNullOrWhiteSpace(ESDataRecord.paymentTypes))
                                {
                                    // Entries are not trimmed one by one, so "CASH, CC" yields
                                    // "CASH" and " CC" with a leading space.
                                    ESDataRecord.keyPaymentTypeIDs = ESDataRecord.paymentTypes.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                }
                                else
                                {
                                    // An unmapped or blank list gives an empty array rather than
                                    // null.
                                    ESDataRecord.keyPaymentTypeIDs = new string[0];
                                }

                                // Configure the written data.
                                ESDataRecords.Add(ESDataRecord);
                            }
                        }

                        // Fill configs.
                        Configs.Add("dataFields", generateColumnList(exportDataCustomerAccount.exportFieldMap));

                        // Set success flag.
                        exportOK = true;

                        // setDatabaseSQLQueryHooks is called again to put the query text into the
                        // log detail.
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "User account data obtained from " + CONNECTOR_INTERNAL_NAME + " data source.", setDatabaseSQLQueryHooks(exportDataCustomerAccount.builtDataQuery), MessageLogEvent.DEBUG);
                    }
                    catch (Exception excp)
                    {
                        // Log a message.
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain user account data from " + CONNECTOR_INTERNAL_NAME + " data source.", excp.Message, MessageLogEvent.ERROR);

                        // The status and message set here stay in the response because exportOK
                        // remains false.
                        resultDocument.message = "An error occurred whilst trying to obtain user account data from Attache. Either Attache's data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.";
                        resultDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }

                    // Close Connection.
                    DbConnection.Close();
                }
                catch (Exception excp)
                {
                    // Log a message.
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to " + CONNECTOR_INTERNAL_NAME + " datasource or close its connection.", excp.Message, MessageLogEvent.ERROR);

                    // This message is built with CONNECTOR_INTERNAL_NAME, the same name used in
                    // the log entries.
                    resultDocument.message = "The user accounts could not be retrived from Attache due to Accounting connector application being unable to connect to " + CONNECTOR_INTERNAL_NAME + ". Please review the credentials of " + CONNECTOR_INTERNAL_NAME + " within the Accounting Connector application.";
                    resultDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }
            }
            else
            {
                //Log a message.
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Export query was not generated.", "The generated export query was empty.", MessageLogEvent.ERROR);

                // Reached without any database access when the useraccount mapping is absent or
                // its built query is empty.
                resultDocument.message = "The user accounts could not be retrives from Attache due to the Price Level Export not being configured correctly. Please review the Accounting Connector application's User Account export.";
                resultDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Configure response.
            if (exportOK)
            {
                // Configure the written data if the export was successfull.
                resultDocument.dataRecords = ESDataRecords.ToArray();

                // dataFields is generated from the mapping's exportFieldMap. It therefore lists
                // the mapped fields even when every row was rejected and no records are returned.
                resultDocument.configs = Configs;

                resultDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
                resultDocument.message = "Data successfully obtained.";
            }

            // Return response.
            return resultDocument;
        }

        /// <summary>
        /// The method to obtain Customer Account Addresses from Attache.
        /// </summary>
        /// <returns>An instance of utility ESDocumentCustomerAccountAddress. Includes a list of account addresses.</returns>
        public override ESDocumentCustomerAccountAddress getCustomerAccountAddresses()
        {
            // Log the request call generated via the SOAP Method.
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get account addresses in " + CONNECTOR_INTERNAL_NAME + ".", "", MessageLogEvent.DEBUG);

            // Create response document.
            ESDocumentCustomerAccountAddress resultDocument = new ESDocumentCustomerAccountAddress(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain addresses from the accounting system. Please inform us of this issue.", new ESDRecordCustomerAccountAddress[0], null);

            // Create Data records for response.
            List<ESDRecordCustomerAccountAddress> ESDataRecords = new List<ESDRecordCustomerAccountAddress>();

            // Create Data Record for iteration.
            ESDRecordCustomerAccountAddress ESDataRecord = null;

            // Create boolean flag to indicate whether export has been successful.
            bool exportOK = false;

            // Create Configs.
            Dictionary<string, string> Configs = new Dictionary<string, string>();

            // Create Export Field Map.
            Dictionary<string, string[]> exportFieldMap = null;

            // Billing addresses are required: without the accountbillingaddress mapping or a
            // non-empty query, the method returns a configuration error and reads nothing.
            AdaptorDataMapping exportDataCustomerAccountBillingAddress = null;

            if (adaptorDataMappingList.ContainsKey("accountbillingaddress"))
            {
                exportDataCustomerAccountBillingAddress = adaptorDataMappingList["accountbillingaddress"];
            }

            // The delivery mapping is optional. If it is absent or its query is empty, the second
            // pass below breaks out and only the billing records are returned.
            AdaptorDataMapping exportDataCustomerAccountDeliveryAddress = null;

            if (adaptorDataMappingList.ContainsKey("accountdeliveryaddress"))
            {
                exportDataCustomerAccountDeliveryAddress = adaptorDataMappingList["accountdeliveryaddress"];
            }

            //Check for empty query!!!
            if ((exportDataCustomerAccountBillingAddress != null) && (exportDataCustomerAccountBillingAddress.builtDataQuery.Length > 0))
            {
                // Connect to database
                try
                {
                    // One connection serves both passes. A failure to open or close it sends
                    // control to the outer catch with the connection-missing status.
                    OdbcConnection DbConnection = new OdbcConnection(getODBCConnectionString(properties.getAdaptorProperty("DataSourceName"), properties.getAdaptorProperty("DataSourceUserID"), properties.getAdaptorProperty("DataSourceUserPassword")));

                    // The billing command is built first; on the second pass the delivery command
                    // replaces it.
                    OdbcCommand DbCommand = new OdbcCommand(setDatabaseSQLQueryHooks(exportDataCustomerAccountBillingAddress.builtDataQuery), DbConnection);

                    // exportDataToProcess names the mapping whose field map and aliases are used
                    // to read the current pass's rows.
                    AdaptorDataMapping exportDataToProcess = exportDataCustomerAccountBillingAddress;

                    // This is the default isPrimary for rows whose mapping has no isPrimary column
                    // or whose value is null. Billing rows count as primary, and the delivery pass
                    // switches this to "N".
                    string isPrimaryAddress = "Y";

                    // The map used for the dataFields config starts from the billing mapping's
                    // exportFieldMap and is extended during the delivery pass.
                    exportFieldMap = exportDataCustomerAccountBillingAddress.exportFieldMap;

                    // Open Connection.
                    DbConnection.Open();

                    // Pass 0 reads billing addresses and pass 1 reads delivery addresses into the
                    // same record list. Each pass has its own try, so a failed billing read does
                    // not stop the delivery read.
                    for (int a = 0; a < 2; ++a)
                    {
                        // Only the second pass swaps in the delivery query, mapping and isPrimary
                        // default.
                        if (a != 0)
                        {
                            //Check for empty query!!!
                            if ((exportDataCustomerAccountDeliveryAddress != null) && (exportDataCustomerAccountDeliveryAddress.builtDataQuery.Length > 0))
                            {
                                // The delivery command reuses the same open connection, and a
                                // successful billing pass closes its reader before this point.
                                DbCommand = new OdbcCommand(setDatabaseSQLQueryHooks(exportDataCustomerAccountDeliveryAddress.builtDataQuery), DbConnection);

                                //Update values for delivery address - replace the billing address values.
                                exportDataToProcess = exportDataCustomerAccountDeliveryAddress;

                                // Delivery rows without their own isPrimary value are marked "N".
                                isPrimaryAddress = "N";
                                
                                //Update export field map with new values (if they exist)
                                foreach(KeyValuePair<string, string[]> exportField in exportDataCustomerAccountDeliveryAddress.exportFieldMap)
                                {
                                    // Keys already present from the billing map keep their billing
                                    // values, and only fields unique to the delivery mapping are
                                    // added. The dataFields config therefore covers the union of
                                    // both maps.
                                    if (!exportFieldMap.ContainsKey(exportField.Key))
                                    {
                                        exportFieldMap.Add(exportField.Key, exportField.Value);
                                    }
                                }
                            }
                            else
                            {
                                //There is no delivery address, so exit loop and complete export without locking ODBC object.
                                break;
                            }
                        }

                        // A failure here logs the query with the error and sets a processing
                        // status, then the loop moves on to the next pass if there is one.
                        try
                        {
                            // Lock and load DbReader.
                            OdbcDataReader DbReader = DbCommand.ExecuteReader();

                            // Fetch results until empty.
                            while (DbReader.Read())
                            {
                                // Map to dataRecord.
                                ESDataRecord = new ESDRecordCustomerAccountAddress();

                                // The check is on the mapping, not the row, so if either key field
                                // is unmapped, every row of this pass is dropped without a log
                                // entry. A null key column still passes and becomes an empty
                                // string.
                                if (exportDataToProcess.exportFieldMap.ContainsKey("keyAddressID") && exportDataToProcess.exportFieldMap.ContainsKey("keyCustomerAccountID"))
                                {
                                    ESDataRecord.keyAddressID = DbReader[exportDataToProcess.getDataMappingFieldAlias("keyAddressID")].ToString().Trim();
                                    ESDataRecord.keyCustomerAccountID = DbReader[exportDataToProcess.getDataMappingFieldAlias("keyCustomerAccountID")].ToString().Trim();

                                    // Optional fields are set only when mapped and non-null, so
                                    // missing values stay at the record's default rather than
                                    // becoming empty strings.
                                    if (exportDataToProcess.exportFieldMap.ContainsKey("description") && (DbReader[exportDataToProcess.getDataMappingFieldAlias("description")] != DBNull.Value))
                                    {
                                        ESDataRecord.description = DbReader[exportDataToProcess.getDataMappingFieldAlias("description")].ToString().Trim();
                                    }

                                    if (exportDataToProcess.exportFieldMap.ContainsKey("orgName") && (DbReader[exportDataToProcess.getDataMappingFieldAlias("orgName")] != DBNull.Value))
                                    {
                                        ESDataRecord.orgName = DbReader[exportDataToProcess.getDataMappingFieldAlias("orgName")].ToString().Trim();
                                    }

                                    if (exportDataToProcess.exportFieldMap.ContainsKey("contact") && (DbReader[exportDataToProcess.getDataMappingFieldAlias("contact")] != DBNull.Value))
                                    {
                                        ESDataRecord.contact = DbReader[exportDataToProcess.getDataMappingFieldAlias("contact")].ToString().Trim();
                                    }

                                    if (exportDataToProcess.exportFieldMap.ContainsKey("phone") && (DbReader[exportDataToProcess.getDataMappingFieldAlias("phone")] != DBNull.Value))
                                    {
                                        ESDataRecord.phone = DbReader[exportDataToProcess.getDataMappingFieldAlias("phone")].ToString().Trim();
                                    }

                                    if (exportDataToProcess.exportFieldMap.ContainsKey("fax") && (DbReader[exportDataToProcess.getDataMappingFieldAlias("fax")] != DBNull.Value))
                                    {
                                        ESDataRecord.fax = DbReader[exportDataToProcess.getDataMappingFieldAlias("fax")].ToString().Trim();
                                    }

                                    if (exportDataToProcess.exportFieldMap.ContainsKey("address1") && (DbReader[exportDataToProcess.getDataMappingFieldAlias("address1")] != DBNull.Value))
                                    {
                                        ESDataRecord.address1 = DbReader[exportDataToProcess.getDataMappingFieldAlias("address1")].ToString().Trim();
                                    }

                                    if (exportDataToProcess.exportFieldMap.ContainsKey("address2") && (DbReader[exportDataToProcess.getDataMappingFieldAlias("address2")] != DBNull.Value))
                                    {
                                        ESDataRecord.address2 = DbReader[exportDataToProcess.getDataMappingFieldAlias("address2")].ToString().Trim();
                                    }

                                    if (exportDataToProcess.exportFieldMap.ContainsKey("address3") && (DbReader[exportDataToProcess.getDataMappingFieldAlias("address3")] != DBNull.Value))
                                    {
                                        ESDataRecord.address3 = DbReader[exportDataToProcess.getDataMappingFieldAlias("address3")].ToString().Trim();
                                    }

                                    if (exportDataToProcess.exportFieldMap.ContainsKey("region") && (DbReader[exportDataToProcess.getDataMappingFieldAlias("region")] != DBNull.Value))
                                    {
                                        ESDataRecord.region = DbReader[exportDataToProcess.getDataMappingFieldAlias("region")].ToString().Trim();
                                    }

                                    if (exportDataToProcess.exportFieldMap.ContainsKey("country") && (DbReader[exportDataToProcess.getDataMappingFieldAlias("country")] != DBNull.Value))
                                    {
                                        ESDataRecord.country = DbReader[exportDataToProcess.getDataMappingFieldAlias("country")].ToString().Trim();
                                    }

                                    if (exportDataToProcess.exportFieldMap.ContainsKey("postcode") && (DbReader[exportDataToProcess.getDataMappingFieldAlias("postcode")] != DBNull.Value))
                                    {
                                        ESDataRecord.postcode = DbReader[exportDataToProcess.getDataMappingFieldAlias("postcode")].ToString().Trim();
                                    }

                                    if (exportDataToProcess.exportFieldMap.ContainsKey("freightCode") && (DbReader[exportDataToProcess.getDataMappingFieldAlias("freightCode")] != DBNull.Value))
                                    {
                                        ESDataRecord.freightCode = DbReader[exportDataToProcess.getDataMappingFieldAlias("freightCode")].ToString().Trim();
                                    }

                                    // A mapped, non-null isPrimary column is taken as read, with
                                    // no check that it is Y or N.
                                    if (exportDataToProcess.exportFieldMap.ContainsKey("isPrimary") && (DbReader[exportDataToProcess.getDataMappingFieldAlias("isPrimary")] != DBNull.Value))
                                    {
                                        ESDataRecord.isPrimary = DbReader[exportDataToProcess.getDataMappingFieldAlias("isPrimary")].ToString().Trim();
                                    }
                                    else
                                    {
                                        // Otherwise the pass default applies: "Y" for billing rows
                                        // and "N" for delivery rows.
                                        ESDataRecord.isPrimary = isPrimaryAddress;
                                    }

                                    // Configure the written data.
                                    ESDataRecords.Add(ESDataRecord);
                                }

                            }

                            // Close DbReader.
                            DbReader.Close();

                            // Set success flag.
                            exportOK = true;

                            // The log names the current mapping's query, so the billing and
                            // delivery passes each record their own SQL.
                            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Account Address data obtained from Attache7 data source.", setDatabaseSQLQueryHooks(exportDataToProcess.builtDataQuery), MessageLogEvent.DEBUG);
                        }
                        catch (Exception excp)
                        {
                            // Log a message.
                            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain Account Addresses data from " + CONNECTOR_INTERNAL_NAME + " data source.", excp.Message + " Query: " + setDatabaseSQLQueryHooks(exportDataToProcess.builtDataQuery), MessageLogEvent.ERROR);

                            // Each failed pass overwrites this message and status. A later
                            // successful pass sets exportOK again, which lets the success block
                            // below replace them.
                            resultDocument.message = "An error occurred whilst trying to obtain Account Addresses data from Attache. Either Attache's data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.";
                            resultDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;

                            // exportOK reflects only the last pass that ran. A failed delivery
                            // pass clears it even after billing succeeded, dropping all records,
                            // while a successful delivery pass after a failed billing pass sets it
                            // again and returns only delivery records.
                            exportOK = false;
                        }

                    }

                    // Close Connection.
                    DbConnection.Close();
                }
                catch (Exception excp)
                {
                    // Log a message.
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to Attache datasource or close its connection.", excp.Message, MessageLogEvent.ERROR);

                    // Also reached when closing the connection fails after both passes,
                    // overwriting whatever status the passes left.
                    resultDocument.message = "The Account Addresses could not be retrived from Attache due to Accounting connector application being unable to connect to Attache. Please review the credentials of Attache within the Accounting Connector application.";
                    resultDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }
            }
            else
            {
                //Log a message.
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Export query was not generated.", "The generated export query was empty.", MessageLogEvent.ERROR);

                // This message uses CONNECTOR_EXTERNAL_NAME, whereas the log entries use the
                // internal name.
                resultDocument.message = "The Account Addresses could not be retrives from " + CONNECTOR_EXTERNAL_NAME + " due to the Account Addresses Export not being configured correctly. Please review the Accounting Connector application's Account Address export.";
                resultDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Configure response.
            if (exportOK)
            {
                // Fill configs.
                Configs.Add("dataFields", generateColumnList(exportFieldMap));

                // Configure the written data if the export was successfull.
                resultDocument.dataRecords = ESDataRecords.ToArray();

                // The dataFields config, generated just above from the merged billing and delivery
                // field map, is added only on success.
                resultDocument.configs = Configs;

                // The success status and message replace the unknown-error defaults or any error a
                // failed billing pass left behind.
                resultDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
                resultDocument.message = "Data successfully obtained.";
            }

            // Return response.
            return resultDocument;
        }
    }
}
