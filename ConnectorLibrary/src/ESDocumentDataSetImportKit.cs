using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Text;

using EcommerceStandardsDocuments;

namespace ConnectorLibrary
{
    /// <summary>
    /// Imports kit component links from the document into product_kit_component, keyed by the
    /// (component, kit) product ID pair and matched case-insensitively.
    /// </summary>
    class ESDocumentDataSetImportKit : ESDocumentDataSetImport
    {
        #region Properties

        /// <summary>
        /// Filled by prepareDatabaseStatements in the same order as the SET placeholders, so the
        /// parameter binding in processRecords lines up with the update SQL.
        /// </summary>
        private List<ESDocumentDataSetRecordField> updateRecordFields = new List<ESDocumentDataSetRecordField>();
        /// <summary>
        /// Only "COMPLETE" triggers deactivation of links that were not imported; any other value
        /// leaves them untouched.
        /// </summary>
        private string dataTransferMode = "COMPLETE";
        
        private ESDocumentKit esdKit;

        private SQLiteCommand sqlUpdateKitCommand;
        private SQLiteCommand sqlCreateKitCommand;
        private SQLiteCommand sqlInactivateKitCommand;
        private SQLiteCommand sqlSelectKitCommand;
        private SQLiteCommand sqlSelectNewKitCommand;
        private SQLiteCommand sqlUnUpdateKitCommand;
        private SQLiteCommand sqlSelectNewRecordCommand;
        private SQLiteCommand sqlSelectProductCommand;

        /// <summary>
        /// Existing links loaded at start, keyed as (component ID, kit ID) in upper case. Entries
        /// are removed as they are updated, so whatever remains after processRecords was absent
        /// from the import.
        /// </summary>
        private Dictionary<Tuple<string, string>, int> kitKeys = new Dictionary<Tuple<string, string>, int>();
        /// <summary>
        /// Pairs already written in this run, used to skip a pair that appears more than once in
        /// the document.
        /// </summary>
        private Dictionary<Tuple<string, string>, int> kitUpdatedKeys = new Dictionary<Tuple<string, string>, int>();

        /// <summary>
        /// Upper-cased product key to row ID. A link is only written when both of its products are
        /// present here.
        /// </summary>
        private Dictionary<string, int> productKeys = new Dictionary<string, int>();

        public const string IMPORT_LABEL = "Kit";
        /// <summary>
        /// Column order matters: preRecordProcessing reads column 1 as the component and column 2
        /// as the kit, matching the tuple order used in processRecords.
        /// </summary>
        private const string selectKitSQL = "SELECT dataSetProductKitComponentID, keyComponentProductID, keyKitProductID FROM product_kit_component WHERE keyComponentProductID!='' AND keyKitProductID != ''";
        /// <summary>
        /// STRFTIME('%s') gives whole seconds since the Unix epoch, so multiplying by 1000 stores
        /// milliseconds at one-second resolution; for example, 1700000000 seconds becomes
        /// 1700000000000.
        /// </summary>
        private const string createKitSQL = "INSERT INTO product_kit_component (keyComponentProductID, keyKitProductID, createdDateTime, lastModifiedDateTime, isActive, isUpdated) VALUES (?,?,STRFTIME('%s', 'now') * 1000, STRFTIME('%s', 'now') * 1000, 'Y','Y')";
        /// <summary>
        /// {0} receives the optional ",field = ?" list, so the row ID placeholder is always the
        /// last one bound.
        /// </summary>
        private const string updateKitSQL = "UPDATE product_kit_component SET lastModifiedDateTime=STRFTIME('%s', 'now') * 1000, isActive='Y', isUpdated='Y' {0} WHERE dataSetProductKitComponentID = ?";
        private const string selectNewRecordSQL = "SELECT last_insert_rowid()";
        private const string inactivateKitString = "UPDATE product_kit_component SET IsActive='N', isUpdated='N' WHERE dataSetProductKitComponentID = ?";
        /// <summary>
        /// Clears the flag on every row before records are processed, so afterwards only links
        /// written by this import carry isUpdated='Y'.
        /// </summary>
        private const string unUpdateKitSQL = "UPDATE product_kit_component SET isUpdated='N'";
        private const string selectProductSQL = "SELECT dataSetProductID, keyProductID FROM product WHERE keyProductID!=''";


        #endregion Properties

        #region Constructor/Destructor

        /// <summary>
        /// dataTransferMode decides whether links missing from the document are deactivated after
        /// the import.
        /// </summary>
        public ESDocumentDataSetImportKit(int connectorESDDataSetID, string dataSetDatabasePath, ESDocumentKit esdKit, string dataTransferMode)
        {
            this.connectorESDDataSetID = connectorESDDataSetID;
            this.dataSetDatabasePath = dataSetDatabasePath;
            this.esdKit = esdKit;

            this.dataTransferMode = dataTransferMode;
        } //Constructor

        #endregion Constructor/Destructor

        #region Data Import Function

        /// <summary>
        /// Runs every step inside one transaction. Any exception rolls back all inserts, updates
        /// and deactivations, so the data set is never left part-imported.
        /// </summary>
        public WebResultHTTPResponse runImport()
        {
            WebResultHTTPResponse result = new WebResultHTTPResponse(WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING, "Unable to save the kit component data to the data set.");

            try
            {
                MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, string.Format(CONNECTOR_LOG_MESSAGE_ATTEMPT_IMPORT_DATA, IMPORT_LABEL), "DataSet ID: " + this.connectorESDDataSetID.ToString() + " DataSet File Path: " + this.dataSetDatabasePath, MessageLogEvent.DEBUG);

                SQLiteConnection databaseConnection = new SQLiteConnection("Data Source=" + this.dataSetDatabasePath);
                databaseConnection.Open();
                SQLiteTransaction databaseTransaction = databaseConnection.BeginTransaction();
                try
                {
                    //Process the config values for the dataset database
                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_PROCESS_CONFIGS, "DataSet ID: " + this.connectorESDDataSetID.ToString() + " DataSet File Path: " + this.dataSetDatabasePath, MessageLogEvent.DEBUG);
                    // This must run first because it prepares the commands that every later step
                    // uses.
                    this.processConfigs(databaseConnection, databaseTransaction);

                    //Load the existing kit and product keys from the dataset database.
                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_PRE_PROCESS, "DataSet ID: " + this.connectorESDDataSetID.ToString() + " DataSet File Path: " + this.dataSetDatabasePath, MessageLogEvent.DEBUG);
                    // Key caches must be loaded before records are processed, since they decide
                    // between insert and update.
                    this.preRecordProcessing();

                    //Write the kit record data into the dataset database.
                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_PROCESS, "DataSet ID: " + this.connectorESDDataSetID.ToString() + " DataSet File Path: " + this.dataSetDatabasePath, MessageLogEvent.DEBUG);
                    this.processRecords();

                    //Deactivate the kit records that were not imported if required.
                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_POST_PROCESS, "DataSet ID: " + this.connectorESDDataSetID.ToString() + " DataSet File Path: " + this.dataSetDatabasePath, MessageLogEvent.DEBUG);
                    // Relies on processRecords having removed every imported pair from kitKeys.
                    this.postRecordProcessing();

                    //If we got to write the kit records then we should be good to commit the changes to the dataset database.
                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_COMMIT_CHANGES, "DataSet ID: " + this.connectorESDDataSetID.ToString() + " DataSet File Path: " + this.dataSetDatabasePath, MessageLogEvent.DEBUG);
                    databaseTransaction.Commit();

                    //And say that we were successful.
                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, string.Format(CONNECTOR_LOG_MESSAGE_IMPORT_SUCCESS, IMPORT_LABEL), "DataSet ID: " + this.connectorESDDataSetID.ToString() + " DataSet File Path: " + this.dataSetDatabasePath, MessageLogEvent.INFO);
                    result.resultStatus = WebResultConstants.RESULT_SUCCESS;
                    result.message = CONNECTOR_LOG_MESSAGE_DATA_PROCESSED;
                } //End try
                catch (Exception ex)
                {
                    result.message = string.Format(CONNECTOR_LOG_MESSAGE_ERROR_IMPORT, IMPORT_LABEL) + " Error: " + ex.Message + " DataSet ID: " + this.connectorESDDataSetID.ToString() + " DataSet File Path: " + this.dataSetDatabasePath;
                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, string.Format(CONNECTOR_LOG_MESSAGE_ERROR_IMPORT, IMPORT_LABEL), "Error: " + ex.Message + " DataSet ID: " + this.connectorESDDataSetID.ToString() + " DataSet File Path: " + this.dataSetDatabasePath, MessageLogEvent.ERROR);
                    // Rollback runs before the finally block closes the connection.
                    databaseTransaction.Rollback();
                }
                finally
                {
                    databaseConnection.Close();
                }
            } //End try
            catch (Exception ex)
            {
                result.message = string.Format(CONNECTOR_LOG_MESSAGE_ERROR_CONNECTION, IMPORT_LABEL) + " Error: " + ex.Message + " DataSet ID: " + this.connectorESDDataSetID.ToString() + " DataSet File Path: " + this.dataSetDatabasePath;
                MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, string.Format(CONNECTOR_LOG_MESSAGE_ERROR_CONNECTION, IMPORT_LABEL), "Error: " + ex.Message + " DataSet ID: " + this.connectorESDDataSetID.ToString() + " DataSet File Path: " + this.dataSetDatabasePath, MessageLogEvent.ERROR);
            }

            return result;
        } //runImport

        /// <summary>
        /// This function goes through any other documents under the ESD and checks the configed on them.  
        /// If there are any config settings that are to be used by the connector then we use user them to adust the import process.
        /// 
        /// An example would be the 'dataFields' config that could let us know not only what record fields where sent but also the order that 
        /// they where sent in.  We would then use this data to arrange the data fields to import into the database.  Since part of the SDK is to 
        /// allow people to make their own fields we need the extra overhead to all to accept the data field as part of the config instead of it 
        /// having it's own properties if we added it to the ESD_RECORD_FIELD array.
        /// </summary>
        /// <param name="databaseConnection">Connection to the database</param>
        /// <param name="databaseTransaction">Database transaction to bind to the SQL commands</param>
        private void processConfigs(SQLiteConnection databaseConnection, SQLiteTransaction databaseTransaction)
        {
            string[] dataFieldNames = new string[0];
            if (this.esdKit.configs != null)
            {
                if (this.esdKit.configs.ContainsKey(ESD_CONFIG_DATA_FIELDS))
                {
                    string fieldsValue = this.esdKit.configs[ESD_CONFIG_DATA_FIELDS];
                    if (fieldsValue != null)
                    {
                        // No whitespace is trimmed, so "quantity, ordering" will not match "
                        // ordering" and that field is left out of the update.
                        dataFieldNames = fieldsValue.Split(',');
                    }
                }
            } 
            this.prepareDatabaseStatements(databaseConnection, databaseTransaction, dataFieldNames);
        } //End function 'processConfig'

        /// <summary>
        /// This function first determines what fields to import into the database.  This import system is not flexible like the ESD system is.  As a result if you add a field 
        /// to the ESD record then this connector will ignore it unless you add it's functionality here and into the database updates
        /// 
        /// Then it prepares the setup of the different databasing SQL calls so that they can be prepared ahead of time and called
        /// repeatedly without the need of a prepare function call each iteration.
        /// </summary>
        /// <param name="databaseConnection">Connection to the database</param>
        /// <param name="databaseTransaction">Database transaction to bind to the SQL commands</param>
        /// <param name="dataFieldNames">Any additional fields to adust the update process on</param>
        private void prepareDatabaseStatements(SQLiteConnection databaseConnection, SQLiteTransaction databaseTransaction, string[] dataFieldNames)
        {
            string fieldInsert = "";

            /*
             * Get the kit component fields to determine if they where chosen as
             * config setting fields.  If they where then we add them into the list 
             * of fields to import and into the update database call.
             */
            for (int i = 0; i < ESDocumentDataSetRecordField.PRODUCT_KIT_COMPONENT_FIELDS.Length; i++)
            {
                for (int j = 0; j < dataFieldNames.Length; j++)
                {
                    if (ESDocumentDataSetRecordField.PRODUCT_KIT_COMPONENT_FIELDS[i].fieldName == dataFieldNames[j])
                    {
                        // For example, configs naming ordering and quantity give ",ordering =
                        // ?,quantity = ?" when ordering comes first in the known list.
                        fieldInsert += "," + ESDocumentDataSetRecordField.PRODUCT_KIT_COMPONENT_FIELDS[i].fieldName + " = ?";
                        this.updateRecordFields.Add(ESDocumentDataSetRecordField.PRODUCT_KIT_COMPONENT_FIELDS[i]);
                        break;
                    }
                }
            }

            try
            {
                // Each command is bound to the open transaction so its writes commit or roll back
                // with the rest of the import.
                this.sqlUpdateKitCommand = new SQLiteCommand(String.Format(updateKitSQL, fieldInsert), databaseConnection, databaseTransaction);
                this.sqlUpdateKitCommand.Prepare();

                this.sqlCreateKitCommand = new SQLiteCommand(createKitSQL, databaseConnection, databaseTransaction);
                this.sqlCreateKitCommand.Prepare();

                this.sqlInactivateKitCommand = new SQLiteCommand(inactivateKitString, databaseConnection, databaseTransaction);
                this.sqlInactivateKitCommand.Prepare();

                this.sqlSelectKitCommand = new SQLiteCommand(selectKitSQL, databaseConnection, databaseTransaction);
                this.sqlSelectKitCommand.Prepare();

                this.sqlSelectNewKitCommand = new SQLiteCommand(selectNewRecordSQL, databaseConnection, databaseTransaction);
                this.sqlSelectNewKitCommand.Prepare();

                this.sqlUnUpdateKitCommand = new SQLiteCommand(unUpdateKitSQL, databaseConnection, databaseTransaction);
                this.sqlUnUpdateKitCommand.Prepare();

                this.sqlSelectNewRecordCommand = new SQLiteCommand(selectNewRecordSQL, databaseConnection, databaseTransaction);
                this.sqlSelectNewRecordCommand.Prepare();

                this.sqlSelectProductCommand = new SQLiteCommand(selectProductSQL, databaseConnection, databaseTransaction);
                this.sqlSelectProductCommand.Prepare();
            } //End try
            catch (Exception e)
            {
                // Wrapping keeps the inner exception while giving runImport a readable message.
                throw new Exception("Unable to prepare sell unit import into data set database. Error: " + e.Message, e);
            } //End catch
        } //End function 'prepareDatabaseStatements

        private void preRecordProcessing()
        {
            SQLiteDataReader rdr = this.sqlSelectKitCommand.ExecuteReader();
            while (rdr.Read())
            {
                if (!rdr.IsDBNull(0) && !rdr.IsDBNull(1))
                {
                    // Upper-casing here and in processRecords makes the pair lookup ignore case.
                    this.kitKeys[new Tuple<string, string>(rdr.GetString(1).ToUpper(), rdr.GetString(2).ToUpper())] = rdr.GetInt32(0);
                }
            }
            rdr.Close();

            rdr = this.sqlSelectProductCommand.ExecuteReader();
            while (rdr.Read())
            {
                if (!rdr.IsDBNull(0) && !rdr.IsDBNull(1))
                {
                    // If two products differ only by case, the last row read wins.
                    this.productKeys[rdr.GetString(1).ToUpper()] = rdr.GetInt32(0);
                }
            }
            rdr.Close();

            // Must run after the reads and before any inserts or updates so the isUpdated flags
            // reflect only this run.
            this.sqlUnUpdateKitCommand.ExecuteNonQuery();
        } //End function 'preRecordProcessing'

        private void processRecords()
        {
            if (esdKit != null && this.esdKit.dataRecords != null)
            {
                int recordCount = 0;
                foreach (ESDRecordKitComponent kitComponent in esdKit.dataRecords)
                {
                    recordCount++;

                    // Records missing either key are skipped silently and do not stop the import.
                    if ((kitComponent.keyComponentProductID != null && kitComponent.keyComponentProductID != "") &&
                        (kitComponent.keyKitProductID != null && kitComponent.keyKitProductID != ""))
                    {
                        // Links that name an unknown product are skipped. Any existing row for
                        // that pair stays in kitKeys, so a complete transfer deactivates it.
                        if (this.productKeys.ContainsKey(kitComponent.keyComponentProductID.ToUpper()) && this.productKeys.ContainsKey(kitComponent.keyKitProductID.ToUpper()))
                        {
                            int kitKey = 0;
                            Tuple<string, string> kitPair = new Tuple<string, string>(kitComponent.keyComponentProductID.ToUpper(), kitComponent.keyKitProductID.ToUpper());
                            // A miss leaves kitKey at 0, which is treated below as having no
                            // existing row; SQLite rowids assigned automatically start at 1.
                            this.kitKeys.TryGetValue(kitPair, out kitKey);
                            // A second occurrence of the same pair in the document is ignored, so
                            // the first record's values stick.
                            if (this.kitUpdatedKeys.ContainsKey(kitPair) == false)
                            {
                                if (kitKey == 0)
                                {
                                    // Placeholders are positional, so the parameter name only
                                    // needs to be unique; binding follows the order parameters are
                                    // added.
                                    this.sqlCreateKitCommand.Parameters.Clear();
                                    this.sqlCreateKitCommand.Parameters.AddWithValue("@param1", kitComponent.keyComponentProductID);
                                    this.sqlCreateKitCommand.Parameters.AddWithValue("@param2", kitComponent.keyKitProductID);
                                    if (this.sqlCreateKitCommand.ExecuteNonQuery() == 1)
                                    {
                                        // last_insert_rowid on the same connection returns the row
                                        // just inserted, and the new key is then updated like an
                                        // existing one.
                                        kitKey = Convert.ToInt32(this.sqlSelectNewKitCommand.ExecuteScalar());
                                        this.kitKeys.Add(kitPair, kitKey);
                                        
                                    }
                                    else
                                    {
                                        throw new Exception(string.Format(CONNECTOR_LOG_MESSAGE_ERROR_IMPORT, IMPORT_LABEL, recordCount));
                                    }
                                }

                                // Parameter numbering starts at 1 and follows updateRecordFields,
                                // matching the placeholder order built into the update SQL.
                                int paramCount = 1;
                                foreach (ESDocumentDataSetRecordField recordField in this.updateRecordFields)
                                {
                                    try
                                    {
                                        switch (recordField.fieldName)
                                        {
                                            case "keyComponentProductID": this.sqlUpdateKitCommand.Parameters.AddWithValue("@param" + paramCount.ToString(), kitComponent.keyComponentProductID != null ? kitComponent.keyComponentProductID : recordField.defaultValue); break;
                                            case "keyKitProductID": this.sqlUpdateKitCommand.Parameters.AddWithValue("@param" + paramCount.ToString(), kitComponent.keyKitProductID != null ? kitComponent.keyKitProductID : recordField.defaultValue); break;
                                            // ordering and quantity are bound without a default
                                            // value.
                                            case "ordering": this.sqlUpdateKitCommand.Parameters.AddWithValue("@param" + paramCount.ToString(), kitComponent.ordering); break;
                                            case "quantity": this.sqlUpdateKitCommand.Parameters.AddWithValue("@param" + paramCount.ToString(), kitComponent.quantity); break;
                                            default: throw new Exception("Unsupported kit component field.");
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // Wraps any binding failure, including an unlisted field
                                        // name, with the record number and field name.
                                        throw new Exception(string.Format(CONNECTOR_LOG_MESSAGE_ERROR_UPDATE_UNKNOWN_RECORD_FIELD, IMPORT_LABEL, ex.Message, recordCount, recordField.fieldName));
                                    }

                                    paramCount++;
                                } //End foreach field loop

                                //Now add the key of the kit record that is being updated.
                                this.sqlUpdateKitCommand.Parameters.AddWithValue("@param" + paramCount.ToString(), kitKey);
                                // Zero affected rows means the key no longer matches a row, and
                                // this aborts the whole import.
                                if (this.sqlUpdateKitCommand.ExecuteNonQuery() > 0)
                                {
                                    // Parameters must be cleared before the next record, or new
                                    // values would be appended after the old ones.
                                    this.sqlUpdateKitCommand.Parameters.Clear();

                                    // Moving the pair out of kitKeys keeps it from being
                                    // deactivated, and moving it into kitUpdatedKeys blocks
                                    // duplicates.
                                    this.kitKeys.Remove(kitPair);
                                    this.kitUpdatedKeys.Add(kitPair, kitKey);
                                }
                                else
                                {
                                    throw new Exception(string.Format(CONNECTOR_LOG_MESSAGE_ERROR_UPDATE_UNKNOWN_RECORD_FIELD, IMPORT_LABEL, recordCount, kitKey));
                                }
                            } //End dealing with kit record if this is not a duplicate kit pair
                        } //End check to see if we have a valid key to import from the database
                    } //End validating we have a key value present.
                } //End record for loop
            } //End check to make sure the kit is not null
        } //End function 'processRecords'

        /// <summary>
        /// This function checks the data transfer mode variable to determine what post work needs to happen.  If we are doing a full export then we inactivate all the
        /// kit records left that are not within the import at this time.  This function will assume that if import processing has been called already that
        /// the kit keys left over are the ones that were not updated.
        /// </summary>
        private void postRecordProcessing()
        {
            if (this.dataTransferMode == "COMPLETE")
            {
                try
                {
                    // Every link left in kitKeys was either absent from the document or skipped
                    // because a product was missing.
                    foreach(int kitKey in this.kitKeys.Values)
                    {
                        this.sqlInactivateKitCommand.Parameters.Clear();
                        this.sqlInactivateKitCommand.Parameters.AddWithValue("@param1", kitKey);
                        this.sqlInactivateKitCommand.ExecuteNonQuery();
                    }
                } //End try
                catch (Exception ex)
                {
                    throw new Exception(string.Format(CONNECTOR_LOG_MESSAGE_ERROR_DEACTIVATE_RECORDS, IMPORT_LABEL, ex.Message), ex);
                } //End catch
            } //End check to see if we are supposed to be closing off all the other kit rows
        } //End function 'postRecordProcessing'

        #endregion Data Import Function 
    } //End class 'ESDocumentDataSetImportKit'
}
