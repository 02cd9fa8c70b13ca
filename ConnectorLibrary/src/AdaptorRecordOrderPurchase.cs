namespace ConnectorLibrary
{
    /// <summary>
    /// This class represents an adaptor purchase order record: a purchase order held in the local connector database until it has been
    /// imported into an adaptor's accounting system. Each purchase order is one row of adaptor_order_purchase: the columns that queries select
    /// it by (KeyPurchaseOrderID, PurchaseOrderCode, PurchaseOrderNumber, SupplierAccountCode, Imported, IsLocked) and the whole purchase order record as JSON in OrderPurchaseData. The row ID is the
    /// record's internalID.
    /// </summary>
    public class AdaptorRecordOrderPurchase
    {
        #region Properties

        /// <summary>
        /// The unique ID of this purchase order in the local connector database.
        /// </summary>
        public int adaptorOrderPurchaseID { set; get; }

        /// <summary>
        /// The ID of the connector adaptor assigned to this purchase order.
        /// </summary>
        public int connectorAdaptorID { set; get; }

        /// <summary>
        /// The eCommerce standard purchase order record.
        /// </summary>
        public EcommerceStandardsDocuments.ESDRecordOrderPurchase esdOrderPurchaseRecord { set; get; }

        /// <summary>
        /// States whether this purchase order has been imported into the adaptor's accounting system ('Y' or 'N').
        /// </summary>
        public string imported { set; get; }

        /// <summary>
        /// States whether this purchase order is locked against being modified ('Y' or 'N').
        /// </summary>
        public string isLocked { set; get; }

        /// <summary>
        /// The table adaptor_order_purchase that holds the purchase orders.
        /// </summary>
        private static readonly AdaptorRecordTable recordTable = new AdaptorRecordTable("adaptor_order_purchase", "AdaptorOrderPurchase_id", "OrderPurchaseData", "purchase order", "Purchase Order");

        /// <summary>
        /// The columns of adaptor_order_purchase that a purchase order is saved to.
        /// </summary>
        private static readonly string[] recordColumns = { "ConnectorAdaptor_id", "KeyPurchaseOrderID", "PurchaseOrderCode", "PurchaseOrderNumber", "SupplierAccountCode", "Imported", "IsLocked", "OrderPurchaseData" };

        #endregion

        #region Constructor

        /// <summary>
        /// The default constructor for an adaptor purchase order record. New records start as not imported and not locked.
        /// </summary>
        public AdaptorRecordOrderPurchase()
        {
            imported = "N";
            isLocked = "N";
        }

        #endregion

        #region Methods

        /// <summary>
        /// Retrieves a purchase order from the local connector database.
        /// </summary>
        /// <param name="adaptorOrderPurchaseID">The unique database ID of the purchase order.</param>
        /// <param name="dataSourceFilePath">The file path to the local connector database.</param>
        /// <returns>The purchase order, or null if it could not be found or read.</returns>
        public static AdaptorRecordOrderPurchase getPurchaseOrderFromDatabase(int adaptorOrderPurchaseID, string dataSourceFilePath)
        {
            return AdaptorRecordTable.loadRecord(dataSourceFilePath, databaseConnection =>
            {
                AdaptorRecordRow row = recordTable.readRow(databaseConnection, "AdaptorOrderPurchase_id = ?", adaptorOrderPurchaseID);
                if (row == null)
                {
                    return null;
                }
                AdaptorRecordOrderPurchase adaptorRecord = new AdaptorRecordOrderPurchase();
                adaptorRecord.adaptorOrderPurchaseID = row.id;
                adaptorRecord.connectorAdaptorID = row.connectorAdaptorID;
                adaptorRecord.imported = row.imported;
                adaptorRecord.isLocked = row.isLocked;
                adaptorRecord.esdOrderPurchaseRecord = AdaptorRecordTable.fromJSON<EcommerceStandardsDocuments.ESDRecordOrderPurchase>(row.data);
                adaptorRecord.esdOrderPurchaseRecord.internalID = row.id.ToString();
                return adaptorRecord;
            });
        }

        /// <summary>
        /// Save a new purchase order to the local connector database. On success its adaptorOrderPurchaseID and its record's internalID are set
        /// to its new database ID.
        /// </summary>
        /// <param name="adaptorRecord">The purchase order to save.</param>
        /// <param name="dataSourceFilePath">The file path to the local connector database.</param>
        /// <returns>Returns true if the purchase order was successfully saved.</returns>
        public static dbResult savePurchaseOrderToDatabase(AdaptorRecordOrderPurchase adaptorRecord, string dataSourceFilePath)
        {
            if (adaptorRecord == null || adaptorRecord.esdOrderPurchaseRecord == null)
            {
                return recordTable.noRecordResult(true);
            }
            return recordTable.insertRow(dataSourceFilePath, recordColumns, () => recordValues(adaptorRecord), null, newID =>
            {
                adaptorRecord.adaptorOrderPurchaseID = newID;
                adaptorRecord.esdOrderPurchaseRecord.internalID = newID.ToString();
            });
        }

        /// <summary>
        /// Update a purchase order in the local connector database: its flags and its record.
        /// </summary>
        /// <param name="adaptorRecord">The purchase order to update, found by its adaptorOrderPurchaseID.</param>
        /// <param name="dataSourceFilePath">The file path to the local connector database.</param>
        /// <returns>Returns true if the purchase order was successfully updated.</returns>
        public static dbResult updateOrderPurchaseToDatabase(AdaptorRecordOrderPurchase adaptorRecord, string dataSourceFilePath)
        {
            if (adaptorRecord == null || adaptorRecord.esdOrderPurchaseRecord == null)
            {
                return recordTable.noRecordResult(false);
            }
            return recordTable.updateRow(dataSourceFilePath, recordColumns, () => recordValues(adaptorRecord), adaptorRecord.adaptorOrderPurchaseID, null,
                rowID => adaptorRecord.esdOrderPurchaseRecord.internalID = rowID.ToString());
        }

        /// <summary>
        /// The values of the recordColumns of a purchase order.
        /// </summary>
        private static object[] recordValues(AdaptorRecordOrderPurchase adaptorRecord)
        {
            EcommerceStandardsDocuments.ESDRecordOrderPurchase esdRecord = adaptorRecord.esdOrderPurchaseRecord;
            return new object[] {
                adaptorRecord.connectorAdaptorID,
                AdaptorRecordTable.textOrEmpty(esdRecord.keyPurchaseOrderID),
                AdaptorRecordTable.textOrEmpty(esdRecord.purchaseOrderCode),
                AdaptorRecordTable.textOrEmpty(esdRecord.purchaseOrderNumber),
                AdaptorRecordTable.textOrEmpty(esdRecord.supplierAccountCode),
                AdaptorRecordTable.yesOrNo(adaptorRecord.imported),
                AdaptorRecordTable.yesOrNo(adaptorRecord.isLocked),
                AdaptorRecordTable.toJSON(esdRecord)
            };
        }

        #endregion
    }
}
