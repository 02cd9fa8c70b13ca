/*
 * Imports a product-combination document into a SQLite data set file inside one transaction. It
 * inserts or updates combination profiles, their fields and field values, parent product
 * combinations and the per-product combination rows, and can then mark rows the document did not
 * mention as inactive. runImport runs the steps in a fixed order: prepare commands, load the
 * existing keys of each table into dictionaries and clear every isUpdated flag, write the profile
 * tree, write the parent and child combinations, deactivate leftovers, then commit. Each table has
 * two dictionaries: rows found in the database start in the "keys" dictionary and move to the
 * matching "updated" dictionary once written, so whatever remains in a "keys" dictionary at the
 * end is deactivated when the transfer mode is "COMPLETE". Keys are compared upper-cased, the
 * first occurrence of a repeated key wins, and any exception after the transaction starts rolls
 * back every write.
 */
using EcommerceStandardsDocuments;
using System;
using System.Collections.Generic;

namespace ConnectorLibrary
{
    /// <summary>
    /// Holds one document plus the prepared commands and key dictionaries used by runImport. The
    /// dictionaries are filled during runImport and never cleared in this class, so a second
    /// runImport on the same instance would start with the keys left over from the first run.
    /// </summary>
    public class ESDocumentDataSetImportProductCombination : ESDocumentDataSetImport
    {
        //Actual document
        private ESDocumentProductCombination esdProductCombination;

        //Where the document was queued from to determine how should the record keys be compared
        public const string IMPORT_LABEL = "Product Combination";
        /// <summary>
        /// These labels are only placed into error and deactivation messages to name the table a
        /// failure belongs to; they play no part in how rows are matched.
        /// </summary>
        public const string IMPORT_RECORD_COMBINATION_PROFILE_LABEL = "Combination Profile";
        public const string IMPORT_RECORD_COMBINATION_PROFILE_FIELD_LABEL = "Combination Profile Field";
        public const string IMPORT_RECORD_COMBINATION_PROFILE_FIELD_VALUE_LABEL = "Combination Profile Field Value";
        public const string IMPORT_RECORD_MAPPING_PARENT_PRODUCT_COMBINATION_LABEL = "Parent Product Combination";
        public const string IMPORT_RECORD_MAPPING_PRODUCT_COMBINATION_LABEL = "Product Combination";

        //Supporting configs for certain queues definable in the data queued and not in the xml
        public const string ESD_CONFIG_COMBINATION_PROFILES = "combinationProfiles";

        //Prepared statement for actual product record
        private System.Data.SQLite.SQLiteCommand selectNewRecordCommand;

        /// <summary>
        /// Reads the product table only. This import never inserts or updates products; it uses
        /// their keys to decide whether a parent or child product may be linked.
        /// </summary>
        private System.Data.SQLite.SQLiteCommand selectProductCommand;
        /// <summary>
        /// Each record type has the same five commands. The select command loads existing IDs and
        /// keys. The create command inserts a row holding only the key. The update command fills
        /// the remaining columns and marks the row active and updated. The inactivate command
        /// switches off one leftover row. The unUpdate command clears isUpdated on every row of the
        /// table before processing starts.
        /// </summary>
        private System.Data.SQLite.SQLiteCommand selectCombinationProfileCommand;
        private System.Data.SQLite.SQLiteCommand createCombinationProfileCommand;
        private System.Data.SQLite.SQLiteCommand updateCombinationProfileCommand;
        private System.Data.SQLite.SQLiteCommand inactivateCombinationProfileCommand;
        private System.Data.SQLite.SQLiteCommand unUpdateCombinationProfileCommand;

        private System.Data.SQLite.SQLiteCommand selectCombinationProfileFieldCommand;
        private System.Data.SQLite.SQLiteCommand createCombinationProfileFieldCommand;
        private System.Data.SQLite.SQLiteCommand updateCombinationProfileFieldCommand;
        private System.Data.SQLite.SQLiteCommand inactivateCombinationProfileFieldCommand;
        private System.Data.SQLite.SQLiteCommand unUpdateCombinationProfileFieldCommand;

        private System.Data.SQLite.SQLiteCommand selectCombinationProfileFieldValueCommand;
        private System.Data.SQLite.SQLiteCommand createCombinationProfileFieldValueCommand;
        private System.Data.SQLite.SQLiteCommand updateCombinationProfileFieldValueCommand;
        private System.Data.SQLite.SQLiteCommand inactivateCombinationProfileFieldValueCommand;
        private System.Data.SQLite.SQLiteCommand unUpdateCombinationProfileFieldValueCommand;

        private System.Data.SQLite.SQLiteCommand selectParentProductCombinationCommand;
        private System.Data.SQLite.SQLiteCommand createParentProductCombinationCommand;
        private System.Data.SQLite.SQLiteCommand updateParentProductCombinationCommand;
        private System.Data.SQLite.SQLiteCommand inactivateParentProductCombinationCommand;
        private System.Data.SQLite.SQLiteCommand unUpdateParentProductCombinationCommand;

        private System.Data.SQLite.SQLiteCommand selectProductCombinationCommand;
        private System.Data.SQLite.SQLiteCommand createProductCombinationCommand;
        private System.Data.SQLite.SQLiteCommand updateProductCombinationCommand;
        private System.Data.SQLite.SQLiteCommand inactivateProductCombinationCommand;
        private System.Data.SQLite.SQLiteCommand unUpdateProductCombinationCommand;

        //SQLs for querying database for record if update or insert is required
        private const string selectNewRecordSQL = "SELECT last_insert_rowid()";
        /// <summary>
        /// Every select skips rows whose key is an empty string, so such rows never enter a
        /// dictionary and are neither updated nor deactivated by this import.
        /// </summary>
        private const string selectProductSQL = "SELECT dataSetProductID, keyProductID FROM product WHERE keyProductID!=''";
        private const string selectCombinationProfileSQL = "SELECT dataSetCombinationProfileID, keyComboProfileID FROM combination_profile WHERE keyComboProfileID!=''";
        /// <summary>
        /// An insert stores only the key, plus creation and modification times in milliseconds
        /// since the Unix epoch. STRFTIME('%s','now') yields whole seconds, so 12 seconds becomes
        /// 12000 and the last three digits are always zero. New rows start with isActive and
        /// isUpdated set to 'Y'.
        /// </summary>
        private const string createCombinationProfileSQL = "INSERT INTO combination_profile (keyComboProfileID, createdDateTime, lastModifiedDateTime, isActive, isUpdated) VALUES (?,STRFTIME('%s', 'now') * 1000, STRFTIME('%s', 'now') * 1000, 'Y','Y')";
        /// <summary>
        /// An update sets every column except the key and sets isActive back to 'Y'. A row that an
        /// earlier complete import deactivated therefore becomes active again as soon as it
        /// reappears in a document.
        /// </summary>
        private const string updateCombinationProfileSQL = "UPDATE combination_profile SET profileName=?, description=?, lastModifiedDateTime=STRFTIME('%s', 'now') * 1000, isActive='Y', isUpdated='Y' WHERE dataSetCombinationProfileID = ?";
        /// <summary>
        /// Deactivation clears both flags. Together with the unUpdate reset, this means
        /// isUpdated='Y' remains only on rows written during this run.
        /// </summary>
        private const string inactivateCombinationProfileSQL = "UPDATE combination_profile SET IsActive='N', isUpdated='N' WHERE dataSetCombinationProfileID = ?";
        /// <summary>
        /// This statement has no WHERE clause, so it clears the flag on every row of the table,
        /// including rows with empty keys that the select skips.
        /// </summary>
        private const string unUpdateCombinationProfileSQL = "UPDATE combination_profile SET isUpdated='N'";

        private const string selectCombinationProfileFieldSQL = "SELECT dataSetCombinationProfileFieldID, keyComboProfileFieldID FROM combination_profile_field WHERE keyComboProfileFieldID!=''";
        private const string createCombinationProfileFieldSQL = "INSERT INTO combination_profile_field (keyComboProfileFieldID, createdDateTime, lastModifiedDateTime, isActive, isUpdated) VALUES (?,STRFTIME('%s', 'now') * 1000, STRFTIME('%s', 'now') * 1000, 'Y','Y')";
        /// <summary>
        /// A field row stores its profile's key as text in keyComboProfileID, in the form the
        /// document sends it, rather than the profile's numeric row ID.
        /// </summary>
        private const string updateCombinationProfileFieldSQL = "UPDATE combination_profile_field SET fieldName=?, ordering=?, keyComboProfileID=?, lastModifiedDateTime=STRFTIME('%s', 'now') * 1000, isActive='Y', isUpdated='Y' WHERE dataSetCombinationProfileFieldID = ?";
        private const string inactivateCombinationProfileFieldSQL = "UPDATE combination_profile_field SET IsActive='N', isUpdated='N' WHERE dataSetCombinationProfileFieldID = ?";
        private const string unUpdateCombinationProfileFieldSQL = "UPDATE combination_profile_field SET isUpdated='N'";

        private const string selectCombinationProfileFieldValueSQL = "SELECT dataSetCombinationProfileFieldValueID, keyComboProfileFieldValueID FROM combination_profile_field_value WHERE keyComboProfileFieldValueID!=''";
        private const string createCombinationProfileFieldValueSQL = "INSERT INTO combination_profile_field_value (keyComboProfileFieldValueID, createdDateTime, lastModifiedDateTime, isActive, isUpdated) VALUES (?,STRFTIME('%s', 'now') * 1000, STRFTIME('%s', 'now') * 1000, 'Y','Y')";
        /// <summary>
        /// A field value row is linked to its field the same way, by storing the field's key text
        /// in keyComboProfileFieldID.
        /// </summary>
        private const string updateCombinationProfileFieldValueSQL = "UPDATE combination_profile_field_value SET fieldValue=?, keyComboProfileFieldID=?, lastModifiedDateTime=STRFTIME('%s', 'now') * 1000, isActive='Y', isUpdated='Y' WHERE dataSetCombinationProfileFieldValueID = ?";
        private const string inactivateCombinationProfileFieldValueSQL = "UPDATE combination_profile_field_value SET IsActive='N', isUpdated='N' WHERE dataSetCombinationProfileFieldValueID = ?";
        private const string unUpdateCombinationProfileFieldValueSQL = "UPDATE combination_profile_field_value SET isUpdated='N'";

        /// <summary>
        /// A parent row is identified by the pair of profile key and product key, so the select
        /// requires both to be non-empty.
        /// </summary>
        private const string selectParentProductCombinationSQL = "SELECT dataSetProductCombinationParentID, keyComboProfileID, keyProductID FROM product_combination_parent WHERE keyComboProfileID!='' AND keyProductID!=''";
        private const string createParentProductCombinationSQL = "INSERT INTO product_combination_parent (keyComboProfileID, keyProductID, createdDateTime, lastModifiedDateTime, isActive, isUpdated) VALUES (?, ?,STRFTIME('%s', 'now') * 1000, STRFTIME('%s', 'now') * 1000, 'Y','Y')";
        /// <summary>
        /// The parent was matched case-insensitively, so this update rewrites both key columns with
        /// the casing from the current document.
        /// </summary>
        private const string updateParentProductCombinationSQL = "UPDATE product_combination_parent SET keyComboProfileID=?, keyProductID=?, lastModifiedDateTime=STRFTIME('%s', 'now') * 1000, isActive='Y', isUpdated='Y' WHERE dataSetProductCombinationParentID = ?";
        private const string inactivateParentProductCombinationSQL = "UPDATE product_combination_parent SET IsActive='N', isUpdated='N' WHERE dataSetProductCombinationParentID = ?";
        private const string unUpdateParentProductCombinationSQL = "UPDATE product_combination_parent SET isUpdated='N'";

        /// <summary>
        /// A product combination row is identified by four keys together: field, field value,
        /// parent product and child product. A row missing any of the four never enters the
        /// dictionary.
        /// </summary>
        private const string selectProductCombinationSQL = "SELECT dataSetProductCombinationID, keyComboProfileFieldID, keyFieldValueID, keyParentProductID, keyProductID FROM product_combination WHERE keyComboProfileFieldID!='' AND keyFieldValueID!='' AND keyParentProductID!='' AND keyProductID!=''";
        private const string createProductCombinationSQL = "INSERT INTO product_combination (keyComboProfileFieldID, keyFieldValueID, keyParentProductID, keyProductID, createdDateTime, lastModifiedDateTime, isActive, isUpdated) VALUES (?,?,?,?,STRFTIME('%s', 'now') * 1000, STRFTIME('%s', 'now') * 1000, 'Y','Y')";
        /// <summary>
        /// isDefault is set only by this update. The insert leaves that column to the table's
        /// default, and the update that always follows the insert fills it.
        /// </summary>
        private const string updateProductCombinationSQL = "UPDATE product_combination SET keyComboProfileFieldID=?, keyFieldValueID=?, keyParentProductID=?, keyProductID=?, isDefault=?, lastModifiedDateTime=STRFTIME('%s', 'now') * 1000, isActive='Y', isUpdated='Y' WHERE dataSetProductCombinationID = ?";
        private const string inactivateProductCombinationSQL = "UPDATE product_combination SET IsActive='N', isUpdated='N' WHERE dataSetProductCombinationID = ?";
        private const string unUpdateProductCombinationSQL = "UPDATE product_combination SET isUpdated='N'";

        /// <summary>
        /// Only the exact text "COMPLETE" enables deactivation in postRecordProcessing. Any other
        /// value, including a different casing, leaves rows the document did not mention untouched.
        /// The constructor always overwrites this initial value.
        /// </summary>
        private String dataTransferMode = "COMPLETE";

        //Supporting keys for valid update, insert and deactivates
        private Dictionary<string, int> productKeys = new Dictionary<string, int>();
        /// <summary>
        /// Each "keys" dictionary maps an upper-cased key to a row ID and starts as the rows found
        /// in the database. A newly inserted row is added briefly so the update step can find its
        /// ID. After a successful update the key is removed and added to the matching "updated"
        /// dictionary. productKeys above is only read and never moved.
        /// </summary>
        private Dictionary<string, int> combinationProfileKeys = new Dictionary<string, int>();
        private Dictionary<string, int> combinationProfileUpdatedKeys = new Dictionary<string, int>();
        private Dictionary<string, int> combinationProfileFieldKeys = new Dictionary<string, int>();
        private Dictionary<string, int> combinationProfileFieldUpdatedKeys = new Dictionary<string, int>();
        private Dictionary<string, int> combinationProfileFieldValueKeys = new Dictionary<string, int>();
        private Dictionary<string, int> combinationProfileFieldValueUpdatedKeys = new Dictionary<string, int>();
        /// <summary>
        /// Parent keys are tuples of upper-cased profile key and product key. Tuple compares by
        /// value, so two separately built tuples with equal strings find the same entry.
        /// </summary>
        private Dictionary<Tuple<string, string>, int> parentProductCombinationKeys = new Dictionary<Tuple<string, string>, int>();
        private Dictionary<Tuple<string, string>, int> parentProductCombinationUpdatedKeys = new Dictionary<Tuple<string, string>, int>();
        /// <summary>
        /// The tuple order is field key, field value key, parent product key, child product key.
        /// preRecordProcessing and processProductCombinationFieldValueRecords must build it in this
        /// same order or lookups will never match.
        /// </summary>
        private Dictionary<Tuple<string, string, string, string>, int> productCombinationKeys = new Dictionary<Tuple<string, string, string, string>, int>();
        private Dictionary<Tuple<string, string, string, string>, int> productCombinationUpdatedKeys = new Dictionary<Tuple<string, string, string, string>, int>();

        /// <summary>
        /// Only stores its inputs. No database access happens until runImport, and the document is
        /// not checked here.
        /// </summary>
        public ESDocumentDataSetImportProductCombination(int connectorESDDataSetID, string dataSetDatabasePath, ESDocumentProductCombination esdProductCombination, String dataTransferMode)
        {
            this.connectorESDDataSetID = connectorESDDataSetID;
            this.dataSetDatabasePath = dataSetDatabasePath;
            this.esdProductCombination = esdProductCombination;
            this.dataTransferMode = dataTransferMode;
        }

        /// <summary>
        /// Run the import process for ESDocumentDataSetImportProductCombination
        /// </summary>
        /// <returns></returns>
        public WebResultHTTPResponse runImport()
        {
            // The result starts as an error and switches to success only after the commit
            // succeeds. Every failure path returns this error status with only its message
            // replaced.
            WebResultHTTPResponse returnResult = new WebResultHTTPResponse(WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING, "Unable to save the product combination data to the data set.");

            try
            {
                // The log calls here use constants and the sender defined outside this class;
                // their wording does not affect the import.
                MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, String.Format(CONNECTOR_LOG_MESSAGE_ATTEMPT_IMPORT_DATA, ESDocumentDataSetImportProductCombination.IMPORT_LABEL), "DataSet ID: " + connectorESDDataSetID.ToString() + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.DEBUG);

                //Constructing the data set sql lite database connection
                System.Data.SQLite.SQLiteConnection databaseConnection = new System.Data.SQLite.SQLiteConnection("Data Source=" + dataSetDatabasePath);
                // If opening the file or starting the transaction throws, the outer handler
                // reports a connection error. Nothing has been written at that point, so there is
                // nothing to roll back.
                databaseConnection.Open();
                // Every command is bound to this one transaction, so all inserts, updates and
                // deactivations below become visible only when Commit runs.
                System.Data.SQLite.SQLiteTransaction databaseTransaction = databaseConnection.BeginTransaction();

                try
                {
                    //Configs comes first before any processing so that all commands would hold configs and record batch process
                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_PROCESS_CONFIGS, "DataSet ID: " + connectorESDDataSetID.ToString() + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.DEBUG);
                    // Must run first. Every later step executes the command fields assigned here,
                    // and those fields are null until this call.
                    processConfigs(databaseConnection, databaseTransaction);

                    //Pre processing of records to be used to run before and after record processing routines
                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_PRE_PROCESS, "DataSet ID: " + connectorESDDataSetID.ToString() + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.DEBUG);
                    // Must run before any record is written. It snapshots the existing rows into
                    // the key dictionaries and clears isUpdated, and the per-record updates then
                    // set isUpdated again only on the rows they touch.
                    preRecordProcessing();

                    //Combination Profiles records for database update and insert
                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_PRE_PROCESS, "DataSet ID: " + connectorESDDataSetID.ToString() + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.DEBUG);
                    // Profiles, fields and values must be written before the combinations.
                    // processProductCombinationRecords accepts a parent only when its profile key
                    // is in combinationProfileUpdatedKeys, and checks field and value keys against
                    // the dictionaries this step updates.
                    processProductCombinationProfileRecords();

                    //Product Combination records for database update and insert
                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_PROCESS, "DataSet ID: " + connectorESDDataSetID.ToString() + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.DEBUG);
                    processProductCombinationRecords();

                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_POST_PROCESS, "DataSet ID: " + connectorESDDataSetID.ToString() + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.DEBUG);
                    // Runs after all records, when the "keys" dictionaries hold only rows the
                    // document did not mention.
                    postRecordProcessing();

                    //Commit changes to the data set sql lite database
                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_COMMIT_CHANGES, "DataSet ID: " + connectorESDDataSetID.ToString() + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.DEBUG);
                    // Reaching the commit means every step completed without throwing.
                    databaseTransaction.Commit();

                    //Success processing
                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, String.Format(CONNECTOR_LOG_MESSAGE_IMPORT_SUCCESS, ESDocumentDataSetImportProductCombination.IMPORT_LABEL), "DataSet ID: " + connectorESDDataSetID.ToString() + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.INFO);
                    returnResult.resultStatus = WebResultConstants.RESULT_SUCCESS;
                    returnResult.message = CONNECTOR_LOG_MESSAGE_DATA_PROCESSED;
                }
                catch (Exception e)
                {
                    //Something is wrong, put everything back to the initial state
                    databaseTransaction.Rollback();

                    // The rollback undoes every insert, update and deactivation of this run. The
                    // in-memory key dictionaries are not restored and keep their partly processed
                    // state on this instance.
                    returnResult.message = String.Format(CONNECTOR_LOG_MESSAGE_ERROR_IMPORT, ESDocumentDataSetImportProductCombination.IMPORT_LABEL) + " Error: " + e.Message + " DataSet ID: " + connectorESDDataSetID.ToString() + " DataSet File Path: " + dataSetDatabasePath;
                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, String.Format(CONNECTOR_LOG_MESSAGE_ERROR_IMPORT, ESDocumentDataSetImportProductCombination.IMPORT_LABEL), "Error: " + e.Message + " DataSet ID: " + connectorESDDataSetID.ToString() + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.ERROR);

                }
                finally
                {
                    // The connection is closed whether the import committed or rolled back.
                    databaseConnection.Close();
                }
            }
            catch (Exception e)
            {
                // This also catches exceptions thrown by the rollback or the close above, and
                // reports them as a connection error.
                returnResult.message = String.Format(CONNECTOR_LOG_MESSAGE_ERROR_CONNECTION, ESDocumentDataSetImportProductCombination.IMPORT_LABEL) + " Error: " + e.Message + " DataSet ID: " + connectorESDDataSetID.ToString() + " DataSet File Path: " + dataSetDatabasePath;
                MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, String.Format(CONNECTOR_LOG_MESSAGE_ERROR_CONNECTION, ESDocumentDataSetImportProductCombination.IMPORT_LABEL), "Error: " + e.Message + " DataSet ID: " + connectorESDDataSetID.ToString() + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.ERROR);
            }

            return returnResult;
        }

        /// <summary>
        /// Processing the configs prior to the record batch
        /// </summary>
        /// <param name="databaseTransaction">Required transaction object to set to command objects</param>
        /// <param name="databaseConnection">Required connection object to set to command objects</param>
        private void processConfigs(System.Data.SQLite.SQLiteConnection databaseConnection, System.Data.SQLite.SQLiteTransaction databaseTransaction)
        {
            //Preparing the sql lite statements to handle individual records
            prepareDatabaseStatements(databaseConnection, databaseTransaction);
        }

        /// <summary>
        /// Preparing the database statements required to deal with individual records
        /// For performance, everything is prepared first outside the record loops
        /// Finally call hues will then be used to execute reusable database statements
        /// </summary>
        private void prepareDatabaseStatements(System.Data.SQLite.SQLiteConnection databaseConnection, System.Data.SQLite.SQLiteTransaction databaseTransaction)
        {
            // Every SQL text below is passed through String.Format with this empty value. None of
            // the statements contain a {0} placeholder, so each text is used exactly as written.
            String additionalJoin = "";

            try
            {
                //Select new record insert
                selectNewRecordCommand = new System.Data.SQLite.SQLiteCommand(String.Format(selectNewRecordSQL, additionalJoin), databaseConnection, databaseTransaction);
                // selectNewRecordCommand returns last_insert_rowid() for this connection, so it
                // has to run immediately after a create command to read that insert's row ID.
                selectNewRecordCommand.Prepare();

                //Select Product
                selectProductCommand = new System.Data.SQLite.SQLiteCommand(String.Format(selectProductSQL, additionalJoin), databaseConnection, databaseTransaction);
                selectProductCommand.Prepare();

                //Combination Profile
                selectCombinationProfileCommand = new System.Data.SQLite.SQLiteCommand(String.Format(selectCombinationProfileSQL, additionalJoin), databaseConnection, databaseTransaction);
                // Create commands have one placeholder per key column. Update commands have one
                // placeholder per SET value, with the row ID as the last one.
                createCombinationProfileCommand = new System.Data.SQLite.SQLiteCommand(String.Format(createCombinationProfileSQL, additionalJoin), databaseConnection, databaseTransaction);
                updateCombinationProfileCommand = new System.Data.SQLite.SQLiteCommand(String.Format(updateCombinationProfileSQL, additionalJoin), databaseConnection, databaseTransaction);
                inactivateCombinationProfileCommand = new System.Data.SQLite.SQLiteCommand(String.Format(inactivateCombinationProfileSQL, additionalJoin), databaseConnection, databaseTransaction);
                unUpdateCombinationProfileCommand = new System.Data.SQLite.SQLiteCommand(String.Format(unUpdateCombinationProfileSQL, additionalJoin), databaseConnection, databaseTransaction);

                //Combination Profile Field
                selectCombinationProfileFieldCommand = new System.Data.SQLite.SQLiteCommand(String.Format(selectCombinationProfileFieldSQL, additionalJoin), databaseConnection, databaseTransaction);
                createCombinationProfileFieldCommand = new System.Data.SQLite.SQLiteCommand(String.Format(createCombinationProfileFieldSQL, additionalJoin), databaseConnection, databaseTransaction);
                updateCombinationProfileFieldCommand = new System.Data.SQLite.SQLiteCommand(String.Format(updateCombinationProfileFieldSQL, additionalJoin), databaseConnection, databaseTransaction);
                inactivateCombinationProfileFieldCommand = new System.Data.SQLite.SQLiteCommand(String.Format(inactivateCombinationProfileFieldSQL, additionalJoin), databaseConnection, databaseTransaction);
                unUpdateCombinationProfileFieldCommand = new System.Data.SQLite.SQLiteCommand(String.Format(unUpdateCombinationProfileFieldSQL, additionalJoin), databaseConnection, databaseTransaction);

                //Combination Profile Field Value
                selectCombinationProfileFieldValueCommand = new System.Data.SQLite.SQLiteCommand(String.Format(selectCombinationProfileFieldValueSQL, additionalJoin), databaseConnection, databaseTransaction);
                createCombinationProfileFieldValueCommand = new System.Data.SQLite.SQLiteCommand(String.Format(createCombinationProfileFieldValueSQL, additionalJoin), databaseConnection, databaseTransaction);
                updateCombinationProfileFieldValueCommand = new System.Data.SQLite.SQLiteCommand(String.Format(updateCombinationProfileFieldValueSQL, additionalJoin), databaseConnection, databaseTransaction);
                inactivateCombinationProfileFieldValueCommand = new System.Data.SQLite.SQLiteCommand(String.Format(inactivateCombinationProfileFieldValueSQL, additionalJoin), databaseConnection, databaseTransaction);
                unUpdateCombinationProfileFieldValueCommand = new System.Data.SQLite.SQLiteCommand(String.Format(unUpdateCombinationProfileFieldValueSQL, additionalJoin), databaseConnection, databaseTransaction);

                //Parent Product Combination
                selectParentProductCombinationCommand = new System.Data.SQLite.SQLiteCommand(String.Format(selectParentProductCombinationSQL, additionalJoin), databaseConnection, databaseTransaction);
                createParentProductCombinationCommand = new System.Data.SQLite.SQLiteCommand(String.Format(createParentProductCombinationSQL, additionalJoin), databaseConnection, databaseTransaction);
                updateParentProductCombinationCommand = new System.Data.SQLite.SQLiteCommand(String.Format(updateParentProductCombinationSQL, additionalJoin), databaseConnection, databaseTransaction);
                inactivateParentProductCombinationCommand = new System.Data.SQLite.SQLiteCommand(String.Format(inactivateParentProductCombinationSQL, additionalJoin), databaseConnection, databaseTransaction);
                unUpdateParentProductCombinationCommand = new System.Data.SQLite.SQLiteCommand(String.Format(unUpdateParentProductCombinationSQL, additionalJoin), databaseConnection, databaseTransaction);

                //Product Combination
                selectProductCombinationCommand = new System.Data.SQLite.SQLiteCommand(String.Format(selectProductCombinationSQL, additionalJoin), databaseConnection, databaseTransaction);
                createProductCombinationCommand = new System.Data.SQLite.SQLiteCommand(String.Format(createProductCombinationSQL, additionalJoin), databaseConnection, databaseTransaction);
                updateProductCombinationCommand = new System.Data.SQLite.SQLiteCommand(String.Format(updateProductCombinationSQL, additionalJoin), databaseConnection, databaseTransaction);
                inactivateProductCombinationCommand = new System.Data.SQLite.SQLiteCommand(String.Format(inactivateProductCombinationSQL, additionalJoin), databaseConnection, databaseTransaction);
                unUpdateProductCombinationCommand = new System.Data.SQLite.SQLiteCommand(String.Format(unUpdateProductCombinationSQL, additionalJoin), databaseConnection, databaseTransaction);
            }
            catch (Exception e)
            {
                // Any failure while building the commands is rewrapped with the original as the
                // inner exception. runImport's inner handler then rolls back.
                throw new Exception("Unable to prepare sell unit import into data set database. Error: " + e.Message, e);
            }
        }

        /// <summary>
        /// Loading the existing record keys and resetting the update flags prior to processing the records
        /// </summary>
        private void preRecordProcessing()
        {
            //Getting the existing product keys
            System.Data.SQLite.SQLiteDataReader dbReader = selectProductCommand.ExecuteReader();
            // Each reader is closed before the next command runs on the same connection and
            // transaction.
            while (dbReader.Read())
            {
                // Rows with a NULL ID or key are skipped. Keys are upper-cased so document keys
                // match regardless of case. If two rows differ only in case, the row read later
                // overwrites the earlier one, and only the later row can then be updated or
                // deactivated.
                if (!dbReader.IsDBNull(0) && !dbReader.IsDBNull(1))
                {
                    productKeys[dbReader.GetString(1).ToUpper()] = dbReader.GetInt32(0);
                }
            }
            dbReader.Close();

            //Getting the existing combination profile keys
            dbReader = selectCombinationProfileCommand.ExecuteReader();
            while (dbReader.Read())
            {
                if (!dbReader.IsDBNull(0) && !dbReader.IsDBNull(1))
                {
                    combinationProfileKeys[dbReader.GetString(1).ToUpper()] = dbReader.GetInt32(0);
                }
            }
            dbReader.Close();

            //Getting the existing combination profile field keys
            dbReader = selectCombinationProfileFieldCommand.ExecuteReader();
            while (dbReader.Read())
            {
                if (!dbReader.IsDBNull(0) && !dbReader.IsDBNull(1))
                {
                    combinationProfileFieldKeys[dbReader.GetString(1).ToUpper()] = dbReader.GetInt32(0);
                }
            }
            dbReader.Close();

            //Getting the existing combination profile field value keys
            dbReader = selectCombinationProfileFieldValueCommand.ExecuteReader();
            while (dbReader.Read())
            {
                if (!dbReader.IsDBNull(0) && !dbReader.IsDBNull(1))
                {
                    combinationProfileFieldValueKeys[dbReader.GetString(1).ToUpper()] = dbReader.GetInt32(0);
                }
            }
            dbReader.Close();

            //Getting the existing parent product combination keys
            dbReader = selectParentProductCombinationCommand.ExecuteReader();
            while (dbReader.Read())
            {
                if (!dbReader.IsDBNull(0) && !dbReader.IsDBNull(1) && !dbReader.IsDBNull(2))
                {
                    // Column 1 is the profile key and column 2 the product key, matching the tuple
                    // that processProductCombinationRecords builds.
                    Tuple<string, string> key = new Tuple<string, string>(dbReader.GetString(1).ToUpper(), dbReader.GetString(2).ToUpper());
                    parentProductCombinationKeys[key] = dbReader.GetInt32(0);
                }
            }
            dbReader.Close();

            //Getting the existing product combination keys
            dbReader = selectProductCombinationCommand.ExecuteReader();
            while (dbReader.Read())
            {
                if (!dbReader.IsDBNull(0) && !dbReader.IsDBNull(1) && !dbReader.IsDBNull(2) && !dbReader.IsDBNull(3) && !dbReader.IsDBNull(4))
                {
                    // Columns 1 to 4 hold the field, field value, parent product and child product
                    // keys, in the same order as the tuple built when combinations are processed.
                    Tuple<string, string, string, string> key = new Tuple<string, string, string, string>(dbReader.GetString(1).ToUpper(), dbReader.GetString(2).ToUpper(), dbReader.GetString(3).ToUpper(), dbReader.GetString(4).ToUpper());
                    productCombinationKeys[key] = dbReader.GetInt32(0);
                }
            }
            dbReader.Close();

            //Reset update flags
            unUpdateCombinationProfileCommand.ExecuteNonQuery();
            // These resets, together with the profile reset just above, clear isUpdated on all
            // rows of the five written tables. The product table is not reset because this import
            // never writes to it.
            unUpdateCombinationProfileFieldCommand.ExecuteNonQuery();
            unUpdateCombinationProfileFieldValueCommand.ExecuteNonQuery();
            unUpdateParentProductCombinationCommand.ExecuteNonQuery();
            unUpdateProductCombinationCommand.ExecuteNonQuery();
        }

        /// <summary>
        /// Process the combination profile record(s)
        /// </summary>
        private void processProductCombinationProfileRecords()
        {
            // Walks the profiles in document order. Each profile is written first, then its
            // fields, then each field's values.
            if (esdProductCombination.combinationProfiles != null)
            {
                int combinationProfileCount = 0;
                foreach (ESDRecordCombinationProfile esdrCombinationProfile in esdProductCombination.combinationProfiles)
                {
                    // The count is the 1-based position in the array and is incremented before any
                    // skip, so error messages give the record's real position even when earlier
                    // records were skipped.
                    combinationProfileCount++;

                    //Check key exists
                    if (String.IsNullOrWhiteSpace(esdrCombinationProfile.keyComboProfileID))
                    {
                        // A profile with a blank key is skipped without error, together with all
                        // of its fields and values.
                        continue;
                    }

                    // Insert new record if key does not exist in database already if exists, then update
                    int dataSetComboirationProfileID = 0;
                    // TryGetValue leaves the ID at 0 when the key is not among the existing rows
                    // still awaiting update, and 0 is then the signal to insert.
                    combinationProfileKeys.TryGetValue(esdrCombinationProfile.keyComboProfileID.ToUpper(), out dataSetComboirationProfileID);

                    //Checks if the record already been processed as considered out out of date to ensure the updates are applied in sequence makes the sequence order not a serious issue
                    if (combinationProfileUpdatedKeys.ContainsKey(esdrCombinationProfile.keyComboProfileID.ToUpper()))
                    {
                        // A key already written in this run is skipped, so a repeated key keeps
                        // its first occurrence. For example, profiles A, a, B write A and B and
                        // ignore the second one, including its fields.
                        continue;
                    }

                    // Inserts the record if it does not exist in the database
                    if (dataSetComboirationProfileID == 0)
                    {
                        // Parameters are added in the order of the ? placeholders in the SQL text.
                        createCombinationProfileCommand.Parameters.AddWithValue("@param1", esdrCombinationProfile.keyComboProfileID);

                        // The insert must affect exactly one row. Any other count throws, and
                        // runImport then rolls back the whole import.
                        if (createCombinationProfileCommand.ExecuteNonQuery() == 1)
                        {
                            // Parameters are cleared after each successful run so the next record
                            // starts with an empty collection instead of adding to this record's
                            // values.
                            createCombinationProfileCommand.Parameters.Clear();
                            // last_insert_rowid() is returned as a 64-bit value. Convert.ToInt32
                            // narrows it and would throw OverflowException for an ID above
                            // Int32.MaxValue.
                            dataSetComboirationProfileID = Convert.ToInt32(selectNewRecordCommand.ExecuteScalar());
                            combinationProfileKeys.Add(esdrCombinationProfile.keyComboProfileID.ToUpper(), dataSetComboirationProfileID); // In order to ensure updates to this record in the same xml file doesn't fail
                        }
                        else
                        {
                            throw new Exception(String.Format(CONNECTOR_LOG_MESSAGE_ERROR_IMPORT, ESDocumentDataSetImportProductCombination.IMPORT_RECORD_COMBINATION_PROFILE_LABEL, combinationProfileCount));
                        }
                    }

                    // A null name or description is stored as an empty string rather than NULL.
                    updateCombinationProfileCommand.Parameters.AddWithValue("@param1", esdrCombinationProfile.profileName != null ? esdrCombinationProfile.profileName : "");
                    updateCombinationProfileCommand.Parameters.AddWithValue("@param2", esdrCombinationProfile.description != null ? esdrCombinationProfile.description : "");
                    updateCombinationProfileCommand.Parameters.AddWithValue("@param3", dataSetComboirationProfileID);

                    // At least one row must change. Otherwise the import aborts with the record
                    // position and row ID in the message.
                    if (updateCombinationProfileCommand.ExecuteNonQuery() > 0)
                    {
                        updateCombinationProfileCommand.Parameters.Clear();
                        // Moving the key from the existing dictionary to the updated one keeps
                        // this row from being deactivated later. It also lets parent combinations
                        // that name this profile pass their check.
                        combinationProfileKeys.Remove(esdrCombinationProfile.keyComboProfileID.ToUpper());
                        combinationProfileUpdatedKeys.Add(esdrCombinationProfile.keyComboProfileID.ToUpper(), dataSetComboirationProfileID);
                    }
                    else
                    {
                        throw new Exception(String.Format(CONNECTOR_LOG_MESSAGE_ERROR_UPDATE_UNKNOWN_RECORD_FIELD, ESDocumentDataSetImportProductCombination.IMPORT_RECORD_COMBINATION_PROFILE_LABEL, combinationProfileCount, dataSetComboirationProfileID));
                    }

                    //Process combination fields under this profile
                    if (esdrCombinationProfile.combinationFields != null)
                    {
                        // Reached only after the profile update succeeded. The profile key is
                        // passed exactly as the document sends it, not upper-cased, and is stored
                        // that way on each field row.
                        processCombinationProfileFieldRecords(esdrCombinationProfile.keyComboProfileID, esdrCombinationProfile.combinationFields);
                    }
                }
            }
        }

        /// <summary>
        /// Process the combination profile field record(s) under a profile
        /// </summary>
        /// <param name="keyComboProfileID">Key number to its parent profile key</param>
        /// <param name="combinationFields">Array of child combination fields under the parent profile key</param>
        private void processCombinationProfileFieldRecords(String keyComboProfileID, ESDRecordCombinationProfileField[] combinationFields)
        {
            // Fields are skipped when the parent key is blank. combinationFields is not checked
            // for null here; the caller does that.
            if (!String.IsNullOrWhiteSpace(keyComboProfileID))
            {
                int combinationProfileFieldCount = 0;
                foreach (ESDRecordCombinationProfileField esdrCombinationProfileField in combinationFields)
                {
                    // A 1-based position within this profile's field array, used only in error
                    // messages.
                    combinationProfileFieldCount++;

                    //Check key exists
                    if (String.IsNullOrWhiteSpace(esdrCombinationProfileField.keyComboProfileFieldID))
                    {
                        // A field with a blank key is skipped along with its values.
                        continue;
                    }

                    // Insert new record if key does not exist in database already if exists, then update
                    int dataSetComboProfileFieldID = 0;
                    combinationProfileFieldKeys.TryGetValue(esdrCombinationProfileField.keyComboProfileFieldID.ToUpper(), out dataSetComboProfileFieldID);

                    //Checks if the record already been processed as considered out out of date to ensure the updates are applied in sequence makes the sequence order not a serious issue
                    if (combinationProfileFieldUpdatedKeys.ContainsKey(esdrCombinationProfileField.keyComboProfileFieldID.ToUpper()))
                    {
                        // A field key already written in this run is skipped, even under a
                        // different profile. The field keeps the profile link from its first
                        // occurrence, and its values listed under the later profile are not
                        // processed.
                        continue;
                    }

                    // Inserts the record if it does not exist in the database
                    if (dataSetComboProfileFieldID == 0)
                    {
                        // The new field row holds only its key until the update below fills the
                        // other columns.
                        createCombinationProfileFieldCommand.Parameters.AddWithValue("@param1", esdrCombinationProfileField.keyComboProfileFieldID);

                        if (createCombinationProfileFieldCommand.ExecuteNonQuery() == 1)
                        {
                            createCombinationProfileFieldCommand.Parameters.Clear();
                            dataSetComboProfileFieldID = Convert.ToInt32(selectNewRecordCommand.ExecuteScalar());
                            combinationProfileFieldKeys.Add(esdrCombinationProfileField.keyComboProfileFieldID.ToUpper(), dataSetComboProfileFieldID); // In order to ensure updates to this record in the same xml file doesn't fail
                        }
                        else
                        {
                            throw new Exception(String.Format(CONNECTOR_LOG_MESSAGE_ERROR_IMPORT, ESDocumentDataSetImportProductCombination.IMPORT_LABEL, combinationProfileFieldCount));
                        }
                    }

                    // fieldName and ordering are stored as given. The profile key links the field
                    // to its profile.
                    updateCombinationProfileFieldCommand.Parameters.AddWithValue("@param1", esdrCombinationProfileField.fieldName);
                    updateCombinationProfileFieldCommand.Parameters.AddWithValue("@param2", esdrCombinationProfileField.ordering);
                    updateCombinationProfileFieldCommand.Parameters.AddWithValue("@param3", keyComboProfileID);
                    updateCombinationProfileFieldCommand.Parameters.AddWithValue("@param4", dataSetComboProfileFieldID);

                    if (updateCombinationProfileFieldCommand.ExecuteNonQuery() > 0)
                    {
                        updateCombinationProfileFieldCommand.Parameters.Clear();
                        combinationProfileFieldKeys.Remove(esdrCombinationProfileField.keyComboProfileFieldID.ToUpper());
                        // Field values are processed only inside this success branch, right after
                        // the field has been marked as updated.
                        combinationProfileFieldUpdatedKeys.Add(esdrCombinationProfileField.keyComboProfileFieldID.ToUpper(), dataSetComboProfileFieldID);

                        //Process combination field values under this profile
                        processCombinationProfileFieldValueRecords(esdrCombinationProfileField.keyComboProfileFieldID, esdrCombinationProfileField.fieldValueIDs, esdrCombinationProfileField.fieldValues);
                    }
                    else
                    {
                        throw new Exception(String.Format(CONNECTOR_LOG_MESSAGE_ERROR_UPDATE_UNKNOWN_RECORD_FIELD, ESDocumentDataSetImportProductCombination.IMPORT_LABEL, combinationProfileFieldCount, dataSetComboProfileFieldID));
                    }
                }
            }
        }

        /// <summary>
        /// Process the combination profile field value record(s) under a profile field
        /// </summary>
        /// <param name="keyComboProfileFieldID">Key number to its parent profile field key</param>
        /// <param name="fieldValueIDs">Array of child combination field value keys under the parent profile field key</param>
        /// <param name="fieldValues">Array of child combination field value string under the parent profile field key</param>
        private void processCombinationProfileFieldValueRecords(String keyComboProfileFieldID, String[] fieldValueIDs, String[] fieldValues)
        {
            // Value IDs and value texts arrive as two parallel arrays matched by index. If their
            // lengths differ, the loop stops at the shorter one; for example, 3 IDs and 2 texts
            // process pairs 0 and 1 and ignore the third ID.
            if (!String.IsNullOrWhiteSpace(keyComboProfileFieldID) && fieldValueIDs != null && fieldValues != null)
            {
                int combinationProfileFieldValueCount = 0;
                for (int i = 0; i < fieldValueIDs.Length && i < fieldValues.Length; i++)
                {
                    string fieldValueID = fieldValueIDs[i];
                    string fieldValue = fieldValues[i];
                    combinationProfileFieldValueCount++;

                    //Check key exists
                    if (String.IsNullOrWhiteSpace(fieldValueID) || String.IsNullOrWhiteSpace(fieldValue))
                    {
                        // A pair with a blank ID or blank text is skipped, so this import cannot
                        // set a value's text to empty.
                        continue;
                    }

                    // Insert new record if key does not exist in database already if exists, then update
                    int dataSetComboProfileFieldValueID = 0;
                    combinationProfileFieldValueKeys.TryGetValue(fieldValueID.ToUpper(), out dataSetComboProfileFieldValueID);

                    //Checks if the record already been processed as considered out out of date to ensure the updates are applied in sequence makes the sequence order not a serious issue
                    if (combinationProfileFieldValueUpdatedKeys.ContainsKey(fieldValueID.ToUpper()))
                    {
                        // A value ID already written in this run is skipped, even under another
                        // field, so the field it first appeared under keeps it.
                        continue;
                    }

                    // Inserts the record if it does not exist in the database
                    if (dataSetComboProfileFieldValueID == 0)
                    {
                        // Only the value ID is stored on insert. The text and the field link come
                        // from the update below.
                        createCombinationProfileFieldValueCommand.Parameters.AddWithValue("@param1", fieldValueID);

                        if (createCombinationProfileFieldValueCommand.ExecuteNonQuery() == 1)
                        {
                            createCombinationProfileFieldValueCommand.Parameters.Clear();
                            dataSetComboProfileFieldValueID = Convert.ToInt32(selectNewRecordCommand.ExecuteScalar());
                            combinationProfileFieldValueKeys.Add(fieldValueID.ToUpper(), dataSetComboProfileFieldValueID); // In order to ensure updates to this record in the same xml file doesn't fail
                        }
                        else
                        {
                            throw new Exception(String.Format(CONNECTOR_LOG_MESSAGE_ERROR_IMPORT, ESDocumentDataSetImportProductCombination.IMPORT_LABEL, combinationProfileFieldValueCount));
                        }
                    }

                    updateCombinationProfileFieldValueCommand.Parameters.AddWithValue("@param1", fieldValue);
                    // Links the value to its field by the field key as the document sent it.
                    updateCombinationProfileFieldValueCommand.Parameters.AddWithValue("@param2", keyComboProfileFieldID);
                    updateCombinationProfileFieldValueCommand.Parameters.AddWithValue("@param3", dataSetComboProfileFieldValueID);

                    if (updateCombinationProfileFieldValueCommand.ExecuteNonQuery() > 0)
                    {
                        updateCombinationProfileFieldValueCommand.Parameters.Clear();
                        combinationProfileFieldValueKeys.Remove(fieldValueID.ToUpper());
                        // Moving the value ID to the updated dictionary lets product combinations
                        // reference it and keeps the row from being deactivated.
                        combinationProfileFieldValueUpdatedKeys.Add(fieldValueID.ToUpper(), dataSetComboProfileFieldValueID);
                    }
                    else
                    {
                        throw new Exception(String.Format(CONNECTOR_LOG_MESSAGE_ERROR_UPDATE_UNKNOWN_RECORD_FIELD, ESDocumentDataSetImportProductCombination.IMPORT_LABEL, combinationProfileFieldValueCount, dataSetComboProfileFieldValueID));
                    }
                }
            }
        }

        /// <summary>
        /// Process the parent product combination record(s)
        /// </summary>
        private void processProductCombinationRecords()
        {
            // Parents are processed after all profiles, fields and values, so the checks below see
            // those dictionaries in their final state for this run.
            if (esdProductCombination != null && esdProductCombination.dataRecords != null)
            {
                int productCombinationCount = 0;
                foreach (ESDRecordProductCombinationParent esdrProductCombinationParent in esdProductCombination.dataRecords)
                {
                    // A 1-based position of the parent in the array. It is also passed down so
                    // that errors in its child combinations name this parent.
                    productCombinationCount++;

                    int dataSetProductCombinationParentID = 0;

                    //Check keys exists and relationships checks
                    if (String.IsNullOrWhiteSpace(esdrProductCombinationParent.keyComboProfileID) || String.IsNullOrWhiteSpace(esdrProductCombinationParent.keyProductID))
                    {
                        continue;
                    }
                    if (!combinationProfileUpdatedKeys.ContainsKey(esdrProductCombinationParent.keyComboProfileID.ToUpper()))
                    {
                        // A parent is accepted only if its profile was written in this run. A
                        // profile that exists in the database but is absent from this document
                        // does not qualify, and the parent is skipped without error.
                        continue;
                    }
                    if (!productKeys.ContainsKey(esdrProductCombinationParent.keyProductID.ToUpper()))
                    {
                        // The product must already exist in the product table with a non-empty
                        // key, since this import never creates products.
                        continue;
                    }

                    // Insert new record if key does not exist in database already if exists, then update
                    Tuple<string, string> key = new Tuple<string, string>(esdrProductCombinationParent.keyComboProfileID.ToUpper(), esdrProductCombinationParent.keyProductID.ToUpper());
                    // The lookup is case-insensitive because both parts of the tuple are
                    // upper-cased.
                    parentProductCombinationKeys.TryGetValue(key, out dataSetProductCombinationParentID);

                    //Checks if the record already been processed as considered out out of date to ensure the updates are applied in sequence makes the sequence order not a serious issue
                    if (parentProductCombinationUpdatedKeys.ContainsKey(key))
                    {
                        // A parent repeated in the document is skipped along with all of its child
                        // combinations, so only the first occurrence's children are written.
                        continue;
                    }

                    // Inserts the record if it does not exist in the database
                    if (dataSetProductCombinationParentID == 0)
                    {
                        createParentProductCombinationCommand.Parameters.AddWithValue("@param1", esdrProductCombinationParent.keyComboProfileID);
                        createParentProductCombinationCommand.Parameters.AddWithValue("@param2", esdrProductCombinationParent.keyProductID);

                        if (createParentProductCombinationCommand.ExecuteNonQuery() == 1)
                        {
                            createParentProductCombinationCommand.Parameters.Clear();
                            dataSetProductCombinationParentID = Convert.ToInt32(selectNewRecordCommand.ExecuteScalar());
                            parentProductCombinationKeys.Add(key, dataSetProductCombinationParentID); // In order to ensure updates to this record in the same xml file doesn't fail
                        }
                        else
                        {
                            throw new Exception(String.Format(CONNECTOR_LOG_MESSAGE_ERROR_IMPORT, ESDocumentDataSetImportProductCombination.IMPORT_LABEL, productCombinationCount));
                        }
                    }

                    // The key columns are rewritten with the document's casing because the match
                    // was case-insensitive.
                    updateParentProductCombinationCommand.Parameters.AddWithValue("@param1", esdrProductCombinationParent.keyComboProfileID);
                    updateParentProductCombinationCommand.Parameters.AddWithValue("@param2", esdrProductCombinationParent.keyProductID);
                    updateParentProductCombinationCommand.Parameters.AddWithValue("@param3", dataSetProductCombinationParentID);

                    if (updateParentProductCombinationCommand.ExecuteNonQuery() > 0)
                    {
                        updateParentProductCombinationCommand.Parameters.Clear();
                        parentProductCombinationKeys.Remove(key);
                        parentProductCombinationUpdatedKeys.Add(key, dataSetProductCombinationParentID);
                    }
                    else
                    {
                        throw new Exception(String.Format(CONNECTOR_LOG_MESSAGE_ERROR_UPDATE_UNKNOWN_RECORD_FIELD, ESDocumentDataSetImportProductCombination.IMPORT_LABEL, productCombinationCount, dataSetProductCombinationParentID));
                    }

                    //Product Combinations Record(s)
                    if (esdrProductCombinationParent.productCombinations != null && esdrProductCombinationParent.productCombinations.Length > 0)
                    {
                        // defaultCounter is the zero-based position of each child in the array and
                        // is incremented even for skipped children, so defaultCombination indexes
                        // the array as sent. For example, defaultCombination 1 marks the second
                        // child as default, even when the first child is skipped.
                        int defaultCounter = 0;
                        foreach (ESDRecordProductCombination esdrProductCombination in esdrProductCombinationParent.productCombinations)
                        {
                            // A child needs field/value pairs and a product key found in the
                            // product table. Otherwise it is skipped without error.
                            if(esdrProductCombination.fieldValueCombinations != null && esdrProductCombination.keyProductID != null && productKeys.ContainsKey(esdrProductCombination.keyProductID.ToUpper()))
                            {
                                // Every field/value pair of one child gets the same isDefault
                                // flag, and errors report the parent's position.
                                processProductCombinationFieldValueRecords(esdrProductCombination.keyProductID, esdrProductCombinationParent.keyProductID, esdrProductCombination.fieldValueCombinations, esdrProductCombinationParent.defaultCombination == defaultCounter, productCombinationCount);
                            }

                            defaultCounter++;
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Process the product combination field value record(s)
        /// </summary>
        private void processProductCombinationFieldValueRecords(String childKeyProductID, String keyParentProductID, string[][] fieldValues, bool isDefault, int recordNumber)
        {
            // Each entry pairs a field key with a field value key, and every valid pair becomes
            // its own row for this child product.
            foreach (string[] fieldValue in fieldValues)
            {
                // Entries with any length other than two are ignored.
                if (fieldValue.Length == 2)
                {
                    // The first element is the field key and the second the field value key.
                    string keyFieldID = fieldValue[0];
                    string keyFieldValueID = fieldValue[1];

                    //Check keys exists and relationships checks
                    if (String.IsNullOrWhiteSpace(keyFieldID) || String.IsNullOrWhiteSpace(keyFieldValueID))
                    {
                        continue;
                    }
                    // The field must be known either as an existing row or as one written in this
                    // run. A field that exists only in the database is accepted here, and in a
                    // COMPLETE transfer that field row is still deactivated afterwards.
                    if (!combinationProfileFieldKeys.ContainsKey(keyFieldID.ToUpper()) && !combinationProfileFieldUpdatedKeys.ContainsKey(keyFieldID.ToUpper()))
                    {
                        continue;
                    }
                    // The same rule applies to the field value key. The value is not checked to
                    // belong to the given field.
                    if (!combinationProfileFieldValueKeys.ContainsKey(keyFieldValueID.ToUpper()) && !combinationProfileFieldValueUpdatedKeys.ContainsKey(keyFieldValueID.ToUpper()))
                    {
                        continue;
                    }

                    // Insert new record if key does not exist in database already if exists, then update
                    int dataSetProductCombinationID = 0;
                    // All four parts are upper-cased so the key matches the tuples loaded from the
                    // database regardless of case.
                    Tuple<string, string, string, string> key = new Tuple<string, string, string, string>(keyFieldID.ToUpper(), keyFieldValueID.ToUpper(), keyParentProductID.ToUpper(), childKeyProductID.ToUpper());
                    productCombinationKeys.TryGetValue(key, out dataSetProductCombinationID);

                    //Checks if the record already been processed as considered out out of date to ensure the updates are applied in sequence makes the sequence order not a serious issue
                    if (productCombinationUpdatedKeys.ContainsKey(key))
                    {
                        // The same four keys seen again, whether later in the same child or under
                        // another parent with the same keys, are skipped. isDefault therefore
                        // comes from the first occurrence.
                        continue;
                    }

                    // Inserts the record if it does not exist in the database
                    if (dataSetProductCombinationID == 0)
                    {
                        // The insert stores all four keys because together they identify the row.
                        createProductCombinationCommand.Parameters.AddWithValue("@param1", keyFieldID);
                        createProductCombinationCommand.Parameters.AddWithValue("@param2", keyFieldValueID);
                        createProductCombinationCommand.Parameters.AddWithValue("@param3", keyParentProductID);
                        createProductCombinationCommand.Parameters.AddWithValue("@param4", childKeyProductID);

                        if (createProductCombinationCommand.ExecuteNonQuery() == 1)
                        {
                            createProductCombinationCommand.Parameters.Clear();
                            dataSetProductCombinationID = Convert.ToInt32(selectNewRecordCommand.ExecuteScalar());
                            productCombinationKeys.Add(key, dataSetProductCombinationID); // In order to ensure updates to this record in the same xml file doesn't fail
                        }
                        else
                        {
                            throw new Exception(String.Format(CONNECTOR_LOG_MESSAGE_ERROR_IMPORT, ESDocumentDataSetImportProductCombination.IMPORT_LABEL, recordNumber));
                        }
                    }

                    updateProductCombinationCommand.Parameters.AddWithValue("@param1", keyFieldID);
                    updateProductCombinationCommand.Parameters.AddWithValue("@param2", keyFieldValueID);
                    updateProductCombinationCommand.Parameters.AddWithValue("@param3", keyParentProductID);
                    updateProductCombinationCommand.Parameters.AddWithValue("@param4", childKeyProductID);
                    // The flag is stored as 'Y' or 'N' text, like the table's other flag columns.
                    updateProductCombinationCommand.Parameters.AddWithValue("@param5", isDefault ? "Y" : "N");
                    updateProductCombinationCommand.Parameters.AddWithValue("@param6", dataSetProductCombinationID);

                    if (updateProductCombinationCommand.ExecuteNonQuery() > 0)
                    {
                        updateProductCombinationCommand.Parameters.Clear();
                        productCombinationKeys.Remove(key);
                        // Once moved here, this row is excluded from deactivation. Combination
                        // rows that were not written remain in productCombinationKeys.
                        productCombinationUpdatedKeys.Add(key, dataSetProductCombinationID);
                    }
                    else
                    {
                        throw new Exception(String.Format(CONNECTOR_LOG_MESSAGE_ERROR_UPDATE_UNKNOWN_RECORD_FIELD, ESDocumentDataSetImportProductCombination.IMPORT_LABEL, recordNumber, dataSetProductCombinationID));
                    }
                }
            }
        }

        /// <summary>
        /// Post processing deactivation of records not part of the xml product combination
        /// </summary>
        private void postRecordProcessing()
        {
            //If no Multi-Part no data deactivation can be performed
            if (dataTransferMode == "COMPLETE")
            {
                // Deactivation
                try
                {
                    // Each leftover ID is deactivated one at a time, reusing the single parameter
                    // and clearing it after each run. Every table uses its own dictionary, so a
                    // deactivated profile's fields and values are deactivated only if their own
                    // keys were also missing from this document.
                    foreach (int dataSetCombinationProfileID in this.combinationProfileKeys.Values)
                    {
                        inactivateCombinationProfileCommand.Parameters.AddWithValue("@param1", dataSetCombinationProfileID);
                        inactivateCombinationProfileCommand.ExecuteNonQuery();
                        inactivateCombinationProfileCommand.Parameters.Clear();
                    }
                }
                catch (Exception e)
                {
                    // The message names the table and keeps the original as the inner exception.
                    // The exception propagates to runImport, which rolls back the whole import,
                    // including the record writes.
                    throw new Exception(String.Format(CONNECTOR_LOG_MESSAGE_ERROR_DEACTIVATE_RECORDS, ESDocumentDataSetImportProductCombination.IMPORT_RECORD_COMBINATION_PROFILE_LABEL, e.Message), e);
                }
                try
                {
                    // Field rows left here are those whose keys did not appear, or only appeared
                    // under skipped profiles, in this document.
                    foreach (int dataSetCombinationProfileFieldID in this.combinationProfileFieldKeys.Values)
                    {
                        inactivateCombinationProfileFieldCommand.Parameters.AddWithValue("@param1", dataSetCombinationProfileFieldID);
                        inactivateCombinationProfileFieldCommand.ExecuteNonQuery();
                        inactivateCombinationProfileFieldCommand.Parameters.Clear();
                    }
                }
                catch (Exception e)
                {
                    throw new Exception(String.Format(CONNECTOR_LOG_MESSAGE_ERROR_DEACTIVATE_RECORDS, ESDocumentDataSetImportProductCombination.IMPORT_RECORD_COMBINATION_PROFILE_FIELD_LABEL, e.Message), e);
                }
                try
                {
                    // Value rows left here include values whose ID or text was blank in the
                    // document, because those pairs were skipped.
                    foreach (int dataSetCombinationProfileFieldValueID in this.combinationProfileFieldValueKeys.Values)
                    {
                        inactivateCombinationProfileFieldValueCommand.Parameters.AddWithValue("@param1", dataSetCombinationProfileFieldValueID);
                        inactivateCombinationProfileFieldValueCommand.ExecuteNonQuery();
                        inactivateCombinationProfileFieldValueCommand.Parameters.Clear();
                    }
                }
                catch (Exception e)
                {
                    throw new Exception(String.Format(CONNECTOR_LOG_MESSAGE_ERROR_DEACTIVATE_RECORDS, ESDocumentDataSetImportProductCombination.IMPORT_RECORD_COMBINATION_PROFILE_FIELD_VALUE_LABEL, e.Message), e);
                }
                try
                {
                    // Parent rows left here include parents whose profile was not written in this
                    // run or whose product is missing from the product table, because those
                    // parents were skipped.
                    foreach (int dataSetCombinationProfileParentID in this.parentProductCombinationKeys.Values)
                    {
                        inactivateParentProductCombinationCommand.Parameters.AddWithValue("@param1", dataSetCombinationProfileParentID);
                        inactivateParentProductCombinationCommand.ExecuteNonQuery();
                        inactivateParentProductCombinationCommand.Parameters.Clear();
                    }
                }
                catch (Exception e)
                {
                    throw new Exception(String.Format(CONNECTOR_LOG_MESSAGE_ERROR_DEACTIVATE_RECORDS, ESDocumentDataSetImportProductCombination.IMPORT_RECORD_MAPPING_PARENT_PRODUCT_COMBINATION_LABEL, e.Message), e);
                }
                try
                {
                    // Any existing combination row not written in this run is deactivated. This
                    // includes rows under skipped parents or children and rows whose field or
                    // value key was unknown.
                    foreach (int dataSetProductCombinationID in this.productCombinationKeys.Values)
                    {
                        inactivateProductCombinationCommand.Parameters.AddWithValue("@param1", dataSetProductCombinationID);
                        inactivateProductCombinationCommand.ExecuteNonQuery();
                        inactivateProductCombinationCommand.Parameters.Clear();
                    }
                }
                catch (Exception e)
                {
                    throw new Exception(String.Format(CONNECTOR_LOG_MESSAGE_ERROR_DEACTIVATE_RECORDS, ESDocumentDataSetImportProductCombination.IMPORT_RECORD_MAPPING_PRODUCT_COMBINATION_LABEL, e.Message), e);
                }
            }
        }
    }
}
