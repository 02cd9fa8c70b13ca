/*
 * Turns one customer account payment, with its records, surcharges and surcharge taxes, into
 * delimited text files in the configured CSV folder, and returns an ESDocument describing the
 * outcome. A DataTable is built for each section: a header row of mapped source field names, then
 * data rows filled from the payment object, each row tagged in column 0. A section is only built
 * when its mapping exists and its data source is of CSV type. A section whose file path is blank
 * or equal to the main payment path adds its rows to the main table instead of getting its own
 * file. The main file is written first, each separate section file only while every earlier write
 * has succeeded, and the status stays an error unless all of them succeed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.IO;
using System.Data;
using System.Data.SQLite;
using Newtonsoft.Json;
using EcommerceStandardsDocuments;
using ConnectorLibrary;
namespace AdaptorGeneric1
{
    public partial class AdaptorDataSourceTypeCSV
    {
        /// <summary>
        /// Import Customer Account Payment Function
        /// This writes the customer account payment data to CSV files based on the data type mapping fields provided by the configurator.
        /// </summary>
        /// <param name="adaptor">Adaptor Object for connector the call is originating from. This provides access to the adaptor collceted data, such as the configiration and constants data</param>
        /// <param name="esRecordCustomerAccountPayment">Customer Account Payment object for the customer account payment being written to CSV</param>
        /// <param name="customerAccountPaymentImport">Data mapping for customer account payment request data</param>
        /// <param name="customerAccountPaymentRecordImport">Data mapping for customer account payment record data</param>
        /// <param name="customerAccountPaymentSurchargeImport">Data mapping for customer account payment surcharge data</param>
        /// <param name="customerAccountPaymentSurchargeTaxImport">Data mapping for customer account payment surcharge tax data</param>
        /// <returns>ESDocument</returns>
        public static ESDocument importCustomerAccountPayment(AdaptorGeneric1 adaptor, ESDRecordCustomerAccountPayment esRecordCustomerAccountPayment, AdaptorDataMapping customerAccountPaymentImport, AdaptorDataMapping customerAccountPaymentRecordImport, AdaptorDataMapping customerAccountPaymentSurchargeImport, AdaptorDataMapping customerAccountPaymentSurchargeTaxImport)
        {
            // The response starts as an unknown error. Only the fileSaved check at the end
            // switches it to success, so any branch that fails or throws leaves a failure status
            // and a message.
            ESDocument response = new ESDocument(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Payment", WebResultConstants.DATA_SOURCE_IMPORT_START_CODE, "", DATA_SOURCE_INTERNAL_NAME));
            // Set only after the main file and every separate section file have been written; it
            // is the one route to a success status.
            bool fileSaved = false;
            // Outer try: anything that throws before the inner try, such as a null main mapping or
            // a data source that fails the cast below, is reported as an incorrect connector
            // configuration.
            try
            {
                // The main mapping's data source must be an AdaptorDataSourceCSV or this cast
                // throws. Its folderLocation is the base folder for all four file paths, the
                // section paths included, while each section file still uses its own delimiter
                // settings.
                AdaptorDataSourceCSV dataSource = (AdaptorDataSourceCSV)customerAccountPaymentImport.adaptorDataSource;
                // When the folder is missing nothing is built or written, and the response reports
                // a configuration error instead.
                if (Directory.Exists(dataSource.folderLocation))
                {
                    // Folder and file location are joined by plain concatenation, so the folder
                    // value must already end with a path separator for the file to land inside it.
                    string customerAccountPaymentCSVFileLocation = dataSource.folderLocation + customerAccountPaymentImport.sourceFileLocation;
                    // Section paths stay empty unless a section gets a file of its own; an empty
                    // path tells the write stage to skip that section, because its rows then
                    // travel in the main table.
                    string customerAccountPaymentRecordCSVFileLocation = "";
                    string customerAccountPaymentSurchargeCSVFileLocation = "";
                    string customerAccountPaymentSurchargeTaxCSVFileLocation = "";
                    // Every "{#}" in the path is replaced with the payment's internalID, giving
                    // each payment its own file; for example "payment-{#}.csv" with internalID
                    // "77" becomes "payment-77.csv". With a null internalID, String.Replace simply
                    // removes the placeholder.
                    customerAccountPaymentCSVFileLocation = customerAccountPaymentCSVFileLocation.Replace("{#}", esRecordCustomerAccountPayment.internalID);
                    string[] headerRow = new string[0];
                    string[] headerRowRecord = new string[0];
                    string[] headerRowSurcharge = new string[0];
                    string[] headerRowSurchargeTax = new string[0];
                    // Tracks the longest row put into the main table, so shared sections can widen
                    // it from the right base, and sizes the escape-field array for the main write.
                    int maxColumnCount = 0;
                    // These stay null unless the matching section mapping is present and of CSV
                    // type; the write stage needs both a non-null source and a non-empty path
                    // before writing a section file.
                    AdaptorDataSourceCSV customerAccountPaymentCSVDataSource = null;
                    AdaptorDataSourceCSV customerAccountPaymentRecordCSVDataSource = null;
                    AdaptorDataSourceCSV customerAccountPaymentSurchargeCSVDataSource = null;
                    AdaptorDataSourceCSV customerAccountPaymentSurchargeTaxCSVDataSource = null;
                    // Inner try: failures while building the tables or writing the files are
                    // reported as data source processing errors, apart from the configuration
                    // error of the outer catch.
                    try
                    {
                        // Each section starts with its own table, but a section that shares the
                        // main file swaps its table for a reference to this one, so its header and
                        // rows are added below the payment row.
                        DataTable customerAccountPaymentDataTable = new DataTable();
                        DataTable customerAccountPaymentRecordDataTable = new DataTable();
                        DataTable customerAccountPaymentSurchargeDataTable = new DataTable();
                        DataTable customerAccountPaymentSurchargeTaxDataTable = new DataTable();
                        //-----------------------------------------    
                        // Create Headers
                        //-----------------------------------------    
                        // This provides the column header mapping names for all the fields extracted from within the ESDocument
                        headerRow = new string[customerAccountPaymentImport.exportFieldMap.Count() + 1];
                        // Maps each exported field key to its column position, counted from 1 so
                        // that column 0 stays free for the row tag. Header and data rows are
                        // arrays of field count plus one, so these positions must fall between 1
                        // and the field count.
                        Dictionary<string, int> customerAccountPaymentFieldNames = getDataMappingColumnNamePositions(customerAccountPaymentImport.exportFieldMap, 1);
                        // Column 0 of each row holds a tag telling header rows from data rows and
                        // one section from another, which matters when several sections share one
                        // file.
                        headerRow[0] = "HP";
                        // Columns are named only by number. DataTable.Rows.Add(object[]) fills
                        // columns by position, so only the column count matters, and a row with
                        // more values than columns makes Rows.Add throw.
                        customerAccountPaymentDataTable.Columns.Add("0", typeof(string));
                        // Column numbering continues from 1 after the tag column; the same counter
                        // is reset and reused for each separate section table.
                        int i = 1;
                        // One column is added per mapped field, giving field count plus one
                        // columns, the same as the header length.
                        foreach (KeyValuePair<string, int> dataMappingDefinition in customerAccountPaymentFieldNames)
                        {
                            customerAccountPaymentDataTable.Columns.Add(i.ToString(), typeof(string));
                            // The header cell at each field's position gets the source field name
                            // the mapping configures for that key.
                            headerRow[dataMappingDefinition.Value] = customerAccountPaymentImport.getDataMappingSourceField(dataMappingDefinition.Key);
                            i++;
                        }
                        // The header is the first row of the main table, so it is written above
                        // the payment data.
                        customerAccountPaymentDataTable.Rows.Add(headerRow);
                        // For example, with 5 mapped payment fields the header has 6 cells and
                        // maxColumnCount becomes 6.
                        maxColumnCount = headerRow.Length;
                        //-----------------------------------------  
                        // Populate Data
                        //-----------------------------------------  
                        string[] customerAccountPaymentRow = new string[headerRow.Length];
                        // The data row has the header's length, so slots for fields the mapping
                        // leaves out, or whose values are null, stay null.
                        customerAccountPaymentRow[0] = "P";
                        // A field is written only when the mapping exports it and, for reference
                        // values, when the value is non-null. The mapping check keeps the position
                        // lookup from throwing KeyNotFoundException for fields the configuration
                        // omits.
                        if (customerAccountPaymentImport.exportFieldMap.ContainsKey("keyCustomerAccountPaymentID") && esRecordCustomerAccountPayment.keyCustomerAccountPaymentID != null) { customerAccountPaymentRow[customerAccountPaymentFieldNames["keyCustomerAccountPaymentID"]] = esRecordCustomerAccountPayment.keyCustomerAccountPaymentID; }
                        if (customerAccountPaymentImport.exportFieldMap.ContainsKey("paymentID") && esRecordCustomerAccountPayment.paymentID != null) { customerAccountPaymentRow[customerAccountPaymentFieldNames["paymentID"]] = esRecordCustomerAccountPayment.paymentID; }
                        if (customerAccountPaymentImport.exportFieldMap.ContainsKey("paymentCode") && esRecordCustomerAccountPayment.paymentCode != null) { customerAccountPaymentRow[customerAccountPaymentFieldNames["paymentCode"]] = esRecordCustomerAccountPayment.paymentCode; }
                        if (customerAccountPaymentImport.exportFieldMap.ContainsKey("referenceNumber") && esRecordCustomerAccountPayment.referenceNumber != null) { customerAccountPaymentRow[customerAccountPaymentFieldNames["referenceNumber"]] = esRecordCustomerAccountPayment.referenceNumber; }
                        if (customerAccountPaymentImport.exportFieldMap.ContainsKey("keyCustomerAccountID") && esRecordCustomerAccountPayment.keyCustomerAccountID != null) { customerAccountPaymentRow[customerAccountPaymentFieldNames["keyCustomerAccountID"]] = esRecordCustomerAccountPayment.keyCustomerAccountID; }
                        if (customerAccountPaymentImport.exportFieldMap.ContainsKey("customerAccountCode") && esRecordCustomerAccountPayment.customerAccountCode != null) { customerAccountPaymentRow[customerAccountPaymentFieldNames["customerAccountCode"]] = esRecordCustomerAccountPayment.customerAccountCode; }
                        if (customerAccountPaymentImport.exportFieldMap.ContainsKey("eCommerceUserID") && esRecordCustomerAccountPayment.eCommerceUserID != null) { customerAccountPaymentRow[customerAccountPaymentFieldNames["eCommerceUserID"]] = esRecordCustomerAccountPayment.eCommerceUserID; }
                        if (customerAccountPaymentImport.exportFieldMap.ContainsKey("eCommerceSystemID") && esRecordCustomerAccountPayment.eCommerceSystemID != null) { customerAccountPaymentRow[customerAccountPaymentFieldNames["eCommerceSystemID"]] = esRecordCustomerAccountPayment.eCommerceSystemID; }
                        if (customerAccountPaymentImport.exportFieldMap.ContainsKey("keyPaymentTypeID") && esRecordCustomerAccountPayment.keyPaymentTypeID != null) { customerAccountPaymentRow[customerAccountPaymentFieldNames["keyPaymentTypeID"]] = esRecordCustomerAccountPayment.keyPaymentTypeID; }
                        if (customerAccountPaymentImport.exportFieldMap.ContainsKey("paymentMethod") && esRecordCustomerAccountPayment.paymentMethod != null) { customerAccountPaymentRow[customerAccountPaymentFieldNames["paymentMethod"]] = esRecordCustomerAccountPayment.paymentMethod; }
                        // Amounts have no null check and use four fixed decimals in the current
                        // culture; for example 12.5 becomes "12.5000".
                        if (customerAccountPaymentImport.exportFieldMap.ContainsKey("paymentAmount")) { customerAccountPaymentRow[customerAccountPaymentFieldNames["paymentAmount"]] = esRecordCustomerAccountPayment.paymentAmount.ToString("F4"); }
                        if (customerAccountPaymentImport.exportFieldMap.ContainsKey("paymentReceipt") && esRecordCustomerAccountPayment.paymentReceipt != null) { customerAccountPaymentRow[customerAccountPaymentFieldNames["paymentReceipt"]] = esRecordCustomerAccountPayment.paymentReceipt; }
                        // Dates use the default ToString, so their text format follows the current
                        // culture of the process.
                        if (customerAccountPaymentImport.exportFieldMap.ContainsKey("paymentDate")) { customerAccountPaymentRow[customerAccountPaymentFieldNames["paymentDate"]] = esRecordCustomerAccountPayment.paymentDate.ToString(); }
                        if (customerAccountPaymentImport.exportFieldMap.ContainsKey("creationDate")) { customerAccountPaymentRow[customerAccountPaymentFieldNames["creationDate"]] = esRecordCustomerAccountPayment.creationDate.ToString(); }
                        if (customerAccountPaymentImport.exportFieldMap.ContainsKey("currencyCode") && esRecordCustomerAccountPayment.currencyCode != null) { customerAccountPaymentRow[customerAccountPaymentFieldNames["currencyCode"]] = esRecordCustomerAccountPayment.currencyCode; }
                        if (customerAccountPaymentImport.exportFieldMap.ContainsKey("internalID") && esRecordCustomerAccountPayment.internalID != null) { customerAccountPaymentRow[customerAccountPaymentFieldNames["internalID"]] = esRecordCustomerAccountPayment.internalID; }
                        if (customerAccountPaymentImport.exportFieldMap.ContainsKey("lineNumber")) { customerAccountPaymentRow[customerAccountPaymentFieldNames["lineNumber"]] = esRecordCustomerAccountPayment.keyCustomerAccountPaymentID; }
                        // The payment always takes exactly one data row, directly beneath its
                        // header.
                        customerAccountPaymentDataTable.Rows.Add(customerAccountPaymentRow);
                        //-----------------------------------------  
                        // AccountPayment Records
                        //-----------------------------------------  
                        if (customerAccountPaymentRecordImport != null && customerAccountPaymentRecordImport.adaptorDataSource != null && customerAccountPaymentRecordImport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.CSV)
                        {
                            // This cast relies on the CSV type check just above. Without a record
                            // mapping or with a non-CSV source, no record rows appear in any
                            // output.
                            customerAccountPaymentRecordCSVDataSource = (AdaptorDataSourceCSV)customerAccountPaymentRecordImport.adaptorDataSource;
                            // The record path joins the main data source's folder with the record
                            // mapping's own file location and applies the same "{#}" substitution
                            // as the main path.
                            customerAccountPaymentRecordCSVFileLocation = dataSource.folderLocation + customerAccountPaymentRecordImport.sourceFileLocation.Replace("{#}", esRecordCustomerAccountPayment.internalID);
                            // Record field positions also start at 1, leaving column 0 for the tag
                            // and column 1 for the index written into each row.
                            Dictionary<string, int> customerAccountPaymentRecordFieldNames = getDataMappingColumnNamePositions(customerAccountPaymentRecordImport.exportFieldMap, 1);
                            // A blank file location, or one that matches the main path once both
                            // are upper-cased, sends the record rows into the main table;
                            // "Pay-{#}.CSV" and "pay-{#}.csv" therefore count as the same file.
                            if (String.IsNullOrEmpty(customerAccountPaymentRecordImport.sourceFileLocation) || customerAccountPaymentRecordCSVFileLocation.ToUpper() == customerAccountPaymentCSVFileLocation.ToUpper())
                            {
                                // Clearing the path makes the write stage skip a separate record
                                // file, since these rows now go out with the main file.
                                customerAccountPaymentRecordCSVFileLocation = "";
                                // From here on the record table is the main table itself, so the
                                // header and rows added below land after the payment row.
                                customerAccountPaymentRecordDataTable = customerAccountPaymentDataTable;
                                headerRow = new string[customerAccountPaymentRecordFieldNames.Keys.Count() + 1];
                                // Widens the main table until record rows fit. With 5 payment
                                // fields (6 columns, maxColumnCount 6) and 8 record fields, iCol
                                // runs from 7 to 9, adding three columns for a total of 9,
                                // matching the 9-slot record row. Names skip "6", but rows fill by
                                // position. With fewer record fields no column is added and the
                                // shorter rows fill the leading columns.
                                for (int iCol = maxColumnCount + 1; iCol < customerAccountPaymentRecordFieldNames.Keys.Count() + 2; iCol++)
                                {
                                    customerAccountPaymentRecordDataTable.Columns.Add(iCol.ToString(), typeof(string));
                                }
                                // Keeps maxColumnCount at the longest row, so later shared
                                // sections widen from the correct base and the main write's escape
                                // array covers every column.
                                if(customerAccountPaymentRecordFieldNames.Keys.Count() + 1 > maxColumnCount)
                                {
                                    maxColumnCount = customerAccountPaymentRecordFieldNames.Keys.Count() + 1;
                                }
                            }
                            else
                            {
                                // For a separate file the record table gets column 0 plus one
                                // column per record field, matching the length of its rows.
                                customerAccountPaymentRecordDataTable.Columns.Add("0", typeof(string));
                                i = 1;
                                foreach (KeyValuePair<string, int> dataMappingDefinition in customerAccountPaymentRecordFieldNames)
                                {
                                    customerAccountPaymentRecordDataTable.Columns.Add(i.ToString(), typeof(string));
                                    i++;
                                }
                            }
                            // Sized from the same field map the positions came from, so every
                            // position fits in the array.
                            headerRowRecord = new string[customerAccountPaymentRecordImport.exportFieldMap.Count() + 1];
                            // Record rows get their own header and data tags, so they can be told
                            // apart from payment rows in a shared file.
                            headerRowRecord[0] = "HR";
                            int iSurcharge = 1;
                            foreach (KeyValuePair<string, int> dataMappingDefinition in customerAccountPaymentRecordFieldNames)
                            {
                                headerRowRecord[dataMappingDefinition.Value] = customerAccountPaymentRecordImport.getDataMappingSourceField(dataMappingDefinition.Key);
                                iSurcharge++;
                            }
                            // The record header is added before any record rows; in the shared
                            // case it follows the payment data row.
                            customerAccountPaymentRecordDataTable.Rows.Add(headerRowRecord);
                            // Counts records from 1 in list order.
                            int customerAccountPaymentRecordIndex = 0;
                            // A null records list makes this foreach throw, which the inner catch
                            // reports as a processing failure of the whole import; an empty list
                            // leaves only the record header.
                            foreach (ESDRecordCustomerAccountPaymentRecord customerAccountPaymentRecord in esRecordCustomerAccountPayment.records)
                            {
                                customerAccountPaymentRecordIndex++;
                                string[] customerAccountPaymentRecordRow = new string[headerRowRecord.Length];
                                customerAccountPaymentRecordRow[0] = "R";
                                // Column 1 always gets the record's 1-based position. The mapped
                                // fields are filled after it, so a mapped field whose position is
                                // 1 replaces the index.
                                customerAccountPaymentRecordRow[1] = customerAccountPaymentRecordIndex.ToString();
                                if (customerAccountPaymentRecordImport.exportFieldMap.ContainsKey("keyCustomerAccountPaymentRecordID") && customerAccountPaymentRecord.keyCustomerAccountPaymentRecordID != null) { customerAccountPaymentRecordRow[customerAccountPaymentRecordFieldNames["keyCustomerAccountPaymentRecordID"]] = customerAccountPaymentRecord.keyCustomerAccountPaymentRecordID.ToString(); }
                                if (customerAccountPaymentRecordImport.exportFieldMap.ContainsKey("keyRecordID") && customerAccountPaymentRecord.keyRecordID != null) { customerAccountPaymentRecordRow[customerAccountPaymentRecordFieldNames["keyRecordID"]] = customerAccountPaymentRecord.keyRecordID.ToString(); }
                                if (customerAccountPaymentRecordImport.exportFieldMap.ContainsKey("recordID") && customerAccountPaymentRecord.recordID != null) { customerAccountPaymentRecordRow[customerAccountPaymentRecordFieldNames["recordID"]] = customerAccountPaymentRecord.recordID.ToString(); }
                                // Amount is a value written with four fixed decimals, so it has no
                                // null check.
                                if (customerAccountPaymentRecordImport.exportFieldMap.ContainsKey("amount")) { customerAccountPaymentRecordRow[customerAccountPaymentRecordFieldNames["amount"]] = customerAccountPaymentRecord.amount.ToString("F4"); }
                                if (customerAccountPaymentRecordImport.exportFieldMap.ContainsKey("recordType") && customerAccountPaymentRecord.recordType != null) { customerAccountPaymentRecordRow[customerAccountPaymentRecordFieldNames["recordType"]] = customerAccountPaymentRecord.recordType.ToString(); }
                                if (customerAccountPaymentRecordImport.exportFieldMap.ContainsKey("internalID") && customerAccountPaymentRecord.internalID != null) { customerAccountPaymentRecordRow[customerAccountPaymentRecordFieldNames["internalID"]] = customerAccountPaymentRecord.internalID.ToString(); }
                                // Each record adds one row under the record header, in the same
                                // order as the payment's records list.
                                customerAccountPaymentRecordDataTable.Rows.Add(customerAccountPaymentRecordRow);
                            }
                        }
                        //-----------------------------------------  
                        // AccountPayment Surcharges
                        //-----------------------------------------  
                        if (customerAccountPaymentSurchargeImport != null && customerAccountPaymentSurchargeImport.adaptorDataSource != null && customerAccountPaymentSurchargeImport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.CSV)
                        {
                            // This cast relies on the CSV type check above; without a usable
                            // surcharge mapping no surcharge rows are produced.
                            customerAccountPaymentSurchargeCSVDataSource = (AdaptorDataSourceCSV)customerAccountPaymentSurchargeImport.adaptorDataSource;
                            // Same folder, per-mapping file location and "{#}" substitution as the
                            // other sections.
                            customerAccountPaymentSurchargeCSVFileLocation = dataSource.folderLocation + customerAccountPaymentSurchargeImport.sourceFileLocation.Replace("{#}", esRecordCustomerAccountPayment.internalID);
                            Dictionary<string, int> customerAccountPaymentSurchargeFieldNames = getDataMappingColumnNamePositions(customerAccountPaymentSurchargeImport.exportFieldMap, 1);
                            // Same rule as for records: a blank location or a case-insensitive
                            // match with the main path puts surcharge rows into the main table.
                            if (String.IsNullOrEmpty(customerAccountPaymentSurchargeImport.sourceFileLocation) || customerAccountPaymentSurchargeCSVFileLocation.ToUpper() == customerAccountPaymentCSVFileLocation.ToUpper())
                            {
                                // An empty path keeps the write stage from writing a separate
                                // surcharge file.
                                customerAccountPaymentSurchargeCSVFileLocation = "";
                                // Surcharge header and rows are then added to the main table,
                                // after any payment and record rows already there.
                                customerAccountPaymentSurchargeDataTable = customerAccountPaymentDataTable;
                                headerRow = new string[customerAccountPaymentSurchargeFieldNames.Keys.Count() + 1];
                                // Adds columns to the main table until the surcharge row length
                                // fits, by the same counting as the record widening; no columns
                                // are added when the current width already covers it.
                                for (int iCol = maxColumnCount + 1; iCol < customerAccountPaymentSurchargeFieldNames.Keys.Count() + 2; iCol++)
                                {
                                    customerAccountPaymentSurchargeDataTable.Columns.Add(iCol.ToString(), typeof(string));
                                }
                                if (customerAccountPaymentSurchargeFieldNames.Keys.Count() + 2 > maxColumnCount)
                                {
                                    // maxColumnCount only ever grows here, so the escape array for
                                    // the main write keeps covering the widest row.
                                    maxColumnCount = customerAccountPaymentSurchargeFieldNames.Keys.Count() + 1;
                                }
                            }
                            else
                            {
                                // A separate surcharge table gets column 0 plus one column per
                                // surcharge field.
                                customerAccountPaymentSurchargeDataTable.Columns.Add("0", typeof(string));
                                i = 1;
                                foreach (KeyValuePair<string, int> dataMappingDefinition in customerAccountPaymentSurchargeFieldNames)
                                {
                                    customerAccountPaymentSurchargeDataTable.Columns.Add(i.ToString(), typeof(string));
                                    i++;
                                }
                            }
                            // Sized from the surcharge field map, so every mapped position fits.
                            headerRowSurcharge = new string[customerAccountPaymentSurchargeImport.exportFieldMap.Count() + 1];
                            headerRowSurcharge[0] = "HS";
                            int iSurcharge = 1;
                            foreach (KeyValuePair<string, int> dataMappingDefinition in customerAccountPaymentSurchargeFieldNames)
                            {
                                headerRowSurcharge[dataMappingDefinition.Value] = customerAccountPaymentSurchargeImport.getDataMappingSourceField(dataMappingDefinition.Key);
                                iSurcharge++;
                            }
                            // The surcharge header goes in before any surcharge rows.
                            customerAccountPaymentSurchargeDataTable.Rows.Add(headerRowSurcharge);
                            // Gives each surcharge its 1-based position in the surcharges list.
                            int accountPaymentSurchargeCounter = 0;
                            // A null surcharges list throws here and fails the whole import
                            // through the inner catch; an empty list leaves only the header.
                            foreach (ESDRecordAccountPaymentSurcharge customerAccountPaymentSurcharge in esRecordCustomerAccountPayment.surcharges)
                            {
                                string[] customerAccountPaymentSurchargeRow = new string[headerRowSurcharge.Length];
                                customerAccountPaymentSurchargeRow[0] = "S";
                                // Incremented before the fields are filled, so the first surcharge
                                // is numbered 1.
                                accountPaymentSurchargeCounter++;
                                if (customerAccountPaymentSurchargeImport.exportFieldMap.ContainsKey("keySurchargeID") && customerAccountPaymentSurcharge.keySurchargeID != null) { customerAccountPaymentSurchargeRow[customerAccountPaymentSurchargeFieldNames["keySurchargeID"]] = customerAccountPaymentSurcharge.keySurchargeID.ToString(); }
                                if (customerAccountPaymentSurchargeImport.exportFieldMap.ContainsKey("surchargeCode") && customerAccountPaymentSurcharge.surchargeCode != null) { customerAccountPaymentSurchargeRow[customerAccountPaymentSurchargeFieldNames["surchargeCode"]] = customerAccountPaymentSurcharge.surchargeCode.ToString(); }
                                if (customerAccountPaymentSurchargeImport.exportFieldMap.ContainsKey("surchargeLabel") && customerAccountPaymentSurcharge.surchargeLabel != null) { customerAccountPaymentSurchargeRow[customerAccountPaymentSurchargeFieldNames["surchargeLabel"]] = customerAccountPaymentSurcharge.surchargeLabel.ToString(); }
                                if (customerAccountPaymentSurchargeImport.exportFieldMap.ContainsKey("surchargeDescription") && customerAccountPaymentSurcharge.surchargeDescription != null) { customerAccountPaymentSurchargeRow[customerAccountPaymentSurchargeFieldNames["surchargeDescription"]] = customerAccountPaymentSurcharge.surchargeDescription.ToString(); }
                                if (customerAccountPaymentSurchargeImport.exportFieldMap.ContainsKey("language") && customerAccountPaymentSurcharge.language != null) { customerAccountPaymentSurchargeRow[customerAccountPaymentSurchargeFieldNames["language"]] = customerAccountPaymentSurcharge.language.ToString(); }
                                // Prices are values formatted with four fixed decimals, so they
                                // have no null check; 3 becomes "3.0000".
                                if (customerAccountPaymentSurchargeImport.exportFieldMap.ContainsKey("priceExTax")) { customerAccountPaymentSurchargeRow[customerAccountPaymentSurchargeFieldNames["priceExTax"]] = customerAccountPaymentSurcharge.priceExTax.ToString("F4"); }
                                if (customerAccountPaymentSurchargeImport.exportFieldMap.ContainsKey("priceIncTax")) { customerAccountPaymentSurchargeRow[customerAccountPaymentSurchargeFieldNames["priceIncTax"]] = customerAccountPaymentSurcharge.priceIncTax.ToString("F4"); }
                                if (customerAccountPaymentSurchargeImport.exportFieldMap.ContainsKey("priceTax")) { customerAccountPaymentSurchargeRow[customerAccountPaymentSurchargeFieldNames["priceTax"]] = customerAccountPaymentSurcharge.priceTax.ToString("F4"); }
                                if (customerAccountPaymentSurchargeImport.exportFieldMap.ContainsKey("priceUndiscountedExTax")) { customerAccountPaymentSurchargeRow[customerAccountPaymentSurchargeFieldNames["priceUndiscountedExTax"]] = customerAccountPaymentSurcharge.priceUndiscountedExTax.ToString("F4"); }
                                if (customerAccountPaymentSurchargeImport.exportFieldMap.ContainsKey("priceUndiscountedIncTax")) { customerAccountPaymentSurchargeRow[customerAccountPaymentSurchargeFieldNames["priceUndiscountedIncTax"]] = customerAccountPaymentSurcharge.priceUndiscountedIncTax.ToString("F4"); }
                                if (customerAccountPaymentSurchargeImport.exportFieldMap.ContainsKey("priceUndiscountedTax")) { customerAccountPaymentSurchargeRow[customerAccountPaymentSurchargeFieldNames["priceUndiscountedTax"]] = customerAccountPaymentSurcharge.priceUndiscountedTax.ToString("F4"); }
                                if (customerAccountPaymentSurchargeImport.exportFieldMap.ContainsKey("internalID") && customerAccountPaymentSurcharge.internalID != null) { customerAccountPaymentSurchargeRow[customerAccountPaymentSurchargeFieldNames["internalID"]] = customerAccountPaymentSurcharge.internalID.ToString(); }
                                // Surcharge rows are numbered 1, 2, 3 in list order; tax rows use
                                // the same numbers to point back to their surcharge.
                                if (customerAccountPaymentSurchargeImport.exportFieldMap.ContainsKey("surchargeLineNumber")) { customerAccountPaymentSurchargeRow[customerAccountPaymentSurchargeFieldNames["surchargeLineNumber"]] = accountPaymentSurchargeCounter.ToString(); }
                                // One row per surcharge, in list order.
                                customerAccountPaymentSurchargeDataTable.Rows.Add(customerAccountPaymentSurchargeRow);
                            }
                        }
                        //-----------------------------------------  
                        // AccountPayment Surcharge Taxes
                        //-----------------------------------------  
                        if (customerAccountPaymentSurchargeTaxImport != null && customerAccountPaymentSurchargeTaxImport.adaptorDataSource != null && customerAccountPaymentSurchargeTaxImport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.CSV)
                        {
                            // This cast relies on the CSV type check above; without a usable tax
                            // mapping no tax rows are produced.
                            customerAccountPaymentSurchargeTaxCSVDataSource = (AdaptorDataSourceCSV)customerAccountPaymentSurchargeTaxImport.adaptorDataSource;
                            // Same folder, per-mapping file location and "{#}" substitution as the
                            // other sections.
                            customerAccountPaymentSurchargeTaxCSVFileLocation = dataSource.folderLocation + customerAccountPaymentSurchargeTaxImport.sourceFileLocation.Replace("{#}", esRecordCustomerAccountPayment.internalID);
                            Dictionary<string, int> customerAccountPaymentSurchargeTaxFieldNames = getDataMappingColumnNamePositions(customerAccountPaymentSurchargeTaxImport.exportFieldMap, 1);
                            // A blank location or a case-insensitive match with the main path
                            // sends tax rows into the main table.
                            if (String.IsNullOrEmpty(customerAccountPaymentSurchargeTaxImport.sourceFileLocation) || customerAccountPaymentSurchargeTaxCSVFileLocation.ToUpper() == customerAccountPaymentCSVFileLocation.ToUpper())
                            {
                                // An empty path keeps the write stage from writing a separate tax
                                // file.
                                customerAccountPaymentSurchargeTaxCSVFileLocation = "";
                                // Tax header and rows are then added to the main table after any
                                // earlier sections.
                                customerAccountPaymentSurchargeTaxDataTable = customerAccountPaymentDataTable;
                                headerRow = new string[customerAccountPaymentSurchargeTaxFieldNames.Keys.Count() + 1];
                                // Widens the main table for tax rows, in the same way as the
                                // record and surcharge sections.
                                for (int iCol = maxColumnCount + 1; iCol < customerAccountPaymentSurchargeTaxFieldNames.Keys.Count() + 2; iCol++)
                                {
                                    customerAccountPaymentSurchargeTaxDataTable.Columns.Add(iCol.ToString(), typeof(string));
                                }
                                // Keeps maxColumnCount at the longest row for the main write's
                                // escape array.
                                if (customerAccountPaymentSurchargeTaxFieldNames.Keys.Count() + 1 > maxColumnCount)
                                {
                                    maxColumnCount = customerAccountPaymentSurchargeTaxFieldNames.Keys.Count() + 1;
                                }
                            }
                            else
                            {
                                // A separate tax table gets column 0 plus one column per tax
                                // field.
                                customerAccountPaymentSurchargeTaxDataTable.Columns.Add("0", typeof(string));
                                i = 1;
                                foreach (KeyValuePair<string, int> dataMappingDefinition in customerAccountPaymentSurchargeTaxFieldNames)
                                {
                                    customerAccountPaymentSurchargeTaxDataTable.Columns.Add(i.ToString(), typeof(string));
                                    i++;
                                }
                            }
                            // Sized from the tax field map, so every mapped position fits.
                            headerRowSurchargeTax = new string[customerAccountPaymentSurchargeTaxImport.exportFieldMap.Count() + 1];
                            headerRowSurchargeTax[0] = "HST";
                            int iTax = 1;
                            foreach (KeyValuePair<string, int> dataMappingDefinition in customerAccountPaymentSurchargeTaxFieldNames)
                            {
                                headerRowSurchargeTax[dataMappingDefinition.Value] = customerAccountPaymentSurchargeTaxImport.getDataMappingSourceField(dataMappingDefinition.Key);
                                iTax++;
                            }
                            // The tax header goes in before any tax rows.
                            customerAccountPaymentSurchargeTaxDataTable.Rows.Add(headerRowSurchargeTax);
                            // Counts surcharges, not taxes, so it reproduces the surcharge
                            // numbering.
                            int accountPaymentSurchargeCounter = 0;
                            // Walks the surcharges again in the same order as the surcharge
                            // section, so the numbers match the surcharge rows. For example,
                            // surcharge A with two taxes and surcharge B with one give tax rows
                            // numbered 1, 1, 2.
                            foreach (ESDRecordAccountPaymentSurcharge customerAccountPaymentSurcharge in esRecordCustomerAccountPayment.surcharges)
                            {
                                // Advanced for every surcharge, including one with no taxes, so
                                // later numbers stay aligned with surcharge positions.
                                accountPaymentSurchargeCounter++;
                                // A surcharge with an empty tax list adds no rows; a null list
                                // throws and fails the import through the inner catch.
                                foreach (ESDRecordAccountPaymentSurchargeTax customerAccountPaymentSurchargeTax in customerAccountPaymentSurcharge.taxes)
                                {
                                    string[] customerAccountPaymentSurchargeTaxRow = new string[headerRowSurchargeTax.Length];
                                    customerAccountPaymentSurchargeTaxRow[0] = "ST";
                                    if (customerAccountPaymentSurchargeTaxImport.exportFieldMap.ContainsKey("keyTaxcodeID") && customerAccountPaymentSurchargeTax.keyTaxcodeID != null) { customerAccountPaymentSurchargeTaxRow[customerAccountPaymentSurchargeTaxFieldNames["keyTaxcodeID"]] = customerAccountPaymentSurchargeTax.keyTaxcodeID.ToString(); }
                                    if (customerAccountPaymentSurchargeTaxImport.exportFieldMap.ContainsKey("taxcode") && customerAccountPaymentSurchargeTax.taxcode != null) { customerAccountPaymentSurchargeTaxRow[customerAccountPaymentSurchargeTaxFieldNames["taxcode"]] = customerAccountPaymentSurchargeTax.taxcode.ToString(); }
                                    if (customerAccountPaymentSurchargeTaxImport.exportFieldMap.ContainsKey("taxcodeLabel") && customerAccountPaymentSurchargeTax.taxcodeLabel != null) { customerAccountPaymentSurchargeTaxRow[customerAccountPaymentSurchargeTaxFieldNames["taxcodeLabel"]] = customerAccountPaymentSurchargeTax.taxcodeLabel.ToString(); }
                                    // Rate, quantity and prices are values written with four fixed
                                    // decimals, so they have no null check.
                                    if (customerAccountPaymentSurchargeTaxImport.exportFieldMap.ContainsKey("taxRate")) { customerAccountPaymentSurchargeTaxRow[customerAccountPaymentSurchargeTaxFieldNames["taxRate"]] = customerAccountPaymentSurchargeTax.taxRate.ToString("F4"); }
                                    if (customerAccountPaymentSurchargeTaxImport.exportFieldMap.ContainsKey("language") && customerAccountPaymentSurchargeTax.language != null) { customerAccountPaymentSurchargeTaxRow[customerAccountPaymentSurchargeTaxFieldNames["language"]] = customerAccountPaymentSurchargeTax.language.ToString(); }
                                    if (customerAccountPaymentSurchargeTaxImport.exportFieldMap.ContainsKey("quantity")) { customerAccountPaymentSurchargeTaxRow[customerAccountPaymentSurchargeTaxFieldNames["quantity"]] = customerAccountPaymentSurchargeTax.quantity.ToString("F4"); }
                                    if (customerAccountPaymentSurchargeTaxImport.exportFieldMap.ContainsKey("priceTax")) { customerAccountPaymentSurchargeTaxRow[customerAccountPaymentSurchargeTaxFieldNames["priceTax"]] = customerAccountPaymentSurchargeTax.priceTax.ToString("F4"); }
                                    if (customerAccountPaymentSurchargeTaxImport.exportFieldMap.ContainsKey("priceTotalTax")) { customerAccountPaymentSurchargeTaxRow[customerAccountPaymentSurchargeTaxFieldNames["priceTotalTax"]] = customerAccountPaymentSurchargeTax.priceTotalTax.ToString("F4"); }
                                    if (customerAccountPaymentSurchargeTaxImport.exportFieldMap.ContainsKey("internalID") && customerAccountPaymentSurchargeTax.internalID != null) { customerAccountPaymentSurchargeTaxRow[customerAccountPaymentSurchargeTaxFieldNames["internalID"]] = customerAccountPaymentSurchargeTax.internalID.ToString(); }
                                    // Links each tax row to its parent surcharge by that
                                    // surcharge's 1-based position.
                                    if (customerAccountPaymentSurchargeTaxImport.exportFieldMap.ContainsKey("surchargeLineNumber")) { customerAccountPaymentSurchargeTaxRow[customerAccountPaymentSurchargeTaxFieldNames["surchargeLineNumber"]] = accountPaymentSurchargeCounter.ToString(); }
                                    // One row per tax, grouped by surcharge in list order.
                                    customerAccountPaymentSurchargeTaxDataTable.Rows.Add(customerAccountPaymentSurchargeTaxRow);
                                }
                            }
                        }
                        //-----------------------------------------  
                        // Write Data
                        //-----------------------------------------  
                        string[] escapeFields = new string[maxColumnCount];
                        // The returned message is not kept; this call names the main file path
                        // before the write.
                        Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Payment", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, "Customer Account Payment File: " + customerAccountPaymentCSVFileLocation, DATA_SOURCE_INTERNAL_NAME);
                        // The main file gets the payment and every section that shares it, using
                        // the main data source's delimiter, enclosing and escaping characters
                        // passed through replaceControlChars. escapeFields is an array of
                        // maxColumnCount nulls.
                        WebResult customerAccountPaymentFileResponse = UtilsDataWriterTextFile.writeTextFile(customerAccountPaymentCSVFileLocation, replaceControlChars(dataSource.dataRowDelimiter), replaceControlChars(dataSource.dataFieldDelimiter), replaceControlChars(dataSource.dataFieldEnclosingCharacter), replaceControlChars(dataSource.dataFieldEscapingCharacter), false, escapeFields, customerAccountPaymentDataTable);
                        // Gates the remaining writes: after one fails no later file is attempted,
                        // though files already written stay on disk.
                        bool writeFiles = true;
                        // When the main write fails its message and a processing error are set at
                        // once, and no section file is written.
                        if (customerAccountPaymentFileResponse.resultStatus != WebResultConstants.RESULT_SUCCESS)
                        {
                            writeFiles = false;
                            response.message = Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Payment", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_REQUEST_FAIL, customerAccountPaymentFileResponse.message, DATA_SOURCE_INTERNAL_NAME);
                            response.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        }
                        // A separate record file is written only when the main write succeeded,
                        // the record path was not cleared by the shared case and a record data
                        // source exists.
                        if (writeFiles && !String.IsNullOrEmpty(customerAccountPaymentRecordCSVFileLocation) && customerAccountPaymentRecordCSVDataSource != null)
                        {
                            Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Payment", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, "Customer Account Payment Record File: " + customerAccountPaymentRecordCSVFileLocation, DATA_SOURCE_INTERNAL_NAME);
                            // Uses the record data source's own delimiter settings. The result
                            // variable is reused, so after a failure it holds the failing write's
                            // message for the final report.
                            customerAccountPaymentFileResponse = UtilsDataWriterTextFile.writeTextFile(customerAccountPaymentRecordCSVFileLocation, replaceControlChars(customerAccountPaymentRecordCSVDataSource.dataRowDelimiter), replaceControlChars(customerAccountPaymentRecordCSVDataSource.dataFieldDelimiter), replaceControlChars(customerAccountPaymentRecordCSVDataSource.dataFieldEnclosingCharacter), replaceControlChars(customerAccountPaymentRecordCSVDataSource.dataFieldEscapingCharacter), false, headerRowRecord, customerAccountPaymentRecordDataTable);
                            if (customerAccountPaymentFileResponse.resultStatus != WebResultConstants.RESULT_SUCCESS)
                            {
                                writeFiles = false;
                            }
                        }
                        // Same conditions for the surcharge file: earlier writes succeeded, the
                        // path is not empty and a surcharge data source exists.
                        if (writeFiles && !String.IsNullOrEmpty(customerAccountPaymentSurchargeCSVFileLocation) && customerAccountPaymentSurchargeCSVDataSource != null)
                        {
                            Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Payment", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, "Customer Account Payment Surcharge File: " + customerAccountPaymentSurchargeCSVFileLocation, DATA_SOURCE_INTERNAL_NAME);
                            // Uses the surcharge data source's own delimiter settings and the
                            // surcharge table.
                            customerAccountPaymentFileResponse = UtilsDataWriterTextFile.writeTextFile(customerAccountPaymentSurchargeCSVFileLocation, replaceControlChars(customerAccountPaymentSurchargeCSVDataSource.dataRowDelimiter), replaceControlChars(customerAccountPaymentSurchargeCSVDataSource.dataFieldDelimiter), replaceControlChars(customerAccountPaymentSurchargeCSVDataSource.dataFieldEnclosingCharacter), replaceControlChars(customerAccountPaymentSurchargeCSVDataSource.dataFieldEscapingCharacter), false, headerRowSurcharge, customerAccountPaymentSurchargeDataTable);
                            if (customerAccountPaymentFileResponse.resultStatus != WebResultConstants.RESULT_SUCCESS)
                            {
                                writeFiles = false;
                            }
                        }
                        // Same conditions for the tax file; it is attempted last.
                        if (writeFiles && !String.IsNullOrEmpty(customerAccountPaymentSurchargeTaxCSVFileLocation) && customerAccountPaymentSurchargeTaxCSVDataSource != null)
                        {
                            Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Payment", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, "Customer Account Payment Surcharge Tax File: " + customerAccountPaymentSurchargeTaxCSVFileLocation, DATA_SOURCE_INTERNAL_NAME);
                            // Uses the tax data source's own delimiter settings and the tax table.
                            customerAccountPaymentFileResponse = UtilsDataWriterTextFile.writeTextFile(customerAccountPaymentSurchargeTaxCSVFileLocation, replaceControlChars(customerAccountPaymentSurchargeTaxCSVDataSource.dataRowDelimiter), replaceControlChars(customerAccountPaymentSurchargeTaxCSVDataSource.dataFieldDelimiter), replaceControlChars(customerAccountPaymentSurchargeTaxCSVDataSource.dataFieldEnclosingCharacter), replaceControlChars(customerAccountPaymentSurchargeTaxCSVDataSource.dataFieldEscapingCharacter), false, headerRowSurchargeTax, customerAccountPaymentSurchargeTaxDataTable);
                            if (customerAccountPaymentFileResponse.resultStatus != WebResultConstants.RESULT_SUCCESS)
                            {
                                writeFiles = false;
                            }
                        }
                        // True only when the main file and every separate section file attempted
                        // were written.
                        if (writeFiles)
                        {
                            // The success message carries the main file path; fileSaved then lets
                            // the status become success below.
                            response.message = Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Payment", 101, customerAccountPaymentCSVFileLocation, DATA_SOURCE_INTERNAL_NAME);
                            fileSaved = true;
                        }
                        else 
                        {
                            // Reports the message of the most recent write, which is the one that
                            // failed. If the main file is written but the surcharge file fails,
                            // the surcharge message is reported and the tax file is never
                            // attempted.
                            response.message = Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Payment", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_REQUEST_FAIL, customerAccountPaymentFileResponse.message, DATA_SOURCE_INTERNAL_NAME);
                            response.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Exceptions while building or writing, such as a null records or
                        // surcharges list, become a processing error carrying the exception text.
                        response.message = Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Payment", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_REQUEST_FAIL, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                        response.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }
                }
                else
                {
                    // The path in this message is the folder plus the raw source location, so it
                    // still holds any "{#}" placeholder.
                    response.message = Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Payment", 102, "The CSV folder directory could not be found, directory: " + dataSource.folderLocation + customerAccountPaymentImport.sourceFileLocation, DATA_SOURCE_INTERNAL_NAME);
                    // A missing folder counts as a configuration error, not a processing error.
                    response.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                }
            }
            catch (Exception ex)
            {
                // Errors before the inner try, such as a null main mapping or a failed cast, are
                // reported with the exception text.
                response.message = Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Payment", 102, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                response.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }
            // Only here does the status become success; otherwise it keeps the unknown error or
            // whichever error was set above.
            if (fileSaved)
            {
                response.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }
            // The same response object is returned on every path, with its message and status as
            // set above.
            return response;
        }
    }
}
