/*
 * Reads delimited text files from a configured folder and turns their rows into ecommerce
 * standards documents: one customer account looked up by its key, and two price lists, one by
 * price level and one by price level and quantity. Each method casts the mapping's data source to
 * CSV settings and lists the files matching the mapping's file pattern. It parses each file with
 * the configured row, field, enclosing and escaping characters, maps header names to column
 * positions, and copies each mapped field a row holds into a record. A document gets records, the
 * dataFields setting and success status only when the last file processed parsed and had its rows
 * read without an exception.
 */
using System;
using System.Data;
using System.Collections.Generic;
using EcommerceStandardsDocuments;
using ConnectorLibrary;

namespace AdaptorGeneric1
{
    /**
     * 
     * AdaptorDataSourceTypeCSV
     * 
     * Contains the methods that parses the data from within a CSV.
     * 
     */
    public partial class AdaptorDataSourceTypeCSV
    {

        /** 
         * getCustomerAccountStatus
         * 
         * @param AdaptorGeneric1 adaptor
         * @param AdaptorDataMapping dataExport
         * @param String keyCustomerAccountID 
         * @param String checkOnHold
         * @param String checkBalance
         * @param String checkTerms
         * @return ESDocumentCustomerAccount
         * 
         * Retrieve the customer account status and returns the result in a ESDocumentCustomerAccount.
         */
        public static ESDocumentCustomerAccount getCustomerAccountStatus(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, String keyCustomerAccountID, String checkOnHold, String checkBalance, String checkTerms) {

            // the ESDocument that will be returned with the retrieved data
            ESDocumentCustomerAccount doc = new ESDocumentCustomerAccount(WebResultConstants.RESULT_ERROR_UNKNOWN, 
                Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Status", 5, "",
                DATA_SOURCE_INTERNAL_NAME), null, null);

            // the list of customer account data records to return to the caller
            List<ESDRecordCustomerAccount> customerAccountList = new List<ESDRecordCustomerAccount>();

            // customer account data records record
            ESDRecordCustomerAccount customerAccount = null;

            // whether the data source was successfully accessed or not
            bool lookupSucceeded = false;

            // a dictionary of configuration settings that may have been applied
            Dictionary<String, String> configs = new Dictionary<String, String>();

            // the columns for the CSV discovered
            Dictionary<String, int> exportedCSVColumns = new Dictionary<String, int>();

            // The outer try covers the cast, the folder check, the directory listing and the
            // parser call. An exception from any of them skips the inner handlers and lands in the
            // last catch, which reports it as incorrect configuration rather than as a processing
            // error.
            try
            {
                // The cast assumes the mapping is bound to a CSV data source. Any other data
                // source type makes the cast throw InvalidCastException, and the outer catch
                // reports it with the exception text.
                AdaptorDataSourceCSV dataSourceCSV = (AdaptorDataSourceCSV) dataExport.adaptorDataSource;
                // Checking the folder first lets a missing folder be reported with its path and a
                // configuration status, instead of surfacing as a generic exception from GetFiles.
                if (System.IO.Directory.Exists(dataSourceCSV.folderLocation))
                {
                    // The mapping's source file location is used as a search pattern inside the
                    // folder, so a wildcard can pick up several files and each is scanned in turn.
                    // The order of the returned names is not guaranteed. When nothing matches, the
                    // loop never runs, lookupSucceeded stays false and the document keeps its initial
                    // unknown-error status and system error message.
                    string[] files = System.IO.Directory.GetFiles(dataSourceCSV.folderLocation, dataExport.sourceFileLocation);
                    // Files are read one after another into the same result list. Because the row
                    // loop's break below only leaves the rows of the current file, each later file
                    // is still scanned and can add its own matching account, so several files can
                    // give several records.
                    foreach (String file in files)
                    {
                        String[] headerRow;
                        DataTable dataReport;
                        String errorMessage;
                        // The four separator settings are passed through replaceControlChars
                        // before parsing. On success the parser supplies the header names and a
                        // DataTable of rows. On failure the method writes a message naming the
                        // file and stops scanning further files.
                        if (UtilsDataParserTextFile.tryParseTextFile(file, 
                            replaceControlChars(dataSourceCSV.dataRowDelimiter), 
                            replaceControlChars(dataSourceCSV.dataFieldDelimiter), 
                            replaceControlChars(dataSourceCSV.dataFieldEnclosingCharacter), 
                            replaceControlChars(dataSourceCSV.dataFieldEscapingCharacter), true, new string[] { },
                            out headerRow, out dataReport, out errorMessage))
                        {
                            // The header map is rebuilt for every file, so files may order their
                            // columns differently. Every field read below trims and upper-cases
                            // the mapped source name before looking it up, so this map has to be
                            // keyed by names in that same form for a lookup to find its column.
                            exportedCSVColumns = getDataColumns(headerRow);
                            try
                            {
                                // Rows are scanned from the top of the file, and the first row
                                // whose key equals the requested ID is the one used; any later
                                // rows of the same file with that key are ignored.
                                foreach (DataRow queryRow in dataReport.Rows)
                                {
                                    // A row with no data in the key column is passed over before
                                    // any record is built, so it can never match the requested
                                    // account.
                                    if (doesDataRowContainsFieldData("keyCustomerAccountID", dataExport, exportedCSVColumns, queryRow))
                                    {
                                        // A record is built for every row that has a key, but it
                                        // is only added to the list when the key matches;
                                        // non-matching records are simply replaced on the next
                                        // row.
                                        customerAccount = new ESDRecordCustomerAccount();
                                        // Every field read follows one path: the mapping gives the
                                        // source column name, it is trimmed and upper-cased (a
                                        // mapped name of " Code " becomes "CODE"), the header map
                                        // turns that into a column index, and the cell is
                                        // converted with ToString.
                                        customerAccount.keyCustomerAccountID = queryRow[exportedCSVColumns[dataExport.getDataMappingSourceField("keyCustomerAccountID").Trim().ToUpper()]].ToString();
                                        // The comparison is exact and case-sensitive with no
                                        // trimming, so a requested "C100" matches neither "c100"
                                        // nor "C100 " in the file. A null requested ID matches no
                                        // row because the cell is always converted to a string.
                                        if (customerAccount.keyCustomerAccountID == keyCustomerAccountID)
                                        {
                                            // Optional text fields are copied only when the row
                                            // has data for them; otherwise they keep whatever
                                            // value a new ESDRecordCustomerAccount starts with.
                                            if (doesDataRowContainsFieldData("customerAccountCode", dataExport, exportedCSVColumns, queryRow))
                                            {
                                                customerAccount.customerAccountCode = queryRow[exportedCSVColumns
                                                    [dataExport.getDataMappingSourceField("customerAccountCode").Trim().ToUpper()]].ToString();
                                            }
                                            // The account name is copied as raw text, with no
                                            // trimming or validation.
                                            if (doesDataRowContainsFieldData("accountName", dataExport, exportedCSVColumns, queryRow))
                                            {
                                                customerAccount.accountName = queryRow[exportedCSVColumns[dataExport.getDataMappingSourceField("accountName").Trim().ToUpper()]].ToString();
                                            }
                                            // The contact name is copied as raw text when the row
                                            // has it.
                                            if (doesDataRowContainsFieldData("contactName", dataExport, exportedCSVColumns, queryRow))
                                            {
                                                customerAccount.contactName = queryRow[exportedCSVColumns[dataExport.getDataMappingSourceField("contactName").Trim().ToUpper()]].ToString();
                                            }
                                            // The organisation name is copied as raw text when the
                                            // row has it.
                                            if (doesDataRowContainsFieldData("orgName", dataExport, exportedCSVColumns, queryRow))
                                            {
                                                customerAccount.orgName = queryRow[exportedCSVColumns[dataExport.getDataMappingSourceField("orgName").Trim().ToUpper()]].ToString();
                                            }
                                            // The hold flag is read only when checkOnHold is
                                            // exactly "Y". A value of "y", "N" or null leaves it
                                            // unread, and the normalisation further down then
                                            // keeps only "Y" or "N".
                                            if (doesDataRowContainsFieldData("isOnHold", dataExport, exportedCSVColumns, queryRow) && checkOnHold == "Y")
                                            {
                                                customerAccount.isOnHold = queryRow[exportedCSVColumns[dataExport.getDataMappingSourceField("isOnHold").Trim().ToUpper()]].ToString();
                                            }
                                            // The balance flag follows the same rule and is read
                                            // only when checkBalance is exactly "Y".
                                            if (doesDataRowContainsFieldData("isOutsideBalance", dataExport, exportedCSVColumns, queryRow) && checkBalance == "Y")
                                            {
                                                customerAccount.isOutsideBalance = queryRow[exportedCSVColumns[dataExport.getDataMappingSourceField("isOutsideBalance").Trim().ToUpper()]].ToString();
                                            }
                                            // The terms flag is read only when checkTerms is
                                            // exactly "Y".
                                            if (doesDataRowContainsFieldData("isOutsideTerms", dataExport, exportedCSVColumns, queryRow) && checkTerms == "Y")
                                            {
                                                customerAccount.isOutsideTerms = queryRow[exportedCSVColumns[dataExport.getDataMappingSourceField("isOutsideTerms").Trim().ToUpper()]].ToString();
                                            }
                                            // The balance column is parsed as a number. A
                                            // conversion failure is caught right here, so one
                                            // unreadable cell does not abort the row, the file or
                                            // the lookup.
                                            if (doesDataRowContainsFieldData("balance", dataExport, exportedCSVColumns, queryRow))
                                            {
                                                try
                                                {
                                                    // Convert.ToDecimal uses the current culture's
                                                    // number format, so under an English culture
                                                    // "1,250.75" gives 1250.75, while under a culture
                                                    // that uses a comma as its decimal mark the same
                                                    // text converts differently.
                                                    customerAccount.balance = Convert.ToDecimal(queryRow[exportedCSVColumns[dataExport.getDataMappingSourceField("balance").Trim().ToUpper()]].ToString());
                                                }
                                                catch (Exception e)
                                                {
                                                    // Text that cannot be converted, such as "abc", is
                                                    // stored as zero, so a real zero balance and an
                                                    // unreadable cell look the same to the caller.
                                                    customerAccount.balance = 0.0M;
                                                }
                                            }
                                            // The credit limit is parsed in the same way as the
                                            // balance.
                                            if (doesDataRowContainsFieldData("limit", dataExport, exportedCSVColumns, queryRow))
                                            {
                                                try
                                                {
                                                    // The same culture-dependent conversion as the
                                                    // balance applies to the limit.
                                                    customerAccount.limit = Convert.ToDecimal(queryRow[exportedCSVColumns[dataExport.getDataMappingSourceField("limit").Trim().ToUpper()]].ToString());
                                                }
                                                catch (Exception e)
                                                {
                                                    // An unreadable limit is stored as zero, exactly as
                                                    // with the balance.
                                                    customerAccount.limit = 0.0M;
                                                }
                                            }
                                            // The terms type is read as text and then checked
                                            // against the known payment-terms constants.
                                            if (doesDataRowContainsFieldData("termsType", dataExport, exportedCSVColumns, queryRow))
                                            {
                                                customerAccount.termsType = queryRow[exportedCSVColumns[dataExport.getDataMappingSourceField("termsType").Trim().ToUpper()]].ToString();
                                                // Only the five listed terms constants pass through
                                                // unchanged. The comparison is exact, so a value
                                                // that differs only in case or in surrounding spaces
                                                // is not recognised.
                                                if (customerAccount.termsType != ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_CASH_ON_DELIVERY && 
                                                    customerAccount.termsType != ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_DAY_OF_MONTH && 
                                                    customerAccount.termsType != ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_DAY_OF_MONTH_AFTER_DAY_OF_MONTH && 
                                                    customerAccount.termsType != ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_GIVEN_NO_DAYS && 
                                                    customerAccount.termsType != ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_NO_DAYS_AFTER_END_OF_MONTH)
                                                {
                                                    // Any other text is replaced by the not-applicable
                                                    // constant, so whenever the column has data the
                                                    // record carries one of six known terms values.
                                                    customerAccount.termsType = ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_NA;
                                                }
                                            }
                                            // The terms description is copied as raw text and is
                                            // not checked against the terms type.
                                            if (doesDataRowContainsFieldData("termsDescription", dataExport, exportedCSVColumns, queryRow))
                                            {
                                                customerAccount.termsDescription = queryRow[exportedCSVColumns[dataExport.getDataMappingSourceField("termsDescription").Trim().ToUpper()]].ToString();
                                            }
                                            // The first terms value is kept as text; no conversion
                                            // to a number is attempted.
                                            if (doesDataRowContainsFieldData("termsValue1", dataExport, exportedCSVColumns, queryRow))
                                            {
                                                customerAccount.termsValue1 = queryRow[exportedCSVColumns[dataExport.getDataMappingSourceField("termsValue1").Trim().ToUpper()]].ToString();
                                            }
                                            // The second terms value is also kept as text exactly
                                            // as it appears in the cell.
                                            if (doesDataRowContainsFieldData("termsValue2", dataExport, exportedCSVColumns, queryRow))
                                            {
                                                customerAccount.termsValue2 = queryRow[exportedCSVColumns[dataExport.getDataMappingSourceField("termsValue2").Trim().ToUpper()]].ToString();
                                            }
                                            // This normalisation runs for every matched record,
                                            // whether or not the flag was read, so each of the
                                            // three flags ends up as "Y", "N" or null. A lowercase
                                            // "y" from the file also becomes null.
                                            if (customerAccount.isOnHold != "Y" && customerAccount.isOnHold != "N")
                                            {
                                                customerAccount.isOnHold = null;
                                            }
                                            // The balance flag is normalised in the same way,
                                            // whether or not checkBalance allowed it to be read.
                                            if (customerAccount.isOutsideBalance != "Y" && customerAccount.isOutsideBalance != "N")
                                            {
                                                customerAccount.isOutsideBalance = null;
                                            }
                                            // The terms flag is normalised in the same way, so it
                                            // reaches the caller as "Y", "N" or null.
                                            if (customerAccount.isOutsideTerms != "Y" && customerAccount.isOutsideTerms != "N")
                                            {
                                                customerAccount.isOutsideTerms = null;
                                            }

                                            // we found the record now add it to the list to return back
                                            customerAccountList.Add(customerAccount);

                                            // we found the record so stop the loop
                                            break;
                                        }
                                    }
                                }

                                // The dataFields entry is rebuilt from the mapping's export field
                                // map after each file whose rows were read. It reaches the
                                // document only if lookupSucceeded is still true once the loop
                                // ends.
                                configs["dataFields"] = generateColumnList(dataExport.exportFieldMap);

                                // lookupSucceeded is set per file, so a later file that fails sets it back to
                                // false and no records gathered from earlier files are returned.
                                lookupSucceeded = true;

                                // return success
                                doc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Status", 1,
                                    dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                            }
                            catch (Exception e)
                            {
                                // Any exception raised while building records from this file's
                                // rows is reported with its own message.
                                doc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Status", 4, e.Message,
                                    DATA_SOURCE_INTERNAL_NAME);
                                // Row-reading failures get the data source processing status,
                                // which sets them apart from the configuration status used for
                                // folder and setup problems.
                                doc.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                // Clearing the flag here means that records already gathered from
                                // earlier files are not returned.
                                lookupSucceeded = false;

                                // Leaving the file loop here means no further files are read after
                                // the first failure.
                                break;
                            }
                        }
                        else
                        {
                            // The parse failure message names the file path, so the caller can see
                            // which file stopped the run.
                            doc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Status", 4, "Could not parse the CSV file that was located at: "
                                + file + " aborted processing any more files.", DATA_SOURCE_INTERNAL_NAME);
                            doc.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                            // As with a row failure, clearing the flag discards every record
                            // collected from earlier files.
                            lookupSucceeded = false;

                            // Processing stops at the first file that cannot be parsed.
                            break;
                        }
                    }
                }
                else
                {
                    // A missing folder is reported with its path and a configuration status,
                    // because the folder location comes from the data source settings rather than
                    // from the data.
                    doc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Status", 2,
                        "The CSV folder directory could not be found, directory: " + dataSourceCSV.folderLocation, DATA_SOURCE_INTERNAL_NAME);
                    doc.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                    // Nothing has been read at this point, so the flag is cleared only to make the
                    // result explicit.
                    lookupSucceeded = false;
                }
            }
            catch (Exception e)
            {
                // This catches whatever the inner handlers did not, such as a failed cast, an
                // invalid file pattern in the directory listing or an exception from the parser
                // call. It reports it as a configuration problem with the exception text.
                doc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Status", 2, e.Message,
                    DATA_SOURCE_INTERNAL_NAME);
                doc.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                lookupSucceeded = false;
            }

            // check the status of the data source look up
            if (lookupSucceeded)
            {
                // If every file was read but no row matched, the document still succeeds, with an
                // empty record array. On any failure path, the records and configs keep the values
                // the document was constructed with, and the status set by that failure remains.
                doc.dataRecords = customerAccountList.ToArray();
                doc.configs = configs;
                // Success status is set only here. When no file matched the pattern at all, the
                // document keeps the unknown-error status it was created with.
                doc.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            // The same document object is returned on every path, carrying either its results or
            // the last message and status written to it.
            return doc;
        }


        /// <summary>
        /// Reads every row of the matching CSV files into a price record with no filtering,
        /// following the same folder, parse and failure rules as the account lookup. Unlike that
        /// lookup, each row yields one record even when none of its mapped fields has data, and
        /// records from all files are returned together.
        /// </summary>
        public static ESDocumentPrice getProductPriceLevelPricing(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport) {

            // the ESDocument that will be returned with the retrieved data
            ESDocumentPrice doc = new ESDocumentPrice(WebResultConstants.RESULT_ERROR_UNKNOWN,
                Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Price Level Pricing", 5, "",
                DATA_SOURCE_INTERNAL_NAME), null, null);

            // the list of price data records to return to the caller
            List<ESDRecordPrice> priceList = new List<ESDRecordPrice>();

            // price data record
            ESDRecordPrice price = null;

            // whether the data source was successfully accessed or not
            bool lookupSucceeded = false;

            // a dictionary of configuration settings that may have been applied
            Dictionary<String, String> configs = new Dictionary<String, String>();

            // the columns for the CSV discovered
            Dictionary<String, int> exportedCSVColumns = new Dictionary<String, int>();

            // As above, a failure in the cast, the folder listing or the parser call falls through
            // to the last catch and is reported as incorrect configuration.
            try
            {
                // The mapping must be bound to a CSV data source, or the cast throws and the outer
                // catch reports it.
                AdaptorDataSourceCSV dataSourceCSV = (AdaptorDataSourceCSV)dataExport.adaptorDataSource;
                // A missing folder is reported with its path instead of letting GetFiles throw.
                if (System.IO.Directory.Exists(dataSourceCSV.folderLocation))
                {
                    // The file pattern can match several files, or none. With none, the document
                    // keeps its unknown-error status.
                    string[] files = System.IO.Directory.GetFiles(dataSourceCSV.folderLocation, dataExport.sourceFileLocation);
                    // Rows from all matching files go into one list, in the order GetFiles returns
                    // the files.
                    foreach (String file in files)
                    {
                        String[] headerRow;
                        DataTable dataReport;
                        String errorMessage;
                        // The separators are converted with replaceControlChars before parsing,
                        // just as in the account lookup.
                        if (UtilsDataParserTextFile.tryParseTextFile(file,
                            replaceControlChars(dataSourceCSV.dataRowDelimiter),
                            replaceControlChars(dataSourceCSV.dataFieldDelimiter),
                            replaceControlChars(dataSourceCSV.dataFieldEnclosingCharacter),
                            replaceControlChars(dataSourceCSV.dataFieldEscapingCharacter), true, new string[] { },
                            out headerRow, out dataReport, out errorMessage))
                        {
                            // Each file gets its own header map, so column order may differ
                            // between files.
                            exportedCSVColumns = getDataColumns(headerRow);
                            try
                            {
                                // Every data row is turned into a record; there is no key
                                // comparison and no early exit.
                                foreach (DataRow queryRow in dataReport.Rows)
                                {
                                    // A fresh record is created for each row, and nothing gates it
                                    // on a key column. A row with no mapped data still produces a
                                    // record holding default values.
                                    price = new ESDRecordPrice();

                                    // The price level key is kept as the raw cell text, with no
                                    // trimming.
                                    if (doesDataRowContainsFieldData("keyPriceLevelID", dataExport, exportedCSVColumns, queryRow))
                                    { 
                                        price.keyPriceLevelID = queryRow[exportedCSVColumns[dataExport.getDataMappingSourceField("keyPriceLevelID").Trim().ToUpper()]].ToString();
                                    }

                                    // The price is parsed as a number. A failed conversion is
                                    // caught per cell, so one bad price does not stop the file.
                                    if (doesDataRowContainsFieldData("price", dataExport, exportedCSVColumns, queryRow))
                                    {
                                        try
                                        {
                                            // The conversion follows the current culture, so under
                                            // an English culture "12.50" gives 12.50.
                                            price.price = Convert.ToDecimal(queryRow[exportedCSVColumns[dataExport.getDataMappingSourceField("price").Trim().ToUpper()]].ToString());
                                        }
                                        catch (Exception e) {
                                            // An unreadable price is stored as zero, which cannot
                                            // be told apart from a real zero price.
                                            price.price = 0.0M;
                                        }
                                    }

                                    // The tax rate is parsed with the same catch-and-zero rule as
                                    // the price.
                                    if (doesDataRowContainsFieldData("taxRate", dataExport, exportedCSVColumns, queryRow))
                                    {
                                        try
                                        {
                                            // The rate is stored exactly as converted, with no
                                            // scaling, so "10" in the file becomes 10.
                                            price.taxRate = Convert.ToDecimal(queryRow[exportedCSVColumns[dataExport.getDataMappingSourceField("taxRate").Trim().ToUpper()]].ToString());
                                        }
                                        catch (Exception e) {
                                            // An unreadable tax rate becomes zero.
                                            price.taxRate = 0.0M;
                                        }
                                    }

                                    // The product key is copied as raw text when present.
                                    if (doesDataRowContainsFieldData("keyProductID", dataExport, exportedCSVColumns, queryRow))
                                    {
                                        price.keyProductID = queryRow[exportedCSVColumns[dataExport.getDataMappingSourceField("keyProductID").Trim().ToUpper()]].ToString();
                                    }

                                    // The sell unit key is copied as raw text when present.
                                    if (doesDataRowContainsFieldData("keySellUnitID", dataExport, exportedCSVColumns, queryRow))
                                    {
                                        price.keySellUnitID = queryRow[exportedCSVColumns[dataExport.getDataMappingSourceField("keySellUnitID").Trim().ToUpper()]].ToString();
                                    }

                                    // The reference ID is copied as text with no check against the
                                    // reference type.
                                    if (doesDataRowContainsFieldData("referenceID", dataExport, exportedCSVColumns, queryRow))
                                    {
                                        price.referenceID = queryRow[exportedCSVColumns[dataExport.getDataMappingSourceField("referenceID").Trim().ToUpper()]].ToString();
                                    }

                                    // The reference type is stored as given, with no check against
                                    // a set of known values.
                                    if (doesDataRowContainsFieldData("referenceType", dataExport, exportedCSVColumns, queryRow))
                                    { 
                                        price.referenceType = queryRow[exportedCSVColumns[dataExport.getDataMappingSourceField("referenceType").Trim().ToUpper()]].ToString();
                                    }

                                    // we found the record now add it to the list to return back
                                    priceList.Add(price);
                                }

                                // As in the account lookup, this and lookupSucceeded are set again for each
                                // file, so any failing file discards the rows gathered so far.
                                configs["dataFields"] = generateColumnList(dataExport.exportFieldMap);

                                // This is reached only when every row of this file was read
                                // without an exception.
                                lookupSucceeded = true;

                                // return success
                                doc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Price Level Pricing", 1,
                                    dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                            }
                            catch (Exception e)
                            {
                                // An exception while building price records is reported with its
                                // message and a data source processing status.
                                doc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Price Level Pricing", 4, e.Message,
                                    DATA_SOURCE_INTERNAL_NAME);
                                doc.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                // Clearing the flag drops the prices already collected from
                                // earlier files.
                                lookupSucceeded = false;

                                // No further files are read after a row failure.
                                break;
                            }
                        }
                        else
                        {
                            // A file that fails to parse is named in the message, and scanning
                            // stops there.
                            doc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Price Level Pricing", 4, "Could not parse the CSV file that was located at: "
                                + file + " aborted processing any more files.", DATA_SOURCE_INTERNAL_NAME);
                            doc.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                            // The flag is cleared so that earlier files' records are not returned.
                            lookupSucceeded = false;

                            // Processing stops at the first file that cannot be parsed.
                            break;
                        }
                    }
                }
                else
                {
                    // A missing folder gets the configuration status, with the folder path
                    // included in the message.
                    doc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Price Level Pricing", 2,
                        "The CSV folder directory could not be found, directory: " + dataSourceCSV.folderLocation, DATA_SOURCE_INTERNAL_NAME);
                    doc.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                    lookupSucceeded = false;
                }
            }
            catch (Exception e)
            {
                // Exceptions outside the row handling are reported as a configuration problem with
                // the exception text.
                doc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Price Level Pricing", 2, e.Message,
                    DATA_SOURCE_INTERNAL_NAME);
                doc.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                lookupSucceeded = false;
            }

            // check the status of the data source look up
            if (lookupSucceeded)
            {
                // Records are returned in file order and then row order. Duplicate keys, whether
                // within a file or across files, are all kept and not merged.
                doc.dataRecords = priceList.ToArray();
                doc.configs = configs;
                // Success is set only once the last file processed has completed; an empty folder
                // match never reaches this point.
                doc.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            // The caller receives either the records with success status or the last failure
            // message and status.
            return doc;
        }


        /// <summary>
        /// Reads quantity-based price rows from the matching CSV files with the same rules as the
        /// price-level method, adding a quantity value taken from each row. Every row yields a
        /// record, and records from all files are returned together only when the last file
        /// processed completes.
        /// </summary>
        public static ESDocumentPrice getProductPriceLevelQuantityPricing(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport) {

            // the ESDocument that will be returned with the retrieved data
            ESDocumentPrice doc = new ESDocumentPrice(WebResultConstants.RESULT_ERROR_UNKNOWN,
                Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Price Level Quantity Pricing", 5, "",
                DATA_SOURCE_INTERNAL_NAME), null, null);

            // the list of price data records to return to the caller
            List<ESDRecordPrice> priceList = new List<ESDRecordPrice>();

            // price data record
            ESDRecordPrice price = null;

            // whether the data source was successfully accessed or not
            bool lookupSucceeded = false;

            // a dictionary of configuration settings that may have been applied
            Dictionary<String, String> configs = new Dictionary<String, String>();

            // the columns for the CSV discovered
            Dictionary<String, int> exportedCSVColumns = new Dictionary<String, int>();

            // Failures in the cast, the folder listing or the parser call are reported by the last
            // catch as incorrect configuration.
            try
            {
                // The cast requires the mapping's data source to be a CSV data source.
                AdaptorDataSourceCSV dataSourceCSV = (AdaptorDataSourceCSV)dataExport.adaptorDataSource;
                // A missing folder is reported with its path instead of reaching GetFiles.
                if (System.IO.Directory.Exists(dataSourceCSV.folderLocation))
                {
                    // When the pattern matches no files, the loop never runs and the document
                    // keeps its unknown-error status.
                    string[] files = System.IO.Directory.GetFiles(dataSourceCSV.folderLocation, dataExport.sourceFileLocation);
                    // Files are read in sequence into one shared price list.
                    foreach (String file in files)
                    {
                        String[] headerRow;
                        DataTable dataReport;
                        String errorMessage;
                        // A parse failure stops all further files and reports the failing path.
                        if (UtilsDataParserTextFile.tryParseTextFile(file,
                            replaceControlChars(dataSourceCSV.dataRowDelimiter),
                            replaceControlChars(dataSourceCSV.dataFieldDelimiter),
                            replaceControlChars(dataSourceCSV.dataFieldEnclosingCharacter),
                            replaceControlChars(dataSourceCSV.dataFieldEscapingCharacter), true, new string[] { },
                            out headerRow, out dataReport, out errorMessage))
                        {
                            // The header map is rebuilt per file, so each file may order its
                            // columns differently.
                            exportedCSVColumns = getDataColumns(headerRow);
                            try
                            {
                                // Every data row produces one record; there is no filtering or key
                                // match.
                                foreach (DataRow queryRow in dataReport.Rows)
                                {
                                    // A new record for each row means that fields missing from a
                                    // row keep their defaults rather than values from the previous
                                    // row.
                                    price = new ESDRecordPrice();

                                    // The price level key is copied as raw cell text.
                                    if (doesDataRowContainsFieldData("keyPriceLevelID", dataExport, exportedCSVColumns, queryRow))
                                    {
                                        price.keyPriceLevelID = queryRow[exportedCSVColumns[dataExport.getDataMappingSourceField("keyPriceLevelID").Trim().ToUpper()]].ToString();
                                    }

                                    // The price is parsed with the same culture-dependent
                                    // conversion and zero fallback used above.
                                    if (doesDataRowContainsFieldData("price", dataExport, exportedCSVColumns, queryRow))
                                    {
                                        try
                                        {
                                            // Under an English culture, "9.95" converts to 9.95.
                                            price.price = Convert.ToDecimal(queryRow[exportedCSVColumns[dataExport.getDataMappingSourceField("price").Trim().ToUpper()]].ToString());
                                        }
                                        catch (Exception e)
                                        {
                                            // An unreadable price is stored as zero.
                                            price.price = 0.0M;
                                        }
                                    }

                                    // The quantity is parsed as a decimal, so fractional
                                    // quantities such as "2.5" are kept rather than rounded.
                                    if (doesDataRowContainsFieldData("quantity", dataExport, exportedCSVColumns, queryRow))
                                    {
                                        try
                                        {
                                            // The conversion follows the current culture, like
                                            // every other number read here.
                                            price.quantity = Convert.ToDecimal(queryRow[exportedCSVColumns[dataExport.getDataMappingSourceField("quantity").Trim().ToUpper()]].ToString());
                                        }
                                        catch (Exception e)
                                        {
                                            // An unreadable quantity becomes zero, so the row is
                                            // still returned, with a quantity of zero.
                                            price.quantity = 0.0M;
                                        }
                                    }

                                    // The tax rate follows the same parse-or-zero rule.
                                    if (doesDataRowContainsFieldData("taxRate", dataExport, exportedCSVColumns, queryRow))
                                    {
                                        try
                                        {
                                            // The rate is stored as converted, without scaling.
                                            price.taxRate = Convert.ToDecimal(queryRow[exportedCSVColumns[dataExport.getDataMappingSourceField("taxRate").Trim().ToUpper()]].ToString());
                                        }
                                        catch (Exception e)
                                        {
                                            // An unreadable tax rate is stored as zero.
                                            price.taxRate = 0.0M;
                                        }
                                    }

                                    // The product key is copied as raw text.
                                    if (doesDataRowContainsFieldData("keyProductID", dataExport, exportedCSVColumns, queryRow))
                                    {
                                        price.keyProductID = queryRow[exportedCSVColumns[dataExport.getDataMappingSourceField("keyProductID").Trim().ToUpper()]].ToString();
                                    }

                                    // The sell unit key is copied as raw text.
                                    if (doesDataRowContainsFieldData("keySellUnitID", dataExport, exportedCSVColumns, queryRow))
                                    {
                                        price.keySellUnitID = queryRow[exportedCSVColumns[dataExport.getDataMappingSourceField("keySellUnitID").Trim().ToUpper()]].ToString();
                                    }

                                    // The reference ID is copied as raw text.
                                    if (doesDataRowContainsFieldData("referenceID", dataExport, exportedCSVColumns, queryRow))
                                    {
                                        price.referenceID = queryRow[exportedCSVColumns[dataExport.getDataMappingSourceField("referenceID").Trim().ToUpper()]].ToString();
                                    }

                                    // The reference type is copied without validation.
                                    if (doesDataRowContainsFieldData("referenceType", dataExport, exportedCSVColumns, queryRow))
                                    {
                                        price.referenceType = queryRow[exportedCSVColumns[dataExport.getDataMappingSourceField("referenceType").Trim().ToUpper()]].ToString();
                                    }

                                    // we found the record now add it to the list to return back
                                    priceList.Add(price);
                                }

                                // The dataFields entry is set after each file that completes, and
                                // it is returned only on overall success.
                                configs["dataFields"] = generateColumnList(dataExport.exportFieldMap);

                                // The flag is set again for each file that completes, so only the
                                // last file processed decides the outcome.
                                lookupSucceeded = true;

                                // return success
                                doc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Price Level Quantity Pricing", 1,
                                    dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                            }
                            catch (Exception e)
                            {
                                // An exception while reading rows is reported with its message and
                                // a processing status.
                                doc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Price Level Quantity Pricing", 4, e.Message,
                                    DATA_SOURCE_INTERNAL_NAME);
                                doc.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                // Clearing the flag discards every record collected so far.
                                lookupSucceeded = false;

                                // No later files are read after a row failure.
                                break;
                            }
                        }
                        else
                        {
                            // The message names the file that could not be parsed.
                            doc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Price Level Quantity Pricing", 4, "Could not parse the CSV file that was located at: "
                                + file + " aborted processing any more files.", DATA_SOURCE_INTERNAL_NAME);
                            doc.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                            // The flag is cleared so that no partial list is returned.
                            lookupSucceeded = false;

                            // Processing stops at the first parse failure.
                            break;
                        }
                    }
                }
                else
                {
                    // A missing folder is reported as a configuration problem, with its path.
                    doc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Price Level Quantity Pricing", 2,
                        "The CSV folder directory could not be found, directory: " + dataSourceCSV.folderLocation, DATA_SOURCE_INTERNAL_NAME);
                    doc.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                    lookupSucceeded = false;
                }
            }
            catch (Exception e)
            {
                // Anything thrown outside the row handling is reported here as a configuration
                // problem.
                doc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Price Level Quantity Pricing", 2, e.Message,
                    DATA_SOURCE_INTERNAL_NAME);
                doc.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                lookupSucceeded = false;
            }

            // check the status of the data source look up
            if (lookupSucceeded)
            {
                // The combined records from all files are attached only on success, in file order
                // and then row order.
                doc.dataRecords = priceList.ToArray();
                doc.configs = configs;
                // The success status replaces the initial unknown-error status only on this path.
                doc.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            // The same document is returned on every path, holding either the results or the last
            // failure written to it.
            return doc;
        }

    }
}
