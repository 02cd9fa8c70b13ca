/*
 * Finds connector orders that are imported but not yet fully delivered, reads their invoices from
 * the accounting system over ODBC, and writes the newly invoiced quantities as rows of a delimited
 * delivery text file. runRoutine drives the stages, and the continueProcess and
 * continueAttemptingDelivery flags gate each stage on the ones before it. Invoice lines are
 * matched to order lines by product code and purchase order line number, and only order lines
 * whose quantity becomes exactly covered produce file rows. The file is written to the audit
 * directory first and then copied to the delivery directory. Only after that are the new delivery
 * records and the fully delivered orders saved to the local database, and a summary email is sent
 * if the routine is set up for one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.IO;
using System.Data.Odbc;

using EcommerceStandardsDocuments;
using ConnectorLibrary;

namespace AdaptorEllanor29
{
    /// <summary>
    /// Holds no state of its own; every value passes between the static methods through parameters
    /// and out arguments, so the class can be used by several routines at once without shared
    /// fields.
    /// </summary>
    public class AdaptorRoutineTextFileOrderProductDelivery
    {

        // METHODS

        public static WebResult runRoutine(AccountingAdaptorRoutine routine, string databaseConnectionString, AdaptorEllanor29 adaptor)
        {
            // The result starts with status 0 and a generic failure message; later stages
            // overwrite the message, so the caller sees the message from the last stage that ran.
            WebResult adaptorRoutineResult = new WebResult();
            bool continueProcess = true;

            adaptorRoutineResult.resultStatus = 0;
            adaptorRoutineResult.message = "The adaptor routine was not found or could not be run.";
            // The email status starts as a failure and is raised step by step (orange, then green)
            // only as file creation and database recording succeed.
            string sendEmailNotificationStatus = "<span style=\"color:red\">Delivery file failed to be Generated.</span>";
            string sendEmailNotificationRoutineBodyHTML = "";
            string sendEmailNotificationTo = "";
            // Stays null unless the undelivered-order query succeeds; the file stage and the
            // email's order count both check for null before using it.
            List<AdaptorRecordOrderSale> sendEmailNotificationOrdersNotDelivered = null;
            string outputFileLocation = "";
            string outputFileLocationAudit = "";
            bool sendEmailNotification = false;
            int sendEmailNotificationOrdersDelivered = 0;
            // A single timestamp is taken once so the file name, the delivery file ID and any
            // "deliveryFileDateTime" cells in the file all carry the same time.
            DateTime deliveryFileDateTime = DateTime.Now;
            // Provisional ID without the configured prefix; it is rebuilt with the
            // deliveryFileIDPrefix setting once all settings are known to exist.
            string deliveryFileNameID = deliveryFileDateTime.ToString("yyyyMMddHHmmss");
            bool deliveryFileGenerated = false;
            string outputFileName = "";
            int sendEmailNotificationProductLinesDelivered = 0;

            // check that all the required settings are configured in the routine

            try
            {
                MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Checking routine for all required settings.", "", MessageLogEvent.DEBUG);
                AccountingAdaptorRoutineProperty value;
                // Every setting read by key further down must appear here, because the later reads
                // use the dictionary indexer, which throws on a missing key instead of returning a
                // default.
                string[] requiredProperties = new string[] {
                    "textFileDeliveriesFolderLocation",
                    "deliveryFileNamePrefix",
                    "textFileDeliveriesAuditFolderLocation",
                    "sendDeliveryNotifcation",
                    "notificationEmailAddress",
                    "dateDataFieldFormat",
                    "deliveryFileExtension",
                    "dataFieldCellEncloser",
                    "dataFieldCellEscaper",
                    "dataFieldDelimiter",
                    "dataRowDelimiter",
                    "deliveryFileIDPrefix"
                };
                // The loop does not stop at the first gap, so the log lists each missing setting
                // in a single run.
                for (int i = 0; i < requiredProperties.Length; i++)
                {
                    if (!routine.routineProperties.TryGetValue(requiredProperties[i], out value))
                    {
                        MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Unable to run \"" + routine.routineLabel + "\" due to settings that cannot be found. Please notify us about this issue.", "Property not found: " + requiredProperties[i], MessageLogEvent.ERROR);
                        adaptorRoutineResult.message = "Unable to run \"" + routine.routineLabel + "\" due to settings that cannot be found. Please notify us about this issue.";
                        continueProcess = false;
                    }
                }
            }
            catch (Exception ex)
            {
                adaptorRoutineResult.message = "An error occurred while trying to run \"" + routine.routineLabel + "\" routine, the routine has been aborted. Error Message: " + ex.Message;
                sendEmailNotificationRoutineBodyHTML += adaptorRoutineResult.message;
                MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "An error occurred while trying to run \"" + routine.routineLabel + "\" routine.", "Error Message: " + ex.Message, MessageLogEvent.ERROR);
            }

            // check that the directory for text files exists

            if (continueProcess)
            {
                // The indexer is reached only when the check above found every required setting.
                outputFileLocation = routine.routineProperties["textFileDeliveriesFolderLocation"].propertyValue;
                MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Checking the directory where order delivery text files are saved to.", "Directory: " + outputFileLocation, MessageLogEvent.DEBUG);
                // Directory.Exists returns false both when the path is missing and when the
                // process lacks permission to see it, so the one message covers both cases.
                if (!Directory.Exists(outputFileLocation))
                {
                    adaptorRoutineResult.message = "Unable to run \"" + routine.routineLabel + "\" routine due to the order delivery text file directory not existing or not having permissions to be viewed. Directory: " + outputFileLocation;
                    MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Unable to run \"" + routine.routineLabel + "\" routine due to the order delivery text file directory not existing or not having permissions to be viewed.", "Directory: " + outputFileLocation, MessageLogEvent.ERROR);
                    continueProcess = false;
                }
            }

            // check that the directory for text files to be saved to for auditing purposes exists

            if (continueProcess)
            {
                outputFileLocationAudit = routine.routineProperties["textFileDeliveriesAuditFolderLocation"].propertyValue;
                MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Checking the directory where order delivery text files are duplicated to for auditing purposes.", "Directory: " + outputFileLocationAudit, MessageLogEvent.DEBUG);
                if (!Directory.Exists(outputFileLocationAudit))
                {
                    adaptorRoutineResult.message = "Unable to run \"" + routine.routineLabel + "\" routine due to the order delivery auditing text file directory not existing or not having permissions to be viewed. Directory: " + outputFileLocationAudit;
                    MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Unable to run \"" + routine.routineLabel + "\" routine due to the order delivery auditing text file directory not existing or not having permissions to be viewed.", "Directory: " + outputFileLocationAudit, MessageLogEvent.ERROR);
                    continueProcess = false;
                }
            }

            // check that there are fields for data to be added to in the text file

            if (continueProcess)
            {
                // Each routine data field becomes one column of the file, so with no fields there
                // would be nothing to write.
                if (routine.routineDataFields.Count == 0)
                {
                    continueProcess = false;
                    adaptorRoutineResult.message = "An error occurred while trying to run \"" + routine.routineLabel + "\" routine, the routine has been aborted. No fields have been defined for the delivery text file.";
                    sendEmailNotificationRoutineBodyHTML += adaptorRoutineResult.message;
                    MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "An error occurred while trying to run \"" + routine.routineLabel + "\" routine.", "No fields have been defined for the delivery text file.", MessageLogEvent.ERROR);
                }
            }

            // check if an email address is configured, and if so, if the details of the routine run should also be emailed

            sendEmailNotificationTo = routine.routineProperties["notificationEmailAddress"].propertyValue.Trim();
            // Notification needs three things: the run passed the checks above, the flag setting
            // reads "true" after trimming and lower-casing (so " True " qualifies), and the
            // address is not blank.
            if (continueProcess && routine.routineProperties["sendDeliveryNotifcation"].propertyValue.Trim().ToLower() == "true" && !String.IsNullOrWhiteSpace(sendEmailNotificationTo))
            {
                sendEmailNotification = true;
            }

            // obtain all new orders from the connector database

            if (continueProcess)
            {
                // Selects only this adaptor's orders that are flagged as imported and not yet
                // fully delivered; the adaptor ID is joined into the SQL text as a number.
                dbResult dataImportOrders = LocalDatabaseConnector.executeQuery("SELECT AdaptorOrderSale_id FROM adaptor_order_sale WHERE IsProductsDelivered='N' AND Imported='Y' AND ConnectorAdaptor_id=" + adaptor.connectorAdaptorID, ConnectorHostConfig.localDataSourceLocation);
                if (dataImportOrders.result)
                {
                    sendEmailNotificationOrdersNotDelivered = new List<AdaptorRecordOrderSale>();
                    foreach (DataRow orderrow in dataImportOrders.resultSet.Rows)
                    {
                        // Each ID is loaded as a full order record. A null result stops the later
                        // stages, but the loop keeps loading the remaining IDs into the list.
                        AdaptorRecordOrderSale webOrder = AdaptorRecordOrderSale.getWebDataOrderFromDatabase(Convert.ToInt32(orderrow[0]), ConnectorHostConfig.localDataSourceLocation);
                        if (webOrder != null)
                        {
                            sendEmailNotificationOrdersNotDelivered.Add(webOrder);
                        }
                        else
                        {
                            // an error occurred
                            continueProcess = false;
                            adaptorRoutineResult.message = "An error occurred while trying to run \"" + routine.routineLabel + "\" routine, the routine has been aborted. The details of an undelivered order could not be obtained from the connector. Web Order ID: " + orderrow[0].ToString();
                            sendEmailNotificationRoutineBodyHTML += adaptorRoutineResult.message;
                            adaptorRoutineResult.resultStatus = WebResult.WEB_RESULT_STATUS_FAIL;
                            MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "An error occurred while trying to run \"" + routine.routineLabel + "\" routine.", "No details of an undelivered order could be obtained from the connector. Web Order ID: " + orderrow[0].ToString(), MessageLogEvent.ERROR);
                        }
                    }
                }
                else
                {
                    continueProcess = false;
                    adaptorRoutineResult.message = "An error occurred while trying to run \"" + routine.routineLabel + "\" routine, the routine has been aborted. No undelivered orders could be obtained from the connector. Error: " + dataImportOrders.message;
                    sendEmailNotificationRoutineBodyHTML += adaptorRoutineResult.message;
                    adaptorRoutineResult.resultStatus = WebResult.WEB_RESULT_STATUS_FAIL;
                    MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "An error occurred while trying to run \"" + routine.routineLabel + "\" routine.", "No undelivered orders could not be obtained from the connector. Error: " + dataImportOrders.message, MessageLogEvent.ERROR);
                }
            }
            else
            {
                // Reached when an earlier check stopped the run, so the returned status reports
                // failure even though no database work was tried.
                adaptorRoutineResult.resultStatus = WebResult.WEB_RESULT_STATUS_FAIL;
            }

            // wherein an order is found, attempt to obtain corresponding accounting order and invoice, then check if deliverable

            if (continueProcess && sendEmailNotificationOrdersNotDelivered != null)
            {
                MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Iterating through undelivered orders.", "", MessageLogEvent.DEBUG);
                // Once cleared, this skips every remaining order and the file stage, so one bad
                // order blocks the whole file for this run.
                bool continueAttemptingDelivery = true;
                // Keyed by salesOrderNumber; Dictionary.Add throws if two undelivered orders share
                // the same number.
                Dictionary<string, List<WebDataAccountRecord>> webAccountInvoices = new Dictionary<string, List<WebDataAccountRecord>>();
                // Maps a sale line's internal ID to the deliveries created for it. Only lines
                // whose quantity becomes exactly covered are added, and this map is what gets
                // saved to the local database after the file is placed.
                Dictionary<int, List<ESDRecordOrderProductDelivery>> orderJSONDeliveryUpdated = new Dictionary<int, List<ESDRecordOrderProductDelivery>>();
                // One tuple per new delivery, holding the order, sale line, delivery, invoice line
                // and invoice; each tuple becomes exactly one row in the file.
                List<Tuple<AdaptorRecordOrderSale, ESDRecordOrderSaleLine, ESDRecordOrderProductDelivery, WebDataAccountRecordLine, WebDataAccountRecord>> invoiceProductDeliveryLines = new List<Tuple<AdaptorRecordOrderSale, ESDRecordOrderSaleLine, ESDRecordOrderProductDelivery, WebDataAccountRecordLine, WebDataAccountRecord>>();

                int sendEmailNotificationUndeliveredCount = sendEmailNotificationOrdersNotDelivered.Count();
                // Settings store control characters as typed escapes, so a configured value of the
                // four characters \r\n becomes a real carriage return and line feed; the same
                // applies to the next three settings.
                string deliveryFileNameDataRowDelimiter = routine.routineProperties["dataRowDelimiter"].propertyValue.Replace("\\r", "\r").Replace("\\n", "\n").Replace("\\t", "\t");
                string deliveryFileNameDataFieldCellDelimiter = routine.routineProperties["dataFieldDelimiter"].propertyValue.Replace("\\r", "\r").Replace("\\n", "\n").Replace("\\t", "\t");
                string deliveryFileNameDataFieldCellEscaper = routine.routineProperties["dataFieldCellEscaper"].propertyValue.Replace("\\r", "\r").Replace("\\n", "\n").Replace("\\t", "\t");
                string deliveryFileNameDataFieldCellEncloser = routine.routineProperties["dataFieldCellEncloser"].propertyValue.Replace("\\r", "\r").Replace("\\n", "\n").Replace("\\t", "\t");
                // The file ID is the configured prefix followed by the 14-digit timestamp, for
                // example a prefix "D" gives "D" plus yyyyMMddHHmmss.
                deliveryFileNameID = routine.routineProperties["deliveryFileIDPrefix"].propertyValue + deliveryFileDateTime.ToString("yyyyMMddHHmmss");
                foreach (AdaptorRecordOrderSale adaptorOrderSaleRecordEntry in sendEmailNotificationOrdersNotDelivered)
                {
                    ESDRecordOrderSale orderSaleRecord = adaptorOrderSaleRecordEntry.esdOrderSaleRecord;
                    // After a hard failure, later orders are neither checked nor given a summary
                    // table in the email.
                    if (continueAttemptingDelivery)
                    {
                        List<WebDataAccountRecord> accountOrderWithInvoices = new List<WebDataAccountRecord>();
                        bool orderModifiedWithOrderQuantityDeliveries = true;
                        bool invoicesExistForOrder = false;
                        int numOrderProductLinesDeliveredPerOrder = 0;
                        string accountingOrderInvoicesResultMessage = "";
                        MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Attempting to obtain " + adaptor.CONNECTOR_EXTERNAL_NAME + " invoices for an undelivered order.", "Internal Order ID: " + orderSaleRecord.internalID, MessageLogEvent.DEBUG);
                        // The helper returns the failure status on error, or else a status equal
                        // to the number of invoices found, so 0 means the query worked but found
                        // no invoices.
                        WebResult invoicesResult = getAccountingOrderInvoices(orderSaleRecord.salesOrderCode, orderSaleRecord.customerAccountCode, databaseConnectionString, adaptor, out accountOrderWithInvoices);
                        if (invoicesResult.resultStatus != WebResult.WEB_RESULT_STATUS_FAIL)
                        {
                            if (invoicesResult.resultStatus > 0)
                            {
                                invoicesExistForOrder = true;
                            }
                            else
                            {
                                // An order with no invoices is not an error for the run: it gets a
                                // message, keeps its undelivered flag and is tried again on a
                                // later run.
                                accountingOrderInvoicesResultMessage = "No invoices exist in " + adaptor.CONNECTOR_EXTERNAL_NAME + " for the order. Internal Order ID: " + orderSaleRecord.internalID;
                                adaptorRoutineResult.message = accountingOrderInvoicesResultMessage;
                                MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Unable to include order products to the order delivery file since no " + adaptor.CONNECTOR_EXTERNAL_NAME + " invoices exist for an order.", " Internal Order ID: " + orderSaleRecord.internalID, MessageLogEvent.ERROR);
                            }
                        }
                        else
                        {
                            accountingOrderInvoicesResultMessage = "Unable to obtain invoices from " + adaptor.CONNECTOR_EXTERNAL_NAME + " that correspond with the order. Error: " + invoicesResult.message + " Internal Order ID: " + orderSaleRecord.internalID;
                            adaptorRoutineResult.message = accountingOrderInvoicesResultMessage;
                            MessageLogEvent.addMessage(adaptor.CONNECTOR_EXTERNAL_NAME, "Unable to obtain invoices from " + adaptor.CONNECTOR_EXTERNAL_NAME + " that correspond with an order.", "Error: " + invoicesResult.message + " Internal Order ID: " + orderSaleRecord.internalID, MessageLogEvent.ERROR);
                            // An accounting read failure ends the order loop at once through the
                            // break, so this order gets no summary table and no file is produced.
                            continueAttemptingDelivery = false;
                            break;
                        }
                        if (invoicesExistForOrder)
                        {
                            MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Validating order product quantities against the " + adaptor.CONNECTOR_EXTERNAL_NAME + " invoice lines.", " Internal Order ID: " + orderSaleRecord.salesOrderNumber, MessageLogEvent.DEBUG);
                            // Only orders that have invoices are stored here.
                            webAccountInvoices.Add(orderSaleRecord.salesOrderNumber, accountOrderWithInvoices);

                            // iterate through ordered quantities, comparing to quantities in invoices that have not been associated with a delivery

                            Dictionary<Tuple<WebDataAccountRecordLine, WebDataAccountRecord>, decimal> invoiceLineProductQuantities = new Dictionary<Tuple<WebDataAccountRecordLine, WebDataAccountRecord>, decimal>();
                            // Builds the quantity each invoice line can deliver: ordered minus
                            // backordered. For example, ordered 10 with 3 backordered gives 7. If
                            // the same key appears again, the amounts are added together.
                            foreach (WebDataAccountRecord invoice in accountOrderWithInvoices)
                            {
                                foreach (WebDataAccountRecordLine invoiceLine in invoice.recordLines)
                                {
                                    Tuple<WebDataAccountRecordLine, WebDataAccountRecord> keyLine = Tuple.Create<WebDataAccountRecordLine, WebDataAccountRecord>(invoiceLine, invoice);
                                    decimal orderLineQuantity = 0;
                                    if (invoiceLineProductQuantities.ContainsKey(keyLine))
                                    {
                                        orderLineQuantity = invoiceLineProductQuantities[keyLine];
                                    }
                                    invoiceLineProductQuantities[keyLine] = orderLineQuantity + invoiceLine.quantityOrdered - invoiceLine.quantityBackordered;
                                }
                            }

                            // Picks the sale lines still short of their ordered quantity. For
                            // example, 10 ordered with existing deliveries of 4 and 2 (6 in total)
                            // is kept, while 10 ordered with 10 delivered is skipped.
                            List<ESDRecordOrderSaleLine> orderLinesDeliveriesNeeded = new List<ESDRecordOrderSaleLine>();
                            foreach (ESDRecordOrderSaleLine saleLine in orderSaleRecord.lines)
                            {
                                decimal aggregateSaleLineQuantity = 0;
                                foreach (ESDRecordOrderProductDelivery productDelivery in saleLine.productDeliveries)
                                {
                                    aggregateSaleLineQuantity = aggregateSaleLineQuantity + productDelivery.quantity;
                                }
                                if (aggregateSaleLineQuantity < saleLine.quantity)
                                {
                                    orderLinesDeliveriesNeeded.Add(saleLine);
                                }
                            }
                            foreach (ESDRecordOrderSaleLine saleLine in orderLinesDeliveriesNeeded)
                            {
                                // This total starts from the existing deliveries, summed once per
                                // sale line, and the inner loop stops early when it finds a
                                // delivery already recorded against that invoice line.
                                decimal aggregateAccountingLineQuantity = saleLine.productDeliveries.Sum(d => d.quantity);
                                List<ESDRecordOrderProductDelivery> productTextFileDeliveryEntries = new List<ESDRecordOrderProductDelivery>();
                                List<Tuple<AdaptorRecordOrderSale, ESDRecordOrderSaleLine, ESDRecordOrderProductDelivery, WebDataAccountRecordLine, WebDataAccountRecord>> productTextFileRecordDataEntries = new List<Tuple<AdaptorRecordOrderSale, ESDRecordOrderSaleLine, ESDRecordOrderProductDelivery, WebDataAccountRecordLine, WebDataAccountRecord>>();
                                // Each invoice line of every invoice for the order is checked
                                // against the current sale line.
                                foreach (KeyValuePair<Tuple<WebDataAccountRecordLine, WebDataAccountRecord>, decimal> ordProWebAccQua in invoiceLineProductQuantities)
                                {
                                    Tuple<WebDataAccountRecordLine, WebDataAccountRecord> orderProductKeys = ordProWebAccQua.Key;
                                    decimal orderProductQuanttity = ordProWebAccQua.Value;
                                    // Matching ignores case. The invoice line's reference code,
                                    // read from DIL_USER0 in the accounting query, must equal the
                                    // order's purchase order line number, so two lines with the
                                    // same product stay separate.
                                    if (orderProductKeys.Item1.lineItemCode.ToUpper() == saleLine.productCode.ToUpper() && orderProductKeys.Item1.referenceLineCode.ToUpper() == saleLine.purchaseOrderLineNumber.ToUpper())
                                    {
                                        // Product Code on Order Line and Invoice Line match, and Link Order Line to Invoice Line matches

                                        bool existingProductDelivered = false;
                                        foreach (ESDRecordOrderProductDelivery entry in saleLine.productDeliveries)
                                        {
                                            // An earlier delivery is identified by invoice number
                                            // plus invoice line sequence; if one exists, this
                                            // invoice line is not counted a second time.
                                            if (entry.invoiceCode.ToUpper() == orderProductKeys.Item2.recordID.ToUpper() && entry.invoiceLineCode.ToUpper() == orderProductKeys.Item1.lineItemID.ToUpper())
                                            {
                                                existingProductDelivered = true;
                                                break;
                                            }
                                        }
                                        if (!existingProductDelivered)
                                        {
                                            // Delivery quantity Order Line is not known against invoice, add as one
                                            ESDRecordOrderProductDelivery newOrderProductDelivery = new ESDRecordOrderProductDelivery();
                                            // The delivery takes the invoice line's whole
                                            // available quantity; the comparison below decides
                                            // whether that amount fits the order line.
                                            newOrderProductDelivery.quantity = orderProductQuanttity;
                                            DateTime Jan1st1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                                            // Stored as milliseconds from the Unix epoch. DateTime
                                            // subtraction ignores Kind, so this counts up to the
                                            // local clock time, and adding the value back to the
                                            // same epoch when the file is built prints that same
                                            // clock time.
                                            newOrderProductDelivery.deliveryDate = (long)DateTime.Now.Subtract(Jan1st1970).TotalMilliseconds;
                                            newOrderProductDelivery.invoiceCode = orderProductKeys.Item2.recordID;
                                            newOrderProductDelivery.invoiceLineCode = orderProductKeys.Item1.lineItemID;
                                            productTextFileRecordDataEntries.Add(Tuple.Create<AdaptorRecordOrderSale, ESDRecordOrderSaleLine, ESDRecordOrderProductDelivery, WebDataAccountRecordLine, WebDataAccountRecord>(adaptorOrderSaleRecordEntry, saleLine, newOrderProductDelivery, orderProductKeys.Item1, orderProductKeys.Item2));

                                            aggregateAccountingLineQuantity = aggregateAccountingLineQuantity + orderProductQuanttity;
                                            productTextFileDeliveryEntries.Add(newOrderProductDelivery);
                                        }

                                    }
                                }
                                // For example, with 10 ordered and 4 already delivered: 6 newly
                                // invoiced makes 10 and is recorded; 3 makes 7, so the new
                                // deliveries are dropped for now and the order is not marked
                                // delivered; 8 makes 12 and stops the run.
                                if (aggregateAccountingLineQuantity < saleLine.quantity)
                                {
                                    orderModifiedWithOrderQuantityDeliveries = false;
                                }
                                else if (aggregateAccountingLineQuantity == saleLine.quantity)
                                {
                                    // The indexer replaces any earlier entry for this sale line
                                    // ID, and the file rows are only added here, so partially
                                    // covered lines never reach the file.
                                    orderJSONDeliveryUpdated[Convert.ToInt32(saleLine.internalID)] = productTextFileDeliveryEntries;
                                    invoiceProductDeliveryLines.AddRange(productTextFileRecordDataEntries);
                                    numOrderProductLinesDeliveredPerOrder++;
                                }
                                else if (aggregateAccountingLineQuantity > saleLine.quantity)
                                {
                                    accountingOrderInvoicesResultMessage = "Unable to generate a delivery file since the invoiced quantities for an order are more than the ordered amount for a product, Internal Order ID: " + orderSaleRecord.internalID + " Product Item ID: " + saleLine.productCode + " Order Quantity: " + saleLine.quantity + " Invoice Quantity: " + aggregateAccountingLineQuantity;
                                    adaptorRoutineResult.message = accountingOrderInvoicesResultMessage;
                                    MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Unable to generate a delivery file since the invoiced quantities for an order are more than the ordered amount for a product.", "Internal Order ID: " + orderSaleRecord.internalID + " Product Item ID: " + saleLine.productCode + " Order Quantity: " + saleLine.quantity + " Invoice Quantity: " + aggregateAccountingLineQuantity, MessageLogEvent.ERROR);
                                    // Clearing the flag blocks the file and all later orders. The
                                    // remaining lines of this order are still compared, but their
                                    // rows are never written because the file stage checks this
                                    // flag.
                                    continueAttemptingDelivery = false;
                                    numOrderProductLinesDeliveredPerOrder = 0;
                                }
                            }

                            // The order is marked delivered only if every line that needed
                            // delivery was exactly covered. An order with no short lines at all
                            // keeps the flag true and is marked too.
                            if (continueAttemptingDelivery & orderModifiedWithOrderQuantityDeliveries)
                            {
                                // This changes only the in-memory record; it is saved to the
                                // database later, and only if the file is placed and the delivery
                                // records are stored.
                                orderSaleRecord.isProductsDelivered = "Y";
                            }
                        }

                        // Appends one HTML table per processed order, including orders without
                        // invoices, showing the line count and whether the order is now fully
                        // delivered.
                        sendEmailNotificationRoutineBodyHTML += "<table width=\"640\" align=\"center\" style=\"background-color: #ffffff;\"><tr><td width=\"150\" align=\"right\"><b>Order:</b></td><td></td></tr>" +
                            "<tr><td align=\"right\">Order Code:</td><td>" + orderSaleRecord.salesOrderCode + "</td></tr>" +
                            "<tr><td align=\"right\">Purchase Order Number:</td><td>" + orderSaleRecord.purchaseOrderNumber + "</td></tr>" +
                            "<tr><td align=\"right\">Connector Internal ID:</td><td>" + orderSaleRecord.internalID + "</td></tr>" +
                            "<tr><td align=\"right\">Product Lines Delivered Count:</td><td>" + numOrderProductLinesDeliveredPerOrder + "</td></tr>" +
                            "<tr><td align=\"right\">All Product Lines Delivered:</td><td>" + (orderSaleRecord.isProductsDelivered == "Y" ? "<span style=\"color:green\">Yes</span>" : "<span style=\"color:orange\">No</span>") + "</td></tr>" +
                            "<tr><td align=\"right\">Message:</td><td>" + accountingOrderInvoicesResultMessage + "</td></tr></table><hr/>";
                    }
                }

                // GENERATE THE text file

                if (continueAttemptingDelivery)
                {
                    MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Attempting to generate product delivery file.", "", MessageLogEvent.DEBUG);
                    // With no exactly covered lines there is nothing to write, so no empty file is
                    // created and the email status shows orange.
                    if (invoiceProductDeliveryLines.Count > 0)
                    {
                        DataTable textFileDataTable = null;
                        string[] headerColumns = null;

                        sendEmailNotificationProductLinesDelivered = invoiceProductDeliveryLines.Count;

                        try
                        {
                            // The name is the file prefix, the file ID, a dot and the extension,
                            // for example "DEL_" plus the ID plus ".csv"; the same name is used in
                            // both directories.
                            outputFileName = routine.routineProperties["deliveryFileNamePrefix"].propertyValue + deliveryFileNameID + "." + routine.routineProperties["deliveryFileExtension"].propertyValue;

                            string errorMessage = "";
                            // Builds the header and row data in memory first, so a failure while
                            // converting a cell stops the run before anything is written to disk.
                            if (tryGenerateOrderDeliveryFileData(deliveryFileDateTime, deliveryFileNameID, routine.routineDataFields, invoiceProductDeliveryLines, out textFileDataTable, out headerColumns, out errorMessage))
                            {
                                try
                                {
                                    MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Attempting to save the delivery data to a text file and save it in the audit directory.", " Delivery Audit file: " + outputFileLocationAudit + "/" + outputFileName, MessageLogEvent.DEBUG);
                                    // The file is written to the audit directory with a header row
                                    // (the true argument), using the decoded row, field, encloser
                                    // and escaper strings.
                                    WebResult writeTextFileResult = UtilsDataWriterTextFile.writeTextFile(outputFileLocationAudit + "/" + outputFileName, deliveryFileNameDataRowDelimiter, deliveryFileNameDataFieldCellDelimiter, deliveryFileNameDataFieldCellEncloser, deliveryFileNameDataFieldCellEscaper, true, headerColumns, textFileDataTable);
                                    // Only a status of exactly 1 counts as a successful write.
                                    if (writeTextFileResult.resultStatus == 1)
                                    {

                                        MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "A delivery text file has been generated from an " + adaptor.CONNECTOR_EXTERNAL_NAME + " invoice based on a related order text file, and placed into the audit directory.", "delivery file in Audit Directory: " + outputFileLocationAudit + "/" + outputFileName, MessageLogEvent.DEBUG);

                                        try
                                        {

                                            MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Attempting to copy the delivery text file from the audit directory to the delivery directory.", " Delivery Audit file: " + outputFileLocationAudit + "/" + outputFileName + " delivery Directory: " + outputFileLocation, MessageLogEvent.DEBUG);
                                            // The delivery copy is taken from the audit file so
                                            // both directories hold identical content; overwrite
                                            // is true, so a file with the same name is replaced.
                                            System.IO.File.Copy(outputFileLocationAudit + "/" + outputFileName, outputFileLocation + "/" + outputFileName, true);

                                            // This flag is set only after the copy succeeds, and
                                            // it alone allows the deliveries to be recorded in the
                                            // connector database.
                                            deliveryFileGenerated = true;
                                            adaptorRoutineResult.message = "Routine Successfully completed.";

                                            MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "An order-products delivery text file has been successfully generated from the adaptor routine: " + routine.routineLabel, "delivery File: " + outputFileLocation + "/" + outputFileName + " Routine: " + routine.routineLabel + " Adaptor: " + adaptor.connectorKey, MessageLogEvent.INFO);

                                        }
                                        catch (Exception ex)
                                        {
                                            adaptorRoutineResult.message = "Unable to copy the delivery file from the audit directory to the delivery directory";

                                            MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Unable to copy the delivery file from the audit directory to the delivery directory.", "Error: " + ex.Message + " delivery Audit file: " + outputFileLocationAudit + "/" + outputFileName + " delivery Directory: " + outputFileLocation, MessageLogEvent.ERROR);
                                            deliveryFileGenerated = false;
                                        }
                                    }
                                    else
                                    {
                                        adaptorRoutineResult.message = "Unable to save the delivery file to the audit directory.";

                                        MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Unable to save the delivery file to the audit directory.", "Error: " + writeTextFileResult.message + " Delivery Audit file: " + outputFileLocationAudit + "/" + outputFileName, MessageLogEvent.ERROR);
                                        deliveryFileGenerated = false;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    adaptorRoutineResult.message = "Unable to save the delivery file to the audit directory.";
                                    MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Unable to save the delivery file to the audit directory.", "Error: " + ex.Message + " Delivery Audit file: " + outputFileLocationAudit + "/" + outputFileName, MessageLogEvent.ERROR);
                                    deliveryFileGenerated = false;
                                }
                            }
                            else
                            {
                                adaptorRoutineResult.message = errorMessage;
                                MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Unable to generate invoice line data for the delivery file.", "Error: " + errorMessage, MessageLogEvent.ERROR);
                                deliveryFileGenerated = false;
                            }
                        }
                        catch (Exception ex)
                        {
                            adaptorRoutineResult.message = "Unable to generate data for the delivery file. Error: " + ex.Message;
                            MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Unable to generate invoice data for the delivery file.", "Error: " + ex.Message, MessageLogEvent.ERROR);
                            deliveryFileGenerated = false;
                        }
                    }
                    else
                    {
                        // No file is produced here, and deliveryFileGenerated stays false, so the
                        // database step below is skipped.
                        sendEmailNotificationStatus = "<span style=\"color:orange\">No new product quantites delivered.</span>";
                        adaptorRoutineResult.message = "No new ordered quantites could be found for the order in " + adaptor.CONNECTOR_EXTERNAL_NAME + " invoices.";
                        MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "No new delivery quantites exist, so no delivery file will be generated.", "", MessageLogEvent.INFO);
                    }

                    // RECORD THE deliveries in the connector

                    if (deliveryFileGenerated)
                    {
                        // The status is first lowered to "not tracked" so that, if saving the
                        // deliveries fails, the email shows that the file exists without matching
                        // records.
                        sendEmailNotificationStatus = "<span style=\"color:orange\">Delivery file generated but not tracked in connector.</span>";

                        // update orders

                        dbResult result = AdaptorRecordOrderSale.insertWebOrderProductDeliveriesToDatabase(orderJSONDeliveryUpdated, ConnectorHostConfig.localDataSourceLocation);
                        if (result.result)
                        {
                            // On this path the status was still 0, so a successful save raises it
                            // to 1.
                            adaptorRoutineResult.resultStatus++;
                            MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Product delivery records have been added to the orders.", "", MessageLogEvent.DEBUG);
                        }
                        else
                        {
                            adaptorRoutineResult.message = "Unable to record delivery quantities against the ordered products in the connector. Error: " + result.message;
                            MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Unable to add product delivery records to the order.", "Error: " + result.message, MessageLogEvent.ERROR);
                        }

                        // update orders

                        if (result.result)
                        {
                            sendEmailNotificationStatus = "<span style=\"color:green\">Delivery file generated.</span>";
                            bool DeliveriesMarkedAdded = true;
                            // Only orders marked "Y" in memory during matching are written back;
                            // the others keep their undelivered flag and are queried again next
                            // run.
                            foreach (AdaptorRecordOrderSale adaptorWebOrder in sendEmailNotificationOrdersNotDelivered)
                            {
                                ESDRecordOrderSale orderSaleRecord = adaptorWebOrder.esdOrderSaleRecord;
                                if (orderSaleRecord.isProductsDelivered == "Y")
                                {
                                    dbResult updateStatement = AdaptorRecordOrderSale.updateWebOrderToDatabase(adaptorWebOrder, ConnectorHostConfig.localDataSourceLocation);
                                    if (updateStatement.result)
                                    {
                                        sendEmailNotificationOrdersDelivered++;
                                        MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "An order has now been marked with all products being delivered.", "Internal Order ID: " + orderSaleRecord.internalID, MessageLogEvent.DEBUG);
                                    }
                                    else
                                    {
                                        // A failed update does not stop the loop, so the other
                                        // orders are still updated and the email reports the
                                        // partial result.
                                        sendEmailNotificationStatus = "<span style=\"color:red\">Delivery file generated but order status not updated.</span>";
                                        adaptorRoutineResult.message = "Unable marked an order as having all its products delivered, please manually do this in the connector.";
                                        MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Unable marked an order as having all its products delivered, please manually do this in the connector.", "Internal Order ID: " + orderSaleRecord.internalID, MessageLogEvent.ERROR);
                                        DeliveriesMarkedAdded = false;
                                    }

                                }
                            }
                            // The final success message and green status are used only when every
                            // order update succeeded.
                            if (DeliveriesMarkedAdded)
                            {
                                adaptorRoutineResult.message = "Routine succesfully generated out a delivery file.";
                                sendEmailNotificationStatus = "<span style=\"color:green\">Delivery file successfully generated.</span>";
                            }
                        }
                        
                    }
                }
            }

            // Send email notification

            if (sendEmailNotification)
            {
                MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Attempting to send out an email notification for the \"" + routine.routineLabel + "\" routine.", "Routine: " + routine.routineLabel + " SMTP: " + ConnectorHostConfig.connectorProperties["EmailSMTP"] + " To Email Addresses: " + routine.routineProperties["notificationEmailAddress"].propertyValue + " From Email Address: " + ConnectorHostConfig.connectorProperties["EmailFromAddress"], MessageLogEvent.DEBUG);

                // The subject prefix comes from the host configuration, while the SMTP server,
                // credentials, port, SSL setting and sender address used for sending come from the
                // adaptor.
                string emailNotificationSubject = ConnectorHostConfig.connectorProperties["EmailSubjectPrefix"] + routine.routineLabel + " routine results";
                // Replaces the body with a summary header and then adds the per-order tables and
                // any error text gathered earlier, so those details appear below the totals.
                sendEmailNotificationRoutineBodyHTML = "The " + routine.routineLabel + " routine has been just been run.<br/>" +
                    "Below are the results of orders being attempted to have deliveries generated for ordered quantities, based on related invoices in " + adaptor.CONNECTOR_EXTERNAL_NAME + ".<br/><br/>" +
                    "Delivery File Generated: <b>" + (deliveryFileGenerated ? "Yes" : "No") + "</b><br/>" +
                    "Orders With Undelivered Products: <b>" + (sendEmailNotificationOrdersNotDelivered != null ? sendEmailNotificationOrdersNotDelivered.Count : 0) + "</b><br/>" +
                    "Orders Now Fully Delivered: <b>" + sendEmailNotificationOrdersDelivered + "</b><br/>" +
                    "Delivery Files Directory: <b>" + outputFileLocation + "</b><br/>" +
                    "Delivery Files Audit Directory: <b>" + outputFileLocationAudit + "</b><br/>" +
                    "Delivery File: " + outputFileName + "</b><br/>" +
                    "File Lines: " + sendEmailNotificationProductLinesDelivered + "</b><br/>" +
                    "Delivery File Status: " + sendEmailNotificationStatus + "</b><br/>" +
                    "Message: " + adaptorRoutineResult.message + "</b><br/><br/>" + sendEmailNotificationRoutineBodyHTML;
                // Reuses the sending routine of the order import routine and passes the configured
                // address string as stored, without the trimming used in the check above.
                WebResult result = AdaptorRoutineTextFileOrderImport.sendEmailNotification(adaptor.emailSMTP, adaptor.emailSMTPUser, adaptor.emailSMTPPass, adaptor.emailSMTPEnableSSL, adaptor.emailSMTPPort, routine.routineProperties["notificationEmailAddress"].propertyValue, adaptor.emailFromAddress, emailNotificationSubject, sendEmailNotificationRoutineBodyHTML);
                // A failed send is only logged; it does not change the result returned to the
                // caller.
                if (result.resultStatus == 1)
                {
                    MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "An email notification has been sent out for the \"" + routine.routineLabel + "\" routine.", "Routine: " + routine.routineLabel, MessageLogEvent.DEBUG);
                }
                else
                {
                    MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "An error occurred while trying to send out an email notification for the \"" + routine.routineLabel + "\" routine.", "Routine: " + routine.routineLabel + " Error: " + result.message, MessageLogEvent.ERROR);
                }

            }

            // The returned status is 0 or 1 when the run got past the early checks, and the fail
            // status when the early checks or the order query failed.
            return adaptorRoutineResult;

        }

        // SUPPORT METHODS

        private static bool tryGenerateOrderDeliveryFileData(DateTime deliveryFileDateTime, string deliveryFileID, List<AccountingAdaptorRoutineField> routineFields, List<Tuple<AdaptorRecordOrderSale, ESDRecordOrderSaleLine, ESDRecordOrderProductDelivery, WebDataAccountRecordLine, WebDataAccountRecord>> invoiceProductDeliveryLines, out DataTable invoiceLinesDataTable, out string[] headerColumns, out string errorMessage)
        {
            
            // The out values are assigned before the try block so the caller always gets usable
            // values, even when this method returns false.
            bool functionResult = true;
            invoiceLinesDataTable = new DataTable();
            // The header names come from each field's destinationField, in field order, and are
            // written as the file's first row.
            headerColumns = new string[routineFields.Count];
            errorMessage = "";
            try
            {
                for (int i = 0; i < routineFields.Count; i++)
                {
                    headerColumns[i] = routineFields[i].destinationField;

                    // Columns are named by their position ("0", "1", ...) because the header text
                    // is passed separately, so duplicate destination names do not clash in the
                    // DataTable.
                    invoiceLinesDataTable.Columns.Add(i.ToString(), typeof(string));
                }

                foreach (Tuple<AdaptorRecordOrderSale, ESDRecordOrderSaleLine, ESDRecordOrderProductDelivery, WebDataAccountRecordLine, WebDataAccountRecord> invoiceProductDeliveryLine in invoiceProductDeliveryLines)
                {
                    WebDataAccountRecordLine invoiceLine = invoiceProductDeliveryLine.Item4;
                    WebDataAccountRecord invoice = invoiceProductDeliveryLine.Item5;
                    ESDRecordOrderSaleLine orderSaleLine = invoiceProductDeliveryLine.Item2;
                    ESDRecordOrderProductDelivery orderSaleDelivery = invoiceProductDeliveryLine.Item3;
                    AdaptorRecordOrderSale webOrder = invoiceProductDeliveryLine.Item1;
                    ESDRecordOrderSale saleOrderRecord = webOrder.esdOrderSaleRecord;
                    
                    // Builds one row per delivery tuple, with one cell per routine field in the
                    // same order as the header columns.
                    string[] dataRow = new string[routineFields.Count];
                    for (int i = 0; i < routineFields.Count; i++)
                    {
                        // The field's sourceField chooses which order, invoice or delivery value
                        // fills the cell; an unknown source name gives an empty cell instead of an
                        // error.
                        switch (routineFields[i].sourceField)
                        {
                            case "orderID":
                                dataRow[i] = convertCellData(saleOrderRecord.salesOrderNumber, routineFields[i].destinationDataType, routineFields[i].destinationDataLength);
                                break;
                            case "orderCode":
                                dataRow[i] = convertCellData(saleOrderRecord.salesOrderCode, routineFields[i].destinationDataType, routineFields[i].destinationDataLength);
                                break;
                            case "orderPONumber":
                                dataRow[i] = convertCellData(saleOrderRecord.purchaseOrderNumber, routineFields[i].destinationDataType, routineFields[i].destinationDataLength);
                                break;
                            case "invoiceAccountingAccountID":
                                dataRow[i] = convertCellData(invoice.accountingAccountID, routineFields[i].destinationDataType, routineFields[i].destinationDataLength);
                                break;
                            case "invoiceProductItemID":
                                dataRow[i] = convertCellData(invoiceLine.lineItemCode, routineFields[i].destinationDataType, routineFields[i].destinationDataLength);
                                break;
                            case "invoiceProductQuantityOrdered":
                                dataRow[i] = convertCellData(invoiceLine.quantityOrdered, routineFields[i].destinationDataType, routineFields[i].destinationDataLength);
                                break;
                            case "invoiceProductQuantityDelivered":
                                dataRow[i] = convertCellData(invoiceLine.quantityDelivered, routineFields[i].destinationDataType, routineFields[i].destinationDataLength);
                                break;
                            case "invoiceProductQuantityBackordered":
                                dataRow[i] = convertCellData(invoiceLine.quantityBackordered, routineFields[i].destinationDataType, routineFields[i].destinationDataLength);
                                break;
                            case "invoiceID":
                                dataRow[i] = convertCellData(invoice.recordID, routineFields[i].destinationDataType, routineFields[i].destinationDataLength);
                                break;
                            case "invoiceDate":
                                // The invoice date is kept as text from the accounting reader and
                                // parsed here with the current culture; text that cannot be parsed
                                // throws and fails the whole file.
                                dataRow[i] = convertCellData(DateTime.Parse(invoice.recordDate), routineFields[i].destinationDataType, routineFields[i].destinationDataLength);
                                break;
                            case "orderProductPurchaseOrderItemID":
                                dataRow[i] = convertCellData(orderSaleLine.purchaseOrderProductCode, routineFields[i].destinationDataType, routineFields[i].destinationDataLength);
                                break;
                            case "orderProductPurchaseOrderLineID":
                                dataRow[i] = convertCellData(orderSaleLine.purchaseOrderLineNumber, routineFields[i].destinationDataType, routineFields[i].destinationDataLength);
                                break;
                            case "orderProductDeliveryDate":
                                DateTime Jan1st1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                                // Reverses the epoch arithmetic used when the delivery was
                                // created, giving back the clock time at which it was recorded.
                                dataRow[i] = convertCellData(Jan1st1970.AddMilliseconds(orderSaleDelivery.deliveryDate), routineFields[i].destinationDataType, routineFields[i].destinationDataLength);
                                break;
                            case "orderProductDeliveryQuantity":
                                dataRow[i] = convertCellData(orderSaleDelivery.quantity, routineFields[i].destinationDataType, routineFields[i].destinationDataLength);
                                break;
                            case "orderProductDeliveryCode":
                                dataRow[i] = convertCellData(orderSaleDelivery.deliveryCode, routineFields[i].destinationDataType, routineFields[i].destinationDataLength);
                                break;
                            case "orderProductDeliveryLineCode":
                                dataRow[i] = convertCellData(orderSaleDelivery.deliveryLineCode, routineFields[i].destinationDataType, routineFields[i].destinationDataLength);
                                break;
                            case "orderProductDeliveryInvoiceCode":
                                dataRow[i] = convertCellData(orderSaleDelivery.invoiceCode, routineFields[i].destinationDataType, routineFields[i].destinationDataLength);
                                break;
                            case "orderProductDeliveryInvoiceLineCode":
                                dataRow[i] = convertCellData(orderSaleDelivery.invoiceLineCode, routineFields[i].destinationDataType, routineFields[i].destinationDataLength);
                                break;
                            case "deliveryFileDateTime":
                                // Every row gets the same run timestamp that is also used in the
                                // file name.
                                dataRow[i] = convertCellData(deliveryFileDateTime, routineFields[i].destinationDataType, routineFields[i].destinationDataLength);
                                break;
                            case "deliveryFileID":
                                dataRow[i] = convertCellData(deliveryFileID, routineFields[i].destinationDataType, routineFields[i].destinationDataLength);
                                break;
                            default:
                                dataRow[i] = "";
                                break;
                        }
                    }
                    // Rows.Add takes an object array; the string array is passed as that array, so
                    // each string fills one column.
                    invoiceLinesDataTable.Rows.Add(dataRow);
                }
            }
            catch(Exception ex)
            {
                errorMessage = "Unable to generate delivery file data, Error: " + ex.Message;
                functionResult = false;
            }
            return functionResult;
        }

        /// <summary>
        /// Formats one cell by the field's data type. The formatting argument is a .NET format
        /// string for numbers and dates, but a maximum character count for any other type.
        /// </summary>
        private static string convertCellData(object cellValue, string dataType, string dataFormatting)
        {
            string result = "";

            switch (dataType)
            {
                case "BOOLEAN":
                    // Convert.ToBoolean accepts a bool, a number, or the text "true"/"false"; the
                    // output is "True" or "False".
                    result = Convert.ToBoolean(cellValue).ToString();
                    break;
                case "INTEGER":
                    if (!string.IsNullOrWhiteSpace(dataFormatting.Trim()))
                    {
                        // Convert.ToInt32 rounds decimals to the nearest whole number with ties to
                        // even, so 2.5 becomes "2" and 3.5 becomes "4" before formatting.
                        result = Convert.ToInt32(cellValue).ToString(dataFormatting);
                    }
                    else
                    {
                        result = Convert.ToInt32(cellValue).ToString();
                    }
                    break;
                case "DECIMAL":
                    if (!string.IsNullOrWhiteSpace(dataFormatting.Trim()))
                    {
                        // With a format of "0.00", a value of 5 becomes "5.00"; with no format,
                        // the decimal keeps its own scale.
                        result = Convert.ToDecimal(cellValue).ToString(dataFormatting);
                    }
                    else
                    {
                        result = Convert.ToDecimal(cellValue).ToString();
                    }
                    break;
                case "DATE":
                    if (!string.IsNullOrWhiteSpace(dataFormatting.Trim()))
                    {
                        // With a format such as "yyyy-MM-dd", only the date part is written; with
                        // no format, the current culture's default pattern is used.
                        result = Convert.ToDateTime(cellValue).ToString(dataFormatting);
                    }
                    else
                    {
                        result = Convert.ToDateTime(cellValue).ToString();
                    }
                    break;
                default:
                    // Convert.ToString returns an empty string for null, so a missing value gives
                    // an empty cell rather than an exception.
                    result = Convert.ToString(cellValue);
                    if (!string.IsNullOrWhiteSpace(dataFormatting.Trim()))
                    {
                        // The formatting text must be a whole number here. For example, "5" cuts
                        // "ABCDEFG" to "ABCDE"; shorter values are left as they are.
                        int maxLength = Convert.ToInt32(dataFormatting);
                        if (result.Length > maxLength)
                        {
                            result = result.Substring(0, maxLength);
                        }
                    }
                    break;
            }
            return result;
        }

        /// <summary>
        /// Reads from the accounting database over ODBC the invoices raised against one order and
        /// customer account, together with their item lines, and returns them through the out list.
        /// </summary>
        private static WebResult getAccountingOrderInvoices(string orderID, string accountID, string databaseConnectionString, AdaptorEllanor29 adaptor, out List<WebDataAccountRecord> invoiceList)
        {
            // The result starts as a failure, so any exception below leaves it that way and the
            // caller stops the run.
            WebResult result = new WebResult(WebResult.WEB_RESULT_STATUS_FAIL, "Unable to obtain invoices for the order");
            invoiceList = new List<WebDataAccountRecord>();
            string sqlStringInvoice = "";
            string sqlStringInvoicedLines = "";
            try
            {
                string DB_CONNECTION_STRING = databaseConnectionString;
                OdbcConnection dbCon = new OdbcConnection(DB_CONNECTION_STRING);
                dbCon.Open();

                // CHECK FOR the ACCOUNT INVOICE(s)

                try
                {
                    // Finds invoice headers for this order number and debtor account, only of
                    // DIH_TYPE '73'; DIH_LINK is the key that the line query uses.
                    sqlStringInvoice = "SELECT DIH_LINK, DIH_INVNO, DIH_DATE, DIH_DBTNO FROM DEBTORS_INVOICE_HEADER_FILE WHERE DIH_ORDNO = ? AND DIH_DBTNO = ? AND DIH_TYPE='73'";
                    MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Attempting to connect to the accounting system to obtain invoices for the order.", "Order ID: " + orderID + " Account ID: " + accountID + " SQL: " + sqlStringInvoice, MessageLogEvent.DEBUG);
                    OdbcCommand invCommand = new OdbcCommand(sqlStringInvoice, dbCon);
                    // ODBC binds the ? markers by position, not by name, so these two values must
                    // stay in the same order as the markers in the SQL.
                    invCommand.Parameters.AddWithValue("@orderID", orderID);
                    invCommand.Parameters.AddWithValue("@accountID", accountID);
                    OdbcDataReader invReader = invCommand.ExecuteReader();

                    while (invReader.Read())
                    {
                        WebDataAccountRecord record = new WebDataAccountRecord();
                        record.recordID = invReader["DIH_INVNO"].ToString();
                        // The invoice number fills both recordID and recordNumber, and recordID is
                        // what deliveries store as their invoiceCode.
                        record.recordNumber = invReader["DIH_INVNO"].ToString();
                        record.referenceRecordID = invReader["DIH_LINK"].ToString();
                        record.creationDate = invReader["DIH_DATE"].ToString();
                        // The date is kept as the text the driver returns, and is parsed only when
                        // a file cell needs it.
                        record.recordDate = record.creationDate;
                        record.accountingAccountID = invReader["DIH_DBTNO"].ToString();
                        invoiceList.Add(record);
                    }
                    // The reader is closed before the same connection runs the line queries below.
                    invReader.Close();

                    if (invoiceList.Count > 0)
                    {
                        List<WebDataAccountRecordLine> invoiceLineList;
                        foreach (WebDataAccountRecord invoice in invoiceList)
                        {
                            invoiceLineList = new List<WebDataAccountRecordLine>();
                            // Lines with an empty item number are left out, so only product lines
                            // can be matched to order lines.
                            sqlStringInvoicedLines = "SELECT DIL_ITMNO, DIL_SEQ, DIL_QTYORD, DIL_QTYDEL, DIL_QTYBO, DIL_USER0, DIL_USER1 FROM DEBTORS_INVOICE_LINE_FILE WHERE DIL_ITMNO <> '' AND DIL_DIHLINK = ?";
                            MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Attempting to obtain invoice data for a found invoice.", "Invoice ID: " + invoice.referenceRecordID + " Order ID: " + orderID + " Account ID: " + accountID + " SQL: " + sqlStringInvoicedLines, MessageLogEvent.DEBUG);
                            invCommand = new OdbcCommand(sqlStringInvoicedLines, dbCon);
                            invCommand.Parameters.AddWithValue("@invoiceLink", invoice.referenceRecordID);
                            invReader = invCommand.ExecuteReader();
                            WebDataAccountRecordLine lineEntry;
                            while (invReader.Read())
                            {
                                lineEntry = new WebDataAccountRecordLine();
                                lineEntry.lineType = "item";
                                lineEntry.lineItemCode = invReader["DIL_ITMNO"].ToString();
                                // The line sequence number is stored as lineItemID and becomes the
                                // delivery's invoiceLineCode, which identifies this line in later
                                // runs.
                                lineEntry.lineItemID = invReader["DIL_SEQ"].ToString();
                                lineEntry.quantityOrdered = Convert.ToDecimal(invReader["DIL_QTYORD"]);
                                lineEntry.quantityDelivered = Convert.ToDecimal(invReader["DIL_QTYDEL"]);
                                lineEntry.quantityBackordered = Convert.ToDecimal(invReader["DIL_QTYBO"]);
                                // DIL_USER0 is matched against the order line's purchase order
                                // line number.
                                lineEntry.referenceLineCode = invReader["DIL_USER0"].ToString();
                                lineEntry.referenceLineItemCode = invReader["DIL_USER1"].ToString();
                                invoiceLineList.Add(lineEntry);
                            }
                            invReader.Close();
                            invoice.recordLines = invoiceLineList.ToArray();
                        }
                    }

                    // The status equals the invoice count, for example 2 for two invoices or 0 for
                    // none; the caller treats 0 as "no invoices yet".
                    result.resultStatus = invoiceList.Count;
                    result.message = "Invoices obtained.";
                }
                catch (Exception er)
                {
                    // The status stays at the failure value, and the list may hold the invoices
                    // read so far, which the caller does not use on failure.
                    result.message = "An error occurred whilst trying to check for invoices against the order. Error: " + er.Message;
                }
                // The connection is closed here whether or not the inner query block threw.
                dbCon.Close();
            }
            catch (Exception exc)
            {
                result.message = "An error occurred whilst trying to open a connection to the accounting system to check for invoices against the order. Error: " + exc.Message;
            }

            return result;
        }

    }
}
