/*
 * Reads product categories, product kits and stock levels from the Welbedex WMS9 SQL Server
 * database and turns each result set into an Ecommerce Standards document. Each public method
 * follows the same pattern. It starts from an unknown-error response, looks up its data mapping in
 * adaptorDataMappingList, opens a connection built from the adaptor's DataSource properties, reads
 * rows through the mapping's field aliases, and only replaces the error response when the whole
 * read finishes. Categories are not read directly: they are rebuilt from a per-product category
 * path. Stock can be read for all products or for one product through a parameterised query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Data.SqlClient;
using System.Windows.Forms;
using ConnectorLibrary;
using EcommerceStandardsDocuments;

namespace AdaptorWelbedexWMS9
{
    public partial class AdaptorWelbedexWMS9 : Adaptor
    {
        /// <summary>
        /// Rebuilds a category hierarchy from the "categoryproduct" mapping, where each row gives a
        /// product ID and a dash-separated category path. Each product is linked only to the last
        /// category in its path.
        /// </summary>
        public override ESDocumentCategory getCategories()
        {
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get categories in WelbedexWMS9 Adaptor.", "", MessageLogEvent.DEBUG);
            // This default response is returned unless a later branch replaces its status and
            // message. Success is only set at the end, when getData is true.
            ESDocumentCategory response = new ESDocumentCategory(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain Categories from the accounting/ERP system. Please inform us of this issue.", new ESDRecordCategory[0], null);

            List<ESDRecordCategory> dataRecords = new List<ESDRecordCategory>();
            bool getData = false;
            Dictionary<string, string> drConfigs = new Dictionary<string, string>();

            // Categories are keyed by their sanitised ID across all rows, so the same segment text
            // in two different paths maps to one shared record.
            Dictionary<string, ESDRecordCategory> categoriesFound = new Dictionary<string, ESDRecordCategory>();
            // Keyed by the upper-cased tree ID, so tree IDs that differ only in letter case
            // produce a single tree record.
            Dictionary<string, ESDRecordCategoryTree> categoryTreesFound = new Dictionary<string, ESDRecordCategoryTree>();
            ESDRecordCategoryTree newTree = null;

            // Maps the ID of the deepest category in a path to the product IDs that end there.
            // Every occurrence is appended, so repeated rows give repeated IDs.
            Dictionary<string, List<string>> categoriesAndProducts = new Dictionary<string, List<string>>();
            
            // Starts the comma-separated list of tree fields that is put in the response configs.
            // Optional tree fields are appended after the rows are read.
            string dataFieldsCategoryTree = "keyCategoryTreeID";

            AdaptorDataMapping aDataMap = null;
            if (adaptorDataMappingList.ContainsKey("categoryproduct"))
            {
                aDataMap = adaptorDataMappingList["categoryproduct"];
            }

            // A missing mapping and an empty built query both fall through to the
            // incorrect-configuration response.
            if (aDataMap != null && aDataMap.builtDataQuery.Length > 0)
            {
                try
                {
                    SqlConnectionStringBuilder sqlConnectionBuilder = new SqlConnectionStringBuilder();
                    sqlConnectionBuilder.DataSource = properties.getAdaptorProperty("DataSourceURI");
                    sqlConnectionBuilder.InitialCatalog = properties.getAdaptorProperty("DataSourceSchema");
                    sqlConnectionBuilder.UserID = properties.getAdaptorProperty("DataSourceUserID");
                    sqlConnectionBuilder.Password = properties.getAdaptorProperty("DataSourcePassword");

                    SqlConnection connection = new SqlConnection(sqlConnectionBuilder.ConnectionString);
                    connection.Open();
                    
                    SqlCommand sqlCommand = new SqlCommand(aDataMap.builtDataQuery, connection);
                    try
                    {
                        // If reading or processing fails part way, the catch below keeps the error
                        // status, and any categories already collected are discarded.
                        SqlDataReader sqlDataReader = sqlCommand.ExecuteReader();
                        while (sqlDataReader.Read())
                        {
                            //COMPULSORY product ID link for uploading/creating category tree + assign products to categories

                            if (aDataMap.exportFieldMap.ContainsKey("keyProductID") && aDataMap.exportFieldMap.ContainsKey("categoryPath"))
                            {
                                // Errors on a single row are swallowed by the empty catch below,
                                // so the row is skipped silently and the export carries on. A
                                // missing alias column is one such error.
                                try
                                {
                                    string categoryPath = sqlDataReader[aDataMap.getDataMappingFieldAlias("categoryPath")].ToString().Trim();
                                    string productID = sqlDataReader[aDataMap.getDataMappingFieldAlias("keyProductID")].ToString().Trim();

                                    // Rows with a blank path or a blank product ID add neither
                                    // categories nor product links.
                                    if (!String.IsNullOrWhiteSpace(categoryPath) && !String.IsNullOrWhiteSpace(productID))
                                    {
                                        // Example: "Beds-Single Beds" splits into "Beds" and
                                        // "Single Beds". Segments are not trimmed before the
                                        // character replacement below.
                                        string[] categories = categoryPath.Split('-');
                                        // Top-level categories get "1" as their parent. "1" is the
                                        // reserved ID that is removed from the output after all
                                        // rows are read.
                                        string parentCategory = "1";
                                        string currentCategoryID = "";

                                        //loop through and check all the category IDs for the rest of the categories in the path
                                        ESDRecordCategory foundCategory = null;
                                        for (int i = 0; i < categories.Length; i++)
                                        {
                                            // Empty segments, for example from "Beds--Single", are
                                            // skipped without changing parentCategory, so the next
                                            // segment attaches to the last real one.
                                            if (!String.IsNullOrWhiteSpace(categories[i].Trim()))
                                            {
                                                // Each listed character and each space becomes '-',
                                                // and the result is then trimmed. For example,
                                                // "Single Beds" becomes "Single-Beds", and " Single
                                                // Beds" (after splitting "Beds - Single Beds")
                                                // becomes "-Single-Beds" because the leading space
                                                // is replaced before Trim runs.
                                                currentCategoryID = Regex.Replace(categories[i], @"[\[\]#%&*{}\\:<>?/+,.| ]", "-").Trim();

                                                if (!categoriesFound.ContainsKey(currentCategoryID))
                                                {
                                                    foundCategory = new ESDRecordCategory();
                                                    foundCategory.keyCategoryID = currentCategoryID;
                                                    foundCategory.categoryCode = currentCategoryID;
                                                    // The parent is fixed when the category is first
                                                    // seen. A later row that reaches the same ID through
                                                    // a different path does not change it.
                                                    foundCategory.keyCategoryParentID = parentCategory;

                                                    categoriesFound.Add(currentCategoryID, foundCategory);

                                                    // The tree ID, and any tree record, comes only from
                                                    // the row that first creates the category.
                                                    if (aDataMap.exportFieldMap.ContainsKey("keyCategoryTreeID"))
                                                    {
                                                        foundCategory.keyCategoryTreeID = sqlDataReader[aDataMap.getDataMappingFieldAlias("keyCategoryTreeID")].ToString().Trim();

                                                        // A tree record is built only for a non-blank tree
                                                        // ID not seen before, compared case-insensitively.
                                                        if (!String.IsNullOrWhiteSpace(foundCategory.keyCategoryTreeID) && !categoryTreesFound.ContainsKey(foundCategory.keyCategoryTreeID.ToUpper()))
                                                        {
                                                            newTree = new ESDRecordCategoryTree();
                                                            newTree.keyCategoryTreeID = foundCategory.keyCategoryTreeID;

                                                            if (aDataMap.exportFieldMap.ContainsKey("categoryTreeCode"))
                                                            {
                                                                newTree.categoryTreeCode = sqlDataReader[aDataMap.getDataMappingFieldAlias("categoryTreeCode")].ToString().Trim();
                                                            }
                                                            if (aDataMap.exportFieldMap.ContainsKey("categoryTreeName"))
                                                            {
                                                                newTree.name = sqlDataReader[aDataMap.getDataMappingFieldAlias("categoryTreeName")].ToString().Trim();
                                                            }
                                                            if (aDataMap.exportFieldMap.ContainsKey("categoryTreeDescription"))
                                                            {
                                                                newTree.description = sqlDataReader[aDataMap.getDataMappingFieldAlias("categoryTreeDescription")].ToString().Trim();
                                                            }
                                                            if (aDataMap.exportFieldMap.ContainsKey("categoryTreeOrdering"))
                                                            {
                                                                // An ordering value that cannot be converted, such
                                                                // as DBNull or non-numeric text, is ignored, and the
                                                                // tree keeps its default ordering.
                                                                try
                                                                {
                                                                    newTree.ordering = Convert.ToInt32(sqlDataReader[aDataMap.getDataMappingFieldAlias("categoryTreeOrdering")]);
                                                                }
                                                                catch (Exception) { }
                                                            }
                                                            categoryTreesFound[foundCategory.keyCategoryTreeID.ToUpper()] = newTree;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // The category already exists, so only its name is
                                                    // refreshed below. The last row processed decides
                                                    // the name.
                                                    foundCategory = categoriesFound[currentCategoryID];
                                                }
                                                // The display name is the raw segment, unsanitised
                                                // and untrimmed, so the name can differ from the ID.
                                                // For example, the ID is "Single-Beds" while the
                                                // name is "Single Beds".
                                                foundCategory.name = categories[i];
                                                // The current ID becomes the parent of the next
                                                // segment in the same path.
                                                parentCategory = currentCategoryID;
                                            }
                                        }

                                        //link category found i.e. the last category in the list to the product ID
                                        if (foundCategory != null)
                                        {
                                            // foundCategory holds the last non-blank segment of
                                            // this path. It is only null when every segment was
                                            // blank.
                                            if (categoriesAndProducts.ContainsKey(foundCategory.keyCategoryID))
                                            {
                                                categoriesAndProducts[foundCategory.keyCategoryID].Add(productID);
                                            }
                                            else
                                            {
                                                categoriesAndProducts.Add(foundCategory.keyCategoryID, new List<string>(new string[] { productID }));
                                            }
                                        }
                                    }
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }

                        //jump out category ID 1 so we don't export the Welbedex WMS9's system default category
                        if (categoriesFound.ContainsKey("1"))
                        {
                            // Removing "1" leaves top-level categories pointing to a parent that
                            // is not exported. Any products whose path resolved to "1" are
                            // reported in the log rather than exported.
                            categoriesFound.Remove("1");

                            List<string> productIDs;
                            if (categoriesAndProducts.TryGetValue("1", out productIDs))
                            {
                                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Skipping exporting category with the Key Category ID of 1. This ID is reserved, please set a different ID for products assign to category \"1\".", "Product Key IDs: " + String.Join(",",productIDs.ToArray()), MessageLogEvent.ERROR);
                            }
                        }
                        
                        // Taken after "1" is removed, so the reserved category and its product
                        // links never reach the output.
                        dataRecords = categoriesFound.Values.ToList();
                        //ASSIGN PRODUCTS TO THE LAST CATEGORY IN THE PATH
                        foreach (ESDRecordCategory category in dataRecords)
                        {
                            List<string> productIDs;
                            if (categoriesAndProducts.TryGetValue(category.keyCategoryID, out productIDs))
                            {
                                // A category that is only an intermediate level of every path it
                                // appears in gets no product IDs.
                                category.keyProductIDs = productIDs.ToArray();
                            }
                        }


                        //FLOCK the tree data fields
                        if (aDataMap.exportFieldMap.ContainsKey("categoryTreeCode"))
                        {
                            // These additions mirror the optional tree columns read per row. The
                            // config names use the tree record's own property names (name,
                            // description, ordering), not the mapping keys.
                            dataFieldsCategoryTree += ",categoryTreeCode";
                        }
                        if (aDataMap.exportFieldMap.ContainsKey("categoryTreeName"))
                        {
                            dataFieldsCategoryTree += ",name";
                        }
                        if (aDataMap.exportFieldMap.ContainsKey("categoryTreeDescription"))
                        {
                            dataFieldsCategoryTree += ",description";
                        }
                        if (aDataMap.exportFieldMap.ContainsKey("categoryTreeOrdering"))
                        {
                            dataFieldsCategoryTree += ",ordering";
                        }
                        drConfigs.Add("dataFieldsCategoryTree", dataFieldsCategoryTree);

                        // Lists the category fields that are set on every exported category
                        // record. keyProductIDs is assigned above but is not named in this list.
                        drConfigs.Add("dataFields", "keyCategoryID,categoryCode,keyCategoryParentID,name");

                        // Set only after all rows were read without an exception escaping. It is
                        // the sole switch that turns the response into a success.
                        getData = true;

                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Category data obtained from WelbedexWMS9 Adaptor data source.", aDataMap.builtDataQuery, MessageLogEvent.DEBUG);
                    }
                    catch (Exception ex)
                    {
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain Categories data from WelbedexWMS9 Adaptor data source.", ex.Message + " query: " + aDataMap.builtDataQuery, MessageLogEvent.ERROR);

                        response.message = "An error occurred whilst trying to obtain Product Category data from Welbedex Warehouse Management System. Either Welbedex Warehouse Management System's data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting/ERP system and lastly inform us of the issue if it still occurs.";
                        response.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }

                    // Only reached when opening and querying did not throw past the inner catch.
                    // Errors from Open itself jump to the outer catch.
                    connection.Close();
                }
                catch (Exception ex)
                {
                    // The outer catch handles failures while building, opening or closing the
                    // connection. It reports a connection problem instead of a processing problem.
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to Welbedex Warehouse Management System datasource or close its connection.", ex.Message, MessageLogEvent.ERROR);

                    response.message = "The Sales Representatives could not be retrived from Welbedex Warehouse Management System due to Connector application being unable to connect to Welbedex Warehouse Management System. Please review the credentials of Welbedex Warehouse Management System within the Connector application.";
                    response.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }
            }
            else
            {
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Export query was not generated.", "The generated export query was empty.", MessageLogEvent.ERROR);

                response.message = "The Product Categories could not be retrives from Welbedex Warehouse Management System due to the Product Category Export not being configured correctly. Please review the Connector application's Product Category export.";
                response.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            if (getData)
            {
                response.dataRecords = dataRecords.ToArray();
                response.configs = drConfigs;
                response.resultStatus = WebResultConstants.RESULT_SUCCESS;
                response.message = "Data successfully obtained.";
            }

            return response;
        }

        /// <summary>
        /// Returns success with no records, so callers receive an empty image set rather than an
        /// error.
        /// </summary>
        public override ESDocumentImage getCategoryImages()
        {
            return new ESDocumentImage(WebResultConstants.RESULT_SUCCESS, "No category image data is set to return from the adaptor.", new ESDRecordImage[] { }, null);
        }

        /// <summary>
        /// Same as getCategoryImages, but for category tree images: a success result with no
        /// records.
        /// </summary>
        public override ESDocumentImage getCategoryTreeImages()
        {
            return new ESDocumentImage(WebResultConstants.RESULT_SUCCESS, "No category tree image data is set to return from the adaptor.", new ESDRecordImage[] { }, null);
        }

        /// <summary>
        /// Returns an empty, successful flag mapping document with an empty configs dictionary
        /// rather than null.
        /// </summary>
        public override ESDocumentFlag getProductFlagMappings()
        {
            return new ESDocumentFlag(WebResultConstants.RESULT_SUCCESS, "No data is set to return from the connector.", new ESDRecordFlagMapping[] { }, new Dictionary<string, string>());
        }
        
        /// <summary>
        /// Reads kit-to-component links from the "productkit" mapping. Each row becomes one
        /// component record with a quantity and optional ordering.
        /// </summary>
        public override ESDocumentKit getProductKits()
        {
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get Product Kit Components in WelbedexWMS9 Adaptor.", "", MessageLogEvent.DEBUG);
            // Stays the result unless a branch below overwrites the status, or the read completes
            // and sets success.
            ESDocumentKit response = new ESDocumentKit(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain Product Kit Components from the accounting/ERP system. Please inform us of this issue.", new ESDRecordKitComponent[0], null);

            List<ESDRecordKitComponent> dataRecords = new List<ESDRecordKitComponent>();
            ESDRecordKitComponent dr = null;
            bool getData = false;
            Dictionary<string, string> dataConfigs = new Dictionary<string, string>();

            AdaptorDataMapping aDataMap = null;
            if (adaptorDataMappingList.ContainsKey("productkit"))
            {
                aDataMap = adaptorDataMappingList["productkit"];
            }

            if (aDataMap != null && aDataMap.builtDataQuery.Length > 0)
            {
                // The three compulsory fields are checked once before connecting. A mapping
                // without them never touches the database.
                if (aDataMap.exportFieldMap.ContainsKey("keyKitProductID") && aDataMap.exportFieldMap.ContainsKey("keyComponentProductID") && aDataMap.exportFieldMap.ContainsKey("quantity"))
                {
                    try
                    {
                        SqlConnectionStringBuilder sqlConnectionBuilder = new SqlConnectionStringBuilder();
                        sqlConnectionBuilder.DataSource = properties.getAdaptorProperty("DataSourceURI");
                        sqlConnectionBuilder.InitialCatalog = properties.getAdaptorProperty("DataSourceSchema");
                        sqlConnectionBuilder.UserID = properties.getAdaptorProperty("DataSourceUserID");
                        sqlConnectionBuilder.Password = properties.getAdaptorProperty("DataSourcePassword");

                        SqlConnection connection = new SqlConnection(sqlConnectionBuilder.ConnectionString);
                        connection.Open();

                        SqlCommand sqlCommand = new SqlCommand(aDataMap.builtDataQuery, connection);
                        try
                        {
                            // Unlike the category export, there is no per-row catch here. For
                            // example, a null quantity makes Convert.ToDecimal throw, which fails
                            // the whole kit export and discards every row already read.
                            SqlDataReader sqlDataReader = sqlCommand.ExecuteReader();
                            while (sqlDataReader.Read())
                            {
                                //COMPULSORY product ID and quantity link for kit components
                                dr = new ESDRecordKitComponent();
                                dr.keyKitProductID = sqlDataReader[aDataMap.getDataMappingFieldAlias("keyKitProductID")].ToString().Trim();
                                dr.keyComponentProductID = sqlDataReader[aDataMap.getDataMappingFieldAlias("keyComponentProductID")].ToString().Trim();
                                // The value is converted from whatever numeric or text type the
                                // column holds. Text must parse as a decimal.
                                dr.quantity = Convert.ToDecimal(sqlDataReader[aDataMap.getDataMappingFieldAlias("quantity")]);

                                if (aDataMap.exportFieldMap.ContainsKey("ordering"))
                                {
                                    // Ordering is read only if mapped. A value that cannot be
                                    // converted fails the export in the same way as a bad
                                    // quantity.
                                    dr.ordering = Convert.ToInt32(sqlDataReader[aDataMap.getDataMappingFieldAlias("ordering")]);
                                }

                                dataRecords.Add(dr);
                            }

                            // The data fields config is derived from the mapping's configured
                            // export fields, so it lists exactly what the mapping declares.
                            dataConfigs.Add("dataFields", generateColumnList(aDataMap.exportFieldMap));

                            getData = true;

                            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Product Kit data obtained from WelbedexWMS9 Adaptor data source.", aDataMap.builtDataQuery, MessageLogEvent.DEBUG);
                        }
                        catch (Exception ex)
                        {
                            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain Product Kit data from WelbedexWMS9 Adaptor data source.", ex.Message, MessageLogEvent.ERROR);

                            response.message = "An error occurred whilst trying to obtain Product Kit data from Welbedex Warehouse Management System. Either Welbedex Warehouse Management System's data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting/ERP system and lastly inform us of the issue if it still occurs.";
                            response.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        }

                        connection.Close();
                    }
                    catch (Exception ex)
                    {
                        // Handles failures to build, open or close the connection, as opposed to
                        // errors raised while reading rows.
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to accounting system datasource or close its connection.", ex.Message, MessageLogEvent.ERROR);

                        response.message = "The Product Kits could not be retrived from Welbedex Warehouse Management System due to Connector application being unable to connect to Welbedex Warehouse Management System. Please review the credentials of the accounting/ERP system within the Connector application.";
                        response.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                    }
                }
                else
                {
                    // The logged field names differ from the mapping keys that are actually
                    // checked (keyKitProductID, keyComponentProductID, quantity).
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "The Product Kits export does not have the mandatory fields configured.", "Fields Required: kitAccountingProductID, componentAccountingProductID and quantity", MessageLogEvent.ERROR);

                    response.message = "The Product Kits export does not have the mandatory fields configured. These are kitAccountingProductID, componentAccountingProductID and quantity";
                    response.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                }
            }
            else
            {
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Export query was not generated.", "The generated export query was empty.", MessageLogEvent.ERROR);

                response.message = "The Product Kits could not be retrives from Welbedex Warehouse Management System due to the Product Kits Export not being configured correctly. Please review the Connector application's Product Kits export.";
                response.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Any of the error branches above leaves getData false, so the error status and
            // message set there are returned unchanged.
            if (getData)
            {
                response.dataRecords = dataRecords.ToArray();
                response.configs = dataConfigs;
                response.resultStatus = WebResultConstants.RESULT_SUCCESS;
                response.message = "Data successfully obtained.";
            }

            return response;
        }

        /// <summary>
        /// Reads stock levels from the "productstock" mapping. When obtainALL is "Y" it returns
        /// every product. Any other value, including null, restricts the query to keyProductID and
        /// adds on-hand and on-order columns.
        /// </summary>
        public override ESDocumentStockQuantity getProductStockQuantities(string keyProductID, string obtainALL)
        {
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get Stock Levels in WelbedexWMS9 Adaptor.", "", MessageLogEvent.DEBUG);
            ESDocumentStockQuantity response = new ESDocumentStockQuantity(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain Stock Levels from the accounting/ERP system. Please inform us of this issue.", new ESDRecordStockQuantity[0], null);

            List<ESDRecordStockQuantity> dataRecords = new List<ESDRecordStockQuantity>();
            ESDRecordStockQuantity dr = null;
            bool getData = false;
            Dictionary<string, string> dataConfigs = new Dictionary<string, string>();
            // Stays empty when there is no "productstock" mapping, which sends the method to the
            // incorrect-configuration branch.
            string sqlQuery = "";

            AdaptorDataMapping aDataMap = null;
            // True means the configured query is run as is. False means the single-product query
            // with the extra stock columns and a bound parameter is used.
            bool checkFields = true;

            // A null ID is turned into an empty string, so the parameter below always has a string
            // value. For an all-products request it is unused.
            if (keyProductID == null) keyProductID = "";

            if (adaptorDataMappingList.ContainsKey("productstock"))
            {
                aDataMap = adaptorDataMappingList["productstock"];
                sqlQuery = aDataMap.builtDataQuery;
                checkFields = true;

                // The mapping must contain a keyProductID entry, because it is indexed directly.
                // Its first column name is used in the single-product filter.
                string newFieldName = aDataMap.exportFieldMap["keyProductID"][0];

                if (obtainALL == "Y")
                {
                    aDataMap = adaptorDataMappingList["productstock"];
                    // The placeholder is removed, so the configured query runs without any
                    // per-product filter.
                    sqlQuery = aDataMap.builtDataQuery.Replace("{individualProductStockWhereClause}", "");
                    checkFields = true;
                }
                else
                {
                    // Rebuilds the query around the select list. For example, with fields "SELECT
                    // P.ID AS keyProductID" and query "SELECT P.ID AS keyProductID FROM T",
                    // Substring skips the fields plus one separator character and yields "FROM T".
                    // The two extra stock columns are inserted in between.
                    sqlQuery = aDataMap.builtDataQueryFields;
                    sqlQuery += ", BST_BaseStock.BST_QtyOnHand, BST_BaseStock.BST_QtyOnOrder ";
                    sqlQuery += aDataMap.builtDataQuery.Substring(aDataMap.builtDataQueryFields.Length + 1);

                    // The filter goes where the placeholder is, if the where clause has one.
                    // Otherwise it is appended as a new WHERE or as an extra AND condition.
                    if (aDataMap.builtDataQueryWhereClause.Contains("{individualProductStockWhereClause}"))
                    {
                        // The product ID is bound as a parameter rather than concatenated, so its
                        // value never becomes part of the SQL text.
                        sqlQuery = sqlQuery.Replace("{individualProductStockWhereClause}", " AND (" + newFieldName + "=@keyProductID)");
                    }
                    else
                    {
                        if (string.IsNullOrWhiteSpace(aDataMap.builtDataQueryWhereClause))
                        {
                            sqlQuery += " WHERE " + newFieldName + "=@keyProductID";
                        }
                        else
                        {
                            sqlQuery += " AND (" + newFieldName + "=@keyProductID)";
                        }
                    }
                    checkFields = false;
                }
            }

            if (sqlQuery.Length > 0)
            {
                try
                {
                    SqlConnectionStringBuilder sqlConnectionBuilder = new SqlConnectionStringBuilder();
                    sqlConnectionBuilder.DataSource = properties.getAdaptorProperty("DataSourceURI");
                    sqlConnectionBuilder.InitialCatalog = properties.getAdaptorProperty("DataSourceSchema");
                    sqlConnectionBuilder.UserID = properties.getAdaptorProperty("DataSourceUserID");
                    sqlConnectionBuilder.Password = properties.getAdaptorProperty("DataSourcePassword");

                    SqlConnection connection = new SqlConnection(sqlConnectionBuilder.ConnectionString);
                    connection.Open();
                    
                    try
                    {
                        SqlCommand sqlCommand = new SqlCommand(sqlQuery, connection);
                        if (!checkFields)
                        {
                            // The parameter is only added for the single-product query, since only
                            // that query text refers to @keyProductID.
                            sqlCommand.Parameters.AddWithValue("@keyProductID", keyProductID);
                        }
                        SqlDataReader sqlDataReader = sqlCommand.ExecuteReader();
                        while (sqlDataReader.Read())
                        {
                            //COMPULSORY product ID link for updating stock levels (the link used by category export is the keyProductID)
                            dr = new ESDRecordStockQuantity();

                            // A row becomes a record only when keyProductID is mapped. Otherwise
                            // every row is dropped, yet the export still reports success with no
                            // records.
                            if (aDataMap.exportFieldMap.ContainsKey("keyProductID"))
                            {
                                dr.keyProductID = sqlDataReader[aDataMap.getDataMappingFieldAlias("keyProductID")].ToString().Trim();
                                
                                if (aDataMap.exportFieldMap.ContainsKey("qtyAvailable"))
                                {
                                    // Example: a configured available quantity of 12.5 is
                                    // converted to 12.5m. A null value throws, which fails the
                                    // whole stock export.
                                    dr.qtyAvailable = Convert.ToDecimal(sqlDataReader[aDataMap.getDataMappingFieldAlias("qtyAvailable")]);
                                }
                                
                                if (!checkFields)
                                {
                                    // These columns are read by their raw names, because the
                                    // single-product query adds them without aliases. The
                                    // quantities that are not read are fixed at zero.
                                    dr.qtyOnHand = Convert.ToDecimal(sqlDataReader["BST_QtyOnHand"]);
                                    dr.qtyReserved = 0;
                                    dr.qtyOrdered = Convert.ToDecimal(sqlDataReader["BST_QtyOnOrder"]);
                                    dr.qtyBackordered = 0;
                                    dr.qtyReserved = 0;
                                    dr.qtyConsigned = 0;
                                }

                                dataRecords.Add(dr);
                            }
                        }

                        // All-products mode reports the mapping's own columns. Single-product mode
                        // reports the fixed set of quantities filled in above.
                        if (checkFields)
                        {
                            dataConfigs.Add("dataFields", generateColumnList(aDataMap.exportFieldMap));
                        }
                        else
                        {
                            dataConfigs.Add("dataFields", "keyProductID,qtyAvailable,qtyOnHand,qtyOrdered,qtyBackordered,qtyReserved,qtyConsigned");
                        }

                        // Reached only when every row converted without error. Any conversion
                        // failure goes to the catch below and leaves the error status in place.
                        getData = true;

                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Stock Level data obtained from Welbedex Warehouse Management System data source.", sqlQuery, MessageLogEvent.DEBUG);
                    }
                    catch (Exception ex)
                    {
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain Stock Level data from Welbedex Warehouse Management System data source.", ex.Message + " query: " + sqlQuery, MessageLogEvent.ERROR);

                        response.message = "An error occurred whilst trying to obtain Stock Level data from Welbedex Warehouse Management System. Either Welbedex Warehouse Management System's data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting/ERP system and lastly inform us of the issue if it still occurs.";
                        response.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }

                    connection.Close();
                }
                catch (Exception ex)
                {
                    // Covers failures to build, open or close the connection, as distinct from
                    // errors while running the query or converting rows.
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to Welbedex Warehouse Management System datasource or close its connection.", ex.Message, MessageLogEvent.ERROR);

                    response.message = "The Stock Levels could not be retrived from Welbedex Warehouse Management System due to connector application being unable to connect to Welbedex Warehouse Management System. Please review the credentials of Welbedex Warehouse Management System within the Connector application.";
                    response.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }
            }
            else
            {
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Export query was not generated.", "The generated export query was empty.", MessageLogEvent.ERROR);

                response.message = "The Stock Levels could not be retrives from Welbedex Warehouse Management System due to the Stock Levels Export not being configured correctly. Please review the Connector application's Stock Levels export.";
                response.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Success replaces the default status and message only here, after a complete read.
            if (getData)
            {
                response.dataRecords = dataRecords.ToArray();
                response.configs = dataConfigs;
                response.resultStatus = WebResultConstants.RESULT_SUCCESS;
                response.message = "Data successfully obtained.";
            }

            return response;
        }
    }
}
