/*
 * Reads accounts, product price levels, contract lines and discount matrices from the accounting
 * database over ODBC and turns them into ESDRecordPrice records, plus a map from price group ID to
 * account IDs. The static methods share state only through dictionaries the caller owns, so the
 * order of calls matters. getCustomerAccounts fills the account and level maps that the contract
 * steps filter on. getProductPriceLevelPricing fills the per-unit level prices, unit divisors and
 * category lists that later steps read. Prices are keyed by lower-cased product ID and a level
 * index 0 to 15, trade columns first and then retail. generateAccountGroupProductPrices runs last
 * and combines everything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Odbc;
using System.Data.SqlClient;
using ConnectorLibrary;
using EcommerceStandardsDocuments;

namespace AdaptorEllanor29
{
    /// <summary>
    /// Generate Product Price Contract Account Pricing.
    /// Pricing can be Product Price Level based, per user account, Contract pricing based, per user account or Quantity Pricing breaks based.
    /// It can also make ESDRecordProductPrice contract pricing based off category, Discount Matrix based per category or a combination of these.
    /// </summary>
    public class ProductAccountPricingGenerator
    {
        /// <summary>
        /// Decimal places used with MidpointRounding.AwayFromZero when pack break prices are
        /// divided and when discount matrix percentages or cents are applied. For example, a break
        /// price of 20.00 over a pack of 12 gives 1.666666… and is stored as 1.6667.
        /// </summary>
        public static int PRICE_ROUNDING_PLACES = 4;
        public static int PRICE_STORED_UNIT = 1;
        public static int PRICE_STORED_PACK = 2;
        public static int ELLANOR_HIGHEST_PRICE_LEVEL = 7; //Ellanor only has 0 to 7 levels.
        public static int ELLANOR_PRICE_GROUPS_TOTAL = 2; // Always has 2 Price level Data Groups.
        /// <summary>
        /// Every per-level loop in this class runs index 0 to 15. Index 0 to 7 is the first price
        /// group and index 8 to 15 the second, and prices, breaks and pricing IDs all use this same
        /// index.
        /// </summary>
        public static int ELLANOR_MAX_PRICE_LEVELS = 16; //Ellanor has 16 level price but some are shared
        /// <summary>
        /// Used as the split point between the two groups. An index below 8 reads a mapped field
        /// ending "0N", where N is the index. Any other index reads a field ending "1N", where N is
        /// the index minus 8, so index 11 reads priceLevel13 or priceBreak13.
        /// </summary>
        public static int ELLANOR_HIGHEST_PRICE_GROUP1_LEVEL = 8; //Price group 0 goes from 00 to 07, Price group 1 is 10 to 17
        /// <summary>
        /// Values of a contract line's lineType column. Type 0 takes the line's own level prices
        /// less any discount. Type 1 discounts the product's stored level price. Type 2 discounts
        /// the stored level price of every product in the line's category. Type 3 applies per-level
        /// percentages from priceBreakDiscount fields to a category.
        /// </summary>
        private const int CONTRACT_LINE_TYPE_ID_PRICE_AND_DISCOUNT = 0;
        private const int CONTRACT_LINE_TYPE_ID_DISCOUNT_ONLY = 1;
        private const int CONTRACT_LINE_TYPE_ID_CATEGORY_DISCOUNT_ONLY = 2;
        private const int CONTRACT_LINE_TYPE_ID_CATEGORY_DISCOUNT_BREAKS = 3;
        /// <summary>
        /// Values of the line's lineDiscountType column, compared in every discount switch. Any
        /// other value matches no case. That leaves a type 0 price as read, and a type 1 price at
        /// zero, so no type 1 price is stored.
        /// </summary>
        private const int CONTRACT_DISCOUNT_TYPE_ID_PERCENTAGE = 80;
        private const int CONTRACT_DISCOUNT_TYPE_ID_DOLLAR = 68;
        private const int CONTRACT_DISCOUNT_TYPE_ID_CENTS = 67;

        /// <summary>
        /// Obtain all customer accounts and build the required AccountClassPrice, stored pricing group
        /// Fields and customer's discount matrix ID.
        /// </summary>
        /// <param name="databaseConnection"></param>
        /// <param name="SQLFromClause"></param>
        /// <param name="userAccounts"></param>
        /// <param name="keyAccountIDs"></param>
        /// <param name="discountMatrixAccountIDs"></param>
        /// <param name="keyPriceLevelIDs"></param>
        public static void getCustomerAccounts(OdbcConnection databaseConnection, string SQLFromClause, ref List<ESDRecordCustomerAccount> userAccounts, ref Dictionary<string, string> keyAccountIDs, ref Dictionary<string, List<string>> discountMatrixAccountIDs, ref HashSet<string> keyPriceLevelIDs, AdaptorEllanor29 adaptor)
        {
            // The caller's SQLFromClause decides which debtor rows are read. The four aliased
            // columns are then read by name, so the clause must expose DEBTORS_MASTER_FILE under
            // that name.
            string SELECT_CUSTOMER_ACCOUNTS_SQL = "SELECT DEBTORS_MASTER_FILE.DBT_NO AS AccountingAccountID, DEBTORS_MASTER_FILE.DBT_PRGROUP AS PriceGroup, DEBTORS_MASTER_FILE.DBT_DEFPRICE AS PriceLevel, DEBTORS_MASTER_FILE.DBT_DSCNT AS DiscountID " + SQLFromClause;
            MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Attempting to obtain accounts from accounting system.", "SQL Query: " + SELECT_CUSTOMER_ACCOUNTS_SQL, MessageLogEvent.DEBUG);
            ESDRecordCustomerAccount userAccount = null;
            OdbcCommand command = new OdbcCommand(SELECT_CUSTOMER_ACCOUNTS_SQL, databaseConnection);
            OdbcDataReader reader;
            reader = command.ExecuteReader();
            List<string> tempAccountIDs = null;
            // Each row becomes one account and updates three lookups. A repeated account ID adds a
            // second entry to userAccounts and to its discount list, while keyAccountIDs keeps the
            // level code of the last row read.
            while (reader.Read())
            {
                userAccount = new ESDRecordCustomerAccount();
                userAccount.keyCustomerAccountID = reader["AccountingAccountID"].ToString();
                // The price group and default price level are kept as text so they can be joined
                // into one level code. For example, group "1" with level "3" gives "13".
                userAccount.accountClass = reader["PriceGroup"].ToString();
                userAccount.keyPriceLevelID = reader["PriceLevel"].ToString();
                // The account's discount matrix ID is carried in the territory field. It becomes
                // the key that links accounts to discount matrix rules in
                // generateAccountGroupProductPrices.
                userAccount.territory = reader["DiscountID"].ToString();
                // userAccounts is appended to, not replaced, so the caller's list must start empty
                // to avoid mixing runs.
                userAccounts.Add(userAccount);
                // Maps the upper-cased account ID to the price group code followed by the level
                // code. This string is later compared against ELLANOR_PRICE_LEVELS entries.
                keyAccountIDs[userAccount.keyCustomerAccountID.ToUpper()] = userAccount.accountClass + userAccount.keyPriceLevelID;
                // keyPriceLevelIDs ends up holding each distinct level code found on at least one
                // account. The contract pricing step uses it to decide which of the 16 levels are
                // worth building prices for.
                if (!keyPriceLevelIDs.Contains(userAccount.accountClass + userAccount.keyPriceLevelID))
                {
                    keyPriceLevelIDs.Add(userAccount.accountClass + userAccount.keyPriceLevelID);
                }
               
                // Accounts are grouped by upper-cased discount matrix ID, with account IDs kept in
                // their original case. The generation step looks these lists up by upper-cased
                // matrix code, so matrix codes that differ only in case share one list.
                if (discountMatrixAccountIDs.TryGetValue(userAccount.territory.ToUpper(), out tempAccountIDs))
                {
                    tempAccountIDs.Add(userAccount.keyCustomerAccountID);
                }
                else
                {
                    discountMatrixAccountIDs[userAccount.territory.ToUpper()] = new List<string>() { userAccount.keyCustomerAccountID };
                }
            }
            // The reader is closed here, once all rows are read, before the same connection is
            // used for the next query.
            reader.Close();
            MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Accounts successfully obtained from accounting system.", "Accounts obtained: " + userAccounts.Count, MessageLogEvent.DEBUG);
        }


        /// <summary>
        /// Obtain all product price levels and store the values in productPrices Dictionary and 
        /// Get product categories.
        /// The ITM_PPC field holds the pack quantity that prices are divided by when pricing is stored per pack.
        /// The dictionaries productPricingUnitDecimal and productPricingSaleUnitQty contain the pack size division required for the pricing 
        /// </summary>
        /// <param name="databaseConnection"></param>
        /// <param name="SQLFromClause"></param>
        /// <param name="productSalesUnitField"></param>
        /// <param name="productPrices"></param>
        /// <param name="categoryProductIDs"></param>
        /// <param name="productPricingUnitDecimal"></param>
        /// <param name="productPricingSaleUnitQty"></param>
        public static void getProductPriceLevelPricing(OdbcConnection databaseConnection, string SQLFromClause, string productSalesUnitField, ref Dictionary<System.Tuple<string, int>, ESDRecordPrice> productPrices, ref Dictionary<string, List<string>> categoryProductIDs, ref Dictionary<string, decimal> productPricingUnitDecimal, ref Dictionary<string, decimal> productPricingSaleUnitQty,
            string productPricingStoredAs, bool getQuantityBreakPricing, ref Dictionary<System.Tuple<string, int>, List<ESDRecordPrice>> productQuantityPrices, AdaptorEllanor29 adaptor)
        {
            // A blank sales unit field is replaced by the literal 1. The query then selects a
            // constant saleUnitQty, and no sale unit division changes any price.
            if (string.IsNullOrWhiteSpace(productSalesUnitField))
            {
                productSalesUnitField = "1";
            }
            // Column order matters. The price loop reads columns 0 to 15 by position
            // (ITM_TRADE0-7, then ITM_RETAIL0-7), and ITM_NO and ITM_PPC are read as columns 16
            // and 17. productSalesUnitField goes into the SQL as raw text with the alias
            // saleUnitQty.
            string SELECT_PRODUCT_PRICING_SQL = "SELECT ITM_TRADE0, ITM_TRADE1, ITM_TRADE2, ITM_TRADE3, ITM_TRADE4, ITM_TRADE5, ITM_TRADE6, ITM_TRADE7, ITM_RETAIL0, ITM_RETAIL1, ITM_RETAIL2, ITM_RETAIL3, ITM_RETAIL4, ITM_RETAIL5, ITM_RETAIL6, ITM_RETAIL7, ITM_NO, ITM_PPC, ITM_CAT, ITM_WSALEBRK0, ITM_WSALEBRK1, ITM_WSALEBRK2, ITM_WSALEBRK3, ITM_WSALEBRK4, ITM_WSALEBRK5, ITM_WSALEBRK6, ITM_WSALEBRK7, ITM_RTAILBRK0, ITM_RTAILBRK1, ITM_RTAILBRK2, ITM_RTAILBRK3, ITM_RTAILBRK4, ITM_RTAILBRK5, ITM_RTAILBRK6, ITM_RTAILBRK7, " + productSalesUnitField + " AS saleUnitQty " + SQLFromClause;
            MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Attempting to obtain products and price level pricing from accounting system.", "SQL Query: " + SELECT_PRODUCT_PRICING_SQL, MessageLogEvent.DEBUG);
            // Positions of the last level in each group: index 7 is ITM_TRADE7 and index 15 is
            // ITM_RETAIL7.
            int highestGroup0PriceIndex = 7;
            int highestGroup1PriceIndex = 15;
            // Two-digit codes for the 16 level indices, group digit first and level digit second.
            // The break loop walks its group's eight codes and stops when it meets the current
            // level's code.
            string[] microBreakMap = new string[] { "00", "01", "02", "03", "04", "05", "06", "07", "10", "11", "12", "13", "14", "15", "16", "17" };
            string[] microGroup0BreakMap = new string[] { "00", "01", "02", "03", "04", "05", "06", "07" };
            string[] microGroup1BreakMap = new string[] { "10", "11", "12", "13", "14", "15", "16", "17" };
            // Count of break records created, used only in the closing log message.
            int breakTotal = 0;

            // Scratch map from break quantity to the break record already made, cleared at the
            // start of every level. Duplicate quantities within one level therefore keep only the
            // lowest price.
            Dictionary<decimal, ESDRecordPrice> tempPriceLevelPricing = new Dictionary<decimal, ESDRecordPrice>();
            OdbcCommand command = new OdbcCommand(SELECT_PRODUCT_PRICING_SQL, databaseConnection);
            OdbcDataReader reader;
            reader = command.ExecuteReader();
            ESDRecordPrice productPrice;
            string keyProductID;
            decimal pricePackQty;
            decimal saleUnitQty;
            string productCategoryID;
            decimal levelPrice;
            decimal breakQuantity;
            decimal breakPrice;
            ESDRecordPrice tempProductPrice;
            List<string> categoryTempProductIDs = null;

            // One reader row per product. Each row can add up to 16 quantity-1 prices and their
            // breaks, and always records the product's unit divisors and category.
            while (reader.Read()) {
                // Column 16 is ITM_NO, the product ID, read by position.
                keyProductID = reader[16].ToString();
                productCategoryID = "";
                // ITM_PPC is read as the pack quantity. Convert.ToDecimal throws on DBNull, so a
                // null pack column stops the whole read.
                pricePackQty = Convert.ToDecimal(reader[17]);
                saleUnitQty = Convert.ToDecimal(reader["saleUnitQty"]);
                // A zero or negative sale unit quantity is treated as 1, so the divisions below
                // never divide by zero.
                if (saleUnitQty <= 0)
                {
                    saleUnitQty = 1;
                }
                // A product without a category keeps the empty string and is listed under the ""
                // key in categoryProductIDs.
                if (reader["ITM_CAT"] != DBNull.Value)
                {
                    productCategoryID = reader["ITM_CAT"].ToString();
                }
                // Ellanor pricing is stored per pack or by unit. When stored per pack the Process Pricing Code holds the pack quantity.
                if (!(productPricingStoredAs == "PACK" && pricePackQty > 0)) 
                {
                    pricePackQty = 1; // When stored as unit PPC is irrelevant 
                }

                // Walks all 16 level columns by position. A positive price creates the quantity-1
                // record. The break pass below runs for every level but only keeps breaks cheaper
                // than this level's price, so a level priced at zero gets no breaks.
                for (int priceGroupIndex = 0; priceGroupIndex < ELLANOR_MAX_PRICE_LEVELS; priceGroupIndex++) {  
                    levelPrice = Convert.ToDecimal(reader[priceGroupIndex]);
                    tempPriceLevelPricing.Clear();
                    if (levelPrice > 0) {
                        // The quantity-1 record starts with the column price and is divided to a
                        // per-unit price further down.
                        productPrice = new ESDRecordPrice();
                        productPrice.keyProductID = keyProductID;
                        productPrice.price = levelPrice;
                        productPrice.quantity = 1;
                        ESDRecordPrice cachedTempProductPrice = null;
                        // Only the first row for a product and level is stored. When ITM_NO
                        // repeats, a later row's quantity-1 prices are dropped, while its breaks,
                        // unit divisors and category entry are still recorded.
                        if(!productPrices.TryGetValue(System.Tuple.Create(productPrice.keyProductID.ToLower(), priceGroupIndex), out cachedTempProductPrice)) {
                            productPrices.Add(System.Tuple.Create(productPrice.keyProductID.ToLower(), priceGroupIndex), productPrice); // Each product and price level needs to be unique.
                            if (priceGroupIndex < highestGroup0PriceIndex ||  (priceGroupIndex > highestGroup0PriceIndex && priceGroupIndex < highestGroup1PriceIndex)) {
                                string priceLevelFieldName = "ITM_TRADE" + priceGroupIndex;
                                string priceBreakFieldName = "ITM_WSALEBRK" + priceGroupIndex;
                                if (priceGroupIndex > highestGroup0PriceIndex)
                                {
                                    // Retail levels map back to their column suffix by subtracting
                                    // 8. For example, index 10 reads ITM_RETAIL2 and
                                    // ITM_RTAILBRK2.
                                    priceLevelFieldName = "ITM_RETAIL" + (priceGroupIndex - highestGroup0PriceIndex - 1).ToString();
                                    priceBreakFieldName = "ITM_RTAILBRK" + (priceGroupIndex - highestGroup0PriceIndex - 1).ToString();
                                }
                                Decimal basePriceBreakQty = Convert.ToDecimal(reader[priceBreakFieldName]);
                                // When the level's own break field holds -1, the price is read
                                // again from the level's named column and taken only if it is
                                // positive.
                                if (basePriceBreakQty == -1)
                                {
                                    decimal baseLevelPrice = Convert.ToDecimal(reader[priceLevelFieldName]);
                                    if (baseLevelPrice > 0)
                                    {
                                        // The price is divided by pack and sale unit quantity
                                        // below.
                                        productPrice.price = baseLevelPrice;
                                    }
                                }
                                
                            }
                            // Stored prices are made per unit: divided by the pack quantity in
                            // PACK mode, then by the sale unit quantity. For example, 24.00 per
                            // pack of 12 with a sale unit of 1 gives 2.00. The contract and
                            // discount matrix steps read these per-unit values.
                            if (productPricingStoredAs == "PACK" && pricePackQty > 0) {
                                productPrice.price = productPrice.price / pricePackQty ;
                            }
                            productPrice.price = productPrice.price / saleUnitQty;
                        }
                        
                    }

                    // Quantity breaks for a level come from the break and price fields numbered 1
                    // up to the level's own number within its group. For index 3 that is
                    // ITM_WSALEBRK1-3 with ITM_TRADE1-3, and for index 0 or 8 it is none.
                    if (getQuantityBreakPricing)
                    {
                        string priceLevelFieldName = "ITM_TRADE"; 
                        string priceBreakFieldName = "ITM_WSALEBRK";
                        // The group decides both the field prefixes and which code map the loop
                        // walks.
                        string[] breakMap = microGroup0BreakMap;
                        if (priceGroupIndex > highestGroup0PriceIndex)
                        {
                            breakMap = microGroup1BreakMap;
                            priceLevelFieldName = "ITM_RETAIL";
                            priceBreakFieldName = "ITM_RTAILBRK";
                        }
                        // iter stops when the group map reaches the current level's code, so the
                        // number of fields read equals the level's position within its group (0 to
                        // 7).
                        for (int iter = 0; iter < breakMap.Length; iter++) {
                            if (breakMap[iter] == microBreakMap[priceGroupIndex])
                            {
                                // Reached the PLevel controlling the breaks. 
                                break;
                            }
                            // The field number is iter + 1, so iter 0 reads break field 1, not
                            // break field 0.
                            breakQuantity = Convert.ToDecimal(reader[priceBreakFieldName + (iter + 1).ToString()]);
                            breakPrice = Convert.ToDecimal(reader[priceLevelFieldName + (iter + 1).ToString()]);

                            // In PACK mode the break is converted to units. The price is divided
                            // by the pack and sale unit quantities and rounded to four places, and
                            // the quantity is multiplied by them. So 2 packs at 20.00 with a pack
                            // of 12 become quantity 24 at 1.6667. Outside PACK mode both stay as
                            // read.
                            if (productPricingStoredAs == "PACK" && pricePackQty > 0)
                            {
                                breakPrice = System.Math.Round((breakPrice / pricePackQty / saleUnitQty), PRICE_ROUNDING_PLACES, MidpointRounding.AwayFromZero);
                                breakQuantity = (breakQuantity * pricePackQty * saleUnitQty);
                            }

                            // A break is kept only with a positive price and quantity and a price
                            // below levelPrice, the value read from this level's column at the top
                            // of the loop.
                            if (breakPrice > 0 && breakQuantity > 0 && breakPrice < levelPrice)
                            {
                                if (breakQuantity == -1) { breakQuantity = 1; }
                                // A second break at the same quantity for this level only lowers
                                // the existing record's price. No extra record is added and
                                // breakTotal does not change.
                                if (tempPriceLevelPricing.TryGetValue(breakQuantity, out tempProductPrice)) {
                                    if (breakPrice < tempProductPrice.price)
                                    {
                                        tempProductPrice.price = breakPrice;
                                    }
                                }
                                else {
                                    List<ESDRecordPrice> cachedProductPrices = null;
                                    // Break lists are shared per lower-cased product ID and level
                                    // index and created on first use. Repeated product rows
                                    // therefore add to the same list.
                                    if(!productQuantityPrices.TryGetValue(System.Tuple.Create(keyProductID.ToLower(), priceGroupIndex), out cachedProductPrices)) {
                                        cachedProductPrices = new List<ESDRecordPrice>();
                                        productQuantityPrices.Add(System.Tuple.Create(keyProductID.ToLower(), priceGroupIndex), cachedProductPrices);
                                    }
                                    // The break record uses the adaptor's sell unit constant. It
                                    // is listed in productQuantityPrices and also in the per-level
                                    // scratch map, so later duplicates find it.
                                    tempProductPrice = new ESDRecordPrice();
                                    tempProductPrice.price = breakPrice;
                                    tempProductPrice.quantity = breakQuantity;
                                    tempProductPrice.keyProductID = keyProductID;
                                    tempProductPrice.keySellUnitID = AdaptorEllanor29.PRODUCT_PRICE_KEY_SELL_UNIT_ID;
                                    cachedProductPrices.Add(tempProductPrice);
                                    tempPriceLevelPricing.Add(breakQuantity, tempProductPrice);
                                    breakTotal++;
                                }
                            }
                        }
                    }
                    
                }
                // Records the divisors used for this product so the contract step converts its
                // prices and break quantities the same way: the pack quantity in PACK mode with a
                // positive ITM_PPC, otherwise 1. A later row for the same product overwrites both
                // values.
                if (productPricingStoredAs == "PACK" && pricePackQty > 0)
                {
                    productPricingUnitDecimal[keyProductID.ToLower()] = pricePackQty;
                }
                else {
                    productPricingUnitDecimal[keyProductID.ToLower()] = 1;
                }
                // The sale unit quantity is stored even when it came from the literal 1, so the
                // contract step always finds an entry for every product read.
                productPricingSaleUnitQty[keyProductID.ToLower()] = saleUnitQty;
             
                // Each row appends its product to the lower-cased category's list. The contract
                // step expands category lines from this list, and getDiscountCategoryProducts
                // regroups it by discount category.
                if (!categoryProductIDs.TryGetValue(productCategoryID.ToLower(), out categoryTempProductIDs)) {
                    categoryTempProductIDs = new List<string>();
                    categoryProductIDs.Add(productCategoryID.ToLower(), categoryTempProductIDs);
                }
                categoryTempProductIDs.Add(keyProductID);
            }
            // The reader is closed before logging. The log reports the stored quantity-1 prices
            // and the number of break records created.
            reader.Close();
            MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Products and price level pricing successfully obtained from accounting system.", "Product price level prices obtained: " + productPrices.Count + " Product price level quantity prices obtained: " + breakTotal, MessageLogEvent.DEBUG);
        }

        /// <summary>
        /// Obtain each accounts active contract IDs and build the list of required valid account keyAccountIDs.
        /// </summary>
        /// <param name="databaseConnection"></param>
        /// <param name="SQLFromClause"></param>
        /// <param name="accountContractIDs"></param>
        /// <param name="contractAccountIDs"></param>
        /// <param name="keyAccountIDs"></param>
        public static void getContractUserAccountIDs(OdbcConnection databaseConnection, string SQLFromClause, ref Dictionary<string, List<string>> accountContractIDs, ref Dictionary<string, List<string>> contractAccountIDs, Dictionary<string, string> keyAccountIDs, AdaptorEllanor29 adaptor)
        {
            // Each row pairs a contract number with one account. The caller's SQLFromClause
            // decides which contract applications are read.
            string SELECT_CONTRACT_ACCOUNT_IDS_SQL = "SELECT CONTRACT_APPLICATION_FILE.CONTA_NO AS ContractID, CONTRACT_APPLICATION_FILE.CONTA_DBTNO AS AccountingAccountID " + SQLFromClause;
            List<string> contractAccounts = null;
            MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Attempting to obtain contract accounts from accounting system.", "SQL Query: " + SELECT_CONTRACT_ACCOUNT_IDS_SQL, MessageLogEvent.DEBUG);
            OdbcCommand command = new OdbcCommand(SELECT_CONTRACT_ACCOUNT_IDS_SQL, databaseConnection);
            OdbcDataReader reader;
            reader = command.ExecuteReader();
            while (reader.Read())
            {

                // The contract entry is created before the scope check. A contract whose accounts
                // are all outside keyAccountIDs still appears with an empty list, and the
                // generation step leaves it straight away.
                if (!contractAccountIDs.TryGetValue(reader["ContractID"].ToString().ToLower(), out contractAccounts))
                {
                    contractAccounts = new List<string>();
                    // Contract IDs are stored lower-cased. generateAccountGroupProductPrices
                    // builds "C" pricing IDs from these keys, and they match the lower-cased IDs
                    // used in the contract pricing step.
                    contractAccountIDs.Add(reader["ContractID"].ToString().ToLower(), contractAccounts);
                }
                // Account IDs are compared upper-cased against keyAccountIDs but stored as read. A
                // contract listing the same account twice keeps it twice.
                string accountingAccountID = reader["AccountingAccountID"].ToString();
                if (keyAccountIDs.ContainsKey(accountingAccountID.ToUpper()))
                {
                    contractAccounts.Add(accountingAccountID);// Only add accounts that are relevant to the adaptors scope.
                }
            }
            reader.Close();
            MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Contract accounts successfully obtained from accounting system.", "Contracts obtained: " + accountContractIDs.Count, MessageLogEvent.DEBUG);
        }

        /// <summary>
        /// Contract product pricing with support for the various methods that can modify supplied pricing. Includes support for combined contract entries and exact
        /// contract modifications to preserve the products that are effected by price modifications that are applied to them.This is in contrast to contract pricing
        /// that is based off productCategory dependent contract pricing lines.
        /// </summary>
        /// <param name="contractLineExport"></param>
        /// <param name="databaseConnection"></param>
        /// <param name="productPrices"></param>
        /// <param name="categoryProductIDs"></param>
        /// <param name="contractProductLevelPrices"></param>
        /// <param name="productPricingUnitQuantity"></param>
        /// <param name="productPricingSaleUnitQty"></param>
        public static void getCustomerAccountContractProductPricing(AdaptorDataMapping contractLineExport, OdbcConnection databaseConnection, Dictionary<Tuple<string, int>, ESDRecordPrice> productPrices, Dictionary<string, List<string>> categoryProductIDs, ref Dictionary<string, List<ESDRecordPrice>>[] contractProductLevelPrices, ref Dictionary<string, decimal> productPricingUnitQuantity, 
            ref Dictionary<string, decimal> productPricingSaleUnitQty, ref Dictionary<string, HashSet<string>> contractCategoryPriceGroups, string productPricingStoredAs, bool compressContractPriceGroupPrices, HashSet<string> keyPriceLevelIDs, AdaptorEllanor29 adaptor)
        {
            // Each contract line row is expanded into products: one product for types 0 and 1,
            // every product of the category for types 2 and 3. Each product is then priced at the
            // levels some account uses, with a quantity-1 price and optional breaks collected per
            // level in priceGroupContractPrice. Once the row is done, each level's records are
            // appended to contractProductLevelPrices[level][contract], or, with compression on,
            // merged into an identical category group from an earlier row.
            List<ESDRecordPrice> tempContractProductPrices = null;
            List<ESDRecordPrice> tempContractPricingLine = null;
            // Break records already made for the current product and level, keyed by quantity, so
            // the lowest price wins for a repeated quantity. It is cleared before each product and
            // level's break pass.
            Dictionary<decimal, ESDRecordPrice> tempPriceBreakPricing = new Dictionary<decimal, ESDRecordPrice>();
            ESDRecordPrice contractPricingProduct = null;
            // Set per product and level. Lines of type 1 and 2 clear it so that no quantity breaks
            // are generated for them.
            bool isFirstContractPrice = true;
            List<string> contractLineKeyProductIDs = null;
            // Product IDs priced by the current row, rebuilt for every row.
            List<string> keyProductIDs = new List<string>();
            int totalProductPricesGenerated = 0;
            // Records of category lines grouped by lower-cased category and pricing ID (for
            // example "C3-k1"). These groups persist across rows and serve as the candidates when
            // compressing.
            Dictionary<Tuple<string, string>, List<ESDRecordPrice>> pricesByCategoryPriceGroup = new Dictionary<Tuple<string, string>, List<ESDRecordPrice>>();
            List<ESDRecordPrice> priceGroupContractPricingProducts;
            Tuple<string, string> priceGroupMappingKey = null;
            // Lookup key of pricing ID, product, quantity, price and reference type. A group
            // matches another when every record of the other group is found under this group's
            // pricing ID with equal values.
            Tuple<string, string, decimal, decimal, string> priceGroupContractPriceKey;
            // Persists across rows. Matched tuples are removed on compression, and the count that
            // remains is logged at the end.
            Dictionary<Tuple<string, string, decimal, decimal, string>, decimal> priceGroupContractPrices = new Dictionary<Tuple<string, string, decimal, decimal, string>, decimal>();
            HashSet<string> categoryPriceGroupIDs;
            // Records for the current row keyed by level index. The SortedList makes the save loop
            // visit levels in ascending order.
            SortedList<int, List<ESDRecordPrice>> priceGroupContractPrice = new SortedList<int, List<ESDRecordPrice>>(); // Same category could have multiple contract lines that have differing
            // Both totals count compression results. totalPriceGroupLines is not part of the log
            // message.
            int totalPriceGroupLines = 0;
            int totalCompressedPriceGroups = 0;
            // Without a mapping or a built query nothing is read, and contractProductLevelPrices
            // and contractCategoryPriceGroups are left as passed in.
            if (contractLineExport != null && contractLineExport.builtDataQuery.Length > 0)
            {
                MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Attempting to obtain contract product pricing from accounting system.", "SQL Query: " + contractLineExport.builtDataQuery, MessageLogEvent.DEBUG);
                OdbcCommand command = new OdbcCommand(contractLineExport.builtDataQuery, databaseConnection);
                OdbcDataReader reader;
                // All fields are read through aliases from contractLineExport, so the built query
                // must expose every alias used below, including all 16 priceLevel and priceBreak
                // fields and all ten priceDiscount fields.
                reader = command.ExecuteReader();
                while (reader.Read())
                {
                    string keyContractID = reader[contractLineExport.getDataMappingFieldAlias("keyContractID")].ToString().Trim(); // Controls the Contract IDs, so we only need the relevant ones.
                    string contractLineKeyProductID = reader[contractLineExport.getDataMappingFieldAlias("keyProductID")].ToString().Trim(); //Maps both categories and productIDs depending on lineType
                    // defaultPriceLevel is a suffix appended to priceLevel0 or priceLevel1 when
                    // useDefaultPriceLevel is "Y". forceContractPrice "Y" marks the records with
                    // reference type "CF" instead of "C".
                    string defaultPriceLevel = reader[contractLineExport.getDataMappingFieldAlias("defaultPriceLevel")].ToString().Trim();
                    string useDefaultPriceLevel = reader[contractLineExport.getDataMappingFieldAlias("useDefaultPriceLevel")].ToString().Trim();
                    string forceContractPrice = reader[contractLineExport.getDataMappingFieldAlias("forceContractPrice")].ToString().Trim();
                    // Convert.ToInt32 throws on empty or non-numeric text, so a line with no
                    // lineType or lineDiscountType stops the whole read.
                    int contractLineType = Convert.ToInt32(reader[contractLineExport.getDataMappingFieldAlias("lineType")].ToString());
                    int lineDiscountType = Convert.ToInt32(reader[contractLineExport.getDataMappingFieldAlias("lineDiscountType")].ToString());
                    // A null categoryID becomes the empty string, which matches products with no
                    // ITM_CAT.
                    string contractLineCategory = "";
                    if (reader[contractLineExport.getDataMappingFieldAlias("categoryID")] != DBNull.Value)
                    {
                        contractLineCategory = reader[contractLineExport.getDataMappingFieldAlias("categoryID")].ToString();
                    }
                    // Per-row state is reset here. contractPricingProduct is not reset, so it can
                    // still point at the last record of the previous row.
                    contractLineKeyProductIDs = null;
                    keyProductIDs.Clear();
                    priceGroupContractPrice.Clear();
                    bool generatedPriceGroupKeys = false;
                    string categoryPriceGroupID = "";
                    tempContractPricingLine = null;
                    // The ten discount columns are summed into one amount. For example, 5 and 2.5
                    // give 7.5, read as percent, dollars or cents according to lineDiscountType.
                    decimal totalDiscount = Convert.ToDecimal(reader[contractLineExport.getDataMappingFieldAlias("priceDiscount0")].ToString())
                                            + Convert.ToDecimal(reader[contractLineExport.getDataMappingFieldAlias("priceDiscount1")].ToString())
                                            + Convert.ToDecimal(reader[contractLineExport.getDataMappingFieldAlias("priceDiscount2")].ToString())
                                            + Convert.ToDecimal(reader[contractLineExport.getDataMappingFieldAlias("priceDiscount3")].ToString())
                                            + Convert.ToDecimal(reader[contractLineExport.getDataMappingFieldAlias("priceDiscount4")].ToString())
                                            + Convert.ToDecimal(reader[contractLineExport.getDataMappingFieldAlias("priceDiscount5")].ToString())
                                            + Convert.ToDecimal(reader[contractLineExport.getDataMappingFieldAlias("priceDiscount6")].ToString())
                                            + Convert.ToDecimal(reader[contractLineExport.getDataMappingFieldAlias("priceDiscount7")].ToString())
                                            + Convert.ToDecimal(reader[contractLineExport.getDataMappingFieldAlias("priceDiscount8")].ToString())
                                            + Convert.ToDecimal(reader[contractLineExport.getDataMappingFieldAlias("priceDiscount9")].ToString());
                    // Discount-only lines (types 1 and 2) with a zero total are skipped unless
                    // their discount type is the percentage one. A zero-percentage line goes on
                    // and prices at the stored level price.
                    if (contractLineType == CONTRACT_LINE_TYPE_ID_DISCOUNT_ONLY && totalDiscount == 0 && lineDiscountType != CONTRACT_DISCOUNT_TYPE_ID_PERCENTAGE)
                    {
                        continue;
                    }
                    else if (contractLineType == CONTRACT_LINE_TYPE_ID_CATEGORY_DISCOUNT_ONLY && totalDiscount == 0 && lineDiscountType != CONTRACT_DISCOUNT_TYPE_ID_PERCENTAGE)
                    {
                        continue;
                    }
                    else if (contractLineType == CONTRACT_LINE_TYPE_ID_CATEGORY_DISCOUNT_ONLY || contractLineType == CONTRACT_LINE_TYPE_ID_CATEGORY_DISCOUNT_BREAKS)
                    {
                        //LineType 2 and 3: Uses Categories and 2 enables applying product discounts to sale price as well as categories. While 3 triggers processing other columns
                        if (categoryProductIDs.TryGetValue(contractLineCategory.ToLower(), out contractLineKeyProductIDs) && contractLineKeyProductIDs.Count > 0)
                        {
                            foreach (string keyCategoryProductID in contractLineKeyProductIDs)
                            {
                                keyProductIDs.Add(keyCategoryProductID);
                            }
                            generatedPriceGroupKeys = true;
                            categoryPriceGroupID = contractLineCategory.ToLower();
                        }
                        else {
                            continue;
                        }
                    }
                    else {
                        // Types 0 and 1, and any other line type, price the single product named
                        // on the line.
                        keyProductIDs.Add(contractLineKeyProductID);
                    }

                    // Every product of the row is priced at each level. For a category line with
                    // many products, priceGroupContractPrice collects all of them under the same
                    // level keys.
                    foreach (string currentKeyProductID in keyProductIDs)
                    {
                        for(int priceGroupIndex = 0; priceGroupIndex < ELLANOR_MAX_PRICE_LEVELS; priceGroupIndex++)
                        {
                            // Pricing ID for this level and contract. For example, level 3 of
                            // contract "K1" gives "C3-k1". The save loop and
                            // generateAccountGroupProductPrices rebuild the same format.
                            string keyPricingID = "C" + priceGroupIndex + "-" + keyContractID.ToLower();
                            // A level is skipped when its ELLANOR_PRICE_LEVELS entry is not among
                            // the account level codes collected by getCustomerAccounts. No
                            // contract price is then built for a level no account holds.
                            if (!keyPriceLevelIDs.Contains(AdaptorEllanor29.ELLANOR_PRICE_LEVELS[priceGroupIndex]))
                            {
                                continue;
                            }

                            // Reads this level's contract price: index 0-7 from priceLevel00-07
                            // and index 8-15 from priceLevel10-17, so index 9 reads priceLevel11.
                            decimal levelPrice = Convert.ToDecimal(reader[contractLineExport.getDataMappingFieldAlias((priceGroupIndex < ELLANOR_HIGHEST_PRICE_GROUP1_LEVEL ? "priceLevel0" : "priceLevel1") + (priceGroupIndex < ELLANOR_HIGHEST_PRICE_GROUP1_LEVEL ? priceGroupIndex : priceGroupIndex - ELLANOR_HIGHEST_PRICE_GROUP1_LEVEL))].ToString());
                            // These values are reset for every product and level, so discounts and
                            // divisors never carry over between levels.
                            decimal storedUnitQty = 1;
                            decimal saleUnitQty = 1;
                            decimal currentDiscount = 0;
                            decimal percentageDiscount = 0;
                            ESDRecordPrice basePriceLevel = null;
                            bool storedValidContractData = true;
                            isFirstContractPrice = true;
                            priceGroupMappingKey = null;
                            // A product not in the unit divisor map was not returned by the
                            // product query. The break leaves the level loop, so that product gets
                            // no prices from this line.
                            if (!productPricingUnitQuantity.TryGetValue(currentKeyProductID.ToLower(), out storedUnitQty))
                            {
                                break;
                            }
                            // The stored divisor is used only in PACK mode; otherwise the pack
                            // quantity is treated as 1.
                            if (!(productPricingStoredAs == "PACK" && storedUnitQty > 0))
                            {
                                storedUnitQty = 1;
                            } // If stored per unit or if stored by pack with no pack value then don't do anything.
                            if (!productPricingSaleUnitQty.TryGetValue(currentKeyProductID.ToLower(), out saleUnitQty))
                            {
                                // productPricingSaleUnitQty wasn't loaded so quantity price breaks are in unit.
                                saleUnitQty = 1;
                            }
                            
                            // With useDefaultPriceLevel "Y", every level takes the price of the
                            // one default level in its group. For example, defaultPriceLevel "2"
                            // reads priceLevel02 for index 0-7 and priceLevel12 for index 8-15.
                            if (useDefaultPriceLevel == "Y")
                            {
                                levelPrice = Convert.ToDecimal(reader[contractLineExport.getDataMappingFieldAlias((priceGroupIndex < ELLANOR_HIGHEST_PRICE_GROUP1_LEVEL ? "priceLevel0" : "priceLevel1") + defaultPriceLevel)]);
                            }
                            // Type 0 lines discount their own level price before division. 50.00
                            // with 10 percent becomes 45.00, a dollar discount of 2 gives 48.00,
                            // and 250 cents give 47.50. The discount is kept in percentageDiscount
                            // or currentDiscount so the breaks below get the same reduction.
                            if (contractLineType == CONTRACT_LINE_TYPE_ID_PRICE_AND_DISCOUNT && totalDiscount != 0)
                            {
                                // Create Flat Price where all the line price levels are reduced by the discount amount.
                                switch (lineDiscountType)
                                {
                                    case CONTRACT_DISCOUNT_TYPE_ID_PERCENTAGE:
                                        levelPrice -= (levelPrice / 100 * totalDiscount);
                                        percentageDiscount = totalDiscount;
                                        break;
                                    case CONTRACT_DISCOUNT_TYPE_ID_DOLLAR:
                                        levelPrice -= totalDiscount;
                                        currentDiscount = totalDiscount;
                                        break;
                                    case CONTRACT_DISCOUNT_TYPE_ID_CENTS:
                                        levelPrice -= (totalDiscount / 100);
                                        currentDiscount = (totalDiscount / 100);
                                        break;
                                }
                            }
                            else if (contractLineType == CONTRACT_LINE_TYPE_ID_DISCOUNT_ONLY)
                            {
                                isFirstContractPrice = false;
                                levelPrice = 0; // Base entire pricing from the default price group level if enabled.
                                ESDRecordPrice cachedBaseProductPrice = null;
                                if (productPrices.TryGetValue(System.Tuple.Create(currentKeyProductID.ToLower(), priceGroupIndex), out cachedBaseProductPrice))
                                {
                                    if (cachedBaseProductPrice.price > 0)
                                    {
                                        switch (lineDiscountType)
                                        {
                                            // A percentage scales unit and pack prices alike, so
                                            // it is applied straight to the per-unit price.
                                            case CONTRACT_DISCOUNT_TYPE_ID_PERCENTAGE:
                                                levelPrice = cachedBaseProductPrice.price - (cachedBaseProductPrice.price / 100 * totalDiscount);
                                                saleUnitQty = 1;
                                                storedUnitQty = 1;
                                                break;
                                            // The cached price is already per unit, so dollar and
                                            // cent amounts are divided by the pack and sale unit
                                            // quantities first. 2.00 per unit with a pack of 12
                                            // and a 6.00 discount gives 1.50. Both divisors are
                                            // then set to 1 so the shared division further down
                                            // leaves the price unchanged.
                                            case CONTRACT_DISCOUNT_TYPE_ID_DOLLAR:
                                                levelPrice = cachedBaseProductPrice.price - (totalDiscount / storedUnitQty / saleUnitQty);
                                                saleUnitQty = 1;
                                                storedUnitQty = 1;
                                                break;
                                            case CONTRACT_DISCOUNT_TYPE_ID_CENTS:
                                                levelPrice = cachedBaseProductPrice.price - (totalDiscount / storedUnitQty / saleUnitQty / 100);
                                                saleUnitQty = 1;
                                                storedUnitQty = 1;
                                                break;
                                        }
                                    }
                                }
                                else
                                {
                                    // With no stored level price for this product and level, the
                                    // line produces nothing at this level.
                                    storedValidContractData = false;
                                }
                            }
                            else if (contractLineType == CONTRACT_LINE_TYPE_ID_CATEGORY_DISCOUNT_ONLY)
                            {
                                // Type 2 builds and stores its quantity-1 category price here from
                                // the per-unit level price. It applies the line discount the way
                                // type 1 does, dividing dollar and cent amounts by the divisors,
                                // and registers the record for compression like the common path
                                // below.
                                ESDRecordPrice categoryBasePriceLevel = null;
                                if (productPrices.TryGetValue(System.Tuple.Create(currentKeyProductID.ToLower(), priceGroupIndex), out categoryBasePriceLevel))
                                {
                                    if (categoryBasePriceLevel.price > 0)
                                    {
                                        decimal basePriceGroupCategoryLevelPrice = 0;
                                        switch (lineDiscountType)
                                        {
                                            case CONTRACT_DISCOUNT_TYPE_ID_PERCENTAGE:
                                                basePriceGroupCategoryLevelPrice = categoryBasePriceLevel.price - (categoryBasePriceLevel.price / 100 * totalDiscount);
                                                break;
                                            case CONTRACT_DISCOUNT_TYPE_ID_DOLLAR:
                                                basePriceGroupCategoryLevelPrice = categoryBasePriceLevel.price - (totalDiscount / storedUnitQty / saleUnitQty);
                                                break;
                                            case CONTRACT_DISCOUNT_TYPE_ID_CENTS:
                                                basePriceGroupCategoryLevelPrice = categoryBasePriceLevel.price - (totalDiscount / storedUnitQty / saleUnitQty / 100);
                                                break;
                                        }
                                        // The record is stored as computed, without the division
                                        // the common path applies, because the base price is
                                        // already per unit.
                                        contractPricingProduct = new ESDRecordPrice();
                                        contractPricingProduct.keyProductID = currentKeyProductID;
                                        contractPricingProduct.price = basePriceGroupCategoryLevelPrice;
                                        contractPricingProduct.quantity = 1;
                                        contractPricingProduct.referenceID = keyContractID;
                                        contractPricingProduct.referenceType = forceContractPrice == "Y" ? "CF" : "C";
                                        if (!priceGroupContractPrice.TryGetValue(priceGroupIndex, out tempContractPricingLine))
                                        {
                                            tempContractPricingLine = new List<ESDRecordPrice>();
                                            priceGroupContractPrice[priceGroupIndex] = tempContractPricingLine;
                                        }
                                        tempContractPricingLine.Add(contractPricingProduct);
                                        if (compressContractPriceGroupPrices && generatedPriceGroupKeys)
                                        {
                                            // Registered only for category lines with compression
                                            // on. The lookup tuple and the category group both
                                            // refer to this same record object.
                                            priceGroupContractPrices[new Tuple<string, string, decimal, decimal, string>(keyPricingID, currentKeyProductID, contractPricingProduct.quantity, contractPricingProduct.price, contractPricingProduct.referenceType)] = basePriceGroupCategoryLevelPrice;
                                            priceGroupMappingKey = new Tuple<string, string>(contractLineCategory.ToLower(), keyPricingID);
                                            if (!pricesByCategoryPriceGroup.TryGetValue(priceGroupMappingKey, out priceGroupContractPricingProducts))
                                            {
                                                priceGroupContractPricingProducts = new List<ESDRecordPrice>();
                                                pricesByCategoryPriceGroup[priceGroupMappingKey] = priceGroupContractPricingProducts;
                                            }
                                            priceGroupContractPricingProducts.Add(contractPricingProduct);
                                        }
                                    }
                                }
                                isFirstContractPrice = false;
                                levelPrice = 0;
                                storedValidContractData = false; // The category price has already been stored, so no further price levels or breaks are generated.
                                
                            }
                            else if (contractLineType == CONTRACT_LINE_TYPE_ID_CATEGORY_DISCOUNT_BREAKS)
                            {
                                levelPrice = 0;
                                // Type 3 discounts the per-unit level price by the percentage in
                                // this level's priceBreakDiscount field, then multiplies back to
                                // the stored unit. 2.00 with 10 percent and a pack of 12 gives
                                // 21.60, which the shared division restores to 1.80.
                                string categoryPriceBreakField = priceGroupIndex < ELLANOR_HIGHEST_PRICE_GROUP1_LEVEL ? "priceBreakDiscount0" + priceGroupIndex : "priceBreakDiscount1" + (priceGroupIndex - ELLANOR_HIGHEST_PRICE_GROUP1_LEVEL);
                                // The discount field must be mapped in exportFieldMap and be
                                // non-null. Otherwise this level gets no price and no breaks for
                                // the product.
                                if (productPrices.TryGetValue(System.Tuple.Create(currentKeyProductID.ToLower(), priceGroupIndex), out basePriceLevel) && basePriceLevel.price > 0 && contractLineExport.exportFieldMap.ContainsKey(categoryPriceBreakField) && reader[contractLineExport.getDataMappingFieldAlias(categoryPriceBreakField)] != DBNull.Value)
                                {
                                    // percentageDiscount keeps this level's percentage so the
                                    // break passes below can read it.
                                    percentageDiscount = Convert.ToDecimal(reader[contractLineExport.getDataMappingFieldAlias(categoryPriceBreakField)]);
                                    levelPrice = (basePriceLevel.price - (basePriceLevel.price / 100 * percentageDiscount)) * storedUnitQty * saleUnitQty;
                                }
                                else {
                                    storedValidContractData = false;
                                }
                            }

                            // This shared storing path is reached by types 0 and 3 with usable
                            // data, by type 1 when the base price was found, and by other line
                            // types. Type 2 never reaches it, having already stored its price.
                            if (storedValidContractData)
                            {
                                if (levelPrice > 0)
                                {
                                    // The quantity-1 record gets the per-unit price.
                                    // totalProductPricesGenerated only feeds the closing log
                                    // message.
                                    contractPricingProduct = new ESDRecordPrice();
                                    contractPricingProduct.keyProductID = currentKeyProductID;
                                    contractPricingProduct.price = levelPrice / storedUnitQty / saleUnitQty;
                                    contractPricingProduct.quantity = 1;
                                    contractPricingProduct.referenceID = keyContractID;
                                    contractPricingProduct.referenceType = forceContractPrice == "Y" ? "CF" : "C";
                                    if (!priceGroupContractPrice.TryGetValue(priceGroupIndex, out tempContractPricingLine))
                                    {
                                        tempContractPricingLine = new List<ESDRecordPrice>();
                                        priceGroupContractPrice[priceGroupIndex] = tempContractPricingLine;
                                    }
                                    tempContractPricingLine.Add(contractPricingProduct);
                                    totalProductPricesGenerated++;
                                    if(compressContractPriceGroupPrices && generatedPriceGroupKeys)
                                    {
                                        priceGroupContractPrices[new Tuple<string, string, decimal, decimal, string>(keyPricingID, contractPricingProduct.keyProductID, contractPricingProduct.quantity, contractPricingProduct.price, contractPricingProduct.referenceType)] = contractPricingProduct.price;
                                        priceGroupMappingKey = new Tuple<string, string>(contractLineCategory.ToLower(), keyPricingID);
                                        if (!pricesByCategoryPriceGroup.TryGetValue(priceGroupMappingKey, out priceGroupContractPricingProducts))
                                        {
                                            priceGroupContractPricingProducts = new List<ESDRecordPrice>();
                                            pricesByCategoryPriceGroup[priceGroupMappingKey] = priceGroupContractPricingProducts;
                                        }
                                        priceGroupContractPricingProducts.Add(contractPricingProduct);
                                    }
                                }
                                // Breaks are built for every line type except 1 and 2, which clear
                                // isFirstContractPrice.
                                if (isFirstContractPrice)
                                {
                                    tempPriceBreakPricing.Clear();
                                    // Break candidates are the lower levels in the same group. For
                                    // index 3 they are 0, 1 and 2. For index 10 they are 8 and 9,
                                    // since group 0 indices are skipped.
                                    for (int contractPricingBreakIndex = 0; contractPricingBreakIndex < ELLANOR_MAX_PRICE_LEVELS; contractPricingBreakIndex++)
                                    {
                                        // Don't generate breaks equal or higher break price level to existing one.
                                        if (priceGroupIndex == contractPricingBreakIndex)
                                        {
                                            break; 
                                        }
                                        // This condition passes only when the candidate and the
                                        // current level lie in the same group.
                                        if (!((priceGroupIndex >= ELLANOR_HIGHEST_PRICE_GROUP1_LEVEL && contractPricingBreakIndex >= ELLANOR_HIGHEST_PRICE_GROUP1_LEVEL)
                                            || (priceGroupIndex < ELLANOR_HIGHEST_PRICE_GROUP1_LEVEL && contractPricingBreakIndex < ELLANOR_HIGHEST_PRICE_GROUP1_LEVEL)))
                                        {
                                            continue;
                                        }

                                        // Each candidate's priceBreak field is a quantity in
                                        // stored units, converted with both divisors, so 2 packs
                                        // of 12 become 24. Zero or negative values, including -1,
                                        // are skipped.
                                        decimal priceBreak = Convert.ToDecimal(reader[contractLineExport.getDataMappingFieldAlias(contractPricingBreakIndex < ELLANOR_HIGHEST_PRICE_GROUP1_LEVEL ? "priceBreak0" + contractPricingBreakIndex.ToString() : "priceBreak1" + (contractPricingBreakIndex - ELLANOR_HIGHEST_PRICE_GROUP1_LEVEL))]);
                                        decimal priceBreakLevelPrice = 0;
                                        priceBreak = priceBreak * storedUnitQty * saleUnitQty;
                                        if (priceBreak <= 0)
                                        {
                                            continue;
                                        }
                                        // Type 3 breaks take the per-unit level price back to
                                        // stored units and use the candidate level's percentage.
                                        // Other types use the candidate level's own contract price
                                        // less the line's flat dollar or cent discount.
                                        if (contractLineType == CONTRACT_LINE_TYPE_ID_CATEGORY_DISCOUNT_BREAKS)
                                        {
                                            string priceBreakField = contractPricingBreakIndex < ELLANOR_HIGHEST_PRICE_GROUP1_LEVEL ? "priceBreakDiscount0" + contractPricingBreakIndex : "priceBreakDiscount1" + (contractPricingBreakIndex - ELLANOR_HIGHEST_PRICE_GROUP1_LEVEL);
                                            if (contractLineExport.exportFieldMap.ContainsKey(priceBreakField) && reader[contractLineExport.getDataMappingFieldAlias(priceBreakField)] != DBNull.Value)
                                            {
                                                percentageDiscount = Convert.ToDecimal(reader[contractLineExport.getDataMappingFieldAlias(priceBreakField)]);
                                                priceBreakLevelPrice = basePriceLevel.price * storedUnitQty * saleUnitQty;
                                            }
                                            else {
                                                continue;
                                            }
                                        }
                                        else {

                                            priceBreakLevelPrice = Convert.ToDecimal(reader[contractLineExport.getDataMappingFieldAlias(contractPricingBreakIndex < ELLANOR_HIGHEST_PRICE_GROUP1_LEVEL ? "priceLevel0" + contractPricingBreakIndex.ToString() : "priceLevel1" + (contractPricingBreakIndex - ELLANOR_HIGHEST_PRICE_GROUP1_LEVEL))]) - currentDiscount;
                                        }
                                        // percentageDiscount holds the type 0 line percentage, or
                                        // the last type 3 percentage read. It is applied before
                                        // the price is converted to per unit.
                                        if (percentageDiscount != 0)
                                        {
                                            priceBreakLevelPrice = priceBreakLevelPrice - (priceBreakLevelPrice / 100 * percentageDiscount);
                                        }
                                        priceBreakLevelPrice = (priceBreakLevelPrice / storedUnitQty / saleUnitQty);

                                        // A break must undercut this line's own quantity-1 price,
                                        // divided here the same way as the break price.
                                        if (priceBreakLevelPrice > 0 && priceBreakLevelPrice < levelPrice / storedUnitQty / saleUnitQty)
                                        {
                                            // A repeated break quantity for this product and level
                                            // only lowers the stored record. A new quantity
                                            // creates a record and puts it in both
                                            // priceGroupContractPrice and tempPriceBreakPricing.
                                            if (tempPriceBreakPricing.TryGetValue(priceBreak, out contractPricingProduct))
                                            {
                                                if (priceBreakLevelPrice < contractPricingProduct.price)
                                                {
                                                    contractPricingProduct.price = priceBreakLevelPrice;
                                                }
                                            }
                                            else {
                                                // The break record carries the converted quantity
                                                // and the contract's reference fields but no sell
                                                // unit.
                                                contractPricingProduct = new ESDRecordPrice();
                                                contractPricingProduct.keyProductID = currentKeyProductID;
                                                contractPricingProduct.price = priceBreakLevelPrice;
                                                contractPricingProduct.quantity = priceBreak;
                                                contractPricingProduct.referenceType = forceContractPrice == "Y" ? "CF" : "C"; 
                                                contractPricingProduct.referenceID = keyContractID;
                                                if (!priceGroupContractPrice.TryGetValue(priceGroupIndex, out tempContractPricingLine))
                                                {
                                                    tempContractPricingLine = new List<ESDRecordPrice>();
                                                    priceGroupContractPrice[priceGroupIndex] = tempContractPricingLine;
                                                }
                                                tempContractPricingLine.Add(contractPricingProduct);
                                                totalProductPricesGenerated++;
                                                tempPriceBreakPricing.Add(priceBreak, contractPricingProduct);

                                                if (compressContractPriceGroupPrices && generatedPriceGroupKeys)
                                                {
                                                    priceGroupContractPrices[new Tuple<string, string, decimal, decimal, string>(keyPricingID, contractPricingProduct.keyProductID, contractPricingProduct.quantity, contractPricingProduct.price, contractPricingProduct.referenceType)] = contractPricingProduct.price;
                                                }
                                                priceGroupMappingKey = new Tuple<string, string>(contractLineCategory.ToLower(), keyPricingID);
                                                if (!pricesByCategoryPriceGroup.TryGetValue(priceGroupMappingKey, out priceGroupContractPricingProducts))
                                                {
                                                    priceGroupContractPricingProducts = new List<ESDRecordPrice>();
                                                    pricesByCategoryPriceGroup[priceGroupMappingKey] = priceGroupContractPricingProducts;
                                                }
                                                priceGroupContractPricingProducts.Add(contractPricingProduct);
                                            }
                                        }
                                    }
                                    
                                    // Allow the creation of a Price Break at sale unit quantity at the products price level on discount
                                    int additionalPriceBreakIndex = priceGroupIndex + 1;
                                    // Only the next level is examined, and only when its
                                    // priceBreak field holds exactly -1. That level's price then
                                    // becomes a quantity-1 price for the current level, if it is
                                    // lower.
                                    if (additionalPriceBreakIndex < ELLANOR_MAX_PRICE_LEVELS)
                                    {
                                        decimal priceBreak = Convert.ToDecimal(reader[contractLineExport.getDataMappingFieldAlias(additionalPriceBreakIndex < ELLANOR_HIGHEST_PRICE_GROUP1_LEVEL ? "priceBreak0" + additionalPriceBreakIndex.ToString() : "priceBreak1" + (additionalPriceBreakIndex - ELLANOR_HIGHEST_PRICE_GROUP1_LEVEL))]);
                                        decimal priceBreakLevelPrice = 0;
                                        if (priceBreak != -1)
                                        { 
                                            // Nothing follows this block in the level loop, so
                                            // continue just moves on to the next level.
                                            continue;
                                        }
                                        if (contractLineType == CONTRACT_LINE_TYPE_ID_CATEGORY_DISCOUNT_BREAKS)
                                        {
                                            // For type 3 the next level's percentage is applied to
                                            // the current level's base price, taken back to stored
                                            // units.
                                            string priceBreakField = additionalPriceBreakIndex < ELLANOR_HIGHEST_PRICE_GROUP1_LEVEL ? "priceBreakDiscount0" + additionalPriceBreakIndex : "priceBreakDiscount1" + (additionalPriceBreakIndex - ELLANOR_HIGHEST_PRICE_GROUP1_LEVEL);
                                            if (contractLineExport.exportFieldMap.ContainsKey(priceBreakField) && reader[contractLineExport.getDataMappingFieldAlias(priceBreakField)] != DBNull.Value)
                                            {
                                                percentageDiscount = Convert.ToDecimal(reader[contractLineExport.getDataMappingFieldAlias(priceBreakField)]);
                                                priceBreakLevelPrice = basePriceLevel.price * storedUnitQty * saleUnitQty; 
                                            }
                                            else {
                                                continue; 
                                            }
                                        }
                                        else {

                                            // Other types take the next level's contract price
                                            // less the flat dollar or cent discount.
                                            priceBreakLevelPrice = Convert.ToDecimal(reader[contractLineExport.getDataMappingFieldAlias(additionalPriceBreakIndex < ELLANOR_HIGHEST_PRICE_GROUP1_LEVEL ? "priceLevel0" + additionalPriceBreakIndex.ToString() : "priceLevel1" + (additionalPriceBreakIndex - ELLANOR_HIGHEST_PRICE_GROUP1_LEVEL))]) - currentDiscount;
                                        }
                                        
                                        if (percentageDiscount != 0)
                                        {
                                            priceBreakLevelPrice = priceBreakLevelPrice - (priceBreakLevelPrice / 100 * percentageDiscount);
                                        }
                                        
                                        // Converted to per unit the same way as the regular breaks
                                        // before the comparison.
                                        priceBreakLevelPrice = priceBreakLevelPrice / storedUnitQty / saleUnitQty;
                                        if (priceBreakLevelPrice > 0 && priceBreakLevelPrice < levelPrice / storedUnitQty / saleUnitQty)
                                        {
                                            // When the last record is not for the matching break
                                            // quantity, a new record is created. This record is
                                            // added to priceGroupContractPrice.
                                            if (contractPricingProduct == null || contractPricingProduct.quantity != (priceBreak * -1 ))
                                            {
                                                contractPricingProduct = new ESDRecordPrice();
                                                if (!priceGroupContractPrice.TryGetValue(priceGroupIndex, out tempContractPricingLine))
                                                {
                                                    tempContractPricingLine = new List<ESDRecordPrice>();
                                                    priceGroupContractPrice[priceGroupIndex] = tempContractPricingLine;
                                                }
                                                tempContractPricingLine.Add(contractPricingProduct);
                                            }
                                            // The record, reused or new, is overwritten with the
                                            // lower quantity-1 price and this contract's reference
                                            // fields.
                                            contractPricingProduct.keyProductID = currentKeyProductID;
                                            contractPricingProduct.price = priceBreakLevelPrice;
                                            contractPricingProduct.quantity = 1;
                                            contractPricingProduct.referenceType = forceContractPrice == "Y" ? "CF" : "C"; 
                                            contractPricingProduct.referenceID = keyContractID;
                                            // Counts toward the logged total even when an existing
                                            // record is overwritten.
                                            totalProductPricesGenerated++;
                                            if (compressContractPriceGroupPrices && generatedPriceGroupKeys)
                                            {
                                                priceGroupContractPrices[new Tuple<string, string, decimal, decimal, string>(keyPricingID, contractPricingProduct.keyProductID, contractPricingProduct.quantity, contractPricingProduct.price, contractPricingProduct.referenceType)] = contractPricingProduct.price;
                                                priceGroupMappingKey = new Tuple<string, string>(contractLineCategory.ToLower(), keyPricingID);
                                                if (!pricesByCategoryPriceGroup.TryGetValue(priceGroupMappingKey, out priceGroupContractPricingProducts))
                                                {
                                                    priceGroupContractPricingProducts = new List<ESDRecordPrice>();
                                                    pricesByCategoryPriceGroup[priceGroupMappingKey] = priceGroupContractPricingProducts;
                                                }
                                                priceGroupContractPricingProducts.Add(contractPricingProduct);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Each level that produced records for this row is either saved under its
                    // contract or, when an identical category group exists, replaced by a shared
                    // group ID.
                    foreach (int priceListID in priceGroupContractPrice.Keys) {
                        if (priceGroupContractPrice[priceListID].Count == 0)
                        {
                            continue;
                        }

                        // Rebuilt with the same format as keyPricingID, so it matches the pricing
                        // IDs stored in the compression lookups.
                        string keyPriceGroupID = "C" + priceListID + "-" + keyContractID.ToLower();
                        bool savePriceGroup = true;
                        // Check to see if this price group is a contract category based price group that matches a currently existing price group.

                        if (priceGroupMappingKey != null && (compressContractPriceGroupPrices && generatedPriceGroupKeys))
                        {
                            // Candidates are all other category groups from earlier rows and
                            // levels. A group qualifies only if it has the same record count and
                            // every one of its records is found under this level's pricing ID with
                            // the same product, quantity, price and reference type.
                            foreach (Tuple<string, string> categoryPriceGroupMapping in pricesByCategoryPriceGroup.Keys)
                            {
                                if (categoryPriceGroupMapping.Item1 == contractLineCategory.ToLower() && categoryPriceGroupMapping.Item2 == keyPriceGroupID)
                                {
                                    continue; // Don't compress your own key.
                                }
                                // Equal counts together with every record matched make the two
                                // groups hold the same prices. Differing counts are rejected at
                                // once.
                                if(pricesByCategoryPriceGroup[categoryPriceGroupMapping].Count != priceGroupContractPrice[priceListID].Count)
                                {
                                    continue;
                                }
                                bool compare = true;
                                foreach (ESDRecordPrice currentPriceGroupPrice in pricesByCategoryPriceGroup[categoryPriceGroupMapping])
                                {
                                    priceGroupContractPriceKey = new Tuple<string, string, decimal, decimal, string>(keyPriceGroupID, currentPriceGroupPrice.keyProductID, currentPriceGroupPrice.quantity, currentPriceGroupPrice.price, currentPriceGroupPrice.referenceType);
                                    if (!priceGroupContractPrices.ContainsKey(priceGroupContractPriceKey))
                                    {
                                        compare = false;
                                        break;       
                                    }
                                }
                                if (compare) { // Compression treats the entire group as a whole not individual prices.
                                    // Add price group key that's the same to the products inside it.
                                    string priceGroupCategoryKeyPriceGroupID = categoryPriceGroupMapping.Item2 + "-PGC-" + contractLineCategory.ToLower();
                                    // The shared ID joins the matched group's pricing ID with this
                                    // line's category, such as "C3-k1-PGC-12". The matched group's
                                    // pricing ID is linked to it only while its records still have
                                    // no group ID, which is the first time it is matched.
                                    if (pricesByCategoryPriceGroup[categoryPriceGroupMapping][0].keyPriceGroupID == null){
                                        if (!contractCategoryPriceGroups.TryGetValue(categoryPriceGroupMapping.Item2, out categoryPriceGroupIDs))
                                        {
                                            categoryPriceGroupIDs = new HashSet<string>();
                                            contractCategoryPriceGroups.Add(categoryPriceGroupMapping.Item2, categoryPriceGroupIDs);
                                        }
                                        if (!categoryPriceGroupIDs.Contains(priceGroupCategoryKeyPriceGroupID))
                                        {
                                            categoryPriceGroupIDs.Add(priceGroupCategoryKeyPriceGroupID);
                                        }
                                    }
                                    // The matched group's records, already saved under their own
                                    // contract, take the shared ID. This level's lookup tuples are
                                    // removed from priceGroupContractPrices.
                                    foreach (ESDRecordPrice productPricingInPriceGroupCategory in pricesByCategoryPriceGroup[categoryPriceGroupMapping])
                                    {
                                        productPricingInPriceGroupCategory.keyPriceGroupID = priceGroupCategoryKeyPriceGroupID;
                                        priceGroupContractPrices.Remove(new Tuple<string, string, decimal, decimal, string>(keyPriceGroupID, productPricingInPriceGroupCategory.keyProductID, productPricingInPriceGroupCategory.quantity, productPricingInPriceGroupCategory.price, productPricingInPriceGroupCategory.referenceType));
                                    }
                                    // This level's pricing ID is linked to the shared ID as well.
                                    // generateAccountGroupProductPrices follows
                                    // contractCategoryPriceGroups to give the shared group the
                                    // accounts of both contracts.
                                    if (!contractCategoryPriceGroups.TryGetValue(keyPriceGroupID, out categoryPriceGroupIDs))
                                    {
                                        categoryPriceGroupIDs = new HashSet<string>();
                                        contractCategoryPriceGroups.Add(keyPriceGroupID, categoryPriceGroupIDs);
                                    }
                                    if (!categoryPriceGroupIDs.Contains(priceGroupCategoryKeyPriceGroupID))
                                    {
                                        categoryPriceGroupIDs.Add(priceGroupCategoryKeyPriceGroupID);
                                    }
                                    // This row's own category group is removed so later rows
                                    // cannot match records that were never saved.
                                    if (pricesByCategoryPriceGroup.ContainsKey(new Tuple<string, string>(contractLineCategory.ToLower(), keyPriceGroupID)))
                                    {
                                        pricesByCategoryPriceGroup.Remove(new Tuple<string, string>(contractLineCategory.ToLower(), keyPriceGroupID));
                                    }
                                    totalPriceGroupLines += priceGroupContractPrice[priceListID].Count;
                                    totalCompressedPriceGroups++;
                                    // The row's records for this level are not saved; the matched
                                    // group's records now stand for both contracts.
                                    savePriceGroup = false;
                                    break;
                                }
                            }
                        }
                        if (savePriceGroup)
                        {
                            // Records are appended to the contract's list for this level under the
                            // lower-cased contract ID. The array needs one dictionary for each of
                            // the 16 level indices.
                            if (!contractProductLevelPrices[priceListID].TryGetValue(keyContractID.ToLower(), out tempContractProductPrices))
                            {
                                tempContractProductPrices = new List<ESDRecordPrice>();
                                contractProductLevelPrices[priceListID].Add(keyContractID.ToLower(), tempContractProductPrices);
                            }

                            foreach (ESDRecordPrice singleContractPricingProduct in priceGroupContractPrice[priceListID])
                            {
                                tempContractProductPrices.Add(singleContractPricingProduct);
                            }
                        }
                        priceGroupContractPrice[priceListID].Clear(); // Clear all that data from memory. Rebuild the list for the next contract line
                    }
                    
                }
                // The reader is closed only after all rows are processed. The break scratch map is
                // emptied so it holds no records after the call.
                reader.Close();
                tempPriceBreakPricing.Clear();
            }
            // The last figure is the number of compression lookup tuples left after merging.
            MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Contract product pricing successfully obtained from accounting system.", "Contract product prices obtained: " + totalProductPricesGenerated + " Compressed Contract Category Price Groups: " + totalCompressedPriceGroups + " Contract Category Prices Reduced By: " + priceGroupContractPrices.Count, MessageLogEvent.DEBUG);
        }

        /// <summary>
        /// Obtains discount matrix pricing rules
        /// </summary>
        /// <param name="databaseConnection"></param>
        /// <param name="productCategoryPricingMatrixDiscounts"></param>
        /// <param name="adaptor"></param>
        public static void getProductCategoryPricingDiscountMatricies(OdbcConnection databaseConnection, ref Dictionary<string, List<ProductCategoryPricingDiscountMatrix>> productCategoryPricingMatrixDiscounts, AdaptorEllanor29 adaptor)
        {
            // Builds a query with 299 DSCNT_TYPE columns and 299 DSCNT_CAT columns, numbered from
            // 0. Each matrix row then holds a discount type and an amount for every category slot.
            int maxCategories = 299;
            string SELECT_DISCOUNT_MATRIX_FIELDS = "";
            string CATEGORY_DISCOUNT_TYPE_MATRIX_FIELDS = "";
            for (int i = 0; i < maxCategories; i++)
            {
                SELECT_DISCOUNT_MATRIX_FIELDS += "DSCNT_TYPE" + i + ",";
                CATEGORY_DISCOUNT_TYPE_MATRIX_FIELDS += "DSCNT_CAT" + i + ",";
            }
            string SELECT_DISCOUNT_MATRIX_SQL = "SELECT " + SELECT_DISCOUNT_MATRIX_FIELDS + CATEGORY_DISCOUNT_TYPE_MATRIX_FIELDS + "DSCNT_NO, DSCNT_NAME FROM DISCOUNT_MATRIX_FILE";
            MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Attempting to obtain discount category pricing rules from accounting system.", "SQL Query: " + SELECT_DISCOUNT_MATRIX_SQL, MessageLogEvent.DEBUG);
            OdbcCommand command = new OdbcCommand(SELECT_DISCOUNT_MATRIX_SQL, databaseConnection);
            OdbcDataReader reader;
            reader = command.ExecuteReader();

            List<ProductCategoryPricingDiscountMatrix> tempPricingMatrixDiscount = null;
            while (reader.Read())
            {
                // Each slot with a positive amount and one of the three discount types named in
                // ProductCategoryPricingDiscountMatrix becomes one rule. Slot 0 is stored as
                // category "1", so category IDs run "1" to "299".
                for (int i = 0; i < maxCategories; i++)
                {
                    // Convert.ToInt32 and Convert.ToDecimal throw on DBNull, so every type and
                    // amount column must hold a value.
                    int discountType = Convert.ToInt32(reader["DSCNT_TYPE" + i]);
                    decimal discountValue = Convert.ToDecimal(reader["DSCNT_CAT" + i]);
                    string discountMatrixID = reader["DSCNT_NO"].ToString();
                    if(discountValue > 0 && (discountType == ProductCategoryPricingDiscountMatrix.DISCOUNT_TYPE_PERCENTAGE
                        || discountType == ProductCategoryPricingDiscountMatrix.DISCOUNT_TYPE_DOLLAR || discountType == ProductCategoryPricingDiscountMatrix.DISCOUNT_TYPE_CENT))
                    {
                        ProductCategoryPricingDiscountMatrix pricingMatrix = new ProductCategoryPricingDiscountMatrix();
                        pricingMatrix.discountMatrixCode = discountMatrixID;
                        pricingMatrix.discountAmount = discountValue;
                        pricingMatrix.discountType = discountType;
                        pricingMatrix.discountCategory = (i + 1).ToString();
                        // Rules are grouped by the matrix number exactly as read from DSCNT_NO.
                        // Account lists are keyed upper-cased, so the generation step upper-cases
                        // this key when looking up accounts.
                        if (!productCategoryPricingMatrixDiscounts.TryGetValue(pricingMatrix.discountMatrixCode, out tempPricingMatrixDiscount))
                        {
                            tempPricingMatrixDiscount = new List<ProductCategoryPricingDiscountMatrix>();
                            productCategoryPricingMatrixDiscounts[pricingMatrix.discountMatrixCode] = tempPricingMatrixDiscount;
                        }
                        tempPricingMatrixDiscount.Add(pricingMatrix);
                    }
                }
            }
            reader.Close();
            // The logged count is the number of distinct matrix codes, not the number of rules.
            MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Discount category pricing rules successfully obtained from accounting system.", "Discount category pricing rules obtained: " + productCategoryPricingMatrixDiscounts.Count, MessageLogEvent.DEBUG);
        }

        /// <summary>
        /// Obtains all the products that belong to Discount Matrix Categories and builds the Pricing category ID to product ID list pairs.
        /// </summary>
        /// <param name="databaseConnection"></param>
        /// <param name="SQLFromClause"></param>
        /// <param name="categoryMatrixIDProducts"></param>
        /// <param name="categoriesProductIDs"></param>
        public static void getDiscountCategoryProducts(OdbcConnection databaseConnection, string SQLFromClause, ref Dictionary<string, List<string>> categoryMatrixIDProducts, Dictionary<string, List<string>> categoriesProductIDs, AdaptorEllanor29 adaptor)
        {
            // Reads every category row with its discount number. Nothing here filters the rows.
            string SELECT_CATEGORY_DISCOUNT_MATRIX_IDS_SQL = "SELECT CATEGORY_DESCRIPTION_MASTER_FILE.CAT_NO AS CategoryID, CATEGORY_DESCRIPTION_MASTER_FILE.CAT_DISCOUNTNO As DiscountLevel FROM CATEGORY_DESCRIPTION_MASTER_FILE";
            MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Attempting to obtain pricing categories from accounting system.", "SQL Query: " + SELECT_CATEGORY_DISCOUNT_MATRIX_IDS_SQL, MessageLogEvent.DEBUG);
            OdbcCommand command = new OdbcCommand(SELECT_CATEGORY_DISCOUNT_MATRIX_IDS_SQL, databaseConnection);
            OdbcDataReader reader;
            reader = command.ExecuteReader();
            List<string> tempMatrixProductIDs = null;
            List<string> tempCategoryProductIDs = null;
            while (reader.Read())
            {
                string categoryID = reader["CategoryID"].ToString();
                string discountCategoriesID = reader["DiscountLevel"].ToString();
                // Only categories that have products from getProductPriceLevelPricing are used,
                // looked up lower-cased. Their products are appended under the discount number as
                // read, so several categories with the same number merge into one list, which the
                // generation step looks up by rule category "1" to "299".
                if (categoriesProductIDs.TryGetValue(categoryID.ToLower(), out tempCategoryProductIDs))
                {
                    if (!categoryMatrixIDProducts.TryGetValue(discountCategoriesID, out tempMatrixProductIDs))
                    {
                        tempMatrixProductIDs = new List<string>();
                        categoryMatrixIDProducts.Add(discountCategoriesID, tempMatrixProductIDs);
                    }
                    // AddRange copies the product IDs, so a product in two merged categories
                    // appears twice in the list.
                    tempMatrixProductIDs.AddRange(tempCategoryProductIDs);
                }
            }
            reader.Close();
            MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Discount categories successfully obtained from accounting system.", "Discount categories obtained: " + categoryMatrixIDProducts.Count, MessageLogEvent.DEBUG);
        }

        /// <summary>
        /// Builds product pricing that is added per account rather than based off account classifications. Contract pricing is primarily based off contract line with products too.
        /// Can only be done in a 1:1 account:product ratio if the pricing is to match up per account product pricing rules.
        /// </summary>
        /// <param name="keyAccountIDs"></param>
        /// <param name="discountMatrixAccountIDs"></param>
        /// <param name="productPriceLevelPrices"></param>
        /// <param name="productPriceLevelQuantityPrices"></param>
        /// <param name="contractAccountIDs"></param>
        /// <param name="contractProductLevelPrices"></param>
        /// <param name="productCategoryPricingMatrixDiscounts"></param>
        /// <param name="categoryMatrixIDProducts"></param>
        /// <param name="exportCategoryDiscountMatrixProductPricing"></param>
        /// <param name="contractCategoryPriceGroups"></param>
        /// <param name="adaptor"></param>
        /// <param name="accountProductPrices"></param>
        /// <param name="pricingGroups"></param>
        public static void generateAccountGroupProductPrices(Dictionary<string, string> keyAccountIDs, Dictionary<string, List<string>> discountMatrixAccountIDs, Dictionary<Tuple<string, int>, ESDRecordPrice> productPriceLevelPrices, Dictionary<Tuple<string, int>, List<ESDRecordPrice>> productPriceLevelQuantityPrices, Dictionary<string, List<string>> contractAccountIDs, ref Dictionary<string, List<ESDRecordPrice>>[] contractProductLevelPrices, Dictionary<string, List<ProductCategoryPricingDiscountMatrix>> productCategoryPricingMatrixDiscounts, Dictionary<string, List<string>> categoryMatrixIDProducts, string exportCategoryDiscountMatrixProductPricing, Dictionary<string, HashSet<string>> contractCategoryPriceGroups, AdaptorEllanor29 adaptor, out List<ESDRecordPrice> accountProductPrices, out Dictionary<string, string[]> pricingGroups)
        {
            // Runs in two stages: contract prices per contract and level, then discount matrix
            // prices chosen by exportCategoryDiscountMatrixProductPricing. "Y" gives groups per
            // matrix and "GROUP_PRICING_BY_DISCOUNT_CATEGORY" groups per distinct discount; any
            // other value skips the second stage. Group records name their accounts through
            // pricingGroups, while single-account contract records carry keyAccountID.
            MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Attempting to generate account product pricing.", "", MessageLogEvent.DEBUG);
            accountProductPrices = new List<ESDRecordPrice>();
            List<ESDRecordPrice> tempPriceGroupPricing = null;
            Dictionary<string, List<ESDRecordPrice>> priceGroupPricingByProductID = new Dictionary<string, List<ESDRecordPrice>>(); // For tracking duplicates.
            // Latest accepted contract record per account, product and quantity. It is used when a
            // contract level has a single account, to decide whether a later contract's price for
            // the same product and quantity is emitted.
            Dictionary<Tuple<string, string,  decimal>, ESDRecordPrice> lastestPricingForProduct = new Dictionary<Tuple<string, string, decimal>, ESDRecordPrice>();
            ESDRecordPrice tempEcommercePricingRecord = null;
            Tuple<string, string, decimal> tempEvaluationKey = null;
            ESDRecordPrice txPricingProduct = null;
            List<ProductCategoryPricingDiscountMatrix> discountMatrixIDs = null;
            List<string> categoryProductKeyProductIDs = null;
            pricingGroups = new Dictionary<string, string[]>();
            // Reused buffer of prices for one matrix group. Its records are copied into
            // accountProductPrices before it is cleared.
            List<ESDRecordPrice> discountMatrixCategoryPrices = new List<ESDRecordPrice>();
            List<string> accountIDs = new List<string>();
            List<string> customerAccountIDs;
            // Level codes found among the current matrix's accounts. Only those levels are priced.
            Dictionary<string, bool> addedPriceLevels = new Dictionary<string, bool>();
            List<string> matrixCategoryAccountIDs;
            Tuple<int, decimal> calculatedMatrixSaveSet = null;
            // Union of the accounts of all matrices that share one discount in the grouped mode.
            HashSet<string> processedCategoryAccounts = new HashSet<string>();
            string lastAccountID = "";
            string lastContractID = "";
            string lastMatrixCategory = "";
            string contractPriceLevel = "";
            int totalAccountPricesGenerated = 0;
            bool pricingForContract = false;
            bool deviatedMatrixCategory = false;
            HashSet<string> cachedCategoryPriceGroupIDs;
            HashSet<string> categoryPriceGroupAccountIDs;
            // Shared category group ID mapped to the accounts of every contract level linked to
            // it.
            Dictionary<string, HashSet<string>> groupCategoryPriceAssociations = new Dictionary<string, HashSet<string>>();
            try
            {
                // Contract IDs here are the lower-cased keys from getContractUserAccountIDs, so
                // keyPriceGroupID below matches the pricing IDs built in
                // getCustomerAccountContractProductPricing.
                foreach (KeyValuePair<string, List<string>> contractAccountID in contractAccountIDs)
                {
                    string keyContractID = contractAccountID.Key;
                    List<string> contractAccounts = contractAccountID.Value;
                    totalAccountPricesGenerated = 0;

                    for (int priceGroupTypeIndex = 0; priceGroupTypeIndex < ELLANOR_MAX_PRICE_LEVELS; priceGroupTypeIndex++)
                    {
                        // Accounts are removed from the contract's list as their level is found,
                        // so the loop stops once all are placed. This changes the lists held in
                        // the caller's contractAccountIDs.
                        if (!(contractAccounts.Count > 0))
                        {
                            break;
                        }
                        deviatedMatrixCategory = false;
                        string keyPriceGroupID = "C" + priceGroupTypeIndex + "-" + keyContractID;

                        accountIDs.Clear();
                        // Walks backwards so RemoveAt does not skip entries. Each account joins
                        // only the level whose ELLANOR_PRICE_LEVELS entry equals its
                        // group-plus-level code.
                        for (int i = contractAccounts.Count - 1; i >= 0; i--)
                        {
                            contractPriceLevel = "";
                            if (keyAccountIDs.TryGetValue(contractAccounts[i].ToUpper(), out contractPriceLevel))
                            {
                                if (contractPriceLevel == AdaptorEllanor29.ELLANOR_PRICE_LEVELS[priceGroupTypeIndex])
                                {
                                    accountIDs.Add(contractAccounts[i]);
                                    contractAccounts.RemoveAt(i);
                                }
                            }
                        }
                        if (accountIDs.Count == 0)
                        {
                            continue; // No customerAccounts, no price previews
                        }
                        // Contract records for this level are looked up by the lower-cased
                        // contract ID.
                        if (contractProductLevelPrices[priceGroupTypeIndex].TryGetValue(keyContractID.ToLower(), out tempPriceGroupPricing))
                        {
                            foreach (ESDRecordPrice contractGroupPriceProduct in tempPriceGroupPricing)
                            {
                                bool compareProduct = false;
                                // The product's own per-unit level price is the price a contract
                                // price must beat. TryGetValue leaves txPricingProduct null when
                                // the product has none.
                                productPriceLevelPrices.TryGetValue(Tuple.Create(contractGroupPriceProduct.keyProductID.ToLower(), priceGroupTypeIndex), out txPricingProduct);
                                // Records that carry a shared category group ID are always
                                // emitted.
                                if (contractGroupPriceProduct.keyPriceGroupID != null)
                                {
                                    compareProduct = true;
                                }
                                // With one account, prices are compared across contracts for the
                                // same account, product and quantity. The first is emitted. A
                                // forced "CF" price is emitted over an unforced one or over a
                                // higher forced one. An unforced price is emitted only when it is
                                // lower than the previous one and below the level price.
                                if (accountIDs.Count == 1)
                                {
                                    tempEvaluationKey = Tuple.Create(accountIDs[0].ToLower(), contractGroupPriceProduct.keyProductID.ToLower(), contractGroupPriceProduct.quantity );
                                    if (!lastestPricingForProduct.TryGetValue(tempEvaluationKey, out tempEcommercePricingRecord))
                                    {
                                        compareProduct = true;
                                    }
                                    else if (contractGroupPriceProduct.referenceType == "CF")
                                    {
                                        if(tempEcommercePricingRecord.referenceType == "CF" && contractGroupPriceProduct.price < tempEcommercePricingRecord.price) // Allow overidding of previous forced price if lower
                                        {
                                            compareProduct = true;
                                        }
                                        else if (tempEcommercePricingRecord.referenceType != "CF")
                                        {
                                            compareProduct = true;
                                        }
                                    }
                                    else
                                    {
                                        if (contractGroupPriceProduct.price < tempEcommercePricingRecord.price && (txPricingProduct == null || contractGroupPriceProduct.price < txPricingProduct.price)) // Unless a Price Level for a product and account are lower than Price Group 
                                        {
                                            compareProduct = true;
                                        }
                                    }                              
                                }else if(txPricingProduct == null || contractGroupPriceProduct.price < txPricingProduct.price || contractGroupPriceProduct.referenceType == "CF")
                                {
                                    // With several accounts, a price is emitted when the product
                                    // has no level price, when it is lower than the level price,
                                    // or when it is forced.
                                    compareProduct = true;
                                }

                                if (compareProduct)
                                {
                                    // The emitted record is a new copy, so the contract's stored
                                    // records are not changed. keySellUnitID comes from the
                                    // adaptor constant.
                                    tempEcommercePricingRecord = new ESDRecordPrice();
                                    tempEcommercePricingRecord.keyProductID = contractGroupPriceProduct.keyProductID;
                                    tempEcommercePricingRecord.quantity = contractGroupPriceProduct.quantity; 
                                    tempEcommercePricingRecord.referenceType = contractGroupPriceProduct.referenceType;
                                    tempEcommercePricingRecord.referenceID = contractGroupPriceProduct.referenceID;
                                    tempEcommercePricingRecord.price = contractGroupPriceProduct.price;
                                    tempEcommercePricingRecord.keySellUnitID = AdaptorEllanor29.PRODUCT_PRICE_KEY_SELL_UNIT_ID;
                                    accountProductPrices.Add(tempEcommercePricingRecord);

                                    // An unshared record goes straight to the single account. With
                                    // several accounts it goes to group "C{level}-{contract}",
                                    // which is then registered in pricingGroups with those
                                    // accounts.
                                    if (contractGroupPriceProduct.keyPriceGroupID == null)
                                    {
                                        if (accountIDs.Count == 1)
                                        {
                                            tempEcommercePricingRecord.keyAccountID = accountIDs[0];
                                            if (tempEvaluationKey != null) 
                                            {
                                                // The single-account key now points at the newest
                                                // emitted record, so the next contract compares
                                                // against it.
                                                lastestPricingForProduct[tempEvaluationKey] = tempEcommercePricingRecord;
                                            }
                                        }else{   
                                            tempEcommercePricingRecord.keyPriceGroupID = keyPriceGroupID;
                                            deviatedMatrixCategory = true;
                                        }
                                    }
                                    else
                                    {
                                        tempEcommercePricingRecord.keyPriceGroupID = contractGroupPriceProduct.keyPriceGroupID;
                                    }
                                    totalAccountPricesGenerated++;
                                }
                            }
                            // The contract's level list is cleared and removed once it is used, so
                            // each contract level is emitted once per call.
                            tempPriceGroupPricing.Clear();
                            contractProductLevelPrices[priceGroupTypeIndex].Remove(keyContractID.ToLower());
                        }
                        if (deviatedMatrixCategory)
                        {
                            pricingGroups[keyPriceGroupID] = accountIDs.ToArray();
                        }
                        
                        // This contract level's accounts are added to every shared category group
                        // it links to. A shared group linked from two contracts ends up with both
                        // contracts' accounts: A and B from k1 plus C from k2 give A, B and C.
                        if (contractCategoryPriceGroups.TryGetValue(keyPriceGroupID, out cachedCategoryPriceGroupIDs))
                        {
                            foreach (string categoryPriceGroupID in cachedCategoryPriceGroupIDs)
                            {
                                if (!groupCategoryPriceAssociations.TryGetValue(categoryPriceGroupID, out categoryPriceGroupAccountIDs))
                                {
                                    categoryPriceGroupAccountIDs = new HashSet<string>();
                                    groupCategoryPriceAssociations[categoryPriceGroupID] = categoryPriceGroupAccountIDs;
                                }
                                foreach (string accountID in accountIDs)
                                {
                                    if (!categoryPriceGroupAccountIDs.Contains(accountID))
                                    {
                                        categoryPriceGroupAccountIDs.Add(accountID);
                                    }
                                }
                            }
                        }
                    }
                }
                // Shared groups are written after all contracts are processed, so each one lists
                // its full account set.
                foreach (string priceGroupCategory in groupCategoryPriceAssociations.Keys) // Contract Associations with the contract price group 
                {
                    pricingGroups[priceGroupCategory] = groupCategoryPriceAssociations[priceGroupCategory].ToArray();
                }

                // Per-matrix mode creates one group per matrix, category and level, named
                // "D{level}-{category}-{matrix}".
                if (exportCategoryDiscountMatrixProductPricing == "Y")
                {
                    MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Calculating Discount Matrix Pricing", "", MessageLogEvent.DEBUG);
                    foreach (KeyValuePair<string, List<ProductCategoryPricingDiscountMatrix>> pricingDiscounts in productCategoryPricingMatrixDiscounts)
                    {
                        totalAccountPricesGenerated = 0;
                        string discountMatrixCategoryID = pricingDiscounts.Key;
                        discountMatrixIDs = pricingDiscounts.Value;
                        matrixCategoryAccountIDs = null;
                        // A matrix with no accounts is skipped. Account lists were keyed
                        // upper-cased in getCustomerAccounts.
                        if (discountMatrixAccountIDs.TryGetValue(discountMatrixCategoryID.ToUpper(), out matrixCategoryAccountIDs))
                        {
                            foreach (ProductCategoryPricingDiscountMatrix discountMatrix in discountMatrixIDs)
                            {
                                if (discountMatrix.discountType == ProductCategoryPricingDiscountMatrix.DISCOUNT_TYPE_PERCENTAGE && discountMatrix.discountAmount >= 100)
                                {
                                    continue; // A discount of 100% or more leaves no price.
                                }

                                customerAccountIDs = null;
                                // A copy is taken so accounts can be removed per level without
                                // changing discountMatrixAccountIDs.
                                customerAccountIDs = new List<string>(matrixCategoryAccountIDs);
                                addedPriceLevels.Clear();
                                // Collects each distinct level code among the matrix's accounts.
                                // Accounts not found in keyAccountIDs add none.
                                for (int i = 0; i < customerAccountIDs.Count; i++)
                                {
                                    contractPriceLevel = "";
                                    if (keyAccountIDs.TryGetValue(customerAccountIDs[i].ToUpper(), out contractPriceLevel))
                                    {
                                        if (!addedPriceLevels.ContainsKey(contractPriceLevel))
                                        {
                                            addedPriceLevels.Add(contractPriceLevel, true);
                                        }
                                    }
                                }
                                if (customerAccountIDs.Count > 0)
                                {
                                    // Remembered for the error message if generation fails.
                                    lastMatrixCategory = discountMatrix.discountCategory;
                                    // Products are looked up by the rule's category string, "1" to
                                    // "299", in the map built by getDiscountCategoryProducts.
                                    if (categoryMatrixIDProducts.TryGetValue(discountMatrix.discountCategory, out categoryProductKeyProductIDs)) // Product Categories linked to the discount category
                                    {
                                        for (int priceGroupTypeIndex = 0; priceGroupTypeIndex < ELLANOR_MAX_PRICE_LEVELS; priceGroupTypeIndex++)
                                        {
                                            if (!addedPriceLevels.ContainsKey(AdaptorEllanor29.ELLANOR_PRICE_LEVELS[priceGroupTypeIndex]))
                                            {
                                                continue;
                                            }

                                            pricingForContract = false;
                                            discountMatrixCategoryPrices.Clear();
                                            // Group ID for this level, category and matrix. The
                                            // same ID is given to every record built for this
                                            // level.
                                            string discountMatrixPriceGroup = "D" + priceGroupTypeIndex + "-" + discountMatrix.discountCategory + "-" + discountMatrix.discountMatrixCode;
                                            foreach (string keyProductID in categoryProductKeyProductIDs)
                                            {
                                                if (productPriceLevelPrices.TryGetValue(System.Tuple.Create(keyProductID.ToLower(), priceGroupTypeIndex), out txPricingProduct))
                                                {
                                                    tempEcommercePricingRecord = new ESDRecordPrice();
                                                    tempEcommercePricingRecord.keyProductID = keyProductID;
                                                    tempEcommercePricingRecord.keyPriceGroupID = discountMatrixPriceGroup;
                                                    tempEcommercePricingRecord.keySellUnitID = AdaptorEllanor29.PRODUCT_PRICE_KEY_SELL_UNIT_ID;
                                                    tempEcommercePricingRecord.quantity = decimal.One;
                                                    // Percentage discounts divide by 100/(100-d), which
                                                    // equals multiplying by (100-d)/100. So 10.00 at 25
                                                    // percent gives 10 / 1.3333… = 7.5000 after rounding
                                                    // to four places. Dollar amounts are subtracted
                                                    // unrounded. Cents are divided by 100 and the result
                                                    // rounded.
                                                    if (discountMatrix.discountType == ProductCategoryPricingDiscountMatrix.DISCOUNT_TYPE_PERCENTAGE)
                                                    {
                                                        tempEcommercePricingRecord.price = System.Math.Round(txPricingProduct.price / (100 / (100 - discountMatrix.discountAmount)), PRICE_ROUNDING_PLACES, MidpointRounding.AwayFromZero);
                                                    }
                                                    else if (discountMatrix.discountType == ProductCategoryPricingDiscountMatrix.DISCOUNT_TYPE_DOLLAR)
                                                    {
                                                        tempEcommercePricingRecord.price = txPricingProduct.price - discountMatrix.discountAmount;
                                                    }
                                                    else if (discountMatrix.discountType == ProductCategoryPricingDiscountMatrix.DISCOUNT_TYPE_CENT)
                                                    {
                                                        tempEcommercePricingRecord.price = System.Math.Round(txPricingProduct.price - (discountMatrix.discountAmount / 100), PRICE_ROUNDING_PLACES, MidpointRounding.AwayFromZero);
                                                    }
                                                    // Only positive results are kept, so a dollar
                                                    // discount larger than the price drops that product
                                                    // at this level.
                                                    if (tempEcommercePricingRecord.price > 0)
                                                    {
                                                        discountMatrixCategoryPrices.Add(tempEcommercePricingRecord);
                                                        pricingForContract = true;
                                                    }
                                                }
                                                List<ESDRecordPrice> priceGroupCategoryPriceQuantityProducts = null;
                                                // Quantity breaks from getProductPriceLevelPricing
                                                // get the same discount and keep their quantity and
                                                // sell unit.
                                                if (productPriceLevelQuantityPrices.TryGetValue(System.Tuple.Create(keyProductID.ToLower(), priceGroupTypeIndex), out priceGroupCategoryPriceQuantityProducts))
                                                {
                                                    foreach (ESDRecordPrice priceGroupPricingQuantityProduct in priceGroupCategoryPriceQuantityProducts)
                                                    {
                                                        tempEcommercePricingRecord = new ESDRecordPrice();
                                                        tempEcommercePricingRecord.keyProductID = keyProductID;
                                                        tempEcommercePricingRecord.keyPriceGroupID = discountMatrixPriceGroup;
                                                        tempEcommercePricingRecord.keySellUnitID = priceGroupPricingQuantityProduct.keySellUnitID;
                                                        tempEcommercePricingRecord.quantity = priceGroupPricingQuantityProduct.quantity;
                                                        if (discountMatrix.discountType == ProductCategoryPricingDiscountMatrix.DISCOUNT_TYPE_PERCENTAGE)
                                                        {
                                                            tempEcommercePricingRecord.price = System.Math.Round(priceGroupPricingQuantityProduct.price / (100 / (100 - discountMatrix.discountAmount)), PRICE_ROUNDING_PLACES, MidpointRounding.AwayFromZero);
                                                        }
                                                        else if (discountMatrix.discountType == ProductCategoryPricingDiscountMatrix.DISCOUNT_TYPE_DOLLAR)
                                                        {
                                                            tempEcommercePricingRecord.price = priceGroupPricingQuantityProduct.price - discountMatrix.discountAmount;
                                                        }
                                                        else if (discountMatrix.discountType == ProductCategoryPricingDiscountMatrix.DISCOUNT_TYPE_CENT)
                                                        {
                                                            tempEcommercePricingRecord.price = System.Math.Round(priceGroupPricingQuantityProduct.price - discountMatrix.discountAmount / 100, PRICE_ROUNDING_PLACES, MidpointRounding.AwayFromZero);
                                                        }
                                                        else
                                                        {
                                                            continue;
                                                        }
                                                        if (tempEcommercePricingRecord.price > 0)
                                                        {
                                                            discountMatrixCategoryPrices.Add(tempEcommercePricingRecord);
                                                            pricingForContract = true;
                                                        }
                                                    }
                                                }
                                            }
                                            // A group is created only when some product priced and
                                            // some account of this matrix sits at this level.
                                            // Those accounts are removed from the copy as they are
                                            // placed.
                                            if (pricingForContract)
                                            {
                                                accountIDs.Clear();
                                                for (int i = customerAccountIDs.Count - 1; i >= 0; i--)
                                                {
                                                    contractPriceLevel = "";
                                                    if (keyAccountIDs.TryGetValue(customerAccountIDs[i].ToUpper(), out contractPriceLevel))
                                                    {
                                                        if (contractPriceLevel == AdaptorEllanor29.ELLANOR_PRICE_LEVELS[priceGroupTypeIndex])
                                                        {
                                                            accountIDs.Add(customerAccountIDs[i]);
                                                            customerAccountIDs.RemoveAt(i);
                                                        }
                                                    }
                                                }
                                                if (accountIDs.Count > 0)
                                                {
                                                    // The accounts are stored under the group ID, and
                                                    // the group's prices are added to
                                                    // accountProductPrices carrying that ID.
                                                    pricingGroups[discountMatrixPriceGroup] = accountIDs.ToArray();
                                                    accountProductPrices.AddRange(discountMatrixCategoryPrices);
                                                    totalAccountPricesGenerated += discountMatrixCategoryPrices.Count;
                                                }
                                            }
                                        }
                                    }

                                }
                            }
                            // Logs the prices generated for this matrix; the counter is reset for
                            // the next matrix.
                            MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Discount Matrix Pricing Added For Matrix ID: " + discountMatrixCategoryID, "Total Prices Generated: " + totalAccountPricesGenerated, MessageLogEvent.DEBUG);
                        }

                    }
                }else if(exportCategoryDiscountMatrixProductPricing == "GROUP_PRICING_BY_DISCOUNT_CATEGORY")
                {
                    // Grouped mode: matrices that give a category the same discount type and
                    // amount share one set of prices. The number of groups therefore depends on
                    // the distinct discounts, not on the number of matrices. The key is (discount
                    // type, amount).
                    Dictionary<Tuple<int, decimal>, List<string>> groupDiscountMatrixIDs = new Dictionary<Tuple<int, decimal>, List<string>>();
                    int totalDiscountCategories = 299;
                    // Categories "1" to "299" match the slot numbering from
                    // getProductCategoryPricingDiscountMatricies.
                    for (int category = 0; category < totalDiscountCategories; category++)
                    {
                        groupDiscountMatrixIDs.Clear();
                        totalAccountPricesGenerated = 0;
                        string discountCategoryID = (category + 1).ToString();
                        MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Discount Matrix Pricing Generating For The Discount Category ID: " + discountCategoryID, "", MessageLogEvent.DEBUG);
                        // Group the discount matrices that share the same discount type and amount for this category.
                        foreach (KeyValuePair<string, List<ProductCategoryPricingDiscountMatrix>> pricingDiscounts in productCategoryPricingMatrixDiscounts)
                        {
                            totalAccountPricesGenerated = 0;
                            string discountMatrixID = pricingDiscounts.Key;
                            discountMatrixIDs = pricingDiscounts.Value;
                            matrixCategoryAccountIDs = null;
                            // Only the first rule for this category in each matrix is grouped. The
                            // break leaves the matrix's rules for other categories to their own
                            // pass.
                            foreach (ProductCategoryPricingDiscountMatrix discountMatrix in discountMatrixIDs)
                            {
                                if (discountMatrix.discountCategory != discountCategoryID)
                                {
                                    continue;
                                }
                                calculatedMatrixSaveSet = Tuple.Create(discountMatrix.discountType, discountMatrix.discountAmount);
                                if (groupDiscountMatrixIDs.ContainsKey(calculatedMatrixSaveSet))
                                {
                                    groupDiscountMatrixIDs[calculatedMatrixSaveSet].Add(discountMatrixID);
                                }
                                else
                                {
                                    groupDiscountMatrixIDs.Add(calculatedMatrixSaveSet, new List<string>() { discountMatrixID });
                                }
                                break;
                            }

                        }
                        MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Discount Matrix Pricing Generating For The Discount Category ID: " + discountCategoryID, "Unique Values: " + groupDiscountMatrixIDs.Count, MessageLogEvent.DEBUG);
                        foreach (KeyValuePair<Tuple<int, decimal>, List<string>> calculatedDiscountMatrix in groupDiscountMatrixIDs)
                        {
                            List<string> combinedDiscountMatrix = calculatedDiscountMatrix.Value;
                            int discountMatrixType = calculatedDiscountMatrix.Key.Item1;
                            decimal discountMatrixValue = calculatedDiscountMatrix.Key.Item2;
                            // Percentages of 100 or more are skipped before any accounts are
                            // gathered for the group.
                            if (discountMatrixType == ProductCategoryPricingDiscountMatrix.DISCOUNT_TYPE_PERCENTAGE && discountMatrixValue >= 100)
                            {
                                // A discount of 100% or more leaves no price.
                                continue;
                            }
                            processedCategoryAccounts.Clear();
                            matrixCategoryAccountIDs = null;
                            // The accounts of all matrices that share this discount are merged
                            // into one set. Matrices with no accounts add nothing.
                            for (int i = 0; i < combinedDiscountMatrix.Count; i++)
                            {
                                if (discountMatrixAccountIDs.TryGetValue(combinedDiscountMatrix[i].ToUpper(), out matrixCategoryAccountIDs))
                                {
                                    for (int j = 0; j < matrixCategoryAccountIDs.Count; j++)
                                    {
                                        if (!processedCategoryAccounts.Contains(matrixCategoryAccountIDs[j].ToUpper())) // No duplication of any accounts
                                        {
                                            processedCategoryAccounts.Add(matrixCategoryAccountIDs[j]);
                                        }
                                    }
                                }
                            }
                            addedPriceLevels.Clear();
                            foreach (string matrixCategoryAccountID in processedCategoryAccounts) // Tally up all the required price levels for this type of product.
                            {
                                contractPriceLevel = "";
                                if (keyAccountIDs.TryGetValue(matrixCategoryAccountID.ToUpper(), out contractPriceLevel))
                                {
                                    if (!addedPriceLevels.ContainsKey(contractPriceLevel))
                                    {
                                        addedPriceLevels.Add(contractPriceLevel, true);
                                    }
                                }
                            }
                            // Products come from the category's entry in categoryMatrixIDProducts.
                            // A category with no products produces no groups.
                            if (categoryMatrixIDProducts.TryGetValue(discountCategoryID, out categoryProductKeyProductIDs)) // Product Categories linked to the discount category
                            {
                                for (int priceGroupTypeIndex = 0; priceGroupTypeIndex < ELLANOR_MAX_PRICE_LEVELS; priceGroupTypeIndex++)
                                {
                                    if (!addedPriceLevels.ContainsKey(AdaptorEllanor29.ELLANOR_PRICE_LEVELS[priceGroupTypeIndex]))
                                    {
                                        continue;
                                    }
                                    pricingForContract = false;
                                    discountMatrixCategoryPrices.Clear();
                                    // The group ID carries level, category, discount type number
                                    // and amount, as "D{level}-{category}-{type}-{amount}".
                                    // Different matrices with equal discounts therefore share one
                                    // group.
                                    string discountMatrixPriceGroup = "D" + priceGroupTypeIndex + "-" + discountCategoryID + "-" + discountMatrixType + "-" + discountMatrixValue;
                                    foreach (string keyProductID in categoryProductKeyProductIDs)
                                    {
                                        List<ESDRecordPrice> priceGroupCategoryPriceQuantityProducts = null;
                                        if (productPriceLevelPrices.TryGetValue(System.Tuple.Create(keyProductID.ToLower(), priceGroupTypeIndex), out txPricingProduct))
                                        {
                                            tempEcommercePricingRecord = new ESDRecordPrice();
                                            tempEcommercePricingRecord.keyProductID = keyProductID;
                                            tempEcommercePricingRecord.keyPriceGroupID = discountMatrixPriceGroup;
                                            tempEcommercePricingRecord.keySellUnitID = AdaptorEllanor29.PRODUCT_PRICE_KEY_SELL_UNIT_ID;
                                            tempEcommercePricingRecord.quantity = decimal.One;
                                            // The same three formulas and rounding as the
                                            // per-matrix mode are applied here.
                                            if (discountMatrixType == ProductCategoryPricingDiscountMatrix.DISCOUNT_TYPE_PERCENTAGE)
                                            {
                                                tempEcommercePricingRecord.price = System.Math.Round((txPricingProduct.price / (100 / (100 - discountMatrixValue))), PRICE_ROUNDING_PLACES, MidpointRounding.AwayFromZero);
                                            }
                                            else if (discountMatrixType == ProductCategoryPricingDiscountMatrix.DISCOUNT_TYPE_DOLLAR)
                                            {
                                                tempEcommercePricingRecord.price = txPricingProduct.price - discountMatrixValue;
                                            }
                                            else if (discountMatrixType == ProductCategoryPricingDiscountMatrix.DISCOUNT_TYPE_CENT)
                                            {
                                                tempEcommercePricingRecord.price = System.Math.Round(txPricingProduct.price - (discountMatrixValue / 100), PRICE_ROUNDING_PLACES, MidpointRounding.AwayFromZero);
                                            }
                                            if (tempEcommercePricingRecord.price > 0)
                                            {
                                                discountMatrixCategoryPrices.Add(tempEcommercePricingRecord);
                                                pricingForContract = true;
                                            }

                                        }
                                        if (productPriceLevelQuantityPrices.TryGetValue(System.Tuple.Create(keyProductID.ToLower(), priceGroupTypeIndex), out priceGroupCategoryPriceQuantityProducts))
                                        {
                                            foreach (ESDRecordPrice qPricingProduct in priceGroupCategoryPriceQuantityProducts)
                                            {
                                                tempEcommercePricingRecord = new ESDRecordPrice();
                                                tempEcommercePricingRecord.keyProductID = keyProductID;
                                                tempEcommercePricingRecord.keyPriceGroupID = discountMatrixPriceGroup;
                                                // Here break records take the adaptor's sell unit
                                                // constant rather than copying it from the break
                                                // record.
                                                tempEcommercePricingRecord.keySellUnitID = AdaptorEllanor29.PRODUCT_PRICE_KEY_SELL_UNIT_ID;
                                                tempEcommercePricingRecord.quantity = qPricingProduct.quantity;
                                                if (discountMatrixType == ProductCategoryPricingDiscountMatrix.DISCOUNT_TYPE_PERCENTAGE)
                                                {
                                                    tempEcommercePricingRecord.price = System.Math.Round(qPricingProduct.price / (100 / (100 - discountMatrixValue)), PRICE_ROUNDING_PLACES, MidpointRounding.AwayFromZero);
                                                }
                                                else if (discountMatrixType == ProductCategoryPricingDiscountMatrix.DISCOUNT_TYPE_DOLLAR)
                                                {
                                                    tempEcommercePricingRecord.price = qPricingProduct.price - discountMatrixValue;
                                                }
                                                else if (discountMatrixType == ProductCategoryPricingDiscountMatrix.DISCOUNT_TYPE_CENT)
                                                {
                                                    tempEcommercePricingRecord.price = System.Math.Round(qPricingProduct.price - (discountMatrixValue / 100), PRICE_ROUNDING_PLACES, MidpointRounding.AwayFromZero);
                                                }
                                                else
                                                {
                                                    continue;
                                                }

                                                if (tempEcommercePricingRecord.price > 0)
                                                {
                                                    discountMatrixCategoryPrices.Add(tempEcommercePricingRecord);
                                                    pricingForContract = true;
                                                }
                                            }
                                        }

                                    }
                                    if (pricingForContract)
                                    {
                                        accountIDs.Clear();
                                        // Iterating over a ToArray copy lets accounts be removed
                                        // from processedCategoryAccounts during the loop. Each
                                        // account is placed at the one level that matches its
                                        // code.
                                        foreach (string accountIDWithinLevel in processedCategoryAccounts.ToArray())
                                        {
                                            contractPriceLevel = "";
                                            if (keyAccountIDs.TryGetValue(accountIDWithinLevel.ToUpper(), out contractPriceLevel))
                                            {
                                                if (contractPriceLevel == AdaptorEllanor29.ELLANOR_PRICE_LEVELS[priceGroupTypeIndex])
                                                {
                                                    accountIDs.Add(accountIDWithinLevel);
                                                    processedCategoryAccounts.Remove(accountIDWithinLevel);
                                                }
                                            }
                                        }
                                        // Only levels that produced both prices and accounts
                                        // create a group.
                                        if (accountIDs.Count > 0)
                                        {
                                            pricingGroups[discountMatrixPriceGroup] = accountIDs.ToArray();
                                            accountProductPrices.AddRange(discountMatrixCategoryPrices);
                                            totalAccountPricesGenerated += discountMatrixCategoryPrices.Count;
                                        }

                                    }
                                }
                            }

                        }
                        MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Discount Matrix Pricing Added For The Category ID: " + discountCategoryID, "Total Prices Generated: " + totalAccountPricesGenerated, MessageLogEvent.DEBUG);
                    }
                }

            }
            catch (Exception e)
            {
                // Any exception is rethrown with the original as its inner exception, adding the
                // last discount category and the running price count to the message.
                throw new Exception("Error occurred when generating Customer Account Pricing. " + e.Message + ". Stopped at account ID: " + lastAccountID + " Contract ID: " + lastContractID + " Discount Category: " + lastMatrixCategory + " Prices Generated: " + totalAccountPricesGenerated, e);
            }
            MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Account product pricing generation completed.", "Total Prices Generated: " + accountProductPrices.Count, MessageLogEvent.DEBUG);
        }
    }

}
