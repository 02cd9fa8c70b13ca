/*
 * Builds a customer account enquiry document for a single invoice, sales order, back order,
 * credit, payment or quote, together with its lines, read from an ODBC data source. The header
 * record comes from getCustomerAccountEnquiryRecords, using the header mapping and keyRecordID. If
 * that lookup succeeds, finds at least one record and the lines mapping is bound to an ODBC
 * source, the lines query template is filled with the record and account keys and run. Each
 * returned row becomes one line object attached to the first header record. A lines read failure
 * gives RESULT_ERROR_DATA_SOURCE_PROCESSING, any other exception gives
 * RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION, and an unmatched recordType keeps
 * RESULT_ERROR_UNKNOWN.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Windows.Forms;
using System.Xml.Serialization;
using EcommerceStandardsDocuments;
using ConnectorLibrary;
using System.Data.SQLite;
using System.Security;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO.IsolatedStorage;
using System.Data.Odbc;

namespace AdaptorGeneric1
{
    public partial class AdaptorDataSourceTypeODBC
    {
        /// <summary>
        /// The result is one of two things. It is the header document from
        /// getCustomerAccountEnquiryRecords, unchanged, when the header lookup fails, finds
        /// nothing, or the lines mapping is not ODBC. Otherwise it is a new document holding
        /// exactly one header record with its lines. dataExport drives the header lookup and the
        /// configs column list. dataLinesExport supplies the lines query template, the field map
        /// used to read each row, and the data source to connect to. A null keyCustomerAccountID
        /// always ends in the outer catch, because it is quoted with Replace before any branch
        /// runs.
        /// </summary>
        public static ESDocumentCustomerAccountEnquiry getCustomerAccountEnquiryRecord(
            AdaptorGeneric1 adaptor,
            AdaptorDataMapping dataExport, AdaptorDataMapping dataLinesExport,
            string keyCustomerAccountID,
            string recordType,
            string keyRecordID)
        {
            // The document starts as RESULT_ERROR_UNKNOWN, with a message built from code 5 and an
            // empty detail string. It is returned in this state when recordType matches none of
            // the six branches: no branch runs, isSuccess stays false, and nothing overwrites the
            // status or message.
            var esDocument = new EcommerceStandardsDocuments.ESDocumentCustomerAccountEnquiry(
                                    WebResultConstants.RESULT_ERROR_UNKNOWN,
                                    Adaptor.setDataExportMessage(
                                        adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME,
                                        "Customer Account Enquiry",
                                        5, ""));

            // isSuccess is set only after a lines query has been read to the end and the lines
            // attached to the header. It gates the final block that copies the header into
            // esDocument and reports success. Any exception before that assignment leaves it
            // false, so the document keeps whatever error status a catch block set.
            var isSuccess = false;

            // documentConfigs receives a single "dataFields" entry in whichever branch succeeds,
            // and becomes esDocument.configs in the final block. Dictionary.Add throws on a
            // repeated key, but only one branch runs per call, so the key is inserted at most
            // once.
            var documentConfigs = new Dictionary<string, string>();
            var dataFieldsSizes = new Dictionary<string, int>();

            // Each record type has two pairs: a list and a current record for the header, and a
            // list and a current record for its lines. Only the pairs matching recordType are
            // assigned. That header list always ends with exactly one element, the first record
            // the header lookup returned.
            List<ESDRecordCustomerAccountEnquiryInvoice> dataSubRecords = null;
            ESDRecordCustomerAccountEnquiryInvoice dataSubRecord = null;
            List<ESDRecordCustomerAccountEnquiryInvoiceLine> dataSubLineRecords = null;
            ESDRecordCustomerAccountEnquiryInvoiceLine dataSubLineRecord = null;

            List<ESDRecordCustomerAccountEnquiryOrderSale> salesSubRecords = null;
            ESDRecordCustomerAccountEnquiryOrderSale salesSubRecord = null;
            List<ESDRecordCustomerAccountEnquiryOrderSaleLine> salesSubLineRecords = null;
            ESDRecordCustomerAccountEnquiryOrderSaleLine salesSubLineRecord = null;

            List<ESDRecordCustomerAccountEnquiryBackOrder> bKOrderSubRecords = null;
            ESDRecordCustomerAccountEnquiryBackOrder bKOrderSubRecord = null;
            List<ESDRecordCustomerAccountEnquiryBackOrderLine> bKOrderSubLineRecords = null;
            ESDRecordCustomerAccountEnquiryBackOrderLine bKOrderSubLineRecord = null;

            // Payment and credit line types carry different fields from the others. Payment lines
            // have an amount instead of quantities and prices. Credit lines have one quantity plus
            // reference key, type and number fields.
            List<ESDRecordCustomerAccountEnquiryPayment> paymentSubRecords = null;
            ESDRecordCustomerAccountEnquiryPayment paymentSubRecord = null;
            List<ESDRecordCustomerAccountEnquiryPaymentLine> paymentSubLineRecords = null;
            ESDRecordCustomerAccountEnquiryPaymentLine paymentSubLineRecord = null;

            List<ESDRecordCustomerAccountEnquiryCredit> creditSubRecords = null;
            ESDRecordCustomerAccountEnquiryCredit creditSubRecord = null;
            List<ESDRecordCustomerAccountEnquiryCreditLine> creditSubLineRecords = null;
            ESDRecordCustomerAccountEnquiryCreditLine creditSubLineRecord = null;

            List<ESDRecordCustomerAccountEnquiryQuote> quoteSubRecords = null;
            ESDRecordCustomerAccountEnquiryQuote quoteSubRecord = null;
            List<ESDRecordCustomerAccountEnquiryQuoteLine> quoteSubLineRecords = null;
            ESDRecordCustomerAccountEnquiryQuoteLine quoteSubLineRecord = null;


            DateTime date1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            // The outer try covers key preparation, the header lookup, the cast to the ODBC
            // source, opening the connection, and each inner lines read. Anything thrown outside
            // an inner try is reported as an incorrect configuration.
            try
            {
                // This decides whether the account key may be written into SQL without quotes. The
                // header mapping must mark keyCustomerAccountID as a number, via the call with
                // true as its last argument, and the text must parse as a long. Then "1042" stays
                // 1042 in the query.
                var useDirectKeyCustomerAccountID = isDataMappingFieldANumber(dataExport.exportFieldMap, "keyCustomerAccountID", true);

                long keyCustomerAccountIDValue = 0;

                string keyCustomerAccountIDV = keyCustomerAccountID;
                // The fallback wraps the key in single quotes and doubles any quote inside it, so
                // O'Neil becomes 'O''Neil'. A numeric mapping with a non-numeric key such as
                // "C-17" also falls through and becomes 'C-17'. A null key makes TryParse return
                // false, and the Replace on the next line then throws into the outer catch.
                if (useDirectKeyCustomerAccountID == false || !long.TryParse(keyCustomerAccountID, out keyCustomerAccountIDValue))
                {
                    keyCustomerAccountIDV = "'" + keyCustomerAccountID.Replace("'", "''") + "'";
                }

                // recordType selects one of six branches, all with the same shape. Each fetches
                // the header, builds a WHERE fragment, fills the lines template, opens a
                // connection, reads rows into line objects, and attaches them to the header. This
                // branch handles invoices.
                if (recordType == EcommerceStandardsDocuments.ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE) //invoice lines
                {
                    // The header lookup reuses the paged list method. It passes zero for the
                    // numeric arguments, "false" and empty strings for the rest, and the
                    // URL-encoded record key, so "INV 7" is passed as "INV+7". Its result supplies
                    // the header record. It is also the document returned unchanged when the lines
                    // step cannot run.
                    var requestDataRecord = getCustomerAccountEnquiryRecords(adaptor,
                                                                             dataExport, keyCustomerAccountID, recordType,
                                                                             0,
                                                                             0, 0, 0,
                                                                             "false", "", HttpUtility.UrlEncode(keyRecordID), "");

                    // Lines are fetched only when four conditions all hold: the header lookup
                    // returned RESULT_SUCCESS, it holds at least one invoice, the lines mapping
                    // has a data source, and that source's type ID equals the ODBC enum value. If
                    // the data source is null, the && chain stops before reading dataSourceTypeID.
                    if (requestDataRecord.resultStatus == WebResultConstants.RESULT_SUCCESS && requestDataRecord.invoiceRecords.Length >= 1 && dataLinesExport.adaptorDataSource != null && dataLinesExport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.ODBC)
                    {
                        // These lists are created only on the path that will run the lines query.
                        // The final block tests them for null, so a branch that returned early or
                        // threw before this point adds no records.
                        dataSubRecords = new List<ESDRecordCustomerAccountEnquiryInvoice>();
                        dataSubLineRecords = new List<ESDRecordCustomerAccountEnquiryInvoiceLine>();

                        // Only the first invoice from the lookup is kept. If the lookup matched
                        // several, the others are not copied, and the lines query below is still
                        // keyed on keyRecordID rather than on fields of this record.
                        dataSubRecord = requestDataRecord.invoiceRecords[0];
                        dataSubRecords.Add(dataSubRecord);

                        // The WHERE fragment uses the lines mapping's source field for
                        // keyInvoiceID, the expression the database understands. Rows are later
                        // read by field alias. With a source field of inv.ID and key 42, the
                        // fragment becomes " AND inv.ID = 42".
                        var whereClause = " AND " + dataLinesExport.getDataMappingSourceField("keyInvoiceID") + " = ";

                        long keyInvoiceIDValue = 0;
                        // The quoting rule matches the one for the account key, but it is judged
                        // on the lines mapping's keyInvoiceID entry. A numeric mapping plus a key
                        // that parses as a long gives the bare number. Anything else gives a
                        // quoted literal.
                        if (isDataMappingFieldANumber(dataLinesExport.exportFieldMap, "keyInvoiceID", true) &&
                           long.TryParse(keyRecordID, out keyInvoiceIDValue))
                        {
                            // The key is appended as typed, not as the parsed value. So "0042"
                            // stays 0042 in the SQL, while keyInvoiceIDValue would hold 42.
                            whereClause = whereClause + keyRecordID;
                        }
                        else
                        {
                            // Quotes inside the key are doubled before it is wrapped, so A'1
                            // becomes 'A''1'. A text mapping with key 42 also takes this path and
                            // gives '42'.
                            whereClause = whereClause + "'" + keyRecordID.Replace("'", "''") + "'";
                        }

                        // The lines query template is filled by plain text substitution, and each
                        // Replace changes every occurrence. {keyRecordID} gets the key with quotes
                        // doubled but no surrounding quotes, so a template using it must supply
                        // them. {whereClause} gets the fragment built above.
                        // {keyCustomerAccountID} gets the value prepared before the branch, either
                        // bare or quoted.
                        var connectionQuery = dataLinesExport.builtDataQuery
                                                       .Replace("{recordType}", recordType).Replace("{keyRecordID}", keyRecordID.Replace("'", "''"))
                                                       .Replace("{whereClause}", whereClause)
                                                       .Replace("{keyCustomerAccountID}", keyCustomerAccountIDV);


                        // The cast depends on the type ID check above. If the source object were
                        // not an AdaptorDataSourceODBC, the cast would throw and the outer catch
                        // would report an incorrect configuration.
                        var dataSource = (AdaptorDataSourceODBC)dataLinesExport.adaptorDataSource;
                        // A new connection is built for this call from the data source name, user
                        // name and password, through getODBCConnectionString.
                        var con = new OdbcConnection(getODBCConnectionString(dataSource.dataSourceName,
                                                                             dataSource.dataSourceUserName,
                                                                             dataSource.dataSourceUserPassword));
                        var cmd = new OdbcCommand(connectionQuery, con);

                        // The connection is opened outside the inner try. A failure to connect
                        // therefore reaches the outer catch and is reported as
                        // RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION, not as a data source
                        // processing error.
                        con.Open();

                        try
                        {
                            // From here on, a failing query, a mapped alias missing from the
                            // result set, or a value Convert.ToDecimal cannot read is caught
                            // below. Lines gathered so far are never attached, because the lines
                            // assignment and isSuccess both come after the loop.
                            OdbcDataReader dr = cmd.ExecuteReader();

                            // Each row produces exactly one invoice line. When the query returns
                            // zero rows the loop body never runs, and the invoice still succeeds
                            // with an empty lines array.
                            while (dr.Read())
                            {
                                dataSubLineRecord = new ESDRecordCustomerAccountEnquiryInvoiceLine();

                                // Every field uses the same guard. The mapping must list the
                                // field, and the column, looked up by its alias, must not be
                                // DBNull. ContainsKey is tested first, so unmapped fields never
                                // touch the reader and keep their default value. A mapped field
                                // whose alias is missing from the result set makes the reader's
                                // indexer throw.
                                if (dataLinesExport.exportFieldMap.ContainsKey("keyInvoiceLineID") && dr[dataLinesExport.getDataMappingFieldAlias("keyInvoiceLineID")] != DBNull.Value)
                                {
                                    // Text fields are copied with ToString, so a numeric key
                                    // column holding 1001 arrives as "1001".
                                    dataSubLineRecord.keyInvoiceLineID = dr[dataLinesExport.getDataMappingFieldAlias("keyInvoiceLineID")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("description") && dr[dataLinesExport.getDataMappingFieldAlias("description")] != DBNull.Value)
                                {
                                    dataSubLineRecord.description = dr[dataLinesExport.getDataMappingFieldAlias("description")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("currencyCode") && dr[dataLinesExport.getDataMappingFieldAlias("currencyCode")] != DBNull.Value)
                                {
                                    dataSubLineRecord.currencyCode = dr[dataLinesExport.getDataMappingFieldAlias("currencyCode")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("lineItemCode") && dr[dataLinesExport.getDataMappingFieldAlias("lineItemCode")] != DBNull.Value)
                                {
                                    dataSubLineRecord.lineItemCode = dr[dataLinesExport.getDataMappingFieldAlias("lineItemCode")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("lineItemID") && dr[dataLinesExport.getDataMappingFieldAlias("lineItemID")] != DBNull.Value)
                                {
                                    dataSubLineRecord.lineItemID = dr[dataLinesExport.getDataMappingFieldAlias("lineItemID")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("lineType") && dr[dataLinesExport.getDataMappingFieldAlias("lineType")] != DBNull.Value)
                                {
                                    dataSubLineRecord.lineType = dr[dataLinesExport.getDataMappingFieldAlias("lineType")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("locationCode") && dr[dataLinesExport.getDataMappingFieldAlias("locationCode")] != DBNull.Value)
                                {
                                    dataSubLineRecord.locationCode = dr[dataLinesExport.getDataMappingFieldAlias("locationCode")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("keyLocationID") && dr[dataLinesExport.getDataMappingFieldAlias("keyLocationID")] != DBNull.Value)
                                {
                                    dataSubLineRecord.keyLocationID = dr[dataLinesExport.getDataMappingFieldAlias("keyLocationID")].ToString();
                                }
                                // Quantities and prices go through Convert.ToDecimal, which reads
                                // numeric column types and numeric strings. A value such as "n/a"
                                // throws FormatException, which fails the whole lines read, not
                                // just this field.
                                if (dataLinesExport.exportFieldMap.ContainsKey("quantityBackordered") && dr[dataLinesExport.getDataMappingFieldAlias("quantityBackordered")] != DBNull.Value)
                                {
                                    dataSubLineRecord.quantityBackordered = Convert.ToDecimal(dr[dataLinesExport.getDataMappingFieldAlias("quantityBackordered")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("quantityDelivered") && dr[dataLinesExport.getDataMappingFieldAlias("quantityDelivered")] != DBNull.Value)
                                {
                                    dataSubLineRecord.quantityDelivered = Convert.ToDecimal(dr[dataLinesExport.getDataMappingFieldAlias("quantityDelivered")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("quantityOrdered") && dr[dataLinesExport.getDataMappingFieldAlias("quantityOrdered")] != DBNull.Value)
                                {
                                    dataSubLineRecord.quantityOrdered = Convert.ToDecimal(dr[dataLinesExport.getDataMappingFieldAlias("quantityOrdered")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("taxCode") && dr[dataLinesExport.getDataMappingFieldAlias("taxCode")] != DBNull.Value)
                                {
                                    dataSubLineRecord.taxCode = dr[dataLinesExport.getDataMappingFieldAlias("taxCode")].ToString();
                                }
                                // The three totals and the three unit prices are copied
                                // independently. Nothing here derives one from another: if only
                                // totalPriceExTax and totalPriceTax are mapped, totalPriceIncTax
                                // keeps its default.
                                if (dataLinesExport.exportFieldMap.ContainsKey("totalPriceExTax") && dr[dataLinesExport.getDataMappingFieldAlias("totalPriceExTax")] != DBNull.Value)
                                {
                                    dataSubLineRecord.totalPriceExTax = Convert.ToDecimal(dr[dataLinesExport.getDataMappingFieldAlias("totalPriceExTax")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("totalPriceIncTax") && dr[dataLinesExport.getDataMappingFieldAlias("totalPriceIncTax")] != DBNull.Value)
                                {
                                    dataSubLineRecord.totalPriceIncTax = Convert.ToDecimal(dr[dataLinesExport.getDataMappingFieldAlias("totalPriceIncTax")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("totalPriceTax") && dr[dataLinesExport.getDataMappingFieldAlias("totalPriceTax")] != DBNull.Value)
                                {
                                    dataSubLineRecord.totalPriceTax = Convert.ToDecimal(dr[dataLinesExport.getDataMappingFieldAlias("totalPriceTax")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("unit") && dr[dataLinesExport.getDataMappingFieldAlias("unit")] != DBNull.Value)
                                {
                                    dataSubLineRecord.unit = dr[dataLinesExport.getDataMappingFieldAlias("unit")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("priceExTax") && dr[dataLinesExport.getDataMappingFieldAlias("priceExTax")] != DBNull.Value)
                                {
                                    dataSubLineRecord.priceExTax = Convert.ToDecimal(dr[dataLinesExport.getDataMappingFieldAlias("priceExTax")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("priceIncTax") && dr[dataLinesExport.getDataMappingFieldAlias("priceIncTax")] != DBNull.Value)
                                {
                                    dataSubLineRecord.priceIncTax = Convert.ToDecimal(dr[dataLinesExport.getDataMappingFieldAlias("priceIncTax")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("priceTax") && dr[dataLinesExport.getDataMappingFieldAlias("priceTax")] != DBNull.Value)
                                {
                                    dataSubLineRecord.priceTax = Convert.ToDecimal(dr[dataLinesExport.getDataMappingFieldAlias("priceTax")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("language") && dr[dataLinesExport.getDataMappingFieldAlias("language")] != DBNull.Value)
                                {
                                    dataSubLineRecord.language = dr[dataLinesExport.getDataMappingFieldAlias("language")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("referenceLineCode") && dr[dataLinesExport.getDataMappingFieldAlias("referenceLineCode")] != DBNull.Value)
                                {
                                    dataSubLineRecord.referenceLineCode = dr[dataLinesExport.getDataMappingFieldAlias("referenceLineCode")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("referenceLineItemCode") && dr[dataLinesExport.getDataMappingFieldAlias("referenceLineItemCode")] != DBNull.Value)
                                {
                                    dataSubLineRecord.referenceLineItemCode = dr[dataLinesExport.getDataMappingFieldAlias("referenceLineItemCode")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("referenceLineItemCode") && dr[dataLinesExport.getDataMappingFieldAlias("referenceLineItemCode")] != DBNull.Value)
                                {
                                    dataSubLineRecord.referenceLineItemCode = dr[dataLinesExport.getDataMappingFieldAlias("referenceLineItemCode")].ToString();
                                }

                                // The line is added only after all its fields are set, so a row
                                // that throws partway through is never added.
                                dataSubLineRecords.Add(dataSubLineRecord);
                            }

                            // The configs column list is generated from the header mapping
                            // dataExport, not from dataLinesExport, and stored under "dataFields".
                            documentConfigs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
                            // ToArray turns the collected lines into the array stored on the
                            // header record. It runs once, after the reader is exhausted.
                            dataSubRecord.lines = dataSubLineRecords.ToArray();
                            // Success is flagged only after the lines are attached, so the final
                            // block never sees a header without its lines array on this path.
                            isSuccess = true;

                            // This message uses code 1 and the executed lines query text. The
                            // final success block replaces it.
                            esDocument.message = Adaptor.setDataExportMessage(
                                                            adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME,
                                                            "Customer Account Enquiry",
                                                            1, connectionQuery, DATA_SOURCE_INTERNAL_NAME);
                        }
                        catch (Exception ex)
                        {
                            // The catch builds a message from code 4, the exception text and the
                            // query that failed.
                            Adaptor.setDataExportMessage(
                                        adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME,
                                        "Customer Account Enquiry",
                                        4, ex.Message + " Query: " + connectionQuery, DATA_SOURCE_INTERNAL_NAME);
                            // After this status is set, isSuccess stays false. The method returns
                            // esDocument with this status, its starting message, and no records.
                            esDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        }

                        // This runs after the inner try whether it succeeded or not, because that
                        // try catches every exception type.
                        con.Close();
                    }
                    else
                    {
                        // The header lookup's document is returned as is. The caller sees its own
                        // status, message and records, including a failure status from the lookup,
                        // or an empty invoice set reported as success.
                        return requestDataRecord;

                    }
                }
                else if (recordType == EcommerceStandardsDocuments.ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_ORDER_SALE) //order lines
                {
                    // Sales orders are matched against RECORD_LINE_TYPE_ORDER_SALE. The final
                    // block tests the same constant, so the two checks must change together. The
                    // header lookup arguments are the same as in the invoice branch.
                    var requestDataRecord = getCustomerAccountEnquiryRecords(adaptor,
                                                                              dataExport, keyCustomerAccountID, recordType,
                                                                             0,
                                                                             0, 0, 0,
                                                                             "false", "", HttpUtility.UrlEncode(keyRecordID), "");
                    // The gate reads orderSaleRecords. On a successful lookup that found no sales
                    // orders, Length is 0, the test fails, and the lookup's document is returned
                    // without lines.
                    if (requestDataRecord.resultStatus == WebResultConstants.RESULT_SUCCESS && requestDataRecord.orderSaleRecords.Length >= 1 && dataLinesExport.adaptorDataSource != null && dataLinesExport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.ODBC)
                    {
                        salesSubRecords = new List<ESDRecordCustomerAccountEnquiryOrderSale>();
                        salesSubLineRecords = new List<ESDRecordCustomerAccountEnquiryOrderSaleLine>();

                        // The first sales order becomes the single header. Its lines are attached
                        // after the reader loop completes.
                        salesSubRecord = requestDataRecord.orderSaleRecords[0];
                        salesSubRecords.Add(salesSubRecord);

                        // The WHERE fragment is keyed on keyOrderSaleID from the lines mapping.
                        // For source field so.OrderNo and key "SO-5", the numeric test fails and
                        // the fragment is " AND so.OrderNo = 'SO-5'".
                        var whereClause = " AND " + dataLinesExport.getDataMappingSourceField("keyOrderSaleID") + " = ";

                        long keyOrderSaleIDValue = 0;
                        // Both the numeric-mapping test and TryParse must pass for the bare form.
                        // A numeric mapping with key "12a" falls back to '12a'.
                        if (isDataMappingFieldANumber(dataLinesExport.exportFieldMap, "keyOrderSaleID", true) &&
                           long.TryParse(keyRecordID, out keyOrderSaleIDValue))
                        {
                            whereClause = whereClause + keyRecordID;
                        }
                        else
                        {
                            whereClause = whereClause + "'" + keyRecordID.Replace("'", "''") + "'";
                        }

                        // The same four placeholders are filled in the same order as in the
                        // invoice branch. The template comes from the lines mapping and the
                        // account value from the preparation before the branches.
                        var connectionQuery = dataLinesExport.builtDataQuery
                                                       .Replace("{recordType}", recordType).Replace("{keyRecordID}", keyRecordID.Replace("'", "''"))
                                                       .Replace("{whereClause}", whereClause)
                                                       .Replace("{keyCustomerAccountID}", keyCustomerAccountIDV);


                        // The source is cast after the gate has confirmed its ODBC type ID. The
                        // name, user and password on this object are the only inputs to the
                        // connection string.
                        var dataSource = (AdaptorDataSourceODBC)dataLinesExport.adaptorDataSource;
                        var con = new OdbcConnection(getODBCConnectionString(dataSource.dataSourceName,
                                                                             dataSource.dataSourceUserName,
                                                                             dataSource.dataSourceUserPassword));
                        var cmd = new OdbcCommand(connectionQuery, con);

                        // Open sits outside the inner try, as in every branch. A bad data source
                        // name or credentials reach the outer catch.
                        con.Open();

                        try
                        {
                            // ExecuteReader runs the filled query text as it stands. No parameters
                            // are attached to the command.
                            OdbcDataReader dr = cmd.ExecuteReader();

                            while (dr.Read())
                            {
                                // A fresh line object is created for every row, so values from one
                                // row never carry into the next.
                                salesSubLineRecord = new ESDRecordCustomerAccountEnquiryOrderSaleLine();

                                // Sales order lines are keyed by keyOrderSaleLineID. Apart from
                                // that key, they read the same text, quantity and price fields as
                                // invoice lines.
                                if (dataLinesExport.exportFieldMap.ContainsKey("keyOrderSaleLineID") && dr[dataLinesExport.getDataMappingFieldAlias("keyOrderSaleLineID")] != DBNull.Value)
                                {
                                    salesSubLineRecord.keyOrderSaleLineID = dr[dataLinesExport.getDataMappingFieldAlias("keyOrderSaleLineID")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("description") && dr[dataLinesExport.getDataMappingFieldAlias("description")] != DBNull.Value)
                                {
                                    salesSubLineRecord.description = dr[dataLinesExport.getDataMappingFieldAlias("description")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("currencyCode") && dr[dataLinesExport.getDataMappingFieldAlias("currencyCode")] != DBNull.Value)
                                {
                                    salesSubLineRecord.currencyCode = dr[dataLinesExport.getDataMappingFieldAlias("currencyCode")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("lineItemCode") && dr[dataLinesExport.getDataMappingFieldAlias("lineItemCode")] != DBNull.Value)
                                {
                                    salesSubLineRecord.lineItemCode = dr[dataLinesExport.getDataMappingFieldAlias("lineItemCode")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("lineItemID") && dr[dataLinesExport.getDataMappingFieldAlias("lineItemID")] != DBNull.Value)
                                {
                                    salesSubLineRecord.lineItemID = dr[dataLinesExport.getDataMappingFieldAlias("lineItemID")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("lineType") && dr[dataLinesExport.getDataMappingFieldAlias("lineType")] != DBNull.Value)
                                {
                                    salesSubLineRecord.lineType = dr[dataLinesExport.getDataMappingFieldAlias("lineType")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("locationCode") && dr[dataLinesExport.getDataMappingFieldAlias("locationCode")] != DBNull.Value)
                                {
                                    salesSubLineRecord.locationCode = dr[dataLinesExport.getDataMappingFieldAlias("locationCode")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("keyLocationID") && dr[dataLinesExport.getDataMappingFieldAlias("keyLocationID")] != DBNull.Value)
                                {
                                    salesSubLineRecord.keyLocationID = dr[dataLinesExport.getDataMappingFieldAlias("keyLocationID")].ToString();
                                }
                                // quantityBackordered, quantityDelivered and quantityOrdered are
                                // each optional. A row where only quantityOrdered is mapped and
                                // holds 5 gives a line with 5 ordered and the other two at their
                                // defaults.
                                if (dataLinesExport.exportFieldMap.ContainsKey("quantityBackordered") && dr[dataLinesExport.getDataMappingFieldAlias("quantityBackordered")] != DBNull.Value)
                                {
                                    salesSubLineRecord.quantityBackordered = Convert.ToDecimal(dr[dataLinesExport.getDataMappingFieldAlias("quantityBackordered")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("quantityDelivered") && dr[dataLinesExport.getDataMappingFieldAlias("quantityDelivered")] != DBNull.Value)
                                {
                                    salesSubLineRecord.quantityDelivered = Convert.ToDecimal(dr[dataLinesExport.getDataMappingFieldAlias("quantityDelivered")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("quantityOrdered") && dr[dataLinesExport.getDataMappingFieldAlias("quantityOrdered")] != DBNull.Value)
                                {
                                    salesSubLineRecord.quantityOrdered = Convert.ToDecimal(dr[dataLinesExport.getDataMappingFieldAlias("quantityOrdered")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("taxCode") && dr[dataLinesExport.getDataMappingFieldAlias("taxCode")] != DBNull.Value)
                                {
                                    salesSubLineRecord.taxCode = dr[dataLinesExport.getDataMappingFieldAlias("taxCode")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("totalPriceExTax") && dr[dataLinesExport.getDataMappingFieldAlias("totalPriceExTax")] != DBNull.Value)
                                {
                                    salesSubLineRecord.totalPriceExTax = Convert.ToDecimal(dr[dataLinesExport.getDataMappingFieldAlias("totalPriceExTax")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("totalPriceIncTax") && dr[dataLinesExport.getDataMappingFieldAlias("totalPriceIncTax")] != DBNull.Value)
                                {
                                    salesSubLineRecord.totalPriceIncTax = Convert.ToDecimal(dr[dataLinesExport.getDataMappingFieldAlias("totalPriceIncTax")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("totalPriceTax") && dr[dataLinesExport.getDataMappingFieldAlias("totalPriceTax")] != DBNull.Value)
                                {
                                    salesSubLineRecord.totalPriceTax = Convert.ToDecimal(dr[dataLinesExport.getDataMappingFieldAlias("totalPriceTax")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("unit") && dr[dataLinesExport.getDataMappingFieldAlias("unit")] != DBNull.Value)
                                {
                                    salesSubLineRecord.unit = dr[dataLinesExport.getDataMappingFieldAlias("unit")].ToString();
                                }
                                // Unit prices follow the totals and share their guard. A DBNull
                                // price column leaves the field at its default rather than zero
                                // from the database.
                                if (dataLinesExport.exportFieldMap.ContainsKey("priceExTax") && dr[dataLinesExport.getDataMappingFieldAlias("priceExTax")] != DBNull.Value)
                                {
                                    salesSubLineRecord.priceExTax = Convert.ToDecimal(dr[dataLinesExport.getDataMappingFieldAlias("priceExTax")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("priceIncTax") && dr[dataLinesExport.getDataMappingFieldAlias("priceIncTax")] != DBNull.Value)
                                {
                                    salesSubLineRecord.priceIncTax = Convert.ToDecimal(dr[dataLinesExport.getDataMappingFieldAlias("priceIncTax")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("priceTax") && dr[dataLinesExport.getDataMappingFieldAlias("priceTax")] != DBNull.Value)
                                {
                                    salesSubLineRecord.priceTax = Convert.ToDecimal(dr[dataLinesExport.getDataMappingFieldAlias("priceTax")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("language") && dr[dataLinesExport.getDataMappingFieldAlias("language")] != DBNull.Value)
                                {
                                    salesSubLineRecord.language = dr[dataLinesExport.getDataMappingFieldAlias("language")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("referenceLineCode") && dr[dataLinesExport.getDataMappingFieldAlias("referenceLineCode")] != DBNull.Value)
                                {
                                    salesSubLineRecord.referenceLineCode = dr[dataLinesExport.getDataMappingFieldAlias("referenceLineCode")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("referenceLineItemCode") && dr[dataLinesExport.getDataMappingFieldAlias("referenceLineItemCode")] != DBNull.Value)
                                {
                                    salesSubLineRecord.referenceLineItemCode = dr[dataLinesExport.getDataMappingFieldAlias("referenceLineItemCode")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("referenceLineItemCode") && dr[dataLinesExport.getDataMappingFieldAlias("referenceLineItemCode")] != DBNull.Value)
                                {
                                    salesSubLineRecord.referenceLineItemCode = dr[dataLinesExport.getDataMappingFieldAlias("referenceLineItemCode")].ToString();
                                }

                                // Rows are appended in the order the reader returns them. Any
                                // ordering must come from the lines query template.
                                salesSubLineRecords.Add(salesSubLineRecord);
                            }

                            // The dataFields entry is added only after the reader loop has
                            // finished. A read failure therefore leaves documentConfigs empty.
                            documentConfigs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
                            // The sales order's lines array holds one element per row read. For
                            // example, three rows give a lines array of length 3.
                            salesSubRecord.lines = salesSubLineRecords.ToArray();
                            isSuccess = true;

                            // The success message records the lines query that actually ran, with
                            // placeholders filled, under code 1. The final block overwrites it.
                            esDocument.message = Adaptor.setDataExportMessage(
                                                            adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME,
                                                            "Customer Account Enquiry",
                                                            1, connectionQuery, DATA_SOURCE_INTERNAL_NAME);
                        }
                        catch (Exception ex)
                        {
                            // The failure text joins ex.Message and the query with " Query: "
                            // between them, so a syntax error is reported alongside the exact SQL
                            // that raised it.
                            Adaptor.setDataExportMessage(
                                        adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME,
                                        "Customer Account Enquiry",
                                        4, ex.Message + " Query: " + connectionQuery, DATA_SOURCE_INTERNAL_NAME);
                            esDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        }

                        // The connection is closed before leaving the branch, on both the success
                        // and the handled-failure paths of the inner try.
                        con.Close();
                    }
                    else
                    {
                        // The lookup document is returned unchanged when no sales order was found
                        // or the lines mapping is not ODBC. This method's own message and status
                        // are never applied to it.
                        return requestDataRecord;
                    }

                }
                else if (recordType == EcommerceStandardsDocuments.ESDocumentCustomerAccountEnquiry.RECORD_TYPE_BACKORDER) //back order lines
                {
                    // The back order branch passes the same fixed arguments to the header lookup,
                    // with the URL-encoded key.
                    var requestDataRecord = getCustomerAccountEnquiryRecords(adaptor,
                                                                            dataExport, keyCustomerAccountID, recordType,
                                                                           0,
                                                                           0, 0, 0,
                                                                           "false", "", HttpUtility.UrlEncode(keyRecordID), "");
                    // This gate reads backOrderRecords. The remaining three conditions are the
                    // ones every branch checks before touching the lines source.
                    if (requestDataRecord.resultStatus == WebResultConstants.RESULT_SUCCESS && requestDataRecord.backOrderRecords.Length >= 1 && dataLinesExport.adaptorDataSource != null && dataLinesExport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.ODBC)
                    {
                        bKOrderSubRecords = new List<ESDRecordCustomerAccountEnquiryBackOrder>();
                        bKOrderSubLineRecords = new List<ESDRecordCustomerAccountEnquiryBackOrderLine>();

                        // The first back order becomes the only header, kept in bKOrderSubRecords,
                        // which is the list the final block checks for this record type.
                        bKOrderSubRecord = requestDataRecord.backOrderRecords[0];
                        bKOrderSubRecords.Add(bKOrderSubRecord);

                        // The WHERE fragment is keyed on keyBackOrderID from the lines mapping.
                        // With key 300 and a numeric mapping, the fragment is " AND <source field>
                        // = 300".
                        var whereClause = " AND " + dataLinesExport.getDataMappingSourceField("keyBackOrderID") + " = ";

                        long keyBackOrderIDValue = 0;
                        // The parsed number lands in keyBackOrderIDValue, but the SQL text is
                        // built from keyRecordID itself.
                        if (isDataMappingFieldANumber(dataLinesExport.exportFieldMap, "keyBackOrderID", true) &&
                           long.TryParse(keyRecordID, out keyBackOrderIDValue))
                        {
                            whereClause = whereClause + keyRecordID;
                        }
                        else
                        {
                            whereClause = whereClause + "'" + keyRecordID.Replace("'", "''") + "'";
                        }

                        // The record type text goes into {recordType} unquoted and unescaped, so a
                        // template that needs it as a literal must wrap the placeholder in quotes
                        // itself.
                        var connectionQuery = dataLinesExport.builtDataQuery
                                                       .Replace("{recordType}", recordType).Replace("{keyRecordID}", keyRecordID.Replace("'", "''"))
                                                       .Replace("{whereClause}", whereClause)
                                                       .Replace("{keyCustomerAccountID}", keyCustomerAccountIDV);


                        // The lines data source is used for this query; the header lookup ran
                        // against whatever source the header mapping names.
                        var dataSource = (AdaptorDataSourceODBC)dataLinesExport.adaptorDataSource;
                        var con = new OdbcConnection(getODBCConnectionString(dataSource.dataSourceName,
                                                                             dataSource.dataSourceUserName,
                                                                             dataSource.dataSourceUserPassword));
                        var cmd = new OdbcCommand(connectionQuery, con);

                        // A failure to open here is reported as a configuration error by the outer
                        // catch. The header record already fetched is not returned in that case.
                        con.Open();

                        try
                        {
                            // Reading runs inside the inner try, so errors raised by the driver
                            // during ExecuteReader or Read are reported as data source processing
                            // errors.
                            OdbcDataReader dr = cmd.ExecuteReader();

                            while (dr.Read())
                            {
                                // One back order line is created for each result row.
                                bKOrderSubLineRecord = new ESDRecordCustomerAccountEnquiryBackOrderLine();

                                // Back order lines are keyed by keyBackOrderLineID. After that
                                // key, the text fields are read in the same order as in the
                                // invoice and sales order branches.
                                if (dataLinesExport.exportFieldMap.ContainsKey("keyBackOrderLineID") && dr[dataLinesExport.getDataMappingFieldAlias("keyBackOrderLineID")] != DBNull.Value)
                                {
                                    bKOrderSubLineRecord.keyBackOrderLineID = dr[dataLinesExport.getDataMappingFieldAlias("keyBackOrderLineID")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("description") && dr[dataLinesExport.getDataMappingFieldAlias("description")] != DBNull.Value)
                                {
                                    bKOrderSubLineRecord.description = dr[dataLinesExport.getDataMappingFieldAlias("description")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("currencyCode") && dr[dataLinesExport.getDataMappingFieldAlias("currencyCode")] != DBNull.Value)
                                {
                                    bKOrderSubLineRecord.currencyCode = dr[dataLinesExport.getDataMappingFieldAlias("currencyCode")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("lineItemCode") && dr[dataLinesExport.getDataMappingFieldAlias("lineItemCode")] != DBNull.Value)
                                {
                                    bKOrderSubLineRecord.lineItemCode = dr[dataLinesExport.getDataMappingFieldAlias("lineItemCode")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("lineItemID") && dr[dataLinesExport.getDataMappingFieldAlias("lineItemID")] != DBNull.Value)
                                {
                                    bKOrderSubLineRecord.lineItemID = dr[dataLinesExport.getDataMappingFieldAlias("lineItemID")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("lineType") && dr[dataLinesExport.getDataMappingFieldAlias("lineType")] != DBNull.Value)
                                {
                                    bKOrderSubLineRecord.lineType = dr[dataLinesExport.getDataMappingFieldAlias("lineType")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("locationCode") && dr[dataLinesExport.getDataMappingFieldAlias("locationCode")] != DBNull.Value)
                                {
                                    bKOrderSubLineRecord.locationCode = dr[dataLinesExport.getDataMappingFieldAlias("locationCode")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("keyLocationID") && dr[dataLinesExport.getDataMappingFieldAlias("keyLocationID")] != DBNull.Value)
                                {
                                    bKOrderSubLineRecord.keyLocationID = dr[dataLinesExport.getDataMappingFieldAlias("keyLocationID")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("quantityBackordered") && dr[dataLinesExport.getDataMappingFieldAlias("quantityBackordered")] != DBNull.Value)
                                {
                                    bKOrderSubLineRecord.quantityBackordered = Convert.ToDecimal(dr[dataLinesExport.getDataMappingFieldAlias("quantityBackordered")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("quantityDelivered") && dr[dataLinesExport.getDataMappingFieldAlias("quantityDelivered")] != DBNull.Value)
                                {
                                    bKOrderSubLineRecord.quantityDelivered = Convert.ToDecimal(dr[dataLinesExport.getDataMappingFieldAlias("quantityDelivered")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("quantityOrdered") && dr[dataLinesExport.getDataMappingFieldAlias("quantityOrdered")] != DBNull.Value)
                                {
                                    bKOrderSubLineRecord.quantityOrdered = Convert.ToDecimal(dr[dataLinesExport.getDataMappingFieldAlias("quantityOrdered")]);
                                }
                                // quantityAvailable appears only in this branch; the other line
                                // types do not read it.
                                if (dataLinesExport.exportFieldMap.ContainsKey("quantityAvailable") && dr[dataLinesExport.getDataMappingFieldAlias("quantityAvailable")] != DBNull.Value)
                                {
                                    bKOrderSubLineRecord.quantityAvailable = Convert.ToDecimal(dr[dataLinesExport.getDataMappingFieldAlias("quantityAvailable")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("taxCode") && dr[dataLinesExport.getDataMappingFieldAlias("taxCode")] != DBNull.Value)
                                {
                                    bKOrderSubLineRecord.taxCode = dr[dataLinesExport.getDataMappingFieldAlias("taxCode")].ToString();
                                }
                                // Totals and unit prices use Convert.ToDecimal like the
                                // quantities. An integer column value of 12 becomes 12m.
                                if (dataLinesExport.exportFieldMap.ContainsKey("totalPriceExTax") && dr[dataLinesExport.getDataMappingFieldAlias("totalPriceExTax")] != DBNull.Value)
                                {
                                    bKOrderSubLineRecord.totalPriceExTax = Convert.ToDecimal(dr[dataLinesExport.getDataMappingFieldAlias("totalPriceExTax")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("totalPriceIncTax") && dr[dataLinesExport.getDataMappingFieldAlias("totalPriceIncTax")] != DBNull.Value)
                                {
                                    bKOrderSubLineRecord.totalPriceIncTax = Convert.ToDecimal(dr[dataLinesExport.getDataMappingFieldAlias("totalPriceIncTax")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("totalPriceTax") && dr[dataLinesExport.getDataMappingFieldAlias("totalPriceTax")] != DBNull.Value)
                                {
                                    bKOrderSubLineRecord.totalPriceTax = Convert.ToDecimal(dr[dataLinesExport.getDataMappingFieldAlias("totalPriceTax")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("unit") && dr[dataLinesExport.getDataMappingFieldAlias("unit")] != DBNull.Value)
                                {
                                    bKOrderSubLineRecord.unit = dr[dataLinesExport.getDataMappingFieldAlias("unit")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("priceExTax") && dr[dataLinesExport.getDataMappingFieldAlias("priceExTax")] != DBNull.Value)
                                {
                                    bKOrderSubLineRecord.priceExTax = Convert.ToDecimal(dr[dataLinesExport.getDataMappingFieldAlias("priceExTax")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("priceIncTax") && dr[dataLinesExport.getDataMappingFieldAlias("priceIncTax")] != DBNull.Value)
                                {
                                    bKOrderSubLineRecord.priceIncTax = Convert.ToDecimal(dr[dataLinesExport.getDataMappingFieldAlias("priceIncTax")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("priceTax") && dr[dataLinesExport.getDataMappingFieldAlias("priceTax")] != DBNull.Value)
                                {
                                    bKOrderSubLineRecord.priceTax = Convert.ToDecimal(dr[dataLinesExport.getDataMappingFieldAlias("priceTax")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("language") && dr[dataLinesExport.getDataMappingFieldAlias("language")] != DBNull.Value)
                                {
                                    bKOrderSubLineRecord.language = dr[dataLinesExport.getDataMappingFieldAlias("language")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("referenceLineCode") && dr[dataLinesExport.getDataMappingFieldAlias("referenceLineCode")] != DBNull.Value)
                                {
                                    bKOrderSubLineRecord.referenceLineCode = dr[dataLinesExport.getDataMappingFieldAlias("referenceLineCode")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("referenceLineItemCode") && dr[dataLinesExport.getDataMappingFieldAlias("referenceLineItemCode")] != DBNull.Value)
                                {
                                    bKOrderSubLineRecord.referenceLineItemCode = dr[dataLinesExport.getDataMappingFieldAlias("referenceLineItemCode")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("referenceLineItemCode") && dr[dataLinesExport.getDataMappingFieldAlias("referenceLineItemCode")] != DBNull.Value)
                                {
                                    bKOrderSubLineRecord.referenceLineItemCode = dr[dataLinesExport.getDataMappingFieldAlias("referenceLineItemCode")].ToString();
                                }

                                // The line is stored once every mapped field has been copied. A
                                // row with no mapped fields still yields a line with all defaults.
                                bKOrderSubLineRecords.Add(bKOrderSubLineRecord);
                            }

                            // The column list for configs is taken from the header mapping here
                            // too, independent of which line fields were read.
                            documentConfigs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
                            // The back order's lines are replaced with the collected array. Zero
                            // rows give an empty array, not null.
                            bKOrderSubRecord.lines = bKOrderSubLineRecords.ToArray();
                            isSuccess = true;

                            // Message code 1 with the lines query is set here and replaced by the
                            // final success block.
                            esDocument.message = Adaptor.setDataExportMessage(
                                                            adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME,
                                                            "Customer Account Enquiry",
                                                            1, connectionQuery, DATA_SOURCE_INTERNAL_NAME);
                        }
                        catch (Exception ex)
                        {
                            // The failure message uses code 4 and includes the full query text.
                            Adaptor.setDataExportMessage(
                                        adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME,
                                        "Customer Account Enquiry",
                                        4, ex.Message + " Query: " + connectionQuery, DATA_SOURCE_INTERNAL_NAME);
                            esDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        }

                        // The connection is released here after the inner try finishes.
                        con.Close();
                    }
                    else
                    {
                        // When there is no back order header, or the lines source is not ODBC, the
                        // lookup's document goes back to the caller.
                        return requestDataRecord;
                    }

                }
                else if (recordType == EcommerceStandardsDocuments.ESDocumentCustomerAccountEnquiry.RECORD_TYPE_CREDIT) //credit lines
                {
                    // The credit branch repeats the same lookup, passing the record key
                    // URL-encoded and everything else fixed.
                    var requestDataRecord = getCustomerAccountEnquiryRecords(adaptor,
                                                                              dataExport, keyCustomerAccountID, recordType,
                                                                             0,
                                                                             0, 0, 0,
                                                                             "false", "", HttpUtility.UrlEncode(keyRecordID), "");
                    // This gate reads creditRecords; the ODBC type check uses the lines mapping's
                    // data source, not the header's.
                    if (requestDataRecord.resultStatus == WebResultConstants.RESULT_SUCCESS && requestDataRecord.creditRecords.Length >= 1 && dataLinesExport.adaptorDataSource != null && dataLinesExport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.ODBC)
                    {
                        creditSubRecords = new List<ESDRecordCustomerAccountEnquiryCredit>();
                        creditSubLineRecords = new List<ESDRecordCustomerAccountEnquiryCreditLine>();

                        // The first credit returned becomes the single header.
                        creditSubRecord = requestDataRecord.creditRecords[0];
                        creditSubRecords.Add(creditSubRecord);

                        // The WHERE fragment is keyed on keyCreditID from the lines mapping. A key
                        // such as CR'9 is written as 'CR''9'.
                        var whereClause = " AND " + dataLinesExport.getDataMappingSourceField("keyCreditID") + " = ";

                        long keyCreditIDValue = 0;
                        // Only a numeric keyCreditID mapping combined with a key that parses as a
                        // long gives the unquoted form.
                        if (isDataMappingFieldANumber(dataLinesExport.exportFieldMap, "keyCreditID", true) &&
                           long.TryParse(keyRecordID, out keyCreditIDValue))
                        {
                            whereClause = whereClause + keyRecordID;
                        }
                        else
                        {
                            whereClause = whereClause + "'" + keyRecordID.Replace("'", "''") + "'";
                        }

                        // Template substitution is the same as in the other branches. Doubling
                        // quotes in {keyRecordID} keeps a key like O'Brien from ending a literal
                        // the template opens.
                        var connectionQuery = dataLinesExport.builtDataQuery
                                                       .Replace("{recordType}", recordType).Replace("{keyRecordID}", keyRecordID.Replace("'", "''"))
                                                       .Replace("{whereClause}", whereClause)
                                                       .Replace("{keyCustomerAccountID}", keyCustomerAccountIDV);


                        // The source is cast once the gate has passed, then used only for the
                        // connection string.
                        var dataSource = (AdaptorDataSourceODBC)dataLinesExport.adaptorDataSource;
                        var con = new OdbcConnection(getODBCConnectionString(dataSource.dataSourceName,
                                                                             dataSource.dataSourceUserName,
                                                                             dataSource.dataSourceUserPassword));
                        var cmd = new OdbcCommand(connectionQuery, con);

                        // The connection opens before the inner try. Any driver error here skips
                        // the lines read and the close below.
                        con.Open();

                        try
                        {
                            // The filled query is executed, and each row it returns is mapped by
                            // alias into a credit line.
                            OdbcDataReader dr = cmd.ExecuteReader();

                            while (dr.Read())
                            {
                                // Each credit line starts from a new object with default values.
                                creditSubLineRecord = new ESDRecordCustomerAccountEnquiryCreditLine();

                                // Credit lines are keyed by keyCreditLineID. They carry no
                                // location fields, unlike invoice, sales order and back order
                                // lines.
                                if (dataLinesExport.exportFieldMap.ContainsKey("keyCreditLineID") && dr[dataLinesExport.getDataMappingFieldAlias("keyCreditLineID")] != DBNull.Value)
                                {
                                    creditSubLineRecord.keyCreditLineID = dr[dataLinesExport.getDataMappingFieldAlias("keyCreditLineID")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("description") && dr[dataLinesExport.getDataMappingFieldAlias("description")] != DBNull.Value)
                                {
                                    creditSubLineRecord.description = dr[dataLinesExport.getDataMappingFieldAlias("description")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("currencyCode") && dr[dataLinesExport.getDataMappingFieldAlias("currencyCode")] != DBNull.Value)
                                {
                                    creditSubLineRecord.currencyCode = dr[dataLinesExport.getDataMappingFieldAlias("currencyCode")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("lineItemCode") && dr[dataLinesExport.getDataMappingFieldAlias("lineItemCode")] != DBNull.Value)
                                {
                                    creditSubLineRecord.lineItemCode = dr[dataLinesExport.getDataMappingFieldAlias("lineItemCode")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("lineItemID") && dr[dataLinesExport.getDataMappingFieldAlias("lineItemID")] != DBNull.Value)
                                {
                                    creditSubLineRecord.lineItemID = dr[dataLinesExport.getDataMappingFieldAlias("lineItemID")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("lineType") && dr[dataLinesExport.getDataMappingFieldAlias("lineType")] != DBNull.Value)
                                {
                                    creditSubLineRecord.lineType = dr[dataLinesExport.getDataMappingFieldAlias("lineType")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("taxCode") && dr[dataLinesExport.getDataMappingFieldAlias("taxCode")] != DBNull.Value)
                                {
                                    creditSubLineRecord.taxCode = dr[dataLinesExport.getDataMappingFieldAlias("taxCode")].ToString();
                                }
                                // Credit lines carry a single quantity instead of the ordered,
                                // delivered and backordered trio used by invoice and order lines.
                                if (dataLinesExport.exportFieldMap.ContainsKey("quantity") && dr[dataLinesExport.getDataMappingFieldAlias("quantity")] != DBNull.Value)
                                {
                                    creditSubLineRecord.quantity = Convert.ToDecimal(dr[dataLinesExport.getDataMappingFieldAlias("quantity")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("totalPriceExTax") && dr[dataLinesExport.getDataMappingFieldAlias("totalPriceExTax")] != DBNull.Value)
                                {
                                    creditSubLineRecord.totalPriceExTax = Convert.ToDecimal(dr[dataLinesExport.getDataMappingFieldAlias("totalPriceExTax")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("totalPriceIncTax") && dr[dataLinesExport.getDataMappingFieldAlias("totalPriceIncTax")] != DBNull.Value)
                                {
                                    creditSubLineRecord.totalPriceIncTax = Convert.ToDecimal(dr[dataLinesExport.getDataMappingFieldAlias("totalPriceIncTax")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("totalPriceTax") && dr[dataLinesExport.getDataMappingFieldAlias("totalPriceTax")] != DBNull.Value)
                                {
                                    creditSubLineRecord.totalPriceTax = Convert.ToDecimal(dr[dataLinesExport.getDataMappingFieldAlias("totalPriceTax")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("unit") && dr[dataLinesExport.getDataMappingFieldAlias("unit")] != DBNull.Value)
                                {
                                    creditSubLineRecord.unit = dr[dataLinesExport.getDataMappingFieldAlias("unit")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("priceExTax") && dr[dataLinesExport.getDataMappingFieldAlias("priceExTax")] != DBNull.Value)
                                {
                                    creditSubLineRecord.priceExTax = Convert.ToDecimal(dr[dataLinesExport.getDataMappingFieldAlias("priceExTax")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("priceIncTax") && dr[dataLinesExport.getDataMappingFieldAlias("priceIncTax")] != DBNull.Value)
                                {
                                    creditSubLineRecord.priceIncTax = Convert.ToDecimal(dr[dataLinesExport.getDataMappingFieldAlias("priceIncTax")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("priceTax") && dr[dataLinesExport.getDataMappingFieldAlias("priceTax")] != DBNull.Value)
                                {
                                    creditSubLineRecord.priceTax = Convert.ToDecimal(dr[dataLinesExport.getDataMappingFieldAlias("priceTax")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("language") && dr[dataLinesExport.getDataMappingFieldAlias("language")] != DBNull.Value)
                                {
                                    creditSubLineRecord.language = dr[dataLinesExport.getDataMappingFieldAlias("language")].ToString();
                                }
                                // Three reference fields, referenceKeyID, referenceType and
                                // referenceNumber, are read as text. Each is set only when mapped
                                // and not DBNull.
                                if (dataLinesExport.exportFieldMap.ContainsKey("referenceKeyID") && dr[dataLinesExport.getDataMappingFieldAlias("referenceKeyID")] != DBNull.Value)
                                {
                                    creditSubLineRecord.referenceKeyID = dr[dataLinesExport.getDataMappingFieldAlias("referenceKeyID")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("referenceType") && dr[dataLinesExport.getDataMappingFieldAlias("referenceType")] != DBNull.Value)
                                {
                                    creditSubLineRecord.referenceType = dr[dataLinesExport.getDataMappingFieldAlias("referenceType")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("referenceNumber") && dr[dataLinesExport.getDataMappingFieldAlias("referenceNumber")] != DBNull.Value)
                                {
                                    creditSubLineRecord.referenceNumber = dr[dataLinesExport.getDataMappingFieldAlias("referenceNumber")].ToString();
                                }

                                // The finished credit line is appended to the credit lines list.
                                creditSubLineRecords.Add(creditSubLineRecord);
                            }

                            // The "dataFields" entry comes from the header mapping's field map.
                            documentConfigs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
                            // The credit's lines array is set from the rows collected.
                            creditSubRecord.lines = creditSubLineRecords.ToArray();
                            isSuccess = true;

                            esDocument.message = Adaptor.setDataExportMessage(
                                                            adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME,
                                                            "Customer Account Enquiry",
                                                            1, connectionQuery, DATA_SOURCE_INTERNAL_NAME);
                        }
                        catch (Exception ex)
                        {
                            // On failure the status becomes a data source processing error, and
                            // isSuccess remains false.
                            Adaptor.setDataExportMessage(
                                        adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME,
                                        "Customer Account Enquiry",
                                        4, ex.Message + " Query: " + connectionQuery, DATA_SOURCE_INTERNAL_NAME);
                            esDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        }

                        // The connection is closed after the inner try completes or handles an
                        // exception.
                        con.Close();
                    }
                    else
                    {
                        // The header lookup result is passed back unchanged when the gate fails.
                        return requestDataRecord;

                    }
                }
                else if (recordType == EcommerceStandardsDocuments.ESDocumentCustomerAccountEnquiry.RECORD_TYPE_PAYMENT) //payment lines
                {
                    // The payment branch passes the same fixed arguments and URL-encoded key to
                    // the header lookup.
                    var requestDataRecord = getCustomerAccountEnquiryRecords(adaptor,
                                                                             dataExport, keyCustomerAccountID, recordType,
                                                                             0,
                                                                             0, 0, 0,
                                                                             "false", "", HttpUtility.UrlEncode(keyRecordID), "");
                    // This gate reads paymentRecords; the lines source must be ODBC for the lines
                    // query to run.
                    if (requestDataRecord.resultStatus == WebResultConstants.RESULT_SUCCESS && requestDataRecord.paymentRecords.Length >= 1 && dataLinesExport.adaptorDataSource != null && dataLinesExport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.ODBC)
                    {
                        paymentSubRecords = new List<ESDRecordCustomerAccountEnquiryPayment>();
                        paymentSubLineRecords = new List<ESDRecordCustomerAccountEnquiryPaymentLine>();

                        // The first payment record is used as the single header.
                        paymentSubRecord = requestDataRecord.paymentRecords[0];
                        paymentSubRecords.Add(paymentSubRecord);

                        // The WHERE fragment is keyed on keyPaymentID from the lines mapping, so
                        // the key column may differ between the header and lines mappings.
                        var whereClause = " AND " + dataLinesExport.getDataMappingSourceField("keyPaymentID") + " = ";

                        long keyPaymentIDValue = 0;
                        // Key 77 against a numeric keyPaymentID mapping gives " AND <source field>
                        // = 77". The same key against a text mapping gives '77'.
                        if (isDataMappingFieldANumber(dataLinesExport.exportFieldMap, "keyPaymentID", true) &&
                           long.TryParse(keyRecordID, out keyPaymentIDValue))
                        {
                            whereClause = whereClause + keyRecordID;
                        }
                        else
                        {
                            whereClause = whereClause + "'" + keyRecordID.Replace("'", "''") + "'";
                        }


                        // The four placeholders are replaced in turn. The account value was
                        // prepared from the header mapping's numeric test, not the lines
                        // mapping's.
                        var connectionQuery = dataLinesExport.builtDataQuery
                                                       .Replace("{recordType}", recordType).Replace("{keyRecordID}", keyRecordID.Replace("'", "''"))
                                                       .Replace("{whereClause}", whereClause)
                                                       .Replace("{keyCustomerAccountID}", keyCustomerAccountIDV);


                        // The lines data source is cast to its ODBC type for the connection
                        // string.
                        var dataSource = (AdaptorDataSourceODBC)dataLinesExport.adaptorDataSource;
                        var con = new OdbcConnection(getODBCConnectionString(dataSource.dataSourceName,
                                                                             dataSource.dataSourceUserName,
                                                                             dataSource.dataSourceUserPassword));
                        var cmd = new OdbcCommand(connectionQuery, con);

                        // Opening happens outside the inner try here as well, so connection errors
                        // become configuration errors.
                        con.Open();

                        try
                        {
                            // The command runs the substituted text. The result columns must use
                            // the aliases the lines mapping declares.
                            OdbcDataReader dr = cmd.ExecuteReader();

                            while (dr.Read())
                            {
                                // One payment line is created per row.
                                paymentSubLineRecord = new ESDRecordCustomerAccountEnquiryPaymentLine();

                                // Payment lines are keyed by keyPaymentLineID. They hold only text
                                // fields and one amount, with no quantities, prices or tax code.
                                if (dataLinesExport.exportFieldMap.ContainsKey("keyPaymentLineID") && dr[dataLinesExport.getDataMappingFieldAlias("keyPaymentLineID")] != DBNull.Value)
                                {
                                    paymentSubLineRecord.keyPaymentLineID = dr[dataLinesExport.getDataMappingFieldAlias("keyPaymentLineID")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("description") && dr[dataLinesExport.getDataMappingFieldAlias("description")] != DBNull.Value)
                                {
                                    paymentSubLineRecord.description = dr[dataLinesExport.getDataMappingFieldAlias("description")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("currencyCode") && dr[dataLinesExport.getDataMappingFieldAlias("currencyCode")] != DBNull.Value)
                                {
                                    paymentSubLineRecord.currencyCode = dr[dataLinesExport.getDataMappingFieldAlias("currencyCode")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("lineItemCode") && dr[dataLinesExport.getDataMappingFieldAlias("lineItemCode")] != DBNull.Value)
                                {
                                    paymentSubLineRecord.lineItemCode = dr[dataLinesExport.getDataMappingFieldAlias("lineItemCode")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("lineItemID") && dr[dataLinesExport.getDataMappingFieldAlias("lineItemID")] != DBNull.Value)
                                {
                                    paymentSubLineRecord.lineItemID = dr[dataLinesExport.getDataMappingFieldAlias("lineItemID")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("lineType") && dr[dataLinesExport.getDataMappingFieldAlias("lineType")] != DBNull.Value)
                                {
                                    paymentSubLineRecord.lineType = dr[dataLinesExport.getDataMappingFieldAlias("lineType")].ToString();
                                }
                                // language is read among the text fields here, ahead of the
                                // reference fields rather than after the prices as in other
                                // branches. The order has no effect on the result.
                                if (dataLinesExport.exportFieldMap.ContainsKey("language") && dr[dataLinesExport.getDataMappingFieldAlias("language")] != DBNull.Value)
                                {
                                    paymentSubLineRecord.language = dr[dataLinesExport.getDataMappingFieldAlias("language")].ToString();
                                }
                                // The reference fields are read as text with the same mapped and
                                // not-DBNull guard as the other text fields.
                                if (dataLinesExport.exportFieldMap.ContainsKey("referenceKeyID") && dr[dataLinesExport.getDataMappingFieldAlias("referenceKeyID")] != DBNull.Value)
                                {
                                    paymentSubLineRecord.referenceKeyID = dr[dataLinesExport.getDataMappingFieldAlias("referenceKeyID")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("referenceType") && dr[dataLinesExport.getDataMappingFieldAlias("referenceType")] != DBNull.Value)
                                {
                                    paymentSubLineRecord.referenceType = dr[dataLinesExport.getDataMappingFieldAlias("referenceType")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("referenceNumber") && dr[dataLinesExport.getDataMappingFieldAlias("referenceNumber")] != DBNull.Value)
                                {
                                    paymentSubLineRecord.referenceNumber = dr[dataLinesExport.getDataMappingFieldAlias("referenceNumber")].ToString();
                                }
                                // amount is the only decimal on a payment line. A column value of
                                // 150.25 becomes 150.25m, and a DBNull leaves the default.
                                if (dataLinesExport.exportFieldMap.ContainsKey("amount") && dr[dataLinesExport.getDataMappingFieldAlias("amount")] != DBNull.Value)
                                {
                                    paymentSubLineRecord.amount = Convert.ToDecimal(dr[dataLinesExport.getDataMappingFieldAlias("amount")]);
                                }

                                // The payment line joins the list after its fields are read.
                                paymentSubLineRecords.Add(paymentSubLineRecord);
                            }

                            // The "dataFields" config is built from dataExport's field map, as in
                            // every branch.
                            documentConfigs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
                            // The collected payment lines become the header's lines array.
                            paymentSubRecord.lines = paymentSubLineRecords.ToArray();
                            isSuccess = true;

                            esDocument.message = Adaptor.setDataExportMessage(
                                                            adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME,
                                                            "Customer Account Enquiry",
                                                            1, connectionQuery, DATA_SOURCE_INTERNAL_NAME);
                        }
                        catch (Exception ex)
                        {
                            // A read failure logs code 4 with the exception text and query, and
                            // the status is set on the next line.
                            Adaptor.setDataExportMessage(
                                        adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME,
                                        "Customer Account Enquiry",
                                        4, ex.Message + " Query: " + connectionQuery, DATA_SOURCE_INTERNAL_NAME);
                            esDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        }

                        // The payment query's connection is closed here.
                        con.Close();
                    }
                    else
                    {
                        // Without a payment header or an ODBC lines source, the lookup result is
                        // returned.
                        return requestDataRecord;
                    }
                }
                else if (recordType == EcommerceStandardsDocuments.ESDocumentCustomerAccountEnquiry.RECORD_TYPE_QUOTE) //quote lines
                {
                    // The quote branch calls the header lookup with the same fixed arguments and
                    // URL-encoded key.
                    var requestDataRecord = getCustomerAccountEnquiryRecords(adaptor,
                                                                             dataExport, keyCustomerAccountID, recordType,
                                                                             0,
                                                                             0, 0, 0,
                                                                             "false", "", HttpUtility.UrlEncode(keyRecordID), "");
                    // This gate reads quoteRecords together with the lines source checks.
                    if (requestDataRecord.resultStatus == WebResultConstants.RESULT_SUCCESS && requestDataRecord.quoteRecords.Length >= 1 && dataLinesExport.adaptorDataSource != null && dataLinesExport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.ODBC)
                    {
                        quoteSubRecords = new List<ESDRecordCustomerAccountEnquiryQuote>();
                        quoteSubLineRecords = new List<ESDRecordCustomerAccountEnquiryQuoteLine>();

                        // The first quote becomes the single header in quoteSubRecords.
                        quoteSubRecord = requestDataRecord.quoteRecords[0];
                        quoteSubRecords.Add(quoteSubRecord);

                        // The WHERE fragment is keyed on keyQuoteID from the lines mapping.
                        var whereClause = " AND " + dataLinesExport.getDataMappingSourceField("keyQuoteID") + " = ";

                        long keyQuoteIDValue = 0;
                        // A key of -5 parses as a long, so with a numeric mapping it is written
                        // bare as -5.
                        if (isDataMappingFieldANumber(dataLinesExport.exportFieldMap, "keyQuoteID", true) &&
                           long.TryParse(keyRecordID, out keyQuoteIDValue))
                        {
                            whereClause = whereClause + keyRecordID;
                        }
                        else
                        {
                            whereClause = whereClause + "'" + keyRecordID.Replace("'", "''") + "'";
                        }

                        // The quote lines template receives the same substitutions as the other
                        // branches.
                        var connectionQuery = dataLinesExport.builtDataQuery
                                                       .Replace("{recordType}", recordType).Replace("{keyRecordID}", keyRecordID.Replace("'", "''"))
                                                       .Replace("{whereClause}", whereClause)
                                                       .Replace("{keyCustomerAccountID}", keyCustomerAccountIDV);


                        // The lines data source is cast after the ODBC type check.
                        var dataSource = (AdaptorDataSourceODBC)dataLinesExport.adaptorDataSource;
                        var con = new OdbcConnection(getODBCConnectionString(dataSource.dataSourceName,
                                                                             dataSource.dataSourceUserName,
                                                                             dataSource.dataSourceUserPassword));
                        var cmd = new OdbcCommand(connectionQuery, con);

                        // Opening the connection here is outside the inner try.
                        con.Open();

                        try
                        {
                            // Execution and reading sit inside the inner try, so failures are
                            // reported as data source processing errors.
                            OdbcDataReader dr = cmd.ExecuteReader();

                            while (dr.Read())
                            {
                                // One quote line is created for each row returned.
                                quoteSubLineRecord = new ESDRecordCustomerAccountEnquiryQuoteLine();

                                // Quote lines are keyed by keyQuoteLineID.
                                if (dataLinesExport.exportFieldMap.ContainsKey("keyQuoteLineID") && dr[dataLinesExport.getDataMappingFieldAlias("keyQuoteLineID")] != DBNull.Value)
                                {
                                    quoteSubLineRecord.keyQuoteLineID = dr[dataLinesExport.getDataMappingFieldAlias("keyQuoteLineID")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("description") && dr[dataLinesExport.getDataMappingFieldAlias("description")] != DBNull.Value)
                                {
                                    quoteSubLineRecord.description = dr[dataLinesExport.getDataMappingFieldAlias("description")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("currencyCode") && dr[dataLinesExport.getDataMappingFieldAlias("currencyCode")] != DBNull.Value)
                                {
                                    quoteSubLineRecord.currencyCode = dr[dataLinesExport.getDataMappingFieldAlias("currencyCode")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("lineItemCode") && dr[dataLinesExport.getDataMappingFieldAlias("lineItemCode")] != DBNull.Value)
                                {
                                    quoteSubLineRecord.lineItemCode = dr[dataLinesExport.getDataMappingFieldAlias("lineItemCode")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("lineItemID") && dr[dataLinesExport.getDataMappingFieldAlias("lineItemID")] != DBNull.Value)
                                {
                                    quoteSubLineRecord.lineItemID = dr[dataLinesExport.getDataMappingFieldAlias("lineItemID")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("lineType") && dr[dataLinesExport.getDataMappingFieldAlias("lineType")] != DBNull.Value)
                                {
                                    quoteSubLineRecord.lineType = dr[dataLinesExport.getDataMappingFieldAlias("lineType")].ToString();
                                }
                                // UNSPSC is read only for quote lines; the other line types do not
                                // read it.
                                if (dataLinesExport.exportFieldMap.ContainsKey("UNSPSC") && dr[dataLinesExport.getDataMappingFieldAlias("UNSPSC")] != DBNull.Value)
                                {
                                    quoteSubLineRecord.UNSPSC = dr[dataLinesExport.getDataMappingFieldAlias("UNSPSC")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("locationCode") && dr[dataLinesExport.getDataMappingFieldAlias("locationCode")] != DBNull.Value)
                                {
                                    quoteSubLineRecord.locationCode = dr[dataLinesExport.getDataMappingFieldAlias("locationCode")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("keyLocationID") && dr[dataLinesExport.getDataMappingFieldAlias("keyLocationID")] != DBNull.Value)
                                {
                                    quoteSubLineRecord.keyLocationID = dr[dataLinesExport.getDataMappingFieldAlias("keyLocationID")].ToString();
                                }
                                // quantityQuoted is the single quantity on a quote line, converted
                                // to decimal.
                                if (dataLinesExport.exportFieldMap.ContainsKey("quantityQuoted") && dr[dataLinesExport.getDataMappingFieldAlias("quantityQuoted")] != DBNull.Value)
                                {
                                    quoteSubLineRecord.quantityQuoted = Convert.ToDecimal(dr[dataLinesExport.getDataMappingFieldAlias("quantityQuoted")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("taxCode") && dr[dataLinesExport.getDataMappingFieldAlias("taxCode")] != DBNull.Value)
                                {
                                    quoteSubLineRecord.taxCode = dr[dataLinesExport.getDataMappingFieldAlias("taxCode")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("totalPriceExTax") && dr[dataLinesExport.getDataMappingFieldAlias("totalPriceExTax")] != DBNull.Value)
                                {
                                    quoteSubLineRecord.totalPriceExTax = Convert.ToDecimal(dr[dataLinesExport.getDataMappingFieldAlias("totalPriceExTax")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("totalPriceIncTax") && dr[dataLinesExport.getDataMappingFieldAlias("totalPriceIncTax")] != DBNull.Value)
                                {
                                    quoteSubLineRecord.totalPriceIncTax = Convert.ToDecimal(dr[dataLinesExport.getDataMappingFieldAlias("totalPriceIncTax")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("totalPriceTax") && dr[dataLinesExport.getDataMappingFieldAlias("totalPriceTax")] != DBNull.Value)
                                {
                                    quoteSubLineRecord.totalPriceTax = Convert.ToDecimal(dr[dataLinesExport.getDataMappingFieldAlias("totalPriceTax")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("unit") && dr[dataLinesExport.getDataMappingFieldAlias("unit")] != DBNull.Value)
                                {
                                    quoteSubLineRecord.unit = dr[dataLinesExport.getDataMappingFieldAlias("unit")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("priceExTax") && dr[dataLinesExport.getDataMappingFieldAlias("priceExTax")] != DBNull.Value)
                                {
                                    quoteSubLineRecord.priceExTax = Convert.ToDecimal(dr[dataLinesExport.getDataMappingFieldAlias("priceExTax")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("priceIncTax") && dr[dataLinesExport.getDataMappingFieldAlias("priceIncTax")] != DBNull.Value)
                                {
                                    quoteSubLineRecord.priceIncTax = Convert.ToDecimal(dr[dataLinesExport.getDataMappingFieldAlias("priceIncTax")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("priceTax") && dr[dataLinesExport.getDataMappingFieldAlias("priceTax")] != DBNull.Value)
                                {
                                    quoteSubLineRecord.priceTax = Convert.ToDecimal(dr[dataLinesExport.getDataMappingFieldAlias("priceTax")]);
                                }
                                // taxCodeRatePercent is read only for quote lines, as a decimal. A
                                // column value of 10 becomes 10m; the code does not rescale it.
                                if (dataLinesExport.exportFieldMap.ContainsKey("taxCodeRatePercent") && dr[dataLinesExport.getDataMappingFieldAlias("taxCodeRatePercent")] != DBNull.Value)
                                {
                                    quoteSubLineRecord.taxCodeRatePercent = Convert.ToDecimal(dr[dataLinesExport.getDataMappingFieldAlias("taxCodeRatePercent")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("language") && dr[dataLinesExport.getDataMappingFieldAlias("language")] != DBNull.Value)
                                {
                                    quoteSubLineRecord.language = dr[dataLinesExport.getDataMappingFieldAlias("language")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("referenceLineCode") && dr[dataLinesExport.getDataMappingFieldAlias("referenceLineCode")] != DBNull.Value)
                                {
                                    quoteSubLineRecord.referenceLineCode = dr[dataLinesExport.getDataMappingFieldAlias("referenceLineCode")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("referenceLineItemCode") && dr[dataLinesExport.getDataMappingFieldAlias("referenceLineItemCode")] != DBNull.Value)
                                {
                                    quoteSubLineRecord.referenceLineItemCode = dr[dataLinesExport.getDataMappingFieldAlias("referenceLineItemCode")].ToString();
                                }

                                // The quote line is added after its fields are set.
                                quoteSubLineRecords.Add(quoteSubLineRecord);
                            }

                            // The column list config is added under "dataFields" from the header
                            // mapping.
                            documentConfigs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
                            // The quote's lines array is set from the collected rows.
                            quoteSubRecord.lines = quoteSubLineRecords.ToArray();
                            isSuccess = true;

                            // This message with code 1 and the lines query is replaced in the
                            // final block.
                            esDocument.message = Adaptor.setDataExportMessage(
                                                            adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME,
                                                            "Customer Account Enquiry",
                                                            1, connectionQuery, DATA_SOURCE_INTERNAL_NAME);
                        }
                        catch (Exception ex)
                        {
                            // On failure, code 4 is used with the exception text and query, and
                            // the status is then set to data source processing error.
                            Adaptor.setDataExportMessage(
                                        adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME,
                                        "Customer Account Enquiry",
                                        4, ex.Message + " Query: " + connectionQuery, DATA_SOURCE_INTERNAL_NAME);
                            esDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        }

                        // The quote query's connection is closed here.
                        con.Close();
                    }
                    else
                    {
                        // The lookup result is returned when no quote was found or the lines
                        // source is not ODBC.
                        return requestDataRecord;

                    }
                }

            }
            catch (Exception ex)
            {
                // This catches everything outside the inner reader tries. That includes a null
                // account or record key, a failed cast, a failed connection open, and an exception
                // thrown by the header lookup. The message is built with code 2 from the exception
                // text.
                esDocument.message = Adaptor.setDataExportMessage(
                                            adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME,
                                            "Customer Account Enquiry",
                                            2, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                // A status set by an inner catch is overwritten here only if a later exception
                // escapes to this handler.
                esDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // This block runs only when a lines read completed. The header list and lines are then
            // moved into esDocument, replacing the starting error state.
            if (isSuccess)
            {

                // Each test pairs recordType with its own header list. When isSuccess is true, the
                // list for the branch that ran is non-null, so exactly one of these arms applies.
                if (recordType == EcommerceStandardsDocuments.ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE && dataSubRecords != null)
                {
                    // The header list always holds one invoice, so the invoice collection has
                    // length 1.
                    esDocument.invoiceRecords = dataSubRecords.ToArray();
                    // totalDataRecords counts header records, not lines. An invoice with 12 lines
                    // still gives 1.
                    esDocument.totalDataRecords = esDocument.invoiceRecords.Length;
                }
                else if (recordType == EcommerceStandardsDocuments.ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_ORDER_SALE && salesSubRecords != null)
                {
                    // The sales order list is copied into orderSaleRecords, and the count is set
                    // from it.
                    esDocument.orderSaleRecords = salesSubRecords.ToArray();
                    esDocument.totalDataRecords = esDocument.orderSaleRecords.Length;
                }
                else if (recordType == EcommerceStandardsDocuments.ESDocumentCustomerAccountEnquiry.RECORD_TYPE_BACKORDER && bKOrderSubRecords != null)
                {
                    // The back order header goes into backOrderRecords.
                    esDocument.backOrderRecords = bKOrderSubRecords.ToArray();
                    esDocument.totalDataRecords = esDocument.backOrderRecords.Length;
                }
                else if (recordType == EcommerceStandardsDocuments.ESDocumentCustomerAccountEnquiry.RECORD_TYPE_PAYMENT && paymentSubRecords != null)
                {
                    // The payment header goes into paymentRecords.
                    esDocument.paymentRecords = paymentSubRecords.ToArray();
                    esDocument.totalDataRecords = esDocument.paymentRecords.Length;
                }
                else if (recordType == EcommerceStandardsDocuments.ESDocumentCustomerAccountEnquiry.RECORD_TYPE_CREDIT && creditSubRecords != null)
                {
                    // The credit header goes into creditRecords.
                    esDocument.creditRecords = creditSubRecords.ToArray();
                    esDocument.totalDataRecords = esDocument.creditRecords.Length;
                }
                else if (recordType == EcommerceStandardsDocuments.ESDocumentCustomerAccountEnquiry.RECORD_TYPE_QUOTE && quoteSubRecords != null)
                {
                    // The quote header goes into quoteRecords.
                    esDocument.quoteRecords = quoteSubRecords.ToArray();
                    esDocument.totalDataRecords = esDocument.quoteRecords.Length;

                }


                // configs receives the dictionary holding the "dataFields" column list.
                esDocument.configs = documentConfigs;

                // Success is reported only here, after the header and its lines are in place.
                esDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;

                // This replaces the branch's message with one built from code 1 and the header
                // mapping's builtDataQuery, so the lines query text does not appear in the
                // returned message.
                esDocument.message = Adaptor.setDataExportMessage(
                                            adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME,
                                            "Customer Account Enquiry",
                                            1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
            }

            // Reached on success, after a handled failure, or when recordType matched no branch.
            // Each early return in a branch bypasses this line.
            return esDocument;
        }



    }
}
