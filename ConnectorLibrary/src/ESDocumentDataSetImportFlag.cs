/*
 * Writes the flag records and the product-to-flag assignments held in an ESDocumentFlag into the
 * flag and product_flag tables of a SQLite data set file, all inside one transaction. runImport
 * opens the connection and then calls, in order, statement preparation, a pre-pass that loads
 * existing row ids by upper-cased key and clears every isUpdated marker, the flag pass, the
 * product flag pass and a post-pass. The two record passes move each key they match from the
 * existing-key dictionaries into the updated-key dictionaries, so whatever stays behind is the set
 * of rows the document no longer contains. In COMPLETE mode the post-pass inactivates exactly
 * those leftover rows, and any exception rolls back the whole transaction and is reported through
 * the returned WebResultHTTPResponse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Data;

using System.Data.SQLite;

using EcommerceStandardsDocuments;

namespace ConnectorLibrary
{
    /// <summary>
    /// Import object built for one document and one data set file; its dictionaries and prepared
    /// commands are filled during runImport, so each instance is meant to run a single import.
    /// </summary>
    public class ESDocumentDataSetImportFlag : ESDocumentDataSetImport
    {
        /// <summary>
        /// Source document: flagRecords supplies the flags, dataRecords supplies the
        /// product-to-flag mappings.
        /// </summary>
        ESDocumentFlag esdFlag;

        public const string IMPORT_LABEL = "Flag";

        public const string IMPORT_RECORD_FLAG_LABEL = "Flag";
        public const string IMPORT_RECORD_MAPPING_PRODUCT_LABEL = "Product Flag";

        public const string ESD_CONFIG_FLAG_RECORDS = "flagRecords";

        /// <summary>
        /// Only the exact, case-sensitive value "COMPLETE" makes postRecordProcessing inactivate
        /// rows missing from the document; any other value leaves them as they were. The
        /// constructor always overwrites this default.
        /// </summary>
        private string dataTransferMode = "COMPLETE";

        //Define Private Class Variables
        private SQLiteCommand selectNewRecordCommand, selectFlagCommand, createFlagCommand, updateFlagCommand, inactivateFlagCommand, unUpdateFlagCommand;
        private SQLiteCommand selectProductFlagCommand, createProductFlagCommand, updateProductFlagCommand, inactivateProductFlagCommand, unUpdateProductFlagCommand;

        /// <summary>
        /// Upper-cased keyFlagID to dataSetFlagID for rows found in the database that have not yet
        /// been matched by the document; after processFlagRecords only unmatched rows remain.
        /// </summary>
        Dictionary<string, int> flagKeys = new Dictionary<string, int>();
        /// <summary>
        /// Upper-cased keyFlagID to dataSetFlagID for flags already written in this import; used to
        /// skip repeats of a key differing only in case and to resolve mappings.
        /// </summary>
        Dictionary<string, int> flagUpdatedKeys = new Dictionary<string, int>();

        /// <summary>
        /// (upper flag key, upper product key) pair to dataSetProductFlagID for existing
        /// product_flag rows not yet matched; Tuple equality compares both strings, so lookups work
        /// by value.
        /// </summary>
        Dictionary<Tuple<string, string>, int> productFlagKeys = new Dictionary<Tuple<string, string>, int>();
        /// <summary>
        /// Pairs already created or updated in this import, used to catch repeated mappings in the
        /// same document.
        /// </summary>
        Dictionary<Tuple<string, string>, int> productFlagUpdatedKeys = new Dictionary<Tuple<string, string>, int>();

        //Setup sqlite commands
        private const string selectNewRecordSQL = "SELECT last_insert_rowid()";
        /// <summary>
        /// Rows with an empty keyFlagID are never loaded, so they can neither be matched nor
        /// inactivated by this import.
        /// </summary>
        private const string selectFlagSQL = "SELECT dataSetFlagID, keyFlagID FROM flag WHERE keyFlagID!=''";
        /// <summary>
        /// The timestamp expression is Unix seconds multiplied by 1000, giving a millisecond value
        /// whose last three digits are always zero. Only the key is inserted; the other columns are
        /// filled by the update that always follows.
        /// </summary>
        private const string createFlagSQL = "INSERT INTO flag (keyFlagID, createdDateTime, lastModifiedDateTime, isActive, isUpdated) VALUES (?,STRFTIME('%s', 'now') * 1000, STRFTIME('%s', 'now') * 1000, 'Y','Y')";
        /// <summary>
        /// Also sets isActive back to 'Y', so a flag inactivated by an earlier import becomes
        /// active again when it reappears.
        /// </summary>
        private const string updateFlagSQL = "UPDATE flag SET flagCode=?, flagName=?, description=?, lastModifiedDateTime=STRFTIME('%s', 'now') * 1000, isActive='Y', isUpdated='Y' WHERE dataSetFlagID = ?";
        /// <summary>
        /// Clears isUpdated as well, so inactivated rows are not marked as changed by this import.
        /// </summary>
        private const string inactivateFlagSQL = "UPDATE flag SET IsActive='N', isUpdated='N' WHERE dataSetFlagID = ?";
        /// <summary>
        /// No WHERE clause: every flag row is reset, and only rows touched later in the import get
        /// isUpdated='Y' again.
        /// </summary>
        private const string unUpdateFlagSQL = "UPDATE flag SET isUpdated='N'";

        private const string selectProductFlagSQL = "SELECT dataSetProductFlagID, keyFlagID, keyProductID FROM product_flag WHERE keyFlagID!='' AND keyProductID!=''";
        private const string createProductFlagSQL = "INSERT INTO product_flag (keyFlagID, keyProductID, createdDateTime, lastModifiedDateTime, isActive, isUpdated) VALUES (?, ?, STRFTIME('%s', 'now') * 1000, STRFTIME('%s', 'now') * 1000, 'Y', 'Y')";
        /// <summary>
        /// Only refreshes timestamps and flags; the key columns of an existing mapping never
        /// change.
        /// </summary>
        private const string updateProductFlagSQL = "UPDATE product_flag SET lastModifiedDateTime=STRFTIME('%s', 'now') * 1000, isActive='Y', isUpdated='Y' WHERE dataSetProductFlagID = ?";
        private const string inactivateProductFlagSQL = "UPDATE product_flag SET IsActive='N', isUpdated='N' WHERE dataSetProductFlagID = ?";
        private const string unUpdateProductFlagSQL = "UPDATE product_flag SET isUpdated='N'";

        /**
        * Constructor
        * 
        */
        public ESDocumentDataSetImportFlag(int connectorESDDataSetID, string dataSetDatabasePath, ESDocumentFlag esdFlag, string dataTransferMode)
        {
            //Save variables in object instance
            this.connectorESDDataSetID = connectorESDDataSetID;
            // Path is placed straight into the SQLite connection string in runImport.
            this.dataSetDatabasePath = dataSetDatabasePath;
            this.esdFlag = esdFlag;
            this.dataTransferMode = dataTransferMode;
        }

        /**
        * runImport()
        * 
        * Store the information in the ESDocument Object to the database
        */
        public WebResultHTTPResponse runImport()
        {
            //Define default return object
            WebResultHTTPResponse webResult = new WebResultHTTPResponse(WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING, "Unable to save the flag data to the data set.");

            //Initialize and configure database connection
            try
            {
                //Log Status
                MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, string.Format(CONNECTOR_LOG_MESSAGE_ATTEMPT_IMPORT_DATA, IMPORT_LABEL), "DataSet ID: " + this.connectorESDDataSetID.ToString() + " DataSet File Path: " + this.dataSetDatabasePath, MessageLogEvent.DEBUG);

                //Create connection to SQLite DataSet database
                SQLiteConnection databaseConnection = new SQLiteConnection("Data Source=" + dataSetDatabasePath);
                // A failure opening the file is caught by the outer catch and reported as a
                // connection error, not an import error.
                databaseConnection.Open();

                // All reads and writes below share this transaction, so a failure at any step
                // leaves the data set unchanged.
                SQLiteTransaction databaseTransaction = databaseConnection.BeginTransaction();

                try
                {
                    //Process Configs
                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_PROCESS_CONFIGS, "DataSet ID: " + this.connectorESDDataSetID.ToString() + " DataSet File Path: " + this.dataSetDatabasePath, MessageLogEvent.DEBUG);
                    // Must come first: every later step uses the commands prepared here.
                    processConfigs(databaseConnection, databaseTransaction);

                    //Run Pre Record Processing
                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_PRE_PROCESS, "DataSet ID: " + this.connectorESDDataSetID.ToString() + " DataSet File Path: " + this.dataSetDatabasePath, MessageLogEvent.DEBUG);
                    // Loads existing keys before the record passes, since those passes decide
                    // between insert and update from these dictionaries.
                    preRecordProcessing();

                    //Process items in data set
                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_PRE_PROCESS, "DataSet ID: " + this.connectorESDDataSetID.ToString() + " DataSet File Path: " + this.dataSetDatabasePath, MessageLogEvent.DEBUG);
                    // Flags are processed before mappings because processProductFlagRecords only
                    // accepts mappings whose flag key is in flagUpdatedKeys or flagKeys.
                    processFlagRecords();

                    //Process mapped product records
                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_PROCESS, "DataSet ID: " + this.connectorESDDataSetID.ToString() + " DataSet File Path: " + this.dataSetDatabasePath, MessageLogEvent.DEBUG);
                    processProductFlagRecords();

                    //Run Post Record Processing 
                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_POST_PROCESS, "DataSet ID: " + this.connectorESDDataSetID.ToString() + " DataSet File Path: " + this.dataSetDatabasePath, MessageLogEvent.DEBUG);
                    // Runs after both record passes so that the dictionaries of unmatched rows are
                    // final.
                    postRecordProcessing();

                    //Commit Database changes
                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_COMMIT_CHANGES, "DataSet ID: " + this.connectorESDDataSetID.ToString() + " DataSet File Path: " + this.dataSetDatabasePath, MessageLogEvent.DEBUG);
                    // The success status is set only after this commit, so the default error
                    // result is returned whenever any earlier step throws.
                    databaseTransaction.Commit();

                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, string.Format(CONNECTOR_LOG_MESSAGE_IMPORT_SUCCESS, IMPORT_LABEL), "DataSet ID: " + this.connectorESDDataSetID.ToString() + " DataSet File Path: " + this.dataSetDatabasePath, MessageLogEvent.INFO);

                    webResult.resultStatus = WebResultConstants.RESULT_SUCCESS;
                    webResult.message = CONNECTOR_LOG_MESSAGE_DATA_PROCESSED;
                }
                catch (Exception exInner)
                {

                    //Rollback Database changes
                    databaseTransaction.Rollback();

                    // resultStatus keeps its default error value; only the message is replaced
                    // with the failure details.
                    webResult.message = string.Format(CONNECTOR_LOG_MESSAGE_ERROR_IMPORT, IMPORT_LABEL) + " Error: " + exInner.Message + " DataSet ID: " + this.connectorESDDataSetID.ToString() + " DataSet File Path: " + this.dataSetDatabasePath;
                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, string.Format(CONNECTOR_LOG_MESSAGE_ERROR_IMPORT, IMPORT_LABEL), "Error: " + exInner.Message + " DataSet ID: " + this.connectorESDDataSetID.ToString() + " DataSet File Path: " + this.dataSetDatabasePath, MessageLogEvent.ERROR);
                }
                finally
                {
                    // Runs whether the import committed or rolled back.
                    databaseConnection.Close();
                }
            }
            catch (Exception ex)
            {
                webResult.message = string.Format(CONNECTOR_LOG_MESSAGE_ERROR_CONNECTION, IMPORT_LABEL) + " Error: " + ex.Message + " DataSet ID: " + this.connectorESDDataSetID.ToString() + " DataSet File Path: " + this.dataSetDatabasePath;
                MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, string.Format(CONNECTOR_LOG_MESSAGE_ERROR_CONNECTION, IMPORT_LABEL), "Error: " + ex.Message + " DataSet ID: " + this.connectorESDDataSetID.ToString() + " DataSet File Path: " + this.dataSetDatabasePath, MessageLogEvent.ERROR);
            }

            // Returns success only when commit succeeded, otherwise the connector processing error
            // with a message describing where it failed.
            return webResult;
        }

        /**
        * processConfigs
        * 
        * prepare the database connection
        */
        private void processConfigs(SQLiteConnection databaseConnection, SQLiteTransaction databaseTransaction)
        {
            //Run pre data set  processing
            prepareDatabaseStatements(databaseConnection, databaseTransaction);

        }

        /**
        * prepareDatabaseStatements()
        * 
        * Prepare the SQL statements used by the import
        */
        private void prepareDatabaseStatements(SQLiteConnection databaseConnection, SQLiteTransaction databaseTransaction)
        {
            //Prepare SQL statements
            string commandTextAlter = "";
            // Each command is created on the open connection and transaction so that all
            // statements run inside the same transaction; any preparation failure is rethrown
            // wrapped, and runImport rolls back.
            try
            {
                //SELECT LAST RECORD
                selectNewRecordCommand = new SQLiteCommand(selectNewRecordSQL, databaseConnection, databaseTransaction);
                // Returns the rowid of the most recent insert on this connection, which is how
                // newly inserted flag and product flag ids are read back.
                selectNewRecordCommand.Prepare();

                //SELECT FLAG
                commandTextAlter = String.Format(selectFlagSQL, commandTextAlter);
                selectFlagCommand = new SQLiteCommand(commandTextAlter, databaseConnection, databaseTransaction);
                selectFlagCommand.Prepare();

                //INSERT FLAG
                createFlagCommand = new SQLiteCommand(createFlagSQL, databaseConnection, databaseTransaction);
                createFlagCommand.Prepare();

                //UPDATE FLAG
                updateFlagCommand = new SQLiteCommand(updateFlagSQL, databaseConnection, databaseTransaction);
                updateFlagCommand.Prepare();

                //INACTIVATE FLAG
                inactivateFlagCommand = new SQLiteCommand(inactivateFlagSQL, databaseConnection, databaseTransaction);
                inactivateFlagCommand.Prepare();

                //UN UPDATE FLAG
                unUpdateFlagCommand = new SQLiteCommand(unUpdateFlagSQL, databaseConnection, databaseTransaction);
                unUpdateFlagCommand.Prepare();

                //SELECT PRODUCT FLAG
                selectProductFlagCommand = new SQLiteCommand(selectProductFlagSQL, databaseConnection, databaseTransaction);
                selectProductFlagCommand.Prepare();

                //INSERT PRODUCT FLAG
                createProductFlagCommand = new SQLiteCommand(createProductFlagSQL, databaseConnection, databaseTransaction);
                createProductFlagCommand.Prepare();

                //UPDATE PRODUCT FLAG
                updateProductFlagCommand = new SQLiteCommand(updateProductFlagSQL, databaseConnection, databaseTransaction);
                updateProductFlagCommand.Prepare();

                //INACTIVATE PRODUCT FLAG
                inactivateProductFlagCommand = new SQLiteCommand(inactivateProductFlagSQL, databaseConnection, databaseTransaction);
                inactivateProductFlagCommand.Prepare();

                //UN UPDATE PRODUCT FLAG
                unUpdateProductFlagCommand = new SQLiteCommand(unUpdateProductFlagSQL, databaseConnection, databaseTransaction);
                unUpdateProductFlagCommand.Prepare();

            }
            catch (Exception ex)
            {
                throw (new Exception("Unable to prepare sell unit import into data set database. Error: " + ex.Message, ex));
            }
        }

        /**
        * preRecordProcessing()
        * 
        * Run pre record import procesing before processing records
        */
        private void preRecordProcessing()
        {
            //Get existing records by key from db
            SQLiteDataReader reader = selectFlagCommand.ExecuteReader();
            // Reads every flag row with a non-empty key and indexes its id by upper-cased key.
            while (reader.Read())
            {
                //If a key exists
                if (!reader.IsDBNull(0) && !reader.IsDBNull(1))
                {
                    // Keys are upper-cased so matching is case-insensitive; if two rows differ
                    // only in case, e.g. "abc" with id 3 then "ABC" with id 7, only the id read
                    // last (7) is kept under "ABC".
                    flagKeys[reader.GetString(1).ToUpper()] = reader.GetInt32(0);
                }
            }
            reader.Close();

            //Get existing records by key from db
            reader = selectProductFlagCommand.ExecuteReader();
            while (reader.Read())
            {
                //If a key exists
                if (!reader.IsDBNull(0) && !reader.IsDBNull(1) && !reader.IsDBNull(2))
                {
                    // Both keys are upper-cased to match the pair built in
                    // processProductFlagRecords.
                    Tuple<string, string> flagKeyproductKey = new Tuple<string, string>(reader.GetString(1).ToUpper(), reader.GetString(2).ToUpper());
                    productFlagKeys[flagKeyproductKey] = reader.GetInt32(0);
                }
            }
            reader.Close();

            //Mark all records for the update in the db                        
            unUpdateFlagCommand.ExecuteNonQuery();
            // Runs after the reads so the loaded ids are unaffected; from here on, isUpdated='Y'
            // marks only rows written by this import.
            unUpdateProductFlagCommand.ExecuteNonQuery();
        }

        /**
        * processFlagRecords()
        * 
        * Create or update the flag records in the database
        */
        private void processFlagRecords()
        {
            //Process each flag
            if (esdFlag.flagRecords != null)
            {
                // 1-based position of the record in flagRecords, used in error messages; it counts
                // skipped records too.
                int recordCount = 0;
                foreach (ESDRecordFlag flagData in esdFlag.flagRecords)
                {
                    recordCount++;
                    //Ensure we have at least one key
                    if (string.IsNullOrWhiteSpace(flagData.keyFlagID))
                    {
                        // Records without a key are skipped and cannot create or update any row.
                        continue;
                    }

                    int flagID = 0;
                    // If the key is not found TryGetValue leaves flagID at 0, which is taken below
                    // to mean that no row exists yet.
                    flagKeys.TryGetValue(flagData.keyFlagID.ToUpper(), out flagID);

                    //Check if flag has already been updated then move to the next record (Note: a flag may be uploaded twice because the key is uppercase and lower case).
                    if (flagUpdatedKeys.ContainsKey(flagData.keyFlagID.ToUpper()))
                    {
                        continue;
                    }

                    //If no id was found, create a new flag record
                    if (flagID == 0)
                    {
                        //CREATE FLAG ENTRY
                        createFlagCommand.Parameters.AddWithValue("@param1", flagData.keyFlagID);

                        // The insert must report exactly one row; any other count throws and rolls
                        // back the whole import.
                        if (createFlagCommand.ExecuteNonQuery() == 1)
                        {
                            createFlagCommand.Parameters.Clear();

                            // Must run right after the insert on the same connection to read the
                            // new row's id. The key is added to flagKeys only for the update step,
                            // which removes it again.
                            flagID = System.Convert.ToInt32(selectNewRecordCommand.ExecuteScalar());
                            flagKeys.Add(flagData.keyFlagID.ToUpper(), flagID);
                        }
                        else
                        {
                            // Throwing here abandons the remaining records; runImport catches it
                            // and rolls back.
                            throw new Exception(string.Format(CONNECTOR_LOG_MESSAGE_ERROR_IMPORT, IMPORT_LABEL, recordCount));
                        }
                    }

                    //UPDATE FLAG RECORD
                    updateFlagCommand.Parameters.AddWithValue("@param1", flagData.flagCode != null ? flagData.flagCode : "");
                    updateFlagCommand.Parameters.AddWithValue("@param2", flagData.flagName != null ? flagData.flagName : "");
                    updateFlagCommand.Parameters.AddWithValue("@param3", flagData.description != null ? flagData.description : "");
                    updateFlagCommand.Parameters.AddWithValue("@param4", flagID);

                    // Zero affected rows means the id matched no row, which is treated as an error
                    // for the whole import.
                    if (updateFlagCommand.ExecuteNonQuery() > 0)
                    {
                        updateFlagCommand.Parameters.Clear();

                        // Moving the key from flagKeys to flagUpdatedKeys both marks the flag as
                        // seen, keeping it out of inactivation, and lets the duplicate check above
                        // catch later records with the same key.
                        flagKeys.Remove(flagData.keyFlagID.ToUpper());
                        flagUpdatedKeys.Add(flagData.keyFlagID.ToUpper(), flagID);
                    }
                    else
                    {
                        // Parameters are not cleared on this path, but the import stops here
                        // anyway.
                        throw new Exception(string.Format(CONNECTOR_LOG_MESSAGE_ERROR_UPDATE_UNKNOWN_RECORD_FIELD, IMPORT_LABEL, recordCount, flagID));
                    }
                }
            }
        }

        /**
        * processProductFlagRecords()
        * 
        * Create or update the records that assign products to flags
        */
        private void processProductFlagRecords()
        {
            //Ensure we have product flag data
            if (this.esdFlag != null && this.esdFlag.dataRecords != null)
            {
                // 1-based position in dataRecords for error messages.
                int recordCount = 0;
                //CHECK EACH product flag
                foreach (ESDRecordFlagMapping esdRecord in this.esdFlag.dataRecords)
                {
                    recordCount++;

                    //Ensure we can find the matching flag id
                    int flagID;
                    int productFlagID = 0;
                    // The flag id is only used to confirm the flag exists: either written by this
                    // import or already in the database and not in the document. Mappings to any
                    // other flag key are skipped silently.
                    if (!this.flagUpdatedKeys.TryGetValue(esdRecord.keyFlagID.ToUpper(), out flagID))
                    {
                        if (!this.flagKeys.TryGetValue(esdRecord.keyFlagID.ToUpper(), out flagID))
                        {
                            continue;
                        }
                    }

                    //Don't continue without a product key
                    if (!string.IsNullOrWhiteSpace(esdRecord.keyProductID))
                    {
                        // Set only for pairs that already had a row; newly inserted rows skip the
                        // update because the insert already marked them active and updated.
                        bool updateFlagProduct = false;

                        //If the product flag record has not been process
                        Tuple<string, string> flagKeyproductKey = new Tuple<string, string>(esdRecord.keyFlagID.ToUpper(), esdRecord.keyProductID.ToUpper());
                        // Looks first among existing unmatched rows, then among pairs already
                        // handled in this document.
                        if (!productFlagKeys.TryGetValue(flagKeyproductKey, out productFlagID))
                        {
                            if (!productFlagUpdatedKeys.TryGetValue(flagKeyproductKey, out productFlagID))
                            {
                                //Create a new Product Flag Record
                                createProductFlagCommand.Parameters.AddWithValue("@param1", esdRecord.keyFlagID);
                                createProductFlagCommand.Parameters.AddWithValue("@param2", esdRecord.keyProductID);

                                if (createProductFlagCommand.ExecuteNonQuery() == 1)
                                {
                                    createProductFlagCommand.Parameters.Clear();

                                    productFlagID = System.Convert.ToInt32(selectNewRecordCommand.ExecuteScalar());
                                    // The new pair goes straight into the updated set, so a repeat
                                    // of the same pair later updates this row instead of inserting
                                    // again.
                                    productFlagUpdatedKeys[flagKeyproductKey] = productFlagID;
                                }
                                else
                                {
                                    // productFlagID is still 0 here because neither lookup found
                                    // the pair.
                                    throw new Exception(string.Format(CONNECTOR_LOG_MESSAGE_ERROR_ASSIGN_MAPPED_RECORD, IMPORT_RECORD_MAPPING_PRODUCT_LABEL, IMPORT_LABEL, recordCount, productFlagID));
                                }
                            }
                            else
                            {
                                // Reached for a pair repeated in the document; the Remove is a
                                // no-op since the first occurrence already moved it, and the row
                                // is simply updated again.
                                productFlagKeys.Remove(flagKeyproductKey);
                                productFlagUpdatedKeys[flagKeyproductKey] = productFlagID;

                                updateFlagProduct = true;
                            }
                        }
                        else
                        {
                            // Moving the pair out of productFlagKeys keeps this existing row from
                            // being inactivated in postRecordProcessing.
                            productFlagKeys.Remove(flagKeyproductKey);
                            productFlagUpdatedKeys[flagKeyproductKey] = productFlagID;

                            updateFlagProduct = true;
                        }

                        //Update the product Flag record in the database - don't update the insert if has key
                        if (updateFlagProduct)
                        {
                            updateProductFlagCommand.Parameters.AddWithValue("@param1", productFlagID);

                            // Exactly one row must change for the id; otherwise the import stops
                            // and rolls back.
                            if (updateProductFlagCommand.ExecuteNonQuery() != 1)
                            {
                                throw new Exception(string.Format(CONNECTOR_LOG_MESSAGE_ERROR_ASSIGN_MAPPED_RECORD, IMPORT_RECORD_MAPPING_PRODUCT_LABEL, IMPORT_LABEL, recordCount, productFlagID));
                            }

                            updateProductFlagCommand.Parameters.Clear();
                        }
                    }
                }//For Each records
            }
        }

        /**
        * postRecordProcessing()
        * 
        * Process Post Import Items
        * e.g. inactivate records, update record counts
        */
        private void postRecordProcessing()
        {
            //If the database attempt to inactivate any unupdated (not seen) records
            if (this.dataTransferMode == "COMPLETE")
            {
                //Inactivate missing flag records
                try
                {
                    // Every flag still in flagKeys was present in the database but absent from the
                    // document, or present only with a blank key, so it is inactivated.
                    foreach (var flagID in flagKeys.Values)
                    {
                        inactivateFlagCommand.Parameters.AddWithValue("@param1", flagID);
                        // The affected row count is not checked here; only an exception stops the
                        // loop.
                        inactivateFlagCommand.ExecuteNonQuery();
                        inactivateFlagCommand.Parameters.Clear();
                    }
                }
                catch (Exception e)
                {
                    // The wrapped exception propagates to runImport, which rolls back the
                    // inactivations together with all earlier writes.
                    throw new Exception(string.Format(CONNECTOR_LOG_MESSAGE_ERROR_DEACTIVATE_RECORDS, IMPORT_LABEL, e.Message), e);
                }

                //Inactivate product flag records not seen
                try
                {
                    // Every pair still in productFlagKeys was never matched by a mapping record,
                    // so its row is inactivated.
                    foreach (var flagID in productFlagKeys.Values)
                    {
                        inactivateProductFlagCommand.Parameters.AddWithValue("@param1", flagID);
                        inactivateProductFlagCommand.ExecuteNonQuery();
                        inactivateProductFlagCommand.Parameters.Clear();
                    }
                }
                catch (Exception e)
                {
                    // Same handling as for flags, but labelled with the product flag label so the
                    // message shows which table failed.
                    throw new Exception(string.Format(CONNECTOR_LOG_MESSAGE_ERROR_DEACTIVATE_RECORDS, IMPORT_RECORD_MAPPING_PRODUCT_LABEL, e.Message), e);
                }
            } //if sourceDataTransferMode == COMPLETE
        }
    }//class
}//namespace
