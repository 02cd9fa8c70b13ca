/*
 * Reads image and flag data for the connector out of delimited text files and turns each usable
 * row into ecommerce standards records, wrapped in a document that carries a status, a message and
 * a list of exported field names. Every method follows one path: cast the mapping's data source to
 * the CSV type, check that the folder exists, list the files matching the mapping's file pattern,
 * parse each file, index its header columns, then walk its rows. Rows are kept only when the
 * mapped required fields pass doesDataRowContainsFieldData, and optional fields are copied only
 * when present. A local result flag decides the outcome: records and configs are attached only
 * when it ends true, and a failure on any file stops the file loop and leaves every gathered
 * record off the document. The flag method runs two such passes in order, flag definitions first
 * and then flag-to-product links, and skips the second when the first fails.
 */
using ConnectorLibrary;
using EcommerceStandardsDocuments;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;

namespace AdaptorGeneric1
{
    public partial class AdaptorDataSourceTypeCSV
    {
        /// <summary>
        /// Builds a category image document from every matching CSV file in the mapping's folder.
        /// When categoryImageDirectory is not null it is prefixed onto relative file paths, and a
        /// record is returned only if its final path is an http or https address or names an
        /// existing file.
        /// </summary>
        public static ESDocumentImage getCategoryImages(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, string categoryImageDirectory)
        {
            // The document starts as an unknown-error result carrying a code 5 message, with null
            // records and configs. These stay in place unless an error branch below replaces them
            // or the run ends with result true. For example, if the folder holds no file matching
            // the pattern, the file loop never runs, result stays false, and this initial state is
            // what the caller gets.
            ESDocumentImage document = new ESDocumentImage(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category Image", 5, "", DATA_SOURCE_INTERNAL_NAME), null, null);
            // Records accumulate here across all files, but they reach the document only if result
            // is still true at the end.
            List<ESDRecordImage> docRecordImages = new List<ESDRecordImage>();

            ESDRecordImage docRecordImage = null;
            // Set true after each file whose rows are all processed and set back to false by any
            // failure, which also breaks the loop, so the last file processed decides whether
            // records are returned.
            bool result = false;

            // Holds the single dataFields entry listing the exported columns; it is attached to
            // the document only on success.
            Dictionary<string, string> configsResults = new Dictionary<string, string>();

            Dictionary<string, int> dataColumns = new Dictionary<string, int>();

            try
            {
                // If the mapping's data source is not the CSV type, this cast throws and the outer
                // catch reports an incorrect-configuration result.
                AdaptorDataSourceCSV dataSource = (AdaptorDataSourceCSV)dataExport.adaptorDataSource;

                // test dir
                if (Directory.Exists(dataSource.folderLocation))
                {
                    // read data text file
                    var files = Directory.GetFiles(dataSource.folderLocation, dataExport.sourceFileLocation);
                    // sourceFileLocation is used as the search pattern of Directory.GetFiles, so a
                    // value such as *.csv picks every matching file directly inside folderLocation
                    // without looking in subfolders; all matching files feed the same record list.
                    foreach (string file in files)
                    {
                        // Delimiter, enclosing and escaping settings pass through
                        // replaceControlChars before parsing. When parsing fails, the else branch
                        // below ends the whole run rather than skipping to the next file.
                        if (UtilsDataParserTextFile.tryParseTextFile(file, replaceControlChars(dataSource.dataRowDelimiter), replaceControlChars(dataSource.dataFieldDelimiter), replaceControlChars(dataSource.dataFieldEnclosingCharacter), replaceControlChars(dataSource.dataFieldEscapingCharacter), true, new string[0],out string[] colHeaders,out DataTable data,out string parseErrorMessage))
                        {
                            // The column index is rebuilt from each file's own header row, so
                            // files matched by one pattern may order their columns differently.
                            dataColumns = getDataColumns(colHeaders);

                            try
                            {
                                // A row that throws while being read jumps to the catch below,
                                // which abandons this file and all later ones.
                                foreach (DataRow row in data.Rows)
                                {
                                    // All three required fields must pass the check; a row failing
                                    // any of them is skipped without a message and does not stop
                                    // the file.
                                    if ( doesDataRowContainsFieldData("keyCategoryID", dataExport, dataColumns, row) && 
                                         doesDataRowContainsFieldData("keyImageID", dataExport, dataColumns, row) && 
                                         doesDataRowContainsFieldData("filePath", dataExport, dataColumns, row))
                                    {
                                        docRecordImage = new ESDRecordImage();

                                        // Each value is found by taking the source column name
                                        // mapped for the field, trimming and upper-casing it, and
                                        // using it as the key into the column index; the cell is
                                        // copied in its string form.
                                        docRecordImage.keyCategoryID = row[dataColumns[dataExport.getDataMappingSourceField("keyCategoryID").Trim().ToUpper()]].ToString();
                                        docRecordImage.keyImageID = row[dataColumns[dataExport.getDataMappingSourceField("keyImageID").Trim().ToUpper()]].ToString();
                                        docRecordImage.imageFullFilePath = row[dataColumns[dataExport.getDataMappingSourceField("filePath").Trim().ToUpper()]].ToString();


                                        // Optional fields are copied only when the row has data
                                        // for them, so absent ones stay at the record's defaults
                                        // and may be filled in below.
                                        if (doesDataRowContainsFieldData("description", dataExport, dataColumns, row))
                                        {
                                            docRecordImage.description = row[dataColumns[dataExport.getDataMappingSourceField("description").Trim().ToUpper()]].ToString();
                                        }

                                        if (doesDataRowContainsFieldData("title", dataExport, dataColumns, row))
                                        {
                                            docRecordImage.title = row[dataColumns[dataExport.getDataMappingSourceField("title").Trim().ToUpper()]].ToString();
                                        }

                                        if (doesDataRowContainsFieldData("imageFileName", dataExport, dataColumns, row))
                                        {
                                            docRecordImage.imageFileName = row[dataColumns[dataExport.getDataMappingSourceField("imageFileName").Trim().ToUpper()]].ToString();
                                        }

                                        if (doesDataRowContainsFieldData("imageFileExtension", dataExport, dataColumns, row))
                                        {
                                            docRecordImage.imageFileExtension = row[dataColumns[dataExport.getDataMappingSourceField("imageFileExtension").Trim().ToUpper()]].ToString();
                                        }

                                        if (doesDataRowContainsFieldData("ordering", dataExport, dataColumns, row))
                                        {
                                            try
                                            {
                                                // Convert.ToInt32 parses the cell text; text such as
                                                // abc or 1.5 throws a FormatException, and a value
                                                // beyond the int range throws an OverflowException.
                                                docRecordImage.ordering = Convert.ToInt32(row[dataColumns[dataExport.getDataMappingSourceField("ordering").Trim().ToUpper()]].ToString());
                                            }
                                            catch (Exception)
                                            {
                                                // Either failure sets ordering to 0 instead of
                                                // dropping the row.
                                                docRecordImage.ordering = 0;
                                            }
                                        }

                                        if (doesDataRowContainsFieldData("isPrimary", dataExport, dataColumns, row))
                                        {
                                            // isPrimary is set only when this field has data;
                                            // otherwise it stays at the record's default.
                                            string isPrimary = row[dataColumns[dataExport.getDataMappingSourceField("isPrimary").Trim().ToUpper()]].ToString();

                                            docRecordImage.isPrimary = "N";

                                            // Only an exact, case-sensitive Y marks the image
                                            // primary; y, yes or 1 all become N.
                                            if (isPrimary == "Y")
                                            {
                                                docRecordImage.isPrimary = "Y";
                                            }
                                        }
                                        if (categoryImageDirectory != null &&
                                            !docRecordImage.imageFullFilePath.StartsWith("/") &&
                                            !docRecordImage.imageFullFilePath.ToLower().StartsWith("http://".ToLower()) &&
                                            !docRecordImage.imageFullFilePath.ToLower().StartsWith("https://".ToLower()) &&
                                            (docRecordImage.imageFullFilePath.Length <= 2 || !(docRecordImage.imageFullFilePath.Substring(1,1) == ":")))
                                        {
                                            // Plain concatenation inserts no separator, so the
                                            // directory value must already end with one for the
                                            // joined path to point inside it.
                                            docRecordImage.imageFullFilePath = categoryImageDirectory + docRecordImage.imageFullFilePath;
                                        }

                                        // set up defaults if not sent.
                                        if (string.IsNullOrWhiteSpace(docRecordImage.imageFileExtension))
                                        {
                                            // Derived from the final path after any prefixing:
                                            // shoes/a.jpg gives jpg with the dot removed, and a
                                            // path with no extension gives an empty string.
                                            docRecordImage.imageFileExtension = Path.GetExtension(docRecordImage.imageFullFilePath).Replace(".", "");
                                        }

                                        if (string.IsNullOrWhiteSpace(docRecordImage.imageFileName))
                                        {
                                            // Likewise, shoes/a.jpg gives a. Both defaults run
                                            // after prefixing, so they describe the same path that
                                            // is checked and returned.
                                            docRecordImage.imageFileName = Path.GetFileNameWithoutExtension(docRecordImage.imageFullFilePath);
                                        }


                                        // check that the image exists.
                                        if (docRecordImage.imageFullFilePath.ToLower().StartsWith("http://".ToLower()) ||
                                            docRecordImage.imageFullFilePath.ToLower().StartsWith("https://".ToLower()) || 
                                            File.Exists(docRecordImage.imageFullFilePath))
                                        {
                                            // Reached for http or https paths, which are accepted
                                            // without any check, and for local paths that
                                            // File.Exists confirms. A relative path left
                                            // unprefixed is resolved by File.Exists against the
                                            // process's current directory.
                                            docRecordImages.Add(docRecordImage);
                                        }
                                        else
                                        {
                                            // log this image was not added
                                            Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category Image", 7, "Key Image ID: " + docRecordImage.keyImageID + " File Path: " + docRecordImage.imageFullFilePath + " CSV File: "+ file, DATA_SOURCE_INTERNAL_NAME);
                                        }
                                    }
                                }

                                // Written after each completed file. The exported column list
                                // names the path column imageFullFilePath, the record property
                                // that holds it, instead of the mapping's filePath.
                                configsResults["dataFields"] = generateColumnList(dataExport.exportFieldMap).Replace("filePath", "imageFullFilePath");
                                // Marks this file as fully processed; a later file can still turn
                                // it back to false.
                                result = true;
                                // The code 1 message carries the mapping's built query text and
                                // replaces the initial message.
                                document.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category Image", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                            }
                            catch (Exception ex)
                            {
                                // Records already added from earlier rows and files stay in the
                                // list but are not attached, because result is now false.
                                document.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category Image", 4, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                                document.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                result = false;
                                // break leaves the file loop, so no later file is read.
                                break;
                            }
                        }
                        else
                        {
                            document.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category Image", 4, "Could not parse the CSV file that was located at: " + file + " aborted processing any more files."  , DATA_SOURCE_INTERNAL_NAME);
                            document.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                            result = false;
                            // Stops at the first unparsable file even if earlier files were read
                            // without error.
                            break;
                        }
                    }
                }
                else
                {
                    // Reported as a configuration error with code 2 when folderLocation does not
                    // exist; no files are listed.
                    document.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category Image", 2, "The CSV folder directory could not be found, directory: " + dataExport.sourceFileLocation, DATA_SOURCE_INTERNAL_NAME);
                    document.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                    result = false;
                }
            }
            catch (Exception ex)
            {
                // Catches failures outside the row loop, such as the data source cast or
                // Directory.GetFiles rejecting the folder or pattern, and reports them as a
                // configuration error.
                document.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category Image", 2, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                document.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                result = false;
            }

            // Only here do the records and configs reach the document; on every error path they
            // stay null and the status set by that path is kept.
            if (result)
            {
                // The array holds the records from every processed file, in file order and then
                // row order.
                document.dataRecords = docRecordImages.ToArray();
                document.configs = configsResults;
                document.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            // Returned in every case, so callers must read resultStatus to tell success from
            // failure.
            return document;
        }

        /// <summary>
        /// Same flow as getCategoryImages, but the required key is keyCategoryTreeID, stored on the
        /// record in place of a category ID, and the messages use the Category Tree Image label.
        /// </summary>
        public static ESDocumentImage getCategoryTreeImages(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, string categoryImageDirectory)
        {
            ESDocumentImage document = new ESDocumentImage(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category Tree Image", 5, "", DATA_SOURCE_INTERNAL_NAME), null, null);
            List<ESDRecordImage> docRecordImages = new List<ESDRecordImage>();

            ESDRecordImage docRecordImage = null;
            bool result = false;

            Dictionary<string, string> configsResults = new Dictionary<string, string>();

            Dictionary<string, int> dataColumns = new Dictionary<string, int>();

            try
            {
                AdaptorDataSourceCSV dataSource = (AdaptorDataSourceCSV)dataExport.adaptorDataSource;

                // test dir
                if (Directory.Exists(dataSource.folderLocation))
                {
                    // read data text file
                    var files = Directory.GetFiles(dataSource.folderLocation, dataExport.sourceFileLocation);
                    foreach (string file in files)
                    {
                        if (UtilsDataParserTextFile.tryParseTextFile(file, replaceControlChars(dataSource.dataRowDelimiter), replaceControlChars(dataSource.dataFieldDelimiter), replaceControlChars(dataSource.dataFieldEnclosingCharacter), replaceControlChars(dataSource.dataFieldEscapingCharacter), true, new string[0],out string[] colHeaders,out DataTable data,out string parseErrorMessage))
                        {
                            dataColumns = getDataColumns(colHeaders);

                            try
                            {
                                foreach (DataRow row in data.Rows)
                                {
                                    // Rows need keyCategoryTreeID, keyImageID and filePath;
                                    // keyCategoryID is never read here, so it stays unset on these
                                    // records.
                                    if ( doesDataRowContainsFieldData("keyCategoryTreeID", dataExport, dataColumns, row) && 
                                         doesDataRowContainsFieldData("keyImageID", dataExport, dataColumns, row) && 
                                         doesDataRowContainsFieldData("filePath", dataExport, dataColumns, row))
                                    {
                                        docRecordImage = new ESDRecordImage();

                                        // The tree ID is read from the column mapped for
                                        // keyCategoryTreeID through the same trimmed, upper-cased
                                        // lookup.
                                        docRecordImage.keyCategoryTreeID = row[dataColumns[dataExport.getDataMappingSourceField("keyCategoryTreeID").Trim().ToUpper()]].ToString();
                                        docRecordImage.keyImageID = row[dataColumns[dataExport.getDataMappingSourceField("keyImageID").Trim().ToUpper()]].ToString();
                                        docRecordImage.imageFullFilePath = row[dataColumns[dataExport.getDataMappingSourceField("filePath").Trim().ToUpper()]].ToString();


                                        if (doesDataRowContainsFieldData("description", dataExport, dataColumns, row))
                                        {
                                            docRecordImage.description = row[dataColumns[dataExport.getDataMappingSourceField("description").Trim().ToUpper()]].ToString();
                                        }

                                        if (doesDataRowContainsFieldData("title", dataExport, dataColumns, row))
                                        {
                                            docRecordImage.title = row[dataColumns[dataExport.getDataMappingSourceField("title").Trim().ToUpper()]].ToString();
                                        }

                                        if (doesDataRowContainsFieldData("imageFileName", dataExport, dataColumns, row))
                                        {
                                            docRecordImage.imageFileName = row[dataColumns[dataExport.getDataMappingSourceField("imageFileName").Trim().ToUpper()]].ToString();
                                        }

                                        if (doesDataRowContainsFieldData("imageFileExtension", dataExport, dataColumns, row))
                                        {
                                            docRecordImage.imageFileExtension = row[dataColumns[dataExport.getDataMappingSourceField("imageFileExtension").Trim().ToUpper()]].ToString();
                                        }

                                        if (doesDataRowContainsFieldData("ordering", dataExport, dataColumns, row))
                                        {
                                            try
                                            {
                                                docRecordImage.ordering = Convert.ToInt32(row[dataColumns[dataExport.getDataMappingSourceField("ordering").Trim().ToUpper()]].ToString());
                                            }
                                            catch (Exception)
                                            {
                                                // Unparsable or out-of-range ordering text falls
                                                // back to 0 here too.
                                                docRecordImage.ordering = 0;
                                            }
                                        }

                                        if (doesDataRowContainsFieldData("isPrimary", dataExport, dataColumns, row))
                                        {
                                            string isPrimary = row[dataColumns[dataExport.getDataMappingSourceField("isPrimary").Trim().ToUpper()]].ToString();

                                            docRecordImage.isPrimary = "N";

                                            // Same outcome as the category version: only an exact
                                            // Y gives Y, and anything else gives N.
                                            if ("Y".Equals(isPrimary))
                                            {
                                                docRecordImage.isPrimary = "Y";
                                            }
                                        }
                                        // Same prefixing rule as getCategoryImages: relative local
                                        // paths only, with no separator added.
                                        if (categoryImageDirectory != null &&
                                            !docRecordImage.imageFullFilePath.StartsWith("/") &&
                                            !docRecordImage.imageFullFilePath.ToLower().StartsWith("http://".ToLower()) &&
                                            !docRecordImage.imageFullFilePath.ToLower().StartsWith("https://".ToLower()) &&
                                            (docRecordImage.imageFullFilePath.Length <= 2 || !(docRecordImage.imageFullFilePath.Substring(1,1) == ":")))
                                        {
                                            docRecordImage.imageFullFilePath = categoryImageDirectory + docRecordImage.imageFullFilePath;
                                        }

                                        // set up defaults if not sent.
                                        if (string.IsNullOrWhiteSpace(docRecordImage.imageFileExtension))
                                        {
                                            // Extension and file name defaults are again taken
                                            // from the path after prefixing.
                                            docRecordImage.imageFileExtension = Path.GetExtension(docRecordImage.imageFullFilePath).Replace(".", "");
                                        }

                                        if (string.IsNullOrWhiteSpace(docRecordImage.imageFileName))
                                        {
                                            docRecordImage.imageFileName = Path.GetFileNameWithoutExtension(docRecordImage.imageFullFilePath);
                                        }


                                        // check that the image exists.
                                        if (docRecordImage.imageFullFilePath.ToLower().StartsWith("http://".ToLower()) ||
                                            docRecordImage.imageFullFilePath.ToLower().StartsWith("https://".ToLower()) ||
                                            File.Exists(docRecordImage.imageFullFilePath))
                                        {
                                            // Accepted records only. A missing local file leads to
                                            // a code 7 message, and the record is left out.
                                            docRecordImages.Add(docRecordImage);
                                        }
                                        else
                                        {
                                            // log this image was not added
                                            Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category Tree Image", 7, "Key Image ID: " + docRecordImage.keyImageID + " File Path: " + docRecordImage.imageFullFilePath + " CSV File: " + file, DATA_SOURCE_INTERNAL_NAME);
                                        }
                                    }
                                }

                                // As in the category method, the path column is listed as
                                // imageFullFilePath.
                                configsResults["dataFields"] = generateColumnList(dataExport.exportFieldMap).Replace("filePath", "imageFullFilePath");
                                result = true;
                                document.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category Tree Image", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                            }
                            catch (Exception ex)
                            {
                                document.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category Tree Image", 4, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                                document.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                result = false;
                                break;
                            }
                        }
                        else
                        {
                            document.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category Tree Image", 4, "Could not parse the CSV file that was located at: " + file + " aborted processing any more files."  , DATA_SOURCE_INTERNAL_NAME);
                            document.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                            result = false;
                            break;
                        }
                    }
                }
                else
                {
                    // As in the category method, a missing folder is a configuration error and no
                    // file is read.
                    document.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category Tree Image", 2, "The CSV folder directory could not be found, directory: " + dataExport.sourceFileLocation, DATA_SOURCE_INTERNAL_NAME);
                    document.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                    result = false;
                }
            }
            catch (Exception ex)
            {
                document.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category Tree Image", 2, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                document.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                result = false;
            }

            // Success is decided by the last processed file, exactly as in getCategoryImages.
            if (result)
            {
                document.dataRecords = docRecordImages.ToArray();
                document.configs = configsResults;
                document.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            return document;
        }

        /// <summary>
        /// Builds a flag document from up to two mappings: flagExport yields the flag definitions
        /// and flagProductExport yields the flag-to-product links. Either may be null. With both
        /// null nothing is read, and the initial unknown-error document is returned. When
        /// flagExport is given and fails, the link pass is skipped.
        /// </summary>
        public static ESDocumentFlag getFlaggedProducts(AdaptorGeneric1 adaptor, AdaptorDataMapping flagProductExport, AdaptorDataMapping flagExport)
        {
            // Starts as an unknown-error result with a code 5 message; the two record lists and
            // the configs are attached together, and only on success.
            ESDocumentFlag document = new ESDocumentFlag(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Flag", 5, "", DATA_SOURCE_INTERNAL_NAME), null, null);
            List<ESDRecordFlagMapping> docRecords = new List<ESDRecordFlagMapping>();
            List<ESDRecordFlag> docFlagRecords = new List<ESDRecordFlag>();
            ESDRecordFlagMapping docRecord;
            ESDRecordFlag docFlagRecord;

            bool result = false;

            Dictionary<string, string> configsResults = new Dictionary<string, string>();

            Dictionary<string, int> dataColumns = new Dictionary<string, int>();

            AdaptorDataSourceCSV dataSource;

            // Cleared by any failure in the flag pass, so the link pass below does not run and
            // cannot overwrite the error with a success.
            bool continueToMainFlag = true;

            try
            {
                if (flagExport != null)
                {
                    // Same cast as in the link pass; a non-CSV data source throws into the outer
                    // catch.
                    dataSource = (AdaptorDataSourceCSV)flagExport.adaptorDataSource;
                    // test dir
                    if (Directory.Exists(dataSource.folderLocation))
                    {
                        // read data text file
                        var files = Directory.GetFiles(dataSource.folderLocation, flagExport.sourceFileLocation);
                        foreach (string file in files)
                        {
                            if (UtilsDataParserTextFile.tryParseTextFile(file, replaceControlChars(dataSource.dataRowDelimiter), replaceControlChars(dataSource.dataFieldDelimiter), replaceControlChars(dataSource.dataFieldEnclosingCharacter), replaceControlChars(dataSource.dataFieldEscapingCharacter), true, new string[0],out string[] colHeaders,out DataTable data,out string parseErrorMessage))
                            {

                                dataColumns = getDataColumns(colHeaders);
                                try
                                {
                                    foreach (DataRow row in data.Rows)
                                    {
                                        // A new record is created for every row, but it is added
                                        // only when the row has keyFlagID; rows without it are
                                        // dropped.
                                        docFlagRecord = new ESDRecordFlag();

                                        // keyFlagID is the only required field for a flag; code,
                                        // name and description are optional and stay at their
                                        // defaults when absent.
                                        if (doesDataRowContainsFieldData("keyFlagID", flagExport, dataColumns, row))
                                        {
                                            docFlagRecord.keyFlagID = row[dataColumns[flagExport.getDataMappingSourceField("keyFlagID").Trim().ToUpper()]].ToString();
                                            if (doesDataRowContainsFieldData("flagCode", flagExport, dataColumns, row))
                                            {
                                                docFlagRecord.flagCode = row[dataColumns[flagExport.getDataMappingSourceField("flagCode").Trim().ToUpper()]].ToString();
                                            }
                                            if (doesDataRowContainsFieldData("flagName", flagExport, dataColumns, row))
                                            {
                                                docFlagRecord.flagName = row[dataColumns[flagExport.getDataMappingSourceField("flagName").Trim().ToUpper()]].ToString();
                                            }
                                            if (doesDataRowContainsFieldData("description", flagExport, dataColumns, row))
                                            {
                                                docFlagRecord.description = row[dataColumns[flagExport.getDataMappingSourceField("description").Trim().ToUpper()]].ToString();
                                            }
                                            // Flags gather across every flag file, in file order
                                            // and then row order.
                                            docFlagRecords.Add(docFlagRecord);
                                        }
                                    }
                                    // With no link mapping, this pass sets the exported columns
                                    // from flagExport's field map and marks success after each
                                    // parsed file.
                                    if (flagProductExport == null)
                                    {
                                        configsResults["dataFields"] = generateColumnList(flagExport.exportFieldMap);
                                        result = true;
                                        document.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Flag", 1, flagExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    document.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Flag", 4, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                                    document.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                    // Skips the link pass as well.
                                    continueToMainFlag = false;
                                    result = false;
                                    // This stops reading further flag files. Flags already
                                    // collected are discarded because result is false.
                                    break;
                                }
                            }
                            else
                            {
                                document.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Flag", 4, "Could not parse the CSV file that was located at: " + file + " aborted processing any more files.", DATA_SOURCE_INTERNAL_NAME);
                                document.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                // An unparsable flag file stops reading further flag files and
                                // also skips the link pass.
                                continueToMainFlag = false;
                                result = false;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // A missing flag folder leaves result false and skips the link pass, so
                        // the document keeps this configuration-error status.
                        document.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Flag", 2, "The CSV folder directory could not be found, directory: " + flagExport.sourceFileLocation, DATA_SOURCE_INTERNAL_NAME);
                        document.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                        continueToMainFlag = false;
                    }
                }
                // Runs only when a link mapping is given and the flag pass, if there was one,
                // finished without error; with flagExport null, this is the only pass.
                if (flagProductExport != null && continueToMainFlag)
                {
                    // dataSource is reassigned, so the link files may sit in a different folder
                    // and use different delimiters than the flag files.
                    dataSource = (AdaptorDataSourceCSV)flagProductExport.adaptorDataSource;
                    // test dir
                    if (Directory.Exists(dataSource.folderLocation))
                    {
                        // read data text file
                        var files = Directory.GetFiles(dataSource.folderLocation, flagProductExport.sourceFileLocation);
                        foreach (string file in files)
                        {
                            if (UtilsDataParserTextFile.tryParseTextFile(file, replaceControlChars(dataSource.dataRowDelimiter), replaceControlChars(dataSource.dataFieldDelimiter), replaceControlChars(dataSource.dataFieldEnclosingCharacter), replaceControlChars(dataSource.dataFieldEscapingCharacter), true, new string[0],out string[] colHeaders,out DataTable data,out string parseErrorMessage))
                            {

                                dataColumns = getDataColumns(colHeaders);
                                try
                                {
                                    foreach (DataRow row in data.Rows)
                                    {
                                        // Both keyFlagID and keyProductID must pass the check.
                                        // Links are not compared with the flag records read above,
                                        // so a link may name a flag ID that no flag row supplied.
                                        if (doesDataRowContainsFieldData("keyFlagID", flagProductExport, dataColumns, row) && doesDataRowContainsFieldData("keyProductID", flagProductExport, dataColumns, row))
                                        {
                                            docRecord = new ESDRecordFlagMapping();
                                            // Both keys are copied as strings through the same
                                            // trimmed, upper-cased column lookup used for the
                                            // other fields.
                                            docRecord.keyFlagID = row[dataColumns[flagProductExport.getDataMappingSourceField("keyFlagID").Trim().ToUpper()]].ToString();

                                            docRecord.keyProductID = row[dataColumns[flagProductExport.getDataMappingSourceField("keyProductID").Trim().ToUpper()]].ToString();

                                            docRecords.Add(docRecord);
                                        }
                                    }
                                    // dataFields lists only the link mapping's columns, even when
                                    // flag records are also returned.
                                    configsResults["dataFields"] = generateColumnList(flagProductExport.exportFieldMap);
                                    // When a link mapping is given, result is set true only in
                                    // the link pass.
                                    result = true;
                                    document.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Flag", 1, flagProductExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                                }
                                catch (Exception ex)
                                {
                                    document.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Flag", 4, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                                    document.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                    // As in the flag pass, a failing link file ends the loop and
                                    // leaves both record lists off the document.
                                    result = false;
                                    break;
                                }
                            }
                            else
                            {
                                document.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Flag", 4, "Could not parse the CSV file that was located at: " + file + " aborted processing any more files.", DATA_SOURCE_INTERNAL_NAME);
                                document.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                result = false;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // A missing link folder fails the whole call, including any flags read
                        // successfully in the first pass.
                        document.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Flag", 2, "The CSV folder directory could not be found, directory: " + flagProductExport.sourceFileLocation, DATA_SOURCE_INTERNAL_NAME);
                        document.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                        result = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Covers exceptions from either pass outside their row loops, such as a failed
                // data source cast, and reports them as a configuration error.
                document.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Flag", 2, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                document.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                result = false;
            }

            // On success both arrays are attached. With flagExport null the flag array is empty,
            // and with flagProductExport null the link array is empty.
            if (result)
            {
                document.dataRecords = docRecords.ToArray();
                document.flagRecords = docFlagRecords.ToArray();
                document.configs = configsResults;
                document.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            return document;
        }

    }
}
