/*
 * Exports customer accounts and customer account addresses from an ODBC data source named by the
 * "DataSourceName" adaptor property, driven by data mappings that supply a prebuilt query and a
 * map of export fields to column aliases. Each export opens one connection, reads every row,
 * copies the mapped columns into standard document records and coerces some values into allowed
 * sets. The returned document starts as an unknown error and becomes a success only when reading
 * finished without an exception. The account export first loads a warehouse code lookup on the
 * same connection, then uses it to turn each account's comma-separated warehouse codes into
 * location IDs. The three contact exports return an unsupported result without touching the data
 * source.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using ConnectorLibrary;
using EcommerceStandardsDocuments;
using System.Data.Odbc;
using System.Text.RegularExpressions;

namespace AdaptorMYOBPrem195{
    public partial class AdaptorMYOBPrem195 : Adaptor {
        #region Export Methods

        /// <summary>
        /// Builds the account document along one of four paths: a missing mapping or empty query
        /// gives a configuration error, a failure while building the connection string, opening or
        /// closing the connection gives a connection error, a failure while reading gives a
        /// processing error, and a full read gives success with the records and the "dataFields"
        /// config attached.
        /// </summary>
        public override ESDocumentCustomerAccount getCustomerAccounts() {
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get user accounts in " + CONNECTOR_INTERNAL_NAME + ".", "", MessageLogEvent.DEBUG);

            //Add default result
            ESDocumentCustomerAccount result = new ESDocumentCustomerAccount(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain user accounts from the accounting system. Please inform us of this issue.", null, null);
            List<ESDRecordCustomerAccount> dataRecords = new List<ESDRecordCustomerAccount>();
            // Reused across rows, but a new instance is assigned at the top of each loop pass, so
            // no values carry from one row to the next.
            ESDRecordCustomerAccount dataRecord = null;
            // Becomes true only after the whole reader loop and the configs entry succeed, and it
            // alone decides whether the success block at the end runs.
            bool noerrors = false;
            Dictionary<string, string> configs = new Dictionary<string, string>();
            
            // Maps a trimmed warehouse code to its trimmed accounting warehouse ID, and is filled
            // before any account row is read so the location translation below can use it.
            Dictionary<string, string> whseIDs = new Dictionary<string, string>();

            //Data Mapping
            AdaptorDataMapping dmUserAccount = null;
            // A mapping missing from adaptorDataMappingList leaves its variable null, and a null
            // account mapping sends the method to the configuration error branch.
            if (adaptorDataMappingList.ContainsKey("useraccount")) { dmUserAccount = adaptorDataMappingList["useraccount"]; }
            AdaptorDataMapping dmWarehouse = null;
            // The warehouse mapping is optional; without it whseIDs stays empty and any mapped
            // warehouseCodes column yields an empty keyLocationIDs array.
            if (adaptorDataMappingList.ContainsKey("warehouse")) { dmWarehouse = adaptorDataMappingList["warehouse"]; }


            // A null mapping and an empty query are treated the same, and neither path opens a
            // connection.
            if (dmUserAccount != null && dmUserAccount.builtDataQuery.Length > 0) {
                try {
                    string connectionString = "dsn=" + properties.getAdaptorProperty("DataSourceName") + ";SUPPRESS_WARNINGS=true;";

                    OdbcConnection connection = new OdbcConnection(connectionString);
                    OdbcCommand oCommand = new OdbcCommand(dmUserAccount.builtDataQuery, connection);

                    // Open sits inside the outer try, so a bad DSN or unreachable source is caught
                    // there and reported as a missing connection instead of a processing error.
                    connection.Open();
                    //Declared within the Try/Catch to ensure connection.Close() occurs.
                    try {
                        // The lookup runs only when accountingWarehouseID is in the warehouse
                        // mapping's export field map, and it must finish before the account reader
                        // starts because every account row reads from whseIDs.
                        if (dmWarehouse != null && dmWarehouse.builtDataQuery.Length > 0 && dmWarehouse.exportFieldMap.ContainsKey("accountingWarehouseID")) {
                            OdbcCommand oCommWarehouse = new OdbcCommand(dmWarehouse.builtDataQuery, connection);
                            OdbcDataReader tempOReader = oCommWarehouse.ExecuteReader();

                            while (tempOReader.Read()) {
                                // A warehouse row is ignored when either its ID or its code column
                                // is NULL, so such warehouses can never be matched by an account.
                                if (tempOReader[dmWarehouse.getDataMappingFieldAlias("accountingWarehouseID")] != DBNull.Value && tempOReader[dmWarehouse.getDataMappingFieldAlias("warehouseCode")] != DBNull.Value) {
                                    string wAccountingID = tempOReader[dmWarehouse.getDataMappingFieldAlias("accountingWarehouseID")].ToString().Trim();
                                    string wCode = tempOReader[dmWarehouse.getDataMappingFieldAlias("warehouseCode")].ToString().Trim();

                                    // A repeated code overwrites the earlier entry, so the last
                                    // row wins; rows ("MAIN","1") then ("MAIN","3") leave MAIN
                                    // mapped to "3".
                                    if (whseIDs.ContainsKey(wCode)) {
                                        whseIDs[wCode] = wAccountingID; 
                                    } else {
                                        whseIDs.Add(wCode, wAccountingID);
                                    }
                                }
                            }
                        }

                        OdbcDataReader dr = oCommand.ExecuteReader();

                        while (dr.Read()) {
                            // Any field not present in the export field map keeps the record's
                            // default value.
                            dataRecord = new ESDRecordCustomerAccount();
                            
                            // The account ID uses the class constant also used as the sales order
                            // customer ID key, so the mapping must name that exact field for the
                            // ID to be exported.
                            if (dmUserAccount.exportFieldMap.ContainsKey(AdaptorMYOBPrem195.SALES_ORDER_CUSTOMER_ID_FIELD_KEY_CUSTOMER_ACCOUNT_ID)) {
                                dataRecord.keyCustomerAccountID = dr[dmUserAccount.getDataMappingFieldAlias(AdaptorMYOBPrem195.SALES_ORDER_CUSTOMER_ID_FIELD_KEY_CUSTOMER_ACCOUNT_ID)].ToString().Trim();
                            }

                            if (dmUserAccount.exportFieldMap.ContainsKey("customerAccountCode")) {
                                dataRecord.customerAccountCode = dr[dmUserAccount.getDataMappingFieldAlias("customerAccountCode")].ToString().Trim();
                            }
                            
                            // The class matches one or more of the characters < > $ & ' " \ [ ],
                            // so any account code containing at least one of them fails the check
                            // below.
                            Regex regAccountCode = new Regex("[\\<\\>\\$&'\\\"\\\\\\[\\]]+");
                            // A null code, as when customerAccountCode is not mapped, also skips
                            // the row; a skipped row is logged, never added, and none of its later
                            // columns are read, so "AB&C" is dropped while "ABC" continues.
                            if (dataRecord.customerAccountCode == null || regAccountCode.Match(dataRecord.customerAccountCode).Success) {
                                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to export customer account " + dataRecord.customerAccountCode + " since it has illegal characters in its account code.", "The account code must not contain the characters <>$&'\"[]. Account record has been skipped.", MessageLogEvent.ERROR);
                                continue;
                            }

                            // String fields use ToString().Trim() with no NULL check, and DBNull
                            // converts to an empty string, so a NULL column is exported as ""
                            // rather than left null.
                            if (dmUserAccount.exportFieldMap.ContainsKey("keyPriceLevelID")) {
                                dataRecord.keyPriceLevelID = dr[dmUserAccount.getDataMappingFieldAlias("keyPriceLevelID")].ToString().Trim();
                            }

                            if (dmUserAccount.exportFieldMap.ContainsKey("accountName")) {
                                dataRecord.accountName = dr[dmUserAccount.getDataMappingFieldAlias("accountName")].ToString().Trim();
                            }

                            if (dmUserAccount.exportFieldMap.ContainsKey("contactName")) {
                                dataRecord.contactName = dr[dmUserAccount.getDataMappingFieldAlias("contactName")].ToString().Trim();
                            }

                            if (dmUserAccount.exportFieldMap.ContainsKey("orgName")) {
                                dataRecord.orgName = dr[dmUserAccount.getDataMappingFieldAlias("orgName")].ToString().Trim();
                            }

                            // The column becomes a one-element array without splitting, so
                            // "123,456" is exported as a single entry.
                            if (dmUserAccount.exportFieldMap.ContainsKey("authorityNumbers")) {
                                dataRecord.authorityNumbers = new string[]{ 
                                    dr[dmUserAccount.getDataMappingFieldAlias("authorityNumbers")].ToString().Trim()
                                };
                            }

                            if (dmUserAccount.exportFieldMap.ContainsKey("email")) {
                                dataRecord.email = dr[dmUserAccount.getDataMappingFieldAlias("email")].ToString().Trim();
                            }

                            if (dmUserAccount.exportFieldMap.ContainsKey("phone")) {
                                dataRecord.phone = dr[dmUserAccount.getDataMappingFieldAlias("phone")].ToString().Trim();
                            }

                            if (dmUserAccount.exportFieldMap.ContainsKey("accountClass")) {
                                dataRecord.accountClass = dr[dmUserAccount.getDataMappingFieldAlias("accountClass")].ToString().Trim();
                            }

                            if (dmUserAccount.exportFieldMap.ContainsKey("paymentTypes")) {
                                dataRecord.paymentTypes = dr[dmUserAccount.getDataMappingFieldAlias("paymentTypes")].ToString().Trim();
                            }

                            if (dmUserAccount.exportFieldMap.ContainsKey("keySalesRepID")) {
                                dataRecord.keySalesRepID = dr[dmUserAccount.getDataMappingFieldAlias("keySalesRepID")].ToString().Trim();
                            }

                            if (dmUserAccount.exportFieldMap.ContainsKey("territory")) {
                                dataRecord.territory = dr[dmUserAccount.getDataMappingFieldAlias("territory")].ToString().Trim();
                            }

                            // Discount is forced to 0 when unmapped or NULL; a value
                            // Convert.ToDecimal cannot convert throws, and the inner catch then
                            // turns the whole export into a processing error.
                            if (dmUserAccount.exportFieldMap.ContainsKey("discount") && dr[dmUserAccount.getDataMappingFieldAlias("discount")] != DBNull.Value) {
                                dataRecord.discount = Convert.ToDecimal(dr[dmUserAccount.getDataMappingFieldAlias("discount")]);
                            } else {
                                dataRecord.discount = 0;
                            }

                            if (dmUserAccount.exportFieldMap.ContainsKey("shippingMethod")) {
                                dataRecord.shippingMethod = dr[dmUserAccount.getDataMappingFieldAlias("shippingMethod")].ToString().Trim();
                            }

                            if (dmUserAccount.exportFieldMap.ContainsKey("isOnHold")) {
                                dataRecord.isOnHold = dr[dmUserAccount.getDataMappingFieldAlias("isOnHold")].ToString().Trim();
                            }

                            if (dmUserAccount.exportFieldMap.ContainsKey("onHoldAction")) {
                                dataRecord.onHoldAction = dr[dmUserAccount.getDataMappingFieldAlias("onHoldAction")].ToString().Trim();
                            }

                            if (dmUserAccount.exportFieldMap.ContainsKey("outTermsAction")) {
                                dataRecord.outTermsAction = dr[dmUserAccount.getDataMappingFieldAlias("outTermsAction")].ToString().Trim();
                            }

                            if (dmUserAccount.exportFieldMap.ContainsKey("outCreditAction")) {
                                dataRecord.outCreditAction = dr[dmUserAccount.getDataMappingFieldAlias("outCreditAction")].ToString().Trim();
                            }

                            // Unlike discount, balance has no fallback, so an unmapped or NULL
                            // balance keeps the record's default.
                            if (dmUserAccount.exportFieldMap.ContainsKey("balance") && dr[dmUserAccount.getDataMappingFieldAlias("balance")] != DBNull.Value) {
                                dataRecord.balance = Convert.ToDecimal(dr[dmUserAccount.getDataMappingFieldAlias("balance")]);
                            }

                            if (dmUserAccount.exportFieldMap.ContainsKey("limit") && dr[dmUserAccount.getDataMappingFieldAlias("limit")] != DBNull.Value) {
                                dataRecord.limit = Convert.ToDecimal(dr[dmUserAccount.getDataMappingFieldAlias("limit")]);
                            }

                            if (dmUserAccount.exportFieldMap.ContainsKey("termsType") && dr[dmUserAccount.getDataMappingFieldAlias("termsType")] != DBNull.Value) {
                                // The value is upper-cased before comparison, and anything not
                                // equal to one of the five payment terms constants becomes the NA
                                // constant; an unmapped or NULL terms column is not changed to NA.
                                dataRecord.termsType = dr[dmUserAccount.getDataMappingFieldAlias("termsType")].ToString().Trim().ToUpper();

                                if (!(dataRecord.termsType == ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_CASH_ON_DELIVERY ||
                                    dataRecord.termsType == ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_DAY_OF_MONTH ||
                                    dataRecord.termsType == ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_DAY_OF_MONTH_AFTER_DAY_OF_MONTH ||
                                    dataRecord.termsType == ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_GIVEN_NO_DAYS ||
                                    dataRecord.termsType == ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_NO_DAYS_AFTER_END_OF_MONTH)) { 
                                        dataRecord.termsType = ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_NA; 
                                }
                            }

                            //Data Typing, make sure the values we are using match the required Type value from our specifications
                            if (!(dataRecord.isOnHold == "Y" || dataRecord.isOnHold == "N")) {
                                // isOnHold must be exactly "Y" or "N" after trimming; "y", "", or
                                // an unmapped null all end as null.
                                dataRecord.isOnHold = null;
                            }
                            // Each action field is kept only as exactly OFF, BLOCK, WARN or WARNCC
                            // with no case folding, so "warn" or an empty string from a NULL
                            // column becomes null.
                            if (!(dataRecord.onHoldAction == "OFF" || dataRecord.onHoldAction == "BLOCK" || dataRecord.onHoldAction == "WARN" || dataRecord.onHoldAction == "WARNCC")) {
                                dataRecord.onHoldAction = null;
                            }
                            if (!(dataRecord.outTermsAction == "OFF" || dataRecord.outTermsAction == "BLOCK" || dataRecord.outTermsAction == "WARN" || dataRecord.outTermsAction == "WARNCC")) {
                                dataRecord.outTermsAction = null;
                            }
                            if (!(dataRecord.outCreditAction == "OFF" || dataRecord.outCreditAction == "BLOCK" || dataRecord.outCreditAction == "WARN" || dataRecord.outCreditAction == "WARNCC")) {
                                dataRecord.outCreditAction = null;
                            }


                            //Point of Sale Location ID Receival
                            if (dmUserAccount.exportFieldMap.ContainsKey("warehouseCodes")) {
                                // Entries are split on commas but not trimmed one by one, so
                                // "MAIN, EAST" gives " EAST", which never matches a trimmed lookup
                                // key.
                                string[] wcodes = dr[dmUserAccount.getDataMappingFieldAlias("warehouseCodes")].ToString().Trim().Split(',');
                                List < string> keyLocationIDList = new List<string>();
                                // Codes are translated in list order and unknown codes are dropped
                                // silently; with whseIDs {MAIN:"1", EAST:"2"}, "MAIN,XYZ,EAST"
                                // gives ["1","2"], and a code listed twice is added twice.
                                for (int i = 0; i < wcodes.Length; i++){
                                    if(whseIDs.ContainsKey(wcodes[i])){
                                        keyLocationIDList.Add(whseIDs[wcodes[i]]);
                                    }
                                }
                                // When warehouseCodes is not mapped this assignment is skipped and
                                // keyLocationIDs keeps its default.
                                dataRecord.keyLocationIDs = keyLocationIDList.ToArray();
                            }

                            //Payment Type Receival
                            if (!string.IsNullOrWhiteSpace(dataRecord.paymentTypes)){
                                // Empty pieces are removed but pieces are not trimmed, so "A,,B"
                                // gives ["A","B"] while "A, B" gives ["A"," B"]; a blank or
                                // unmapped paymentTypes gives an empty array.
                                dataRecord.keyPaymentTypeIDs = dataRecord.paymentTypes.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                            }else{
                                dataRecord.keyPaymentTypeIDs = new string[0];
                            }

                            // Only rows that passed the account code check reach this point.
                            dataRecords.Add(dataRecord);
                        }
                        // The column list is added once per call into a dictionary created for
                        // this call, so the Add cannot hit a duplicate key.
                        configs.Add("dataFields", this.generateColumnList(dmUserAccount.exportFieldMap));

                        // Set after the loop and configs so that any exception raised earlier
                        // leaves the flag false and the error status in place.
                        noerrors = true;

                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "User account data obtained from " + CONNECTOR_INTERNAL_NAME + " data source.", dmUserAccount.builtDataQuery, MessageLogEvent.DEBUG);
                    } catch (Exception e) {
                        // The exception is absorbed here rather than rethrown, so execution still
                        // reaches the Close call below and the connection is released.
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain user account data from " + CONNECTOR_INTERNAL_NAME + " data source.", e.Message, MessageLogEvent.ERROR);
                        result.message = "An error occurred whilst trying to obtain user account data from " + CONNECTOR_EXTERNAL_NAME + ". Either " + CONNECTOR_EXTERNAL_NAME + "'s data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.";
                        result.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }

                    connection.Close();
                } catch (Exception e) {
                    // Reached by failures in building the connection string, opening or closing;
                    // read errors are caught by the inner handler and never get here.
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to " + CONNECTOR_INTERNAL_NAME + " datasource or close its connection.", e.Message, MessageLogEvent.ERROR);
                    result.message = "The user accounts could not be retrived from " + CONNECTOR_EXTERNAL_NAME + " due to Accounting connector application being unable to connect to " + CONNECTOR_INTERNAL_NAME + ". Please review the credentials of " + CONNECTOR_INTERNAL_NAME + " within the Accounting Connector application.";
                    result.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }                
            } else {    
                // No query is run on this path, so the result keeps null records and no configs.
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Export query was not generated.", "The generated export query was empty.", MessageLogEvent.ERROR);
                result.message = "The user accounts could not be retrives from " + CONNECTOR_EXTERNAL_NAME + " due to the Price Level Export not being configured correctly. Please review the Accounting Connector application's User Account export.";
                result.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Records and configs are attached only on success; on any error dataRecords stays
            // null as passed to the constructor.
            if (noerrors) {
                result.dataRecords = dataRecords.ToArray();
                result.configs = configs;

                //Change to a success.
                result.resultStatus = WebResultConstants.RESULT_SUCCESS;
                result.message = "Data successfully obtained.";
            }

            return result;
        }

        /// <summary>
        /// Follows the same connect, read and flag pattern as the account export with one query,
        /// but the default result carries an empty records array, so a failed export returns an
        /// empty array instead of null.
        /// </summary>
        public override ESDocumentCustomerAccountAddress getCustomerAccountAddresses() {
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get account addresses in " + CONNECTOR_INTERNAL_NAME + ".", "", MessageLogEvent.DEBUG);

            //Add default result
            ESDocumentCustomerAccountAddress result = new ESDocumentCustomerAccountAddress(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain addresses from the accounting system. Please inform us of this issue.", new ESDRecordCustomerAccountAddress[0], null);
            List<ESDRecordCustomerAccountAddress> dataRecords = new List<ESDRecordCustomerAccountAddress>();
            ESDRecordCustomerAccountAddress dataRecord = null;
            bool noerrors = false;
            Dictionary<string, string> configs = new Dictionary<string, string>();
            // Assigned inside the try from the mapping's export field map and used only on the
            // success path, where that assignment has already run.
            Dictionary<string, string[]> configColumns = null;


            //Data Mapping
            AdaptorDataMapping dmAccountAddress = null;
            if (adaptorDataMappingList.ContainsKey("accountaddress")) { dmAccountAddress = adaptorDataMappingList["accountaddress"]; }


            if (dmAccountAddress != null && dmAccountAddress.builtDataQuery.Length > 0) {
                try {
                    string connectionString = "dsn=" + properties.getAdaptorProperty("DataSourceName") + ";SUPPRESS_WARNINGS=true;";

                    OdbcConnection connection = new OdbcConnection(connectionString);
                    OdbcCommand oCommand = new OdbcCommand(dmAccountAddress.builtDataQuery, connection);
                    // This default is never changed, so every row without a mapped isPrimary value
                    // is marked primary and therefore ends as a non-delivery address.
                    string isPrimary = "Y";
                    configColumns = dmAccountAddress.exportFieldMap;

                    connection.Open();
                    //Declared within the Try/Catch to ensure connection.Close() occurs.
                    try {
                        OdbcDataReader dr = oCommand.ExecuteReader();
                        while (dr.Read()) {
                            dataRecord = new ESDRecordCustomerAccountAddress();

                            // The check depends on the mapping, not the row, so if either key
                            // field is unmapped every row is read but none is added, and the
                            // export still succeeds with zero records.
                            if (dmAccountAddress.exportFieldMap.ContainsKey("keyAddressID") && dmAccountAddress.exportFieldMap.ContainsKey(AdaptorMYOBPrem195.SALES_ORDER_CUSTOMER_ID_FIELD_KEY_CUSTOMER_ACCOUNT_ID)) {
                                dataRecord.keyAddressID = dr[dmAccountAddress.getDataMappingFieldAlias("keyAddressID")].ToString().Trim();
                                dataRecord.keyCustomerAccountID = dr[dmAccountAddress.getDataMappingFieldAlias(AdaptorMYOBPrem195.SALES_ORDER_CUSTOMER_ID_FIELD_KEY_CUSTOMER_ACCOUNT_ID)].ToString().Trim();
                                // Delivery starts as "Y", may be replaced by a mapped isDelivery
                                // column, and is then forced to "N" for primary addresses.
                                dataRecord.isDelivery = "Y";


                                // Unlike the account export, each field here checks for DBNull
                                // first, so a NULL column leaves the property at its default
                                // rather than setting "".
                                if (dmAccountAddress.exportFieldMap.ContainsKey("description") && dr[dmAccountAddress.getDataMappingFieldAlias("description")] != DBNull.Value) {
                                    dataRecord.description = dr[dmAccountAddress.getDataMappingFieldAlias("description")].ToString().Trim();
                                }

                                if (dmAccountAddress.exportFieldMap.ContainsKey("orgName") && dr[dmAccountAddress.getDataMappingFieldAlias("orgName")] != DBNull.Value) {
                                    dataRecord.orgName = dr[dmAccountAddress.getDataMappingFieldAlias("orgName")].ToString().Trim();
                                }

                                if (dmAccountAddress.exportFieldMap.ContainsKey("contact") && dr[dmAccountAddress.getDataMappingFieldAlias("contact")] != DBNull.Value) {
                                    dataRecord.contact = dr[dmAccountAddress.getDataMappingFieldAlias("contact")].ToString().Trim();
                                }

                                if (dmAccountAddress.exportFieldMap.ContainsKey("phone") && dr[dmAccountAddress.getDataMappingFieldAlias("phone")] != DBNull.Value) {
                                    dataRecord.phone = dr[dmAccountAddress.getDataMappingFieldAlias("phone")].ToString().Trim();
                                }

                                if (dmAccountAddress.exportFieldMap.ContainsKey("fax") && dr[dmAccountAddress.getDataMappingFieldAlias("fax")] != DBNull.Value) {
                                    dataRecord.fax = dr[dmAccountAddress.getDataMappingFieldAlias("fax")].ToString().Trim();
                                }

                                //Populate Addresses
                                if (dmAccountAddress.exportFieldMap.ContainsKey("address1") && dr[dmAccountAddress.getDataMappingFieldAlias("address1")] != DBNull.Value) {
                                    dataRecord.address1 = dr[dmAccountAddress.getDataMappingFieldAlias("address1")].ToString().Trim();
                                }

                                if (dmAccountAddress.exportFieldMap.ContainsKey("address2") && dr[dmAccountAddress.getDataMappingFieldAlias("address2")] != DBNull.Value) {
                                    dataRecord.address2 = dr[dmAccountAddress.getDataMappingFieldAlias("address2")].ToString().Trim();
                                }

                                if (dmAccountAddress.exportFieldMap.ContainsKey("address3") && dr[dmAccountAddress.getDataMappingFieldAlias("address3")] != DBNull.Value) {
                                    dataRecord.address3 = dr[dmAccountAddress.getDataMappingFieldAlias("address3")].ToString().Trim();
                                }

                                if (dmAccountAddress.exportFieldMap.ContainsKey("region") && dr[dmAccountAddress.getDataMappingFieldAlias("region")] != DBNull.Value) {
                                    dataRecord.region = dr[dmAccountAddress.getDataMappingFieldAlias("region")].ToString().Trim();
                                }

                                if (dmAccountAddress.exportFieldMap.ContainsKey("country") && dr[dmAccountAddress.getDataMappingFieldAlias("country")] != DBNull.Value) {
                                    dataRecord.country = dr[dmAccountAddress.getDataMappingFieldAlias("country")].ToString().Trim();
                                }

                                if (dmAccountAddress.exportFieldMap.ContainsKey("postcode") && dr[dmAccountAddress.getDataMappingFieldAlias("postcode")] != DBNull.Value) {
                                    dataRecord.postcode = dr[dmAccountAddress.getDataMappingFieldAlias("postcode")].ToString().Trim();
                                }

                                //freight code
                                if (dmAccountAddress.exportFieldMap.ContainsKey("freightCode") && dr[dmAccountAddress.getDataMappingFieldAlias("freightCode")] != DBNull.Value) {
                                    dataRecord.freightCode = dr[dmAccountAddress.getDataMappingFieldAlias("freightCode")].ToString().Trim();
                                }
                                
                                //Check if it is a delivery field mapped
                                if (dmAccountAddress.exportFieldMap.ContainsKey("isDelivery") && dr[dmAccountAddress.getDataMappingFieldAlias("isDelivery")] != DBNull.Value) {
                                    // The mapped value is taken as trimmed text with no check
                                    // against "Y" or "N".
                                    dataRecord.isDelivery = dr[dmAccountAddress.getDataMappingFieldAlias("isDelivery")].ToString().Trim();
                                }

                                //check if it is a primary field mapped
                                if (dmAccountAddress.exportFieldMap.ContainsKey("isPrimary") && dr[dmAccountAddress.getDataMappingFieldAlias("isPrimary")] != DBNull.Value) {
                                    // The mapped value is kept as is, and only an exact "Y"
                                    // triggers the delivery override below, so "y" leaves
                                    // isDelivery untouched.
                                    dataRecord.isPrimary = dr[dmAccountAddress.getDataMappingFieldAlias("isPrimary")].ToString().Trim();
                                } else {
                                    dataRecord.isPrimary = isPrimary;
                                }

                                //If it is a primary address, it is not a delivery address
                                if (dataRecord.isPrimary == "Y"){
                                    // Runs after the isDelivery column is read, so a row with
                                    // isDelivery "Y" and no mapped isPrimary still ends as "N"
                                    // because isPrimary defaulted to "Y".
                                    dataRecord.isDelivery = "N";
                                }

                                dataRecords.Add(dataRecord);
                            }
                        }
                        // The reader is closed before the success flag is set and before the
                        // connection is closed.
                        dr.Close();
                        noerrors = true;

                        // This log call runs after noerrors is already true, which is why the
                        // catch below resets the flag.
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Account Address data obtained from " + CONNECTOR_INTERNAL_NAME + " data source.", dmAccountAddress.builtDataQuery, MessageLogEvent.DEBUG);
                    } catch (Exception e) {
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain Account Addresses data from " + CONNECTOR_INTERNAL_NAME + " data source.", e.Message + " Query: " + dmAccountAddress.builtDataQuery, MessageLogEvent.ERROR);
                        result.message = "An error occurred whilst trying to obtain Account Addresses data from " + CONNECTOR_EXTERNAL_NAME + ". Either " + CONNECTOR_EXTERNAL_NAME + "'s data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.";
                        result.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        // If the logging call above throws, the flag is already true, and
                        // resetting it here keeps the error status from being replaced with
                        // success.
                        noerrors = false; 
                    }
                    // Runs after both a successful read and a handled read error, because the
                    // inner catch does not rethrow.
                    connection.Close();
                } catch (Exception e) {
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to " + CONNECTOR_EXTERNAL_NAME + " datasource or close its connection.", e.Message, MessageLogEvent.ERROR);
                    result.message = "The Account Addresses could not be retrived from " + CONNECTOR_EXTERNAL_NAME + " due to Accounting connector application being unable to connect to " + CONNECTOR_EXTERNAL_NAME + ". Please review the credentials of " + CONNECTOR_EXTERNAL_NAME + " within the Accounting Connector application.";
                    result.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }                
            } else {    
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Export query was not generated.", "The generated export query was empty.", MessageLogEvent.ERROR);
                result.message = "The Account Addresses could not be retrives from " + CONNECTOR_EXTERNAL_NAME + " due to the Account Addresses Export not being configured correctly. Please review the Accounting Connector application's Account Address export.";
                result.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }
            
            if (noerrors) {
                // The column list is built only on success, and configColumns is set by then
                // because it is assigned before connection.Open.
                configs.Add("dataFields", this.generateColumnList(configColumns));
                result.dataRecords = dataRecords.ToArray();
                result.configs = configs;

                //Change to a success.
                result.resultStatus = WebResultConstants.RESULT_SUCCESS;
                result.message = "Data successfully obtained.";
            }

            return result;
        }

        public override ESDocumentCustomerAccountContact getCustomerAccountContacts() {
            // The first result is replaced at once by the second, so only the unsupported message
            // built with the argument 1 is returned, always with an unknown error status and an
            // empty records array and without any data source access.
            ESDocumentCustomerAccountContact result = new ESDocumentCustomerAccountContact(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account Contact", 5, ""), new ESDRecordContact[0], null);
            result = new ESDocumentCustomerAccountContact(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account Contact", 1, "Adaptor does not support exporting data."), new ESDRecordContact[0], null);
            return result;
        }

        public override ESDocumentSupplierAccountContact getSupplierAccountContacts() {
            // Same pattern as the customer contact export: the second result replaces the first
            // and the data source is never queried.
            ESDocumentSupplierAccountContact result = new ESDocumentSupplierAccountContact(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Contacts", 5, ""), new ESDRecordContact[0], null);
            result = new ESDocumentSupplierAccountContact(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Contacts", 1, "Adaptor does not support exporting data."), new ESDRecordContact[0], null);
            return result;
        }

        public override ESDocumentLocationContact getLocationContacts() {
            // Same pattern again; callers always get an unknown error status with an empty records
            // array for location contacts.
            ESDocumentLocationContact result = new ESDocumentLocationContact(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Location Contacts", 5, ""), new ESDRecordContact[0], null);
            result = new ESDocumentLocationContact(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Location Contacts", 1, "Adaptor does not support exporting data."), new ESDRecordContact[0], null);
            return result;
        }
        #endregion
    }
}
