/*
 * Imports stock quantity records from an ecommerce standards document into the product table of a
 * SQLite data set database, all inside one transaction. runImport opens the connection and then
 * calls, in order, processConfigs (which builds and prepares the SQL commands),
 * preRecordProcessing, processRecords and postRecordProcessing, and commits only if every stage
 * succeeds. The stages share the prepared commands, the chosen update fields and two dictionaries
 * keyed by the upper-cased keyProductID. productKeys holds products not yet updated in this run,
 * and productUpdatedKeys holds those already updated. Any exception rolls back every change and is
 * reported through the returned result.
 */
using EcommerceStandardsDocuments;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SQLite;


namespace ConnectorLibrary
{
    class ESDocumentDataSetImportStockQuantity : ESDocumentDataSetImport
    {
        private ESDocumentStockQuantity esdStockQuantity;
        /// <summary>
        /// Every command is created in prepareDatabaseStatements and bound to the same connection
        /// and transaction, so they stay null until processConfigs has run.
        /// </summary>
        private SQLiteCommand sqlUpdateProductCommand = null, sqlCreateProductCommand = null, sqlInactivateProductCommand = null,
                                sqlSelectProductCommand = null, sqlSelectNewProductCommand = null, sqlUnUpdateProductCommand = null,
                                sqlSelectNewRecordCommand = null;
        /// <summary>
        /// Fields chosen from the configured list, kept in the order of STOCK_QUANTITY_FIELDS; this
        /// order fixes the order of the update's positional parameters.
        /// </summary>
        private List<ESDocumentDataSetRecordField> updateRecordFields = new List<ESDocumentDataSetRecordField>();
        private string dataTransferMode = ESDConstants.DATA_TRANSFER_MODE_COMPLETE;
        public const string IMPORT_LABEL = "Stock Quantity";

        /// <summary>
        /// Maps upper-cased keyProductID to dataSetProductID for products still waiting to be
        /// updated; whatever remains after processRecords is what postRecordProcessing inactivates.
        /// </summary>
        private Dictionary<string, int> productKeys = new Dictionary<string, int>();
        /// <summary>
        /// Keys already updated in this run, so a repeated keyProductID later in the document is
        /// skipped instead of being created again.
        /// </summary>
        private Dictionary<string, int> productUpdatedKeys = new Dictionary<string, int>();

        /// <summary>
        /// Rows with an empty key are left out, so they can never be matched, updated or
        /// inactivated.
        /// </summary>
        private const string selectProductSQL = "SELECT dataSetProductID, keyProductID FROM product WHERE keyProductID!=''";
        /// <summary>
        /// Timestamps are milliseconds since the Unix epoch at whole-second precision; the single ?
        /// takes keyProductID.
        /// </summary>
        private const string createProductSQL = "INSERT INTO product (keyProductID, createdDateTime, lastModifiedDateTime, isActive, isUpdated) VALUES (?,STRFTIME('%s', 'now') * 1000, STRFTIME('%s', 'now') * 1000, 'Y','Y')";
        /// <summary>
        /// {0} receives the built ",column = ?" pairs, e.g. ",qtyAvailable = ?" when only
        /// qtyAvailable is configured and it has no dbFieldName, so the WHERE placeholder is always
        /// the last parameter.
        /// </summary>
        private const string updateProductSQL = "UPDATE product SET lastModifiedDateTime=STRFTIME('%s', 'now') * 1000, isActive='Y', isUpdated='Y' {0} WHERE dataSetProductID = ?";
        /// <summary>
        /// Returns the rowid of the most recent insert on this connection, read back as the new
        /// product's dataSetProductID.
        /// </summary>
        private const string selectNewRecordSQL = "SELECT last_insert_rowid()";
        private const string inactivateProductString = "UPDATE product SET IsActive='N', isUpdated='N' WHERE dataSetProductID = ?";
        /// <summary>
        /// Has no WHERE clause: it clears the flag on every row so that only products touched in
        /// this run end up marked as updated.
        /// </summary>
        private const string unUpdateProductSQL = "UPDATE product SET isUpdated='N'";

        public ESDocumentDataSetImportStockQuantity(int connectorESDDataSetID, string dataSetDatabasePath, ESDocumentStockQuantity esdStockQuantity, string dataTransferMode)
        {
            this.connectorESDDataSetID = connectorESDDataSetID;
            this.dataSetDatabasePath = dataSetDatabasePath;
            this.esdStockQuantity = esdStockQuantity;
            this.dataTransferMode = dataTransferMode;
        }

        public WebResultHTTPResponse runImport()
        {
            // Starts as an error result; success is set only after the commit.
            WebResultHTTPResponse result = new WebResultHTTPResponse(WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING, "Unable to save the stock quantity data to the data set.");
            try //try to open data set database.
            {
                MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, String.Format(CONNECTOR_LOG_MESSAGE_ATTEMPT_IMPORT_DATA, IMPORT_LABEL), "DataSet ID: " + connectorESDDataSetID.ToString() + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.DEBUG);
                SQLiteConnection databaseConnection = new SQLiteConnection("Data Source=" + dataSetDatabasePath);
                databaseConnection.Open();
                // Because all commands join this transaction, a failure in any stage also undoes
                // the earlier flag reset, leaving the database as it was.
                SQLiteTransaction databaseTransaction = databaseConnection.BeginTransaction();
                try //try process the import 
                {
                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_PROCESS_CONFIGS, "DataSet ID: " + connectorESDDataSetID.ToString() + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.DEBUG);
                    processConfigs(databaseConnection, databaseTransaction);

                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_PRE_PROCESS, "DataSet ID: " + connectorESDDataSetID.ToString() + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.DEBUG);
                    preRecordProcessing();

                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_PROCESS, "DataSet ID: " + connectorESDDataSetID.ToString() + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.DEBUG);
                    processRecords();

                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_POST_PROCESS, "DataSet ID: " + connectorESDDataSetID.ToString() + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.DEBUG);
                    postRecordProcessing();

                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, CONNECTOR_LOG_MESSAGE_ATTEMPT_COMMIT_CHANGES, "DataSet ID: " + connectorESDDataSetID.ToString() + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.DEBUG);
                    databaseTransaction.Commit();
                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, String.Format(CONNECTOR_LOG_MESSAGE_IMPORT_SUCCESS, IMPORT_LABEL), "DataSet ID: " + connectorESDDataSetID.ToString() + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.INFO);

                    result.resultStatus = WebResultConstants.RESULT_SUCCESS;
                    result.message = CONNECTOR_LOG_MESSAGE_DATA_PROCESSED;
                }
                catch (Exception e) //issue with transaction, roll back changes and close
                {
                    result.message = String.Format(CONNECTOR_LOG_MESSAGE_ERROR_IMPORT, IMPORT_LABEL) + " Error: " + e.Message + " DataSet ID: " + connectorESDDataSetID.ToString() + " DataSet File Path: " + dataSetDatabasePath;
                    MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, String.Format(CONNECTOR_LOG_MESSAGE_ERROR_IMPORT, IMPORT_LABEL), "Error: " + e.Message + " DataSet ID: " + connectorESDDataSetID.ToString() + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.ERROR);

                    // Rolls back and leaves the connection to be closed by the finally block.
                    databaseTransaction.Rollback();
                }
                finally
                {
                    databaseConnection.Close();
                }
            }
            catch (Exception e) //issue with database connection, can't write to configured path;
            {
                // Also catches failures to open the file, and exceptions thrown by Rollback or
                // Close in the inner block.
                result.message = String.Format(CONNECTOR_LOG_MESSAGE_ERROR_CONNECTION, IMPORT_LABEL) + " Error: " + e.Message + " DataSet ID: " + connectorESDDataSetID.ToString() + " DataSet File Path: " + dataSetDatabasePath;
                MessageLogEvent.addMessage(CONNECTOR_LOG_SENDER, String.Format(CONNECTOR_LOG_MESSAGE_ERROR_CONNECTION, IMPORT_LABEL), "Error: " + e.Message + " DataSet ID: " + connectorESDDataSetID.ToString() + " DataSet File Path: " + dataSetDatabasePath, MessageLogEvent.ERROR);
            }
            return result;
        }

        private void processConfigs(SQLiteConnection databaseConnection, SQLiteTransaction databaseTransaction)
        {
            // The field list is an optional comma-separated config value; a missing configs map, a
            // missing key or a null value all fall through to an empty list.
            if (esdStockQuantity.configs != null && esdStockQuantity.configs.ContainsKey(ESD_CONFIG_DATA_FIELDS))
            {
                string stockFieldsStr = esdStockQuantity.configs[ESD_CONFIG_DATA_FIELDS];
                if (stockFieldsStr != null)
                {
                    // Split does not trim, so an entry such as " qtyAvailable" with a leading
                    // space matches no field and is ignored.
                    prepareDatabaseStatements(databaseConnection, databaseTransaction, stockFieldsStr.Split(','));
                    return;
                }
            }
            // With no fields, the update only refreshes the timestamp and the isActive and
            // isUpdated flags.
            prepareDatabaseStatements(databaseConnection, databaseTransaction, new string[0]);
        }

        private void prepareDatabaseStatements(SQLiteConnection databaseConnection, SQLiteTransaction databaseTransaction, string[] dataFieldNames)
        {
            string updateStockFieldSql = "";

            //build field list for update and create statements
            for (int i = 0; i < ESDocumentDataSetRecordField.STOCK_QUANTITY_FIELDS.Length; i++)
            {
                // The outer loop runs over the known fields, so unknown names are dropped, and the
                // break stops a name listed twice from being added twice.
                for (int j = 0; j < dataFieldNames.Length; j++)
                {
                    if (ESDocumentDataSetRecordField.STOCK_QUANTITY_FIELDS[i].fieldName == dataFieldNames[j])
                    {
                        // Uses the field's dbFieldName as the column when it is not blank,
                        // otherwise its fieldName.
                        updateStockFieldSql += "," + (!string.IsNullOrWhiteSpace(ESDocumentDataSetRecordField.STOCK_QUANTITY_FIELDS[i].dbFieldName) ? ESDocumentDataSetRecordField.STOCK_QUANTITY_FIELDS[i].dbFieldName : ESDocumentDataSetRecordField.STOCK_QUANTITY_FIELDS[i].fieldName) + " = ?";
                        this.updateRecordFields.Add(ESDocumentDataSetRecordField.STOCK_QUANTITY_FIELDS[i]);
                        break;
                    }
                }
            }

            try //prepare statements for insert, update, and delete
            {
                // The ? placeholders are bound by position, so parameters must be added in the
                // same order as updateRecordFields, with the product ID last.
                sqlUpdateProductCommand = new SQLiteCommand(String.Format(updateProductSQL, updateStockFieldSql), databaseConnection, databaseTransaction);
                sqlUpdateProductCommand.Prepare();

                sqlCreateProductCommand = new SQLiteCommand(createProductSQL, databaseConnection, databaseTransaction);
                sqlCreateProductCommand.Prepare();

                sqlInactivateProductCommand = new SQLiteCommand(inactivateProductString, databaseConnection, databaseTransaction);
                sqlInactivateProductCommand.Prepare();

                sqlSelectProductCommand = new SQLiteCommand(selectProductSQL, databaseConnection, databaseTransaction);
                sqlSelectProductCommand.Prepare();

                sqlSelectNewProductCommand = new SQLiteCommand(selectNewRecordSQL, databaseConnection, databaseTransaction);
                sqlSelectNewProductCommand.Prepare();

                sqlUnUpdateProductCommand = new SQLiteCommand(unUpdateProductSQL, databaseConnection, databaseTransaction);
                sqlUnUpdateProductCommand.Prepare();

                sqlUnUpdateProductCommand.Prepare();

                sqlSelectNewRecordCommand = new SQLiteCommand(selectNewRecordSQL, databaseConnection, databaseTransaction);
                sqlSelectNewRecordCommand.Prepare();
            }
            catch (Exception e)
            {
                // Any prepare failure is rethrown with the original as inner exception, making
                // runImport roll back.
                throw new Exception("Unable to prepare sell unit import into data set database. Error: " + e.Message, e);
            }
        }

        /// <summary>
        /// Must run after processConfigs, since it uses the commands prepared there.
        /// </summary>
        private void preRecordProcessing()
        {
            SQLiteDataReader reader = sqlSelectProductCommand.ExecuteReader();
            while (reader.Read())
            {
                if (!reader.IsDBNull(0) && !reader.IsDBNull(1))
                {
                    // Keys are upper-cased so that matching is case-insensitive; if two rows
                    // differ only by case, the later row's ID wins.
                    productKeys[reader.GetString(1).ToUpper()] = reader.GetInt32(0);
                }
            }
            reader.Close();

            // Clears the flags only after the keys are read, so the read sees every existing
            // product.
            sqlUnUpdateProductCommand.ExecuteNonQuery();
        }

        private void processRecords()
        {
            if (esdStockQuantity != null && esdStockQuantity.dataRecords != null)
            {
                int recordCount = 0;

                foreach (ESDRecordStockQuantity esdrSellProduct in esdStockQuantity.dataRecords)
                {
                    recordCount++;
                    // Blank-key records are skipped but still counted, so error messages give each
                    // record's position in the document.
                    if (String.IsNullOrWhiteSpace(esdrSellProduct.keyProductID))
                    {
                        continue; 
                    }

                    int dataSetProductID = 0;
                    // TryGetValue leaves 0 when the key is absent, and 0 is taken to mean a
                    // product that must be created.
                    productKeys.TryGetValue(esdrSellProduct.keyProductID.ToUpper(), out dataSetProductID);

                    // This check is needed because an updated key is removed from productKeys:
                    // without it a duplicate record would get 0 above and create a second product.
                    if (productUpdatedKeys.ContainsKey(esdrSellProduct.keyProductID.ToUpper()))
                    {
                        continue;
                    }
                    
                    if (dataSetProductID == 0)
                    {
                        sqlCreateProductCommand.Parameters.Clear();
                        sqlCreateProductCommand.Parameters.AddWithValue("@param1", esdrSellProduct.keyProductID);
                        // Anything other than exactly one inserted row aborts the whole import.
                        if (sqlCreateProductCommand.ExecuteNonQuery() == 1)
                        {
                            // last_insert_rowid comes back as a 64-bit value and is narrowed here
                            // to int.
                            dataSetProductID = Convert.ToInt32(sqlSelectNewProductCommand.ExecuteScalar());
                            productKeys.Add(esdrSellProduct.keyProductID.ToUpper(), dataSetProductID);
                        }
                        else
                        {
                            throw new Exception(String.Format(CONNECTOR_LOG_MESSAGE_ERROR_IMPORT, IMPORT_LABEL, recordCount));
                        }
                    }

                    // Parameter names run @param1, @param2 and so on. With two fields, the product
                    // ID becomes @param3.
                    int fieldPosition = 1;
                    foreach (ESDocumentDataSetRecordField recordField in this.updateRecordFields)
                    {
                        try
                        {
                            switch (recordField.fieldName)
                            {
                                case "keyProductID":
                                    sqlUpdateProductCommand.Parameters.AddWithValue("@param" + fieldPosition.ToString(), esdrSellProduct.keyProductID != null ? esdrSellProduct.keyProductID : recordField.defaultValue);
                                    break;
                                case "qtyAvailable":
                                    sqlUpdateProductCommand.Parameters.AddWithValue("@param" + fieldPosition.ToString(), esdrSellProduct.qtyAvailable);
                                    break;
                                case "stockAvailableSinceDate":
                                    sqlUpdateProductCommand.Parameters.AddWithValue("@param" + fieldPosition.ToString(), esdrSellProduct.stockAvailableSinceDate);
                                    break;
                                default:
                                    // This exception is caught just below and rethrown with the
                                    // record number and field name.
                                    throw new Exception("Unsupported stock quantity field.");
                            }
                            fieldPosition++;
                        }
                        catch (Exception e)
                        {
                            throw new Exception(String.Format(CONNECTOR_LOG_MESSAGE_ERROR_UPDATE_UNKNOWN_RECORD_FIELD, IMPORT_LABEL, e.Message, recordCount, recordField.fieldName));
                        }
                    }
                    // The product ID fills the final placeholder, in the WHERE clause.
                    sqlUpdateProductCommand.Parameters.AddWithValue("@param" + fieldPosition.ToString(), dataSetProductID);
                    if (sqlUpdateProductCommand.ExecuteNonQuery() > 0)
                    {
                        // Parameters are cleared only after success; a failure throws and ends the
                        // import anyway. Moving the key to productUpdatedKeys keeps the product
                        // from being inactivated later.
                        sqlUpdateProductCommand.Parameters.Clear();
                        productKeys.Remove(esdrSellProduct.keyProductID.ToUpper());
                        productUpdatedKeys.Add(esdrSellProduct.keyProductID.ToUpper(), dataSetProductID);
                    }
                    else
                    {
                        // Zero affected rows means no product row has that dataSetProductID.
                        throw new Exception(String.Format(CONNECTOR_LOG_MESSAGE_ERROR_UPDATE_UNKNOWN_RECORD_FIELD, IMPORT_LABEL, recordCount, dataSetProductID));
                    }
                }
            }
        }

        private void postRecordProcessing()
        {
            // Only a complete transfer inactivates absent products. Example: the database has A, B
            // and C and the document has A and D, so D is created, A and D are updated, and B and
            // C are inactivated. In other modes B and C keep isActive, but their isUpdated is
            // still 'N' from preRecordProcessing.
            if (dataTransferMode == ESDConstants.DATA_TRANSFER_MODE_COMPLETE)
            {
                try
                {
                    // Despite its name, the loop variable holds the dataSetProductID of each
                    // product not updated in this run.
                    foreach (int dataSetSellUnitID in productKeys.Values)
                    {
                        sqlInactivateProductCommand.Parameters.Clear();
                        sqlInactivateProductCommand.Parameters.AddWithValue("@param1", dataSetSellUnitID);
                        sqlInactivateProductCommand.ExecuteNonQuery();
                    }
                }
                catch (Exception e)
                {
                    throw new Exception(String.Format(CONNECTOR_LOG_MESSAGE_ERROR_DEACTIVATE_RECORDS, IMPORT_LABEL, e.Message), e);
                }
            }
        }
    }
}
