/*
 * Reads taxcode and customer account records from a SQLite database file and packs them into
 * ecommerce standards documents for export. Each method starts with a document set to an unknown
 * error and a preset message. It then runs the mapping's pre-built query and copies each mapped,
 * non-null column onto a record. Only when a full read finishes does it switch to success,
 * attaching the records and a "dataFields" config. The customer account export first runs optional
 * payment type and location link queries into per-account lists, then attaches those lists to
 * accounts from the main query by account key. Exceptions raised inside the try blocks become an
 * error status and message instead of propagating.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Data.SQLite;
using EcommerceStandardsDocuments;
using Newtonsoft.Json;
using ConnectorLibrary;

namespace AdaptorGeneric1
{
    partial class AdaptorDataSourceTypeSQLiteDB
    {
        /// <summary>
        /// Builds a taxcode document from the query held in dataExport. It returns success only
        /// after every row has been read; an empty query, a failed connection or a failed row read
        /// leaves an error status and no records. A query that returns zero rows still counts as
        /// success with an empty record array.
        /// </summary>
        public static ESDocumentTaxcode getTaxcodes(AdaptorGeneric1 adaptor, ConnectorLibrary.AdaptorDataMapping dataExport)
        {
            // The unknown-error status and preset message are what the caller gets if no later
            // branch overwrites them.
            ESDocumentTaxcode taxcodes = new ESDocumentTaxcode(WebResultConstants.RESULT_ERROR_UNKNOWN, ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Taxcode", 5, "", DATA_SOURCE_INTERNAL_NAME), null);
            List<ESDRecordTaxcode> tList = new List<ESDRecordTaxcode>();
            ESDRecordTaxcode t = null;
            // Set only after the reader loop completes. It is the single switch at the end that
            // attaches the records and marks success.
            bool hasData = false;
            Dictionary<string, string> configs = new Dictionary<string, string>();

            // An empty built query means the mapping has no query to run. No connection is opened
            // and the configuration error branch below is taken.
            if (dataExport.builtDataQuery.Length > 0)
            {
                try
                {
                    // If the mapping's source is not a SQLite source, this cast throws
                    // InvalidCastException. The outer catch reports that with the connection
                    // status.
                    ConnectorLibrary.AdaptorDataSourceSQLiteDB dataSourceSQLiteDB = (ConnectorLibrary.AdaptorDataSourceSQLiteDB)dataExport.adaptorDataSource;
                    // getDatabaseConnectionString turns the mapped file path into the connection
                    // string used here.
                    SQLiteConnection conn = new SQLiteConnection(getDatabaseConnectionString(dataSourceSQLiteDB.dataSourceFilePath));
                    SQLiteCommand cmd = new SQLiteCommand(dataExport.builtDataQuery, conn);
                    // Open sits outside the inner try, so a file that cannot be opened is reported
                    // by the outer catch rather than as a processing error.
                    conn.Open();
                    try
                    {
                        // Columns are looked up on each row by the alias that the mapping returns
                        // for each standard field name.
                        SQLiteDataReader oReader = cmd.ExecuteReader();
                        while (oReader.Read())
                        {
                            // A row becomes a record only when keyTaxcodeID is mapped and not
                            // null; other rows are dropped silently. If the key is not mapped at
                            // all, every row is dropped and the result is a success with no
                            // records.
                            if (dataExport.exportFieldMap.ContainsKey("keyTaxcodeID") && oReader[dataExport.getDataMappingFieldAlias("keyTaxcodeID")] != DBNull.Value)
                            {
                                t = new ESDRecordTaxcode();
                                t.keyTaxcodeID = oReader[dataExport.getDataMappingFieldAlias("keyTaxcodeID")].ToString();
                                // Optional fields follow the same rule: they are copied only when
                                // mapped and not null, otherwise the record's default stays.
                                // Values here are taken as they are, without trimming.
                                if (dataExport.exportFieldMap.ContainsKey("taxcode") && oReader[dataExport.getDataMappingFieldAlias("taxcode")] != DBNull.Value)
                                {
                                    t.taxcode = oReader[dataExport.getDataMappingFieldAlias("taxcode")].ToString();
                                }
                                if (dataExport.exportFieldMap.ContainsKey("taxcodeLabel") && oReader[dataExport.getDataMappingFieldAlias("taxcodeLabel")] != DBNull.Value)
                                {
                                    t.taxcodeLabel = oReader[dataExport.getDataMappingFieldAlias("taxcodeLabel")].ToString();
                                }
                                if (dataExport.exportFieldMap.ContainsKey("description") && oReader[dataExport.getDataMappingFieldAlias("description")] != DBNull.Value)
                                {
                                    t.description = oReader[dataExport.getDataMappingFieldAlias("description")].ToString();
                                }
                                if (dataExport.exportFieldMap.ContainsKey("taxcodePercentageRate") && oReader[dataExport.getDataMappingFieldAlias("taxcodePercentageRate")] != DBNull.Value)
                                {
                                    // Convert.ToDecimal throws on a value it cannot convert, such
                                    // as the text "abc". There is no local fallback here, unlike
                                    // the customer account amounts, so the inner catch ends the
                                    // whole export with a processing error.
                                    t.taxcodePercentageRate = Convert.ToDecimal(oReader[dataExport.getDataMappingFieldAlias("taxcodePercentageRate")]);
                                }
                                tList.Add(t);
                            }
                        }

                        // Records which fields were exported, built from the same field map used
                        // to read the rows.
                        configs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
                        hasData = true;
                        // The success message carries the executed query text.
                        taxcodes.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Taxcode", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                    }
                    catch (Exception ex)
                    {
                        // Reached when the query or a row conversion throws. Records read so far
                        // are not returned because hasData stays false.
                        taxcodes.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Taxcode", 4, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                        taxcodes.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }
                    // Runs once the inner try or its catch has completed.
                    conn.Close();
                }
                catch (Exception ex)
                {
                    // Connection-level failures end here with the connection status, including the
                    // cast and the Open above.
                    taxcodes.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Taxcode", 3, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                    taxcodes.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }
            }
            else
            {
                // Taken when the built query is empty; no database access happens on this path.
                taxcodes.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Taxcode", 2, "", DATA_SOURCE_INTERNAL_NAME);
                taxcodes.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Only a completed read attaches records and config, replacing any earlier status with
            // success.
            if (hasData)
            {
                taxcodes.dataRecords = (ESDRecordTaxcode[])tList.ToArray();
                taxcodes.configs = configs;
                taxcodes.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            return taxcodes;
        }

        /// <summary>
        /// Builds a customer account document from up to three queries run in a fixed order:
        /// payment type links, then location links, then the accounts themselves. The first two are
        /// optional and only run when their mapping exists with a SQLite source. They fill lookup
        /// tables keyed by account ID that the third query reads from, so they must run first. A
        /// processing failure in an earlier query skips all later ones.
        /// </summary>
        public static ESDocumentCustomerAccount getCustomerAccounts(AdaptorGeneric1 adaptor, ConnectorLibrary.AdaptorDataMapping dataExport, ConnectorLibrary.AdaptorDataMapping locationCustomerAccountExport, AdaptorDataMapping customerAccountPaymentTypesExport)
        {
            // Starts as an unknown error with a preset message and no records; this is returned
            // unless a later branch overwrites it.
            ESDocumentCustomerAccount customerAccounts = new ESDocumentCustomerAccount(WebResultConstants.RESULT_ERROR_UNKNOWN, ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account", 5, "", DATA_SOURCE_INTERNAL_NAME), null, null);
            List<ESDRecordCustomerAccount> caList = new List<ESDRecordCustomerAccount>();
            ESDRecordCustomerAccount ca = null;
            bool hasData = false;
            Dictionary<string, string> configs = new Dictionary<string, string>();
            // Maps an account key to the location IDs linked to it. It is filled by the location
            // query and read once per account in the main loop.
            Dictionary<string, List<string>> dataMappingLocationDict = new Dictionary<string, List<string>>();
            // Same shape as the location table, but it holds the payment type IDs linked to each
            // account.
            Dictionary<string, List<string>> dataMappingPaymentTypeDict = new Dictionary<string, List<string>>();
            ConnectorLibrary.AdaptorDataSourceSQLiteDB dataSourceSQLiteDB;
            // Cleared by a failed link query. It gates each later query, so the export stops at
            // the first processing error and keeps that error's message.
            bool dataSuccess = true;

            try
            {
                SQLiteCommand cmd;
                SQLiteDataReader oReader;
                SQLiteConnection conn;

                // Runs only with a non-null mapping whose source type is SQLITE3. Otherwise this
                // step is skipped and accounts simply get no payment type IDs.
                if (customerAccountPaymentTypesExport != null && customerAccountPaymentTypesExport.adaptorDataSource != null && customerAccountPaymentTypesExport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.SQLITE3)
                {
                    dataSourceSQLiteDB = (ConnectorLibrary.AdaptorDataSourceSQLiteDB)customerAccountPaymentTypesExport.adaptorDataSource;
                    conn = new SQLiteConnection(getDatabaseConnectionString(dataSourceSQLiteDB.dataSourceFilePath));
                    cmd = new SQLiteCommand(customerAccountPaymentTypesExport.builtDataQuery, conn);
                    conn.Open();
                    try
                    {
                        oReader = cmd.ExecuteReader();
                        while (oReader.Read())
                        {
                            // Rows with either ID null are skipped. Unlike the main export, these
                            // aliases are looked up without checking exportFieldMap first.
                            if (oReader[customerAccountPaymentTypesExport.getDataMappingFieldAlias("keyPaymentTypeID")] != DBNull.Value && oReader[customerAccountPaymentTypesExport.getDataMappingFieldAlias("keyCustomerAccountID")] != DBNull.Value)
                            {
                                // Both IDs are trimmed so they match the trimmed account keys used
                                // for lookup in the main loop; for example " C01 " and "C01" land
                                // under the same key.
                                String keyPaymentTypeID = oReader[customerAccountPaymentTypesExport.getDataMappingFieldAlias("keyPaymentTypeID")].ToString().Trim();
                                String keyCustomerAccountID = oReader[customerAccountPaymentTypesExport.getDataMappingFieldAlias("keyCustomerAccountID")].ToString().Trim();
                                // Values that are blank or whitespace-only after trimming are
                                // skipped as well.
                                if (!String.IsNullOrWhiteSpace(keyPaymentTypeID) && !String.IsNullOrWhiteSpace(keyCustomerAccountID))
                                {
                                    List<string> xPaymentTypeIDs;
                                    // Groups IDs by account. Pairs (C01,P1), (C01,P2) and (C02,P1)
                                    // give C01 -> [P1,P2] and C02 -> [P1]. Duplicate pairs are not
                                    // removed, so a repeated row repeats the ID.
                                    if (dataMappingPaymentTypeDict.TryGetValue(keyCustomerAccountID, out xPaymentTypeIDs))
                                    {
                                        // the key exists in the dictionary
                                        xPaymentTypeIDs.Add(keyPaymentTypeID);
                                    }
                                    else
                                    {
                                        // the key isn't in the dictionary.
                                        dataMappingPaymentTypeDict.Add(keyCustomerAccountID, new List<string>() { keyPaymentTypeID });
                                    }
                                }
                            }
                        }
                        oReader.Close();
                    }
                    catch (Exception ex)
                    {
                        customerAccounts.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account", 4, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                        customerAccounts.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        // This stops the location and account queries below. Because hasData stays
                        // false, this message and status are what get returned.
                        dataSuccess = false;
                    }
                    conn.Close();
                }

                // Skipped when the payment type query failed, and also when no SQLite location
                // mapping is given.
                if (dataSuccess && locationCustomerAccountExport != null && locationCustomerAccountExport.adaptorDataSource != null && locationCustomerAccountExport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.SQLITE3)
                {
                    dataSourceSQLiteDB = (ConnectorLibrary.AdaptorDataSourceSQLiteDB)locationCustomerAccountExport.adaptorDataSource;
                    conn = new SQLiteConnection(getDatabaseConnectionString(dataSourceSQLiteDB.dataSourceFilePath));
                    cmd = new SQLiteCommand(locationCustomerAccountExport.builtDataQuery, conn);
                    conn.Open();
                    try
                    {
                        oReader = cmd.ExecuteReader();
                        while (oReader.Read())
                        {
                            // keyAccountID is the field name this mapping uses for the account
                            // key, unlike keyCustomerAccountID in the other two mappings.
                            if (oReader[locationCustomerAccountExport.getDataMappingFieldAlias("keyLocationID")] != DBNull.Value && oReader[locationCustomerAccountExport.getDataMappingFieldAlias("keyAccountID")] != DBNull.Value)
                            {
                                String keyLocationID = oReader[locationCustomerAccountExport.getDataMappingFieldAlias("keyLocationID")].ToString().Trim();
                                String keyAccountID = oReader[locationCustomerAccountExport.getDataMappingFieldAlias("keyAccountID")].ToString().Trim();
                                if (!String.IsNullOrWhiteSpace(keyLocationID) && !String.IsNullOrWhiteSpace(keyAccountID))
                                {
                                    List<string> xLocationIDs;
                                    // Grouped the same way as payment types: each account key
                                    // gathers every linked location ID in query order.
                                    if (dataMappingLocationDict.TryGetValue(keyAccountID, out xLocationIDs))
                                    {
                                        // the key exists in the dictionary
                                        xLocationIDs.Add(keyLocationID);
                                    }
                                    else
                                    {
                                        // the key isn't in the dictionary.
                                        dataMappingLocationDict.Add(keyAccountID, new List<string>() { keyLocationID });
                                    }
                                }
                            }
                        }
                        oReader.Close();
                    }
                    catch (Exception ex)
                    {
                        customerAccounts.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account", 4, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                        customerAccounts.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        // Prevents the main account query from running, so only this error is
                        // reported.
                        dataSuccess = false;
                    }
                    conn.Close();
                }

                // The main query runs only if neither link query failed.
                if (dataSuccess)
                {
                    // Unlike the link mappings, the main mapping's source type is not checked. A
                    // non-SQLite source throws on this cast and is reported by the outer catch as
                    // an incorrect configuration.
                    dataSourceSQLiteDB = (ConnectorLibrary.AdaptorDataSourceSQLiteDB)dataExport.adaptorDataSource;
                    conn = new SQLiteConnection(getDatabaseConnectionString(dataSourceSQLiteDB.dataSourceFilePath));
                    cmd = new SQLiteCommand(dataExport.builtDataQuery, conn);
                    // A failed Open here, or in either step above, also ends in the outer catch.
                    conn.Open();
                    try
                    {
                        oReader = cmd.ExecuteReader();
                        while (oReader.Read())
                        {
                            // Every row becomes a record, even one without a key. Fields that are
                            // not mapped or are null keep the record's default.
                            ca = new ESDRecordCustomerAccount();

                            if (dataExport.exportFieldMap.ContainsKey("keyCustomerAccountID") && oReader[dataExport.getDataMappingFieldAlias("keyCustomerAccountID")] != DBNull.Value)
                            {
                                // All text fields are trimmed, which keeps this key comparable
                                // with the trimmed keys in the two lookup tables.
                                ca.keyCustomerAccountID = oReader[dataExport.getDataMappingFieldAlias("keyCustomerAccountID")].ToString().Trim();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("customerAccountCode") && oReader[dataExport.getDataMappingFieldAlias("customerAccountCode")] != DBNull.Value)
                            {
                                ca.customerAccountCode = oReader[dataExport.getDataMappingFieldAlias("customerAccountCode")].ToString().Trim();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("accountName") && oReader[dataExport.getDataMappingFieldAlias("accountName")] != DBNull.Value)
                            {
                                ca.accountName = oReader[dataExport.getDataMappingFieldAlias("accountName")].ToString().Trim();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("keyPriceLevelID") && oReader[dataExport.getDataMappingFieldAlias("keyPriceLevelID")] != DBNull.Value)
                            {
                                ca.keyPriceLevelID = oReader[dataExport.getDataMappingFieldAlias("keyPriceLevelID")].ToString().Trim();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("contactName") && oReader[dataExport.getDataMappingFieldAlias("contactName")] != DBNull.Value)
                            {
                                ca.contactName = oReader[dataExport.getDataMappingFieldAlias("contactName")].ToString().Trim();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("orgName") && oReader[dataExport.getDataMappingFieldAlias("orgName")] != DBNull.Value)
                            {
                                ca.orgName = oReader[dataExport.getDataMappingFieldAlias("orgName")].ToString().Trim();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("authorityNumbers") && oReader[dataExport.getDataMappingFieldAlias("authorityNumbers")] != DBNull.Value)
                            {
                                // The single column value becomes a one-element array and is not
                                // split, so "A,B" yields ["A,B"].
                                ca.authorityNumbers = new string[] { oReader[dataExport.getDataMappingFieldAlias("authorityNumbers")].ToString().Trim() };
                            }
                            if (dataExport.exportFieldMap.ContainsKey("authorityNumberLabels") && oReader[dataExport.getDataMappingFieldAlias("authorityNumberLabels")] != DBNull.Value)
                            {
                                // Wrapped the same way as authorityNumbers, so the two arrays each
                                // hold at most one entry.
                                ca.authorityNumberLabels = new string[] { oReader[dataExport.getDataMappingFieldAlias("authorityNumberLabels")].ToString().Trim() };
                            }

                            if (dataExport.exportFieldMap.ContainsKey("email") && oReader[dataExport.getDataMappingFieldAlias("email")] != DBNull.Value)
                            {
                                ca.email = oReader[dataExport.getDataMappingFieldAlias("email")].ToString().Trim();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("phone") && oReader[dataExport.getDataMappingFieldAlias("phone")] != DBNull.Value)
                            {
                                ca.phone = oReader[dataExport.getDataMappingFieldAlias("phone")].ToString().Trim();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("accountClass") && oReader[dataExport.getDataMappingFieldAlias("accountClass")] != DBNull.Value)
                            {
                                ca.accountClass = oReader[dataExport.getDataMappingFieldAlias("accountClass")].ToString().Trim();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("paymentTypes") && oReader[dataExport.getDataMappingFieldAlias("paymentTypes")] != DBNull.Value)
                            {
                                ca.paymentTypes = oReader[dataExport.getDataMappingFieldAlias("paymentTypes")].ToString().Trim();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("keySalesRepID") && oReader[dataExport.getDataMappingFieldAlias("keySalesRepID")] != DBNull.Value)
                            {
                                ca.keySalesRepID = oReader[dataExport.getDataMappingFieldAlias("keySalesRepID")].ToString().Trim();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("territory") && oReader[dataExport.getDataMappingFieldAlias("territory")] != DBNull.Value)
                            {
                                ca.territory = oReader[dataExport.getDataMappingFieldAlias("territory")].ToString().Trim();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("discount") && oReader[dataExport.getDataMappingFieldAlias("discount")] != DBNull.Value)
                            {
                                // If Convert.ToDecimal cannot handle the value, discount is set to
                                // 0 instead of failing the export. Balance and limit below do the
                                // same.
                                try
                                {
                                    ca.discount = Convert.ToDecimal(oReader[dataExport.getDataMappingFieldAlias("discount")]);
                                }
                                catch (Exception) { ca.discount = 0; }
                            }

                            if (dataExport.exportFieldMap.ContainsKey("shippingMethod") && oReader[dataExport.getDataMappingFieldAlias("shippingMethod")] != DBNull.Value)
                            {
                                ca.shippingMethod = oReader[dataExport.getDataMappingFieldAlias("shippingMethod")].ToString().Trim();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("isOnHold") && oReader[dataExport.getDataMappingFieldAlias("isOnHold")] != DBNull.Value)
                            {
                                ca.isOnHold = oReader[dataExport.getDataMappingFieldAlias("isOnHold")].ToString().Trim();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("isOutsideBalance") && oReader[dataExport.getDataMappingFieldAlias("isOutsideBalance")] != DBNull.Value)
                            {
                                ca.isOutsideBalance = oReader[dataExport.getDataMappingFieldAlias("isOutsideBalance")].ToString().Trim();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("isOutsideTerms") && oReader[dataExport.getDataMappingFieldAlias("isOutsideTerms")] != DBNull.Value)
                            {
                                ca.isOutsideTerms = oReader[dataExport.getDataMappingFieldAlias("isOutsideTerms")].ToString().Trim();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("onHoldAction") && oReader[dataExport.getDataMappingFieldAlias("onHoldAction")] != DBNull.Value)
                            {
                                ca.onHoldAction = oReader[dataExport.getDataMappingFieldAlias("onHoldAction")].ToString().Trim();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("outTermsAction") && oReader[dataExport.getDataMappingFieldAlias("outTermsAction")] != DBNull.Value)
                            {
                                ca.outTermsAction = oReader[dataExport.getDataMappingFieldAlias("outTermsAction")].ToString().Trim();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("outCreditAction") && oReader[dataExport.getDataMappingFieldAlias("outCreditAction")] != DBNull.Value)
                            {
                                ca.outCreditAction = oReader[dataExport.getDataMappingFieldAlias("outCreditAction")].ToString().Trim();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("balance") && oReader[dataExport.getDataMappingFieldAlias("balance")] != DBNull.Value)
                            {
                                try
                                {
                                    ca.balance = Convert.ToDecimal(oReader[dataExport.getDataMappingFieldAlias("balance")]);
                                }
                                catch (Exception) { ca.balance = 0; }
                            }

                            if (dataExport.exportFieldMap.ContainsKey("limit") && oReader[dataExport.getDataMappingFieldAlias("limit")] != DBNull.Value)
                            {
                                try
                                {
                                    ca.limit = Convert.ToDecimal(oReader[dataExport.getDataMappingFieldAlias("limit")]);
                                }
                                catch (Exception) { ca.limit = 0; }
                            }

                            if (dataExport.exportFieldMap.ContainsKey("termsType") && oReader[dataExport.getDataMappingFieldAlias("termsType")] != DBNull.Value)
                            {
                                ca.termsType = oReader[dataExport.getDataMappingFieldAlias("termsType")].ToString().Trim();

                                // Any termsType other than the five listed constants, compared
                                // exactly after trimming, is replaced with
                                // ACCOUNT_PAYMENT_TERMS_NA. This check only runs when the column
                                // is mapped and not null.
                                if (ca.termsType != ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_CASH_ON_DELIVERY
                                    && ca.termsType != ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_DAY_OF_MONTH
                                    && ca.termsType != ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_DAY_OF_MONTH_AFTER_DAY_OF_MONTH
                                    && ca.termsType != ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_GIVEN_NO_DAYS
                                    && ca.termsType != ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_NO_DAYS_AFTER_END_OF_MONTH)
                                {
                                    ca.termsType = ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_NA;
                                }
                            }

                            // The three action fields keep only the exact values OFF, BLOCK, WARN
                            // or WARNCC; anything else, including lowercase "warn", becomes null.
                            // These checks run after reading, so they also apply when the column
                            // was never mapped.
                            if (ca.onHoldAction != "OFF" && ca.onHoldAction != "BLOCK" && ca.onHoldAction != "WARN" && ca.onHoldAction != "WARNCC")
                            {
                                ca.onHoldAction = null;
                            }

                            if (ca.outTermsAction != "OFF" && ca.outTermsAction != "BLOCK" && ca.outTermsAction != "WARN" && ca.outTermsAction != "WARNCC")
                            {
                                ca.outTermsAction = null;
                            }

                            if (ca.outCreditAction != "OFF" && ca.outCreditAction != "BLOCK" && ca.outCreditAction != "WARN" && ca.outCreditAction != "WARNCC")
                            {
                                ca.outCreditAction = null;
                            }

                            // The terms fields are read after the action checks; their order does
                            // not matter because none of the checks touch them.
                            if (dataExport.exportFieldMap.ContainsKey("termsDescription") && oReader[dataExport.getDataMappingFieldAlias("termsDescription")] != DBNull.Value)
                            {
                                ca.termsDescription = oReader[dataExport.getDataMappingFieldAlias("termsDescription")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("termsValue1") && oReader[dataExport.getDataMappingFieldAlias("termsValue1")] != DBNull.Value)
                            {
                                ca.termsValue1 = oReader[dataExport.getDataMappingFieldAlias("termsValue1")].ToString().Trim();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("termsValue2") && oReader[dataExport.getDataMappingFieldAlias("termsValue2")] != DBNull.Value)
                            {
                                ca.termsValue2 = oReader[dataExport.getDataMappingFieldAlias("termsValue2")].ToString().Trim();
                            }

                            // The three flags keep only exactly "Y" or "N"; for example "y", "Yes"
                            // or "1" become null.
                            if (ca.isOnHold != "Y" && ca.isOnHold != "N")
                            {
                                ca.isOnHold = null;
                            }

                            if (ca.isOutsideBalance != "Y" && ca.isOutsideBalance != "N")
                            {
                                ca.isOutsideBalance = null;
                            }

                            if (ca.isOutsideTerms != "Y" && ca.isOutsideTerms != "N")
                            {
                                ca.isOutsideTerms = null;
                            }

                            List<string> xCALocationIDs = null;
                            // Attaches the location IDs gathered earlier for this account.
                            // Accounts with no entry keep their default.
                            if (dataMappingLocationDict.TryGetValue(ca.keyCustomerAccountID, out xCALocationIDs))
                            {
                                // the key exists in the dictionary
                                ca.keyLocationIDs = xCALocationIDs.ToArray();
                            }

                            List<string> xCAPaymentTypeIDs = null;
                            // Attaches the payment type IDs gathered by the first query, in the
                            // same way.
                            if (dataMappingPaymentTypeDict.TryGetValue(ca.keyCustomerAccountID, out xCAPaymentTypeIDs))
                            {
                                // the key exists in the dictionary
                                ca.keyPaymentTypeIDs = xCAPaymentTypeIDs.ToArray();
                            }

                            caList.Add(ca);
                        }
                        // Reached only after the reader is exhausted, so zero rows still produce
                        // success with an empty record array.
                        configs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
                        hasData = true;
                        customerAccounts.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                    }
                    catch (Exception ex)
                    {
                        // A throw inside the loop means none of the accounts read so far are
                        // returned.
                        customerAccounts.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account", 4, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                        customerAccounts.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }
                    conn.Close();
                }
            }
            catch (Exception ex)
            {
                // Catches exceptions thrown outside the inner blocks, such as a failed Open or the
                // cast on the main mapping. These are reported as an incorrect configuration, and
                // hasData stays false.
                customerAccounts.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account", 3, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                customerAccounts.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Only a finished main read attaches the accounts and config and overrides any earlier
            // status with success.
            if (hasData)
            {
                customerAccounts.dataRecords = (ESDRecordCustomerAccount[])caList.ToArray();
                customerAccounts.configs = configs;
                customerAccounts.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            return customerAccounts;
        }
    }
}
