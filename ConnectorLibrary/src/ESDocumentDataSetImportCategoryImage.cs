using System;
using System.Collections.Generic;
using System.Data.SQLite;
using EcommerceStandardsDocuments;

namespace ConnectorLibrary
{
    //*******************************************************************************************
    // * This class is used to import a category image object into the local data set.
    // *******************************************************************************************
    internal class ESDocumentDataSetImportCategoryImage : ESDocumentDataSetImport
    {
        //Local var used to store the current image document.
        private ESDocumentImage esdImage = null;

        //Squizz database connection constants.
        public const string IMPORT_LABEL = "Category Image";
        private const string selectCategoryImageSQL = "SELECT dataSetCategoryImageID, keyImageID FROM category_image WHERE keyImageID!=''";
        /// <summary>
        /// Timestamps are stored as Unix milliseconds at whole-second precision, since '%s' gives
        /// seconds that are multiplied by 1000.
        /// </summary>
        private const string createCategoryImageSQL = "INSERT INTO category_image (keyImageID, createdDateTime, lastModifiedDateTime, isActive, isUpdated) VALUES (?,STRFTIME('%s', 'now') * 1000, STRFTIME('%s', 'now') * 1000, 'Y','Y')";
        /// <summary>
        /// The {0} slot takes the ", field = ?" list built from the config; with no matched fields
        /// the update only refreshes the timestamp and flags.
        /// </summary>
        private const string updateCategoryImageSQL = "UPDATE category_image SET lastModifiedDateTime=STRFTIME('%s', 'now') * 1000, isActive='Y', isUpdated='Y' {0} WHERE dataSetCategoryImageID = ?";
        private const string selectNewRecordSQL = "SELECT last_insert_rowid()";
        private const string inactivateCategoryImageString = "UPDATE category_image SET IsActive='N', isUpdated='N' WHERE dataSetCategoryImageID = ?";
        private const string unUpdateCategoryImageSQL = "UPDATE category_image SET isUpdated='N'";
        private List<ESDocumentDataSetRecordField> updateRecordFields = new List<ESDocumentDataSetRecordField>();
        private string dataTransferMode = "COMPLETE";

        // Prepared statements.
        private SQLiteCommand sqlUpdateCategoryImageCommand = null;
        private SQLiteCommand sqlCreateCategoryImageCommand = null;
        private SQLiteCommand sqlInactivateCategoryImageCommand = null;
        private SQLiteCommand sqlSelectCategoryImageCommand = null;
        private SQLiteCommand sqlSelectNewCategoryImageCommand = null;
        private SQLiteCommand sqlUnUpdateCategoryImageCommand = null;
        private SQLiteCommand sqlSelectNewRecordCommand = null;

        //Prepared results.
        private Dictionary<string, int> imageKeys = new Dictionary<string, int>();
        private Dictionary<string, int> imageUpdatedKeys = new Dictionary<string, int>();

        //*******************************************************************************************
        // * Class constructor
        // *******************************************************************************************        
        public ESDocumentDataSetImportCategoryImage(int connectorESDDataSetID, string dataSetDatabasePath, ESDocumentImage esdImage, string dataTransferMode)
        {           
            //Store connector ESD information.
            this.connectorESDDataSetID = connectorESDDataSetID;
            this.dataSetDatabasePath = dataSetDatabasePath;

            //Store the current image to be imported.
            this.esdImage = esdImage;
            this.dataTransferMode = dataTransferMode;
        }

        //*******************************************************************************************
        // * This method is used to run the category image import to the selected dataset.
        // *******************************************************************************************
        public WebResultHTTPResponse runImport()
        {
            //Create a default web result for the connection attempt.
            WebResultHTTPResponse webResult = new WebResultHTTPResponse(WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING, "Unable to save the image data to the data set.");

            try
            {
                //Create connection to local db and process all image documents.
                MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, String.Format(CONNECTOR_LOG_MESSAGE_ATTEMPT_IMPORT_DATA, IMPORT_LABEL), "DataSet ID: " + connectorESDDataSetID.ToString() + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.DEBUG);
                // All steps share this one connection and transaction, so the import is saved or
                // discarded as a whole.
                SQLiteConnection databaseConnection = new SQLiteConnection("Data Source=" + dataSetDatabasePath);

                //Open the connection and start a transaction.
                databaseConnection.Open();
                SQLiteTransaction databaseTransaction = databaseConnection.BeginTransaction();

                //Process the extended data fields and prepare all sql statements for execution.
                try
                {
                    //Process the extended data fields and prepare all sql statements for execution.
                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_PROCESS_CONFIGS, "DataSet ID: " + connectorESDDataSetID.ToString() + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.DEBUG);
                    processConfigs(databaseConnection, databaseTransaction);

                    //All pre processing of all records, allows for any setup required before any importing and records.
                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_PRE_PROCESS, "DataSet ID: " + connectorESDDataSetID.ToString() + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.DEBUG);
                    preRecordProcessing();

                    //Process all records into the local database.
                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_PROCESS, "DataSet ID: " + connectorESDDataSetID.ToString() + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.DEBUG);
                    processRecords();

                    //All post processing of all records, allows for any disconnection required after all records have been imported.
                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_POST_PROCESS, "DataSet ID: " + connectorESDDataSetID.ToString() + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.DEBUG);
                    postRecordProcessing();

                    //Commit to the data set database.
                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_COMMIT_CHANGES, "DataSet ID: " + connectorESDDataSetID.ToString() + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.DEBUG);
                    // The commit comes only after post-processing, so inserts, updates and
                    // inactivation are saved together.
                    databaseTransaction.Commit();

                    //Update the logs for complete data load and update result.
                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, String.Format(CONNECTOR_LOG_MESSAGE_IMPORT_SUCCESS, IMPORT_LABEL), "DataSet ID: " + connectorESDDataSetID.ToString() + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.INFO);
                    webResult.resultStatus = WebResultConstants.RESULT_SUCCESS;
                    webResult.message = CONNECTOR_LOG_MESSAGE_DATA_PROCESSED;
                }
                catch (Exception ex)
                {
                    //Update the logs for an error in inserting the data.
                    webResult.message = String.Format(CONNECTOR_LOG_MESSAGE_ERROR_IMPORT, IMPORT_LABEL) + " Error: " + ex.Message + " DataSet ID: " + connectorESDDataSetID.ToString() + " DataSet File Path: " + dataSetDatabasePath;
                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, String.Format(CONNECTOR_LOG_MESSAGE_ERROR_IMPORT, IMPORT_LABEL), "Error: " + ex.Message + " DataSet ID: " + connectorESDDataSetID.ToString() + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.ERROR);
                    // Any failure in a step undoes every change in the batch, and the error result
                    // is returned instead of thrown.
                    databaseTransaction.Rollback();
                }
                finally
                {
                    // The connection is closed on success and failure alike, and the outer catch
                    // reports connection or open errors.
                    databaseConnection.Close();
                }
            }
            catch (Exception ex)
            {
                //Update the connection message for the logs for a database connection error.
                webResult.message = String.Format(CONNECTOR_LOG_MESSAGE_ERROR_CONNECTION, IMPORT_LABEL) + " Error: " + ex.Message + " DataSet ID: " + connectorESDDataSetID.ToString() + " DataSet File Path: " + dataSetDatabasePath;
                MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, String.Format(CONNECTOR_LOG_MESSAGE_ERROR_CONNECTION, IMPORT_LABEL), "Error: " + ex.Message + " DataSet ID: " + connectorESDDataSetID.ToString() + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.ERROR);
            }

            //Return the result of the connection processing.
            return webResult;
        }

        //*******************************************************************************************
        // * This method is called to process all of the connector configurations and to prepare all
        // * of the sql statements for execution.
        // *******************************************************************************************       
        private void processConfigs(SQLiteConnection databaseConnection, SQLiteTransaction databaseTransaction)
        {
            //Process data fields to be linked to the update statements into the local image database.            
            if (esdImage.configs != null && esdImage.configs.ContainsKey(ESD_CONFIG_DATA_FIELDS))
            {
                string configDataFields = esdImage.configs[ESD_CONFIG_DATA_FIELDS];
                if (configDataFields != null)
                {
                    prepareDatabaseStatements(databaseConnection, databaseTransaction, configDataFields.Split(','));
                    return;
                }
            }
            prepareDatabaseStatements(databaseConnection, databaseTransaction, new string[0]);
        }

        //*******************************************************************************************
        // * This method is used to prepare all image import prepared statements. The import 
        // * statements are relevent to the supplied field names.
        // *******************************************************************************************
        private void prepareDatabaseStatements(SQLiteConnection databaseConnection, SQLiteTransaction databaseTransaction, string[] dataFieldNames)
        {
            //Prepare the insert and update image statements.
            string updateFields = "";

            //Loop through the update fields creating the update sql, matching the input fields to the squizz standard fields.
            for (int i = 0; i < ESDocumentDataSetRecordField.CATEGORY_IMAGE_FIELDS.Length; i++)
            {
                // A field is added at most once per standard field, even if the config names it
                // twice, and config names that match no standard field are dropped without error.
                for (int ii = 0; ii < dataFieldNames.Length; ii++)
                {
                    if (ESDocumentDataSetRecordField.CATEGORY_IMAGE_FIELDS[i].fieldName == dataFieldNames[ii])
                    {
                        // Field names come only from CATEGORY_IMAGE_FIELDS, never from the config
                        // text, so the config cannot put arbitrary text into the SQL; values still
                        // go through placeholders.
                        updateFields += "," + ESDocumentDataSetRecordField.CATEGORY_IMAGE_FIELDS[i].fieldName + " = ?";
                        updateRecordFields.Add(ESDocumentDataSetRecordField.CATEGORY_IMAGE_FIELDS[i]);
                        break;
                    }
                }
            }

            //Prepare all insert and update image statements for the local image database.
            try
            {
                //Prepare insert and update image statements.
                sqlUpdateCategoryImageCommand = new SQLiteCommand(string.Format(updateCategoryImageSQL, updateFields), databaseConnection, databaseTransaction);
                sqlUpdateCategoryImageCommand.Prepare();
                sqlCreateCategoryImageCommand = new SQLiteCommand(createCategoryImageSQL, databaseConnection, databaseTransaction);
                sqlCreateCategoryImageCommand.Prepare();

                //Prepare inactivate statement.
                sqlInactivateCategoryImageCommand = new SQLiteCommand(inactivateCategoryImageString, databaseConnection, databaseTransaction);
                sqlInactivateCategoryImageCommand.Prepare();

                //Prepare select Category Images statements.
                sqlSelectCategoryImageCommand = new SQLiteCommand(selectCategoryImageSQL, databaseConnection, databaseTransaction);
                sqlSelectCategoryImageCommand.Prepare();
                sqlSelectNewCategoryImageCommand = new SQLiteCommand(selectNewRecordSQL, databaseConnection, databaseTransaction);
                sqlSelectNewCategoryImageCommand.Prepare();
                sqlUnUpdateCategoryImageCommand = new SQLiteCommand(unUpdateCategoryImageSQL, databaseConnection, databaseTransaction);
                sqlUnUpdateCategoryImageCommand.Prepare();

                //Prepare statements for selecting new rows.
                sqlSelectNewRecordCommand = new SQLiteCommand(selectNewRecordSQL, databaseConnection, databaseTransaction);
                sqlSelectNewRecordCommand.Prepare();
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to prepare sell unit import into data set database. Error: " + ex.Message, ex);
            }
        }

        //*******************************************************************************************
        // * This method is used to setup anything for the image data set before records are imported.
        // *******************************************************************************************
        private void preRecordProcessing()
        {
            //Load Category Image data into cache and update all the UPDATED = 'N' metadata.
            SQLiteDataReader reader;
            // The cache must be loaded before records are processed, since an image missing from
            // it is inserted as new.
            reader = sqlSelectCategoryImageCommand.ExecuteReader();
            while (reader.Read())
            {
                // Rows with a null ID or key are left out of the cache, so they are never
                // inactivated by a full transfer.
                if (!reader.IsDBNull(0) && !reader.IsDBNull(1))
                {
                    // Keys are upper-cased here and at every lookup, so keys differing only in
                    // letter case map to one entry and the last row read wins.
                    imageKeys[reader.GetString(1).ToUpper()] = reader.GetInt32(0);
                }
            }
            reader.Close();
            // Every row, including those with an empty key, is marked not updated before the batch
            // is applied; only rows the batch touches are set back to 'Y'.
            sqlUnUpdateCategoryImageCommand.ExecuteNonQuery();
        }

        //*******************************************************************************************
        // * This method is used to process the image records into local image database.
        // *******************************************************************************************
        private void processRecords()
        {
            //Check the image document is not null and has image records.
            if (esdImage != null && esdImage.dataRecords != null)
            {
                //Loop through each import into the local image database.
                int updateCount = 0;
                foreach (ESDRecordImage image in esdImage.dataRecords)
                {
                    //Updated count.
                    updateCount++;

                    //Check if the image key is set.
                    if (String.IsNullOrWhiteSpace(image.keyImageID))
                    {
                        continue;
                    }

                    //Get the dataSetImageID if it exists and store internally.
                    int dataSetImageID = 0;
                    // The cache keys are stored upper-cased, so the lookup is case-insensitive; a
                    // key missing from the cache leaves dataSetImageID at 0, which is taken to
                    // mean insert.
                    imageKeys.TryGetValue(image.keyImageID.ToUpper(), out dataSetImageID);

                    //Check if the image is already updated.
                    if (imageUpdatedKeys.ContainsKey(image.keyImageID.ToUpper()))
                    {
                        continue;
                    }

                    //Get the insert or update keys for the image.
                    if (dataSetImageID == 0)
                    {
                        //Insert and store the image ID for updating.
                        sqlCreateCategoryImageCommand.Parameters.Clear();
                        sqlCreateCategoryImageCommand.Parameters.AddWithValue("@param1", image.keyImageID);
                        // An insert that does not add exactly one row aborts the batch; the throw
                        // rolls back everything done so far.
                        if (sqlCreateCategoryImageCommand.ExecuteNonQuery() == 1)
                        {
                            // last_insert_rowid returns the row ID from the insert just run on
                            // this connection, which becomes the row's dataSetCategoryImageID used
                            // by the update below.
                            dataSetImageID = Convert.ToInt32(sqlSelectNewCategoryImageCommand.ExecuteScalar());
                            imageKeys.Add(image.keyImageID.ToUpper(), dataSetImageID);
                        }
                        else
                        {
                            throw new Exception(String.Format(CONNECTOR_LOG_MESSAGE_ERROR_IMPORT, IMPORT_LABEL, updateCount));
                        }
                    }

                    //Loop through all update fields and update the image values.
                    int fieldCount = 1;
                    foreach (ESDocumentDataSetRecordField updateRecordField in updateRecordFields)
                    {
                        try
                        {
                            switch (updateRecordField.fieldName)
                            {
                                case "keyImageID":
                                    // A null record value falls back to the field's default;
                                    // ordering and isPrimary are bound directly with no default.
                                    sqlUpdateCategoryImageCommand.Parameters.AddWithValue("@param" + fieldCount.ToString(), image.keyImageID != null ? image.keyImageID : updateRecordField.defaultValue);
                                    break;
                                case "keyCategoryID":
                                    sqlUpdateCategoryImageCommand.Parameters.AddWithValue("@param" + fieldCount.ToString(), image.keyCategoryID != null ? image.keyCategoryID : updateRecordField.defaultValue);
                                    break;
                                case "imageFullFilePath":
                                    sqlUpdateCategoryImageCommand.Parameters.AddWithValue("@param" + fieldCount.ToString(), image.imageFullFilePath != null ? image.imageFullFilePath : updateRecordField.defaultValue);
                                    break;
                                case "title":
                                    sqlUpdateCategoryImageCommand.Parameters.AddWithValue("@param" + fieldCount.ToString(), image.title != null ? image.title : updateRecordField.defaultValue);
                                    break;
                                case "description":
                                    sqlUpdateCategoryImageCommand.Parameters.AddWithValue("@param" + fieldCount.ToString(), image.description != null ? image.description : updateRecordField.defaultValue);
                                    break;
                                case "ordering":
                                    sqlUpdateCategoryImageCommand.Parameters.AddWithValue("@param" + fieldCount.ToString(), image.ordering);
                                    break;
                                case "isPrimary":
                                    sqlUpdateCategoryImageCommand.Parameters.AddWithValue("@param" + fieldCount.ToString(), image.isPrimary);
                                    break;
                                default:
                                    // A field in updateRecordFields with no case here stops the
                                    // whole import rather than leaving its placeholder unbound.
                                    throw new Exception("Unsupported image field.");
                            }
                            fieldCount++;
                        }
                        catch (Exception ex)
                        {
                            throw new Exception(String.Format(CONNECTOR_LOG_MESSAGE_ERROR_UPDATE_UNKNOWN_RECORD_FIELD, IMPORT_LABEL, ex.Message, updateCount, updateRecordField.fieldName));
                        }
                    }

                    //Execute the update command.
                    sqlUpdateCategoryImageCommand.Parameters.AddWithValue("@param" + fieldCount.ToString(), dataSetImageID);
                    // Each update must touch at least one row, and the parameters are cleared only
                    // on success, so a failed update leaves the parameters set but throws and
                    // rolls back the batch anyway.
                    if (sqlUpdateCategoryImageCommand.ExecuteNonQuery() > 0)
                    {
                        sqlUpdateCategoryImageCommand.Parameters.Clear();
                        // Moving the key out of imageKeys is what keeps this image from being
                        // inactivated in post-processing, since imageKeys ends up holding only the
                        // images absent from the batch.
                        imageKeys.Remove(image.keyImageID.ToUpper());
                        imageUpdatedKeys.Add(image.keyImageID.ToUpper(), dataSetImageID);
                    }
                    else
                    {
                        throw new Exception(String.Format(CONNECTOR_LOG_MESSAGE_ERROR_UPDATE_UNKNOWN_RECORD_FIELD, IMPORT_LABEL, updateCount, dataSetImageID));
                    }
                }
            }
        }

        //*******************************************************************************************
        // * This method is used to cleanup after importing the image data.
        // *******************************************************************************************
        private void postRecordProcessing()
        {
            //Get all non-updated keys and inactivate.
            if (dataTransferMode == "COMPLETE")
            {
                try
                {
                    //Loop through all images that has not been updated.
                    foreach (int dataSetCategoryImageID in imageKeys.Values)
                    {
                        //Update the categoryImageID in the input query and execute.
                        sqlInactivateCategoryImageCommand.Parameters.Clear();
                        sqlInactivateCategoryImageCommand.Parameters.AddWithValue("@param1", dataSetCategoryImageID);
                        sqlInactivateCategoryImageCommand.ExecuteNonQuery();
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception(string.Format(CONNECTOR_LOG_MESSAGE_ERROR_DEACTIVATE_RECORDS, IMPORT_LABEL, ex.Message), ex);
                }
            }
        }
    }
}
