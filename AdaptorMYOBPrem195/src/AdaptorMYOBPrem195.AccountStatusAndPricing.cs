/*
 * Answers customer account status and pricing requests by reading an ODBC data source named by the
 * DataSourceName adaptor property, or by returning fixed or empty documents. Each method that
 * reads data starts from a result preset to an unknown-error status. It replaces that status with
 * a specific error when configuration, connection or reading fails, and switches to success only
 * when a hasContent flag was set after the reader finished. Account status builds its SQL from
 * column names in the useraccount mapping and binds the account ID as a parameter, while product
 * and quantity pricing run the prebuilt query of the productpricing or productquantitypricing
 * mapping and read columns through that mapping's field aliases. Price levels are a fixed list,
 * and contract, enquiry price and account pricing requests return successful empty documents.
 */
using System;
using System.Data.Odbc;
using System.Linq;
using ConnectorLibrary;
using EcommerceStandardsDocuments;

namespace AdaptorMYOBPrem195
{
    public partial class AdaptorMYOBPrem195: Adaptor
    {
        /// <summary>
        /// Looks up one customer by key account ID and turns its balance, credit limit, hold flag
        /// and payment terms into at most one account record. The returned status is one of four:
        /// configuration error when no key column is mapped, connection missing when opening or
        /// closing fails, processing error when reading fails, or success otherwise.
        /// </summary>
        public override ESDocumentCustomerAccount getCustomerAccountStatus(string keyCustomerAccountID, string checkOnHold, string checkBalance, string checkTerms)
        {
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get user account status for account ID:" + keyCustomerAccountID + " in " + CONNECTOR_INTERNAL_NAME + ".", "", MessageLogEvent.DEBUG);

            //Setting up default result object.
            ESDocumentCustomerAccount result = new ESDocumentCustomerAccount(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to get the user account status from the accounting system. Please inform us of this issue.");
            // Stays null when no useraccount mapping exists, which leaves both column names empty
            // and leads to the configuration error branch.
            AdaptorDataMapping userAccountMapping = null;
            string[] mapField;
            // Column expressions taken from the mapping, not values; both start empty and are only
            // filled from the first entry of each mapped field array.
            string sqlCustomerAccountCode = "";
            string sqlKeyCustomerAccountID = "";

            // Set only after the reader finished without throwing, so it alone decides success; a
            // query that matches no customer still sets it, giving success with an empty record
            // array.
            bool hasContent = false;

            System.Collections.Generic.List<ESDRecordCustomerAccount> accountStatuses = new System.Collections.Generic.List<ESDRecordCustomerAccount>();

            ESDRecordCustomerAccount userAccount = null;

            System.Collections.Generic.Dictionary<string, string> configs = new System.Collections.Generic.Dictionary<string, string>();

            if (adaptorDataMappingList.TryGetValue("useraccount", out userAccountMapping))
            {
                if (userAccountMapping.exportFieldMap.TryGetValue("customerAccountCode", out mapField))
                    sqlCustomerAccountCode = mapField[0];

                // The key account ID column is the one the WHERE clause filters on, so it is the
                // field that must be present for a query to be built.
                if (userAccountMapping.exportFieldMap.TryGetValue(SALES_ORDER_CUSTOMER_ID_FIELD_KEY_CUSTOMER_ACCOUNT_ID, out mapField))
                    sqlKeyCustomerAccountID = mapField[0];
                
            }

            // Without a key column there is nothing to match the caller's ID against, so no query
            // is attempted and the result becomes a configuration error.
            if (!string.IsNullOrWhiteSpace(sqlKeyCustomerAccountID))
            {                
                // The mapped column expressions are joined into the SQL text, while the caller's
                // ID is bound through the single ? placeholder. CurrentBalance is negated, so a
                // stored 1200 is reported as a balance of -1200. The inner join means a customer
                // whose termsId has no matching Terms row yields no row at all.
                var sqlGetData = "SELECT " + sqlCustomerAccountCode
                    + " AS CustomerAccountCode, " + sqlKeyCustomerAccountID + " AS KeyCustomerAccountID, "
                    + "Name, CurrentBalance * -1 AS Balance, CreditLimit, OnHold, "
                    + "Terms.TermsOfPaymentID AS TermsID, Terms.BalanceDueDays AS TermsDueDays, Terms.BalanceDueDate AS TermsDueDate "
                    + "FROM Customers "
                    + "INNER JOIN Terms ON (Customers.termsId=Terms.termsId) "
                    + "WHERE " + sqlKeyCustomerAccountID + " = ?";

                try
                {
                    // User ID and password are left empty in this connection string, and only the
                    // DSN comes from configuration; the pricing methods below build theirs
                    // differently.
                    var odbcConnectionString = "UID=;PWD=;DSN=" + this.properties.getAdaptorProperty("DataSourceName") + ";";

                    OdbcConnection odbcConnection = new OdbcConnection(odbcConnectionString);
                    OdbcCommand odbcCommand = new OdbcCommand(sqlGetData, odbcConnection);
                    // ODBC binds parameters by position, so this one value fills the lone ? in the
                    // WHERE clause; the name given here is not used for matching.
                    odbcCommand.Parameters.AddWithValue("@KeyCustomerAccountID", keyCustomerAccountID);

                    // A failure to open skips the inner try entirely and lands in the outer catch,
                    // which reports a missing connection rather than a processing error.
                    odbcConnection.Open();

                    try
                    {
                        // Any error from here to the debug log, including a failed value
                        // conversion, lands in the inner catch and leaves hasContent false; the
                        // connection is closed after either path.
                        OdbcDataReader odbcDataReader = odbcCommand.ExecuteReader();

                        //Because a customer account ID should be unique a simple read without a loop is used here.
                        if (odbcDataReader.Read())
                        {
                            //Convert the data record into a customer account record and add it to the accountStatuses list.
                            userAccount = new ESDRecordCustomerAccount();

                            // Text columns are trimmed of surrounding whitespace before being
                            // stored; the organisation name doubles as the account name.
                            userAccount.keyCustomerAccountID = odbcDataReader["KeyCustomerAccountID"].ToString().Trim();
                            userAccount.customerAccountCode = odbcDataReader["CustomerAccountCode"].ToString().Trim();
                            userAccount.orgName = odbcDataReader["Name"].ToString().Trim();
                            userAccount.accountName = userAccount.orgName;
                            // Convert.ToDecimal throws on a DBNull value, so a customer row with
                            // an empty balance or credit limit ends in the processing error status
                            // rather than a zero.
                            userAccount.balance = Convert.ToDecimal(odbcDataReader["Balance"]);
                            userAccount.limit = Convert.ToDecimal(odbcDataReader["CreditLimit"]);
                            // The hold flag starts at N and becomes Y only when the stored OnHold
                            // value is exactly "Y" and the caller passed checkOnHold "Y"; a stored
                            // "Y" with checkOnHold "N" still reports N.
                            userAccount.isOnHold = "N";

                            if (odbcDataReader["OnHold"].ToString() == "Y" && checkOnHold == "Y")
                                userAccount.isOnHold = "Y";

                            // A limit of 0 skips the check. With a limit of 1000 and a stored
                            // CurrentBalance of 1200, the balance is -1200 and 1000 + (-1200) =
                            // -200 < 0, so the account is flagged; a stored 800 gives 200 and the
                            // flag is left unset.
                            if (checkBalance == "Y" && userAccount.limit != 0 && (userAccount.limit + userAccount.balance) < 0)
                                userAccount.isOutsideBalance = "Y";

                            if (odbcDataReader["TermsID"] != null)
                            {
                                var termsId = odbcDataReader["TermsID"].ToString().Trim();
                                // TermsDueDays is converted to an integer for every terms code,
                                // including those that ignore it, so a non-numeric value here
                                // fails the whole read.
                                var termsDueDays = Convert.ToInt32(odbcDataReader["TermsDueDays"]);
                                var termsDueDate = odbcDataReader["TermsDueDate"].ToString();

                                // The terms code selects the record's terms type; termsValue1 and
                                // termsValue2 carry the numbers that type uses, and
                                // termsDescription is a readable sentence built from them.
                                if (termsId == "NDAE")
                                {
                                    userAccount.termsType = ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_NO_DAYS_AFTER_END_OF_MONTH;
                                    userAccount.termsValue1 = termsDueDays.ToString();
                                    userAccount.termsDescription = "Pay " + termsDueDays.ToString() + "days after the end of the month";
                                }
                                else if (termsId == "GND")
                                {
                                    // For example, GND with 30 due days gives termsValue1 "30" and
                                    // the description "Pay within 30 days".
                                    userAccount.termsType = ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_GIVEN_NO_DAYS;
                                    userAccount.termsValue1 = termsDueDays.ToString();
                                    userAccount.termsDescription = "Pay within " + termsDueDays.ToString() + " days";
                                }
                                else if (termsId == "DMAE")
                                {
                                    // DMAE and DOM both map to the day-of-month type and are told
                                    // apart by termsValue2: DMAE sets 2 when the due date is EOM
                                    // and 1 for a specific day, while DOM always sets 0.
                                    userAccount.termsType = ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_DAY_OF_MONTH;
                                    if (termsDueDate == "EOM")
                                    {
                                        userAccount.termsValue1 = "1";
                                        userAccount.termsValue2 = "2";
                                        userAccount.termsDescription = "Pay on the last day after the end of the month";
                                    }
                                    else
                                    {
                                        // The due date text is copied unchanged, so "15" gives
                                        // termsValue1 "15" and the description "Pay on day 15
                                        // after the end of the month".
                                        userAccount.termsValue1 = termsDueDate;
                                        userAccount.termsValue2 = "1";
                                        userAccount.termsDescription = "Pay on day " + userAccount.termsValue1 + " after the end of the month";
                                    }
                                }
                                else if (termsId == "DOM")
                                {
                                    userAccount.termsType = ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_DAY_OF_MONTH;
                                    if (termsDueDate == "EOM")
                                    {
                                        // For DOM, an EOM due date is recorded as day 1, giving
                                        // the description "Pay due on day 1 of the month".
                                        userAccount.termsValue1 = "1";
                                    }
                                    else
                                    {
                                        userAccount.termsValue1 = termsDueDate;
                                    }
                                    userAccount.termsValue2 = "0";
                                    userAccount.termsDescription = "Pay due on day " + userAccount.termsValue1 + " of the month";
                                }
                                else if (termsId == "COD")
                                {
                                    // Cash on delivery carries a zero value and needs neither due
                                    // days nor a due date.
                                    userAccount.termsType = ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_CASH_ON_DELIVERY;
                                    userAccount.termsValue1 = "0";
                                    userAccount.termsDescription = "Pay Cash On Delivery.";
                                }
                                else
                                {
                                    // Any other terms code yields NA with no terms values set, so
                                    // callers see only the description.
                                    userAccount.termsType = "NA";
                                    userAccount.termsDescription = "Unspecified terms.";
                                }
                            }
                            else
                            {
                                // Same NA outcome as an unrecognised code, used when the TermsID
                                // value is null.
                                userAccount.termsType = "NA";
                                userAccount.termsDescription = "Unspecified terms.";
                            }

                            // Only reached when Read returned a row, so the list holds either zero
                            // or one record.
                            accountStatuses.Add(userAccount);                        
                        }

                        // Placed after the optional read so that an absent customer still counts
                        // as a successful lookup.
                        hasContent = true;

                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "User account status data obtained from " + CONNECTOR_INTERNAL_NAME + " data source.", sqlGetData, MessageLogEvent.DEBUG);
                    }
                    catch (Exception detailException)
                    {
                        // The result keeps the processing error status set here because hasContent
                        // is still false when the method reaches its final check.
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain user account status data from " + CONNECTOR_INTERNAL_NAME + " data source.", detailException.Message, MessageLogEvent.ERROR);

                        result.message = "An error occurred whilst trying to obtain user account status data from Attache. Either Attache's data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.";
                        result.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }

                    // Runs after the inner try whether or not it threw; an exception from Close is
                    // caught by the outer catch and reported as a connection problem.
                    odbcConnection.Close();
                }
                catch (Exception exception)
                {
                    // Covers failures in opening or closing the connection; the result is marked
                    // as a missing data source connection.
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to " + CONNECTOR_INTERNAL_NAME + " datasource or close its connection.", exception.Message, MessageLogEvent.ERROR);
                    result.message = "The user account status could not be retrived from " + CONNECTOR_EXTERNAL_NAME + " due to Accounting connector application being unable to connect to " + CONNECTOR_EXTERNAL_NAME + ". Please review the credentials of " + CONNECTOR_EXTERNAL_NAME + " within the Accounting Connector application.";
                    result.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }
            }
            else
            {
                // Reached when either the useraccount mapping or its key account ID field is
                // missing.
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Accounting record cannot be obtained when trying to get an account's status.", "Unable to determine the account ID field used to match an account with, please check the User Accounts Export settings.", MessageLogEvent.ERROR);

                result.message = "The user account status could not be retrived from the accounting system due to configuration issue. Please inform us of this issue.";
                result.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Overrides whatever status and message were set before, but only when the reader
            // completed; every error branch leaves hasContent false.
            if (hasContent)
            {
                result.dataRecords = accountStatuses.ToArray();
                result.configs = configs;
                result.resultStatus = WebResultConstants.RESULT_SUCCESS;
                result.message = "Data successfully obtained.";
            }

            return result;
        }

        /// <summary>
        /// Always returns a success document with no enquiry price records and no configs, without
        /// touching the data source.
        /// </summary>
        public override ESDocumentCustomerAccountEnquiryProductPrice getProductCustomerAccountPrice(string keyCustomerAccountID, string keyProductID, decimal quantity)
        {
            //This feature is not supported in this adaptor.
            ESDocumentCustomerAccountEnquiryProductPrice result = new ESDocumentCustomerAccountEnquiryProductPrice(WebResultConstants.RESULT_SUCCESS, "No data is set to return from the accounting connector.", new ESDRecordCustomerAccountEnquiryProductPrice[0], new System.Collections.Generic.Dictionary<string, string>());

            return result;
        }

        /// <summary>
        /// Always returns a success document with no contract records and no configs, without
        /// touching the data source.
        /// </summary>
        public override ESDocumentCustomerAccountContract getUserAccountProductContracts()
        {
            //This feature is not supported in this adaptor.
            ESDocumentCustomerAccountContract result = new ESDocumentCustomerAccountContract(WebResultConstants.RESULT_SUCCESS, "No data is set to return from the accounting connector.", new ESDRecordCustomerAccountContract[0], new System.Collections.Generic.Dictionary<string, string>());

            return result;
        }

        /// <summary>
        /// Returns a fixed list of seven price levels without opening the data source, so it always
        /// succeeds with the same records in the same order.
        /// </summary>
        public override ESDocumentPriceLevel getPriceLevels()
        {
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get price levels in " + CONNECTOR_INTERNAL_NAME + ".", "", MessageLogEvent.DEBUG);

            //Setting up default result object.
            ESDocumentPriceLevel result = new ESDocumentPriceLevel(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain price levels from the accounting system. Please inform us of this issue.");

            System.Collections.Generic.List<ESDRecordPriceLevel> priceLevelList = new System.Collections.Generic.List<ESDRecordPriceLevel>();
            ESDRecordPriceLevel priceLevel = null;

            System.Collections.Generic.Dictionary<string, string> configs = new System.Collections.Generic.Dictionary<string, string>();

            //All pricie levels will be hardcoded here for MYOB Premier (unlike Attache) since the level names are in no way dynamic.

            //Retail selling price is used by many non-AU versions of MYOB Premier
            priceLevel = new ESDRecordPriceLevel();
            // Each record holds only an identifier and a display label; the base selling price
            // comes first, followed by levels A to F.
            priceLevel.keyPriceLevelID = "BSP";
            priceLevel.label = "Price Level Base Selling Price";
            priceLevelList.Add(priceLevel);
            
            priceLevel = new ESDRecordPriceLevel();
            priceLevel.keyPriceLevelID = "PLA";
            priceLevel.label = "Price Level A";
            priceLevelList.Add(priceLevel);

            priceLevel = new ESDRecordPriceLevel();
            priceLevel.keyPriceLevelID = "PLB";
            priceLevel.label = "Price Level B";
            priceLevelList.Add(priceLevel);

            priceLevel = new ESDRecordPriceLevel();
            priceLevel.keyPriceLevelID = "PLC";
            priceLevel.label = "Price Level C";
            priceLevelList.Add(priceLevel);

            priceLevel = new ESDRecordPriceLevel();
            priceLevel.keyPriceLevelID = "PLD";
            priceLevel.label = "Price Level D";
            priceLevelList.Add(priceLevel);

            priceLevel = new ESDRecordPriceLevel();
            priceLevel.keyPriceLevelID = "PLE";
            priceLevel.label = "Price Level E";
            priceLevelList.Add(priceLevel);

            priceLevel = new ESDRecordPriceLevel();
            priceLevel.keyPriceLevelID = "PLF";
            priceLevel.label = "Price Level F";
            priceLevelList.Add(priceLevel);

            // The dataFields config names the record fields that were populated, here only the
            // identifier and the label.
            configs.Add("dataFields", "keyPriceLevelID,label");

            result.dataRecords = priceLevelList.ToArray();
            result.configs = configs;
            result.resultStatus = WebResultConstants.RESULT_SUCCESS;
            result.message = "Data successfully obtained.";

            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Price level data obtained from " + CONNECTOR_INTERNAL_NAME + " data source.", "", MessageLogEvent.DEBUG);

            return result;
        }

        /// <summary>
        /// Runs the prebuilt productpricing query and turns each row with a nonzero price into a
        /// price record keyed by product and price level.
        /// </summary>
        public override ESDocumentPrice getProductPricing()
        {
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get product price level prices in " + CONNECTOR_INTERNAL_NAME + ".", "", MessageLogEvent.DEBUG);

            //Setting up default result object.
            ESDocumentPrice result = new ESDocumentPrice(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain product price level pricing from the accounting system. Please inform us of this issue.");

            System.Collections.Generic.List<ESDRecordPrice> productList = new System.Collections.Generic.List<ESDRecordPrice>();
            ESDRecordPrice productPricing = null;

            bool hasContent = false;

            System.Collections.Generic.Dictionary<string, string> configs = new System.Collections.Generic.Dictionary<string, string>();

            //Check that we have a mapping for this export. (As defined in the properties file)
            AdaptorDataMapping productPriceMapping = null;

            //Check that we have a mapping for the product pricing.
            if (this.adaptorDataMappingList.ContainsKey("productpricing"))
            {
                // The mapping stays null when no productpricing entry exists, which sends control
                // to the configuration error branch.
                productPriceMapping = this.adaptorDataMappingList["productpricing"];
            }

            // Both a mapping and a non-empty built query are required; the query is taken as
            // already complete, with no parameters added here.
            if (productPriceMapping != null && productPriceMapping.builtDataQuery.Length > 0)
            {
                try
                {
                    // This connection string adds SUPPRESS_WARNINGS=true and, unlike the account
                    // status lookup, no user ID or password fields.
                    var odbcConnectionString = "dsn=" + this.properties.getAdaptorProperty("DataSourceName") + ";SUPPRESS_WARNINGS=true;";

                    OdbcConnection odbcConnection = new OdbcConnection(odbcConnectionString);
                    OdbcCommand odbcCommand = new OdbcCommand(productPriceMapping.builtDataQuery, odbcConnection);

                    odbcConnection.Open();

                    try
                    {
                        // Reader or conversion errors in this block land in the inner catch and
                        // leave hasContent false, giving a processing error status.
                        OdbcDataReader odbcDataReader = odbcCommand.ExecuteReader();

                        // If any of the three fields is missing from the mapping, the loop is
                        // skipped but hasContent is still set, so the result is a success with no
                        // records.
                        if (productPriceMapping.exportFieldMap.ContainsKey("keyProductID") && productPriceMapping.exportFieldMap.ContainsKey("price") && productPriceMapping.exportFieldMap.ContainsKey("keyPriceLevelID"))
                        {
                            while (odbcDataReader.Read())
                            {
                                //Convert each Data record from the AdaptorDataMapping dynamically into an object of type ESDRecordPrice and add it to the product list
                                productPricing = new ESDRecordPrice();

                                // Columns are read by the alias the mapping assigns to each field;
                                // price is read first so that zero-price rows are dropped before
                                // their other columns are read.
                                productPricing.price = Convert.ToDecimal(odbcDataReader[productPriceMapping.getDataMappingFieldAlias("price")]);

                                // Only rows with a price of exactly 0 are dropped; negative prices
                                // are kept.
                                if (productPricing.price != 0)
                                {
                                    productPricing.keyProductID = odbcDataReader[productPriceMapping.getDataMappingFieldAlias("keyProductID")].ToString().Trim();
                                    productPricing.keyPriceLevelID = odbcDataReader[productPriceMapping.getDataMappingFieldAlias("keyPriceLevelID")].ToString().Trim();
                                    // Every record gets the same sell unit ID of "1", since no
                                    // unit column is read.
                                    productPricing.keySellUnitID = "1";
                                    productList.Add(productPricing);
                                }
                            }
                        }

                        // Lists keySellUnitID alongside the mapped fields because every record has
                        // it set.
                        configs.Add("dataFields", "keyProductID,keyPriceLevelID,price,keySellUnitID");
                        hasContent = true;

                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Product pricing data obtained from " + CONNECTOR_INTERNAL_NAME + " data source.", productPriceMapping.builtDataQuery, MessageLogEvent.DEBUG);
                    }
                    catch (Exception detailException)
                    {
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain product price data from " + CONNECTOR_INTERNAL_NAME + " data source.", detailException.Message, MessageLogEvent.ERROR);

                        result.message = "An error occurred whilst trying to obtain product price data from " + CONNECTOR_EXTERNAL_NAME + ". Either the data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.";
                        result.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }

                    // Closing after the inner try means a close failure is reported as a
                    // connection problem even when the read succeeded.
                    odbcConnection.Close();
                }
                catch (Exception exception)
                {
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to " + CONNECTOR_INTERNAL_NAME + " or close its connection.", exception.Message, MessageLogEvent.ERROR);
                    result.message = "The product prices could not be retrived from " + CONNECTOR_EXTERNAL_NAME + " due to Accounting connector application being unable to connect to " + CONNECTOR_EXTERNAL_NAME + ". Please review the credentials of " + CONNECTOR_EXTERNAL_NAME + " within the Accounting Connector application.";
                    result.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }
            }
            else
            {
                // Reached when no productpricing mapping exists or its built query is empty.
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Export query was not generated.", "The generated export query was empty.", MessageLogEvent.ERROR);

                result.message = "The product prices could not be retrives from " + CONNECTOR_EXTERNAL_NAME + " due to the Price Level Export not being configured correctly. Please review the Accounting Connector application's Product Price export.";
                result.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Only a completed read sets hasContent, so this replaces any earlier status with
            // success and attaches the collected records.
            if (hasContent)
            {
                result.dataRecords = productList.ToArray();
                result.configs = configs;
                result.resultStatus = WebResultConstants.RESULT_SUCCESS;
                result.message = "Data successfully obtained.";
            }            

            return result;
        }

        /// <summary>
        /// Runs the prebuilt productquantitypricing query and keeps only rows that describe a
        /// nonzero price for a quantity above one.
        /// </summary>
        public override ESDocumentPrice getProductQuantityPricing()
        {
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get Product Quantity Pricing in " + CONNECTOR_INTERNAL_NAME + ".", "", MessageLogEvent.DEBUG);

            //Setting up default result object.
            ESDocumentPrice result = new ESDocumentPrice(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain Product Quantity Pricing from the accounting system. Please inform us of this issue.");

            System.Collections.Generic.List<ESDRecordPrice> productList = new System.Collections.Generic.List<ESDRecordPrice>();
            ESDRecordPrice productPricing = null;

            bool hasContent = false;

            System.Collections.Generic.Dictionary<string, string> configs = new System.Collections.Generic.Dictionary<string, string>();

            //Check that we have a mapping for this export. (As defined in the properties file)
            AdaptorDataMapping productPriceMapping = null;

            //Check that we have a mapping for the product quantity pricing.
            if (this.adaptorDataMappingList.ContainsKey("productquantitypricing"))
            {
                productPriceMapping = this.adaptorDataMappingList["productquantitypricing"];
            }

            // As with product pricing, a missing mapping or an empty built query leads to the
            // configuration error branch.
            if (productPriceMapping != null && productPriceMapping.builtDataQuery.Length > 0)
            {
                try
                {
                    var odbcConnectionString = "dsn=" + this.properties.getAdaptorProperty("DataSourceName") + ";SUPPRESS_WARNINGS=true;";

                    OdbcConnection odbcConnection = new OdbcConnection(odbcConnectionString);
                    OdbcCommand odbcCommand = new OdbcCommand(productPriceMapping.builtDataQuery, odbcConnection);

                    odbcConnection.Open();

                    try
                    {
                        OdbcDataReader odbcDataReader = odbcCommand.ExecuteReader();

                        // All four fields must be mapped; if any is missing, no rows are read and
                        // the result is still a success with an empty record list.
                        if (productPriceMapping.exportFieldMap.ContainsKey("keyProductID") && productPriceMapping.exportFieldMap.ContainsKey("keyPriceLevelID") && productPriceMapping.exportFieldMap.ContainsKey("price") && productPriceMapping.exportFieldMap.ContainsKey("quantity"))
                        {
                            while (odbcDataReader.Read())
                            {
                                //Convert each Data record from the AdaptorDataMapping dynamically into an object of type ESDRecordPrice and add it to the product list
                                productPricing = new ESDRecordPrice();

                                // Price and quantity are both converted before filtering, so a
                                // DBNull in either column fails the whole read with a processing
                                // error.
                                productPricing.price = Convert.ToDecimal(odbcDataReader[productPriceMapping.getDataMappingFieldAlias("price")]);
                                productPricing.quantity = Convert.ToDecimal(odbcDataReader[productPriceMapping.getDataMappingFieldAlias("quantity")]);

                                // A row with quantity 1 and price 9.50 is dropped, one with
                                // quantity 10 and price 8.00 is kept, and one with quantity 10 and
                                // price 0 is dropped.
                                if (productPricing.price != 0 && productPricing.quantity > 1)
                                {
                                    productPricing.keyProductID = odbcDataReader[productPriceMapping.getDataMappingFieldAlias("keyProductID")].ToString().Trim();
                                    productPricing.keyPriceLevelID = odbcDataReader[productPriceMapping.getDataMappingFieldAlias("keyPriceLevelID")].ToString().Trim();
                                    productPricing.keySellUnitID = "1";
                                    productList.Add(productPricing);
                                }
                            }
                        }

                        // Unlike plain product pricing, quantity is included in the listed data
                        // fields because each record carries it.
                        configs.Add("dataFields", "keyProductID,keyPriceLevelID,price,quantity,keySellUnitID");
                        hasContent = true;

                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Product pricing data obtained from " + CONNECTOR_INTERNAL_NAME + " data source.", productPriceMapping.builtDataQuery, MessageLogEvent.DEBUG);
                    }
                    catch (Exception detailException)
                    {
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain product quantity price data from " + CONNECTOR_INTERNAL_NAME + " data source.", detailException.Message, MessageLogEvent.ERROR);

                        result.message = "An error occurred whilst trying to obtain product quantity price data from " + CONNECTOR_EXTERNAL_NAME + ". Either the data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.";
                        result.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }

                    // As in the other readers, Close runs after the inner try either way, and its
                    // failure falls to the outer catch.
                    odbcConnection.Close();
                }
                catch (Exception exception)
                {
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to " + CONNECTOR_INTERNAL_NAME + " or close its connection.", exception.Message, MessageLogEvent.ERROR);
                    result.message = "The product quantity prices could not be retrived from " + CONNECTOR_EXTERNAL_NAME + " due to Accounting connector application being unable to connect to " + CONNECTOR_EXTERNAL_NAME + ". Please review the credentials of " + CONNECTOR_EXTERNAL_NAME + " within the Accounting Connector application.";
                    result.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }
            }
            else
            {
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Export query was not generated.", "The generated export query was empty.", MessageLogEvent.ERROR);

                result.message = "The product quantity prices could not be retrives from " + CONNECTOR_EXTERNAL_NAME + " due to the Product Quantity Pricing Export not being configured correctly. Please review the Accounting Connector application's Product Price export.";
                result.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            if (hasContent)
            {
                result.dataRecords = productList.ToArray();
                result.configs = configs;
                result.resultStatus = WebResultConstants.RESULT_SUCCESS;
                result.message = "Data successfully obtained.";
            }            

            return result;
        }

        /// <summary>
        /// Always returns a success document with no account pricing records and no configs,
        /// without touching the data source.
        /// </summary>
        public override ESDocumentPrice getProductAccountPricing()
        {
            //This feature is not supported in this adaptor.
            ESDocumentPrice result = new ESDocumentPrice(WebResultConstants.RESULT_SUCCESS, "No data is set to return from the accounting connector.", new ESDRecordPrice[0], new System.Collections.Generic.Dictionary<string, string>());

            return result;
        }
    }
}
