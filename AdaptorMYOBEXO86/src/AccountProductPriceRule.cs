/*
 * Turns pricing rules read from the accounting database into per-account product price records,
 * and links price policies to contract records. The loader methods each run one SQL query on an
 * open connection the caller supplies and fill collections the caller owns. Those collections then
 * feed generateAccountProductPrices and generateUserAccountContracts. For each account,
 * account-specific rules run first, then account-group rules, then policy rules linked to the
 * account or its group. All of them write into one dictionary per account keyed by product and
 * quantity, so a later rule displaces an earlier price only when it is cheaper or forced.
 */
using EcommerceStandardsDocuments;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace AdaptorMYOBEXO86
{

    /// <summary>
    /// One pricing rule row; the flag fields priceSet and policyPriceForced are tested only for
    /// equality with "Y", so any other value counts as no.
    /// </summary>
    public class AccountProductPriceRule
    {
        public String accountingAccountID { get; set; }
        public String keyProductID { get; set; }
        /// <summary>
        /// Used as the rule's price only when priceSet is "Y" and the value is above zero;
        /// otherwise the discount or price level branches decide the price.
        /// </summary>
        public Decimal price { get; set; }
        public String priceSet { get; set; }
        /// <summary>
        /// Zero means no quantity break; generated prices then use quantity 1.
        /// </summary>
        public Decimal minQty { get; set; }
        public String accountGroup { get; set; }
        public String stockGroup { get; set; }
        /// <summary>
        /// A percentage taken off the account's own level price, e.g. level price 20 and discount
        /// 15 gives 20 - 20 * 0.15 = 17.
        /// </summary>
        public Decimal discount { get; set; }
        public String policyNumber { get; set; }
        public String policyPriceForced { get; set; }
        /// <summary>
        /// The price-level branch is skipped only when this equals "-1"; any other value, the empty
        /// default included, is used as a lookup key into the level prices.
        /// </summary>
        public String sellPriceLevelNumber { get; set; }

        /// <summary>
        /// Defaults let the loaders set only the columns that are not null; "N" flags mean no fixed
        /// price and no forced policy.
        /// </summary>
        public AccountProductPriceRule()
        {
            this.accountingAccountID = "";
            this.keyProductID = "";
            this.price = 0;
            this.priceSet = "N";
            this.minQty = 0;
            this.accountGroup = "";
            this.stockGroup = "";
            this.discount = 0;
            this.policyNumber = "";
            this.policyPriceForced = "N";
            this.sellPriceLevelNumber = "";
        }

        /// <summary>
        /// Returns the surviving prices of every account as one flat list. The order of the three
        /// rule passes matters, because each candidate price is compared with what earlier rules
        /// left for the same product.
        /// </summary>
        public static List<ESDRecordPrice> generateAccountProductPrices(List<ESDRecordCustomerAccount> userAccounts,
            List<AccountProductPriceRule> pricePolicyRules,
            Dictionary<Tuple<String, String>, Boolean> pricePolicyUserAccounts,
            Dictionary<Tuple<String, String>, Boolean> pricePolicyAccountGroups,
            Dictionary<String, List<AccountProductPriceRule>> accountGroupsPriceRules,
            Dictionary<String, List<AccountProductPriceRule>> accountsPriceRules,
            List<AccountProductPriceRule> policyRules,
            Dictionary<String, List<ESDRecordProduct>> groupProducts,
            HashSet<String> nonDiscountableKeyProductIDs,
            Dictionary<Tuple<String, String>, Decimal> productPriceLevelPrices)
        {
            List<ESDRecordPrice> productPrices = new List<ESDRecordPrice>();

            foreach (ESDRecordCustomerAccount userAccount in userAccounts)
            {
                // Keyed by (product ID, quantity), so an account holds at most one price per
                // quantity break. It is rebuilt for each account, so prices never carry over
                // between accounts.
                Dictionary<Tuple<String, Decimal>, ESDRecordPrice> accountProductPrices =
                    new Dictionary<Tuple<String, Decimal>, ESDRecordPrice>();

                // The same price objects grouped by product ID, used to compare a new price with
                // the account's other quantity breaks for that product.
                Dictionary<String, List<ESDRecordPrice>> accountProductPricesLists =
                    new Dictionary<String, List<ESDRecordPrice>>();

                //Generate account specific price rules
                List<AccountProductPriceRule> accountsUserPriceRules;
                // Account rules are keyed by account number.
                if (accountsPriceRules.TryGetValue(userAccount.keyCustomerAccountID, out accountsUserPriceRules))
                {
                    foreach (AccountProductPriceRule priceRule in accountsUserPriceRules)
                    {
                        generateRuleProductPrices(userAccount, priceRule, accountProductPrices,
                            productPriceLevelPrices,
                            groupProducts, nonDiscountableKeyProductIDs, accountProductPricesLists);
                    }
                }
                //Generate account group price rules
                accountsUserPriceRules = null;
                // Group rules are keyed by ACCGROUP, which is matched against the account's price
                // group held in accountClass.
                if (accountGroupsPriceRules.TryGetValue(userAccount.accountClass, out accountsUserPriceRules))
                {
                    foreach (AccountProductPriceRule priceRule in accountsUserPriceRules)
                    {
                        generateRuleProductPrices(userAccount, priceRule, accountProductPrices,
                            productPriceLevelPrices,
                            groupProducts, nonDiscountableKeyProductIDs, accountProductPricesLists);
                    }
                }

                // Every policy rule is tested for every account; it applies when the policy is
                // linked either to this account number or to the account's group.
                foreach (AccountProductPriceRule priceRule in policyRules)
                {
                    if (pricePolicyUserAccounts.ContainsKey(Tuple.Create(userAccount.keyCustomerAccountID, priceRule.policyNumber)) ||
                        pricePolicyAccountGroups.ContainsKey(Tuple.Create(userAccount.accountClass, priceRule.policyNumber)))
                    {
                        generateRuleProductPrices(userAccount, priceRule, accountProductPrices, productPriceLevelPrices,
                            groupProducts, nonDiscountableKeyProductIDs, accountProductPricesLists);
                    }
                }

                // Only prices that survived all three passes are kept.
                productPrices.AddRange(accountProductPrices.Values.ToList());
            }

            return productPrices;
        }

        /// <summary>
        /// A rule targets either one product or a whole stock group; the product ID wins when both
        /// are set, and a rule with neither adds nothing. Products in the non-discountable set get
        /// no price.
        /// </summary>
        public static void generateRuleProductPrices(ESDRecordCustomerAccount userAccount,
            AccountProductPriceRule priceRule,
            Dictionary<Tuple<String, Decimal>, ESDRecordPrice> accountProductPrices,
            Dictionary<Tuple<String, String>, Decimal> productPriceLevelPrices,
            Dictionary<String, List<ESDRecordProduct>> groupProducts,
            HashSet<String> nonDiscountableKeyProductIDs,
            Dictionary<String, List<ESDRecordPrice>> accountProductPricesLists)
        {
            if (!String.IsNullOrWhiteSpace(priceRule.keyProductID))
            {
                // The set holds upper-cased, trimmed IDs, so the lookup normalises the same way.
                if (!nonDiscountableKeyProductIDs.Contains(priceRule.keyProductID.ToUpper().Trim()))
                {
                    generateRuleProductPrice(userAccount, priceRule, priceRule.keyProductID, accountProductPrices,
                        productPriceLevelPrices, accountProductPricesLists);
                }
            }
            else if (!String.IsNullOrWhiteSpace(priceRule.stockGroup))
            {
                List<ESDRecordProduct> productGroup;
                // A stock group with no loaded products yields no prices.
                if (groupProducts.TryGetValue(priceRule.stockGroup, out productGroup))
                {
                    foreach (ESDRecordProduct product in productGroup)
                    {
                        if (!nonDiscountableKeyProductIDs.Contains(product.keyProductID.ToUpper().Trim()))
                        {
                            generateRuleProductPrice(userAccount, priceRule, product.keyProductID,
                                accountProductPrices, productPriceLevelPrices, accountProductPricesLists);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Chooses a candidate price by precedence: the rule's fixed price, else a discount off the
        /// account's own level price, else the price at the rule's sell price level. The candidate
        /// is then stored only if it beats the prices already held for that product.
        /// </summary>
        public static void generateRuleProductPrice(ESDRecordCustomerAccount userAccount,
            AccountProductPriceRule priceRule,
            String keyProductID,
            Dictionary<Tuple<String, Decimal>, ESDRecordPrice> accountProductPrices,
            Dictionary<Tuple<String, String>, Decimal> productPriceLevelPrices,
            Dictionary<String, List<ESDRecordPrice>> accountProductPricesLists)
        {
            if (!String.IsNullOrWhiteSpace(keyProductID))
            {
                Decimal newProductPrice;
                newProductPrice = 0;

                // A fixed price of zero falls through to the discount branch.
                if (priceRule.priceSet == "Y" && priceRule.price > 0m)
                {
                    newProductPrice = priceRule.price;
                }
                else if (priceRule.discount != 0m)
                {
                    Decimal levelPrice;
                    levelPrice = 0;
                    // The discount is applied to the account's own price level; with no price at
                    // that level the candidate stays 0 and nothing is stored.
                    if (productPriceLevelPrices.TryGetValue(Tuple.Create(keyProductID, userAccount.keyPriceLevelID), out levelPrice))
                    {
                        newProductPrice = levelPrice - (levelPrice * (priceRule.discount / 100));
                    }
                }
                else if (priceRule.sellPriceLevelNumber != "-1")
                {
                    Decimal levelPrice;
                    levelPrice = 0;
                    // Here the rule's level number, not the account's, is the key.
                    if (productPriceLevelPrices.TryGetValue(Tuple.Create(keyProductID, priceRule.sellPriceLevelNumber), out levelPrice))
                    {
                        newProductPrice = levelPrice;
                    }
                }

                // Zero or negative candidates are dropped.
                if (newProductPrice > 0)
                { 
                    ESDRecordPrice accountProductPrice = null;
                    Decimal keyQuantity = priceRule.minQty == 0m ? 1m : priceRule.minQty;
                    Decimal standardProductPrice;
                    standardProductPrice = 0;

                    //Work out what the original normal price for the account is to compare with the new generated price
                    productPriceLevelPrices.TryGetValue(Tuple.Create(keyProductID, userAccount.keyPriceLevelID), out standardProductPrice);

                    //Check if there is an already existing product price for this product and qty, unless the product price has been forced
                    accountProductPrices.TryGetValue(Tuple.Create(keyProductID, keyQuantity), out accountProductPrice); 
                    // A forced policy bypasses the comparison. Otherwise the candidate must
                    // undercut any price already held at this quantity and the account's standard
                    // level price. A standard price of 0 (none found) is ignored. E.g. standard
                    // 20, existing 18: candidate 17 passes, candidate 19 fails.
                    if (priceRule.policyPriceForced == "Y" ||
                        ((accountProductPrice == null || newProductPrice < accountProductPrice.price) &&
                        (newProductPrice < standardProductPrice || standardProductPrice == 0)))
                    {
                        Boolean addThisProductPrice = true;

                        //See if there is already an existing product price for the product at a lower qty that is less than the new generated price, or a forced price, if there is then don't add our new price
                        List<ESDRecordPrice> accountProductPricesList;
                        if (accountProductPricesLists.TryGetValue(keyProductID, out accountProductPricesList))
                        {
                            // The loop walks backwards because entries can be removed from this
                            // list inside it.
                            for (int i = accountProductPricesList.Count - 1; i >= 0; i--)
                            {
                                ESDRecordPrice existingAccountProductPrice = accountProductPricesList[i];

                                // The candidate is blocked when a smaller quantity break is
                                // already cheaper (existing qty 1 at 15 blocks a minQty 10 rule at
                                // 17), or when any forced policy price exists for the product,
                                // even if this rule is forced too. The raw minQty is compared, so
                                // for minQty 0 no existing quantity counts as smaller.
                                if ((existingAccountProductPrice.quantity < priceRule.minQty && existingAccountProductPrice.price < newProductPrice) ||
                                    existingAccountProductPrice.referenceType == "CF")
                                {
                                    addThisProductPrice = false;
                                    break;
                                }

                                // Dearer prices at the same or a larger quantity are superseded. A
                                // forced rule removes every entry it visits.
                                if ((existingAccountProductPrice.price > newProductPrice && 
                                    existingAccountProductPrice.quantity >= priceRule.minQty) || priceRule.policyPriceForced == "Y")
                                {
                                    // Dictionary and list are kept in step, so both views hold the
                                    // same set of prices.
                                    accountProductPrices.Remove(Tuple.Create(keyProductID, existingAccountProductPrice.quantity));
                                    accountProductPricesList.Remove(existingAccountProductPrice);
                                }
                            }
                        }

                        if (addThisProductPrice)
                        {
                            //Create the new price
                            ESDRecordPrice newAccountProductPrice = new ESDRecordPrice();
                            // A minimum quantity of zero is exported as quantity 1. The dictionary
                            // key uses the same quantity, so the removal by quantity above finds
                            // it.
                            newAccountProductPrice.quantity = keyQuantity;
                            newAccountProductPrice.price = newProductPrice;
                            newAccountProductPrice.keyProductID = keyProductID;
                            newAccountProductPrice.keyAccountID = userAccount.keyCustomerAccountID;
                            // Every generated price is expressed in the adaptor's single "each"
                            // sell unit.
                            newAccountProductPrice.keySellUnitID = AdaptorMYOBEXO86.KEY_SELL_UNIT_ID_EACH;
                            //Set whether or not it's a policy price and if it is whether or not it's forced
                            if (!String.IsNullOrWhiteSpace(priceRule.policyNumber))
                            {
                                // Reference types: "C" marks a policy price, "CF" a forced policy
                                // price, and "P" a non-policy price. The "CF" value is what blocks
                                // later candidates above.
                                newAccountProductPrice.referenceID = priceRule.policyNumber;
                                newAccountProductPrice.referenceType = "C";
                                if (priceRule.policyPriceForced == "Y")
                                {
                                    newAccountProductPrice.referenceType = "CF";
                                }
                            }
                            else
                            {
                                // Rules without a policy number are tagged "P".
                                newAccountProductPrice.referenceType = "P";
                            }

                            //Replace any existing prices with new price and if not add a new price
                            if (accountProductPrice != null)
                            {
                                // The dictionary entry and the per-product list are both updated
                                // so that later lower-quantity checks see the new price.
                                accountProductPrices[Tuple.Create(keyProductID, keyQuantity)] = newAccountProductPrice;
                                // The list was fetched above and exists, because an entry in the
                                // dictionary is only ever stored together with its list.
                                accountProductPricesList.Add(newAccountProductPrice);
                                accountProductPrice = newAccountProductPrice;
                            }
                            else
                            {
                                // The key was absent at the lookup above and the loop only
                                // removes, so Add cannot hit a duplicate key.
                                accountProductPrices.Add(Tuple.Create(keyProductID, keyQuantity), newAccountProductPrice);
                                if (accountProductPricesLists.TryGetValue(keyProductID, out accountProductPricesList))
                                {
                                    accountProductPricesList.Add(newAccountProductPrice);
                                }
                                else
                                {
                                    accountProductPricesLists.Add(keyProductID, new List<ESDRecordPrice>() { newAccountProductPrice });
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// accountContracts must already hold contracts keyed by policy number; policy rules
        /// without a matching contract are skipped. Matched account IDs and product IDs are
        /// gathered per contract code, then written onto the contract objects in place. Contracts
        /// that no account matches keep their previous arrays.
        /// </summary>
        public static void generateUserAccountContracts(List<ESDRecordCustomerAccount> userAccounts,
            Dictionary<Tuple<String,String>, Boolean> pricePolicyUserAccounts,
            Dictionary<Tuple<String, String>, Boolean> pricePolicyAccountGroups,
            List<AccountProductPriceRule> policyRules, 
            Dictionary<String, List<ESDRecordProduct>> groupProducts,
            ref Dictionary<String, ESDRecordCustomerAccountContract> accountContracts)
        {
            ESDRecordCustomerAccountContract accountContract;
            List<String> contractCustomerAccountIDs;
            Dictionary<String, List<String>> contractsCustomerAccountIDs = new Dictionary<String, List<String>>();
            //For each contract keep track of the product IDs for a quick duplicate check
            Dictionary<String, List<String>> contractsProductIDs = new Dictionary<String, List<String>>();

            //Loop through all price policies rules
            foreach (AccountProductPriceRule priceRule in policyRules)
            {
                // Contracts are found by policy number here, but the results are grouped by
                // contractCode. The final loops look them up again by that code, so arrays are
                // written only where the code is also the dictionary key.
                if (accountContracts.TryGetValue(priceRule.policyNumber, out accountContract))
                {
                    //Loop through all the user accounts to see which ones this contract applies to
                    foreach (ESDRecordCustomerAccount userAccount in userAccounts)
                    {
                        if (pricePolicyUserAccounts.ContainsKey(Tuple.Create(userAccount.keyCustomerAccountID, priceRule.policyNumber)) ||
                        pricePolicyAccountGroups.ContainsKey(Tuple.Create(userAccount.accountClass, priceRule.policyNumber)))
                        {
                            //Add this user account ID to the contact customer account IDs dictionary
                            if (contractsCustomerAccountIDs.TryGetValue(accountContract.contractCode, out contractCustomerAccountIDs))
                            {
                                // An account that matches several rules of the same policy is
                                // added once per rule.
                                contractCustomerAccountIDs.Add(userAccount.keyCustomerAccountID);
                            }
                            else
                            {
                                contractsCustomerAccountIDs[accountContract.contractCode] = new List<String>() { userAccount.keyCustomerAccountID };
                            }

                            // Products are collected for each matched account, using the same
                            // product-or-group targeting as price generation.
                            generateUserAccountContractProducts(userAccount, priceRule, groupProducts, contractsProductIDs, 
                                accountContract.contractCode);
                        }
                    }
                }
            }

            //Set the account customer IDs from the values in the contractsCustomerAccountIDs dictionary
            foreach (String contractCode in contractsCustomerAccountIDs.Keys)
            {
                if (accountContracts.TryGetValue(contractCode, out accountContract))
                {
                    // ToArray takes a snapshot of the gathered IDs for the contract.
                    accountContract.keyAccountIDs = contractsCustomerAccountIDs[contractCode].ToArray();
                }
            }
            //Set the product IDs from the values in the contractsProductIDs dictionary
            foreach (String contractCode in contractsProductIDs.Keys)
            {
                if (accountContracts.TryGetValue(contractCode, out accountContract))
                {
                    accountContract.keyProductIDs = contractsProductIDs[contractCode].ToArray();
                }
            }
        }

        /// <summary>
        /// Appends the rule's product, or every product in its stock group, to the contract's
        /// product list. An existing list is extended in place through the shared reference. A new
        /// list is stored only if it ended up non-empty, so a contract whose first rule yields
        /// nothing starts a fresh list next time.
        /// </summary>
        public static void generateUserAccountContractProducts(ESDRecordCustomerAccount userAccount,
            AccountProductPriceRule priceRule,
            Dictionary<String, List<ESDRecordProduct>> groupProducts,
            Dictionary<String, List<String>> contractsProductIDs,
            String contractID)
        {
            //Get all the previous product IDs for the contract
            Boolean firstUserAccountForContract = false;
            List<String>  productIDs;
            if (!contractsProductIDs.TryGetValue(contractID, out productIDs))
            {
                //If this is the first time seeing this contract keep track of that in firstUserAccountForContract and create the product IDs list
                firstUserAccountForContract = true;
                productIDs = new List<String>();
            }

            // Unlike price generation, non-discountable products are not filtered out here.
            if (!String.IsNullOrWhiteSpace(priceRule.keyProductID))
            {
                productIDs.Add(priceRule.keyProductID);
            }
            else if (!String.IsNullOrWhiteSpace(priceRule.stockGroup))
            {
                List<ESDRecordProduct> productGroup;
                if (groupProducts.TryGetValue(priceRule.stockGroup, out productGroup))
                {
                    foreach (ESDRecordProduct product in productGroup)
                    {
                        productIDs.Add(product.keyProductID);
                    }
                }
            }

            //Update the contract product IDs dictionary
            if (firstUserAccountForContract && productIDs.Count > 0)
            {
                contractsProductIDs.Add(contractID, productIDs);
            }
        }

        /// <summary>
        /// SQLFromClause supplies the FROM and any filtering. Each row with a stock group is added
        /// to that group's product list, and each product not flagged discountable is put in the
        /// set, upper-cased and trimmed. groupProducts may be null, in which case only the set is
        /// filled.
        /// </summary>
        public static void getGroupedProducts(SqlConnection databaseConnection, String SQLFromClause, 
            ref Dictionary<String, List<ESDRecordProduct>> groupProducts, 
            ref HashSet<String> nonDiscountableKeyProductIDs)
        {
            String SQLQuery = "SELECT STOCK_ITEMS.STOCKCODE AS keyProductID, " +
                        "STOCK_ITEMS.STOCKGROUP AS ProductGroup, " +
                        "STOCK_ITEMS.IS_DISCOUNTABLE AS IsDiscountable " + 
                        SQLFromClause;

            SqlCommand databaseCommand = new SqlCommand(SQLQuery, databaseConnection);
            SqlDataReader databaseReader = databaseCommand.ExecuteReader();

            String curRecordProductGroup = "";

            while (databaseReader.Read())
            {
                String keyProductID = databaseReader["keyProductID"].ToString().Trim();

                //Add the product to any product groups that it is in
                if (databaseReader["ProductGroup"] != DBNull.Value)
                {
                    curRecordProductGroup = databaseReader["ProductGroup"].ToString();

                    ESDRecordProduct newStockLookup = new ESDRecordProduct();
                    // The ID stored here keeps its original spacing and case, while the set uses
                    // the trimmed, upper-cased form.
                    newStockLookup.keyProductID = databaseReader["keyProductID"].ToString();
                    newStockLookup.productClass = curRecordProductGroup;

                    if (groupProducts != null)
                    {
                        List<ESDRecordProduct> groupProductsList;
                        if (groupProducts.TryGetValue(curRecordProductGroup, out groupProductsList))
                        {
                            groupProductsList.Add(newStockLookup);
                        }
                        else
                        {
                            groupProducts.Add(curRecordProductGroup, new List<ESDRecordProduct>() { newStockLookup });
                        }
                    }
                }

                // Only a non-null value other than "Y" (in any case) marks a product
                // non-discountable; a null flag leaves it discountable.
                if (databaseReader["IsDiscountable"] != DBNull.Value && databaseReader["IsDiscountable"].ToString().ToUpper() != "Y" &&
                    !nonDiscountableKeyProductIDs.Contains(keyProductID.ToUpper().Trim()))
                {
                    nonDiscountableKeyProductIDs.Add(keyProductID.ToUpper().Trim());
                }
            }

            // The reader is closed so the same connection can run the next query.
            databaseReader.Close();
        }

        /// <summary>
        /// Appends one account per row. The price group becomes accountClass and PRICENO becomes
        /// the price level key used by the pricing methods. Null columns become empty strings
        /// through ToString.
        /// </summary>
        public static void getUserAccounts(SqlConnection databaseConnection, String SQLFromClause, ref List<ESDRecordCustomerAccount> userAccounts)
        {
            String SQLQuery = "SELECT DR_ACCS.ACCNO  AS AccountingAccountID, " +
                        "PRICENO, " +
                        "DR_ACCS.PRICEGROUP AS AccountPriceGroup " + SQLFromClause;

            SqlCommand databaseCommand = new SqlCommand(SQLQuery, databaseConnection);
            SqlDataReader databaseReader = databaseCommand.ExecuteReader();

            while (databaseReader.Read())
            {
                ESDRecordCustomerAccount newESDRecordCustomerAccount = new ESDRecordCustomerAccount();
                newESDRecordCustomerAccount.keyCustomerAccountID = databaseReader["AccountingAccountID"].ToString();
                newESDRecordCustomerAccount.accountClass = databaseReader["AccountPriceGroup"].ToString();
                newESDRecordCustomerAccount.keyPriceLevelID = databaseReader["PRICENO"].ToString();

                userAccounts.Add(newESDRecordCustomerAccount);
            }

            databaseReader.Close();
        }

        /// <summary>
        /// Each link row ties a policy to either an account or an account group. The account wins
        /// when both are set, and rows with neither are ignored. Keys are (account or group,
        /// policy), and a repeated pair makes Add throw ArgumentException.
        /// </summary>
        public static void getPolicyUserAccountsAndGroups(SqlConnection databaseConnection,
            ref Dictionary<Tuple<String,String>, Boolean> pricePolicyUserAccounts, ref Dictionary<Tuple<String, String>, Boolean> pricePolicyAccountGroups)
        {
            String SQLQuery = "SELECT POLICY_HDR, ACCNO, ACCGROUP FROM DR_PRICE_POLICY_ACC";

            SqlCommand databaseCommand = new SqlCommand(SQLQuery, databaseConnection);
            SqlDataReader databaseReader = databaseCommand.ExecuteReader();

            while (databaseReader.Read())
            {
                if (databaseReader["ACCNO"] != DBNull.Value)
                {
                    pricePolicyUserAccounts.Add(Tuple.Create(databaseReader["ACCNO"].ToString(), databaseReader["POLICY_HDR"].ToString()), true);
                }
                else if (databaseReader["ACCGROUP"] != DBNull.Value)
                {
                    pricePolicyAccountGroups.Add(Tuple.Create(databaseReader["ACCGROUP"].ToString(), databaseReader["POLICY_HDR"].ToString()), true);
                }
            }

            databaseReader.Close();
        }

        /// <summary>
        /// Reads only rules active on the server's current date, with both start and stop dates
        /// inclusive. The left join keeps rules without a policy, whose PolicyNumber is then null.
        /// Policy rules go to pricePolicyRules. The rest go to group rules when a group is set and
        /// not "-1", else to account rules. With onlyPolicyRules the SQL keeps policy rows only and
        /// the other lists are left untouched.
        /// </summary>
        public static void getUserAccountsPriceRules(SqlConnection databaseConnection,
            ref Dictionary<string, List<AccountProductPriceRule>> accountGroupsPriceRules,
            ref Dictionary<string, List<AccountProductPriceRule>> accountsPriceRules,
            ref List<AccountProductPriceRule> pricePolicyRules, Boolean onlyPolicyRules)
        {
            String SQLQuery = "SELECT ACCNO, STOCKCODE, PRICE, MINQTY, ACCGROUP, STOCKPRICEGROUP, DISCOUNT, " +
                "DR_PRICE_POLICY.POLICY_HDR AS PolicyNumber, FIXED, SELL_PRICE_BANDNO FROM DR_PRICES " +
                "LEFT JOIN DR_PRICE_POLICY ON (DR_PRICE_POLICY.POLICY_HDR = DR_PRICES.POLICY_HDR) " +
                "WHERE CAST(GETDATE() As date ) >= STARTDATE AND CAST(GETDATE() As date ) <= STOPDATE";

            if (onlyPolicyRules)
            {
                SQLQuery += " AND DR_PRICE_POLICY.POLICY_HDR IS NOT NULL";
            }

            SqlCommand databaseCommand = new SqlCommand(SQLQuery, databaseConnection);
            SqlDataReader databaseReader = databaseCommand.ExecuteReader();

            while (databaseReader.Read())
            {
                AccountProductPriceRule newAccountProductPriceRule = new AccountProductPriceRule();
                newAccountProductPriceRule.accountingAccountID = databaseReader["ACCNO"].ToString();
                newAccountProductPriceRule.keyProductID = databaseReader["STOCKCODE"].ToString();
                // MINQTY must be non-null, since Convert.ToDecimal throws InvalidCastException on
                // DBNull.
                newAccountProductPriceRule.minQty = Convert.ToDecimal(databaseReader["MINQTY"]);
                newAccountProductPriceRule.accountGroup = databaseReader["ACCGROUP"].ToString();

                // A non-null PRICE sets priceSet to "Y" even when it is zero; the generator then
                // also requires a price above zero.
                if (databaseReader["PRICE"] != DBNull.Value)
                {
                    newAccountProductPriceRule.price = Convert.ToDecimal(databaseReader["PRICE"]);
                    newAccountProductPriceRule.priceSet = "Y";
                }
                if (databaseReader["ACCGROUP"] != DBNull.Value)
                {
                    newAccountProductPriceRule.accountGroup = databaseReader["ACCGROUP"].ToString();
                }
                if (databaseReader["STOCKPRICEGROUP"] != DBNull.Value)
                {
                    newAccountProductPriceRule.stockGroup = databaseReader["STOCKPRICEGROUP"].ToString();
                }
                if (databaseReader["DISCOUNT"] != DBNull.Value)
                {
                    newAccountProductPriceRule.discount = Convert.ToDecimal(databaseReader["DISCOUNT"]);
                }
                if (databaseReader["PolicyNumber"] != DBNull.Value)
                {
                    newAccountProductPriceRule.policyNumber = databaseReader["PolicyNumber"].ToString();
                    // FIXED is read only for policy rules; its value is later compared with "Y" to
                    // force the price.
                    newAccountProductPriceRule.policyPriceForced = databaseReader["FIXED"].ToString();
                }

                // A null band number becomes an empty string, not "-1".
                newAccountProductPriceRule.sellPriceLevelNumber = databaseReader["SELL_PRICE_BANDNO"].ToString();

                if (!String.IsNullOrWhiteSpace(newAccountProductPriceRule.policyNumber))
                {
                    pricePolicyRules.Add(newAccountProductPriceRule);
                }
                else if (!onlyPolicyRules)
                {
                    // A group rule takes precedence over an account number on the same row.
                    if (!String.IsNullOrWhiteSpace(newAccountProductPriceRule.accountGroup) && newAccountProductPriceRule.accountGroup != "-1")
                    {
                        List<AccountProductPriceRule> groupPriceRules;
                        if (accountGroupsPriceRules.TryGetValue(newAccountProductPriceRule.accountGroup, out groupPriceRules))
                        {
                            groupPriceRules.Add(newAccountProductPriceRule);
                        }
                        else
                        {
                            accountGroupsPriceRules.Add(newAccountProductPriceRule.accountGroup, new List<AccountProductPriceRule>() { newAccountProductPriceRule });
                        }
                    }
                    else if (!String.IsNullOrWhiteSpace(newAccountProductPriceRule.accountingAccountID) && newAccountProductPriceRule.accountingAccountID != "-1")
                    {
                        List<AccountProductPriceRule> accountPriceRules;
                        if (accountsPriceRules.TryGetValue(newAccountProductPriceRule.accountingAccountID, out accountPriceRules))
                        {
                            accountPriceRules.Add(newAccountProductPriceRule);
                        }
                        else
                        {
                            accountsPriceRules.Add(newAccountProductPriceRule.accountingAccountID, new List<AccountProductPriceRule>() { newAccountProductPriceRule });
                        }
                    }
                }
            }

            databaseReader.Close();
        }
    }

}
