/*
 * Exports supplier accounts and supplier account addresses by running the query held in a named
 * export data mapping against a SQL Server database. Each row becomes an ESD record, and the
 * records go back in an ESDocument with a "dataFields" config. Both exports follow the same path:
 * look up the mapping, build a connection string from adaptor properties, open it, and read every
 * row. Each mapped, non-null column is copied into the record with trimming and value normalising,
 * and the status is set only after the whole read finishes. Sell units are a fixed list of three
 * built in code, and the remaining overrides return fixed results without touching the database.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data.SqlClient;
using EcommerceStandardsDocuments;
using ConnectorLibrary;

namespace AdaptorWelbedexWMS9
{
    public partial class AdaptorWelbedexWMS9 : ConnectorLibrary.Adaptor
    {
        #region Supplier Account Operations

        /// <summary>
        /// Builds the supplier account export from the "exportsupplieraccount" mapping. The
        /// document starts as RESULT_ERROR_UNKNOWN and is overwritten by the path that settles. A
        /// missing mapping, or a failure before the query runs, gives
        /// RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION. A failure while running or reading gives
        /// RESULT_ERROR_DATA_SOURCE_PROCESSING, and a complete read gives RESULT_SUCCESS with the
        /// records. If the mapping exists but its built query is empty, none of these run and the
        /// unknown-error document comes back as created.
        /// </summary>
        public override ESDocumentSupplierAccount getSupplierAccounts()
        {
            // This initial document, with message code 5 and no detail, is what the caller gets
            // when the mapping has an empty query.
            ESDocumentSupplierAccount newSupplierAccountRecords = new ESDocumentSupplierAccount(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(AdaptorWelbedexWMS9.CONNECTOR_INTERNAL_NAME, AdaptorWelbedexWMS9.CONNECTOR_EXTERNAL_NAME, "Supplier Accounts", 5, ""));

            List<ESDRecordSupplierAccount> newESDRecordSupplierAccountList = new List<ESDRecordSupplierAccount>();
            // A fresh instance is created for each accepted row, so no two list entries share the
            // same record object.
            ESDRecordSupplierAccount newESDRecordSupplierAccount = null;
            // Set only after the read loop finishes without an exception, so a failure part-way
            // discards rows already collected instead of returning a partial list.
            bool dataFound = false;
            // Filled only on a completed read and attached to the document only when dataFound is
            // true.
            Dictionary<string, string> configs = new Dictionary<string, string>();
            Dictionary<string, int> columnReferences = new Dictionary<string, int>();

            // prepare the query if we have an export data mapping set for this data source
            AdaptorDataMapping adaptorDataMapping = null;
            // A missing entry leaves the mapping null, which takes the else branch that reports a
            // configuration error without opening a connection.
            if (adaptorDataMappingList.ContainsKey("exportsupplieraccount")) { adaptorDataMapping = adaptorDataMappingList["exportsupplieraccount"]; }

            if (adaptorDataMapping != null)
            {
                // An empty built query skips the database entirely, and no branch sets a status,
                // so the RESULT_ERROR_UNKNOWN document from the start of the method is returned.
                if (adaptorDataMapping.builtDataQuery.Length > 0)
                {
                    // This outer try covers reading the connection properties, building the
                    // connection string and opening the connection; any exception there is
                    // reported as incorrect configuration, not as a data source problem.
                    try
                    {
                        // create a database connection
                        SqlConnectionStringBuilder stringBuilder = new SqlConnectionStringBuilder();
                        // Server, database and login are read from the adaptor properties on every
                        // call, not held between exports.
                        stringBuilder.DataSource = properties.getAdaptorProperty("DataSourceURI");
                        stringBuilder.InitialCatalog = properties.getAdaptorProperty("DataSourceSchema");
                        stringBuilder.UserID = properties.getAdaptorProperty("DataSourceUserID");
                        stringBuilder.Password = properties.getAdaptorProperty("DataSourcePassword");

                        SqlConnection dbconnection = new SqlConnection(stringBuilder.ConnectionString);
                        dbconnection.Open();
                        // The inner try separates query and read failures from connection
                        // failures; its catch does not rethrow, so execution always falls through
                        // to Close below once the connection is open.
                        try
                        {
                            // The mapping's prebuilt SQL text runs as is, with no parameters; its
                            // column names must match what getDataMappingFieldAlias returns for
                            // each mapped field.
                            SqlCommand dbcommand = new SqlCommand(adaptorDataMapping.builtDataQuery, dbconnection);
                            SqlDataReader dbreader = dbcommand.ExecuteReader();

                            // One record is made per row that has a non-null supplier account key;
                            // other rows are skipped silently. If keySupplierAccountID is not in
                            // exportFieldMap at all, every row is skipped, yet the read still
                            // counts as a success and returns an empty record array.
                            while (dbreader.Read())
                            {
                                // check we have the required items to add the record
                                if (adaptorDataMapping.exportFieldMap.ContainsKey("keySupplierAccountID") && (dbreader[adaptorDataMapping.getDataMappingFieldAlias("keySupplierAccountID")] != System.DBNull.Value))
                                {
                                    // add all the additional fields if included
                                    newESDRecordSupplierAccount = new ESDRecordSupplierAccount();
                                    // ToString().Trim() turns any column type into text and strips
                                    // padding, e.g. a char(10) value 'SUP001    ' becomes
                                    // 'SUP001'.
                                    newESDRecordSupplierAccount.keySupplierAccountID = dbreader[adaptorDataMapping.getDataMappingFieldAlias("keySupplierAccountID")].ToString().Trim();

                                    // Every optional field uses the same guard. ContainsKey runs
                                    // first and && short-circuits, so the reader is indexed only
                                    // for mapped fields. A DBNull test follows, so a NULL column
                                    // leaves the record's field as the record class initialised
                                    // it. A mapped alias that is not a column of the result set
                                    // makes SqlDataReader throw IndexOutOfRangeException, which
                                    // aborts the whole export in the inner catch.
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("keyPriceLevelID") && (dbreader[adaptorDataMapping.getDataMappingFieldAlias("keyPriceLevelID")] != System.DBNull.Value)) { newESDRecordSupplierAccount.keyPriceLevelID = dbreader[adaptorDataMapping.getDataMappingFieldAlias("keyPriceLevelID")].ToString().Trim(); }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("supplierAccountCode") && (dbreader[adaptorDataMapping.getDataMappingFieldAlias("supplierAccountCode")] != System.DBNull.Value)) { newESDRecordSupplierAccount.supplierAccountCode = dbreader[adaptorDataMapping.getDataMappingFieldAlias("supplierAccountCode")].ToString().Trim(); }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("accountName") && (dbreader[adaptorDataMapping.getDataMappingFieldAlias("accountName")] != System.DBNull.Value)) { newESDRecordSupplierAccount.accountName = dbreader[adaptorDataMapping.getDataMappingFieldAlias("accountName")].ToString().Trim(); }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("contactName") && (dbreader[adaptorDataMapping.getDataMappingFieldAlias("contactName")] != System.DBNull.Value)) { newESDRecordSupplierAccount.contactName = dbreader[adaptorDataMapping.getDataMappingFieldAlias("contactName")].ToString().Trim(); }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("orgName") && (dbreader[adaptorDataMapping.getDataMappingFieldAlias("orgName")] != System.DBNull.Value)) { newESDRecordSupplierAccount.orgName = dbreader[adaptorDataMapping.getDataMappingFieldAlias("orgName")].ToString().Trim(); }
                                    // Only one authority number is read per row; the trimmed value
                                    // is wrapped in a one-element array, and the labels below
                                    // follow the same rule, so index 0 of each array goes
                                    // together.
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("authorityNumbers") && (dbreader[adaptorDataMapping.getDataMappingFieldAlias("authorityNumbers")] != System.DBNull.Value)) { newESDRecordSupplierAccount.authorityNumbers = new string[] { dbreader[adaptorDataMapping.getDataMappingFieldAlias("authorityNumbers")].ToString().Trim() }; }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("authorityNumberLabels") && (dbreader[adaptorDataMapping.getDataMappingFieldAlias("authorityNumberLabels")] != System.DBNull.Value)) { newESDRecordSupplierAccount.authorityNumberLabels = new string[] { dbreader[adaptorDataMapping.getDataMappingFieldAlias("authorityNumberLabels")].ToString().Trim() }; }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("authorityNumberTypes") && (dbreader[adaptorDataMapping.getDataMappingFieldAlias("authorityNumberTypes")] != System.DBNull.Value))
                                    {
                                        try
                                        {
                                            // Convert.ToInt32 on the text throws for non-integer
                                            // text such as '2.5' or 'X'. The empty catch then
                                            // leaves authorityNumberTypes unset while the rest of
                                            // the record is still added. A value of '3' gives new
                                            // int[] { 3 }.
                                            newESDRecordSupplierAccount.authorityNumberTypes = new int[] { Convert.ToInt32(dbreader[adaptorDataMapping.getDataMappingFieldAlias("authorityNumberTypes")].ToString()) };
                                        }
                                        catch { }
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("email") && (dbreader[adaptorDataMapping.getDataMappingFieldAlias("email")] != System.DBNull.Value)) { newESDRecordSupplierAccount.email = dbreader[adaptorDataMapping.getDataMappingFieldAlias("email")].ToString().Trim(); }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("phone") && (dbreader[adaptorDataMapping.getDataMappingFieldAlias("phone")] != System.DBNull.Value)) { newESDRecordSupplierAccount.phone = dbreader[adaptorDataMapping.getDataMappingFieldAlias("phone")].ToString().Trim(); }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("accountClass") && (dbreader[adaptorDataMapping.getDataMappingFieldAlias("accountClass")] != System.DBNull.Value)) { newESDRecordSupplierAccount.accountClass = dbreader[adaptorDataMapping.getDataMappingFieldAlias("accountClass")].ToString().Trim(); }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("paymentTypes") && (dbreader[adaptorDataMapping.getDataMappingFieldAlias("paymentTypes")] != System.DBNull.Value)) { newESDRecordSupplierAccount.paymentTypes = dbreader[adaptorDataMapping.getDataMappingFieldAlias("paymentTypes")].ToString().Trim(); }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("keyPurchaserID") && (dbreader[adaptorDataMapping.getDataMappingFieldAlias("keyPurchaserID")] != System.DBNull.Value)) { newESDRecordSupplierAccount.keyPurchaserID = dbreader[adaptorDataMapping.getDataMappingFieldAlias("keyPurchaserID")].ToString().Trim(); }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("territory") && (dbreader[adaptorDataMapping.getDataMappingFieldAlias("territory")] != System.DBNull.Value)) { newESDRecordSupplierAccount.territory = dbreader[adaptorDataMapping.getDataMappingFieldAlias("territory")].ToString().Trim(); }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("shippingMethod") && (dbreader[adaptorDataMapping.getDataMappingFieldAlias("shippingMethod")] != System.DBNull.Value)) { newESDRecordSupplierAccount.shippingMethod = dbreader[adaptorDataMapping.getDataMappingFieldAlias("shippingMethod")].ToString().Trim(); }
                                    // Flags are normalised to exactly 'Y' or 'N': only the trimmed
                                    // text 'Y' counts as yes, so 'y', '1' or 'Yes' all become 'N'.
                                    // The two flags after this one follow the same rule, and a
                                    // NULL column leaves the flag unset rather than 'N'.
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("isOnHold") && (dbreader[adaptorDataMapping.getDataMappingFieldAlias("isOnHold")] != System.DBNull.Value))
                                    {
                                        string inValue = dbreader[adaptorDataMapping.getDataMappingFieldAlias("isOnHold")].ToString().Trim();
                                        newESDRecordSupplierAccount.isOnHold = "N";
                                        if (inValue == "Y") { newESDRecordSupplierAccount.isOnHold = "Y"; }
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("isOutsideBalance") && (dbreader[adaptorDataMapping.getDataMappingFieldAlias("isOutsideBalance")] != System.DBNull.Value))
                                    {
                                        string inValue = dbreader[adaptorDataMapping.getDataMappingFieldAlias("isOutsideBalance")].ToString().Trim();
                                        newESDRecordSupplierAccount.isOutsideBalance = "N";
                                        if (inValue == "Y") { newESDRecordSupplierAccount.isOutsideBalance = "Y"; }
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("isOutsideTerms") && (dbreader[adaptorDataMapping.getDataMappingFieldAlias("isOutsideTerms")] != System.DBNull.Value))
                                    {
                                        string inValue = dbreader[adaptorDataMapping.getDataMappingFieldAlias("isOutsideTerms")].ToString().Trim();
                                        newESDRecordSupplierAccount.isOutsideTerms = "N";
                                        if (inValue == "Y") { newESDRecordSupplierAccount.isOutsideTerms = "Y"; }
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("balance") && (dbreader[adaptorDataMapping.getDataMappingFieldAlias("balance")] != System.DBNull.Value))
                                    {
                                        // Convert.ToDecimal works on the raw column value, not on
                                        // trimmed text. Numeric columns convert directly, and
                                        // string columns are parsed with the current culture. Text
                                        // that cannot be parsed, or a value out of decimal range,
                                        // throws and sets balance to 0, unlike
                                        // authorityNumberTypes, which stays unset on failure.
                                        try { newESDRecordSupplierAccount.balance = Convert.ToDecimal(dbreader[adaptorDataMapping.getDataMappingFieldAlias("balance")]); }
                                        catch (Exception) { newESDRecordSupplierAccount.balance = 0m; }
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("limit") && (dbreader[adaptorDataMapping.getDataMappingFieldAlias("limit")] != System.DBNull.Value))
                                    {
                                        // Same conversion and zero fallback as balance, so a limit
                                        // of 0 in the output can mean either a stored zero or a
                                        // value that could not be converted.
                                        try { newESDRecordSupplierAccount.limit = Convert.ToDecimal(dbreader[adaptorDataMapping.getDataMappingFieldAlias("limit")]); }
                                        catch (Exception) { newESDRecordSupplierAccount.limit = 0m; }
                                    }

                                    // termsType is kept only if it exactly matches one of five
                                    // payment-terms constants taken from ESDRecordCustomerAccount.
                                    // Any other text, including the same letters in a different
                                    // case, is replaced with ACCOUNT_PAYMENT_TERMS_NA.
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("termsType") && (dbreader[adaptorDataMapping.getDataMappingFieldAlias("termsType")] != System.DBNull.Value))
                                    {
                                        newESDRecordSupplierAccount.termsType = dbreader[adaptorDataMapping.getDataMappingFieldAlias("termsType")].ToString().Trim();
                                        if (
                                            newESDRecordSupplierAccount.termsType == ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_CASH_ON_DELIVERY ||
                                            newESDRecordSupplierAccount.termsType == ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_DAY_OF_MONTH ||
                                            newESDRecordSupplierAccount.termsType == ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_DAY_OF_MONTH_AFTER_DAY_OF_MONTH ||
                                            newESDRecordSupplierAccount.termsType == ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_GIVEN_NO_DAYS ||
                                            newESDRecordSupplierAccount.termsType == ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_NO_DAYS_AFTER_END_OF_MONTH
                                        )
                                        {
                                            // value do nothing
                                        }
                                        else { newESDRecordSupplierAccount.termsType = ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_NA; }
                                    }
                                    // termsDescription and the two terms values are copied as
                                    // trimmed text and are not checked against the termsType
                                    // chosen above.
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("termsDescription") && (dbreader[adaptorDataMapping.getDataMappingFieldAlias("termsDescription")] != System.DBNull.Value)) { newESDRecordSupplierAccount.termsDescription = dbreader[adaptorDataMapping.getDataMappingFieldAlias("termsDescription")].ToString().Trim(); }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("termsValue1") && (dbreader[adaptorDataMapping.getDataMappingFieldAlias("termsValue1")] != System.DBNull.Value)) { newESDRecordSupplierAccount.termsValue1 = dbreader[adaptorDataMapping.getDataMappingFieldAlias("termsValue1")].ToString().Trim(); }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("termsValue2") && (dbreader[adaptorDataMapping.getDataMappingFieldAlias("termsValue2")] != System.DBNull.Value)) { newESDRecordSupplierAccount.termsValue2 = dbreader[adaptorDataMapping.getDataMappingFieldAlias("termsValue2")].ToString().Trim(); }

                                    // add to the list of required fields
                                    newESDRecordSupplierAccountList.Add(newESDRecordSupplierAccount);
                                }
                            }
                            // Runs once after the loop, so configs gets a single "dataFields"
                            // entry built by generateColumnList from the mapped fields. configs is
                            // new on each call, so Add cannot meet a duplicate key.
                            configs.Add("dataFields", generateColumnList(adaptorDataMapping.exportFieldMap));
                            // Reached only if every row was read without an exception, including
                            // when the query returned no rows or no row passed the key check.
                            dataFound = true;

                            // On success the message carries code 1 and the executed query text.
                            newSupplierAccountRecords.message = Adaptor.setDataExportMessage(AdaptorWelbedexWMS9.CONNECTOR_INTERNAL_NAME, AdaptorWelbedexWMS9.CONNECTOR_EXTERNAL_NAME, "Supplier Accounts", 1, adaptorDataMapping.builtDataQuery);
                        }
                        catch (Exception ex)
                        {
                            // The exception text goes into the message with code 4. dataFound
                            // stays false, so rows read before the failure are dropped and
                            // dataRecords is never set.
                            newSupplierAccountRecords.message = Adaptor.setDataExportMessage(AdaptorWelbedexWMS9.CONNECTOR_INTERNAL_NAME, AdaptorWelbedexWMS9.CONNECTOR_EXTERNAL_NAME, "Supplier Accounts", 4, ex.Message);
                            newSupplierAccountRecords.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        }
                        // Runs after both a completed read and a caught read failure, because the
                        // inner catch does not rethrow.
                        dbconnection.Close();
                    }
                    catch (Exception ex)
                    {
                        // Code 3 with the exception text, reached when property lookup, the
                        // connection string or Open fails.
                        newSupplierAccountRecords.message = Adaptor.setDataExportMessage(AdaptorWelbedexWMS9.CONNECTOR_INTERNAL_NAME, AdaptorWelbedexWMS9.CONNECTOR_EXTERNAL_NAME, "Supplier Accounts", 3, ex.Message);
                        newSupplierAccountRecords.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                    }
                }
            }
            else
            {
                // With no mapping configured, the message gets code 6 and the status is a
                // configuration error, with no database access.
                newSupplierAccountRecords.message = Adaptor.setDataExportMessage(AdaptorWelbedexWMS9.CONNECTOR_INTERNAL_NAME, AdaptorWelbedexWMS9.CONNECTOR_EXTERNAL_NAME, "Supplier Accounts", 6, "");
                newSupplierAccountRecords.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Overrides whatever status was set above. This is true only on the path where the
            // read completed, so it and the two error catches never both apply.
            if (dataFound)
            {
                // ToArray copies the list into the array the document holds; a query that returns
                // no accepted rows gives a zero-length array, not null.
                newSupplierAccountRecords.dataRecords = newESDRecordSupplierAccountList.ToArray();
                newSupplierAccountRecords.configs = configs;
                newSupplierAccountRecords.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            return newSupplierAccountRecords;
        }

        #endregion



        #region Supplier Account Address Operations


        /// <summary>
        /// Same flow, statuses and message codes as getSupplierAccounts, driven by the
        /// "exportsupplieraccountaddress" mapping. A row becomes a record only if both the address
        /// key and the supplier account key are mapped and non-null, so an address without an
        /// account key is dropped. isPrimary and isDelivery are normalised to 'Y' or 'N', and every
        /// other field is copied as trimmed text.
        /// </summary>
        public override ESDocumentSupplierAccountAddress getSupplierAccountAddresses()
        {
            ESDocumentSupplierAccountAddress newSupplierAccountAddressRecords = new ESDocumentSupplierAccountAddress(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(AdaptorWelbedexWMS9.CONNECTOR_INTERNAL_NAME, AdaptorWelbedexWMS9.CONNECTOR_EXTERNAL_NAME, "Supplier Account Addresses", 5, ""));

            List<ESDRecordSupplierAccountAddress> newESDRecordSupplierAccountAddressList = new List<ESDRecordSupplierAccountAddress>();
            ESDRecordSupplierAccountAddress newESDRecordSupplierAccountAddress = null;
            bool dataFound = false;
            Dictionary<string, string> configs = new Dictionary<string, string>();
            Dictionary<string, int> columnReferences = new Dictionary<string, int>();

            // prepare the query if we have an export data mapping set for this data source
            AdaptorDataMapping adaptorDataMapping = null;
            // A missing entry leaves the mapping null and leads to the code 6 configuration error
            // below.
            if (adaptorDataMappingList.ContainsKey("exportsupplieraccountaddress")) { adaptorDataMapping = adaptorDataMappingList["exportsupplieraccountaddress"]; }

            if (adaptorDataMapping != null)
            {
                // An empty built query skips the database, and the RESULT_ERROR_UNKNOWN document
                // built at the start is returned unchanged.
                if (adaptorDataMapping.builtDataQuery.Length > 0)
                {
                    // Failures while building the connection string or opening the connection are
                    // reported as incorrect configuration by the outer catch.
                    try
                    {
                        // create a database connection
                        SqlConnectionStringBuilder stringBuilder = new SqlConnectionStringBuilder();
                        stringBuilder.DataSource = properties.getAdaptorProperty("DataSourceURI");
                        stringBuilder.InitialCatalog = properties.getAdaptorProperty("DataSourceSchema");
                        stringBuilder.UserID = properties.getAdaptorProperty("DataSourceUserID");
                        stringBuilder.Password = properties.getAdaptorProperty("DataSourcePassword");

                        SqlConnection dbconnection = new SqlConnection(stringBuilder.ConnectionString);
                        dbconnection.Open();
                        try
                        {
                            SqlCommand dbcommand = new SqlCommand(adaptorDataMapping.builtDataQuery, dbconnection);
                            SqlDataReader dbreader = dbcommand.ExecuteReader();

                            // Records are added in the order the reader returns rows, so any
                            // grouping by supplier account comes only from the mapped query
                            // itself.
                            while (dbreader.Read())
                            {
                                // check we have the required items to add the record
                                if (
                                    adaptorDataMapping.exportFieldMap.ContainsKey("keyAddressID") && (dbreader[adaptorDataMapping.getDataMappingFieldAlias("keyAddressID")] != System.DBNull.Value) &&
                                    adaptorDataMapping.exportFieldMap.ContainsKey("keySupplierAccountID") && (dbreader[adaptorDataMapping.getDataMappingFieldAlias("keySupplierAccountID")] != System.DBNull.Value)
                                    )
                                {
                                    // add all the additional fields if included
                                    newESDRecordSupplierAccountAddress = new ESDRecordSupplierAccountAddress();

                                    // Both keys are trimmed text, e.g. address ' A1' and account
                                    // 'S01 ' give keyAddressID 'A1' and keySupplierAccountID
                                    // 'S01'.
                                    newESDRecordSupplierAccountAddress.keyAddressID = dbreader[adaptorDataMapping.getDataMappingFieldAlias("keyAddressID")].ToString().Trim();
                                    newESDRecordSupplierAccountAddress.keySupplierAccountID = dbreader[adaptorDataMapping.getDataMappingFieldAlias("keySupplierAccountID")].ToString().Trim();

                                    // Optional address fields share the guard used in the account
                                    // export: unmapped fields are not read, NULL columns leave the
                                    // field unset, and a mapped alias missing from the result set
                                    // aborts the whole export.
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("description") && (dbreader[adaptorDataMapping.getDataMappingFieldAlias("description")] != System.DBNull.Value)) { newESDRecordSupplierAccountAddress.description = dbreader[adaptorDataMapping.getDataMappingFieldAlias("description")].ToString().Trim(); }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("orgName") && (dbreader[adaptorDataMapping.getDataMappingFieldAlias("orgName")] != System.DBNull.Value)) { newESDRecordSupplierAccountAddress.orgName = dbreader[adaptorDataMapping.getDataMappingFieldAlias("orgName")].ToString().Trim(); }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("contact") && (dbreader[adaptorDataMapping.getDataMappingFieldAlias("contact")] != System.DBNull.Value)) { newESDRecordSupplierAccountAddress.contact = dbreader[adaptorDataMapping.getDataMappingFieldAlias("contact")].ToString().Trim(); }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("phone") && (dbreader[adaptorDataMapping.getDataMappingFieldAlias("phone")] != System.DBNull.Value)) { newESDRecordSupplierAccountAddress.phone = dbreader[adaptorDataMapping.getDataMappingFieldAlias("phone")].ToString().Trim(); }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("fax") && (dbreader[adaptorDataMapping.getDataMappingFieldAlias("fax")] != System.DBNull.Value)) { newESDRecordSupplierAccountAddress.fax = dbreader[adaptorDataMapping.getDataMappingFieldAlias("fax")].ToString().Trim(); }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("address1") && (dbreader[adaptorDataMapping.getDataMappingFieldAlias("address1")] != System.DBNull.Value)) { newESDRecordSupplierAccountAddress.address1 = dbreader[adaptorDataMapping.getDataMappingFieldAlias("address1")].ToString().Trim(); }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("address2") && (dbreader[adaptorDataMapping.getDataMappingFieldAlias("address2")] != System.DBNull.Value)) { newESDRecordSupplierAccountAddress.address2 = dbreader[adaptorDataMapping.getDataMappingFieldAlias("address2")].ToString().Trim(); }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("address3") && (dbreader[adaptorDataMapping.getDataMappingFieldAlias("address3")] != System.DBNull.Value)) { newESDRecordSupplierAccountAddress.address3 = dbreader[adaptorDataMapping.getDataMappingFieldAlias("address3")].ToString().Trim(); }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("region") && (dbreader[adaptorDataMapping.getDataMappingFieldAlias("region")] != System.DBNull.Value)) { newESDRecordSupplierAccountAddress.region = dbreader[adaptorDataMapping.getDataMappingFieldAlias("region")].ToString().Trim(); }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("country") && (dbreader[adaptorDataMapping.getDataMappingFieldAlias("country")] != System.DBNull.Value)) { newESDRecordSupplierAccountAddress.country = dbreader[adaptorDataMapping.getDataMappingFieldAlias("country")].ToString().Trim(); }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("postcode") && (dbreader[adaptorDataMapping.getDataMappingFieldAlias("postcode")] != System.DBNull.Value)) { newESDRecordSupplierAccountAddress.postcode = dbreader[adaptorDataMapping.getDataMappingFieldAlias("postcode")].ToString().Trim(); }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("freightCode") && (dbreader[adaptorDataMapping.getDataMappingFieldAlias("freightCode")] != System.DBNull.Value)) { newESDRecordSupplierAccountAddress.freightCode = dbreader[adaptorDataMapping.getDataMappingFieldAlias("freightCode")].ToString().Trim(); }

                                    // Only trimmed 'Y' sets isPrimary to 'Y'; any other non-null
                                    // value, such as 'N', '1' or 'y', gives 'N'. isDelivery below
                                    // works the same way.
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("isPrimary") && (dbreader[adaptorDataMapping.getDataMappingFieldAlias("isPrimary")] != System.DBNull.Value))
                                    {
                                        string inValue = dbreader[adaptorDataMapping.getDataMappingFieldAlias("isPrimary")].ToString().Trim();
                                        newESDRecordSupplierAccountAddress.isPrimary = "N";
                                        if (inValue == "Y") { newESDRecordSupplierAccountAddress.isPrimary = "Y"; }
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("isDelivery") && (dbreader[adaptorDataMapping.getDataMappingFieldAlias("isDelivery")] != System.DBNull.Value))
                                    {
                                        string inValue = dbreader[adaptorDataMapping.getDataMappingFieldAlias("isDelivery")].ToString().Trim();
                                        newESDRecordSupplierAccountAddress.isDelivery = "N";
                                        if (inValue == "Y") { newESDRecordSupplierAccountAddress.isDelivery = "Y"; }
                                    }

                                    // add to the list of required fields
                                    newESDRecordSupplierAccountAddressList.Add(newESDRecordSupplierAccountAddress);
                                }
                            }
                            // One "dataFields" entry built from the mapped address fields, in a
                            // config dictionary created for this call.
                            configs.Add("dataFields", generateColumnList(adaptorDataMapping.exportFieldMap));
                            // Set after the loop ends normally, so a failure mid-read leaves
                            // dataRecords unset and the success block is skipped.
                            dataFound = true;

                            newSupplierAccountAddressRecords.message = Adaptor.setDataExportMessage(AdaptorWelbedexWMS9.CONNECTOR_INTERNAL_NAME, AdaptorWelbedexWMS9.CONNECTOR_EXTERNAL_NAME, "Supplier Account Addresses", 1, adaptorDataMapping.builtDataQuery);
                        }
                        catch (Exception ex)
                        {
                            // A query or read failure gives code 4 with the exception text and a
                            // data-source-processing status.
                            newSupplierAccountAddressRecords.message = Adaptor.setDataExportMessage(AdaptorWelbedexWMS9.CONNECTOR_INTERNAL_NAME, AdaptorWelbedexWMS9.CONNECTOR_EXTERNAL_NAME, "Supplier Account Addresses", 4, ex.Message);
                            newSupplierAccountAddressRecords.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        }
                        // Reached after a completed read or after the inner catch.
                        dbconnection.Close();
                    }
                    catch (Exception ex)
                    {
                        // A failure before the query runs gives code 3 with the exception text and
                        // a configuration status.
                        newSupplierAccountAddressRecords.message = Adaptor.setDataExportMessage(AdaptorWelbedexWMS9.CONNECTOR_INTERNAL_NAME, AdaptorWelbedexWMS9.CONNECTOR_EXTERNAL_NAME, "Supplier Account Addresses", 3, ex.Message);
                        newSupplierAccountAddressRecords.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                    }
                }
            }
            else
            {
                // With no address mapping, the message gets code 6 and a configuration status, and
                // no connection is opened.
                newSupplierAccountAddressRecords.message = Adaptor.setDataExportMessage(AdaptorWelbedexWMS9.CONNECTOR_INTERNAL_NAME, AdaptorWelbedexWMS9.CONNECTOR_EXTERNAL_NAME, "Supplier Account Addresses", 6, "");
                newSupplierAccountAddressRecords.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Attaches the records, configs and success status only when the read completed.
            if (dataFound)
            {
                newSupplierAccountAddressRecords.dataRecords = newESDRecordSupplierAccountAddressList.ToArray();
                newSupplierAccountAddressRecords.configs = configs;
                newSupplierAccountAddressRecords.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            return newSupplierAccountAddressRecords;
        }


        #endregion



        #region Supplier Account Enquiry Operations

        /// <summary>
        /// Does no lookup: whatever the account, record type and record ID, it returns a document
        /// with status RESULT_ERROR_UNKNOWN. Its message is built with code 1 and fixed text saying
        /// the adaptor does not support exporting data, so callers receive no records.
        /// </summary>
        public override ESDocumentSupplierAccountEnquiry getSupplierAccountRecord(string keySupplierAccountID, string recordType, string keyRecordID)
        {
            ESDocumentSupplierAccountEnquiry newSupplierAccountEnquiry = new ESDocumentSupplierAccountEnquiry(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(AdaptorWelbedexWMS9.CONNECTOR_INTERNAL_NAME, AdaptorWelbedexWMS9.CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", 5, ""));

            bool dataFound = false;

            AdaptorDataMapping adaptorDataMapping = null;


            // Replaces the document created at the top of the method, so the code 5 message is
            // never what the caller receives.
            newSupplierAccountEnquiry = new ESDocumentSupplierAccountEnquiry(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(AdaptorWelbedexWMS9.CONNECTOR_INTERNAL_NAME, AdaptorWelbedexWMS9.CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", 1, "Adaptor does not support exporting data."));

            return newSupplierAccountEnquiry;
        }

        /// <summary>
        /// Returns the same fixed reply as getSupplierAccountRecord, whatever account, record type,
        /// date range, paging, search or ordering arguments are passed.
        /// </summary>
        public override ESDocumentSupplierAccountEnquiry getSupplierAccountRecords(string keySupplierAccountID, string recordType, long beginDate, long endDate, int pageNumber, int numberOfRecords, string outstandingRecords, string searchString, string keyRecordIDs, string searchType, string orderByField, string orderByDirection)
        {
            ESDocumentSupplierAccountEnquiry newSupplierAccountEnquiry = new ESDocumentSupplierAccountEnquiry(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(AdaptorWelbedexWMS9.CONNECTOR_INTERNAL_NAME, AdaptorWelbedexWMS9.CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", 5, ""));

            bool dataFound = false;

            AdaptorDataMapping adaptorDataMapping = null;


            // Replaces the earlier document; this is the one returned.
            newSupplierAccountEnquiry = new ESDocumentSupplierAccountEnquiry(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(AdaptorWelbedexWMS9.CONNECTOR_INTERNAL_NAME, AdaptorWelbedexWMS9.CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", 1, "Adaptor does not support exporting data."));

            return newSupplierAccountEnquiry;
        }

        #endregion



        #region Sell Unit Operations

        /// <summary>
        /// Returns three hard-coded sell units with a success status, without any mapping or
        /// database lookup. They form a chain through keySellUnitParentID: container 'CN' has
        /// parent pack 'PK', whose parent is each 'EA'. Only EA is marked as the base unit.
        /// </summary>
        public override ESDocumentSellUnit getSellUnits()
        {
            // The initial document with an empty record array is replaced by the success document
            // below before the method returns.
            ESDocumentSellUnit newSellUnitRecords = new ESDocumentSellUnit(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(AdaptorWelbedexWMS9.CONNECTOR_INTERNAL_NAME, AdaptorWelbedexWMS9.CONNECTOR_EXTERNAL_NAME, "Sell Units", 5, ""), new ESDRecordSellUnit[0], null);
            List<ESDRecordSellUnit> newESDRecordSellUnitList = new List<ESDRecordSellUnit>();
            Dictionary<string, string> configs = new Dictionary<string, string>();

            ESDRecordSellUnit newESDRecordSellUnit = new ESDRecordSellUnit();
            // The each and pack keys come from class constants while the container key is the
            // literal '3'. Changing a constant also changes the parent key of the unit that refers
            // to it, so the chain stays linked.
            newESDRecordSellUnit.keySellUnitID = KEY_SELL_UNIT_ID_EACH;
            newESDRecordSellUnit.sellUnitCode = "EA";
            newESDRecordSellUnit.sellUnitLabel = "EACH";
            newESDRecordSellUnit.isBaseUnit = "Y";
            // baseQuantity is set only on the base unit; the pack and container keep the record's
            // initial value.
            newESDRecordSellUnit.baseQuantity = 1;
            newESDRecordSellUnitList.Add(newESDRecordSellUnit);
            newESDRecordSellUnit = new ESDRecordSellUnit();
            newESDRecordSellUnit.keySellUnitID = KEY_SELL_UNIT_ID_PACK;
            newESDRecordSellUnit.sellUnitCode = "PK";
            newESDRecordSellUnit.sellUnitLabel = "PACK";
            newESDRecordSellUnit.isBaseUnit = "N";
            // The pack points to each as its parent unit.
            newESDRecordSellUnit.keySellUnitParentID = KEY_SELL_UNIT_ID_EACH;
            newESDRecordSellUnitList.Add(newESDRecordSellUnit);
            newESDRecordSellUnit = new ESDRecordSellUnit();
            newESDRecordSellUnit.keySellUnitID = "3";
            newESDRecordSellUnit.sellUnitCode = "CN";
            newESDRecordSellUnit.sellUnitLabel = "Container";
            newESDRecordSellUnit.isBaseUnit = "N";
            // The container points to pack, completing the chain container, pack, each.
            newESDRecordSellUnit.keySellUnitParentID = KEY_SELL_UNIT_ID_PACK;
            newESDRecordSellUnitList.Add(newESDRecordSellUnit);

            // This field list is written by hand rather than built by generateColumnList, so it
            // changes only when edited here, not when fields are set on the records above.
            configs.Add("dataFields", "keySellUnitID,sellUnitCode,sellUnitLabel,isBaseUnit,keySellUnitParentID");

            // Status RESULT_SUCCESS with message code 1 and no detail, carrying the three records
            // and the configs.
            newSellUnitRecords = new ESDocumentSellUnit(WebResultConstants.RESULT_SUCCESS, Adaptor.setDataExportMessage(AdaptorWelbedexWMS9.CONNECTOR_INTERNAL_NAME, AdaptorWelbedexWMS9.CONNECTOR_EXTERNAL_NAME, "Sell Units", 1, ""), newESDRecordSellUnitList.ToArray(), configs);

            return newSellUnitRecords;
        }

        #endregion



        #region General Adaptor functions

        /// <summary>
        /// Ignores the body and the request parameters and returns a new, empty MemoryStream; the
        /// input stream is never read, so its position is left as passed in.
        /// </summary>
        public override MemoryStream convertDocument(Stream rawDocumentBody, Dictionary<string, string> requestParams)
        {
            byte[] returnBytes = new byte[0];
            return new MemoryStream(returnBytes);
        }

        /// <summary>
        /// Always returns RESULT_ERROR_CONNECTOR_PROCESSING with a fixed message; nothing is
        /// exported.
        /// </summary>
        public override WebResult exportDocument()
        {
            WebResult dataResult = new WebResult(WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING, "Unable to export any documents");

            return dataResult;
        }

        /// <summary>
        /// For any adaptorRoutineID the result is WEB_RESULT_STATUS_FAIL with a fixed not-found
        /// message. The only side effect is one debug entry in the message log.
        /// </summary>
        public override WebResult runRoutine(int adaptorRoutineID)
        {
            WebResult returnResult = new WebResult();
            returnResult.resultStatus = WebResult.WEB_RESULT_STATUS_FAIL;
            returnResult.message = "The adaptor routine was not found or could not be run.";

            // The logged text is fixed and does not include the routine ID that was requested.
            MessageLogEvent.addMessage(AdaptorWelbedexWMS9.CONNECTOR_INTERNAL_NAME, "Request called to run a routine for WelbedexWMS9 Adaptor adaptor.", "", MessageLogEvent.DEBUG);

            return returnResult;
        }

        #endregion

        #region Product Attribute operations

        /// <summary>
        /// Returns empty profile and value arrays with status RESULT_ERROR_UNKNOWN and a fixed
        /// message.
        /// </summary>
        public override ESDocumentAttribute getProductAttributes()
        {
            ESDocumentAttribute EsDocumentProductAttributes = new ESDocumentAttribute(WebResultConstants.RESULT_ERROR_UNKNOWN, "No product attribute data is set to return from the accounting connector.", new ESDRecordAttributeProfile[] {  }, new ESDRecordAttributeValue[] {  });

            return EsDocumentProductAttributes;
        }

        /// <summary>
        /// Returns empty parent and profile arrays but with RESULT_SUCCESS, so callers see a
        /// successful reply that holds no combinations.
        /// </summary>
        public override ESDocumentProductCombination getProductCombinations()
        {
            ESDocumentProductCombination EsDocumentProductCombinations = new ESDocumentProductCombination(WebResultConstants.RESULT_SUCCESS, "No product attribute data is set to return from the adaptor in the connector.", new ESDRecordProductCombinationParent[] {  }, new ESDRecordCombinationProfile[] {  });

            return EsDocumentProductCombinations;
        }

        #endregion
    }
}
