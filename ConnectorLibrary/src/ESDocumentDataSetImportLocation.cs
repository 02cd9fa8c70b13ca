/*
 * Imports a location document into a SQLite data set database within one transaction, creating or
 * updating rows in the location, location_stock_quantity and location_attribute_value tables.
 * runImport drives a fixed order: build and prepare the SQL commands from the document's
 * configured field lists, load existing table keys into in-memory maps, apply each incoming
 * record, then, in COMPLETE mode, inactivate existing rows the document did not mention. The maps
 * are the state those steps share: a matched or created row is moved from its existing map to an
 * updated map, so what remains in the existing maps afterwards is what gets inactivated. All text
 * keys are compared upper-cased. Failures after the transaction starts roll it back, and every
 * failure is reported in the returned response rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Web;
using System.Data.SQLite;
using System.Data;
using System.IO;
using EcommerceStandardsDocuments;

namespace ConnectorLibrary
{
    /// <summary>
    /// Import the standardised location data set information into the location, location stock quantity and location attribute value tables of the data set database.
    /// </summary>
    public class ESDocumentDataSetImportLocation : ESDocumentDataSetImport
    {

        /* ################################################################################################################
         * SQL STATEMENT TEMPLATES
         * ################################################################################################################
         */
        /* ################################################################################################################
         * LOCATION - TABLE
         * ################################################################################################################
         */
        private const String selectLocationSQL = "SELECT dataSetLocationID, keyLocationID FROM location WHERE keyLocationID!=''";
        /// <summary>
        /// Inserts a location holding only its key. Both timestamps are the current Unix time in
        /// whole seconds multiplied by 1000, so the value is in milliseconds but its last three
        /// digits are always zero. New rows start with isActive='Y' and isUpdated='Y', the same
        /// state the update statement leaves.
        /// </summary>
        private const String createLocationSQL = "INSERT INTO location (keyLocationID, createdDateTime, lastModifiedDateTime, isActive, isUpdated) VALUES (?,STRFTIME('%s', 'now') * 1000, STRFTIME('%s', 'now') * 1000, 'Y','Y')";
        /// <summary>
        /// The {0} slot is filled once by prepareDatabaseStatements with the configured
        /// assignments, each starting with a comma, for example ",locationName = ?", which joins
        /// onto the isUpdated='Y' before it. With no configured fields it is empty, and the
        /// statement then only refreshes the timestamp and flags. The row id fills the last '?', so
        /// it must be the last parameter added.
        /// </summary>
        private const String updateLocationSQL = "UPDATE location SET lastModifiedDateTime=STRFTIME('%s', 'now') * 1000, isActive='Y', isUpdated='Y' {0} WHERE dataSetLocationID = ?";
        /// <summary>
        /// Returns the rowid of the most recent successful insert on this connection. It is
        /// therefore run straight after each insert command to learn the new row's data set id; any
        /// other insert in between would change the answer.
        /// </summary>
        private const String selectNewRecordSQL = "SELECT last_insert_rowid()";
        /// <summary>
        /// Used by postRecordProcessing only in COMPLETE mode, for locations the document did not
        /// contain; the rows are kept and marked inactive rather than deleted.
        /// </summary>
        private const String inactivateLocationString = "UPDATE location SET IsActive='N', isUpdated='N' WHERE dataSetLocationID = ?";
        /// <summary>
        /// Has no WHERE clause. It resets isUpdated on every location row before the records are
        /// applied, so afterwards 'Y' marks just the rows created or updated in this run.
        /// </summary>
        private const String unUpdateLocationSQL = "UPDATE location SET isUpdated='N'";

        /* ################################################################################################################
         * LOCATION_STOCK_QUANTITY - TABLE
         * ################################################################################################################
         */
        private const String selectLocationStockSQL = "SELECT dataSetLocationStockQuantityID, keyLocationID, keyProductID FROM location_stock_quantity WHERE keyLocationID!='' AND keyProductID!=''";
        /// <summary>
        /// Applies the same soft inactivation as for locations to stock rows, each identified by
        /// its own id, for location and product pairs the document did not list.
        /// </summary>
        private const String inactivateLocationStockSQL = "UPDATE location_stock_quantity SET IsActive='N', isUpdated='N' WHERE dataSetLocationStockQuantityID = ?";
        /// <summary>
        /// Creates a stock row for a location and product pair without quantities; processRecords
        /// always runs the stock update statement right afterwards to write the configured quantity
        /// columns.
        /// </summary>
        private const String createLocationStockSQL = "INSERT INTO location_stock_quantity (keyLocationID, keyProductID, createdDateTime, lastModifiedDateTime, isActive, isUpdated) VALUES (?, ?, STRFTIME('%s', 'now') * 1000, STRFTIME('%s', 'now') * 1000, 'Y', 'Y')";
        /// <summary>
        /// The {0} slot receives the configured stock quantity assignments. No statement resets
        /// isUpdated on this table before processing, unlike the location and attribute value
        /// tables.
        /// </summary>
        private const String updateLocationStockSQL = "UPDATE location_stock_quantity SET lastModifiedDateTime=STRFTIME('%s', 'now') * 1000, isActive='Y', isUpdated='Y' {0} WHERE dataSetLocationStockQuantityID = ?";

        /* ################################################################################################################
         * LOCATION_ATTRIBUTE_VALUE - TABLE
         * ################################################################################################################
         */
        private const String selectLocationAttributeValueSQL = "SELECT dataSetLocationAttributeValueID, location_attribute_value.keyAttributeProfileID, location_attribute_value.keyAttributeID, keyLocationID, dataType, numberValue, stringValue FROM location_attribute_value INNER JOIN attribute ON (attribute.keyAttributeID = location_attribute_value.keyAttributeID) WHERE location_attribute_value.keyAttributeProfileID!='' AND location_attribute_value.keyAttributeID!='' AND keyLocationID!=''";
        /// <summary>
        /// String and number values have separate inserts that each fill only their own value
        /// column; which one runs depends on the dataType recorded for the attribute.
        /// </summary>
        private const String createLocationAttributeStringValueSQL = "INSERT INTO location_attribute_value (keyAttributeProfileID, keyAttributeID, keyLocationID, stringValue, createdDateTime, lastModifiedDateTime, isActive, isUpdated) VALUES (?, ?, ?, ?, STRFTIME('%s', 'now') * 1000, STRFTIME('%s', 'now') * 1000, 'Y', 'Y')";
        private const String createLocationAttributeNumberValueSQL = "INSERT INTO location_attribute_value (keyAttributeProfileID, keyAttributeID, keyLocationID, numberValue, createdDateTime, lastModifiedDateTime, isActive, isUpdated) VALUES (?, ?, ?, ?, STRFTIME('%s', 'now') * 1000, STRFTIME('%s', 'now') * 1000, 'Y', 'Y')";
        /// <summary>
        /// Only touches an existing attribute value row. No value column is set because a match
        /// already means the stored value equals the incoming one; strings are compared
        /// case-insensitively.
        /// </summary>
        private const String updateLocationAttributeValueSQL = "UPDATE location_attribute_value SET lastModifiedDateTime=STRFTIME('%s', 'now') * 1000, isActive='Y', isUpdated='Y' WHERE dataSetLocationAttributeValueID = ?";
        /// <summary>
        /// Used in COMPLETE mode for attribute value rows, of either data type, left unmatched by
        /// the document.
        /// </summary>
        private const String inactivateLocationAttributeValueSQL = "UPDATE location_attribute_value SET IsActive='N', isUpdated='N' WHERE dataSetLocationAttributeValueID = ?";
        /// <summary>
        /// Has no WHERE clause, so it resets isUpdated on every attribute value row before records
        /// are applied.
        /// </summary>
        private const String unUpdateLocationAttributeValueSQL = "UPDATE location_attribute_value SET isUpdated='N'";

        /* ################################################################################################################
         * ATTRIBUTE_PROFILE & ATTRIBUTE - TABLES
         * ################################################################################################################
         */
        private const String selectAttributeProfileSQL = "SELECT dataSetAttributeProfileID, keyAttributeProfileID FROM attribute_profile WHERE keyAttributeProfileID!=''";
        /// <summary>
        /// The dataType read here decides whether each incoming attribute value is keyed and stored
        /// as a number or as a string.
        /// </summary>
        private const String selectAttributeSQL = "SELECT dataSetAttributeID, keyAttributeID, dataType FROM attribute WHERE keyAttributeID!=''";

        /* ################################################################################################################
         * LABELS
         * ################################################################################################################
         */
        public const String IMPORT_LABEL = "Location";
        /// <summary>
        /// The labels are substituted into the shared log and error message formats to name which
        /// kind of record failed.
        /// </summary>
        public const String IMPORT_RECORD_MAPPING_PRODUCT_LABEL = "Product";
        public const String IMPORT_RECORD_LOCATION_ATTRIBUTE_VALUE_LABEL = "Location Attribute Value";

        /* ################################################################################################################
         * MEMBERS
         * ################################################################################################################
         */

        private ESDocumentLocation esdLocation;

        /// <summary>
        /// Each command below is created and prepared once per run by prepareDatabaseStatements.
        /// All of them are bound to the same connection and transaction, and each is reused for
        /// every record by clearing and refilling its parameters.
        /// </summary>
        private SQLiteCommand sqlUpdateLocationCommand;
        private SQLiteCommand sqlCreateLocationCommand;
        private SQLiteCommand sqlInactivateLocationCommand;
        private SQLiteCommand sqlSelectLocationCommand;
        /// <summary>
        /// Shared by the location, stock and attribute value inserts, because it reads the id of
        /// whichever insert ran last.
        /// </summary>
        private SQLiteCommand sqlSelectNewRecordCommand;
        private SQLiteCommand sqlSelectLocationStockCommand;
        private SQLiteCommand sqlInactivateLocationStockCommand;
        private SQLiteCommand sqlCreateLocationStockCommand;
        private SQLiteCommand sqlUpdateLocationStockCommand;
        private SQLiteCommand sqlUnUpdateLocationCommand;
        /// <summary>
        /// The attribute value commands follow the same create, touch, reset and inactivate pattern
        /// as the location commands.
        /// </summary>
        private SQLiteCommand selectLocationAttributeValueCommand;
        private SQLiteCommand createLocationAttributeStringValueCommand;
        private SQLiteCommand createLocationAttributeNumberValueCommand;
        private SQLiteCommand updateLocationAttributeValueCommand;
        private SQLiteCommand inactivateLocationAttributeValueCommand;
        private SQLiteCommand unUpdateLocationAttributeValueCommand;
        private SQLiteCommand selectAttributeProfileCommand;
        private SQLiteCommand selectAttributeCommand;

        /// <summary>
        /// Holds the configured location fields in the order their '?' marks appear in
        /// sqlUpdateLocationCommand. processRecords binds values by walking this list, so the list
        /// and the SQL text must stay in step.
        /// </summary>
        private List<ESDocumentDataSetRecordField> updateLocationRecordFields = new List<ESDocumentDataSetRecordField>();
        /// <summary>
        /// Same pairing as above, between the configured stock fields and
        /// sqlUpdateLocationStockCommand.
        /// </summary>
        private List<ESDocumentDataSetRecordField> updateLocationStockRecordFields = new List<ESDocumentDataSetRecordField>();

        /// <summary>
        /// The constructor replaces this default with its argument. Only the exact, case-sensitive
        /// value "COMPLETE" enables inactivating rows that are missing from the document.
        /// </summary>
        private String dataTransferMode = "COMPLETE";

        /// <summary>
        /// Maps upper-cased location keys to existing data set ids. An entry is removed once its
        /// location has been updated, so the ids still present at the end belong to locations the
        /// document did not mention.
        /// </summary>
        private Dictionary<String, int> locationKeys = new Dictionary<String, int>();
        /// <summary>
        /// Holds the locations already updated in this run; a later record with the same key is
        /// skipped entirely, including its stock and attributes.
        /// </summary>
        private Dictionary<String, int> locationUpdatedKeys = new Dictionary<String, int>();

        /// <summary>
        /// Maps (location key, product key), both upper-cased, to existing stock row ids. It is
        /// emptied of matches during processing, so what remains is inactivated in COMPLETE mode.
        /// </summary>
        private Dictionary<Tuple<String, String>, int> locationProductKeys = new Dictionary<Tuple<String, String>, int>();
        /// <summary>
        /// Holds the pairs written in this run, so a product listed twice under one location is
        /// written only once.
        /// </summary>
        private Dictionary<Tuple<String, String>, int> locationProductKeysUpdated = new Dictionary<Tuple<String, String>, int>();

        /// <summary>
        /// Maps upper-cased profile and attribute keys to ids. An incoming attribute value whose
        /// profile or attribute key is absent from these maps is skipped.
        /// </summary>
        private Dictionary<String, int> attributeProfileKeys = new Dictionary<String, int>();
        private Dictionary<String, int> attributeKeys = new Dictionary<String, int>();
        /// <summary>
        /// Stores the number or string data type constant for each attribute key; it is filled in
        /// the same loop as attributeKeys, so both maps hold the same keys.
        /// </summary>
        private Dictionary<String, String> attributeDataTypeKeys = new Dictionary<String, String>();

        /// <summary>
        /// The key is (profile, attribute, location, value), with the value part of the key, so a
        /// changed value never matches its old row: it inserts a new row, and the old one stays
        /// here to be inactivated.
        /// </summary>
        private Dictionary<Tuple<String, String, String, String>, int> locationAttributeStringValueKeys = new Dictionary<Tuple<String, String, String, String>, int>();
        private Dictionary<Tuple<String, String, String, String>, int> locationAttributeStringValueUpdatedKeys = new Dictionary<Tuple<String, String, String, String>, int>();
        /// <summary>
        /// Number values are keyed by decimal, so stored 5 and incoming 5.00 compare equal and
        /// match.
        /// </summary>
        private Dictionary<Tuple<String, String, String, decimal>, int> locationAttributeNumberValueKeys = new Dictionary<Tuple<String, String, String, decimal>, int>();
        private Dictionary<Tuple<String, String, String, decimal>, int> locationAttributeNumberValueUpdatedKeys = new Dictionary<Tuple<String, String, String, decimal>, int>();

        /* ################################################################################################################
         * CONSTRUCTORS
         * ################################################################################################################
         */

        public ESDocumentDataSetImportLocation(int connectorESDDataSetID, String dataSetDatabasePath, ESDocumentLocation esdLocation, String dataTransferMode)
        {
            // The data set id and database path are inherited members; here the id appears only in
            // messages, and the path is used to open the SQLite database.
            this.connectorESDDataSetID = connectorESDDataSetID;
            this.dataSetDatabasePath = dataSetDatabasePath;
            this.esdLocation = esdLocation;
            this.dataTransferMode = dataTransferMode;
        }

        /* ################################################################################################################
         * METHODS
         * ################################################################################################################
         */

        public WebResultHTTPResponse runImport()
        {
            // Starts as an error, so any path that does not reach the commit returns a failure.
            WebResultHTTPResponse httpResponse = new WebResultHTTPResponse(WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING, "Unable to save the location data to the data set.");

            // The outer try reports failures to open the connection or begin the transaction; the
            // inner try handles processing failures by rolling back.
            try
            {
                MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, String.Format(CONNECTOR_LOG_MESSAGE_ATTEMPT_IMPORT_DATA, IMPORT_LABEL), "DataSet ID: " + this.connectorESDDataSetID + " DataSet File Path: " + this.dataSetDatabasePath, MessageLogEvent.DEBUG);

                // The path goes directly into the connection string, so it must name the data set
                // database.
                SQLiteConnection databaseConnection = new SQLiteConnection("Data Source=" + this.dataSetDatabasePath);
                databaseConnection.Open();
                // Every command prepared later is bound to this transaction, so no change becomes
                // permanent until Commit.
                SQLiteTransaction databaseTransaction = databaseConnection.BeginTransaction();

                try
                {
                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_PROCESS_CONFIGS, "DataSet ID: " + this.connectorESDDataSetID + " DataSet File Path: " + this.dataSetDatabasePath, MessageLogEvent.DEBUG);
                    // Must run first, because it builds and prepares every command the later steps
                    // use.
                    this.processConfigs(databaseConnection, databaseTransaction);

                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_PRE_PROCESS, "DataSet ID: " + this.connectorESDDataSetID + " DataSet File Path: " + this.dataSetDatabasePath, MessageLogEvent.DEBUG);
                    // Loads the existing keys into the maps and resets the update flags;
                    // processRecords depends on both.
                    this.preRecordProcessing();

                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_PROCESS, "DataSet ID: " + this.connectorESDDataSetID + " DataSet File Path: " + this.dataSetDatabasePath, MessageLogEvent.DEBUG);
                    this.processRecords();

                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_POST_PROCESS, "DataSet ID: " + this.connectorESDDataSetID + " DataSet File Path: " + this.dataSetDatabasePath, MessageLogEvent.DEBUG);
                    // Works only from what processRecords left in the existing-key maps, so it
                    // must run after it.
                    this.postRecordProcessing();

                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_COMMIT_CHANGES, "DataSet ID: " + this.connectorESDDataSetID + " DataSet File Path: " + this.dataSetDatabasePath, MessageLogEvent.DEBUG);
                    // One commit covers all inserts, updates and inactivations of the run.
                    databaseTransaction.Commit();

                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, String.Format(CONNECTOR_LOG_MESSAGE_IMPORT_SUCCESS, IMPORT_LABEL), "DataSet ID: " + this.connectorESDDataSetID + " DataSet File Path: " + this.dataSetDatabasePath, MessageLogEvent.INFO);

                    httpResponse.resultStatus = WebResultConstants.RESULT_SUCCESS;
                    httpResponse.message = CONNECTOR_LOG_MESSAGE_DATA_PROCESSED;
                }
                catch (Exception ex)
                {
                    // Discards everything written in this run, so a failing record leaves the
                    // database as it was before the import.
                    databaseTransaction.Rollback();
                    httpResponse.message = String.Format(CONNECTOR_LOG_MESSAGE_ERROR_IMPORT, IMPORT_LABEL) + " Error: " + ex.Message + " DataSet ID: " + this.connectorESDDataSetID + " DataSet File Path: " + this.dataSetDatabasePath;
                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, String.Format(CONNECTOR_LOG_MESSAGE_ERROR_IMPORT, IMPORT_LABEL), "Error: " + ex.Message + " DataSet ID: " + this.connectorESDDataSetID + " DataSet File Path: " + this.dataSetDatabasePath, MessageLogEvent.ERROR);
                }
                finally
                {
                    // Closes the connection on both success and failure.
                    databaseConnection.Close();
                }
            }
            catch (Exception ex)
            {
                // Reached when opening the connection or starting the transaction fails, or when
                // the rollback itself throws.
                httpResponse.message = String.Format(CONNECTOR_LOG_MESSAGE_ERROR_CONNECTION, IMPORT_LABEL) + " Error: " + ex.Message + " DataSet ID: " + this.connectorESDDataSetID + " DataSet File Path: " + this.dataSetDatabasePath;
                MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, String.Format(CONNECTOR_LOG_MESSAGE_ERROR_CONNECTION, IMPORT_LABEL), "Error: " + ex.Message + " DataSet ID: " + this.connectorESDDataSetID + " DataSet File Path: " + this.dataSetDatabasePath, MessageLogEvent.ERROR);
            }
            return httpResponse;

        }

        /// <summary>
        /// Reads the comma-separated location and stock field lists from the document's configs and
        /// passes them on as name arrays. A missing or null entry becomes an empty string, which
        /// Split turns into a single empty name. Names are compared exactly, so " locationName"
        /// with a leading space matches no field. With no configs at all, both arrays are empty and
        /// the update statements only refresh timestamps and flags.
        /// </summary>
        private void processConfigs(SQLiteConnection databaseConnection, SQLiteTransaction databaseTransaction)
        {
            if (this.esdLocation.configs != null)
            {
                String locationDataFields = "";
                String locationStockDataFields = "";

                if (this.esdLocation.configs.ContainsKey(ESD_CONFIG_DATA_FIELDS_LOCATION))
                {
                    locationDataFields = this.esdLocation.configs[ESD_CONFIG_DATA_FIELDS_LOCATION];
                    if (locationDataFields == null) locationDataFields = "";
                }
                if (this.esdLocation.configs.ContainsKey(ESD_CONFIG_DATA_FIELDS_LOCATION_STOCK))
                {
                    locationStockDataFields = this.esdLocation.configs[ESD_CONFIG_DATA_FIELDS_LOCATION_STOCK];
                    if (locationStockDataFields == null) locationStockDataFields = "";
                }
                this.prepareDatabaseStatements(databaseConnection, databaseTransaction, locationDataFields.Split(','), locationStockDataFields.Split(','));
            }
            else
            {
                this.prepareDatabaseStatements(databaseConnection, databaseTransaction, new String[0], new String[0]);
            }
        }

        /// <summary>
        /// Turns the configured field names into the SET parts of the two update statements and the
        /// matching field lists, then creates and prepares every command on the given connection
        /// and transaction. Only names found in the known field arrays are used, so unknown names
        /// are silently ignored at this point.
        /// </summary>
        private void prepareDatabaseStatements(SQLiteConnection databaseConnection, SQLiteTransaction databaseTransaction, String[] locationDataFieldNames, String[] locationStockDataFieldNames)
        {
            String locationUpdateFieldsSQL = "";
            String locationStockUpdateFieldsSQL = "";

            //determine the location fields to update
            for (int i = 0; i < ESDocumentDataSetRecordField.LOCATION_FIELDS.Length; i++)
            {
                // The outer loop follows the order of LOCATION_FIELDS, not the configured order,
                // and break stops at the first match, so a name repeated in the config is added
                // only once.
                for (int j = 0; j < locationDataFieldNames.Length; j++)
                {
                    if (ESDocumentDataSetRecordField.LOCATION_FIELDS[i].fieldName == locationDataFieldNames[j])
                    {
                        // Example: if LOCATION_FIELDS lists locationCode before locationName and
                        // both are configured, the text becomes ",locationCode = ?,locationName =
                        // ?" and the list holds those two fields in the same order.
                        locationUpdateFieldsSQL = locationUpdateFieldsSQL + "," + ESDocumentDataSetRecordField.LOCATION_FIELDS[i].fieldName + " = ?";
                        updateLocationRecordFields.Add(ESDocumentDataSetRecordField.LOCATION_FIELDS[i]);
                        break;
                    }
                }
            }

            //determine the location stock quantity fields to update
            for (int i = 0; i < ESDocumentDataSetRecordField.LOCATION_STOCK_QUANTITY_FIELDS.Length; i++)
            {
                for (int j = 0; j < locationStockDataFieldNames.Length; j++)
                {
                    if (ESDocumentDataSetRecordField.LOCATION_STOCK_QUANTITY_FIELDS[i].fieldName == locationStockDataFieldNames[j])
                    {
                        // Built the same way as the location fields. For example, with
                        // qtyAvailable and qtyOnHand configured in that array order, the text is
                        // ",qtyAvailable = ?,qtyOnHand = ?".
                        locationStockUpdateFieldsSQL = locationStockUpdateFieldsSQL + "," + ESDocumentDataSetRecordField.LOCATION_STOCK_QUANTITY_FIELDS[i].fieldName + " = ?";
                        updateLocationStockRecordFields.Add(ESDocumentDataSetRecordField.LOCATION_STOCK_QUANTITY_FIELDS[i]);
                        break;
                    }
                }
            }

            try
            {
                // The update SQL text is fixed here for the whole run, so the field list cannot
                // change between records.
                sqlUpdateLocationCommand = new SQLiteCommand(String.Format(updateLocationSQL, locationUpdateFieldsSQL), databaseConnection, databaseTransaction);
                sqlUpdateLocationCommand.Prepare();

                sqlCreateLocationCommand = new SQLiteCommand(createLocationSQL, databaseConnection, databaseTransaction);
                sqlCreateLocationCommand.Prepare();

                sqlInactivateLocationCommand = new SQLiteCommand(inactivateLocationString, databaseConnection, databaseTransaction);
                sqlInactivateLocationCommand.Prepare();

                sqlSelectLocationCommand = new SQLiteCommand(selectLocationSQL, databaseConnection, databaseTransaction);
                sqlSelectLocationCommand.Prepare();

                sqlSelectNewRecordCommand = new SQLiteCommand(selectNewRecordSQL, databaseConnection, databaseTransaction);
                sqlSelectNewRecordCommand.Prepare();

                sqlSelectLocationStockCommand = new SQLiteCommand(selectLocationStockSQL, databaseConnection, databaseTransaction);
                sqlSelectLocationStockCommand.Prepare();

                sqlInactivateLocationStockCommand = new SQLiteCommand(inactivateLocationStockSQL, databaseConnection, databaseTransaction);
                sqlInactivateLocationStockCommand.Prepare();

                sqlCreateLocationStockCommand = new SQLiteCommand(createLocationStockSQL, databaseConnection, databaseTransaction);
                sqlCreateLocationStockCommand.Prepare();

                sqlUpdateLocationStockCommand = new SQLiteCommand(String.Format(updateLocationStockSQL, locationStockUpdateFieldsSQL), databaseConnection, databaseTransaction);
                sqlUpdateLocationStockCommand.Prepare();

                sqlUnUpdateLocationCommand = new SQLiteCommand(unUpdateLocationSQL, databaseConnection, databaseTransaction);
                sqlUnUpdateLocationCommand.Prepare();

                selectLocationAttributeValueCommand = new SQLiteCommand(selectLocationAttributeValueSQL, databaseConnection, databaseTransaction);
                selectLocationAttributeValueCommand.Prepare();

                createLocationAttributeStringValueCommand = new SQLiteCommand(createLocationAttributeStringValueSQL, databaseConnection, databaseTransaction);
                createLocationAttributeStringValueCommand.Prepare();

                createLocationAttributeNumberValueCommand = new SQLiteCommand(createLocationAttributeNumberValueSQL, databaseConnection, databaseTransaction);
                createLocationAttributeNumberValueCommand.Prepare();

                updateLocationAttributeValueCommand = new SQLiteCommand(updateLocationAttributeValueSQL, databaseConnection, databaseTransaction);
                updateLocationAttributeValueCommand.Prepare();

                inactivateLocationAttributeValueCommand = new SQLiteCommand(inactivateLocationAttributeValueSQL, databaseConnection, databaseTransaction);
                inactivateLocationAttributeValueCommand.Prepare();

                unUpdateLocationAttributeValueCommand = new SQLiteCommand(unUpdateLocationAttributeValueSQL, databaseConnection, databaseTransaction);
                unUpdateLocationAttributeValueCommand.Prepare();

                selectAttributeProfileCommand = new SQLiteCommand(selectAttributeProfileSQL, databaseConnection, databaseTransaction);
                selectAttributeProfileCommand.Prepare();

                selectAttributeCommand = new SQLiteCommand(selectAttributeSQL, databaseConnection, databaseTransaction);
                selectAttributeCommand.Prepare();
            }
            catch (Exception ex)
            {
                // Wraps any creation or preparation error; runImport catches it and rolls back.
                throw new Exception("Unable to prepare sell unit import into data set database. Error: " + ex.Message, ex);
            };
        }

        /// <summary>
        /// Loads every existing location, stock, profile, attribute and attribute value key into
        /// the maps, with upper-cased text keys, then marks all location and attribute value rows
        /// as not updated. Rows with blank keys are excluded by the queries, and rows with a null
        /// in a needed column are skipped, so neither kind is ever matched or inactivated.
        /// </summary>
        private void preRecordProcessing()
        {

            SQLiteDataReader sqlDataReader;

            //READ ALL LOCATIONS
            sqlDataReader = sqlSelectLocationCommand.ExecuteReader();

            while (sqlDataReader.Read())
            {
                if (!sqlDataReader.IsDBNull(0) && !sqlDataReader.IsDBNull(1))
                {
                    // Indexer assignment means a later row overwrites an earlier one whose key
                    // differs only in case.
                    locationKeys[sqlDataReader.GetString(1).ToUpper()] = sqlDataReader.GetInt32(0);
                }
            }
            sqlDataReader.Close();

            //READ LOCATION STOCK
            sqlDataReader = sqlSelectLocationStockCommand.ExecuteReader();
            while (sqlDataReader.Read())
            {
                if (!sqlDataReader.IsDBNull(0) && !sqlDataReader.IsDBNull(1) && !sqlDataReader.IsDBNull(2))
                {
                    // The stock key pairs the location and product keys, so the same product at
                    // two locations gives two entries.
                    Tuple<String, String> key = new Tuple<String, String>(sqlDataReader.GetString(1).ToUpper(), sqlDataReader.GetString(2).ToUpper());
                    locationProductKeys[key] = sqlDataReader.GetInt32(0);
                }
            }
            sqlDataReader.Close();

            //READ ATTRIBUTE PROFILES, ATTRIBUTES & THEN LOCATION ATTRIBUTE VALUES
            sqlDataReader = selectAttributeProfileCommand.ExecuteReader();
            while (sqlDataReader.Read())
            {
                if (!sqlDataReader.IsDBNull(0) && !sqlDataReader.IsDBNull(1))
                {
                    attributeProfileKeys[sqlDataReader.GetString(1).ToUpper()] = sqlDataReader.GetInt32(0);
                }
            }
            sqlDataReader.Close();

            sqlDataReader = selectAttributeCommand.ExecuteReader();
            while (sqlDataReader.Read())
            {
                if (!sqlDataReader.IsDBNull(0) && !sqlDataReader.IsDBNull(1))
                {
                    attributeKeys[sqlDataReader.GetString(1).ToUpper()] = sqlDataReader.GetInt32(0);
                    // After upper-casing, any data type other than the number constant is treated
                    // as a string.
                    attributeDataTypeKeys[sqlDataReader.GetString(1).ToUpper()] = sqlDataReader.GetString(2).ToUpper() == ESDRecordAttribute.DATA_TYPE_NUMBER ? ESDRecordAttribute.DATA_TYPE_NUMBER : ESDRecordAttribute.DATA_TYPE_STRING;
                }
            }
            sqlDataReader.Close();

            // The reader columns are 0 id, 1 profile key, 2 attribute key, 3 location key, 4
            // dataType from the joined attribute table, 5 numberValue and 6 stringValue. The inner
            // join drops value rows whose attribute key has no attribute row.
            sqlDataReader = selectLocationAttributeValueCommand.ExecuteReader();

            while (sqlDataReader.Read())
            {
                // All seven columns must be non-null, including the value column not used by the
                // row's type; rows failing this check are left out of both value maps.
                if (!sqlDataReader.IsDBNull(0) && !sqlDataReader.IsDBNull(1) && !sqlDataReader.IsDBNull(2) && !sqlDataReader.IsDBNull(3) && !sqlDataReader.IsDBNull(4) && !sqlDataReader.IsDBNull(5) && !sqlDataReader.IsDBNull(6))
                {
                    // The attribute's type chooses the map, so number values are keyed by decimal
                    // and all other values by upper-cased string.
                    if (sqlDataReader.GetString(4).ToUpper() == ESDRecordAttribute.DATA_TYPE_NUMBER) //dataType
                    {
                        Tuple<String, String, String, decimal> key = new Tuple<String, String, String, decimal>(
                                                                            sqlDataReader.GetString(1).ToUpper(),
                                                                            sqlDataReader.GetString(2).ToUpper(),
                                                                            sqlDataReader.GetString(3).ToUpper(),
                                                                            sqlDataReader.GetDecimal(5));

                        locationAttributeNumberValueKeys[key] = sqlDataReader.GetInt32(0);
                    }
                    else
                    {
                        Tuple<String, String, String, String> key = new Tuple<String, String, String, String>(
                                                                            sqlDataReader.GetString(1).ToUpper(),
                                                                            sqlDataReader.GetString(2).ToUpper(),
                                                                            sqlDataReader.GetString(3).ToUpper(),
                                                                            sqlDataReader.GetString(6).ToUpper());
                        locationAttributeStringValueKeys[key] = sqlDataReader.GetInt32(0);
                    }
                }
            }
            sqlDataReader.Close();


            //FLAG ALL LOCATIONS AND LOCATION ATTRIBUTE VALUES AS NOT UPDATED
            sqlUnUpdateLocationCommand.ExecuteNonQuery();

            // Stock rows are not reset here, so their isUpdated flags keep whatever value they had
            // before this run unless the row is updated or inactivated.
            unUpdateLocationAttributeValueCommand.ExecuteNonQuery();

        }

        /// <summary>
        /// Applies each location record in document order: it finds or creates the location row and
        /// writes the configured fields, then does the same for each product stock entry, then
        /// matches or creates each attribute value. Every match or creation moves a key from an
        /// existing map to an updated map. Any failed write throws, which ends the loop and rolls
        /// back the run.
        /// </summary>
        private void processRecords()
        {
            if (this.esdLocation != null && this.esdLocation.dataRecords != null)
            {
                // The counter is used only in error messages.
                int dataRecordCounter = 0;

                //LOCATION
                foreach (ESDRecordLocation esdrLocation in this.esdLocation.dataRecords)
                {
                    // Incremented before the blank-key skip, so the counter is the 1-based
                    // position in the document, including skipped records.
                    dataRecordCounter++;

                    if (String.IsNullOrWhiteSpace(esdrLocation.keyLocationID)) continue;

                    int locationID = 0;
                    // A missing key leaves locationID at 0, which the code below treats as meaning
                    // no existing row.
                    locationKeys.TryGetValue(esdrLocation.keyLocationID.ToUpper(), out locationID);

                    // This check is needed because an updated key is removed from locationKeys;
                    // without it, a second record with the same key would find 0 above and insert
                    // a duplicate location.
                    if (this.locationUpdatedKeys.ContainsKey(esdrLocation.keyLocationID.ToUpper())) continue;

                    if (locationID == 0)
                    {
                        //CREATE NEW LOCATION
                        sqlCreateLocationCommand.Parameters.Clear();
                        sqlCreateLocationCommand.Parameters.AddWithValue("@param1", esdrLocation.keyLocationID);

                        // Exactly one inserted row is expected; any other count aborts the import.
                        if (sqlCreateLocationCommand.ExecuteNonQuery() == 1)
                        {
                            // The new id is added to locationKeys and removed again after the
                            // update below, so a created location ends in the same state as an
                            // updated one and is never inactivated.
                            locationID = Convert.ToInt32(sqlSelectNewRecordCommand.ExecuteScalar());
                            locationKeys.Add(esdrLocation.keyLocationID.ToUpper(), locationID);
                        }
                        else
                        {
                            throw new Exception(String.Format(CONNECTOR_LOG_MESSAGE_ERROR_IMPORT, IMPORT_LABEL, dataRecordCounter.ToString()));
                        }
                    }

                    // Parameters are numbered from 1 in the order of updateLocationRecordFields,
                    // matching the order of the '?' marks in the SET text.
                    int parameterIndex = 1;

                    // The parameter list is empty here, because each successful update clears it
                    // and any failure ends the run.
                    foreach (ESDocumentDataSetRecordField esddsrField in updateLocationRecordFields)
                    {
                        try
                        {
                            switch (esddsrField.fieldName)
                            {
                                
                                //UPDATE VARCHAR AND INT TYPE VALUES OF THE FIELDS
                                case "keyLocationID":
                                    // The key is already known to be non-blank at this point, so
                                    // the defaultValue fallback never applies to this field.
                                    sqlUpdateLocationCommand.Parameters.AddWithValue("@param" + parameterIndex.ToString(), ((object)esdrLocation.keyLocationID != null ? esdrLocation.keyLocationID : (object)esddsrField.defaultValue));
                                    break;
                                case "locationCode":
                                    // For text fields, a null record value is replaced by the
                                    // field's configured defaultValue.
                                    sqlUpdateLocationCommand.Parameters.AddWithValue("@param" + parameterIndex.ToString(), ((object)esdrLocation.locationCode != null ? esdrLocation.locationCode : (object)esddsrField.defaultValue));
                                    break;
                                case "locationName":
                                    sqlUpdateLocationCommand.Parameters.AddWithValue("@param" + parameterIndex.ToString(), ((object)esdrLocation.locationName != null ? esdrLocation.locationName : (object)esddsrField.defaultValue));
                                    break;
                                case "address1":
                                    sqlUpdateLocationCommand.Parameters.AddWithValue("@param" + parameterIndex.ToString(), ((object)esdrLocation.address1 != null ? esdrLocation.address1 : (object)esddsrField.defaultValue));
                                    break;
                                case "address2":
                                    sqlUpdateLocationCommand.Parameters.AddWithValue("@param" + parameterIndex.ToString(), ((object)esdrLocation.address2 != null ? esdrLocation.address2 : (object)esddsrField.defaultValue));
                                    break;
                                case "address3":
                                    sqlUpdateLocationCommand.Parameters.AddWithValue("@param" + parameterIndex.ToString(), ((object)esdrLocation.address3 != null ? esdrLocation.address3 : (object)esddsrField.defaultValue));
                                    break;
                                case "region":
                                    sqlUpdateLocationCommand.Parameters.AddWithValue("@param" + parameterIndex.ToString(), ((object)esdrLocation.region != null ? esdrLocation.region : (object)esddsrField.defaultValue));
                                    break;
                                case "country":
                                    sqlUpdateLocationCommand.Parameters.AddWithValue("@param" + parameterIndex.ToString(), ((object)esdrLocation.country != null ? esdrLocation.country : (object)esddsrField.defaultValue));
                                    break;
                                case "postcode":
                                    sqlUpdateLocationCommand.Parameters.AddWithValue("@param" + parameterIndex.ToString(), ((object)esdrLocation.postcode != null ? esdrLocation.postcode : (object)esddsrField.defaultValue));
                                    break;
                                case "latitude":
                                    // Latitude and longitude are added as they are, without the
                                    // defaultValue fallback the other fields use.
                                    sqlUpdateLocationCommand.Parameters.AddWithValue("@param" + parameterIndex.ToString(), (object)esdrLocation.latitude);
                                    break;
                                case "longitude":
                                    sqlUpdateLocationCommand.Parameters.AddWithValue("@param" + parameterIndex.ToString(), (object)esdrLocation.longitude);
                                    break;
                                case "locationType":
                                    sqlUpdateLocationCommand.Parameters.AddWithValue("@param" + parameterIndex.ToString(), ((object)esdrLocation.locationType != null ? esdrLocation.locationType : (object)esddsrField.defaultValue));
                                    break;
                                case "contact":
                                    sqlUpdateLocationCommand.Parameters.AddWithValue("@param" + parameterIndex.ToString(), ((object)esdrLocation.contact != null ? esdrLocation.contact : (object)esddsrField.defaultValue));
                                    break;
                                case "phone":
                                    sqlUpdateLocationCommand.Parameters.AddWithValue("@param" + parameterIndex.ToString(), ((object)esdrLocation.phone != null ? esdrLocation.phone : (object)esddsrField.defaultValue));
                                    break;
                                case "fax":
                                    sqlUpdateLocationCommand.Parameters.AddWithValue("@param" + parameterIndex.ToString(), ((object)esdrLocation.fax != null ? esdrLocation.fax : (object)esddsrField.defaultValue));
                                    break;
                                case "email":
                                    sqlUpdateLocationCommand.Parameters.AddWithValue("@param" + parameterIndex.ToString(), ((object)esdrLocation.email != null ? esdrLocation.email : (object)esddsrField.defaultValue));
                                    break;
                                case "website":
                                    sqlUpdateLocationCommand.Parameters.AddWithValue("@param" + parameterIndex.ToString(), ((object)esdrLocation.website != null ? esdrLocation.website : (object)esddsrField.defaultValue));
                                    break;
                                case "isGeographic":
                                    sqlUpdateLocationCommand.Parameters.AddWithValue("@param" + parameterIndex.ToString(), ((object)esdrLocation.isGeographic != null ? esdrLocation.isGeographic : (object)esddsrField.defaultValue));
                                    break;
                                case "isActive":
                                    sqlUpdateLocationCommand.Parameters.AddWithValue("@param" + parameterIndex.ToString(), ((object)esdrLocation.isActive != null ? esdrLocation.isActive : (object)esddsrField.defaultValue));
                                    break;
                                    
                                default:
                                    // Only fields named in this switch are supported, so a name
                                    // present in LOCATION_FIELDS but missing here aborts the
                                    // import on the first record.
                                    throw new Exception("Unsupported location field.");
                            }

                            // Advanced only after a value has been added, so parameter numbers
                            // stay contiguous.
                            parameterIndex++;
                        }
                        catch (Exception ex)
                        {
                            // Rethrows with the record position and field name so the log shows
                            // which record and field failed.
                            throw new Exception(String.Format(CONNECTOR_LOG_MESSAGE_ERROR_UPDATE_UNKNOWN_RECORD_FIELD, IMPORT_LABEL, ex.Message, dataRecordCounter.ToString(), esddsrField.fieldName));
                        }

                    }


     
                    // The location id is added last to fill the WHERE '?'. Example: with two
                    // configured fields, @param1 and @param2 carry their values and @param3
                    // carries the id.
                    sqlUpdateLocationCommand.Parameters.AddWithValue("@param" + parameterIndex.ToString(), (object)locationID);

                    // Zero affected rows means the id matched no row; that record then aborts the
                    // whole import.
                    if (sqlUpdateLocationCommand.ExecuteNonQuery() > 0)
                    {
                        // Clearing after success leaves the shared command empty for the next
                        // record.
                        sqlUpdateLocationCommand.Parameters.Clear();
                        locationKeys.Remove(esdrLocation.keyLocationID.ToUpper());
                        // Moving the key out of locationKeys keeps this location out of
                        // inactivation, and adding it here makes later records with the same key
                        // be skipped.
                        locationUpdatedKeys.Add(esdrLocation.keyLocationID.ToUpper(), locationID);
                    }
                    else
                    {
                        throw new Exception(String.Format(CONNECTOR_LOG_MESSAGE_ERROR_UPDATE_UNKNOWN_RECORD_FIELD, IMPORT_LABEL, dataRecordCounter.ToString(), locationID.ToString()));
                    }



                    //LOCATION PRODUCT STOCK - WHERE "location_stock_quantity"."keyLocationID"

                                if (esdrLocation.productStock != null)
                                {
                                    // Stock entries are processed only for locations that reached
                                    // this point, so records skipped as blank or duplicate
                                    // contribute no stock.
                                    for (int i = 0; i < esdrLocation.productStock.Length; i++)
                                    {
                                        ESDRecordStockQuantity esdrlpStock = esdrLocation.productStock[i];

                                        //check if location product is set to be updated (has already been updated)
                                        Tuple<String, String> locationProduct = new Tuple<String, String>(esdrLocation.keyLocationID.ToUpper(), esdrlpStock.keyProductID.ToUpper());
                                        int locationStockID = 0;
                                        // The pair includes the location key, and duplicate
                                        // location records are skipped earlier, so this only
                                        // catches the same product listed twice under one
                                        // location.
                                        if (locationProductKeysUpdated.ContainsKey(locationProduct))
                                        {
                                            continue;
                                        }
                                        else if (!locationProductKeys.TryGetValue(locationProduct, out locationStockID))
                                        {
                                            //create location product stock
                                            sqlCreateLocationStockCommand.Parameters.Clear();
                                            // Reached when no stock row exists for the pair; the
                                            // row is created empty and filled by the update below.
                                            sqlCreateLocationStockCommand.Parameters.AddWithValue("@param1", esdrLocation.keyLocationID);
                                            sqlCreateLocationStockCommand.Parameters.AddWithValue("@param2", esdrlpStock.keyProductID);

                                            // A newly created stock id is not added to
                                            // locationProductKeys, so it can never be picked up
                                            // for inactivation.
                                            if (sqlCreateLocationStockCommand.ExecuteNonQuery() == 1)
                                            {
                                                //get the new created row database id field value
                                                locationStockID = Convert.ToInt32(sqlSelectNewRecordCommand.ExecuteScalar());
                                            }
                                            else
                                            {
                                                throw new Exception(String.Format(CONNECTOR_LOG_MESSAGE_ERROR_ASSIGN_MAPPED_RECORD, IMPORT_RECORD_MAPPING_PRODUCT_LABEL, IMPORT_LABEL, dataRecordCounter.ToString(), locationID.ToString()));
                                            }
                                        }

                                        // Numbering restarts for every stock entry because the
                                        // stock update command has its own parameter list.
                                        parameterIndex = 1;
                                        // Stock quantities have no defaultValue fallback; each
                                        // value goes in as it is on the record.
                                        foreach (ESDocumentDataSetRecordField esddsrField in updateLocationStockRecordFields)
                                        {
                                            try
                                            {
                                                switch (esddsrField.fieldName)
                                                {
                                                    case "keyProductID":
                                                        sqlUpdateLocationStockCommand.Parameters.AddWithValue("@param" + parameterIndex.ToString(), esdrlpStock.keyProductID);
                                                        break;
                                                    case "keyLocationID":
                                                        sqlUpdateLocationStockCommand.Parameters.AddWithValue("@param" + parameterIndex.ToString(), esdrLocation.keyLocationID);
                                                        break;
                                                    case "qtyAvailable":
                                                        sqlUpdateLocationStockCommand.Parameters.AddWithValue("@param" + parameterIndex.ToString(), esdrlpStock.qtyAvailable);
                                                        break;
                                                    case "qtyOnHand":
                                                        sqlUpdateLocationStockCommand.Parameters.AddWithValue("@param" + parameterIndex.ToString(), esdrlpStock.qtyOnHand);
                                                        break;
                                                    case "qtyOrdered":
                                                        sqlUpdateLocationStockCommand.Parameters.AddWithValue("@param" + parameterIndex.ToString(), esdrlpStock.qtyOrdered);
                                                        break;
                                                    case "qtyOrderable":
                                                        sqlUpdateLocationStockCommand.Parameters.AddWithValue("@param" + parameterIndex.ToString(), esdrlpStock.qtyOrderable);
                                                        break;
                                                    case "qtyBackordered":
                                                        sqlUpdateLocationStockCommand.Parameters.AddWithValue("@param" + parameterIndex.ToString(), esdrlpStock.qtyBackordered);
                                                        break;
                                                    case "qtyReserved":
                                                        sqlUpdateLocationStockCommand.Parameters.AddWithValue("@param" + parameterIndex.ToString(), esdrlpStock.qtyReserved);
                                                        break;
                                                    case "qtyConsigned":
                                                        sqlUpdateLocationStockCommand.Parameters.AddWithValue("@param" + parameterIndex.ToString(), esdrlpStock.qtyConsigned);
                                                        break;

                                                    default:
                                                        throw new Exception("Unsupported location stock quantity field.");
                                                }

                                                parameterIndex++;
                                            }
                                            catch (Exception ex)
                                            {
                                                throw new Exception(String.Format(CONNECTOR_LOG_MESSAGE_ERROR_UPDATE_UNKNOWN_RECORD_FIELD, IMPORT_LABEL, ex.Message, dataRecordCounter.ToString(), esddsrField.fieldName));
                                            }
                                        }

       


                                        // The stock row id fills the final WHERE '?', after the
                                        // configured quantity columns.
                                        sqlUpdateLocationStockCommand.Parameters.AddWithValue("@param" + parameterIndex.ToString(), (object)locationStockID);

                                        // Any stock update that affects no rows aborts the import.
                                        if (sqlUpdateLocationStockCommand.ExecuteNonQuery() > 0)
                                        {
                                            sqlUpdateLocationStockCommand.Parameters.Clear();
                                            // For a stock row created just above, the pair is
                                            // absent from the map and this removal changes
                                            // nothing.
                                            locationProductKeys.Remove(locationProduct);
                                            // From here on, the pair counts as written, and a
                                            // repeat under the same location is skipped.
                                            locationProductKeysUpdated[locationProduct] = locationStockID;
                                        }
                                        else
                                        {                                                           
                                            throw new Exception(String.Format(CONNECTOR_LOG_MESSAGE_ERROR_UPDATE_UNKNOWN_RECORD_FIELD, IMPORT_LABEL, dataRecordCounter.ToString(), locationStockID.ToString()));
                                        }

                                    }
                                }
    
            //LOCATION ATTRIBUTE 
                        if (esdrLocation.attributes != null)
                        {
                            // Attributes are matched by profile, attribute and location key
                            // together with the value itself, so only an identical value reuses an
                            // existing row.
                            for (int i = 0; i < esdrLocation.attributes.Count; i++)
                            {
                                ESDRecordAttributeValue esdrAttributeValue = esdrLocation.attributes[i];

                                int attributeProfileID;
                                int attributeID;
                                int locationAttributeValueID = 0;
                                String dataType = ESDRecordAttribute.DATA_TYPE_STRING;

                                // A value whose profile key is not in the attribute_profile table
                                // is skipped without error.
                                if (!attributeProfileKeys.TryGetValue(esdrAttributeValue.keyAttributeProfileID.ToUpper(), out attributeProfileID))
                                {
                                    continue;
                                }
                                else if (attributeKeys.TryGetValue(esdrAttributeValue.keyAttributeID.ToUpper(), out attributeID))
                                {
                                    // The attribute and data type maps are filled together, so the
                                    // type is found whenever the attribute id is found.
                                    attributeDataTypeKeys.TryGetValue(esdrAttributeValue.keyAttributeID.ToUpper(), out dataType);
                                }
                                else
                                {
                                    continue;
                                }

                                bool _update = false;

                                // The attribute's stored type, not the incoming record, decides
                                // which value field is read and which map is used.
                                if (dataType == ESDRecordAttribute.DATA_TYPE_NUMBER)
                                {
                                    Tuple<String, String, String, decimal> key = new Tuple<String, String, String, decimal>(
                                                                                esdrAttributeValue.keyAttributeProfileID.ToUpper(),
                                                                                esdrAttributeValue.keyAttributeID.ToUpper(),
                                                                                esdrLocation.keyLocationID.ToUpper(),
                                                                                esdrAttributeValue.numberValue);
                                    // Failing this lookup means a new combination or a changed
                                    // value. Example: the table holds (P1, A1, L1, 5) as id 12 and
                                    // the document sends 7; no key matches, so a row with 7 is
                                    // inserted, and id 12 remains in
                                    // locationAttributeNumberValueKeys for COMPLETE mode to
                                    // inactivate.
                                    if (!locationAttributeNumberValueKeys.TryGetValue(key, out locationAttributeValueID) && !locationAttributeNumberValueKeys.ContainsKey(key))
                                    {
                                        //create location attribute value
                                        createLocationAttributeNumberValueCommand.Parameters.Clear();
                                        createLocationAttributeNumberValueCommand.Parameters.AddWithValue("@param1", esdrAttributeValue.keyAttributeProfileID);
                                        createLocationAttributeNumberValueCommand.Parameters.AddWithValue("@param2", esdrAttributeValue.keyAttributeID);
                                        createLocationAttributeNumberValueCommand.Parameters.AddWithValue("@param3", esdrLocation.keyLocationID);
                                        createLocationAttributeNumberValueCommand.Parameters.AddWithValue("@param4", esdrAttributeValue.numberValue);

                                        // The insert already sets the row active and updated, so a
                                        // created value skips the touch update below.
                                        if (createLocationAttributeNumberValueCommand.ExecuteNonQuery() == 1)
                                        {
                                            //get the new created row database id field value
                                            locationAttributeValueID = Convert.ToInt32(sqlSelectNewRecordCommand.ExecuteScalar());
                                            locationAttributeNumberValueUpdatedKeys[key] = locationAttributeValueID;
                                        }
                                        else
                                        {
                                            throw new Exception(String.Format(CONNECTOR_LOG_MESSAGE_ERROR_ASSIGN_MAPPED_RECORD, IMPORT_RECORD_LOCATION_ATTRIBUTE_VALUE_LABEL, IMPORT_LABEL, dataRecordCounter.ToString(), locationAttributeValueID.ToString()));
                                        }
                                    }
                                    else
                                    {
                                        // Removing the key keeps this row out of inactivation, and
                                        // the updated map records it as written.
                                        locationAttributeNumberValueKeys.Remove(key);
                                        locationAttributeNumberValueUpdatedKeys[key] = locationAttributeValueID;
                                        _update = true;
                                    }
                                }
                                else
                                {
                                    // The string value is upper-cased for the key only; inserts
                                    // store the text exactly as received.
                                    Tuple<String, String, String, String> key = new Tuple<String, String, String, String>(
                                                                                esdrAttributeValue.keyAttributeProfileID.ToUpper(),
                                                                                esdrAttributeValue.keyAttributeID.ToUpper(),
                                                                                esdrLocation.keyLocationID.ToUpper(),
                                                                                esdrAttributeValue.stringValue.ToUpper());
                                    // Strings are matched case-insensitively. For example, a
                                    // stored "Red" matches an incoming "RED", so the row is only
                                    // touched and keeps its stored text "Red".
                                    if (!locationAttributeStringValueKeys.TryGetValue(key, out locationAttributeValueID) && !locationAttributeStringValueKeys.ContainsKey(key))
                                    {
                                        //create location attribute value
                                        createLocationAttributeStringValueCommand.Parameters.Clear();
                                        createLocationAttributeStringValueCommand.Parameters.AddWithValue("@param1", esdrAttributeValue.keyAttributeProfileID);
                                        createLocationAttributeStringValueCommand.Parameters.AddWithValue("@param2", esdrAttributeValue.keyAttributeID);
                                        createLocationAttributeStringValueCommand.Parameters.AddWithValue("@param3", esdrLocation.keyLocationID);
                                        createLocationAttributeStringValueCommand.Parameters.AddWithValue("@param4", esdrAttributeValue.stringValue);

                                        if (createLocationAttributeStringValueCommand.ExecuteNonQuery() == 1)
                                        {
                                            //get the new created row database id field value
                                            locationAttributeValueID = Convert.ToInt32(sqlSelectNewRecordCommand.ExecuteScalar());
                                            locationAttributeStringValueUpdatedKeys[key] = locationAttributeValueID;
                                        }
                                        else
                                        {
                                            throw new Exception(String.Format(CONNECTOR_LOG_MESSAGE_ERROR_ASSIGN_MAPPED_RECORD, IMPORT_RECORD_LOCATION_ATTRIBUTE_VALUE_LABEL, IMPORT_LABEL, dataRecordCounter.ToString(), locationAttributeValueID.ToString()));
                                        }
                                    }
                                    else
                                    {
                                        locationAttributeStringValueKeys.Remove(key);
                                        locationAttributeStringValueUpdatedKeys[key] = locationAttributeValueID;
                                        _update = true;
                                    }
                                }


                                // Only pre-existing matches are touched, refreshing
                                // lastModifiedDateTime and setting isActive and isUpdated back to
                                // 'Y' after the reset done before processing.
                                if (_update)
                                {
                                    //update the 'isActive' and 'lastModifiedDateTime' field to latest date and time
                                    updateLocationAttributeValueCommand.Parameters.Clear();
                                    updateLocationAttributeValueCommand.Parameters.AddWithValue("@param1", locationAttributeValueID);
                                    // The update targets one id, so any count other than one
                                    // aborts the import.
                                    if (updateLocationAttributeValueCommand.ExecuteNonQuery() != 1)
                                    {
                                        throw new Exception(String.Format(CONNECTOR_LOG_MESSAGE_ERROR_ASSIGN_MAPPED_RECORD, IMPORT_RECORD_LOCATION_ATTRIBUTE_VALUE_LABEL, IMPORT_LABEL, dataRecordCounter.ToString(), locationAttributeValueID.ToString()));
                                    }
                                }
                            }
                        }
                }
            }
        }

        /// <summary>
        /// In COMPLETE mode, inactivates every id still left in the existing-key maps for
        /// locations, stock rows and both kinds of attribute values, meaning the rows the document
        /// did not mention. In any other mode it does nothing, so rows missing from the document
        /// keep their state. Each group has its own try, so the error message names the kind of
        /// record that failed. runImport then rolls back everything.
        /// </summary>
        private void postRecordProcessing()
        {
            //INACTIVATE ALL LOCATIONS STILL SET TO UPDATED = N
            if (this.dataTransferMode == "COMPLETE")
            {
                try
                {
                    // After processRecords, locationKeys holds only the ids of locations that were
                    // not updated, because updated and created locations were removed from it.
                    foreach (int locationID in locationKeys.Values)
                    {
                        sqlInactivateLocationCommand.Parameters.Clear();
                        sqlInactivateLocationCommand.Parameters.AddWithValue("@param1", locationID);
                        // The affected row count is not checked here, unlike in the create and
                        // update steps.
                        sqlInactivateLocationCommand.ExecuteNonQuery();
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception(String.Format(CONNECTOR_LOG_MESSAGE_ERROR_DEACTIVATE_RECORDS, IMPORT_LABEL, ex.Message), ex);
                }

                //INACTIVATE ALL LOCATION PRODUCT STOCKS STILL SET TO UPDATED = N
                try
                {
                    // Holds only stock rows that existed before the run and were not written in
                    // it.
                    foreach (int locationStockID in locationProductKeys.Values)
                    {
                        sqlInactivateLocationStockCommand.Parameters.Clear();
                        sqlInactivateLocationStockCommand.Parameters.AddWithValue("@param1", locationStockID);
                        sqlInactivateLocationStockCommand.ExecuteNonQuery();
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception(String.Format(CONNECTOR_LOG_MESSAGE_ERROR_DEACTIVATE_MAPPED_RECORDS, IMPORT_RECORD_MAPPING_PRODUCT_LABEL, IMPORT_LABEL, ex.Message), ex);
                }

                //TEXT ATTRIBUTE VALUES
                try
                {
                    // Includes existing string values whose text changed, since a changed value
                    // inserted a new row and left the old key in this map.
                    foreach (int locationAttributeValueID in locationAttributeStringValueKeys.Values)
                    {
                        inactivateLocationAttributeValueCommand.Parameters.Clear();
                        inactivateLocationAttributeValueCommand.Parameters.AddWithValue("@param1", locationAttributeValueID);
                        inactivateLocationAttributeValueCommand.ExecuteNonQuery();
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception(String.Format(CONNECTOR_LOG_MESSAGE_ERROR_DEACTIVATE_RECORDS, IMPORT_RECORD_LOCATION_ATTRIBUTE_VALUE_LABEL, ex.Message), ex);
                }

                //NUMBER ATTRIBUTE VALUES
                try
                {
                    // Number values are handled the same way and use the same inactivation command
                    // as string values.
                    foreach (int locationAttributeValueID in locationAttributeNumberValueKeys.Values)
                    {
                        inactivateLocationAttributeValueCommand.Parameters.Clear();
                        inactivateLocationAttributeValueCommand.Parameters.AddWithValue("@param1", locationAttributeValueID);
                        inactivateLocationAttributeValueCommand.ExecuteNonQuery();
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception(String.Format(CONNECTOR_LOG_MESSAGE_ERROR_DEACTIVATE_RECORDS, IMPORT_RECORD_LOCATION_ATTRIBUTE_VALUE_LABEL, ex.Message), ex);
                }
            }

        }

    }
}
