/*
 * Reads product prices from a SQL Server database and turns them into price documents for the
 * connector. getProductPricing and getProductQuantityPricing each look up a named data mapping and
 * run its built query. They copy each row whose key fields are non-null and whose price is
 * non-zero into an ESDRecordPrice, and they report which stage failed through the result status
 * and message. getProductAccountPricing builds on them: it loads products through getProducts,
 * then level prices through getProductPricing, then hands both to ProductAccountPricingGenerator
 * to obtain contracts, grouped contract prices and an account-to-level lookup, with each stage
 * running only if the previous one succeeded. It then walks every contract and price level,
 * emitting prices either for a single account or for a generated price group. Each method starts
 * from an unknown-error result and overwrites it as steps succeed or fail.
 */
using System;
using System.IO;
using System.Collections.Generic;

using System.Data.SqlClient;

using ConnectorLibrary;
using EcommerceStandardsDocuments;

using Newtonsoft.Json;
using System.Linq;

namespace AdaptorWelbedexWMS9
{
    public partial class AdaptorWelbedexWMS9 : Adaptor
    {
        /// <summary>
        /// Builds the price-level price list from the "productpricing" mapping. The result ends as
        /// a configuration error, processing error, connection error or success depending on how
        /// far the steps get. getProductAccountPricing calls this method and only continues when it
        /// returns RESULT_SUCCESS.
        /// </summary>
        public override ESDocumentPrice getProductPricing()
        {
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get product price level prices in WelbedexWMS9 Adaptor.", "", MessageLogEvent.DEBUG);

            // This default result is returned unchanged only if no branch below sets another
            // status; its data records start as null.
            ESDocumentPrice esDocResult = new ESDocumentPrice(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain product price level pricing from the accounting/ERP system. Please inform us of this issue.", null);

            List<ESDRecordPrice> esdRecordPrices = new List<ESDRecordPrice>();
            ESDRecordPrice esDataRecord = null;
            bool dataLoad = false;
            // Receives the dataFields entry only after the whole reader loop has completed, and is
            // attached to the result only on success.
            Dictionary<string, string> esDocConfigs = new Dictionary<string, string>();

            AdaptorDataMapping productPricingDataMapping = null; 

            // A missing mapping leaves productPricingDataMapping null, which the check below sends
            // to the configuration error branch, the same as an empty query.
            if (adaptorDataMappingList.ContainsKey("productpricing"))
            {
                productPricingDataMapping = adaptorDataMappingList["productpricing"];
            }
            
            // Requires a non-empty query and mapped keyProductID, keyPriceLevelID and price, the
            // three fields read from each row below; if any of these is absent, no connection is
            // opened.
            if ((productPricingDataMapping != null) && (productPricingDataMapping.builtDataQuery.Length > 0) && (productPricingDataMapping.exportFieldMap.ContainsKey("keyProductID")) && (productPricingDataMapping.exportFieldMap.ContainsKey("keyPriceLevelID")) && (productPricingDataMapping.exportFieldMap.ContainsKey("price")))
            {
                try
                {
                    SqlConnectionStringBuilder sqlConnectionStringBuilder = new SqlConnectionStringBuilder();

                    // The connection is built from four adaptor properties; a wrong value surfaces
                    // as an exception at Open, which the outer catch reports as a connection
                    // problem.
                    sqlConnectionStringBuilder.DataSource = this.properties.getAdaptorProperty("DataSourceURI");
                    sqlConnectionStringBuilder.InitialCatalog = this.properties.getAdaptorProperty("DataSourceSchema");
                    sqlConnectionStringBuilder.UserID = this.properties.getAdaptorProperty("DataSourceUserID");
                    sqlConnectionStringBuilder.Password = this.properties.getAdaptorProperty("DataSourcePassword");

                    SqlConnection sqlConnection = new SqlConnection(sqlConnectionStringBuilder.ConnectionString);
                    SqlCommand sqlCommand = new SqlCommand(productPricingDataMapping.builtDataQuery, sqlConnection);

                    // Open sits only inside the outer try, so a failure here skips the inner catch
                    // and yields RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING.
                    sqlConnection.Open();

                    try
                    {
                        // Errors from running the query or from reading and converting rows land
                        // in the inner catch, which marks a processing error; dataLoad then stays
                        // false, so no partial list is returned.
                        SqlDataReader sqlReader = sqlCommand.ExecuteReader();

                        while (sqlReader.Read())
                        {
                            // A row is skipped when any of the three mapped columns is DBNull, so
                            // partly filled rows never reach the output.
                            if ((sqlReader[productPricingDataMapping.getDataMappingFieldAlias("keyProductID")] != DBNull.Value) && (sqlReader[productPricingDataMapping.getDataMappingFieldAlias("keyPriceLevelID")] != DBNull.Value) && (sqlReader[productPricingDataMapping.getDataMappingFieldAlias("price")] != DBNull.Value))
                            {
                                esDataRecord = new ESDRecordPrice();

                                // Convert.ToDecimal throws on a value it cannot convert, which
                                // aborts the whole read through the inner catch rather than
                                // skipping just that row.
                                esDataRecord.price = Convert.ToDecimal(sqlReader[productPricingDataMapping.getDataMappingFieldAlias("price")]);
                                // Every record gets the each sell unit; no unit is read from the
                                // query.
                                esDataRecord.keySellUnitID = KEY_SELL_UNIT_ID_EACH;

                                // Rows with a price of exactly zero are dropped, while negative
                                // prices pass through; for example, prices 0, 12.50 and -1 yield
                                // two records.
                                if (esDataRecord.price != 0)
                                {
                                    // Trimming removes leading and trailing whitespace, so "AB1 "
                                    // becomes "AB1", but case is kept; this matters because
                                    // getProductAccountPricing keys its price lookup on these
                                    // exact strings.
                                    esDataRecord.keyProductID = sqlReader[productPricingDataMapping.getDataMappingFieldAlias("keyProductID")].ToString().Trim();
                                    esDataRecord.keyPriceLevelID = sqlReader[productPricingDataMapping.getDataMappingFieldAlias("keyPriceLevelID")].ToString().Trim();

                                    esdRecordPrices.Add(esDataRecord);
                                }
                            }
                        }

                        // Tells the consumer of the document which record fields are filled in.
                        esDocConfigs.Add("dataFields", "keyProductID,keyPriceLevelID,price");

                        // Set only after the loop and the config entry have finished without an
                        // exception; the success block at the end depends on it.
                        dataLoad = true;
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Product pricing data obtained from WelbedexWMS9 Adaptor data source.", "Price Query: " + productPricingDataMapping.builtDataQuery, MessageLogEvent.DEBUG);
                    }
                    catch (Exception dataLoadEx)
                    {
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain product price data from WelbedexWMS9 Adaptor data source.", dataLoadEx.Message + " Price Query: " + productPricingDataMapping.builtDataQuery, MessageLogEvent.ERROR);
                        esDocResult.message = "An error occurred whilst trying to obtain product price data from Welbedex Warehouse Management System. Either the data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting/ERP system and lastly inform us of the issue if it still occurs.";
                        esDocResult.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }
                    // Close is inside the outer try, so an exception here is reported as a
                    // connection error and overwrites any processing status already set by the
                    // inner catch.
                    sqlConnection.Close();
                }
                catch (Exception connEx)
                {
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to WelbedexWMS9 Adaptor or close its connection.", connEx.Message, MessageLogEvent.ERROR);
                    esDocResult.message = "The product prices could not be retrived from Welbedex Warehouse Management System due to the Connector application being unable to connect to Welbedex Warehouse Management System. Please review the credentials of Welbedex Warehouse Management System within the Connector application.";
                    esDocResult.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }
            }
            else
            {
                // Reached when the mapping is absent, its query is empty or a required field is
                // unmapped, although the log text mentions only the empty query case.
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Export query was not generated.", "The generated export query was empty.", MessageLogEvent.ERROR);
                esDocResult.message = "The product prices could not be retrives from Welbedex Warehouse Management System due to the Price Level Export not being configured correctly. Please review the Connector application's Product Price export.";
                esDocResult.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Records and configs are attached only here, so the caller gets either the full list
            // or none. With zero qualifying rows, the result is still success with an empty array.
            if (dataLoad)
            {
                esDocResult.dataRecords = esdRecordPrices.ToArray();
                esDocResult.configs = esDocConfigs;

                esDocResult.resultStatus = WebResultConstants.RESULT_SUCCESS;
                esDocResult.message = "Data successfully obtained.";
            }

            return esDocResult;
        }

        /// <summary>
        /// Follows the same flow as getProductPricing but uses the "productquantitypricing" mapping
        /// and adds a quantity to each record, so one product and level can appear once per
        /// quantity.
        /// </summary>
        public override ESDocumentPrice getProductQuantityPricing()
        {
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get product quantity price level prices in WelbedexWMS9 Adaptor.", "", MessageLogEvent.DEBUG);

            ESDocumentPrice esDocResult = new ESDocumentPrice(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain product quantity price level pricing from the accounting/ERP system. Please inform us of this issue.", null);

            List<ESDRecordPrice> esdRecordPrices = new List<ESDRecordPrice>();
            ESDRecordPrice esDataRecord = null;
            bool dataLoad = false;
            Dictionary<string, string> esDocConfigs = new Dictionary<string, string>();

            AdaptorDataMapping productQuantityPricingDataMapping = null;

            if (adaptorDataMappingList.ContainsKey("productquantitypricing"))
            {
                productQuantityPricingDataMapping = adaptorDataMappingList["productquantitypricing"];
            }

            // The guard requires keyPriceLevelID, price and quantity in the export field map;
            // keyProductID is not checked here, even though each row reads it below.
            if ((productQuantityPricingDataMapping != null) && (productQuantityPricingDataMapping.builtDataQuery.Length > 0) && (productQuantityPricingDataMapping.exportFieldMap.ContainsKey("keyPriceLevelID")) && (productQuantityPricingDataMapping.exportFieldMap.ContainsKey("price")) && (productQuantityPricingDataMapping.exportFieldMap.ContainsKey("quantity")))
            {
                try
                {
                    SqlConnectionStringBuilder sqlConnectionStringBuilder = new SqlConnectionStringBuilder();

                    sqlConnectionStringBuilder.DataSource = this.properties.getAdaptorProperty("DataSourceURI");
                    sqlConnectionStringBuilder.InitialCatalog = this.properties.getAdaptorProperty("DataSourceSchema");
                    sqlConnectionStringBuilder.UserID = this.properties.getAdaptorProperty("DataSourceUserID");
                    sqlConnectionStringBuilder.Password = this.properties.getAdaptorProperty("DataSourcePassword");

                    SqlConnection sqlConnection = new SqlConnection(sqlConnectionStringBuilder.ConnectionString);
                    SqlCommand sqlCommand = new SqlCommand(productQuantityPricingDataMapping.builtDataQuery, sqlConnection);

                    sqlConnection.Open();

                    try
                    {
                        SqlDataReader sqlReader = sqlCommand.ExecuteReader();

                        while (sqlReader.Read())
                        {
                            // All four columns, including keyProductID, must be non-null before a
                            // row is considered.
                            if ((sqlReader[productQuantityPricingDataMapping.getDataMappingFieldAlias("keyProductID")] != DBNull.Value) && (sqlReader[productQuantityPricingDataMapping.getDataMappingFieldAlias("keyPriceLevelID")] != DBNull.Value) && (sqlReader[productQuantityPricingDataMapping.getDataMappingFieldAlias("price")] != DBNull.Value) && (sqlReader[productQuantityPricingDataMapping.getDataMappingFieldAlias("quantity")] != DBNull.Value))
                            {
                                esDataRecord = new ESDRecordPrice();

                                esDataRecord.price = Convert.ToDecimal(sqlReader[productQuantityPricingDataMapping.getDataMappingFieldAlias("price")]);
                                // Quantity is converted before the filter runs, so a non-numeric
                                // quantity throws into the inner catch even when the price would
                                // have been zero.
                                esDataRecord.quantity = Convert.ToDecimal(sqlReader[productQuantityPricingDataMapping.getDataMappingFieldAlias("quantity")]);
                                esDataRecord.keySellUnitID = KEY_SELL_UNIT_ID_EACH;

                                // A row needs a non-zero price and a quantity above zero. For
                                // example, price 5 with quantity 0 or -2 is dropped, while price 5
                                // with quantity 10 is kept.
                                if (esDataRecord.price != 0 && esDataRecord.quantity > 0)
                                {
                                    esDataRecord.keyProductID = sqlReader[productQuantityPricingDataMapping.getDataMappingFieldAlias("keyProductID")].ToString().Trim();
                                    esDataRecord.keyPriceLevelID = sqlReader[productQuantityPricingDataMapping.getDataMappingFieldAlias("keyPriceLevelID")].ToString().Trim();

                                    esdRecordPrices.Add(esDataRecord);
                                }
                            }
                        }

                        // Includes quantity, unlike the plain price list.
                        esDocConfigs.Add("dataFields", "keyProductID,keyPriceLevelID,price,quantity");

                        dataLoad = true;
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Product quantity pricing data obtained from WelbedexWMS9 Adaptor data source.", "Price Query: " + productQuantityPricingDataMapping.builtDataQuery, MessageLogEvent.DEBUG);
                    }
                    catch (Exception dataLoadEx)
                    {
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain product quantity price data from WelbedexWMS9 Adaptor data source.", dataLoadEx.Message + " Price Query: " + productQuantityPricingDataMapping.builtDataQuery, MessageLogEvent.ERROR);
                        esDocResult.message = "An error occurred whilst trying to obtain product quantity price data from Welbedex Warehouse Management System. Either the data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting/ERP system and lastly inform us of the issue if it still occurs.";
                        esDocResult.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }
                    // As in getProductPricing, a failure while closing the connection replaces any
                    // processing status with a connection status.
                    sqlConnection.Close();
                }
                catch (Exception connEx)
                {
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to WelbedexWMS9 Adaptor or close its connection.", connEx.Message, MessageLogEvent.ERROR);
                    esDocResult.message = "The product quantity prices could not be retrived from Welbedex Warehouse Management System due to the Connector application being unable to connect to Welbedex Warehouse Management System. Please review the credentials of Welbedex Warehouse Management System within the Connector application.";
                    esDocResult.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }
            }
            else
            {
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Export query was not generated.", "The generated export query was empty.", MessageLogEvent.ERROR);
                esDocResult.message = "The product quantity prices could not be retrives from Welbedex Warehouse Management System due to the Product Quantity Pricing Export not being configured correctly. Please review the Connector application's Product Quantity Price export.";
                esDocResult.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // With zero qualifying rows the result is still success with an empty array; on any
            // earlier failure, the error status set above is returned with null records.
            if (dataLoad)
            {
                esDocResult.dataRecords = esdRecordPrices.ToArray();
                esDocResult.configs = esDocConfigs;

                esDocResult.resultStatus = WebResultConstants.RESULT_SUCCESS;
                esDocResult.message = "Data successfully obtained.";
            }

            return esDocResult;
        }

        /// <summary>
        /// Produces per-account contract prices by chaining getProducts, getProductPricing and
        /// ProductAccountPricingGenerator.getCustomerAcccountContracts. Each stage runs only when
        /// the one before it succeeded, and any stage failure ends with
        /// RESULT_ERROR_DATA_SOURCE_PROCESSING. Unlike the two methods above, this one rethrows
        /// exceptions instead of turning them into a result status.
        /// </summary>
        public override ESDocumentPrice getProductAccountPricing()
        {
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get product account prices in WelbedexWMS9 Adaptor.", "", MessageLogEvent.DEBUG);

            ESDocumentPrice esDocResult = new ESDocumentPrice(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain product account pricing from the accounting system. Please inform us of this issue.", null);
            Dictionary<string, string> esDocConfigs = new Dictionary<string, string>();
            List<ESDRecordPrice> esDataRecords = new List<ESDRecordPrice>();
            bool dataLoad = false;

            // Keyed on lowercased account ID, lowercased product ID and quantity, it holds the
            // price chosen so far for single-account levels, so later contracts for the same
            // account, product and quantity are compared against it.
            Dictionary<System.Tuple<string, string, decimal>, ESDRecordPrice> generatedAccountPrices = new Dictionary<Tuple<string, string, decimal>, ESDRecordPrice>();
            ESDRecordPrice generatedAccountPrice = null;
            System.Tuple<string, string, decimal> generatedAccountPricesKey = null;
            // Maps each generated group ID to the account IDs that share the prices tagged with
            // that ID; it is returned as the document's priceGroups.
            Dictionary<string, string[]> customAccountPriceGroups = new Dictionary<string, string[]>();
            // Scratch list reused for every price level of every contract; it is cleared at the
            // start of each level.
            List<ESDRecordPrice> customerAccountPricesGenerated = new List<ESDRecordPrice>();
            List<string> customerGroupAccountIDs = new List<string>();
            // Level prices keyed on the exact (product ID, price level ID) strings returned by
            // getProductPricing; they are used both by the generator and to compare contract
            // prices against an account's own level price.
            Dictionary<System.Tuple<string, string>, ESDRecordPrice> productPricingList = new Dictionary<Tuple<string, string>, ESDRecordPrice>();
            // Products keyed on lowercased product ID; a later record with the same ID overwrites
            // an earlier one.
            Dictionary<string, ESDRecordProduct> productsList = new Dictionary<string, ESDRecordProduct>();

            // These three are filled by the generator through out parameters, and the final check
            // requires all of them to be non-null.
            Dictionary<string, List<ESDRecordPrice>>[] productPricingListGrouped = null;
            List<ESDRecordCustomerAccountContract> productContractList = null;
            Dictionary<string, string> accountPriceLevelLookup = null;

            //Diagnostic
            string errAccountID = "";
            string errContractID = "";
            // Reset for each contract and incremented for each generated price; it is only
            // reported in the rethrown exception message.
            int errPricesGenerated = 0;

            try
            { 
                ESDocumentProduct productDocResult = getProducts();
                bool productDataLoad = false;

                //Check custmer products were read successfully.
                if(productDocResult.resultStatus == WebResultConstants.RESULT_SUCCESS)
                {
                    for(int i = 0; i < productDocResult.dataRecords.Length; i++)
                    {
                        // Lowercasing the key means "Ab1" and "AB1" land on the same entry, the
                        // later record winning.
                        productsList[productDocResult.dataRecords[i].keyProductID.ToLower()] = productDocResult.dataRecords[i];
                    }
                    
                    productDataLoad = true;
                }
                else
                {
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to calculate product account pricing since product data could not be obtained from Welbedex Warehouse Management System data source.", "Error: " + productDocResult.message, MessageLogEvent.ERROR);
                }

                bool productPricingLoad = false;

                //Check product prices were read successfully. then convert the list to a dictionary for quick random access later.
                if (productDataLoad)
                {
                    // Uses the plain price list, not the quantity one, so the level prices here
                    // carry no quantity.
                    ESDocumentPrice productPricingDocResult = getProductPricing();

                    if (productPricingDocResult.resultStatus == WebResultConstants.RESULT_SUCCESS)
                    {
                        for (int i = 0; i < productPricingDocResult.dataRecords.Length; i++)
                        {
                            // When a (product, level) pair appears more than once, the last record
                            // read is kept.
                            productPricingList[Tuple.Create<string, string>(productPricingDocResult.dataRecords[i].keyProductID, productPricingDocResult.dataRecords[i].keyPriceLevelID)] = productPricingDocResult.dataRecords[i];
                        }

                        productPricingLoad = true;
                    }
                    else
                    {
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to calculate product account pricing since product pricing data could not be obtained from Welbedex Warehouse Management System data source.", "Error: " + productPricingDocResult.message, MessageLogEvent.ERROR);
                    }
                }
                
                bool customerAccountContractsLoad = false;
                if (productPricingLoad)
                {
                    //Obtain the customer account contracts and their special prices

                    WebResult getCustomerAcccountContractsResult = ProductAccountPricingGenerator.getCustomerAcccountContracts(this, adaptorDataMappingList, productsList, productPricingList, out productPricingListGrouped, out productContractList, out accountPriceLevelLookup);

                    // Only the generator's resultStatus is checked. Its out values are then used
                    // as an array indexed in step with WMS_PRICE_LEVELS, each entry mapping a
                    // lowercased contract code to price records, plus the contract list and an
                    // account-to-level lookup.
                    if (getCustomerAcccountContractsResult.resultStatus == WebResultConstants.RESULT_SUCCESS)
                    {
                        customerAccountContractsLoad = true;
                    }
                    else
                    {
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to calculate product account pricing since special product pricing data could not be obtained from Welbedex Warehouse Management System data source.", "Error: " + getCustomerAcccountContractsResult.message, MessageLogEvent.ERROR);
                    }
                }

                // Requires every stage flag plus the three generator outputs; otherwise the else
                // branch reports a processing error.
                if ((productDataLoad && productPricingLoad && customerAccountContractsLoad) && (productContractList != null) && (productPricingListGrouped != null) && (accountPriceLevelLookup != null))
                {
                    // Contracts are processed one after another, but generatedAccountPrices
                    // carries across them, so an account on several contracts ends up with one
                    // competing entry per product and quantity.
                    foreach (ESDRecordCustomerAccountContract customerAccountContract in productContractList)
                    {
                        string customerContractID = customerAccountContract.contractCode;
                        List<string> contractAccountIDs = new List<string>();
                        // The IDs are copied so they can be removed as each is assigned to a
                        // level, without changing the contract record.
                        contractAccountIDs.AddRange(customerAccountContract.keyAccountIDs);

                        //Generating standard special prices (account priced) and custom price groups.
                        errPricesGenerated = 0;

                        // Walks the levels in WMS_PRICE_LEVELS order. Accounts with no lookup
                        // entry, or whose level is not in the list, are never removed and get no
                        // prices.
                        for (int i = 0; i < WMS_PRICE_LEVELS.Length; i++)
                        {
                            //Stop generating prices if all customer IDs have been used.
                            if (contractAccountIDs.Count <= 0)
                            {
                                // Ends this contract early once every account ID has been assigned
                                // to a level.
                                break;
                            }

                            bool priceFound = false;
                            customerAccountPricesGenerated.Clear();
                            // Combines the level index and the contract code; for example, level
                            // index 2 of contract "K7" gives "C2-K7", so one contract yields a
                            // distinct group ID per level.
                            string customAccountPriceGroupID = "C" + i + "-" + customerContractID;
                            customerGroupAccountIDs.Clear();

                            //Take the account IDs of the contract which match the current price level ID.
                            for (int a = contractAccountIDs.Count - 1; a >= 0; a--)
                            {
                                string accountPriceLevelID = "";
                                // The account's level is looked up with the ID uppercased. Walking
                                // backwards lets RemoveAt drop a match without skipping the next
                                // item; for example, [A, B, C] with A and C on this level leaves
                                // [B] and collects [C, A].
                                if (accountPriceLevelLookup.TryGetValue(contractAccountIDs[a].ToUpper(), out accountPriceLevelID))
                                {
                                    if (accountPriceLevelID == WMS_PRICE_LEVELS[i])
                                    {
                                        customerGroupAccountIDs.Add(contractAccountIDs[a]);
                                        contractAccountIDs.RemoveAt(a);
                                    }
                                }
                            }

                            // No account of this contract is on this level, so nothing is
                            // generated or added for it.
                            if(customerGroupAccountIDs.Count == 0)
                            {
                                continue;
                            }
                            
                            //Otherwise generate the special prices.
                            List<ESDRecordPrice> contractProductPricing;
                            // Contract prices for this level are found by lowercased contract
                            // code; if there are none, the level still reaches the AddRange below
                            // with an empty list.
                            if (productPricingListGrouped[i].TryGetValue(customerContractID.ToLower(), out contractProductPricing))
                            {
                                foreach (ESDRecordPrice contractProductPrice in contractProductPricing)
                                {
                                    // The referenceType is written onto the grouped record itself,
                                    // so the value stays on that record for the rest of the run.
                                    if (customerAccountContract.forceContractPrice == "Y")
                                    {
                                        contractProductPrice.referenceType = "CF";
                                    }

                                    bool setGeneratedAccountPrice = false;

                                    ESDRecordPrice otherAccountPriceLevelPrice;
                                    // The level's own price for this product; it stays null when
                                    // the level has none, and the checks below then have nothing
                                    // to compare against.
                                    productPricingList.TryGetValue(System.Tuple.Create<string, string>(contractProductPrice.keyProductID, WMS_PRICE_LEVELS[i]), out otherAccountPriceLevelPrice);

                                    // With a single account, the price goes straight to that
                                    // account and competes with earlier contracts through
                                    // generatedAccountPrices.
                                    if (customerGroupAccountIDs.Count == 1)
                                    {
                                        generatedAccountPricesKey = System.Tuple.Create<string, string, decimal>(customerGroupAccountIDs[0].ToLower(), contractProductPrice.keyProductID.ToLower(), contractProductPrice.quantity);

                                        // When the key has no earlier entry, the contract price is
                                        // taken without any comparison against the level price.
                                        if (!generatedAccountPrices.TryGetValue(generatedAccountPricesKey, out generatedAccountPrice))
                                        {
                                            //If this customer and product combination didn't already have a price from another matching pricing contract.
                                            setGeneratedAccountPrice = true;
                                        }
                                        else
                                        {
                                            //If the contract price is forced, prioritise it over an existing unforced price, or take the lower of two forced prices.
                                            if (contractProductPrice.referenceType == "CF")
                                            {
                                                // For example, with an existing "CF" price of 8.00,
                                                // a new "CF" price of 7.50 replaces it and 9.00 does
                                                // not; an existing price of any other type is always
                                                // replaced by a "CF" price.
                                                if (generatedAccountPrice.referenceType == "CF" && contractProductPrice.price < generatedAccountPrice.price)
                                                {
                                                    setGeneratedAccountPrice = true;
                                                }
                                                else if (generatedAccountPrice.referenceType != "CF")
                                                {
                                                    setGeneratedAccountPrice = true;
                                                }
                                            }
                                            else
                                            {
                                                //Otherwise take the generated prices if the custom account pricing is lower than the product's account price and other account pricing for this product price level.
                                                if (contractProductPrice.price < generatedAccountPrice.price && (otherAccountPriceLevelPrice == null || contractProductPrice.price < otherAccountPriceLevelPrice.price))
                                                {
                                                    setGeneratedAccountPrice = true;
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        //Skip the contract price if the price level's own price is not higher, unless the contract price is forced.
                                        if((otherAccountPriceLevelPrice != null) && (contractProductPrice.price >= otherAccountPriceLevelPrice.price) && (contractProductPrice.referenceType != "CF"))
                                        {
                                            continue;
                                        }

                                        setGeneratedAccountPrice = true;
                                    }

                                    if (setGeneratedAccountPrice)
                                    {
                                        // A fresh record is built instead of reusing the grouped
                                        // contract record, copying product, quantity, reference
                                        // fields and price.
                                        generatedAccountPrice = new ESDRecordPrice();
                                        generatedAccountPrice.keyProductID = contractProductPrice.keyProductID;
                                        generatedAccountPrice.keySellUnitID = KEY_SELL_UNIT_ID_EACH;
                                        generatedAccountPrice.quantity = contractProductPrice.quantity;
                                        generatedAccountPrice.referenceType = contractProductPrice.referenceType;
                                        generatedAccountPrice.referenceID = contractProductPrice.referenceID;
                                        generatedAccountPrice.price = contractProductPrice.price;

                                        customerAccountPricesGenerated.Add(generatedAccountPrice);

                                        //Set the account ID for this generated price if only one customer ID was listed for this contract, otherwise populate the key price group ID for the generated price and create a customer group entry for the Generator to pull account IDs for generation later.
                                        if (customerGroupAccountIDs.Count == 1)
                                        {
                                            generatedAccountPrice.keyAccountID = customerGroupAccountIDs[0];

                                            //Store generated account price in lookup for quick access
                                            if (generatedAccountPricesKey != null)
                                            {
                                                // Records the winning price so that later contracts
                                                // for the same account, product and quantity compare
                                                // against it.
                                                generatedAccountPrices[generatedAccountPricesKey] = generatedAccountPrice;
                                            }
                                        }
                                        else
                                        {
                                            // Shared prices carry the group ID instead of an
                                            // account ID, and the accounts themselves are listed
                                            // under that ID in customAccountPriceGroups.
                                            generatedAccountPrice.keyPriceGroupID = customAccountPriceGroupID;
                                        }

                                        priceFound = true;

                                        errPricesGenerated++;
                                    }
                                }
                            }

                            // A group entry is created only when at least one price was generated
                            // and more than one account shares this level; a single account needs
                            // no group.
                            if (priceFound && customerGroupAccountIDs.Count > 1)
                            {
                                customAccountPriceGroups[customAccountPriceGroupID] = customerGroupAccountIDs.ToArray();
                            }

                            // Adds this level's generated prices to the output, even when the list
                            // is empty.
                            esDataRecords.AddRange(customerAccountPricesGenerated);
                        }
                    }

                    // Lists both keyAccountID and keyPriceGroupID, since each record carries one
                    // or the other.
                    esDocConfigs.Add("dataFields", "keyAccountID,price,keyProductID,quantity,referenceType,referenceID,keyPriceGroupID");

                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Account product pricing generation completed.", "Total Prices Generated: " + esDataRecords.Count, MessageLogEvent.DEBUG);

                    dataLoad = true;
                }
                else
                {
                    // Any failed stage or missing generator output ends here with a processing
                    // error; the specific cause was already logged above.
                    esDocResult.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    esDocResult.message = "An error occurred while trying to calculate customer account product pricing.";
                }
            }
            catch (Exception ex)
            {
                // Wraps any exception with the diagnostic values and rethrows it, keeping the
                // original as the inner exception, so callers receive no result document in this
                // case.
                throw new Exception("Error occurred when generating Customer Account Pricing. " + ex.Message + ". Stopped at account ID: " + errAccountID + " Contract ID: " + errContractID + " Prices Generated: " + errPricesGenerated, ex);
            }

            if (dataLoad)
            {
                // The price groups are attached together with the records, since group-tagged
                // records only make sense alongside their account lists.
                esDocResult.dataRecords = esDataRecords.ToArray();
                esDocResult.priceGroups = customAccountPriceGroups;
                esDocResult.configs = esDocConfigs;

                esDocResult.resultStatus = WebResultConstants.RESULT_SUCCESS;
                esDocResult.message = "Data successfully obtained.";
            }

            // Logged whether the run succeeded or ended with an error status.
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Product accounting pricing has completed", "Result Status: " + esDocResult.resultStatus, MessageLogEvent.DEBUG);
            return esDocResult;
        }
    }
}
