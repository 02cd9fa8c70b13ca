/*
 * Reads rows from a SQL Server database and turns them into standards documents for maker model
 * mappings, general ledger accounts and currency exchange rates, plus a grouped attribute lookup
 * for maker model mappings. Each reader builds a connection string from the mapping's data source
 * and runs dataExport.builtDataQuery. For each row it copies only fields that are both present in
 * exportFieldMap and non-null, reading each column through getDataMappingFieldAlias. Connection
 * and setup failures are caught apart from read failures, and each kind is recorded in the
 * document's message and status. A helper builds an SQL date-range fragment for accounting
 * queries, and the sales order export returns an empty document without querying.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

using ConnectorLibrary;
using EcommerceStandardsDocuments;

namespace AdaptorGeneric1
{
    public partial class AdaptorDataSourceTypeMSSQLServer
    {
        // Data Export specific methods
        //
                
        public static ESDocumentMakerModelMapping getMakerModelMappings(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport)
        {
            // The document starts as an unknown error with a code 5 message, an empty detail and
            // null records and configs. The success path or one of the two catch blocks below
            // replaces the message, and the status becomes success only when dataReturned is set.
            ESDocumentMakerModelMapping doc = new ESDocumentMakerModelMapping(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Model Mappings", 5, "", DATA_SOURCE_INTERNAL_NAME), null, null);
            List<ESDRecordMakerModelMapping> records = new List<ESDRecordMakerModelMapping>();
        
            // One variable is reused across rows; each kept row gets a fresh instance before it is
            // added, so earlier list entries are never overwritten.
            ESDRecordMakerModelMapping record = null;
 
            // Records returned flag
            //        
            bool dataReturned = false;
            // Filled only after every row has been read, and attached to the document only on
            // success.
            Dictionary<string, string> configs = new Dictionary<string, string>();
            
            try
            {
                // The cast is inside the outer try, so a data source of another type throws
                // InvalidCastException and is reported as incorrect configuration, not as a
                // processing error.
                AdaptorDataSourceMSSQLServer dataSource = (AdaptorDataSourceMSSQLServer)dataExport.adaptorDataSource;
                
                // Builds a SQL-authentication connection string from the data source's location,
                // database name, user name and password.
                SqlConnectionStringBuilder sqlBuilder = new SqlConnectionStringBuilder();

                sqlBuilder.DataSource = dataSource.dataSourceLocation;
                sqlBuilder.InitialCatalog = dataSource.dataSourceName;
                sqlBuilder.UserID = dataSource.dataSourceUserName;
                sqlBuilder.Password = dataSource.dataSourceUserPassword;

                SqlConnection sql = new SqlConnection(sqlBuilder.ConnectionString);
                                           
                SqlCommand sqlCommand = new SqlCommand(dataExport.builtDataQuery, sql);
                // Opening is in the outer try, so an unreachable server or rejected login ends in
                // the code 3 catch with the incorrect-configuration status.
                sql.Open();
                  
                try
                {                      
                    SqlDataReader dataSet = sqlCommand.ExecuteReader();

                    while (dataSet.Read())
                    {
                        // A row is kept only when both keyMakerModelID and keyCategoryID are
                        // mapped and non-null. ContainsKey runs first and && short-circuits, so
                        // the reader is never indexed with the alias of an unmapped field. If
                        // either field is unmapped, every row is skipped and the export still
                        // succeeds with an empty array. Convert.DBNull is the same object as
                        // DBNull.Value, so both comparisons test the same thing.
                        if ((dataExport.exportFieldMap.ContainsKey("keyMakerModelID") && dataSet[dataExport.getDataMappingFieldAlias("keyMakerModelID")] != System.DBNull.Value) && (dataExport.exportFieldMap.ContainsKey("keyCategoryID") && dataSet[dataExport.getDataMappingFieldAlias("keyCategoryID")] != Convert.DBNull))
                        {
                            record = new ESDRecordMakerModelMapping();                        
                            
                            // Values are stringified and trimmed, so a column value of " MM1 " is
                            // stored as "MM1", and numeric keys become their text form.
                            record.keyMakerModelID = dataSet[dataExport.getDataMappingFieldAlias("keyMakerModelID")].ToString().Trim();
                            record.keyCategoryID = dataSet[dataExport.getDataMappingFieldAlias("keyCategoryID")].ToString().Trim();

                            // The optional keys follow the same pattern: each is set only when its
                            // field is mapped and the column is non-null, otherwise it keeps its
                            // default.
                            if (dataExport.exportFieldMap.ContainsKey("keyProductID") && dataSet[dataExport.getDataMappingFieldAlias("keyProductID")] != System.DBNull.Value)
                            {
                                record.keyProductID = dataSet[dataExport.getDataMappingFieldAlias("keyProductID")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("keyDownloadID") && dataSet[dataExport.getDataMappingFieldAlias("keyDownloadID")] != System.DBNull.Value)
                            {
                                record.keyDownloadID = dataSet[dataExport.getDataMappingFieldAlias("keyDownloadID")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("keyLabourID") && dataSet[dataExport.getDataMappingFieldAlias("keyLabourID")] != System.DBNull.Value)
                            {
                                record.keyLabourID = dataSet[dataExport.getDataMappingFieldAlias("keyLabourID")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("quantity") && dataSet[dataExport.getDataMappingFieldAlias("quantity")] != Convert.DBNull)
                            {
                                // A quantity that cannot be converted, for example the text "abc",
                                // is ignored. The field keeps its default and the row is still
                                // added.
                                try
                                {
                                    record.quantity = Convert.ToDecimal(dataSet[dataExport.getDataMappingFieldAlias("quantity")]);  
                                }
                                catch
                                {
                                }
                            }
                            
                            records.Add(record);
                        }
                    }
                                        
                    // Reached only when the whole reader loop finishes. If an exception is thrown
                    // while reading, this step is skipped and no column list is produced.
                    configs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
                    // Set even when no rows matched, so an empty result counts as success with a
                    // zero-length array.
                    dataReturned = true;
                    
                    // On success the message uses code 1 and carries the query text in place of an
                    // error.
                    doc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Model Mappings", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                }
                catch(Exception dse)
                {
                    // A failure while executing or reading records code 4 with the exception text
                    // and the data-source-processing status. Rows collected before the failure are
                    // discarded because dataReturned stays false.
                    doc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Model Mappings", 4, dse.Message, DATA_SOURCE_INTERNAL_NAME);
                    doc.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }
                
                // Placed after the inner try/catch, so the connection is closed whether reading
                // finished or its failure was caught.
                sql.Close();
            }
            catch (Exception e)
            {
                // Any failure outside the reading block, such as the cast, the connection string
                // or Open, records code 3 with the exception text.
                doc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Model Mappings", 3, e.Message, DATA_SOURCE_INTERNAL_NAME);
                doc.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }
             
            // Only here are the records and configs attached and the status set to success. Both
            // failure paths leave dataRecords and configs null.
            if (dataReturned)
            {
                doc.dataRecords = records.ToArray();
                doc.configs = configs;
                doc.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            return doc;
        }
        
        /// <summary>
        /// Exports general ledger accounts with the same connect, read and report sequence as the
        /// maker model export. Its only required column is keyGLAccountID.
        /// </summary>
        public static ESDocumentGeneralLedgerAccount getGeneralLedgerAccounts(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport)
        {
            ESDocumentGeneralLedgerAccount doc = new ESDocumentGeneralLedgerAccount(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "General Ledger Accounts", 5, "", DATA_SOURCE_INTERNAL_NAME), null, null);
            List<ESDRecordGeneralLedgerAccount> records = new List<ESDRecordGeneralLedgerAccount>();
        
            ESDRecordGeneralLedgerAccount record = null;
            Dictionary<string, int> glAccountMap = new Dictionary<string, int>();
 
            // Records returned flag
            //        
            bool dataReturned = false;
            Dictionary<string, string> configs = new Dictionary<string, string>();
            
            try
            {
                AdaptorDataSourceMSSQLServer dataSource = (AdaptorDataSourceMSSQLServer) dataExport.adaptorDataSource;
                
                SqlConnectionStringBuilder sqlBuilder = new SqlConnectionStringBuilder();

                sqlBuilder.DataSource = dataSource.dataSourceLocation;
                sqlBuilder.InitialCatalog = dataSource.dataSourceName;
                sqlBuilder.UserID = dataSource.dataSourceUserName;
                sqlBuilder.Password = dataSource.dataSourceUserPassword;

                SqlConnection sql = new SqlConnection(sqlBuilder.ConnectionString);                                
                sql.Open();
                  
                try
                {      
                    // The command is created after the connection is open, inside the reading
                    // block.
                    SqlCommand sqlCommand = new SqlCommand(dataExport.builtDataQuery, sql);
                  
                    SqlDataReader dataSet = sqlCommand.ExecuteReader();
                
                    while (dataSet.Read())
                    {
                        // Rows with an unmapped or null keyGLAccountID are skipped. Every other
                        // field is optional.
                        if (dataExport.exportFieldMap.ContainsKey("keyGLAccountID") && dataSet[dataExport.getDataMappingFieldAlias("keyGLAccountID")] != System.DBNull.Value)
                        {
                            record = new ESDRecordGeneralLedgerAccount();
                            
                            record.keyGLAccountID = dataSet[dataExport.getDataMappingFieldAlias("keyGLAccountID")].ToString().Trim();

                            // Text fields are trimmed when copied. A mapped column that is null
                            // leaves the record field at its default.
                            if (dataExport.exportFieldMap.ContainsKey("glAccountCode") && dataSet[dataExport.getDataMappingFieldAlias("glAccountCode")] != System.DBNull.Value)
                            {
                                record.glAccountCode = dataSet[dataExport.getDataMappingFieldAlias("glAccountCode")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("name") && dataSet[dataExport.getDataMappingFieldAlias("name")] != System.DBNull.Value)
                            {
                                record.name = dataSet[dataExport.getDataMappingFieldAlias("name")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("description") && dataSet[dataExport.getDataMappingFieldAlias("description")] != System.DBNull.Value)
                            {
                                record.description = dataSet[dataExport.getDataMappingFieldAlias("description")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("accountClass") && dataSet[dataExport.getDataMappingFieldAlias("accountClass")] != System.DBNull.Value)
                            {
                                record.accountClass = dataSet[dataExport.getDataMappingFieldAlias("accountClass")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("balance") && dataSet[dataExport.getDataMappingFieldAlias("balance")] != System.DBNull.Value)
                            {
                                // Unlike quantity above, balance has no local try. A value
                                // Convert.ToDecimal rejects aborts the whole read into the code 4
                                // catch, and no accounts are returned.
                                record.balance = Convert.ToDecimal(dataSet[dataExport.getDataMappingFieldAlias("balance")]);
                            }
                            if (dataExport.exportFieldMap.ContainsKey("keyTaxcodeID") && dataSet[dataExport.getDataMappingFieldAlias("keyTaxcodeID")] != System.DBNull.Value)
                            {
                                record.keyTaxcodeID = dataSet[dataExport.getDataMappingFieldAlias("keyTaxcodeID")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("keyParentGLAccountID") && dataSet[dataExport.getDataMappingFieldAlias("keyParentGLAccountID")] != System.DBNull.Value)
                            {
                                // The parent account ID is copied as text. Nothing here checks
                                // that it matches another row's keyGLAccountID.
                                record.keyParentGLAccountID = dataSet[dataExport.getDataMappingFieldAlias("keyParentGLAccountID")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("accountType") && dataSet[dataExport.getDataMappingFieldAlias("accountType")] != System.DBNull.Value)
                            {
                                record.accountType = dataSet[dataExport.getDataMappingFieldAlias("accountType")].ToString().Trim();
                            }
                            
                            records.Add(record);
                        }
                    }
                    
                    configs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
                    dataReturned = true;
                    
                    doc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "General Ledger Accounts", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                }
                catch(Exception dse)
                {
                    doc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "General Ledger Accounts", 4, dse.Message, DATA_SOURCE_INTERNAL_NAME);
                    doc.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }
                
                sql.Close();
            }
            catch (Exception e)
            {
                doc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "General Ledger Accounts", 3, e.Message, DATA_SOURCE_INTERNAL_NAME);
                doc.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }
             
            // Records go onto the document only when the reader loop completed.
            if (dataReturned)
            {
                doc.dataRecords = records.ToArray();
                doc.configs = configs;
                doc.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            return doc;
        }
        
        /// <summary>
        /// Exports currency exchange rates with the same connect, read and report sequence. Its
        /// only required column is keyCurrencyExchangeRateID.
        /// </summary>
        public static ESDocumentCurrencyExchangeRate getCurrencyExchangeRates(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport)
        {
            ESDocumentCurrencyExchangeRate doc = new ESDocumentCurrencyExchangeRate(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Currency Exchange Rates", 5, "", DATA_SOURCE_INTERNAL_NAME), null, null);
            List<ESDRecordCurrencyExchangeRate> records = new List<ESDRecordCurrencyExchangeRate>();
        
            ESDRecordCurrencyExchangeRate record = null;
            Dictionary<string, int> glAccountMap = new Dictionary<string, int>();
 
            // Records returned flag
            //        
            bool dataReturned = false;
            Dictionary<string, string> configs = new Dictionary<string, string>();

            try
            {
                AdaptorDataSourceMSSQLServer dataSource = (AdaptorDataSourceMSSQLServer) dataExport.adaptorDataSource;
                
                SqlConnectionStringBuilder sqlBuilder = new SqlConnectionStringBuilder();

                sqlBuilder.DataSource = dataSource.dataSourceLocation;
                sqlBuilder.InitialCatalog = dataSource.dataSourceName;
                sqlBuilder.UserID = dataSource.dataSourceUserName;
                sqlBuilder.Password = dataSource.dataSourceUserPassword;

                SqlConnection sql = new SqlConnection(sqlBuilder.ConnectionString);                                
                sql.Open();
                  
                try
                {      
                    SqlCommand sqlCommand = new SqlCommand(dataExport.builtDataQuery, sql);
                  
                    SqlDataReader dataSet = sqlCommand.ExecuteReader();
                
                    while (dataSet.Read())
                    {
                        // Rows whose ID column is unmapped or null are skipped. Sell and buy
                        // currency details and the rate are optional.
                        if (dataExport.exportFieldMap.ContainsKey("keyCurrencyExchangeRateID") && dataSet[dataExport.getDataMappingFieldAlias("keyCurrencyExchangeRateID")] != System.DBNull.Value)
                        {
                            record = new ESDRecordCurrencyExchangeRate();
                            
                            record.keyCurrencyExchangeRateID = dataSet[dataExport.getDataMappingFieldAlias("keyCurrencyExchangeRateID")].ToString().Trim();
                                                
                            if (dataExport.exportFieldMap.ContainsKey("sellCurrencyCode") && dataSet[dataExport.getDataMappingFieldAlias("sellCurrencyCode")] != System.DBNull.Value)
                            {
                                record.sellCurrencyCode = dataSet[dataExport.getDataMappingFieldAlias("sellCurrencyCode")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("sellCurrencyName") && dataSet[dataExport.getDataMappingFieldAlias("sellCurrencyName")] != System.DBNull.Value)
                            {
                                record.sellCurrencyName = dataSet[dataExport.getDataMappingFieldAlias("sellCurrencyName")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("sellCurrencyType") && dataSet[dataExport.getDataMappingFieldAlias("sellCurrencyType")] != System.DBNull.Value)
                            {
                                record.sellCurrencyType = dataSet[dataExport.getDataMappingFieldAlias("sellCurrencyType")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("buyCurrencyCode") && dataSet[dataExport.getDataMappingFieldAlias("buyCurrencyCode")] != System.DBNull.Value)
                            {
                                record.buyCurrencyCode = dataSet[dataExport.getDataMappingFieldAlias("buyCurrencyCode")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("exchangeRate") && dataSet[dataExport.getDataMappingFieldAlias("exchangeRate")] != System.DBNull.Value)
                            {
                                // The rate is converted without a local try, so one unconvertible
                                // value fails the whole export with the data-source-processing
                                // status.
                                record.exchangeRate = Convert.ToDecimal(dataSet[dataExport.getDataMappingFieldAlias("exchangeRate")]);
                            }
                            if (dataExport.exportFieldMap.ContainsKey("buyCurrencyName") && dataSet[dataExport.getDataMappingFieldAlias("buyCurrencyName")] != System.DBNull.Value)
                            {
                                record.buyCurrencyName = dataSet[dataExport.getDataMappingFieldAlias("buyCurrencyName")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("buyCurrencyType") && dataSet[dataExport.getDataMappingFieldAlias("buyCurrencyType")] != System.DBNull.Value)
                            {
                                record.buyCurrencyType = dataSet[dataExport.getDataMappingFieldAlias("buyCurrencyType")].ToString().Trim();
                            }
                            
                            records.Add(record);
                        }
                    }
                    
                    configs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
                    dataReturned = true;
                    
                    // Success message code 1 with the query text. A read failure replaces it with
                    // code 4 below.
                    doc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Currency Exchange Rates", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                }
                catch(Exception dse)
                {
                    doc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Currency Exchange Rates", 4, dse.Message, DATA_SOURCE_INTERNAL_NAME);
                    doc.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }
                
                sql.Close();
            }
            catch (Exception e)
            {
                doc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Currency Exchange Rates", 3, e.Message, DATA_SOURCE_INTERNAL_NAME);
                doc.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }
             
            if (dataReturned)
            {
                doc.dataRecords = records.ToArray();
                doc.configs = configs;
                doc.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            return doc;
        }   
        
        /// <summary>
        /// Returns at once without opening a connection. The status is unknown error, the message
        /// is code 5 with an empty detail, and the array holds no records rather than being null.
        /// </summary>
        public static ESDocumentOrderSale getOrderSales(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport)
        {
            return new ESDocumentOrderSale(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Sales Orders", 5, ""), new ESDRecordOrderSale[0], null);
        }
        
        /// <summary>
        /// Groups attribute values by a five-part key of maker model, category, product, download
        /// and labour IDs. The bool out parameter reports whether the query was read to the end.
        /// Unlike the document exporters, this returns a bare dictionary, so the caller must check
        /// dataReturned.
        /// </summary>
        public static Dictionary<Tuple<string, string, string, string, string>, List<ESDRecordAttributeValue>> getMakerModelMappingAttributeRecords(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, out bool dataReturned)
        {
            Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Model Mapping Attributes", 5, "", DATA_SOURCE_INTERNAL_NAME);

            // Define the return object
            Dictionary<Tuple<string, string, string, string, string>, List<ESDRecordAttributeValue>> mappingAttributeRecords = new Dictionary<Tuple<string, string, string, string, string>, List<ESDRecordAttributeValue>>();
            
            List<ESDRecordMakerModelMapping> mappingRecords = new List<ESDRecordMakerModelMapping>();
            ESDRecordAttributeValue mappingAttributeRecord = null;
            
            // An out parameter must be assigned before any return. It stays false unless the
            // reader loop completes.
            dataReturned = false;
 
            try
            {
                AdaptorDataSourceMSSQLServer dataSource = (AdaptorDataSourceMSSQLServer) dataExport.adaptorDataSource;
                
                SqlConnectionStringBuilder sqlBuilder = new SqlConnectionStringBuilder();

                sqlBuilder.DataSource = dataSource.dataSourceLocation;
                sqlBuilder.InitialCatalog = dataSource.dataSourceName;
                sqlBuilder.UserID = dataSource.dataSourceUserName;
                sqlBuilder.Password = dataSource.dataSourceUserPassword;
                                         
                SqlConnection sql = new SqlConnection(sqlBuilder.ConnectionString);
                                           
                SqlCommand sqlCommand = new SqlCommand(dataExport.builtDataQuery, sql);
                sql.Open();
                  
                try
                {      
                    SqlDataReader dataSet = sqlCommand.ExecuteReader();
                    
                    while (dataSet.Read())
                    {
                        // Four columns are required here: attribute profile, attribute, maker
                        // model and category. If any of them is unmapped or null the row is
                        // skipped, with the same short-circuit order as the other exporters.
                        if ((dataExport.exportFieldMap.ContainsKey("keyAttributeProfileID") && dataSet[dataExport.getDataMappingFieldAlias("keyAttributeProfileID")] != System.DBNull.Value) &&
                            (dataExport.exportFieldMap.ContainsKey("keyAttributeID") && dataSet[dataExport.getDataMappingFieldAlias("keyAttributeID")] != System.DBNull.Value) && 
                            (dataExport.exportFieldMap.ContainsKey("keyMakerModelID") && dataSet[dataExport.getDataMappingFieldAlias("keyMakerModelID")] != System.DBNull.Value) &&
                            (dataExport.exportFieldMap.ContainsKey("keyCategoryID") && dataSet[dataExport.getDataMappingFieldAlias("keyCategoryID")] != Convert.DBNull))
                        {
                            // A row is grouped only if it carries at least one value, numeric or
                            // text, and at least one of the product, download or labour IDs. These
                            // flags track both conditions as the columns are examined.
                            bool valueExists = false;
                            bool productExists = false;
                            mappingAttributeRecord = new ESDRecordAttributeValue();

                            // Absent IDs stay as empty strings, so in the tuple key an unmapped or
                            // null item ID is "".
                            string keyProductID = "";
                            string keyDownloadID = "";
                            string keyLabourID = "";
                            if (dataExport.exportFieldMap.ContainsKey("keyProductID") && dataSet[dataExport.getDataMappingFieldAlias("keyProductID")] != System.DBNull.Value)
                            {
                                // Keys are trimmed and upper-cased, so rows with "p9" and " P9 "
                                // fall into the same group.
                                keyProductID = dataSet[dataExport.getDataMappingFieldAlias("keyProductID")].ToString().Trim().ToUpper();
                                // Any one of the three item IDs is enough to satisfy the item
                                // condition.
                                productExists = true;
                            }
                            if (dataExport.exportFieldMap.ContainsKey("keyDownloadID") && dataSet[dataExport.getDataMappingFieldAlias("keyDownloadID")] != System.DBNull.Value)
                            {
                                keyDownloadID = dataSet[dataExport.getDataMappingFieldAlias("keyDownloadID")].ToString().Trim().ToUpper();
                                productExists = true;
                            }
                            if (dataExport.exportFieldMap.ContainsKey("keyLabourID") && dataSet[dataExport.getDataMappingFieldAlias("keyLabourID")] != System.DBNull.Value)
                            {
                                keyLabourID = dataSet[dataExport.getDataMappingFieldAlias("keyLabourID")].ToString().Trim().ToUpper();
                                productExists = true;
                            }
                            
                            if (dataExport.exportFieldMap.ContainsKey("numberValue") && dataSet[dataExport.getDataMappingFieldAlias("numberValue")] != System.DBNull.Value)
                            {
                                try
                                {
                                    // An unconvertible number becomes 0 instead of being skipped,
                                    // and it still counts as a present value below.
                                    mappingAttributeRecord.numberValue = Convert.ToDecimal(dataSet[dataExport.getDataMappingFieldAlias("numberValue")]);    
                                }
                                catch(Exception)
                                {
                                    mappingAttributeRecord.numberValue = 0.0m;
                                }
                                valueExists = true;
                            }
                            if (dataExport.exportFieldMap.ContainsKey("stringValue") && dataSet[dataExport.getDataMappingFieldAlias("stringValue")] != System.DBNull.Value)
                            {
                                // Only stringValue is trimmed. It is not upper-cased like the key
                                // fields.
                                mappingAttributeRecord.stringValue = dataSet[dataExport.getDataMappingFieldAlias("stringValue")].ToString().Trim();
                                valueExists = true;
                            }

                            // Rows lacking either a value or an item ID are dropped without error.
                            if (valueExists && productExists)
                            {
                                // Profile and attribute IDs are normalised the same way as the key
                                // parts, so matching against them elsewhere must also use upper
                                // case.
                                mappingAttributeRecord.keyAttributeProfileID = dataSet[dataExport.getDataMappingFieldAlias("keyAttributeProfileID")].ToString().Trim().ToUpper();
                                mappingAttributeRecord.keyAttributeID = dataSet[dataExport.getDataMappingFieldAlias("keyAttributeID")].ToString().Trim().ToUpper();

                                string keyMakerMapping = dataSet[dataExport.getDataMappingFieldAlias("keyMakerModelID")].ToString().Trim().ToUpper();
                                string keyCategory = dataSet[dataExport.getDataMappingFieldAlias("keyCategoryID")].ToString().Trim().ToUpper();

                                // A maker model ID that is empty after trimming drops the row. An
                                // empty category ID is still accepted as a key part.
                                if (!String.IsNullOrWhiteSpace(keyMakerMapping))
                                {
                                    // For example, maker model " mm1 ", category "cat2", product
                                    // "p9" and no download or labour ID give the key ("MM1",
                                    // "CAT2", "P9", "", "").
                                    Tuple<string, string, string, string, string> tupleKey = new Tuple<string, string, string, string, string>(keyMakerMapping, keyCategory, keyProductID, keyDownloadID, keyLabourID);

                                    List<ESDRecordAttributeValue> attributeValues = null;
                                    // Rows sharing a key are appended to one list in reader order.
                                    // The first row for a key creates and stores that list.
                                    if (!mappingAttributeRecords.TryGetValue(tupleKey, out attributeValues))
                                    {
                                        attributeValues = new List<ESDRecordAttributeValue>();
                                        mappingAttributeRecords[tupleKey] = attributeValues;
                                    }
                                    attributeValues.Add(mappingAttributeRecord);
                                }       
                            }
                        }
                    }
                    
                    // If reading throws partway through, this flag stays false, but the dictionary
                    // still holds the groups built before the failure and is returned anyway.
                    dataReturned = true;
                    
                    Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Model Mapping Attributes", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                }
                catch(Exception dse)
                {
                    Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Model Mapping Attributes", 4, dse.Message, DATA_SOURCE_INTERNAL_NAME);
                }
                
                sql.Close();
            }
            catch (Exception e)
            {
                Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Maker Model Mapping Attributes", 3, e.Message, DATA_SOURCE_INTERNAL_NAME);
            }
            
            // Returned whether or not reading succeeded, so an empty dictionary can mean no
            // matching rows or a failure before any row was grouped.
            return mappingAttributeRecords;
        }
        
        /// <summary>
        /// Builds a fragment to append to an accounting query. A bound of 0 means that side of the
        /// range is open.
        /// </summary>
        public static string setAccountingRecordDateClause(long beginDate, long endDate, string columnName)
        {
            string dateClause = "";
            
            // And dates to the query if any are present
            //
            if ((beginDate != 0) && (endDate != 0))
            {
                // The fragment begins with " AND ", so it must follow a condition the query
                // already has.
                dateClause = " AND " + columnName + " >= " + beginDate + " AND " + columnName + " <= " + endDate;
            }
            else if (beginDate != 0)
            {
                // With only beginDate 100, the result is " AND d >= 100".
                dateClause = " AND " + columnName + " >= " + beginDate;
            }
            else if (endDate != 0)
            {
                // With only endDate 200, the result is " AND d <= 200". When both bounds are 0,
                // the empty string is returned and the query is left unchanged.
                dateClause = " AND " + columnName + " <= " + endDate;
            }
            
            // Return the clause
            //
            return dateClause;
        }
    }
}
