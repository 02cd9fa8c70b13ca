/*
 * Reads category data from SQLite databases into ecommerce standards documents, using field
 * mappings that give each database column alias and a prebuilt query. getCategories runs up to
 * three queries in a fixed order: category trees, then category-to-product links, then categories.
 * The links are grouped by category ID so each category record can carry its product IDs. A
 * failure in an earlier phase clears a flag that skips the later phases. getCategoryImages reads
 * image rows, fills in missing names, extensions and base directories, and keeps only web URLs or
 * files that exist on disk.
 */
using EcommerceStandardsDocuments;
using System;
using System.Collections.Generic;
using System.Data.SQLite;

namespace AdaptorGeneric1
{

    partial class AdaptorDataSourceTypeSQLiteDB
    {
        //################################################ EXPORTS ################################################
        
        /* CATEGORY */

        public static ESDocumentCategory getCategories(AdaptorGeneric1 adaptor, ConnectorLibrary.AdaptorDataMapping categoryExport, ConnectorLibrary.AdaptorDataMapping categoryProductExport, ConnectorLibrary.AdaptorDataMapping categoryTreeExport)
        {
            // The result starts as an unknown-error document with no records. It becomes a success
            // only at the end, and only when the main category phase finishes, so any earlier
            // return carries just the message and status set by a catch.
            ESDocumentCategory output = new ESDocumentCategory(ConnectorLibrary.WebResultConstants.RESULT_ERROR_UNKNOWN, ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category", 5, "", DATA_SOURCE_INTERNAL_NAME), null, null);

            // Records gather here but are published only on success, so a partial read is never
            // returned.
            List<ESDRecordCategory> dataRecords = new List<ESDRecordCategory>();
            List<ESDRecordCategoryTree> categoryTreeRecords = new List<ESDRecordCategoryTree>();

            ESDRecordCategory dataRecord = null;
            ESDRecordCategoryTree dataRecordCategoryTree = null;

            // exportSuccess is set only by the main category phase. exportProcessing is cleared by
            // a failed tree or product phase so that the phases after it are skipped.
            bool exportSuccess = false;
            bool exportProcessing = true;

            // Holds one column list per phase, keyed "dataFieldsCategoryTree" and "dataFields".
            // Each key is added at most once per call, so Dictionary.Add cannot hit a duplicate
            // here.
            Dictionary<string, string> configs = new Dictionary<string, string>();

            // Filled by the product-link phase and read by the category phase, which is why the
            // product phase must run first.
            Dictionary<string, List<string>> productIDListByCategoryID = new Dictionary<string, List<string>>();

            try
            {

                /* collect the category tree data */ 
                if (categoryTreeExport != null && categoryTreeExport.adaptorDataSource != null && categoryTreeExport.adaptorDataSource.dataSourceTypeID == (int)ConnectorLibrary.AdaptorDataSource.DataSourceTypes.SQLITE3 && categoryTreeExport.exportFieldMap.ContainsKey("keyCategoryTreeID"))
                {
                    // The tree phase runs only when the mapping exists, is typed SQLITE3 and maps
                    // keyCategoryTreeID. The cast relies on that type ID. When the phase is
                    // skipped, the tree array is published empty.
                    ConnectorLibrary.AdaptorDataSourceSQLiteDB adsSQLiteDatabase = (ConnectorLibrary.AdaptorDataSourceSQLiteDB)categoryTreeExport.adaptorDataSource;
                    var dbconnection = new SQLiteConnection(getDatabaseConnectionString(adsSQLiteDatabase.dataSourceFilePath));
                    var sqlcommand = new SQLiteCommand(categoryTreeExport.builtDataQuery, dbconnection);
                    // Open sits outside the inner try, so a missing or unreadable database file
                    // goes to the outer catch and is reported as incorrect configuration rather
                    // than as a processing error.
                    dbconnection.Open();

                    try
                    {
                        // The prebuilt query runs as given. Columns are then read by the alias
                        // that getDataMappingFieldAlias returns for each mapped field name.
                        SQLiteDataReader rdr = sqlcommand.ExecuteReader();

                        while (rdr.Read())
                        {
                            // Rows without a tree ID are skipped. Every optional field below needs
                            // both a mapping entry and a non-null value, otherwise it stays at its
                            // default.
                            if (rdr[categoryTreeExport.getDataMappingFieldAlias("keyCategoryTreeID")] != DBNull.Value)
                            {
                                dataRecordCategoryTree = new ESDRecordCategoryTree();
                                // Values of any column type become trimmed strings, so the integer
                                // 7 becomes "7" and " T1 " becomes "T1".
                                dataRecordCategoryTree.keyCategoryTreeID = rdr[categoryTreeExport.getDataMappingFieldAlias("keyCategoryTreeID")].ToString().Trim();

                                if (categoryTreeExport.exportFieldMap.ContainsKey("categoryTreeCode") && rdr[categoryTreeExport.getDataMappingFieldAlias("categoryTreeCode")] != DBNull.Value)
                                {
                                    dataRecordCategoryTree.categoryTreeCode = rdr[categoryTreeExport.getDataMappingFieldAlias("categoryTreeCode")].ToString().Trim();
                                }
                                if (categoryTreeExport.exportFieldMap.ContainsKey("name") && rdr[categoryTreeExport.getDataMappingFieldAlias("name")] != DBNull.Value)
                                {
                                    dataRecordCategoryTree.name = rdr[categoryTreeExport.getDataMappingFieldAlias("name")].ToString().Trim();
                                }
                                if (categoryTreeExport.exportFieldMap.ContainsKey("description") && rdr[categoryTreeExport.getDataMappingFieldAlias("description")] != DBNull.Value)
                                {
                                    dataRecordCategoryTree.description = rdr[categoryTreeExport.getDataMappingFieldAlias("description")].ToString().Trim();
                                }
                                if (categoryTreeExport.exportFieldMap.ContainsKey("ordering") && rdr[categoryTreeExport.getDataMappingFieldAlias("ordering")] != DBNull.Value)
                                {
                                    try
                                    {
                                        // Convert.ToInt32 rounds reals to the nearest even
                                        // integer, so 3.6 gives 4 and 2.5 gives 2. Text such as
                                        // "abc" throws, and the catch leaves ordering at its
                                        // default instead of failing the row.
                                        dataRecordCategoryTree.ordering = Convert.ToInt32(rdr[categoryTreeExport.getDataMappingFieldAlias("ordering")]);
                                    }
                                    catch
                                    {
                                        // do nothing
                                    }
                                }

                                categoryTreeRecords.Add(dataRecordCategoryTree);
                            }
                        }
                        rdr.Close();

                        // Recorded only after every row is read, so a reader failure never adds
                        // this key.
                        configs.Add("dataFieldsCategoryTree", generateColumnList(categoryTreeExport.exportFieldMap));
                    }
                    catch (Exception ex)
                    {
                        // A failing tree query ends the export. The message carries the exception
                        // text and exportProcessing is cleared, so neither the product nor the
                        // category phase runs and exportSuccess stays false.
                        output.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category", 4, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                        output.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        exportProcessing = false;
                    }
                    // Reached after both the success path and the inner catch, so the connection
                    // closes either way.
                    dbconnection.Close();
                }

                /* process the category product records */
                if (exportProcessing && categoryProductExport != null && categoryProductExport.adaptorDataSource != null && categoryProductExport.adaptorDataSource.dataSourceTypeID == (int)ConnectorLibrary.AdaptorDataSource.DataSourceTypes.SQLITE3 && categoryProductExport.exportFieldMap.ContainsKey("keyCategoryID") && categoryProductExport.exportFieldMap.ContainsKey("keyProductID"))
                {
                    // The product phase needs the earlier phase to have succeeded, a SQLITE3
                    // mapping, and mappings for both keyCategoryID and keyProductID.
                    ConnectorLibrary.AdaptorDataSourceSQLiteDB adsSQLiteDatabase = (ConnectorLibrary.AdaptorDataSourceSQLiteDB)categoryProductExport.adaptorDataSource;
                    var dbconnection = new SQLiteConnection(getDatabaseConnectionString(adsSQLiteDatabase.dataSourceFilePath));
                    var sqlcommand = new SQLiteCommand(categoryProductExport.builtDataQuery, dbconnection);
                    dbconnection.Open();

                    try
                    {
                        SQLiteDataReader rdr = sqlcommand.ExecuteReader();

                        while (rdr.Read())
                        {
                            // A row counts only when both keys are non-null. Keys that are blank
                            // after trimming are dropped by the next check.
                            if (rdr[categoryProductExport.getDataMappingFieldAlias("keyCategoryID")] != DBNull.Value && rdr[categoryProductExport.getDataMappingFieldAlias("keyProductID")] != DBNull.Value)
                            {

                                string keyCategoryID = rdr[categoryProductExport.getDataMappingFieldAlias("keyCategoryID")].ToString().Trim();
                                string keyProdID = rdr[categoryProductExport.getDataMappingFieldAlias("keyProductID")].ToString().Trim();

                                if (!String.IsNullOrWhiteSpace(keyCategoryID) && !String.IsNullOrWhiteSpace(keyProdID))
                                {
                                    List<string> prodIDlist;
                                    // Groups product IDs under their category in row order. Rows
                                    // (C1,P1), (C1,P2), (C2,P1) give C1→[P1,P2] and C2→[P1]. A
                                    // repeated pair is stored twice, because nothing removes
                                    // duplicates.
                                    if (productIDListByCategoryID.TryGetValue(keyCategoryID, out prodIDlist))
                                    {
                                        prodIDlist.Add(keyProdID);
                                    }
                                    else
                                    {
                                        productIDListByCategoryID.Add(keyCategoryID, new List<string>() { keyProdID });
                                    }
                                }

                            }
                        }
                        rdr.Close();
                    }
                    catch (Exception ex)
                    {
                        // Same handling as a tree failure: the error is recorded and
                        // exportProcessing is cleared, so the category phase is skipped.
                        output.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category", 4, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                        output.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        exportProcessing = false;
                    }
                    dbconnection.Close();
                }

                /* process the main category record */
                if (exportProcessing)
                {
                    // Unlike the other two mappings, categoryExport is not checked for null or
                    // type. An exception from it is caught by the outer catch and reported as
                    // incorrect configuration.
                    ConnectorLibrary.AdaptorDataSourceSQLiteDB adsSQLiteDatabase = (ConnectorLibrary.AdaptorDataSourceSQLiteDB)categoryExport.adaptorDataSource;
                    var dbconnection = new SQLiteConnection(getDatabaseConnectionString(adsSQLiteDatabase.dataSourceFilePath));
                    var sqlcommand = new SQLiteCommand(categoryExport.builtDataQuery, dbconnection);
                    dbconnection.Open();
                    try
                    {
                        SQLiteDataReader rdr = sqlcommand.ExecuteReader();

                        while (rdr.Read())
                        {
                            // Rows are kept only when keyCategoryID is mapped and non-null. That
                            // keeps keyCategoryID set for the product lookup below.
                            if (categoryExport.exportFieldMap.ContainsKey("keyCategoryID") && rdr[categoryExport.getDataMappingFieldAlias("keyCategoryID")] != DBNull.Value)
                            {
                                dataRecord = new ESDRecordCategory();

                                if (categoryExport.exportFieldMap.ContainsKey("keyCategoryID") && rdr[categoryExport.getDataMappingFieldAlias("keyCategoryID")] != DBNull.Value)
                                {
                                    dataRecord.keyCategoryID = rdr[categoryExport.getDataMappingFieldAlias("keyCategoryID")].ToString().Trim();
                                }
                                // The parent and tree IDs are copied as trimmed strings. They link
                                // a category to its parent and to a tree record from the first
                                // phase, but nothing here checks that those targets exist.
                                if (categoryExport.exportFieldMap.ContainsKey("keyCategoryParentID") && rdr[categoryExport.getDataMappingFieldAlias("keyCategoryParentID")] != DBNull.Value)
                                {
                                    dataRecord.keyCategoryParentID = rdr[categoryExport.getDataMappingFieldAlias("keyCategoryParentID")].ToString().Trim();
                                }
                                if (categoryExport.exportFieldMap.ContainsKey("keyCategoryTreeID") && rdr[categoryExport.getDataMappingFieldAlias("keyCategoryTreeID")] != DBNull.Value)
                                {
                                    dataRecord.keyCategoryTreeID = rdr[categoryExport.getDataMappingFieldAlias("keyCategoryTreeID")].ToString().Trim();
                                }

                                if (categoryExport.exportFieldMap.ContainsKey("categoryCode") && rdr[categoryExport.getDataMappingFieldAlias("categoryCode")] != DBNull.Value)
                                {
                                    dataRecord.categoryCode = rdr[categoryExport.getDataMappingFieldAlias("categoryCode")].ToString().Trim();
                                }
                                if (categoryExport.exportFieldMap.ContainsKey("name") && rdr[categoryExport.getDataMappingFieldAlias("name")] != DBNull.Value)
                                {
                                    dataRecord.name = rdr[categoryExport.getDataMappingFieldAlias("name")].ToString().Trim();
                                }
                                if (categoryExport.exportFieldMap.ContainsKey("description1") && rdr[categoryExport.getDataMappingFieldAlias("description1")] != DBNull.Value)
                                {
                                    dataRecord.description1 = rdr[categoryExport.getDataMappingFieldAlias("description1")].ToString().Trim();
                                }
                                if (categoryExport.exportFieldMap.ContainsKey("description1") && rdr[categoryExport.getDataMappingFieldAlias("description1")] != DBNull.Value)
                                {
                                    dataRecord.description1 = rdr[categoryExport.getDataMappingFieldAlias("description1")].ToString().Trim();
                                }
                                if (categoryExport.exportFieldMap.ContainsKey("description2") && rdr[categoryExport.getDataMappingFieldAlias("description2")] != DBNull.Value)
                                {
                                    dataRecord.description2 = rdr[categoryExport.getDataMappingFieldAlias("description2")].ToString().Trim();
                                }
                                if (categoryExport.exportFieldMap.ContainsKey("description3") && rdr[categoryExport.getDataMappingFieldAlias("description3")] != DBNull.Value)
                                {
                                    dataRecord.description3 = rdr[categoryExport.getDataMappingFieldAlias("description3")].ToString().Trim();
                                }
                                if (categoryExport.exportFieldMap.ContainsKey("description4") && rdr[categoryExport.getDataMappingFieldAlias("description4")] != DBNull.Value)
                                {
                                    dataRecord.description4 = rdr[categoryExport.getDataMappingFieldAlias("description4")].ToString().Trim();
                                }
                                if (categoryExport.exportFieldMap.ContainsKey("metaDescription") && rdr[categoryExport.getDataMappingFieldAlias("metaDescription")] != DBNull.Value)
                                {
                                    dataRecord.metaDescription = rdr[categoryExport.getDataMappingFieldAlias("metaDescription")].ToString().Trim();
                                }
                                if (categoryExport.exportFieldMap.ContainsKey("metaKeywords") && rdr[categoryExport.getDataMappingFieldAlias("metaKeywords")] != DBNull.Value)
                                {
                                    dataRecord.metaKeywords = rdr[categoryExport.getDataMappingFieldAlias("metaKeywords")].ToString().Trim();
                                }
                                if (categoryExport.exportFieldMap.ContainsKey("metaTitle") && rdr[categoryExport.getDataMappingFieldAlias("metaTitle")] != DBNull.Value)
                                {
                                    dataRecord.metaTitle = rdr[categoryExport.getDataMappingFieldAlias("metaTitle")].ToString().Trim();
                                }
                                if (categoryExport.exportFieldMap.ContainsKey("ordering") && rdr[categoryExport.getDataMappingFieldAlias("ordering")] != DBNull.Value)
                                {
                                    try
                                    {
                                        // Same conversion rule as tree ordering: reals round to
                                        // the nearest even integer and unconvertible values leave
                                        // ordering at its default.
                                        dataRecord.ordering = Convert.ToInt32(rdr[categoryExport.getDataMappingFieldAlias("ordering")]);
                                    }
                                    catch
                                    {
                                        // do nothing...
                                    }
                                }

                                List<string> prodIDlist2 = null;
                                // Looks up the trimmed category ID, trimmed the same way as the
                                // product-phase keys, so " C1" here matches "C1" there. With the
                                // example above, C1 gets ["P1","P2"]. A category with no links, or
                                // a skipped product phase, leaves keyProductIDs unset.
                                if (productIDListByCategoryID.TryGetValue(dataRecord.keyCategoryID, out prodIDlist2))
                                {
                                    dataRecord.keyProductIDs = prodIDlist2.ToArray();
                                }

                                dataRecords.Add(dataRecord);
                            }
                        }

                        // The column list sent with the records describes the category fields, not
                        // the tree or product mappings.
                        configs.Add("dataFields", generateColumnList(categoryExport.exportFieldMap));

                        // Only this point marks the export as successful. The message is passed
                        // the executed query text instead of an error.
                        exportSuccess = true;
                        output.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category", 1, categoryExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                    }
                    catch (Exception ex)
                    {
                        // A failure while reading categories leaves exportSuccess false, so the
                        // trees and product links already read are discarded as well.
                        output.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category", 4, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                        output.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }
                    dbconnection.Close();
                }

            }
            catch (Exception ex)
            {
                // Catches failures outside the inner tries, such as a bad cast, a null mapping or
                // a failed Open. These are all reported as incorrect configuration.
                output.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category", 3, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                output.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // All collected arrays and configs are attached together, and the status changes from
            // the initial error to success only here.
            if (exportSuccess)
            {
                output.categoryTreeRecords = categoryTreeRecords.ToArray();
                output.dataRecords = dataRecords.ToArray();
                output.configs = configs;
                output.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_SUCCESS;
            }

            return output;
        }

        /* CATEGORY IMAGES */

        public static ESDocumentImage getCategoryImages(AdaptorGeneric1 adaptor, ConnectorLibrary.AdaptorDataMapping dataExport, string categoryImageDirectory)
        {

            // Starts as an unknown-error document with no records, the same way getCategories
            // does.
            ESDocumentImage output = new ESDocumentImage(ConnectorLibrary.WebResultConstants.RESULT_ERROR_UNKNOWN, ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category Image", 5, "", DATA_SOURCE_INTERNAL_NAME), null, null);

            List<ESDRecordImage> dataRecords = new List<ESDRecordImage>();
            ESDRecordImage dataRecord = null;

            bool exportSuccess = false;

            Dictionary<string, string> configs = new Dictionary<string, string>();

            try
            {

                // There is no check of the data source type before this cast. A mismatch is caught
                // by the outer catch and reported as incorrect configuration.
                ConnectorLibrary.AdaptorDataSourceSQLiteDB adsSQLiteDatabase = (ConnectorLibrary.AdaptorDataSourceSQLiteDB)dataExport.adaptorDataSource;
                var dbconnection = new SQLiteConnection(getDatabaseConnectionString(adsSQLiteDatabase.dataSourceFilePath));
                var sqlcommand = new SQLiteCommand(dataExport.builtDataQuery, dbconnection);
                // As in getCategories, Open is outside the inner try, so failing to open the
                // database counts as a configuration error.
                dbconnection.Open();
                try
                {
                    SQLiteDataReader rdr = sqlcommand.ExecuteReader();
                    
                    while (rdr.Read())
                    {
                        // A row becomes an image only when the category ID, the image ID and the
                        // file path are all mapped and non-null. Other rows are skipped silently.
                        if (dataExport.exportFieldMap.ContainsKey("keyCategoryID") && rdr[dataExport.getDataMappingFieldAlias("keyCategoryID")] != DBNull.Value && dataExport.exportFieldMap.ContainsKey("keyImageID") && rdr[dataExport.getDataMappingFieldAlias("keyImageID")] != DBNull.Value && dataExport.exportFieldMap.ContainsKey("filePath") && rdr[dataExport.getDataMappingFieldAlias("filePath")] != DBNull.Value)
                        {
                            dataRecord = new ESDRecordImage();

                            dataRecord.keyCategoryID = rdr[dataExport.getDataMappingFieldAlias("keyCategoryID")].ToString().Trim();
                            dataRecord.keyImageID = rdr[dataExport.getDataMappingFieldAlias("keyImageID")].ToString().Trim();
                            // The stored path may still be relative. It is resolved against
                            // categoryImageDirectory below, before the file is checked.
                            dataRecord.imageFullFilePath = rdr[dataExport.getDataMappingFieldAlias("filePath")].ToString().Trim();

                            if (dataExport.exportFieldMap.ContainsKey("description") && rdr[dataExport.getDataMappingFieldAlias("description")] != DBNull.Value)
                            {
                                dataRecord.description = rdr[dataExport.getDataMappingFieldAlias("description")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("title") && rdr[dataExport.getDataMappingFieldAlias("title")] != DBNull.Value)
                            {
                                dataRecord.title = rdr[dataExport.getDataMappingFieldAlias("title")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("imageFileName") && rdr[dataExport.getDataMappingFieldAlias("imageFileName")] != DBNull.Value)
                            {
                                dataRecord.imageFileName = rdr[dataExport.getDataMappingFieldAlias("imageFileName")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("imageFileExtension") && rdr[dataExport.getDataMappingFieldAlias("imageFileExtension")] != DBNull.Value)
                            {
                                dataRecord.imageFileExtension = rdr[dataExport.getDataMappingFieldAlias("imageFileExtension")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("ordering") && rdr[dataExport.getDataMappingFieldAlias("ordering")] != DBNull.Value)
                            {
                                try
                                {
                                    dataRecord.ordering = Convert.ToInt32(rdr[dataExport.getDataMappingFieldAlias("ordering")]);
                                }
                                catch
                                {
                                    //do nothing
                                }
                            }
                            // Normalises the flag. Only exactly "Y" after trimming becomes "Y", so
                            // "y", "1" or "yes" become "N". When the column is unmapped or null,
                            // isPrimary stays unset.
                            if (dataExport.exportFieldMap.ContainsKey("isPrimary") && rdr[dataExport.getDataMappingFieldAlias("isPrimary")] != DBNull.Value)
                            {
                                string isPrimary = rdr[dataExport.getDataMappingFieldAlias("isPrimary")].ToString().Trim();

                                dataRecord.isPrimary = "N";
                                if (isPrimary == "Y")
                                {
                                    dataRecord.isPrimary = "Y";
                                }
                            }

                            // if not a full file path, then it is based off the web directory
                            if (categoryImageDirectory != null && !dataRecord.imageFullFilePath.StartsWith("/") && !dataRecord.imageFullFilePath.ToLower().StartsWith("http://") && !dataRecord.imageFullFilePath.ToLower().StartsWith("https://") && !(dataRecord.imageFullFilePath.Length > 2 && dataRecord.imageFullFilePath.Substring(1, 1) == ":"))
                            {
                                dataRecord.imageFullFilePath = categoryImageDirectory + dataRecord.imageFullFilePath;
                            }

                            // see if the image file name is empty because it has a file path on it
                            if (String.IsNullOrWhiteSpace(dataRecord.imageFileExtension))
                            {
                                // Derives the extension from the resolved path when none was
                                // mapped: "cat\a.jpg" gives ".jpg", and the dot is removed to give
                                // "jpg". A path with no extension gives an empty string.
                                dataRecord.imageFileExtension = System.IO.Path.GetExtension(dataRecord.imageFullFilePath).Replace(".", "");
                            }
                            // "cat\a.jpg" gives "a". This also works on URLs, taking the last path
                            // segment.
                            if (String.IsNullOrWhiteSpace(dataRecord.imageFileName))
                            {
                                // get the filename with no extension
                                dataRecord.imageFileName = System.IO.Path.GetFileNameWithoutExtension(dataRecord.imageFullFilePath);
                            }

                            // URLs are accepted without being fetched. Local paths are kept only
                            // if the file exists right now, so a missing file removes that image
                            // from the export.
                            if (dataRecord.imageFullFilePath.ToLower().StartsWith("http://") || dataRecord.imageFullFilePath.ToLower().StartsWith("https://") || System.IO.File.Exists(dataRecord.imageFullFilePath))
                            {
                                dataRecords.Add(dataRecord);
                            }
                            else
                            {
                                // Images dropped for a missing file are described by their key
                                // image ID and resolved path in the message built here.
                                ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category Image", 7, "Key Image ID: " + dataRecord.keyImageID + " File Path: " + dataRecord.imageFullFilePath, DATA_SOURCE_INTERNAL_NAME);
                            }
                        }
                    }
                    // The mapping field "filePath" is renamed in the column list to match the
                    // record property imageFullFilePath. Replace changes every occurrence of that
                    // substring in the list.
                    configs.Add("dataFields", generateColumnList(dataExport.exportFieldMap).Replace("filePath", "imageFullFilePath"));

                    // Success is marked only after every row has been read. The message is passed
                    // the executed query text.
                    exportSuccess = true;
                    output.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category Image", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                }
                catch (Exception ex)
                {
                    // A read failure leaves exportSuccess false, so no image records are returned.
                    output.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category Image", 4, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                    output.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }
                // Runs after both the success path and the inner catch, so the connection is
                // closed either way.
                dbconnection.Close();

            }
            catch (Exception ex)
            {
                // Catches the cast, connection-string and Open failures from outside the inner
                // try, and reports them as incorrect configuration.
                output.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category Image", 3, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                output.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Records and configs are attached together, and the status becomes success only when
            // the whole read finished.
            if (exportSuccess)
            {
                output.dataRecords = dataRecords.ToArray();
                output.configs = configs;
                output.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_SUCCESS;
            }

            return output;
        }

    }

}
