/*
 * Writes one customer account payment into a SQL Server database: the payment header, its payment
 * records, its surcharges and each surcharge's taxes, using the insert queries and field maps from
 * four data mappings. It returns an ESDocument whose status reports the outcome. The header row is
 * inserted first over one connection opened from the header mapping's data source. If that mapping
 * has an ID query, the key it reads back replaces the payment's key, so every child row inserted
 * later carries the database's key. Child tables are written only when their mapping uses that
 * same SQL Server data source. Every insert must affect exactly one row, and with transactions
 * enabled the whole set is committed or rolled back together.
 */
using System;
using System.Data.SqlClient;
using ConnectorLibrary;
using EcommerceStandardsDocuments;

namespace AdaptorGeneric1
{
    //#########################################################################################################
    // MSSQLServer
    //#########################################################################################################
    public partial class AdaptorDataSourceTypeMSSQLServer
    {
        //##########################################################
        //##########################################################
        // Transaction Management
        //##########################################################
        //##########################################################

        //######################################################################################################
        // Imported ESD to eCommerce Platform Database
        //######################################################################################################

        //==========================================================================================================
        // Import Customer Account Payment
        //==========================================================================================================
        public static ESDocument importCustomerAccountPayment(AdaptorGeneric1 adaptor, ESDRecordCustomerAccountPayment esRecordCustomerAccountPayment, AdaptorDataMapping customerAccountPaymentImport, AdaptorDataMapping customerAccountPaymentRecordImport, AdaptorDataMapping customerAccountPaymentSurchargeImport, AdaptorDataMapping customerAccountPaymentSurchargeTaxImport)
        {
            // The document starts out as an unknown-error result carrying the import-start
            // message. It keeps that state unless a catch block replaces it or the import succeeds
            // at the end.
            ESDocument esDocument;
            esDocument = new ESDocument(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Payment", WebResultConstants.DATA_SOURCE_IMPORT_START_CODE, "", DATA_SOURCE_INTERNAL_NAME));

            // success is the overall result and decides commit versus rollback. tableSuccess
            // starts true and is cleared by any insert that does not affect exactly one row.
            bool success = false;
            // Once tableSuccess is false, every later child-table block is skipped, because each
            // block's condition tests it first.
            bool tableSuccess = true;

            try
            {
                SqlCommand importCommand;
                SqlDataReader readImport;

                // Stays null when transactions are turned off. It is only used inside the
                // writeDataWithTransactions checks, so a null value is never touched.
                SqlTransaction writeTransaction = null;
                // Declared outside the inner try so the inner catch can append the last command
                // text it built to the error message.
                string importCommandText = "";

                // Kept so each child mapping can be checked against it. A child table is written
                // only when its data source ID equals this one, because child rows reuse this
                // connection and transaction.
                int adaptorCustomerAccountPaymentImportDataSourceID = customerAccountPaymentImport.adaptorDataSource.adaptorDataSourceID;

                // The header mapping's data source must really be an AdaptorDataSourceMSSQLServer.
                // Any other type makes this cast throw, and the outer catch reports that as an
                // incorrect-configuration error.
                AdaptorDataSourceMSSQLServer importAdaptorDataSourceMSSQLServer = (AdaptorDataSourceMSSQLServer)customerAccountPaymentImport.adaptorDataSource;

                // This flag comes from the header data source and is passed to every field call
                // below, including those for the child tables.
                bool preparedStatementImport = importAdaptorDataSourceMSSQLServer.writeDataWithPreparedStatements;

                // The connection string is built only from the header data source's location,
                // database name, user name and password. These are SQL Server login credentials,
                // since integrated security is never set.
                SqlConnectionStringBuilder sqlConnectionStringBuilder = new SqlConnectionStringBuilder();
                sqlConnectionStringBuilder.DataSource = importAdaptorDataSourceMSSQLServer.dataSourceLocation;
                sqlConnectionStringBuilder.InitialCatalog = importAdaptorDataSourceMSSQLServer.dataSourceName;
                sqlConnectionStringBuilder.UserID = importAdaptorDataSourceMSSQLServer.dataSourceUserName;
                sqlConnectionStringBuilder.Password = importAdaptorDataSourceMSSQLServer.dataSourceUserPassword;

                // One connection serves all four tables. It is opened here and closed only after
                // the commit or rollback further down.
                SqlConnection importSqlConnection = new SqlConnection(sqlConnectionStringBuilder.ConnectionString);
                importSqlConnection.Open();

                // With transactions off, SQL Server commits each statement as it runs, so a
                // failure part-way leaves the rows already inserted in place.
                if (importAdaptorDataSourceMSSQLServer.writeDataWithTransactions)
                {
                    writeTransaction = importSqlConnection.BeginTransaction();
                }

                // The inner try catches failures while statements are built and run, so the
                // commit-or-rollback step and the connection close below still run afterwards.
                try
                {
                    // A command whose connection has an open transaction must have that
                    // transaction assigned, otherwise ADO.NET refuses to execute it.
                    importCommand = new SqlCommand();
                    importCommand.Connection = importSqlConnection;

                    if (importAdaptorDataSourceMSSQLServer.writeDataWithTransactions)
                    {
                        importCommand.Transaction = writeTransaction;
                    }
                    
                    //#####################################################################################

                    importCommandText = customerAccountPaymentImport.builtDataQuery;

                    // For each statement the command text restarts from the mapping's
                    // builtDataQuery. Each field call receives the field map, a field name and a
                    // value, and may rewrite the text through the ref argument.
                    setInsertPrepareStatementField(importCommand, customerAccountPaymentImport.exportFieldMap, "internalID", esRecordCustomerAccountPayment.internalID, preparedStatementImport, ref importCommandText);
                    // This is the key as it arrived in the record. If the header mapping has an ID
                    // query, the key read back after the insert overwrites it.
                    setInsertPrepareStatementField(importCommand, customerAccountPaymentImport.exportFieldMap, "keyCustomerAccountPaymentID", esRecordCustomerAccountPayment.keyCustomerAccountPaymentID, preparedStatementImport, ref importCommandText);
                    setInsertPrepareStatementField(importCommand, customerAccountPaymentImport.exportFieldMap, "paymentID", esRecordCustomerAccountPayment.paymentID, preparedStatementImport, ref importCommandText);
                    setInsertPrepareStatementField(importCommand, customerAccountPaymentImport.exportFieldMap, "paymentCode", esRecordCustomerAccountPayment.paymentCode, preparedStatementImport, ref importCommandText);
                    setInsertPrepareStatementField(importCommand, customerAccountPaymentImport.exportFieldMap, "referenceNumber", esRecordCustomerAccountPayment.referenceNumber, preparedStatementImport, ref importCommandText);

                    setInsertPrepareStatementField(importCommand, customerAccountPaymentImport.exportFieldMap, "keyCustomerAccountID", esRecordCustomerAccountPayment.keyCustomerAccountID, preparedStatementImport, ref importCommandText);
                    setInsertPrepareStatementField(importCommand, customerAccountPaymentImport.exportFieldMap, "customerAccountCode", esRecordCustomerAccountPayment.customerAccountCode, preparedStatementImport, ref importCommandText);
                    setInsertPrepareStatementField(importCommand, customerAccountPaymentImport.exportFieldMap, "eCommerceUserID", esRecordCustomerAccountPayment.eCommerceUserID, preparedStatementImport, ref importCommandText);
                    setInsertPrepareStatementField(importCommand, customerAccountPaymentImport.exportFieldMap, "eCommerceSystemID", esRecordCustomerAccountPayment.eCommerceSystemID, preparedStatementImport, ref importCommandText);
                    setInsertPrepareStatementField(importCommand, customerAccountPaymentImport.exportFieldMap, "eCommerceUserName", esRecordCustomerAccountPayment.eCommerceUserName, preparedStatementImport, ref importCommandText);

                    setInsertPrepareStatementField(importCommand, customerAccountPaymentImport.exportFieldMap, "keyPaymentTypeID", esRecordCustomerAccountPayment.keyPaymentTypeID, preparedStatementImport, ref importCommandText);
                    setInsertPrepareStatementField(importCommand, customerAccountPaymentImport.exportFieldMap, "paymentMethod", esRecordCustomerAccountPayment.paymentMethod, preparedStatementImport, ref importCommandText);
                    setInsertPrepareStatementField(importCommand, customerAccountPaymentImport.exportFieldMap, "paymentAmount", esRecordCustomerAccountPayment.paymentAmount, preparedStatementImport, ref importCommandText);
                    setInsertPrepareStatementField(importCommand, customerAccountPaymentImport.exportFieldMap, "paymentReceipt", esRecordCustomerAccountPayment.paymentReceipt, preparedStatementImport, ref importCommandText);
                    setInsertPrepareStatementField(importCommand, customerAccountPaymentImport.exportFieldMap, "paymentDate", esRecordCustomerAccountPayment.paymentDate, preparedStatementImport, ref importCommandText);
                    setInsertPrepareStatementField(importCommand, customerAccountPaymentImport.exportFieldMap, "creationDate", esRecordCustomerAccountPayment.creationDate, preparedStatementImport, ref importCommandText);
                    setInsertPrepareStatementField(importCommand, customerAccountPaymentImport.exportFieldMap, "currencyCode", esRecordCustomerAccountPayment.currencyCode, preparedStatementImport, ref importCommandText);

                    // The returned message is not kept. The call reports the final command text
                    // just before it runs.
                    Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Payment", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, importCommandText, DATA_SOURCE_INTERNAL_NAME);

                    importCommand.CommandText = importCommandText;
                    // Prepare is called here whether or not preparedStatementImport is set.
                    importCommand.Prepare();
                    // ExecuteNonQuery returns the number of rows the insert affected. Only exactly
                    // 1 counts as success, so 0 or 2 rows both fail the header.
                    int recordAffectedCount = importCommand.ExecuteNonQuery();

                    if (recordAffectedCount == 1)
                    {
                        // The ID query is optional: a null, empty or whitespace-only query skips
                        // reading back the key.
                        if (!string.IsNullOrWhiteSpace(customerAccountPaymentImport.buildDataQuerySelectRecordIDQuery))
                        {
                            Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Payment", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, customerAccountPaymentImport.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);

                            // It runs on the same command, and so inside the same transaction,
                            // which lets it see the row just inserted before any commit.
                            importCommand.CommandText = customerAccountPaymentImport.buildDataQuerySelectRecordIDQuery;
                            importCommand.Prepare();
                            // Only the first column of the first row is used. If the query returns
                            // no row, the payment keeps the key it arrived with.
                            readImport = importCommand.ExecuteReader();
                            if (readImport.Read())
                            {
                                // Overwriting the payment's key here is what links child rows to
                                // the header. The records, surcharge and tax blocks all pass this
                                // value as keyCustomerAccountPaymentID, so they must run after
                                // this step.
                                esRecordCustomerAccountPayment.keyCustomerAccountPaymentID = readImport[0].ToString();
                            }
                            // The reader must be closed before the connection runs another
                            // command, because a SqlConnection allows only one open reader by
                            // default.
                            readImport.Close();
                        }
                    }
                    else
                    {
                        // When the header insert fails, tableSuccess is false and none of the
                        // three child-table blocks runs.
                        tableSuccess = false;
                    }

                    //#####################################################################################
                    if (tableSuccess && customerAccountPaymentRecordImport != null && customerAccountPaymentRecordImport.adaptorDataSource != null && customerAccountPaymentRecordImport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER && customerAccountPaymentRecordImport.adaptorDataSource.adaptorDataSourceID == adaptorCustomerAccountPaymentImportDataSourceID)
                    {
                        // This block is entered only if the header succeeded and the records
                        // mapping exists, is SQL Server typed, and uses the header's data source
                        // ID. Otherwise payment records are silently not written and success is
                        // not affected.
                        importCommand = new SqlCommand();
                        importCommand.Connection = importSqlConnection;

                        if (importAdaptorDataSourceMSSQLServer.writeDataWithTransactions)
                        {
                            // The new command must be attached to the same transaction for the
                            // same reason as the header command.
                            importCommand.Transaction = writeTransaction;
                        }

                        // Counts records from 1 in list order. For example, three records are sent
                        // with lineNumber 1, 2 and 3.
                        int lineNumber = 0;
                        //------------------------------------------------------------------------------------
                        foreach (ESDRecordCustomerAccountPaymentRecord importRecord in esRecordCustomerAccountPayment.records)
                        {
                            lineNumber++;

                            //.................................................................................
                            importCommandText = customerAccountPaymentRecordImport.builtDataQuery;

                            setInsertPrepareStatementField(importCommand, customerAccountPaymentRecordImport.exportFieldMap, "lineNumber", lineNumber, preparedStatementImport, ref importCommandText);
                            // This is the header key, already replaced by the read-back value if
                            // the header's ID query ran.
                            setInsertPrepareStatementField(importCommand, customerAccountPaymentRecordImport.exportFieldMap, "keyCustomerAccountPaymentID", esRecordCustomerAccountPayment.keyCustomerAccountPaymentID, preparedStatementImport, ref importCommandText);

                            setInsertPrepareStatementField(importCommand, customerAccountPaymentRecordImport.exportFieldMap, "keyCustomerAccountPaymentRecordID", importRecord.keyCustomerAccountPaymentRecordID, preparedStatementImport, ref importCommandText);
                            setInsertPrepareStatementField(importCommand, customerAccountPaymentRecordImport.exportFieldMap, "keyRecordID", importRecord.keyRecordID, preparedStatementImport, ref importCommandText);
                            setInsertPrepareStatementField(importCommand, customerAccountPaymentRecordImport.exportFieldMap, "recordID", importRecord.recordID, preparedStatementImport, ref importCommandText);
                            setInsertPrepareStatementField(importCommand, customerAccountPaymentRecordImport.exportFieldMap, "amount", importRecord.amount, preparedStatementImport, ref importCommandText);
                            setInsertPrepareStatementField(importCommand, customerAccountPaymentRecordImport.exportFieldMap, "recordType", importRecord.recordType, preparedStatementImport, ref importCommandText);

                            // The record's incoming internalID is sent with the insert and then
                            // replaced below if an ID query is configured.
                            setInsertPrepareStatementField(importCommand, customerAccountPaymentRecordImport.exportFieldMap, "internalID", importRecord.internalID, preparedStatementImport, ref importCommandText);

                            Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Payment", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, importCommandText, DATA_SOURCE_INTERNAL_NAME);

                            importCommand.CommandText = importCommandText;
                            importCommand.Prepare();
                            recordAffectedCount = importCommand.ExecuteNonQuery();
                            // Clearing the parameters after each execution means the ID query and
                            // the next record's field calls start from an empty parameter set.
                            importCommand.Parameters.Clear();

                            if (recordAffectedCount == 1)
                            {
                                if (!string.IsNullOrWhiteSpace(customerAccountPaymentRecordImport.buildDataQuerySelectRecordIDQuery))
                                {
                                    Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Payment", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, customerAccountPaymentRecordImport.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);

                                    importCommand.CommandText = customerAccountPaymentRecordImport.buildDataQuerySelectRecordIDQuery;
                                    importCommand.Prepare();
                                    readImport = importCommand.ExecuteReader();
                                    importCommand.Parameters.Clear();
                                    if (readImport.Read())
                                    {
                                        // The database ID is written back into the record object,
                                        // so the caller sees it in the record it passed in.
                                        importRecord.internalID = readImport[0].ToString();
                                    }
                                    readImport.Close();
                                }
                            }
                            else
                            {
                                // A failed record does not stop the loop; later records are still
                                // inserted. However, success stays false, so with transactions on
                                // everything is rolled back.
                                tableSuccess = false;
                            }
                            //.................................................................................
                        }
                        //------------------------------------------------------------------------------------
                    }

                    //#####################################################################################
                    if (tableSuccess && customerAccountPaymentSurchargeImport != null && customerAccountPaymentSurchargeImport.adaptorDataSource != null && customerAccountPaymentSurchargeImport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER && customerAccountPaymentSurchargeImport.adaptorDataSource.adaptorDataSourceID == adaptorCustomerAccountPaymentImportDataSourceID)
                    {
                        // This block has the same gate as the payment records: it needs a prior
                        // success, a SQL Server mapping and the header's data source ID.
                        importCommand = new SqlCommand();
                        importCommand.Connection = importSqlConnection;

                        if (importAdaptorDataSourceMSSQLServer.writeDataWithTransactions)
                        {
                            importCommand.Transaction = writeTransaction;
                        }

                        // Numbers surcharges from 1 in list order. The tax block repeats this
                        // exact count, which is how tax rows match their surcharge.
                        int lineNumber = 0;
                        //------------------------------------------------------------------------------------
                        foreach (ESDRecordAccountPaymentSurcharge surchargeRecord in esRecordCustomerAccountPayment.surcharges)
                        {
                            lineNumber++;

                            //.................................................................................
                            importCommandText = customerAccountPaymentSurchargeImport.builtDataQuery;

                            // Each surcharge row is tied to the header through the key possibly
                            // read back after the header insert.
                            setInsertPrepareStatementField(importCommand, customerAccountPaymentSurchargeImport.exportFieldMap, "keyCustomerAccountPaymentID", esRecordCustomerAccountPayment.keyCustomerAccountPaymentID, preparedStatementImport, ref importCommandText);
                            setInsertPrepareStatementField(importCommand, customerAccountPaymentSurchargeImport.exportFieldMap, "keySurchargeID", surchargeRecord.keySurchargeID, preparedStatementImport, ref importCommandText);
                            setInsertPrepareStatementField(importCommand, customerAccountPaymentSurchargeImport.exportFieldMap, "surchargeCode", surchargeRecord.surchargeCode, preparedStatementImport, ref importCommandText);
                            setInsertPrepareStatementField(importCommand, customerAccountPaymentSurchargeImport.exportFieldMap, "surchargeLabel", surchargeRecord.surchargeLabel, preparedStatementImport, ref importCommandText);
                            setInsertPrepareStatementField(importCommand, customerAccountPaymentSurchargeImport.exportFieldMap, "surchargeDescription", surchargeRecord.surchargeDescription, preparedStatementImport, ref importCommandText);
                            setInsertPrepareStatementField(importCommand, customerAccountPaymentSurchargeImport.exportFieldMap, "language", surchargeRecord.language, preparedStatementImport, ref importCommandText);
                            setInsertPrepareStatementField(importCommand, customerAccountPaymentSurchargeImport.exportFieldMap, "priceExTax", surchargeRecord.priceExTax, preparedStatementImport, ref importCommandText);
                            setInsertPrepareStatementField(importCommand, customerAccountPaymentSurchargeImport.exportFieldMap, "priceIncTax", surchargeRecord.priceIncTax, preparedStatementImport, ref importCommandText);
                            setInsertPrepareStatementField(importCommand, customerAccountPaymentSurchargeImport.exportFieldMap, "priceTax", surchargeRecord.priceTax, preparedStatementImport, ref importCommandText);
                            setInsertPrepareStatementField(importCommand, customerAccountPaymentSurchargeImport.exportFieldMap, "priceUndiscountedExTax", surchargeRecord.priceUndiscountedExTax, preparedStatementImport, ref importCommandText);
                            setInsertPrepareStatementField(importCommand, customerAccountPaymentSurchargeImport.exportFieldMap, "priceUndiscountedIncTax", surchargeRecord.priceUndiscountedIncTax, preparedStatementImport, ref importCommandText);
                            setInsertPrepareStatementField(importCommand, customerAccountPaymentSurchargeImport.exportFieldMap, "priceUndiscountedTax", surchargeRecord.priceUndiscountedTax, preparedStatementImport, ref importCommandText);

                            // With two surcharges this sends 1 and then 2. The tax block sends the
                            // same numbers for the taxes of each surcharge.
                            setInsertPrepareStatementField(importCommand, customerAccountPaymentSurchargeImport.exportFieldMap, "surchargeLineNumber", lineNumber, preparedStatementImport, ref importCommandText);
                            setInsertPrepareStatementField(importCommand, customerAccountPaymentSurchargeImport.exportFieldMap, "internalID", surchargeRecord.internalID, preparedStatementImport, ref importCommandText);

                            Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Payment", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, importCommandText, DATA_SOURCE_INTERNAL_NAME);

                            importCommand.CommandText = importCommandText;
                            importCommand.Prepare();
                            recordAffectedCount = importCommand.ExecuteNonQuery();
                            // Clearing the parameters keeps this row's values off the ID query and
                            // off the next surcharge's insert.
                            importCommand.Parameters.Clear();

                            if (recordAffectedCount == 1)
                            {
                                if (!string.IsNullOrWhiteSpace(customerAccountPaymentSurchargeImport.buildDataQuerySelectRecordIDQuery))
                                {
                                    Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Payment", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, customerAccountPaymentSurchargeImport.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);

                                    importCommand.CommandText = customerAccountPaymentSurchargeImport.buildDataQuerySelectRecordIDQuery;
                                    importCommand.Prepare();
                                    readImport = importCommand.ExecuteReader();
                                    importCommand.Parameters.Clear();
                                    if (readImport.Read())
                                    {
                                        // The surcharge's internalID becomes the database ID here.
                                        // The tax block later sends it as
                                        // keyCustomerAccountPaymentSurchargeID, so surcharges must
                                        // be inserted before their taxes.
                                        surchargeRecord.internalID = readImport[0].ToString();
                                    }
                                    readImport.Close();
                                }
                            }
                            else
                            {
                                // As with records, a failed surcharge row lets the loop continue.
                                // It also blocks the tax block and overall success.
                                tableSuccess = false;
                            }
                            //.................................................................................
                        }
                        //------------------------------------------------------------------------------------
                    }

                    //#####################################################################################
                    if (tableSuccess && customerAccountPaymentSurchargeTaxImport != null && customerAccountPaymentSurchargeTaxImport.adaptorDataSource != null && customerAccountPaymentSurchargeTaxImport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER && customerAccountPaymentSurchargeTaxImport.adaptorDataSource.adaptorDataSourceID == adaptorCustomerAccountPaymentImportDataSourceID)
                    {
                        // This block has the same gate. It still loops over the surcharges even if
                        // the surcharge block was skipped; in that case each surcharge's
                        // internalID is the value it arrived with.
                        importCommand = new SqlCommand();
                        importCommand.Connection = importSqlConnection;

                        if (importAdaptorDataSourceMSSQLServer.writeDataWithTransactions)
                        {
                            importCommand.Transaction = writeTransaction;
                        }

                        // Counts surcharges, not taxes. For example, if surcharge A has two taxes
                        // and surcharge B has one, the tax rows get surchargeLineNumber 1, 1 and
                        // 2.
                        int lineNumber = 0;
                        //------------------------------------------------------------------------------------
                        foreach (ESDRecordAccountPaymentSurcharge surcharge in esRecordCustomerAccountPayment.surcharges)
                        {
                            // Increments once per surcharge, before its taxes are visited. A
                            // surcharge with no taxes still uses up a number, so the numbering
                            // stays in step with the surcharge rows.
                            lineNumber++;

                            // Every tax of a surcharge becomes one row. A surcharge with an empty
                            // tax list adds no rows.
                            foreach (ESDRecordAccountPaymentSurchargeTax taxRecord in surcharge.taxes)
                            {

                                //.................................................................................
                                importCommandText = customerAccountPaymentSurchargeTaxImport.builtDataQuery;

                                setInsertPrepareStatementField(importCommand, customerAccountPaymentSurchargeTaxImport.exportFieldMap, "keyCustomerAccountPaymentID", esRecordCustomerAccountPayment.keyCustomerAccountPaymentID, preparedStatementImport, ref importCommandText);
                                // This links the tax to its parent surcharge using the ID read
                                // back in the surcharge block, when that block ran with an ID
                                // query.
                                setInsertPrepareStatementField(importCommand, customerAccountPaymentSurchargeTaxImport.exportFieldMap, "keyCustomerAccountPaymentSurchargeID", surcharge.internalID, preparedStatementImport, ref importCommandText);
                                setInsertPrepareStatementField(importCommand, customerAccountPaymentSurchargeTaxImport.exportFieldMap, "keyTaxcodeID", taxRecord.keyTaxcodeID, preparedStatementImport, ref importCommandText);
                                setInsertPrepareStatementField(importCommand, customerAccountPaymentSurchargeTaxImport.exportFieldMap, "taxcode", taxRecord.taxcode, preparedStatementImport, ref importCommandText);
                                setInsertPrepareStatementField(importCommand, customerAccountPaymentSurchargeTaxImport.exportFieldMap, "taxcodeLabel", taxRecord.taxcodeLabel, preparedStatementImport, ref importCommandText);
                                setInsertPrepareStatementField(importCommand, customerAccountPaymentSurchargeTaxImport.exportFieldMap, "taxRate", taxRecord.taxRate, preparedStatementImport, ref importCommandText);

                                setInsertPrepareStatementField(importCommand, customerAccountPaymentSurchargeTaxImport.exportFieldMap, "language", taxRecord.language, preparedStatementImport, ref importCommandText);
                                setInsertPrepareStatementField(importCommand, customerAccountPaymentSurchargeTaxImport.exportFieldMap, "quantity", taxRecord.quantity, preparedStatementImport, ref importCommandText);
                                setInsertPrepareStatementField(importCommand, customerAccountPaymentSurchargeTaxImport.exportFieldMap, "priceTax", taxRecord.priceTax, preparedStatementImport, ref importCommandText);
                                setInsertPrepareStatementField(importCommand, customerAccountPaymentSurchargeTaxImport.exportFieldMap, "priceTotalTax", taxRecord.priceTotalTax, preparedStatementImport, ref importCommandText);

                                setInsertPrepareStatementField(importCommand, customerAccountPaymentSurchargeTaxImport.exportFieldMap, "internalID", taxRecord.internalID, preparedStatementImport, ref importCommandText);

                                // This is the same number the parent surcharge was given as
                                // surchargeLineNumber.
                                setInsertPrepareStatementField(importCommand, customerAccountPaymentSurchargeTaxImport.exportFieldMap, "surchargeLineNumber", lineNumber, preparedStatementImport, ref importCommandText);

                                Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Payment", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, importCommandText, DATA_SOURCE_INTERNAL_NAME);

                                importCommand.CommandText = importCommandText;
                                importCommand.Prepare();
                                recordAffectedCount = importCommand.ExecuteNonQuery();
                                // Clearing the parameters here keeps this tax's values off the
                                // next tax's insert.
                                importCommand.Parameters.Clear();

                                if (recordAffectedCount == 1)
                                {
                                    if (!string.IsNullOrWhiteSpace(customerAccountPaymentSurchargeTaxImport.buildDataQuerySelectRecordIDQuery))
                                    {
                                        Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Payment", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, customerAccountPaymentSurchargeTaxImport.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);

                                        importCommand.CommandText = customerAccountPaymentSurchargeTaxImport.buildDataQuerySelectRecordIDQuery;
                                        importCommand.Prepare();
                                        readImport = importCommand.ExecuteReader();
                                        if (readImport.Read())
                                        {
                                            // The tax record's internalID becomes the database ID
                                            // returned by the tax mapping's ID query.
                                            taxRecord.internalID = readImport[0].ToString();
                                        }
                                        readImport.Close();
                                    }
                                }
                                else
                                {
                                    // A failed tax insert leaves success false, which rolls back
                                    // every table when transactions are on.
                                    tableSuccess = false;
                                }
                                //.................................................................................
                            }
                        }
                        //------------------------------------------------------------------------------------
                    }

                    // It is reached only if no exception was thrown. success becomes true only
                    // when every insert that ran affected exactly one row.
                    if (tableSuccess)
                    {
                        success = true;
                    }
                }
                catch (Exception ex)
                {
                    // The message includes the last command text built, so the failing statement
                    // can be identified. success stays false, which leads to the rollback below.
                    esDocument.message = Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Payment", 3, ex.Message + " Query: " + importCommandText, DATA_SOURCE_INTERNAL_NAME);
                    esDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                }

                // Commit or rollback covers every table together. With transactions off there is
                // nothing to undo, and inserts that already ran stay in place.
                if (importAdaptorDataSourceMSSQLServer.writeDataWithTransactions)
                {
                    if (success)
                    {
                        writeTransaction.Commit();
                    }
                    else
                    {
                        writeTransaction.Rollback();
                    }
                }

                // The connection closes only after the transaction has been settled.
                importSqlConnection.Close();
            }
            catch (Exception ex)
            {
                // This catch covers failures outside the inner try, such as the cast, opening the
                // connection, beginning the transaction, or the commit or rollback itself.
                esDocument.message = Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Payment", 102, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                esDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                // Resetting success matters when the commit throws after success was already set
                // to true; without it, a failed commit would be reported as a success.
                success = false;
            }

            //==========================================================================================
            if (success)
            {
                // The success status replaces the initial unknown-error status only here. Every
                // failure path returns the document with an error status.
                esDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            // The caller gets the status document. The database IDs read back are also written
            // into the record objects passed in.
            return esDocument;
        }

    }//end of class AdaptorDataSourceTypeMSSQLServer
}
