/*
 * Reconciles sales orders stored in the local Connector database against invoices held in the
 * external system, and forwards matching invoices to a customer organisation over the SQUIZZ.com
 * API. runRoutine selects unfinished orders for one key customer account and looks up invoices by
 * each order's purchase order number. It sums delivered quantities per line, compares them with
 * ordered quantities, then calls convertInvoiceRecordToCustomerInvoice for each invoice not yet
 * sent. Sent invoice IDs are appended to the order's InvoiceNumber column, and once the compared
 * quantities match and no step failed, the column gains the fully invoiced prefix so the order
 * drops out of later runs. One API session is opened on first need, shared by all orders and
 * destroyed after the loop, and an optional HTML email summarises the run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Squizz.Platform.API.v1;
using Squizz.Platform.API.v1.endpoint;
using EcommerceStandardsDocuments;
using Newtonsoft.Json.Linq;
using ConnectorLibrary;

namespace AdaptorGeneric1
{
    /// <summary>
    /// Holds no instance state; runRoutine keeps its progress in locals and in the
    /// adaptor_order_sale table.
    /// </summary>
    public class AdaptorRoutineSquizzCustomerInvoiceExport
    {
        public const int ROUTINE_TYPE_ID_SQUIZZ_CUSTOMER_INVOICE_EXPORT = 6;
        
        /// <summary>
        /// Marker written in front of InvoiceNumber when an order is reconciled. The selection
        /// query excludes rows whose InvoiceNumber starts with it, so the trailing space is part of
        /// the match and must stay in step with the UPDATE that writes it.
        /// </summary>
        public const string SALES_ORDER_FULLY_INVOICED_PREFIX = "FULLY INVOICED: ";

        /// <summary>
        /// Unix epoch in UTC, used to turn the order's sentDate, a count of milliseconds, into a
        /// DateTime; for example 86400000 gives 1970-01-02 00:00:00 UTC before local conversion.
        /// </summary>
        public static DateTime EPOCH_DATE_TIME = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Attempts to export out sales orders as customer invoices to an connected SQUIZZ.com customer organisation.
        /// </summary>
        /// <param name="routine">Routine to be run.</param>
        /// <param name="adaptor">Adaptor running the routine.</param>
        /// <returns>The result of the routine.</returns>
        public static WebResult runRoutine(AccountingAdaptorRoutine routine, AdaptorGeneric1 adaptor)
        {
            // The result starts as a processing error and only becomes success near the end, when
            // bMapDataSuccess is still true. Its message is overwritten by the latest problem
            // seen, so after several failing orders it describes only the last one.
            WebResult result = new WebResult(WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING, "Unable to export any documents");
            // Shared prefix for result.message and the error log entries on the failure paths
            // below.
            const string ERROR_MESSAGE_BASE = "Error occurred when exporting an invoice to a customer using SQUIZZ.com.";

            // Set on the first selected row. If it stays false the routine reports that nothing
            // was found, yet it still ends as success because bMapDataSuccess is left untouched.
            bool bFoundOrdersToInvoice = false;
            // Cleared by exceptions and failed database updates; it only affects the email
            // summary, not result.resultStatus.
            bool bRoutineComplete = true;
            // Collects one HTML table per processed order; the run summary is later placed in
            // front of it.
            string emailNotification = "";

            string emailBody = "";

            // Counters shown in the email: orders selected, orders marked fully invoiced, and
            // invoices accepted by the API.
            int totalOrdersFound = 0;
            int totalOrdersReconcilled = 0;
            int totalInvoicesSent = 0;

            bool bSuccess = true;

            // These per-order values live outside the loop so the email table appended after the
            // try block can still read whatever was filled in before a failure. Each one is reset
            // at the start of every row.
            int intAdaptorOrderSaleID = 0;
            string salesOrderCode = "";

            string orderDate = "";
            string purchaseOrderNumber = "";
            string customerAccountCode = "";
            string keyCustomerAccountID = "";
            string invoiceIDs = "";
            string orderLines = "";

            string invoiceNumber = "";
            string invoiceNumberFullyMatched = "";

            string routineMessage = "";
            bool bFullyInvoiced = false;

            // Goes false as soon as any order ends with bFoundInvoicesToSend false, which includes
            // orders that have no invoices yet; the whole routine then reports an error.
            bool bMapDataSuccess = true;

            // IDs of invoices already sent for the current order, parsed from InvoiceNumber and
            // grown as sends succeed. It is used both to skip resends and to decide whether a
            // comma is needed in the stored list.
            HashSet<string> invoiceNumbers;

            // Created lazily on the first order that reaches the send stage, reused for all later
            // orders, then destroyed once after the loop.
            APIv1OrgSession api = null;

            MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Attempting to export out customer invoices to SQUIZZ.com", "Adaptor: " + adaptor.adaptorName, MessageLogEvent.DEBUG);
            

            // Routine properties are read by fixed key and must all be present. The two timeouts
            // are given in seconds and multiplied into milliseconds, so "30" becomes 30000.
            int squizzAPISessionCreationTimeout = Convert.ToInt32(routine.routineProperties["squizzAPISessionCreationTimeoutSeconds"].propertyValue) * 1000;
            int squizzInvoiceSendingTimeout = Convert.ToInt32(routine.routineProperties["invoiceSendingTimeoutSeconds"].propertyValue) * 1000;
            // An empty prefix drops the Instructions filter from the selection query; otherwise
            // only orders whose Instructions start with this text are picked up.
            string sectionInstructionMatching = routine.routineProperties["instructionsPrefixMatcher"].propertyValue;
            // Despite the local name, this is the key customer account ID that every selected
            // order must belong to.
            string keySalesCompanyID = routine.routineProperties["keyCustomerAccountID"].propertyValue;
            string squizzCustomerOrgID = routine.routineProperties["squizzCustomerOrgID"].propertyValue;
            string supplierAccountCode = routine.routineProperties["supplierAccountCode"].propertyValue;
            string notificationEmail = routine.routineProperties["notificationEmailAddress"].propertyValue;
            string emailFromAddress = routine.routineProperties["emailFromAddress"].propertyValue;
            string emailSubject = routine.routineProperties["emailSubject"].propertyValue;
            string sendEmailNotification = routine.routineProperties["sendEmailNotifcation"].propertyValue;

            // --- Obtain sales orders in the Connector that are not invoiced yet --- //
            dbResult getMatchableSalesOrders = LocalDatabaseConnector.executeQuery("SELECT AdaptorOrderSale_id, InvoiceNumber FROM adaptor_order_sale" +
                " WHERE KeyCustomerAccountID = '" + keySalesCompanyID.Replace("'", "''") + "'" +
                " AND InvoiceNumber NOT LIKE '" + SALES_ORDER_FULLY_INVOICED_PREFIX + "%'" +
                (!string.IsNullOrEmpty(sectionInstructionMatching) ? " AND Instructions LIKE '" + sectionInstructionMatching.Replace("'", "''") + "%'" : "") +
                " AND ConnectorAdaptor_id = " + adaptor.connectorAdaptorID,
                ConnectorHostConfig.localDataSourceLocation);

            // The query above picks this adaptor's orders for the configured key customer account
            // whose InvoiceNumber does not yet carry the fully invoiced prefix, optionally
            // narrowed by the Instructions prefix. Single quotes in the property values are
            // doubled before being placed into the SQL text.
            if(getMatchableSalesOrders.result)
            {
                // Each row is handled on its own: failures are recorded in that order's message
                // and the loop moves on, except when the API session cannot be created.
                foreach(DataRow dr in getMatchableSalesOrders.resultSet.Rows)
                {
                    // Per-order state is reset here because these variables are shared across
                    // iterations; skipping a reset would carry values from the previous order into
                    // this order's email table.
                    routineMessage = "";
                    bFullyInvoiced = false;
                    // A fresh set per order; any IDs already stored for the order are loaded into
                    // it below.
                    invoiceNumbers = new HashSet<string>();
                    ESDRecordCustomerInvoice esdInvoice = new ESDRecordCustomerInvoice();

                    ESDocumentCustomerAccount esdCustomerAccount = null;
                    ESDRecordOrderSale esdSalesOrder = null;

                    List<ESDRecordCustomerAccountEnquiryInvoice> invoices = new List<ESDRecordCustomerAccountEnquiryInvoice>();

                    ESDocumentCustomerAccountEnquiry esdCustomerAccountEnquiry = null;

                    bool bFoundInvoicesToSend = false;
                    bool bInvoiceQuantitiesMatched = true;

                    // Any row at all counts as orders found, even if that order fails later.
                    bFoundOrdersToInvoice = true;

                    customerAccountCode = "";
                    orderLines = "";
                    invoiceIDs = "";
                    orderDate = "";
                    keyCustomerAccountID = "";
                    salesOrderCode = "";
                    purchaseOrderNumber = "";
                    emailBody = "";

                    bSuccess = true;

                    totalOrdersFound++;

                    invoiceNumberFullyMatched = "";

                    intAdaptorOrderSaleID = Convert.ToInt32(dr["AdaptorOrderSale_id"]);
                    invoiceNumber = dr["InvoiceNumber"].ToString();
                    invoiceNumberFullyMatched = invoiceNumber;
                    MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Beginning processing of the next sales order.", "Adaptor Sales Order ID: " + intAdaptorOrderSaleID + " Adaptor: " + adaptor.adaptorName, MessageLogEvent.DEBUG);
                    // InvoiceNumber holds a comma-separated list of invoice IDs already sent, for
                    // example "INV1,INV2". Empty entries from stray commas are dropped when split,
                    // and a blank field leaves the set empty.
                    if(string.IsNullOrWhiteSpace(invoiceNumber) == false)
                    {
                        string[] existingInvoiceNumbers = invoiceNumber.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        for(int i = 0; i < existingInvoiceNumbers.Length; i++)
                        {
                            invoiceNumbers.Add(existingInvoiceNumbers[i]);
                        }
                    }
                    

                    // Exceptions not handled by the inner try blocks, such as those thrown by the
                    // lookups, land in the single catch below and are reported as a failure to
                    // read the sales order.
                    try
                    {
                        // --- Obtain the sales order --- //
                        MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Attempting to obtain details of the sales order.", "Adaptor Sales Order ID: " + intAdaptorOrderSaleID + " Adaptor: " + adaptor.adaptorName, MessageLogEvent.DEBUG);
                        // Loads the stored order and its ESD record; an adaptorOrderSaleID of 0 or
                        // an absent record is treated as not found and stops further work on this
                        // order.
                        AdaptorRecordOrderSale salesOrder = AdaptorRecordOrderSale.getWebDataOrderFromDatabase(intAdaptorOrderSaleID, ConnectorHostConfig.localDataSourceLocation);


                        if (salesOrder.adaptorOrderSaleID != 0 && salesOrder.esdOrderSaleRecord != null )
                        {
                            esdSalesOrder = salesOrder.esdOrderSaleRecord;
                            salesOrderCode = esdSalesOrder.salesOrderCode;
                            purchaseOrderNumber = esdSalesOrder.purchaseOrderNumber;
                            customerAccountCode = esdSalesOrder.customerAccountCode;
                            keyCustomerAccountID = esdSalesOrder.keyCustomerAccountID;
                            // sentDate is read as milliseconds since the Unix epoch, then shown in
                            // the machine's local time, for the email only.
                            DateTime orderSentDateTime = EPOCH_DATE_TIME.AddMilliseconds(Convert.ToInt64(esdSalesOrder.sentDate));
                            orderSentDateTime = orderSentDateTime.ToLocalTime();
                            orderDate = orderSentDateTime.ToString("yyyy-MM-dd HH:mm:ss");
                        }
                        else
                        {
                            bSuccess = false;
                        }

                        if (bSuccess)
                        {
                            // The key customer account ID is required because the invoice enquiry,
                            // invoice details and account status lookups are all keyed by it.
                            if(string.IsNullOrWhiteSpace(keyCustomerAccountID))
                            {
                                result.message = ERROR_MESSAGE_BASE + "Cannot find the key customer account ID in the sales orde. Adaptor Sales Order ID: " + intAdaptorOrderSaleID;
                                routineMessage += " Cannot find the key customer account ID in the sales order.";
                                MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, ERROR_MESSAGE_BASE, "Cannot find the key customer account ID in the sales order. Adaptor Sales Order ID: " + intAdaptorOrderSaleID, MessageLogEvent.ERROR);
                                bSuccess = false;
                            }
                        }
                        

                        if (bSuccess)
                        {
                            MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Sales order has been obtained from the Connector database. Checking " + adaptor.CONNECTOR_EXTERNAL_NAME + " for a corresponding invoice.", "Order Code: " + esdSalesOrder.salesOrderCode + " Adaptor: " + adaptor.adaptorName, MessageLogEvent.DEBUG);
                            // Invoices are searched within the customer account using the order's
                            // purchase order number against the "customerReference" field.
                            // Invoices are therefore linked to the order through the purchase
                            // order number, not the sales order code.
                            esdCustomerAccountEnquiry = AdaptorDataMappingRoute.getRoutedDataExportCustomerAccountEnquiryRecords(adaptor, esdSalesOrder.keyCustomerAccountID, "INVOICE", 0, 0, 0, 0, "false", esdSalesOrder.purchaseOrderNumber, "", "customerReference");

                            // A successful enquiry that returns no records leaves
                            // bFoundInvoicesToSend false, which still marks the whole run as
                            // unsuccessful even though nothing went wrong.
                            if (esdCustomerAccountEnquiry.resultStatus == WebResultConstants.RESULT_SUCCESS)
                            {
                                if (esdCustomerAccountEnquiry.invoiceRecords != null && esdCustomerAccountEnquiry.invoiceRecords.Length > 0)
                                {
                                    bFoundInvoicesToSend = true;
                                }
                                else
                                {
                                    result.message = ERROR_MESSAGE_BASE + " No " + adaptor.CONNECTOR_EXTERNAL_NAME + " invoices exist with the sales order code. Adaptor Sales Order ID: " + intAdaptorOrderSaleID;
                                    routineMessage = " No " + adaptor.CONNECTOR_EXTERNAL_NAME + " invoices exist with the sales order code.";
                                    MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, ERROR_MESSAGE_BASE, "No " + adaptor.CONNECTOR_EXTERNAL_NAME + " invoices exist with the sales order code. Adaptor Sales Order ID: " + intAdaptorOrderSaleID + " Sales Order Code: " + esdSalesOrder.salesOrderCode, MessageLogEvent.ERROR);
                                }
                            }
                            else
                            {
                                result.message = ERROR_MESSAGE_BASE + " Unable to obtain " + adaptor.CONNECTOR_EXTERNAL_NAME + " invoices that correspond with the sales order. Adaptor Sales Order ID: " + intAdaptorOrderSaleID;
                                routineMessage = " Unable to obtain " + adaptor.CONNECTOR_EXTERNAL_NAME + " invoices that correspond with the sales order. This could be caused by a connection issue or a retrieval issue. Error: " + esdCustomerAccountEnquiry.message;
                                MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, ERROR_MESSAGE_BASE, "Unable to obtain " + adaptor.CONNECTOR_EXTERNAL_NAME + " invoices that correspond with the sales order. Error: " + esdCustomerAccountEnquiry.message + " Adaptor Sales Order ID: " + intAdaptorOrderSaleID + " Sales Order Code: " + esdSalesOrder.salesOrderCode, MessageLogEvent.ERROR);
                            }

                        }


                        // --- Try to obtain the customer invoice records associated to the sales order --- //
                        if (bFoundInvoicesToSend)
                        {
                            // The enquiry only gives summaries, so each invoice is fetched again
                            // in full to get its lines; the IDs are also collected for the email.
                            foreach (ESDRecordCustomerAccountEnquiryInvoice invoice in esdCustomerAccountEnquiry.invoiceRecords)
                            {
                                invoiceIDs += (invoiceIDs.Length > 0 ? ", " : "") + invoice.invoiceID;
                                MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME + " invoice has been found for the sales order. Attempting to obtain its details.", "Invoice ID: " + invoice.invoiceID + " Adaptor: " + adaptor.adaptorName, MessageLogEvent.DEBUG);
                                ESDocumentCustomerAccountEnquiry esdInvoiceDetails = AdaptorDataMappingRoute.getRoutedDataExportCustomerAccountEnquiryRecord(adaptor, esdSalesOrder.keyCustomerAccountID, "INVOICE", invoice.invoiceID);

                                // Exactly one record must come back. Anything else, or a failed
                                // status, stops fetching for this order so that no partial set of
                                // invoices is sent.
                                if (esdInvoiceDetails.resultStatus == WebResultConstants.RESULT_SUCCESS && esdInvoiceDetails.invoiceRecords != null && esdInvoiceDetails.invoiceRecords.Length == 1)
                                {
                                    invoices.Add(esdInvoiceDetails.invoiceRecords[0]);
                                }
                                else
                                {
                                    result.message = ERROR_MESSAGE_BASE + " Unable to obtain details of the invoice in " + adaptor.CONNECTOR_EXTERNAL_NAME + ". Adaptor Sales Order ID: " + intAdaptorOrderSaleID;
                                    routineMessage = " Unable to obtain details of the invoice in " + adaptor.CONNECTOR_EXTERNAL_NAME + " associated to the sales order since the invoice does not exist, cannot be found, or a connection issue occurred. Invoice ID: " + invoice.invoiceID;
                                    MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, ERROR_MESSAGE_BASE, " Unable to obtain details of the invoice in " + adaptor.CONNECTOR_EXTERNAL_NAME + ". Error: " + esdInvoiceDetails.message + " Adaptor Sales Order ID: " + intAdaptorOrderSaleID + " Sales Order Code: " + esdSalesOrder.salesOrderCode + " Invoice ID: " + invoice.invoiceID, MessageLogEvent.ERROR);
                                    // Clearing the flag makes every later stage skip this order.
                                    bFoundInvoicesToSend = false;
                                    break;
                                }

                            }
                        }

                        // --- Match up the sales order lines with the invoice lines to match up the quantities --- //
                        if(bFoundInvoicesToSend)
                        {
                            MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME + " invoice details have been found for the sales order. Attempting to match up invoice(s) to the original sales order.", "Sales Order Code: " + esdSalesOrder.salesOrderCode + " Adaptor Sales Order ID: " + intAdaptorOrderSaleID + " Adaptor: " + adaptor.adaptorName, MessageLogEvent.DEBUG);
                            
                            // Starts the per-line block of the email table; it is kept only if a
                            // quantity mismatch is found.
                            emailBody = "<tr><td align=\"right\">Order Lines:</td></tr>";

                            // --- First obtain the quantities invoiced and delivered per product line reference number --- //
                            Dictionary<string, decimal> productLinesInvoicedDictionary = new Dictionary<string, decimal>();

                            
                            foreach(ESDRecordCustomerAccountEnquiryInvoice invoice in invoices)
                            {
                                foreach(ESDRecordCustomerAccountEnquiryInvoiceLine invoiceLine in invoice.lines)
                                {
                                    // Sums delivered quantity per referenceLineCode across all of
                                    // the order's invoices, ignoring lines with no reference or
                                    // nothing delivered. For example, line "3" delivered 4 on one
                                    // invoice and 6 on another maps to 10. Keys are upper-cased,
                                    // so case does not affect matching.
                                    if (string.IsNullOrEmpty(invoiceLine.referenceLineCode) == false && invoiceLine.quantityDelivered > 0)
                                    {
                                        if(productLinesInvoicedDictionary.ContainsKey(invoiceLine.referenceLineCode.ToUpper()))
                                        {
                                            decimal quantityExisting = productLinesInvoicedDictionary[invoiceLine.referenceLineCode.ToUpper()];
                                            productLinesInvoicedDictionary[invoiceLine.referenceLineCode.ToUpper()] = quantityExisting + invoiceLine.quantityDelivered;
                                        }
                                        else
                                        {
                                            productLinesInvoicedDictionary[invoiceLine.referenceLineCode.ToUpper()] = invoiceLine.quantityDelivered;
                                        }
                                        
                                    }
                                }
                            }

                            // --- Next obtain the quantities in the sales order --- //
                            Dictionary<string, decimal> productLinesInSalesOrderDictionary = new Dictionary<string, decimal>();
                            // Only PRODUCT lines take part. Those with a purchase order line
                            // number are compared, and all of them are listed in the email body.
                            foreach (ESDRecordOrderSaleLine salesOrderLine in esdSalesOrder.lines)
                            {
                                if(salesOrderLine.lineType == "PRODUCT")
                                {
                                    string purchaseOrderLineNumber = "";
                                    if (string.IsNullOrEmpty(salesOrderLine.purchaseOrderLineNumber) == false)
                                    {
                                        try
                                        {
                                            // Numeric line numbers are normalised through an
                                            // integer, so "007" becomes "7", while text such as
                                            // "A1" throws and is kept as given. The invoice side
                                            // is not normalised, so its referenceLineCode must
                                            // already be in this form to match.
                                            purchaseOrderLineNumber = Convert.ToInt32(salesOrderLine.purchaseOrderLineNumber).ToString();
                                        }
                                        catch(Exception e2)
                                        {
                                            purchaseOrderLineNumber = salesOrderLine.purchaseOrderLineNumber;
                                        }
                                    }

                                    // Lines without a purchase order line number still appear in
                                    // the email, with an empty number.
                                    emailBody += "<tr><td colspan=\"2\"><hr/></td></tr><tr><td align=\"right\">#" + purchaseOrderLineNumber + " ID: " + salesOrderLine.productCode.ToUpper() + "</td><td>Qty: " + salesOrderLine.quantity + "</td></tr>";
                                   
                                    // --- Add up the quantity of the sales order line per PO Number (Sales company product line number) --- //
                                    if(string.IsNullOrEmpty(purchaseOrderLineNumber) == false)
                                    {
                                        // Several order lines sharing one line number are summed,
                                        // the same way invoice quantities are summed per reference
                                        // code.
                                        if (productLinesInSalesOrderDictionary.ContainsKey(purchaseOrderLineNumber.ToUpper()))
                                        {
                                            decimal quantityExisting = productLinesInSalesOrderDictionary[purchaseOrderLineNumber.ToUpper()];
                                            productLinesInSalesOrderDictionary[purchaseOrderLineNumber.ToUpper()] = quantityExisting + salesOrderLine.quantity;
                                        }
                                        else
                                        {
                                            productLinesInSalesOrderDictionary[purchaseOrderLineNumber.ToUpper()] = salesOrderLine.quantity;
                                        }
                                    }
                                }
                            }

                            // --- Next compare the 2 dictionaries to make sure all quantities exist in the sales order and the invoice before processing --- //
                            string productLinesWithoutMatchingQuantities = "";
                            // Only keys from the sales order are checked, so invoice lines whose
                            // reference code has no order line do not cause a mismatch. A key
                            // absent from the invoices or holding a different total fails; for
                            // example, ordered 10 against delivered 8 on line "2" flags "2".
                            foreach(string lineNumberKey in productLinesInSalesOrderDictionary.Keys)
                            {
                                if(productLinesInvoicedDictionary.ContainsKey(lineNumberKey.ToUpper()) == false || productLinesInSalesOrderDictionary[lineNumberKey] != productLinesInvoicedDictionary[lineNumberKey.ToUpper()])
                                {
                                    // Marks the mismatched line in the email body by replacing its
                                    // "#number ID:" text with a red-coloured number; the product
                                    // code that followed is left in place.
                                    emailBody = emailBody.Replace("#" + lineNumberKey + " ID:", "<span color=\"red\">#" + lineNumberKey + "</span>");
                                    productLinesWithoutMatchingQuantities += (productLinesWithoutMatchingQuantities.Length > 0 ? ", " : "") + lineNumberKey;
                                    bInvoiceQuantitiesMatched = false;
                                }

                                // This check sits inside the loop, so once one line fails, the
                                // messages are rebuilt for every later key with the mismatches
                                // found so far. The log entry names the current key.
                                if (bInvoiceQuantitiesMatched == false)
                                {
                                    result.message = ERROR_MESSAGE_BASE + " The order quantity does not match the invoiced and delivered quantity for product line numbers: " + productLinesWithoutMatchingQuantities + " in the matched " + adaptor.CONNECTOR_EXTERNAL_NAME + " invoices. Sales Order Code: " + esdSalesOrder.salesOrderCode + " Adaptor Sales Order ID: " + intAdaptorOrderSaleID;
                                    routineMessage = "An ordered quantity could not be matched to an invoiced and delivered quantity for product line number: " + productLinesWithoutMatchingQuantities + " in the matched " + adaptor.CONNECTOR_EXTERNAL_NAME + " invoices.";
                                    MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, ERROR_MESSAGE_BASE, " The order quantity does not match the invoiced and delivered quantity for product line number: " + lineNumberKey + " in the matched " + adaptor.CONNECTOR_EXTERNAL_NAME + " invoices. Sales Order Code: " + esdSalesOrder.salesOrderCode + " Adaptor Sales Order ID: " + intAdaptorOrderSaleID, MessageLogEvent.WARNING);
                                }
                            }

                        }


                        // --- Get the customer account details --- //
                        if (bFoundInvoicesToSend)
                        {
                            // A clean match drops the line detail from the email. A mismatch keeps
                            // it, and the invoices are still sent, but the order is not marked
                            // fully invoiced.
                            if (bInvoiceQuantitiesMatched)
                            {
                                emailBody = "";
                            }

                            MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME + " invoice(s) have been matched up. Attempting to obtain customer account details.", "Account ID: " + esdSalesOrder.customerAccountCode + " Adaptor: " + adaptor.adaptorName, MessageLogEvent.DEBUG);
                            // Account details are needed because the converted invoice takes its
                            // customer fields from this record.
                            esdCustomerAccount = AdaptorDataMappingRoute.getRoutedDataExportCustomerAccountStatus(adaptor, esdSalesOrder.keyCustomerAccountID, "N", "N", "N");

                            // Success needs exactly one account record, which is what allows
                            // dataRecords[0] to be used later; the success branch does nothing.
                            if (esdCustomerAccount.resultStatus == WebResultConstants.RESULT_SUCCESS && esdCustomerAccount.dataRecords.Length == 1)
                            {

                            }
                            else
                            {
                                result.message = ERROR_MESSAGE_BASE + " Unable to obtain details of the customer account in the " + adaptor.CONNECTOR_EXTERNAL_NAME + " invoice.  Key Customer Account ID: " + esdSalesOrder.keyCustomerAccountID;
                                routineMessage = " Unable to obtain details of the customer account in " + adaptor.CONNECTOR_EXTERNAL_NAME + " because it cannot be found, or connection issue occurred. Key Customer Account ID: " + esdSalesOrder.keyCustomerAccountID + " Error: " + esdCustomerAccount.message;
                                MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, ERROR_MESSAGE_BASE, " Unable to obtain details of the invoice in " + adaptor.CONNECTOR_EXTERNAL_NAME + ". Error: " + esdCustomerAccount.message + " Adaptor Sales Order ID: " + intAdaptorOrderSaleID + "  Key Customer Account ID: " + esdSalesOrder.keyCustomerAccountID + " Order Code: " + esdSalesOrder.salesOrderCode, MessageLogEvent.ERROR);
                                // Clearing the flag skips sending and leaves the order
                                // unreconciled.
                                bFoundInvoicesToSend = false;
                            }

                        }

                        // --- Create and send out the customer invoices to SQUIZZ --- //
                        if (bFoundInvoicesToSend)
                        {
                            // Needs a configured SQUIZZ.com system on the adaptor. When this test
                            // fails nothing is sent, yet bFoundInvoicesToSend stays true and the
                            // order can still be marked fully invoiced below.
                            if (invoices.Count > 0 && adaptor.ecommerceSystems.ContainsKey(EcommerceSystem.ECOMMERCE_SYSTEM_ID_SQUIZZ))
                            {
                                EcommerceSystemSquizz squizz = (EcommerceSystemSquizz)adaptor.ecommerceSystems[EcommerceSystem.ECOMMERCE_SYSTEM_ID_SQUIZZ];

                                // --- Create API Organisation Session --- //
                                if (api == null)
                                {
                                    // The session is built with the creation timeout in
                                    // milliseconds and logged in once; it stays in api for the
                                    // rest of the run.
                                    api = squizz.createAPIOrgSession(squizzAPISessionCreationTimeout);
                                    APIv1EndpointResponse sessionResult = api.createOrgSession();
                                    if (sessionResult.result.ToUpper() == "SUCCESS")
                                    {
                                        MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "API Session successfullt created with SQUIZZ.com.", " Adaptor: " + adaptor.adaptorName, MessageLogEvent.DEBUG);
                                    }
                                    else
                                    {
                                        result.message = ERROR_MESSAGE_BASE + " Failed to login and create a session in the SQUIZZ.com organisation API. Check that SQUIZZ.com credentials have been correctly set against the adaptor. Error: " + sessionResult.result_message + " Error Code: " + sessionResult.result_code;
                                        routineMessage += " Unable to send invoices to SQUIZZ.com API since a session could not be created. Error: " + sessionResult.result_message + " Error Code: " + sessionResult.result_code;
                                        MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, ERROR_MESSAGE_BASE, "Unable to send invoices to SQUIZZ.com API since a session could not be created." + "Error: " + sessionResult.result_message + " Error Code: " + sessionResult.result_code, MessageLogEvent.ERROR);
                                        bFoundInvoicesToSend = false;
                                        // This break leaves the loop over sales orders, so no
                                        // later orders are handled in this run and this order's
                                        // table is not added to the email. api is still set, so
                                        // the cleanup after the loop runs.
                                        break;
                                    }
                                }

                                // --- Send out the customer invoice records to SQUIZZ --- //
                                if (bFoundInvoicesToSend)
                                {
                                    int i = 0;
                                    foreach(ESDRecordCustomerAccountEnquiryInvoice invoice in invoices)
                                    {

                                        i++;

                                        // An invoice with no delivered quantity on any line is
                                        // skipped, since conversion would drop all of its lines.
                                        bool bInvoiceHasItems = false;
                                        foreach(ESDRecordCustomerAccountEnquiryInvoiceLine invoiceLine2 in invoice.lines)
                                        {
                                            if(invoiceLine2.quantityDelivered > 0)
                                            {
                                                bInvoiceHasItems = true;
                                                break;
                                            }
                                        }



                                        // --- Only send the invoice file out if it was not sent before --- //
                                        if (invoiceNumbers.Contains(invoice.invoiceID) == false && bInvoiceHasItems)
                                        {
                                            

                                            // Invoices already in invoiceNumbers were sent in an
                                            // earlier run or earlier in this loop and are skipped.
                                            // Once a send fails the flag stays false, so the
                                            // remaining invoices of the order are skipped too.
                                            if (bFoundInvoicesToSend)
                                            {
                                                try
                                                {
                                                    MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Attempting to create the customer invoice record.", "Invoice ID: " + invoice.invoiceID + " Adaptor: " + adaptor.adaptorName, MessageLogEvent.DEBUG);
                                                    // dataRecords[0] is the single account record
                                                    // confirmed above.
                                                    esdInvoice = convertInvoiceRecordToCustomerInvoice(esdSalesOrder, invoice, esdCustomerAccount.dataRecords[0]);
                                                }
                                                catch (Exception e)
                                                {
                                                    // A conversion failure stops sending for this order
                                                    // and marks the run incomplete.
                                                    result.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING;
                                                    result.message = ERROR_MESSAGE_BASE + " The customer invoice record failed to be created.";
                                                    routineMessage += " Unable to generate a customer invoice ESD record for the sales order. " + adaptor.CONNECTOR_EXTERNAL_NAME + " Invoice ID: " + invoice.invoiceID + " Error: " + e.Message;
                                                    MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, ERROR_MESSAGE_BASE, "Invoice file failed to be created. Error: " + e.Message, MessageLogEvent.ERROR);
                                                    bFoundInvoicesToSend = false;
                                                    bRoutineComplete = false;
                                                }
                                            }

                                            
                                            if (bFoundInvoicesToSend)
                                            {
                                                MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Customer Invoice record has been created. Attempting to send it out to SQUIZZ.com API.", "Adaptor: " + adaptor.adaptorName, MessageLogEvent.DEBUG);

                                                // --- Send the invoice record to SQUIZZ.com using the composed API --- //
                                                try
                                                {
                                                    
                                                    // Each invoice is wrapped in its own one-record
                                                    // document, so one API call is made per invoice.
                                                    ESDocumentCustomerInvoice esdDocInvoice = new ESDocumentCustomerInvoice(WebResultConstants.RESULT_SUCCESS, "", new ESDRecordCustomerInvoice[] { esdInvoice }, new Dictionary<string, string>());
                                                    // Sends to the customer organisation given by
                                                    // squizzCustomerOrgID and names the supplier account
                                                    // with supplierAccountCode; the reply document is
                                                    // typed as a supplier invoice.
                                                    APIv1EndpointResponseESD<ESDocumentSupplierInvoice> response = APIv1EndpointOrgSendCustomerInvoiceToCustomer.call(api, squizzInvoiceSendingTimeout, squizzCustomerOrgID, supplierAccountCode, esdDocInvoice);
                                                    ESDocumentSupplierInvoice esdDocResponse = response.esDocument;

                                                    if (response.result.ToUpper() == "SUCCESS")
                                                    {
                                                        // Counts and logs the send, then records the ID in
                                                        // the database so the invoice is not sent again.
                                                        totalInvoicesSent++;
                                                        MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Customer Invoice has been successfully sent to customer organisation through SQUIZZ.com. Invoice No: " + invoice.invoiceID + " Sales Order: " + esdSalesOrder.salesOrderCode, " Adaptor: " + adaptor.adaptorName, MessageLogEvent.INFO);

                                                        // --- Update the invoice number in the sales order to include the invoice ID to make sure it does not get exported again --- //
                                                        dbResult orderUpdateResult = LocalDatabaseConnector.executeNonQuery("UPDATE adaptor_order_sale SET InvoiceNumber = InvoiceNumber || '" + (invoiceNumbers.Count > 0 ? "," : "") + invoice.invoiceID.Replace("'", "''") + "'" + " WHERE AdaptorOrderSale_id = " + intAdaptorOrderSaleID + " AND ConnectorAdaptor_id = " + adaptor.connectorAdaptorID,
                                                            ConnectorHostConfig.localDataSourceLocation);
                                                        // The comma is chosen from the set before this Add,
                                                        // and the SQL || operator appends to the existing
                                                        // text. For an empty field, sending INV1 and then
                                                        // INV2 stores "INV1" and then "INV1,INV2".
                                                        invoiceNumbers.Add(invoice.invoiceID);
                                                        // The ID stays in invoiceNumbers for the rest of
                                                        // this run, but the stored column lacks it, so a
                                                        // later run that selects this order again would
                                                        // treat the invoice as unsent.
                                                        if (orderUpdateResult.result == false)
                                                        {
                                                            result.message = "An invoice has been successfully sent to the customer organisation in SQUIZZ.com, however its sales order in the Connector could not be updated with send invoice ID. Please set the Invoice ID: " + invoice.invoiceID + " in the sales order Invoice Number field to to avoid the invoice being sent again. Adaptor Sales Order ID: " + intAdaptorOrderSaleID + " Adaptor Sales Order ID: " + intAdaptorOrderSaleID;
                                                            routineMessage += " An invoice has been successfully sent to the customer organisation in SQUIZZ.com, however its sales order in the Connector could not be updated with send invoice ID. Please set the Invoice ID: " + invoice.invoiceID + " in the sales order Invoice Number field to to avoid the invoice being sent again.";
                                                            MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "An invoice has been successfully sent to the customer organisation in SQUIZZ.com, however its sales order in the Connector could not be updated with send invoice ID. Please set the Invoice ID: " + invoice.invoiceID + " in the sales order Invoice Number field to to avoid the invoice being sent again", "Adaptor Sales Order ID: " + intAdaptorOrderSaleID + " Adaptor Sales Order ID: " + intAdaptorOrderSaleID, MessageLogEvent.ERROR);
                                                            bRoutineComplete = false;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        string failedInvoiceLinesMessage = "";

                                                        // When the platform rejects lines, it returns pairs
                                                        // of record index and line index under the
                                                        // "invoices_with_unmapped_lines" config; each
                                                        // in-range pair becomes a one-based line message.
                                                        if (esdDocResponse != null && esdDocResponse.configs != null)
                                                        {
                                                            if (esdDocResponse.configs.ContainsKey("invoices_with_unmapped_lines"))
                                                            {
                                                                List<KeyValuePair<int, int>> failedLinesMappings = APIv1EndpointOrgSendCustomerInvoiceToCustomer.getUnmappedInvoiceLines(esdDocResponse);
                                                                foreach (KeyValuePair<int, int> failedLinesMapping in failedLinesMappings)
                                                                {
                                                                    int invoiceIndex = failedLinesMapping.Key;
                                                                    int invoiceLineIndex = failedLinesMapping.Value;

                                                                    // Pairs are checked against the document just sent,
                                                                    // which has one record, so only record index 0 can
                                                                    // pass; line index 2 is reported as "Line number:
                                                                    // 3". The indexes count converted lines, which skip
                                                                    // zero-quantity and unreferenced lines, so they can
                                                                    // differ from positions in the source invoice.
                                                                    if (invoiceIndex < esdDocInvoice.dataRecords.Length && invoiceLineIndex < esdDocInvoice.dataRecords[invoiceIndex].lines.Count)
                                                                    {
                                                                        failedInvoiceLinesMessage += "Line number: " + (invoiceLineIndex + 1) + " could not be matched up or handled. ";
                                                                    }
                                                                }
                                                            }
                                                        }

                                                        result.message = ERROR_MESSAGE_BASE + " Customer Invoice failed to send to SQUIZZ.com. Reason: " + response.result_message + failedInvoiceLinesMessage + " Error Code: " + response.result_code + " Invoice No: " + invoice.invoiceID + " Sales Order: " + esdSalesOrder.salesOrderCode;
                                                        routineMessage += " The Customer Invoice invoice for a sales order failed to send to SQUIZZ.com. Reason: " + response.result_message + failedInvoiceLinesMessage + " Error Code: " + response.result_code + ". Invoice ID: " + invoice.invoiceID + " Sales Order: " + esdSalesOrder.salesOrderCode;
                                                        MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, ERROR_MESSAGE_BASE, "Invoice file failed to send to SQUIZZ.com Reason: " + response.result_message + failedInvoiceLinesMessage + " Error Code: " + response.result_code + " Invoice No: " + invoice.invoiceID, MessageLogEvent.ERROR);
                                                        // Stops later sends for this order and keeps it from
                                                        // being marked fully invoiced.
                                                        bFoundInvoicesToSend = false;
                                                    }
                                                }
                                                catch (Exception e)
                                                {
                                                    // Network or processing exceptions from the call end
                                                    // up here and have the same effect as a rejected
                                                    // send.
                                                    result.message = ERROR_MESSAGE_BASE + " Customer Invoice failed to send to SQUIZZ.com. Invoice No: " + invoice.invoiceID + " Sales Order: " + esdSalesOrder.salesOrderCode;
                                                    routineMessage += " The Customer Invoice for the sales order failed to send. This could be due to the receiving system being uncontactable, or the internet connection is down at either end, or because of a networking issue, or because of a system processing issue. Invoice ID: " + invoice.invoiceID + " Error: " + e.Message;
                                                    MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, ERROR_MESSAGE_BASE, "Invoice file failed to be sent out Sales Order: " + esdSalesOrder.salesOrderCode + " Adaptor: " + adaptor.adaptorName + " Error: " + e.Message, MessageLogEvent.ERROR);
                                                    bFoundInvoicesToSend = false;
                                                }
                                            }
                                        }
                                    }

                                }
                            }
                        }


                        // --- Mark the sales order as fully invoiced --- //
                        if (bFoundInvoicesToSend && bInvoiceQuantitiesMatched)
                        {
                            // Reached only when the compared quantities matched and no lookup or
                            // send failed. Prepending the prefix makes the selection query skip
                            // this order from now on; for example "INV1,INV2" becomes "FULLY
                            // INVOICED: INV1,INV2".
                            MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Customer Invoice file(s) have been fully sent for the sales order. Attempting to update the sales order in the Connector as Fully Invoiced", " Adaptor: " + adaptor.adaptorName, MessageLogEvent.DEBUG);
                            dbResult orderUpdateResult = LocalDatabaseConnector.executeNonQuery("UPDATE adaptor_order_sale SET InvoiceNumber = '" + SALES_ORDER_FULLY_INVOICED_PREFIX + "' || InvoiceNumber WHERE AdaptorOrderSale_id = " + intAdaptorOrderSaleID + " AND ConnectorAdaptor_id = " + adaptor.connectorAdaptorID,
                                                            ConnectorHostConfig.localDataSourceLocation);
                            // If the update fails, the order is still counted as reconciled and
                            // shown as Yes, but it stays selectable next run, where invoices whose
                            // IDs were stored are skipped.
                            if (orderUpdateResult.result == false)
                            {
                                result.message = "An invoice has been successfully sent to the customer organisation in SQUIZZ.com, however its order in the Connector not be marked as being fully invoiced. Please update the sales order to to avoid the invoice being sent again. Adaptor Sales Order ID: " + intAdaptorOrderSaleID;
                                routineMessage += " An invoice has been successfully sent to the customer organisation in SQUIZZ.com, however its order in the Connector not be marked as being fully invoiced. Please update the sales order to to avoid the invoice being sent again. Adaptor Sales Order ID: " + intAdaptorOrderSaleID;
                                MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "An invoice has been successfully sent to the customer organisation in SQUIZZ.com, however its order in the Connector not be marked as being fully invoiced. Please update the sales order to to avoid the invoice being sent again. ", "Adaptor Sales Order ID: " + intAdaptorOrderSaleID, MessageLogEvent.ERROR);
                                bRoutineComplete = false;
                            }

                            // Counted after the update attempt, whether or not the update
                            // succeeded.
                            totalOrdersReconcilled++;
                            bFullyInvoiced = true;
                            MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Invoice(s) have been successfully sent out and received for the sales order: " + esdSalesOrder.salesOrderCode, "Adaptor Sales Order ID: " + intAdaptorOrderSaleID, MessageLogEvent.INFO);
                        }
                    }
                    catch (Exception e)
                    {
                        // The order's table is still added to the email below, with whatever
                        // fields were filled in before the exception.
                        result.message = ERROR_MESSAGE_BASE + " unable to read the sales order from the Connector's database. Adaptor Sales Order ID: " + intAdaptorOrderSaleID;
                        routineMessage += " Cannot read the original sales order stored in the Connector. This could be due to another application locking or moving the Connector's database, or else another related error. Error: " + e.Message;
                        MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, ERROR_MESSAGE_BASE, "Sales order could not be opened. Adaptor Sales Order ID: " + intAdaptorOrderSaleID + " Error: " + e.Message, MessageLogEvent.ERROR);
                        bRoutineComplete = false;
                    }

                    // Any order that did not get through sending, including one with no invoices
                    // yet or a failed lookup, turns the routine result into an error.
                    if(bFoundInvoicesToSend == false)
                    {
                        bMapDataSuccess = false;
                    }

                    // Adds this order's table even after failures. emailBody carries line detail
                    // only when quantities did not match.
                    emailNotification += "<br/><table width=\"640\" align=\"center\" style=\"background-color: #ffffff;\">" +
                                "<tr><td width=\"220\" align=\"right\">Order File Reconcilled:</td><td valign=\"top\"><b>" + (bFullyInvoiced ? "<span style=\"color:green\">Yes</span>" : "<span style=\"color:red\">No</span>") + "</b></td></tr>" +
                                "<tr><td width=\"220\" align=\"right\">Sales Order Code:</td><td><b>" + salesOrderCode + "</b></td></tr>" +
                                "<tr><td width=\"220\" align=\"right\">Purchase Order Number:</td><td><b>" + purchaseOrderNumber + "</b></td></tr>" +
                                "<tr><td width=\"220\" align=\"right\">Connector Sales Order ID:</td><td><b>" + intAdaptorOrderSaleID + "</b></td></tr>" +
                                "<tr><td width=\"220\" align=\"right\">Order Date:</td><td>" + orderDate + "</td></tr>" +
                                "<tr><td width=\"220\" align=\"right\">Customer Account Code:</td><td>" + customerAccountCode + "</td></tr>" +
                                "<tr><td width=\"220\" align=\"right\">Key Customer Account ID:</td><td>" + keyCustomerAccountID + "</td></tr>" +
                                "<tr><td width=\"220\" align=\"right\" valign=\"top\">Message:</td><td><b>" + routineMessage + "</b></td></tr>" +
                                "<tr><td width=\"220\" align=\"right\">Invoice IDs:</td><td>" + invoiceIDs + "</td></tr>" + emailBody + "</table>";
                }

                // --- Destroy the API session --- //
                if (api != null)
                {
                    // The session is destroyed once, after all orders have been handled.
                    if (api.doesSessionExist())
                    {
                        MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Destroying SQUIZZ.com API session.", "Adaptor: " + adaptor.adaptorName, MessageLogEvent.DEBUG);
                        api.destroyOrgSession();
                    }
                }
            }
            else
            {
                // When the selection query fails no orders are processed, and
                // bFoundOrdersToInvoice stays false, so this message is replaced just below.
                result.message = "Unable to search through the sales orders in the Connector to reconcile. Error: " + getMatchableSalesOrders.message;
                MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Unable to search through the sales orders in the Connector to reconcile.", "Error: " + getMatchableSalesOrders.message, MessageLogEvent.ERROR);
            }


            if (bFoundOrdersToInvoice == false)
            {
                // Overwrites any earlier message. With no rows processed, bMapDataSuccess is still
                // true, so the status is then set to success.
                result.message = "No " + adaptor.CONNECTOR_EXTERNAL_NAME + " sales order were found to be processed into invoices.";
                MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "No orders were found to be processed within the Connector to invoice.", " Adaptor: " + adaptor.adaptorName, MessageLogEvent.INFO);
            }

            // Success only when every processed order reached the end of the send stage.
            if (bMapDataSuccess == true)
            {
                result.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }


            // --- Send out email notifications that invoices have been sent --- //
            if (sendEmailNotification.Trim().ToLower() == "true")
            {
                MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Attempting to send out an email notification for the \"" + routine.routineLabel + "\" routine.", "Routine: " + routine.routineLabel + " SMTP: " + ConnectorHostConfig.connectorProperties["EmailSMTP"] + " To Email Addresses: " + notificationEmail + " From Email Address: " + emailFromAddress, MessageLogEvent.DEBUG);
                // Builds the run summary and places it before the per-order tables; the message
                // row showing result.message appears only when the routine did not complete.
                emailNotification = "<table width=\"640\" align=\"center\" style=\"background-color: #ffffff;\">" +
                                        "<tr><td colspan=\"2\">The " + routine.routineLabel + " routine has been just been run.<br/>Below are the results of the reconcillation process between imported orders and invoices in " + adaptor.adaptorName + " being sent out.<br/><br/></td></tr>" +
                                        "<tr><td width=\"220\" align=\"right\">Orders Found:</td><td><b>" + totalOrdersFound + "</b></td></tr>" +
                                        "<tr><td width=\"220\" align=\"right\">Orders Now Reconcilled:</td><td valign=\"top\"><b>" + totalOrdersReconcilled + "</b></td></tr>" +
                                        "<tr><td width=\"220\" align=\"right\">Invoices Sent:</td><td><b>" + totalInvoicesSent + "</b></td></tr>" +
                                        "<tr><td width=\"220\" align=\"right\">Routine Completed:</td><td valign=\"top\"><b>" + (bRoutineComplete == true ? "<span style=\"color:green\">Yes</span>" : "<span style=\"color:red\">No</span>") + "</b></td></tr>" +
                                        (bRoutineComplete == false ? "<tr><td width=\"220\" align=\"right\" valign=\"top\">Message:</td><td>" + result.message + "</b></td></tr>" : "") + "</table><br/><br/>" + emailNotification;

                // Sending uses the adaptor's SMTP settings; the outcome is only logged and does
                // not change result.
                WebResult emailResult = AdaptorRoutine.sendEmailNotification(adaptor.emailSMTP, adaptor.emailSMTPUser, adaptor.emailSMTPPass, adaptor.emailSMTPEnableSSL, adaptor.emailSMTPPort, adaptor.emailSMTPTimeoutSeconds, notificationEmail, emailFromAddress, emailSubject, emailNotification);

                // Any status other than 1 is logged as an error.
                if (emailResult.resultStatus == 1)
                {
                    MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "An email notification has been sent out for the \"" + routine.routineLabel + "\" routine.", "Routine: " + routine.routineLabel, MessageLogEvent.DEBUG);
                }
                else
                {
                    MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "An error occurred while trying to send out an email notification for the \"" + routine.routineLabel + "\" routine.", "Routine: " + routine.routineLabel + " Error: " + emailResult.message, MessageLogEvent.ERROR);
                }
            }

            // Returns the overall status along with the last message written.
            return result;
        }


        /// <summary>
        /// Converts a sales order and an invoice into a ESD customer invoice.
        /// </summary>
        /// <param name="salesOrder">Sales order to link to.</param>
        /// <param name="invoice">Invoice record with invoice details.</param>
        /// <param name="customerAccount">Customer account details.</param>
        /// <returns>Converted ESD invoice.</returns>
        public static ESDRecordCustomerInvoice convertInvoiceRecordToCustomerInvoice(ESDRecordOrderSale salesOrder, ESDRecordCustomerAccountEnquiryInvoice invoice, ESDRecordCustomerAccount customerAccount)
        {
            DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            // Builds one ESD customer invoice from three sources. The external invoice supplies
            // the header, addresses, totals and lines; the stored sales order supplies order codes
            // and system identities; and the account record supplies the customer fields.
            // invoiceLines is attached now and filled below.
            ESDRecordCustomerInvoice invoiceRecord = new ESDRecordCustomerInvoice();
            List<ESDRecordCustomerInvoiceLine> invoiceLines = new List<ESDRecordCustomerInvoiceLine>();

            // The external invoice ID becomes both the key and the code, which is the same value
            // runRoutine stores in InvoiceNumber.
            invoiceRecord.keyCustomerInvoiceID = invoice.invoiceID;
            invoiceRecord.customerInvoiceCode = invoice.invoiceID;
            invoiceRecord.customerInvoiceNumber = invoice.invoiceNumber;
            invoiceRecord.salesOrderCode = salesOrder.salesOrderCode;
            invoiceRecord.salesOrderNumber = salesOrder.salesOrderNumber;
            invoiceRecord.purchaseOrderNumber = salesOrder.purchaseOrderNumber;
            // The creation date is kept as created. The invoice date serves as both the modified
            // and sent date, and the delivered date becomes the dispatched date.
            invoiceRecord.createdDate = invoice.creationDate;
            invoiceRecord.modifiedDate = invoice.invoiceDate;
            invoiceRecord.sentDate = invoice.invoiceDate;
            invoiceRecord.dispatchedDate = invoice.deliveredDate;
            invoiceRecord.currencyISOCode = invoice.currencyCode;
            invoiceRecord.sellerSystemCode = salesOrder.sellerSystemCode;
            invoiceRecord.sellerSystemID = salesOrder.sellerSystemID;
            invoiceRecord.sellerSystemName = salesOrder.sellerSystemName;
            invoiceRecord.purchaserSystemCode = salesOrder.purchaserSystemCode;
            invoiceRecord.purchaserSystemID = salesOrder.purchaserSystemID;
            invoiceRecord.purchaserSystemName = salesOrder.purchaserSystemName;
            invoiceRecord.billingContact = invoice.billingContact;
            invoiceRecord.billingAddress1 = invoice.billingAddress1;
            invoiceRecord.billingAddress2 = invoice.billingAddress2;
            invoiceRecord.billingAddress3 = invoice.billingAddress3;
            invoiceRecord.billingPostcode = invoice.billingPostcode;
            // State or province fields map to region names.
            invoiceRecord.billingRegionName = invoice.billingStateProvince;
            invoiceRecord.billingCountryName = invoice.billingCountry;
            invoiceRecord.deliveryAddress1 = invoice.deliveryAddress1;
            invoiceRecord.deliveryAddress2 = invoice.deliveryAddress2;
            invoiceRecord.deliveryAddress3 = invoice.deliveryAddress3;
            invoiceRecord.deliveryPostcode = invoice.deliveryPostcode;
            invoiceRecord.deliveryRegionName = invoice.deliveryStateProvince;
            invoiceRecord.deliveryCountryName = invoice.deliveryCountry;
            // Order keys come from the sales order and customer keys from the account record, not
            // from the invoice.
            invoiceRecord.keySalesOrderID = salesOrder.keySalesOrderID;
            invoiceRecord.keyCustomerAccountID = customerAccount.keyCustomerAccountID;
            invoiceRecord.customerAccountCode = customerAccount.customerAccountCode;
            invoiceRecord.customerAccountName = customerAccount.accountName;
            invoiceRecord.customerOrgName = customerAccount.orgName;
            invoiceRecord.customerPersonName = customerAccount.contactName;
            invoiceRecord.lines = invoiceLines;

            // Only the first authority number, label and type are copied; each array is left unset
            // when its source is null or empty.
            if (customerAccount.authorityNumbers != null && customerAccount.authorityNumbers.Length > 0)
            {
                invoiceRecord.customerAuthorityNumbers = new string[] { customerAccount.authorityNumbers[0] };
            }
            if (customerAccount.authorityNumberLabels != null && customerAccount.authorityNumberLabels.Length > 0)
            {
                invoiceRecord.customerAuthorityNumberLabels = new string[] { customerAccount.authorityNumberLabels[0] };
            }
            if (customerAccount.authorityNumberTypes != null && customerAccount.authorityNumberTypes.Length > 0)
            {
                invoiceRecord.customerAuthorityNumberTypes = new int[] { customerAccount.authorityNumberTypes[0] };
            }

            int totalProducts = 0;

            // With no lines, the record is returned with an empty line list and zero product and
            // line counts.
            if (invoice.lines != null)
            {
                for (int i = 0; i < invoice.lines.Length; i++)
                {
                    // Uses the same filter as the matching in runRoutine: lines with nothing
                    // delivered or no reference code are left out, so only lines that were summed
                    // for matching are sent.
                    if(invoice.lines[i].quantityDelivered <= 0 || string.IsNullOrEmpty(invoice.lines[i].referenceLineCode))
                    {
                        continue;
                    }

                    ESDRecordCustomerInvoiceLine invoiceLine = new ESDRecordCustomerInvoiceLine();
                    ESDRecordCustomerAccountEnquiryInvoiceLine invoiceLineRecord = invoice.lines[i];

                    // ITEM lines, in any letter case, become PRODUCT lines with prices and one tax
                    // entry; every other type becomes a TEXT line that carries only the
                    // description.
                    if (invoiceLineRecord.lineType.ToUpper() == "ITEM")
                    {
                        invoiceLine.lineType = "PRODUCT";
                        invoiceLine.productCode = invoiceLineRecord.lineItemCode;
                        invoiceLine.productName = invoiceLineRecord.description;
                        invoiceLine.UNSPSC = invoiceLineRecord.UNSPSC;
                        invoiceLine.productDescription = invoiceLineRecord.description;
                        invoiceLine.quantityOrdered = invoiceLineRecord.quantityOrdered;
                        // Invoiced quantity is taken from delivered quantity, the same figure
                        // compared against the order.
                        invoiceLine.quantityInvoiced = invoiceLineRecord.quantityDelivered;
                        invoiceLine.quantityDelivered = invoiceLineRecord.quantityDelivered;
                        invoiceLine.quantityBackordered = invoiceLineRecord.quantityBackordered;
                        invoiceLine.unitName = invoiceLineRecord.unit;
                        invoiceLine.priceExTax = invoiceLineRecord.priceExTax;
                        invoiceLine.priceIncTax = invoiceLineRecord.priceIncTax;
                        invoiceLine.priceTax = invoiceLineRecord.priceTax;
                        invoiceLine.priceTotalExTax = invoiceLineRecord.totalPriceExTax;
                        invoiceLine.priceTotalIncTax = invoiceLineRecord.totalPriceIncTax;
                        invoiceLine.priceTotalTax = invoiceLineRecord.totalPriceTax;
                        invoiceLine.purchaseOrderLineCode = invoiceLineRecord.referenceLineCode;
                        // The reference code, the key used for matching, fills both purchase order
                        // line fields.
                        invoiceLine.purchaseOrderLineNumber = invoiceLineRecord.referenceLineCode;
                        invoiceLine.purchaseOrderProductCode = invoiceLineRecord.referenceLineItemCode;
                        invoiceLine.taxes = new List<ESDRecordInvoiceLineTax>();
                        // A single tax entry mirrors the line's tax amounts and code, together
                        // with the delivered quantity.
                        ESDRecordInvoiceLineTax tax = new ESDRecordInvoiceLineTax();
                        tax.priceTax = invoiceLineRecord.priceTax;
                        tax.priceTotalTax = invoiceLineRecord.totalPriceTax;
                        tax.quantity = invoiceLineRecord.quantityDelivered;
                        tax.taxcode = invoiceLineRecord.taxCode;
                        tax.taxRate = invoiceLineRecord.taxCodeRatePercent;
                        tax.keyTaxcodeID = invoiceLineRecord.taxCode;
                        // Called before adding so unset members take defaults; the line and the
                        // record get the same treatment below.
                        tax.setDefaultValuesForNullMembers();
                        invoiceLine.taxes.Add(tax);
                        // Counts only ITEM lines; TEXT lines are counted in totalLines but not
                        // here.
                        totalProducts++;
                    }
                    else
                    {
                        invoiceLine.lineType = "TEXT";
                        invoiceLine.textDescription = invoiceLineRecord.description;
                    }

                    invoiceLine.setDefaultValuesForNullMembers();
                    invoiceLines.Add(invoiceLine);
                }
            }

            // Totals are copied straight from the external invoice rather than recalculated from
            // the kept lines.
            invoiceRecord.totalPriceExTax = invoice.totalExTax;
            invoiceRecord.totalPriceIncTax = invoice.totalIncTax;
            invoiceRecord.totalTax = invoice.totalTax;
            invoiceRecord.totalProducts = totalProducts;
            // totalLines counts every kept line; for example 3 ITEM lines and 1 text line give
            // totalProducts 3 and totalLines 4.
            invoiceRecord.totalLines = invoiceLines.Count;
            invoiceRecord.setDefaultValuesForNullMembers();

            return invoiceRecord;
        }

    }
}
