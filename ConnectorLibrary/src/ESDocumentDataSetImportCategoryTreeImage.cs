/*
 * Imports a document of category tree images into the category_tree_image table of a SQLite data
 * set file, inside one transaction. runImport opens the connection and calls processConfigs,
 * preRecordProcessing, processRecords and postRecordProcessing in that order, then commits; any
 * exception in those steps rolls back everything. The prepared commands and the two key
 * dictionaries are shared instance state, so the steps depend on running in sequence on one
 * instance. Rows are matched on an upper-cased keyImageID: existing rows are updated, unknown IDs
 * are inserted and then updated, and in COMPLETE mode rows that were not seen are marked inactive.
 */
using EcommerceStandardsDocuments;
using System;
using System.Collections.Generic;

using System.Data.SQLite;

namespace ConnectorLibrary
{
    /// <summary>
    /// Holds per-run state, so each instance is meant for a single runImport call, since the field
    /// list and key dictionaries are filled during the run and never reset.
    /// </summary>
    class ESDocumentDataSetImportCategoryTreeImage : ESDocumentDataSetImport
    {
        /// <summary>
        /// Source of the configs that choose which columns get updated, and of the records written
        /// to the table.
        /// </summary>
        private ESDocumentImage esdImage;

        /// <summary>
        /// Built with one "column = ?" clause per configured field, so its placeholder count varies
        /// per run; processRecords must add parameters in the same order as those placeholders.
        /// </summary>
        private SQLiteCommand sqlUpdateCategoryTreeImageCommand;
        private SQLiteCommand sqlCreateCategoryTreeImageCommand;
        private SQLiteCommand sqlInactivateCategoryTreeImageCommand;
        private SQLiteCommand sqlSelectCategoryTreeImageCommand;
        private SQLiteCommand sqlSelectNewCategoryTreeImageCommand;
        private SQLiteCommand sqlUnUpdateCategoryTreeImageCommand;
        private SQLiteCommand sqlSelectNewRecordCommand;

        /// <summary>
        /// Fields chosen by prepareDatabaseStatements, in the order of CATEGORY_TREE_IMAGE_FIELDS;
        /// processRecords walks this list to bind update parameters in matching order.
        /// </summary>
        private List<ESDocumentDataSetRecordField> updateRecordFields = new List<ESDocumentDataSetRecordField>();

        /// <summary>
        /// Overwritten by the constructor; only the value "COMPLETE" turns on inactivation of rows
        /// that were not in the import.
        /// </summary>
        private string dataTransferMode = "COMPLETE";

        public const string IMPORT_LABEL = "Category Tree Image";

        private const string selectCategoryTreeImageSQL = ("SELECT dataSetCategoryTreeImageID, keyImageID FROM category_tree_image WHERE keyImageID!=''");

        /// <summary>
        /// STRFTIME('%s','now') gives whole epoch seconds, so times 1000 stores milliseconds at
        /// one-second precision, e.g. 1700000000 becomes 1700000000000.
        /// </summary>
        private const string createCategoryTreeImageSQL = ("INSERT INTO category_tree_image (keyImageID, createdDateTime, lastModifiedDateTime, isActive, isUpdated) " +
            "VALUES (?,STRFTIME('%s', 'now') * 1000, STRFTIME('%s', 'now') * 1000, 'Y','Y')");
        /// <summary>
        /// The {0} slot is filled by string.Format with the configured column clauses, each
        /// starting with a comma, so with no fields it becomes an empty string and only the
        /// timestamp and flags change.
        /// </summary>
        private const string updateCategoryTreeImageSQL = ("UPDATE category_tree_image SET " +
            "lastModifiedDateTime=STRFTIME('%s', 'now') * 1000, isActive='Y', isUpdated='Y'" + @" {0} WHERE dataSetCategoryTreeImageID = ?");
        private const string selectNewRecordSQL = "SELECT last_insert_rowid()";
        /// <summary>
        /// Clears isUpdated as well as isActive, so an inactivated row looks the same as one reset
        /// by the un-update statement plus being inactive.
        /// </summary>
        private const string inactivateCategoryTreeImageString = ("UPDATE category_tree_image SET IsActive='N', isUpdated='N' WHERE dataSetCategoryTreeImageID = ?");
        /// <summary>
        /// Has no WHERE clause, so it resets isUpdated on every row; processRecords then sets it
        /// back to 'Y' only on rows it touches.
        /// </summary>
        private const string unUpdateCategoryTreeImageSQL = ("UPDATE category_tree_image SET isUpdated='N'");

        /// <summary>
        /// Upper-cased keyImageID to row ID for rows not yet updated in this run; what remains
        /// after processRecords is the set postRecordProcessing inactivates.
        /// </summary>
        Dictionary<string, int> imageKeys = new Dictionary<string, int>();
        /// <summary>
        /// Upper-cased keyImageID of every row already updated in this run, used to skip later
        /// records with the same ID, compared without regard to case.
        /// </summary>
        Dictionary<string, int> imageUpdatedKeys = new Dictionary<string, int>();

        public ESDocumentDataSetImportCategoryTreeImage(int connectorESDDataSetID, string dataSetDatabasePath, ESDocumentImage esdImage, string dataTransferMode)
        {
            this.connectorESDDataSetID = connectorESDDataSetID;
            this.dataSetDatabasePath = dataSetDatabasePath;
            this.esdImage = esdImage;
            this.dataTransferMode = dataTransferMode;
        }
        public WebResultHTTPResponse runImport()
        {
            // Starts as an error result and only becomes a success after Commit, so any exception
            // leaves the error status with a message naming the failure.
            WebResultHTTPResponse webResult = new WebResultHTTPResponse(WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING, ("Unable to save the image data to the data set."));

            try
            {
                MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, (string.Format(CONNECTOR_LOG_MESSAGE_ATTEMPT_IMPORT_DATA, IMPORT_LABEL)), "DataSet ID: " + connectorESDDataSetID + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.DEBUG);
                SQLiteConnection databaseConnection = new SQLiteConnection("Data Source=" + dataSetDatabasePath);
                databaseConnection.Open();
                // All writes below go through this transaction, because every command is created
                // with it, so a failure in any step undoes the inserts, updates and flag resets
                // together.
                SQLiteTransaction databaseTransaction = databaseConnection.BeginTransaction();
                try
                {
                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, (CONNECTOR_LOG_MESSAGE_ATTEMPT_PROCESS_CONFIGS), "DataSet ID: " + connectorESDDataSetID + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.DEBUG);
                    processConfigs(databaseConnection, databaseTransaction);
                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, (CONNECTOR_LOG_MESSAGE_ATTEMPT_PRE_PROCESS), "DataSet ID: " + connectorESDDataSetID + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.DEBUG);
                    preRecordProcessing();

                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, (CONNECTOR_LOG_MESSAGE_ATTEMPT_PROCESS), "DataSet ID: " + connectorESDDataSetID + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.DEBUG);
                    processRecords();

                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, (CONNECTOR_LOG_MESSAGE_ATTEMPT_POST_PROCESS), "DataSet ID: " + connectorESDDataSetID + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.DEBUG);
                    postRecordProcessing();

                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, (CONNECTOR_LOG_MESSAGE_ATTEMPT_COMMIT_CHANGES), "DataSet ID: " + connectorESDDataSetID + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.DEBUG);
                    databaseTransaction.Commit();
                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, (string.Format(CONNECTOR_LOG_MESSAGE_IMPORT_SUCCESS, IMPORT_LABEL)), "DataSet ID: " + connectorESDDataSetID + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.INFO);

                    webResult.resultStatus = WebResultConstants.RESULT_SUCCESS;
                    webResult.message = CONNECTOR_LOG_MESSAGE_DATA_PROCESSED;
                }
                catch (Exception sqlError)
                {
                    webResult.message = string.Format(CONNECTOR_LOG_MESSAGE_ERROR_IMPORT, IMPORT_LABEL) + " Error: " + sqlError.Message + " DataSet ID: " + connectorESDDataSetID + " DataSet File Path: " + dataSetDatabasePath;
                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, (string.Format(CONNECTOR_LOG_MESSAGE_ERROR_IMPORT, IMPORT_LABEL)), "Error: " + sqlError.Message + " DataSet ID: " + connectorESDDataSetID + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.ERROR);
                    // Rollback runs before the finally block closes the connection, so no partial
                    // import is kept.
                    databaseTransaction.Rollback();
                }
                finally
                {
                    databaseConnection.Close();
                }
            }
            catch (Exception error)
            {
                // This outer handler catches failures outside the inner try, such as opening the
                // connection or starting the transaction, and reports them with the connection
                // error message instead.
                webResult.message = string.Format(CONNECTOR_LOG_MESSAGE_ERROR_CONNECTION, IMPORT_LABEL) + " Error: " + error.Message + " DataSet ID: " + connectorESDDataSetID + " DataSet File Path: " + dataSetDatabasePath;
                MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, (string.Format(CONNECTOR_LOG_MESSAGE_ERROR_CONNECTION, IMPORT_LABEL)), "Error: " + error.Message + " DataSet ID: " + connectorESDDataSetID + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.ERROR);
            }

            return webResult;
        }


        /// <summary>
        /// With no configs, no data fields entry, or a null value, an empty field list is used and
        /// the update statement then only refreshes timestamps and flags.
        /// </summary>
        private void processConfigs(SQLiteConnection databaseConnection, SQLiteTransaction databaseTransaction)
        {
            //use the configs to know what fields are being passed for us to prepare the necessary SQL statements
            if ((esdImage.configs != null) && esdImage.configs.ContainsKey(ESD_CONFIG_DATA_FIELDS))
            {
                string configSellUnitFieldNames = esdImage.configs[ESD_CONFIG_DATA_FIELDS];

                if ((configSellUnitFieldNames != null))
                {
                    // Names are split on commas without trimming, so "title, ordering" yields "
                    // ordering", which will not match any field.
                    prepareDatabaseStatements(databaseConnection, databaseTransaction, configSellUnitFieldNames.Split(','));
                    return;
                }
            }
            prepareDatabaseStatements(databaseConnection, databaseTransaction, new string[0]);
        }

        /// <summary>
        /// Builds the update column list from the intersection of the known category tree image
        /// fields and the configured names, then prepares every command on the shared connection
        /// and transaction.
        /// </summary>
        private void prepareDatabaseStatements(SQLiteConnection databaseConnection, SQLiteTransaction databaseTransaction, string[] dataFieldNames)
        {
            string updateMappingFieldNamesParameters = "";

            //Loop through all the mapping fields, check one by one 
            //if some field in the table is being passed in the config
            //and then add them to another array so we may know what file to set.
            for (int f = 0; f < ESDocumentDataSetRecordField.CATEGORY_TREE_IMAGE_FIELDS.Length; f++)
            {
                // The outer loop runs over the known fields, so output order follows
                // CATEGORY_TREE_IMAGE_FIELDS, not the config; configured names that are not known
                // fields, or differ in case, are ignored. Example: a config of "ordering,title",
                // if title comes first in the array, gives ",title = ?,ordering = ?".
                for (int n = 0; n < dataFieldNames.Length; n++)
                {
                    if (ESDocumentDataSetRecordField.CATEGORY_TREE_IMAGE_FIELDS[f].fieldName == dataFieldNames[n])
                    {
                        updateMappingFieldNamesParameters += "," + ESDocumentDataSetRecordField.CATEGORY_TREE_IMAGE_FIELDS[f].fieldName + " = ?";
                        updateRecordFields.Add(ESDocumentDataSetRecordField.CATEGORY_TREE_IMAGE_FIELDS[f]);
                        // Stops at the first match so a field appears at most once even if the
                        // config names it twice.
                        break;
                    }
                }
            }


            try
            {
                this.sqlUpdateCategoryTreeImageCommand = new SQLiteCommand(string.Format(updateCategoryTreeImageSQL, updateMappingFieldNamesParameters), databaseConnection, databaseTransaction);
                this.sqlUpdateCategoryTreeImageCommand.Prepare();

                this.sqlCreateCategoryTreeImageCommand = new SQLiteCommand(createCategoryTreeImageSQL, databaseConnection, databaseTransaction);
                this.sqlCreateCategoryTreeImageCommand.Prepare();

                this.sqlInactivateCategoryTreeImageCommand = new SQLiteCommand(inactivateCategoryTreeImageString, databaseConnection, databaseTransaction);
                this.sqlInactivateCategoryTreeImageCommand.Prepare();

                this.sqlSelectCategoryTreeImageCommand = new SQLiteCommand(selectCategoryTreeImageSQL, databaseConnection, databaseTransaction);
                this.sqlSelectCategoryTreeImageCommand.Prepare();

                this.sqlSelectNewCategoryTreeImageCommand = new SQLiteCommand(selectNewRecordSQL, databaseConnection, databaseTransaction);
                this.sqlSelectNewCategoryTreeImageCommand.Prepare();

                this.sqlUnUpdateCategoryTreeImageCommand = new SQLiteCommand(unUpdateCategoryTreeImageSQL, databaseConnection, databaseTransaction);
                this.sqlUnUpdateCategoryTreeImageCommand.Prepare();

                this.sqlSelectNewRecordCommand = new SQLiteCommand(selectNewRecordSQL, databaseConnection, databaseTransaction);
                this.sqlSelectNewRecordCommand.Prepare();

            }
            catch (Exception e)
            {
                // Wraps any prepare failure, keeping the original as the inner exception;
                // runImport then rolls back.
                throw new Exception(("Unable to prepare sell unit import into data set database. Error: " + e.Message), e);
            }
        }
        /// <summary>
        /// Must run after prepareDatabaseStatements, since it uses the prepared select and
        /// un-update commands.
        /// </summary>
        private void preRecordProcessing()
        {
            //we need to gather up the image IDs and matching record IDs so we know which ones to inactivate after processing is complete

            //first we get the images that were imported previously.
            SQLiteDataReader preProcessQueryReader = sqlSelectCategoryTreeImageCommand.ExecuteReader();

            while (preProcessQueryReader.Read())
            {

                // Rows with a NULL ID or NULL keyImageID are left out of imageKeys, so they are
                // never inactivated later.
                if ((!preProcessQueryReader.IsDBNull(0)) && (!preProcessQueryReader.IsDBNull(1)))
                {

                    //then key the database ID off the image ID so we know where to loop through after we're done updating the images
                    imageKeys[preProcessQueryReader.GetString(1).ToUpper()] = preProcessQueryReader.GetInt32(0);
                }
            }
            // The reader is closed before the un-update runs on the same connection.
            preProcessQueryReader.Close();
            //finally, we unupdate everything

            sqlUnUpdateCategoryTreeImageCommand.ExecuteNonQuery();

        }
        /// <summary>
        /// For each record: skip blank or already handled IDs, insert a row if the ID is unknown,
        /// then run the update with the configured fields and move the ID from imageKeys to
        /// imageUpdatedKeys.
        /// </summary>
        private void processRecords()
        {
            if ((this.esdImage != null) && (this.esdImage.dataRecords != null))
            {
                int recordNumber = 0;
                int dataSetKey;
                foreach (ESDRecordImage esdRecord in this.esdImage.dataRecords)
                {
                    recordNumber++;

                    // A record is skipped when its image ID is blank, since the image ID keys the
                    // row; this includes a record with a category tree ID but no image ID.
                    if (string.IsNullOrWhiteSpace(esdRecord.keyImageID))
                    {
                        continue;
                    }

                    // TryGetValue leaves dataSetKey as 0 when the ID is absent, and 0 is what the
                    // check below uses to mean "insert a new row".
                    imageKeys.TryGetValue(esdRecord.keyImageID.ToUpper(), out dataSetKey);

                    //if we've already updated this keyImageID, skip.
                    if (imageUpdatedKeys.ContainsKey(esdRecord.keyImageID.ToUpper()))
                    {
                        continue;
                    }

                    if (dataSetKey == 0)
                    {
                        //first, create the record
                        sqlCreateCategoryTreeImageCommand.Parameters.Clear();
                        sqlCreateCategoryTreeImageCommand.Parameters.AddWithValue("@param1", esdRecord.keyImageID);
                        // One inserted row is expected; any other count aborts the whole import
                        // through the exception.
                        if (sqlCreateCategoryTreeImageCommand.ExecuteNonQuery() == 1)
                        {
                            // last_insert_rowid returns the row ID of the insert just done on this
                            // connection, which becomes the key for the update that follows.
                            dataSetKey = Convert.ToInt32(sqlSelectNewCategoryTreeImageCommand.ExecuteScalar());
                            // Added here and removed again once the update succeeds, so new rows
                            // never end up in the inactivation set.
                            imageKeys.Add(esdRecord.keyImageID.ToUpper(), dataSetKey);
                        }
                        else
                        {
                            throw new Exception(string.Format(CONNECTOR_LOG_MESSAGE_ERROR_IMPORT, IMPORT_LABEL, recordNumber));
                        }

                    }

                    //then, update it with all of the variables
                    int fieldCount = 1;
                    foreach (ESDocumentDataSetRecordField esdField in updateRecordFields)
                    {
                        try
                        {

                            switch (esdField.fieldName)
                            {
                                case "keyImageID":
                                    // String fields fall back to the field's defaultValue when the
                                    // record value is null.
                                    sqlUpdateCategoryTreeImageCommand.Parameters.AddWithValue("@param" + fieldCount, esdRecord.keyImageID != null ? esdRecord.keyImageID : esdField.defaultValue);
                                    break;
                                case "keyCategoryTreeID":
                                    sqlUpdateCategoryTreeImageCommand.Parameters.AddWithValue("@param" + fieldCount, esdRecord.keyCategoryTreeID != null ? esdRecord.keyCategoryTreeID : esdField.defaultValue);
                                    break;
                                case "imageFullFilePath":
                                    sqlUpdateCategoryTreeImageCommand.Parameters.AddWithValue("@param" + fieldCount, esdRecord.imageFullFilePath != null ? esdRecord.imageFullFilePath : esdField.defaultValue);
                                    break;
                                case "title":
                                    sqlUpdateCategoryTreeImageCommand.Parameters.AddWithValue("@param" + fieldCount, esdRecord.title != null ? esdRecord.title : esdField.defaultValue);
                                    break;
                                case "description":
                                    sqlUpdateCategoryTreeImageCommand.Parameters.AddWithValue("@param" + fieldCount, esdRecord.description != null ? esdRecord.description : esdField.defaultValue);
                                    break;
                                case "ordering":
                                    // ordering and isPrimary are bound as-is, with no defaultValue
                                    // fallback.
                                    sqlUpdateCategoryTreeImageCommand.Parameters.AddWithValue("@param" + fieldCount, esdRecord.ordering);
                                    break;
                                case "isPrimary":
                                    sqlUpdateCategoryTreeImageCommand.Parameters.AddWithValue("@param" + fieldCount, esdRecord.isPrimary);
                                    break;
                                default:
                                    // Reached only for a field in CATEGORY_TREE_IMAGE_FIELDS that
                                    // has no case here; the handler below rewraps it with the
                                    // record number and field name.
                                    throw new Exception("Unsupported image field.");
                            }
                            fieldCount++;
                        }
                        catch (Exception error)
                        {
                            throw new Exception(string.Format(CONNECTOR_LOG_MESSAGE_ERROR_UPDATE_UNKNOWN_RECORD_FIELD, IMPORT_LABEL, error.Message, recordNumber, esdField.fieldName));
                        }
                    }
                    // Binds the row ID for the WHERE clause after all field values, matching its
                    // place as the last placeholder.
                    sqlUpdateCategoryTreeImageCommand.Parameters.AddWithValue("@param" + fieldCount, dataSetKey);
                    if (sqlUpdateCategoryTreeImageCommand.ExecuteNonQuery() > 0)
                    {
                        // Parameters are cleared only after a successful update, since they are
                        // added per record and the next record numbers them again from 1.
                        sqlUpdateCategoryTreeImageCommand.Parameters.Clear();

                        //we need to remove the items that we have updated from the original lists so we can determine which are no longer on the 
                        //list for disabling
                        imageKeys.Remove(esdRecord.keyImageID.ToUpper());
                        imageUpdatedKeys.Add(esdRecord.keyImageID.ToUpper(), dataSetKey);
                    }
                    else
                    {
                        throw new Exception(string.Format(CONNECTOR_LOG_MESSAGE_ERROR_UPDATE_UNKNOWN_RECORD_FIELD, IMPORT_LABEL, recordNumber, dataSetKey));
                    }
                }
            }
        }
        private void postRecordProcessing()
        {

            // In any other mode, rows absent from the import keep their isActive value, though the
            // earlier un-update still left them with isUpdated='N'.
            if (dataTransferMode == "COMPLETE")
            {
                //after we've updated the records, we inactivate everything that was not updated.
                try
                {
                    // imageKeys now holds only rows that existed before this run and were not
                    // matched by any record.
                    foreach (int dataSetKey in this.imageKeys.Values)
                    {
                        sqlInactivateCategoryTreeImageCommand.Parameters.Clear();
                        sqlInactivateCategoryTreeImageCommand.Parameters.AddWithValue("@param1", dataSetKey);
                        sqlInactivateCategoryTreeImageCommand.ExecuteNonQuery();
                    }
                }
                catch (Exception error)
                {
                    // Wraps the error so runImport rolls back the whole transaction, including the
                    // record updates done before this step.
                    throw new Exception(string.Format(CONNECTOR_LOG_MESSAGE_ERROR_DEACTIVATE_RECORDS, IMPORT_LABEL, error.Message), error);
                }

            }

        }

    }

}
