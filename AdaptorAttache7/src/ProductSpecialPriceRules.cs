/*
 * Turns special-price rules into price records, one per account, product and quantity. For each
 * rule, productType picks the products and customerType picks the accounts, each as one item, all
 * items, or a list looked up by category or group. Every product and account pair gets a price
 * from priceCode, adjusted by priceAdd and priceReduce. When no rule price applies, the price is
 * the account's level price less a discount percentage. Only positive prices are kept, and when
 * several rules hit the same key the lowest price wins.
 */
using System;
using System.Collections.Generic;
using EcommerceStandardsDocuments;
using System.Linq;

namespace AdaptorAttache7
{
    public class ProductSpecialPriceRules
    {
        /// <summary>
        /// 10 selects one account, or all accounts when keyAccountID is null. 20 looks the ID up in
        /// the account price categories and 30 in the account categories. Any other value selects
        /// no accounts, so the rule is skipped.
        /// </summary>
        public int customerType { get; set; }
        public string keyAccountID { get; set; }
        /// <summary>
        /// Chooses products the same way: 10 is one product or all of them, 20 is a price category
        /// and 30 is a group; other values skip the rule.
        /// </summary>
        public int productType { get; set; }
        public string keyProductID { get; set; }
        /// <summary>
        /// Becomes the quantity of each record the rule produces and is part of its dedup key, so
        /// different quantities give separate records.
        /// </summary>
        public double maxQty { get; set; }
        /// <summary>
        /// 0 is the account's basic level price, 1 to 6 a fixed level, 7 unit cost, 8 last cost and
        /// 9 the rule's own price; any other value marks the price invalid.
        /// </summary>
        public int priceCode { get; set; }
        public double price { get; set; }
        public double priceAdd { get; set; }
        public double priceReduce { get; set; }
        /// <summary>
        /// 1 to 3 take the product's discount1 to discount3, and 9 takes discPerc; other non-zero
        /// values give no discount.
        /// </summary>
        public int discCode { get; set; }
        public double discPerc { get; set; }
        public DateTime startDate { get; set; }
        public DateTime endDate { get; set; }

        /// <summary>
        /// The product and account maps are keyed by ID, and the list maps by category or group
        /// code. The result has at most one record per account, product and quantity.
        /// </summary>
        public static ESDRecordPrice[] calculateSpecialPricingRules(List<ProductSpecialPriceRules> specialPriceRules, Dictionary<string, ProductPricing> products, Dictionary<string, List<ProductPricing>> productsPriceCats, Dictionary<string, List<ProductPricing>> productsGroups, Dictionary<string, UserAccountPricing> accounts, Dictionary<string, List<UserAccountPricing>> accountPriceCats, Dictionary<string, List<UserAccountPricing>> accountCats)
        {
            // The key carries the account ID length and a separator before the quantity, so each
            // account, product and quantity has its own slot.
            Dictionary<string, ESDRecordPrice> prices = new Dictionary<string, ESDRecordPrice>(); // Key = AccountID, ProductID, Quantity
            foreach (ProductSpecialPriceRules specialPrRule in specialPriceRules)
            {
                List<ProductPricing> pricingProductList=null;
                List<UserAccountPricing> pricingAccountList=null;
                // First get the relevant product(s) focused on...
                // Set the relevant product to a product list...
                switch (specialPrRule.productType)
                {
                    case 10:
                        // An ID that isn't in the map leaves the list null, and the whole rule is
                        // skipped at the check below.
                        if (specialPrRule.keyProductID == null)
                        {
                            pricingProductList = products.Values.ToList();
                        }
                        else
                        {
                            ProductPricing outProd;
                            if (products.TryGetValue(specialPrRule.keyProductID, out outProd))
                            {
                                pricingProductList = new List<ProductPricing>() { outProd };
                            }
                        }
                        break;
                    case 20:
                        // TryGetValue sets the list to null on a miss, which again skips the rule.
                        productsPriceCats.TryGetValue(specialPrRule.keyProductID, out pricingProductList);
                        break;
                    case 30:
                        productsGroups.TryGetValue(specialPrRule.keyProductID, out pricingProductList);
                        break;
                    default:
                        break;
                }
                switch (specialPrRule.customerType)
                {
                    case 10:
                        if (specialPrRule.keyAccountID == null)
                        {
                            pricingAccountList = accounts.Values.ToList();
                        }
                        else
                        {
                            UserAccountPricing outAccount;
                            if (accounts.TryGetValue(specialPrRule.keyAccountID, out outAccount))
                            {
                                pricingAccountList = new List<UserAccountPricing>() { outAccount };
                            }
                        }
                        break;
                    case 20:
                        accountPriceCats.TryGetValue(specialPrRule.keyAccountID, out pricingAccountList);
                        break;
                    case 30:
                        accountCats.TryGetValue(specialPrRule.keyAccountID, out pricingAccountList);
                        break;
                }
                // Both a product set and an account set must resolve before any price is produced.
                if (pricingProductList != null && pricingAccountList != null)
                {
                    foreach (ProductPricing pricingProduct in pricingProductList)
                    {
                        foreach (UserAccountPricing pricingAccount in pricingAccountList)
                        {
                            double calculatedPrice = 0;
                            // Worked out for every pair, even if it isn't used. An account whose
                            // priceCat isn't '1' to '6' makes getProductLevelPrice throw, which
                            // ends the whole calculation.
                            double productPriceFromAccountPriceCat = getProductLevelPrice(pricingProduct, pricingAccount.priceCat);
                            double discountPerc = 0;
                            bool validPrice = true;
                            bool validDisc = false;
                            // This branch also runs with priceCode 0 when an add or reduce amount
                            // is set, so the basic price is adjusted rather than left alone.
                            if (specialPrRule.priceCode != 0 || specialPrRule.priceAdd != 0 || specialPrRule.priceReduce != 0)
                            {
                                // For example, priceCode 3 becomes the character '3' and selects
                                // price3.
                                if (specialPrRule.priceCode > 0 && specialPrRule.priceCode < 7)
                                {
                                    // Positive numbers go to cat levels 1 -6
                                    calculatedPrice = getProductLevelPrice(pricingProduct, specialPrRule.priceCode.ToString()[0]);
                                }
                                else
                                {
                                    switch (specialPrRule.priceCode)
                                    {
                                        case 0:
                                            calculatedPrice = getProductLevelPrice(pricingProduct, pricingAccount.priceCat); // Basic Price 
                                            break;
                                        case 7:
                                            calculatedPrice = pricingProduct.unitCost; // Cost Price
                                            break;
                                        case 8:
                                            calculatedPrice = pricingProduct.lastCost; // Last Cost Price
                                            break;
                                        case 9:
                                            calculatedPrice = specialPrRule.price; // Fixed Special Price
                                            break;
                                        default:
                                            validPrice = false;
                                            break;
                                    }
                                }
                                // Example: level price 10, priceAdd 2 and priceReduce 0.5 give
                                // 11.5.
                                calculatedPrice = calculatedPrice + specialPrRule.priceAdd - specialPrRule.priceReduce;
                            }
                            else { validPrice = false; }
                            // Discounts need both a non-zero disc code and a product that allows
                            // discounting.
                            if (specialPrRule.discCode != 0 && pricingProduct.allowDiscounting == "1")
                            {
                                // Apply disc code...
                                validDisc = true;
                                switch (specialPrRule.discCode)
                                {
                                    case 1:
                                        discountPerc = pricingProduct.discount1;
                                        break;
                                    case 2:
                                        discountPerc = pricingProduct.discount2;
                                        break;
                                    case 3:
                                        discountPerc = pricingProduct.discount3;
                                        break;
                                    case 9:
                                        discountPerc = specialPrRule.discPerc;
                                        break;
                                    default:
                                        validDisc = false;
                                        break;
                                }
                            }

                            // A discount replaces the price only when the rule set no valid price;
                            // when both are valid, the rule price stands and the discount is
                            // ignored. Example: account level price 100 with a 15 percent discount
                            // gives 85.
                            if (!validPrice && validDisc && discountPerc != 0)
                            {
                                // This is the most likely scenario for the discounting, the 
                                // pricing levels will have a normal price with a discount prescribed for the account...
                                calculatedPrice = productPriceFromAccountPriceCat;
                                calculatedPrice -= (calculatedPrice * (discountPerc / 100));
                            }

                            // Zero or negative results are dropped, so a pair with nothing usable
                            // produces no record.
                            if (calculatedPrice > 0)
                            {
                                // Need to track the product price...
                                ESDRecordPrice priceRecord = new ESDRecordPrice();
                                priceRecord.keyAccountID = pricingAccount.accountingAccountID.Trim();
                                priceRecord.keyProductID = pricingProduct.keyProductID.Trim();
                                // Every record is given sell unit "1".
                                priceRecord.keySellUnitID = "1";
                                priceRecord.price = Convert.ToDecimal(calculatedPrice);
                                priceRecord.quantity = Convert.ToDecimal(specialPrRule.maxQty);
                                ESDRecordPrice outPriceRecord;
                                // Example: account "AB", product "P1" and quantity 5 give
                                // "2:ABP1|5", while account "A" with product "BP1" gives
                                // "1:ABP1|5".
                                string priceKey = priceRecord.keyAccountID.Length + ":" + priceRecord.keyAccountID + priceRecord.keyProductID + "|" + priceRecord.quantity;
                                if (prices.TryGetValue(priceKey, out outPriceRecord))
                                {
                                    // A strictly lower price replaces the stored one; an equal
                                    // price keeps the record that was stored first.
                                    if (outPriceRecord.price > priceRecord.price)
                                    {
                                        // If the existing price is greater then replace it with the lower one...
                                        prices[priceKey] = priceRecord;
                                    }
                                }
                                else
                                {
                                    prices.Add(priceKey, priceRecord);
                                }

                            }


                        }
                    }
                }
            }
            return prices.Values.ToArray();
        }

        /// <summary>
        /// Maps the characters '1' to '6' to price1 to price6 and throws for any other character,
        /// including an unset char.
        /// </summary>
        private static double getProductLevelPrice(ProductPricing product, char level)
        {
            double productLevelPrice = 0;
            switch (level)
            {
                case '1':
                    productLevelPrice = product.price1;
                    break;
                case '2':
                    productLevelPrice = product.price2;
                    break;
                case '3':
                    productLevelPrice = product.price3;
                    break;
                case '4':
                    productLevelPrice = product.price4;
                    break;
                case '5':
                    productLevelPrice = product.price5;
                    break;
                case '6':
                    productLevelPrice = product.price6;
                    break;
                default:
                    throw new Exception("Invalid product price level: " + level + " attempted to be obtained but does not exist.");
            }
            return productLevelPrice;
        }

    }
}
