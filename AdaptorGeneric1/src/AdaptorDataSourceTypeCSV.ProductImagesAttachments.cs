/*
 * Reads product image and product attachment records from delimited text files in a configured
 * folder and returns them as standards documents, one method per record type, with the same steps
 * in each. Each method casts the mapping's data source to the CSV source and lists the files that
 * match the mapped source file pattern. It parses each file into a DataTable plus header names,
 * indexes the headers, and builds one record for each row that holds its required mapped fields.
 * Relative paths get a configured directory prefix, and a missing file name or extension is taken
 * from the path. Records whose path is neither a web URL nor an existing local file are skipped.
 * The first file that fails stops all further files, and only a fully successful run attaches
 * records and configs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using System.Xml.XPath;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Data;

using ConnectorLibrary;
using EcommerceStandardsDocuments;

using global::AdaptorGeneric1;

namespace AdaptorGeneric1 {
    public partial class AdaptorDataSourceTypeCSV {

        #region PRODUCT IMAGES
        /// <summary>
        /// Builds an image document from every matching CSV file. The result starts as an
        /// unknown-error document and is only switched to success at the end if the run finished
        /// without a failing file. productImageDirectory may be null, in which case paths are used
        /// exactly as read from the file.
        /// </summary>
        public static ESDocumentImage getProductImages(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, string productImageDirectory)
        {
            //create a product image document and pass in a default information, error message status
            ESDocumentImage result = new ESDocumentImage(WebResultConstants.RESULT_ERROR_UNKNOWN,
                Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Image", 5, "", DATA_SOURCE_INTERNAL_NAME), null, null);
            // Collects records across all matched files; it is only copied into the result when
            // the read succeeded, so records gathered before a later failure are discarded.
            List<ESDRecordImage> esdRecordImageList = new List<ESDRecordImage>();

            ESDRecordImage esdRecordImage = null;
            // Set true after each file finishes and false on any failure, so its final value
            // decides whether records are returned. If no file matches the pattern the loop never
            // runs, the flag stays false and the document keeps its unknown-error status and
            // default message.
            bool isDataReadSuccessfully = false;
            Dictionary<string, string> configs = new Dictionary<string, string>();
            Dictionary<string, int> dctDataColumns = new Dictionary<string, int>();

            try {

                // Throws InvalidCastException if the mapping is not backed by a CSV data source;
                // the outer catch reports that as an incorrect configuration.
                AdaptorDataSourceCSV dataSourceCSV = (AdaptorDataSourceCSV)dataExport.adaptorDataSource;

                //check that the directory exists
                if (Directory.Exists(dataSourceCSV.folderLocation)) {

                    //get all csv files in the folder
                    string[] csvFileNames = Directory.GetFiles(dataSourceCSV.folderLocation, dataExport.sourceFileLocation);

                    //read in each CSV file into the data table object, generate an error if csv file cannot be parsed

                    foreach (string csvFileName in csvFileNames) {

                        string[] dataRowHeaders = null;
                        DataTable dt = null;
                        string fileParseMessage = null;

                        // The four delimiter settings are passed through replaceControlChars
                        // before parsing. On success the header names and the rows come back as
                        // out values; on failure the else branch reports the file and stops the
                        // loop.
                        if (UtilsDataParserTextFile.tryParseTextFile(csvFileName,
                            replaceControlChars(dataSourceCSV.dataRowDelimiter),
                            replaceControlChars(dataSourceCSV.dataFieldDelimiter),
                            replaceControlChars(dataSourceCSV.dataFieldEnclosingCharacter),
                            replaceControlChars(dataSourceCSV.dataFieldEscapingCharacter),
                                true, new string[] { }, out dataRowHeaders, out dt, out fileParseMessage)) {

                            // Rebuilt for every file, so each file's own header order is used for
                            // that file's rows; files with different column orders can share the
                            // same mapping.
                            dctDataColumns = getDataColumns(dataRowHeaders);

                            try {

                                //loop through data records containing basic product data
                                foreach (DataRow dr in dt.Rows) {

                                    // A row becomes a record only when the product key, image key
                                    // and file path all pass doesDataRowContainsFieldData; other
                                    // rows are skipped silently without failing the export.
                                    if (doesDataRowContainsFieldData("keyProductID", dataExport, dctDataColumns, dr)
                                        && doesDataRowContainsFieldData("keyImageID", dataExport, dctDataColumns, dr)
                                        && doesDataRowContainsFieldData("filePath", dataExport, dctDataColumns, dr)) {

                                        // Every column lookup uses the mapped source field name
                                        // trimmed and upper-cased, so the dictionary from
                                        // getDataColumns must be keyed the same way or the indexer
                                        // throws and the inner catch aborts the run.
                                        esdRecordImage = new ESDRecordImage();

                                        //fill in the image data rows
                                        esdRecordImage.keyProductID = dr[dctDataColumns[dataExport.getDataMappingSourceField("keyProductID").Trim().ToUpper()]].ToString();
                                        esdRecordImage.keyImageID = dr[dctDataColumns[dataExport.getDataMappingSourceField("keyImageID").Trim().ToUpper()]].ToString();
                                        esdRecordImage.imageFullFilePath = dr[dctDataColumns[dataExport.getDataMappingSourceField("filePath").Trim().ToUpper()]].ToString();

                                        if (doesDataRowContainsFieldData("imageDescription", dataExport, dctDataColumns, dr)) {
                                            esdRecordImage.description = dr[dctDataColumns[dataExport.getDataMappingSourceField("imageDescription").Trim().ToUpper()]].ToString();
                                        }

                                        if (doesDataRowContainsFieldData("imageTitle", dataExport, dctDataColumns, dr)) {
                                            esdRecordImage.title = dr[dctDataColumns[dataExport.getDataMappingSourceField("imageTitle").Trim().ToUpper()]].ToString();
                                        }

                                        if (doesDataRowContainsFieldData("imageFileName", dataExport, dctDataColumns, dr)) {
                                            esdRecordImage.imageFileName = dr[dctDataColumns[dataExport.getDataMappingSourceField("imageFileName").Trim().ToUpper()]].ToString();
                                        }

                                        if (doesDataRowContainsFieldData("imageFileExtension", dataExport, dctDataColumns, dr)) {
                                            esdRecordImage.imageFileExtension = dr[dctDataColumns[dataExport.getDataMappingSourceField("imageFileExtension").Trim().ToUpper()]].ToString();
                                        }

                                        if (doesDataRowContainsFieldData("ordering", dataExport, dctDataColumns, dr)) {
                                            try {
                                                // A value that does not convert to an integer falls
                                                // back to 0 instead of failing the row; for example
                                                // "3" gives 3 and "abc" gives 0.
                                                esdRecordImage.ordering = Convert.ToInt32(dr[dctDataColumns[dataExport.getDataMappingSourceField("ordering").Trim().ToUpper()]].ToString());
                                            } catch (Exception) {
                                                esdRecordImage.ordering = 0;
                                            }
                                        }

                                        if (doesDataRowContainsFieldData("isPrimary", dataExport, dctDataColumns, dr)) {
                                            string val = dr[dctDataColumns[dataExport.getDataMappingSourceField("isPrimary").Trim().ToUpper()]].ToString();
                                            // The comparison is exact and case-sensitive: only "Y"
                                            // yields "Y", while "y", "Yes" or an empty value all
                                            // become "N".
                                            esdRecordImage.isPrimary = "N";
                                            if (val == "Y") {
                                                esdRecordImage.isPrimary = "Y";
                                            }
                                        }

                                        //turn local file path into http image path by adding product image directory from config to the file name
                                        //ignore urls or root filesystem paths

                                        if (productImageDirectory != null && !esdRecordImage.imageFullFilePath.StartsWith("/") && !esdRecordImage.imageFullFilePath.ToLower().StartsWith("http://".ToLower()) &&
                                                !esdRecordImage.imageFullFilePath.ToLower().StartsWith("https://".ToLower()) && (esdRecordImage.imageFullFilePath.Length <= 2 || esdRecordImage.imageFullFilePath.Substring(1, 1) != ":")) {
                                            // The prefix is added only when a directory is
                                            // configured and the path is not rooted with "/", not
                                            // an http or https URL, and has no drive colon at
                                            // index 1. For example "shoes/red.jpg" with
                                            // "C:\images\" becomes "C:\images\shoes/red.jpg",
                                            // while "D:\img\a.jpg" is kept. Paths of two
                                            // characters or fewer skip the colon test and are
                                            // always prefixed.
                                            esdRecordImage.imageFullFilePath = productImageDirectory + esdRecordImage.imageFullFilePath;
                                        }

                                        //if image file extension is missing then extract it from the fullfile path
                                        if (String.IsNullOrWhiteSpace(esdRecordImage.imageFileExtension)) {
                                            // Derived after prefixing so it comes from the final
                                            // path; for "C:\images\red.JPG" GetExtension returns
                                            // ".JPG" and removing the dot leaves "JPG".
                                            esdRecordImage.imageFileExtension = Path.GetExtension(esdRecordImage.imageFullFilePath).Replace(".", "");
                                        }

                                        //if image file name is missing then extract it from the fullfile path
                                        if (String.IsNullOrWhiteSpace(esdRecordImage.imageFileName)) {
                                            // For "C:\images\red.JPG" this yields "red"; a value
                                            // supplied in the mapped column is never overwritten.
                                            esdRecordImage.imageFileName = Path.GetFileNameWithoutExtension(esdRecordImage.imageFullFilePath);
                                        }

                                        //check the image file exists before adding it to the list
                                        if (esdRecordImage.imageFullFilePath.ToLower().StartsWith("http://".ToLower()) || esdRecordImage.imageFullFilePath.ToLower().StartsWith("https://".ToLower()) || File.Exists(esdRecordImage.imageFullFilePath)) {
                                            // URLs are accepted without any check, while local
                                            // paths must exist on disk at export time; a missing
                                            // file only skips this record and does not fail the
                                            // export.
                                            esdRecordImageList.Add(esdRecordImage);
                                        } else {
                                            // A message naming the image key, path and CSV file is
                                            // produced for the skipped record; result.message is
                                            // not changed here.
                                            Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Image", 7, "Key Image ID: " + esdRecordImage.keyImageID + " File Path: " + esdRecordImage.imageFullFilePath + " CSV File: " + csvFileName, DATA_SOURCE_INTERNAL_NAME);
                                        }
                                    }
                                }

                                // Lists the exported fields using the record's property names, so
                                // three mapping names are renamed, for example "imageDescription"
                                // to "description". It is recomputed after each file with the same
                                // value.
                                configs["dataFields"] = generateColumnList(dataExport.exportFieldMap).Replace("imageDescription", "description").Replace("imageTitle", "title").Replace("filePath", "imageFullFilePath");

                                isDataReadSuccessfully = true;

                                // Overwritten after each successful file, so a multi-file run ends
                                // with the message from the last file.
                                result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Image", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);

                            } catch (Exception e) {
                                // Any error while mapping rows, such as a missing header key,
                                // marks the run as a processing failure and breaks out of the file
                                // loop, so later files are never read.
                                result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Image", 4, e.Message, DATA_SOURCE_INTERNAL_NAME);
                                result.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                isDataReadSuccessfully = false;
                                break;
                            }
                        } else {
                            // A file that cannot be parsed ends the run; files listed after it are
                            // not attempted and earlier records are dropped.
                            result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Image", 4, "Could not parse the CSV file that was located at: " + csvFileName + " aborted processing any more files.", DATA_SOURCE_INTERNAL_NAME);
                            result.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                            isDataReadSuccessfully = false;
                            break;
                        }
                    }

                } else {
                    // A missing folder is treated as a configuration error rather than an empty
                    // result, so no records are returned.
                    result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Image", 2, "The CSV folder directory could not be found, directory: " + dataSourceCSV.folderLocation, DATA_SOURCE_INTERNAL_NAME);
                    result.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                    isDataReadSuccessfully = false;
                }

            } catch (Exception e) {
                // Catches failures outside the per-file handling, such as the data source cast or
                // Directory.GetFiles rejecting the pattern, and reports them as incorrect
                // configuration.
                result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Image", 2, e.Message, DATA_SOURCE_INTERNAL_NAME);
                result.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                isDataReadSuccessfully = false;
            }

            // Only reached as true when the last file processed finished its rows; any break or
            // catch above leaves it false, and the document then keeps its error status with null
            // records.
            if (isDataReadSuccessfully == true) {
                result.dataRecords = esdRecordImageList.ToArray();
                result.configs = configs;
                result.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            return result;
        }
        #endregion

        #region PRODUCT ATTACHMENT
        /// <summary>
        /// Builds an attachment document following the same steps as the image reader, without
        /// ordering or primary flags. The path prefix uses productAttachmentDirectory, and a null
        /// directory leaves paths unchanged.
        /// </summary>
        public static ESDocumentAttachment getProductAttachments(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, string productAttachmentDirectory)
        {
            //create a product attachment document and pass in a default information, error message status
            ESDocumentAttachment result = new ESDocumentAttachment(WebResultConstants.RESULT_ERROR_UNKNOWN,
                Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Attachment", 5, "", DATA_SOURCE_INTERNAL_NAME), null, null);
            List<ESDRecordAttachment> esdRecordAttachmentList = new List<ESDRecordAttachment>();

            ESDRecordAttachment esdRecordAttachment = null;
            bool isDataReadSuccessfully = false;
            Dictionary<string, string> configs = new Dictionary<string, string>();
            // Replaced by each file's own header index after that file parses.
            Dictionary<string, int> dctDataColumns = new Dictionary<string, int>();

            try {

                // A non-CSV data source throws here and ends up in the outer catch as a
                // configuration error.
                AdaptorDataSourceCSV dataSourceCSV = (AdaptorDataSourceCSV)dataExport.adaptorDataSource;

                //check that the directory exists
                if (Directory.Exists(dataSourceCSV.folderLocation)) {

                    //get all csv files in the folder
                    string[] csvFileNames = Directory.GetFiles(dataSourceCSV.folderLocation, dataExport.sourceFileLocation);

                    //read in each CSV file into the data table object, generate an error if csv file cannot be parsed

                    foreach (string csvFileName in csvFileNames) {

                        string[] dataRowHeaders = null;
                        DataTable dt = null;
                        string fileParseMessage = null;

                        // Uses the same delimiter settings and parser as the image reader; a false
                        // return stops all processing.
                        if (UtilsDataParserTextFile.tryParseTextFile(csvFileName,
                            replaceControlChars(dataSourceCSV.dataRowDelimiter),
                            replaceControlChars(dataSourceCSV.dataFieldDelimiter),
                            replaceControlChars(dataSourceCSV.dataFieldEnclosingCharacter),
                            replaceControlChars(dataSourceCSV.dataFieldEscapingCharacter),
                                true, new string[] { }, out dataRowHeaders, out dt, out fileParseMessage)) {

                            dctDataColumns = getDataColumns(dataRowHeaders);

                            try {

                                //loop through data records containing basic product data
                                foreach (DataRow dr in dt.Rows) {

                                    // Rows missing the product key, attachment key or file path
                                    // are skipped without raising an error.
                                    if (doesDataRowContainsFieldData("keyProductID", dataExport, dctDataColumns, dr)
                                        && doesDataRowContainsFieldData("keyAttachmentID", dataExport, dctDataColumns, dr)
                                        && doesDataRowContainsFieldData("filePath", dataExport, dctDataColumns, dr)) {

                                        // Columns are looked up by the mapped source name trimmed
                                        // and upper-cased, matching how the header dictionary is
                                        // read.
                                        esdRecordAttachment = new ESDRecordAttachment();

                                        //fill in the attachment data rows
                                        esdRecordAttachment.keyProductID = dr[dctDataColumns[dataExport.getDataMappingSourceField("keyProductID").Trim().ToUpper()]].ToString();
                                        esdRecordAttachment.keyAttachmentID = dr[dctDataColumns[dataExport.getDataMappingSourceField("keyAttachmentID").Trim().ToUpper()]].ToString();
                                        esdRecordAttachment.fullFilePath = dr[dctDataColumns[dataExport.getDataMappingSourceField("filePath").Trim().ToUpper()]].ToString();

                                        if (doesDataRowContainsFieldData("attachmentTitle", dataExport, dctDataColumns, dr)) {
                                            esdRecordAttachment.title = dr[dctDataColumns[dataExport.getDataMappingSourceField("attachmentTitle").Trim().ToUpper()]].ToString();
                                        }

                                        if (doesDataRowContainsFieldData("fileName", dataExport, dctDataColumns, dr)) {
                                            esdRecordAttachment.fileName = dr[dctDataColumns[dataExport.getDataMappingSourceField("fileName").Trim().ToUpper()]].ToString();
                                        }

                                        if (doesDataRowContainsFieldData("fileExtension", dataExport, dctDataColumns, dr)) {
                                            esdRecordAttachment.fileExtension = dr[dctDataColumns[dataExport.getDataMappingSourceField("fileExtension").Trim().ToUpper()]].ToString();
                                        }

                                        //turn local file path into http path by adding product attachment directory from config to the file name

                                        if (productAttachmentDirectory != null && !esdRecordAttachment.fullFilePath.StartsWith("/") && !esdRecordAttachment.fullFilePath.ToLower().StartsWith("http://".ToLower()) &&
                                                !esdRecordAttachment.fullFilePath.ToLower().StartsWith("https://".ToLower())
                                                && (esdRecordAttachment.fullFilePath.Length <= 2 || esdRecordAttachment.fullFilePath.Substring(1, 1) != ":")) {
                                            // Same rule as for images: rooted, URL and
                                            // drive-letter paths are kept, everything else is
                                            // joined to the configured directory by plain
                                            // concatenation, so the directory must end with its
                                            // own separator.
                                            esdRecordAttachment.fullFilePath = productAttachmentDirectory + esdRecordAttachment.fullFilePath;
                                        }

                                        //if attachment file extension is missing then extract it from the fullfile path
                                        if (String.IsNullOrWhiteSpace(esdRecordAttachment.fileExtension)) {
                                            // Taken from the final path; "manual.PDF" gives "PDF",
                                            // and a path with no extension gives an empty string.
                                            esdRecordAttachment.fileExtension = Path.GetExtension(esdRecordAttachment.fullFilePath).Replace(".", "");
                                        }

                                        //if attachment file name is missing then extract it from the fullfile path
                                        if (String.IsNullOrWhiteSpace(esdRecordAttachment.fileName)) {
                                            // Only fills the name when the mapped column was
                                            // absent or blank.
                                            esdRecordAttachment.fileName = Path.GetFileNameWithoutExtension(esdRecordAttachment.fullFilePath);
                                        }

                                        //check the attachment file exists before adding it to the list
                                        if (esdRecordAttachment.fullFilePath.ToLower().StartsWith("http://".ToLower()) || esdRecordAttachment.fullFilePath.ToLower().StartsWith("https://".ToLower()) || File.Exists(esdRecordAttachment.fullFilePath)) {
                                            // Local attachments must exist when the export runs;
                                            // URLs are added without checking.
                                            esdRecordAttachmentList.Add(esdRecordAttachment);
                                        } else {
                                            // The skipped record is named with its key, path and
                                            // CSV file, and the run continues.
                                            Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Attachment", 7, "Key Attachment ID: " + esdRecordAttachment.keyAttachmentID + " File Path: " + esdRecordAttachment.fullFilePath + " CSV File: " + csvFileName, DATA_SOURCE_INTERNAL_NAME);
                                        }
                                    }
                                }

                                // Maps the two renamed fields to the record's property names, for
                                // example "filePath" to "fullFilePath", so the list matches the
                                // attachment record.
                                configs["dataFields"] = generateColumnList(dataExport.exportFieldMap).Replace("attachmentTitle", "title").Replace("filePath", "fullFilePath");

                                isDataReadSuccessfully = true;

                                result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Attachment", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);

                            } catch (Exception e) {
                                // A row mapping error ends the whole run with a processing-failure
                                // status.
                                result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Attachment", 4, e.Message, DATA_SOURCE_INTERNAL_NAME);
                                result.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                isDataReadSuccessfully = false;
                                break;
                            }
                        } else {
                            // An unparsable file stops all remaining files, and records from
                            // earlier files are not returned.
                            result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Attachment", 4, "Could not parse the CSV file that was located at: " + csvFileName + " aborted processing any more files.", DATA_SOURCE_INTERNAL_NAME);
                            result.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                            isDataReadSuccessfully = false;
                            break;
                        }
                    }
                } else {
                    // A missing folder yields a configuration error and no records.
                    result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Attachment", 2, "The CSV folder directory could not be found, directory: " + dataSourceCSV.folderLocation, DATA_SOURCE_INTERNAL_NAME);
                    result.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                    isDataReadSuccessfully = false;
                }

            } catch (Exception e) {
                // Covers errors outside the per-file handling, such as an invalid file pattern or
                // a non-CSV data source.
                result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Attachment", 2, e.Message, DATA_SOURCE_INTERNAL_NAME);
                result.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                isDataReadSuccessfully = false;
            }

            //add the message document and config to the result
            if (isDataReadSuccessfully == true) {
                // Records and configs are attached only after a successful run; with no matching
                // files the document is returned with its initial unknown-error status.
                result.dataRecords = esdRecordAttachmentList.ToArray();
                result.configs = configs;
                result.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            // On any failure the returned document carries the last error message and status, with
            // records and configs left null.
            return result;
        }
        #endregion
    }
}
