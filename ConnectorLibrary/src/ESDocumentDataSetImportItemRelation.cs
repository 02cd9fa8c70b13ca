/*
 * Imports item relation records into a local SQLite data set: it inserts each (product, related
 * product) pair that is new, refreshes pairs that already exist, and in COMPLETE mode deactivates
 * stored pairs the incoming document leaves out. runImport opens one connection and transaction
 * and runs the steps in a fixed order: prepare statements from the configured fields, load
 * existing keys, write records, deactivate leftovers, then commit. Any exception rolls all of it
 * back. The steps share the prepared commands and the key dictionaries held in fields, so they
 * only work when called in this order on one instance.
 */
using System;
using System.Collections.Generic;
using System.Text;

using System.Data.SQLite;
using System.IO;

using EcommerceStandardsDocuments;

using Newtonsoft.Json;

namespace ConnectorLibrary
{
    /// <summary>
    /// Each instance is built for one document and one import, because the key dictionaries and
    /// updateRecordFields fill up as runImport proceeds and are never cleared.
    /// </summary>
    class ESDocumentDataSetImportItemRelation : ESDocumentDataSetImport
    {
        ESDocumentItemRelation esdItemRelation = null;

        /// <summary>
        /// These commands are prepared once in prepareDatabaseStatements and bound to the import's
        /// transaction, so every write made through them commits or rolls back together.
        /// </summary>
        SQLiteCommand sqlUpdateItemRelationCommand = null;
        SQLiteCommand sqlCreateItemRelationCommand = null;
        SQLiteCommand sqlInactivateItemRelationCommand = null;
        SQLiteCommand sqlSelectItemRelationCommand = null;
        SQLiteCommand sqlSelectNewItemRelationCommand = null;
        SQLiteCommand sqlUnUpdateItemRelationCommand = null;

        SQLiteCommand sqlSelectNewRecordCommand = null;
        SQLiteCommand sqlSelectProductCommand = null;

        public const string IMPORT_LABEL = "Item Relation";

        const string selectItemRelationSQL = "SELECT dataSetItemRelationID, keyProductID, keyRelatedProductID FROM item_relation WHERE keyProductID!='' AND keyRelatedProductID != ''";
        /// <summary>
        /// STRFTIME('%s','now') * 1000 stores the current time as milliseconds since the Unix
        /// epoch, at one-second resolution.
        /// </summary>
        const string createItemRelationSQL = "INSERT INTO item_relation (keyProductID, keyRelatedProductID, createdDateTime, lastModifiedDateTime, isActive, isUpdated) VALUES (?,?,STRFTIME('%s', 'now') * 1000, STRFTIME('%s', 'now') * 1000, 'Y','Y')";
        /// <summary>
        /// {0} is filled with extra "field = ?" pairs built from the configured data fields; the
        /// row ID placeholder always comes last.
        /// </summary>
        const string updateItemRelationSQL = "UPDATE item_relation SET lastModifiedDateTime=STRFTIME('%s', 'now') * 1000, isActive='Y', isUpdated='Y' {0} WHERE dataSetItemRelationID = ?";
        const string selectNewRecordSQL = "SELECT last_insert_rowid()";
        const string inactivateItemRelationString = "UPDATE item_relation SET IsActive='N', isUpdated='N' WHERE dataSetItemRelationID = ?";
        const string unUpdateItemRelationSQL = "UPDATE item_relation SET isUpdated='N'";

        const string selectProductSQL = "SELECT dataSetProductID, keyProductID FROM product WHERE keyProductID!=''";

        /// <summary>
        /// Order matches the extra placeholders in the update statement, which processRecords
        /// relies on when it binds parameters.
        /// </summary>
        List<ESDocumentDataSetRecordField> updateRecordFields = new List<ESDocumentDataSetRecordField>();

        String dataTransferMode = "COMPLETE";

        /// <summary>
        /// Stored relations, keyed by the upper-cased (product, related product) pair, mapped to
        /// their row IDs. Entries are removed as they are updated, so whatever remains after
        /// processRecords is the set of rows the document did not mention.
        /// </summary>
        Dictionary<Tuple<string, string>, int> itemRelationKeys = new Dictionary<Tuple<string, string>, int>();
        /// <summary>
        /// Pairs already written during this run, used to skip later duplicates in the same
        /// document.
        /// </summary>
        Dictionary<Tuple<string, string>, int> itemRelationUpdatedKeys = new Dictionary<Tuple<string, string>, int>();

        /// <summary>
        /// Upper-cased product keys mapped to dataSetProductID, used only to check that both
        /// products of a relation exist in the data set.
        /// </summary>
        Dictionary<string, int> productKeys = new Dictionary<string, int>();

        public ESDocumentDataSetImportItemRelation(int connectorESDDataSetID, string dataSetDatabasePath, ESDocumentItemRelation esdItemRelation, string dataTransferMode)
        {
            this.connectorESDDataSetID = connectorESDDataSetID;
            this.dataSetDatabasePath = dataSetDatabasePath;

            this.esdItemRelation = esdItemRelation;
            this.dataTransferMode = dataTransferMode;
        }

        public WebResultHTTPResponse runImport()
        {
            // Starts as an error result, so any path that does not reach the success lines returns
            // a failure.
            WebResultHTTPResponse wr = new WebResultHTTPResponse(WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING, "Unable to save the item relation data to the data set.");
            try
            {
                MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, String.Format(CONNECTOR_LOG_MESSAGE_ATTEMPT_IMPORT_DATA, IMPORT_LABEL), "DataSet ID: " + connectorESDDataSetID + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.DEBUG);
                using (var databaseConnection = new SQLiteConnection("Data Source=" + dataSetDatabasePath))
                {
                    databaseConnection.Open();
                    var databaseTransaction = databaseConnection.BeginTransaction();
                    try
                    {
                        MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_PROCESS_CONFIGS, "DataSet ID: " + connectorESDDataSetID + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.DEBUG);
                        // Must come first because the later steps use the commands prepared here.
                        processConfigs(databaseConnection, databaseTransaction);

                        MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_PRE_PROCESS, "DataSet ID: " + connectorESDDataSetID + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.DEBUG);
                        preRecordProcessing();

                        MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_PROCESS, "DataSet ID: " + connectorESDDataSetID + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.DEBUG);
                        processRecords();

                        MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_POST_PROCESS, "DataSet ID: " + connectorESDDataSetID + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.DEBUG);
                        postRecordProcessing();

                        MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_COMMIT_CHANGES, "DataSet ID: " + connectorESDDataSetID + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.DEBUG);
                        databaseTransaction.Commit();

                        MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, String.Format(CONNECTOR_LOG_MESSAGE_IMPORT_SUCCESS, IMPORT_LABEL), "DataSet ID: " + connectorESDDataSetID + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.INFO);
                        wr.resultStatus = WebResultConstants.RESULT_SUCCESS;
                        wr.message = CONNECTOR_LOG_MESSAGE_DATA_PROCESSED;
                    }
                    catch (Exception ex)
                    {
                        wr.message = String.Format(CONNECTOR_LOG_MESSAGE_ERROR_IMPORT, IMPORT_LABEL) + " Error: " + ex.Message + " DataSet ID: " + connectorESDDataSetID + " DataSet File Path: " + dataSetDatabasePath;
                        MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, String.Format(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ERROR_IMPORT, IMPORT_LABEL), "Error: " + ex.Message + " DataSet ID: " + connectorESDDataSetID + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.ERROR);
                        // Discards every insert, update and deactivation from this run, including
                        // the isUpdated reset.
                        databaseTransaction.Rollback();
                    }
                    finally
                    {
                        databaseConnection.Close();
                    }
                }
            }
            catch(Exception ex)
            {
                // Reached when the connection itself fails, for example if the database file
                // cannot be opened.
                wr.message = String.Format(CONNECTOR_LOG_MESSAGE_ERROR_CONNECTION, IMPORT_LABEL) + " Error: " + ex.Message + " DataSet ID: " + connectorESDDataSetID + " DataSet File Path: " + dataSetDatabasePath;
                MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, String.Format(CONNECTOR_LOG_MESSAGE_ERROR_CONNECTION, IMPORT_LABEL), "Error: " + ex.Message + " DataSet ID: " + connectorESDDataSetID + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.ERROR);
            }
            return wr;
        }

        void processConfigs(SQLiteConnection databaseConnection, SQLiteTransaction databaseTransaction)
        { 
            // The field list comes from the document's configs dictionary under
            // ESD_CONFIG_DATA_FIELDS.
            if (esdItemRelation.configs != null && esdItemRelation.configs.ContainsKey(ESD_CONFIG_DATA_FIELDS))
            { 
                string configDataFields = esdItemRelation.configs[ESD_CONFIG_DATA_FIELDS];

                if(configDataFields != null)
                {
                    // The configured data field names arrive as one comma-separated string.
                    // Without them the statements are prepared with no fields below.
                    prepareDatabaseStatements(databaseConnection, databaseTransaction, configDataFields.Split(','));
                    return;
                }
            }
            // With no fields, the update statement only refreshes the timestamp and flags and
            // binds just the row ID.
            prepareDatabaseStatements(databaseConnection, databaseTransaction, new string[0]);
        }

        void prepareDatabaseStatements(SQLiteConnection databaseConnection, SQLiteTransaction databaseTransaction, string[] dataFieldNames)
        {
            string updateFieldsString = "";

            // Walks ITEM_RELATION_FIELDS in its own order, so placeholder order follows that array
            // and not the config string. Names must match exactly, and Split does not trim, so "
            // keyRelatedProductID" with a leading space would not match. Example: config
            // "keyProductID,keyRelatedProductID" gives ",keyProductID = ?,keyRelatedProductID =
            // ?".
            for(int x=0;x< ESDocumentDataSetRecordField.ITEM_RELATION_FIELDS.Length;x++)
            { 
                for(int y=0;y<dataFieldNames.Length;y++)
                {
                    if(ESDocumentDataSetRecordField.ITEM_RELATION_FIELDS[x].fieldName == dataFieldNames[y])
                    {
                        updateFieldsString += "," + ESDocumentDataSetRecordField.ITEM_RELATION_FIELDS[x].fieldName + " = ?";
                        updateRecordFields.Add(ESDocumentDataSetRecordField.ITEM_RELATION_FIELDS[x]);
                        break;
                    }
                }
            }

            try
            {
                sqlUpdateItemRelationCommand = new SQLiteCommand(String.Format(updateItemRelationSQL, updateFieldsString), databaseConnection, databaseTransaction);
                sqlUpdateItemRelationCommand.Prepare();

                sqlCreateItemRelationCommand = new SQLiteCommand(createItemRelationSQL, databaseConnection, databaseTransaction);
                sqlCreateItemRelationCommand.Prepare();

                sqlInactivateItemRelationCommand = new SQLiteCommand(inactivateItemRelationString, databaseConnection, databaseTransaction);
                sqlInactivateItemRelationCommand.Prepare();

                sqlSelectItemRelationCommand = new SQLiteCommand(selectItemRelationSQL, databaseConnection, databaseTransaction);
                sqlSelectItemRelationCommand.Prepare();

                sqlSelectNewItemRelationCommand = new SQLiteCommand(selectNewRecordSQL, databaseConnection, databaseTransaction);
                sqlSelectNewItemRelationCommand.Prepare();

                sqlUnUpdateItemRelationCommand = new SQLiteCommand(unUpdateItemRelationSQL, databaseConnection, databaseTransaction);
                sqlUnUpdateItemRelationCommand.Prepare();

                sqlSelectNewRecordCommand = new SQLiteCommand(selectNewRecordSQL, databaseConnection, databaseTransaction);
                sqlSelectNewRecordCommand.Prepare();

                sqlSelectProductCommand = new SQLiteCommand(selectProductSQL, databaseConnection, databaseTransaction);
                sqlSelectProductCommand.Prepare();
            }
            catch (Exception ex)
            {
                // Preparation failures are rethrown with the original as the inner exception, so
                // runImport's inner catch rolls back.
                throw new Exception("Unable to prepare sell unit import into data set database. Error: " + ex.Message, ex);
            }
        }

        void preRecordProcessing()
        {
            SQLiteDataReader sqlDataReader = sqlSelectItemRelationCommand.ExecuteReader();

            while (sqlDataReader.Read())
            {
                if (!sqlDataReader.IsDBNull(0) && !sqlDataReader.IsDBNull(1))
                {
                    // Keys are upper-cased so that later matching ignores case; if two rows share
                    // a pair, the later row's ID overwrites the earlier one.
                    itemRelationKeys[new Tuple<string, string>(sqlDataReader.GetString(1).ToUpper(), sqlDataReader.GetString(2).ToUpper())] = sqlDataReader.GetInt32(0);
                }
            }
            sqlDataReader.Close();

            sqlDataReader = sqlSelectProductCommand.ExecuteReader();

            while (sqlDataReader.Read())
            {
                if (!sqlDataReader.IsDBNull(0) && !sqlDataReader.IsDBNull(1))
                {
                    // Also upper-cased, so "ab-1" in a record matches a product stored as "AB-1".
                    productKeys[sqlDataReader.GetString(1).ToUpper()] = sqlDataReader.GetInt32(0);
                }
            }
            sqlDataReader.Close();

            // Sets isUpdated='N' on every row after the readers are closed. Create and update then
            // set it back to 'Y', so after commit the flag marks the rows this run touched.
            sqlUnUpdateItemRelationCommand.ExecuteNonQuery();
        }

        void processRecords()
        {
            if (esdItemRelation != null && esdItemRelation.dataRecords != null)
            {
                int index = 0;
                foreach (ESDRecordItemRelation esdrItemRelation in esdItemRelation.dataRecords)
                {
                    // The index is 1-based and counts skipped records too, so error messages point
                    // at the record's position in the document.
                    index++;

                    if (String.IsNullOrWhiteSpace(esdrItemRelation.keyProductID) || String.IsNullOrWhiteSpace(esdrItemRelation.keyRelatedProductID))
                        continue;

                    // Relations that name an unknown product are skipped silently; a stored row
                    // with that pair stays in itemRelationKeys and is deactivated in COMPLETE
                    // mode.
                    if(!productKeys.ContainsKey(esdrItemRelation.keyProductID.ToUpper()) || !productKeys.ContainsKey(esdrItemRelation.keyRelatedProductID.ToUpper()))
                    {
                        continue;
                    }

                    int dataSetItemRelationID = 0;
                    Tuple<string, string> keys = new Tuple<string, string>(esdrItemRelation.keyProductID.ToUpper(), esdrItemRelation.keyRelatedProductID.ToUpper());
                    // When the pair is not found, TryGetValue leaves the ID at 0, which the check
                    // below treats as "no existing row".
                    itemRelationKeys.TryGetValue(keys, out dataSetItemRelationID);

                    // This check has to come before the create branch. Once a pair has been
                    // updated it is removed from itemRelationKeys, so a second record with that
                    // pair would otherwise look new and be inserted again.
                    if(itemRelationUpdatedKeys.ContainsKey(keys))
                    {
                        continue;
                    }

                    if (dataSetItemRelationID == 0)
                    {
                        sqlCreateItemRelationCommand.Parameters.AddWithValue("@param1", esdrItemRelation.keyProductID);
                        sqlCreateItemRelationCommand.Parameters.AddWithValue("@param2", esdrItemRelation.keyRelatedProductID);

                        int createdRows = sqlCreateItemRelationCommand.ExecuteNonQuery();
                        // Parameters are cleared after each run so values from one record do not
                        // pile up on the next.
                        sqlCreateItemRelationCommand.Parameters.Clear();

                        if (createdRows == 1)
                        {
                            // last_insert_rowid gives the ID of the row just inserted on this
                            // connection. Adding it here lets the update below treat the new row
                            // like an existing one.
                            dataSetItemRelationID = Convert.ToInt32(sqlSelectNewItemRelationCommand.ExecuteScalar());
                            itemRelationKeys.Add(keys, dataSetItemRelationID);
                        }
                        else
                        {
                            throw new Exception(String.Format(CONNECTOR_LOG_MESSAGE_ERROR_IMPORT, IMPORT_LABEL, index));
                        }
                    }

                    // Parameters are named @param1, @param2 and so on in updateRecordFields order,
                    // with the row ID bound last. For example, with both key fields configured the
                    // row ID becomes @param3.
                    int parameterIndex = 1;
                    foreach (ESDocumentDataSetRecordField dataSetField in updateRecordFields)
                    {
                        try
                        {
                            switch (dataSetField.fieldName)
                            {
                                case "keyProductID":
                                    sqlUpdateItemRelationCommand.Parameters.AddWithValue("@param" + parameterIndex, esdrItemRelation.keyProductID == null ? dataSetField.defaultValue : esdrItemRelation.keyProductID);
                                    break;
                                case "keyRelatedProductID":
                                    sqlUpdateItemRelationCommand.Parameters.AddWithValue("@param" + parameterIndex, esdrItemRelation.keyRelatedProductID == null ? dataSetField.defaultValue : esdrItemRelation.keyRelatedProductID);
                                    break;
                                default:
                                    // Only the two key fields are supported. Any other configured
                                    // field aborts the whole import, and the catch below reports
                                    // it with the record index and field name.
                                    throw new Exception("Unsupported item relation field.");
                            }
                            parameterIndex += 1;
                        }
                        catch (Exception exDataFields)
                        {
                            throw new Exception(String.Format(CONNECTOR_LOG_MESSAGE_ERROR_UPDATE_UNKNOWN_RECORD_FIELD, IMPORT_LABEL, exDataFields.Message, index, dataSetField.fieldName));
                        }
                    }

                    sqlUpdateItemRelationCommand.Parameters.AddWithValue("@param" + parameterIndex, dataSetItemRelationID);

                    if (sqlUpdateItemRelationCommand.ExecuteNonQuery() > 0)
                    {
                        sqlUpdateItemRelationCommand.Parameters.Clear();
                        // Moving the pair from itemRelationKeys to itemRelationUpdatedKeys keeps
                        // it from being deactivated and makes any later duplicates skip.
                        itemRelationKeys.Remove(keys);
                        itemRelationUpdatedKeys.Add(keys, dataSetItemRelationID);
                    }
                    else
                    {
                        // An update that touches no rows aborts the import and rolls back the
                        // transaction.
                        throw new Exception(String.Format(CONNECTOR_LOG_MESSAGE_ERROR_UPDATE_UNKNOWN_RECORD_FIELD, IMPORT_LABEL, index, dataSetItemRelationID));
                    }
                }
            }
        }

        void postRecordProcessing()
        {
            // The comparison is exact and case-sensitive; any other mode leaves unmentioned rows
            // active.
            if(dataTransferMode == "COMPLETE")
            {
                try
                {
                    // Each ID left in itemRelationKeys is a stored relation that no processed
                    // record matched, so that row gets isActive='N'.
                    foreach (int ptdID in itemRelationKeys.Values)
                    {
                        sqlInactivateItemRelationCommand.Parameters.AddWithValue("@param1", ptdID);
                        sqlInactivateItemRelationCommand.ExecuteNonQuery();
                        sqlInactivateItemRelationCommand.Parameters.Clear();
                    }
                }
                catch (Exception exDataFields)
                {
                    throw new Exception(String.Format(CONNECTOR_LOG_MESSAGE_ERROR_DEACTIVATE_RECORDS, IMPORT_LABEL, exDataFields.Message), exDataFields);
                }
            }
        }
    }
}
