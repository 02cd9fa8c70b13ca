using System;
using System.Data.SQLite;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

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
            AdaptorRecordSupplierInvoice adaptorRecord = null;
            try
            {
                SQLiteConnection databaseConnection = new SQLiteConnection("Data Source=" + dataSourceFilePath);
                databaseConnection.Open();
                try
                {
                    SQLiteCommand sqlCommand = new SQLiteCommand(databaseConnection);
                    sqlCommand.CommandText = "SELECT AdaptorSupplierInvoice_id, ConnectorAdaptor_id, Imported, IsLocked, SupplierInvoiceData FROM adaptor_supplier_invoice WHERE AdaptorSupplierInvoice_id = ?";
                    sqlCommand.Parameters.AddWithValue("@param1", adaptorSupplierInvoiceID);
                    using (SQLiteDataReader reader = sqlCommand.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            adaptorRecord = new AdaptorRecordSupplierInvoice();
                            adaptorRecord.adaptorSupplierInvoiceID = Convert.ToInt32(reader[0]);
                            adaptorRecord.connectorAdaptorID = reader.IsDBNull(1) ? 0 : Convert.ToInt32(reader[1]);
                            adaptorRecord.imported = reader[2].ToString() == "Y" ? "Y" : "N";
                            adaptorRecord.isLocked = reader[3].ToString() == "Y" ? "Y" : "N";
                            string recordData = reader.IsDBNull(4) ? "" : reader[4].ToString();
                            EcommerceStandardsDocuments.ESDRecordSupplierInvoice esdRecord = string.IsNullOrWhiteSpace(recordData) ?
                                new EcommerceStandardsDocuments.ESDRecordSupplierInvoice() : JObject.Parse(recordData).ToObject<EcommerceStandardsDocuments.ESDRecordSupplierInvoice>();
                            esdRecord.internalID = adaptorRecord.adaptorSupplierInvoiceID.ToString();
                            adaptorRecord.esdSupplierInvoiceRecord = esdRecord;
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
        /// Save a new supplier invoice to the local connector database. On success its adaptorSupplierInvoiceID and its record's internalID are set
        /// to its new database ID.
        /// </summary>
        /// <param name="adaptorRecord">The supplier invoice to save.</param>
        /// <param name="dataSourceFilePath">The file path to the local connector database.</param>
        /// <returns>Returns true if the supplier invoice was successfully saved.</returns>
        public static dbResult saveSupplierInvoiceToDatabase(AdaptorRecordSupplierInvoice adaptorRecord, string dataSourceFilePath)
        {
            bool saveResult = false;
            string message = "";
            int rowsChanged = 0;

            if (adaptorRecord == null || adaptorRecord.esdSupplierInvoiceRecord == null)
            {
                return new dbResult(false, null, 0, "The supplier invoice could not be saved to the local connector database since it holds no supplier invoice record.");
            }
            EcommerceStandardsDocuments.ESDRecordSupplierInvoice esdRecord = adaptorRecord.esdSupplierInvoiceRecord;

            try
            {
                SQLiteConnection databaseConnection = new SQLiteConnection("Data Source=" + dataSourceFilePath);
                databaseConnection.Open();

                SQLiteTransaction databaseTransaction = databaseConnection.BeginTransaction();
                try
                {
                    SQLiteCommand sqlCommand = new SQLiteCommand(databaseConnection);
                    sqlCommand.Transaction = databaseTransaction;
                    sqlCommand.CommandText = "INSERT INTO adaptor_supplier_invoice (ConnectorAdaptor_id, KeySupplierInvoiceID, SupplierInvoiceCode, SupplierAccountCode, Imported, IsLocked, SupplierInvoiceData) VALUES(?, ?, ?, ?, ?, ?, ?)";
                    sqlCommand.Parameters.AddWithValue("@param1", adaptorRecord.connectorAdaptorID);
                    sqlCommand.Parameters.AddWithValue("@param2", textOrEmpty(esdRecord.keySupplierInvoiceID));
                    sqlCommand.Parameters.AddWithValue("@param3", textOrEmpty(esdRecord.supplierInvoiceCode));
                    sqlCommand.Parameters.AddWithValue("@param4", textOrEmpty(esdRecord.supplierAccountCode));
                    sqlCommand.Parameters.AddWithValue("@param5", adaptorRecord.imported == "Y" ? "Y" : "N");
                    sqlCommand.Parameters.AddWithValue("@param6", adaptorRecord.isLocked == "Y" ? "Y" : "N");
                    sqlCommand.Parameters.AddWithValue("@param7", JObject.FromObject(esdRecord).ToString(Formatting.None));

                    rowsChanged = sqlCommand.ExecuteNonQuery();
                    if (rowsChanged == 1)
                    {
                        sqlCommand.Parameters.Clear();
                        sqlCommand.CommandText = "SELECT last_insert_rowid()";
                        int newID = Convert.ToInt32(sqlCommand.ExecuteScalar());
                        databaseTransaction.Commit();

                        adaptorRecord.adaptorSupplierInvoiceID = newID;
                        esdRecord.internalID = newID.ToString();
                        message = "New supplier invoice has been successfully inserted. Supplier Invoice ID: " + newID.ToString();
                        saveResult = true;
                    }
                    else
                    {
                        message = "The SQL query could not be successfully executed due to the supplier invoice unable to be correctly inserted.";
                        databaseTransaction.Rollback();
                    }
                }
                catch (Exception ex)
                {
                    message = "The SQL query to insert a supplier invoice could not be successfully executed. " + ex.Message;
                    databaseTransaction.Rollback();
                }
                finally
                {
                    databaseConnection.Close();
                }
            }
            catch (Exception ex)
            {
                message = "Connection could not be opened to the local connector database when a supplier invoice was being inserted. " + ex.Message;
            }

            return new dbResult(saveResult, null, rowsChanged, message);
        }

        /// <summary>
        /// Update a supplier invoice in the local connector database: its flags and its record.
        /// </summary>
        /// <param name="adaptorRecord">The supplier invoice to update, found by its adaptorSupplierInvoiceID.</param>
        /// <param name="dataSourceFilePath">The file path to the local connector database.</param>
        /// <returns>Returns true if the supplier invoice was successfully updated.</returns>
        public static dbResult updateSupplierInvoiceToDatabase(AdaptorRecordSupplierInvoice adaptorRecord, string dataSourceFilePath)
        {
            bool updateResult = false;
            string message = "";
            int rowsChanged = 0;

            if (adaptorRecord == null || adaptorRecord.esdSupplierInvoiceRecord == null)
            {
                return new dbResult(false, null, 0, "The supplier invoice could not be updated in the local connector database since it holds no supplier invoice record.");
            }
            EcommerceStandardsDocuments.ESDRecordSupplierInvoice esdRecord = adaptorRecord.esdSupplierInvoiceRecord;

            try
            {
                SQLiteConnection databaseConnection = new SQLiteConnection("Data Source=" + dataSourceFilePath);
                databaseConnection.Open();

                SQLiteTransaction databaseTransaction = databaseConnection.BeginTransaction();
                try
                {
                    SQLiteCommand sqlCommand = new SQLiteCommand(databaseConnection);
                    sqlCommand.Transaction = databaseTransaction;
                    sqlCommand.CommandText = "UPDATE adaptor_supplier_invoice SET ConnectorAdaptor_id = ?, KeySupplierInvoiceID = ?, SupplierInvoiceCode = ?, SupplierAccountCode = ?, Imported = ?, IsLocked = ?, SupplierInvoiceData = ? WHERE AdaptorSupplierInvoice_id = ?";
                    sqlCommand.Parameters.AddWithValue("@param1", adaptorRecord.connectorAdaptorID);
                    sqlCommand.Parameters.AddWithValue("@param2", textOrEmpty(esdRecord.keySupplierInvoiceID));
                    sqlCommand.Parameters.AddWithValue("@param3", textOrEmpty(esdRecord.supplierInvoiceCode));
                    sqlCommand.Parameters.AddWithValue("@param4", textOrEmpty(esdRecord.supplierAccountCode));
                    sqlCommand.Parameters.AddWithValue("@param5", adaptorRecord.imported == "Y" ? "Y" : "N");
                    sqlCommand.Parameters.AddWithValue("@param6", adaptorRecord.isLocked == "Y" ? "Y" : "N");
                    sqlCommand.Parameters.AddWithValue("@param7", JObject.FromObject(esdRecord).ToString(Formatting.None));
                    sqlCommand.Parameters.AddWithValue("@param8", adaptorRecord.adaptorSupplierInvoiceID);

                    rowsChanged = sqlCommand.ExecuteNonQuery();
                    if (rowsChanged == 1)
                    {
                        databaseTransaction.Commit();
                        esdRecord.internalID = adaptorRecord.adaptorSupplierInvoiceID.ToString();
                        message = "Supplier Invoice ID: " + adaptorRecord.adaptorSupplierInvoiceID.ToString() + " has been successfully updated.";
                        updateResult = true;
                    }
                    else
                    {
                        message = "The SQL query to update Supplier Invoice ID: " + adaptorRecord.adaptorSupplierInvoiceID.ToString() + " could not be executed due to the supplier invoice unable to be correctly updated.";
                        databaseTransaction.Rollback();
                    }
                }
                catch (Exception ex)
                {
                    message = "The SQL query to update Supplier Invoice ID: " + adaptorRecord.adaptorSupplierInvoiceID.ToString() + " could not be executed. " + ex.Message;
                    databaseTransaction.Rollback();
                }
                finally
                {
                    databaseConnection.Close();
                }
            }
            catch (Exception ex)
            {
                message = "Connection could not be opened to the local connector database when updating Supplier Invoice ID: " + adaptorRecord.adaptorSupplierInvoiceID.ToString() + ". " + ex.Message;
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
