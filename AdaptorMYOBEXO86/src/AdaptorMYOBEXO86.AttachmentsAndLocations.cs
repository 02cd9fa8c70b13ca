/*
 * Reads product keys and warehouse data from an SQL Server database and packs the results into
 * standards documents for the connector; the server, catalog, user ID and password come from
 * adaptor properties. Product attachments are found by matching the inventory mapping's key column
 * against file names in a configured export directory, after an optional trailing [..] suffix is
 * stripped from each name. Locations are built by first grouping per-location stock rows from the
 * warehouseproduct mapping, then reading warehouse rows and attaching each group by location key.
 * Both readers start from an unknown-error document and overwrite its status and message on each
 * failure branch. They set records, configs and success only when their flag is raised after a
 * complete read, and the remaining overrides return fixed results without touching the database.
 */
using System;
using System.Data.OleDb;
using System.IO;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Net.Mail;

namespace AdaptorMYOBEXO86
{
    public partial class AdaptorMYOBEXO86 : ConnectorLibrary.Adaptor
    {

        /// <summary>
        /// Three preconditions are checked in turn: an inventory mapping whose built query contains
        /// FROM, an existing attachment directory, and a reachable database. The first that fails
        /// decides the result status. When all hold, every file directly in the directory is kept
        /// if its derived product ID is among the keys returned by the query.
        /// </summary>
        public override EcommerceStandardsDocuments.ESDocumentAttachment getProductAttachments()
        {
            ConnectorLibrary.MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get product attachments in " + CONNECTOR_INTERNAL_NAME + ".", "Adaptor: " + connectorKey, ConnectorLibrary.MessageLogEvent.DEBUG);
            // Starts with no records. Each branch below replaces the status and message, and only
            // the success block at the end swaps in the collected records.
            EcommerceStandardsDocuments.ESDocumentAttachment returnDoc = new EcommerceStandardsDocuments.ESDocumentAttachment(ConnectorLibrary.WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain product attachments from the accounting system. Please inform us of this issue.", new EcommerceStandardsDocuments.ESDRecordAttachment[0], null);
            List<EcommerceStandardsDocuments.ESDRecordAttachment> productAttachments = new List<EcommerceStandardsDocuments.ESDRecordAttachment>();
            EcommerceStandardsDocuments.ESDRecordAttachment productAttachment = null;
            // Raised only after the product query and the whole file scan finish without an
            // exception. It is the single gate for attaching records and reporting success.
            Boolean isDocumentSet = false;

            // The set collapses duplicate keys from the query. Lookups use the default string
            // comparer, so a file name must match a trimmed key exactly, including case.
            HashSet<string> productIDs = new HashSet<string>();
            Dictionary<string, string> configs = new Dictionary<string, string>();

            // A missing property reaches Directory.Exists below, which returns false for a null or
            // empty path, so it ends in the directory error branch.
            string attachmentsDir = properties.getAdaptorProperty("ProductAttachmentExportDirectory");
            ConnectorLibrary.AdaptorDataMapping dataMappingEntry = null;
            string productQuery = "";

            // Obtaining product ids
            if (adaptorDataMappingList.ContainsKey("inventory"))
            {
                dataMappingEntry = adaptorDataMappingList["inventory"];
                // Keeps everything from the first "FROM" onward so that the inventory query's
                // joins and filters are reused with a single key column. If "FROM" is absent,
                // the query stays empty and is reported as a configuration error, so the mapped
                // query must contain it in upper case.
                int fromIndex = dataMappingEntry.builtDataQuery.IndexOf("FROM");
                if (fromIndex >= 0)
                {
                    // For example, "SELECT a, b FROM Items WHERE x = 1" becomes "FROM Items WHERE
                    // x = 1". The SELECT list is then rebuilt from the mapped key column.
                    productQuery = dataMappingEntry.builtDataQuery.Substring(fromIndex);
                }
            }

            // A null mapping means no inventory entry exists, and an empty productQuery means FROM
            // was not found. Both lead to the incorrect-configuration result.
            if (dataMappingEntry != null && dataMappingEntry.builtDataQuery.Length > 0 && !String.IsNullOrWhiteSpace(productQuery))
            {
                // Check that the attachment directory exists
                if (Directory.Exists(attachmentsDir))
                {

                    // Set to query on the product ids in the wording of the accounting connector
                    productQuery = "SELECT " + dataMappingEntry.exportFieldMap["keyProductID"][0] + " " + productQuery;

                    // Reads the attachment directory for all attachment files
                    try
                    {
                        // By this point productQuery selects only the first mapped expression for
                        // keyProductID in front of the kept FROM clause. With key column K, it
                        // reads "SELECT K FROM Items WHERE x = 1".
                        SqlConnectionStringBuilder sqlConnectionStringBuilder = new SqlConnectionStringBuilder();
                        sqlConnectionStringBuilder.DataSource = properties.getAdaptorProperty("DataSourceURI");
                        sqlConnectionStringBuilder.InitialCatalog = properties.getAdaptorProperty("DataSourceSchema");
                        sqlConnectionStringBuilder.UserID = properties.getAdaptorProperty("DataSourceUserID");
                        // The builder sets only these four values, so the connection signs in with
                        // the stored user ID and password.
                        sqlConnectionStringBuilder.Password = properties.getAdaptorProperty("DataSourcePassword");


                        // An exception from Open is not caught by the inner try. It lands in the
                        // outer catch and is reported as a missing connection.
                        SqlConnection sqlMYOBConnection = new SqlConnection(sqlConnectionStringBuilder.ConnectionString);
                        // Create connection to MYOB and obtains list of products that can be used to query the attachment
                        sqlMYOBConnection.Open();
                        // A failed product query is caught here, which closes the connection and
                        // returns the error status without scanning the attachment files.
                        try
                        {


                            // Reads column 0 only, which is the key column that was just placed
                            // first in the SELECT list.
                            SqlCommand myCommand = new SqlCommand(productQuery, sqlMYOBConnection);
                            SqlDataReader myReader = myCommand.ExecuteReader();

                            while (myReader.Read())
                            {
                                // Null keys are skipped. Trim removes padding from fixed-width
                                // values, so a stored key "ABC   " can match a file named ABC.jpg.
                                if (myReader[0] != DBNull.Value)
                                {
                                    productIDs.Add(myReader[0].ToString().Trim());
                                }
                            }

                        }
                        catch (Exception exception)
                        {
                            // This branch returns at once, so no file is scanned and isDocumentSet
                            // stays false.
                            ConnectorLibrary.MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain product attachment data from " + CONNECTOR_INTERNAL_NAME + " data source.", exception.Message, ConnectorLibrary.MessageLogEvent.ERROR);
                            returnDoc.message = "An error occurred whilst trying to obtain product attachment data from " + CONNECTOR_EXTERNAL_NAME + ". Either the data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.";
                            returnDoc.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                            sqlMYOBConnection.Close();
                            return returnDoc;
                        }
                        // Reached only after a successful query, since the inner catch returns
                        // early; an exception from Open skips it and goes to the outer
                        // catch.
                        sqlMYOBConnection.Close();

                        // After this point the database is no longer used. A failure while listing
                        // or checking files still goes to the outer catch and is reported as a
                        // connection problem.
                        ConnectorLibrary.MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Products obtained, attempting to match attachments to products.", "Attachments Directory: " + attachmentsDir, ConnectorLibrary.MessageLogEvent.DEBUG);
                        // Goes through all files in the attachment directory to find matching files
                        string[] allFiles = Directory.GetFiles(attachmentsDir);
                        // Directory.GetFiles returns only the files directly in the directory, so
                        // subfolders are never searched.
                        foreach (string fullAttachmentFile in allFiles)
                        {
                            // Path.GetExtension keeps the leading dot, which is removed here.
                            // "ABC123[2].jpg" gives "jpg", and a file without an extension gives
                            // an empty string.
                            string tmpExtension = Path.GetExtension(fullAttachmentFile).Replace(".", "");
                            // The same example gives "ABC123[2]". This full base name becomes the
                            // attachment ID and file name, while the product ID may be shorter.
                            string tmpFilename = Path.GetFileNameWithoutExtension(fullAttachmentFile);

                            // Makes sure the file exists
                            if (File.Exists(fullAttachmentFile))
                            {
                                // Checks if the file has a product id naming scheme
                                string tmpFileProductID = tmpFilename;
                                // Both brackets must appear somewhere in the name before the
                                // suffix rule below is tried. Otherwise the whole base name is
                                // used as the product ID.
                                if (tmpFilename.Contains("[") && tmpFilename.Contains("]"))
                                {

                                    // The check only needs a ']' somewhere after the last '[', not
                                    // at the very end. "ABC123[2]" and "A[1]B" both qualify, but
                                    // "AB]C[" does not, because nothing follows its last '['.
                                    if (tmpFilename.Substring(tmpFilename.LastIndexOf('[')).Contains("]"))
                                    {
                                        // Keeps the text before the last '['. "ABC123[2]" gives
                                        // "ABC123", and "A[1]B" gives "A".
                                        tmpFileProductID = tmpFilename.Substring(0, tmpFilename.LastIndexOf('['));
                                    }
                                }

                                // Several files can map to one product, for example ABC123.jpg and
                                // ABC123[2].png. Each gets its own record.
                                if (productIDs.Contains(tmpFileProductID))
                                {
                                    //Create a ESD product attachment
                                    productAttachment = new EcommerceStandardsDocuments.ESDRecordAttachment();
                                    productAttachment.keyProductID = tmpFileProductID;
                                    // The attachment ID is the base name without its extension, so
                                    // ABC123.jpg and ABC123.png would carry the same
                                    // keyAttachmentID.
                                    productAttachment.keyAttachmentID = tmpFilename;
                                    productAttachment.fullFilePath = fullAttachmentFile;
                                    productAttachment.fileExtension = tmpExtension;
                                    productAttachment.fileName = tmpFilename;

                                    productAttachments.Add(productAttachment);
                                }
                                else
                                {
                                    // The logged name is built from the stripped product ID, so an
                                    // unmatched "XYZ[1].png" is logged as "XYZ.png".
                                    ConnectorLibrary.MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Skipping importing a file from the attachment directory since an accounting product ID associated with the file cannot be found.", "filename: " + tmpFileProductID + "." + tmpExtension, ConnectorLibrary.MessageLogEvent.WARNING);
                                }

                            }
                            else
                            {
                                // Reached when a file listed by GetFiles no longer exists at the
                                // moment it is checked.
                                ConnectorLibrary.MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Skipping importing a file from the attachments directory since the file cannot be found.", "filename: " + fullAttachmentFile, ConnectorLibrary.MessageLogEvent.WARNING);
                            }

                        }


                        // A directory with no files or no matches still counts as success and
                        // returns an empty record array.
                        isDocumentSet = true;

                        // Set configs
                        configs.Add("dataFields", "keyProductID,keyAttachmentID,fullFilePath,fileExtension,fileName");

                        // The logged query is the rebuilt single-column query, not the mapping's
                        // original query.
                        ConnectorLibrary.MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Product Attachment data obtained from " + CONNECTOR_INTERNAL_NAME + " data source.", "Query: " + productQuery, ConnectorLibrary.MessageLogEvent.DEBUG);
                    }
                    catch (Exception exception)
                    {
                        // Unable to obtain product id data due to connection not working
                        ConnectorLibrary.MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to " + CONNECTOR_INTERNAL_NAME + " or close its connection.", exception.Message + " Query: " + productQuery, ConnectorLibrary.MessageLogEvent.ERROR);
                        // Also reached when the connection cannot be closed or the file listing
                        // throws, since those steps sit inside the same try.
                        returnDoc.message = "The product attachments could not be retrived from " + CONNECTOR_EXTERNAL_NAME + " due to Accounting connector application being unable to connect to " + CONNECTOR_EXTERNAL_NAME + ". Please review the credentials of " + CONNECTOR_EXTERNAL_NAME + " within the Accounting Connector application.";
                        // The connection-missing status is shared with the directory error below,
                        // so callers can only tell the two apart by the message.
                        returnDoc.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                    }
                }
                else
                {
                    // Attachment directory could not be found or accessed
                    ConnectorLibrary.MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to export " + CONNECTOR_INTERNAL_NAME + " associated attachments since the attachment directory is incorrect or inaccessible.", "Directory: " + attachmentsDir, ConnectorLibrary.MessageLogEvent.ERROR);
                    returnDoc.message = "The product attachments could not be retrived from " + CONNECTOR_EXTERNAL_NAME + " due to attachment directory being incorrect or inaccessible.";
                    // The status is the same code used for a failed connection.
                    returnDoc.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }
            }
            else
            {
                // Export query was not setup, the process can't continue
                ConnectorLibrary.MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Export query was not generated.", "The generated export query was empty.", ConnectorLibrary.MessageLogEvent.ERROR);
                returnDoc.message = "The product attachments could not be retrives from " + CONNECTOR_EXTERNAL_NAME + " due to the Product Export not being configured correctly. Please review the Accounting Connector application's Product export.";
                // Reported for a missing inventory mapping, an empty built query, or a query with
                // no upper-case FROM.
                returnDoc.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Sets the product attachment data to return
            if (isDocumentSet)
            {
                // Only the success path replaces the empty array given to the constructor. Every
                // failure keeps zero records and null configs.
                returnDoc.dataRecords = productAttachments.ToArray();
                returnDoc.configs = configs;

                returnDoc.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_SUCCESS;
                returnDoc.message = "Data successfully obtained.";
            }

            return returnDoc;
        }



        /// <summary>
        /// Both the warehouse and warehouseproduct mappings must exist, and the warehouse query
        /// must be non-empty. The stock query may be empty, in which case locations are returned
        /// without stock. Stock rows are read first and grouped by location key, so each group is
        /// ready to attach as its location row is read on the same open connection.
        /// </summary>
        public override EcommerceStandardsDocuments.ESDocumentLocation getLocations()
        {
            ConnectorLibrary.MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get warehouses in " + CONNECTOR_INTERNAL_NAME + ".", "", ConnectorLibrary.MessageLogEvent.DEBUG);
            // Starts as an unknown-error document with no records. The branches below overwrite
            // the status and message, and success replaces the records.
            EcommerceStandardsDocuments.ESDocumentLocation returnDoc = new EcommerceStandardsDocuments.ESDocumentLocation(ConnectorLibrary.WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain warehouses from the accounting system. Please inform us of this issue.", new EcommerceStandardsDocuments.ESDRecordLocation[0], null);
            List<EcommerceStandardsDocuments.ESDRecordLocation> warehouseList = new List<EcommerceStandardsDocuments.ESDRecordLocation>();
            // A new record is created for each warehouse row, and this variable only holds the
            // current one.
            EcommerceStandardsDocuments.ESDRecordLocation warehouseRecord = null;
            bool isDocumentSet = false;
            Dictionary<string, string> tmpConfigList = new Dictionary<string, string>();

            // Obtain warehouse product data as well to add stock levels per warehouse
            Dictionary<string, List<EcommerceStandardsDocuments.ESDRecordStockQuantity>> warehouseStockLevels = new Dictionary<string, List<EcommerceStandardsDocuments.ESDRecordStockQuantity>>();


            // Obtain the warehouse data
            ConnectorLibrary.AdaptorDataMapping dataMappingLocations = null;
            // Any mapping key that is absent leaves its variable null. The check below then
            // reports a configuration error instead of querying.
            ConnectorLibrary.AdaptorDataMapping dataMappingLocationStock = null;
            if (adaptorDataMappingList.ContainsKey("warehouse"))
            {
                dataMappingLocations = adaptorDataMappingList["warehouse"];
            }
            if (adaptorDataMappingList.ContainsKey("warehouseproduct"))
            {
                dataMappingLocationStock = adaptorDataMappingList["warehouseproduct"];
            }




            // The stock mapping only has to exist here. Whether its query actually runs is decided
            // inside, by its text and key mappings.
            if (dataMappingLocations != null && dataMappingLocations.builtDataQuery.Length > 0 && dataMappingLocationStock != null)
            {
                // Connect to the datasource and run the query to obtain the Warehouse data
                try
                {

                    // Create connection settings and check if the connection can be established
                    SqlConnectionStringBuilder sqlConnectionStringBuilder = new SqlConnectionStringBuilder();
                    sqlConnectionStringBuilder.DataSource = properties.getAdaptorProperty("DataSourceURI");
                    sqlConnectionStringBuilder.InitialCatalog = properties.getAdaptorProperty("DataSourceSchema");
                    sqlConnectionStringBuilder.UserID = properties.getAdaptorProperty("DataSourceUserID");
                    sqlConnectionStringBuilder.Password = properties.getAdaptorProperty("DataSourcePassword");

                    // An exception from Open or from Close lands in the outer catch and is
                    // reported as a missing connection.
                    SqlConnection sqlMYOBConnection = new SqlConnection(sqlConnectionStringBuilder.ConnectionString);


                    // Open connection to the datasource
                    sqlMYOBConnection.Open();
                    // Query and read errors are caught here without returning, so execution still
                    // reaches the Close after this block and isDocumentSet stays false.
                    try
                    {
                        ConnectorLibrary.MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Attempting to obtain warehouse product data in " + CONNECTOR_INTERNAL_NAME + ".", "", ConnectorLibrary.MessageLogEvent.DEBUG);

                        // First run the warehouse product stock query if one exists
                        if (dataMappingLocationStock.builtDataQuery.Length > 0 && dataMappingLocationStock.exportFieldMap.ContainsKey("keyLocationID") && dataMappingLocationStock.exportFieldMap.ContainsKey("keyProductID"))
                        {
                            // The stock query runs only when its text is non-empty and it maps
                            // both keyLocationID and keyProductID. Otherwise warehouseStockLevels
                            // stays empty and no location gets productStock.
                            SqlCommand myCommandProduct = new SqlCommand(dataMappingLocationStock.builtDataQuery, sqlMYOBConnection);
                            SqlDataReader myReaderP = myCommandProduct.ExecuteReader();
                            while (myReaderP.Read())
                            {
                                // A record is created for every row, but rows missing either key
                                // are dropped by the check below and never stored.
                                EcommerceStandardsDocuments.ESDRecordStockQuantity stockRecord = new EcommerceStandardsDocuments.ESDRecordStockQuantity();

                                // Columns are read by the alias that getDataMappingFieldAlias
                                // gives for each field name.
                                if (myReaderP[dataMappingLocationStock.getDataMappingFieldAlias("keyLocationID")] != DBNull.Value && myReaderP[dataMappingLocationStock.getDataMappingFieldAlias("keyProductID")] != DBNull.Value)
                                {
                                    // The trimmed location key groups the stock rows. It must
                                    // equal a warehouse row's trimmed keyLocationID, including
                                    // case, to be attached later.
                                    string keyLocationID = myReaderP[dataMappingLocationStock.getDataMappingFieldAlias("keyLocationID")].ToString().Trim();
                                    stockRecord.keyProductID = myReaderP[dataMappingLocationStock.getDataMappingFieldAlias("keyProductID")].ToString().Trim();
                                    // Optional fields depending on the exported data
                                    if (dataMappingLocationStock.exportFieldMap.ContainsKey("qtyAvailable") && myReaderP[dataMappingLocationStock.getDataMappingFieldAlias("qtyAvailable")] != DBNull.Value)
                                    {
                                        // A value that cannot be converted to decimal throws,
                                        // which fails the whole location export through the inner
                                        // catch.
                                        stockRecord.qtyAvailable = Convert.ToDecimal(myReaderP[dataMappingLocationStock.getDataMappingFieldAlias("qtyAvailable")]);
                                    }

                                    // Rows (W1,P1), (W1,P2) and (W2,P1) end up as W1 → [P1, P2]
                                    // and W2 → [P1].
                                    if (warehouseStockLevels.ContainsKey(keyLocationID))
                                    {
                                        warehouseStockLevels[keyLocationID].Add(stockRecord);
                                    }
                                    else
                                    {
                                        warehouseStockLevels.Add(keyLocationID, new List<EcommerceStandardsDocuments.ESDRecordStockQuantity>() { stockRecord });
                                    }

                                }
                            }
                            // The reader must be closed before the warehouse command runs, because
                            // a connection without multiple active result sets allows only one
                            // open reader.
                            myReaderP.Close();
                        }




                        // Next run the warehouse query
                        ConnectorLibrary.MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Attempting to obtain warehouse data in " + CONNECTOR_INTERNAL_NAME + ".", "", ConnectorLibrary.MessageLogEvent.DEBUG);


                        SqlCommand myCommand = new SqlCommand(dataMappingLocations.builtDataQuery, sqlMYOBConnection);
                        // The warehouse query only runs after the stock rows are grouped, so every
                        // group is complete before any location looks it up.
                        SqlDataReader myReader = myCommand.ExecuteReader();

                        while (myReader.Read())
                        {
                            // A field whose name is not mapped, or whose column is null, is left
                            // unset on this record.
                            warehouseRecord = new EcommerceStandardsDocuments.ESDRecordLocation();

                            // All the warehouse fields are optional from a document point of view
                            if (dataMappingLocations.exportFieldMap.ContainsKey("keyLocationID") && myReader[dataMappingLocations.getDataMappingFieldAlias("keyLocationID")] != DBNull.Value)
                            {
                                warehouseRecord.keyLocationID = myReader[dataMappingLocations.getDataMappingFieldAlias("keyLocationID")].ToString().Trim();
                            }

                            if (dataMappingLocations.exportFieldMap.ContainsKey("locationCode") && myReader[dataMappingLocations.getDataMappingFieldAlias("locationCode")] != DBNull.Value)
                            {
                                warehouseRecord.locationCode = myReader[dataMappingLocations.getDataMappingFieldAlias("locationCode")].ToString().Trim();
                            }

                            if (dataMappingLocations.exportFieldMap.ContainsKey("locationName") && myReader[dataMappingLocations.getDataMappingFieldAlias("locationName")] != DBNull.Value)
                            {
                                warehouseRecord.locationName = myReader[dataMappingLocations.getDataMappingFieldAlias("locationName")].ToString().Trim();
                            }

                            if (dataMappingLocations.exportFieldMap.ContainsKey("address1") && myReader[dataMappingLocations.getDataMappingFieldAlias("address1")] != DBNull.Value)
                            {
                                warehouseRecord.address1 = myReader[dataMappingLocations.getDataMappingFieldAlias("address1")].ToString().Trim();
                            }

                            if (dataMappingLocations.exportFieldMap.ContainsKey("address2") && myReader[dataMappingLocations.getDataMappingFieldAlias("address2")] != DBNull.Value)
                            {
                                warehouseRecord.address2 = myReader[dataMappingLocations.getDataMappingFieldAlias("address2")].ToString().Trim();
                            }

                            if (dataMappingLocations.exportFieldMap.ContainsKey("address3") && myReader[dataMappingLocations.getDataMappingFieldAlias("address3")] != DBNull.Value)
                            {
                                warehouseRecord.address3 = myReader[dataMappingLocations.getDataMappingFieldAlias("address3")].ToString().Trim();
                            }

                            if (dataMappingLocations.exportFieldMap.ContainsKey("region") && myReader[dataMappingLocations.getDataMappingFieldAlias("region")] != DBNull.Value)
                            {
                                warehouseRecord.region = myReader[dataMappingLocations.getDataMappingFieldAlias("region")].ToString().Trim();
                            }

                            if (dataMappingLocations.exportFieldMap.ContainsKey("country") && myReader[dataMappingLocations.getDataMappingFieldAlias("country")] != DBNull.Value)
                            {
                                warehouseRecord.country = myReader[dataMappingLocations.getDataMappingFieldAlias("country")].ToString().Trim();
                            }

                            if (dataMappingLocations.exportFieldMap.ContainsKey("postcode") && myReader[dataMappingLocations.getDataMappingFieldAlias("postcode")] != DBNull.Value)
                            {
                                warehouseRecord.postcode = myReader[dataMappingLocations.getDataMappingFieldAlias("postcode")].ToString().Trim();
                            }

                            if (dataMappingLocations.exportFieldMap.ContainsKey("contact") && myReader[dataMappingLocations.getDataMappingFieldAlias("contact")] != DBNull.Value)
                            {
                                warehouseRecord.contact = myReader[dataMappingLocations.getDataMappingFieldAlias("contact")].ToString().Trim();
                            }

                            if (dataMappingLocations.exportFieldMap.ContainsKey("phone") && myReader[dataMappingLocations.getDataMappingFieldAlias("phone")] != DBNull.Value)
                            {
                                warehouseRecord.phone = myReader[dataMappingLocations.getDataMappingFieldAlias("phone")].ToString().Trim();
                            }

                            if (dataMappingLocations.exportFieldMap.ContainsKey("fax") && myReader[dataMappingLocations.getDataMappingFieldAlias("fax")] != DBNull.Value)
                            {
                                warehouseRecord.fax = myReader[dataMappingLocations.getDataMappingFieldAlias("fax")].ToString().Trim();
                            }

                            if (dataMappingLocations.exportFieldMap.ContainsKey("email") && myReader[dataMappingLocations.getDataMappingFieldAlias("email")] != DBNull.Value)
                            {
                                warehouseRecord.email = myReader[dataMappingLocations.getDataMappingFieldAlias("email")].ToString().Trim();
                            }

                            if (dataMappingLocations.exportFieldMap.ContainsKey("website") && myReader[dataMappingLocations.getDataMappingFieldAlias("website")] != DBNull.Value)
                            {
                                warehouseRecord.website = myReader[dataMappingLocations.getDataMappingFieldAlias("website")].ToString().Trim();
                            }

                            if (dataMappingLocations.exportFieldMap.ContainsKey("locationType") && myReader[dataMappingLocations.getDataMappingFieldAlias("locationType")] != DBNull.Value)
                            {
                                warehouseRecord.locationType = myReader[dataMappingLocations.getDataMappingFieldAlias("locationType")].ToString().Trim();
                            }

                            if (dataMappingLocations.exportFieldMap.ContainsKey("isGeographic") && myReader[dataMappingLocations.getDataMappingFieldAlias("isGeographic")] != DBNull.Value)
                            {
                                // Only a trimmed value of exactly "Y" maps to "Y". Values such as
                                // "y", "1" or "Yes" become "N".
                                string tmpIsGeographic = myReader[dataMappingLocations.getDataMappingFieldAlias("isGeographic")].ToString().Trim();
                                warehouseRecord.isGeographic = "N";
                                if (tmpIsGeographic == "Y")
                                {
                                    warehouseRecord.isGeographic = "Y";
                                }
                            }

                            if (dataMappingLocations.exportFieldMap.ContainsKey("isActive") && myReader[dataMappingLocations.getDataMappingFieldAlias("isActive")] != DBNull.Value)
                            {
                                warehouseRecord.isActive = myReader[dataMappingLocations.getDataMappingFieldAlias("isActive")].ToString().Trim();
                            }

                            // Only an exact "N" stays inactive. A raw "n", "0" or any other value
                            // becomes "Y", and so does an unmapped or null column unless the
                            // record already held "N".
                            if (warehouseRecord.isActive != "N")
                            {
                                warehouseRecord.isActive = "Y";
                            }


                            // Check if the warehouse has stock data
                            if (warehouseRecord.keyLocationID != null && warehouseStockLevels.ContainsKey(warehouseRecord.keyLocationID))
                            {
                                // For W1 from the example above, this attaches a two-element array
                                // holding the P1 and P2 records.
                                warehouseRecord.productStock = warehouseStockLevels[warehouseRecord.keyLocationID].ToArray();
                            }


                            // Add to list
                            warehouseList.Add(warehouseRecord);
                        }

                        // Set configs
                        tmpConfigList.Add("dataFieldsLocation", generateColumnList(dataMappingLocations.exportFieldMap));
                        // This config entry is added even when the stock query was skipped because
                        // it was empty or missing a key mapping.
                        tmpConfigList.Add("dataFieldsLocationStock", generateColumnList(dataMappingLocationStock.exportFieldMap));


                        // Only reached after both readers finish. Any exception before this leaves
                        // the flag false and the records empty.
                        isDocumentSet = true;
                        // The debug detail holds both built queries, joined by "; ".
                        ConnectorLibrary.MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Warehouse data obtained from " + CONNECTOR_INTERNAL_NAME + " data source.", dataMappingLocations.builtDataQuery + "; " + dataMappingLocationStock.builtDataQuery, ConnectorLibrary.MessageLogEvent.DEBUG);


                    }
                    catch (Exception exception)
                    {
                        ConnectorLibrary.MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain Warehouse data from " + CONNECTOR_INTERNAL_NAME + " data source.", exception.Message, ConnectorLibrary.MessageLogEvent.ERROR);
                        returnDoc.message = "An error occurred whilst trying to obtain Warehouse data from " + CONNECTOR_EXTERNAL_NAME + ". Either " + CONNECTOR_EXTERNAL_NAME + "'s data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.";
                        // The data-processing status marks failures that happened after the
                        // connection opened.
                        returnDoc.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }

                    // Runs after success and after the inner catch alike, since that catch does
                    // not return.
                    sqlMYOBConnection.Close();
                }
                catch (Exception exception)
                {
                    // Unable to create connection to the datasource
                    ConnectorLibrary.MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to " + CONNECTOR_EXTERNAL_NAME + " datasource or close its connection.", exception.Message, ConnectorLibrary.MessageLogEvent.ERROR);
                    returnDoc.message = "The Warehouses could not be retrived from " + CONNECTOR_EXTERNAL_NAME + " due to Accounting connector application being unable to connect to " + CONNECTOR_EXTERNAL_NAME + ". Please review the credentials of the accounting system within the Accounting Connector application.";
                    // Also covers a failed Close, because the Close call sits inside the same
                    // outer try.
                    returnDoc.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }
            }
            else
            {
                // Export query was not setup, the process can't continue
                ConnectorLibrary.MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Export query was not generated.", "The generated export query was empty.", ConnectorLibrary.MessageLogEvent.ERROR);
                returnDoc.message = "The Warehouses could not be retives from " + CONNECTOR_EXTERNAL_NAME + " due to the Warehouses Export not being configured correctly. Please review the Accounting Connector application's Warehouse export.";
                // Reported when either mapping is absent or when the warehouse query is empty.
                returnDoc.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;

            }

            // Sets the warehouse data to return
            if (isDocumentSet)
            {
                // Locations come out in the order the warehouse query returns them. A query that
                // returns no rows still succeeds with an empty array.
                returnDoc.dataRecords = warehouseList.ToArray();
                returnDoc.configs = tmpConfigList;

                returnDoc.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_SUCCESS;
                returnDoc.message = "Data successfully obtained.";
            }

            // Without the flag, the caller gets the failure status and message set above, with
            // zero records and null configs.
            return returnDoc;
        }



        /// <summary>
        /// Ignores both the body and the request parameters and returns an empty stream of zero
        /// length.
        /// </summary>
        public override MemoryStream convertDocument(Stream rawDocumentBody, Dictionary<string, string> requestParams)
        {
            return new MemoryStream(new byte[0]);
        }


        /// <summary>
        /// Returns the same processing-error result on every call, without reading any document.
        /// </summary>
        public override ConnectorLibrary.WebResult exportDocument()
        {
            // Returned if the correct document type and method could not be found
            return new ConnectorLibrary.WebResult(ConnectorLibrary.WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING, "Unable to export any documents");
        }



        /// <summary>
        /// The routine ID is not examined. Every call logs the request and returns the fail status
        /// with the not-found message.
        /// </summary>
        public override ConnectorLibrary.WebResult runRoutine(int adaptorRoutineID)
        {
            ConnectorLibrary.WebResult returnResult = new ConnectorLibrary.WebResult();
            returnResult.resultStatus = ConnectorLibrary.WebResult.WEB_RESULT_STATUS_FAIL;
            returnResult.message = "The adaptor routine was not found or could not be run.";

            ConnectorLibrary.MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to run a routine for " + CONNECTOR_INTERNAL_NAME + " adaptor.", "", ConnectorLibrary.MessageLogEvent.DEBUG);

            return returnResult;
        }


        /// <summary>
        /// Returns empty profile and value arrays with an unknown-error status and null configs.
        /// </summary>
        public override EcommerceStandardsDocuments.ESDocumentAttribute getProductAttributes()
        {
            // Create a profile and value record is all the attributes to map the custom columns with and leave null
            EcommerceStandardsDocuments.ESDocumentAttribute returnDoc = new EcommerceStandardsDocuments.ESDocumentAttribute(ConnectorLibrary.WebResultConstants.RESULT_ERROR_UNKNOWN, "No product attribute data is set to return from the accounting connector.", new EcommerceStandardsDocuments.ESDRecordAttributeProfile[0], new EcommerceStandardsDocuments.ESDRecordAttributeValue[0], null);

            // Because the status is an error, callers see a failure rather than an empty success.
            return returnDoc;
        }





        /// <summary>
        /// Unlike the attributes document above, this one reports success, so callers treat zero
        /// combinations as a valid result.
        /// </summary>
        public override EcommerceStandardsDocuments.ESDocumentProductCombination getProductCombinations()
        {
            // Create a combinations document with no records (MYOB does not support this)
            return new EcommerceStandardsDocuments.ESDocumentProductCombination(ConnectorLibrary.WebResultConstants.RESULT_SUCCESS, "No product attribute data is set to return from the adaptor in the connector.", new EcommerceStandardsDocuments.ESDRecordProductCombinationParent[0], new EcommerceStandardsDocuments.ESDRecordCombinationProfile[0], null);
        }
    }
}
