/*
 * Implements the service contract, mostly by delegating to static ConnectorHostConfig state and
 * helpers, so every session acts on the same shared host configuration. The purchase order,
 * customer account payment and supplier invoice imports share one flow. Each builds a list of
 * local record IDs, either the single ID given or every row still flagged Imported = 'N'. It then
 * loads each record from the local database, looks up the ConnectorKey for the record's
 * connectorAdaptorID, and passes the record and adaptor to AdaptorDataImport. Subscribing a UI
 * stores the session's callback channel in ConnectorHostConfig so it can be reached after the call
 * returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ServiceModel;
using ConnectorLibrary;

namespace ConnectorServiceContract
{
    /// <summary>
    /// Runs as the WCF service object; the callback channel lookups depend on
    /// OperationContext.Current, which is only set while an operation is being dispatched.
    /// </summary>
    public class InternalCommunicator : IConnectorService
    {
        public string getDatabaseLocation()
        {
            IConnectorServiceCallbacks callback = OperationContext.Current.GetCallbackChannel<IConnectorServiceCallbacks>();
            // The path is the folder constant followed directly by the file name constant with no
            // separator inserted, so it forms a valid path only when the folder constant ends in a
            // separator.
            return LocalDatabaseConnector.LOCALDBFOLDERPATH + LocalDatabaseConnector.LOCALDBFILENAME;
        }

        public string getConnectorHostLocation()
        {
            // Element 0 of the command-line arguments is the host program's own executable path,
            // so the directory returned is the folder holding that executable rather than the
            // current working directory.
            string strExeFilePath = Environment.GetCommandLineArgs()[0];
            return Path.GetDirectoryName(strExeFilePath);
        }

        public bool reloadConnectors()
        {
            return ConnectorHostConfig.reloadAdaptors();
        }

        public bool reloadAdaptorProperties(string adaptorKey)
        {
            // An unknown key gives null here, and the method returns false without syncing or
            // loading anything.
            Adaptor adaptor = ConnectorHostConfig.getAccountingAdaptor(adaptorKey);
            if (adaptor != null)
            {
                // The mappings come back keyed by adaptor ID; only the entry for this adaptor is
                // used, and a missing entry also ends in false.
                Dictionary<int, Dictionary<string, AdaptorDataMapping>> adaptorDataMappings = AdaptorDataMapping.getAdaptorsDataMappings(ConnectorHostConfig.localDataSourceLocation, adaptor.connectorAdaptorID, 0, false);
                Dictionary<string, AdaptorDataMapping> ecommerceDataMappings;
                if (adaptorDataMappings.TryGetValue(adaptor.connectorAdaptorID, out ecommerceDataMappings))
                {
                    // sync any changes made to the adaptor's local connector config from remote database
                    if (ConnectorHostConfig.reloadAdaptorSettings(adaptor.connectorAdaptorID))
                    {
                        // Properties are loaded only after the settings reload succeeds, so they
                        // are built from the synced configuration together with this adaptor's
                        // data mappings; a failed settings reload returns false and skips the
                        // load.
                        return adaptor.loadAdaptorProperties(ecommerceDataMappings);
                    }
                    return false;
                }
            }
            return false;
        }

        public bool reloadConnectorProperties()
        {
            return ConnectorHostConfig.loadConnectorProperties();
        }

        public bool subscribeConnectorUI()
        {
            // The channel belongs to the caller's session, so each subscribing UI client gets its
            // own channel.
            IConnectorServiceCallbacks callback = OperationContext.Current.GetCallbackChannel<IConnectorServiceCallbacks>();
            // Storing the channel in the shared ConnectorHostConfig list is what keeps it
            // reachable after this call returns.
            ConnectorHostConfig.ConnectorUICallback.Add(callback); 
            return true;
        }

        public EcommerceStandardsDocuments.ESDocument importSaleOrder(int esdrSalesOrderID, bool importUnimported)
        {
            // Sale orders are handled entirely by AdaptorDataImport; only the ID and the
            // importUnimported flag come from the caller, and the remaining arguments are fixed
            // for this entry point.
            return AdaptorDataImport.importAdaptorSaleOrders(esdrSalesOrderID, importUnimported, null, false, "", "", "", "", -1);
        }

        public EcommerceStandardsDocuments.ESDocument importPurchaseOrder(int esdrPurchaseOrderID, bool importUnimported)
        {
            // create artificial web result to initialise adaptorWebResult for messages
            EcommerceStandardsDocuments.ESDocument adaptorESResult = new EcommerceStandardsDocuments.ESDocument(WebResultConstants.RESULT_ERROR_UNKNOWN,
                "An unknown error occurred and no purchase order(s) were able to be imported");
            // IDs of local purchase order rows to process. The list stays empty if the unimported
            // lookup fails or finds nothing; the loop is then skipped and the status set in step 1
            // is returned.
            List<int> adaptorRecordOrderPurchaseToImport = new List<int>();
            // default is that all requested purchase orders are successfully imported
            bool isImported = true;

            // With importUnimported set, esdrPurchaseOrderID is ignored and every row still
            // flagged Imported = 'N' is queued instead.
            if (importUnimported)
            {
                // 1) Obtain all un-imported AdaptorOrderPurchase row ids from the Connector local database
                dbResult adaptorOrderPurchaseIDResult = LocalDatabaseConnector.executeQuery("SELECT AdaptorOrderPurchase_id FROM adaptor_order_purchase WHERE Imported = 'N'",
                    ConnectorHostConfig.localDataSourceLocation);
                if (adaptorOrderPurchaseIDResult.result)
                {
                    // Zero rows counts as success: the result becomes RESULT_SUCCESS with a "No
                    // purchase orders to import." message and no adaptor is called.
                    if (adaptorOrderPurchaseIDResult.resultSet.Rows.Count > 0)
                    {
                        for (int i = 0; i < adaptorOrderPurchaseIDResult.resultSet.Rows.Count; i++)
                        {
                            // Column 0 is AdaptorOrderPurchase_id, converted to int so it can be
                            // used for the record lookup in step 2.
                            adaptorRecordOrderPurchaseToImport.Add(Convert.ToInt32(adaptorOrderPurchaseIDResult.resultSet.Rows[i][0]));
                        }
                    }
                    else
                    {
                        MessageLogEvent.addMessage("Accounting Connector", "No purchase orders to import.", adaptorOrderPurchaseIDResult.message, MessageLogEvent.INFO);
                        adaptorESResult.message = "No purchase orders to import.";
                        adaptorESResult.resultStatus = WebResultConstants.RESULT_SUCCESS;
                    }
                }
                else
                {
                    // A failed query leaves the list empty, so this data source error is exactly
                    // what the caller receives.
                    MessageLogEvent.addMessage("Accounting Connector", "Unable to find any purchase orders to import.", adaptorOrderPurchaseIDResult.message, MessageLogEvent.ERROR);
                    adaptorESResult.message = "Unable to obtain the purchase orders from the Connector's database to import it into the adaptor's data source.";
                    adaptorESResult.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_INVALID_DATA;
                }
            }
            else
            {
                // The given ID is treated as a local AdaptorOrderPurchase row ID and is queued
                // whether or not it is already marked imported.
                adaptorRecordOrderPurchaseToImport.Add(esdrPurchaseOrderID);
            }

            // 2) Obtain AdaptorOrderPurchase from local database and import into the adaptor
            foreach (int adaptorRecordOrderPurchaseID in adaptorRecordOrderPurchaseToImport)
            {
                // 2a) Obtain purchase order from the connector's database
                AdaptorRecordOrderPurchase adaptorRecordOrderPurchase = AdaptorRecordOrderPurchase.getPurchaseOrderFromDatabase(adaptorRecordOrderPurchaseID, ConnectorHostConfig.localDataSourceLocation);
                // A missing record sets an error status on the shared result but leaves isImported
                // unchanged, so a later record in the list can replace that status with its own
                // import result.
                if (adaptorRecordOrderPurchase != null)
                {
                    // the webresult will contain status on any adaptor record level errors
                    dbResult adaptorConfigDBResult = LocalDatabaseConnector.executeQuery("SELECT ConnectorKey FROM connector_adaptor WHERE connectorAdaptor_id = " + adaptorRecordOrderPurchase.connectorAdaptorID,
                        ConnectorHostConfig.localDataSourceLocation);
                    // Exactly one connector_adaptor row must match. Zero rows, several rows or a
                    // failed query all fall to the configuration error branch below.
                    if (adaptorConfigDBResult.result && adaptorConfigDBResult.resultSet.Rows.Count == 1)
                    {
                        MessageLogEvent.addMessage("Accounting Connector", "Attempting to import purchase order ID:" + adaptorRecordOrderPurchaseID + " into the adaptor's data source", "", MessageLogEvent.DEBUG);
                        // The ConnectorKey in column 0 selects the adaptor. The whole result
                        // object is replaced by the one this import returns, so after the loop it
                        // reflects the last record imported, unless a later lookup failure
                        // overwrites its status.
                        adaptorESResult = AdaptorDataImport.importOrderPurchaseToAdaptorDataSource(adaptorRecordOrderPurchase,
                            ConnectorHostConfig.getAccountingAdaptor(adaptorConfigDBResult.resultSet.Rows[0][0].ToString()),
                            ConnectorHostConfig.localDataSourceLocation);
                        // Any non-success import clears isImported, which forces the summary error
                        // after the loop even if later records succeed.
                        if (adaptorESResult.resultStatus != WebResultConstants.RESULT_SUCCESS)
                        {
                            isImported = false;
                        }
                    }
                    else
                    {
                        MessageLogEvent.addMessage("Accounting Connector", "Unable to import purchase order ID:" + adaptorRecordOrderPurchaseID + " into the adaptor data source.", adaptorConfigDBResult.message, MessageLogEvent.ERROR);
                        adaptorESResult.message = "Unable to obtain the adaptor associated with the purchase order from the local database.";
                        adaptorESResult.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                    }
                }
                else
                {
                    // The technical detail logged here is the current result message, which is
                    // either the previous record's outcome or the initial unknown-error text.
                    MessageLogEvent.addMessage("Accounting Connector", "Unable to import purchase order ID:" + adaptorRecordOrderPurchaseID + " into the adaptor's data source.", adaptorESResult.message, MessageLogEvent.ERROR);
                    adaptorESResult.message = "Unable to obtain the purchase order from the local database to import it into the adaptor's data source.";
                    adaptorESResult.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_INVALID_DATA;
                }
            }
            // For example, with IDs 4, 7 and 9 queued, if 7 fails and 9 succeeds, the result holds
            // 9's success after the loop. This block then replaces it with
            // RESULT_ERROR_CONNECTOR_PROCESSING and the summary message.
            if (!isImported)
            {
                adaptorESResult.message = "Not all purchase orders were able to be imported. See Connector messeage logs for details.";
                adaptorESResult.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING;
            }
            return adaptorESResult;
        }

        public WebResult importCustomerAccount(int esdrCustomerAccountID, bool importUnimported)
        {
            // create artificial web result to initialise adaptorWebResult for messages
            WebResult adaptorWebResult = new WebResult(WebResultConstants.RESULT_ERROR_UNKNOWN,
                "An unknown error occurred and no customer account(s) were able to be imported");
            return adaptorWebResult;
        }

        /// <summary>
        /// Follows the same two-step flow as importPurchaseOrder, but reads
        /// adaptor_customer_account_payment rows and imports through
        /// importCustomerAccountPaymentToAdaptorDataSource.
        /// </summary>
        public EcommerceStandardsDocuments.ESDocument importCustomerAccountPayment(int esdrCustomerAccountPaymentID, bool importUnimported)
        {
            // create artificial web result to initialise adaptorWebResult for messages
            EcommerceStandardsDocuments.ESDocument adaptorESResult = new EcommerceStandardsDocuments.ESDocument(WebResultConstants.RESULT_ERROR_UNKNOWN,
                "An unknown error occurred and no customer account payment(s) were able to be imported");
            // Local AdaptorCustomerAccountPayment row IDs; left empty when the lookup fails or
            // returns no rows, so the loop does nothing.
            List<int> adaptorRecordCustomerAccountPaymentToImport = new List<int>();
            // default is that all requested customer account payments are successfully imported
            bool isImported = true;

            if (importUnimported)
            {
                // 1) Obtain all un-imported AdaptorCustomerAccountPayment row ids from the Connector local database
                dbResult adaptorCustomerAccountPaymentIDResult = LocalDatabaseConnector.executeQuery("SELECT AdaptorCustomerAccountPayment_id FROM adaptor_customer_account_payment WHERE Imported = 'N'",
                    ConnectorHostConfig.localDataSourceLocation);
                if (adaptorCustomerAccountPaymentIDResult.result)
                {
                    // No unimported rows ends with RESULT_SUCCESS and no adaptor call.
                    if (adaptorCustomerAccountPaymentIDResult.resultSet.Rows.Count > 0)
                    {
                        for (int i = 0; i < adaptorCustomerAccountPaymentIDResult.resultSet.Rows.Count; i++)
                        {
                            adaptorRecordCustomerAccountPaymentToImport.Add(Convert.ToInt32(adaptorCustomerAccountPaymentIDResult.resultSet.Rows[i][0]));
                        }
                    }
                    else
                    {
                        MessageLogEvent.addMessage("Accounting Connector", "No customer account payments to import.", adaptorCustomerAccountPaymentIDResult.message, MessageLogEvent.INFO);
                        adaptorESResult.message = "No customer account payments to import.";
                        adaptorESResult.resultStatus = WebResultConstants.RESULT_SUCCESS;
                    }
                }
                else
                {
                    MessageLogEvent.addMessage("Accounting Connector", "Unable to find any customer account payments to import.", adaptorCustomerAccountPaymentIDResult.message, MessageLogEvent.ERROR);
                    adaptorESResult.message = "Unable to obtain the customer account payments from the Connector's database to import it into the adaptor's data source.";
                    adaptorESResult.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_INVALID_DATA;
                }
            }
            else
            {
                // Only the supplied ID is processed, and the Imported flag is not consulted.
                adaptorRecordCustomerAccountPaymentToImport.Add(esdrCustomerAccountPaymentID);
            }

            // 2) Obtain AdaptorCustomerAccountPayment from local database and import into the adaptor
            foreach (int adaptorRecordCustomerAccountPaymentID in adaptorRecordCustomerAccountPaymentToImport)
            {
                // 2a) Obtain customer account payment from the connector's database
                AdaptorRecordCustomerAccountPayment adaptorRecordCustomerAccountPayment = AdaptorRecordCustomerAccountPayment.getESDRCustomerAccountPaymentFromDatabase(adaptorRecordCustomerAccountPaymentID, ConnectorHostConfig.localDataSourceLocation);
                // A null record skips the adaptor lookup for that ID; the error status set below
                // does not clear isImported.
                if (adaptorRecordCustomerAccountPayment != null)
                {
                    // the webresult will contain status on any adaptor record level errors
                    dbResult adaptorConfigDBResult = LocalDatabaseConnector.executeQuery("SELECT ConnectorKey FROM connector_adaptor WHERE connectorAdaptor_id = " + adaptorRecordCustomerAccountPayment.connectorAdaptorID,
                        ConnectorHostConfig.localDataSourceLocation);
                    // The record's connectorAdaptorID must match exactly one connector_adaptor row
                    // to find which adaptor receives the payment.
                    if (adaptorConfigDBResult.result && adaptorConfigDBResult.resultSet.Rows.Count == 1)
                    {
                        MessageLogEvent.addMessage("Accounting Connector", "Attempting to import customer account payment, internal ID:" + adaptorRecordCustomerAccountPaymentID + " into the adaptor's accounting/ERP system.", "", MessageLogEvent.DEBUG);
                        // The returned document replaces the running result, so its status and
                        // message become what the caller sees unless a later record changes them.
                        adaptorESResult = AdaptorDataImport.importCustomerAccountPaymentToAdaptorDataSource(adaptorRecordCustomerAccountPayment,
                            ConnectorHostConfig.getAccountingAdaptor(adaptorConfigDBResult.resultSet.Rows[0][0].ToString()),
                            ConnectorHostConfig.localDataSourceLocation);
                        if (adaptorESResult.resultStatus != WebResultConstants.RESULT_SUCCESS)
                        {
                            isImported = false;
                        }
                    }
                    else
                    {
                        MessageLogEvent.addMessage("Accounting Connector", "Unable to import customer account payment, internal ID:" + adaptorRecordCustomerAccountPaymentID + " into the adaptor's accounting/ERP system.", adaptorConfigDBResult.message, MessageLogEvent.ERROR);
                        adaptorESResult.message = "Unable to obtain the accounting system associated with the customer account payment from the local database.";
                        adaptorESResult.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                    }
                }
                else
                {
                    MessageLogEvent.addMessage("Accounting Connector", "Unable to import customer account payment, internal ID:" + adaptorRecordCustomerAccountPaymentID + " into the adaptor's accounting/ERP system.", adaptorESResult.message, MessageLogEvent.ERROR);
                    adaptorESResult.message = "Unable to obtain the customer account payment from the local database to import it into the adaptor's accounting/ERP system.";
                    adaptorESResult.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_INVALID_DATA;
                }
            }
            // One failed adaptor import anywhere in the list is enough to turn the final result
            // into RESULT_ERROR_CONNECTOR_PROCESSING.
            if (!isImported)
            {
                adaptorESResult.message = "Not all customer account payments were able to be imported. See Connector messeage logs for details.";
                adaptorESResult.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING;
            }
            return adaptorESResult;
        }

        /// <summary>
        /// Same two-step flow again, over adaptor_supplier_invoice rows, imported through
        /// importSupplierInvoiceToAdaptorDataSource.
        /// </summary>
        public EcommerceStandardsDocuments.ESDocument importSupplierInvoice(int esdrSupplierInvoiceID, bool importUnimported)
        {
            // create artificial web result to initialise adaptorWebResult for messages
            EcommerceStandardsDocuments.ESDocument adaptorESResult = new EcommerceStandardsDocuments.ESDocument(WebResultConstants.RESULT_ERROR_UNKNOWN,
                "An unknown error occurred and no supplier invoice(s) were able to be imported");

            // Local AdaptorSupplierInvoice row IDs to process; it stays empty when the step 1
            // query fails or finds no unimported rows.
            List<int> adaptorRecordSupplierInvoiceToImport = new List<int>();
            // default is that all requested supplier invoice are successfully imported
            bool isImported = true;
            if (importUnimported)
            {
                // 1) Obtain all un-imported adaptor_supplier_invoice row ids from the Connector local database
                dbResult adaptorSalesInvoiceIDResult = LocalDatabaseConnector.executeQuery("SELECT AdaptorSupplierInvoice_id FROM adaptor_supplier_invoice WHERE Imported = 'N'",
                    ConnectorHostConfig.localDataSourceLocation);
                if (adaptorSalesInvoiceIDResult.result)
                {
                    // With no rows flagged Imported = 'N', the method returns RESULT_SUCCESS and a
                    // "No supplier invoices to import." message.
                    if (adaptorSalesInvoiceIDResult.resultSet.Rows.Count > 0)
                    {
                        for (int i = 0; i < adaptorSalesInvoiceIDResult.resultSet.Rows.Count; i++)
                        {
                            adaptorRecordSupplierInvoiceToImport.Add(Convert.ToInt32(adaptorSalesInvoiceIDResult.resultSet.Rows[i][0]));
                        }
                    }
                    else
                    {
                        MessageLogEvent.addMessage("Accounting Connector", "No supplier invoices to import.", adaptorSalesInvoiceIDResult.message, MessageLogEvent.INFO);
                        adaptorESResult.message = "No supplier invoices to import.";
                        adaptorESResult.resultStatus = WebResultConstants.RESULT_SUCCESS;
                    }
                }
                else
                {
                    MessageLogEvent.addMessage("Accounting Connector", "Unable to find any supplier invoices to import.", adaptorSalesInvoiceIDResult.message, MessageLogEvent.ERROR);
                    adaptorESResult.message = "Unable to obtain the supplier invoices from the Connector's database to import it into the adaptor's data source.";
                    adaptorESResult.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_INVALID_DATA;
                }
            }
            else
            {
                // The supplied ID is queued as is, even if that invoice was imported before.
                adaptorRecordSupplierInvoiceToImport.Add(esdrSupplierInvoiceID);
            }

            // 2) Obtain AdaptorSupplierInvoice from local database and import into the adaptor
            foreach (int adaptorRecordSupplierInvoiceID in adaptorRecordSupplierInvoiceToImport)
            {
                // 2a) Obtain supplier invoice from the connector's database
                AdaptorRecordSupplierInvoice adaptorRecordSupplierInvoice = AdaptorRecordSupplierInvoice.getSupplierInvoiceFromDatabase(adaptorRecordSupplierInvoiceID, ConnectorHostConfig.localDataSourceLocation);
                // If the invoice cannot be loaded, its adaptor is never looked up and the error
                // below is only kept if no later record replaces the result.
                if (adaptorRecordSupplierInvoice != null)
                {
                    // the webresult will contain status on any adaptor record level errors
                    dbResult adaptorConfigDBResult = LocalDatabaseConnector.executeQuery("SELECT ConnectorKey FROM connector_adaptor WHERE connectorAdaptor_id = " + adaptorRecordSupplierInvoice.connectorAdaptorID,
                        ConnectorHostConfig.localDataSourceLocation);
                    // A single matching connector_adaptor row is required; anything else is
                    // reported as RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION.
                    if (adaptorConfigDBResult.result && adaptorConfigDBResult.resultSet.Rows.Count == 1)
                    {
                        MessageLogEvent.addMessage("Accounting Connector", "Attempting to import supplier invoice ID:" + adaptorRecordSupplierInvoiceID + " into the adaptor's data source", "", MessageLogEvent.DEBUG);
                        // The adaptor is resolved by ConnectorKey, and the document it returns
                        // becomes the running result for the loop.
                        adaptorESResult = AdaptorDataImport.importSupplierInvoiceToAdaptorDataSource(adaptorRecordSupplierInvoice,
                            ConnectorHostConfig.getAccountingAdaptor(adaptorConfigDBResult.resultSet.Rows[0][0].ToString()),
                            ConnectorHostConfig.localDataSourceLocation);
                        if (adaptorESResult.resultStatus != WebResultConstants.RESULT_SUCCESS)
                        {
                            isImported = false;
                        }
                    }
                    else
                    {
                        MessageLogEvent.addMessage("Accounting Connector", "Unable to import supplier invoice ID:" + adaptorRecordSupplierInvoiceID + " into the adaptor data source.", adaptorConfigDBResult.message, MessageLogEvent.ERROR);
                        adaptorESResult.message = "Unable to obtain the adaptor associated with the supplier invoice from the local database.";
                        adaptorESResult.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                    }
                }
                else
                {
                    MessageLogEvent.addMessage("Accounting Connector", "Unable to import supplier invoice ID:" + adaptorRecordSupplierInvoiceID + " into the adaptor's data source.", adaptorESResult.message, MessageLogEvent.ERROR);
                    adaptorESResult.message = "Unable to obtain the supplier invoice from the local database to import it into the adaptor's data source.";
                    adaptorESResult.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_INVALID_DATA;
                }
            }
            // Overrides whatever the last record left in the result whenever any adaptor import in
            // the loop was not a success.
            if (!isImported)
            {
                adaptorESResult.message = "Not all supplier invoices were able to be imported. See Connector messeage logs for details.";
                adaptorESResult.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING;
            }
            return adaptorESResult;
        }

        /// <summary>
        /// Each call creates its own AdaptorDataExporter. The caller's arguments pass through
        /// unchanged, with 0 and "N" placed as fixed values in the third and fifth positions.
        /// </summary>
        public bool runDataExport(string adaptorKey, string exportType, int adaptorRoutineID, string dataTransferMode, int ecommerceSystemID, int connectorESDDataSetID, string dataExportFilePath)
        {
            AdaptorDataExporter adaptorDataExporter = new AdaptorDataExporter();
            return adaptorDataExporter.executeDataExport(adaptorKey, exportType, 0, adaptorRoutineID, "N", dataTransferMode, ecommerceSystemID, connectorESDDataSetID, dataExportFilePath);
        }

        public bool reloadScheduler(string adaptorKey, string adaptorScheduleExportID, string action)
        {
            // Stays false unless adaptorKey and adaptorScheduleExportID are both null and action
            // equals the reload constant. For example, a call with a non-null key or any other
            // action returns false and changes nothing.
            bool isReloaded = false;
            // when the ecommerce UI updates an existing schecdule details or starts/stop it requests that the Connector host reload the schedule parameters from the local database
            if (adaptorScheduleExportID == null && adaptorKey == null && action == UpdateRequestEvent.CONNECTOR_SCHEDULER_ACTIONS_RELOAD)
            {
                // Reloads every scheduled data export in one call; this method has no path that
                // reloads a single schedule.
                isReloaded = ConnectorHostConfig.reloadScheduleDataExports();
            }
            return isReloaded;
        }

        /// <summary>
        /// Data routing and data mapping reloads are passed straight to ConnectorHostConfig, which
        /// decides the result returned to the caller.
        /// </summary>
        public bool reloadAdaptorDataRouting(int adaptorID)
        {
            return ConnectorHostConfig.reloadAdaptorDataRouting(adaptorID);
        }

        public bool reloadAdaptorDataMapping(int adaptorID, int adaptorDataMappingID)
        {
            return ConnectorHostConfig.reloadAdaptorDataMapping(adaptorID, adaptorDataMappingID);
        }

        public string getStatus()
        {
            // status header message is json of current status
            Newtonsoft.Json.Linq.JObject statusHeaderMessage = new Newtonsoft.Json.Linq.JObject();
            // The object holds a single "version" property, so the returned text is a small JSON
            // object; JObject.ToString() writes it indented.
            statusHeaderMessage.Add("version", ConnectorHostConfig.HOST_VERSION);

            return statusHeaderMessage.ToString();
        }
    } // class InternalCommunicator
} // namespace ConnectorServiceContract
