/*
 * Pushes records held in the Connector's local database into an adaptor's data source and records
 * the outcome. Four per-record methods handle a sales order, purchase order, customer account
 * payment and supplier invoice, and they share one pattern. Each starts from a configuration-error
 * document and, when an adaptor is given, hands the record to AdaptorDataMappingRoute and logs the
 * outcome. On success it sets Imported='Y', plus IsLocked='Y' when the adaptor's
 * lockImportedOrders is "Y". Only the sales-order method first raises an attempt counter, and it
 * aborts if that update fails; importAdaptorSaleOrders feeds it one or many orders and can email
 * an HTML report.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using EcommerceStandardsDocuments;

namespace ConnectorLibrary
{
    public class AdaptorDataImport
    {
        #region "Constants"
        /// <summary>
        /// importAdaptorSaleOrders adds its attempt filter only for a maximum above zero, so this
        /// value, like 0, applies no cap.
        /// </summary>
        public const int DATA_IMPORT_MAXIMUM_RETRY_ATTEMPTS_NOT_SET = -1;
        /// <summary>
        /// Unix epoch in UTC; the report adds an order's sentDate milliseconds to it, so 86400000
        /// gives 1970-01-02 00:00:00 UTC before conversion to local time.
        /// </summary>
        public static DateTime EPOCH_DATE_TIME = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        #endregion

        #region "Static methods"
        public static EcommerceStandardsDocuments.ESDocument importOrderSaleToAdaptorDataSource(AdaptorRecordOrderSale adaptorOrderSale, Adaptor adaptor, string dataFileLocation)
        {
            // adaptorOrderSale must not be null, since its id is read here before any check; a
            // null adaptor returns this document unchanged.
            EcommerceStandardsDocuments.ESDocument result = new EcommerceStandardsDocuments.ESDocument(WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION, "Unable to import sales order ID: " + adaptorOrderSale.adaptorOrderSaleID.ToString() + " since the accounting system has not been set.");

            if (adaptor != null)
            {
                try
                {
                    // Record that an attempt has been made to import so that the Connector can attempt to cap the number of failed attempts to import an
                    // order.
                    dbResult attemptedImportRecordResult = LocalDatabaseConnector.executeNonQuery("UPDATE adaptor_order_sale SET DataImportAttemptCount=DataImportAttemptCount+1, DataImportAttemptLastDateTime=" + DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString() + " WHERE AdaptorOrderSale_id=" + adaptorOrderSale.adaptorOrderSaleID.ToString(), dataFileLocation);

                    // If the counter cannot be updated, the import is not tried and the result
                    // keeps its initial configuration-error status and message, with only the
                    // error logged.
                    if (attemptedImportRecordResult.result)
                    {
                        # region "- Import sales order into adaptor data source routine -"
                        EcommerceStandardsDocuments.ESDocument adaptorInsertionResult = AdaptorDataMappingRoute.insertedRoutedDataImportOrderSale(adaptor, adaptorOrderSale.esdOrderSaleRecord);

                        // Success is judged only by resultStatus equal to RESULT_SUCCESS; any
                        // other status is returned to the caller together with the routing
                        // result's message.
                        if (adaptorInsertionResult.resultStatus == WebResultConstants.RESULT_SUCCESS)
                        {
                            MessageLogEvent.addMessage("Accounting Connector", "Order ID: " + adaptorOrderSale.adaptorOrderSaleID.ToString() + " has been imported into the adaptor's data source.", "Order ID: " + adaptorOrderSale.adaptorOrderSaleID.ToString(), MessageLogEvent.INFO);
                            result.resultStatus = WebResultConstants.RESULT_SUCCESS;
                            result.message = "Order ID: " + adaptorOrderSale.adaptorOrderSaleID.ToString() + " has been imported into the adaptor's data source. Order ID: " + adaptorOrderSale.adaptorOrderSaleID.ToString();

                            string lockOrderSQL = "";
                            // The lock is appended to the same UPDATE so that Imported and
                            // IsLocked change together; with "Y" the statement reads SET
                            // Imported='Y', IsLocked = 'Y' WHERE AdaptorOrderSale_id=...
                            if (adaptor.lockImportedOrders == "Y")
                            {
                                lockOrderSQL = ", IsLocked = 'Y'";
                            }

                            dbResult markImportedResult = LocalDatabaseConnector.executeNonQuery("UPDATE adaptor_order_sale SET Imported='Y'" + lockOrderSQL + " WHERE AdaptorOrderSale_id=" + adaptorOrderSale.adaptorOrderSaleID.ToString(), dataFileLocation);

                            // A failed status update is only logged and the result stays a
                            // success; the row keeps Imported='N' and so still matches
                            // importAdaptorSaleOrders' unimported query.
                            if (!markImportedResult.result)
                            {
                                MessageLogEvent.addMessage("Accounting Connector", "Order Sale ID: " + adaptorOrderSale.adaptorOrderSaleID.ToString() + " has been imported into the adaptor data source but its import status could not be updated.", markImportedResult.message, MessageLogEvent.ERROR);
                            }
                        } else
                        {
                            MessageLogEvent.addMessage("Accounting Connector", "Sales Order: " + adaptorOrderSale.adaptorOrderSaleID.ToString() + " was unable to be imported into the adaptor data source. ", adaptorInsertionResult.message, MessageLogEvent.ERROR);
                            result.resultStatus = adaptorInsertionResult.resultStatus;
                            result.message = adaptorInsertionResult.message;
                        }
                        #endregion
                    } else
                    {
                        MessageLogEvent.addMessage("Accounting Connector", "Order Sale ID: " + adaptorOrderSale.adaptorOrderSaleID.ToString() + " aborted attempt to import sales order since the attempt failed to be recorded.", attemptedImportRecordResult.message, MessageLogEvent.ERROR);
                    }
                } catch (COMException ex)
                {
                    MessageLogEvent.addMessage("Accounting Connector", "Unable to import the order(s) since the adaptor specific application files are not available.", ex.Message, MessageLogEvent.ERROR_SEVERE);
                    result.message = "An error occurred whilst trying to import the order(s) due to the adaptor specific application files are not available. Please check that the program has been installed correctly otherwise contact us with the error.";
                } catch (Exception e)
                {
                    MessageLogEvent.addMessage("Accounting Connector", "An error occurred whilst trying to import the sales order(s).", e.Message, MessageLogEvent.ERROR);
                    result.message = "An error occurred whilst trying to import the sales order(s). Please check the log files and report the technical error.";
                }
            }

            return result;
        }

        /// <summary>
        /// Follows the sales-order flow but has no attempt counter: the record goes straight to
        /// AdaptorDataMappingRoute and the adaptor_order_purchase row is marked on success.
        /// </summary>
        public static EcommerceStandardsDocuments.ESDocument importOrderPurchaseToAdaptorDataSource(AdaptorRecordOrderPurchase adaptorOrderPurchase, Adaptor adaptor, string dataFileLocation)
        {
            EcommerceStandardsDocuments.ESDocument result = new EcommerceStandardsDocuments.ESDocument(WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION, "Unable to import purchase order ID: " + adaptorOrderPurchase.adaptorOrderPurchaseID.ToString() + " since th adaptor has not been set.");

            if (adaptor != null)
            {
                try
                {
                    # region "- Import purchase order into adaptor data source routine -"
                    EcommerceStandardsDocuments.ESDocument adaptorInsertionResult = AdaptorDataMappingRoute.insertedRoutedDataImportOrderPurchase(adaptor, adaptorOrderPurchase.esdOrderPurchaseRecord);

                    if (adaptorInsertionResult.resultStatus == WebResultConstants.RESULT_SUCCESS)
                    {
                        MessageLogEvent.addMessage("Accounting Connector", "Order ID: " + adaptorOrderPurchase.adaptorOrderPurchaseID.ToString() + " has been imported into the adaptor's data source.", "Order ID: " + adaptorOrderPurchase.adaptorOrderPurchaseID.ToString(), MessageLogEvent.INFO);
                        result.resultStatus = WebResultConstants.RESULT_SUCCESS;
                        result.message = "Purchase Order ID: " + adaptorOrderPurchase.adaptorOrderPurchaseID.ToString() + " has been imported into the adaptor's data source. Order ID: " + adaptorOrderPurchase.adaptorOrderPurchaseID.ToString();

                        string lockOrderSQL = "";
                        if (adaptor.lockImportedOrders == "Y")
                        {
                            lockOrderSQL = ", IsLocked = 'Y'";
                        }

                        dbResult markImportedResult = LocalDatabaseConnector.executeNonQuery("UPDATE adaptor_order_purchase SET Imported='Y'" + lockOrderSQL + " WHERE AdaptorOrderPurchase_id=" + adaptorOrderPurchase.adaptorOrderPurchaseID.ToString(), dataFileLocation);

                        // A failed marking is only logged; the result stays successful because the
                        // insert into the data source already succeeded.
                        if (!markImportedResult.result)
                        {
                            MessageLogEvent.addMessage("Accounting Connector", "Order ID: " + adaptorOrderPurchase.adaptorOrderPurchaseID.ToString() + " has been imported into the adaptor data source but its import status could not be updated.", markImportedResult.message, MessageLogEvent.ERROR);
                        }
                    } else
                    {
                        MessageLogEvent.addMessage("Accounting Connector", "Order: " + adaptorOrderPurchase.adaptorOrderPurchaseID.ToString() + " was unable to be imported into the adaptor data source. ", adaptorInsertionResult.message, MessageLogEvent.ERROR);
                        result.resultStatus = adaptorInsertionResult.resultStatus;
                        result.message = adaptorInsertionResult.message;
                    }
                    #endregion
                } catch (COMException ex)
                {
                    MessageLogEvent.addMessage("Accounting Connector", "Unable to import the purchsae order(s) since the adaptor specific application files are not available.", ex.Message, MessageLogEvent.ERROR_SEVERE);
                    result.message = "An error occurred whilst trying to import the purchsae order(s) due to the adaptor specific application files are not available. Please check that the program has been installed correctly otherwise contact us with the error.";
                } catch (Exception e)
                {
                    MessageLogEvent.addMessage("Accounting Connector", "An error occurred whilst trying to import the purchase order(s).", e.Message, MessageLogEvent.ERROR);
                    result.message = "An error occurred whilst trying to import the purchase order(s). Please check the log files and report the technical error.";
                }
            }

            return result;
        }

        /// <summary>
        /// Imports one customer account payment.
        /// </summary>
        public static EcommerceStandardsDocuments.ESDocument importCustomerAccountPaymentToAdaptorDataSource(AdaptorRecordCustomerAccountPayment customerAccountPayment, Adaptor adaptor, string dataFileLocation)
        {
            // The payment record is read before the adaptor check, so customerAccountPayment must
            // not be null even when no adaptor is passed.
            ESDRecordCustomerAccountPayment customerAccountPaymentRecord = customerAccountPayment.esdPaymentRecord;

            EcommerceStandardsDocuments.ESDocument result = new EcommerceStandardsDocuments.ESDocument(WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION, "Unable to import customer account payment, ID: " + customerAccountPaymentRecord.paymentID + " since the accounting/ERP system has not been set.");

            if (adaptor != null)
            {
                try
                {
                    # region "- Import customer account payment into adaptor data source routine -"
                    EcommerceStandardsDocuments.ESDocument adaptorInsertionResult = AdaptorDataMappingRoute.insertedRoutedDataImportCustomerAccountPayment(adaptor, customerAccountPaymentRecord);

                    if (adaptorInsertionResult.resultStatus == WebResultConstants.RESULT_SUCCESS)
                    {
                        MessageLogEvent.addMessage("Accounting Connector", "Payment ID: " + customerAccountPaymentRecord.paymentID + " has been imported into the Accounting/ERP System.", "Payment ID: " + customerAccountPaymentRecord.paymentID, MessageLogEvent.INFO);
                        result.resultStatus = WebResultConstants.RESULT_SUCCESS;
                        result.message = "Payment ID: " + customerAccountPaymentRecord.paymentID + " has been imported into the Accounting System. Payment ID: " + customerAccountPaymentRecord.paymentID;

                        string lockOrderSQL = "";
                        // Payments reuse the adaptor's lockImportedOrders setting to decide
                        // whether the imported row is locked.
                        if (adaptor.lockImportedOrders == "Y")
                        {
                            lockOrderSQL = ", IsLocked = 'Y'";
                        }

                        // The row is matched on the container's esdRecordCustomerAccountPaymentID,
                        // not on the paymentID that appears in the log messages.
                        dbResult markImportedResult = LocalDatabaseConnector.executeNonQuery("UPDATE adaptor_customer_account_payment SET Imported='Y'" + lockOrderSQL + " WHERE AdaptorCustomerAccountPayment_id=" + customerAccountPayment.esdRecordCustomerAccountPaymentID.ToString(), dataFileLocation);

                        if (!markImportedResult.result)
                        {
                            MessageLogEvent.addMessage("Accounting Connector", "Payment ID: " + customerAccountPaymentRecord.paymentID + " has been imported into the Accounting/ERP System but its import status could not be updated.", markImportedResult.message, MessageLogEvent.ERROR);
                        }
                    } else
                    {
                        MessageLogEvent.addMessage("Accounting Connector", "Payment: " + customerAccountPaymentRecord.paymentID + " was unable to be imported into the Accounting/ERP System. ", adaptorInsertionResult.message, MessageLogEvent.ERROR);
                        result.resultStatus = adaptorInsertionResult.resultStatus;
                        result.message = adaptorInsertionResult.message;
                    }
                    #endregion
                } catch (COMException ex)
                {
                    MessageLogEvent.addMessage("Accounting Connector", "Unable to import the customer account payment(s) since the accounting specific application files are not available.", ex.Message, MessageLogEvent.ERROR_SEVERE);
                    result.message = "An error occurred whilst trying to import the customer account payment(s) due to the accounting specific application files are not available. Please check that the program has been installed correctly otherwise contact us with the error.";
                } catch (Exception e)
                {
                    MessageLogEvent.addMessage("Accounting Connector", "An error occurred whilst trying to import the customer account payment(s).", e.Message, MessageLogEvent.ERROR);
                    result.message = "An error occurred whilst trying to import the customer account payment(s). Please check the log files and report the technical error.";
                }
            }

            return result;
        }

        /// <summary>
        /// Same pattern as the purchase-order import, with the Imported and IsLocked flags written
        /// to adaptor_supplier_invoice by AdaptorSupplierInvoice_id.
        /// </summary>
        public static EcommerceStandardsDocuments.ESDocument importSupplierInvoiceToAdaptorDataSource(AdaptorRecordSupplierInvoice adaptorSupplierInvoice, Adaptor adaptor, string dataFileLocation)
        {
            EcommerceStandardsDocuments.ESDocument result = new EcommerceStandardsDocuments.ESDocument(WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION, "Unable to import supplier invoice ID: " + adaptorSupplierInvoice.adaptorSupplierInvoiceID.ToString() + " since th adaptor has not been set.");

            if (adaptor != null)
            {
                try
                {
                    # region "- Import supplier invoice data into adaptor data source routine -"
                    EcommerceStandardsDocuments.ESDocument adaptorInsertionResult = AdaptorDataMappingRoute.insertedRoutedDataImportSupplierInvoice(adaptor, adaptorSupplierInvoice.esdSupplierInvoiceRecord);

                    if (adaptorInsertionResult.resultStatus == WebResultConstants.RESULT_SUCCESS)
                    {
                        MessageLogEvent.addMessage("Accounting Connector", "Supplier Invoice ID: " + adaptorSupplierInvoice.adaptorSupplierInvoiceID.ToString() + " has been imported into the adaptor's data source.", "Supplier Invoice ID: " + adaptorSupplierInvoice.adaptorSupplierInvoiceID.ToString(), MessageLogEvent.INFO);
                        result.resultStatus = WebResultConstants.RESULT_SUCCESS;
                        result.message = "Supplier Invoice ID: " + adaptorSupplierInvoice.adaptorSupplierInvoiceID.ToString() + " has been imported into the adaptor's data source. Supplier Invoice ID: " + adaptorSupplierInvoice.adaptorSupplierInvoiceID.ToString();

                        string lockOrderSQL = "";
                        if (adaptor.lockImportedOrders == "Y")
                        {
                            lockOrderSQL = ", IsLocked = 'Y'";
                        }

                        dbResult markImportedResult = LocalDatabaseConnector.executeNonQuery("UPDATE adaptor_supplier_invoice SET Imported='Y'" + lockOrderSQL + " WHERE AdaptorSupplierInvoice_id=" + adaptorSupplierInvoice.adaptorSupplierInvoiceID.ToString(), dataFileLocation);

                        if (!markImportedResult.result)
                        {
                            MessageLogEvent.addMessage("Accounting Connector", "Supplier Invoice ID: " + adaptorSupplierInvoice.adaptorSupplierInvoiceID.ToString() + " has been imported into the adaptor data source but its import status could not be updated.", markImportedResult.message, MessageLogEvent.ERROR);
                        }
                    } else
                    {
                        MessageLogEvent.addMessage("Accounting Connector", "Supplier Invoice: " + adaptorSupplierInvoice.adaptorSupplierInvoiceID.ToString() + " was unable to be imported into the adaptor data source. ", adaptorInsertionResult.message, MessageLogEvent.ERROR);
                        result.resultStatus = adaptorInsertionResult.resultStatus;
                        result.message = adaptorInsertionResult.message;
                    }
                    #endregion
                } catch (COMException ex)
                {
                    MessageLogEvent.addMessage("Accounting Connector", "Unable to import the supplier invoice(s) since the adaptor specific application files are not available.", ex.Message, MessageLogEvent.ERROR_SEVERE);
                    result.message = "An error occurred whilst trying to import the supplier invoice(s) due to the adaptor specific application files are not available. Please check that the program has been installed correctly otherwise contact us with the error.";
                } catch (Exception e)
                {
                    MessageLogEvent.addMessage("Accounting Connector", "An error occurred whilst trying to import the supplier invoice(s).", e.Message, MessageLogEvent.ERROR);
                    result.message = "An error occurred whilst trying to import the supplier invoice(s). Please check the log files and report the technical error.";
                }
            }

            return result;
        }

        /// <summary>
        /// Imports either the single order adaptorSalesOrderID (importUnimported false) or every
        /// local order with Imported='N' (importUnimported true), then optionally emails an HTML
        /// report. The unimported set can be limited to the given adaptor and to orders tried fewer
        /// than dataImportAttemptMaxCount times. Data is read from
        /// ConnectorHostConfig.localDataSourceLocation, not from a parameter.
        /// </summary>
        public static EcommerceStandardsDocuments.ESDocument importAdaptorSaleOrders(int adaptorSalesOrderID, Boolean importUnimported, Adaptor adaptor, Boolean sendImportReportEmail, String emailRoutinelabel, String reportFromEmailAddress, String reportToEmailAddress, String reportEmailSubject, int dataImportAttemptMaxCount)
        {
            // Still returned unchanged when the loop stops because no adaptor was found for an
            // order's ConnectorKey, since that break replaces nothing.
            EcommerceStandardsDocuments.ESDocument result = new EcommerceStandardsDocuments.ESDocument(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred and no sales order(s) were able to be imported");

            List<int> salesOrderIDs = new List<int>();
            // Cleared only when an order reaches the adaptor and its import fails; orders skipped
            // by a break leave it set.
            Boolean wasSuccessful = true;
            int foundCount = 0;
            int processedCount = 0;
            string allImportedMessages = "";
            // Captured before the loop because adaptor is reassigned per order when none was
            // passed; testing adaptor inside the loop would stop resolving adaptors after the
            // first order.
            Boolean adaptorGiven = adaptor != null;

            if (importUnimported)
            {
                // Filters are added only when they apply: the adaptor filter when an adaptor is
                // passed, and the attempt cap for a maximum above zero. For example, adaptor id 3
                // and maximum 5 yield WHERE Imported = 'N' AND ConnectorAdaptor_id=3 AND
                // DataImportAttemptCount < 5, so an order already tried five times is skipped.
                dbResult unimportedSaleOrdersResult = LocalDatabaseConnector.executeQuery("SELECT AdaptorOrderSale_id FROM adaptor_order_sale WHERE Imported = 'N'" + (adaptor != null ? " AND ConnectorAdaptor_id=" + adaptor.connectorAdaptorID.ToString() : "") + (dataImportAttemptMaxCount > 0 ? " AND DataImportAttemptCount < " + dataImportAttemptMaxCount.ToString() : ""), ConnectorHostConfig.localDataSourceLocation);

                if (unimportedSaleOrdersResult.result)
                {
                    if (unimportedSaleOrdersResult.resultSet.Rows.Count > 0)
                    {
                        for (int unimportedSaleOrdersResultSetIndex = 0; unimportedSaleOrdersResultSetIndex < unimportedSaleOrdersResult.resultSet.Rows.Count; unimportedSaleOrdersResultSetIndex++)
                        {
                            // Column 0 is AdaptorOrderSale_id, the only column selected.
                            salesOrderIDs.Add(Convert.ToInt32(unimportedSaleOrdersResult.resultSet.Rows[unimportedSaleOrdersResultSetIndex][0]));
                        }
                    } else
                    {
                        // An empty set is reported as success, and the empty list makes the loop
                        // below do nothing.
                        MessageLogEvent.addMessage("Accounting Connector", "No sales orders to import.", unimportedSaleOrdersResult.message, MessageLogEvent.INFO);
                        result.message = "No sales orders to import.";
                        result.resultStatus = WebResultConstants.RESULT_SUCCESS;
                    }
                } else
                {
                    // A failed query leaves the list empty, so this error status is what the
                    // method returns.
                    MessageLogEvent.addMessage("Accounting Connector", "Unable to find any sales orders to import.", unimportedSaleOrdersResult.message, MessageLogEvent.ERROR);
                    result.message = "Unable to obtain the sales orders from the Connector's database to import it into the adaptor's data source.";
                    result.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_INVALID_DATA;
                }
            } else
            {
                // A single requested order is imported without checking its Imported flag or its
                // attempt count.
                salesOrderIDs.Add(adaptorSalesOrderID);
            }

            // Fixed before the loop, so orders skipped by a break still count as found and appear
            // as failed in the report.
            foundCount = salesOrderIDs.Count;

            foreach (int currentSaleID in salesOrderIDs)
            {
                Boolean isImported = false;
                string importMessage = "";
                // Loaded by id from the local database; a null container logs an error and stops
                // the whole run.
                AdaptorRecordOrderSale saleOrderContainer = AdaptorRecordOrderSale.getWebDataOrderFromDatabase(currentSaleID, ConnectorHostConfig.localDataSourceLocation);

                if (saleOrderContainer != null)
                {
                    // Looks up the ConnectorKey of the adaptor that owns the order; this runs even
                    // when an adaptor was passed, and anything other than one row stops the run.
                    dbResult localAccountingSystem = LocalDatabaseConnector.executeQuery("SELECT ConnectorKey FROM connector_adaptor WHERE connectorAdaptor_id = " + saleOrderContainer.connectorAdaptorID.ToString(), ConnectorHostConfig.localDataSourceLocation);

                    if (localAccountingSystem.result && localAccountingSystem.resultSet.Rows.Count == 1)
                    {
                        MessageLogEvent.addMessage("Accounting Connector", "Attempting to import sales order ID:" + currentSaleID.ToString() + " into the adaptor's data source", "", MessageLogEvent.DEBUG);

                        // When no adaptor is passed, each order is imported through the adaptor
                        // that it belongs to.
                        if (!adaptorGiven)
                        {
                            // Resolves ConnectorKey (column 0) to an adaptor; a null adaptor ends
                            // the loop at the break below.
                            adaptor = ConnectorHostConfig.getAccountingAdaptor(localAccountingSystem.resultSet.Rows[0][0].ToString());
                        }

                        if (adaptor != null)
                        {
                            // Overwritten for each order, so after the loop result reflects the
                            // last order that reached an import.
                            result = AdaptorDataImport.importOrderSaleToAdaptorDataSource(saleOrderContainer, adaptor, ConnectorHostConfig.localDataSourceLocation);

                            if (result.resultStatus == WebResultConstants.RESULT_SUCCESS)
                            {
                                processedCount++;
                                isImported = true;
                                importMessage = "Sales order successfully imported";
                            } else
                            {
                                wasSuccessful = false;
                                importMessage = result.message;
                            }
                        } else { break; }
                    } else
                    {
                        // A missing or ambiguous adaptor row sets a configuration error and ends
                        // the loop, so later orders are neither imported nor reported.
                        MessageLogEvent.addMessage("Accounting Connector", "Unable to import sales order ID:" + currentSaleID.ToString() + " into the adaptor data source.", localAccountingSystem.message, MessageLogEvent.ERROR);
                        result.message = "Unable to obtain the adaptor associated with the sales order from the local database.";
                        result.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                        importMessage = result.message;
                        break;
                    }

                    // Only orders that reached an import attempt add a block, since both breaks
                    // skip this line. Text fields are HTML-encoded, and sentDate is read as Unix
                    // milliseconds, so a sentDate of 1000 shows as 1970-01-01 00:00:01 UTC
                    // converted to local time.
                    allImportedMessages += "<br/><table width=\"640\" align=\"center\" style=\"background-color: #ffffff;\"><tr><td width=\"220\" align=\"right\">Order Imported:</td><td valign=\"top\"><b>" + (isImported ? "<span style=\"color:green\">Yes</span>" : "<span style=\"color:red\">No</span>") + "</b></td></tr>" +
                        "<tr><td width=\"220\" align=\"right\">Sales Order Code:</td><td><b>" + System.Net.WebUtility.HtmlEncode(saleOrderContainer.esdOrderSaleRecord.salesOrderCode) + "</b></td></tr>" +
                        "<tr><td width=\"220\" align=\"right\">Purchase Order Number:</td><td><b>" + System.Net.WebUtility.HtmlEncode(saleOrderContainer.esdOrderSaleRecord.purchaseOrderNumber) + "</b></td></tr>" +
                        "<tr><td width=\"220\" align=\"right\">Connector Sales Order ID:</td><td><b>" + saleOrderContainer.adaptorOrderSaleID.ToString() + "</b></td></tr>" +
                        "<tr><td width=\"220\" align=\"right\">Order Date:</td><td>" + AdaptorDataImport.EPOCH_DATE_TIME.AddMilliseconds(Convert.ToInt64(saleOrderContainer.esdOrderSaleRecord.sentDate)).ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss") + "</td></tr>" +
                        "<tr><td width=\"220\" align=\"right\">Customer Account Code:</td><td>" + System.Net.WebUtility.HtmlEncode(saleOrderContainer.esdOrderSaleRecord.customerAccountCode) + "</td></tr>" +
                        "<tr><td width=\"220\" align=\"right\">Key Customer Account ID:</td><td>" + System.Net.WebUtility.HtmlEncode(saleOrderContainer.esdOrderSaleRecord.keyCustomerAccountID) + "</td></tr>" +
                        "<tr><td width=\"220\" align=\"right\" valign=\"top\">Message:</td><td><b>" + System.Net.WebUtility.HtmlEncode(importMessage) + "</b></td></tr></table>";
                } else
                {
                    // The logged detail is result.message before it is replaced, so it holds the
                    // previous order's outcome or the initial message.
                    MessageLogEvent.addMessage("Accounting Connector", "Unable to import sales order ID:" + currentSaleID.ToString() + " into the adaptor's data source.", result.message, MessageLogEvent.ERROR);
                    result.message = "Unable to obtain the sales order from the local database to import it into the adaptor's data source.";
                    result.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_INVALID_DATA;
                    break;
                }
            } //next saleID

            // Any failed order turns the overall result into RESULT_ERROR_CONNECTOR_PROCESSING,
            // even when later orders succeeded.
            if (!wasSuccessful)
            {
                result.message = "Not all sales orders were able to be imported. See Connector messeage logs for details.";
                result.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING;
            }

            // Needs a non-null adaptor. When none was passed, this is the adaptor of the last
            // order resolved, and its SMTP settings are used. When no order resolved one, no email
            // is sent.
            if (sendImportReportEmail && adaptor != null)
            {
                MessageLogEvent.addMessage(adaptor.adaptorName, "Attempting to send out an email notification for the \"" + emailRoutinelabel + "\" routine.", "Routine: " + emailRoutinelabel + " SMTP: " + ConnectorHostConfig.connectorProperties["EmailSMTP"] + " To Email Addresses: " + reportToEmailAddress + " From Email Address: " + reportFromEmailAddress, MessageLogEvent.DEBUG);

                // Counts come from the loop: 5 found and 3 processed show 2 failed. The Message
                // row is added only when at least one import failed.
                string importResultsReportHtml = "<table width=\"640\" align=\"center\" style=\"background-color: #ffffff;\"><tr><td colspan=\"2\">The " + System.Net.WebUtility.HtmlEncode(emailRoutinelabel) + " routine has been just been run.<br/>Below are the results of importing the sales orders.<br/><br/></td></tr>" +
                    "<tr><td width=\"220\" align=\"right\">Orders Found:</td><td><b>" + foundCount.ToString() + "</b></td></tr>" +
                    "<tr><td width=\"220\" align=\"right\">Orders Sucessfully Imported:</td><td valign=\"top\"><b>" + processedCount.ToString() + "</b></td></tr>" +
                    "<tr><td width=\"220\" align=\"right\">Orders Failed To Import:</td><td><b>" + (foundCount - processedCount).ToString() + "</b></td></tr>" +
                    "<tr><td width=\"220\" align=\"right\">All Imports Successful:</td><td valign=\"top\"><b>" + (wasSuccessful ? "<span style=\"color:green\">Yes</span>" : "<span style=\"color:red\">No</span>") + "</b></td></tr>" + (wasSuccessful ? "" : "<tr><td width=\"220\" align=\"right\" valign=\"top\">Message:</td><td>" + (wasSuccessful ? "Sales order data imports successfully ran" : "Not all sales orders were able to be imported.") + "</b></td></tr>") + "</table>" +
                    "<br/><br/>" +
                    allImportedMessages;

                // A failed send is only logged and does not change the returned result.
                WebResult wbResult = AdaptorRoutine.sendEmailNotification(adaptor.emailSMTP, adaptor.emailSMTPUser, adaptor.emailSMTPPass, adaptor.emailSMTPEnableSSL, adaptor.emailSMTPPort, adaptor.emailSMTPTimeoutSeconds, reportToEmailAddress, reportFromEmailAddress, reportEmailSubject, importResultsReportHtml);

                if (wbResult.resultStatus == WebResult.WEB_RESULT_STATUS_SUCCESS)
                {
                    MessageLogEvent.addMessage(adaptor.adaptorName, "An email notification has been sent out for the \"" + emailRoutinelabel + "\" routine.", "Routine: " + emailRoutinelabel, MessageLogEvent.DEBUG);
                } else
                {
                    MessageLogEvent.addMessage(adaptor.adaptorName, "An error occurred while trying to send out an email notification for the \"" + emailRoutinelabel + "\" routine.", "Routine: " + emailRoutinelabel + " Error: " + wbResult.message, MessageLogEvent.ERROR);
                }
            }

            return result;
        }
        #endregion
    }
}
