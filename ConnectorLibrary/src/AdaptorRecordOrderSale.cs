using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ConnectorLibrary
{
    /// <summary>
    /// This class represents an adaptor sales order record: a sales order held in the local connector database until it
    /// has been imported into an adaptor's accounting system.
    /// The order is stored in three tables. adaptor_order_sale holds one row per order: the columns that queries select
    /// orders by, and the order's other data (without its lines) as JSON in OrderSaleData. adaptor_order_sale_line holds
    /// one row per line, its data (without its product deliveries) as JSON in OrderSaleLineData. 
    /// adaptor_order_sale_product_delivery holds one row per product delivery of a line. The row IDs are the internalIDs
    /// of the order, its lines and their product deliveries.
    /// </summary>
    public class AdaptorRecordOrderSale
    {
        #region Properties

        /// <summary>
        /// The unique ID of this sales order in the local connector database.
        /// </summary>
        public int adaptorOrderSaleID { set; get; }

        /// <summary>
        /// The ID of the connector adaptor assigned to this sales order.
        /// </summary>
        public int connectorAdaptorID { set; get; }

        /// <summary>
        /// The eCommerce standard sales order record.
        /// </summary>
        public EcommerceStandardsDocuments.ESDRecordOrderSale esdOrderSaleRecord { set; get; }

        /// <summary>
        /// States whether this sales order has been imported into the adaptor's accounting system ('Y' or 'N').
        /// </summary>
        public string imported { set; get; }

        /// <summary>
        /// States whether this sales order is locked against being modified ('Y' or 'N').
        /// </summary>
        public string isLocked { set; get; }

        /// <summary>
        /// The table adaptor_order_sale that holds the sales orders, without their lines.
        /// </summary>
        private static readonly AdaptorRecordTable recordTable = new AdaptorRecordTable("adaptor_order_sale", "AdaptorOrderSale_id", "OrderSaleData", "sales order", "Sales Order");

        /// <summary>
        /// The columns of adaptor_order_sale that a sales order is saved to.
        /// </summary>
        private static readonly string[] recordColumns = { "ConnectorAdaptor_id", "EcommerceSystemID", "KeySalesOrderID", "SalesOrderCode",
            "KeyCustomerAccountID", "CustomerAccountCode", "Instructions", "IsProductsDelivered", "Imported", "IsLocked", "OrderSaleData" };

        /// <summary>
        /// The columns of adaptor_order_sale that only a new sales order is saved to: an update keeps the invoice numbers and data
        /// import attempts stored for the order.
        /// </summary>
        private static readonly string[] insertOnlyColumns = { "InvoiceNumber", "DataImportAttemptCount", "DataImportAttemptLastDateTime" };

        #endregion

        #region Constructor

        /// <summary>
        /// The default constructor for an adaptor sales order record. New orders start as not imported and not locked.
        /// </summary>
        public AdaptorRecordOrderSale()
        {
            imported = "N";
            isLocked = "N";
        }

        #endregion

        #region Methods

        /// <summary>
        /// Retrieves a sales order, with its lines and their product deliveries, from the local connector database.
        /// </summary>
        /// <param name="adaptorOrderSaleID">The unique database ID of the sales order.</param>
        /// <param name="dataSourceFilePath">The file path to the local connector database.</param>
        /// <returns>The sales order, or null if it could not be found or read.</returns>
        public static AdaptorRecordOrderSale getWebDataOrderFromDatabase(int adaptorOrderSaleID, string dataSourceFilePath)
        {
            return AdaptorRecordTable.loadRecord(dataSourceFilePath, databaseConnection => readOrderSale(databaseConnection, "AdaptorOrderSale_id = ?", adaptorOrderSaleID));
        }

        /// <summary>
        /// Checks whether a sales order with the key from an adaptor's accounting system is already held in the local
        /// connector database for the adaptor and ecommerce system, such as a sales order already sent to the ecommerce system.
        /// </summary>
        /// <param name="connectorAdaptorID">The ID of the connector adaptor.</param>
        /// <param name="keySalesOrderID">The key of the sales order in the accounting system.</param>
        /// <param name="ecommerceSystemID">The ID of the ecommerce system.</param>
        /// <param name="dataSourceFilePath">The file path to the local connector database.</param>
        /// <param name="adaptorOrderSale">The sales order found, or null if there is none.</param>
        /// <returns>Returns true in result if the local connector database could be searched.</returns>
        public static dbResult doesExportSalesOrderExistInDatabase(int connectorAdaptorID, string keySalesOrderID, int ecommerceSystemID, string dataSourceFilePath, out AdaptorRecordOrderSale adaptorOrderSale)
        {
            adaptorOrderSale = null;
            try
            {
                adaptorOrderSale = AdaptorRecordTable.readDatabase(dataSourceFilePath, databaseConnection =>
                    readOrderSale(databaseConnection, "ConnectorAdaptor_id = ? AND KeySalesOrderID = ? AND EcommerceSystemID = ?", connectorAdaptorID, keySalesOrderID, ecommerceSystemID.ToString()));
            }
            catch (Exception ex)
            {
                adaptorOrderSale = null;
                return new dbResult(false, null, 0, "Unable to check whether sales order with key: " + keySalesOrderID + " exists in the local connector database. " + ex.Message);
            }
            return new dbResult(true, null, adaptorOrderSale != null ? 1 : 0, adaptorOrderSale != null ? "The sales order exists in the local connector database." : "The sales order does not exist in the local connector database.");
        }

        /// <summary>
        /// Save a new sales order, with its lines and their product deliveries, to the local connector database. On success the
        /// order's adaptorOrderSaleID and the internalIDs of the order, its lines and product deliveries are set to their new database IDs.
        /// </summary>
        /// <param name="adaptorOrderSale">The sales order to save.</param>
        /// <param name="dataSourceFilePath">The file path to the local connector database.</param>
        /// <returns>Returns true if the sales order was successfully saved.</returns>
        public static dbResult saveWebDataOrderToDatabase(AdaptorRecordOrderSale adaptorOrderSale, string dataSourceFilePath)
        {
            if (adaptorOrderSale == null || adaptorOrderSale.esdOrderSaleRecord == null)
            {
                return recordTable.noRecordResult(true);
            }
            EcommerceStandardsDocuments.ESDRecordOrderSale esdOrderSaleRecord = adaptorOrderSale.esdOrderSaleRecord;

            // The invoice numbers are kept comma separated, as the invoice routines add to them.
            return recordTable.insertRow(dataSourceFilePath, recordColumns.Concat(insertOnlyColumns).ToArray(), () => recordValues(adaptorOrderSale).Concat(new object[] {
                esdOrderSaleRecord.invoiceNumbers != null ? string.Join(",", esdOrderSaleRecord.invoiceNumbers) : "",
                0,
                0
            }).ToArray(), (sqlCommand, newOrderSaleID) => saveOrderSaleLines(sqlCommand, newOrderSaleID, esdOrderSaleRecord), newOrderSaleID =>
            {
                adaptorOrderSale.adaptorOrderSaleID = newOrderSaleID;
                esdOrderSaleRecord.internalID = newOrderSaleID.ToString();
            });
        }

        /// <summary>
        /// Update a sales order in the local connector database: its flags, its data and its lines. Lines and product
        /// deliveries whose internalID is not one of the order's rows are added; rows of the order missing from the record are kept.
        /// The invoice numbers and data import attempts stored for the order are kept as they are.
        /// </summary>
        /// <param name="adaptorOrderSale">The sales order to update, found by its adaptorOrderSaleID.</param>
        /// <param name="dataSourceFilePath">The file path to the local connector database.</param>
        /// <returns>Returns true if the sales order was successfully updated.</returns>
        public static dbResult updateWebOrderToDatabase(AdaptorRecordOrderSale adaptorOrderSale, string dataSourceFilePath)
        {
            if (adaptorOrderSale == null || adaptorOrderSale.esdOrderSaleRecord == null)
            {
                return recordTable.noRecordResult(false);
            }
            EcommerceStandardsDocuments.ESDRecordOrderSale esdOrderSaleRecord = adaptorOrderSale.esdOrderSaleRecord;

            return recordTable.updateRow(dataSourceFilePath, recordColumns, () => recordValues(adaptorOrderSale), adaptorOrderSale.adaptorOrderSaleID,
                (sqlCommand, orderSaleID) => saveOrderSaleLines(sqlCommand, orderSaleID, esdOrderSaleRecord),
                orderSaleID => esdOrderSaleRecord.internalID = orderSaleID.ToString());
        }

        /// <summary>
        /// Adds product deliveries to sales order lines in the local connector database, all in one transaction. On success
        /// each product delivery's internalID is set to its new database ID.
        /// </summary>
        /// <param name="lineProductDeliveries">The new product deliveries, by the internalID (database ID) of the sales order line they belong to.</param>
        /// <param name="dataSourceFilePath">The file path to the local connector database.</param>
        /// <returns>Returns true if every product delivery was added; false, with nothing added, if a line does not exist or an insert failed.</returns>
        public static dbResult insertWebOrderProductDeliveriesToDatabase(Dictionary<int, List<EcommerceStandardsDocuments.ESDRecordOrderProductDelivery>> lineProductDeliveries, string dataSourceFilePath)
        {
            bool insertResult = false;
            string message = "";
            int rowsChanged = 0;

            try
            {
                SQLiteConnection databaseConnection = new SQLiteConnection("Data Source=" + dataSourceFilePath);
                databaseConnection.Open();

                SQLiteTransaction databaseTransaction = databaseConnection.BeginTransaction();
                try
                {
                    SQLiteCommand sqlCommand = new SQLiteCommand(databaseConnection);
                    sqlCommand.Transaction = databaseTransaction;

                    List<KeyValuePair<EcommerceStandardsDocuments.ESDRecordOrderProductDelivery, string>> newIDs = new List<KeyValuePair<EcommerceStandardsDocuments.ESDRecordOrderProductDelivery, string>>();
                    bool success = true;
                    if (lineProductDeliveries != null)
                    {
                        foreach (KeyValuePair<int, List<EcommerceStandardsDocuments.ESDRecordOrderProductDelivery>> lineDeliveries in lineProductDeliveries)
                        {
                            if (lineDeliveries.Value == null)
                            {
                                continue;
                            }
                            foreach (EcommerceStandardsDocuments.ESDRecordOrderProductDelivery productDelivery in lineDeliveries.Value)
                            {
                                string newID;
                                if (!insertProductDelivery(sqlCommand, lineDeliveries.Key, productDelivery, out newID))
                                {
                                    success = false;
                                    message = "The product deliveries could not be added since sales order line ID: " + lineDeliveries.Key.ToString() + " does not exist in the local connector database.";
                                    break;
                                }
                                newIDs.Add(new KeyValuePair<EcommerceStandardsDocuments.ESDRecordOrderProductDelivery, string>(productDelivery, newID));
                                rowsChanged++;
                            }
                            if (!success)
                            {
                                break;
                            }
                        }
                    }

                    if (success)
                    {
                        databaseTransaction.Commit();
                        foreach (KeyValuePair<EcommerceStandardsDocuments.ESDRecordOrderProductDelivery, string> newID in newIDs)
                        {
                            newID.Key.internalID = newID.Value;
                        }
                        message = rowsChanged.ToString() + " product deliveries have been successfully added to the sales order lines.";
                        insertResult = true;
                    }
                    else
                    {
                        databaseTransaction.Rollback();
                        rowsChanged = 0;
                    }
                }
                catch (Exception ex)
                {
                    message = "The SQL query to add product deliveries to sales order lines could not be executed. " + ex.Message;
                    rowsChanged = 0;
                    databaseTransaction.Rollback();
                }
                finally
                {
                    databaseConnection.Close();
                }
            }
            catch (Exception ex)
            {
                message = "Connection could not be opened to the local connector database when adding product deliveries to sales order lines. " + ex.Message;
            }

            return new dbResult(insertResult, null, rowsChanged, message);
        }

        /// <summary>
        /// The values of the recordColumns of a sales order.
        /// </summary>
        private static object[] recordValues(AdaptorRecordOrderSale adaptorOrderSale)
        {
            EcommerceStandardsDocuments.ESDRecordOrderSale esdOrderSaleRecord = adaptorOrderSale.esdOrderSaleRecord;
            return new object[] {
                adaptorOrderSale.connectorAdaptorID,
                AdaptorRecordTable.textOrEmpty(esdOrderSaleRecord.eCommerceSystemID),
                AdaptorRecordTable.textOrEmpty(esdOrderSaleRecord.keySalesOrderID),
                AdaptorRecordTable.textOrEmpty(esdOrderSaleRecord.salesOrderCode),
                AdaptorRecordTable.textOrEmpty(esdOrderSaleRecord.keyCustomerAccountID),
                AdaptorRecordTable.textOrEmpty(esdOrderSaleRecord.customerAccountCode),
                AdaptorRecordTable.textOrEmpty(esdOrderSaleRecord.instructions),
                AdaptorRecordTable.yesOrNo(esdOrderSaleRecord.isProductsDelivered),
                AdaptorRecordTable.yesOrNo(adaptorOrderSale.imported),
                AdaptorRecordTable.yesOrNo(adaptorOrderSale.isLocked),
                serializeOrderSale(esdOrderSaleRecord)
            };
        }

        /// <summary>
        /// Reads the sales order matching the WHERE condition (its values given as parameters), with its lines and their
        /// product deliveries, or null if none matches.
        /// </summary>
        private static AdaptorRecordOrderSale readOrderSale(SQLiteConnection databaseConnection, string whereCondition, params object[] whereValues)
        {
            AdaptorRecordRow row = recordTable.readRow(databaseConnection, whereCondition, whereValues);
            if (row == null)
            {
                return null;
            }
            AdaptorRecordOrderSale adaptorOrderSale = new AdaptorRecordOrderSale();
            adaptorOrderSale.adaptorOrderSaleID = row.id;
            adaptorOrderSale.connectorAdaptorID = row.connectorAdaptorID;
            adaptorOrderSale.imported = row.imported;
            adaptorOrderSale.isLocked = row.isLocked;

            EcommerceStandardsDocuments.ESDRecordOrderSale esdOrderSaleRecord = AdaptorRecordTable.fromJSON<EcommerceStandardsDocuments.ESDRecordOrderSale>(row.data);
            esdOrderSaleRecord.internalID = adaptorOrderSale.adaptorOrderSaleID.ToString();
            esdOrderSaleRecord.lines = new List<EcommerceStandardsDocuments.ESDRecordOrderSaleLine>();

            Dictionary<string, EcommerceStandardsDocuments.ESDRecordOrderSaleLine> linesByID = new Dictionary<string, EcommerceStandardsDocuments.ESDRecordOrderSaleLine>();
            SQLiteCommand sqlCommand = new SQLiteCommand(databaseConnection);
            sqlCommand.CommandText = "SELECT AdaptorOrderSaleLine_id, OrderSaleLineData FROM adaptor_order_sale_line WHERE AdaptorOrderSale_id = ? ORDER BY LineOrder, AdaptorOrderSaleLine_id";
            sqlCommand.Parameters.AddWithValue("@param1", adaptorOrderSale.adaptorOrderSaleID);
            using (SQLiteDataReader reader = sqlCommand.ExecuteReader())
            {
                while (reader.Read())
                {
                    string lineData = reader.IsDBNull(1) ? "" : reader[1].ToString();
                    EcommerceStandardsDocuments.ESDRecordOrderSaleLine line = AdaptorRecordTable.fromJSON<EcommerceStandardsDocuments.ESDRecordOrderSaleLine>(lineData);
                    line.internalID = reader[0].ToString();
                    line.productDeliveries = new List<EcommerceStandardsDocuments.ESDRecordOrderProductDelivery>();
                    esdOrderSaleRecord.lines.Add(line);
                    linesByID[line.internalID] = line;
                }
            }

            sqlCommand.Parameters.Clear();
            sqlCommand.CommandText = "SELECT adaptor_order_sale_product_delivery.AdaptorOrderSaleProductDelivery_id, adaptor_order_sale_product_delivery.AdaptorOrderSaleLine_id, " +
                "DeliveryCode, DeliveryDate, DeliveryLineCode, InvoiceCode, InvoiceLineCode, Quantity FROM adaptor_order_sale_product_delivery " +
                "INNER JOIN adaptor_order_sale_line ON (adaptor_order_sale_line.AdaptorOrderSaleLine_id = adaptor_order_sale_product_delivery.AdaptorOrderSaleLine_id) " +
                "WHERE adaptor_order_sale_line.AdaptorOrderSale_id = ? ORDER BY adaptor_order_sale_product_delivery.AdaptorOrderSaleProductDelivery_id";
            sqlCommand.Parameters.AddWithValue("@param1", adaptorOrderSale.adaptorOrderSaleID);
            using (SQLiteDataReader reader = sqlCommand.ExecuteReader())
            {
                while (reader.Read())
                {
                    EcommerceStandardsDocuments.ESDRecordOrderSaleLine line;
                    if (!linesByID.TryGetValue(reader[1].ToString(), out line))
                    {
                        continue;
                    }
                    EcommerceStandardsDocuments.ESDRecordOrderProductDelivery productDelivery = new EcommerceStandardsDocuments.ESDRecordOrderProductDelivery();
                    productDelivery.internalID = reader[0].ToString();
                    productDelivery.deliveryCode = reader[2].ToString();
                    productDelivery.deliveryDate = reader.IsDBNull(3) ? 0 : Convert.ToInt64(reader[3]);
                    productDelivery.deliveryLineCode = reader[4].ToString();
                    productDelivery.invoiceCode = reader[5].ToString();
                    productDelivery.invoiceLineCode = reader[6].ToString();
                    productDelivery.quantity = reader.IsDBNull(7) ? 0 : Convert.ToDecimal(reader[7]);
                    line.productDeliveries.Add(productDelivery);
                }
            }

            adaptorOrderSale.esdOrderSaleRecord = esdOrderSaleRecord;
            return adaptorOrderSale;
        }

        /// <summary>
        /// Saves the lines of a sales order and their product deliveries: rows that already belong to the order (by
        /// internalID) are updated, the others are inserted and their internalIDs set to their new database IDs.
        /// </summary>
        private static dbResult saveOrderSaleLines(SQLiteCommand sqlCommand, int adaptorOrderSaleID, EcommerceStandardsDocuments.ESDRecordOrderSale esdOrderSaleRecord)
        {
            if (esdOrderSaleRecord.lines == null)
            {
                return new dbResult(true, null, 0, "");
            }

            HashSet<string> existingLineIDs = new HashSet<string>();
            HashSet<string> existingDeliveryIDs = new HashSet<string>();
            sqlCommand.Parameters.Clear();
            sqlCommand.CommandText = "SELECT AdaptorOrderSaleLine_id FROM adaptor_order_sale_line WHERE AdaptorOrderSale_id = ?";
            sqlCommand.Parameters.AddWithValue("@param1", adaptorOrderSaleID);
            using (SQLiteDataReader reader = sqlCommand.ExecuteReader())
            {
                while (reader.Read())
                {
                    existingLineIDs.Add(reader[0].ToString());
                }
            }
            sqlCommand.CommandText = "SELECT adaptor_order_sale_product_delivery.AdaptorOrderSaleProductDelivery_id, adaptor_order_sale_product_delivery.AdaptorOrderSaleLine_id " +
                "FROM adaptor_order_sale_product_delivery INNER JOIN adaptor_order_sale_line ON (adaptor_order_sale_line.AdaptorOrderSaleLine_id = adaptor_order_sale_product_delivery.AdaptorOrderSaleLine_id) " +
                "WHERE adaptor_order_sale_line.AdaptorOrderSale_id = ?";
            using (SQLiteDataReader reader = sqlCommand.ExecuteReader())
            {
                while (reader.Read())
                {
                    existingDeliveryIDs.Add(reader[1].ToString() + ":" + reader[0].ToString());
                }
            }

            for (int i = 0; i < esdOrderSaleRecord.lines.Count; i++)
            {
                EcommerceStandardsDocuments.ESDRecordOrderSaleLine line = esdOrderSaleRecord.lines[i];
                if (line == null)
                {
                    continue;
                }

                sqlCommand.Parameters.Clear();
                if (line.internalID != null && existingLineIDs.Contains(line.internalID))
                {
                    sqlCommand.CommandText = "UPDATE adaptor_order_sale_line SET LineOrder = ?, OrderSaleLineData = ? WHERE AdaptorOrderSaleLine_id = ?";
                    sqlCommand.Parameters.AddWithValue("@param1", i);
                    sqlCommand.Parameters.AddWithValue("@param2", serializeOrderSaleLine(line));
                    sqlCommand.Parameters.AddWithValue("@param3", line.internalID);
                    if (sqlCommand.ExecuteNonQuery() != 1)
                    {
                        return new dbResult(false, null, 0, "The SQL query could not be successfully executed due to sales order line ID: " + line.internalID + " unable to be correctly updated.");
                    }
                }
                else
                {
                    sqlCommand.CommandText = "INSERT INTO adaptor_order_sale_line (AdaptorOrderSale_id, LineOrder, OrderSaleLineData) VALUES(?, ?, ?)";
                    sqlCommand.Parameters.AddWithValue("@param1", adaptorOrderSaleID);
                    sqlCommand.Parameters.AddWithValue("@param2", i);
                    sqlCommand.Parameters.AddWithValue("@param3", serializeOrderSaleLine(line));
                    if (sqlCommand.ExecuteNonQuery() != 1)
                    {
                        return new dbResult(false, null, 0, "The SQL query could not be successfully executed due to a sales order line unable to be correctly inserted.");
                    }
                    sqlCommand.Parameters.Clear();
                    sqlCommand.CommandText = "SELECT last_insert_rowid()";
                    line.internalID = sqlCommand.ExecuteScalar().ToString();
                }

                if (line.productDeliveries == null)
                {
                    continue;
                }
                int lineID = Convert.ToInt32(line.internalID);
                foreach (EcommerceStandardsDocuments.ESDRecordOrderProductDelivery productDelivery in line.productDeliveries)
                {
                    if (productDelivery == null)
                    {
                        continue;
                    }
                    if (productDelivery.internalID != null && existingDeliveryIDs.Contains(line.internalID + ":" + productDelivery.internalID))
                    {
                        sqlCommand.Parameters.Clear();
                        sqlCommand.CommandText = "UPDATE adaptor_order_sale_product_delivery SET DeliveryCode = ?, DeliveryDate = ?, DeliveryLineCode = ?, InvoiceCode = ?, InvoiceLineCode = ?, Quantity = ? " +
                            "WHERE AdaptorOrderSaleProductDelivery_id = ?";
                        addProductDeliveryParameters(sqlCommand, productDelivery);
                        sqlCommand.Parameters.AddWithValue("@param7", productDelivery.internalID);
                        if (sqlCommand.ExecuteNonQuery() != 1)
                        {
                            return new dbResult(false, null, 0, "The SQL query could not be successfully executed due to product delivery ID: " + productDelivery.internalID + " unable to be correctly updated.");
                        }
                    }
                    else
                    {
                        string newID;
                        if (!insertProductDelivery(sqlCommand, lineID, productDelivery, out newID))
                        {
                            return new dbResult(false, null, 0, "The SQL query could not be successfully executed due to a product delivery unable to be correctly inserted.");
                        }
                        productDelivery.internalID = newID;
                    }
                }
            }

            return new dbResult(true, null, 0, "");
        }

        /// <summary>
        /// Inserts a product delivery for a sales order line, if the line exists.
        /// </summary>
        /// <returns>True if the product delivery was inserted, with its new database ID.</returns>
        private static bool insertProductDelivery(SQLiteCommand sqlCommand, int adaptorOrderSaleLineID, EcommerceStandardsDocuments.ESDRecordOrderProductDelivery productDelivery, out string newID)
        {
            newID = "";
            sqlCommand.Parameters.Clear();
            sqlCommand.CommandText = "INSERT INTO adaptor_order_sale_product_delivery (AdaptorOrderSaleLine_id, DeliveryCode, DeliveryDate, DeliveryLineCode, InvoiceCode, InvoiceLineCode, Quantity) " +
                "SELECT ?, ?, ?, ?, ?, ?, ? WHERE EXISTS (SELECT 1 FROM adaptor_order_sale_line WHERE AdaptorOrderSaleLine_id = ?)";
            sqlCommand.Parameters.AddWithValue("@param1", adaptorOrderSaleLineID);
            addProductDeliveryParameters(sqlCommand, productDelivery);
            sqlCommand.Parameters.AddWithValue("@param8", adaptorOrderSaleLineID);
            if (sqlCommand.ExecuteNonQuery() != 1)
            {
                return false;
            }
            sqlCommand.Parameters.Clear();
            sqlCommand.CommandText = "SELECT last_insert_rowid()";
            newID = sqlCommand.ExecuteScalar().ToString();
            return true;
        }

        /// <summary>
        /// Adds the values of a product delivery's columns DeliveryCode, DeliveryDate, DeliveryLineCode, InvoiceCode, InvoiceLineCode
        /// and Quantity to the command's parameters, in that order.
        /// </summary>
        private static void addProductDeliveryParameters(SQLiteCommand sqlCommand, EcommerceStandardsDocuments.ESDRecordOrderProductDelivery productDelivery)
        {
            object[] values = { AdaptorRecordTable.textOrEmpty(productDelivery.deliveryCode), productDelivery.deliveryDate, AdaptorRecordTable.textOrEmpty(productDelivery.deliveryLineCode),
                AdaptorRecordTable.textOrEmpty(productDelivery.invoiceCode), AdaptorRecordTable.textOrEmpty(productDelivery.invoiceLineCode), productDelivery.quantity };
            foreach (object value in values)
            {
                sqlCommand.Parameters.AddWithValue("@param" + (sqlCommand.Parameters.Count + 1).ToString(), value);
            }
        }

        /// <summary>
        /// The JSON of a sales order record without its lines, which are stored in their own rows.
        /// </summary>
        private static string serializeOrderSale(EcommerceStandardsDocuments.ESDRecordOrderSale esdOrderSaleRecord)
        {
            JObject orderSaleData = JObject.FromObject(esdOrderSaleRecord);
            orderSaleData.Remove("lines");
            return orderSaleData.ToString(Formatting.None);
        }

        /// <summary>
        /// The JSON of a sales order line without its product deliveries, which are stored in their own rows.
        /// </summary>
        private static string serializeOrderSaleLine(EcommerceStandardsDocuments.ESDRecordOrderSaleLine line)
        {
            JObject lineData = JObject.FromObject(line);
            lineData.Remove("productDeliveries");
            return lineData.ToString(Formatting.None);
        }

        #endregion
    }
}
