/*
 * Exports customer accounts and their billing and delivery addresses from an ODBC data source,
 * driven by entries in adaptorDataMappingList that hold each export's built query and its
 * exportFieldMap. Each export method first builds a response carrying an error status, then opens
 * one connection, runs the mapped query and copies every mapped, non-null column into a record,
 * trimming text values. Only when reading finishes without an exception does the method attach the
 * records, add a "dataFields" config from generateColumnList and switch the status to success.
 * Customer accounts first read warehouse rows into a lookup and use it to filter each account's
 * comma-separated location list. Addresses run the billing query and then an optional delivery
 * query on the same connection, merging the two field maps. The three contact exports build a
 * fixed "not supported" response and read no data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Data.SQLite;
using System.Data.Odbc;
using ConnectorLibrary;

namespace AdaptorEllanor29
{
    public partial class AdaptorEllanor29 : Adaptor
    {

        /// <summary>
        /// Builds the customer account document. On any failure the returned response keeps an
        /// error status and a message that says which stage failed, and carries no records.
        /// </summary>
        public override EcommerceStandardsDocuments.ESDocumentCustomerAccount getCustomerAccounts()
        {
            // Logged at DEBUG level, so it only shows when debug logging is enabled.
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get user accounts in " + CONNECTOR_INTERNAL_NAME + ".", "", MessageLogEvent.DEBUG);

            //initialise variables to prepare data for upload
            EcommerceStandardsDocuments.ESDocumentCustomerAccount response = new EcommerceStandardsDocuments.ESDocumentCustomerAccount(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain user accounts from the accounting system. Please inform us of this issue.", null, null);

            // Accepted accounts collect here and become the response's dataRecords only if the
            // whole read succeeds.
            List<EcommerceStandardsDocuments.ESDRecordCustomerAccount> dataRecords = new List<EcommerceStandardsDocuments.ESDRecordCustomerAccount>();
            // Reused for each row; a fresh record is created per row, so no values carry over from
            // the previous account.
            EcommerceStandardsDocuments.ESDRecordCustomerAccount dataRecord = null;
            // Set to true only after both the warehouse and account readers finish. While it is
            // false the response keeps the status and message set by whichever error branch ran.
            Boolean dataObjectPass = false; //a switch to verify that all went well before sending the request

            // Receives a single "dataFields" entry after a successful read.
            Dictionary<string, string> configs = new Dictionary<string, string>();

            // Every key maps to itself, so the dictionary works as a set of known location IDs. It
            // stays empty when the warehouse mapping is missing or lacks keyLocationID, and then
            // every account location ID is filtered out below.
            Dictionary<string, string> warehouseIDs = new Dictionary<string, string>();

            // Null unless a "useraccount" mapping is configured. Without it the method takes the
            // configuration error branch.
            AdaptorDataMapping dataMappingCustomer = null;
            // ContainsKey is checked before indexing because the indexer throws
            // KeyNotFoundException for a missing key.
            if (adaptorDataMappingList.ContainsKey("useraccount"))
            {
                dataMappingCustomer = adaptorDataMappingList["useraccount"];
            }
            // The warehouse mapping is optional. When it is null, accounts are still exported, but
            // with no matching location IDs.
            AdaptorDataMapping dataMappingWarehouse = null;
            if (adaptorDataMappingList.ContainsKey("warehouse"))
            {
                dataMappingWarehouse = adaptorDataMappingList["warehouse"];
            }

            // Both a mapping and a non-empty built query are required. Otherwise no connection is
            // attempted and the configuration error is returned.
            if ((dataMappingCustomer != null) && (dataMappingCustomer.builtDataQuery.Length > 0))
            {
                //try to connect to database and execute query
                try
                {
                    // The connection string comes from the adaptor's properties. Errors here fall
                    // into the outer catch and are reported as a connection problem.
                    string connectionString = getDatabaseConnectionString(properties);

                    // The same connection serves the warehouse query and the account query.
                    OdbcConnection dbConnection = new OdbcConnection(connectionString);
                    // Created before the connection opens. It executes only after the warehouse
                    // pass below.
                    OdbcCommand dbCommand = new OdbcCommand(dataMappingCustomer.builtDataQuery, dbConnection);

                    // A failure to open lands in the outer catch, which sets
                    // RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING.
                    dbConnection.Open();

                    //try to execute query
                    try
                    {
                        //create the warehouse code
                        if ((dataMappingWarehouse != null) && (dataMappingWarehouse.builtDataQuery.Length > 0) && dataMappingWarehouse.exportFieldMap.ContainsKey("keyLocationID"))
                        {
                            //try to get the warehouse data
                            OdbcCommand dbWarehouseCommand = new OdbcCommand(dataMappingWarehouse.builtDataQuery, dbConnection);

                            // The warehouse query runs before the account query, so the lookup is
                            // complete before any account's location list is checked against it.
                            OdbcDataReader dbWarehouseResultSet = dbWarehouseCommand.ExecuteReader();

                            //insert values into the site dictionary
                            while (dbWarehouseResultSet.Read())
                            {
                                // Rows whose location ID column is null are skipped rather than
                                // stored under an empty key.
                                if (dbWarehouseResultSet[dataMappingWarehouse.getDataMappingFieldAlias("keyLocationID")] != DBNull.Value)
                                {
                                    // Trimmed, so a padded value such as " W1 " is stored as "W1".
                                    string lkeyLocationID = dbWarehouseResultSet[dataMappingWarehouse.getDataMappingFieldAlias("keyLocationID")].ToString().Trim();

                                    // Dictionary.Add throws on a duplicate key. Repeated location
                                    // IDs therefore overwrite the existing entry with the same
                                    // value instead of aborting the export.
                                    if (warehouseIDs.ContainsKey(lkeyLocationID))
                                    {
                                        // The value equals the key, so overwriting leaves the
                                        // entry unchanged.
                                        warehouseIDs[lkeyLocationID] = lkeyLocationID;
                                    }
                                    else
                                    {
                                        // The first occurrence of an ID creates the entry.
                                        warehouseIDs.Add(lkeyLocationID, lkeyLocationID);
                                    }
                                }
                            }
                            // Closed before the account reader opens on the same connection, so
                            // only one reader is open at a time.
                            dbWarehouseResultSet.Close();

                        }




                        //get all results from the result set
                        OdbcDataReader dbResultSet = dbCommand.ExecuteReader();

                        //read all the results from the executed query
                        while (dbResultSet.Read())
                        {
                            //get all the field data in the result set
                            //try to populate all the export fields
                            dataRecord = new EcommerceStandardsDocuments.ESDRecordCustomerAccount();

                            // Each field is copied only when the export map names it and the
                            // column is not DBNull. An unmapped or null field keeps the record's
                            // default value.
                            if ((dataMappingCustomer.exportFieldMap.ContainsKey("keyCustomerAccountID")) && (dbResultSet[dataMappingCustomer.getDataMappingFieldAlias("keyCustomerAccountID")] != DBNull.Value))
                            {
                                // Trimmed text. A numeric source ID is stored in its ToString
                                // form.
                                dataRecord.keyCustomerAccountID = dbResultSet[dataMappingCustomer.getDataMappingFieldAlias("keyCustomerAccountID")].ToString().Trim();
                            }
                            // customerAccountCode must be read before the character check below,
                            // which inspects it.
                            if ((dataMappingCustomer.exportFieldMap.ContainsKey("customerAccountCode")) && (dbResultSet[dataMappingCustomer.getDataMappingFieldAlias("customerAccountCode")] != DBNull.Value))
                            {
                                dataRecord.customerAccountCode = dbResultSet[dataMappingCustomer.getDataMappingFieldAlias("customerAccountCode")].ToString().Trim();
                            }


                            //run a simple regex to check for any dodgy characters in the string
                            Regex regex = new Regex(@"[\<\>\$&'\""\\\[\]]+");

                            //check the dodgy character regex against the customerCodeAlpha, if the customer code fails the filter then don't pass it to api so server logs don't fill with 500 errors
                            if ((dataRecord.customerAccountCode == null) || (regex.Match(dataRecord.customerAccountCode).Success == true))
                            {
                                // A null code, or one holding any of < > $ & ' " \ [ ], skips the
                                // account: for example "AB&C" is skipped while "AB-C" continues.
                                // The record is never added, so the other fields are not read for
                                // it.
                                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to export customer account " + dataRecord.customerAccountCode + " since it has illegal characters in its ID.", "The Customer Account Code must not contain the characters <>$&'\"[]. Account record has been skipped.", MessageLogEvent.WARNING);
                            }
                            else
                            {


                                // From here on, fields are read only for accounts whose code
                                // passed the check.
                                if ((dataMappingCustomer.exportFieldMap.ContainsKey("keyPriceLevelID")) && (dbResultSet[dataMappingCustomer.getDataMappingFieldAlias("keyPriceLevelID")] != DBNull.Value))
                                {
                                    dataRecord.keyPriceLevelID = dbResultSet[dataMappingCustomer.getDataMappingFieldAlias("keyPriceLevelID")].ToString().Trim();
                                }
                                if ((dataMappingCustomer.exportFieldMap.ContainsKey("accountName")) && (dbResultSet[dataMappingCustomer.getDataMappingFieldAlias("accountName")] != DBNull.Value))
                                {
                                    dataRecord.accountName = dbResultSet[dataMappingCustomer.getDataMappingFieldAlias("accountName")].ToString().Trim();
                                }
                                if ((dataMappingCustomer.exportFieldMap.ContainsKey("contactName")) && (dbResultSet[dataMappingCustomer.getDataMappingFieldAlias("contactName")] != DBNull.Value))
                                {
                                    dataRecord.contactName = dbResultSet[dataMappingCustomer.getDataMappingFieldAlias("contactName")].ToString().Trim();
                                }
                                if ((dataMappingCustomer.exportFieldMap.ContainsKey("orgName")) && (dbResultSet[dataMappingCustomer.getDataMappingFieldAlias("orgName")] != DBNull.Value))
                                {
                                    dataRecord.orgName = dbResultSet[dataMappingCustomer.getDataMappingFieldAlias("orgName")].ToString().Trim();
                                }

                                // The whole column becomes a one-element array. A value such as
                                // "A1,B2" is not split, so it stays a single entry.
                                if ((dataMappingCustomer.exportFieldMap.ContainsKey("authorityNumbers")) && (dbResultSet[dataMappingCustomer.getDataMappingFieldAlias("authorityNumbers")] != DBNull.Value))
                                {
                                    dataRecord.authorityNumbers = new string[] { dbResultSet[dataMappingCustomer.getDataMappingFieldAlias("authorityNumbers")].ToString().Trim() };
                                }

                                // The email text is only trimmed. Its format is not checked.
                                if ((dataMappingCustomer.exportFieldMap.ContainsKey("email")) && (dbResultSet[dataMappingCustomer.getDataMappingFieldAlias("email")] != DBNull.Value))
                                {
                                    dataRecord.email = dbResultSet[dataMappingCustomer.getDataMappingFieldAlias("email")].ToString().Trim();
                                }
                                if ((dataMappingCustomer.exportFieldMap.ContainsKey("phone")) && (dbResultSet[dataMappingCustomer.getDataMappingFieldAlias("phone")] != DBNull.Value))
                                {
                                    dataRecord.phone = dbResultSet[dataMappingCustomer.getDataMappingFieldAlias("phone")].ToString().Trim();
                                }
                                // Stored as trimmed text, with no check against a fixed list.
                                if ((dataMappingCustomer.exportFieldMap.ContainsKey("accountClass")) && (dbResultSet[dataMappingCustomer.getDataMappingFieldAlias("accountClass")] != DBNull.Value))
                                {
                                    dataRecord.accountClass = dbResultSet[dataMappingCustomer.getDataMappingFieldAlias("accountClass")].ToString().Trim();
                                }
                                // The raw text is kept here, and the same text is split into
                                // keyPaymentTypeIDs further down.
                                if ((dataMappingCustomer.exportFieldMap.ContainsKey("paymentTypes")) && (dbResultSet[dataMappingCustomer.getDataMappingFieldAlias("paymentTypes")] != DBNull.Value))
                                {
                                    dataRecord.paymentTypes = dbResultSet[dataMappingCustomer.getDataMappingFieldAlias("paymentTypes")].ToString().Trim();
                                }
                                if ((dataMappingCustomer.exportFieldMap.ContainsKey("keySalesRepID")) && (dbResultSet[dataMappingCustomer.getDataMappingFieldAlias("keySalesRepID")] != DBNull.Value))
                                {
                                    dataRecord.keySalesRepID = dbResultSet[dataMappingCustomer.getDataMappingFieldAlias("keySalesRepID")].ToString().Trim();
                                }
                                if ((dataMappingCustomer.exportFieldMap.ContainsKey("territory")) && (dbResultSet[dataMappingCustomer.getDataMappingFieldAlias("territory")] != DBNull.Value))
                                {
                                    dataRecord.territory = dbResultSet[dataMappingCustomer.getDataMappingFieldAlias("territory")].ToString().Trim();
                                }

                                // Convert.ToDecimal throws FormatException on non-numeric text,
                                // which lands in the inner catch and fails the whole export rather
                                // than just this row.
                                if ((dataMappingCustomer.exportFieldMap.ContainsKey("discount")) && (dbResultSet[dataMappingCustomer.getDataMappingFieldAlias("discount")] != DBNull.Value))
                                {
                                    dataRecord.discount = Convert.ToDecimal(dbResultSet[dataMappingCustomer.getDataMappingFieldAlias("discount")]);
                                }
                                else
                                {
                                    // Discount falls back to 0 when unmapped or null, whereas
                                    // balance and limit below are left at the record's default in
                                    // that case.
                                    dataRecord.discount = 0;
                                }

                                if ((dataMappingCustomer.exportFieldMap.ContainsKey("shippingMethod")) && (dbResultSet[dataMappingCustomer.getDataMappingFieldAlias("shippingMethod")] != DBNull.Value))
                                {
                                    dataRecord.shippingMethod = dbResultSet[dataMappingCustomer.getDataMappingFieldAlias("shippingMethod")].ToString().Trim();
                                }
                                if ((dataMappingCustomer.exportFieldMap.ContainsKey("isOnHold")) && (dbResultSet[dataMappingCustomer.getDataMappingFieldAlias("isOnHold")] != DBNull.Value))
                                {
                                    dataRecord.isOnHold = dbResultSet[dataMappingCustomer.getDataMappingFieldAlias("isOnHold")].ToString().Trim();
                                }
                                if ((dataMappingCustomer.exportFieldMap.ContainsKey("onHoldAction")) && (dbResultSet[dataMappingCustomer.getDataMappingFieldAlias("onHoldAction")] != DBNull.Value))
                                {
                                    dataRecord.onHoldAction = dbResultSet[dataMappingCustomer.getDataMappingFieldAlias("onHoldAction")].ToString().Trim();
                                }
                                if ((dataMappingCustomer.exportFieldMap.ContainsKey("outTermsAction")) && (dbResultSet[dataMappingCustomer.getDataMappingFieldAlias("outTermsAction")] != DBNull.Value))
                                {
                                    dataRecord.outTermsAction = dbResultSet[dataMappingCustomer.getDataMappingFieldAlias("outTermsAction")].ToString().Trim();
                                }
                                if ((dataMappingCustomer.exportFieldMap.ContainsKey("outCreditAction")) && (dbResultSet[dataMappingCustomer.getDataMappingFieldAlias("outCreditAction")] != DBNull.Value))
                                {
                                    dataRecord.outCreditAction = dbResultSet[dataMappingCustomer.getDataMappingFieldAlias("outCreditAction")].ToString().Trim();
                                }

                                // Same conversion rules as discount, but with no explicit fallback
                                // value.
                                if ((dataMappingCustomer.exportFieldMap.ContainsKey("balance")) && (dbResultSet[dataMappingCustomer.getDataMappingFieldAlias("balance")] != DBNull.Value))
                                {
                                    dataRecord.balance = Convert.ToDecimal(dbResultSet[dataMappingCustomer.getDataMappingFieldAlias("balance")]);
                                }
                                // Same conversion rules as balance.
                                if ((dataMappingCustomer.exportFieldMap.ContainsKey("limit")) && (dbResultSet[dataMappingCustomer.getDataMappingFieldAlias("limit")] != DBNull.Value))
                                {
                                    dataRecord.limit = Convert.ToDecimal(dbResultSet[dataMappingCustomer.getDataMappingFieldAlias("limit")]);
                                }

                                // termsType is the only field upper-cased before it is checked, so
                                // lower-case source text can still match the upper-cased
                                // constants.
                                if ((dataMappingCustomer.exportFieldMap.ContainsKey("termsType")) && (dbResultSet[dataMappingCustomer.getDataMappingFieldAlias("termsType")] != DBNull.Value))
                                {
                                    // After trimming and upper-casing, the value is compared
                                    // against the five accepted term constants.
                                    dataRecord.termsType = dbResultSet[dataMappingCustomer.getDataMappingFieldAlias("termsType")].ToString().Trim().ToUpper();

                                    // An accepted value is kept as-is.
                                    if ((dataRecord.termsType == EcommerceStandardsDocuments.ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_CASH_ON_DELIVERY) ||
                                        (dataRecord.termsType == EcommerceStandardsDocuments.ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_DAY_OF_MONTH) ||
                                        (dataRecord.termsType == EcommerceStandardsDocuments.ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_DAY_OF_MONTH_AFTER_DAY_OF_MONTH) ||
                                        (dataRecord.termsType == EcommerceStandardsDocuments.ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_GIVEN_NO_DAYS) ||
                                        (dataRecord.termsType == EcommerceStandardsDocuments.ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_NO_DAYS_AFTER_END_OF_MONTH))
                                    {
                                        //value was okay, don't do anything with it
                                    }
                                    else
                                    {
                                        // Any value outside the five accepted constants becomes
                                        // ACCOUNT_PAYMENT_TERMS_NA. A null or unmapped column
                                        // skips this block and leaves termsType unset.
                                        dataRecord.termsType = EcommerceStandardsDocuments.ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_NA;
                                    }
                                }

                                //validate the export result values
                                if ((dataRecord.isOnHold != "Y") && (dataRecord.isOnHold != "N"))
                                    dataRecord.isOnHold = null;

                                // These checks, like the isOnHold check above, are case-sensitive
                                // on trimmed text. So "warn" or "y" become null, while an unmapped
                                // field is already null and stays null.
                                if ((dataRecord.onHoldAction != "OFF") && (dataRecord.onHoldAction != "BLOCK") && (dataRecord.onHoldAction != "WARN") && (dataRecord.onHoldAction != "WARNCC"))
                                    dataRecord.onHoldAction = null;

                                // Accepted values are OFF, BLOCK, WARN and WARNCC. Anything else
                                // is cleared to null.
                                if ((dataRecord.outTermsAction != "OFF") && (dataRecord.outTermsAction != "BLOCK") && (dataRecord.outTermsAction != "WARN") && (dataRecord.outTermsAction != "WARNCC"))
                                    dataRecord.outTermsAction = null;

                                // Same four accepted values as the on-hold and out-of-terms
                                // actions.
                                if ((dataRecord.outCreditAction != "OFF") && (dataRecord.outCreditAction != "BLOCK") && (dataRecord.outCreditAction != "WARN") && (dataRecord.outCreditAction != "WARNCC"))
                                    dataRecord.outCreditAction = null;


                                // The location list is split on commas without trimming the
                                // pieces. With the lookup holding W1 and W2, "W1,W3,W2" yields
                                // [W1, W2], but "W1, W2" yields only [W1] because " W2" has a
                                // leading space.
                                if ((dataMappingCustomer.exportFieldMap.ContainsKey("keyLocationIDs")) && (dbResultSet[dataMappingCustomer.getDataMappingFieldAlias("keyLocationIDs")] != DBNull.Value))
                                {
                                    // Only the whole string is trimmed here, not each piece after
                                    // the split.
                                    string[] warehouseArray = dbResultSet[dataMappingCustomer.getDataMappingFieldAlias("keyLocationIDs")].ToString().Trim().Split(',');

                                    // Keeps the source order of the matching IDs. Unknown IDs are
                                    // dropped silently.
                                    List<string> lwarehouseKeys = new List<string>();

                                    // Each piece is looked up in the warehouse dictionary built
                                    // earlier.
                                    for (int i = 0; i < warehouseArray.Length; i++)
                                    {
                                        //push the code to an array if it exists in the dictionary
                                        if (warehouseIDs.ContainsKey(warehouseArray[i]))
                                        {
                                            //add it into the array of str
                                            lwarehouseKeys.Add(warehouseIDs[warehouseArray[i]]);
                                        }
                                    }

                                    // An account whose listed IDs all miss the lookup gets an
                                    // empty array. An unmapped or null column leaves
                                    // keyLocationIDs unset.
                                    dataRecord.keyLocationIDs = lwarehouseKeys.ToArray();
                                }
                                // Splits on commas and drops empty pieces, so "CC,,EFT" gives
                                // ["CC", "EFT"]. The pieces are not trimmed.
                                if (!string.IsNullOrWhiteSpace(dataRecord.paymentTypes))
                                {
                                    dataRecord.keyPaymentTypeIDs = dataRecord.paymentTypes.Split(new string[] { ","}, StringSplitOptions.RemoveEmptyEntries);
                                }
                                else
                                {
                                    // A blank or missing payment type string gives an empty array
                                    // rather than null.
                                    dataRecord.keyPaymentTypeIDs = new string[0];
                                }
                                // Only accounts that passed the code check reach this point.
                                dataRecords.Add(dataRecord);

                            }

                        }

                        // Built from the full export field map, not from the fields that actually
                        // held data. configs is new per call, so the Add cannot collide with an
                        // existing key.
                        configs.Add("dataFields", generateColumnList(dataMappingCustomer.exportFieldMap));

                        // Reached only after every account row has been read without an exception.
                        dataObjectPass = true;

                        // The built query is logged as the detail text for diagnosis.
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "User account data obtained from " + CONNECTOR_INTERNAL_NAME + " data source.", dataMappingCustomer.builtDataQuery, MessageLogEvent.DEBUG);

                    }
                    catch (Exception e)
                    {
                        // Any exception while reading warehouses or accounts ends up here.
                        // dataObjectPass stays false, so every record read so far is discarded.
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain user account data from " + CONNECTOR_INTERNAL_NAME + " data source.", e.Message, MessageLogEvent.ERROR);

                        // Replaces the default unknown-error message with one pointing at the data
                        // source.
                        response.message = "An error occurred whilst trying to obtain user account data from " + CONNECTOR_EXTERNAL_NAME + ". Either " + CONNECTOR_EXTERNAL_NAME + "'s data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.";
                        // The status marks a processing failure, as opposed to a connection
                        // failure.
                        response.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }


                    // Runs after both the success path and the inner catch. An exception from
                    // Close is caught by the outer catch.
                    dbConnection.Close();

                }
                catch (Exception e)
                {
                    // Covers failures building the connection string, opening the connection and
                    // closing it.
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to " + CONNECTOR_INTERNAL_NAME + " datasource or close its connection.", e.Message, MessageLogEvent.ERROR);

                    // The message directs the user to review the connection credentials.
                    response.message = "The user accounts could not be retrived from " + CONNECTOR_EXTERNAL_NAME + " due to Accounting connector application being unable to connect to " + CONNECTOR_INTERNAL_NAME + ". Please review the credentials of " + CONNECTOR_INTERNAL_NAME + " within the Accounting Connector application.";
                    // The status marks a missing connection.
                    response.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }
            }
            else
            {
                //failed to generate query
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Export query was not generated.", "The generated export query was empty.", MessageLogEvent.ERROR);

                // Reached when the "useraccount" mapping is absent or its built query is empty.
                response.message = "The user accounts could not be retrives from " + CONNECTOR_EXTERNAL_NAME + " due to the Price Level Export not being configured correctly. Please review the Accounting Connector application's User Account export.";
                // The status marks a configuration error.
                response.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            //if all went well then return a success
            if (dataObjectPass == true)
            {
                //set the data in the response object
                ((EcommerceStandardsDocuments.ESDocumentCustomerAccount)response).dataRecords = dataRecords.ToArray();
                ((EcommerceStandardsDocuments.ESDocument)response).configs = configs;

                //values to let connector know it worked
                ((EcommerceStandardsDocuments.ESDocument)response).resultStatus = WebResultConstants.RESULT_SUCCESS;
                ((EcommerceStandardsDocuments.ESDocument)response).message = "Data successfully obtained.";
            }

            // Returns the error response unless dataObjectPass switched it to success above.
            return response;
        }

        /// <summary>
        /// Builds the account address document. Billing rows come first, followed by delivery rows
        /// when a delivery query is configured.
        /// </summary>
        public override EcommerceStandardsDocuments.ESDocumentCustomerAccountAddress getCustomerAccountAddresses()
        {
            // Logged at DEBUG level.
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get account addresses in " + CONNECTOR_INTERNAL_NAME + ".", "", MessageLogEvent.DEBUG);

            //initialise variables to prepare data for upload
            EcommerceStandardsDocuments.ESDocumentCustomerAccountAddress response = new EcommerceStandardsDocuments.ESDocumentCustomerAccountAddress(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain addresses from the accounting system. Please inform us of this issue.", new EcommerceStandardsDocuments.ESDRecordCustomerAccountAddress[0], null);

            // Holds both billing and delivery records in the order they were read.
            List<EcommerceStandardsDocuments.ESDRecordCustomerAccountAddress> dataRecords = new List<EcommerceStandardsDocuments.ESDRecordCustomerAccountAddress>();
            // A fresh record is created for each row.
            EcommerceStandardsDocuments.ESDRecordCustomerAccountAddress dataRecord = null;
            // Set after each successful pass and cleared on a failed pass. A delivery failure
            // therefore discards the billing rows as well.
            Boolean dataObjectPass = false; //a switch to verify that all went well before sending the request

            // Receives "dataFields" only on success.
            Dictionary<string, string> configs = new Dictionary<string, string>();

            // Holds the billing mapping's own dictionary object, not a copy, so delivery fields
            // merged into it also appear in that mapping's exportFieldMap.
            Dictionary<string, string[]> exportFieldMap = null;

            // This variable is reassigned to the delivery mapping on the second pass.
            AdaptorDataMapping dataMappingAccountBillingAddress = null;
            if (adaptorDataMappingList.ContainsKey("accountbillingaddress"))
            {
                dataMappingAccountBillingAddress = adaptorDataMappingList["accountbillingaddress"];
            }
            // Optional. Without it only the billing pass runs.
            AdaptorDataMapping dataMappingAccountDeliveryAddress = null;
            if (adaptorDataMappingList.ContainsKey("accountdeliveryaddress"))
            {
                dataMappingAccountDeliveryAddress = adaptorDataMappingList["accountdeliveryaddress"];
            }

            // Only the billing mapping and its query are required. The delivery mapping is checked
            // per pass.
            if ((dataMappingAccountBillingAddress != null) && (dataMappingAccountBillingAddress.builtDataQuery.Length > 0))
            {
                //try to connect to database and execute query
                try
                {
                    // Failures here are handled by the outer catch as a connection problem.
                    string connectionString = getDatabaseConnectionString(properties);

                    // One connection is shared by both passes.
                    OdbcConnection dbConnection = new OdbcConnection(connectionString);
                    // Starts with the billing query and is replaced for the delivery pass.
                    OdbcCommand dbCommand = new OdbcCommand(dataMappingAccountBillingAddress.builtDataQuery, dbConnection);

                    // Used as the isPrimary value when that column is unmapped or null: "Y" for
                    // billing rows, "N" for delivery rows.
                    string primaryIndicator = "Y";
                    // Taken from the billing mapping first, so when a field name exists in both
                    // maps the billing entry wins.
                    exportFieldMap = dataMappingAccountBillingAddress.exportFieldMap;

                    // An open failure goes to the outer catch.
                    dbConnection.Open();

                    // Pass 0 reads billing addresses and pass 1 reads delivery addresses.
                    for (int i = 0; i < 2; i++)
                    {

                        // The first pass uses the command and mapping prepared above as they are.
                        if (i == 1)
                        {
                            //if there is no delivery address query then skip the 2nd run
                            if ((dataMappingAccountDeliveryAddress != null) && (dataMappingAccountDeliveryAddress.builtDataQuery.Length > 0))
                            {
                                //setup command

                                dbCommand = new OdbcCommand(dataMappingAccountDeliveryAddress.builtDataQuery, dbConnection);
                                // Pointing this variable at the delivery mapping lets the same
                                // row-reading code, and the log messages that name the query,
                                // serve the second pass.
                                dataMappingAccountBillingAddress = dataMappingAccountDeliveryAddress;
                                // Delivery rows default to non-primary.
                                primaryIndicator = "N";

                                //add the other fields not required by the billing address
                                foreach (KeyValuePair<string, string[]> exportMapEntry in dataMappingAccountDeliveryAddress.exportFieldMap)
                                {
                                    // Only field names missing from the billing map are added, so
                                    // the merged map keeps billing entries for any shared keys.
                                    if (!exportFieldMap.ContainsKey(exportMapEntry.Key))
                                    {
                                        // Mutates the dictionary shared with the billing mapping,
                                        // as noted where exportFieldMap is declared.
                                        exportFieldMap.Add(exportMapEntry.Key, exportMapEntry.Value);
                                    }
                                }
                            }
                            else
                            {
                                //exit from the for loop
                                break;
                            }
                        }

                        //try to execute query
                        try
                        {
                            //get all results from the result set
                            OdbcDataReader dbResultSet = dbCommand.ExecuteReader();


                            //read all the results from the executed query
                            while (dbResultSet.Read())
                            {

                                //get all the field data in the result set
                                //try to populate all the export fields

                                dataRecord = new EcommerceStandardsDocuments.ESDRecordCustomerAccountAddress();

                                //CustomerAccount
                                if ((dataMappingAccountBillingAddress.exportFieldMap.ContainsKey("keyAddressID")) && (dataMappingAccountBillingAddress.exportFieldMap.ContainsKey("keyCustomerAccountID")))
                                {
                                    // Both keyAddressID and keyCustomerAccountID must be mapped,
                                    // or every row of that pass is skipped. These two columns are
                                    // not null-checked, and a DBNull value converts to an empty
                                    // string.
                                    dataRecord.keyAddressID = dbResultSet[dataMappingAccountBillingAddress.getDataMappingFieldAlias("keyAddressID")].ToString().Trim();
                                    // Pairs the address with its account.
                                    dataRecord.keyCustomerAccountID = dbResultSet[dataMappingAccountBillingAddress.getDataMappingFieldAlias("keyCustomerAccountID")].ToString().Trim();

                                    // Optional fields follow the same rule as for accounts: copied
                                    // only when mapped and non-null, then trimmed.
                                    if ((dataMappingAccountBillingAddress.exportFieldMap.ContainsKey("description")) && (dbResultSet[dataMappingAccountBillingAddress.getDataMappingFieldAlias("description")] != DBNull.Value))
                                    {
                                        // Text only. No other validation is applied.
                                        dataRecord.description = dbResultSet[dataMappingAccountBillingAddress.getDataMappingFieldAlias("description")].ToString().Trim();
                                    }

                                    //AddressData
                                    if ((dataMappingAccountBillingAddress.exportFieldMap.ContainsKey("orgName")) && (dbResultSet[dataMappingAccountBillingAddress.getDataMappingFieldAlias("orgName")] != DBNull.Value))
                                    {
                                        // Set only when the organisation column is mapped and
                                        // non-null.
                                        dataRecord.orgName = dbResultSet[dataMappingAccountBillingAddress.getDataMappingFieldAlias("orgName")].ToString().Trim();
                                    }
                                    if ((dataMappingAccountBillingAddress.exportFieldMap.ContainsKey("contact")) && (dbResultSet[dataMappingAccountBillingAddress.getDataMappingFieldAlias("contact")] != DBNull.Value))
                                    {
                                        dataRecord.contact = dbResultSet[dataMappingAccountBillingAddress.getDataMappingFieldAlias("contact")].ToString().Trim();
                                    }
                                    if ((dataMappingAccountBillingAddress.exportFieldMap.ContainsKey("phone")) && (dbResultSet[dataMappingAccountBillingAddress.getDataMappingFieldAlias("phone")] != DBNull.Value))
                                    {
                                        dataRecord.phone = dbResultSet[dataMappingAccountBillingAddress.getDataMappingFieldAlias("phone")].ToString().Trim();
                                    }
                                    if ((dataMappingAccountBillingAddress.exportFieldMap.ContainsKey("fax")) && (dbResultSet[dataMappingAccountBillingAddress.getDataMappingFieldAlias("fax")] != DBNull.Value))
                                    {
                                        dataRecord.fax = dbResultSet[dataMappingAccountBillingAddress.getDataMappingFieldAlias("fax")].ToString().Trim();
                                    }
                                    // The address lines are copied independently, so a missing
                                    // line leaves a gap rather than shifting the later lines up.
                                    if ((dataMappingAccountBillingAddress.exportFieldMap.ContainsKey("address1")) && (dbResultSet[dataMappingAccountBillingAddress.getDataMappingFieldAlias("address1")] != DBNull.Value))
                                    {
                                        dataRecord.address1 = dbResultSet[dataMappingAccountBillingAddress.getDataMappingFieldAlias("address1")].ToString().Trim();
                                    }
                                    if ((dataMappingAccountBillingAddress.exportFieldMap.ContainsKey("address2")) && (dbResultSet[dataMappingAccountBillingAddress.getDataMappingFieldAlias("address2")] != DBNull.Value))
                                    {
                                        dataRecord.address2 = dbResultSet[dataMappingAccountBillingAddress.getDataMappingFieldAlias("address2")].ToString().Trim();
                                    }
                                    if ((dataMappingAccountBillingAddress.exportFieldMap.ContainsKey("address3")) && (dbResultSet[dataMappingAccountBillingAddress.getDataMappingFieldAlias("address3")] != DBNull.Value))
                                    {
                                        dataRecord.address3 = dbResultSet[dataMappingAccountBillingAddress.getDataMappingFieldAlias("address3")].ToString().Trim();
                                    }
                                    if ((dataMappingAccountBillingAddress.exportFieldMap.ContainsKey("region")) && (dbResultSet[dataMappingAccountBillingAddress.getDataMappingFieldAlias("region")] != DBNull.Value))
                                    {
                                        dataRecord.region = dbResultSet[dataMappingAccountBillingAddress.getDataMappingFieldAlias("region")].ToString().Trim();
                                    }
                                    // The country text is kept as read, with no code lookup.
                                    if ((dataMappingAccountBillingAddress.exportFieldMap.ContainsKey("country")) && (dbResultSet[dataMappingAccountBillingAddress.getDataMappingFieldAlias("country")] != DBNull.Value))
                                    {
                                        dataRecord.country = dbResultSet[dataMappingAccountBillingAddress.getDataMappingFieldAlias("country")].ToString().Trim();
                                    }
                                    if ((dataMappingAccountBillingAddress.exportFieldMap.ContainsKey("postcode")) && (dbResultSet[dataMappingAccountBillingAddress.getDataMappingFieldAlias("postcode")] != DBNull.Value))
                                    {
                                        dataRecord.postcode = dbResultSet[dataMappingAccountBillingAddress.getDataMappingFieldAlias("postcode")].ToString().Trim();
                                    }
                                    // Stored as trimmed text.
                                    if ((dataMappingAccountBillingAddress.exportFieldMap.ContainsKey("freightCode")) && (dbResultSet[dataMappingAccountBillingAddress.getDataMappingFieldAlias("freightCode")] != DBNull.Value))
                                    {
                                        dataRecord.freightCode = dbResultSet[dataMappingAccountBillingAddress.getDataMappingFieldAlias("freightCode")].ToString().Trim();
                                    }

                                    // A mapped, non-null isPrimary column overrides the per-pass
                                    // default. Its text is not checked against "Y" or "N".
                                    if ((dataMappingAccountBillingAddress.exportFieldMap.ContainsKey("isPrimary")) && (dbResultSet[dataMappingAccountBillingAddress.getDataMappingFieldAlias("isPrimary")] != DBNull.Value))
                                    {
                                        dataRecord.isPrimary = dbResultSet[dataMappingAccountBillingAddress.getDataMappingFieldAlias("isPrimary")].ToString().Trim();
                                    }
                                    else
                                    {
                                        // For example, a delivery row with no isPrimary column
                                        // gets "N".
                                        dataRecord.isPrimary = primaryIndicator;
                                    }

                                    // Added only when both ID fields are mapped.
                                    dataRecords.Add(dataRecord);
                                }
                            }

                            // Closed before the next pass runs its reader on the same connection.
                            dbResultSet.Close();
                            // Marks this pass as successful. A later failing pass resets the flag.
                            dataObjectPass = true;

                            // After the reassignment, the logged query names the pass that just
                            // finished.
                            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Account Address data obtained from " + CONNECTOR_EXTERNAL_NAME + " data source.", dataMappingAccountBillingAddress.builtDataQuery, MessageLogEvent.DEBUG);

                        }
                        catch (Exception e)
                        {
                            // The logged detail includes the failing pass's query.
                            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain Account Addresses data from " + CONNECTOR_INTERNAL_NAME + " data source.", e.Message + " Query: " + dataMappingAccountBillingAddress.builtDataQuery, MessageLogEvent.ERROR);

                            // Same user-facing wording for either pass.
                            response.message = "An error occurred whilst trying to obtain Account Addresses data from " + CONNECTOR_EXTERNAL_NAME + ". Either " + CONNECTOR_EXTERNAL_NAME + "'s data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.";
                            // The status marks a processing failure.
                            response.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;

                            // Clears success from an earlier pass so that no partial address list
                            // is returned.
                            dataObjectPass = false;
                            // Stops the loop, so a failed billing pass never runs the delivery
                            // query.
                            break;
                        }

                    }



                    // Also reached after an inner failure. An exception from Close goes to the
                    // outer catch.
                    dbConnection.Close();

                }
                catch (Exception e)
                {
                    // Covers failures building the connection string, opening the connection and
                    // closing it.
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to " + CONNECTOR_EXTERNAL_NAME + " datasource or close its connection.", e.Message, MessageLogEvent.ERROR);

                    // The message asks the user to check the connection credentials.
                    response.message = "The Account Addresses could not be retrived from " + CONNECTOR_EXTERNAL_NAME + " due to Accounting connector application being unable to connect to " + CONNECTOR_EXTERNAL_NAME + ". Please review the credentials of " + CONNECTOR_EXTERNAL_NAME + " within the Accounting Connector application.";
                    // The status marks a missing connection.
                    response.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }

            }
            else
            {
                //failed to generate query
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Export query was not generated.", "The generated export query was empty.", MessageLogEvent.ERROR);

                // Reached when the billing mapping is absent or its query is empty. The delivery
                // mapping alone is not enough.
                response.message = "The Account Addresses could not be retrives from " + CONNECTOR_EXTERNAL_NAME + " due to the Account Addresses Export not being configured correctly. Please review the Accounting Connector application's Account Address export.";
                // The status marks a configuration error.
                response.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            //everything completed so send data back to sender
            if (dataObjectPass == true)
            {
                //set the data in the response object
                configs.Add("dataFields", generateColumnList(exportFieldMap));

                ((EcommerceStandardsDocuments.ESDocumentCustomerAccountAddress)response).dataRecords = dataRecords.ToArray();
                ((EcommerceStandardsDocuments.ESDocument)response).configs = configs;

                //values to let connector know it worked
                ((EcommerceStandardsDocuments.ESDocument)response).resultStatus = WebResultConstants.RESULT_SUCCESS;
                ((EcommerceStandardsDocuments.ESDocument)response).message = "Data successfully obtained.";
            }

            // An error response here still carries the empty record array passed to its
            // constructor.
            return response;
        }

        /// <summary>
        /// Reads no data. The first response is replaced at once, so only the one with "Adaptor
        /// does not support exporting data." is returned, with RESULT_ERROR_UNKNOWN status and no
        /// records.
        /// </summary>
        public override EcommerceStandardsDocuments.ESDocumentCustomerAccountContact getCustomerAccountContacts()
        {
            // Overwritten immediately by the next statement.
            EcommerceStandardsDocuments.ESDocumentCustomerAccountContact response = new EcommerceStandardsDocuments.ESDocumentCustomerAccountContact(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account Contact", 5, ""), new EcommerceStandardsDocuments.ESDRecordContact[0], null);

            // This is the value the method returns.
            response = new EcommerceStandardsDocuments.ESDocumentCustomerAccountContact(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account Contact", 1, "Adaptor does not support exporting data."), new EcommerceStandardsDocuments.ESDRecordContact[0], null);

            return response;
        }

        /// <summary>
        /// Reads no data. It returns RESULT_ERROR_UNKNOWN, the "not supported" message and an empty
        /// record array.
        /// </summary>
        public override EcommerceStandardsDocuments.ESDocumentSupplierAccountContact getSupplierAccountContacts()
        {
            // Replaced immediately by the next assignment.
            EcommerceStandardsDocuments.ESDocumentSupplierAccountContact response = new EcommerceStandardsDocuments.ESDocumentSupplierAccountContact(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Contacts", 5, ""), new EcommerceStandardsDocuments.ESDRecordContact[0], null);

            // This is the value the method returns.
            response = new EcommerceStandardsDocuments.ESDocumentSupplierAccountContact(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Contacts", 1, "Adaptor does not support exporting data."), new EcommerceStandardsDocuments.ESDRecordContact[0], null);

            return response;
        }

        /// <summary>
        /// Reads no data. Like the other contact exports, it returns only the second response
        /// built.
        /// </summary>
        public override EcommerceStandardsDocuments.ESDocumentLocationContact getLocationContacts()
        {
            // Replaced immediately by the next assignment.
            EcommerceStandardsDocuments.ESDocumentLocationContact response = new EcommerceStandardsDocuments.ESDocumentLocationContact(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Location Contacts", 5, ""), new EcommerceStandardsDocuments.ESDRecordContact[0], null);

            // This is the value the method returns.
            response = new EcommerceStandardsDocuments.ESDocumentLocationContact(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Location Contacts", 1, "Adaptor does not support exporting data."), new EcommerceStandardsDocuments.ESDRecordContact[0], null);

            // Always carries an error status and zero records.
            return response;
        }

    }
}
