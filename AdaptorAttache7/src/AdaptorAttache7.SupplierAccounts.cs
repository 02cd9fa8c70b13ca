/*
 * Exports supplier accounts and supplier account addresses from an ODBC data source into ecommerce
 * standards documents. Each export looks up a named data mapping, runs its built SQL query after
 * passing it through setDatabaseSQLQueryHooks, and reads the rows one at a time. A field is copied
 * from a row only when the mapping includes it and the column is not DB null. Text values are
 * trimmed, Y/N flags become "Y" or "N", and numbers are converted with fallbacks. Failures become
 * a message and result status on the document, and the records plus the "dataFields" config are
 * attached with RESULT_SUCCESS only after the whole read loop finishes. The purchaser export
 * returns an error document with no records.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Odbc;
using EcommerceStandardsDocuments;
using ConnectorLibrary;
using System.Web;
using System.Windows.Forms;

namespace AdaptorAttache7
{
    public partial class AdaptorAttache7 : Adaptor
    {
        /// <summary>
        /// Builds no records at all: callers get an empty record array with RESULT_ERROR_UNKNOWN as
        /// the result status.
        /// </summary>
        public override ESDocumentPurchaser getPurchasers()
        {
            ESDocumentPurchaser document = new ESDocumentPurchaser(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Purchasers", 5, ""), new ESDRecordPurchaser[] { }, null);
            // Replaces the document built on the line above, so only this one is returned: message
            // code 1 with the "Adaptor does not support exporting data." text, and the status left
            // at RESULT_ERROR_UNKNOWN.
            document = new ESDocumentPurchaser(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Purchasers", 1, "Adaptor does not support exporting data."), new ESDRecordPurchaser[] { }, null);
            return document;
        }
        /// <summary>
        /// Reads supplier accounts through the "exportsupplieraccount" mapping. It returns either a
        /// success document with every row that has a key, or an error document with null records.
        /// </summary>
        public override ESDocumentSupplierAccount getSupplierAccounts()
        {
            // Starts as RESULT_ERROR_UNKNOWN with null records and configs. A catch block replaces
            // the message and status on failure. Records and configs are set only at the end, once
            // the export has been processed.
            ESDocumentSupplierAccount document = new ESDocumentSupplierAccount(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Accounts", 5, ""), null, null);
            List<ESDRecordSupplierAccount> dataRecords = new List<ESDRecordSupplierAccount>();
            ESDRecordSupplierAccount record = null;
            // Set only after the loop and the config step both complete. It decides whether the
            // gathered records are attached to the document.
            bool dataExportProcessed = false;
            Dictionary<string, string> documentConfigs = new Dictionary<string, string>();
            AdaptorDataMapping dataMapping = null;
            // This lookup is outside both try blocks, so a missing "exportsupplieraccount" mapping
            // throws to the caller of getSupplierAccounts instead of being reported in the
            // returned document.
            if (adaptorDataMappingList.ContainsKey("exportsupplieraccount"))
            {
                dataMapping = adaptorDataMappingList["exportsupplieraccount"];
            }
            else
            {
                throw new Exception("Data Export Not Found");
            }
            try
            {
                // The connection string is built from three adaptor properties. Any exception
                // while building, creating the command or opening the connection lands in the
                // outer catch and is reported as incorrect configuration.
                OdbcConnection odbcConnection = new OdbcConnection(getODBCConnectionString(properties.getAdaptorProperty("DataSourceName"), properties.getAdaptorProperty("DataSourceUserID"), properties.getAdaptorProperty("DataSourceUserPassword")));
                // The same hooked query text is built again at the end and placed in the success
                // message, so the message shows the query that was actually run.
                OdbcCommand dataCommand = new OdbcCommand(setDatabaseSQLQueryHooks(dataMapping.builtDataQuery), odbcConnection);
                odbcConnection.Open();
                try
                {
                    //prepare data reader
                    OdbcDataReader dataReader = dataCommand.ExecuteReader();
                    // Each row is handled on its own. A row without a usable key adds nothing, but
                    // an exception thrown by any row ends the whole read and goes to the inner
                    // catch.
                    while (dataReader.Read())
                    {
                        // Rows without a non-null keySupplierAccountID are skipped. If the mapping
                        // lacks that key, every row is skipped and the result is an empty success.
                        // ContainsKey is checked first so that && short-circuits: the reader is
                        // indexed only by aliases of mapped fields, because indexing a column name
                        // missing from the result set throws and fails the export.
                        if (dataMapping.exportFieldMap.ContainsKey("keySupplierAccountID") && dataReader[dataMapping.getDataMappingFieldAlias("keySupplierAccountID")] != DBNull.Value)
                        {
                            record = new ESDRecordSupplierAccount();
                            record.keySupplierAccountID = dataReader[dataMapping.getDataMappingFieldAlias("keySupplierAccountID")].ToString().Trim();

                            // Every optional field below follows this pattern. If the field is
                            // unmapped or null, it stays at the record's default. Otherwise it
                            // gets the column's trimmed string form.
                            if (dataMapping.exportFieldMap.ContainsKey("keyPriceLevelID") && dataReader[dataMapping.getDataMappingFieldAlias("keyPriceLevelID")] != DBNull.Value)
                            {
                                record.keyPriceLevelID = dataReader[dataMapping.getDataMappingFieldAlias("keyPriceLevelID")].ToString().Trim();
                            }
                            if (dataMapping.exportFieldMap.ContainsKey("supplierAccountCode") && dataReader[dataMapping.getDataMappingFieldAlias("supplierAccountCode")] != DBNull.Value)
                            {
                                record.supplierAccountCode = dataReader[dataMapping.getDataMappingFieldAlias("supplierAccountCode")].ToString().Trim();
                            }
                            if (dataMapping.exportFieldMap.ContainsKey("accountName") && dataReader[dataMapping.getDataMappingFieldAlias("accountName")] != DBNull.Value)
                            {
                                record.accountName = dataReader[dataMapping.getDataMappingFieldAlias("accountName")].ToString().Trim();
                            }
                            if (dataMapping.exportFieldMap.ContainsKey("contactName") && dataReader[dataMapping.getDataMappingFieldAlias("contactName")] != DBNull.Value)
                            {
                                record.contactName = dataReader[dataMapping.getDataMappingFieldAlias("contactName")].ToString().Trim();
                            }
                            if (dataMapping.exportFieldMap.ContainsKey("orgName") && dataReader[dataMapping.getDataMappingFieldAlias("orgName")] != DBNull.Value)
                            {
                                record.orgName = dataReader[dataMapping.getDataMappingFieldAlias("orgName")].ToString().Trim();
                            }
                            if (dataMapping.exportFieldMap.ContainsKey("authorityNumbers") && dataReader[dataMapping.getDataMappingFieldAlias("authorityNumbers")] != DBNull.Value)
                            {
                                // Only one value per row is supported, so the column becomes a
                                // one-element array. For example, " 123 " becomes ["123"]. The
                                // label and type fields below do the same.
                                record.authorityNumbers = new string[] { dataReader[dataMapping.getDataMappingFieldAlias("authorityNumbers")].ToString().Trim() };
                            }
                            if (dataMapping.exportFieldMap.ContainsKey("authorityNumberLabels") && dataReader[dataMapping.getDataMappingFieldAlias("authorityNumberLabels")] != DBNull.Value)
                            {
                                record.authorityNumberLabels = new string[] { dataReader[dataMapping.getDataMappingFieldAlias("authorityNumberLabels")].ToString().Trim() };
                            }
                            if (dataMapping.exportFieldMap.ContainsKey("authorityNumberTypes") && dataReader[dataMapping.getDataMappingFieldAlias("authorityNumberTypes")] != DBNull.Value)
                            {
                                try
                                {
                                    // The raw string is converted without an explicit Trim, and
                                    // Convert.ToInt32 accepts surrounding whitespace. For example,
                                    // "2" gives [2]. Text like "A" throws, and the empty catch
                                    // leaves authorityNumberTypes unset while the row is still
                                    // exported.
                                    record.authorityNumberTypes = new int[] { Convert.ToInt32(dataReader[dataMapping.getDataMappingFieldAlias("authorityNumberTypes")].ToString()) };
                                }
                                catch { }
                            }
                            if (dataMapping.exportFieldMap.ContainsKey("email") && dataReader[dataMapping.getDataMappingFieldAlias("email")] != DBNull.Value)
                            {
                                record.email = dataReader[dataMapping.getDataMappingFieldAlias("email")].ToString().Trim();
                            }
                            if (dataMapping.exportFieldMap.ContainsKey("accountClass") && dataReader[dataMapping.getDataMappingFieldAlias("accountClass")] != DBNull.Value)
                            {
                                record.accountClass = dataReader[dataMapping.getDataMappingFieldAlias("accountClass")].ToString().Trim();
                            }
                            if (dataMapping.exportFieldMap.ContainsKey("paymentTypes") && dataReader[dataMapping.getDataMappingFieldAlias("paymentTypes")] != DBNull.Value)
                            {
                                record.paymentTypes = dataReader[dataMapping.getDataMappingFieldAlias("paymentTypes")].ToString().Trim();
                            }
                            if (dataMapping.exportFieldMap.ContainsKey("keyPurchaserID") && dataReader[dataMapping.getDataMappingFieldAlias("keyPurchaserID")] != DBNull.Value)
                            {
                                record.keyPurchaserID = dataReader[dataMapping.getDataMappingFieldAlias("keyPurchaserID")].ToString().Trim();
                            }
                            if (dataMapping.exportFieldMap.ContainsKey("territory") && dataReader[dataMapping.getDataMappingFieldAlias("territory")] != DBNull.Value)
                            {
                                record.territory = dataReader[dataMapping.getDataMappingFieldAlias("territory")].ToString().Trim();
                            }
                            if (dataMapping.exportFieldMap.ContainsKey("shippingMethod") && dataReader[dataMapping.getDataMappingFieldAlias("shippingMethod")] != DBNull.Value)
                            {
                                record.shippingMethod = dataReader[dataMapping.getDataMappingFieldAlias("shippingMethod")].ToString().Trim();
                            }
                            // Only an exact, case-sensitive trimmed "Y" yields "Y". Any other
                            // non-null value, such as "y", "1" or "", becomes "N". A null column
                            // leaves the field at its default. The two flags below follow the same
                            // rule.
                            if (dataMapping.exportFieldMap.ContainsKey("isOnHold") && dataReader[dataMapping.getDataMappingFieldAlias("isOnHold")] != DBNull.Value)
                            {
                                string dataValue = dataReader[dataMapping.getDataMappingFieldAlias("isOnHold")].ToString().Trim();
                                record.isOnHold = "N";
                                if (dataValue == "Y")
                                {
                                    record.isOnHold = "Y";
                                }
                            }
                            if (dataMapping.exportFieldMap.ContainsKey("isOutsideBalance") && dataReader[dataMapping.getDataMappingFieldAlias("isOutsideBalance")] != DBNull.Value)
                            {
                                string dataValue = dataReader[dataMapping.getDataMappingFieldAlias("isOutsideBalance")].ToString().Trim();
                                record.isOutsideBalance = "N";
                                if (dataValue == "Y")
                                {
                                    record.isOutsideBalance = "Y";
                                }
                            }
                            if (dataMapping.exportFieldMap.ContainsKey("isOutsideTerms") && dataReader[dataMapping.getDataMappingFieldAlias("isOutsideTerms")] != DBNull.Value)
                            {
                                string dataValue = dataReader[dataMapping.getDataMappingFieldAlias("isOutsideTerms")].ToString().Trim();
                                record.isOutsideTerms = "N";
                                if (dataValue == "Y")
                                {
                                    record.isOutsideTerms = "Y";
                                }
                            }
                            if (dataMapping.exportFieldMap.ContainsKey("balance") && dataReader[dataMapping.getDataMappingFieldAlias("balance")] != DBNull.Value)
                            {
                                try
                                {
                                    // Converted from the raw column value rather than its string.
                                    // A value that cannot be converted, such as the text "abc",
                                    // sets balance to 0 instead of failing the row or the export.
                                    record.balance = Convert.ToDecimal(dataReader[dataMapping.getDataMappingFieldAlias("balance")]);
                                }
                                catch (Exception)
                                {
                                    record.balance = 0;
                                }
                            }
                            if (dataMapping.exportFieldMap.ContainsKey("limit") && dataReader[dataMapping.getDataMappingFieldAlias("limit")] != DBNull.Value)
                            {
                                try
                                {
                                    // Same fallback as balance: an unconvertible limit becomes 0,
                                    // and the row is still kept.
                                    record.limit = Convert.ToDecimal(dataReader[dataMapping.getDataMappingFieldAlias("limit")]);
                                }
                                catch (Exception)
                                {
                                    record.limit = 0;
                                }
                            }
                            if (dataMapping.exportFieldMap.ContainsKey("termsType") && dataReader[dataMapping.getDataMappingFieldAlias("termsType")] != DBNull.Value)
                            {
                                // The trimmed value must exactly match one of the five listed
                                // terms constants from ESDRecordCustomerAccount. Any other value,
                                // including an empty string or a different letter case, is
                                // replaced with ACCOUNT_PAYMENT_TERMS_NA.
                                record.termsType = dataReader[dataMapping.getDataMappingFieldAlias("termsType")].ToString().Trim();
                                if (record.termsType != ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_CASH_ON_DELIVERY && record.termsType != ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_DAY_OF_MONTH && record.termsType != ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_DAY_OF_MONTH_AFTER_DAY_OF_MONTH && record.termsType != ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_GIVEN_NO_DAYS && record.termsType != ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_NO_DAYS_AFTER_END_OF_MONTH)
                                {
                                    record.termsType = ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_NA;
                                }
                            }
                            if (dataMapping.exportFieldMap.ContainsKey("termsDescription") && dataReader[dataMapping.getDataMappingFieldAlias("termsDescription")] != DBNull.Value)
                            {
                                record.termsDescription = dataReader[dataMapping.getDataMappingFieldAlias("termsDescription")].ToString().Trim();
                            }
                            // termsValue1 and termsValue2 are copied as trimmed text with no check
                            // against termsType.
                            if (dataMapping.exportFieldMap.ContainsKey("termsValue1") && dataReader[dataMapping.getDataMappingFieldAlias("termsValue1")] != DBNull.Value)
                            {
                                record.termsValue1 = dataReader[dataMapping.getDataMappingFieldAlias("termsValue1")].ToString().Trim();
                            }
                            if (dataMapping.exportFieldMap.ContainsKey("termsValue2") && dataReader[dataMapping.getDataMappingFieldAlias("termsValue2")] != DBNull.Value)
                            {
                                record.termsValue2 = dataReader[dataMapping.getDataMappingFieldAlias("termsValue2")].ToString().Trim();
                            }
                            // The record is added only inside the key check. The record variable
                            // is created fresh for each accepted row, so earlier entries are not
                            // overwritten.
                            dataRecords.Add(record);
                        }
                    }
                    //Finalize Datasource Configuration
                    documentConfigs.Add("dataFields", generateColumnList(dataMapping.exportFieldMap));
                    // Reached only after the loop and the dataFields step succeed. An exception in
                    // any row jumps to the inner catch, the flag stays false, and all rows
                    // gathered so far are dropped.
                    dataExportProcessed = true;
                    // On success the message uses code 1 and carries the hooked query text.
                    document.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Accounts", 1, setDatabaseSQLQueryHooks(dataMapping.builtDataQuery));
                }
                catch (Exception ex)
                {
                    // Failures from running the reader or reading rows use code 4 with the
                    // exception text and RESULT_ERROR_DATA_SOURCE_PROCESSING. Records stay null.
                    document.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Accounts", 4, ex.Message);
                    document.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }
                // The inner catch does not rethrow, so this line runs after both a successful read
                // and a row failure.
                odbcConnection.Close();
            }
            catch (Exception ex)
            {
                // Catches failures from connection setup or opening, such as a bad data source
                // name or bad credentials. It also catches a failure from Close. These are
                // reported under code 3 with RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION.
                document.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Accounts", 3, ex.Message);
                document.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }
            // If the flag is false, the message and status from whichever catch ran are returned
            // unchanged. An empty result set still counts as processed and returns a zero-length
            // array with RESULT_SUCCESS.
            if (dataExportProcessed)
            {
                document.dataRecords = dataRecords.ToArray();
                document.configs = documentConfigs;
                document.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }
            return document;
        }

        /// <summary>
        /// Reads supplier account addresses through the "exportsupplieraccountaddress" mapping.
        /// Each address is tied to its account by keySupplierAccountID, and success and failure are
        /// reported the same way as in the supplier account export.
        /// </summary>
        public override ESDocumentSupplierAccountAddress getSupplierAccountAddresses()
        {
            ESDocumentSupplierAccountAddress document = new ESDocumentSupplierAccountAddress(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Addresses", 5, ""), null, null);
            List<ESDRecordSupplierAccountAddress> dataRecords = new List<ESDRecordSupplierAccountAddress>();
            ESDRecordSupplierAccountAddress record = null;
            bool dataExportProcessed = false;
            Dictionary<string, string> documentConfigs = new Dictionary<string, string>();
            try
            {
                AdaptorDataMapping dataMapping = null;
                // Here the mapping lookup is inside the outer try. A missing
                // "exportsupplieraccountaddress" mapping is therefore returned as code 3 with
                // RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION instead of escaping to the
                // caller.
                if (adaptorDataMappingList.ContainsKey("exportsupplieraccountaddress"))
                {
                    dataMapping = adaptorDataMappingList["exportsupplieraccountaddress"];
                }
                else
                {
                    throw new Exception("Data Export Not Found");
                }
                OdbcConnection odbcConnection = new OdbcConnection(getODBCConnectionString(properties.getAdaptorProperty("DataSourceName"), properties.getAdaptorProperty("DataSourceUserID"), properties.getAdaptorProperty("DataSourceUserPassword")));
                OdbcCommand dataCommand = new OdbcCommand(setDatabaseSQLQueryHooks(dataMapping.builtDataQuery), odbcConnection);
                odbcConnection.Open();
                try
                {
                    //prepare data reader
                    OdbcDataReader dataReader = dataCommand.ExecuteReader();
                    while (dataReader.Read())
                    {
                        // Both keyAddressID and keySupplierAccountID must be mapped and non-null.
                        // A row missing either one is dropped without any message. If the mapping
                        // lacks either key, the export succeeds with no records.
                        if (dataMapping.exportFieldMap.ContainsKey("keyAddressID") && dataReader[dataMapping.getDataMappingFieldAlias("keyAddressID")] != DBNull.Value && dataMapping.exportFieldMap.ContainsKey("keySupplierAccountID") && dataReader[dataMapping.getDataMappingFieldAlias("keySupplierAccountID")] != DBNull.Value)
                        {
                            record = new ESDRecordSupplierAccountAddress();
                            record.keyAddressID = dataReader[dataMapping.getDataMappingFieldAlias("keyAddressID")].ToString().Trim();
                            record.keySupplierAccountID = dataReader[dataMapping.getDataMappingFieldAlias("keySupplierAccountID")].ToString().Trim();

                            // The optional address fields follow the same pattern: mapped and
                            // non-null values are copied as trimmed text, and all others stay at
                            // their defaults.
                            if (dataMapping.exportFieldMap.ContainsKey("description") && dataReader[dataMapping.getDataMappingFieldAlias("description")] != DBNull.Value)
                            {
                                record.description = dataReader[dataMapping.getDataMappingFieldAlias("description")].ToString().Trim();
                            }
                            if (dataMapping.exportFieldMap.ContainsKey("orgName") && dataReader[dataMapping.getDataMappingFieldAlias("orgName")] != DBNull.Value)
                            {
                                record.orgName = dataReader[dataMapping.getDataMappingFieldAlias("orgName")].ToString().Trim();
                            }
                            if (dataMapping.exportFieldMap.ContainsKey("contact") && dataReader[dataMapping.getDataMappingFieldAlias("contact")] != DBNull.Value)
                            {
                                record.contact = dataReader[dataMapping.getDataMappingFieldAlias("contact")].ToString().Trim();
                            }
                            if (dataMapping.exportFieldMap.ContainsKey("phone") && dataReader[dataMapping.getDataMappingFieldAlias("phone")] != DBNull.Value)
                            {
                                record.phone = dataReader[dataMapping.getDataMappingFieldAlias("phone")].ToString().Trim();
                            }
                            if (dataMapping.exportFieldMap.ContainsKey("fax") && dataReader[dataMapping.getDataMappingFieldAlias("fax")] != DBNull.Value)
                            {
                                record.fax = dataReader[dataMapping.getDataMappingFieldAlias("fax")].ToString().Trim();
                            }
                            if (dataMapping.exportFieldMap.ContainsKey("address1") && dataReader[dataMapping.getDataMappingFieldAlias("address1")] != DBNull.Value)
                            {
                                record.address1 = dataReader[dataMapping.getDataMappingFieldAlias("address1")].ToString().Trim();
                            }
                            if (dataMapping.exportFieldMap.ContainsKey("address2") && dataReader[dataMapping.getDataMappingFieldAlias("address2")] != DBNull.Value)
                            {
                                record.address2 = dataReader[dataMapping.getDataMappingFieldAlias("address2")].ToString().Trim();
                            }
                            if (dataMapping.exportFieldMap.ContainsKey("address3") && dataReader[dataMapping.getDataMappingFieldAlias("address3")] != DBNull.Value)
                            {
                                record.address3 = dataReader[dataMapping.getDataMappingFieldAlias("address3")].ToString().Trim();
                            }
                            if (dataMapping.exportFieldMap.ContainsKey("region") && dataReader[dataMapping.getDataMappingFieldAlias("region")] != DBNull.Value)
                            {
                                record.region = dataReader[dataMapping.getDataMappingFieldAlias("region")].ToString().Trim();
                            }
                            if (dataMapping.exportFieldMap.ContainsKey("country") && dataReader[dataMapping.getDataMappingFieldAlias("country")] != DBNull.Value)
                            {
                                record.country = dataReader[dataMapping.getDataMappingFieldAlias("country")].ToString().Trim();
                            }
                            if (dataMapping.exportFieldMap.ContainsKey("postcode") && dataReader[dataMapping.getDataMappingFieldAlias("postcode")] != DBNull.Value)
                            {
                                record.postcode = dataReader[dataMapping.getDataMappingFieldAlias("postcode")].ToString().Trim();
                            }
                            if (dataMapping.exportFieldMap.ContainsKey("freightCode") && dataReader[dataMapping.getDataMappingFieldAlias("freightCode")] != DBNull.Value)
                            {
                                record.freightCode = dataReader[dataMapping.getDataMappingFieldAlias("freightCode")].ToString().Trim();
                            }
                            // Only an exact trimmed "Y" yields "Y", and any other non-null value
                            // gives "N". For example, "Yes" becomes "N". The isDelivery flag below
                            // follows the same rule.
                            if (dataMapping.exportFieldMap.ContainsKey("isPrimary") && dataReader[dataMapping.getDataMappingFieldAlias("isPrimary")] != DBNull.Value)
                            {
                                string dataValue = dataReader[dataMapping.getDataMappingFieldAlias("isPrimary")].ToString().Trim();
                                record.isPrimary = "N";
                                if (dataValue == "Y")
                                {
                                    record.isPrimary = "Y";
                                }
                            }
                            if (dataMapping.exportFieldMap.ContainsKey("isDelivery") && dataReader[dataMapping.getDataMappingFieldAlias("isDelivery")] != DBNull.Value)
                            {
                                string dataValue = dataReader[dataMapping.getDataMappingFieldAlias("isDelivery")].ToString().Trim();
                                record.isDelivery = "N";
                                if (dataValue == "Y")
                                {
                                    record.isDelivery = "Y";
                                }
                            }
                            // Each accepted row adds one fresh record. Duplicate address keys are
                            // not checked here, so they are exported as separate records.
                            dataRecords.Add(record);
                        }
                    }
                    //Finalize Datasource Configuration
                    documentConfigs.Add("dataFields", generateColumnList(dataMapping.exportFieldMap));
                    // Set only after every row has been read. A failure on a later row discards
                    // the addresses read before it.
                    dataExportProcessed = true;
                    document.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Addresses", 1, setDatabaseSQLQueryHooks(dataMapping.builtDataQuery));
                }
                catch (Exception ex)
                {
                    // Failures from running the reader or reading rows are reported under code 4
                    // with the exception text, and the flag stays false.
                    document.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Addresses", 4, ex.Message);
                    document.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }
                // Runs after both a success and an inner failure, because the inner catch swallows
                // the exception.
                odbcConnection.Close();
            }
            catch (Exception ex)
            {
                document.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Addresses", 3, ex.Message);
                document.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }
            // As in the supplier account export, records, configs and RESULT_SUCCESS are set only
            // when processing finished. Otherwise the error status and message from the catch that
            // ran are returned with null records.
            if (dataExportProcessed)
            {
                document.dataRecords = dataRecords.ToArray();
                document.configs = documentConfigs;
                document.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }
            return document;
        }
    }
}
