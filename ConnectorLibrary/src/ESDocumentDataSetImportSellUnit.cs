/*
 * Imports sell unit records from an ESDocumentSellUnit into the sell_unit table of a SQLite data
 * set database, all inside one transaction. runImport opens the connection, then calls
 * processConfigs, which picks the update columns and prepares every command. preRecordProcessing
 * then loads existing keys and clears every isUpdated flag. processRecords inserts missing keys
 * and updates each row, and postRecordProcessing inactivates rows the document did not mention
 * when the mode is "COMPLETE". The steps share the prepared commands and the two key dictionaries,
 * so they must run in this order, and any failure rolls the whole import back.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Data.SQLite;
using EcommerceStandardsDocuments;

namespace ConnectorLibrary
{
    /// <summary>
    /// One instance serves one import run, because its key dictionaries and update field list are
    /// filled during the run and never reset.
    /// </summary>
    internal class ESDocumentDataSetImportSellUnit : ESDocumentDataSetImport
    {
        private ESDocumentSellUnit esdSellUnit;
        private SQLiteCommand sqlUpdateSellUnitCommand;
        private SQLiteCommand sqlCreateSellUnitCommand;
        private SQLiteCommand sqlUnUpdateSellUnitCommand;
        private SQLiteCommand sqlInactivateSellUnitCommand;
        private SQLiteCommand sqlSelectSellUnitCommand;
        private SQLiteCommand sqlSelectNewSellUnitCommand;
        /// <summary>
        /// Holds the chosen fields in the same order as their placeholders in the update statement;
        /// processRecords binds parameters by walking this list.
        /// </summary>
        private List<ESDocumentDataSetRecordField> updateRecordFields = new List<ESDocumentDataSetRecordField>();
        /// <summary>
        /// The constructor always overwrites this; only the exact string "COMPLETE" turns on
        /// inactivation of rows that are not in the document.
        /// </summary>
        private string dataTransferMode = "COMPLETE";

        /// <summary>
        /// Maps an upper-cased key to its row id. Entries are removed as rows are updated, so after
        /// processRecords it holds only rows the document did not touch.
        /// </summary>
        private Dictionary<string, int> sellUnitKeys = new Dictionary<string, int>();
        /// <summary>
        /// Keys already written during this run; a later record with the same key in any letter
        /// case is skipped.
        /// </summary>
        private Dictionary<string, int> sellUnitUpdatedKeys = new Dictionary<string, int>();

        public const string IMPORT_LABEL = "Sell Unit";

        /// <summary>
        /// Rows with empty keys are never loaded, so they can't be matched or inactivated.
        /// </summary>
        private const string selectSellUnitSQL = "SELECT dataSetSellUnitID, keySellUnitID FROM sell_unit WHERE keySellUnitID!=''";
        /// <summary>
        /// Timestamps are epoch seconds times 1000, giving whole-second values in milliseconds; the
        /// single placeholder takes the key.
        /// </summary>
        private const string createSellUnitSQL = "INSERT INTO sell_unit (keySellUnitID, createdDateTime, lastModifiedDateTime, isActive, isUpdated) VALUES (?,STRFTIME('%s', 'now') * 1000, STRFTIME('%s', 'now') * 1000, 'Y','Y')";
        /// <summary>
        /// The {0} slot receives the chosen column assignments, and the final placeholder always
        /// binds the row id.
        /// </summary>
        private const string updateSellUnitSQL = "UPDATE sell_unit SET lastModifiedDateTime=STRFTIME('%s', 'now') * 1000, isActive='Y', isUpdated='Y' {0} WHERE dataSetSellUnitID = ?";
        /// <summary>
        /// Returns the rowid of the last insert on this connection, so it must run right after the
        /// create command.
        /// </summary>
        private const string selectNewSellUnitSQL = "SELECT last_insert_rowid()";
        /// <summary>
        /// Has no WHERE clause, so it resets the flag on every row in the table.
        /// </summary>
        private const string unUpdateSellUnitSQL = "UPDATE sell_unit SET isUpdated='N'";
        private const string inactivateSellUnitString = "UPDATE sell_unit SET IsActive='N', isUpdated='N' WHERE dataSetSellUnitID = ?";

        /// <summary>
        /// Only stores arguments; no database work happens until runImport.
        /// </summary>
        public ESDocumentDataSetImportSellUnit(int connectorESDDataSetID, string dataSetDatabasePath, ESDocumentSellUnit esdSellUnit, string dataTransferMode)
        {
            this.connectorESDDataSetID = connectorESDDataSetID;
            this.dataSetDatabasePath = dataSetDatabasePath;
            this.esdSellUnit = esdSellUnit;
            this.dataTransferMode = dataTransferMode;
        }

        public WebResultHTTPResponse runImport()
        {
            // Starts as an error response and only becomes a success after the commit has gone
            // through.
            WebResultHTTPResponse webResponse = new WebResultHTTPResponse(WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING, string.Format(CONNECTOR_LOG_MESSAGE_ERROR_SAVE_DATA, IMPORT_LABEL));

            try
            {
                MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, string.Format(CONNECTOR_LOG_MESSAGE_ATTEMPT_IMPORT_DATA, IMPORT_LABEL), "DataSet ID: " + connectorESDDataSetID + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.DEBUG);

                using (SQLiteConnection databaseConnection = new SQLiteConnection("Data Source=" + dataSetDatabasePath))
                {
                    databaseConnection.Open();
                    // Every prepared command is bound to this transaction, so all inserts, updates
                    // and flag resets commit or roll back together.
                    SQLiteTransaction databaseTransaction = databaseConnection.BeginTransaction();

                    try
                    {
                        // config
                        MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_PROCESS_CONFIGS, "DataSet ID: " + connectorESDDataSetID + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.DEBUG);
                        processConfigs(databaseConnection, databaseTransaction);

                        // process and insert/update records
                        MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_PRE_PROCESS, "DataSet ID: " + connectorESDDataSetID + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.DEBUG);
                        preRecordProcessing();

                        MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_PROCESS, "DataSet ID: " + connectorESDDataSetID + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.DEBUG);
                        processRecords();

                        MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_POST_PROCESS, "DataSet ID: " + connectorESDDataSetID + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.DEBUG);
                        postRecordProcessing();

                        MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_COMMIT_CHANGES, "DataSet ID: " + connectorESDDataSetID + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.DEBUG);
                        // Commit is reached only if every earlier step finished without throwing.
                        databaseTransaction.Commit();

                        MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, string.Format(CONNECTOR_LOG_MESSAGE_IMPORT_SUCCESS, IMPORT_LABEL), "DataSet ID: " + connectorESDDataSetID + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.INFO);

                        webResponse.resultStatus = WebResultConstants.RESULT_SUCCESS;
                        webResponse.message = CONNECTOR_LOG_MESSAGE_DATA_PROCESSED;
                    }
                    catch (Exception ex)
                    {
                        // Discards all inserts, updates, flag resets and inactivations from this
                        // run, leaving the database as it was before.
                        databaseTransaction.Rollback();

                        webResponse.message = string.Format(CONNECTOR_LOG_MESSAGE_ERROR_IMPORT, IMPORT_LABEL) + " Error: " + ex.Message + " DataSet ID: " + connectorESDDataSetID + " DataSet File Path: " + dataSetDatabasePath;

                        MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, string.Format(CONNECTOR_LOG_MESSAGE_ERROR_IMPORT, IMPORT_LABEL), "Error: " + ex.Message + " DataSet ID: " + connectorESDDataSetID + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.ERROR);
                    }
                    finally
                    {
                        databaseConnection.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches failures to open the connection or begin the transaction, and anything
                // thrown while rolling back.
                webResponse.message = string.Format(CONNECTOR_LOG_MESSAGE_ERROR_CONNECTION, IMPORT_LABEL) + " Error: " + ex.Message + " DataSet ID: " + connectorESDDataSetID + " DataSet File Path: " + dataSetDatabasePath;

                MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, string.Format(CONNECTOR_LOG_MESSAGE_ERROR_CONNECTION, IMPORT_LABEL), "Error: " + ex.Message + " DataSet ID: " + connectorESDDataSetID + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.ERROR);
            }

            return webResponse;
        }

        private void processConfigs(SQLiteConnection databaseConnection, SQLiteTransaction databaseTransaction)
        {
            // The data-fields config's comma-separated names decide which columns the update
            // writes; without it the statements are prepared with none.
            if(esdSellUnit.configs != null && esdSellUnit.configs.ContainsKey(ESD_CONFIG_DATA_FIELDS))
            {
                // A value such as "sellUnitCode,sellUnitLabel" is split on commas with no
                // trimming, so a name with a surrounding space matches no field.
                string tempConfig = esdSellUnit.configs[ESD_CONFIG_DATA_FIELDS];

                if(tempConfig != null)
                {
                    prepareDatabaseStatements(databaseConnection, databaseTransaction, tempConfig.Split(','));
                    return;
                }
            }
            // With no fields, updates only touch the timestamp and flags, though rows are still
            // created and inactivated.
            prepareDatabaseStatements(databaseConnection, databaseTransaction, new string[0]);
        }

        /// <summary>
        /// Builds the column list in the order of SELL_UNIT_FIELDS, not the order of the config.
        /// Names are compared exactly and case-sensitively.
        /// </summary>
        private void prepareDatabaseStatements(SQLiteConnection databaseConnection, SQLiteTransaction databaseTransaction, string[] dataFieldNames)
        {
            string sqlUpdateFieldNames = "";

            // add sell unit specific fields
            for(int i = 0; i < ESDocumentDataSetRecordField.SELL_UNIT_FIELDS.Length; i++)
            {
                for(int j = 0; j < dataFieldNames.Length; j++)
                {
                    if (ESDocumentDataSetRecordField.SELL_UNIT_FIELDS[i].fieldName == dataFieldNames[j])
                    {
                        sqlUpdateFieldNames += "," + ESDocumentDataSetRecordField.SELL_UNIT_FIELDS[i].fieldName + " = ?";
                        updateRecordFields.Add(ESDocumentDataSetRecordField.SELL_UNIT_FIELDS[i]);
                        // Breaking after the first match means a name repeated in the config adds
                        // its column only once.
                        break;
                    }
                }
            }

            try
            {
                // For example, with sellUnitCode and sellUnitLabel chosen, the statement becomes
                // "... isUpdated='Y' ,sellUnitCode = ?,sellUnitLabel = ? WHERE dataSetSellUnitID =
                // ?", which has three parameters.
                sqlUpdateSellUnitCommand = new SQLiteCommand(string.Format(updateSellUnitSQL, sqlUpdateFieldNames), databaseConnection, databaseTransaction);
                sqlUpdateSellUnitCommand.Prepare();

                sqlCreateSellUnitCommand = new SQLiteCommand(createSellUnitSQL, databaseConnection, databaseTransaction);
                sqlCreateSellUnitCommand.Prepare();

                sqlInactivateSellUnitCommand = new SQLiteCommand(inactivateSellUnitString, databaseConnection, databaseTransaction);
                sqlInactivateSellUnitCommand.Prepare();

                sqlSelectSellUnitCommand = new SQLiteCommand(selectSellUnitSQL, databaseConnection, databaseTransaction);
                sqlSelectSellUnitCommand.Prepare();

                sqlSelectNewSellUnitCommand = new SQLiteCommand(selectNewSellUnitSQL, databaseConnection, databaseTransaction);
                sqlSelectNewSellUnitCommand.Prepare();

                sqlUnUpdateSellUnitCommand = new SQLiteCommand(unUpdateSellUnitSQL, databaseConnection, databaseTransaction);
                sqlUnUpdateSellUnitCommand.Prepare();
            }
            catch (Exception ex)
            {
                // Wraps the error so runImport's catch rolls back and reports it.
                throw new Exception("Unable to prepare sell unit import into data set database. Error: " + ex.Message, ex);
            }
        }

        private void preRecordProcessing()
        {
            // Relies on prepareDatabaseStatements having created this command first.
            SQLiteDataReader sqlReader = sqlSelectSellUnitCommand.ExecuteReader();

            while (sqlReader.Read())
            {
                if (!sqlReader.IsDBNull(0) && !sqlReader.IsDBNull(1))
                {
                    // Upper-casing makes key matching case-insensitive; if two rows differ only in
                    // case, the last one read wins.
                    sellUnitKeys[sqlReader.GetString(1).ToUpper()] = sqlReader.GetInt32(0);
                }
            }

            sqlReader.Close();
            // Runs after the reader is closed; rows updated later in the run set isUpdated back to
            // 'Y', so rows left at 'N' are the ones not imported.
            sqlUnUpdateSellUnitCommand.ExecuteNonQuery();
        }

        private void processRecords()
        {
            if (esdSellUnit != null && esdSellUnit.dataRecords != null)
            {
                // Counts every record from 1, skipped ones included, so error messages point at
                // the record's position in the document.
                int importRecordID = 0;

                foreach (ESDRecordSellUnit esdrSellUnit in esdSellUnit.dataRecords)
                {
                    importRecordID++;

                    // Records with a null or blank key are ignored entirely.
                    if (string.IsNullOrWhiteSpace(esdrSellUnit.keySellUnitID))
                    {
                        continue;
                    }

                    int importSellUnitID = 0;

                    // TryGetValue leaves the id at 0 when the key is unknown, and 0 is taken to
                    // mean the row must be created.
                    sellUnitKeys.TryGetValue(esdrSellUnit.keySellUnitID.ToUpper(), out importSellUnitID);

                    // Only the first record for a key is imported; later duplicates are dropped
                    // without error.
                    if (sellUnitUpdatedKeys.ContainsKey(esdrSellUnit.keySellUnitID.ToUpper()))
                    {
                        continue;
                    }

                    if (importSellUnitID == 0)
                    {
                        sqlCreateSellUnitCommand.Parameters.Clear();
                        sqlCreateSellUnitCommand.Parameters.AddWithValue("@param1", esdrSellUnit.keySellUnitID);

                        if (sqlCreateSellUnitCommand.ExecuteNonQuery() == 1)
                        {
                            // The new id is added to sellUnitKeys so the update below fills in its
                            // columns; it is removed again once the update succeeds.
                            importSellUnitID = Convert.ToInt32(sqlSelectNewSellUnitCommand.ExecuteScalar());
                            sellUnitKeys.Add(esdrSellUnit.keySellUnitID.ToUpper(), importSellUnitID);
                        }
                        else
                        {
                            throw new Exception(string.Format(CONNECTOR_LOG_MESSAGE_ERROR_IMPORT, IMPORT_LABEL, importRecordID));
                        }
                    }

                    // Parameter numbers start at 1 and rise with each field, matching the
                    // positional placeholders built in prepareDatabaseStatements.
                    int dataFieldID = 1;

                    foreach (ESDocumentDataSetRecordField dataField in updateRecordFields)
                    {
                        try
                        {
                            switch (dataField.fieldName)
                            {
                                case "keySellUnitID":
                                    // Each nullable value falls back to the field's default when
                                    // the record leaves it null.
                                    sqlUpdateSellUnitCommand.Parameters.AddWithValue("@param" + dataFieldID, (esdrSellUnit.keySellUnitID != null ? esdrSellUnit.keySellUnitID : dataField.defaultValue));
                                    break;
                                case "sellUnitCode":
                                    sqlUpdateSellUnitCommand.Parameters.AddWithValue("@param" + dataFieldID, (esdrSellUnit.sellUnitCode != null ? esdrSellUnit.sellUnitCode : dataField.defaultValue));
                                    break;
                                case "sellUnitLabel":
                                    sqlUpdateSellUnitCommand.Parameters.AddWithValue("@param" + dataFieldID, (esdrSellUnit.sellUnitLabel != null ? esdrSellUnit.sellUnitLabel : dataField.defaultValue));
                                    break;
                                case "isBaseUnit":
                                    sqlUpdateSellUnitCommand.Parameters.AddWithValue("@param" + dataFieldID, (esdrSellUnit.isBaseUnit != null ? esdrSellUnit.isBaseUnit : dataField.defaultValue));
                                    break;
                                case "baseQuantity":
                                    // Quantity fields are bound as they stand, with no default
                                    // fallback.
                                    sqlUpdateSellUnitCommand.Parameters.AddWithValue("@param" + dataFieldID, esdrSellUnit.baseQuantity);
                                    break;
                                case "parentQuantity":
                                    sqlUpdateSellUnitCommand.Parameters.AddWithValue("@param" + dataFieldID, esdrSellUnit.parentQuantity);
                                    break;
                                case "isPricedOffBaseUnit":
                                    sqlUpdateSellUnitCommand.Parameters.AddWithValue("@param" + dataFieldID, (esdrSellUnit.isPricedOffBaseUnit != null ? esdrSellUnit.isPricedOffBaseUnit : dataField.defaultValue));
                                    break;
                                case "keySellUnitParentID":
                                    sqlUpdateSellUnitCommand.Parameters.AddWithValue("@param" + dataFieldID, (esdrSellUnit.keySellUnitParentID != null ? esdrSellUnit.keySellUnitParentID : dataField.defaultValue));
                                    break;
                                default:
                                    // Thrown for a field name with no case here; the catch below
                                    // rewraps it with the record number and field name.
                                    throw new Exception("Unsupported sell unit field.");
                            }

                            dataFieldID++;
                        }
                        catch (Exception ex)
                        {
                            throw new Exception(string.Format(CONNECTOR_LOG_MESSAGE_ERROR_UPDATE_UNKNOWN_RECORD_FIELD, IMPORT_LABEL, ex.Message, importRecordID, dataField.fieldName));
                        }
                    }

                    // The last parameter fills the WHERE placeholder; for the three-parameter
                    // example this is @param3.
                    sqlUpdateSellUnitCommand.Parameters.AddWithValue("@param" + dataFieldID, importSellUnitID);

                    // Parameters are cleared only after a successful update; on failure the
                    // exception aborts the whole import anyway.
                    if (sqlUpdateSellUnitCommand.ExecuteNonQuery() > 0)
                    {
                        sqlUpdateSellUnitCommand.Parameters.Clear();

                        // Moving the key out of sellUnitKeys is what spares this row from
                        // inactivation in postRecordProcessing.
                        sellUnitKeys.Remove(esdrSellUnit.keySellUnitID.ToUpper());
                        sellUnitUpdatedKeys.Add(esdrSellUnit.keySellUnitID.ToUpper(), importSellUnitID);
                    }
                    else
                    {
                        throw new Exception(string.Format(CONNECTOR_LOG_MESSAGE_ERROR_UPDATE_UNKNOWN_RECORD_FIELD, IMPORT_LABEL, importRecordID, importSellUnitID));
                    }
                }
            }
        }

        private void postRecordProcessing()
        {
            // In any other mode unmatched rows stay active, though their isUpdated flag was
            // already set to 'N'.
            if (dataTransferMode == "COMPLETE")
            {
                try
                {
                    // For example, if the table holds A (1), B (2) and C (3) and the document
                    // lists "a" and "C", only B → 2 remains here, so only row 2 is inactivated.
                    foreach (int importSellUnitID in sellUnitKeys.Values)
                    {
                        sqlInactivateSellUnitCommand.Parameters.Clear();
                        sqlInactivateSellUnitCommand.Parameters.AddWithValue("@param1", importSellUnitID);
                        sqlInactivateSellUnitCommand.ExecuteNonQuery();
                    }
                }
                catch (Exception ex)
                {
                    // Rethrown with the original as inner exception; runImport's catch then rolls
                    // back the whole transaction.
                    throw new Exception(string.Format(CONNECTOR_LOG_MESSAGE_ERROR_DEACTIVATE_RECORDS, IMPORT_LABEL, ex.Message), ex);
                }
            }
        }
    }
}
