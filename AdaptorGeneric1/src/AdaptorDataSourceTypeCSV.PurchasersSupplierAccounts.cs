/*
 * Reads delimited text files from a configured folder and turns their rows into purchaser,
 * supplier account and supplier account address records, using an AdaptorDataMapping to decide
 * which CSV column feeds each record field. Each of the three methods follows the same path. It
 * casts the mapping's data source to AdaptorDataSourceCSV, lists the files in its folder that
 * match the mapping's sourceFileLocation pattern, and parses each one with
 * UtilsDataParserTextFile. It then builds a column-name-to-index lookup with getDataColumns and
 * copies the guarded fields of every qualifying row into one shared record list. Records reach the
 * returned document only when at least one file matched and every matched file was parsed and
 * mapped without error. Otherwise the document keeps an error status and a message describing
 * where processing stopped.
 */
using EcommerceStandardsDocuments;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;

using ConnectorLibrary;


namespace AdaptorGeneric1
{
    /// <summary>
    /// Functions handle the loading and reading of CSV files. CSV files can come in different formats and the adaptor has to map this data
    /// to the correct data format that is required. Based on the Adaptor Data Mapping information a new data collection based on the ECS 
    /// version is constructed.
    /// </summary>
    public partial class AdaptorDataSourceTypeCSV
    {
        /// <summary>
        /// Builds an ESDocumentPurchaser with one record per row whose mapped keyPurchaserID column
        /// has data; rows without it are skipped without any error. Example: a.csv has 3 rows, 2 of
        /// them with IDs, and b.csv has 1 row with an ID. Both parse, so the document holds 3
        /// records. If b.csv failed to parse instead, none of the records from a.csv would be
        /// returned.
        /// </summary>
        public static ESDocumentPurchaser getPurchasers(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport)
        {
            // This is the fallback result. When the folder exists but no file matches the pattern,
            // the loop never runs and success stays false. The caller then receives this
            // unknown-error status and message, with the null records and configs passed to the
            // constructor.
            ESDocumentPurchaser returnDocument = new ESDocumentPurchaser(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Purchasers", 5, "", DATA_SOURCE_INTERNAL_NAME), null, null);

            // Collects records across all matched files. It is copied into the document only in
            // the final success block, so records built from earlier files are dropped if a later
            // file fails.
            List<ESDRecordPurchaser> r = new List<ESDRecordPurchaser>();

            // A fresh instance is created for each qualifying row before it is added, so no two
            // list entries share one record object.
            ESDRecordPurchaser thisRecord = null;

            // Set true after each file finishes its row loop and false on any failure. A failure
            // is always followed by break, so the final value tells whether the loop ran through
            // every file without error.
            bool success = false;


            // Configuration map returned with the document. Its single dataFields entry comes from
            // the mapping's exportFieldMap, not from the columns found in the files.
            Dictionary<string, string> exportConfigurationDataFields = new Dictionary<string, string>();
            // Replaced for each file from the column names that file's parse returns, so a row is
            // always indexed by its own file's header order.
            Dictionary<string, int> availableDataColumns = new Dictionary<string, int>();

            try
            {
                // If the mapping's data source is not an AdaptorDataSourceCSV, this cast throws
                // InvalidCastException. The outer catch reports that as an incorrect-configuration
                // result.
                AdaptorDataSourceCSV dataSourceCSV = (AdaptorDataSourceCSV)dataExport.adaptorDataSource;

                // A missing folder is reported as an error without throwing, and no file is read.
                if (System.IO.Directory.Exists(dataSourceCSV.folderLocation))
                {
                    // sourceFileLocation is used as a file-name search pattern inside
                    // folderLocation. For example, a pattern such as purchasers*.csv picks up
                    // every matching file, and the files are processed in the order GetFiles
                    // returns them.
                    string[] allFileLocations = Directory.GetFiles(dataSourceCSV.folderLocation, dataExport.sourceFileLocation);

                    foreach (string thisFileLocation in allFileLocations)
                    {
                        string[] dataColumns;
                        DataTable dt;
                        string errorMessage;

                        // Each configured delimiter, enclosing and escaping character passes
                        // through replaceControlChars before parsing. On success the parser hands
                        // back the header names in dataColumns and the rows in dt. On failure
                        // errorMessage is filled in, but only the file path is reported below.
                        if (UtilsDataParserTextFile.tryParseTextFile(thisFileLocation, replaceControlChars(dataSourceCSV.dataRowDelimiter), replaceControlChars(dataSourceCSV.dataFieldDelimiter), replaceControlChars(dataSourceCSV.dataFieldEnclosingCharacter), replaceControlChars(dataSourceCSV.dataFieldEscapingCharacter), true, new string[0], out dataColumns, out dt, out errorMessage))
                        {
                            // Lookups below use the mapped source field name after Trim and
                            // ToUpper. For example, a mapping of " Purchaser Code " is looked up
                            // as "PURCHASER CODE".
                            availableDataColumns = getDataColumns(dataColumns);

                            //Add the datatable rows into the purchasers
                            try
                            {
                                // Any exception thrown while turning rows into records is caught
                                // below and stops processing of all remaining files. One example
                                // is a mapped column name that is absent from
                                // availableDataColumns, which makes the dictionary indexer throw.
                                foreach (DataRow row in dt.Rows)
                                {
                                    // we've got a data record.  
                                    if (doesDataRowContainsFieldData("keyPurchaserID", dataExport, availableDataColumns, row))
                                    {
                                        thisRecord = new EcommerceStandardsDocuments.ESDRecordPurchaser();

                                        // Every field read follows the same chain. Ask the mapping
                                        // for the CSV column name mapped to the record field, trim
                                        // and upper-case it, turn it into a column index, then
                                        // take the cell as text without trimming it.
                                        thisRecord.keyPurchaserID = row[availableDataColumns[dataExport.getDataMappingSourceField("keyPurchaserID").Trim().ToUpper()]].ToString();


                                        if (doesDataRowContainsFieldData("purchaserCode", dataExport, availableDataColumns, row))
                                        {
                                            thisRecord.purchaserCode = row[availableDataColumns[dataExport.getDataMappingSourceField("purchaserCode").Trim().ToUpper()]].ToString();
                                        }



                                        if (doesDataRowContainsFieldData("name", dataExport, availableDataColumns, row))
                                        {
                                            thisRecord.name = row[availableDataColumns[dataExport.getDataMappingSourceField("name").Trim().ToUpper()]].ToString();
                                        }



                                        if (doesDataRowContainsFieldData("contact", dataExport, availableDataColumns, row))
                                        {
                                            thisRecord.contact = row[availableDataColumns[dataExport.getDataMappingSourceField("contact").Trim().ToUpper()]].ToString();
                                        }



                                        // isIndividual is changed only when its mapped column has
                                        // data. Then only the exact, case-sensitive value Y gives
                                        // true, so y, Yes, 1 or TRUE all give false.
                                        if (doesDataRowContainsFieldData("isIndividual", dataExport, availableDataColumns, row))
                                        {
                                            string s = row[availableDataColumns[dataExport.getDataMappingSourceField("isIndividual").Trim().ToUpper()]].ToString();
                                            thisRecord.isIndividual = false;
                                            if (s == "Y")
                                            {
                                                thisRecord.isIndividual = true;
                                            }
                                        }

                                        // Records are appended in file order, then in row order
                                        // within each file.
                                        r.Add(thisRecord);
                                    }
                                }

                                // This entry is rewritten with the same value after every file
                                // that is read successfully, so its content does not depend on how
                                // many files there were.
                                exportConfigurationDataFields["dataFields"] = generateColumnList(dataExport.exportFieldMap);

                                success = true;

                                // The success message names the file just read, so after several
                                // files it names only the last one.
                                returnDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Purchasers", 1, thisFileLocation, DATA_SOURCE_INTERNAL_NAME);
                            }
                            catch (Exception ex)
                            {
                                // This ends the file loop. The exception text becomes the document
                                // message, and the final success block is skipped, so the
                                // processing-error status set here is what the caller sees.
                                returnDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Purchasers", 4, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                                returnDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                success = false;
                                break;
                            }
                        }
                        else
                        {
                            // A failed parse stops the run at this file, and any files after it
                            // are never opened. The message carries the file path but not the
                            // parser's errorMessage.
                            returnDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Purchasers", 4, "Could not parse the CSV file that was located at: " + thisFileLocation + " aborted processing any more files.", DATA_SOURCE_INTERNAL_NAME);
                            returnDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                            success = false;
                            break;
                        }
                    }
                }
                else
                {
                    returnDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Purchasers", 2, "The CSV folder directory could not be found, directory: " + dataExport.sourceFileLocation, DATA_SOURCE_INTERNAL_NAME);
                    // A missing folder is classed as a connector configuration problem rather than
                    // a data processing one.
                    returnDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                    success = false;
                }
            }
            catch (Exception ex)
            {
                // Catches failures outside the per-row try block and reports all of them as
                // incorrect configuration. These include the data-source cast, GetFiles,
                // getDataColumns and anything thrown by the parser call.
                returnDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Purchasers", 2, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                returnDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                success = false;
            }

            // Records, config and success status are attached together only here, so a
            // RESULT_SUCCESS document always has dataRecords and configs set. A matched file that
            // parses but has no qualifying rows still succeeds, with an empty array.
            if (success)
            {
                returnDocument.dataRecords = r.ToArray();
                returnDocument.configs = exportConfigurationDataFields;
                returnDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            return returnDocument;
        }

        /// <summary>
        /// Get a list of supplier accounts that should be exported.
        /// </summary>
        /// <param name="adaptor"></param>
        /// <param name="dataExport"></param>
        /// <returns>List of data records</returns>
        public static ESDocumentSupplierAccount getSupplierAccounts(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport)
        {
            // Follows the same file-by-file flow as getPurchasers, producing supplier account
            // records keyed by keySupplierAccountID, with extra conversion rules. Flag columns are
            // normalised to the strings Y or N. balance and limit are parsed as decimals and fall
            // back to 0. Authority number columns become one-element arrays, and termsType is
            // limited to a fixed set of payment-terms constants. This initial document is what the
            // caller gets if no file matches the pattern.
            ESDocumentSupplierAccount returnDocument = new ESDocumentSupplierAccount(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Accounts", 5, "", DATA_SOURCE_INTERNAL_NAME), null, null);

            // Shared across all matched files, and dropped unless the loop finishes without a
            // failure.
            List<ESDRecordSupplierAccount> r = new List<ESDRecordSupplierAccount>();

            ESDRecordSupplierAccount thisRecord = null;

            // False until a file completes its row loop. It also stays false when the pattern
            // matches no file, leaving the unknown-error result in place.
            bool success = false;


            Dictionary<string, string> exportConfigurationDataFields = new Dictionary<string, string>();
            // Replaced for each file after parsing, so a row is always looked up against its own
            // file's header.
            Dictionary<string, int> availableDataColumns = new Dictionary<string, int>();

            try
            {
                // A data source of another type throws here, and the outer catch reports it as
                // incorrect configuration.
                AdaptorDataSourceCSV dataSourceCSV = (AdaptorDataSourceCSV)dataExport.adaptorDataSource;

                if (System.IO.Directory.Exists(dataSourceCSV.folderLocation))
                {
                    // Every matching file is read, so a pattern such as accounts*.csv pulls rows
                    // from several files into one document.
                    string[] allFileLocations = Directory.GetFiles(dataSourceCSV.folderLocation, dataExport.sourceFileLocation);

                    foreach (string thisFileLocation in allFileLocations)
                    {
                        string[] dataColumns;
                        DataTable dt;
                        string errorMessage;

                        // Every file is parsed with the same delimiter settings. A false return
                        // stops the whole run at this file.
                        if (UtilsDataParserTextFile.tryParseTextFile(thisFileLocation, replaceControlChars(dataSourceCSV.dataRowDelimiter), replaceControlChars(dataSourceCSV.dataFieldDelimiter), replaceControlChars(dataSourceCSV.dataFieldEnclosingCharacter), replaceControlChars(dataSourceCSV.dataFieldEscapingCharacter), true, new string[0], out dataColumns, out dt, out errorMessage))
                        {
                            // Indexes for this file only; the next file builds its own lookup.
                            availableDataColumns = getDataColumns(dataColumns);

                            //Add the datatable rows into the supplier accounts
                            try
                            {
                                foreach (DataRow row in dt.Rows)
                                {
                                    // we've got a data record.  
                                    if (doesDataRowContainsFieldData("keySupplierAccountID", dataExport, availableDataColumns, row))
                                    {
                                        thisRecord = new EcommerceStandardsDocuments.ESDRecordSupplierAccount();

                                        // The key is copied as the cell's text with no trimming or
                                        // case change, so " A1" and "A1" stay distinct keys.
                                        thisRecord.keySupplierAccountID = row[availableDataColumns[dataExport.getDataMappingSourceField("keySupplierAccountID").Trim().ToUpper()]].ToString();



                                        if (doesDataRowContainsFieldData("keyPriceLevelID", dataExport, availableDataColumns, row))
                                        {
                                            // Each optional field below is assigned only when its
                                            // mapped column has data; otherwise the record keeps
                                            // its default value.
                                            thisRecord.keyPriceLevelID = row[availableDataColumns[dataExport.getDataMappingSourceField("keyPriceLevelID").Trim().ToUpper()]].ToString();
                                        }

                                        



                                        // supplierAccountCode
                                        if (doesDataRowContainsFieldData("supplierAccountCode", dataExport, availableDataColumns, row))
                                        {
                                            thisRecord.supplierAccountCode = row[availableDataColumns[dataExport.getDataMappingSourceField("supplierAccountCode").Trim().ToUpper()]].ToString();
                                        }

                                        // accountName
                                        if (doesDataRowContainsFieldData("accountName", dataExport, availableDataColumns, row))
                                        {
                                            thisRecord.accountName = row[availableDataColumns[dataExport.getDataMappingSourceField("accountName").Trim().ToUpper()]].ToString();
                                        }

                                        // contactName
                                        if (doesDataRowContainsFieldData("contactName", dataExport, availableDataColumns, row))
                                        {
                                            thisRecord.contactName = row[availableDataColumns[dataExport.getDataMappingSourceField("contactName").Trim().ToUpper()]].ToString();
                                        }

                                        // orgName
                                        if (doesDataRowContainsFieldData("orgName", dataExport, availableDataColumns, row))
                                        {
                                            thisRecord.orgName = row[availableDataColumns[dataExport.getDataMappingSourceField("orgName").Trim().ToUpper()]].ToString();
                                        }

                                        // Start of custom group field arrays
                                        if (doesDataRowContainsFieldData("authorityNumbers", dataExport, availableDataColumns, row))
                                        {
                                            // Each authority field becomes a one-element array
                                            // holding the single mapped cell value. A cell of
                                            // 12345 gives { "12345" }.
                                            thisRecord.authorityNumbers = new string[] { row[availableDataColumns[dataExport.getDataMappingSourceField("authorityNumbers").Trim().ToUpper()]].ToString() };
                                        }

                                        if (doesDataRowContainsFieldData("authorityNumberLabels", dataExport, availableDataColumns, row))
                                        {
                                            // Filled independently of authorityNumbers, so one
                                            // array can be set while the other is left unset on
                                            // the same record.
                                            thisRecord.authorityNumberLabels = new string[] { row[availableDataColumns[dataExport.getDataMappingSourceField("authorityNumberLabels").Trim().ToUpper()]].ToString() };
                                        }

                                        if (doesDataRowContainsFieldData("authorityNumberTypes", dataExport, availableDataColumns, row))
                                        {
                                            try
                                            {
                                                // Convert.ToInt32 turns a cell of 7 into { 7 }. A
                                                // cell it cannot read, such as 2.5 or text, is
                                                // swallowed by the empty catch, leaving
                                                // authorityNumberTypes unset without failing the
                                                // row.
                                                thisRecord.authorityNumberTypes = new int[] { Convert.ToInt32(row[availableDataColumns[dataExport.getDataMappingSourceField("authorityNumberTypes").Trim().ToUpper()]].ToString()) };
                                            }
                                            catch { }
                                        }
                                        // End of custom group field arrays




                                        // email
                                        if (doesDataRowContainsFieldData("email", dataExport, availableDataColumns, row))
                                        {
                                            thisRecord.email = row[availableDataColumns[dataExport.getDataMappingSourceField("email").Trim().ToUpper()]].ToString();
                                        }

                                        // phone
                                        if (doesDataRowContainsFieldData("phone", dataExport, availableDataColumns, row))
                                        {
                                            thisRecord.phone = row[availableDataColumns[dataExport.getDataMappingSourceField("phone").Trim().ToUpper()]].ToString();
                                        }

                                        // accountClass
                                        if (doesDataRowContainsFieldData("accountClass", dataExport, availableDataColumns, row))
                                        {
                                            thisRecord.accountClass = row[availableDataColumns[dataExport.getDataMappingSourceField("accountClass").Trim().ToUpper()]].ToString();
                                        }

                                        // paymentTypes
                                        if (doesDataRowContainsFieldData("paymentTypes", dataExport, availableDataColumns, row))
                                        {
                                            thisRecord.paymentTypes = row[availableDataColumns[dataExport.getDataMappingSourceField("paymentTypes").Trim().ToUpper()]].ToString();
                                        }


                                        // keyPurchaserID
                                        if (doesDataRowContainsFieldData("keyPurchaserID", dataExport, availableDataColumns, row))
                                        {
                                            // Supplier accounts can carry a purchaser key; it is
                                            // copied as plain text with no check against any
                                            // purchaser records.
                                            thisRecord.keyPurchaserID = row[availableDataColumns[dataExport.getDataMappingSourceField("keyPurchaserID").Trim().ToUpper()]].ToString();
                                        }

                                        // Territory
                                        if (doesDataRowContainsFieldData("territory", dataExport, availableDataColumns, row))
                                        {
                                            thisRecord.territory = row[availableDataColumns[dataExport.getDataMappingSourceField("territory").Trim().ToUpper()]].ToString();
                                        }



                                        // shippingMethod
                                        if (doesDataRowContainsFieldData("shippingMethod", dataExport, availableDataColumns, row))
                                        {
                                            thisRecord.shippingMethod = row[availableDataColumns[dataExport.getDataMappingSourceField("shippingMethod").Trim().ToUpper()]].ToString();
                                        }

                                        // isOnHold
                                        if (doesDataRowContainsFieldData("isOnHold", dataExport, availableDataColumns, row))
                                        {
                                            // These flags are stored as the strings Y or N, not
                                            // booleans. Only an exact, case-sensitive Y stays Y,
                                            // and any other value, including y or Yes, becomes N.
                                            // A column with no data leaves the flag untouched.
                                            string s = row[availableDataColumns[dataExport.getDataMappingSourceField("isOnHold").Trim().ToUpper()]].ToString();
                                            thisRecord.isOnHold = "N";
                                            if (s == "Y")
                                            {
                                                thisRecord.isOnHold = "Y";
                                            }
                                        }

                                        // isOutsideBalance
                                        if (doesDataRowContainsFieldData("isOutsideBalance", dataExport, availableDataColumns, row))
                                        {
                                            // Same exact-Y rule as isOnHold.
                                            string s = row[availableDataColumns[dataExport.getDataMappingSourceField("isOutsideBalance").Trim().ToUpper()]].ToString();
                                            thisRecord.isOutsideBalance = "N";
                                            if (s == "Y")
                                            {
                                                thisRecord.isOutsideBalance = "Y";
                                            }
                                        }

                                        // isOutsideTerms
                                        if (doesDataRowContainsFieldData("isOutsideTerms", dataExport, availableDataColumns, row))
                                        {
                                            // Same exact-Y rule again; a value of TRUE becomes N.
                                            string s = row[availableDataColumns[dataExport.getDataMappingSourceField("isOutsideTerms").Trim().ToUpper()]].ToString();
                                            thisRecord.isOutsideTerms = "N";
                                            if (s == "Y")
                                            {
                                                thisRecord.isOutsideTerms = "Y";
                                            }
                                        }

                                        // balance
                                        if (doesDataRowContainsFieldData("balance", dataExport, availableDataColumns, row))
                                        {
                                            try
                                            {
                                                // Convert.ToDecimal reads the text using the current
                                                // culture. Under a culture with comma grouping and
                                                // dot decimals, 1,234.50 becomes 1234.50. Unreadable
                                                // text such as N/A sets balance to 0 instead of
                                                // failing the row.
                                                thisRecord.balance = Convert.ToDecimal(row[availableDataColumns[dataExport.getDataMappingSourceField("balance").Trim().ToUpper()]].ToString());
                                            }
                                            catch (Exception)
                                            {
                                                thisRecord.balance = 0;
                                            }
                                        }

                                        // limit
                                        if (doesDataRowContainsFieldData("limit", dataExport, availableDataColumns, row))
                                        {
                                            try
                                            {
                                                // Same fallback as balance, so a limit of 0 in the
                                                // output can come either from a real zero or from an
                                                // unreadable cell.
                                                thisRecord.limit = Convert.ToDecimal(row[availableDataColumns[dataExport.getDataMappingSourceField("limit").Trim().ToUpper()]].ToString());
                                            }
                                            catch (Exception)
                                            {
                                                thisRecord.limit = 0;
                                            }
                                        }

                                        // termsType
                                        if (doesDataRowContainsFieldData("termsType", dataExport, availableDataColumns, row))
                                        {
                                            // The raw cell text is stored first and then checked
                                            // against the allowed constants below.
                                            thisRecord.termsType = row[availableDataColumns[dataExport.getDataMappingSourceField("termsType").Trim().ToUpper()]].ToString();

                                            // Only the five listed payment-terms constants are
                                            // kept, compared as exact case-sensitive strings. Any
                                            // other value, including a copy with different casing,
                                            // is replaced with ACCOUNT_PAYMENT_TERMS_NA. So when
                                            // the column has data, the record holds one of these
                                            // six values.
                                            if (!(thisRecord.termsType == EcommerceStandardsDocuments.ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_CASH_ON_DELIVERY ||
                                                 thisRecord.termsType == EcommerceStandardsDocuments.ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_DAY_OF_MONTH ||
                                                 thisRecord.termsType == EcommerceStandardsDocuments.ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_DAY_OF_MONTH_AFTER_DAY_OF_MONTH ||
                                                 thisRecord.termsType == EcommerceStandardsDocuments.ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_GIVEN_NO_DAYS ||
                                                 thisRecord.termsType == EcommerceStandardsDocuments.ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_NO_DAYS_AFTER_END_OF_MONTH))
                                            {
                                                thisRecord.termsType = EcommerceStandardsDocuments.ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_NA;
                                            }
                                        }

                                        // termsDescription
                                        if (doesDataRowContainsFieldData("termsDescription", dataExport, availableDataColumns, row))
                                        {
                                            // The description and both terms values are kept as
                                            // raw text; no numeric or format check is applied.
                                            thisRecord.termsDescription = row[availableDataColumns[dataExport.getDataMappingSourceField("termsDescription").Trim().ToUpper()]].ToString();
                                        }

                                        // termsValue1
                                        if (doesDataRowContainsFieldData("termsValue1", dataExport, availableDataColumns, row))
                                        {
                                            // termsValue1 is not checked against termsType, so any
                                            // text is accepted whatever the terms type.
                                            thisRecord.termsValue1 = row[availableDataColumns[dataExport.getDataMappingSourceField("termsValue1").Trim().ToUpper()]].ToString();
                                        }

                                        // termsValue2
                                        if (doesDataRowContainsFieldData("termsValue2", dataExport, availableDataColumns, row))
                                        {
                                            thisRecord.termsValue2 = row[availableDataColumns[dataExport.getDataMappingSourceField("termsValue2").Trim().ToUpper()]].ToString();
                                        }

                                        // Added whatever optional fields were found, as long as
                                        // the key was present.
                                        r.Add(thisRecord);
                                    }
                                }

                                // Same dataFields entry on every successful file, taken from the
                                // mapping rather than the CSV header.
                                exportConfigurationDataFields["dataFields"] = generateColumnList(dataExport.exportFieldMap);

                                success = true;

                                // Overwritten per file, so it names only the last file read.
                                returnDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Accounts", 1, thisFileLocation, DATA_SOURCE_INTERNAL_NAME);
                            }
                            catch (Exception ex)
                            {
                                // Stops the loop. The processing-error status survives because the
                                // success block is skipped.
                                returnDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Accounts", 4, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                                returnDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                success = false;
                                break;
                            }
                        }
                        else
                        {
                            // Files after this one are not read, and records already collected are
                            // not returned.
                            returnDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Accounts", 4, "Could not parse the CSV file that was located at: " + thisFileLocation + " aborted processing any more files.", DATA_SOURCE_INTERNAL_NAME);
                            returnDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                            success = false;
                            break;
                        }
                    }
                }
                else
                {
                    returnDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Accounts", 2, "The CSV folder directory could not be found, directory: " + dataExport.sourceFileLocation, DATA_SOURCE_INTERNAL_NAME);
                    // A missing folder counts as a configuration problem, not a data processing
                    // error.
                    returnDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                    success = false;
                }
            }
            catch (Exception ex)
            {
                returnDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Accounts", 2, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                // Catches the cast, GetFiles, getDataColumns and parser-call exceptions, all
                // reported as incorrect configuration.
                returnDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                success = false;
            }

            // Records and configs are attached only when every matched file succeeded.
            if (success)
            {
                returnDocument.dataRecords = r.ToArray();
                returnDocument.configs = exportConfigurationDataFields;
                returnDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            return returnDocument;
        }


        /// <summary>
        /// Follows the same flow as the other methods, producing supplier account address records.
        /// A row must have data for both keySupplierAccountID and keyAddressID to produce a record.
        /// Example: rows (A1, ADDR1), (A1 with no address id) and (A2, ADDR9) give two records, and
        /// the middle row is skipped.
        /// </summary>
        public static ESDocumentSupplierAccountAddress getSupplierAccountAddresses(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport)
        {
            // Returned as-is when no file matches the pattern: unknown-error status and null
            // records.
            ESDocumentSupplierAccountAddress returnDocument = new ESDocumentSupplierAccountAddress(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Addresses", 5, "", DATA_SOURCE_INTERNAL_NAME), null, null);

            // Accumulates address records from all matched files; dropped if any file fails.
            List<ESDRecordSupplierAccountAddress> r = new List<ESDRecordSupplierAccountAddress>();

            ESDRecordSupplierAccountAddress thisRecord = null;

            bool success = false;


            Dictionary<string, string> exportConfigurationDataFields = new Dictionary<string, string>();
            Dictionary<string, int> availableDataColumns = new Dictionary<string, int>();

            try
            {
                AdaptorDataSourceCSV dataSourceCSV = (AdaptorDataSourceCSV)dataExport.adaptorDataSource;

                if (System.IO.Directory.Exists(dataSourceCSV.folderLocation))
                {
                    // As in the other methods, sourceFileLocation acts as a search pattern, not a
                    // full path.
                    string[] allFileLocations = Directory.GetFiles(dataSourceCSV.folderLocation, dataExport.sourceFileLocation);

                    foreach (string thisFileLocation in allFileLocations)
                    {
                        string[] dataColumns;
                        DataTable dt;
                        string errorMessage;

                        // A parse failure here ends the run and reports this file's path.
                        if (UtilsDataParserTextFile.tryParseTextFile(thisFileLocation, replaceControlChars(dataSourceCSV.dataRowDelimiter), replaceControlChars(dataSourceCSV.dataFieldDelimiter), replaceControlChars(dataSourceCSV.dataFieldEnclosingCharacter), replaceControlChars(dataSourceCSV.dataFieldEscapingCharacter), true, new string[0], out dataColumns, out dt, out errorMessage))
                        {
                            // Rebuilt per file so each file's header order is respected.
                            availableDataColumns = getDataColumns(dataColumns);

                            //Add the datatable rows into the supplier account addresses
                            try
                            {
                                // A failure while reading any row ends processing of all files
                                // through the catch below.
                                foreach (DataRow row in dt.Rows)
                                {
                                    // we've got a data record.  
                                    if (doesDataRowContainsFieldData("keySupplierAccountID", dataExport, availableDataColumns, row) &&
                                        doesDataRowContainsFieldData("keyAddressID", dataExport, availableDataColumns, row))
                                    {
                                        thisRecord = new EcommerceStandardsDocuments.ESDRecordSupplierAccountAddress();

                                        // Both keys are read without their own guard because the
                                        // condition above has already checked them.
                                        thisRecord.keySupplierAccountID = row[availableDataColumns[dataExport.getDataMappingSourceField("keySupplierAccountID").Trim().ToUpper()]].ToString();
                                        thisRecord.keyAddressID = row[availableDataColumns[dataExport.getDataMappingSourceField("keyAddressID").Trim().ToUpper()]].ToString();

                                        // addressDescription
                                        if (doesDataRowContainsFieldData("description", dataExport, availableDataColumns, row))
                                        {
                                            thisRecord.description = row[availableDataColumns[dataExport.getDataMappingSourceField("description").Trim().ToUpper()]].ToString();
                                        }

                                        // orgName
                                        if (doesDataRowContainsFieldData("orgName", dataExport, availableDataColumns, row))
                                        {
                                            thisRecord.orgName = row[availableDataColumns[dataExport.getDataMappingSourceField("orgName").Trim().ToUpper()]].ToString();
                                        }


                                        // contactName
                                        if (doesDataRowContainsFieldData("contact", dataExport, availableDataColumns, row))
                                        {
                                            // The record field and the mapping key are both
                                            // contact; the contactName label above does not name a
                                            // separate field.
                                            thisRecord.contact = row[availableDataColumns[dataExport.getDataMappingSourceField("contact").Trim().ToUpper()]].ToString();
                                        }

                                        // contactName
                                        if (doesDataRowContainsFieldData("contact", dataExport, availableDataColumns, row))
                                        {
                                            thisRecord.contact = row[availableDataColumns[dataExport.getDataMappingSourceField("contact").Trim().ToUpper()]].ToString();
                                        }

                                        // phone
                                        if (doesDataRowContainsFieldData("phone", dataExport, availableDataColumns, row))
                                        {
                                            thisRecord.phone = row[availableDataColumns[dataExport.getDataMappingSourceField("phone").Trim().ToUpper()]].ToString();
                                        }

                                        // Fax
                                        if (doesDataRowContainsFieldData("fax", dataExport, availableDataColumns, row))
                                        {
                                            thisRecord.fax = row[availableDataColumns[dataExport.getDataMappingSourceField("fax").Trim().ToUpper()]].ToString();
                                        }

                                        // address1
                                        if (doesDataRowContainsFieldData("address1", dataExport, availableDataColumns, row))
                                        {
                                            thisRecord.address1 = row[availableDataColumns[dataExport.getDataMappingSourceField("address1").Trim().ToUpper()]].ToString();
                                        }

                                        // address2
                                        if (doesDataRowContainsFieldData("address2", dataExport, availableDataColumns, row))
                                        {
                                            thisRecord.address2 = row[availableDataColumns[dataExport.getDataMappingSourceField("address2").Trim().ToUpper()]].ToString();
                                        }

                                        // address3
                                        if (doesDataRowContainsFieldData("address3", dataExport, availableDataColumns, row))
                                        {
                                            thisRecord.address3 = row[availableDataColumns[dataExport.getDataMappingSourceField("address3").Trim().ToUpper()]].ToString();
                                        }

                                        // region
                                        if (doesDataRowContainsFieldData("region", dataExport, availableDataColumns, row))
                                        {
                                            thisRecord.region = row[availableDataColumns[dataExport.getDataMappingSourceField("region").Trim().ToUpper()]].ToString();
                                        }

                                        // country
                                        if (doesDataRowContainsFieldData("country", dataExport, availableDataColumns, row))
                                        {
                                            thisRecord.country = row[availableDataColumns[dataExport.getDataMappingSourceField("country").Trim().ToUpper()]].ToString();
                                        }

                                        // postcode
                                        if (doesDataRowContainsFieldData("postcode", dataExport, availableDataColumns, row))
                                        {
                                            thisRecord.postcode = row[availableDataColumns[dataExport.getDataMappingSourceField("postcode").Trim().ToUpper()]].ToString();
                                        }

                                        // freightCode
                                        if (doesDataRowContainsFieldData("freightCode", dataExport, availableDataColumns, row))
                                        {
                                            thisRecord.freightCode = row[availableDataColumns[dataExport.getDataMappingSourceField("freightCode").Trim().ToUpper()]].ToString();
                                        }

                                        // isPrimary
                                        if (doesDataRowContainsFieldData("isPrimary", dataExport, availableDataColumns, row))
                                        {
                                            // isPrimary is stored as the string Y or N. Only an
                                            // exact Y stays Y, so y or Yes becomes N, and a column
                                            // with no data leaves it untouched.
                                            string s = row[availableDataColumns[dataExport.getDataMappingSourceField("isPrimary").Trim().ToUpper()]].ToString();
                                            thisRecord.isPrimary = "N";
                                            if (s == "Y")
                                            {
                                                thisRecord.isPrimary = "Y";
                                            }
                                        }

                                        // isDelivery
                                        if (doesDataRowContainsFieldData("isDelivery", dataExport, availableDataColumns, row))
                                        {
                                            // Same exact-Y rule as isPrimary.
                                            string s = row[availableDataColumns[dataExport.getDataMappingSourceField("isDelivery").Trim().ToUpper()]].ToString();
                                            thisRecord.isDelivery = "N";
                                            if (s == "Y")
                                            {
                                                thisRecord.isDelivery = "Y";
                                            }
                                        }

                                        // Added whenever both keys were present, whatever optional
                                        // fields were found.
                                        r.Add(thisRecord);
                                    }
                                }

                                // Same configuration entry as the other methods, taken from the
                                // mapping's exportFieldMap.
                                exportConfigurationDataFields["dataFields"] = generateColumnList(dataExport.exportFieldMap);

                                success = true;

                                // Names only the latest file read, replacing the message from any
                                // earlier file.
                                returnDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Addresses", 1, thisFileLocation, DATA_SOURCE_INTERNAL_NAME);
                            }
                            catch (Exception ex)
                            {
                                // Ends the file loop and leaves the processing-error status in
                                // place, because success is false.
                                returnDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Addresses", 4, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                                returnDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                success = false;
                                break;
                            }
                        }
                        else
                        {
                            // Later files are not read, and records gathered so far are not
                            // returned.
                            returnDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Addresses", 4, "Could not parse the CSV file that was located at: " + thisFileLocation + " aborted processing any more files.", DATA_SOURCE_INTERNAL_NAME);
                            returnDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                            success = false;
                            break;
                        }
                    }
                }
                else
                {
                    returnDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Addresses", 2, "The CSV folder directory could not be found, directory: " + dataExport.sourceFileLocation, DATA_SOURCE_INTERNAL_NAME);
                    // A missing folder is reported as incorrect configuration and nothing is read.
                    returnDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                    success = false;
                }
            }
            catch (Exception ex)
            {
                returnDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Addresses", 2, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                // Errors outside the row loop, such as the cast or file listing, are reported as
                // incorrect configuration.
                returnDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                success = false;
            }

            // Records, configs and the success status are set together, only after every matched
            // file succeeded.
            if (success)
            {
                returnDocument.dataRecords = r.ToArray();
                returnDocument.configs = exportConfigurationDataFields;
                returnDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            // The caller always receives a document: either success with records, or an error
            // status with its message.
            return returnDocument;
        }
    }
}
