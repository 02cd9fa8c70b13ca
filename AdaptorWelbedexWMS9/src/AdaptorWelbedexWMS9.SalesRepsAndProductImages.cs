/*
 * Exports sales representatives, product images and product attachments from a SQL Server
 * database, and returns an empty success result for alternate codes. Each export looks up its data
 * mapping by key in adaptorDataMappingList, checks that the mapping and its built query are
 * usable, opens a SqlConnection from the adaptor properties and reads rows into standard records.
 * Each result document starts with an unknown-error status; every failure path overwrites the
 * status and message. Records and configs are filled only in the final success block. The image
 * and attachment exports first read the set of current product IDs through a query derived from
 * the inventory mapping. They keep only files whose product ID is in that set.
 */
using ConnectorLibrary;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace AdaptorWelbedexWMS9
{
    public partial class AdaptorWelbedexWMS9 : Adaptor
    {
        /// <summary>
        /// Returns the currently selected SalesReps.
        /// </summary>
        /// <returns>Sales Representatives.</returns>
        public override EcommerceStandardsDocuments.ESDocumentSalesRep getSalesReps()
        {
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get sales reps in WelbedexWMS9 Adaptor.", "", MessageLogEvent.DEBUG);
            // The default document has an empty record array and null configs. The caller receives
            // records only if the success block at the end runs, so every error path returns zero
            // records.
            EcommerceStandardsDocuments.ESDocumentSalesRep results = new EcommerceStandardsDocuments.ESDocumentSalesRep(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain sales representatives from the accounting/ERP system. Please inform us of this issue.", new EcommerceStandardsDocuments.ESDRecordSalesRep[0], null);
            List<EcommerceStandardsDocuments.ESDRecordSalesRep> accountingSalesReps = new List<EcommerceStandardsDocuments.ESDRecordSalesRep>();
            // A new record is created for every row read, including rows that are later dropped,
            // so no value carries over from a previous row.
            EcommerceStandardsDocuments.ESDRecordSalesRep salesrep = null;
            // Set true only after every row has been read and configs filled without an exception.
            // It alone decides whether the success block replaces the error status.
            bool hasConnectionCompleted = false;
            // Local to each call, so the single Add of "dataFields" below can never meet a
            // duplicate key.
            Dictionary<string, string> configs = new Dictionary<string, string>();

            //Retrieve saved connector data mappings that are relevenat for this adaptor.
            AdaptorDataMapping salesRepDataMapping = null;

            // A missing "salesrep" mapping leaves the variable null, which sends control to the
            // incorrect-configuration branch below.
            if (this.adaptorDataMappingList.ContainsKey("salesrep"))
            {
                // The mapping supplies three things used below: the ready-built SQL query, the
                // export field map, and the alias lookup that turns a field name into the result
                // column name.
                salesRepDataMapping = this.adaptorDataMappingList["salesrep"];
            }

            // A missing mapping and an empty built query are treated the same way: no connection
            // is attempted.
            if (salesRepDataMapping != null && salesRepDataMapping.builtDataQuery.Length > 0)
            {
                //Continue with Sales Rep related data extraction.
                try
                {
                    //Connect to Welbedex WMS9 datasource and execute the export query.
                    System.Data.SqlClient.SqlConnectionStringBuilder sSBuilder = new System.Data.SqlClient.SqlConnectionStringBuilder();
                    // The server, database, user ID and password come from adaptor properties.
                    // Setting UserID and Password makes this a SQL-authentication connection
                    // string.
                    sSBuilder.DataSource = this.properties.getAdaptorProperty("DataSourceURI");
                    sSBuilder.InitialCatalog = this.properties.getAdaptorProperty("DataSourceSchema");
                    sSBuilder.UserID = this.properties.getAdaptorProperty("DataSourceUserID");
                    sSBuilder.Password = this.properties.getAdaptorProperty("DataSourcePassword");

                    // The connection is created and closed by hand rather than through a using
                    // block, so its lifetime depends on the Close call further down.
                    System.Data.SqlClient.SqlConnection conn = new System.Data.SqlClient.SqlConnection(sSBuilder.ConnectionString);

                    // A failure here skips the inner try entirely and is handled by the outer
                    // catch as a missing connection.
                    conn.Open();

                    try
                    {
                        //Execute query and get results.
                        System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(salesRepDataMapping.builtDataQuery, conn);
                        // The mapping's query runs unchanged. Each field below is read by its
                        // alias, so the query's column names must match what
                        // getDataMappingFieldAlias returns.
                        System.Data.SqlClient.SqlDataReader dataReader = cmd.ExecuteReader();

                        // An empty result set skips the loop and still counts as a success with
                        // zero records.
                        while (dataReader.Read())
                        {
                            // A row becomes a record only if keySalesRepID is mapped and not null
                            // in that row. Other rows are dropped without a log entry, whatever
                            // their other columns hold.
                            salesrep = new EcommerceStandardsDocuments.ESDRecordSalesRep();

                            //Assign Sales Rep properties from generated column data.
                            if (salesRepDataMapping.exportFieldMap.ContainsKey("keySalesRepID") && dataReader[salesRepDataMapping.getDataMappingFieldAlias("keySalesRepID")] != DBNull.Value)
                            {
                                // The ID is trimmed, so padding from fixed-width columns does not
                                // reach the exported key.
                                salesrep.keySalesRepID = dataReader[salesRepDataMapping.getDataMappingFieldAlias("keySalesRepID")].ToString().Trim();

                                // Each optional field is set only when it is mapped and its value
                                // is not null. Otherwise the record keeps its default value for
                                // that field.
                                if (salesRepDataMapping.exportFieldMap.ContainsKey("salesRepCode") && dataReader[salesRepDataMapping.getDataMappingFieldAlias("salesRepCode")] != DBNull.Value)
                                {
                                    salesrep.salesRepCode = dataReader[salesRepDataMapping.getDataMappingFieldAlias("salesRepCode")].ToString().Trim();
                                }

                                if (salesRepDataMapping.exportFieldMap.ContainsKey("contact") && dataReader[salesRepDataMapping.getDataMappingFieldAlias("contact")] != DBNull.Value)
                                {
                                    salesrep.contact = dataReader[salesRepDataMapping.getDataMappingFieldAlias("contact")].ToString().Trim();
                                }

                                if (salesRepDataMapping.exportFieldMap.ContainsKey("name") && dataReader[salesRepDataMapping.getDataMappingFieldAlias("name")] != DBNull.Value)
                                {
                                    salesrep.name = dataReader[salesRepDataMapping.getDataMappingFieldAlias("name")].ToString().Trim();
                                }

                                // Defaults to false so that a missing, null or unexpected value
                                // never marks a rep as an individual.
                                salesrep.isIndividual = false;

                                // The trimmed value must be exactly "Y". For example, " Y " gives
                                // true, while "y", "Yes" or "1" all leave false.
                                if (salesRepDataMapping.exportFieldMap.ContainsKey("isIndividual") && dataReader[salesRepDataMapping.getDataMappingFieldAlias("isIndividual")] != DBNull.Value && dataReader[salesRepDataMapping.getDataMappingFieldAlias("isIndividual")].ToString().Trim() == "Y")
                                {
                                    salesrep.isIndividual = true;
                                }

                                // Only records that passed the key check above reach the list.
                                accountingSalesReps.Add(salesrep);
                            }
                        }

                        // The export field map is turned into a field list by generateColumnList
                        // and passed back under "dataFields" alongside the records.
                        configs.Add("dataFields", generateColumnList(salesRepDataMapping.exportFieldMap));
                        // Reached only after the whole reader loop finishes. An exception part-way
                        // through leaves this false, so rows that were already read are discarded.
                        hasConnectionCompleted = true;
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Salesrep data obtained from WelbedexWMS9 Adaptor data source.", salesRepDataMapping.builtDataQuery, MessageLogEvent.DEBUG);
                    }
                    catch (Exception err)
                    {
                        // Query or read errors land here and give a data-source processing status.
                        // The connection is still closed below because this catch is inside the
                        // outer try.
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain Sales Representative data from WelbedexWMS9 Adaptor data source.", err.Message, MessageLogEvent.ERROR);
                        results.message = "An error occurred whilst trying to obtain Sales Representative data from Welbedex Warehouse Management System. Either Welbedex Warehouse Management System's data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting/ERP system and lastly inform us of the issue if it still occurs.";
                        results.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }

                    // This runs after both a successful read and a caught query error. If Close
                    // itself throws, the outer catch sets a connection-missing status, but after a
                    // successful read the success block still overrides it.
                    conn.Close();
                }
                catch (Exception connection_err)
                {
                    // Covers failures to open the connection as well as errors thrown by Close.
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to Welbedex Warehouse Management System datasource or close its connection.", connection_err.Message, MessageLogEvent.ERROR);
                    results.message = "The Sales Representatives could not be retrived from Welbedex Warehouse Management System due to Connector application being unable to connect to Welbedex Warehouse Management System. Please review the credentials of the accounting/ERP system within the Connector application.";
                    results.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }
            }
            else
            {
                // Reached when the "salesrep" mapping is absent or its built query is empty.
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Export query was not generated.", "The generated export query was empty.", MessageLogEvent.ERROR);
                results.message = "The Sales Representatives could not be retrives from Welbedex Warehouse Management System due to the Sales Representatives Export not being configured correctly. Please review the Connector application's Sales Representatives export.";
                results.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Replaces whatever status and message an earlier step set, and attaches the collected
            // records and the field list.
            if (hasConnectionCompleted)
            {
                //Prepare results to be returned with success.
                results.dataRecords = accountingSalesReps.ToArray();
                results.configs = configs;
                results.resultStatus = WebResultConstants.RESULT_SUCCESS;
                results.message = "Data successfully obtained.";
            }

            // The caller tells the outcome apart by resultStatus. The records array is empty on
            // every non-success path.
            return results;
        }

        /// <summary>
        /// Returns product alternative codes from the accounting system.
        /// </summary>
        /// <returns>Alternative product codes.</returns>
        public override EcommerceStandardsDocuments.ESDocumentAlternateCode getProductAlternateCodes()
        {
            //Prepare default results structure, no alternate codes are retrieved from the accounting system.
            EcommerceStandardsDocuments.ESDocumentAlternateCode results = new EcommerceStandardsDocuments.ESDocumentAlternateCode(WebResultConstants.RESULT_SUCCESS, "No data is set to return from the accounting connector.", new EcommerceStandardsDocuments.ESDRecordAlternateCode[0], new Dictionary<string, string>());

            // No database access happens here. The call always reports success with no records and
            // an empty configs dictionary.
            return results;
        }

        /// <summary>
        /// Returns product images from the accounting system.
        /// </summary>
        /// <returns>Product images.</returns>
        public override EcommerceStandardsDocuments.ESDocumentImage getProductImages()
        {
            // The debug entry records the connector key, so log lines can be traced to the adaptor
            // that handled the request.
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get product images in WelbedexWMS9 Adaptor.", "Adaptor: " + this.connectorKey, MessageLogEvent.DEBUG);
            // As in the sales-rep export, this error default survives only if no later branch
            // replaces it, and records stay empty unless the read completes.
            EcommerceStandardsDocuments.ESDocumentImage results = new EcommerceStandardsDocuments.ESDocumentImage(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain product images from the accounting system. Please inform us of this issue.", new EcommerceStandardsDocuments.ESDRecordImage[0], null);
            List<EcommerceStandardsDocuments.ESDRecordImage> accountingProductImages = new List<EcommerceStandardsDocuments.ESDRecordImage>();
            EcommerceStandardsDocuments.ESDRecordImage image = null;
            bool hasConnectionCompleted = false;
            // Filled from the inventory query with trimmed, non-null product IDs. An image whose
            // product ID is missing from this set is skipped with a warning.
            HashSet<String> currentProductIDs = new HashSet<string>();

            //Retrieve saved connector data mappings that are relevenat for this adaptor.
            AdaptorDataMapping dataInventory = null; //Welbedex WMS 9 product/inventory data mapping
            AdaptorDataMapping dataProductImage = null; //Welbedex WMS 9 product/inventory image data mapping
            // Both start empty and appear in log messages, so an empty value in a log line means
            // that query was never prepared.
            String productQuery = "", productImagesQuery = "";
            Dictionary<string, string> configs = new Dictionary<string, string>();

            if (this.adaptorDataMappingList.ContainsKey("inventory"))
            {
                dataInventory = this.adaptorDataMappingList["inventory"];
                // The match is case-sensitive and finds the first "FROM" in the inventory query.
                // For example, "SELECT a.Code AS k FROM Items a WHERE a.Active=1" keeps "FROM
                // Items a WHERE a.Active=1". With no upper-case FROM the result is empty and the
                // export is refused below.
                int fromIndex = dataInventory.builtDataQuery.IndexOf("FROM");
                productQuery = fromIndex >= 0 ? dataInventory.builtDataQuery.Substring(fromIndex) : "";
            }

            if (this.adaptorDataMappingList.ContainsKey("productimage"))
            {
                // The image export goes ahead only if both mappings exist with non-empty queries,
                // the trimmed-down inventory query is not blank, and the image mapping includes
                // keyProductID, keyImageID and filePath.
                dataProductImage = this.adaptorDataMappingList["productimage"];
            }

            //Ensure all required the image files can be processed.
            if((dataInventory != null) && dataInventory.builtDataQuery.Length > 0 && !String.IsNullOrWhiteSpace(productQuery) && (dataProductImage != null) && dataProductImage.builtDataQuery.Length > 0 && dataProductImage.exportFieldMap.ContainsKey("keyProductID") && dataProductImage.exportFieldMap.ContainsKey("keyImageID") && dataProductImage.exportFieldMap.ContainsKey("filePath"))
            {
                //Prepare query for getting current database product ids.
                productQuery = "SELECT " + dataInventory.exportFieldMap["keyProductID"][0] + " " + productQuery;
                // productQuery now selects the first element of the inventory mapping's
                // keyProductID entry, followed by the kept FROM clause. The image query is copied
                // here only so it can be logged; the command below reads it straight from the
                // mapping.
                productImagesQuery = dataProductImage.builtDataQuery;

                //Continue with product image related data extraction.
                try
                {
                    //Connect to Welbedex WMS9 datasource and execute the export query.
                    System.Data.SqlClient.SqlConnectionStringBuilder sSBuilder = new System.Data.SqlClient.SqlConnectionStringBuilder();
                    // Uses the same connection settings as the sales-rep export, so both exports
                    // read from the same database.
                    sSBuilder.DataSource = this.properties.getAdaptorProperty("DataSourceURI");
                    sSBuilder.InitialCatalog = this.properties.getAdaptorProperty("DataSourceSchema");
                    sSBuilder.UserID = this.properties.getAdaptorProperty("DataSourceUserID");
                    sSBuilder.Password = this.properties.getAdaptorProperty("DataSourcePassword");

                    System.Data.SqlClient.SqlConnection conn = new System.Data.SqlClient.SqlConnection(sSBuilder.ConnectionString);

                    // Both queries below share this one connection, which is why the first reader
                    // must be closed before the second command runs.
                    conn.Open();

                    try
                    {
                        //Execute 1st query: Getting product ID's if validation is needed.
                        System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(productQuery, conn);
                        // Only column 0 is read from this query, which is the keyProductID
                        // expression placed right after SELECT.
                        System.Data.SqlClient.SqlDataReader dataReader = cmd.ExecuteReader();

                        while (dataReader.Read())
                        {
                            // Null IDs are skipped. Trimming keeps the IDs comparable with the
                            // trimmed keyProductID of each image.
                            if (dataReader[0] != DBNull.Value)
                            {
                                currentProductIDs.Add(dataReader[0].ToString().Trim());
                            }
                        }

                        // SqlConnection allows only one open data reader at a time unless multiple
                        // active result sets are enabled. Without this Close, the next
                        // ExecuteReader on the same connection would throw.
                        dataReader.Close();

                        //Execute 2nd query: Getting product images.
                        cmd = new System.Data.SqlClient.SqlCommand(dataProductImage.builtDataQuery, conn);
                        // This reader is left open after its loop and ends when the connection is
                        // closed.
                        dataReader = cmd.ExecuteReader();

                        while (dataReader.Read())
                        {
                            // A fresh record for each row, so optional fields such as title or
                            // ordering never carry over from an earlier image.
                            image = new EcommerceStandardsDocuments.ESDRecordImage();

                            //Assign image properties from generated column data.
                            if (dataReader[dataProductImage.getDataMappingFieldAlias("keyProductID")] != DBNull.Value && dataReader[dataProductImage.getDataMappingFieldAlias("keyImageID")] != DBNull.Value && dataReader[dataProductImage.getDataMappingFieldAlias("filePath")] != DBNull.Value)
                            {
                                // Only the product ID is trimmed, because it must match the
                                // trimmed ID set. The image ID and the file path are kept exactly
                                // as stored.
                                image.keyProductID = dataReader[dataProductImage.getDataMappingFieldAlias("keyProductID")].ToString().Trim();
                                image.keyImageID = dataReader[dataProductImage.getDataMappingFieldAlias("keyImageID")].ToString();
                                // The file path drives the extension, the name and the existence
                                // check below, so its exact text matters.
                                image.imageFullFilePath = dataReader[dataProductImage.getDataMappingFieldAlias("filePath")].ToString();

                                // Title and description are optional: each is set only when mapped
                                // and non-null in this row.
                                if (dataProductImage.exportFieldMap.ContainsKey("imageTitle") && dataReader[dataProductImage.getDataMappingFieldAlias("imageTitle")] != DBNull.Value)
                                {
                                    image.title = dataReader[dataProductImage.getDataMappingFieldAlias("imageTitle")].ToString().Trim();
                                }

                                if (dataProductImage.exportFieldMap.ContainsKey("imageDescription") && dataReader[dataProductImage.getDataMappingFieldAlias("imageDescription")] != DBNull.Value)
                                {
                                    image.description = dataReader[dataProductImage.getDataMappingFieldAlias("imageDescription")].ToString().Trim();
                                }

                                if (dataProductImage.exportFieldMap.ContainsKey("ordering") && dataReader[dataProductImage.getDataMappingFieldAlias("ordering")] != DBNull.Value)
                                {
                                    try
                                    {
                                        // Convert.ToInt32 accepts numeric columns and numeric
                                        // strings. For example, "3" gives 3 and a decimal 2.5
                                        // rounds to 2, while "abc" throws. That exception is
                                        // swallowed, which leaves ordering at its default rather
                                        // than dropping the image.
                                        image.ordering = Convert.ToInt32(dataReader[dataProductImage.getDataMappingFieldAlias("ordering")]);
                                    } catch { }
                                }

                                if (dataProductImage.exportFieldMap.ContainsKey("isPrimary") && dataReader[dataProductImage.getDataMappingFieldAlias("isPrimary")] != DBNull.Value)
                                {
                                    // When the column is unmapped or null, isPrimary keeps the
                                    // record's default. Otherwise the trimmed value is normalised
                                    // below.
                                    image.isPrimary = dataReader[dataProductImage.getDataMappingFieldAlias("isPrimary")].ToString().Trim();

                                    // Only an exact "Y" survives; "y", "Yes" and "" all become
                                    // "N". The exported flag is therefore always one of those two
                                    // values when the column is present.
                                    if(image.isPrimary != "Y")
                                    {
                                        image.isPrimary = "N"; //Disregard case and ensure field is valid.
                                    }
                                }

                                // For "C:\img\chair.JPG", this gives the extension "JPG" (the dot
                                // removed) and the name "chair". A path with no extension gives an
                                // empty extension.
                                image.imageFileExtension = Path.GetExtension(image.imageFullFilePath).Replace(".", "");
                                image.imageFileName = Path.GetFileNameWithoutExtension(image.imageFullFilePath);
                                
                                //Validate file extension and make sure still exists.
                                if (EcommerceSystem.VALID_IMAGE_FILE_EXTENSIONS.Contains(image.imageFileExtension.ToUpper()))
                                {
                                    if ((image.imageFullFilePath.ToLower().StartsWith("http://".ToLower()) || image.imageFullFilePath.ToLower().StartsWith("https://".ToLower()) || File.Exists(image.imageFullFilePath)))
                                    {
                                        // The last filter: an image survives only if its product
                                        // appeared in the inventory query, so the exported images
                                        // never point at unknown products.
                                        if(currentProductIDs.Contains(image.keyProductID))
                                        {
                                            accountingProductImages.Add(image);
                                        }
                                        else
                                        {
                                            // Skipped images are logged as warnings and do not
                                            // make the export fail.
                                            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Skipping importing an image file since a product associated with the file cannot be found.", "key Product ID: " + image.keyProductID, MessageLogEvent.WARNING);
                                        }
                                    }
                                    else
                                    {
                                        // An unreachable local file or any non-web path that does
                                        // not exist ends up here.
                                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Skipping importing an image file since the file cannot be found on  the file system or is not a web URL.", "filename: " + image.imageFullFilePath, MessageLogEvent.WARNING);
                                    }
                                }
                                else
                                {
                                    // Rows whose extension is not in the accepted list are dropped
                                    // here, before their file or product is checked.
                                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Skipping importing an iamge file since its file extension is not jpg, gif or png.", "filename: " + image.imageFullFilePath, MessageLogEvent.WARNING);
                                }
                            }
                        }

                        // Set only after both queries have been fully read. An exception during
                        // either query leaves this false.
                        hasConnectionCompleted = true;
                        // The mapping's field names are renamed to the record's property names,
                        // for example imageTitle becomes title and filePath becomes
                        // imageFullFilePath. Replace works on substrings of the whole list string.
                        configs.Add("dataFields", generateColumnList(dataProductImage.exportFieldMap).Replace("imageDescription", "description").Replace("imageTitle", "title").Replace("filePath", "imageFullFilePath"));
                        // Both queries are logged so that the exact SQL behind a successful export
                        // can be checked.
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Product Image data obtained from WelbedexWMS9 Adaptor data source.", "Product Query: " + productQuery + " Product Images Query: " + productImagesQuery, MessageLogEvent.DEBUG);
                    }
                    catch (Exception err)
                    {
                        // Errors in either query, or while reading them, give a data-source
                        // processing status. Anything read so far is discarded.
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain product image data from WelbedexWMS9 Adaptor data source.", err.Message, MessageLogEvent.ERROR);
                        results.message = "An error occurred whilst trying to obtain product image data from Welbedex Warehouse Management System. Either the data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting/ERP system and lastly inform us of the issue if it still occurs.";
                        results.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }
                    
                    // Runs after both the success path and a caught query error. An exception here
                    // is caught by the outer catch.
                    conn.Close();
                }
                catch (Exception connection_err)
                {
                    // Both queries are appended to the error text, so a connection failure can be
                    // told apart from a malformed prepared query.
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to WelbedexWMS9 Adaptor or close its connection.", connection_err.Message + " Product Query: " + productQuery + " Product Images Query: " + productImagesQuery, MessageLogEvent.ERROR);
                    results.message = "The product images could not be retrived from Welbedex Warehouse Management System due to Connector application being unable to connect to Welbedex Warehouse Management System. Please review the credentials of Welbedex Warehouse Management System within the Connector application.";
                    results.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }
            }
            else
            {
                // Every failed precondition lands here, including a missing mapping, an inventory
                // query without FROM, or an image mapping without one of the three required
                // fields. All of them are reported with the connection-missing status.
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to export WelbedexWMS9 Adaptor associated images since the the image is incorrect or inaccessible.", "", MessageLogEvent.ERROR);
                results.message = "The product images could not be retrived from Welbedex Warehouse Management System due to image directory being incorrect or inaccessible.";
                results.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
            }

            // An export that skipped every image still succeeds, with an empty record array.
            if (hasConnectionCompleted)
            {
                //Prepare results to be returned with success.
                results.dataRecords = accountingProductImages.ToArray();
                results.configs = configs;
                results.resultStatus = WebResultConstants.RESULT_SUCCESS;
                results.message = "Data successfully obtained.";
            }

            // The caller must check resultStatus. On failure the records array is empty and
            // configs is null.
            return results;
        }

        /// <summary>
        /// Returns product attachments from the accounting system.
        /// </summary>
        /// <returns>Product attachments.</returns>
        public override EcommerceStandardsDocuments.ESDocumentAttachment getProductAttachments()
        {
            // The attachment export follows the same two-query pattern as the image export, with a
            // different mapping key and file rules.
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get product attachments in WelbedexWMS9 Adaptor.", "Adaptor: " + this.connectorKey, MessageLogEvent.DEBUG);
            // Error default; it is replaced either by a specific failure status or by the success
            // block.
            EcommerceStandardsDocuments.ESDocumentAttachment results = new EcommerceStandardsDocuments.ESDocumentAttachment(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain product attachments from the accounting/ERP system. Please inform us of this issue.", new EcommerceStandardsDocuments.ESDRecordAttachment[0], null);
            List<EcommerceStandardsDocuments.ESDRecordAttachment> accountingProductAttachments = new List<EcommerceStandardsDocuments.ESDRecordAttachment>();
            EcommerceStandardsDocuments.ESDRecordAttachment attachment = null;
            bool hasConnectionCompleted = false;
            // Holds the trimmed product IDs from the inventory query. An attachment whose product
            // is not in this set is skipped.
            HashSet<String> currentProductIDs = new HashSet<string>();
            Dictionary<string, string> configs = new Dictionary<string, string>();

            //Retrieve saved connector data mappings that are relevenat for this adaptor.
            AdaptorDataMapping dataInventory = null; //Welbedex WMS 9 product/inventory data mapping
            AdaptorDataMapping dataProductAttachement = null; //Welbedex WMS 9 product/inventory attachment data mapping
            // Kept empty until the preconditions pass, so the log messages show empty queries when
            // preparation never happened.
            String productQuery = "", productAttachmentsQuery = "";

            if (this.adaptorDataMappingList.ContainsKey("inventory"))
            {
                dataInventory = this.adaptorDataMappingList["inventory"];
                // The same case-sensitive cut at the first "FROM" as in the image export. No
                // upper-case FROM leaves productQuery empty and refuses the export.
                int fromIndex = dataInventory.builtDataQuery.IndexOf("FROM");
                productQuery = fromIndex >= 0 ? dataInventory.builtDataQuery.Substring(fromIndex) : "";
            }

            if (this.adaptorDataMappingList.ContainsKey("productattachment"))
            {
                // A missing "productattachment" mapping leaves this null, which sends control to
                // the else branch below.
                dataProductAttachement = this.adaptorDataMappingList["productattachment"];
            }

            //Ensure all required the attachment files can be processed.
            if ((dataInventory != null) && dataInventory.builtDataQuery.Length > 0 && !String.IsNullOrWhiteSpace(productQuery) && (dataProductAttachement != null) && dataProductAttachement.builtDataQuery.Length > 0 && dataProductAttachement.exportFieldMap.ContainsKey("keyProductID") && dataProductAttachement.exportFieldMap.ContainsKey("keyAttachmentID") && dataProductAttachement.exportFieldMap.ContainsKey("filePath"))
            {
                //Prepare query for getting current database product ids.
                productQuery = "SELECT " + dataInventory.exportFieldMap["keyProductID"][0] + " " + productQuery;
                // The product-ID query selects the first element of the inventory keyProductID
                // entry over the kept FROM clause. The attachment query is copied only for
                // logging.
                productAttachmentsQuery = dataProductAttachement.builtDataQuery;

                //Continue with product attachment related data extraction.
                try
                {
                    //Connect to Welbedex WMS9 datasource and execute the export query.
                    System.Data.SqlClient.SqlConnectionStringBuilder sSBuilder = new System.Data.SqlClient.SqlConnectionStringBuilder();
                    // Uses the same connection properties as the other exports in this class.
                    sSBuilder.DataSource = this.properties.getAdaptorProperty("DataSourceURI");
                    sSBuilder.InitialCatalog = this.properties.getAdaptorProperty("DataSourceSchema");
                    sSBuilder.UserID = this.properties.getAdaptorProperty("DataSourceUserID");
                    sSBuilder.Password = this.properties.getAdaptorProperty("DataSourcePassword");

                    System.Data.SqlClient.SqlConnection conn = new System.Data.SqlClient.SqlConnection(sSBuilder.ConnectionString);

                    // A failure to open skips both queries and is reported as a missing
                    // connection.
                    conn.Open();

                    try
                    {
                        //Execute 1st query: Getting product ID's if validation is needed.
                        System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(productQuery, conn);
                        // Only column 0 is used, which holds the product ID expression placed
                        // after SELECT.
                        System.Data.SqlClient.SqlDataReader dataReader = cmd.ExecuteReader();

                        while (dataReader.Read())
                        {
                            if (dataReader[0] != DBNull.Value)
                            {
                                // Trimmed so the IDs compare equal to the trimmed keyProductID of
                                // each attachment.
                                currentProductIDs.Add(dataReader[0].ToString().Trim());
                            }
                        }

                        // Must be closed before the second ExecuteReader, because the connection
                        // holds only one open reader by default.
                        dataReader.Close();

                        //Execute 2nd query: Getting product attachments.
                        cmd = new System.Data.SqlClient.SqlCommand(dataProductAttachement.builtDataQuery, conn);
                        // The attachment mapping's built query runs as configured. Its columns are
                        // read by alias below.
                        dataReader = cmd.ExecuteReader();

                        while (dataReader.Read())
                        {
                            // A new record for every row, so an optional title never carries over
                            // between attachments.
                            attachment = new EcommerceStandardsDocuments.ESDRecordAttachment();

                            //Assign attachment properties from generated column data.
                            if (dataReader[dataProductAttachement.getDataMappingFieldAlias("keyProductID")] != DBNull.Value && dataReader[dataProductAttachement.getDataMappingFieldAlias("keyAttachmentID")] != DBNull.Value && dataReader[dataProductAttachement.getDataMappingFieldAlias("filePath")] != DBNull.Value)
                            {
                                // Rows with a null product ID, attachment ID or file path are
                                // skipped without a log entry. Only the product ID is trimmed, for
                                // the set lookup.
                                attachment.keyProductID = dataReader[dataProductAttachement.getDataMappingFieldAlias("keyProductID")].ToString().Trim();
                                attachment.keyAttachmentID = dataReader[dataProductAttachement.getDataMappingFieldAlias("keyAttachmentID")].ToString();
                                attachment.fullFilePath = dataReader[dataProductAttachement.getDataMappingFieldAlias("filePath")].ToString();

                                // The title is optional and is set only when mapped and non-null.
                                if (dataProductAttachement.exportFieldMap.ContainsKey("attachmentTitle") && dataReader[dataProductAttachement.getDataMappingFieldAlias("attachmentTitle")] != DBNull.Value)
                                {
                                    attachment.title = dataReader[dataProductAttachement.getDataMappingFieldAlias("attachmentTitle")].ToString().Trim();
                                }

                                // For "D:\docs\manual.pdf", this gives the extension "pdf" and the
                                // name "manual".
                                attachment.fileExtension = Path.GetExtension(attachment.fullFilePath).Replace(".", "");
                                // Unlike images, attachments need an existing local file: web URLs
                                // fail File.Exists and are skipped, and no extension filter is
                                // applied.
                                attachment.fileName = Path.GetFileNameWithoutExtension(attachment.fullFilePath);

                                //Make sure the file still exists.
                                if (File.Exists(attachment.fullFilePath))
                                {
                                    // An attachment is exported only when its product appears in
                                    // the current inventory query results.
                                    if (currentProductIDs.Contains(attachment.keyProductID))
                                    {
                                        // Records are exported in the order the attachment query
                                        // returns them.
                                        accountingProductAttachments.Add(attachment);
                                    }
                                    else
                                    {
                                        // Orphaned attachments are logged as warnings and do not
                                        // make the export fail.
                                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Skipping importing an attachment file since a product associated with the file cannot be found.", "key Product ID: " + attachment.keyProductID, MessageLogEvent.WARNING);
                                    }
                                }
                                else
                                {
                                    // A missing or unreadable file gives this warning and is left
                                    // out.
                                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Skipping importing an attachment file since the file cannot be found on  the file system.", "filename: " + attachment.fullFilePath, MessageLogEvent.WARNING);
                                }
                            }
                        }

                        // Set only after both readers finish without an exception, which enables
                        // the success block.
                        hasConnectionCompleted = true;
                        // Renames attachmentTitle to title and filePath to fullFilePath, so the
                        // listed fields match the record's property names.
                        configs.Add("dataFields", generateColumnList(dataProductAttachement.exportFieldMap).Replace("attachmentTitle", "title").Replace("filePath", "fullFilePath"));
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Product Attachment data obtained from WelbedexWMS9 Adaptor data source.", "Product Query: " + productQuery + " Product Attachments Query: " + productAttachmentsQuery, MessageLogEvent.DEBUG);
                    }
                    catch (Exception err)
                    {
                        // Errors in either query give a processing-error status, and no attachment
                        // records are returned.
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain product attachment data from WelbedexWMS9 Adaptor data source.", err.Message, MessageLogEvent.ERROR);
                        results.message = "An error occurred whilst trying to obtain product attachment data from Welbedex Warehouse Management System. Either the data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting/ERP system and lastly inform us of the issue if it still occurs.";
                        results.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }

                    // Runs after both success and a caught query error. Exceptions from Close go
                    // to the outer catch.
                    conn.Close();
                }
                catch (Exception connection_err)
                {
                    // The logged detail includes both queries to help tell connection problems
                    // apart from query preparation problems.
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to WelbedexWMS9 Adaptor or close its connection.", connection_err.Message + " Product Query: " + productQuery + " Product Attachment Query: " + productAttachmentsQuery, MessageLogEvent.ERROR);
                    results.message = "The product attachment could not be retrived from Welbedex Warehouse Management System due to Connector application being unable to connect to Welbedex Warehouse Management System. Please review the credentials of Welbedex Warehouse Management System within the Connector application.";
                    results.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }
            }
            else
            {
                // Every unmet precondition, such as a missing mapping, a missing FROM or a missing
                // required field mapping, is reported here with the connection-missing status.
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to export WelbedexWMS9 Adaptor associated attachments since the datasource is incorrect or inaccessible.", "", MessageLogEvent.ERROR);
                results.message = "The product attachments could not be retrived from Welbedex Warehouse Management System due to the data source being incorrect or inaccessible.";
                results.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
            }

            // An export with every attachment skipped still reports success, with zero records.
            if (hasConnectionCompleted)
            {
                //Prepare results to be returned with success.
                results.dataRecords = accountingProductAttachments.ToArray();
                results.configs = configs;
                results.resultStatus = WebResultConstants.RESULT_SUCCESS;
                results.message = "Data successfully obtained.";
            }

            // On failure the document carries the error status and message with no records and
            // null configs.
            return results;
        }
    }
}
