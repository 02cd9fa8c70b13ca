/*
 * Reads product stock quantities, sales representatives, product alternate codes and product
 * images from a SQLite database file and packs each kind into an ESDocument result. Each method
 * follows the same steps. It starts with an unknown-error result and takes the mapping's prebuilt
 * query. It opens a connection to the mapping's file and copies each mapped column, looked up by
 * its alias, onto a record. Only after the whole read succeeds does it attach the records, a
 * dataFields config entry and success. Connection-stage failures give a configuration error;
 * read-stage failures give a data source processing error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EcommerceStandardsDocuments;
using ConnectorLibrary;
using System.Data.SQLite;
using System.IO;

namespace AdaptorGeneric1
{
    partial class AdaptorDataSourceTypeSQLiteDB
    {
        /**
         * This method will extract the product stock quantity from the SQLite database. 
         * <p/>
         * Must return an <code>ESDocumentStockQuantity</code> object with the result data
         */
        public static ESDocumentStockQuantity getProductStockQuantities(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, string keyProductID, string obtainAll)
        {
            // Starts as RESULT_ERROR_UNKNOWN, so any path that does not reach the success block
            // still reports failure; records and configs are attached only at the end, after a
            // complete read.
            ESDocumentStockQuantity result = new ESDocumentStockQuantity(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Stock Quantity", 5, "", DATA_SOURCE_INTERNAL_NAME), null, null);

            List<ESDRecordStockQuantity> results = new List<ESDRecordStockQuantity>();
            ESDRecordStockQuantity resultRecord = null;
            // Set only after the last row is read and the column list built; it alone decides
            // whether records, configs and success status are attached after the try blocks.
            bool dataProcessedOK = false;
            // Holds the single dataFields entry added after a full read; it reaches the result
            // only on success.
            Dictionary<string, string> configValues = new Dictionary<string, string>();

            try
            {
                // Default where clause that matches every row, used when obtainAll is "Y" or when
                // no keyProductID field is mapped.
                string queryWhere = " 1=1 ";
                // Narrows to one product only when obtainAll is not "Y" and the mapping has a
                // keyProductID entry. The comparison uses the mapping's source field rather than
                // its alias, because it sits inside the table query. Single quotes are doubled, so
                // a key AB'C becomes 'AB''C'. A null keyProductID makes Replace throw, which the
                // outer catch reports as a configuration error.
                if (obtainAll != "Y" && dataExport.exportFieldMap.ContainsKey("keyProductID"))
                {
                    queryWhere = " " + dataExport.getDataMappingSourceField("keyProductID") + "='" + keyProductID.Replace("'", "''") + "' ";
                }

                // Fills the three placeholders of the prebuilt query: the escaped key, obtainAll
                // reduced to "Y" or "N" (any other value, null included, becomes "N"), and the
                // where clause above. For example obtainAll "Y" turns {whereClause} into 1=1. A
                // query without these placeholders runs unchanged.
                string query = dataExport.builtDataQuery.Replace("{keyProductID}", keyProductID.Replace("'", "''")).Replace("{obtainAll}", obtainAll == "Y" ? "Y" : "N").Replace("{whereClause}", queryWhere);


                // The cast throws if the mapping points at another kind of data source; being
                // inside the outer try, that is reported as a configuration error.
                AdaptorDataSourceSQLiteDB dataSource = (AdaptorDataSourceSQLiteDB)dataExport.adaptorDataSource;

                // Building and opening the connection sit in the outer try, so a bad file path or
                // connection string ends the export as a configuration error before any row is
                // read.
                SQLiteConnection sql_conn = new SQLiteConnection(getDatabaseConnectionString(dataSource.dataSourceFilePath));
                SQLiteCommand sql_cmd = new SQLiteCommand(query, sql_conn);
                sql_conn.Open();

                // The inner try separates failures while executing and reading from failures while
                // connecting; once it catches, execution continues to the Close call below.
                try
                {

                    // Columns are read by alias name; if a mapped alias is missing from the result
                    // set the reader's indexer throws, which ends the whole export through the
                    // inner catch rather than skipping that field.
                    SQLiteDataReader dataReader = sql_cmd.ExecuteReader();
                    while (dataReader.Read())
                    {
                        // Rows whose product key is unmapped or NULL are skipped, so every
                        // returned record has a trimmed keyProductID. ContainsKey is checked first
                        // so an unmapped field never touches the reader.
                        if (dataExport.exportFieldMap.ContainsKey("keyProductID") && dataReader[dataExport.getDataMappingFieldAlias("keyProductID")] != DBNull.Value)
                        {
                            resultRecord = new ESDRecordStockQuantity();
                            resultRecord.keyProductID = dataReader[dataExport.getDataMappingFieldAlias("keyProductID")].ToString().Trim();

                            // Each quantity is optional: if unmapped or NULL the record keeps its
                            // default. Convert.ToDecimal accepts numeric columns and numeric text,
                            // so "12.5" gives 12.5, while text such as "n/a" throws and is stored
                            // as 0 instead of failing the row. The same pattern repeats for each
                            // quantity below.
                            if (dataExport.exportFieldMap.ContainsKey("qtyAvailable") && dataReader[dataExport.getDataMappingFieldAlias("qtyAvailable")] != DBNull.Value)
                            {
                                try
                                {
                                    resultRecord.qtyAvailable = Convert.ToDecimal(dataReader[dataExport.getDataMappingFieldAlias("qtyAvailable")]);
                                }
                                catch (Exception) { resultRecord.qtyAvailable = 0; }
                            }
                            if (dataExport.exportFieldMap.ContainsKey("qtyOnHand") && dataReader[dataExport.getDataMappingFieldAlias("qtyOnHand")] != DBNull.Value)
                            {
                                try
                                {
                                    resultRecord.qtyOnHand = Convert.ToDecimal(dataReader[dataExport.getDataMappingFieldAlias("qtyOnHand")]);
                                }
                                catch (Exception) { resultRecord.qtyOnHand = 0; }
                            }
                            if (dataExport.exportFieldMap.ContainsKey("qtyOrdered") && dataReader[dataExport.getDataMappingFieldAlias("qtyOrdered")] != DBNull.Value)
                            {
                                try
                                {
                                    resultRecord.qtyOrdered = Convert.ToDecimal(dataReader[dataExport.getDataMappingFieldAlias("qtyOrdered")]);
                                }
                                catch (Exception) { resultRecord.qtyOrdered = 0; }
                            }
                            if (dataExport.exportFieldMap.ContainsKey("qtyOrderable") && dataReader[dataExport.getDataMappingFieldAlias("qtyOrderable")] != DBNull.Value)
                            {
                                try
                                {
                                    resultRecord.qtyOrderable = Convert.ToDecimal(dataReader[dataExport.getDataMappingFieldAlias("qtyOrderable")]);
                                }
                                catch (Exception) { resultRecord.qtyOrderable = 0; }
                            }
                            if (dataExport.exportFieldMap.ContainsKey("qtyBackordered") && dataReader[dataExport.getDataMappingFieldAlias("qtyBackordered")] != DBNull.Value)
                            {
                                try
                                {
                                    resultRecord.qtyBackordered = Convert.ToDecimal(dataReader[dataExport.getDataMappingFieldAlias("qtyBackordered")]);
                                }
                                catch (Exception) { resultRecord.qtyBackordered = 0; }
                            }
                            if (dataExport.exportFieldMap.ContainsKey("qtyReserved") && dataReader[dataExport.getDataMappingFieldAlias("qtyReserved")] != DBNull.Value)
                            {
                                try
                                {
                                    resultRecord.qtyReserved = Convert.ToDecimal(dataReader[dataExport.getDataMappingFieldAlias("qtyReserved")]);
                                }
                                catch (Exception) { resultRecord.qtyReserved = 0; }
                            }
                            if (dataExport.exportFieldMap.ContainsKey("qtyConsigned") && dataReader[dataExport.getDataMappingFieldAlias("qtyConsigned")] != DBNull.Value)
                            {
                                try
                                {
                                    resultRecord.qtyConsigned = Convert.ToDecimal(dataReader[dataExport.getDataMappingFieldAlias("qtyConsigned")]);
                                }
                                catch (Exception) { resultRecord.qtyConsigned = 0; }
                            }

                            // Added only after all optional fields are set, giving one record per
                            // qualifying row in reader order.
                            results.Add(resultRecord);
                        }
                    }
                    // Reached only when every row was read without error; the column list is built
                    // from the field map, not from the rows, so it is present even when no rows
                    // matched.
                    configValues.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
                    dataProcessedOK = true;
                    // The success message carries the query with its placeholders filled in,
                    // showing exactly what was run.
                    result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Stock Quantity", 1, query, DATA_SOURCE_INTERNAL_NAME);


                }
                catch (Exception e1)
                {
                    // A read-time failure leaves dataProcessedOK false, so records gathered before
                    // the failure are not attached to the result.
                    result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Stock Quantity", 4, e1.Message, DATA_SOURCE_INTERNAL_NAME);
                    result.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }

                // Runs after both the completed read and the inner catch.
                sql_conn.Close();


            }
            catch (Exception e2)
            {
                // Covers the cast, connection setup and opening, and the null-key case above; the
                // status is a configuration error rather than a processing error.
                result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Stock Quantity", 3, e2.Message, DATA_SOURCE_INTERNAL_NAME);
                result.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Only a complete read replaces the error status with success; otherwise the status
            // and message set above are returned and dataRecords stays as the constructor set it.
            if (dataProcessedOK)
            {
                result.dataRecords = results.ToArray();
                result.configs = configValues;
                result.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }



            return result;
        }




        /// <summary>
        /// Runs the mapping's prebuilt query as it stands, with no placeholder replacement or
        /// filtering, and returns a record for each row that has a sales rep key; error handling
        /// and result assembly match the stock quantity export.
        /// </summary>
        public static ESDocumentSalesRep getSalesReps(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport)
        {
            ESDocumentSalesRep result = new ESDocumentSalesRep(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Sales Representative", 5, "", DATA_SOURCE_INTERNAL_NAME), null, null);

            List<ESDRecordSalesRep> results = new List<ESDRecordSalesRep>();
            ESDRecordSalesRep resultRecord = null;
            bool dataProcessedOK = false;
            Dictionary<string, string> configValues = new Dictionary<string, string>();

            try
            {
                AdaptorDataSourceSQLiteDB dataSource = (AdaptorDataSourceSQLiteDB)dataExport.adaptorDataSource;

                SQLiteConnection sql_conn = new SQLiteConnection(getDatabaseConnectionString(dataSource.dataSourceFilePath));
                // Nothing is substituted into the stored query here, so it is executed exactly as
                // built by the mapping.
                SQLiteCommand sql_cmd = new SQLiteCommand(dataExport.builtDataQuery, sql_conn);
                sql_conn.Open();

                try
                {

                    SQLiteDataReader dataReader = sql_cmd.ExecuteReader();
                    while (dataReader.Read())
                    {
                        // Rows without a mapped, non-NULL keySalesRepID are skipped; the text
                        // fields below are trimmed and left at their defaults when unmapped or
                        // NULL.
                        if (dataExport.exportFieldMap.ContainsKey("keySalesRepID") && dataReader[dataExport.getDataMappingFieldAlias("keySalesRepID")] != DBNull.Value)
                        {
                            resultRecord = new ESDRecordSalesRep();
                            resultRecord.keySalesRepID = dataReader[dataExport.getDataMappingFieldAlias("keySalesRepID")].ToString().Trim();

                            if (dataExport.exportFieldMap.ContainsKey("contact") && dataReader[dataExport.getDataMappingFieldAlias("contact")] != DBNull.Value)
                            {
                                resultRecord.contact = dataReader[dataExport.getDataMappingFieldAlias("contact")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("name") && dataReader[dataExport.getDataMappingFieldAlias("name")] != DBNull.Value)
                            {
                                resultRecord.name = dataReader[dataExport.getDataMappingFieldAlias("name")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("salesRepCode") && dataReader[dataExport.getDataMappingFieldAlias("salesRepCode")] != DBNull.Value)
                            {
                                resultRecord.salesRepCode = dataReader[dataExport.getDataMappingFieldAlias("salesRepCode")].ToString().Trim();
                            }
                            // Only the exact trimmed text "Y" gives true; "y", "1" or "N" all give
                            // false. When the column is unmapped or NULL the record keeps its
                            // default.
                            if (dataExport.exportFieldMap.ContainsKey("isIndividual") && dataReader[dataExport.getDataMappingFieldAlias("isIndividual")] != DBNull.Value)
                            {
                                string isIndividualVal = dataReader[dataExport.getDataMappingFieldAlias("isIndividual")].ToString().Trim();
                                resultRecord.isIndividual = false;
                                if (isIndividualVal == "Y")
                                {
                                    resultRecord.isIndividual = true;
                                }
                            }

                            results.Add(resultRecord);
                        }
                    }
                    // Same column list as the other exports, taken from the field map.
                    configValues.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
                    dataProcessedOK = true;
                    // The message records the stored query since nothing was substituted into it.
                    result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Sales Representative", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);


                }
                catch (Exception e1)
                {
                    result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Sales Representative", 4, e1.Message, DATA_SOURCE_INTERNAL_NAME);
                    result.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }

                sql_conn.Close();


            }
            catch (Exception e2)
            {
                result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Sales Representative", 3, e2.Message, DATA_SOURCE_INTERNAL_NAME);
                result.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // As in the stock export, an incomplete read leaves the error status and message in
            // place.
            if (dataProcessedOK)
            {
                result.dataRecords = results.ToArray();
                result.configs = configValues;
                result.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }



            return result;
        }






        /// <summary>
        /// Exports product alternate codes by running the stored query unchanged; a row becomes a
        /// record only when both the product key and the alternate code are mapped and non-NULL.
        /// </summary>
        public static ESDocumentAlternateCode getProductAlternateCodes(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport)
        {
            ESDocumentAlternateCode result = new ESDocumentAlternateCode(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Alternate Code", 5, "", DATA_SOURCE_INTERNAL_NAME), null, null);

            List<ESDRecordAlternateCode> results = new List<ESDRecordAlternateCode>();
            ESDRecordAlternateCode resultRecord = null;
            bool dataProcessedOK = false;
            Dictionary<string, string> configValues = new Dictionary<string, string>();

            try
            {
                AdaptorDataSourceSQLiteDB dataSource = (AdaptorDataSourceSQLiteDB)dataExport.adaptorDataSource;

                SQLiteConnection sql_conn = new SQLiteConnection(getDatabaseConnectionString(dataSource.dataSourceFilePath));
                SQLiteCommand sql_cmd = new SQLiteCommand(dataExport.builtDataQuery, sql_conn);
                sql_conn.Open();

                try
                {

                    SQLiteDataReader dataReader = sql_cmd.ExecuteReader();
                    while (dataReader.Read())
                    {
                        // Both keys are required; a row missing either value, or with either field
                        // unmapped, is dropped without any message.
                        if (dataExport.exportFieldMap.ContainsKey("keyProductID") && dataReader[dataExport.getDataMappingFieldAlias("keyProductID")] != DBNull.Value
                            && dataExport.exportFieldMap.ContainsKey("alternateCode") && dataReader[dataExport.getDataMappingFieldAlias("alternateCode")] != DBNull.Value)
                        {
                            resultRecord = new ESDRecordAlternateCode();
                            resultRecord.keyProductID = dataReader[dataExport.getDataMappingFieldAlias("keyProductID")].ToString().Trim();
                            resultRecord.alternateCode = dataReader[dataExport.getDataMappingFieldAlias("alternateCode")].ToString().Trim();

                            // Flag fields are normalised to exactly "Y" or "N": trimmed "Y" stays,
                            // anything else such as "y", "Yes" or "1" becomes "N". The same rule
                            // applies to isSupplierCode below; unmapped or NULL leaves the record
                            // default.
                            if (dataExport.exportFieldMap.ContainsKey("isUseCode") && dataReader[dataExport.getDataMappingFieldAlias("isUseCode")] != DBNull.Value)
                            {
                                resultRecord.isUseCode = dataReader[dataExport.getDataMappingFieldAlias("isUseCode")].ToString().Trim();
                                if (resultRecord.isUseCode != "Y")
                                {
                                    resultRecord.isUseCode = "N";
                                }
                            }
                            if (dataExport.exportFieldMap.ContainsKey("isSupplierCode") && dataReader[dataExport.getDataMappingFieldAlias("isSupplierCode")] != DBNull.Value)
                            {
                                resultRecord.isSupplierCode = dataReader[dataExport.getDataMappingFieldAlias("isSupplierCode")].ToString().Trim();
                                if (resultRecord.isSupplierCode != "Y")
                                {
                                    resultRecord.isSupplierCode = "N";
                                }
                            }
                            // Account keys are copied as trimmed text without being checked
                            // against any other data.
                            if (dataExport.exportFieldMap.ContainsKey("keySupplierAccountID") && dataReader[dataExport.getDataMappingFieldAlias("keySupplierAccountID")] != DBNull.Value)
                            {
                                resultRecord.keySupplierAccountID = dataReader[dataExport.getDataMappingFieldAlias("keySupplierAccountID")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("keyCustomerAccountID") && dataReader[dataExport.getDataMappingFieldAlias("keyCustomerAccountID")] != DBNull.Value)
                            {
                                resultRecord.keyCustomerAccountID = dataReader[dataExport.getDataMappingFieldAlias("keyCustomerAccountID")].ToString().Trim();
                            }


                            results.Add(resultRecord);
                        }
                    }
                    configValues.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
                    dataProcessedOK = true;
                    // The success message holds the unchanged stored query.
                    result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Alternate Code", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);


                }
                catch (Exception e1)
                {
                    result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Alternate Code", 4, e1.Message, DATA_SOURCE_INTERNAL_NAME);
                    result.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }

                sql_conn.Close();


            }
            catch (Exception e2)
            {
                result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Alternate Code", 3, e2.Message, DATA_SOURCE_INTERNAL_NAME);
                result.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Records reach the result only when the whole read finished; a partial read leaves
            // the error status.
            if (dataProcessedOK)
            {
                result.dataRecords = results.ToArray();
                result.configs = configValues;
                result.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }



            return result;
        }




        /// <summary>
        /// Exports product image records. Each image's path is resolved against
        /// productImageDirectory, and a missing file name or extension is filled in from that path.
        /// Only images that are URLs or files existing on this machine are kept. Querying, error
        /// status and result assembly follow the other exports.
        /// </summary>
        public static ESDocumentImage getProductImages(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, string productImageDirectory)
        {
            ESDocumentImage result = new ESDocumentImage(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Image", 5, "", DATA_SOURCE_INTERNAL_NAME), null, null);

            List<ESDRecordImage> results = new List<ESDRecordImage>();
            ESDRecordImage resultRecord = null;
            bool dataProcessedOK = false;
            Dictionary<string, string> configValues = new Dictionary<string, string>();

            try
            {
                AdaptorDataSourceSQLiteDB dataSource = (AdaptorDataSourceSQLiteDB)dataExport.adaptorDataSource;

                SQLiteConnection sql_conn = new SQLiteConnection(getDatabaseConnectionString(dataSource.dataSourceFilePath));
                SQLiteCommand sql_cmd = new SQLiteCommand(dataExport.builtDataQuery, sql_conn);
                sql_conn.Open();

                try
                {

                    SQLiteDataReader dataReader = sql_cmd.ExecuteReader();
                    while (dataReader.Read())
                    {
                        // Product key, image key and file path are all required; a row lacking any
                        // of them, or with any of them unmapped, produces no record.
                        if (dataExport.exportFieldMap.ContainsKey("keyProductID") && dataReader[dataExport.getDataMappingFieldAlias("keyProductID")] != DBNull.Value
                            && dataExport.exportFieldMap.ContainsKey("keyImageID") && dataReader[dataExport.getDataMappingFieldAlias("keyImageID")] != DBNull.Value
                            && dataExport.exportFieldMap.ContainsKey("filePath") && dataReader[dataExport.getDataMappingFieldAlias("filePath")] != DBNull.Value)
                        {
                            resultRecord = new ESDRecordImage();
                            resultRecord.keyProductID = dataReader[dataExport.getDataMappingFieldAlias("keyProductID")].ToString().Trim();
                            resultRecord.keyImageID = dataReader[dataExport.getDataMappingFieldAlias("keyImageID")].ToString().Trim();
                            // The mapping's filePath field feeds imageFullFilePath; the column
                            // list built at the end is renamed to match.
                            resultRecord.imageFullFilePath = dataReader[dataExport.getDataMappingFieldAlias("filePath")].ToString().Trim();

                            if (dataExport.exportFieldMap.ContainsKey("imageDescription") && dataReader[dataExport.getDataMappingFieldAlias("imageDescription")] != DBNull.Value)
                            {
                                resultRecord.description = dataReader[dataExport.getDataMappingFieldAlias("imageDescription")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("imageTitle") && dataReader[dataExport.getDataMappingFieldAlias("imageTitle")] != DBNull.Value)
                            {
                                resultRecord.title = dataReader[dataExport.getDataMappingFieldAlias("imageTitle")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("imageFileName") && dataReader[dataExport.getDataMappingFieldAlias("imageFileName")] != DBNull.Value)
                            {
                                resultRecord.imageFileName = dataReader[dataExport.getDataMappingFieldAlias("imageFileName")].ToString().Trim();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("imageFileExtension") && dataReader[dataExport.getDataMappingFieldAlias("imageFileExtension")] != DBNull.Value)
                            {
                                resultRecord.imageFileExtension = dataReader[dataExport.getDataMappingFieldAlias("imageFileExtension")].ToString().Trim();
                            }

                            // A value Convert.ToInt32 cannot handle, such as "first" or a number
                            // beyond the int range, leaves ordering at its default instead of
                            // failing the row.
                            if (dataExport.exportFieldMap.ContainsKey("ordering") && dataReader[dataExport.getDataMappingFieldAlias("ordering")] != DBNull.Value)
                            {
                                try
                                {
                                    resultRecord.ordering = Convert.ToInt32(dataReader[dataExport.getDataMappingFieldAlias("ordering")]);
                                }
                                catch (Exception) { }
                            }
                            // Normalised to "Y" or "N"; only the trimmed text "Y" marks the image
                            // as primary.
                            if (dataExport.exportFieldMap.ContainsKey("isPrimary") && dataReader[dataExport.getDataMappingFieldAlias("isPrimary")] != DBNull.Value)
                            {
                                string isPrimaryVal = dataReader[dataExport.getDataMappingFieldAlias("isPrimary")].ToString().Trim();
                                resultRecord.isPrimary = "N";
                                if (isPrimaryVal == "Y")
                                {
                                    resultRecord.isPrimary = "Y";
                                }
                            }


                            if (productImageDirectory != null && !resultRecord.imageFullFilePath.StartsWith("/") && !resultRecord.imageFullFilePath.ToLower().StartsWith("http://".ToLower()) && !resultRecord.imageFullFilePath.ToLower().StartsWith("https://".ToLower())
                                && (resultRecord.imageFullFilePath.Length <= 2 || resultRecord.imageFullFilePath.Substring(1, 1) != ":"))
                            {
                                resultRecord.imageFullFilePath = productImageDirectory + resultRecord.imageFullFilePath;
                            }

                            // Derived from the resolved path only when the mapped value is missing
                            // or blank: Path.GetExtension gives ".jpg" for "a.jpg" and the dot is
                            // stripped to "jpg", while a path without an extension gives an empty
                            // string.
                            if (String.IsNullOrWhiteSpace(resultRecord.imageFileExtension))
                            {
                                resultRecord.imageFileExtension = Path.GetExtension(resultRecord.imageFullFilePath).Replace(".", "");
                            }

                            // Likewise taken from the resolved path only when blank;
                            // "D:\images\a.jpg" gives "a".
                            if (String.IsNullOrWhiteSpace(resultRecord.imageFileName))
                            {
                                resultRecord.imageFileName = Path.GetFileNameWithoutExtension(resultRecord.imageFullFilePath);
                            }

                            // URLs are kept without being checked; local paths are kept only if
                            // File.Exists finds the file now, so a missing or inaccessible file
                            // drops the record. With no directory given, a relative path is
                            // checked against the process's current directory.
                            if (resultRecord.imageFullFilePath.ToLower().StartsWith("http://".ToLower()) || resultRecord.imageFullFilePath.ToLower().StartsWith("https://".ToLower()) || File.Exists(resultRecord.imageFullFilePath))
                            {
                                results.Add(resultRecord);
                            }
                            else
                            {
                                // The dropped image's key and resolved path are passed to the
                                // message builder, and the row is left out of the results.
                                Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Image", 7, "Key Image ID: " + resultRecord.keyImageID + " File Path: " + resultRecord.imageFullFilePath, DATA_SOURCE_INTERNAL_NAME);
                            }

                        }
                    }
                    // Renames three mapped names in the column list to the record fields they were
                    // copied into: imageDescription to description, imageTitle to title and
                    // filePath to imageFullFilePath.
                    configValues.Add("dataFields", generateColumnList(dataExport.exportFieldMap).Replace("imageDescription", "description").Replace("imageTitle", "title").Replace("filePath", "imageFullFilePath"));
                    dataProcessedOK = true;
                    result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Image", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);


                }
                catch (Exception e1)
                {
                    result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Image", 4, e1.Message, DATA_SOURCE_INTERNAL_NAME);
                    result.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }

                sql_conn.Close();


            }
            catch (Exception e2)
            {
                result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Image", 3, e2.Message, DATA_SOURCE_INTERNAL_NAME);
                result.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Images dropped for a missing file are simply absent from dataRecords; they do not
            // affect the success status.
            if (dataProcessedOK)
            {
                result.dataRecords = results.ToArray();
                result.configs = configValues;
                result.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }



            return result;
        }


    }
}
