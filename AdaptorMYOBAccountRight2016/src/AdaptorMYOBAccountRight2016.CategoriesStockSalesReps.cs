/*
 * Pulls categories, product stock quantities and sales representatives from the accounting web
 * service and turns them into Ecommerce Standards Documents; the other overrides here return empty
 * documents. Each export looks up its AdaptorDataMapping by key, then loops over pages: it fills
 * the paging placeholders in sourceURILocation, fetches JSON through getExportDataFromWebService,
 * picks rows with the sourceTable path and reads each mapped field by name. A page shorter than
 * API_RECORDS_PER_PAGE, or a failed call, ends the loop. Records and the "dataFields" config are
 * attached only if every page succeeded; a failure returns the error status with an empty record
 * array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows.Forms;
using ConnectorLibrary;
using EcommerceStandardsDocuments;
using Newtonsoft.Json.Linq;

namespace AdaptorMYOBAccountRight2016
{
    public partial class AdaptorMYOBAccountRight2016 : Adaptor
    {
        /// <summary>
        /// Reports that account pricing cannot be exported: the returned document has an empty
        /// record array and keeps RESULT_ERROR_UNKNOWN as its status, with the "does not support
        /// exporting data" text as its message.
        /// </summary>
        public override ESDocumentPrice getProductAccountPricing()
        {
            ESDocumentPrice wr = new ESDocumentPrice(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Product Customer Account Pricing", 5, ""), new ESDRecordPrice[] { }, null);

            wr = new ESDocumentPrice(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Product Customer Account Pricing", 1, "Adaptor does not support exporting data."), new ESDRecordPrice[] { }, null);
            return wr;
        }

        /// <summary>
        /// Builds a category hierarchy from flat rows that each pair one product with a
        /// '|'-separated category path. Categories are gathered in dictionaries shared by every row
        /// and page, so a segment met again on a later page reuses the same record. Product lists
        /// are attached only after the last page has been read.
        /// </summary>
        public override ESDocumentCategory getCategories()
        {
            ESDocumentCategory wrRetVal = new ESDocumentCategory(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Category", 5, ""), new ESDRecordCategory[] { }, null);

            AdaptorDataMapping dataMapping = null;
            List<ESDRecordCategory> returnDataRecords = new List<ESDRecordCategory>();
            // Keyed by the cleaned-up text of a single path segment, not by the full path, so the
            // same segment name under two different parents becomes one category.
            Dictionary<string, ESDRecordCategory> categoryPathIDs = new Dictionary<string, ESDRecordCategory>();
            // Maps the deepest category ID of each path to the product IDs assigned to it. A
            // product listed twice for the same category is added twice.
            Dictionary<string, List<string>> categoryProductIDs = new Dictionary<string, List<string>>();

            Dictionary<string, string> returnConfigs = new Dictionary<string, string>();

            // Starts true and is cleared by any failed page, missing mapping or exception; only
            // while it is still true does the method return records and configs.
            bool commFound = true;
            String productCategoryResponseData = "";
            // Keys are upper-cased tree IDs, so "Main" and "MAIN" count as the same tree.
            Dictionary<string, ESDRecordCategoryTree> categoryTrees = new Dictionary<string, ESDRecordCategoryTree>();
            ESDRecordCategoryTree treeData = null;
            // Field list for category tree records. It starts with the key field and gains one
            // entry for each optional tree field that is mapped.
            String tableView = "keyCategoryTreeID";

            // Set the AdaptorDataMapping object to use for building the export query
            if (this.adaptorDataMappingList.ContainsKey("exportcategoryproduct"))
            {
                dataMapping = this.adaptorDataMappingList["exportcategoryproduct"];
            }

            // Start Main
            if (dataMapping != null && dataMapping.builtDataQuery.Length > 0 &&
                dataMapping.exportFieldMap.ContainsKey("keyProductID") &&
                dataMapping.exportFieldMap.ContainsKey("categoryPath"))
            {
                // Both keyProductID and categoryPath must be mapped; without them the else branch
                // returns an incorrect-configuration status.
                try
                {
                    bool hasMoreData = true;
                    int pageOffset = 1;
                    while (hasMoreData)
                    {
                        // Cleared at the start of each pass, so the loop stops unless this page
                        // proves to be full.
                        hasMoreData = false;
                        JToken jsonDataExportResponse = null;

                        // pageOffset counts from 1 and becomes a record skip count. Pass 1 skips 0
                        // and pass 3 skips 2 × API_RECORDS_PER_PAGE, so each request asks for the
                        // page after the previous one.
                        String url = this.getWebServiceURI() + dataMapping.sourceURILocation
                                                             .Replace("{recordsPerPage}", API_RECORDS_PER_PAGE.ToString())
                                                             .Replace("{pageOffset}", ((pageOffset - 1) * API_RECORDS_PER_PAGE).ToString());

                        // Set the data export status
                        setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Category", 10, "API URI: " + url);

                        // Export the category product data from the web service
                        WebResultHTTPResponse productCategoryExportData = this.getExportDataFromWebService(dataMapping, url, "Category", this.properties.getAdaptorProperty("AccountRightEnvironment"), ref productCategoryResponseData, out jsonDataExportResponse);
                        // A non-success status or a missing JSON body is treated as a failure for
                        // the whole export.
                        if (productCategoryExportData.resultStatus == WebResultConstants.RESULT_SUCCESS && jsonDataExportResponse != null)
                        {
                            // sourceTable is a JSON path selecting the row tokens in the response;
                            // if it matches nothing, the page has zero rows and paging stops.
                            IEnumerable<JToken> dataNodes = jsonDataExportResponse.SelectTokens(dataMapping.sourceTable);

                            // For each record, add them to the outgoing data object to be added to XML notifications
                            int row = 0;
                            foreach (JToken jsonDataRow in dataNodes)
                            {
                                // Obtain the category path and the product it is assigned to
                                String categoryPath = UtilsDataParserWebServiceJSON.getRecordFieldValueString(dataMapping.getDataMappingSourceField("categoryPath"), jsonDataRow, row);
                                String productID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(dataMapping.getDataMappingSourceField("keyProductID"), jsonDataRow, row);

                                // A row lacking either value adds nothing, but it is still counted
                                // in row for the page-full check.
                                if (!String.IsNullOrWhiteSpace(categoryPath) && !String.IsNullOrWhiteSpace(productID))
                                {
                                    // For example, "Tools|Hand Tools|Saws" gives three segments.
                                    // Tools gets parent "1", Hand-Tools gets parent Tools, Saws
                                    // gets parent Hand-Tools, and the product is assigned to Saws.
                                    String[] categoryParts = categoryPath.Split('|');
                                    // The first segment of every path hangs under the parent ID
                                    // "1", which is why a category whose own ID is "1" is dropped
                                    // after paging.
                                    String prevCategoryPath = "1";
                                    String categoryPathKey = "";
                                    ESDRecordCategory category = null;
                                    for (int i = 0; i < categoryParts.Length; i++)
                                    {
                                        // Blank segments, such as the middle of "A||B", are
                                        // skipped, and the next segment links to the last
                                        // non-blank one.
                                        if (!String.IsNullOrWhiteSpace(categoryParts[i].Trim()))
                                        {
                                            // Every listed punctuation character and each space
                                            // becomes '-' before Trim runs, so spaces around a '|'
                                            // survive as dashes: "Tools | Saws" yields the keys
                                            // "Tools-" and "-Saws".
                                            categoryPathKey = Regex.Replace(categoryParts[i], @"[\[\]#%&*{}\\:<>?/+,.| ]", "-").Trim();

                                            // Only the first row that creates a key sets its
                                            // parent and its tree data. Later rows using the same
                                            // segment under another parent do not change
                                            // keyCategoryParentID.
                                            if (!categoryPathIDs.ContainsKey(categoryPathKey))
                                            {
                                                category = new ESDRecordCategory();
                                                category.keyCategoryID = categoryPathKey;
                                                category.categoryCode = category.keyCategoryID;
                                                category.keyCategoryParentID = prevCategoryPath;

                                                categoryPathIDs.Add(categoryPathKey, category);

                                                #region Category Tree Data
                                                // Tree fields are read from the row that first
                                                // creates the category; rows that reuse an existing
                                                // category do not update its tree ID.
                                                if (dataMapping.exportFieldMap.ContainsKey("keyCategoryTreeID"))
                                                {
                                                    category.keyCategoryTreeID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(dataMapping.getDataMappingSourceField("keyCategoryTreeID"), jsonDataRow, row);

                                                    // Check to see if there is a category tree assigned to the category
                                                    if (!String.IsNullOrWhiteSpace(category.keyCategoryTreeID) && !categoryTrees.ContainsKey(category.keyCategoryTreeID.ToUpper()))
                                                    {
                                                        // A tree record is built only the first time its ID
                                                        // is seen (ignoring case); optional tree fields in
                                                        // later rows for the same tree are not read.
                                                        treeData = new ESDRecordCategoryTree();
                                                        treeData.keyCategoryTreeID = category.keyCategoryTreeID;

                                                        // Optional
                                                        if (dataMapping.exportFieldMap.ContainsKey("categoryTreeCode"))
                                                        {
                                                            treeData.categoryTreeCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(dataMapping.getDataMappingSourceField("categoryTreeCode"), jsonDataRow, row);
                                                        }

                                                        // Optional
                                                        if (dataMapping.exportFieldMap.ContainsKey("categoryTreeName"))
                                                        {
                                                            treeData.name = UtilsDataParserWebServiceJSON.getRecordFieldValueString(dataMapping.getDataMappingSourceField("categoryTreeName"), jsonDataRow, row);
                                                        }

                                                        // Optional
                                                        if (dataMapping.exportFieldMap.ContainsKey("categoryTreeDescription"))
                                                        {
                                                            treeData.description = UtilsDataParserWebServiceJSON.getRecordFieldValueString(dataMapping.getDataMappingSourceField("categoryTreeDescription"), jsonDataRow, row);
                                                        }

                                                        // Optional
                                                        if (dataMapping.exportFieldMap.ContainsKey("categoryTreeOrdering"))
                                                        {
                                                            // If ordering cannot be read as an integer, the
                                                            // exception is swallowed and the tree keeps its
                                                            // default ordering value.
                                                            try
                                                            {
                                                                treeData.ordering = UtilsDataParserWebServiceJSON.getRecordFieldValueInt(dataMapping.getDataMappingSourceField("categoryTreeOrdering"), jsonDataRow, row);
                                                            }
                                                            catch (Exception)
                                                            {
                                                                //Ignore ordering
                                                            }
                                                        }

                                                        // The upper-cased key matches the ContainsKey check
                                                        // above, while the record itself keeps the tree ID
                                                        // in its original case.
                                                        categoryTrees[category.keyCategoryTreeID.ToUpper()] = treeData;
                                                    }

                                                }
                                                #endregion
                                            }
                                            else
                                            {
                                                // Reuses the record from an earlier row or page, so
                                                // name and product links build up on one object.
                                                category = (ESDRecordCategory)categoryPathIDs[categoryPathKey];
                                            }

                                            // The display name is the raw segment, untrimmed and
                                            // not cleaned, and it is overwritten on each visit. If
                                            // "Hand Tools" and "Hand/Tools" both clean to
                                            // Hand-Tools, the spelling seen last wins.
                                            category.name = categoryParts[i];
                                            // The cleaned key, not the raw text, becomes the
                                            // parent ID of the next segment.
                                            prevCategoryPath = categoryPathKey;
                                        }
                                    }

                                    // category stays null only when every segment is blank.
                                    // Otherwise it is the deepest segment, and the product is
                                    // linked to that one only, not to its ancestors.
                                    if (category != null)
                                    {
                                        if (categoryProductIDs.ContainsKey(category.keyCategoryID))
                                        {
                                            categoryProductIDs[category.keyCategoryID].Add(productID);
                                        }
                                        else
                                        {
                                            categoryProductIDs.Add(category.keyCategoryID, new List<String>() { productID });
                                        }
                                    }
                                }

                                // Counts every row token, including skipped ones, so a page with
                                // invalid rows still counts as full.
                                row += 1;
                            }

                            // A full page means more may follow. If the total is an exact multiple
                            // of the page size, one extra request returns zero rows and ends the
                            // loop.
                            if (row >= API_RECORDS_PER_PAGE) //Make sure that the number of entries returned is the same as how many records we asked for.
                                hasMoreData = true;
                        }
                        else
                        {
                            // hasMoreData was cleared above, so the loop ends here. The web
                            // service's status and message are returned instead of a success.
                            wrRetVal.resultStatus = productCategoryExportData.resultStatus;
                            wrRetVal.message = productCategoryExportData.message;
                            commFound = false;
                        }

                        // Advances even after a failure; the loop has already decided whether to
                        // continue.
                        pageOffset += 1;
                    }

                    // "1" is the parent ID of root categories, so a segment that cleans to "1"
                    // would clash with it. It is removed from the export, and any products linked
                    // to it are written to the message log.
                    if (categoryPathIDs.ContainsKey("1"))
                    {
                        //Error logging
                        categoryPathIDs.Remove("1");
                        List<string> productsCatIDOne;
                        if (categoryProductIDs.TryGetValue("1", out productsCatIDOne))
                        {
                            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Skipping exporting category with the ID of 1. This ID is reserved, please set a different ID for products assign to category \"1\".", "Internal Key Product IDs: " + String.Join(",", productsCatIDOne.ToArray()), MessageLogEvent.ERROR);
                        }
                    }

                    // Products are attached only now, after every page is read, because the
                    // products of one category can arrive on different pages. Categories with no
                    // products directly assigned keep keyProductIDs unset.
                    returnDataRecords = categoryPathIDs.Values.ToList();
                    foreach (ESDRecordCategory category in returnDataRecords)
                    {
                        List<String> productIDs;
                        if (categoryProductIDs.TryGetValue(category.keyCategoryID, out productIDs))
                        {
                            category.keyProductIDs = productIDs.ToArray();
                        }
                    }

                    // Configs are built only on success. tableView lists the tree fields actually
                    // mapped; for instance, mapping code and name gives
                    // "keyCategoryTreeID,categoryTreeCode,name".
                    if (commFound)
                    {
                        if (dataMapping.exportFieldMap.ContainsKey("categoryTreeCode"))
                        {
                            tableView += ",categoryTreeCode";
                        }
                        if (dataMapping.exportFieldMap.ContainsKey("categoryTreeName"))
                        {
                            tableView += ",name";
                        }
                        if (dataMapping.exportFieldMap.ContainsKey("categoryTreeDescription"))
                        {
                            tableView += ",description";
                        }
                        if (dataMapping.exportFieldMap.ContainsKey("categoryTreeOrdering"))
                        {
                            tableView += ",ordering";
                        }

                        returnConfigs.Add("dataFieldsCategoryTree", tableView);
                        // keyCategoryTreeID is listed only when it is mapped, matching whether the
                        // loop filled it in.
                        returnConfigs.Add("dataFields", "keyCategoryID,keyCategoryParentID,categoryCode,name" +
                                                (dataMapping.exportFieldMap.ContainsKey("keyCategoryTreeID") == true ? ",keyCategoryTreeID" : ""));
                    }

                }
                catch (Exception ex)
                {
                    // Any exception during paging or parsing discards all collected categories and
                    // reports a data source processing error with the exception text.
                    wrRetVal.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Category", 4, ex.Message);
                    commFound = false;
                    wrRetVal.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }
            }
            else
            {
                // Reached when the mapping is absent, has an empty built query, or lacks either
                // required field.
                wrRetVal.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Category", 6, "");
                commFound = false;
                wrRetVal.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Collected records are returned only when every step succeeded; after a failure the
            // record array stays empty.
            if (commFound)
            {
                wrRetVal.categoryTreeRecords = categoryTrees.Values.ToArray();
                wrRetVal.dataRecords = returnDataRecords.ToArray();
                wrRetVal.configs = returnConfigs;
                wrRetVal.resultStatus = WebResultConstants.RESULT_SUCCESS;
                wrRetVal.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Category", 1, "");
            }

            return wrRetVal;
        }

        /// <summary>
        /// Returns success with no records, so callers get an empty image set rather than an error.
        /// </summary>
        public override ESDocumentImage getCategoryImages()
        {
            return new ESDocumentImage(WebResultConstants.RESULT_SUCCESS, "No category image data is set to return from the adaptor.", new ESDRecordImage[] { }, null);
        }

        /// <summary>
        /// Same as for category images: success with an empty record array.
        /// </summary>
        public override ESDocumentImage getCategoryTreeImages()
        {
            return new ESDocumentImage(WebResultConstants.RESULT_SUCCESS, "No category tree image data is set to return from the adaptor.", new ESDRecordImage[] { }, null);
        }

        /// <summary>
        /// Flag mappings are not exported; the document carries the unknown-error status and no
        /// records.
        /// </summary>
        public override ESDocumentFlag getProductFlagMappings()
        {
            ESDocumentFlag wr = new ESDocumentFlag(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Flag", 5, ""), new ESDRecordFlagMapping[] { }, null);

            wr = new ESDocumentFlag(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Flag", 1, "Adaptor does not support exporting data."), new ESDRecordFlagMapping[] { }, null);
            return wr;
        }

        /// <summary>
        /// Kits are not exported; the document carries the unknown-error status and no records.
        /// </summary>
        public override ESDocumentKit getProductKits()
        {
            ESDocumentKit wr = new ESDocumentKit(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Kit", 5, ""), new ESDRecordKitComponent[] { }, null);

            wr = new ESDocumentKit(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Kit", 1, "Adaptor does not support exporting data."), new ESDRecordKitComponent[] { }, null);
            return wr;
        }

        /// <summary>
        /// Exports stock quantities either for every product (obtainAll equal to "Y") or, for any
        /// other value, for the single product keyProductID, which then uses one request only.
        /// </summary>
        public override ESDocumentStockQuantity getProductStockQuantities(string keyProductID, string obtainAll)
        {
            ESDocumentStockQuantity wrRetVal = new ESDocumentStockQuantity(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Product Stock Quantity", 5, ""), new ESDRecordStockQuantity[] { }, null);

            AdaptorDataMapping dataMapping = null;
            List<ESDRecordStockQuantity> returnDataRecords = new List<ESDRecordStockQuantity>();
            Dictionary<string, string> returnConfigs = new Dictionary<string, string>();

            bool commFound = true;
            String productStockQuantityResponseData = "";
            ESDRecordStockQuantity dataRecord = null;

            // Set the AdaptorDataMapping object to use for building the export query
            if (this.adaptorDataMappingList.ContainsKey("exportproductstockquantity"))
            {
                dataMapping = this.adaptorDataMappingList["exportproductstockquantity"];
            }

            // Start Main
            if (dataMapping != null && dataMapping.builtDataQuery.Length > 0)
            {
                try
                {
                    bool hasMoreData = true;
                    int pageOffset = 1;
                    while (hasMoreData)
                    {
                        hasMoreData = false;
                        JToken jsonDataExportResponse = null;

                        // Left empty when exporting all products, so the {whereClause} placeholder
                        // disappears from the URI.
                        String whereClause = "";
                        if (obtainAll != "Y")
                        {
                            // Builds an OData-style GUID filter that begins with " and ", so it is
                            // appended to a condition already in the URI template. Single quotes
                            // are doubled, then the value is URL-encoded, and a null keyProductID
                            // becomes an empty GUID string.
                            whereClause = " and " + dataMapping.getMappingAllSourceField("keyProductID") + " eq guid'" + HttpUtility.UrlEncode((keyProductID ?? "").Replace("'", "''")) + "' ";
                        }

                        // The filter is inserted before the paging placeholders are filled. A
                        // template without {whereClause} just returns unfiltered rows.
                        String url = this.getWebServiceURI() + dataMapping.sourceURILocation
                                                             .Replace("{whereClause}", whereClause)
                                                             .Replace("{recordsPerPage}", API_RECORDS_PER_PAGE.ToString())
                                                             .Replace("{pageOffset}", ((pageOffset - 1) * API_RECORDS_PER_PAGE).ToString());

                        // Set the data export status
                        setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Product Stock Quantity", 10, "API URI: " + url);

                        // Export the Product data from the web service
                        WebResultHTTPResponse productStockQuantityExportData = this.getExportDataFromWebService(dataMapping, url, "Product Stock Quantity", this.properties.getAdaptorProperty("AccountRightEnvironment"), ref productStockQuantityResponseData, out jsonDataExportResponse);
                        if (productStockQuantityExportData.resultStatus == WebResultConstants.RESULT_SUCCESS && jsonDataExportResponse != null)
                        {
                            IEnumerable<JToken> dataNodes = jsonDataExportResponse.SelectTokens(dataMapping.sourceTable);

                            // For each record, add product to the outgoing data object to be added to XML notifications
                            int row = 0;
                            foreach (JToken jsonDataRow in dataNodes)
                            {
                                // A new record per row; rows without a product ID are dropped, not
                                // added as blanks.
                                dataRecord = new ESDRecordStockQuantity();

                                // Obtain the key product identifier field
                                dataRecord.keyProductID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(dataMapping.getDataMappingSourceField("keyProductID"), jsonDataRow, row);
                                // Rows without a product ID are skipped but still counted toward
                                // the page-full check.
                                if (!String.IsNullOrWhiteSpace(dataRecord.keyProductID))
                                {
                                    // Only add the field defined as it is technically optional
                                    if (dataMapping.exportFieldMap.ContainsKey("qtyAvailable"))
                                    {
                                        // A value that fails to parse becomes zero instead of
                                        // aborting the whole export.
                                        try
                                        {
                                            dataRecord.qtyAvailable = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(dataMapping.getDataMappingSourceField("qtyAvailable"), jsonDataRow, row, Decimal.Zero);
                                        }
                                        catch (Exception)
                                        {
                                            dataRecord.qtyAvailable = Decimal.Zero;
                                        }
                                    }
                                    returnDataRecords.Add(dataRecord);
                                }

                                // Move to the next row
                                row += 1;
                            }
                            
                            // Same page-full rule as the category export: only a full page causes
                            // another request.
                            if (row >= API_RECORDS_PER_PAGE) //Make sure that the number of entries returned is the same as how many records we asked for.
                                hasMoreData = true;
                        }
                        else
                        {
                            wrRetVal.resultStatus = productStockQuantityExportData.resultStatus;
                            wrRetVal.message = productStockQuantityExportData.message;
                            commFound = false;
                        }

                        pageOffset += 1;

                        // For a single product, only the first page is read, even if it came back
                        // full.
                        if (obtainAll != "Y")
                            break;
                    }

                    if (commFound)
                    {
                        // The config field list comes from the export field map as a whole, not
                        // from the fields actually read in this method.
                        returnConfigs.Add("dataFields", this.generateColumnList(dataMapping.exportFieldMap));
                    }

                }
                catch (Exception ex)
                {
                    wrRetVal.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Product Stock Quantity", 4, ex.Message);
                    commFound = false;
                    wrRetVal.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }
            }
            else
            {
                wrRetVal.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Product Stock Quantity", 6, "");
                commFound = false;
                wrRetVal.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Records are attached only when the request and parsing succeeded; otherwise the
            // error status set above is returned with no records.
            if (commFound)
            {
                wrRetVal.dataRecords = returnDataRecords.ToArray();
                wrRetVal.configs = returnConfigs;
                wrRetVal.resultStatus = WebResultConstants.RESULT_SUCCESS;
                wrRetVal.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Product Stock Quantity", 1, "");
            }

            return wrRetVal;
        }

        /// <summary>
        /// Exports sales representatives page by page. Every page is requested until one comes back
        /// short, and each row with a non-blank keySalesRepID becomes a record holding the optional
        /// fields that are mapped.
        /// </summary>
        public override ESDocumentSalesRep getSalesReps()
        {
            ESDocumentSalesRep wrRetVal = new ESDocumentSalesRep(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Sales Representative", 5, ""), new ESDRecordSalesRep[] { }, null);

            AdaptorDataMapping dataMapping = null;
            List<ESDRecordSalesRep> returnDataRecords = new List<ESDRecordSalesRep>();
            ESDRecordSalesRep dataRecord;
            Dictionary<string, string> returnConfigs = new Dictionary<string, string>();

            bool commFound = true;
            String salesRepResponseData = "";

            // Set the AdaptorDataMapping object to use for building the export query
            if (this.adaptorDataMappingList.ContainsKey("exportsalesrep"))
            {
                dataMapping = this.adaptorDataMappingList["exportsalesrep"];
            }

            // Start Main
            if (dataMapping != null && dataMapping.builtDataQuery.Length > 0)
            {
                try
                {
                    bool hasMoreData = true;
                    int pageOffset = 1;
                    while (hasMoreData)
                    {
                        hasMoreData = false;
                        JToken jsonDataExportResponse = null;

                        String url = this.getWebServiceURI() + dataMapping.sourceURILocation
                                                                .Replace("{recordsPerPage}", API_RECORDS_PER_PAGE.ToString())
                                                                .Replace("{pageOffset}", ((pageOffset - 1) * API_RECORDS_PER_PAGE).ToString());

                        // Set the data export status
                        setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Sales Representative", 10, "API URI: " + url);

                        // Export the sales-rep data from the web service
                        WebResultHTTPResponse salesRepExportData = this.getExportDataFromWebService(dataMapping, url, "Sales Representative", this.properties.getAdaptorProperty("AccountRightEnvironment"), ref salesRepResponseData, out jsonDataExportResponse);
                        if (salesRepExportData.resultStatus == WebResultConstants.RESULT_SUCCESS && jsonDataExportResponse != null)
                        {
                            IEnumerable<JToken> dataNodes = jsonDataExportResponse.SelectTokens(dataMapping.sourceTable);

                            // For each record, add them to the outgoing data object to be added to XML notifications
                            int row = 0;
                            foreach (JToken jsonDataRow in dataNodes)
                            {
                                dataRecord = new ESDRecordSalesRep();

                                // Obtain the key sales representative identifier
                                dataRecord.keySalesRepID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(dataMapping.getDataMappingSourceField("keySalesRepID"), jsonDataRow, row);
                                // Rows without a sales rep ID are dropped but still counted in row
                                // for paging.
                                if (!String.IsNullOrWhiteSpace(dataRecord.keySalesRepID))
                                {
                                    // Only add the field defined as it is technically optional
                                    // Optional
                                    if (dataMapping.exportFieldMap.ContainsKey("salesRepCode"))
                                    {
                                        dataRecord.salesRepCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(dataMapping.getDataMappingSourceField("salesRepCode"), jsonDataRow, row);
                                    }

                                    // Optional
                                    if (dataMapping.exportFieldMap.ContainsKey("contact"))
                                    {
                                        dataRecord.contact = UtilsDataParserWebServiceJSON.getRecordFieldValueString(dataMapping.getDataMappingSourceField("contact"), jsonDataRow, row);
                                    }

                                    // Optional
                                    if (dataMapping.exportFieldMap.ContainsKey("name"))
                                    {
                                        dataRecord.name = UtilsDataParserWebServiceJSON.getRecordFieldValueString(dataMapping.getDataMappingSourceField("name"), jsonDataRow, row);
                                    }

                                    // Optional
                                    if (dataMapping.exportFieldMap.ContainsKey("isIndividual"))
                                    {
                                        // Only the exact string "Y" gives true; "y", "Yes", "1",
                                        // empty or null all give false.
                                        String isIndividual = UtilsDataParserWebServiceJSON.getRecordFieldValueString(dataMapping.getDataMappingSourceField("isIndividual"), jsonDataRow, row);
                                        dataRecord.isIndividual = isIndividual == "Y";
                                    }

                                    returnDataRecords.Add(dataRecord);
                                }

                                row += 1;
                            }

                            // More pages are requested only while each page is full, counting
                            // skipped rows as well.
                            if (row >= API_RECORDS_PER_PAGE) //Make sure that the number of entries returned is the same as how many records we asked for.
                                hasMoreData = true;
                        }
                        else
                        {
                            // A failed page ends the loop, because hasMoreData is still false, and
                            // passes on the web service's status and message.
                            wrRetVal.resultStatus = salesRepExportData.resultStatus;
                            wrRetVal.message = salesRepExportData.message;
                            commFound = false;
                        }

                        pageOffset += 1;
                    }

                    if (commFound)
                    {
                        // As with stock quantities, the field list is generated from the whole
                        // export field map.
                        returnConfigs.Add("dataFields", this.generateColumnList(dataMapping.exportFieldMap));
                    }

                }
                catch (Exception ex)
                {
                    // Any exception discards the sales reps collected so far and reports a data
                    // source processing error.
                    wrRetVal.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Sales Representative", 4, ex.Message);
                    commFound = false;
                    wrRetVal.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }
            }
            else
            {
                wrRetVal.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Sales Representative", 6, "");
                commFound = false;
                wrRetVal.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Success replaces the error status and message set up at the start; any failure
            // leaves the record array empty.
            if (commFound)
            {
                wrRetVal.dataRecords = returnDataRecords.ToArray();
                wrRetVal.configs = returnConfigs;
                wrRetVal.resultStatus = WebResultConstants.RESULT_SUCCESS;
                wrRetVal.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Sales Representative", 1, "");
            }

            return wrRetVal;
        }

        /// <summary>
        /// Alternate codes are not exported; the document carries the unknown-error status and no
        /// records.
        /// </summary>
        public override ESDocumentAlternateCode getProductAlternateCodes()
        {
            ESDocumentAlternateCode wr = new ESDocumentAlternateCode(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Product Alternate Code", 5, ""), new ESDRecordAlternateCode[] { }, null);

            wr = new ESDocumentAlternateCode(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Product Alternate Code", 1, "Adaptor does not support exporting data."), new ESDRecordAlternateCode[] { }, null);
            return wr;
        }

        /// <summary>
        /// Unlike the category image methods, product images return the unknown-error status rather
        /// than success, along with an empty record array.
        /// </summary>
        public override ESDocumentImage getProductImages()
        {
            ESDocumentImage wr = new ESDocumentImage(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Product Image", 5, ""), new ESDRecordImage[] { }, null);

            wr = new ESDocumentImage(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Product Image", 1, "Adaptor does not support exporting data."), new ESDRecordImage[] { }, null);
            return wr;
        }

        /// <summary>
        /// Attachments are not exported; the document carries the unknown-error status and no
        /// records.
        /// </summary>
        public override ESDocumentAttachment getProductAttachments()
        {
            ESDocumentAttachment wr = new ESDocumentAttachment(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Product Attachment", 5, ""), new ESDRecordAttachment[] { }, null);

            wr = new ESDocumentAttachment(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Product Attachment", 1, "Adaptor does not support exporting data."), new ESDRecordAttachment[] { }, null);
            return wr;
        }
    }
}
