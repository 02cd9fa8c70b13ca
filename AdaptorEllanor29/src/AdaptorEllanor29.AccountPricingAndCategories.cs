using ConnectorLibrary;
using EcommerceStandardsDocuments;
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Linq;
using static ConnectorLibrary.MessageLogEvent;

namespace AdaptorEllanor29
{
    public partial class AdaptorEllanor29 : ConnectorLibrary.Adaptor
    {
        /// <summary>
        /// Returns a ESDocumentPrice object containing the product account prices.
        /// </summary>
        /// <returns>Returns ESDocumentPrice object containing all the product account price records.</returns>
        public override ESDocumentPrice getProductAccountPricing()
        {
            //we get the product account pricing in the following way
            //we build up a dataset of customers
            //we build a dataset of price groups. price group queries are built as array, 1,2,3,4
            //we build dataset of product pricing
            //we build dataset of contract product pricing
            //And final step is to combine all the data sets into a return list of Product Account Pricings

            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get product account prices in "+CONNECTOR_INTERNAL_NAME+".", "", MessageLogEvent.DEBUG);

            // This default is what callers get when a required mapping is missing. Only the catch
            // block and the success branch replace it.
            ESDocumentPrice response = new ESDocumentPrice(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain product account pricing from the accounting system. Please inform us of this issue.", null, null);
            Dictionary<string, string> responseConfigs = new Dictionary<string, string>();
            List<ESDRecordPrice> esRecords = new List<ESDRecordPrice>();
            //atempt to create product account pricings
            bool success = false;
            //First we build a list of customer accounts, and obtain the customer's default pricing information
            Dictionary<Tuple<string, int>, ESDRecordPrice> priceLevels = new Dictionary<Tuple<string, int>, ESDRecordPrice>();
            List<ESDRecordCustomerAccount> customerAccounts = new List<ESDRecordCustomerAccount>();
            Dictionary<string, decimal> customerMinPriceLevels = new Dictionary<string, decimal>();
            Dictionary<string, decimal> customerDefaultPriceLevels = new Dictionary<string, decimal>();
            // Filled by the price level step when category discount export is on. It may be
            // emptied again before the final step.
            Dictionary<Tuple<string, int>, List<ESDRecordPrice>> discountGroupContractPriceLevels = new Dictionary<Tuple<string, int>, List<ESDRecordPrice>>();
            //Then we build up a dataset for the proce levels, one for all products,
            // then for each product price level we setup a dataset
            //Then we build up a data set of contract links between users and contracts
            Dictionary<string, List<string>> customerContracts = new Dictionary<string, List<string>>();
            Dictionary<string, List<string>> discountUserGroupsWithCustomers = new Dictionary<string, List<string>>();
            //the list of product category discount matricies to used, for user accounts 
            List<ESDRecordCategory> productCategories = new List<ESDRecordCategory>();
            Dictionary<string, List<string>> productCategoriesProductsAssociated = new Dictionary<string, List<string>>();
            //a record links cutomer accounts ids to eachother to increase pricing performance 
            Dictionary<string, List<string>> customerContractProductLinks = new Dictionary<string, List<string>>();
            //will contains the list of product category discount matricies to be used, for user accounts 
            Dictionary<string, List<ProductCategoryPricingDiscountMatrix>> productCategoryPricingMatricies = new Dictionary<string, List<ProductCategoryPricingDiscountMatrix>>();
            //This dictionary will contain the groupd array names, we store them globally, as they will always be used in later code.
            Dictionary<string, string> priceGroupMetaData = new Dictionary<string, string>();
            //This dictionary will contain the groupd array names, we store them globally, as they will always be used in later code.
            Dictionary<string, List<string>> priceGroupMetaHighLowData = new Dictionary<string, List<string>>();
            //This stores the customer listed in the contract detail table, such that the product account code is able to remove any customer's that are already in a contract
            //preventing the contract pricing from being overwritten, but rather giving priority to the contract, 
            Dictionary<string, string[]> fullPriceGroup = new Dictionary<string, string[]>();
            // Filled while reading customer accounts and handed to contract pricing. It is cleared
            // before the final step, so it only affects contract pricing.
            HashSet<string> userAccountGroupContractCustomers = new HashSet<string>();
            // Filled by contract pricing and used by the final generation step to relate contracts
            // to customers.
            Dictionary<string, HashSet<string>> contractToRelatedCustomersMap = new Dictionary<string, HashSet<string>>();
            bool groupContractCategoryDiscountPricing = true;

            //create the list of price level arrays for products
            var discountUserGroupsWithProductPriceIDs = new Dictionary<string, List<ESDRecordPrice>>[ELLANOR_PRICE_LEVELS_TOTAL];

            // Every price level slot gets its own empty dictionary before the generators fill the
            // array by reference, so they can add entries without creating the slot first.
            for (var i = 0; i < ELLANOR_PRICE_LEVELS_TOTAL; i++)
            {
                discountUserGroupsWithProductPriceIDs[i] = new Dictionary<string, List<ESDRecordPrice>>();
            }
            string inventoryQuery = "";
            string customerQuery = "";
            string contractQuery = "";
            string productCategoryQuery = "";
            string productCategoryProductQuery = "";
            string saleUnitQtyExportValue = "";
            AdaptorDataMapping contractProductMapping = null;

            // Only an exact "Y" enables grouping. Any other value, including an absent property,
            // turns it off.
            groupContractCategoryDiscountPricing = properties.getAdaptorProperty("GroupContractCategoryDiscountPricing") == "Y";
            

            //get the correct querys from the query builder for the exports
            if (adaptorDataMappingList.ContainsKey("inventory"))
            {
                AdaptorDataMapping ipmapping = adaptorDataMappingList["inventory"];
                // Only the text from the first "FROM" onward is kept, because the generators
                // supply their own column lists. The built query must contain "FROM" in upper
                // case: IndexOf is case-sensitive, and a -1 result would make Substring throw.
                inventoryQuery = ipmapping.builtDataQuery.Substring(ipmapping.builtDataQuery.IndexOf("FROM"));
            }
            if (adaptorDataMappingList.ContainsKey("useraccount"))
            {
                AdaptorDataMapping uamapping = adaptorDataMappingList["useraccount"];
                customerQuery = uamapping.builtDataQuery.Substring(uamapping.builtDataQuery.IndexOf("FROM"));
            }
            if (adaptorDataMappingList.ContainsKey("productpricing"))
            {
                if (adaptorDataMappingList["productpricing"].exportFieldMap.ContainsKey("saleUnitQty"))
                {
                    //the database should have a specific column to get the data from. This should be mapped accuately within the data querybuilder
                    saleUnitQtyExportValue = adaptorDataMappingList["productpricing"].exportFieldMap["saleUnitQty"][0];
                }
            }
            if (adaptorDataMappingList.ContainsKey("useraccountproductcontractaccount"))
            {
                AdaptorDataMapping ucmapping = adaptorDataMappingList["useraccountproductcontractaccount"];
                contractQuery = ucmapping.builtDataQuery.Substring(ucmapping.builtDataQuery.IndexOf("FROM"));
            }

            // The contract product mapping is passed whole rather than as a FROM clause, so the
            // generator works from its full built query and field map.
            if (adaptorDataMappingList.ContainsKey("useraccountproductcontractproduct"))
            {
                contractProductMapping = adaptorDataMappingList["useraccountproductcontractproduct"];
            }

            if (adaptorDataMappingList.ContainsKey("category"))
            {
                AdaptorDataMapping ucmapping = adaptorDataMappingList["category"];
                productCategoryQuery = ucmapping.builtDataQuery.Substring(ucmapping.builtDataQuery.IndexOf("FROM"));
            }

            if (adaptorDataMappingList.ContainsKey("categoryproduct"))
            {
                AdaptorDataMapping ucmapping = adaptorDataMappingList["categoryproduct"];
                productCategoryProductQuery = ucmapping.builtDataQuery.Substring(ucmapping.builtDataQuery.IndexOf("FROM"));
            }

            //only continue if we have a contract query, and contract product query, user account query, otherwise there is no data to gather
            if (!string.IsNullOrWhiteSpace(inventoryQuery) && 
                !string.IsNullOrWhiteSpace(customerQuery) && 
                !string.IsNullOrWhiteSpace(contractQuery) && 
                contractProductMapping != null)
            {
                try
                {                    
                    //got a query, lets query the database and close it
                    bool exportDiscountMatrixCategoryProductPricings
                        = properties.getAdaptorProperty("ExportCategoryDiscountMatrixProductPricing") == "Y"
                        || properties.getAdaptorProperty("ExportCategoryDiscountMatrixProductPricing") == "GROUP_PRICING_BY_DISCOUNT_CATEGORY";

                    // Either setting enables the database work. If both are off, the try block
                    // still succeeds and returns an empty record set with a success status.
                    if (properties.getAdaptorProperty("ExportContractProductPricing") == "Y" || exportDiscountMatrixCategoryProductPricings)
                    {
                        //Get the accounting data source connection string
                        string connectionString = getDatabaseConnectionString(properties);
                        //Make db connection
                        OdbcConnection pastelODBCConnection = new OdbcConnection(connectionString);
                        //Open the connection
                        pastelODBCConnection.Open();

                        //get the customer accounts
                        ProductAccountPricingGenerator.getCustomerAccounts(pastelODBCConnection, customerQuery, ref customerAccounts, ref priceGroupMetaData, ref priceGroupMetaHighLowData, ref userAccountGroupContractCustomers, this);

                        //get the price levels, we can use the customer list to build this list, as we know that each customer may have a unique price list. Hence we cannot rely on one global price list for all products
                        //We need to combine all the data in a known format, reference this single dictionary object which should contain all the array data for product priceing objects
                        ProductAccountPricingGenerator.getProductPriceLevelPricing(pastelODBCConnection, inventoryQuery, saleUnitQtyExportValue, ref priceLevels,
                            ref productCategoriesProductsAssociated, ref customerMinPriceLevels, ref customerDefaultPriceLevels, getAdaptorProperty("ProductPricingStoredFor"),
                            exportDiscountMatrixCategoryProductPricings, ref discountGroupContractPriceLevels, this);

                        // Contract pricing must run after the price level step, because it reads
                        // priceLevels and productCategoriesProductsAssociated filled there. The
                        // contract account links are read only when contract export is on.
                        if (properties.getAdaptorProperty("ExportContractProductPricing") == "Y")
                        {
                            //get the product account pricing
                            ProductAccountPricingGenerator.getCustomerAccountContractProductPricing(
                                contractProductMapping, 
                                pastelODBCConnection, 
                                priceLevels, 
                                productCategoriesProductsAssociated, 
                                ref discountUserGroupsWithProductPriceIDs, 
                                ref customerMinPriceLevels, 
                                ref customerDefaultPriceLevels, 
                                ref contractToRelatedCustomersMap, 
                                getAdaptorProperty("ProductPricingStoredFor"), 
                                groupContractCategoryDiscountPricing, 
                                userAccountGroupContractCustomers, 
                                this);

                            //get the contract pricing accounts (should only be non price group accounts)
                            ProductAccountPricingGenerator.getContractUserAccountIDs(pastelODBCConnection, contractQuery, ref customerContracts, ref discountUserGroupsWithCustomers, priceGroupMetaData, this);
                        }
                        if (exportDiscountMatrixCategoryProductPricings)
                        {
                            // The matrices and category links are read only for category discount
                            // export. The raw property value is passed to the final step, so "Y"
                            // and "GROUP_PRICING_BY_DISCOUNT_CATEGORY" can be handled differently
                            // there.
                            ProductAccountPricingGenerator.getDiscountCategoryProducts(pastelODBCConnection, productCategoryQuery, ref customerContractProductLinks, productCategoriesProductsAssociated, this);
                            ProductAccountPricingGenerator.getProductCategoryPricingDiscountMatricies(pastelODBCConnection, ref productCategoryPricingMatricies, this);
                        }

                        //close the connection
                        pastelODBCConnection.Close();
                        //clear the unused data
                        productCategoriesProductsAssociated.Clear();
                        // These sets are cleared after the connection closes because the final
                        // generation step does not take them. Clearing them frees memory before
                        // the largest build step runs.
                        customerMinPriceLevels.Clear();
                        customerDefaultPriceLevels.Clear();
                        customerContracts.Clear();
                        productCategories.Clear();
                        userAccountGroupContractCustomers.Clear();
                        //dereference the datasets
                        GC.Collect(); //only requests for a collection
                        // With no category discount matrices read, the discount-group price levels
                        // are dropped, so the final step builds prices only from price levels and
                        // contract data.
                        if (productCategoryPricingMatricies.Keys.Count == 0)
                        {
                            discountGroupContractPriceLevels.Clear();
                        }

                        //build the actual product pricing records, required the price grid, the customer price group links, the contract links and the 
                        ProductAccountPricingGenerator.generateAccountGroupProductPrices(
                            priceGroupMetaData, 
                            priceGroupMetaHighLowData, 
                            priceLevels, 
                            discountGroupContractPriceLevels, 
                            discountUserGroupsWithCustomers, 
                            ref discountUserGroupsWithProductPriceIDs, 
                            productCategoryPricingMatricies, 
                            customerContractProductLinks, 
                            properties.getAdaptorProperty("ExportCategoryDiscountMatrixProductPricing"),
                            contractToRelatedCustomersMap,
                            this, 
                            out esRecords, 
                            out fullPriceGroup);
                    }
                    else
                    {
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Neither contract or category discount matrix pricing is set to be exported, so no account product pricing data is exported.", "", MessageLogEvent.DEBUG);
                    }

                    //If no error has occured return the result, else just return the default error
                    success = true;
                    //set the export configurations, values will be at a minimum the dataFields configuratio required to parse the data
                    responseConfigs.Add("dataFields", "keyProductID,keyAccountID,price,quantity,referenceType,referenceID,keySellUnitID");
                }
                catch (Exception ex)
                {
                    // Any exception from connecting, reading or generating ends up here and is
                    // reported with the connection-missing status. success stays false, so no
                    // records, price groups or configs are attached.
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to "+CONNECTOR_INTERNAL_NAME+" or close its connection.", ex.Message, MessageLogEvent.ERROR);
                    response.message = "The product account prices could not be retrived from "+CONNECTOR_EXTERNAL_NAME
                        +" due to Accounting connector application being unable to connect to "+CONNECTOR_EXTERNAL_NAME+". Please review the credentials of "+CONNECTOR_EXTERNAL_NAME+" within the Accounting Connector application.";
                    response.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }
            }

            // success is set only at the end of the try block. When any required mapping is
            // missing, the response keeps the unknown-error status and message it was created
            // with.
            if (success)
            {
                response.dataRecords = esRecords.ToArray();
                response.priceGroups = fullPriceGroup;
                response.configs = responseConfigs;
                response.resultStatus = WebResultConstants.RESULT_SUCCESS;
                response.message = "Data successfully obtained.";
            }
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Product accounting pricing has completed", "Result Status: " + response.resultStatus, MessageLogEvent.DEBUG);
            return response;
        }
        /// <summary>
        /// Returns the list of categories from the external system
        /// </summary>
        /// <returns></returns>
        public override ESDocumentCategory getCategories()
        {
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get categories in "+CONNECTOR_INTERNAL_NAME+".", "", MessageLogEvent.DEBUG);

            // This default is kept when the product mapping lacks either key field, because
            // success then stays false with no other status set.
            ESDocumentCategory response = new ESDocumentCategory(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain Categories from the accounting system. Please inform us of this issue.", new ESDRecordCategory[0], null);
            //This list will contain the Categories for export.
            List<ESDRecordCategory> esRecords = new List<ESDRecordCategory>();
            //atempt to create categories
            bool success = false;
            // Guards the category read. It becomes true only once the category product query has
            // run to the end.
            bool categoryProductsObtained = false;
            Dictionary<string, string> responseConfigs = new Dictionary<string, string>();

            //This list was retrieved from the assigned products to categories list query to determine what categories have products assigned to them for export
            Dictionary<string, List<string>> matchingCategoryIDsAndProductIDs = new Dictionary<string, List<string>>();

            //get the correct querys from the query builder for the exports
            string debugInfo = "";

            // Collects one tree per distinct upper-cased tree ID, built from the category rows as
            // they are read.
            Dictionary<string, ESDRecordCategoryTree> returnCategoryTrees = new Dictionary<string, ESDRecordCategoryTree>();
            ESDRecordCategoryTree matchedCategoryTree = null;
            string categoryTreeQueryFields = "keyCategoryTreeID";

            AdaptorDataMapping ipmapping = null;
            if (adaptorDataMappingList.ContainsKey("category"))
            {
                ipmapping = adaptorDataMappingList["category"];
            }

            AdaptorDataMapping ipmapping2 = null;
            if (adaptorDataMappingList.ContainsKey("categoryproduct"))
            {
                ipmapping2 = adaptorDataMappingList["categoryproduct"];
            }
           

            //only continue if we have a query, otherwise there is no data to gather
            if(ipmapping != null && ipmapping.builtDataQuery.Length > 0 && ipmapping2 != null && ipmapping2.builtDataQuery.Length > 0)
            {
                try
                {
                    //got a query, lets query the database and close it
                    string connectionString = getDatabaseConnectionString(properties);
                    //Make db connection
                    OdbcConnection pastelODBCConnection = new OdbcConnection(connectionString);
                    //Open the connection
                    pastelODBCConnection.Open();

                    //Get the range of products that correspond to categories
                    try
                    {
                        // Products are read before categories so each category can carry its
                        // product IDs. Without both key fields mapped, categoryProductsObtained
                        // stays false, no categories are read, and the response keeps its
                        // unknown-error default.
                        if(ipmapping2.exportFieldMap.ContainsKey("keyCategoryID") && ipmapping2.exportFieldMap.ContainsKey("keyProductID"))
                        {
                            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Attempting to get products assigned to categories in " + CONNECTOR_INTERNAL_NAME + ".", "", MessageLogEvent.DEBUG);
                            debugInfo = ipmapping2.builtDataQuery;
                            //Build the query and execute
                            OdbcCommand cmd = new OdbcCommand(ipmapping2.builtDataQuery, pastelODBCConnection);
                            OdbcDataReader Reader = cmd.ExecuteReader();
                            string currentCategoryID = "";

                            //Read Products that are assigned to a category
                            while (Reader.Read())
                            {
                                //Make sure the row is not null
                                if (Reader[ipmapping2.getDataMappingFieldAlias("keyCategoryID")] != DBNull.Value && Reader[ipmapping2.getDataMappingFieldAlias("keyProductID")] != DBNull.Value)
                                {
                                    // Category IDs are upper-cased here and at the later lookup,
                                    // so matching ignores case. For example, "abc" and "ABC" share
                                    // one product list.
                                    currentCategoryID = Reader[ipmapping2.getDataMappingFieldAlias("keyCategoryID")].ToString().Trim().ToUpper();
                                    if (matchingCategoryIDsAndProductIDs.ContainsKey(currentCategoryID))
                                    {
                                        // Duplicate rows add the same product ID again; the list
                                        // does not de-duplicate.
                                        matchingCategoryIDsAndProductIDs[currentCategoryID].Add(Reader[ipmapping2.getDataMappingFieldAlias("keyProductID")].ToString().Trim().ToUpper());
                                    }
                                    else
                                    {
                                        matchingCategoryIDsAndProductIDs.Add(currentCategoryID, new List<string> { Reader[ipmapping2.getDataMappingFieldAlias("keyProductID")].ToString().Trim().ToUpper() });
                                    }
                                }
                            }
                            Reader.Close();

                            categoryProductsObtained = true;
                        }

                        if (categoryProductsObtained)
                        {
                            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Attempting to get categories in "+CONNECTOR_INTERNAL_NAME+".", "", MessageLogEvent.DEBUG);
                            debugInfo = ipmapping.builtDataQuery;

                            //Build the query and execute
                            OdbcCommand cmd = new OdbcCommand(ipmapping.builtDataQuery, pastelODBCConnection);
                            OdbcDataReader Reader = cmd.ExecuteReader();

                            while (Reader.Read())
                            {
                                try
                                {
                                    // Rows without a category ID are dropped without a log entry.
                                    if (Reader[ipmapping.getDataMappingFieldAlias("keyCategoryID")] != DBNull.Value)
                                    {
                                        //Create the esrecord category
                                        ESDRecordCategory category = new ESDRecordCategory();
                                        category.keyCategoryID = Reader[ipmapping.getDataMappingFieldAlias("keyCategoryID")].ToString().Trim();
                                        // A category with no assigned products keeps keyProductIDs
                                        // at its default instead of an empty array.
                                        if (matchingCategoryIDsAndProductIDs.ContainsKey(category.keyCategoryID.ToUpper()))
                                        {
                                            category.keyProductIDs = matchingCategoryIDsAndProductIDs[category.keyCategoryID.ToUpper()].ToArray();
                                        }

                                        //we need to exclude the category with an ID of 1 to ensure it doesn't get exported. That is the home category for eCommerce
                                        //and has been catered for when parsing the data into the system.
                                        if (category.keyCategoryID == "1")
                                        {
                                            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Skipping exporting category with the ID of 1. This ID is reserved, please set a different ID for products assign to category \"1\".", "Internal Item IDs: " + string.Join(",", category.keyProductIDs), MessageLogEvent.ERROR);
                                            continue;
                                        }

                                        // Each optional field is read only when it is mapped and
                                        // not null. Otherwise the record keeps its default value.
                                        if (ipmapping.exportFieldMap.ContainsKey("categoryCode") && Reader[ipmapping.getDataMappingFieldAlias("categoryCode")] != DBNull.Value)
                                        {
                                            category.categoryCode = Reader[ipmapping.getDataMappingFieldAlias("categoryCode")].ToString().Trim();
                                        }

                                        if (ipmapping.exportFieldMap.ContainsKey("name") && Reader[ipmapping.getDataMappingFieldAlias("name")] != DBNull.Value)
                                        {
                                            category.name = Reader[ipmapping.getDataMappingFieldAlias("name")].ToString().Trim();
                                        }

                                        if (ipmapping.exportFieldMap.ContainsKey("description1") && Reader[ipmapping.getDataMappingFieldAlias("description1")] != DBNull.Value)
                                        {
                                            category.description1 = Reader[ipmapping.getDataMappingFieldAlias("description1")].ToString().Trim();
                                        }

                                        if (ipmapping.exportFieldMap.ContainsKey("description2") && Reader[ipmapping.getDataMappingFieldAlias("description2")] != DBNull.Value)
                                        {
                                            category.description2 = Reader[ipmapping.getDataMappingFieldAlias("description2")].ToString().Trim();
                                        }

                                        if (ipmapping.exportFieldMap.ContainsKey("description3") && Reader[ipmapping.getDataMappingFieldAlias("description3")] != DBNull.Value)
                                        {
                                            category.description3 = Reader[ipmapping.getDataMappingFieldAlias("description3")].ToString().Trim();
                                        }

                                        if (ipmapping.exportFieldMap.ContainsKey("description4") && Reader[ipmapping.getDataMappingFieldAlias("description4")] != DBNull.Value)
                                        {
                                            category.description4 = Reader[ipmapping.getDataMappingFieldAlias("description4")].ToString().Trim();
                                        }

                                        if (ipmapping.exportFieldMap.ContainsKey("metaDescription") && Reader[ipmapping.getDataMappingFieldAlias("metaDescription")] != DBNull.Value)
                                        {
                                            category.metaDescription = Reader[ipmapping.getDataMappingFieldAlias("metaDescription")].ToString().Trim();
                                        }

                                        if (ipmapping.exportFieldMap.ContainsKey("metaTitle") && Reader[ipmapping.getDataMappingFieldAlias("metaTitle")] != DBNull.Value)
                                        {
                                            category.metaTitle = Reader[ipmapping.getDataMappingFieldAlias("metaTitle")].ToString().Trim();
                                        }

                                        if (ipmapping.exportFieldMap.ContainsKey("metaKeywords") && Reader[ipmapping.getDataMappingFieldAlias("metaKeywords")] != DBNull.Value)
                                        {
                                            category.metaKeywords = Reader[ipmapping.getDataMappingFieldAlias("metaKeywords")].ToString().Trim();
                                        }
                                        if (ipmapping.exportFieldMap.ContainsKey("ordering") && Reader[ipmapping.getDataMappingFieldAlias("ordering")] != DBNull.Value)
                                        {
                                            try
                                            {
                                                // A value that cannot be converted to an int leaves
                                                // ordering at its default, and the category is still
                                                // exported.
                                                category.ordering = Convert.ToInt32(Reader[ipmapping.getDataMappingFieldAlias("ordering")]);
                                            }
                                            catch (Exception)
                                            {
                                                //do nothing, likely due to no value or no preset value.
                                            }

                                        }
                                        if (ipmapping.exportFieldMap.ContainsKey("keyCategoryParentID") && Reader[ipmapping.getDataMappingFieldAlias("keyCategoryParentID")] != DBNull.Value)
                                        {
                                            category.keyCategoryParentID = Reader[ipmapping.getDataMappingFieldAlias("keyCategoryParentID")].ToString().Trim();
                                        }
                                        if (ipmapping.exportFieldMap.ContainsKey("keyCategoryTreeID"))
                                        {
                                            //this is a hash key, the system uses to refrence pricegroups etc to products, customers etc.
                                            category.keyCategoryTreeID = Reader[ipmapping.getDataMappingFieldAlias("keyCategoryTreeID")].ToString().Trim();
                                            // Trees are keyed by upper-cased ID, so the first row
                                            // seen for a tree supplies its code, name, description
                                            // and ordering. Later rows with the same ID, in any
                                            // case, do not change it.
                                            if (!string.IsNullOrWhiteSpace(category.keyCategoryTreeID) && !returnCategoryTrees.ContainsKey(category.keyCategoryTreeID.ToUpper()))
                                            {
                                                matchedCategoryTree = new ESDRecordCategoryTree();
                                                matchedCategoryTree.keyCategoryTreeID = category.keyCategoryTreeID;
                                                if (ipmapping.exportFieldMap.ContainsKey("categoryTreeCode"))
                                                {
                                                    // Tree fields are read without DBNull checks, so a
                                                    // null becomes an empty string instead of leaving
                                                    // the default.
                                                    matchedCategoryTree.categoryTreeCode = Reader[ipmapping.getDataMappingFieldAlias("categoryTreeCode")].ToString().Trim();
                                                }
                                                if (ipmapping.exportFieldMap.ContainsKey("categoryTreeName"))
                                                {
                                                    matchedCategoryTree.name = Reader[ipmapping.getDataMappingFieldAlias("categoryTreeName")].ToString().Trim();
                                                }
                                                if (ipmapping.exportFieldMap.ContainsKey("categoryTreeDescription"))
                                                {
                                                    matchedCategoryTree.description = Reader[ipmapping.getDataMappingFieldAlias("categoryTreeDescription")].ToString().Trim();
                                                }
                                                if (ipmapping.exportFieldMap.ContainsKey("categoryTreeOrdering"))
                                                {
                                                    try
                                                    {
                                                        matchedCategoryTree.ordering = Convert.ToInt32(Reader[ipmapping.getDataMappingFieldAlias("categoryTreeOrdering")]);
                                                    }
                                                    catch (Exception)
                                                    {
                                                        //do nothing, likely due to no value or no preset value.
                                                    }
                                                }
                                                returnCategoryTrees[category.keyCategoryTreeID.ToUpper()] = matchedCategoryTree;
                                            }
                                        }

                                        //Add the category to the list of categories
                                        esRecords.Add(category);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // A failure on one row is logged and that row is skipped. The
                                    // remaining rows are still read and the export can still
                                    // succeed.
                                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "An error occurred whilst trying to export out categories", "Error: " + ex.Message, MessageLogEvent.ERROR);
                                }
                            }

                            // These names are the category tree record's own property names, not
                            // the mapping keys: categoryTreeName is sent as "name", and so on.
                            // keyCategoryTreeID is always first.
                            if (ipmapping.exportFieldMap.ContainsKey("categoryTreeCode"))
                            {
                                categoryTreeQueryFields += ",categoryTreeCode";
                            }
                            if (ipmapping.exportFieldMap.ContainsKey("categoryTreeName"))
                            {
                                categoryTreeQueryFields += ",name";
                            }
                            if (ipmapping.exportFieldMap.ContainsKey("categoryTreeDescription"))
                            {
                                categoryTreeQueryFields += ",description";
                            }
                            if (ipmapping.exportFieldMap.ContainsKey("categoryTreeOrdering"))
                            {
                                categoryTreeQueryFields += ",ordering";
                            }

                            // The tree field list is sent even when no tree was found, because the
                            // mapping decides it, not the rows read.
                            responseConfigs.Add("dataFieldsCategoryTree", categoryTreeQueryFields);

                            //set the export configurations, values will be at a minimum the dataFields configuratio required to parse the data
                            responseConfigs.Add("dataFields", generateColumnList(ipmapping.exportFieldMap));

                            //If no error has occured return the result, else just return the default error
                            success = true;
                            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Category data obtained from "+CONNECTOR_INTERNAL_NAME+" data source.", "Category SQL: " + ipmapping.builtDataQuery + " Category Product SQL: "+ipmapping2.builtDataQuery, MessageLogEvent.DEBUG);
                        }
                    }
                    catch (Exception ex)
                    {

                        // Read failures get the processing status rather than the connection
                        // status. This catch does not rethrow, so the connection close below still
                        // runs.
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain Categories data from "+CONNECTOR_INTERNAL_NAME+" data source.", ex.Message + " query: " + debugInfo, MessageLogEvent.ERROR);
                        response.message = "An error occurred whilst trying to obtain Product Category data from "+CONNECTOR_EXTERNAL_NAME+". Either "+CONNECTOR_EXTERNAL_NAME+"'s data source has become unresponsive or a data error has occurred. "
                            + "Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.";
                        response.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }

                    //close the connection
                    pastelODBCConnection.Close();
                }
                catch (Exception ex)
                {
                    // Reached only when the connection cannot be opened or closed, because read
                    // errors are caught by the inner handler.
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to "+CONNECTOR_EXTERNAL_NAME+" datasource or close its connection.", ex.Message, MessageLogEvent.ERROR);
                    response.message = "The Product Categories could not be retrived from "+CONNECTOR_EXTERNAL_NAME
                        +" due to connector application being unable to connect to "+CONNECTOR_EXTERNAL_NAME+". Please review the credentials of "+CONNECTOR_EXTERNAL_NAME+" within the Connector application.";
                    response.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }
            }
            else
            {
                // Both the category and the category product queries must be built. If either is
                // empty, nothing is read and a configuration error is returned.
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Export query was not generated.","The generated export query was empty.", MessageLogEvent.ERROR);
                response.message = "The Product Categories could not be retrives from "+CONNECTOR_EXTERNAL_NAME+" due to the Product Category Export not being configured correctly. "
                    +"Please review the Connector application's Product Category export.";
                response.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }
            if (success)
            {
                // Trees, records and configs are attached only when both queries completed. A
                // partial read returns none of them.
                response.categoryTreeRecords = returnCategoryTrees.Values.ToArray();
                response.dataRecords = esRecords.ToArray();
                response.configs = responseConfigs;
                response.resultStatus = WebResultConstants.RESULT_SUCCESS;
                response.message = "Data successfully obtained.";
            }
            return response;
        }
        public override ESDocumentImage getCategoryImages()
        {
            // No images are read. A success status with an empty array tells the caller there is
            // nothing to export, rather than reporting an error.
            return new ESDocumentImage(WebResultConstants.RESULT_SUCCESS, "No category image data is set to return from the adaptor.", new ESDRecordImage[0], null);
        }
        public override ESDocumentImage getCategoryTreeImages()
        {
            // No images are read. A success status with an empty array tells the caller there is
            // nothing to export.
            return new ESDocumentImage(WebResultConstants.RESULT_SUCCESS, "No category tree image data is set to return from the adaptor.", new ESDRecordImage[0], null);
        }
    }
}
