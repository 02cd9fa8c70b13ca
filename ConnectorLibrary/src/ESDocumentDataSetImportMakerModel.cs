using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SQLite;
using EcommerceStandardsDocuments;
using ConnectorLibrary;

namespace ConnectorLibrary
{
    /// <summary>
    /// Provides the module functionality for importing a maker model EDS document to a connector data set.
    /// </summary>
    public class ESDocumentDataSetImportMakerModel : ESDocumentDataSetImport
    {
        /// <summary>
        /// The maker model document that can be imported to the data set database.
        /// </summary>
        private ESDocumentMakerModel esdMakerModel;

        //
        // Prepared SQLite commands.
        //
        /// <summary>
        /// The maker model update SQL command.
        /// </summary>
        private SQLiteCommand sqlUpdateMakerModelCommand;
        /// <summary>
        /// The maker model create SQL command.
        /// </summary>
        private SQLiteCommand sqlCreateMakerModelCommand;
        /// <summary>
        /// The inactive maker model update SQL command.
        /// </summary>
        private SQLiteCommand sqlInactivateMakerModelCommand;
        /// <summary>
        /// The maker model select SQL command.
        /// </summary>
        private SQLiteCommand sqlSelectMakerModelCommand;
        /// <summary>
        /// The new record select SQL command.
        /// </summary>
        private SQLiteCommand sqlSelectNewRecordCommand;
        /// <summary>
        /// The mark not updated maker model records SQL command.
        /// </summary>
        private SQLiteCommand sqlUnUpdateMakerModelCommand;

        /// <summary>
        /// The maker model attribute value SQL select command.
        /// </summary>
        private SQLiteCommand selectMakerModelAttributeValueCommand;
        /// <summary>
        /// The string based maker model attribute value SQL create command.
        /// </summary>
        private SQLiteCommand createMakerModelAttributeStringValueCommand;
        /// <summary>
        /// The number based maker model attribute value SQL create command.
        /// </summary>
        private SQLiteCommand createMakerModelAttributeNumberValueCommand;
        /// <summary>
        /// The maker model attribute value SQL update command.
        /// </summary>
        private SQLiteCommand updateMakerModelAttributeValueCommand;
        /// <summary>
        /// The maker model attribute value inactivate SQL command.
        /// </summary>
        private SQLiteCommand inactivateMakerModelAttributeValueCommand;
        /// <summary>
        /// The mark not updated maker model attribute value records SQL command.
        /// </summary>
        private SQLiteCommand unUpdateMakerModelAttributeValueCommand;

        /// <summary>
        /// The attribute profile ID select SQL command.
        /// </summary>
        private SQLiteCommand selectAttributeProfileCommand;
        /// <summary> 	
        /// The attribute ID select SQL command.
        /// </summary> 	
        private SQLiteCommand selectAttributeCommand;

        //
        // The default maker model import parameters.
        //
        /// <summary>
        /// The IMPORT_LABEL used in the maker model import processing.
        /// </summary>
        public new const string IMPORT_LABEL = "MakerModel";
        /// <summary>
        /// The import record label use for maker models attribute value imports.
        /// </summary>
        public const string IMPORT_RECORD_MAKER_MODEL_ATTRIBUTE_VALUE_LABEL = "Maker Model Attribute Value";

        // 
        // The data set database SQL for the maker model processing.
        // 
        /// <summary>
        /// The maker model select SQL.
        /// </summary>
        private const string selectMakerModelSQL = "SELECT dataSetMakerModelID, keyMakerModelID FROM maker_model WHERE keyMakerModelID!=''";
        /// <summary> 	
        /// The maker model create SQL.
        /// </summary> 	
        private const string createMakerModelSQL = "INSERT INTO maker_model (keyMakerModelID, createdDateTime, lastModifiedDateTime, isActive, isUpdated) VALUES (?,STRFTIME('%s', 'now') * 1000, STRFTIME('%s', 'now') * 1000, 'Y','Y')";
        /// <summary> 	
        /// The maker model update SQL.
        /// </summary> 	
        private const string updateMakerModelSQL = "UPDATE maker_model SET lastModifiedDateTime=STRFTIME('%s', 'now') * 1000, isActive='Y', isUpdated='Y' {0} WHERE dataSetMakerModelID = ?";
        /// <summary> 	
        /// The new maker model record ID create SQL.
        /// </summary> 	
        private const string selectNewRecordSQL = "SELECT last_insert_rowid()";
        /// <summary> 	
        /// The inactive maker model update SQL.
        /// </summary>
        private const string inactivateMakerModelString = "UPDATE maker_model SET IsActive='N', isUpdated='N' WHERE dataSetMakerModelID = ?";
        /// <summary> 	
        /// The unprocessed maker model records SQL command.
        /// </summary> 	
        private const string unUpdateMakerModelSQL = "UPDATE maker_model SET isUpdated='N'";

        /// <summary> 		
        /// The maker model attribute values select SQL. 		
        /// </summary> 	
        private const string selectMakerModelAttributeValueSQL = "SELECT dataSetMakerModelAttributeValueID, maker_model_attribute_value.keyAttributeProfileID, maker_model_attribute_value.keyAttributeID, keyMakerModelID, dataType, numberValue, stringValue FROM maker_model_attribute_value INNER JOIN attribute ON (attribute.keyAttributeID = maker_model_attribute_value.keyAttributeID) WHERE maker_model_attribute_value.keyAttributeProfileID!='' AND maker_model_attribute_value.keyAttributeID!='' AND keyMakerModelID!=''";
        /// <summary> 	
        /// The string maker model attribute value create SQL. 	
        /// </summary> 	
        private const string createMakerModelAttributeStringValueSQL = "INSERT INTO maker_model_attribute_value (keyAttributeProfileID, keyAttributeID, keyMakerModelID, stringValue, createdDateTime, lastModifiedDateTime, isActive, isUpdated) VALUES (?, ?, ?, ?, STRFTIME('%s', 'now') * 1000, STRFTIME('%s', 'now') * 1000, 'Y', 'Y')";
        /// <summary> 	
        /// The number maker model attribute value create SQL. 	
        /// </summary> 	
        private const string createMakerModelAttributeNumberValueSQL = "INSERT INTO maker_model_attribute_value (keyAttributeProfileID, keyAttributeID, keyMakerModelID, numberValue, createdDateTime, lastModifiedDateTime, isActive, isUpdated) VALUES (?, ?, ?, ?, STRFTIME('%s', 'now') * 1000, STRFTIME('%s', 'now') * 1000, 'Y', 'Y')";
        /// <summary> 	
        /// The maker model attribute value update SQL. 	
        /// </summary> 	
        private const string updateMakerModelAttributeValueSQL = "UPDATE maker_model_attribute_value SET lastModifiedDateTime=STRFTIME('%s', 'now') * 1000, isActive='Y', isUpdated='Y' WHERE dataSetMakerModelAttributeValueID = ?";
        /// <summary> 		
        /// The inactive maker model attribute value update SQL. 	
        /// </summary> 	
        private const string inactivateMakerModelAttributeValueSQL = "UPDATE maker_model_attribute_value SET IsActive='N', isUpdated='N' WHERE dataSetMakerModelAttributeValueID = ?";
        /// <summary> 	
        /// The unprocessed maker model attribute value records SQL command. 	
        /// </summary>
        private const string unUpdateMakerModelAttributeValueSQL = "UPDATE maker_model_attribute_value SET isUpdated='N'";

        /// <summary> 	
        /// The attribute profile select SQL. 	
        /// </summary> 	
        private const string selectAttributeProfileSQL = "SELECT dataSetAttributeProfileID, keyAttributeProfileID FROM attribute_profile WHERE keyAttributeProfileID!=''";
        /// <summary> 	
        /// The attribute select SQL. 	
        /// </summary> 	
        private const string selectAttributeSQL = "SELECT dataSetAttributeID, keyAttributeID, dataType FROM attribute WHERE keyAttributeID!=''";

        /// <summary>
        /// Collecting the record fields within the maker model EDS document that will be imported to the data sdet database
        /// </summary>
        private List<ESDocumentDataSetRecordField> updateMakerModelRecordFields = new List<ESDocumentDataSetRecordField>();
        /// <summary> 
        /// Collecting the record fields within the maker model EDS document that will be imported to the data sdet database in the parent stock data table
        /// </summary> 
        private List<ESDocumentDataSetRecordField> updateMakerModelStockRecordFields = new List<ESDocumentDataSetRecordField>();

        /// <summary>
        /// The data transfer mode used when bringing records from a remote location (System).
        /// </summary>
        private string dataTransferMode = "COMPLETE";

        /// <summary> 
        /// The maker model key data set ID collection.
        /// </summary> 
        private Dictionary<string, int> makerModelKeys = new Dictionary<string, int>();
        /// <summary> 
        /// The maker model updated key data set ID collection.
        /// </summary> 
        private Dictionary<string, int> makerModelUpdatedKeys = new Dictionary<string, int>();
        /// <summary> 
        /// The attribute profile key collection.
        /// </summary> 
        private Dictionary<string, int> attributeProfileKeys = new Dictionary<string, int>();
        /// <summary> 
        /// The attribute key collection.
        /// </summary> 
        private Dictionary<string, int> attributeKeys = new Dictionary<string, int>();
        /// <summary> 
        ///  The attribute data type collection (STRING or NUMBER)
        /// </summary> 
        private Dictionary<string, string> attributeDataTypeKeys = new Dictionary<string, string>();
        /// <summary> 
        /// The maker model attribute value string key data collection. 
        /// </summary> 
        private Dictionary<Tuple<string, string, string, string>, int> makerModelAttributeStringValueKeys = new Dictionary<Tuple<string, string, string, string>, int>();
        /// <summary> 
        /// The maker model attribute value string key updated data collection. 
        /// </summary> 
        private Dictionary<Tuple<string, string, string, string>, int> makerModelAttributeStringValueUpdatedKeys = new Dictionary<Tuple<string, string, string, string>, int>();
        /// <summary> 		
        /// The maker model attribute value number key data collection. 
        /// </summary> 	
        private Dictionary<Tuple<string, string, string, decimal>, int> makerModelAttributeNumberValueKeys = new Dictionary<Tuple<string, string, string, decimal>, int>();
        /// <summary> 	
        /// The maker model attribute value number key updated data collection. 	
        /// </summary> 	
        private Dictionary<Tuple<string, string, string, decimal>, int> makerModelAttributeNumberValueUpdatedKeys = new Dictionary<Tuple<string, string, string, decimal>, int>();

        /// <summary>
        /// Constructs the ESDocumentDataSetImportMakerModel class.
        /// </summary>
        /// <param name="connectorESDDataSetID">The data set database ID that will be updated with data pertaining to the maker model document.</param>
        /// <param name="dataSetDatabasePath">The data set database path for the data set where the maker model document will be copied to.</param>
        /// <param name="esdMakerModel">The maker model document whose data will be used to update the data set database with stock data.</param>
        /// <param name="dataTransferMode">The mode and speed used to transfer data to the data set. Only supports either COMPLETE or INCREMENTAL</param>
        public ESDocumentDataSetImportMakerModel(int connectorESDDataSetID, string dataSetDatabasePath, ESDocumentMakerModel esdMakerModel, string dataTransferMode)
        {
            this.connectorESDDataSetID = connectorESDDataSetID;
            this.dataSetDatabasePath = dataSetDatabasePath;
            this.esdMakerModel = esdMakerModel;
            this.dataTransferMode = dataTransferMode;
        }

        /// <summary>
        /// Runs the mapping of data from the maker model EDS document to the data set database.
        /// </summary>
        /// <returns>The process JSON map object with the status and message from processing the maker model EDS document data to the data set database.</returns>
        public WebResultHTTPResponse runImport()
        {
            //
            // 1. Setup default return value.
            //
            WebResultHTTPResponse result = new WebResultHTTPResponse(WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING, "Unable to save the maker model data to the data set.");
            try
            {
                //
                // 2. Open and start the database connection.
                //
                MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, string.Format(CONNECTOR_LOG_MESSAGE_ATTEMPT_IMPORT_DATA, IMPORT_LABEL), "DataSet ID: " + connectorESDDataSetID + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.DEBUG);
                // Everything from the configs through to the commit runs in one transaction on
                // this connection. Either the whole document is applied or, on any exception, none
                // of it is.
                SQLiteConnection con = new SQLiteConnection("Data Source=" + dataSetDatabasePath);
                SQLiteTransaction trans = null;
                con.Open();
                trans = con.BeginTransaction();
                try
                {
                    //
                    // 3. Setup the configurations used within the EDS document.
                    //
                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_PROCESS_CONFIGS, "DataSet ID: " + connectorESDDataSetID + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.DEBUG);
                    processConfigs(con, trans);

                    //
                    // 4. Process data for the maker model EDS document to the connector data set database.
                    //
                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_PRE_PROCESS, "DataSet ID: " + connectorESDDataSetID + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.DEBUG);
                    preRecordProcessing();

                    //
                    // 5. Process data for the document to the connector data set database.
                    //
                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_PROCESS, "DataSet ID: " + connectorESDDataSetID + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.DEBUG);
                    processRecords();

                    //
                    // 6. Finalize the data for the document to the connector data set database.
                    //
                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_POST_PROCESS, "DataSet ID: " + connectorESDDataSetID + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.DEBUG);
                    postRecordProcessing();

                    //
                    // 7. Write the transaction into the data set database.
                    //
                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_COMMIT_CHANGES, "DataSet ID: " + connectorESDDataSetID + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.DEBUG);
                    trans.Commit();

                    //
                    // Setup success results.
                    //
                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, string.Format(CONNECTOR_LOG_MESSAGE_IMPORT_SUCCESS, IMPORT_LABEL), "DataSet ID: " + connectorESDDataSetID + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.INFO);
                    result.resultStatus = WebResultConstants.RESULT_SUCCESS;
                    result.message = CONNECTOR_LOG_MESSAGE_DATA_PROCESSED;
                }
                catch (Exception ex)
                {
                    // Rolling back also undoes the isUpdated='N' reset from pre-processing, so a
                    // failed import leaves the flags as they were before the run.
                    trans.Rollback();
                    result.message = string.Format(CONNECTOR_LOG_MESSAGE_ERROR_IMPORT, IMPORT_LABEL) + " Error: " + ex.Message + " DataSet ID: " + connectorESDDataSetID + " DataSet File Path: " + dataSetDatabasePath;
                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, string.Format(CONNECTOR_LOG_MESSAGE_ERROR_IMPORT, IMPORT_LABEL), "Error: " + ex.Message + " DataSet ID: " + connectorESDDataSetID + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.ERROR);
                }
                finally
                {
                    //
                    // 8. Close the database connection.
                    //
                    con.Close();
                }
            }
            catch (Exception ex)
            {
                // This outer handler catches failures before the transaction exists, such as the
                // connection failing to open or the transaction failing to start. It also catches
                // anything thrown by the rollback or the close.
                result.message = string.Format(CONNECTOR_LOG_MESSAGE_ERROR_CONNECTION, IMPORT_LABEL) + " Error: " + ex.Message + " DataSet ID: " + connectorESDDataSetID + " DataSet File Path: " + dataSetDatabasePath;
                MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, string.Format(CONNECTOR_LOG_MESSAGE_ERROR_CONNECTION, IMPORT_LABEL), "Error: " + ex.Message + " DataSet ID: " + connectorESDDataSetID + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.ERROR);
            }

            // The result stays as the connector processing error unless the commit succeeded and
            // the success fields were set.
            return result;
        }

        /// <summary>
        /// Processes the field data pushed into the data set from the configurations within the EDS document.
        /// </summary>
        /// <param name="databaseConnection">The database connection to the data set where the field data will be imported to with the configurations from the EDS document.</param>
        /// <param name="databaseTransaction">The database transcation being used to write to the data set where the field data will be imported to with the configurations from the EDS document.</param>
        private void processConfigs(SQLiteConnection databaseConnection, SQLiteTransaction databaseTransaction)
        {
            //
            // 1. Determine the configs that have been passed to the maker model EDS document.
            //
            if (esdMakerModel.configs != null)
            {
                // Stock field names are never read from the configs. The stock list passed on is
                // therefore always one empty name, and prepareDatabaseStatements does not use it.
                string makerModelDataFieldNames = "";
                string stockDataFieldNames = "";
                if (esdMakerModel.configs.ContainsKey(ESD_CONFIG_DATA_FIELDS))
                {
                    makerModelDataFieldNames = esdMakerModel.configs[ESD_CONFIG_DATA_FIELDS];
                    // A data fields config entry that exists but holds null is treated the same as
                    // an absent one. In both cases only the fixed columns in the update statement
                    // are written.
                    if (makerModelDataFieldNames == null)
                    {
                        makerModelDataFieldNames = "";
                    }
                }

                //
                // 2. Prepare the SQL commands.
                //
                prepareDatabaseStatements(databaseConnection, databaseTransaction, makerModelDataFieldNames.Split(','), stockDataFieldNames.Split(','));
            }
            else
            {
                prepareDatabaseStatements(databaseConnection, databaseTransaction, new string[0], new string[0]);
            }
        }

        /// <summary>
        /// Prepares the SQL commands that will be used for processing the maker model EDS document to the data set database.
        /// </summary>
        /// <param name="databaseConnection">The database connection to the data set where records will be imported to.</param>
        /// <param name="databaseTransaction">The transcation that will be used to write records to the data set where records will be imported to.</param>
        /// <param name="makerModelDataFieldNames">The maker model EDS document field names that will be imported to the data set database.</param>
        private void prepareDatabaseStatements(SQLiteConnection databaseConnection, SQLiteTransaction databaseTransaction, string[] makerModelDataFieldNames, string[] makerModelStockDataFieldNames)
        {
            //
            // 1. Prepare the maker model SQL update syntax.
            //
            string updateMakerModelFields = "";
            // The fields are ordered by MAKER_MODEL_FIELDS, not by their order in the config.
            // processRecords binds values by iterating updateMakerModelRecordFields in this same
            // order, which keeps each value on its matching "?" placeholder. Config names that
            // match no maker model field are dropped.
            for (int i = 0; i < ESDocumentDataSetRecordField.MAKER_MODEL_FIELDS.Length; i++)
            {
                for (int j = 0; j < makerModelDataFieldNames.Length; j++)
                {
                    if (ESDocumentDataSetRecordField.MAKER_MODEL_FIELDS[i].fieldName == makerModelDataFieldNames[j])
                    {
                        // Each field adds a leading comma because the text goes into {0}, directly
                        // after "isUpdated='Y'". For example, fields name and modelCode give "SET
                        // ..., isUpdated='Y' ,modelCode = ?,name = ? WHERE", assuming modelCode
                        // comes first in MAKER_MODEL_FIELDS.
                        updateMakerModelFields += "," + ESDocumentDataSetRecordField.MAKER_MODEL_FIELDS[i].fieldName + " = ?";
                        updateMakerModelRecordFields.Add(ESDocumentDataSetRecordField.MAKER_MODEL_FIELDS[i]);
                        // The break stops a field name repeated in the config from being added
                        // twice. A repeat would otherwise add an extra placeholder and an extra
                        // bound value.
                        break;
                    }
                }
            }

            try
            {
                //
                // 2. Create the SQLite commands.
                //
                sqlUpdateMakerModelCommand = new SQLiteCommand(string.Format(updateMakerModelSQL, updateMakerModelFields), databaseConnection, databaseTransaction);
                // Every command is bound to the same connection and transaction. Their writes are
                // therefore covered by the single commit or rollback in runImport.
                sqlUpdateMakerModelCommand.Prepare();

                sqlCreateMakerModelCommand = new SQLiteCommand(createMakerModelSQL, databaseConnection, databaseTransaction);
                sqlCreateMakerModelCommand.Prepare();

                sqlInactivateMakerModelCommand = new SQLiteCommand(inactivateMakerModelString, databaseConnection, databaseTransaction);
                sqlInactivateMakerModelCommand.Prepare();

                sqlSelectMakerModelCommand = new SQLiteCommand(selectMakerModelSQL, databaseConnection, databaseTransaction);
                sqlSelectMakerModelCommand.Prepare();

                // last_insert_rowid() reports the rowid of the latest insert on this connection.
                // It must run right after each create command, before any other insert.
                sqlSelectNewRecordCommand = new SQLiteCommand(selectNewRecordSQL, databaseConnection, databaseTransaction);
                sqlSelectNewRecordCommand.Prepare();

                sqlUnUpdateMakerModelCommand = new SQLiteCommand(unUpdateMakerModelSQL, databaseConnection, databaseTransaction);
                sqlUnUpdateMakerModelCommand.Prepare();

                selectMakerModelAttributeValueCommand = new SQLiteCommand(selectMakerModelAttributeValueSQL, databaseConnection, databaseTransaction);
                selectMakerModelAttributeValueCommand.Prepare();

                createMakerModelAttributeStringValueCommand = new SQLiteCommand(createMakerModelAttributeStringValueSQL, databaseConnection, databaseTransaction);
                createMakerModelAttributeStringValueCommand.Prepare();

                createMakerModelAttributeNumberValueCommand = new SQLiteCommand(createMakerModelAttributeNumberValueSQL, databaseConnection, databaseTransaction);
                createMakerModelAttributeNumberValueCommand.Prepare();

                updateMakerModelAttributeValueCommand = new SQLiteCommand(updateMakerModelAttributeValueSQL, databaseConnection, databaseTransaction);
                updateMakerModelAttributeValueCommand.Prepare();

                inactivateMakerModelAttributeValueCommand = new SQLiteCommand(inactivateMakerModelAttributeValueSQL, databaseConnection, databaseTransaction);
                inactivateMakerModelAttributeValueCommand.Prepare();
                
                unUpdateMakerModelAttributeValueCommand = new SQLiteCommand(unUpdateMakerModelAttributeValueSQL, databaseConnection, databaseTransaction);
                unUpdateMakerModelAttributeValueCommand.Prepare();

                selectAttributeProfileCommand = new SQLiteCommand(selectAttributeProfileSQL, databaseConnection, databaseTransaction);
                selectAttributeProfileCommand.Prepare();

                selectAttributeCommand = new SQLiteCommand(selectAttributeSQL, databaseConnection, databaseTransaction);
                selectAttributeCommand.Prepare();
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to prepare sell unit import into data set database. Error: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Loads data from the data set database into memory for use when processing records within the data transfer. Resets all records as not updated in the data set.
        /// </summary>
        private void preRecordProcessing()
        {
            //
            // 1. Load current and store maker model keys on the data set database.
            //
            SQLiteDataReader reader = sqlSelectMakerModelCommand.ExecuteReader();
            while (reader.Read())
            {
                if (reader.IsDBNull(0) == false && reader.IsDBNull(1) == false)
                {
                    // Keys are upper-cased so that matching against the document ignores case. If
                    // two stored rows differ only by case, the later row read wins and the earlier
                    // one is never inactivated.
                    makerModelKeys[reader.GetString(1).ToUpper()] = reader.GetInt32(0);
                }
            }
            reader.Close();

            //
            // 2. Load current and store attribute profile keys on the data set database.
            //
            reader = selectAttributeProfileCommand.ExecuteReader();
            while (reader.Read())
            {
                if (reader.IsDBNull(0) == false && reader.IsDBNull(1) == false)
                {
                    attributeProfileKeys[reader.GetString(1).ToUpper()] = reader.GetInt32(0);
                }
            }
            reader.Close();

            //
            // 3. Load current and store attribute keys on the data set database.
            //
            reader = selectAttributeCommand.ExecuteReader();
            while (reader.Read())
            {
                if (reader.IsDBNull(0) == false && reader.IsDBNull(1) == false)
                {
                    attributeKeys[reader.GetString(1).ToUpper()] = reader.GetInt32(0);
                    // Any stored data type other than NUMBER, compared without case, is treated as
                    // STRING.
                    attributeDataTypeKeys[reader.GetString(1).ToUpper()] = reader.GetString(2).ToUpper() == ESDRecordAttribute.DATA_TYPE_NUMBER ? ESDRecordAttribute.DATA_TYPE_NUMBER : ESDRecordAttribute.DATA_TYPE_STRING;
                }
            }
            reader.Close();

            //
            // 4. Load current and store maker model attribute value number keys on the data set database.
            //
            reader = selectMakerModelAttributeValueCommand.ExecuteReader();
            while (reader.Read())
            {
                // A row is loaded only if all seven columns are non-null. Rows that are skipped
                // here are never matched, so they are never refreshed or inactivated by this
                // import.
                if (reader.IsDBNull(0) == false && reader.IsDBNull(1) == false && reader.IsDBNull(2) == false && reader.IsDBNull(3) == false && reader.IsDBNull(4) == false && reader.IsDBNull(5) == false && reader.IsDBNull(6) == false)
                {
                    if (reader.GetString(4).ToUpper() == ESDRecordAttribute.DATA_TYPE_NUMBER)
                    {
                        // Number keys include the stored value itself. A value that changed in the
                        // document therefore does not match its old row.
                        Tuple<string, string, string, decimal> key = new Tuple<string, string, string, decimal>(reader.GetString(1).ToUpper(), reader.GetString(2).ToUpper(), reader.GetString(3).ToUpper(), reader.GetDecimal(5));
                        makerModelAttributeNumberValueKeys[key] = reader.GetInt32(0);
                    }
                    else
                    {
                        // String values are upper-cased in the key, so "Red" and "RED" refer to
                        // the same stored value.
                        Tuple<string, string, string, string> key = new Tuple<string, string, string, string>(reader.GetString(1).ToUpper(), reader.GetString(2).ToUpper(), reader.GetString(3).ToUpper(), reader.GetString(6).ToUpper());
                        makerModelAttributeStringValueKeys[key] = reader.GetInt32(0);
                    }
                }
            }
            reader.Close();

            //
            // 5. Reset all records not updated in the database so any data that has not yet been updated can be easily determined.
            //
            sqlUnUpdateMakerModelCommand.ExecuteNonQuery();
            unUpdateMakerModelAttributeValueCommand.ExecuteNonQuery();
        }

        /// <summary>
        /// Process the records within the maker model EDS document and apply them to the data set database.
        /// </summary>
        private void processRecords()
        {
            if (esdMakerModel != null && esdMakerModel.dataRecords != null)
            {
                //
                // 2000. Process each of the maker model records that are being provided in the EDS document.
                //
                int ctr = 0;
                foreach (ESDRecordMakerModel makerModel in esdMakerModel.dataRecords)
                {
                    ctr++;
                    // Records with a missing or blank key are skipped without error. They still
                    // count in ctr, so error positions match positions in the document.
                    if (String.IsNullOrWhiteSpace(makerModel.keyMakerModelID) == false)
                    {
                        //
                        // 2100. Check if the maker model needs to be created first.
                        //
                        int dataSetMakerModelID = 0;
                        // TryGetValue leaves dataSetMakerModelID at 0 when the key is not found,
                        // and 0 is taken to mean that the record must be created.
                        makerModelKeys.TryGetValue(makerModel.keyMakerModelID.ToUpper(), out dataSetMakerModelID);
                        // If a key appears again in the document, after the first occurrence has
                        // been applied, the repeat is ignored, including its attributes.
                        if (!makerModelUpdatedKeys.ContainsKey(makerModel.keyMakerModelID.ToUpper()))
                        {
                            if (dataSetMakerModelID == 0)
                            {
                                //
                                // 2120. Create a maker model with the key maker ID.
                                //
                                sqlCreateMakerModelCommand.Parameters.AddWithValue("@param1", makerModel.keyMakerModelID);
                                if (sqlCreateMakerModelCommand.ExecuteNonQuery() == 1)
                                {
                                    // Parameters are cleared only on success. Any failure throws,
                                    // and the whole transaction is rolled back.
                                    sqlCreateMakerModelCommand.Parameters.Clear();
                                    // The new rowid is needed because the update below, and the
                                    // inactivation set, work by data set ID rather than by key.
                                    dataSetMakerModelID = Convert.ToInt32(sqlSelectNewRecordCommand.ExecuteScalar());
                                    makerModelKeys.Add(makerModel.keyMakerModelID.ToUpper(), dataSetMakerModelID);
                                }
                                else
                                {
                                    throw new Exception(string.Format(CONNECTOR_LOG_MESSAGE_ERROR_IMPORT, IMPORT_LABEL, ctr));
                                }
                            }

                            //
                            // 2200. Update the record data for the maker model that was found or created in the default manner.
                            //
                            int dataParamCount = 1;
                            // The values must be bound in the same order as the fields in
                            // updateMakerModelRecordFields. dataParamCount only numbers the names;
                            // the order in which they are added is what fills the placeholders.
                            foreach (ESDocumentDataSetRecordField field in updateMakerModelRecordFields)
                            {
                                try
                                {
                                    switch (field.fieldName)
                                    {
                                        case "keyMakerID":
                                            // A null document value falls back to the field's
                                            // default value. This applies to every string field
                                            // listed here.
                                            sqlUpdateMakerModelCommand.Parameters.AddWithValue("@param" + dataParamCount, makerModel.keyMakerID != null ? makerModel.keyMakerID : field.defaultValue);
                                            break;
                                        case "keyMakerModelID":
                                            sqlUpdateMakerModelCommand.Parameters.AddWithValue("@param" + dataParamCount, makerModel.keyMakerModelID != null ? makerModel.keyMakerModelID : field.defaultValue);
                                            break;
                                        case "modelCode":
                                            sqlUpdateMakerModelCommand.Parameters.AddWithValue("@param" + dataParamCount, makerModel.modelCode != null ? makerModel.modelCode : field.defaultValue);
                                            break;
                                        case "modelSubCode":
                                            sqlUpdateMakerModelCommand.Parameters.AddWithValue("@param" + dataParamCount, makerModel.modelSubCode != null ? makerModel.modelSubCode : field.defaultValue);
                                            break;
                                        case "modelSearchCode":
                                            sqlUpdateMakerModelCommand.Parameters.AddWithValue("@param" + dataParamCount, makerModel.modelSearchCode != null ? makerModel.modelSearchCode : field.defaultValue);
                                            break;
                                        case "name":
                                            sqlUpdateMakerModelCommand.Parameters.AddWithValue("@param" + dataParamCount, makerModel.name != null ? makerModel.name : field.defaultValue);
                                            break;
                                        case "groupClass":
                                            sqlUpdateMakerModelCommand.Parameters.AddWithValue("@param" + dataParamCount, makerModel.groupClass != null ? makerModel.groupClass : field.defaultValue);
                                            break;
                                        case "releasedDate":
                                            // Date fields have no default fallback and are bound
                                            // exactly as they appear on the record.
                                            sqlUpdateMakerModelCommand.Parameters.AddWithValue("@param" + dataParamCount, makerModel.releasedDate);
                                            break;
                                        case "createdDate":
                                            sqlUpdateMakerModelCommand.Parameters.AddWithValue("@param" + dataParamCount, makerModel.createdDate);
                                            break;
                                        default:
                                            // A field that passed the name match during
                                            // preparation but has no case here stops the import.
                                            // The catch below rethrows it with the record position
                                            // and field name.
                                            throw new Exception("Unsupported maker model field.");
                                    }
                                    dataParamCount++;

                                }
                                catch (Exception ex)
                                {
                                    throw new Exception(string.Format(CONNECTOR_LOG_MESSAGE_ERROR_UPDATE_UNKNOWN_RECORD_FIELD, IMPORT_LABEL, ex.Message, ctr, field.fieldName));
                                }
                            }

                            //
                            //2500. Update the maker model record.
                            //
                            sqlUpdateMakerModelCommand.Parameters.AddWithValue("@param" + dataParamCount, dataSetMakerModelID);
                            // An update count of 0 means the ID matched no row, and the import is
                            // aborted.
                            if (sqlUpdateMakerModelCommand.ExecuteNonQuery() > 0)
                            {
                                sqlUpdateMakerModelCommand.Parameters.Clear();

                                //
                                // Mark the maker model as being updated.
                                //
                                makerModelKeys.Remove(makerModel.keyMakerModelID.ToUpper());
                                makerModelUpdatedKeys.Add(makerModel.keyMakerModelID.ToUpper(), dataSetMakerModelID);
                            }
                            else
                            {
                                throw new Exception(string.Format(CONNECTOR_LOG_MESSAGE_ERROR_UPDATE_UNKNOWN_RECORD_FIELD, IMPORT_LABEL, ctr, dataSetMakerModelID));
                            }

                            //
                            // 3100. Process any maker model attribute values on the EDS document if they are available (Otherwise leave current values as they are).
                            //
                            if (makerModel.attributes != null)
                            {
                                for (int d = 0; d < makerModel.attributes.Count; d++)
                                {
                                    //
                                    // 3200. Add the attribute profile key
                                    //
                                    ESDRecordAttributeValue attributeValue = makerModel.attributes[d];
                                    int dataSetAttributeProfileID;
                                    // Attribute values whose profile or attribute key is not
                                    // already in the data set are skipped silently. No profile or
                                    // attribute is created here.
                                    if (!attributeProfileKeys.TryGetValue(attributeValue.keyAttributeProfileID.ToUpper(), out dataSetAttributeProfileID))
                                    {
                                        continue;
                                    }

                                    int dataSetAttributeValueID;
                                    int dataSetAttributeID = 0;
                                    string attributeDataType = ESDRecordAttribute.DATA_TYPE_STRING;
                                    if (!attributeKeys.TryGetValue(attributeValue.keyAttributeID.ToUpper(), out dataSetAttributeID))
                                    {
                                        continue;
                                    }
                                    // The attribute is known at this point, so its data type
                                    // always comes from attributeDataTypeKeys.
                                    attributeDataTypeKeys.TryGetValue(attributeValue.keyAttributeID.ToUpper(), out attributeDataType);

                                    bool sqlUpdatePerformed = false;
                                    if (attributeDataType == ESDRecordAttribute.DATA_TYPE_NUMBER)
                                    {
                                        // The value is part of the key. For example, if a stored
                                        // value of 10 becomes 12 in the document, no match is
                                        // found, a new row holding 12 is created, and in COMPLETE
                                        // mode the row holding 10 is inactivated.
                                        Tuple<string, string, string, decimal> valueKey = new Tuple<string, string, string, decimal>(attributeValue.keyAttributeProfileID.ToUpper(), attributeValue.keyAttributeID.ToUpper(), makerModel.keyMakerModelID.ToUpper(), attributeValue.numberValue);
                                        if (!makerModelAttributeNumberValueKeys.TryGetValue(valueKey, out dataSetAttributeValueID) && !makerModelAttributeNumberValueKeys.ContainsKey(valueKey))
                                        {
                                            //
                                            // 3300. Add a new number based maker model attribute value record
                                            //
                                            createMakerModelAttributeNumberValueCommand.Parameters.AddWithValue("@param1", attributeValue.keyAttributeProfileID);
                                            createMakerModelAttributeNumberValueCommand.Parameters.AddWithValue("@param2", attributeValue.keyAttributeID);
                                            createMakerModelAttributeNumberValueCommand.Parameters.AddWithValue("@param3", makerModel.keyMakerModelID);
                                            createMakerModelAttributeNumberValueCommand.Parameters.AddWithValue("@param4", attributeValue.numberValue);
                                            if (createMakerModelAttributeNumberValueCommand.ExecuteNonQuery() == 1)
                                            {
                                                createMakerModelAttributeNumberValueCommand.Parameters.Clear();
                                                dataSetAttributeValueID = Convert.ToInt32(sqlSelectNewRecordCommand.ExecuteScalar());
                                                // New rows go only into the updated collection,
                                                // never into makerModelAttributeNumberValueKeys.
                                                // This keeps them out of the inactivation pass, and
                                                // a repeat of the same value in the same record then
                                                // creates another row.
                                                makerModelAttributeNumberValueUpdatedKeys[valueKey] = dataSetAttributeValueID;
                                            }
                                            else
                                            {
                                                throw new Exception(string.Format(CONNECTOR_LOG_MESSAGE_ERROR_ASSIGN_MAPPED_RECORD, IMPORT_RECORD_MAKER_MODEL_ATTRIBUTE_VALUE_LABEL, IMPORT_LABEL, ctr, dataSetAttributeValueID));
                                            }
                                        }
                                        else
                                        {
                                            //
                                            // 3400. Mark the number based maker model attribute value as up to date.
                                            //
                                            makerModelAttributeNumberValueKeys.Remove(valueKey);
                                            makerModelAttributeNumberValueUpdatedKeys[valueKey] = dataSetAttributeValueID;
                                            sqlUpdatePerformed = true;
                                        }
                                    }
                                    else
                                    {
                                        // stringValue is upper-cased here, so it must not be null
                                        // for string attributes.
                                        Tuple<string, string, string, string> valueKey = new Tuple<string, string, string, string>(attributeValue.keyAttributeProfileID.ToUpper(), attributeValue.keyAttributeID.ToUpper(), makerModel.keyMakerModelID.ToUpper(), attributeValue.stringValue.ToUpper());
                                        if (!makerModelAttributeStringValueKeys.TryGetValue(valueKey, out dataSetAttributeValueID) && !makerModelAttributeStringValueKeys.ContainsKey(valueKey))
                                        {
                                            //
                                            // 3500. Add a new string based maker model attribute value record
                                            //
                                            createMakerModelAttributeStringValueCommand.Parameters.AddWithValue("@param1", attributeValue.keyAttributeProfileID);
                                            createMakerModelAttributeStringValueCommand.Parameters.AddWithValue("@param2", attributeValue.keyAttributeID);
                                            createMakerModelAttributeStringValueCommand.Parameters.AddWithValue("@param3", makerModel.keyMakerModelID);
                                            createMakerModelAttributeStringValueCommand.Parameters.AddWithValue("@param4", attributeValue.stringValue);
                                            if (createMakerModelAttributeStringValueCommand.ExecuteNonQuery() == 1)
                                            {
                                                createMakerModelAttributeStringValueCommand.Parameters.Clear();
                                                dataSetAttributeValueID = Convert.ToInt32(sqlSelectNewRecordCommand.ExecuteScalar());
                                                // New rows go only into the updated collection,
                                                // which keeps them out of the inactivation pass.
                                                makerModelAttributeStringValueUpdatedKeys[valueKey] = dataSetAttributeValueID;
                                            }
                                            else
                                            {
                                                throw new Exception(string.Format(CONNECTOR_LOG_MESSAGE_ERROR_ASSIGN_MAPPED_RECORD, IMPORT_RECORD_MAKER_MODEL_ATTRIBUTE_VALUE_LABEL, IMPORT_LABEL, ctr, dataSetAttributeValueID));
                                            }
                                        }
                                        else
                                        {
                                            //
                                            // 3600. Mark the string based maker model attribute value as up to date.
                                            //
                                            makerModelAttributeStringValueKeys.Remove(valueKey);
                                            makerModelAttributeStringValueUpdatedKeys[valueKey] = dataSetAttributeValueID;
                                            sqlUpdatePerformed = true;
                                        }
                                    }

                                    //
                                    // 3700. Update the maker model attribute value record.
                                    //
                                    if (sqlUpdatePerformed)
                                    {
                                        updateMakerModelAttributeValueCommand.Parameters.AddWithValue("@param1", dataSetAttributeValueID);
                                        // Anything other than exactly one updated row aborts the
                                        // import and rolls back everything done so far.
                                        if (!(updateMakerModelAttributeValueCommand.ExecuteNonQuery() == 1))
                                        {
                                            throw new Exception(string.Format(CONNECTOR_LOG_MESSAGE_ERROR_ASSIGN_MAPPED_RECORD, IMPORT_RECORD_MAKER_MODEL_ATTRIBUTE_VALUE_LABEL, IMPORT_LABEL, ctr, dataSetAttributeValueID));
                                        }
                                        updateMakerModelAttributeValueCommand.Parameters.Clear();
                                    }
                                }
                            }
                        }
                    }
                }

            }

        }

        /// <summary>
        /// Fnalizes the processing and performs post processing action against the data set database.
        /// </summary>
        private void postRecordProcessing()
        {
            //
            // 1. Perform actions based on the data transfer mode that was sent to the processing module (COMPLEATE|INCREMENTAL)
            //
            if (dataTransferMode == "COMPLETE")
            {
                //
                // 2. Inactivate maker model records that have not been updated.
                //
                try
                {
                    // makerModelKeys holds only the stored records not matched during processing,
                    // because matched keys were removed from it.
                    foreach (int dataSetRecordID in makerModelKeys.Values)
                    {
                        sqlInactivateMakerModelCommand.Parameters.AddWithValue("@param1", dataSetRecordID);
                        sqlInactivateMakerModelCommand.ExecuteNonQuery();
                        sqlInactivateMakerModelCommand.Parameters.Clear();
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception(string.Format(CONNECTOR_LOG_MESSAGE_ERROR_DEACTIVATE_RECORDS, IMPORT_LABEL, ex.Message), ex);
                }

                //
                // 3. Inactivate string based maker model attribute value records that have not been updated.
                //
                try
                {
                    // This collection holds only the stored string values not matched during
                    // processing. Newly created rows never entered it.
                    foreach (int dataSetRecordID in makerModelAttributeStringValueKeys.Values)
                    {
                        inactivateMakerModelAttributeValueCommand.Parameters.AddWithValue("@param1", dataSetRecordID);
                        inactivateMakerModelAttributeValueCommand.ExecuteNonQuery();
                        inactivateMakerModelAttributeValueCommand.Parameters.Clear();
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception(string.Format(CONNECTOR_LOG_MESSAGE_ERROR_DEACTIVATE_RECORDS, IMPORT_RECORD_MAKER_MODEL_ATTRIBUTE_VALUE_LABEL, ex.Message), ex);
                }

                //
                // 3. Inactivate number based maker model attribute value records that have not been updated.
                //
                try
                {
                    // This collection holds only the stored number values not matched during
                    // processing, including old rows whose value changed in the document.
                    foreach (int dataSetRecordID in makerModelAttributeNumberValueKeys.Values)
                    {
                        inactivateMakerModelAttributeValueCommand.Parameters.AddWithValue("@param1", dataSetRecordID);
                        inactivateMakerModelAttributeValueCommand.ExecuteNonQuery();
                        inactivateMakerModelAttributeValueCommand.Parameters.Clear();
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception(string.Format(CONNECTOR_LOG_MESSAGE_ERROR_DEACTIVATE_RECORDS, IMPORT_RECORD_MAKER_MODEL_ATTRIBUTE_VALUE_LABEL, ex.Message), ex);
                }
            }
        }
    }
}
