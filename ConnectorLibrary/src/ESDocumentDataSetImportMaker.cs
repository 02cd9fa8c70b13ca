/*
 * Synchronises the maker table of a SQLite data set file with the maker records of one document,
 * inside a single transaction that is committed only if every step succeeds. runImport drives a
 * fixed sequence. processConfigs picks which optional columns the update statement writes and
 * prepares all commands. preRecordProcessing loads existing keys and clears every isUpdated flag,
 * processRecords inserts or updates each document record, and postRecordProcessing may deactivate
 * rows the document did not mention. The prepared commands and the two key dictionaries are
 * instance state shared across these steps, so later steps depend on commands built first and keys
 * loaded second; keys are compared upper-cased, so keys differing only in letter case name the
 * same row.
 */
using System;
using System.Data.SQLite;
using System.Collections.Generic;
using EcommerceStandardsDocuments;

namespace ConnectorLibrary
{
    /// <summary>
    /// Inherits connectorESDDataSetID, dataSetDatabasePath, the log message constants and
    /// ESD_CONFIG_DATA_FIELDS from the base class; the field list and key dictionaries are instance
    /// fields filled during runImport.
    /// </summary>
    public class ESDocumentDataSetImportMaker : ESDocumentDataSetImport
    {
        /// <summary>
        /// Source document: its configs choose the update columns and its dataRecords are the rows
        /// to import.
        /// </summary>
        private ESDocumentMaker esdMaker;
        
        /*SQL Connections and statements*/
        private SQLiteCommand sqlUpdateMakerCommand;
        private SQLiteCommand sqlCreateMakerCommand;
        private SQLiteCommand sqlInactivateMakerCommand;
        private SQLiteCommand sqlSelectMakerCommand;
        private SQLiteCommand sqlSelectNewRecordCommand;
        private SQLiteCommand sqlUnUpdateMakerCommand;
        /// <summary>
        /// Rows with an empty key are left out of the lookup, so this import never matches, updates
        /// or deactivates them.
        /// </summary>
        private const string selectMakerSQL = "SELECT dataSetMakerID, keyMakerID FROM maker WHERE keyMakerID!=''";
        /// <summary>
        /// STRFTIME('%s','now') yields Unix seconds, multiplied by 1000 to store milliseconds (5
        /// seconds becomes 5000); the new row starts active and updated, and the single ? takes the
        /// key.
        /// </summary>
        private const string createMakerSQL = "INSERT INTO maker (keyMakerID, createdDateTime, lastModifiedDateTime, isActive, isUpdated) VALUES " +
                             "(?,STRFTIME('%s', 'now') * 1000, STRFTIME('%s', 'now') * 1000, 'Y','Y')";
        /// <summary>
        /// {0} is filled once by prepareDatabaseStatements with the chosen columns, each starting
        /// with a comma, so with none chosen the statement only refreshes the timestamp and flags;
        /// the row ID is always the last ?.
        /// </summary>
        private const string updateMakerSQL = "UPDATE maker SET lastModifiedDateTime=STRFTIME('%s', 'now') * 1000, isActive='Y', isUpdated='Y' " +
                                "{0} WHERE dataSetMakerID = ?";
        /// <summary>
        /// Returns the rowid of the most recent insert on this connection, read straight after each
        /// insert to learn the new dataSetMakerID.
        /// </summary>
        private const string selectNewRecordSQL = "SELECT last_insert_rowid()";

        /*Transfer data mode*/
        private string dataTransferMode = "COMPLETE";

        /// <summary>
        /// Optional columns written by the update statement, in the same order as the ?
        /// placeholders built for them, so values must be bound by iterating this list.
        /// </summary>
        private List<ESDocumentDataSetRecordField> updateMakerRecordFields = new List<ESDocumentDataSetRecordField>();
        private List<ESDocumentDataSetRecordField> updateMakerStockRecordFields = new List<ESDocumentDataSetRecordField>();
        /// <summary>
        /// Upper-cased key to dataSetMakerID for rows not yet handled in this run; after
        /// processRecords only rows missing from the document remain here, and postRecordProcessing
        /// deactivates those.
        /// </summary>
        private Dictionary<string, int> makerKeys = new Dictionary<string, int>();
        /// <summary>
        /// Upper-cased keys already written in this run, used to skip a key that appears again in
        /// the same document.
        /// </summary>
        private Dictionary<string, int> makerUpdatedKeys = new Dictionary<string, int>();

        /// <summary>
        /// Sets isUpdated to N along with isActive, so a deactivated row is not reported as
        /// refreshed.
        /// </summary>
        private const string inactivateMakerString = "UPDATE maker SET IsActive='N', isUpdated='N' WHERE dataSetMakerID = ?";
        /// <summary>
        /// Has no WHERE clause: it resets every row, including rows with empty keys, before any
        /// record is processed.
        /// </summary>
        private const string unUpdateMakerSQL = "UPDATE maker SET isUpdated='N'";

        /// <summary>
        /// Inserted into the formatted log and error messages to name the record type.
        /// </summary>
        public const string IMPORT_LABEL = "Maker";

        /// <summary>
        /// Only stores the inputs; no database work happens until runImport is called.
        /// </summary>
        public ESDocumentDataSetImportMaker(int connectorESDDataSetID, string dataSetDatabasePath, ESDocumentMaker esdMaker, string dataTransferMode)
        {
            this.connectorESDDataSetID = connectorESDDataSetID;
            this.dataSetDatabasePath = dataSetDatabasePath;
            this.esdMaker = esdMaker;
            this.dataTransferMode = dataTransferMode;
        }

        /// <summary>
        /// Returns an error result unless every step and the commit succeed. Any exception inside
        /// the inner try rolls back the transaction, leaving the data set as it was; failures while
        /// opening the connection or beginning the transaction reach the outer catch and are
        /// reported as connection errors instead.
        /// </summary>
        public WebResultHTTPResponse runImport()
        {
            // Set the default result message. This will be overwritten if the process got a success or error.
            WebResultHTTPResponse returnResult = new WebResultHTTPResponse(WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING, "Unable to save the maker data to the data set.");
            try
            {
                MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, string.Format(CONNECTOR_LOG_MESSAGE_ATTEMPT_IMPORT_DATA, IMPORT_LABEL), "DataSet ID: " + connectorESDDataSetID.ToString() + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.DEBUG);
                
                // The path is placed straight into the connection string; no other connection
                // options are set.
                SQLiteConnection databaseConnection = new SQLiteConnection("Data Source=" + dataSetDatabasePath);
                databaseConnection.Open();
                // All prepared commands are bound to this transaction, so every insert, update and
                // deactivation belongs to one unit of work.
                SQLiteTransaction databaseTransaction = databaseConnection.BeginTransaction();
                try
                {
                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_PROCESS_CONFIGS, "DataSet ID: " + connectorESDDataSetID.ToString() + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.DEBUG);
                    // Must run first: it builds every command the later steps execute.
                    processConfigs(databaseConnection, databaseTransaction);

                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_PRE_PROCESS, "DataSet ID: " + connectorESDDataSetID.ToString() + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.DEBUG);
                    // Loads existing keys before records are processed, since processRecords
                    // decides between insert and update from them.
                    preRecordProcessing();
                    
                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_PROCESS, "DataSet ID: " + connectorESDDataSetID.ToString() + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.DEBUG);
                    processRecords();

                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_POST_PROCESS, "DataSet ID: " + connectorESDDataSetID.ToString() + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.DEBUG);
                    postRecordProcessing();

                    // Save all the data to the database
                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_COMMIT_CHANGES, "DataSet ID: " + connectorESDDataSetID.ToString() + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.DEBUG);
                    databaseTransaction.Commit();
                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, string.Format(CONNECTOR_LOG_MESSAGE_IMPORT_SUCCESS, IMPORT_LABEL), "DataSet ID: " + connectorESDDataSetID.ToString() + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.INFO);

                    // Set the success result
                    returnResult.resultStatus = WebResultConstants.RESULT_SUCCESS;
                    returnResult.message = CONNECTOR_LOG_MESSAGE_DATA_PROCESSED;
                }
                catch (Exception ex)
                {
                    // Rollback the transaction
                    databaseTransaction.Rollback();

                    returnResult.message = string.Format(CONNECTOR_LOG_MESSAGE_ERROR_IMPORT, IMPORT_LABEL) + " Error: " + ex.Message + " DataSet ID: " + connectorESDDataSetID.ToString() + " DataSet File Path: " + dataSetDatabasePath;
                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, string.Format(CONNECTOR_LOG_MESSAGE_ERROR_IMPORT, IMPORT_LABEL), "Error: " + ex.Message + " DataSet ID: " + connectorESDDataSetID.ToString() + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.ERROR);
                }
                finally
                {
                    // Runs on both success and failure, after the commit or rollback.
                    databaseConnection.Close();
                }
            }
            catch (Exception ex)
            {
                returnResult.message = string.Format(CONNECTOR_LOG_MESSAGE_ERROR_CONNECTION, IMPORT_LABEL) + " Error: " + ex.Message + " DataSet ID: " + connectorESDDataSetID.ToString() + " DataSet File Path: " + dataSetDatabasePath;
                MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, string.Format(CONNECTOR_LOG_MESSAGE_ERROR_CONNECTION, IMPORT_LABEL), "Error: " + ex.Message + " DataSet ID: " + connectorESDDataSetID.ToString() + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.ERROR);
            }

            // Return the response
            return returnResult;
        }
        
        /// <summary>
        /// Reads the comma-separated field list stored under ESD_CONFIG_DATA_FIELDS; a missing key
        /// or a null value both become an empty string, which Split turns into one empty entry.
        /// Names are not trimmed, so in "name, makerCode" the second entry keeps a leading space
        /// and matches no field.
        /// </summary>
        private void processConfigs(SQLiteConnection databaseConnection, SQLiteTransaction databaseTransaction)
        {
            if (esdMaker.configs != null)
            {
                string makerDataFieldsString = "";
                string makerStockDataFieldsString = "";

                if (esdMaker.configs.ContainsKey(ESD_CONFIG_DATA_FIELDS))
                {
                    makerDataFieldsString = esdMaker.configs[ESD_CONFIG_DATA_FIELDS];
                    if (makerDataFieldsString == null)
                    {
                        makerDataFieldsString = "";
                    }
                }

                prepareDatabaseStatements(databaseConnection, databaseTransaction,  makerDataFieldsString.Split(','), makerStockDataFieldsString.Split(','));
            }
            else
            {
                // With no configs no optional columns are chosen, so each update only touches the
                // timestamp and flags.
                prepareDatabaseStatements(databaseConnection, databaseTransaction, new string[0], new string[0]);
            }
        }

        /// <summary>
        /// Builds the SET clause from MAKER_FIELDS in that array's order, not the config order,
        /// keeping only names that match exactly, case included; the break stops at the first
        /// match, so a name repeated in the config adds its column once. For a config of "name" the
        /// update becomes "... isUpdated='Y' ,name = ? WHERE dataSetMakerID = ?". Every command is
        /// then created on the open connection and transaction, and a failure is rethrown with the
        /// original as inner exception.
        /// </summary>
        private void prepareDatabaseStatements(SQLiteConnection databaseConnection, SQLiteTransaction databaseTransaction, string[] makerDataFieldNames, string[] makerStockDataFieldNames)
        {
            // Prepare the record update statements
            string updateSQLMakerString = "";
            // Loop through all the available maker fields and make a list of the ones in the config list.
            for (int i = 0; i < ESDocumentDataSetRecordField.MAKER_FIELDS.Length; i++)
            {
                for (int s = 0; s < makerDataFieldNames.Length; s++)
                {
                    if (ESDocumentDataSetRecordField.MAKER_FIELDS[i].fieldName == makerDataFieldNames[s])
                    {
                        updateSQLMakerString += "," + ESDocumentDataSetRecordField.MAKER_FIELDS[i].fieldName + " = ?";
                        updateMakerRecordFields.Add(ESDocumentDataSetRecordField.MAKER_FIELDS[i]);
                        break;
                    }
                }
            }

            try
            {
                // Prepare all the sql statements (so they are faster) for record saving.| 
                // UPDATE maker SET lastModifiedDateTime=STRFTIME('%s', 'now') * 1000, isActive='Y', isUpdated='Y' ,makerCode = ?, makerSearchCode = ?, ... WHERE dataSetMakerID = ?
                sqlUpdateMakerCommand = new SQLiteCommand(string.Format(updateMakerSQL, updateSQLMakerString), databaseConnection, databaseTransaction);
                sqlUpdateMakerCommand.Prepare();


                // INSERT INTO maker (keyMakerID, createdDateTime, lastModifiedDateTime, isActive, isUpdated) VALUES (?,STRFTIME('%s', 'now') * 1000, STRFTIME('%s', 'now') * 1000, 'Y','Y')
                sqlCreateMakerCommand = new SQLiteCommand(createMakerSQL, databaseConnection, databaseTransaction);
                sqlCreateMakerCommand.Prepare();

                // UPDATE maker SET IsActive='N', isUpdated='N' WHERE dataSetMakerID = ?
                sqlInactivateMakerCommand = new SQLiteCommand(inactivateMakerString, databaseConnection, databaseTransaction);
                sqlInactivateMakerCommand.Prepare();

                // SELECT dataSetMakerID, keyMakerID FROM maker WHERE keyMakerID!=''
                sqlSelectMakerCommand = new SQLiteCommand(selectMakerSQL, databaseConnection, databaseTransaction);
                sqlSelectMakerCommand.Prepare();

                // SELECT last_insert_rowid()
                sqlSelectNewRecordCommand = new SQLiteCommand(selectNewRecordSQL, databaseConnection, databaseTransaction);
                sqlSelectNewRecordCommand.Prepare();
                
                // UPDATE maker SET isUpdated='N'
                sqlUnUpdateMakerCommand = new SQLiteCommand(unUpdateMakerSQL, databaseConnection, databaseTransaction);
                sqlUnUpdateMakerCommand.Prepare();
            }
            catch (Exception ex)
            {
                // Send the error back up the stack.
                throw new Exception("Unable to prepare sell unit import into data set database. Error: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Fills makerKeys from every row with a non-empty key, upper-casing each key, so if two
        /// rows differ only in case the one read later wins. The reader must be closed before the
        /// reset runs on the same connection; after the reset each row has isUpdated='N' until
        /// processRecords touches it.
        /// </summary>
        private void preRecordProcessing()
        {
            // Read all the existing records.
            SQLiteDataReader mysqlDataReader = sqlSelectMakerCommand.ExecuteReader();
            while (mysqlDataReader.Read())
            {
                // Rows with a null ID or key are skipped because GetString and GetInt32 cannot
                // read a null value.
                if (!mysqlDataReader.IsDBNull(0) && !mysqlDataReader.IsDBNull(1))
                {
                    makerKeys[mysqlDataReader.GetString(1).ToUpper()] = mysqlDataReader.GetInt32(0);
                }
            }
            // Close the reader so no other process will fail.
            mysqlDataReader.Close();

            // Mark them all as not updated.
            sqlUnUpdateMakerCommand.ExecuteNonQuery();
        }

        /// <summary>
        /// For each record with a key, finds its row by upper-cased key, inserts one if absent,
        /// then binds the configured field values plus the row ID and runs the update; a handled
        /// key moves from makerKeys to makerUpdatedKeys. Any failure throws, which makes runImport
        /// roll back everything. Example: the table holds "ABC" as row 7 and the document has "abc"
        /// then "Abc"; the first updates row 7 and moves the key, the second is found in
        /// makerUpdatedKeys and skipped.
        /// </summary>
        private void processRecords()
        {
            if (esdMaker != null && esdMaker.dataRecords != null)
            {
                // One-based position of the record in the document, reported in error messages;
                // skipped records are still counted.
                int recordCounter = 0;
                foreach (ESDRecordMaker record in esdMaker.dataRecords)
                {
                    recordCounter += 1;

                    if (string.IsNullOrWhiteSpace(record.keyMakerID))
                    {
                        // Skip this record since we can't update a record with no key. This should not occur
                        continue;
                    }

                    // Look for a record based on the key.
                    int dataSetMakerID = 0;
                    // TryGetValue leaves 0 when the key is absent, so a value of 0 is treated as
                    // no existing row.
                    makerKeys.TryGetValue(record.keyMakerID.ToUpper(), out dataSetMakerID);
                    if (makerUpdatedKeys.ContainsKey(record.keyMakerID.ToUpper()))
                    {
                        // This should never happen since the records have been verified to be unique before this point.
                        // Skip this record since we can't insert the same record twice a subsequent update would result in
                        // deactivating the record assuming the record was not fully updated. A subsequent run will fix the error.
                        continue;
                    }

                    if (dataSetMakerID == 0)
                    {
                        // No record was found, create a new one and add it to the list.

                        // INSERT INTO maker (keyMakerID, createdDateTime, lastModifiedDateTime, isActive, isUpdated) VALUES (?,STRFTIME('%s', 'now') * 1000, STRFTIME('%s', 'now') * 1000, 'Y','Y')
                        sqlCreateMakerCommand.Parameters.Clear();
                        // The key is stored as given, not upper-cased, so the row keeps its
                        // original case while lookups ignore case.
                        sqlCreateMakerCommand.Parameters.AddWithValue("@param1", record.keyMakerID);

                        // Insert a new record and get the rowid
                        if (sqlCreateMakerCommand.ExecuteNonQuery() == 1) // Make sure the row was inserted
                        {
                            // ExecuteScalar returns the rowid as a 64-bit value; Convert.ToInt32
                            // narrows it to the int used in the dictionaries and throws if it does
                            // not fit.
                            dataSetMakerID = Convert.ToInt32(sqlSelectNewRecordCommand.ExecuteScalar());
                            // Add cannot collide here because the lookup just failed for this key;
                            // the entry is removed again once the update below succeeds.
                            makerKeys.Add(record.keyMakerID.ToUpper(), dataSetMakerID);
                        }
                        else
                        {
                            throw new Exception(string.Format(CONNECTOR_LOG_MESSAGE_ERROR_IMPORT, IMPORT_LABEL, recordCounter));
                        }
                    }

                    // The ? placeholders carry no names, so values are matched to them by the
                    // order they are added, which follows updateMakerRecordFields and then ends
                    // with the row ID.
                    int parameterNumber = 1;
                    foreach (ESDocumentDataSetRecordField recordField in updateMakerRecordFields)
                    {
                        try
                        {
                            // A name from MAKER_FIELDS with no case here reaches default, and the
                            // rethrow below aborts the whole import.
                            switch (recordField.fieldName)
                            {
                                case "keyMakerID":
                                    // String fields fall back to the field's defaultValue only
                                    // when null; an empty string is written as is.
                                    sqlUpdateMakerCommand.Parameters.AddWithValue("@param" + parameterNumber.ToString(), (record.keyMakerID != null ? record.keyMakerID : recordField.defaultValue));
                                    break;
                                case "makerCode":
                                    sqlUpdateMakerCommand.Parameters.AddWithValue("@param" + parameterNumber.ToString(), (record.makerCode != null ? record.makerCode : recordField.defaultValue));
                                    break;
                                case "makerSearchCode":
                                    sqlUpdateMakerCommand.Parameters.AddWithValue("@param" + parameterNumber.ToString(), (record.makerSearchCode != null ? record.makerSearchCode : recordField.defaultValue));
                                    break;
                                case "name":
                                    sqlUpdateMakerCommand.Parameters.AddWithValue("@param" + parameterNumber.ToString(), (record.name != null ? record.name : recordField.defaultValue));
                                    break;
                                case "groupClass":
                                    sqlUpdateMakerCommand.Parameters.AddWithValue("@param" + parameterNumber.ToString(), (record.groupClass != null ? record.groupClass : recordField.defaultValue));
                                    break;
                                case "ordering":
                                    // ordering and establishedDate are bound directly with no
                                    // defaultValue fallback.
                                    sqlUpdateMakerCommand.Parameters.AddWithValue("@param" + parameterNumber.ToString(), record.ordering);
                                    break;
                                case "orgName":
                                    sqlUpdateMakerCommand.Parameters.AddWithValue("@param" + parameterNumber.ToString(), (record.orgName != null ? record.orgName : recordField.defaultValue));
                                    break;
                                case "authorityNumbers":
                                    // Only the first element of each authority array is stored; a
                                    // null or empty array uses defaultValue, except
                                    // authorityNumberTypes, which uses 0.
                                    sqlUpdateMakerCommand.Parameters.AddWithValue("@param" + parameterNumber.ToString(), (record.authorityNumbers != null && record.authorityNumbers.Length >= 1 ? record.authorityNumbers[0] : recordField.defaultValue));
                                    break;
                                case "authorityNumberLabels":
                                    sqlUpdateMakerCommand.Parameters.AddWithValue("@param" + parameterNumber.ToString(), (record.authorityNumberLabels != null && record.authorityNumberLabels.Length >= 1 ? record.authorityNumberLabels[0] : recordField.defaultValue));
                                    break;
                                case "authorityNumberTypes":
                                    sqlUpdateMakerCommand.Parameters.AddWithValue("@param" + parameterNumber.ToString(), (record.authorityNumberTypes != null && record.authorityNumberTypes.Length >= 1 ? record.authorityNumberTypes[0] : 0));
                                    break;
                                case "establishedDate":
                                    sqlUpdateMakerCommand.Parameters.AddWithValue("@param" + parameterNumber.ToString(), record.establishedDate);
                                    break;
                                default:
                                    throw new Exception("Unsupported maker field.");
                            }
                            parameterNumber += 1;
                        }
                        catch (Exception ex)
                        {
                            // Wraps any binding error with the record position and field name; the
                            // original exception is not attached as inner exception.
                            throw new Exception(string.Format(CONNECTOR_LOG_MESSAGE_ERROR_UPDATE_UNKNOWN_RECORD_FIELD, IMPORT_LABEL, ex.Message, recordCounter, recordField.fieldName));
                        }
                    }

                    // Add the last parameter for the record ID. This part of the update statement always exists.
                    sqlUpdateMakerCommand.Parameters.AddWithValue("@param" + parameterNumber.ToString(), dataSetMakerID);

                    // Update the record
                    if (sqlUpdateMakerCommand.ExecuteNonQuery() > 0) // Make sure the row was updated
                    {
                        // Clear the parameters. There are new parameters for the update portion of the statement. Everything 
                        // except the update fields are the same.
                        sqlUpdateMakerCommand.Parameters.Clear();
                        // Removing the key keeps makerKeys as the set of rows still unmatched,
                        // which is exactly what postRecordProcessing deactivates.
                        makerKeys.Remove(record.keyMakerID.ToUpper());
                        makerUpdatedKeys.Add(record.keyMakerID.ToUpper(), dataSetMakerID);
                    }
                    else
                    {
                        // An update that changes no row aborts the import rather than leaving the
                        // record half written.
                        throw new Exception(string.Format(CONNECTOR_LOG_MESSAGE_ERROR_UPDATE_UNKNOWN_RECORD_FIELD, IMPORT_LABEL, recordCounter, dataSetMakerID));
                    }

                }
            }
        }

        /// <summary>
        /// In COMPLETE mode each row left in makerKeys, one that existed before the run and whose
        /// key the document lacked, is marked inactive; in any other mode those rows stay active
        /// but keep the isUpdated='N' set by preRecordProcessing. Rows inserted in this run are
        /// removed from makerKeys by their successful update.
        /// </summary>
        private void postRecordProcessing()
        {
            // If the data transfer mode is complete then inactive any records that were not found in the update.
            if (dataTransferMode == "COMPLETE")
            {
                try
                {
                    // Loop through all the remaining items and update them to inactive
                    foreach (int dataSetMakerID in makerKeys.Values)
                    {
                        // Cleared on each pass so only the current row ID is bound to the single
                        // ?.
                        sqlInactivateMakerCommand.Parameters.Clear();
                        sqlInactivateMakerCommand.Parameters.AddWithValue("@param1", dataSetMakerID);
                        sqlInactivateMakerCommand.ExecuteNonQuery();
                    }
                }
                catch (Exception ex)
                {
                    // Send the error back up the stack.
                    throw new Exception(string.Format(CONNECTOR_LOG_MESSAGE_ERROR_DEACTIVATE_RECORDS, IMPORT_LABEL, ex.Message), ex);
                }
            }
        }
    }
}
