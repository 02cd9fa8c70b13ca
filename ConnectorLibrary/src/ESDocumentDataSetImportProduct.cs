/*
 * Imports product records and their sell units from an ecommerce standards product document into
 * the SQLite data set database, inside one transaction that is committed only if every step
 * succeeds. runImport opens the connection and calls four steps in a fixed order. processConfigs
 * picks the extra product columns to write and prepares every command on the connection and
 * transaction. preRecordProcessing caches existing database keys and clears all isUpdated flags.
 * processRecords creates or updates each product and its sell units, moving each key it touches
 * out of the cached key maps. postRecordProcessing, in COMPLETE mode only, inactivates the rows
 * whose keys are still left in those maps.
 */
using EcommerceStandardsDocuments;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Data;

namespace ConnectorLibrary
{
    /// <summary>
    /// Handles the import of a product record into the data set for export to the e-commerce software.
    /// </summary>
    class ESDocumentDataSetImportProduct : ESDocumentDataSetImport
    {
        /// <summary>
        /// Column positions in the result of selectProductSellUnitSQL. They must stay in the same
        /// order as that SELECT's column list, because preRecordProcessing reads the reader by
        /// these indexes.
        /// </summary>
        const int dataSetProductSellUnitIDColumnIndex = 0;
        const int keySellUnitIDColumnIndex = 1;
        const int keyProductIDColumnIndex = 2;
        const int sellUnitLabelColumnIndex = 3;
        const int isBaseUnitColumnIndex = 4;
        const int baseQuantityColumnIndex = 5;
        const int parentQuantityColumnIndex = 6;
        const int isPricedOffBaseUnitColumnIndex = 7;
        const int keySellUnitParentIDColumnIndex = 8;

        /// <summary>
        /// Source document passed to the constructor. processConfigs reads its configs and
        /// processRecords reads its dataRecords.
        /// </summary>
        private ESDocumentProduct esdProduct;
        /// <summary>
        /// Product fields whose columns are added to the update statement, kept in the same order
        /// as the "?" placeholders that prepareDatabaseStatements appends. processRecords binds
        /// values in this order, so the two must not drift apart.
        /// </summary>
        private List<ESDocumentDataSetRecordField> updateRecordFields = new List<ESDocumentDataSetRecordField>();
        /// <summary>
        /// Every command below is created in prepareDatabaseStatements on runImport's connection
        /// and transaction, so it can only be used while that connection is open during a single
        /// runImport call.
        /// </summary>
        private SQLiteCommand sqlUpdateProductCommand;
        private SQLiteCommand sqlCreateProductCommand;
        private SQLiteCommand sqlInactivateProductCommand;
        private SQLiteCommand sqlSelectProductCommand;
        private SQLiteCommand sqlSelectNewProductCommand;
        private SQLiteCommand sqlUnUpdateProductCommand;
        private SQLiteCommand sqlUnUpdateProductSellUnitCommand;
        private SQLiteCommand sqlSelectProductSellUnitCommand;
        private SQLiteCommand sqlSelectNewRecordCommand;
        private SQLiteCommand sqlCreateProductSellUnitCommand;
        private SQLiteCommand sqlUpdateProductSellUnitCommand;
        private SQLiteCommand sqlInactivateProductSellUnitCommand;
        /// <summary>
        /// Replaced by the constructor argument. Only the exact value "COMPLETE" turns on
        /// inactivation in postRecordProcessing.
        /// </summary>
        private string dataTransferMode = "COMPLETE";
        /// <summary>
        /// Maps upper-cased keyProductID to dataSetProductID for product rows not yet updated in
        /// this run. processRecords removes each key it updates, so whatever remains afterwards is
        /// inactivated in COMPLETE mode.
        /// </summary>
        private Dictionary<string, int> productKeys = new Dictionary<string, int>();
        /// <summary>
        /// Products already written in this run, keyed the same way as productKeys. A later record
        /// with the same key, in any letter case, is skipped.
        /// </summary>
        private Dictionary<string, int> productUpdatedKeys = new Dictionary<string, int>();
        /// <summary>
        /// Existing sell unit rows keyed by the upper-cased (keySellUnitID, keyProductID) pair.
        /// Entries still here after processRecords are inactivated in COMPLETE mode.
        /// </summary>
        private Dictionary<Tuple<string, string>, int> productSellUnitKeys = new Dictionary<Tuple<string, string>, int>();
        /// <summary>
        /// Sell unit pairs already written in this run, whether newly created or moved out of
        /// productSellUnitKeys. Used to skip repeats.
        /// </summary>
        private Dictionary<Tuple<string, string>, int> productSellUnitKeysUpdated = new Dictionary<Tuple<string, string>, int>();

        /// <summary>
        /// Holds the sell units from the data set database.
        /// </summary>
        private Dictionary<int, ESDRecordSellUnit> productSellUnits = new Dictionary<int, ESDRecordSellUnit>();

        /// <summary>
        /// Label inserted into the formatted log and error messages.
        /// </summary>
        public const string IMPORT_LABEL = "Product";

        /// <summary>
        /// Label for sell units, used in error messages about mapped records.
        /// </summary>
        public const string IMPORT_RECORD_MAPPING_SELL_UNIT_LABEL = "Sell Unit";

        /// <summary>
        /// Rows with an empty keyProductID are left out, so they never enter productKeys and are
        /// never inactivated by this class.
        /// </summary>
        private const string selectProductSQL = "SELECT dataSetProductID, keyProductID FROM product WHERE keyProductID!=''";
        /// <summary>
        /// STRFTIME('%s','now') gives whole seconds since the Unix epoch. Multiplying by 1000
        /// stores milliseconds that always end in 000. New rows start active and flagged as
        /// updated.
        /// </summary>
        private const string createProductSQL = "INSERT INTO product (keyProductID, createdDateTime, lastModifiedDateTime, isActive, isUpdated) VALUES (?,STRFTIME('%s', 'now') * 1000, STRFTIME('%s', 'now') * 1000, 'Y','Y')";
        /// <summary>
        /// {0} is replaced once, in prepareDatabaseStatements, by the optional column list. The
        /// dataSetProductID placeholder therefore always comes last.
        /// </summary>
        private const string updateProductSQL = "UPDATE product SET lastModifiedDateTime=STRFTIME('%s', 'now') * 1000, isActive='Y', isUpdated='Y' {0} WHERE dataSetProductID = ?";
        /// <summary>
        /// Returns the rowid of the latest insert on this connection. Run right after an INSERT, it
        /// gives the new row's key.
        /// </summary>
        private const string selectNewRecordSQL = "SELECT last_insert_rowid()";
        /// <summary>
        /// Inactivated rows are also left with isUpdated 'N'.
        /// </summary>
        private const string inactivateProductString = "UPDATE product SET IsActive='N', isUpdated='N' WHERE dataSetProductID = ?";
        /// <summary>
        /// Has no WHERE clause, so it clears the flag on every product row. Rows written later in
        /// the run set it back to 'Y'.
        /// </summary>
        private const string unUpdateProductSQL = "UPDATE product SET isUpdated='N'";
        private const string unUpdateSellUnitsSQL = "UPDATE product_sell_unit SET isUpdated='N'";
        /// <summary>
        /// Sell units with an empty sell unit key or product key are skipped, so they are never
        /// cached or inactivated.
        /// </summary>
        private const string selectProductSellUnitSQL = "SELECT dataSetProductSellUnitID, keySellUnitID, keyProductID, sellUnitLabel, isBaseUnit, baseQuantity, parentQuantity, isPricedOffBaseUnit, keySellUnitParentID FROM product_sell_unit WHERE keySellUnitID!='' AND keyProductID!=''";
        private const string createProductSellUnitSQL = "INSERT INTO product_sell_unit (keySellUnitID, keyProductID, createdDateTime, lastModifiedDateTime, isActive, isUpdated) VALUES (?, ?, STRFTIME('%s', 'now') * 1000, STRFTIME('%s', 'now') * 1000, 'Y', 'Y')";
        /// <summary>
        /// Nine placeholders. The eight column values come first and dataSetProductSellUnitID is
        /// ninth, matching the binding order in processRecords.
        /// </summary>
        private const string updateProductSellUnitSQL = "UPDATE product_sell_unit SET keySellUnitID=?, keyProductID=?, sellUnitLabel=?, isBaseUnit=?, baseQuantity=?, parentQuantity=?, isPricedOffBaseUnit=?, keySellUnitParentID=?, lastModifiedDateTime = STRFTIME('%s', 'now') * 1000, isActive='Y', isUpdated='Y' WHERE dataSetProductSellUnitID=?";
        private const string sqlInactivateProductSellUnitSQL = "UPDATE product_sell_unit SET IsActive='N', isUpdated='N' WHERE dataSetProductSellUnitID = ?";

        /// <summary>
        /// Construct.
        /// </summary>
        /// <param name="connectorESDDataSetID">The ID of the data set to be imported with.</param>
        /// <param name="dataSetDatabasePath">The path to the database file that contains the data set for the ec-connector.</param>
        /// <param name="esdProduct">The ecommerce standards document containing the product data to import.</param>
        /// <param name="dataTransferMode">The transfer mode required for the data, either PARTIAL or COMPLETE.</param>
        public ESDocumentDataSetImportProduct(int connectorESDDataSetID, string dataSetDatabasePath, ESDocumentProduct esdProduct, string dataTransferMode)
        {
            // connectorESDDataSetID and dataSetDatabasePath are not declared in this class, so
            // they are inherited from ESDocumentDataSetImport. Nothing is opened here; all
            // database work waits for runImport.
            this.connectorESDDataSetID = connectorESDDataSetID;
            this.dataSetDatabasePath = dataSetDatabasePath;
            this.esdProduct = esdProduct;
            this.dataTransferMode = dataTransferMode;
        }

        /// <summary>
        /// Performs the import of product data.
        /// </summary>
        /// <returns>The import result indicating if the import was successful.</returns>
        public WebResultHTTPResponse runImport()
        {
            // Starts as an error result. Only the success path below replaces the status, so any
            // exception leaves the caller an error.
            WebResultHTTPResponse result = new WebResultHTTPResponse(WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING, "Unable to save the product data to the data set.");

            // The outer try catches failures outside the inner one, such as opening the database
            // file or starting the transaction.
            try
            {
                MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, String.Format(CONNECTOR_LOG_MESSAGE_ATTEMPT_IMPORT_DATA, IMPORT_LABEL), "DataSet ID: " + this.connectorESDDataSetID + " DataSet File Path: " + this.dataSetDatabasePath, MessageLogEvent.DEBUG);

                // The file path goes straight into the connection string with no other options.
                SQLiteConnection databaseConnection = new SQLiteConnection("Data Source=" + this.dataSetDatabasePath);

                databaseConnection.Open();

                // Every prepared command is bound to this transaction, so all inserts, updates and
                // inactivations either commit together or roll back together.
                SQLiteTransaction databaseTransaction = databaseConnection.BeginTransaction();

                try
                {
                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_PROCESS_CONFIGS, "DataSet ID: " + this.connectorESDDataSetID + " DataSet File Path: " + this.dataSetDatabasePath, MessageLogEvent.DEBUG);

                    /*
                     * Process general configuration values of the ecommerce standards document to
                     * prepare the products for processing.
                     */
                    processConfigs(databaseConnection, databaseTransaction);

                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_PRE_PROCESS, "DataSet ID: " + this.connectorESDDataSetID + " DataSet File Path: " + this.dataSetDatabasePath, MessageLogEvent.DEBUG);

                    /*
                     * Prepare product data within the data set for import.
                     */
                    preRecordProcessing();

                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_PROCESS, "DataSet ID: " + this.connectorESDDataSetID + " DataSet File Path: " + this.dataSetDatabasePath, MessageLogEvent.DEBUG);

                    /*
                     * Process all product records within the data set ready for export to the e-commerce software.
                     */
                    processRecords();

                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_POST_PROCESS, "DataSet ID: " + this.connectorESDDataSetID + " DataSet File Path: " + this.dataSetDatabasePath, MessageLogEvent.DEBUG);

                    /*
                     * Perform any final actions on the data set to complete the product data processing
                     * ready for export to the e-commerce software.
                     */
                    postRecordProcessing();

                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_COMMIT_CHANGES, "DataSet ID: " + this.connectorESDDataSetID + " DataSet File Path: " + this.dataSetDatabasePath, MessageLogEvent.DEBUG);

                    // Commit happens only after all four steps return without throwing.
                    databaseTransaction.Commit();

                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, String.Format(CONNECTOR_LOG_MESSAGE_IMPORT_SUCCESS, IMPORT_LABEL), "DataSet ID: " + this.connectorESDDataSetID + " DataSet File Path: " + this.dataSetDatabasePath, MessageLogEvent.INFO);

                    result.resultStatus = WebResultConstants.RESULT_SUCCESS;
                    result.message = CONNECTOR_LOG_MESSAGE_DATA_PROCESSED;
                }
                catch (Exception e)
                {
                    // The returned message carries the exception text, data set ID and path so the
                    // caller can see why the import failed.
                    result.message = String.Format(CONNECTOR_LOG_MESSAGE_ERROR_IMPORT, IMPORT_LABEL) + " Error: " + e.Message + " DataSet ID: " + this.connectorESDDataSetID + " DataSet File Path: " + this.dataSetDatabasePath;

                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, String.Format(CONNECTOR_LOG_MESSAGE_ERROR_IMPORT, IMPORT_LABEL), "Error: " + e.Message + " DataSet ID: " + this.connectorESDDataSetID + " DataSet File Path: " + this.dataSetDatabasePath, MessageLogEvent.ERROR);

                    // Undoes every change made in this run, including the cleared isUpdated flags,
                    // so the data set stays as it was before the call.
                    databaseTransaction.Rollback();
                }
                finally
                {
                    // Runs on both success and failure, after the commit or rollback above.
                    databaseConnection.Close();//Close the connection regardless.
                }
            }
            catch (Exception e)
            {
                // Reached when the connection cannot be opened or the transaction cannot begin. It
                // is also reached if the inner catch or finally itself throws. No transaction was
                // committed here.
                result.message = String.Format(CONNECTOR_LOG_MESSAGE_ERROR_CONNECTION, IMPORT_LABEL) + " Error: " + e.Message + " DataSet ID: " + this.connectorESDDataSetID + " DataSet File Path: " + this.dataSetDatabasePath;

                MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, String.Format(CONNECTOR_LOG_MESSAGE_ERROR_CONNECTION, IMPORT_LABEL), "Error: " + e.Message + " DataSet ID: " + this.connectorESDDataSetID + " DataSet File Path: " + this.dataSetDatabasePath, MessageLogEvent.ERROR);
            }

            return result;
        }

        /// <summary>
        /// Perform the configuration processing.
        /// </summary>
        /// <param name="databaseConnection">The database connection.</param>
        /// <param name="databaseTransaction">The database transaction.</param>
        private void processConfigs(SQLiteConnection databaseConnection, SQLiteTransaction databaseTransaction)
        {
            //Get any data set field data included in the document.
            if(this.esdProduct.configs != null && this.esdProduct.configs.ContainsKey(ESD_CONFIG_DATA_FIELDS))
            {
                // When this config value is absent or null the commands are created with no
                // fields below. Every later step uses them.
                string dataSetFields = this.esdProduct.configs[ESD_CONFIG_DATA_FIELDS];

                // A present key with a null value falls through to the empty-field call below.
                if (dataSetFields != null)
                {
                    // Split(',') does not trim, so an entry such as " name" will not match a field
                    // name and is dropped. For example, "name,barcode" yields two names.
                    prepareDatabaseStatements(databaseConnection, databaseTransaction, dataSetFields.Split(','));//Split the fields by comma and loop them.
                    return;
                }
            }
            // With no field names, the update command only sets the timestamps and flags. Products
            // are still created, flagged and kept active.
            prepareDatabaseStatements(databaseConnection, databaseTransaction, new string[0]);
        }

        /// <summary>
        /// Prepares the import statements based on the data set fields for the data being processed.
        /// </summary>
        /// <param name="databaseConnection">The database connection.</param>
        /// <param name="databaseTransaction">The database transaction.</param>
        /// <param name="dataFieldNames">The data set field names.</param>
        private void prepareDatabaseStatements(SQLiteConnection databaseConnection, SQLiteTransaction databaseTransaction, string[] dataFieldNames)
        {
            // Collects ",column = ?" fragments that are inserted into updateProductSQL. Starting
            // each fragment with a comma joins it after isUpdated='Y'.
            string updateColumns = "";

            //Get the data set record fields that need to be divulged for the ecommerce standards document.
            for (int i = 0; i < ESDocumentDataSetRecordField.PRODUCT_FIELDS.Length; i++)
            {
                for (int j = 0; j < dataFieldNames.Length; j++)
                {
                    // The match is exact and case-sensitive.
                    if (ESDocumentDataSetRecordField.PRODUCT_FIELDS[i].fieldName == dataFieldNames[j])
                    {
                        // For example, if name and barcode match in that order, updateColumns
                        // becomes ",name = ?,barcode = ?". The update then has three placeholders,
                        // the last being dataSetProductID.
                        updateColumns += "," + ESDocumentDataSetRecordField.PRODUCT_FIELDS[i].fieldName + " = ?";

                        updateRecordFields.Add(ESDocumentDataSetRecordField.PRODUCT_FIELDS[i]);

                        // Stops at the first match, so a name repeated in the config still adds
                        // its column only once.
                        break;
                    }
                }
            }

            try
            {
                // The formatted SQL is fixed for the rest of the import. Every product record
                // binds the same number of values.
                sqlUpdateProductCommand = new SQLiteCommand(String.Format(updateProductSQL, updateColumns), databaseConnection, databaseTransaction);

                sqlUpdateProductCommand.Prepare();


                // Insert for new products. Its one placeholder takes keyProductID.
                sqlCreateProductCommand = new SQLiteCommand(createProductSQL, databaseConnection, databaseTransaction);

                sqlCreateProductCommand.Prepare();


                sqlInactivateProductCommand = new SQLiteCommand(inactivateProductString, databaseConnection, databaseTransaction);

                sqlInactivateProductCommand.Prepare();


                // Product key lookup used by preRecordProcessing.
                sqlSelectProductCommand = new SQLiteCommand(selectProductSQL, databaseConnection, databaseTransaction);

                sqlSelectProductCommand.Prepare();


                // Run right after a product insert to read the new dataSetProductID.
                sqlSelectNewProductCommand = new SQLiteCommand(selectNewRecordSQL, databaseConnection, databaseTransaction);

                sqlSelectNewProductCommand.Prepare();


                sqlUnUpdateProductCommand = new SQLiteCommand(unUpdateProductSQL, databaseConnection, databaseTransaction);

                sqlUnUpdateProductCommand.Prepare();


                // Sell unit lookup used by preRecordProcessing.
                sqlSelectProductSellUnitCommand = new SQLiteCommand(selectProductSellUnitSQL, databaseConnection, databaseTransaction);

                sqlUnUpdateProductCommand.Prepare();


                // Run right after a sell unit insert to read the new dataSetProductSellUnitID.
                sqlSelectNewRecordCommand = new SQLiteCommand(selectNewRecordSQL, databaseConnection, databaseTransaction);

                sqlSelectNewRecordCommand.Prepare();


                sqlCreateProductSellUnitCommand = new SQLiteCommand(createProductSellUnitSQL, databaseConnection, databaseTransaction);

                sqlCreateProductSellUnitCommand.Prepare();


                sqlUpdateProductSellUnitCommand = new SQLiteCommand(updateProductSellUnitSQL, databaseConnection, databaseTransaction);

                sqlUpdateProductSellUnitCommand.Prepare();


                sqlInactivateProductSellUnitCommand = new SQLiteCommand(sqlInactivateProductSellUnitSQL, databaseConnection, databaseTransaction);

                sqlInactivateProductSellUnitCommand.Prepare();


                // Clears isUpdated on every sell unit row before records are processed.
                sqlUnUpdateProductSellUnitCommand = new SQLiteCommand(unUpdateSellUnitsSQL, databaseConnection, databaseTransaction);

                sqlUnUpdateProductSellUnitCommand.Prepare();
            }
            catch (Exception e)
            {
                // Wraps any preparation failure with a sell unit message, whichever command
                // failed. runImport then rolls back.
                throw new Exception("Unable to prepare sell unit import into data set database. Error: " + e.Message, e);
            }
        }

        /// <summary>
        /// Performs connector related pre data processing.
        /// </summary>
        private void preRecordProcessing()
        {
            /*
             * Load up the product data in the target database to be prepared for any data updates.
             */
            SQLiteDataReader sqlreader = sqlSelectProductCommand.ExecuteReader();

            // Rows whose ID or key is null are skipped and stay out of the cache.
            while (sqlreader.Read())
            {
                if (!sqlreader.IsDBNull(0) && !sqlreader.IsDBNull(1))
                {
                    // Keys are upper-cased so that later lookups ignore letter case. If two rows
                    // differ only in case, the later row's ID overwrites the earlier one.
                    productKeys[sqlreader.GetString(1).ToUpper()] = sqlreader.GetInt32(0);
                }
            }

            // Closed before the next reader is opened on the same connection.
            sqlreader.Close();

            /*
             * Load up the sell unit data and preload some data required for updating of the data in the target database.
             */
            sqlreader = sqlSelectProductSellUnitCommand.ExecuteReader();

            try
            {
                while (sqlreader.Read())
                {
                    // Only the ID and the two key columns are null-checked. The label, flag and
                    // quantity columns are read without a check in the block below.
                    if (!sqlreader.IsDBNull(0) && !sqlreader.IsDBNull(1) && !sqlreader.IsDBNull(2))
                    {
                        /*
                         * All database primary key values need to be cached to avoid XREFing for them later.
                         */
                        Tuple<string, string> recordKey = new Tuple<string, string>(sqlreader.GetString(keySellUnitIDColumnIndex).ToUpper(), sqlreader.GetString(keyProductIDColumnIndex).ToUpper());

                        // The cached ID lets processRecords update an existing row without another
                        // query.
                        productSellUnitKeys[recordKey] = sqlreader.GetInt32(dataSetProductSellUnitIDColumnIndex);

                        /*
                         * Holds a reference to the sell units that have the mappings for them.
                         */
                        productSellUnits[sqlreader.GetInt32(dataSetProductSellUnitIDColumnIndex)] = new ESDRecordSellUnit()
                        {
                            keySellUnitID = sqlreader.GetString(keySellUnitIDColumnIndex),
                            sellUnitLabel = sqlreader.GetString(sellUnitLabelColumnIndex),
                            isBaseUnit = sqlreader.GetString(isBaseUnitColumnIndex),
                            baseQuantity = sqlreader.GetDecimal(baseQuantityColumnIndex),
                            parentQuantity = sqlreader.GetDecimal(parentQuantityColumnIndex),
                            isPricedOffBaseUnit = sqlreader.GetString(isPricedOffBaseUnitColumnIndex),
                            keySellUnitParentID = sqlreader.GetString(keySellUnitParentIDColumnIndex)
                        };
                    }
                }
            }
            catch (Exception dbe)
            {
                // The reader is closed before the error is passed on, and runImport then rolls
                // back the transaction.
                sqlreader.Close();

                throw dbe;
            }

            sqlreader.Close();

            //Unset all the update markers. They will be set during updates or inactivations.
            sqlUnUpdateProductCommand.ExecuteNonQuery();

            //Unset all the update markers. They will be set during updates or inactivations.
            sqlUnUpdateProductSellUnitCommand.ExecuteNonQuery();
        }

        /// <summary>
        /// Perform the processing of the records for the import.
        /// </summary>
        private void processRecords()
        {
            // A document with no records writes nothing. In COMPLETE mode postRecordProcessing
            // then inactivates every cached product and sell unit.
            if (this.esdProduct != null && this.esdProduct.dataRecords != null)
            {
                int recordIndex = 0;

                foreach (ESDRecordProduct record in this.esdProduct.dataRecords)
                {
                    // The index is counted from 1 and includes skipped records. It identifies the
                    // record in error messages.
                    recordIndex++;

                    // Records with a null, empty or blank product key are skipped, along with
                    // their sell units.
                    if(String.IsNullOrWhiteSpace(record.keyProductID))
                    {
                        continue;
                    }

                    int recordID = 0;

                    // When the key is missing, TryGetValue leaves recordID at 0, and the check
                    // below takes that as a new product.
                    productKeys.TryGetValue(record.keyProductID.ToUpper(), out recordID);

                    /*
                     * Bypass any creation if the record has already been updated.
                     */
                    if (productUpdatedKeys.ContainsKey(record.keyProductID.ToUpper()))
                    {
                        continue;
                    }

                    /*
                     * If the record does not exist then create it.
                     */
                    if (recordID == 0)
                    {
                        // The parameter name is only a label. The value fills the single "?" in
                        // createProductSQL.
                        sqlCreateProductCommand.Parameters.AddWithValue("@param1", record.keyProductID);

                        // Exactly one inserted row is required. Any other count aborts the whole
                        // import.
                        if (sqlCreateProductCommand.ExecuteNonQuery() == 1)
                        {
                            // Cleared so that the next insert starts with an empty parameter list.
                            // The same applies to every Clear call after a command runs.
                            sqlCreateProductCommand.Parameters.Clear();

                            // Must run right after the insert, before any other insert on this
                            // connection, or it would return another row's ID.
                            recordID = Convert.ToInt32(sqlSelectNewProductCommand.ExecuteScalar());

                            // The new key is cached like an existing one and is moved to
                            // productUpdatedKeys once the update below succeeds.
                            productKeys.Add(record.keyProductID.ToUpper(), recordID);
                        }
                        else
                        {
                            throw new Exception(String.Format(CONNECTOR_LOG_MESSAGE_ERROR_IMPORT, IMPORT_LABEL, recordIndex));
                        }
                    }

                    // Parameters are added in updateRecordFields order, which is the placeholder
                    // order built in prepareDatabaseStatements.
                    int paramCounter = 1;

                    foreach (ESDocumentDataSetRecordField updateField in this.updateRecordFields)
                    {
                        try
                        {
                            switch (updateField.fieldName)
                            {
                                case "keyProductID":
                                    // Each text field falls back to the field's default value when
                                    // the record's value is null, so every placeholder always
                                    // receives a value.
                                    sqlUpdateProductCommand.Parameters.AddWithValue("@param" + paramCounter, record.keyProductID != null ? (object)record.keyProductID : updateField.defaultValue);
                                    break;

                                case "productCode":
                                    sqlUpdateProductCommand.Parameters.AddWithValue("@param" + paramCounter, record.productCode != null ? (object)record.productCode : updateField.defaultValue);
                                    break;

                                case "productSearchCode":
                                    sqlUpdateProductCommand.Parameters.AddWithValue("@param" + paramCounter, record.productSearchCode != null ? (object)record.productSearchCode : updateField.defaultValue);
                                    break;

                                case "name":
                                    sqlUpdateProductCommand.Parameters.AddWithValue("@param" + paramCounter, record.name != null ? (object)record.name : updateField.defaultValue);
                                    break;

                                case "description1":
                                    sqlUpdateProductCommand.Parameters.AddWithValue("@param" + paramCounter, record.description1 != null ? (object)record.description1 : updateField.defaultValue);
                                    break;

                                case "description2":
                                    sqlUpdateProductCommand.Parameters.AddWithValue("@param" + paramCounter, record.description2 != null ? (object)record.description2 : updateField.defaultValue);
                                    break;

                                case "description3":
                                    sqlUpdateProductCommand.Parameters.AddWithValue("@param" + paramCounter, record.description3 != null ? (object)record.description3 : updateField.defaultValue);
                                    break;

                                case "description4":
                                    sqlUpdateProductCommand.Parameters.AddWithValue("@param" + paramCounter, record.description4 != null ? (object)record.description4 : updateField.defaultValue);
                                    break;

                                case "metaTitle":
                                    sqlUpdateProductCommand.Parameters.AddWithValue("@param" + paramCounter, record.metaTitle != null ? (object)record.metaTitle : updateField.defaultValue);
                                    break;

                                case "metaDescription":
                                    sqlUpdateProductCommand.Parameters.AddWithValue("@param" + paramCounter, record.metaDescription != null ? (object)record.metaDescription : updateField.defaultValue);
                                    break;

                                case "metaKeywords":
                                    sqlUpdateProductCommand.Parameters.AddWithValue("@param" + paramCounter, record.metaKeywords != null ? (object)record.metaKeywords : updateField.defaultValue);
                                    break;

                                case "barcode":
                                    sqlUpdateProductCommand.Parameters.AddWithValue("@param" + paramCounter, record.barcode != null ? (object)record.barcode : updateField.defaultValue);
                                    break;

                                case "barcodeInner":
                                    sqlUpdateProductCommand.Parameters.AddWithValue("@param" + paramCounter, record.barcodeInner != null ? (object)record.barcodeInner : updateField.defaultValue);
                                    break;

                                case "brand":
                                    sqlUpdateProductCommand.Parameters.AddWithValue("@param" + paramCounter, record.brand != null ? (object)record.brand : updateField.defaultValue);
                                    break;

                                case "productClass":
                                    sqlUpdateProductCommand.Parameters.AddWithValue("@param" + paramCounter, record.productClass != null ? (object)record.productClass : updateField.defaultValue);
                                    break;

                                case "stockQuantity":
                                    // Numeric and date fields are bound as they are, with no
                                    // default fallback.
                                    sqlUpdateProductCommand.Parameters.AddWithValue("@param" + paramCounter, record.stockQuantity);
                                    break;

                                case "stockLowQuantity":
                                    sqlUpdateProductCommand.Parameters.AddWithValue("@param" + paramCounter, record.stockLowQuantity);
                                    break;

                                case "stockNoneQuantity":
                                    sqlUpdateProductCommand.Parameters.AddWithValue("@param" + paramCounter, record.stockNoneQuantity);
                                    break;

                                case "stockAvailableSinceDate":
                                    sqlUpdateProductCommand.Parameters.AddWithValue("@param" + paramCounter, record.stockAvailableSinceDate);
                                    break;

                                case "unit":
                                    sqlUpdateProductCommand.Parameters.AddWithValue("@param" + paramCounter, record.unit != null ? (object)record.unit : updateField.defaultValue);
                                    break;

                                case "keySellUnitID":
                                    sqlUpdateProductCommand.Parameters.AddWithValue("@param" + paramCounter, record.keySellUnitID != null ? (object)record.keySellUnitID : updateField.defaultValue);
                                    break;

                                case "packUnit":
                                    sqlUpdateProductCommand.Parameters.AddWithValue("@param" + paramCounter, record.packUnit != null ? (object)record.packUnit : updateField.defaultValue);
                                    break;

                                case "packQuantity":
                                    sqlUpdateProductCommand.Parameters.AddWithValue("@param" + paramCounter, record.packQuantity);
                                    break;

                                case "supplier":
                                    sqlUpdateProductCommand.Parameters.AddWithValue("@param" + paramCounter, record.supplier != null ? (object)record.supplier : updateField.defaultValue);
                                    break;

                                case "keyTaxcodeID":
                                    sqlUpdateProductCommand.Parameters.AddWithValue("@param" + paramCounter, record.keyTaxcodeID != null ? (object)record.keyTaxcodeID : updateField.defaultValue);
                                    break;

                                case "isPriceTaxInclusive":
                                    sqlUpdateProductCommand.Parameters.AddWithValue("@param" + paramCounter, record.isPriceTaxInclusive != null ? (object)record.isPriceTaxInclusive : updateField.defaultValue);
                                    break;

                                case "averageCost":
                                    sqlUpdateProductCommand.Parameters.AddWithValue("@param" + paramCounter, record.averageCost);
                                    break;

                                case "width":
                                    sqlUpdateProductCommand.Parameters.AddWithValue("@param" + paramCounter, record.width);
                                    break;

                                case "height":
                                    sqlUpdateProductCommand.Parameters.AddWithValue("@param" + paramCounter, record.height);
                                    break;

                                case "depth":
                                    sqlUpdateProductCommand.Parameters.AddWithValue("@param" + paramCounter, record.depth);
                                    break;

                                case "weight":
                                    sqlUpdateProductCommand.Parameters.AddWithValue("@param" + paramCounter, record.weight);
                                    break;

                                case "widthUnitMeasureCode":
                                    sqlUpdateProductCommand.Parameters.AddWithValue("@param" + paramCounter, record.widthUnitMeasureCode != null ? (object)record.widthUnitMeasureCode : updateField.defaultValue);
                                    break;

                                case "heightUnitMeasureCode":
                                    sqlUpdateProductCommand.Parameters.AddWithValue("@param" + paramCounter, record.heightUnitMeasureCode != null ? (object)record.heightUnitMeasureCode : updateField.defaultValue);
                                    break;

                                case "depthUnitMeasureCode":
                                    sqlUpdateProductCommand.Parameters.AddWithValue("@param" + paramCounter, record.depthUnitMeasureCode != null ? (object)record.depthUnitMeasureCode : updateField.defaultValue);
                                    break;

                                case "weightUnitMeasureCode":
                                    sqlUpdateProductCommand.Parameters.AddWithValue("@param" + paramCounter, record.weightUnitMeasureCode != null ? (object)record.weightUnitMeasureCode : updateField.defaultValue);
                                    break;

                                case "UNSPSC":
                                    sqlUpdateProductCommand.Parameters.AddWithValue("@param" + paramCounter, record.UNSPSC != null ? (object)record.UNSPSC : updateField.defaultValue);
                                    break;

                                case "isKitted":
                                    sqlUpdateProductCommand.Parameters.AddWithValue("@param" + paramCounter, record.isKitted != null ? (object)record.isKitted : updateField.defaultValue);
                                    break;

                                case "deliveryTimeInStock":
                                    sqlUpdateProductCommand.Parameters.AddWithValue("@param" + paramCounter, record.deliveryTimeInStock != null ? (object)record.deliveryTimeInStock : updateField.defaultValue);
                                    break;

                                case "deliveryTimeNoStock":
                                    sqlUpdateProductCommand.Parameters.AddWithValue("@param" + paramCounter, record.deliveryTimeNoStock != null ? (object)record.deliveryTimeNoStock : updateField.defaultValue);
                                    break;

                                case "kitProductsSetPrice":
                                    sqlUpdateProductCommand.Parameters.AddWithValue("@param" + paramCounter, record.kitProductsSetPrice != null ? (object)record.kitProductsSetPrice : updateField.defaultValue);
                                    break;

                                case "warehouse":
                                    sqlUpdateProductCommand.Parameters.AddWithValue("@param" + paramCounter, record.warehouse != null ? (object)record.warehouse : updateField.defaultValue);
                                    break;

                                case "ordering":
                                    sqlUpdateProductCommand.Parameters.AddWithValue("@param" + paramCounter, record.ordering);
                                    break;

                                default:
                                    // Reached when a configured field from PRODUCT_FIELDS has no
                                    // case here. It is rethrown below with the record index and
                                    // field name, and the import fails.
                                    throw new Exception("Unsupported product field.");
                            }

                            // Advanced only after a value was added, so the parameter numbering
                            // stays contiguous.
                            paramCounter++;
                        }
                        catch (Exception ufe)
                        {
                            throw new Exception(String.Format(CONNECTOR_LOG_MESSAGE_ERROR_UPDATE_UNKNOWN_RECORD_FIELD, IMPORT_LABEL, ufe.Message, recordIndex, updateField.fieldName));
                        }
                    }

                    // Bound last to fill the trailing WHERE placeholder. For example, with two
                    // configured fields this becomes @param3 for the third "?".
                    sqlUpdateProductCommand.Parameters.AddWithValue("@param" + paramCounter, recordID);

                    // If no row matches recordID, the import is aborted rather than silently
                    // skipping the product.
                    if (sqlUpdateProductCommand.ExecuteNonQuery() > 0)
                    {
                        sqlUpdateProductCommand.Parameters.Clear();

                        // Moving the key from productKeys to productUpdatedKeys keeps
                        // postRecordProcessing from inactivating this product and makes later
                        // duplicate records skip it.
                        productKeys.Remove(record.keyProductID.ToUpper());

                        productUpdatedKeys.Add(record.keyProductID.ToUpper(), recordID);
                    }
                    else
                    {
                        throw new Exception(String.Format(CONNECTOR_LOG_MESSAGE_ERROR_UPDATE_UNKNOWN_RECORD_FIELD, IMPORT_LABEL, recordIndex, recordID));
                    }

                    // Sell units are handled only after their product row has been created or
                    // updated.
                    if (record.sellUnits != null)
                    {
                        for (int i = 0; i < record.sellUnits.Length; i++)
                        {
                            ESDRecordSellUnit sellUnit = record.sellUnits[i];

                            // Uses the same upper-cased pair form as the cache built in
                            // preRecordProcessing.
                            Tuple<string, string> recordKey = new Tuple<string, string>(sellUnit.keySellUnitID.ToUpper(), record.keyProductID.ToUpper());

                            int sellUnitRecordID = 0;

                            /*
                             * Bypass any creation if the record has already been updated.
                             */
                            if (productSellUnitKeysUpdated.ContainsKey(recordKey))
                            {
                                continue;
                            }

                            /*
                             * If the record does not exist then create it.
                             */
                            if (!productSellUnitKeys.TryGetValue(recordKey, out sellUnitRecordID))
                            {
                                sqlCreateProductSellUnitCommand.Parameters.AddWithValue("@param1", sellUnit.keySellUnitID != null ? (object)sellUnit.keySellUnitID : "");
                                sqlCreateProductSellUnitCommand.Parameters.AddWithValue("@param2", record.keyProductID != null ? (object)record.keyProductID : "");

                                if (sqlCreateProductSellUnitCommand.ExecuteNonQuery() == 1)
                                {
                                    sqlCreateProductSellUnitCommand.Parameters.Clear();

                                    // Must directly follow the sell unit insert so that
                                    // last_insert_rowid returns this new row.
                                    sellUnitRecordID = Convert.ToInt32(sqlSelectNewRecordCommand.ExecuteScalar());

                                    // New rows go only into the updated map, never into
                                    // productSellUnitKeys, so they cannot be inactivated in this
                                    // run.
                                    productSellUnitKeysUpdated[recordKey] = sellUnitRecordID;
                                }
                                else
                                {
                                    throw new Exception(String.Format(CONNECTOR_LOG_MESSAGE_ERROR_ASSIGN_MAPPED_RECORD, IMPORT_RECORD_MAPPING_SELL_UNIT_LABEL, IMPORT_LABEL, recordIndex, recordID));
                                }
                            }
                            else
                            {
                                // Moving the existing pair out of productSellUnitKeys keeps it
                                // from inactivation in postRecordProcessing.
                                productSellUnitKeys.Remove(recordKey);

                                productSellUnitKeysUpdated[recordKey] = sellUnitRecordID;
                            }

                            // New and existing rows both get a full update. Null text becomes ""
                            // and null flags become "N". The nine values are bound in placeholder
                            // order, with the row ID last.
                            sqlUpdateProductSellUnitCommand.Parameters.AddWithValue("@param1", sellUnit.keySellUnitID != null ? (object)sellUnit.keySellUnitID : "");
                            sqlUpdateProductSellUnitCommand.Parameters.AddWithValue("@param2", record.keyProductID != null ? (object)record.keyProductID : "");
                            sqlUpdateProductSellUnitCommand.Parameters.AddWithValue("@param3", sellUnit.sellUnitLabel != null ? (object)sellUnit.sellUnitLabel : "");
                            sqlUpdateProductSellUnitCommand.Parameters.AddWithValue("@param4", sellUnit.isBaseUnit != null ? (object)sellUnit.isBaseUnit : "N");
                            sqlUpdateProductSellUnitCommand.Parameters.AddWithValue("@param5", sellUnit.baseQuantity);
                            sqlUpdateProductSellUnitCommand.Parameters.AddWithValue("@param6", sellUnit.parentQuantity);
                            sqlUpdateProductSellUnitCommand.Parameters.AddWithValue("@param7", sellUnit.isPricedOffBaseUnit != null ? (object)sellUnit.isPricedOffBaseUnit : "N");
                            sqlUpdateProductSellUnitCommand.Parameters.AddWithValue("@param8", sellUnit.keySellUnitParentID != null ? (object)sellUnit.keySellUnitParentID : "");
                            sqlUpdateProductSellUnitCommand.Parameters.AddWithValue("@param9", sellUnitRecordID);

                            // Exactly one updated row is required, or the import is aborted.
                            if (sqlUpdateProductSellUnitCommand.ExecuteNonQuery() == 1)
                            {
                                sqlUpdateProductSellUnitCommand.Parameters.Clear();
                            }
                            else
                            {
                                throw new Exception(String.Format(CONNECTOR_LOG_MESSAGE_ERROR_ASSIGN_MAPPED_RECORD, IMPORT_RECORD_MAPPING_SELL_UNIT_LABEL, IMPORT_LABEL, recordIndex, recordID));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Perform post processing of the records.
        /// </summary>
        private void postRecordProcessing()
        {
            // Only the exact string "COMPLETE" inactivates rows. Any other transfer mode leaves
            // unseen rows active, though their isUpdated flag stays 'N'.
            if (this.dataTransferMode == "COMPLETE")
            {
                try
                {
                    /*
                     * Now that the records are prepared inactivate those records in the target database that have not been updated,
                     * we want to remove the ones that are not required.
                     */
                    foreach (int recordID in productKeys.Values)
                    {
                        sqlInactivateProductCommand.Parameters.AddWithValue("@param1", recordID);
                        sqlInactivateProductCommand.ExecuteNonQuery();
                        // Cleared after each execution so that the one parameter is replaced for
                        // the next ID.
                        sqlInactivateProductCommand.Parameters.Clear();
                    }
                }
                catch (Exception dbe)
                {
                    // Any failure is wrapped and rethrown, and runImport then rolls back the whole
                    // import.
                    throw new Exception(String.Format(CONNECTOR_LOG_MESSAGE_ERROR_DEACTIVATE_RECORDS, IMPORT_LABEL, dbe.Message), dbe);
                }

                try
                {
                    /*
                     * Now that the sell units are prepared inactivate those records in the target database that have not been updated,
                     * we want to remove the ones that are not required.
                     */
                    foreach (int recordID in productSellUnitKeys.Values)
                    {
                        sqlInactivateProductSellUnitCommand.Parameters.AddWithValue("@param1", recordID);
                        sqlInactivateProductSellUnitCommand.ExecuteNonQuery();
                        sqlInactivateProductSellUnitCommand.Parameters.Clear();
                    }
                }
                catch (Exception dbe)
                {
                    // Wrapped like the product case, so a failure here also rolls back the import.
                    throw new Exception(String.Format(CONNECTOR_LOG_MESSAGE_ERROR_DEACTIVATE_MAPPED_RECORDS, IMPORT_RECORD_MAPPING_SELL_UNIT_LABEL, IMPORT_LABEL, dbe.Message), dbe);
                }
            }
        }
    }
}
