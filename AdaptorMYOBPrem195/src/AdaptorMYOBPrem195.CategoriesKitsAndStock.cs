/*
 * Reads product category assignments, kit components and stock levels from the ODBC data source
 * named by the adaptor's DataSourceName property, and wraps each set in an ecommerce standards
 * document holding a result status, a message, the records and a configs dictionary that lists the
 * exported fields. Each reader starts from a document preset to an unknown error. It then builds
 * or looks up a query, opens a connection, reads rows into records and sets a dataObtained flag.
 * That flag alone lets the final block swap in the records and a success status. Failures at the
 * configuration, connection and reading stages each leave their own error status and message.
 * getCategories turns dash-separated category paths into a chain of parent-linked categories with
 * optional category trees, while the image and flag methods return successful empty documents.
 */
using ConnectorLibrary;
using EcommerceStandardsDocuments;
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Linq;
using System.Text.RegularExpressions;

namespace AdaptorMYOBPrem195
{
    public partial class AdaptorMYOBPrem195 : Adaptor
    {
        #region Category Functions

        /// <summary>
        /// Builds categories from the "categoryproduct" mapping. Each row carries a category path
        /// and a product ID. Every non-blank dash-separated segment of the path becomes a category
        /// whose parent is the previous segment, and the first segment's parent is the root "1".
        /// The product is attached only to the last segment's category. For example, "Tools-Drills"
        /// for product P1 yields Tools (parent 1) and Drills (parent Tools), and P1 is listed under
        /// Drills.
        /// </summary>
        public override ESDocumentCategory getCategories()
        {
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get categories in " + CONNECTOR_INTERNAL_NAME + ".", "", MessageLogEvent.DEBUG);

            // The preset error result is what callers get unless a branch below replaces its
            // message and status or the success block replaces everything.
            ESDocumentCategory docResponse = new ESDocumentCategory(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain Categories from the accounting system. Please inform us of this issue.", new ESDRecordCategory[0], null);

            // Stays empty until all rows are read, then it is filled from categoryListCheck so
            // that each category appears once.
            List<ESDRecordCategory> categoryList = new List<ESDRecordCategory>();
            // Set only after every row is read and the configs are built. A read error part-way
            // through leaves it false, so any partial results are dropped.
            bool dataObtained = false;
            // Ends up with "dataFieldsCategoryTree" and "dataFields" keys, which name the record
            // properties the receiver should read.
            Dictionary<string, string> dataConfigs = new Dictionary<string, string>();

            // Keyed by the sanitised category ID, this dedupes categories across rows and paths.
            // The first row that creates an ID fixes its parent and tree ID.
            Dictionary<string, ESDRecordCategory> categoryListCheck = new Dictionary<string, ESDRecordCategory>();
            // Maps a category ID to the product IDs of rows whose path ends at that category. A
            // product repeated on several rows is added once per row.
            Dictionary<string, List<string>> catItemIDList = new Dictionary<string, List<string>>();

            // Set up Category Tree Dictionary
            Dictionary<string, ESDRecordCategoryTree> catTreeList = new Dictionary<string, ESDRecordCategoryTree>();
            // Reused for each new tree. A tree is stored only under the first ID that creates it.
            ESDRecordCategoryTree catTreeItem = null;

            // Comma-separated names of the tree record properties to export, with
            // keyCategoryTreeID always first. The optional names are appended after reading,
            // according to which tree fields the mapping has.
            string catTreeFieldList = "keyCategoryTreeID"; // The keyCategoryTreeID field is required, so add it in now. We need to set its index to 0.

            AdaptorDataMapping categoryData = null;

            // Without this mapping, categoryData stays null and the method ends in the
            // incorrect-configuration branch.
            if (adaptorDataMappingList.ContainsKey("categoryproduct"))
            {
                categoryData = adaptorDataMappingList["categoryproduct"];
            } 
            
            if (categoryData != null && categoryData.builtDataQuery.Length > 0)
            {
                try
                {
                    // The DSN comes from adaptor properties, and this connection string has no
                    // user or password parts.
                    string SQLConnectionString = "dsn=" + properties.getAdaptorProperty("DataSourceName") + ";SUPPRESS_WARNINGS=true;";

                    // The connection is opened inside the outer try, so a failure to open it is
                    // reported as a missing connection rather than as a data error.
                    OdbcConnection OdbcConnection = new OdbcConnection(SQLConnectionString);
                    OdbcCommand OdbcCommand = new OdbcCommand(categoryData.builtDataQuery, OdbcConnection);

                    OdbcConnection.Open();

                    try
                    {
                        // Any exception from the query or the row loop that escapes the per-row
                        // catch lands in the inner catch, which sets the data-processing status.
                        OdbcDataReader OdbcReader = OdbcCommand.ExecuteReader();

                        while (OdbcReader.Read())
                        {
                            // Checked on every row. If either field is unmapped, every row is
                            // skipped, yet the method still succeeds with no categories.
                            if (categoryData.exportFieldMap.ContainsKey("keyProductID") && categoryData.exportFieldMap.ContainsKey("categoryPath")) // These fields are required. No point in returning a record to the order engine without it.
                            {
                                try
                                {
                                    // getDataMappingFieldAlias gives the column name under which
                                    // the mapped field appears in the result set.
                                    string categoryString = OdbcReader[categoryData.getDataMappingFieldAlias("categoryPath")].ToString().Trim();

                                    string keyProductID = OdbcReader[categoryData.getDataMappingFieldAlias("keyProductID")].ToString().Trim();

                                    // Rows with a blank path or a blank product ID add nothing,
                                    // neither categories nor product links.
                                    if (!string.IsNullOrWhiteSpace(categoryString) && !string.IsNullOrWhiteSpace(keyProductID))
                                    {
                                        // Consecutive or trailing dashes produce blank segments.
                                        // These are skipped below without breaking the parent
                                        // chain, so "A--B" makes B a child of A.
                                        string[] catTreeArr = categoryString.Split(new char[] { '-' });
                                        // Root parent for the first segment. The same ID is
                                        // removed from the output below.
                                        string catParentID = "1";
                                        string catID = "";
                                        ESDRecordCategory catItem = null;

                                        // Loop through category tree and add in all categories
                                        for (int i = 0; i < catTreeArr.Length; i++)
                                        {
                                            if (!string.IsNullOrWhiteSpace(catTreeArr[i].Trim()))
                                            {
                                                // Each listed character, including a space, becomes
                                                // '_' before trimming. So "Tools - Power Drills"
                                                // splits into "Tools " and " Power Drills", which
                                                // give the IDs "Tools_" and "_Power_Drills", while
                                                // the names keep the raw text.
                                                catID = Regex.Replace(catTreeArr[i], @"[\[\]#%&*{}\\:<>?/+,.| ]", "_").Trim();
                                                // A repeated ID reuses the first record, so "A-X"
                                                // followed by "B-X" produces one X whose parent
                                                // stays A. Differently spelled segments that
                                                // sanitise alike, such as "A.B" and "A,B", also
                                                // merge.
                                                if (!categoryListCheck.ContainsKey(catID)) // Check if this version of the category has already been set
                                                {
                                                    // A category's code is always the same as its ID.
                                                    catItem = new ESDRecordCategory();
                                                    catItem.keyCategoryID = catID;
                                                    catItem.categoryCode = catItem.keyCategoryID;
                                                    catItem.keyCategoryParentID = catParentID;

                                                    categoryListCheck.Add(catID, catItem);

                                                    if (categoryData.exportFieldMap.ContainsKey("keyCategoryTreeID"))
                                                    {
                                                        catItem.keyCategoryTreeID = OdbcReader[categoryData.getDataMappingFieldAlias("keyCategoryTreeID")].ToString().Trim();
                                                    }

                                                    // The tree ID is read only when a category is first
                                                    // created. A tree record is built the first time a
                                                    // non-blank tree ID is seen, using this row's
                                                    // optional code, name, description and ordering.
                                                    if (categoryData.exportFieldMap.ContainsKey("keyCategoryTreeID"))
                                                    {
                                                        // ---------------------------------- Category Tree related -------------------------------
                                                        catItem.keyCategoryTreeID = OdbcReader[categoryData.getDataMappingFieldAlias("keyCategoryTreeID")].ToString().Trim();

                                                        // Set up category tree if one is set
                                                        if (!string.IsNullOrWhiteSpace(catItem.keyCategoryTreeID) && !catTreeList.ContainsKey(catItem.keyCategoryTreeID.ToUpper())) // Check if this category tree has been set yet
                                                        {
                                                            catTreeItem = new ESDRecordCategoryTree();
                                                            catTreeItem.keyCategoryTreeID = catItem.keyCategoryTreeID;

                                                            if (categoryData.exportFieldMap.ContainsKey("categoryTreeCode"))
                                                            {
                                                                catTreeItem.categoryTreeCode = OdbcReader[categoryData.getDataMappingFieldAlias("categoryTreeCode")].ToString().Trim();
                                                            }

                                                            if (categoryData.exportFieldMap.ContainsKey("categoryTreeName"))
                                                            {
                                                                catTreeItem.name = OdbcReader[categoryData.getDataMappingFieldAlias("categoryTreeName")].ToString().Trim();
                                                            }

                                                            if (categoryData.exportFieldMap.ContainsKey("categoryTreeDescription"))
                                                            {
                                                                catTreeItem.description = OdbcReader[categoryData.getDataMappingFieldAlias("categoryTreeDescription")].ToString().Trim();
                                                            }

                                                            if (categoryData.exportFieldMap.ContainsKey("categoryTreeOrdering"))
                                                            {
                                                                try
                                                                {
                                                                    // A value that fails conversion is ignored, and the
                                                                    // tree keeps its default ordering.
                                                                    catTreeItem.ordering = Convert.ToInt32(OdbcReader[categoryData.getDataMappingFieldAlias("categoryTreeOrdering")]);
                                                                }
                                                                catch (Exception) { }
                                                            }

                                                            // Keyed in upper case, so "Main" and "MAIN" share
                                                            // one tree, and the casing and fields of the first
                                                            // row that created it are kept.
                                                            catTreeList[catItem.keyCategoryTreeID.ToUpper()] = catTreeItem; // We use Upper Case in case the category tree ID changes its casing between categories
                                                        }
                                                    }
                                                    // ---------------------------------- End: Category Tree related -------------------------------
                                                }
                                                else
                                                {
                                                    // The existing category keeps its parent and tree
                                                    // ID, and only its name is refreshed below.
                                                    catItem = categoryListCheck[catID];
                                                }

                                                // The name is overwritten on every sighting, so the
                                                // last row's raw segment text, untrimmed, becomes
                                                // the name.
                                                catItem.name = catTreeArr[i];
                                                // The next non-blank segment becomes a child of this
                                                // one.
                                                catParentID = catID;
                                            }
                                        }

                                        // ---------------------------------- Category Product related -------------------------------
                                        if (catItem != null)
                                        {
                                            // catItem is the category of the last non-blank
                                            // segment. It is null only when every segment is
                                            // blank.
                                            if (catItemIDList.ContainsKey(catItem.keyCategoryID))
                                            {
                                                catItemIDList[catItem.keyCategoryID].Add(keyProductID);
                                            }
                                            else
                                            {
                                                catItemIDList.Add(catItem.keyCategoryID, new List<string>() { keyProductID });
                                            }
                                        }
                                        // ---------------------------------- End: Category Product related -------------------------------
                                    }
                                }
                                catch (Exception) { }
                            }
                        }

                        // Category ID of 1 is reserved for the root of the category tree, so don't export it
                        if (categoryListCheck.ContainsKey("1"))
                        {
                            // A segment that sanitises to "1" would clash with the root, so that
                            // category is dropped. Its children were given parent "1", so they
                            // appear directly under the root. For example, "1-Widgets" exports
                            // only Widgets, with parent 1.
                            categoryListCheck.Remove("1");

                            List<string> catItemIDConflict;
                            // Products linked to category "1" are not exported under any category.
                            // Their IDs are logged so the mapping can be corrected.
                            if (catItemIDList.TryGetValue("1", out catItemIDConflict))
                            {
                                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Skipping exporting category with the ID of 1. This ID is reserved, please set a different ID for products assign to category \"1\".", "Internal Item IDs: " + String.Join(",", catItemIDConflict.ToArray()), MessageLogEvent.ERROR);
                            }
                        }

                        categoryList = categoryListCheck.Values.ToList();

                        // ---------------------------------- Category Product related -------------------------------
                        foreach (ESDRecordCategory cItem in categoryList)
                        {
                            List<string> catItemIDs;
                            if (catItemIDList.TryGetValue(cItem.keyCategoryID, out catItemIDs))
                            {
                                // Categories that only appear as intermediate path segments have
                                // no entry here and keep their default keyProductIDs.
                                cItem.keyProductIDs = catItemIDs.ToArray();
                            }
                        }
                        // ---------------------------------- End Category Product related -------------------------------

                        // ---------------------------------- Category Tree related -------------------------------
                        if (categoryData.exportFieldMap.ContainsKey("categoryTreeCode"))
                        {
                            // Mapping field names are translated to tree record property names
                            // here. For example, categoryTreeName is exported as name and
                            // categoryTreeOrdering as ordering.
                            catTreeFieldList += ",categoryTreeCode";
                        }

                        if (categoryData.exportFieldMap.ContainsKey("categoryTreeName"))
                        {
                            catTreeFieldList += ",name";
                        }

                        if (categoryData.exportFieldMap.ContainsKey("categoryTreeDescription"))
                        {
                            catTreeFieldList += ",description";
                        }

                        if (categoryData.exportFieldMap.ContainsKey("categoryTreeOrdering"))
                        {
                            catTreeFieldList += ",ordering";
                        }

                        // This is added even when no tree fields are mapped, in which case it
                        // holds just "keyCategoryTreeID".
                        dataConfigs.Add("dataFieldsCategoryTree", catTreeFieldList);
                        // ---------------------------------- End: Category Tree related -------------------------------

                        dataConfigs.Add("dataFields", "keyCategoryID,keyCategoryParentID,categoryCode,name" + (categoryData.exportFieldMap.ContainsKey("keyCategoryTreeID") ? ",keyCategoryTreeID" : ""));

                        // Finally set DataObtained flag to true, allowing result from this function to contain the data obtained.
                        dataObtained = true;

                        // The debug message includes the executed query.
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Category data obtained from " + CONNECTOR_INTERNAL_NAME + " data source.", categoryData.builtDataQuery, MessageLogEvent.DEBUG);
                    }
                    catch (Exception ex)
                    {
                        // The query text is logged alongside the error message.
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain Categories data from " + CONNECTOR_INTERNAL_NAME + " data source.", ex.Message + " query: " + categoryData.builtDataQuery, MessageLogEvent.ERROR);

                        docResponse.message = "An error occurred whilst trying to obtain Product Category data from " + CONNECTOR_EXTERNAL_NAME + ". Either " + CONNECTOR_EXTERNAL_NAME + "'s data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.";
                        docResponse.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }
                    // Runs after both a successful read and a handled read error. If it throws,
                    // the outer catch overwrites the status, but when dataObtained is already true
                    // the success block below replaces that status again.
                    OdbcConnection.Close();
                }
                catch (Exception ex)
                {
                    // Also reached by an exception from Close, so the log and message mention both
                    // connecting and closing.
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to " + CONNECTOR_EXTERNAL_NAME + " datasource or close its connection.", ex.Message, MessageLogEvent.ERROR);

                    docResponse.message = "The Product Categories could not be retrived from " + CONNECTOR_EXTERNAL_NAME + " due to Accounting connector application being unable to connect to " + CONNECTOR_EXTERNAL_NAME + ". Please review the credentials of " + CONNECTOR_EXTERNAL_NAME + " within the Accounting Connector application.";
                    docResponse.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }
            }
            else
            {
                // Reached when the mapping is missing or its built query is empty.
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Export query was not generated.", "The generated export query was empty.", MessageLogEvent.ERROR);

                docResponse.message = "The Product Categories could not be retrives from " + CONNECTOR_EXTERNAL_NAME + " due to the Product Category Export not being configured correctly. Please review the Accounting Connector application's Product Category export.";
                docResponse.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // If dataObtained returns true, success, otherwise failure.
            if (dataObtained == true)
            {
                // ---------------------------------- Category Tree related -------------------------------
                docResponse.categoryTreeRecords = catTreeList.Values.ToArray(); /*  <-------- Add category Tree results  */
                // ---------------------------------- End: Category Tree related -------------------------------

                docResponse.dataRecords = categoryList.ToArray();
                // Replaces the null configs that the preset error document carried.
                docResponse.configs = dataConfigs;
                // Success overrides any status set by the outer catch, such as a failure on Close.
                docResponse.resultStatus = WebResultConstants.RESULT_SUCCESS;
                docResponse.message = "Data successfully obtained.";
            }

            // The caller inspects resultStatus to tell success from the error branches, because
            // every path returns a document.
            return docResponse;
        }

        /// <summary>
        /// Category images are not read from the data source.
        /// </summary>
        public override ESDocumentImage getCategoryImages()
        {
            // Return success, but no results.
            ESDocumentImage docResponse = new ESDocumentImage(WebResultConstants.RESULT_SUCCESS, "No category image data is set to return from the adaptor.", new ESDRecordImage[0], null);

            return docResponse;
        }

        /// <summary>
        /// Category tree images are not read from the data source.
        /// </summary>
        public override ESDocumentImage getCategoryTreeImages()
        {
            // Return success, but no results.
            ESDocumentImage docResponse = new ESDocumentImage(WebResultConstants.RESULT_SUCCESS, "No category tree image data is set to return from the adaptor.", new ESDRecordImage[0], null);

            return docResponse;
        }

        #endregion

        #region Flag functions

        /// <summary>
        /// Unlike the other empty results, this one carries an empty configs dictionary rather than
        /// null.
        /// </summary>
        public override ESDocumentFlag getProductFlagMappings()
        {
            // Return success, but no results.
            ESDocumentFlag docResponse = new ESDocumentFlag(WebResultConstants.RESULT_SUCCESS, "No data is set to return from the accounting connector.", new ESDRecordFlagMapping[0], new Dictionary<string, string>());

            return docResponse;
        }

        #endregion

        #region Product Kit Functions

        /// <summary>
        /// Reads kit components from the "productkit" mapping, one record per row. The three
        /// mandatory mapped fields are checked once, before connecting, and the optional ordering
        /// field is read when it is mapped.
        /// </summary>
        public override ESDocumentKit getProductKits()
        {
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get Product Kit Components in " + CONNECTOR_INTERNAL_NAME + ".", "", MessageLogEvent.DEBUG);

            // Preset to an unknown error. Later branches replace its message and status, or the
            // success block replaces its records.
            ESDocumentKit docResponse = new ESDocumentKit(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain Product Kit Components from the accounting system. Please inform us of this issue.", new ESDRecordKitComponent[0], null);

            List<ESDRecordKitComponent> kitCompList = new List<ESDRecordKitComponent>();
            ESDRecordKitComponent kitCompItem = null;
            // Becomes true only after every row is converted, so one bad row discards the whole
            // kit list.
            bool dataObtained = false;
            Dictionary<string, string> dataConfigs = new Dictionary<string, string>();

            AdaptorDataMapping kitData = null;

            if (adaptorDataMappingList.ContainsKey("productkit"))
            {
                kitData = adaptorDataMappingList["productkit"];
            }

            // A missing mapping or an empty built query goes to the incorrect-configuration
            // branch.
            if (kitData != null && kitData.builtDataQuery.Length > 0)
            {
                // Without all three fields, no query runs and a configuration error names the
                // required fields.
                if (kitData.exportFieldMap.ContainsKey("keyKitProductID") && kitData.exportFieldMap.ContainsKey("keyComponentProductID") && kitData.exportFieldMap.ContainsKey("quantity"))
                {
                    try
                    {
                        // The connection string is built the same way as in getCategories.
                        string SQLConnectionString = "dsn=" + properties.getAdaptorProperty("DataSourceName") + ";SUPPRESS_WARNINGS=true;";

                        OdbcConnection OdbcConnection = new OdbcConnection(SQLConnectionString);
                        OdbcCommand OdbcCommand = new OdbcCommand(kitData.builtDataQuery, OdbcConnection);

                        OdbcConnection.Open();

                        try
                        {
                            // Unlike getCategories, rows have no per-row catch. A quantity or
                            // ordering value that Convert cannot turn into a number, such as a
                            // database null, aborts the read with the processing error.
                            OdbcDataReader OdbcReader = OdbcCommand.ExecuteReader();

                            while (OdbcReader.Read())
                            {
                                kitCompItem = new ESDRecordKitComponent();
                                kitCompItem.keyKitProductID = OdbcReader[kitData.getDataMappingFieldAlias("keyKitProductID")].ToString().Trim();
                                kitCompItem.keyComponentProductID = OdbcReader[kitData.getDataMappingFieldAlias("keyComponentProductID")].ToString().Trim();
                                // The quantity is converted to decimal, so fractional component
                                // quantities are kept.
                                kitCompItem.quantity = Convert.ToDecimal(OdbcReader[kitData.getDataMappingFieldAlias("quantity")]);

                                if (kitData.exportFieldMap.ContainsKey("ordering"))
                                {
                                    // Read only when mapped. Otherwise ordering keeps its default.
                                    kitCompItem.ordering = Convert.ToInt32(OdbcReader[kitData.getDataMappingFieldAlias("ordering")]);
                                }

                                kitCompList.Add(kitCompItem);
                            }

                            // generateColumnList derives the exported field list from the
                            // mapping's field map, so it follows whatever fields the mapping
                            // configures.
                            dataConfigs.Add("dataFields", generateColumnList(kitData.exportFieldMap));

                            // Finally set DataObtained flag to true, allowing result from this function to contain the data obtained.
                            dataObtained = true;

                            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Product Kit data obtained from " + CONNECTOR_INTERNAL_NAME + " data source.", kitData.builtDataQuery, MessageLogEvent.DEBUG);
                        }
                        catch (Exception ex)
                        {
                            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain Product Kit data from " + CONNECTOR_INTERNAL_NAME + " data source.", ex.Message, MessageLogEvent.ERROR);

                            docResponse.message = "An error occurred whilst trying to obtain Product Kit data from " + CONNECTOR_EXTERNAL_NAME + ". Either " + CONNECTOR_EXTERNAL_NAME + "'s data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.";
                            docResponse.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        }
                        // Runs after both success and a handled read error. A failure here falls
                        // to the outer catch.
                        OdbcConnection.Close();
                    }
                    catch (Exception ex)
                    {
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to accounting system datasource or close its connection.", ex.Message, MessageLogEvent.ERROR);

                        docResponse.message = "The Product Kits could not be retrived from " + CONNECTOR_EXTERNAL_NAME + " due to Accounting connector application being unable to connect to " + CONNECTOR_EXTERNAL_NAME + ". Please review the credentials of the accounting system within the Accounting Connector application.";
                        docResponse.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                    }
                }
                else
                {
                    // The log lists the mandatory fields so the export can be fixed.
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "The Product Kits export does not have the mandatory fields configured.", "Fields Required: keyKitProductID, keyComponentProductID and quantity", MessageLogEvent.ERROR);

                    docResponse.message = "The Product Kits export does not have the mandatory fields configured. These are keyKitProductID, keyComponentProductID and quantity";
                    docResponse.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                }
            }
            else
            {
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Export query was not generated.", "The generated export query was empty.", MessageLogEvent.ERROR);

                docResponse.message = "The Product Kits could not be retrives from " + CONNECTOR_EXTERNAL_NAME + " due to the Product Kits Export not being configured correctly. Please review the Accounting Connector application's Product Kits export.";
                docResponse.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // On success, the records, configs, status and message all replace the preset error
            // values.
            if (dataObtained == true)
            {
                docResponse.dataRecords = kitCompList.ToArray();
                docResponse.configs = dataConfigs;
                docResponse.resultStatus = WebResultConstants.RESULT_SUCCESS;
                docResponse.message = "Data successfully obtained.";
            }

            return docResponse;
        }

        #endregion

        #region Stock Level Functions

        /// <summary>
        /// Returns stock levels. When obtainAll is "Y", it uses the "productstock" mapping's query
        /// and mapped fields for all products. Otherwise it runs a fixed query on the Items table
        /// for the single keyProductID.
        /// </summary>
        public override ESDocumentStockQuantity getProductStockQuantities(string keyProductID, string obtainAll)
        {
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get Stock Levels in " + CONNECTOR_INTERNAL_NAME + ".", "", MessageLogEvent.DEBUG);

            // Preset to an unknown error, which later branches overwrite.
            ESDocumentStockQuantity docResponse = new ESDocumentStockQuantity(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain Stock Levels from the accounting system. Please inform us of this issue.", new ESDRecordStockQuantity[0], null);

            List<ESDRecordStockQuantity> stockList = new List<ESDRecordStockQuantity>();
            ESDRecordStockQuantity stockItem = null;
            bool dataObtained = false;
            Dictionary<string, string> dataConfigs = new Dictionary<string, string>();

            string cnSQLQuery = "";
            AdaptorDataMapping stockData = null;
            // Selects how each row is read and which field list goes into the configs.
            bool usingAdaptorMappedQuery = false;

            // A null ID becomes empty, so the single-item query then asks for ItemID=''.
            if (keyProductID == null) keyProductID = "";

            // The comparison is exact and case-sensitive. Any other value, including "y" or null,
            // takes the single-item path.
            if (obtainAll == "Y")
            {
                // Without the mapping, cnSQLQuery stays empty and the method ends in the
                // incorrect-configuration branch.
                if (adaptorDataMappingList.ContainsKey("productstock"))
                {
                    stockData = adaptorDataMappingList["productstock"];
                    cnSQLQuery = stockData.builtDataQuery;
                    usingAdaptorMappedQuery = true;
                }
            }
            else
            {
                // The ID is embedded as a literal. Each single quote is doubled and each backslash
                // is doubled, so AB'1 becomes 'AB''1'. QtyReserve is the sum of the three on-order
                // columns.
                cnSQLQuery = "SELECT ItemID, QuantityOnHand, QuantityAvailable, (SellOnOrder + PurchaseOnOrder + ReceivedOnOrder) AS QtyReserve FROM Items WHERE ItemID='" + keyProductID.Replace("'", "''").Replace("\\", "\\\\") + "'";
            }

            if (cnSQLQuery.Length > 0)
            {
                try
                {
                    // This connection string names empty UID and PWD values and, unlike the other
                    // readers, has no SUPPRESS_WARNINGS setting.
                    string SQLConnectionString = "UID=;PWD=;DSN=" + properties.getAdaptorProperty("DataSourceName") + ";";

                    OdbcConnection OdbcConnection = new OdbcConnection(SQLConnectionString);
                    OdbcCommand OdbcCommand = new OdbcCommand(cnSQLQuery, OdbcConnection);
                    
                    // A failure to open lands in the outer catch, which sets the
                    // connection-missing status.
                    OdbcConnection.Open();

                    try
                    {
                        // A value that cannot be converted to decimal, such as a null quantity,
                        // aborts the read, and the records read so far are dropped.
                        OdbcDataReader OdbcReader = OdbcCommand.ExecuteReader();

                        while (OdbcReader.Read())
                        {
                            stockItem = new ESDRecordStockQuantity();

                            // With the mapped query, only mapped fields are set, and unmapped
                            // quantities keep their defaults.
                            if (usingAdaptorMappedQuery)
                            {
                                if (stockData.exportFieldMap.ContainsKey("keyProductID"))
                                {
                                    stockItem.keyProductID = OdbcReader[stockData.getDataMappingFieldAlias("keyProductID")].ToString().Trim();
                                }

                                if (stockData.exportFieldMap.ContainsKey("qtyAvailable"))
                                {
                                    stockItem.qtyAvailable = Convert.ToDecimal(OdbcReader[stockData.getDataMappingFieldAlias("qtyAvailable")]);
                                }

                                if (stockData.exportFieldMap.ContainsKey("qtyOnHand"))
                                {
                                    stockItem.qtyOnHand = Convert.ToDecimal(OdbcReader[stockData.getDataMappingFieldAlias("qtyOnHand")]);
                                }

                                if (stockData.exportFieldMap.ContainsKey("qtyOrdered"))
                                {
                                    stockItem.qtyOrdered = Convert.ToDecimal(OdbcReader[stockData.getDataMappingFieldAlias("qtyOrdered")]);
                                }

                                if (stockData.exportFieldMap.ContainsKey("qtyReserved"))
                                {
                                    stockItem.qtyReserved = Convert.ToDecimal(OdbcReader[stockData.getDataMappingFieldAlias("qtyReserved")]);
                                }
                            }
                            else
                            {
                                // The fixed query's own column names are read directly. qtyOrdered
                                // is not set on this path.
                                stockItem.keyProductID = OdbcReader["ItemID"].ToString().Trim();
                                stockItem.qtyAvailable = Convert.ToDecimal(OdbcReader["QuantityAvailable"]);
                                stockItem.qtyOnHand = Convert.ToDecimal(OdbcReader["QuantityOnHand"]);
                                stockItem.qtyReserved = Convert.ToDecimal(OdbcReader["QtyReserve"]);
                            }

                            stockList.Add(stockItem);
                        }

                        if (usingAdaptorMappedQuery)
                        {
                            dataConfigs.Add("dataFields", generateColumnList(stockData.exportFieldMap));
                        }
                        else
                        {
                            // The fields listed here but not set above, namely qtyOrdered,
                            // qtyBackordered and qtyConsigned, keep their default values in each
                            // record.
                            dataConfigs.Add("dataFields", "keyProductID,qtyAvailable,qtyOnHand,qtyOrdered,qtyBackordered,qtyReserved,qtyConsigned");
                        }

                        // Finally set DataObtained flag to true, allowing result from this function to contain the data obtained.
                        dataObtained = true;

                        // The debug message includes the executed query, which holds the requested
                        // item ID on the single-item path.
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Stock Level data obtained from " + CONNECTOR_EXTERNAL_NAME + " data source.", cnSQLQuery, MessageLogEvent.DEBUG);
                    }
                    catch (Exception ex)
                    {
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain Stock Level data from " + CONNECTOR_EXTERNAL_NAME + " data source.", ex.Message + " query: " + cnSQLQuery, MessageLogEvent.ERROR);

                        docResponse.message = "An error occurred whilst trying to obtain Stock Level data from " + CONNECTOR_EXTERNAL_NAME + ". Either " + CONNECTOR_EXTERNAL_NAME + "'s data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.";
                        docResponse.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }
                    // Runs after both success and a handled read error. A failure here falls to
                    // the outer catch.
                    OdbcConnection.Close();
                }
                catch (Exception ex)
                {
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to " + CONNECTOR_EXTERNAL_NAME + " datasource or close its connection.", ex.Message, MessageLogEvent.ERROR);

                    docResponse.message = "The Stock Levels could not be retrived from " + CONNECTOR_EXTERNAL_NAME + " due to Accounting connector application being unable to connect to " + CONNECTOR_EXTERNAL_NAME + ". Please review the credentials of " + CONNECTOR_EXTERNAL_NAME + " within the Accounting Connector application.";
                    docResponse.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }
            }
            else
            {
                // Only the "Y" path can get here, when the mapping is missing or its built query
                // is empty, because the single-item query is never empty.
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Export query was not generated.", "The generated export query was empty.", MessageLogEvent.ERROR);
                
                docResponse.message = "The Stock Levels could not be retrives from " + CONNECTOR_EXTERNAL_NAME + " due to the Stock Levels Export not being configured correctly. Please review the Accounting Connector application's Stock Levels export.";
                docResponse.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // On success, the records, configs, status and message replace the preset error
            // values. An empty result set still counts as success.
            if (dataObtained == true)
            {
                docResponse.dataRecords = stockList.ToArray();
                docResponse.configs = dataConfigs;
                docResponse.resultStatus = WebResultConstants.RESULT_SUCCESS;
                docResponse.message = "Data successfully obtained.";
            }

            return docResponse;
        }

        #endregion

    }
}
