/*
 * Runs one pass that queries the local database for this adaptor's sales orders still marked
 * undelivered, looks up each order's accounting invoices by purchase order number, and sends each
 * invoice consignment not yet recorded as a delivery notice through a platform organisation
 * session. runRoutine drives each order: getSentConsignmentCodes supplies the codes to skip,
 * convertInvoiceRecordToDeliveryNotice builds the notice and the product deliveries to store, and
 * isSalesOrderFullyDelivered decides whether the order row is marked delivered. A single API
 * session is opened on the first notice that needs sending, shared by all later orders, and ended
 * after the loop. Newly stored deliveries are also appended to the order's in-memory lines, so the
 * delivered check in the same pass counts them. A failure in one order is logged and added to an
 * HTML summary without stopping the next order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Squizz.Platform.API.v1;
using Squizz.Platform.API.v1.endpoint;
using EcommerceStandardsDocuments;
using ConnectorLibrary;

namespace AdaptorGeneric1
{
    /// <summary>
    /// Routine that finds the freight consignments (SmartFreight consignment, carrier and tracking codes) of the
    /// accounting invoices of stored sales orders, and sends each new consignment as a delivery notice to the customer
    /// organisation on the platform. Each consignment sent is recorded against the order lines it carries as product
    /// deliveries (adaptor_order_sale_product_delivery, DeliveryCode = consignment code), so it is sent once; an order
    /// whose product lines are fully delivered is marked IsProductsDelivered = 'Y' and not looked at again.
    /// </summary>
    public class AdaptorRoutineSquizzSmartFreightCustomerDeliveryNoticeExport
    {
        /// <summary>
        /// Type number of this routine, public so that callers can match a routine's type against
        /// it; runRoutine itself does not read it.
        /// </summary>
        public const int ROUTINE_TYPE_ID_SQUIZZ_SMART_FREIGHT_CUSTOMER_DELIVERY_NOTICE_EXPORT = 10;

        /// <summary>
        /// Attempts to export out the freight consignments of sales orders as delivery notices to a connected the platform
        /// customer organisation.
        /// </summary>
        /// <param name="routine">Routine to be run.</param>
        /// <param name="adaptor">Adaptor running the routine.</param>
        /// <returns>The result of the routine.</returns>
        public static WebResult runRoutine(AccountingAdaptorRoutine routine, AdaptorGeneric1 adaptor)
        {
            // The result becomes success only when every order found could be checked and its new consignments sent.
            WebResult result = new WebResult(WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING, "Unable to export any delivery notices");
            // Common first sentence of the error texts written to result.message and the message
            // log, so every failure of this routine reads the same way.
            const string ERROR_MESSAGE_BASE = "Error occurred when exporting a delivery notice to a customer using the platform.";

            // Stays false when the query returns no rows, which selects the "no sales orders"
            // message at the end.
            bool bFoundOrders = false;
            // Turns false when a step after a successful send fails (storing the deliveries or
            // marking the order delivered) or when an exception occurs; it only feeds the email's
            // Routine Completed row, not the result status.
            bool bRoutineComplete = true;
            // Turns false when any order ends unprocessed or the order query fails; it alone
            // decides whether the result becomes success.
            bool bAllOrdersProcessed = true;
            // Accumulates one HTML table per order; the summary table with the totals is put in
            // front of it before the email is sent.
            string emailNotification = "";

            // Counts of orders returned by the query, of orders updated to IsProductsDelivered =
            // 'Y' and of notices the platform accepted, reported in the final message and the
            // email.
            int totalOrdersFound = 0;
            int totalOrdersDelivered = 0;
            int totalNoticesSent = 0;

            // Stays null until the first notice that must be sent, then is reused for every later
            // order in this run, so a run with nothing to send never opens a session.
            APIv1OrgSession api = null;

            MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Attempting to export out customer delivery notices to the platform", "Adaptor: " + adaptor.adaptorName, MessageLogEvent.DEBUG);

            // Properties are in seconds; the session and send timeouts are passed in milliseconds.
            int squizzAPISessionCreationTimeout = Convert.ToInt32(routine.routineProperties["squizzAPISessionCreationTimeoutSeconds"].propertyValue) * 1000;
            // Example: a property value of "30" gives 30000 milliseconds. A null value gives 0,
            // and a non-numeric value throws; these reads come before any per-order try block.
            int deliveryNoticeSendingTimeout = Convert.ToInt32(routine.routineProperties["deliveryNoticeSendingTimeoutSeconds"].propertyValue) * 1000;
            string sectionInstructionMatching = routine.routineProperties["instructionsPrefixMatcher"].propertyValue;
            // Although held in keySalesCompanyID, this value is read from the keyCustomerAccountID
            // property and filters orders on their KeyCustomerAccountID column.
            string keySalesCompanyID = routine.routineProperties["keyCustomerAccountID"].propertyValue;
            // The customer organisation and the supplier account code are passed unchanged to
            // every send call below.
            string squizzCustomerOrgID = routine.routineProperties["squizzCustomerOrgID"].propertyValue;
            string supplierAccountCode = routine.routineProperties["supplierAccountCode"].propertyValue;
            // The email settings are read here but used only after the loop, when the
            // sendEmailNotifcation property is "true" after trimming, in any letter case.
            string notificationEmail = routine.routineProperties["notificationEmailAddress"].propertyValue;
            string emailFromAddress = routine.routineProperties["emailFromAddress"].propertyValue;
            string emailSubject = routine.routineProperties["emailSubject"].propertyValue;
            string sendEmailNotification = routine.routineProperties["sendEmailNotifcation"].propertyValue;

            // --- Obtain sales orders in the Connector whose products are not all delivered yet --- //
            Dictionary<string, object> orderQueryParameters = new Dictionary<string, object>
            {
                { "@keyCustomerAccountID", keySalesCompanyID },
                { "@instructionsPrefix", sectionInstructionMatching + "%" },
                { "@connectorAdaptorID", adaptor.connectorAdaptorID }
            };
            // The property values travel as parameters, not in the SQL text. With
            // instructionsPrefixMatcher "WEB-", LIKE 'WEB-%' keeps only orders whose Instructions
            // start with WEB-; with an empty prefix the Instructions condition is left out of the
            // query. Orders come back in ascending ID order.
            dbResult getDeliverableSalesOrders = LocalDatabaseConnector.executeQuery("SELECT AdaptorOrderSale_id FROM adaptor_order_sale" +
                " WHERE KeyCustomerAccountID = @keyCustomerAccountID" +
                " AND IsProductsDelivered = 'N'" +
                (!string.IsNullOrEmpty(sectionInstructionMatching) ? " AND Instructions LIKE @instructionsPrefix" : "") +
                " AND ConnectorAdaptor_id = @connectorAdaptorID ORDER BY AdaptorOrderSale_id ASC",
                ConnectorHostConfig.localDataSourceLocation, orderQueryParameters);

            // A failed query skips every order and leaves the run unsuccessful in the else branch
            // below.
            if (getDeliverableSalesOrders.result)
            {
                // Each order has its own try block, so an exception in one order is reported and
                // the loop goes on to the next.
                foreach (DataRow dr in getDeliverableSalesOrders.resultSet.Rows)
                {
                    // Only IDs are selected; the full order, with its lines and stored deliveries,
                    // is loaded by this ID inside the try.
                    int intAdaptorOrderSaleID = Convert.ToInt32(dr["AdaptorOrderSale_id"]);
                    // Per-order values for that order's HTML table: routineMessage collects
                    // failure reasons and consignmentCodes the codes sent.
                    string routineMessage = "";
                    string salesOrderCode = "";
                    string consignmentCodes = "";
                    // Gates each later step of this order: once false, no more invoices are read,
                    // nothing more is sent and the order is not checked for delivery.
                    bool bOrderProcessed = true;
                    // Set only when the UPDATE to IsProductsDelivered = 'Y' succeeds, for the
                    // email's Order Fully Delivered row.
                    bool bFullyDelivered = false;

                    bFoundOrders = true;
                    totalOrdersFound++;

                    try
                    {
                        // --- Obtain the sales order, with the product deliveries already recorded against its lines --- //
                        AdaptorRecordOrderSale salesOrder = AdaptorRecordOrderSale.getWebDataOrderFromDatabase(intAdaptorOrderSaleID, ConnectorHostConfig.localDataSourceLocation);
                        // A null salesOrder gives a null esdSalesOrder, which the next check
                        // rejects as an unreadable order.
                        ESDRecordOrderSale esdSalesOrder = salesOrder != null ? salesOrder.esdOrderSaleRecord : null;
                        // Filled with the full invoice records fetched one by one; it is used only
                        // if every invoice of the order could be fetched.
                        List<ESDRecordCustomerAccountEnquiryInvoice> invoices = new List<ESDRecordCustomerAccountEnquiryInvoice>();

                        // The key customer account ID is required because both invoice lookups
                        // below are made against it.
                        if (esdSalesOrder == null || string.IsNullOrWhiteSpace(esdSalesOrder.keyCustomerAccountID))
                        {
                            result.message = ERROR_MESSAGE_BASE + " Cannot read the sales order or its key customer account ID. Adaptor Sales Order ID: " + intAdaptorOrderSaleID;
                            routineMessage = " Cannot read the sales order or its key customer account ID.";
                            MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, ERROR_MESSAGE_BASE, "Cannot read the sales order or its key customer account ID. Adaptor Sales Order ID: " + intAdaptorOrderSaleID, MessageLogEvent.ERROR);
                            bOrderProcessed = false;
                        }
                        else
                        {
                            // Kept for the log messages and the email row of this order.
                            salesOrderCode = esdSalesOrder.salesOrderCode;
                        }

                        // --- Find the accounting invoices of the order, by its purchase order number, and their details --- //
                        if (bOrderProcessed)
                        {
                            // Searches the customer account's INVOICE records whose
                            // customerReference matches the order's purchase order number. An
                            // order with no invoices yet gets no records, so nothing is sent and
                            // the order stays undelivered for later runs.
                            ESDocumentCustomerAccountEnquiry esdCustomerAccountEnquiry = AdaptorDataMappingRoute.getRoutedDataExportCustomerAccountEnquiryRecords(adaptor, esdSalesOrder.keyCustomerAccountID, "INVOICE", 0, 0, 0, 0, "false", esdSalesOrder.purchaseOrderNumber, "", "customerReference");
                            if (esdCustomerAccountEnquiry.resultStatus != WebResultConstants.RESULT_SUCCESS)
                            {
                                result.message = ERROR_MESSAGE_BASE + " Unable to obtain " + adaptor.CONNECTOR_EXTERNAL_NAME + " invoices that correspond with the sales order. Adaptor Sales Order ID: " + intAdaptorOrderSaleID;
                                routineMessage = " Unable to obtain " + adaptor.CONNECTOR_EXTERNAL_NAME + " invoices that correspond with the sales order. Error: " + esdCustomerAccountEnquiry.message;
                                MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, ERROR_MESSAGE_BASE, "Unable to obtain invoices of the sales order. Error: " + esdCustomerAccountEnquiry.message + " Adaptor Sales Order ID: " + intAdaptorOrderSaleID, MessageLogEvent.ERROR);
                                bOrderProcessed = false;
                            }
                            else if (esdCustomerAccountEnquiry.invoiceRecords != null)
                            {
                                // Each invoice found is fetched again by its invoiceID, and the
                                // record from that fetch, not the search result, is what the
                                // notice is built from.
                                foreach (ESDRecordCustomerAccountEnquiryInvoice invoice in esdCustomerAccountEnquiry.invoiceRecords)
                                {
                                    ESDocumentCustomerAccountEnquiry esdInvoiceDetails = AdaptorDataMappingRoute.getRoutedDataExportCustomerAccountEnquiryRecord(adaptor, esdSalesOrder.keyCustomerAccountID, "INVOICE", invoice.invoiceID);
                                    // Exactly one record must come back; zero or several count as
                                    // a failed fetch.
                                    if (esdInvoiceDetails.resultStatus == WebResultConstants.RESULT_SUCCESS && esdInvoiceDetails.invoiceRecords != null && esdInvoiceDetails.invoiceRecords.Length == 1)
                                    {
                                        invoices.Add(esdInvoiceDetails.invoiceRecords[0]);
                                    }
                                    else
                                    {
                                        result.message = ERROR_MESSAGE_BASE + " Unable to obtain details of the invoice in " + adaptor.CONNECTOR_EXTERNAL_NAME + ". Adaptor Sales Order ID: " + intAdaptorOrderSaleID;
                                        routineMessage = " Unable to obtain details of the invoice in " + adaptor.CONNECTOR_EXTERNAL_NAME + ". Invoice ID: " + invoice.invoiceID;
                                        MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, ERROR_MESSAGE_BASE, "Unable to obtain details of the invoice. Error: " + esdInvoiceDetails.message + " Adaptor Sales Order ID: " + intAdaptorOrderSaleID + " Invoice ID: " + invoice.invoiceID, MessageLogEvent.ERROR);
                                        bOrderProcessed = false;
                                        // One invoice that cannot be fetched stops the order
                                        // before anything is sent, so this run sends no
                                        // consignment of the order and skips its delivered check.
                                        break;
                                    }
                                }
                            }
                        }

                        // --- Send each consignment not sent before as a delivery notice --- //
                        if (bOrderProcessed)
                        {
                            // Codes are upper-cased here and in every comparison below, so
                            // "abc123" and "ABC123" count as the same consignment.
                            HashSet<string> sentConsignments = getSentConsignmentCodes(esdSalesOrder);

                            foreach (ESDRecordCustomerAccountEnquiryInvoice invoice in invoices)
                            {
                                // Skips invoices without a consignment code and those whose code
                                // is already stored on this order; this check is what keeps a
                                // consignment from being sent twice across runs.
                                if (string.IsNullOrWhiteSpace(invoice.freightCarrierConsignCode) || sentConsignments.Contains(invoice.freightCarrierConsignCode.ToUpper()))
                                {
                                    continue;
                                }

                                // Order lines (by their database ID) and the product deliveries the consignment makes of them.
                                Dictionary<int, List<ESDRecordOrderProductDelivery>> lineProductDeliveries;
                                ESDRecordCustomerDeliveryNotice deliveryNotice = convertInvoiceRecordToDeliveryNotice(esdSalesOrder, invoice, out lineProductDeliveries);
                                // An invoice whose lines match no order product line gives a
                                // notice with no lines. That notice is neither sent nor stored, so
                                // the same invoice is examined again on every later run.
                                if (deliveryNotice.lines.Count == 0)
                                {
                                    continue;
                                }

                                // --- Create API Organisation Session --- //
                                if (api == null)
                                {
                                    // Without platform settings no notice can be sent. The break
                                    // leaves this order's invoice loop, and api stays null, so the
                                    // next order repeats the check.
                                    if (!adaptor.ecommerceSystems.ContainsKey(EcommerceSystem.ECOMMERCE_SYSTEM_ID_SQUIZZ))
                                    {
                                        result.message = ERROR_MESSAGE_BASE + " The adaptor has no platform settings.";
                                        routineMessage += " Unable to send delivery notices since the adaptor has no platform settings.";
                                        bOrderProcessed = false;
                                        break;
                                    }
                                    // The session gets the creation timeout, and createOrgSession
                                    // logs in; the result text is compared in upper case against
                                    // the success constant.
                                    EcommerceSystemSquizz squizz = (EcommerceSystemSquizz)adaptor.ecommerceSystems[EcommerceSystem.ECOMMERCE_SYSTEM_ID_SQUIZZ];
                                    api = squizz.createAPIOrgSession(squizzAPISessionCreationTimeout);
                                    APIv1EndpointResponse sessionResult = api.createOrgSession();
                                    if (sessionResult.result.ToUpper() != APIv1OrgSession.RESULT_SUCCESS)
                                    {
                                        // Reset so that the next order with something to send
                                        // tries to create a session again instead of using the
                                        // failed one.
                                        api = null;
                                        result.message = ERROR_MESSAGE_BASE + " Failed to login and create a session in the platform organisation API. Error: " + sessionResult.result_message + " Error Code: " + sessionResult.result_code;
                                        routineMessage += " Unable to send delivery notices to platform API since a session could not be created. Error: " + sessionResult.result_message + " Error Code: " + sessionResult.result_code;
                                        MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, ERROR_MESSAGE_BASE, "Unable to create a platform API session. Error: " + sessionResult.result_message + " Error Code: " + sessionResult.result_code, MessageLogEvent.ERROR);
                                        bOrderProcessed = false;
                                        break;
                                    }
                                }

                                // --- Send the delivery notice record to the platform --- //
                                ESDocumentCustomerDeliveryNotice esdDocDeliveryNotice = new ESDocumentCustomerDeliveryNotice(WebResultConstants.RESULT_SUCCESS, "", new ESDRecordCustomerDeliveryNotice[] { deliveryNotice }, new Dictionary<string, string>());
                                // Each notice goes out in its own document holding one record,
                                // addressed to the configured customer organisation under the
                                // supplier account code, with the sending timeout in milliseconds.
                                APIv1EndpointResponse response = APIv1EndpointOrgSendCustomerDeliveryNoticeToCustomer.call(api, deliveryNoticeSendingTimeout, squizzCustomerOrgID, supplierAccountCode, esdDocDeliveryNotice);
                                if (response.result.ToUpper() != APIv1OrgSession.RESULT_SUCCESS)
                                {
                                    result.message = ERROR_MESSAGE_BASE + " Delivery notice failed to send to the platform. Reason: " + response.result_message + " Error Code: " + response.result_code + " Consignment: " + invoice.freightCarrierConsignCode + " Sales Order: " + salesOrderCode;
                                    routineMessage += " The delivery notice failed to send to the platform. Reason: " + response.result_message + " Error Code: " + response.result_code + " Consignment: " + invoice.freightCarrierConsignCode;
                                    MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, ERROR_MESSAGE_BASE, "Delivery notice failed to send. Reason: " + response.result_message + " Error Code: " + response.result_code + " Consignment: " + invoice.freightCarrierConsignCode, MessageLogEvent.ERROR);
                                    bOrderProcessed = false;
                                    // A failed send stops this order's remaining consignments.
                                    // Nothing is stored for this consignment, so it is tried again
                                    // on a later run.
                                    break;
                                }

                                totalNoticesSent++;
                                // Added to the set so that a second invoice of this order carrying
                                // the same consignment code is not sent again in this pass.
                                sentConsignments.Add(invoice.freightCarrierConsignCode.ToUpper());
                                // Example: sending CN1 and then CN2 gives "CN1, CN2" in the email
                                // row.
                                consignmentCodes += (consignmentCodes.Length > 0 ? ", " : "") + invoice.freightCarrierConsignCode;
                                MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Delivery notice has been successfully sent to the customer organisation through the platform. Consignment: " + invoice.freightCarrierConsignCode + " Sales Order: " + salesOrderCode, "Adaptor: " + adaptor.adaptorName, MessageLogEvent.INFO);

                                // --- Record the consignment against the order lines so that it is not sent again --- //
                                dbResult deliveriesResult = AdaptorRecordOrderSale.insertWebOrderProductDeliveriesToDatabase(lineProductDeliveries, ConnectorHostConfig.localDataSourceLocation);
                                // The deliveries are appended to the in-memory order lines only
                                // after they are stored, so isSalesOrderFullyDelivered counts
                                // exactly what the database holds.
                                if (deliveriesResult.result)
                                {
                                    foreach (ESDRecordOrderSaleLine orderLine in esdSalesOrder.lines)
                                    {
                                        List<ESDRecordOrderProductDelivery> productDeliveries;
                                        // Looks the line up by its internalID converted to int,
                                        // the same key convertInvoiceRecordToDeliveryNotice used
                                        // when it filled the dictionary.
                                        if (lineProductDeliveries.TryGetValue(Convert.ToInt32(orderLine.internalID), out productDeliveries))
                                        {
                                            orderLine.productDeliveries.AddRange(productDeliveries);
                                        }
                                    }
                                }
                                else
                                {
                                    result.message = "A delivery notice has been sent to the customer organisation in the platform, however the consignment could not be recorded against its sales order in the Connector. Consignment: " + invoice.freightCarrierConsignCode + " Adaptor Sales Order ID: " + intAdaptorOrderSaleID;
                                    routineMessage += " The delivery notice was sent, however the consignment could not be recorded against the sales order, so it may be sent again. Error: " + deliveriesResult.message;
                                    MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "A delivery notice was sent but could not be recorded against its sales order.", "Consignment: " + invoice.freightCarrierConsignCode + " Adaptor Sales Order ID: " + intAdaptorOrderSaleID + " Error: " + deliveriesResult.message, MessageLogEvent.ERROR);
                                    // The platform already accepted the notice, so the order still
                                    // counts as processed and only the completion flag records the
                                    // problem. Because nothing was stored, the code is missing
                                    // from the sent set on the next run.
                                    bRoutineComplete = false;
                                }
                            }
                        }

                        // --- Mark the order as delivered once every product line's quantity has been delivered --- //
                        if (bOrderProcessed && isSalesOrderFullyDelivered(esdSalesOrder))
                        {
                            // Runs even when nothing was sent in this pass, so an order whose
                            // deliveries were all stored earlier is still marked once its lines
                            // add up. The ConnectorAdaptor_id condition limits the update to this
                            // adaptor's row.
                            dbResult orderUpdateResult = LocalDatabaseConnector.executeNonQuery("UPDATE adaptor_order_sale SET IsProductsDelivered = 'Y' WHERE AdaptorOrderSale_id = @adaptorOrderSaleID AND ConnectorAdaptor_id = @connectorAdaptorID",
                                ConnectorHostConfig.localDataSourceLocation, new Dictionary<string, object> { { "@adaptorOrderSaleID", intAdaptorOrderSaleID }, { "@connectorAdaptorID", adaptor.connectorAdaptorID } });
                            if (orderUpdateResult.result)
                            {
                                totalOrdersDelivered++;
                                bFullyDelivered = true;
                            }
                            else
                            {
                                // The order keeps IsProductsDelivered = 'N' and is queried again
                                // next run. Its consignments are already stored and so are
                                // skipped, and the update is tried again.
                                routineMessage += " The sales order could not be marked as delivered. Error: " + orderUpdateResult.message;
                                bRoutineComplete = false;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Any exception, from the database, an invoice lookup or the API, marks
                        // the order unprocessed and the run incomplete; notices sent before it
                        // stay counted.
                        result.message = ERROR_MESSAGE_BASE + " Unable to process the sales order. Adaptor Sales Order ID: " + intAdaptorOrderSaleID;
                        routineMessage += " The sales order could not be processed. Error: " + e.Message;
                        MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, ERROR_MESSAGE_BASE, "Sales order could not be processed. Adaptor Sales Order ID: " + intAdaptorOrderSaleID + " Error: " + e.Message, MessageLogEvent.ERROR);
                        bOrderProcessed = false;
                        bRoutineComplete = false;
                    }

                    if (!bOrderProcessed)
                    {
                        bAllOrdersProcessed = false;
                    }

                    // Appended for every order, whether or not anything was sent, so the email
                    // lists each order the query found.
                    emailNotification += "<br/><table width=\"640\" align=\"center\" style=\"background-color: #ffffff;\">" +
                                "<tr><td width=\"220\" align=\"right\">Order Fully Delivered:</td><td valign=\"top\"><b>" + (bFullyDelivered ? "<span style=\"color:green\">Yes</span>" : "No") + "</b></td></tr>" +
                                "<tr><td width=\"220\" align=\"right\">Sales Order Code:</td><td><b>" + salesOrderCode + "</b></td></tr>" +
                                "<tr><td width=\"220\" align=\"right\">Connector Sales Order ID:</td><td><b>" + intAdaptorOrderSaleID + "</b></td></tr>" +
                                "<tr><td width=\"220\" align=\"right\">Consignments Sent:</td><td>" + consignmentCodes + "</td></tr>" +
                                "<tr><td width=\"220\" align=\"right\" valign=\"top\">Message:</td><td><b>" + routineMessage + "</b></td></tr></table>";
                }

                // --- Destroy the API session --- //
                if (api != null && api.doesSessionExist())
                {
                    // Ends the session only if one was created; api is still null when no order
                    // had a notice to send.
                    api.destroyOrgSession();
                }
            }
            else
            {
                // A failed order query counts as not all processed, so the result stays an error
                // carrying this message.
                bAllOrdersProcessed = false;
                result.message = "Unable to search through the sales orders in the Connector for deliveries. Error: " + getDeliverableSalesOrders.message;
                MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Unable to search through the sales orders in the Connector for deliveries.", "Error: " + getDeliverableSalesOrders.message, MessageLogEvent.ERROR);
            }

            // With no orders and no failures, the message says none were waiting. When all orders
            // were processed it reports the counts, for example "2 delivery notices sent, 1 of 3
            // sales orders fully delivered.". Otherwise the last error message set above is kept.
            if (!bFoundOrders && bAllOrdersProcessed)
            {
                result.message = "No " + adaptor.CONNECTOR_EXTERNAL_NAME + " sales orders were found waiting for deliveries.";
            }
            else if (bAllOrdersProcessed)
            {
                result.message = totalNoticesSent + " delivery notices sent, " + totalOrdersDelivered + " of " + totalOrdersFound + " sales orders fully delivered.";
            }

            if (bAllOrdersProcessed)
            {
                // Success depends only on bAllOrdersProcessed, so a run in which a sent
                // consignment could not be stored still returns success.
                result.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            // --- Send out email notifications of the delivery notices sent --- //
            if (sendEmailNotification.Trim().ToLower() == "true")
            {
                // The totals and the completion flag go into a summary table placed in front of
                // the per-order tables built in the loop.
                emailNotification = "<table width=\"640\" align=\"center\" style=\"background-color: #ffffff;\">" +
                                        "<tr><td colspan=\"2\">The " + routine.routineLabel + " routine has been just been run.<br/>Below are the freight consignments of " + adaptor.adaptorName + " sent out as delivery notices.<br/><br/></td></tr>" +
                                        "<tr><td width=\"220\" align=\"right\">Orders Found:</td><td><b>" + totalOrdersFound + "</b></td></tr>" +
                                        "<tr><td width=\"220\" align=\"right\">Orders Now Delivered:</td><td><b>" + totalOrdersDelivered + "</b></td></tr>" +
                                        "<tr><td width=\"220\" align=\"right\">Delivery Notices Sent:</td><td><b>" + totalNoticesSent + "</b></td></tr>" +
                                        "<tr><td width=\"220\" align=\"right\">Routine Completed:</td><td><b>" + (bRoutineComplete ? "<span style=\"color:green\">Yes</span>" : "<span style=\"color:red\">No</span>") + "</b></td></tr>" +
                                        "</table><br/><br/>" + emailNotification;

                // Uses the adaptor's SMTP settings; a failed email is only logged and does not
                // change the returned result.
                WebResult emailResult = AdaptorRoutine.sendEmailNotification(adaptor.emailSMTP, adaptor.emailSMTPUser, adaptor.emailSMTPPass, adaptor.emailSMTPEnableSSL, adaptor.emailSMTPPort, adaptor.emailSMTPTimeoutSeconds, notificationEmail, emailFromAddress, emailSubject, emailNotification);
                if (emailResult.resultStatus != 1)
                {
                    MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "An error occurred while trying to send out an email notification for the \"" + routine.routineLabel + "\" routine.", "Routine: " + routine.routineLabel + " Error: " + emailResult.message, MessageLogEvent.ERROR);
                }
            }

            return result;
        }

        /// <summary>
        /// The consignment codes (upper case) already recorded as product deliveries against the order's lines.
        /// </summary>
        public static HashSet<string> getSentConsignmentCodes(ESDRecordOrderSale salesOrder)
        {
            HashSet<string> consignmentCodes = new HashSet<string>();
            // Walks every line, product or not, and collects each non-empty delivery code. An
            // order with no stored deliveries gives an empty set, so none of its consignments are
            // skipped.
            foreach (ESDRecordOrderSaleLine orderLine in salesOrder.lines)
            {
                foreach (ESDRecordOrderProductDelivery productDelivery in orderLine.productDeliveries)
                {
                    if (!string.IsNullOrEmpty(productDelivery.deliveryCode))
                    {
                        // Upper-cased to match the upper-case lookups in runRoutine; equal codes
                        // on several lines collapse into one entry.
                        consignmentCodes.Add(productDelivery.deliveryCode.ToUpper());
                    }
                }
            }
            return consignmentCodes;
        }

        /// <summary>
        /// True when every product line of the order has delivered quantities (its product deliveries) adding up to at
        /// least its ordered quantity; an order without product lines is not delivered.
        /// </summary>
        public static bool isSalesOrderFullyDelivered(ESDRecordOrderSale salesOrder)
        {
            // Tracks whether any PRODUCT line exists, because an order with only other line types
            // would otherwise pass the loop and count as delivered.
            bool foundProductLine = false;
            foreach (ESDRecordOrderSaleLine orderLine in salesOrder.lines)
            {
                // The comparison is exact and case-sensitive, so only lines whose lineType is
                // "PRODUCT" are checked.
                if (orderLine.lineType != "PRODUCT")
                {
                    continue;
                }
                foundProductLine = true;
                decimal quantityDelivered = 0;
                foreach (ESDRecordOrderProductDelivery productDelivery in orderLine.productDeliveries)
                {
                    // Example: for an ordered quantity of 10, deliveries of 4 and 6 add up to 10
                    // and the line is delivered, while 4 and 5 give 9 and the order is not.
                    // Delivering more than ordered also passes.
                    quantityDelivered += productDelivery.quantity;
                }
                if (quantityDelivered < orderLine.quantity)
                {
                    return false;
                }
            }
            return foundProductLine;
        }

        /// <summary>
        /// Normalises a purchase order line number the way the invoice reference line codes are written: "001" becomes
        /// "1"; a value that is not an integer is kept; upper case.
        /// </summary>
        private static string normaliseLineNumber(string lineNumber)
        {
            int number;
            // TryParse accepts surrounding whitespace and a sign, so " 007", "+7" and "7" all
            // become "7".
            if (Int32.TryParse(lineNumber, out number))
            {
                return number.ToString();
            }
            // A non-numeric value such as "a1" becomes "A1", and null becomes an empty string; the
            // caller only compares values it has already checked as non-empty.
            return (lineNumber ?? "").ToUpper();
        }

        /// <summary>
        /// Converts an invoice's freight consignment into a delivery notice for the sales order. The notice carries the
        /// invoice's ITEM lines that delivered a quantity of an order product line, matched by the invoice line's
        /// reference line code against the order line's purchase order line number. The product deliveries to record
        /// for those order lines are returned by order line database ID.
        /// </summary>
        public static ESDRecordCustomerDeliveryNotice convertInvoiceRecordToDeliveryNotice(ESDRecordOrderSale salesOrder, ESDRecordCustomerAccountEnquiryInvoice invoice, out Dictionary<int, List<ESDRecordOrderProductDelivery>> lineProductDeliveries)
        {
            // Assigned first because an out parameter must be set on every return, including the
            // early return when the invoice has no lines.
            lineProductDeliveries = new Dictionary<int, List<ESDRecordOrderProductDelivery>>();

            ESDRecordCustomerDeliveryNotice deliveryNotice = new ESDRecordCustomerDeliveryNotice();
            // The consignment code serves as the notice's key, its notice code and its consignment
            // code, and it is also the delivery code stored below, which getSentConsignmentCodes
            // later reads back.
            deliveryNotice.keyDeliveryNoticeID = invoice.freightCarrierConsignCode;
            deliveryNotice.deliveryNoticeCode = invoice.freightCarrierConsignCode;
            deliveryNotice.keyCustomerAccountID = salesOrder.keyCustomerAccountID;
            deliveryNotice.customerAccountCode = salesOrder.customerAccountCode;
            deliveryNotice.keySalesOrderID = salesOrder.keySalesOrderID;
            deliveryNotice.salesOrderCode = salesOrder.salesOrderCode;
            deliveryNotice.purchaseOrderNumber = salesOrder.purchaseOrderNumber;
            // createdDate takes the invoice date and dispatchedDate takes deliveredDate; the same
            // deliveredDate becomes each stored delivery's date.
            deliveryNotice.customerInvoiceCode = invoice.invoiceID;
            deliveryNotice.createdDate = invoice.invoiceDate;
            deliveryNotice.dispatchedDate = invoice.deliveredDate;
            deliveryNotice.expectedDeliveryDate = invoice.expectedDeliveryDate;
            deliveryNotice.freightCarrierCode = invoice.freightCarrierCode;
            deliveryNotice.freightCarrierName = invoice.freightCarrierName;
            deliveryNotice.freightCarrierAccountCode = invoice.freightCarrierAccountCode;
            deliveryNotice.freightCarrierServiceCode = invoice.freightCarrierServiceCode;
            deliveryNotice.freightCarrierConsignCode = invoice.freightCarrierConsignCode;
            deliveryNotice.freightCarrierTrackingCode = invoice.freightCarrierTrackingCode;
            deliveryNotice.freightSystemRefCode = invoice.freightSystemRefCode;
            deliveryNotice.deliveryOrgName = invoice.deliveryOrgName;
            deliveryNotice.deliveryContact = invoice.deliveryContact;
            deliveryNotice.deliveryAddress1 = invoice.deliveryAddress1;
            deliveryNotice.deliveryAddress2 = invoice.deliveryAddress2;
            deliveryNotice.deliveryAddress3 = invoice.deliveryAddress3;
            // The delivery address comes from the invoice, not the order, with the invoice's state
            // or province and country filling the region and country name fields.
            deliveryNotice.deliveryRegionName = invoice.deliveryStateProvince;
            deliveryNotice.deliveryPostcode = invoice.deliveryPostcode;
            deliveryNotice.deliveryCountryName = invoice.deliveryCountry;

            // With no lines the notice has only its header, so runRoutine sees zero lines and
            // neither sends nor stores it.
            if (invoice.lines == null)
            {
                return deliveryNotice;
            }

            foreach (ESDRecordCustomerAccountEnquiryInvoiceLine invoiceLine in invoice.lines)
            {
                // Only ITEM lines (any letter case) with a positive delivered quantity and a
                // reference line code can match an order line; every other invoice line is
                // dropped.
                if (invoiceLine.quantityDelivered <= 0 || string.IsNullOrEmpty(invoiceLine.referenceLineCode) || (invoiceLine.lineType ?? "").ToUpper() != "ITEM")
                {
                    continue;
                }

                // Each invoice line matches at most one order line, the first PRODUCT line with
                // the same normalised purchase order line number; the break below ends the search
                // there.
                foreach (ESDRecordOrderSaleLine orderLine in salesOrder.lines)
                {
                    // Example: an order line number "002" and an invoice reference "2" both
                    // normalise to "2" and match; lines without a purchase order line number never
                    // match.
                    if (orderLine.lineType != "PRODUCT" || string.IsNullOrEmpty(orderLine.purchaseOrderLineNumber) || normaliseLineNumber(orderLine.purchaseOrderLineNumber) != normaliseLineNumber(invoiceLine.referenceLineCode))
                    {
                        continue;
                    }

                    // The notice line takes product code, name, ordered quantity and unit from the
                    // order line, and the delivered and backordered quantities and the purchase
                    // order line and product codes from the invoice line.
                    ESDRecordCustomerDeliveryNoticeLine noticeLine = new ESDRecordCustomerDeliveryNoticeLine();
                    noticeLine.lineType = "PRODUCT";
                    noticeLine.productCode = orderLine.productCode;
                    noticeLine.productName = orderLine.productName;
                    noticeLine.purchaseOrderLineCode = invoiceLine.referenceLineCode;
                    noticeLine.purchaseOrderProductCode = invoiceLine.referenceLineItemCode;
                    noticeLine.quantityOrdered = orderLine.quantity;
                    noticeLine.quantityDelivered = invoiceLine.quantityDelivered;
                    noticeLine.quantityBackordered = invoiceLine.quantityBackordered;
                    noticeLine.unitName = orderLine.unitName;
                    deliveryNotice.lines.Add(noticeLine);

                    // Each delivery ties the consignment to the invoice and its line, and its
                    // quantity is what isSalesOrderFullyDelivered adds up for the order line.
                    ESDRecordOrderProductDelivery productDelivery = new ESDRecordOrderProductDelivery();
                    productDelivery.deliveryCode = invoice.freightCarrierConsignCode;
                    productDelivery.deliveryDate = invoice.deliveredDate;
                    productDelivery.deliveryLineCode = invoiceLine.referenceLineCode;
                    productDelivery.invoiceCode = invoice.invoiceID;
                    productDelivery.invoiceLineCode = invoiceLine.keyInvoiceLineID;
                    productDelivery.quantity = invoiceLine.quantityDelivered;

                    // Keyed by the order line's internalID as an int. A non-numeric internalID
                    // throws here, which runRoutine's catch reports as an order error.
                    int orderLineID = Convert.ToInt32(orderLine.internalID);
                    if (!lineProductDeliveries.ContainsKey(orderLineID))
                    {
                        // Two invoice lines that reference the same order line add two deliveries
                        // to that line's list.
                        lineProductDeliveries.Add(orderLineID, new List<ESDRecordOrderProductDelivery>());
                    }
                    lineProductDeliveries[orderLineID].Add(productDelivery);
                    break;
                }
            }

            return deliveryNotice;
        }
    }
}
