/*
 * Exports two kinds of data from ODBC data sources into standard documents: customer account
 * pricing and categories. Each method starts from a document marked as an unknown error, runs its
 * queries in a fixed order where earlier results feed later ones, and marks success only once the
 * final main query has been read completely. Pricing first runs an optional price group query that
 * groups account IDs by price group, then reads price rows. Categories runs an optional category
 * tree query and an optional category-to-product link query, then reads categories and attaches
 * each one's linked product IDs. Every field is read only when it is mapped in the export's
 * exportFieldMap, using the column alias from getDataMappingFieldAlias, and errors are turned into
 * a status and message rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;

using ConnectorLibrary;
using EcommerceStandardsDocuments;


namespace AdaptorGeneric1 {
    public partial class AdaptorDataSourceTypeODBC {
        /// <summary>
        /// Runs the optional price group query from pricingGroupsDataExport, then the main pricing
        /// query from dataExport. The returned document carries records, configs and price groups
        /// only when the main query is read to the end. Otherwise it carries just a failure status
        /// and a message.
        /// </summary>
        public static ESDocumentPrice getProductCustomerAccountPricing(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, AdaptorDataMapping pricingGroupsDataExport) {
            // Starts as an unknown error with message code 5 and no detail. Later steps overwrite
            // the message and status, and only a fully read main query sets the status to success.
            ESDocumentPrice r_document = new ESDocumentPrice(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Customer Account Pricing", 5, "", DATA_SOURCE_INTERNAL_NAME), null, null);
            List<ESDRecordPrice> r_data_records = new List<ESDRecordPrice>();
            ESDRecordPrice r_data_record = null;
            bool r_query_successful = false;
            Dictionary<string, string> r_data_configs = new Dictionary<string, string>();
            // Collects account IDs per price group while rows are read. It is copied into
            // r_prices_groups as arrays once reading finishes.
            Dictionary<string, List<string>> r_price_groups = new Dictionary<string, List<string>>();
            Dictionary<string, string[]> r_prices_groups = new Dictionary<string, string[]>();

            // Starts true so that the main query still runs when the price group query is not
            // configured and is skipped.
            bool price_group_query_successful = true;
            try {
                //extract price group data
                if ((pricingGroupsDataExport.adaptorDataSource != null) && (pricingGroupsDataExport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.ODBC) && pricingGroupsDataExport.exportFieldMap.ContainsKey("keyAccountID") && pricingGroupsDataExport.exportFieldMap.ContainsKey("keyPriceGroupID")) {
                    // Reached only when the price group source is ODBC and both keyAccountID and
                    // keyPriceGroupID are mapped. Otherwise this step is skipped without error and
                    // the document gets an empty price group map.
                    AdaptorDataSourceODBC accountPriceGroupADS = (AdaptorDataSourceODBC)pricingGroupsDataExport.adaptorDataSource;
                    OdbcConnection accountPriceGroupDBCON = new OdbcConnection(getODBCConnectionString(accountPriceGroupADS.dataSourceName, accountPriceGroupADS.dataSourceUserName, accountPriceGroupADS.dataSourceUserPassword));
                    OdbcCommand accountPriceGroupDBCMD = new OdbcCommand(pricingGroupsDataExport.builtDataQuery, accountPriceGroupDBCON);
                    // A failure to open the connection falls outside the inner try. It lands in
                    // the outer catch, which reports code 3 and an incorrect-configuration status,
                    // and the main query does not run.
                    accountPriceGroupDBCON.Open();
                    try {
                        OdbcDataReader accountPriceGroupDBReader = accountPriceGroupDBCMD.ExecuteReader();
                        while (accountPriceGroupDBReader.Read()) {
                            // Rows with a database null in either key column are skipped.
                            if (!accountPriceGroupDBReader[pricingGroupsDataExport.getDataMappingFieldAlias("keyPriceGroupID")].Equals(DBNull.Value) && !accountPriceGroupDBReader[pricingGroupsDataExport.getDataMappingFieldAlias("keyAccountID")].Equals(DBNull.Value)) {
                                string keyPriceGroupID = accountPriceGroupDBReader[pricingGroupsDataExport.getDataMappingFieldAlias("keyPriceGroupID")].ToString().Trim();
                                string keyAccountID = accountPriceGroupDBReader[pricingGroupsDataExport.getDataMappingFieldAlias("keyAccountID")].ToString().Trim();
                                // Rows whose group or account ID is blank after trimming are also
                                // skipped, so no group key or account entry is empty.
                                if (!string.IsNullOrWhiteSpace(keyPriceGroupID) && !string.IsNullOrWhiteSpace(keyAccountID)) {
                                    List<string> priceAccounts;
                                    // Groups rows by price group. For example, rows (G1,A1),
                                    // (G1,A2) and (G2,A1) give G1 → [A1, A2] and G2 → [A1]. A
                                    // repeated pair adds the account twice.
                                    if (r_price_groups.TryGetValue(keyPriceGroupID, out priceAccounts)) {
                                        priceAccounts.Add(keyAccountID);
                                    }
                                    else {
                                        r_price_groups.Add(keyPriceGroupID, new List<string> { keyAccountID });
                                    }
                                }
                            }
                        }
                        accountPriceGroupDBReader.Close();
                        // Runs only after every row has been read. If reading fails partway,
                        // nothing is copied and the map attached to the document stays empty.
                        foreach (KeyValuePair<string, List<string>> kv in r_price_groups) {
                            r_prices_groups.Add(kv.Key, kv.Value.ToArray());
                        }
                    }
                    catch (Exception xe) {
                        // A query or read failure is reported with code 4 and the exception text.
                        // Clearing the flag then stops the main pricing query.
                        r_document.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Customer Account Pricing", 4, xe.Message, DATA_SOURCE_INTERNAL_NAME);
                        r_document.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        price_group_query_successful = false;
                    }
                    // Reached after both the success path and the inner catch, because the inner
                    // catch does not rethrow.
                    accountPriceGroupDBCON.Close();
                }

                //extract products data
                if (price_group_query_successful) {
                // Runs when the price group step succeeded or was skipped. A failure to cast the
                // data source or open the connection goes to the outer catch.
                AdaptorDataSourceODBC productCustomerPricingADS = (AdaptorDataSourceODBC)dataExport.adaptorDataSource;
                OdbcConnection productCustomerPricingDBCON = new OdbcConnection(getODBCConnectionString(productCustomerPricingADS.dataSourceName, productCustomerPricingADS.dataSourceUserName, productCustomerPricingADS.dataSourceUserPassword));
                OdbcCommand productCustomerPricingDBCMD = new OdbcCommand(dataExport.builtDataQuery, productCustomerPricingDBCON);
                productCustomerPricingDBCON.Open();
                try {
                    OdbcDataReader productCustomerPricingDBReader = productCustomerPricingDBCMD.ExecuteReader();
                    while (productCustomerPricingDBReader.Read()) {
                        // A record is created and added for every row, even when none of its
                        // mapped columns hold a value, so the output has one record per result
                        // row.
                        r_data_record = new ESDRecordPrice();
                        // Each field is read only when it is mapped and its column is not DBNull.
                        // Unmapped or null fields keep the record's default values. Text values
                        // are trimmed.
                        if (dataExport.exportFieldMap.ContainsKey("keyProductID") && !productCustomerPricingDBReader[dataExport.getDataMappingFieldAlias("keyProductID")].Equals(DBNull.Value)) {
                            r_data_record.keyProductID = productCustomerPricingDBReader[dataExport.getDataMappingFieldAlias("keyProductID")].ToString().Trim();
                        }
                        if (dataExport.exportFieldMap.ContainsKey("keyAccountID") && !productCustomerPricingDBReader[dataExport.getDataMappingFieldAlias("keyAccountID")].Equals(DBNull.Value)) {
                            r_data_record.keyAccountID = productCustomerPricingDBReader[dataExport.getDataMappingFieldAlias("keyAccountID")].ToString().Trim();
                        }
                        if (dataExport.exportFieldMap.ContainsKey("keyPriceGroupID") && !productCustomerPricingDBReader[dataExport.getDataMappingFieldAlias("keyPriceGroupID")].Equals(DBNull.Value)) {
                            r_data_record.keyPriceGroupID = productCustomerPricingDBReader[dataExport.getDataMappingFieldAlias("keyPriceGroupID")].ToString().Trim();
                        }
                        if (dataExport.exportFieldMap.ContainsKey("keySellUnitID") && !productCustomerPricingDBReader[dataExport.getDataMappingFieldAlias("keySellUnitID")].Equals(DBNull.Value)) {
                            r_data_record.keySellUnitID = productCustomerPricingDBReader[dataExport.getDataMappingFieldAlias("keySellUnitID")].ToString().Trim();
                        }
                        if (dataExport.exportFieldMap.ContainsKey("keyProductUnitID") && !productCustomerPricingDBReader[dataExport.getDataMappingFieldAlias("keyProductUnitID")].Equals(DBNull.Value)) {
                            r_data_record.keySellUnitID = productCustomerPricingDBReader[dataExport.getDataMappingFieldAlias("keyProductUnitID")].ToString().Trim();
                        }
                        if (dataExport.exportFieldMap.ContainsKey("referenceID") && !productCustomerPricingDBReader[dataExport.getDataMappingFieldAlias("referenceID")].Equals(DBNull.Value)) {
                            r_data_record.referenceID = productCustomerPricingDBReader[dataExport.getDataMappingFieldAlias("referenceID")].ToString().Trim();
                        }
                        if (dataExport.exportFieldMap.ContainsKey("referenceType") && !productCustomerPricingDBReader[dataExport.getDataMappingFieldAlias("referenceType")].Equals(DBNull.Value)) {
                            r_data_record.referenceType = productCustomerPricingDBReader[dataExport.getDataMappingFieldAlias("referenceType")].ToString().Trim();
                        }
                        if (dataExport.exportFieldMap.ContainsKey("price") && !productCustomerPricingDBReader[dataExport.getDataMappingFieldAlias("price")].Equals(DBNull.Value)) {
                            // Numbers that cannot be converted become zero instead of failing the
                            // export. For example, a column holding "abc" gives price 0, while a
                            // numeric 12.5 is kept as 12.5.
                            try { r_data_record.price = Convert.ToDecimal(productCustomerPricingDBReader[dataExport.getDataMappingFieldAlias("price")]); } catch (Exception) { r_data_record.price = Decimal.Zero; }
                        }
                        if (dataExport.exportFieldMap.ContainsKey("quantity") && !productCustomerPricingDBReader[dataExport.getDataMappingFieldAlias("quantity")].Equals(DBNull.Value)) {
                            // Same conversion rule as price: an unconvertible quantity becomes
                            // zero.
                            try { r_data_record.quantity = Convert.ToDecimal(productCustomerPricingDBReader[dataExport.getDataMappingFieldAlias("quantity")]); } catch (Exception) { r_data_record.quantity = Decimal.Zero; }
                        }
                        if (dataExport.exportFieldMap.ContainsKey("taxRate") && !productCustomerPricingDBReader[dataExport.getDataMappingFieldAlias("taxRate")].Equals(DBNull.Value)) {
                            // Same conversion rule again: an unconvertible tax rate becomes zero.
                            try { r_data_record.taxRate = Convert.ToDecimal(productCustomerPricingDBReader[dataExport.getDataMappingFieldAlias("taxRate")]); } catch (Exception) { r_data_record.taxRate = Decimal.Zero; }
                        }
                        r_data_records.Add(r_data_record);
                    }
                    // Records the mapped columns under "dataFields". This is set only once every
                    // row has been read.
                    r_data_configs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
                    // Set only after the whole result set has been read. An exception midway
                    // leaves it false, and the records read so far are discarded.
                    r_query_successful = true;
                    // Success message code 1, with the executed query text as the detail.
                    r_document.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Customer Account Pricing", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                }
                catch (Exception xe) {
                    // A failure while executing or reading the main query is reported with code 4
                    // and a data-source processing status.
                    r_document.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Customer Account Pricing", 4, xe.Message, DATA_SOURCE_INTERNAL_NAME);
                    r_document.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }
                // Reached after both the success path and the inner catch.
                productCustomerPricingDBCON.Close();
                }
            }
            catch (Exception xe) {
                // Catches errors outside the inner tries, such as building or opening connections
                // or casting a data source. They are reported with code 3 and an
                // incorrect-configuration status.
                r_document.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Customer Account Pricing", 3, xe.Message, DATA_SOURCE_INTERNAL_NAME);
                r_document.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }
            // When the main query did not finish, the document keeps only the status and message
            // set above, and no records, configs or price groups are attached.
            if (r_query_successful) {
                r_document.dataRecords = r_data_records.ToArray();
                r_document.configs = r_data_configs;
                r_document.resultStatus = WebResultConstants.RESULT_SUCCESS;
                // Attached even when empty, which happens when the price group step was skipped.
                r_document.priceGroups = r_prices_groups;

            }
            return r_document;
        }

        /// <summary>
        /// Runs the optional category tree query, then the optional category-to-product link query,
        /// then the main category query from categoryExport. The tree and link exports may be null,
        /// and those steps are then skipped.
        /// </summary>
        public static ESDocumentCategory getCategories(AdaptorGeneric1 adaptor, AdaptorDataMapping categoryExport, AdaptorDataMapping categoryProductExport, AdaptorDataMapping categoryTreeExport) {
            // Starts as an unknown error with message code 5. Only a fully read main category
            // query sets the status to success.
            ESDocumentCategory r_document = new ESDocumentCategory(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category", 5, "", DATA_SOURCE_INTERNAL_NAME), null, null);
            List<ESDRecordCategory> r_data_records = new List<ESDRecordCategory>();
            List<ESDRecordCategoryTree> r_data_records_category_tree = new List<ESDRecordCategoryTree>();
            ESDRecordCategory r_data_record = null;
            ESDRecordCategoryTree r_data_record_category_tree = null;
            bool r_query_successful = false;
            Dictionary<string, string> r_data_configs = new Dictionary<string, string>();
            // Maps each category ID to the product IDs linked to it. Filled by the link query and
            // read while the category records are built.
            Dictionary<string, List<string>> r_products_categories = new Dictionary<string, List<string>>();

            //extract category tree data
            bool r_query_successful_ct = true;
            // The r_query_successful_ct flag is shared by the tree and link steps. It starts true
            // so that skipped optional steps do not block the main query, and it is cleared by the
            // first failure.
            try {
                // The tree step requires a non-null export with an ODBC source and a mapped
                // keyCategoryTreeID. Otherwise it is skipped and no tree config is added.
                if ((categoryTreeExport != null) && (categoryTreeExport.adaptorDataSource != null) && (categoryTreeExport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.ODBC) && categoryTreeExport.exportFieldMap.ContainsKey("keyCategoryTreeID")) {
                    AdaptorDataSourceODBC categoryTreeADS = (AdaptorDataSourceODBC)categoryTreeExport.adaptorDataSource;
                    OdbcConnection categoryTreeDBCON = new OdbcConnection(getODBCConnectionString(categoryTreeADS.dataSourceName, categoryTreeADS.dataSourceUserName, categoryTreeADS.dataSourceUserPassword));
                    OdbcCommand categoryTreeDBCMD = new OdbcCommand(categoryTreeExport.builtDataQuery, categoryTreeDBCON);
                    categoryTreeDBCON.Open();
                    try {
                        OdbcDataReader categoriesTreeDBReader = categoryTreeDBCMD.ExecuteReader();
                        while (categoriesTreeDBReader.Read()) {
                            // Rows with a null tree ID are skipped. A blank tree ID is still kept,
                            // as an empty string after trimming.
                            if (!categoriesTreeDBReader[categoryTreeExport.getDataMappingFieldAlias("keyCategoryTreeID")].Equals(DBNull.Value)) {
                                r_data_record_category_tree = new ESDRecordCategoryTree();
                                r_data_record_category_tree.keyCategoryTreeID = categoriesTreeDBReader[categoryTreeExport.getDataMappingFieldAlias("keyCategoryTreeID")].ToString().Trim();
                                if (categoryTreeExport.exportFieldMap.ContainsKey("categoryTreeCode") && !categoriesTreeDBReader[categoryTreeExport.getDataMappingFieldAlias("categoryTreeCode")].Equals(DBNull.Value)) {
                                    r_data_record_category_tree.categoryTreeCode = categoriesTreeDBReader[categoryTreeExport.getDataMappingFieldAlias("categoryTreeCode")].ToString().Trim();
                                }
                                if (categoryTreeExport.exportFieldMap.ContainsKey("name") && !categoriesTreeDBReader[categoryTreeExport.getDataMappingFieldAlias("name")].Equals(DBNull.Value)) {
                                    r_data_record_category_tree.name = categoriesTreeDBReader[categoryTreeExport.getDataMappingFieldAlias("name")].ToString().Trim();
                                }
                                if (categoryTreeExport.exportFieldMap.ContainsKey("description") && !categoriesTreeDBReader[categoryTreeExport.getDataMappingFieldAlias("description")].Equals(DBNull.Value)) {
                                    r_data_record_category_tree.description = categoriesTreeDBReader[categoryTreeExport.getDataMappingFieldAlias("description")].ToString().Trim();
                                }
                                if (categoryTreeExport.exportFieldMap.ContainsKey("ordering") && !categoriesTreeDBReader[categoryTreeExport.getDataMappingFieldAlias("ordering")].Equals(DBNull.Value)) {
                                    // An ordering value that cannot be converted to an int is
                                    // ignored, and the record keeps its default ordering.
                                    try { r_data_record_category_tree.ordering = Convert.ToInt32(categoriesTreeDBReader[categoryTreeExport.getDataMappingFieldAlias("ordering")]); } catch { }
                                }
                                r_data_records_category_tree.Add(r_data_record_category_tree);
                            }
                        }
                        categoriesTreeDBReader.Close();
                        // Adds "dataFieldsCategoryTree" only when the tree query was read
                        // completely. The key is absent when this step is skipped.
                        r_data_configs.Add("dataFieldsCategoryTree", generateColumnList(categoryTreeExport.exportFieldMap));
                    }
                    catch (Exception xe) {
                        r_document.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category", 4, xe.Message, DATA_SOURCE_INTERNAL_NAME);
                        r_document.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        // Clearing the flag skips both the link query and the main category query.
                        r_query_successful_ct = false;
                    }
                    categoryTreeDBCON.Close();
                }

                // Runs only when the tree step succeeded or was skipped, the link export is
                // non-null and ODBC, and both keyCategoryID and keyProductID are mapped.
                if (r_query_successful_ct && (categoryProductExport != null) && (categoryProductExport.adaptorDataSource != null) && (categoryProductExport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.ODBC) && categoryProductExport.exportFieldMap.ContainsKey("keyCategoryID") && categoryProductExport.exportFieldMap.ContainsKey("keyProductID")) {
                    AdaptorDataSourceODBC categoryProductADS = (AdaptorDataSourceODBC)categoryProductExport.adaptorDataSource;
                    OdbcConnection categoryProductDBCON = new OdbcConnection(getODBCConnectionString(categoryProductADS.dataSourceName, categoryProductADS.dataSourceUserName, categoryProductADS.dataSourceUserPassword));
                    OdbcCommand categoryProductDBCMD = new OdbcCommand(categoryProductExport.builtDataQuery, categoryProductDBCON);
                    categoryProductDBCON.Open();
                    try {
                        OdbcDataReader categoriesProductDBReader = categoryProductDBCMD.ExecuteReader();
                        while (categoriesProductDBReader.Read()) {
                            // Rows with a null category or product ID are skipped.
                            if (!categoriesProductDBReader[categoryProductExport.getDataMappingFieldAlias("keyCategoryID")].Equals(DBNull.Value) && !categoriesProductDBReader[categoryProductExport.getDataMappingFieldAlias("keyProductID")].Equals(DBNull.Value)) {
                                string keyCategoryID = categoriesProductDBReader[categoryProductExport.getDataMappingFieldAlias("keyCategoryID")].ToString().Trim();
                                string keyProductID = categoriesProductDBReader[categoryProductExport.getDataMappingFieldAlias("keyProductID")].ToString().Trim();
                                // Blank IDs are skipped after trimming, so the map never has an
                                // empty key.
                                if (!string.IsNullOrWhiteSpace(keyCategoryID) && !string.IsNullOrWhiteSpace(keyProductID)) {
                                    List<string> categoryProducts;
                                    // Groups product IDs by category. For example, rows (C1,P1),
                                    // (C1,P2) and (C2,P3) give C1 → [P1, P2] and C2 → [P3].
                                    if (r_products_categories.TryGetValue(keyCategoryID, out categoryProducts)) {
                                        categoryProducts.Add(keyProductID);
                                    }
                                    else {
                                        r_products_categories.Add(keyCategoryID, new List<string> { keyProductID });
                                    }
                                }
                            }
                        }
                        categoriesProductDBReader.Close();
                    }
                    catch (Exception xe) {
                        r_document.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category", 4, xe.Message, DATA_SOURCE_INTERNAL_NAME);
                        r_document.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        // A failure here also stops the main category query. Links already
                        // collected are never used.
                        r_query_successful_ct = false;
                    }
                    categoryProductDBCON.Close();
                }

                if (r_query_successful_ct) {
                    // The main query runs only if neither optional step failed. A failure to cast
                    // or open goes to the outer catch with code 3.
                    AdaptorDataSourceODBC categoryADS = (AdaptorDataSourceODBC)categoryExport.adaptorDataSource;
                    OdbcConnection categoryDBCON = new OdbcConnection(getODBCConnectionString(categoryADS.dataSourceName, categoryADS.dataSourceUserName, categoryADS.dataSourceUserPassword));
                    OdbcCommand categoryDBCMD = new OdbcCommand(categoryExport.builtDataQuery, categoryDBCON);
                    categoryDBCON.Open();
                    try {
                        OdbcDataReader categoryDBReader = categoryDBCMD.ExecuteReader();
                        while (categoryDBReader.Read()) {
                            // Rows without a mapped, non-null keyCategoryID are skipped entirely,
                            // so every category record carries an ID, which may be empty after
                            // trimming.
                            if (categoryExport.exportFieldMap.ContainsKey("keyCategoryID") && !categoryDBReader[categoryExport.getDataMappingFieldAlias("keyCategoryID")].Equals(DBNull.Value)) {
                                r_data_record = new ESDRecordCategory();
                                if (categoryExport.exportFieldMap.ContainsKey("keyCategoryID") && !categoryDBReader[categoryExport.getDataMappingFieldAlias("keyCategoryID")].Equals(DBNull.Value)) {
                                    r_data_record.keyCategoryID = categoryDBReader[categoryExport.getDataMappingFieldAlias("keyCategoryID")].ToString().Trim();
                                }
                                if (categoryExport.exportFieldMap.ContainsKey("keyCategoryParentID") && !categoryDBReader[categoryExport.getDataMappingFieldAlias("keyCategoryParentID")].Equals(DBNull.Value)) {
                                    r_data_record.keyCategoryParentID = categoryDBReader[categoryExport.getDataMappingFieldAlias("keyCategoryParentID")].ToString().Trim();
                                }
                                if (categoryExport.exportFieldMap.ContainsKey("keyCategoryTreeID") && !categoryDBReader[categoryExport.getDataMappingFieldAlias("keyCategoryTreeID")].Equals(DBNull.Value)) {
                                    r_data_record.keyCategoryTreeID = categoryDBReader[categoryExport.getDataMappingFieldAlias("keyCategoryTreeID")].ToString().Trim();
                                }
                                if (categoryExport.exportFieldMap.ContainsKey("categoryCode") && !categoryDBReader[categoryExport.getDataMappingFieldAlias("categoryCode")].Equals(DBNull.Value)) {
                                    r_data_record.categoryCode = categoryDBReader[categoryExport.getDataMappingFieldAlias("categoryCode")].ToString().Trim();
                                }
                                if (categoryExport.exportFieldMap.ContainsKey("name") && !categoryDBReader[categoryExport.getDataMappingFieldAlias("name")].Equals(DBNull.Value)) {
                                    r_data_record.name = categoryDBReader[categoryExport.getDataMappingFieldAlias("name")].ToString().Trim();
                                }
                                if (categoryExport.exportFieldMap.ContainsKey("description1") && !categoryDBReader[categoryExport.getDataMappingFieldAlias("description1")].Equals(DBNull.Value)) {
                                    r_data_record.description1 = categoryDBReader[categoryExport.getDataMappingFieldAlias("description1")].ToString().Trim();
                                }
                                if (categoryExport.exportFieldMap.ContainsKey("description1") && !categoryDBReader[categoryExport.getDataMappingFieldAlias("description1")].Equals(DBNull.Value)) {
                                    r_data_record.description1 = categoryDBReader[categoryExport.getDataMappingFieldAlias("description1")].ToString().Trim();
                                }
                                if (categoryExport.exportFieldMap.ContainsKey("description2") && !categoryDBReader[categoryExport.getDataMappingFieldAlias("description2")].Equals(DBNull.Value)) {
                                    r_data_record.description2 = categoryDBReader[categoryExport.getDataMappingFieldAlias("description2")].ToString().Trim();
                                }
                                if (categoryExport.exportFieldMap.ContainsKey("description3") && !categoryDBReader[categoryExport.getDataMappingFieldAlias("description3")].Equals(DBNull.Value)) {
                                    r_data_record.description3 = categoryDBReader[categoryExport.getDataMappingFieldAlias("description3")].ToString().Trim();
                                }
                                if (categoryExport.exportFieldMap.ContainsKey("description4") && !categoryDBReader[categoryExport.getDataMappingFieldAlias("description4")].Equals(DBNull.Value)) {
                                    r_data_record.description4 = categoryDBReader[categoryExport.getDataMappingFieldAlias("description4")].ToString().Trim();
                                }
                                if (categoryExport.exportFieldMap.ContainsKey("metaDescription") && !categoryDBReader[categoryExport.getDataMappingFieldAlias("metaDescription")].Equals(DBNull.Value)) {
                                    r_data_record.metaDescription = categoryDBReader[categoryExport.getDataMappingFieldAlias("metaDescription")].ToString().Trim();
                                }
                                if (categoryExport.exportFieldMap.ContainsKey("metaKeywords") && !categoryDBReader[categoryExport.getDataMappingFieldAlias("metaKeywords")].Equals(DBNull.Value)) {
                                    r_data_record.metaKeywords = categoryDBReader[categoryExport.getDataMappingFieldAlias("metaKeywords")].ToString().Trim();
                                }
                                if (categoryExport.exportFieldMap.ContainsKey("metaTitle") && !categoryDBReader[categoryExport.getDataMappingFieldAlias("metaTitle")].Equals(DBNull.Value)) {
                                    r_data_record.metaTitle = categoryDBReader[categoryExport.getDataMappingFieldAlias("metaTitle")].ToString().Trim();
                                }
                                if (categoryExport.exportFieldMap.ContainsKey("ordering") && !categoryDBReader[categoryExport.getDataMappingFieldAlias("ordering")].Equals(DBNull.Value)) {
                                    try { r_data_record.ordering = Convert.ToInt32(categoryDBReader[categoryExport.getDataMappingFieldAlias("ordering")]); } catch { }
                                }
                                // Attaches the product IDs collected for this category. For
                                // example, C1 gets keyProductIDs [P1, P2]. Categories without
                                // links keep the default. Links whose category never appears in
                                // this query are dropped.
                                List<string> categoryProducts = null;
                                if (r_products_categories.TryGetValue(r_data_record.keyCategoryID, out categoryProducts)) {
                                    r_data_record.keyProductIDs = categoryProducts.ToArray();
                                }
                                // Only rows that passed the key check above become records.
                                r_data_records.Add(r_data_record);
                            }
                        }
                        // Adds the main field list under "dataFields", next to any tree field list
                        // added earlier.
                        r_data_configs.Add("dataFields", generateColumnList(categoryExport.exportFieldMap));
                        // Set only after every category row has been read. A failure midway leaves
                        // it false, and no data is attached.
                        r_query_successful = true;
                        // Success message code 1, with the category query text as the detail.
                        r_document.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category", 1, categoryExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                    }
                    catch (Exception xe) {
                        // A failure while executing or reading the category query is reported with
                        // code 4 and a processing status.
                        r_document.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category", 4, xe.Message, DATA_SOURCE_INTERNAL_NAME);
                        r_document.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }
                    categoryDBCON.Close();
                }
            }
            catch (Exception xe) {
                // Handles errors outside the inner tries, such as connection or cast failures in
                // any of the three steps. They are reported with code 3 and an
                // incorrect-configuration status.
                r_document.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category", 3, xe.Message, DATA_SOURCE_INTERNAL_NAME);
                r_document.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }
            // Tree records are attached only when the main query succeeds. They are an empty array
            // if the tree step was skipped.
            if (r_query_successful) {
                r_document.categoryTreeRecords = r_data_records_category_tree.ToArray();
                r_document.dataRecords = r_data_records.ToArray();
                r_document.configs = r_data_configs;
                r_document.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }
            return r_document;
        }
    }
}
