/*
 * Reads taxcode and customer account data from ODBC data sources through pre-built queries and
 * packs the rows into result documents for export. Each method creates its document with an
 * unknown-error status first and switches it to success only after the main query has been read to
 * the end; at that point it also attaches the records and a "dataFields" config. Any earlier
 * failure leaves an error status and a message built by Adaptor.setDataExportMessage. Reader
 * column names come from the mapping's getDataMappingFieldAlias, and a field is copied only when
 * the export field map contains its key and the value is not DBNull. The customer account method
 * first runs two optional side queries that fill lookup maps keyed by account ID, so those must
 * finish before the main read attaches their lists to each record.
 */
using EcommerceStandardsDocuments;
using xcs = ConnectorLibrary;
using ConnectorLibrary;
using System;
using System.Collections.Generic;
using System.Data.Odbc;

namespace AdaptorGeneric1
{
    public partial class AdaptorDataSourceTypeODBC
    {
        /// <summary>
        /// Runs the taxcode export query and returns a taxcode document. An empty builtDataQuery
        /// gives incorrect-configuration status. A failed cast or connection open gives
        /// connection-missing status, and a failure while reading gives data-source-processing
        /// status. Otherwise the result is success with one record per row that has a non-null
        /// keyTaxcodeID, and zero records still counts as success.
        /// </summary>
        public static ESDocumentTaxcode getTaxcodes(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport)
        {
            // The document starts in a failed state (unknown error, message code 5), so every path
            // that does not reach the success block at the end returns an error without further
            // work.
            ESDocumentTaxcode document = new ESDocumentTaxcode(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Taxcode", 5, "", DATA_SOURCE_INTERNAL_NAME), null);
            List<ESDRecordTaxcode> records = new List<ESDRecordTaxcode>();
            ESDRecordTaxcode record = null;
            AdaptorDataSourceODBC dataSource = null;

            // Set only after the whole reader loop completes; it is the single switch that later
            // copies records and config into the document.
            bool dataDocumentResults = false;
            Dictionary<String, String> documentConfig = new Dictionary<String, String>();
            // An empty query is treated as a configuration problem: no connection is attempted and
            // the else branch sets the status.
            if (dataExport.builtDataQuery.Length > 0)
            {
                try
                {
                    // The cast throws if the mapping's data source is not the ODBC type; that
                    // exception, like a failed Open, lands in the outer catch and yields
                    // connection-missing status.
                    dataSource = (AdaptorDataSourceODBC)dataExport.adaptorDataSource;
                    OdbcConnection ODBCCon = new OdbcConnection(getODBCConnectionString(dataSource.dataSourceName, dataSource.dataSourceUserName, dataSource.dataSourceUserPassword));
                    var Cmd = new OdbcCommand(dataExport.builtDataQuery, ODBCCon);
                    ODBCCon.Open();
                    try
                    {
                        // Exceptions from here on end the whole export, not just the current row.
                        // These include a mapped column that is absent from the result set and a
                        // value that cannot be converted to decimal.
                        OdbcDataReader odbcDataReader = Cmd.ExecuteReader();
                        while (odbcDataReader.Read())
                        {
                            // The ID gates the whole row: if keyTaxcodeID is not mapped, or its
                            // value is DBNull for this row, no record is created, so an unmapped
                            // ID yields an empty but successful document.
                            if (dataExport.exportFieldMap.ContainsKey("keyTaxcodeID") && odbcDataReader[dataExport.getDataMappingFieldAlias("keyTaxcodeID")] != DBNull.Value)
                            {
                                record = new ESDRecordTaxcode();
                                record.keyTaxcodeID = odbcDataReader[dataExport.getDataMappingFieldAlias("keyTaxcodeID")].ToString();
                                if (dataExport.exportFieldMap.ContainsKey("taxcode") && odbcDataReader[dataExport.getDataMappingFieldAlias("taxcode")] != DBNull.Value)
                                {
                                    record.taxcode = odbcDataReader[dataExport.getDataMappingFieldAlias("taxcode")].ToString();
                                }
                                if (dataExport.exportFieldMap.ContainsKey("taxcodeLabel") && odbcDataReader[dataExport.getDataMappingFieldAlias("taxcodeLabel")] != DBNull.Value)
                                {
                                    record.taxcodeLabel = odbcDataReader[dataExport.getDataMappingFieldAlias("taxcodeLabel")].ToString();
                                }
                                if (dataExport.exportFieldMap.ContainsKey("description") && odbcDataReader[dataExport.getDataMappingFieldAlias("description")] != DBNull.Value)
                                {
                                    record.description = odbcDataReader[dataExport.getDataMappingFieldAlias("description")].ToString();
                                }
                                if (dataExport.exportFieldMap.ContainsKey("taxcodePercentageRate") && odbcDataReader[dataExport.getDataMappingFieldAlias("taxcodePercentageRate")] != DBNull.Value)
                                {
                                    // This conversion has no local try/catch. A value such as
                                    // "abc" makes Convert.ToDecimal throw a FormatException, which
                                    // ends the read and sets processing-error status for the whole
                                    // document.
                                    record.taxcodePercentageRate = Convert.ToDecimal(odbcDataReader[dataExport.getDataMappingFieldAlias("taxcodePercentageRate")]);
                                }
                                records.Add(record);
                            }
                        }

                        // Reached only if the loop finished; the field list is stored under
                        // "dataFields", and the message is rebuilt with code 1 and the query text.
                        documentConfig.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
                        dataDocumentResults = true;
                        document.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Taxcode", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                    }
                    catch (Exception e)
                    {
                        Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Taxcode", 4, e.Message, DATA_SOURCE_INTERNAL_NAME);
                        // This status is kept because dataDocumentResults stays false, so the
                        // success block below is skipped.
                        document.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }
                    // Runs after both the normal path and the caught-read-failure path of the
                    // inner try.
                    ODBCCon.Close();
                }
                catch (Exception e)
                {
                    Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Taxcode", 3, e.Message, DATA_SOURCE_INTERNAL_NAME);
                    document.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }
            }
            else
            {
                Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Taxcode", 2, "", DATA_SOURCE_INTERNAL_NAME);
                document.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Only a fully read result set gets here with true; records.ToArray() may still be an
            // empty array.
            if (dataDocumentResults)
            {
                document.dataRecords = records.ToArray();
                document.configs = documentConfig;
                document.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }
            return document;
        }

        /// <summary>
        /// Builds a customer account document from up to three queries. Optional payment-type and
        /// location queries run first and fill maps from account ID to ID lists; the main query
        /// then turns every row into a record and attaches those lists. A side query runs only when
        /// its mapping and data source exist and the data source type is ODBC; otherwise its map
        /// stays empty and records get no keyPaymentTypeIDs or keyLocationIDs. A read failure in
        /// any query stops the rest with processing-error status, and any other exception gives
        /// incorrect-configuration status.
        /// </summary>
        public static ESDocumentCustomerAccount getCustomerAccounts(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, AdaptorDataMapping locationCustomerAccountExport, AdaptorDataMapping customerAccountPaymentTypesExport)
        {
            ESDocumentCustomerAccount document = new ESDocumentCustomerAccount(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account", 5, "", DATA_SOURCE_INTERNAL_NAME), null, null);
            List<ESDRecordCustomerAccount> records = new List<ESDRecordCustomerAccount>();
            ESDRecordCustomerAccount record = null;
            AdaptorDataSourceODBC dataSource = null;

            bool dataDocumentResults = false;
            Dictionary<String, String> documentConfig = new Dictionary<String, String>();
            // Maps a trimmed account ID, with its letter case kept, to its location IDs in the
            // order the rows arrive.
            Dictionary<String, List<String>> customerAccountLocationMap = new Dictionary<String, List<String>>();
            // Maps an account ID, trimmed and upper-cased, to its payment type IDs; the lookup
            // further down upper-cases the record ID to match these keys.
            Dictionary<String, List<String>> customerAccountPaymentTypeMap = new Dictionary<String, List<String>>();

            // Cleared by a failed side query so that the remaining queries are skipped and the
            // processing-error status set there is what gets returned.
            bool continueProcesing = true;
            try
            {
                // The null checks come before the type check, so a missing mapping or data source
                // just skips this step instead of throwing.
                if (customerAccountPaymentTypesExport != null && customerAccountPaymentTypesExport.adaptorDataSource != null && customerAccountPaymentTypesExport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.ODBC)
                {
                    dataSource = (AdaptorDataSourceODBC)customerAccountPaymentTypesExport.adaptorDataSource;
                    OdbcConnection ODBCCon = new OdbcConnection(getODBCConnectionString(dataSource.dataSourceName, dataSource.dataSourceUserName, dataSource.dataSourceUserPassword));
                    OdbcCommand Cmd = new OdbcCommand(customerAccountPaymentTypesExport.builtDataQuery, ODBCCon);
                    ODBCCon.Open();
                    try
                    {
                        OdbcDataReader odbcDataReader = Cmd.ExecuteReader();
                        while (odbcDataReader.Read())
                        {
                            // There is no ContainsKey guard here, so both aliases must exist as
                            // columns; otherwise the reader throws and the catch stops all
                            // processing. Rows with DBNull in either column are skipped.
                            if (odbcDataReader[customerAccountPaymentTypesExport.getDataMappingFieldAlias("keyPaymentTypeID")] != DBNull.Value && odbcDataReader[customerAccountPaymentTypesExport.getDataMappingFieldAlias("keyCustomerAccountID")] != DBNull.Value)
                            {
                                String keyPaymentTypeID = odbcDataReader[customerAccountPaymentTypesExport.getDataMappingFieldAlias("keyPaymentTypeID")].ToString().Trim();
                                // Example: rows (" abc ", "CASH") and ("ABC", "CARD") both give
                                // key "ABC", so the map holds "ABC" -> ["CASH", "CARD"].
                                // Duplicates are not collapsed: the same pair twice adds the ID
                                // twice.
                                String keyCustomerAccountID = odbcDataReader[customerAccountPaymentTypesExport.getDataMappingFieldAlias("keyCustomerAccountID")].ToString().Trim().ToUpper();
                                // Values that are empty or whitespace-only after trimming are
                                // dropped, so they never create an empty key or an empty list
                                // entry.
                                if (!String.IsNullOrWhiteSpace(keyPaymentTypeID) && !String.IsNullOrWhiteSpace(keyCustomerAccountID))
                                {
                                    List<String> keyPaymentTypeIDs;
                                    // Looking up first and then appending keeps one list per
                                    // account and preserves row order within it.
                                    if (customerAccountPaymentTypeMap.TryGetValue(keyCustomerAccountID, out keyPaymentTypeIDs))
                                    {
                                        keyPaymentTypeIDs.Add(keyPaymentTypeID);
                                    }
                                    else
                                    {
                                        customerAccountPaymentTypeMap.Add(keyCustomerAccountID, new List<string>() { keyPaymentTypeID });
                                    }
                                }
                            }
                        }
                        odbcDataReader.Close();
                    }
                    catch (Exception e)
                    {
                        // Message code 4 carries the exception text, and with continueProcesing
                        // false neither the location query nor the main query runs.
                        document.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account", 4, e.Message, DATA_SOURCE_INTERNAL_NAME);
                        document.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        continueProcesing = false;
                    }
                    ODBCCon.Close();
                }

                // Runs only if the payment-type step did not fail; a payment-type step that was
                // skipped because its mapping was null or not ODBC still lets this one run.
                if (continueProcesing && locationCustomerAccountExport != null && locationCustomerAccountExport.adaptorDataSource != null && locationCustomerAccountExport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.ODBC)
                {
                    dataSource = (AdaptorDataSourceODBC)locationCustomerAccountExport.adaptorDataSource;
                    OdbcConnection ODBCCon = new OdbcConnection(getODBCConnectionString(dataSource.dataSourceName, dataSource.dataSourceUserName, dataSource.dataSourceUserPassword));
                    OdbcCommand Cmd = new OdbcCommand(locationCustomerAccountExport.builtDataQuery, ODBCCon);
                    ODBCCon.Open();
                    try
                    {
                        OdbcDataReader odbcDataReader = Cmd.ExecuteReader();
                        while (odbcDataReader.Read())
                        {
                            // Same rule as the payment-type query: both columns must exist, and
                            // rows with DBNull in either are skipped.
                            if (odbcDataReader[locationCustomerAccountExport.getDataMappingFieldAlias("keyLocationID")] != DBNull.Value && odbcDataReader[locationCustomerAccountExport.getDataMappingFieldAlias("keyAccountID")] != DBNull.Value)
                            {
                                String keyLocationID = odbcDataReader[locationCustomerAccountExport.getDataMappingFieldAlias("keyLocationID")].ToString().Trim();
                                // The account ID here is trimmed but keeps its case, and the later
                                // lookup uses the record's trimmed ID unchanged, so "abc" and
                                // "ABC" fall into different entries.
                                String keyAccountID = odbcDataReader[locationCustomerAccountExport.getDataMappingFieldAlias("keyAccountID")].ToString().Trim();
                                if (!String.IsNullOrWhiteSpace(keyLocationID) && !String.IsNullOrWhiteSpace(keyAccountID))
                                {
                                    List<String> keyLocationIDs;
                                    if (customerAccountLocationMap.TryGetValue(keyAccountID, out keyLocationIDs))
                                    {
                                        keyLocationIDs.Add(keyLocationID);
                                    }
                                    else
                                    {
                                        customerAccountLocationMap.Add(keyAccountID, new List<string>() { keyLocationID });
                                    }
                                }
                            }
                        }
                        odbcDataReader.Close();
                    }
                    catch (Exception e)
                    {
                        document.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account", 4, e.Message, DATA_SOURCE_INTERNAL_NAME);
                        document.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        continueProcesing = false;
                    }
                    ODBCCon.Close();
                }

                // The main query runs when neither side query failed, whether or not the side
                // queries ran at all.
                if (continueProcesing)
                {
                    // The main data source has no type check. A non-ODBC one fails the cast and a
                    // null one fails on its first property read; both end in the outer catch.
                    dataSource = (AdaptorDataSourceODBC)dataExport.adaptorDataSource;
                    OdbcConnection ODBCCon = new OdbcConnection(getODBCConnectionString(dataSource.dataSourceName, dataSource.dataSourceUserName, dataSource.dataSourceUserPassword));
                    OdbcCommand Cmd = new OdbcCommand(dataExport.builtDataQuery, ODBCCon);
                    ODBCCon.Open();
                    try
                    {
                        OdbcDataReader odbcDataReader = Cmd.ExecuteReader();
                        while (odbcDataReader.Read())
                        {
                            // Every row becomes a record, even one with no mapped or non-null
                            // keyCustomerAccountID; such a record simply gets no location or
                            // payment-type lists.
                            record = new ESDRecordCustomerAccount();
                            if (dataExport.exportFieldMap.ContainsKey("keyCustomerAccountID") && odbcDataReader[dataExport.getDataMappingFieldAlias("keyCustomerAccountID")] != DBNull.Value)
                            {
                                record.keyCustomerAccountID = odbcDataReader[dataExport.getDataMappingFieldAlias("keyCustomerAccountID")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("customerAccountCode") && odbcDataReader[dataExport.getDataMappingFieldAlias("customerAccountCode")] != DBNull.Value)
                            {
                                record.customerAccountCode = odbcDataReader[dataExport.getDataMappingFieldAlias("customerAccountCode")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("accountName") && odbcDataReader[dataExport.getDataMappingFieldAlias("accountName")] != DBNull.Value)
                            {
                                record.accountName = odbcDataReader[dataExport.getDataMappingFieldAlias("accountName")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("keyPriceLevelID") && odbcDataReader[dataExport.getDataMappingFieldAlias("keyPriceLevelID")] != DBNull.Value)
                            {
                                record.keyPriceLevelID = odbcDataReader[dataExport.getDataMappingFieldAlias("keyPriceLevelID")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("contactName") && odbcDataReader[dataExport.getDataMappingFieldAlias("contactName")] != DBNull.Value)
                            {
                                record.contactName = odbcDataReader[dataExport.getDataMappingFieldAlias("contactName")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("orgName") && odbcDataReader[dataExport.getDataMappingFieldAlias("orgName")] != DBNull.Value)
                            {
                                record.orgName = odbcDataReader[dataExport.getDataMappingFieldAlias("orgName")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("authorityNumbers") && odbcDataReader[dataExport.getDataMappingFieldAlias("authorityNumbers")] != DBNull.Value)
                            {
                                // The single column value becomes a one-element array; it is not
                                // split.
                                record.authorityNumbers = new string[] { odbcDataReader[dataExport.getDataMappingFieldAlias("authorityNumbers")].ToString().Trim() };
                            }
                            if (dataExport.exportFieldMap.ContainsKey("authorityNumberLabels") && odbcDataReader[dataExport.getDataMappingFieldAlias("authorityNumberLabels")] != DBNull.Value)
                            {
                                record.authorityNumberLabels = new string[] { odbcDataReader[dataExport.getDataMappingFieldAlias("authorityNumberLabels")].ToString().Trim() };
                            }
                            if (dataExport.exportFieldMap.ContainsKey("email") && odbcDataReader[dataExport.getDataMappingFieldAlias("email")] != DBNull.Value)
                            {
                                record.email = odbcDataReader[dataExport.getDataMappingFieldAlias("email")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("phone") && odbcDataReader[dataExport.getDataMappingFieldAlias("phone")] != DBNull.Value)
                            {
                                record.phone = odbcDataReader[dataExport.getDataMappingFieldAlias("phone")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("accountClass") && odbcDataReader[dataExport.getDataMappingFieldAlias("accountClass")] != DBNull.Value)
                            {
                                record.accountClass = odbcDataReader[dataExport.getDataMappingFieldAlias("accountClass")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("paymentTypes") && odbcDataReader[dataExport.getDataMappingFieldAlias("paymentTypes")] != DBNull.Value)
                            {
                                record.paymentTypes = odbcDataReader[dataExport.getDataMappingFieldAlias("paymentTypes")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("keySalesRepID") && odbcDataReader[dataExport.getDataMappingFieldAlias("keySalesRepID")] != DBNull.Value)
                            {
                                record.keySalesRepID = odbcDataReader[dataExport.getDataMappingFieldAlias("keySalesRepID")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("territory") && odbcDataReader[dataExport.getDataMappingFieldAlias("territory")] != DBNull.Value)
                            {
                                record.territory = odbcDataReader[dataExport.getDataMappingFieldAlias("territory")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("discount") && odbcDataReader[dataExport.getDataMappingFieldAlias("discount")] != DBNull.Value)
                            {
                                // A bad numeric value is not fatal here: a value that
                                // Convert.ToDecimal cannot parse, such as "n/a", sets the field to
                                // 0 and the row is kept.
                                try
                                {
                                    record.discount = Convert.ToDecimal(odbcDataReader[dataExport.getDataMappingFieldAlias("discount")]);
                                }
                                catch (Exception)
                                {
                                    record.discount = 0;
                                }
                            }
                            if (dataExport.exportFieldMap.ContainsKey("shippingMethod") && odbcDataReader[dataExport.getDataMappingFieldAlias("shippingMethod")] != DBNull.Value)
                            {
                                record.shippingMethod = odbcDataReader[dataExport.getDataMappingFieldAlias("shippingMethod")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("isOnHold") && odbcDataReader[dataExport.getDataMappingFieldAlias("isOnHold")] != DBNull.Value)
                            {
                                record.isOnHold = odbcDataReader[dataExport.getDataMappingFieldAlias("isOnHold")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("isOutsideBalance") && odbcDataReader[dataExport.getDataMappingFieldAlias("isOutsideBalance")] != DBNull.Value)
                            {
                                record.isOutsideBalance = odbcDataReader[dataExport.getDataMappingFieldAlias("isOutsideBalance")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("isOutsideTerms") && odbcDataReader[dataExport.getDataMappingFieldAlias("isOutsideTerms")] != DBNull.Value)
                            {
                                record.isOutsideTerms = odbcDataReader[dataExport.getDataMappingFieldAlias("isOutsideTerms")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("onHoldAction") && odbcDataReader[dataExport.getDataMappingFieldAlias("onHoldAction")] != DBNull.Value)
                            {
                                record.onHoldAction = odbcDataReader[dataExport.getDataMappingFieldAlias("onHoldAction")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("outTermsAction") && odbcDataReader[dataExport.getDataMappingFieldAlias("outTermsAction")] != DBNull.Value)
                            {
                                record.outTermsAction = odbcDataReader[dataExport.getDataMappingFieldAlias("outTermsAction")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("outCreditAction") && odbcDataReader[dataExport.getDataMappingFieldAlias("outCreditAction")] != DBNull.Value)
                            {
                                record.outCreditAction = odbcDataReader[dataExport.getDataMappingFieldAlias("outCreditAction")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("balance") && odbcDataReader[dataExport.getDataMappingFieldAlias("balance")] != DBNull.Value)
                            {
                                // Same fallback to 0 as for discount, so an unparsable balance
                                // does not drop the row or fail the export.
                                try
                                {
                                    record.balance = Convert.ToDecimal(odbcDataReader[dataExport.getDataMappingFieldAlias("balance")]);
                                }
                                catch (Exception)
                                {
                                    record.balance = 0;
                                }
                            }
                            if (dataExport.exportFieldMap.ContainsKey("limit") && odbcDataReader[dataExport.getDataMappingFieldAlias("limit")] != DBNull.Value)
                            {
                                // Same fallback to 0 as for discount and balance.
                                try
                                {
                                    record.limit = Convert.ToDecimal(odbcDataReader[dataExport.getDataMappingFieldAlias("limit")]);
                                }
                                catch (Exception)
                                {
                                    record.limit = 0;
                                }
                            }
                            if (dataExport.exportFieldMap.ContainsKey("termsType") && odbcDataReader[dataExport.getDataMappingFieldAlias("termsType")] != DBNull.Value)
                            {
                                record.termsType = odbcDataReader[dataExport.getDataMappingFieldAlias("termsType")].ToString().Trim();
                                // Any terms type other than the five listed constants becomes
                                // ACCOUNT_PAYMENT_TERMS_NA; for example, a source value "XYZ" is
                                // exported as NA. The check runs only when the field is mapped and
                                // non-null, so an absent value stays null.
                                if (record.termsType != ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_CASH_ON_DELIVERY && record.termsType != ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_DAY_OF_MONTH && record.termsType != ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_DAY_OF_MONTH_AFTER_DAY_OF_MONTH && record.termsType != ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_GIVEN_NO_DAYS && record.termsType != ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_NO_DAYS_AFTER_END_OF_MONTH)
                                {
                                    record.termsType = ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_NA;
                                }
                            }
                            // This allow-list is case-sensitive: "warn", or a value that was never
                            // read and is still null, fails every comparison and ends up null. It
                            // must follow the reads above so it sees the mapped value; the two
                            // checks after it apply the same rule.
                            if (record.onHoldAction != "OFF" && record.onHoldAction != "BLOCK" && record.onHoldAction != "WARN" && record.onHoldAction != "WARNCC")
                            {
                                record.onHoldAction = null;
                            }
                            if (record.outTermsAction != "OFF" && record.outTermsAction != "BLOCK" && record.outTermsAction != "WARN" && record.outTermsAction != "WARNCC")
                            {
                                record.outTermsAction = null;
                            }
                            if (record.outCreditAction != "OFF" && record.outCreditAction != "BLOCK" && record.outCreditAction != "WARN" && record.outCreditAction != "WARNCC")
                            {
                                record.outCreditAction = null;
                            }

                            if (dataExport.exportFieldMap.ContainsKey("termsDescription") && odbcDataReader[dataExport.getDataMappingFieldAlias("termsDescription")] != DBNull.Value)
                            {
                                record.termsDescription = odbcDataReader[dataExport.getDataMappingFieldAlias("termsDescription")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("termsValue1") && odbcDataReader[dataExport.getDataMappingFieldAlias("termsValue1")] != DBNull.Value)
                            {
                                record.termsValue1 = odbcDataReader[dataExport.getDataMappingFieldAlias("termsValue1")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("termsValue2") && odbcDataReader[dataExport.getDataMappingFieldAlias("termsValue2")] != DBNull.Value)
                            {
                                record.termsValue2 = odbcDataReader[dataExport.getDataMappingFieldAlias("termsValue2")].ToString().Trim();
                            }
                            // Flags must be exactly "Y" or "N" after trimming; values such as "y",
                            // "Yes" or "1" become null.
                            if (record.isOnHold != "Y" && record.isOnHold != "N")
                            {
                                record.isOnHold = null;
                            }
                            if (record.isOutsideBalance != "Y" && record.isOutsideBalance != "N")
                            {
                                record.isOutsideBalance = null;
                            }
                            if (record.isOutsideTerms != "Y" && record.isOutsideTerms != "N")
                            {
                                record.isOutsideTerms = null;
                            }
                            List<string> accountLocations = null;
                            // The null check is needed because Dictionary.TryGetValue throws
                            // ArgumentNullException on a null key. The trimmed record ID is used
                            // unchanged, matching the case-preserving keys of the location map.
                            if (record.keyCustomerAccountID != null && customerAccountLocationMap.TryGetValue(record.keyCustomerAccountID, out accountLocations))
                            {
                                // ToArray copies the list into a new array, so the record does not
                                // hold the map's list itself.
                                record.keyLocationIDs = accountLocations.ToArray();
                            }
                            List<string> customerAccountPaymentTypes = null;
                            // Upper-casing here matches the upper-cased keys of the payment-type
                            // map; for example, a record ID "abc" finds the "ABC" entry.
                            if (record.keyCustomerAccountID != null && customerAccountPaymentTypeMap.TryGetValue(record.keyCustomerAccountID.ToUpper(), out customerAccountPaymentTypes))
                            {
                                record.keyPaymentTypeIDs = customerAccountPaymentTypes.ToArray();
                            }
                            records.Add(record);
                        }

                        // This bookkeeping runs only after the last row; a throw on any row skips
                        // it, so no partial records are returned.
                        documentConfig.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
                        dataDocumentResults = true;
                        document.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                    }
                    catch (Exception e)
                    {
                        document.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account", 4, e.Message, DATA_SOURCE_INTERNAL_NAME);
                        document.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }
                    ODBCCon.Close();
                }
            }
            catch (Exception e)
            {
                // Catches failed Open calls and failed data source casts for any of the three
                // queries; it uses message code 3 and sets incorrect-configuration status.
                document.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account", 3, e.Message, DATA_SOURCE_INTERNAL_NAME);
                document.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Records and the "dataFields" config are attached only when the main read completed;
            // on every other path the document keeps its error status.
            if (dataDocumentResults)
            {
                document.dataRecords = records.ToArray();
                document.configs = documentConfig;
                document.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }
            return document;
        }
    }
}
