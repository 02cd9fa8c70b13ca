/*
 * Writes one customer account payment document into a SQLite database as a header row followed by
 * its line records, surcharges and surcharge taxes. Every write goes through one connection and
 * one transaction, so the whole document is committed together or rolled back. The header insert
 * runs first and can read back a generated key; the child rows then carry that key as their link
 * to the header. Surcharge inserts likewise read back each surcharge's internalID, which the
 * surcharge tax rows reuse. A single success flag decides commit or rollback, and the returned
 * ESDocument reports success only after a commit that did not throw.
 */
using ConnectorLibrary;
using EcommerceStandardsDocuments;
using System;
using System.Collections.Generic;
using System.Data.SQLite;

namespace AdaptorGeneric1
{
    internal partial class AdaptorDataSourceTypeSQLiteDB
    {
        /// <summary>
        /// Each mapping carries a prebuilt insert query, a field map and an optional
        /// select-record-ID query. The three child mappings are optional; a child mapping that is
        /// null, has no data source, is not SQLITE3 or points at a different data source than the
        /// header is skipped. The passed record objects are changed in place: keys and internalIDs
        /// read back from the database overwrite their fields, so the caller sees the new IDs
        /// afterwards.
        /// </summary>
        public static ESDocument importCustomerAccountPayment(AdaptorGeneric1 adaptor, ESDRecordCustomerAccountPayment esRecordCustomerAccountPayment, AdaptorDataMapping customerAccountPaymentImport, AdaptorDataMapping customerAccountPaymentRecordImport, AdaptorDataMapping customerAccountPaymentSurchargeImport, AdaptorDataMapping customerAccountPaymentSurchargeTaxImport)
        {
            // The result starts as an unknown-error document with message code 105 and an empty
            // detail. Only the final commit check turns it into success, so any path that neither
            // commits nor throws still returns this initial status and message.
            ESDocument importESDocument = new ESDocument(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Payment", 105, "", AdaptorDataSourceTypeSQLiteDB.DATA_SOURCE_INTERNAL_NAME));
            // Set to true only when every insert in the inner block affected exactly one row and
            // no exception was raised; it decides commit versus rollback and the final status.
            bool commit = false;
            // Cleared by any insert whose affected row count is not exactly 1. Once false, later
            // sections are skipped and the transaction is rolled back.
            bool exportToDataSourceSuccess = true;

            try
            {
                SQLiteCommand sqlDatareaderCommand;
                SQLiteDataReader sqlDatareader;
                // Starts empty so that the catch block can append the current query text even when
                // the failure happens before any query is assigned.
                string query = "";
                // Each child section checks this ID so that it writes only through this same
                // connection and transaction, never to another data source.
                int adaptorDataSourceID = customerAccountPaymentImport.adaptorDataSource.adaptorDataSourceID;
                // The cast assumes the header mapping's data source is the SQLite subtype; if it
                // is not, the cast throws and the outer catch reports message code 102.
                AdaptorDataSourceSQLiteDB documentDataSource = (AdaptorDataSourceSQLiteDB)customerAccountPaymentImport.adaptorDataSource;
                // Passed to every setOrderedInsertPrepareStatementField call, so header, record,
                // surcharge and tax inserts all use the same writing mode.
                bool usePreparedDataWritingStatements = documentDataSource.writeDataWithPreparedStatements;

                // The connection string is built from the data source's file path. Opening can
                // throw, for example on a bad path, and that is reported by the outer catch rather
                // than the inner one.
                SQLiteConnection sqlConn = new SQLiteConnection(getDatabaseConnectionString(documentDataSource.dataSourceFilePath));
                sqlConn.Open();
                // A single transaction covers all four sections. Commit or rollback happens after
                // the inner try/catch, so an exception in any insert still ends in a rollback.
                SQLiteTransaction sqlDataWriteTrans = sqlConn.BeginTransaction();

                try
                {
                    // The command is bound to both the connection and the transaction. Header
                    // inserts and the select-ID read that follows share this command.
                    sqlDatareaderCommand = new SQLiteCommand();
                    sqlDatareaderCommand.Connection = sqlConn;
                    sqlDatareaderCommand.Transaction = sqlDataWriteTrans;

                    //Header
                    query = customerAccountPaymentImport.builtDataQuery;
                    // Each entry pairs the field's position in the mapping's exportFieldMap with
                    // its name and value. The helper below uses the positions to put the values in
                    // the column order that the mapped insert query expects.
                    List<KeyValuePair<int, DataMappingImportField>> importfields = new List<KeyValuePair<int, DataMappingImportField>>();
                    // The header writes both internalID and keyCustomerAccountPaymentID as they
                    // arrive. keyCustomerAccountPaymentID may be replaced below by the ID read
                    // back after the insert.
                    importfields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentImport.exportFieldMap, "internalID"), new DataMappingImportField("internalID", esRecordCustomerAccountPayment.internalID)));
                    importfields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentImport.exportFieldMap, "keyCustomerAccountPaymentID"), new DataMappingImportField("keyCustomerAccountPaymentID", esRecordCustomerAccountPayment.keyCustomerAccountPaymentID)));

                    importfields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentImport.exportFieldMap, "paymentID"), new DataMappingImportField("paymentID", esRecordCustomerAccountPayment.paymentID)));
                    importfields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentImport.exportFieldMap, "paymentCode"), new DataMappingImportField("paymentCode", esRecordCustomerAccountPayment.paymentCode)));
                    importfields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentImport.exportFieldMap, "referenceNumber"), new DataMappingImportField("referenceNumber", esRecordCustomerAccountPayment.referenceNumber)));
                    importfields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentImport.exportFieldMap, "keyCustomerAccountID"), new DataMappingImportField("keyCustomerAccountID", esRecordCustomerAccountPayment.keyCustomerAccountID)));
                    importfields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentImport.exportFieldMap, "customerAccountCode"), new DataMappingImportField("customerAccountCode", esRecordCustomerAccountPayment.customerAccountCode)));
                    importfields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentImport.exportFieldMap, "eCommerceUserID"), new DataMappingImportField("eCommerceUserID", esRecordCustomerAccountPayment.eCommerceUserID)));
                    importfields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentImport.exportFieldMap, "eCommerceSystemID"), new DataMappingImportField("eCommerceSystemID", esRecordCustomerAccountPayment.eCommerceSystemID)));
                    importfields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentImport.exportFieldMap, "eCommerceUserName"), new DataMappingImportField("eCommerceUserName", esRecordCustomerAccountPayment.eCommerceUserName)));
                    importfields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentImport.exportFieldMap, "keyPaymentTypeID"), new DataMappingImportField("keyPaymentTypeID", esRecordCustomerAccountPayment.keyPaymentTypeID)));
                    importfields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentImport.exportFieldMap, "paymentMethod"), new DataMappingImportField("paymentMethod", esRecordCustomerAccountPayment.paymentMethod)));
                    importfields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentImport.exportFieldMap, "paymentAmount"), new DataMappingImportField("paymentAmount", esRecordCustomerAccountPayment.paymentAmount)));
                    importfields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentImport.exportFieldMap, "paymentReceipt"), new DataMappingImportField("paymentReceipt", esRecordCustomerAccountPayment.paymentReceipt)));
                    importfields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentImport.exportFieldMap, "paymentDate"), new DataMappingImportField("paymentDate", esRecordCustomerAccountPayment.paymentDate)));
                    importfields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentImport.exportFieldMap, "creationDate"), new DataMappingImportField("creationDate", esRecordCustomerAccountPayment.creationDate)));
                    importfields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentImport.exportFieldMap, "currencyCode"), new DataMappingImportField("currencyCode", esRecordCustomerAccountPayment.currencyCode)));
                    // query is passed by ref, so the helper may rewrite the prebuilt insert text
                    // as well as set values on the command. The rewritten text is what gets logged
                    // and executed next.
                    setOrderedInsertPrepareStatementField(sqlDatareaderCommand, customerAccountPaymentImport.exportFieldMap, importfields, usePreparedDataWritingStatements, ref query);

                    //Insert Header Levle
                    Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Payment", 108, query, AdaptorDataSourceTypeSQLiteDB.DATA_SOURCE_INTERNAL_NAME);
                    sqlDatareaderCommand.CommandText = query;
                    // Prepare is called after CommandText is set and before execution; the same
                    // order is repeated for every insert and select-ID query below.
                    sqlDatareaderCommand.Prepare();
                    // ExecuteNonQuery returns the number of rows the insert changed. Exactly one
                    // row is the only result treated as success.
                    int rowsAffected = sqlDatareaderCommand.ExecuteNonQuery();
                    // A count of 0 means nothing was written. A count above 1 also counts as
                    // failure, so a mapped query that touches several rows stops the import.
                    if (rowsAffected == 1)
                    {
                        // The select-record-ID query is optional. When it is blank, the header key
                        // stays as supplied in the incoming record.
                        if (!String.IsNullOrWhiteSpace(customerAccountPaymentImport.buildDataQuerySelectRecordIDQuery))
                        {
                            Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Payment", 108, customerAccountPaymentImport.buildDataQuerySelectRecordIDQuery, AdaptorDataSourceTypeSQLiteDB.DATA_SOURCE_INTERNAL_NAME);
                            sqlDatareaderCommand.CommandText = customerAccountPaymentImport.buildDataQuerySelectRecordIDQuery;
                            sqlDatareaderCommand.Prepare();
                            sqlDatareader = sqlDatareaderCommand.ExecuteReader();
                            if (sqlDatareader.Read())
                            {
                                // Only the first column of the first returned row is used,
                                // converted to a string. If no row comes back, the incoming key is
                                // kept. Child rows below read this field, so the header must be
                                // inserted before them.
                                esRecordCustomerAccountPayment.keyCustomerAccountPaymentID = sqlDatareader[0].ToString();
                            }
                            // The reader is closed before the command is reused. A new command is
                            // created for the records, but the reader still has to be closed
                            // first.
                            sqlDatareader.Close();
                        }
                    }
                    else
                    {
                        // No exception is thrown here. The flag alone makes every later section
                        // skip and the transaction roll back, and the result keeps its initial
                        // unknown-error status.
                        exportToDataSourceSuccess = false;
                    }

                    //CustomerAccountPayment - Records
                    if (exportToDataSourceSuccess && customerAccountPaymentRecordImport != null && customerAccountPaymentRecordImport.adaptorDataSource != null &&
                        customerAccountPaymentRecordImport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.SQLITE3 &&
                        customerAccountPaymentRecordImport.adaptorDataSource.adaptorDataSourceID == adaptorDataSourceID)
                    {
                        // A fresh command drops any values the header insert left on the old
                        // command, and it is bound to the same transaction.
                        sqlDatareaderCommand = new SQLiteCommand();
                        sqlDatareaderCommand.Connection = sqlConn;
                        sqlDatareaderCommand.Transaction = sqlDataWriteTrans;
                        // Line numbers are generated here from the position in the records list,
                        // starting at 1, rather than taken from the incoming records; the first
                        // record is written as lineNumber 1, the third as 3.
                        int lineNum = 0;
                        foreach (ESDRecordCustomerAccountPaymentRecord esRecordCustomerAccountPaymentRecord in esRecordCustomerAccountPayment.records)
                        {
                            lineNum += 1;
                            // The query is reset from the mapping on every pass, because the
                            // previous row's ref call may have rewritten it.
                            query = customerAccountPaymentRecordImport.builtDataQuery;
                            importfields = new List<KeyValuePair<int, DataMappingImportField>>();
                            // lineNumber is the only generated value in the record row; the other
                            // fields are copied from the record or, for the header key, from the
                            // payment.
                            importfields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentRecordImport.exportFieldMap, "lineNumber"), new DataMappingImportField("lineNumber", lineNum)));
                            // Links each record row to its header through the key captured after
                            // the header insert, or the incoming key when no select-ID query is
                            // configured.
                            importfields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentRecordImport.exportFieldMap, "keyCustomerAccountPaymentID"), new DataMappingImportField("keyCustomerAccountPaymentID", esRecordCustomerAccountPayment.keyCustomerAccountPaymentID)));
                            importfields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentRecordImport.exportFieldMap, "keyCustomerAccountPaymentRecordID"), new DataMappingImportField("keyCustomerAccountPaymentRecordID", esRecordCustomerAccountPaymentRecord.keyCustomerAccountPaymentRecordID)));
                            importfields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentRecordImport.exportFieldMap, "keyRecordID"), new DataMappingImportField("keyRecordID", esRecordCustomerAccountPaymentRecord.keyRecordID)));
                            importfields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentRecordImport.exportFieldMap, "recordID"), new DataMappingImportField("recordID", esRecordCustomerAccountPaymentRecord.recordID)));
                            importfields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentRecordImport.exportFieldMap, "amount"), new DataMappingImportField("amount", esRecordCustomerAccountPaymentRecord.amount)));
                            importfields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentRecordImport.exportFieldMap, "recordType"), new DataMappingImportField("recordType", esRecordCustomerAccountPaymentRecord.recordType)));
                            importfields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentRecordImport.exportFieldMap, "internalID"), new DataMappingImportField("internalID", esRecordCustomerAccountPaymentRecord.internalID)));
                            // The same ordering helper as the header, but driven by the record
                            // mapping's own field map and query.
                            setOrderedInsertPrepareStatementField(sqlDatareaderCommand, customerAccountPaymentRecordImport.exportFieldMap, importfields, usePreparedDataWritingStatements, ref query);

                            //Insert Record
                            Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Payment", 108, query, AdaptorDataSourceTypeSQLiteDB.DATA_SOURCE_INTERNAL_NAME);
                            sqlDatareaderCommand.CommandText = query;
                            sqlDatareaderCommand.Prepare();
                            // The insert result is kept in the shared rowsAffected variable and
                            // checked below, the same way as for the header.
                            rowsAffected = sqlDatareaderCommand.ExecuteNonQuery();
                            // Parameters are cleared right after the insert so that the select-ID
                            // query and the next record do not run with values left over from this
                            // row.
                            sqlDatareaderCommand.Parameters.Clear();

                            // When this check fails, the flag is cleared but the loop does not
                            // break. Remaining records are still inserted, and the rollback at the
                            // end undoes them.
                            if (rowsAffected == 1)
                            {
                                // This select-ID query comes from the record mapping, so records
                                // can read back IDs even when the header mapping has no such
                                // query.
                                if (!String.IsNullOrWhiteSpace(customerAccountPaymentRecordImport.buildDataQuerySelectRecordIDQuery))
                                {
                                    Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Payment", 108, customerAccountPaymentRecordImport.buildDataQuerySelectRecordIDQuery, AdaptorDataSourceTypeSQLiteDB.DATA_SOURCE_INTERNAL_NAME);
                                    sqlDatareaderCommand.CommandText = customerAccountPaymentRecordImport.buildDataQuerySelectRecordIDQuery;
                                    sqlDatareaderCommand.Prepare();
                                    sqlDatareader = sqlDatareaderCommand.ExecuteReader();
                                    sqlDatareaderCommand.Parameters.Clear();
                                    if (sqlDatareader.Read())
                                    {
                                        // The ID read back is stored in the record's internalID
                                        // and is not used by any later section.
                                        esRecordCustomerAccountPaymentRecord.internalID = sqlDatareader[0].ToString();
                                    }
                                    sqlDatareader.Close();
                                }
                            }
                            else
                            {
                                // Clearing the flag here skips the surcharge and tax sections and
                                // leads to a rollback.
                                exportToDataSourceSuccess = false;
                            }
                        }
                    }

                    //CustomerAccountPayment - Surcharges
                    if (exportToDataSourceSuccess && customerAccountPaymentSurchargeImport != null && customerAccountPaymentSurchargeImport.adaptorDataSource != null &&
                        customerAccountPaymentSurchargeImport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.SQLITE3 &&
                        customerAccountPaymentSurchargeImport.adaptorDataSource.adaptorDataSourceID == adaptorDataSourceID)
                    {
                        // The surcharge section runs under the same conditions as the records: the
                        // header and any earlier section succeeded, and the mapping targets the
                        // same SQLite data source.
                        sqlDatareaderCommand = new SQLiteCommand();
                        sqlDatareaderCommand.Connection = sqlConn;
                        // Unlike the header and record commands, this command is attached to the
                        // transaction only when the data source's writeDataWithTransactions
                        // setting is true.
                        if (documentDataSource.writeDataWithTransactions)
                        {
                            sqlDatareaderCommand.Transaction = sqlDataWriteTrans;
                        }
                        // This counter is written as surchargeLineNumber and numbers surcharges by
                        // list position starting at 1. The tax section recounts the same list in
                        // the same order, and its numbers must match these.
                        int lineNum = 0;
                        // Iterates the same surcharges list that the tax section walks later; both
                        // sections depend on that order.
                        foreach (ESDRecordAccountPaymentSurcharge esRecordCustomerAccountPaymentSurcharge in esRecordCustomerAccountPayment.surcharges)
                        {
                            lineNum += 1;
                            query = customerAccountPaymentSurchargeImport.builtDataQuery;
                            importfields = new List<KeyValuePair<int, DataMappingImportField>>();
                            // Each surcharge row is tied to the payment header key in the same way
                            // as the record rows.
                            importfields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentSurchargeImport.exportFieldMap, "keyCustomerAccountPaymentID"), new DataMappingImportField("keyCustomerAccountPaymentID", esRecordCustomerAccountPayment.keyCustomerAccountPaymentID)));
                            importfields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentSurchargeImport.exportFieldMap, "keySurchargeID"), new DataMappingImportField("keySurchargeID", esRecordCustomerAccountPaymentSurcharge.keySurchargeID)));
                            importfields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentSurchargeImport.exportFieldMap, "surchargeCode"), new DataMappingImportField("surchargeCode", esRecordCustomerAccountPaymentSurcharge.surchargeCode)));
                            importfields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentSurchargeImport.exportFieldMap, "surchargeLabel"), new DataMappingImportField("surchargeLabel", esRecordCustomerAccountPaymentSurcharge.surchargeLabel)));
                            importfields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentSurchargeImport.exportFieldMap, "surchargeDescription"), new DataMappingImportField("surchargeDescription", esRecordCustomerAccountPaymentSurcharge.surchargeDescription)));
                            importfields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentSurchargeImport.exportFieldMap, "language"), new DataMappingImportField("language", esRecordCustomerAccountPaymentSurcharge.language)));
                            importfields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentSurchargeImport.exportFieldMap, "priceExTax"), new DataMappingImportField("priceExTax", esRecordCustomerAccountPaymentSurcharge.priceExTax)));
                            importfields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentSurchargeImport.exportFieldMap, "priceIncTax"), new DataMappingImportField("priceIncTax", esRecordCustomerAccountPaymentSurcharge.priceIncTax)));
                            importfields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentSurchargeImport.exportFieldMap, "priceTax"), new DataMappingImportField("priceTax", esRecordCustomerAccountPaymentSurcharge.priceTax)));
                            importfields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentSurchargeImport.exportFieldMap, "priceUndiscountedExTax"), new DataMappingImportField("priceUndiscountedExTax", esRecordCustomerAccountPaymentSurcharge.priceUndiscountedExTax)));
                            importfields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentSurchargeImport.exportFieldMap, "priceUndiscountedIncTax"), new DataMappingImportField("priceUndiscountedIncTax", esRecordCustomerAccountPaymentSurcharge.priceUndiscountedIncTax)));
                            importfields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentSurchargeImport.exportFieldMap, "priceUndiscountedTax"), new DataMappingImportField("priceUndiscountedTax", esRecordCustomerAccountPaymentSurcharge.priceUndiscountedTax)));
                            // Counted separately from the record section's lineNum, so surcharge
                            // numbering always restarts at 1.
                            importfields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentSurchargeImport.exportFieldMap, "surchargeLineNumber"), new DataMappingImportField("surchargeLineNumber", lineNum)));
                            importfields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentSurchargeImport.exportFieldMap, "internalID"), new DataMappingImportField("internalID", esRecordCustomerAccountPaymentSurcharge.internalID)));
                            // The query is reset from the surcharge mapping on each pass, for the
                            // same reason as for records.
                            setOrderedInsertPrepareStatementField(sqlDatareaderCommand, customerAccountPaymentSurchargeImport.exportFieldMap, importfields, usePreparedDataWritingStatements, ref query);

                            //Insert Surcharge
                            Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Payment", 108, query, AdaptorDataSourceTypeSQLiteDB.DATA_SOURCE_INTERNAL_NAME);
                            sqlDatareaderCommand.CommandText = query;
                            sqlDatareaderCommand.Prepare();
                            rowsAffected = sqlDatareaderCommand.ExecuteNonQuery();
                            // Clearing here keeps this surcharge's values out of the select-ID
                            // query and the next surcharge insert.
                            sqlDatareaderCommand.Parameters.Clear();

                            if (rowsAffected == 1)
                            {
                                // When no select-ID query is configured, the surcharge's
                                // internalID stays as supplied. That incoming value is then what
                                // the tax rows use as their surcharge link.
                                if (!String.IsNullOrWhiteSpace(customerAccountPaymentSurchargeImport.buildDataQuerySelectRecordIDQuery))
                                {
                                    Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Payment", 108, customerAccountPaymentSurchargeImport.buildDataQuerySelectRecordIDQuery, AdaptorDataSourceTypeSQLiteDB.DATA_SOURCE_INTERNAL_NAME);
                                    sqlDatareaderCommand.CommandText = customerAccountPaymentSurchargeImport.buildDataQuerySelectRecordIDQuery;
                                    sqlDatareaderCommand.Prepare();
                                    sqlDatareader = sqlDatareaderCommand.ExecuteReader();
                                    sqlDatareaderCommand.Parameters.Clear();
                                    if (sqlDatareader.Read())
                                    {
                                        // The surcharge's internalID is overwritten on the shared
                                        // object. The tax section reads it back from the same
                                        // object as keyCustomerAccountPaymentSurchargeID, so
                                        // surcharges must be inserted before their taxes.
                                        esRecordCustomerAccountPaymentSurcharge.internalID = sqlDatareader[0].ToString();
                                    }
                                    sqlDatareader.Close();
                                }
                            }
                            else
                            {
                                // Failure here skips the tax section entirely and forces a
                                // rollback at the end.
                                exportToDataSourceSuccess = false;
                            }
                        }
                    }

                    //CustomerAccountPayment - Surcharge Taxes
                    if (exportToDataSourceSuccess && customerAccountPaymentSurchargeTaxImport != null && customerAccountPaymentSurchargeTaxImport.adaptorDataSource != null &&
                        customerAccountPaymentSurchargeTaxImport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.SQLITE3 &&
                        customerAccountPaymentSurchargeTaxImport.adaptorDataSource.adaptorDataSourceID == adaptorDataSourceID)
                    {
                        // The tax section needs the header, records and surcharges to have
                        // succeeded, plus the same same-data-source check on its own mapping.
                        sqlDatareaderCommand = new SQLiteCommand();
                        sqlDatareaderCommand.Connection = sqlConn;
                        // As with surcharges, the transaction is attached only when
                        // writeDataWithTransactions is true.
                        if (documentDataSource.writeDataWithTransactions)
                        {
                            sqlDatareaderCommand.Transaction = sqlDataWriteTrans;
                        }
                        // This counter advances once per surcharge, not once per tax. Every tax
                        // under the nth surcharge gets surchargeLineNumber n: with two surcharges
                        // where the first has two taxes and the second one, the rows get 1, 1, 2.
                        int lineNum = 0;
                        // Walks the surcharges again in the same order as the surcharge section,
                        // so lineNum here equals the surchargeLineNumber written for that
                        // surcharge.
                        foreach (ESDRecordAccountPaymentSurcharge esRecordCustomerAccountPaymentSurcharge in esRecordCustomerAccountPayment.surcharges)
                        {
                            lineNum += 1;
                            // A surcharge with an empty taxes list writes nothing but still
                            // advances lineNum, which keeps later numbers aligned.
                            foreach (ESDRecordAccountPaymentSurchargeTax esRecordCustomerAccountPaymentSurchargeTax in esRecordCustomerAccountPaymentSurcharge.taxes)
                            {
                                query = customerAccountPaymentSurchargeTaxImport.builtDataQuery;
                                importfields = new List<KeyValuePair<int, DataMappingImportField>>();
                                importfields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentSurchargeTaxImport.exportFieldMap, "keyCustomerAccountPaymentID"), new DataMappingImportField("keyCustomerAccountPaymentID", esRecordCustomerAccountPayment.keyCustomerAccountPaymentID)));
                                // Uses the surcharge's internalID, which the surcharge section may
                                // have replaced with the database-generated ID, as the foreign key
                                // for this tax row.
                                importfields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentSurchargeTaxImport.exportFieldMap, "keyCustomerAccountPaymentSurchargeID"), new DataMappingImportField("keyCustomerAccountPaymentSurchargeID", esRecordCustomerAccountPaymentSurcharge.internalID)));
                                importfields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentSurchargeTaxImport.exportFieldMap, "keyTaxcodeID"), new DataMappingImportField("keyTaxcodeID", esRecordCustomerAccountPaymentSurchargeTax.keyTaxcodeID)));
                                importfields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentSurchargeTaxImport.exportFieldMap, "taxcode"), new DataMappingImportField("taxcode", esRecordCustomerAccountPaymentSurchargeTax.taxcode)));
                                importfields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentSurchargeTaxImport.exportFieldMap, "taxcodeLabel"), new DataMappingImportField("taxcodeLabel", esRecordCustomerAccountPaymentSurchargeTax.taxcodeLabel)));
                                importfields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentSurchargeTaxImport.exportFieldMap, "taxRate"), new DataMappingImportField("taxRate", esRecordCustomerAccountPaymentSurchargeTax.taxRate)));
                                importfields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentSurchargeTaxImport.exportFieldMap, "language"), new DataMappingImportField("language", esRecordCustomerAccountPaymentSurchargeTax.language)));
                                importfields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentSurchargeTaxImport.exportFieldMap, "quantity"), new DataMappingImportField("quantity", esRecordCustomerAccountPaymentSurchargeTax.quantity)));
                                importfields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentSurchargeTaxImport.exportFieldMap, "priceTax"), new DataMappingImportField("priceTax", esRecordCustomerAccountPaymentSurchargeTax.priceTax)));
                                importfields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentSurchargeTaxImport.exportFieldMap, "priceTotalTax"), new DataMappingImportField("priceTotalTax", esRecordCustomerAccountPaymentSurchargeTax.priceTotalTax)));
                                importfields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentSurchargeTaxImport.exportFieldMap, "internalID"), new DataMappingImportField("internalID", esRecordCustomerAccountPaymentSurchargeTax.internalID)));
                                // Links the tax row to its surcharge a second time, by line
                                // number, using the per-surcharge counter above.
                                importfields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentSurchargeTaxImport.exportFieldMap, "surchargeLineNumber"), new DataMappingImportField("surchargeLineNumber", lineNum)));
                                setOrderedInsertPrepareStatementField(sqlDatareaderCommand, customerAccountPaymentSurchargeTaxImport.exportFieldMap, importfields, usePreparedDataWritingStatements, ref query);

                                //Insert Surcharge Tax
                                Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Payment", 108, query, AdaptorDataSourceTypeSQLiteDB.DATA_SOURCE_INTERNAL_NAME);
                                sqlDatareaderCommand.CommandText = query;
                                sqlDatareaderCommand.Prepare();
                                rowsAffected = sqlDatareaderCommand.ExecuteNonQuery();
                                // Parameters are cleared after the insert, so the select-ID query
                                // below and the next tax run without this row's values.
                                sqlDatareaderCommand.Parameters.Clear();

                                if (rowsAffected == 1)
                                {
                                    // Optional per mapping, as in the other sections. Without it
                                    // the tax's internalID keeps its incoming value.
                                    if (!String.IsNullOrWhiteSpace(customerAccountPaymentSurchargeTaxImport.buildDataQuerySelectRecordIDQuery))
                                    {
                                        Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Payment", 108, customerAccountPaymentSurchargeTaxImport.buildDataQuerySelectRecordIDQuery, AdaptorDataSourceTypeSQLiteDB.DATA_SOURCE_INTERNAL_NAME);
                                        sqlDatareaderCommand.CommandText = customerAccountPaymentSurchargeTaxImport.buildDataQuerySelectRecordIDQuery;
                                        sqlDatareaderCommand.Prepare();
                                        sqlDatareader = sqlDatareaderCommand.ExecuteReader();
                                        if (sqlDatareader.Read())
                                        {
                                            // The database-generated ID replaces the tax object's
                                            // internalID for the caller to see; nothing later in
                                            // this method reads it.
                                            esRecordCustomerAccountPaymentSurchargeTax.internalID = sqlDatareader[0].ToString();
                                        }
                                        sqlDatareader.Close();
                                    }
                                }
                                else
                                {
                                    // Taxes remaining in the loops are still inserted, but the
                                    // cleared flag prevents the commit.
                                    exportToDataSourceSuccess = false;
                                }
                            }
                        }
                    }

                    // Reached only without an exception. The flag is still false if any section's
                    // insert reported a row count other than 1.
                    if (exportToDataSourceSuccess)
                    {
                        commit = true;
                    }
                }
                catch (Exception e)
                {
                    // The detail includes the failing query text (or empty if none was assigned)
                    // after the exception message, under message code 3. This replaces the initial
                    // message.
                    importESDocument.message = Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Payment", 3, e.Message + " Query: " + query, AdaptorDataSourceTypeSQLiteDB.DATA_SOURCE_INTERNAL_NAME);
                    // Any exception during the inserts is reported with the
                    // incorrect-configuration status, and commit stays false.
                    importESDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                }

                // Runs after the inner catch, so it applies both to normal completion and to a
                // caught insert exception.
                if (commit)
                {
                    sqlDataWriteTrans.Commit();
                }
                else
                {
                    // Undoes every write made through this transaction, including header and child
                    // rows that had already succeeded.
                    sqlDataWriteTrans.Rollback();
                }
                // The connection is closed here only when commit or rollback returns normally. If
                // either throws, control goes to the outer catch without reaching this line.
                sqlConn.Close();

            }
            catch (Exception sqlE)
            {
                // Catches failures outside the insert block: the data source cast, opening the
                // connection, starting the transaction, and the commit or rollback itself. These
                // are reported with code 102 and the exception message alone.
                importESDocument.message = Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Payment", 102, sqlE.Message, AdaptorDataSourceTypeSQLiteDB.DATA_SOURCE_INTERNAL_NAME);
                importESDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                // Set again because this catch can be reached after commit was already true, when
                // Commit itself threw. That keeps the final check from reporting success.
                commit = false;
            }

            // Success is reported only when the commit ran without throwing. Otherwise the status
            // set by a catch block, or the initial unknown-error status, is returned.
            if (commit)
            {
                importESDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            // The message stays as set in the constructor unless a catch replaced it, so a
            // successful import returns the code 105 message with a success status.
            return importESDocument;
        }
    }
}
