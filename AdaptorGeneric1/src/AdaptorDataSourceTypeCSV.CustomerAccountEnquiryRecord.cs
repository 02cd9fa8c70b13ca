/*
 * Builds a customer account enquiry document holding one header record (invoice, order sale, back
 * order, credit, payment or quote) together with its line records read from delimited text files.
 * The header comes from getCustomerAccountEnquiryRecords, filtered by the requested record ID. If
 * that query fails or finds nothing, its own document is returned to the caller unchanged. The
 * lines come from every file in the configured CSV folder that matches the lines export's file
 * pattern. Each parsed row whose mapped key column equals the requested ID becomes one line, and
 * lines from all matching files are gathered into a single array on the header. A shared success
 * flag decides the outcome: only when the last file processed was parsed and iterated without
 * error is the header copied into the result with a success status; otherwise the result keeps the
 * error status and message set along the way.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ConnectorLibrary;
using EcommerceStandardsDocuments;
using Newtonsoft.Json.Linq;
using System.Web;
using System.IO;
using static ConnectorLibrary.Adaptor;

namespace AdaptorGeneric1
{
    public partial class AdaptorDataSourceTypeCSV
    {
        #region Customer Account Enquiry Methods
        /// <summary>
        /// Get a customer reecord (invoice, order, backorder, payment etc) and the associated lines for that header record. 
        /// </summary>
        /// <param name="adaptor">The instance of the Adaptor</param>
        /// <param name="dataexport">Data export one, typically this provides the top level data. For example, invoice records</param>
        /// <param name="dataExportLines">Data export two, typically this provides the lines data for a given record. For example, all lines associated with an invoice</param>
        /// <param name="keyCustomerAccountID">The customer account to get the specified invoice data for</param>
        /// <param name="recordType">See ESDocumentCustomerAccountEnquiry for a list of record types</param>
        /// <param name="keyRecordID">The key ID of the customer account data the requestor wants returned </param>
        /// <returns>ESDocumentCustomerAccountEnquiry with a populated child object records object for the specific record type, for example childRecords.invoice</returns>
        public static ESDocumentCustomerAccountEnquiry getCustomerAccountEnquiryRecord(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, AdaptorDataMapping dataLinesExport, string keyCustomerAccountID, string recordType, string keyRecordID)
        {

            // Starts as an unknown-error document with no records. It is returned unchanged when
            // recordType matches none of the branches, or when the lines folder holds no file
            // matching the pattern, because success then stays false and nothing else touches its
            // status or message.
            ESDocumentCustomerAccountEnquiry localESDocument = new ESDocumentCustomerAccountEnquiry(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 5, ""), null);

            // Set true only after all of one file's rows have been iterated. Any parse or
            // iteration failure sets it false and stops the file loop, so it reflects the last
            // file processed and gates the result assembly at the end.
            bool success = false;
            // Extra values returned to the caller. Each branch stores the generated column list
            // under the dataFields key, and the dictionary is attached to the document only on
            // success.
            Dictionary<string, string> configs = new Dictionary<string, string>();
            // Maps header column names to column positions in the current file's parsed table. It
            // is rebuilt for each file from that file's own header row, so column positions are
            // never carried over from a previous file.
            Dictionary<string, int> fieldCheckerMap = new Dictionary<string, int>();

            // Generic types that are used to make up the parent - child records contained within this single object.
            List<ESDRecordCustomerAccountEnquiryInvoice> invoices = null; ESDRecordCustomerAccountEnquiryInvoice invoice = null; List<ESDRecordCustomerAccountEnquiryInvoiceLine> invoiceLines = null; ESDRecordCustomerAccountEnquiryInvoiceLine invoiceLine = null;
            // Only the header list, header, line list and line variables of the requested record
            // type are ever assigned; the rest stay null. The result assembly at the end relies on
            // this through its null checks.
            List<ESDRecordCustomerAccountEnquiryOrderSale> orderSales = null; ESDRecordCustomerAccountEnquiryOrderSale orderSale = null; List<ESDRecordCustomerAccountEnquiryOrderSaleLine> orderSalesLines = null; ESDRecordCustomerAccountEnquiryOrderSaleLine orderSalesLine = null;
            List<ESDRecordCustomerAccountEnquiryBackOrder> backOrders = null; ESDRecordCustomerAccountEnquiryBackOrder backOrder = null; List<ESDRecordCustomerAccountEnquiryBackOrderLine> backOrderLines = null; ESDRecordCustomerAccountEnquiryBackOrderLine backOrderLine = null;
            List<ESDRecordCustomerAccountEnquiryPayment> payments = null; ESDRecordCustomerAccountEnquiryPayment payment = null; List<ESDRecordCustomerAccountEnquiryPaymentLine> paymentLines = null; ESDRecordCustomerAccountEnquiryPaymentLine paymentLine = null;
            List<ESDRecordCustomerAccountEnquiryCredit> credits = null; ESDRecordCustomerAccountEnquiryCredit credit = null; List<ESDRecordCustomerAccountEnquiryCreditLine> creditLines = null; ESDRecordCustomerAccountEnquiryCreditLine creditLine = null;
            List<ESDRecordCustomerAccountEnquiryQuote> quotes = null; ESDRecordCustomerAccountEnquiryQuote quote = null; List<ESDRecordCustomerAccountEnquiryQuoteLine> quoteLines = null; ESDRecordCustomerAccountEnquiryQuoteLine quoteLine = null;
            
            // Wrap everything in a big try catch to catch any unexpected errors
            try
            {
                // Here specify the parents for which a detailed object will be required
                if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE)
                {
                    // Fetches the invoice header through the shared header query using dataExport,
                    // passing the URL-encoded record ID; for example, a key of A 1 is passed as
                    // A+1. The zeros and the other literal arguments are the same for every record
                    // type.
                    ESDocumentCustomerAccountEnquiry invoiceRecordsDoc = getCustomerAccountEnquiryRecords(adaptor, dataExport, keyCustomerAccountID, recordType, 0, 0, 0, 0, "false", "", HttpUtility.UrlEncode(keyRecordID), "");

                    // Check if we got a bad parent record from the parent query
                    if (invoiceRecordsDoc.resultStatus != WebResultConstants.RESULT_SUCCESS ||
                        invoiceRecordsDoc.invoiceRecords.Length < 1) { return invoiceRecordsDoc; }

                    // Setup the Data Source CSV connection object.
                    AdaptorDataSourceCSV dataSourceCSVConfigs = (AdaptorDataSourceCSV)dataLinesExport.adaptorDataSource;
                    // Reached only when the header query succeeded with at least one invoice;
                    // otherwise its document, with its own status and message, went back to the
                    // caller instead of localESDocument. The cast just above throws
                    // InvalidCastException if the lines export is not backed by a CSV data source,
                    // and the outer catch turns that into a configuration error.
                    invoices = new List<ESDRecordCustomerAccountEnquiryInvoice>(); invoiceLines = new List<ESDRecordCustomerAccountEnquiryInvoiceLine>();
                    // Only the first returned invoice becomes the parent; any further records from
                    // the header query are ignored, so a successful result carries one invoice.
                    invoice = invoiceRecordsDoc.invoiceRecords[0];
                    invoices.Add(invoice);


                    // The folder is taken from the lines export's CSV data source settings, not
                    // from dataExport, so the header and the lines can be configured separately.
                    if (Directory.Exists(dataSourceCSVConfigs.folderLocation))
                    {
                        // Loop through each file that has been found
                        foreach (string currentFile in Directory.GetFiles(dataSourceCSVConfigs.folderLocation, dataLinesExport.sourceFileLocation))
                        {
                            // sourceFileLocation is the search pattern given to
                            // Directory.GetFiles. A wildcard such as *.csv therefore makes every
                            // matching file in the top level of the folder contribute lines,
                            // visited in the order GetFiles returns them.
                            string[] rowHeaders;
                            DataTable table;
                            string lastError;

                            // Parse the rows read from the source
                            if (UtilsDataParserTextFile.tryParseTextFile(currentFile, replaceControlChars(dataSourceCSVConfigs.dataRowDelimiter), replaceControlChars(dataSourceCSVConfigs.dataFieldDelimiter), replaceControlChars(dataSourceCSVConfigs.dataFieldEnclosingCharacter), replaceControlChars(dataSourceCSVConfigs.dataFieldEscapingCharacter), true, new string[] { }, out rowHeaders, out table, out lastError))
                            {
                                // Reached only when tryParseTextFile succeeded, with the row,
                                // field, enclosing and escaping settings each passed through
                                // replaceControlChars first. getDataColumns turns the parsed
                                // header names into the lookup used for every field read below.
                                fieldCheckerMap = getDataColumns(rowHeaders);
                                // This inner try covers only row iteration and this file's
                                // bookkeeping. Exceptions from parsing or from getDataColumns fall
                                // through to the outer catch instead, with a different status.
                                try
                                {
                                    // Loop through all of the rows parsed from the CSV file
                                    foreach (DataRow dataRow in table.Rows)
                                    {
                                        // Check that the keyInvoiceID is present
                                        if (doesDataRowContainsFieldData("keyInvoiceID", dataLinesExport, fieldCheckerMap, dataRow))
                                        {
                                            // The column index is looked up by the trimmed,
                                            // upper-cased source column mapped to keyInvoiceID; a
                                            // name absent from fieldCheckerMap makes the
                                            // Dictionary indexer throw KeyNotFoundException, which
                                            // is caught below. The comparison that follows is
                                            // exact and case-sensitive against the raw, not
                                            // URL-encoded, keyRecordID. Rows with INV1, INV2, INV1
                                            // and a keyRecordID of INV1 yield two lines.
                                            string keyInvoiceIDFromData = dataRow[fieldCheckerMap[dataLinesExport.getDataMappingSourceField("keyInvoiceID").Trim().ToUpper()]].ToString();
                                            // Only return the Invoice Lines for the specifically requested invoice
                                            if (keyInvoiceIDFromData == keyRecordID)
                                            {
                                                // A fresh line object for each matching row. Each
                                                // field copy below reads one mapped column by its
                                                // standard field name through dataLinesExport.
                                                invoiceLine = new ESDRecordCustomerAccountEnquiryInvoiceLine();
                                                // The last argument is the fallback given to
                                                // getDataSourceFieldString; every string field in
                                                // this method passes an empty string.
                                                invoiceLine.keyInvoiceLineID = getDataSourceFieldString("keyInvoiceLineID", dataLinesExport, fieldCheckerMap, dataRow, "");
                                                invoiceLine.description = getDataSourceFieldString("description", dataLinesExport, fieldCheckerMap, dataRow, "");
                                                invoiceLine.currencyCode = getDataSourceFieldString("currencyCode", dataLinesExport, fieldCheckerMap, dataRow, "");
                                                invoiceLine.lineItemCode = getDataSourceFieldString("lineItemCode", dataLinesExport, fieldCheckerMap, dataRow, "");
                                                invoiceLine.lineItemID = getDataSourceFieldString("lineItemID", dataLinesExport, fieldCheckerMap, dataRow, "");
                                                invoiceLine.lineType = getDataSourceFieldString("lineType", dataLinesExport, fieldCheckerMap, dataRow, "");
                                                invoiceLine.locationCode = getDataSourceFieldString("locationCode", dataLinesExport, fieldCheckerMap, dataRow, "");
                                                invoiceLine.keyLocationID = getDataSourceFieldString("keyLocationID", dataLinesExport, fieldCheckerMap, dataRow, "");
                                                // Decimal fields pass 0.0M for both trailing
                                                // arguments of getDataSourceFieldDecimal, so
                                                // whichever of them applies, the fallback is zero.
                                                invoiceLine.quantityBackordered = getDataSourceFieldDecimal("quantityBackordered", dataLinesExport, fieldCheckerMap, dataRow, 0.0M, 0.0M);
                                                invoiceLine.quantityDelivered = getDataSourceFieldDecimal("quantityDelivered", dataLinesExport, fieldCheckerMap, dataRow, 0.0M, 0.0M);
                                                invoiceLine.quantityOrdered = getDataSourceFieldDecimal("quantityOrdered", dataLinesExport, fieldCheckerMap, dataRow, 0.0M, 0.0M);
                                                invoiceLine.taxCode = getDataSourceFieldString("taxCode", dataLinesExport, fieldCheckerMap, dataRow, "");
                                                invoiceLine.totalPriceExTax = getDataSourceFieldDecimal("totalPriceExTax", dataLinesExport, fieldCheckerMap, dataRow, 0.0M, 0.0M);
                                                invoiceLine.totalPriceIncTax = getDataSourceFieldDecimal("totalPriceIncTax", dataLinesExport, fieldCheckerMap, dataRow, 0.0M, 0.0M);
                                                invoiceLine.totalPriceTax = getDataSourceFieldDecimal("totalPriceTax", dataLinesExport, fieldCheckerMap, dataRow, 0.0M, 0.0M);
                                                invoiceLine.unit = getDataSourceFieldString("unit", dataLinesExport, fieldCheckerMap, dataRow, "");
                                                invoiceLine.priceExTax = getDataSourceFieldDecimal("priceExTax", dataLinesExport, fieldCheckerMap, dataRow, 0.0M, 0.0M);
                                                invoiceLine.priceIncTax = getDataSourceFieldDecimal("priceIncTax", dataLinesExport, fieldCheckerMap, dataRow, 0.0M, 0.0M);
                                                invoiceLine.priceTax = getDataSourceFieldDecimal("priceTax", dataLinesExport, fieldCheckerMap, dataRow, 0.0M, 0.0M);
                                                invoiceLine.language = getDataSourceFieldString("language", dataLinesExport, fieldCheckerMap, dataRow, "");
                                                invoiceLine.referenceLineCode = getDataSourceFieldString("referenceLineCode", dataLinesExport, fieldCheckerMap, dataRow, "");
                                                invoiceLine.referenceLineItemCode = getDataSourceFieldString("referenceLineItemCode", dataLinesExport, fieldCheckerMap, dataRow, "");
                                                // Lines accumulate across all matching files because
                                                // the list was created before the file loop, not per
                                                // file.
                                                invoiceLines.Add(invoiceLine);
                                            }
                                        }
                                    }
                                    
                                    // Records the columns mapped in the lines export under
                                    // dataFields. It is rewritten with the same value for each
                                    // file processed.
                                    configs["dataFields"] = generateColumnList(dataLinesExport.exportFieldMap);
                                    // Marks this file as fully processed. A later file that fails
                                    // to parse or iterate resets it to false.
                                    success = true;
                                    // Per-file message naming the file. It is overwritten by the
                                    // closing message when the whole call succeeds, or by a later
                                    // failure message otherwise.
                                    localESDocument.message = setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 1, currentFile, DATA_SOURCE_INTERNAL_NAME);
                                }
                                catch (Exception dataIterationError)
                                {
                                    // Any exception while reading rows, such as a missing column
                                    // index, is reported with its message text and a data-source
                                    // processing status.
                                    localESDocument.message = setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 4, dataIterationError.Message, DATA_SOURCE_INTERNAL_NAME);
                                    localESDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                    success = false;
                                    // Stops processing further files. Lines gathered so far are
                                    // still attached to the header after the loop, but with
                                    // success false that header is not returned.
                                    break;
                                }
                            }
                            else
                            {
                                // A file the parser rejects ends the whole scan, even if earlier
                                // files already produced lines; the message names the file path.
                                localESDocument.message = setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 4, "Could not parse the CSV file that was located at: " + currentFile + " aborted processing any more files.", DATA_SOURCE_INTERNAL_NAME);
                                localESDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                success = false;
                                break;

                            }



                        }

                        // Runs whether the loop finished or broke, so the invoice gets every line
                        // gathered up to that point. If no file matched the pattern, it becomes an
                        // empty array.
                        invoice.lines = invoiceLines.ToArray();

                    }
                    else
                    {
                        // A missing lines folder is treated as a connector configuration error. No
                        // files are read, and the fetched invoice is not returned.
                        localESDocument.message = setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 2, "The CSV folder directory could not be found, directory: " + dataExport.sourceFileLocation, DATA_SOURCE_INTERNAL_NAME);
                        localESDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                        success = false;
                    }
                }
                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_ORDER_SALE)
                {
                    // Same header lookup as for invoices, selected by the
                    // RECORD_LINE_TYPE_ORDER_SALE constant. The result assembly at the end tests
                    // the same constant, so the two checks must stay in step.
                    ESDocumentCustomerAccountEnquiry orderSaleRecordsDoc = getCustomerAccountEnquiryRecords(adaptor, dataExport, keyCustomerAccountID, recordType, 0, 0, 0, 0, "false", "", HttpUtility.UrlEncode(keyRecordID), "");

                    // Check if we got a bad parent record from the parent query
                    if (orderSaleRecordsDoc.resultStatus != WebResultConstants.RESULT_SUCCESS ||
                        orderSaleRecordsDoc.orderSaleRecords.Length < 1) { return orderSaleRecordsDoc; }

                    // Setup the Data Source CSV connection object.
                    AdaptorDataSourceCSV dataSourceCSVConfigs = (AdaptorDataSourceCSV)dataLinesExport.adaptorDataSource;
                    // Past the early return, orderSaleRecords held at least one record, and only
                    // the first becomes the parent.
                    orderSales = new List<ESDRecordCustomerAccountEnquiryOrderSale>(); orderSalesLines = new List<ESDRecordCustomerAccountEnquiryOrderSaleLine>();
                    orderSale = orderSaleRecordsDoc.orderSaleRecords[0];
                    orderSales.Add(orderSale);

                    // Order sale lines come from the folder and file pattern configured on
                    // dataLinesExport, exactly as invoice lines do.
                    if (Directory.Exists(dataSourceCSVConfigs.folderLocation))
                    {
                        // Loop through each file that has been found
                        foreach (string currentFile in Directory.GetFiles(dataSourceCSVConfigs.folderLocation, dataLinesExport.sourceFileLocation))
                        {
                            string[] rowHeaders;
                            DataTable table;
                            string lastError;

                            // Parse the rows read from the source
                            if (UtilsDataParserTextFile.tryParseTextFile(currentFile, replaceControlChars(dataSourceCSVConfigs.dataRowDelimiter), replaceControlChars(dataSourceCSVConfigs.dataFieldDelimiter), replaceControlChars(dataSourceCSVConfigs.dataFieldEnclosingCharacter), replaceControlChars(dataSourceCSVConfigs.dataFieldEscapingCharacter), true, new string[] { }, out rowHeaders, out table, out lastError))
                            {
                                // Column positions come from this file's header row only, so files
                                // with differently ordered columns are still read by name.
                                fieldCheckerMap = getDataColumns(rowHeaders);
                                try
                                {
                                    // Loop through all of the rows parsed from the CSV file
                                    foreach (DataRow dataRow in table.Rows)
                                    {
                                        // Check that the keyOrderSaleID is present
                                        if (doesDataRowContainsFieldData("keyOrderSaleID", dataLinesExport, fieldCheckerMap, dataRow))
                                        {
                                            // The row key is read for every row that passes the
                                            // presence check. Only rows whose value equals
                                            // keyRecordID exactly are turned into lines; the rest
                                            // are skipped.
                                            string keyOrderSaleIDFromData = dataRow[fieldCheckerMap[dataLinesExport.getDataMappingSourceField("keyOrderSaleID").Trim().ToUpper()]].ToString();
                                            // Only return the Order Sale Lines for the specifically requested order sale
                                            if (keyOrderSaleIDFromData == keyRecordID)
                                            {
                                                // Order sale lines carry the same field set as
                                                // invoice lines, each read through the mapping of
                                                // dataLinesExport.
                                                orderSalesLine = new ESDRecordCustomerAccountEnquiryOrderSaleLine();
                                                orderSalesLine.keyOrderSaleLineID = getDataSourceFieldString("keyOrderSaleLineID", dataLinesExport, fieldCheckerMap, dataRow, "");
                                                orderSalesLine.description = getDataSourceFieldString("description", dataLinesExport, fieldCheckerMap, dataRow, "");
                                                orderSalesLine.currencyCode = getDataSourceFieldString("currencyCode", dataLinesExport, fieldCheckerMap, dataRow, "");
                                                orderSalesLine.lineItemCode = getDataSourceFieldString("lineItemCode", dataLinesExport, fieldCheckerMap, dataRow, "");
                                                orderSalesLine.lineItemID = getDataSourceFieldString("lineItemID", dataLinesExport, fieldCheckerMap, dataRow, "");
                                                orderSalesLine.lineType = getDataSourceFieldString("lineType", dataLinesExport, fieldCheckerMap, dataRow, "");
                                                orderSalesLine.locationCode = getDataSourceFieldString("locationCode", dataLinesExport, fieldCheckerMap, dataRow, "");
                                                orderSalesLine.keyLocationID = getDataSourceFieldString("keyLocationID", dataLinesExport, fieldCheckerMap, dataRow, "");
                                                // The three quantity fields use the same zero
                                                // fallbacks as the price fields.
                                                orderSalesLine.quantityBackordered = getDataSourceFieldDecimal("quantityBackordered", dataLinesExport, fieldCheckerMap, dataRow, 0.0M, 0.0M);
                                                orderSalesLine.quantityDelivered = getDataSourceFieldDecimal("quantityDelivered", dataLinesExport, fieldCheckerMap, dataRow, 0.0M, 0.0M);
                                                orderSalesLine.quantityOrdered = getDataSourceFieldDecimal("quantityOrdered", dataLinesExport, fieldCheckerMap, dataRow, 0.0M, 0.0M);
                                                orderSalesLine.taxCode = getDataSourceFieldString("taxCode", dataLinesExport, fieldCheckerMap, dataRow, "");
                                                orderSalesLine.totalPriceExTax = getDataSourceFieldDecimal("totalPriceExTax", dataLinesExport, fieldCheckerMap, dataRow, 0.0M, 0.0M);
                                                orderSalesLine.totalPriceIncTax = getDataSourceFieldDecimal("totalPriceIncTax", dataLinesExport, fieldCheckerMap, dataRow, 0.0M, 0.0M);
                                                orderSalesLine.totalPriceTax = getDataSourceFieldDecimal("totalPriceTax", dataLinesExport, fieldCheckerMap, dataRow, 0.0M, 0.0M);
                                                orderSalesLine.unit = getDataSourceFieldString("unit", dataLinesExport, fieldCheckerMap, dataRow, "");
                                                orderSalesLine.priceExTax = getDataSourceFieldDecimal("priceExTax", dataLinesExport, fieldCheckerMap, dataRow, 0.0M, 0.0M);
                                                orderSalesLine.priceIncTax = getDataSourceFieldDecimal("priceIncTax", dataLinesExport, fieldCheckerMap, dataRow, 0.0M, 0.0M);
                                                orderSalesLine.priceTax = getDataSourceFieldDecimal("priceTax", dataLinesExport, fieldCheckerMap, dataRow, 0.0M, 0.0M);
                                                orderSalesLine.language = getDataSourceFieldString("language", dataLinesExport, fieldCheckerMap, dataRow, "");
                                                orderSalesLine.referenceLineCode = getDataSourceFieldString("referenceLineCode", dataLinesExport, fieldCheckerMap, dataRow, "");
                                                orderSalesLine.referenceLineItemCode = getDataSourceFieldString("referenceLineItemCode", dataLinesExport, fieldCheckerMap, dataRow, "");
                                                // Lines are added in file order, then in row order
                                                // within each file.
                                                orderSalesLines.Add(orderSalesLine);
                                            }
                                        }
                                    }

                                    // dataFields lists the columns mapped in the lines export.
                                    configs["dataFields"] = generateColumnList(dataLinesExport.exportFieldMap);
                                    success = true;
                                    // Overwritten by the closing message when the whole call
                                    // succeeds.
                                    localESDocument.message = setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 1, currentFile, DATA_SOURCE_INTERNAL_NAME);
                                }
                                catch (Exception dataIterationError)
                                {
                                    // Row-level failure: the status becomes a data-source
                                    // processing error and the file loop stops.
                                    localESDocument.message = setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 4, dataIterationError.Message, DATA_SOURCE_INTERNAL_NAME);
                                    localESDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                    success = false;
                                    break;
                                }
                            }
                            else
                            {
                                // A parse failure on any matched file stops the scan, even when
                                // earlier files already yielded lines.
                                localESDocument.message = setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 4, "Could not parse the CSV file that was located at: " + currentFile + " aborted processing any more files.", DATA_SOURCE_INTERNAL_NAME);
                                localESDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                success = false;
                                break;

                            }



                        }

                        // Lines are attached to the parent object from the header query before
                        // success is checked at the end.
                        orderSale.lines = orderSalesLines.ToArray();

                    }
                    else
                    {
                        // A missing folder sets the configuration error status and leaves success
                        // false, so the fetched order sale is dropped from the result.
                        localESDocument.message = setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 2, "The CSV folder directory could not be found, directory: " + dataExport.sourceFileLocation, DATA_SOURCE_INTERNAL_NAME);
                        localESDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                        success = false;
                    }
                }
                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_BACKORDER)
                {
                    // Back order header lookup, with the requested ID URL-encoded for the header
                    // query as in the other branches.
                    ESDocumentCustomerAccountEnquiry backOrderRecordsDoc = getCustomerAccountEnquiryRecords(adaptor, dataExport, keyCustomerAccountID, recordType, 0, 0, 0, 0, "false", "", HttpUtility.UrlEncode(keyRecordID), "");

                    // Check if we got a bad parent record from the parent query
                    if (backOrderRecordsDoc.resultStatus != WebResultConstants.RESULT_SUCCESS ||
                        backOrderRecordsDoc.backOrderRecords.Length < 1) { return backOrderRecordsDoc; }

                    // Setup the Data Source CSV connection object.
                    AdaptorDataSourceCSV dataSourceCSVConfigs = (AdaptorDataSourceCSV)dataLinesExport.adaptorDataSource;
                    // Fresh lists for this call; nothing is shared with the other record types.
                    backOrders = new List<ESDRecordCustomerAccountEnquiryBackOrder>(); backOrderLines = new List<ESDRecordCustomerAccountEnquiryBackOrderLine>();
                    backOrder = backOrderRecordsDoc.backOrderRecords[0];
                    backOrders.Add(backOrder);


                    // Directory.Exists also returns false for a null or empty folder setting, so
                    // those cases take the same configuration error path as a missing folder.
                    if (Directory.Exists(dataSourceCSVConfigs.folderLocation))
                    {
                        // Loop through each file that has been found
                        foreach (string currentFile in Directory.GetFiles(dataSourceCSVConfigs.folderLocation, dataLinesExport.sourceFileLocation))
                        {
                            string[] rowHeaders;
                            DataTable table;
                            string lastError;

                            // Parse the rows read from the source
                            if (UtilsDataParserTextFile.tryParseTextFile(currentFile, replaceControlChars(dataSourceCSVConfigs.dataRowDelimiter), replaceControlChars(dataSourceCSVConfigs.dataFieldDelimiter), replaceControlChars(dataSourceCSVConfigs.dataFieldEnclosingCharacter), replaceControlChars(dataSourceCSVConfigs.dataFieldEscapingCharacter), true, new string[] { }, out rowHeaders, out table, out lastError))
                            {
                                // getDataColumns runs once per parsed file, before any of its rows
                                // are read.
                                fieldCheckerMap = getDataColumns(rowHeaders);
                                try
                                {
                                    // Loop through all of the rows parsed from the CSV file
                                    foreach (DataRow dataRow in table.Rows)
                                    {
                                        // Check that the keyBackOrderiID is present
                                        if (doesDataRowContainsFieldData("keyBackOrderID", dataLinesExport, fieldCheckerMap, dataRow))
                                        {
                                            // Reads this row's keyBackOrderID by the mapped
                                            // column's upper-cased name. A null cell comes back as
                                            // DBNull, whose ToString gives an empty string rather
                                            // than throwing.
                                            string keyBackOrderIDFromData = dataRow[fieldCheckerMap[dataLinesExport.getDataMappingSourceField("keyBackOrderID").Trim().ToUpper()]].ToString();
                                            // Only return the Back Order Lines for the specifically requested back order
                                            if (keyBackOrderIDFromData == keyRecordID)
                                            {
                                                // Back order lines carry the invoice line field set
                                                // plus quantityAvailable.
                                                backOrderLine = new ESDRecordCustomerAccountEnquiryBackOrderLine();
                                                backOrderLine.keyBackOrderLineID = getDataSourceFieldString("keyBackOrderLineID", dataLinesExport, fieldCheckerMap, dataRow, "");
                                                backOrderLine.description = getDataSourceFieldString("description", dataLinesExport, fieldCheckerMap, dataRow, "");
                                                backOrderLine.currencyCode = getDataSourceFieldString("currencyCode", dataLinesExport, fieldCheckerMap, dataRow, "");
                                                backOrderLine.lineItemCode = getDataSourceFieldString("lineItemCode", dataLinesExport, fieldCheckerMap, dataRow, "");
                                                backOrderLine.lineItemID = getDataSourceFieldString("lineItemID", dataLinesExport, fieldCheckerMap, dataRow, "");
                                                backOrderLine.lineType = getDataSourceFieldString("lineType", dataLinesExport, fieldCheckerMap, dataRow, "");
                                                backOrderLine.locationCode = getDataSourceFieldString("locationCode", dataLinesExport, fieldCheckerMap, dataRow, "");
                                                backOrderLine.keyLocationID = getDataSourceFieldString("keyLocationID", dataLinesExport, fieldCheckerMap, dataRow, "");
                                                backOrderLine.quantityBackordered = getDataSourceFieldDecimal("quantityBackordered", dataLinesExport, fieldCheckerMap, dataRow, 0.0M, 0.0M);
                                                backOrderLine.quantityDelivered = getDataSourceFieldDecimal("quantityDelivered", dataLinesExport, fieldCheckerMap, dataRow, 0.0M, 0.0M);
                                                backOrderLine.quantityOrdered = getDataSourceFieldDecimal("quantityOrdered", dataLinesExport, fieldCheckerMap, dataRow, 0.0M, 0.0M);
                                                // quantityAvailable is read only for back order
                                                // lines, with zero fallbacks like the other
                                                // quantities.
                                                backOrderLine.quantityAvailable = getDataSourceFieldDecimal("quantityAvailable", dataLinesExport, fieldCheckerMap, dataRow, 0.0M, 0.0M);
                                                backOrderLine.taxCode = getDataSourceFieldString("taxCode", dataLinesExport, fieldCheckerMap, dataRow, "");
                                                backOrderLine.totalPriceExTax = getDataSourceFieldDecimal("totalPriceExTax", dataLinesExport, fieldCheckerMap, dataRow, 0.0M, 0.0M);
                                                backOrderLine.totalPriceIncTax = getDataSourceFieldDecimal("totalPriceIncTax", dataLinesExport, fieldCheckerMap, dataRow, 0.0M, 0.0M);
                                                backOrderLine.totalPriceTax = getDataSourceFieldDecimal("totalPriceTax", dataLinesExport, fieldCheckerMap, dataRow, 0.0M, 0.0M);
                                                backOrderLine.unit = getDataSourceFieldString("unit", dataLinesExport, fieldCheckerMap, dataRow, "");
                                                backOrderLine.priceExTax = getDataSourceFieldDecimal("priceExTax", dataLinesExport, fieldCheckerMap, dataRow, 0.0M, 0.0M);
                                                backOrderLine.priceIncTax = getDataSourceFieldDecimal("priceIncTax", dataLinesExport, fieldCheckerMap, dataRow, 0.0M, 0.0M);
                                                backOrderLine.priceTax = getDataSourceFieldDecimal("priceTax", dataLinesExport, fieldCheckerMap, dataRow, 0.0M, 0.0M);
                                                backOrderLine.language = getDataSourceFieldString("language", dataLinesExport, fieldCheckerMap, dataRow, "");
                                                backOrderLine.referenceLineCode = getDataSourceFieldString("referenceLineCode", dataLinesExport, fieldCheckerMap, dataRow, "");
                                                backOrderLine.referenceLineItemCode = getDataSourceFieldString("referenceLineItemCode", dataLinesExport, fieldCheckerMap, dataRow, "");
                                                // Collected into the single back order's line list.
                                                backOrderLines.Add(backOrderLine);
                                            }
                                        }
                                    }

                                    configs["dataFields"] = generateColumnList(dataLinesExport.exportFieldMap);
                                    success = true;
                                    localESDocument.message = setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 1, currentFile, DATA_SOURCE_INTERNAL_NAME);
                                }
                                catch (Exception dataIterationError)
                                {
                                    // The exception text goes into the message, and the break
                                    // skips any remaining files.
                                    localESDocument.message = setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 4, dataIterationError.Message, DATA_SOURCE_INTERNAL_NAME);
                                    localESDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                    success = false;
                                    break;
                                }
                            }
                            else
                            {
                                // An unparseable file aborts the remaining files, as the message
                                // text states.
                                localESDocument.message = setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 4, "Could not parse the CSV file that was located at: " + currentFile + " aborted processing any more files.", DATA_SOURCE_INTERNAL_NAME);
                                localESDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                success = false;
                                break;

                            }



                        }

                        // Assigned whether the loop completed or broke early.
                        backOrder.lines = backOrderLines.ToArray();

                    }
                    else
                    {
                        // A missing folder is a configuration error; the back order header is not
                        // returned.
                        localESDocument.message = setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 2, "The CSV folder directory could not be found, directory: " + dataExport.sourceFileLocation, DATA_SOURCE_INTERNAL_NAME);
                        localESDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                        success = false;
                    }
                }
                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_CREDIT)
                {
                    // Credit header lookup. A failed or empty header query is returned to the
                    // caller unchanged.
                    ESDocumentCustomerAccountEnquiry creditRecordsDoc = getCustomerAccountEnquiryRecords(adaptor, dataExport, keyCustomerAccountID, recordType, 0, 0, 0, 0, "false", "", HttpUtility.UrlEncode(keyRecordID), "");

                    // Check if we got a bad parent record from the parent query
                    if (creditRecordsDoc.resultStatus != WebResultConstants.RESULT_SUCCESS ||
                        creditRecordsDoc.creditRecords.Length < 1) { return creditRecordsDoc; }

                    // Setup the Data Source CSV connection object.
                    AdaptorDataSourceCSV dataSourceCSVConfigs = (AdaptorDataSourceCSV)dataLinesExport.adaptorDataSource;
                    // Only the first credit record from the header query becomes the parent.
                    credits = new List<ESDRecordCustomerAccountEnquiryCredit>(); creditLines = new List<ESDRecordCustomerAccountEnquiryCreditLine>();
                    credit = creditRecordsDoc.creditRecords[0];
                    credits.Add(credit);


                    // Credits read their lines from the lines export's CSV folder.
                    if (Directory.Exists(dataSourceCSVConfigs.folderLocation))
                    {
                        // Loop through each file that has been found
                        foreach (string currentFile in Directory.GetFiles(dataSourceCSVConfigs.folderLocation, dataLinesExport.sourceFileLocation))
                        {
                            string[] rowHeaders;
                            DataTable table;
                            string lastError;

                            // Parse the rows read from the source
                            if (UtilsDataParserTextFile.tryParseTextFile(currentFile, replaceControlChars(dataSourceCSVConfigs.dataRowDelimiter), replaceControlChars(dataSourceCSVConfigs.dataFieldDelimiter), replaceControlChars(dataSourceCSVConfigs.dataFieldEnclosingCharacter), replaceControlChars(dataSourceCSVConfigs.dataFieldEscapingCharacter), true, new string[] { }, out rowHeaders, out table, out lastError))
                            {
                                // Builds the column name to index lookup for this file.
                                fieldCheckerMap = getDataColumns(rowHeaders);
                                try
                                {
                                    // Loop through all of the rows parsed from the CSV file
                                    foreach (DataRow dataRow in table.Rows)
                                    {
                                        // Check that the keyCreditiID is present
                                        if (doesDataRowContainsFieldData("keyCreditID", dataLinesExport, fieldCheckerMap, dataRow))
                                        {
                                            // Credit lines are matched through the mapped
                                            // keyCreditID column, using an exact string comparison
                                            // with keyRecordID.
                                            string keyCreditIDFromData = dataRow[fieldCheckerMap[dataLinesExport.getDataMappingSourceField("keyCreditID").Trim().ToUpper()]].ToString();
                                            // Only return the Credit Lines for the specifically requested credit
                                            if (keyCreditIDFromData == keyRecordID)
                                            {
                                                // Credit lines have a smaller field set than invoice
                                                // lines: a single quantity, and no location or
                                                // reference-line fields.
                                                creditLine = new ESDRecordCustomerAccountEnquiryCreditLine();
                                                creditLine.keyCreditLineID = getDataSourceFieldString("keyCreditLineID", dataLinesExport, fieldCheckerMap, dataRow, "");
                                                creditLine.description = getDataSourceFieldString("description", dataLinesExport, fieldCheckerMap, dataRow, "");
                                                creditLine.currencyCode = getDataSourceFieldString("currencyCode", dataLinesExport, fieldCheckerMap, dataRow, "");
                                                creditLine.lineItemCode = getDataSourceFieldString("lineItemCode", dataLinesExport, fieldCheckerMap, dataRow, "");
                                                creditLine.lineItemID = getDataSourceFieldString("lineItemID", dataLinesExport, fieldCheckerMap, dataRow, "");
                                                creditLine.lineType = getDataSourceFieldString("lineType", dataLinesExport, fieldCheckerMap, dataRow, "");
                                                // One quantity column instead of the ordered,
                                                // delivered and backordered trio, with zero
                                                // fallbacks.
                                                creditLine.quantity = getDataSourceFieldDecimal("quantity", dataLinesExport, fieldCheckerMap, dataRow, 0.0M, 0.0M);
                                                creditLine.taxCode = getDataSourceFieldString("taxCode", dataLinesExport, fieldCheckerMap, dataRow, "");
                                                creditLine.totalPriceExTax = getDataSourceFieldDecimal("totalPriceExTax", dataLinesExport, fieldCheckerMap, dataRow, 0.0M, 0.0M);
                                                creditLine.totalPriceIncTax = getDataSourceFieldDecimal("totalPriceIncTax", dataLinesExport, fieldCheckerMap, dataRow, 0.0M, 0.0M);
                                                creditLine.totalPriceTax = getDataSourceFieldDecimal("totalPriceTax", dataLinesExport, fieldCheckerMap, dataRow, 0.0M, 0.0M);
                                                creditLine.unit = getDataSourceFieldString("unit", dataLinesExport, fieldCheckerMap, dataRow, "");
                                                creditLine.priceExTax = getDataSourceFieldDecimal("priceExTax", dataLinesExport, fieldCheckerMap, dataRow, 0.0M, 0.0M);
                                                creditLine.priceIncTax = getDataSourceFieldDecimal("priceIncTax", dataLinesExport, fieldCheckerMap, dataRow, 0.0M, 0.0M);
                                                creditLine.priceTax = getDataSourceFieldDecimal("priceTax", dataLinesExport, fieldCheckerMap, dataRow, 0.0M, 0.0M);
                                                creditLine.language = getDataSourceFieldString("language", dataLinesExport, fieldCheckerMap, dataRow, "");
                                                // Added to the list that is later attached to the
                                                // credit header.
                                                creditLines.Add(creditLine);
                                            }
                                        }
                                    }

                                    configs["dataFields"] = generateColumnList(dataLinesExport.exportFieldMap);
                                    success = true;
                                    localESDocument.message = setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 1, currentFile, DATA_SOURCE_INTERNAL_NAME);
                                }
                                catch (Exception dataIterationError)
                                {
                                    // A row iteration failure is reported as a data-source
                                    // processing error.
                                    localESDocument.message = setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 4, dataIterationError.Message, DATA_SOURCE_INTERNAL_NAME);
                                    localESDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                    success = false;
                                    break;
                                }
                            }
                            else
                            {
                                // A parser failure on a credit lines file stops the scan.
                                localESDocument.message = setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 4, "Could not parse the CSV file that was located at: " + currentFile + " aborted processing any more files.", DATA_SOURCE_INTERNAL_NAME);
                                localESDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                success = false;
                                break;

                            }



                        }

                        // Becomes an empty array when no row matched or no file was found.
                        credit.lines = creditLines.ToArray();

                    }
                    else
                    {
                        // A missing lines folder for credits is a configuration error.
                        localESDocument.message = setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 2, "The CSV folder directory could not be found, directory: " + dataExport.sourceFileLocation, DATA_SOURCE_INTERNAL_NAME);
                        localESDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                        success = false;
                    }
                }
                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_PAYMENT)
                {
                    // Payment header lookup through the shared header query.
                    ESDocumentCustomerAccountEnquiry paymentRecordsDoc = getCustomerAccountEnquiryRecords(adaptor, dataExport, keyCustomerAccountID, recordType, 0, 0, 0, 0, "false", "", HttpUtility.UrlEncode(keyRecordID), "");

                    // Check if we got a bad parent record from the parent query
                    if (paymentRecordsDoc.resultStatus != WebResultConstants.RESULT_SUCCESS ||
                        paymentRecordsDoc.paymentRecords.Length < 1) { return paymentRecordsDoc; }

                    // Setup the Data Source CSV connection object.
                    AdaptorDataSourceCSV dataSourceCSVConfigs = (AdaptorDataSourceCSV)dataLinesExport.adaptorDataSource;
                    // Payment lists; payments ends up holding only the first header returned.
                    payments = new List<ESDRecordCustomerAccountEnquiryPayment>(); paymentLines = new List<ESDRecordCustomerAccountEnquiryPaymentLine>();
                    payment = paymentRecordsDoc.paymentRecords[0];
                    payments.Add(payment);


                    // Checks that the folder for the payment lines source exists.
                    if (Directory.Exists(dataSourceCSVConfigs.folderLocation))
                    {
                        // Loop through each file that has been found
                        foreach (string currentFile in Directory.GetFiles(dataSourceCSVConfigs.folderLocation, dataLinesExport.sourceFileLocation))
                        {
                            string[] rowHeaders;
                            DataTable table;
                            string lastError;

                            // Parse the rows read from the source
                            if (UtilsDataParserTextFile.tryParseTextFile(currentFile, replaceControlChars(dataSourceCSVConfigs.dataRowDelimiter), replaceControlChars(dataSourceCSVConfigs.dataFieldDelimiter), replaceControlChars(dataSourceCSVConfigs.dataFieldEnclosingCharacter), replaceControlChars(dataSourceCSVConfigs.dataFieldEscapingCharacter), true, new string[] { }, out rowHeaders, out table, out lastError))
                            {
                                // Builds the column map for this payment lines file.
                                fieldCheckerMap = getDataColumns(rowHeaders);
                                try
                                {
                                    // Loop through all of the rows parsed from the CSV file
                                    foreach (DataRow dataRow in table.Rows)
                                    {
                                        // Check that the keyPaymentiID is present
                                        if (doesDataRowContainsFieldData("keyPaymentID", dataLinesExport, fieldCheckerMap, dataRow))
                                        {
                                            // Payment lines are selected when the mapped
                                            // keyPaymentID column equals keyRecordID exactly.
                                            string keyPaymentIDFromData = dataRow[fieldCheckerMap[dataLinesExport.getDataMappingSourceField("keyPaymentID").Trim().ToUpper()]].ToString();
                                            // Only return the Payment Lines for the specifically requested payment
                                            if (keyPaymentIDFromData == keyRecordID)
                                            {
                                                // Payment lines hold an amount and descriptive codes
                                                // only, with no quantity, tax or price fields.
                                                paymentLine = new ESDRecordCustomerAccountEnquiryPaymentLine();
                                                paymentLine.keyPaymentLineID = getDataSourceFieldString("keyPaymentLineID", dataLinesExport, fieldCheckerMap, dataRow, "");
                                                // amount passes zero for both fallbacks of
                                                // getDataSourceFieldDecimal.
                                                paymentLine.amount = getDataSourceFieldDecimal("amount", dataLinesExport, fieldCheckerMap, dataRow, 0.0M, 0.0M);
                                                paymentLine.description = getDataSourceFieldString("description", dataLinesExport, fieldCheckerMap, dataRow, "");
                                                paymentLine.currencyCode = getDataSourceFieldString("currencyCode", dataLinesExport, fieldCheckerMap, dataRow, "");
                                                paymentLine.lineItemCode = getDataSourceFieldString("lineItemCode", dataLinesExport, fieldCheckerMap, dataRow, "");
                                                paymentLine.lineItemID = getDataSourceFieldString("lineItemID", dataLinesExport, fieldCheckerMap, dataRow, "");
                                                paymentLine.lineType = getDataSourceFieldString("lineType", dataLinesExport, fieldCheckerMap, dataRow, "");
                                                paymentLine.language = getDataSourceFieldString("language", dataLinesExport, fieldCheckerMap, dataRow, "");
                                                // Lines from every matching file end up on the one
                                                // payment.
                                                paymentLines.Add(paymentLine);
                                            }
                                        }
                                    }

                                    configs["dataFields"] = generateColumnList(dataExport.exportFieldMap);
                                    success = true;
                                    // Per-file message, replaced by the closing message when the
                                    // whole call succeeds.
                                    localESDocument.message = setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 1, currentFile, DATA_SOURCE_INTERNAL_NAME);
                                }
                                catch (Exception dataIterationError)
                                {
                                    // A row iteration exception stops the payment file scan.
                                    localESDocument.message = setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 4, dataIterationError.Message, DATA_SOURCE_INTERNAL_NAME);
                                    localESDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                    success = false;
                                    break;
                                }
                            }
                            else
                            {
                                // An unparseable payment lines file ends the scan.
                                localESDocument.message = setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 4, "Could not parse the CSV file that was located at: " + currentFile + " aborted processing any more files.", DATA_SOURCE_INTERNAL_NAME);
                                localESDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                success = false;
                                break;

                            }



                        }

                        // Set on the parent payment however the loop ended.
                        payment.lines = paymentLines.ToArray();

                    }
                    else
                    {
                        // A missing payment lines folder gives a configuration error status.
                        localESDocument.message = setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 2, "The CSV folder directory could not be found, directory: " + dataExport.sourceFileLocation, DATA_SOURCE_INTERNAL_NAME);
                        localESDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                        success = false;
                    }
                }
                // This is a separate if rather than part of the else-if chain above, so it is
                // tested even after an earlier branch has run. It enters only when recordType
                // equals RECORD_TYPE_QUOTE.
                if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_QUOTE)
                {
                    // Quote header lookup with the URL-encoded ID.
                    ESDocumentCustomerAccountEnquiry quoteRecordsDoc = getCustomerAccountEnquiryRecords(adaptor, dataExport, keyCustomerAccountID, recordType, 0, 0, 0, 0, "false", "", HttpUtility.UrlEncode(keyRecordID), "");

                    // Check if we got a bad parent record from the parent query
                    if (quoteRecordsDoc.resultStatus != WebResultConstants.RESULT_SUCCESS ||
                        quoteRecordsDoc.quoteRecords.Length < 1) { return quoteRecordsDoc; }

                    // Setup the Data Source CSV connection object.
                    AdaptorDataSourceCSV dataSourceCSVConfigs = (AdaptorDataSourceCSV)dataLinesExport.adaptorDataSource;
                    // Quote lists are created only after the header query returned at least one
                    // quote.
                    quotes = new List<ESDRecordCustomerAccountEnquiryQuote>(); quoteLines = new List<ESDRecordCustomerAccountEnquiryQuoteLine>();
                    quote = quoteRecordsDoc.quoteRecords[0];
                    quotes.Add(quote);

                    // Checks that the folder for the quote lines source exists.
                    if (Directory.Exists(dataSourceCSVConfigs.folderLocation))
                    {
                        // Loop through each file that has been found
                        foreach (string currentFile in Directory.GetFiles(dataSourceCSVConfigs.folderLocation, dataLinesExport.sourceFileLocation))
                        {
                            string[] rowHeaders;
                            DataTable table;
                            string lastError;

                            // Parse the rows read from the source
                            if (UtilsDataParserTextFile.tryParseTextFile(currentFile, replaceControlChars(dataSourceCSVConfigs.dataRowDelimiter), replaceControlChars(dataSourceCSVConfigs.dataFieldDelimiter), replaceControlChars(dataSourceCSVConfigs.dataFieldEnclosingCharacter), replaceControlChars(dataSourceCSVConfigs.dataFieldEscapingCharacter), true, new string[] { }, out rowHeaders, out table, out lastError))
                            {
                                // Rebuilds the column map for this quote lines file.
                                fieldCheckerMap = getDataColumns(rowHeaders);
                                try
                                {
                                    // Loop through all of the rows parsed from the CSV file
                                    foreach (DataRow dataRow in table.Rows)
                                    {
                                        // Check that the keyQuoteiID is present
                                        if (doesDataRowContainsFieldData("keyQuoteID", dataLinesExport, fieldCheckerMap, dataRow))
                                        {
                                            // Quote lines match when the mapped keyQuoteID column
                                            // equals keyRecordID exactly.
                                            string keyQuoteIDFromData = dataRow[fieldCheckerMap[dataLinesExport.getDataMappingSourceField("keyQuoteID").Trim().ToUpper()]].ToString();
                                            // Only return the Quote Lines for the specifically requested quote
                                            if (keyQuoteIDFromData == keyRecordID)
                                            {
                                                // Quote lines use quantityQuoted and add
                                                // taxCodeRatePercent to the invoice-style price and
                                                // reference fields.
                                                quoteLine = new ESDRecordCustomerAccountEnquiryQuoteLine();
                                                quoteLine.keyQuoteLineID = getDataSourceFieldString("keyQuoteLineID", dataLinesExport, fieldCheckerMap, dataRow, "");
                                                quoteLine.description = getDataSourceFieldString("description", dataLinesExport, fieldCheckerMap, dataRow, "");
                                                quoteLine.currencyCode = getDataSourceFieldString("currencyCode", dataLinesExport, fieldCheckerMap, dataRow, "");
                                                quoteLine.lineItemCode = getDataSourceFieldString("lineItemCode", dataLinesExport, fieldCheckerMap, dataRow, "");
                                                quoteLine.lineItemID = getDataSourceFieldString("lineItemID", dataLinesExport, fieldCheckerMap, dataRow, "");
                                                quoteLine.lineType = getDataSourceFieldString("lineType", dataLinesExport, fieldCheckerMap, dataRow, "");
                                                quoteLine.locationCode = getDataSourceFieldString("locationCode", dataLinesExport, fieldCheckerMap, dataRow, "");
                                                quoteLine.keyLocationID = getDataSourceFieldString("keyLocationID", dataLinesExport, fieldCheckerMap, dataRow, "");
                                                // A single quoted quantity with zero fallbacks.
                                                quoteLine.quantityQuoted = getDataSourceFieldDecimal("quantityQuoted", dataLinesExport, fieldCheckerMap, dataRow, 0.0M, 0.0M);
                                                quoteLine.taxCode = getDataSourceFieldString("taxCode", dataLinesExport, fieldCheckerMap, dataRow, "");
                                                quoteLine.totalPriceExTax = getDataSourceFieldDecimal("totalPriceExTax", dataLinesExport, fieldCheckerMap, dataRow, 0.0M, 0.0M);
                                                quoteLine.totalPriceIncTax = getDataSourceFieldDecimal("totalPriceIncTax", dataLinesExport, fieldCheckerMap, dataRow, 0.0M, 0.0M);
                                                quoteLine.totalPriceTax = getDataSourceFieldDecimal("totalPriceTax", dataLinesExport, fieldCheckerMap, dataRow, 0.0M, 0.0M);
                                                // The tax rate percentage also falls back to zero.
                                                quoteLine.taxCodeRatePercent = getDataSourceFieldDecimal("taxCodeRatePercent", dataLinesExport, fieldCheckerMap, dataRow, 0.0M, 0.0M);
                                                quoteLine.unit = getDataSourceFieldString("unit", dataLinesExport, fieldCheckerMap, dataRow, "");
                                                quoteLine.priceExTax = getDataSourceFieldDecimal("priceExTax", dataLinesExport, fieldCheckerMap, dataRow, 0.0M, 0.0M);
                                                quoteLine.priceIncTax = getDataSourceFieldDecimal("priceIncTax", dataLinesExport, fieldCheckerMap, dataRow, 0.0M, 0.0M);
                                                quoteLine.priceTax = getDataSourceFieldDecimal("priceTax", dataLinesExport, fieldCheckerMap, dataRow, 0.0M, 0.0M);
                                                quoteLine.language = getDataSourceFieldString("language", dataLinesExport, fieldCheckerMap, dataRow, "");
                                                quoteLine.referenceLineCode = getDataSourceFieldString("referenceLineCode", dataLinesExport, fieldCheckerMap, dataRow, "");
                                                quoteLine.referenceLineItemCode = getDataSourceFieldString("referenceLineItemCode", dataLinesExport, fieldCheckerMap, dataRow, "");
                                                // Added to the list that becomes the quote's lines.
                                                quoteLines.Add(quoteLine);
                                            }
                                        }
                                    }

                                    configs["dataFields"] = generateColumnList(dataLinesExport.exportFieldMap);
                                    success = true;
                                    localESDocument.message = setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 1, currentFile, DATA_SOURCE_INTERNAL_NAME);
                                }
                                catch (Exception dataIterationError)
                                {
                                    // Handles a row iteration exception for quote lines.
                                    localESDocument.message = setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 4, dataIterationError.Message, DATA_SOURCE_INTERNAL_NAME);
                                    localESDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                    success = false;
                                    break;
                                }
                            }
                            else
                            {
                                // An unparseable quote lines file stops the scan.
                                localESDocument.message = setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 4, "Could not parse the CSV file that was located at: " + currentFile + " aborted processing any more files.", DATA_SOURCE_INTERNAL_NAME);
                                localESDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                success = false;
                                break;

                            }



                        }

                        // Attached to the quote even when the loop broke; it is returned only if
                        // success is still true.
                        quote.lines = quoteLines.ToArray();

                    }
                    else
                    {
                        // A missing quote lines folder is a configuration error.
                        localESDocument.message = setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 2, "The CSV folder directory could not be found, directory: " + dataExport.sourceFileLocation, DATA_SOURCE_INTERNAL_NAME);
                        localESDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                        success = false;
                    }
                } 
            }
            catch (Exception unknownErorr)
            {
                // Catches anything thrown outside the per-file row loop: the header query, the CSV
                // data source cast, directory enumeration, parsing and getDataColumns. All of
                // these are reported with the connector incorrect configuration status, whatever
                // their cause.
                localESDocument.message = setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 2, unknownErorr.Message, DATA_SOURCE_INTERNAL_NAME);
                localESDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                success = false;
            }



            // The result is assembled only when the last processed file succeeded. Every failure
            // path above left success false, along with its own status and message.
            if (success)
            {
                // Setup the appropriate child records for the parent
                if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE && invoices != null)
                {
                    // Exactly one invoice, the first from the header query, with its lines already
                    // attached.
                    localESDocument.invoiceRecords = invoices.ToArray();
                    // totalDataRecords counts header records, not lines, so it is 1 here however
                    // many lines were found.
                    localESDocument.totalDataRecords = localESDocument.invoiceRecords.Length;
                }
                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_ORDER_SALE && orderSales != null)
                {
                    // The order sale result holds one record, with its lines attached.
                    localESDocument.orderSaleRecords = orderSales.ToArray();
                    localESDocument.totalDataRecords = localESDocument.orderSaleRecords.Length;
                }
                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_BACKORDER && backOrders != null)
                {
                    // The back order result holds one record.
                    localESDocument.backOrderRecords = backOrders.ToArray();
                    localESDocument.totalDataRecords = localESDocument.backOrderRecords.Length;
                }
                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_PAYMENT && payments != null)
                {
                    // The payment result holds one record.
                    localESDocument.paymentRecords = payments.ToArray();
                    localESDocument.totalDataRecords = localESDocument.paymentRecords.Length;
                }
                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_CREDIT && credits != null)
                {
                    // The credit result holds one record.
                    localESDocument.creditRecords = credits.ToArray();
                    localESDocument.totalDataRecords = localESDocument.creditRecords.Length;
                }
                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_QUOTE && quotes != null)
                {
                    // The quote result holds one record.
                    localESDocument.quoteRecords = quotes.ToArray();
                    localESDocument.totalDataRecords = localESDocument.quoteRecords.Length;
                }
                // configs holds dataFields, set by whichever branch ran.
                localESDocument.configs = configs;
                // This is the only place the status becomes a success.
                localESDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
                // The final message uses dataExport.builtDataQuery and replaces the per-file
                // message set in the loop.
                localESDocument.message = setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
            }

            // Returned for both success and failure. On failure after the header query, no record
            // arrays are set on this document.
            return localESDocument;
        }

        #endregion

    }
}
