/*
 * Exports customer accounts and account addresses from an SAP Business One SQL Server database
 * into Ecommerce Standards documents, and answers contact export requests as unsupported. The two
 * data methods follow the same path. They build a connection string from adaptor properties and
 * look up a named data mapping. That mapping's prebuilt query and export field map decide both the
 * SQL that runs and which reader columns are copied into records, and rows are then read into a
 * list. Each method starts from an unknown-error document and overwrites its status and message
 * where a stage fails. Records and the "dataFields" config are attached only when the success flag
 * is set at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Data.SqlClient;

using ConnectorLibrary;

using EcommerceStandardsDocuments;

namespace AdaptorSAPB185
{
    public partial class AdaptorSAPB185 : Adaptor
    {
        /// <summary>
        /// Returns one customer account record per row of the "useraccount" mapping query that has
        /// a usable key. A row whose key is missing or has a forbidden character is logged and
        /// dropped, and the export goes on. Any exception from the reader, a missing column alias
        /// or a decimal conversion aborts the whole export with a data source processing error and
        /// no records.
        /// </summary>
        public override ESDocumentCustomerAccount getCustomerAccounts()
        {
            //Add info message to Message Log Event to say that this request has been called.
            MessageLogEvent.addMessage("SAPB185 Connector", "Request called to get user accounts in SAPB185.", "", MessageLogEvent.DEBUG);

            //Create a ESDocument object and apply our default constructor with the default error response text.
            ESDocumentCustomerAccount userAccountDocument = new ESDocumentCustomerAccount(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain user accounts from the accounting system. Please inform us of this issue.", null, null);

            //List of obtained account records.
            List<ESDRecordCustomerAccount> obtainedRecordList = new List<ESDRecordCustomerAccount>();

            //ESDRecordAccount object variable to store the record details during the while loop.
            ESDRecordCustomerAccount currentRecord = null;

            //Variable to indicate whether the obtSqlData method was successful.
            bool dataObtainSuccess = false;

            // Filled only after the read loop finishes without an exception; it becomes the
            // document's configs on success.
            Dictionary<string, string> configList = new Dictionary<string, string>();

            //SQL Connection setup.
            SqlConnectionStringBuilder SQLConString = new SqlConnectionStringBuilder();
            // Connection details are read from the adaptor properties on every call; nothing here
            // caches them between requests.
            SQLConString.DataSource = properties.getAdaptorProperty("DataSourceURI");
            SQLConString.InitialCatalog = properties.getAdaptorProperty("DataSourceSchema");
            SQLConString.UserID = properties.getAdaptorProperty("DataSourceUserID");
            SQLConString.Password = properties.getAdaptorProperty("DataSourcePassword");

            // Stays null when no "useraccount" mapping exists, which sends the method into the
            // incorrect configuration branch below.
            AdaptorDataMapping userAccountDataMap = null;

            if (adaptorDataMappingList.ContainsKey("useraccount"))
            {
                userAccountDataMap = adaptorDataMappingList["useraccount"];
            }

            // A mapping that exists but has an empty built query is handled the same as no mapping
            // at all, and no connection is attempted.
            if (userAccountDataMap != null && userAccountDataMap.builtDataQuery.Length > 0)
            {
                // The outer try covers opening and closing the connection and the inner try covers
                // the query and row mapping, so the two kinds of failure report different result
                // statuses.
                try
                {
                    SqlConnection dsConnection = new SqlConnection(SQLConString.ConnectionString);
                    // A failure to open jumps straight to the outer catch and reports a missing
                    // data source connection.
                    dsConnection.Open();

                    try
                    {
                        SqlCommand dsQueryCommand = new SqlCommand(userAccountDataMap.builtDataQuery, dsConnection);

                        // Columns are later looked up by the alias from getDataMappingFieldAlias.
                        // Each mapped alias must match a column in this result set, or the lookup
                        // throws into the inner catch.
                        SqlDataReader dsResultReader = dsQueryCommand.ExecuteReader();

                        // A query that returns no rows still reaches the success flag, giving an
                        // empty record array rather than an error.
                        while (dsResultReader.Read())
                        {
                            // A fresh record per row, so values from a skipped or earlier row
                            // never carry into the next one.
                            currentRecord = new ESDRecordCustomerAccount();

                            //If the account map exports the keyCustomerAccountID field, insert it.
                            if (userAccountDataMap.exportFieldMap.ContainsKey("keyCustomerAccountID") && dsResultReader[userAccountDataMap.getDataMappingFieldAlias("keyCustomerAccountID")] != DBNull.Value)
                            {
                                // Every field below follows this rule: it is copied only when its
                                // key is in exportFieldMap and the aliased column is not DBNull,
                                // and otherwise the record keeps its default. If
                                // keyCustomerAccountID itself is not mapped, the key stays null
                                // and every row is skipped at the check below.
                                currentRecord.keyCustomerAccountID = dsResultReader[userAccountDataMap.getDataMappingFieldAlias("keyCustomerAccountID")].ToString();
                            }

                            //Check if keyCustomerAccountID is legal. Log a message if illegal and skip the record.
                            Regex regexPattern = new Regex(@"[\<\>\$&'\""\\\[\]]+");

                            // A null key, whether from an unmapped field or a DBNull column, fails
                            // this test just as "AB&C" or "[X1]" would. A key such as "C-100 /2"
                            // passes, because only the characters in the pattern are rejected.
                            if (currentRecord.keyCustomerAccountID == null || regexPattern.Match(currentRecord.keyCustomerAccountID).Success)
                            {
                                // For a null key the concatenation inserts nothing, so the log
                                // line shows a blank where the key would be.
                                MessageLogEvent.addMessage("SAPB185 Connector", "Unable to export customer account " + currentRecord.keyCustomerAccountID + " since it has illegal characters in its key.", "The customer account key must not contain the characters <>$&'\"[].", MessageLogEvent.ERROR);
                                // continue skips the rest of the loop body, so this row is never
                                // added while later rows are still processed.
                                continue;
                            }
                            else
                            {
                                // The account code always equals the validated key; no separate
                                // column feeds it, which is why "customerAccountCode" is prefixed
                                // to the dataFields list later.
                                currentRecord.customerAccountCode = currentRecord.keyCustomerAccountID;
                            }

                            //Map all available account export fields.
                            if (userAccountDataMap.exportFieldMap.ContainsKey("keyPriceLevelID") && dsResultReader[userAccountDataMap.getDataMappingFieldAlias("keyPriceLevelID")] != DBNull.Value)
                            {
                                currentRecord.keyPriceLevelID = dsResultReader[userAccountDataMap.getDataMappingFieldAlias("keyPriceLevelID")].ToString();
                            }

                            if (userAccountDataMap.exportFieldMap.ContainsKey("accountName") && dsResultReader[userAccountDataMap.getDataMappingFieldAlias("accountName")] != DBNull.Value)
                            {
                                currentRecord.accountName = dsResultReader[userAccountDataMap.getDataMappingFieldAlias("accountName")].ToString();
                            }

                            if (userAccountDataMap.exportFieldMap.ContainsKey("contactName") && dsResultReader[userAccountDataMap.getDataMappingFieldAlias("contactName")] != DBNull.Value)
                            {
                                currentRecord.contactName = dsResultReader[userAccountDataMap.getDataMappingFieldAlias("contactName")].ToString();
                            }

                            if (userAccountDataMap.exportFieldMap.ContainsKey("orgName") && dsResultReader[userAccountDataMap.getDataMappingFieldAlias("orgName")] != DBNull.Value)
                            {
                                currentRecord.orgName = dsResultReader[userAccountDataMap.getDataMappingFieldAlias("orgName")].ToString();
                            }

                            if (userAccountDataMap.exportFieldMap.ContainsKey("email") && dsResultReader[userAccountDataMap.getDataMappingFieldAlias("email")] != DBNull.Value)
                            {
                                currentRecord.email = dsResultReader[userAccountDataMap.getDataMappingFieldAlias("email")].ToString();
                            }

                            if (userAccountDataMap.exportFieldMap.ContainsKey("phone") && dsResultReader[userAccountDataMap.getDataMappingFieldAlias("phone")] != DBNull.Value)
                            {
                                currentRecord.phone = dsResultReader[userAccountDataMap.getDataMappingFieldAlias("phone")].ToString();
                            }

                            if (userAccountDataMap.exportFieldMap.ContainsKey("accountClass") && dsResultReader[userAccountDataMap.getDataMappingFieldAlias("accountClass")] != DBNull.Value)
                            {
                                currentRecord.accountClass = dsResultReader[userAccountDataMap.getDataMappingFieldAlias("accountClass")].ToString();
                            }

                            if (userAccountDataMap.exportFieldMap.ContainsKey("paymentTypes") && dsResultReader[userAccountDataMap.getDataMappingFieldAlias("paymentTypes")] != DBNull.Value)
                            {
                                currentRecord.paymentTypes = dsResultReader[userAccountDataMap.getDataMappingFieldAlias("paymentTypes")].ToString();
                            }

                            if (userAccountDataMap.exportFieldMap.ContainsKey("keySalesRepID") && dsResultReader[userAccountDataMap.getDataMappingFieldAlias("keySalesRepID")] != DBNull.Value)
                            {
                                currentRecord.keySalesRepID = dsResultReader[userAccountDataMap.getDataMappingFieldAlias("keySalesRepID")].ToString();
                            }

                            if (userAccountDataMap.exportFieldMap.ContainsKey("territory") && dsResultReader[userAccountDataMap.getDataMappingFieldAlias("territory")] != DBNull.Value)
                            {
                                currentRecord.territory = dsResultReader[userAccountDataMap.getDataMappingFieldAlias("territory")].ToString();
                            }

                            if (userAccountDataMap.exportFieldMap.ContainsKey("discount") && dsResultReader[userAccountDataMap.getDataMappingFieldAlias("discount")] != DBNull.Value)
                            {
                                // Convert.ToDecimal throws on a non-numeric value. That lands in
                                // the inner catch and fails the entire export, not just this row.
                                currentRecord.discount = Convert.ToDecimal(dsResultReader[userAccountDataMap.getDataMappingFieldAlias("discount")]);
                            } else
                            {
                                // Unlike balance and limit, discount is never left at its default:
                                // an unmapped or DBNull discount is reported as zero.
                                currentRecord.discount = 0.0M;
                            }

                            if (userAccountDataMap.exportFieldMap.ContainsKey("shippingMethod") && dsResultReader[userAccountDataMap.getDataMappingFieldAlias("shippingMethod")] != DBNull.Value)
                            {
                                currentRecord.shippingMethod = dsResultReader[userAccountDataMap.getDataMappingFieldAlias("shippingMethod")].ToString();
                            }

                            if (userAccountDataMap.exportFieldMap.ContainsKey("isOnHold") && dsResultReader[userAccountDataMap.getDataMappingFieldAlias("isOnHold")] != DBNull.Value)
                            {
                                currentRecord.isOnHold = dsResultReader[userAccountDataMap.getDataMappingFieldAlias("isOnHold")].ToString();
                            }

                            if (userAccountDataMap.exportFieldMap.ContainsKey("onHoldAction") && dsResultReader[userAccountDataMap.getDataMappingFieldAlias("onHoldAction")] != DBNull.Value)
                            {
                                currentRecord.onHoldAction = dsResultReader[userAccountDataMap.getDataMappingFieldAlias("onHoldAction")].ToString();
                            }

                            if (userAccountDataMap.exportFieldMap.ContainsKey("outTermsAction") && dsResultReader[userAccountDataMap.getDataMappingFieldAlias("outTermsAction")] != DBNull.Value)
                            {
                                currentRecord.outTermsAction = dsResultReader[userAccountDataMap.getDataMappingFieldAlias("outTermsAction")].ToString();
                            }

                            if (userAccountDataMap.exportFieldMap.ContainsKey("outCreditAction") && dsResultReader[userAccountDataMap.getDataMappingFieldAlias("outCreditAction")] != DBNull.Value)
                            {
                                currentRecord.outCreditAction = dsResultReader[userAccountDataMap.getDataMappingFieldAlias("outCreditAction")].ToString();
                            }

                            if (userAccountDataMap.exportFieldMap.ContainsKey("balance") && dsResultReader[userAccountDataMap.getDataMappingFieldAlias("balance")] != DBNull.Value)
                            {
                                // balance and limit have no fallback, so when unmapped or DBNull
                                // they keep the record type's own default.
                                currentRecord.balance = Convert.ToDecimal(dsResultReader[userAccountDataMap.getDataMappingFieldAlias("balance")]);
                            }

                            if (userAccountDataMap.exportFieldMap.ContainsKey("limit") && dsResultReader[userAccountDataMap.getDataMappingFieldAlias("limit")] != DBNull.Value)
                            {
                                currentRecord.limit = Convert.ToDecimal(dsResultReader[userAccountDataMap.getDataMappingFieldAlias("limit")]);
                            }

                            //Check if the termsType field was mapped and validate its value.
                            if (userAccountDataMap.exportFieldMap.ContainsKey("termsType") && dsResultReader[userAccountDataMap.getDataMappingFieldAlias("termsType")] != DBNull.Value)
                            {
                                // Trimming and upper-casing before the check means padding or
                                // letter case in the source column cannot cause a valid terms code
                                // to be rejected.
                                currentRecord.termsType = dsResultReader[userAccountDataMap.getDataMappingFieldAlias("termsType")].ToString().Trim().ToUpper();

                                // Any value outside the five accepted constants, including an
                                // empty string from a blank column, becomes the not-applicable
                                // constant and the row is kept. When termsType is unmapped or
                                // DBNull this whole block is skipped and the field keeps the
                                // record default.
                                if (currentRecord.termsType != ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_CASH_ON_DELIVERY
                                    && currentRecord.termsType != ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_DAY_OF_MONTH
                                    && currentRecord.termsType != ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_DAY_OF_MONTH_AFTER_DAY_OF_MONTH
                                    && currentRecord.termsType != ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_GIVEN_NO_DAYS
                                    && currentRecord.termsType != ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_NO_DAYS_AFTER_END_OF_MONTH)
                                {
                                    //Payment terms type is set to an invalid value. Change it to not applicable.
                                    currentRecord.termsType = ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_NA;
                                }
                            }

                            //Check if the isOnHold is valid.
                            if (currentRecord.isOnHold != "Y" && currentRecord.isOnHold != "N")
                            {
                                // The comparison is exact and case-sensitive with no trimming: "Y"
                                // survives, while "y", "Yes" or "Y " become null. An unmapped
                                // field is already null and stays null.
                                currentRecord.isOnHold = null;
                            }

                            //Check if the onHoldAction is valid.
                            if (currentRecord.onHoldAction != "OFF" && currentRecord.onHoldAction != "BLOCK"
                                && currentRecord.onHoldAction != "WARN" && currentRecord.onHoldAction != "WARNCC")
                            {
                                // The same exact-match rule applies: "WARN" is kept, while "warn"
                                // or "WARN " is cleared. The same four values are accepted for all
                                // three action fields.
                                currentRecord.onHoldAction = null;
                            }

                            //Check if the outTermsAction is valid.
                            if (currentRecord.outTermsAction != "OFF" && currentRecord.outTermsAction != "BLOCK"
                                && currentRecord.outTermsAction != "WARN" && currentRecord.outTermsAction != "WARNCC")
                            {
                                currentRecord.outTermsAction = null;
                            }

                            //Check if the outCreditAction is valid.
                            if (currentRecord.outCreditAction != "OFF" && currentRecord.outCreditAction != "BLOCK"
                                && currentRecord.outCreditAction != "WARN" && currentRecord.outCreditAction != "WARNCC")
                            {
                                // Clearing to null leaves the field without a value instead of
                                // passing on one outside the accepted set.
                                currentRecord.outCreditAction = null;
                            }

                            //Parse and add the paymentTypes string to the keyPaymentTypeIDs field.
                            if (!String.IsNullOrWhiteSpace(currentRecord.paymentTypes))
                            {
                                // Empty pieces are removed but pieces are not trimmed.
                                // "CASH,,CARD" gives ["CASH","CARD"], while "CASH, CARD" gives
                                // ["CASH"," CARD"].
                                currentRecord.keyPaymentTypeIDs = currentRecord.paymentTypes.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                            }
                            else
                            {
                                // An empty array rather than null, so each exported record carries
                                // an array even when it has no payment types.
                                currentRecord.keyPaymentTypeIDs = new string[0];
                            }

                            //If the record has passed all external validation, add it to the list of obtained records.
                            obtainedRecordList.Add(currentRecord);
                        }

                        //Add the respective configuration pairs.
                        configList.Add("dataFields", "customerAccountCode," + generateColumnList(userAccountDataMap.exportFieldMap));
                        // Set only after every row was read without an exception. This flag, not
                        // the document status, decides whether records are attached.
                        dataObtainSuccess = true;

                        //Add log event for success call.
                        MessageLogEvent.addMessage("SAPB185 Connector", "User account data obtained from SAPB185 data source.", userAccountDataMap.builtDataQuery, MessageLogEvent.DEBUG);
                    }
                    catch (Exception ex)
                    {
                        // The exception text goes only to the log; the document carries a fixed
                        // message.
                        MessageLogEvent.addMessage("SAPB185 Connector", "Error whilst trying to obtain user account data from SAPB185 data source.", ex.Message, MessageLogEvent.ERROR);

                        //Set the document.message and document.result fields to the appropriate values as this was a quer error.
                        userAccountDocument.message = "An error occurred whilst trying to obtain user account data from SAP Business One. Either SAP's data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.";
                        // dataObtainSuccess stays false on this path, so the final block leaves
                        // this status in place.
                        userAccountDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }

                    //Close connection to SQL database.
                    dsConnection.Close();
                }
                catch (Exception ex)
                {
                    // Reached when Open fails or when Close throws. If Close throws after the rows
                    // were read, dataObtainSuccess is already true and the success block below
                    // replaces this status and message.
                    MessageLogEvent.addMessage("SAPB185 Connector", "Unable to connect to SAPB1 datasource or close its connection.", ex.Message, MessageLogEvent.ERROR);

                    //Set the document.message and document.result fields to the appropriate values as this was a connection error.
                    userAccountDocument.message = "The user accounts could not be retrived from SAP Business One due to Accounting connector application being unable to connect to SAP Business One. Please review the credentials of SAP Business One within the Accounting Connector application.";
                    userAccountDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }
            }
            else
            {
                //Add log event for failed account mapping status.
                MessageLogEvent.addMessage("SAPB185 Connector", "Export query was not generated.", "The generated export query was empty.", MessageLogEvent.ERROR);

                //Set the document.message and document.result fields to the appropriate values as this was a mapping error.
                userAccountDocument.message = "The user accounts could not be retrives from SAP Business One due to the User Accounts Export not being configured correctly. Please review the Accounting Connector application's User Accounts export.";
                // This configuration result is reached without any database contact.
                userAccountDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            //If the data was obtained successfully..
            if (dataObtainSuccess == true)
            {
                //Set the records object to the list of obtained records list containing the valid records approved in the sql query loop.
                userAccountDocument.dataRecords = obtainedRecordList.ToArray();

                //Add the configuration setings for the document.
                userAccountDocument.configs = configList;

                //Mark the document as successfully obtained.
                userAccountDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
                // Records and configs are attached only here. On every error path the document
                // keeps the null record array and null configs from its constructor.
                userAccountDocument.message = "Data successfully obtained.";
            }

            // Query and connection failures are reported through resultStatus and message on the
            // returned document, not by throwing.
            return userAccountDocument;
        }

        /// <summary>
        /// Combines billing and delivery addresses into one list, reading both through a single
        /// connection opened once. The billing mapping is required and the delivery mapping is
        /// optional. When the delivery mapping is missing or has an empty query, only billing
        /// addresses are returned. Rows are taken only from mappings that export both keyAddressID
        /// and keyCustomerAccountID.
        /// </summary>
        public override ESDocumentCustomerAccountAddress getCustomerAccountAddresses()
        {
            //Add info message to Message Log Event to say that this request has been called.
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get account addresses in " + CONNECTOR_INTERNAL_NAME + ".", "", MessageLogEvent.DEBUG);

            //Create a ESDocument object and apply our default constructor with the default error response text.
            ESDocumentCustomerAccountAddress accountAddressDocument = new ESDocumentCustomerAccountAddress(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain addresses from the accounting system. Please inform us of this issue.", new ESDRecordCustomerAccountAddress[0], null);

            //List of obtained account address records.
            List<ESDRecordCustomerAccountAddress> obtainedRecordList = new List<ESDRecordCustomerAccountAddress>();

            //ESDRecordAccount object variable to store the record details during the while loop.
            ESDRecordCustomerAccountAddress currentRecord = null;

            //Variable to indicate whether the obtSqlData method was successful.
            bool dataObtainSuccess = false;

            // Receives its only entry, "dataFields", in the success block at the end.
            Dictionary<string, string> configList = new Dictionary<string, string>();
            // The union of the billing and delivery field maps, used for the dataFields list. It
            // is assigned before any pass can set dataObtainSuccess, so it is never null when the
            // success block reads it.
            Dictionary<string, string[]> addressFieldMap = null;

            //SQL Connection setup.
            SqlConnectionStringBuilder SQLConString = new SqlConnectionStringBuilder();
            SQLConString.DataSource = properties.getAdaptorProperty("DataSourceURI");
            SQLConString.InitialCatalog = properties.getAdaptorProperty("DataSourceSchema");
            SQLConString.UserID = properties.getAdaptorProperty("DataSourceUserID");
            SQLConString.Password = properties.getAdaptorProperty("DataSourcePassword");

            AdaptorDataMapping accountBillingAddressDataMap = null;

            //Grab any account addresses configured.
            if (adaptorDataMappingList.ContainsKey("accountbillingaddress"))
            {
                accountBillingAddressDataMap = adaptorDataMappingList["accountbillingaddress"];
            }

            AdaptorDataMapping accountDeliveryAddressDataMap = null;

            if (adaptorDataMappingList.ContainsKey("accountdeliveryaddress"))
            {
                accountDeliveryAddressDataMap = adaptorDataMappingList["accountdeliveryaddress"];
            }

            // Only the billing mapping gates the export. A configured delivery mapping with no
            // billing mapping still produces the incorrect configuration error.
            if (accountBillingAddressDataMap != null && accountBillingAddressDataMap.builtDataQuery.Length > 0)
            {
                try
                {
                    SqlConnection dsConnection = new SqlConnection(SQLConString.ConnectionString);
                    dsConnection.Open();
                    // The first pass runs the billing query, and the second pass replaces this
                    // command with the delivery one.
                    SqlCommand dsQueryCommand = new SqlCommand(accountBillingAddressDataMap.builtDataQuery, dsConnection);

                    //To loop through the different address types.
                    AdaptorDataMapping addressDataMap = accountBillingAddressDataMap;
                    // The default primary flag for rows without a usable isPrimary column: billing
                    // rows default to "Y" and delivery rows to "N".
                    string isPrimary = "Y";
                    // A copy, so adding delivery fields on the second pass does not alter the
                    // billing mapping's own exportFieldMap.
                    addressFieldMap = new Dictionary<string, string[]>(accountBillingAddressDataMap.exportFieldMap);

                    // Pass 0 reads billing addresses and pass 1 reads delivery addresses. The
                    // command, mapping and default flag are swapped at the top of pass 1, and the
                    // row-mapping code below is shared by both.
                    for (int i = 0; i < 2; i++)
                    {
                        if (i != 0)
                        {
                            //If the delivery address is not configured, skip.
                            if ((accountDeliveryAddressDataMap == null || !(accountDeliveryAddressDataMap.builtDataQuery.Length > 0))) 
                            {
                                // break ends the loop after billing, so the billing pass's result
                                // and success flag become the final outcome.
                                break;
                            }

                            // Only the command changes; the delivery query runs on the connection
                            // already opened for billing.
                            dsQueryCommand = new SqlCommand(accountDeliveryAddressDataMap.builtDataQuery, dsConnection);
                            addressDataMap = accountDeliveryAddressDataMap;
                            isPrimary = "N";

                            //Add potentially missing fields in the billing export to the address field map.
                            foreach (KeyValuePair<string, string[]> field in accountDeliveryAddressDataMap.exportFieldMap)
                            {
                                // Only keys missing from the billing map are added, so when both
                                // maps export a field the billing entry's value is kept in the
                                // union.
                                if (!addressFieldMap.ContainsKey(field.Key))
                                {
                                    addressFieldMap.Add(field.Key, field.Value);
                                }
                            }
                        }
                        
                        // Each pass has its own try, so a billing query failure is caught here and
                        // the loop still moves on to the delivery pass.
                        try
                        {
                            SqlDataReader dsResultReader = dsQueryCommand.ExecuteReader();

                            while (dsResultReader.Read())
                            {
                                currentRecord = new ESDRecordCustomerAccountAddress();

                                // A row is skipped without any log entry when either key field is
                                // unmapped. A mapping without both keys therefore produces no
                                // records yet still counts as a successful pass.
                                if (addressDataMap.exportFieldMap.ContainsKey("keyAddressID") && addressDataMap.exportFieldMap.ContainsKey("keyCustomerAccountID"))
                                {
                                    //Add the keys.
                                    currentRecord.keyAddressID = dsResultReader[addressDataMap.getDataMappingFieldAlias("keyAddressID")].ToString().Trim();
                                    // Keys are read without a DBNull check.
                                    // DBNull.Value.ToString() yields an empty string, so a null
                                    // key column gives a record with an empty key rather than a
                                    // skipped row.
                                    currentRecord.keyCustomerAccountID = dsResultReader[addressDataMap.getDataMappingFieldAlias("keyCustomerAccountID")].ToString().Trim();

                                    //Map all available account address export fields.
                                    if (addressDataMap.exportFieldMap.ContainsKey("description") && dsResultReader[addressDataMap.getDataMappingFieldAlias("description")] != DBNull.Value)
                                    {
                                        // Unlike the account export, every text field copied here
                                        // is trimmed.
                                        currentRecord.description = dsResultReader[addressDataMap.getDataMappingFieldAlias("description")].ToString().Trim();
                                    }

                                    if (addressDataMap.exportFieldMap.ContainsKey("orgName") && dsResultReader[addressDataMap.getDataMappingFieldAlias("orgName")] != DBNull.Value)
                                    {
                                        currentRecord.orgName = dsResultReader[addressDataMap.getDataMappingFieldAlias("orgName")].ToString().Trim();
                                    }

                                    if (addressDataMap.exportFieldMap.ContainsKey("contact") && dsResultReader[addressDataMap.getDataMappingFieldAlias("contact")] != DBNull.Value)
                                    {
                                        currentRecord.contact = dsResultReader[addressDataMap.getDataMappingFieldAlias("contact")].ToString().Trim();
                                    }

                                    if (addressDataMap.exportFieldMap.ContainsKey("phone") && dsResultReader[addressDataMap.getDataMappingFieldAlias("phone")] != DBNull.Value)
                                    {
                                        currentRecord.phone = dsResultReader[addressDataMap.getDataMappingFieldAlias("phone")].ToString().Trim();
                                    }

                                    if (addressDataMap.exportFieldMap.ContainsKey("fax") && dsResultReader[addressDataMap.getDataMappingFieldAlias("fax")] != DBNull.Value)
                                    {
                                        currentRecord.fax = dsResultReader[addressDataMap.getDataMappingFieldAlias("fax")].ToString().Trim();
                                    }

                                    if (addressDataMap.exportFieldMap.ContainsKey("address1") && dsResultReader[addressDataMap.getDataMappingFieldAlias("address1")] != DBNull.Value)
                                    {
                                        currentRecord.address1 = dsResultReader[addressDataMap.getDataMappingFieldAlias("address1")].ToString().Trim();
                                    }

                                    if (addressDataMap.exportFieldMap.ContainsKey("address2") && dsResultReader[addressDataMap.getDataMappingFieldAlias("address2")] != DBNull.Value)
                                    {
                                        currentRecord.address2 = dsResultReader[addressDataMap.getDataMappingFieldAlias("address2")].ToString().Trim();
                                    }

                                    if (addressDataMap.exportFieldMap.ContainsKey("address3") && dsResultReader[addressDataMap.getDataMappingFieldAlias("address3")] != DBNull.Value)
                                    {
                                        currentRecord.address3 = dsResultReader[addressDataMap.getDataMappingFieldAlias("address3")].ToString().Trim();
                                    }

                                    if (addressDataMap.exportFieldMap.ContainsKey("region") && dsResultReader[addressDataMap.getDataMappingFieldAlias("region")] != DBNull.Value)
                                    {
                                        currentRecord.region = dsResultReader[addressDataMap.getDataMappingFieldAlias("region")].ToString().Trim();
                                    }
                                    if (addressDataMap.exportFieldMap.ContainsKey("country") && dsResultReader[addressDataMap.getDataMappingFieldAlias("country")] != DBNull.Value)
                                    {
                                        currentRecord.country = dsResultReader[addressDataMap.getDataMappingFieldAlias("country")].ToString().Trim();
                                    }

                                    if (addressDataMap.exportFieldMap.ContainsKey("postcode") && dsResultReader[addressDataMap.getDataMappingFieldAlias("postcode")] != DBNull.Value)
                                    {
                                        currentRecord.postcode = dsResultReader[addressDataMap.getDataMappingFieldAlias("postcode")].ToString().Trim();
                                    }

                                    if (addressDataMap.exportFieldMap.ContainsKey("freightCode") && dsResultReader[addressDataMap.getDataMappingFieldAlias("freightCode")] != DBNull.Value)
                                    {
                                        currentRecord.freightCode = dsResultReader[addressDataMap.getDataMappingFieldAlias("freightCode")].ToString().Trim();
                                    }

                                    if (addressDataMap.exportFieldMap.ContainsKey("isPrimary") && dsResultReader[addressDataMap.getDataMappingFieldAlias("isPrimary")] != DBNull.Value)
                                    {
                                        // A mapped, non-null isPrimary column overrides the pass
                                        // default. Its trimmed value is taken as is, with no check
                                        // for "Y" or "N".
                                        currentRecord.isPrimary = dsResultReader[addressDataMap.getDataMappingFieldAlias("isPrimary")].ToString().Trim();
                                    } 
                                    else
                                    {
                                        // With isPrimary unmapped, each billing row gets "Y" and
                                        // each delivery row gets "N".
                                        currentRecord.isPrimary = isPrimary;
                                    }

                                    //If the record has passed all external validation, add it to the list of obtained records.
                                    obtainedRecordList.Add(currentRecord);
                                }
                            }

                            // The reader must be closed before the next pass, because the delivery
                            // query runs on the same connection. SqlClient refuses a second open
                            // reader on one connection unless multiple active result sets are
                            // enabled, and this connection string does not enable them.
                            dsResultReader.Close();

                            // Set per pass, so the last pass to run decides the outcome. If
                            // billing fails and delivery then succeeds, the result is success with
                            // only delivery records. If billing succeeds and delivery fails, the
                            // result is an error with no records attached.
                            dataObtainSuccess = true;

                            //Add log event for success call.
                            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Account Address data obtained from " + CONNECTOR_EXTERNAL_NAME + " data source.", addressDataMap.builtDataQuery, MessageLogEvent.DEBUG);

                        }
                        catch (Exception ex)
                        {
                            // Unlike the account export's error log, this log detail also includes
                            // the failing query text.
                            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain Account Addresses data from " + CONNECTOR_EXTERNAL_NAME + " data source.", ex.Message + " Query: " + addressDataMap.builtDataQuery, MessageLogEvent.ERROR);

                            //Set the document.message and document.result fields to the appropriate values as this was a query error.
                            accountAddressDocument.message = "An error occurred whilst trying to obtain Account Addresses data from " + CONNECTOR_EXTERNAL_NAME + ". Either " + CONNECTOR_EXTERNAL_NAME + "'s data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.";
                            accountAddressDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;

                            // Clears a true left by an earlier successful pass, so a delivery
                            // failure also withholds the billing records already gathered.
                            dataObtainSuccess = false;
                        }
                    }

                    //Close connection to data source.
                    dsConnection.Close();
                }
                catch (Exception ex)
                {
                    // Covers Open failing and Close throwing. A Close failure after successful
                    // passes is logged here, but the success block then overwrites this status
                    // because dataObtainSuccess remains true.
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to " + CONNECTOR_EXTERNAL_NAME + " datasource or close its connection.", ex.Message, MessageLogEvent.ERROR);

                    //Set the document.message and document.result fields to the appropriate values as this was a connection error.
                    accountAddressDocument.message = "The Account Addresses could not be retrived from " + CONNECTOR_EXTERNAL_NAME + " due to Accounting connector application being unable to connect to " + CONNECTOR_EXTERNAL_NAME + ". Please review the credentials of " + CONNECTOR_EXTERNAL_NAME + " within the Accounting Connector application.";
                    accountAddressDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }
            }
            else
            {
                //Add log event for failed account mapping status.
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Export query was not generated.", "The generated export query was empty.", MessageLogEvent.ERROR);

                //Set the document.message and document.result fields to the appropriate values as this was a mapping error.
                accountAddressDocument.message = "The Account Addresses could not be retrives from " + CONNECTOR_EXTERNAL_NAME + " due to the Account Addresses Export not being configured correctly. Please review the Accounting Connector application's Account Address export.";
                accountAddressDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            //If the data was obtained successfully..
            if (dataObtainSuccess == true)
            {
                //Set the associated records object to the list of obtained records list containing the valid records approved in the sql query loop.
                configList.Add("dataFields", generateColumnList(addressFieldMap));
                // Records keep read order: all billing rows first, then delivery rows.
                accountAddressDocument.dataRecords = obtainedRecordList.ToArray();
                accountAddressDocument.configs = configList;

                //Mark the document as successfully obtained.
                accountAddressDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
                accountAddressDocument.message = "Data successfully obtained.";
            }

            return accountAddressDocument;
        }

        /// <summary>
        /// Contact data is not read from the data source. The first document is immediately
        /// replaced by one carrying the unsupported-export message, so every call returns
        /// RESULT_ERROR_UNKNOWN with an empty record array and null configs.
        /// </summary>
        public override ESDocumentCustomerAccountContact getCustomerAccountContacts()
        {
            //Create a ESDocument object and apply our default constructor with the default error response text.
            ESDocumentCustomerAccountContact contactDocument = new ESDocumentCustomerAccountContact(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account Contact", 5, ""), new ESDRecordContact[0], null);

            //Default reply for unsupported export requests.
            contactDocument = new ESDocumentCustomerAccountContact(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account Contact", 1, "Adaptor does not support exporting data."), new ESDRecordContact[0], null);
            return contactDocument;
        }

        /// <summary>
        /// Gives the same fixed unsupported reply as the customer contact export, differing only in
        /// document type and the label passed to setDataExportMessage.
        /// </summary>
        public override ESDocumentSupplierAccountContact getSupplierAccountContacts()
        {
            //Create a ESDocument object and apply our default constructor with the default error response text.
            ESDocumentSupplierAccountContact contactDocument = new ESDocumentSupplierAccountContact(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Contacts", 5, ""), new ESDRecordContact[0], null);

            //Default reply for unsupported export requests.
            contactDocument = new ESDocumentSupplierAccountContact(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Contacts", 1, "Adaptor does not support exporting data."), new ESDRecordContact[0], null);

            return contactDocument;
        }

        /// <summary>
        /// Also gives the fixed unsupported reply; only the first document is built with the
        /// "Location Contacts" label before being replaced.
        /// </summary>
        public override ESDocumentLocationContact getLocationContacts()
        {
            //Create a ESDocument object and apply our default constructor with the default error response text.
            ESDocumentLocationContact contactDocument = new ESDocumentLocationContact(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Location Contacts", 5, ""), new ESDRecordContact[0], null);

            //Default reply for unsupported export requests.
            contactDocument = new ESDocumentLocationContact(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Location Contacts", 1, "Adaptor does not support exporting data."), new ESDRecordContact[0], null);

            return contactDocument;
        }
    }
}
