using System;
using System.Collections.Generic;
using System.Data.SQLite;

using EcommerceStandardsDocuments;

namespace ConnectorLibrary
{
    /// <summary>
    /// Imports one category document into the data set: its category trees (category_tree), its
    /// categories (category) and the products assigned to each category (product_category), inside
    /// a single transaction. Existing rows are matched by their keys regardless of letter case;
    /// unmatched keys get new rows. In COMPLETE mode, rows absent from the document are
    /// deactivated (category trees only when the document holds category trees).
    /// </summary>
    public class ESDocumentDataSetImportCategory : ESDocumentDataSetImport
    {
        private ESDocumentCategory esdCategory;

        public const string IMPORT_LABEL = "Category";
        public const string IMPORT_RECORD_CATEGORY_TREE_LABEL = "Category Tree";
        public const string IMPORT_RECORD_MAPPING_PRODUCT_LABEL = "Product Category";

        /// <summary>
        /// The key of the document config holding the names of the category tree fields the records hold data for.
        /// </summary>
        public const string ESD_CONFIG_DATA_FIELDS_CATEGORY_TREE = "dataFieldsCategoryTree";

        /// <summary>
        /// Only "COMPLETE" deactivates rows that are absent from the document.
        /// </summary>
        private string dataTransferMode = ESDConstants.DATA_TRANSFER_MODE_COMPLETE;

        /// <summary>
        /// The category fields the update statement sets, in the order of its placeholders. Only fields listed in the
        /// document's config and held by category records are set.
        /// </summary>
        private List<ESDocumentDataSetRecordField> updateCategoryRecordFields = new List<ESDocumentDataSetRecordField>();
        private List<ESDocumentDataSetRecordField> updateCategoryTreeRecordFields = new List<ESDocumentDataSetRecordField>();

        /// <summary>
        /// The CATEGORY_FIELDS and CATEGORY_TREE_FIELDS that category and category tree records hold.
        /// </summary>
        private static readonly string[] CATEGORY_RECORD_FIELD_NAMES = { "keyCategoryID", "keyCategoryParentID", "keyCategoryTreeID", "categoryCode", "name", "description1", "description2", "description3", "description4", "metaTitle", "metaDescription", "metaKeywords", "ordering" };
        private static readonly string[] CATEGORY_TREE_RECORD_FIELD_NAMES = { "keyCategoryTreeID", "categoryTreeCode", "name", "description", "ordering" };

        /// <summary>
        /// Upper-cased keys to row IDs of rows not yet seen in this document. Keys are moved to the updated
        /// dictionaries once written, so whatever is left after processing was absent from the document.
        /// </summary>
        private Dictionary<string, int> categoryTreeKeys = new Dictionary<string, int>();
        private Dictionary<string, int> categoryTreeUpdatedKeys = new Dictionary<string, int>();
        private Dictionary<string, int> categoryKeys = new Dictionary<string, int>();
        private Dictionary<string, int> categoryUpdatedKeys = new Dictionary<string, int>();
        /// <summary>
        /// (category key, product key), both upper-cased, to dataSetProductCategoryID.
        /// </summary>
        private Dictionary<Tuple<string, string>, int> productCategoryKeys = new Dictionary<Tuple<string, string>, int>();
        private Dictionary<Tuple<string, string>, int> productCategoryUpdatedKeys = new Dictionary<Tuple<string, string>, int>();

        private SQLiteCommand sqlSelectNewRecordCommand;
        private SQLiteCommand sqlSelectCategoryTreeCommand, sqlCreateCategoryTreeCommand, sqlUpdateCategoryTreeCommand, sqlInactivateCategoryTreeCommand, sqlUnUpdateCategoryTreeCommand;
        private SQLiteCommand sqlSelectCategoryCommand, sqlCreateCategoryCommand, sqlUpdateCategoryCommand, sqlInactivateCategoryCommand, sqlUnUpdateCategoryCommand;
        private SQLiteCommand sqlSelectProductCategoryCommand, sqlCreateProductCategoryCommand, sqlUpdateProductCategoryCommand, sqlInactivateProductCategoryCommand, sqlUnUpdateProductCategoryCommand;

        private const string selectNewRecordSQL = "SELECT last_insert_rowid()";

        private const string selectCategoryTreeSQL = "SELECT dataSetCategoryTreeID, keyCategoryTreeID FROM category_tree WHERE keyCategoryTreeID!=''";
        private const string createCategoryTreeSQL = "INSERT INTO category_tree (keyCategoryTreeID, createdDateTime, lastModifiedDateTime, isActive, isUpdated) VALUES (?,STRFTIME('%s', 'now') * 1000, STRFTIME('%s', 'now') * 1000, 'Y','Y')";
        /// <summary>
        /// {0} receives the generated ",field = ?" list. The row ID is always the final parameter.
        /// </summary>
        private const string updateCategoryTreeSQL = "UPDATE category_tree SET lastModifiedDateTime=STRFTIME('%s', 'now') * 1000, isActive='Y', isUpdated='Y' {0} WHERE dataSetCategoryTreeID = ?";
        private const string inactivateCategoryTreeSQL = "UPDATE category_tree SET IsActive='N', isUpdated='N' WHERE dataSetCategoryTreeID = ?";
        private const string unUpdateCategoryTreeSQL = "UPDATE category_tree SET isUpdated='N'";

        private const string selectCategorySQL = "SELECT dataSetCategoryID, keyCategoryID FROM category WHERE keyCategoryID!=''";
        private const string createCategorySQL = "INSERT INTO category (keyCategoryID, createdDateTime, lastModifiedDateTime, isActive, isUpdated) VALUES (?,STRFTIME('%s', 'now') * 1000, STRFTIME('%s', 'now') * 1000, 'Y','Y')";
        private const string updateCategorySQL = "UPDATE category SET lastModifiedDateTime=STRFTIME('%s', 'now') * 1000, isActive='Y', isUpdated='Y' {0} WHERE dataSetCategoryID = ?";
        private const string inactivateCategorySQL = "UPDATE category SET IsActive='N', isUpdated='N' WHERE dataSetCategoryID = ?";
        private const string unUpdateCategorySQL = "UPDATE category SET isUpdated='N'";

        private const string selectProductCategorySQL = "SELECT dataSetProductCategoryID, keyCategoryID, keyProductID FROM product_category WHERE keyCategoryID!='' AND keyProductID!=''";
        private const string createProductCategorySQL = "INSERT INTO product_category (keyCategoryID, keyProductID, createdDateTime, lastModifiedDateTime, isActive, isUpdated) VALUES (?, ?, STRFTIME('%s', 'now') * 1000, STRFTIME('%s', 'now') * 1000, 'Y', 'Y')";
        private const string updateProductCategorySQL = "UPDATE product_category SET lastModifiedDateTime=STRFTIME('%s', 'now') * 1000, isActive='Y', isUpdated='Y' WHERE dataSetProductCategoryID = ?";
        private const string inactivateProductCategorySQL = "UPDATE product_category SET IsActive='N', isUpdated='N' WHERE dataSetProductCategoryID = ?";
        private const string unUpdateProductCategorySQL = "UPDATE product_category SET isUpdated='N'";

        public ESDocumentDataSetImportCategory(int connectorESDDataSetID, string dataSetDatabasePath, ESDocumentCategory esdCategory, string dataTransferMode)
        {
            this.connectorESDDataSetID = connectorESDDataSetID;
            this.dataSetDatabasePath = dataSetDatabasePath;
            this.esdCategory = esdCategory;
            this.dataTransferMode = dataTransferMode;
        }

        /// <summary>
        /// Stores the category trees, categories and category products of the document in the data set database.
        /// </summary>
        public WebResultHTTPResponse runImport()
        {
            WebResultHTTPResponse returnResult = new WebResultHTTPResponse(WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING, "Unable to save the category data to the data set.");
            try
            {
                MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, string.Format(CONNECTOR_LOG_MESSAGE_ATTEMPT_IMPORT_DATA, IMPORT_LABEL), "DataSet ID: " + connectorESDDataSetID.ToString() + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.DEBUG);

                SQLiteConnection databaseConnection = new SQLiteConnection("Data Source=" + dataSetDatabasePath);
                databaseConnection.Open();
                SQLiteTransaction databaseTransaction = databaseConnection.BeginTransaction();
                try
                {
                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_PROCESS_CONFIGS, "DataSet ID: " + connectorESDDataSetID.ToString() + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.DEBUG);
                    processConfigs(databaseConnection, databaseTransaction);

                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_PRE_PROCESS, "DataSet ID: " + connectorESDDataSetID.ToString() + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.DEBUG);
                    preRecordProcessing();

                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_PROCESS, "DataSet ID: " + connectorESDDataSetID.ToString() + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.DEBUG);
                    processCategoryTreeRecords();
                    processCategoryRecords();

                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_POST_PROCESS, "DataSet ID: " + connectorESDDataSetID.ToString() + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.DEBUG);
                    postRecordProcessing();

                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_COMMIT_CHANGES, "DataSet ID: " + connectorESDDataSetID.ToString() + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.DEBUG);
                    databaseTransaction.Commit();
                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, string.Format(CONNECTOR_LOG_MESSAGE_IMPORT_SUCCESS, IMPORT_LABEL), "DataSet ID: " + connectorESDDataSetID.ToString() + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.INFO);

                    returnResult.resultStatus = WebResultConstants.RESULT_SUCCESS;
                    returnResult.message = CONNECTOR_LOG_MESSAGE_DATA_PROCESSED;
                }
                catch (Exception ex)
                {
                    databaseTransaction.Rollback();

                    returnResult.message = string.Format(CONNECTOR_LOG_MESSAGE_ERROR_IMPORT, IMPORT_LABEL) + " Error: " + ex.Message + " DataSet ID: " + connectorESDDataSetID.ToString() + " DataSet File Path: " + dataSetDatabasePath;
                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, string.Format(CONNECTOR_LOG_MESSAGE_ERROR_IMPORT, IMPORT_LABEL), "Error: " + ex.Message + " DataSet ID: " + connectorESDDataSetID.ToString() + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.ERROR);
                }
                finally
                {
                    databaseConnection.Close();
                }
            }
            catch (Exception ex)
            {
                returnResult.message = string.Format(CONNECTOR_LOG_MESSAGE_ERROR_CONNECTION, IMPORT_LABEL) + " Error: " + ex.Message + " DataSet ID: " + connectorESDDataSetID.ToString() + " DataSet File Path: " + dataSetDatabasePath;
                MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, string.Format(CONNECTOR_LOG_MESSAGE_ERROR_CONNECTION, IMPORT_LABEL), "Error: " + ex.Message + " DataSet ID: " + connectorESDDataSetID.ToString() + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.ERROR);
            }

            return returnResult;
        }

        /// <summary>
        /// Reads the configured field names of the document and prepares the statements.
        /// </summary>
        private void processConfigs(SQLiteConnection databaseConnection, SQLiteTransaction databaseTransaction)
        {
            string categoryDataFields = "";
            string categoryTreeDataFields = "";

            if (esdCategory.configs != null)
            {
                if (esdCategory.configs.ContainsKey(ESD_CONFIG_DATA_FIELDS) && esdCategory.configs[ESD_CONFIG_DATA_FIELDS] != null)
                {
                    categoryDataFields = esdCategory.configs[ESD_CONFIG_DATA_FIELDS];
                }
                if (esdCategory.configs.ContainsKey(ESD_CONFIG_DATA_FIELDS_CATEGORY_TREE) && esdCategory.configs[ESD_CONFIG_DATA_FIELDS_CATEGORY_TREE] != null)
                {
                    categoryTreeDataFields = esdCategory.configs[ESD_CONFIG_DATA_FIELDS_CATEGORY_TREE];
                }
            }

            prepareDatabaseStatements(databaseConnection, databaseTransaction, categoryDataFields.Split(','), categoryTreeDataFields.Split(','));
        }

        /// <summary>
        /// Builds the update field lists from the configured names, in the order of the field definitions, and prepares
        /// all statements on the import's connection and transaction.
        /// </summary>
        private void prepareDatabaseStatements(SQLiteConnection databaseConnection, SQLiteTransaction databaseTransaction, string[] categoryDataFieldNames, string[] categoryTreeDataFieldNames)
        {
            string updateCategoryFieldsSQL = buildUpdateFields(ESDocumentDataSetRecordField.CATEGORY_FIELDS, CATEGORY_RECORD_FIELD_NAMES, categoryDataFieldNames, updateCategoryRecordFields);
            string updateCategoryTreeFieldsSQL = buildUpdateFields(ESDocumentDataSetRecordField.CATEGORY_TREE_FIELDS, CATEGORY_TREE_RECORD_FIELD_NAMES, categoryTreeDataFieldNames, updateCategoryTreeRecordFields);

            try
            {
                sqlSelectNewRecordCommand = prepareCommand(selectNewRecordSQL, databaseConnection, databaseTransaction);

                sqlSelectCategoryTreeCommand = prepareCommand(selectCategoryTreeSQL, databaseConnection, databaseTransaction);
                sqlCreateCategoryTreeCommand = prepareCommand(createCategoryTreeSQL, databaseConnection, databaseTransaction);
                sqlUpdateCategoryTreeCommand = prepareCommand(string.Format(updateCategoryTreeSQL, updateCategoryTreeFieldsSQL), databaseConnection, databaseTransaction);
                sqlInactivateCategoryTreeCommand = prepareCommand(inactivateCategoryTreeSQL, databaseConnection, databaseTransaction);
                sqlUnUpdateCategoryTreeCommand = prepareCommand(unUpdateCategoryTreeSQL, databaseConnection, databaseTransaction);

                sqlSelectCategoryCommand = prepareCommand(selectCategorySQL, databaseConnection, databaseTransaction);
                sqlCreateCategoryCommand = prepareCommand(createCategorySQL, databaseConnection, databaseTransaction);
                sqlUpdateCategoryCommand = prepareCommand(string.Format(updateCategorySQL, updateCategoryFieldsSQL), databaseConnection, databaseTransaction);
                sqlInactivateCategoryCommand = prepareCommand(inactivateCategorySQL, databaseConnection, databaseTransaction);
                sqlUnUpdateCategoryCommand = prepareCommand(unUpdateCategorySQL, databaseConnection, databaseTransaction);

                sqlSelectProductCategoryCommand = prepareCommand(selectProductCategorySQL, databaseConnection, databaseTransaction);
                sqlCreateProductCategoryCommand = prepareCommand(createProductCategorySQL, databaseConnection, databaseTransaction);
                sqlUpdateProductCategoryCommand = prepareCommand(updateProductCategorySQL, databaseConnection, databaseTransaction);
                sqlInactivateProductCategoryCommand = prepareCommand(inactivateProductCategorySQL, databaseConnection, databaseTransaction);
                sqlUnUpdateProductCategoryCommand = prepareCommand(unUpdateProductCategorySQL, databaseConnection, databaseTransaction);
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to prepare category import into data set database. Error: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Adds to updateFields each field definition that is configured and held by the records, and returns the
        /// ",field = ?" list for the update statement in the same order.
        /// </summary>
        private static string buildUpdateFields(ESDocumentDataSetRecordField[] fieldDefinitions, string[] recordFieldNames, string[] configuredFieldNames, List<ESDocumentDataSetRecordField> updateFields)
        {
            string updateFieldsSQL = "";
            foreach (ESDocumentDataSetRecordField fieldDefinition in fieldDefinitions)
            {
                if (Array.IndexOf(recordFieldNames, fieldDefinition.fieldName) >= 0 && Array.IndexOf(configuredFieldNames, fieldDefinition.fieldName) >= 0)
                {
                    updateFieldsSQL += "," + fieldDefinition.fieldName + " = ?";
                    updateFields.Add(fieldDefinition);
                }
            }
            return updateFieldsSQL;
        }

        private static SQLiteCommand prepareCommand(string sql, SQLiteConnection databaseConnection, SQLiteTransaction databaseTransaction)
        {
            SQLiteCommand command = new SQLiteCommand(sql, databaseConnection, databaseTransaction);
            command.Prepare();
            return command;
        }

        /// <summary>
        /// Reads the IDs of the existing rows by key, then clears isUpdated on every row, so afterwards isUpdated='Y'
        /// marks just the rows this document touched.
        /// </summary>
        private void preRecordProcessing()
        {
            using (SQLiteDataReader reader = sqlSelectCategoryTreeCommand.ExecuteReader())
            {
                while (reader.Read())
                {
                    if (!reader.IsDBNull(0) && !reader.IsDBNull(1))
                    {
                        categoryTreeKeys[reader.GetString(1).ToUpper()] = reader.GetInt32(0);
                    }
                }
            }

            using (SQLiteDataReader reader = sqlSelectCategoryCommand.ExecuteReader())
            {
                while (reader.Read())
                {
                    if (!reader.IsDBNull(0) && !reader.IsDBNull(1))
                    {
                        categoryKeys[reader.GetString(1).ToUpper()] = reader.GetInt32(0);
                    }
                }
            }

            using (SQLiteDataReader reader = sqlSelectProductCategoryCommand.ExecuteReader())
            {
                while (reader.Read())
                {
                    if (!reader.IsDBNull(0) && !reader.IsDBNull(1) && !reader.IsDBNull(2))
                    {
                        productCategoryKeys[new Tuple<string, string>(reader.GetString(1).ToUpper(), reader.GetString(2).ToUpper())] = reader.GetInt32(0);
                    }
                }
            }

            sqlUnUpdateCategoryTreeCommand.ExecuteNonQuery();
            sqlUnUpdateCategoryCommand.ExecuteNonQuery();
            sqlUnUpdateProductCategoryCommand.ExecuteNonQuery();
        }

        /// <summary>
        /// Creates or updates the category tree rows of the document.
        /// </summary>
        private void processCategoryTreeRecords()
        {
            if (esdCategory == null || esdCategory.categoryTreeRecords == null)
            {
                return;
            }

            int recordCounter = 0;
            foreach (ESDRecordCategoryTree record in esdCategory.categoryTreeRecords)
            {
                recordCounter++;
                if (record == null || string.IsNullOrWhiteSpace(record.keyCategoryTreeID))
                {
                    continue;
                }

                saveRecordRow(record.keyCategoryTreeID, categoryTreeKeys, categoryTreeUpdatedKeys, sqlCreateCategoryTreeCommand, sqlUpdateCategoryTreeCommand,
                    updateCategoryTreeRecordFields, recordField => getCategoryTreeFieldValue(record, recordField), IMPORT_RECORD_CATEGORY_TREE_LABEL, recordCounter);
            }
        }

        /// <summary>
        /// Creates or updates the category rows of the document, and the rows assigning their products.
        /// </summary>
        private void processCategoryRecords()
        {
            if (esdCategory == null || esdCategory.dataRecords == null)
            {
                return;
            }

            int recordCounter = 0;
            foreach (ESDRecordCategory record in esdCategory.dataRecords)
            {
                recordCounter++;
                if (record == null || string.IsNullOrWhiteSpace(record.keyCategoryID))
                {
                    continue;
                }

                if (saveRecordRow(record.keyCategoryID, categoryKeys, categoryUpdatedKeys, sqlCreateCategoryCommand, sqlUpdateCategoryCommand,
                    updateCategoryRecordFields, recordField => getCategoryFieldValue(record, recordField), IMPORT_LABEL, recordCounter))
                {
                    processProductCategoryRecords(record, recordCounter);
                }
            }
        }

        /// <summary>
        /// Writes a record of the document to the row of its key: the row is created when the key (regardless of letter
        /// case) has none, then updated with the record's field values, and the key is moved to the updated keys.
        /// </summary>
        /// <param name="keyID">The record's key.</param>
        /// <param name="keys">Upper-cased keys to row IDs of the rows not yet written in this document.</param>
        /// <param name="updatedKeys">Upper-cased keys to row IDs of the rows written in this document.</param>
        /// <param name="createCommand">Inserts a row for the key.</param>
        /// <param name="updateCommand">Updates a row with the field values, then its row ID.</param>
        /// <param name="updateRecordFields">The fields the update sets, in the order of its placeholders.</param>
        /// <param name="getFieldValue">Gives the record's value of a field.</param>
        /// <param name="recordsLabel">The label of the records, for errors.</param>
        /// <param name="recordCounter">The number of the record in the document, for errors.</param>
        /// <returns>True if the row was written; false if a record with the same key was already written, which is written once only.</returns>
        private bool saveRecordRow(string keyID, Dictionary<string, int> keys, Dictionary<string, int> updatedKeys, SQLiteCommand createCommand, SQLiteCommand updateCommand,
            List<ESDocumentDataSetRecordField> updateRecordFields, Func<ESDocumentDataSetRecordField, object> getFieldValue, string recordsLabel, int recordCounter)
        {
            string key = keyID.ToUpper();
            // A key sent twice (possibly in a different letter case) is written once only.
            if (updatedKeys.ContainsKey(key))
            {
                return false;
            }

            int dataSetRecordID = 0;
            keys.TryGetValue(key, out dataSetRecordID);
            if (dataSetRecordID == 0)
            {
                createCommand.Parameters.AddWithValue("@param1", keyID);
                if (createCommand.ExecuteNonQuery() == 1)
                {
                    createCommand.Parameters.Clear();
                    dataSetRecordID = Convert.ToInt32(sqlSelectNewRecordCommand.ExecuteScalar());
                    keys.Add(key, dataSetRecordID);
                }
                else
                {
                    throw new Exception(string.Format(CONNECTOR_LOG_MESSAGE_ERROR_IMPORT, recordsLabel, recordCounter));
                }
            }

            int parameterNumber = 1;
            foreach (ESDocumentDataSetRecordField recordField in updateRecordFields)
            {
                updateCommand.Parameters.AddWithValue("@param" + parameterNumber.ToString(), getFieldValue(recordField));
                parameterNumber++;
            }
            updateCommand.Parameters.AddWithValue("@param" + parameterNumber.ToString(), dataSetRecordID);

            if (updateCommand.ExecuteNonQuery() > 0)
            {
                updateCommand.Parameters.Clear();
                keys.Remove(key);
                updatedKeys.Add(key, dataSetRecordID);
            }
            else
            {
                throw new Exception(string.Format(CONNECTOR_LOG_MESSAGE_ERROR_UPDATE_UNKNOWN_RECORD_FIELD, recordsLabel, recordCounter, dataSetRecordID));
            }
            return true;
        }

        /// <summary>
        /// Gives the value of a category tree record's field, or the field's default value when the record holds none.
        /// </summary>
        private static object getCategoryTreeFieldValue(ESDRecordCategoryTree record, ESDocumentDataSetRecordField recordField)
        {
            switch (recordField.fieldName)
            {
                case "keyCategoryTreeID":
                    return record.keyCategoryTreeID;
                case "categoryTreeCode":
                    return record.categoryTreeCode != null ? record.categoryTreeCode : recordField.defaultValue;
                case "name":
                    return record.name != null ? record.name : recordField.defaultValue;
                case "description":
                    return record.description != null ? record.description : recordField.defaultValue;
                default:
                    return record.ordering;
            }
        }

        /// <summary>
        /// Gives the value of a category record's field, or the field's default value when the record holds none.
        /// </summary>
        private static object getCategoryFieldValue(ESDRecordCategory record, ESDocumentDataSetRecordField recordField)
        {
            string value;
            switch (recordField.fieldName)
            {
                case "ordering":
                    return record.ordering;
                case "keyCategoryID":
                    value = record.keyCategoryID;
                    break;
                case "keyCategoryParentID":
                    value = record.keyCategoryParentID;
                    break;
                case "keyCategoryTreeID":
                    value = record.keyCategoryTreeID;
                    break;
                case "categoryCode":
                    value = record.categoryCode;
                    break;
                case "name":
                    value = record.name;
                    break;
                case "description1":
                    value = record.description1;
                    break;
                case "description2":
                    value = record.description2;
                    break;
                case "description3":
                    value = record.description3;
                    break;
                case "description4":
                    value = record.description4;
                    break;
                case "metaTitle":
                    value = record.metaTitle;
                    break;
                case "metaDescription":
                    value = record.metaDescription;
                    break;
                default:
                    value = record.metaKeywords;
                    break;
            }
            return value != null ? value : recordField.defaultValue;
        }

        /// <summary>
        /// Creates or re-activates the rows assigning the category's products to it.
        /// </summary>
        private void processProductCategoryRecords(ESDRecordCategory record, int recordCounter)
        {
            if (record.keyProductIDs == null)
            {
                return;
            }

            foreach (string keyProductID in record.keyProductIDs)
            {
                if (string.IsNullOrWhiteSpace(keyProductID))
                {
                    continue;
                }

                Tuple<string, string> productCategoryKey = new Tuple<string, string>(record.keyCategoryID.ToUpper(), keyProductID.ToUpper());
                if (productCategoryUpdatedKeys.ContainsKey(productCategoryKey))
                {
                    continue;
                }

                int productCategoryID;
                if (productCategoryKeys.TryGetValue(productCategoryKey, out productCategoryID))
                {
                    sqlUpdateProductCategoryCommand.Parameters.AddWithValue("@param1", productCategoryID);
                    if (sqlUpdateProductCategoryCommand.ExecuteNonQuery() != 1)
                    {
                        throw new Exception(string.Format(CONNECTOR_LOG_MESSAGE_ERROR_ASSIGN_MAPPED_RECORD, IMPORT_RECORD_MAPPING_PRODUCT_LABEL, IMPORT_LABEL, recordCounter, productCategoryID));
                    }
                    sqlUpdateProductCategoryCommand.Parameters.Clear();
                    productCategoryKeys.Remove(productCategoryKey);
                }
                else
                {
                    sqlCreateProductCategoryCommand.Parameters.AddWithValue("@param1", record.keyCategoryID);
                    sqlCreateProductCategoryCommand.Parameters.AddWithValue("@param2", keyProductID);
                    if (sqlCreateProductCategoryCommand.ExecuteNonQuery() != 1)
                    {
                        throw new Exception(string.Format(CONNECTOR_LOG_MESSAGE_ERROR_ASSIGN_MAPPED_RECORD, IMPORT_RECORD_MAPPING_PRODUCT_LABEL, IMPORT_LABEL, recordCounter, keyProductID));
                    }
                    sqlCreateProductCategoryCommand.Parameters.Clear();
                    productCategoryID = Convert.ToInt32(sqlSelectNewRecordCommand.ExecuteScalar());
                }
                productCategoryUpdatedKeys.Add(productCategoryKey, productCategoryID);
            }
        }

        /// <summary>
        /// In COMPLETE mode, deactivates the rows the document did not hold. Category trees are only deactivated when the
        /// document holds category trees.
        /// </summary>
        private void postRecordProcessing()
        {
            if (dataTransferMode != ESDConstants.DATA_TRANSFER_MODE_COMPLETE)
            {
                return;
            }

            if (esdCategory != null && esdCategory.categoryTreeRecords != null)
            {
                deactivateRecords(sqlInactivateCategoryTreeCommand, categoryTreeKeys.Values, IMPORT_RECORD_CATEGORY_TREE_LABEL);
            }
            deactivateRecords(sqlInactivateCategoryCommand, categoryKeys.Values, IMPORT_LABEL);
            deactivateRecords(sqlInactivateProductCategoryCommand, productCategoryKeys.Values, IMPORT_RECORD_MAPPING_PRODUCT_LABEL);
        }

        private static void deactivateRecords(SQLiteCommand inactivateCommand, IEnumerable<int> dataSetRecordIDs, string recordsLabel)
        {
            try
            {
                foreach (int dataSetRecordID in dataSetRecordIDs)
                {
                    inactivateCommand.Parameters.AddWithValue("@param1", dataSetRecordID);
                    inactivateCommand.ExecuteNonQuery();
                    inactivateCommand.Parameters.Clear();
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format(CONNECTOR_LOG_MESSAGE_ERROR_DEACTIVATE_RECORDS, recordsLabel, ex.Message), ex);
            }
        }
    }
}
