/*
 * Works out a product's price for a price level by checking product, then category, then global
 * rules. A scope counts as applied only when its rule code is positive. If no scope applies, the
 * sell price is returned. Each PricingProductRule holds one rule code and one value for each of
 * levels 1 to 5. getProductLevelPrice picks the scope and passes that level's code and value to
 * calculateProductRulePrice. That method does the arithmetic and reports whether the price was
 * built from cost.
 */
using System.Collections.Generic;
using ConnectorLibrary;

namespace AdaptorMYOBRM12
{
    public class PricingProductRule
    {
        /// <summary>
        /// Codes 1 to 5 select the formulas in calculateProductRulePrice. Zero or negative means no
        /// rule at this scope. Price level 1 reads defaultRule, and levels 2 to 5 read ruleA to
        /// ruleD.
        /// </summary>
        public int defaultRule;
        public int ruleA;
        public int ruleB;
        public int ruleC;
        public int ruleD;

        /// <summary>
        /// Each value is read according to the matching rule code: a percentage, a dollar amount,
        /// or a price including tax.
        /// </summary>
        public decimal defaultValue;
        public decimal valueA;
        public decimal valueB;
        public decimal valueC;
        public decimal valueD;

        /// <summary>
        /// categoryPricingRules is keyed by accountingProductID and is read whenever the product
        /// scope yields no positive code, so it must be non-null then. costRuleApplied reflects the
        /// last formula evaluated.
        /// </summary>
        public static decimal getProductLevelPrice(int priceLevel, int accountingProductID, decimal sellPrice, decimal sellTax, decimal costPrice, PricingProductRule productPricingRule, Dictionary<int, PricingProductRule> categoryPricingRules, PricingProductRule globalPricingRule, out bool costRuleApplied)
        {
            decimal price = 0;
            // These record the rule code used at each scope, and later steps use them to decide
            // whether to fall through to the next scope.
            int productRule = 0, categoryRULE = 0, globalRule = 0;
            costRuleApplied = false;
            // A priceLevel outside 1 to 5 matches no case at any scope, so the sell price is
            // returned.
            if (productPricingRule != null)
            {
                // the item is defined in product rules
                switch (priceLevel)
                {
                    case 1:
                        price = calculateProductRulePrice(productPricingRule.defaultRule, productPricingRule.defaultValue, sellPrice, sellTax, costPrice, out costRuleApplied);
                        productRule = productPricingRule.defaultRule;
                        break;
                    case 2:
                        price = calculateProductRulePrice(productPricingRule.ruleA, productPricingRule.valueA, sellPrice, sellTax, costPrice, out costRuleApplied);
                        productRule = productPricingRule.ruleA;
                        break;
                    case 3:
                        price = calculateProductRulePrice(productPricingRule.ruleB, productPricingRule.valueB, sellPrice, sellTax, costPrice, out costRuleApplied);
                        productRule = productPricingRule.ruleB;
                        break;
                    case 4:
                        price = calculateProductRulePrice(productPricingRule.ruleC, productPricingRule.valueC, sellPrice, sellTax, costPrice, out costRuleApplied);
                        productRule = productPricingRule.ruleC;
                        break;
                    case 5:
                        price = calculateProductRulePrice(productPricingRule.ruleD, productPricingRule.valueD, sellPrice, sellTax, costPrice, out costRuleApplied);
                        productRule = productPricingRule.ruleD;
                        break;
                }
            }

            // if there is no rule in place for the product level check the category rules
            if (productRule <= 0)
            {
                // Reached when the product code is zero or negative. In that case the earlier call
                // returned 0 with costRuleApplied false, and both are overwritten below.
                PricingProductRule categoryPricingRule = null;
                if (categoryPricingRules.TryGetValue(accountingProductID, out categoryPricingRule))
                {
                    // the item is defined
                    switch (priceLevel)
                    {
                        case 1:
                            price = calculateProductRulePrice(categoryPricingRule.defaultRule, categoryPricingRule.defaultValue, sellPrice, sellTax, costPrice, out costRuleApplied);
                            categoryRULE = categoryPricingRule.defaultRule;
                            break;
                        case 2:
                            price = calculateProductRulePrice(categoryPricingRule.ruleA, categoryPricingRule.valueA, sellPrice, sellTax, costPrice, out costRuleApplied);
                            categoryRULE = categoryPricingRule.ruleA;
                            break;
                        case 3:
                            price = calculateProductRulePrice(categoryPricingRule.ruleB, categoryPricingRule.valueB, sellPrice, sellTax, costPrice, out costRuleApplied);
                            categoryRULE = categoryPricingRule.ruleB;
                            break;
                        case 4:
                            price = calculateProductRulePrice(categoryPricingRule.ruleC, categoryPricingRule.valueC, sellPrice, sellTax, costPrice, out costRuleApplied);
                            categoryRULE = categoryPricingRule.ruleC;
                            break;
                        case 5:
                            price = calculateProductRulePrice(categoryPricingRule.ruleD, categoryPricingRule.valueD, sellPrice, sellTax, costPrice, out costRuleApplied);
                            categoryRULE = categoryPricingRule.ruleD;
                            break;
                    }
                }
            }

            // check the global rules
            if (productRule <= 0 && categoryRULE <= 0)
            {
                // Global rules are used only when neither the product scope nor the category scope
                // gave a positive code.
                if (globalPricingRule != null)
                {
                    switch (priceLevel)
                    {
                        case 1:
                            price = calculateProductRulePrice(globalPricingRule.defaultRule, globalPricingRule.defaultValue, sellPrice, sellTax, costPrice, out costRuleApplied);
                            globalRule = globalPricingRule.defaultRule;
                            break;
                        case 2:
                            price = calculateProductRulePrice(globalPricingRule.ruleA, globalPricingRule.valueA, sellPrice, sellTax, costPrice, out costRuleApplied);
                            globalRule = globalPricingRule.ruleA;
                            break;
                        case 3:
                            price = calculateProductRulePrice(globalPricingRule.ruleB, globalPricingRule.valueB, sellPrice, sellTax, costPrice, out costRuleApplied);
                            globalRule = globalPricingRule.ruleB;
                            break;
                        case 4:
                            price = calculateProductRulePrice(globalPricingRule.ruleC, globalPricingRule.valueC, sellPrice, sellTax, costPrice, out costRuleApplied);
                            globalRule = globalPricingRule.ruleC;
                            break;
                        case 5:
                            price = calculateProductRulePrice(globalPricingRule.ruleD, globalPricingRule.valueD, sellPrice, sellTax, costPrice, out costRuleApplied);
                            globalRule = globalPricingRule.ruleD;
                            break;
                    }
                }
            }

            // if a rule hasnt been applied, just set the price to sell price
            if (productRule <= 0 && categoryRULE <= 0 && globalRule <= 0)
            {
                // apply the current sell price
                price = sellPrice;
            }

            // A positive code above 5 still counts as applied and stops the fallback, so the price
            // stays 0.
            return price;
        }

        /// <summary>
        /// Only codes 4 and 5 set costRuleApplied true. Any other code returns 0 with false.
        /// Results are not clamped or rounded.
        /// </summary>
        public static decimal calculateProductRulePrice(int rule, decimal ruleValue, decimal sellPrice, decimal sellTax, decimal costPrice, out bool costRuleApplied)
        {
            decimal price = 0;
            bool applyCostRuleFlag = false;
            switch (rule)
            {
                // Example: sellPrice 50 with ruleValue 10 gives 50 - 5 = 45.
                case 1:
                    // percentage discount
                    price = sellPrice - (sellPrice * (ruleValue / 100));
                    break;
                // Example: sellPrice 20 with ruleValue 25 gives -5, because nothing stops the
                // result going below zero.
                case 2:
                    // dollar discount
                    price = sellPrice - ruleValue;
                    break;
                // sellTax is a percentage. Example: ruleValue 110 with sellTax 10 gives 110 / 1.1
                // = 100 excluding tax.
                case 3:
                    // fixed price including tax
                    price = ruleValue / (1 + (sellTax / 100));
                    break;
                // Example: costPrice 40 with ruleValue 25 gives 40 + 10 = 50.
                case 4:
                    // cost percentage mark up
                    price = costPrice + (costPrice * (ruleValue / 100));
                    applyCostRuleFlag = true;
                    break;
                // Example: costPrice 40 with ruleValue 5 gives 45.
                case 5:
                    // cost dollar markup
                    price = costPrice + ruleValue;
                    applyCostRuleFlag = true;
                    break;
            }
            // The flag is always assigned, so the out parameter is set even when no case matches.
            costRuleApplied = applyCostRuleFlag;
            return price;
        }
    }
}
