/*
 * Reads customer account status and product price-level pricing from the accounting system's ODBC
 * data source and wraps them in ecommerce standards documents. Each data method starts its
 * document in an error state. It replaces that state with a success status, records and configs
 * only when every query step completes, so any caught exception leaves the matching error message
 * and status in place. Product pricing runs four reads in a fixed order: active promotions, global
 * pricing rules, category rules, then every stock row. The first three fill in-memory maps that
 * the per-stock pass uses to pick a promotional price or compute a rule price for each of the five
 * price levels. The quantity, account, contract and enquiry price methods return empty successful
 * documents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Odbc;
using EcommerceStandardsDocuments;
using ConnectorLibrary;

namespace AdaptorMYOBRM12
{
    public partial class AdaptorMYOBRM12 : Adaptor
    {

        //Get methods

        //Customer accounts

        public override ESDocumentCustomerAccount getCustomerAccountStatus(string keyCustomerAccountID, string checkOnHold, string checkBalance, string checkTerms)
        {
            // Looks up one customer by its ID and builds a single account record with balance,
            // limit, on-hold and payment-terms details, honouring the three Y/N check flags.
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get user account status for account ID:" + keyCustomerAccountID + " in " + CONNECTOR_INTERNAL_NAME + ".", "", MessageLogEvent.DEBUG);
            // The document starts as an unknown error and is only overwritten with success after
            // the read finishes, so any path that skips the success block returns this or a more
            // specific error.
            ESDocumentCustomerAccount esDocument = new ESDocumentCustomerAccount(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to get the user account status from the accounting system. Please inform us of this issue.", null, null);
            bool getSuccess = false;

            List<ESDRecordCustomerAccount> dataRecords = new List<ESDRecordCustomerAccount>();
            ESDRecordCustomerAccount dataRecord = null;
            Dictionary<string, string> configs = new Dictionary<string, string>();

            // A null, empty or whitespace ID skips the database entirely and returns a
            // configuration error.
            if (!string.IsNullOrWhiteSpace(keyCustomerAccountID))
            {
                //Building SQL query
                string query = "SELECT barcode, Customer.Customer_id AS KeyCustomerAccountID, company, given_names & ' ' & surname AS contact, inactive, days, fromEOM, limit, (SELECT SUM(Total_Inc) FROM Docket INNER JOIN Customer AS c ON (Docket.Customer_id = c.Customer_id) WHERE c.Barcode = Customer.Barcode AND Transaction = 'IV') AS BalanceIV, (SELECT SUM(Total_Inc) FROM Docket INNER JOIN Customer AS c ON (Docket.Customer_id = c.Customer_id) WHERE c.Barcode = Customer.Barcode AND Transaction = 'IP') AS BalanceIP FROM Customer WHERE Customer.Customer_id = ?";
                try
                {
                    //Connection & initialisation
                    string connectionString = "DSN=" + properties.getAdaptorProperty("DataSourceName") + ";UID=" + properties.getAdaptorProperty("DataSourceUser") + ";PWD=" + properties.getAdaptorProperty("DataSourcePass") + ";";
                    OdbcConnection connection = new OdbcConnection(connectionString);
                    OdbcCommand command = new OdbcCommand(query, connection);
                    // ODBC binds parameters by position, not by name, so this value fills the only
                    // "?" in the query.
                    command.Parameters.AddWithValue("@keyCustomerAccountID", keyCustomerAccountID);
                    connection.Open();
                    //Obtaining data from ODBC connection.
                    try
                    {
                        // Only the first row is read; if no customer matches, no record is added
                        // but the read still counts as a success, returning an empty record array.
                        OdbcDataReader reader = command.ExecuteReader();
                        if (reader.Read())
                        {
                            dataRecord = new ESDRecordCustomerAccount();
                            dataRecord.keyCustomerAccountID = reader["KeyCustomerAccountID"].ToString().Trim();
                            dataRecord.customerAccountCode = reader["barcode"].ToString().Trim();
                            dataRecord.orgName = reader["company"].ToString().Trim();
                            dataRecord.accountName = dataRecord.orgName;
                            dataRecord.contactName = reader["contact"].ToString().Trim();
                            // A null limit cannot be converted to decimal and throws, which is
                            // caught below as a data processing error.
                            dataRecord.limit = Convert.ToDecimal(reader["limit"]);
                            // On hold is reported only when the customer is marked inactive and
                            // the caller asked for the on-hold check; otherwise it stays "N"
                            // whatever the inactive flag is.
                            dataRecord.isOnHold = "N";
                            if (reader["inactive"].ToString().ToLower() == "true" && checkOnHold == "Y") { dataRecord.isOnHold = "Y"; }
                            //Calculating balance
                            decimal balanceIV = 0;
                            decimal balanceIP = 0;
                            // Null sums (no matching dockets) are treated as zero so the balance
                            // subtraction below still works.
                            if (!(reader["BalanceIV"] is DBNull)) { balanceIV = Convert.ToDecimal(reader["BalanceIV"]); }
                            if (!(reader["BalanceIP"] is DBNull)) { balanceIP = Convert.ToDecimal(reader["BalanceIP"]); }
                            // The sign is flipped so money owed is negative: with IV total 1500
                            // and IP total 300, the balance is (1500 - 300) * -1 = -1200.
                            dataRecord.balance = (balanceIV - balanceIP) * -1;
                            //Checking if outside account balance limit.
                            dataRecord.isOutsideBalance = "N";
                            // A zero limit disables the check. For example, limit 1000 and balance
                            // -1200 give 1000 + (-1200) = -200, which is below zero, so the
                            // account is flagged outside its balance.
                            if (checkBalance == "Y" && dataRecord.limit != 0 && dataRecord.limit + dataRecord.balance < 0) { dataRecord.isOutsideBalance = "Y"; }
                            //Setting terms
                            if (!(reader["days"] is DBNull))
                            {
                                // With days = 30 and fromEOM true, terms become "30 days after end
                                // of month" with termsValue1 "30"; with fromEOM false they become
                                // "within 30 days".
                                int days = Convert.ToInt32(reader["days"]);
                                if (reader["fromEOM"].ToString().ToLower() == "true")
                                {
                                    dataRecord.termsType = ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_NO_DAYS_AFTER_END_OF_MONTH;
                                    dataRecord.termsValue1 = days.ToString();
                                    dataRecord.termsDescription = "Pay " + days.ToString() + " days after the end of the month";
                                }
                                else
                                {
                                    dataRecord.termsType = ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_GIVEN_NO_DAYS;
                                    dataRecord.termsValue1 = days.ToString();
                                    dataRecord.termsDescription = "Pay within " + days.ToString() + " days";
                                }
                            }
                            else
                            {
                                // With no days value the terms type is "NA" and termsValue1 is
                                // left unset.
                                dataRecord.termsType = "NA";
                                dataRecord.termsDescription = "Unspecified terms.";
                            }
                            dataRecords.Add(dataRecord);
                        }
                        // Reached only when every column read and conversion above succeeded; an
                        // exception jumps to the catch and leaves getSuccess false.
                        getSuccess = true;
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "User account status data obtained from " + CONNECTOR_INTERNAL_NAME + " data source.", query, MessageLogEvent.DEBUG);
                    }
                    catch (Exception e)
                    {
                        // Errors raised while reading or converting rows land here, giving a
                        // processing error rather than a connection error.
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain user account status data from " + CONNECTOR_INTERNAL_NAME + " data source.", e.Message + " Query: " + query, MessageLogEvent.ERROR);
                        esDocument.message = "An error occurred whilst trying to obtain user account status data from " + CONNECTOR_EXTERNAL_NAME + ". Either " + CONNECTOR_EXTERNAL_NAME + "'s data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.";
                        esDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }
                    //Closing ODBC connection
                    connection.Close();
                }
                catch (Exception e)
                {
                    // This outer catch handles failures building, opening or closing the
                    // connection, reported as missing data source connection.
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to " + CONNECTOR_INTERNAL_NAME + " datasource or close its connection.", e.Message + " Query: " + query, MessageLogEvent.ERROR);
                    esDocument.message = "The user account status could not be retrived from " + CONNECTOR_EXTERNAL_NAME + " due to Accounting connector application being unable to connect to " + CONNECTOR_EXTERNAL_NAME + ". Please review the credentials of " + CONNECTOR_EXTERNAL_NAME + " within the Accounting Connector application.";
                    esDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }
            }
            else
            {
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Accounting record cannot be obtained when trying to get an account's status.", "No account ID have been given to obtain the account status for.", MessageLogEvent.ERROR);
                esDocument.message = "No account ID have been given to obtain the account status for. Please provide an account ID";
                esDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Only a full successful read replaces the error status and message set earlier with
            // the records and configs.
            if (getSuccess)
            {
                esDocument.dataRecords = dataRecords.ToArray();
                esDocument.configs = configs;
                esDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
                esDocument.message = "Data successfully obtained.";
            }

            return esDocument;
        }

        /// <summary>
        /// Per-account product price enquiries are not supported here; an empty array with success
        /// status tells the caller there is simply no data.
        /// </summary>
        public override ESDocumentCustomerAccountEnquiryProductPrice getProductCustomerAccountPrice(string keyCustomerAccountID, string keyProductID, decimal quantity)
        {
            ESDocumentCustomerAccountEnquiryProductPrice esDocument = new ESDocumentCustomerAccountEnquiryProductPrice(WebResultConstants.RESULT_SUCCESS, "No data is set to return from the accounting connector.", new ESDRecordCustomerAccountEnquiryProductPrice[0], new Dictionary<string, string>());
            return esDocument;
        }

        /// <summary>
        /// Account product contracts are not supported; the empty successful document avoids
        /// reporting an error to the caller.
        /// </summary>
        public override ESDocumentCustomerAccountContract getUserAccountProductContracts()
        {
            ESDocumentCustomerAccountContract esDocument = new ESDocumentCustomerAccountContract(WebResultConstants.RESULT_SUCCESS, "No data is set to return from the accounting connector.", new ESDRecordCustomerAccountContract[0], new Dictionary<string, string>());
            return esDocument;
        }

        //Product Pricing

        public override ESDocumentPriceLevel getPriceLevels()
        {
            // Returns five fixed price levels with IDs "1" to "5", labelled Default and A to D,
            // without querying the data source.
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get price levels in " + CONNECTOR_INTERNAL_NAME + ".", "", MessageLogEvent.DEBUG);
            ESDocumentPriceLevel esDocument = new ESDocumentPriceLevel(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain price levels from the accounting system. Please inform us of this issue.", null, null);
            
            List<ESDRecordPriceLevel> dataRecords = new List<ESDRecordPriceLevel>();
            ESDRecordPriceLevel dataRecord = null;

            // These IDs must line up with the 1 to 5 loops in getProductPricing, which write the
            // same level IDs on each price record.
            dataRecord = new ESDRecordPriceLevel();
            dataRecord.keyPriceLevelID = 1.ToString();
            dataRecord.label = "Price Level Default";
            dataRecords.Add(dataRecord);

            dataRecord = new ESDRecordPriceLevel();
            dataRecord.keyPriceLevelID = 2.ToString();
            dataRecord.label = "Price Level A";
            dataRecords.Add(dataRecord);

            dataRecord = new ESDRecordPriceLevel();
            dataRecord.keyPriceLevelID = 3.ToString();
            dataRecord.label = "Price Level B";
            dataRecords.Add(dataRecord);

            dataRecord = new ESDRecordPriceLevel();
            dataRecord.keyPriceLevelID = 4.ToString();
            dataRecord.label = "Price Level C";
            dataRecords.Add(dataRecord);

            dataRecord = new ESDRecordPriceLevel();
            dataRecord.keyPriceLevelID = 5.ToString();
            dataRecord.label = "Price Level D";
            dataRecords.Add(dataRecord);

            Dictionary<string, string> configs = new Dictionary<string, string>();
            // Declares which record fields the receiver should read from each price level record.
            configs.Add("dataFields", "keyPriceLevelID,label");

            esDocument.dataRecords = dataRecords.ToArray();
            esDocument.configs = configs;
            esDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
            esDocument.message = "Data successfully obtained.";
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Price level data obtained from " + CONNECTOR_INTERNAL_NAME + " data source.", "", MessageLogEvent.DEBUG);

            return esDocument;
        }

        public override ESDocumentPrice getProductPricing()
        {
            // Builds price records for every stock item and price level, using an active promotion
            // price when one exists and otherwise a rule-based price from product, category and
            // global rules.
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get product price level prices in " + CONNECTOR_INTERNAL_NAME + ".", "", MessageLogEvent.DEBUG);
            ESDocumentPrice esDocument = new ESDocumentPrice(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain product price level pricing from the accounting system. Please inform us of this issue.", null, null);

            List<ESDRecordPrice> dataRecords = new List<ESDRecordPrice>();
            ESDRecordPrice dataRecord = null;

            bool getSuccess = false;

            Dictionary<string, string> configs = new Dictionary<string, string>();

            // Maps keyed by stock ID: promotion prices and category-level rules collected in the
            // first passes and looked up for each stock row in the final pass.
            Dictionary<int,PricingProductPromotion> productPromotions = new Dictionary<int, PricingProductPromotion>();
            // Stays null if the global pricing table has no rows; it is passed as-is to the price
            // calculation.
            PricingProductRule globalRules = null;
            Dictionary<int, PricingProductRule> productRules = new Dictionary<int, PricingProductRule>();

            // Selects promotion items for promotions with status 1, item status true and a start
            // and end date strictly around the current time. The tax code is left joined so items
            // without a tax code still appear with a null percentage.
            string querySpecialPricing = "SELECT Promotions.promotion_id, Promotions.pricing_type, Promotions.pricing_value, Promotion_Items.Stock_id, Stock.sell, Taxcodes.Percentage FROM (((Stock INNER JOIN Promotion_Items ON Stock.stock_id = Promotion_Items.stock_id) INNER JOIN Promotions ON Promotions.promotion_id = Promotion_Items.promotion_id) LEFT JOIN TaxCodes ON TaxCodes.code = Stock.sales_tax) WHERE Promotions.status = 1 AND Promotion_Items.status = TRUE AND Promotions.start_date < now() AND Promotions.end_date > now() AND Promotions.promotion_id IS NOT NULL";
            // Every stock row is returned; the left join to Pricing_Stock yields null rule columns
            // when a product has no product-level rule.
            string queryAdvPricing = "SELECT Stock.stock_id, DefaultRule, RuleA, RuleB, RuleC, RuleD, DefaultValue, ValueA, ValueB, ValueC, ValueD, Stock.Cost, Stock.Sell, Taxcodes.percentage, Stock.Package, Stock.tax_components FROM ((Stock LEFT JOIN Pricing_Stock ON Stock.stock_id = Pricing_Stock.stock_id) LEFT JOIN TaxCodes ON TaxCodes.code = Stock.sales_tax)";
            // Matches stock to category rules by department name plus both category fields, so
            // only stock whose department and categories all match a Pricing_Categories row gets a
            // category rule.
            string querySubPricing = "SELECT Stock.stock_id, DefaultRule, RuleA, RuleB, RuleC, RuleD, DefaultValue, ValueA, ValueB, ValueC, ValueD FROM (((Departments INNER JOIN Stock ON Stock.dept_id = Departments.dept_id) INNER JOIN Pricing_Categories ON Pricing_Categories.Dept_Name = Departments.dept_name AND Pricing_Categories.Cat1 = Stock.cat1 AND Pricing_Categories.Cat2 = Stock.cat2) LEFT JOIN TaxCodes ON TaxCodes.code = Stock.sales_tax)";
            string queryPricing = "SELECT DefaultRule, RuleA, RuleB, RuleC, RuleD, DefaultValue, ValueA, ValueB, ValueC, ValueD FROM Pricing_global";
            // The package ID is appended to the end of this text for each package product. The
            // three sums give the package's total inc-tax sell, total ex-tax sell (each
            // component's price divided by 1 + its tax rate) and total cost, each weighted by
            // component quantity.
            string queryPackageCost = "SELECT SUM(package.sell_inc * package.quantity), SUM(100 * package.sell_inc / (100 + IIF(Taxcodes.Percentage IS NOT NULL, Taxcodes.Percentage, 0)) * package.quantity), SUM(Cost * package.quantity) FROM ((package INNER JOIN stock ON package.stock_id = stock.stock_id) LEFT JOIN TaxCodes ON TaxCodes.code = Stock.sales_tax) WHERE package_id=";

            try
            {
                //Connection & Initialising ODBC Connection.
                string connectionString = "DSN=" + properties.getAdaptorProperty("DataSourceName") + ";UID=" + properties.getAdaptorProperty("DataSourceUser") + ";PWD=" + properties.getAdaptorProperty("DataSourcePass") + ";";
                OdbcConnection connection = new OdbcConnection(connectionString);
                OdbcCommand commandSpecialPricing = new OdbcCommand(querySpecialPricing, connection);
                OdbcCommand commandPricing = new OdbcCommand(queryAdvPricing, connection);
                OdbcCommand commandSubPricing = new OdbcCommand(querySubPricing, connection);
                OdbcCommand commandGlobalPricing = new OdbcCommand(queryPricing, connection);
                // One command is reused for every package lookup by changing its CommandText per
                // product.
                OdbcCommand commandPackageCost = new OdbcCommand(queryPackageCost, connection);

                connection.Open();
                try
                {
                    //Deal with the promotional prices first
                    OdbcDataReader readerPricing = commandSpecialPricing.ExecuteReader();
                    while (readerPricing.Read())
                    {
                        //Handle special pricing first
                        PricingProductPromotion productPromotion = new PricingProductPromotion();
                        // Column indexes follow the promotion query: 0 promotion ID, 1 pricing
                        // type, 2 pricing value, 3 stock ID, 4 stock sell price, 5 tax percentage.
                        int promotionType = Convert.ToInt32(readerPricing[1]);
                        decimal promotionValue = Convert.ToDecimal(readerPricing[2]);
                        decimal currentStockSell = Convert.ToDecimal(readerPricing[4]);
                        decimal taxRate = 0;
                        // A null tax percentage (no tax code joined) is taken as zero tax.
                        if (!(readerPricing[5] is DBNull)) { taxRate = Convert.ToDecimal(readerPricing[5]); }

                        //There is no price in the promotion item table so just using the current stock sell price.

                        decimal unitPriceIncTax = currentStockSell * (1 + (taxRate / 100));
                        // Stays zero for any pricing type other than 0, 1 or 2, so such promotions
                        // are dropped by the positive-price check below.
                        decimal basePromoPrice = 0;

                        switch (promotionType)
                        {
                            // Type 0 adjusts the inc-tax price by a percentage: with sell 10 and
                            // tax 10, inc-tax is 11, and a value of -20 gives 11 + 11 * -0.2 =
                            // 8.8.
                            case 0:
                                basePromoPrice = unitPriceIncTax + (unitPriceIncTax * (promotionValue / 100));
                                break;
                            // Type 1 adds a fixed amount to the inc-tax price: a value of -1 on an
                            // inc-tax price of 11 gives 10.
                            case 1:
                                basePromoPrice = unitPriceIncTax + promotionValue;
                                break;
                            // Type 2 uses the promotion value directly as the inc-tax price.
                            case 2:
                                basePromoPrice = promotionValue;
                                break;
                        }
                        // Promotion prices of zero or below are never stored, so those products
                        // fall through to rule pricing.
                        if (basePromoPrice > 0)
                        {
                            //Converting the promotion price to a price exclusive of tax.
                            productPromotion.unitPriceExTax = Math.Round((basePromoPrice / (1 + (taxRate / 100))),4);
                            //Get product id
                            int productID = Convert.ToInt32(readerPricing[3]);
                            productPromotion.promotionID = Convert.ToInt32(readerPricing[0]);
                            
                            PricingProductPromotion productPromoCheck = null;
                            if (productPromotions.TryGetValue(productID, out productPromoCheck))
                            {
                                productPromoCheck = productPromotion;
                            }
                            else
                            {
                                productPromotions.Add(productID, productPromotion);
                            }
                            
                        }
                    }

                    //Get global pricing
                    readerPricing = commandGlobalPricing.ExecuteReader();
                    // Only the first global pricing row is used; rules are read as integers and
                    // values as decimals, in the column order of the global query.
                    if (readerPricing.Read())
                    {
                        globalRules = new PricingProductRule();
                        globalRules.defaultRule = Convert.ToInt32(readerPricing[0]);
                        globalRules.ruleA = Convert.ToInt32(readerPricing[1]);
                        globalRules.ruleB = Convert.ToInt32(readerPricing[2]);
                        globalRules.ruleC = Convert.ToInt32(readerPricing[3]);
                        globalRules.ruleD = Convert.ToInt32(readerPricing[4]);
                        globalRules.defaultValue = Convert.ToDecimal(readerPricing[5]);
                        globalRules.valueA = Convert.ToDecimal(readerPricing[6]);
                        globalRules.valueB = Convert.ToDecimal(readerPricing[7]);
                        globalRules.valueC = Convert.ToDecimal(readerPricing[8]);
                        globalRules.valueD = Convert.ToDecimal(readerPricing[9]);
                    }

                    //Get sub pricing.
                    readerPricing = commandSubPricing.ExecuteReader();
                    // Each category rule row is keyed by stock ID, with columns offset by one
                    // because column 0 is the stock ID.
                    while (readerPricing.Read())
                    {
                        PricingProductRule productRule = new PricingProductRule();

                        int stockID = Convert.ToInt32(readerPricing[0]);
                        productRule.defaultRule = Convert.ToInt32(readerPricing[1]);
                        productRule.ruleA = Convert.ToInt32(readerPricing[2]);
                        productRule.ruleB = Convert.ToInt32(readerPricing[3]);
                        productRule.ruleC = Convert.ToInt32(readerPricing[4]);
                        productRule.ruleD = Convert.ToInt32(readerPricing[5]);
                        productRule.defaultValue = Convert.ToDecimal(readerPricing[6]);
                        productRule.valueA = Convert.ToDecimal(readerPricing[7]);
                        productRule.valueB = Convert.ToDecimal(readerPricing[8]);
                        productRule.valueC = Convert.ToDecimal(readerPricing[9]);
                        productRule.valueD = Convert.ToDecimal(readerPricing[10]);

                        PricingProductRule productRuleCheck = null;
                        if (productRules.TryGetValue(stockID,out productRuleCheck))
                        {
                            productRuleCheck = productRule;
                        }
                        else
                        {
                            productRules.Add(stockID, productRule);
                        }
                    }

                    //Get advanced pricing
                    readerPricing = commandPricing.ExecuteReader();
                    // The final pass over all stock rows produces the output records; each product
                    // is priced either from its promotion or from pricing rules, never both.
                    while (readerPricing.Read())
                    {
                        bool shouldPrice = true;
                        int productID = Convert.ToInt32(readerPricing[0]);
                        // Column indexes follow the stock query: 11 cost, 12 sell, 13 tax
                        // percentage, 14 package flag, 15 tax components flag.
                        decimal producSellPrice = Convert.ToDecimal(readerPricing[12]);
                        decimal productCost = Convert.ToDecimal(readerPricing[11]);
                        bool packageBase = Convert.ToBoolean(readerPricing[14]);
                        bool overrideTax = Convert.ToBoolean(readerPricing[15]);
                        //Assuming there is no packages with split tax codes.
                        bool isTaxExComponents = false;
                        decimal taxRate = 0;
                        // A null tax percentage is treated as zero tax.
                        if (!(readerPricing[13] is DBNull)) { taxRate = Convert.ToDecimal(readerPricing[13]); }

                        //Next we check for special prices.
                        if (productPromotions.ContainsKey(productID))
                        {
                            for (int i = 1; i < 6; i++)
                            {
                                //No to Special tag.
                                dataRecord = new ESDRecordPrice();
                                dataRecord.keyProductID = productID.ToString();
                                dataRecord.keyPriceLevelID = i.ToString();
                                dataRecord.keySellUnitID = 1.ToString();
                                dataRecord.price = productPromotions[productID].unitPriceExTax;
                                dataRecord.referenceID = productPromotions[productID].promotionID.ToString();
                                // Reference type "P" with the promotion ID marks the price as
                                // coming from a promotion.
                                dataRecord.referenceType = "P";
                                //In the event that somehow the price couldn't be calculated we use the product's sell price.
                                if(dataRecord.price <= 0)
                                {
                                    dataRecord.price = producSellPrice;
                                }
                                // Promotion records are only emitted when the product's own sell
                                // price is positive, regardless of the promotion price.
                                if(producSellPrice > 0)
                                {
                                    dataRecords.Add(dataRecord);
                                }
                                
                            }
                            
                        }
                        else
                        {
                            //Check if appropriate to get package cost.
                            if (packageBase)
                            {
                                // productID is an int, so the appended text is always a plain
                                // number.
                                commandPackageCost.CommandText = queryPackageCost + productID;
                                OdbcDataReader readerPackageCost = commandPackageCost.ExecuteReader();
                                if (readerPackageCost.Read())
                                {
                                    // A null first sum means the package has no components, so the
                                    // product is not priced at all.
                                    if (!(readerPackageCost[0] is DBNull))
                                    {
                                        producSellPrice = Convert.ToDecimal(readerPackageCost[0]);
                                        decimal packageAddUpSell = Convert.ToDecimal(readerPackageCost[1]);
                                        productCost = Convert.ToDecimal(readerPackageCost[2]);
                                        if(packageAddUpSell > 0)
                                        {
                                            // The effective tax rate is derived from the inc-tax
                                            // and ex-tax totals: 110 inc-tax over 100 ex-tax gives
                                            // (110 / 100) * 100 - 100 = 10.
                                            taxRate = ((producSellPrice / packageAddUpSell) * 100) - 100;
                                        }

                                        // When the tax components flag is set, the derived package
                                        // tax rate is written on each record and may be added to
                                        // the price below.
                                        if (overrideTax)
                                        {
                                            isTaxExComponents = true;
                                        }
                                    }
                                    else
                                    {
                                        shouldPrice = false;
                                    }
                                }
                                else
                                {
                                    shouldPrice = false;
                                }
                                // Closed on every package path, whether or not a row was found,
                                // before the command text changes for the next package product.
                                readerPackageCost.Close();
                            }

                            if (shouldPrice)
                            {
                                PricingProductRule productLevelRule = null;
                                // A null DefaultRule means the product has no row in
                                // Pricing_Stock, so a null product-level rule is passed and only
                                // the category and global rules are available.
                                if (!(readerPricing[1] is DBNull))
                                {
                                    productLevelRule = new PricingProductRule();
                                    productLevelRule.defaultRule = Convert.ToInt32(readerPricing[1]);
                                    productLevelRule.ruleA = Convert.ToInt32(readerPricing[2]);
                                    productLevelRule.ruleB = Convert.ToInt32(readerPricing[3]);
                                    productLevelRule.ruleC = Convert.ToInt32(readerPricing[4]);
                                    productLevelRule.ruleD = Convert.ToInt32(readerPricing[5]);
                                    productLevelRule.defaultValue = Convert.ToDecimal(readerPricing[6]);
                                    productLevelRule.valueA = Convert.ToDecimal(readerPricing[7]);
                                    productLevelRule.valueB = Convert.ToDecimal(readerPricing[8]);
                                    productLevelRule.valueC = Convert.ToDecimal(readerPricing[9]);
                                    productLevelRule.valueD = Convert.ToDecimal(readerPricing[10]);
                                }

                                // Levels 1 to 5 match the price level IDs returned by
                                // getPriceLevels.
                                for (int i = 1; i < 6; i++){
                                    bool calculateIncTax = false;
                                    // The price comes from the product's sell price, tax rate and
                                    // cost together with the product-level rule, the category rule
                                    // map and the global rules. The out flag reports whether the
                                    // result is meant to have tax added.
                                    decimal calculatedPrice = PricingProductRule.getProductLevelPrice(i, productID, producSellPrice, taxRate, productCost, productLevelRule, productRules, globalRules, out calculateIncTax);
                                    // Levels whose calculated price is zero or below get no
                                    // record.
                                    if (calculatedPrice > 0)
                                    {
                                        dataRecord = new ESDRecordPrice();
                                        dataRecord.keyProductID = productID.ToString();
                                        dataRecord.keyPriceLevelID = i.ToString();
                                        dataRecord.price = Math.Round(calculatedPrice, 4);
                                        dataRecord.keySellUnitID = 1.ToString(); //We assume MYOB will never have units.
                                        if (isTaxExComponents)
                                        {
                                            //If tax is overriden then we add the tax rate, if price is specified exclusive then we also set to true.
                                            dataRecord.taxRate = Math.Round(taxRate, 4);
                                            if (calculateIncTax)
                                            {
                                                // Adds tax to an ex-tax result: a calculated price
                                                // of 100 at a 10 rate becomes 100 + 100 * 0.10 =
                                                // 110.0000.
                                                dataRecord.price = Math.Round(calculatedPrice + (calculatedPrice * (taxRate / 100)),4);
                                            }
                                        }
                                        dataRecords.Add(dataRecord);
                                    }
                                }
                            }
                        }
                    }

                    // Declares which record fields the receiver should read from each price
                    // record.
                    configs.Add("dataFields", "keyProductID,keyPriceLevelID,price,keySellUnitID");

                    getSuccess = true;
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Product pricing data obtained from " + CONNECTOR_INTERNAL_NAME + " data source.", querySpecialPricing, MessageLogEvent.DEBUG);
                }
                catch (Exception e)
                {
                    // Any read or conversion failure in the four passes lands here, and every
                    // record collected so far is discarded because getSuccess stays false.
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain product price data from " + CONNECTOR_INTERNAL_NAME + " data source.", e.Message, MessageLogEvent.ERROR);
                    esDocument.message = "An error occurred whilst trying to obtain product price data from " + CONNECTOR_EXTERNAL_NAME + ". Either the data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.";
                    esDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }
                //Closing ODBC connection
                connection.Close();
            }
            catch (Exception e)
            {
                // Failures building, opening or closing the connection are reported as a missing
                // data source connection.
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to " + CONNECTOR_INTERNAL_NAME + " or close its connection.", e.Message, MessageLogEvent.ERROR);
                esDocument.message = "The product prices could not be retrived from " + CONNECTOR_EXTERNAL_NAME + " due to Accounting connector application being unable to connect to " + CONNECTOR_EXTERNAL_NAME + ". Please review the credentials of " + CONNECTOR_EXTERNAL_NAME + " within the Accounting Connector application.";
                esDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
            }

            // Only a full run of all four passes replaces the initial unknown error with the
            // collected records.
            if (getSuccess)
            {
                esDocument.dataRecords = dataRecords.ToArray();
                esDocument.configs = configs;
                esDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
                esDocument.message = "Data successfully obtained.";
            }

            return esDocument;
        }

        /// <summary>
        /// Quantity break pricing is not supported; an empty successful document is returned
        /// without touching the data source.
        /// </summary>
        public override ESDocumentPrice getProductQuantityPricing()
        {
            ESDocumentPrice esDocument = new ESDocumentPrice(WebResultConstants.RESULT_SUCCESS, "No data is set to return from the accounting connector.", new ESDRecordPrice[0], new Dictionary<string, string>());
            return esDocument;
        }

        /// <summary>
        /// Account-specific pricing is not supported; an empty successful document is returned
        /// without touching the data source.
        /// </summary>
        public override ESDocumentPrice getProductAccountPricing()
        {
            ESDocumentPrice esDocument = new ESDocumentPrice(WebResultConstants.RESULT_SUCCESS, "No data is set to return from the accounting connector.", new ESDRecordPrice[0], new Dictionary<string, string>());
            return esDocument;
        }
    }
}
