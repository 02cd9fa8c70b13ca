/*
 * Reads item groups, surcharges and payment types from delimited text files and wraps each set in
 * an Ecommerce Standards document that carries a result status and a message. Each method lists
 * the files in the configured folder that match the mapping's file pattern and parses each one
 * with the data source's delimiter settings. It then maps header names to column positions and
 * builds one record from every row that has data in its key ID field. Records from all matching
 * files go into a single list, which is attached to the document only when processing ends in
 * success. Item groups can first make a pass over a second mapping that collects product IDs per
 * group, and then join them onto the groups by upper-cased group ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.IO;

using EcommerceStandardsDocuments;
using ConnectorLibrary;

namespace AdaptorGeneric1
{
    public partial class AdaptorDataSourceTypeCSV
    {
        /// <summary>
        /// Runs in two phases that share dicGroupProducts. Phase one optionally reads
        /// group-to-product rows from groupProductsExport. Phase two reads the item group rows from
        /// dataExport and attaches each group's collected product IDs. If phase one fails, phase
        /// two is skipped through blnLoop and no records are returned.
        /// </summary>
        public static ESDocumentItemGroup getItemGroups(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, AdaptorDataMapping groupProductsExport)
        {
            // The document starts as an unknown error with message code 5. It keeps that status
            // unless a later step sets an error or success, for example when no file matches the
            // pattern and neither loop body runs.
            ESDocumentItemGroup eSDocumentItemGroup = new ESDocumentItemGroup(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Item Groups", 5, "", DATA_SOURCE_INTERNAL_NAME), null, null);
            List<ESDRecordItemGroup> lISDocumentRecordItemGroup = new List<ESDRecordItemGroup>();
            ESDRecordItemGroup eSDocumentModuleItemGroup = null;
            bool blnSuccess = false;
            // Gates phase two. Only the failure branches of the group-products phase clear it, so
            // a skipped or successful phase one leaves it true.
            bool blnLoop = true;
            Dictionary<string, string> dicConfigs = new Dictionary<string, string>();
            Dictionary<string, int> dicDataCols = new Dictionary<string, int>();
            // Maps an upper-cased item group ID to every product ID read for it. Repeated rows
            // append the same product again, because nothing removes duplicates.
            Dictionary<string, List<string>> dicGroupProducts = new Dictionary<string, List<string>>();
            try
            {
                // Group products are read only from a CSV-typed source. A null mapping, a missing
                // source or a different source type skips this phase without an error, and the
                // item groups then get no keyProductIDs.
                if (groupProductsExport != null && groupProductsExport.adaptorDataSource != null && groupProductsExport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.CSV)
                {
                    AdaptorDataSourceCSV adaptorDataSourceCSVGroupProducts = (AdaptorDataSourceCSV)groupProductsExport.adaptorDataSource;
                    if (Directory.Exists(adaptorDataSourceCSVGroupProducts.folderLocation))
                    {
                        // sourceFileLocation is used as the search pattern within folderLocation.
                        // Every matching file is parsed in turn and feeds the same dictionary.
                        string[] strCSVFiles = Directory.GetFiles(adaptorDataSourceCSVGroupProducts.folderLocation, groupProductsExport.sourceFileLocation);

                        foreach (string strCSVFilePath in strCSVFiles)
                        {
                            string[] strHeaders;
                            DataTable dtbCSVData;
                            string strError;
                            if (UtilsDataParserTextFile.tryParseTextFile(strCSVFilePath, replaceControlChars(adaptorDataSourceCSVGroupProducts.dataRowDelimiter), replaceControlChars(adaptorDataSourceCSVGroupProducts.dataFieldDelimiter), replaceControlChars(adaptorDataSourceCSVGroupProducts.dataFieldEnclosingCharacter), replaceControlChars(adaptorDataSourceCSVGroupProducts.dataFieldEscapingCharacter), true, new string[] { }, out strHeaders, out dtbCSVData, out strError))
                            {
                                // The column map is rebuilt for each file, because each file
                                // brings its own header row and column positions can differ
                                // between files.
                                dicDataCols = getDataColumns(strHeaders);

                                try
                                {
                                    foreach (DataRow dtrCSVRow in dtbCSVData.Rows)
                                    {
                                        // A row counts only when both the group ID and the product
                                        // ID columns hold data. A row that holds just one of them
                                        // is skipped silently.
                                        if (doesDataRowContainsFieldData("keyItemGroupID", groupProductsExport, dicDataCols, dtrCSVRow) && doesDataRowContainsFieldData("keyProductID", groupProductsExport, dicDataCols, dtrCSVRow))
                                        {
                                            string strItemGroupID = dtrCSVRow[dicDataCols[groupProductsExport.getDataMappingSourceField("keyItemGroupID").Trim().ToUpper()]].ToString();
                                            string strProductID = dtrCSVRow[dicDataCols[groupProductsExport.getDataMappingSourceField("keyProductID").Trim().ToUpper()]].ToString();
                                            // Whitespace-only values are also dropped, so a row
                                            // such as "  ", "P100" adds nothing.
                                            if (!string.IsNullOrWhiteSpace(strItemGroupID) && !string.IsNullOrWhiteSpace(strProductID))
                                            {
                                                List<string> lstProducts;
                                                // The key is upper-cased but not trimmed. Rows
                                                // "grp1"/"P100" and "GRP1"/"P200" both land under
                                                // "GRP1" as ["P100", "P200"], while "GRP1 " becomes
                                                // a separate key.
                                                if (dicGroupProducts.TryGetValue(strItemGroupID.ToUpper(), out lstProducts))
                                                {
                                                    lstProducts.Add(strProductID);
                                                }
                                                else
                                                {
                                                    dicGroupProducts.Add(strItemGroupID.ToUpper(), new List<string>() { strProductID } );
                                                }
                                            }
                                        }
                                    }
                                }
                                catch (Exception e)
                                {
                                    // Any exception while reading rows, such as a mapped column
                                    // missing from this file's headers, sets a processing error.
                                    // It then stops reading further files and, by clearing
                                    // blnLoop, skips the item group phase.
                                    eSDocumentItemGroup.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category", 4, e.Message, DATA_SOURCE_INTERNAL_NAME);
                                    eSDocumentItemGroup.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                    blnLoop = false;
                                    break;
                                }
                            }
                            else
                            {
                                // A file that fails to parse ends the group-products phase at that
                                // file. Files later in the list are never read.
                                eSDocumentItemGroup.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category", 4, "Could not parse the CSV file that was located at: " + strCSVFilePath + " aborted processing any more files.", DATA_SOURCE_INTERNAL_NAME);
                                eSDocumentItemGroup.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                blnLoop = false;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // A missing group-products folder counts as a configuration error with
                        // message code 2. It also blocks phase two, so no item groups are read.
                        eSDocumentItemGroup.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Category", 2, "The CSV folder directory could not be found, directory: " + adaptorDataSourceCSVGroupProducts.folderLocation, DATA_SOURCE_INTERNAL_NAME);
                        eSDocumentItemGroup.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                        blnLoop = false;
                    }
                }

                // Reached when phase one was skipped or every group-products file was read without
                // error.
                if (blnLoop)
                {
                    // If this source is not a CSV source, the cast throws. The outer catch then
                    // reports the failure as incorrect configuration.
                    AdaptorDataSourceCSV adaptorDataSourceCSV = (AdaptorDataSourceCSV)dataExport.adaptorDataSource;
                    if (Directory.Exists(adaptorDataSourceCSV.folderLocation))
                    {
                        // As in phase one, every file matching the pattern is read, and all of
                        // their groups collect into one list.
                        string[] strCSVFiles = Directory.GetFiles(adaptorDataSourceCSV.folderLocation, dataExport.sourceFileLocation);

                        foreach (string strCSVFilePath in strCSVFiles)
                        {
                            string[] strHeaders;
                            DataTable dtbCSVData;
                            string strError;
                            if (UtilsDataParserTextFile.tryParseTextFile(strCSVFilePath, replaceControlChars(adaptorDataSourceCSV.dataRowDelimiter), replaceControlChars(adaptorDataSourceCSV.dataFieldDelimiter), replaceControlChars(adaptorDataSourceCSV.dataFieldEnclosingCharacter), replaceControlChars(adaptorDataSourceCSV.dataFieldEscapingCharacter), true, new string[] { }, out strHeaders, out dtbCSVData, out strError))
                            {
                                dicDataCols = getDataColumns(strHeaders);

                                try
                                {
                                    foreach (DataRow dtrCSVRow in dtbCSVData.Rows)
                                    {
                                        // Rows with no data in the mapped group ID column produce
                                        // no record.
                                        if (doesDataRowContainsFieldData("keyItemGroupID", dataExport, dicDataCols, dtrCSVRow))
                                        {
                                            eSDocumentModuleItemGroup = new ESDRecordItemGroup();
                                            // The column index comes from the mapped source field
                                            // name, trimmed and upper-cased. A mapping of "
                                            // Group_ID " is therefore looked up as "GROUP_ID".
                                            eSDocumentModuleItemGroup.keyItemGroupID = dtrCSVRow[dicDataCols[dataExport.getDataMappingSourceField("keyItemGroupID").Trim().ToUpper()]].ToString();

                                            // Each optional field is copied only when the row has
                                            // data in its mapped column. Otherwise it keeps the
                                            // record's default value.
                                            if (doesDataRowContainsFieldData("groupCode", dataExport, dicDataCols, dtrCSVRow))
                                            {
                                                eSDocumentModuleItemGroup.groupCode = dtrCSVRow[dicDataCols[dataExport.getDataMappingSourceField("groupCode").Trim().ToUpper()]].ToString();
                                            }
                                            if (doesDataRowContainsFieldData("groupLabel", dataExport, dicDataCols, dtrCSVRow))
                                            {
                                                eSDocumentModuleItemGroup.groupLabel = dtrCSVRow[dicDataCols[dataExport.getDataMappingSourceField("groupLabel").Trim().ToUpper()]].ToString();
                                            }
                                            if (doesDataRowContainsFieldData("groupDescription", dataExport, dicDataCols, dtrCSVRow))
                                            {
                                                eSDocumentModuleItemGroup.groupDescription = dtrCSVRow[dicDataCols[dataExport.getDataMappingSourceField("groupDescription").Trim().ToUpper()]].ToString();
                                            }
                                            if (doesDataRowContainsFieldData("keyDefaultProductID", dataExport, dicDataCols, dtrCSVRow))
                                            {
                                                eSDocumentModuleItemGroup.keyDefaultProductID = dtrCSVRow[dicDataCols[dataExport.getDataMappingSourceField("keyDefaultProductID").Trim().ToUpper()]].ToString();
                                            }
                                            if (doesDataRowContainsFieldData("keyDefaultDownloadID", dataExport, dicDataCols, dtrCSVRow))
                                            {
                                                eSDocumentModuleItemGroup.keyDefaultDownloadID = dtrCSVRow[dicDataCols[dataExport.getDataMappingSourceField("keyDefaultDownloadID").Trim().ToUpper()]].ToString();
                                            }
                                            if (doesDataRowContainsFieldData("keyDefaultLabourID", dataExport, dicDataCols, dtrCSVRow))
                                            {
                                                eSDocumentModuleItemGroup.keyDefaultLabourID = dtrCSVRow[dicDataCols[dataExport.getDataMappingSourceField("keyDefaultLabourID").Trim().ToUpper()]].ToString();
                                            }

                                            List<string> lstGroupProducts = null;
                                            // The join upper-cases the group ID on both sides.
                                            // Group "grp1" here therefore picks up products that
                                            // were stored under "GRP1", but an ID with a trailing
                                            // space does not match an untrimmed one.
                                            if (dicGroupProducts.TryGetValue(eSDocumentModuleItemGroup.keyItemGroupID.ToUpper(), out lstGroupProducts))
                                            {
                                                // The list is converted to an array, so repeated
                                                // product rows for a group appear repeatedly in
                                                // keyProductIDs.
                                                eSDocumentModuleItemGroup.keyProductIDs = lstGroupProducts.ToArray();
                                            }

                                            lISDocumentRecordItemGroup.Add(eSDocumentModuleItemGroup);
                                        }
                                    }

                                    // dataFields comes from the export field map, not from the
                                    // file, so every file writes the same value.
                                    dicConfigs["dataFields"] = generateColumnList(dataExport.exportFieldMap);
                                    // Success is set again after each file. A later file that
                                    // fails resets it to false, and the records already read from
                                    // earlier files are then not returned.
                                    blnSuccess = true;
                                    // The success message (code 1) names the file just read, so
                                    // after several files it names the last one processed.
                                    eSDocumentItemGroup.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Item Groups", 1, strCSVFilePath, DATA_SOURCE_INTERNAL_NAME);
                                }
                                catch (Exception e)
                                {
                                    // A row-level exception, for example a column index that does
                                    // not exist in the parsed table, ends processing of all
                                    // remaining files.
                                    eSDocumentItemGroup.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Item Groups", 4, e.Message, DATA_SOURCE_INTERNAL_NAME);
                                    eSDocumentItemGroup.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                    blnSuccess = false;
                                    break;
                                }
                            }
                            else
                            {
                                // A parse failure aborts the loop. Records from earlier files stay
                                // in the list but are discarded, because blnSuccess is now false.
                                eSDocumentItemGroup.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Item Groups", 4, "Could not parse the CSV file that was located at: " + strCSVFilePath + " aborted processing any more files.", DATA_SOURCE_INTERNAL_NAME);
                                eSDocumentItemGroup.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                blnSuccess = false;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // The item group folder missing is reported as a configuration error, not
                        // a data error.
                        eSDocumentItemGroup.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Item Groups", 2, "The CSV folder directory could not be found, directory: " + adaptorDataSourceCSV.folderLocation, DATA_SOURCE_INTERNAL_NAME);
                        eSDocumentItemGroup.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                        blnSuccess = false;
                    }
                }
            }
            catch (Exception e)
            {
                // Catches anything thrown outside the per-file row loops, such as the cast, a null
                // mapping or an invalid search pattern. All of these are reported as incorrect
                // configuration with code 2.
                eSDocumentItemGroup.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Item Groups", 2, e.Message, DATA_SOURCE_INTERNAL_NAME);
                eSDocumentItemGroup.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                blnSuccess = false;
            }

            // Records and configs are assigned only here. Any failure path returns the document
            // with its error status and message, and without the accumulated records.
            if (blnSuccess)
            {
                eSDocumentItemGroup.dataRecords = lISDocumentRecordItemGroup.ToArray();
                eSDocumentItemGroup.configs = dicConfigs;
                eSDocumentItemGroup.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            return eSDocumentItemGroup;
        }

        /// <summary>
        /// Follows the same single-phase flow as the item group read. It lists matching files,
        /// parses each one, turns every row that has a surcharge ID into a record, and returns all
        /// records only if the last file processed succeeded.
        /// </summary>
        public static ESDocumentSurcharge getSurcharges(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport)
        {
            // Starts as an unknown error. If no file matches the pattern, this status and message
            // are what the caller receives.
            ESDocumentSurcharge eSDocumentSurcharge = new ESDocumentSurcharge(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Surcharges", 5, "", DATA_SOURCE_INTERNAL_NAME), null, null);
            List<ESDRecordSurcharge> lstESDSurcharges = new List<ESDRecordSurcharge>();
            ESDRecordSurcharge eSDSurcharge = null;
            bool blnSuccess = false;
            Dictionary<string, string> dicConfigs = new Dictionary<string, string>();
            Dictionary<string, int> dicDataCols = new Dictionary<string, int>();
            try
            {
                // A non-CSV source makes this cast throw, and the outer catch reports that as
                // incorrect configuration.
                AdaptorDataSourceCSV adaptorDataSourceCSV = (AdaptorDataSourceCSV)dataExport.adaptorDataSource;

                if (Directory.Exists(adaptorDataSourceCSV.folderLocation))
                {
                    // Surcharges from every matching file are gathered into one list.
                    string[] strCSVFiles = Directory.GetFiles(adaptorDataSourceCSV.folderLocation, dataExport.sourceFileLocation);

                    foreach (string strCSVFilePath in strCSVFiles)
                    {
                        string[] strHeaders;
                        DataTable dtbCSVData;
                        string strError;
                        if (UtilsDataParserTextFile.tryParseTextFile(strCSVFilePath, replaceControlChars(adaptorDataSourceCSV.dataRowDelimiter), replaceControlChars(adaptorDataSourceCSV.dataFieldDelimiter), replaceControlChars(adaptorDataSourceCSV.dataFieldEnclosingCharacter), replaceControlChars(adaptorDataSourceCSV.dataFieldEscapingCharacter), true, new string[] { }, out strHeaders, out dtbCSVData, out strError))
                        {
                            // Header positions are taken per file, so files with different column
                            // orders can still be read.
                            dicDataCols = getDataColumns(strHeaders);

                            try
                            {
                                foreach (DataRow dtrCSVRow in dtbCSVData.Rows)
                                {
                                    // The surcharge ID decides whether a row becomes a record.
                                    // Every other field is optional.
                                    if (doesDataRowContainsFieldData("keySurchargeID", dataExport, dicDataCols, dtrCSVRow))
                                    {
                                        eSDSurcharge = new ESDRecordSurcharge();
                                        // The cell is looked up through the trimmed, upper-cased
                                        // mapped column name and copied as text without trimming.
                                        eSDSurcharge.keySurchargeID = dtrCSVRow[dicDataCols[dataExport.getDataMappingSourceField("keySurchargeID").Trim().ToUpper()]].ToString();

                                        // Each optional column is copied only when it is mapped
                                        // and holds data in this row.
                                        if (doesDataRowContainsFieldData("surchargeCode", dataExport, dicDataCols, dtrCSVRow))
                                        {
                                            eSDSurcharge.surchargeCode = dtrCSVRow[dicDataCols[dataExport.getDataMappingSourceField("surchargeCode").Trim().ToUpper()]].ToString();
                                        }
                                        if (doesDataRowContainsFieldData("surchargeLabel", dataExport, dicDataCols, dtrCSVRow))
                                        {
                                            eSDSurcharge.surchargeLabel = dtrCSVRow[dicDataCols[dataExport.getDataMappingSourceField("surchargeLabel").Trim().ToUpper()]].ToString();
                                        }
                                        if (doesDataRowContainsFieldData("description", dataExport, dicDataCols, dtrCSVRow))
                                        {
                                            eSDSurcharge.description = dtrCSVRow[dicDataCols[dataExport.getDataMappingSourceField("description").Trim().ToUpper()]].ToString();
                                        }
                                        if (doesDataRowContainsFieldData("surchargeType", dataExport, dicDataCols, dtrCSVRow))
                                        {
                                            eSDSurcharge.surchargeType = dtrCSVRow[dicDataCols[dataExport.getDataMappingSourceField("surchargeType").Trim().ToUpper()]].ToString();
                                        }
                                        if (doesDataRowContainsFieldData("keyTaxcodeID", dataExport, dicDataCols, dtrCSVRow))
                                        {
                                            eSDSurcharge.keyTaxcodeID = dtrCSVRow[dicDataCols[dataExport.getDataMappingSourceField("keyTaxcodeID").Trim().ToUpper()]].ToString();
                                        }
                                        if (doesDataRowContainsFieldData("alwaysShowInOrders", dataExport, dicDataCols, dtrCSVRow))
                                        {
                                            // The raw cell text is compared as it stands, so the
                                            // outcome depends on exact case and spacing.
                                            string strValue = dtrCSVRow[dicDataCols[dataExport.getDataMappingSourceField("alwaysShowInOrders").Trim().ToUpper()]].ToString();

                                            // Any value other than an exact "Y" is stored as "N".
                                            // "y", "Yes" and " Y" all become "N". When the column
                                            // is absent or empty, the field is left at its
                                            // default.
                                            eSDSurcharge.alwaysShowInOrders = "N";

                                            if (strValue == "Y")
                                            {
                                                eSDSurcharge.alwaysShowInOrders = "Y";
                                            }
                                        }
                                        // Each qualifying row adds one record, so duplicate
                                        // surcharge IDs across rows or files all appear in the
                                        // output.
                                        lstESDSurcharges.Add(eSDSurcharge);
                                    }
                                }

                                // The dataFields config is rebuilt from the export field map after
                                // each file, always to the same value.
                                dicConfigs["dataFields"] = generateColumnList(dataExport.exportFieldMap);
                                // Success reflects only the most recent file. A failure in a later
                                // file clears it and drops every record.
                                blnSuccess = true;
                                eSDocumentSurcharge.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Surcharges", 1, strCSVFilePath, DATA_SOURCE_INTERNAL_NAME);
                            }
                            catch (Exception e)
                            {
                                // An exception while reading rows stops the loop, so the remaining
                                // files are not read.
                                eSDocumentSurcharge.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Surcharges", 4, e.Message, DATA_SOURCE_INTERNAL_NAME);
                                eSDocumentSurcharge.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                blnSuccess = false;
                                break;
                            }
                        }
                        else
                        {
                            // A parse failure on any file aborts the whole read with a processing
                            // error.
                            eSDocumentSurcharge.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Surcharges", 4, "Could not parse the CSV file that was located at: " + strCSVFilePath + " aborted processing any more files.", DATA_SOURCE_INTERNAL_NAME);
                            eSDocumentSurcharge.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                            blnSuccess = false;
                            break;
                        }
                    }
                }
                else
                {
                    // A missing folder is a configuration error, and no files are listed.
                    eSDocumentSurcharge.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Surcharges", 2, "The CSV folder directory could not be found, directory: " + adaptorDataSourceCSV.folderLocation, DATA_SOURCE_INTERNAL_NAME);
                    eSDocumentSurcharge.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                    blnSuccess = false;
                }
            }
            catch (Exception e)
            {
                // Exceptions outside the row loop, such as the cast or the file listing, end up
                // here as incorrect configuration.
                eSDocumentSurcharge.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Surcharges", 2, e.Message, DATA_SOURCE_INTERNAL_NAME);
                eSDocumentSurcharge.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                blnSuccess = false;
            }
            // Records reach the caller only on success. Otherwise the error status and message set
            // above are returned.
            if (blnSuccess)
            {
                eSDocumentSurcharge.dataRecords = lstESDSurcharges.ToArray();
                eSDocumentSurcharge.configs = dicConfigs;
                eSDocumentSurcharge.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }
            return eSDocumentSurcharge;
        }

        /// <summary>
        /// Uses the same file-listing, parsing and per-row mapping flow as the surcharge read. A
        /// row needs data in its payment type ID column to become a record, and the records are
        /// returned only when the last file processed ends in success.
        /// </summary>
        public static ESDocumentPaymentType getPaymentTypes(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport)
        {
            // The initial unknown-error status and code 5 message stand if no file matches the
            // pattern.
            ESDocumentPaymentType eSDocumentPaymentTypes = new ESDocumentPaymentType(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Payment Types", 5, "", DATA_SOURCE_INTERNAL_NAME), null, null);
            List<ESDRecordPaymentType> lstESDPaytypes = new List<ESDRecordPaymentType>();
            ESDRecordPaymentType eSDPayment = null;
            bool blnSuccess = false;
            Dictionary<string, string> dicConfigs = new Dictionary<string, string>();
            Dictionary<string, int> dicDataCols = new Dictionary<string, int>();
            try
            {
                // The cast throws for a non-CSV source, and that becomes an incorrect
                // configuration result in the outer catch.
                AdaptorDataSourceCSV adaptorDataSourceCSV = (AdaptorDataSourceCSV)dataExport.adaptorDataSource;

                if (Directory.Exists(adaptorDataSourceCSV.folderLocation))
                {
                    // Payment types from all files that match the pattern are combined into one
                    // list.
                    string[] strCSVFiles = Directory.GetFiles(adaptorDataSourceCSV.folderLocation, dataExport.sourceFileLocation);

                    foreach (string strCSVFilePath in strCSVFiles)
                    {
                        string[] strHeaders;
                        DataTable dtbCSVData;
                        string strError;
                        if (UtilsDataParserTextFile.tryParseTextFile(strCSVFilePath, replaceControlChars(adaptorDataSourceCSV.dataRowDelimiter), replaceControlChars(adaptorDataSourceCSV.dataFieldDelimiter), replaceControlChars(adaptorDataSourceCSV.dataFieldEnclosingCharacter), replaceControlChars(adaptorDataSourceCSV.dataFieldEscapingCharacter), true, new string[] { }, out strHeaders, out dtbCSVData, out strError))
                        {
                            // Each file's own headers decide the column positions used for its
                            // rows.
                            dicDataCols = getDataColumns(strHeaders);

                            try
                            {
                                foreach (DataRow dtrCSVRow in dtbCSVData.Rows)
                                {
                                    // Rows with no data in the mapped payment type ID column are
                                    // skipped without an error.
                                    if (doesDataRowContainsFieldData("keyPaymentTypeID", dataExport, dicDataCols, dtrCSVRow))
                                    {
                                        eSDPayment = new ESDRecordPaymentType();
                                        // The column is located by the trimmed, upper-cased mapped
                                        // source field name, and the cell text is stored
                                        // untrimmed.
                                        eSDPayment.keyPaymentTypeID = dtrCSVRow[dicDataCols[dataExport.getDataMappingSourceField("keyPaymentTypeID").Trim().ToUpper()]].ToString();

                                        // Code, label, description and method are each copied only
                                        // when mapped and filled in this row.
                                        if (doesDataRowContainsFieldData("paymentTypeCode", dataExport, dicDataCols, dtrCSVRow))
                                        {
                                            eSDPayment.paymentTypeCode = dtrCSVRow[dicDataCols[dataExport.getDataMappingSourceField("paymentTypeCode").Trim().ToUpper()]].ToString();
                                        }
                                        if (doesDataRowContainsFieldData("paymentTypeLabel", dataExport, dicDataCols, dtrCSVRow))
                                        {
                                            eSDPayment.paymentTypeLabel = dtrCSVRow[dicDataCols[dataExport.getDataMappingSourceField("paymentTypeLabel").Trim().ToUpper()]].ToString();
                                        }
                                        if (doesDataRowContainsFieldData("description", dataExport, dicDataCols, dtrCSVRow))
                                        {
                                            eSDPayment.description = dtrCSVRow[dicDataCols[dataExport.getDataMappingSourceField("description").Trim().ToUpper()]].ToString();
                                        }
                                        if (doesDataRowContainsFieldData("paymentMethod", dataExport, dicDataCols, dtrCSVRow))
                                        {
                                            eSDPayment.paymentMethod = dtrCSVRow[dicDataCols[dataExport.getDataMappingSourceField("paymentMethod").Trim().ToUpper()]].ToString();
                                        }
                                        // Rows are added in file order, and duplicate payment type
                                        // IDs are kept.
                                        lstESDPaytypes.Add(eSDPayment);
                                    }
                                }

                                // dataFields is derived from the export field map, so it does not
                                // depend on which file was read.
                                dicConfigs["dataFields"] = generateColumnList(dataExport.exportFieldMap);
                                // A failure in any later file clears this flag, and nothing read
                                // so far is returned.
                                blnSuccess = true;
                                eSDocumentPaymentTypes.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Payment Types", 1, strCSVFilePath, DATA_SOURCE_INTERNAL_NAME);
                            }
                            catch (Exception e)
                            {
                                // A row-processing exception records a processing error and stops
                                // reading the remaining files.
                                eSDocumentPaymentTypes.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Payment Types", 4, e.Message, DATA_SOURCE_INTERNAL_NAME);
                                eSDocumentPaymentTypes.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                blnSuccess = false;
                                break;
                            }
                        }
                        else
                        {
                            // The first file that fails to parse ends the read, and files after it
                            // in the list are never opened.
                            eSDocumentPaymentTypes.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Payment Types", 4, "Could not parse the CSV file that was located at: " + strCSVFilePath + " aborted processing any more files.", DATA_SOURCE_INTERNAL_NAME);
                            eSDocumentPaymentTypes.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                            blnSuccess = false;
                            break;
                        }
                    }
                }
                else
                {
                    // The payment type folder not existing is reported as a configuration error
                    // with code 2.
                    eSDocumentPaymentTypes.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Payment Types", 2, "The CSV folder directory could not be found, directory: " + adaptorDataSourceCSV.folderLocation, DATA_SOURCE_INTERNAL_NAME);
                    eSDocumentPaymentTypes.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                    blnSuccess = false;
                }
            }
            catch (Exception e)
            {
                // Covers failures outside the per-file row loop, such as the cast or an invalid
                // file pattern.
                eSDocumentPaymentTypes.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Payment Types", 2, e.Message, DATA_SOURCE_INTERNAL_NAME);
                eSDocumentPaymentTypes.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                blnSuccess = false;
            }

            // Only a successful run attaches the records and the dataFields config and sets the
            // success status.
            if (blnSuccess)
            {
                eSDocumentPaymentTypes.dataRecords = lstESDPaytypes.ToArray();
                eSDocumentPaymentTypes.configs = dicConfigs;
                eSDocumentPaymentTypes.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            return eSDocumentPaymentTypes;
        }
    }
}
