/*
 * Imports product image records from an ESDocumentImage into the product_image table of a SQLite
 * data set file, all inside one transaction. runImport opens the connection and runs four steps in
 * a fixed order. processConfigs builds and prepares the SQL commands, with the update's SET list
 * taken from the requested data fields. preRecordProcessing loads existing image keys and clears
 * every row's isUpdated flag. processRecords inserts unknown keys and updates each record's row.
 * postRecordProcessing, in COMPLETE mode, inactivates rows no record matched. The steps share the
 * prepared commands and the two key dictionaries, so they must run in this order; any failure
 * rolls back the whole import.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.SQLite;
using EcommerceStandardsDocuments;

namespace ConnectorLibrary
{
    class ESDocumentDataSetImportProductImage : ESDocumentDataSetImport
    {
        public const string IMPORT_LABEL = "Product Image";

        private ESDocumentImage esdImage;

        private SQLiteCommand sqlUpdateProductImageCommand;
        private SQLiteCommand sqlCreateProductImageCommand;
        private SQLiteCommand sqlInactivateProductImageCommand;
        private SQLiteCommand sqlSelectProductImageCommand;
        private SQLiteCommand sqlSelectNewProductImageCommand;
        private SQLiteCommand sqlUnUpdateProductImageCommand;
        private SQLiteCommand sqlSelectNewRecordCommand;

        /// <summary>
        /// Fields chosen by the data fields config, kept in PRODUCT_IMAGE_FIELDS order;
        /// processRecords binds one parameter per entry in exactly this order, so it must match the
        /// "= ?" fragments added to the update SQL.
        /// </summary>
        private List<ESDocumentDataSetRecordField> updateRecordFields = new List<ESDocumentDataSetRecordField>();

        /// <summary>
        /// The constructor always overwrites this; only the exact, case-sensitive value "COMPLETE"
        /// makes postRecordProcessing inactivate rows.
        /// </summary>
        private string dataTransferMode = "COMPLETE";

        /// <summary>
        /// Rows with an empty key are excluded, so they are never matched, updated or inactivated
        /// by an import.
        /// </summary>
        private const string selectProductImageSQL = "SELECT dataSetProductImageID, keyImageID FROM product_image WHERE keyImageID!=''";
        /// <summary>
        /// Timestamps are milliseconds since the Unix epoch, built from whole seconds times 1000;
        /// the single ? is the image key.
        /// </summary>
        private const string createProductImageSQL = "INSERT INTO product_image (keyImageID, createdDateTime, lastModifiedDateTime, isActive, isUpdated) VALUES (?,STRFTIME('%s', 'now') * 1000, STRFTIME('%s', 'now') * 1000, 'Y','Y')";
        /// <summary>
        /// {0} receives the ",field = ?" fragments, and the final ? is always the row id; for
        /// requested fields "title,ordering" the WHERE parameter is the third one bound.
        /// </summary>
        private const string updateProductImageSQL = "UPDATE product_image SET lastModifiedDateTime=STRFTIME('%s', 'now') * 1000, isActive='Y', isUpdated='Y' {0} WHERE dataSetProductImageID = ?";
        
        /// <summary>
        /// Returns the rowid of the most recent insert on this connection, which is how a newly
        /// created row's id is found.
        /// </summary>
        private const string selectNewRecordSQL = "SELECT last_insert_rowid()";
        private const string inactivateProductImageString = "UPDATE product_image SET IsActive='N', isUpdated='N' WHERE dataSetProductImageID = ?";
        /// <summary>
        /// Has no WHERE clause, so it clears the flag on every row in the table.
        /// </summary>
        private const string unUpdateProductImageSQL = "UPDATE product_image SET isUpdated='N'";

        /// <summary>
        /// Maps upper-cased image key to row id. Keys are removed once their row is updated, so
        /// after processRecords it holds only rows no record matched, which are the ones
        /// inactivated.
        /// </summary>
        private Dictionary<string, int> imageKeys = new Dictionary<string, int>();
        /// <summary>
        /// Upper-cased keys already updated in this run; a later record with the same key in any
        /// letter case is skipped, so the first occurrence wins.
        /// </summary>
        private Dictionary<string, int> imageUpdatedKeys = new Dictionary<string, int>();

        public ESDocumentDataSetImportProductImage(int connectorESDDataSetID, string dataSetDatabasePath, ESDocumentImage esdImage, string dataTransferMode)
        {
            this.connectorESDDataSetID = connectorESDDataSetID;
            this.dataSetDatabasePath = dataSetDatabasePath;
            this.esdImage = esdImage;
            this.dataTransferMode = dataTransferMode;
        }

        public WebResultHTTPResponse runImport()
        {
            // Starts as an error and is only switched to success after the commit, so any
            // exception leaves this error status in place.
            WebResultHTTPResponse result = new WebResultHTTPResponse(WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING, "Unable to save the image data to the data set.");

            try
            {
                MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, String.Format(CONNECTOR_LOG_MESSAGE_ATTEMPT_IMPORT_DATA, IMPORT_LABEL), "DataSet ID: " + connectorESDDataSetID.ToString() + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.DEBUG);

                SQLiteConnection databaseConnection = new SQLiteConnection("Data Source=" + dataSetDatabasePath);
                databaseConnection.Open();
                SQLiteTransaction databaseTransaction;

                // One transaction covers the flag reset, inserts, updates and inactivations, so a
                // failure in any step undoes all of them.
                databaseTransaction = databaseConnection.BeginTransaction();

                try
                {

                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_PROCESS_CONFIGS, "DataSet ID: " + connectorESDDataSetID.ToString() + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.DEBUG);
                    processConfigs(databaseConnection, databaseTransaction);

                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_PRE_PROCESS, "DataSet ID: " + connectorESDDataSetID.ToString() + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.DEBUG);
                    preRecordProcessing();

                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_PROCESS, "DataSet ID: " + connectorESDDataSetID.ToString() + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.DEBUG);
                    processRecords();

                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_POST_PROCESS, "DataSet ID: " + connectorESDDataSetID.ToString() + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.DEBUG);
                    postRecordProcessing();

                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_COMMIT_CHANGES, "DataSet ID: " + connectorESDDataSetID.ToString() + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.DEBUG);
                    databaseTransaction.Commit();
                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, String.Format(CONNECTOR_LOG_MESSAGE_IMPORT_SUCCESS, IMPORT_LABEL), "DataSet ID: " + connectorESDDataSetID.ToString() + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.INFO);

                    result.resultStatus = WebResultConstants.RESULT_SUCCESS;
                    result.message = CONNECTOR_LOG_MESSAGE_DATA_PROCESSED;

                }
                catch (Exception e)
                {
                    result.message = String.Format(CONNECTOR_LOG_MESSAGE_ERROR_IMPORT, IMPORT_LABEL) + " Error: " + e.Message + " DataSet ID: " + connectorESDDataSetID.ToString() + " DataSet File Path: " + dataSetDatabasePath;
                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, String.Format(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ERROR_IMPORT, IMPORT_LABEL), "Error: " + e.Message + " DataSet ID: " + connectorESDDataSetID.ToString() + " DataSet File Path: " + dataSetDatabasePath , MessageLogEvent.ERROR);
                    // Rollback runs before the finally block closes the connection; an exception
                    // thrown here falls through to the outer catch.
                    databaseTransaction.Rollback();
                }
                finally
                {
                    databaseConnection.Close();
                }



            }
            catch (Exception e)
            {
                // Reached when opening the connection or starting the transaction fails, or when
                // rollback or close throws.
                result.message = String.Format(CONNECTOR_LOG_MESSAGE_ERROR_CONNECTION, IMPORT_LABEL) + " Error: " + e.Message + " DataSet ID: " + connectorESDDataSetID.ToString() + " DataSet File Path: " + dataSetDatabasePath;
                MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, String.Format(CONNECTOR_LOG_MESSAGE_ERROR_CONNECTION, IMPORT_LABEL), "Error: " + e.Message + " DataSet ID: " + connectorESDDataSetID.ToString() + " DataSet File Path: " + dataSetDatabasePath , MessageLogEvent.ERROR);
            }

            return result;
        }

        private void processConfigs(SQLiteConnection databaseConnection, SQLiteTransaction databaseTransaction)
        {
            // With no configs, no data fields entry or a null value, the field list is empty and
            // updates only touch the timestamp and flags.
            if (esdImage.configs != null && esdImage.configs.ContainsKey(ESD_CONFIG_DATA_FIELDS))
            {

                String requestedDataFields = esdImage.configs[ESD_CONFIG_DATA_FIELDS];
                if (requestedDataFields != null)
                {
                    // Names are split on commas without trimming and compared with exact,
                    // case-sensitive equality, so " title" or "Title" would not match any field.
                    prepareDatabaseStatements(databaseConnection, databaseTransaction, requestedDataFields.Split(new char[] { ',' }));
                    return;
                }
            }
            prepareDatabaseStatements(databaseConnection, databaseTransaction, new String[0]);
        }

        private void prepareDatabaseStatements(SQLiteConnection databaseConnection, SQLiteTransaction databaseTransaction, String[] dataFieldNames)
        {
            String updateInsert = "";

            // The outer loop walks PRODUCT_IMAGE_FIELDS, so the SET order follows that array
            // rather than the request; the break means a name requested twice is still added only
            // once.
            for (int l = 0; l < ESDocumentDataSetRecordField.PRODUCT_IMAGE_FIELDS.Length; l++)
            {
                for (int f = 0; f < dataFieldNames.Length; f++)
                {
                    if (ESDocumentDataSetRecordField.PRODUCT_IMAGE_FIELDS[l].fieldName == dataFieldNames[f])
                    {
                        updateInsert = updateInsert + "," + ESDocumentDataSetRecordField.PRODUCT_IMAGE_FIELDS[l].fieldName + " = ?";
                        updateRecordFields.Add(ESDocumentDataSetRecordField.PRODUCT_IMAGE_FIELDS[l]);
                        break;
                    }

                }
            }
            try
            {
                // Each command is tied to the open transaction so its changes commit or roll back
                // with the rest; any failure here is rewrapped and aborts the import.
                sqlUpdateProductImageCommand = new SQLiteCommand(String.Format(updateProductImageSQL, updateInsert), databaseConnection, databaseTransaction);
                sqlUpdateProductImageCommand.Prepare();

                sqlCreateProductImageCommand = new SQLiteCommand(createProductImageSQL, databaseConnection, databaseTransaction);
                sqlCreateProductImageCommand.Prepare();

                sqlInactivateProductImageCommand = new SQLiteCommand(inactivateProductImageString, databaseConnection, databaseTransaction);
                sqlInactivateProductImageCommand.Prepare();

                sqlSelectProductImageCommand = new SQLiteCommand(selectProductImageSQL, databaseConnection, databaseTransaction);
                sqlSelectProductImageCommand.Prepare();

                sqlSelectNewProductImageCommand = new SQLiteCommand(selectNewRecordSQL, databaseConnection, databaseTransaction);
                sqlSelectNewProductImageCommand.Prepare();

                sqlUnUpdateProductImageCommand = new SQLiteCommand(unUpdateProductImageSQL, databaseConnection, databaseTransaction);
                sqlUnUpdateProductImageCommand.Prepare();

                sqlSelectNewRecordCommand = new SQLiteCommand(selectNewRecordSQL, databaseConnection, databaseTransaction);
                sqlSelectNewRecordCommand.Prepare();

                
            }
            catch (Exception e)
            {
                throw new Exception("Unable to prepare sell unit import into data set database. Error: " + e.Message, e);
            }
        }

        private void preRecordProcessing()
        {

            // Keys are upper-cased so lookups ignore case; if two rows differ only by case, the
            // last one read keeps its id in the dictionary.
            SQLiteDataReader queryResult = sqlSelectProductImageCommand.ExecuteReader();
            while (queryResult.Read())
            {
                if (!queryResult.IsDBNull(0) && !queryResult.IsDBNull(1))
                {
                    imageKeys[queryResult.GetString(1).ToUpper()] = queryResult.GetInt32(0);
                }

            }
            queryResult.Close();
            // Runs after the reader is closed; clearing every flag first means only rows created
            // or updated by this import end with isUpdated set to 'Y'.
            sqlUnUpdateProductImageCommand.ExecuteNonQuery();
        }

        private void processRecords()
        {
            if (esdImage != null && esdImage.dataRecords != null)
            {

                int rNum = 0;
                // The loop variable shadows the esdImage field, so inside the loop esdImage means
                // the current record; rNum counts every record, skipped ones included, for error
                // messages.
                foreach (ESDRecordImage esdImage in this.esdImage.dataRecords)
                {
                    rNum++;
                    // Records without an image key are skipped without any error.
                    if (String.IsNullOrWhiteSpace(esdImage.keyImageID))
                        continue;
                    // TryGetValue leaves 0 when the key is unknown, and 0 is taken to mean the row
                    // does not exist yet.
                    Int32 dataSetProductImageID = 0;
                    imageKeys.TryGetValue(esdImage.keyImageID.ToUpper(), out dataSetProductImageID);
                    if (imageUpdatedKeys.ContainsKey(esdImage.keyImageID.ToUpper()))
                        continue;
                    if (dataSetProductImageID == 0)
                    {
                        // The insert stores the key with its original casing; only the
                        // dictionaries use the upper-cased form.
                        sqlCreateProductImageCommand.Parameters.Clear();
                        sqlCreateProductImageCommand.Parameters.AddWithValue("@param1", esdImage.keyImageID);
                        if (sqlCreateProductImageCommand.ExecuteNonQuery() == 1)
                        {
                            // The new row is also added to imageKeys so the shared update path
                            // below can fill its fields and then move it to imageUpdatedKeys.
                            dataSetProductImageID = Convert.ToInt32(sqlSelectNewProductImageCommand.ExecuteScalar());
                            imageKeys.Add(esdImage.keyImageID.ToUpper(), dataSetProductImageID);

                        }
                        else
                        {
                            // Any insert that does not report exactly one affected row aborts the
                            // import and rolls everything back.
                            throw new Exception(String.Format(CONNECTOR_LOG_MESSAGE_ERROR_IMPORT, IMPORT_LABEL, rNum));
                        }
                    }


                    // Parameters are named @param1, @param2 and so on in the order added, and bind
                    // positionally to the ? markers. The collection is cleared after each
                    // successful update, so each record starts from an empty list.
                    int pNum = 1;
                    foreach (ESDocumentDataSetRecordField recordField in updateRecordFields)
                    {
                        try
                        {
                            switch (recordField.fieldName)
                            {
                                case "keyImageID":
                                    sqlUpdateProductImageCommand.Parameters.AddWithValue("@param" + pNum, esdImage.keyImageID != null ? esdImage.keyImageID : recordField.defaultValue);
                                    break;
                                case "keyProductID":
                                    sqlUpdateProductImageCommand.Parameters.AddWithValue("@param" + pNum, esdImage.keyProductID != null ? esdImage.keyProductID : recordField.defaultValue);
                                    break;
                                case "imageFullFilePath":
                                    sqlUpdateProductImageCommand.Parameters.AddWithValue("@param" + pNum, esdImage.imageFullFilePath != null ? esdImage.imageFullFilePath : recordField.defaultValue);
                                    break;
                                case "title":
                                    sqlUpdateProductImageCommand.Parameters.AddWithValue("@param" + pNum, esdImage.title != null ? esdImage.title : recordField.defaultValue);
                                    break;
                                case "description":
                                    sqlUpdateProductImageCommand.Parameters.AddWithValue("@param" + pNum, esdImage.description != null ? esdImage.description : recordField.defaultValue);
                                    break;
                                case "ordering":
                                    // ordering and isPrimary are bound as they are, with no
                                    // fallback to the field's default value.
                                    sqlUpdateProductImageCommand.Parameters.AddWithValue("@param" + pNum, esdImage.ordering);
                                    break;
                                case "isPrimary":
                                    sqlUpdateProductImageCommand.Parameters.AddWithValue("@param" + pNum, esdImage.isPrimary);
                                    break;
                                default:
                                    // A field in PRODUCT_IMAGE_FIELDS with no case here makes the
                                    // import fail as soon as any record is processed with it
                                    // requested.
                                    throw new Exception("Unsupported image field.");
                            }
                            pNum++;
                        }
                        catch (Exception e)
                        {
                            throw new Exception(String.Format(CONNECTOR_LOG_MESSAGE_ERROR_UPDATE_UNKNOWN_RECORD_FIELD, IMPORT_LABEL, e.Message, rNum, recordField.fieldName));
                        }
                    }
                    // The row id is always bound last to the WHERE marker; with title and ordering
                    // requested it becomes @param3 after @param1 title and @param2 ordering.
                    sqlUpdateProductImageCommand.Parameters.AddWithValue("@param" + pNum, dataSetProductImageID);
                    // Zero affected rows means the id matched nothing, which aborts the import.
                    if (sqlUpdateProductImageCommand.ExecuteNonQuery() > 0)
                    {
                        sqlUpdateProductImageCommand.Parameters.Clear();
                        // Moving the key out of imageKeys keeps postRecordProcessing from
                        // inactivating a row that this import just updated.
                        imageKeys.Remove(esdImage.keyImageID.ToUpper());
                        imageUpdatedKeys.Add(esdImage.keyImageID.ToUpper(), dataSetProductImageID);

                    }
                    else
                    {
                        throw new Exception(String.Format(CONNECTOR_LOG_MESSAGE_ERROR_UPDATE_UNKNOWN_RECORD_FIELD, IMPORT_LABEL, rNum, dataSetProductImageID));
                    }
                }

            }

        
        }

        private void postRecordProcessing()
        {
            // Any other mode leaves unmatched rows as they are, with isActive unchanged and
            // isUpdated 'N' from the earlier reset.
            if (dataTransferMode == "COMPLETE")
            {
                try
                {
                    // At this point the dictionary holds only rows that existed before the import
                    // and matched no record, so each of them is marked inactive.
                    foreach (Int32 dataSetImageID in imageKeys.Values)
                    {
                        sqlInactivateProductImageCommand.Parameters.Clear();
                        sqlInactivateProductImageCommand.Parameters.AddWithValue("@param1", dataSetImageID);
                        // The affected row count is not checked; only an exception stops the loop
                        // and rolls back the import.
                        sqlInactivateProductImageCommand.ExecuteNonQuery();
                        

                    }
                }
                catch (Exception e)
                {
                    throw new Exception(String.Format(CONNECTOR_LOG_MESSAGE_ERROR_DEACTIVATE_RECORDS, IMPORT_LABEL, e.Message), e);
                }
            }
        }

    }

}
