/*
 * Exports one customer account invoice with its lines. The invoice header comes from
 * getCustomerAccountRecords, and the line rows come from the configured line query run over ODBC,
 * each row mapped field by field onto a line record. The export needs both the
 * "exportcustomeraccountrecordinvoice" and "exportcustomeraccountrecordinvoiceline" mappings, each
 * with a non-empty built query; without them the starting error document is returned unchanged. A
 * local success flag is set only after the line loop finishes, and the closing block then writes
 * the records, configs, status and message. The remaining overrides return fixed documents for
 * product images, attachments, attributes and combinations without reading any data source.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using ConnectorLibrary;
using EcommerceStandardsDocuments;

/// <summary>
/// Adaptor for Myob Accountright 12.4.
/// Provides data exporting, data importing and invoice uploading facilities.
/// </summary>

namespace AdaptorMYOBRM12
{
    /// <summary>
    /// Adaptor connection class for Myob Accountsright 12.4 software.
    /// </summary>
    public partial class AdaptorMYOBRM12 : Adaptor
    {

        /// <summary>
        /// Export customer account details.
        /// </summary>
        /// <param name="keyCustomerAccountID">KeyCustomerAccountID for the customer account to be returned.</param>
        /// <param name="recordType">Record type for the records to return.</param>
        /// <param name="keyRecordID">keyRecordID for the specific record to return, leave empty for all records.</param>
        /// <returns>A design pattern for exporting data.</returns>
        public override ESDocumentCustomerAccountEnquiry getCustomerAccountRecord(string keyCustomerAccountID, string recordType, string keyRecordID)
        {
            // Get the document that will be returned to the requester.
            ESDocumentCustomerAccountEnquiry exportedDocument = new ESDocumentCustomerAccountEnquiry(
                WebResultConstants.RESULT_ERROR_UNKNOWN, // resultStatus
                Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 5, ""), // message
                null); // configs

            // Setting this flag is the only way the document reaches RESULT_SUCCESS. If any step
            // fails it stays false, so the caller gets either the starting RESULT_ERROR_UNKNOWN
            // document or the status set in one of the catch blocks.
            bool isExportSuccessful = false; // isSuccessful


            // Setup the document configuration variable.
            Dictionary<string, string> exportedDocumentConfigurations = new Dictionary<string, string>();

            // Setup customer account customerAccountRecord data array.
            Dictionary<string, int> XMLexportMap = new Dictionary<string, int>();

            // These stay null unless the invoice branch runs. The closing block checks for null
            // before it copies records into the document.
            List<ESDRecordCustomerAccountEnquiryInvoice> exportedInvoiceRecordDataArray = null;
            ESDRecordCustomerAccountEnquiryInvoice exportedInvoiceRecord = null;

            List<ESDRecordCustomerAccountEnquiryInvoiceLine> exportedInvoiceLineRecordDataArray = null;
            ESDRecordCustomerAccountEnquiryInvoiceLine exportedInvoiceLineRecord = null;

            // Temporary variablies.
            DateTime epoc = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // Both IDs default to 0 and keep that value when parsing fails, so an empty or
            // non-numeric ID puts 0 into the query text.
            Int64 keyCustomerAccountID_int64 = 0;
            Int64 keyRecordID_int64 = 0;

            // Check for invoice line export query.
            AdaptorDataMapping getRecordsLineAdaptorDataMapping = null;
            // ContainsKey is checked before indexing so that a missing mapping leaves the variable
            // null instead of throwing KeyNotFoundException; the guard below then skips the whole
            // export.
            if(adaptorDataMappingList.ContainsKey("exportcustomeraccountrecordinvoiceline"))
            {
                getRecordsLineAdaptorDataMapping = adaptorDataMappingList["exportcustomeraccountrecordinvoiceline"];
            }

            // Check for invoice header export query.
            AdaptorDataMapping getRecordsAdaptorDataMapping = null;
            if(adaptorDataMappingList.ContainsKey("exportcustomeraccountrecordinvoice"))
            {
                getRecordsAdaptorDataMapping = adaptorDataMappingList["exportcustomeraccountrecordinvoice"];
            }


            // The export runs only if both the header and line mappings exist and both built
            // queries are non-empty. Otherwise nothing is fetched, and the document returns with
            // RESULT_ERROR_UNKNOWN and its starting message.
            if(getRecordsLineAdaptorDataMapping != null && getRecordsLineAdaptorDataMapping.builtDataQuery.Length > 0 && getRecordsAdaptorDataMapping != null && getRecordsAdaptorDataMapping.builtDataQuery.Length > 0)
            {
                // Fetch the data.
                try
                {
                    try
                    {
                        // Convert.ToInt64 returns 0 for a null string, throws FormatException for
                        // "" or "abc", and throws OverflowException for values beyond Int64. These
                        // exceptions are swallowed, so the ID stays 0.
                        keyCustomerAccountID_int64 = Convert.ToInt64(keyCustomerAccountID);
                    }
                    catch(Exception) { } // Used incase string is empty or invalid.

                    try
                    {
                        // The same parsing applies to the record ID: "42" becomes 42, while "" or
                        // "x7" leaves 0.
                        keyRecordID_int64 = Convert.ToInt64(keyRecordID);
                    }
                    catch(Exception) { } // Used incase string is empty or invalid.

                    // Retrive invoice header record.
                    if(recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE)
                    {
                        // The header is fetched through the adaptor's own
                        // getCustomerAccountRecords, passing recordType, zeros for the numeric
                        // arguments and the URL-encoded keyRecordID among the string arguments.
                        // Any exception it throws reaches the outer catch.
                        ESDocumentCustomerAccountEnquiry documentCustomerAccountEnquiryHeader = this.getCustomerAccountRecords(keyCustomerAccountID, recordType, 0, 0, 0, 0, "false", "", System.Web.HttpUtility.UrlEncode(keyRecordID), "");

                        // If the header lookup fails or finds no invoice, its document is returned
                        // as it is. The caller then sees the header call's status and message, and
                        // no line query is run.
                        if(documentCustomerAccountEnquiryHeader.resultStatus != WebResultConstants.RESULT_SUCCESS || documentCustomerAccountEnquiryHeader.invoiceRecords.Length < 1)
                        {
                            return documentCustomerAccountEnquiryHeader;
                        }

                        exportedInvoiceRecordDataArray = new List<ESDRecordCustomerAccountEnquiryInvoice>();
                        exportedInvoiceLineRecordDataArray = new List<ESDRecordCustomerAccountEnquiryInvoiceLine>();
                        // Only the first header record is used. The same object is stored in the
                        // list, so assigning its lines after the loop shows up in the returned
                        // invoiceRecords.
                        exportedInvoiceRecord = documentCustomerAccountEnquiryHeader.invoiceRecords[0];
                        exportedInvoiceRecordDataArray.Add(exportedInvoiceRecord);

                        // This condition limits the lines to the parsed invoice ID, using the
                        // source field name from the line mapping. For example, keyRecordID "42"
                        // gives " AND <source field> = 42", and an unparsable ID gives "= 0".
                        string whereCLause = " AND " + getRecordsLineAdaptorDataMapping.getDataMappingSourceField("keyInvoiceID") + " = " + keyRecordID_int64;

                        // Each placeholder in the built line query is replaced as literal text.
                        // recordType goes in unchanged, and both IDs go in as their parsed integer
                        // values. A placeholder the query does not contain is simply left
                        // unmatched.
                        string dataQueryRecordLine = getRecordsLineAdaptorDataMapping.builtDataQuery.Replace("{recordType}", recordType).Replace("{keyRecordID}", keyRecordID_int64.ToString()).Replace("{whereClause}", whereCLause).Replace("{keyCustomerAccountID}", keyCustomerAccountID_int64.ToString());

                        // Create the connection string.
                        string strDataSource = "DSN=" + this.properties.getAdaptorProperty("DataSourceName") + ";UID=" + this.properties.getAdaptorProperty("DataSourceUser") + ";PWD=" + this.properties.getAdaptorProperty("DataSourcePass") + ";";

                        // This passes code 10 with the final query text. The return value is not
                        // assigned, so the document's message is not changed here.
                        Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 10, "SQL Query: " + dataQueryRecordLine);

                        // Get the invoice myob account right database connection.
                        AdaptorDataSourceODBC dataSourceConnectionInvoice = (AdaptorDataSourceODBC)getRecordsLineAdaptorDataMapping.adaptorDataSource;

                        // Connect to the data source.
                        OdbcConnection conn = new OdbcConnection(strDataSource);
                        // The command runs the fully substituted line query on a connection built
                        // from the DataSourceName, DataSourceUser and DataSourcePass adaptor
                        // properties.
                        OdbcCommand cmd = new OdbcCommand(dataQueryRecordLine, conn);

                        // Open sits outside the inner try. A bad DSN or bad credentials therefore
                        // reaches the outer catch and is reported as an incorrect configuration,
                        // not as a data source processing error.
                        conn.Open();
                        try
                        {
                            // Any failure while executing the query or reading rows goes to the
                            // inner catch. There isExportSuccessful stays false and the status
                            // becomes RESULT_ERROR_DATA_SOURCE_PROCESSING.
                            OdbcDataReader dataReaderInvoice = cmd.ExecuteReader();

                            // Each row becomes one new line record. A query that returns no rows
                            // still counts as success and leaves the invoice with an empty lines
                            // array.
                            while(dataReaderInvoice.Read())
                            {
                                // Create the invoice line record.
                                exportedInvoiceLineRecord = new ESDRecordCustomerAccountEnquiryInvoiceLine();

                                // Add the invoice line data.
                                if(getRecordsLineAdaptorDataMapping.exportFieldMap.ContainsKey("keyInvoiceLineID") && dataReaderInvoice[getRecordsLineAdaptorDataMapping.getDataMappingFieldAlias("keyInvoiceLineID")] != DBNull.Value)
                                    exportedInvoiceLineRecord.keyInvoiceLineID = dataReaderInvoice[getRecordsLineAdaptorDataMapping.getDataMappingFieldAlias("keyInvoiceLineID")].ToString();
                                // Every field follows the same rule. It is copied only when the
                                // line mapping's exportFieldMap has that key and the column found
                                // by its alias is not DBNull; otherwise the record keeps its
                                // default value. If an alias names a column missing from the
                                // result, the reader throws, which ends the loop in the inner
                                // catch.
                                if(getRecordsLineAdaptorDataMapping.exportFieldMap.ContainsKey("description") && dataReaderInvoice[getRecordsLineAdaptorDataMapping.getDataMappingFieldAlias("description")] != DBNull.Value)
                                    exportedInvoiceLineRecord.description = dataReaderInvoice[getRecordsLineAdaptorDataMapping.getDataMappingFieldAlias("description")].ToString();
                                if(getRecordsLineAdaptorDataMapping.exportFieldMap.ContainsKey("currencyCode") && dataReaderInvoice[getRecordsLineAdaptorDataMapping.getDataMappingFieldAlias("currencyCode")] != DBNull.Value)
                                    exportedInvoiceLineRecord.currencyCode = dataReaderInvoice[getRecordsLineAdaptorDataMapping.getDataMappingFieldAlias("currencyCode")].ToString();
                                if(getRecordsLineAdaptorDataMapping.exportFieldMap.ContainsKey("lineItemCode") && dataReaderInvoice[getRecordsLineAdaptorDataMapping.getDataMappingFieldAlias("lineItemCode")] != DBNull.Value)
                                    exportedInvoiceLineRecord.lineItemCode = dataReaderInvoice[getRecordsLineAdaptorDataMapping.getDataMappingFieldAlias("lineItemCode")].ToString();
                                if(getRecordsLineAdaptorDataMapping.exportFieldMap.ContainsKey("lineItemID") && dataReaderInvoice[getRecordsLineAdaptorDataMapping.getDataMappingFieldAlias("lineItemID")] != DBNull.Value)
                                    exportedInvoiceLineRecord.lineItemID = dataReaderInvoice[getRecordsLineAdaptorDataMapping.getDataMappingFieldAlias("lineItemID")].ToString();
                                if(getRecordsLineAdaptorDataMapping.exportFieldMap.ContainsKey("lineType") && dataReaderInvoice[getRecordsLineAdaptorDataMapping.getDataMappingFieldAlias("lineType")] != DBNull.Value)
                                    exportedInvoiceLineRecord.lineType = dataReaderInvoice[getRecordsLineAdaptorDataMapping.getDataMappingFieldAlias("lineType")].ToString();
                                if(getRecordsLineAdaptorDataMapping.exportFieldMap.ContainsKey("locationCode") && dataReaderInvoice[getRecordsLineAdaptorDataMapping.getDataMappingFieldAlias("locationCode")] != DBNull.Value)
                                    exportedInvoiceLineRecord.locationCode = dataReaderInvoice[getRecordsLineAdaptorDataMapping.getDataMappingFieldAlias("locationCode")].ToString();
                                if(getRecordsLineAdaptorDataMapping.exportFieldMap.ContainsKey("keyLocationID") && dataReaderInvoice[getRecordsLineAdaptorDataMapping.getDataMappingFieldAlias("keyLocationID")] != DBNull.Value)
                                    exportedInvoiceLineRecord.keyLocationID = dataReaderInvoice[getRecordsLineAdaptorDataMapping.getDataMappingFieldAlias("keyLocationID")].ToString();
                                // Quantity and price columns go through Convert.ToDecimal. A value
                                // that cannot be converted throws and aborts the whole loop, so
                                // one bad row fails the entire line export.
                                if(getRecordsLineAdaptorDataMapping.exportFieldMap.ContainsKey("quantityBackordered") && dataReaderInvoice[getRecordsLineAdaptorDataMapping.getDataMappingFieldAlias("quantityBackordered")] != DBNull.Value)
                                    exportedInvoiceLineRecord.quantityBackordered = Convert.ToDecimal(dataReaderInvoice[getRecordsLineAdaptorDataMapping.getDataMappingFieldAlias("quantityBackordered")]);
                                if(getRecordsLineAdaptorDataMapping.exportFieldMap.ContainsKey("quantityDelivered") && dataReaderInvoice[getRecordsLineAdaptorDataMapping.getDataMappingFieldAlias("quantityDelivered")] != DBNull.Value)
                                    exportedInvoiceLineRecord.quantityDelivered = Convert.ToDecimal(dataReaderInvoice[getRecordsLineAdaptorDataMapping.getDataMappingFieldAlias("quantityDelivered")]);
                                if(getRecordsLineAdaptorDataMapping.exportFieldMap.ContainsKey("quantityOrdered") && dataReaderInvoice[getRecordsLineAdaptorDataMapping.getDataMappingFieldAlias("quantityOrdered")] != DBNull.Value)
                                    exportedInvoiceLineRecord.quantityOrdered = Convert.ToDecimal(dataReaderInvoice[getRecordsLineAdaptorDataMapping.getDataMappingFieldAlias("quantityOrdered")]);
                                if(getRecordsLineAdaptorDataMapping.exportFieldMap.ContainsKey("taxCode") && dataReaderInvoice[getRecordsLineAdaptorDataMapping.getDataMappingFieldAlias("taxCode")] != DBNull.Value)
                                    exportedInvoiceLineRecord.taxCode = dataReaderInvoice[getRecordsLineAdaptorDataMapping.getDataMappingFieldAlias("taxCode")].ToString();
                                if(getRecordsLineAdaptorDataMapping.exportFieldMap.ContainsKey("totalPriceExTax") && dataReaderInvoice[getRecordsLineAdaptorDataMapping.getDataMappingFieldAlias("totalPriceExTax")] != DBNull.Value)
                                    exportedInvoiceLineRecord.totalPriceExTax = Convert.ToDecimal(dataReaderInvoice[getRecordsLineAdaptorDataMapping.getDataMappingFieldAlias("totalPriceExTax")]);
                                if(getRecordsLineAdaptorDataMapping.exportFieldMap.ContainsKey("totalPriceIncTax") && dataReaderInvoice[getRecordsLineAdaptorDataMapping.getDataMappingFieldAlias("totalPriceIncTax")] != DBNull.Value)
                                    exportedInvoiceLineRecord.totalPriceIncTax = Convert.ToDecimal(dataReaderInvoice[getRecordsLineAdaptorDataMapping.getDataMappingFieldAlias("totalPriceIncTax")]);
                                if(getRecordsLineAdaptorDataMapping.exportFieldMap.ContainsKey("totalPriceTax") && dataReaderInvoice[getRecordsLineAdaptorDataMapping.getDataMappingFieldAlias("totalPriceTax")] != DBNull.Value)
                                    exportedInvoiceLineRecord.totalPriceTax = Convert.ToDecimal(dataReaderInvoice[getRecordsLineAdaptorDataMapping.getDataMappingFieldAlias("totalPriceTax")]);
                                if(getRecordsLineAdaptorDataMapping.exportFieldMap.ContainsKey("unit") && dataReaderInvoice[getRecordsLineAdaptorDataMapping.getDataMappingFieldAlias("unit")] != DBNull.Value)
                                    exportedInvoiceLineRecord.unit = dataReaderInvoice[getRecordsLineAdaptorDataMapping.getDataMappingFieldAlias("unit")].ToString();
                                if(getRecordsLineAdaptorDataMapping.exportFieldMap.ContainsKey("priceExTax") && dataReaderInvoice[getRecordsLineAdaptorDataMapping.getDataMappingFieldAlias("priceExTax")] != DBNull.Value)
                                    exportedInvoiceLineRecord.priceExTax = Convert.ToDecimal(dataReaderInvoice[getRecordsLineAdaptorDataMapping.getDataMappingFieldAlias("priceExTax")]);
                                if(getRecordsLineAdaptorDataMapping.exportFieldMap.ContainsKey("priceIncTax") && dataReaderInvoice[getRecordsLineAdaptorDataMapping.getDataMappingFieldAlias("priceIncTax")] != DBNull.Value)
                                    exportedInvoiceLineRecord.priceIncTax = Convert.ToDecimal(dataReaderInvoice[getRecordsLineAdaptorDataMapping.getDataMappingFieldAlias("priceIncTax")]);
                                if(getRecordsLineAdaptorDataMapping.exportFieldMap.ContainsKey("priceTax") && dataReaderInvoice[getRecordsLineAdaptorDataMapping.getDataMappingFieldAlias("priceTax")] != DBNull.Value)
                                    exportedInvoiceLineRecord.priceTax = Convert.ToDecimal(dataReaderInvoice[getRecordsLineAdaptorDataMapping.getDataMappingFieldAlias("priceTax")]);
                                if(getRecordsLineAdaptorDataMapping.exportFieldMap.ContainsKey("language") && dataReaderInvoice[getRecordsLineAdaptorDataMapping.getDataMappingFieldAlias("language")] != DBNull.Value)
                                    exportedInvoiceLineRecord.language = dataReaderInvoice[getRecordsLineAdaptorDataMapping.getDataMappingFieldAlias("language")].ToString();
                                if(getRecordsLineAdaptorDataMapping.exportFieldMap.ContainsKey("referenceLineCode") && dataReaderInvoice[getRecordsLineAdaptorDataMapping.getDataMappingFieldAlias("referenceLineCode")] != DBNull.Value)
                                    exportedInvoiceLineRecord.referenceLineCode = dataReaderInvoice[getRecordsLineAdaptorDataMapping.getDataMappingFieldAlias("referenceLineCode")].ToString();
                                if(getRecordsLineAdaptorDataMapping.exportFieldMap.ContainsKey("referenceLineItemCode") && dataReaderInvoice[getRecordsLineAdaptorDataMapping.getDataMappingFieldAlias("referenceLineItemCode")] != DBNull.Value)
                                    exportedInvoiceLineRecord.referenceLineItemCode = dataReaderInvoice[getRecordsLineAdaptorDataMapping.getDataMappingFieldAlias("referenceLineItemCode")].ToString();
                                if(getRecordsLineAdaptorDataMapping.exportFieldMap.ContainsKey("referenceLineItemCode") && dataReaderInvoice[getRecordsLineAdaptorDataMapping.getDataMappingFieldAlias("referenceLineItemCode")] != DBNull.Value)
                                    exportedInvoiceLineRecord.referenceLineItemCode = dataReaderInvoice[getRecordsLineAdaptorDataMapping.getDataMappingFieldAlias("referenceLineItemCode")].ToString();

                                // The record is added only after all its fields are set, in the
                                // order the reader returns the rows.
                                exportedInvoiceLineRecordDataArray.Add(exportedInvoiceLineRecord);
                            }

                            // The dataFields config is built by generateColumnList from the header
                            // mapping's exportFieldMap, not from the line mapping's.
                            exportedDocumentConfigurations.Add("dataFields", generateColumnList(getRecordsAdaptorDataMapping.exportFieldMap));
                            // Lines are assigned only once the loop completes. After a mid-loop
                            // exception the header keeps no lines, and the flag below is never
                            // set.
                            exportedInvoiceRecord.lines = exportedInvoiceLineRecordDataArray.ToArray();

                            isExportSuccessful = true; // Successful loop.
                            // This code-1 message includes the query text. The closing block
                            // replaces it with a code-1 message that has empty detail, because the
                            // flag is true by then.
                            exportedDocument.message = Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 1, dataQueryRecordLine);
                        }
                        catch(Exception ex)
                        {
                            // Code 4 is passed with the exception message and the query. Only
                            // resultStatus is written to the document; the message keeps its
                            // starting value.
                            Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 4, ex.Message + " Query: " + dataQueryRecordLine);
                            exportedDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        }

                        // Close is reached after both success and a processing error, because the
                        // inner catch swallows the exception. An exception from Open or earlier
                        // skips it.
                        conn.Close();
                    }
                }
                catch(Exception ex)
                {
                    // This catches any exception outside the inner try, for example from the
                    // header call, from the cast of the mapping's data source to
                    // AdaptorDataSourceODBC, or from Open. It is reported as
                    // RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION with the exception text.
                    exportedDocument.message = Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 2, ex.Message);
                    exportedDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                }
            }

            // Add the document configurations, result status and message.
            if(isExportSuccessful)
            {
                // The invoice array holds only the single header, so totalDataRecords comes out as
                // 1.
                if(recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE && exportedInvoiceRecordDataArray != null)
                {
                    exportedDocument.invoiceRecords = exportedInvoiceRecordDataArray.ToArray();
                    exportedDocument.totalDataRecords = exportedDocument.invoiceRecords.Length;
                }

                // On success, configs, status and message are all overwritten together, replacing
                // the starting error values.
                exportedDocument.configs = exportedDocumentConfigurations; // configs
                exportedDocument.resultStatus = WebResultConstants.RESULT_SUCCESS; // resultStatus
                exportedDocument.message = Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 1, ""); // message
            }

            // Any recordType other than the invoice type never sets the flag. Even with both
            // mappings present, it returns the starting RESULT_ERROR_UNKNOWN document with no
            // records.
            return exportedDocument;
        }


        /// <summary>
        /// Get product images.
        /// </summary>
        /// <returns></returns>
        public override ESDocumentImage getProductImages()
        {
            // Returns a fixed success document with an empty image array; no mapping or data
            // source is read.
            ESDocumentImage exportedDocument = new ESDocumentImage(
                WebResultConstants.RESULT_SUCCESS, // resultStatus
                "No product image data is set to return from the accounting connector.", // message
                new ESDRecordImage[0], // imageRecords
                null); // configs

            return exportedDocument;
        }


        /// <summary>
        /// Get product attchments.
        /// </summary>
        /// <returns></returns>
        public override ESDocumentAttachment getProductAttachments()
        {
            // Returns a fixed success document with an empty attachment array, built the same way
            // as the image result.
            ESDocumentAttachment exportedDocument = new ESDocumentAttachment(
                WebResultConstants.RESULT_SUCCESS, // resultStatus
                "No product attachment data is set to return from the accounting connector.", // message
                new ESDRecordAttachment[0], // attachmentRecords
                null); // configs

            return exportedDocument;
        }


        /// <summary>
        /// Get product attribute details.
        /// </summary>
        /// <returns></returns>
        public override ESDocumentAttribute getProductAttributes()
        {
            // Unlike the other fixed results, this one carries RESULT_ERROR_UNKNOWN, though both
            // its profile and value arrays are empty.
            ESDocumentAttribute exportedDocument = new ESDocumentAttribute(
                WebResultConstants.RESULT_ERROR_UNKNOWN, // resultStatus
                "No product attribute data is set to return from the accounting connector.", // message
                new ESDRecordAttributeProfile[] { }, // attributeProfileRecords
                new ESDRecordAttributeValue[] { }, // attributeValueRecords
                null); // configs

            return exportedDocument;
        }


        /// <summary>
        /// Get product attribute combinations.
        /// </summary>
        /// <returns></returns>
        public override ESDocumentProductCombination getProductCombinations()
        {
            // Returns a fixed success document with empty parent and profile arrays; nothing is
            // queried.
            ESDocumentProductCombination exportedDocument = new ESDocumentProductCombination(
                WebResultConstants.RESULT_SUCCESS, // resultStatus
                "No product attribute data is set to return from the adaptor in the connector.", // message
                new ESDRecordProductCombinationParent[0], // productCombinationParentRecords
                new ESDRecordCombinationProfile[0], // combinationProfileRecords
                null); // configs

            return exportedDocument;
        }
    }
}
