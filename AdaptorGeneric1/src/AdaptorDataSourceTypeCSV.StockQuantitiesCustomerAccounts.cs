/*
 * Reads delimited text files from a configured folder and turns their rows into two kinds of
 * export documents: product stock quantities and customer accounts. Each method starts from a
 * document marked as an unknown error. It parses every file matching the mapping's file pattern,
 * builds a column-name-to-index map per file, and copies mapped fields into records. Records are
 * attached and success is set only if every file parsed and processed; any failure stops further
 * files and leaves a message and error status instead. The customer account method first reads
 * optional location and payment-type files into per-account lookups, then reads the account files
 * and attaches the looked-up IDs to each account.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.IO;

using ConnectorLibrary;
using EcommerceStandardsDocuments;

namespace AdaptorGeneric1
{
    public partial class AdaptorDataSourceTypeCSV
    {
        /// <summary>
        /// getProductStockQuantities
        /// 
        /// This method will will Query the data source to being an StockQuantity document.
        /// This method will use the product fields defined to export data from and return in list.
        /// </summary>
        public static ESDocumentStockQuantity getProductStockQuantities(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, string keyProductID, string obtainAll)
        {
            // The document starts out as an unknown error with the message built using code 5. If
            // no file matches the pattern, the file loop never runs and this initial state is what
            // gets returned.
            ESDocumentStockQuantity tESDocumentStockQuantity = new ESDocumentStockQuantity(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Stock Quantity", 5, "", AdaptorDataSourceTypeCSV.DATA_SOURCE_INTERNAL_NAME));
            // Records from every matching file accumulate in this one list. It is copied into the
            // document only at the end, and only if the whole run succeeded.
            List<ESDRecordStockQuantity> postESDRecordStockQuantityList = new List<ESDRecordStockQuantity>();
            ESDRecordStockQuantity postESDRecordStockQuantity = null;

            // This flag is set true after each file is fully processed and set false by any
            // failure. Only its final value decides whether records are published.
            bool processSuccess = false;
            // This collection becomes the document's configs on success. It holds the "dataFields"
            // entry built from the export field map.
            Dictionary<string, string> tNameValueCollection = new Dictionary<string, string>();

            // Maps a column name to its index in the current file. The lookups below index it with
            // the mapped source field name trimmed and upper-cased, so it is rebuilt from each
            // file's parsed row.
            Dictionary<string, int> dataColumnNames = new Dictionary<string, int>();

            try
            {
                // A data source that is not an AdaptorDataSourceCSV makes this cast throw. The
                // outer catch then reports it as an incorrect configuration.
                AdaptorDataSourceCSV tAdaptorDataSourceCSV = (AdaptorDataSourceCSV)dataExport.adaptorDataSource;
                if (System.IO.Directory.Exists(tAdaptorDataSourceCSV.folderLocation))
                {
                    // sourceFileLocation is used as a file-name search pattern within the folder,
                    // so several files can match. Each file's rows are added to the same record
                    // list.
                    string[] sourceFiles = System.IO.Directory.GetFiles(tAdaptorDataSourceCSV.folderLocation, dataExport.sourceFileLocation);
                    foreach (string tFile in sourceFiles)
                    {
                        string[] parsedRow;
                        DataTable tResultData;
                        string tErrorMessage;

                        // Each delimiter setting is passed through replaceControlChars before
                        // parsing. When parsing fails, the else branch reports the file path and
                        // abandons all remaining files.
                        if (UtilsDataParserTextFile.tryParseTextFile(tFile, replaceControlChars(tAdaptorDataSourceCSV.dataRowDelimiter), replaceControlChars(tAdaptorDataSourceCSV.dataFieldDelimiter), replaceControlChars(tAdaptorDataSourceCSV.dataFieldEnclosingCharacter), replaceControlChars(tAdaptorDataSourceCSV.dataFieldEscapingCharacter), true, new string[0], out parsedRow, out tResultData, out tErrorMessage))
                        {
                            // The map is rebuilt for each file so that files with different column
                            // orders still resolve each mapped field to the right index.
                            dataColumnNames = getDataColumns(parsedRow);

                            // This try covers the whole row loop. The first exception in any row
                            // aborts this file and all later files, and reports a processing
                            // error.
                            try
                            {
                                foreach (DataRow tRow in tResultData.Rows)
                                {
                                    // can't have a record with out the SKU
                                    if (doesDataRowContainsFieldData("keyProductID", dataExport, dataColumnNames, tRow))
                                    {
                                        postESDRecordStockQuantity = new ESDRecordStockQuantity();

                                        // The product ID is read before the filter below because
                                        // the filter compares against it. Example: a mapping
                                        // source field " sku " becomes "SKU", which selects that
                                        // column's index in the row.
                                        postESDRecordStockQuantity.keyProductID = tRow[dataColumnNames[dataExport.getDataMappingSourceField("keyProductID").Trim().ToUpper()]].ToString();

                                        // With obtainAll "Y", every row that has a product ID is
                                        // kept. Otherwise only rows whose ID equals keyProductID
                                        // exactly are kept. The comparison is case-sensitive, so
                                        // "ab1" does not match "AB1", and "y" does not count as
                                        // "Y".
                                        if (obtainAll == "Y" || postESDRecordStockQuantity.keyProductID == keyProductID)
                                        {
                                            // Each quantity is optional and is only set when its
                                            // column holds data. A value that Convert.ToDecimal
                                            // cannot handle, such as "n/a" or one too large for
                                            // decimal, becomes 0 instead of failing the row.
                                            if (doesDataRowContainsFieldData("qtyAvailable", dataExport, dataColumnNames, tRow))
                                            {
                                                try
                                                {
                                                    // Convert.ToDecimal parses with the current culture,
                                                    // so a value such as "12.5" depends on the machine's
                                                    // decimal separator.
                                                    postESDRecordStockQuantity.qtyAvailable = Convert.ToDecimal(tRow[dataColumnNames[dataExport.getDataMappingSourceField("qtyAvailable").Trim().ToUpper()]].ToString());
                                                }
                                                catch (Exception)
                                                {
                                                    postESDRecordStockQuantity.qtyAvailable = 0;
                                                }
                                            }

                                            // The remaining quantity fields below repeat the same
                                            // pattern: they are read only when present and fall
                                            // back to 0 on a conversion error.
                                            if (doesDataRowContainsFieldData("qtyOnHand", dataExport, dataColumnNames, tRow))
                                            {
                                                try
                                                {
                                                    postESDRecordStockQuantity.qtyOnHand = Convert.ToDecimal(tRow[dataColumnNames[dataExport.getDataMappingSourceField("qtyOnHand").Trim().ToUpper()]].ToString());
                                                }
                                                catch (Exception)
                                                {
                                                    postESDRecordStockQuantity.qtyOnHand = 0;
                                                }
                                            }

                                            if (doesDataRowContainsFieldData("qtyOrdered", dataExport, dataColumnNames, tRow))
                                            {
                                                try
                                                {
                                                    postESDRecordStockQuantity.qtyOrdered = Convert.ToDecimal(tRow[dataColumnNames[dataExport.getDataMappingSourceField("qtyOrdered").Trim().ToUpper()]].ToString());
                                                }
                                                catch (Exception)
                                                {
                                                    postESDRecordStockQuantity.qtyOrdered = 0;
                                                }
                                            }

                                            if (doesDataRowContainsFieldData("qtyOrderable", dataExport, dataColumnNames, tRow))
                                            {
                                                try
                                                {
                                                    postESDRecordStockQuantity.qtyOrderable = Convert.ToDecimal(tRow[dataColumnNames[dataExport.getDataMappingSourceField("qtyOrderable").Trim().ToUpper()]].ToString());
                                                }
                                                catch (Exception)
                                                {
                                                    postESDRecordStockQuantity.qtyOrderable = 0;
                                                }
                                            }

                                            if (doesDataRowContainsFieldData("qtyBackordered", dataExport, dataColumnNames, tRow))
                                            {
                                                try
                                                {
                                                    postESDRecordStockQuantity.qtyBackordered = Convert.ToDecimal(tRow[dataColumnNames[dataExport.getDataMappingSourceField("qtyBackordered").Trim().ToUpper()]].ToString());
                                                }
                                                catch (Exception)
                                                {
                                                    postESDRecordStockQuantity.qtyBackordered = 0;
                                                }
                                            }

                                            if (doesDataRowContainsFieldData("qtyReserved", dataExport, dataColumnNames, tRow))
                                            {
                                                try
                                                {
                                                    postESDRecordStockQuantity.qtyReserved = Convert.ToDecimal(tRow[dataColumnNames[dataExport.getDataMappingSourceField("qtyReserved").Trim().ToUpper()]].ToString());
                                                }
                                                catch (Exception)
                                                {
                                                    postESDRecordStockQuantity.qtyReserved = 0;
                                                }
                                            }

                                            if (doesDataRowContainsFieldData("qtyConsigned", dataExport, dataColumnNames, tRow))
                                            {
                                                try
                                                {
                                                    postESDRecordStockQuantity.qtyConsigned = Convert.ToDecimal(tRow[dataColumnNames[dataExport.getDataMappingSourceField("qtyConsigned").Trim().ToUpper()]].ToString());
                                                }
                                                catch (Exception)
                                                {
                                                    postESDRecordStockQuantity.qtyConsigned = 0;
                                                }
                                            }

                                            // Rows with the same product ID are not merged. Each
                                            // matching row becomes its own record.
                                            postESDRecordStockQuantityList.Add(postESDRecordStockQuantity);
                                        }
                                    }
                                }

                                // This is rewritten after every file with the same value, since it
                                // depends only on the export field map.
                                tNameValueCollection["dataFields"] = generateColumnList(dataExport.exportFieldMap);

                                // A success here can still be undone by a later file that fails.
                                // In that case the records gathered from earlier files are
                                // discarded.
                                processSuccess = true;

                                // The success message carries the mapping's built data query and
                                // uses code 1.
                                tESDocumentStockQuantity.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Stock Quantity", 1, dataExport.builtDataQuery, AdaptorDataSourceTypeCSV.DATA_SOURCE_INTERNAL_NAME);
                            }
                            catch (Exception e)
                            {
                                // A processing error is reported with the exception text and code
                                // 4. The break stops the loop over files.
                                tESDocumentStockQuantity.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Stock Quantity", 4, e.Message, AdaptorDataSourceTypeCSV.DATA_SOURCE_INTERNAL_NAME);
                                tESDocumentStockQuantity.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;

                                processSuccess = false;
                                break;
                            }
                        }
                        else
                        {
                            // A parse failure reports the file path and code 4, and stops
                            // processing any further files.
                            tESDocumentStockQuantity.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Stock Quantity", 4, "Could not parse the CSV file that was located at: " + tFile + " aborted processing any more files.", AdaptorDataSourceTypeCSV.DATA_SOURCE_INTERNAL_NAME);
                            tESDocumentStockQuantity.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;

                            processSuccess = false;
                            break;
                        }
                    }
                }
                else
                {
                    // A missing folder counts as a configuration problem (code 2). No files are
                    // read in that case.
                    tESDocumentStockQuantity.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Stock Quantity", 2, "The CSV folder directory could not be found, directory: " + tAdaptorDataSourceCSV.folderLocation, AdaptorDataSourceTypeCSV.DATA_SOURCE_INTERNAL_NAME);
                    tESDocumentStockQuantity.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;

                    processSuccess = false;
                }
            }
            catch (Exception e)
            {
                // Any exception escaping the inner handling, such as a failed cast or a
                // file-listing error, is reported as an incorrect configuration with the exception
                // message.
                tESDocumentStockQuantity.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Stock Quantity", 2, e.Message, AdaptorDataSourceTypeCSV.DATA_SOURCE_INTERNAL_NAME);
                tESDocumentStockQuantity.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;

                processSuccess = false;
            }

            // Records and configs are attached only on full success. On failure the document keeps
            // the error message and status set above, and carries no records.
            if (processSuccess)
            {
                tESDocumentStockQuantity.dataRecords = postESDRecordStockQuantityList.ToArray();
                tESDocumentStockQuantity.configs = tNameValueCollection;
                tESDocumentStockQuantity.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            return tESDocumentStockQuantity;
        }

        /// <summary>
        /// getCustomerAccounts
        /// 
        /// This method will will Query the data source and process locations and payment types, 
        /// then Query the data source to being a Customer Account document.
        /// This method will use the document fields defined to export data from and return in list.
        /// </summary>
        public static ESDocumentCustomerAccount getCustomerAccounts(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, AdaptorDataMapping locationCustomerAccountExport, AdaptorDataMapping customerAccountPaymentTypesExport)
        {
            // The document starts as an unknown error. It stays that way if the account file
            // pattern matches nothing, or if both lookups are skipped and no account file is
            // found.
            ESDocumentCustomerAccount tESDocumentCustomerAccount = new ESDocumentCustomerAccount(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account", 5, "", AdaptorDataSourceTypeCSV.DATA_SOURCE_INTERNAL_NAME));
            List<ESDRecordCustomerAccount> postESDRecordCustomerAccountList = new List<ESDRecordCustomerAccount>();
            ESDRecordCustomerAccount postESDRecordCustomerAccount = null;

            bool processSuccess = false;
            Dictionary<string, string> tNameValueCollection = new Dictionary<string, string>();

            Dictionary<string, int> dataColumnNames = new Dictionary<string, int>();

            // mapped by customer account filled with the locations...
            Dictionary<string, List<string>> mcaLocations = new Dictionary<string, List<string>>();
            // Holds payment type IDs keyed by upper-cased account ID. It is filled like the
            // location map above and read when each account record is built.
            Dictionary<string, List<string>> mcaPaymentTypes = new Dictionary<string, List<string>>();
            // One variable is reused for each of the three data sources in turn: locations,
            // payment types, then the accounts themselves.
            AdaptorDataSourceCSV tAdaptorDataSourceCSV;

            // whether the location and payment type lookups were read without problems
            bool lookupsSuccess = true;

            // One outer try covers the two lookup reads and the account read. Any exception not
            // caught by the inner handlers ends up as an incorrect configuration error.
            try
            {
                // The location lookup is optional. With no mapping or no data source, accounts
                // simply get no location IDs.
                if (locationCustomerAccountExport != null && locationCustomerAccountExport.adaptorDataSource != null)
                {
                    // Only a CSV-typed data source is read here. Other types are skipped without
                    // an error, which leaves the location map empty.
                    if (locationCustomerAccountExport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.CSV)
                    {
                        tAdaptorDataSourceCSV = (AdaptorDataSourceCSV)locationCustomerAccountExport.adaptorDataSource;
                        if (System.IO.Directory.Exists(tAdaptorDataSourceCSV.folderLocation))
                        {
                            // The location mapping's own file pattern is used, so several location
                            // files can contribute to the same map.
                            string[] sourceFiles = System.IO.Directory.GetFiles(tAdaptorDataSourceCSV.folderLocation, locationCustomerAccountExport.sourceFileLocation);
                            foreach (string tFile in sourceFiles)
                            {
                                string[] parsedRow;
                                DataTable tResultData;
                                string tErrorMessage;

                                if (UtilsDataParserTextFile.tryParseTextFile(tFile, replaceControlChars(tAdaptorDataSourceCSV.dataRowDelimiter), replaceControlChars(tAdaptorDataSourceCSV.dataFieldDelimiter), replaceControlChars(tAdaptorDataSourceCSV.dataFieldEnclosingCharacter), replaceControlChars(tAdaptorDataSourceCSV.dataFieldEscapingCharacter), true, new string[0], out parsedRow, out tResultData, out tErrorMessage))
                                {
                                    // Column names are rebuilt for the location file. The same
                                    // dictionary is reused later for payment-type and account
                                    // files.
                                    dataColumnNames = getDataColumns(parsedRow);

                                    try
                                    {
                                        foreach (DataRow tRow in tResultData.Rows)
                                        {
                                            // check for valid entry
                                            if (doesDataRowContainsFieldData("keyLocationID", locationCustomerAccountExport, dataColumnNames, tRow) && doesDataRowContainsFieldData("keyAccountID", locationCustomerAccountExport, dataColumnNames, tRow))
                                            {
                                                // The location file identifies the account through
                                                // the "keyAccountID" mapping. The payment-type file
                                                // below uses "keyCustomerAccountID" instead.
                                                string lID = tRow[dataColumnNames[locationCustomerAccountExport.getDataMappingSourceField("keyLocationID").Trim().ToUpper()]].ToString();
                                                string mcaID = tRow[dataColumnNames[locationCustomerAccountExport.getDataMappingSourceField("keyAccountID").Trim().ToUpper()]].ToString();
                                                // Rows whose location or account ID is blank or
                                                // whitespace only are ignored silently and do not
                                                // cause an error.
                                                if (!string.IsNullOrWhiteSpace(lID) && !string.IsNullOrWhiteSpace(mcaID))
                                                {
                                                    List<string> locationIDs;

                                                    // Keys are upper-cased so that account IDs match
                                                    // regardless of case. Example: rows ("c1", "L1") and
                                                    // ("C1", "L2") produce the entry "C1" → ["L1",
                                                    // "L2"].
                                                    if (mcaLocations.TryGetValue(mcaID.ToUpper(), out locationIDs))
                                                    {
                                                        // Location IDs keep their original case. A location
                                                        // listed twice for an account appears twice.
                                                        locationIDs.Add(lID);
                                                    }
                                                    else
                                                    {
                                                        mcaLocations.Add(mcaID.ToUpper(), new List<string>() { lID });
                                                    }
                                                }
                                            }
                                        }

                                    }
                                    catch (Exception e)
                                    {
                                        tESDocumentCustomerAccount.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account", 4, e.Message, AdaptorDataSourceTypeCSV.DATA_SOURCE_INTERNAL_NAME);
                                        tESDocumentCustomerAccount.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;

                                        lookupsSuccess = false;
                                        // A processing error in a location file sets
                                        // lookupsSuccess false. That skips both the payment-type
                                        // lookup and the account read, so no records are produced.
                                        break;
                                    }
                                }
                                else
                                {
                                    // A location file that cannot be parsed blocks the whole
                                    // export, just like a processing error.
                                    tESDocumentCustomerAccount.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account", 4, "Could not parse the CSV file that was located at: " + tFile + " aborted processing any more files.", AdaptorDataSourceTypeCSV.DATA_SOURCE_INTERNAL_NAME);
                                    tESDocumentCustomerAccount.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;

                                    lookupsSuccess = false;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            tESDocumentCustomerAccount.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account", 2, "The CSV folder directory could not be found, directory: " + tAdaptorDataSourceCSV.folderLocation, AdaptorDataSourceTypeCSV.DATA_SOURCE_INTERNAL_NAME);
                            tESDocumentCustomerAccount.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;

                            // A missing location folder counts as a configuration error and
                            // prevents the later reads.
                            lookupsSuccess = false;
                        }
                    }
                }

                // now check on the payment terms
                if (lookupsSuccess && (customerAccountPaymentTypesExport != null && customerAccountPaymentTypesExport.adaptorDataSource != null))
                {
                    // The payment-type lookup is read only if the location step did not fail, and
                    // only from a CSV-typed source. Any other type leaves the map empty.
                    if (customerAccountPaymentTypesExport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.CSV)
                    {
                        tAdaptorDataSourceCSV = (AdaptorDataSourceCSV)customerAccountPaymentTypesExport.adaptorDataSource;
                        if (System.IO.Directory.Exists(tAdaptorDataSourceCSV.folderLocation))
                        {
                            string[] sourceFiles = System.IO.Directory.GetFiles(tAdaptorDataSourceCSV.folderLocation, customerAccountPaymentTypesExport.sourceFileLocation);
                            foreach (string tFile in sourceFiles)
                            {
                                string[] parsedRow;
                                DataTable tResultData;
                                string tErrorMessage;

                                if (UtilsDataParserTextFile.tryParseTextFile(tFile, replaceControlChars(tAdaptorDataSourceCSV.dataRowDelimiter), replaceControlChars(tAdaptorDataSourceCSV.dataFieldDelimiter), replaceControlChars(tAdaptorDataSourceCSV.dataFieldEnclosingCharacter), replaceControlChars(tAdaptorDataSourceCSV.dataFieldEscapingCharacter), true, new string[0], out parsedRow, out tResultData, out tErrorMessage))
                                {
                                    dataColumnNames = getDataColumns(parsedRow);

                                    try
                                    {
                                        foreach (DataRow tRow in tResultData.Rows)
                                        {
                                            // check for valid entry
                                            if (doesDataRowContainsFieldData("keyPaymentTypeID", customerAccountPaymentTypesExport, dataColumnNames, tRow) && doesDataRowContainsFieldData("keyCustomerAccountID", customerAccountPaymentTypesExport, dataColumnNames, tRow))
                                            {
                                                // A payment-type row needs both a payment type ID
                                                // and a customer account ID. Rows with either one
                                                // blank are skipped.
                                                string pttID = tRow[dataColumnNames[customerAccountPaymentTypesExport.getDataMappingSourceField("keyPaymentTypeID").Trim().ToUpper()]].ToString();
                                                string mcaID = tRow[dataColumnNames[customerAccountPaymentTypesExport.getDataMappingSourceField("keyCustomerAccountID").Trim().ToUpper()]].ToString();
                                                if (!string.IsNullOrWhiteSpace(pttID) && !string.IsNullOrWhiteSpace(mcaID))
                                                {
                                                    List<string> types;

                                                    // Upper-casing the account ID here matches the key
                                                    // used when accounts look up their payment types.
                                                    // Payment type IDs themselves keep their case, and
                                                    // duplicates are kept.
                                                    if (mcaPaymentTypes.TryGetValue(mcaID.ToUpper(), out types))
                                                    {
                                                        types.Add(pttID);
                                                    }
                                                    else
                                                    {
                                                        mcaPaymentTypes.Add(mcaID.ToUpper(), new List<string>() { pttID });
                                                    }
                                                }
                                            }
                                        }

                                    }
                                    catch (Exception e)
                                    {
                                        tESDocumentCustomerAccount.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account", 4, e.Message, AdaptorDataSourceTypeCSV.DATA_SOURCE_INTERNAL_NAME);
                                        tESDocumentCustomerAccount.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;

                                        lookupsSuccess = false;
                                        // The break stops processing payment-type files.
                                        // lookupsSuccess false then keeps the account files from
                                        // being read at all.
                                        break;
                                    }
                                }
                                else
                                {
                                    tESDocumentCustomerAccount.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account", 4, "Could not parse the CSV file that was located at: " + tFile + " aborted processing any more files.", AdaptorDataSourceTypeCSV.DATA_SOURCE_INTERNAL_NAME);
                                    tESDocumentCustomerAccount.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;

                                    lookupsSuccess = false;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            tESDocumentCustomerAccount.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account", 2, "The CSV folder directory could not be found, directory: " + tAdaptorDataSourceCSV.folderLocation, AdaptorDataSourceTypeCSV.DATA_SOURCE_INTERNAL_NAME);
                            tESDocumentCustomerAccount.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;

                            // A missing payment-type folder is reported as a configuration error
                            // and stops the export.
                            lookupsSuccess = false;
                        }
                    }
                }

                // This cast runs even when a lookup has failed. If the account source is not CSV,
                // the exception goes to the outer catch, which overwrites any lookup error
                // message.
                tAdaptorDataSourceCSV = (AdaptorDataSourceCSV)dataExport.adaptorDataSource;
                // When a lookup failed, processSuccess stays false, so the lookup's message and
                // status are what the caller receives.
                if (lookupsSuccess)
                {
                    if (System.IO.Directory.Exists(tAdaptorDataSourceCSV.folderLocation))
                    {
                        // Account files are matched with the main mapping's pattern. Records from
                        // all matching files are gathered into one list.
                        string[] sourceFiles = System.IO.Directory.GetFiles(tAdaptorDataSourceCSV.folderLocation, dataExport.sourceFileLocation);
                        foreach (string tFile in sourceFiles)
                        {
                            string[] parsedRow;
                            DataTable tResultData;
                            string tErrorMessage;

                            if (UtilsDataParserTextFile.tryParseTextFile(tFile, replaceControlChars(tAdaptorDataSourceCSV.dataRowDelimiter), replaceControlChars(tAdaptorDataSourceCSV.dataFieldDelimiter), replaceControlChars(tAdaptorDataSourceCSV.dataFieldEnclosingCharacter), replaceControlChars(tAdaptorDataSourceCSV.dataFieldEscapingCharacter), true, new string[0], out parsedRow, out tResultData, out tErrorMessage))
                            {
                                // The column map now reflects the account file's own header,
                                // replacing the lookup file's map.
                                dataColumnNames = getDataColumns(parsedRow);

                                try
                                {
                                    foreach (DataRow tRow in tResultData.Rows)
                                    {
                                        // check for valid entry
                                        if (doesDataRowContainsFieldData("keyCustomerAccountID", dataExport, dataColumnNames, tRow))
                                        {
                                            // A new record is created only for rows that carry a
                                            // customer account ID. Rows without one are skipped.
                                            postESDRecordCustomerAccount = new ESDRecordCustomerAccount();

                                            // mandatory
                                            postESDRecordCustomerAccount.keyCustomerAccountID = tRow[dataColumnNames[dataExport.getDataMappingSourceField("keyCustomerAccountID").Trim().ToUpper()]].ToString();

                                            // Text fields are copied as they appear in the file,
                                            // with no trimming or validation. Unmapped or empty
                                            // columns leave the record's default value in place.
                                            if (doesDataRowContainsFieldData("customerAccountCode", dataExport, dataColumnNames, tRow))
                                            {
                                                postESDRecordCustomerAccount.customerAccountCode = tRow[dataColumnNames[dataExport.getDataMappingSourceField("customerAccountCode").Trim().ToUpper()]].ToString();
                                            }

                                            if (doesDataRowContainsFieldData("accountName", dataExport, dataColumnNames, tRow))
                                            {
                                                postESDRecordCustomerAccount.accountName = tRow[dataColumnNames[dataExport.getDataMappingSourceField("accountName").Trim().ToUpper()]].ToString();
                                            }

                                            if (doesDataRowContainsFieldData("keyPriceLevelID", dataExport, dataColumnNames, tRow))
                                            {
                                                postESDRecordCustomerAccount.keyPriceLevelID = tRow[dataColumnNames[dataExport.getDataMappingSourceField("keyPriceLevelID").Trim().ToUpper()]].ToString();
                                            }

                                            if (doesDataRowContainsFieldData("contactName", dataExport, dataColumnNames, tRow))
                                            {
                                                postESDRecordCustomerAccount.contactName = tRow[dataColumnNames[dataExport.getDataMappingSourceField("contactName").Trim().ToUpper()]].ToString();
                                            }

                                            if (doesDataRowContainsFieldData("orgName", dataExport, dataColumnNames, tRow))
                                            {
                                                postESDRecordCustomerAccount.orgName = tRow[dataColumnNames[dataExport.getDataMappingSourceField("orgName").Trim().ToUpper()]].ToString();
                                            }

                                            if (doesDataRowContainsFieldData("authorityNumbers", dataExport, dataColumnNames, tRow))
                                            {
                                                // authorityNumbers is an array, but only one column
                                                // is read, so it always holds a single element when
                                                // set.
                                                postESDRecordCustomerAccount.authorityNumbers = new string[] { tRow[dataColumnNames[dataExport.getDataMappingSourceField("authorityNumbers").Trim().ToUpper()]].ToString() };
                                            }

                                            if (doesDataRowContainsFieldData("email", dataExport, dataColumnNames, tRow))
                                            {
                                                postESDRecordCustomerAccount.email = tRow[dataColumnNames[dataExport.getDataMappingSourceField("email").Trim().ToUpper()]].ToString();
                                            }

                                            if (doesDataRowContainsFieldData("phone", dataExport, dataColumnNames, tRow))
                                            {
                                                postESDRecordCustomerAccount.phone = tRow[dataColumnNames[dataExport.getDataMappingSourceField("phone").Trim().ToUpper()]].ToString();
                                            }

                                            if (doesDataRowContainsFieldData("accountClass", dataExport, dataColumnNames, tRow))
                                            {
                                                postESDRecordCustomerAccount.accountClass = tRow[dataColumnNames[dataExport.getDataMappingSourceField("accountClass").Trim().ToUpper()]].ToString();
                                            }

                                            if (doesDataRowContainsFieldData("paymentTypes", dataExport, dataColumnNames, tRow))
                                            {
                                                // The paymentTypes text column is kept separately
                                                // from keyPaymentTypeIDs, which comes from the
                                                // lookup. A record can carry both.
                                                postESDRecordCustomerAccount.paymentTypes = tRow[dataColumnNames[dataExport.getDataMappingSourceField("paymentTypes").Trim().ToUpper()]].ToString();
                                            }

                                            if (doesDataRowContainsFieldData("keySalesRepID", dataExport, dataColumnNames, tRow))
                                            {
                                                postESDRecordCustomerAccount.keySalesRepID = tRow[dataColumnNames[dataExport.getDataMappingSourceField("keySalesRepID").Trim().ToUpper()]].ToString();
                                            }

                                            if (doesDataRowContainsFieldData("territory", dataExport, dataColumnNames, tRow))
                                            {
                                                postESDRecordCustomerAccount.territory = tRow[dataColumnNames[dataExport.getDataMappingSourceField("territory").Trim().ToUpper()]].ToString();
                                            }

                                            // A discount that fails decimal conversion becomes 0
                                            // rather than dropping the record.
                                            if (doesDataRowContainsFieldData("discount", dataExport, dataColumnNames, tRow))
                                            {
                                                try
                                                {
                                                    postESDRecordCustomerAccount.discount = Convert.ToDecimal(tRow[dataColumnNames[dataExport.getDataMappingSourceField("discount").Trim().ToUpper()]].ToString());
                                                }
                                                catch (Exception)
                                                {
                                                    postESDRecordCustomerAccount.discount = 0;
                                                }
                                            }

                                            if (doesDataRowContainsFieldData("shippingMethod", dataExport, dataColumnNames, tRow))
                                            {
                                                postESDRecordCustomerAccount.shippingMethod = tRow[dataColumnNames[dataExport.getDataMappingSourceField("shippingMethod").Trim().ToUpper()]].ToString();
                                            }

                                            // isOnHold and the three action fields are stored raw
                                            // here and checked against their allowed values after
                                            // all fields are read.
                                            if (doesDataRowContainsFieldData("isOnHold", dataExport, dataColumnNames, tRow))
                                            {
                                                postESDRecordCustomerAccount.isOnHold = tRow[dataColumnNames[dataExport.getDataMappingSourceField("isOnHold").Trim().ToUpper()]].ToString();
                                            }

                                            if (doesDataRowContainsFieldData("onHoldAction", dataExport, dataColumnNames, tRow))
                                            {
                                                postESDRecordCustomerAccount.onHoldAction = tRow[dataColumnNames[dataExport.getDataMappingSourceField("onHoldAction").Trim().ToUpper()]].ToString();
                                            }

                                            if (doesDataRowContainsFieldData("outTermsAction", dataExport, dataColumnNames, tRow))
                                            {
                                                postESDRecordCustomerAccount.outTermsAction = tRow[dataColumnNames[dataExport.getDataMappingSourceField("outTermsAction").Trim().ToUpper()]].ToString();
                                            }

                                            if (doesDataRowContainsFieldData("outCreditAction", dataExport, dataColumnNames, tRow))
                                            {
                                                postESDRecordCustomerAccount.outCreditAction = tRow[dataColumnNames[dataExport.getDataMappingSourceField("outCreditAction").Trim().ToUpper()]].ToString();
                                            }

                                            // balance and limit follow the same rule as discount:
                                            // a value that cannot be converted becomes 0.
                                            if (doesDataRowContainsFieldData("balance", dataExport, dataColumnNames, tRow))
                                            {
                                                try
                                                {
                                                    postESDRecordCustomerAccount.balance = Convert.ToDecimal(tRow[dataColumnNames[dataExport.getDataMappingSourceField("balance").Trim().ToUpper()]].ToString());
                                                }
                                                catch (Exception)
                                                {
                                                    postESDRecordCustomerAccount.balance = 0;
                                                }
                                            }

                                            if (doesDataRowContainsFieldData("limit", dataExport, dataColumnNames, tRow))
                                            {
                                                try
                                                {
                                                    postESDRecordCustomerAccount.limit = Convert.ToDecimal(tRow[dataColumnNames[dataExport.getDataMappingSourceField("limit").Trim().ToUpper()]].ToString());
                                                }
                                                catch (Exception)
                                                {
                                                    postESDRecordCustomerAccount.limit = 0;
                                                }
                                            }

                                            if (doesDataRowContainsFieldData("termsType", dataExport, dataColumnNames, tRow))
                                            {
                                                // The terms type is kept only if it equals one of
                                                // the five known constants. Any other value is
                                                // replaced below.
                                                postESDRecordCustomerAccount.termsType = tRow[dataColumnNames[dataExport.getDataMappingSourceField("termsType").Trim().ToUpper()]].ToString();

                                                // The comparisons are exact string comparisons.
                                                // Example: a file value "XYZ" is not one of the five
                                                // constants, so it is stored as
                                                // ACCOUNT_PAYMENT_TERMS_NA.
                                                if (
                                                    postESDRecordCustomerAccount.termsType != ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_CASH_ON_DELIVERY &&
                                                    postESDRecordCustomerAccount.termsType != ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_DAY_OF_MONTH &&
                                                    postESDRecordCustomerAccount.termsType != ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_DAY_OF_MONTH_AFTER_DAY_OF_MONTH &&
                                                    postESDRecordCustomerAccount.termsType != ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_GIVEN_NO_DAYS &&
                                                    postESDRecordCustomerAccount.termsType != ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_NO_DAYS_AFTER_END_OF_MONTH)
                                                {
                                                    postESDRecordCustomerAccount.termsType = ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_NA;
                                                }
                                            }


                                            // validate onhold and action settings must be Y,N (On Hold) and OFF, BLOCK, WARN, WARNCC (Actions)
                                            if (postESDRecordCustomerAccount.isOnHold != "Y" && postESDRecordCustomerAccount.isOnHold != "N")
                                            {
                                                // The check is case-sensitive and runs even when the
                                                // column was not mapped. Example: "y" or "yes"
                                                // becomes null, and only "Y" and "N" survive.
                                                postESDRecordCustomerAccount.isOnHold = null;
                                            }

                                            // Only the exact values OFF, BLOCK, WARN and WARNCC
                                            // are kept. Example: "warn" or "Block" is set to null.
                                            if (postESDRecordCustomerAccount.onHoldAction != "OFF" && postESDRecordCustomerAccount.onHoldAction != "BLOCK" && postESDRecordCustomerAccount.onHoldAction != "WARN" && postESDRecordCustomerAccount.onHoldAction != "WARNCC")
                                            {
                                                postESDRecordCustomerAccount.onHoldAction = null;
                                            }

                                            // outTermsAction is checked against the same four
                                            // allowed values as onHoldAction.
                                            if (postESDRecordCustomerAccount.outTermsAction != "OFF" && postESDRecordCustomerAccount.outTermsAction != "BLOCK" && postESDRecordCustomerAccount.outTermsAction != "WARN" && postESDRecordCustomerAccount.outTermsAction != "WARNCC")
                                            {
                                                postESDRecordCustomerAccount.outTermsAction = null;
                                            }

                                            // outCreditAction is also checked against the same
                                            // four allowed values.
                                            if (postESDRecordCustomerAccount.outCreditAction != "OFF" && postESDRecordCustomerAccount.outCreditAction != "BLOCK" && postESDRecordCustomerAccount.outCreditAction != "WARN" && postESDRecordCustomerAccount.outCreditAction != "WARNCC")
                                            {
                                                postESDRecordCustomerAccount.outCreditAction = null;
                                            }

                                            // locations for this Account
                                            List<string> locationIDs = null;
                                            // The account ID is upper-cased to match how the
                                            // lookup keys were stored. Example: account "c1" finds
                                            // the entry stored under "C1".
                                            if (mcaLocations.TryGetValue(postESDRecordCustomerAccount.keyCustomerAccountID.ToUpper(), out locationIDs))
                                            {
                                                // The list is copied into an array. Accounts with no
                                                // lookup entry keep their default keyLocationIDs.
                                                postESDRecordCustomerAccount.keyLocationIDs = locationIDs.ToArray();
                                            }

                                            // payment types for this Account
                                            List<string> paymentTypes = null;
                                            if (mcaPaymentTypes.TryGetValue(postESDRecordCustomerAccount.keyCustomerAccountID.ToUpper(), out paymentTypes))
                                            {
                                                // Payment type IDs found in the lookup are copied
                                                // into an array. Accounts with no entry are left
                                                // unchanged.
                                                postESDRecordCustomerAccount.keyPaymentTypeIDs = paymentTypes.ToArray();
                                            }

                                            // Every row with an account ID is added. Rows
                                            // repeating the same ID become separate records, and
                                            // each gets the same looked-up IDs.
                                            postESDRecordCustomerAccountList.Add(postESDRecordCustomerAccount);
                                        }
                                    }

                                    // The configs entry is rewritten after each account file with
                                    // the same value, since it depends only on the field map.
                                    tNameValueCollection["dataFields"] = generateColumnList(dataExport.exportFieldMap);

                                    // Success can still be reversed by a later account file that
                                    // fails to parse or process.
                                    processSuccess = true;

                                    // The success message uses code 1 and the main mapping's built
                                    // data query.
                                    tESDocumentCustomerAccount.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account", 1, dataExport.builtDataQuery, AdaptorDataSourceTypeCSV.DATA_SOURCE_INTERNAL_NAME);
                                }
                                catch (Exception e)
                                {
                                    // A processing error is reported with code 4 and stops the
                                    // remaining account files. Records gathered so far are not
                                    // returned.
                                    tESDocumentCustomerAccount.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account", 4, e.Message, AdaptorDataSourceTypeCSV.DATA_SOURCE_INTERNAL_NAME);
                                    tESDocumentCustomerAccount.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;

                                    processSuccess = false;
                                    break;
                                }
                            }
                            else
                            {
                                // An unparsable account file stops processing and is reported with
                                // its path.
                                tESDocumentCustomerAccount.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account", 4, "Could not parse the CSV file that was located at: " + tFile + " aborted processing any more files.", AdaptorDataSourceTypeCSV.DATA_SOURCE_INTERNAL_NAME);
                                tESDocumentCustomerAccount.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;

                                processSuccess = false;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // A missing account folder is reported as a configuration error.
                        tESDocumentCustomerAccount.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account", 2, "The CSV folder directory could not be found, directory: " + tAdaptorDataSourceCSV.folderLocation, AdaptorDataSourceTypeCSV.DATA_SOURCE_INTERNAL_NAME);
                        tESDocumentCustomerAccount.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;

                        processSuccess = false;
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions outside the inner handlers, such as the cast of a non-CSV account
                // source or a file-listing error, are reported here with code 2.
                tESDocumentCustomerAccount.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account", 2, e.Message, AdaptorDataSourceTypeCSV.DATA_SOURCE_INTERNAL_NAME);
                tESDocumentCustomerAccount.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;

                processSuccess = false;
            }

            // Only a fully successful account read publishes the records and the configs.
            if (processSuccess)
            {
                tESDocumentCustomerAccount.dataRecords = postESDRecordCustomerAccountList.ToArray();
                tESDocumentCustomerAccount.configs = tNameValueCollection;
                tESDocumentCustomerAccount.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            // The document is returned in every case that reaches here, carrying either the
            // records or the last recorded error.
            return tESDocumentCustomerAccount;
        }
    }
}
