/*
 * Reads CSV files from a configured folder and turns their rows into account enquiry and item
 * relation documents for the connector. Each method casts the mapping's data source to
 * AdaptorDataSourceCSV, checks that its folder exists, and lists the files that match the
 * mapping's source file pattern. Each file is parsed with the data source's delimiters, its header
 * is turned into a column index, and each row is mapped field by field into record objects.
 * Records from all files go into one list. A file that fails to parse or map stops the loop, and a
 * missing folder or any other exception is reported as a configuration error in the returned
 * document. The supplier method first gets its purchase order header through
 * getSupplierAccountEnquiryRecords, then adds only the line rows whose order key matches the
 * requested record.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using Newtonsoft.Json;

using ConnectorLibrary;
using EcommerceStandardsDocuments;
using System.Windows.Forms;
using System.IO;

namespace AdaptorGeneric1
{
    public partial class AdaptorDataSourceTypeCSV
    {
        /// <summary>
        /// Builds invoice line records for a customer account enquiry from every CSV file that
        /// matches dataExport.sourceFileLocation. Only the record type and the data mapping are
        /// read here; the other parameters play no part in the result.
        /// </summary>
        public static ESDocumentCustomerAccountEnquiryLine getCustomerAccountEnquiryLineReport(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, string keyCustomerAccountID,
                                                                              string recordType, string reportID, string orderByField, int pageNumber, int numberOfRecords)
        {
            // The document starts with RESULT_ERROR_UNKNOWN and no records. The paths below change
            // its status only when an error occurs.
            ESDocumentCustomerAccountEnquiryLine eSDoc = new ESDocumentCustomerAccountEnquiryLine(
                WebResultConstants.RESULT_ERROR_UNKNOWN,
                Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry Line Report", 5, ""), null
            );

            bool ok = false;

            Dictionary<string, string> configs = new Dictionary<string, string>();
            Dictionary<string, int> dataColumns = new Dictionary<string, int>();

            List<ESDRecordCustomerAccountEnquiryInvoiceLine> records = null;
            ESDRecordCustomerAccountEnquiryInvoiceLine record = null;

            DateTime dtStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            try
            {
                
                // Only invoice enquiries are read. For any other record type the document is
                // returned exactly as it was built above.
                if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE)
                {
                    // If the mapping's data source is not a CSV source, this cast throws and the
                    // outer catch reports a configuration error.
                    AdaptorDataSourceCSV dataSource = (AdaptorDataSourceCSV)dataExport.adaptorDataSource;

                    // One list gathers the rows of every matching file, so two files of 10 and 5
                    // rows give 15 invoice line records.
                    records = new List<ESDRecordCustomerAccountEnquiryInvoiceLine>();

                    if (Directory.Exists(dataSource.folderLocation))
                    {
                        // sourceFileLocation is used as a search pattern inside folderLocation, so
                        // a wildcard such as "*.csv" matches several files. The files are handled
                        // in the order GetFiles returns them.
                        string[] files = Directory.GetFiles(dataSource.folderLocation, dataExport.sourceFileLocation);

                        foreach (string file in files)
                        {
                            string[] parsedColumnsTest;
                            DataTable parsedDataTableTest;
                            string parsedErrorMsgTest;

                            // Each delimiter setting is passed through replaceControlChars before
                            // parsing. On failure the else branch below stops all further files.
                            if (UtilsDataParserTextFile.tryParseTextFile(file, replaceControlChars(dataSource.dataRowDelimiter),
                                replaceControlChars(dataSource.dataFieldDelimiter), replaceControlChars(dataSource.dataFieldEnclosingCharacter),
                                replaceControlChars(dataSource.dataFieldEscapingCharacter), true, new string[] { },
                                out parsedColumnsTest, out parsedDataTableTest, out parsedErrorMsgTest))
                            {
                                // The column index is rebuilt for each file, so files may order
                                // their columns differently as long as their headers match the
                                // mapped source fields.
                                dataColumns = getDataColumns(parsedColumnsTest);

                                // This inner try catches mapping errors for this file alone, so
                                // the message can name a parsing problem instead of a system
                                // error.
                                try
                                {
                                    foreach (DataRow row in parsedDataTableTest.Rows)
                                    {
                                        // Each data row becomes a new invoice line. No row is
                                        // skipped, even if none of its mapped fields hold data.
                                        record = new ESDRecordCustomerAccountEnquiryInvoiceLine();

										// Text fields use getDataSourceFieldString with "" as the
										// last argument, and number fields use
										// getDataSourceFieldDecimal with 0, 0. All fields are
										// looked up by their mapping name through this file's
										// column index.
										record.keyInvoiceLineID = getDataSourceFieldString("keyInvoiceLineID", dataExport, dataColumns, row, "");
										record.description = getDataSourceFieldString("description", dataExport, dataColumns, row, "");
										record.currencyCode = getDataSourceFieldString("currencyCode", dataExport, dataColumns, row, "");
										record.lineItemCode = getDataSourceFieldString("lineItemCode", dataExport, dataColumns, row, "");
										record.lineItemID = getDataSourceFieldString("lineItemID", dataExport, dataColumns, row, "");
										record.lineType = getDataSourceFieldString("lineType", dataExport, dataColumns, row, "");
										record.locationCode = getDataSourceFieldString("locationCode", dataExport, dataColumns, row, "");
										record.keyLocationID = getDataSourceFieldString("keyLocationID", dataExport, dataColumns, row, "");
										record.quantityBackordered = getDataSourceFieldDecimal("quantityBackordered", dataExport, dataColumns, row, 0, 0);
										record.quantityDelivered = getDataSourceFieldDecimal("quantityDelivered", dataExport, dataColumns, row, 0, 0);
										record.quantityOrdered = getDataSourceFieldDecimal("quantityOrdered", dataExport, dataColumns, row, 0, 0);
										record.taxCode = getDataSourceFieldString("taxCode", dataExport, dataColumns, row, "");
										record.totalPriceExTax = getDataSourceFieldDecimal("totalPriceExTax", dataExport, dataColumns, row, 0, 0);
										record.totalPriceIncTax = getDataSourceFieldDecimal("totalPriceIncTax", dataExport, dataColumns, row, 0, 0);
										record.totalPriceTax = getDataSourceFieldDecimal("totalPriceTax", dataExport, dataColumns, row, 0, 0);
										record.unit = getDataSourceFieldString("unit", dataExport, dataColumns, row, "");
										record.priceExTax = getDataSourceFieldDecimal("priceExTax", dataExport, dataColumns, row, 0, 0);
										record.priceIncTax = getDataSourceFieldDecimal("priceIncTax", dataExport, dataColumns, row, 0, 0);
										record.priceTax = getDataSourceFieldDecimal("priceTax", dataExport, dataColumns, row, 0, 0);
                                        record.language = getDataSourceFieldString("language", dataExport, dataColumns, row, "");
                                        record.referenceLineCode = getDataSourceFieldString("referenceLineCode", dataExport, dataColumns, row, "");
                                        record.referenceLineItemCode = getDataSourceFieldString("referenceLineItemCode", dataExport, dataColumns, row, "");

                                        // The record is added only after all fields are set, so a
                                        // row that throws partway through is never added.
                                        records.Add(record);
                                    }
                                    // configs is filled here but is not attached to the returned
                                    // document.
                                    configs["dataFields"] = generateColumnList(dataExport.exportFieldMap);
                                    ok = true;
                                    // The message is replaced after each file that succeeds, so
                                    // after the loop it names the last file read.
                                    eSDoc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry Line Report",
                                    WebResultConstants.MESSAGE_TYPE_DATA_EXPORT, file, DATA_SOURCE_INTERNAL_NAME);
                                }
                                catch (Exception ex)
                                {
                                    // A row that cannot be mapped ends the whole loop through the
                                    // break. Lines from files read earlier stay in the list and
                                    // are still returned below.
                                    eSDoc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry Line Report",
                                        WebResultConstants.MESSAGE_TYPE_DATA_PARSING_OR_TRANSFORMING, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                                    eSDoc.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                    ok = false;
                                    break;
                                }
                            }
                            else
                            {
                                // If a file fails to parse, no later files are read. The message
                                // gives the file path, but the parser's own error text is not
                                // included.
                                eSDoc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry Line Report",
                                    WebResultConstants.MESSAGE_TYPE_DATA_PARSING_OR_TRANSFORMING, "Could not parse the CSV file that was located at: " + file + " aborted processing any more files.", DATA_SOURCE_INTERNAL_NAME);
                                eSDoc.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                ok = false;
                                break;
                            }
                        }
                        // This runs after a break as well, so the document holds whatever rows
                        // were read before the failure.
                        eSDoc.invoiceLineRecords = records.ToArray();
                    }
                    else
                    {
                        // A missing folder is reported as incorrect configuration, and the
                        // document keeps no invoice line array.
                        eSDoc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry Line Report",
                            WebResultConstants.MESSAGE_TYPE_SYSTEM, "The CSV folder directory could not be found, directory: " + dataSource.folderLocation, DATA_SOURCE_INTERNAL_NAME);
                        eSDoc.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                        ok = false;
                    }
                }

				
            }
            catch (Exception ex)
            {
                // This catches errors outside the per-file try, such as a failed cast or a
                // directory access error, and reports them all as a configuration problem.
                eSDoc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry Line Report",
                    WebResultConstants.MESSAGE_TYPE_SYSTEM, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                eSDoc.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                ok = false;
            }

            return eSDoc;
        }

        /// <summary>
        /// Returns one purchase order with its lines. The header comes from
        /// getSupplierAccountEnquiryRecords using dataExport, and the lines come from the CSV files
        /// of dataLinesExport whose order key equals keyRecordID. The document is marked successful
        /// only when the last file handled was read without error.
        /// </summary>
        public static ESDocumentSupplierAccountEnquiry getSupplierAccountEnquiryRecord(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, AdaptorDataMapping dataLinesExport,
                                                                                  string keySupplierAccountID, string recordType, string keyRecordID, string supplierAccountEnquiryPOSetTextLinesInInstructions)
        {
            ESDocumentSupplierAccountEnquiry eSDoc = new ESDocumentSupplierAccountEnquiry(
                WebResultConstants.RESULT_ERROR_UNKNOWN,
                Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", 5, ""), null
            );

            bool ok = false;

            Dictionary<string, string> configs = new Dictionary<string, string>();
            Dictionary<string, int> dataColumns = new Dictionary<string, int>();

            List<ESDRecordSupplierAccountEnquiryOrderPurchase> records = null;
            ESDRecordSupplierAccountEnquiryOrderPurchase record = null;
            List<ESDRecordSupplierAccountEnquiryOrderPurchaseLine> recordLines = null;
            ESDRecordSupplierAccountEnquiryOrderPurchaseLine recordLine = null;

            DateTime dtStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            try
            {
                // Only the literal record type "ORDER_PURCHASE" is handled. Any other value falls
                // through with ok false, so the document keeps its initial unknown-error status.
                if (recordType == "ORDER_PURCHASE")
                {
                    // The header lookup gets keyRecordID URL-encoded. The line matching further
                    // down compares against the raw value.
                    ESDocumentSupplierAccountEnquiry eSDocRecs = getSupplierAccountEnquiryRecords(adaptor, dataExport, keySupplierAccountID, recordType,0,0, 0,0,"false","", HttpUtility.UrlEncode(keyRecordID),"","","");

                    // If the header lookup failed or found no order, its document is returned
                    // unchanged, so callers see that method's status and message.
                    if (eSDocRecs.resultStatus != WebResultConstants.RESULT_SUCCESS || eSDocRecs.orderPurchaseRecords.Length < 1)
                    {
                        return eSDocRecs;
                    }

                    // Lines are read through the lines mapping's own data source. That source can
                    // point to a different folder and file pattern from the header mapping.
                    AdaptorDataSourceCSV dataSource = (AdaptorDataSourceCSV)dataLinesExport.adaptorDataSource;

                    records = new List<ESDRecordSupplierAccountEnquiryOrderPurchase>();
                    recordLines = new List<ESDRecordSupplierAccountEnquiryOrderPurchaseLine>();

                    // Only the first header record is used. Its comment and lines are changed in
                    // place and it is returned as the single order record.
                    record = eSDocRecs.orderPurchaseRecords[0];
                    records.Add(record);

                    if (Directory.Exists(dataSource.folderLocation))
                    {
                        string[] files = Directory.GetFiles(dataSource.folderLocation, dataLinesExport.sourceFileLocation);

                        foreach (string file in files)
                        {
                            string[] parsedColumnsTest;
                            DataTable parsedDataTableTest;
                            string parsedErrorMsgTest;

                            if (UtilsDataParserTextFile.tryParseTextFile(file, replaceControlChars(dataSource.dataRowDelimiter),
                                replaceControlChars(dataSource.dataFieldDelimiter), replaceControlChars(dataSource.dataFieldEnclosingCharacter),
                                replaceControlChars(dataSource.dataFieldEscapingCharacter), true, new string[] { },
                                out parsedColumnsTest, out parsedDataTableTest, out parsedErrorMsgTest))
                            {
                                dataColumns = getDataColumns(parsedColumnsTest);

                                try
                                {
                                    foreach (DataRow row in parsedDataTableTest.Rows)
                                    {
                                        // Rows with no order key in the mapped column are skipped
                                        // before any lookup.
                                        if(doesDataRowContainsFieldData("keyOrderPurchaseID", dataLinesExport, dataColumns, row))
                                        {
                                            // The column is found by the mapped source field name,
                                            // trimmed and upper-cased, so it must match how
                                            // getDataColumns keys the header columns.
                                            string keyOrderPurchaseID = row[dataColumns[dataLinesExport.getDataMappingSourceField("keyOrderPurchaseID").Trim().ToUpper()]].ToString();

                                            // This is an exact, case-sensitive match on the cell
                                            // text. For example, a cell " PO100" does not match
                                            // "PO100".
                                            if (keyOrderPurchaseID == keyRecordID)
                                            {
                                                // A new line object is made only for a matching row,
                                                // so lines from other orders in the same file are
                                                // ignored.
                                                recordLine = new ESDRecordSupplierAccountEnquiryOrderPurchaseLine();

                                                recordLine.keyOrderPurchaseLineID = getDataSourceFieldString("keyOrderPurchaseLineID", dataLinesExport, dataColumns, row, "");
                                                recordLine.description = getDataSourceFieldString("description", dataLinesExport, dataColumns, row, "");
                                                recordLine.currencyCode = getDataSourceFieldString("currencyCode", dataLinesExport, dataColumns, row, "");
                                                recordLine.lineItemCode = getDataSourceFieldString("lineItemCode", dataLinesExport, dataColumns, row, "");
                                                recordLine.lineItemID = getDataSourceFieldString("lineItemID", dataLinesExport, dataColumns, row, "");
                                                recordLine.lineType = getDataSourceFieldString("lineType", dataLinesExport, dataColumns, row, "");
                                                recordLine.locationCode = getDataSourceFieldString("locationCode", dataLinesExport, dataColumns, row, "");
                                                recordLine.keyLocationID = getDataSourceFieldString("keyLocationID", dataLinesExport, dataColumns, row, "");
                                                recordLine.quantityBackordered = getDataSourceFieldDecimal("quantityBackordered", dataLinesExport, dataColumns, row, 0, 0);
                                                recordLine.quantityDelivered = getDataSourceFieldDecimal("quantityDelivered", dataLinesExport, dataColumns, row, 0, 0);
                                                recordLine.quantityOrdered = getDataSourceFieldDecimal("quantityOrdered", dataLinesExport, dataColumns, row, 0, 0);
                                                recordLine.taxCode = getDataSourceFieldString("taxCode", dataLinesExport, dataColumns, row, "");
                                                recordLine.totalPriceExTax = getDataSourceFieldDecimal("totalPriceExTax", dataLinesExport, dataColumns, row, 0, 0);
                                                recordLine.totalPriceIncTax = getDataSourceFieldDecimal("totalPriceIncTax", dataLinesExport, dataColumns, row, 0, 0);
                                                recordLine.totalPriceTax = getDataSourceFieldDecimal("totalPriceTax", dataLinesExport, dataColumns, row, 0, 0);
                                                recordLine.unit = getDataSourceFieldString("unit", dataLinesExport, dataColumns, row, "");
                                                recordLine.priceExTax = getDataSourceFieldDecimal("priceExTax", dataLinesExport, dataColumns, row, 0, 0);
                                                recordLine.priceIncTax = getDataSourceFieldDecimal("priceIncTax", dataLinesExport, dataColumns, row, 0, 0);
                                                recordLine.priceTax = getDataSourceFieldDecimal("priceTax", dataLinesExport, dataColumns, row, 0, 0);
                                                recordLine.language = getDataSourceFieldString("language", dataLinesExport, dataColumns, row, "");
                                                recordLine.referenceLineCode = getDataSourceFieldString("referenceLineCode", dataLinesExport, dataColumns, row, "");
                                                recordLine.referenceLineItemCode = getDataSourceFieldString("referenceLineItemCode", dataLinesExport, dataColumns, row, "");
                                                // Apart from supplierItemCode, the fields are mapped
                                                // the same way as the customer invoice lines above.
                                                recordLine.supplierItemCode = getDataSourceFieldString("supplierItemCode", dataLinesExport, dataColumns, row, "");

                                                // Text lines are folded into the header comment only
                                                // when the option is exactly "Y". The ToUpper check
                                                // accepts "text" or "Text" as the line type.
                                                if (recordLine.lineType != null && recordLine.lineType.ToUpper() == "TEXT" && supplierAccountEnquiryPOSetTextLinesInInstructions == "Y")
                                                {
                                                    // Each text line adds a space and then its trimmed
                                                    // description. A null comment with descriptions "
                                                    // Call first " and "Fragile" gives " Call first
                                                    // Fragile", which keeps its leading space.
                                                    record.comment = (record.comment != null ? record.comment : "") + " " + (recordLine.description != null ? recordLine.description.Trim() : "");
                                                }
                                                else
                                                {
                                                    // A text line that went into the comment is not
                                                    // added to the line list, so the order never shows
                                                    // it twice.
                                                    recordLines.Add(recordLine);
                                                }
                                            }
                                        }
                                    }
                                    // The configs list the line mapping's fields, not those of the
                                    // header mapping.
                                    configs["dataFields"] = generateColumnList(dataLinesExport.exportFieldMap);
                                    ok = true;
                                    // This per-file message is replaced on success further down,
                                    // where the header mapping's built query is reported.
                                    eSDoc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry",
                                    WebResultConstants.MESSAGE_TYPE_DATA_EXPORT, file, DATA_SOURCE_INTERNAL_NAME);
                                }
                                catch (Exception ex)
                                {
                                    // A mapping failure stops the file loop and leaves ok false,
                                    // so the header is not put on the document.
                                    eSDoc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry",
                                        WebResultConstants.MESSAGE_TYPE_DATA_PARSING_OR_TRANSFORMING, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                                    eSDoc.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                    ok = false;
                                    break;
                                }
                            }
                            else
                            {
                                // When parsing fails the remaining files are abandoned, and ok
                                // false stops the success block.
                                eSDoc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry",
                                    WebResultConstants.MESSAGE_TYPE_DATA_PARSING_OR_TRANSFORMING, "Could not parse the CSV file that was located at: " + file + " aborted processing any more files.", DATA_SOURCE_INTERNAL_NAME);
                                eSDoc.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                ok = false;
                                break;
                            }
                        }
                        // The lines are attached to the header record even after an early break.
                        // Because ok is false in that case, the header never reaches eSDoc.
                        record.lines = recordLines.ToArray();
                    }
                    else
                    {
                        eSDoc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry",
                            WebResultConstants.MESSAGE_TYPE_SYSTEM, "The CSV folder directory could not be found, directory: " + dataSource.folderLocation, DATA_SOURCE_INTERNAL_NAME);
                        eSDoc.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                        ok = false;
                    }
                }

            }
            catch (Exception ex)
            {
                eSDoc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry",
                    WebResultConstants.MESSAGE_TYPE_SYSTEM, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                eSDoc.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                ok = false;
            }

            // ok reflects the last file handled. If no file matched the pattern, ok is still false
            // and the document keeps its unknown-error status.
            if (ok)
            {
                if (recordType == "ORDER_PURCHASE" && records != null)
                {
                    eSDoc.orderPurchaseRecords = records.ToArray();
                    // With one header record, totalDataRecords is always 1 here.
                    eSDoc.totalDataRecords = eSDoc.orderPurchaseRecords.Length;
                }

                eSDoc.configs = configs;
                eSDoc.resultStatus = WebResultConstants.RESULT_SUCCESS;
                // The success message reports dataExport.builtDataQuery from the header mapping,
                // and replaces the file name set in the loop.
                eSDoc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry",
                    WebResultConstants.MESSAGE_TYPE_DATA_EXPORT, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
            }

            return eSDoc;
        }


        /// <summary>
        /// Generates a item relations ESDoc based on the informatin passed in.
        /// </summary>
        public static ESDocumentItemRelation getItemRelations(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport)
        {
            // The item relation document starts as an unknown error with both record slots null.
            // It changes only in the error paths or the success block at the end.
            ESDocumentItemRelation eSDoc = new ESDocumentItemRelation(
                WebResultConstants.RESULT_ERROR_UNKNOWN,
                Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Item Relations", 5, "", DATA_SOURCE_INTERNAL_NAME), null, null
            );

            // Records from all matching files are gathered into this single list.
            List<ESDRecordItemRelation> records = new List<ESDRecordItemRelation>();
            ESDRecordItemRelation record = null;

            bool ok = false;

            Dictionary<string, string> configs = new Dictionary<string, string>();
            Dictionary<string, int> dataColumns = new Dictionary<string, int>();

            try
            {
                // A non-CSV data source makes this cast throw, and the outer catch reports
                // incorrect configuration.
                AdaptorDataSourceCSV dataSource = (AdaptorDataSourceCSV)dataExport.adaptorDataSource;

                if (Directory.Exists(dataSource.folderLocation))
                {
                    // As in the other methods, sourceFileLocation is a file search pattern within
                    // folderLocation.
                    string[] files = Directory.GetFiles(dataSource.folderLocation, dataExport.sourceFileLocation);

                    foreach (string file in files)
                    {
                        string[] parsedColumnsTest;
                        DataTable parsedDataTableTest;
                        string parsedErrorMsgTest;

                        if (UtilsDataParserTextFile.tryParseTextFile(file, replaceControlChars(dataSource.dataRowDelimiter),
                            replaceControlChars(dataSource.dataFieldDelimiter), replaceControlChars(dataSource.dataFieldEnclosingCharacter),
                            replaceControlChars(dataSource.dataFieldEscapingCharacter), true, new string[] { },
                            out parsedColumnsTest, out parsedDataTableTest, out parsedErrorMsgTest))
                        {
                            // Each file gets its own column index, built from the header row that
                            // the parser returns.
                            dataColumns = getDataColumns(parsedColumnsTest);

                            try
                            {
                                foreach (DataRow row in parsedDataTableTest.Rows)
                                {
                                    // A record is made for every row. A key whose mapped column is
                                    // empty for that row is left at the record's default value.
                                    record = new ESDRecordItemRelation();

                                    // Each of the six keys is copied only if
                                    // doesDataRowContainsFieldData says the row holds data for it.
                                    // This avoids an index lookup on a column that is missing or
                                    // empty.
                                    if (doesDataRowContainsFieldData("keyProductID", dataExport, dataColumns, row))
                                    {
                                        // The cell value is taken as its raw string form, with no
                                        // trimming or type conversion.
                                        record.keyProductID = row[dataColumns[dataExport.getDataMappingSourceField("keyProductID").Trim().ToUpper()]].ToString();
                                    }

                                    if (doesDataRowContainsFieldData("keyDownloadID", dataExport, dataColumns, row))
                                    {
                                        record.keyDownloadID = row[dataColumns[dataExport.getDataMappingSourceField("keyDownloadID").Trim().ToUpper()]].ToString();
                                    }

                                    if (doesDataRowContainsFieldData("keyLabourID", dataExport, dataColumns, row))
                                    {
                                        record.keyLabourID = row[dataColumns[dataExport.getDataMappingSourceField("keyLabourID").Trim().ToUpper()]].ToString();
                                    }

                                    if (doesDataRowContainsFieldData("keyRelatedProductID", dataExport, dataColumns, row))
                                    {
                                        record.keyRelatedProductID = row[dataColumns[dataExport.getDataMappingSourceField("keyRelatedProductID").Trim().ToUpper()]].ToString();
                                    }

                                    if (doesDataRowContainsFieldData("keyRelatedDownloadID", dataExport, dataColumns, row))
                                    {
                                        record.keyRelatedDownloadID = row[dataColumns[dataExport.getDataMappingSourceField("keyRelatedDownloadID").Trim().ToUpper()]].ToString();
                                    }

                                    if (doesDataRowContainsFieldData("keyRelatedLabourID", dataExport, dataColumns, row))
                                    {
                                        record.keyRelatedLabourID = row[dataColumns[dataExport.getDataMappingSourceField("keyRelatedLabourID").Trim().ToUpper()]].ToString();
                                    }

                                    // Rows with all six keys empty are still added.
                                    records.Add(record);
                                }
                                // The configs list the mapped export fields and are attached only
                                // on success.
                                configs["dataFields"] = generateColumnList(dataExport.exportFieldMap);
                                ok = true;
                                // After the loop this message names the last file read. The
                                // success block below does not replace it.
                                eSDoc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Item Relations",
                                WebResultConstants.MESSAGE_TYPE_DATA_EXPORT, file, DATA_SOURCE_INTERNAL_NAME);
                            }
                            catch (Exception ex)
                            {
                                // A failure while mapping the rows stops processing of any later
                                // files and marks the document as a data source processing error.
                                eSDoc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Item Relations",
                                    WebResultConstants.MESSAGE_TYPE_DATA_PARSING_OR_TRANSFORMING, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                                eSDoc.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                ok = false;
                                break;
                            }
                        }
                        else
                        {
                            // When a file cannot be parsed the loop stops, and ok becomes false
                            // even if earlier files were read without error.
                            eSDoc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Item Relations",
                                WebResultConstants.MESSAGE_TYPE_DATA_PARSING_OR_TRANSFORMING, "Could not parse the CSV file that was located at: " + file + " aborted processing any more files.", DATA_SOURCE_INTERNAL_NAME);
                            eSDoc.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                            ok = false;
                            break;
                        }
                    }
                }
                else
                {
                    // A missing folder leaves dataRecords null and sets the
                    // incorrect-configuration status.
                    eSDoc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Item Relations",
                        WebResultConstants.MESSAGE_TYPE_SYSTEM, "The CSV folder directory could not be found, directory: " + dataSource.folderLocation, DATA_SOURCE_INTERNAL_NAME);
                    eSDoc.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                    ok = false;
                }
            }
            catch (Exception ex)
            {
                // Other exceptions, such as the cast failing or the folder being unreadable, are
                // reported as system messages with a configuration error status.
                eSDoc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Item Relations",
                    WebResultConstants.MESSAGE_TYPE_SYSTEM, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                eSDoc.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                ok = false;
            }

            // Records are published only when the last file handled succeeded. If no file matched
            // the pattern, the document keeps its unknown-error status and null records.
            if (ok)
            {
                eSDoc.dataRecords = records.ToArray();
                eSDoc.configs = configs;
                eSDoc.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            return eSDoc;
        }


    }
}
