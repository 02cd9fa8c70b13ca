/*
 * Exports stock levels, sales representatives and product images from the accounting system's SQL
 * Server database into ecommerce standards documents, and returns an empty alternate code
 * document. Each of the three querying methods takes its data mapping from adaptorDataMappingList,
 * builds a connection string from the adaptor properties, runs the mapping's prebuilt query and
 * copies the mapped reader columns into records. Each of these methods starts its result as an
 * unknown error and replaces the status and message when a failure is met. Only a fully completed
 * read overwrites them with success, the records and a dataFields config. The image export reads
 * product IDs from the database first, then matches files in a configured directory against them.
 */
using ConnectorLibrary;
using EcommerceStandardsDocuments;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace AdaptorMYOBEXO86
{
    public partial class AdaptorMYOBEXO86 : ConnectorLibrary.Adaptor
    {

        /// <summary>
        /// Returns stock quantity records. When obtainAll is exactly "Y" it returns every row of
        /// the productstock query. For any other value, null included, it returns only the product
        /// whose key column equals keyProductID. The returned document always has a status and
        /// message, and its records and configs are replaced only on success.
        /// </summary>
        public override ESDocumentStockQuantity getProductStockQuantities(string keyProductID, string obtainAll)
        {
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get Stock Levels in " + CONNECTOR_INTERNAL_NAME + ".", "", MessageLogEvent.DEBUG);
            // Starting as an unknown error means any path that neither fails explicitly nor
            // succeeds still reports a failure. The empty array keeps dataRecords non-null for
            // callers.
            ESDocumentStockQuantity result = new ESDocumentStockQuantity(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain Stock Levels from the accounting system. Please inform us of this issue.", new ESDRecordStockQuantity[0], null);
            List<ESDRecordStockQuantity> dataRecords = new List<ESDRecordStockQuantity>();
            ESDRecordStockQuantity dataRecord = null;
            Boolean commandSuccess = false;
            Dictionary<string, string> exportDescriptions = new Dictionary<string, string>();
            String dbQueryString = "";
            AdaptorDataMapping adm = null;
            // True means every row is returned and the mapping's own column list is reported.
            // False means a single product lookup whose other quantities are zeroed.
            Boolean allProductModification = true;

            // A null ID becomes an empty string so the parameter value added below is never null.
            // An empty string then matches only products whose key is empty.
            if (keyProductID == null)
            {
                keyProductID = "";
            }

            // does the export query exist and has the export been configured correctly
            if (adaptorDataMappingList.ContainsKey("productstock"))
            {
                adm = adaptorDataMappingList["productstock"];
                dbQueryString = adm.builtDataQuery;
                allProductModification = true;
                // The first element of the keyProductID mapping is the column expression used in
                // the filter. The mapping must contain that key whenever productstock is
                // configured.
                string keyProductIDColumn = adm.exportFieldMap["keyProductID"][0];
                // The comparison is case-sensitive, so "y" narrows the query to one product just
                // as "N" or null does.
                if (obtainAll != "Y")
                {
                    // The filter is appended to the built query text. It starts a new WHERE when
                    // the mapping has no where clause, and is otherwise ANDed on in parentheses.
                    if (String.IsNullOrWhiteSpace(adm.builtDataQueryWhereClause))
                    {
                        // where clause doesn't exist
                        dbQueryString = dbQueryString + "WHERE " + keyProductIDColumn + "=@keyProductID";
                    }
                    else
                    {
                        // where clause exists
                        dbQueryString = dbQueryString + " AND (" + keyProductIDColumn + "=@keyProductID)";
                    }
                    allProductModification = false;
                }
            }

            // An empty query string means productstock is missing from the mappings or its built
            // query is empty. Both cases lead to the incorrect configuration result in the else
            // branch.
            if (dbQueryString.Length > 0)
            {
                try
                {
                    // A new connection string and connection are built from the adaptor properties
                    // on every call.
                    SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
                    builder.DataSource = properties.getAdaptorProperty("DataSourceURI");
                    builder.InitialCatalog = properties.getAdaptorProperty("DataSourceSchema");
                    builder.UserID = properties.getAdaptorProperty("DataSourceUserID");
                    builder.Password = properties.getAdaptorProperty("DataSourcePassword");
                    SqlConnection myConnection = new SqlConnection(builder.ConnectionString);
                    myConnection.Open();
                    // Errors while running the query or reading rows are caught here and reported
                    // as processing errors. This keeps them apart from the outer catch, which
                    // reports failures to open or close the connection.
                    try
                    {
                        SqlCommand SQLCommand = new SqlCommand(dbQueryString, myConnection);
                        if (!allProductModification)
                        {
                            // The product ID goes in as a parameter, not as SQL text. It is added
                            // only in single product mode, because only then does the query
                            // mention @keyProductID.
                            SQLCommand.Parameters.AddWithValue("@keyProductID", keyProductID);
                        }
                        SqlDataReader reader = SQLCommand.ExecuteReader();
                        while (reader.Read())
                        {
                            dataRecord = new ESDRecordStockQuantity();
                            // A row is kept only when keyProductID is mapped. Without that mapping
                            // no records are added, yet the export still reports success with an
                            // empty array.
                            if (adm.exportFieldMap.ContainsKey("keyProductID"))
                            {
                                // Values are read through the mapping's field alias, which is the
                                // column name in the select list, and then trimmed of padding.
                                dataRecord.keyProductID = reader[adm.getDataMappingFieldAlias("keyProductID")].ToString().Trim();

                                if (adm.exportFieldMap.ContainsKey("qtyAvailable"))
                                {
                                    // Convert.ToDecimal throws on DBNull or non-numeric text. The
                                    // inner catch then turns that into a processing error for the
                                    // whole export, not just the one row.
                                    dataRecord.qtyAvailable = Convert.ToDecimal(reader[adm.getDataMappingFieldAlias("qtyAvailable")]);
                                }

                                // For a single product lookup the other quantities are set to zero
                                // explicitly. This matches the fixed list of quantity fields
                                // reported in dataFields below.
                                if (!allProductModification)
                                {
                                    dataRecord.qtyOnHand = decimal.Zero;
                                    dataRecord.qtyReserved = decimal.Zero;
                                    dataRecord.qtyOrdered = decimal.Zero;
                                    dataRecord.qtyBackordered = decimal.Zero;
                                    dataRecord.qtyReserved = decimal.Zero;
                                    dataRecord.qtyConsigned = decimal.Zero;
                                }
                                dataRecords.Add(dataRecord);
                            }
                        }// end while

                        // dataFields tells the receiver which record fields carry data. A full
                        // export reports the mapping's own column list, while a single lookup
                        // reports a fixed list of every quantity field. Only keyProductID and
                        // qtyAvailable are read from the database in either mode.
                        if (allProductModification)
                        {
                            exportDescriptions.Add("dataFields", generateColumnList(adm.exportFieldMap));
                        }
                        else
                        {
                            exportDescriptions.Add("dataFields", "keyProductID,qtyAvailable,qtyOnHand,qtyOrdered,qtyBackordered,qtyReserved,qtyConsigned");
                        }
                        // This is set only after every row was read. A failure partway through
                        // leaves commandSuccess false, so no partial records reach the result.
                        commandSuccess = true;
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Stock Level data obtained from " + CONNECTOR_EXTERNAL_NAME + " data source.", dbQueryString, MessageLogEvent.DEBUG);
                    }
                    catch (Exception ex)
                    {
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain Stock Level data from " + CONNECTOR_EXTERNAL_NAME + " data source.", ex.Message + " query: " + dbQueryString, MessageLogEvent.ERROR);
                        result.message = "An error occurred whilst trying to obtain Stock Level data from " + CONNECTOR_EXTERNAL_NAME + ". Either " + CONNECTOR_EXTERNAL_NAME + "'s data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.";
                        result.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }
                    // Closing after the inner try and catch means the connection is closed whether
                    // or not reading failed. An error from Close itself falls to the outer catch.
                    myConnection.Close();
                }
                catch (Exception ex)
                {
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to " + CONNECTOR_EXTERNAL_NAME + " datasource or close its connection.", ex.Message, MessageLogEvent.ERROR);
                    result.message = "The Stock Levels could not be retrived from " + CONNECTOR_EXTERNAL_NAME + " due to Accounting connector application being unable to connect to " + CONNECTOR_EXTERNAL_NAME + ". Please review the credentials of " + CONNECTOR_EXTERNAL_NAME + " within the Accounting Connector application.";
                    result.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }
            }
            else
            {
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Export query was not generated.", "The generated export query was empty.", MessageLogEvent.ERROR);
                result.message = "The Stock Levels could not be retrives from " + CONNECTOR_EXTERNAL_NAME + " due to the Stock Levels Export not being configured correctly. Please review the Accounting Connector application's Stock Levels export.";
                result.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Success overwrites any status set earlier. It is reached only when the inner try
            // finished without throwing.
            if (commandSuccess)
            {
                result.dataRecords = dataRecords.ToArray();
                result.configs = exportDescriptions;
                result.resultStatus = WebResultConstants.RESULT_SUCCESS;
                result.message = "Data successfully obtained.";
            }

            return result;
        }
        /// <summary>
        /// Returns every row of the salesrep mapping's query as sales rep records, with no filter.
        /// Configuration, connection and query errors map to the same three failure statuses used
        /// by the stock export.
        /// </summary>
        public override ESDocumentSalesRep getSalesReps()
        {
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get sales reps in " + CONNECTOR_INTERNAL_NAME + ".", "", MessageLogEvent.DEBUG);
            ESDocumentSalesRep result = new ESDocumentSalesRep(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain sales representatives from the accounting system. Please inform us of this issue.", new ESDRecordSalesRep[0], null);
            List<ESDRecordSalesRep> dataRecords = new List<ESDRecordSalesRep>();
            ESDRecordSalesRep dataRecord = null;
            Boolean commandSuccess = false;
            Dictionary<string, string> exportDescriptions = new Dictionary<string, string>();
            AdaptorDataMapping adm = null;

            // does the export query exist and has the export been configured correctly
            if (adaptorDataMappingList.ContainsKey("salesrep"))
            {
                adm = adaptorDataMappingList["salesrep"];
            }
            // A missing salesrep mapping and an empty built query are both reported as incorrect
            // configuration.
            if (adm != null && adm.builtDataQuery.Length > 0)
            {
                try
                {
                    SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
                    builder.DataSource = properties.getAdaptorProperty("DataSourceURI");
                    builder.InitialCatalog = properties.getAdaptorProperty("DataSourceSchema");
                    builder.UserID = properties.getAdaptorProperty("DataSourceUserID");
                    builder.Password = properties.getAdaptorProperty("DataSourcePassword");
                    SqlConnection myConnection = new SqlConnection(builder.ConnectionString);
                    myConnection.Open();
                    try
                    {
                        SqlCommand SQLCommand = new SqlCommand(adm.builtDataQuery, myConnection);
                        SqlDataReader reader = SQLCommand.ExecuteReader();
                        while (reader.Read())
                        {
                            dataRecord = new ESDRecordSalesRep();
                            // Each field is copied only when it is mapped, so unmapped fields keep
                            // the record's defaults. Unlike the stock export, a row is added even
                            // when no key is mapped.
                            if (adm.exportFieldMap.ContainsKey("keySalesRepID"))
                            {
                                dataRecord.keySalesRepID = reader[adm.getDataMappingFieldAlias("keySalesRepID")].ToString().Trim();
                            }
                            if (adm.exportFieldMap.ContainsKey("salesRepCode"))
                            {
                                dataRecord.salesRepCode = reader[adm.getDataMappingFieldAlias("salesRepCode")].ToString().Trim();
                            }
                            if (adm.exportFieldMap.ContainsKey("contact"))
                            {
                                dataRecord.contact = reader[adm.getDataMappingFieldAlias("contact")].ToString().Trim();
                            }
                            if (adm.exportFieldMap.ContainsKey("name"))
                            {
                                dataRecord.name = reader[adm.getDataMappingFieldAlias("name")].ToString().Trim();
                            }
                            // isIndividual defaults to false and becomes true only when the mapped
                            // column trims to exactly "Y". The values "y" and "1", and a DBNull
                            // column (whose text is empty), all leave it false.
                            dataRecord.isIndividual = false;
                            if (adm.exportFieldMap.ContainsKey("isIndividual"))
                            {
                                if (reader[adm.getDataMappingFieldAlias("isIndividual")].ToString().Trim() == "Y")
                                {
                                    dataRecord.isIndividual = true;
                                }

                            }
                            dataRecords.Add(dataRecord);
                        }// end while

                        // dataFields lists the mapping's columns, so the receiver treats only
                        // those fields as populated.
                        exportDescriptions.Add("dataFields", generateColumnList(adm.exportFieldMap));
                        commandSuccess = true;
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Salesrep data obtained from " + CONNECTOR_INTERNAL_NAME + " data source.", adm.builtDataQuery, MessageLogEvent.DEBUG);
                    }
                    catch (Exception ex)
                    {
                        // Query and read errors land here and leave commandSuccess false, so the
                        // processing error status set here is what the caller receives.
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain Sales Representative data from " + CONNECTOR_INTERNAL_NAME + " data source.", ex.Message, MessageLogEvent.ERROR);
                        result.message = "An error occurred whilst trying to obtain Sales Representative data from " + CONNECTOR_EXTERNAL_NAME + ". Either " + CONNECTOR_EXTERNAL_NAME + "'s data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.";
                        result.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }
                    myConnection.Close();
                }
                catch (Exception ex)
                {
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to " + CONNECTOR_EXTERNAL_NAME + " datasource or close its connection.", ex.Message, MessageLogEvent.ERROR);
                    result.message = "The Sales Representatives could not be retrived from " + CONNECTOR_EXTERNAL_NAME + " due to Accounting connector application being unable to connect to " + CONNECTOR_EXTERNAL_NAME + ". Please review the credentials of the accounting system within the Accounting Connector application.";
                    result.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }
            }
            else
            {
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Export query was not generated.", "The generated export query was empty.", MessageLogEvent.ERROR);
                result.message = "The Sales Representatives could not be retrives from " + CONNECTOR_EXTERNAL_NAME + " due to the Sales Representatives Export not being configured correctly. Please review the Accounting Connector application's Sales Representatives export.";
                result.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            if (commandSuccess)
            {
                result.dataRecords = dataRecords.ToArray();
                result.configs = exportDescriptions;
                result.resultStatus = WebResultConstants.RESULT_SUCCESS;
                result.message = "Data successfully obtained.";
            }

            return result;
        }
        /// <summary>
        /// Returns a successful document with no records and an empty config, without touching the
        /// database. Callers get a valid but empty alternate code export.
        /// </summary>
        public override ESDocumentAlternateCode getProductAlternateCodes()
        {
            return new ESDocumentAlternateCode(WebResultConstants.RESULT_SUCCESS,"No data is set to return from the accounting connector.", new ESDRecordAlternateCode[0],new Dictionary<string, string>());
        }
        /// <summary>
        /// Builds image records by pairing files in the ProductImageExportDirectory folder with
        /// product IDs from the inventory mapping. All IDs are read into a set first and the
        /// connection is closed. Then each file in the directory listing is checked: if its name,
        /// less any trailing bracketed suffix, matches an ID, it becomes a record.
        /// </summary>
        public override ESDocumentImage getProductImages()
        {
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get product images in " + CONNECTOR_INTERNAL_NAME + ".", "Adaptor: " + connectorKey, MessageLogEvent.DEBUG);
            ESDocumentImage result = new ESDocumentImage(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain product images from the accounting system. Please inform us of this issue.", new ESDRecordImage[0], null);
            List<ESDRecordImage> dataRecords = new List<ESDRecordImage>();
            ESDRecordImage dataRecord = null;
            Boolean commandSuccess = false;
            // Holds the trimmed product IDs read from the database, with duplicates collapsed. Its
            // lookups are case-sensitive, so a file named "abc.jpg" does not match the ID "ABC".
            HashSet<string> accountingKeyProductIDs = new HashSet<string>();
            Dictionary<string, string> exportDescriptions = new Dictionary<string, string>();
            string productImageDirectory = properties.getAdaptorProperty("ProductImageExportDirectory");
            AdaptorDataMapping adm = null;
            string dbQueryFromClause = "";

            // does the export query exist and has the export been configured correctly
            if (adaptorDataMappingList.ContainsKey("inventory"))
            {
                adm = adaptorDataMappingList["inventory"];
                // Only the text from the first uppercase "FROM" onward is kept, which reuses the
                // inventory query's source, joins and where clause but drops its select list. A
                // query written with a lowercase "from" gives an empty clause and the
                // configuration error below.
                dbQueryFromClause = adm.builtDataQuery.IndexOf("FROM") >= 0 ? adm.builtDataQuery.Substring(adm.builtDataQuery.IndexOf("FROM")) : "";
            }
            if (adm != null && adm.builtDataQuery.Length > 0 && !String.IsNullOrWhiteSpace(dbQueryFromClause))
            {
                // The directory is checked before connecting, so a missing or inaccessible folder
                // fails without any database call. It is reported with the connection missing
                // status.
                if (Directory.Exists(productImageDirectory))
                {
                    // For example, a built query "SELECT p.code, p.name FROM products p WHERE
                    // p.active=1" with key column "p.code" becomes "SELECT p.code FROM products p
                    // WHERE p.active=1".
                    dbQueryFromClause = "SELECT " + adm.exportFieldMap["keyProductID"][0] + " " + dbQueryFromClause;
                    try
                    {
                        SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
                        builder.DataSource = properties.getAdaptorProperty("DataSourceURI");
                        builder.InitialCatalog = properties.getAdaptorProperty("DataSourceSchema");
                        builder.UserID = properties.getAdaptorProperty("DataSourceUserID");
                        builder.Password = properties.getAdaptorProperty("DataSourcePassword");
                        SqlConnection myConnection = new SqlConnection(builder.ConnectionString);
                        myConnection.Open();
                        try
                        {
                            SqlCommand SQLCommand = new SqlCommand(dbQueryFromClause, myConnection);
                            SqlDataReader reader = SQLCommand.ExecuteReader();
                            while (reader.Read())
                            {
                                // The key is read by position because the query selects only that
                                // one column. Null keys are skipped so that they can never match a
                                // file name.
                                if (reader[0] != DBNull.Value)
                                {
                                    accountingKeyProductIDs.Add(reader[0].ToString().Trim());
                                }
                            }// end while
                        }
                        catch (Exception ex)
                        {
                            // Unlike the other exports, this path closes the connection and
                            // returns at once, so no directory scan runs after a failed query.
                            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain product image data from " + CONNECTOR_INTERNAL_NAME + " data source.", ex.Message, MessageLogEvent.ERROR);
                            result.message = "An error occurred whilst trying to obtain product image data from " + CONNECTOR_EXTERNAL_NAME + ". Either the data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.";
                            result.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                            myConnection.Close();
                            return result;
                        }
                        // The connection is closed before the file scan so it isn't held open
                        // while the directory is read.
                        myConnection.Close();
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Products obtained, attempting to match images to products.", "Image Directory: " + productImageDirectory, MessageLogEvent.DEBUG);

                        // Only files at the top level of the folder are listed, not files in
                        // subfolders, and the order of the returned paths is not guaranteed.
                        string[] filePaths = Directory.GetFiles(productImageDirectory);

                        // ordering is incremented for every listed file, including files skipped
                        // later, so record orderings start at 1 but can have gaps. For example, a
                        // listing of "notes.txt" then "B1.jpg" gives B1 an ordering of 2.
                        int ordering = 0;

                        foreach (string filePath in filePaths)
                        {
                            string extension = Path.GetExtension(filePath);
                            // The extension loses its dot and is uppercased only for the check, so
                            // "photo.JPG" and "photo.jpg" pass alike. imageFileExtension keeps the
                            // file's own case, without the dot.
                            extension = extension.Replace(".", "");
                            string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(filePath);
                            ordering++;
                            if (EcommerceSystem.VALID_IMAGE_FILE_EXTENSIONS.Contains(extension.ToUpper()))
                            {
                                // This covers a file that was removed between the directory
                                // listing and this point.
                                if (File.Exists(filePath))
                                {
                                    string identifyAsKeyProductID = fileNameWithoutExtension;

                                    // if filename has a square bracketed suffix in it, then strip it out
                                    if (fileNameWithoutExtension.Contains("[") && fileNameWithoutExtension.Contains("]"))
                                    {
                                        // located square brackets within the text, so split the string 
                                        if (fileNameWithoutExtension.Substring(fileNameWithoutExtension.LastIndexOf('[')).Contains("]"))
                                        {
                                            identifyAsKeyProductID = fileNameWithoutExtension.Substring(0, fileNameWithoutExtension.LastIndexOf('['));
                                        }
                                    }

                                    if (accountingKeyProductIDs.Contains(identifyAsKeyProductID))
                                    {
                                        dataRecord = new ESDRecordImage();
                                        dataRecord.keyProductID = identifyAsKeyProductID;
                                        // keyImageID and imageFileName keep the full name, bracket
                                        // suffix included, so each image of the same product stays
                                        // distinct.
                                        dataRecord.keyImageID = fileNameWithoutExtension;
                                        dataRecord.imageFullFilePath = filePath;
                                        dataRecord.imageFileExtension = extension;
                                        dataRecord.imageFileName = fileNameWithoutExtension;
                                        dataRecord.ordering = ordering;
                                        dataRecords.Add(dataRecord);
                                    }
                                    else
                                    {
                                        // The logged name is built from the stripped ID, so for
                                        // the file "ABC[2].jpg" the log reads "ABC.jpg".
                                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Skipping importing a file from the image directory since an accounting product ID associated with the file cannot be found.", "filename: " + identifyAsKeyProductID + "." + extension, MessageLogEvent.WARNING);
                                    }
                                }
                                else
                                {
                                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Skipping importing a file from the image directory since the file cannot be found.", "filename: " + filePath, MessageLogEvent.WARNING);
                                }
                            }
                            else
                            {
                                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Skipping importing a file from the image directory since its file extension is not jpg, gif or png", "filename: " + filePath, MessageLogEvent.WARNING);
                            }
                        }
                        // Success is set after the scan even when no file matched, so an empty
                        // directory gives a successful export with no records.
                        commandSuccess = true;
                        exportDescriptions.Add("dataFields", "keyProductID,keyImageID,imageFullFilePath,imageFileExtension,imageFileName,ordering");
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Product Image data obtained from " + CONNECTOR_INTERNAL_NAME + " data source.", "Query: " + dbQueryFromClause, MessageLogEvent.DEBUG);
                    }
                    catch (Exception ex)
                    {
                        // This catch covers opening and closing the connection and also the
                        // directory scan. An error while listing or reading files is therefore
                        // reported with the connection message.
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to " + CONNECTOR_INTERNAL_NAME + " or close its connection.", ex.Message + " Query: " + dbQueryFromClause, MessageLogEvent.ERROR);
                        result.message = "The product images could not be retrived from " + CONNECTOR_EXTERNAL_NAME + " due to Accounting connector application being unable to connect to " + CONNECTOR_EXTERNAL_NAME + ". Please review the credentials of " + CONNECTOR_EXTERNAL_NAME + " within the Accounting Connector application.";
                        result.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                    }
                }
                else
                {
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to export " + CONNECTOR_INTERNAL_NAME + " associated images since the the image is incorrect or inaccessible.", "Directory: " + productImageDirectory, MessageLogEvent.ERROR);
                    result.message = "The product images could not be retrived from " + CONNECTOR_EXTERNAL_NAME + " due to image directory being incorrect or inaccessible.";
                    result.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }
            }
            else
            {
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Export query was not generated.", "The generated export query was empty.", MessageLogEvent.ERROR);
                result.message = "The product images could not be retrives from " + CONNECTOR_EXTERNAL_NAME + " due to the Product Image Export not being configured correctly. Please review the Accounting Connector application's Product Images export.";
                result.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Success replaces the unknown error only when the query and the whole directory scan
            // completed.
            if (commandSuccess)
            {
                result.dataRecords = dataRecords.ToArray();
                result.configs = exportDescriptions;
                result.resultStatus = WebResultConstants.RESULT_SUCCESS;
                result.message = "Data successfully obtained.";
            }

            return result;
        }
    }
}
