/*
 * Checks a CSV data source by parsing each file in the configured folder that matches the
 * mapping's file pattern, looking for any row whose mapped "isAvailable" field holds "Y". The
 * result starts as an unknown error and becomes a success when such a row is found. A parse or
 * row-processing failure turns it into a processing error and stops the scan. A missing folder, or
 * an exception outside the file loop, is reported as incorrect configuration, and the WebResult is
 * returned in every case.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Xml.XPath;
using ConnectorLibrary;

namespace AdaptorGeneric1
{
    public partial class AdaptorDataSourceTypeCSV
    {
        #region Main Export

        /// <summary>
        /// The adaptor supplies the connector names used in every message, and the data source of
        /// dataExport must be a CSV source.
        /// </summary>
        public static WebResult getAdaptorStatus(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport)
        {
            // If the folder holds no matching files, or no file parses, the status stays unknown
            // and this code 5 message is returned unchanged.
            WebResult webResult = new WebResult(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Adaptor Status", 5, "", DATA_SOURCE_INTERNAL_NAME));
            Dictionary<String, String> configObjects = new Dictionary<String, String>();
            Dictionary<String, int> dataFields = new Dictionary<String, int>();
            try
            {
                // A mapping whose data source is not a CSV source throws here, and the outer catch
                // reports that as incorrect configuration.
                AdaptorDataSourceCSV csv = (AdaptorDataSourceCSV)dataExport.adaptorDataSource;
                if (Directory.Exists(csv.folderLocation))
                {
                    // loop through all CSV files in this folder and check the availability of the items
                    String[] allCSVFiles = Directory.GetFiles(csv.folderLocation, dataExport.sourceFileLocation);

                    // Files are handled in the order GetFiles returns them; a success from an
                    // earlier file survives later files unless one of them fails and breaks out.
                    foreach (String csvFileName in allCSVFiles)
                    {
                        String[] dataFieldDescription;
                        DataTable dataFieldDataLoaded;
                        String errorMessage;

                        // try to populate the data table with that we have loaded
                        if (UtilsDataParserTextFile.tryParseTextFile(csvFileName, replaceControlChars(csv.dataRowDelimiter), replaceControlChars(csv.dataFieldDelimiter), replaceControlChars(csv.dataFieldEnclosingCharacter), replaceControlChars(csv.dataFieldEscapingCharacter), true, new String[] { }, out dataFieldDescription, out dataFieldDataLoaded, out errorMessage))
                        {
                            // This map is rebuilt for each file, so each file's header decides the
                            // column positions for its own rows. The lookup below uses the mapped
                            // source field name trimmed and upper-cased, so the keys here must be
                            // in that form.
                            dataFields = getDataColumns(dataFieldDescription);

                            try
                            {
                                // data has loaded correctly
                                foreach (DataRow dr in dataFieldDataLoaded.Rows)
                                {
                                    // do we have a specific availability field that will determine if we should show this item as available
                                    if (doesDataRowContainsFieldData("isAvailable", dataExport, dataFields, dr))
                                    {
                                        // decide if this is in stock or not
                                        String availabilityField = dr[dataFields[dataExport.getDataMappingSourceField("isAvailable").Trim().ToUpper()]].ToString();
                                        // This is an exact, case-sensitive comparison, so "y" or
                                        // "Y " does not count. One matching row in any file is
                                        // enough, and later rows never reset the status.
                                        if (availabilityField == "Y")
                                        {
                                            webResult.resultStatus = WebResultConstants.RESULT_SUCCESS;
                                            webResult.message = "";
                                        }
                                    }
                                }

                                // The column list and the code 1 message are written for every
                                // processed file, whether or not a "Y" row was found, so the
                                // message reflects the last such file.
                                configObjects["dataFields"] = generateColumnList(dataExport.exportFieldMap);

                                webResult.configs = configObjects;
                                webResult.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Adaptor Status", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);

                            }
                            catch (Exception error)
                            {
                                webResult.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Adaptor Status", 4, error.Message, DATA_SOURCE_INTERNAL_NAME);
                                webResult.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                // An error inside row handling, such as a mapped field missing
                                // from dataFields, replaces any earlier success and stops further
                                // files being read.
                                break;
                            }
                        }
                        else
                        {
                            webResult.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Adaptor Status", 4, "Could not parse the CSV file that was located at: " + csvFileName + " aborted processing any more files.", DATA_SOURCE_INTERNAL_NAME);
                            webResult.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                            // A file that cannot be parsed also ends the scan and overrides any
                            // earlier success.
                            break;
                        }
                    }
                }
                else
                {
                    webResult.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Adaptor Status", 2, "The CSV folder directory could not be found, directory: " + csv.folderLocation, DATA_SOURCE_INTERNAL_NAME);
                    webResult.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                }
            }
            catch (Exception error)
            {
                // Exceptions outside the inner handler, such as the failed cast or a file listing
                // error, are reported as incorrect configuration with the exception's message.
                webResult.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Adaptor Status", 2, error.Message, DATA_SOURCE_INTERNAL_NAME);
                webResult.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }
            return webResult;
        }

        #endregion
    }
}
