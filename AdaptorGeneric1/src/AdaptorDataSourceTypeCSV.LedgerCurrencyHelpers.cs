/*
 * Reads delimited text files from a configured folder and turns their rows into general ledger
 * account, currency exchange rate and maker-model attribute records, using a data mapping that
 * names a source column for each destination field. Each reader casts the mapping's data source to
 * the CSV source type, lists the folder's files that match the mapping's file pattern, and parses
 * each one with the configured delimiters. It then builds a header-name-to-index map with
 * getDataColumns and pulls fields through doesDataRowContainsFieldData or the typed
 * getDataSourceField helpers. A parse or row failure stops the file loop, and the two document
 * readers attach records only when the last processed file succeeded. The remaining helpers build
 * column lists and positions, an ODBC connection string, and a date-range check.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using ConnectorLibrary;
using EcommerceStandardsDocuments;

namespace AdaptorGeneric1
{
    public partial class AdaptorDataSourceTypeCSV
    {
        /// <summary>
        /// Name passed as the data source argument of setDataExportMessage by the three file
        /// readers, so their messages say which source produced them; getOrderSales does not pass
        /// it.
        /// </summary>
        public static string DATA_SOURCE_INTERNAL_NAME = "CSV File";

        /// <summary>
        /// Builds a general ledger account document from every matching CSV file. A row becomes a
        /// record only when its mapped account ID column holds data, and the other mapped fields
        /// are filled where present. Records from all files go into one list, which is attached
        /// only if the last file processed finished without error.
        /// </summary>
        public static ESDocumentGeneralLedgerAccount getGeneralLedgerAccounts(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport)
        {
            // The document starts with the unknown-error status, and only the dataReturned block
            // at the end sets success. If the folder exists but no file matches the pattern, the
            // loop never runs, so the document comes back with this status and no records.
            ESDocumentGeneralLedgerAccount document = new ESDocumentGeneralLedgerAccount(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "General Ledger Accounts", 5, "", DATA_SOURCE_INTERNAL_NAME), null, null);
            List<ESDRecordGeneralLedgerAccount> recordList = new List<ESDRecordGeneralLedgerAccount>();
            ESDRecordGeneralLedgerAccount tGeneralLedgerAccountRecord = null;
            bool dataReturned = false;
            Dictionary<string, string> documentConfigs = new Dictionary<string, string>();
            Dictionary<string, int> allDataColumns = new Dictionary<string, int>();
            try
            {
                // The cast through object lets any data source object be cast. If it is not an
                // AdaptorDataSourceCSV, the InvalidCastException is caught by the outer catch and
                // reported as incorrect configuration.
                AdaptorDataSourceCSV dataSourceCSV = (AdaptorDataSourceCSV)(object)dataExport.adaptorDataSource;
                if (Directory.Exists(dataSourceCSV.folderLocation))
                {
                    // sourceFileLocation is used as the search pattern inside folderLocation, so a
                    // wildcard such as *.csv can select several files; their records all
                    // accumulate in recordList.
                    string[] csvFiles = Directory.GetFiles(dataSourceCSV.folderLocation, dataExport.sourceFileLocation);
                    foreach (string csvFile in csvFiles)
                    {
                        string[] headerDataFields;
                        DataTable dataSetTable;
                        string errorMessage;
                        // Delimiters are stored as escaped text such as \t, so replaceControlChars
                        // turns them into real control characters first. If parsing fails, the
                        // else branch stops the whole loop rather than skipping to the next file.
                        if (UtilsDataParserTextFile.tryParseTextFile(csvFile, replaceControlChars(dataSourceCSV.dataRowDelimiter), replaceControlChars(dataSourceCSV.dataFieldDelimiter), replaceControlChars(dataSourceCSV.dataFieldEnclosingCharacter), replaceControlChars(dataSourceCSV.dataFieldEscapingCharacter), true, new string[0], out headerDataFields, out dataSetTable, out errorMessage))
                        {
                            // The column map is rebuilt for each file, so each file's own header
                            // decides where a mapped field is found. Names are trimmed and
                            // uppercased, so header matching ignores case and surrounding spaces.
                            allDataColumns = getDataColumns(headerDataFields);
                            try
                            {
                                foreach (DataRow textFileRow in dataSetTable.Rows)
                                {
                                    // The account ID is the only required field. Rows whose mapped
                                    // ID column is absent, unmapped or null are skipped silently.
                                    if (doesDataRowContainsFieldData("keyGLAccountID", dataExport, allDataColumns, textFileRow))
                                    {
                                        tGeneralLedgerAccountRecord = new ESDRecordGeneralLedgerAccount();
                                        // Lookup chain shared by every field: the mapping gives
                                        // the source column name, which is normalised the same way
                                        // as getDataColumns keys and then turned into the column
                                        // index for this row.
                                        tGeneralLedgerAccountRecord.keyGLAccountID = textFileRow[allDataColumns[dataExport.getDataMappingSourceField("keyGLAccountID").Trim().ToUpper()]].ToString();
                                        if (doesDataRowContainsFieldData("glAccountCode", dataExport, allDataColumns, textFileRow))
                                        {
                                            tGeneralLedgerAccountRecord.glAccountCode = textFileRow[allDataColumns[dataExport.getDataMappingSourceField("glAccountCode").Trim().ToUpper()]].ToString();
                                        }
                                        if (doesDataRowContainsFieldData("name", dataExport, allDataColumns, textFileRow))
                                        {
                                            tGeneralLedgerAccountRecord.name = textFileRow[allDataColumns[dataExport.getDataMappingSourceField("name").Trim().ToUpper()]].ToString();
                                        }
                                        if (doesDataRowContainsFieldData("description", dataExport, allDataColumns, textFileRow))
                                        {
                                            tGeneralLedgerAccountRecord.description = textFileRow[allDataColumns[dataExport.getDataMappingSourceField("description").Trim().ToUpper()]].ToString();
                                        }
                                        if (doesDataRowContainsFieldData("accountClass", dataExport, allDataColumns, textFileRow))
                                        {
                                            tGeneralLedgerAccountRecord.accountClass = textFileRow[allDataColumns[dataExport.getDataMappingSourceField("accountClass").Trim().ToUpper()]].ToString();
                                        }
                                        if (doesDataRowContainsFieldData("balance", dataExport, allDataColumns, textFileRow))
                                        {
                                            // Convert.ToDecimal throws on non-numeric text. That
                                            // exception is caught by the catch below, which
                                            // abandons this export instead of falling back to a
                                            // default as getDataSourceFieldDecimal does.
                                            tGeneralLedgerAccountRecord.balance = Convert.ToDecimal(textFileRow[allDataColumns[dataExport.getDataMappingSourceField("balance").Trim().ToUpper()]]);
                                        }
                                        if (doesDataRowContainsFieldData("keyTaxcodeID", dataExport, allDataColumns, textFileRow))
                                        {
                                            tGeneralLedgerAccountRecord.keyTaxcodeID = textFileRow[allDataColumns[dataExport.getDataMappingSourceField("keyTaxcodeID").Trim().ToUpper()]].ToString();
                                        }
                                        if (doesDataRowContainsFieldData("keyParentGLAccountID", dataExport, allDataColumns, textFileRow))
                                        {
                                            tGeneralLedgerAccountRecord.keyParentGLAccountID = textFileRow[allDataColumns[dataExport.getDataMappingSourceField("keyParentGLAccountID").Trim().ToUpper()]].ToString();
                                        }
                                        if (doesDataRowContainsFieldData("accountType", dataExport, allDataColumns, textFileRow))
                                        {
                                            tGeneralLedgerAccountRecord.accountType = textFileRow[allDataColumns[dataExport.getDataMappingSourceField("accountType").Trim().ToUpper()]].ToString();
                                        }
                                        recordList.Add(tGeneralLedgerAccountRecord);
                                    }
                                }
                                // Lists every destination field in the mapping, not only those
                                // actually found in the file's header.
                                documentConfigs["dataFields"] = generateColumnList(dataExport.exportFieldMap);
                                // Set after each successful file. A later file that fails resets
                                // it to false and breaks, so records already collected from
                                // earlier files are then not attached.
                                dataReturned = true;
                                // Overwritten for each file, so on success the message names only
                                // the last file processed.
                                document.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "General Ledger Accounts", 1, csvFile, DATA_SOURCE_INTERNAL_NAME);
                            }
                            catch (Exception ex)
                            {
                                // Errors while reading rows are reported as data source processing
                                // errors, separate from the configuration errors below.
                                document.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "General Ledger Accounts", 4, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                                document.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                dataReturned = false;
                                break;
                            }
                        }
                        else
                        {
                            document.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "General Ledger Accounts", 4, "Could not parse the CSV file that was located at: " + csvFile + " aborted processing any more files.", DATA_SOURCE_INTERNAL_NAME);
                            document.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                            dataReturned = false;
                            break;
                        }
                    }
                }
                else
                {
                    // A missing folder is treated as a configuration problem. No files are read
                    // and the document keeps no records.
                    document.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "General Ledger Accounts", 2, "The CSV folder directory could not be found, directory: " + dataExport.sourceFileLocation, DATA_SOURCE_INTERNAL_NAME);
                    document.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                    dataReturned = false;
                }
            }
            catch (Exception ex2)
            {
                // Catches failures outside the row loop, such as the cast above, directory access
                // errors, or a null delimiter setting reaching replaceControlChars, which throws
                // on null.
                document.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "General Ledger Accounts", 2, ex2.Message, DATA_SOURCE_INTERNAL_NAME);
                document.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                dataReturned = false;
            }

            // The only place the document is marked successful, and the only place records and
            // configs are attached.
            if (dataReturned)
            {
                document.dataRecords = recordList.ToArray();
                document.configs = documentConfigs;
                document.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }
            return document;
        }

        /// <summary>
        /// Same flow as getGeneralLedgerAccounts, applied to currency exchange rate records. The
        /// exchange rate ID is required, the buy and sell currency fields and the rate are
        /// optional, and records are attached only if the last processed file succeeded.
        /// </summary>
        public static ESDocumentCurrencyExchangeRate getCurrencyExchangeRates(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport)
        {
            ESDocumentCurrencyExchangeRate document = new ESDocumentCurrencyExchangeRate(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Currency Exchange Rates", 5, "", DATA_SOURCE_INTERNAL_NAME), null, null);
            List<ESDRecordCurrencyExchangeRate> recordList = new List<ESDRecordCurrencyExchangeRate>();
            ESDRecordCurrencyExchangeRate tCurrencyExchangeRateRecord = null;
            bool dataReturned = false;
            Dictionary<string, string> documentConfigs = new Dictionary<string, string>();
            Dictionary<string, int> allDataColumns = new Dictionary<string, int>();
            try
            {
                AdaptorDataSourceCSV dataSourceCSV = (AdaptorDataSourceCSV)(object)dataExport.adaptorDataSource;
                if (Directory.Exists(dataSourceCSV.folderLocation))
                {
                    string[] csvFiles = Directory.GetFiles(dataSourceCSV.folderLocation, dataExport.sourceFileLocation);
                    foreach (string csvFile in csvFiles)
                    {
                        string[] headerDataFields;
                        DataTable dataSetTable;
                        string errorMessage;
                        if (UtilsDataParserTextFile.tryParseTextFile(csvFile, replaceControlChars(dataSourceCSV.dataRowDelimiter), replaceControlChars(dataSourceCSV.dataFieldDelimiter), replaceControlChars(dataSourceCSV.dataFieldEnclosingCharacter), replaceControlChars(dataSourceCSV.dataFieldEscapingCharacter), true, new string[0], out headerDataFields, out dataSetTable, out errorMessage))
                        {
                            allDataColumns = getDataColumns(headerDataFields);
                            try
                            {
                                foreach (DataRow textFileRow in dataSetTable.Rows)
                                {
                                    // Rows without a mapped exchange rate ID are skipped and
                                    // produce no record.
                                    if (doesDataRowContainsFieldData("keyCurrencyExchangeRateID", dataExport, allDataColumns, textFileRow))
                                    {
                                        tCurrencyExchangeRateRecord = new ESDRecordCurrencyExchangeRate();
                                        tCurrencyExchangeRateRecord.keyCurrencyExchangeRateID = textFileRow[allDataColumns[dataExport.getDataMappingSourceField("keyCurrencyExchangeRateID").Trim().ToUpper()]].ToString();
                                        if (doesDataRowContainsFieldData("sellCurrencyCode", dataExport, allDataColumns, textFileRow))
                                        {
                                            tCurrencyExchangeRateRecord.sellCurrencyCode = textFileRow[allDataColumns[dataExport.getDataMappingSourceField("sellCurrencyCode").Trim().ToUpper()]].ToString();
                                        }
                                        if (doesDataRowContainsFieldData("sellCurrencyName", dataExport, allDataColumns, textFileRow))
                                        {
                                            tCurrencyExchangeRateRecord.sellCurrencyName = textFileRow[allDataColumns[dataExport.getDataMappingSourceField("sellCurrencyName").Trim().ToUpper()]].ToString();
                                        }
                                        if (doesDataRowContainsFieldData("sellCurrencyType", dataExport, allDataColumns, textFileRow))
                                        {
                                            tCurrencyExchangeRateRecord.sellCurrencyType = textFileRow[allDataColumns[dataExport.getDataMappingSourceField("sellCurrencyType").Trim().ToUpper()]].ToString();
                                        }
                                        if (doesDataRowContainsFieldData("buyCurrencyCode", dataExport, allDataColumns, textFileRow))
                                        {
                                            tCurrencyExchangeRateRecord.buyCurrencyCode = textFileRow[allDataColumns[dataExport.getDataMappingSourceField("buyCurrencyCode").Trim().ToUpper()]].ToString();
                                        }
                                        if (doesDataRowContainsFieldData("buyCurrencyName", dataExport, allDataColumns, textFileRow))
                                        {
                                            tCurrencyExchangeRateRecord.buyCurrencyName = textFileRow[allDataColumns[dataExport.getDataMappingSourceField("buyCurrencyName").Trim().ToUpper()]].ToString();
                                        }
                                        if (doesDataRowContainsFieldData("buyCurrencyType", dataExport, allDataColumns, textFileRow))
                                        {
                                            tCurrencyExchangeRateRecord.buyCurrencyType = textFileRow[allDataColumns[dataExport.getDataMappingSourceField("buyCurrencyType").Trim().ToUpper()]].ToString();
                                        }
                                        if (doesDataRowContainsFieldData("exchangeRate", dataExport, allDataColumns, textFileRow))
                                        {
                                            // A rate cell that Convert.ToDecimal cannot parse (for
                                            // example "n/a") throws. The catch below then stops
                                            // all processing and no records are returned.
                                            tCurrencyExchangeRateRecord.exchangeRate = Convert.ToDecimal(textFileRow[allDataColumns[dataExport.getDataMappingSourceField("exchangeRate").Trim().ToUpper()]]);
                                        }
                                        recordList.Add(tCurrencyExchangeRateRecord);
                                    }
                                }
                                // As with ledger accounts, this advertises every mapped
                                // destination field whether or not the file contained it.
                                documentConfigs["dataFields"] = generateColumnList(dataExport.exportFieldMap);
                                // A failure in a later file resets this flag, so success requires
                                // every processed file to parse and convert cleanly.
                                dataReturned = true;
                                document.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Currency Exchange Rates", 1, csvFile, DATA_SOURCE_INTERNAL_NAME);
                            }
                            catch (Exception ex)
                            {
                                document.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Currency Exchange Rates", 4, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                                document.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                dataReturned = false;
                                break;
                            }
                        }
                        else
                        {
                            document.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Currency Exchange Rates", 4, "Could not parse the CSV file that was located at: " + csvFile + " aborted processing any more files.", DATA_SOURCE_INTERNAL_NAME);
                            document.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                            dataReturned = false;
                            break;
                        }
                    }
                }
                else
                {
                    document.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Currency Exchange Rates", 2, "The CSV folder directory could not be found, directory: " + dataExport.sourceFileLocation, DATA_SOURCE_INTERNAL_NAME);
                    document.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                    dataReturned = false;
                }
            }
            catch (Exception ex2)
            {
                document.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Currency Exchange Rates", 2, ex2.Message, DATA_SOURCE_INTERNAL_NAME);
                document.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                dataReturned = false;
            }

            if (dataReturned)
            {
                document.dataRecords = recordList.ToArray();
                document.configs = documentConfigs;
                document.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }
            return document;
        }

        /// <summary>
        /// Returns at once without touching the data source: the status is unknown-error, the
        /// record array is empty and configs is null. Its message is built without the data source
        /// name.
        /// </summary>
        public static ESDocumentOrderSale getOrderSales(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport)
        {
            return new ESDocumentOrderSale(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Sales Orders", 5, ""), new ESDRecordOrderSale[0], null);
        }

        /// <summary>
        /// Groups attribute values from CSV rows by a five-part key of maker model ID, category ID
        /// and linked product, download and labour IDs, all uppercased. The caller must check
        /// dataReturned, because the dictionary is returned on every path, including failures.
        /// </summary>
        public static Dictionary<Tuple<string, string, string, string, string>, List<ESDRecordAttributeValue>> getMakerModelMappingAttributeRecords(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, out bool dataReturned)
        {
            Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Model Mapping Attributes", 5, "", DATA_SOURCE_INTERNAL_NAME);
            // Keys compare by value because Tuple implements structural equality, so rows with the
            // same five parts share one list.
            Dictionary<Tuple<string, string, string, string, string>, List<ESDRecordAttributeValue>> attributeRecordMapping = new Dictionary<Tuple<string, string, string, string, string>, List<ESDRecordAttributeValue>>();
            List<ESDRecordMakerModelMapping> tMakerModelMapDataList = new List<ESDRecordMakerModelMapping>();
            ESDRecordAttributeValue tMakerModelMapDataRecord = null;
            // The out parameter is set before the try so every return path has assigned it.
            dataReturned = false;
            Dictionary<string, int> allDataColumns = new Dictionary<string, int>();
            try
            {
                AdaptorDataSourceCSV dataSourceCSV = (AdaptorDataSourceCSV)(object)dataExport.adaptorDataSource;
                if (Directory.Exists(dataSourceCSV.folderLocation))
                {
                    string[] csvFiles = Directory.GetFiles(dataSourceCSV.folderLocation, dataExport.sourceFileLocation);
                    foreach (string csvFile in csvFiles)
                    {
                        string[] headerDataFields;
                        DataTable dataSetTable;
                        string errorMessage;
                        if (UtilsDataParserTextFile.tryParseTextFile(csvFile, replaceControlChars(dataSourceCSV.dataRowDelimiter), replaceControlChars(dataSourceCSV.dataFieldDelimiter), replaceControlChars(dataSourceCSV.dataFieldEnclosingCharacter), replaceControlChars(dataSourceCSV.dataFieldEscapingCharacter), true, new string[0], out headerDataFields, out dataSetTable, out errorMessage))
                        {
                            allDataColumns = getDataColumns(headerDataFields);
                            try
                            {
                                foreach (DataRow textFileRow in dataSetTable.Rows)
                                {
                                    // A row must have all four of profile, attribute, maker model
                                    // and category data before anything is built from it.
                                    if (doesDataRowContainsFieldData("keyAttributeProfileID", dataExport, allDataColumns, textFileRow) && doesDataRowContainsFieldData("keyAttributeID", dataExport, allDataColumns, textFileRow) && doesDataRowContainsFieldData("keyMakerModelID", dataExport, allDataColumns, textFileRow) && doesDataRowContainsFieldData("keyCategoryID", dataExport, allDataColumns, textFileRow))
                                    {
                                        bool processAttribute = false;
                                        bool processAssociations = false;
                                        tMakerModelMapDataRecord = new ESDRecordAttributeValue();
                                        // Absent links stay as empty strings. For example, a row
                                        // linked only to product P1 gets the key parts ("P1", "",
                                        // ""), so unlinked parts still compare equal across rows.
                                        string linkedProductID = "";
                                        string linkedDownloadID = "";
                                        string linkedLabourID = "";
                                        if (doesDataRowContainsFieldData("keyProductID", dataExport, allDataColumns, textFileRow))
                                        {
                                            linkedProductID = getDataSourceFieldString("keyProductID", dataExport, allDataColumns, textFileRow, "").ToUpper();
                                            processAssociations = true;
                                        }
                                        if (doesDataRowContainsFieldData("keyDownloadID", dataExport, allDataColumns, textFileRow))
                                        {
                                            linkedDownloadID = getDataSourceFieldString("keyDownloadID", dataExport, allDataColumns, textFileRow, "").ToUpper();
                                            processAssociations = true;
                                        }
                                        if (doesDataRowContainsFieldData("keyLabourID", dataExport, allDataColumns, textFileRow))
                                        {
                                            linkedLabourID = getDataSourceFieldString("keyLabourID", dataExport, allDataColumns, textFileRow, "").ToUpper();
                                            processAssociations = true;
                                        }
                                        // Any one of the three links sets processAssociations;
                                        // below, at least one link and at least one value are both
                                        // needed to keep the row.
                                        if (doesDataRowContainsFieldData("numberValue", dataExport, allDataColumns, textFileRow))
                                        {
                                            try
                                            {
                                                // The helper's default and exception values are both
                                                // zero, so an unparsable number becomes 0 but still
                                                // counts as an attribute value.
                                                tMakerModelMapDataRecord.numberValue = getDataSourceFieldDecimal("numberValue", dataExport, allDataColumns, textFileRow, decimal.Zero, decimal.Zero);
                                            }
                                            catch (Exception)
                                            {
                                                tMakerModelMapDataRecord.numberValue = decimal.Zero;
                                            }
                                            processAttribute = true;
                                        }
                                        if (doesDataRowContainsFieldData("stringValue", dataExport, allDataColumns, textFileRow))
                                        {
                                            // String values are uppercased, so values differing
                                            // only in case end up identical.
                                            tMakerModelMapDataRecord.stringValue = getDataSourceFieldString("stringValue", dataExport, allDataColumns, textFileRow, "").ToUpper();
                                            processAttribute = true;
                                        }
                                        // Example: a row with stringValue "RED" and keyProductID
                                        // "p1" is kept, while a row with "RED" but no product,
                                        // download or labour link is dropped.
                                        if (processAttribute && processAssociations)
                                        {
                                            tMakerModelMapDataRecord.keyAttributeProfileID = getDataSourceFieldString("keyAttributeProfileID", dataExport, allDataColumns, textFileRow, "").ToUpper();
                                            tMakerModelMapDataRecord.keyAttributeID = getDataSourceFieldString("keyAttributeID", dataExport, allDataColumns, textFileRow, "").ToUpper();
                                            string keyMakerModelID = getDataSourceFieldString("keyMakerModelID", dataExport, allDataColumns, textFileRow, "").ToUpper();
                                            string keyCategoryID = getDataSourceFieldString("keyCategoryID", dataExport, allDataColumns, textFileRow, "").ToUpper();
                                            // The maker model column passed the null check above,
                                            // but it may still hold blank text; such rows are
                                            // dropped here. A blank category ID is allowed and
                                            // becomes part of the key.
                                            if (!string.IsNullOrWhiteSpace(keyMakerModelID))
                                            {
                                                Tuple<string, string, string, string, string> mappingKey = new Tuple<string, string, string, string, string>(keyMakerModelID, keyCategoryID, linkedProductID, linkedDownloadID, linkedLabourID);
                                                List<ESDRecordAttributeValue> attributeRecordList;
                                                // The first row for a key creates its list, and
                                                // later rows with the same maker model, category and
                                                // links append to it. For example, two attribute
                                                // rows for model M1, category C, product P1 yield
                                                // one key with two values.
                                                if (!attributeRecordMapping.TryGetValue(mappingKey, out attributeRecordList))
                                                {
                                                    attributeRecordList = new List<ESDRecordAttributeValue>();
                                                    attributeRecordMapping[mappingKey] = attributeRecordList;
                                                }
                                                attributeRecordList.Add(tMakerModelMapDataRecord);
                                            }
                                        }
                                    }
                                }
                                // As in the document readers, a later failing file resets this
                                // flag, so true means every processed file completed.
                                dataReturned = true;
                                Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Model Mapping Attributes", 1, csvFile, DATA_SOURCE_INTERNAL_NAME);
                            }
                            catch (Exception ex3)
                            {
                                Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Model Mapping Attributes", 4, ex3.Message, DATA_SOURCE_INTERNAL_NAME);
                                // Rows grouped before the exception remain in
                                // attributeRecordMapping, which is still returned with
                                // dataReturned false.
                                dataReturned = false;
                                break;
                            }
                        }
                        else
                        {
                            Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Model Mapping Attributes", 4, "Could not parse the CSV file that was located at: " + csvFile + " aborted processing any more files.", DATA_SOURCE_INTERNAL_NAME);
                            dataReturned = false;
                            break;
                        }
                    }
                }
                else
                {
                    Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Model Mapping Attributes", 2, "The CSV folder directory could not be found, directory: " + dataExport.sourceFileLocation, DATA_SOURCE_INTERNAL_NAME);
                    dataReturned = false;
                }
            }
            catch (Exception ex4)
            {
                Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Model Mapping Attributes", 2, ex4.Message, DATA_SOURCE_INTERNAL_NAME);
                dataReturned = false;
            }
            // Empty when the folder is missing or no file matches. In the no-match case
            // dataReturned is also false, because the loop never sets it.
            return attributeRecordMapping;
        }

        /// <summary>
        /// Returns the raw cell text of a mapped field, or defaultValue when
        /// doesDataRowContainsFieldData rejects the field. Unlike the numeric helpers, it has no
        /// exception fallback, so lookup failures propagate.
        /// </summary>
        private static string getDataSourceFieldString(string fieldName, AdaptorDataMapping dataExport, Dictionary<string, int> fileColumns, DataRow textFileRow, string defaultValue)
        {
            return doesDataRowContainsFieldData(fieldName, dataExport, fileColumns, textFileRow) ? textFileRow[fileColumns[dataExport.getDataMappingSourceField(fieldName).Trim().ToUpper()]].ToString() : defaultValue;
        }

        /// <summary>
        /// Distinguishes two fallbacks. defaultValue is returned when the field is unmapped,
        /// missing from the header or null; exceptionValue is returned when the text does not
        /// convert. For example, "42" gives 42, and "4x" or an empty cell gives exceptionValue,
        /// since Convert.ToInt64 throws FormatException on both.
        /// </summary>
        private static long getDataSourceFieldLong(string fieldName, AdaptorDataMapping dataExport, Dictionary<string, int> fileColumns, DataRow textFileRow, long defaultValue, long exceptionValue)
        {
            if (doesDataRowContainsFieldData(fieldName, dataExport, fileColumns, textFileRow))
            {
                try
                {
                    return Convert.ToInt64(textFileRow[fileColumns[dataExport.getDataMappingSourceField(fieldName).Trim().ToUpper()]].ToString());
                }
                catch (Exception)
                {
                    return exceptionValue;
                }
            }
            return defaultValue;
        }

        /// <summary>
        /// Same two-fallback rule as getDataSourceFieldLong. Convert.ToDecimal(string) parses with
        /// the current culture, so "1,5" and "1.5" can convert differently depending on the
        /// machine's culture settings.
        /// </summary>
        private static decimal getDataSourceFieldDecimal(string fieldName, AdaptorDataMapping dataExport, Dictionary<string, int> fileColumns, DataRow textFileRow, decimal defaultValue, decimal exceptionValue)
        {
            if (doesDataRowContainsFieldData(fieldName, dataExport, fileColumns, textFileRow))
            {
                try
                {
                    return Convert.ToDecimal(textFileRow[fileColumns[dataExport.getDataMappingSourceField(fieldName).Trim().ToUpper()]].ToString());
                }
                catch (Exception)
                {
                    return exceptionValue;
                }
            }
            return defaultValue;
        }

        /// <summary>
        /// Same two-fallback rule for 32-bit integers. Text out of the int range, such as
        /// "3000000000", throws OverflowException, which also yields exceptionValue.
        /// </summary>
        private static int getDataSourceFieldInt(string fieldName, AdaptorDataMapping dataExport, Dictionary<string, int> fileColumns, DataRow textFileRow, int defaultValue, int exceptionValue)
        {
            if (doesDataRowContainsFieldData(fieldName, dataExport, fileColumns, textFileRow))
            {
                try
                {
                    return Convert.ToInt32(textFileRow[fileColumns[dataExport.getDataMappingSourceField(fieldName).Trim().ToUpper()]].ToString());
                }
                catch (Exception)
                {
                    return exceptionValue;
                }
            }
            return defaultValue;
        }

        /// <summary>
        /// Concatenates the three values into semicolon-separated ODBC pairs. For example,
        /// ("sales", "u", "p") gives "dsn=sales;UID=u;PWD=p".
        /// </summary>
        public static string getODBCConnectionString(string dataSourceName, string dataSourceUser, string dataSourcePassword)
        {
            return "dsn=" + dataSourceName + ";UID=" + dataSourceUser + ";PWD=" + dataSourcePassword;
        }

        /// <summary>
        /// Joins the dictionary keys with commas in enumeration order; the string arrays are
        /// ignored. For example, keys name and code give "name,code", and an empty dictionary gives
        /// "".
        /// </summary>
        public static string generateColumnList(Dictionary<string, string[]> columnDictionary)
        {
            string columnValues = "";
            string delimiter = "";
            foreach (KeyValuePair<string, string[]> entry in columnDictionary)
            {
                columnValues = columnValues + delimiter + entry.Key;
                delimiter = ",";
            }
            return columnValues;
        }

        /// <summary>
        /// Assigns each mapping key a position after sorting the keys, offset by columnOffset. For
        /// example, keys {"name", "code"} with offset 1 give code=1 and name=2.
        /// </summary>
        public static Dictionary<string, int> getDataMappingColumnNamePositions(Dictionary<string, string[]> columnDictionary, int columnOffset)
        {
            Dictionary<string, int> columnPositions = new Dictionary<string, int>();
            List<string> columnList = columnDictionary.Keys.ToList();
            // List.Sort uses the default string comparer, which is culture-sensitive, so the order
            // and positions follow the current culture's collation.
            columnList.Sort();
            for (int i = 0; i < columnList.Count; i++)
            {
                columnPositions[columnList[i]] = i + columnOffset;
            }
            return columnPositions;
        }

        /// <summary>
        /// Maps each trimmed, uppercased header name to its zero-based index. For example, ["
        /// Code", "name"] gives CODE=0 and NAME=1. A duplicate name keeps the later index, because
        /// the indexer overwrites. A null header entry throws.
        /// </summary>
        public static Dictionary<string, int> getDataColumns(string[] headerColumnNames)
        {
            Dictionary<string, int> allDataColumns = new Dictionary<string, int>();
            for (int i = 0; i < headerColumnNames.Length; i++)
            {
                allDataColumns[headerColumnNames[i].Trim().ToUpper()] = i;
            }
            return allDataColumns;
        }

        /// <summary>
        /// Checks three conditions in order: the destination field is mapped, its normalised source
        /// name is a header column, and the cell is not null. Short-circuiting matters because the
        /// row indexer would throw a KeyNotFoundException if the column check were skipped.
        /// </summary>
        public static bool doesDataRowContainsFieldData(string destinationColumnName, AdaptorDataMapping dataExport, Dictionary<string, int> fileColumns, DataRow textFileRow)
        {
            return dataExport.exportFieldMap.ContainsKey(destinationColumnName) && fileColumns.ContainsKey(dataExport.getDataMappingSourceField(destinationColumnName).Trim().ToUpper()) && textFileRow[fileColumns[dataExport.getDataMappingSourceField(destinationColumnName).Trim().ToUpper()]] != null;
        }

        /// <summary>
        /// Turns the two-character text sequences \r, \n and \t into real carriage return, newline
        /// and tab, so delimiters can be configured as plain text. Any other text passes through
        /// unchanged.
        /// </summary>
        public static string replaceControlChars(string text)
        {
            return text.Replace("\\r", "\r").Replace("\\n", "\n").Replace("\\t", "\t");
        }

        /// <summary>
        /// Zero in beginDate or endDate means that bound is open, and both bounds are inclusive.
        /// For example, with begin 100 and end 200, a record at 250 gives false. With begin 0 and
        /// end 200, a record at 50 gives true. With both at 0, every record passes.
        /// </summary>
        public static bool checkAccountEnquiryRecordDateClause(long beginDate, long endDate, long recordDate)
        {
            bool result = true;
            // Both bounds set: the record must lie within the range. The else-if branches below
            // handle the cases where only one bound is set.
            if (beginDate != 0 && endDate != 0 && (recordDate < beginDate || recordDate > endDate))
            {
                result = false;
            }
            else if (beginDate != 0 && recordDate < beginDate)
            {
                result = false;
            }
            else if (endDate != 0 && recordDate > endDate)
            {
                result = false;
            }
            return result;
        }
    }
}
