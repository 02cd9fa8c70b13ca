/*
 * Defines the duplex WCF contract through which a client drives the connector host. A client can
 * ask where the database and host are, request status, and have the host reload adaptors,
 * settings, mappings, routing and schedules. It can also start record imports and data exports,
 * and subscribe to receive log messages over a callback channel.
 */
using System.ServiceModel;
using System.ServiceModel.Dispatcher;
using ConnectorLibrary;

namespace ConnectorServiceContract
{
    /// <summary>
    /// SessionMode.Required together with a callback contract makes this a duplex contract, so the
    /// binding must support sessions, and each client session carries a channel the host can use to
    /// call IConnectorServiceCallbacks on that client.
    /// </summary>
    [ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(IConnectorServiceCallbacks))]
    public interface IConnectorService
    {
        [OperationContract]
        string getDatabaseLocation();

        [OperationContract]
        string getConnectorHostLocation();

        [OperationContract]
        bool reloadConnectors();

        [OperationContract]
        bool reloadAdaptorProperties(string adaptorKey);

        [OperationContract]
        bool reloadConnectorProperties();

        // allow the ecommerce UI to subscribe to callback events
        [OperationContract]
        bool subscribeConnectorUI();

        [OperationContract]
        EcommerceStandardsDocuments.ESDocument importSaleOrder(int esdrSalesOrderID, bool importUnimported);

        [OperationContract]
        EcommerceStandardsDocuments.ESDocument importPurchaseOrder(int esdrPurchaseOrderID, bool importUnimported);

        [OperationContract]
        WebResult importCustomerAccount(int esdrCustomerAccountID, bool importUnimported);

        [OperationContract]
        EcommerceStandardsDocuments.ESDocument importCustomerAccountPayment(int esdrCustomerAccountPaymentID, bool importUnimported);

        [OperationContract]
        EcommerceStandardsDocuments.ESDocument importSupplierInvoice(int esdrSupplierInvoiceID, bool importUnimported);

        [OperationContract]
        bool runDataExport(string adaptorKey, string exportType, int adaptorRoutineID, string dataTransferMode, int ecommerceSystemID, int connectorESDDataSetID, string dataExportFilePath);

        [OperationContract]
        bool reloadScheduler(string adaptorKey, string adaptorScheduleExportID, string action);

        [OperationContract]
        bool reloadAdaptorDataRouting(int adaptorID);

        [OperationContract]
        bool reloadAdaptorDataMapping(int adaptorID, int adaptorDataMappingID);

        [OperationContract]
        string getStatus();
    }

    public interface IConnectorServiceCallbacks
    {
        /// <summary>
        /// One-way, so the host sends a log message without waiting for the client to process it or
        /// return any reply.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void LogMessage(string message, string technicalMessage, string messageType);
    }

}
