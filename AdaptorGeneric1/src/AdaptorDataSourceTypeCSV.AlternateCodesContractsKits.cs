/*
 * Reads product alternate codes, customer account contracts and kit components from delimited text
 * files and packs each set into an export document for the connector. Each static method follows
 * the same path: create a document with an unknown-error status, find the files in the data source
 * folder that match the mapping's file pattern, parse each file into a table, map the mapped field
 * names to column positions, and turn qualifying rows into records. A failure replaces the
 * document's message and status and stops the file loop. Records, the dataFields config and the
 * success status are attached only when isSuccess is still true at the end. Contracts first gather
 * product and customer account IDs per contract from two optional extra files, then attach them to
 * contract rows read from the main file.
 */
using ConnectorLibrary;
using EcommerceStandardsDocuments;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace AdaptorGeneric1
{
    public partial class AdaptorDataSourceTypeCSV
    {
        #region "Get" Methods

        /// <summary>
        /// Builds the alternate code export from every file that matches
        /// dataExport.sourceFileLocation in the CSV folder. A row becomes a record only when both
        /// keyProductID and alternateCode have data; the other four fields are optional. If
        /// dataExport is null, or no file matches the pattern, isSuccess stays false and the caller
        /// gets back the starting document with its unknown-error status.
        /// </summary>
        public static ESDocumentAlternateCode getProductAlternateCodes(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport)
        {
            // The document starts in an error state. Only the success block at the end replaces
            // the status, so any path that breaks out early or throws still reports an error.
            ESDocumentAlternateCode exportData = new ESDocumentAlternateCode(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME,
                                                                                                                                                     adaptor.CONNECTOR_EXTERNAL_NAME,
                                                                                                                                                     "Product Alternate Code",
                                                                                                                                                     5,
                                                                                                                                                     String.Empty,
                                                                                                                                                     DATA_SOURCE_INTERNAL_NAME), null, null);
            List<ESDRecordAlternateCode> dataRecords = new List<ESDRecordAlternateCode>();
            ESDRecordAlternateCode dataRecord = null;
            bool isSuccess = false;
            // configs and dataColumnLookup live across all files. The lookup is rebuilt from each
            // file's headers, while configs gains its dataFields entry only after a file's rows
            // have been read.
            Dictionary<string, string> configs = new Dictionary<string, string>();
            Dictionary<string, int> dataColumnLookup = new Dictionary<string, int>();

            try
            {
                if (dataExport != null)
                {
                    // The cast requires the mapping's data source to be the CSV type. Any other
                    // type throws here, and the outer catch reports it as a configuration error.
                    AdaptorDataSourceCSV dataSource = (AdaptorDataSourceCSV)dataExport.adaptorDataSource;

                    if (Directory.Exists(dataSource.folderLocation))
                    {
                        // sourceFileLocation is used as a search pattern inside folderLocation, so
                        // a wildcard can match several files. Each matching file is processed in
                        // turn and adds its rows to the one shared record list.
                        string[] files = Directory.GetFiles(dataSource.folderLocation, dataExport.sourceFileLocation);
                        foreach (string file in files)
                        {
                            //Parse the file data                    
                            string[] columnHeaders;
                            System.Data.DataTable fileDataTable;
                            string parseError;
                            // A parse failure stops the loop at this file. isSuccess is reset to
                            // false, so records already gathered from earlier files are never
                            // attached to the document.
                            if (UtilsDataParserTextFile.tryParseTextFile(file, replaceControlChars(dataSource.dataRowDelimiter), replaceControlChars(dataSource.dataFieldDelimiter), replaceControlChars(dataSource.dataFieldEnclosingCharacter), replaceControlChars(dataSource.dataFieldEscapingCharacter), true, new string[] { }, out columnHeaders, out fileDataTable, out parseError) == false)
                            {
                                exportData.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME,
                                                                                  adaptor.CONNECTOR_EXTERNAL_NAME,
                                                                                  "Product Alternate Code",
                                                                                  4,
                                                                                  "Could not parse the CSV file that was located at: " + file + " aborted processing any more files.",
                                                                                  DATA_SOURCE_INTERNAL_NAME);
                                exportData.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                isSuccess = false;
                                break;
                            }

                            // Headers are mapped to column positions separately for each file, so
                            // files may order their columns differently. The reads below index
                            // this lookup with the mapping's source field name, trimmed and
                            // upper-cased, and a read only finds a column when the lookup holds
                            // that same form.
                            dataColumnLookup = getDataColumns(columnHeaders);

                            try
                            {
                                // Rows that lack either required field are skipped without failing
                                // the file. Every accepted row adds one record, so duplicate rows
                                // produce duplicate records.
                                foreach (System.Data.DataRow rowData in fileDataTable.Rows)
                                {
                                    // make sure this row has minimal data
                                    if (doesDataRowContainsFieldData("keyProductID", dataExport, dataColumnLookup, rowData) &&
                                        doesDataRowContainsFieldData("alternateCode", dataExport, dataColumnLookup, rowData))
                                    {
                                        dataRecord = new ESDRecordAlternateCode();
                                        // Each cell is read through ToString. The containment
                                        // check above always runs first, so a field is only looked
                                        // up once the row has passed the check for it.
                                        dataRecord.keyProductID = rowData[dataColumnLookup[dataExport.getDataMappingSourceField("keyProductID").Trim().ToUpper()]].ToString();
                                        dataRecord.alternateCode = rowData[dataColumnLookup[dataExport.getDataMappingSourceField("alternateCode").Trim().ToUpper()]].ToString();

                                        if (doesDataRowContainsFieldData("isUseCode", dataExport, dataColumnLookup, rowData))
                                        {
                                            dataRecord.isUseCode = rowData[dataColumnLookup[dataExport.getDataMappingSourceField("isUseCode").Trim().ToUpper()]].ToString();
                                            // The comparison is exact and case-sensitive. Y stays
                                            // Y, while y, Yes or 1 all become N. When the column
                                            // has no data, this block does not set the field at
                                            // all.
                                            if (dataRecord.isUseCode != "Y")
                                            {
                                                dataRecord.isUseCode = "N";
                                            }
                                        }

                                        if (doesDataRowContainsFieldData("isSupplierCode", dataExport, dataColumnLookup, rowData))
                                        {
                                            dataRecord.isSupplierCode = rowData[dataColumnLookup[dataExport.getDataMappingSourceField("isSupplierCode").Trim().ToUpper()]].ToString();
                                            // Uses the same rule as isUseCode: any value other
                                            // than an exact Y is stored as N.
                                            if (dataRecord.isSupplierCode != "Y")
                                            {
                                                dataRecord.isSupplierCode = "N";
                                            }
                                        }

                                        if (doesDataRowContainsFieldData("keySupplierAccountID", dataExport, dataColumnLookup, rowData))
                                        {
                                            // Account IDs are copied as written, with no
                                            // normalising, and only when the column has data.
                                            dataRecord.keySupplierAccountID = rowData[dataColumnLookup[dataExport.getDataMappingSourceField("keySupplierAccountID").Trim().ToUpper()]].ToString();
                                        }

                                        if (doesDataRowContainsFieldData("keyCustomerAccountID", dataExport, dataColumnLookup, rowData))
                                        {
                                            dataRecord.keyCustomerAccountID = rowData[dataColumnLookup[dataExport.getDataMappingSourceField("keyCustomerAccountID").Trim().ToUpper()]].ToString();
                                        }

                                        dataRecords.Add(dataRecord);
                                    }
                                }

                                // Add the configs specific to this message
                                configs["dataFields"] = generateColumnList(dataExport.exportFieldMap);

                                // isSuccess is set once per file, so after several files it
                                // reflects the last one processed. A later failure sets it back to
                                // false.
                                isSuccess = true;

                                // Each successful file overwrites the message, so the final
                                // message comes from the last file and carries the mapping's
                                // builtDataQuery text.
                                exportData.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME,
                                                                                  adaptor.CONNECTOR_EXTERNAL_NAME,
                                                                                  "Product Alternate Code",
                                                                                  1,
                                                                                  dataExport.builtDataQuery,
                                                                                  DATA_SOURCE_INTERNAL_NAME);
                            }
                            catch (Exception dataParsingException)
                            {
                                // Any exception thrown while reading rows or building the config
                                // is reported as a data processing error, and no further files are
                                // read.
                                exportData.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME,
                                                                                  adaptor.CONNECTOR_EXTERNAL_NAME,
                                                                                  "Product Alternate Code",
                                                                                  4,
                                                                                  dataParsingException.Message,
                                                                                  DATA_SOURCE_INTERNAL_NAME);
                                exportData.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                isSuccess = false;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // A missing folder counts as a configuration problem, not a data problem,
                        // and no file is opened.
                        exportData.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME,
                                                                          adaptor.CONNECTOR_EXTERNAL_NAME,
                                                                          "Product Alternate Code",
                                                                          2,
                                                                          "The CSV folder directory could not be found, directory: " + dataExport.sourceFileLocation,
                                                                          DATA_SOURCE_INTERNAL_NAME);
                        exportData.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                        isSuccess = false;
                    }
                }
            }
            catch (Exception exceptionEx)
            {
                // Exceptions thrown outside the per-file block, such as a failed cast or a failed
                // folder search, get the configuration-error status.
                exportData.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME,
                                                                  adaptor.CONNECTOR_EXTERNAL_NAME,
                                                                  "Product Alternate Code",
                                                                  2,
                                                                  exceptionEx.Message,
                                                                  DATA_SOURCE_INTERNAL_NAME);
                exportData.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                isSuccess = false;
            }

            // Records and configs reach the document only on success. On any failure the document
            // keeps the values it was built with and the last error message set.
            if (isSuccess == true)
            {
                // Add this message specific configs to the end
                exportData.dataRecords = dataRecords.ToArray();
                exportData.configs = configs;
                exportData.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            return exportData;
        }

        /// <summary>
        /// Builds contract records from three mappings. contractProductExport and
        /// contractCustomerAccountExport are read first into per-contract lists, then
        /// contractExport supplies the contract rows that receive those lists. Each extra mapping
        /// is read only when it is present and marked as a CSV source; if one is skipped, contracts
        /// get no IDs of that kind from this method.
        /// </summary>
        public static ESDocumentCustomerAccountContract getContracts(AdaptorGeneric1 adaptor, AdaptorDataMapping contractExport, AdaptorDataMapping contractCustomerAccountExport, AdaptorDataMapping contractProductExport)
        {
            ESDocumentCustomerAccountContract exportData = new ESDocumentCustomerAccountContract(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME,
                                                                                                                                                                   adaptor.CONNECTOR_EXTERNAL_NAME,
                                                                                                                                                                   "Contract",
                                                                                                                                                                   5,
                                                                                                                                                                   String.Empty,
                                                                                                                                                                   DATA_SOURCE_INTERNAL_NAME), null, null);
            List<ESDRecordCustomerAccountContract> dataRecords = new List<ESDRecordCustomerAccountContract>();
            ESDRecordCustomerAccountContract dataRecord = null;
            bool isSuccess = false;
            Dictionary<string, string> configs = new Dictionary<string, string>();
            Dictionary<string, int> dataColumnLookup = new Dictionary<string, int>();

            // Keyed by contract ID, each value lists product IDs in the order their rows were
            // read, duplicates included. For example, rows (C1,P1), (C1,P2), (C2,P1) give C1 →
            // [P1, P2] and C2 → [P1].
            Dictionary<string, List<string>> dicListPrd = new Dictionary<string, List<string>>();
            // Same shape as dicListPrd, but holds customer account IDs per contract ID.
            Dictionary<string, List<string>> dicListCustAcc = new Dictionary<string, List<string>>();
            // Starts true so that skipped extra sources do not block the main read. Any failure
            // while loading them sets it to false, and then the main contract file is never
            // opened.
            bool isDataLoaded = true;

            try
            {
                // Get contract product file data
                if (contractProductExport != null && contractProductExport.adaptorDataSource != null &&
                    contractProductExport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.CSV)
                {
                    // The dataSourceTypeID check above guards this cast to the CSV type.
                    AdaptorDataSourceCSV dataSource = (AdaptorDataSourceCSV)contractProductExport.adaptorDataSource;

                    if (Directory.Exists(dataSource.folderLocation))
                    {
                        // All matching product files feed the same dictionary, so one contract's
                        // products can come from several files.
                        string[] files = Directory.GetFiles(dataSource.folderLocation, contractProductExport.sourceFileLocation);
                        foreach (string file in files)
                        {
                            //Parse the file data                    
                            string[] columnHeaders;
                            System.Data.DataTable fileDataTable;
                            string parseError;
                            if (UtilsDataParserTextFile.tryParseTextFile(file, replaceControlChars(dataSource.dataRowDelimiter), replaceControlChars(dataSource.dataFieldDelimiter), replaceControlChars(dataSource.dataFieldEnclosingCharacter), replaceControlChars(dataSource.dataFieldEscapingCharacter), true, new string[] { }, out columnHeaders, out fileDataTable, out parseError) == false)
                            {
                                exportData.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME,
                                                                                  adaptor.CONNECTOR_EXTERNAL_NAME,
                                                                                  "Contract",
                                                                                  4,
                                                                                  "Could not parse the CSV file that was located at: " + file + " aborted processing any more files.",
                                                                                  DATA_SOURCE_INTERNAL_NAME);
                                exportData.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                // Only isDataLoaded is cleared here. isSuccess is still false from
                                // its start, so the returned document keeps this error status.
                                isDataLoaded = false;
                                break;
                            }

                            // Each product file builds its own header lookup, and later files
                            // replace it.
                            dataColumnLookup = getDataColumns(columnHeaders);

                            try
                            {
                                string keyContractID;
                                string keyProductID;
                                List<string> listPrds;
                                foreach (System.Data.DataRow rowData in fileDataTable.Rows)
                                {
                                    // make sure this row has minimal data
                                    if (doesDataRowContainsFieldData("keyContractID", contractProductExport, dataColumnLookup, rowData) &&
                                        doesDataRowContainsFieldData("keyProductID", contractProductExport, dataColumnLookup, rowData))
                                    {
                                        // Grab keycontract
                                        keyContractID = rowData[dataColumnLookup[contractProductExport.getDataMappingSourceField("keyContractID").Trim().ToUpper()]].ToString();
                                        keyProductID = rowData[dataColumnLookup[contractProductExport.getDataMappingSourceField("keyProductID").Trim().ToUpper()]].ToString();
                                        // Both values must be non-blank after reading, so cells
                                        // that hold only spaces are dropped here.
                                        if (!string.IsNullOrWhiteSpace(keyContractID) && !string.IsNullOrWhiteSpace(keyProductID))
                                        {
                                            // TryGetValue returns the stored list itself, so
                                            // adding to listPrds updates the dictionary entry
                                            // directly with no write-back.
                                            if (dicListPrd.TryGetValue(keyContractID, out listPrds))
                                            {
                                                // Add to the existing list
                                                listPrds.Add(keyProductID);
                                            }
                                            else
                                            {
                                                // add the single entry combo
                                                dicListPrd.Add(keyContractID, new List<string> { keyProductID });
                                            }
                                        }
                                    }
                                }
                            }
                            catch (Exception dataParsingException)
                            {
                                // The error stops only the product file loop. The customer account
                                // source is still read afterwards, but isDataLoaded stays false,
                                // so the main contract file is skipped.
                                exportData.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME,
                                                                                  adaptor.CONNECTOR_EXTERNAL_NAME,
                                                                                  "Contract",
                                                                                  4,
                                                                                  dataParsingException.Message,
                                                                                  DATA_SOURCE_INTERNAL_NAME);
                                exportData.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                isDataLoaded = false;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // A missing product folder counts as a configuration error and blocks the
                        // main contract read through isDataLoaded.
                        exportData.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME,
                                                                          adaptor.CONNECTOR_EXTERNAL_NAME,
                                                                          "Contract",
                                                                          2,
                                                                          "The CSV folder directory could not be found, directory: " + contractProductExport.sourceFileLocation,
                                                                          DATA_SOURCE_INTERNAL_NAME);
                        exportData.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                        isDataLoaded = false;
                    }
                }

                // Get contract customer account file data
                if (contractCustomerAccountExport != null && contractCustomerAccountExport.adaptorDataSource != null &&
                    contractCustomerAccountExport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.CSV)
                {
                    // Loads customer accounts the same way as products, but reads keyAccountID
                    // into dicListCustAcc. It runs whatever happened with the product file.
                    AdaptorDataSourceCSV dataSource = (AdaptorDataSourceCSV)contractCustomerAccountExport.adaptorDataSource;

                    if (Directory.Exists(dataSource.folderLocation))
                    {
                        string[] files = Directory.GetFiles(dataSource.folderLocation, contractCustomerAccountExport.sourceFileLocation);
                        foreach (string file in files)
                        {
                            //Parse the file data                    
                            string[] columnHeaders;
                            System.Data.DataTable fileDataTable;
                            string parseError;
                            if (UtilsDataParserTextFile.tryParseTextFile(file, replaceControlChars(dataSource.dataRowDelimiter), replaceControlChars(dataSource.dataFieldDelimiter), replaceControlChars(dataSource.dataFieldEnclosingCharacter), replaceControlChars(dataSource.dataFieldEscapingCharacter), true, new string[] { }, out columnHeaders, out fileDataTable, out parseError) == false)
                            {
                                // Loading continues after a product failure, so this message
                                // replaces any earlier product error, and the document reports the
                                // most recent failure.
                                exportData.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME,
                                                                                  adaptor.CONNECTOR_EXTERNAL_NAME,
                                                                                  "Contract",
                                                                                  4,
                                                                                  "Could not parse the CSV file that was located at: " + file + " aborted processing any more files.",
                                                                                  DATA_SOURCE_INTERNAL_NAME);
                                exportData.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                isDataLoaded = false;
                                break;
                            }

                            dataColumnLookup = getDataColumns(columnHeaders);

                            try
                            {
                                string keyContractID;
                                string keyCustomerAcc;
                                List<string> listCustAcc;
                                foreach (System.Data.DataRow rowData in fileDataTable.Rows)
                                {
                                    // make sure this row has minimal data
                                    if (doesDataRowContainsFieldData("keyContractID", contractCustomerAccountExport, dataColumnLookup, rowData) &&
                                        doesDataRowContainsFieldData("keyAccountID", contractCustomerAccountExport, dataColumnLookup, rowData))
                                    {
                                        // Grab keycontract
                                        keyContractID = rowData[dataColumnLookup[contractCustomerAccountExport.getDataMappingSourceField("keyContractID").Trim().ToUpper()]].ToString();
                                        keyCustomerAcc = rowData[dataColumnLookup[contractCustomerAccountExport.getDataMappingSourceField("keyAccountID").Trim().ToUpper()]].ToString();
                                        // Rows with a blank contract ID or account ID after
                                        // reading are dropped, as in the product loop.
                                        if (!string.IsNullOrWhiteSpace(keyContractID) && !string.IsNullOrWhiteSpace(keyCustomerAcc))
                                        {
                                            // The returned list is the stored one, so Add updates
                                            // the entry in place.
                                            if (dicListCustAcc.TryGetValue(keyContractID, out listCustAcc))
                                            {
                                                // Add to the existing list
                                                listCustAcc.Add(keyCustomerAcc);
                                            }
                                            else
                                            {
                                                // add the single entry combo
                                                dicListCustAcc.Add(keyContractID, new List<string> { keyCustomerAcc });
                                            }
                                        }
                                    }
                                }
                            }
                            catch (Exception dataParsingException)
                            {
                                exportData.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME,
                                                                                  adaptor.CONNECTOR_EXTERNAL_NAME,
                                                                                  "Contract",
                                                                                  4,
                                                                                  dataParsingException.Message,
                                                                                  DATA_SOURCE_INTERNAL_NAME);
                                exportData.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                isDataLoaded = false;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Like the product branch, a missing folder blocks the main read by
                        // clearing isDataLoaded.
                        exportData.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME,
                                                                          adaptor.CONNECTOR_EXTERNAL_NAME,
                                                                          "Contract",
                                                                          2,
                                                                          "The CSV folder directory could not be found, directory: " + contractCustomerAccountExport.sourceFileLocation,
                                                                          DATA_SOURCE_INTERNAL_NAME);
                        exportData.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                        isDataLoaded = false;
                    }
                }

                // Start output
                if (isDataLoaded == true)
                {
                    // Unlike the extra sources, contractExport is not type-checked or null-checked
                    // before this cast. A mismatch throws and is reported by the outer catch as a
                    // configuration error.
                    AdaptorDataSourceCSV dataSource = (AdaptorDataSourceCSV)contractExport.adaptorDataSource;

                    if (Directory.Exists(dataSource.folderLocation))
                    {
                        // Every matching contract file adds records to the same list, and the
                        // dictionaries built above are shared by all of them.
                        string[] files = Directory.GetFiles(dataSource.folderLocation, contractExport.sourceFileLocation);
                        foreach (string file in files)
                        {
                            //Parse the file data                    
                            string[] columnHeaders;
                            System.Data.DataTable fileDataTable;
                            string parseError;
                            if (UtilsDataParserTextFile.tryParseTextFile(file, replaceControlChars(dataSource.dataRowDelimiter), replaceControlChars(dataSource.dataFieldDelimiter), replaceControlChars(dataSource.dataFieldEnclosingCharacter), replaceControlChars(dataSource.dataFieldEscapingCharacter), true, new string[] { }, out columnHeaders, out fileDataTable, out parseError) == false)
                            {
                                exportData.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME,
                                                                                  adaptor.CONNECTOR_EXTERNAL_NAME,
                                                                                  "Contract",
                                                                                  4,
                                                                                  "Could not parse the CSV file that was located at: " + file + " aborted processing any more files.",
                                                                                  DATA_SOURCE_INTERNAL_NAME);
                                exportData.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                isSuccess = false;
                                // Records already built from earlier contract files are discarded,
                                // because only a final isSuccess of true attaches them.
                                break;
                            }

                            dataColumnLookup = getDataColumns(columnHeaders);

                            try
                            {
                                // Unlike the other loops, no field is required here. Every row
                                // yields a record, and a field with no data is simply not set.
                                foreach (System.Data.DataRow rowData in fileDataTable.Rows)
                                {
                                    dataRecord = new ESDRecordCustomerAccountContract();

                                    if (doesDataRowContainsFieldData("keyContractID", contractExport, dataColumnLookup, rowData))
                                    {
                                        dataRecord.keyContractID = rowData[dataColumnLookup[contractExport.getDataMappingSourceField("keyContractID").Trim().ToUpper()]].ToString();
                                    }
                                    if (doesDataRowContainsFieldData("contractCode", contractExport, dataColumnLookup, rowData))
                                    {
                                        dataRecord.contractCode = rowData[dataColumnLookup[contractExport.getDataMappingSourceField("contractCode").Trim().ToUpper()]].ToString();
                                    }
                                    if (doesDataRowContainsFieldData("description", contractExport, dataColumnLookup, rowData))
                                    {
                                        dataRecord.description = rowData[dataColumnLookup[contractExport.getDataMappingSourceField("description").Trim().ToUpper()]].ToString();
                                    }
                                    if (doesDataRowContainsFieldData("type", contractExport, dataColumnLookup, rowData))
                                    {
                                        dataRecord.type = rowData[dataColumnLookup[contractExport.getDataMappingSourceField("type").Trim().ToUpper()]].ToString();
                                    }
                                    if (doesDataRowContainsFieldData("expireDate", contractExport, dataColumnLookup, rowData))
                                    {
                                        // A whole number is taken as milliseconds since the Unix
                                        // epoch and stored unchanged, so 1700000000000 stays
                                        // 1700000000000. Any other text is parsed as a date with
                                        // the current culture and turned into epoch milliseconds:
                                        // midnight one day after the epoch gives 86400000. Text
                                        // that cannot be parsed falls back to the far-future date
                                        // below.
                                        String expireDateText = rowData[dataColumnLookup[contractExport.getDataMappingSourceField("expireDate").Trim().ToUpper()]].ToString();
                                        long dateVal = 0;
                                        if (long.TryParse(expireDateText, out dateVal))
                                        {
                                            dataRecord.expireDate = dateVal;
                                        }
                                        else
                                        {
                                            // set default and then attempt to parse it
                                            try
                                            {
                                                // The subtraction gives the time since the epoch,
                                                // and TotalMilliseconds is cast to long, which drops
                                                // any fraction of a millisecond.
                                                dataRecord.expireDate = (long)(DateTime.Parse(expireDateText) - new DateTime(1970, 1, 1)).TotalMilliseconds;
                                            }
                                            catch
                                            {
                                                // The fallback stops one bad date from aborting the
                                                // whole file. It stores the epoch-millisecond count
                                                // of this fixed far-future date.
                                                dataRecord.expireDate = (long)(new DateTime(9999, 12, 12) - new DateTime(1970, 1, 1)).TotalMilliseconds;
                                            }
                                        }
                                    }
                                    if (doesDataRowContainsFieldData("forceContractPrice", contractExport, dataColumnLookup, rowData))
                                    {
                                        String forceContractPriceText = rowData[dataColumnLookup[contractExport.getDataMappingSourceField("forceContractPrice").Trim().ToUpper()]].ToString();
                                        // Set to N whenever the column has data, and becomes Y
                                        // only for an exact, case-sensitive Y.
                                        dataRecord.forceContractPrice = "N";
                                        if (forceContractPriceText == "Y")
                                        {
                                            dataRecord.forceContractPrice = "Y";
                                        }
                                    }

                                    // Setup Key IDs
                                    List<string> ids;
                                    // The contract ID read above links this row to the lists from
                                    // the extra files. When no entry matches, keyProductIDs is
                                    // left unset here.
                                    if (dicListPrd.TryGetValue(dataRecord.keyContractID, out ids))
                                    {
                                        // ToArray copies the gathered list, so the record gets its
                                        // own array.
                                        dataRecord.keyProductIDs = ids.ToArray();
                                    }

                                    if (dicListCustAcc.TryGetValue(dataRecord.keyContractID, out ids))
                                    {
                                        // Account IDs attach the same way, and each kind is
                                        // matched on its own: a contract can receive products,
                                        // accounts, both or neither.
                                        dataRecord.keyAccountIDs = ids.ToArray();
                                    }

                                    dataRecords.Add(dataRecord);
                                }

                                // Add the configs specific to this message
                                configs["dataFields"] = generateColumnList(contractExport.exportFieldMap);

                                // As in the other methods, isSuccess reflects only the last
                                // contract file processed.
                                isSuccess = true;

                                // The success message carries the contract mapping's file pattern,
                                // while the other two methods use the built query text and the
                                // file path.
                                exportData.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME,
                                                                                  adaptor.CONNECTOR_EXTERNAL_NAME,
                                                                                  "Contract",
                                                                                  1,
                                                                                  contractExport.sourceFileLocation,
                                                                                  DATA_SOURCE_INTERNAL_NAME);
                            }
                            catch (Exception dataParsingException)
                            {
                                // An exception while building contract rows stops further contract
                                // files and reports a data processing error.
                                exportData.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME,
                                                                                  adaptor.CONNECTOR_EXTERNAL_NAME,
                                                                                  "Contract",
                                                                                  4,
                                                                                  dataParsingException.Message,
                                                                                  DATA_SOURCE_INTERNAL_NAME);
                                exportData.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                isSuccess = false;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // The message names the file pattern, while the folder that was tested is
                        // the data source's folderLocation.
                        exportData.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME,
                                                                          adaptor.CONNECTOR_EXTERNAL_NAME,
                                                                          "Contract",
                                                                          2,
                                                                          "The CSV folder directory could not be found, directory: " + contractExport.sourceFileLocation,
                                                                          DATA_SOURCE_INTERNAL_NAME);
                        exportData.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                        isSuccess = false;
                    }
                }
            }
            catch (Exception exceptionEx)
            {
                // Exceptions from any of the three loading phases that escape the per-file catches
                // end here with the configuration-error status.
                exportData.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME,
                                                                  adaptor.CONNECTOR_EXTERNAL_NAME,
                                                                  "Contract",
                                                                  2,
                                                                  exceptionEx.Message,
                                                                  DATA_SOURCE_INTERNAL_NAME);
                exportData.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                isSuccess = false;
            }

            // The lists gathered from the extra files are only ever used through the contract
            // records; nothing else from them is added to the document.
            if (isSuccess == true)
            {
                // Add this message specific configs to the end
                exportData.dataRecords = dataRecords.ToArray();
                exportData.configs = configs;
                exportData.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            return exportData;
        }

        /// <summary>
        /// Builds kit component records, one per row that names both the kit product and the
        /// component product. Unlike the alternate code method, dataExport is used without a null
        /// check, so a null mapping reaches the outer catch and is reported as a configuration
        /// error.
        /// </summary>
        public static ESDocumentKit getKits(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport)
        {
            ESDocumentKit exportData = new ESDocumentKit(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME,
                                                                                                                                adaptor.CONNECTOR_EXTERNAL_NAME,
                                                                                                                                "Kit",
                                                                                                                                5,
                                                                                                                                String.Empty,
                                                                                                                                DATA_SOURCE_INTERNAL_NAME), null, null);
            List<ESDRecordKitComponent> dataRecords = new List<ESDRecordKitComponent>();
            ESDRecordKitComponent dataRecord = null;
            bool isSuccess = false;
            Dictionary<string, string> configs = new Dictionary<string, string>();
            Dictionary<string, int> dataColumnLookup = new Dictionary<string, int>();

            try
            {
                // The cast requires a CSV data source; any other type throws and the outer catch
                // reports it.
                AdaptorDataSourceCSV dataSource = (AdaptorDataSourceCSV)dataExport.adaptorDataSource;

                if (Directory.Exists(dataSource.folderLocation))
                {
                    // Each file matching the pattern adds its rows to one list, so a kit's
                    // components can be spread over several files.
                    string[] files = Directory.GetFiles(dataSource.folderLocation, dataExport.sourceFileLocation);
                    foreach (string file in files)
                    {
                        //Parse the file data                    
                        string[] columnHeaders;
                        System.Data.DataTable fileDataTable;
                        string parseError;
                        // A file that cannot be parsed ends processing, and records from files
                        // already read are discarded.
                        if (UtilsDataParserTextFile.tryParseTextFile(file, replaceControlChars(dataSource.dataRowDelimiter), replaceControlChars(dataSource.dataFieldDelimiter), replaceControlChars(dataSource.dataFieldEnclosingCharacter), replaceControlChars(dataSource.dataFieldEscapingCharacter), true, new string[] { }, out columnHeaders, out fileDataTable, out parseError) == false)
                        {
                            exportData.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME,
                                                                              adaptor.CONNECTOR_EXTERNAL_NAME,
                                                                              "Kit",
                                                                              4,
                                                                              "Could not parse the CSV file that was located at: " + file + " aborted processing any more files.",
                                                                              DATA_SOURCE_INTERNAL_NAME);
                            exportData.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                            isSuccess = false;
                            break;
                        }

                        // The column lookup is rebuilt for each file's own header order.
                        dataColumnLookup = getDataColumns(columnHeaders);

                        try
                        {
                            // Each row is one kit-to-component link, so a kit with three
                            // components needs three rows, each giving the kit ID.
                            foreach (System.Data.DataRow rowData in fileDataTable.Rows)
                            {
                                // make sure this row has minimal data
                                if (doesDataRowContainsFieldData("keyKitProductID", dataExport, dataColumnLookup, rowData) &&
                                    doesDataRowContainsFieldData("keyComponentProductID", dataExport, dataColumnLookup, rowData))
                                {
                                    dataRecord = new ESDRecordKitComponent();
                                    dataRecord.keyKitProductID = rowData[dataColumnLookup[dataExport.getDataMappingSourceField("keyKitProductID").Trim().ToUpper()]].ToString();
                                    dataRecord.keyComponentProductID = rowData[dataColumnLookup[dataExport.getDataMappingSourceField("keyComponentProductID").Trim().ToUpper()]].ToString();

                                    if (doesDataRowContainsFieldData("ordering", dataExport, dataColumnLookup, rowData))
                                    {
                                        try
                                        {
                                            // Convert.ToInt32 on the text accepts only whole
                                            // numbers within int range: 3 gives 3, while 2.5, abc
                                            // or an overflowing value throw and set ordering to 0.
                                            dataRecord.ordering = Convert.ToInt32(rowData[dataColumnLookup[dataExport.getDataMappingSourceField("ordering").Trim().ToUpper()]].ToString());
                                        }
                                        catch (Exception)
                                        {
                                            dataRecord.ordering = 0;
                                        }
                                    }

                                    if (doesDataRowContainsFieldData("quantity", dataExport, dataColumnLookup, rowData))
                                    {
                                        try
                                        {
                                            // Convert.ToDecimal parses with the current culture,
                                            // so the same text can give different results on
                                            // machines with different settings. Text that fails to
                                            // parse sets quantity to 0, not an error.
                                            dataRecord.quantity = Convert.ToDecimal(rowData[dataColumnLookup[dataExport.getDataMappingSourceField("quantity").Trim().ToUpper()]].ToString());
                                        }
                                        catch (Exception)
                                        {
                                            dataRecord.quantity = decimal.Zero;
                                        }
                                    }

                                    dataRecords.Add(dataRecord);
                                }
                            }

                            // Add the configs specific to this message
                            configs["dataFields"] = generateColumnList(dataExport.exportFieldMap);

                            // isSuccess follows the last file processed, as in the other methods.
                            isSuccess = true;

                            // The success message carries the path of the file just read, so after
                            // several files it names the last one.
                            exportData.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME,
                                                                              adaptor.CONNECTOR_EXTERNAL_NAME,
                                                                              "Kit",
                                                                              1,
                                                                              file,
                                                                              DATA_SOURCE_INTERNAL_NAME);
                        }
                        catch (Exception dataParsingException)
                        {
                            // Any exception while reading kit rows is reported as a data
                            // processing error and stops further files.
                            exportData.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME,
                                                                              adaptor.CONNECTOR_EXTERNAL_NAME,
                                                                              "Kit",
                                                                              4,
                                                                              dataParsingException.Message,
                                                                              DATA_SOURCE_INTERNAL_NAME);
                            exportData.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                            isSuccess = false;
                            break;
                        }
                    }
                }
                else
                {
                    // A missing folder counts as a configuration error and no files are read.
                    exportData.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME,
                                                                      adaptor.CONNECTOR_EXTERNAL_NAME,
                                                                      "Kit",
                                                                      2,
                                                                      "The CSV folder directory could not be found, directory: " + dataExport.sourceFileLocation,
                                                                      DATA_SOURCE_INTERNAL_NAME);
                    exportData.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                    isSuccess = false;
                }
            }
            catch (Exception exceptionEx)
            {
                // Catches the cast failure, a null mapping and failures in the folder search, all
                // reported with the configuration-error status.
                exportData.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME,
                                                                  adaptor.CONNECTOR_EXTERNAL_NAME,
                                                                  "Kit",
                                                                  2,
                                                                  exceptionEx.Message,
                                                                  DATA_SOURCE_INTERNAL_NAME);
                exportData.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                isSuccess = false;
            }

            // If no file matched the pattern, isSuccess was never set, and the starting document
            // with its unknown-error status is returned.
            if (isSuccess == true)
            {
                // Add this message specific configs to the end
                exportData.dataRecords = dataRecords.ToArray();
                exportData.configs = configs;
                exportData.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            return exportData;
        }
        #endregion
    }
}
