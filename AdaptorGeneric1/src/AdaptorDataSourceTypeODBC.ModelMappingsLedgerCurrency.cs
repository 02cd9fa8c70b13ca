/*
 * Reads rows from an ODBC data source for several exports and turns each row into a
 * standards-document record, and builds date conditions that other queries append. Each export
 * runs the mapping's built query and reads a field only when the export field map contains it and
 * its cell is not DBNull. Required fields decide whether a row becomes a record at all. A result
 * starts as an unknown-error document and becomes a success only when the reader is drained
 * without an exception; it then carries the records and the column list under the dataFields
 * config. The attribute reader groups values into a dictionary instead, and reports completion
 * through an out flag.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;

using ConnectorLibrary;
using EcommerceStandardsDocuments;

namespace AdaptorGeneric1
{
    /// <summary>
    /// DataSourceType:ODBC - exports of maker model mappings and their attributes, general
    /// ledger accounts, currency exchange rates and sales orders, plus the date clause builders
    /// used by the enquiries.
    /// </summary>
    public partial class AdaptorDataSourceTypeODBC
    {
        /// <summary>
        /// Exports maker model mappings. Each row where keyMakerModelID and keyCategoryID are both
        /// mapped and non-null becomes one record; product, download and labour keys and the
        /// quantity are added when present. Rows are not merged, so duplicate rows give duplicate
        /// records. On a failure the document keeps a null record array and an error status. On
        /// success it holds every accepted row in query order.
        /// </summary>
        public static ESDocumentMakerModelMapping getMakerModelMappings(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport)
        {
            // The document starts as an unknown error with null records and null configs. Only the
            // success branch at the end replaces them, so an exception leaves them null and
            // changes just the message and status, through the catch blocks.
            ESDocumentMakerModelMapping retDocMakerModelMapping = new ESDocumentMakerModelMapping(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Model Mappings", 5, "", DATA_SOURCE_INTERNAL_NAME), null, null);
            List<ESDRecordMakerModelMapping> articleVariantsList = new List<ESDRecordMakerModelMapping>();
            // Reused across rows, but every accepted row gets a new instance before it is filled,
            // so records in the list never share an object.
            ESDRecordMakerModelMapping outputVariant = null;
            // Set only after the reader is drained without an exception. It gates whether records,
            // configs and the success status are copied into the document.
            bool returnedData = false;

            // A fresh dictionary per call that only ever receives the dataFields entry, so that
            // single Add cannot meet a duplicate key.
            Dictionary<string, string> retConfigFields = new Dictionary<string, string>();

            // ODBC READ DB
            try
            {
                // A data source that is not the ODBC type throws here. That failure, like a
                // failure to connect, is reported by the outer catch as incorrect
                // configuration.
                AdaptorDataSourceODBC dataSource = (AdaptorDataSourceODBC)dataExport.adaptorDataSource;
                // getODBCConnectionString receives the data source name, user and password from
                // the mapping. The connection is opened only after the command has been built on
                // it.
                OdbcConnection dbConnection = new OdbcConnection(getODBCConnectionString(dataSource.dataSourceName, dataSource.dataSourceUserName, dataSource.dataSourceUserPassword));

                // Setup the query
                OdbcCommand commandDB = new OdbcCommand(dataExport.builtDataQuery, dbConnection);

                //you need to open the ODBC connection now
                dbConnection.Open();
                // This inner block separates query and reading failures from connection failures.
                // Errors here give the data source processing status, and the connection is still
                // closed afterwards because the catch does not rethrow.
                try
                {
                    //run the query
                    OdbcDataReader reader4 = commandDB.ExecuteReader();
                    //go through all returned results
                    while (reader4.Read())
                    {
                        // Make sure we have all the required fields
                        if (dataExport.exportFieldMap.ContainsKey("keyMakerModelID") && reader4[dataExport.getDataMappingFieldAlias("keyMakerModelID")] != DBNull.Value
                            && dataExport.exportFieldMap.ContainsKey("keyCategoryID") && reader4[dataExport.getDataMappingFieldAlias("keyCategoryID")] != DBNull.Value)
                        {
                            // A record is created only once both required keys are known to be
                            // present, so no partly filled record is ever added for a skipped row.
                            outputVariant = new ESDRecordMakerModelMapping();
                            // Cells are turned to text with ToString and trimmed. A numeric key of
                            // 42 becomes "42", and padded text such as "AB  " becomes "AB".
                            outputVariant.keyMakerModelID = reader4[dataExport.getDataMappingFieldAlias("keyMakerModelID")].ToString().Trim();
                            outputVariant.keyCategoryID = reader4[dataExport.getDataMappingFieldAlias("keyCategoryID")].ToString().Trim();
                            // ContainsKey is tested before the reader is indexed, so an unmapped
                            // optional field never asks the reader for a column name that the
                            // result may not have. A lookup by an unknown column name throws.
                            if (dataExport.exportFieldMap.ContainsKey("keyProductID") && reader4[dataExport.getDataMappingFieldAlias("keyProductID")] != DBNull.Value)
                            {
                                outputVariant.keyProductID = reader4[dataExport.getDataMappingFieldAlias("keyProductID")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("keyDownloadID") && reader4[dataExport.getDataMappingFieldAlias("keyDownloadID")] != DBNull.Value)
                            {
                                outputVariant.keyDownloadID = reader4[dataExport.getDataMappingFieldAlias("keyDownloadID")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("keyLabourID") && reader4[dataExport.getDataMappingFieldAlias("keyLabourID")] != DBNull.Value)
                            {
                                outputVariant.keyLabourID = reader4[dataExport.getDataMappingFieldAlias("keyLabourID")].ToString().Trim();
                            }
                            // A mapped but null quantity leaves the record's default quantity in
                            // place.
                            if (dataExport.exportFieldMap.ContainsKey("quantity") && reader4[dataExport.getDataMappingFieldAlias("quantity")] != DBNull.Value)
                            {
                                // A quantity that cannot convert to decimal is dropped, and the
                                // field keeps its default, so one bad cell does not stop the
                                // export. The ledger balance and exchange rate conversions have no
                                // such guard.
                                try
                                {
                                    outputVariant.quantity = Convert.ToDecimal(reader4[dataExport.getDataMappingFieldAlias("quantity")]);
                                }
                                catch (Exception) { }
                            }

                            // Reached only inside the required-field test, so rows missing either
                            // key are skipped without any error or message.
                            articleVariantsList.Add(outputVariant);
                        }
                    }

                    // Update the config fields
                    retConfigFields.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
                    // Set after the loop and the column list. An exception in either leaves it
                    // false, and the document returns without records.
                    returnedData = true;

                    // The message is rebuilt with the built query as its detail; the error paths
                    // pass the exception message instead.
                    retDocMakerModelMapping.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Model Mappings", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                }
                catch (Exception exp1)
                {
                    //write an error back if fails
                    retDocMakerModelMapping.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Model Mappings", 4, exp1.Message, DATA_SOURCE_INTERNAL_NAME);
                    // Records read before the exception stay in the local list and are discarded,
                    // because returnedData is still false.
                    retDocMakerModelMapping.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }

                //close the ODBC connection
                dbConnection.Close();
            }
            catch (Exception expConnection)
            {
                //write an error back if fails
                retDocMakerModelMapping.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Model Mappings", 3, expConnection.Message, DATA_SOURCE_INTERNAL_NAME);
                // Reached when the cast of the data source, the connection string or opening the
                // connection throws. The status then marks the connector configuration as
                // incorrect.
                retDocMakerModelMapping.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }


            // If the returned data is true then update stuff
            if (returnedData)
            {
                // Set the array of variants to the object
                retDocMakerModelMapping.dataRecords = articleVariantsList.ToArray();

                // Update the connfig fields
                retDocMakerModelMapping.configs = retConfigFields;

                // Success is set last, after records and configs, so a document with this status
                // always carries both.
                retDocMakerModelMapping.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            return retDocMakerModelMapping;
        }
        /// <summary>
        /// Exports general ledger accounts. A row becomes a record when keyGLAccountID is mapped
        /// and non-null. Code, name, description, class, balance, tax code, parent account and type
        /// are added when they are mapped and present. Starting state, statuses and failure
        /// handling match the maker model mapping export.
        /// </summary>
        public static ESDocumentGeneralLedgerAccount getGeneralLedgerAccounts(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport)
        {
            // The same starting state: unknown error, with null records and configs until a full
            // read succeeds.
            ESDocumentGeneralLedgerAccount retDocGeneralLedgerAccount = new ESDocumentGeneralLedgerAccount(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "General Ledger Accounts", 5, "", DATA_SOURCE_INTERNAL_NAME), null, null);
            List<ESDRecordGeneralLedgerAccount> articleVariantsList = new List<ESDRecordGeneralLedgerAccount>();
            ESDRecordGeneralLedgerAccount outputVariant = null;
            bool returnedData = false;

            Dictionary<string, string> retConfigFields = new Dictionary<string, string>();

            // ODBC READ DB
            try
            {
                // A mapping whose data source is not the ODBC type fails this cast and lands in
                // the outer catch with the configuration error status.
                AdaptorDataSourceODBC dataSource = (AdaptorDataSourceODBC)dataExport.adaptorDataSource;
                OdbcConnection dbConnection = new OdbcConnection(getODBCConnectionString(dataSource.dataSourceName, dataSource.dataSourceUserName, dataSource.dataSourceUserPassword));

                // Setup the query
                OdbcCommand commandDB = new OdbcCommand(dataExport.builtDataQuery, dbConnection);

                //you need to open the ODBC connection now
                dbConnection.Open();
                // Failures while running the query or reading rows are caught here. The outer
                // catch covers only setup and the connection.
                try
                {
                    //run the query
                    OdbcDataReader reader4 = commandDB.ExecuteReader();
                    //go through all returned results
                    while (reader4.Read())
                    {
                        // Make sure we have all the required fields
                        if (dataExport.exportFieldMap.ContainsKey("keyGLAccountID") && reader4[dataExport.getDataMappingFieldAlias("keyGLAccountID")] != DBNull.Value)
                        {
                            // A fresh record for each accepted row; rows sharing a keyGLAccountID
                            // each give their own record.
                            outputVariant = new ESDRecordGeneralLedgerAccount();
                            outputVariant.keyGLAccountID = reader4[dataExport.getDataMappingFieldAlias("keyGLAccountID")].ToString().Trim();
                            if (dataExport.exportFieldMap.ContainsKey("glAccountCode") && reader4[dataExport.getDataMappingFieldAlias("glAccountCode")] != DBNull.Value)
                            {
                                outputVariant.glAccountCode = reader4[dataExport.getDataMappingFieldAlias("glAccountCode")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("name") && reader4[dataExport.getDataMappingFieldAlias("name")] != DBNull.Value)
                            {
                                outputVariant.name = reader4[dataExport.getDataMappingFieldAlias("name")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("description") && reader4[dataExport.getDataMappingFieldAlias("description")] != DBNull.Value)
                            {
                                outputVariant.description = reader4[dataExport.getDataMappingFieldAlias("description")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("accountClass") && reader4[dataExport.getDataMappingFieldAlias("accountClass")] != DBNull.Value)
                            {
                                outputVariant.accountClass = reader4[dataExport.getDataMappingFieldAlias("accountClass")].ToString().Trim();
                            }
                            // The balance is converted without a guard. A cell that cannot become
                            // a decimal throws into the catch below, which ends the read and
                            // returns no records at all, with the processing error status.
                            if (dataExport.exportFieldMap.ContainsKey("balance") && reader4[dataExport.getDataMappingFieldAlias("balance")] != DBNull.Value)
                            {
                                outputVariant.balance = Convert.ToDecimal(reader4[dataExport.getDataMappingFieldAlias("balance")]);
                            }
                            if (dataExport.exportFieldMap.ContainsKey("keyTaxcodeID") && reader4[dataExport.getDataMappingFieldAlias("keyTaxcodeID")] != DBNull.Value)
                            {
                                outputVariant.keyTaxcodeID = reader4[dataExport.getDataMappingFieldAlias("keyTaxcodeID")].ToString().Trim();
                            }
                            // The parent account key is copied as text. The code does not check
                            // that the parent appears among the exported rows.
                            if (dataExport.exportFieldMap.ContainsKey("keyParentGLAccountID") && reader4[dataExport.getDataMappingFieldAlias("keyParentGLAccountID")] != DBNull.Value)
                            {
                                outputVariant.keyParentGLAccountID = reader4[dataExport.getDataMappingFieldAlias("keyParentGLAccountID")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("accountType") && reader4[dataExport.getDataMappingFieldAlias("accountType")] != DBNull.Value)
                            {
                                outputVariant.accountType = reader4[dataExport.getDataMappingFieldAlias("accountType")].ToString().Trim();
                            }

                            // Only rows that passed the keyGLAccountID test reach this point;
                            // others are skipped silently.
                            articleVariantsList.Add(outputVariant);
                        }
                    }

                    // Update the config fields
                    retConfigFields.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
                    // Reached only when every row was read, including each balance conversion.
                    returnedData = true;

                    retDocGeneralLedgerAccount.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "General Ledger Accounts", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                }
                catch (Exception exp1)
                {
                    //write an error back if fails
                    retDocGeneralLedgerAccount.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "General Ledger Accounts", 4, exp1.Message, DATA_SOURCE_INTERNAL_NAME);
                    // Accounts collected before the failure are dropped with the local list; the
                    // document keeps null records.
                    retDocGeneralLedgerAccount.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }

                //close the ODBC connection
                dbConnection.Close();
            }
            catch (Exception expConnection)
            {
                //write an error back if fails
                retDocGeneralLedgerAccount.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "General Ledger Accounts", 3, expConnection.Message, DATA_SOURCE_INTERNAL_NAME);
                // A configuration failure; the read was never attempted, or failed before the
                // inner block began.
                retDocGeneralLedgerAccount.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }


            // If the returned data is true then update stuff
            if (returnedData)
            {
                // Set the array of variants to the object
                retDocGeneralLedgerAccount.dataRecords = articleVariantsList.ToArray();

                // Update the connfig fields
                retDocGeneralLedgerAccount.configs = retConfigFields;

                // Set after records and configs are in place.
                retDocGeneralLedgerAccount.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            return retDocGeneralLedgerAccount;
        }
        /// <summary>
        /// Exports currency exchange rates. Rows need keyCurrencyExchangeRateID; sell and buy
        /// currency codes, names and types and the rate are added when mapped and present. The flow
        /// and result states match the other exports here.
        /// </summary>
        public static ESDocumentCurrencyExchangeRate getCurrencyExchangeRates(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport)
        {
            // The starting document has the unknown-error status and null records until the read
            // completes.
            ESDocumentCurrencyExchangeRate retDocCurrencyExchangeRate = new ESDocumentCurrencyExchangeRate(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Currency Exchange Rates", 5, "", DATA_SOURCE_INTERNAL_NAME), null, null);
            List<ESDRecordCurrencyExchangeRate> articleVariantsList = new List<ESDRecordCurrencyExchangeRate>();
            ESDRecordCurrencyExchangeRate outputVariant = null;
            bool returnedData = false;

            Dictionary<string, string> retConfigFields = new Dictionary<string, string>();

            // ODBC READ DB
            try
            {
                // The cast requires the ODBC data source type; any other type reports a
                // configuration error.
                AdaptorDataSourceODBC dataSource = (AdaptorDataSourceODBC)dataExport.adaptorDataSource;
                OdbcConnection dbConnection = new OdbcConnection(getODBCConnectionString(dataSource.dataSourceName, dataSource.dataSourceUserName, dataSource.dataSourceUserPassword));

                // Setup the query
                OdbcCommand commandDB = new OdbcCommand(dataExport.builtDataQuery, dbConnection);

                //you need to open the ODBC connection now
                dbConnection.Open();
                // Errors from the query or from converting a cell give the processing error status
                // here.
                try
                {
                    //run the query
                    OdbcDataReader reader4 = commandDB.ExecuteReader();
                    //go through all returned results
                    while (reader4.Read())
                    {
                        // Make sure we have all the required fields
                        if (dataExport.exportFieldMap.ContainsKey("keyCurrencyExchangeRateID") && reader4[dataExport.getDataMappingFieldAlias("keyCurrencyExchangeRateID")] != DBNull.Value)
                        {
                            // A new record per row with a rate key. Sell and buy fields are filled
                            // independently, so either side can be left unset when its columns are
                            // missing or null.
                            outputVariant = new ESDRecordCurrencyExchangeRate();
                            outputVariant.keyCurrencyExchangeRateID = reader4[dataExport.getDataMappingFieldAlias("keyCurrencyExchangeRateID")].ToString().Trim();
                            if (dataExport.exportFieldMap.ContainsKey("sellCurrencyCode") && reader4[dataExport.getDataMappingFieldAlias("sellCurrencyCode")] != DBNull.Value)
                            {
                                outputVariant.sellCurrencyCode = reader4[dataExport.getDataMappingFieldAlias("sellCurrencyCode")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("sellCurrencyName") && reader4[dataExport.getDataMappingFieldAlias("sellCurrencyName")] != DBNull.Value)
                            {
                                outputVariant.sellCurrencyName = reader4[dataExport.getDataMappingFieldAlias("sellCurrencyName")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("sellCurrencyType") && reader4[dataExport.getDataMappingFieldAlias("sellCurrencyType")] != DBNull.Value)
                            {
                                outputVariant.sellCurrencyType = reader4[dataExport.getDataMappingFieldAlias("sellCurrencyType")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("buyCurrencyCode") && reader4[dataExport.getDataMappingFieldAlias("buyCurrencyCode")] != DBNull.Value)
                            {
                                outputVariant.buyCurrencyCode = reader4[dataExport.getDataMappingFieldAlias("buyCurrencyCode")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("buyCurrencyName") && reader4[dataExport.getDataMappingFieldAlias("buyCurrencyName")] != DBNull.Value)
                            {
                                outputVariant.buyCurrencyName = reader4[dataExport.getDataMappingFieldAlias("buyCurrencyName")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("buyCurrencyType") && reader4[dataExport.getDataMappingFieldAlias("buyCurrencyType")] != DBNull.Value)
                            {
                                outputVariant.buyCurrencyType = reader4[dataExport.getDataMappingFieldAlias("buyCurrencyType")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("exchangeRate") && reader4[dataExport.getDataMappingFieldAlias("exchangeRate")] != DBNull.Value)
                            {
                                // The rate is converted with Convert.ToDecimal and no guard. A
                                // text cell that is not a number fails the whole export through
                                // the catch below.
                                outputVariant.exchangeRate = Convert.ToDecimal(reader4[dataExport.getDataMappingFieldAlias("exchangeRate")]);
                            }

                            // Every row with a rate key is added, duplicates included.
                            articleVariantsList.Add(outputVariant);
                        }
                    }

                    // Update the config fields
                    retConfigFields.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
                    // Marks a complete read; only then are the rates copied into the document.
                    returnedData = true;

                    // The success message carries the built query text.
                    retDocCurrencyExchangeRate.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Currency Exchange Rates", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                }
                catch (Exception exp1)
                {
                    //write an error back if fails
                    retDocCurrencyExchangeRate.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Currency Exchange Rates", 4, exp1.Message, DATA_SOURCE_INTERNAL_NAME);
                    // Rates read before the failure are not returned.
                    retDocCurrencyExchangeRate.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }

                //close the ODBC connection
                dbConnection.Close();
            }
            catch (Exception expConnection)
            {
                //write an error back if fails
                retDocCurrencyExchangeRate.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Currency Exchange Rates", 3, expConnection.Message, DATA_SOURCE_INTERNAL_NAME);
                // The connection or configuration failed before reading began.
                retDocCurrencyExchangeRate.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }


            // If the returned data is true then update stuff
            if (returnedData)
            {
                // Set the array of variants to the object
                retDocCurrencyExchangeRate.dataRecords = articleVariantsList.ToArray();

                // Update the connfig fields
                retDocCurrencyExchangeRate.configs = retConfigFields;

                // Set after records and configs are assigned.
                retDocCurrencyExchangeRate.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            // The caller tells outcomes apart by resultStatus; dataRecords is null on every
            // failure path.
            return retDocCurrencyExchangeRate;
        }
        /// <summary>
        /// Reads sales order summaries with the mapping's built query. Rows need keySalesOrderID,
        /// and salesOrderCode, keyCustomerAccountID, customerAccountCode and createdDate are
        /// optional. A row repeating the key of the row before it is skipped, as the web service
        /// export does, so a query joined to lines still gives one record per order.
        /// </summary>
        public static ESDocumentOrderSale getOrderSales(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport)
        {
            // Unlike the other exports, the record array starts empty rather than null, so a
            // failed call still returns an empty array of orders.
            ESDocumentOrderSale retDocumentOrderSales = new ESDocumentOrderSale(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Sales Orders", 5, "", DATA_SOURCE_INTERNAL_NAME), new ESDRecordOrderSale[0], null);
            List<ESDRecordOrderSale> orderSalesList = new List<ESDRecordOrderSale>();
            ESDRecordOrderSale outputRecord = null;
            // Holds the key of the last accepted order, and each key is compared only with it.
            // Duplicates are therefore dropped only when adjacent, and the query must return each
            // order's rows together. Rows with keys A, A, B, A give three records: A, B and A.
            string lastKeySalesOrderID = null;
            // Becomes true only after the reader is drained without an exception.
            bool returnedData = false;

            Dictionary<string, string> retConfigFields = new Dictionary<string, string>();

            // ODBC READ DB
            try
            {
                AdaptorDataSourceODBC dataSource = (AdaptorDataSourceODBC)dataExport.adaptorDataSource;
                OdbcConnection dbConnection = new OdbcConnection(getODBCConnectionString(dataSource.dataSourceName, dataSource.dataSourceUserName, dataSource.dataSourceUserPassword));

                // Setup the query
                OdbcCommand commandDB = new OdbcCommand(dataExport.builtDataQuery, dbConnection);

                //you need to open the ODBC connection now
                dbConnection.Open();
                try
                {
                    //run the query
                    OdbcDataReader reader4 = commandDB.ExecuteReader();
                    //go through all returned results
                    while (reader4.Read())
                    {
                        // Make sure we have all the required fields
                        if (dataExport.exportFieldMap.ContainsKey("keySalesOrderID") && reader4[dataExport.getDataMappingFieldAlias("keySalesOrderID")] != DBNull.Value)
                        {
                            // Trimmed before the comparison, so "SO1 " and "SO1" count as the same
                            // order.
                            string keySalesOrderID = reader4[dataExport.getDataMappingFieldAlias("keySalesOrderID")].ToString().Trim();
                            // A key that is blank after trimming is skipped and does not replace
                            // lastKeySalesOrderID, so it does not break a run of equal keys. Rows
                            // A, blank, A give one record.
                            if (string.IsNullOrWhiteSpace(keySalesOrderID) || keySalesOrderID == lastKeySalesOrderID)
                            {
                                continue;
                            }
                            // Updated only for accepted keys, before the record is built.
                            lastKeySalesOrderID = keySalesOrderID;

                            outputRecord = new ESDRecordOrderSale();
                            outputRecord.keySalesOrderID = keySalesOrderID;
                            // These text fields default to empty strings instead of null, so a
                            // mapping without these columns still yields non-null values.
                            outputRecord.salesOrderCode = "";
                            outputRecord.keyCustomerAccountID = "";
                            outputRecord.customerAccountCode = "";
                            if (dataExport.exportFieldMap.ContainsKey("salesOrderCode") && reader4[dataExport.getDataMappingFieldAlias("salesOrderCode")] != DBNull.Value)
                            {
                                outputRecord.salesOrderCode = reader4[dataExport.getDataMappingFieldAlias("salesOrderCode")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("keyCustomerAccountID") && reader4[dataExport.getDataMappingFieldAlias("keyCustomerAccountID")] != DBNull.Value)
                            {
                                outputRecord.keyCustomerAccountID = reader4[dataExport.getDataMappingFieldAlias("keyCustomerAccountID")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("customerAccountCode") && reader4[dataExport.getDataMappingFieldAlias("customerAccountCode")] != DBNull.Value)
                            {
                                outputRecord.customerAccountCode = reader4[dataExport.getDataMappingFieldAlias("customerAccountCode")].ToString().Trim();
                            }
                            // A mapped but null date leaves createdDate at its default.
                            if (dataExport.exportFieldMap.ContainsKey("createdDate") && reader4[dataExport.getDataMappingFieldAlias("createdDate")] != DBNull.Value)
                            {
                                // A DateTime cell becomes milliseconds after epochDateTime, and
                                // any other value is taken as milliseconds already.
                                if (reader4[dataExport.getDataMappingFieldAlias("createdDate")] is DateTime)
                                {
                                    // For example, a cell two seconds after epochDateTime gives a
                                    // span of 2000 milliseconds, stored as 2000. The cast cuts off
                                    // fractions of a millisecond, and a date before epochDateTime
                                    // gives a negative value.
                                    TimeSpan timeSpan = Convert.ToDateTime(reader4[dataExport.getDataMappingFieldAlias("createdDate")]) - epochDateTime;
                                    outputRecord.createdDate = (long)timeSpan.TotalMilliseconds;
                                }
                                else
                                {
                                    // A number such as 1500 is stored as 1500. Text that
                                    // Convert.ToInt64 cannot parse throws into the processing
                                    // catch and fails the whole export.
                                    outputRecord.createdDate = Convert.ToInt64(reader4[dataExport.getDataMappingFieldAlias("createdDate")]);
                                }
                            }

                            // One record per accepted key run, in query order.
                            orderSalesList.Add(outputRecord);
                        }
                    }

                    // Update the config fields
                    retConfigFields.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
                    // Set only after the loop and the column list complete.
                    returnedData = true;

                    retDocumentOrderSales.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Sales Orders", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                }
                catch (Exception exp1)
                {
                    //write an error back if fails
                    retDocumentOrderSales.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Sales Orders", 4, exp1.Message, DATA_SOURCE_INTERNAL_NAME);
                    // Orders read before the failure are dropped; the document keeps its empty
                    // array.
                    retDocumentOrderSales.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }

                //close the ODBC connection
                dbConnection.Close();
            }
            catch (Exception expConnection)
            {
                //write an error back if fails
                retDocumentOrderSales.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Sales Orders", 3, expConnection.Message, DATA_SOURCE_INTERNAL_NAME);
                // Setup or connection failure; the document keeps its empty array.
                retDocumentOrderSales.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Records, configs and the success status are assigned together, and only after a
            // complete read.
            if (returnedData)
            {
                retDocumentOrderSales.dataRecords = orderSalesList.ToArray();
                retDocumentOrderSales.configs = retConfigFields;
                retDocumentOrderSales.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            return retDocumentOrderSales;
        }

        /// <summary>
        /// Collects attribute values for maker model mappings, grouped by a key of maker model,
        /// category, product, download and labour IDs, each trimmed and upper-cased. A row counts
        /// when profile, attribute, maker model and category are all mapped and non-null, it has a
        /// number or string value, and it has at least one of the product, download or labour IDs.
        /// Rows with the same key join one list in query order. dataReturned is true only when the
        /// reader is drained without an exception.
        /// </summary>
        public static Dictionary<Tuple<string, string, string, string, string>, List<ESDRecordAttributeValue>> getMakerModelMappingAttributeRecords(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, out bool dataReturned)
        {
            // Setup the return string

            string executeMessage = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Model Mapping Attributes", 5, "", DATA_SOURCE_INTERNAL_NAME);
            // Tuple keys compare by value, so rows from anywhere in the result with equal IDs land
            // in the same list. IDs missing from a row take part as empty strings.
            Dictionary<Tuple<string, string, string, string, string>, List<ESDRecordAttributeValue>> retrievedAttributes = new Dictionary<Tuple<string, string, string, string, string>, List<ESDRecordAttributeValue>>();
            List<ESDRecordMakerModelMapping> articleVariantsList = new List<ESDRecordMakerModelMapping>();

            ESDRecordAttributeValue outputRecord = null;
            // Cleared first so that every path, including a connection failure, leaves the out
            // flag false unless the read completes.
            dataReturned = false;

            // ODBC READ DB
            try
            {
                AdaptorDataSourceODBC dataSource = (AdaptorDataSourceODBC)dataExport.adaptorDataSource;
                OdbcConnection dbConnection = new OdbcConnection(getODBCConnectionString(dataSource.dataSourceName, dataSource.dataSourceUserName, dataSource.dataSourceUserPassword));

                // Setup the query
                OdbcCommand commandDB = new OdbcCommand(dataExport.builtDataQuery, dbConnection);

                //you need to open the ODBC connection now
                dbConnection.Open();
                try
                {
                    //run the query
                    OdbcDataReader reader4 = commandDB.ExecuteReader();
                    //go through all returned results
                    while (reader4.Read())
                    {
                        // Make sure we have all the required fields
                        if (dataExport.exportFieldMap.ContainsKey("keyAttributeProfileID") && reader4[dataExport.getDataMappingFieldAlias("keyAttributeProfileID")] != DBNull.Value
                            && dataExport.exportFieldMap.ContainsKey("keyAttributeID") && reader4[dataExport.getDataMappingFieldAlias("keyAttributeID")] != DBNull.Value
                            && dataExport.exportFieldMap.ContainsKey("keyMakerModelID") && reader4[dataExport.getDataMappingFieldAlias("keyMakerModelID")] != DBNull.Value
                            && dataExport.exportFieldMap.ContainsKey("keyCategoryID") && reader4[dataExport.getDataMappingFieldAlias("keyCategoryID")] != DBNull.Value)
                        {
                            // hasData records whether a number or string value was found, and
                            // isSpecial whether any of the product, download or labour keys was.
                            // Both must be true for the row to be kept.
                            bool hasData = false;
                            bool isSpecial = false;

                            // A new value record per row, created before the checks; a row that
                            // fails them leaves this instance unused.
                            outputRecord = new ESDRecordAttributeValue();

                            // Empty-string defaults keep the tuple key free of nulls when these
                            // optional keys are absent. A row with only a product key P1 gets the
                            // key (model, category, P1, "", "").
                            string keyProductID = "";
                            string keyDownloadID = "";
                            string keyLabourID = "";
                            if (dataExport.exportFieldMap.ContainsKey("keyProductID") && reader4[dataExport.getDataMappingFieldAlias("keyProductID")] != DBNull.Value)
                            {
                                // Upper-casing makes keys that differ only by case group together,
                                // so p1 and P1 share a list.
                                keyProductID = reader4[dataExport.getDataMappingFieldAlias("keyProductID")].ToString().Trim().ToUpper();
                                isSpecial = true;
                            }
                            if (dataExport.exportFieldMap.ContainsKey("keyDownloadID") && reader4[dataExport.getDataMappingFieldAlias("keyDownloadID")] != DBNull.Value)
                            {
                                keyDownloadID = reader4[dataExport.getDataMappingFieldAlias("keyDownloadID")].ToString().Trim().ToUpper();
                                isSpecial = true;
                            }
                            if (dataExport.exportFieldMap.ContainsKey("keyLabourID") && reader4[dataExport.getDataMappingFieldAlias("keyLabourID")] != DBNull.Value)
                            {
                                keyLabourID = reader4[dataExport.getDataMappingFieldAlias("keyLabourID")].ToString().Trim().ToUpper();
                                isSpecial = true;
                            }

                            // Both a number and a string may be set on the same record when both
                            // cells are present.
                            if (dataExport.exportFieldMap.ContainsKey("numberValue") && reader4[dataExport.getDataMappingFieldAlias("numberValue")] != DBNull.Value)
                            {
                                try
                                {
                                    outputRecord.numberValue = Convert.ToDecimal(reader4[dataExport.getDataMappingFieldAlias("numberValue")]);
                                }
                                catch (Exception)
                                {
                                    // A number that cannot convert still counts as data and is
                                    // stored as zero, so the row is kept with a 0 value rather
                                    // than dropped.
                                    outputRecord.numberValue = 0.0M;
                                }
                                hasData = true;
                            }
                            if (dataExport.exportFieldMap.ContainsKey("stringValue") && reader4[dataExport.getDataMappingFieldAlias("stringValue")] != DBNull.Value)
                            {
                                // A string cell counts as data even when it is empty after
                                // trimming, since only DBNull is excluded.
                                outputRecord.stringValue = reader4[dataExport.getDataMappingFieldAlias("stringValue")].ToString().Trim();
                                hasData = true;
                            }

                            // The attribute IDs are read only for rows that pass, and are
                            // upper-cased like the grouping key.
                            if (hasData && isSpecial)
                            {
                                outputRecord.keyAttributeProfileID = reader4[dataExport.getDataMappingFieldAlias("keyAttributeProfileID")].ToString().Trim().ToUpper();
                                outputRecord.keyAttributeID = reader4[dataExport.getDataMappingFieldAlias("keyAttributeID")].ToString().Trim().ToUpper();

                                string keyMakerModelID = reader4[dataExport.getDataMappingFieldAlias("keyMakerModelID")].ToString().Trim().ToUpper();
                                string keyCategoryID = reader4[dataExport.getDataMappingFieldAlias("keyCategoryID")].ToString().Trim().ToUpper();

                                // A maker model key that is blank after trimming drops the row,
                                // while a blank category key is kept in the tuple as an empty
                                // string.
                                if (!string.IsNullOrWhiteSpace(keyMakerModelID))
                                {
                                    Tuple<string, string, string, string, string> attributeTuple = new Tuple<string, string, string, string, string>(keyMakerModelID, keyCategoryID, keyProductID, keyDownloadID, keyLabourID);
                                    List<ESDRecordAttributeValue> tupleList;
                                    // TryGetValue finds an existing list for the key. The list is
                                    // created and stored the first time a key is seen, and later
                                    // rows append to the same list.
                                    if (!retrievedAttributes.TryGetValue(attributeTuple, out tupleList))
                                    {
                                        // we need to create this tuple
                                        tupleList = new List<ESDRecordAttributeValue>();
                                        retrievedAttributes[attributeTuple] = tupleList;
                                    }
                                    tupleList.Add(outputRecord);
                                }
                            }
                        }
                    }
                    // Entries added before an exception stay in the dictionary, so the returned
                    // dictionary can be partial when this flag is false. Callers need the flag,
                    // not the count, to know whether the read completed.
                    dataReturned = true;

                    // Update the execution message
                    Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Model Mapping Attributes", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                }
                catch (Exception exp1)
                {
                    //write an error back if fails
                    Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Model Mapping Attributes", 4, exp1.Message, DATA_SOURCE_INTERNAL_NAME);
                }

                //close the ODBC connection
                dbConnection.Close();
            }
            catch (Exception expConnection)
            {
                //write an error back if fails
                Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Model Mapping Attributes", 3, expConnection.Message, DATA_SOURCE_INTERNAL_NAME);
            }

            // Return the custom class of additional attributes
            return retrievedAttributes;
        }
        /// <summary>
        /// Builds a numeric range condition on columnName from two bounds, where zero means no
        /// bound. For bounds 100 and 200 on column d the result is " AND d &gt;= 100 AND d &lt;=
        /// 200". With only 100 it is " AND d &gt;= 100", and with both zero it is empty. The
        /// leading AND means the text has to follow an existing WHERE condition.
        /// </summary>
        public static string setAccountingRecordDateClause(long beginDate, long endDate, string columnName)
        {
            string dateClause = "";
            // Any non-zero value, negative ones included, counts as a bound. A begin later than
            // the end is written as given, which gives a condition that no row meets.
            if ((beginDate != 0) && (endDate != 0))
            {
                // Both bounds are inclusive, and the values are written as plain integers, not
                // quoted.
                dateClause = " AND " + columnName + " >= " + beginDate + " AND " + columnName + " <= " + endDate;
            }
            else if (beginDate != 0)
            {
                dateClause = " AND " + columnName + " >= " + beginDate;
            }
            else if (endDate != 0)
            {
                dateClause = " AND " + columnName + " <= " + endDate;
            }

            // Returns an empty string when both bounds are zero, so appending it leaves the query
            // unchanged.
            return dateClause;
        }
        /// <summary>
        /// Makes the same three-way choice as the numeric clause, but reads each bound as
        /// milliseconds after epochDateTime. Each bound is passed through ToLocalTime and written
        /// as a quoted timestamp in the form yyyy-MM-dd HH:mm:ss, for columns compared as date
        /// text.
        /// </summary>
        public static string setRecordDateStringClause(long beginDate, long endDate, string columnName)
        {
            string recordDateStringClause = "";
            // The format has seconds precision, so the milliseconds part of a bound is lost. A
            // begin of 1999 milliseconds prints the same second as 1000.
            string dateFormat = "yyyy-MM-dd HH:mm:ss";

            if (beginDate != 0 && endDate != 0)
            {
                // For example, begin 1000 and end 61000 give timestamps one second and one minute
                // past epochDateTime. Each passes through ToLocalTime, so the printed text can
                // depend on the time zone of the machine running it.
                recordDateStringClause = " AND " + columnName + " >= '" + epochDateTime.AddMilliseconds(beginDate).ToLocalTime().ToString(dateFormat)
                + "' AND " + columnName + " <= '" + epochDateTime.AddMilliseconds(endDate).ToLocalTime().ToString(dateFormat) + "'";
            }
            else if (beginDate != 0)
            {
                recordDateStringClause = " AND " + columnName + " >= '" + epochDateTime.AddMilliseconds(beginDate).ToLocalTime().ToString(dateFormat) + "'";
            }
            else if (endDate != 0)
            {
                recordDateStringClause = " AND " + columnName + " <= '" + epochDateTime.AddMilliseconds(endDate).ToLocalTime().ToString(dateFormat) + "'";
            }

            // Empty when both bounds are zero; otherwise one or two inclusive quoted conditions,
            // each starting with AND.
            return recordDateStringClause;
        }
    }
}
