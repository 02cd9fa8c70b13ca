/*
 * Exports customer accounts and customer account addresses from the warehouse system's SQL Server
 * database as ESDocument results for the connector. Both exports look up a named data mapping,
 * connect with credentials taken from the adaptor properties, run the mapping's prebuilt query,
 * and turn each row into a record through the mapping's field map and column aliases. Each result
 * document starts with an unknown-error status, and every failure branch overwrites its message
 * and status. Only when reading finishes without error are the records and a "dataFields" config
 * attached and the status set to success. The customer, supplier and location contact exports read
 * no data and return a not-supported result with an empty record array.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using EcommerceStandardsDocuments;
using ConnectorLibrary;

namespace AdaptorWelbedexWMS9
{
    /// <summary>
    /// Adaptor exporting data from Welbedex Warehouse Management System for the connector.
    /// </summary>
    public partial class AdaptorWelbedexWMS9 : Adaptor
    {
        /// <summary>
        /// Called by the connector to export Customer Account information in ESDocumentCustomerAccount format from the accounting system.
        /// </summary>
        /// <returns>An instance of ESDocumentCustomerAccount containing the exported data and a result message.</returns>
        public override ESDocumentCustomerAccount getCustomerAccounts()
        {
            // Logged at debug level before any lookup, so every call leaves a trace even when the
            // export is not configured.
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get customer accounts in WelbedexWMS9 Adaptor.", "", MessageLogEvent.DEBUG);
            // The default result carries the unknown-error status and null records; if no later
            // branch sets a status, this is what the caller receives, and on any failure
            // dataRecords stays null.
            ESDocumentCustomerAccount documentCustomerAccount = new ESDocumentCustomerAccount(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain customer accounts from the accounting system. Please inform us of this issue.", null, null);

            // Rows that pass validation are collected here and turned into an array only in the
            // success block at the end.
            List<ESDRecordCustomerAccount> recordSetCustomerAccount = new List<ESDRecordCustomerAccount>(); //Set of records to be converted to array for the data response
            // A new instance is assigned on each row inside the loop, so every record added to the
            // list is a separate object.
            ESDRecordCustomerAccount recordCustomerAccount = null; //Single instance of data record which gets reused over and over with new data for each record
            // Becomes true only after the reader loop completes and the dataFields config is
            // added, so a failure partway through the rows discards every record collected so far.
            bool eventDataSuccess = false; //Whether the request for data was a success or not.
            // The only key this method adds is "dataFields", built from the mapping's export field
            // map.
            Dictionary<string, string> esRecordConfigs = new Dictionary<string, string>(); //Dictionary of external configurations for the exported data to be included with the ESDocument
            Dictionary<string, string> esColumnFormats = new Dictionary<string, string>(); //Dictionary of column name formats for the exporting data

            //Adaptor Data Mapping
            AdaptorDataMapping dataMapping = null; //Holds instance to system data mapping object containing export mappings and query.
            // The customer account export is driven by the "useraccount" mapping; if that key is
            // absent, dataMapping stays null and the configuration-error branch below runs.
            if (adaptorDataMappingList.ContainsKey("useraccount"))
                dataMapping = adaptorDataMappingList["useraccount"];

            //Warehouse Data Mapping
            AdaptorDataMapping warehouseDataMapping = null; //Holds instance to system data mapping object containing export mappings and query.
            if (adaptorDataMappingList.ContainsKey("warehouse"))
                warehouseDataMapping = adaptorDataMappingList["warehouse"];

            // The null check comes first so that builtDataQuery is read only when a mapping was
            // found; an empty query also leads to the configuration-error result.
            if (dataMapping != null && dataMapping.builtDataQuery.Length > 0)
            {
                //Get customer account data.
                try
                {
                    // The connection string is built from four adaptor properties and uses SQL
                    // Server user ID and password authentication.
                    SqlConnectionStringBuilder syncoreConnBuilder = new SqlConnectionStringBuilder();

                    syncoreConnBuilder.DataSource = properties.getAdaptorProperty("DataSourceURI");
                    syncoreConnBuilder.InitialCatalog = properties.getAdaptorProperty("DataSourceSchema");
                    syncoreConnBuilder.UserID = properties.getAdaptorProperty("DataSourceUserID");
                    syncoreConnBuilder.Password = properties.getAdaptorProperty("DataSourcePassword");

                    SqlConnection syncoreConn = new SqlConnection(syncoreConnBuilder.ConnectionString);
                    // A failure to open, such as bad credentials or an unreachable server, is
                    // caught by the outer catch and reported as a missing data source connection.
                    syncoreConn.Open();

                    // The query text is used exactly as the mapping built it, with no parameters
                    // added.
                    SqlCommand dataCommand = new SqlCommand(dataMapping.builtDataQuery, syncoreConn);

                    // This inner try separates query and reading errors from connection errors, so
                    // the caller can tell the two causes apart by result status.
                    try
                    {
                        SqlDataReader dataReader = dataCommand.ExecuteReader();

                        // Each Read moves to the next row; a query that returns no rows still
                        // counts as success and yields an empty record array.
                        while (dataReader.Read())
                        {
                            //Build data record.
                            recordCustomerAccount = new ESDRecordCustomerAccount();

                            // Every field follows the same pattern: it is read only when the field
                            // map lists it and the aliased column is not DBNull, and otherwise it
                            // keeps the record's default. Values are trimmed, so "ACC1   " becomes
                            // "ACC1".
                            if (dataMapping.exportFieldMap.ContainsKey("keyCustomerAccountID") && dataReader[dataMapping.getDataMappingFieldAlias("keyCustomerAccountID")] != DBNull.Value)
                                recordCustomerAccount.keyCustomerAccountID = dataReader[dataMapping.getDataMappingFieldAlias("keyCustomerAccountID")].ToString().Trim();

                            // The account code is read before the other fields so that an invalid
                            // row can be rejected before the rest of its columns are read.
                            if (dataMapping.exportFieldMap.ContainsKey("customerAccountCode") && dataReader[dataMapping.getDataMappingFieldAlias("customerAccountCode")] != DBNull.Value)
                                recordCustomerAccount.customerAccountCode = dataReader[dataMapping.getDataMappingFieldAlias("customerAccountCode")].ToString().Trim();

                            //Check for any characters that will invalidate the exported data.
                            //If char is present don't export account.
                            System.Text.RegularExpressions.Regex invalidAccCode = new System.Text.RegularExpressions.Regex(@"[\<\>\$&'\""\\\[\]]+"); //<>$&'"\[]

                            // The null test runs before Match, which cannot take a null input. A
                            // code that is unmapped or DBNull is rejected in the same way as one
                            // that contains a listed character: "AB&C" is rejected because of "&",
                            // while "ABC-1" passes.
                            if (recordCustomerAccount.customerAccountCode == null || invalidAccCode.Match(recordCustomerAccount.customerAccountCode).Success)
                            {
                                // A null code is concatenated as an empty string, so the log line
                                // still forms; skipped rows do not change eventDataSuccess.
                                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to export customer account " + recordCustomerAccount.customerAccountCode + " since it has illegal characters in its ID.", "The account code must not contain the characters <>$&'\"[]. Account record has been skipped.", MessageLogEvent.ERROR);
                                // Skips the rest of the row, and the partly filled record is never
                                // added to the set.
                                continue;
                            }

                            if (dataMapping.exportFieldMap.ContainsKey("keyPriceLevelID") && dataReader[dataMapping.getDataMappingFieldAlias("keyPriceLevelID")] != DBNull.Value)
                                recordCustomerAccount.keyPriceLevelID = dataReader[dataMapping.getDataMappingFieldAlias("keyPriceLevelID")].ToString().Trim();

                            if (dataMapping.exportFieldMap.ContainsKey("accountName") && dataReader[dataMapping.getDataMappingFieldAlias("accountName")] != DBNull.Value)
                                recordCustomerAccount.accountName = dataReader[dataMapping.getDataMappingFieldAlias("accountName")].ToString().Trim();

                            if (dataMapping.exportFieldMap.ContainsKey("contactName") && dataReader[dataMapping.getDataMappingFieldAlias("contactName")] != DBNull.Value)
                                recordCustomerAccount.contactName = dataReader[dataMapping.getDataMappingFieldAlias("contactName")].ToString().Trim();

                            if (dataMapping.exportFieldMap.ContainsKey("orgName") && dataReader[dataMapping.getDataMappingFieldAlias("orgName")] != DBNull.Value)
                                recordCustomerAccount.orgName = dataReader[dataMapping.getDataMappingFieldAlias("orgName")].ToString().Trim();

                            // The column value becomes a one-element array with no splitting, so
                            // "123, 456" stays a single entry.
                            if (dataMapping.exportFieldMap.ContainsKey("authorityNumbers") && dataReader[dataMapping.getDataMappingFieldAlias("authorityNumbers")] != DBNull.Value)
                                recordCustomerAccount.authorityNumbers = new string[] { dataReader[dataMapping.getDataMappingFieldAlias("authorityNumbers")].ToString().Trim() };

                            if (dataMapping.exportFieldMap.ContainsKey("email") && dataReader[dataMapping.getDataMappingFieldAlias("email")] != DBNull.Value)
                                recordCustomerAccount.email = dataReader[dataMapping.getDataMappingFieldAlias("email")].ToString().Trim();

                            if (dataMapping.exportFieldMap.ContainsKey("phone") && dataReader[dataMapping.getDataMappingFieldAlias("phone")] != DBNull.Value)
                                recordCustomerAccount.phone = dataReader[dataMapping.getDataMappingFieldAlias("phone")].ToString().Trim();

                            if (dataMapping.exportFieldMap.ContainsKey("accountClass") && dataReader[dataMapping.getDataMappingFieldAlias("accountClass")] != DBNull.Value)
                                recordCustomerAccount.accountClass = dataReader[dataMapping.getDataMappingFieldAlias("accountClass")].ToString().Trim();

                            // The raw comma-separated text is kept here and split into
                            // keyPaymentTypeIDs after the per-field validation.
                            if (dataMapping.exportFieldMap.ContainsKey("paymentTypes") && dataReader[dataMapping.getDataMappingFieldAlias("paymentTypes")] != DBNull.Value)
                                recordCustomerAccount.paymentTypes = dataReader[dataMapping.getDataMappingFieldAlias("paymentTypes")].ToString().Trim();

                            if (dataMapping.exportFieldMap.ContainsKey("keySalesRepID") && dataReader[dataMapping.getDataMappingFieldAlias("keySalesRepID")] != DBNull.Value)
                                recordCustomerAccount.keySalesRepID = dataReader[dataMapping.getDataMappingFieldAlias("keySalesRepID")].ToString().Trim();

                            if (dataMapping.exportFieldMap.ContainsKey("territory") && dataReader[dataMapping.getDataMappingFieldAlias("territory")] != DBNull.Value)
                                recordCustomerAccount.territory = dataReader[dataMapping.getDataMappingFieldAlias("territory")].ToString().Trim();

                            // Convert.ToDecimal throws on text that is not numeric; that exception
                            // reaches the inner catch and fails the whole export, not just this
                            // row.
                            if (dataMapping.exportFieldMap.ContainsKey("discount") && dataReader[dataMapping.getDataMappingFieldAlias("discount")] != DBNull.Value)
                                recordCustomerAccount.discount = Convert.ToDecimal(dataReader[dataMapping.getDataMappingFieldAlias("discount")]);
                            else
                                recordCustomerAccount.discount = 0;

                            if (dataMapping.exportFieldMap.ContainsKey("shippingMethod") && dataReader[dataMapping.getDataMappingFieldAlias("shippingMethod")] != DBNull.Value)
                                recordCustomerAccount.shippingMethod = dataReader[dataMapping.getDataMappingFieldAlias("shippingMethod")].ToString().Trim();

                            // The raw text is stored here and kept further down only if it is
                            // exactly "Y" or "N".
                            if (dataMapping.exportFieldMap.ContainsKey("isOnHold") && dataReader[dataMapping.getDataMappingFieldAlias("isOnHold")] != DBNull.Value)
                                recordCustomerAccount.isOnHold = dataReader[dataMapping.getDataMappingFieldAlias("isOnHold")].ToString().Trim();

                            if (dataMapping.exportFieldMap.ContainsKey("onHoldAction") && dataReader[dataMapping.getDataMappingFieldAlias("onHoldAction")] != DBNull.Value)
                                recordCustomerAccount.onHoldAction = dataReader[dataMapping.getDataMappingFieldAlias("onHoldAction")].ToString().Trim();

                            if (dataMapping.exportFieldMap.ContainsKey("outTermsAction") && dataReader[dataMapping.getDataMappingFieldAlias("outTermsAction")] != DBNull.Value)
                                recordCustomerAccount.outTermsAction = dataReader[dataMapping.getDataMappingFieldAlias("outTermsAction")].ToString().Trim();

                            if (dataMapping.exportFieldMap.ContainsKey("outCreditAction") && dataReader[dataMapping.getDataMappingFieldAlias("outCreditAction")] != DBNull.Value)
                                recordCustomerAccount.outCreditAction = dataReader[dataMapping.getDataMappingFieldAlias("outCreditAction")].ToString().Trim();

                            // Balance and limit are left at the record's default when they are
                            // unmapped or null, and they go through the same conversion as
                            // discount.
                            if (dataMapping.exportFieldMap.ContainsKey("balance") && dataReader[dataMapping.getDataMappingFieldAlias("balance")] != DBNull.Value)
                                recordCustomerAccount.balance = Convert.ToDecimal(dataReader[dataMapping.getDataMappingFieldAlias("balance")]);
                                                        
                            if (dataMapping.exportFieldMap.ContainsKey("limit") && dataReader[dataMapping.getDataMappingFieldAlias("limit")] != DBNull.Value)
                                recordCustomerAccount.limit = Convert.ToDecimal(dataReader[dataMapping.getDataMappingFieldAlias("limit")]);

                            //termsType
                            if (dataMapping.exportFieldMap.ContainsKey("termsType") && dataReader[dataMapping.getDataMappingFieldAlias("termsType")] != DBNull.Value)
                            {
                                // Upper-cased before it is compared with the term constants, so
                                // letter case in the source column does not decide whether a value
                                // matches.
                                recordCustomerAccount.termsType = dataReader[dataMapping.getDataMappingFieldAlias("termsType")].ToString().Trim().ToUpper();

                                //Safety check the option is present in the allowed list.
                                if (
                                        recordCustomerAccount.termsType == ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_CASH_ON_DELIVERY ||
                                        recordCustomerAccount.termsType == ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_DAY_OF_MONTH ||
                                        recordCustomerAccount.termsType == ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_DAY_OF_MONTH_AFTER_DAY_OF_MONTH ||
                                        recordCustomerAccount.termsType == ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_GIVEN_NO_DAYS ||
                                        recordCustomerAccount.termsType == ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_NO_DAYS_AFTER_END_OF_MONTH
                                    )
                                {
                                }
                                else
                                {
                                    // Any value outside the five accepted constants is replaced
                                    // with the NA constant. When termsType is unmapped or null,
                                    // this block does not run and the field keeps its default.
                                    recordCustomerAccount.termsType = ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_NA;
                                }
                            }

                            // The comparison is exact and case-sensitive, and no upper-casing is
                            // applied here, so "y" or "Yes" becomes null, and so does an unmapped
                            // value.
                            if (recordCustomerAccount.isOnHold != "Y" && recordCustomerAccount.isOnHold != "N")
                                recordCustomerAccount.isOnHold = null;

                            // Only the four exact action values survive; for example "warn" or
                            // "Block" is cleared to null.
                            if (recordCustomerAccount.onHoldAction != "OFF" && recordCustomerAccount.onHoldAction != "BLOCK" && recordCustomerAccount.onHoldAction != "WARN" && recordCustomerAccount.onHoldAction != "WARNCC")
                                recordCustomerAccount.onHoldAction = null;

                            // The same four-value rule applies to the out-of-terms action.
                            if (recordCustomerAccount.outTermsAction != "OFF" && recordCustomerAccount.outTermsAction != "BLOCK" && recordCustomerAccount.outTermsAction != "WARN" && recordCustomerAccount.outTermsAction != "WARNCC")
                                recordCustomerAccount.outTermsAction = null;

                            // The same four-value rule applies to the out-of-credit action.
                            if (recordCustomerAccount.outCreditAction != "OFF" && recordCustomerAccount.outCreditAction != "BLOCK" && recordCustomerAccount.outCreditAction != "WARN" && recordCustomerAccount.outCreditAction != "WARNCC")
                                recordCustomerAccount.outCreditAction = null;


                            // Splits on commas and drops empty entries, so "1,,2" becomes
                            // ["1","2"]. Entries are not trimmed, so "1, 2" becomes ["1"," 2"]. A
                            // missing or whitespace-only value gives an empty array, never null.
                            if (!String.IsNullOrWhiteSpace(recordCustomerAccount.paymentTypes))
                                recordCustomerAccount.keyPaymentTypeIDs = recordCustomerAccount.paymentTypes.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                            else
                                recordCustomerAccount.keyPaymentTypeIDs = new String[] { };

                            //Add the record to the record collection
                            recordSetCustomerAccount.Add(recordCustomerAccount);
                        }//while (sqlReader.Read())(parse data row to record and add to set)

                        //Add data columns to to configuration for ESDocument to assist with data restoration from json into strong type
                        esRecordConfigs.Add("dataFields", generateColumnList(dataMapping.exportFieldMap));
                        // Set only after the config entry is added, so an exception from
                        // generateColumnList also leaves the export marked as failed.
                        eventDataSuccess = true;
                        // The debug entry includes the full query text, which helps when comparing
                        // the exported columns with the mapping.
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Customer account data obtained from WelbedexWMS9 Adaptor data source.", dataMapping.builtDataQuery, MessageLogEvent.DEBUG);
                    }
                    catch (Exception ex)
                    {
                        // Any exception thrown while executing the query or reading rows,
                        // including a decimal conversion error, ends up here, and the records
                        // collected so far are not returned.
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain customer account data from WelbedexWMS9 Adaptor data source.", ex.Message + " Query: " + dataMapping.builtDataQuery, MessageLogEvent.ERROR);
                        documentCustomerAccount.message = "An error occurred whilst trying to obtain customer account data from Welbedex Warehouse Management System. Either Welbedex Warehouse Management System's data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting/ERP system and lastly inform us of the issue if it still occurs.";
                        documentCustomerAccount.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }

                    // Runs whether the inner block succeeded or failed. If Close throws after a
                    // successful read, the outer catch sets the connection status, but the success
                    // block below still overwrites it because eventDataSuccess is already true.
                    syncoreConn.Close();
                }
                catch (Exception ex)
                {
                    // Covers failures in building the connection string, opening the connection,
                    // creating the command, or closing the connection.
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to WelbedexWMS9 Adaptor datasource or close its connection.", ex.Message, MessageLogEvent.ERROR);
                    documentCustomerAccount.message = "The customer accounts could not be retrived from Welbedex Warehouse Management System due to Accounting connector application being unable to connect to WelbedexWMS9 Adaptor. Please review the credentials of WelbedexWMS9 Adaptor within the Connector application.";
                    documentCustomerAccount.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }
            }
            else {
                // Reached when the "useraccount" mapping is missing or its built query is empty.
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Export query was not generated.", "The generated export query was empty.", MessageLogEvent.ERROR);
                documentCustomerAccount.message = "The customer accounts could not be retrives from Welbedex Warehouse Management System due to the Customer Account Export not being configured correctly. Please review the Connector application's User Account export.";
                documentCustomerAccount.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }//end if (dataMapping.builtExportSQLQuery.Length > 0)

            //Check if case data export was successful
            if (eventDataSuccess)
            {
                //Add records array to result document
                documentCustomerAccount.dataRecords = recordSetCustomerAccount.ToArray();
                //Add any ESDocument related configuration items used
                documentCustomerAccount.configs = esRecordConfigs;
                // Overwrites whatever status and message were set earlier, so a successful read
                // always reports success.
                documentCustomerAccount.resultStatus = WebResultConstants.RESULT_SUCCESS;
                documentCustomerAccount.message = "Data successfully obtained.";
            }

            // Errors inside the try blocks are reported through the status and message, not
            // thrown, so the caller always gets a document from this path.
            return documentCustomerAccount;
        }


        /// <summary>
        /// Called by the connector to export Customer Account Addresses information in EcommerceStandardsDocuments ESDocumentCustomerAccountAddress format from the accounting system.
        /// </summary>
        /// <returns>An instance of ESDocumentCustomerAccountAddress containing the exported data and a result message.</returns>
        public override ESDocumentCustomerAccountAddress getCustomerAccountAddresses()
        {
            // Logged at debug level first, so the request is recorded even when the mapping is
            // missing.
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get account addresses in WelbedexWMS9 Adaptor.", "", MessageLogEvent.DEBUG);
            // Unlike the customer account export, the default here holds an empty record array, so
            // a failed export returns an empty array rather than null records.
            ESDocumentCustomerAccountAddress documentCustomerAccountAddress = new ESDocumentCustomerAccountAddress(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain customer account addresses from the accounting/ERP system. Please inform us of this issue.", new ESDRecordCustomerAccountAddress[] { }, null);

            // Holds only rows in which both key columns have values; it is turned into an array in
            // the success block.
            List<ESDRecordCustomerAccountAddress> recordSetCustomerAccountAddress = new List<ESDRecordCustomerAccountAddress>(); //Set of records to be converted to array for the data response
            ESDRecordCustomerAccountAddress recordCustomerAccountAddress = null; //Single instance of data record which gets reused over and over with new data for each record
            bool eventDataSuccess = false; //Whether the request for data was a success or not.
            Dictionary<string, string> esRecordConfigs = new Dictionary<string, string>(); //Dictionary of external configurations for the exported data to be included with the ESDocument
            // Filled from the mapping's field map only after reading succeeds, and then used to
            // build the dataFields config.
            Dictionary<string, string[]> esColumnFormats = null; //Dictionary of column name formats for the exporting data

            // The fallback applied to every row that has no mapped or non-null isPrimary value.
            String mapPrimary = "Y";

            //Adaptor Data Mapping
            AdaptorDataMapping dataMapping = null; //Holds instance to system data mapping object containing export mappings and query.
            // The address export is driven by the "accountaddress" mapping; if that key is absent,
            // the configuration-error branch runs.
            if (adaptorDataMappingList.ContainsKey("accountaddress"))
                dataMapping = adaptorDataMappingList["accountaddress"];

            // Both key fields must be mapped because every record is built around them; if either
            // one is missing, the configuration-error result is returned without querying.
            if (dataMapping != null && dataMapping.builtDataQuery.Length > 0 && dataMapping.exportFieldMap.ContainsKey("keyAddressID") && dataMapping.exportFieldMap.ContainsKey("keyCustomerAccountID"))
            {
                //Get customer account address data.
                try
                {
                    // Uses the same four adaptor properties as the customer account export.
                    SqlConnectionStringBuilder syncoreConnBuilder = new SqlConnectionStringBuilder();

                    syncoreConnBuilder.DataSource = properties.getAdaptorProperty("DataSourceURI");
                    syncoreConnBuilder.InitialCatalog = properties.getAdaptorProperty("DataSourceSchema");
                    syncoreConnBuilder.UserID = properties.getAdaptorProperty("DataSourceUserID");
                    syncoreConnBuilder.Password = properties.getAdaptorProperty("DataSourcePassword");

                    SqlConnection syncoreConn = new SqlConnection(syncoreConnBuilder.ConnectionString);
                    // If opening fails, the outer catch reports a missing connection, and the
                    // document keeps its empty record array.
                    syncoreConn.Open();

                    // The built query runs as is, with no parameters.
                    SqlCommand dataCommand = new SqlCommand(dataMapping.builtDataQuery, syncoreConn);

                    try
                    {
                        // Errors while executing the query or reading rows are handled by the
                        // inner catch.
                        SqlDataReader dataReader = dataCommand.ExecuteReader();

                        while (dataReader.Read())
                        {
                            //Build data record.
                            recordCustomerAccountAddress = new ESDRecordCustomerAccountAddress();

                            // A row whose address ID or account ID is DBNull is skipped without
                            // any log entry, and the rest of the rows are still read.
                            if (dataReader[dataMapping.getDataMappingFieldAlias("keyAddressID")] != DBNull.Value && dataReader[dataMapping.getDataMappingFieldAlias("keyCustomerAccountID")] != DBNull.Value)
                            {
                                recordCustomerAccountAddress.keyAddressID = dataReader[dataMapping.getDataMappingFieldAlias("keyAddressID")].ToString().Trim();
                                recordCustomerAccountAddress.keyCustomerAccountID = dataReader[dataMapping.getDataMappingFieldAlias("keyCustomerAccountID")].ToString().Trim();
                                // Every address starts as a delivery address; a mapped isDelivery
                                // column and then the primary rule below can change this.
                                recordCustomerAccountAddress.isDelivery = "Y";

                                if (dataMapping.exportFieldMap.ContainsKey("description") && dataReader[dataMapping.getDataMappingFieldAlias("description")] != DBNull.Value)
                                    recordCustomerAccountAddress.description = dataReader[dataMapping.getDataMappingFieldAlias("description")].ToString().Trim();

                                if (dataMapping.exportFieldMap.ContainsKey("orgName") && dataReader[dataMapping.getDataMappingFieldAlias("orgName")] != DBNull.Value)
                                    recordCustomerAccountAddress.orgName = dataReader[dataMapping.getDataMappingFieldAlias("orgName")].ToString().Trim();

                                if (dataMapping.exportFieldMap.ContainsKey("contact") && dataReader[dataMapping.getDataMappingFieldAlias("contact")] != DBNull.Value)
                                    recordCustomerAccountAddress.contact = dataReader[dataMapping.getDataMappingFieldAlias("contact")].ToString().Trim();

                                if (dataMapping.exportFieldMap.ContainsKey("phone") && dataReader[dataMapping.getDataMappingFieldAlias("phone")] != DBNull.Value)
                                    recordCustomerAccountAddress.phone = dataReader[dataMapping.getDataMappingFieldAlias("phone")].ToString().Trim();

                                if (dataMapping.exportFieldMap.ContainsKey("fax") && dataReader[dataMapping.getDataMappingFieldAlias("fax")] != DBNull.Value)
                                    recordCustomerAccountAddress.fax = dataReader[dataMapping.getDataMappingFieldAlias("fax")].ToString().Trim();

                                if (dataMapping.exportFieldMap.ContainsKey("address1") && dataReader[dataMapping.getDataMappingFieldAlias("address1")] != DBNull.Value)
                                    recordCustomerAccountAddress.address1 = dataReader[dataMapping.getDataMappingFieldAlias("address1")].ToString().Trim();

                                if (dataMapping.exportFieldMap.ContainsKey("address2") && dataReader[dataMapping.getDataMappingFieldAlias("address2")] != DBNull.Value)
                                    recordCustomerAccountAddress.address2 = dataReader[dataMapping.getDataMappingFieldAlias("address2")].ToString().Trim();

                                if (dataMapping.exportFieldMap.ContainsKey("address3") && dataReader[dataMapping.getDataMappingFieldAlias("address3")] != DBNull.Value)
                                    recordCustomerAccountAddress.address3 = dataReader[dataMapping.getDataMappingFieldAlias("address3")].ToString().Trim();

                                if (dataMapping.exportFieldMap.ContainsKey("region") && dataReader[dataMapping.getDataMappingFieldAlias("region")] != DBNull.Value)
                                    recordCustomerAccountAddress.region = dataReader[dataMapping.getDataMappingFieldAlias("region")].ToString().Trim();

                                if (dataMapping.exportFieldMap.ContainsKey("country") && dataReader[dataMapping.getDataMappingFieldAlias("country")] != DBNull.Value)
                                    recordCustomerAccountAddress.country = dataReader[dataMapping.getDataMappingFieldAlias("country")].ToString().Trim();

                                if (dataMapping.exportFieldMap.ContainsKey("postcode") && dataReader[dataMapping.getDataMappingFieldAlias("postcode")] != DBNull.Value)
                                    recordCustomerAccountAddress.postcode = dataReader[dataMapping.getDataMappingFieldAlias("postcode")].ToString().Trim();

                                if (dataMapping.exportFieldMap.ContainsKey("freightCode") && dataReader[dataMapping.getDataMappingFieldAlias("freightCode")] != DBNull.Value)
                                    recordCustomerAccountAddress.freightCode = dataReader[dataMapping.getDataMappingFieldAlias("freightCode")].ToString().Trim();

                                // A non-null mapped value replaces the "Y" default exactly as
                                // read, after trimming and with no validation.
                                if (dataMapping.exportFieldMap.ContainsKey("isDelivery") && dataReader[dataMapping.getDataMappingFieldAlias("isDelivery")] != DBNull.Value)
                                    recordCustomerAccountAddress.isDelivery = dataReader[dataMapping.getDataMappingFieldAlias("isDelivery")].ToString().Trim();

                                if (dataMapping.exportFieldMap.ContainsKey("isPrimary") && dataReader[dataMapping.getDataMappingFieldAlias("isPrimary")] != DBNull.Value)
                                {
                                    // The trimmed value is kept as is; only an exact "Y" triggers
                                    // the delivery override below.
                                    recordCustomerAccountAddress.isPrimary = dataReader[dataMapping.getDataMappingFieldAlias("isPrimary")].ToString().Trim();
                                }
                                else
                                {
                                    // When no isPrimary column is mapped, every row gets "Y" here
                                    // and so is also marked non-delivery below.
                                    recordCustomerAccountAddress.isPrimary = mapPrimary; //Mark the record as primary when no primary data has been specified in the query.
                                }

                                // A primary address is always set to non-delivery, whatever was
                                // read earlier. A row with isPrimary "N" and no isDelivery column
                                // stays "Y"; a row with isPrimary "y" is left unchanged because
                                // the comparison is exact.
                                if (recordCustomerAccountAddress.isPrimary == "Y")
                                {
                                    recordCustomerAccountAddress.isDelivery = "N";
                                }
                                

                                //Add the record to the record collection
                                recordSetCustomerAccountAddress.Add(recordCustomerAccountAddress);
                            }
                        }//while (sqlReader.Read())(parse data row to record and add to set)

                        // The reader is closed before the success flag is set and before the
                        // connection is closed.
                        dataReader.Close();

                        // Marks success only after every row has been processed; the records
                        // themselves are attached in the block after the connection is closed.
                        eventDataSuccess = true;
                        // Captures the mapping's field map so the success block can build the
                        // dataFields config outside this try.
                        esColumnFormats = dataMapping.exportFieldMap; //Columns for defining the format data elements below
                        // The debug entry records the query that produced the rows.
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Customer Account Address data obtained from WelbedexWMS9 Adaptor data source.", dataMapping.builtDataQuery, MessageLogEvent.DEBUG);
                    }
                    catch (Exception ex)
                    {
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain Customer Account Addresses data from WelbedexWMS9 Adaptor data source.", ex.Message + " Query: " + dataMapping.builtDataQuery, MessageLogEvent.ERROR);
                        documentCustomerAccountAddress.message = "An error occurred whilst trying to obtain Customer Account Addresses data from Welbedex Warehouse Management System. Either Welbedex Warehouse Management System's data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting/ERP system and lastly inform us of the issue if it still occurs.";
                        documentCustomerAccountAddress.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        // Clears the flag in case something after it was set, such as the debug
                        // log call, threw, so the caller gets the processing error instead of
                        // success.
                        eventDataSuccess = false;
                    }

                    // Runs after either inner outcome. If Close throws after a successful read,
                    // the success block still overrides the connection error status.
                    syncoreConn.Close();
                }
                catch (Exception ex)
                {
                    // Covers failures while building the connection, opening it, creating the
                    // command, or closing it.
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to Welbedex Warehouse Management System datasource or close its connection.", ex.Message, MessageLogEvent.ERROR);
                    documentCustomerAccountAddress.message = "The Customer Account Addresses could not be retrived from Welbedex Warehouse Management System due to Connector application being unable to connect to Welbedex Warehouse Management System. Please review the credentials of Welbedex Warehouse Management System within the Connector application.";
                    documentCustomerAccountAddress.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }
            }
            else
            {
                // Reached when the mapping is missing, its query is empty, or either key field is
                // unmapped; all three cases log the same message.
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Export query was not generated.", "The generated export query was empty.", MessageLogEvent.ERROR);
                documentCustomerAccountAddress.message = "The Customer Account Addresses could not be retrives from Welbedex Warehouse Management System due to the Customer Account Addresses Export not being configured correctly. Please review the Connector application's Customer Account Address export.";
                documentCustomerAccountAddress.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            //Check if case data export was successful
            if (eventDataSuccess)
            {
                //Add data columns to ESDocument configs for loading the json data into strongly typed variables on the other end.
                esRecordConfigs.Add("dataFields", generateColumnList(esColumnFormats));
                //Add records array to result document
                documentCustomerAccountAddress.dataRecords = recordSetCustomerAccountAddress.ToArray();
                //Add any ESDocument related configuration items used
                documentCustomerAccountAddress.configs = esRecordConfigs;
                // Success replaces any status set earlier, including a connection error raised by
                // Close after the rows were read.
                documentCustomerAccountAddress.resultStatus = WebResultConstants.RESULT_SUCCESS;
                documentCustomerAccountAddress.message = "Data successfully obtained.";
            }

            // The document always carries a record array: empty on failure, or the collected rows
            // on success.
            return documentCustomerAccountAddress;
        }

        /// <summary>
        /// Called by the connector to export Customer Account Contacts information in EcommerceStandardsDocuments ESDocumentCustomerAccountContact format from the accounting system.
        /// </summary>
        /// <returns>An instance of ESDocumentCustomerAccountContact containing the exported data and a result message.</returns>
        public override ESDocumentCustomerAccountContact getCustomerAccountContacts()
        {
            // This first document, built with the numeric argument 5 and no detail text, is
            // replaced on the next line before it is used.
            ESDocumentCustomerAccountContact documentCustomerAccountContact = new ESDocumentCustomerAccountContact(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account Contact", 5, ""), new ESDRecordContact[] { }, null);
            // Only this document is returned: it carries an unknown-error status, a not-supported
            // message and an empty contact array, so the connector receives no customer contacts.
            documentCustomerAccountContact = new ESDocumentCustomerAccountContact(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account Contact", 1, "Adaptor does not support exporting data."), new ESDRecordContact[] { }, null);
            return documentCustomerAccountContact;
        }

        /// <summary>
        /// Called by the connector to export Supplier Account Contact information in EcommerceStandardsDocuments ESDocumentSupplierAccountContact format from the accounting system.
        /// </summary>
        /// <returns>An instance of ESDocumentSupplierAccountContact containing the exported data and a result message.</returns>
        public override ESDocumentSupplierAccountContact getSupplierAccountContacts()
        {
            // Replaced at once by the next document, so it never reaches the caller.
            ESDocumentSupplierAccountContact documentSupplierAccountContact = new ESDocumentSupplierAccountContact(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Contacts", 5, ""), new ESDRecordContact[] { }, null);
            // Returns an unknown-error status with the not-supported message and no supplier
            // contacts.
            documentSupplierAccountContact = new ESDocumentSupplierAccountContact(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Contacts", 1, "Adaptor does not support exporting data."), new ESDRecordContact[] { }, null);
            return documentSupplierAccountContact;
        }

        /// <summary>
        /// Called by the connector to export Location Contacts information in EcommerceStandardsDocuments ESDocumentLocationContact format from the accounting system.
        /// </summary>
        /// <returns>An instance of ESDocumentLocationContact containing the exported data and a result message.</returns>
        public override ESDocumentLocationContact getLocationContacts()
        {
            // Replaced on the next line, so only the second document is ever returned.
            ESDocumentLocationContact documentLocationContact = new ESDocumentLocationContact(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Location Contacts", 5, ""), new ESDRecordContact[] { }, null);
            // The location contact export reads no data and always returns an empty array with the
            // not-supported message.
            documentLocationContact = new ESDocumentLocationContact(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Location Contacts", 1, "Adaptor does not support exporting data."), new ESDRecordContact[] { }, null);
            return documentLocationContact;
        }
    }//end Adaptor
}//end namespace
