using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Data; //Added reference to System.Data.dll
using System.IO; //Added reference to System.dll
using EcommerceStandardsDocuments; //Added reference to EcommerceStandardsDocuments.Library.dll
using System.Net; //Added reference to System.dll
using System.Web; //Added reference to System.Web.dll
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using ConnectorLibrary;
using System.Windows.Forms;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Newtonsoft.Json; //Added reference to Newtonsoft.Json.dll
using System.Data.SQLite;
using System.Security.Cryptography;

namespace AdaptorGeneric1
{
    public partial class AdaptorDataSourceTypeCSV
    {
        /// <summary>
        /// Reads every file in the configured folder that matches dataExport.sourceFileLocation and
        /// builds one tax code record per row that has a key value. Records from all matched files
        /// go into one document, appended in the order Directory.GetFiles returns the files, and
        /// that order is not guaranteed to be sorted.
        /// </summary>
        public static ESDocumentTaxcode getTaxcodes(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport)
        {
            // This starting response is returned unchanged when the folder exists but no file
            // matches the filter. The loop never runs, hasError stays true, and the caller gets
            // RESULT_ERROR_UNKNOWN with the configuration message.
            ESDocumentTaxcode response = new ESDocumentTaxcode(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Taxcode", 5, "", DATA_SOURCE_INTERNAL_NAME), null);
            List<ESDRecordTaxcode> dataRecordsCollection = new List<ESDRecordTaxcode>();
            ESDRecordTaxcode dataRecord = null;
            // Starts as true so that success comes only from a file that was fully processed. Any
            // later failure sets it back to true.
            bool hasError = true;
            Dictionary<string, string> endpointConfigs = new Dictionary<string, string>();

            // This is replaced for every file, so each file is mapped by its own header row and
            // files may order their columns differently.
            Dictionary<string, int> fieldMappings = new Dictionary<string, int>();

            try
            {
                //Get the data source definition
                AdaptorDataSourceCSV adaptorDataSource = (AdaptorDataSourceCSV)dataExport.adaptorDataSource;

                //Check if the folder containing the file(s) exists
                if (Directory.Exists(adaptorDataSource.folderLocation))
                {
                    //Get the CSV files from the directory following the dataExport.sourceFileLocation filter
                    string[] dataFileNames = Directory.GetFiles(adaptorDataSource.folderLocation, dataExport.sourceFileLocation);

                    //Loop through all the CSV files found
                    foreach (string csvFileName in dataFileNames)
                    {
                        string[] dataHeaders;
                        DataTable dataTable;
                        string dataParsingError;

                        //Parse the CSV file, returns a datatable containing all the data from the CSV file and headers
                        if (UtilsDataParserTextFile.tryParseTextFile(csvFileName, replaceControlChars(adaptorDataSource.dataRowDelimiter), replaceControlChars(adaptorDataSource.dataFieldDelimiter), replaceControlChars(adaptorDataSource.dataFieldEnclosingCharacter), replaceControlChars(adaptorDataSource.dataFieldEscapingCharacter), true, new string[] { }, out dataHeaders, out dataTable, out dataParsingError))
                        {
                            //Work out the column index of all of the columns we need for the mapping in the CSV file
                            fieldMappings = getDataColumns(dataHeaders);

                            // This inner try reports row-level failures, such as a missing mapping
                            // key or a bad number, as data processing errors rather than as
                            // configuration errors.
                            try
                            {
                                //Loop through all the CSV rows creating the document data records
                                foreach (DataRow dataRow in dataTable.Rows)
                                {
                                    //Check if this data row contains data for the key field
                                    if (doesDataRowContainsFieldData("keyTaxcodeID", dataExport, fieldMappings, dataRow))
                                    {
                                        // Rows without a key value are skipped silently and
                                        // produce no record.
                                        dataRecord = new ESDRecordTaxcode();

                                        // The mapped source field name is trimmed and upper-cased
                                        // before the lookup, so it only matches keys stored in
                                        // that form. If the name is missing from fieldMappings,
                                        // this throws KeyNotFoundException and the inner catch
                                        // aborts all remaining files.
                                        dataRecord.keyTaxcodeID = dataRow[fieldMappings[dataExport.getDataMappingSourceField("keyTaxcodeID").Trim().ToUpper()]].ToString();

                                        //Check if this data row contains data for the data field
                                        if (doesDataRowContainsFieldData("taxcode", dataExport, fieldMappings, dataRow))
                                        {
                                            // Optional fields are set only when the cell has data,
                                            // so otherwise they keep the defaults of
                                            // ESDRecordTaxcode.
                                            dataRecord.taxcode = dataRow[fieldMappings[dataExport.getDataMappingSourceField("taxcode").Trim().ToUpper()]].ToString();
                                        }

                                        //Check if this data row contains data for the data field
                                        if (doesDataRowContainsFieldData("taxcodeLabel", dataExport, fieldMappings, dataRow))
                                        {
                                            dataRecord.taxcodeLabel = dataRow[fieldMappings[dataExport.getDataMappingSourceField("taxcodeLabel").Trim().ToUpper()]].ToString();
                                        }

                                        //Check if this data row contains data for the data field
                                        if (doesDataRowContainsFieldData("description", dataExport, fieldMappings, dataRow))
                                        {
                                            dataRecord.description = dataRow[fieldMappings[dataExport.getDataMappingSourceField("description").Trim().ToUpper()]].ToString();
                                        }

                                        //Check if this data row contains data for the data field
                                        if (doesDataRowContainsFieldData("taxcodePercentageRate", dataExport, fieldMappings, dataRow))
                                        {
                                            // Convert.ToDecimal parses a string cell with the
                                            // current culture. A value such as "12,5" can then
                                            // read differently or throw a FormatException, and
                                            // that exception stops processing of every file.
                                            dataRecord.taxcodePercentageRate = Convert.ToDecimal(dataRow[fieldMappings[dataExport.getDataMappingSourceField("taxcodePercentageRate").Trim().ToUpper()]]);
                                        }

                                        dataRecordsCollection.Add(dataRecord);
                                    }
                                }

                                //Add the list of the column names to the configs so that we can check it in the HTTP Listener
                                endpointConfigs["dataFields"] = generateColumnList(dataExport.exportFieldMap);

                                // This is set after each file. A failure in a later file resets
                                // it, and records collected from earlier files are then dropped,
                                // not returned.
                                hasError = false;
                                // When several files are processed, this message is overwritten by
                                // each one, so the last successful file's message is kept.
                                response.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Taxcode", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                            }
                            catch (Exception eRecord)
                            {
                                response.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Taxcode", 4, eRecord.Message, DATA_SOURCE_INTERNAL_NAME);
                                response.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                hasError = true;
                                // Leaves the file loop, so later files are not read, and the
                                // partial records are never attached to the response.
                                break;
                            }
                        }
                        else
                        {
                            response.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Taxcode", 4, "Could not parse the CSV file that was located at: " + csvFileName + " aborted processing any more files.", DATA_SOURCE_INTERNAL_NAME);
                            response.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                            hasError = true;
                            // One file that cannot be parsed aborts the whole export, even if
                            // earlier files succeeded.
                            break;
                        }
                    }
                }
                else
                {
                    response.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Taxcode", 2, "The CSV folder directory could not be found, directory: " + adaptorDataSource.folderLocation, DATA_SOURCE_INTERNAL_NAME);
                    response.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                    hasError = true;
                }
            }
            catch (Exception e)
            {
                // Every exception outside the row loop is reported as an incorrect configuration.
                // This includes a data source that is not AdaptorDataSourceCSV, which makes the
                // cast throw, and an invalid search pattern.
                response.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Taxcode", 2, e.Message, DATA_SOURCE_INTERNAL_NAME);
                response.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                hasError = true;
            }

            if (hasError == false)
            {
                // Records and configs are attached only on success, so a failed response never
                // carries partial data.
                response.dataRecords = dataRecordsCollection.ToArray();
                response.configs = endpointConfigs;
                response.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            return response;
        }
        
        /// <summary>
        /// Works the same way as getTaxcodes but builds price level records from a key and an
        /// optional label. The empty-match, abort-on-first-failure and drop-earlier-records rules
        /// are the same.
        /// </summary>
        public static ESDocumentPriceLevel getPriceLevels(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport)
        {
            // If no file matches the filter, this error response is returned as it is.
            ESDocumentPriceLevel response = new ESDocumentPriceLevel(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Price Level", 5, "", DATA_SOURCE_INTERNAL_NAME), null, null);
            List<ESDRecordPriceLevel> dataRecordsCollection = new List<ESDRecordPriceLevel>();
            ESDRecordPriceLevel dataRecord = null;
            bool hasError = true;
            Dictionary<string, string> endpointConfigs = new Dictionary<string, string>();

            Dictionary<string, int> fieldMappings = new Dictionary<string, int>();

            try
            {
                //Get the data source definition
                AdaptorDataSourceCSV adaptorDataSource = (AdaptorDataSourceCSV)dataExport.adaptorDataSource;

                //Check if the folder containing the file(s) exists
                if (Directory.Exists(adaptorDataSource.folderLocation))
                {
                    //Get the CSV files from the directory following the dataExport.sourceFileLocation filter
                    string[] dataFileNames = Directory.GetFiles(adaptorDataSource.folderLocation, dataExport.sourceFileLocation);

                    //Loop through all the CSV files found
                    foreach (string csvFileName in dataFileNames)
                    {
                        string[] dataHeaders;
                        DataTable dataTable;
                        string dataParsingError;

                        //Parse the CSV file, returns a datatable containing all the data from the CSV file and headers
                        if (UtilsDataParserTextFile.tryParseTextFile(csvFileName, replaceControlChars(adaptorDataSource.dataRowDelimiter), replaceControlChars(adaptorDataSource.dataFieldDelimiter), replaceControlChars(adaptorDataSource.dataFieldEnclosingCharacter), replaceControlChars(adaptorDataSource.dataFieldEscapingCharacter), true, new string[] { }, out dataHeaders, out dataTable, out dataParsingError))
                        {
                            //Work out the column index of all of the columns we need for the mapping in the CSV file
                            fieldMappings = getDataColumns(dataHeaders);

                            try
                            {
                                //Loop through all the CSV rows creating the document data records
                                foreach (DataRow dataRow in dataTable.Rows)
                                {
                                    //Check if this data row contains data for the key field
                                    if (doesDataRowContainsFieldData("keyPriceLevelID", dataExport, fieldMappings, dataRow))
                                    {
                                        dataRecord = new ESDRecordPriceLevel();

                                        // A mapped key field missing from this file's headers
                                        // throws KeyNotFoundException, which is caught below and
                                        // ends processing of all files.
                                        dataRecord.keyPriceLevelID = dataRow[fieldMappings[dataExport.getDataMappingSourceField("keyPriceLevelID").Trim().ToUpper()]].ToString();

                                        //Check if this data row contains data for the data field
                                        if (doesDataRowContainsFieldData("label", dataExport, fieldMappings, dataRow))
                                        {
                                            // The label is left at the ESDRecordPriceLevel default
                                            // when the cell is empty.
                                            dataRecord.label = dataRow[fieldMappings[dataExport.getDataMappingSourceField("label").Trim().ToUpper()]].ToString();
                                        }

                                        dataRecordsCollection.Add(dataRecord);
                                    }
                                }

                                //Add the list of the column names to the configs so that we can check it in the HTTP Listener
                                endpointConfigs["dataFields"] = generateColumnList(dataExport.exportFieldMap);

                                // This is overwritten by any failure in a later file, and records
                                // gathered so far are then discarded.
                                hasError = false;
                                response.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Price Level", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                            }
                            catch (Exception eRecord)
                            {
                                response.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Price Level", 4, eRecord.Message, DATA_SOURCE_INTERNAL_NAME);
                                response.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                hasError = true;
                                // Stops the file loop, and remaining files are not read.
                                break;
                            }
                        }
                        else
                        {
                            response.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Price Level", 4, "Could not parse the CSV file that was located at: " + csvFileName + " aborted processing any more files.", DATA_SOURCE_INTERNAL_NAME);
                            response.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                            hasError = true;
                            // A parse failure in any one file fails the whole export.
                            break;
                        }
                    }
                }
                else
                {
                    response.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Price Level", 2, "The CSV folder directory could not be found, directory: " + adaptorDataSource.folderLocation, DATA_SOURCE_INTERNAL_NAME);
                    response.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                    hasError = true;
                }
            }
            catch (Exception e)
            {
                // All exceptions outside the row loop, including a failed data source cast, are
                // reported as incorrect configuration.
                response.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Price Level", 2, e.Message, DATA_SOURCE_INTERNAL_NAME);
                response.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                hasError = true;
            }

            if (hasError == false)
            {
                response.dataRecords = dataRecordsCollection.ToArray();
                response.configs = endpointConfigs;
                response.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            return response;
        }
    }
}
