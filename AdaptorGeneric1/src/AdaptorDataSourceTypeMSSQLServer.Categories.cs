/*
 * Reads category data from SQL Server databases described by data mapping objects and packs it
 * into ecommerce standards documents. getCategories runs up to three queries in a fixed order: an
 * optional category tree query, then an optional category-to-product link query, then the main
 * category query. The link query groups product IDs into a dictionary keyed by category ID, and
 * the main query's rows then take their product ID lists from that dictionary. An allowContinue
 * flag stops the later queries once an earlier one has failed. getCategoryImages runs a single
 * query, resolves relative file paths against a directory, fills in missing file names and
 * extensions, and keeps only records whose path is a web URL or a file that exists. Both methods
 * start their document in an unknown-error state, and they attach records, configs and a success
 * status only after their final query has read every row.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using ConnectorLibrary;
using EcommerceStandardsDocuments;
using System.IO;

namespace AdaptorGeneric1
{
    public partial class AdaptorDataSourceTypeMSSQLServer
    {
        #region Category
        /// <summary>
        /// Builds a category document from up to three mappings, where only categoryExport is
        /// required. Its data source is cast at the third stage without a null or type check, so a
        /// null mapping or a non-SQL Server source throws into the outer catch, which reports an
        /// incorrect-configuration status. categoryTreeExport and categoryProductExport are
        /// optional, and each is queried only when it is present, backed by a SQL Server source and
        /// maps its key field or fields.
        /// </summary>
        public static ESDocumentCategory getCategories(AdaptorGeneric1 adaptor, AdaptorDataMapping categoryExport, AdaptorDataMapping categoryProductExport, AdaptorDataMapping categoryTreeExport)
        {
            // The document starts with an unknown-error status and no records. The status changes
            // only when a catch block records a failure or when the main category query finishes.
            ESDocumentCategory document = new ESDocumentCategory(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category", 5, "", DATA_SOURCE_INTERNAL_NAME), null, null);
            List<ESDRecordCategory> recordCategoryList = new List<ESDRecordCategory>();
            List<ESDRecordCategoryTree> recordCategoryTreeList = new List<ESDRecordCategoryTree>();
            ESDRecordCategory recordCategory = null;
            ESDRecordCategoryTree recordCategoryTree = null;

            // Set only after the main category query has read all of its rows. It gates the
            // copying of both record lists and the configs into the document at the end.
            Boolean dataRetrieved = false;
            Dictionary<String, String> configs = new Dictionary<String, String>();
            // Maps a trimmed category ID to the product IDs linked to it by the link query. The
            // main query reads from it to fill keyProductIDs on each category record.
            Dictionary<String, List<String>> categoryToProductMap = new Dictionary<String, List<String>>();

            // Cleared when the tree or link query fails. This skips the main query and keeps that
            // failure's message and status in the returned document.
            Boolean allowContinue = true;

            try
            {
                // The tree query runs only for a SQL Server mapping that maps keyCategoryTreeID.
                // When it is skipped the tree list stays empty, and a successful document still
                // carries an empty array of tree records.
                if (categoryTreeExport != null && categoryTreeExport.adaptorDataSource != null && categoryTreeExport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER && categoryTreeExport.exportFieldMap.ContainsKey("keyCategoryTreeID"))
                {
                    AdaptorDataSourceMSSQLServer dataSource = (AdaptorDataSourceMSSQLServer)categoryTreeExport.adaptorDataSource;
                    // The connection string is built from the data source's location, database
                    // name and SQL login credentials. The other two stages repeat the same steps
                    // for their own mappings.
                    SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
                    builder.DataSource = dataSource.dataSourceLocation;
                    builder.InitialCatalog = dataSource.dataSourceName;
                    builder.UserID = dataSource.dataSourceUserName;
                    builder.Password = dataSource.dataSourceUserPassword;
                    SqlConnection connection = new SqlConnection(builder.ConnectionString);
                    // Open is outside the inner try, so a connection failure reaches the outer
                    // catch and reports the configuration-error status rather than the data-source
                    // processing error.
                    connection.Open();
                    try
                    {
                        SqlCommand cmd = new SqlCommand(categoryTreeExport.builtDataQuery, connection);
                        SqlDataReader reader = cmd.ExecuteReader();
                        // Each row becomes at most one tree record, and rows are added in the
                        // order the query returns them.
                        while (reader.Read())
                        {
                            // Rows whose tree ID is null are skipped entirely. The other fields
                            // are read only when they are both mapped and non-null, so any field
                            // that is not read keeps the record's default value.
                            if (reader[categoryTreeExport.getDataMappingFieldAlias("keyCategoryTreeID")] != DBNull.Value)
                            {
                                recordCategoryTree = new ESDRecordCategoryTree();
                                // Columns are looked up by the alias that getDataMappingFieldAlias
                                // returns for the field name. The value is turned into a string
                                // and trimmed, so " T1 " is stored as "T1".
                                recordCategoryTree.keyCategoryTreeID = reader[categoryTreeExport.getDataMappingFieldAlias("keyCategoryTreeID")].ToString().Trim();

                                if (categoryTreeExport.exportFieldMap.ContainsKey("categoryTreeCode"))
                                {
                                    if (reader[categoryTreeExport.getDataMappingFieldAlias("categoryTreeCode")] != DBNull.Value)
                                    {
                                        recordCategoryTree.categoryTreeCode = reader[categoryTreeExport.getDataMappingFieldAlias("categoryTreeCode")].ToString().Trim();
                                    }
                                }
                                if (categoryTreeExport.exportFieldMap.ContainsKey("name"))
                                {
                                    if (reader[categoryTreeExport.getDataMappingFieldAlias("name")] != DBNull.Value)
                                    {
                                        recordCategoryTree.name = reader[categoryTreeExport.getDataMappingFieldAlias("name")].ToString().Trim();
                                    }
                                }
                                if (categoryTreeExport.exportFieldMap.ContainsKey("description"))
                                {
                                    if (reader[categoryTreeExport.getDataMappingFieldAlias("description")] != DBNull.Value)
                                    {
                                        recordCategoryTree.description = reader[categoryTreeExport.getDataMappingFieldAlias("description")].ToString().Trim();
                                    }
                                }
                                if (categoryTreeExport.exportFieldMap.ContainsKey("ordering"))
                                {
                                    if (reader[categoryTreeExport.getDataMappingFieldAlias("ordering")] != DBNull.Value)
                                    {
                                        try
                                        {
                                            // Convert.ToInt32 throws on non-numeric text such as
                                            // "abc" or on out-of-range values. The empty catch
                                            // swallows this, so the record keeps its default
                                            // ordering and is still added.
                                            recordCategoryTree.ordering = Convert.ToInt32(reader[categoryTreeExport.getDataMappingFieldAlias("ordering")]);
                                        }
                                        catch { }
                                    }
                                }
                                recordCategoryTreeList.Add(recordCategoryTree);
                            }
                        }
                        reader.Close();
                        // The tree column list is stored under its own key, separate from the main
                        // query's "dataFields". It is added only after the reader loop ends, so a
                        // failure partway through adds no entry.
                        configs.Add("dataFieldsCategoryTree", AdaptorDataSourceTypeMSSQLServer.generateColumnList(categoryTreeExport.exportFieldMap));
                    }
                    catch (Exception e)
                    {
                        // A failure while querying or reading the tree rows is recorded as a
                        // data-source processing error. Clearing allowContinue stops the link and
                        // main queries from overwriting this message.
                        document.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category", 4, e.Message, DATA_SOURCE_INTERNAL_NAME);
                        document.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        allowContinue = false;
                    }
                    // Reached after both success and a caught failure, because the inner catch
                    // does not rethrow.
                    connection.Close();
                }

                // The link stage runs only if the tree stage did not fail or was skipped.
                if (allowContinue)
                {
                    // Both keyCategoryID and keyProductID must be mapped. If this stage is
                    // skipped, the map stays empty and no category record gets keyProductIDs.
                    if (categoryProductExport != null && categoryProductExport.adaptorDataSource != null && categoryProductExport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER && categoryProductExport.exportFieldMap.ContainsKey("keyCategoryID") && categoryProductExport.exportFieldMap.ContainsKey("keyProductID"))
                    {
                        AdaptorDataSourceMSSQLServer dataSource = (AdaptorDataSourceMSSQLServer)categoryProductExport.adaptorDataSource;
                        SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
                        builder.DataSource = dataSource.dataSourceLocation;
                        builder.InitialCatalog = dataSource.dataSourceName;
                        builder.UserID = dataSource.dataSourceUserName;
                        builder.Password = dataSource.dataSourceUserPassword;
                        SqlConnection connection = new SqlConnection(builder.ConnectionString);
                        connection.Open();
                        try
                        {
                            SqlCommand cmd = new SqlCommand(categoryProductExport.builtDataQuery, connection);
                            SqlDataReader reader = cmd.ExecuteReader();
                            while (reader.Read())
                            {
                                // Both key columns must be non-null. After trimming, both must
                                // also be non-blank, so a row holding "  " in either column is
                                // dropped.
                                if (reader[categoryProductExport.getDataMappingFieldAlias("keyCategoryID")] != DBNull.Value && reader[categoryProductExport.getDataMappingFieldAlias("keyProductID")] != DBNull.Value)
                                {
                                    String keyCategoryID = reader[categoryProductExport.getDataMappingFieldAlias("keyCategoryID")].ToString().Trim();
                                    String keyProductID = reader[categoryProductExport.getDataMappingFieldAlias("keyProductID")].ToString().Trim();
                                    if (!String.IsNullOrWhiteSpace(keyCategoryID) && !String.IsNullOrWhiteSpace(keyProductID))
                                    {
                                        List<String> productIDs = null;
                                        // Example: rows (C1,P1), (C1,P2), (C2,P1) produce
                                        // C1→[P1,P2] and C2→[P1]. Duplicates are kept, so a
                                        // repeated (C1,P1) row lists P1 twice. Keys use the
                                        // dictionary's default case-sensitive comparison, so "c1"
                                        // and "C1" are separate categories.
                                        if (categoryToProductMap.TryGetValue(keyCategoryID, out productIDs))
                                        {
                                            productIDs.Add(keyProductID);
                                        }
                                        else
                                        {
                                            categoryToProductMap.Add(keyCategoryID, new List<String>() { keyProductID });
                                        }
                                    }
                                }
                            }
                            // Unlike the tree stage, this stage adds no column list to configs.
                            reader.Close();
                        }
                        catch (Exception e)
                        {
                            // Same failure handling as the tree stage. The main query is skipped
                            // and the map is never used.
                            document.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category", 4, e.Message, DATA_SOURCE_INTERNAL_NAME);
                            document.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                            allowContinue = false;
                        }
                        connection.Close();
                    }
                }

                // The main category query runs whenever neither optional stage failed.
                if (allowContinue)
                {
                    // No null or type check is made here, so a mapping of the wrong source type
                    // throws an InvalidCastException, which the outer catch turns into a
                    // configuration-error status.
                    AdaptorDataSourceMSSQLServer dataSource = (AdaptorDataSourceMSSQLServer)categoryExport.adaptorDataSource;
                    SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
                    builder.DataSource = dataSource.dataSourceLocation;
                    builder.InitialCatalog = dataSource.dataSourceName;
                    builder.UserID = dataSource.dataSourceUserName;
                    builder.Password = dataSource.dataSourceUserPassword;
                    SqlConnection connection = new SqlConnection(builder.ConnectionString);
                    connection.Open();
                    try
                    {
                        SqlCommand cmd = new SqlCommand(categoryExport.builtDataQuery, connection);
                        SqlDataReader reader = cmd.ExecuteReader();
                        while (reader.Read())
                        {
                            // If the mapping has no keyCategoryID, every row is skipped, and the
                            // document still succeeds with an empty category array.
                            if (categoryExport.exportFieldMap.ContainsKey("keyCategoryID"))
                            {
                                // Rows with a null category ID produce no record. Every record
                                // that is built therefore has a keyCategoryID.
                                if (reader[categoryExport.getDataMappingFieldAlias("keyCategoryID")] != DBNull.Value)
                                {
                                    recordCategory = new ESDRecordCategory();
                                    if (categoryExport.exportFieldMap.ContainsKey("keyCategoryID"))
                                    {
                                        if (reader[categoryExport.getDataMappingFieldAlias("keyCategoryID")] != DBNull.Value)
                                        {
                                            recordCategory.keyCategoryID = reader[categoryExport.getDataMappingFieldAlias("keyCategoryID")].ToString().Trim();
                                        }
                                    }
                                    // Parent and tree IDs are copied as trimmed text. Nothing here
                                    // checks that the parent exists among the rows or that the
                                    // tree ID matches a tree record.
                                    if (categoryExport.exportFieldMap.ContainsKey("keyCategoryParentID"))
                                    {
                                        if (reader[categoryExport.getDataMappingFieldAlias("keyCategoryParentID")] != DBNull.Value)
                                        {
                                            recordCategory.keyCategoryParentID = reader[categoryExport.getDataMappingFieldAlias("keyCategoryParentID")].ToString().Trim();
                                        }
                                    }
                                    if (categoryExport.exportFieldMap.ContainsKey("keyCategoryTreeID"))
                                    {
                                        if (reader[categoryExport.getDataMappingFieldAlias("keyCategoryTreeID")] != DBNull.Value)
                                        {
                                            recordCategory.keyCategoryTreeID = reader[categoryExport.getDataMappingFieldAlias("keyCategoryTreeID")].ToString().Trim();
                                        }
                                    }
                                    if (categoryExport.exportFieldMap.ContainsKey("categoryCode"))
                                    {
                                        if (reader[categoryExport.getDataMappingFieldAlias("categoryCode")] != DBNull.Value)
                                        {
                                            recordCategory.categoryCode = reader[categoryExport.getDataMappingFieldAlias("categoryCode")].ToString().Trim();
                                        }
                                    }
                                    if (categoryExport.exportFieldMap.ContainsKey("name"))
                                    {
                                        if (reader[categoryExport.getDataMappingFieldAlias("name")] != DBNull.Value)
                                        {
                                            recordCategory.name = reader[categoryExport.getDataMappingFieldAlias("name")].ToString().Trim();
                                        }
                                    }
                                    if (categoryExport.exportFieldMap.ContainsKey("description1"))
                                    {
                                        if (reader[categoryExport.getDataMappingFieldAlias("description1")] != DBNull.Value)
                                        {
                                            recordCategory.description1 = reader[categoryExport.getDataMappingFieldAlias("description1")].ToString().Trim();
                                        }
                                    }
                                    if (categoryExport.exportFieldMap.ContainsKey("description1"))
                                    {
                                        if (reader[categoryExport.getDataMappingFieldAlias("description1")] != DBNull.Value)
                                        {
                                            recordCategory.description1 = reader[categoryExport.getDataMappingFieldAlias("description1")].ToString().Trim();
                                        }
                                    }
                                    if (categoryExport.exportFieldMap.ContainsKey("description2"))
                                    {
                                        if (reader[categoryExport.getDataMappingFieldAlias("description2")] != DBNull.Value)
                                        {
                                            recordCategory.description2 = reader[categoryExport.getDataMappingFieldAlias("description2")].ToString().Trim();
                                        }
                                    }
                                    if (categoryExport.exportFieldMap.ContainsKey("description3"))
                                    {
                                        if (reader[categoryExport.getDataMappingFieldAlias("description3")] != DBNull.Value)
                                        {
                                            recordCategory.description3 = reader[categoryExport.getDataMappingFieldAlias("description3")].ToString().Trim();
                                        }
                                    }
                                    if (categoryExport.exportFieldMap.ContainsKey("description4"))
                                    {
                                        if (reader[categoryExport.getDataMappingFieldAlias("description4")] != DBNull.Value)
                                        {
                                            recordCategory.description4 = reader[categoryExport.getDataMappingFieldAlias("description4")].ToString().Trim();
                                        }
                                    }
                                    if (categoryExport.exportFieldMap.ContainsKey("metaDescription"))
                                    {
                                        if (reader[categoryExport.getDataMappingFieldAlias("metaDescription")] != DBNull.Value)
                                        {
                                            recordCategory.metaDescription = reader[categoryExport.getDataMappingFieldAlias("metaDescription")].ToString().Trim();
                                        }
                                    }
                                    if (categoryExport.exportFieldMap.ContainsKey("metaKeywords"))
                                    {
                                        if (reader[categoryExport.getDataMappingFieldAlias("metaKeywords")] != DBNull.Value)
                                        {
                                            recordCategory.metaKeywords = reader[categoryExport.getDataMappingFieldAlias("metaKeywords")].ToString().Trim();
                                        }
                                    }
                                    if (categoryExport.exportFieldMap.ContainsKey("metaTitle"))
                                    {
                                        if (reader[categoryExport.getDataMappingFieldAlias("metaTitle")] != DBNull.Value)
                                        {
                                            recordCategory.metaTitle = reader[categoryExport.getDataMappingFieldAlias("metaTitle")].ToString().Trim();
                                        }
                                    }
                                    if (categoryExport.exportFieldMap.ContainsKey("ordering"))
                                    {
                                        if (reader[categoryExport.getDataMappingFieldAlias("ordering")] != DBNull.Value)
                                        {
                                            try
                                            {
                                                // A failed integer conversion is swallowed here as
                                                // well, and the record keeps its default ordering.
                                                recordCategory.ordering = Convert.ToInt32(reader[categoryExport.getDataMappingFieldAlias("ordering")]);
                                            }
                                            catch { }
                                        }
                                    }
                                    // The lookup uses the trimmed category ID, which matches the
                                    // trimmed keys stored by the link stage.
                                    List<String> productIDs = null;
                                    // A category with no link rows leaves keyProductIDs
                                    // unassigned. ToArray gives each record its own new array, so
                                    // two rows with the same category ID each get a separate copy.
                                    if (categoryToProductMap.TryGetValue(recordCategory.keyCategoryID, out productIDs))
                                    {
                                        recordCategory.keyProductIDs = productIDs.ToArray();
                                    }
                                    recordCategoryList.Add(recordCategory);
                                }
                            }
                        }
                        // The column list is added only after every row has been read, under the
                        // "dataFields" key.
                        configs.Add("dataFields", AdaptorDataSourceTypeMSSQLServer.generateColumnList(categoryExport.exportFieldMap));
                        // Marks success for the final block. Any exception thrown before this line
                        // leaves it false, and then no records are returned.
                        dataRetrieved = true;
                        // The success message carries the query text that was run.
                        document.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category", 1, categoryExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                    }
                    catch (Exception e)
                    {
                        // A failure while reading the main rows drops every record, including
                        // those already built, because dataRetrieved stays false.
                        document.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category", 4, e.Message, DATA_SOURCE_INTERNAL_NAME);
                        document.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }
                    connection.Close();
                }
            }
            catch (Exception e)
            {
                // Catches failures outside the inner trys, such as bad casts, connection-string
                // errors and failed Open calls. These are reported as an incorrect connector
                // configuration.
                document.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category", 3, e.Message, DATA_SOURCE_INTERNAL_NAME);
                document.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Runs only when the main query completed. The tree list is included even if the tree
            // stage was skipped, and in that case it is an empty array.
            if (dataRetrieved)
            {
                document.categoryTreeRecords = recordCategoryTreeList.ToArray();
                document.dataRecords = recordCategoryList.ToArray();
                document.configs = configs;
                document.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            return document;
        }
        /// <summary>
        /// Builds an image document from one required SQL Server mapping. categoryImageDirectory is
        /// optional; when null, paths are never prefixed. The directory is joined by plain
        /// concatenation, so it needs its own trailing separator: "D:\imgs\" + "a.png" gives
        /// "D:\imgs\a.png".
        /// </summary>
        public static ESDocumentImage getCategoryImages(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, String categoryImageDirectory)
        {
            ESDocumentImage document = new ESDocumentImage(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category Image", 5, "", DATA_SOURCE_INTERNAL_NAME), null, null);
            List<ESDRecordImage> recordImageList = new List<ESDRecordImage>();
            ESDRecordImage recordImage = null;

            Boolean dataRetrieved = false;
            Dictionary<String, String> configs = new Dictionary<String, String>();

            try
            {
                // As in getCategories, the cast and Open are outside the inner try, so failing to
                // cast or connect is reported as a configuration error.
                AdaptorDataSourceMSSQLServer dataSource = (AdaptorDataSourceMSSQLServer)dataExport.adaptorDataSource;
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
                builder.DataSource = dataSource.dataSourceLocation;
                builder.InitialCatalog = dataSource.dataSourceName;
                builder.UserID = dataSource.dataSourceUserName;
                builder.Password = dataSource.dataSourceUserPassword;
                SqlConnection connection = new SqlConnection(builder.ConnectionString);
                connection.Open();
                try
                {
                    SqlCommand cmd = new SqlCommand(dataExport.builtDataQuery, connection);
                    SqlDataReader reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        // A row needs keyCategoryID, keyImageID and filePath all mapped and
                        // non-null. Any other row is skipped without a message.
                        if (dataExport.exportFieldMap.ContainsKey("keyCategoryID") && reader[dataExport.getDataMappingFieldAlias("keyCategoryID")] != DBNull.Value
                            && dataExport.exportFieldMap.ContainsKey("keyImageID") && reader[dataExport.getDataMappingFieldAlias("keyImageID")] != DBNull.Value
                            && dataExport.exportFieldMap.ContainsKey("filePath") && reader[dataExport.getDataMappingFieldAlias("filePath")] != DBNull.Value)
                        {
                            recordImage = new ESDRecordImage();
                            recordImage.keyCategoryID = reader[dataExport.getDataMappingFieldAlias("keyCategoryID")].ToString().Trim();
                            recordImage.keyImageID = reader[dataExport.getDataMappingFieldAlias("keyImageID")].ToString().Trim();
                            // The raw path is stored first. Later steps may prefix it and then
                            // derive the file name and extension from it.
                            recordImage.imageFullFilePath = reader[dataExport.getDataMappingFieldAlias("filePath")].ToString().Trim();
                            if (dataExport.exportFieldMap.ContainsKey("description"))
                            {
                                if (reader[dataExport.getDataMappingFieldAlias("description")] != DBNull.Value)
                                {
                                    recordImage.description = reader[dataExport.getDataMappingFieldAlias("description")].ToString().Trim();
                                }
                            }
                            if (dataExport.exportFieldMap.ContainsKey("title"))
                            {
                                if (reader[dataExport.getDataMappingFieldAlias("title")] != DBNull.Value)
                                {
                                    recordImage.title = reader[dataExport.getDataMappingFieldAlias("title")].ToString().Trim();
                                }
                            }
                            if (dataExport.exportFieldMap.ContainsKey("imageFileName"))
                            {
                                if (reader[dataExport.getDataMappingFieldAlias("imageFileName")] != DBNull.Value)
                                {
                                    recordImage.imageFileName = reader[dataExport.getDataMappingFieldAlias("imageFileName")].ToString().Trim();
                                }
                            }
                            if (dataExport.exportFieldMap.ContainsKey("imageFileExtension"))
                            {
                                if (reader[dataExport.getDataMappingFieldAlias("imageFileExtension")] != DBNull.Value)
                                {
                                    recordImage.imageFileExtension = reader[dataExport.getDataMappingFieldAlias("imageFileExtension")].ToString().Trim();
                                }
                            }
                            if (dataExport.exportFieldMap.ContainsKey("ordering"))
                            {
                                if (reader[dataExport.getDataMappingFieldAlias("ordering")] != DBNull.Value)
                                {
                                    try
                                    {
                                        recordImage.ordering = Convert.ToInt32(reader[dataExport.getDataMappingFieldAlias("ordering")]);
                                    }
                                    catch { }
                                }
                            }
                            if (dataExport.exportFieldMap.ContainsKey("isPrimary"))
                            {
                                if (reader[dataExport.getDataMappingFieldAlias("isPrimary")] != DBNull.Value)
                                {
                                    // After trimming, only the exact value "Y" gives "Y". Any
                                    // other non-null value, including "y" or "1", gives "N". A
                                    // null or unmapped column leaves the record's default.
                                    String isPrimary = reader[dataExport.getDataMappingFieldAlias("isPrimary")].ToString().Trim();
                                    recordImage.isPrimary = "N";
                                    if (isPrimary == "Y") { recordImage.isPrimary = "Y"; }
                                }
                            }
                            if (categoryImageDirectory != null && !recordImage.imageFullFilePath.StartsWith("/") && !recordImage.imageFullFilePath.ToLower().StartsWith("http://".ToLower()) && !recordImage.imageFullFilePath.ToLower().StartsWith("https://".ToLower()) && !(recordImage.imageFullFilePath.Length > 2 && recordImage.imageFullFilePath.Substring(1, 1) == ":"))
                            {
                                recordImage.imageFullFilePath = categoryImageDirectory + recordImage.imageFullFilePath;
                            }
                            if (String.IsNullOrWhiteSpace(recordImage.imageFileExtension))
                            {
                                // The extension is derived from the final, possibly prefixed path,
                                // and all dots are removed. "D:\imgs\cat\1.png" gives "png", and a
                                // path with no extension gives "".
                                recordImage.imageFileExtension = Path.GetExtension(recordImage.imageFullFilePath).Replace(".", "");
                            }
                            if (String.IsNullOrWhiteSpace(recordImage.imageFileName))
                            {
                                // The name is taken from the final path without its extension, so
                                // "D:\imgs\cat\1.png" gives "1".
                                recordImage.imageFileName = Path.GetFileNameWithoutExtension(recordImage.imageFullFilePath);
                            }

                            // URLs are kept without checking that they resolve. Local paths are
                            // kept only if File.Exists finds them, on the machine running this
                            // code, at the moment of export.
                            if (recordImage.imageFullFilePath.ToLower().StartsWith("http://".ToLower()) || recordImage.imageFullFilePath.ToLower().StartsWith("https://".ToLower()) || File.Exists(recordImage.imageFullFilePath))
                            {
                                recordImageList.Add(recordImage);
                            }
                            else
                            {
                                // Images whose file is not found are left out of the document. The
                                // image ID and path are passed to setDataExportMessage.
                                Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category Image", 7, "Key Image ID: " + recordImage.keyImageID + " File Path: " + recordImage.imageFullFilePath, DATA_SOURCE_INTERNAL_NAME);
                            }
                        }
                    }
                    // The generated column list has "filePath" renamed to "imageFullFilePath" to
                    // match the record field. Replace is a plain substring swap, so any other
                    // column name that contains "filePath" is changed as well.
                    configs.Add("dataFields", AdaptorDataSourceTypeMSSQLServer.generateColumnList(dataExport.exportFieldMap).Replace("filePath", "imageFullFilePath"));
                    dataRetrieved = true;
                    // The success message carries the query text that was run.
                    document.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category Image", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                }
                catch (Exception e)
                {
                    // A failure while reading drops all images, including those already built,
                    // because dataRetrieved stays false.
                    document.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category Image", 4, e.Message, DATA_SOURCE_INTERNAL_NAME);
                    document.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }
                connection.Close();
            }
            catch (Exception e)
            {
                // Catches failures in the cast, in building the connection string or in opening
                // the connection, and reports them as an incorrect connector configuration.
                document.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category Image", 3, e.Message, DATA_SOURCE_INTERNAL_NAME);
                document.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Records and configs are attached, and success is set, only when the query and its
            // row loop finished without an exception.
            if (dataRetrieved)
            {
                document.dataRecords = recordImageList.ToArray();
                document.configs = configs;
                document.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            return document;
        }
        #endregion
    }
}
