/*
 * Reads two kinds of report from a SQLite database file and returns them as ecommerce standards
 * documents. Each method starts from a document whose status is an unknown error. It takes the SQL
 * from the data mapping's built query, opens a connection to the data source's file, and copies
 * each result row into a record. A record field is filled only when the mapping's export field map
 * contains that field and the column, read by the mapping's alias, is not database null. The
 * success status, the "dataFields" config entry and the records are attached only after the whole
 * reader loop finishes without an exception; otherwise the status reflects the stage that failed.
 * The enquiry line method also fills paging, sorting and customer account placeholders in the
 * query text before running it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Security;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Security.Cryptography.X509Certificates;
using System.Data.SQLite;

using ConnectorLibrary;
using EcommerceStandardsDocuments;

namespace AdaptorGeneric1
{
    partial class AdaptorDataSourceTypeSQLiteDB
    {
        /// <summary>
        /// Builds the invoice line report for one customer account, with optional sorting and
        /// paging. Only the invoice record type reads rows. For any other record type nothing in
        /// the try block runs, so the document keeps its unknown error status and its initial
        /// message.
        /// </summary>
        public static ESDocumentCustomerAccountEnquiryLine getCustomerAccountEnquiryLineReport(AdaptorGeneric1 adaptor,
            AdaptorDataMapping dataExport, string keyCustomerAccountID, string recordType,
            string reportID, string orderByField, string orderByDirection, int pageNumber, int numberOfRecords)
        {
            // The unknown error status and the initial message remain unless a later branch
            // replaces them. This means a path that never reaches the success block cannot report
            // success by accident.
            ESDocumentCustomerAccountEnquiryLine customerCustomerAccountEnquiryLine = new ESDocumentCustomerAccountEnquiryLine(WebResultConstants.RESULT_ERROR_UNKNOWN,
                Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry Line Report",
                5, "", DATA_SOURCE_INTERNAL_NAME));

            // Stays null unless the record type is invoice; it is created inside that branch just
            // before the query runs.
            List<ESDRecordCustomerAccountEnquiryInvoiceLine> customerCustomerAccountEnquiryInvoiceLines = null;
            // One variable is reused for each row; a fresh record object is assigned to it at the
            // top of every loop pass.
            ESDRecordCustomerAccountEnquiryInvoiceLine reportCustomerAccountEnquiryInvoiceLine = null;
            // Becomes true only after every row has been read and mapped. It gates the block near
            // the end that sets success and attaches the configs.
            bool errorSet = false;
            Dictionary<string, string> configs = new Dictionary<string, string>();
            // An empty built query means the mapping has no SQL to run, so the else branch reports
            // an incorrect connector configuration.
            if (dataExport.builtDataQuery.Length > 0)
            {
                try
                {

                    if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE)
                    {
                        customerCustomerAccountEnquiryInvoiceLines = new List<ESDRecordCustomerAccountEnquiryInvoiceLine>();

                        string limitClause = "";
                        // A numberOfRecords of zero or less adds no LIMIT, so all rows are
                        // returned. For example, pageNumber 3 with numberOfRecords 20 gives
                        // limitStart 40 and " LIMIT 40, 20", which is SQLite's offset, count form.
                        // A pageNumber of 0 or 1 both start at offset 0.
                        if (numberOfRecords > 0)
                        {
                            int limitStart = 0;
                            if (pageNumber > 1)
                            {
                                limitStart = (pageNumber - 1) * numberOfRecords;
                            }
                            limitClause = " LIMIT " + limitStart.ToString() + ", " + numberOfRecords.ToString();
                        }

                        String orderByClause = "";
                        // The sort column comes from getDataMappingSourceField, and only for field
                        // names present in the export field map, so an unmapped name gives no
                        // ORDER BY at all. Any direction other than "desc" in any letter case,
                        // including null or blank, sorts ascending.
                        if (!String.IsNullOrEmpty(orderByField) && dataExport.exportFieldMap.ContainsKey(orderByField))
                        {
                            orderByClause = " ORDER BY " + dataExport.getDataMappingSourceField(orderByField) + (!String.IsNullOrWhiteSpace(orderByDirection) && orderByDirection.ToUpper() == "DESC"  ? " DESC " : " ASC ");
                        }

                        // Applies the same map check to the raw {orderByField} placeholder, so an
                        // unmapped or empty name is replaced with an empty string.
                        string safeOrderByField = (!String.IsNullOrEmpty(orderByField) && dataExport.exportFieldMap.ContainsKey(orderByField)) ? orderByField : "";

                        // Placeholders are filled by plain text replacement, and a placeholder
                        // that the template lacks is simply skipped. keyCustomerAccountID gets
                        // surrounding quotes with inner quotes doubled, so O'Neil becomes
                        // 'O''Neil'. reportID has its quotes doubled but is not wrapped, so the
                        // template must supply its quotes. recordType here always equals the
                        // invoice constant. A null keyCustomerAccountID or reportID throws at this
                        // point and is handled by the outer catch.
                        string sqlQuery = dataExport.builtDataQuery.Replace("{keyCustomerAccountID}", "'" + keyCustomerAccountID.Replace("'", "''")+"'")
                            .Replace("{recordType}", recordType)
                            .Replace("{reportID}", reportID.Replace("'","''"))
                            .Replace("{orderByField}", safeOrderByField)
                            .Replace("{pageNumber}", pageNumber.ToString())
                            .Replace("{numberOfRecords}", numberOfRecords.ToString())
                            .Replace("{orderByClause}", orderByClause)
                            .Replace("{limitClause}", limitClause);

                        // The cast requires the mapping's data source to be the SQLite type. Any
                        // other type throws InvalidCastException, which reaches the outer catch.
                        AdaptorDataSourceSQLiteDB dataSource = (AdaptorDataSourceSQLiteDB)dataExport.adaptorDataSource;
                        SQLiteConnection dbcon = new SQLiteConnection(getDatabaseConnectionString(dataSource.dataSourceFilePath));
                        SQLiteCommand dbcmd = new SQLiteCommand(sqlQuery, dbcon);
                        // Opening the connection sits outside the inner try, so a missing or
                        // unreadable database file goes to the outer catch and gives the
                        // connection-missing status.
                        dbcon.Open();
                        try
                        {
                            // The inner try covers running the query and mapping every row. Any
                            // failure here gives the processing error status rather than the
                            // connection one.
                            SQLiteDataReader rdr = dbcmd.ExecuteReader();
                            while (rdr.Read())
                            {
                                // Each row gets a new record, so fields left unfilled keep the
                                // record type's defaults.
                                reportCustomerAccountEnquiryInvoiceLine = new ESDRecordCustomerAccountEnquiryInvoiceLine();

                                // Every field follows the same pattern: check that the field is
                                // mapped, then read the column named by its alias. If a mapped
                                // alias is not a column in the result set, the indexer throws and
                                // the whole report ends in the inner catch.
                                if (dataExport.exportFieldMap.ContainsKey("keyInvoiceLineID") &&
                                    rdr[dataExport.getDataMappingFieldAlias("keyInvoiceLineID")] != System.DBNull.Value)
                                {
                                    reportCustomerAccountEnquiryInvoiceLine.keyInvoiceLineID = rdr[dataExport.getDataMappingFieldAlias("keyInvoiceLineID")].ToString();
                                }
                                if (dataExport.exportFieldMap.ContainsKey("description") &&
                                    rdr[dataExport.getDataMappingFieldAlias("description")] != System.DBNull.Value)
                                {
                                    reportCustomerAccountEnquiryInvoiceLine.description = rdr[dataExport.getDataMappingFieldAlias("description")].ToString();
                                }

                                if (dataExport.exportFieldMap.ContainsKey("currencyCode") &&
                                    rdr[dataExport.getDataMappingFieldAlias("currencyCode")] != System.DBNull.Value)
                                {
                                    reportCustomerAccountEnquiryInvoiceLine.currencyCode = rdr[dataExport.getDataMappingFieldAlias("currencyCode")].ToString();
                                }
                                if (dataExport.exportFieldMap.ContainsKey("lineItemCode") &&
                                    rdr[dataExport.getDataMappingFieldAlias("lineItemCode")] != System.DBNull.Value)
                                {
                                    reportCustomerAccountEnquiryInvoiceLine.lineItemCode = rdr[dataExport.getDataMappingFieldAlias("lineItemCode")].ToString();
                                }
                                if (dataExport.exportFieldMap.ContainsKey("lineItemID") &&
                                    rdr[dataExport.getDataMappingFieldAlias("lineItemID")] != System.DBNull.Value)
                                {
                                    reportCustomerAccountEnquiryInvoiceLine.lineItemID = rdr[dataExport.getDataMappingFieldAlias("lineItemID")].ToString();
                                }

                                if (dataExport.exportFieldMap.ContainsKey("lineType") &&
                                    rdr[dataExport.getDataMappingFieldAlias("lineType")] != System.DBNull.Value)
                                {
                                    reportCustomerAccountEnquiryInvoiceLine.lineType = rdr[dataExport.getDataMappingFieldAlias("lineType")].ToString();
                                }

                                if (dataExport.exportFieldMap.ContainsKey("locationCode") &&
                                    rdr[dataExport.getDataMappingFieldAlias("locationCode")] != System.DBNull.Value)
                                {
                                    reportCustomerAccountEnquiryInvoiceLine.locationCode = rdr[dataExport.getDataMappingFieldAlias("locationCode")].ToString();
                                }

                                if (dataExport.exportFieldMap.ContainsKey("keyLocationID") &&
                                    rdr[dataExport.getDataMappingFieldAlias("keyLocationID")] != System.DBNull.Value)
                                {
                                    reportCustomerAccountEnquiryInvoiceLine.keyLocationID = rdr[dataExport.getDataMappingFieldAlias("keyLocationID")].ToString();
                                }


                                // Numeric fields are converted with Convert.ToDecimal. A value
                                // that cannot convert throws, which ends the whole report with a
                                // processing error rather than skipping that row.
                                if (dataExport.exportFieldMap.ContainsKey("quantityBackordered") &&
                                    rdr[dataExport.getDataMappingFieldAlias("quantityBackordered")] != System.DBNull.Value)
                                {
                                    reportCustomerAccountEnquiryInvoiceLine.quantityBackordered = Convert.ToDecimal(rdr[dataExport.getDataMappingFieldAlias("quantityBackordered")]);
                                }
                                if (dataExport.exportFieldMap.ContainsKey("quantityDelivered") &&
                                    rdr[dataExport.getDataMappingFieldAlias("quantityDelivered")] != System.DBNull.Value)
                                {
                                    reportCustomerAccountEnquiryInvoiceLine.quantityDelivered = Convert.ToDecimal(rdr[dataExport.getDataMappingFieldAlias("quantityDelivered")]);
                                }
                                if (dataExport.exportFieldMap.ContainsKey("quantityOrdered") &&
                                    rdr[dataExport.getDataMappingFieldAlias("quantityOrdered")] != System.DBNull.Value)
                                {
                                    reportCustomerAccountEnquiryInvoiceLine.quantityOrdered = Convert.ToDecimal(rdr[dataExport.getDataMappingFieldAlias("quantityOrdered")]);
                                }

                                if (dataExport.exportFieldMap.ContainsKey("taxCode") &&
                                    rdr[dataExport.getDataMappingFieldAlias("taxCode")] != System.DBNull.Value)
                                {
                                    reportCustomerAccountEnquiryInvoiceLine.taxCode = rdr[dataExport.getDataMappingFieldAlias("taxCode")].ToString();
                                }
                                if (dataExport.exportFieldMap.ContainsKey("totalPriceExTax") &&
                                    rdr[dataExport.getDataMappingFieldAlias("totalPriceExTax")] != System.DBNull.Value)
                                {
                                    reportCustomerAccountEnquiryInvoiceLine.totalPriceExTax = Convert.ToDecimal(rdr[dataExport.getDataMappingFieldAlias("totalPriceExTax")]);
                                }
                                if (dataExport.exportFieldMap.ContainsKey("totalPriceIncTax") &&
                                    rdr[dataExport.getDataMappingFieldAlias("totalPriceIncTax")] != System.DBNull.Value)
                                {
                                    reportCustomerAccountEnquiryInvoiceLine.totalPriceIncTax = Convert.ToDecimal(rdr[dataExport.getDataMappingFieldAlias("totalPriceIncTax")]);
                                }
                                if (dataExport.exportFieldMap.ContainsKey("totalPriceTax") &&
                                    rdr[dataExport.getDataMappingFieldAlias("totalPriceTax")] != System.DBNull.Value)
                                {
                                    reportCustomerAccountEnquiryInvoiceLine.totalPriceTax = Convert.ToDecimal(rdr[dataExport.getDataMappingFieldAlias("totalPriceTax")]);
                                }
                                if (dataExport.exportFieldMap.ContainsKey("unit") &&
                                    rdr[dataExport.getDataMappingFieldAlias("unit")] != System.DBNull.Value)
                                {
                                    reportCustomerAccountEnquiryInvoiceLine.unit = rdr[dataExport.getDataMappingFieldAlias("unit")].ToString();
                                }
                                if (dataExport.exportFieldMap.ContainsKey("priceExTax") &&
                                    rdr[dataExport.getDataMappingFieldAlias("priceExTax")] != System.DBNull.Value)
                                {
                                    reportCustomerAccountEnquiryInvoiceLine.priceExTax = Convert.ToDecimal(rdr[dataExport.getDataMappingFieldAlias("priceExTax")]);
                                }
                                if (dataExport.exportFieldMap.ContainsKey("priceIncTax") &&
                                    rdr[dataExport.getDataMappingFieldAlias("priceIncTax")] != System.DBNull.Value)
                                {
                                    reportCustomerAccountEnquiryInvoiceLine.priceIncTax = Convert.ToDecimal(rdr[dataExport.getDataMappingFieldAlias("priceIncTax")]);
                                }
                                if (dataExport.exportFieldMap.ContainsKey("priceTax") &&
                                    rdr[dataExport.getDataMappingFieldAlias("priceTax")] != System.DBNull.Value)
                                {
                                    reportCustomerAccountEnquiryInvoiceLine.priceTax = Convert.ToDecimal(rdr[dataExport.getDataMappingFieldAlias("priceTax")]);
                                }

                                // Text fields such as language are stored exactly as ToString
                                // returns them, with no trimming, unlike the item relation fields
                                // below.
                                if (dataExport.exportFieldMap.ContainsKey("language") &&
                                    rdr[dataExport.getDataMappingFieldAlias("language")] != System.DBNull.Value)
                                {
                                    reportCustomerAccountEnquiryInvoiceLine.language = rdr[dataExport.getDataMappingFieldAlias("language")].ToString();
                                }

                                if (dataExport.exportFieldMap.ContainsKey("referenceLineCode") &&
                                    rdr[dataExport.getDataMappingFieldAlias("referenceLineCode")] != System.DBNull.Value)
                                {
                                    reportCustomerAccountEnquiryInvoiceLine.referenceLineCode = rdr[dataExport.getDataMappingFieldAlias("referenceLineCode")].ToString();
                                }
                                if (dataExport.exportFieldMap.ContainsKey("referenceLineItemCode") &&
                                    rdr[dataExport.getDataMappingFieldAlias("referenceLineItemCode")] != System.DBNull.Value)
                                {
                                    reportCustomerAccountEnquiryInvoiceLine.referenceLineItemCode = rdr[dataExport.getDataMappingFieldAlias("referenceLineItemCode")].ToString();
                                }
                                // Rows are added in the order the reader returns them, which
                                // follows any ORDER BY the query contains.
                                customerCustomerAccountEnquiryInvoiceLines.Add(reportCustomerAccountEnquiryInvoiceLine);
                            }

                            // generateColumnList builds the "dataFields" entry from the export
                            // field map. It is added to the local dictionary here, but the
                            // dictionary is only attached to the document in the success block.
                            configs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
                            // The record array is attached here, inside the inner try, so it is
                            // present only when the loop completed.
                            customerCustomerAccountEnquiryLine.invoiceLineRecords = customerCustomerAccountEnquiryInvoiceLines.ToArray();
                            errorSet = true;

                            // On success the initial message is replaced with one that carries the
                            // SQL text that actually ran, after substitution.
                            customerCustomerAccountEnquiryLine.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME,
                            "Customer Account Enquiry Line Report",
                            1, sqlQuery, DATA_SOURCE_INTERNAL_NAME);
                        }
                        catch (Exception exp)
                        {
                            // The exception text is passed to setDataExportMessage, and the status
                            // is set to a data source processing error. errorSet stays false, so
                            // the final success block is skipped.
                            Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry Line Report",
                            4, exp.Message, DATA_SOURCE_INTERNAL_NAME);
                            customerCustomerAccountEnquiryLine.resultStatus
                                = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        }
                        // The inner catch handles every exception, so Close runs whether or not
                        // the reader loop failed.
                        dbcon.Close();
                    }
                }
                catch (Exception exp)
                {
                    // Handles failures from the cast, the placeholder replacement, connection
                    // creation and Open, all of which happen before the inner try. These report a
                    // missing data source connection.
                    Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry Line Report", 3,
                    exp.Message, DATA_SOURCE_INTERNAL_NAME);
                    customerCustomerAccountEnquiryLine.resultStatus
                        = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }
            }
            else
            {
                // Reached only when the built query is empty. No connection is opened in this
                // case.
                Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry Line Report", 2,
                    "", DATA_SOURCE_INTERNAL_NAME);
                customerCustomerAccountEnquiryLine.resultStatus
                    = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }
            // Success requires errorSet, which is only set after the reader loop and the record
            // assignment completed. The configs are attached only in this case.
            if (errorSet)
            {
                customerCustomerAccountEnquiryLine.configs = configs;
                customerCustomerAccountEnquiryLine.resultStatus
                    = WebResultConstants.RESULT_SUCCESS;
            }
            // The caller always receives a document. Its resultStatus tells which stage succeeded
            // or failed.
            return customerCustomerAccountEnquiryLine;
        }

        /// <summary>
        /// Get Item Relations
        /// </summary>
        /// <param name="adaptor"></param>
        /// <param name="dataExport"></param>
        /// <returns>report</returns>
        public static ESDocumentItemRelation getItemRelations(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport)
        {
            // The same initial unknown error state is used as in the enquiry line report, so any
            // path that does not finish the loop returns a non-success result.
            ESDocumentItemRelation report = new ESDocumentItemRelation(WebResultConstants.RESULT_ERROR_UNKNOWN,
                Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Item Relations",
                5, "", DATA_SOURCE_INTERNAL_NAME));

            // Created before the try, so it is never null. Its contents reach the document only
            // through the success block.
            List<ESDRecordItemRelation> reportItemRelations = new List<ESDRecordItemRelation>();
            ESDRecordItemRelation reportItemRelation = null;
            // Set to true only after the reader loop completes. It gates the assignment of
            // records, configs and the success status.
            bool errorSet = false;
            Dictionary<string, string> configs = new Dictionary<string, string>();
            // There is no empty-query check here, and no placeholder substitution. The built query
            // runs exactly as configured, and an empty or invalid query fails inside the try
            // blocks.
            try
            {
                // A wrong data source type, a bad path or a failed Open all reach the outer catch.
                // Here that catch reports an incorrect connector configuration rather than a
                // missing connection.
                AdaptorDataSourceSQLiteDB dataSource = (AdaptorDataSourceSQLiteDB)dataExport.adaptorDataSource;
                SQLiteConnection dbcon = new SQLiteConnection(getDatabaseConnectionString(dataSource.dataSourceFilePath));
                SQLiteCommand dbcmd = new SQLiteCommand(dataExport.builtDataQuery, dbcon);
                dbcon.Open();

                try
                {
                    // Query and row mapping failures are caught by the inner catch and reported as
                    // processing errors.
                    SQLiteDataReader rdr = dbcmd.ExecuteReader();
                    while (rdr.Read())
                    {
                        // Each row gets a new record, so unmapped or null columns leave that
                        // record's fields at their defaults.
                        reportItemRelation = new ESDRecordItemRelation();
                        // Every ID value is trimmed of leading and trailing whitespace after
                        // conversion, so padded values such as fixed-width codes come back without
                        // their padding.
                        if (dataExport.exportFieldMap.ContainsKey("keyProductID") &&
                            rdr[dataExport.getDataMappingFieldAlias("keyProductID")] != System.DBNull.Value)
                        {
                            reportItemRelation.keyProductID = rdr[dataExport.getDataMappingFieldAlias("keyProductID")].ToString().Trim();
                        }
                        if (dataExport.exportFieldMap.ContainsKey("keyDownloadID") &&
                            rdr[dataExport.getDataMappingFieldAlias("keyDownloadID")] != System.DBNull.Value)
                        {
                            reportItemRelation.keyDownloadID = rdr[dataExport.getDataMappingFieldAlias("keyDownloadID")].ToString().Trim();
                        }
                        if (dataExport.exportFieldMap.ContainsKey("keyLabourID") &&
                            rdr[dataExport.getDataMappingFieldAlias("keyLabourID")] != System.DBNull.Value)
                        {
                            reportItemRelation.keyLabourID = rdr[dataExport.getDataMappingFieldAlias("keyLabourID")].ToString().Trim();
                        }

                        // The related IDs follow the same mapped, non-null and trimmed rule as the
                        // source IDs above. A row can fill any mix of product, download and labour
                        // fields.
                        if (dataExport.exportFieldMap.ContainsKey("keyRelatedProductID") &&
                            rdr[dataExport.getDataMappingFieldAlias("keyRelatedProductID")] != System.DBNull.Value)
                        {
                            reportItemRelation.keyRelatedProductID = rdr[dataExport.getDataMappingFieldAlias("keyRelatedProductID")].ToString().Trim();
                        }
                        if (dataExport.exportFieldMap.ContainsKey("keyRelatedDownloadID") &&
                            rdr[dataExport.getDataMappingFieldAlias("keyRelatedDownloadID")] != System.DBNull.Value)
                        {
                            reportItemRelation.keyRelatedDownloadID = rdr[dataExport.getDataMappingFieldAlias("keyRelatedDownloadID")].ToString().Trim();
                        }
                        if (dataExport.exportFieldMap.ContainsKey("keyRelatedLabourID") &&
                            rdr[dataExport.getDataMappingFieldAlias("keyRelatedLabourID")] != System.DBNull.Value)
                        {
                            reportItemRelation.keyRelatedLabourID = rdr[dataExport.getDataMappingFieldAlias("keyRelatedLabourID")].ToString().Trim();
                        }
                        // Rows are added in the order the reader returns them, with no filtering
                        // or de-duplication.
                        reportItemRelations.Add(reportItemRelation);
                    }
                    // The column list is added to the local configs only after the loop completes.
                    // It reaches the document only in the success block.
                    configs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
                    errorSet = true;

                    // The success message carries the query text that was run.
                    report.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME,
                    "Item Relations", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                }
                catch (Exception exp)
                {
                    // The message is replaced with the exception text, and the status becomes a
                    // processing error. errorSet stays false, so no records are attached.
                    report.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Item Relations",
                    4, exp.Message, DATA_SOURCE_INTERNAL_NAME);
                    report.resultStatus
                        = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }
                // Close runs after either outcome of the inner try, because the inner catch
                // handles every exception.
                dbcon.Close();

            }
            catch (Exception exp)
            {
                // Any failure before the inner try replaces the message with the exception text.
                report.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Item Relations", 3,
                exp.Message, DATA_SOURCE_INTERNAL_NAME);
                report.resultStatus
                    = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }
            // Records and configs are attached only here. On any failure the document's records
            // stay as its constructor left them.
            if (errorSet)
            {
                report.dataRecords = reportItemRelations.ToArray();
                report.configs = configs;
                report.resultStatus
                    = WebResultConstants.RESULT_SUCCESS;
            }
            return report;
        }
    }
}
