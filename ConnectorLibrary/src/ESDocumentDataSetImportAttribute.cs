/*
 * Imports an attribute document into a SQLite data set file inside one transaction, keeping the
 * attribute_profile, attribute and product_attribute_value tables in step with it. runImport
 * prepares every statement on the open connection, loads the existing rows into dictionaries keyed
 * by upper-cased business keys, and clears each row's isUpdated flag. It then writes profiles,
 * their nested attributes, and finally the product value records. Each row the document touches
 * moves from a pending dictionary to an updated one and is flagged active and updated, and in
 * COMPLETE mode whatever is still pending at the end is flagged inactive. The statement fields and
 * dictionaries are shared state filled in this order, so the steps only work in the sequence
 * runImport calls them.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Data.SQLite;

using EcommerceStandardsDocuments;

namespace ConnectorLibrary
{
    /// <summary>
    /// The statement fields and dictionaries are filled by runImport and nothing in this class
    /// resets them, so each instance carries the state of its run.
    /// </summary>
    public class ESDocumentDataSetImportAttribute: ESDocumentDataSetImport
    {
        /// <summary>
        /// The document being imported: its attributeProfiles, with their nested attributes, and
        /// its dataRecords drive the three write passes.
        /// </summary>
        private ESDocumentAttribute esdAttribute;
        /// <summary>
        /// Goes into log and error messages, and also names failures on attribute rows; the two
        /// labels below name profile failures and product value failures.
        /// </summary>
        public const string IMPORT_LABEL = "Attribute";
		public const string IMPORT_RECORD_ATTRIBUTE_PROFILE_LABEL = "Attribute Profile";
		public const string IMPORT_RECORD_MAPPING_PRODUCT_LABEL = "Product Attribute Value";

        public const string ESD_CONFIG_ATTRIBUTE_PROFILES = "attributeProfiles";
        /// <summary>
        /// Only the exact string COMPLETE makes postRecordProcessing inactivate rows the document
        /// did not mention; the constructor always overwrites this default.
        /// </summary>
        private string dataTransferMode = "COMPLETE";
        /// <summary>
        /// Shared by every create path to read the row ID SQLite assigned to the insert just run,
        /// so it has to run straight after that insert on the same connection, before any other
        /// insert.
        /// </summary>
        private SQLiteCommand selectNewRecordCommand;
        /// <summary>
        /// Every command is bound to the connection and transaction passed to
        /// prepareDatabaseStatements, so the commands are only usable while that transaction is
        /// open.
        /// </summary>
        private SQLiteCommand selectAttributeProfileCommand, createAttributeProfileCommand, updateAttributeProfileCommand, inactivateAttributeProfileCommand, unUpdateAttributeProfileCommand;
        private SQLiteCommand selectAttributeCommand, createAttributeCommand, updateAttributeCommand, inactivateAttributeCommand, unUpdateAttributeCommand;
        private SQLiteCommand selectProductAttributeValueCommand, createProductAttributeStringValueCommand, createProductAttributeNumberValueCommand, updateProductAttributeValueCommand, inactivateProductAttributeValueCommand, unUpdateProductAttributeValueCommand;
        private const string selectNewRecordSQL = "SELECT last_insert_rowid()";
        /// <summary>
        /// Rows whose key is empty or NULL are never loaded, because a comparison with NULL is not
        /// true in SQL, so such rows are never matched or inactivated.
        /// </summary>
        private const string selectAttributeProfileSQL = "SELECT dataSetAttributeProfileID, keyAttributeProfileID FROM attribute_profile WHERE keyAttributeProfileID!=''";
		/// <summary>
		/// The new row starts active and updated; the timestamp expression gives epoch milliseconds
		/// at whole-second precision, e.g. 12 seconds after the epoch becomes 12000.
		/// </summary>
		private const string createAttributeProfileSQL = "INSERT INTO attribute_profile (keyAttributeProfileID, createdDateTime, lastModifiedDateTime, isActive, isUpdated) VALUES (?,STRFTIME('%s', 'now') * 1000, STRFTIME('%s', 'now') * 1000, 'Y','Y')";
        /// <summary>
        /// The placeholders are positional, so parameters must be added in the order name,
        /// description, row ID.
        /// </summary>
        private const string updateAttributeProfileSQL = "UPDATE attribute_profile SET name=?, description=?, lastModifiedDateTime=STRFTIME('%s', 'now') * 1000, isActive='Y', isUpdated='Y' WHERE dataSetAttributeProfileID = ?";
        /// <summary>
        /// Inactivation also clears isUpdated, so an inactivated row never looks as if this run
        /// touched it.
        /// </summary>
        private const string inactivateAttributeProfileSQL = "UPDATE attribute_profile SET IsActive='N', isUpdated='N' WHERE dataSetAttributeProfileID = ?";
        /// <summary>
        /// There is no WHERE clause: this clears isUpdated on every row of the table, active or
        /// not, before the run marks the rows it touches.
        /// </summary>
        private const string unUpdateAttributeProfileSQL = "UPDATE attribute_profile SET isUpdated='N'";
        private const string selectAttributeSQL = "SELECT dataSetAttributeID, keyAttributeID, dataType FROM attribute WHERE keyAttributeID!=''";
        private const string createAttributeSQL = "INSERT INTO attribute (keyAttributeID, createdDateTime, lastModifiedDateTime, isActive, isUpdated) VALUES (?,STRFTIME('%s', 'now') * 1000, STRFTIME('%s', 'now') * 1000, 'Y','Y')";
        /// <summary>
        /// Moves the attribute to whichever profile listed it and stores its normalised data type;
        /// parameters bind in the order profile key, name, type, row ID.
        /// </summary>
        private const string updateAttributeSQL = "UPDATE attribute SET keyAttributeProfileID=?, name=?, dataType=?, lastModifiedDateTime=STRFTIME('%s', 'now') * 1000, isActive='Y', isUpdated='Y' WHERE dataSetAttributeID = ?";
        private const string inactivateAttributeSQL = "UPDATE attribute SET IsActive='N', isUpdated='N' WHERE dataSetAttributeID = ?";
        private const string unUpdateAttributeSQL = "UPDATE attribute SET isUpdated='N'";
        /// <summary>
        /// The inner join takes dataType from the attribute table, so a value row whose
        /// keyAttributeID matches no attribute row is not loaded and therefore never reaches the
        /// inactivation step.
        /// </summary>
        private const string selectProductAttributeValueSQL = "SELECT dataSetProductAttributeValueID, product_attribute_value.keyAttributeProfileID, product_attribute_value.keyAttributeID, keyProductID, dataType, numberValue, stringValue FROM product_attribute_value INNER JOIN attribute ON (attribute.keyAttributeID = product_attribute_value.keyAttributeID) WHERE product_attribute_value.keyAttributeProfileID!='' AND product_attribute_value.keyAttributeID!='' AND keyProductID!=''";
        /// <summary>
        /// String and number values use separate inserts because each one fills only its own value
        /// column and leaves the other column out of the insert.
        /// </summary>
        private const string createProductAttributeStringValueSQL = "INSERT INTO product_attribute_value (keyAttributeProfileID, keyAttributeID, keyProductID, stringValue, createdDateTime, lastModifiedDateTime, isActive, isUpdated) VALUES (?, ?, ?, ?, STRFTIME('%s', 'now') * 1000, STRFTIME('%s', 'now') * 1000, 'Y', 'Y')";
        private const string createProductAttributeNumberValueSQL = "INSERT INTO product_attribute_value (keyAttributeProfileID, keyAttributeID, keyProductID, numberValue, createdDateTime, lastModifiedDateTime, isActive, isUpdated) VALUES (?, ?, ?, ?, STRFTIME('%s', 'now') * 1000, STRFTIME('%s', 'now') * 1000, 'Y', 'Y')";
        /// <summary>
        /// Only the timestamp and flags change, because an existing row is found by its full key
        /// including its value; a string row matched case-insensitively keeps the casing it was
        /// first stored with.
        /// </summary>
        private const string updateProductAttributeValueSQL = "UPDATE product_attribute_value SET lastModifiedDateTime=STRFTIME('%s', 'now') * 1000, isActive='Y', isUpdated='Y' WHERE dataSetProductAttributeValueID = ?";
        private const string inactivateProductAttributeValueSQL = "UPDATE product_attribute_value SET IsActive='N', isUpdated='N' WHERE dataSetProductAttributeValueID = ?";
        private const string unUpdateProductAttributeValueSQL = "UPDATE product_attribute_value SET isUpdated='N'";

        /// <summary>
        /// Existing profile rows not yet seen in this run, mapping upper-cased key to row ID;
        /// whatever is left here at the end is what COMPLETE mode inactivates.
        /// </summary>
        private Dictionary<string, int> attributeProfileKeys = new Dictionary<string, int>();
        /// <summary>
        /// Profile rows written in this run; a key found here makes later duplicates in the
        /// document get skipped.
        /// </summary>
        private Dictionary<string, int> attributeProfileUpdatedKeys = new Dictionary<string, int>();
        private Dictionary<string, int> attributeKeys = new Dictionary<string, int>();
        private Dictionary<string, int> attributeUpdatedKeys = new Dictionary<string, int>();
        /// <summary>
        /// Maps an upper-cased attribute key to DATA_TYPE_NUMBER or DATA_TYPE_STRING, loaded from
        /// the data set and overwritten by attributes in the document; it decides which value
        /// dictionary a product value record uses.
        /// </summary>
        private Dictionary<string, string> attributeDataTypeKeys = new Dictionary<string, string>();
        /// <summary>
        /// The key is profile, attribute, product and value, all upper-cased, so one product can
        /// hold several rows for the same attribute, one for each distinct value.
        /// </summary>
        private Dictionary<Tuple<string, string, string, string>, int> productAttributeStringValueKeys = new Dictionary<Tuple<string, string, string, string>, int>();
        private Dictionary<Tuple<string, string, string, string>, int> productAttributeStringValueUpdatedKeys = new Dictionary<Tuple<string, string, string, string>, int>();
        /// <summary>
        /// Number keys hold the decimal itself, so a changed number never matches its old row: if
        /// row 7 holds 10 for product P1, an incoming 12 inserts a new row and row 7 stays pending,
        /// to be inactivated in COMPLETE mode.
        /// </summary>
        private Dictionary<Tuple<string, string, string, decimal>, int> productAttributeNumberValueKeys = new Dictionary<Tuple<string, string, string, decimal>, int>();
        private Dictionary<Tuple<string, string, string, decimal>, int> productAttributeNumberValueUpdatedKeys = new Dictionary<Tuple<string, string, string, decimal>, int>();
        
        /// <summary>
        /// Only stores the inputs; no database work happens until runImport is called.
        /// </summary>
        public ESDocumentDataSetImportAttribute(int connectorESDDataSetID, string dataSetDatabasePath, ESDocumentAttribute esdAttribute, string dataTransferMode) 
        {
            this.connectorESDDataSetID = connectorESDDataSetID;
            this.dataSetDatabasePath = dataSetDatabasePath;
            this.esdAttribute = esdAttribute;
            this.dataTransferMode = dataTransferMode;
        }

        // import the document into the data set
        public WebResultHTTPResponse runImport() {
            // The result starts as an error and only becomes a success after the commit, so every
            // path that fails returns failure text.
            WebResultHTTPResponse webResult = new WebResultHTTPResponse(WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING, "Unable to save the attribute data to the data set.");
            try 
            {
                MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, String.Format(CONNECTOR_LOG_MESSAGE_ATTEMPT_IMPORT_DATA, IMPORT_LABEL), "DataSet ID: "+this.connectorESDDataSetID.ToString()+" DataSet File Path: "+this.dataSetDatabasePath, MessageLogEvent.DEBUG);
                // The data source is the file path as given; failures opening it are caught by the
                // outer handler and reported as connection errors rather than import errors.
                using (SQLiteConnection databaseConnection = new SQLiteConnection("Data Source=" + this.dataSetDatabasePath))
                {
                    databaseConnection.Open();
                    // One transaction covers the flag reset, all writes and the inactivation, so a
                    // failure at any step leaves the data set as it was before the run.
                    SQLiteTransaction databaseTransaction = databaseConnection.BeginTransaction();
                    try {
                        MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_PROCESS_CONFIGS, "DataSet ID: "+this.connectorESDDataSetID.ToString()+" DataSet File Path: "+this.dataSetDatabasePath, MessageLogEvent.DEBUG);
                        // process any config information provided
                        processConfigs(databaseConnection, databaseTransaction);

                        MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_PRE_PROCESS, "DataSet ID: "+this.connectorESDDataSetID.ToString()+" DataSet File Path: "+this.dataSetDatabasePath, MessageLogEvent.DEBUG);
                        // prepare data for the import run
                        preRecordProcessing();
                        
                        // Profiles and their attributes must be written before value records,
                        // because a value record is only kept when its profile and attribute keys
                        // are found in the dictionaries those steps fill.
                        MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_PRE_PROCESS, "DataSet ID: "+this.connectorESDDataSetID.ToString()+" DataSet File Path: "+this.dataSetDatabasePath, MessageLogEvent.DEBUG);
                        // process records provided
                        processAttributeProfileRecords();

                        MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_PROCESS, "DataSet ID: "+this.connectorESDDataSetID.ToString()+" DataSet File Path: "+this.dataSetDatabasePath, MessageLogEvent.DEBUG);
                        // process attribute value records provided
                        processAttributeValueRecords();

                        // Inactivation has to come last, so that the only rows still pending are
                        // those no part of the document matched.
                        MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_POST_PROCESS, "DataSet ID: "+this.connectorESDDataSetID.ToString()+" DataSet File Path: "+this.dataSetDatabasePath, MessageLogEvent.DEBUG);
                        // commit any cleanup or changes to the imported data
                        postRecordProcessing();
                        
                        // commit the changes to the data set
                        MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_COMMIT_CHANGES, "DataSet ID: "+this.connectorESDDataSetID.ToString()+" DataSet File Path: "+this.dataSetDatabasePath, MessageLogEvent.DEBUG);
                        databaseTransaction.Commit();
                        MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, String.Format(CONNECTOR_LOG_MESSAGE_IMPORT_SUCCESS, IMPORT_LABEL), "DataSet ID: "+this.connectorESDDataSetID.ToString()+" DataSet File Path: "+this.dataSetDatabasePath, MessageLogEvent.INFO);
                        // update the status and message
                        webResult.resultStatus = WebResultConstants.RESULT_SUCCESS;
                        webResult.message = CONNECTOR_LOG_MESSAGE_DATA_PROCESSED;
                    } catch (Exception e) {
                        // rollback the processing
                        databaseTransaction.Rollback();

                        // The message combines the formatted label, the exception text and the
                        // data set identity; it is both returned to the caller and logged at error
                        // level.
                        webResult.message = String.Format(CONNECTOR_LOG_MESSAGE_ERROR_IMPORT, IMPORT_LABEL)+" Error: "+e.Message+" DataSet ID: "+this.connectorESDDataSetID.ToString()+" DataSet File Path: "+this.dataSetDatabasePath;
                        MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, String.Format(CONNECTOR_LOG_MESSAGE_ERROR_IMPORT, IMPORT_LABEL), "Error: "+e.Message+" DataSet ID: "+this.connectorESDDataSetID.ToString()+" DataSet File Path: "+this.dataSetDatabasePath, MessageLogEvent.ERROR);
                    } finally {
                        // Runs on both success and failure; the using block disposes the
                        // connection afterwards as well.
                        databaseConnection.Close();
                    }
                }
            } catch (Exception e) {
                // Reached when the connection cannot be opened, when the transaction cannot be
                // started, or when an exception escapes the inner handler.
                webResult.message = String.Format(CONNECTOR_LOG_MESSAGE_ERROR_CONNECTION, IMPORT_LABEL)+" Error: "+e.Message+" DataSet ID: "+this.connectorESDDataSetID.ToString()+" DataSet File Path: "+this.dataSetDatabasePath;
                MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, String.Format(CONNECTOR_LOG_MESSAGE_ERROR_CONNECTION, IMPORT_LABEL), "Error: "+e.Message+" DataSet ID: "+this.connectorESDDataSetID.ToString()+" DataSet File Path: "+this.dataSetDatabasePath, MessageLogEvent.ERROR);
            }
            return webResult;
        }

        // process any configs
        private void processConfigs(SQLiteConnection databaseConnection, SQLiteTransaction databaseTransaction)
        {
            // The only work done for configs is preparing the statements that every later step
            // needs.
            prepareDatabaseStatements(databaseConnection, databaseTransaction);
        }

        // setup database statements
        private void prepareDatabaseStatements(SQLiteConnection databaseConnection, SQLiteTransaction databaseTransaction) 
        {
            string conditions = "";
            try 
            {
                // Each command is created with the transaction attached and prepared once, then
                // reused for every record with fresh parameters.
                selectNewRecordCommand = new SQLiteCommand(string.Format(selectNewRecordSQL, conditions), databaseConnection, databaseTransaction);
                selectNewRecordCommand.Prepare();

                selectAttributeProfileCommand = new SQLiteCommand(string.Format(selectAttributeProfileSQL, conditions), databaseConnection, databaseTransaction);
                selectAttributeProfileCommand.Prepare();
                createAttributeProfileCommand = new SQLiteCommand(createAttributeProfileSQL, databaseConnection, databaseTransaction);
                createAttributeProfileCommand.Prepare();
                updateAttributeProfileCommand = new SQLiteCommand(updateAttributeProfileSQL, databaseConnection, databaseTransaction);
                updateAttributeProfileCommand.Prepare();
                inactivateAttributeProfileCommand = new SQLiteCommand(inactivateAttributeProfileSQL, databaseConnection, databaseTransaction);
                inactivateAttributeProfileCommand.Prepare();
                unUpdateAttributeProfileCommand = new SQLiteCommand(unUpdateAttributeProfileSQL, databaseConnection, databaseTransaction);
                unUpdateAttributeProfileCommand.Prepare();

                selectAttributeCommand = new SQLiteCommand(selectAttributeSQL, databaseConnection, databaseTransaction);
                selectAttributeCommand.Prepare();
                createAttributeCommand = new SQLiteCommand(createAttributeSQL, databaseConnection, databaseTransaction);
                createAttributeCommand.Prepare();
                updateAttributeCommand = new SQLiteCommand(updateAttributeSQL, databaseConnection, databaseTransaction);
                updateAttributeCommand.Prepare();
                inactivateAttributeCommand = new SQLiteCommand(inactivateAttributeSQL, databaseConnection, databaseTransaction);
                inactivateAttributeCommand.Prepare();
                unUpdateAttributeCommand = new SQLiteCommand(unUpdateAttributeSQL, databaseConnection, databaseTransaction);
                unUpdateAttributeCommand.Prepare();

                selectProductAttributeValueCommand = new SQLiteCommand(selectProductAttributeValueSQL, databaseConnection, databaseTransaction);
                selectProductAttributeValueCommand.Prepare();
                createProductAttributeStringValueCommand = new SQLiteCommand(createProductAttributeStringValueSQL, databaseConnection, databaseTransaction);
                createProductAttributeStringValueCommand.Prepare();
                createProductAttributeNumberValueCommand = new SQLiteCommand(createProductAttributeNumberValueSQL, databaseConnection, databaseTransaction);
                createProductAttributeNumberValueCommand.Prepare();
                updateProductAttributeValueCommand = new SQLiteCommand(updateProductAttributeValueSQL, databaseConnection, databaseTransaction);
                updateProductAttributeValueCommand.Prepare();
                inactivateProductAttributeValueCommand = new SQLiteCommand(inactivateProductAttributeValueSQL, databaseConnection, databaseTransaction);
                inactivateProductAttributeValueCommand.Prepare();
                unUpdateProductAttributeValueCommand = new SQLiteCommand(unUpdateProductAttributeValueSQL, databaseConnection, databaseTransaction);
                unUpdateProductAttributeValueCommand.Prepare();
            } catch (Exception e) {
                // Any preparation failure, such as a missing table or column, is rethrown with the
                // original as the inner exception and ends the run through the rollback in
                // runImport.
                throw new Exception("Unable to prepare sell unit import into data set database. Error: "+e.Message, e); 
            }
        }
        // do any cleanup of the data before the import
        private void preRecordProcessing() 
        {
            SQLiteDataReader reader;

            // get the active attribute profile data
            reader = selectAttributeProfileCommand.ExecuteReader();
            while (reader.Read())
            {
                if (!reader.IsDBNull(0) && !reader.IsDBNull(1)) 
                {
                    // Key matching is case-insensitive: a stored 'color' and an incoming 'COLOR'
                    // resolve to the same row, and if two stored keys differ only by case, the one
                    // read later wins.
                    attributeProfileKeys[reader.GetString(1).ToUpper()] = reader.GetInt32(0);
                }
            }
            // Each reader is closed before the next command runs on the same connection.
            reader.Close();
            
            // get the active attribute data
            reader = selectAttributeCommand.ExecuteReader();
            while (reader.Read())
            {
                if (!reader.IsDBNull(0) && !reader.IsDBNull(1)) 
                {
                    attributeKeys[reader.GetString(1).ToUpper()] = reader.GetInt32(0);
                    // A stored type that does not match DATA_TYPE_NUMBER once upper-cased is
                    // recorded as DATA_TYPE_STRING, so value rows for that attribute are keyed by
                    // their stringValue.
                    attributeDataTypeKeys[reader.GetString(1).ToUpper()] = reader.GetString(2).ToUpper() == ESDRecordAttribute.DATA_TYPE_NUMBER ? ESDRecordAttribute.DATA_TYPE_NUMBER : ESDRecordAttribute.DATA_TYPE_STRING;
                }
            }
            reader.Close();

            // get the active attribute value
            reader = selectProductAttributeValueCommand.ExecuteReader();
            while (reader.Read())
            {
                // The row is skipped if any key column is null, or if the value column used by its
                // data type is null.
                if (!reader.IsDBNull(0) && !reader.IsDBNull(1) && !reader.IsDBNull(2) && !reader.IsDBNull(3) && !reader.IsDBNull(4)) 
                {
                    // The type comes from the joined attribute row and decides which value column
                    // becomes the last element of the key.
                    if (reader.GetString(4).ToUpper() == ESDRecordAttribute.DATA_TYPE_NUMBER)
                    {
                        if (reader.IsDBNull(5)) continue;
                        // The number key uses the decimal read from numberValue, so an incoming
                        // record matches this row only when its value compares equal.
                        Tuple<string, string, string, decimal> theKey = new Tuple<string, string, string, decimal>(reader.GetString(1).ToUpper(), reader.GetString(2).ToUpper(), reader.GetString(3).ToUpper(), reader.GetDecimal(5));
                        productAttributeNumberValueKeys[theKey] = reader.GetInt32(0);
                    } else {
                        if (reader.IsDBNull(6)) continue;
                        // The stored string is upper-cased here in the same way incoming values
                        // are, so differences in casing still match.
                        Tuple<string, string, string, string> theKey = new Tuple<string, string, string, string>(reader.GetString(1).ToUpper(), reader.GetString(2).ToUpper(), reader.GetString(3).ToUpper(), reader.GetString(6).ToUpper());
                        productAttributeStringValueKeys[theKey] = reader.GetInt32(0);
                    }
                }
            }
            reader.Close();

            // reset updated flag
            unUpdateAttributeProfileCommand.ExecuteNonQuery();
            unUpdateAttributeCommand.ExecuteNonQuery();            
            unUpdateProductAttributeValueCommand.ExecuteNonQuery();
        }

        // process the attribute profile records
        private void processAttributeProfileRecords()
        {
            // insert any attribute profile records
            if (esdAttribute.attributeProfiles != null) 
            {
                // Positions count from 1 and include skipped records, so error messages point at
                // the record's place in the document.
                int esdRecordPosition = 0;
                foreach (ESDRecordAttributeProfile esdRecord in esdAttribute.attributeProfiles)
                {
                    esdRecordPosition++;
                    // check if there is a key
                    if (String.IsNullOrWhiteSpace(esdRecord.keyAttributeProfileID)) {
                        // A profile with a blank key is skipped together with all of its nested
                        // attributes.
                        continue;
                    }
                    // determine if the record already exists
                    int theRecordID = 0;
                    // On a miss theRecordID stays 0, which the create step below treats as a new
                    // profile.
                    attributeProfileKeys.TryGetValue(esdRecord.keyAttributeProfileID.ToUpper(), out theRecordID);

                    // check if already updated in this request
                    if (attributeProfileUpdatedKeys.ContainsKey(esdRecord.keyAttributeProfileID.ToUpper())) {
                        // A repeated profile key is skipped whole, attributes included, so the
                        // first occurrence in the document wins.
                        continue;
                    }
                    // create the record if it doesn't exist
                    if (theRecordID == 0) 
                    {
                        createAttributeProfileCommand.Parameters.Clear();
                        createAttributeProfileCommand.Parameters.AddWithValue("@param1", esdRecord.keyAttributeProfileID);
                        // The insert only sets the key and flags; name and description come from
                        // the update that follows for every profile, new or existing.
                        if (createAttributeProfileCommand.ExecuteNonQuery() == 1) {
                            theRecordID = Convert.ToInt32(selectNewRecordCommand.ExecuteScalar());
                            // The new row goes into the pending map first, so the update path
                            // below moves it to the updated map in the same way as an existing
                            // row.
                            attributeProfileKeys.Add(esdRecord.keyAttributeProfileID.ToUpper(), theRecordID);
                        } else {
                            throw new Exception(String.Format(CONNECTOR_LOG_MESSAGE_ERROR_IMPORT, IMPORT_RECORD_ATTRIBUTE_PROFILE_LABEL, esdRecordPosition));
                        }
                    }
                    // Parameters are positional and are cleared after each successful update, so
                    // each record binds name, description and row ID in that order; null strings
                    // are stored as empty strings.
                    updateAttributeProfileCommand.Parameters.AddWithValue("@param1", esdRecord.name != null ? esdRecord.name : "");
                    updateAttributeProfileCommand.Parameters.AddWithValue("@param2", esdRecord.description != null ? esdRecord.description : "");
                    updateAttributeProfileCommand.Parameters.AddWithValue("@param3", theRecordID);
                    if (updateAttributeProfileCommand.ExecuteNonQuery() > 0) {
                        // clear out the for add and add to updated so it's not deleted
                        updateAttributeProfileCommand.Parameters.Clear();
                        // Taking the key out of the pending map keeps the row from being
                        // inactivated by postRecordProcessing.
                        attributeProfileKeys.Remove(esdRecord.keyAttributeProfileID.ToUpper());
                        attributeProfileUpdatedKeys.Add(esdRecord.keyAttributeProfileID.ToUpper(), theRecordID);
                    } else {
                        throw new Exception(String.Format(CONNECTOR_LOG_MESSAGE_ERROR_UPDATE_UNKNOWN_RECORD_FIELD, IMPORT_RECORD_ATTRIBUTE_PROFILE_LABEL, esdRecordPosition, theRecordID));
                    }
                    // process the attribute records
                    if (esdRecord.attributes != null) 
                    {
                        // The profile key is passed as written in the document, not upper-cased,
                        // and that text is what gets stored on each attribute row.
                        processAttributeRecords(esdRecord.keyAttributeProfileID, esdRecord.attributes);
                    }
                }
            }
        }
        /// <summary>
        /// Creates or updates each attribute of one profile and records its normalised type for the
        /// value pass; it does nothing when the profile key is blank.
        /// </summary>
        private void processAttributeRecords(string keyAttributeProfileID, ESDRecordAttribute[] attributeRecords)
        {
            if (!string.IsNullOrWhiteSpace(keyAttributeProfileID))
            {
                // insert any attribute records
                int esdRecordPosition = 0;
                // attributeRecords must not be null; the caller checks this before calling.
                foreach (ESDRecordAttribute esdRecord in attributeRecords)
                {
                    esdRecordPosition++;
                    // check if there is a key
                    if (String.IsNullOrWhiteSpace(esdRecord.keyAttributeID)) {
                        continue;
                    }
                    // determine if the record already exists
                    int theRecordID = 0;
                    attributeKeys.TryGetValue(esdRecord.keyAttributeID.ToUpper(), out theRecordID);

                    // check if already updated in this request
                    if (attributeUpdatedKeys.ContainsKey(esdRecord.keyAttributeID.ToUpper())) {
                        // An attribute key already written under an earlier profile is skipped, so
                        // the first profile that lists it keeps it.
                        continue;
                    }
                    // create the record if it doesn't exist
                    if (theRecordID == 0) 
                    {
                        createAttributeCommand.Parameters.Clear();
                        createAttributeCommand.Parameters.AddWithValue("@param1", esdRecord.keyAttributeID);
                        if (createAttributeCommand.ExecuteNonQuery() == 1) {
                            theRecordID = Convert.ToInt32(selectNewRecordCommand.ExecuteScalar());
                            attributeKeys.Add(esdRecord.keyAttributeID.ToUpper(), theRecordID);
                        } else {
                            throw new Exception(String.Format(CONNECTOR_LOG_MESSAGE_ERROR_IMPORT, IMPORT_LABEL, esdRecordPosition));
                        }
                    }
                    // A missing data type, or one that does not match DATA_TYPE_NUMBER once
                    // upper-cased, is stored as DATA_TYPE_STRING.
                    string dataType = ESDRecordAttribute.DATA_TYPE_STRING;
                    if (esdRecord.dataType != null && esdRecord.dataType.ToUpper() == ESDRecordAttribute.DATA_TYPE_NUMBER) dataType = ESDRecordAttribute.DATA_TYPE_NUMBER;

                    updateAttributeCommand.Parameters.AddWithValue("@param1", keyAttributeProfileID);
                    updateAttributeCommand.Parameters.AddWithValue("@param2", esdRecord.name != null ? esdRecord.name : "");
                    updateAttributeCommand.Parameters.AddWithValue("@param3", dataType);
                    updateAttributeCommand.Parameters.AddWithValue("@param4", theRecordID);
                    if (updateAttributeCommand.ExecuteNonQuery() > 0) {
                        // clear out the for add and add to updated so it's not deleted
                        updateAttributeCommand.Parameters.Clear();
                        attributeKeys.Remove(esdRecord.keyAttributeID.ToUpper());
                        attributeUpdatedKeys.Add(esdRecord.keyAttributeID.ToUpper(), theRecordID);
                        // Overwriting the type here makes value records later in this same
                        // document follow the new type rather than the one loaded from the data
                        // set.
                        attributeDataTypeKeys[esdRecord.keyAttributeID.ToUpper()] = dataType;
                    } else {
                        throw new Exception(String.Format(CONNECTOR_LOG_MESSAGE_ERROR_UPDATE_UNKNOWN_RECORD_FIELD, IMPORT_LABEL, esdRecordPosition, theRecordID));
                    }
                }
            }
        }
        
        // process the attribute value records
        private void processAttributeValueRecords() 
        {
            // insert any attribute data
            if (esdAttribute != null && esdAttribute.dataRecords != null) 
            {
                int esdRecordPosition = 0;
                foreach (ESDRecordAttributeValue esdRecord in esdAttribute.dataRecords)
                {
                    esdRecordPosition++;
                    // check if there is an attribute profile key and attribute key
                    int theAttributeProfileID = 0, theAttributeID = 0, theAttributeValueID = 0;
                    // The updated maps are checked before the pending ones, so a profile or
                    // attribute that exists in the data set but is absent from the document is
                    // still accepted; a record matching neither is skipped.
                    if (!attributeProfileUpdatedKeys.TryGetValue(esdRecord.keyAttributeProfileID.ToUpper(), out theAttributeProfileID)) 
                    {
                        if (!attributeProfileKeys.TryGetValue(esdRecord.keyAttributeProfileID.ToUpper(), out theAttributeProfileID)) 
                        {
                            continue;
                        }
                    }
                    // If the attribute has no entry in attributeDataTypeKeys, TryGetValue sets
                    // attributeDataType to null, and the record still takes the string path below.
                    string attributeDataType = ESDRecordAttribute.DATA_TYPE_STRING;
                    if (attributeUpdatedKeys.TryGetValue(esdRecord.keyAttributeID.ToUpper(), out theAttributeID)) 
                    {
                        attributeDataTypeKeys.TryGetValue(esdRecord.keyAttributeID.ToUpper(), out attributeDataType);
                    } 
                    else 
                    {
                        if (attributeKeys.TryGetValue(esdRecord.keyAttributeID.ToUpper(), out theAttributeID)) 
                        {
                            attributeDataTypeKeys.TryGetValue(esdRecord.keyAttributeID.ToUpper(), out attributeDataType);
                        } 
                        else 
                        {
                            continue;
                        }
                    }
                    // Records without a product key are ignored.
                    if (!String.IsNullOrWhiteSpace(esdRecord.keyProductID)) 
                    {
                        bool performUpdate = false;
                        // determine if the record already exists
                        if (attributeDataType == ESDRecordAttribute.DATA_TYPE_NUMBER) 
                        {
                            // determine if the data record already exists
                            Tuple<string, string, string, decimal> theKey = new Tuple<string, string, string, decimal>(esdRecord.keyAttributeProfileID.ToUpper(), esdRecord.keyAttributeID.ToUpper(), esdRecord.keyProductID.ToUpper(), esdRecord.numberValue);
                            // A value is looked up among the pending rows and then among the rows
                            // already written in this run, so a repeated record reuses its row.
                            if (!productAttributeNumberValueKeys.TryGetValue(theKey, out theAttributeValueID) && !productAttributeNumberValueUpdatedKeys.TryGetValue(theKey, out theAttributeValueID)) 
                            {
                                // A combination found in neither map is inserted already active
                                // and updated, so it needs no separate update.
                                createProductAttributeNumberValueCommand.Parameters.Clear();
                                createProductAttributeNumberValueCommand.Parameters.AddWithValue("@param1", esdRecord.keyAttributeProfileID);
                                createProductAttributeNumberValueCommand.Parameters.AddWithValue("@param2", esdRecord.keyAttributeID);
                                createProductAttributeNumberValueCommand.Parameters.AddWithValue("@param3", esdRecord.keyProductID);
                                createProductAttributeNumberValueCommand.Parameters.AddWithValue("@param4", esdRecord.numberValue);
                                if (createProductAttributeNumberValueCommand.ExecuteNonQuery() == 1) {
                                    theAttributeValueID = Convert.ToInt32(selectNewRecordCommand.ExecuteScalar());
                                    // The new row goes straight into the updated map, so a
                                    // repeated record later in the document finds it there and is
                                    // not inserted twice.
                                    productAttributeNumberValueUpdatedKeys[theKey] = theAttributeValueID;
                                } else {
                                    throw new Exception(String.Format(CONNECTOR_LOG_MESSAGE_ERROR_ASSIGN_MAPPED_RECORD, IMPORT_RECORD_MAPPING_PRODUCT_LABEL, IMPORT_LABEL, esdRecordPosition, theAttributeValueID));
                                }
                            } else {
                                // A found row leaves the pending map so that it escapes
                                // inactivation, and is recorded as updated for any repeats.
                                productAttributeNumberValueKeys.Remove(theKey);
                                productAttributeNumberValueUpdatedKeys[theKey] = theAttributeValueID;
                                performUpdate = true;
                            }
                        } else {
                            // A null string value is skipped, while an empty string is still
                            // stored.
                            if (esdRecord.stringValue == null) {
                                continue;
                            }
                            // determine if the data record already exists
                            Tuple<string, string, string, string> theKey = new Tuple<string, string, string, string>(esdRecord.keyAttributeProfileID.ToUpper(), esdRecord.keyAttributeID.ToUpper(), esdRecord.keyProductID.ToUpper(), esdRecord.stringValue.ToUpper());
                            // The value is upper-cased in the key, so 'Red' and 'RED' for the same
                            // product and attribute share one row, and the casing stored first is
                            // kept.
                            if (!productAttributeStringValueKeys.TryGetValue(theKey, out theAttributeValueID) && !productAttributeStringValueUpdatedKeys.TryGetValue(theKey, out theAttributeValueID)) 
                            {
                                createProductAttributeStringValueCommand.Parameters.Clear();
                                createProductAttributeStringValueCommand.Parameters.AddWithValue("@param1", esdRecord.keyAttributeProfileID);
                                createProductAttributeStringValueCommand.Parameters.AddWithValue("@param2", esdRecord.keyAttributeID);
                                createProductAttributeStringValueCommand.Parameters.AddWithValue("@param3", esdRecord.keyProductID);
                                createProductAttributeStringValueCommand.Parameters.AddWithValue("@param4", esdRecord.stringValue);
                                if (createProductAttributeStringValueCommand.ExecuteNonQuery() == 1) {
                                    theAttributeValueID = Convert.ToInt32(selectNewRecordCommand.ExecuteScalar());
                                    productAttributeStringValueUpdatedKeys[theKey] = theAttributeValueID;
                                } else {
                                    throw new Exception(String.Format(CONNECTOR_LOG_MESSAGE_ERROR_ASSIGN_MAPPED_RECORD, IMPORT_RECORD_MAPPING_PRODUCT_LABEL, IMPORT_LABEL, esdRecordPosition, theAttributeValueID));
                                }
                            } else {
                                productAttributeStringValueKeys.Remove(theKey);
                                productAttributeStringValueUpdatedKeys[theKey] = theAttributeValueID;
                                performUpdate = true;
                            }
                        }
                        // Only rows that already existed are updated here, and exactly one
                        // affected row is required, unlike the profile and attribute updates,
                        // which accept any positive count.
                        if (performUpdate) 
                        {
                            updateProductAttributeValueCommand.Parameters.Clear();
                            updateProductAttributeValueCommand.Parameters.AddWithValue("@param1", theAttributeValueID);
                            if (updateProductAttributeValueCommand.ExecuteNonQuery() != 1) {
                                throw new Exception(String.Format(CONNECTOR_LOG_MESSAGE_ERROR_ASSIGN_MAPPED_RECORD, IMPORT_RECORD_MAPPING_PRODUCT_LABEL, IMPORT_LABEL, esdRecordPosition, theAttributeValueID));
                            }
                        }
                    }
                }
            }
        }

        // do any cleanup of the data after the import
        private void postRecordProcessing() 
        {
             // Any mode other than the exact, case-sensitive string COMPLETE leaves unmatched rows
             // active, though their isUpdated is still 'N' from the reset.
             if (this.dataTransferMode == "COMPLETE") 
            {
                // set any remaining active records to inactive
                try 
                {
                    // Only keys still in the pending maps are inactivated, meaning rows loaded at
                    // the start that nothing in the document matched.
                    foreach (int i in attributeProfileKeys.Values) 
                    {
                        // Parameters are cleared for each row because the same command is reused
                        // for every ID.
                        inactivateAttributeProfileCommand.Parameters.Clear();
                        inactivateAttributeProfileCommand.Parameters.AddWithValue("@param1", i);
                        inactivateAttributeProfileCommand.ExecuteNonQuery();
                    }
                } catch (Exception e) {
                    // Each table has its own handler so that the error names the table that
                    // failed; the rethrow makes runImport roll everything back.
                    throw new Exception(string.Format(CONNECTOR_LOG_MESSAGE_ERROR_DEACTIVATE_RECORDS, IMPORT_RECORD_ATTRIBUTE_PROFILE_LABEL, e.Message), e);
                }
                try 
                {
                    foreach (int i in attributeKeys.Values) 
                    {
                        inactivateAttributeCommand.Parameters.Clear();
                        inactivateAttributeCommand.Parameters.AddWithValue("@param1", i);
                        inactivateAttributeCommand.ExecuteNonQuery();
                    }
                } 
                catch (Exception e) 
                {
                    throw new Exception(string.Format(CONNECTOR_LOG_MESSAGE_ERROR_DEACTIVATE_RECORDS, IMPORT_LABEL, e.Message), e);
                }
                try 
                {
                    // String and number value rows share one inactivation command because both
                    // live in product_attribute_value.
                    foreach (int i in productAttributeStringValueKeys.Values) 
                    {
                        inactivateProductAttributeValueCommand.Parameters.Clear();
                        inactivateProductAttributeValueCommand.Parameters.AddWithValue("@param1", i);
                        inactivateProductAttributeValueCommand.ExecuteNonQuery();
                    }
                } 
                catch (Exception e) 
                {
                    throw new Exception(string.Format(CONNECTOR_LOG_MESSAGE_ERROR_DEACTIVATE_RECORDS, IMPORT_RECORD_MAPPING_PRODUCT_LABEL, e.Message), e);
                }
                try 
                {
                    foreach (int i in productAttributeNumberValueKeys.Values) 
                    {
                        inactivateProductAttributeValueCommand.Parameters.Clear();
                        inactivateProductAttributeValueCommand.Parameters.AddWithValue("@param1", i);
                        inactivateProductAttributeValueCommand.ExecuteNonQuery();
                    }
                } 
                catch (Exception e) 
                {
                    throw new Exception(string.Format(CONNECTOR_LOG_MESSAGE_ERROR_DEACTIVATE_RECORDS, IMPORT_RECORD_MAPPING_PRODUCT_LABEL, e.Message), e);
                }
            }
        }
    }
}
