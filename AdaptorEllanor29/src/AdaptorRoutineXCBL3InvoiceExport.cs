/*
 * Reconciles purchase-order XML files in a folder against invoices in the accounting system, and
 * posts an xCBL 3.0 invoice for each matching invoice. runRoutine handles one order file at a
 * time. It parses the order, finds invoices by order number and checks delivered quantities per
 * line. It then loads the account and organisation details, builds, posts and saves each invoice,
 * and finally moves the order file into an orders_sent subfolder. Counters, flags and an HTML
 * summary carry across files and feed an optional notification email. Per-file variables are reset
 * at the start of each file.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using ConnectorLibrary;
using EcommerceStandardsDocuments;
using System.Xml;

namespace AdaptorEllanor29
{
    /// <summary>
    /// Holds a single static routine with no instance state. Everything it needs comes from the
    /// routine properties and the adaptor passed in.
    /// </summary>
    public class AdaptorRoutineXCBL3InvoiceExport
    {
        /// <summary>
        /// Returns success only when every file that matched the name filter ended with its
        /// invoices sent and the order file moved, or when no file matched at all. Otherwise it
        /// returns a processing error whose message is the last failure recorded.
        /// </summary>
        public static WebResult runRoutine(AccountingAdaptorRoutine routine, String databaseConnectionString, AdaptorEllanor29 adaptor)
        {
            // The result starts as a processing error and is switched to success only at the end.
            // Each failure below overwrites result.message, so after several failed files the
            // message describes the last one.
            WebResult result = new WebResult(WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING, "Unable to export any documents");
            string sendFileDebtorFailMessage = "Error occurred when exporting an invoice in the xCBL data format.";
            // Order numbers longer than this are cut before the invoice lookup. For example, a
            // 20-character code keeps only its first 18 characters, and the shortened value is
            // what the email table shows as the order number.
            int maxSalesOrderCodeLength = 18;

            // found turns true once any file passes the name filter. success turns false as soon
            // as any matched file finishes with invoiceGoodToSend false, and it alone decides the
            // returned status.
            bool found = false;
            bool success = true;

            // notificationEmailMessage gathers one HTML table per matched file.
            // notificationEmailMessage2 is the full email body, with the run summary placed in
            // front of those tables.
            string notificationEmailMessage = "";
            string notificationEmailMessage2 = "";

            // ordersFound counts matched files, ordersReconciled counts files moved to
            // orders_sent, and invoicesSent counts posts answered with HTTP 200. All three are
            // reported only in the email.
            int ordersFound = 0;
            int ordersReconciled = 0;
            int invoicesSent = 0;

            // routineCompleted is cleared by failures such as unreadable files, invoice build
            // errors, and save or move errors. It drives the Yes/No line and the message row of
            // the email summary, but not the returned status.
            bool routineCompleted = true;

            string failMessage = "";

            // reconciled becomes true only after the order file has been moved, and it is shown
            // per file in the email.
            bool reconciled = false;

            // These hold the current file's account code, order number and invoice list for its
            // email table. They are cleared for each matched file so a failed file does not show
            // the previous file's values.
            string debtorID = "";
            string subSystemNumber = "";
            string StockSaleNumber = "";
            string invoiceNos = "";

            // records holds HTML rows describing the order lines. They are kept for the email only
            // when the quantity check fails, and are cleared otherwise.
            string records = "";

            // The order file's creation time, shown as the order date in the email table.
            string orderDateTime = "";

            // Routine Properties
            string documentFolderLocationXCBL3PO = routine.routineProperties["documentFolderLocationXCBL3PO"].propertyValue;
            // documentFolderLocationXCBL3Invoice receives each posted or failed invoice copy. A
            // file there named after an order file plus -n marks invoice n of that order as
            // already sent.
            string documentXCBL3InvoicePostURL = routine.routineProperties["documentXCBL3InvoicePostURL"].propertyValue;
            string documentFolderLocationXCBL3Invoice = routine.routineProperties["documentFolderLocationXCBL3Invoice"].propertyValue;
            string notificationEmailAddress = routine.routineProperties["notificationEmailAddress"].propertyValue;
            string emailFromAddress = routine.routineProperties["emailFromAddress"].propertyValue;
            string emailSubject = routine.routineProperties["emailSubject"].propertyValue;

            MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Attempting to export out xCBL3.0 XMl invoice document files", "Adaptor: " + adaptor.connectorKey, MessageLogEvent.DEBUG);

            MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Checking that the folder exists for the original xCBL3.0 XML files", "Adaptor: " + adaptor.connectorKey, MessageLogEvent.DEBUG);

            // When the purchase-order folder is missing, nothing is scanned or counted and the
            // result stays an error. The email step further down still runs, with empty counts.
            if (Directory.Exists(documentFolderLocationXCBL3PO))
            {
                MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Folder exists. Iterating through XML files in the directory.", "Adaptor: " + adaptor.connectorKey, MessageLogEvent.DEBUG);

                // Directory.GetFiles lists only the top level of the folder, so order files
                // already moved into orders_sent are not picked up again.
                string[] inputFilePaths = Directory.GetFiles(documentFolderLocationXCBL3PO);

                foreach (string inputFilePath in inputFilePaths)
                {
                    // Both per-file flags are reset for every entry, including files the filter
                    // skips, so they always reflect the file being handled.
                    failMessage = "";
                    reconciled = false;

                    // Both checks are case-sensitive. PO-1234-GEN.xml passes, while
                    // PO-1234-GEN.XML and PO-1234.xml are skipped without being counted.
                    if (Path.GetExtension(inputFilePath) == ".xml" && Path.GetFileName(inputFilePath).Contains("-GEN.xml"))
                    {
                        MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Folder exists. Beginning processing of the next XML order file.", "File Path: " + inputFilePath + " Adaptor: " + adaptor.connectorKey, MessageLogEvent.DEBUG);

                        XmlDocument doc = new XmlDocument();
                        XmlDocument invoiceOutput = new XmlDocument();

                        // stream is declared outside the try so that the outer catch can close it
                        // if opening or reading fails.
                        FileStream stream = null;

                        // DebtorResult and OrgResult are filled in later stages and both are read
                        // when building each invoice. invoices collects one detailed record per
                        // matched invoice in lookup order, and that order gives the -n suffix of
                        // the saved files.
                        ESDocumentCustomerAccount DebtorResult = null;
                        ESDocumentCustomerAccount OrgResult = null;
                        List<ESDRecordCustomerAccountEnquiryInvoice> invoices = new List<ESDRecordCustomerAccountEnquiryInvoice>();

                        // invoiceGoodToSend is the per-file gate. Each stage runs only while it is
                        // true and any failing stage clears it. Its final value decides whether
                        // the order file is moved and whether the run can still succeed.
                        bool invoiceGoodToSend = false;

                        found = true;

                        debtorID = "";
                        subSystemNumber = "";
                        StockSaleNumber = "";

                        invoiceNos = "";
                        records = "";

                        // Counts every matched file, including files that later fail to open or
                        // reconcile.
                        ordersFound++;

                        orderDateTime = "";

                        // Load the XML document
                        try
                        {
                            MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Attempting to open and validate the XML order file.", "File Path: " + inputFilePath + " Adaptor: " + adaptor.connectorKey, MessageLogEvent.DEBUG);

                            // The date shown in the email comes from the file's creation time
                            // rather than from the order contents. It is formatted as
                            // year-month-day with a 24-hour time.
                            orderDateTime = System.IO.File.GetCreationTime(inputFilePath).ToString("yyyy-MM-dd HH:mm:ss");
                            // File.Open throws if the file is missing or locked. That lands in the
                            // outer catch, which reports the file as unopenable.
                            stream = File.Open(inputFilePath, FileMode.Open);
                            MemoryStream memoryStream = null;
                            ESDRecordCustomerAccountAddress shippingAddress = null;

                            try
                            {
                                // The stream is closed straight after a successful load so the
                                // handle does not block the File.Move into orders_sent later on.
                                doc.Load(stream);
                                stream.Close();

                                // The account code is taken from between the first and second dash
                                // of the file name. For example "PO-1234-GEN.xml" splits into
                                // "PO", "1234" and "GEN.xml", giving account "1234".
                                if (Path.GetFileName(inputFilePath).Split('-').Length > 2 && !string.IsNullOrWhiteSpace(Path.GetFileName(inputFilePath).Split('-')[1]))
                                {
                                    debtorID = Path.GetFileName(inputFilePath).Split('-')[1];

                                    MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "XML has been validated. Attempting to parse the XML order file.", "File Path: " + inputFilePath + " Adaptor: " + adaptor.connectorKey + " Account ID: " + debtorID, MessageLogEvent.DEBUG);

                                    // Besides the order record, parsexCBL3Order returns the
                                    // shipping address through the out parameter. That address is
                                    // passed unchanged to every invoice built for this order.
                                    ESDRecordOrderSale theOrder = OrderHandler.parsexCBL3Order(doc, debtorID, out shippingAddress);

                                    // By default the lookup matches the parsed order's
                                    // salesOrderCode against the invoice orderID field.
                                    StockSaleNumber = theOrder.salesOrderCode;

                                    string orderFieldNameToCheck = "orderID";

                                    // For a name such as PO-1234-INV5678-GEN.xml, the text after
                                    // -INV is 5678-GEN.xml, and the part before the next dash
                                    // gives 5678. That number is then matched against
                                    // referenceRecordID instead of orderID. The split runs on the
                                    // whole path, so the first -INV anywhere in the path is the
                                    // one used.
                                    if (Path.GetFileName(inputFilePath).Contains("-INV"))
                                    {
                                        MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "XML order file has been parsed. Found -INV flag, attempting to get invoice ID from file name.", "Adaptor: " + adaptor.connectorKey, MessageLogEvent.DEBUG);
                                        StockSaleNumber = inputFilePath.Split(new string[] { "-INV" }, StringSplitOptions.None)[1];
                                        StockSaleNumber = StockSaleNumber.Split('-')[0];

                                        orderFieldNameToCheck = "referenceRecordID";
                                    }

                                    MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "XML order file has been parsed. Checking " + adaptor.CONNECTOR_EXTERNAL_NAME + " for a corresponding invoice.", "Order Code: " + StockSaleNumber + " Adaptor: " + adaptor.connectorKey, MessageLogEvent.DEBUG);

                                    // The cut applies to both lookup styles. A 20-character code
                                    // such as ABCDEFGHIJKLMNOPQRST becomes ABCDEFGHIJKLMNOPQR
                                    // before the search.
                                    if (StockSaleNumber.Length > maxSalesOrderCodeLength)
                                    {
                                        StockSaleNumber = StockSaleNumber.Substring(0, maxSalesOrderCodeLength);
                                    }

                                    // Lists invoices for the parsed order's customerAccountCode,
                                    // filtered by StockSaleNumber on the chosen field. The
                                    // returned records are only used for their invoiceID. Full
                                    // details are fetched one by one below.
                                    ESDocumentCustomerAccountEnquiry invoiceList = adaptor.getCustomerAccountRecords(theOrder.customerAccountCode, ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE, 0, 0, 0, 0, "false", StockSaleNumber, "", orderFieldNameToCheck);

                                    // There are three outcomes. A successful call with records
                                    // lets the file proceed. A successful call with no records, or
                                    // a failed call, leaves invoiceGoodToSend false with a
                                    // matching message.
                                    if (invoiceList.resultStatus == WebResultConstants.RESULT_SUCCESS)
                                    {
                                        if (invoiceList.invoiceRecords != null && invoiceList.invoiceRecords.Length > 0)
                                        {
                                            invoiceGoodToSend = true;
                                        }
                                        else
                                        {
                                            result.message = sendFileDebtorFailMessage + " No " + adaptor.CONNECTOR_EXTERNAL_NAME + " invoices exist with the order number. File: " + inputFilePath;
                                            failMessage = " No " + adaptor.CONNECTOR_EXTERNAL_NAME + " invoices exist with the order number.";

                                            MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, sendFileDebtorFailMessage, "No " + adaptor.CONNECTOR_EXTERNAL_NAME + " invoices exist with the order number. File: " + inputFilePath + " Order Code: " + theOrder.salesOrderCode, MessageLogEvent.ERROR);
                                        }
                                    }
                                    else
                                    {
                                        result.message = sendFileDebtorFailMessage + " Unable to obtain " + adaptor.CONNECTOR_EXTERNAL_NAME + " invoices that correspond with the order. File: " + inputFilePath;

                                        failMessage = " Unable to obtain " + adaptor.CONNECTOR_EXTERNAL_NAME + " invoices that correspond with the order. This could be caused by a connection issue or a retrieval issue. Error: " + invoiceList.message;

                                        MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, sendFileDebtorFailMessage, "Unable to obtain " + adaptor.CONNECTOR_EXTERNAL_NAME + " invoices that correspond with the order. Error: " + invoiceList.message + " File: " + inputFilePath + " Order Code: " + theOrder.salesOrderCode, MessageLogEvent.ERROR);
                                    }

                                    if (invoiceGoodToSend)
                                    {
                                        // invoiceNos builds a comma-separated list for the email.
                                        // For example, invoices A1 then A2 give "A1, A2". An ID is
                                        // added before its details are fetched, so a failing
                                        // invoice still appears in the list.
                                        foreach (ESDRecordCustomerAccountEnquiryInvoice inv in invoiceList.invoiceRecords)
                                        {
                                            invoiceNos += (invoiceNos.Length > 0 ? ", " : "") + inv.invoiceID;

                                            MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME + " invoice has been found for the order. Attempting to obtain its details.", "Invoice ID: " + inv.invoiceID + " Adaptor: " + adaptor.connectorKey, MessageLogEvent.DEBUG);

                                            ESDocumentCustomerAccountEnquiry myInvoice = adaptor.getCustomerAccountRecord(theOrder.customerAccountCode, WebDataAccountRecord.RECORD_TYPE_INVOICE, inv.invoiceID);

                                            // Exactly one record must come back for the invoice
                                            // ID. Zero or several records are treated the same as
                                            // a failed call.
                                            if (myInvoice.resultStatus == WebResultConstants.RESULT_SUCCESS && myInvoice.invoiceRecords != null && myInvoice.invoiceRecords.Length == 1)
                                            {
                                                invoices.Add(myInvoice.invoiceRecords[0]);
                                            }
                                            else
                                            {
                                                result.message = sendFileDebtorFailMessage + " Unable to obtain details of the invoice in " + adaptor.CONNECTOR_EXTERNAL_NAME + ". File: " + inputFilePath;

                                                failMessage = " Unable to obtain details of the invoice in " + adaptor.CONNECTOR_EXTERNAL_NAME + " associated to the order since the invoice does not exist, cannot be found, or a connection issue occurred. Invoice ID: " + inv.invoiceID;

                                                MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, sendFileDebtorFailMessage, " Unable to obtain details of the invoice in " + adaptor.CONNECTOR_EXTERNAL_NAME + ". Error: " + myInvoice.message + " File: " + inputFilePath + " Order Code: " + theOrder.salesOrderCode + " Invoice ID: " + inv.invoiceID, MessageLogEvent.ERROR);

                                                // Stops at the first invoice whose details cannot be
                                                // read. Later invoices are neither fetched nor
                                                // listed, and the file does not proceed.
                                                invoiceGoodToSend = false;
                                                break;
                                            }
                                        }
                                    }

                                    // A file name containing -IGNORE skips only this quantity
                                    // check. Account lookup, organisation lookup and sending still
                                    // run for it.
                                    if (invoiceGoodToSend && !Path.GetFileName(inputFilePath).Contains("-IGNORE"))
                                    {
                                        MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME + " invoice details have been found for the order. Attempting to match up invoice(s) to the original purchase order.", "Order Code: " + theOrder.salesOrderCode + " File: " + inputFilePath + " Adaptor: " + adaptor.connectorKey, MessageLogEvent.DEBUG);

                                        // The header row starts the per-line HTML that the email
                                        // shows when the quantities do not agree.
                                        records = "<tr><td align=\"right\">Order Lines:</td></tr>";

                                        Dictionary<string, decimal> invoicedQtys = new Dictionary<string, decimal>();

                                        // Iterate through the matched invoices and work out the quantities delivered
                                        foreach (ESDRecordCustomerAccountEnquiryInvoice invoice in invoices)
                                        {
                                            foreach (ESDRecordCustomerAccountEnquiryInvoiceLine invoiceLine in invoice.lines)
                                            {
                                                // Invoice lines with no reference code or with
                                                // nothing delivered are left out of the totals
                                                // entirely.
                                                if (!string.IsNullOrEmpty(invoiceLine.referenceLineCode) && invoiceLine.quantityDelivered > 0)
                                                {
                                                    if (invoicedQtys.ContainsKey(invoiceLine.referenceLineCode.ToUpper()))
                                                    {
                                                        decimal orgQty = invoicedQtys[invoiceLine.referenceLineCode.ToUpper()];

                                                        invoicedQtys[invoiceLine.referenceLineCode.ToUpper()] = orgQty + invoiceLine.quantityDelivered;
                                                    }
                                                    else
                                                    {
                                                        invoicedQtys[invoiceLine.referenceLineCode.ToUpper()] = invoiceLine.quantityDelivered;
                                                    }
                                                }
                                            }
                                        }

                                        // Iterate through the order and work out the quantities ordered
                                        Dictionary<string, decimal> orderQtys = new Dictionary<string, decimal>();
                                        // orderQtys sums ordered quantity per line reference,
                                        // taken from each order line's priceReferenceCode.
                                        foreach (ESDRecordOrderSaleLine orderLine in theOrder.lines)
                                        {
                                            string lineRef = "";

                                            if (!string.IsNullOrEmpty(orderLine.priceReferenceCode))
                                            {
                                                try
                                                {
                                                    // Numeric references are passed through an integer
                                                    // so that leading zeros drop, for example "007"
                                                    // becomes "7". A value that does not convert, such
                                                    // as "A7", is kept as written. Invoice reference
                                                    // codes are only upper-cased, so they must already
                                                    // be in this form to match.
                                                    lineRef = Convert.ToInt32(orderLine.priceReferenceCode).ToString();
                                                }
                                                catch (Exception)
                                                {
                                                    lineRef = orderLine.priceReferenceCode;
                                                }
                                            }

                                            // Every order line gets a row here, including lines
                                            // without a reference, even though those lines take no
                                            // part in the check.
                                            records += "<tr><td colspan=\"2\"><hr/></td></tr><tr><td align=\"right\">#" + lineRef + " ID: " + orderLine.productCode.ToUpper() + "</td><td>Qty: " + orderLine.quantity + "</td></tr>";

                                            // Order lines with no reference are not added to
                                            // orderQtys and so are never compared with the
                                            // invoices.
                                            if (!string.IsNullOrEmpty(lineRef))
                                            {
                                                if (orderQtys.ContainsKey(lineRef.ToUpper()))
                                                {
                                                    decimal orgQty = orderQtys[lineRef.ToUpper()];

                                                    orderQtys[lineRef.ToUpper()] = orgQty + orderLine.quantity;
                                                }
                                                else
                                                {
                                                    orderQtys[lineRef.ToUpper()] = orderLine.quantity;
                                                }
                                            }
                                        }

                                        // Check that the quantities match up and if so write the invoice otherwise don't send the invoice
                                        foreach (string lineReference in orderQtys.Keys)
                                        {
                                            // Only references present on the order are checked;
                                            // invoice references absent from the order are
                                            // ignored. A reference that is missing from the
                                            // invoices, or whose totals differ (for example
                                            // ordered 5, delivered 3), fails the file. The keys
                                            // are already upper case, so the ToUpper here leaves
                                            // them unchanged.
                                            if (!invoicedQtys.ContainsKey(lineReference.ToUpper()) || orderQtys[lineReference] != invoicedQtys[lineReference.ToUpper()])
                                            {
                                                result.message = sendFileDebtorFailMessage + " The order quantity does not match the invoiced and delivered quantity for product line number: " + lineReference + " in the matched " + adaptor.CONNECTOR_EXTERNAL_NAME + " invoices. Order Code: " + theOrder.salesOrderCode + " File: " + inputFilePath;

                                                failMessage = "The order quantity does not match the invoiced and delivered quantity for product line number: " + lineReference + " in the matched " + adaptor.CONNECTOR_EXTERNAL_NAME + " invoices.";

                                                MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, sendFileDebtorFailMessage, " The order quantity does not match the invoiced and delivered quantity for product line number: " + lineReference + " in the matched " + adaptor.CONNECTOR_EXTERNAL_NAME + " invoices. Order Code: " + theOrder.salesOrderCode + " File: " + inputFilePath, MessageLogEvent.ERROR);

                                                invoiceGoodToSend = false;

                                                // The failing reference is wrapped in a red span
                                                // wherever its text occurs in the rows. The break
                                                // then stops at the first mismatch, so only that one
                                                // reference is reported.
                                                records = records.Replace(lineReference, "<span color=\"red\">" + lineReference + "</span>");

                                                break;
                                            }
                                        }
                                    }

                                    // Clearing records means the email shows order-line rows only
                                    // for files that failed the quantity check.
                                    if (invoiceGoodToSend)
                                    {
                                        records = "";

                                        MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME + " invoice(s) have been matched up. Attempting to obtain user account details.", "Account ID: " + theOrder.customerAccountCode + " Adaptor: " + adaptor.connectorKey, MessageLogEvent.DEBUG);

                                        // Looks up the account named on the parsed order. Its
                                        // single data record is later passed to every invoice
                                        // built for this file.
                                        DebtorResult = adaptor.getCustomerAccountStatus(theOrder.customerAccountCode, "N", "N", "N");

                                        // Success needs exactly one account record. The empty
                                        // branch means there is nothing more to do when the lookup
                                        // succeeds.
                                        if (DebtorResult.resultStatus == WebResultConstants.RESULT_SUCCESS && DebtorResult.dataRecords.Length == 1)
                                        {
                                            // Good
                                        }
                                        else
                                        {
                                            result.message = sendFileDebtorFailMessage + " Unable to obtain details of the account in the " + adaptor.CONNECTOR_EXTERNAL_NAME + " invoice. Account ID: " + theOrder.customerAccountCode;

                                            failMessage = " Unable to obtain details of the debtor account in " + adaptor.CONNECTOR_EXTERNAL_NAME + " because it cannot be found, or connection issue occurred. Account ID: " + theOrder.customerAccountCode + " Error: " + DebtorResult.message;

                                            MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, sendFileDebtorFailMessage, " Unable to obtain details of the invoice in " + adaptor.CONNECTOR_EXTERNAL_NAME + ". Error: " + DebtorResult.message + " File: " + inputFilePath + " Account ID: " + theOrder.customerAccountCode + " Order Code: " + theOrder.salesOrderCode, MessageLogEvent.ERROR);

                                            invoiceGoodToSend = false;
                                        }
                                    }

                                    // Get company details from Ellanor db.
                                    if (invoiceGoodToSend)
                                    {
                                        MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME + " account details have been found for the order. Attempting to obtain organisation details.", "Account ID: " + theOrder.customerAccountCode + " Adaptor: " + adaptor.connectorKey, MessageLogEvent.DEBUG);

                                        // Fetches organisation details, which are required by the
                                        // invoice builder for every invoice of this file.
                                        OrgResult = adaptor.getOrganisationDetails();

                                        if (OrgResult.resultStatus == WebResultConstants.RESULT_SUCCESS && OrgResult.dataRecords.Length == 1)
                                        {
                                            // The fetched organisation name and authority numbers
                                            // are replaced by the companyName and
                                            // companyBusinessNumber routine properties, so the
                                            // invoices carry those configured values.
                                            OrgResult.dataRecords[0].orgName = routine.routineProperties["companyName"].propertyValue;
                                            OrgResult.dataRecords[0].authorityNumbers = new String[] { routine.routineProperties["companyBusinessNumber"].propertyValue };
                                        }
                                        else
                                        {
                                            result.message = sendFileDebtorFailMessage + " Unable to obtain details of the organisation in the " + adaptor.CONNECTOR_EXTERNAL_NAME + " invoice.";

                                            failMessage = "Unable to obtain details of the organisation in " + adaptor.CONNECTOR_EXTERNAL_NAME + " most likely due to a connection or configuration issue. Error: " + OrgResult.message;

                                            MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, sendFileDebtorFailMessage, " Unable to obtain details of the organisation in " + adaptor.CONNECTOR_EXTERNAL_NAME + ". Error: " + OrgResult.message + " File: " + inputFilePath + " Order Code: " + theOrder.salesOrderCode, MessageLogEvent.ERROR);

                                            invoiceGoodToSend = false;
                                        }
                                    }

                                    if (invoiceGoodToSend)
                                    {
                                        // invCount is the 1-based position of the invoice in the
                                        // invoices list. It names the saved copy, for example the
                                        // second invoice of PO-1234-GEN.xml is saved as
                                        // PO-1234-GEN-2.xml.
                                        int invCount = 0;
                                        foreach (ESDRecordCustomerAccountEnquiryInvoice invoice in invoices)
                                        {
                                            invCount++;

                                            // An invoice saved as sent by an earlier run of this order
                                            // file was posted then, so it is not posted again.
                                            if (File.Exists(documentFolderLocationXCBL3Invoice + "\\" + Path.GetFileNameWithoutExtension(inputFilePath) + "-" + invCount.ToString() + Path.GetExtension(inputFilePath)))
                                            {
                                                // Skipping leaves invoiceGoodToSend unchanged. An
                                                // order whose invoices were all sent on earlier runs
                                                // is therefore still moved to orders_sent on this
                                                // run.
                                                continue;
                                            }

                                            // Create the Invoice document to be written out to file
                                            if (invoiceGoodToSend)
                                            {
                                                try
                                                {
                                                    MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Attempting to create the xCBL XML Invoice file.", "Invoice ID: " + invoice.invoiceID + " Adaptor: " + adaptor.connectorKey, MessageLogEvent.DEBUG);
                                                    // The tax category, tax code and tax rate come from
                                                    // routine properties. A tax rate that
                                                    // Convert.ToDecimal cannot parse throws here and is
                                                    // handled the same way as a build failure.
                                                    invoiceOutput = OrderHandler.reconcileXCBL30OrderToInvoice(theOrder, invoice, DebtorResult.dataRecords[0], OrgResult.dataRecords[0], routine.routineProperties["documentXCBL3InvoiceTaxCategoryCode"].propertyValue, routine.routineProperties["documentXCBL3InvoiceTaxCode"].propertyValue, Convert.ToDecimal(routine.routineProperties["documentXCBL3InvoiceTaxRate"].propertyValue), shippingAddress);
                                                }
                                                catch (Exception ex)
                                                {
                                                    // A build failure stops sending for this and all
                                                    // later invoices of the file, and marks the run as
                                                    // not completed.
                                                    result.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING;
                                                    result.message = sendFileDebtorFailMessage + " The XML invoice failed to be created.";

                                                    failMessage += " Unable to generate an xCBL3.0 invoice file for the order. " + adaptor.CONNECTOR_EXTERNAL_NAME + " Invoice ID: " + invoice.invoiceID + " Error: " + ex.Message;

                                                    MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, sendFileDebtorFailMessage, "Invoice file failed to be created. Error: " + ex.Message, MessageLogEvent.ERROR);

                                                    invoiceGoodToSend = false;
                                                    routineCompleted = false;
                                                }
                                            }

                                            // Attempt to send the file out
                                            String url = documentXCBL3InvoicePostURL;

                                            if (invoiceGoodToSend)
                                            {
                                                MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "xCBL XML Invoice file has been created. Attempting to send it out.", "URL: " + url + " Adaptor: " + adaptor.connectorKey, MessageLogEvent.DEBUG);

                                                // Create a memory stream to save the Invoice and then read the output into an array for sending via HTTP Post
                                                memoryStream = new MemoryStream();
                                                // The document is written to memory so its byte
                                                // length is known for Content-Length before the
                                                // request stream is opened.
                                                invoiceOutput.Save(memoryStream);

                                                // Save leaves the position at the end of the stream.
                                                // Without this rewind, Read would copy nothing and
                                                // an empty body would be posted.
                                                memoryStream.Position = 0;
                                                byte[] outputBytes = new byte[memoryStream.Length];
                                                memoryStream.Read(outputBytes, 0, outputBytes.Length);

                                                memoryStream.Close();

                                                // Create the HTTP webrequest to send the XML Invoice file
                                                HttpWebRequest request = null;
                                                HttpWebResponse response = null;

                                                try
                                                {
                                                    // Any failure creating or sending the request lands
                                                    // in the catch below, which saves a -FAILED copy of
                                                    // the invoice.
                                                    request = WebRequest.Create(url) as HttpWebRequest;

                                                    // POST request
                                                    request.Method = "POST";
                                                    // ContentLength is set before GetRequestStream, so
                                                    // the body written must be exactly
                                                    // outputBytes.Length bytes.
                                                    request.ContentType = "application/xml";
                                                    request.ContentLength = outputBytes.Length;

                                                    string userPass = routine.routineProperties["documentXCBL3InvoicePostUser"].propertyValue + ":" + routine.routineProperties["documentXCBL3InvoicePostPass"].propertyValue;

                                                    // The Authorization header uses the HTTP Basic
                                                    // scheme: the user and password are joined as
                                                    // user:pass, converted to bytes with
                                                    // Encoding.Default, then Base64 encoded.
                                                    request.Headers["Authorization"] = "Basic " + Convert.ToBase64String(System.Text.Encoding.Default.GetBytes(userPass));

                                                    // Write the contents to the request stream
                                                    using (Stream stream2 = request.GetRequestStream())
                                                    {
                                                        stream2.Write(outputBytes, 0, outputBytes.Length);

                                                        // Close the strean
                                                        stream2.Close();
                                                    }

                                                    // Receive the result of the request
                                                    response = request.GetResponse() as HttpWebResponse;

                                                    // Receive the result of the request
                                                    if (response.StatusCode == HttpStatusCode.OK)
                                                    {
                                                        // The invoice is counted as sent as soon as it is
                                                        // accepted, before the copy is saved.
                                                        invoicesSent++;

                                                        MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "xCBL XML Invoice file has been sent out for the " + adaptor.CONNECTOR_EXTERNAL_NAME + " Invoice No: " + invoice.invoiceID, " Adaptor: " + adaptor.connectorKey, MessageLogEvent.INFO);

                                                        // Save the file out to a successful folder
                                                        try
                                                        {
                                                            MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Attempting to save the invoice XML file to the filesystem", "Directory: " + documentFolderLocationXCBL3Invoice + " Adaptor: " + adaptor.connectorKey, MessageLogEvent.DEBUG);

                                                            // This saved copy is the marker that prevents the
                                                            // invoice being posted again. If saving it fails,
                                                            // the run is marked incomplete, but
                                                            // invoiceGoodToSend stays true, so the order file is
                                                            // still moved.
                                                            invoiceOutput.Save(documentFolderLocationXCBL3Invoice + "\\" + Path.GetFileNameWithoutExtension(inputFilePath) + "-" + invCount.ToString() + Path.GetExtension(inputFilePath));
                                                        }
                                                        catch (Exception ex)
                                                        {
                                                            MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "The invoice XML file could not be saved to the filesystem", "Directory: " + documentFolderLocationXCBL3Invoice + "\\" + Path.GetFileName(inputFilePath) + " Adaptor: " + adaptor.connectorKey, MessageLogEvent.ERROR);

                                                            failMessage += " The xCBL3.0 invoice file for the order was successfully sent however the file could not be saved to the file system. Invoice ID: " + invoice.invoiceID + " Error: " + ex.Message + " Save Path: " + inputFilePath;

                                                            routineCompleted = false;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        result.message = sendFileDebtorFailMessage + " Invoice file failed to be received or received correctly. File: " + inputFilePath;

                                                        failMessage += " The xCBL3.0 invoice file for the order failed to send. This could be due to the receiving system being uncontactable, or the internet connection is down at either end, or because of a networking issue, or because of a system processing issue. Invoice ID: " + invoice.invoiceID + " HTTP Response Code: " + response.StatusCode + " HTTP Response Description: " + response.StatusDescription;

                                                        MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, sendFileDebtorFailMessage, "Invoice file failed to be received or received correctly. File: " + inputFilePath + " HTTP Response Code: " + response.StatusCode + " HTTP Response Description: " + response.StatusDescription + " Invoice No: " + invoice.invoiceID, MessageLogEvent.ERROR);

                                                        // The -FAILED suffix does not match the sent-marker
                                                        // name. While the order file stays in place, this
                                                        // invoice is rebuilt and posted again on the next
                                                        // run.
                                                        invoiceGoodToSend = false;

                                                        // Save the file out to a fail folder
                                                        try
                                                        {
                                                            MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Attempting to save the failed invoice XML file to the filesystem", "Directory: " + documentFolderLocationXCBL3Invoice + " Adaptor: " + adaptor.connectorKey, MessageLogEvent.DEBUG);

                                                            invoiceOutput.Save(documentFolderLocationXCBL3Invoice + "\\" + Path.GetFileNameWithoutExtension(inputFilePath) + "-" + invCount.ToString() + "-FAILED" + Path.GetExtension(inputFilePath));
                                                        }
                                                        catch (Exception)
                                                        {
                                                            MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "The failed invoice XML file could not be saved to the filesystem", "Directory: " + documentFolderLocationXCBL3Invoice + " Adaptor: " + adaptor.connectorKey, MessageLogEvent.ERROR);
                                                        }
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    // Reached by exceptions from request creation,
                                                    // writing the body or GetResponse, including error
                                                    // HTTP statuses. It records the failure and saves a
                                                    // -FAILED copy, like the non-200 branch.
                                                    result.message = sendFileDebtorFailMessage + " Invoice file failed to be sent out. File: " + inputFilePath;

                                                    failMessage += " The xCBL3.0 invoice file for the order failed to send. This could be due to the receiving system being uncontactable, or the internet connection is down at either end, or because of a networking issue, or because of a system processing issue. Invoice ID: " + invoice.invoiceID + " Error: " + ex.Message;

                                                    MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, sendFileDebtorFailMessage, "Invoice file failed to be sent out. File: " + inputFilePath + " Error: " + ex.Message, MessageLogEvent.ERROR);

                                                    invoiceGoodToSend = false;

                                                    // Save the file out to a fail folder
                                                    try
                                                    {
                                                        MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Attempting to save the failed invoice XML file to the filesystem", "Directory: " + documentFolderLocationXCBL3Invoice + " Adaptor: " + adaptor.connectorKey, MessageLogEvent.DEBUG);

                                                        invoiceOutput.Save(documentFolderLocationXCBL3Invoice + "\\" + Path.GetFileNameWithoutExtension(inputFilePath) + "-" + invCount.ToString() + "-FAILED" + Path.GetExtension(inputFilePath));
                                                    }
                                                    catch (Exception ex2)
                                                    {
                                                        // Only on this path does a failure to save the
                                                        // -FAILED copy mark the run as not completed. In the
                                                        // non-200 branch the same failure is only logged.
                                                        routineCompleted = false;

                                                        MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "The failed invoice XML file could not be saved to the filesystem", "Directory: " + documentFolderLocationXCBL3Invoice + " Adaptor: " + adaptor.connectorKey + " Error: " + ex2.Message, MessageLogEvent.ERROR);
                                                    }
                                                }
                                                finally
                                                {
                                                    // Close off the response stream
                                                    if (response != null)
                                                    {
                                                        // The response is closed whichever branch ran, so
                                                        // its connection is released before the next invoice
                                                        // is posted.
                                                        response.Close();
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    // The order file is moved only when every invoice for it was
                                    // posted. Otherwise it stays in place and next run builds and
                                    // sends its invoices that were not saved as sent.
                                    if (invoiceGoodToSend)
                                    {
                                        try
                                        {
                                            MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "xCBL XML Invoice file(s) have been sent. Checking that a purchase order sent directory exists.", " Adaptor: " + adaptor.connectorKey, MessageLogEvent.DEBUG);

                                            // The orders_sent subfolder is created on first use
                                            // beneath the purchase-order folder.
                                            if (!Directory.Exists(documentFolderLocationXCBL3PO + "\\orders_sent\\"))
                                            {
                                                MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Creating a directory to place the sent order XML files into.", "Directory: " + documentFolderLocationXCBL3PO + "\\orders_sent\\ Adaptor: " + adaptor.connectorKey, MessageLogEvent.DEBUG);

                                                Directory.CreateDirectory(documentFolderLocationXCBL3PO + "\\orders_sent\\");
                                            }

                                            MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Attempting to move the XML order file into its sent directory", "Directory: " + documentFolderLocationXCBL3PO + "\\orders_sent\\ Adaptor: " + adaptor.connectorKey, MessageLogEvent.DEBUG);

                                            // File.Move throws if a file with the same name
                                            // already exists in orders_sent. That case lands in
                                            // the catch below and leaves the order file where it
                                            // is.
                                            File.Move(inputFilePath, documentFolderLocationXCBL3PO + "\\orders_sent\\" + Path.GetFileName(inputFilePath));

                                            // The reconciled count and flag change only after a
                                            // successful move, so the email's Yes means the order
                                            // file has left the input folder.
                                            ordersReconciled++;
                                            reconciled = true;

                                            MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Invoice(s) have been successfully sent out and received for the purchase order: " + Path.GetFileName(inputFilePath), "File: " + inputFilePath, MessageLogEvent.INFO);
                                        }
                                        catch (Exception ex)
                                        {
                                            // invoiceGoodToSend stays true here, so the run can
                                            // still return success, but it carries this message.
                                            // The invoices that were saved as sent are not posted
                                            // again on the next run, since their marker files
                                            // exist.
                                            result.message = "An invoice has been successfully sent in the xCBL data format however its order file could not be moved into the orders_sent directory. Please move the file manually to avoid the invoice being sent again. File: " + inputFilePath;

                                            failMessage += " The xCBL3.0 invoice file for the order successfully was sent however the original order file could not be moved. This must be manually done or else duplicate invoices for the order may be sent again the next time the routine runs. Error: " + ex.Message + " Move To Directory: " + documentFolderLocationXCBL3PO + "\\orders_sent\\";

                                            MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "An invoice has been successfully sent in the xCBL data format however its order file could not be moved into the orders_sent directory. Please move the file manually to avoid the invoice being sent again.", "File: " + inputFilePath, MessageLogEvent.ERROR);

                                            routineCompleted = false;
                                        }
                                    }
                                }
                                else
                                {
                                    // For example, PO1234-GEN.xml splits into only two parts, and
                                    // PO--GEN.xml has a blank account part. invoiceGoodToSend
                                    // stays false, so the run cannot succeed.
                                    result.message = sendFileDebtorFailMessage + "Cannot find the ordering account ID in the order file name. File: " + inputFilePath;

                                    // Raised when the file name splits into fewer than three
                                    // dash-separated parts, or when the part after the first dash
                                    // is blank.
                                    failMessage += " Cannot find the ordering debtor account ID in the order file name. The file name should multiple dashes with the account ID after the first dash.";

                                    MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, sendFileDebtorFailMessage, "Cannot find the ordering account ID in the order file name. File: " + inputFilePath, MessageLogEvent.ERROR);
                                }
                            }
                            catch (Exception ex)
                            {
                                // Catches load errors in the XML and also any exception thrown by
                                // the parsing, lookup or matching steps above.
                                result.message = sendFileDebtorFailMessage + " Invoice file could not be read in correctly. File: " + inputFilePath;

                                failMessage += " Cannot read the original xCBL3.0 order file. This is mostly likely due to the contents of it being altered or badly formed. Error: " + ex.Message;

                                MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, sendFileDebtorFailMessage, "Invoice file could not be read in correctly. File: " + inputFilePath + " Error: " + ex.Message, MessageLogEvent.ERROR);

                                routineCompleted = false;

                                // memoryStream is closed here in case an exception was thrown
                                // while it was still open.
                                if (memoryStream != null)
                                {
                                    memoryStream.Close();
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Reached when reading the creation time or opening the file fails,
                            // for example because another process holds the file.
                            result.message = sendFileDebtorFailMessage + " Invoice file could not be opened. File: " + inputFilePath;

                            failMessage += " Cannot read the original xCBL3.0 order file. This could be due to another application locking or moving the file. Error: " + ex.Message;

                            MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, sendFileDebtorFailMessage, "Invoice file could not be opened. File: " + inputFilePath + " Error: " + ex.Message, MessageLogEvent.ERROR);

                            routineCompleted = false;

                            if (stream != null)
                            {
                                stream.Close();
                            }
                        }

                        // Any matched file that did not finish with invoiceGoodToSend true makes
                        // the whole run return an error.
                        if (!invoiceGoodToSend)
                        {
                            success = false;
                        }

                        // One table is appended per matched file, success or failure. It includes
                        // the accumulated failMessage, the invoice IDs and, when the quantity
                        // check failed, the order-line rows.
                        notificationEmailMessage = notificationEmailMessage + "<br/><table width=\"640\" align=\"center\" style=\"background-color: #ffffff;\"><tr><td width=\"200\" align=\"right\">Order File Reconcilled:</td><td valign=\"top\"><b>" + (reconciled ? "<span style=\"color:green\">Yes</span>" : "<span style=\"color:red\">No</span>") + "</b></td></tr><tr><td width=\"200\" align=\"right\">Order Number:</td><td><b>" + StockSaleNumber + "</b></td></tr><tr><td width=\"200\" align=\"right\">Order Date:</td><td>" + orderDateTime + "</td></tr><tr><td width=\"200\" align=\"right\">Account ID:</td><td>" + debtorID + "</td></tr><tr><td width=\"200\" align=\"right\" valign=\"top\">Message:</td><td><b>" + failMessage + "</b></td></tr><tr><td width=\"200\" align=\"right\">Invoice IDs:</td><td>" + invoiceNos + "</td></tr><tr><td width=\"200\" align=\"right\" valign=\"top\">File:</td><td>" + Path.GetFileName(inputFilePath) + "</td></tr>" + records + "</table>";
                    }
                }

                if (!found)
                {
                    // When no file matched, success is still true, so the run returns success with
                    // this message.
                    result.message = "No " + adaptor.CONNECTOR_EXTERNAL_NAME + " order files were found to be processed into invoices.";
                    MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "No orders were found to be processed within the \"xCBL3.0 Purchase Order Folder Location\".", "Directory: " + documentFolderLocationXCBL3PO + " Adaptor: " + adaptor.connectorKey, MessageLogEvent.INFO);
                }

                if (success)
                {
                    // Only here does the status change to success. Any earlier message, such as a
                    // failed move, is left in place.
                    result.resultStatus = WebResultConstants.RESULT_SUCCESS;
                }
            }
            else
            {
                result.message = "The directory to send out invoices could not be found. Please modify the \"xCBL3.0 Invoice Folder Location\" setting for the adaptor.";
                MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "The directory to send out invoices could not be found. Please modify the \"xCBL3.0 Invoice Folder Location\" setting for the adaptor.", "Directory: " + documentFolderLocationXCBL3Invoice, MessageLogEvent.ERROR);
            }

            // The flag is trimmed and lower-cased before comparing, so " True " also enables the
            // email. Any other value, including blank, sends nothing.
            if (routine.routineProperties["sendEmailNotifcation"].propertyValue.Trim().ToLower() == "true")
            {
                MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Attempting to send out an email notification for the \"" + routine.routineLabel + "\" routine.", "Routine: " + routine.routineLabel + " SMTP: " + ConnectorHostConfig.connectorProperties["EmailSMTP"] + " To Email Addresses: " + notificationEmailAddress + " From Email Address: " + emailFromAddress, MessageLogEvent.DEBUG);

                // The run summary comes first, followed by the per-file tables. The message row
                // appears only when routineCompleted is false and shows result.message, which is
                // the last failure recorded.
                notificationEmailMessage2 = "<table width=\"640\" align=\"center\" style=\"background-color: #ffffff;\"><tr><td colspan=\"2\">The " + routine.routineLabel + " routine has been just been run.<br/>Below are the results of the reconcillation process between imported orders and invoices in " + adaptor.CONNECTOR_EXTERNAL_NAME + " being sent out.<br/><br/></td></tr><tr><td width=\"200\" align=\"right\">Orders Found:</td><td><b>" + ordersFound + "</b></td></tr><tr><td width=\"200\" align=\"right\">Orders Now Reconcilled:</td><td valign=\"top\"><b>" + ordersReconciled + "</b></td></tr><tr><td width=\"200\" align=\"right\">Invoices Sent:</td><td><b>" + invoicesSent + "</b></td></tr><tr><td width=\"200\" align=\"right\">Routine Completed:</td><td valign=\"top\"><b>" + (routineCompleted ? "<span style=\"color:green\">Yes</span>" : "<span style=\"color:red\">No</span>") + "</b></td></tr>" + (routineCompleted ? "" : "<tr><td width=\"200\" align=\"right\" valign=\"top\">Message:</td><td>" + result.message + "</b></td></tr>") + "</table><br/><br/>" + notificationEmailMessage;

                // Uses the adaptor's SMTP settings through the shared helper from the text-file
                // order import routine. The recipients, sender and subject come from the routine
                // properties.
                WebResult emailResult = AdaptorRoutineTextFileOrderImport.sendEmailNotification(adaptor.emailSMTP, adaptor.emailSMTPUser, adaptor.emailSMTPPass, adaptor.emailSMTPEnableSSL, adaptor.emailSMTPPort, notificationEmailAddress, emailFromAddress, emailSubject, notificationEmailMessage2);

                // The email outcome is only logged. A failed send does not change the result
                // returned below.
                if (emailResult.resultStatus == 1)
                {
                    MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "An email notification has been sent out for the \"" + routine.routineLabel + "\" routine.", "Routine: " + routine.routineLabel, MessageLogEvent.DEBUG);
                }
                else
                {
                    MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "An error occurred while trying to send out an email notification for the \"" + routine.routineLabel + "\" routine.", "Routine: " + routine.routineLabel + " Error: " + emailResult.message, MessageLogEvent.ERROR);
                }
            }

            // Returns the same WebResult that was updated throughout. The status reflects success,
            // and the message is the last one written.
            return result;
        }
    }
}
