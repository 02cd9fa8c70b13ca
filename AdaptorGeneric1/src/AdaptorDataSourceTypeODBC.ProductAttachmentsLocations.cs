/*
 * Reads product attachments, locations with their stock and attributes, and location contacts from
 * ODBC data sources, and wraps the rows in result documents. Each export method opens a connection
 * from its mapping's data source, runs the mapping's prebuilt query, and copies columns through
 * the mapping's field aliases. It marks the document successful only after the whole reader loop
 * finishes. Failures while reading give a data source processing error. Earlier failures, such as
 * the cast or opening the connection, give an incorrect configuration error. getLocations runs its
 * stock and attribute queries first, the latter through getLocationAttributeRecords, and joins
 * them to each location by key.
 */
using ConnectorLibrary;
using EcommerceStandardsDocuments;
using System;
using System.Collections.Generic;
using System.IO;
using System.Data.Odbc;
using System.Linq;
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace AdaptorGeneric1
{
    /// <summary>
    /// Designed for use with ODBC connection source
    /// </summary>
    public partial class AdaptorDataSourceTypeODBC
    {
        /// <summary>
        /// Gets product attachments
        /// </summary>
        /// <param name="adaptor">The adaptor which utilises this helper functionality for processing data</param>
        /// <param name="dataExport">Data configuration</param>
        /// <param name="productAttachmentDirectory">Path to product attachment files</param>
        /// <returns>Document containing product attachments</returns>
        public static ESDocumentAttachment getProductAttachments(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, string productAttachmentDirectory)
        {
            // Starts as an unknown error with message code 5. The status is replaced only by a
            // catch block below, or by success once the reader loop has completed, so any early
            // exit leaves a failure status in place.
            ESDocumentAttachment productAttachmentDocument = new ESDocumentAttachment(
                WebResultConstants.RESULT_ERROR_UNKNOWN,
                Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Attachment", 5, "", AdaptorDataSourceTypeODBC.DATA_SOURCE_INTERNAL_NAME)
            );

            // Accepted attachment rows reach the document only when dataReturned is set, so a
            // failure midway discards any rows already read.
            List<ESDRecordAttachment> dataRecords = new List<ESDRecordAttachment>();
            ESDRecordAttachment dataRecord = null;
            bool dataReturned = false;
            // Holds the column list that is reported back in the document's configs under the key
            // dataFields.
            Dictionary<string, string> configs = new Dictionary<string, string>();

            try
            {
                // The cast assumes an ODBC data source. Any other type throws here and is reported
                // by the outer catch as a configuration error, not a processing error.
                AdaptorDataSourceODBC dataSource = (AdaptorDataSourceODBC)dataExport.adaptorDataSource;
                OdbcConnection dataSourceConnection = new OdbcConnection(getODBCConnectionString(dataSource.dataSourceName, dataSource.dataSourceUserName, dataSource.dataSourceUserPassword));
                OdbcCommand cmd = new OdbcCommand(dataExport.builtDataQuery, dataSourceConnection);
                dataSourceConnection.Open();

                try
                {
                    // Errors from executing the query or reading rows go to the inner catch, which
                    // reports a processing error with the exception message.
                    OdbcDataReader reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        // A row is used only when the mapping defines keyProductID,
                        // keyAttachmentID and filePath and none of those columns is null. The
                        // field map is checked before the reader, so an unmapped field is never
                        // looked up by alias. Rows missing any of the three are skipped without a
                        // message.
                        if (dataExport.exportFieldMap.ContainsKey("keyProductID") &&
                            reader[dataExport.getDataMappingFieldAlias("keyProductID")] != DBNull.Value &&
                            dataExport.exportFieldMap.ContainsKey("keyAttachmentID") &&
                            reader[dataExport.getDataMappingFieldAlias("keyAttachmentID")] != DBNull.Value &&
                            dataExport.exportFieldMap.ContainsKey("filePath") &&
                            reader[dataExport.getDataMappingFieldAlias("filePath")] != DBNull.Value)
                        {
                            dataRecord = new ESDRecordAttachment();
                            // Every copied text value is trimmed, so a padded column such as 'P100
                            // ' becomes 'P100'.
                            dataRecord.keyProductID = reader[dataExport.getDataMappingFieldAlias("keyProductID")].ToString().Trim();
                            dataRecord.keyAttachmentID = reader[dataExport.getDataMappingFieldAlias("keyAttachmentID")].ToString().Trim();
                            dataRecord.fullFilePath = reader[dataExport.getDataMappingFieldAlias("filePath")].ToString().Trim();
                            // Title, file name and extension are optional. When unmapped or null
                            // they stay unset here, and the name and extension are then filled
                            // from the path further down.
                            if (dataExport.exportFieldMap.ContainsKey("attachmentTitle") &&
                                reader[dataExport.getDataMappingFieldAlias("attachmentTitle")] != DBNull.Value)
                            {
                                dataRecord.title = reader[dataExport.getDataMappingFieldAlias("attachmentTitle")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("fileName") &&
                                reader[dataExport.getDataMappingFieldAlias("fileName")] != DBNull.Value)
                            {
                                dataRecord.fileName = reader[dataExport.getDataMappingFieldAlias("fileName")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("fileExtension") &&
                                reader[dataExport.getDataMappingFieldAlias("fileExtension")] != DBNull.Value)
                            {
                                dataRecord.fileExtension = reader[dataExport.getDataMappingFieldAlias("fileExtension")].ToString().Trim();
                            }

                            // Make absolute path if the product attachment directory is provided
                            if (productAttachmentDirectory != null &&
                                !dataRecord.fullFilePath.ToLower().StartsWith("http://") &&
                                !dataRecord.fullFilePath.ToLower().StartsWith("https://") &&
                                !dataRecord.fullFilePath.StartsWith("/") &&
                                (dataRecord.fullFilePath.Length <= 2 || dataRecord.fullFilePath.Substring(1, 1) != ":"))
                            {
                                // The directory is joined by plain concatenation with no separator
                                // added, so it must end with one: 'C:\att\' plus 'img\a.png' gives
                                // 'C:\att\img\a.png'. Web URLs, paths starting with '/' and paths
                                // with a colon as second character, such as 'D:\x.pdf', are left
                                // as they are. A path of two characters or fewer skips the drive
                                // test and is always prefixed.
                                dataRecord.fullFilePath = productAttachmentDirectory + dataRecord.fullFilePath;
                            }

                            // Derived after the path is made absolute: 'C:\att\manual.PDF' gives
                            // the extension 'PDF', with the dot removed and the case kept.
                            if (string.IsNullOrWhiteSpace(dataRecord.fileExtension))
                            {
                                dataRecord.fileExtension = Path.GetExtension(dataRecord.fullFilePath).Replace(".", "");
                            }

                            // The same path gives the file name 'manual', without folder or
                            // extension.
                            if (string.IsNullOrWhiteSpace(dataRecord.fileName))
                            {
                                dataRecord.fileName = Path.GetFileNameWithoutExtension(dataRecord.fullFilePath);
                            }

                            // Web URLs are accepted without any check. Every other path, tested
                            // after prefixing, must name a file that exists on this machine when
                            // the export runs; otherwise the row is left out of the document.
                            if (dataRecord.fullFilePath.ToLower().StartsWith("http://".ToLower()) ||
                                dataRecord.fullFilePath.ToLower().StartsWith("https://".ToLower()) ||
                                File.Exists(dataRecord.fullFilePath))
                            {
                                dataRecords.Add(dataRecord);
                            }
                            else
                            {
                                Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Attachment", 7, "Key Attachment ID: " + dataRecord.keyAttachmentID + " File Path: " + dataRecord.fullFilePath, AdaptorDataSourceTypeODBC.DATA_SOURCE_INTERNAL_NAME);
                            }
                        }
                    }

                    // generateColumnList lists the mapping's fields. The two renames make the list
                    // match the record properties the values were copied into, since
                    // attachmentTitle was stored in title and filePath in fullFilePath.
                    configs.Add("dataFields", generateColumnList(dataExport.exportFieldMap).Replace("attachmentTitle", "title").Replace("filePath", "fullFilePath"));
                    // Set only after every row was read, so a query returning no rows still
                    // succeeds with an empty record array.
                    dataReturned = true;
                    // On success the message carries code 1 together with the query text that was
                    // run.
                    productAttachmentDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Attachment", 1, dataExport.builtDataQuery, AdaptorDataSourceTypeODBC.DATA_SOURCE_INTERNAL_NAME);
                }
                catch (Exception ex)
                {
                    // Code 4 with the exception text marks a failure while executing or reading.
                    // dataReturned stays false, so no records are attached.
                    productAttachmentDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Attachment", 4, ex.Message, AdaptorDataSourceTypeODBC.DATA_SOURCE_INTERNAL_NAME);
                    productAttachmentDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }

                // Reached after either inner outcome, because the inner catch handles read errors
                // without rethrowing.
                dataSourceConnection.Close();
            }
            catch (Exception ex)
            {
                // Code 3 covers failures before the query ran, such as a wrong data source type, a
                // bad connection string or a connection that will not open.
                productAttachmentDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Attachment", 3, ex.Message, AdaptorDataSourceTypeODBC.DATA_SOURCE_INTERNAL_NAME);
                productAttachmentDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Success status, records and configs are applied together and only here, so the
            // document never pairs records with a failure status.
            if (dataReturned)
            {
                productAttachmentDocument.dataRecords = dataRecords.ToArray();
                productAttachmentDocument.configs = configs;
                productAttachmentDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            return productAttachmentDocument;
        }

        /// <summary>
        /// Gets locations
        /// </summary>
        /// <param name="adaptor">The adaptor which utilises this helper functionality for processing data</param>
        /// <param name="locationExport">Location configuration</param>
        /// <param name="locationProductExport">Location product stock configuration</param>
        /// <param name="locationAttributeExport">Location attribute configuration</param>
        /// <returns>Document containing location data</returns>
        public static ESDocumentLocation getLocations(AdaptorGeneric1 adaptor, AdaptorDataMapping locationExport, AdaptorDataMapping locationProductExport, AdaptorDataMapping locationAttributeExport)
        {
            // Follows the same pattern as the attachment export: an unknown error with code 5
            // until a later step overwrites it.
            ESDocumentLocation locationDocument = new ESDocumentLocation(
                WebResultConstants.RESULT_ERROR_UNKNOWN,
                Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Location", 5, "", AdaptorDataSourceTypeODBC.DATA_SOURCE_INTERNAL_NAME)
            );

            List<ESDRecordLocation> dataRecords = new List<ESDRecordLocation>();
            ESDRecordLocation dataRecord = null;
            // Stock rows grouped by trimmed location key. When locations are joined below, the
            // keys are compared case-sensitively.
            Dictionary<string, List<ESDRecordStockQuantity>> productStockData = new Dictionary<string, List<ESDRecordStockQuantity>>();
            Dictionary<string, List<string>> languageCodes = new Dictionary<string, List<string>>();
            // Attribute rows grouped by upper-cased location key. The dictionary stays empty when
            // the attribute step is skipped.
            Dictionary<string, List<ESDRecordAttributeValue>> locationAttributeRecords = new Dictionary<string, List<ESDRecordAttributeValue>>();
            bool dataReturned = false;
            Dictionary<string, string> configs = new Dictionary<string, string>();
            // Cleared when the stock or attribute step fails, so later steps, including the main
            // location query, do not run. The document then keeps the error set by the failing
            // step.
            bool doContinue = true;

            try
            {
                OdbcCommand cmd;
                OdbcDataReader reader;

                // Get Product Stock
                if (locationProductExport != null &&
                    locationProductExport.adaptorDataSource != null &&
                    locationProductExport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.ODBC &&
                    locationProductExport.exportFieldMap.ContainsKey("keyLocationID") &&
                    locationProductExport.exportFieldMap.ContainsKey("keyProductID"))
                {
                    // The stock step is optional. It runs only for a non-null mapping whose data
                    // source is ODBC and whose map has both keyLocationID and keyProductID;
                    // otherwise locations are exported without productStock. The type check above
                    // guarantees this cast matches.
                    AdaptorDataSourceODBC dataSource = (AdaptorDataSourceODBC)locationProductExport.adaptorDataSource;
                    OdbcConnection dataSourceConnection = new OdbcConnection(getODBCConnectionString(dataSource.dataSourceName, dataSource.dataSourceUserName, dataSource.dataSourceUserPassword));
                    cmd = new OdbcCommand(locationProductExport.builtDataQuery, dataSourceConnection);
                    dataSourceConnection.Open();

                    try
                    {
                        reader = cmd.ExecuteReader();
                        while (reader.Read())
                        {
                            // Null keys skip the row here, and keys that are blank after trimming
                            // are skipped just below.
                            if (reader[locationProductExport.getDataMappingFieldAlias("keyLocationID")] != DBNull.Value &&
                            reader[locationProductExport.getDataMappingFieldAlias("keyProductID")] != DBNull.Value)
                            {
                                // Both keys are trimmed before grouping, so 'WH1 ' and 'WH1' share
                                // one list.
                                string keyLocationID = reader[locationProductExport.getDataMappingFieldAlias("keyLocationID")].ToString().Trim();
                                string keyProductID = reader[locationProductExport.getDataMappingFieldAlias("keyProductID")].ToString().Trim();

                                if (!string.IsNullOrWhiteSpace(keyLocationID) && !string.IsNullOrWhiteSpace(keyProductID))
                                {
                                    List<ESDRecordStockQuantity> productStocks;
                                    ESDRecordStockQuantity productStock = new ESDRecordStockQuantity();
                                    productStock.keyProductID = keyProductID;

                                    // A quantity that cannot convert to decimal, for example
                                    // 'n/a', is stored as 0 instead of failing the whole stock
                                    // step. A missing or null column leaves qtyAvailable
                                    // unassigned.
                                    if (locationProductExport.exportFieldMap.ContainsKey("qtyAvailable") &&
                                    reader[locationProductExport.getDataMappingFieldAlias("qtyAvailable")] != DBNull.Value)
                                    {
                                        try
                                        {
                                            productStock.qtyAvailable = Convert.ToDecimal(reader[locationProductExport.getDataMappingFieldAlias("qtyAvailable")]);
                                        }
                                        catch (Exception)
                                        {
                                            productStock.qtyAvailable = 0;
                                        }
                                    }

                                    // Rows for the same location append to one list. A product
                                    // listed twice for a location gives two stock entries, not a
                                    // merged total. For example, rows (WH1,P1), (WH1,P2) and
                                    // (WH2,P1) give WH1 two entries and WH2 one.
                                    if (productStockData.TryGetValue(keyLocationID, out productStocks))
                                    {
                                        productStocks.Add(productStock);
                                    }
                                    else
                                    {
                                        productStockData.Add(keyLocationID, new List<ESDRecordStockQuantity> { productStock });
                                    }
                                }
                            }
                        }

                        reader.Close();

                        // The column list is recorded only if the stock query was read to the end,
                        // because a failure jumps to the catch before this add.
                        configs.Add("dataFieldsLocationStock", generateColumnList(locationProductExport.exportFieldMap));
                    }
                    catch (Exception ex)
                    {
                        locationDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Location", 4, ex.Message, AdaptorDataSourceTypeODBC.DATA_SOURCE_INTERNAL_NAME);
                        locationDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        // Stopping here means the location query never runs. dataReturned then
                        // stays false and the document ends with this processing error.
                        doContinue = false;
                    }

                    dataSourceConnection.Close();
                }

                // Get attribute data
                if (doContinue &&
                    locationAttributeExport != null &&
                    locationAttributeExport.adaptorDataSource != null &&
                    locationAttributeExport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.ODBC &&
                    locationAttributeExport.exportFieldMap.ContainsKey("keyLocationID") &&
                    locationAttributeExport.exportFieldMap.ContainsKey("keyAttributeProfileID") &&
                    locationAttributeExport.exportFieldMap.ContainsKey("keyAttributeID"))
                {
                    // The helper's out flag is reused as doContinue. It comes back false when the
                    // helper's query or connection failed, and the partly filled dictionary is
                    // then not joined to any location.
                    locationAttributeRecords = getLocationAttributeRecords(adaptor, locationAttributeExport, out doContinue);

                    if (!doContinue)
                    {
                        // A fixed message with code 4 is used, since the helper returns only a
                        // flag and not the exception text.
                        locationDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Location", 4, "An error occurred when trying to obtaining location attribute data.", AdaptorDataSourceTypeODBC.DATA_SOURCE_INTERNAL_NAME);
                        locationDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        doContinue = false;
                    }
                }

                // Runs only if both optional steps succeeded or were skipped. Unlike those steps,
                // the location mapping's data source type is not checked first, so a non-ODBC
                // source fails the cast below and is reported by the outer catch as a
                // configuration error.
                if (doContinue)
                {
                    // Get Locations
                    AdaptorDataSourceODBC dataSource = (AdaptorDataSourceODBC)locationExport.adaptorDataSource;
                    OdbcConnection dataSourceConnection = new OdbcConnection(getODBCConnectionString(dataSource.dataSourceName, dataSource.dataSourceUserName, dataSource.dataSourceUserPassword));
                    cmd = new OdbcCommand(locationExport.builtDataQuery, dataSourceConnection);
                    dataSourceConnection.Open();

                    try
                    {
                        cmd = new OdbcCommand(locationExport.builtDataQuery, dataSourceConnection);
                        // Rows are read in query order, and each accepted row becomes one
                        // location. Duplicate keys are not merged, so two rows for WH1 give two
                        // locations that both receive WH1's stock and attributes.
                        reader = cmd.ExecuteReader();

                        while (reader.Read())
                        {
                            // Rows are kept only when keyLocationID is mapped and non-null. If the
                            // map lacks it, every row is skipped and the export still succeeds
                            // with no locations.
                            if (locationExport.exportFieldMap.ContainsKey("keyLocationID") &&
                            reader[locationExport.getDataMappingFieldAlias("keyLocationID")] != DBNull.Value)
                            {
                                dataRecord = new ESDRecordLocation();
                                dataRecord.keyLocationID = reader[locationExport.getDataMappingFieldAlias("keyLocationID")].ToString().Trim();

                                // Each optional text field is copied, trimmed, only when it is
                                // both mapped and non-null; otherwise it keeps the record's
                                // default.
                                if (locationExport.exportFieldMap.ContainsKey("address1") &&
                                reader[locationExport.getDataMappingFieldAlias("address1")] != DBNull.Value)
                                {
                                    dataRecord.address1 = reader[locationExport.getDataMappingFieldAlias("address1")].ToString().Trim();
                                }
                                if (locationExport.exportFieldMap.ContainsKey("address2") &&
                                reader[locationExport.getDataMappingFieldAlias("address2")] != DBNull.Value)
                                {
                                    dataRecord.address2 = reader[locationExport.getDataMappingFieldAlias("address2")].ToString().Trim();
                                }
                                if (locationExport.exportFieldMap.ContainsKey("address3") &&
                                reader[locationExport.getDataMappingFieldAlias("address3")] != DBNull.Value)
                                {
                                    dataRecord.address3 = reader[locationExport.getDataMappingFieldAlias("address3")].ToString().Trim();
                                }
                                if (locationExport.exportFieldMap.ContainsKey("region") &&
                                reader[locationExport.getDataMappingFieldAlias("region")] != DBNull.Value)
                                {
                                    dataRecord.region = reader[locationExport.getDataMappingFieldAlias("region")].ToString().Trim();
                                }
                                if (locationExport.exportFieldMap.ContainsKey("contact") &&
                                reader[locationExport.getDataMappingFieldAlias("contact")] != DBNull.Value)
                                {
                                    dataRecord.contact = reader[locationExport.getDataMappingFieldAlias("contact")].ToString().Trim();
                                }
                                if (locationExport.exportFieldMap.ContainsKey("country") &&
                                reader[locationExport.getDataMappingFieldAlias("country")] != DBNull.Value)
                                {
                                    dataRecord.country = reader[locationExport.getDataMappingFieldAlias("country")].ToString().Trim();
                                }
                                if (locationExport.exportFieldMap.ContainsKey("locationName") &&
                                reader[locationExport.getDataMappingFieldAlias("locationName")] != DBNull.Value)
                                {
                                    dataRecord.locationName = reader[locationExport.getDataMappingFieldAlias("locationName")].ToString().Trim();
                                }
                                if (locationExport.exportFieldMap.ContainsKey("phone") &&
                               reader[locationExport.getDataMappingFieldAlias("phone")] != DBNull.Value)
                                {
                                    dataRecord.phone = reader[locationExport.getDataMappingFieldAlias("phone")].ToString().Trim();
                                }
                                if (locationExport.exportFieldMap.ContainsKey("postcode") &&
                                reader[locationExport.getDataMappingFieldAlias("postcode")] != DBNull.Value)
                                {
                                    dataRecord.postcode = reader[locationExport.getDataMappingFieldAlias("postcode")].ToString().Trim();
                                }

                                if (locationExport.exportFieldMap.ContainsKey("locationCode") &&
                                reader[locationExport.getDataMappingFieldAlias("locationCode")] != DBNull.Value)
                                {
                                    dataRecord.locationCode = reader[locationExport.getDataMappingFieldAlias("locationCode")].ToString().Trim();
                                }
                                if (locationExport.exportFieldMap.ContainsKey("fax") &&
                                reader[locationExport.getDataMappingFieldAlias("fax")] != DBNull.Value)
                                {
                                    dataRecord.fax = reader[locationExport.getDataMappingFieldAlias("fax")].ToString().Trim();
                                }
                                if (locationExport.exportFieldMap.ContainsKey("email") &&
                                reader[locationExport.getDataMappingFieldAlias("email")] != DBNull.Value)
                                {
                                    dataRecord.email = reader[locationExport.getDataMappingFieldAlias("email")].ToString().Trim();
                                }
                                if (locationExport.exportFieldMap.ContainsKey("website") &&
                                reader[locationExport.getDataMappingFieldAlias("website")] != DBNull.Value)
                                {
                                    dataRecord.website = reader[locationExport.getDataMappingFieldAlias("website")].ToString().Trim();
                                }
                                // Unlike stock quantities, coordinates are converted without a
                                // fallback. A value Convert.ToDecimal rejects throws, ends the
                                // loop and sends the whole location export to the catch below, so
                                // no records are returned.
                                if (locationExport.exportFieldMap.ContainsKey("latitude") &&
                                reader[locationExport.getDataMappingFieldAlias("latitude")] != DBNull.Value)
                                {
                                    dataRecord.latitude = Convert.ToDecimal(reader[locationExport.getDataMappingFieldAlias("latitude")]);
                                }
                                if (locationExport.exportFieldMap.ContainsKey("longitude") &&
                                reader[locationExport.getDataMappingFieldAlias("longitude")] != DBNull.Value)
                                {
                                    dataRecord.longitude = Convert.ToDecimal(reader[locationExport.getDataMappingFieldAlias("longitude")]);
                                }

                                if (locationExport.exportFieldMap.ContainsKey("locationType") &&
                               reader[locationExport.getDataMappingFieldAlias("locationType")] != DBNull.Value)
                                {
                                    dataRecord.locationType = reader[locationExport.getDataMappingFieldAlias("locationType")].ToString().Trim();
                                }

                                // Only an exact trimmed 'Y' gives 'Y'. Any other non-null value,
                                // such as 'y', 'Yes' or '1', becomes 'N', while a null or unmapped
                                // column leaves the field unset rather than 'N'.
                                if (locationExport.exportFieldMap.ContainsKey("isGeographic") &&
                                reader[locationExport.getDataMappingFieldAlias("isGeographic")] != DBNull.Value)
                                {
                                    string val = reader[locationExport.getDataMappingFieldAlias("isGeographic")].ToString().Trim();
                                    dataRecord.isGeographic = "N";
                                    if (val == "Y")
                                    {
                                        dataRecord.isGeographic = "Y";
                                    }
                                }

                                // Uses the same rule as isGeographic: exactly 'Y' gives 'Y', and
                                // every other non-null value becomes 'N'.
                                if (locationExport.exportFieldMap.ContainsKey("isActive") &&
                                reader[locationExport.getDataMappingFieldAlias("isActive")] != DBNull.Value)
                                {
                                    string val = reader[locationExport.getDataMappingFieldAlias("isActive")].ToString().Trim();
                                    dataRecord.isActive = "N";
                                    if (val == "Y")
                                    {
                                        dataRecord.isActive = "Y";
                                    }
                                }

                                List<ESDRecordStockQuantity> productStock;
                                // The stock lookup uses the trimmed key as read and compares
                                // case-sensitively, so stock keyed 'wh1' does not attach to
                                // location 'WH1'.
                                if (productStockData.TryGetValue(dataRecord.keyLocationID, out productStock))
                                {
                                    dataRecord.productStock = productStock.ToArray();
                                }

                                List<ESDRecordAttributeValue> locAttributeRecords;
                                // The attribute lookup upper-cases the key to match how
                                // getLocationAttributeRecords stored it, so here 'wh1' and 'WH1'
                                // do match.
                                if (locationAttributeRecords.TryGetValue(dataRecord.keyLocationID.ToUpper(), out locAttributeRecords))
                                {
                                    dataRecord.attributes = locAttributeRecords;
                                }

                                dataRecords.Add(dataRecord);
                            }
                        }

                        configs.Add("dataFieldsLocation", generateColumnList(locationExport.exportFieldMap));
                        // Success is recorded only after the whole location query was read.
                        // Locations with no stock or attributes are still included.
                        dataReturned = true;
                        locationDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Location", 1, locationExport.builtDataQuery, AdaptorDataSourceTypeODBC.DATA_SOURCE_INTERNAL_NAME);
                    }
                    catch (Exception ex)
                    {
                        // A read or conversion failure discards all locations, even though stock
                        // and attribute data were already gathered.
                        locationDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Location", 4, ex.Message, AdaptorDataSourceTypeODBC.DATA_SOURCE_INTERNAL_NAME);
                        locationDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }

                    dataSourceConnection.Close();
                }

            }
            catch (Exception ex)
            {
                // Covers failures outside the inner handlers, such as a cast or a connection that
                // will not open in the stock or location step. These are reported as a
                // configuration error with code 3.
                locationDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Location", 3, ex.Message, AdaptorDataSourceTypeODBC.DATA_SOURCE_INTERNAL_NAME);
                locationDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Records and configs, which may hold both dataFieldsLocationStock and
            // dataFieldsLocation, are attached only on success.
            if (dataReturned)
            {
                locationDocument.dataRecords = dataRecords.ToArray();
                locationDocument.configs = configs;
                locationDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            return locationDocument;
        }

        /// <summary>
        /// Get location attribute records
        /// </summary>
        /// <param name="adaptor">The adaptor which utilises this helper functionality for processing data</param>
        /// <param name="dataExport">Data configuration</param>
        /// <param name="dataReturned">data has been returned true or false</param>
        /// <returns>Location attribute record</returns>
        public static Dictionary<string, List<ESDRecordAttributeValue>> getLocationAttributeRecords(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, out bool dataReturned)
        {
            string message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Location Attributes", 5, "", AdaptorDataSourceTypeODBC.DATA_SOURCE_INTERNAL_NAME);
            // Keyed by trimmed, upper-cased location ID, so the caller can match locations
            // regardless of case.
            Dictionary<string, List<ESDRecordAttributeValue>> locationAttributeRecords = new Dictionary<string, List<ESDRecordAttributeValue>>();
            ESDRecordAttributeValue dataRecord = null;
            // Assigned first so the out parameter has a value on every path, including when the
            // cast or connection fails and the outer catch runs.
            dataReturned = false;

            try
            {
                AdaptorDataSourceODBC dataSource = (AdaptorDataSourceODBC)dataExport.adaptorDataSource;
                OdbcConnection dataSourceConnection = new OdbcConnection(getODBCConnectionString(dataSource.dataSourceName, dataSource.dataSourceUserName, dataSource.dataSourceUserPassword));
                OdbcCommand cmd = new OdbcCommand(dataExport.builtDataQuery, dataSourceConnection);
                dataSourceConnection.Open();

                try
                {
                    OdbcDataReader reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        // A row needs the profile, attribute and location keys all mapped and
                        // non-null. The value columns are checked next.
                        if (dataExport.exportFieldMap.ContainsKey("keyAttributeProfileID") &&
                           reader[dataExport.getDataMappingFieldAlias("keyAttributeProfileID")] != DBNull.Value &&
                           dataExport.exportFieldMap.ContainsKey("keyAttributeID") &&
                           reader[dataExport.getDataMappingFieldAlias("keyAttributeID")] != DBNull.Value &&
                           dataExport.exportFieldMap.ContainsKey("keyLocationID") &&
                           reader[dataExport.getDataMappingFieldAlias("keyLocationID")] != DBNull.Value)
                        {
                            // Tracks whether the row carries any value. Rows with neither
                            // numberValue nor stringValue are dropped, while a row with both gives
                            // one record holding both.
                            bool valAdded = false;
                            dataRecord = new ESDRecordAttributeValue();

                            if (dataExport.exportFieldMap.ContainsKey("numberValue") &&
                                reader[dataExport.getDataMappingFieldAlias("numberValue")] != DBNull.Value)
                            {
                                // A number that cannot convert becomes 0 and still counts as a
                                // value, so the row is kept.
                                try
                                {
                                    dataRecord.numberValue = Convert.ToDecimal(reader[dataExport.getDataMappingFieldAlias("numberValue")]);
                                }
                                catch (Exception ex)
                                {
                                    dataRecord.numberValue = 0;
                                }

                                valAdded = true;
                            }

                            if (dataExport.exportFieldMap.ContainsKey("stringValue") &&
                               reader[dataExport.getDataMappingFieldAlias("stringValue")] != DBNull.Value)
                            {
                                dataRecord.stringValue = reader[dataExport.getDataMappingFieldAlias("stringValue")].ToString().Trim();
                                valAdded = true;
                            }

                            if (valAdded)
                            {
                                dataRecord.keyAttributeProfileID = reader[dataExport.getDataMappingFieldAlias("keyAttributeProfileID")].ToString().Trim();
                                dataRecord.keyAttributeID = reader[dataExport.getDataMappingFieldAlias("keyAttributeID")].ToString().Trim();
                                // The upper-casing here sets the key format the caller's lookup
                                // relies on: 'wh1 ' becomes 'WH1'.
                                string keyLocationID = reader[dataExport.getDataMappingFieldAlias("keyLocationID")].ToString().Trim().ToUpper();

                                // A key that is blank after trimming drops the record, even though
                                // its values were read.
                                if (!string.IsNullOrWhiteSpace(keyLocationID))
                                {
                                    List<ESDRecordAttributeValue> locAttributeRecords;
                                    // Creates the list the first time a location appears; later
                                    // rows for that location append to it in query order.
                                    if (!locationAttributeRecords.TryGetValue(keyLocationID, out locAttributeRecords))
                                    {
                                        locAttributeRecords = new List<ESDRecordAttributeValue>();
                                        locationAttributeRecords[keyLocationID] = locAttributeRecords;
                                    }

                                    locAttributeRecords.Add(dataRecord);
                                }
                            }
                        }
                    }

                    // True only after every row was read. Zero matching rows still reports true,
                    // with an empty dictionary.
                    dataReturned = true;
                    message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Location Attributes", 1, dataExport.builtDataQuery, AdaptorDataSourceTypeODBC.DATA_SOURCE_INTERNAL_NAME);
                }
                catch (Exception ex)
                {
                    message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Location Attributes", 4, ex.Message, AdaptorDataSourceTypeODBC.DATA_SOURCE_INTERNAL_NAME);
                }

                dataSourceConnection.Close();
            }
            catch (Exception ex)
            {
                message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Location Attributes", 3, ex.Message, AdaptorDataSourceTypeODBC.DATA_SOURCE_INTERNAL_NAME);
            }

            // The dictionary is returned on failure too, possibly partly filled, so callers must
            // check dataReturned before using it.
            return locationAttributeRecords;
        }

        /// <summary>
        /// Gets Location Contacts
        /// </summary>
        /// <param name="adaptor">The adaptor which utilises this helper functionality for processing data</param>
        /// <param name="dataExport">Data configuration</param>
        /// <returns>Document containing location contacts</returns>
        public static ESDocumentLocationContact getLocationContacts(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport)
        {
            // Starts as an unknown error with code 5, as in the other exports.
            ESDocumentLocationContact locationContactDocument = new ESDocumentLocationContact(
                WebResultConstants.RESULT_ERROR_UNKNOWN,
                Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Location Contacts", 5, "", AdaptorDataSourceTypeODBC.DATA_SOURCE_INTERNAL_NAME)
            );

            // Filled only by getESDContactRecord, which receives the list by reference for each
            // row.
            List<ESDRecordContact> dataRecords = new List<ESDRecordContact>();
            bool dataReturned = false;
            Dictionary<string, string> configs = new Dictionary<string, string>();
            Dictionary<string, int> genericFieldsUsage = new Dictionary<string, int>();

            try
            {
                // The cast and the connection open sit in the outer try, so their failures are
                // configuration errors with code 3.
                AdaptorDataSourceODBC dataSource = (AdaptorDataSourceODBC)dataExport.adaptorDataSource;
                OdbcConnection dataSourceConnection = new OdbcConnection(getODBCConnectionString(dataSource.dataSourceName, dataSource.dataSourceUserName, dataSource.dataSourceUserPassword));
                OdbcCommand cmd = new OdbcCommand(dataExport.builtDataQuery, dataSourceConnection);
                dataSourceConnection.Open();

                try
                {
                    OdbcDataReader reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                    	// Each row is handed to getESDContactRecord together with the shared list.
                    	// That helper decides which rows become contacts and which fields are
                    	// copied.
                    	getESDContactRecord(dataExport, reader, 49, ref dataRecords);
                    }

                    // The column list is reported unchanged, without the renaming done in the
                    // attachment export.
                    configs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
                    // Set after the full read, so an empty result is still a success.
                    dataReturned = true;
                    locationContactDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Location Contacts", 1, dataExport.builtDataQuery, AdaptorDataSourceTypeODBC.DATA_SOURCE_INTERNAL_NAME);
                }
                catch (Exception ex)
                {
                    // Failures while executing or reading give a processing error, and any
                    // contacts gathered so far are discarded.
                    locationContactDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Location Contacts", 4, ex.Message, AdaptorDataSourceTypeODBC.DATA_SOURCE_INTERNAL_NAME);
                    locationContactDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }

                dataSourceConnection.Close();
            }
            catch (Exception ex)
            {
                locationContactDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Location Contacts", 3, ex.Message, AdaptorDataSourceTypeODBC.DATA_SOURCE_INTERNAL_NAME);
                locationContactDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Success status, records and configs are applied together, and only when the read
            // completed.
            if (dataReturned)
            {
                locationContactDocument.dataRecords = dataRecords.ToArray();
                locationContactDocument.configs = configs;
                locationContactDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            return locationContactDocument;
        }

        /// <summary>
        /// Converts document
        /// </summary>
        /// <param name="adaptor">The adaptor which utilises this helper functionality for processing data</param>
        /// <param name="rawDocumentBody">Raw document</param>
        /// <param name="requestParams">Request parameters</param>
        /// <returns></returns>
        public static MemoryStream convertDocument(AdaptorGeneric1 adaptor, Stream rawDocumentBody, Dictionary<string, string> requestParams)
        {
            // Returns a new empty stream on every call; none of the arguments are read.
            return new MemoryStream(new byte[0]);
        }

        /// <summary>
        /// Exports document
        /// </summary>
        /// <param name="adaptor">The adaptor which utilises this helper functionality for processing data</param>
        /// <returns>Web result containing status / errors, result and message from exporting</returns>
        public static WebResult exportDocument(AdaptorGeneric1 adaptor)
        {
            // Every call returns this connector processing error with a fixed message; the adaptor
            // argument is not used.
            return new WebResult(
                WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING,
                "Unable to export any documents"
            );
        }
    }
}
