/*
 * Exports supplier accounts and supplier account addresses by running a prebuilt query over ODBC
 * and copying the mapped columns of each returned row into export records. It also supplies fixed
 * sell-unit definitions and simple results for document conversion, document export and routines.
 * Both query-based exporters follow the same path: find the mapping for their record type in
 * adaptorDataMappingList, build a DSN connection string from adaptor properties, read every row,
 * keep only rows whose key columns are mapped and non-null, and attach the records with a
 * dataFields config. The result document starts with an unknown-error status, and each path
 * replaces that status and message, so the caller sees the outcome of the last stage reached.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.IO;

using EcommerceStandardsDocuments;
using ConnectorLibrary;

namespace AdaptorMYOBRM12
{
    public partial class AdaptorMYOBRM12 : Adaptor
    {
        /// <summary>
        /// Main method for exporting supplier accounts from data source. It contructs the query to be used
        /// (built from the selected maps provided in application), creates records from the query data,
        /// and returns a document of the supplier account records.
        /// </summary>
        /// <returns>ESDocumentSupplierAccount containing supplier accounts</returns>
        public override ESDocumentSupplierAccount getSupplierAccounts()
        {
            // The document starts with an unknown-error status and the message for code 5. The
            // missing-mapping branch, both catch blocks and the success block at the end each
            // replace the message and the status, so this starting pair is overwritten on every
            // path through the method.
            ESDocumentSupplierAccount accData = new ESDocumentSupplierAccount(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Accounts", 5, ""));
            List<ESDRecordSupplierAccount> listAccount = new List<ESDRecordSupplierAccount>();
            ESDRecordSupplierAccount account = null;
            // hasRecord becomes true only after the whole reader loop finishes without an
            // exception. A failure partway through the rows therefore discards everything
            // collected so far. A query that returns zero rows still counts as success, with an
            // empty record array.
            Boolean hasRecord = false;
            Dictionary<string, string> configs = new Dictionary<string, string>();
            Dictionary<string, int> exportFieldSortCount = new Dictionary<string, int>();

            AdaptorDataMapping exportmap = null;
            // The lookup is guarded, so when no mapping is registered for supplier account
            // records, exportmap stays null and the method takes the configuration-error branch
            // instead of reading data.
            if (adaptorDataMappingList.ContainsKey(ESDRecordSupplierAccount.RecordMethodName))
            {
                exportmap = adaptorDataMappingList[ESDRecordSupplierAccount.RecordMethodName];
            }

            // Both a missing mapping and an empty built query lead to the else branch, which
            // reports a configuration error with code 6 and runs no query.
            if (exportmap != null && exportmap.builtDataQuery.Length > 0)
            {
                // The outer try covers building the connection and opening it. A failure there is
                // reported as an incorrect connector configuration with code 3 and an empty record
                // set, because hasRecord is never set.
                try
                {
                    // Via ODBC connect to the data source
                    string connectionString = "DSN=" + properties.getAdaptorProperty("DataSourceName") + ";" +
                    "UID=" + properties.getAdaptorProperty("DataSourceUser") + ";" +
                    "PWD=" + properties.getAdaptorProperty("DataSourcePass") + ";";

                    // The command is bound to this connection, but no SQL runs until Open succeeds
                    // and ExecuteReader is called inside the inner try.
                    OdbcConnection dbConnect = new OdbcConnection(connectionString);
                    OdbcCommand dbCommand = new OdbcCommand(exportmap.builtDataQuery, dbConnect);
                    // If Open throws, for example because the DSN name or the credentials are
                    // rejected, control jumps straight to the outer catch and the inner block
                    // never runs.
                    dbConnect.Open();

                    // The inner try separates query and reading failures, which are reported with
                    // code 4 and a data-source processing status, from the connection failures
                    // that the outer catch handles.
                    try
                    {
                        // Create the records for each result in the query
                        OdbcDataReader reader = dbCommand.ExecuteReader();
                        // Each Read advances one row. All column access below is by the alias name
                        // that the mapping returns, not by position, so column order in the built
                        // query does not matter.
                        while (reader.Read())
                        {
                            // A row becomes a record only when the supplier account ID field is
                            // mapped and its column is not DBNull. Rows that fail this check are
                            // skipped silently. If the ID field is not mapped at all, every row is
                            // skipped, yet the call still ends as a success with zero records.
                            if (exportmap.exportFieldMap.ContainsKey(ESDRecordSupplierAccount.KeySupplierAccountID)
                                && reader[exportmap.getDataMappingFieldAlias(ESDRecordSupplierAccount.KeySupplierAccountID)] != System.DBNull.Value)
                            {
                                // A new record is created for each qualifying row. The account
                                // variable is only reused as a reference, so earlier records in
                                // the list are not modified.
                                account = new ESDRecordSupplierAccount();
                                // Trim strips padding from fixed-width columns; for example,
                                // "SUP01   " becomes "SUP01". Every optional text field below uses
                                // the same read, ToString and Trim step.
                                account.keySupplierAccountID = reader[exportmap.getDataMappingFieldAlias(ESDRecordSupplierAccount.KeySupplierAccountID)].ToString().Trim();

                                // Each optional field follows the same rule: the field must be
                                // mapped and its column must be non-null. Otherwise the record
                                // property keeps its default value, so an unmapped field and a
                                // null column look the same to the caller.
                                if (exportmap.exportFieldMap.ContainsKey(ESDRecordSupplierAccount.KeyPriceLevelID)
                                    && reader[exportmap.getDataMappingFieldAlias(ESDRecordSupplierAccount.KeyPriceLevelID)] != System.DBNull.Value)
                                {
                                    account.keyPriceLevelID = reader[exportmap.getDataMappingFieldAlias(ESDRecordSupplierAccount.KeyPriceLevelID)].ToString().Trim();
                                }
                                if (exportmap.exportFieldMap.ContainsKey(ESDRecordSupplierAccount.SupplierAccountCode)
                                    && reader[exportmap.getDataMappingFieldAlias(ESDRecordSupplierAccount.SupplierAccountCode)] != System.DBNull.Value)
                                {
                                    account.supplierAccountCode = reader[exportmap.getDataMappingFieldAlias(ESDRecordSupplierAccount.SupplierAccountCode)].ToString().Trim();
                                }
                                if (exportmap.exportFieldMap.ContainsKey(ESDRecordSupplierAccount.AccountName)
                                    && reader[exportmap.getDataMappingFieldAlias(ESDRecordSupplierAccount.AccountName)] != System.DBNull.Value)
                                {
                                    account.accountName = reader[exportmap.getDataMappingFieldAlias(ESDRecordSupplierAccount.AccountName)].ToString().Trim();
                                }
                                if (exportmap.exportFieldMap.ContainsKey(ESDRecordSupplierAccount.ContactName)
                                    && reader[exportmap.getDataMappingFieldAlias(ESDRecordSupplierAccount.ContactName)] != System.DBNull.Value)
                                {
                                    account.contactName = reader[exportmap.getDataMappingFieldAlias(ESDRecordSupplierAccount.ContactName)].ToString().Trim();
                                }
                                if (exportmap.exportFieldMap.ContainsKey(ESDRecordSupplierAccount.OrgName)
                                    && reader[exportmap.getDataMappingFieldAlias(ESDRecordSupplierAccount.OrgName)] != System.DBNull.Value)
                                {
                                    account.orgName = reader[exportmap.getDataMappingFieldAlias(ESDRecordSupplierAccount.OrgName)].ToString().Trim();
                                }
                                if (exportmap.exportFieldMap.ContainsKey(ESDRecordSupplierAccount.AuthorityNumbers)
                                    && reader[exportmap.getDataMappingFieldAlias(ESDRecordSupplierAccount.AuthorityNumbers)] != System.DBNull.Value)
                                {
                                    // The record holds authority numbers as an array, but only one
                                    // column is read, so the array always has exactly one element;
                                    // for example, a column value "12345" becomes ["12345"].
                                    account.authorityNumbers = new string[1] { reader[exportmap.getDataMappingFieldAlias(ESDRecordSupplierAccount.AuthorityNumbers)].ToString().Trim() };
                                }
                                if (exportmap.exportFieldMap.ContainsKey(ESDRecordSupplierAccount.AuthorityNumberLabels)
                                    && reader[exportmap.getDataMappingFieldAlias(ESDRecordSupplierAccount.AuthorityNumberLabels)] != System.DBNull.Value)
                                {
                                    // Labels get the same single-element array shape as the
                                    // numbers above, so index 0 of each array describes the same
                                    // authority entry.
                                    account.authorityNumberLabels = new string[1] { reader[exportmap.getDataMappingFieldAlias(ESDRecordSupplierAccount.AuthorityNumberLabels)].ToString().Trim() };
                                }
                                if (exportmap.exportFieldMap.ContainsKey(ESDRecordSupplierAccount.AuthorityNumberTypes)
                                    && reader[exportmap.getDataMappingFieldAlias(ESDRecordSupplierAccount.AuthorityNumberTypes)] != System.DBNull.Value)
                                {
                                    // MYOB data is stored as varchar
                                    try
                                    {
                                        // The raw text is converted without Trim, and Int32
                                        // parsing accepts surrounding whitespace. Text that is not
                                        // an integer, such as "" or "A1", throws, and the empty
                                        // catch leaves authorityNumberTypes unset so that one bad
                                        // value does not stop the export.
                                        account.authorityNumberTypes = new int[1] { Convert.ToInt32(reader[exportmap.getDataMappingFieldAlias(ESDRecordSupplierAccount.AuthorityNumberTypes)].ToString()) };
                                    }
                                    catch { }
                                }
                                if (exportmap.exportFieldMap.ContainsKey(ESDRecordSupplierAccount.Email)
                                    && reader[exportmap.getDataMappingFieldAlias(ESDRecordSupplierAccount.Email)] != System.DBNull.Value)
                                {
                                    account.email = reader[exportmap.getDataMappingFieldAlias(ESDRecordSupplierAccount.Email)].ToString().Trim();
                                }
                                if (exportmap.exportFieldMap.ContainsKey(ESDRecordSupplierAccount.Phone)
                                && reader[exportmap.getDataMappingFieldAlias(ESDRecordSupplierAccount.Phone)] != System.DBNull.Value)
                                {
                                    // Phone is copied as trimmed text with no reformatting.
                                    account.phone = reader[exportmap.getDataMappingFieldAlias(ESDRecordSupplierAccount.Phone)].ToString().Trim();
                                }

                                if (exportmap.exportFieldMap.ContainsKey(ESDRecordSupplierAccount.AccountClass)
                                    && reader[exportmap.getDataMappingFieldAlias(ESDRecordSupplierAccount.AccountClass)] != System.DBNull.Value)
                                {
                                    // The class, payment types, purchaser, territory and shipping
                                    // method values are passed through as trimmed text and are not
                                    // checked against any list.
                                    account.accountClass = reader[exportmap.getDataMappingFieldAlias(ESDRecordSupplierAccount.AccountClass)].ToString().Trim();
                                }
                                if (exportmap.exportFieldMap.ContainsKey(ESDRecordSupplierAccount.PaymentTypes)
                                    && reader[exportmap.getDataMappingFieldAlias(ESDRecordSupplierAccount.PaymentTypes)] != System.DBNull.Value)
                                {
                                    account.paymentTypes = reader[exportmap.getDataMappingFieldAlias(ESDRecordSupplierAccount.PaymentTypes)].ToString().Trim();
                                }
                                if (exportmap.exportFieldMap.ContainsKey(ESDRecordSupplierAccount.KeyPurchaserID)
                                    && reader[exportmap.getDataMappingFieldAlias(ESDRecordSupplierAccount.KeyPurchaserID)] != System.DBNull.Value)
                                {
                                    account.keyPurchaserID = reader[exportmap.getDataMappingFieldAlias(ESDRecordSupplierAccount.KeyPurchaserID)].ToString().Trim();
                                }
                                if (exportmap.exportFieldMap.ContainsKey(ESDRecordSupplierAccount.Territory)
                                && reader[exportmap.getDataMappingFieldAlias(ESDRecordSupplierAccount.Territory)] != System.DBNull.Value)
                                {
                                    account.territory = reader[exportmap.getDataMappingFieldAlias(ESDRecordSupplierAccount.Territory)].ToString().Trim();
                                }
                                if (exportmap.exportFieldMap.ContainsKey(ESDRecordSupplierAccount.ShippingMethod)
                                    && reader[exportmap.getDataMappingFieldAlias(ESDRecordSupplierAccount.ShippingMethod)] != System.DBNull.Value)
                                {
                                    account.shippingMethod = reader[exportmap.getDataMappingFieldAlias(ESDRecordSupplierAccount.ShippingMethod)].ToString().Trim();
                                }

                                if (exportmap.exportFieldMap.ContainsKey(ESDRecordSupplierAccount.IsOnHold)
                                    && reader[exportmap.getDataMappingFieldAlias(ESDRecordSupplierAccount.IsOnHold)] != System.DBNull.Value)
                                {
                                    // The flag is normalised: only an exact "Y" after trimming
                                    // yields "Y". Any other non-null value, including "y", "1" or
                                    // "", becomes "N". A null column leaves the flag unset rather
                                    // than "N".
                                    string onHold = reader[exportmap.getDataMappingFieldAlias(ESDRecordSupplierAccount.IsOnHold)].ToString().Trim();
                                    account.isOnHold = "N";
                                    if (onHold == "Y")
                                    {
                                        account.isOnHold = "Y";
                                    }
                                }
                                if (exportmap.exportFieldMap.ContainsKey(ESDRecordSupplierAccount.IsOutsideBalance)
                                    && reader[exportmap.getDataMappingFieldAlias(ESDRecordSupplierAccount.IsOutsideBalance)] != System.DBNull.Value)
                                {
                                    // Same Y/N normalisation as the on-hold flag; for example, "Y
                                    // " trims to "Y" and stays "Y", while "Yes" becomes "N".
                                    string outBalance = reader[exportmap.getDataMappingFieldAlias(ESDRecordSupplierAccount.IsOutsideBalance)].ToString().Trim();
                                    account.isOutsideBalance = "N";
                                    if (outBalance == "Y")
                                    {
                                        account.isOutsideBalance = "Y";
                                    }
                                }
                                if (exportmap.exportFieldMap.ContainsKey(ESDRecordSupplierAccount.IsOutsideTerms)
                                && reader[exportmap.getDataMappingFieldAlias(ESDRecordSupplierAccount.IsOutsideTerms)] != System.DBNull.Value)
                                {
                                    // Same Y/N normalisation; only an exact "Y" after trimming
                                    // survives.
                                    string outTerms = reader[exportmap.getDataMappingFieldAlias(ESDRecordSupplierAccount.IsOutsideTerms)].ToString().Trim();
                                    account.isOutsideTerms = "N";
                                    if (outTerms == "Y")
                                    {
                                        account.isOutsideTerms = "Y";
                                    }
                                }

                                if (exportmap.exportFieldMap.ContainsKey(ESDRecordSupplierAccount.Balance)
                                    && reader[exportmap.getDataMappingFieldAlias(ESDRecordSupplierAccount.Balance)] != System.DBNull.Value)
                                {
                                    try
                                    {
                                        // The raw column object is converted, not its trimmed
                                        // string. If conversion fails, for example on non-numeric
                                        // text, the balance is set to zero and the row is still
                                        // exported.
                                        account.balance = Convert.ToDecimal(reader[exportmap.getDataMappingFieldAlias(ESDRecordSupplierAccount.Balance)]);
                                    }
                                    catch (Exception)
                                    {
                                        account.balance = Decimal.Zero;
                                    }
                                }
                                if (exportmap.exportFieldMap.ContainsKey(ESDRecordSupplierAccount.Limit)
                                    && reader[exportmap.getDataMappingFieldAlias(ESDRecordSupplierAccount.Limit)] != System.DBNull.Value)
                                {
                                    try
                                    {
                                        // The limit follows the same rule as the balance: an
                                        // unconvertible value becomes zero and the row is still
                                        // exported.
                                        account.limit = Convert.ToDecimal(reader[exportmap.getDataMappingFieldAlias(ESDRecordSupplierAccount.Limit)]);
                                    }
                                    catch (Exception)
                                    {
                                        account.limit = Decimal.Zero;
                                    }
                                }

                                // Payment term type types are preset
                                if (exportmap.exportFieldMap.ContainsKey(ESDRecordCustomerAccount.TermsType)
                                    && reader[exportmap.getDataMappingFieldAlias(ESDRecordCustomerAccount.TermsType)] != System.DBNull.Value)
                                {
                                    // The terms type is trimmed and then compared exactly, with
                                    // case sensitivity, against the preset constants. Anything
                                    // unrecognised, including an empty string, is replaced by the
                                    // not-applicable constant.
                                    account.termsType = reader[exportmap.getDataMappingFieldAlias(ESDRecordCustomerAccount.TermsType)].ToString().Trim();
                                    // The empty body keeps any of the five recognised values
                                    // unchanged; only the else branch rewrites the value.
                                    if (account.termsType == ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_CASH_ON_DELIVERY
                                        || account.termsType == ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_DAY_OF_MONTH
                                        || account.termsType == ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_DAY_OF_MONTH_AFTER_DAY_OF_MONTH
                                        || account.termsType == ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_GIVEN_NO_DAYS
                                        || account.termsType == ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_NO_DAYS_AFTER_END_OF_MONTH
                                        )
                                    {
                                    }
                                    else
                                    {
                                        account.termsType = ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_NA;
                                    }
                                }
                                // The terms description and the two terms values are kept as
                                // trimmed strings. No numeric parsing is done on the terms values
                                // here.
                                if (exportmap.exportFieldMap.ContainsKey(ESDRecordSupplierAccount.TermsDescription)
                                    && reader[exportmap.getDataMappingFieldAlias(ESDRecordSupplierAccount.TermsDescription)] != System.DBNull.Value)
                                {
                                    account.termsDescription = reader[exportmap.getDataMappingFieldAlias(ESDRecordSupplierAccount.TermsDescription)].ToString().Trim();
                                }
                                if (exportmap.exportFieldMap.ContainsKey(ESDRecordSupplierAccount.TermsValue1)
                                    && reader[exportmap.getDataMappingFieldAlias(ESDRecordSupplierAccount.TermsValue1)] != System.DBNull.Value)
                                {
                                    account.termsValue1 = reader[exportmap.getDataMappingFieldAlias(ESDRecordSupplierAccount.TermsValue1)].ToString().Trim();
                                }
                                if (exportmap.exportFieldMap.ContainsKey(ESDRecordSupplierAccount.TermsValue2)
                                    && reader[exportmap.getDataMappingFieldAlias(ESDRecordSupplierAccount.TermsValue2)] != System.DBNull.Value)
                                {
                                    account.termsValue2 = reader[exportmap.getDataMappingFieldAlias(ESDRecordSupplierAccount.TermsValue2)].ToString().Trim();
                                }
                                // A record is added only inside the ID check, so the list keeps
                                // the order of the query rows that have a non-null ID.
                                listAccount.Add(account);
                            }
                        }
                        // The dataFields config comes from the mapped export fields through
                        // generateColumnList. It runs after the loop, so an exception here is
                        // still caught by the inner catch and cancels the success path.
                        configs.Add("dataFields", generateColumnList(exportmap.exportFieldMap));
                        hasRecord = true;
                        // The success message, code 1, carries the built query text. The success
                        // status itself is applied later, once hasRecord has been checked.
                        accData.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Accounts", 1, exportmap.builtDataQuery);
                    }
                    catch (Exception e)
                    {
                        // Reading or query errors keep hasRecord false, so no partial records are
                        // returned. Only the exception message travels back in the document
                        // message.
                        accData.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Accounts", 4, e.Message);
                        accData.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }
                    // Close runs after both outcomes of the inner block, because the inner catch
                    // absorbs reading errors instead of letting them escape.
                    dbConnect.Close();
                }
                catch (Exception e)
                {
                    // This catches failures from the connection setup, and from Close itself, and
                    // reports them as a connector configuration problem.
                    accData.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Accounts", 3, e.Message);
                    accData.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                }
            }
            else
            {
                // This branch is reached only when the mapping is absent or its query is empty; no
                // connection is attempted.
                accData.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Accounts", 6, "");
                accData.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // This block runs last and overrides whatever status is present, so a finished read
            // always ends as success, even with zero records.
            if (hasRecord)
            {
                // The list is copied to an array for the document. The list and the array hold the
                // same record references.
                accData.dataRecords = listAccount.ToArray();
                accData.configs = configs;
                accData.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            return accData;
        }

        /// <summary>
        /// Main method for exporting supplier account addresses from data source. It contructs the query to be used
        /// (built from the selected maps provided in application), creates records from the query data,
        /// and returns a document of the supplier account address records.
        /// </summary>
        /// <returns>ESDocumentSupplierAccountAddress containing supplier account addresses</returns>
        public override ESDocumentSupplierAccountAddress getSupplierAccountAddresses()
        {
            // Supplier account addresses are built on the same pattern as accounts: the document
            // starts as an unknown error with code 5, and each path replaces its message and
            // status.
            ESDocumentSupplierAccountAddress adData = new ESDocumentSupplierAccountAddress(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Addresses", 5, ""));
            List<ESDRecordSupplierAccountAddress> listAccountAddress = new List<ESDRecordSupplierAccountAddress>();
            ESDRecordSupplierAccountAddress accountAddress = null;
            // As for accounts, hasRecord is set only after the reader loop completes, so a failure
            // mid-read returns no addresses at all.
            Boolean hasRecord = false;
            Dictionary<string, string> configs = new Dictionary<string, string>();
            Dictionary<string, int> exportFieldSortCount = new Dictionary<string, int>();

            AdaptorDataMapping exportmap = null;
            // The guarded lookup leaves exportmap null when no address mapping exists, which leads
            // to the configuration-error branch.
            if (adaptorDataMappingList.ContainsKey(ESDRecordSupplierAccountAddress.RecordMethodName))
            {
                exportmap = adaptorDataMappingList[ESDRecordSupplierAccountAddress.RecordMethodName];
            }

            // A null map or an empty built query skips the database work entirely.
            if (exportmap != null && exportmap.builtDataQuery.Length > 0)
            {
                try
                {
                    // Via ODBC connect to the data source
                    string connectionString = "DSN=" + properties.getAdaptorProperty("DataSourceName") + ";" +
                    "UID=" + properties.getAdaptorProperty("DataSourceUser") + ";" +
                    "PWD=" + properties.getAdaptorProperty("DataSourcePass") + ";";

                    // The connection string uses the same three adaptor properties as the account
                    // export, so both exports always read from the same data source.
                    OdbcConnection dbConnect = new OdbcConnection(connectionString);
                    OdbcCommand dbCommand = new OdbcCommand(exportmap.builtDataQuery, dbConnect);
                    // A failure to open goes to the outer catch with code 3 and a
                    // configuration-error status.
                    dbConnect.Open();

                    try
                    {
                        // Create the records for each result in the query
                        OdbcDataReader reader = dbCommand.ExecuteReader();
                        // Columns are read by mapped alias name, one row per Read call.
                        while (reader.Read())
                        {
                            // An address row is kept only when both the address ID and the owning
                            // supplier account ID are mapped and non-null. An address that has an
                            // ID but no account link is dropped silently.
                            if (exportmap.exportFieldMap.ContainsKey(ESDRecordSupplierAccountAddress.KeyAddressID)
                                && reader[exportmap.getDataMappingFieldAlias(ESDRecordSupplierAccountAddress.KeyAddressID)] != System.DBNull.Value
                                && exportmap.exportFieldMap.ContainsKey(ESDRecordSupplierAccountAddress.KeySupplierAccountID)
                                && reader[exportmap.getDataMappingFieldAlias(ESDRecordSupplierAccountAddress.KeySupplierAccountID)] != System.DBNull.Value)
                            {
                                accountAddress = new ESDRecordSupplierAccountAddress();
                                // Both keys are trimmed the same way as the account export's ID,
                                // so "SUP01  " here matches "SUP01" on an account record.
                                accountAddress.keyAddressID = reader[exportmap.getDataMappingFieldAlias(ESDRecordSupplierAccountAddress.KeyAddressID)].ToString().Trim();
                                accountAddress.keySupplierAccountID = reader[exportmap.getDataMappingFieldAlias(ESDRecordSupplierAccountAddress.KeySupplierAccountID)].ToString().Trim();

                                // Optional address fields are copied only when mapped and
                                // non-null; otherwise they keep their default values.
                                if (exportmap.exportFieldMap.ContainsKey(ESDRecordSupplierAccountAddress.Description)
                                    && reader[exportmap.getDataMappingFieldAlias(ESDRecordSupplierAccountAddress.Description)] != System.DBNull.Value)
                                {
                                    accountAddress.description = reader[exportmap.getDataMappingFieldAlias(ESDRecordSupplierAccountAddress.Description)].ToString().Trim();
                                }
                                if (exportmap.exportFieldMap.ContainsKey(ESDRecordSupplierAccountAddress.OrgName)
                                && reader[exportmap.getDataMappingFieldAlias(ESDRecordSupplierAccountAddress.OrgName)] != System.DBNull.Value)
                                {
                                    accountAddress.orgName = reader[exportmap.getDataMappingFieldAlias(ESDRecordSupplierAccountAddress.OrgName)].ToString().Trim();
                                }
                                if (exportmap.exportFieldMap.ContainsKey(ESDRecordSupplierAccountAddress.Contact)
                                    && reader[exportmap.getDataMappingFieldAlias(ESDRecordSupplierAccountAddress.Contact)] != System.DBNull.Value)
                                {
                                    accountAddress.contact = reader[exportmap.getDataMappingFieldAlias(ESDRecordSupplierAccountAddress.Contact)].ToString().Trim();
                                }
                                if (exportmap.exportFieldMap.ContainsKey(ESDRecordSupplierAccountAddress.Phone)
                                    && reader[exportmap.getDataMappingFieldAlias(ESDRecordSupplierAccountAddress.Phone)] != System.DBNull.Value)
                                {
                                    accountAddress.phone = reader[exportmap.getDataMappingFieldAlias(ESDRecordSupplierAccountAddress.Phone)].ToString().Trim();
                                }
                                if (exportmap.exportFieldMap.ContainsKey(ESDRecordSupplierAccountAddress.Fax)
                                && reader[exportmap.getDataMappingFieldAlias(ESDRecordSupplierAccountAddress.Fax)] != System.DBNull.Value)
                                {
                                    accountAddress.fax = reader[exportmap.getDataMappingFieldAlias(ESDRecordSupplierAccountAddress.Fax)].ToString().Trim();
                                }
                                // The three address lines, region, country, postcode and freight
                                // code are copied as trimmed text with no validation or
                                // reformatting.
                                if (exportmap.exportFieldMap.ContainsKey(ESDRecordSupplierAccountAddress.Address1)
                                    && reader[exportmap.getDataMappingFieldAlias(ESDRecordSupplierAccountAddress.Address1)] != System.DBNull.Value)
                                {
                                    accountAddress.address1 = reader[exportmap.getDataMappingFieldAlias(ESDRecordSupplierAccountAddress.Address1)].ToString().Trim();
                                }
                                if (exportmap.exportFieldMap.ContainsKey(ESDRecordSupplierAccountAddress.Address2)
                                    && reader[exportmap.getDataMappingFieldAlias(ESDRecordSupplierAccountAddress.Address2)] != System.DBNull.Value)
                                {
                                    accountAddress.address2 = reader[exportmap.getDataMappingFieldAlias(ESDRecordSupplierAccountAddress.Address2)].ToString().Trim();
                                }
                                if (exportmap.exportFieldMap.ContainsKey(ESDRecordSupplierAccountAddress.Address3)
                                    && reader[exportmap.getDataMappingFieldAlias(ESDRecordSupplierAccountAddress.Address3)] != System.DBNull.Value)
                                {
                                    accountAddress.address3 = reader[exportmap.getDataMappingFieldAlias(ESDRecordSupplierAccountAddress.Address3)].ToString().Trim();
                                }
                                if (exportmap.exportFieldMap.ContainsKey(ESDRecordSupplierAccountAddress.Region)
                                    && reader[exportmap.getDataMappingFieldAlias(ESDRecordSupplierAccountAddress.Region)] != System.DBNull.Value)
                                {
                                    accountAddress.region = reader[exportmap.getDataMappingFieldAlias(ESDRecordSupplierAccountAddress.Region)].ToString().Trim();
                                }
                                if (exportmap.exportFieldMap.ContainsKey(ESDRecordSupplierAccountAddress.Country)
                                    && reader[exportmap.getDataMappingFieldAlias(ESDRecordSupplierAccountAddress.Country)] != System.DBNull.Value)
                                {
                                    accountAddress.country = reader[exportmap.getDataMappingFieldAlias(ESDRecordSupplierAccountAddress.Country)].ToString().Trim();
                                }
                                if (exportmap.exportFieldMap.ContainsKey(ESDRecordSupplierAccountAddress.Postcode)
                                    && reader[exportmap.getDataMappingFieldAlias(ESDRecordSupplierAccountAddress.Postcode)] != System.DBNull.Value)
                                {
                                    accountAddress.postcode = reader[exportmap.getDataMappingFieldAlias(ESDRecordSupplierAccountAddress.Postcode)].ToString().Trim();
                                }
                                if (exportmap.exportFieldMap.ContainsKey(ESDRecordSupplierAccountAddress.FreightCode)
                                    && reader[exportmap.getDataMappingFieldAlias(ESDRecordSupplierAccountAddress.FreightCode)] != System.DBNull.Value)
                                {
                                    accountAddress.freightCode = reader[exportmap.getDataMappingFieldAlias(ESDRecordSupplierAccountAddress.FreightCode)].ToString().Trim();
                                }

                                if (exportmap.exportFieldMap.ContainsKey(ESDRecordSupplierAccountAddress.IsPrimary)
                                    && reader[exportmap.getDataMappingFieldAlias(ESDRecordSupplierAccountAddress.IsPrimary)] != System.DBNull.Value)
                                {
                                    // Only an exact "Y" after trimming makes the address primary.
                                    // Any other non-null value becomes "N", and a null column
                                    // leaves the flag unset.
                                    string primaryValue = reader[exportmap.getDataMappingFieldAlias(ESDRecordSupplierAccountAddress.IsPrimary)].ToString().Trim();
                                    accountAddress.isPrimary = "N";
                                    if (primaryValue == "Y")
                                    {
                                        accountAddress.isPrimary = "Y";
                                    }
                                }
                                if (exportmap.exportFieldMap.ContainsKey(ESDRecordSupplierAccountAddress.IsDelivery)
                                && reader[exportmap.getDataMappingFieldAlias(ESDRecordSupplierAccountAddress.IsDelivery)] != System.DBNull.Value)
                                {
                                    // The delivery flag uses the same rule: "Y" stays "Y", while
                                    // values such as "y" or "1" become "N".
                                    string isDelivery = reader[exportmap.getDataMappingFieldAlias(ESDRecordSupplierAccountAddress.IsDelivery)].ToString().Trim();
                                    accountAddress.isDelivery = "N";
                                    if (isDelivery == "Y")
                                    {
                                        accountAddress.isDelivery = "Y";
                                    }
                                }

                                // Addresses are appended in query row order. No grouping by
                                // account or de-duplication by address ID takes place.
                                listAccountAddress.Add(accountAddress);
                            }
                        }

                        // The config lists the mapped address columns. An exception here is caught
                        // below and cancels the success path.
                        configs.Add("dataFields", generateColumnList(exportmap.exportFieldMap));
                        hasRecord = true;
                        // The success message, code 1, carries the query text; the success status
                        // is applied after the hasRecord check.
                        adData.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Addresses", 1, exportmap.builtDataQuery);
                    }
                    catch (Exception e)
                    {
                        // A query or reading failure reports code 4 and a data-source processing
                        // status and returns no records.
                        adData.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Addresses", 4, e.Message);
                        adData.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }

                    // Close runs whether the inner block succeeded or its error was caught.
                    dbConnect.Close();
                }
                catch (Exception e)
                {
                    // Setup or close failures are reported as incorrect configuration with code 3.
                    adData.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Addresses", 3, e.Message);
                    adData.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                }
            }
            else
            {
                // With no address mapping or an empty query, the method reports a configuration
                // error without connecting.
                adData.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Addresses", 6, "");
                adData.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // The final success status overrides earlier values whenever the reader loop finished,
            // even when it found zero qualifying rows.
            if (hasRecord)
            {
                adData.dataRecords = listAccountAddress.ToArray();
                adData.configs = configs;
                adData.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            return adData;
        }

        /// <summary>
        /// Method for exporting sell unit definitions.
        /// </summary>
        /// <returns>ESDocumentSellUnit containing sell unit definitions</returns>
        public override ESDocumentSellUnit getSellUnits()
        {
            // This initial document is replaced before the method returns, so its unknown-error
            // status and empty record array are never returned.
            ESDocumentSellUnit sellUnitData = new ESDocumentSellUnit(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Sell Units", 5, ""), new ESDRecordSellUnit[0]);
            List<ESDRecordSellUnit> sellunitList = new List<ESDRecordSellUnit>();
            Dictionary<string, string> configs = new Dictionary<string, string>();

            // The sell units are fixed in code and no data source is queried. The base unit "EA"
            // has a base quantity of 1.
            ESDRecordSellUnit sellUnit = new ESDRecordSellUnit();
            sellUnit.keySellUnitID = "1";
            sellUnit.sellUnitCode = "EA";
            sellUnit.sellUnitLabel = "EACH";
            sellUnit.isBaseUnit = "Y";
            sellUnit.baseQuantity = 1;
            sellunitList.Add(sellUnit);

            // The pack unit points at unit "1" through keySellUnitParentID, which makes it a child
            // of the each unit. Its baseQuantity is not set here, so it keeps the record's
            // default.
            sellUnit = new ESDRecordSellUnit();
            sellUnit.keySellUnitID = "2";
            sellUnit.sellUnitCode = "PK";
            sellUnit.sellUnitLabel = "PACK";
            sellUnit.isBaseUnit = "N";
            sellUnit.keySellUnitParentID = "1";
            sellunitList.Add(sellUnit);

            // No mapping exists for sell units, so the dataFields value is a literal field list
            // rather than generateColumnList output.
            configs.Add("dataFields", "keySellUnitID,sellUnitCode,sellUnitLabel,isBaseUnit,keySellUnitParentID");

            // The four-argument constructor attaches the records and config together with a
            // success status and the code 1 message.
            sellUnitData = new ESDocumentSellUnit(WebResultConstants.RESULT_SUCCESS, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Sell Units", 1, ""), sellunitList.ToArray(), configs);

            return sellUnitData;
        }

        /// <summary>
        /// Method currently not handled.
        /// </summary>
        /// <param name="rawDocumentBody"></param>
        /// <param name="requestParams"></param>
        /// <returns>Empty MemoryStream</returns>
        public override MemoryStream convertDocument(Stream rawDocumentBody, Dictionary<string, string> requestParams)
        {
            // The input stream and the request parameters are not read, and the result is always
            // an empty stream.
            return new MemoryStream(new byte[0]);
        }

        /// <summary>
        /// Every call returns a connector-processing error with a fixed message; nothing is
        /// exported.
        /// </summary>
        public override WebResult exportDocument()
        {
            WebResult exportResult = new WebResult(WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING, "Unable to export any documents");
            
            return exportResult;
        }

        /// <summary>
        /// The routine ID is not inspected, so every call returns the same failure result after
        /// logging a debug message.
        /// </summary>
        public override WebResult runRoutine(int adaptorRoutineID)
        {
            WebResult routineResult = new WebResult();
            routineResult.resultStatus = WebResult.WEB_RESULT_STATUS_FAIL;
            routineResult.message = "The adaptor routine was not found or could not be run.";

            // Only a debug message naming the adaptor is logged; no routine is looked up or run
            // before the failure result is returned.
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to run a routine for " + CONNECTOR_INTERNAL_NAME + " adaptor.", "", MessageLogEvent.DEBUG);

            return routineResult;
        }
    }
}
