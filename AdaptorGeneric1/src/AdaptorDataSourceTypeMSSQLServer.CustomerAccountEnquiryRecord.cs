/*
 * Returns one Customer Account Enquiry record, with its detail lines, for a customer account. A
 * branch is chosen by recordType: invoice, sales order, back order, credit, payment or quote. It
 * fetches the header through getCustomerAccountEnquiryRecords, filtered by the URL-encoded record
 * ID. It returns that response unchanged if the call failed, found nothing, or the lines mapping
 * has no SQL Server source. Otherwise it fills the lines mapping's SQL template and may pass it
 * through the JSON expression evaluator. It then reads each row into a line object and attaches
 * the lines to the header. Only a completed line read turns the preset unknown-error status into
 * success.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

using System.Data.SqlClient;
using System.Data.SQLite;
using System.Web;


namespace AdaptorGeneric1
{
    //-----------------------------------------------------------------
    // MSSQLServer
    //-----------------------------------------------------------------
    public partial class AdaptorDataSourceTypeMSSQLServer
    {
        //------------------------------------------------------------
        // {ENQCA}
        //------------------------------------------------------------
        public static EcommerceStandardsDocuments.ESDocumentCustomerAccountEnquiry getCustomerAccountEnquiryRecord(AdaptorGeneric1 adaptor, ConnectorLibrary.AdaptorDataMapping dataExport, ConnectorLibrary.AdaptorDataMapping dataLinesExport, string keyCustomerAccountID, string recordType, string keyRecordID)
        {
            // Starts as RESULT_ERROR_UNKNOWN with no records and a preset message. This is exactly
            // what the caller gets when recordType matches none of the six branches, because
            // nothing below then changes the document. It is also what a branch keeps, apart from
            // the status, when its inner catch runs.
            EcommerceStandardsDocuments.ESDocumentCustomerAccountEnquiry eSDocument = new EcommerceStandardsDocuments.ESDocumentCustomerAccountEnquiry(ConnectorLibrary.WebResultConstants.RESULT_ERROR_UNKNOWN, ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 5, ""), null);

            //Vars
            bool recordsFound = false;
            // Holds the configs that go back with the document. A branch adds its single
            // "dataFields" entry only after every line row was read. The dictionary is attached
            // only when recordsFound is true. The branches are exclusive, so Add runs at most once
            // per call and cannot hit Dictionary's duplicate-key exception.
            Dictionary<string, string> eSDConfigs = new Dictionary<string, string>();
            Dictionary<string, int> dataFields = new Dictionary<string, int>();

            //Invoice
            List<EcommerceStandardsDocuments.ESDRecordCustomerAccountEnquiryInvoice> eSDRecordInvoices = null;
            // Each record type has four variables: a header list, the header taken from the list
            // result, a line list, and the line being filled for the current row. Only the group
            // of the branch that runs is assigned. The others stay null, which is why the success
            // block checks the header list for null before converting it.
            EcommerceStandardsDocuments.ESDRecordCustomerAccountEnquiryInvoice eSDRecordInvoice = null;
            // Created fresh in the invoice branch, so lines from a previous call can never appear
            // in this document.
            List<EcommerceStandardsDocuments.ESDRecordCustomerAccountEnquiryInvoiceLine> eSDRecordInvoiceLines = null;
            EcommerceStandardsDocuments.ESDRecordCustomerAccountEnquiryInvoiceLine eSDRecordInvoiceLine = null;

            //Order Sale
            List<EcommerceStandardsDocuments.ESDRecordCustomerAccountEnquiryOrderSale> eSDRecordOrderSales = null;
            // Sales order group. It is filled only in the ORDER_SALE branch, where the header list
            // ends up holding exactly one record taken from the list result.
            EcommerceStandardsDocuments.ESDRecordCustomerAccountEnquiryOrderSale eSDRecordOrderSale = null;
            List<EcommerceStandardsDocuments.ESDRecordCustomerAccountEnquiryOrderSaleLine> eSDRecordOrderSaleLines = null;
            EcommerceStandardsDocuments.ESDRecordCustomerAccountEnquiryOrderSaleLine eSDRecordOrderSaleLine = null;

            //Backorder
            List<EcommerceStandardsDocuments.ESDRecordCustomerAccountEnquiryBackOrder> eSDRecordBackOrders = null;
            // Back order group. It is filled only in the BACKORDER branch. Its line type is the
            // only one here that receives quantityAvailable.
            EcommerceStandardsDocuments.ESDRecordCustomerAccountEnquiryBackOrder eSDRecordBackOrder = null;
            List<EcommerceStandardsDocuments.ESDRecordCustomerAccountEnquiryBackOrderLine> eSDRecordBackOrderLines = null;
            EcommerceStandardsDocuments.ESDRecordCustomerAccountEnquiryBackOrderLine eSDRecordBackOrderLine = null;

            //Payment
            List<EcommerceStandardsDocuments.ESDRecordCustomerAccountEnquiryPayment> eSDRecordPayments = null;
            // Payment group. It is filled only in the PAYMENT branch. Its lines carry references
            // and an amount instead of quantities and prices.
            EcommerceStandardsDocuments.ESDRecordCustomerAccountEnquiryPayment eSDRecordPayment = null;
            List<EcommerceStandardsDocuments.ESDRecordCustomerAccountEnquiryPaymentLine> eSDRecordPaymentLines = null;
            EcommerceStandardsDocuments.ESDRecordCustomerAccountEnquiryPaymentLine eSDRecordPaymentLine = null;

            //Credit
            List<EcommerceStandardsDocuments.ESDRecordCustomerAccountEnquiryCredit> eSDRecordCredits = null;
            // Credit group. It is filled only in the CREDIT branch. Its lines carry a single
            // quantity plus reference fields.
            EcommerceStandardsDocuments.ESDRecordCustomerAccountEnquiryCredit eSDRecordCredit = null;
            List<EcommerceStandardsDocuments.ESDRecordCustomerAccountEnquiryCreditLine> eSDRecordCreditLines = null;
            EcommerceStandardsDocuments.ESDRecordCustomerAccountEnquiryCreditLine eSDRecordCreditLine = null;

            //Quote
            List<EcommerceStandardsDocuments.ESDRecordCustomerAccountEnquiryQuote> eSDRecordQuotes = null;
            // Quote group. It is filled only when recordType equals the document's
            // RECORD_TYPE_QUOTE constant, not a literal string as in the other branches.
            EcommerceStandardsDocuments.ESDRecordCustomerAccountEnquiryQuote eSDRecordQuote = null;
            List<EcommerceStandardsDocuments.ESDRecordCustomerAccountEnquiryQuoteLine> eSDRecordQuoteLines = null;
            EcommerceStandardsDocuments.ESDRecordCustomerAccountEnquiryQuoteLine eSDRecordQuoteLine = null;

            DateTime baseDate = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            //Fetch requested data
            try
            {
                // Asks whether the header mapping treats keyCustomerAccountID as a number. The
                // answer decides whether the account ID is spliced into the SQL bare or as a
                // quoted string literal. The same text is used in every branch's lines query.
                bool isCustomerAcountIDNumberField = isDataMappingFieldANumber(dataExport.exportFieldMap, "keyCustomerAccountID", true);
                long numCustomerAcountID = 0L;
                // The default covers a numeric field whose text parses as Int64: the key goes in
                // unquoted. For example, a numeric field and key "1042" put 1042 into the SQL.
                string sqlCustomerAccountID = keyCustomerAccountID;
                // Both tests must pass to keep the bare form. A non-numeric mapping falls through
                // to quoting, and so does numeric-mapped text that does not parse, such as
                // "C-1042" or a value beyond the Int64 range.
                if (!isCustomerAcountIDNumberField || !Int64.TryParse(keyCustomerAccountID, out numCustomerAcountID))
                {
                    // Wraps the key in single quotes after doubling any quote inside it. For
                    // example, O'Brien becomes 'O''Brien', which SQL Server reads back as the
                    // literal O'Brien.
                    sqlCustomerAccountID = "'" + keyCustomerAccountID.Replace("'", "''") + "'";
                }

                //Specific record type...?
                if (recordType == "INVOICE")
                {
                    //Invoice...

                    // Preapre the invoice record...
                    EcommerceStandardsDocuments.ESDocumentCustomerAccountEnquiry tmpReponse = getCustomerAccountEnquiryRecords(adaptor, dataExport, keyCustomerAccountID, recordType, 0L, 0L, 0, 0, "false", "", HttpUtility.UrlEncode(keyRecordID), ""); 
                    // The list call just above got the record ID URL-encoded: "INV 1/2" arrives as
                    // "INV+1%2f2". It also got fixed zero, "false" and empty values for the other
                    // arguments. Its response is returned as is when any of these hold: its status
                    // is not success, it holds no invoice, or the lines mapping has no SQL Server
                    // source. The type check also guarantees that the cast of adaptorDataSource to
                    // the SQL Server source class below succeeds.
                    if (tmpReponse.resultStatus != ConnectorLibrary.WebResultConstants.RESULT_SUCCESS || tmpReponse.invoiceRecords.Length < 1 || dataLinesExport.adaptorDataSource == null || dataLinesExport.adaptorDataSource.dataSourceTypeID != (int)ConnectorLibrary.AdaptorDataSource.DataSourceTypes.MSSQLSERVER)
                    {
                        // Early exit. The returned response is the list call's own document, with
                        // no lines, none of this method's configs and its own totalDataRecords.
                        return tmpReponse;
                    }

                    // Both lists are created only after the gate passed. The success block
                    // therefore finds eSDRecordInvoices non-null whenever this branch set
                    // recordsFound.
                    eSDRecordInvoices = new List<EcommerceStandardsDocuments.ESDRecordCustomerAccountEnquiryInvoice>();
                    eSDRecordInvoiceLines = new List<EcommerceStandardsDocuments.ESDRecordCustomerAccountEnquiryInvoiceLine>();
                    // Only the first invoice of the list result is used, even when the filter
                    // matched more than one. The lines query is tied to keyRecordID, not to this
                    // object's fields.
                    eSDRecordInvoice = tmpReponse.invoiceRecords[0];
                    eSDRecordInvoices.Add(eSDRecordInvoice);

                    //Prepaer the line data...
                    ConnectorLibrary.AdaptorDataSourceMSSQLServer dataSourceMSSQLServer = (ConnectorLibrary.AdaptorDataSourceMSSQLServer)dataLinesExport.adaptorDataSource;

                    // Build a connection...
                    SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
                    // The lines source's location becomes the server, and its name becomes the
                    // initial catalog. The header's database is whatever the list call used, so
                    // headers and lines may come from different servers.
                    builder.DataSource = dataSourceMSSQLServer.dataSourceLocation;
                    builder.InitialCatalog = dataSourceMSSQLServer.dataSourceName;
                    // Uses SQL Server authentication with the mapping's user and password. The
                    // builder quotes values that contain separators such as a semicolon, so they
                    // stay inside their own key.
                    builder.UserID = dataSourceMSSQLServer.dataSourceUserName;
                    builder.Password = dataSourceMSSQLServer.dataSourceUserPassword;

                    // Open a requested database...
                    SqlConnection connection = new SqlConnection(builder.ConnectionString);
                    // The connection opens before the SQL is built. An unreachable server or a
                    // rejected login throws here, outside the inner try, and the outer catch then
                    // reports a configuration error.
                    connection.Open();

                    //Build request
                    string whereClause = "";
                    // Adds a filter on the source column mapped to keyInvoiceID. The ID is always
                    // written as a quoted literal with doubled quotes, so ID 17 gives " AND
                    // <mapped column> = '17'" whatever the column's type.
                    whereClause += " AND " + dataLinesExport.getDataMappingSourceField("keyInvoiceID") + " = '" + keyRecordID.Replace("'", "''") + "'";
                    // Fills the lines template in a fixed order. {recordType} gets the raw type.
                    // {keyRecordID} gets the ID with quotes doubled but no surrounding quotes.
                    // {whereClause} gets the filter above, and {keyCustomerAccountID} gets the
                    // bare or quoted account ID. Replace substitutes every occurrence, so a
                    // template may use a token several times or not at all.
                    string requestSQL = dataLinesExport.builtDataQuery.Replace("{recordType}", recordType).Replace("{keyRecordID}", keyRecordID.Replace("'", "''")).Replace("{whereClause}", whereClause).Replace("{keyCustomerAccountID}", sqlCustomerAccountID);

                    //Check if JSON-FUNCTION-IN field exist...
                    ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 10, "SQL: " + requestSQL);
                    // The evaluation step runs only when the filled SQL contains this marker;
                    // otherwise the substituted template is executed as it stands. The check is
                    // made after token substitution, so the evaluator already sees the IDs filled
                    // in.
                    if (requestSQL.Trim().Contains("==JSON-FUNC-EVAL=="))
                    {
                        //Prepare the filter data...
                        JToken requestJSON = ConnectorLibrary.UtilsDataParserWebServiceJSON.getRequestParams();
                        // Each ID is offered twice. The escaped form doubles quotes so it can sit
                        // inside a SQL string literal; the Raw form keeps the exact text. For
                        // O'Brien, keyCustomerAccountID is O''Brien and keyCustomerAccountIDRaw is
                        // O'Brien.
                        requestJSON["keyCustomerAccountID"] = keyCustomerAccountID.Replace("'", "''");
                        requestJSON["keyCustomerAccountIDRaw"] = keyCustomerAccountID;
                        // The record type is passed unescaped; in this branch it is always the
                        // literal INVOICE.
                        requestJSON["recordType"] = recordType;
                        // The record ID gets the same two forms as the account ID. For example,
                        // INV'9 is stored as INV''9 under keyRecordID and as INV'9 under
                        // keyRecordIDRaw.
                        requestJSON["keyRecordID"] = keyRecordID.Replace("'", "''");
                        requestJSON["keyRecordIDRaw"] = keyRecordID;

                        //Evaluate the URL JSON function...
                        ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 10, "SQL to evaluate: " + requestSQL + "\nRequest Parameters:\n" + requestJSON.ToString());
                        // The trimmed SQL and the parameter object go to the evaluator, and its
                        // result replaces requestSQL entirely. An exception here is outside the
                        // inner try and ends on the configuration-error path.
                        requestSQL = ConnectorLibrary.UtilsDataParserWebServiceJSON.evaluateJSONExpression(requestSQL.Trim(), requestJSON);
                        ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 10, "Evaluated SQL: " + requestSQL);
                    }

                    // Only query execution and row mapping sit inside this try. A bad query or a
                    // bad value therefore sets a processing error instead of a configuration
                    // error, and the Close call after the catch still runs.
                    try
                    {
                        //Read data...
                        SqlCommand command = new SqlCommand(requestSQL, connection);
                        // Every returned row becomes one invoice line, in the order the reader
                        // yields them. Zero rows still count as success and give the header an
                        // empty lines array.
                        SqlDataReader reader = command.ExecuteReader();
                        while (reader.Read())
                        {

                            //Build the record...
                            eSDRecordInvoiceLine = new EcommerceStandardsDocuments.ESDRecordCustomerAccountEnquiryInvoiceLine();

                            // Every field follows the same rule. It is copied only when the lines
                            // mapping contains the field name and the row's value under that
                            // field's alias is not DBNull; otherwise the line keeps its default. A
                            // mapped field whose alias is not a column of the result makes the
                            // SqlDataReader indexer throw IndexOutOfRangeException. The inner
                            // catch turns that into a processing error for the whole request.
                            if (dataLinesExport.exportFieldMap.ContainsKey("keyInvoiceLineID") && reader[dataLinesExport.getDataMappingFieldAlias("keyInvoiceLineID")] != System.DBNull.Value)
                            {
                                // Text fields are read with ToString whatever their SQL type, so
                                // an int column holding 5 yields "5".
                                eSDRecordInvoiceLine.keyInvoiceLineID = reader[dataLinesExport.getDataMappingFieldAlias("keyInvoiceLineID")].ToString();
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("description") && reader[dataLinesExport.getDataMappingFieldAlias("description")] != System.DBNull.Value)
                            {
                                eSDRecordInvoiceLine.description = reader[dataLinesExport.getDataMappingFieldAlias("description")].ToString();
                            }

                            // Each line carries its own currency code taken from its row; nothing
                            // here copies the header's value onto lines that lack one.
                            if (dataLinesExport.exportFieldMap.ContainsKey("currencyCode") && reader[dataLinesExport.getDataMappingFieldAlias("currencyCode")] != System.DBNull.Value)
                            {
                                eSDRecordInvoiceLine.currencyCode = reader[dataLinesExport.getDataMappingFieldAlias("currencyCode")].ToString();
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("lineItemCode") && reader[dataLinesExport.getDataMappingFieldAlias("lineItemCode")] != System.DBNull.Value)
                            {
                                eSDRecordInvoiceLine.lineItemCode = reader[dataLinesExport.getDataMappingFieldAlias("lineItemCode")].ToString();
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("lineItemID") && reader[dataLinesExport.getDataMappingFieldAlias("lineItemID")] != System.DBNull.Value)
                            {
                                eSDRecordInvoiceLine.lineItemID = reader[dataLinesExport.getDataMappingFieldAlias("lineItemID")].ToString();
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("lineType") && reader[dataLinesExport.getDataMappingFieldAlias("lineType")] != System.DBNull.Value)
                            {
                                eSDRecordInvoiceLine.lineType = reader[dataLinesExport.getDataMappingFieldAlias("lineType")].ToString();
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("locationCode") && reader[dataLinesExport.getDataMappingFieldAlias("locationCode")] != System.DBNull.Value)
                            {
                                eSDRecordInvoiceLine.locationCode = reader[dataLinesExport.getDataMappingFieldAlias("locationCode")].ToString();
                            }

                            // Location is read both as a code and as a key ID; each is set
                            // independently under the same mapped-and-not-null rule.
                            if (dataLinesExport.exportFieldMap.ContainsKey("keyLocationID") && reader[dataLinesExport.getDataMappingFieldAlias("keyLocationID")] != System.DBNull.Value)
                            {
                                eSDRecordInvoiceLine.keyLocationID = reader[dataLinesExport.getDataMappingFieldAlias("keyLocationID")].ToString();
                            }


                            // Quantities and prices go through Convert.ToDecimal, which accepts
                            // numeric columns and numeric strings. A value such as "n/a" throws
                            // FormatException, and the inner catch then fails the whole request
                            // instead of skipping the row.
                            if (dataLinesExport.exportFieldMap.ContainsKey("quantityBackordered") && reader[dataLinesExport.getDataMappingFieldAlias("quantityBackordered")] != System.DBNull.Value)
                            {
                                eSDRecordInvoiceLine.quantityBackordered = Convert.ToDecimal(reader[dataLinesExport.getDataMappingFieldAlias("quantityBackordered")]);
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("quantityDelivered") && reader[dataLinesExport.getDataMappingFieldAlias("quantityDelivered")] != System.DBNull.Value)
                            {
                                eSDRecordInvoiceLine.quantityDelivered = Convert.ToDecimal(reader[dataLinesExport.getDataMappingFieldAlias("quantityDelivered")]);
                            }

                            // The ordered, delivered and backordered quantities are copied as
                            // stored; no relation between them is checked or derived.
                            if (dataLinesExport.exportFieldMap.ContainsKey("quantityOrdered") && reader[dataLinesExport.getDataMappingFieldAlias("quantityOrdered")] != System.DBNull.Value)
                            {
                                eSDRecordInvoiceLine.quantityOrdered = Convert.ToDecimal(reader[dataLinesExport.getDataMappingFieldAlias("quantityOrdered")]);
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("taxCode") && reader[dataLinesExport.getDataMappingFieldAlias("taxCode")] != System.DBNull.Value)
                            {
                                eSDRecordInvoiceLine.taxCode = reader[dataLinesExport.getDataMappingFieldAlias("taxCode")].ToString();
                            }

                            // Line totals are read as three separate columns. The code does not
                            // compute tax as IncTax minus ExTax, so a missing totalPriceTax stays
                            // at its default even when the other two are present.
                            if (dataLinesExport.exportFieldMap.ContainsKey("totalPriceExTax") && reader[dataLinesExport.getDataMappingFieldAlias("totalPriceExTax")] != System.DBNull.Value)
                            {
                                eSDRecordInvoiceLine.totalPriceExTax = Convert.ToDecimal(reader[dataLinesExport.getDataMappingFieldAlias("totalPriceExTax")]);
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("totalPriceIncTax") && reader[dataLinesExport.getDataMappingFieldAlias("totalPriceIncTax")] != System.DBNull.Value)
                            {
                                eSDRecordInvoiceLine.totalPriceIncTax = Convert.ToDecimal(reader[dataLinesExport.getDataMappingFieldAlias("totalPriceIncTax")]);
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("totalPriceTax") && reader[dataLinesExport.getDataMappingFieldAlias("totalPriceTax")] != System.DBNull.Value)
                            {
                                eSDRecordInvoiceLine.totalPriceTax = Convert.ToDecimal(reader[dataLinesExport.getDataMappingFieldAlias("totalPriceTax")]);
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("unit") && reader[dataLinesExport.getDataMappingFieldAlias("unit")] != System.DBNull.Value)
                            {
                                eSDRecordInvoiceLine.unit = reader[dataLinesExport.getDataMappingFieldAlias("unit")].ToString();
                            }


                            // Unit prices follow the same rule as the totals: each comes only from
                            // its own mapped column, never from another field.
                            if (dataLinesExport.exportFieldMap.ContainsKey("priceExTax") && reader[dataLinesExport.getDataMappingFieldAlias("priceExTax")] != System.DBNull.Value)
                            {
                                eSDRecordInvoiceLine.priceExTax = Convert.ToDecimal(reader[dataLinesExport.getDataMappingFieldAlias("priceExTax")]);
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("priceIncTax") && reader[dataLinesExport.getDataMappingFieldAlias("priceIncTax")] != System.DBNull.Value)
                            {
                                eSDRecordInvoiceLine.priceIncTax = Convert.ToDecimal(reader[dataLinesExport.getDataMappingFieldAlias("priceIncTax")]);
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("priceTax") && reader[dataLinesExport.getDataMappingFieldAlias("priceTax")] != System.DBNull.Value)
                            {
                                eSDRecordInvoiceLine.priceTax = Convert.ToDecimal(reader[dataLinesExport.getDataMappingFieldAlias("priceTax")]);
                            }

                            // Language is a plain per-line text field, copied only when mapped and
                            // non-null.
                            if (dataLinesExport.exportFieldMap.ContainsKey("language") && reader[dataLinesExport.getDataMappingFieldAlias("language")] != System.DBNull.Value)
                            {
                                eSDRecordInvoiceLine.language = reader[dataLinesExport.getDataMappingFieldAlias("language")].ToString();
                            }

                            // The reference code links this line to another line, and it is copied
                            // verbatim as text.
                            if (dataLinesExport.exportFieldMap.ContainsKey("referenceLineCode") && reader[dataLinesExport.getDataMappingFieldAlias("referenceLineCode")] != System.DBNull.Value)
                            {
                                eSDRecordInvoiceLine.referenceLineCode = reader[dataLinesExport.getDataMappingFieldAlias("referenceLineCode")].ToString();
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("referenceLineItemCode") && reader[dataLinesExport.getDataMappingFieldAlias("referenceLineItemCode")] != System.DBNull.Value)
                            {
                                eSDRecordInvoiceLine.referenceLineItemCode = reader[dataLinesExport.getDataMappingFieldAlias("referenceLineItemCode")].ToString();
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("referenceLineItemCode") && reader[dataLinesExport.getDataMappingFieldAlias("referenceLineItemCode")] != System.DBNull.Value)
                            {
                                eSDRecordInvoiceLine.referenceLineItemCode = reader[dataLinesExport.getDataMappingFieldAlias("referenceLineItemCode")].ToString();
                            }

                            // A new line object is created on each pass, so values from one row
                            // never carry over into the next.
                            eSDRecordInvoiceLines.Add(eSDRecordInvoiceLine);
                        }

                        //Add data fields...
                        eSDConfigs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));

                        //Link the details to the invoice record...
                        eSDRecordInvoice.lines = eSDRecordInvoiceLines.ToArray();
                        // This is set only after the reader loop finished without an exception. It
                        // is the only switch that makes the end of the method publish the header
                        // and report success.
                        recordsFound = true;
                        // Stores a message built from the executed lines SQL. When recordsFound is
                        // true, the success block later overwrites it with a message built from
                        // the header mapping's query.
                        eSDocument.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 1, requestSQL, DATA_SOURCE_INTERNAL_NAME);
                    }
                    catch (Exception e1)
                    {
                        // The logging call's return value is discarded here. eSDocument.message
                        // keeps its preset value while the status becomes a processing error and
                        // recordsFound stays false.
                        ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 4, e1.Message, DATA_SOURCE_INTERNAL_NAME);
                        // Because recordsFound is false, the success block is skipped. The caller
                        // gets this status and no records, even though the invoice header had
                        // already been fetched.
                        eSDocument.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }

                    // Close the connection...
                    connection.Close();
                }
                else if (recordType == "ORDER_SALE")
                {
                    //Order Sale...

                    // Preapre the order sale record...
                    EcommerceStandardsDocuments.ESDocumentCustomerAccountEnquiry tmpReponse = getCustomerAccountEnquiryRecords(adaptor, dataExport, keyCustomerAccountID, recordType, 0L, 0L, 0, 0, "false", "", HttpUtility.UrlEncode(keyRecordID), "");
                    // Same gate as for invoices, checked against orderSaleRecords. A failed list
                    // call, an empty result, or a lines source other than SQL Server returns that
                    // response untouched.
                    if (tmpReponse.resultStatus != ConnectorLibrary.WebResultConstants.RESULT_SUCCESS || tmpReponse.orderSaleRecords.Length < 1 || dataLinesExport.adaptorDataSource == null || dataLinesExport.adaptorDataSource.dataSourceTypeID != (int)ConnectorLibrary.AdaptorDataSource.DataSourceTypes.MSSQLSERVER)
                    {
                        return tmpReponse;
                    }

                    eSDRecordOrderSales = new List<EcommerceStandardsDocuments.ESDRecordCustomerAccountEnquiryOrderSale>();
                    eSDRecordOrderSaleLines = new List<EcommerceStandardsDocuments.ESDRecordCustomerAccountEnquiryOrderSaleLine>();
                    // Only the first sales order header is used, and its lines are attached to
                    // that same object.
                    eSDRecordOrderSale = tmpReponse.orderSaleRecords[0];
                    eSDRecordOrderSales.Add(eSDRecordOrderSale);

                    //Prepaer the line data...
                    ConnectorLibrary.AdaptorDataSourceMSSQLServer dataSourceMSSQLServer = (ConnectorLibrary.AdaptorDataSourceMSSQLServer)dataLinesExport.adaptorDataSource;

                    // Build a connection...
                    SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
                    // The lines connection comes from dataLinesExport's source, not from the
                    // header mapping, so the two may point at different databases.
                    builder.DataSource = dataSourceMSSQLServer.dataSourceLocation;
                    builder.InitialCatalog = dataSourceMSSQLServer.dataSourceName;
                    builder.UserID = dataSourceMSSQLServer.dataSourceUserName;
                    builder.Password = dataSourceMSSQLServer.dataSourceUserPassword;

                    // Open a requested database...
                    SqlConnection connection = new SqlConnection(builder.ConnectionString);
                    // A connection or login failure throws here, before the inner try, and is
                    // reported by the outer catch.
                    connection.Open();

                    //Build request
                    string whereClause = "";
                    // Filters the lines query on the column mapped to keyOrderSaleID. The ID is
                    // always quoted as a string literal with doubled quotes, e.g. SO'1 gives =
                    // 'SO''1'.
                    whereClause += " AND " + dataLinesExport.getDataMappingSourceField("keyOrderSaleID") + " = '" + keyRecordID.Replace("'", "''") + "'";
                    // The same four-token substitution as the invoice branch, applied to the lines
                    // mapping's template, with recordType equal to ORDER_SALE.
                    string requestSQL = dataLinesExport.builtDataQuery.Replace("{recordType}", recordType).Replace("{keyRecordID}", keyRecordID.Replace("'", "''")).Replace("{whereClause}", whereClause).Replace("{keyCustomerAccountID}", sqlCustomerAccountID);

                    //Check if JSON-FUNCTION-IN field exist...
                    ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 10, "SQL: " + requestSQL);
                    // The JSON evaluator is involved only if the marker survives substitution
                    // somewhere in the SQL text.
                    if (requestSQL.Trim().Contains("==JSON-FUNC-EVAL=="))
                    {
                        //Prepare the filter data...
                        JToken requestJSON = ConnectorLibrary.UtilsDataParserWebServiceJSON.getRequestParams();
                        // The account and record IDs are again given in escaped and raw forms,
                        // overwriting request parameters of the same names.
                        requestJSON["keyCustomerAccountID"] = keyCustomerAccountID.Replace("'", "''");
                        requestJSON["keyCustomerAccountIDRaw"] = keyCustomerAccountID;
                        requestJSON["recordType"] = recordType;
                        requestJSON["keyRecordID"] = keyRecordID.Replace("'", "''");
                        requestJSON["keyRecordIDRaw"] = keyRecordID;

                        //Evaluate the URL JSON function...
                        ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 10, "SQL to evaluate: " + requestSQL + "\nRequest Parameters:\n" + requestJSON.ToString());
                        // The evaluator's output fully replaces the SQL; its failure is handled by
                        // the outer catch as a configuration error.
                        requestSQL = ConnectorLibrary.UtilsDataParserWebServiceJSON.evaluateJSONExpression(requestSQL.Trim(), requestJSON);
                        ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 10, "Evaluated SQL: " + requestSQL);
                    }

                    try
                    {
                        //Read data...
                        SqlCommand command = new SqlCommand(requestSQL, connection);
                        // Each row becomes one sales order line. A query error thrown by
                        // ExecuteReader is caught by the inner catch.
                        SqlDataReader reader = command.ExecuteReader();
                        while (reader.Read())
                        {

                            //Build the record...
                            eSDRecordOrderSaleLine = new EcommerceStandardsDocuments.ESDRecordCustomerAccountEnquiryOrderSaleLine();

                            // The line key uses the order-sale specific field name
                            // keyOrderSaleLineID. The remaining fields mirror the invoice line set
                            // and the same mapped-and-not-DBNull rule.
                            if (dataLinesExport.exportFieldMap.ContainsKey("keyOrderSaleLineID") && reader[dataLinesExport.getDataMappingFieldAlias("keyOrderSaleLineID")] != System.DBNull.Value)
                            {
                                eSDRecordOrderSaleLine.keyOrderSaleLineID = reader[dataLinesExport.getDataMappingFieldAlias("keyOrderSaleLineID")].ToString();
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("description") && reader[dataLinesExport.getDataMappingFieldAlias("description")] != System.DBNull.Value)
                            {
                                eSDRecordOrderSaleLine.description = reader[dataLinesExport.getDataMappingFieldAlias("description")].ToString();
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("currencyCode") && reader[dataLinesExport.getDataMappingFieldAlias("currencyCode")] != System.DBNull.Value)
                            {
                                eSDRecordOrderSaleLine.currencyCode = reader[dataLinesExport.getDataMappingFieldAlias("currencyCode")].ToString();
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("lineItemCode") && reader[dataLinesExport.getDataMappingFieldAlias("lineItemCode")] != System.DBNull.Value)
                            {
                                eSDRecordOrderSaleLine.lineItemCode = reader[dataLinesExport.getDataMappingFieldAlias("lineItemCode")].ToString();
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("lineItemID") && reader[dataLinesExport.getDataMappingFieldAlias("lineItemID")] != System.DBNull.Value)
                            {
                                eSDRecordOrderSaleLine.lineItemID = reader[dataLinesExport.getDataMappingFieldAlias("lineItemID")].ToString();
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("lineType") && reader[dataLinesExport.getDataMappingFieldAlias("lineType")] != System.DBNull.Value)
                            {
                                eSDRecordOrderSaleLine.lineType = reader[dataLinesExport.getDataMappingFieldAlias("lineType")].ToString();
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("locationCode") && reader[dataLinesExport.getDataMappingFieldAlias("locationCode")] != System.DBNull.Value)
                            {
                                eSDRecordOrderSaleLine.locationCode = reader[dataLinesExport.getDataMappingFieldAlias("locationCode")].ToString();
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("keyLocationID") && reader[dataLinesExport.getDataMappingFieldAlias("keyLocationID")] != System.DBNull.Value)
                            {
                                eSDRecordOrderSaleLine.keyLocationID = reader[dataLinesExport.getDataMappingFieldAlias("keyLocationID")].ToString();
                            }


                            // Numeric fields are converted with Convert.ToDecimal. A non-numeric
                            // string in any mapped column fails the whole request, not just that
                            // row.
                            if (dataLinesExport.exportFieldMap.ContainsKey("quantityBackordered") && reader[dataLinesExport.getDataMappingFieldAlias("quantityBackordered")] != System.DBNull.Value)
                            {
                                eSDRecordOrderSaleLine.quantityBackordered = Convert.ToDecimal(reader[dataLinesExport.getDataMappingFieldAlias("quantityBackordered")]);
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("quantityDelivered") && reader[dataLinesExport.getDataMappingFieldAlias("quantityDelivered")] != System.DBNull.Value)
                            {
                                eSDRecordOrderSaleLine.quantityDelivered = Convert.ToDecimal(reader[dataLinesExport.getDataMappingFieldAlias("quantityDelivered")]);
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("quantityOrdered") && reader[dataLinesExport.getDataMappingFieldAlias("quantityOrdered")] != System.DBNull.Value)
                            {
                                eSDRecordOrderSaleLine.quantityOrdered = Convert.ToDecimal(reader[dataLinesExport.getDataMappingFieldAlias("quantityOrdered")]);
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("taxCode") && reader[dataLinesExport.getDataMappingFieldAlias("taxCode")] != System.DBNull.Value)
                            {
                                eSDRecordOrderSaleLine.taxCode = reader[dataLinesExport.getDataMappingFieldAlias("taxCode")].ToString();
                            }

                            // Totals and unit prices are each read only from their own mapped
                            // columns; no arithmetic fills gaps between ExTax, IncTax and Tax
                            // values.
                            if (dataLinesExport.exportFieldMap.ContainsKey("totalPriceExTax") && reader[dataLinesExport.getDataMappingFieldAlias("totalPriceExTax")] != System.DBNull.Value)
                            {
                                eSDRecordOrderSaleLine.totalPriceExTax = Convert.ToDecimal(reader[dataLinesExport.getDataMappingFieldAlias("totalPriceExTax")]);
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("totalPriceIncTax") && reader[dataLinesExport.getDataMappingFieldAlias("totalPriceIncTax")] != System.DBNull.Value)
                            {
                                eSDRecordOrderSaleLine.totalPriceIncTax = Convert.ToDecimal(reader[dataLinesExport.getDataMappingFieldAlias("totalPriceIncTax")]);
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("totalPriceTax") && reader[dataLinesExport.getDataMappingFieldAlias("totalPriceTax")] != System.DBNull.Value)
                            {
                                eSDRecordOrderSaleLine.totalPriceTax = Convert.ToDecimal(reader[dataLinesExport.getDataMappingFieldAlias("totalPriceTax")]);
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("unit") && reader[dataLinesExport.getDataMappingFieldAlias("unit")] != System.DBNull.Value)
                            {
                                eSDRecordOrderSaleLine.unit = reader[dataLinesExport.getDataMappingFieldAlias("unit")].ToString();
                            }


                            if (dataLinesExport.exportFieldMap.ContainsKey("priceExTax") && reader[dataLinesExport.getDataMappingFieldAlias("priceExTax")] != System.DBNull.Value)
                            {
                                eSDRecordOrderSaleLine.priceExTax = Convert.ToDecimal(reader[dataLinesExport.getDataMappingFieldAlias("priceExTax")]);
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("priceIncTax") && reader[dataLinesExport.getDataMappingFieldAlias("priceIncTax")] != System.DBNull.Value)
                            {
                                eSDRecordOrderSaleLine.priceIncTax = Convert.ToDecimal(reader[dataLinesExport.getDataMappingFieldAlias("priceIncTax")]);
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("priceTax") && reader[dataLinesExport.getDataMappingFieldAlias("priceTax")] != System.DBNull.Value)
                            {
                                eSDRecordOrderSaleLine.priceTax = Convert.ToDecimal(reader[dataLinesExport.getDataMappingFieldAlias("priceTax")]);
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("language") && reader[dataLinesExport.getDataMappingFieldAlias("language")] != System.DBNull.Value)
                            {
                                eSDRecordOrderSaleLine.language = reader[dataLinesExport.getDataMappingFieldAlias("language")].ToString();
                            }

                            // Reference codes are copied as text, exactly as returned by the
                            // query.
                            if (dataLinesExport.exportFieldMap.ContainsKey("referenceLineCode") && reader[dataLinesExport.getDataMappingFieldAlias("referenceLineCode")] != System.DBNull.Value)
                            {
                                eSDRecordOrderSaleLine.referenceLineCode = reader[dataLinesExport.getDataMappingFieldAlias("referenceLineCode")].ToString();
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("referenceLineItemCode") && reader[dataLinesExport.getDataMappingFieldAlias("referenceLineItemCode")] != System.DBNull.Value)
                            {
                                eSDRecordOrderSaleLine.referenceLineItemCode = reader[dataLinesExport.getDataMappingFieldAlias("referenceLineItemCode")].ToString();
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("referenceLineItemCode") && reader[dataLinesExport.getDataMappingFieldAlias("referenceLineItemCode")] != System.DBNull.Value)
                            {
                                eSDRecordOrderSaleLine.referenceLineItemCode = reader[dataLinesExport.getDataMappingFieldAlias("referenceLineItemCode")].ToString();
                            }

                            // The line joins the list only after all its mapped fields were read
                            // without error.
                            eSDRecordOrderSaleLines.Add(eSDRecordOrderSaleLine);
                        }

                        //Add data fields...
                        eSDConfigs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));

                        //Link the details to the order sale record...
                        eSDRecordOrderSale.lines = eSDRecordOrderSaleLines.ToArray();
                        // This marks success only after every row converted cleanly.
                        recordsFound = true;
                        // The message built from the executed SQL stays only until the success
                        // block replaces it.
                        eSDocument.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 1, requestSQL, DATA_SOURCE_INTERNAL_NAME);
                    }
                    catch (Exception e1)
                    {
                        // Logs the exception text. The document's message keeps its preset value,
                        // because the call's result is not stored.
                        ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 4, e1.Message, DATA_SOURCE_INTERNAL_NAME);
                        // With recordsFound still false, this processing-error status is what the
                        // caller receives, with no order records.
                        eSDocument.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }

                    // Close the connection...
                    connection.Close();
                }
                else if (recordType == "BACKORDER")
                {
                    //Back Order...

                    // Preapre the back order record...
                    EcommerceStandardsDocuments.ESDocumentCustomerAccountEnquiry tmpReponse = getCustomerAccountEnquiryRecords(adaptor, dataExport, keyCustomerAccountID, recordType, 0L, 0L, 0, 0, "false", "", HttpUtility.UrlEncode(keyRecordID), "");
                    // Same gate, checked against backOrderRecords. Any failure, no match or a
                    // non-SQL Server lines source ends the method with the list call's own
                    // response.
                    if (tmpReponse.resultStatus != ConnectorLibrary.WebResultConstants.RESULT_SUCCESS || tmpReponse.backOrderRecords.Length < 1 || dataLinesExport.adaptorDataSource == null || dataLinesExport.adaptorDataSource.dataSourceTypeID != (int)ConnectorLibrary.AdaptorDataSource.DataSourceTypes.MSSQLSERVER)
                    {
                        return tmpReponse;
                    }

                    eSDRecordBackOrders = new List<EcommerceStandardsDocuments.ESDRecordCustomerAccountEnquiryBackOrder>();
                    eSDRecordBackOrderLines = new List<EcommerceStandardsDocuments.ESDRecordCustomerAccountEnquiryBackOrderLine>();
                    // Only the first back order header is used.
                    eSDRecordBackOrder = tmpReponse.backOrderRecords[0];
                    eSDRecordBackOrders.Add(eSDRecordBackOrder);

                    //Prepaer the line data...
                    ConnectorLibrary.AdaptorDataSourceMSSQLServer dataSourceMSSQLServer = (ConnectorLibrary.AdaptorDataSourceMSSQLServer)dataLinesExport.adaptorDataSource;

                    // Build a connection...
                    SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
                    builder.DataSource = dataSourceMSSQLServer.dataSourceLocation;
                    builder.InitialCatalog = dataSourceMSSQLServer.dataSourceName;
                    builder.UserID = dataSourceMSSQLServer.dataSourceUserName;
                    builder.Password = dataSourceMSSQLServer.dataSourceUserPassword;

                    // Open a requested database...
                    SqlConnection connection = new SqlConnection(builder.ConnectionString);
                    // Opening the connection can throw before the inner try; such a failure ends
                    // on the configuration-error path.
                    connection.Open();

                    //Build request
                    string whereClause = "";
                    // Filters on the column mapped to keyBackOrderID, with the ID always written
                    // as a quoted literal.
                    whereClause += " AND " + dataLinesExport.getDataMappingSourceField("keyBackOrderID") + " = '" + keyRecordID.Replace("'", "''") + "'";
                    // The same template substitution as the other branches, with BACKORDER as the
                    // record type.
                    string requestSQL = dataLinesExport.builtDataQuery.Replace("{recordType}", recordType).Replace("{keyRecordID}", keyRecordID.Replace("'", "''")).Replace("{whereClause}", whereClause).Replace("{keyCustomerAccountID}", sqlCustomerAccountID);

                    //Check if JSON-FUNCTION-IN field exist...
                    ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 10, "SQL: " + requestSQL);
                    // Evaluation happens only when the marker is present after the tokens have
                    // been filled in.
                    if (requestSQL.Trim().Contains("==JSON-FUNC-EVAL=="))
                    {
                        //Prepare the filter data...
                        JToken requestJSON = ConnectorLibrary.UtilsDataParserWebServiceJSON.getRequestParams();
                        // Escaped and raw IDs are offered to the evaluator, e.g. BO'3 as BO''3 and
                        // BO'3.
                        requestJSON["keyCustomerAccountID"] = keyCustomerAccountID.Replace("'", "''");
                        requestJSON["keyCustomerAccountIDRaw"] = keyCustomerAccountID;
                        requestJSON["recordType"] = recordType;
                        requestJSON["keyRecordID"] = keyRecordID.Replace("'", "''");
                        requestJSON["keyRecordIDRaw"] = keyRecordID;

                        //Evaluate the URL JSON function...
                        ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 10, "SQL to evaluate: " + requestSQL + "\nRequest Parameters:\n" + requestJSON.ToString());
                        // The evaluated text replaces the SQL that will run; an evaluator
                        // exception reaches the outer catch.
                        requestSQL = ConnectorLibrary.UtilsDataParserWebServiceJSON.evaluateJSONExpression(requestSQL.Trim(), requestJSON);
                        ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 10, "Evaluated SQL: " + requestSQL);
                    }

                    try
                    {
                        //Read data...
                        SqlCommand command = new SqlCommand(requestSQL, connection);
                        // Each returned row is mapped to one back order line.
                        SqlDataReader reader = command.ExecuteReader();
                        while (reader.Read())
                        {

                            //Build the record...
                            eSDRecordBackOrderLine = new EcommerceStandardsDocuments.ESDRecordCustomerAccountEnquiryBackOrderLine();

                            // The key field is keyBackOrderLineID. It follows the same rule as
                            // every field here: copied only if mapped and not DBNull, with an
                            // unknown alias throwing inside the inner try.
                            if (dataLinesExport.exportFieldMap.ContainsKey("keyBackOrderLineID") && reader[dataLinesExport.getDataMappingFieldAlias("keyBackOrderLineID")] != System.DBNull.Value)
                            {
                                eSDRecordBackOrderLine.keyBackOrderLineID = reader[dataLinesExport.getDataMappingFieldAlias("keyBackOrderLineID")].ToString();
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("description") && reader[dataLinesExport.getDataMappingFieldAlias("description")] != System.DBNull.Value)
                            {
                                eSDRecordBackOrderLine.description = reader[dataLinesExport.getDataMappingFieldAlias("description")].ToString();
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("currencyCode") && reader[dataLinesExport.getDataMappingFieldAlias("currencyCode")] != System.DBNull.Value)
                            {
                                eSDRecordBackOrderLine.currencyCode = reader[dataLinesExport.getDataMappingFieldAlias("currencyCode")].ToString();
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("lineItemCode") && reader[dataLinesExport.getDataMappingFieldAlias("lineItemCode")] != System.DBNull.Value)
                            {
                                eSDRecordBackOrderLine.lineItemCode = reader[dataLinesExport.getDataMappingFieldAlias("lineItemCode")].ToString();
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("lineItemID") && reader[dataLinesExport.getDataMappingFieldAlias("lineItemID")] != System.DBNull.Value)
                            {
                                eSDRecordBackOrderLine.lineItemID = reader[dataLinesExport.getDataMappingFieldAlias("lineItemID")].ToString();
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("lineType") && reader[dataLinesExport.getDataMappingFieldAlias("lineType")] != System.DBNull.Value)
                            {
                                eSDRecordBackOrderLine.lineType = reader[dataLinesExport.getDataMappingFieldAlias("lineType")].ToString();
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("locationCode") && reader[dataLinesExport.getDataMappingFieldAlias("locationCode")] != System.DBNull.Value)
                            {
                                eSDRecordBackOrderLine.locationCode = reader[dataLinesExport.getDataMappingFieldAlias("locationCode")].ToString();
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("keyLocationID") && reader[dataLinesExport.getDataMappingFieldAlias("keyLocationID")] != System.DBNull.Value)
                            {
                                eSDRecordBackOrderLine.keyLocationID = reader[dataLinesExport.getDataMappingFieldAlias("keyLocationID")].ToString();
                            }


                            // Quantities go through Convert.ToDecimal; a text value that does not
                            // parse fails the request.
                            if (dataLinesExport.exportFieldMap.ContainsKey("quantityBackordered") && reader[dataLinesExport.getDataMappingFieldAlias("quantityBackordered")] != System.DBNull.Value)
                            {
                                eSDRecordBackOrderLine.quantityBackordered = Convert.ToDecimal(reader[dataLinesExport.getDataMappingFieldAlias("quantityBackordered")]);
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("quantityDelivered") && reader[dataLinesExport.getDataMappingFieldAlias("quantityDelivered")] != System.DBNull.Value)
                            {
                                eSDRecordBackOrderLine.quantityDelivered = Convert.ToDecimal(reader[dataLinesExport.getDataMappingFieldAlias("quantityDelivered")]);
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("quantityOrdered") && reader[dataLinesExport.getDataMappingFieldAlias("quantityOrdered")] != System.DBNull.Value)
                            {
                                eSDRecordBackOrderLine.quantityOrdered = Convert.ToDecimal(reader[dataLinesExport.getDataMappingFieldAlias("quantityOrdered")]);
                            }

                            // quantityAvailable is read only in this branch; no other line type
                            // here receives it.
                            if (dataLinesExport.exportFieldMap.ContainsKey("quantityAvailable") && reader[dataLinesExport.getDataMappingFieldAlias("quantityAvailable")] != System.DBNull.Value)
                            {
                                eSDRecordBackOrderLine.quantityAvailable = Convert.ToDecimal(reader[dataLinesExport.getDataMappingFieldAlias("quantityAvailable")]);
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("taxCode") && reader[dataLinesExport.getDataMappingFieldAlias("taxCode")] != System.DBNull.Value)
                            {
                                eSDRecordBackOrderLine.taxCode = reader[dataLinesExport.getDataMappingFieldAlias("taxCode")].ToString();
                            }

                            // Price totals are copied independently; none of them is derived from
                            // another.
                            if (dataLinesExport.exportFieldMap.ContainsKey("totalPriceExTax") && reader[dataLinesExport.getDataMappingFieldAlias("totalPriceExTax")] != System.DBNull.Value)
                            {
                                eSDRecordBackOrderLine.totalPriceExTax = Convert.ToDecimal(reader[dataLinesExport.getDataMappingFieldAlias("totalPriceExTax")]);
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("totalPriceIncTax") && reader[dataLinesExport.getDataMappingFieldAlias("totalPriceIncTax")] != System.DBNull.Value)
                            {
                                eSDRecordBackOrderLine.totalPriceIncTax = Convert.ToDecimal(reader[dataLinesExport.getDataMappingFieldAlias("totalPriceIncTax")]);
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("totalPriceTax") && reader[dataLinesExport.getDataMappingFieldAlias("totalPriceTax")] != System.DBNull.Value)
                            {
                                eSDRecordBackOrderLine.totalPriceTax = Convert.ToDecimal(reader[dataLinesExport.getDataMappingFieldAlias("totalPriceTax")]);
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("unit") && reader[dataLinesExport.getDataMappingFieldAlias("unit")] != System.DBNull.Value)
                            {
                                eSDRecordBackOrderLine.unit = reader[dataLinesExport.getDataMappingFieldAlias("unit")].ToString();
                            }


                            if (dataLinesExport.exportFieldMap.ContainsKey("priceExTax") && reader[dataLinesExport.getDataMappingFieldAlias("priceExTax")] != System.DBNull.Value)
                            {
                                eSDRecordBackOrderLine.priceExTax = Convert.ToDecimal(reader[dataLinesExport.getDataMappingFieldAlias("priceExTax")]);
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("priceIncTax") && reader[dataLinesExport.getDataMappingFieldAlias("priceIncTax")] != System.DBNull.Value)
                            {
                                eSDRecordBackOrderLine.priceIncTax = Convert.ToDecimal(reader[dataLinesExport.getDataMappingFieldAlias("priceIncTax")]);
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("priceTax") && reader[dataLinesExport.getDataMappingFieldAlias("priceTax")] != System.DBNull.Value)
                            {
                                eSDRecordBackOrderLine.priceTax = Convert.ToDecimal(reader[dataLinesExport.getDataMappingFieldAlias("priceTax")]);
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("language") && reader[dataLinesExport.getDataMappingFieldAlias("language")] != System.DBNull.Value)
                            {
                                eSDRecordBackOrderLine.language = reader[dataLinesExport.getDataMappingFieldAlias("language")].ToString();
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("referenceLineCode") && reader[dataLinesExport.getDataMappingFieldAlias("referenceLineCode")] != System.DBNull.Value)
                            {
                                eSDRecordBackOrderLine.referenceLineCode = reader[dataLinesExport.getDataMappingFieldAlias("referenceLineCode")].ToString();
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("referenceLineItemCode") && reader[dataLinesExport.getDataMappingFieldAlias("referenceLineItemCode")] != System.DBNull.Value)
                            {
                                eSDRecordBackOrderLine.referenceLineItemCode = reader[dataLinesExport.getDataMappingFieldAlias("referenceLineItemCode")].ToString();
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("referenceLineItemCode") && reader[dataLinesExport.getDataMappingFieldAlias("referenceLineItemCode")] != System.DBNull.Value)
                            {
                                eSDRecordBackOrderLine.referenceLineItemCode = reader[dataLinesExport.getDataMappingFieldAlias("referenceLineItemCode")].ToString();
                            }

                            // Each completed line is appended in reader order.
                            eSDRecordBackOrderLines.Add(eSDRecordBackOrderLine);
                        }

                        //Add data fields...
                        eSDConfigs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));

                        //Link the details to the back order record...
                        eSDRecordBackOrder.lines = eSDRecordBackOrderLines.ToArray();
                        // Success is flagged only after the loop completes.
                        recordsFound = true;
                        // The per-branch message holds the executed SQL; the success block
                        // overwrites it with the header query's message.
                        eSDocument.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 1, requestSQL, DATA_SOURCE_INTERNAL_NAME);
                    }
                    catch (Exception e1)
                    {
                        // The error text is logged, but the returned message stays the preset one.
                        ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 4, e1.Message, DATA_SOURCE_INTERNAL_NAME);
                        // The caller receives this processing-error status with no back order
                        // records.
                        eSDocument.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }

                    // Close the connection...
                    connection.Close();
                }
                else if (recordType == "CREDIT")
                {
                    //Credit...

                    // Preapre the credit record...
                    EcommerceStandardsDocuments.ESDocumentCustomerAccountEnquiry tmpReponse = getCustomerAccountEnquiryRecords(adaptor, dataExport, keyCustomerAccountID, recordType, 0L, 0L, 0, 0, "false", "", HttpUtility.UrlEncode(keyRecordID), "");
                    // Same gate, checked against creditRecords. The list call's response is
                    // returned unchanged if it failed, found no credit, or the lines source is not
                    // SQL Server.
                    if (tmpReponse.resultStatus != ConnectorLibrary.WebResultConstants.RESULT_SUCCESS || tmpReponse.creditRecords.Length < 1 || dataLinesExport.adaptorDataSource == null || dataLinesExport.adaptorDataSource.dataSourceTypeID != (int)ConnectorLibrary.AdaptorDataSource.DataSourceTypes.MSSQLSERVER)
                    {
                        return tmpReponse;
                    }

                    eSDRecordCredits = new List<EcommerceStandardsDocuments.ESDRecordCustomerAccountEnquiryCredit>();
                    eSDRecordCreditLines = new List<EcommerceStandardsDocuments.ESDRecordCustomerAccountEnquiryCreditLine>();
                    // Only the first credit header is used.
                    eSDRecordCredit = tmpReponse.creditRecords[0];
                    eSDRecordCredits.Add(eSDRecordCredit);

                    //Prepaer the line data...
                    ConnectorLibrary.AdaptorDataSourceMSSQLServer dataSourceMSSQLServer = (ConnectorLibrary.AdaptorDataSourceMSSQLServer)dataLinesExport.adaptorDataSource;

                    // Build a connection...
                    SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
                    builder.DataSource = dataSourceMSSQLServer.dataSourceLocation;
                    builder.InitialCatalog = dataSourceMSSQLServer.dataSourceName;
                    builder.UserID = dataSourceMSSQLServer.dataSourceUserName;
                    builder.Password = dataSourceMSSQLServer.dataSourceUserPassword;

                    // Open a requested database...
                    SqlConnection connection = new SqlConnection(builder.ConnectionString);
                    // Connection failures here are handled by the outer catch as configuration
                    // errors.
                    connection.Open();

                    //Build request
                    string whereClause = "";
                    // Filters on the column mapped to keyCreditID; the ID is always quoted as a
                    // string literal.
                    whereClause += " AND " + dataLinesExport.getDataMappingSourceField("keyCreditID") + " = '" + keyRecordID.Replace("'", "''") + "'";
                    // The same four-token substitution, with CREDIT as the record type.
                    string requestSQL = dataLinesExport.builtDataQuery.Replace("{recordType}", recordType).Replace("{keyRecordID}", keyRecordID.Replace("'", "''")).Replace("{whereClause}", whereClause).Replace("{keyCustomerAccountID}", sqlCustomerAccountID);

                    //Check if JSON-FUNCTION-IN field exist...
                    ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 10, "SQL: " + requestSQL);
                    // The marker check runs on the trimmed, substituted SQL.
                    if (requestSQL.Trim().Contains("==JSON-FUNC-EVAL=="))
                    {
                        //Prepare the filter data...
                        JToken requestJSON = ConnectorLibrary.UtilsDataParserWebServiceJSON.getRequestParams();
                        requestJSON["keyCustomerAccountID"] = keyCustomerAccountID.Replace("'", "''");
                        requestJSON["keyCustomerAccountIDRaw"] = keyCustomerAccountID;
                        requestJSON["recordType"] = recordType;
                        requestJSON["keyRecordID"] = keyRecordID.Replace("'", "''");
                        requestJSON["keyRecordIDRaw"] = keyRecordID;

                        //Evaluate the URL JSON function...
                        ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 10, "SQL to evaluate: " + requestSQL + "\nRequest Parameters:\n" + requestJSON.ToString());
                        // The evaluator's result becomes the SQL executed below.
                        requestSQL = ConnectorLibrary.UtilsDataParserWebServiceJSON.evaluateJSONExpression(requestSQL.Trim(), requestJSON);
                        ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 10, "Evaluated SQL: " + requestSQL);
                    }

                    try
                    {
                        //Read data...
                        SqlCommand command = new SqlCommand(requestSQL, connection);
                        // Every row becomes one credit line.
                        SqlDataReader reader = command.ExecuteReader();
                        while (reader.Read())
                        {

                            //Build the record...
                            eSDRecordCreditLine = new EcommerceStandardsDocuments.ESDRecordCustomerAccountEnquiryCreditLine();

                            // The key is keyCreditLineID. Credit lines have no location fields, so
                            // none are read here.
                            if (dataLinesExport.exportFieldMap.ContainsKey("keyCreditLineID") && reader[dataLinesExport.getDataMappingFieldAlias("keyCreditLineID")] != System.DBNull.Value)
                            {
                                eSDRecordCreditLine.keyCreditLineID = reader[dataLinesExport.getDataMappingFieldAlias("keyCreditLineID")].ToString();
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("description") && reader[dataLinesExport.getDataMappingFieldAlias("description")] != System.DBNull.Value)
                            {
                                eSDRecordCreditLine.description = reader[dataLinesExport.getDataMappingFieldAlias("description")].ToString();
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("currencyCode") && reader[dataLinesExport.getDataMappingFieldAlias("currencyCode")] != System.DBNull.Value)
                            {
                                eSDRecordCreditLine.currencyCode = reader[dataLinesExport.getDataMappingFieldAlias("currencyCode")].ToString();
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("lineItemCode") && reader[dataLinesExport.getDataMappingFieldAlias("lineItemCode")] != System.DBNull.Value)
                            {
                                eSDRecordCreditLine.lineItemCode = reader[dataLinesExport.getDataMappingFieldAlias("lineItemCode")].ToString();
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("lineItemID") && reader[dataLinesExport.getDataMappingFieldAlias("lineItemID")] != System.DBNull.Value)
                            {
                                eSDRecordCreditLine.lineItemID = reader[dataLinesExport.getDataMappingFieldAlias("lineItemID")].ToString();
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("lineType") && reader[dataLinesExport.getDataMappingFieldAlias("lineType")] != System.DBNull.Value)
                            {
                                eSDRecordCreditLine.lineType = reader[dataLinesExport.getDataMappingFieldAlias("lineType")].ToString();
                            }

                            // The tax code is read as text before the numeric fields.
                            if (dataLinesExport.exportFieldMap.ContainsKey("taxCode") && reader[dataLinesExport.getDataMappingFieldAlias("taxCode")] != System.DBNull.Value)
                            {
                                eSDRecordCreditLine.taxCode = reader[dataLinesExport.getDataMappingFieldAlias("taxCode")].ToString();
                            }


                            // Credit lines carry one quantity instead of ordered, delivered and
                            // backordered amounts. It is converted with Convert.ToDecimal, so a
                            // non-numeric value fails the request.
                            if (dataLinesExport.exportFieldMap.ContainsKey("quantity") && reader[dataLinesExport.getDataMappingFieldAlias("quantity")] != System.DBNull.Value)
                            {
                                eSDRecordCreditLine.quantity = Convert.ToDecimal(reader[dataLinesExport.getDataMappingFieldAlias("quantity")]);
                            }

                            // Line totals follow the same independent per-column reading as in the
                            // other branches.
                            if (dataLinesExport.exportFieldMap.ContainsKey("totalPriceExTax") && reader[dataLinesExport.getDataMappingFieldAlias("totalPriceExTax")] != System.DBNull.Value)
                            {
                                eSDRecordCreditLine.totalPriceExTax = Convert.ToDecimal(reader[dataLinesExport.getDataMappingFieldAlias("totalPriceExTax")]);
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("totalPriceIncTax") && reader[dataLinesExport.getDataMappingFieldAlias("totalPriceIncTax")] != System.DBNull.Value)
                            {
                                eSDRecordCreditLine.totalPriceIncTax = Convert.ToDecimal(reader[dataLinesExport.getDataMappingFieldAlias("totalPriceIncTax")]);
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("totalPriceTax") && reader[dataLinesExport.getDataMappingFieldAlias("totalPriceTax")] != System.DBNull.Value)
                            {
                                eSDRecordCreditLine.totalPriceTax = Convert.ToDecimal(reader[dataLinesExport.getDataMappingFieldAlias("totalPriceTax")]);
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("unit") && reader[dataLinesExport.getDataMappingFieldAlias("unit")] != System.DBNull.Value)
                            {
                                eSDRecordCreditLine.unit = reader[dataLinesExport.getDataMappingFieldAlias("unit")].ToString();
                            }


                            if (dataLinesExport.exportFieldMap.ContainsKey("priceExTax") && reader[dataLinesExport.getDataMappingFieldAlias("priceExTax")] != System.DBNull.Value)
                            {
                                eSDRecordCreditLine.priceExTax = Convert.ToDecimal(reader[dataLinesExport.getDataMappingFieldAlias("priceExTax")]);
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("priceIncTax") && reader[dataLinesExport.getDataMappingFieldAlias("priceIncTax")] != System.DBNull.Value)
                            {
                                eSDRecordCreditLine.priceIncTax = Convert.ToDecimal(reader[dataLinesExport.getDataMappingFieldAlias("priceIncTax")]);
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("priceTax") && reader[dataLinesExport.getDataMappingFieldAlias("priceTax")] != System.DBNull.Value)
                            {
                                eSDRecordCreditLine.priceTax = Convert.ToDecimal(reader[dataLinesExport.getDataMappingFieldAlias("priceTax")]);
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("language") && reader[dataLinesExport.getDataMappingFieldAlias("language")] != System.DBNull.Value)
                            {
                                eSDRecordCreditLine.language = reader[dataLinesExport.getDataMappingFieldAlias("language")].ToString();
                            }

                            // Credit lines link to another record through a reference key ID, a
                            // reference type and a reference number. All three are copied as text,
                            // each only when mapped and not null.
                            if (dataLinesExport.exportFieldMap.ContainsKey("referenceKeyID") && reader[dataLinesExport.getDataMappingFieldAlias("referenceKeyID")] != System.DBNull.Value)
                            {
                                eSDRecordCreditLine.referenceKeyID = reader[dataLinesExport.getDataMappingFieldAlias("referenceKeyID")].ToString();
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("referenceType") && reader[dataLinesExport.getDataMappingFieldAlias("referenceType")] != System.DBNull.Value)
                            {
                                eSDRecordCreditLine.referenceType = reader[dataLinesExport.getDataMappingFieldAlias("referenceType")].ToString();
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("referenceNumber") && reader[dataLinesExport.getDataMappingFieldAlias("referenceNumber")] != System.DBNull.Value)
                            {
                                eSDRecordCreditLine.referenceNumber = reader[dataLinesExport.getDataMappingFieldAlias("referenceNumber")].ToString();
                            }


                            // The completed credit line is appended in reader order.
                            eSDRecordCreditLines.Add(eSDRecordCreditLine);
                        }

                        //Add data fields...
                        eSDConfigs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));

                        //Link the details to the credit record...
                        eSDRecordCredit.lines = eSDRecordCreditLines.ToArray();
                        // Success is flagged only after every row was read.
                        recordsFound = true;
                        // This message is replaced by the success block's header-query message.
                        eSDocument.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 1, requestSQL, DATA_SOURCE_INTERNAL_NAME);
                    }
                    catch (Exception e1)
                    {
                        // The error is logged without replacing the document's preset message.
                        ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 4, e1.Message, DATA_SOURCE_INTERNAL_NAME);
                        // The caller receives this processing-error status with no credit records.
                        eSDocument.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }

                    // Close the connection...
                    connection.Close();
                }
                else if (recordType == "PAYMENT")
                {
                    //Payment...

                    // Preapre the payment record...
                    EcommerceStandardsDocuments.ESDocumentCustomerAccountEnquiry tmpReponse = getCustomerAccountEnquiryRecords(adaptor, dataExport, keyCustomerAccountID, recordType, 0L, 0L, 0, 0, "false", "", HttpUtility.UrlEncode(keyRecordID), "");
                    // Same gate, checked against paymentRecords. Any failure or empty result
                    // returns the list call's response untouched.
                    if (tmpReponse.resultStatus != ConnectorLibrary.WebResultConstants.RESULT_SUCCESS || tmpReponse.paymentRecords.Length < 1 || dataLinesExport.adaptorDataSource == null || dataLinesExport.adaptorDataSource.dataSourceTypeID != (int)ConnectorLibrary.AdaptorDataSource.DataSourceTypes.MSSQLSERVER)
                    {
                        return tmpReponse;
                    }

                    eSDRecordPayments = new List<EcommerceStandardsDocuments.ESDRecordCustomerAccountEnquiryPayment>();
                    eSDRecordPaymentLines = new List<EcommerceStandardsDocuments.ESDRecordCustomerAccountEnquiryPaymentLine>();
                    // Only the first payment header is used.
                    eSDRecordPayment = tmpReponse.paymentRecords[0];
                    eSDRecordPayments.Add(eSDRecordPayment);

                    //Prepaer the line data...
                    ConnectorLibrary.AdaptorDataSourceMSSQLServer dataSourceMSSQLServer = (ConnectorLibrary.AdaptorDataSourceMSSQLServer)dataLinesExport.adaptorDataSource;

                    // Build a connection...
                    SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
                    builder.DataSource = dataSourceMSSQLServer.dataSourceLocation;
                    builder.InitialCatalog = dataSourceMSSQLServer.dataSourceName;
                    builder.UserID = dataSourceMSSQLServer.dataSourceUserName;
                    builder.Password = dataSourceMSSQLServer.dataSourceUserPassword;

                    // Open a requested database...
                    SqlConnection connection = new SqlConnection(builder.ConnectionString);
                    // Connection failures here throw outside the inner try.
                    connection.Open();

                    //Build request
                    string whereClause = "";
                    // Filters on the column mapped to keyPaymentID, with the ID always written as
                    // a quoted literal.
                    whereClause += " AND " + dataLinesExport.getDataMappingSourceField("keyPaymentID") + " = '" + keyRecordID.Replace("'", "''") + "'";
                    // The same four-token substitution, with PAYMENT as the record type.
                    string requestSQL = dataLinesExport.builtDataQuery.Replace("{recordType}", recordType).Replace("{keyRecordID}", keyRecordID.Replace("'", "''")).Replace("{whereClause}", whereClause).Replace("{keyCustomerAccountID}", sqlCustomerAccountID);

                    //Check if JSON-FUNCTION-IN field exist...
                    ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 10, "SQL: " + requestSQL);
                    // The JSON evaluation runs only when the marker is present.
                    if (requestSQL.Trim().Contains("==JSON-FUNC-EVAL=="))
                    {
                        //Prepare the filter data...
                        JToken requestJSON = ConnectorLibrary.UtilsDataParserWebServiceJSON.getRequestParams();
                        requestJSON["keyCustomerAccountID"] = keyCustomerAccountID.Replace("'", "''");
                        requestJSON["keyCustomerAccountIDRaw"] = keyCustomerAccountID;
                        requestJSON["recordType"] = recordType;
                        requestJSON["keyRecordID"] = keyRecordID.Replace("'", "''");
                        requestJSON["keyRecordIDRaw"] = keyRecordID;

                        //Evaluate the URL JSON function...
                        ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 10, "SQL to evaluate: " + requestSQL + "\nRequest Parameters:\n" + requestJSON.ToString());
                        // The evaluated text replaces the SQL; evaluator failures reach the outer
                        // catch.
                        requestSQL = ConnectorLibrary.UtilsDataParserWebServiceJSON.evaluateJSONExpression(requestSQL.Trim(), requestJSON);
                        ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 10, "Evaluated SQL: " + requestSQL);
                    }

                    try
                    {
                        //Read data...
                        SqlCommand command = new SqlCommand(requestSQL, connection);
                        // Every row becomes one payment line.
                        SqlDataReader reader = command.ExecuteReader();
                        while (reader.Read())
                        {

                            //Build the record...
                            eSDRecordPaymentLine = new EcommerceStandardsDocuments.ESDRecordCustomerAccountEnquiryPaymentLine();



                            // The key is keyPaymentLineID. Payment lines have no tax, location,
                            // quantity or price fields, so the mapping reads only the fields
                            // below.
                            if (dataLinesExport.exportFieldMap.ContainsKey("keyPaymentLineID") && reader[dataLinesExport.getDataMappingFieldAlias("keyPaymentLineID")] != System.DBNull.Value)
                            {
                                eSDRecordPaymentLine.keyPaymentLineID = reader[dataLinesExport.getDataMappingFieldAlias("keyPaymentLineID")].ToString();
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("description") && reader[dataLinesExport.getDataMappingFieldAlias("description")] != System.DBNull.Value)
                            {
                                eSDRecordPaymentLine.description = reader[dataLinesExport.getDataMappingFieldAlias("description")].ToString();
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("currencyCode") && reader[dataLinesExport.getDataMappingFieldAlias("currencyCode")] != System.DBNull.Value)
                            {
                                eSDRecordPaymentLine.currencyCode = reader[dataLinesExport.getDataMappingFieldAlias("currencyCode")].ToString();
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("lineItemCode") && reader[dataLinesExport.getDataMappingFieldAlias("lineItemCode")] != System.DBNull.Value)
                            {
                                eSDRecordPaymentLine.lineItemCode = reader[dataLinesExport.getDataMappingFieldAlias("lineItemCode")].ToString();
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("lineItemID") && reader[dataLinesExport.getDataMappingFieldAlias("lineItemID")] != System.DBNull.Value)
                            {
                                eSDRecordPaymentLine.lineItemID = reader[dataLinesExport.getDataMappingFieldAlias("lineItemID")].ToString();
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("lineType") && reader[dataLinesExport.getDataMappingFieldAlias("lineType")] != System.DBNull.Value)
                            {
                                eSDRecordPaymentLine.lineType = reader[dataLinesExport.getDataMappingFieldAlias("lineType")].ToString();
                            }


                            if (dataLinesExport.exportFieldMap.ContainsKey("language") && reader[dataLinesExport.getDataMappingFieldAlias("language")] != System.DBNull.Value)
                            {
                                eSDRecordPaymentLine.language = reader[dataLinesExport.getDataMappingFieldAlias("language")].ToString();
                            }

                            // Reference key ID, type and number tie a payment line to another
                            // record, and each is copied as text.
                            if (dataLinesExport.exportFieldMap.ContainsKey("referenceKeyID") && reader[dataLinesExport.getDataMappingFieldAlias("referenceKeyID")] != System.DBNull.Value)
                            {
                                eSDRecordPaymentLine.referenceKeyID = reader[dataLinesExport.getDataMappingFieldAlias("referenceKeyID")].ToString();
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("referenceType") && reader[dataLinesExport.getDataMappingFieldAlias("referenceType")] != System.DBNull.Value)
                            {
                                eSDRecordPaymentLine.referenceType = reader[dataLinesExport.getDataMappingFieldAlias("referenceType")].ToString();
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("referenceNumber") && reader[dataLinesExport.getDataMappingFieldAlias("referenceNumber")] != System.DBNull.Value)
                            {
                                eSDRecordPaymentLine.referenceNumber = reader[dataLinesExport.getDataMappingFieldAlias("referenceNumber")].ToString();
                            }


                            // amount is the only numeric field on payment lines. Convert.ToDecimal
                            // throws on non-numeric text, which fails the request.
                            if (dataLinesExport.exportFieldMap.ContainsKey("amount") && reader[dataLinesExport.getDataMappingFieldAlias("amount")] != System.DBNull.Value)
                            {
                                eSDRecordPaymentLine.amount = Convert.ToDecimal(reader[dataLinesExport.getDataMappingFieldAlias("amount")]);
                            }


                            // The completed payment line is appended in reader order.
                            eSDRecordPaymentLines.Add(eSDRecordPaymentLine);
                        }

                        //Add data fields...
                        eSDConfigs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));

                        //Link the details to the payment record...
                        eSDRecordPayment.lines = eSDRecordPaymentLines.ToArray();
                        // Success is flagged only after all rows were read.
                        recordsFound = true;
                        // Replaced later by the success block's message.
                        eSDocument.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 1, requestSQL, DATA_SOURCE_INTERNAL_NAME);
                    }
                    catch (Exception e1)
                    {
                        // Logs the error; the returned message stays the preset one.
                        ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 4, e1.Message, DATA_SOURCE_INTERNAL_NAME);
                        // The caller receives this processing-error status with no payment
                        // records.
                        eSDocument.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }

                    // Close the connection...
                    connection.Close();
                }
                else if (recordType == EcommerceStandardsDocuments.ESDocumentCustomerAccountEnquiry.RECORD_TYPE_QUOTE)
                {
                    //Quote...

                    // Preapre the quote record...
                    EcommerceStandardsDocuments.ESDocumentCustomerAccountEnquiry tmpReponse = getCustomerAccountEnquiryRecords(adaptor, dataExport, keyCustomerAccountID, recordType, 0L, 0L, 0, 0, "false", "", HttpUtility.UrlEncode(keyRecordID), "");
                    // Same gate, checked against quoteRecords; this branch is entered through the
                    // RECORD_TYPE_QUOTE constant.
                    if (tmpReponse.resultStatus != ConnectorLibrary.WebResultConstants.RESULT_SUCCESS || tmpReponse.quoteRecords.Length < 1 || dataLinesExport.adaptorDataSource == null || dataLinesExport.adaptorDataSource.dataSourceTypeID != (int)ConnectorLibrary.AdaptorDataSource.DataSourceTypes.MSSQLSERVER)
                    {
                        return tmpReponse;
                    }

                    eSDRecordQuotes = new List<EcommerceStandardsDocuments.ESDRecordCustomerAccountEnquiryQuote>();
                    eSDRecordQuoteLines = new List<EcommerceStandardsDocuments.ESDRecordCustomerAccountEnquiryQuoteLine>();
                    // Only the first quote header is used.
                    eSDRecordQuote = tmpReponse.quoteRecords[0];
                    eSDRecordQuotes.Add(eSDRecordQuote);

                    //Build request
                    string whereClause = " AND " + dataLinesExport.getDataMappingSourceField("keyQuoteID") + " = ";
                    long numRecordID = 0L;
                    // Unlike the other branches, the quote filter first asks the lines mapping
                    // whether keyQuoteID is numeric. The ID is written bare only when it is
                    // numeric and keyRecordID also parses as Int64.
                    if (isDataMappingFieldANumber(dataLinesExport.exportFieldMap, "keyQuoteID", true) && Int64.TryParse(keyRecordID, out numRecordID))
                    {
                        // Bare number: for example, ID 77 gives " AND <mapped column> = 77".
                        whereClause += keyRecordID;
                    }
                    else
                    {
                        // Otherwise the ID is a quoted literal with doubled quotes; for example,
                        // Q'7 gives " = 'Q''7'".
                        whereClause += "'" + keyRecordID.Replace("'", "''") + "'";
                    }
                    // The same template substitution. Here {whereClause} holds the bare or quoted
                    // filter built above, while {keyRecordID} still gets the unquoted,
                    // quote-doubled text.
                    string requestSQL = dataLinesExport.builtDataQuery.Replace("{recordType}", recordType).Replace("{keyRecordID}", keyRecordID.Replace("'", "''")).Replace("{whereClause}", whereClause).Replace("{keyCustomerAccountID}", sqlCustomerAccountID);

                    //Check if JSON-FUNCTION-IN field exist...
                    ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 10, "SQL: " + requestSQL);
                    // The marker check runs before any database connection exists in this branch.
                    if (requestSQL.Trim().Contains("==JSON-FUNC-EVAL=="))
                    {
                        //Prepare the filter data...
                        JToken requestJSON = ConnectorLibrary.UtilsDataParserWebServiceJSON.getRequestParams();
                        // Escaped and raw forms of both IDs are set, overwriting request
                        // parameters of the same names.
                        requestJSON["keyCustomerAccountID"] = keyCustomerAccountID.Replace("'", "''");
                        requestJSON["keyCustomerAccountIDRaw"] = keyCustomerAccountID;
                        requestJSON["recordType"] = recordType;
                        requestJSON["keyRecordID"] = keyRecordID.Replace("'", "''");
                        requestJSON["keyRecordIDRaw"] = keyRecordID;

                        //Evaluate the URL JSON function...
                        ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 10, "SQL to evaluate: " + requestSQL + "\nRequest Parameters:\n" + requestJSON.ToString());
                        // Evaluator failures are caught by the outer catch as configuration
                        // errors.
                        requestSQL = ConnectorLibrary.UtilsDataParserWebServiceJSON.evaluateJSONExpression(requestSQL.Trim(), requestJSON);
                        ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 10, "Evaluated SQL: " + requestSQL);
                    }

                    // Prepaer the line data...
                    ConnectorLibrary.AdaptorDataSourceMSSQLServer dataSourceMSSQLServer = (ConnectorLibrary.AdaptorDataSourceMSSQLServer)dataLinesExport.adaptorDataSource;

                    // Build a connection
                    SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
                    // In this branch the SQL is built and evaluated first, and only then is the
                    // connection prepared.
                    builder.DataSource = dataSourceMSSQLServer.dataSourceLocation;
                    builder.InitialCatalog = dataSourceMSSQLServer.dataSourceName;
                    builder.UserID = dataSourceMSSQLServer.dataSourceUserName;
                    builder.Password = dataSourceMSSQLServer.dataSourceUserPassword;

                    // Open a requested database
                    SqlConnection connection = new SqlConnection(builder.ConnectionString);
                    // Opening the connection can still throw outside the inner try; such a failure
                    // goes to the outer catch.
                    connection.Open();

                    try
                    {
                        //Read data...
                        SqlCommand command = new SqlCommand(requestSQL, connection);
                        // Every row becomes one quote line.
                        SqlDataReader reader = command.ExecuteReader();
                        while (reader.Read())
                        {

                            //Build the record...
                            eSDRecordQuoteLine = new EcommerceStandardsDocuments.ESDRecordCustomerAccountEnquiryQuoteLine();

                            // The key is keyQuoteLineID, and each field follows the same
                            // mapped-and-not-DBNull rule.
                            if (dataLinesExport.exportFieldMap.ContainsKey("keyQuoteLineID") && reader[dataLinesExport.getDataMappingFieldAlias("keyQuoteLineID")] != System.DBNull.Value)
                            {
                                eSDRecordQuoteLine.keyQuoteLineID = reader[dataLinesExport.getDataMappingFieldAlias("keyQuoteLineID")].ToString();
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("description") && reader[dataLinesExport.getDataMappingFieldAlias("description")] != System.DBNull.Value)
                            {
                                eSDRecordQuoteLine.description = reader[dataLinesExport.getDataMappingFieldAlias("description")].ToString();
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("currencyCode") && reader[dataLinesExport.getDataMappingFieldAlias("currencyCode")] != System.DBNull.Value)
                            {
                                eSDRecordQuoteLine.currencyCode = reader[dataLinesExport.getDataMappingFieldAlias("currencyCode")].ToString();
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("lineItemCode") && reader[dataLinesExport.getDataMappingFieldAlias("lineItemCode")] != System.DBNull.Value)
                            {
                                eSDRecordQuoteLine.lineItemCode = reader[dataLinesExport.getDataMappingFieldAlias("lineItemCode")].ToString();
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("lineItemID") && reader[dataLinesExport.getDataMappingFieldAlias("lineItemID")] != System.DBNull.Value)
                            {
                                eSDRecordQuoteLine.lineItemID = reader[dataLinesExport.getDataMappingFieldAlias("lineItemID")].ToString();
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("lineType") && reader[dataLinesExport.getDataMappingFieldAlias("lineType")] != System.DBNull.Value)
                            {
                                eSDRecordQuoteLine.lineType = reader[dataLinesExport.getDataMappingFieldAlias("lineType")].ToString();
                            }

                            // UNSPSC is read only for quote lines, as text.
                            if (dataLinesExport.exportFieldMap.ContainsKey("UNSPSC") && reader[dataLinesExport.getDataMappingFieldAlias("UNSPSC")] != System.DBNull.Value)
                            {
                                eSDRecordQuoteLine.UNSPSC = reader[dataLinesExport.getDataMappingFieldAlias("UNSPSC")].ToString();
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("locationCode") && reader[dataLinesExport.getDataMappingFieldAlias("locationCode")] != System.DBNull.Value)
                            {
                                eSDRecordQuoteLine.locationCode = reader[dataLinesExport.getDataMappingFieldAlias("locationCode")].ToString();
                            }


                            if (dataLinesExport.exportFieldMap.ContainsKey("keyLocationID") && reader[dataLinesExport.getDataMappingFieldAlias("keyLocationID")] != System.DBNull.Value)
                            {
                                eSDRecordQuoteLine.keyLocationID = reader[dataLinesExport.getDataMappingFieldAlias("keyLocationID")].ToString();
                            }


                            // quantityQuoted is the single quantity on quote lines; it is
                            // converted with Convert.ToDecimal.
                            if (dataLinesExport.exportFieldMap.ContainsKey("quantityQuoted") && reader[dataLinesExport.getDataMappingFieldAlias("quantityQuoted")] != System.DBNull.Value)
                            {
                                eSDRecordQuoteLine.quantityQuoted = Convert.ToDecimal(reader[dataLinesExport.getDataMappingFieldAlias("quantityQuoted")]);
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("taxCode") && reader[dataLinesExport.getDataMappingFieldAlias("taxCode")] != System.DBNull.Value)
                            {
                                eSDRecordQuoteLine.taxCode = reader[dataLinesExport.getDataMappingFieldAlias("taxCode")].ToString();
                            }

                            // Totals and unit prices are read independently; none is derived from
                            // the others.
                            if (dataLinesExport.exportFieldMap.ContainsKey("totalPriceExTax") && reader[dataLinesExport.getDataMappingFieldAlias("totalPriceExTax")] != System.DBNull.Value)
                            {
                                eSDRecordQuoteLine.totalPriceExTax = Convert.ToDecimal(reader[dataLinesExport.getDataMappingFieldAlias("totalPriceExTax")]);
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("totalPriceIncTax") && reader[dataLinesExport.getDataMappingFieldAlias("totalPriceIncTax")] != System.DBNull.Value)
                            {
                                eSDRecordQuoteLine.totalPriceIncTax = Convert.ToDecimal(reader[dataLinesExport.getDataMappingFieldAlias("totalPriceIncTax")]);
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("totalPriceTax") && reader[dataLinesExport.getDataMappingFieldAlias("totalPriceTax")] != System.DBNull.Value)
                            {
                                eSDRecordQuoteLine.totalPriceTax = Convert.ToDecimal(reader[dataLinesExport.getDataMappingFieldAlias("totalPriceTax")]);
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("unit") && reader[dataLinesExport.getDataMappingFieldAlias("unit")] != System.DBNull.Value)
                            {
                                eSDRecordQuoteLine.unit = reader[dataLinesExport.getDataMappingFieldAlias("unit")].ToString();
                            }


                            if (dataLinesExport.exportFieldMap.ContainsKey("priceExTax") && reader[dataLinesExport.getDataMappingFieldAlias("priceExTax")] != System.DBNull.Value)
                            {
                                eSDRecordQuoteLine.priceExTax = Convert.ToDecimal(reader[dataLinesExport.getDataMappingFieldAlias("priceExTax")]);
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("priceIncTax") && reader[dataLinesExport.getDataMappingFieldAlias("priceIncTax")] != System.DBNull.Value)
                            {
                                eSDRecordQuoteLine.priceIncTax = Convert.ToDecimal(reader[dataLinesExport.getDataMappingFieldAlias("priceIncTax")]);
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("priceTax") && reader[dataLinesExport.getDataMappingFieldAlias("priceTax")] != System.DBNull.Value)
                            {
                                eSDRecordQuoteLine.priceTax = Convert.ToDecimal(reader[dataLinesExport.getDataMappingFieldAlias("priceTax")]);
                            }

                            // The tax rate percent is taken from its own column as a decimal; it
                            // is not computed from the price fields.
                            if (dataLinesExport.exportFieldMap.ContainsKey("taxCodeRatePercent") && reader[dataLinesExport.getDataMappingFieldAlias("taxCodeRatePercent")] != System.DBNull.Value)
                            {
                                eSDRecordQuoteLine.taxCodeRatePercent = Convert.ToDecimal(reader[dataLinesExport.getDataMappingFieldAlias("taxCodeRatePercent")]);
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("language") && reader[dataLinesExport.getDataMappingFieldAlias("language")] != System.DBNull.Value)
                            {
                                eSDRecordQuoteLine.language = reader[dataLinesExport.getDataMappingFieldAlias("language")].ToString();
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("referenceLineCode") && reader[dataLinesExport.getDataMappingFieldAlias("referenceLineCode")] != System.DBNull.Value)
                            {
                                eSDRecordQuoteLine.referenceLineCode = reader[dataLinesExport.getDataMappingFieldAlias("referenceLineCode")].ToString();
                            }

                            if (dataLinesExport.exportFieldMap.ContainsKey("referenceLineItemCode") && reader[dataLinesExport.getDataMappingFieldAlias("referenceLineItemCode")] != System.DBNull.Value)
                            {
                                eSDRecordQuoteLine.referenceLineItemCode = reader[dataLinesExport.getDataMappingFieldAlias("referenceLineItemCode")].ToString();
                            }

                            // The completed quote line is appended in reader order.
                            eSDRecordQuoteLines.Add(eSDRecordQuoteLine);
                        }

                        //Add data fields...
                        eSDConfigs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));

                        //Link the details to the quote record...
                        eSDRecordQuote.lines = eSDRecordQuoteLines.ToArray();
                        // Success is flagged only after the loop completes.
                        recordsFound = true;
                        // Replaced later by the success block's header-query message.
                        eSDocument.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 1, requestSQL, DATA_SOURCE_INTERNAL_NAME);
                    }
                    catch (Exception e1)
                    {
                        // This branch also logs the SQL that failed, so the error text shows the
                        // statement after substitution and evaluation.
                        ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 4, e1.Message + " Query: " + requestSQL, DATA_SOURCE_INTERNAL_NAME);
                        // The caller receives this processing-error status with no quote records.
                        eSDocument.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }

                    // Close the connection
                    connection.Close();

                }

            }
            catch (Exception ex)
            {
                //Error, return error...
                eSDocument.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 2, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                // Anything thrown outside an inner try ends here. That includes the list call, the
                // cast, opening the connection and the JSON evaluation. recordsFound is then
                // false, so this status and message are what the caller gets.
                eSDocument.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            //If the record was found, treat it as a success
            if (recordsFound)
            {
                //Prepare defaults...
                if (recordType == "INVOICE" && eSDRecordInvoices != null)
                {
                    // Wraps the single header in the document's invoice array, so totalDataRecords
                    // is 1. An invoice with 12 lines still reports 1.
                    eSDocument.invoiceRecords = eSDRecordInvoices.ToArray();
                    eSDocument.totalDataRecords = eSDocument.invoiceRecords.Length;
                }
                else if (recordType == "ORDER_SALE" && eSDRecordOrderSales != null)
                {
                    // The single sales order header becomes the document's only order record.
                    eSDocument.orderSaleRecords = eSDRecordOrderSales.ToArray();
                    eSDocument.totalDataRecords = eSDocument.orderSaleRecords.Length;
                }
                else if (recordType == "BACKORDER" && eSDRecordBackOrders != null)
                {
                    // The single back order header becomes the document's only back order record.
                    eSDocument.backOrderRecords = eSDRecordBackOrders.ToArray();
                    eSDocument.totalDataRecords = eSDocument.backOrderRecords.Length;
                }
                else if (recordType == "PAYMENT" && eSDRecordPayments != null)
                {
                    // The single payment header becomes the document's only payment record.
                    eSDocument.paymentRecords = eSDRecordPayments.ToArray();
                    eSDocument.totalDataRecords = eSDocument.paymentRecords.Length;
                }
                else if (recordType == "CREDIT" && eSDRecordCredits != null)
                {
                    // The single credit header becomes the document's only credit record.
                    eSDocument.creditRecords = eSDRecordCredits.ToArray();
                    eSDocument.totalDataRecords = eSDocument.creditRecords.Length;
                }
                else if (recordType == EcommerceStandardsDocuments.ESDocumentCustomerAccountEnquiry.RECORD_TYPE_QUOTE && eSDRecordQuotes != null)
                {
                    // The single quote header becomes the document's only quote record.
                    eSDocument.quoteRecords = eSDRecordQuotes.ToArray();
                    eSDocument.totalDataRecords = eSDocument.quoteRecords.Length;
                }

                // Configs are attached only on success. They carry the "dataFields" entry, which
                // was built from the header mapping's field map, not the lines mapping.
                eSDocument.configs = eSDConfigs;
                // Success is set last. Any earlier processing error would have left recordsFound
                // false and skipped this block.
                eSDocument.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_SUCCESS;
                // The final message is built from the header mapping's query text, not from the
                // executed lines SQL. It replaces the message set inside the branch.
                eSDocument.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
            }

            //Return results
            return eSDocument;
        }
    }
}
