/*
 * Generates receipt text files for orders that were read from order text files, once each order is
 * shown to be fully invoiced in the connected accounting system. runRoutine first checks the
 * routine's settings and folders, then loads a second, import routine and reuses it to parse the
 * order folder into orders grouped by file. For each file it fetches every matching invoice per
 * order and compares net invoiced quantities with ordered quantities. When all orders in a file
 * pass, it writes one receipt per invoice to an audit folder, copies it to a receipt folder, and
 * moves the order file to a success folder. Progress and problems build up in one notification
 * text, which is optionally emailed at the end; tryGenerateOrderReceiptFileData and
 * convertCellData build the rows and cell text of each receipt.
 */
using EcommerceStandardsDocuments;
using ConnectorLibrary;
using System;
using System.IO;
using System.Collections.Generic;
using System.Data;

namespace AdaptorEllanor29
{
    /// <summary>
    /// Holds only static members: runRoutine is the entry point, and the two private helpers turn
    /// one order and one invoice into the header and rows of a single receipt file.
    /// </summary>
    public class AdaptorRoutineTextFileOrderInvoiceReceipt
    {

        
        /// <summary>
        /// Returns a WebResult whose resultStatus starts at 0, goes up by one for each order file
        /// moved to the success folder, or is set to WEB_RESULT_STATUS_FAIL by the failure branches
        /// that set it. The message holds only the most recent failure text. Settings, receipt
        /// fields and labels all come from the routine argument, and databaseConnectionString is
        /// only handed on to the import routine.
        /// </summary>
        public static WebResult runRoutine(AccountingAdaptorRoutine routine, string databaseConnectionString, AdaptorEllanor29 adaptor)
        {
            WebResult result = new WebResult();
            // Gates every later stage; nothing in this method sets it back to true, so once a
            // check fails, all stages after it are skipped.
            bool passFailCheck = true;
            result.resultStatus = 0;
            // No success branch replaces this text, so it is still the returned message when every
            // check passes.
            result.message = "The adaptor routine was not found or could not be run.";

            //Used in case the routine fails and an email notification has to be sent out.
            string emailNotificationBody = "";
            // Read from the routine's settings below; blank or whitespace-only turns the email off
            // even when notifications are enabled.
            string notificationEmailAddress = "";

            // Stays null unless loadAdaptorRoutine succeeds, and the parsing step below checks for
            // null before using it.
            AccountingAdaptorRoutine textFileOrderImportRoutine = null;

            // Filled through the import routine's out parameter. Each key is used as an order file
            // path (File.Exists, File.Move, Path.GetFileName), and each value holds the orders
            // parsed from that file.
            Dictionary<string, List<AdaptorRecordOrderSale>> textFileOrders = null;

            //Routine settings.
            string textFileOrderFolderLocation = "";
            // Order files are moved here only after every receipt for the file has been written
            // and copied.
            string textFileSuccessFolderLocation = "";
            // Receipt files arrive here only by copying from the audit folder, so this folder
            // never holds a receipt that failed to write.
            string textFileReceiptFolderLocation = "";
            // Each receipt is written here first and stays here as the audit copy.
            string textFileReceiptAuditFolderLocation = "";

            // Label of the separate routine whose settings describe how order files are parsed.
            string textFileOrderImportRoutineLabel = "";

            //Used to determine if the routine should continue processing due to orders found.
            bool ordersFound = false;

            //Used to determine if an email notification needs to be sent out.
            bool sendEmailNotification = false;

            // The try covers only the settings check; the folder checks and everything after them
            // run outside it.
            try
            {
                MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Checking routine for all required settings.", "", MessageLogEvent.DEBUG);
                AccountingAdaptorRoutineProperty tempAdaptorRoutineProperty;

                // Later steps read these keys straight from routineProperties with the indexer,
                // which throws KeyNotFoundException for a missing key, so every name must be
                // present before those steps run.
                string[] requiredRoutineSettings = new string[] { "textFileOrderFolderLocation", "textFileSuccessFolderLocation", "textFileReceiptFolderLocation", "receiptFileNamePrefix",
                                                                    "receiptFileExtension", "textFileReceiptAuditFolderLocation", "dataFieldDelimiter", "dataRowDelimiter",
                                                                    "dataFieldCellEncloser", "dataFieldCellEscaper", "sendReceiptExportNotifcation", "notificationEmailAddress",
                                                                    "dateDataFieldFormat", "textFileOrderImportRoutineLabel"
                                                                  };

                // The loop does not stop at the first missing setting, so each missing name gets
                // its own log entry, while result.message keeps the same text.
                for (int i = 0; i < requiredRoutineSettings.Length; i++)
                {
                    //Check for required properties.
                    if (!routine.routineProperties.TryGetValue(requiredRoutineSettings[i], out tempAdaptorRoutineProperty))
                    {
                        MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Unable to run \"" + routine.routineLabel + "\" due to settings that cannot be found. Please notify us about this issue.", "Property not found: " + requiredRoutineSettings[i], MessageLogEvent.ERROR);
                        result.message = "Unable to run \"" + routine.routineLabel + "\" due to settings that cannot be found. Please notify us about this issue.";
                        passFailCheck = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Reports an unexpected error with its exception text, both in the returned
                // message and at the start of the notification body.
                result.message = "An error occurred while trying to run \"" + routine.routineLabel + "\" routine, the routine has been aborted. Error Message: " + ex.Message;
                emailNotificationBody += result.message;
                result.resultStatus = WebResult.WEB_RESULT_STATUS_FAIL;
                MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "An error occurred while trying to run \"" + routine.routineLabel + "\" routine.", "Error Message: " + ex.Message, MessageLogEvent.ERROR);
            }

            // Each folder check runs only if every check before it passed, so only the first
            // missing folder is reported. These four checks set the message but leave resultStatus
            // at its starting 0.
            if (passFailCheck)
            {

                textFileOrderFolderLocation = routine.routineProperties["textFileOrderFolderLocation"].propertyValue;
                // The same folder is handed to the import routine below, so the orders parsed
                // there come from this folder.
                MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Checking the directory where imported order text files are read from.", "Directory: " + textFileOrderFolderLocation, MessageLogEvent.DEBUG);

                //Check if the order processed and success directories exist.
                if (!Directory.Exists(textFileOrderFolderLocation))
                {
                    result.message = "Unable to run \"" + routine.routineLabel + "\" routine due to the order import text file directory not existing or not having permissions to be viewed. Directory: " + textFileOrderFolderLocation;
                    MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Unable to run \"" + routine.routineLabel + "\" routine due to the order import text file directory not existing or not having permissions to be viewed.", "Directory: " + textFileOrderFolderLocation, MessageLogEvent.ERROR);
                    passFailCheck = false;
                }

            }

            if (passFailCheck)
            {

                textFileSuccessFolderLocation = routine.routineProperties["textFileSuccessFolderLocation"].propertyValue;
                MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Checking the directory where order text files are moved to when receipt files have been generated.", "Directory: " + textFileSuccessFolderLocation, MessageLogEvent.DEBUG);

                if (!Directory.Exists(textFileSuccessFolderLocation))
                {
                    result.message = "Unable to run \"" + routine.routineLabel + "\" routine due to the success order text file directory not existing or not having permissions to be viewed. Directory: " + textFileSuccessFolderLocation;
                    MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Unable to run \"" + routine.routineLabel + "\" routine due to the success order text file directory not existing or not having permissions to be viewed.", "Directory: " + textFileSuccessFolderLocation, MessageLogEvent.ERROR);
                    passFailCheck = false;
                }

            }

            if (passFailCheck)
            {

                // Receipts are copied into this folder, so it must exist before any receipt is
                // written to the audit folder.
                textFileReceiptFolderLocation = routine.routineProperties["textFileReceiptFolderLocation"].propertyValue;
                MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Checking the directory where order receipt text files are saved to.", "Directory: " + textFileReceiptFolderLocation, MessageLogEvent.DEBUG);

                if (!Directory.Exists(textFileReceiptFolderLocation))
                {
                    result.message = "Unable to run \"" + routine.routineLabel + "\" routine due to the order receipt text file directory not existing or not having permissions to be viewed. Directory: " + textFileReceiptFolderLocation;
                    MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Unable to run \"" + routine.routineLabel + "\" routine due to the order receipt text file directory not existing or not having permissions to be viewed.", "Directory: " + textFileReceiptFolderLocation, MessageLogEvent.ERROR);
                    passFailCheck = false;
                }

            }

            if(passFailCheck)
            {

                // This folder is the first write target for every receipt; if it is missing, no
                // receipt could be produced.
                textFileReceiptAuditFolderLocation = routine.routineProperties["textFileReceiptAuditFolderLocation"].propertyValue;
                MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Checking the directory where order receipt text files are duplicated to for auditing purposes.", "Directory: " + textFileReceiptAuditFolderLocation, MessageLogEvent.DEBUG);

                if (!Directory.Exists(textFileReceiptAuditFolderLocation))
                {
                    result.message = "Unable to run \"" + routine.routineLabel + "\" routine due to the order receipt auditing text file directory not existing or not having permissions to be viewed. Directory: " + textFileReceiptAuditFolderLocation;
                    MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Unable to run \"" + routine.routineLabel + "\" routine due to the order receipt auditing text file directory not existing or not having permissions to be viewed.", "Directory: " + textFileReceiptAuditFolderLocation, MessageLogEvent.ERROR);
                    passFailCheck = false;
                }

            }

            //Get the order import routine label.
            if (passFailCheck)
            {

                textFileOrderImportRoutineLabel = routine.routineProperties["textFileOrderImportRoutineLabel"].propertyValue;
                MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Obtaining the Order Text File Import Routine settings used read in processed order files.", "Routine Code: " + textFileOrderImportRoutineLabel, MessageLogEvent.DEBUG);

                // Looks up the other routine by its label, for this adaptor's ID, in the local
                // data source. A false return stops the routine with a fail status.
                if (!AccountingAdaptorRoutine.loadAdaptorRoutine(textFileOrderImportRoutineLabel, adaptor.connectorAdaptorID, ConnectorHostConfig.localDataSourceLocation, out textFileOrderImportRoutine))
                {
                    passFailCheck = false;
                    result.message = "An error occurred while trying to run \"" + routine.routineLabel + "\" routine, the routine has been aborted. The order text file import routine could not be found, please check the \"" + routine.routineLabel + "\" routine's settings.";
                    emailNotificationBody += result.message;
                    result.resultStatus = WebResult.WEB_RESULT_STATUS_FAIL;
                    MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "An error occurred while trying to run \"" + routine.routineLabel + "\" routine.", "The order text file import routine could not be found, please check the routine's settings.", MessageLogEvent.ERROR);
                }

            }
            
            //Get the orders read in from the order text file import routine.
            //We still want to process the file even if the order text file import routine is not running at this time.
            if (passFailCheck && textFileOrderImportRoutine != null)
            {

                // Runs the import routine against the same order folder only to get
                // textFileOrders, the parsed orders grouped by file. A fail status from it stops
                // this routine before any invoice lookup.
                WebResult orderFilesOrdersToImportResult = AdaptorRoutineTextFileOrderImport.runRoutine(textFileOrderImportRoutine, adaptor.CONNECTOR_INTERNAL_NAME, databaseConnectionString, adaptor, false, textFileOrderFolderLocation, false, out textFileOrders);
                if(orderFilesOrdersToImportResult.resultStatus == WebResult.WEB_RESULT_STATUS_FAIL)
                {
                    passFailCheck = false;
                    result.message = "An error occurred while trying to run \"" + routine.routineLabel + "\" routine, the routine has been aborted. The order text file import routine could not read in the original text files that were placed in the processed directory.";
                    emailNotificationBody += result.message;
                    result.resultStatus = WebResult.WEB_RESULT_STATUS_FAIL;
                    MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "An error occurred while trying to run \"" + routine.routineLabel + "\" routine.", "The order text file import routine could not read in the original text files that were placed in the processed directory.", MessageLogEvent.ERROR);
                }
            }
            
            //Get all data fields needing to be read in from the original order text file.
            if (passFailCheck && routine.routineDataFields.Count == 0)
            {
                // Each routine data field becomes one receipt column, so with no fields there
                // would be no columns to write.
                passFailCheck = false;
                result.message = "An error occurred while trying to run \"" + routine.routineLabel + "\" routine, the routine has been aborted. No fields have been defined for the receipt text file.";
                emailNotificationBody += result.message;
                result.resultStatus = WebResult.WEB_RESULT_STATUS_FAIL;
                MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "An error occurred while trying to run \"" + routine.routineLabel + "\" routine.", "No fields have been defined for the receipt text file.", MessageLogEvent.ERROR);
            }

            // Read even when an earlier check failed, and trimmed so that an address made only of
            // spaces counts as blank.
            notificationEmailAddress = routine.routineProperties["notificationEmailAddress"].propertyValue.Trim();

            // The flag is compared after trimming and lowercasing, so " TRUE " turns it on, but
            // "yes" or "1" do not. Email is sent only if every earlier check passed.
            if (passFailCheck && routine.routineProperties["sendReceiptExportNotifcation"].propertyValue.Trim().ToLower() == "true" && !String.IsNullOrWhiteSpace(notificationEmailAddress))
            {
                sendEmailNotification = true;
            }

            //Get the orders read in from the order text file import routine.
            //We still want to process the file even if the order text file import routine is not running at this time.
            if (passFailCheck && textFileOrders != null)
            {

                //Iterate through the orders
                MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Iterating through the order files.", "", MessageLogEvent.DEBUG);
                // ordersFound is set to true for each file and turned false by any failed lookup
                // or mismatch. That skips receipt generation for this file only; the loop still
                // goes on to the next file.
                foreach (string orderFile in textFileOrders.Keys)
                {
                    ordersFound = true;
                    // Built fresh for each file and keyed by sales order number. Validation fills
                    // it with fully detailed invoices, and receipt generation below reads from it.
                    Dictionary<string, List<ESDRecordCustomerAccountEnquiryInvoice>> matchedInvoices = new Dictionary<string, List<ESDRecordCustomerAccountEnquiryInvoice>>();
                    MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Iterating through the next order file.", "File: " + orderFile, MessageLogEvent.DEBUG);

                    // A parsed file that no longer exists on disk is logged, added to the
                    // notification and skipped, and it does not count toward resultStatus.
                    if (File.Exists(orderFile))
                    {

                        MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Attempting to parse orders within the order file.", "File: " + orderFile, MessageLogEvent.DEBUG);
                        List<AdaptorRecordOrderSale> orders = textFileOrders[orderFile];

                        //Find the invoices in Ellanor that correspond with the order.
                        foreach (AdaptorRecordOrderSale order in orders)
                        {
                            ESDRecordOrderSale orderRecord = order.esdOrderSaleRecord;
                            List<ESDRecordCustomerAccountEnquiryInvoice> matchingInvoicesList = new List<ESDRecordCustomerAccountEnquiryInvoice>();

                            MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Attempting to obtain " + adaptor.CONNECTOR_EXTERNAL_NAME + " invoices for an order.", "Order ID: " + orderRecord.salesOrderNumber + " File: " + orderFile, MessageLogEvent.DEBUG);
                            bool checkInvoicesFound = false;
                            // Asks the adaptor for the invoice summaries on the order's customer
                            // account, passing the sales order number with "orderID" as the
                            // search. The remaining zero and "false" arguments are passed as they
                            // stand.
                            ESDocumentCustomerAccountEnquiry matchingCustomerInvoices = adaptor.getCustomerAccountRecords(orderRecord.customerAccountCode, WebDataAccountRecord.RECORD_TYPE_INVOICE, 0, 0, 0, 0, "false", orderRecord.salesOrderNumber, "", "orderID");

                            //We found the invoices with a specified customer account code and order ID.
                            if (matchingCustomerInvoices.resultStatus == WebResultConstants.RESULT_SUCCESS)
                            {

                                //Check if there are any invoices for the order before continuing.
                                if (matchingCustomerInvoices.invoiceRecords != null && matchingCustomerInvoices.invoiceRecords.Length > 0) {
                                    // Marks that the detail lookups below have invoices to fetch.
                                    checkInvoicesFound = true;
                                }
                                else
                                {
                                    emailNotificationBody += "No invoices exist for the order ID: " + orderRecord.salesOrderNumber + " in the File: " + orderFile + "\r\n\r\n";
                                    MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Unable to generate an order receipt file since no " + adaptor.CONNECTOR_EXTERNAL_NAME + " invoices exist for an order.", " Order ID: " + orderRecord.salesOrderNumber + " Order Text File: " + orderFile, MessageLogEvent.ERROR);
                                    // The break stops checking the remaining orders in this file.
                                    // Because ordersFound is now false, no receipt is written for
                                    // any order in the file, even for orders that already passed.
                                    ordersFound = false;
                                    break;
                                }
                                
                            }
                            else
                            {
                                emailNotificationBody += "Unable to obtain invoices from " + adaptor.CONNECTOR_EXTERNAL_NAME + " that correspond with an order. Order ID: " + orderRecord.salesOrderNumber + " File: " + orderFile + "\r\n\r\n";
                                MessageLogEvent.addMessage(adaptor.CONNECTOR_EXTERNAL_NAME, "Unable to obtain invoices from " + adaptor.CONNECTOR_EXTERNAL_NAME + " that correspond with an order.", "Error: " + matchingCustomerInvoices.message + " Order ID: " + orderRecord.salesOrderNumber + " File: " + orderFile, MessageLogEvent.ERROR);
                                ordersFound = false;
                                // Same outcome as the no-invoices case: the file is excluded and
                                // the remaining orders in it are not checked.
                                break;
                            }

                            bool obtainAllInvoicesSuccess = true;

                            //Obtain the complete details of all invoices to check if the order details matches.
                            if (checkInvoicesFound) {

                                // Each summary is fetched again one by one to get its lines, which
                                // the quantity check and the receipt rows need.
                                foreach (ESDRecordCustomerAccountEnquiryInvoice invoice in matchingCustomerInvoices.invoiceRecords)
                                {
                                    MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Attempting to obtain " + adaptor.CONNECTOR_EXTERNAL_NAME + " invoice details for an order.", "Invoice ID: " + invoice.invoiceID + " Order ID: " + orderRecord.salesOrderNumber + " File: " + orderFile, MessageLogEvent.DEBUG);
                                    MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME + " invoice has been found for the order. Attempting to obtain its details.", "Invoice ID: " + invoice.invoiceID + " Order ID: " + orderRecord.salesOrderNumber, MessageLogEvent.DEBUG);
                                    ESDocumentCustomerAccountEnquiry matchedCustomerInvoices = adaptor.getCustomerAccountRecord(orderRecord.customerAccountCode, WebDataAccountRecord.RECORD_TYPE_INVOICE, invoice.invoiceID);
                                    // The detail response must be successful and hold exactly one
                                    // invoice; an empty result or more than one counts as a
                                    // failure.
                                    if (matchedCustomerInvoices.resultStatus == WebResultConstants.RESULT_SUCCESS && matchedCustomerInvoices.invoiceRecords != null && matchedCustomerInvoices.invoiceRecords.Length == 1)
                                    {
                                        matchingInvoicesList.Add(matchedCustomerInvoices.invoiceRecords[0]);
                                    }
                                    else
                                    {
                                        emailNotificationBody += "Unable to obtain details of the invoice in " + adaptor.CONNECTOR_EXTERNAL_NAME + " for an order. Invoice ID: " + invoice.invoiceID + " Order ID: " + orderRecord.salesOrderNumber + " File: " + orderFile + "\r\n\r\n";
                                        MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Unable to obtain details of an invoice in " + adaptor.CONNECTOR_EXTERNAL_NAME + " for an order.", " Error: " + matchedCustomerInvoices.message + " Invoice ID: " + invoice.invoiceID + " Order ID: " + orderRecord.salesOrderNumber + " File: " + orderFile, MessageLogEvent.ERROR);
                                        obtainAllInvoicesSuccess = false;
                                        ordersFound = false;
                                        // The break leaves only the invoice loop.
                                        // obtainAllInvoicesSuccess then skips the quantity check
                                        // for this order, while the outer loop moves on to the
                                        // file's next order with ordersFound already false.
                                        break;
                                    }
                                }
                            }

                            //Validate that the order quantities to check that they match those of the corresponding invoices.
                            //If this does match it is a tell tale that all items have been fulfilled.
                            if (obtainAllInvoicesSuccess)
                            {

                                MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Validating order product quantities against the " + adaptor.CONNECTOR_EXTERNAL_NAME + " invoice lines.", " Order ID: " + orderRecord.salesOrderNumber + " File: " + orderFile, MessageLogEvent.DEBUG);
                                // Sales order numbers are dictionary keys here, so each must be
                                // unique within one file, because Dictionary.Add throws on a
                                // repeated key.
                                matchedInvoices.Add(orderRecord.salesOrderNumber, matchingInvoicesList);

                                // Net invoiced quantity per product code, uppercased so that codes
                                // differing only in letter case are summed together.
                                Dictionary<string, decimal> orderProductAmounts = new Dictionary<string, decimal>();

                                //Going through all invoices for each order.
                                foreach (ESDRecordCustomerAccountEnquiryInvoice invoice in matchingInvoicesList)
                                {
                                    foreach (ESDRecordCustomerAccountEnquiryInvoiceLine invoiceLine in invoice.lines)
                                    {
                                        if (orderProductAmounts.ContainsKey(invoiceLine.lineItemCode.ToUpper()))
                                        {
                                            decimal currentQuantity = orderProductAmounts[invoiceLine.lineItemCode.ToUpper()];
                                            // Net quantity is ordered minus backordered, summed
                                            // over all invoices. For example, ABC ordered 10 with
                                            // 2 backordered on one invoice and 3 with 0
                                            // backordered on another gives 8 + 3 = 11.
                                            orderProductAmounts[invoiceLine.lineItemCode.ToUpper()] = (currentQuantity + invoiceLine.quantityOrdered - invoiceLine.quantityBackordered);
                                        }
                                        else
                                        {
                                            orderProductAmounts[invoiceLine.lineItemCode.ToUpper()] = (invoiceLine.quantityOrdered - invoiceLine.quantityBackordered);
                                        }
                                    }
                                }

                                //Going through all order lines to ensure that each order line exist in the invoice.
                                Dictionary<string, decimal> orderProductQuantities = new Dictionary<string, decimal>();
                                // Ordered quantities are summed per uppercased product code, so
                                // order lines "abc" 5 and "ABC" 6 become ABC = 11, which would
                                // match the invoice total in the example above.
                                foreach (ESDRecordOrderSaleLine orderSaleLine in orderRecord.lines)
                                {
                                    if (orderProductQuantities.ContainsKey(orderSaleLine.productCode.ToUpper()))
                                    {
                                        decimal currentQuantity = orderProductQuantities[orderSaleLine.productCode.ToUpper()];
                                        orderProductQuantities[orderSaleLine.productCode.ToUpper()] = (currentQuantity + orderSaleLine.quantity);
                                    }
                                    else
                                    {
                                        orderProductQuantities[orderSaleLine.productCode.ToUpper()] = (orderSaleLine.quantity);
                                    }
                                }

                                //Check each order item with its matching invoice item and quantity.
                                foreach (string orderKey in orderProductQuantities.Keys)
                                {

                                    // Only products on the order are compared, so an invoice
                                    // product that is not on the order passes. A product missing
                                    // from the invoices, or ordered 11 but invoiced 10, fails the
                                    // order.
                                    if (!orderProductAmounts.ContainsKey(orderKey.ToUpper()) || orderProductQuantities[orderKey] != orderProductAmounts[orderKey.ToUpper()])
                                    {
                                        emailNotificationBody += "The order quantity does not match the invoiced quantity for product: " + orderKey + " in the matched " + adaptor.CONNECTOR_EXTERNAL_NAME + " invoices for an order. Order ID: " + orderRecord.salesOrderCode + " File: " + orderFile + "\r\n\r\n";
                                        MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "The order quantity does not match the invoiced quantity for product: " + orderKey + " in the matched " + adaptor.CONNECTOR_EXTERNAL_NAME + " invoices for an order.", "Order ID: " + orderRecord.salesOrderCode + " File: " + orderFile, MessageLogEvent.ERROR);
                                        ordersFound = false;
                                        // The break leaves only the product loop; the outer loop
                                        // continues with the file's next order while ordersFound
                                        // stays false.
                                        break;
                                    }

                                }
                            }

                        }

                        //Generate the receipt file by taking the original order text file data that was specified.
                        if (ordersFound)
                        {
                            MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Attempting to generate order receipt files for each order within the order file.", "File: " + orderFile, MessageLogEvent.DEBUG);
                            // Becomes false on the first receipt write, copy or data failure. That
                            // stops later orders and keeps the order file where it is.
                            bool processNextOrder = true;

                            //Recognising file format line breaks when using "\r\n", "\n", "\r" when reading from a configuration file etc.
                            string orderReceiptFieldDelimiter = (routine.routineProperties["dataFieldDelimiter"].propertyValue).Replace("\\r", "\r").Replace("\\n", "\n").Replace("\\t", "\t");
                            string orderReceiptRowDelimiter = (routine.routineProperties["dataRowDelimiter"].propertyValue).Replace("\\r", "\r").Replace("\\n", "\n").Replace("\\t", "\t");
                            string orderReceiptCellEscaper = (routine.routineProperties["dataFieldCellEscaper"].propertyValue).Replace("\\r", "\r").Replace("\\n", "\n").Replace("\\t", "\t");
                            string orderReceiptCellEncloser = (routine.routineProperties["dataFieldCellEncloser"].propertyValue).Replace("\\r", "\r").Replace("\\n", "\n").Replace("\\t", "\t");

                            foreach (AdaptorRecordOrderSale adaptorOrderSale in orders)
                            {

                                ESDRecordOrderSale orderSale = adaptorOrderSale.esdOrderSaleRecord;
                                MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Attempting to iterate through each invoice related to an order.", " Order ID: " + orderSale.salesOrderNumber, MessageLogEvent.DEBUG);
                                List<ESDRecordCustomerAccountEnquiryInvoice> invoices = null;

                                // Every order that passed validation was added to matchedInvoices
                                // under its sales order number, so a miss here means no invoices
                                // were stored for that order.
                                if (matchedInvoices.TryGetValue(orderSale.salesOrderNumber, out invoices))
                                {

                                    //Go through all invoices generating a receipt file per invoice.
                                    foreach (ESDRecordCustomerAccountEnquiryInvoice invoice in invoices)
                                    {
                                        MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Attempting to generate receipt text file data for an invoice related to the order.", " Order ID: " + orderSale.salesOrderNumber + " Invoice ID: " + invoice.invoiceID, MessageLogEvent.DEBUG);

                                        //Don't process further if the invoice has no lines.
                                        //This is indication of already exported invoice.
                                        //Makes sure that one order receipt file meanst one invoice.
                                        if (invoice.lines.Length > 0)
                                        {
                                        
                                            // Both values are filled by the helper's out
                                            // parameters: the table holds one row per invoice line
                                            // and the array holds the header names.
                                            DataTable orderReceiptInvoiceLinesDataTable = null;
                                            string[] orderReceiptHeaderColumns = null;

                                            //Load in the order text file data and generate a receipt text file by inserting in relevant invoice data.
                                            try
                                            {
                                                // The helper builds one row per invoice line from
                                                // the routine's fields. A conversion error inside it
                                                // is thrown as an exception and is handled by the
                                                // catch that surrounds this call.
                                                if (tryGenerateOrderReceiptFileData(orderSale, routine.routineDataFields, invoice, out orderReceiptInvoiceLinesDataTable, out orderReceiptHeaderColumns))
                                                {
                                                    // The name is the receiptFileNamePrefix setting,
                                                    // then the invoice ID, an underscore, a 14-digit
                                                    // timestamp, a dot and the receiptFileExtension
                                                    // setting. The invoice ID keeps the names of
                                                    // different invoices apart.
                                                    string fileName = (routine.routineProperties["receiptFileNamePrefix"].propertyValue) + invoice.invoiceID + "_" + (DateTime.Now).ToString("yyyyMMddhhmmss") + "." + (routine.routineProperties["receiptFileExtension"].propertyValue);

                                                    //Save the order data to a receipt text file in the auditing folder.
                                                    try
                                                    {

                                                        MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Attempting to save the receipt text file data to a text file and save it in the audit directory.", " Order ID: " + orderSale.salesOrderNumber + " Invoice ID: " + invoice.invoiceID + " Receipt Audit file: " + textFileReceiptAuditFolderLocation + "/" + fileName, MessageLogEvent.DEBUG);
                                                        // Writes the header row, flagged by the true
                                                        // argument, followed by the data rows, using the
                                                        // delimiters, encloser and escaper converted above.
                                                        WebResult writeOrderReceiptFileResult = UtilsDataWriterTextFile.writeTextFile(textFileReceiptAuditFolderLocation + "/" + fileName, orderReceiptRowDelimiter, orderReceiptFieldDelimiter, orderReceiptCellEncloser, orderReceiptCellEscaper, true, orderReceiptHeaderColumns, orderReceiptInvoiceLinesDataTable);

                                                        // Only status 1 counts as a successful write; any
                                                        // other status skips the copy and marks the order as
                                                        // failed.
                                                        if (writeOrderReceiptFileResult.resultStatus == 1)
                                                        {

                                                            MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "A receipt text file has been generated from an " + adaptor.CONNECTOR_EXTERNAL_NAME + " invoice based on a related order text file, and placed into the audit directory.", " Order ID: " + orderSale.salesOrderNumber + " Invoice ID: " + invoice.invoiceID + " Receipt file in Audit Directory: " + textFileReceiptAuditFolderLocation + "/" + fileName, MessageLogEvent.DEBUG);

                                                            //Copy the receipt text file from the auditing folder to the receipt folder for processing by Ellanor.
                                                            try
                                                            {

                                                                MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Attempting to copy the receipt text file from the audit directory to the receipt directory.", " Order ID: " + orderSale.salesOrderNumber + " Invoice ID: " + invoice.invoiceID + " Receipt Audit file: " + textFileReceiptAuditFolderLocation + "/" + fileName + " Receipt Directory: " + textFileReceiptFolderLocation, MessageLogEvent.DEBUG);
                                                                // The copy overwrites a file of the same name in the
                                                                // receipt folder. The audit file stays in place as
                                                                // the record of what was sent.
                                                                File.Copy(textFileReceiptAuditFolderLocation + "/" + fileName, textFileReceiptFolderLocation + "/" + fileName, true);

                                                                // Each successful receipt adds one entry to the
                                                                // notification body.
                                                                emailNotificationBody += "A receipt text file has been generated from an " + adaptor.CONNECTOR_EXTERNAL_NAME + " invoice based on a related order text file. Invoice ID: " + invoice.invoiceID + "  Order ID: " + orderSale.salesOrderNumber + " Receipt File: " + textFileReceiptFolderLocation + "/" + fileName + "\r\n\r\n";
                                                                MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "A receipt text file has been generated from an " + adaptor.CONNECTOR_EXTERNAL_NAME + " invoice based on a related order text file.", "Invoice ID: " + invoice.invoiceID + " Order ID: " + orderSale.salesOrderNumber + " Receipt File: " + textFileReceiptFolderLocation + "/" + fileName, MessageLogEvent.INFO);

                                                            }
                                                            catch (Exception ex)
                                                            {
                                                                emailNotificationBody += "Unable to copy the receipt file from the audit directory to the receipt directory. Receipt Audit file: " + textFileReceiptAuditFolderLocation + "/" + fileName + " Receipt Directory: " + textFileReceiptFolderLocation + " Invoice ID: " + invoice.invoiceID + " Order ID: " + orderSale.salesOrderNumber + "\r\n\r\n";
                                                                MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Unable to copy the receipt file from the audit directory to the receipt directory.", "Error: " + ex.Message + " Receipt Audit file: " + textFileReceiptAuditFolderLocation + "/" + fileName + " Receipt Directory: " + textFileReceiptFolderLocation + " Invoice ID: " + invoice.invoiceID, MessageLogEvent.ERROR);
                                                                // Setting this flag does not leave the invoice loop,
                                                                // so the order's remaining invoices are still tried.
                                                                // The break below then stops the orders that follow.
                                                                processNextOrder = false;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            emailNotificationBody += "Unable to generate the receipt file to the audit directory for an order. Order ID: " + orderSale.salesOrderNumber + " Invoice ID: " + invoice.invoiceID + " Order ID: " + orderSale.salesOrderNumber + " Receipt Audit file: " + textFileReceiptAuditFolderLocation + "/" + fileName + "\r\n\r\n";
                                                            MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Unable to copy the receipt file from the audit directory to the receipt directory.", "Error: " + writeOrderReceiptFileResult.message + " Order ID: " + orderSale.salesOrderNumber + " Receipt Audit file: " + textFileReceiptAuditFolderLocation + "/" + fileName, MessageLogEvent.ERROR);
                                                            // A failed write means nothing was copied for this
                                                            // invoice, and the order file will not be moved.
                                                            processNextOrder = false;
                                                        }
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        emailNotificationBody += "Unable to generate the receipt file to the audit directory for an order. Order ID: " + orderSale.salesOrderNumber + " Invoice ID: " + invoice.invoiceID + "Order ID: " + orderSale.salesOrderNumber + "  Receipt Audit file: " + textFileReceiptAuditFolderLocation + "/" + fileName + "\r\n\r\n";
                                                        MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Unable to copy the receipt file from the audit directory to the receipt directory.", "Error: " + ex.Message + " Order ID: " + orderSale.salesOrderNumber + " Receipt Audit file: " + textFileReceiptAuditFolderLocation + "/" + fileName, MessageLogEvent.ERROR);
                                                        // An exception thrown while writing or copying is
                                                        // reported with the target audit path.
                                                        processNextOrder = false;
                                                    }
                                                }
                                                else
                                                {
                                                    emailNotificationBody += "Unable to generate invoice data for the receipt file. Order ID: " + orderSale.salesOrderNumber + " Invoice ID: " + invoice.invoiceID + "\r\n\r\n";
                                                    MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Unable to generate invoice data for the receipt file.", "Order ID: " + orderSale.salesOrderNumber + " Invoice ID: " + invoice.invoiceID, MessageLogEvent.ERROR);
                                                    // A false return from the helper is handled the same
                                                    // way as a write failure.
                                                    processNextOrder = false;
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                emailNotificationBody += "Unable to generate invoice data for the receipt file. Order ID: " + orderSale.salesOrderNumber + " Invoice ID: " + invoice.invoiceID + "\r\n\r\n";
                                                MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Unable to generate invoice data for the receipt file.", "Error: " + ex.Message + " Order ID: " + orderSale.salesOrderNumber + " Invoice ID: " + invoice.invoiceID, MessageLogEvent.ERROR);
                                                // Also catches exceptions from the helper itself,
                                                // such as a cell value that cannot be converted to
                                                // the field's data type.
                                                processNextOrder = false;
                                            }
                                        }
                                    }

                                }
                                else
                                {
                                    emailNotificationBody += "Unable to find invoices related to an order. Order ID: " + orderSale.salesOrderNumber + "\r\n\r\n";
                                    MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Unable to find invoices related to an order.", "Order ID: " + orderSale.salesOrderNumber, MessageLogEvent.ERROR);
                                    // Without stored invoices there is nothing to write for this
                                    // order, so processing of this file stops.
                                    processNextOrder = false;
                                }
                                // Stops at the first order with any failure; orders after it in
                                // the same file get no receipts, while receipts already written
                                // for earlier orders stay in place.
                                if (!processNextOrder)
                                {
                                    break;
                                }

                            }

                            //Move the original order text file into the success folder so it's not read by this routine again.
                            if (processNextOrder)
                            {
                                // Declared outside the try so the catch can name the target path
                                // in its message.
                                string successText = "";
                                try
                                {
                                    // Uses only the file name, so the file keeps its name in the
                                    // success folder unless that name is already taken.
                                    successText = textFileSuccessFolderLocation + "\\" + Path.GetFileName(orderFile);
                                    MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Attempting to move the order file into the success directory.", " File: " + orderFile + " Success Directory File: " + successText, MessageLogEvent.DEBUG);

                                    //If the success file already exist then attach a timestamp('yyyyMMddhhmmss').
                                    if (File.Exists(successText))
                                    {
                                        // Adds a timestamp before the extension, so orders.txt
                                        // becomes orders_ followed by 14 digits, then .txt.
                                        successText = textFileSuccessFolderLocation + "\\" + Path.GetFileNameWithoutExtension(orderFile) + "_" + (DateTime.Now).ToString("yyyyMMddhhmmss") + Path.GetExtension(orderFile);
                                    }
                                    // After the move the file is gone from the order folder, and
                                    // File.Exists fails for it on later runs.
                                    File.Move(orderFile, successText);
                                    // Counts moved files; the email summary shows this count
                                    // against the total number of parsed files.
                                    result.resultStatus++;
                                    MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "The order file has been moved into the success directory.", " File: " + orderFile + " Success Directory File: " + successText, MessageLogEvent.DEBUG);
                                }
                                catch (Exception ex)
                                {
                                    // If the move fails, the receipts already written stay in the
                                    // receipt and audit folders, the file stays in the order
                                    // folder, and resultStatus is not increased.
                                    emailNotificationBody += "Unable to move the order file to the success directory, please manually move this file. Order file: " + orderFile + " Success Directory File: " + successText + "\r\n\r\n";
                                    MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Unable to move the order file to the success directory, please manually move this file.", "Error: " + ex.Message + " Order File: " + orderFile + " Success Directory File: " + successText, MessageLogEvent.ERROR);
                                }
                            }
                        }
                    }
                    else
                    {
                        emailNotificationBody += "Unable to find the order file to create receipt order files for. File: " + orderFile + "\r\n\r\n";
                        MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Unable to find the order file to create receipt order files for.", "File: " + orderFile, MessageLogEvent.ERROR);
                    }
                }
            }

            // The email is sent whenever the flag is set, even if no order file was found, so the
            // recipient then gets only the header and a 0 count.
            if (sendEmailNotification)
            {
                MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Attempting to send out an email notification for the \"" + routine.routineLabel + "\" routine.", "Routine: " + routine.routineLabel + " SMTP: " + ConnectorHostConfig.connectorProperties["EmailSMTP"] + " To Email Addresses: " + routine.routineProperties["notificationEmailAddress"].propertyValue + " From Email Address: " + ConnectorHostConfig.connectorProperties["EmailFromAddress"], MessageLogEvent.DEBUG);
                // For example, two files moved out of three parsed gives "2/3 have been
                // successfully processed".
                string emailResult = "" + result.resultStatus + "/" + textFileOrders.Keys.Count + " have been successfully processed" + "\r\n\r\n";
                string emailSubject = ConnectorHostConfig.connectorProperties["EmailSubjectPrefix"] + routine.routineLabel + " routine results";
                // Places the per-order entries gathered during the run after a fixed header and
                // the count line, so the body reads as a report in the order things happened.
                emailNotificationBody = "The " + routine.routineLabel + " routine has been just been run.\nBelow are the results of orders being attempted to have receipts generated for, based on related invoices in " + adaptor.CONNECTOR_EXTERNAL_NAME + ":" + "\r\n\r\n" + emailResult + emailNotificationBody;
                // SMTP server, credentials, SSL flag, port, sender and subject prefix come from
                // the host configuration; the recipient is the stored notificationEmailAddress
                // setting.
                WebResult emailResult2 = AdaptorRoutineTextFileOrderImport.sendEmailNotification(ConnectorHostConfig.connectorProperties["EmailSMTP"], ConnectorHostConfig.connectorProperties["EmailSMTPUser"], ConnectorHostConfig.connectorProperties["EmailSMTPPass"], ConnectorHostConfig.connectorProperties["EmailSMTPEnableSSL"], ConnectorHostConfig.connectorProperties["EmailSMTPPort"], routine.routineProperties["notificationEmailAddress"].propertyValue, ConnectorHostConfig.connectorProperties["EmailFromAddress"], emailSubject, emailNotificationBody);

                // Status 1 means the email was sent; a failed send is only logged and does not
                // change the returned result.
                if (emailResult2.resultStatus == 1)
                {
                    MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "An email notification has been sent out for the \"" + routine.routineLabel + "\" routine.", "Routine: " + routine.routineLabel, MessageLogEvent.DEBUG);
                }
                else
                {
                    MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "An error occurred while trying to send out an email notification for the \"" + routine.routineLabel + "\" routine.", "Routine: " + routine.routineLabel + " Error: " + emailResult2.message, MessageLogEvent.ERROR);
                }
            }

            return result;
        }

        /// <summary>
        /// Attempts to merge data from related order and invoice document objects in to a datatable as a receipt document.
        /// </summary>
        /// <param name="order">The order to merge with the invoice.</param>
        /// <param name="routineFields">The receipt fields of the routine that is running.</param>
        /// <param name="invoice">The related invoice to merge with the order.</param>
        /// <param name="invoiceLinesDataTable">A DataTable containing the receipt document information.</param>
        /// <param name="headerColumns">The header column names of the receipt document.</param>
        /// <returns>True if the receipt data was generated.</returns>
        private static bool tryGenerateOrderReceiptFileData(ESDRecordOrderSale order, List<AccountingAdaptorRoutineField> routineFields, ESDRecordCustomerAccountEnquiryInvoice invoice, out DataTable invoiceLinesDataTable, out string[] headerColumns)
        {
            // Nothing below sets this to false, so problems inside the helper appear as exceptions
            // caught by the caller.
            bool passFailCheck = true;

            // One DataTable per invoice; its columns are named "0", "1" and so on, and the real
            // header names travel separately in headerColumns.
            invoiceLinesDataTable = new DataTable();
            // The header array and the columns are both sized by the routine's field count, so
            // column i always belongs to field i.
            headerColumns = new string[routineFields.Count];

            // The Unix epoch in UTC, the base to which invoiceDate milliseconds are added below.
            DateTime UNIX_DATE = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            for (int i = 0; i < routineFields.Count; i++)
            {
                // Header names are the destination field names in routine order, so reordering the
                // routine's fields reorders the receipt columns.
                headerColumns[i] = routineFields[i].destinationField;

                // Every column is typed as string because each cell is already formatted text when
                // it is added.
                invoiceLinesDataTable.Columns.Add("" + i, typeof(string));
            }

            //Iterate through each invoice line.
            foreach (ESDRecordCustomerAccountEnquiryInvoiceLine invoiceLine in invoice.lines)
            {
                
                // One receipt row per invoice line; order-level and invoice-level values repeat on
                // every row.
                string[] dataRow = new string[routineFields.Count];

                //We are iterating through text file order fields where specific order data has to be inserted in accordingly.
                for (int i = 0; i < routineFields.Count; i++)
                {

                    //Apply the data retrieved from the invoice record into the data row.
                    switch (routineFields[i].sourceField)
                    {
                        // Each case picks a source value by the field's sourceField name and
                        // formats it through convertCellData with the field's destination type and
                        // length.
                        case "orderID":
                            dataRow[i] = convertCellData(order.salesOrderNumber, routineFields[i].destinationDataType, routineFields[i].destinationDataLength);
                            break;
                        case "orderCode":
                            dataRow[i] = convertCellData(order.salesOrderCode, routineFields[i].destinationDataType, routineFields[i].destinationDataLength);
                            break;
                        case "orderPONumber":
                            dataRow[i] = convertCellData(order.purchaseOrderNumber, routineFields[i].destinationDataType, routineFields[i].destinationDataLength);
                            break;
                        case "invoiceAccountingAccountID":
                            // Takes the invoice's customer account ID, so it is the same on every
                            // row of the receipt.
                            dataRow[i] = convertCellData(invoice.keyCustomerAccountID, routineFields[i].destinationDataType, routineFields[i].destinationDataLength);
                            break;
                        case "invoiceProductItemID":
                            dataRow[i] = convertCellData(invoiceLine.lineItemCode, routineFields[i].destinationDataType, routineFields[i].destinationDataLength);
                            break;
                        case "invoiceProductQuantityOrdered":
                            // The three quantity cases read their values straight from the current
                            // invoice line, without the backorder subtraction used in validation.
                            dataRow[i] = convertCellData(invoiceLine.quantityOrdered, routineFields[i].destinationDataType, routineFields[i].destinationDataLength);
                            break;
                        case "invoiceProductQuantityDelivered":
                            dataRow[i] = convertCellData(invoiceLine.quantityDelivered, routineFields[i].destinationDataType, routineFields[i].destinationDataLength);
                            break;
                        case "invoiceProductQuantityBackordered":
                            dataRow[i] = convertCellData(invoiceLine.quantityBackordered, routineFields[i].destinationDataType, routineFields[i].destinationDataLength);
                            break;
                        case "invoiceID":
                            dataRow[i] = convertCellData(invoice.invoiceID, routineFields[i].destinationDataType, routineFields[i].destinationDataLength);
                            break;
                        //There will be a need to convert the invoice Unix Time Stamp into a specific format.
                        case "invoiceDate":
                            // invoiceDate is milliseconds since the Unix epoch in UTC, converted here
                            // to local time. For example, 86400000 is 2 January 1970 00:00 UTC.
                            dataRow[i] = convertCellData(UNIX_DATE.AddMilliseconds(invoice.invoiceDate).ToLocalTime(), routineFields[i].destinationDataType, routineFields[i].destinationDataLength);
                            break;
                        //Goes through each order line
                        case "orderProductPurchaseOrderProductNumber":
                            // Starts as an empty string, so the cell stays blank when no order
                            // line qualifies.
                            string orderProductPurchaseOrderProductNumber = "";
                            foreach (ESDRecordOrderSaleLine orderSaleLine in order.lines)
                            {
                                //Keep going through order lines until the matching product code has been found, and that it can fulfill the quantity of that item on the invoice.
                                if (orderSaleLine.productCode == invoiceLine.lineItemCode && invoiceLine.quantityOrdered <= orderSaleLine.quantity)
                                {
                                    // Formatting happens only for the chosen line; the break stops
                                    // the search at the first match.
                                    orderProductPurchaseOrderProductNumber = convertCellData(orderSaleLine.purchaseOrderLineNumber, routineFields[i].destinationDataType, routineFields[i].destinationDataLength);
                                    break;
                                }
                            }
                            dataRow[i] = orderProductPurchaseOrderProductNumber;
                            break;
                        //Goes through each order line
                        case "orderProductPurchaseItemID":
                            string orderProductPurchaseItemID = "";
                            foreach (ESDRecordOrderSaleLine orderSaleLine in order.lines)
                            {
                                //Keep going through order lines until the matching product code has been found, and that it can fulfill the quantity of that item on the invoice.
                                if (orderSaleLine.productCode == invoiceLine.lineItemCode && invoiceLine.quantityOrdered <= orderSaleLine.quantity)
                                {
                                    // Same first-match rule as the purchase order line number
                                    // above, but this one returns the order line's purchase order
                                    // product code.
                                    orderProductPurchaseItemID = convertCellData(orderSaleLine.purchaseOrderProductCode, routineFields[i].destinationDataType, routineFields[i].destinationDataLength);
                                    break;
                                }
                            }
                            dataRow[i] = orderProductPurchaseItemID;
                            break;
                        default:
                            // A sourceField name that none of these cases handles gives an empty
                            // cell instead of an error, so the column still appears in the file.
                            dataRow[i] = "";
                            break;
                    }
                }

                // Rows are added in invoice line order, so the receipt lists products in the same
                // order as the invoice.
                invoiceLinesDataTable.Rows.Add(dataRow);
            }
            
            // Returned to runRoutine, which writes the file only on a true result.
            return passFailCheck;
        }

        /// <summary>
        /// Converts the data object in to a string using a specific data type and data formatting, if any.
        /// </summary>
        /// <param name="cellValue">The value of the cell.</param>
        /// <param name="dataType">The desired data type to convert the cell data.</param>
        /// <param name="dataFormatting">The desired formatting constraints of the data.</param>
        /// <returns>A formmated string containing the data.</returns>
        private static string convertCellData(object cellValue, string dataType, string dataFormatting)
        {
            // Returned unchanged only if a case below leaves it as it is; every case listed
            // assigns it.
            string formattedCellValue = "";

            // Type names are matched exactly and in uppercase; any other name, including lowercase
            // "integer", falls through to the default text handling.
            switch (dataType)
            {
                case "BOOLEAN":
                    // Convert.ToBoolean gives "True" or "False", and it throws for text other than
                    // true or false.
                    formattedCellValue = Convert.ToBoolean(cellValue).ToString();
                    break;
                case "INTEGER":
                    // For the numeric and date types, dataFormatting is a .NET format string. For
                    // example, "00000" turns 42 into "00042", keeping leading zeros.
                    if (!String.IsNullOrWhiteSpace(dataFormatting.Trim()))
                    {
                        //Received leading zeros were these were being removed.
                        //Adding the option of formatting the cell data value.
                        formattedCellValue = Convert.ToInt32(cellValue).ToString(dataFormatting);
                    }
                    else
                    {
                        // Convert.ToInt32 rounds a decimal input to the nearest even whole number,
                        // so 2.5 becomes 2 and 3.5 becomes 4.
                        formattedCellValue = Convert.ToInt32(cellValue).ToString();
                    }
                    break;
                case "DECIMAL":
                    // For example, the format "0.00" turns 3.5 into "3.50", with the decimal
                    // separator taken from the current culture.
                    if (!String.IsNullOrWhiteSpace(dataFormatting.Trim()))
                    {
                        //Received leading zeros were these were being removed.
                        //Adding the option of formatting the cell data value.
                        formattedCellValue = Convert.ToDecimal(cellValue).ToString(dataFormatting);
                    }
                    else
                    {
                        // With no format, the decimal keeps its own scale, so 3.50m prints as
                        // "3.50" and 3m prints as "3".
                        formattedCellValue = Convert.ToDecimal(cellValue).ToString();
                    }
                    break;
                case "DATE":
                    // A custom date format such as "dd/MM/yyyy" is applied to the local time
                    // computed by the caller.
                    if (!String.IsNullOrWhiteSpace(dataFormatting.Trim()))
                    {
                        //Received leading zeros were these were being removed.
                        //Adding the option of formatting the cell data value.
                        formattedCellValue = Convert.ToDateTime(cellValue).ToString(dataFormatting);
                    }
                    else
                    {
                        // Without a format, the current culture's default date and time pattern is
                        // used.
                        formattedCellValue = Convert.ToDateTime(cellValue).ToString();
                    }
                    break;
                default:
                    // For every other type, dataFormatting is read as a maximum length rather than
                    // a format.
                    formattedCellValue = Convert.ToString(cellValue);
                    if (!String.IsNullOrWhiteSpace(dataFormatting.Trim()))
                    {
                        // The length must be an integer string; other text makes Convert.ToInt32
                        // throw, and the receipt for that invoice fails.
                        int length = Convert.ToInt32(dataFormatting);
                        if (formattedCellValue.Length > length)
                        {
                            // Longer text is cut to the first length characters, so with a length
                            // of 5, "ABCDEFG" becomes "ABCDE"; shorter text is not padded.
                            formattedCellValue = formattedCellValue.Substring(0, length);
                        }
                    }
                    break;
            }
            
            // The returned text becomes one DataTable cell, and the file writer adds the enclosing
            // and escaping later.
            return formattedCellValue;
        }

    }

    

}
