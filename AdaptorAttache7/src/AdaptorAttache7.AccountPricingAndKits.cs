/*
 * Builds the connector's account pricing, product flag and kit documents from accounting data read
 * over ODBC. getProductAccountPricing runs a fixed sequence of reads on one open connection. It
 * first checks which kinds of special-price rules exist, then optionally builds a custom-field
 * product filter, then reads the product master, the customer master and the active special-price
 * rows. It indexes products and accounts by code, category and group, then hands everything to
 * ProductSpecialPriceRules.calculateSpecialPricingRules. getProductFlagMappings maps each product
 * that has a special price with no customer to one configured flag, while
 * getProductCustomerAccountPrice and getProductKits return successful documents without querying
 * anything. Each method starts from an unknown-error document and overwrites its status and
 * message as its path completes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Data;
using System.Data.Odbc;
using System.Data.SQLite;
using System.Web;
using System.Web.Hosting;
using EcommerceStandardsDocuments;
using ConnectorLibrary;




namespace AdaptorAttache7
{
// ##### START ADAPTOR #####
    public partial class AdaptorAttache7 : Adaptor
    {
        #region getProductAccountPricing
        /// <summary>
        /// Returns a price document whose records come from the special pricing calculation. Every
        /// database step before that calculation has its own catch, which logs the query, closes
        /// the connection and returns a processing-error document at once. Only a finished
        /// calculation sets success, and the end of the method turns that flag into the success
        /// status and message.
        /// </summary>
        public override ESDocumentPrice getProductAccountPricing()
        {
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get account product pricing in " + CONNECTOR_INTERNAL_NAME + ".", "", MessageLogEvent.DEBUG);

            // Starts as an unknown-error document, so a path that neither returns early nor sets
            // success still reports a failure status and message to the caller.
            ESDocumentPrice ESDocumentResponce = new ESDocumentPrice(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain account product pricing from the accounting system. Please inform us of this issue.", null, null);
            List<ESDRecordPrice> ESDRecords = new List<ESDRecordPrice>();
            ESDRecordPrice ESDRecord = null;
            bool success = false;
            Dictionary<string, string> ESDConfigs = new Dictionary<string, string>();

            //Setup lists
            Dictionary<string, ProductPricing> products = new Dictionary<string, ProductPricing>();
            // Products grouped by trimmed PriceCat code. It is filled only when category rules
            // were found, so the calculation can reach every product of a category with one
            // lookup.
            Dictionary<string, List<ProductPricing>> productCategroyTypePricingList = new Dictionary<string, List<ProductPricing>>();
            // Products grouped by trimmed ProductGroup code, filled only when group rules were
            // found.
            Dictionary<string, List<ProductPricing>> productGroupTypePricingList = new Dictionary<string, List<ProductPricing>>();
            // Accounts keyed by trimmed account code. A repeated code makes Add throw, and the
            // account step then reports a processing error.
            Dictionary<string, UserAccountPricing> accounts = new Dictionary<string, UserAccountPricing>();
            // Accounts grouped by SpecialPriceCat, filled only when a customer type of 20 was seen
            // in the special-price table.
            Dictionary<string, List<UserAccountPricing>> accountTypeNumberPricingList = new Dictionary<string, List<UserAccountPricing>>();
            // Accounts grouped by the Cat column, filled only when a customer type of 30 was seen.
            Dictionary<string, List<UserAccountPricing>> accountPricingCatPricingList = new Dictionary<string, List<UserAccountPricing>>();
            // Holds one entry per kept price tier of each active special-price row, in the order
            // the query returns them.
            List<ProductSpecialPriceRules> productSpecialPriceRules = new List<ProductSpecialPriceRules>();

            // Holds product codes that have the configured custom field set. Key and value are
            // both the code; only the keys are checked, when the product filter is applied.
            Dictionary<string, string> filteredProductCustomFieldList = new Dictionary<string, string>();

            // Compared against exactly "Y" and "N". Any other value, including an empty one, lets
            // no product through the filter below, so the product index stays empty.
            string useProductCustomField = properties.getAdaptorProperty("UseProductCustomField");//USE PRODUCT CUSTOM FIELD FLAG
            string whereClauseAdd = "";
            string whereClauseWhere = "";
            // These four flags are set by the two type scans below. While a flag is false, its
            // grouping map stays empty even if the master rows carry codes.
            bool usesProductSpecialPriceCategory = false;
            bool usesProductSpecialPriceGroup = false;
            bool usesUserAccountSpecialPricing = false;
            bool usesUserAccountPricingCat = false;
            string databaseQuery = "";
            string databaseQueryA = "";
            string databaseQueryB = "";
            string databaseQueryC = "";
            string databaseQueryD = "";

            // The "productpricing" mapping is optional. When it is absent, the product query gets
            // no where clause and the final debug log has an empty detail.
            AdaptorDataMapping dataMappingObject = null;
            if(adaptorDataMappingList.ContainsKey("productpricing"))
            {
                dataMappingObject = adaptorDataMappingList["productpricing"];
            }


            // This outer catch handles failures that the step catches do not: building the
            // connection, opening it, and the final close.
            try
            {
                //- Connect to ODBC Data Source.
                OdbcConnection dbConnection = new OdbcConnection(getODBCConnectionString(properties.getAdaptorProperty("DataSourceName"), properties.getAdaptorProperty("DataSourceUserID"), properties.getAdaptorProperty("DataSourceUserPassword")));

                //- SETUP Query to retrieve unique list of product types.
                databaseQuery = setDatabaseSQLQueryHooks("SELECT ProductType FROM {dataTableNamePrefix}PRODUCT_SPECIAL_PRICES GROUP BY ProductType");
                // GROUP BY returns each distinct ProductType once, so the loop below only needs to
                // spot the two values it cares about.
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Attempting to get the different types of special pricing rules applicable to products.", "Query: " + databaseQuery, MessageLogEvent.DEBUG);
                OdbcCommand dbCmd = new OdbcCommand(databaseQuery, dbConnection);
                // Open sits outside the inner try, so a failed open falls to the outer catch and
                // is reported as a missing connection rather than a processing error.
                dbConnection.Open();

                try
                {
                    //Try reading query responce.
                    OdbcDataReader dbReader = dbCmd.ExecuteReader();
                    while (dbReader.Read())
                    {
                        // Values other than 20 and 30 leave both flags unchanged. GetInt32 is
                        // called again in the else branch because the reader column can be read
                        // more than once.
                        if (dbReader.GetInt32(0) == 20) { usesProductSpecialPriceCategory = true;
                        }//Product categories
                        else if (dbReader.GetInt32(0) == 30) { usesProductSpecialPriceGroup = true; }//Product Groups
                    }
                    dbReader.Close();
                }
                catch (Exception err)
                {
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "An error whilst trying to determine products for Account Product Prices.", err.Message + " Query: " + databaseQuery, MessageLogEvent.ERROR);
                    dbConnection.Close();
                    ESDocumentResponce.message = "The account product prices could not be retrived from " + CONNECTOR_EXTERNAL_NAME + " due to a processing error. Please try again later or inform us of the issue.";
                    ESDocumentResponce.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    return ESDocumentResponce;
                }



                //- SETUP Query to retrieve unique list of customer types.
                try 
                {
                    // Same distinct scan on CustomerType. A value of 20 enables grouping by
                    // SpecialPriceCat and 30 enables grouping by Cat in the account pass.
                    databaseQueryA = setDatabaseSQLQueryHooks("SELECT CustomerType FROM {dataTableNamePrefix}PRODUCT_SPECIAL_PRICES GROUP BY CustomerType");
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Attempting to get the different types of special pricing rules applicable to accounts.", "Query: " + databaseQueryA, MessageLogEvent.DEBUG);
                    OdbcCommand dbCmdA = new OdbcCommand(databaseQueryA, dbConnection);
                    OdbcDataReader dbReaderA = dbCmdA.ExecuteReader();
                    while (dbReaderA.Read())
                    {
                        if (dbReaderA.GetInt32(0) == 20)
                        {
                            usesUserAccountSpecialPricing = true;
                        }//Customer Groups/Types
                        else if (dbReaderA.GetInt32(0) == 30) { usesUserAccountPricingCat = true; }//Customer Price Cat
                    }
                    dbReaderA.Close();
                }
                catch (Exception err)
                {
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "An error whilst trying to determine accounts for Account Product Prices.", err.Message + " Query: " + databaseQueryA, MessageLogEvent.ERROR);
                    dbConnection.Close();
                    ESDocumentResponce.message = "The account product prices could not be retrived from " + CONNECTOR_EXTERNAL_NAME + " due to a processing error. Please try again later or inform us of the issue.";
                    ESDocumentResponce.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    return ESDocumentResponce;
                }

                try
                {
                    //- SETUP Query to generate a custom flag mapping list if configuration setting is used
                    if (useProductCustomField == "Y")
                    {
                        try
                        {
                            // The ODBC provider binds "?" markers by position, so the single
                            // parameter added below fills FldNo. Only rows whose BooleanFld is 'Y'
                            // are returned.
                            databaseQueryD = setDatabaseSQLQueryHooks("SELECT Code FROM {dataTableNamePrefix}PRODUDEFDATA WHERE FldNo=? AND BooleanFld='Y'");
                            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Attempting to get a list of active products based on a set custom field", "Query: " + databaseQueryD, MessageLogEvent.DEBUG);
                            OdbcCommand dbCmdD = new OdbcCommand(databaseQueryD, dbConnection);
                            // The field number comes from the adaptor property as a string and is
                            // passed through unchanged.
                            dbCmdD.Parameters.AddWithValue("@FldNo", properties.getAdaptorProperty("ProductCustomFieldID"));
                            OdbcDataReader dbReaderD = dbCmdD.ExecuteReader();
                            while (dbReaderD.Read())
                            {
                                // A code returned twice makes Add throw. The inner catch wraps it,
                                // and the outer step catch logs it with databaseQueryC, which is
                                // still empty at that point.
                                filteredProductCustomFieldList.Add(dbReaderD[0].ToString().Trim(), dbReaderD[0].ToString().Trim());
                            }
                            dbReaderD.Close();
                        }
                        catch (Exception err)
                        {
                            // Wrapping keeps the original message and inner exception, so the
                            // product step's catch reports the custom-field failure as a
                            // processing error.
                            throw new Exception("An error occurred whilst trying obtain list of products to obtain pricing for, error message: " + err.Message, err);
                        }
                    }

                    //- SETUP QUERY to grab list of products
                    if (dataMappingObject != null && dataMappingObject.builtDataQuery.Length > 0)
                    {
                        // The where clause is used only when the mapping has a built query. It is
                        // appended verbatim after the table name, so it must begin with its own
                        // WHERE keyword if it is non-empty.
                        whereClauseWhere = dataMappingObject.builtDataQueryWhereClause;
                    }
                    // The reads below depend on this column order: 0 Code, 1 to 6 SalesPrice1 to
                    // 6, 7 to 9 DiscPerc1 to 3, 10 PriceCat, 11 ProductGroup, 12 AllowDisc.
                    databaseQueryC = setDatabaseSQLQueryHooks("SELECT Code, SalesPrice1, SalesPrice2, SalesPrice3, SalesPrice4, SalesPrice5, SalesPrice6, DiscPerc1,  DiscPerc2,  DiscPerc3, PriceCat, ProductGroup, AllowDisc FROM {dataTableNamePrefix}PRODUCT_MASTER " + whereClauseWhere);
                    
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Attempting to get a list of active products.", "Query: " + databaseQueryC, MessageLogEvent.DEBUG);
                    OdbcCommand dbCmdC = new OdbcCommand(databaseQueryC, dbConnection);
                    OdbcDataReader dbReaderC = dbCmdC.ExecuteReader();
                    while (dbReaderC.Read())
                    {
                        //Get the product code
                        string productCode = dbReaderC.GetString(0).Trim();

                        //if true then we must check if product is slatted for active prices
                        if (useProductCustomField == "N" || (useProductCustomField == "Y" && filteredProductCustomFieldList.ContainsKey(productCode)))
                        {
                            // Each field is read by ordinal. A NULL price, discount or AllowDisc
                            // makes GetDouble or GetString throw, which ends the step with a
                            // processing error.
                            ProductPricing productObject = new ProductPricing();
                            productObject.keyProductID = productCode;
                            productObject.price1 = dbReaderC.GetDouble(1);
                            productObject.price2 = dbReaderC.GetDouble(2);
                            productObject.price3 = dbReaderC.GetDouble(3);
                            productObject.price4 = dbReaderC.GetDouble(4);
                            productObject.price5 = dbReaderC.GetDouble(5);
                            productObject.price6 = dbReaderC.GetDouble(6);
                            productObject.discount1 = dbReaderC.GetDouble(7);
                            productObject.discount2 = dbReaderC.GetDouble(8);
                            productObject.discount3 = dbReaderC.GetDouble(9);
                            productObject.allowDiscounting = dbReaderC.GetString(12);
                            // The product is indexed by code before grouping. A repeated code
                            // throws here, so codes must be unique in the product query result.
                            products.Add(productObject.keyProductID, productObject);

                            //Category
                            if (usesProductSpecialPriceCategory && dbReaderC[10] != DBNull.Value && !String.IsNullOrWhiteSpace(dbReaderC.GetString(10)))
                            {
                                // The DBNull test runs before GetString, so NULL and
                                // whitespace-only categories are skipped. Trimming makes "A " and
                                // "A" share one list.
                                string productCategoryCode = dbReaderC.GetString(10).Trim();
                                if (productCategroyTypePricingList.ContainsKey(productCategoryCode))
                                {
                                    productCategroyTypePricingList[productCategoryCode].Add(productObject);
                                }
                                else
                                {
                                    // The first product of a category creates its list; later
                                    // products with the same code append to it.
                                    productCategroyTypePricingList.Add(productCategoryCode, new List<ProductPricing> { productObject });
                                }
                            }

                            //Group
                            if (usesProductSpecialPriceGroup && dbReaderC[11] != DBNull.Value && !String.IsNullOrWhiteSpace(dbReaderC.GetString(11)))
                            {
                                string productGroupCode = dbReaderC.GetString(11).Trim();
                                if (productGroupTypePricingList.ContainsKey(productGroupCode))
                                {
                                    productGroupTypePricingList[productGroupCode].Add(productObject);
                                }
                                else
                                {
                                    // Same grouping pattern as categories, applied to ProductGroup
                                    // codes.
                                    productGroupTypePricingList.Add(productGroupCode, new List<ProductPricing> { productObject });
                                }
                            }
                        }
                    }
                    dbReaderC.Close();
                    // Nothing after the product pass reads the filter, so it is emptied here.
                    filteredProductCustomFieldList.Clear();
                }
                catch (Exception err)
                {
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "An error whilst trying to obtain products for Account Product Prices.", err.Message + " Query: " + databaseQueryC, MessageLogEvent.ERROR);
                    dbConnection.Close();
                    ESDocumentResponce.message = "The account product prices could not be retrived from " + CONNECTOR_EXTERNAL_NAME + " due to a processing error. Please try again later or inform us of the issue.";
                    ESDocumentResponce.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    return ESDocumentResponce;
                }
                
                

                //- SETUP QUERY to grab list of accounts
                try
                {
                    // whereClauseAdd is still empty here, so every customer master row is read.
                    // The columns are 0 Code, 1 DiscCat, 2 SpecialPriceCat, 3 Cat and 4 PriceCat.
                    databaseQueryB = setDatabaseSQLQueryHooks("SELECT Code, DiscCat, SpecialPriceCat, Cat, PriceCat FROM {dataTableNamePrefix}CUSTOMER_MASTER " + whereClauseAdd);
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Attempting to get a list of active user accounts.", "Query: " + databaseQueryB, MessageLogEvent.DEBUG);
                    OdbcCommand dbCmdB = new OdbcCommand(databaseQueryB, dbConnection);
                    OdbcDataReader dbReaderB = dbCmdB.ExecuteReader();
                    while (dbReaderB.Read())
                    {
                        UserAccountPricing accountObject = new UserAccountPricing();
                        accountObject.accountingAccountID = dbReaderB.GetString(0).Trim();
                        // GetChar reads a single character, so DiscCat and PriceCat are kept as
                        // one-character codes.
                        accountObject.discCat = dbReaderB.GetChar(1);
                        accountObject.priceCat = dbReaderB.GetChar(4);
                        accounts.Add(accountObject.accountingAccountID, accountObject);

                        //Special Price Category or Code
                        if (usesUserAccountSpecialPricing && dbReaderB[2] != DBNull.Value && !String.IsNullOrWhiteSpace(dbReaderB.GetString(2)))
                        {
                            // SpecialPriceCat from column 2 is trimmed and grouped, using the same
                            // pattern as the product categories.
                            string accountSpecialPriceCategoryCode = dbReaderB.GetString(2).Trim();
                            if (accountTypeNumberPricingList.ContainsKey(accountSpecialPriceCategoryCode))
                            {
                                accountTypeNumberPricingList[accountSpecialPriceCategoryCode].Add(accountObject);
                            }
                            else
                            {
                                accountTypeNumberPricingList.Add(accountSpecialPriceCategoryCode, new List<UserAccountPricing> { accountObject });
                            }
                        }

                        //Category
                        if (usesUserAccountPricingCat && dbReaderB[3] != DBNull.Value && !String.IsNullOrWhiteSpace(dbReaderB.GetString(3)))
                        {
                            // The Cat code from column 3 is trimmed before grouping. Each grouped
                            // account also writes one debug line with the code in quotes.
                            string accountPricingCatCode = dbReaderB.GetString(3).Trim();
                            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Adding Account", " Price Cat: '" + accountPricingCatCode + "'", MessageLogEvent.DEBUG);
                            if (accountPricingCatPricingList.ContainsKey(accountPricingCatCode))
                            {
                                accountPricingCatPricingList[accountPricingCatCode].Add(accountObject);
                            }
                            else
                            {
                                accountPricingCatPricingList.Add(accountPricingCatCode, new List<UserAccountPricing> { accountObject });
                            }
                        }
                    }
                    dbReaderB.Close();
                }
                catch (Exception err)
                {
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "An error whilst trying to obtain accounts for Account Product Prices.", err.Message + " Query: " + databaseQueryB, MessageLogEvent.ERROR);
                    dbConnection.Close();
                    ESDocumentResponce.message = "The account product prices could not be retrived from " + CONNECTOR_EXTERNAL_NAME + " due to a processing error. Please try again later or inform us of the issue.";
                    ESDocumentResponce.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    return ESDocumentResponce;
                }
                
                
                //- SETUP QUERY to complete special price object list
                int recordNumber = 0;
                // recordNumber and priceLevel are declared outside the try so the catch can log
                // which row and tier were being read when a read failed.
                int priceLevel = 0;
                try
                {

                    // Column layout: 0 LevelNum, 1 CustomerType, 2 Customer, 3 ProductType, 4
                    // Product, 5 StartDate, 6 EndDate, then ten tiers of seven columns starting at
                    // column 7. The tenth tier uses the column names PriceAddn10, PriceRedn10 and
                    // DiscPer10.
                    databaseQueryD = setDatabaseSQLQueryHooks("SELECT " +
                        "LevelNum, " + //1
                        "CustomerType, Customer, ProductType, Product, StartDate, EndDate, " + //6
                        "MaxQty1, PriceCode1, Price1, PriceAdd1, PriceReduce1, DiscCode1, DiscPerc1, " + //7
                        "MaxQty2, PriceCode2, Price2, PriceAdd2, PriceReduce2, DiscCode2, DiscPerc2, " + //7
                        "MaxQty3, PriceCode3, Price3, PriceAdd3, PriceReduce3, DiscCode3, DiscPerc3, " + //7
                        "MaxQty4, PriceCode4, Price4, PriceAdd4, PriceReduce4, DiscCode4, DiscPerc4, " + //7
                        "MaxQty5, PriceCode5, Price5, PriceAdd5, PriceReduce5, DiscCode5, DiscPerc5, " + //7
                        "MaxQty6, PriceCode6, Price6, PriceAdd6, PriceReduce6, DiscCode6, DiscPerc6, " + //7
                        "MaxQty7, PriceCode7, Price7, PriceAdd7, PriceReduce7, DiscCode7, DiscPerc7, " + //7
                        "MaxQty8, PriceCode8, Price8, PriceAdd8, PriceReduce8, DiscCode8, DiscPerc8, " + //7
                        "MaxQty9, PriceCode9, Price9, PriceAdd9, PriceReduce9, DiscCode9, DiscPerc9, " + //7
                        "MaxQty10, PriceCode10, Price10, PriceAddn10, PriceRedn10, DiscCode10, DiscPer10 " + //7
                        "FROM {dataTableNamePrefix}PRODUCT_SPECIAL_PRICES " + 
                        "WHERE CustomerType <> 110 AND ((Customer IS NOT NULL AND Product IS NOT NULL) OR (Customer IS NOT NULL AND Product IS NULL) OR (Customer IS NULL AND Product IS NOT NULL)) " +
                        "AND ((StartDate <= '" + DateTime.Now.ToString("yyyy-MM-dd") + "' AND EndDate >= '" + DateTime.Now.ToString("yyyy-MM-dd") + "') " +
                        "OR (StartDate IS NULL AND EndDate IS NULL)) ORDER BY CustomerType ASC, Customer DESC, ProductType ASC, Product DESC, StartDate DESC");

                    // The three OR'ed Customer and Product cases together keep any row where at
                    // least one of them is set. Today's date is inserted as a yyyy-MM-dd literal;
                    // rows are kept when today falls inside their range or both dates are NULL. A
                    // row with only one date set is dropped, and CustomerType 110 rows are
                    // excluded.
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Attempting to get a list of all active special pricing rules.", "Query: " + databaseQueryD, MessageLogEvent.DEBUG);
                    OdbcCommand dbCmdD = new OdbcCommand(databaseQueryD, dbConnection);
                    OdbcDataReader dbReaderD = dbCmdD.ExecuteReader();
                    while (dbReaderD.Read())
                    {
                        // LevelNum gives the number of tier groups to read for this row.
                        // recordNumber counts rows from 1 for the error log.
                        int levelNumber = dbReaderD.GetInt32(0);
                        recordNumber++;

                        // Runs pLevel from 1 to LevelNum inclusive. A row with LevelNum 0 produces
                        // no rules.
                        for (int pLevel = 1; pLevel < levelNumber + 1; pLevel++)
                        {
                            // Worked example: tier 1 gives 7, so MaxQty1 is column 7, PriceCode1
                            // column 8 and DiscPerc1 column 13. Tier 3 gives 21 to 27, and tier 10
                            // gives 70 to 76.
                            int pLevelIndex = (pLevel * 7);

                            priceLevel = pLevel;

                            // A tier whose PriceCode is NULL is skipped, but the loop still reads
                            // the higher tiers of the same row.
                            if (dbReaderD[1 + pLevelIndex] is DBNull) { continue; }//Skip empty specials list
                            ProductSpecialPriceRules specialPricingRule = new ProductSpecialPriceRules();
                            // The header columns are copied into each tier's rule. A row with
                            // three filled tiers can therefore yield three rules that share
                            // customer, product and dates but differ in quantity and price.
                            specialPricingRule.customerType = Convert.ToInt32(dbReaderD[1]);
                            specialPricingRule.productType = Convert.ToInt32(dbReaderD[3]);
                            
                            //Account Code
                            if (!(dbReaderD[2] is DBNull))
                            {
                                // Customer and Product stay unset on the rule when NULL. The query
                                // guarantees that at least one of them is present.
                                specialPricingRule.keyAccountID = dbReaderD.GetString(2).Trim();
                            }

                            //Product ID
                            if (!(dbReaderD[4] is DBNull))
                            {
                                specialPricingRule.keyProductID = dbReaderD.GetString(4).Trim();
                            }


                            //Start Date
                            if (!(dbReaderD[5] is DBNull)) { specialPricingRule.startDate = dbReaderD.GetDate(5); }

                            //End Date
                            if (!(dbReaderD[6] is DBNull)) { specialPricingRule.endDate = dbReaderD.GetDate(6); }


                            // Dates were set above only when present. The tier values below are
                            // read by fixed offsets from pLevelIndex.
                            specialPricingRule.maxQty = dbReaderD.GetDouble((0 + pLevelIndex));
                            specialPricingRule.priceCode = Convert.ToInt32(dbReaderD[1 + pLevelIndex]);
                            specialPricingRule.price = dbReaderD.GetDouble((2 + pLevelIndex));
                            specialPricingRule.priceAdd = dbReaderD.GetDouble((3 + pLevelIndex));
                            specialPricingRule.priceReduce = dbReaderD.GetDouble((4 + pLevelIndex));
                            specialPricingRule.discCode = Convert.ToInt32(dbReaderD[5 + pLevelIndex]);
                            specialPricingRule.discPerc = dbReaderD.GetDouble((6 + pLevelIndex));

                            //Only add rules that change the price or apply a discount.
                            if(specialPricingRule.priceCode != 0 || specialPricingRule.priceAdd != 0 || specialPricingRule.priceReduce != 0 || specialPricingRule.discCode != 0)
                            {
                                // A tier is kept only when priceCode, priceAdd, priceReduce or
                                // discCode is non-zero. For example, Price 12.5 with all four of
                                // those at 0 is dropped, and so is a non-zero DiscPerc with
                                // DiscCode 0.
                                productSpecialPriceRules.Add(specialPricingRule);
                            }
                        }
                    }
                    dbReaderD.Close();
                }
                catch (Exception err)
                {
                    // The detail adds the row count and tier. "recordNumber: 4 price level: 2"
                    // points at the second tier of the fourth row read.
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "An error whilst trying to obtain accounts for Account Product Prices.", err.Message + " Query: " + databaseQueryD + "\r\nrecordNumber: " + recordNumber + " price level: " + priceLevel, MessageLogEvent.ERROR);
                    dbConnection.Close();
                    ESDocumentResponce.message = "The account product prices could not be retrived from " + CONNECTOR_EXTERNAL_NAME + " due to a processing error. Please try again later or inform us of the issue.";
                    ESDocumentResponce.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    return ESDocumentResponce;
                }
                


                //SETUP QUERY to complete account product list
                try
                {
                    // The collected rules and all six indexes are passed together, and the
                    // returned records become the document data. If this call throws, success
                    // stays false and the error status set below is returned.
                    ESDocumentResponce.dataRecords = ProductSpecialPriceRules.calculateSpecialPricingRules(productSpecialPriceRules, products, productCategroyTypePricingList, productGroupTypePricingList, accounts, accountTypeNumberPricingList, accountPricingCatPricingList);
                    // Lists the fields the price records carry. The configs are attached only on
                    // success.
                    ESDConfigs.Add("dataFields", "keyProductID,keyAccountID,price,quantity,keySellUnitID");
                    success = true; //Succesful data source connection.
                    // The debug detail shows the mapping's built query after hooks are applied, or
                    // an empty string when no mapping exists.
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Account Product Pricing data obtained from " + CONNECTOR_INTERNAL_NAME + " data source.", (dataMappingObject != null ? setDatabaseSQLQueryHooks(dataMappingObject.builtDataQuery) : ""), MessageLogEvent.DEBUG);
                }
                catch (Exception err)
                {
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to calculate account product price data from " + CONNECTOR_INTERNAL_NAME + " data source.", err.Message, MessageLogEvent.ERROR);
                    ESDocumentResponce.message = "An error occurred whilst trying to calculate account product price data from " + CONNECTOR_EXTERNAL_NAME + " due to a data error. Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.";
                    ESDocumentResponce.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }



                // Reached whether the calculation succeeded or failed. Each earlier failure closes
                // the connection itself before returning.
                dbConnection.Close();
            }
            catch (Exception err)
            {
                // A failure here means the connection could not be built, opened or closed, so it
                // is reported as a missing connection rather than a processing error.
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to " + CONNECTOR_INTERNAL_NAME + " or close its connection.", err.Message, MessageLogEvent.ERROR);
                ESDocumentResponce.message = "The account product prices could not be retrived from " + CONNECTOR_EXTERNAL_NAME + " due to Accounting connector application being unable to connect to " + CONNECTOR_EXTERNAL_NAME + ". Please review the credentials of " + CONNECTOR_EXTERNAL_NAME + " within the Accounting Connector application.";
                ESDocumentResponce.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
            }



            //Send responce
            if (success)
            {
                // Success replaces the status and message set on any earlier path with the success
                // values.
                ESDocumentResponce.configs = ESDConfigs;
                ESDocumentResponce.resultStatus = WebResultConstants.RESULT_SUCCESS;
                ESDocumentResponce.message = "Data successfully obtained.";
            }



            return ESDocumentResponce;
        }
        #endregion


        #region getProductCustomerAccountPrice
        /// <summary>
        /// Answers without touching the data source. The document comes back with success status,
        /// empty configs and the message below, and its records stay as the constructor left them.
        /// </summary>
        public override ESDocumentCustomerAccountEnquiryProductPrice getProductCustomerAccountPrice(string keyCustomerAccountID, string keyProductID, decimal quantity)
        {
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get account product pricing in " + CONNECTOR_INTERNAL_NAME + ".", "", MessageLogEvent.DEBUG);

            ESDocumentCustomerAccountEnquiryProductPrice ESDocumentResponce = new ESDocumentCustomerAccountEnquiryProductPrice(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain a product's price for an account from the accounting system. Please inform us of this issue.", null, null);
            List<ESDRecordCustomerAccountEnquiryProductPrice> ESDRecords = new List<ESDRecordCustomerAccountEnquiryProductPrice>();
            Dictionary<string, string> ESDConfigs = new Dictionary<string, string>();
            bool success = false;

            // success is set directly, so the block below runs on every call.
            success = true;
            if (success)
            {
                ESDocumentResponce.configs = ESDConfigs;
                ESDocumentResponce.resultStatus = WebResultConstants.RESULT_SUCCESS;
                ESDocumentResponce.message = "No data is set to return from the accounting connector.";
            }
            return ESDocumentResponce;
        }
        #endregion


        #region getProductFlagMappings
        /// <summary>
        /// Flags every product that has a special price not tied to a customer, using one flag ID
        /// taken from the adaptor properties. The export runs only when both the enable property
        /// and the ID are set.
        /// </summary>
        public override ESDocumentFlag getProductFlagMappings()
        {
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get Product Flags in " + CONNECTOR_INTERNAL_NAME + ".", "", MessageLogEvent.DEBUG);

            ESDocumentFlag ESDocumentResponce = new ESDocumentFlag(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain Product Flags from the accounting system. Please inform us of this issue.", new ESDRecordFlagMapping[0], null);
            List<ESDRecordFlagMapping> ESDRecords = new List<ESDRecordFlagMapping>();
            List<ESDRecordFlag> ESDFlagRecords = new List<ESDRecordFlag>();
            ESDRecordFlagMapping ESDRecord = null;
            bool success = false;
            Dictionary<string, string> ESDConfigs = new Dictionary<string, string>();
            // Keeps special-price rows with no customer (NULL or blank after LTRIM), ProductType
            // 10 and a non-blank product. GROUP BY returns each product once, so each product gets
            // exactly one mapping.
            string databaseQueryA = this.setDatabaseSQLQueryHooks("SELECT Product FROM {dataTableNamePrefix}PRODUCT_SPECIAL_PRICES WHERE (Customer IS NULL OR LTRIM(Customer) = '') AND ProductType=10 AND RTRIM(Product) <> '' AND Product IS NOT NULL GROUP BY Product");
            string flagSpecialPricedProducts = properties.getAdaptorProperty("FlagSpecialPricedProducts");
            string flagSpecialPricedProductsID = properties.getAdaptorProperty("SpecialPricedProductFlagID").Trim();


            // The enable property must be exactly "Y", and the flag ID must be non-empty after
            // trimming.
            if (flagSpecialPricedProducts == "Y" && flagSpecialPricedProductsID != "")
            {
                //CONNECT TO DATA SOURCE
                try
                {
                    //Connect
                    OdbcConnection dbConnection = new OdbcConnection(getODBCConnectionString(properties.getAdaptorProperty("DataSourceName"), properties.getAdaptorProperty("DataSourceUserID"), properties.getAdaptorProperty("DataSourceUserPassword")));
                    OdbcCommand dbCmdA = new OdbcCommand(databaseQueryA, dbConnection);
                    // Open sits inside the outer try, so a connection failure reports the
                    // connection-missing status.
                    dbConnection.Open();

                    //Query
                    try
                    {
                        OdbcDataReader dbReaderA = dbCmdA.ExecuteReader();
                        while (dbReaderA.Read())
                        {
                            // Each distinct product maps to the same configured flag ID.
                            ESDRecord = new ESDRecordFlagMapping();
                            ESDRecord.keyProductID = dbReaderA[0].ToString().Trim();
                            ESDRecord.keyFlagID = flagSpecialPricedProductsID;
                            ESDRecords.Add(ESDRecord);
                        }

                        // One flag record is built from the ID, which is reused as both code and
                        // name. It is added even when the query returned no products.
                        ESDRecordFlag ESDFlagRecord = new ESDRecordFlag();
                        ESDFlagRecord.keyFlagID = flagSpecialPricedProductsID;
                        ESDFlagRecord.flagCode = flagSpecialPricedProductsID;
                        ESDFlagRecord.flagName = flagSpecialPricedProductsID;

                        ESDFlagRecords.Add(ESDFlagRecord);

                        ESDConfigs.Add("dataFields", "keyProductID,keyFlagID");
                        // success is set only after every row was read, so a failing read leaves
                        // the error status from the catch below.
                        success = true; //Succesful data source connection.
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Product Flag data obtained from Attache7 data source.", (databaseQueryA), MessageLogEvent.DEBUG);
                    }
                    catch (Exception err)
                    {
                        // On a query failure, dataRecords stays the empty array from the
                        // constructor and flagRecords is not assigned.
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain Product Flags data from " + CONNECTOR_INTERNAL_NAME + " data source.", err.Message + " Query: " + databaseQueryA, MessageLogEvent.ERROR);
                        ESDocumentResponce.message = "An error occurred whilst trying to obtain Product Flags data from Attache. Either Attache's data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.";
                        ESDocumentResponce.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }

                    // Runs after the query whether it succeeded or failed. A failing close goes to
                    // the outer catch.
                    dbConnection.Close();
                }
                catch (Exception err)
                {
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to Attache datasource or close its connection.", err.Message, MessageLogEvent.ERROR);
                    ESDocumentResponce.message = "The Product Flags could not be retrived from Attache due to Accounting connector application being unable to connect to Attache. Please review the credentials of Attache within the Accounting Connector application.";
                    ESDocumentResponce.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }
            }
            else
            {
                //config not set
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to obtain Product Flags since the export has not been configured.", "", MessageLogEvent.ERROR);
                // This branch logs at error level, but it then sets success, so the final block
                // replaces this message with the success message and returns empty arrays.
                ESDocumentResponce.message = "The Product Flags could not be retrived from Attache since the export has not been configured. Please review the credentials of Attache within the Accounting Connector application.";
                success = true;
            }

            //Send responce
            if (success)
            {
                // In the unconfigured branch both lists are empty, so the document carries no
                // mappings and no flag.
                ESDocumentResponce.dataRecords = ESDRecords.ToArray();
                ESDocumentResponce.flagRecords = ESDFlagRecords.ToArray();
                ESDocumentResponce.configs = ESDConfigs;
                ESDocumentResponce.resultStatus = WebResultConstants.RESULT_SUCCESS;
                ESDocumentResponce.message = "Data successfully obtained.";
            }

            return ESDocumentResponce;
        }
        #endregion




        #region getProductKits
        /// <summary>
        /// Returns a successful kit document without querying the data source. Its data records are
        /// empty and its dataFields config is an empty string.
        /// </summary>
        public override ESDocumentKit getProductKits()
        {
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get Product Kit Components in " + CONNECTOR_INTERNAL_NAME + ".", "", MessageLogEvent.DEBUG);

            ESDocumentKit ESDocumentResponce = new ESDocumentKit(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain Product Kit Components from the accounting system. Please inform us of this issue.", new ESDRecordKitComponent[0], null);
            List<ESDRecordKitComponent> ESDRecords = new List<ESDRecordKitComponent>();
            ESDRecordKitComponent ESDRecord = null;
            bool success = false;
            Dictionary<string, string> ESDConfigs = new Dictionary<string, string>();

            success = true;

            // dataFields is added empty, because no component fields are exported.
            ESDConfigs.Add("dataFields", "");

            //Send responce
            if (success)
            {
                // ESDRecords is never filled, so this produces an empty array, the same as the
                // constructor's default.
                ESDocumentResponce.dataRecords = ESDRecords.ToArray();
                ESDocumentResponce.configs = ESDConfigs;
                ESDocumentResponce.resultStatus = WebResultConstants.RESULT_SUCCESS;
                ESDocumentResponce.message = "Data successfully obtained.";
            }

            return ESDocumentResponce;
        }
        #endregion



    }
    // ##### END ####
}
