/*
 * Exports stock levels, alternate product codes, categories with their category trees, and sales
 * representatives from an ODBC data source into ecommerce standards documents. Each data method
 * follows the same path: it builds a document that reports an unknown error, finds a named entry
 * in adaptorDataMappingList, opens an ODBC connection, reads rows into records, and replaces the
 * document's records, configs, status and message only once every row has been read. Failures
 * along the way overwrite only the status and message, so the caller gets an empty record array
 * and a specific error code. The two image methods run no query and return an empty successful
 * document.
 */
using ConnectorLibrary;
using EcommerceStandardsDocuments;
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Linq;

namespace AdaptorAttache7
{
    public partial class AdaptorAttache7 : Adaptor
    {
        #region Export methods

        /// <summary>
        /// Returns stock quantities in one of two ways. When obtainAll is exactly "Y", it runs the
        /// configured "productstocklevel" mapping query for all products. Any other value,
        /// including "y" or null, runs a fixed query for the single product whose code equals
        /// keyProductID. For example, obtainAll "N" with key "ABC" returns at most the row for
        /// active product ABC, with all five quantity fields filled.
        /// </summary>
        public override ESDocumentStockQuantity getProductStockQuantities(string keyProductID, string obtainAll)
        {
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get Stock Levels in " + CONNECTOR_INTERNAL_NAME + ".", "", MessageLogEvent.DEBUG);

            // The document starts as an unknown-error result with an empty record array and null
            // configs. Every later failure branch changes only its message and status, so a failed
            // request still returns that empty array.
            ESDocumentStockQuantity xmlDoc = new ESDocumentStockQuantity(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain Stock Levels from the accounting system. Please inform us of this issue.", new ESDRecordStockQuantity[]{}, null);
            // Rows are collected here and only copied into the document in the success block, so
            // records read before a failure are discarded.
            List<ESDRecordStockQuantity> xmlRecords = new List<ESDRecordStockQuantity>();
            ESDRecordStockQuantity xmlRecord = null;

            // This is set to true only after every row has been read and configs has been filled.
            // It alone decides whether the final block publishes the data.
            bool isSuccessful = false;

            // This receives a single "dataFields" entry: a comma-separated list of the record
            // fields this export fills.
            Dictionary<string, string> configs = new Dictionary<string, string>();

            string query = "";
            // Stays null on the single-product path. It is only dereferenced when
            // useAdaptorFieldMapping is true, which is set together with it.
            AdaptorDataMapping adaptorMap = null;
            // This one flag controls two later choices: whether the product code parameter is
            // bound, and whether columns are read through mapping aliases or by fixed column
            // names.
            bool useAdaptorFieldMapping = false;

            if (keyProductID == null)
            {
                // A null key becomes an empty string so that AddWithValue binds a string value
                // rather than null.
                keyProductID = "";
            }

            // This is an ordinal, case-sensitive comparison. Only the exact string "Y" selects the
            // all-products mapping path.
            if (obtainAll == "Y")
            {
                //Build query that return ALL product's stock level.

                //See if there is any mapping data assocaited with the field.
                if (adaptorDataMappingList.ContainsKey("productstocklevel"))
                {
                    // When no "productstocklevel" mapping exists, query stays empty. The request
                    // then falls through to the configuration-error branch instead of opening a
                    // connection.
                    adaptorMap = adaptorDataMappingList["productstocklevel"];
                    // The mapping's prebuilt SQL is passed through setDatabaseSQLQueryHooks, the
                    // same way the fixed query is, before it is executed.
                    query = this.setDatabaseSQLQueryHooks(adaptorMap.builtDataQuery);
                    useAdaptorFieldMapping = true;
                }
            }
            else
            {
                // Available quantity is derived in SQL as stock minus reserved minus consigned.
                // For example, QtyInStock 10, QtyReserve 3 and QtyOnConsign 2 give QtyAvailable 5.
                // Rows with Inactive=0 are the only ones returned, and the single ? is filled from
                // keyProductID below.
                query = this.setDatabaseSQLQueryHooks("SELECT Code, QtyInStock - QtyReserve - QtyOnConsign AS QtyAvailable, QtyOrder, QtyBackOrder, QtyReserve, QtyOnConsign FROM {dataTableNamePrefix}PRODUCT_MASTER WHERE Inactive=0 AND Code=?");
            }

            // An empty query can only arise on the "Y" path when no mapping is configured. The
            // fixed query is never empty.
            if (query.Length > 0)
            {
                //Create database connection and query it.
                try
                {
                    // Builds the connection string from the DataSourceName, DataSourceUserID and
                    // DataSourceUserPassword adaptor properties. A failure while building the
                    // connection, or while opening it, lands in the outer catch and is reported as
                    // a missing data-source connection.
                    OdbcConnection objConnection = new OdbcConnection(getODBCConnectionString(properties.getAdaptorProperty("DataSourceName"), properties.getAdaptorProperty("DataSourceUserID"), properties.getAdaptorProperty("DataSourceUserPassword")));
                    OdbcCommand objCommand = new OdbcCommand(query, objConnection);
                    if (!useAdaptorFieldMapping)
                    {
                        // ODBC binds ? placeholders by position, so the name "Code" is only a
                        // label. Exactly one value is added, matching the single placeholder in
                        // the fixed query. The mapped query gets no parameters.
                        objCommand.Parameters.AddWithValue("Code", keyProductID);
                    }
                    // The connection is opened only after the command and its parameter are ready.
                    // An Open failure skips the inner try entirely.
                    objConnection.Open();

                    try
                    {
                        // Errors raised while executing or reading are caught by the inner catch
                        // as processing errors. Execution then still reaches Close below.
                        OdbcDataReader objODBCDataReader = objCommand.ExecuteReader();

                        while (objODBCDataReader.Read())
                        {
                            // A new record is made for every row, so there is one output record
                            // per result row, in reader order.
                            xmlRecord = new ESDRecordStockQuantity();

                            // The mapped path fills only keyProductID and qtyAvailable, and each
                            // only when the mapping exports that field. The other quantity fields
                            // keep the record's defaults.
                            if (useAdaptorFieldMapping)
                            {
                                if (adaptorMap.exportFieldMap.ContainsKey("keyProductID"))
                                {
                                    // getDataMappingFieldAlias gives the result-set column name to
                                    // read for a record field. The value is trimmed because
                                    // fixed-width character columns can carry padding.
                                    xmlRecord.keyProductID = objODBCDataReader[adaptorMap.getDataMappingFieldAlias("keyProductID")].ToString().Trim();
                                }

                                if (adaptorMap.exportFieldMap.ContainsKey("qtyAvailable"))
                                {
                                    // A value that Convert.ToDecimal cannot convert throws into
                                    // the inner catch. That fails the whole export rather than
                                    // skipping the row.
                                    xmlRecord.qtyAvailable = Convert.ToDecimal(objODBCDataReader[adaptorMap.getDataMappingFieldAlias("qtyAvailable")]);
                                }
                            }
                            else
                            {
                                // These column names match the names and aliases in the fixed
                                // SELECT above. If that SQL changes, these reads must change with
                                // it.
                                xmlRecord.keyProductID = objODBCDataReader["Code"].ToString().Trim();
                                xmlRecord.qtyAvailable = Convert.ToDecimal(objODBCDataReader["QtyAvailable"]);
                                xmlRecord.qtyOrdered = Convert.ToDecimal(objODBCDataReader["QtyOrder"]);
                                xmlRecord.qtyBackordered = Convert.ToDecimal(objODBCDataReader["QtyBackOrder"]);
                                xmlRecord.qtyReserved = Convert.ToDecimal(objODBCDataReader["QtyReserve"]);
                                xmlRecord.qtyConsigned = Convert.ToDecimal(objODBCDataReader["QtyOnConsign"]);
                            }

                            xmlRecords.Add(xmlRecord);
                        }

                        if (useAdaptorFieldMapping)
                        {
                            // The field list is derived from the mapping's export fields through
                            // generateColumnList, so it follows whatever the mapping exports.
                            configs.Add("dataFields", generateColumnList(adaptorMap.exportFieldMap));
                        }
                        else
                        {
                            // Names exactly the six fields set in the unmapped branch, in the
                            // order they are assigned.
                            configs.Add("dataFields", "keyProductID,qtyAvailable,qtyOrdered,qtyBackordered,qtyReserved,qtyConsigned");
                        }

                        isSuccessful = true;

                        // The executed query text is logged with the success message, so the exact
                        // SQL can be seen at debug level.
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Stock Quantity data obtained from Attache7 data source.", query, MessageLogEvent.DEBUG);
                    }
                    catch (Exception ex1)
                    {
                        // The query text is added to the logged error, but the caller gets only a
                        // generic processing message. Because isSuccessful stays false, any
                        // records already read are discarded.
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain Stock Level data from " + CONNECTOR_INTERNAL_NAME + " data source.", ex1.Message + " query: " + query, MessageLogEvent.ERROR);
                        xmlDoc.message = "An error occurred whilst trying to obtain Stock Level data from Attache. Either Attache's data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.";
                        xmlDoc.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }

                    // Close runs after both a successful read and an error caught by the inner
                    // catch. If Close itself throws, the outer catch replaces the status with a
                    // connection error.
                    objConnection.Close();
                }
                catch (Exception ex1)
                {
                    // Reached when the connection cannot be built, opened or closed. The status
                    // tells the caller to check credentials rather than data.
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to Attache datasource or close its connection.", ex1.Message, MessageLogEvent.ERROR);
                    xmlDoc.message = "The Stock Levels could not be retrived from Attache due to Accounting connector application being unable to connect to Attache. Please review the credentials of Attache within the Accounting Connector application.";
                    xmlDoc.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }
            }
            else
            {
                // Reached only when no query could be built, which means the all-products request
                // had no "productstocklevel" mapping.
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Export query was not generated.", "The generated export query was empty.", MessageLogEvent.ERROR);
                xmlDoc.message = "The Stock Levels could not be retrives from " + CONNECTOR_EXTERNAL_NAME + " due to the Stock Levels Export not being configured correctly. Please review the Accounting Connector application's Stock Levels export.";
                xmlDoc.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            if (isSuccessful)
            {
                // Only the success path replaces the empty initial array, attaches configs and
                // clears the error status.
                xmlDoc.dataRecords = xmlRecords.ToArray();
                xmlDoc.configs = configs;
                xmlDoc.resultStatus = WebResultConstants.RESULT_SUCCESS;
                xmlDoc.message = "Data successfully obtained.";
            }

            return xmlDoc;
        }

        /// <summary>
        /// Returns product and alternate-code pairs using the "productalternatecode" mapping. A row
        /// becomes a record only when the mapping exports both keyProductID and alternateCode and
        /// neither column is NULL for that row.
        /// </summary>
        public override ESDocumentAlternateCode getProductAlternateCodes()
        {
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get Product Alternate Codes in " + CONNECTOR_INTERNAL_NAME + ".", "", MessageLogEvent.DEBUG);

            ESDocumentAlternateCode xmlDoc = new ESDocumentAlternateCode(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain Product Alternate Codes from the accounting system. Please inform us of this issue.", new ESDRecordAlternateCode[] { }, null);
            List<ESDRecordAlternateCode> xmlRecords = new List<ESDRecordAlternateCode>();
            ESDRecordAlternateCode xmlRecord = null;

            bool isSuccessful = false;

            Dictionary<string, string> configs = new Dictionary<string, string>();

            // Stays null when the mapping key is absent. The guard below treats that the same as
            // an empty built query.
            AdaptorDataMapping adaptorMap = null;
            if (adaptorDataMappingList.ContainsKey("productalternatecode"))
            {
                adaptorMap = adaptorDataMappingList["productalternatecode"];
            }

            // Evaluation stops at the null check, so builtDataQuery is never read from a null map.
            // Both cases lead to the configuration-error branch.
            if (adaptorMap != null && adaptorMap.builtDataQuery.Length > 0)
            {
                //Create database connection and query it.
                try
                {
                    OdbcConnection objConnection = new OdbcConnection(getODBCConnectionString(properties.getAdaptorProperty("DataSourceName"), properties.getAdaptorProperty("DataSourceUserID"), properties.getAdaptorProperty("DataSourceUserPassword")));
                    // The hooks are applied here to build the command, and again later only to log
                    // the same text.
                    OdbcCommand objCommand = new OdbcCommand(this.setDatabaseSQLQueryHooks(adaptorMap.builtDataQuery), objConnection);
                    objConnection.Open();

                    try
                    {
                        OdbcDataReader objODBCDataReader = objCommand.ExecuteReader();

                        while (objODBCDataReader.Read())
                        {
                            // This check does not depend on the row. If either field is unmapped,
                            // every row is skipped and the export still succeeds with zero
                            // records.
                            if (adaptorMap.exportFieldMap.ContainsKey("keyProductID") &&
                                adaptorMap.exportFieldMap.ContainsKey("alternateCode"))
                            {
                                // Rows with a NULL key or code are skipped silently rather than
                                // failing the export. For example, rows (P1, X1), (P2, NULL) and
                                // (NULL, X3) yield a single record, P1 with code X1.
                                if (objODBCDataReader[adaptorMap.getDataMappingFieldAlias("keyProductID")] != DBNull.Value
                                    && objODBCDataReader[adaptorMap.getDataMappingFieldAlias("alternateCode")] != DBNull.Value)
                                {
                                    xmlRecord = new ESDRecordAlternateCode();
                                    xmlRecord.keyProductID = objODBCDataReader[adaptorMap.getDataMappingFieldAlias("keyProductID")].ToString().Trim();
                                    xmlRecord.alternateCode = objODBCDataReader[adaptorMap.getDataMappingFieldAlias("alternateCode")].ToString().Trim();
                                    xmlRecords.Add(xmlRecord);
                                }
                            }
                        }

                        // Set only after the loop completes, alongside isSuccessful, so a read
                        // failure leaves configs unused.
                        configs.Add("dataFields", generateColumnList(adaptorMap.exportFieldMap));

                        isSuccessful = true;

                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Product Alternate Codes data obtained from " + CONNECTOR_INTERNAL_NAME + " data source.", this.setDatabaseSQLQueryHooks(adaptorMap.builtDataQuery), MessageLogEvent.DEBUG);
                    }
                    catch (Exception ex1)
                    {
                        // Unlike the stock export, the query text is not added to this error log
                        // entry; only the exception message is.
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain Product Alternate Codes data from " + CONNECTOR_INTERNAL_NAME + " data source.", ex1.Message, MessageLogEvent.ERROR);
                        xmlDoc.message = "An error occurred whilst trying to obtain Product Alternate Codes data from " + CONNECTOR_EXTERNAL_NAME + ". Either " + CONNECTOR_EXTERNAL_NAME + "'s data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.";
                        xmlDoc.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }

                    // Same ordering as the other exports: Close follows both the success path and
                    // the inner catch, and a failing Close reports a connection error.
                    objConnection.Close();
                }
                catch (Exception ex1)
                {
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to Attache datasource or close its connection.", ex1.Message, MessageLogEvent.ERROR);
                    xmlDoc.message = "The Alternate Product Codes could not be retrived from " + CONNECTOR_EXTERNAL_NAME + " due to Accounting connector application being unable to connect to " + CONNECTOR_EXTERNAL_NAME + ". Please review the credentials of " + CONNECTOR_EXTERNAL_NAME + " within the Accounting Connector application.";
                    xmlDoc.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }
            }
            else
            {
                // Covers both a missing "productalternatecode" mapping and an empty built query.
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Export query was not generated.", "The generated export query was empty.", MessageLogEvent.ERROR);
                xmlDoc.message = "The Alternate Product Codes could not be retrives from " + CONNECTOR_EXTERNAL_NAME + " due to the Alternate Product Codes Export not being configured correctly. Please review the Accounting Connector application's Alternate Product Codes export.";
                xmlDoc.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            if (isSuccessful)
            {
                xmlDoc.dataRecords = xmlRecords.ToArray();
                xmlDoc.configs = configs;
                xmlDoc.resultStatus = WebResultConstants.RESULT_SUCCESS;
                xmlDoc.message = "Data successfully obtained.";
            }

            return xmlDoc;
        }

        /// <summary>
        /// Builds categories from the "productcategory" mapping. On one connection, it first loads
        /// a map from each ProductGroup to the product codes in it, then reads the category query.
        /// Each category gets the codes of products whose group equals its keyCategoryID. Category
        /// trees are collected once per distinct tree id, ignoring case. If the product map fails
        /// to load, the category query is not run.
        /// </summary>
        public override ESDocumentCategory getCategories()
        {
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get categories in " + CONNECTOR_INTERNAL_NAME + ".", "", MessageLogEvent.DEBUG);

            ESDocumentCategory xmlDoc = new ESDocumentCategory(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain Categories from the accounting system. Please inform us of this issue.", new ESDRecordCategory[] { }, null);
            List<ESDRecordCategory> xmlRecords = new List<ESDRecordCategory>();
            // Trees are keyed by the upper-cased tree id, so "Web" and "WEB" produce a single tree
            // built from whichever row appeared first.
            Dictionary<string, ESDRecordCategoryTree> xmlCategoryTrees = new Dictionary<string, ESDRecordCategoryTree>();
            ESDRecordCategory xmlRecord = null;
            ESDRecordCategoryTree xmlTreeRecord = null;
            bool isSuccessful = false;

            Dictionary<string, string> configs = new Dictionary<string, string>();
            // The tree field list always begins with keyCategoryTreeID. Other tree fields are
            // appended after the read loop according to the mapping.
            string dataFields_CategoryTree = "keyCategoryTreeID";

            AdaptorDataMapping adaptorMap = null;
            if (adaptorDataMappingList.ContainsKey("productcategory"))
            {
                adaptorMap = adaptorDataMappingList["productcategory"];
            }

            if (adaptorMap != null && adaptorMap.builtDataQuery.Length > 0)
            {
                //Create database connection and query it.
                try
                {
                    OdbcConnection objConnection = new OdbcConnection(getODBCConnectionString(properties.getAdaptorProperty("DataSourceName"), properties.getAdaptorProperty("DataSourceUserID"), properties.getAdaptorProperty("DataSourceUserPassword")));
                    OdbcCommand objCommand = new OdbcCommand(this.setDatabaseSQLQueryHooks(adaptorMap.builtDataQuery), objConnection);

                    // A fixed query over every product code and its group. Unlike the stock query,
                    // it has no Inactive filter, so inactive products are also linked to their
                    // categories.
                    OdbcCommand objCommandProduct = new OdbcCommand(this.setDatabaseSQLQueryHooks("SELECT Code, ProductGroup FROM {dataTableNamePrefix}PRODUCT_MASTER"), objConnection);
                    // Maps a trimmed ProductGroup to the trimmed codes of the products in it, in
                    // reader order. Products with a blank group collect under the empty-string
                    // key.
                    Dictionary<string, List<string>> productCategories = new Dictionary<string, List<string>>();
                    // This gates the category query. If the product map cannot be read, no
                    // categories are returned and the status stays a processing error.
                    Boolean productCategoryMapLoaded = false;

                    objConnection.Open();

                    //Obtain Product-Category mappings.
                    try
                    {
                        // The product reader is read fully and closed before the category command
                        // runs on the same connection.
                        OdbcDataReader objODBCDataReader = objCommandProduct.ExecuteReader();
                        string productCatGroup = "";

                        while (objODBCDataReader.Read())
                        {
                            // For example, rows (P1, "A "), (P2, "A") and (P3, "B") give {"A":
                            // [P1, P2], "B": [P3]}, because trimming merges "A " with "A".
                            productCatGroup = objODBCDataReader["ProductGroup"].ToString().Trim();
                            if (productCategories.ContainsKey(productCatGroup))
                            {
                                productCategories[productCatGroup].Add(objODBCDataReader["Code"].ToString().Trim());
                            }
                            else
                            {
                                productCategories.Add(productCatGroup, new List<string>() { objODBCDataReader["Code"].ToString().Trim() });
                            }
                        }

                        objODBCDataReader.Close();
                        productCategoryMapLoaded = true;
                    }
                    catch (Exception ex1)
                    {
                        // Only the mapping load failed here, so the connection is still closed
                        // normally and the status is a processing error, not a connection error.
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain Category Product mapping data from " + CONNECTOR_INTERNAL_NAME + " data source.", ex1.Message, MessageLogEvent.ERROR);
                        xmlDoc.message = "An error occurred whilst trying to obtain Product Category Mapping data from Attache. Either Attache's data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.";
                        xmlDoc.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }

                    if (productCategoryMapLoaded)
                    {
                        try
                        {
                            OdbcDataReader objODBCDataReader = objCommand.ExecuteReader();
                            // Holds the current row's category id. It is also the key used to look
                            // up the row's products at the end of the row.
                            string productGroup = "";

                            while (objODBCDataReader.Read())
                            {
                                xmlRecord = new ESDRecordCategory();
                                // Every category defaults to parent "1" unless the mapping exports
                                // keyCategoryParentID.
                                xmlRecord.keyCategoryParentID = "1";

                                // If the mapping has no keyCategoryID, every row is skipped. The
                                // export then succeeds with no categories, though trees may still
                                // be built from earlier fields.
                                if (adaptorMap.exportFieldMap.ContainsKey("keyCategoryID"))
                                {
                                    productGroup = objODBCDataReader[adaptorMap.getDataMappingFieldAlias("keyCategoryID")].ToString().Trim();
                                    // The same trimmed value becomes the id, the category code,
                                    // and the key into productCategories. Matching against product
                                    // groups is exact and case-sensitive.
                                    xmlRecord.keyCategoryID = productGroup;
                                    xmlRecord.categoryCode = productGroup;

                                    if (adaptorMap.exportFieldMap.ContainsKey("keyCategoryParentID"))
                                    {
                                        // A mapped parent replaces the "1" default even when the
                                        // column is empty.
                                        xmlRecord.keyCategoryParentID = objODBCDataReader[adaptorMap.getDataMappingFieldAlias("keyCategoryParentID")].ToString().Trim();
                                    }

                                    if (adaptorMap.exportFieldMap.ContainsKey("keyCategoryTreeID"))
                                    {
                                        // The record keeps its tree id even when blank. Only a
                                        // non-blank id that has not been seen before, ignoring
                                        // case, creates a tree record.
                                        xmlRecord.keyCategoryTreeID = objODBCDataReader[adaptorMap.getDataMappingFieldAlias("keyCategoryTreeID")].ToString().Trim();

                                        // For example, rows with tree ids "web", "WEB" and "" give
                                        // one tree. It is stored under "WEB", keeps the id "web",
                                        // and takes its code, name, description and ordering from
                                        // the first row.
                                        if (!string.IsNullOrWhiteSpace(xmlRecord.keyCategoryTreeID) && !xmlCategoryTrees.ContainsKey(xmlRecord.keyCategoryTreeID.ToUpper()))
                                        {
                                            xmlTreeRecord = new ESDRecordCategoryTree();
                                            xmlTreeRecord.keyCategoryTreeID = xmlRecord.keyCategoryTreeID;

                                            if (adaptorMap.exportFieldMap.ContainsKey("categoryTreeCode"))
                                            {
                                                xmlTreeRecord.categoryTreeCode = objODBCDataReader[adaptorMap.getDataMappingFieldAlias("categoryTreeCode")].ToString().Trim();
                                            }

                                            if (adaptorMap.exportFieldMap.ContainsKey("categoryTreeName"))
                                            {
                                                xmlTreeRecord.name = objODBCDataReader[adaptorMap.getDataMappingFieldAlias("categoryTreeName")].ToString().Trim();
                                            }

                                            if (adaptorMap.exportFieldMap.ContainsKey("categoryTreeDescription"))
                                            {
                                                xmlTreeRecord.description = objODBCDataReader[adaptorMap.getDataMappingFieldAlias("categoryTreeDescription")].ToString().Trim();
                                            }

                                            if (adaptorMap.exportFieldMap.ContainsKey("categoryTreeOrdering"))
                                            {
                                                try
                                                {
                                                    // A value that cannot convert to int is ignored, and
                                                    // ordering keeps the record's default instead of
                                                    // failing the export.
                                                    xmlTreeRecord.ordering = Convert.ToInt32(objODBCDataReader[adaptorMap.getDataMappingFieldAlias("categoryTreeOrdering")]);
                                                }
                                                catch (Exception)
                                                {
                                                }
                                            }

                                            // Stored under the upper-cased key that the
                                            // ContainsKey check above tests, so later rows with
                                            // the same id in any case are skipped.
                                            xmlCategoryTrees[xmlRecord.keyCategoryTreeID.ToUpper()] = xmlTreeRecord;
                                        }
                                    }

                                    // The category's name, descriptions and meta fields below are
                                    // each set only when the mapping exports them. Otherwise they
                                    // keep the record's defaults.
                                    if (adaptorMap.exportFieldMap.ContainsKey("name"))
                                    {
                                        xmlRecord.name = objODBCDataReader[adaptorMap.getDataMappingFieldAlias("name")].ToString().Trim();
                                    }

                                    if (adaptorMap.exportFieldMap.ContainsKey("description1"))
                                    {
                                        xmlRecord.description1 = objODBCDataReader[adaptorMap.getDataMappingFieldAlias("description1")].ToString().Trim();
                                    }

                                    if (adaptorMap.exportFieldMap.ContainsKey("description2"))
                                    {
                                        xmlRecord.description2 = objODBCDataReader[adaptorMap.getDataMappingFieldAlias("description2")].ToString().Trim();
                                    }

                                    if (adaptorMap.exportFieldMap.ContainsKey("description3"))
                                    {
                                        xmlRecord.description3 = objODBCDataReader[adaptorMap.getDataMappingFieldAlias("description3")].ToString().Trim();
                                    }

                                    if (adaptorMap.exportFieldMap.ContainsKey("description4"))
                                    {
                                        xmlRecord.description4 = objODBCDataReader[adaptorMap.getDataMappingFieldAlias("description4")].ToString().Trim();
                                    }

                                    if (adaptorMap.exportFieldMap.ContainsKey("metaDescription"))
                                    {
                                        xmlRecord.metaDescription = objODBCDataReader[adaptorMap.getDataMappingFieldAlias("metaDescription")].ToString().Trim();
                                    }

                                    if (adaptorMap.exportFieldMap.ContainsKey("metaTitle"))
                                    {
                                        xmlRecord.metaTitle = objODBCDataReader[adaptorMap.getDataMappingFieldAlias("metaTitle")].ToString().Trim();
                                    }

                                    if (adaptorMap.exportFieldMap.ContainsKey("metaKeywords"))
                                    {
                                        xmlRecord.metaKeywords = objODBCDataReader[adaptorMap.getDataMappingFieldAlias("metaKeywords")].ToString().Trim();
                                    }

                                    if (adaptorMap.exportFieldMap.ContainsKey("ordering"))
                                    {
                                        try
                                        {
                                            // As with tree ordering, a failed int conversion is
                                            // swallowed and the default ordering is kept.
                                            xmlRecord.ordering = Convert.ToInt32(objODBCDataReader[adaptorMap.getDataMappingFieldAlias("ordering")]);
                                        }
                                        catch (Exception)
                                        {
                                        }
                                    }

                                    //Add Product category mapping.
                                    if (productCategories.ContainsKey(productGroup))
                                    {
                                        // A category whose id matches no product group keeps
                                        // keyProductIDs at the record's default. Each matching
                                        // category gets its own array copied from the list.
                                        xmlRecord.keyProductIDs = productCategories[productGroup].ToArray();
                                    }

                                    // Only rows that reached the keyCategoryID branch are added,
                                    // one record per row, so duplicate category ids in the query
                                    // produce duplicate records.
                                    xmlRecords.Add(xmlRecord);
                                }
                            }

                            // The tree field list uses the tree record's field names, not the
                            // mapping keys. For example, a mapping with categoryTreeName and
                            // categoryTreeOrdering gives "keyCategoryTreeID,name,ordering".
                            if (adaptorMap.exportFieldMap.ContainsKey("categoryTreeCode"))
                            {
                                dataFields_CategoryTree += ",categoryTreeCode";
                            }
                            if (adaptorMap.exportFieldMap.ContainsKey("categoryTreeName"))
                            {
                                dataFields_CategoryTree += ",name";
                            }
                            if (adaptorMap.exportFieldMap.ContainsKey("categoryTreeDescription"))
                            {
                                dataFields_CategoryTree += ",description";
                            }
                            if (adaptorMap.exportFieldMap.ContainsKey("categoryTreeOrdering"))
                            {
                                dataFields_CategoryTree += ",ordering";
                            }

                            // Two field lists are returned: one for tree records and one derived
                            // by generateColumnList for category records.
                            configs.Add("dataFieldsCategoryTree", dataFields_CategoryTree);
                            configs.Add("dataFields", generateColumnList(adaptorMap.exportFieldMap));

                            isSuccessful = true;

                            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Category data obtained from Attache7 data source.", this.setDatabaseSQLQueryHooks(adaptorMap.builtDataQuery), MessageLogEvent.DEBUG);
                        }
                        catch (Exception ex1)
                        {
                            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain Categories data from " + CONNECTOR_INTERNAL_NAME + " data source.", ex1.Message, MessageLogEvent.ERROR);
                            xmlDoc.message = "An error occurred whilst trying to obtain Product Category data from Attache. Either Attache's data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.";
                            xmlDoc.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        }
                    }

                    // Close follows the product-map failure, the category failure, and success
                    // alike. A throwing Close is reported as a connection error.
                    objConnection.Close();
                }
                catch (Exception ex1)
                {
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to Attache datasource or close its connection.", ex1.Message, MessageLogEvent.ERROR);
                    xmlDoc.message = "The Product Categories could not be retrived from Attache due to Accounting connector application being unable to connect to Attache. Please review the credentials of Attache within the Accounting Connector application.";
                    xmlDoc.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }
            }
            else
            {
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Export query was not generated.", "The generated export query was empty.", MessageLogEvent.ERROR);
                xmlDoc.message = "The Product Categories could not be retrives from " + CONNECTOR_EXTERNAL_NAME + " due to the Product Category Export not being configured correctly. Please review the Accounting Connector application's Product Category export.";
                xmlDoc.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            if (isSuccessful)
            {
                // Tree records are taken from the dictionary's values. They are published only
                // with a successful category read.
                xmlDoc.categoryTreeRecords = xmlCategoryTrees.Values.ToArray();
                xmlDoc.dataRecords = xmlRecords.ToArray();
                xmlDoc.configs = configs;
                xmlDoc.resultStatus = WebResultConstants.RESULT_SUCCESS;
                xmlDoc.message = "Data successfully obtained.";
            }

            return xmlDoc;
        }

        public override ESDocumentImage getCategoryImages()
        {
            // No query is run. The document reports success with an empty image array, so callers
            // see nothing to import rather than an error.
            return new ESDocumentImage(WebResultConstants.RESULT_SUCCESS, "No category image data is set to return from the adaptor.", new ESDRecordImage[] { }, null);
        }

        public override ESDocumentImage getCategoryTreeImages()
        {
            // Same as the category images: success with an empty image array and null configs.
            return new ESDocumentImage(WebResultConstants.RESULT_SUCCESS, "No category tree image data is set to return from the adaptor.", new ESDRecordImage[] { }, null);
        }

        /// <summary>
        /// Returns sales representatives from the "salesrep" mapping, using the same connect, read
        /// and publish sequence as the other mapped exports. Each record field is filled only when
        /// the mapping exports it.
        /// </summary>
        public override ESDocumentSalesRep getSalesReps()
        {
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get sales reps in " + CONNECTOR_INTERNAL_NAME + ".", "", MessageLogEvent.DEBUG);

            ESDocumentSalesRep xmlDoc = new ESDocumentSalesRep(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain sales representatives from the accounting system. Please inform us of this issue.", new ESDRecordSalesRep[] { }, null);
            List<ESDRecordSalesRep> xmlRecords = new List<ESDRecordSalesRep>();
            ESDRecordSalesRep xmlRecord = null;

            bool isSuccessful = false;

            Dictionary<string, string> configs = new Dictionary<string, string>();

            AdaptorDataMapping adaptorMap = null;
            if (adaptorDataMappingList.ContainsKey("salesrep"))
            {
                adaptorMap = adaptorDataMappingList["salesrep"];
            }

            // A missing "salesrep" mapping or an empty built query skips the connection and
            // reports a configuration error.
            if (adaptorMap != null && adaptorMap.builtDataQuery.Length > 0)
            {
                //Create database connection and query it.
                try
                {
                    OdbcConnection objConnection = new OdbcConnection(getODBCConnectionString(properties.getAdaptorProperty("DataSourceName"), properties.getAdaptorProperty("DataSourceUserID"), properties.getAdaptorProperty("DataSourceUserPassword")));
                    // The mapped query is run without parameters, after setDatabaseSQLQueryHooks
                    // has been applied to it.
                    OdbcCommand objCommand = new OdbcCommand(this.setDatabaseSQLQueryHooks(adaptorMap.builtDataQuery), objConnection);
                    objConnection.Open();

                    try
                    {
                        OdbcDataReader objODBCDataReader = objCommand.ExecuteReader();

                        while (objODBCDataReader.Read())
                        {
                            // One record is created per row. No row is skipped, even when none of
                            // the four fields is mapped.
                            xmlRecord = new ESDRecordSalesRep();

                            if (adaptorMap.exportFieldMap.ContainsKey("keySalesRepID"))
                            {
                                xmlRecord.keySalesRepID = objODBCDataReader[adaptorMap.getDataMappingFieldAlias("keySalesRepID")].ToString().Trim();
                            }

                            if (adaptorMap.exportFieldMap.ContainsKey("salesRepCode"))
                            {
                                xmlRecord.salesRepCode = objODBCDataReader[adaptorMap.getDataMappingFieldAlias("salesRepCode")].ToString().Trim();
                            }

                            if (adaptorMap.exportFieldMap.ContainsKey("contact"))
                            {
                                xmlRecord.contact = objODBCDataReader[adaptorMap.getDataMappingFieldAlias("contact")].ToString().Trim();
                            }

                            if (adaptorMap.exportFieldMap.ContainsKey("name"))
                            {
                                xmlRecord.name = objODBCDataReader[adaptorMap.getDataMappingFieldAlias("name")].ToString().Trim();
                            }

                            // Records are added even when every field is unmapped. The result then
                            // holds one default record per row.
                            xmlRecords.Add(xmlRecord);
                        }

                        // The field list comes from the mapping's export fields through
                        // generateColumnList, matching what the loop above could fill.
                        configs.Add("dataFields", generateColumnList(adaptorMap.exportFieldMap));

                        isSuccessful = true;

                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Salesrep data obtained from Attache7 data source.", this.setDatabaseSQLQueryHooks(adaptorMap.builtDataQuery), MessageLogEvent.DEBUG);
                    }
                    catch (Exception ex1)
                    {
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain Sales Representative data from " + CONNECTOR_INTERNAL_NAME + " data source.", ex1.Message, MessageLogEvent.ERROR);
                        xmlDoc.message = "An error occurred whilst trying to obtain Sales Representative data from Attache. Either Attache's data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.";
                        xmlDoc.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }

                    // As in the other exports, Close runs after success or a caught read error,
                    // and a failing Close becomes a connection error.
                    objConnection.Close();
                }
                catch (Exception ex1)
                {
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to Attache datasource or close its connection.", ex1.Message, MessageLogEvent.ERROR);
                    xmlDoc.message = "The Sales Representatives could not be retrived from Attache due to Accounting connector application being unable to connect to Attache. Please review the credentials of Attache within the Accounting Connector application.";
                    xmlDoc.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }
            }
            else
            {
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Export query was not generated.", "The generated export query was empty.", MessageLogEvent.ERROR);
                xmlDoc.message = "The Sales Representatives could not be retrives from " + CONNECTOR_EXTERNAL_NAME + " due to the Sales Representatives Export not being configured correctly. Please review the Accounting Connector application's Sales Representatives export.";
                xmlDoc.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            if (isSuccessful)
            {
                // Records and configs are published only when every row was read. Otherwise the
                // initial empty array and the last error status remain.
                xmlDoc.dataRecords = xmlRecords.ToArray();
                xmlDoc.configs = configs;
                xmlDoc.resultStatus = WebResultConstants.RESULT_SUCCESS;
                xmlDoc.message = "Data successfully obtained.";
            }

            return xmlDoc;
        }

        #endregion
    }
}
