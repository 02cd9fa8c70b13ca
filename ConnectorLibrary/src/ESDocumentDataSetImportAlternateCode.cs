using System;
using System.Collections.Generic;
using System.Data.SQLite;
using EcommerceStandardsDocuments;

namespace ConnectorLibrary
{
    /// <summary>
    /// Importer class for importing E-commerce standards documents product alternative code data.
    /// </summary>
    class ESDocumentDataSetImportAlternateCode : ESDocumentDataSetImport
    {
        /// <summary>
        /// E-commerce standards document product alternative code document.
        /// </summary>
        private ESDocumentAlternateCode esdAlternateCode;
        /// <summary>
        /// List of data fields to process when updating records.
        /// </summary>
        private List<ESDocumentDataSetRecordField> updateRecordFields = new List<ESDocumentDataSetRecordField>();
        /// <summary>
        /// Transfer mode of the import process.
        /// </summary>
        private string dataTransferMode = "COMPLETE";
        /// <summary>
        /// Command to update product alternative code record.
        /// </summary>
        private SQLiteCommand sqlUpdateAlternateCodeCommand;
        /// <summary>
        /// Command to create product alternative code records.
        /// </summary>
        private SQLiteCommand sqlCreateAlternateCodeCommand;
        /// <summary>
        /// Command to inactivate product alternative code records.
        /// </summary>
        private SQLiteCommand sqlInactivateAlternateCodeCommand;
        /// <summary>
        /// Command to select product alternative code records.
        /// </summary>
        private SQLiteCommand sqlSelectAlternateCodeCommand;
        /// <summary>
        /// Command to select new product alternative code records.
        /// </summary>
        private SQLiteCommand sqlSelectNewAlternateCodeCommand;
        /// <summary>
        /// Command to select non-updated product alternative code records.
        /// </summary>
        private SQLiteCommand sqlUnUpdateAlternateCodeCommand;
        /// <summary>
        /// Command to select new inserted record unique ID.
        /// </summary>
        private SQLiteCommand sqlSelectNewRecordCommand;
        /// <summary>
        /// Command to select product records.
        /// </summary>
        private SQLiteCommand sqlSelectProductCommand;
        /// <summary>
        /// Dictionary containing key ID relationships between ProductID and AlternativeCodeID.
        /// </summary>
        private Dictionary<Tuple<string,string>, int> alternateCodeKeys = new Dictionary<Tuple<string, string>, int>();
        /// <summary>
        /// Dictionary containing key ID relationships between ProductID and AlternativeCodeID of updated records.
        /// </summary>
        private Dictionary<Tuple<string,string>, int> alternateCodeUpdatedKeys = new Dictionary<Tuple<string, string>, int>();
        /// <summary>
        /// Dictionary containing product ProductID and InnerProductID.
        /// </summary>
        private Dictionary<string, int> productKeys = new Dictionary<string, int>();
        /// <summary>
        /// Constructor for initialising the importer.
        /// </summary>
        /// <param name="connectorESDDataSetID">The system ID for the data set.</param>
        /// <param name="dataSetDatabasePath">The file path of the data set database.</param>
        /// <param name="esdAlternateCode">The E-commerce standards document containing the product alternative code data to import.</param>
        /// <param name="dataTransferMode">The transfer mode to use when processing the records.</param>
        public ESDocumentDataSetImportAlternateCode(int connectorESDDataSetID, string dataSetDatabasePath, ESDocumentAlternateCode esdAlternateCode, string dataTransferMode)
        {
            this.connectorESDDataSetID = connectorESDDataSetID;
            this.dataSetDatabasePath = dataSetDatabasePath;
            this.esdAlternateCode = esdAlternateCode;
            this.dataTransferMode = dataTransferMode;
        }
        /// <summary>
        /// The label for the alternate code import process.
        /// </summary>
        public const string IMPORT_LABEL = "Alternate Code";
        /// <summary>
        /// The SQL to select product_alternate_code records in data set database.
        /// </summary>
        private const string selectAlternateCodeSQL = "SELECT dataSetProductAlternateCodeID, keyProductID, alternateCode FROM product_alternate_code WHERE keyProductID!=''";
        /// <summary>
        /// The SQL to create new product_alternate_code records in data set database.
        /// </summary>
        private const string createAlternateCodeSQL = "INSERT INTO product_alternate_code (keyProductID, alternateCode, createdDateTime, lastModifiedDateTime, isActive, isUpdated) VALUES (?,?,STRFTIME('%s', 'now') * 1000, STRFTIME('%s', 'now') * 1000, 'Y','Y')";
        /// <summary>
        /// The SQL to update product_alternate_code records in data set database.
        /// </summary>
        private const string updateAlternateCodeSQL = "UPDATE product_alternate_code SET lastModifiedDateTime=STRFTIME('%s', 'now') * 1000, isActive='Y', isUpdated='Y' {0} WHERE dataSetProductAlternateCodeID = ?";
        /// <summary>
        /// The SQL to select the last inserted product_alternate_code records in data set database.
        /// </summary>
        private const string selectNewRecordSQL = "SELECT last_insert_rowid()";
        /// <summary>
        /// The SQL to inactivate product_alternate_code records in data set database.
        /// </summary>
        private const string inactivateAlternateCodeString = "UPDATE product_alternate_code SET IsActive='N', isUpdated='N' WHERE dataSetProductAlternateCodeID = ?";
        /// <summary>
        /// The SQL to un-update records in data set database.
        /// </summary>
        private const string unUpdateAlternateCodeSQL = "UPDATE product_alternate_code SET isUpdated='N'";
        /// <summary>
        /// The SQL to select product records in data set database.
        /// </summary>
        private const string selectProductSQL = "SELECT dataSetProductID, keyProductID FROM product WHERE keyProductID!=''";
        /// <summary>
        /// Runs the alternate code import process.
        /// </summary>
        /// <returns>The web result of the import process.</returns>
        public WebResultHTTPResponse runImport()
        {
            // The response starts as an error and is switched to success only after the commit, so
            // any failure path returns the error status.
            WebResultHTTPResponse resulthttpResponse = new WebResultHTTPResponse(WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING, "Unable to save the alternate code data to the data set.");
            try
            {
                MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, String.Format(CONNECTOR_LOG_MESSAGE_ATTEMPT_IMPORT_DATA, IMPORT_LABEL), "DataSet ID: " + connectorESDDataSetID + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.DEBUG);
                SQLiteConnection databaseConnection = new SQLiteConnection("Data Source=" + dataSetDatabasePath);
                databaseConnection.Open();
                // All reads and writes share this one transaction, so either the whole import
                // commits or none of it does.
                SQLiteTransaction databaseTransaction = databaseConnection.BeginTransaction();
                try
                {
                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_PROCESS_CONFIGS, "DataSet ID: " + connectorESDDataSetID + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.DEBUG);
                    processConfigs(databaseConnection, databaseTransaction);
                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_PRE_PROCESS, "DataSet ID: " + connectorESDDataSetID + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.DEBUG);
                    preRecordProcessing();
                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_PROCESS, "DataSet ID: " + connectorESDDataSetID + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.DEBUG);
                    processRecords();
                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_POST_PROCESS, "DataSet ID: " + connectorESDDataSetID + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.DEBUG);
                    postRecordProcessing();
                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_COMMIT_CHANGES, "DataSet ID: " + connectorESDDataSetID + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.DEBUG);
                    // Commit comes only after the post-processing step, so deactivations are never
                    // saved without the matching updates.
                    databaseTransaction.Commit();
                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, String.Format(CONNECTOR_LOG_MESSAGE_IMPORT_SUCCESS, IMPORT_LABEL), "DataSet ID: " + connectorESDDataSetID + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.INFO);
                    resulthttpResponse.resultStatus = WebResultConstants.RESULT_SUCCESS;
                    resulthttpResponse.message = CONNECTOR_LOG_MESSAGE_DATA_PROCESSED;
                }
                catch (Exception ex)
                {
                    resulthttpResponse.message = String.Format(CONNECTOR_LOG_MESSAGE_ERROR_IMPORT, IMPORT_LABEL) + " Error: " + ex.Message + " DataSet ID: " + connectorESDDataSetID + " DataSet File Path: " + dataSetDatabasePath;
                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, String.Format(CONNECTOR_LOG_MESSAGE_ERROR_IMPORT, IMPORT_LABEL), "Error: " + ex.Message + " DataSet ID: " + connectorESDDataSetID + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.ERROR);
                    // The rollback also undoes the isUpdated reset done during pre-processing.
                    databaseTransaction.Rollback();

                }
                finally
                {
                    // The connection is closed whether the import committed or rolled back.
                    databaseConnection.Close();
                }

            }
            catch (Exception ex)
            {
                // This outer catch handles failures that occur before the transaction exists, such
                // as opening the database file.
                resulthttpResponse.message = String.Format(CONNECTOR_LOG_MESSAGE_ERROR_CONNECTION, IMPORT_LABEL) + " Error: " + ex.Message + " DataSet ID: " + connectorESDDataSetID + " DataSet File Path: " + dataSetDatabasePath;
                MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, String.Format(CONNECTOR_LOG_MESSAGE_ERROR_CONNECTION, IMPORT_LABEL), "Error: " + ex.Message + " DataSet ID: " + connectorESDDataSetID + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.ERROR);
            }
            return resulthttpResponse;
        }
        /// <summary>
        /// Processes any configurable behaviours or mapping setting set in the document.
        /// </summary>
        /// <param name="databaseConnection">The datbase connection.</param>
        /// <param name="databaseTransaction">The database transaction.</param>
        private void processConfigs(SQLiteConnection databaseConnection, SQLiteTransaction databaseTransaction)
        {
            string dataFieldNamesString = null;
            if (esdAlternateCode.configs != null && esdAlternateCode.configs.ContainsKey(ESD_CONFIG_DATA_FIELDS))
            {
                dataFieldNamesString = esdAlternateCode.configs[ESD_CONFIG_DATA_FIELDS];
            }
            if (dataFieldNamesString != null)
            {
                // The statements are prepared with the data fields the config lists, or with none
                // below. The split is on commas only, so surrounding spaces stay part of each name
                // and will not match a field.
                prepareDatabaseStatements(databaseConnection, databaseTransaction, dataFieldNamesString.Split(','));
            }
            else
            {
                prepareDatabaseStatements(databaseConnection, databaseTransaction, new string[0]);
            }
        }
        /// <summary>
        /// Prepares the database statements for updating records.
        /// </summary>
        /// <param name="databaseConnection">The datbase connection.</param>
        /// <param name="databaseTransaction">The datbase transaction.</param>
        /// <param name="dataFieldNames">The list of data fields to process when updating records.</param>
        private void prepareDatabaseStatements(SQLiteConnection databaseConnection, SQLiteTransaction databaseTransaction, string[] dataFieldNames)
        {
            string sqlUpdateString = "";
            for (int i = 0; i < ESDocumentDataSetRecordField.PRODUCT_ALTERNATE_CODE_FIELDS.Length; i++)
            {
                for (int j = 0; j < dataFieldNames.Length; j++)
                {
                    if (ESDocumentDataSetRecordField.PRODUCT_ALTERNATE_CODE_FIELDS[i].fieldName == dataFieldNames[j])
                    {
                        // The SET clause is built in the order of PRODUCT_ALTERNATE_CODE_FIELDS,
                        // not the order of the config string. The break adds each field at most
                        // once even if the config repeats it. Names that match no known field are
                        // ignored. For example, "isUseCode,alternateCode" yields ",alternateCode =
                        // ?,isUseCode = ?" if alternateCode comes first in the array.
                        sqlUpdateString += "," + ESDocumentDataSetRecordField.PRODUCT_ALTERNATE_CODE_FIELDS[i].fieldName + " = ?";
                        updateRecordFields.Add(ESDocumentDataSetRecordField.PRODUCT_ALTERNATE_CODE_FIELDS[i]);
                        break;
                    }
                }
            }
            
            try
            {
                // The {0} slot receives the built field list. When no fields match it is empty,
                // and the update sets only the timestamps and flags.
                sqlUpdateAlternateCodeCommand = new SQLiteCommand(String.Format(updateAlternateCodeSQL, sqlUpdateString), databaseConnection, databaseTransaction);
                sqlUpdateAlternateCodeCommand.Prepare();
                
                sqlCreateAlternateCodeCommand = new SQLiteCommand(createAlternateCodeSQL, databaseConnection, databaseTransaction);
                sqlCreateAlternateCodeCommand.Prepare();
                
                sqlInactivateAlternateCodeCommand = new SQLiteCommand(inactivateAlternateCodeString, databaseConnection, databaseTransaction);
                sqlInactivateAlternateCodeCommand.Prepare();

                sqlSelectAlternateCodeCommand = new SQLiteCommand(selectAlternateCodeSQL, databaseConnection, databaseTransaction);
                sqlSelectAlternateCodeCommand.Prepare();

                sqlSelectNewAlternateCodeCommand = new SQLiteCommand(selectNewRecordSQL, databaseConnection, databaseTransaction);
                sqlSelectNewAlternateCodeCommand.Prepare();
                
                sqlUnUpdateAlternateCodeCommand = new SQLiteCommand(unUpdateAlternateCodeSQL, databaseConnection, databaseTransaction);
                sqlUnUpdateAlternateCodeCommand.Prepare();

                this.sqlSelectNewRecordCommand = new SQLiteCommand(selectNewRecordSQL, databaseConnection, databaseTransaction);
                this.sqlSelectNewRecordCommand.Prepare();

                this.sqlSelectProductCommand = new SQLiteCommand(selectProductSQL, databaseConnection, databaseTransaction);
                this.sqlSelectProductCommand.Prepare();
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to prepare sell unit import into data set database. Error: " + ex.Message, ex);
            }
        }
        /// <summary>
        /// Executes functionality before record processing.
        /// </summary>
        private void preRecordProcessing()
        {
            SQLiteDataReader reader = sqlSelectAlternateCodeCommand.ExecuteReader();
            while (reader.Read())
            {
                // The ID, product key and code columns are checked for null before the row is
                // stored.
                if (!reader.IsDBNull(0) && !reader.IsDBNull(1) && !reader.IsDBNull(2))
                {
                    // Both parts of the key are upper-cased, so "ab1"/"x" and "AB1"/"X" map to the
                    // same row. Rows with a null ID, product key or code are skipped.
                    alternateCodeKeys[new Tuple<string, string>(reader.GetString(1).ToUpper(), reader.GetString(2).ToUpper())] = reader.GetInt32(0);
                }
            }
            reader.Close();

            reader = sqlSelectProductCommand.ExecuteReader();
            while (reader.Read())
            {
                if (!reader.IsDBNull(0) && !reader.IsDBNull(1))
                {
                    // Product keys are upper-cased here so the lookup in processRecords is
                    // case-insensitive.
                    productKeys[reader.GetString(1).ToUpper()] = reader.GetInt32(0);
                }
            }
            reader.Close();

            // Clears isUpdated on every row before any record is written, so after the run only
            // rows touched by this document carry 'Y'. It runs inside the transaction, so a
            // rollback restores the previous flags.
            sqlUnUpdateAlternateCodeCommand.ExecuteNonQuery();
        }
        /// <summary>
        /// Processes the records to update in the data set.
        /// </summary>
        private void processRecords()
        {
            if (esdAlternateCode != null && esdAlternateCode.dataRecords != null)
            {
                int count = 0;
                foreach (ESDRecordAlternateCode esdRecord in esdAlternateCode.dataRecords)
                {
                    count++;
                    // A record is skipped when its product key or code is blank, or when its
                    // product key (compared case-insensitively) has no row in the product table.
                    if (!String.IsNullOrWhiteSpace(esdRecord.keyProductID) && !String.IsNullOrWhiteSpace(esdRecord.alternateCode) &&
                        productKeys.ContainsKey(esdRecord.keyProductID.ToUpper()))
                    {
                        int dataSetProductAlternateCodeID = 0;
                        Tuple<string,string> alternateCodeKey = new Tuple<string, string>(esdRecord.keyProductID.ToUpper(), esdRecord.alternateCode.ToUpper());
                    
                        // On a miss TryGetValue leaves the ID at 0, and the check below reads 0 as
                        // "no existing row, create one".
                        alternateCodeKeys.TryGetValue(alternateCodeKey, out dataSetProductAlternateCodeID);
                        // A product/code pair that appears more than once in the document is
                        // written only once. The first occurrence wins and later ones are ignored.
                        if (!alternateCodeUpdatedKeys.ContainsKey(alternateCodeKey))
                        {
                            if (dataSetProductAlternateCodeID == 0)
                            {
                                sqlCreateAlternateCodeCommand.Parameters.Clear();
                                // The insert sets only the product key, the code and the active
                                // and updated flags. All other columns are filled only by the
                                // update below and only for the configured fields.
                                sqlCreateAlternateCodeCommand.Parameters.AddWithValue("@param1", esdRecord.keyProductID);
                                sqlCreateAlternateCodeCommand.Parameters.AddWithValue("@param2", esdRecord.alternateCode);
                                if (sqlCreateAlternateCodeCommand.ExecuteNonQuery() == 1)
                                {
                                    // last_insert_rowid() is scoped to this connection, so it
                                    // returns the ID of the row just inserted by the command
                                    // above.
                                    dataSetProductAlternateCodeID = Convert.ToInt32(sqlSelectNewAlternateCodeCommand.ExecuteScalar());
                                    alternateCodeKeys.Add(alternateCodeKey, dataSetProductAlternateCodeID);
                                }
                                else
                                {
                                    // A create that does not affect exactly one row stops the
                                    // import. The count value identifies the record position,
                                    // starting from 1.
                                    throw new Exception(String.Format(CONNECTOR_LOG_MESSAGE_ERROR_IMPORT, IMPORT_LABEL, count));
                                }
                            }

                            // The update SQL uses positional "?" placeholders, so values bind in
                            // the order they are added and the parameter names do not matter. The
                            // order follows updateRecordFields, which matches the SET clause built
                            // in prepareDatabaseStatements.
                            int paramNumber = 1;
                            foreach (ESDocumentDataSetRecordField field in updateRecordFields)
                            {
                                try
                                {
                                    switch (field.fieldName)
                                    {
                                    case "keyProductID":
                                        sqlUpdateAlternateCodeCommand.Parameters.AddWithValue("@param" + paramNumber, esdRecord.keyProductID != null ? esdRecord.keyProductID : field.defaultValue);
                                        break;
                                    case "alternateCode":
                                        sqlUpdateAlternateCodeCommand.Parameters.AddWithValue("@param" + paramNumber, esdRecord.alternateCode != null ? esdRecord.alternateCode : field.defaultValue);
                                        break;
                                    case "isUseCode":
                                        sqlUpdateAlternateCodeCommand.Parameters.AddWithValue("@param" + paramNumber, esdRecord.isUseCode != null ? esdRecord.isUseCode : field.defaultValue);
                                        break;
                                    case "isSupplierCode":
                                        sqlUpdateAlternateCodeCommand.Parameters.AddWithValue("@param" + paramNumber, esdRecord.isSupplierCode != null ? esdRecord.isSupplierCode : field.defaultValue);
                                        break;
                                    case "keySupplierAccountID":
                                        sqlUpdateAlternateCodeCommand.Parameters.AddWithValue("@param" + paramNumber, esdRecord.keySupplierAccountID != null ? esdRecord.keySupplierAccountID : field.defaultValue);
                                        break;
                                    case "keyCustomerAccountID":
                                        sqlUpdateAlternateCodeCommand.Parameters.AddWithValue("@param" + paramNumber, esdRecord.keyCustomerAccountID != null ? esdRecord.keyCustomerAccountID : field.defaultValue);
                                        break;
                                    default:
                                        throw new Exception("Unsupported alternate code field.");
                                    }
                                    paramNumber += 1;
                                }
                                catch (Exception ex)
                                {
                                    throw new Exception(String.Format(CONNECTOR_LOG_MESSAGE_ERROR_UPDATE_UNKNOWN_RECORD_FIELD, IMPORT_LABEL, ex.Message, count, field.fieldName));
                                }
                            }

                            // The last parameter is always the row ID for the WHERE clause. With
                            // two configured fields it is the third value added.
                            sqlUpdateAlternateCodeCommand.Parameters.AddWithValue("@param" + paramNumber, dataSetProductAlternateCodeID);
                            if (sqlUpdateAlternateCodeCommand.ExecuteNonQuery() > 0)
                            {
                                // Parameters are cleared only after a successful update. On
                                // failure an exception is thrown and the whole transaction is
                                // rolled back, so leftover parameters are never reused.
                                sqlUpdateAlternateCodeCommand.Parameters.Clear();
                                // Moving the key out of alternateCodeKeys leaves only rows the
                                // document did not mention. postRecordProcessing deactivates
                                // exactly those rows in complete mode.
                                alternateCodeKeys.Remove(alternateCodeKey);
                                alternateCodeUpdatedKeys.Add(alternateCodeKey,dataSetProductAlternateCodeID);
                            }
                            else
                            {
                                // An update that affects no rows stops the import and rolls back
                                // everything written so far.
                                throw new Exception(String.Format(CONNECTOR_LOG_MESSAGE_ERROR_UPDATE_UNKNOWN_RECORD_FIELD, IMPORT_LABEL, count, dataSetProductAlternateCodeID));
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Executes functionality after record processing.
        /// </summary>
        private void postRecordProcessing()
        {
            // Only the exact string "COMPLETE" deactivates rows. In any other mode, unlisted rows
            // keep their active state but still have isUpdated reset to 'N'.
            if (dataTransferMode == "COMPLETE")
            {
                // By this point alternateCodeKeys holds only the rows not written during
                // processRecords, because written keys were removed.
                foreach (int dataSetProductAlternateCodeID in alternateCodeKeys.Values)
                {
                    try
                    {
                        sqlInactivateAlternateCodeCommand.Parameters.Clear();
                        sqlInactivateAlternateCodeCommand.Parameters.AddWithValue("@param1", dataSetProductAlternateCodeID);
                        // Deactivation also clears isUpdated, and a failure here aborts the import
                        // so the transaction is rolled back.
                        sqlInactivateAlternateCodeCommand.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        throw new Exception(string.Format(CONNECTOR_LOG_MESSAGE_ERROR_DEACTIVATE_RECORDS, IMPORT_LABEL, ex.Message), ex);
                    }
                }
            }
        }
    }
}
