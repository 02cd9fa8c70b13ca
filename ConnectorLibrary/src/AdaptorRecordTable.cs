using System;
using System.Data.SQLite;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ConnectorLibrary
{
    /// <summary>
    /// This class represents a table of the local connector database that holds adaptor records one row each: the row ID
    /// (the record's internalID), the ID of the connector adaptor, the Imported and IsLocked flags, the columns that queries
    /// select the record by, and the record itself as JSON in a data column. The adaptor record classes keep one of these for
    /// their table and read, insert and update their rows through it.
    /// </summary>
    internal class AdaptorRecordTable
    {
        #region Properties

        /// <summary>
        /// The name of the table, such as adaptor_order_purchase.
        /// </summary>
        private readonly string tableName;

        /// <summary>
        /// The column that holds the row ID, such as AdaptorOrderPurchase_id.
        /// </summary>
        private readonly string idColumn;

        /// <summary>
        /// The column that holds the record as JSON, such as OrderPurchaseData.
        /// </summary>
        private readonly string dataColumn;

        /// <summary>
        /// What a record is called in messages, such as "purchase order".
        /// </summary>
        private readonly string recordName;

        /// <summary>
        /// What a record is called before its ID in messages, such as "Purchase Order" in "Purchase Order ID: 1".
        /// </summary>
        private readonly string recordIDName;

        #endregion

        #region Constructor

        /// <summary>
        /// The constructor for a table of adaptor records.
        /// </summary>
        internal AdaptorRecordTable(string tableName, string idColumn, string dataColumn, string recordName, string recordIDName)
        {
            this.tableName = tableName;
            this.idColumn = idColumn;
            this.dataColumn = dataColumn;
            this.recordName = recordName;
            this.recordIDName = recordIDName;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Opens the local connector database, reads from it and closes it again. Errors are thrown to the caller.
        /// </summary>
        /// <param name="dataSourceFilePath">The file path to the local connector database.</param>
        /// <param name="read">Reads from the open connection.</param>
        /// <returns>What read returned.</returns>
        internal static T readDatabase<T>(string dataSourceFilePath, Func<SQLiteConnection, T> read)
        {
            SQLiteConnection databaseConnection = new SQLiteConnection("Data Source=" + dataSourceFilePath);
            databaseConnection.Open();
            try
            {
                return read(databaseConnection);
            }
            finally
            {
                databaseConnection.Close();
            }
        }

        /// <summary>
        /// Opens the local connector database, reads a record from it and closes it again.
        /// </summary>
        /// <param name="dataSourceFilePath">The file path to the local connector database.</param>
        /// <param name="read">Reads the record from the open connection.</param>
        /// <returns>The record, or null if it could not be found or read.</returns>
        internal static T loadRecord<T>(string dataSourceFilePath, Func<SQLiteConnection, T> read) where T : class
        {
            try
            {
                return readDatabase(dataSourceFilePath, read);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Reads the first row, by row ID, that matches the WHERE condition (its values given as parameters).
        /// </summary>
        /// <param name="databaseConnection">The open connection to the local connector database.</param>
        /// <param name="whereCondition">The WHERE condition, with a ? for each of its values.</param>
        /// <param name="whereValues">The values of the WHERE condition.</param>
        /// <returns>The row, or null if none matches.</returns>
        internal AdaptorRecordRow readRow(SQLiteConnection databaseConnection, string whereCondition, params object[] whereValues)
        {
            SQLiteCommand sqlCommand = new SQLiteCommand(databaseConnection);
            sqlCommand.CommandText = "SELECT " + idColumn + ", ConnectorAdaptor_id, Imported, IsLocked, " + dataColumn + " FROM " + tableName +
                " WHERE " + whereCondition + " ORDER BY " + idColumn + " LIMIT 1";
            addParameters(sqlCommand, whereValues);
            using (SQLiteDataReader reader = sqlCommand.ExecuteReader())
            {
                if (!reader.Read())
                {
                    return null;
                }
                AdaptorRecordRow row = new AdaptorRecordRow();
                row.id = Convert.ToInt32(reader[0]);
                row.connectorAdaptorID = reader.IsDBNull(1) ? 0 : Convert.ToInt32(reader[1]);
                row.imported = reader[2].ToString() == "Y" ? "Y" : "N";
                row.isLocked = reader[3].ToString() == "Y" ? "Y" : "N";
                row.data = reader.IsDBNull(4) ? "" : reader[4].ToString();
                return row;
            }
        }

        /// <summary>
        /// Inserts a record as a new row, with its rows in other tables, all in one transaction.
        /// </summary>
        /// <param name="dataSourceFilePath">The file path to the local connector database.</param>
        /// <param name="columns">The columns to set.</param>
        /// <param name="columnValues">Gives the values of the columns, in the same order.</param>
        /// <param name="saveRowChildren">Saves the record's rows in other tables given the new row ID, or null if it has none.</param>
        /// <param name="rowSaved">Given the new row ID once the row has been inserted.</param>
        /// <returns>Returns true if the record was successfully inserted.</returns>
        internal dbResult insertRow(string dataSourceFilePath, string[] columns, Func<object[]> columnValues, Func<SQLiteCommand, int, dbResult> saveRowChildren, Action<int> rowSaved)
        {
            string sqlInsert = "INSERT INTO " + tableName + " (" + string.Join(", ", columns) + ") VALUES(" + string.Join(", ", Array.ConvertAll(columns, column => "?")) + ")";
            return writeRow(dataSourceFilePath, true, sqlInsert, columnValues, 0, saveRowChildren, rowSaved);
        }

        /// <summary>
        /// Updates the row of a record, with its rows in other tables, all in one transaction.
        /// </summary>
        /// <param name="dataSourceFilePath">The file path to the local connector database.</param>
        /// <param name="columns">The columns to set.</param>
        /// <param name="columnValues">Gives the values of the columns, in the same order.</param>
        /// <param name="rowID">The ID of the row to update.</param>
        /// <param name="saveRowChildren">Saves the record's rows in other tables given the row ID, or null if it has none.</param>
        /// <param name="rowSaved">Given the row ID once the row has been updated.</param>
        /// <returns>Returns true if the record was successfully updated.</returns>
        internal dbResult updateRow(string dataSourceFilePath, string[] columns, Func<object[]> columnValues, int rowID, Func<SQLiteCommand, int, dbResult> saveRowChildren, Action<int> rowSaved)
        {
            string sqlUpdate = "UPDATE " + tableName + " SET " + string.Join(", ", Array.ConvertAll(columns, column => column + " = ?")) + " WHERE " + idColumn + " = ?";
            return writeRow(dataSourceFilePath, false, sqlUpdate, () =>
            {
                object[] values = columnValues();
                Array.Resize(ref values, values.Length + 1);
                values[values.Length - 1] = rowID;
                return values;
            }, rowID, saveRowChildren, rowSaved);
        }

        /// <summary>
        /// The result of saving a record that holds no eCommerce standard record.
        /// </summary>
        /// <param name="isInsert">True if the record was to be inserted, false if updated.</param>
        internal dbResult noRecordResult(bool isInsert)
        {
            return new dbResult(false, null, 0, "The " + recordName + " could not be " + (isInsert ? "saved to" : "updated in") +
                " the local connector database since it holds no " + recordName + " record.");
        }

        /// <summary>
        /// Runs an INSERT or UPDATE of a record's row, then saves its rows in other tables, and commits if both succeed.
        /// </summary>
        private dbResult writeRow(string dataSourceFilePath, bool isInsert, string sqlText, Func<object[]> sqlValues, int rowID, Func<SQLiteCommand, int, dbResult> saveRowChildren, Action<int> rowSaved)
        {
            bool saveResult = false;
            string message = "";
            int rowsChanged = 0;
            string rowIDText = recordIDName + " ID: " + rowID.ToString();

            try
            {
                SQLiteConnection databaseConnection = new SQLiteConnection("Data Source=" + dataSourceFilePath);
                databaseConnection.Open();

                SQLiteTransaction databaseTransaction = databaseConnection.BeginTransaction();
                try
                {
                    SQLiteCommand sqlCommand = new SQLiteCommand(databaseConnection);
                    sqlCommand.Transaction = databaseTransaction;
                    sqlCommand.CommandText = sqlText;
                    addParameters(sqlCommand, sqlValues());

                    rowsChanged = sqlCommand.ExecuteNonQuery();
                    if (rowsChanged == 1)
                    {
                        if (isInsert)
                        {
                            sqlCommand.Parameters.Clear();
                            sqlCommand.CommandText = "SELECT last_insert_rowid()";
                            rowID = Convert.ToInt32(sqlCommand.ExecuteScalar());
                        }

                        dbResult childrenResult = saveRowChildren != null ? saveRowChildren(sqlCommand, rowID) : null;
                        if (childrenResult == null || childrenResult.result)
                        {
                            databaseTransaction.Commit();
                            rowSaved(rowID);
                            message = isInsert ? "New " + recordName + " has been successfully inserted. " + recordIDName + " ID: " + rowID.ToString() :
                                rowIDText + " has been successfully updated.";
                            saveResult = true;
                        }
                        else
                        {
                            message = childrenResult.message;
                            databaseTransaction.Rollback();
                        }
                    }
                    else
                    {
                        message = isInsert ? "The SQL query could not be successfully executed due to the " + recordName + " unable to be correctly inserted." :
                            "The SQL query to update " + rowIDText + " could not be executed due to the " + recordName + " unable to be correctly updated.";
                        databaseTransaction.Rollback();
                    }
                }
                catch (Exception ex)
                {
                    message = (isInsert ? "The SQL query to insert a " + recordName + " could not be successfully executed. " :
                        "The SQL query to update " + rowIDText + " could not be executed. ") + ex.Message;
                    databaseTransaction.Rollback();
                }
                finally
                {
                    databaseConnection.Close();
                }
            }
            catch (Exception ex)
            {
                message = (isInsert ? "Connection could not be opened to the local connector database when a " + recordName + " was being inserted. " :
                    "Connection could not be opened to the local connector database when updating " + rowIDText + ". ") + ex.Message;
            }

            return new dbResult(saveResult, null, rowsChanged, message);
        }

        /// <summary>
        /// Adds the values of a command's ? placeholders, in order.
        /// </summary>
        private static void addParameters(SQLiteCommand sqlCommand, object[] values)
        {
            for (int i = 0; i < values.Length; i++)
            {
                sqlCommand.Parameters.AddWithValue("@param" + (i + 1).ToString(), values[i]);
            }
        }

        /// <summary>
        /// The JSON of a record, as it is stored in a data column.
        /// </summary>
        internal static string toJSON(object record)
        {
            return JObject.FromObject(record).ToString(Formatting.None);
        }

        /// <summary>
        /// The record stored as JSON in a data column; an empty record if the column is empty.
        /// </summary>
        internal static T fromJSON<T>(string data) where T : new()
        {
            return string.IsNullOrWhiteSpace(data) ? new T() : JObject.Parse(data).ToObject<T>();
        }

        /// <summary>
        /// The text, or an empty text if it is null, to store in a column.
        /// </summary>
        internal static string textOrEmpty(string text)
        {
            return text != null ? text : "";
        }

        /// <summary>
        /// The flag to store in a column: "Y" if it is "Y", otherwise "N".
        /// </summary>
        internal static string yesOrNo(string flag)
        {
            return flag == "Y" ? "Y" : "N";
        }

        #endregion
    }

    /// <summary>
    /// The columns of a row of an AdaptorRecordTable that every adaptor record has.
    /// </summary>
    internal class AdaptorRecordRow
    {
        /// <summary>
        /// The row ID, the record's internalID.
        /// </summary>
        public int id;

        /// <summary>
        /// The ID of the connector adaptor assigned to the record.
        /// </summary>
        public int connectorAdaptorID;

        /// <summary>
        /// Whether the record has been imported ('Y' or 'N').
        /// </summary>
        public string imported;

        /// <summary>
        /// Whether the record is locked ('Y' or 'N').
        /// </summary>
        public string isLocked;

        /// <summary>
        /// The record as JSON, or empty.
        /// </summary>
        public string data;
    }
}
