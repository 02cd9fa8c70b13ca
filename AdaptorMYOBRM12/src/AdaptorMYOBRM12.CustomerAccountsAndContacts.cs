/*
 * Exports customer account records and customer account addresses from the accounting system's
 * ODBC data source into ecommerce standards documents, and answers the three contact exports with
 * a not-supported result. The two data exports follow one path: look up a data mapping by key in
 * adaptorDataMappingList, open an ODBC connection from the DSN, user and password adaptor
 * properties, run the mapping's prebuilt query, and copy each mapped column, read through its
 * alias, into a new record. Each starts from an unknown-error document and replaces its status and
 * message as specific failures are caught. Only when the whole read finishes does it set the
 * records, a dataFields config and success. Values are trimmed and several are normalised: price
 * levels shift up by one, out-of-range terms and hold actions are reset, and a primary address is
 * marked as not a delivery address.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using ConnectorLibrary;
using EcommerceStandardsDocuments;

namespace AdaptorMYOBRM12
{
    public partial class AdaptorMYOBRM12 : Adaptor
    {

        /* Get Customer Accounts specific to this accounting system. The documentation on this method gives more on what
         * you can do with it.*/
        public override ESDocumentCustomerAccount getCustomerAccounts()
        {
            //log that the request for export has started
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME,
                "Request called to get user accounts in " + CONNECTOR_INTERNAL_NAME + ".", "",
                MessageLogEvent.DEBUG);
            //set default export outcome which gets overwritten with a more specific situation based on issues
            ESDocumentCustomerAccount userAccountsToSend = new ESDocumentCustomerAccount(
                WebResultConstants.RESULT_ERROR_UNKNOWN,
                "An unknown error occurred whilst try to obtain user accounts from the accounting system. Please inform us of this issue.",
            null, null);
            //create a list of accounts to send
            var sendList = new List<ESDRecordCustomerAccount>();
            //reusable account object
            ESDRecordCustomerAccount account = null;
            //says weather the data export was successful from the data source
            bool dataSourceExportSuccessful = false;
            //configuration info is generated here for ODBC
            var configs = new Dictionary<string, string>();
            //get admin to control which fields are exported and os on from
            AdaptorDataMapping adaptorDataObject = null;
            // The mapping is looked up under the fixed key "useraccount"; if it is absent the
            // object stays null and the method falls through to the incorrect-configuration result
            // below instead of touching the data source.
            if (adaptorDataMappingList.ContainsKey("useraccount"))
            {
                adaptorDataObject = adaptorDataMappingList["useraccount"];
            }
            //check that the export was generated (would be empty if failed)
            if (adaptorDataObject != null && adaptorDataObject.builtDataQuery.Length > 0)
            {
                // This outer try catches failures to build or open the connection and failures
                // from the Close call below, and reports them as a missing data source connection.
                // Read errors are handled separately by the inner try so they get their own
                // status.
                try
                {
                    //create ODBC connection from saved properties
                    string connectionString = "DSN=" + properties.getAdaptorProperty("DataSourceName") +
                                              ";UID=" + properties.getAdaptorProperty("DataSourceUser") +
                                              ";PWD=" + properties.getAdaptorProperty("DataSourcePass") + ";";
                    //create connection, command and reader with the export query
                    OdbcConnection connection = new OdbcConnection(connectionString);
                    // The query text comes from the mapping as already built, so which columns
                    // exist and what aliases they carry depend entirely on that mapping; the
                    // reader lookups below must use the same aliases.
                    OdbcCommand command = new OdbcCommand(adaptorDataObject.builtDataQuery, connection);
                    // Opening happens before the inner try, so a bad DSN or bad credentials raise
                    // here and land in the outer catch with the connection-missing status rather
                    // than the processing-error status.
                    connection.Open();
                    // Everything from executing the query to the last row is inside this inner
                    // try, so one bad value, such as a discount that Convert.ToDecimal cannot
                    // parse, aborts the whole export rather than skipping only that row.
                    try
                    {
                        //create reader to read the query data
                        OdbcDataReader reader = command.ExecuteReader();
                        // Each row gives at most one account; rows that fail the compulsory-field
                        // check further down are dropped silently, and the loop ends when Read
                        // returns false.
                        while (reader.Read())
                        {
                            //reset the reusable user account object
                            account = new ESDRecordCustomerAccount();
                            //pull the data out for the export from the data source
                            if (adaptorDataObject.exportFieldMap.ContainsKey("keyCustomerAccountID"))
                            {
                                // Every field is read only when its name is a key of
                                // exportFieldMap, and the column is then fetched by the alias
                                // getDataMappingFieldAlias returns for it. A NULL column becomes
                                // an empty string through DBNull's ToString, not null.
                                account.keyCustomerAccountID =
                                    reader[adaptorDataObject.getDataMappingFieldAlias("keyCustomerAccountID")]
                                        .ToString()
                                        .Trim();
                            }
                            // Like the account ID, the account code stays null when it is not in
                            // the map, which is what the compulsory check below tests for.
                            if (adaptorDataObject.exportFieldMap.ContainsKey("customerAccountCode"))
                            {
                                account.customerAccountCode =
                                    reader[adaptorDataObject.getDataMappingFieldAlias("customerAccountCode")]
                                        .ToString()
                                        .Trim();
                            }
                            //only send if the compulsory fields are populated
                            if (!(account.customerAccountCode == null || account.keyCustomerAccountID == null))
                            {
                                // Because mapped columns never produce null (NULL reads as an
                                // empty string), the check above in practice rejects rows only
                                // when keyCustomerAccountID or customerAccountCode is missing from
                                // the mapping, and then it rejects every row. All remaining fields
                                // are read only for accepted rows.
                                if (adaptorDataObject.exportFieldMap.ContainsKey("keyPriceLevelID"))
                                {
                                    account.keyPriceLevelID = reader[
                                        adaptorDataObject.getDataMappingFieldAlias("keyPriceLevelID")].ToString().Trim();
                                    // The source's price level is shifted up by one and anything
                                    // unrecognised falls back to level 1. For example "3" becomes
                                    // "4", "4" becomes "5", and "9" or a NULL column (empty
                                    // string) becomes "1". The comparison is on the trimmed text,
                                    // so "03" also falls to "1".
                                    switch (account.keyPriceLevelID)
                                    {
                                        case "1":
                                            account.keyPriceLevelID = "2";
                                            break;
                                        case "2":
                                            account.keyPriceLevelID = "3";
                                            break;
                                        case "3":
                                            account.keyPriceLevelID = "4";
                                            break;
                                        case "4":
                                            account.keyPriceLevelID = "5";
                                            break;
                                        // The default case also catches values the shift itself
                                        // would produce, so this switch must run exactly once per
                                        // row; running it on an already shifted "5" would turn it
                                        // into "1".
                                        default:
                                            account.keyPriceLevelID = "1";
                                            break;
                                    }
                                }
                                // The plain text fields from here on are copied as trimmed strings
                                // with no validation; a NULL column yields an empty string, and an
                                // unmapped field leaves the property at whatever the new record
                                // starts with.
                                if (adaptorDataObject.exportFieldMap.ContainsKey("accountName"))
                                {
                                    account.accountName =
                                        reader[adaptorDataObject.getDataMappingFieldAlias("accountName")].ToString()
                                            .Trim();
                                }
                                if (adaptorDataObject.exportFieldMap.ContainsKey("contactName"))
                                {
                                    account.contactName =
                                        reader[adaptorDataObject.getDataMappingFieldAlias("contactName")].ToString()
                                            .Trim();
                                }
                                if (adaptorDataObject.exportFieldMap.ContainsKey("orgName"))
                                {
                                    account.orgName =
                                        reader[adaptorDataObject.getDataMappingFieldAlias("orgName")].ToString()
                                            .Trim();
                                }
                                if (adaptorDataObject.exportFieldMap.ContainsKey("authorityNumbers"))
                                {
                                    // authorityNumbers is an array on the record but the source
                                    // supplies one column, so the array always holds exactly that
                                    // single trimmed value when the field is mapped.
                                    account.authorityNumbers = new string[]
                                    {
                                        reader[adaptorDataObject.getDataMappingFieldAlias("authorityNumbers")]
                                            .ToString().Trim()
                                    };
                                }
                                if (adaptorDataObject.exportFieldMap.ContainsKey("email"))
                                {
                                    account.email =
                                        reader[adaptorDataObject.getDataMappingFieldAlias("email")].ToString().Trim();
                                }
                                if (adaptorDataObject.exportFieldMap.ContainsKey("phone"))
                                {
                                    account.phone =
                                        reader[adaptorDataObject.getDataMappingFieldAlias("phone")].ToString().Trim();
                                }
                                if (adaptorDataObject.exportFieldMap.ContainsKey("accountClass"))
                                {
                                    account.accountClass =
                                        reader[adaptorDataObject.getDataMappingFieldAlias("accountClass")].ToString()
                                            .Trim();
                                }
                                // paymentTypes is kept as the raw comma-separated text here and is
                                // split into keyPaymentTypeIDs further down, after all the hold
                                // and action checks.
                                if (adaptorDataObject.exportFieldMap.ContainsKey("paymentTypes"))
                                {
                                    account.paymentTypes =
                                        reader[adaptorDataObject.getDataMappingFieldAlias("paymentTypes")].ToString()
                                            .Trim();
                                }
                                if (adaptorDataObject.exportFieldMap.ContainsKey("keySalesRepID"))
                                {
                                    account.keySalesRepID =
                                        reader[adaptorDataObject.getDataMappingFieldAlias("keySalesRepID")].ToString()
                                            .Trim();
                                }
                                if (adaptorDataObject.exportFieldMap.ContainsKey("territory"))
                                {
                                    account.territory =
                                        reader[adaptorDataObject.getDataMappingFieldAlias("territory")].ToString()
                                            .Trim();
                                }
                                // The DBNull test comes before the conversion because
                                // Convert.ToDecimal cannot convert DBNull; the else branch below
                                // covers both an unmapped field and a NULL column.
                                if (adaptorDataObject.exportFieldMap.ContainsKey("discount") &&
                                    reader[adaptorDataObject.getDataMappingFieldAlias("discount")] != DBNull.Value)
                                {
                                    account.discount =
                                        Convert.ToDecimal(
                                            reader[adaptorDataObject.getDataMappingFieldAlias("discount")]);
                                }
                                else
                                {
                                    // Discount is the only numeric field with an explicit
                                    // fallback; balance and limit below simply keep the record's
                                    // own starting value when unmapped or NULL.
                                    account.discount = 0;
                                }
                                if (adaptorDataObject.exportFieldMap.ContainsKey("shippingMethod"))
                                {
                                    account.shippingMethod =
                                        reader[adaptorDataObject.getDataMappingFieldAlias("shippingMethod")].ToString()
                                            .Trim();
                                }
                                // isOnHold is copied as trimmed text without case changes, so the
                                // later check that accepts only "Y" or "N" will clear values such
                                // as "y".
                                if (adaptorDataObject.exportFieldMap.ContainsKey("isOnHold"))
                                {
                                    account.isOnHold =
                                        reader[adaptorDataObject.getDataMappingFieldAlias("isOnHold")].ToString()
                                            .Trim();
                                }
                                if (adaptorDataObject.exportFieldMap.ContainsKey("onHoldAction"))
                                {
                                    account.onHoldAction =
                                        reader[adaptorDataObject.getDataMappingFieldAlias("onHoldAction")].ToString()
                                            .Trim();
                                }
                                if (adaptorDataObject.exportFieldMap.ContainsKey("outTermsAction"))
                                {
                                    account.outTermsAction =
                                        reader[adaptorDataObject.getDataMappingFieldAlias("outTermsAction")].ToString()
                                            .Trim();
                                }
                                if (adaptorDataObject.exportFieldMap.ContainsKey("outCreditAction"))
                                {
                                    account.outCreditAction =
                                        reader[adaptorDataObject.getDataMappingFieldAlias("outCreditAction")].ToString()
                                            .Trim();
                                }
                                // balance and limit use the same guard as discount: the field must
                                // be mapped and its column not NULL, otherwise the property is not
                                // assigned at all.
                                if (adaptorDataObject.exportFieldMap.ContainsKey("balance") &&
                                    reader[adaptorDataObject.getDataMappingFieldAlias("balance")] != DBNull.Value)
                                {
                                    account.balance =
                                        Convert.ToDecimal(
                                            reader[adaptorDataObject.getDataMappingFieldAlias("balance")]);
                                }
                                if (adaptorDataObject.exportFieldMap.ContainsKey("limit") &&
                                    reader[adaptorDataObject.getDataMappingFieldAlias("limit")] != DBNull.Value)
                                {
                                    account.limit =
                                        Convert.ToDecimal(reader[adaptorDataObject.getDataMappingFieldAlias("limit")]);
                                }
                                // termsType is handled only when mapped and not NULL; in that case
                                // it is upper-cased before being compared, so lower-case source
                                // codes still match the standard constants.
                                if (adaptorDataObject.exportFieldMap.ContainsKey("termsType") &&
                                    reader[adaptorDataObject.getDataMappingFieldAlias("termsType")] != DBNull.Value)
                                {
                                    account.termsType =
                                        reader[adaptorDataObject.getDataMappingFieldAlias("termsType")].ToString().Trim().ToUpper();
                                    //adaptor export template terms definitions for consitancy in the structures of files
                                    //these need changing to the terms in the accounting software when exporting, e.g. 20 days after the end of month
                                    if (!(account.termsType == ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_CASH_ON_DELIVERY ||
                                        account.termsType == ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_DAY_OF_MONTH ||
                                        account.termsType == ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_DAY_OF_MONTH_AFTER_DAY_OF_MONTH ||
                                         account.termsType == ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_GIVEN_NO_DAYS ||
                                          account.termsType == ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_NO_DAYS_AFTER_END_OF_MONTH))
                                    {
                                        // Any upper-cased value that is not one of the five
                                        // accepted terms constants is replaced by the NA constant.
                                        // When termsType is unmapped or NULL this block is skipped
                                        // and the property is never assigned.
                                        account.termsType = ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_NA;
                                    }
                                }
                                //check the isOnHold value
                                if (account.isOnHold != "Y" && account.isOnHold != "N")
                                {
                                    account.isOnHold = null;
                                }
                                //check the onHoldAction value
                                if (account.onHoldAction != "OFF" && account.onHoldAction != "BLOCK" &&
                                    account.onHoldAction != "WARN" && account.onHoldAction != "WARNCC")
                                {
                                    account.onHoldAction = null;
                                }
                                //check the outTermsAction value
                                if (account.outTermsAction != "OFF" && account.outTermsAction != "BLOCK" &&
                                    account.outTermsAction != "WARN" && account.outTermsAction != "WARNCC")
                                {
                                    account.outTermsAction = null;
                                }
                                //check the outCreditAction value
                                if (account.outCreditAction != "OFF" && account.outCreditAction != "BLOCK" &&
                                    account.outCreditAction != "WARN" && account.outCreditAction != "WARNCC")
                                {
                                    account.outCreditAction = null;
                                }
                                //split the paymentTypes CSV into an array for the payment types
                                if (!string.IsNullOrWhiteSpace(account.paymentTypes))
                                {
                                    // Splitting drops empty pieces but does not trim them, so
                                    // "1,,3" gives ["1","3"] while "1, 3" gives ["1"," 3"] with
                                    // the leading space kept.
                                    account.keyPaymentTypeIDs =
                                        account.paymentTypes.Split(new char[] { ',' },
                                            StringSplitOptions.RemoveEmptyEntries);
                                }
                                else
                                {
                                    // An empty array rather than null is sent when there are no
                                    // payment types, including when paymentTypes was never mapped
                                    // or held only whitespace.
                                    account.keyPaymentTypeIDs = new string[0];
                                }
                                //add to list of accounts to send
                                sendList.Add(account);
                            }
                        }
                        //generate the config for the export
                        configs.Add("dataFields", generateColumnList(adaptorDataObject.exportFieldMap));
                        // The flag is set only after every row has been read, so any exception
                        // during reading leaves it false and the error set in the catch below is
                        // what gets returned.
                        dataSourceExportSuccessful = true;
                        //log success and write down the query that worked
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME,
                            "User account data obtained from " + CONNECTOR_INTERNAL_NAME + " data source.",
                            adaptorDataObject.builtDataQuery, MessageLogEvent.DEBUG);
                    }
                    catch (Exception ex)
                    {
                        // Only the exception message is logged here; the user-facing message and
                        // status below replace the unknown-error defaults on the document.
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME,
                            "Error whilst trying to obtain user account data from " + CONNECTOR_INTERNAL_NAME +
                            " data source.", ex.Message, MessageLogEvent.ERROR);
                        userAccountsToSend.message =
                            "An error occurred whilst trying to obtain user account data from " +
                            CONNECTOR_EXTERNAL_NAME + ". Either " + CONNECTOR_EXTERNAL_NAME +
                            "'s data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.";
                        // The list built so far is discarded in this case because the success flag
                        // stays false, so a partial export is never sent.
                        userAccountsToSend.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }
                    // Close runs after the inner try and catch whether the read succeeded or
                    // failed, but not if something in the outer try throws first; an exception
                    // from Close itself goes to the outer catch.
                    connection.Close();
                }
                catch (Exception ex)
                {
                    // Reached for failures building the connection or command, opening it, or
                    // closing it, and records the connection-missing status with a prompt to check
                    // the stored credentials.
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME,
                        "Unable to connect to " + CONNECTOR_INTERNAL_NAME + " datasource or close its connection.",
                        ex.Message, MessageLogEvent.ERROR);
                    userAccountsToSend.message =
                        "The user accounts could not be retrived from " + CONNECTOR_EXTERNAL_NAME +
                        " due to Accounting connector application being unable to connect to " +
                        CONNECTOR_INTERNAL_NAME + ". Please review the credentials of " + CONNECTOR_INTERNAL_NAME +
                        " within the Accounting Connector application.";
                    // When this status is set the success flag is still false in every path except
                    // a Close failure after a completed read, in which case the block at the end
                    // overwrites it with success.
                    userAccountsToSend.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }
            }
            else
            {
                //the export query export didnt generate
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Export query was not generated.",
                    "The generated export query was empty.",
                    MessageLogEvent.ERROR);
                // Reached when the "useraccount" mapping is missing or its built query is empty;
                // no connection is attempted.
                userAccountsToSend.message = "The user accounts could not be retives from " +
                                             CONNECTOR_EXTERNAL_NAME + " due to the " +
                                             "Price Level Export not being configured correctly. Please review the" +
                                             " Accounting Connector application's User Account export.";
                userAccountsToSend.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }
            //if successful then set the data to the send list
            if (dataSourceExportSuccessful)
            {
                // Records and configs are attached only on success, so every error result keeps
                // the null records and null configs given to the initial document.
                userAccountsToSend.dataRecords = sendList.ToArray();
                userAccountsToSend.configs = configs;
                userAccountsToSend.resultStatus = WebResultConstants.RESULT_SUCCESS;
                userAccountsToSend.message = "Data successfully obtained.";
            }
            // The same document object is returned on every path, carrying whichever status and
            // message were last written to it.
            return userAccountsToSend;
        }

        /*  Get Customer Account Addresses specific to this accounting system. The documentation on this method gives more on what
         * you can do with it. */

        public override ESDocumentCustomerAccountAddress getCustomerAccountAddresses()
        {
            //log that the request for export has started
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME,
                "Request called to get account addresses in " + CONNECTOR_INTERNAL_NAME + ".", "",
                MessageLogEvent.DEBUG);
            //set default export outcome which gets overwritten with a more specific situation based on issues
            ESDocumentCustomerAccountAddress addressesToSend =
                new ESDocumentCustomerAccountAddress(WebResultConstants.RESULT_ERROR_UNKNOWN,
                    "An unknown error occurred whilst try to obtain addresses from the accounting system. Please inform us of this issue.",
                    new ESDRecordCustomerAccountAddress[] { }, null);
            //create a list of accounts to send
            var sendList = new List<ESDRecordCustomerAccountAddress>();
            //reusable account object
            ESDRecordCustomerAccountAddress addressToAdd = null;
            //says weather the data export was successful from the data source
            bool dataSourceExportSuccessful = false;
            //configuration info is generated here for ODBC
            var configs = new Dictionary<string, string>();
            // Declared outside the try so that the success block at the end can pass it to
            // generateColumnList; it is assigned before the connection opens, so it is never null
            // whenever the success flag is true.
            Dictionary<string, string[]> exportFieldMap = null;
            //get the data mapping and build the data query
            AdaptorDataMapping accountAddressDataMapping = null;
            // The address export uses its own mapping under the fixed key "accountaddress"; a
            // missing key leads to the incorrect-configuration result below.
            if (adaptorDataMappingList.ContainsKey("accountaddress"))
            {
                accountAddressDataMapping = adaptorDataMappingList["accountaddress"];
            }
            //check that the export was generated (would be empty if failed)
            if (accountAddressDataMapping != null && accountAddressDataMapping.builtDataQuery.Length > 0)
            {
                try
                {
                    //create ODBC connection from saved properties
                    string connectionString = "DSN=" + properties.getAdaptorProperty("DataSourceName") +
                                              ";UID=" + properties.getAdaptorProperty("DataSourceUser") +
                                              ";PWD=" + properties.getAdaptorProperty("DataSourcePass") + ";";
                    //create connection, command and reader with the export query
                    OdbcConnection connection = new OdbcConnection(connectionString);
                    // Same pattern as the account export: the connection string is built from the
                    // three adaptor properties and the query is the mapping's prebuilt text.
                    OdbcCommand command = new OdbcCommand(accountAddressDataMapping.builtDataQuery, connection);
                    //export all account addresses as being delivery only
                    string isDelivery = "Y";
                    // Captured here, before Open, so it is set on the same path that can later set
                    // the success flag.
                    exportFieldMap = accountAddressDataMapping.exportFieldMap;
                    // An Open failure skips the inner try and is reported by the outer catch as a
                    // missing connection.
                    connection.Open();
                    try
                    {
                        //create reader to read the query data
                        OdbcDataReader reader = command.ExecuteReader();
                        // Each row yields at most one address, and every field read below is
                        // guarded so unmapped or NULL columns leave the property unassigned.
                        while (reader.Read())
                        {
                            // A fresh record per row ensures values from the previous row cannot
                            // leak into fields this row leaves unset.
                            addressToAdd = new ESDRecordCustomerAccountAddress();
                            //pull the data out for the export from the data source
                            if (accountAddressDataMapping.exportFieldMap.ContainsKey("keyAddressID") &&
                                accountAddressDataMapping.exportFieldMap.ContainsKey("keyCustomerAccountID"))
                            {
                                addressToAdd.keyAddressID =
                                    reader[accountAddressDataMapping.getDataMappingFieldAlias("keyAddressID")]
                                        .ToString()
                                        .Trim();
                                addressToAdd.keyCustomerAccountID =
                                    reader[
                                            accountAddressDataMapping.getDataMappingFieldAlias("keyCustomerAccountID")]
                                        .ToString()
                                        .Trim();
                                // Every address starts as a delivery address; the primary check
                                // further down is the only thing that changes this.
                                addressToAdd.isDelivery = "Y";
                                // Unlike the account export, each optional field here also tests
                                // for DBNull, so a NULL column leaves the property unset rather
                                // than turning it into an empty string.
                                if (accountAddressDataMapping.exportFieldMap.ContainsKey("description") &&
                                    reader[accountAddressDataMapping.getDataMappingFieldAlias("description")] !=
                                    DBNull.Value)
                                {
                                    addressToAdd.description =
                                        reader[accountAddressDataMapping.getDataMappingFieldAlias("description")]
                                            .ToString()
                                            .Trim();
                                }
                                if (accountAddressDataMapping.exportFieldMap.ContainsKey("orgName") &&
                                    reader[accountAddressDataMapping.getDataMappingFieldAlias("orgName")] != DBNull.Value)
                                {
                                    addressToAdd.orgName =
                                        reader[accountAddressDataMapping.getDataMappingFieldAlias("orgName")].ToString()
                                            .Trim();
                                }
                                if (accountAddressDataMapping.exportFieldMap.ContainsKey("contact") &&
                                    reader[accountAddressDataMapping.getDataMappingFieldAlias("contact")] != DBNull.Value)
                                {
                                    addressToAdd.contact =
                                        reader[accountAddressDataMapping.getDataMappingFieldAlias("contact")]
                                            .ToString()
                                            .Trim();
                                }
                                if (accountAddressDataMapping.exportFieldMap.ContainsKey("phone") &&
                                    reader[accountAddressDataMapping.getDataMappingFieldAlias("phone")] != DBNull.Value)
                                {
                                    addressToAdd.phone =
                                        reader[accountAddressDataMapping.getDataMappingFieldAlias("phone")].ToString()
                                            .Trim();
                                }
                                if (accountAddressDataMapping.exportFieldMap.ContainsKey("fax") &&
                                    reader[accountAddressDataMapping.getDataMappingFieldAlias("fax")] != DBNull.Value)
                                {
                                    addressToAdd.fax =
                                        reader[accountAddressDataMapping.getDataMappingFieldAlias("fax")].ToString()
                                            .Trim();
                                }
                                if (accountAddressDataMapping.exportFieldMap.ContainsKey("address1") &&
                                    reader[accountAddressDataMapping.getDataMappingFieldAlias("address1")] != DBNull.Value)
                                {
                                    addressToAdd.address1 =
                                        reader[accountAddressDataMapping.getDataMappingFieldAlias("address1")].ToString()
                                            .Trim();
                                }
                                if (accountAddressDataMapping.exportFieldMap.ContainsKey("address2") &&
                                    reader[accountAddressDataMapping.getDataMappingFieldAlias("address2")] != DBNull.Value)
                                {
                                    addressToAdd.address2 =
                                        reader[accountAddressDataMapping.getDataMappingFieldAlias("address2")].ToString()
                                            .Trim();
                                }
                                if (accountAddressDataMapping.exportFieldMap.ContainsKey("address3") &&
                                    reader[accountAddressDataMapping.getDataMappingFieldAlias("address3")] != DBNull.Value)
                                {
                                    addressToAdd.address3 =
                                        reader[accountAddressDataMapping.getDataMappingFieldAlias("address3")].ToString()
                                            .Trim();
                                }
                                if (accountAddressDataMapping.exportFieldMap.ContainsKey("region") &&
                                    reader[accountAddressDataMapping.getDataMappingFieldAlias("region")] != DBNull.Value)
                                {
                                    addressToAdd.region =
                                        reader[accountAddressDataMapping.getDataMappingFieldAlias("region")].ToString()
                                            .Trim();
                                }
                                if (accountAddressDataMapping.exportFieldMap.ContainsKey("country") &&
                                    reader[accountAddressDataMapping.getDataMappingFieldAlias("country")] != DBNull.Value)
                                {
                                    addressToAdd.country =
                                        reader[accountAddressDataMapping.getDataMappingFieldAlias("country")].ToString()
                                            .Trim();
                                }
                                if (accountAddressDataMapping.exportFieldMap.ContainsKey("postcode") &&
                                    reader[accountAddressDataMapping.getDataMappingFieldAlias("postcode")] != DBNull.Value)
                                {
                                    addressToAdd.postcode =
                                        reader[accountAddressDataMapping.getDataMappingFieldAlias("postcode")].ToString()
                                            .Trim();
                                }
                                if (accountAddressDataMapping.exportFieldMap.ContainsKey("freightCode") &&
                                    reader[accountAddressDataMapping.getDataMappingFieldAlias("freightCode")] !=
                                    DBNull.Value)
                                {
                                    addressToAdd.freightCode =
                                        reader[accountAddressDataMapping.getDataMappingFieldAlias("freightCode")]
                                            .ToString()
                                            .Trim();
                                }
                                if (accountAddressDataMapping.exportFieldMap.ContainsKey("isDelivery") &&
                                reader[accountAddressDataMapping.getDataMappingFieldAlias("isDelivery")] != DBNull.Value)
                                {
                                    addressToAdd.isPrimary = reader[accountAddressDataMapping.getDataMappingFieldAlias("isDelivery")].ToString().Trim();
                                }
                                // After this if and its else, isPrimary is always set, either from
                                // its own non-NULL column or from the local isDelivery value "Y".
                                // So when isPrimary is unmapped or NULL every address is treated
                                // as primary.
                                if (accountAddressDataMapping.exportFieldMap.ContainsKey("isPrimary") &&
                                    reader[accountAddressDataMapping.getDataMappingFieldAlias("isPrimary")] != DBNull.Value)
                                {
                                    addressToAdd.isPrimary =
                                        reader[accountAddressDataMapping.getDataMappingFieldAlias("isPrimary")]
                                            .ToString()
                                            .Trim();
                                }
                                else
                                {
                                    // The local isDelivery is always "Y", so this fallback makes
                                    // the address primary.
                                    addressToAdd.isPrimary = isDelivery;
                                }
                                // Primary and delivery are kept mutually exclusive: any address
                                // whose isPrimary is exactly "Y" has isDelivery forced to "N". For
                                // example, with isPrimary unmapped the record ends with isPrimary
                                // "Y" and isDelivery "N"; with a column value "N" it ends with "N"
                                // and "Y".
                                if (addressToAdd.isPrimary == "Y")
                                {
                                    addressToAdd.isDelivery = "N";
                                }
                                //add to list of addresses to send
                                sendList.Add(addressToAdd);
                            }
                        }
                        // The reader is closed before the flag is set; a failure while closing the
                        // reader is caught below and reported as a processing error.
                        reader.Close();
                        // Set only after the loop and the reader close succeed, so an exception at
                        // any row leaves the default empty record array and the error status in
                        // place.
                        dataSourceExportSuccessful = true;
                        //log success and write down the query that worked
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME,
                            "Account Address data obtained from " + CONNECTOR_EXTERNAL_NAME + " data source.",
                            accountAddressDataMapping.builtDataQuery, MessageLogEvent.DEBUG);
                    }
                    catch (Exception ex)
                    {
                        // The error log includes the built query after the exception message,
                        // which helps tell a query problem from a data problem.
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME,
                            "Error whilst trying to obtain Account Addresses data from " + CONNECTOR_EXTERNAL_NAME +
                            " data source.", ex.Message + " Query: " + accountAddressDataMapping.builtDataQuery,
                            MessageLogEvent.ERROR);
                        addressesToSend.message =
                            "An error occurred whilst trying to obtain Account Addresses data from " +
                            CONNECTOR_EXTERNAL_NAME + ". Either " + CONNECTOR_EXTERNAL_NAME +
                            "'s data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.";
                        addressesToSend.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        // Explicitly cleared here, although it can only have been false at this
                        // point, since the assignment to true is the last step that can throw
                        // before the catch.
                        dataSourceExportSuccessful = false;
                    }
                    // As in the account export, the connection is closed after both the read and
                    // its error handling; a failure here is reported by the outer catch.
                    connection.Close();
                }
                catch (Exception ex)
                {
                    // Covers failures building the connection, opening it, and closing it, and
                    // sets the connection-missing status on the document.
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME,
                        "Unable to connect to " + CONNECTOR_EXTERNAL_NAME + " datasource or close its connection.",
                        ex.Message, MessageLogEvent.ERROR);
                    addressesToSend.message = "The Account Addresses could not be retrived from " +
                                              CONNECTOR_EXTERNAL_NAME +
                                              " due to Accounting connector application being unable to connect to " +
                                              CONNECTOR_EXTERNAL_NAME + ". Please review the credentials of " +
                                              CONNECTOR_EXTERNAL_NAME + " within the Accounting Connector application.";
                    addressesToSend.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }
            }
            else
            {
                //the export query export didnt generate
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Export query was not generated.",
                    "The generated export query was empty.", MessageLogEvent.ERROR);
                // Reached when the "accountaddress" mapping is missing or its query is empty; no
                // connection is attempted and the initial empty record array is returned.
                addressesToSend.message = "The Account Addresses could not be retives from " +
                                          CONNECTOR_EXTERNAL_NAME + " due to the " +
                                          "Account Addresses Export not being configured correctly. Please review the" +
                                          " Accounting Connector application's Account Address export.";
                addressesToSend.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }
            //if successful then set the data to the send list
            if (dataSourceExportSuccessful)
            {
                // The config is built only on success, from the field map captured before the
                // connection opened, so the reported columns match the mapping used for the read.
                configs.Add("dataFields", generateColumnList(exportFieldMap));
                // On success this replaces the empty array given to the initial document with the
                // collected addresses, which may itself be empty.
                addressesToSend.dataRecords = sendList.ToArray();
                addressesToSend.configs = configs;
                addressesToSend.resultStatus = WebResultConstants.RESULT_SUCCESS;
                addressesToSend.message = "Data successfully obtained.";
            }
            // On every failure path the caller receives the empty record array and null configs
            // from the initial document, together with the specific error status.
            return addressesToSend;
        }

        /* Get Customer Account Contacts specific to this accounting system. The documentation on this method gives more on what
         * you can do with it. */
        public override ESDocumentCustomerAccountContact getCustomerAccountContacts()
        {
            //set default export outcome which gets overwritten with a more specific situation based on issues
            ESDocumentCustomerAccountContact contactsToSend = new ESDocumentCustomerAccountContact(
                WebResultConstants.RESULT_ERROR_UNKNOWN,
                setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account Contact",
                    5, ""), new ESDRecordContact[0],
                null);
            // The returned document has the unknown-error status, a message built by
            // setDataExportMessage saying the adaptor does not support this export, an empty
            // contact array and null configs; no data source is contacted.
            contactsToSend = new ESDocumentCustomerAccountContact(
                WebResultConstants.RESULT_ERROR_UNKNOWN,
                setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account Contact",
                    1, "Adaptor does not support exporting data."),
                new ESDRecordContact[0], null);
            // Callers therefore always get an empty contact list from this method.
            return contactsToSend;
        }

        /* Get Supplier Account Contacts specific to this accounting system. The documentation on this method gives more on what
         * you can do with it. */
        public override ESDocumentSupplierAccountContact getSupplierAccountContacts()
        {
            //set default export outcome which gets overwritten with a more specific situation based on issues
            ESDocumentSupplierAccountContact contactsToSend = new ESDocumentSupplierAccountContact(
                WebResultConstants.RESULT_ERROR_UNKNOWN,
                setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Contacts",
                    5, ""),
                new ESDRecordContact[0], null);
            // Built the same way as the customer contact result: unknown-error status, a
            // not-supported message from setDataExportMessage, an empty array and null configs,
            // with no data source access.
            contactsToSend = new ESDocumentSupplierAccountContact(
                WebResultConstants.RESULT_ERROR_UNKNOWN,
                setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Contacts",
                    1, "Adaptor does not support exporting data."),
                new ESDRecordContact[0], null);
            // Callers always receive an empty supplier contact list with the not-supported
            // message.
            return contactsToSend;
        }

        /* Get Contacts of Locations in your accounting software. The documentation on this method gives more on what
         * you can do with it. */
        public override ESDocumentLocationContact getLocationContacts()
        {
            //set default export outcome which gets overwritten with a more specific situation based on issues
            ESDocumentLocationContact contactsToSend = new ESDocumentLocationContact(
                WebResultConstants.RESULT_ERROR_UNKNOWN,
                setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Location Contacts",
                    5, ""), new ESDRecordContact[0],
                null);
            // Like the other contact exports, the result is an unknown-error document with a
            // not-supported message from setDataExportMessage and no records.
            contactsToSend = new ESDocumentLocationContact(
                WebResultConstants.RESULT_ERROR_UNKNOWN,
                setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Location Contacts",
                    1, "Adaptor does not support exporting data."),
                new ESDRecordContact[0], null);
            // Callers always receive an empty location contact list from this adaptor.
            return contactsToSend;
        }
    }
}
