/*
 * Imports attachment records from an ESDocumentAttachment into the product_attachment table of a
 * SQLite data set file, all inside one transaction that is committed only if every step succeeds
 * and rolled back otherwise. runImport opens the connection, then calls processConfigs to prepare
 * the statements, preRecordProcessing to load existing keys and clear every row's isUpdated flag,
 * processRecords to create missing rows and update each key once, and postRecordProcessing to
 * inactivate rows no record matched. attachmentKeys and attachmentUpdatedKeys are shared between
 * these steps: each processed key moves from the first to the second, so whatever is left in
 * attachmentKeys at the end is the set of untouched rows. Keys are compared upper-cased, so
 * matching ignores case.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.SQLite;
using EcommerceStandardsDocuments;

namespace ConnectorLibrary
{
    class ESDocumentDataSetImportAttachment : ESDocumentDataSetImport
    {
        //Members
        private ESDocumentAttachment esdAttachment;
        /// <summary>
        /// Filled by prepareDatabaseStatements in PRODUCT_ATTACHMENT_FIELDS order; that order fixes
        /// the order of the positional parameters in the update statement, with the row ID bound
        /// after them.
        /// </summary>
        private List<ESDocumentDataSetRecordField> updateRecordFields = new List<ESDocumentDataSetRecordField>();
        private SQLiteCommand sqlUpdateProductAttachmentCommand;
        private SQLiteCommand sqlCreateProductAttachmentCommand;
        private SQLiteCommand sqlInactivateProductAttachmentCommand;
        private SQLiteCommand sqlSelectProductAttachmentCommand;
        /// <summary>
        /// Reads last_insert_rowid, which is run right after an insert on the same connection to
        /// learn the new row's ID.
        /// </summary>
        private SQLiteCommand sqlSelectNewProductAttachmentCommand;
        private SQLiteCommand sqlUnUpdateProductAttachmentCommand;
        private SQLiteCommand sqlSelectNewRecordCommand;

        /// <summary>
        /// Used in log messages and in the text of thrown errors.
        /// </summary>
        public const string IMPORT_LABEL = "Product Attachment";

        //Constants
        private const string selectProductAttachmentSQL = "SELECT dataSetProductAttachmentID, keyAttachmentID FROM product_attachment WHERE keyAttachmentID!=''";
        /// <summary>
        /// Timestamps are whole Unix seconds times 1000, so they are in milliseconds with a zero
        /// sub-second part. New rows start active and updated, with only keyAttachmentID bound.
        /// </summary>
        private const string createProductAttachmentSQL = "INSERT INTO product_attachment (keyAttachmentID, createdDateTime, lastModifiedDateTime, isActive, isUpdated) VALUES (?,STRFTIME('%s', 'now') * 1000, STRFTIME('%s', 'now') * 1000, 'Y','Y')";
        /// <summary>
        /// {0} receives the set clause, e.g. ",keyProductID = ?,title = ?"; its leading comma joins
        /// it after isUpdated='Y'. The final ? is the row ID.
        /// </summary>
        private const string updateProductAttachmentSQL = "UPDATE product_attachment SET lastModifiedDateTime=STRFTIME('%s', 'now') * 1000, isActive='Y', isUpdated='Y' {0} WHERE dataSetProductAttachmentID = ?";
        private const string selectNewRecordSQL = "SELECT last_insert_rowid()";
        /// <summary>
        /// Inactivated rows are also marked not updated.
        /// </summary>
        private const string inactivateProductAttachmentString = "UPDATE product_attachment SET IsActive='N', isUpdated='N' WHERE dataSetProductAttachmentID = ?";
        /// <summary>
        /// There is no WHERE clause, so this clears isUpdated on every row; after the import only
        /// rows touched in this run carry 'Y'.
        /// </summary>
        private const string unUpdateProductAttachmentSQL = "UPDATE product_attachment SET isUpdated='N'";

        //Member that extends Parent Class to provide DataTransferMode for ESD
        private string dataTransferMode = "COMPLETE";

        //Member to store keys
        private Dictionary<string, int> attachmentKeys = new Dictionary<string, int>();
        /// <summary>
        /// Holds the keys already updated in this run, so a later record with the same key, in any
        /// letter case, is skipped rather than applied twice.
        /// </summary>
        private Dictionary<string, int> attachmentUpdatedKeys = new Dictionary<string, int>();

        //Constructor
        public ESDocumentDataSetImportAttachment(int connectorESDDataSetID, string dataSetDatabasePath, ESDocumentAttachment esdAttachment, string dataTransferMode)
        {
            this.connectorESDDataSetID = connectorESDDataSetID;
            this.dataSetDatabasePath = dataSetDatabasePath;
            this.esdAttachment = esdAttachment;
            // Any value other than exactly "COMPLETE" makes postRecordProcessing leave unmatched
            // rows as they are.
            this.dataTransferMode = dataTransferMode;
        }

        //Member Functions
        public WebResultHTTPResponse runImport()
        {
            // The result starts as an error and is switched to success only after the commit, so
            // every exception path returns an error status with its message replaced.
            WebResultHTTPResponse result = new WebResultHTTPResponse(WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING, "Unable to save the attachment data to the data set.");
            try
            {
                MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, String.Format(CONNECTOR_LOG_MESSAGE_ATTEMPT_IMPORT_DATA, IMPORT_LABEL), "DataSet ID: " + this.connectorESDDataSetID.ToString() + " DataSet File Path: " + this.dataSetDatabasePath, MessageLogEvent.DEBUG);
                // Failures opening the file or beginning the transaction fall to the outer catch
                // and get the connection-error message; no rollback is attempted there.
                SQLiteConnection databaseConnection = new SQLiteConnection("Data Source=" + this.dataSetDatabasePath);
                databaseConnection.Open();
                SQLiteTransaction databaseTransaction = databaseConnection.BeginTransaction();
                try
                {
                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_PROCESS_CONFIGS, "DataSet ID: " + this.connectorESDDataSetID.ToString() + " DataSet File Path: " + this.dataSetDatabasePath, MessageLogEvent.DEBUG);
                    // The statements must be prepared first, because preRecordProcessing and every
                    // later step execute them.
                    this.processConfigs(databaseConnection, databaseTransaction);
                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_PRE_PROCESS, "DataSet ID: " + this.connectorESDDataSetID.ToString() + " DataSet File Path: " + this.dataSetDatabasePath, MessageLogEvent.DEBUG);
                    this.preRecordProcessing();
                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_PROCESS, "DataSet ID: " + this.connectorESDDataSetID.ToString() + " DataSet File Path: " + this.dataSetDatabasePath, MessageLogEvent.DEBUG);
                    this.processRecords();
                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_POST_PROCESS, "DataSet ID: " + this.connectorESDDataSetID.ToString() + " DataSet File Path: " + this.dataSetDatabasePath, MessageLogEvent.DEBUG);
                    this.postRecordProcessing();
                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_COMMIT_CHANGES, "DataSet ID: " + this.connectorESDDataSetID.ToString() + " DataSet File Path: " + this.dataSetDatabasePath, MessageLogEvent.DEBUG);
                    // Commit follows all four steps, so the isUpdated reset, the inserts, the
                    // updates and the inactivations take effect together or not at all.
                    databaseTransaction.Commit();
                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, String.Format(CONNECTOR_LOG_MESSAGE_IMPORT_SUCCESS, IMPORT_LABEL), "DataSet ID: " + this.connectorESDDataSetID.ToString() + " DataSet File Path: " + this.dataSetDatabasePath, MessageLogEvent.INFO);
                    result.resultStatus = WebResultConstants.RESULT_SUCCESS;
                    result.message = CONNECTOR_LOG_MESSAGE_DATA_PROCESSED;
                }
                catch (Exception ex)
                {
                    result.message = String.Format(CONNECTOR_LOG_MESSAGE_ERROR_IMPORT, IMPORT_LABEL) + " Error: " + ex.Message + " DataSet ID: " + this.connectorESDDataSetID.ToString() + " DataSet File Path: " + this.dataSetDatabasePath;
                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, String.Format(CONNECTOR_LOG_MESSAGE_ERROR_IMPORT, IMPORT_LABEL), "Error: " + ex.Message + " DataSet ID: " + this.connectorESDDataSetID.ToString() + " DataSet File Path: " + this.dataSetDatabasePath, MessageLogEvent.ERROR);
                    // Rollback undoes everything done so far, including the reset of every row's
                    // isUpdated flag.
                    databaseTransaction.Rollback();
                }
                finally
                {
                    // Runs after either commit or rollback. If Rollback itself throws, this still
                    // closes the connection, and the exception then reaches the outer catch.
                    databaseConnection.Close();
                }
            }
            catch (Exception ex)
            {
                result.message = String.Format(CONNECTOR_LOG_MESSAGE_ERROR_CONNECTION, IMPORT_LABEL) + " Error: " + ex.Message + " DataSet ID: " + this.connectorESDDataSetID.ToString() + " DataSet File Path: " + this.dataSetDatabasePath;
                MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, String.Format(CONNECTOR_LOG_MESSAGE_ERROR_CONNECTION, IMPORT_LABEL), "Error: " + ex.Message + " DataSet ID: " + this.connectorESDDataSetID.ToString() + " DataSet File Path: " + this.dataSetDatabasePath, MessageLogEvent.ERROR);
            }
            return result;
        }

        //Private Member Functions
        private void processConfigs(SQLiteConnection databaseConnection, SQLiteTransaction databaseTransaction)
        {
            // The database statements are prepared with the data fields the configs list, or with none.
            if (this.esdAttachment.configs != null)
            {
                // Without a data fields entry, or with a null value, an empty field list is used,
                // so updates only refresh the timestamp and flags.
                if (this.esdAttachment.configs.ContainsKey(ESD_CONFIG_DATA_FIELDS))
                {
                    String dataFields = this.esdAttachment.configs[ESD_CONFIG_DATA_FIELDS];
                    if (dataFields != null)
                    {
                        // Splits on commas without trimming, so with "keyProductID, title" the
                        // second name keeps its leading space and matches no field.
                        this.prepareDatabaseStatements(databaseConnection, databaseTransaction, dataFields.Split(','));
                        return;
                    }
                }
            }
            this.prepareDatabaseStatements(databaseConnection, databaseTransaction, new string[0]);
        }

        private void prepareDatabaseStatements(SQLiteConnection databaseConnection, SQLiteTransaction databaseTransaction, string[] dataFieldNames)
        {
            //Create Prepared SQL Statements
            string setUpdateClause = "";
            // Loops over the known fields in the outer loop, so the clause follows
            // PRODUCT_ATTACHMENT_FIELDS order and not config order. Unknown names are ignored, and
            // the break plus the single pass over each known field means a name repeated in the
            // config is added only once.
            for (int i = 0; i < ESDocumentDataSetRecordField.PRODUCT_ATTACHMENT_FIELDS.Length; i++)
            {
                for (int j = 0; j < dataFieldNames.Length; j++)
                {
                    if (ESDocumentDataSetRecordField.PRODUCT_ATTACHMENT_FIELDS[i].fieldName == dataFieldNames[j])
                    {
                        setUpdateClause += "," + ESDocumentDataSetRecordField.PRODUCT_ATTACHMENT_FIELDS[i].fieldName + " = ?";
                        this.updateRecordFields.Add(ESDocumentDataSetRecordField.PRODUCT_ATTACHMENT_FIELDS[i]);
                        break;
                    }
                }
            }

            try
            {
                // The set clause is inserted by String.Format; only known field names reach it,
                // while the values are bound as parameters.
                this.sqlUpdateProductAttachmentCommand = new SQLiteCommand(String.Format(updateProductAttachmentSQL, setUpdateClause), databaseConnection, databaseTransaction);
                this.sqlUpdateProductAttachmentCommand.Prepare();
                this.sqlCreateProductAttachmentCommand = new SQLiteCommand(createProductAttachmentSQL, databaseConnection, databaseTransaction);
                this.sqlCreateProductAttachmentCommand.Prepare();
                this.sqlInactivateProductAttachmentCommand = new SQLiteCommand(inactivateProductAttachmentString, databaseConnection, databaseTransaction);
                this.sqlInactivateProductAttachmentCommand.Prepare();
                this.sqlSelectProductAttachmentCommand = new SQLiteCommand(selectProductAttachmentSQL, databaseConnection, databaseTransaction);
                this.sqlSelectProductAttachmentCommand.Prepare();
                this.sqlSelectNewProductAttachmentCommand = new SQLiteCommand(selectNewRecordSQL, databaseConnection, databaseTransaction);
                this.sqlSelectNewProductAttachmentCommand.Prepare();
                this.sqlUnUpdateProductAttachmentCommand = new SQLiteCommand(unUpdateProductAttachmentSQL, databaseConnection, databaseTransaction);
                this.sqlUnUpdateProductAttachmentCommand.Prepare();
                this.sqlSelectNewRecordCommand = new SQLiteCommand(selectNewRecordSQL, databaseConnection, databaseTransaction);
                this.sqlSelectNewRecordCommand.Prepare();
            }
            catch (Exception ex1)
            {
                // Keeps the preparation exception as the inner exception; runImport then rolls
                // back.
                throw new Exception("Unable to prepare sell unit import into data set database. Error: " + ex1.Message, ex1);
            }
        }

        private void preRecordProcessing()
        {
            // Loads every row with a non-empty key into attachmentKeys, upper-cased. Rows whose ID
            // or key is null are skipped.
            SQLiteDataReader result = this.sqlSelectProductAttachmentCommand.ExecuteReader();
            while (result.Read())
            {
                if (!result.IsDBNull(0) && !result.IsDBNull(1))
                {
                    // The indexer is used rather than Add, so two stored keys that differ only in
                    // case keep the last ID read instead of throwing.
                    this.attachmentKeys[result.GetString(1).ToUpper()] = result.GetInt32(0);
                }
            }
            // The reader is closed before the next command runs on the same connection.
            result.Close();

            // Cleared after the keys are read, so the only rows marked updated at the end are
            // those the records set again.
            this.sqlUnUpdateProductAttachmentCommand.ExecuteNonQuery();
        }

        private void processRecords()
        {
            if (this.esdAttachment != null)
            {
                if (this.esdAttachment.dataRecords != null)
                {
                    int recordCounter = 0;
                    foreach (ESDRecordAttachment esdRecord in this.esdAttachment.dataRecords)
                    {
                        recordCounter++;
                        // A record is skipped when its attachment key is blank, whatever its
                        // product key.
                        if (String.IsNullOrWhiteSpace(esdRecord.keyAttachmentID))
                        {
                            continue;
                        }

                        int dataSetProductAttachmentID = 0;
                        // TryGetValue leaves 0 when the key is absent, and 0 means the row must be
                        // created. An already updated key was removed from attachmentKeys, so it
                        // also reads 0, which is why the check below must run before the create
                        // branch.
                        this.attachmentKeys.TryGetValue(esdRecord.keyAttachmentID.ToUpper(), out dataSetProductAttachmentID);

                        if (this.attachmentUpdatedKeys.ContainsKey(esdRecord.keyAttachmentID.ToUpper()))
                        {
                            //It's already been updated, so skip. We don't want to update a record a second time
                            continue;
                        }

                        if (dataSetProductAttachmentID == 0)
                        {
                            //Create Record
                            this.sqlCreateProductAttachmentCommand.Parameters.AddWithValue("@param1", esdRecord.keyAttachmentID);
                            // Exactly one inserted row is expected; any other count aborts the
                            // whole import.
                            int createdRows = this.sqlCreateProductAttachmentCommand.ExecuteNonQuery();
                            this.sqlCreateProductAttachmentCommand.Parameters.Clear();
                            if (createdRows == 1)
                            {
                                // The new ID is taken from last_insert_rowid on this connection.
                                // The new row then falls through to the update below, so it also
                                // gets the configured fields set.
                                dataSetProductAttachmentID = Convert.ToInt32(this.sqlSelectNewProductAttachmentCommand.ExecuteScalar());
                                this.attachmentKeys.Add(esdRecord.keyAttachmentID.ToUpper(), dataSetProductAttachmentID);
                            }
                            else
                            {
                                throw new Exception(String.Format(CONNECTOR_LOG_MESSAGE_ERROR_IMPORT, IMPORT_LABEL, recordCounter));
                            }
                        }

                        // Numbers the parameters from 1 in updateRecordFields order, matching the
                        // order of the ? marks in the set clause.
                        int paramCounter = 1;
                        foreach (ESDocumentDataSetRecordField recordField in this.updateRecordFields)
                        {
                            try
                            {
                                switch (recordField.fieldName)
                                {
                                    case "keyAttachmentID":
                                        // The field's default is used only when the record value
                                        // is null; empty or blank strings are written as they are.
                                        this.sqlUpdateProductAttachmentCommand.Parameters.AddWithValue("@param" + paramCounter.ToString(), esdRecord.keyAttachmentID ?? recordField.defaultValue);
                                        break;
                                    case "keyProductID":
                                        this.sqlUpdateProductAttachmentCommand.Parameters.AddWithValue("@param" + paramCounter.ToString(), esdRecord.keyProductID ?? recordField.defaultValue);
                                        break;
                                    case "fullFilePath":
                                        this.sqlUpdateProductAttachmentCommand.Parameters.AddWithValue("@param" + paramCounter.ToString(), esdRecord.fullFilePath ?? recordField.defaultValue);
                                        break;
                                    case "title":
                                        this.sqlUpdateProductAttachmentCommand.Parameters.AddWithValue("@param" + paramCounter.ToString(), esdRecord.title ?? recordField.defaultValue);
                                        break;
                                    default:
                                        // Reached only for a listed field name that has no case
                                        // here; it is rewrapped below with the record number and
                                        // field name.
                                        throw new Exception("Unsupported attachment field.");
                                }
                                paramCounter++;
                            }
                            catch (Exception ex2)
                            {
                                throw new Exception(String.Format(CONNECTOR_LOG_MESSAGE_ERROR_UPDATE_UNKNOWN_RECORD_FIELD, new Object[] { IMPORT_LABEL, ex2.Message, recordCounter, recordField.fieldName }));
                            }
                        }
                        // The row ID is bound last, matching the WHERE clause that follows the set
                        // clause.
                        this.sqlUpdateProductAttachmentCommand.Parameters.AddWithValue("@param" + paramCounter.ToString(), dataSetProductAttachmentID);
                        // Zero affected rows means the ID matched nothing; throwing rolls back the
                        // whole import.
                        if (this.sqlUpdateProductAttachmentCommand.ExecuteNonQuery() > 0)
                        {
                            this.sqlUpdateProductAttachmentCommand.Parameters.Clear();
                            // Moving the key out of attachmentKeys keeps postRecordProcessing from
                            // inactivating this row.
                            this.attachmentKeys.Remove(esdRecord.keyAttachmentID.ToUpper());
                            this.attachmentUpdatedKeys.Add(esdRecord.keyAttachmentID.ToUpper(), dataSetProductAttachmentID);
                        }
                        else
                        {
                            throw new Exception(String.Format(CONNECTOR_LOG_MESSAGE_ERROR_UPDATE_UNKNOWN_RECORD_FIELD, IMPORT_LABEL, recordCounter, dataSetProductAttachmentID));
                        }
                    }
                }
            }
        }

        private void postRecordProcessing()
        {
            // Exact, case-sensitive comparison. Example: if the table holds A(1) and B(2) and the
            // records are A and C, then C is created as 3, A and C move to attachmentUpdatedKeys,
            // and only B(2) is inactivated here.
            if (this.dataTransferMode == "COMPLETE")
            {
                try
                {
                    // The remaining values are the rows that existed before the run and that no
                    // record matched.
                    foreach (int dataSetProductAttachmentID in this.attachmentKeys.Values)
                    {
                        this.sqlInactivateProductAttachmentCommand.Parameters.AddWithValue("@param1", dataSetProductAttachmentID);
                        this.sqlInactivateProductAttachmentCommand.ExecuteNonQuery();
                        // Clearing after each row leaves exactly one bound value for the next
                        // execution.
                        this.sqlInactivateProductAttachmentCommand.Parameters.Clear();
                    }
                }
                catch (Exception ex1)
                {
                    // The failure propagates to runImport, which rolls back, so no partial
                    // inactivation is kept.
                    throw new Exception(String.Format(CONNECTOR_LOG_MESSAGE_ERROR_DEACTIVATE_RECORDS, IMPORT_LABEL, ex1.Message), ex1);
                }
            }
        }
    }
}
