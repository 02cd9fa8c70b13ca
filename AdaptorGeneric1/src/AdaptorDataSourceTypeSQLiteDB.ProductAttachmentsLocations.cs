/*
 * Reads product attachment and location records from SQLite database files and packs them into
 * export documents. Each method opens a connection to the mapped data source's file, runs that
 * mapping's prebuilt query, and copies columns through the mapping's field aliases, only when a
 * field is mapped and not null. getLocations runs up to three queries in order: stock rows, then
 * attributes through getLocationAttributeRecords, then the locations, joining the first two onto
 * each location by its key. Each result starts as an unknown-error document and becomes a success
 * only after its main read loop finishes.
 */
using EcommerceStandardsDocuments;
using ConnectorLibrary;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using System.IO;
using System.Data.SQLite;
using System;
using System.Xml.Serialization;

namespace AdaptorGeneric1
{
    partial class AdaptorDataSourceTypeSQLiteDB
    {
        /*
         * 
         * Product Attachment
         * 
         */
        public static ESDocumentAttachment getProductAttachments(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, string productAttachmentDirectory)
        {
            // The document starts as an unknown error with message code 5. It only becomes a
            // success in the block at the end, so any path that leaves early or throws keeps an
            // error status.
            ESDocumentAttachment result_ESDocument = new ESDocumentAttachment(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Attachment", 5, "", DATA_SOURCE_INTERNAL_NAME), null, null);

            //create a new list for each product attachment and a product attachment object
            List<ESDRecordAttachment> attachments_ESDocument = new List<ESDRecordAttachment>();
            // A fresh record is created for each qualifying row and then reassigned. Because of
            // that, each list entry is a separate object even though this one variable is reused.
            ESDRecordAttachment attachment_ESDocument = null;

            // This is set true only after the whole reader loop and the config step finish. A
            // partly filled list is never returned after a failure part way through.
            bool dataExportSuccess = false;
            // Holds the "dataFields" column list sent with the result. It is attached only on
            // success.
            Dictionary<string, string> dataExport_Configs = new Dictionary<string, string>();

            try
            {
                // The cast throws InvalidCastException when the mapping's data source is not the
                // SQLite type. The outer catch handles that as a configuration error with code 3.
                AdaptorDataSourceSQLiteDB adaptorDataSource = (AdaptorDataSourceSQLiteDB)dataExport.adaptorDataSource;

                // The connection targets the database file named by the data source. If that fails
                // here or in Open, the outer catch reports code 3, not a processing error.
                SQLiteConnection dataSourceConnection = new SQLiteConnection(getDatabaseConnectionString(adaptorDataSource.dataSourceFilePath));
                SQLiteCommand tableCmd = new SQLiteCommand(dataExport.builtDataQuery, dataSourceConnection);
                dataSourceConnection.Open();

                try
                {
                    //attempt to execute the product attachment query
                    SQLiteDataReader reader = tableCmd.ExecuteReader();
                    // Each row is handled on its own. A row missing a required field is skipped
                    // quietly and does not fail the export.
                    while (reader.Read())
                    {
                        // Three fields are required: keyProductID, keyAttachmentID and filePath
                        // must each be mapped and non-null in the row. ContainsKey is checked
                        // before the reader is indexed by alias, so an unmapped field never
                        // reaches the reader lookup.
                        if (dataExport.exportFieldMap.ContainsKey("keyProductID") && reader[dataExport.getDataMappingFieldAlias("keyProductID")] != DBNull.Value &&
                            dataExport.exportFieldMap.ContainsKey("keyAttachmentID") && reader[dataExport.getDataMappingFieldAlias("keyAttachmentID")] != DBNull.Value &&
                            dataExport.exportFieldMap.ContainsKey("filePath") && reader[dataExport.getDataMappingFieldAlias("filePath")] != DBNull.Value)
                        {
                            attachment_ESDocument = new ESDRecordAttachment();

                            // All copied values are converted with ToString and trimmed. For
                            // example, a database value " 1001 " is stored as "1001".
                            attachment_ESDocument.keyProductID = reader[dataExport.getDataMappingFieldAlias("keyProductID")].ToString().Trim();
                            attachment_ESDocument.keyAttachmentID = reader[dataExport.getDataMappingFieldAlias("keyAttachmentID")].ToString().Trim();
                            attachment_ESDocument.fullFilePath = reader[dataExport.getDataMappingFieldAlias("filePath")].ToString().Trim();

                            // Title, file name and extension are optional. When they are absent
                            // they stay unset here and may be derived from the path further down.
                            if (dataExport.exportFieldMap.ContainsKey("attachmentTitle") && reader[dataExport.getDataMappingFieldAlias("attachmentTitle")] != DBNull.Value)
                            {
                                attachment_ESDocument.title = reader[dataExport.getDataMappingFieldAlias("attachmentTitle")].ToString().Trim();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("fileName") && reader[dataExport.getDataMappingFieldAlias("fileName")] != DBNull.Value)
                            {
                                attachment_ESDocument.fileName = reader[dataExport.getDataMappingFieldAlias("fileName")].ToString().Trim();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("fileExtension") && reader[dataExport.getDataMappingFieldAlias("fileExtension")] != DBNull.Value)
                            {
                                attachment_ESDocument.fileExtension = reader[dataExport.getDataMappingFieldAlias("fileExtension")].ToString().Trim();
                            }

                            //build the fill file path
                            if (productAttachmentDirectory != null)
                            {
                                // A web address (http or https) is left as it is. A path counts
                                // as absolute when it starts with "/" or its second
                                // character is ":", as in "C:\img\a.jpg". Anything else gets the
                                // directory prefixed by plain concatenation, so the directory must
                                // end with its own separator: "D:\files\" + "img\a.jpg" gives
                                // "D:\files\img\a.jpg".
                                if (!attachment_ESDocument.fullFilePath.ToLower().StartsWith("http://") && !attachment_ESDocument.fullFilePath.ToLower().StartsWith("https://") && !attachment_ESDocument.fullFilePath.StartsWith("/") && (attachment_ESDocument.fullFilePath.Length <= 2 || attachment_ESDocument.fullFilePath.Substring(1, 1) != ":"))
                                {
                                    //we have a relative path and not an absolute path - make it absolute
                                    attachment_ESDocument.fullFilePath = productAttachmentDirectory + attachment_ESDocument.fullFilePath;
                                }
                            }

                            //if we didn't get a file extension from the query, try and get it from the file name
                            if (string.IsNullOrWhiteSpace(attachment_ESDocument.fileExtension))
                            {
                                // Path.GetExtension returns the extension with its leading dot,
                                // which is then stripped. For example, "D:\files\img\a.jpg" gives
                                // ".jpg" and then "jpg". A path with no extension gives an empty
                                // string.
                                attachment_ESDocument.fileExtension = Path.GetExtension(attachment_ESDocument.fullFilePath).Replace(".", "");
                            }

                            //if we didn't get a file name from the query, try and get it from the file path
                            if (string.IsNullOrWhiteSpace(attachment_ESDocument.fileName))
                            {
                                attachment_ESDocument.fileName = Path.GetFileNameWithoutExtension(attachment_ESDocument.fullFilePath);
                            }

                            // Web addresses are kept without any check. A file path is kept only
                            // if File.Exists finds it. When no directory was given, a relative
                            // path is resolved against the process's current directory.
                            if (attachment_ESDocument.fullFilePath.ToLower().StartsWith("http://".ToLower()) ||
                                attachment_ESDocument.fullFilePath.ToLower().StartsWith("https://".ToLower()) ||
                                File.Exists(attachment_ESDocument.fullFilePath))
                            {
                                // Only records that pass the existence check reach the result
                                // list.
                                attachments_ESDocument.Add(attachment_ESDocument);
                            }
                            else
                            {
                                // For a missing file, the record is dropped and
                                // setDataExportMessage is called with code 7, the attachment ID
                                // and the path. Its return value is not assigned, so
                                // result_ESDocument.message is unchanged by this.
                                Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Attachment", 7,
                                            "Key Attachment ID: " + attachment_ESDocument.keyAttachmentID + " File Path: " + attachment_ESDocument.fullFilePath, DATA_SOURCE_INTERNAL_NAME);
                            }
                        }
                    }

                    //if we get here, then all attachments in the list were processed
                    dataExport_Configs.Add("dataFields", generateColumnList(dataExport.exportFieldMap).Replace("attachmentTitle", "title").Replace("filePath", "fullFilePath"));

                    // The success flag and the code 1 message, which carries the query text, are
                    // set only when the loop ran through every row.
                    dataExportSuccess = true;
                    result_ESDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Attachment",
                                                                1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                }
                catch (Exception exception)
                {
                    // A failure while executing or reading the query gives code 4 and a data
                    // source processing status. Execution still falls through to close the
                    // connection below.
                    result_ESDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Attachment",
                                                                4, exception.Message, DATA_SOURCE_INTERNAL_NAME);
                    // dataExportSuccess stays false here, so no records or configs are attached to
                    // the result.
                    result_ESDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }

                // This is reached after both success and a caught read failure. It is only skipped
                // if an exception escapes to the outer catch.
                dataSourceConnection.Close();
            }
            catch (Exception exception)
            {
                // This catch covers the cast, connection creation and Open. These are reported as
                // an incorrect connector configuration with code 3.
                result_ESDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Attachment",
                                                            3, exception.Message, DATA_SOURCE_INTERNAL_NAME);
                result_ESDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Records, configs and the success status are set together here and only here. On any
            // failure path the result keeps the status and message set by the catch.
            if (dataExportSuccess == true)
            {
                // The list is copied into an array. Rows that were skipped or whose files were
                // missing do not appear. An empty query result still counts as a success with zero
                // records.
                result_ESDocument.dataRecords = attachments_ESDocument.ToArray();
                result_ESDocument.configs = dataExport_Configs;
                result_ESDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }


            //send the result back
            return result_ESDocument;
        }

        /*
         * 
         * Location Details
         * 
         */
        public static ESDocumentLocation getLocations(AdaptorGeneric1 adaptor, AdaptorDataMapping locationExport, AdaptorDataMapping locationProductExport, AdaptorDataMapping locationAttributeExport)
        {
            // The location document starts as an unknown error with message code 5, the same way
            // as the attachment export. It is only switched to success at the end.
            ESDocumentLocation result_ESDocument = new ESDocumentLocation(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Location", 5, "", DATA_SOURCE_INTERNAL_NAME), null, null);

            //create a new list for each location and a location object
            List<ESDRecordLocation> locations_ESDocument = new List<ESDRecordLocation>();
            // A new object is created for each location row. This variable only holds the record
            // currently being built.
            ESDRecordLocation location_ESDocument = null;


            //create a product stock collection to associate to a specific location
            Dictionary<string, List<ESDRecordStockQuantity>> locationStockDictionary = new Dictionary<string, List<ESDRecordStockQuantity>>();
            // The attribute dictionary is keyed by upper-cased location ID. It stays empty when no
            // attribute mapping qualifies, so lookups later simply find nothing.
            Dictionary<string, List<ESDRecordAttributeValue>> locationAttributeDictionary = new Dictionary<string, List<ESDRecordAttributeValue>>();

            // dataExportSuccess marks that the main location query finished. operationSuccessful
            // gates each later stage, so a failure in the stock or attribute stage stops the
            // location query from running.
            bool dataExportSuccess = false;
            Dictionary<string, string> dataExport_Configs = new Dictionary<string, string>();

            // This starts true so that the attribute and location stages run when the optional
            // stock stage is skipped entirely.
            bool operationSuccessful = true;

            try
            {
                //get the location stock data (store the stock data in a dictionary using the location id as the key
                if (locationProductExport != null && locationProductExport.adaptorDataSource != null && locationProductExport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.SQLITE3 &&
                     locationProductExport.exportFieldMap.ContainsKey("keyLocationID") && locationProductExport.exportFieldMap.ContainsKey("keyProductID"))
                {
                    // This stage runs only when the stock mapping exists, uses the SQLite source
                    // type, and maps both keyLocationID and keyProductID. Otherwise locations are
                    // exported without stock.
                    AdaptorDataSourceSQLiteDB adaptorDataSource = (AdaptorDataSourceSQLiteDB)locationProductExport.adaptorDataSource;

                    // The stock mapping may name a different database file from the location
                    // mapping. Each stage opens its own connection.
                    SQLiteConnection dataSourceConnection = new SQLiteConnection(getDatabaseConnectionString(adaptorDataSource.dataSourceFilePath));
                    SQLiteCommand tableCmd = new SQLiteCommand(locationProductExport.builtDataQuery, dataSourceConnection);
                    dataSourceConnection.Open();

                    try
                    {
                        // Every stock row with both IDs present and not blank becomes one stock
                        // record under its location.
                        SQLiteDataReader reader = tableCmd.ExecuteReader();
                        while (reader.Read())
                        {
                            // Only the two key fields are checked for null here. The enclosing
                            // condition has already confirmed that both are mapped.
                            if (reader[locationProductExport.getDataMappingFieldAlias("keyLocationID")] != DBNull.Value && reader[locationProductExport.getDataMappingFieldAlias("keyProductID")] != DBNull.Value)
                            {
                                // The stock key is trimmed but not upper-cased. It must match the
                                // location's keyLocationID exactly, including case.
                                string locationID = reader[locationProductExport.getDataMappingFieldAlias("keyLocationID")].ToString().Trim();
                                string productID = reader[locationProductExport.getDataMappingFieldAlias("keyProductID")].ToString().Trim();

                                // Whitespace-only IDs trim to empty and are skipped, as are rows
                                // with a null key.
                                if (!string.IsNullOrWhiteSpace(locationID) && !string.IsNullOrWhiteSpace(productID))
                                {
                                    //create a product stock object to store the stock data
                                    List<ESDRecordStockQuantity> productStock = null;
                                    // A record is created only when it will be added. Each row
                                    // adds one entry, so repeated product IDs under a location are
                                    // kept as separate entries.
                                    ESDRecordStockQuantity productStockRecord = new ESDRecordStockQuantity();
                                    productStockRecord.keyProductID = productID;

                                    // qtyAvailable is optional. It is left unset when unmapped or
                                    // null in the row.
                                    if (locationProductExport.exportFieldMap.ContainsKey("qtyAvailable") && reader[locationProductExport.getDataMappingFieldAlias("qtyAvailable")] != DBNull.Value)
                                    {
                                        try
                                        {
                                            // Convert.ToDecimal accepts numeric columns and
                                            // numeric text.
                                            productStockRecord.qtyAvailable = Convert.ToDecimal(reader[locationProductExport.getDataMappingFieldAlias("qtyAvailable")]);
                                        }
                                        catch (Exception)
                                        {
                                            // A value that cannot be converted, such as "n/a",
                                            // becomes 0 instead of failing the export.
                                            productStockRecord.qtyAvailable = 0;
                                        }
                                    }

                                    //add the product stock 
                                    if (locationStockDictionary.TryGetValue(locationID, out productStock))
                                    {
                                        // Rows for a location that already has stock are appended
                                        // to its list. For example, (L1,P1,5) and then (L1,P2,"x")
                                        // give L1 the list [P1 with 5, P2 with 0].
                                        productStock.Add(productStockRecord);
                                    }
                                    else
                                    {
                                        // The first row seen for a location creates that
                                        // location's list with this record in it.
                                        locationStockDictionary.Add(locationID, new List<ESDRecordStockQuantity>() { productStockRecord });
                                    }
                                }
                            }
                        }

                        // The reader is closed before the config entry is added. The connection
                        // itself is closed after the catch.
                        reader.Close();
                        // The stock column list is added here but only reaches the result if the
                        // location stage succeeds later.
                        dataExport_Configs.Add("dataFieldsLocationStock", generateColumnList(locationProductExport.exportFieldMap));
                    }
                    catch (Exception exception)
                    {
                        // A stock read failure gives code 4 and a processing status. The flag
                        // below then stops the attribute and location stages from running.
                        result_ESDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Location", 4, exception.Message, DATA_SOURCE_INTERNAL_NAME);
                        result_ESDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        // This keeps both later stages from running after a stock failure.
                        operationSuccessful = false;
                    }

                    // This runs after both the success path and a caught failure of the stock
                    // query.
                    dataSourceConnection.Close();
                }

                //get the location attribute data and store it in a dictionary nested into another dictionary using the keyLocationID and two IDs associated with the data
                //note: this code that is getting the location attribute data has been separated out so that it can be accessed if needed in different data source types        
                if (operationSuccessful == true && locationAttributeExport != null && locationAttributeExport.adaptorDataSource != null &&
                    locationAttributeExport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.SQLITE3 &&
                     locationAttributeExport.exportFieldMap.ContainsKey("keyLocationID") &&
                    locationAttributeExport.exportFieldMap.ContainsKey("keyAttributeProfileID") && locationAttributeExport.exportFieldMap.ContainsKey("keyAttributeID"))
                {
                    // The out parameter overwrites operationSuccessful with the helper's outcome.
                    // The dictionary it returns is keyed by upper-cased location IDs.
                    locationAttributeDictionary = getLocationAttributeRecords(adaptor, locationAttributeExport, out operationSuccessful);

                    if (operationSuccessful == false)
                    {
                        // The helper records its own exception message separately. Here the result
                        // only gets a general code 4 message and a processing status.
                        result_ESDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Location", 4, "An error occurred when trying to obtaining location attribute data.", DATA_SOURCE_INTERNAL_NAME);
                        result_ESDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        // This keeps the location stage from running after an attribute failure.
                        operationSuccessful = false;
                    }
                }

                // The location query runs only if neither optional stage failed. An optional stage
                // that was skipped does not stop it.
                if (operationSuccessful == true)
                {
                    // The location mapping's source is cast without a type check. A mismatch
                    // throws and is reported by the outer catch with code 3.
                    AdaptorDataSourceSQLiteDB adaptorDataSource = (AdaptorDataSourceSQLiteDB)locationExport.adaptorDataSource;

                    SQLiteConnection dataSourceConnection = new SQLiteConnection(getDatabaseConnectionString(adaptorDataSource.dataSourceFilePath));
                    // The command created here is replaced by the one built inside the try before
                    // it is executed.
                    SQLiteCommand tableCmd = new SQLiteCommand(locationExport.builtDataQuery, dataSourceConnection);
                    dataSourceConnection.Open();

                    try
                    {
                        //attempt to execute the location export query
                        tableCmd = new SQLiteCommand(locationExport.builtDataQuery, dataSourceConnection);
                        // Each row with a non-null keyLocationID becomes one location. Rows
                        // without that field are skipped.
                        SQLiteDataReader reader = tableCmd.ExecuteReader();
                        while (reader.Read())
                        {
                            // Only keyLocationID is required. Every other field below is copied
                            // only when it is mapped and non-null in the row, and otherwise left
                            // unset.
                            if (locationExport.exportFieldMap.ContainsKey("keyLocationID") && reader[locationExport.getDataMappingFieldAlias("keyLocationID")] != DBNull.Value)
                            {
                                location_ESDocument = new ESDRecordLocation();

                                // The trimmed ID is the join key used for both the stock and
                                // attribute lookups further down.
                                location_ESDocument.keyLocationID = reader[locationExport.getDataMappingFieldAlias("keyLocationID")].ToString().Trim();

                                if (locationExport.exportFieldMap.ContainsKey("address1") && reader[locationExport.getDataMappingFieldAlias("address1")] != DBNull.Value)
                                {
                                    location_ESDocument.address1 = reader[locationExport.getDataMappingFieldAlias("address1")].ToString().Trim();
                                }

                                if (locationExport.exportFieldMap.ContainsKey("address2") && reader[locationExport.getDataMappingFieldAlias("address2")] != DBNull.Value)
                                {
                                    location_ESDocument.address2 = reader[locationExport.getDataMappingFieldAlias("address2")].ToString().Trim();
                                }

                                if (locationExport.exportFieldMap.ContainsKey("address3") && reader[locationExport.getDataMappingFieldAlias("address3")] != DBNull.Value)
                                {
                                    location_ESDocument.address3 = reader[locationExport.getDataMappingFieldAlias("address3")].ToString().Trim();
                                }

                                if (locationExport.exportFieldMap.ContainsKey("region") && reader[locationExport.getDataMappingFieldAlias("region")] != DBNull.Value)
                                {
                                    location_ESDocument.region = reader[locationExport.getDataMappingFieldAlias("region")].ToString().Trim();
                                }

                                if (locationExport.exportFieldMap.ContainsKey("contact") && reader[locationExport.getDataMappingFieldAlias("contact")] != DBNull.Value)
                                {
                                    location_ESDocument.contact = reader[locationExport.getDataMappingFieldAlias("contact")].ToString().Trim();
                                }

                                if (locationExport.exportFieldMap.ContainsKey("country") && reader[locationExport.getDataMappingFieldAlias("country")] != DBNull.Value)
                                {
                                    location_ESDocument.country = reader[locationExport.getDataMappingFieldAlias("country")].ToString().Trim();
                                }

                                if (locationExport.exportFieldMap.ContainsKey("locationName") && reader[locationExport.getDataMappingFieldAlias("locationName")] != DBNull.Value)
                                {
                                    location_ESDocument.locationName = reader[locationExport.getDataMappingFieldAlias("locationName")].ToString().Trim();
                                }

                                if (locationExport.exportFieldMap.ContainsKey("phone") && reader[locationExport.getDataMappingFieldAlias("phone")] != DBNull.Value)
                                {
                                    location_ESDocument.phone = reader[locationExport.getDataMappingFieldAlias("phone")].ToString().Trim();
                                }

                                if (locationExport.exportFieldMap.ContainsKey("postcode") && reader[locationExport.getDataMappingFieldAlias("postcode")] != DBNull.Value)
                                {
                                    location_ESDocument.postcode = reader[locationExport.getDataMappingFieldAlias("postcode")].ToString().Trim();
                                }

                                if (locationExport.exportFieldMap.ContainsKey("locationCode") && reader[locationExport.getDataMappingFieldAlias("locationCode")] != DBNull.Value)
                                {
                                    location_ESDocument.locationCode = reader[locationExport.getDataMappingFieldAlias("locationCode")].ToString().Trim();
                                }

                                if (locationExport.exportFieldMap.ContainsKey("fax") && reader[locationExport.getDataMappingFieldAlias("fax")] != DBNull.Value)
                                {
                                    location_ESDocument.fax = reader[locationExport.getDataMappingFieldAlias("fax")].ToString().Trim();
                                }

                                if (locationExport.exportFieldMap.ContainsKey("email") && reader[locationExport.getDataMappingFieldAlias("email")] != DBNull.Value)
                                {
                                    location_ESDocument.email = reader[locationExport.getDataMappingFieldAlias("email")].ToString().Trim();
                                }

                                if (locationExport.exportFieldMap.ContainsKey("website") && reader[locationExport.getDataMappingFieldAlias("website")] != DBNull.Value)
                                {
                                    location_ESDocument.website = reader[locationExport.getDataMappingFieldAlias("website")].ToString().Trim();
                                }

                                if (locationExport.exportFieldMap.ContainsKey("locationType") && reader[locationExport.getDataMappingFieldAlias("locationType")] != DBNull.Value)
                                {
                                    location_ESDocument.locationType = reader[locationExport.getDataMappingFieldAlias("locationType")].ToString().Trim();
                                }
                                
                                // Latitude and longitude are converted without a fallback. A
                                // non-numeric value throws, and the catch below fails the whole
                                // location export with code 4.
                                if (locationExport.exportFieldMap.ContainsKey("latitude") && reader[locationExport.getDataMappingFieldAlias("latitude")] != DBNull.Value)
                                {
                                    location_ESDocument.latitude = Convert.ToDecimal(reader[locationExport.getDataMappingFieldAlias("latitude")]);
                                }

                                if (locationExport.exportFieldMap.ContainsKey("longitude") && reader[locationExport.getDataMappingFieldAlias("longitude")] != DBNull.Value)
                                {
                                    location_ESDocument.longitude = Convert.ToDecimal(reader[locationExport.getDataMappingFieldAlias("longitude")]);
                                }

                                // After trimming, only an exact "Y" is kept as "Y". Any other
                                // value, including "y" or "1", becomes "N". A null column leaves
                                // the field unset.
                                if (locationExport.exportFieldMap.ContainsKey("isGeographic") && reader[locationExport.getDataMappingFieldAlias("isGeographic")] != DBNull.Value)
                                {
                                    string ig = reader[locationExport.getDataMappingFieldAlias("isGeographic")].ToString().Trim();
                                    location_ESDocument.isGeographic = "N";
                                    if (ig == "Y")
                                        location_ESDocument.isGeographic = "Y";
                                }

                                // isActive follows the same exact-"Y" rule as isGeographic.
                                // Anything else that is present becomes "N".
                                if (locationExport.exportFieldMap.ContainsKey("isActive") && reader[locationExport.getDataMappingFieldAlias("isActive")] != DBNull.Value)
                                {
                                    string ig = reader[locationExport.getDataMappingFieldAlias("isActive")].ToString().Trim();
                                    location_ESDocument.isActive = "N";
                                    if (ig == "Y")
                                        location_ESDocument.isActive = "Y";
                                }

                                // Check for product Stock 
                                List<ESDRecordStockQuantity> productStock = null;
                                // The stock lookup uses the trimmed ID as it is. For example, a
                                // location "wh1" finds stock stored under "wh1" but not stock
                                // stored under "WH1".
                                if (locationStockDictionary.TryGetValue(location_ESDocument.keyLocationID, out productStock))
                                {
                                    // The stock list is copied into an array. A location with no
                                    // stock rows keeps its productStock unset.
                                    location_ESDocument.productStock = productStock.ToArray();
                                }

                                //Check for location attributes to add to the location
                                List<ESDRecordAttributeValue> locationAttributeValues = null;
                                // The ID is upper-cased to match the helper's keys. For example,
                                // attribute rows for " wh1" are stored under "WH1", and a location
                                // "wh1" finds them.
                                if (locationAttributeDictionary.TryGetValue(location_ESDocument.keyLocationID.ToUpper(), out locationAttributeValues))
                                {
                                    // The dictionary's list object is assigned directly, not
                                    // copied.
                                    location_ESDocument.attributes = locationAttributeValues;
                                }

                                locations_ESDocument.Add(location_ESDocument);
                            }
                        }

                        // The location column list joins the stock column list if that one was
                        // added earlier.
                        dataExport_Configs.Add("dataFieldsLocation", generateColumnList(locationExport.exportFieldMap));

                        // Success is marked only after every location row was read without an
                        // exception.
                        dataExportSuccess = true;
                        result_ESDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Location",
                                                                    1, locationExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                    }
                    catch (Exception exception)
                    {
                        // A failure in the location query, or in a latitude or longitude
                        // conversion, gives code 4 and a processing status. Because
                        // dataExportSuccess stays false, no partial locations are returned.
                        result_ESDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Location",
                                                                    4, exception.Message, DATA_SOURCE_INTERNAL_NAME);
                        result_ESDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }

                    // The location connection is closed after both success and a caught failure.
                    dataSourceConnection.Close();
                }
            }
            catch (Exception exception)
            {
                // An exception that escapes the inner handlers, such as a cast or connection
                // failure, is reported as an incorrect configuration with code 3.
                result_ESDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Location",
                                                            3, exception.Message, DATA_SOURCE_INTERNAL_NAME);
                result_ESDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Records, configs and the success status are attached together here. This happens
            // only when the main location query completed.
            if (dataExportSuccess == true)
            {
                // Every row that had a key ends up in this array, with stock and attributes
                // attached where a matching key was found.
                result_ESDocument.dataRecords = locations_ESDocument.ToArray();
                result_ESDocument.configs = dataExport_Configs;
                result_ESDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }


            //send the result back
            return result_ESDocument;
        }

        /*
         * AdaptorDataSourceTypeSQLiteDB.getLocationAttributeRecords
         * 
         * This method gets all attribute records from a data source related to a location - and returns the data found
         * the result is a dictionary containing lists of attributes where the dictionary key is the keyLocationID
         */
        public static Dictionary<string, List<ESDRecordAttributeValue>> getLocationAttributeRecords(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, out bool dataReturned)
        {
            // The return value of this start message call is not assigned. The helper reports its
            // outcome only through dataReturned and the dictionary it returns.
            Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Location Attributes", 5, "", DATA_SOURCE_INTERNAL_NAME);
            // The dictionary is keyed by the trimmed, upper-cased location ID. Each value lists
            // that location's attribute records in row order.
            Dictionary<string, List<ESDRecordAttributeValue>> attributeRecords = new Dictionary<string, List<ESDRecordAttributeValue>>();
            ESDRecordAttributeValue attributeRecord = null;
            // dataReturned starts false and is set true only after the whole read loop finishes.
            // The caller relies on it to decide whether to go on to the location query.
            dataReturned = false;

            try
            {
                // The cast throws when the source is not SQLite. The outer catch logs that with
                // code 3 and leaves dataReturned false.
                AdaptorDataSourceSQLiteDB adaptorDataSource = (AdaptorDataSourceSQLiteDB)dataExport.adaptorDataSource;

                SQLiteConnection dataSourceConnection = new SQLiteConnection(getDatabaseConnectionString(adaptorDataSource.dataSourceFilePath));
                SQLiteCommand tableCmd = new SQLiteCommand(dataExport.builtDataQuery, dataSourceConnection);
                // Open failures are caught by the outer catch. The dictionary, still empty, is
                // then returned with dataReturned false.
                dataSourceConnection.Open();

                try
                {
                    //attempt to execute the location attribute query
                    SQLiteDataReader reader = tableCmd.ExecuteReader();
                    // A row is kept only if it has all three keys and at least one value. Other
                    // rows are skipped without affecting dataReturned.
                    while (reader.Read())
                    {
                        // The profile ID, attribute ID and location ID must all be mapped and
                        // non-null before a record is built.
                        if (dataExport.exportFieldMap.ContainsKey("keyAttributeProfileID") && reader[dataExport.getDataMappingFieldAlias("keyAttributeProfileID")] != DBNull.Value &&
                                dataExport.exportFieldMap.ContainsKey("keyAttributeID") && reader[dataExport.getDataMappingFieldAlias("keyAttributeID")] != DBNull.Value &&
                                dataExport.exportFieldMap.ContainsKey("keyLocationID") && reader[dataExport.getDataMappingFieldAlias("keyLocationID")] != DBNull.Value)
                        {
                            // This records whether the row carries a number or a string value. A
                            // row with neither is dropped.
                            bool valueFound = false;

                            attributeRecord = new ESDRecordAttributeValue();

                            if (dataExport.exportFieldMap.ContainsKey("numberValue") && reader[dataExport.getDataMappingFieldAlias("numberValue")] != DBNull.Value)
                            {
                                try
                                {
                                    // Convert.ToDecimal accepts numeric columns and numeric text.
                                    attributeRecord.numberValue = Convert.ToDecimal(reader[dataExport.getDataMappingFieldAlias("numberValue")]);
                                }
                                catch (Exception)
                                {
                                    // An unconvertible number becomes 0 but still counts as a
                                    // value found. For example, "abc" yields an attribute with
                                    // numberValue 0.
                                    attributeRecord.numberValue = 0;
                                }

                                valueFound = true;
                            }

                            if (dataExport.exportFieldMap.ContainsKey("stringValue") && reader[dataExport.getDataMappingFieldAlias("stringValue")] != DBNull.Value)
                            {
                                // A row can set both the number and the string value when both
                                // columns are present.
                                attributeRecord.stringValue = reader[dataExport.getDataMappingFieldAlias("stringValue")].ToString().Trim();
                                valueFound = true;
                            }

                            if (valueFound == true)
                            {
                                // The IDs are filled in only for records that will be kept.
                                attributeRecord.keyAttributeProfileID = reader[dataExport.getDataMappingFieldAlias("keyAttributeProfileID")].ToString().Trim();
                                attributeRecord.keyAttributeID = reader[dataExport.getDataMappingFieldAlias("keyAttributeID")].ToString().Trim();
                                //store the attribute in the dictionary using the keyLocationID for a key
                                string keyLocationID = reader[dataExport.getDataMappingFieldAlias("keyLocationID")].ToString().Trim().ToUpper();
                                // A location ID that trims to empty is dropped even when a value
                                // was found.
                                if (!string.IsNullOrWhiteSpace(keyLocationID))
                                {
                                    List<ESDRecordAttributeValue> locationAttributes;

                                    // The first attribute seen for a location creates its list,
                                    // and later rows append to it. For example, rows for "wh1" and
                                    // "WH1" both land in the list under "WH1".
                                    if (!attributeRecords.TryGetValue(keyLocationID, out locationAttributes))
                                    {
                                        locationAttributes = new List<ESDRecordAttributeValue>();
                                        attributeRecords[keyLocationID] = locationAttributes;
                                    }

                                    locationAttributes.Add(attributeRecord);
                                }
                            }
                        }
                    }

                    //indicate that the location attribute data was returned successfully
                    dataReturned = true;
                    // Like the other messages in this helper, the result of this success message
                    // call is not assigned.
                    Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Location Attributes", 1,
                                                                dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                }
                catch (Exception exception)
                {
                    // A failure during execution or reading leaves dataReturned false. Any entries
                    // already added remain in the dictionary that is returned.
                    Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Location Attributes", 4,
                                                                exception.Message, DATA_SOURCE_INTERNAL_NAME);
                }

                // This is reached after both success and a caught read failure.
                dataSourceConnection.Close();
            }
            catch (Exception exception)
            {
                // Cast, connection or Open failures are logged with code 3. The empty dictionary
                // is still returned.
                Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Location Attributes", 3, exception.Message,
                                                                DATA_SOURCE_INTERNAL_NAME);
            }

            //return the location attribute dictionary
            return attributeRecords;
        }
    }
}
