/*
 * Writes one customer account payment and its child rows into an ODBC data source inside a single
 * transaction, using the insert queries held by the supplied data mappings. The header row is
 * inserted first, and its generated key can be read back so that payment record, surcharge and
 * surcharge tax rows all carry it. Surcharges are inserted before their taxes because each tax row
 * uses its surcharge's read-back ID. A child section runs only when its mapping exists and points
 * at the header's ODBC data source, and a shared flag skips later sections once an insert reports
 * a row count other than one. The transaction is committed only when every section that ran
 * finished without an exception and with one row per insert; otherwise it is rolled back, and the
 * outcome is reported through the returned ESDocument's status and message.
 */
using ConnectorLibrary;
using EcommerceStandardsDocuments;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.Odbc;

namespace AdaptorGeneric1
{
    public partial class AdaptorDataSourceTypeODBC
    {
        /// <summary>
        /// The header mapping must be non-null and use an ODBC data source. The record, surcharge
        /// and surcharge tax mappings may be null, which just skips their section. Failures raised
        /// inside the outer try are reported in the returned document rather than thrown to the
        /// caller. The payment object and its children are changed in place when generated IDs are
        /// read back.
        /// </summary>
        public static ESDocument importCustomerAccountPayment(AdaptorGeneric1 adaptor, ESDRecordCustomerAccountPayment esRecordCustomerAccountPayment, AdaptorDataMapping customerAccountPaymentImport, AdaptorDataMapping customerAccountPaymentRecordImport, AdaptorDataMapping customerAccountPaymentSurchargeImport, AdaptorDataMapping customerAccountPaymentSurchargeTaxImport)
        {
            // The document starts as an unknown error and is only switched to success at the very
            // end. Any path that neither throws nor completes every section, such as an insert
            // affecting zero rows, returns this initial status and message unchanged.
            ESDocument returnDoc = new ESDocument(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Payment", 105, "", DATA_SOURCE_INTERNAL_NAME));
            // success decides both commit versus rollback and the final status, and is set only
            // after all sections have finished.
            bool success = false;
            // continueExecute turns false as soon as any insert affects a row count other than 1.
            // Each later section checks it before starting.
            bool continueExecute = true;
            try
            {
                // The command and reader variables are reused: each section assigns a new command,
                // and each select-ID step assigns a new reader.
                OdbcCommand odbcCommand;
                OdbcDataReader odbcDataReader;

                // query is declared outside the inner try so that the inner catch can append the
                // last statement text assigned to it to the error message.
                String query = "";

                // The header mapping's data source ID is the value every child mapping must match,
                // because all sections share the single connection opened here from the header's
                // data source.
                int sourceDataSourceID = customerAccountPaymentImport.adaptorDataSource.adaptorDataSourceID;
                // The cast assumes the header mapping is ODBC. Any other data source type throws
                // here, before a connection exists, and the outer catch reports it.
                AdaptorDataSourceODBC adaptorDataSource = (AdaptorDataSourceODBC)customerAccountPaymentImport.adaptorDataSource;
                // The flag is only passed on to setOrderedInsertPrepareStatementField for each
                // insert; nothing else in this method reads it.
                Boolean prepareStatementsOnly = adaptorDataSource.writeDataWithPreparedStatements;
                // If building or opening the connection fails, no transaction exists yet, and the
                // outer catch builds the error message from the exception text alone, with no
                // query.
                OdbcConnection connection = new OdbcConnection(getODBCConnectionString(adaptorDataSource.dataSourceName, adaptorDataSource.dataSourceUserName, adaptorDataSource.dataSourceUserPassword));
                connection.Open();
                // One transaction covers the whole payment. The header and record commands always
                // join it. The surcharge and surcharge tax commands join it as well.
                OdbcTransaction trans = connection.BeginTransaction();

                // Exceptions from any statement land in the inner catch, which leaves success
                // false so the transaction is rolled back below. The outer catch only sees setup
                // failures and failures of commit, rollback or close.
                try
                {
                    //***************** Customer Account Payment Header Import ***************

                    odbcCommand = new OdbcCommand();
                    odbcCommand.Connection = connection;
                    odbcCommand.Transaction = trans;
                    // Each insert starts again from the mapping's builtDataQuery. The helper
                    // receives query by ref and may rewrite it, so reassigning here keeps one
                    // statement's changes from carrying into the next.
                    query = customerAccountPaymentImport.builtDataQuery;
                    // Each entry pairs the position that getFieldMappingPos returns for a field
                    // name in exportFieldMap with that field's name and value. The helper receives
                    // both the map and these pairs.
                    List<KeyValuePair<int, DataMappingImportField>> dataMapFields = new List<KeyValuePair<int, DataMappingImportField>>();

                    dataMapFields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentImport.exportFieldMap, "internalID"), new DataMappingImportField("internalID", esRecordCustomerAccountPayment.internalID)));
                    // The key is sent as the caller supplied it. It may be replaced after the
                    // insert by the value the select-ID query reads back.
                    dataMapFields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentImport.exportFieldMap, "keyCustomerAccountPaymentID"), new DataMappingImportField("keyCustomerAccountPaymentID", esRecordCustomerAccountPayment.keyCustomerAccountPaymentID)));
                    dataMapFields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentImport.exportFieldMap, "paymentID"), new DataMappingImportField("paymentID", esRecordCustomerAccountPayment.paymentID)));
                    dataMapFields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentImport.exportFieldMap, "paymentCode"), new DataMappingImportField("paymentCode", esRecordCustomerAccountPayment.paymentCode)));
                    dataMapFields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentImport.exportFieldMap, "referenceNumber"), new DataMappingImportField("referenceNumber", esRecordCustomerAccountPayment.referenceNumber)));
                    dataMapFields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentImport.exportFieldMap, "keyCustomerAccountID"), new DataMappingImportField("keyCustomerAccountID", esRecordCustomerAccountPayment.keyCustomerAccountID)));
                    dataMapFields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentImport.exportFieldMap, "customerAccountCode"), new DataMappingImportField("customerAccountCode", esRecordCustomerAccountPayment.customerAccountCode)));
                    dataMapFields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentImport.exportFieldMap, "eCommerceUserID"), new DataMappingImportField("eCommerceUserID", esRecordCustomerAccountPayment.eCommerceUserID)));
                    dataMapFields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentImport.exportFieldMap, "eCommerceSystemID"), new DataMappingImportField("eCommerceSystemID", esRecordCustomerAccountPayment.eCommerceSystemID)));
                    dataMapFields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentImport.exportFieldMap, "eCommerceUserName"), new DataMappingImportField("eCommerceUserName", esRecordCustomerAccountPayment.eCommerceUserName)));
                    dataMapFields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentImport.exportFieldMap, "keyPaymentTypeID"), new DataMappingImportField("keyPaymentTypeID", esRecordCustomerAccountPayment.keyPaymentTypeID)));
                    dataMapFields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentImport.exportFieldMap, "paymentMethod"), new DataMappingImportField("paymentMethod", esRecordCustomerAccountPayment.paymentMethod)));
                    dataMapFields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentImport.exportFieldMap, "paymentAmount"), new DataMappingImportField("paymentAmount", esRecordCustomerAccountPayment.paymentAmount)));
                    dataMapFields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentImport.exportFieldMap, "paymentReceipt"), new DataMappingImportField("paymentReceipt", esRecordCustomerAccountPayment.paymentReceipt)));
                    dataMapFields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentImport.exportFieldMap, "paymentDate"), new DataMappingImportField("paymentDate", esRecordCustomerAccountPayment.paymentDate)));
                    dataMapFields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentImport.exportFieldMap, "creationDate"), new DataMappingImportField("creationDate", esRecordCustomerAccountPayment.creationDate)));
                    dataMapFields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentImport.exportFieldMap, "currencyCode"), new DataMappingImportField("currencyCode", esRecordCustomerAccountPayment.currencyCode)));
                    // The ref query may come back altered, and the altered text is what gets
                    // logged and executed next.
                    setOrderedInsertPrepareStatementField(odbcCommand,customerAccountPaymentImport.exportFieldMap, dataMapFields, prepareStatementsOnly, ref query);

                    // The returned message is discarded here. Every statement logged in this
                    // method uses this same code, each time with the exact text about to run.
                    Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Payment", 108, query, DATA_SOURCE_INTERNAL_NAME);
                    odbcCommand.CommandText = query;
                    odbcCommand.Prepare();
                    // ExecuteNonQuery returns the affected row count, which is then compared with
                    // exactly 1.
                    int result = odbcCommand.ExecuteNonQuery();
                    // Clearing the parameters before the command is reused stops the insert's
                    // parameters from being bound to the select-ID query that may run next on this
                    // same command object.
                    odbcCommand.Parameters.Clear();

                    //If successful, then we want to retrieve the key customer account payment ID
                    if (result == 1)
                    {
                        //If we have set the query to retreive the keyCustomerAccountPaymentID
                        if (!string.IsNullOrWhiteSpace(customerAccountPaymentImport.buildDataQuerySelectRecordIDQuery))
                        {
                            Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Payment", 108, customerAccountPaymentImport.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);
                            // The select-ID query runs on the same connection and transaction
                            // right after the insert, so it can see the row just written. Its text
                            // comes straight from the mapping and never passes through the helper
                            // or into query.
                            odbcCommand.CommandText = customerAccountPaymentImport.buildDataQuerySelectRecordIDQuery;
                            odbcCommand.Prepare();
                            odbcDataReader = odbcCommand.ExecuteReader();
                            // Only the first column of the first row is used. If no row comes
                            // back, keyCustomerAccountPaymentID keeps the caller's value.
                            if (odbcDataReader.Read())
                            {
                                // A NULL column becomes an empty string through DBNull.ToString.
                                // The key is written onto the caller's object, so it stays set
                                // even if the transaction is later rolled back.
                                esRecordCustomerAccountPayment.keyCustomerAccountPaymentID = odbcDataReader[0].ToString();
                            }
                            // The reader is closed before any further command runs on this
                            // connection.
                            odbcDataReader.Close();
                        }
                    }
                    else
                    {
                        // Examples of a count other than 1 are 0 rows, or -1, which ADO.NET
                        // reports for statements that are not inserts, updates or deletes. Either
                        // one skips every later section and causes a rollback. Because no
                        // exception is raised, the caller gets the initial unknown-error status.
                        continueExecute = false;
                    }

                    //***************** Customer Account Payment Record Import ***************

                    if (continueExecute && customerAccountPaymentRecordImport != null && customerAccountPaymentRecordImport.adaptorDataSource != null && customerAccountPaymentRecordImport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.ODBC && customerAccountPaymentRecordImport.adaptorDataSource.adaptorDataSourceID == sourceDataSourceID)
                    {
                        // The record section runs only when its mapping exists, has a data source,
                        // that source is ODBC, and its ID equals the header's. Otherwise no
                        // records are written, yet the payment can still commit. One new command
                        // serves every record in the loop.
                        odbcCommand = new OdbcCommand();
                        odbcCommand.Connection = connection;
                        odbcCommand.Transaction = trans;
                        int lineCount = 0;
                        // A null records list throws here, which the inner catch turns into a
                        // rollback. An empty list writes nothing and leaves continueExecute
                        // unchanged.
                        foreach (ESDRecordCustomerAccountPaymentRecord esRecordCustomerAccountPaymentRecord in esRecordCustomerAccountPayment.records)
                        {
                            lineCount++;

                            query = customerAccountPaymentRecordImport.builtDataQuery;
                            dataMapFields = new List<KeyValuePair<int, DataMappingImportField>>();

                            dataMapFields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentRecordImport.exportFieldMap, "lineNumber"), new DataMappingImportField("lineNumber", lineCount)));
                            // Every record carries the header's keyCustomerAccountPaymentID, which
                            // by now holds the read-back key when a select-ID query was configured
                            // for the header.
                            dataMapFields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentRecordImport.exportFieldMap, "keyCustomerAccountPaymentID"), new DataMappingImportField("keyCustomerAccountPaymentID", esRecordCustomerAccountPayment.keyCustomerAccountPaymentID)));
                            dataMapFields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentRecordImport.exportFieldMap, "keyCustomerAccountPaymentRecordID"), new DataMappingImportField("keyCustomerAccountPaymentRecordID", esRecordCustomerAccountPaymentRecord.keyCustomerAccountPaymentRecordID)));
                            dataMapFields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentRecordImport.exportFieldMap, "keyRecordID"), new DataMappingImportField("keyRecordID", esRecordCustomerAccountPaymentRecord.keyRecordID)));
                            dataMapFields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentRecordImport.exportFieldMap, "recordID"), new DataMappingImportField("recordID", esRecordCustomerAccountPaymentRecord.recordID)));
                            dataMapFields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentRecordImport.exportFieldMap, "amount"), new DataMappingImportField("amount", esRecordCustomerAccountPaymentRecord.amount)));
                            dataMapFields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentRecordImport.exportFieldMap, "recordType"), new DataMappingImportField("recordType", esRecordCustomerAccountPaymentRecord.recordType)));
                            dataMapFields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentRecordImport.exportFieldMap, "internalID"), new DataMappingImportField("internalID", esRecordCustomerAccountPaymentRecord.internalID)));
                            setOrderedInsertPrepareStatementField(odbcCommand, customerAccountPaymentRecordImport.exportFieldMap, dataMapFields, prepareStatementsOnly, ref query);

                            Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Payment", 108, query, DATA_SOURCE_INTERNAL_NAME);
                            odbcCommand.CommandText = query;
                            // Prepare is called on each iteration because CommandText and
                            // parameters are set again for every record.
                            odbcCommand.Prepare();
                            result = odbcCommand.ExecuteNonQuery();
                            odbcCommand.Parameters.Clear();

                            //If successful, then we want to get the record's internal ID
                            if (result == 1)
                            {
                                //If we have a sql statement enabled, then we get generated value
                                if (!string.IsNullOrWhiteSpace(customerAccountPaymentRecordImport.buildDataQuerySelectRecordIDQuery))
                                {
                                    Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Payment", 108, customerAccountPaymentRecordImport.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);
                                    odbcCommand.CommandText = customerAccountPaymentRecordImport.buildDataQuerySelectRecordIDQuery;
                                    odbcCommand.Prepare();
                                    odbcDataReader = odbcCommand.ExecuteReader();
                                    odbcCommand.Parameters.Clear();
                                    if (odbcDataReader.Read())
                                    {
                                        // The generated ID is stored only on the caller's record
                                        // object; later sections do not read it.
                                        esRecordCustomerAccountPaymentRecord.internalID = odbcDataReader[0].ToString();
                                    }
                                    odbcDataReader.Close();
                                }
                            }
                            else
                            {
                                // The loop does not stop on this flag: the remaining records are
                                // still inserted, but the surcharge sections are skipped and the
                                // whole transaction is rolled back.
                                continueExecute = false;
                            }
                        }
                    }


                    //***************** Customer Surcharge Import ***************
                    if (continueExecute && customerAccountPaymentSurchargeImport != null && customerAccountPaymentSurchargeImport.adaptorDataSource != null && customerAccountPaymentSurchargeImport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.ODBC && customerAccountPaymentSurchargeImport.adaptorDataSource.adaptorDataSourceID == sourceDataSourceID)
                    {
                        // The surcharge section uses the same gating, checked against the
                        // surcharge mapping. Surcharges are written even when the record section
                        // was skipped by its gating, as long as no earlier insert affected a row
                        // count other than 1.
                        odbcCommand = new OdbcCommand();
                        odbcCommand.Connection = connection;
                        // Like the record section, this command joins the transaction.
                        odbcCommand.Transaction = trans;
                        // This counter is separate from the record counter and restarts at 1,
                        // giving surchargeLineNumber 1, 2, 3 in list order. The tax section
                        // recomputes the same numbers so that tax rows line up with their
                        // surcharge.
                        int lineCount = 0;
                        // A null surcharges list throws and rolls back; an empty one writes
                        // nothing.
                        foreach (ESDRecordAccountPaymentSurcharge esRecordAccountPaymentSurcharge in esRecordCustomerAccountPayment.surcharges)
                        {
                            lineCount++;

                            query = customerAccountPaymentSurchargeImport.builtDataQuery;
                            dataMapFields = new List<KeyValuePair<int, DataMappingImportField>>();

                            // keyCustomerAccountPaymentID ties each surcharge row to the header,
                            // as in the record section.
                            dataMapFields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentSurchargeImport.exportFieldMap, "keyCustomerAccountPaymentID"), new DataMappingImportField("keyCustomerAccountPaymentID", esRecordCustomerAccountPayment.keyCustomerAccountPaymentID)));
                            dataMapFields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentSurchargeImport.exportFieldMap, "keySurchargeID"), new DataMappingImportField("keySurchargeID", esRecordAccountPaymentSurcharge.keySurchargeID)));
                            dataMapFields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentSurchargeImport.exportFieldMap, "surchargeCode"), new DataMappingImportField("surchargeCode", esRecordAccountPaymentSurcharge.surchargeCode)));
                            dataMapFields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentSurchargeImport.exportFieldMap, "surchargeLabel"), new DataMappingImportField("surchargeLabel", esRecordAccountPaymentSurcharge.surchargeLabel)));
                            dataMapFields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentSurchargeImport.exportFieldMap, "surchargeDescription"), new DataMappingImportField("surchargeDescription", esRecordAccountPaymentSurcharge.surchargeDescription)));
                            dataMapFields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentSurchargeImport.exportFieldMap, "language"), new DataMappingImportField("language", esRecordAccountPaymentSurcharge.language)));
                            dataMapFields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentSurchargeImport.exportFieldMap, "priceExTax"), new DataMappingImportField("priceExTax", esRecordAccountPaymentSurcharge.priceExTax)));
                            dataMapFields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentSurchargeImport.exportFieldMap, "priceIncTax"), new DataMappingImportField("priceIncTax", esRecordAccountPaymentSurcharge.priceIncTax)));
                            dataMapFields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentSurchargeImport.exportFieldMap, "priceTax"), new DataMappingImportField("priceTax", esRecordAccountPaymentSurcharge.priceTax)));
                            dataMapFields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentSurchargeImport.exportFieldMap, "priceUndiscountedExTax"), new DataMappingImportField("priceUndiscountedExTax", esRecordAccountPaymentSurcharge.priceUndiscountedExTax)));
                            dataMapFields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentSurchargeImport.exportFieldMap, "priceUndiscountedIncTax"), new DataMappingImportField("priceUndiscountedIncTax", esRecordAccountPaymentSurcharge.priceUndiscountedIncTax)));
                            dataMapFields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentSurchargeImport.exportFieldMap, "priceUndiscountedTax"), new DataMappingImportField("priceUndiscountedTax", esRecordAccountPaymentSurcharge.priceUndiscountedTax)));
                            dataMapFields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentSurchargeImport.exportFieldMap, "surchargeLineNumber"), new DataMappingImportField("surchargeLineNumber", lineCount)));
                            // internalID is sent as the caller supplied it, because the insert
                            // runs before any read-back overwrites it.
                            dataMapFields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentSurchargeImport.exportFieldMap, "internalID"), new DataMappingImportField("internalID", esRecordAccountPaymentSurcharge.internalID)));

                            setOrderedInsertPrepareStatementField(odbcCommand, customerAccountPaymentSurchargeImport.exportFieldMap, dataMapFields, prepareStatementsOnly, ref query);

                            Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Payment", 108, query, DATA_SOURCE_INTERNAL_NAME);
                            odbcCommand.CommandText = query;
                            odbcCommand.Prepare();
                            result = odbcCommand.ExecuteNonQuery();
                            odbcCommand.Parameters.Clear();

                            //If successful, then we want to get the surcharge's internal ID
                            if (result == 1)
                            {
                                //If we have a sql statement enabled, then we get generated value
                                if (!string.IsNullOrWhiteSpace(customerAccountPaymentSurchargeImport.buildDataQuerySelectRecordIDQuery))
                                {
                                    Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Payment", 108, customerAccountPaymentSurchargeImport.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);
                                    odbcCommand.CommandText = customerAccountPaymentSurchargeImport.buildDataQuerySelectRecordIDQuery;
                                    odbcCommand.Prepare();
                                    odbcDataReader = odbcCommand.ExecuteReader();
                                    odbcCommand.Parameters.Clear();
                                    if (odbcDataReader.Read())
                                    {
                                        // Overwriting the surcharge's internalID is what lets the
                                        // tax section link each tax row to the generated surcharge
                                        // key, so this section has to run before the tax section.
                                        esRecordAccountPaymentSurcharge.internalID = odbcDataReader[0].ToString();
                                    }
                                    odbcDataReader.Close();
                                }
                            }
                            else
                            {
                                // As in the record section, the remaining surcharges are still
                                // inserted, but the tax section is skipped and everything is
                                // rolled back.
                                continueExecute = false;
                            }
                        }
                    }



                    //***************** Customer Surcharge Tax Import ***************
                    if (continueExecute && customerAccountPaymentSurchargeTaxImport != null && customerAccountPaymentSurchargeTaxImport.adaptorDataSource != null && customerAccountPaymentSurchargeTaxImport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.ODBC && customerAccountPaymentSurchargeTaxImport.adaptorDataSource.adaptorDataSourceID == sourceDataSourceID)
                    {
                        // The tax section uses the same gating against its own mapping. It can run
                        // even when the surcharge section was skipped, and each tax row then links
                        // to whatever internalID the caller put on its surcharge.
                        odbcCommand = new OdbcCommand();
                        odbcCommand.Connection = connection;
                        odbcCommand.Transaction = trans;

                        // surchargeLineCount advances once per surcharge, not per tax. If the
                        // second surcharge has two taxes, both tax rows get surchargeLineNumber 2,
                        // the same value the surcharge section gave that surcharge.
                        int surchargeLineCount = 0;
                        foreach (ESDRecordAccountPaymentSurcharge esRecordAccountPaymentSurcharge in esRecordCustomerAccountPayment.surcharges)
                        {
                            surchargeLineCount++;
                            // A surcharge with an empty taxes list still advances the counter,
                            // which keeps the numbering aligned. A null taxes list throws and
                            // rolls back.
                            foreach (ESDRecordAccountPaymentSurchargeTax esRecordAccountPaymentSurchargeTax in esRecordAccountPaymentSurcharge.taxes)
                            {
                                query = customerAccountPaymentSurchargeTaxImport.builtDataQuery;
                                dataMapFields = new List<KeyValuePair<int, DataMappingImportField>>();

                                dataMapFields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentSurchargeTaxImport.exportFieldMap, "keyCustomerAccountPaymentID"), new DataMappingImportField("keyCustomerAccountPaymentID", esRecordCustomerAccountPayment.keyCustomerAccountPaymentID)));
                                // This link value is the surcharge's internalID, which holds the
                                // generated key when the surcharge section read one back.
                                dataMapFields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentSurchargeTaxImport.exportFieldMap, "keyCustomerAccountPaymentSurchargeID"), new DataMappingImportField("keyCustomerAccountPaymentSurchargeID", esRecordAccountPaymentSurcharge.internalID)));
                                dataMapFields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentSurchargeTaxImport.exportFieldMap, "keyTaxcodeID"), new DataMappingImportField("keyTaxcodeID", esRecordAccountPaymentSurchargeTax.keyTaxcodeID)));
                                dataMapFields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentSurchargeTaxImport.exportFieldMap, "taxcode"), new DataMappingImportField("taxcode", esRecordAccountPaymentSurchargeTax.taxcode)));
                                dataMapFields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentSurchargeTaxImport.exportFieldMap, "taxcodeLabel"), new DataMappingImportField("taxcodeLabel", esRecordAccountPaymentSurchargeTax.taxcodeLabel)));
                                dataMapFields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentSurchargeTaxImport.exportFieldMap, "taxRate"), new DataMappingImportField("taxRate", esRecordAccountPaymentSurchargeTax.taxRate)));
                                dataMapFields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentSurchargeTaxImport.exportFieldMap, "language"), new DataMappingImportField("language", esRecordAccountPaymentSurchargeTax.language)));
                                dataMapFields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentSurchargeTaxImport.exportFieldMap, "quantity"), new DataMappingImportField("quantity", esRecordAccountPaymentSurchargeTax.quantity)));
                                dataMapFields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentSurchargeTaxImport.exportFieldMap, "priceTax"), new DataMappingImportField("priceTax", esRecordAccountPaymentSurchargeTax.priceTax)));
                                dataMapFields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentSurchargeTaxImport.exportFieldMap, "priceTotalTax"), new DataMappingImportField("priceTotalTax", esRecordAccountPaymentSurchargeTax.priceTotalTax)));
                                dataMapFields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentSurchargeTaxImport.exportFieldMap, "internalID"), new DataMappingImportField("internalID", esRecordAccountPaymentSurchargeTax.internalID)));
                                dataMapFields.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(customerAccountPaymentSurchargeTaxImport.exportFieldMap, "surchargeLineNumber"), new DataMappingImportField("surchargeLineNumber", surchargeLineCount)));

                                setOrderedInsertPrepareStatementField(odbcCommand, customerAccountPaymentSurchargeTaxImport.exportFieldMap, dataMapFields, prepareStatementsOnly, ref query);

                                Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Payment", 108, query, DATA_SOURCE_INTERNAL_NAME);
                                odbcCommand.CommandText = query;
                                odbcCommand.Prepare();
                                result = odbcCommand.ExecuteNonQuery();
                                odbcCommand.Parameters.Clear();

                                //If successful, then we want to get the surcharge tax's internal ID
                                if (result == 1)
                                {
                                    //If we have a sql statement enabled, then we get generated value
                                    if (!string.IsNullOrWhiteSpace(customerAccountPaymentSurchargeTaxImport.buildDataQuerySelectRecordIDQuery))
                                    {
                                        Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Payment", 108, customerAccountPaymentSurchargeTaxImport.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);
                                        odbcCommand.CommandText = customerAccountPaymentSurchargeTaxImport.buildDataQuerySelectRecordIDQuery;
                                        odbcCommand.Prepare();
                                        odbcDataReader = odbcCommand.ExecuteReader();
                                        if (odbcDataReader.Read())
                                        {
                                            // The generated tax ID is stored only on the caller's
                                            // tax object.
                                            esRecordAccountPaymentSurchargeTax.internalID = odbcDataReader[0].ToString();
                                        }
                                        odbcDataReader.Close();
                                    }
                                }
                                else
                                {
                                    // The remaining tax rows are still inserted, but success is
                                    // never set, so the transaction is rolled back.
                                    continueExecute = false;
                                }
                            }
                        }
                    }

                    // Reaching this point means no statement threw. Sections skipped by their
                    // gating do not count against success; only an insert that affected a row
                    // count other than 1 does.
                    if (continueExecute)
                    {
                        success = true;
                    }
                }
                catch (Exception e)
                {
                    // The message holds the exception text plus the last statement assigned to
                    // query. If a select-ID query failed, the text shown is the insert that ran
                    // just before it, because select-ID text is never stored in query.
                    returnDoc.message = Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Payment", 3,
                        e.Message + " Query: " + query, DATA_SOURCE_INTERNAL_NAME);
                    // The inner catch does not rethrow, so the commit-or-rollback step below still
                    // runs and takes the rollback branch.
                    returnDoc.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                }

                if (success)
                {
                    // Commit happens only after every section, so a failure anywhere undoes the
                    // header and all child rows together.
                    trans.Commit();
                }
                else {
                    // The rollback does not undo the generated IDs already written onto the
                    // caller's objects.
                    trans.Rollback();
                }
                connection.Close();
            }
            catch (Exception e)
            {
                // This catch is reached for failures outside the statement sections: a null or
                // non-ODBC header mapping, connection or transaction setup, or commit, rollback or
                // close. The message carries the exception text but no query.
                returnDoc.message = Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Payment", 102,
                    e.Message, DATA_SOURCE_INTERNAL_NAME);
                returnDoc.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                // Clearing success matters when Commit itself threw after success was already set;
                // without this, the failure would be reported as success.
                success = false;
            }

            if (success)
            {
                // Only the status changes on success; the message stays the one built when
                // returnDoc was created.
                returnDoc.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }
            // The caller gets one of three results: success, the initial unknown-error status when
            // a row count was not 1, or the incorrect-configuration status with the exception
            // message.
            return returnDoc;
        }
    }
}
