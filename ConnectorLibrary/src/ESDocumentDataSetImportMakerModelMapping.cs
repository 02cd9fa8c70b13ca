using System;
using System.Collections.Generic;
using System.Data.SQLite;
using ConnectorLibrary;
using EcommerceStandardsDocuments;

namespace ConnectorLibrary
{
    /**
     * Defines the methods used to parse and import maker model mapping data to the data set database.
     * It will read all the values from the import document and process all known maker model mappings recorded into the dataset.
     * It will create new maker model mappings as needed and will update any already declared maker model mappings. Any unknown fields will generate an error instead of being processed.
     */
    public class ESDocumentDataSetImportMakerModelMapping : ESDocumentDataSetImport
    {
        /// <summary>
        /// The working state of one import run is held in the fields below. runImport clears the
        /// lookup dictionaries when it finishes, so the same instance can run again. The prepared
        /// commands are bound to the connection and transaction of the run that created them.
        /// </summary>
        private ESDocumentMakerModelMapping esdMakerModelMapping; //MakerModelMapping document to process.

        private SQLiteCommand sqlUpdateMakerModelMappingCommand; //Command to update maker model mapping in the data set.
        private SQLiteCommand sqlCreateMakerModelMappingCommand; //Command to create maker model mapping in the data set.
        private SQLiteCommand sqlInactivateMakerModelMappingCommand; //Command to inactivate maker model mapping in the data set.
        private SQLiteCommand sqlSelectMakerModelMappingCommand; //Command to select maker model mapping in the data set.
        private SQLiteCommand sqlSelectNewRecordCommand; //Command to get last record inserted.
        private SQLiteCommand sqlUnUpdateMakerModelMappingCommand; //Command to clear is_updated flag in the maker model mapping set.
        private SQLiteCommand selectAttributeCommand; //Command to select attributes
        private SQLiteCommand selectAttributeProfileCommand; //Command to select attribute profiles
        private SQLiteCommand selectMakerModelMappingAttributeValueCommand; //Command to select maker model mapping attribute values in the data set.
        private SQLiteCommand createMakerModelMappingAttributeStringValueCommand; //Command to create maker model mapping attribute string values in the data set.
        private SQLiteCommand createMakerModelMappingAttributeNumberValueCommand; //Command to create maker model mapping attribute number values in the data set.
        private SQLiteCommand updateMakerModelMappingAttributeValueCommand; //Command to update maker model mapping attribute string and number values in the data set.
        private SQLiteCommand inactivateMakerModelMappingAttributeValueCommand; //Command to inactivate maker model mapping attribute string and number values in the data set.
        private SQLiteCommand unUpdateMakerModelMappingAttributeValueCommand; //Command to clear is updated flag in the maker model mapping attribute string and number values in the data set.

        /// <summary>
        /// This label is formatted into log and error messages and identifies this import type.
        /// </summary>
        public const string IMPORT_LABEL = "MakerModelMapping"; //Label for this import type.
        public const string IMPORT_RECORD_MAKER_MODEL_MAPPING_ATTRIBUTE_VALUE_LABEL = "Maker Model Mapping Attribute Value"; //Label for this import record type.

        private List<ESDocumentDataSetRecordField> updateMakerModelMappingRecordFields = new List<ESDocumentDataSetRecordField>(); //Maker Model Mapping fields to update as part of this maker model mapping import.
        private List<ESDocumentDataSetRecordField> updateMakerModelMappingStockRecordFields = new List<ESDocumentDataSetRecordField>(); //Maker Model Mapping stock fields to update as part of this maker model mapping import.

        /// <summary>
        /// Only the exact value "COMPLETE" turns on deactivation in postRecordProcessing. Any other
        /// value, including a different letter case, only creates and updates records.
        /// </summary>
        private string dataTransferMode = "COMPLETE"; //Should all items be flagged for removal that are not updated (complete) or just update records (create / update only)

        /// <summary>
        /// This is keyed by upper-cased keyMakerModelID, keyProductID and keyCategoryID, so
        /// matching ignores case. It starts as every existing mapping. Each mapping sent in the
        /// import is removed from it, so what is left at the end is the set to deactivate.
        /// </summary>
        private Dictionary<Tuple<string, string, string>, int> makerModelMappingKeys = new Dictionary<Tuple<string, string, string>, int>(); //Index lookup of existing maker model mapping based on a unique id

        //For tracking which maker model mapping have been updated.
        private Dictionary<Tuple<string, string, string>, int> makerModelMappingUpdatedKeys = new Dictionary<Tuple<string, string, string>, int>();

        //For tracking attribute profile record identifiers.
        private Dictionary<string, int> attributeProfileKeys = new Dictionary<string, int>();

        //For tracking attribute record identifiers.
        private Dictionary<string, int> attributeKeys = new Dictionary<string, int>();

        //For tracking attribute data types.
        private Dictionary<string, string> attributeDataTypeKeys = new Dictionary<string, string>();

        //For tracking existing maker model mapping attribute string records.
        private Dictionary<Tuple<string, string, string, string, string, string>, int> makerModelMappingAttributeStringValueKeys = new Dictionary<Tuple<string, string, string, string, string, string>, int>();

        //For tracking which maker model mapping attribute string records have been updated.
        private Dictionary<Tuple<string, string, string, string, string, string>, int> makerModelMappingAttributeStringValueUpdatedKeys = new Dictionary<Tuple<string, string, string, string, string, string>, int>();

        //For tracking existing maker model mapping attribute number records.
        private Dictionary<Tuple<string, string, string, string, string, decimal>, int> makerModelMappingAttributeNumberValueKeys = new Dictionary<Tuple<string, string, string, string, string, decimal>, int>();

        //For tracking which maker model mapping attribute number records have been updated.
        private Dictionary<Tuple<string, string, string, string, string, decimal>, int> makerModelMappingAttributeNumberValueUpdatedKeys = new Dictionary<Tuple<string, string, string, string, string, decimal>, int>();

        //SQL Commands
        private const string selectMakerModelMappingSQL = "SELECT dataSetMakerModelMappingID, keyMakerModelID, keyProductID, keyCategoryID FROM maker_model_mapping WHERE keyMakerModelID!='' AND keyProductID!='' AND keyCategoryID!=''"; //Select maker model mapping
        /// <summary>
        /// STRFTIME('%s','now') gives whole seconds since the Unix epoch, and multiplying by 1000
        /// stores milliseconds. For example 1700000000 becomes 1700000000000, so the stored value
        /// always ends in 000.
        /// </summary>
        private const string createMakerModelMappingSQL = "INSERT INTO maker_model_mapping (keyMakerModelID, keyProductID, keyCategoryID, createdDateTime, lastModifiedDateTime, isActive, isUpdated) VALUES (?,?,?,STRFTIME('%s', 'now') * 1000, STRFTIME('%s', 'now') * 1000, 'Y','Y')"; //Insert record into database
        /// <summary>
        /// {0} is replaced by zero or more ",field = ?" pairs built in prepareDatabaseStatements.
        /// The placeholders are positional. Their parameters must be added in the same order, with
        /// the mapping identifier added last for the WHERE clause.
        /// </summary>
        private const string updateMakerModelMappingSQL = "UPDATE maker_model_mapping SET lastModifiedDateTime=STRFTIME('%s', 'now') * 1000, isActive='Y', isUpdated='Y' {0} WHERE dataSetMakerModelMappingID = ?"; //Update record into database
        /// <summary>
        /// last_insert_rowid() belongs to the connection, so it has to run on the same connection
        /// right after the INSERT whose identifier is wanted.
        /// </summary>
        private const string selectNewRecordSQL = "SELECT last_insert_rowid()"; //Select unique identifier of last record creates
        private const string inactivateMakerModelMappingString = "UPDATE maker_model_mapping SET IsActive='N', isUpdated='N' WHERE dataSetMakerModelMappingID = ?"; //Inactivate a record that is flagged to be removed
        /// <summary>
        /// This statement has no WHERE clause, so it resets isUpdated on every mapping row, not
        /// just the rows in this import.
        /// </summary>
        private const string unUpdateMakerModelMappingSQL = "UPDATE maker_model_mapping SET isUpdated='N'"; //Reset is_updated flag in maker model mapping set

        //Attribute and maker model mapping attribute value lookup SQL
        private const string selectAttributeSQL = "SELECT dataSetAttributeID, keyAttributeID, dataType FROM attribute WHERE keyAttributeID !=''";
        private const string selectAttributeProfileSQL = "SELECT dataSetAttributeProfileID, keyAttributeProfileID FROM attribute_profile WHERE keyAttributeProfileID !=''";
        /// <summary>
        /// The inner join to attribute supplies dataType. A value row whose keyAttributeID has no
        /// attribute row is not returned, so it is never tracked here and never deactivated by this
        /// import.
        /// </summary>
        private const string selectMakerModelMappingAttributeValueSQL = "SELECT dataSetMakerModelMappingAttributeValueID, maker_model_mapping_attribute_value.keyAttributeProfileID, maker_model_mapping_attribute_value.keyAttributeID, keyProductID, keyMakerModelID, keyCategoryID, dataType, numberValue, stringValue FROM maker_model_mapping_attribute_value INNER JOIN attribute ON (attribute.keyAttributeID = maker_model_mapping_attribute_value.keyAttributeID) WHERE maker_model_mapping_attribute_value.keyAttributeProfileID!='' AND maker_model_mapping_attribute_value.keyAttributeID!='' AND keyProductID!='' AND keyMakerModelID!='' AND keyCategoryID!=''"; //Select maker model mapping attribute values
        private const string createMakerModelMappingAttributeStringValueSQL = "INSERT INTO maker_model_mapping_attribute_value (keyAttributeProfileID, keyAttributeID, keyProductID, keyMakerModelID, keyCategoryID, stringValue, createdDateTime, lastModifiedDateTime, isActive, isUpdated) VALUES (?, ?, ?, ?, ?, ?, STRFTIME('%s', 'now') * 1000, STRFTIME('%s', 'now') * 1000, 'Y', 'Y')"; //Insert record into database
        private const string createMakerModelMappingAttributeNumberValueSQL = "INSERT INTO maker_model_mapping_attribute_value (keyAttributeProfileID, keyAttributeID, keyProductID, keyMakerModelID, keyCategoryID, numberValue, createdDateTime, lastModifiedDateTime, isActive, isUpdated) VALUES (?, ?, ?, ?, ?, ?, STRFTIME('%s', 'now') * 1000, STRFTIME('%s', 'now') * 1000, 'Y', 'Y')"; //Insert record into database
        /// <summary>
        /// This only changes flags and the timestamp. The key columns and the value stay as they
        /// are, because they are already part of the lookup key that found this row.
        /// </summary>
        private const string updateMakerModelMappingAttributeValueSQL = "UPDATE maker_model_mapping_attribute_value SET lastModifiedDateTime=STRFTIME('%s', 'now') * 1000, isActive='Y', isUpdated='Y' WHERE dataSetMakerModelMappingAttributeValueID = ?"; //Update record into database
        private const string inactivateMakerModelMappingAttributeValueSQL = "UPDATE maker_model_mapping_attribute_value SET IsActive='N', isUpdated='N' WHERE dataSetMakerModelMappingAttributeValueID = ?"; //Inactivate a record that is flagged to be removed
        /// <summary>
        /// This has no WHERE clause either, so every attribute value row starts the run with
        /// isUpdated='N'.
        /// </summary>
        private const string unUpdateMakerModelMappingAttributeValueSQL = "UPDATE maker_model_mapping_attribute_value SET isUpdated='N'"; //Reset is_updated flag in maker model mapping attribute value set

        /**
         * Constructor
         * $param int connectorESDDataSetID Data set unique connector identifier.
         * $param string dataSetDatabasePath Path to data set database.
         * $param ESDocumentMakerModelMapping esdMakerModelMapping Maker Model Mapping document to process.
         * $param string dataTransferMode Indicates if all that are not updated should be inactivated or if just update / insert records.
         */
        public ESDocumentDataSetImportMakerModelMapping(int connectorESDDataSetID, string dataSetDatabasePath, ESDocumentMakerModelMapping esdMakerModelMapping, string dataTransferMode)
        {
            this.connectorESDDataSetID = connectorESDDataSetID;
            this.dataSetDatabasePath = dataSetDatabasePath;
            this.esdMakerModelMapping = esdMakerModelMapping;
            this.dataTransferMode = dataTransferMode;
        }

        /**
         * Run the import process.
         * $return WebResultHTTPResponse Results of processing.
         */
        public WebResultHTTPResponse runImport()
        {
            // The result starts as an error. Only a successful commit changes it to success, so
            // any exception path returns this error status with its message replaced.
            WebResultHTTPResponse webResult = new WebResultHTTPResponse(WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING, "Unable to save the maker model mapping data to the data set.");

            //Connect to DataSet.
            try
            {
                MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, string.Format(CONNECTOR_LOG_MESSAGE_ATTEMPT_IMPORT_DATA, IMPORT_LABEL), "DataSet ID: " + connectorESDDataSetID + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.DEBUG);
                SQLiteConnection databaseConnection = new SQLiteConnection("Data Source=" + dataSetDatabasePath);
                databaseConnection.Open();
                // All reads, inserts, updates and deactivations run in this one transaction, so a
                // failure anywhere rolls back the whole batch.
                SQLiteTransaction databaseTransaction = databaseConnection.BeginTransaction();
                try
                {
                    //Get configurations as to how to process the import.
                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_PROCESS_CONFIGS, "DataSet ID: " + connectorESDDataSetID + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.DEBUG);
                    processConfigs(databaseConnection, databaseTransaction);

                    //Run any pre processing before records are processed.
                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_PRE_PROCESS, "DataSet ID: " + connectorESDDataSetID + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.DEBUG);
                    preRecordProcessing();

                    //Process records.
                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_PROCESS, "DataSet ID: " + connectorESDDataSetID + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.DEBUG);
                    processRecords();

                    //Run any post processing after all records are processed.
                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_POST_PROCESS, "DataSet ID: " + connectorESDDataSetID + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.DEBUG);
                    postRecordProcessing();

                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_COMMIT_CHANGES, "DataSet ID: " + connectorESDDataSetID + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.DEBUG);
                    databaseTransaction.Commit();
                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, string.Format(CONNECTOR_LOG_MESSAGE_IMPORT_SUCCESS, IMPORT_LABEL), "DataSet ID: " + connectorESDDataSetID + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.INFO);
                    webResult.resultStatus = WebResultConstants.RESULT_SUCCESS;
                    webResult.message = CONNECTOR_LOG_MESSAGE_DATA_PROCESSED;
                }
                catch (Exception eProcess)
                {
                    // After the rollback no partial changes are kept, even for records that were
                    // processed before the failure.
                    databaseTransaction.Rollback();
                    webResult.message = string.Format(CONNECTOR_LOG_MESSAGE_ERROR_IMPORT, IMPORT_LABEL) + " Error: " + eProcess.Message + " DataSet ID: " + connectorESDDataSetID + " DataSet File Path: " + dataSetDatabasePath;
                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, string.Format(CONNECTOR_LOG_MESSAGE_ERROR_IMPORT, IMPORT_LABEL), "Error: " + eProcess.Message + " DataSet ID: " + connectorESDDataSetID + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.ERROR);
                }
                finally
                {
                    // The connection is closed on both success and failure. Commands prepared on
                    // it cannot be reused after this point.
                    databaseConnection.Close();
                }
            }
            catch (Exception eConnect)
            {
                webResult.message = string.Format(CONNECTOR_LOG_MESSAGE_ERROR_CONNECTION, IMPORT_LABEL) + " Error: " + eConnect.Message + " DataSet ID: " + connectorESDDataSetID + " DataSet File Path: " + dataSetDatabasePath;
                MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, string.Format(CONNECTOR_LOG_MESSAGE_ERROR_CONNECTION, IMPORT_LABEL), "Error: " + eConnect.Message + " DataSet ID: " + connectorESDDataSetID + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.ERROR);
            }

            // The dictionaries are cleared on every path, including failures, so a later run on
            // this instance reloads its state from the database.
            makerModelMappingKeys.Clear();
            makerModelMappingUpdatedKeys.Clear();
            attributeProfileKeys.Clear();
            attributeKeys.Clear();
            attributeDataTypeKeys.Clear();
            makerModelMappingAttributeStringValueKeys.Clear();
            makerModelMappingAttributeStringValueUpdatedKeys.Clear();
            makerModelMappingAttributeNumberValueKeys.Clear();
            makerModelMappingAttributeNumberValueUpdatedKeys.Clear();

            return webResult;
        }

        /**
         * Process configurations to determine how to read and process import data.
         * $param SQLiteConnection databaseConnection Established connections to dataset database.
         * $param SQLiteTransaction databaseTransaction Established transaction to dataset database.
         */
        private void processConfigs(SQLiteConnection databaseConnection, SQLiteTransaction databaseTransaction)
        {
            // The commands are created with the fields the configs name, or with none when there
            // are no configs. All later steps use those commands.
            if (esdMakerModelMapping.configs != null)
            {
                string makerModelMappingDataFieldNames = ""; //Indicates which maker model mapping fields to process
                string makerModelMappingStockDataFieldNames = ""; //Indicates which maker model mapping stock fields to process

                if (esdMakerModelMapping.configs.ContainsKey(ESD_CONFIG_DATA_FIELDS))
                {
                    makerModelMappingDataFieldNames = esdMakerModelMapping.configs[ESD_CONFIG_DATA_FIELDS];
                    // A null config value is treated as empty. "".Split(',') gives one empty name
                    // that matches no field, so the UPDATE then sets only the flags and the
                    // timestamp.
                    if (makerModelMappingDataFieldNames == null) { makerModelMappingDataFieldNames = ""; }
                }

                // The stock field names are always empty here, so that argument never selects any
                // field.
                prepareDatabaseStatements(databaseConnection, databaseTransaction, makerModelMappingDataFieldNames.Split(','), makerModelMappingStockDataFieldNames.Split(','));
            }
            else
            {
                prepareDatabaseStatements(databaseConnection, databaseTransaction, new string[0], new string[0]);
            }
        }

        /**
         * Get expected data field configuration data to identify which fields to use when processing the record.
         * $param SQLiteConnection databaseConnection Established connections to dataset database.
         * $param SQLiteTransaction databaseTransaction Established transaction to dataset database.
         * $param string[] makerModelMappingDataFieldName List of maker model mapping data fields to update as part of this maker model mapping import.
         */
        private void prepareDatabaseStatements(SQLiteConnection databaseConnection, SQLiteTransaction databaseTransaction, string[] makerModelMappingDataFieldNames, string[] makerModelMappingStockDataFieldNames)
        {
            //Set up maker model mapping fields
            string sqlSetCommandString = "";
            updateMakerModelMappingRecordFields.Clear();
            // The outer loop runs over the known field list, so SET columns follow that list's
            // order, not the order given in the config. Unknown names in the config are ignored.
            // The break adds each known field only once, even if it is listed more than once.
            for (int h = 0; h < ESDocumentDataSetRecordField.MAKER_MODEL_MAPPING_FIELDS.Length; h++)
            {
                for (int i = 0; i < makerModelMappingDataFieldNames.Length; i++)
                {
                    if (ESDocumentDataSetRecordField.MAKER_MODEL_MAPPING_FIELDS[h].fieldName == makerModelMappingDataFieldNames[i])
                    {
                        // Each selected field adds one positional placeholder. processRecords adds
                        // one parameter per entry of updateMakerModelMappingRecordFields, in the
                        // same order.
                        sqlSetCommandString += "," + ESDocumentDataSetRecordField.MAKER_MODEL_MAPPING_FIELDS[h].fieldName + " = ?";
                        updateMakerModelMappingRecordFields.Add(ESDocumentDataSetRecordField.MAKER_MODEL_MAPPING_FIELDS[h]);
                        break;
                    }
                }
            }

            try
            {
                sqlUpdateMakerModelMappingCommand = new SQLiteCommand(string.Format(updateMakerModelMappingSQL, sqlSetCommandString), databaseConnection, databaseTransaction);
                sqlUpdateMakerModelMappingCommand.Prepare();
                sqlCreateMakerModelMappingCommand = new SQLiteCommand(createMakerModelMappingSQL, databaseConnection, databaseTransaction);
                sqlCreateMakerModelMappingCommand.Prepare();
                sqlInactivateMakerModelMappingCommand = new SQLiteCommand(inactivateMakerModelMappingString, databaseConnection, databaseTransaction);
                sqlInactivateMakerModelMappingCommand.Prepare();
                sqlSelectMakerModelMappingCommand = new SQLiteCommand(selectMakerModelMappingSQL, databaseConnection, databaseTransaction);
                sqlSelectMakerModelMappingCommand.Prepare();
                sqlSelectNewRecordCommand = new SQLiteCommand(selectNewRecordSQL, databaseConnection, databaseTransaction);
                sqlSelectNewRecordCommand.Prepare();
                sqlUnUpdateMakerModelMappingCommand = new SQLiteCommand(unUpdateMakerModelMappingSQL, databaseConnection, databaseTransaction);
                sqlUnUpdateMakerModelMappingCommand.Prepare();

                //Set up attribute and maker model mapping attribute values
                selectAttributeProfileCommand = new SQLiteCommand(selectAttributeProfileSQL, databaseConnection, databaseTransaction);
                selectAttributeProfileCommand.Prepare();
                selectAttributeCommand = new SQLiteCommand(selectAttributeSQL, databaseConnection, databaseTransaction);
                selectAttributeCommand.Prepare();
                selectMakerModelMappingAttributeValueCommand = new SQLiteCommand(selectMakerModelMappingAttributeValueSQL, databaseConnection, databaseTransaction);
                selectMakerModelMappingAttributeValueCommand.Prepare();
                createMakerModelMappingAttributeStringValueCommand = new SQLiteCommand(createMakerModelMappingAttributeStringValueSQL, databaseConnection, databaseTransaction);
                createMakerModelMappingAttributeStringValueCommand.Prepare();
                createMakerModelMappingAttributeNumberValueCommand = new SQLiteCommand(createMakerModelMappingAttributeNumberValueSQL, databaseConnection, databaseTransaction);
                createMakerModelMappingAttributeNumberValueCommand.Prepare();
                updateMakerModelMappingAttributeValueCommand = new SQLiteCommand(updateMakerModelMappingAttributeValueSQL, databaseConnection, databaseTransaction);
                updateMakerModelMappingAttributeValueCommand.Prepare();
                inactivateMakerModelMappingAttributeValueCommand = new SQLiteCommand(inactivateMakerModelMappingAttributeValueSQL, databaseConnection, databaseTransaction);
                inactivateMakerModelMappingAttributeValueCommand.Prepare();
                unUpdateMakerModelMappingAttributeValueCommand = new SQLiteCommand(unUpdateMakerModelMappingAttributeValueSQL, databaseConnection, databaseTransaction);
                unUpdateMakerModelMappingAttributeValueCommand.Prepare();
            }
            catch (Exception e)
            {
                // The inner error is kept as InnerException. The caller rolls back and reports
                // this message.
                throw new Exception("Unable to prepare sell unit import into data set database. Error: " + e.Message, e);
            }
        }

        /**
         * Any processing that should occur prior to maker model mapping processing.
         */
        private void preRecordProcessing()
        {
            //Load maker model mapping identifiers.
            SQLiteDataReader dbResult = sqlSelectMakerModelMappingCommand.ExecuteReader();
            // Keys are upper-cased, so rows that differ only in letter case share one key, and the
            // last row read keeps its identifier.
            while(dbResult.Read())
            {
                // Rows with any NULL key column are skipped, so those rows are never matched or
                // deactivated.
                if(!dbResult.IsDBNull(0) && !dbResult.IsDBNull(1) && !dbResult.IsDBNull(2) && !dbResult.IsDBNull(3))
                {
                    makerModelMappingKeys[new Tuple<string, string, string>(dbResult.GetString(1).ToUpper(), dbResult.GetString(2).ToUpper(), dbResult.GetString(3).ToUpper())] = dbResult.GetInt32(0);
                }                
            }
            dbResult.Close();

            //Load attribute profiles.
            dbResult = selectAttributeProfileCommand.ExecuteReader();
            while (dbResult.Read())
            {
                if (!dbResult.IsDBNull(0) && !dbResult.IsDBNull(1))
                {
                    attributeProfileKeys[dbResult.GetString(1).ToUpper()] = dbResult.GetInt32(0);
                }
            }
            dbResult.Close();

            //Load attributes and data type.
            dbResult = selectAttributeCommand.ExecuteReader();
            while (dbResult.Read())
            {
                if (!dbResult.IsDBNull(0) && !dbResult.IsDBNull(1))
                {
                    attributeKeys[dbResult.GetString(1).ToUpper()] = dbResult.GetInt32(0);
                    // Any data type other than number, compared without regard to case, is treated
                    // as string.
                    attributeDataTypeKeys[dbResult.GetString(1).ToUpper()] = dbResult.GetString(2).ToUpper() == ESDRecordAttribute.DATA_TYPE_NUMBER ? ESDRecordAttribute.DATA_TYPE_NUMBER : ESDRecordAttribute.DATA_TYPE_STRING;
                }
            }
            dbResult.Close();

            //Load maker model mapping attribute values and value.
            dbResult = selectMakerModelMappingAttributeValueCommand.ExecuteReader();
            while (dbResult.Read())
            {
                // All nine columns must be non-null, including both numberValue and stringValue,
                // whatever the data type. A row with either value NULL is not tracked.
                if (!dbResult.IsDBNull(0) && !dbResult.IsDBNull(1) && !dbResult.IsDBNull(2) && !dbResult.IsDBNull(3) && !dbResult.IsDBNull(4) && !dbResult.IsDBNull(5) && !dbResult.IsDBNull(6) && !dbResult.IsDBNull(7) && !dbResult.IsDBNull(8))
                {
                    int dataSetMakerModelMappingAttributeValueID = dbResult.GetInt32(0);
                    string keyAttributeProfileID = dbResult.GetString(1);
                    string keyAttributeID = dbResult.GetString(2);
                    string keyProductID = dbResult.GetString(3);
                    string keyMakerModelID = dbResult.GetString(4);
                    string keyCategoryID = dbResult.GetString(5);
                    string dataType = dbResult.GetString(6);
                    decimal numberValue = dbResult.GetDecimal(7);
                    string stringValue = dbResult.GetString(8);

                    // Number values go into the number dictionary keyed by the exact decimal. All
                    // other values go into the string dictionary keyed by the upper-cased text.
                    if (dataType.ToUpper() == ESDRecordAttribute.DATA_TYPE_NUMBER)
                    {
                        // The value is part of the key. A changed number for the same attribute
                        // does not match the old row: it creates a new row, and the old row stays
                        // in this dictionary to be deactivated.
                        Tuple<string, string, string, string, string, decimal> attribMappedKey = new Tuple<string, string, string, string, string, decimal>(keyAttributeProfileID.ToUpper(), keyAttributeID.ToUpper(), keyProductID.ToUpper(), keyMakerModelID.ToUpper(), keyCategoryID.ToUpper(), numberValue);
                        makerModelMappingAttributeNumberValueKeys[attribMappedKey] = dataSetMakerModelMappingAttributeValueID;
                    }
                    else
                    {
                        // String values are compared ignoring case. "Red" and "RED" map to the
                        // same existing row.
                        Tuple<string, string, string, string, string, string> attribMappedKey = new Tuple<string, string, string, string, string, string>(keyAttributeProfileID.ToUpper(), keyAttributeID.ToUpper(), keyProductID.ToUpper(), keyMakerModelID.ToUpper(), keyCategoryID.ToUpper(), stringValue.ToUpper());
                        makerModelMappingAttributeStringValueKeys[attribMappedKey] = dataSetMakerModelMappingAttributeValueID;
                    }
                }
            }
            dbResult.Close();

            //Set any existing maker model mapping as not current in case they are removed from the source system before processing.
            sqlUnUpdateMakerModelMappingCommand.ExecuteNonQuery();
            // The flags are reset after the existing rows are loaded and before any record is
            // processed. Every row the import touches is set back to isUpdated='Y', so rows left
            // at 'N' are the ones not sent.
            unUpdateMakerModelMappingAttributeValueCommand.ExecuteNonQuery();
        }

        /**
         * Processes all records included in the import.
         */
        private void processRecords()
        {
            if (esdMakerModelMapping != null && esdMakerModelMapping.dataRecords != null)
            {
                int rowIndex = 0;
                foreach (ESDRecordMakerModelMapping esdrMakerModelMapping in esdMakerModelMapping.dataRecords)
                {
                    // rowIndex counts every record, including skipped ones. It matches the
                    // record's 1-based position in dataRecords for error messages.
                    rowIndex++; //Increment for tracking purposes.

                    //Do not process record if missing required identifiers.
                    if (string.IsNullOrWhiteSpace(esdrMakerModelMapping.keyMakerModelID)) { continue; }
                    // A record missing any one of the three keys is skipped quietly, along with
                    // its attributes. It does not cause an error.
                    if (string.IsNullOrWhiteSpace(esdrMakerModelMapping.keyProductID)) { continue; }
                    if (string.IsNullOrWhiteSpace(esdrMakerModelMapping.keyCategoryID)) { continue; }

                    //Determine if maker model mapping should be created
                    int dataSetMakerModelMappingID = 0;
                    Tuple<string, string, string> mappedKey = new Tuple<string, string, string>(esdrMakerModelMapping.keyMakerModelID.ToUpper(), esdrMakerModelMapping.keyProductID.ToUpper(), esdrMakerModelMapping.keyCategoryID.ToUpper());
                    // When no existing mapping is found, TryGetValue leaves the identifier at 0,
                    // and 0 is then treated as "create".
                    makerModelMappingKeys.TryGetValue(mappedKey, out dataSetMakerModelMappingID);
                    // The first occurrence of a key in the batch wins. Later records with the same
                    // three keys (ignoring case) are skipped, including their attributes.
                    if (makerModelMappingUpdatedKeys.ContainsKey(mappedKey))
                    {
                        continue; //Duplicate record found.
                    }

                    // A new mapping is inserted with isUpdated='Y'. It still goes through the
                    // UPDATE below so that the configured fields are written.
                    if (dataSetMakerModelMappingID == 0)
                    {
                        //Create maker model mapping.
                        sqlCreateMakerModelMappingCommand.Parameters.AddWithValue("@param1", esdrMakerModelMapping.keyMakerModelID);
                        sqlCreateMakerModelMappingCommand.Parameters.AddWithValue("@param2", esdrMakerModelMapping.keyProductID);
                        sqlCreateMakerModelMappingCommand.Parameters.AddWithValue("@param3", esdrMakerModelMapping.keyCategoryID);
                        if (sqlCreateMakerModelMappingCommand.ExecuteNonQuery() == 1)
                        {
                            sqlCreateMakerModelMappingCommand.Parameters.Clear();
                            // The new identifier is read straight after the INSERT, before any
                            // other insert on this connection can change last_insert_rowid.
                            dataSetMakerModelMappingID = Convert.ToInt32(sqlSelectNewRecordCommand.ExecuteScalar());
                            // The key is added here and then removed after the UPDATE below, so a
                            // newly created mapping is never in the deactivation set.
                            makerModelMappingKeys.Add(mappedKey, dataSetMakerModelMappingID);
                        }
                        else
                        {
                            throw new Exception(string.Format(CONNECTOR_LOG_MESSAGE_ERROR_IMPORT, IMPORT_LABEL, rowIndex));
                        }
                    }

                    //Update maker model mapping record
                    int sqlFieldIndex = 1;
                    foreach (ESDocumentDataSetRecordField updateMakerModelMappingRecordField in updateMakerModelMappingRecordFields)
                    {
                        try
                        {
                            switch (updateMakerModelMappingRecordField.fieldName)
                            {
                                case "keyMakerModelID":
                                    sqlUpdateMakerModelMappingCommand.Parameters.AddWithValue("@param" + sqlFieldIndex, esdrMakerModelMapping.keyMakerModelID);
                                    break;
                                case "keyProductID":
                                    sqlUpdateMakerModelMappingCommand.Parameters.AddWithValue("@param" + sqlFieldIndex, esdrMakerModelMapping.keyProductID);
                                    break;
                                case "keyCategoryID":
                                    sqlUpdateMakerModelMappingCommand.Parameters.AddWithValue("@param" + sqlFieldIndex, esdrMakerModelMapping.keyCategoryID);
                                    break;
                                case "quantity":
                                    sqlUpdateMakerModelMappingCommand.Parameters.AddWithValue("@param" + sqlFieldIndex, esdrMakerModelMapping.quantity);
                                    break;
                                default:
                                    // Only these four field names can be written. Any other
                                    // configured field fails the record and rolls back the whole
                                    // import.
                                    throw new Exception("Unsupported maker model mapping field.");
                            }

                            sqlFieldIndex++;
                        }
                        catch (Exception eSql)
                        {
                            throw new Exception(string.Format(CONNECTOR_LOG_MESSAGE_ERROR_UPDATE_UNKNOWN_RECORD_FIELD, IMPORT_LABEL, eSql.Message, rowIndex, updateMakerModelMappingRecordField.fieldName));
                        }
                    } //End field foreach

                    // The identifier is added last to match the WHERE placeholder, which comes
                    // after all the SET placeholders.
                    sqlUpdateMakerModelMappingCommand.Parameters.AddWithValue("@param" + sqlFieldIndex, dataSetMakerModelMappingID);
                    // If no row matches the identifier, the whole import fails and is rolled back.
                    if(sqlUpdateMakerModelMappingCommand.ExecuteNonQuery() > 0)
                    {
                        sqlUpdateMakerModelMappingCommand.Parameters.Clear();
                        // Moving the key from the existing set to the updated set keeps it out of
                        // deactivation. It also marks the key as already handled for the duplicate
                        // check.
                        makerModelMappingKeys.Remove(mappedKey);
                        makerModelMappingUpdatedKeys.Add(mappedKey, dataSetMakerModelMappingID);
                    }
                    else
                    {
                        throw new Exception(string.Format(CONNECTOR_LOG_MESSAGE_ERROR_UPDATE_UNKNOWN_RECORD_FIELD, IMPORT_LABEL, rowIndex, dataSetMakerModelMappingID));
                    }

                    //Update maker model mapping attribute records.
                    if (esdrMakerModelMapping.attributes != null)
                    {
                        for (int i = 0; i < esdrMakerModelMapping.attributes.Count; i++)
                        {
                            ESDRecordAttributeValue attribute = esdrMakerModelMapping.attributes[i];
                            int dataSetAttributeProfileID = 0;
                            int dataSetAttributeID = 0;
                            int dataSetMakerModelMappingAttributeValueID = 0;
                            string dataType = ESDRecordAttribute.DATA_TYPE_STRING;
                            // An attribute is skipped without error when its profile or its
                            // attribute is unknown in the data set. Lookups ignore case.
                            if (attributeProfileKeys.TryGetValue(attribute.keyAttributeProfileID.ToUpper(), out dataSetAttributeProfileID))
                            {
                                if (attributeKeys.TryGetValue(attribute.keyAttributeID.ToUpper(), out dataSetAttributeID))
                                {
                                    // attributeKeys and attributeDataTypeKeys are filled together
                                    // in preRecordProcessing, so a found attribute always has a
                                    // data type here.
                                    attributeDataTypeKeys.TryGetValue(attribute.keyAttributeID.ToUpper(), out dataType);
                                } else { continue; }

                                //Create maker model mapping attribute value if missing.
                                Boolean valueFound = false;
                                // The data type comes from the attribute definition in the data
                                // set, not from the record. So it decides whether numberValue or
                                // stringValue is used.
                                if (dataType == ESDRecordAttribute.DATA_TYPE_NUMBER)
                                {
                                    // The key order here (profile, attribute, product, maker
                                    // model, category, value) must match the order used when
                                    // loading in preRecordProcessing, or existing rows will not be
                                    // found.
                                    Tuple<string, string, string, string, string, decimal> attribMappedKey = new Tuple<string, string, string, string, string, decimal>(attribute.keyAttributeProfileID.ToUpper(), attribute.keyAttributeID.ToUpper(), esdrMakerModelMapping.keyProductID.ToUpper(), esdrMakerModelMapping.keyMakerModelID.ToUpper(), esdrMakerModelMapping.keyCategoryID.ToUpper(), attribute.numberValue);
                                    if (!makerModelMappingAttributeNumberValueKeys.TryGetValue(attribMappedKey, out dataSetMakerModelMappingAttributeValueID) && !makerModelMappingAttributeNumberValueKeys.ContainsKey(attribMappedKey)) //Maker model mapping attribute not found, create it.
                                    {
                                        createMakerModelMappingAttributeNumberValueCommand.Parameters.AddWithValue("@param1", attribute.keyAttributeProfileID);
                                        createMakerModelMappingAttributeNumberValueCommand.Parameters.AddWithValue("@param2", attribute.keyAttributeID);
                                        createMakerModelMappingAttributeNumberValueCommand.Parameters.AddWithValue("@param3", esdrMakerModelMapping.keyProductID);
                                        createMakerModelMappingAttributeNumberValueCommand.Parameters.AddWithValue("@param4", esdrMakerModelMapping.keyMakerModelID);
                                        createMakerModelMappingAttributeNumberValueCommand.Parameters.AddWithValue("@param5", esdrMakerModelMapping.keyCategoryID);
                                        createMakerModelMappingAttributeNumberValueCommand.Parameters.AddWithValue("@param6", attribute.numberValue);
                                        if (createMakerModelMappingAttributeNumberValueCommand.ExecuteNonQuery() == 1)
                                        {
                                            createMakerModelMappingAttributeNumberValueCommand.Parameters.Clear();
                                            dataSetMakerModelMappingAttributeValueID = Convert.ToInt32(sqlSelectNewRecordCommand.ExecuteScalar());
                                            // A new value is recorded only in the updated set. It
                                            // is not placed in the existing set, so it is never
                                            // deactivated in this run.
                                            makerModelMappingAttributeNumberValueUpdatedKeys[attribMappedKey] = dataSetMakerModelMappingAttributeValueID;
                                        }
                                        else
                                        {
                                            throw new Exception(string.Format(CONNECTOR_LOG_MESSAGE_ERROR_ASSIGN_MAPPED_RECORD, IMPORT_RECORD_MAKER_MODEL_MAPPING_ATTRIBUTE_VALUE_LABEL, IMPORT_LABEL, rowIndex, dataSetMakerModelMappingAttributeValueID));
                                        }
                                    }
                                    else
                                    {
                                        // A matched existing row is moved out of the existing set
                                        // so that postRecordProcessing does not deactivate it.
                                        makerModelMappingAttributeNumberValueKeys.Remove(attribMappedKey);
                                        makerModelMappingAttributeNumberValueUpdatedKeys[attribMappedKey] = dataSetMakerModelMappingAttributeValueID;
                                        valueFound = true;
                                    }
                                }
                                else
                                {
                                    // The value is upper-cased only for the lookup. The insert
                                    // below stores stringValue exactly as sent.
                                    Tuple<string, string, string, string, string, string> attribMappedKey = new Tuple<string, string, string, string, string, string>(attribute.keyAttributeProfileID.ToUpper(), attribute.keyAttributeID.ToUpper(), esdrMakerModelMapping.keyProductID.ToUpper(), esdrMakerModelMapping.keyMakerModelID.ToUpper(), esdrMakerModelMapping.keyCategoryID.ToUpper(), attribute.stringValue.ToUpper());
                                    if (!makerModelMappingAttributeStringValueKeys.TryGetValue(attribMappedKey, out dataSetMakerModelMappingAttributeValueID) && !makerModelMappingAttributeStringValueKeys.ContainsKey(attribMappedKey)) //Maker model mapping attribute not found, create it.
                                    {
                                        createMakerModelMappingAttributeStringValueCommand.Parameters.AddWithValue("@param1", attribute.keyAttributeProfileID);
                                        createMakerModelMappingAttributeStringValueCommand.Parameters.AddWithValue("@param2", attribute.keyAttributeID);
                                        createMakerModelMappingAttributeStringValueCommand.Parameters.AddWithValue("@param3", esdrMakerModelMapping.keyProductID);
                                        createMakerModelMappingAttributeStringValueCommand.Parameters.AddWithValue("@param4", esdrMakerModelMapping.keyMakerModelID);
                                        createMakerModelMappingAttributeStringValueCommand.Parameters.AddWithValue("@param5", esdrMakerModelMapping.keyCategoryID);
                                        createMakerModelMappingAttributeStringValueCommand.Parameters.AddWithValue("@param6", attribute.stringValue);
                                        if (createMakerModelMappingAttributeStringValueCommand.ExecuteNonQuery() == 1)
                                        {
                                            createMakerModelMappingAttributeStringValueCommand.Parameters.Clear();
                                            dataSetMakerModelMappingAttributeValueID = Convert.ToInt32(sqlSelectNewRecordCommand.ExecuteScalar());
                                            makerModelMappingAttributeStringValueUpdatedKeys[attribMappedKey] = dataSetMakerModelMappingAttributeValueID;
                                        }
                                        else
                                        {
                                            throw new Exception(string.Format(CONNECTOR_LOG_MESSAGE_ERROR_ASSIGN_MAPPED_RECORD, IMPORT_RECORD_MAKER_MODEL_MAPPING_ATTRIBUTE_VALUE_LABEL, IMPORT_LABEL, rowIndex, dataSetMakerModelMappingAttributeValueID));
                                        }
                                    }
                                    else
                                    {
                                        makerModelMappingAttributeStringValueKeys.Remove(attribMappedKey);
                                        makerModelMappingAttributeStringValueUpdatedKeys[attribMappedKey] = dataSetMakerModelMappingAttributeValueID;
                                        valueFound = true;
                                    }
                                }

                                //Update maker model mapping attribute value record.
                                if (valueFound)
                                {
                                    updateMakerModelMappingAttributeValueCommand.Parameters.AddWithValue("@param1", dataSetMakerModelMappingAttributeValueID);
                                    // Anything other than exactly one updated row fails the
                                    // import.
                                    if (updateMakerModelMappingAttributeValueCommand.ExecuteNonQuery() != 1)
                                    {
                                        throw new Exception(string.Format(CONNECTOR_LOG_MESSAGE_ERROR_ASSIGN_MAPPED_RECORD, IMPORT_RECORD_MAKER_MODEL_MAPPING_ATTRIBUTE_VALUE_LABEL, IMPORT_LABEL, rowIndex, dataSetMakerModelMappingAttributeValueID));
                                    }
                                    updateMakerModelMappingAttributeValueCommand.Parameters.Clear();
                                }
                            }
                        }
                    }
                } //End maker model mapping processing foreach
            }
        }

        /**
         * Any post processing items that need to be flagged or cleaned up after the import.
         */
        private void postRecordProcessing()
        {
            //Remove any maker model mappings that are no longer being sent in this update.
            if (dataTransferMode == "COMPLETE")
            {
                //Deactivate maker model mapping.
                try
                {
                    // After processRecords, this dictionary holds only existing mappings that were
                    // not sent in this import. Each one gets isActive='N'.
                    foreach (int dataSetMakerModelMappingID in makerModelMappingKeys.Values)
                    {
                        // The parameter is cleared after each run so that exactly one identifier
                        // is bound for the single placeholder.
                        sqlInactivateMakerModelMappingCommand.Parameters.AddWithValue("@param1", dataSetMakerModelMappingID);
                        sqlInactivateMakerModelMappingCommand.ExecuteNonQuery();
                        sqlInactivateMakerModelMappingCommand.Parameters.Clear();
                    }
                }
                catch (Exception eUpdateUnknownRecords)
                {
                    throw new Exception(string.Format(CONNECTOR_LOG_MESSAGE_ERROR_DEACTIVATE_RECORDS, IMPORT_LABEL, eUpdateUnknownRecords.Message), eUpdateUnknownRecords);
                }

                //Deactivate maker model mapping attribute values that are string.
                try
                {
                    // The remaining string entries are existing values that were not sent. Values
                    // whose text changed are here too, under their old text.
                    foreach (int dataSetMakerModelMappingAttributeValueID in makerModelMappingAttributeStringValueKeys.Values)
                    {
                        inactivateMakerModelMappingAttributeValueCommand.Parameters.AddWithValue("@param1", dataSetMakerModelMappingAttributeValueID);
                        inactivateMakerModelMappingAttributeValueCommand.ExecuteNonQuery();
                        inactivateMakerModelMappingAttributeValueCommand.Parameters.Clear();
                    }
                }
                catch (Exception eUpdateUnknownRecords)
                {
                    throw new Exception(string.Format(CONNECTOR_LOG_MESSAGE_ERROR_DEACTIVATE_RECORDS, IMPORT_RECORD_MAKER_MODEL_MAPPING_ATTRIBUTE_VALUE_LABEL, eUpdateUnknownRecords.Message), eUpdateUnknownRecords);
                }

                //Deactivate maker model mapping attribute values that are number.
                try
                {
                    // Number values are deactivated the same way, keyed by their old exact decimal
                    // value.
                    foreach (int dataSetMakerModelMappingAttributeValueID in makerModelMappingAttributeNumberValueKeys.Values)
                    {
                        inactivateMakerModelMappingAttributeValueCommand.Parameters.AddWithValue("@param1", dataSetMakerModelMappingAttributeValueID);
                        inactivateMakerModelMappingAttributeValueCommand.ExecuteNonQuery();
                        inactivateMakerModelMappingAttributeValueCommand.Parameters.Clear();
                    }
                }
                catch (Exception eUpdateUnknownRecords)
                {
                    throw new Exception(string.Format(CONNECTOR_LOG_MESSAGE_ERROR_DEACTIVATE_RECORDS, IMPORT_RECORD_MAKER_MODEL_MAPPING_ATTRIBUTE_VALUE_LABEL, eUpdateUnknownRecords.Message), eUpdateUnknownRecords);
                }

           }
        }
    }
}
