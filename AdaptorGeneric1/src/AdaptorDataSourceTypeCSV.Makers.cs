/*
 * Reads delimited text files from a configured folder and turns their rows into maker, maker
 * model, maker model attribute and maker model mapping records for export. Each public method
 * follows the same path: it casts the mapping's data source to the CSV source, lists the files in
 * its folder that match the mapping's source file pattern, parses each file with the configured
 * delimiters, builds a map from column name to index from the header, then reads the mapped fields
 * row by row. Records from every matching file go into one collection, and a parse or row failure
 * stops the loop over files. The three document-building methods hand back records only when each
 * file processed without failure; the attribute method returns a dictionary keyed by maker model
 * and reports success through an out flag.
 */
using ConnectorLibrary;
using EcommerceStandardsDocuments;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

namespace AdaptorGeneric1
{
    public partial class AdaptorDataSourceTypeCSV
    {
        /// <summary>
        /// Builds a maker document from every file in the CSV folder that matches the mapping's
        /// file pattern. The result status starts as an unknown error and becomes success only
        /// after at least one file was parsed and all its rows were read without an exception. For
        /// example, if the folder exists but no file matches the pattern, the loop body never runs,
        /// success stays false, and the caller gets the initial unknown-error document with no
        /// records.
        /// </summary>
        public static ESDocumentMaker getMakers(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport)
        {
            // The initial message uses code 5 with an empty detail; it is only overwritten when a
            // file is processed or a failure is recorded, so it is what the caller sees when no
            // file matched.
            ESDocumentMaker esDoc = new ESDocumentMaker(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Makers", 5, "", DATA_SOURCE_INTERNAL_NAME));

            // Collects rows from all matching files, so two files with 10 and 5 usable rows give
            // 15 records; they are only copied into the document when success is still true at the
            // end.
            List<ESDRecordMaker> dataRecords = new List<ESDRecordMaker>();

            ESDRecordMaker newESDRecordMaker = null;

            bool success = false;

            Dictionary<string, string> configs = new Dictionary<string, string>();

            // Replaced by the header map of each file in turn, so column indexes always refer to
            // the file currently being read.
            Dictionary<string, int> dataColumns = new Dictionary<string, int>();

            try
            {
                // A direct cast: if the mapping's data source is some other type, this throws and
                // the outer catch reports it as incorrect configuration.
                AdaptorDataSourceCSV adaptorCSVDataSource = (AdaptorDataSourceCSV)dataExport.adaptorDataSource;

                if ((Directory.Exists(adaptorCSVDataSource.folderLocation)))
                {
                    // The mapping's source file location serves as the search pattern inside the
                    // folder, so a wildcard pattern can select several files and each is processed
                    // in the order this call returns them.
                    string[] files = Directory.GetFiles(adaptorCSVDataSource.folderLocation, dataExport.sourceFileLocation);

                    foreach (string filename in files)
                    {

                        // The control characters in the configured row, field, enclosing and
                        // escaping settings are converted before parsing; the header and rows come
                        // back through the out parameters, and a false result ends all file
                        // processing.
                        if (UtilsDataParserTextFile.tryParseTextFile(filename, replaceControlChars(adaptorCSVDataSource.dataRowDelimiter), replaceControlChars(adaptorCSVDataSource.dataFieldDelimiter), replaceControlChars(adaptorCSVDataSource.dataFieldEnclosingCharacter), replaceControlChars(adaptorCSVDataSource.dataFieldEscapingCharacter), true, new string[] { }, out string[] columnNames, out DataTable results, out string csvFileMessage))
                        {
                            // Every field read below indexes this map with the mapped source
                            // column name trimmed and upper-cased, so a mapped column missing from
                            // this file's header makes the lookup throw and aborts the file loop.
                            dataColumns = getDataColumns(columnNames);

                            try
                            {
                                foreach (DataRow row in results.Rows)
                                {
                                    // A row without a value for the key maker ID is skipped
                                    // entirely, so no record is created for it and none of its
                                    // optional fields are read.
                                    if (doesDataRowContainsFieldData("keyMakerID", dataExport, dataColumns, row))
                                    {
                                        newESDRecordMaker = new ESDRecordMaker();

                                        // The key is copied as text exactly as parsed; it is not
                                        // trimmed or case-changed here.
                                        newESDRecordMaker.keyMakerID = row[dataColumns[dataExport.getDataMappingSourceField("keyMakerID").Trim().ToUpper()]].ToString();

                                        #region Optional Fields

                                        // Each optional field is set only when the row holds data
                                        // for it, so absent fields keep the record's default
                                        // values.
                                        if (doesDataRowContainsFieldData("makerCode", dataExport, dataColumns, row))
                                        {
                                            newESDRecordMaker.makerCode = row[dataColumns[dataExport.getDataMappingSourceField("makerCode").Trim().ToUpper()]].ToString();
                                        }

                                        if (doesDataRowContainsFieldData("name", dataExport, dataColumns, row))
                                        {
                                            newESDRecordMaker.name = row[dataColumns[dataExport.getDataMappingSourceField("name").Trim().ToUpper()]].ToString();
                                        }

                                        if (doesDataRowContainsFieldData("makerSearchCode", dataExport, dataColumns, row))
                                        {
                                            newESDRecordMaker.makerSearchCode = row[dataColumns[dataExport.getDataMappingSourceField("makerSearchCode").Trim().ToUpper()]].ToString();
                                        }

                                        if (doesDataRowContainsFieldData("groupClass", dataExport, dataColumns, row))
                                        {
                                            newESDRecordMaker.groupClass = row[dataColumns[dataExport.getDataMappingSourceField("groupClass").Trim().ToUpper()]].ToString();
                                        }

                                        if (doesDataRowContainsFieldData("ordering", dataExport, dataColumns, row))
                                        {
                                            try
                                            {
                                                // Convert.ToInt32 rejects decimals and text, so "3"
                                                // gives 3 while "3.5" or "first" throw and fall back
                                                // to 0 below, without stopping the row.
                                                newESDRecordMaker.ordering = Convert.ToInt32(row[dataColumns[dataExport.getDataMappingSourceField("ordering").Trim().ToUpper()]].ToString());
                                            }
                                            catch (Exception e)
                                            {
                                                newESDRecordMaker.ordering = 0;
                                            }
                                        }

                                        if (doesDataRowContainsFieldData("establishedDate", dataExport, dataColumns, row))
                                        {
                                            // The last argument is the current UTC time expressed
                                            // as a Windows file time, computed afresh for each
                                            // row.
                                            newESDRecordMaker.establishedDate = getDataSourceFieldLong("establishedDate", dataExport, dataColumns, row, 0, DateTime.UtcNow.ToFileTimeUtc());
                                        }

                                        if (doesDataRowContainsFieldData("orgName", dataExport, dataColumns, row))
                                        {
                                            newESDRecordMaker.orgName = row[dataColumns[dataExport.getDataMappingSourceField("orgName").Trim().ToUpper()]].ToString();
                                        }

                                        if (doesDataRowContainsFieldData("authorityNumbers", dataExport, dataColumns, row))
                                        {
                                            // Only the whole value is trimmed before splitting on
                                            // commas, so "A1, B2" yields "A1" and " B2" with the
                                            // space kept on the second entry.
                                            newESDRecordMaker.authorityNumbers = row[dataColumns[dataExport.getDataMappingSourceField("authorityNumbers").Trim().ToUpper()]].ToString().Trim().Split(',');
                                        }

                                        if (doesDataRowContainsFieldData("authorityNumberLabels", dataExport, dataColumns, row))
                                        {
                                            newESDRecordMaker.authorityNumberLabels = row[dataColumns[dataExport.getDataMappingSourceField("authorityNumberLabels").Trim().ToUpper()]].ToString().Trim().Split(',');
                                        }

                                        if (doesDataRowContainsFieldData("authorityNumberTypes", dataExport, dataColumns, row))
                                        {
                                            // These type codes are split the same way as the
                                            // authority numbers, so entry positions line up with
                                            // the numbers and labels read above when each field
                                            // has the same count of entries.
                                            string[] types = row[dataColumns[dataExport.getDataMappingSourceField("authorityNumberTypes").Trim().ToUpper()]].ToString().Trim().Split(',');

                                            List<int> newTypes = new List<int>();
                                            // Entries that do not parse as integers are dropped
                                            // silently, so "1,x,3" becomes [1, 3]; Convert.ToInt32
                                            // accepts surrounding white space, so " 2" still
                                            // parses as 2, and an empty value yields an empty
                                            // array.
                                            foreach (string type in types)
                                            {
                                                try
                                                {
                                                    newTypes.Add(Convert.ToInt32(type));
                                                }
                                                catch
                                                {

                                                }
                                            }
                                            newESDRecordMaker.authorityNumberTypes = newTypes.ToArray();
                                        } 

                                        #endregion

                                        // The record is added only after all optional fields are
                                        // read; an exception in any of those reads skips the add
                                        // and aborts the remaining rows and files.
                                        dataRecords.Add(newESDRecordMaker);
                                    }
                                }

                                // The same column list is written for each successful file, so the
                                // last write is what the document carries.
                                configs["dataFields"] = generateColumnList(dataExport.exportFieldMap);

                                // Success is set per file, so with several files a later failure
                                // resets it to false and all earlier records are discarded along
                                // with it.
                                success = true;
                                // Code 1 names the file just finished; with several files only the
                                // last processed file name remains in the message.
                                esDoc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Makers", 1, filename, DATA_SOURCE_INTERNAL_NAME);
                            }
                            catch (Exception e)
                            {
                                // Row-level failures such as a missing mapped column in the header
                                // land here and are reported with code 4 and the exception text.
                                esDoc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Makers", 4, e.Message, DATA_SOURCE_INTERNAL_NAME);

                                esDoc.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;

                                success = false;
                                // This break exits the loop over files, not just the row loop, so
                                // files after the failing one are never opened.
                                break;
                            }
                        }
                        else
                        {
                            // A file that the parser rejects ends processing of all files, even
                            // when earlier files were read cleanly.
                            esDoc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Makers", 4, "Could not parse the CSV file that was located at: " + filename + " aborted processing any more files.", DATA_SOURCE_INTERNAL_NAME);

                            esDoc.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;

                            success = false;
                            break;
                        }
                    }
                }
                else
                {
                    // A missing folder is treated as a configuration problem rather than a data
                    // problem, using code 2.
                    esDoc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Makers", 2, "The CSV folder directory could not be found, directory: " + dataExport.sourceFileLocation, DATA_SOURCE_INTERNAL_NAME);

                    esDoc.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;

                    success = false;
                }
            }
            catch (Exception e)
            {
                // Exceptions outside the per-file try, such as the data source cast or the file
                // listing, are reported as incorrect configuration with code 2.
                esDoc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Makers", 2, e.Message, DATA_SOURCE_INTERNAL_NAME);
                esDoc.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION; success = false;
            }

            // Only here are the collected records and configs attached; every failure path leaves
            // the document without data records.
            if (success)
            {
                esDoc.dataRecords = dataRecords.ToArray();
                esDoc.configs = configs;
                esDoc.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            return esDoc;
        }

        /// <summary>
        /// Builds a maker model document using the same folder scan, parsing, failure handling and
        /// success rule as the maker method, with the maker model ID as the required key for each
        /// row.
        /// </summary>
        public static ESDocumentMakerModel getMakerModels(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport)
        {
            // Starts as an unknown error with code 5, which is what remains when the folder holds
            // no file matching the pattern.
            ESDocumentMakerModel esDoc = new ESDocumentMakerModel(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Models", 5, "", DATA_SOURCE_INTERNAL_NAME));

            List<ESDRecordMakerModel> dataRecords = new List<ESDRecordMakerModel>();

            ESDRecordMakerModel newESDRecordMakerModel = null;

            bool success = false;

            Dictionary<string, string> configs = new Dictionary<string, string>();

            Dictionary<string, int> dataColumns = new Dictionary<string, int>();

            try
            {
                AdaptorDataSourceCSV adaptorCSVDataSource = (AdaptorDataSourceCSV)dataExport.adaptorDataSource;

                if ((Directory.Exists(adaptorCSVDataSource.folderLocation)))
                {
                    string[] files = Directory.GetFiles(adaptorCSVDataSource.folderLocation, dataExport.sourceFileLocation);

                    foreach (string filename in files)
                    {

                        if (UtilsDataParserTextFile.tryParseTextFile(filename, replaceControlChars(adaptorCSVDataSource.dataRowDelimiter), replaceControlChars(adaptorCSVDataSource.dataFieldDelimiter), replaceControlChars(adaptorCSVDataSource.dataFieldEnclosingCharacter), replaceControlChars(adaptorCSVDataSource.dataFieldEscapingCharacter), true, new string[] { }, out string[] columnNames, out DataTable results, out string csvFileMessage))
                        {
                            dataColumns = getDataColumns(columnNames);

                            try
                            {
                                foreach (DataRow row in results.Rows)
                                {
                                    // Rows with no maker model ID are skipped; the maker ID
                                    // linking to a maker is optional here.
                                    if (doesDataRowContainsFieldData("keyMakerModelID", dataExport, dataColumns, row))
                                    {
                                        newESDRecordMakerModel = new ESDRecordMakerModel();

                                        // The model key is stored as parsed text with no trimming
                                        // or case change.
                                        newESDRecordMakerModel.keyMakerModelID = row[dataColumns[dataExport.getDataMappingSourceField("keyMakerModelID").Trim().ToUpper()]].ToString();

                                        #region Optional Fields

                                        // Reading the maker ID lets a model record point to its
                                        // maker; when the row has no such value the record keeps
                                        // its default.
                                        if (doesDataRowContainsFieldData("keyMakerID", dataExport, dataColumns, row))
                                        {
                                            newESDRecordMakerModel.keyMakerID = row[dataColumns[dataExport.getDataMappingSourceField("keyMakerID").Trim().ToUpper()]].ToString();
                                        }

                                        if (doesDataRowContainsFieldData("modelCode", dataExport, dataColumns, row))
                                        {
                                            newESDRecordMakerModel.modelCode = row[dataColumns[dataExport.getDataMappingSourceField("modelCode").Trim().ToUpper()]].ToString();
                                        }

                                        if (doesDataRowContainsFieldData("modelSubCode", dataExport, dataColumns, row))
                                        {
                                            newESDRecordMakerModel.modelSubCode = row[dataColumns[dataExport.getDataMappingSourceField("modelSubCode").Trim().ToUpper()]].ToString();
                                        }

                                        if (doesDataRowContainsFieldData("name", dataExport, dataColumns, row))
                                        {
                                            newESDRecordMakerModel.name = row[dataColumns[dataExport.getDataMappingSourceField("name").Trim().ToUpper()]].ToString();
                                        }

                                        if (doesDataRowContainsFieldData("modelSearchCode", dataExport, dataColumns, row))
                                        {
                                            newESDRecordMakerModel.modelSearchCode = row[dataColumns[dataExport.getDataMappingSourceField("modelSearchCode").Trim().ToUpper()]].ToString();
                                        }

                                        if (doesDataRowContainsFieldData("groupClass", dataExport, dataColumns, row))
                                        {
                                            newESDRecordMakerModel.groupClass = row[dataColumns[dataExport.getDataMappingSourceField("groupClass").Trim().ToUpper()]].ToString();
                                        }

                                        if (doesDataRowContainsFieldData("releasedDate", dataExport, dataColumns, row))
                                        {
                                            // As with the other date fields, the extra arguments
                                            // passed are 0 and the current UTC time as a Windows
                                            // file time.
                                            newESDRecordMakerModel.releasedDate = getDataSourceFieldLong("releasedDate", dataExport, dataColumns, row, 0, DateTime.UtcNow.ToFileTimeUtc());
                                        }

                                        if (doesDataRowContainsFieldData("createdDate", dataExport, dataColumns, row))
                                        {
                                            // Same call pattern as the released date, applied to
                                            // the created date column.
                                            newESDRecordMakerModel.createdDate = getDataSourceFieldLong("createdDate", dataExport, dataColumns, row, 0, DateTime.UtcNow.ToFileTimeUtc());
                                        }

                                        #endregion

                                        // Models from all matching files are added to one list,
                                        // and only copied into the document if no later file
                                        // fails.
                                        dataRecords.Add(newESDRecordMakerModel);
                                    }
                                }

                                configs["dataFields"] = generateColumnList(dataExport.exportFieldMap);

                                success = true;
                                // With several files, this message reflects only the last file
                                // processed successfully.
                                esDoc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Models", 1, filename, DATA_SOURCE_INTERNAL_NAME);
                            }
                            catch (Exception e)
                            {
                                esDoc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Models", 4, e.Message, DATA_SOURCE_INTERNAL_NAME);

                                esDoc.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;

                                success = false;
                                // Leaving the file loop here discards every model gathered so far,
                                // because success is false when the records would be attached.
                                break;
                            }
                        }
                        else
                        {
                            esDoc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Models", 4, "Could not parse the CSV file that was located at: " + filename + " aborted processing any more files.", DATA_SOURCE_INTERNAL_NAME);

                            esDoc.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;

                            success = false;
                            // A parser rejection stops the scan, and models from earlier files are
                            // not returned.
                            break;
                        }
                    }
                }
                else
                {
                    esDoc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Models", 2, "The CSV folder directory could not be found, directory: " + dataExport.sourceFileLocation, DATA_SOURCE_INTERNAL_NAME);

                    esDoc.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;

                    success = false;
                }
            }
            catch (Exception e)
            {
                esDoc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Models", 2, e.Message, DATA_SOURCE_INTERNAL_NAME);
                esDoc.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION; success = false;
            }

            // The records and configs reach the caller only when the final state is success.
            if (success)
            {
                esDoc.dataRecords = dataRecords.ToArray();
                esDoc.configs = configs;
                esDoc.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            return esDoc;
        }

        /// <summary>
        /// Collects attribute values from the CSV files and groups them by maker model ID in upper
        /// case. Unlike the other methods it builds no document: messages are produced but their
        /// return values are not kept, success is reported through dataReturned, and the dictionary
        /// is returned on every path, so after a failure it may still hold values from rows and
        /// files read before the failure.
        /// </summary>
        public static Dictionary<string, List<ESDRecordAttributeValue>> getMakerModelAttributeRecords(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, out bool dataReturned)
        {
            // The returned message text is discarded; the call is made for its effects inside the
            // message helper, if any.
            Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Model Attributes", 5, "", DATA_SOURCE_INTERNAL_NAME);

            Dictionary<string, List<ESDRecordAttributeValue>> dataRecords = new Dictionary<string, List<ESDRecordAttributeValue>>();

            List<ESDRecordMakerModel> productAttributeRecords = new List<ESDRecordMakerModel>();

            ESDRecordAttributeValue newESDRecordAttributeValue = null;

            // Cleared up front so any path that never reaches a successful file, including a
            // folder with no matching files, reports no data.
            dataReturned = false;

            Dictionary<string, int> dataColumns = new Dictionary<string, int>();

            try
            {
                AdaptorDataSourceCSV adaptorCSVDataSource = (AdaptorDataSourceCSV)dataExport.adaptorDataSource;

                if ((Directory.Exists(adaptorCSVDataSource.folderLocation)))
                {
                    string[] files = Directory.GetFiles(adaptorCSVDataSource.folderLocation, dataExport.sourceFileLocation);

                    foreach (string filename in files)
                    {

                        if (UtilsDataParserTextFile.tryParseTextFile(filename, replaceControlChars(adaptorCSVDataSource.dataRowDelimiter), replaceControlChars(adaptorCSVDataSource.dataFieldDelimiter), replaceControlChars(adaptorCSVDataSource.dataFieldEnclosingCharacter), replaceControlChars(adaptorCSVDataSource.dataFieldEscapingCharacter), true, new string[] { }, out string[] columnNames, out DataTable results, out string csvFileMessage))
                        {
                            dataColumns = getDataColumns(columnNames);

                            try
                            {
                                foreach (DataRow row in results.Rows)
                                {
                                    // All three keys must have data; a row missing the attribute
                                    // profile, attribute or maker model ID is skipped.
                                    if (doesDataRowContainsFieldData("keyAttributeProfileID", dataExport, dataColumns, row) && doesDataRowContainsFieldData("keyAttributeID", dataExport, dataColumns, row) && doesDataRowContainsFieldData("keyMakerModelID", dataExport, dataColumns, row))
                                    {
                                        // A row only becomes an attribute value if it carries a
                                        // non-blank number or string value.
                                        bool validAttributeValue = false;

                                        newESDRecordAttributeValue = new ESDRecordAttributeValue();

                                        // The field map is checked first so an unmapped value
                                        // column is skipped, but a mapped column absent from this
                                        // file's header still throws on the lookup and aborts the
                                        // file loop.
                                        if ((dataExport.exportFieldMap.ContainsKey("numberValue")) && (!String.IsNullOrWhiteSpace(row[dataColumns[dataExport.getDataMappingSourceField("numberValue").Trim().ToUpper()]].ToString())))
                                        {
                                            try
                                            {
                                                // The arguments 0 and 0 are passed to the decimal
                                                // reader; an exception from it is caught below
                                                // rather than failing the row.
                                                newESDRecordAttributeValue.numberValue = getDataSourceFieldDecimal("numberValue", dataExport, dataColumns, row, 0, 0);
                                            }
                                            catch (Exception e)
                                            {
                                                // A number value that fails to parse still counts as
                                                // a valid attribute value, stored as 0.
                                                newESDRecordAttributeValue.numberValue = 0;
                                            }

                                            validAttributeValue = true;
                                        }

                                        // A row may set both a number and a string value; both are
                                        // kept on the same record.
                                        if ((dataExport.exportFieldMap.ContainsKey("stringValue")) && (!String.IsNullOrWhiteSpace(row[dataColumns[dataExport.getDataMappingSourceField("stringValue").Trim().ToUpper()]].ToString())))
                                        {
                                            newESDRecordAttributeValue.stringValue = getDataSourceFieldString("stringValue", dataExport, dataColumns, row, "");

                                            validAttributeValue = true;
                                        }

                                        // The keys are read only for rows that passed the value
                                        // checks, so rows with blank values never reach the
                                        // dictionary.
                                        if (validAttributeValue)
                                        {
                                            newESDRecordAttributeValue.keyAttributeProfileID = getDataSourceFieldString("keyAttributeProfileID", dataExport, dataColumns, row, "");

                                            newESDRecordAttributeValue.keyAttributeID = getDataSourceFieldString("keyAttributeID", dataExport, dataColumns, row, "");

                                            // Upper-casing the key groups case variants together,
                                            // so "mm-1" and "MM-1" add to the same list.
                                            string keyMakerModelID = getDataSourceFieldString("keyMakerModelID", dataExport, dataColumns, row, "").ToUpper();

                                            // A key that is blank after reading is not added, even
                                            // though the row passed the earlier data check for it.
                                            if (!String.IsNullOrWhiteSpace(keyMakerModelID))
                                            {
                                                List<ESDRecordAttributeValue> rowData;

                                                // The list for a model is created on first sight and
                                                // reused afterwards, so a model's values keep their
                                                // row order across all files.
                                                if (!dataRecords.TryGetValue(keyMakerModelID, out rowData))
                                                {
                                                    rowData = new List<ESDRecordAttributeValue>();
                                                    dataRecords[keyMakerModelID] = rowData;
                                                }

                                                // The same record object is added once; several rows
                                                // for one model produce several entries in that
                                                // model's list.
                                                rowData.Add(newESDRecordAttributeValue);
                                            }
                                        }
                                    }
                                }

                                // Set after each successful file, so a failure in a later file
                                // turns it back to false even though earlier groups remain in the
                                // dictionary.
                                dataReturned = true;
                                Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Model Attributes", 1, filename, DATA_SOURCE_INTERNAL_NAME);
                            }
                            catch (Exception e)
                            {
                                Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Model Attributes", 4, e.Message, DATA_SOURCE_INTERNAL_NAME);

                                dataReturned = false;
                                // The break leaves the loop over files, so later files are not
                                // read and the dictionary keeps only what was added before the
                                // failure.
                                break;
                            }
                        }
                        else
                        {
                            Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Model Attributes", 4, "Could not parse the CSV file that was located at: " + filename + " aborted processing any more files.", DATA_SOURCE_INTERNAL_NAME);

                            // A file that cannot be parsed stops the scan and marks the data as
                            // not returned.
                            dataReturned = false;
                            break;
                        }
                    }
                }
                else
                {
                    Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Model Attributes", 2, "The CSV folder directory could not be found, directory: " + dataExport.sourceFileLocation, DATA_SOURCE_INTERNAL_NAME);

                    // A missing folder leaves the dictionary empty and the flag false.
                    dataReturned = false;
                }
            }
            catch (Exception e)
            {
                Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Model Attributes", 2, e.Message, DATA_SOURCE_INTERNAL_NAME);

                // Cast and file-listing failures end here with the flag false and whatever was
                // collected before the exception.
                dataReturned = false;
            }

            // Callers should rely on dataReturned rather than on the dictionary being empty to
            // tell success from failure.
            return dataRecords;
        }

        /// <summary>
        /// Builds a maker model mapping document, linking maker models to categories and optionally
        /// to a product, download or labour item with a quantity. It shares the folder scan,
        /// parsing, failure handling and success rule of the maker and model methods.
        /// </summary>
        public static ESDocumentMakerModelMapping getMakerModelMappings(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport)
        {
            // Holds an unknown-error status with code 5 until a file succeeds or a failure is
            // recorded.
            ESDocumentMakerModelMapping esDoc = new ESDocumentMakerModelMapping(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Model Mappings", 5, "", DATA_SOURCE_INTERNAL_NAME));

            List<ESDRecordMakerModelMapping> dataRecords = new List<ESDRecordMakerModelMapping>();

            ESDRecordMakerModelMapping newESDRecordMakerModelCategory = null;

            bool success = false;

            Dictionary<string, string> configs = new Dictionary<string, string>();

            Dictionary<string, int> dataColumns = new Dictionary<string, int>();

            try
            {
                AdaptorDataSourceCSV adaptorCSVDataSource = (AdaptorDataSourceCSV)dataExport.adaptorDataSource;

                if ((Directory.Exists(adaptorCSVDataSource.folderLocation)))
                {
                    string[] files = Directory.GetFiles(adaptorCSVDataSource.folderLocation, dataExport.sourceFileLocation);

                    foreach (string filename in files)
                    {

                        if (UtilsDataParserTextFile.tryParseTextFile(filename, replaceControlChars(adaptorCSVDataSource.dataRowDelimiter), replaceControlChars(adaptorCSVDataSource.dataFieldDelimiter), replaceControlChars(adaptorCSVDataSource.dataFieldEnclosingCharacter), replaceControlChars(adaptorCSVDataSource.dataFieldEscapingCharacter), true, new string[] { }, out string[] columnNames, out DataTable results, out string csvFileMessage))
                        {
                            dataColumns = getDataColumns(columnNames);

                            try
                            {
                                foreach (DataRow row in results.Rows)
                                {
                                    // Both the maker model and category keys are required; a row
                                    // lacking either produces no mapping.
                                    if (doesDataRowContainsFieldData("keyMakerModelID", dataExport, dataColumns, row) && doesDataRowContainsFieldData("keyCategoryID", dataExport, dataColumns, row))
                                    {
                                        newESDRecordMakerModelCategory = new ESDRecordMakerModelMapping();

                                        // The two required keys are copied as parsed text, without
                                        // trimming or case change.
                                        newESDRecordMakerModelCategory.keyMakerModelID = row[dataColumns[dataExport.getDataMappingSourceField("keyMakerModelID").Trim().ToUpper()]].ToString();
                                        newESDRecordMakerModelCategory.keyCategoryID = row[dataColumns[dataExport.getDataMappingSourceField("keyCategoryID").Trim().ToUpper()]].ToString();

                                        #region Optional Fields

                                        // Each linked item key is optional and is set only when
                                        // its column holds data in this row.
                                        if (doesDataRowContainsFieldData("keyProductID", dataExport, dataColumns, row))
                                        {
                                            newESDRecordMakerModelCategory.keyProductID = row[dataColumns[dataExport.getDataMappingSourceField("keyProductID").Trim().ToUpper()]].ToString();
                                        }

                                        if (doesDataRowContainsFieldData("keyDownloadID", dataExport, dataColumns, row))
                                        {
                                            newESDRecordMakerModelCategory.keyDownloadID = row[dataColumns[dataExport.getDataMappingSourceField("keyDownloadID").Trim().ToUpper()]].ToString();
                                        }

                                        if (doesDataRowContainsFieldData("keyLabourID", dataExport, dataColumns, row))
                                        {
                                            newESDRecordMakerModelCategory.keyLabourID = row[dataColumns[dataExport.getDataMappingSourceField("keyLabourID").Trim().ToUpper()]].ToString();
                                        }

                                        if (doesDataRowContainsFieldData("quantity", dataExport, dataColumns, row))
                                        {
                                            try
                                            {
                                                // Convert.ToDecimal uses the current culture, so
                                                // whether "2.5" parses as 2.5 depends on its decimal
                                                // separator; text that does not parse leaves a
                                                // quantity of 0 and the row is still added.
                                                newESDRecordMakerModelCategory.quantity = Convert.ToDecimal(row[dataColumns[dataExport.getDataMappingSourceField("quantity").Trim().ToUpper()]].ToString());
                                            }
                                            catch (Exception e)
                                            {
                                                newESDRecordMakerModelCategory.quantity = 0;
                                            }
                                        }

                                        #endregion

                                        // Mappings from all files accumulate in one list that is
                                        // attached only on overall success.
                                        dataRecords.Add(newESDRecordMakerModelCategory);
                                    }
                                }

                                configs["dataFields"] = generateColumnList(dataExport.exportFieldMap);

                                success = true;
                                // Only the name of the last file processed successfully appears in
                                // the final message.
                                esDoc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Model Mappings", 1, filename, DATA_SOURCE_INTERNAL_NAME);
                            }
                            catch (Exception e)
                            {
                                esDoc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Model Mappings", 4, e.Message, DATA_SOURCE_INTERNAL_NAME);

                                esDoc.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;

                                success = false;
                                // Exits the file loop; mappings gathered from earlier files are
                                // dropped because success is now false.
                                break;
                            }
                        }
                        else
                        {
                            esDoc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Model Mappings", 4, "Could not parse the CSV file that was located at: " + filename + " aborted processing any more files.", DATA_SOURCE_INTERNAL_NAME);

                            esDoc.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;

                            success = false;
                            // A parser rejection ends the scan with a data source processing
                            // error.
                            break;
                        }
                    }
                }
                else
                {
                    esDoc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Model Mappings", 2, "The CSV folder directory could not be found, directory: " + dataExport.sourceFileLocation, DATA_SOURCE_INTERNAL_NAME);

                    // A missing folder is reported as incorrect connector configuration.
                    esDoc.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;

                    success = false;
                }
            }
            catch (Exception e)
            {
                esDoc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Model Mappings", 2, e.Message, DATA_SOURCE_INTERNAL_NAME);
                // Any exception outside the per-file try marks the document as a configuration
                // error.
                esDoc.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION; success = false;
            }

            // Records and configs are attached only when the last state is success; otherwise the
            // document keeps its error status and message with no records.
            if (success)
            {
                esDoc.dataRecords = dataRecords.ToArray();
                esDoc.configs = configs;
                esDoc.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            return esDoc;
        }

    }
}
