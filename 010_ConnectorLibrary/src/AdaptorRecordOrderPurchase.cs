using System;
using System.Data.SQLite;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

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
            AdaptorRecordOrderPurchase adaptorRecord = null;
            try
            {
                SQLiteConnection databaseConnection = new SQLiteConnection("Data Source=" + dataSourceFilePath);
                databaseConnection.Open();
                try
                {
                    SQLiteCommand sqlCommand = new SQLiteCommand(databaseConnection);
                    sqlCommand.CommandText = "SELECT AdaptorOrderPurchase_id, ConnectorAdaptor_id, Imported, IsLocked, OrderPurchaseData FROM adaptor_order_purchase WHERE AdaptorOrderPurchase_id = ?";
                    sqlCommand.Parameters.AddWithValue("@param1", adaptorOrderPurchaseID);
                    using (SQLiteDataReader reader = sqlCommand.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            adaptorRecord = new AdaptorRecordOrderPurchase();
                            adaptorRecord.adaptorOrderPurchaseID = Convert.ToInt32(reader[0]);
                            adaptorRecord.connectorAdaptorID = reader.IsDBNull(1) ? 0 : Convert.ToInt32(reader[1]);
                            adaptorRecord.imported = reader[2].ToString() == "Y" ? "Y" : "N";
                            adaptorRecord.isLocked = reader[3].ToString() == "Y" ? "Y" : "N";
                            string recordData = reader.IsDBNull(4) ? "" : reader[4].ToString();
                            EcommerceStandardsDocuments.ESDRecordOrderPurchase esdRecord = string.IsNullOrWhiteSpace(recordData) ?
                                new EcommerceStandardsDocuments.ESDRecordOrderPurchase() : JObject.Parse(recordData).ToObject<EcommerceStandardsDocuments.ESDRecordOrderPurchase>();
                            esdRecord.internalID = adaptorRecord.adaptorOrderPurchaseID.ToString();
                            adaptorRecord.esdOrderPurchaseRecord = esdRecord;
                        }
                    }
                }
                finally
                {
                    databaseConnection.Close();
                }
            }
            catch (Exception)
            {
                adaptorRecord = null;
            }
            return adaptorRecord;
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
            bool saveResult = false;
            string message = "";
            int rowsChanged = 0;

            if (adaptorRecord == null || adaptorRecord.esdOrderPurchaseRecord == null)
            {
                return new dbResult(false, null, 0, "The purchase order could not be saved to the local connector database since it holds no purchase order record.");
            }
            EcommerceStandardsDocuments.ESDRecordOrderPurchase esdRecord = adaptorRecord.esdOrderPurchaseRecord;

            try
            {
                SQLiteConnection databaseConnection = new SQLiteConnection("Data Source=" + dataSourceFilePath);
                databaseConnection.Open();

                SQLiteTransaction databaseTransaction = databaseConnection.BeginTransaction();
                try
                {
                    SQLiteCommand sqlCommand = new SQLiteCommand(databaseConnection);
                    sqlCommand.Transaction = databaseTransaction;
                    sqlCommand.CommandText = "INSERT INTO adaptor_order_purchase (ConnectorAdaptor_id, KeyPurchaseOrderID, PurchaseOrderCode, PurchaseOrderNumber, SupplierAccountCode, Imported, IsLocked, OrderPurchaseData) VALUES(?, ?, ?, ?, ?, ?, ?, ?)";
                    sqlCommand.Parameters.AddWithValue("@param1", adaptorRecord.connectorAdaptorID);
                    sqlCommand.Parameters.AddWithValue("@param2", textOrEmpty(esdRecord.keyPurchaseOrderID));
                    sqlCommand.Parameters.AddWithValue("@param3", textOrEmpty(esdRecord.purchaseOrderCode));
                    sqlCommand.Parameters.AddWithValue("@param4", textOrEmpty(esdRecord.purchaseOrderNumber));
                    sqlCommand.Parameters.AddWithValue("@param5", textOrEmpty(esdRecord.supplierAccountCode));
                    sqlCommand.Parameters.AddWithValue("@param6", adaptorRecord.imported == "Y" ? "Y" : "N");
                    sqlCommand.Parameters.AddWithValue("@param7", adaptorRecord.isLocked == "Y" ? "Y" : "N");
                    sqlCommand.Parameters.AddWithValue("@param8", JObject.FromObject(esdRecord).ToString(Formatting.None));

                    rowsChanged = sqlCommand.ExecuteNonQuery();
                    if (rowsChanged == 1)
                    {
                        sqlCommand.Parameters.Clear();
                        sqlCommand.CommandText = "SELECT last_insert_rowid()";
                        int newID = Convert.ToInt32(sqlCommand.ExecuteScalar());
                        databaseTransaction.Commit();

                        adaptorRecord.adaptorOrderPurchaseID = newID;
                        esdRecord.internalID = newID.ToString();
                        message = "New purchase order has been successfully inserted. Purchase Order ID: " + newID.ToString();
                        saveResult = true;
                    }
                    else
                    {
                        message = "The SQL query could not be successfully executed due to the purchase order unable to be correctly inserted.";
                        databaseTransaction.Rollback();
                    }
                }
                catch (Exception ex)
                {
                    message = "The SQL query to insert a purchase order could not be successfully executed. " + ex.Message;
                    databaseTransaction.Rollback();
                }
                finally
                {
                    databaseConnection.Close();
                }
            }
            catch (Exception ex)
            {
                message = "Connection could not be opened to the local connector database when a purchase order was being inserted. " + ex.Message;
            }

            return new dbResult(saveResult, null, rowsChanged, message);
        }

        /// <summary>
        /// Update a purchase order in the local connector database: its flags and its record.
        /// </summary>
        /// <param name="adaptorRecord">The purchase order to update, found by its adaptorOrderPurchaseID.</param>
        /// <param name="dataSourceFilePath">The file path to the local connector database.</param>
        /// <returns>Returns true if the purchase order was successfully updated.</returns>
        public static dbResult updateOrderPurchaseToDatabase(AdaptorRecordOrderPurchase adaptorRecord, string dataSourceFilePath)
        {
            bool updateResult = false;
            string message = "";
            int rowsChanged = 0;

            if (adaptorRecord == null || adaptorRecord.esdOrderPurchaseRecord == null)
            {
                return new dbResult(false, null, 0, "The purchase order could not be updated in the local connector database since it holds no purchase order record.");
            }
            EcommerceStandardsDocuments.ESDRecordOrderPurchase esdRecord = adaptorRecord.esdOrderPurchaseRecord;

            try
            {
                SQLiteConnection databaseConnection = new SQLiteConnection("Data Source=" + dataSourceFilePath);
                databaseConnection.Open();

                SQLiteTransaction databaseTransaction = databaseConnection.BeginTransaction();
                try
                {
                    SQLiteCommand sqlCommand = new SQLiteCommand(databaseConnection);
                    sqlCommand.Transaction = databaseTransaction;
                    sqlCommand.CommandText = "UPDATE adaptor_order_purchase SET ConnectorAdaptor_id = ?, KeyPurchaseOrderID = ?, PurchaseOrderCode = ?, PurchaseOrderNumber = ?, SupplierAccountCode = ?, Imported = ?, IsLocked = ?, OrderPurchaseData = ? WHERE AdaptorOrderPurchase_id = ?";
                    sqlCommand.Parameters.AddWithValue("@param1", adaptorRecord.connectorAdaptorID);
                    sqlCommand.Parameters.AddWithValue("@param2", textOrEmpty(esdRecord.keyPurchaseOrderID));
                    sqlCommand.Parameters.AddWithValue("@param3", textOrEmpty(esdRecord.purchaseOrderCode));
                    sqlCommand.Parameters.AddWithValue("@param4", textOrEmpty(esdRecord.purchaseOrderNumber));
                    sqlCommand.Parameters.AddWithValue("@param5", textOrEmpty(esdRecord.supplierAccountCode));
                    sqlCommand.Parameters.AddWithValue("@param6", adaptorRecord.imported == "Y" ? "Y" : "N");
                    sqlCommand.Parameters.AddWithValue("@param7", adaptorRecord.isLocked == "Y" ? "Y" : "N");
                    sqlCommand.Parameters.AddWithValue("@param8", JObject.FromObject(esdRecord).ToString(Formatting.None));
                    sqlCommand.Parameters.AddWithValue("@param9", adaptorRecord.adaptorOrderPurchaseID);

                    rowsChanged = sqlCommand.ExecuteNonQuery();
                    if (rowsChanged == 1)
                    {
                        databaseTransaction.Commit();
                        esdRecord.internalID = adaptorRecord.adaptorOrderPurchaseID.ToString();
                        message = "Purchase Order ID: " + adaptorRecord.adaptorOrderPurchaseID.ToString() + " has been successfully updated.";
                        updateResult = true;
                    }
                    else
                    {
                        message = "The SQL query to update Purchase Order ID: " + adaptorRecord.adaptorOrderPurchaseID.ToString() + " could not be executed due to the purchase order unable to be correctly updated.";
                        databaseTransaction.Rollback();
                    }
                }
                catch (Exception ex)
                {
                    message = "The SQL query to update Purchase Order ID: " + adaptorRecord.adaptorOrderPurchaseID.ToString() + " could not be executed. " + ex.Message;
                    databaseTransaction.Rollback();
                }
                finally
                {
                    databaseConnection.Close();
                }
            }
            catch (Exception ex)
            {
                message = "Connection could not be opened to the local connector database when updating Purchase Order ID: " + adaptorRecord.adaptorOrderPurchaseID.ToString() + ". " + ex.Message;
            }

            return new dbResult(updateResult, null, rowsChanged, message);
        }

        private static string textOrEmpty(string text)
        {
            return text != null ? text : "";
        }

        #endregion
    }
}
