/*
 * Reads rows from SQL Server databases and turns them into three kinds of result documents:
 * invoice lines for a customer account enquiry, item relations, and item groups. Each method
 * builds a connection string from the mapping's data source, opens a connection, and runs the
 * mapping's prebuilt query. It copies every mapped, non-null column of each row into a record, and
 * marks the document successful only after the read loop finishes. Failures are caught and turned
 * into result status codes and messages on a document that starts as RESULT_ERROR_UNKNOWN. Item
 * groups first run an optional second query that collects product IDs per group, then attach them
 * to the matching group records by key.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

using EcommerceStandardsDocuments;
using ConnectorLibrary;

namespace AdaptorGeneric1
{
    public partial class AdaptorDataSourceTypeMSSQLServer
    {
        /// <summary>
        /// Only the invoice record type is handled; for any other recordType the try block does
        /// nothing, no flag is set, and the document comes back with the initial
        /// RESULT_ERROR_UNKNOWN status. The query template's {placeholders} are filled from the
        /// arguments before it runs.
        /// </summary>
        public static ESDocumentCustomerAccountEnquiryLine getCustomerAccountEnquiryLineReport(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, string keyCustomerAccountID, string recordType, string reportID, string orderByField, string orderByDirection, int pageNumber, int numberOfRecords)
        {
            // The document starts as an unknown error with message code 5. Only the branches below
            // overwrite the status, so any path that sets nothing leaves this value in place.
            ESDocumentCustomerAccountEnquiryLine esDocumentCustomerAccountEnquiryLine = new ESDocumentCustomerAccountEnquiryLine(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry Line Report", 5, "", DATA_SOURCE_INTERNAL_NAME), null);

            // The list stays null outside the invoice branch. It is only read inside that branch,
            // after it has been allocated.
            List<ESDRecordCustomerAccountEnquiryInvoiceLine> esdRecordCustomerAccountEnquiryInvoiceLineList = null;
            ESDRecordCustomerAccountEnquiryInvoiceLine esdRecordCustomerAccountEnquiryInvoiceLine = null;

            // Set only after every row has been read and the records attached. It alone decides at
            // the end whether the status becomes RESULT_SUCCESS and the configs are attached.
            Boolean esDocumentCreated = false;

            Dictionary<string, string> resultConfiguration = new Dictionary<string, string>();
            
            // An empty built query means the mapping has no query to run, so this is reported as
            // incorrect configuration without touching the database.
            if (dataExport.builtDataQuery.Length > 0)
            {
                try
                {
                    // recordType is compared by value against the invoice constant.
                    if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE)
                    {
                        esdRecordCustomerAccountEnquiryInvoiceLineList = new List<ESDRecordCustomerAccountEnquiryInvoiceLine>();

                        // If the mapping's data source is not this SQL Server type, the cast
                        // throws. The outer catch then reports
                        // RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING.
                        AdaptorDataSourceMSSQLServer mssqlServer = (AdaptorDataSourceMSSQLServer)dataExport.adaptorDataSource;

                        // The connection uses SQL Server authentication with a user name and
                        // password taken from the data source settings.
                        SqlConnectionStringBuilder conn_string = new SqlConnectionStringBuilder();

                        conn_string.DataSource = mssqlServer.dataSourceLocation;
                        conn_string.InitialCatalog = mssqlServer.dataSourceName;
                        conn_string.UserID = mssqlServer.dataSourceUserName;
                        conn_string.Password = mssqlServer.dataSourceUserPassword;

                        SqlConnection databaseConnection = new SqlConnection(conn_string.ConnectionString);

                        // A failure to open is not caught by the inner try. It falls to the outer
                        // catch.
                        databaseConnection.Open();
                        
                        // begin custom LIMIT clause for SQL Server 2012 (also OFFSET can be used on this SQL Server version)
                        string orderByClause = "";
                        // Stays empty when numberOfRecords is zero or negative, so {limitClause}
                        // is removed and all rows are returned.
                        string limitClause = "";
                        if (numberOfRecords > 0)
                        {
                            int startRow = 0;

                            // Pages count from 1. Page 0, 1 or a negative page all start at row 0.
                            // For example, pageNumber 3 with numberOfRecords 20 gives startRow 40.
                            if (pageNumber > 1)
                            {
                                startRow = (pageNumber - 1) * numberOfRecords;
                            }

                            // With the numbers above this yields " OFFSET 40 ROWS FETCH NEXT 20
                            // ROWS ONLY ". SQL Server only accepts OFFSET/FETCH after an ORDER BY.
                            // When orderByField is not mapped and {orderByClause} comes out empty,
                            // the query template has to provide its own ordering before
                            // {limitClause}.
                            limitClause = " OFFSET " + startRow.ToString() + " ROWS FETCH NEXT " + numberOfRecords.ToString() + " ROWS ONLY ";
                        }
                        
                        // The caller's field is used only if it is a key of exportFieldMap, and
                        // the column written into SQL is the mapped source field, not the caller's
                        // text. Direction is DESC for "desc" in any letter case; null, blank or
                        // any other value gives ASC.
                        if (String.IsNullOrEmpty(orderByField) == false && dataExport.exportFieldMap.ContainsKey(orderByField))
                        {
                            orderByClause = " ORDER BY " + dataExport.getDataMappingSourceField(orderByField) + ((string.IsNullOrWhiteSpace(orderByDirection) == false && orderByDirection.ToUpper() == "DESC") ? " DESC " : " ASC ");
                        }
                    
                        // Single quotes are doubled in the account ID, report ID and order field
                        // before substitution. A null keyCustomerAccountID or reportID throws here
                        // and is caught by the outer catch. A null orderByField makes Replace
                        // remove the {orderByField} token. recordType needs no escaping because it
                        // equals the invoice constant on this branch.
                        string sqlQuery = dataExport.builtDataQuery.Replace("{keyCustomerAccountID}", keyCustomerAccountID.Replace("'", "''")).Replace("{recordType}", recordType).Replace("{reportID}", reportID.Replace("'", "''")).Replace("{orderByField}", orderByField == null ? null : orderByField.Replace("'", "''")).Replace("{pageNumber}", pageNumber.ToString()).Replace("{numberOfRecords}", numberOfRecords.ToString()).Replace("{orderByClause}", orderByClause).Replace("{limitClause}", limitClause);

                        // Logs the final SQL with message code 10. The returned message is not
                        // stored on the document.
                        Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry Line Report", 10, "SQL: " + sqlQuery);

                        try
                        {
                            SqlCommand command = new SqlCommand(sqlQuery, databaseConnection);
                            SqlDataReader reader = command.ExecuteReader();
                            
                            // Reads every row the query returns. Paging is done by the SQL itself,
                            // not by counting rows here.
                            while (reader.Read())
                            {
                                esdRecordCustomerAccountEnquiryInvoiceLine = new ESDRecordCustomerAccountEnquiryInvoiceLine();
                                
                                // Every field follows the same rule: it is set only if the field
                                // is mapped and the row's value is not DBNull, otherwise the
                                // record keeps its default. If a field is mapped but its alias
                                // column is absent from the result set, the reader indexer throws
                                // and the inner catch fails the whole report.
                                if (dataExport.exportFieldMap.ContainsKey("keyInvoiceLineID") && reader[dataExport.getDataMappingFieldAlias("keyInvoiceLineID")] != DBNull.Value)
                                {
                                    // String fields here are copied with ToString and, unlike the
                                    // other two methods, are not trimmed.
                                    esdRecordCustomerAccountEnquiryInvoiceLine.keyInvoiceLineID = reader[dataExport.getDataMappingFieldAlias("keyInvoiceLineID")].ToString();
                                }
                                
                                if (dataExport.exportFieldMap.ContainsKey("description") && reader[dataExport.getDataMappingFieldAlias("description")] != DBNull.Value)
                                {
                                    esdRecordCustomerAccountEnquiryInvoiceLine.description = reader[dataExport.getDataMappingFieldAlias("description")].ToString();
                                }

                                if (dataExport.exportFieldMap.ContainsKey("currencyCode") && reader[dataExport.getDataMappingFieldAlias("currencyCode")] != DBNull.Value)
                                {
                                    esdRecordCustomerAccountEnquiryInvoiceLine.currencyCode = reader[dataExport.getDataMappingFieldAlias("currencyCode")].ToString();
                                }

                                if (dataExport.exportFieldMap.ContainsKey("lineItemCode") && reader[dataExport.getDataMappingFieldAlias("lineItemCode")] != DBNull.Value)
                                {
                                    esdRecordCustomerAccountEnquiryInvoiceLine.lineItemCode = reader[dataExport.getDataMappingFieldAlias("lineItemCode")].ToString();
                                }

                                if (dataExport.exportFieldMap.ContainsKey("lineItemID") && reader[dataExport.getDataMappingFieldAlias("lineItemID")] != DBNull.Value)
                                {
                                    esdRecordCustomerAccountEnquiryInvoiceLine.lineItemID = reader[dataExport.getDataMappingFieldAlias("lineItemID")].ToString();
                                }

                                if (dataExport.exportFieldMap.ContainsKey("lineType") && reader[dataExport.getDataMappingFieldAlias("lineType")] != DBNull.Value)
                                {
                                    esdRecordCustomerAccountEnquiryInvoiceLine.lineType = reader[dataExport.getDataMappingFieldAlias("lineType")].ToString();
                                }

                                if (dataExport.exportFieldMap.ContainsKey("locationCode") && reader[dataExport.getDataMappingFieldAlias("locationCode")] != DBNull.Value)
                                {
                                    esdRecordCustomerAccountEnquiryInvoiceLine.locationCode = reader[dataExport.getDataMappingFieldAlias("locationCode")].ToString();
                                }

                                if (dataExport.exportFieldMap.ContainsKey("keyLocationID") && reader[dataExport.getDataMappingFieldAlias("keyLocationID")] != DBNull.Value)
                                {
                                    esdRecordCustomerAccountEnquiryInvoiceLine.keyLocationID = reader[dataExport.getDataMappingFieldAlias("keyLocationID")].ToString();
                                }

                                if (dataExport.exportFieldMap.ContainsKey("quantityBackordered") && reader[dataExport.getDataMappingFieldAlias("quantityBackordered")] != DBNull.Value)
                                {
                                    // Numeric fields go through Convert.ToDecimal. A value that
                                    // cannot be converted throws, and the whole report is reported
                                    // as a processing error rather than skipping the row.
                                    esdRecordCustomerAccountEnquiryInvoiceLine.quantityBackordered = Convert.ToDecimal(reader[dataExport.getDataMappingFieldAlias("quantityBackordered")]);
                                }

                                if (dataExport.exportFieldMap.ContainsKey("quantityDelivered") && reader[dataExport.getDataMappingFieldAlias("quantityDelivered")] != DBNull.Value)
                                {
                                    esdRecordCustomerAccountEnquiryInvoiceLine.quantityDelivered = Convert.ToDecimal(reader[dataExport.getDataMappingFieldAlias("quantityDelivered")]);
                                }

                                if (dataExport.exportFieldMap.ContainsKey("quantityOrdered") && reader[dataExport.getDataMappingFieldAlias("quantityOrdered")] != DBNull.Value)
                                {
                                    esdRecordCustomerAccountEnquiryInvoiceLine.quantityOrdered = Convert.ToDecimal(reader[dataExport.getDataMappingFieldAlias("quantityOrdered")]);
                                }

                                if (dataExport.exportFieldMap.ContainsKey("taxCode") && reader[dataExport.getDataMappingFieldAlias("taxCode")] != DBNull.Value)
                                {
                                    esdRecordCustomerAccountEnquiryInvoiceLine.taxCode = reader[dataExport.getDataMappingFieldAlias("taxCode")].ToString();
                                }

                                if (dataExport.exportFieldMap.ContainsKey("totalPriceExTax") && reader[dataExport.getDataMappingFieldAlias("totalPriceExTax")] != DBNull.Value)
                                {
                                    esdRecordCustomerAccountEnquiryInvoiceLine.totalPriceExTax = Convert.ToDecimal(reader[dataExport.getDataMappingFieldAlias("totalPriceExTax")]);
                                }

                                if (dataExport.exportFieldMap.ContainsKey("totalPriceIncTax") && reader[dataExport.getDataMappingFieldAlias("totalPriceIncTax")] != DBNull.Value)
                                {
                                    esdRecordCustomerAccountEnquiryInvoiceLine.totalPriceIncTax = Convert.ToDecimal(reader[dataExport.getDataMappingFieldAlias("totalPriceIncTax")]);
                                }

                                if (dataExport.exportFieldMap.ContainsKey("totalPriceTax") && reader[dataExport.getDataMappingFieldAlias("totalPriceTax")] != DBNull.Value)
                                {
                                    esdRecordCustomerAccountEnquiryInvoiceLine.totalPriceTax = Convert.ToDecimal(reader[dataExport.getDataMappingFieldAlias("totalPriceTax")]);
                                }

                                if (dataExport.exportFieldMap.ContainsKey("unit") && reader[dataExport.getDataMappingFieldAlias("unit")] != DBNull.Value)
                                {
                                    esdRecordCustomerAccountEnquiryInvoiceLine.unit = reader[dataExport.getDataMappingFieldAlias("unit")].ToString();
                                }

                                if (dataExport.exportFieldMap.ContainsKey("priceExTax") && reader[dataExport.getDataMappingFieldAlias("priceExTax")] != DBNull.Value)
                                {
                                    esdRecordCustomerAccountEnquiryInvoiceLine.priceExTax = Convert.ToDecimal(reader[dataExport.getDataMappingFieldAlias("priceExTax")]);
                                }

                                if (dataExport.exportFieldMap.ContainsKey("priceIncTax") && reader[dataExport.getDataMappingFieldAlias("priceIncTax")] != DBNull.Value)
                                {
                                    esdRecordCustomerAccountEnquiryInvoiceLine.priceIncTax = Convert.ToDecimal(reader[dataExport.getDataMappingFieldAlias("priceIncTax")]);
                                }

                                if (dataExport.exportFieldMap.ContainsKey("priceTax") && reader[dataExport.getDataMappingFieldAlias("priceTax")] != DBNull.Value)
                                {
                                    esdRecordCustomerAccountEnquiryInvoiceLine.priceTax = Convert.ToDecimal(reader[dataExport.getDataMappingFieldAlias("priceTax")]);
                                }

                                if (dataExport.exportFieldMap.ContainsKey("language") && reader[dataExport.getDataMappingFieldAlias("language")] != DBNull.Value)
                                {
                                    esdRecordCustomerAccountEnquiryInvoiceLine.language = reader[dataExport.getDataMappingFieldAlias("language")].ToString();
                                }

                                if (dataExport.exportFieldMap.ContainsKey("referenceLineCode") && reader[dataExport.getDataMappingFieldAlias("referenceLineCode")] != DBNull.Value)
                                {
                                    esdRecordCustomerAccountEnquiryInvoiceLine.referenceLineCode = reader[dataExport.getDataMappingFieldAlias("referenceLineCode")].ToString();
                                }

                                if (dataExport.exportFieldMap.ContainsKey("referenceLineItemCode") && reader[dataExport.getDataMappingFieldAlias("referenceLineItemCode")] != DBNull.Value)
                                {
                                    esdRecordCustomerAccountEnquiryInvoiceLine.referenceLineItemCode = reader[dataExport.getDataMappingFieldAlias("referenceLineItemCode")].ToString();
                                }

                                // One record is added per row, even when no mapped column had a
                                // value.
                                esdRecordCustomerAccountEnquiryInvoiceLineList.Add(esdRecordCustomerAccountEnquiryInvoiceLine);
                            }

                            // The "dataFields" entry lists the columns from the export field map.
                            // It is added once to a fresh dictionary, so no duplicate key can
                            // occur.
                            resultConfiguration.Add("dataFields", generateColumnList(dataExport.exportFieldMap));

                            // Records are attached inside the try, before the success flag is set.
                            // A failure earlier in the loop leaves invoiceLineRecords null.
                            esDocumentCustomerAccountEnquiryLine.invoiceLineRecords = esdRecordCustomerAccountEnquiryInvoiceLineList.ToArray();

                            esDocumentCreated = true;

                            // On success the message carries code 1 and the executed SQL.
                            esDocumentCustomerAccountEnquiryLine.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry Line Report", 1, sqlQuery, DATA_SOURCE_INTERNAL_NAME);
                        }
                        catch (Exception exc_query)
                        {
                            // Any failure while running the query or reading rows lands here. The
                            // flag stays false, so the processing-error status below is the final
                            // one.
                            Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry Line Report", 4, exc_query.Message, DATA_SOURCE_INTERNAL_NAME);
                            esDocumentCustomerAccountEnquiryLine.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        }
                        
                        // Reached after either branch of the inner try, because that catch takes
                        // every exception.
                        databaseConnection.Close();
                    }
                }
                catch (Exception exc_confg)
                {
                    // Covers the cast, the connection open, and null arguments in placeholder
                    // substitution. All of them are reported as a missing data source connection.
                    Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry Line Report", 3, exc_confg.Message, DATA_SOURCE_INTERNAL_NAME);
                    esDocumentCustomerAccountEnquiryLine.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }
            }
            else
            {
                // Code 2 with the incorrect-configuration status is used only when the built query
                // is empty.
                Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry Line Report", 2, "", DATA_SOURCE_INTERNAL_NAME);
                esDocumentCustomerAccountEnquiryLine.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // The configs and the success status are applied only when every row was read. Every
            // error path keeps the status it set.
            if (esDocumentCreated)
            {
                esDocumentCustomerAccountEnquiryLine.configs = resultConfiguration;

                esDocumentCustomerAccountEnquiryLine.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }
            
            return esDocumentCustomerAccountEnquiryLine;
        }

        /// <summary>
        /// Runs the mapping's built query exactly as stored, with no placeholders, paging or
        /// empty-query check, and returns every row as an item relation record.
        /// </summary>
        public static ESDocumentItemRelation getItemRelations(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport)
        {
            // Starts as an unknown error with message code 5. Both data arrays stay null until
            // success.
            ESDocumentItemRelation esDocumentItemRelation = new ESDocumentItemRelation(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Item Relations", 5, "", DATA_SOURCE_INTERNAL_NAME), null, null);

            // The list is allocated up front but only attached to the document on success, so a
            // failed read returns no partial records.
            List<ESDRecordItemRelation> esdRecordItemRelationList = new List<ESDRecordItemRelation>();
            ESDRecordItemRelation esdRecordItemRelation = null;
            
            Boolean esDocumentCreated = false;

            Dictionary<string, string> resultConfiguration = new Dictionary<string, string>();

            try
            {
                // A data source of another type makes this cast throw, which is reported as
                // incorrect configuration by the outer catch.
                AdaptorDataSourceMSSQLServer mssqlServer = (AdaptorDataSourceMSSQLServer)dataExport.adaptorDataSource;

                SqlConnectionStringBuilder conn_string = new SqlConnectionStringBuilder();

                conn_string.DataSource = mssqlServer.dataSourceLocation;
                conn_string.InitialCatalog = mssqlServer.dataSourceName;
                conn_string.UserID = mssqlServer.dataSourceUserName;
                conn_string.Password = mssqlServer.dataSourceUserPassword;

                SqlConnection databaseConnection = new SqlConnection(conn_string.ConnectionString);

                databaseConnection.Open();
 
                try
                {
                    // An empty built query is passed to SQL Server as is, and the failure comes
                    // back through the inner catch.
                    SqlCommand command = new SqlCommand(dataExport.builtDataQuery, databaseConnection);
                    
                    SqlDataReader reader = command.ExecuteReader();

                    while (reader.Read())
                    {
                        esdRecordItemRelation = new ESDRecordItemRelation();

                        // Each ID is copied only when mapped and not DBNull, and is trimmed of
                        // surrounding white space. A mapped alias missing from the result set
                        // throws and fails the whole read.
                        if (dataExport.exportFieldMap.ContainsKey("keyProductID") && reader[dataExport.getDataMappingFieldAlias("keyProductID")] != DBNull.Value)
                        {
                            esdRecordItemRelation.keyProductID = reader[dataExport.getDataMappingFieldAlias("keyProductID")].ToString().Trim();
                        }
                        
                        if (dataExport.exportFieldMap.ContainsKey("keyDownloadID") && reader[dataExport.getDataMappingFieldAlias("keyDownloadID")] != DBNull.Value)
                        {
                            esdRecordItemRelation.keyDownloadID = reader[dataExport.getDataMappingFieldAlias("keyDownloadID")].ToString().Trim();
                        }

                        if (dataExport.exportFieldMap.ContainsKey("keyLabourID") && reader[dataExport.getDataMappingFieldAlias("keyLabourID")] != DBNull.Value)
                        {
                            esdRecordItemRelation.keyLabourID = reader[dataExport.getDataMappingFieldAlias("keyLabourID")].ToString().Trim();
                        }
                        
                        if (dataExport.exportFieldMap.ContainsKey("keyRelatedProductID") && reader[dataExport.getDataMappingFieldAlias("keyRelatedProductID")] != DBNull.Value)
                        {
                            esdRecordItemRelation.keyRelatedProductID = reader[dataExport.getDataMappingFieldAlias("keyRelatedProductID")].ToString().Trim();
                        }
                        
                        if (dataExport.exportFieldMap.ContainsKey("keyRelatedDownloadID") && reader[dataExport.getDataMappingFieldAlias("keyRelatedDownloadID")] != DBNull.Value)
                        {
                            esdRecordItemRelation.keyRelatedDownloadID = reader[dataExport.getDataMappingFieldAlias("keyRelatedDownloadID")].ToString().Trim();
                        }

                        if (dataExport.exportFieldMap.ContainsKey("keyRelatedLabourID") && reader[dataExport.getDataMappingFieldAlias("keyRelatedLabourID")] != DBNull.Value)
                        {
                            esdRecordItemRelation.keyRelatedLabourID = reader[dataExport.getDataMappingFieldAlias("keyRelatedLabourID")].ToString().Trim();
                        }
                        
                        // Every row yields one relation record, whichever of the six IDs it
                        // filled.
                        esdRecordItemRelationList.Add(esdRecordItemRelation);
                    }

                    // The "dataFields" entry is built from the export field map once the loop
                    // completes.
                    resultConfiguration.Add("dataFields", generateColumnList(dataExport.exportFieldMap));

                    esDocumentCreated = true;

                    esDocumentItemRelation.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Item Relations", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                }
                catch(Exception exc_query)
                {
                    // Unlike the enquiry method, the error message is stored on the document along
                    // with the processing-error status.
                    esDocumentItemRelation.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Item Relations", 4, exc_query.Message, DATA_SOURCE_INTERNAL_NAME);
                    esDocumentItemRelation.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }

                // Closed after the inner try on both outcomes, since that catch takes every
                // exception.
                databaseConnection.Close();
            }
            catch(Exception exc_confg)
            {
                esDocumentItemRelation.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Item Relations", 3, exc_confg.Message, DATA_SOURCE_INTERNAL_NAME);
                // Cast and connection failures are reported here as incorrect configuration, not
                // as a missing connection.
                esDocumentItemRelation.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Records, configs and success are applied together, only after a full read.
            if (esDocumentCreated)
            {
                esDocumentItemRelation.dataRecords = esdRecordItemRelationList.ToArray();
                esDocumentItemRelation.configs = resultConfiguration;

                esDocumentItemRelation.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }
            
            return esDocumentItemRelation;
        }

        /// <summary>
        /// Builds item groups in two passes. An optional group-products query first maps each group
        /// ID to its product IDs; the main query then produces one record per group and attaches
        /// that group's product list. A failure in the first pass skips the second entirely.
        /// </summary>
        public static ESDocumentItemGroup getItemGroups(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, AdaptorDataMapping groupProductsExport)
        {
            // Starts as an unknown error with message code 5, with no records or configs until
            // success.
            ESDocumentItemGroup esDocumentItemGroup = new ESDocumentItemGroup(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Item Groups", 5, "", DATA_SOURCE_INTERNAL_NAME), null, null);

            List<ESDRecordItemGroup> esdRecordItemGroupList = new List<ESDRecordItemGroup>();
            ESDRecordItemGroup esdRecordItemGroup = null;
            
            Boolean esDocumentCreated = false;
            // Becomes false only when the group-products query throws. If the first pass is
            // skipped, it stays true and the main query still runs.
            Boolean preProcessingSucceeded = true;

            Dictionary<string, string> resultConfiguration = new Dictionary<string, string>();
            // Maps a trimmed group ID to its trimmed product IDs in reader order. The same product
            // appearing twice for a group is kept twice.
            Dictionary<string, List<string>> groupProductsList = new Dictionary<string, List<string>>();
            
            try
            {
                // The first pass runs only if a group-products mapping exists, its data source is
                // SQL Server, and both keyItemGroupID and keyProductID are mapped. Otherwise it is
                // skipped without any message, and no group gets product IDs.
                if (groupProductsExport != null && groupProductsExport.adaptorDataSource != null && groupProductsExport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER && groupProductsExport.exportFieldMap.ContainsKey("keyItemGroupID") && groupProductsExport.exportFieldMap.ContainsKey("keyProductID"))
                {
                    // This connection is built from the group-products data source, which may be a
                    // different database from the main one.
                    AdaptorDataSourceMSSQLServer mssqlServer = (AdaptorDataSourceMSSQLServer)groupProductsExport.adaptorDataSource;

                    SqlConnectionStringBuilder conn_string = new SqlConnectionStringBuilder();

                    conn_string.DataSource = mssqlServer.dataSourceLocation;
                    conn_string.InitialCatalog = mssqlServer.dataSourceName;
                    conn_string.UserID = mssqlServer.dataSourceUserName;
                    conn_string.Password = mssqlServer.dataSourceUserPassword;

                    SqlConnection databaseConnection = new SqlConnection(conn_string.ConnectionString);

                    // An open failure here is outside the inner try. It reaches the outer catch,
                    // which reports incorrect configuration.
                    databaseConnection.Open();
                    
                    try
                    {
                        SqlCommand command = new SqlCommand(groupProductsExport.builtDataQuery, databaseConnection);

                        SqlDataReader reader = command.ExecuteReader();

                        while (reader.Read())
                        {
                            // Rows are skipped when either key is DBNull. Both keys must be
                            // present for a pairing to be kept.
                            if (reader[groupProductsExport.getDataMappingFieldAlias("keyItemGroupID")] != DBNull.Value && reader[groupProductsExport.getDataMappingFieldAlias("keyProductID")] != DBNull.Value)
                            {
                                String keyItemGroupID = reader[groupProductsExport.getDataMappingFieldAlias("keyItemGroupID")].ToString().Trim();
                                String keyProductID = reader[groupProductsExport.getDataMappingFieldAlias("keyProductID")].ToString().Trim();

                                // IDs that are empty or only white space after trimming are
                                // ignored.
                                if (String.IsNullOrWhiteSpace(keyItemGroupID) == false && String.IsNullOrWhiteSpace(keyProductID) == false)
                                {
                                    List<string> keyProductIDs;
                                    
                                    // For rows (G1,P1), (G1,P2), (G2,P3) the map becomes G1 → [P1,
                                    // P2] and G2 → [P3]. Lookups use the default string comparer,
                                    // so "g1" and "G1" would be separate groups.
                                    if (groupProductsList.TryGetValue(keyItemGroupID, out keyProductIDs))
                                    {
                                        keyProductIDs.Add(keyProductID);
                                    }
                                    else
                                    {
                                        groupProductsList.Add(keyItemGroupID, new List<string> { keyProductID });
                                    }
                                }
                            }
                        }
                        
                        // The reader is closed before the connection, and before the second
                        // connection is opened.
                        reader.Close();
                    }
                    catch (Exception exc_query)
                    {
                        // A read failure in the first pass sets the processing-error status and
                        // message. Clearing the flag stops the main query from running.
                        esDocumentItemGroup.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Item Groups", 4, exc_query.Message, DATA_SOURCE_INTERNAL_NAME);
                        esDocumentItemGroup.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;

                        preProcessingSucceeded = false;
                    }

                    // Runs after the inner try on either outcome.
                    databaseConnection.Close();
                }
                
                if (preProcessingSucceeded)
                {
                    // A separate connection is opened for the main query, from the main mapping's
                    // data source.
                    AdaptorDataSourceMSSQLServer mssqlServer = (AdaptorDataSourceMSSQLServer)dataExport.adaptorDataSource;

                    SqlConnectionStringBuilder conn_string = new SqlConnectionStringBuilder();

                    conn_string.DataSource = mssqlServer.dataSourceLocation;
                    conn_string.InitialCatalog = mssqlServer.dataSourceName;
                    conn_string.UserID = mssqlServer.dataSourceUserName;
                    conn_string.Password = mssqlServer.dataSourceUserPassword;

                    SqlConnection databaseConnection = new SqlConnection(conn_string.ConnectionString);

                    databaseConnection.Open();
 
                    try
                    {
                        SqlCommand command = new SqlCommand(dataExport.builtDataQuery, databaseConnection);
                        
                        SqlDataReader reader = command.ExecuteReader();

                        while (reader.Read())
                        {
                            // A row produces a record only if keyItemGroupID is mapped and
                            // non-null. Rows without it are dropped, and if the field is not
                            // mapped at all the result is an empty list that still counts as
                            // success.
                            if (dataExport.exportFieldMap.ContainsKey("keyItemGroupID") && reader[dataExport.getDataMappingFieldAlias("keyItemGroupID")] != DBNull.Value)
                            {
                                esdRecordItemGroup = new ESDRecordItemGroup();

                                // Trimmed, so that it matches the trimmed keys collected in the
                                // first pass.
                                esdRecordItemGroup.keyItemGroupID = reader[dataExport.getDataMappingFieldAlias("keyItemGroupID")].ToString().Trim();

                                // The optional fields follow the same rule: they are set only if
                                // mapped and not DBNull, and are trimmed. A mapped alias missing
                                // from the result set throws and fails the read.
                                if (dataExport.exportFieldMap.ContainsKey("groupCode") && reader[dataExport.getDataMappingFieldAlias("groupCode")] != DBNull.Value)
                                {
                                    esdRecordItemGroup.groupCode = reader[dataExport.getDataMappingFieldAlias("groupCode")].ToString().Trim();
                                }
                                
                                if (dataExport.exportFieldMap.ContainsKey("groupLabel") && reader[dataExport.getDataMappingFieldAlias("groupLabel")] != DBNull.Value)
                                {
                                    esdRecordItemGroup.groupLabel = reader[dataExport.getDataMappingFieldAlias("groupLabel")].ToString().Trim();
                                }

                                if (dataExport.exportFieldMap.ContainsKey("groupDescription") && reader[dataExport.getDataMappingFieldAlias("groupDescription")] != DBNull.Value)
                                {
                                    esdRecordItemGroup.groupDescription = reader[dataExport.getDataMappingFieldAlias("groupDescription")].ToString().Trim();
                                }
                                
                                if (dataExport.exportFieldMap.ContainsKey("keyDefaultProductID") && reader[dataExport.getDataMappingFieldAlias("keyDefaultProductID")] != DBNull.Value)
                                {
                                    esdRecordItemGroup.keyDefaultProductID = reader[dataExport.getDataMappingFieldAlias("keyDefaultProductID")].ToString().Trim();
                                }
                                
                                if (dataExport.exportFieldMap.ContainsKey("keyDefaultDownloadID") && reader[dataExport.getDataMappingFieldAlias("keyDefaultDownloadID")] != DBNull.Value)
                                {
                                    esdRecordItemGroup.keyDefaultDownloadID = reader[dataExport.getDataMappingFieldAlias("keyDefaultDownloadID")].ToString().Trim();
                                }

                                if (dataExport.exportFieldMap.ContainsKey("keyDefaultLabourID") && reader[dataExport.getDataMappingFieldAlias("keyDefaultLabourID")] != DBNull.Value)
                                {
                                    esdRecordItemGroup.keyDefaultLabourID = reader[dataExport.getDataMappingFieldAlias("keyDefaultLabourID")].ToString().Trim();
                                }
                                
                                List<string> keyProductIDs = null;

                                // Matches the group's ID exactly against the first-pass map.
                                // Groups with no collected products keep keyProductIDs unset.
                                if (groupProductsList.TryGetValue(esdRecordItemGroup.keyItemGroupID, out keyProductIDs))
                                {
                                    // ToArray creates a separate array, so each record holds its
                                    // own array of the collected IDs.
                                    esdRecordItemGroup.keyProductIDs = keyProductIDs.ToArray();
                                }

                                // Two rows with the same group ID produce two records, and each
                                // gets the same product IDs.
                                esdRecordItemGroupList.Add(esdRecordItemGroup);
                            }
                        }
                        
                        // The "dataFields" entry comes from the main mapping's field map, not from
                        // the group-products mapping.
                        resultConfiguration.Add("dataFields", generateColumnList(dataExport.exportFieldMap));

                        esDocumentCreated = true;

                        esDocumentItemGroup.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Item Groups", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                    }
                    catch (Exception exc_query)
                    {
                        // A main-query failure keeps the flag false, so no records are returned
                        // even though first-pass data was collected.
                        esDocumentItemGroup.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Item Groups", 4, exc_query.Message, DATA_SOURCE_INTERNAL_NAME);
                        esDocumentItemGroup.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }

                    // Closed after the inner try on either outcome.
                    databaseConnection.Close();
                }
            }
            catch (Exception exc_confg)
            {
                // Casts and connection opens for either query land here, with message code 2 and
                // the incorrect-configuration status.
                esDocumentItemGroup.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Item Groups", 2, exc_confg.Message, DATA_SOURCE_INTERNAL_NAME);
                esDocumentItemGroup.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Records, configs and the success status are set only after the main query has been
            // read completely.
            if (esDocumentCreated)
            {
                esDocumentItemGroup.dataRecords = esdRecordItemGroupList.ToArray();
                esDocumentItemGroup.configs = resultConfiguration;

                esDocumentItemGroup.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }
            
            return esDocumentItemGroup;
        }
    }
}
