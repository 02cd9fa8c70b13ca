/*
 * Reads stock quantities, sales representatives, product alternate codes and product images from
 * an ODBC data source and turns each row into an Ecommerce Standards record. Each method follows
 * the same pattern. It creates a result document that starts in the unknown-error state, opens an
 * OdbcConnection from the mapping's data source settings, and runs the mapping's built query. It
 * then copies mapped columns into records through the field aliases, skipping rows whose key
 * columns are unmapped or NULL. Two nested try blocks separate failures: errors while reading rows
 * give a data source processing status, and errors around them give an incorrect configuration
 * status. The stock method fills placeholders in the query first, and the image method resolves
 * file paths and drops local images whose files are absent.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.IO;
using System.Windows.Forms;
using ConnectorLibrary;
using EcommerceStandardsDocuments;

namespace AdaptorGeneric1
{
    public partial class AdaptorDataSourceTypeODBC
    {

        /// <summary>
        /// Returns stock quantities for one product, or for all products when obtainAll is exactly
        /// "Y". Any other value, including "y" or null, is treated as a single-product request.
        /// Failures inside the try blocks come back as a status and message on the returned
        /// document rather than as exceptions.
        /// </summary>
        public static ESDocumentStockQuantity getProductStockQuantities(
                                                AdaptorGeneric1 adaptor,
                                                AdaptorDataMapping dataExport,
                                                string keyProductID,
                                                string obtainAll)
        {
            // The document starts with an error status and a placeholder message. Each path below
            // that reaches the end overwrites the message, and the status becomes success only
            // when complete is set.
            ESDocumentStockQuantity result = new ESDocumentStockQuantity(WebResultConstants.RESULT_ERROR_UNKNOWN,
                                         Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Stock Quantity", 5, "", AdaptorDataSourceTypeODBC.DATA_SOURCE_INTERNAL_NAME),
                                         null,
                                         null);

            // Records gather here and are attached only after the whole reader has been consumed
            // without error, so a failure part way through returns none of the rows already read.
            List<ESDRecordStockQuantity> resultRecords = new List<ESDRecordStockQuantity>();
            ESDRecordStockQuantity record = null;

            // Set only after the read loop and the column list finish; it decides whether records,
            // configs and the success status are attached at the end.
            bool complete = false;
            // Holds the single "dataFields" entry describing the mapped columns, returned
            // alongside the records.
            Dictionary<string, string> configs = new Dictionary<string, string>();

            try
            {
                // " 1=1 " is a condition that is always true, so a {whereClause} placeholder
                // leaves the query unfiltered when all products are requested or keyProductID is
                // not mapped.
                String additionalSQLCriteria = " 1=1 ";
                if (obtainAll != "Y")
                {
                    if (dataExport.exportFieldMap.ContainsKey("keyProductID"))
                    {
                        // Filters on the mapped source column for the product key and doubles
                        // single quotes so the value stays inside the string literal. For example,
                        // key AB'12 becomes 'AB''12'.
                        additionalSQLCriteria = " " + dataExport.getDataMappingSourceField("keyProductID") + "='" + keyProductID.Replace("'", "''") + "' ";
                    }
                }

                // The stored query is a template filled by plain text substitution, so a template
                // that lacks a placeholder is left unchanged by that step.
                String newbuiltDataQuery = dataExport.builtDataQuery;
                // {keyProductID} is substituted even when obtainAll is "Y". A null keyProductID
                // throws here, and the outer catch reports it as an incorrect configuration.
                newbuiltDataQuery = newbuiltDataQuery.Replace("{keyProductID}", keyProductID.Replace("'", "''"));
                // The query only ever sees Y or N, so "y" or an empty flag becomes N.
                newbuiltDataQuery = newbuiltDataQuery.Replace("{obtainAll}", (obtainAll == "Y" ? "Y" : "N"));
                newbuiltDataQuery = newbuiltDataQuery.Replace("{whereClause}", additionalSQLCriteria);

                // The cast expects the mapping's data source to be the ODBC type. Any other type
                // throws InvalidCastException, which is reported by the outer catch.
                AdaptorDataSourceODBC dataSource = (AdaptorDataSourceODBC)dataExport.adaptorDataSource;

                // The connection string is built from the data source's name, user name and
                // password through getODBCConnectionString.
                OdbcConnection sqlConnection = new OdbcConnection(AdaptorDataSourceTypeODBC.getODBCConnectionString(dataSource.dataSourceName,
                                                                                                                       dataSource.dataSourceUserName,
                                                                                                                       dataSource.dataSourceUserPassword));
                OdbcCommand sqlQuery = new OdbcCommand(newbuiltDataQuery, sqlConnection);

                // Open sits inside the outer try but before the inner one, so an unreachable
                // source or rejected login is reported as a configuration error, not a processing
                // error.
                sqlConnection.Open();

                // Covers running the query, reading rows and building the column list. This
                // includes a mapped alias that is not a column of the result set, because the
                // reader's name indexer throws IndexOutOfRangeException for unknown names.
                try
                {
                    OdbcDataReader sqlReader = sqlQuery.ExecuteReader();

                    while (sqlReader.Read())
                    {

                        // A row becomes a record only when keyProductID is mapped and its column
                        // is not NULL; other rows are skipped silently. If keyProductID is
                        // unmapped, no row qualifies, yet the call still ends in success with an
                        // empty array.
                        if (dataExport.exportFieldMap.ContainsKey("keyProductID") &&
                              sqlReader[dataExport.getDataMappingFieldAlias("keyProductID")] != System.DBNull.Value)
                        {
                            record = new ESDRecordStockQuantity();

                            // Values are read by the alias from getDataMappingFieldAlias and
                            // trimmed, so "  P100 " becomes "P100".
                            record.keyProductID = sqlReader[dataExport.getDataMappingFieldAlias("keyProductID")].ToString().Trim();

                            // Each quantity is optional. When its field is unmapped or the column
                            // is NULL, the record keeps the value it was constructed with, which
                            // is separate from the explicit 0 set when conversion fails.
                            if (dataExport.exportFieldMap.ContainsKey("qtyAvailable") &&
                                sqlReader[dataExport.getDataMappingFieldAlias("qtyAvailable")] != System.DBNull.Value)
                            {
                                try
                                {
                                    // Convert.ToDecimal accepts numeric columns and numeric text
                                    // in the current culture. For example, "12.5" gives 12.5,
                                    // while text such as "n/a" throws and is caught below.
                                    record.qtyAvailable = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("qtyAvailable")]);
                                }
                                catch (Exception)
                                {
                                    // A conversion failure is absorbed per field as 0, so one bad
                                    // quantity neither drops the row nor fails the export.
                                    record.qtyAvailable = 0;
                                }
                            }

                            // qtyOnHand and every quantity below follow the same mapping, NULL and
                            // conversion rules as qtyAvailable.
                            if (dataExport.exportFieldMap.ContainsKey("qtyOnHand") &&
                                sqlReader[dataExport.getDataMappingFieldAlias("qtyOnHand")] != System.DBNull.Value)
                            {
                                try
                                {
                                    record.qtyOnHand = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("qtyOnHand")]);
                                }
                                catch (Exception)
                                {
                                    record.qtyOnHand = 0;
                                }
                            }

                            if (dataExport.exportFieldMap.ContainsKey("qtyOrdered") &&
                               sqlReader[dataExport.getDataMappingFieldAlias("qtyOrdered")] != System.DBNull.Value)
                            {
                                try
                                {
                                    record.qtyOrdered = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("qtyOrdered")]);
                                }
                                catch (Exception)
                                {
                                    record.qtyOrdered = 0;
                                }
                            }

                            if (dataExport.exportFieldMap.ContainsKey("qtyOrderable") &&
                               sqlReader[dataExport.getDataMappingFieldAlias("qtyOrderable")] != System.DBNull.Value)
                            {
                                try
                                {
                                    record.qtyOrderable = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("qtyOrderable")]);
                                }
                                catch (Exception)
                                {
                                    record.qtyOrderable = 0;
                                }
                            }

                            if (dataExport.exportFieldMap.ContainsKey("qtyBackordered") &&
                               sqlReader[dataExport.getDataMappingFieldAlias("qtyBackordered")] != System.DBNull.Value)
                            {
                                try
                                {
                                    record.qtyBackordered = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("qtyBackordered")]);
                                }
                                catch (Exception)
                                {
                                    record.qtyBackordered = 0;
                                }
                            }

                            if (dataExport.exportFieldMap.ContainsKey("qtyReserved") &&
                               sqlReader[dataExport.getDataMappingFieldAlias("qtyReserved")] != System.DBNull.Value)
                            {

                                try
                                {
                                    record.qtyReserved = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("qtyReserved")]);
                                }
                                catch (Exception)
                                {
                                    record.qtyReserved = 0;
                                }
                            }

                            if (dataExport.exportFieldMap.ContainsKey("qtyConsigned") &&
                               sqlReader[dataExport.getDataMappingFieldAlias("qtyConsigned")] != System.DBNull.Value)
                            {

                                try
                                {
                                    record.qtyConsigned = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("qtyConsigned")]);
                                }
                                catch (Exception)
                                {
                                    record.qtyConsigned = 0;
                                }
                            }

                            // One record is added per qualifying row, and rows with the same
                            // product key are not merged: two rows for P100 give two records.
                            resultRecords.Add(record);

                        }

                    }


                    // Runs inside the inner try, so a failure while generating the column list is
                    // reported as a processing error and no records are returned.
                    configs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));


                    complete = true;

                    // The success message carries the query after placeholder substitution, which
                    // is the text actually run against the source.
                    result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Stock Quantity", 1, newbuiltDataQuery, AdaptorDataSourceTypeODBC.DATA_SOURCE_INTERNAL_NAME);

                }
                catch (Exception ex)
                {
                    // Leaves complete false, so the rows gathered before the failure are discarded
                    // and dataRecords and configs are not set.
                    result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Stock Quantity", 4, ex.Message, AdaptorDataSourceTypeODBC.DATA_SOURCE_INTERNAL_NAME);
                    result.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;

                }


                // Reached after both a successful read and the inner catch, because the inner
                // failure does not propagate.
                sqlConnection.Close();

            }
            catch (Exception ex2)
            {

                // Handles failures outside row reading: the data source cast, building or opening
                // the connection, a null key during substitution, or Close.
                result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Stock Quantity", 3, ex2.Message, AdaptorDataSourceTypeODBC.DATA_SOURCE_INTERNAL_NAME);
                result.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;

            }

            // Only a fully read result set reaches this block. An empty result set still counts as
            // complete and gives success with zero records.
            if (complete)
            {
                result.dataRecords = resultRecords.ToArray();
                result.configs = configs;
                result.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            return result;
        }

        /// <summary>
        /// Returns every sales representative row produced by the mapping's query. There are no
        /// placeholders here, so builtDataQuery runs unchanged, and the two-level error reporting
        /// matches getProductStockQuantities.
        /// </summary>
        public static ESDocumentSalesRep getSalesReps(
                                            AdaptorGeneric1 adaptor,
                                            AdaptorDataMapping dataExport)
        {

            ESDocumentSalesRep result = new ESDocumentSalesRep(WebResultConstants.RESULT_ERROR_UNKNOWN,
                                         Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Sales Representative", 5, "", AdaptorDataSourceTypeODBC.DATA_SOURCE_INTERNAL_NAME),
                                         null,
                                         null);

            List<ESDRecordSalesRep> resultRecords = new List<ESDRecordSalesRep>();
            ESDRecordSalesRep record = null;

            bool complete = false;
            Dictionary<string, string> configs = new Dictionary<string, string>();

            try
            {

                AdaptorDataSourceODBC dataSource = (AdaptorDataSourceODBC)dataExport.adaptorDataSource;

                OdbcConnection sqlConnection = new OdbcConnection(AdaptorDataSourceTypeODBC.getODBCConnectionString(dataSource.dataSourceName,
                                                                                                                       dataSource.dataSourceUserName,
                                                                                                                       dataSource.dataSourceUserPassword));
                // The mapping's built query is sent as is, with no criteria added.
                OdbcCommand sqlQuery = new OdbcCommand(dataExport.builtDataQuery, sqlConnection);

                // Opening outside the inner try means connection problems are reported as
                // configuration errors.
                sqlConnection.Open();

                try
                {
                    OdbcDataReader sqlReader = sqlQuery.ExecuteReader();

                    while (sqlReader.Read())
                    {

                        // Only keySalesRepID is required. Rows where it is unmapped or NULL are
                        // skipped, and all other fields are optional.
                        if (dataExport.exportFieldMap.ContainsKey("keySalesRepID") &&
                              sqlReader[dataExport.getDataMappingFieldAlias("keySalesRepID")] != System.DBNull.Value
                          )
                        {
                            record = new ESDRecordSalesRep();

                            record.keySalesRepID = sqlReader[dataExport.getDataMappingFieldAlias("keySalesRepID")].ToString().Trim();


                            // contact, name and salesRepCode are copied as trimmed text. An
                            // unmapped or NULL column leaves the field as constructed.
                            if (dataExport.exportFieldMap.ContainsKey("contact") &&
                                sqlReader[dataExport.getDataMappingFieldAlias("contact")] != System.DBNull.Value)
                            {
                                record.contact = sqlReader[dataExport.getDataMappingFieldAlias("contact")].ToString().Trim();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("name") &&
                                sqlReader[dataExport.getDataMappingFieldAlias("name")] != System.DBNull.Value)
                            {
                                record.name = sqlReader[dataExport.getDataMappingFieldAlias("name")].ToString().Trim();

                            }

                            if (dataExport.exportFieldMap.ContainsKey("salesRepCode") &&
                                sqlReader[dataExport.getDataMappingFieldAlias("salesRepCode")] != System.DBNull.Value)
                            {
                                record.salesRepCode = sqlReader[dataExport.getDataMappingFieldAlias("salesRepCode")].ToString().Trim();

                            }

                            if (dataExport.exportFieldMap.ContainsKey("isIndividual") &&
                                sqlReader[dataExport.getDataMappingFieldAlias("isIndividual")] != System.DBNull.Value)
                            {
                                // The flag is read as text and compared after trimming, whatever
                                // the column's type.
                                String isIndividualYN = sqlReader[dataExport.getDataMappingFieldAlias("isIndividual")].ToString().Trim();
                                record.isIndividual = false;
                                // The match is exact and case-sensitive: " Y " gives true, while
                                // "y", "Yes" or "1" give false. An unmapped or NULL column leaves
                                // isIndividual untouched rather than false.
                                if (isIndividualYN == "Y")
                                {
                                    record.isIndividual = true;
                                }
                            }

                            resultRecords.Add(record);

                        }

                    }


                    // As in the other methods, a failure here falls into the inner catch and no
                    // records are returned.
                    configs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
                    complete = true;
                    // The message records the unchanged built query.
                    result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Sales Representative", 1, dataExport.builtDataQuery, AdaptorDataSourceTypeODBC.DATA_SOURCE_INTERNAL_NAME);

                }
                catch (Exception ex)
                {
                    result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Sales Representative", 4, ex.Message, AdaptorDataSourceTypeODBC.DATA_SOURCE_INTERNAL_NAME);
                    result.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;

                }


                sqlConnection.Close();

            }
            catch (Exception ex2)
            {

                result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Sales Representative", 3, ex2.Message, AdaptorDataSourceTypeODBC.DATA_SOURCE_INTERNAL_NAME);
                result.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;

            }

            if (complete)
            {
                result.dataRecords = resultRecords.ToArray();
                result.configs = configs;
                result.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            return result;
        }

        /// <summary>
        /// Returns product alternate codes, one record per row. A product with several codes
        /// therefore appears in several records with the same keyProductID.
        /// </summary>
        public static ESDocumentAlternateCode getProductAlternateCodes(
                                            AdaptorGeneric1 adaptor,
                                            AdaptorDataMapping dataExport)
        {

            ESDocumentAlternateCode result = new ESDocumentAlternateCode(WebResultConstants.RESULT_ERROR_UNKNOWN,
                                         Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Alternate Code", 5, "", AdaptorDataSourceTypeODBC.DATA_SOURCE_INTERNAL_NAME),
                                         null,
                                         null);

            List<ESDRecordAlternateCode> resultRecords = new List<ESDRecordAlternateCode>();
            ESDRecordAlternateCode record = null;

            bool complete = false;
            Dictionary<string, string> configs = new Dictionary<string, string>();

            try
            {

                AdaptorDataSourceODBC dataSource = (AdaptorDataSourceODBC)dataExport.adaptorDataSource;

                OdbcConnection sqlConnection = new OdbcConnection(AdaptorDataSourceTypeODBC.getODBCConnectionString(dataSource.dataSourceName,
                                                                                                                       dataSource.dataSourceUserName,
                                                                                                                       dataSource.dataSourceUserPassword));
                OdbcCommand sqlQuery = new OdbcCommand(dataExport.builtDataQuery, sqlConnection);

                sqlConnection.Open();

                try
                {
                    OdbcDataReader sqlReader = sqlQuery.ExecuteReader();

                    while (sqlReader.Read())
                    {

                        // A row needs both keyProductID and alternateCode mapped and not NULL.
                        // Missing either one skips the row.
                        if (dataExport.exportFieldMap.ContainsKey("keyProductID") &&
                              sqlReader[dataExport.getDataMappingFieldAlias("keyProductID")] != System.DBNull.Value &&
                              dataExport.exportFieldMap.ContainsKey("alternateCode") &&
                              sqlReader[dataExport.getDataMappingFieldAlias("alternateCode")] != System.DBNull.Value
                          )
                        {
                            record = new ESDRecordAlternateCode();

                            record.keyProductID = sqlReader[dataExport.getDataMappingFieldAlias("keyProductID")].ToString().Trim();

                            record.alternateCode = sqlReader[dataExport.getDataMappingFieldAlias("alternateCode")].ToString().Trim();


                            if (dataExport.exportFieldMap.ContainsKey("isUseCode") &&
                                sqlReader[dataExport.getDataMappingFieldAlias("isUseCode")] != System.DBNull.Value)
                            {
                                // Unlike isIndividual, this flag stays a string. After trimming,
                                // anything but an exact "Y", such as "y" or "T", is stored as "N".
                                record.isUseCode = sqlReader[dataExport.getDataMappingFieldAlias("isUseCode")].ToString().Trim();
                                if (record.isUseCode != "Y") {
                                    record.isUseCode = "N";
                                }
                            }

                            if (dataExport.exportFieldMap.ContainsKey("isSupplierCode") &&
                                sqlReader[dataExport.getDataMappingFieldAlias("isSupplierCode")] != System.DBNull.Value)
                            {
                                // Normalized to "Y" or "N" by the same rule as isUseCode.
                                record.isSupplierCode = sqlReader[dataExport.getDataMappingFieldAlias("isSupplierCode")].ToString().Trim();
                                if (record.isSupplierCode != "Y")
                                {
                                    record.isSupplierCode = "N";
                                }
                            }

                            if (dataExport.exportFieldMap.ContainsKey("keySupplierAccountID") &&
                                sqlReader[dataExport.getDataMappingFieldAlias("keySupplierAccountID")] != System.DBNull.Value)
                            {
                                // Supplier and customer account keys are copied as trimmed text,
                                // with no check against the isSupplierCode flag.
                                record.keySupplierAccountID = sqlReader[dataExport.getDataMappingFieldAlias("keySupplierAccountID")].ToString().Trim();

                            }

                            if (dataExport.exportFieldMap.ContainsKey("keyCustomerAccountID") &&
                                sqlReader[dataExport.getDataMappingFieldAlias("keyCustomerAccountID")] != System.DBNull.Value)
                            {
                                record.keyCustomerAccountID = sqlReader[dataExport.getDataMappingFieldAlias("keyCustomerAccountID")].ToString().Trim();

                            }


                            resultRecords.Add(record);

                        }

                    }


                    // The column list is generated from the mapping keys, which match the record's
                    // property names here.
                    configs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
                    complete = true;
                    result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Alternate Code", 1, dataExport.builtDataQuery, AdaptorDataSourceTypeODBC.DATA_SOURCE_INTERNAL_NAME);

                }
                catch (Exception ex)
                {
                    result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Alternate Code", 4, ex.Message, AdaptorDataSourceTypeODBC.DATA_SOURCE_INTERNAL_NAME);
                    result.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;

                }


                sqlConnection.Close();

            }
            catch (Exception ex2)
            {

                result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Alternate Code", 3, ex2.Message, AdaptorDataSourceTypeODBC.DATA_SOURCE_INTERNAL_NAME);
                result.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;

            }

            if (complete)
            {
                result.dataRecords = resultRecords.ToArray();
                result.configs = configs;
                result.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            return result;
        }

        /// <summary>
        /// Returns product images. Each row's file path is resolved against productImageDirectory
        /// when it looks relative, missing file names and extensions are derived from that path,
        /// and only rows whose path is an http or https URL or an existing local file are returned.
        /// </summary>
        public static ESDocumentImage getProductImages(
                                    AdaptorGeneric1 adaptor,
                                    AdaptorDataMapping dataExport,
                                    String productImageDirectory)
        {

            ESDocumentImage result = new ESDocumentImage(WebResultConstants.RESULT_ERROR_UNKNOWN,
                             Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Image", 5, "", AdaptorDataSourceTypeODBC.DATA_SOURCE_INTERNAL_NAME),
                             null,
                             null);

            List<ESDRecordImage> resultRecords = new List<ESDRecordImage>();
            ESDRecordImage record = null;

            bool complete = false;
            Dictionary<string, string> configs = new Dictionary<string, string>();

            try
            {

                AdaptorDataSourceODBC dataSource = (AdaptorDataSourceODBC)dataExport.adaptorDataSource;

                OdbcConnection sqlConnection = new OdbcConnection(AdaptorDataSourceTypeODBC.getODBCConnectionString(dataSource.dataSourceName,
                                                                                                                       dataSource.dataSourceUserName,
                                                                                                                       dataSource.dataSourceUserPassword));
                OdbcCommand sqlQuery = new OdbcCommand(dataExport.builtDataQuery, sqlConnection);

                sqlConnection.Open();

                try
                {
                    OdbcDataReader sqlReader = sqlQuery.ExecuteReader();

                    while (sqlReader.Read())
                    {

                        // Three fields are required: keyProductID, keyImageID and filePath must
                        // all be mapped and not NULL, or the row is skipped.
                        if (dataExport.exportFieldMap.ContainsKey("keyProductID") &&
                              sqlReader[dataExport.getDataMappingFieldAlias("keyProductID")] != System.DBNull.Value &&
                              dataExport.exportFieldMap.ContainsKey("keyImageID") &&
                              sqlReader[dataExport.getDataMappingFieldAlias("keyImageID")] != System.DBNull.Value &&
                              dataExport.exportFieldMap.ContainsKey("filePath") &&
                              sqlReader[dataExport.getDataMappingFieldAlias("filePath")] != System.DBNull.Value
                          )
                        {
                            record = new ESDRecordImage();

                            record.keyProductID = sqlReader[dataExport.getDataMappingFieldAlias("keyProductID")].ToString().Trim();

                            record.keyImageID = sqlReader[dataExport.getDataMappingFieldAlias("keyImageID")].ToString().Trim();

                            // The mapping key filePath fills imageFullFilePath. Later steps may
                            // prefix it with the image directory before using it.
                            record.imageFullFilePath = sqlReader[dataExport.getDataMappingFieldAlias("filePath")].ToString().Trim();


                            if (dataExport.exportFieldMap.ContainsKey("imageDescription") &&
                            sqlReader[dataExport.getDataMappingFieldAlias("imageDescription")] != System.DBNull.Value)
                            {
                                record.description = sqlReader[dataExport.getDataMappingFieldAlias("imageDescription")].ToString().Trim();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("imageTitle") &&
                              sqlReader[dataExport.getDataMappingFieldAlias("imageTitle")] != System.DBNull.Value)
                            {
                                record.title = sqlReader[dataExport.getDataMappingFieldAlias("imageTitle")].ToString().Trim();

                            }

                            if (dataExport.exportFieldMap.ContainsKey("imageFileName") &&
                              sqlReader[dataExport.getDataMappingFieldAlias("imageFileName")] != System.DBNull.Value)
                            {
                                record.imageFileName = sqlReader[dataExport.getDataMappingFieldAlias("imageFileName")].ToString().Trim();

                            }

                            if (dataExport.exportFieldMap.ContainsKey("imageFileExtension") &&
                              sqlReader[dataExport.getDataMappingFieldAlias("imageFileExtension")] != System.DBNull.Value)
                            {
                                record.imageFileExtension = sqlReader[dataExport.getDataMappingFieldAlias("imageFileExtension")].ToString().Trim();

                            }

                            if (dataExport.exportFieldMap.ContainsKey("ordering") &&
                            sqlReader[dataExport.getDataMappingFieldAlias("ordering")] != System.DBNull.Value)
                            {

                                try
                                {
                                    // On a decimal column Convert.ToInt32 rounds to the nearest
                                    // integer with ties to even, so 2.5 gives 2 and 3.5 gives 4.
                                    // Text such as "first" or an out-of-range value throws.
                                    record.ordering = Convert.ToInt32(sqlReader[dataExport.getDataMappingFieldAlias("ordering")]);
                                }
                                catch { }
                            }

                            if (dataExport.exportFieldMap.ContainsKey("isPrimary") &&
                            sqlReader[dataExport.getDataMappingFieldAlias("isPrimary")] != System.DBNull.Value)
                            {
                                // Stored as the string "Y" only for an exact trimmed "Y"; any
                                // other value becomes "N".
                                String isPrimaryYN = sqlReader[dataExport.getDataMappingFieldAlias("isPrimary")].ToString().Trim();
                                record.isPrimary = "N";
                                if (isPrimaryYN == "Y")
                                {
                                    record.isPrimary = "Y";
                                }
                            }

                            if (productImageDirectory != null &&
                                !record.imageFullFilePath.StartsWith("/") &&
                                !record.imageFullFilePath.ToLower().StartsWith("http://".ToLower()) &&
                                !record.imageFullFilePath.ToLower().StartsWith("https://".ToLower()) &&
                                !(record.imageFullFilePath.Length > 2 && record.imageFullFilePath.Substring(1, 1) == ":"))
                            {
                                // Joined by plain concatenation, so the directory needs its own
                                // trailing separator. "C:\images\" with "a.jpg" gives
                                // "C:\images\a.jpg", but "C:\images" gives "C:\imagesa.jpg".
                                record.imageFullFilePath = productImageDirectory + record.imageFullFilePath;
                            }


                            //  when image file name is empty but we have full image file path, extract the file name from the full path
                            if (String.IsNullOrWhiteSpace(record.imageFileExtension))
                            {
                                // Runs after prefixing, and only when no extension was mapped or
                                // the value is blank. Path.GetExtension returns the extension with
                                // its dot, so "C:\images\a.jpg" gives ".jpg" and then "jpg"; a
                                // path without an extension gives "".
                                record.imageFileExtension = Path.GetExtension(record.imageFullFilePath).Replace(".", "");
                            }
                            if (String.IsNullOrWhiteSpace(record.imageFileName))
                            {
                                // Also filled only when blank, so "C:\images\a.jpg" gives "a", and
                                // a mapped file name takes precedence.
                                record.imageFileName = Path.GetFileNameWithoutExtension(record.imageFullFilePath);
                            }

                            // Local paths are checked on disk after resolution, so a wrong image
                            // directory drops every relative image. File.Exists returns false
                            // rather than throwing for missing, inaccessible or malformed paths,
                            // and URLs are kept without any check.
                            if (!record.imageFullFilePath.ToLower().StartsWith("http://".ToLower()) &&
                               !record.imageFullFilePath.ToLower().StartsWith("https://".ToLower()) &&
                               !System.IO.File.Exists(record.imageFullFilePath))
                            {
                                //  error 
                                Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Image", 7, "Key Image ID: " + record.keyImageID + " File Path: " + record.imageFullFilePath, AdaptorDataSourceTypeODBC.DATA_SOURCE_INTERNAL_NAME);
                            }
                            else
                            {
                                // Only records that pass the URL-or-existing-file test reach the
                                // results; the others are left out without affecting the status.
                                resultRecords.Add(record);
                            }

                        }

                    }


                    // The mapping keys imageDescription, imageTitle and filePath differ from the
                    // record properties they fill. The column list is rewritten to description,
                    // title and imageFullFilePath, using substring replacement over the whole
                    // generated string.
                    configs.Add("dataFields", generateColumnList(dataExport.exportFieldMap).
                                                Replace("imageDescription", "description").
                                                Replace("imageTitle", "title").
                                                Replace("filePath", "imageFullFilePath"));
                    complete = true;
                    // The success message carries the unchanged built query, like the sales
                    // representative and alternate code methods.
                    result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Image", 1, dataExport.builtDataQuery, AdaptorDataSourceTypeODBC.DATA_SOURCE_INTERNAL_NAME);

                }
                catch (Exception ex)
                {
                    // A failure while reading rows discards every image gathered so far, including
                    // ones that passed the file check.
                    result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Image", 4, ex.Message, AdaptorDataSourceTypeODBC.DATA_SOURCE_INTERNAL_NAME);
                    result.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;

                }


                // Reached after both a successful read and the inner catch.
                sqlConnection.Close();

            }
            catch (Exception ex2)
            {

                result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Image", 3, ex2.Message, AdaptorDataSourceTypeODBC.DATA_SOURCE_INTERNAL_NAME);
                result.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;

            }

            // An empty result, or one where every local file was missing, still counts as complete
            // and gives success with zero records.
            if (complete)
            {
                result.dataRecords = resultRecords.ToArray();
                result.configs = configs;
                result.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            return result;
        }

    }
}
