/*
 * Builds, for the product account pricing export, one set of contract prices per price level. The
 * method first checks that the contract product data mapping can give a contract, a product and a
 * price or discount, then fetches the contracts and customer accounts through the adaptor and
 * turns the accounts into an account to price level lookup. It then runs the mapping's query
 * against the SQL Server database and expands each usable contract product line into one price
 * record per level, grouped by lower-cased contract code. The three results are handed out
 * together, only after every step has succeeded.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using ConnectorLibrary;
using EcommerceStandardsDocuments;

namespace AdaptorWelbedexWMS9
{
    /// <summary>
    /// Gathers what the product account pricing export needs: the customer account contracts, the price level
    /// of each account and the contract prices of each price level.
    /// </summary>
    public class ProductAccountPricingGenerator
    {
        /// <summary>
        /// Data mapping holding the contract product lines with their prices.
        /// </summary>
        public const string DATA_MAPPING_CONTRACT_PRODUCTS = "useraccountproductcontractproduct";

        /// <summary>
        /// Reference type of a price that comes from a contract.
        /// </summary>
        public const string REFERENCE_TYPE_CONTRACT = "C";

        /// <summary>
        /// Gets the customer account contracts (the adaptor's contract export), the price level of each customer
        /// account keyed by its upper-cased account ID (the adaptor's customer account export), and the contract
        /// prices of each price level: one dictionary per entry of AdaptorWelbedexWMS9.WMS_PRICE_LEVELS, keyed by the
        /// lower-cased contract code. A contract product line gives either a fixed "price" that holds at every
        /// level, or a "discount" percentage taken off the product's price at each level; lines of products that
        /// are not in productsList (keyed by lower-cased product ID) are left out. The out values are null unless
        /// the result is RESULT_SUCCESS.
        /// </summary>
        public static WebResult getCustomerAcccountContracts(AdaptorWelbedexWMS9 adaptor, Dictionary<string, AdaptorDataMapping> adaptorDataMappings, Dictionary<string, ESDRecordProduct> productsList, Dictionary<Tuple<string, string>, ESDRecordPrice> productPricingList, out Dictionary<string, List<ESDRecordPrice>>[] productPricingListGrouped, out List<ESDRecordCustomerAccountContract> productContractList, out Dictionary<string, string> accountPriceLevelLookup)
        {
            // Out parameters must be assigned before any return, so they start as null and each
            // early error return leaves the caller with nothing half-built.
            productPricingListGrouped = null;
            productContractList = null;
            accountPriceLevelLookup = null;

            AdaptorDataMapping contractProductsDataMapping = null;
            if (adaptorDataMappings != null && adaptorDataMappings.ContainsKey(DATA_MAPPING_CONTRACT_PRODUCTS))
            {
                contractProductsDataMapping = adaptorDataMappings[DATA_MAPPING_CONTRACT_PRODUCTS];
            }

            // At least one of price or discount has to be mapped, because the read loop can price
            // a contract line only from one of them.
            if (contractProductsDataMapping == null || contractProductsDataMapping.builtDataQuery.Length == 0 || !contractProductsDataMapping.exportFieldMap.ContainsKey("keyContractID") || !contractProductsDataMapping.exportFieldMap.ContainsKey("keyProductID") || !(contractProductsDataMapping.exportFieldMap.ContainsKey("price") || contractProductsDataMapping.exportFieldMap.ContainsKey("discount")))
            {
                return new WebResult(WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION, "The contract product export must map keyContractID, keyProductID and either price or discount to calculate contract pricing.");
            }

            // A failed fetch returns its own status and message unchanged, before any database
            // work is done.
            ESDocumentCustomerAccountContract contractsDocument = adaptor.getUserAccountProductContracts();
            if (contractsDocument.resultStatus != WebResultConstants.RESULT_SUCCESS)
            {
                return new WebResult(contractsDocument.resultStatus, contractsDocument.message);
            }

            ESDocumentCustomerAccount customerAccountsDocument = adaptor.getCustomerAccounts();
            if (customerAccountsDocument.resultStatus != WebResultConstants.RESULT_SUCCESS)
            {
                return new WebResult(customerAccountsDocument.resultStatus, customerAccountsDocument.message);
            }

            // Keys and levels are trimmed and upper-cased, so "abc " and "ABC" share one entry.
            // Accounts with a blank ID or level are skipped, and a later account with the same ID
            // overwrites an earlier one.
            Dictionary<string, string> priceLevelLookup = new Dictionary<string, string>();
            foreach (ESDRecordCustomerAccount customerAccount in customerAccountsDocument.dataRecords)
            {
                if (!String.IsNullOrWhiteSpace(customerAccount.keyCustomerAccountID) && !String.IsNullOrWhiteSpace(customerAccount.keyPriceLevelID))
                {
                    priceLevelLookup[customerAccount.keyCustomerAccountID.Trim().ToUpper()] = customerAccount.keyPriceLevelID.Trim().ToUpper();
                }
            }

            // Index i here matches index i of WMS_PRICE_LEVELS. Every level gets a dictionary up
            // front, so a level with no contract prices is still present but empty.
            Dictionary<string, List<ESDRecordPrice>>[] contractLevelPrices = new Dictionary<string, List<ESDRecordPrice>>[AdaptorWelbedexWMS9.WMS_PRICE_LEVELS.Length];
            for (int i = 0; i < contractLevelPrices.Length; i++)
            {
                contractLevelPrices[i] = new Dictionary<string, List<ESDRecordPrice>>();
            }

            try
            {
                // The connection details all come from the adaptor's properties, the same ones
                // used for the adaptor's other queries.
                SqlConnectionStringBuilder connectionStringBuilder = new SqlConnectionStringBuilder();
                connectionStringBuilder.DataSource = adaptor.properties.getAdaptorProperty(AdaptorPropertiesWelbedexWMS9.CLIENTPROPERTY_DATASOURCEURI);
                connectionStringBuilder.InitialCatalog = adaptor.properties.getAdaptorProperty(AdaptorPropertiesWelbedexWMS9.CLIENTPROPERTY_DATASOURCESCHEMA);
                connectionStringBuilder.UserID = adaptor.properties.getAdaptorProperty(AdaptorPropertiesWelbedexWMS9.CLIENTPROPERTY_DATASOURCEUSERID);
                connectionStringBuilder.Password = adaptor.properties.getAdaptorProperty(AdaptorPropertiesWelbedexWMS9.CLIENTPROPERTY_DATASOURCEPASSWORD);

                using (SqlConnection connection = new SqlConnection(connectionStringBuilder.ConnectionString))
                {
                    connection.Open();

                    MessageLogEvent.addMessage(AdaptorWelbedexWMS9.CONNECTOR_INTERNAL_NAME, "Attempting to obtain contract product pricing from WelbedexWMS9 Adaptor data source.", "SQL Query: " + contractProductsDataMapping.builtDataQuery, MessageLogEvent.DEBUG);

                    SqlCommand command = new SqlCommand(contractProductsDataMapping.builtDataQuery, connection);
                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Columns are read by the alias the data mapping gives each field, not
                            // by the field name itself.
                            object contractIDValue = reader[contractProductsDataMapping.getDataMappingFieldAlias("keyContractID")];
                            object productIDValue = reader[contractProductsDataMapping.getDataMappingFieldAlias("keyProductID")];
                            // A line without a contract or product ID cannot be placed in any
                            // group, so it is dropped.
                            if (contractIDValue == DBNull.Value || productIDValue == DBNull.Value)
                            {
                                continue;
                            }

                            ESDRecordProduct product;
                            // The product ID column is trimmed and lower-cased to match
                            // productsList's keys. The records that follow take the product's own
                            // keyProductID instead of this raw column value.
                            if (!productsList.TryGetValue(productIDValue.ToString().Trim().ToLower(), out product))
                            {
                                continue;
                            }

                            string contractCode = contractIDValue.ToString().Trim();
                            // An unmapped price or discount field is read as DBNull, so the branch
                            // below treats it like a null column.
                            object fixedPriceValue = contractProductsDataMapping.exportFieldMap.ContainsKey("price") ? reader[contractProductsDataMapping.getDataMappingFieldAlias("price")] : DBNull.Value;
                            object discountValue = contractProductsDataMapping.exportFieldMap.ContainsKey("discount") ? reader[contractProductsDataMapping.getDataMappingFieldAlias("discount")] : DBNull.Value;
                            // Quantity stays 0 when the field is not mapped or its column is null.
                            decimal quantity = 0;
                            if (contractProductsDataMapping.exportFieldMap.ContainsKey("quantity") && reader[contractProductsDataMapping.getDataMappingFieldAlias("quantity")] != DBNull.Value)
                            {
                                quantity = Convert.ToDecimal(reader[contractProductsDataMapping.getDataMappingFieldAlias("quantity")]);
                            }

                            for (int i = 0; i < AdaptorWelbedexWMS9.WMS_PRICE_LEVELS.Length; i++)
                            {
                                decimal contractPrice = 0;
                                // A non-null fixed price wins over any discount, and the same
                                // value is used at every level.
                                if (fixedPriceValue != DBNull.Value)
                                {
                                    contractPrice = Convert.ToDecimal(fixedPriceValue);
                                }
                                else if (discountValue != DBNull.Value)
                                {
                                    // The discount is a percentage of the product's own price at this level.
                                    ESDRecordPrice levelPrice;
                                    // The lookup key pairs the product's keyProductID with this
                                    // level's code. If the product has no price at a level, only
                                    // that level is skipped for this line.
                                    if (!productPricingList.TryGetValue(Tuple.Create(product.keyProductID, AdaptorWelbedexWMS9.WMS_PRICE_LEVELS[i]), out levelPrice))
                                    {
                                        continue;
                                    }
                                    // Example: a level price of 40.00 with a discount of 15 gives
                                    // 40.00 × 85 / 100 = 34.0000. A discount of 100 or more gives
                                    // zero or less, which the next check drops.
                                    contractPrice = Math.Round(levelPrice.price * (100 - Convert.ToDecimal(discountValue)) / 100, 4);
                                }

                                // Zero and negative prices are never written, whether they came
                                // from the fixed price or from a discount.
                                if (contractPrice <= 0)
                                {
                                    continue;
                                }

                                // Each level gets its own record, since the caller marks forced contract prices on them.
                                ESDRecordPrice contractProductPrice = new ESDRecordPrice();
                                contractProductPrice.keyProductID = product.keyProductID;
                                contractProductPrice.keySellUnitID = AdaptorWelbedexWMS9.KEY_SELL_UNIT_ID_EACH;
                                contractProductPrice.quantity = quantity;
                                contractProductPrice.price = contractPrice;
                                contractProductPrice.referenceType = REFERENCE_TYPE_CONTRACT;
                                contractProductPrice.referenceID = contractCode;

                                List<ESDRecordPrice> contractPrices;
                                // The dictionary key is the lower-cased contract code, while
                                // referenceID keeps the original case. As a result "AB1" and "ab1"
                                // lines share one list.
                                if (!contractLevelPrices[i].TryGetValue(contractCode.ToLower(), out contractPrices))
                                {
                                    contractPrices = new List<ESDRecordPrice>();
                                    contractLevelPrices[i][contractCode.ToLower()] = contractPrices;
                                }
                                contractPrices.Add(contractProductPrice);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure while connecting, reading a column or converting a value ends the
                // whole call. The out values stay null even though the contracts were already
                // fetched.
                MessageLogEvent.addMessage(AdaptorWelbedexWMS9.CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain contract product pricing from WelbedexWMS9 Adaptor data source.", e.Message + " Query: " + contractProductsDataMapping.builtDataQuery, MessageLogEvent.ERROR);
                return new WebResult(WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING, "An error occurred whilst trying to obtain contract product pricing from Welbedex Warehouse Management System. " + e.Message);
            }

            // The out values are assigned only here, after the query has been read to the end.
            productPricingListGrouped = contractLevelPrices;
            // The caller gets a new list holding the contract document's records, rather than the
            // document's own collection.
            productContractList = new List<ESDRecordCustomerAccountContract>(contractsDocument.dataRecords);
            accountPriceLevelLookup = priceLevelLookup;

            return new WebResult(WebResultConstants.RESULT_SUCCESS, "Customer account contracts and their prices obtained.");
        }
    }
}
