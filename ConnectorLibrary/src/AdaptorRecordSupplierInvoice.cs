namespace ConnectorLibrary
{
    /// <summary>
    /// This class represents an adaptor supplier invoice record: a supplier invoice held in the local connector database until it has been
    /// imported into an adaptor's accounting system. Each supplier invoice is one row of adaptor_supplier_invoice: the columns that queries select
    /// it by (KeySupplierInvoiceID, SupplierInvoiceCode, SupplierAccountCode, Imported, IsLocked) and the whole supplier invoice record as JSON in SupplierInvoiceData. The row ID is the
    /// record's internalID.
    /// </summary>
    public class AdaptorRecordSupplierInvoice
    {
        #region Properties

        /// <summary>
        /// The unique ID of this supplier invoice in the local connector database.
        /// </summary>
        public int adaptorSupplierInvoiceID { set; get; }

        /// <summary>
        /// The ID of the connector adaptor assigned to this supplier invoice.
        /// </summary>
        public int connectorAdaptorID { set; get; }

        /// <summary>
        /// The eCommerce standard supplier invoice record.
        /// </summary>
        public EcommerceStandardsDocuments.ESDRecordSupplierInvoice esdSupplierInvoiceRecord { set; get; }

        /// <summary>
        /// States whether this supplier invoice has been imported into the adaptor's accounting system ('Y' or 'N').
        /// </summary>
        public string imported { set; get; }

        /// <summary>
        /// States whether this supplier invoice is locked against being modified ('Y' or 'N').
        /// </summary>
        public string isLocked { set; get; }

        /// <summary>
        /// The table adaptor_supplier_invoice that holds the supplier invoices.
        /// </summary>
        private static readonly AdaptorRecordTable recordTable = new AdaptorRecordTable("adaptor_supplier_invoice", "AdaptorSupplierInvoice_id", "SupplierInvoiceData", "supplier invoice", "Supplier Invoice");

        /// <summary>
        /// The columns of adaptor_supplier_invoice that a supplier invoice is saved to.
        /// </summary>
        private static readonly string[] recordColumns = { "ConnectorAdaptor_id", "KeySupplierInvoiceID", "SupplierInvoiceCode", "SupplierAccountCode", "Imported", "IsLocked", "SupplierInvoiceData" };

        #endregion

        #region Constructor

        /// <summary>
        /// The default constructor for an adaptor supplier invoice record. New records start as not imported and not locked.
        /// </summary>
        public AdaptorRecordSupplierInvoice()
        {
            imported = "N";
            isLocked = "N";
        }

        #endregion

        #region Methods

        /// <summary>
        /// Retrieves a supplier invoice from the local connector database.
        /// </summary>
        /// <param name="adaptorSupplierInvoiceID">The unique database ID of the supplier invoice.</param>
        /// <param name="dataSourceFilePath">The file path to the local connector database.</param>
        /// <returns>The supplier invoice, or null if it could not be found or read.</returns>
        public static AdaptorRecordSupplierInvoice getSupplierInvoiceFromDatabase(int adaptorSupplierInvoiceID, string dataSourceFilePath)
        {
            return AdaptorRecordTable.loadRecord(dataSourceFilePath, databaseConnection =>
            {
                AdaptorRecordRow row = recordTable.readRow(databaseConnection, "AdaptorSupplierInvoice_id = ?", adaptorSupplierInvoiceID);
                if (row == null)
                {
                    return null;
                }
                AdaptorRecordSupplierInvoice adaptorRecord = new AdaptorRecordSupplierInvoice();
                adaptorRecord.adaptorSupplierInvoiceID = row.id;
                adaptorRecord.connectorAdaptorID = row.connectorAdaptorID;
                adaptorRecord.imported = row.imported;
                adaptorRecord.isLocked = row.isLocked;
                adaptorRecord.esdSupplierInvoiceRecord = AdaptorRecordTable.fromJSON<EcommerceStandardsDocuments.ESDRecordSupplierInvoice>(row.data);
                adaptorRecord.esdSupplierInvoiceRecord.internalID = row.id.ToString();
                return adaptorRecord;
            });
        }

        /// <summary>
        /// Save a new supplier invoice to the local connector database. On success its adaptorSupplierInvoiceID and its record's internalID are set
        /// to its new database ID.
        /// </summary>
        /// <param name="adaptorRecord">The supplier invoice to save.</param>
        /// <param name="dataSourceFilePath">The file path to the local connector database.</param>
        /// <returns>Returns true if the supplier invoice was successfully saved.</returns>
        public static dbResult saveSupplierInvoiceToDatabase(AdaptorRecordSupplierInvoice adaptorRecord, string dataSourceFilePath)
        {
            if (adaptorRecord == null || adaptorRecord.esdSupplierInvoiceRecord == null)
            {
                return recordTable.noRecordResult(true);
            }
            return recordTable.insertRow(dataSourceFilePath, recordColumns, () => recordValues(adaptorRecord), null, newID =>
            {
                adaptorRecord.adaptorSupplierInvoiceID = newID;
                adaptorRecord.esdSupplierInvoiceRecord.internalID = newID.ToString();
            });
        }

        /// <summary>
        /// Update a supplier invoice in the local connector database: its flags and its record.
        /// </summary>
        /// <param name="adaptorRecord">The supplier invoice to update, found by its adaptorSupplierInvoiceID.</param>
        /// <param name="dataSourceFilePath">The file path to the local connector database.</param>
        /// <returns>Returns true if the supplier invoice was successfully updated.</returns>
        public static dbResult updateSupplierInvoiceToDatabase(AdaptorRecordSupplierInvoice adaptorRecord, string dataSourceFilePath)
        {
            if (adaptorRecord == null || adaptorRecord.esdSupplierInvoiceRecord == null)
            {
                return recordTable.noRecordResult(false);
            }
            return recordTable.updateRow(dataSourceFilePath, recordColumns, () => recordValues(adaptorRecord), adaptorRecord.adaptorSupplierInvoiceID, null,
                rowID => adaptorRecord.esdSupplierInvoiceRecord.internalID = rowID.ToString());
        }

        /// <summary>
        /// The values of the recordColumns of a supplier invoice.
        /// </summary>
        private static object[] recordValues(AdaptorRecordSupplierInvoice adaptorRecord)
        {
            EcommerceStandardsDocuments.ESDRecordSupplierInvoice esdRecord = adaptorRecord.esdSupplierInvoiceRecord;
            return new object[] {
                adaptorRecord.connectorAdaptorID,
                AdaptorRecordTable.textOrEmpty(esdRecord.keySupplierInvoiceID),
                AdaptorRecordTable.textOrEmpty(esdRecord.supplierInvoiceCode),
                AdaptorRecordTable.textOrEmpty(esdRecord.supplierAccountCode),
                AdaptorRecordTable.yesOrNo(adaptorRecord.imported),
                AdaptorRecordTable.yesOrNo(adaptorRecord.isLocked),
                AdaptorRecordTable.toJSON(esdRecord)
            };
        }

        #endregion
    }
}
