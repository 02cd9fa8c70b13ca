/*
 * Builds a customer account enquiry document for one invoice, sales order, back order, credit,
 * payment or quote by querying the accounting data source over ODBC. The record type picks a
 * configured data mapping whose query template gets the escaped customer and record keys
 * substituted in; payments use fixed SQL instead. The first header row is copied into a single
 * record through the mapping's field aliases, with dates turned into epoch milliseconds. Invoices
 * and credits then take fallback totals from debtor transaction and history rows, credits also
 * take header details from a salesperson join, and a last query supplies the lines, whose unit
 * prices are derived from totals, quantities and an inc-tax flag. All queries share one
 * connection, and each failure stage sets its own result status.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using EcommerceStandardsDocuments;
using ConnectorLibrary;

namespace AdaptorEllanor29
{
    public partial class AdaptorEllanor29 : Adaptor
    {
        /// <summary>
        /// Takes the customer account key, a record type and the record key, and returns a document
        /// whose resultStatus and message report the outcome, so data and connection problems do
        /// not throw out of the method. For most valid types the keys are escaped with
        /// String.Replace before any try block is entered, so they must be non-null there; a null
        /// key raises NullReferenceException out of the method instead of producing an error
        /// document. A record key that matches no row still ends as a success, with no record array
        /// assigned.
        /// </summary>
        public override ESDocumentCustomerAccountEnquiry getCustomerAccountRecord(string keyCustomerAccountID, string recordType, string keyRecordID)
        {
            // Log the request.
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get customer account enquiry record for customer account ID: " + keyCustomerAccountID + " in " + CONNECTOR_INTERNAL_NAME + ".", "", MessageLogEvent.DEBUG);

            // The document to be returned
            ESDocumentCustomerAccountEnquiry esdDocumentCustomerAccount = new ESDocumentCustomerAccountEnquiry(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain a customer account enquiry account record from the accounting/ERP system. Please inform us of this issue.", null);

            // Checking variables
            bool queryResult = false;
            // Becomes true when the requested type has what its query needs. For the mapped types
            // that is a data mapping under a fixed key; payments set it unconditionally because
            // they use inline SQL. A valid type whose mapping is absent leaves this false and
            // falls through to the incorrect-configuration result, the same outcome as an unknown
            // type.
            bool isCorrectMapping = false;
            // No entries are added anywhere in this method. The empty dictionary is attached to
            // the document only when the query pass succeeds; failure results leave the document's
            // configs untouched.
            Dictionary<string, string> configs = new Dictionary<string, string>();

            // Data mapping
            AdaptorDataMapping dataMapping = null;

            // ESD Invoices
            List<ESDRecordCustomerAccountEnquiryInvoice> esdRecordInvoices = null;
            // Each record type has a list and a single record. The record is built from the first
            // header row, and the list wraps it so the document can receive a one-element array.
            // Only the pair for the requested type is ever filled; the others stay null for the
            // whole call.
            ESDRecordCustomerAccountEnquiryInvoice esdRecordInvoice = null;

            // ESD Order Sales
            List<ESDRecordCustomerAccountEnquiryOrderSale> esdRecordOrderSales = null;
            // Created only when the header query returns a row for an order sale. The line step
            // checks it for null, so an order sale with no header row never reaches the
            // line-reading loop or assigns an array to the document.
            ESDRecordCustomerAccountEnquiryOrderSale esdRecordOrderSale = null;

            // ESD Back Orders
            List<ESDRecordCustomerAccountEnquiryBackOrder> esdRecordBackOrders = null;
            // Like the order sale record, this stays null unless a back order header row was read.
            // The null check in the line step depends on that.
            ESDRecordCustomerAccountEnquiryBackOrder esdRecordBackOrder = null;

            // ESD Payments
            List<ESDRecordCustomerAccountEnquiryPayment> esdRecordPayments = null;
            // Payments are filled by column position from the inline payment query rather than
            // through a data mapping. dataMapping therefore stays null for payments, and nothing
            // on the payment path dereferences it.
            ESDRecordCustomerAccountEnquiryPayment esdRecordPayment = null;

            // ESD Credits
            List<ESDRecordCustomerAccountEnquiryCredit> esdRecordCredits = null;
            // A credit record is filled in three passes in this order. The mapping fills it first,
            // the transaction totals query then fills only the totals the mapping leaves out, and
            // finally the salesperson join overwrites the account, reference, dates, sales rep,
            // tax number and credit number.
            ESDRecordCustomerAccountEnquiryCredit esdRecordCredit = null;

            // ESD Quotes
            List<ESDRecordCustomerAccountEnquiryQuote> esdRecordQuotes = null;
            // Stays null unless a quote header row was read. The quote line block checks it before
            // adding lines or assigning the quote array.
            ESDRecordCustomerAccountEnquiryQuote esdRecordQuote = null;

            // This is the epoch for every date conversion below. DateTime subtraction compares
            // ticks and ignores Kind, so database dates of any Kind are measured as if they were
            // UTC. For example, a value exactly one day after this epoch gives a TimeSpan of
            // 86,400,000 milliseconds.
            DateTime Jan1st1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            // Only the six record type constants get past this check. Any other value goes
            // straight to the invalid-record-type result at the bottom: no SQL is built or logged
            // and no connection is opened.
            if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE || recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_ORDER_SALE || recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_BACKORDER || recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_CREDIT || recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_PAYMENT || recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_QUOTE)
            {

                // This holds the header query. It comes from the data mapping template for every
                // type except payments, which build their query inline.
                string sqlQuery = "";
                // Set only for invoices and credits. It reads transaction money columns that fill
                // header totals the mapping does not supply.
                string sqlQuery2 = "";
                // The line query. It is assigned only after a header row has been read, so an
                // empty value later means no header was found and the line step is skipped.
                string sqlQuery3 = "";

                // This is an optional column expression appended to the invoice, order sale and
                // quote line query. Only the invoice line loop reads it back, as each line's
                // referenceLineCode.
                string selectOptLineGrp = properties.getAdaptorProperty("AccountEnquiryInvoiceLineReferenceLineCodeField");
                // Compared against exactly "Y" further down. Any other value, including an unset
                // property, makes the stored unit price column count as ex-tax and the inc-tax
                // price be derived from totals or the tax rate.
                string invUnitPriceAsIncTax = properties.getAdaptorProperty("AccountEnquiryRecordLineIsUnitPriceIncTax");

                // Null or blank values are normalised to an empty string. The later
                // IsNullOrWhiteSpace checks and the optional-column concatenation then treat unset
                // and blank alike.
                if (string.IsNullOrWhiteSpace(selectOptLineGrp))
                {
                    selectOptLineGrp = "";
                }

                // Invoices run three queries: the mapped header query, the transaction totals
                // query and the invoice line query.
                if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE)
                {

                    // Reads the invoice's money columns from both the debtor transaction file and
                    // the history file, filtered to type '73' and the escaped record key. Results
                    // are read by position, so column order matters: 0 sales, 1 amount, 2 tax, 3
                    // freight, 4 to 8 the five extra charge columns, 9 levy, 10 description, 11
                    // amount minus AMTPST. UNION also drops rows identical in every column. The
                    // string is built even when the mapping below is missing, but it only runs
                    // when a header row exists.
                    sqlQuery2 = "SELECT DTRN_SALES, DTRN_AMT, DTRN_TAX, DTRN_FRGT, DTRN_EXTRA0, DTRN_EXTRA1, DTRN_EXTRA2, DTRN_EXTRA3, DTRN_EXTRA4, DTRN_LEVY, DTRN_DES, (DTRN_AMT - DTRN_AMTPST) FROM DEBTORS_TRANSACTION_FILE WHERE DTRN_TYPE='73' AND DTRN_INVNO = '" + keyRecordID.Replace("'", "''") + "' UNION SELECT DHIST_SALES, DHIST_AMT, DHIST_TAX, DHIST_FRGT, DHIST_EXTRA0, DHIST_EXTRA1, DHIST_EXTRA2, DHIST_EXTRA3, DHIST_EXTRA4, DHIST_LEVY, DHIST_DES, (DHIST_AMT - DHIST_AMTPST) FROM DEBTORS_HISTORY_FILE WHERE DHIST_TYPE='73' AND DHIST_INVNO = '" + keyRecordID.Replace("'", "''") + "'";

                    // The mapping key is a fixed string. Without it, isCorrectMapping stays false
                    // and the method reports an invalid record type even though the type passed
                    // the earlier check.
                    if (adaptorDataMappingList.ContainsKey("exportcustomeraccountrecordinvoice"))
                    {
                        // The same mapping object supplies both the query template and the field
                        // map that is later used to read each header column by alias.
                        dataMapping = adaptorDataMappingList["exportcustomeraccountrecordinvoice"];
                        isCorrectMapping = true;

                        // Get invoice data query
                        sqlQuery = dataMapping.builtDataQuery;
                        // Doubling single quotes keeps the key inside its SQL string literal. For
                        // example, a key O'Brien becomes O''Brien, which the database reads back
                        // as O'Brien.
                        sqlQuery = sqlQuery.Replace("{keyCustomerAccountID}", keyCustomerAccountID.Replace("'", "''"));
                        // recordType is not escaped because only values equal to one of the six
                        // record type constants can reach this point.
                        sqlQuery = sqlQuery.Replace("{recordType}", recordType);
                        // String.Replace substitutes every occurrence of the placeholder. A
                        // template that omits a placeholder is left unchanged, so a mapping can
                        // filter by either key, both, or neither.
                        sqlQuery = sqlQuery.Replace("{keyRecordID}", keyRecordID.Replace("'", "''"));

                        // Add export data to adaptor data array. Used for audit purposes.
                        setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 10, "SQL Query: " + sqlQuery);
                    }
                }
                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_ORDER_SALE)
                {
                    // Order sales have no totals query. Their header totals are instead increased
                    // line by line while the order lines are read.
                    if (adaptorDataMappingList.ContainsKey("exportcustomeraccountrecordordersale"))
                    {
                        dataMapping = adaptorDataMappingList["exportcustomeraccountrecordordersale"];
                        isCorrectMapping = true;

                        // Get order sale data query
                        sqlQuery = dataMapping.builtDataQuery;
                        // The same substitution and escaping as for invoices. These three
                        // placeholders are the only values this method inserts into a mapping
                        // query.
                        sqlQuery = sqlQuery.Replace("{keyCustomerAccountID}", keyCustomerAccountID.Replace("'", "''"));
                        sqlQuery = sqlQuery.Replace("{recordType}", recordType);
                        sqlQuery = sqlQuery.Replace("{keyRecordID}", keyRecordID.Replace("'", "''"));

                        // Add export data to adaptor data array. Used for audit purposes.
                        setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 10, "SQL Query: " + sqlQuery);
                    }
                }
                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_BACKORDER)
                {
                    // The back order mapping key ends in "orderback". The lookup must match this
                    // string as written for back orders to be served.
                    if (adaptorDataMappingList.ContainsKey("exportcustomeraccountrecordorderback"))
                    {
                        dataMapping = adaptorDataMappingList["exportcustomeraccountrecordorderback"];
                        isCorrectMapping = true;

                        // Get back order data query
                        sqlQuery = dataMapping.builtDataQuery;
                        sqlQuery = sqlQuery.Replace("{keyCustomerAccountID}", keyCustomerAccountID.Replace("'", "''"));
                        sqlQuery = sqlQuery.Replace("{recordType}", recordType);
                        sqlQuery = sqlQuery.Replace("{keyRecordID}", keyRecordID.Replace("'", "''"));

                        // Add export data to adaptor data array. Used for audit purposes.
                        setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 10, "SQL Query: " + sqlQuery);
                    }
                }
                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_CREDIT)
                {
                    // The same two files and column layout as the invoice totals query, filtered
                    // to type '67'. The amount column and the computed column are negated. For
                    // example, DTRN_AMT -110 gives 110 in column 1, and with DTRN_AMTPST -50
                    // column 11 gives (-110 - -50) * -1 = 60.
                    sqlQuery2 = "SELECT DTRN_SALES, (DTRN_AMT * -1), DTRN_TAX, DTRN_FRGT, DTRN_EXTRA0, DTRN_EXTRA1, DTRN_EXTRA2, DTRN_EXTRA3, DTRN_EXTRA4, DTRN_LEVY, DTRN_DES, (DTRN_AMT - DTRN_AMTPST) * -1 FROM DEBTORS_TRANSACTION_FILE WHERE DTRN_TYPE='67' AND DTRN_INVNO = '" + keyRecordID.Replace("'", "''") + "' UNION SELECT DHIST_SALES, (DHIST_AMT * -1), DHIST_TAX, DHIST_FRGT, DHIST_EXTRA0, DHIST_EXTRA1, DHIST_EXTRA2, DHIST_EXTRA3, DHIST_EXTRA4, DHIST_LEVY, DHIST_DES, (DHIST_AMT - DHIST_AMTPST) * -1 FROM DEBTORS_HISTORY_FILE WHERE DHIST_TYPE='67' AND DHIST_INVNO = '" + keyRecordID.Replace("'", "''") + "'";
                    // The credit mapping supplies the header query and field map. The totals query
                    // above runs only if this mapping exists and a header row is found.
                    if (adaptorDataMappingList.ContainsKey("exportcustomeraccountrecordcredit"))
                    {
                        dataMapping = adaptorDataMappingList["exportcustomeraccountrecordcredit"];
                        isCorrectMapping = true;

                        // Get credit data query
                        sqlQuery = dataMapping.builtDataQuery;
                        sqlQuery = sqlQuery.Replace("{keyCustomerAccountID}", keyCustomerAccountID.Replace("'", "''"));
                        sqlQuery = sqlQuery.Replace("{recordType}", recordType);
                        sqlQuery = sqlQuery.Replace("{keyRecordID}", keyRecordID.Replace("'", "''"));

                        // Add export data to adaptor data array. Used for audit purposes.
                        setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 10, "SQL Query: " + sqlQuery);
                    }
                }
                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_PAYMENT)
                {
                    // No mapping is needed, so payments always proceed. The inline query returns,
                    // by position: 0 a literal 'T' or 'H' marking the transaction or history file,
                    // 1 PSTTO, 2 invoice number, 3 cheque, 4 date, 5 description, 6 amount
                    // negated, 7 type, 8 debtor number. The header reader and the later line query
                    // depend on this order.
                    isCorrectMapping = true;

                    // Have to query manually for payments
                    sqlQuery = "SELECT 'T', DTRN_PSTTO, DTRN_INVNO, DTRN_CHEQUE, DTRN_DATE, DTRN_DES, DTRN_AMT * -1, DTRN_TYPE, DTRN_DBTNO FROM DEBTORS_TRANSACTION_FILE WHERE DTRN_TYPE = '80' AND DTRN_INVNO='" + keyRecordID.Replace("'", "''") + "' UNION SELECT 'H', DHIST_PSTTO, DHIST_INVNO, DHIST_CHEQUE, DHIST_DATE, DHIST_DES, DHIST_AMT * -1, DHIST_TYPE, DHIST_DBTNO FROM DEBTORS_HISTORY_FILE WHERE DHIST_TYPE = '80' AND DHIST_INVNO='" + keyRecordID.Replace("'", "''") + "'";

                    // Add export data to adaptor data array. Used for audit purposes.
                    setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 10, "SQL Query: " + sqlQuery);
                }
                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_QUOTE)
                {
                    // Quotes, like order sales, get no totals query. Their header totals are built
                    // up from the quote line totals.
                    if (adaptorDataMappingList.ContainsKey("exportcustomeraccountrecordquote"))
                    {
                        dataMapping = adaptorDataMappingList["exportcustomeraccountrecordquote"];
                        isCorrectMapping = true;

                        // Get quote data query
                        sqlQuery = dataMapping.builtDataQuery;
                        sqlQuery = sqlQuery.Replace("{keyCustomerAccountID}", keyCustomerAccountID.Replace("'", "''"));
                        sqlQuery = sqlQuery.Replace("{recordType}", recordType);
                        sqlQuery = sqlQuery.Replace("{keyRecordID}", keyRecordID.Replace("'", "''"));

                        // Add export data to adaptor data array. Used for audit purposes.
                        setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 10, "SQL Query: " + sqlQuery);
                    }
                }

                // Every connection, query and record build happens inside this block. When it is
                // false, the type was valid but had no mapping, and the configuration error below
                // is returned.
                if (isCorrectMapping)
                {
                    // The outer try catches failures to create, open or close the connection. The
                    // inner try catches failures while querying and building records, so the two
                    // kinds of failure report different result statuses.
                    try
                    {
                        // Log the request.
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Attempting to obtain customer account enquiry " + recordType + " record data from " + CONNECTOR_INTERNAL_NAME + " data source.", "SQL Query: " + sqlQuery, MessageLogEvent.DEBUG);

                        // The ODBC connection string is assembled from three adaptor properties:
                        // DSN name, user and password. A missing or wrong DSN makes Open throw,
                        // and the outer catch turns that into the connection-missing result.
                        string connectionString = "dsn=" + properties.getAdaptorProperty("DataSourceName") + ";UID=" + properties.getAdaptorProperty("DataSourceUser") + ";PWD=" + properties.getAdaptorProperty("DataSourcePass");
                        OdbcConnection connection = new OdbcConnection(connectionString);
                        // This first command runs the header query. The same variable is later
                        // reassigned to the totals and line queries on the same connection.
                        OdbcCommand command = new OdbcCommand(sqlQuery, connection);

                        // Open sits outside the inner try. An unreachable data source therefore
                        // lands in the outer catch with
                        // RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING rather than in the
                        // processing-error branch.
                        connection.Open();
                        try
                        {
                            // The invoice list is created here for every record type, while the
                            // other lists are created only inside their own branches once a header
                            // row exists.
                            esdRecordInvoices = new List<ESDRecordCustomerAccountEnquiryInvoice>();
                            // This header reader stays open while the totals and credit queries
                            // run. For payments it is read again after the record is built, before
                            // being closed.
                            OdbcDataReader reader = command.ExecuteReader();

                            // Only the first header row is used. Further rows, such as a second
                            // match from the history half of a UNION, are ignored. With no row, no
                            // record is built, sqlQuery3 stays empty, and the method still ends as
                            // a success with no records.
                            if (reader.Read())
                            {

                                // This takes the recordLinkID value from the header row and is
                                // used as the link key in the invoice, order sale, quote and back
                                // order line queries. It stays empty when the mapping lacks
                                // recordLinkID, and the line query then matches an empty link.
                                string recordId = "";

                                // Each branch copies the header row into its own record type.
                                // Payments read fixed column positions; every other type goes
                                // through the mapping's field aliases.
                                if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE)
                                {
                                    // The record is added to the list before any field is read. If
                                    // a conversion fails part-way, the inner catch reports a
                                    // processing error, and the invoice array is never attached to
                                    // the document.
                                    esdRecordInvoice = new ESDRecordCustomerAccountEnquiryInvoice();
                                    esdRecordInvoices.Add(esdRecordInvoice);

                                    // This pattern repeats for every mapped field. The field is
                                    // read only if the mapping lists it, using its alias as the
                                    // result column name, and a database null leaves the property
                                    // at its default. An alias missing from the result set makes
                                    // the reader's name indexer throw IndexOutOfRangeException,
                                    // which the inner catch reports as a processing error.
                                    if (dataMapping.exportFieldMap.ContainsKey("keyCustomerAccountID") && reader[dataMapping.getDataMappingFieldAlias("keyCustomerAccountID")] != DBNull.Value) { esdRecordInvoice.keyCustomerAccountID = reader[dataMapping.getDataMappingFieldAlias("keyCustomerAccountID")].ToString(); }
                                    // The link value goes into the local recordId, not onto the
                                    // record, because it is only needed to build the line query.
                                    if (dataMapping.exportFieldMap.ContainsKey("recordLinkID") && reader[dataMapping.getDataMappingFieldAlias("recordLinkID")] != DBNull.Value) { recordId = reader[dataMapping.getDataMappingFieldAlias("recordLinkID")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("referenceNumber") && reader[dataMapping.getDataMappingFieldAlias("referenceNumber")] != DBNull.Value) { esdRecordInvoice.referenceNumber = reader[dataMapping.getDataMappingFieldAlias("referenceNumber")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("invoiceID") && reader[dataMapping.getDataMappingFieldAlias("invoiceID")] != DBNull.Value) { esdRecordInvoice.invoiceID = reader[dataMapping.getDataMappingFieldAlias("invoiceID")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("referenceType") && reader[dataMapping.getDataMappingFieldAlias("referenceType")] != DBNull.Value) { esdRecordInvoice.referenceType = reader[dataMapping.getDataMappingFieldAlias("referenceType")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("keyInvoiceID") && reader[dataMapping.getDataMappingFieldAlias("keyInvoiceID")] != DBNull.Value) { esdRecordInvoice.keyInvoiceID = reader[dataMapping.getDataMappingFieldAlias("keyInvoiceID")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("referenceKeyID") && reader[dataMapping.getDataMappingFieldAlias("referenceKeyID")] != DBNull.Value) { esdRecordInvoice.referenceKeyID = reader[dataMapping.getDataMappingFieldAlias("referenceKeyID")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("customerAccountCode") && reader[dataMapping.getDataMappingFieldAlias("customerAccountCode")] != DBNull.Value) { esdRecordInvoice.customerAccountCode = reader[dataMapping.getDataMappingFieldAlias("customerAccountCode")].ToString(); }

                                    // Dates come in two shapes. A DateTime column is converted to
                                    // milliseconds since the epoch; any other value is taken as an
                                    // epoch-millisecond number already.
                                    if (dataMapping.exportFieldMap.ContainsKey("invoiceDate") && reader[dataMapping.getDataMappingFieldAlias("invoiceDate")] != DBNull.Value)
                                    {
                                        if (reader[dataMapping.getDataMappingFieldAlias("invoiceDate")] is DateTime)
                                        {
                                            // For example, a DateTime exactly one hour after the
                                            // epoch gives a TimeSpan of 3,600,000 milliseconds,
                                            // which is then stored as a long.
                                            TimeSpan currentTime = Convert.ToDateTime(reader[dataMapping.getDataMappingFieldAlias("invoiceDate")]) - Jan1st1970;
                                            // The cast to long truncates any fractional
                                            // milliseconds, and dates before the epoch become
                                            // negative values.
                                            esdRecordInvoice.invoiceDate = (long)currentTime.TotalMilliseconds;
                                        }
                                        else
                                        {
                                            // A numeric column is stored as-is. A string that does
                                            // not parse as a 64-bit integer throws
                                            // FormatException, and the inner catch then fails the
                                            // whole request.
                                            esdRecordInvoice.invoiceDate = Convert.ToInt64(reader[dataMapping.getDataMappingFieldAlias("invoiceDate")]);
                                        }
                                    }

                                    if (dataMapping.exportFieldMap.ContainsKey("invoiceNumber") && reader[dataMapping.getDataMappingFieldAlias("invoiceNumber")] != DBNull.Value) { esdRecordInvoice.invoiceNumber = reader[dataMapping.getDataMappingFieldAlias("invoiceNumber")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("billingAddress1") && reader[dataMapping.getDataMappingFieldAlias("billingAddress1")] != DBNull.Value) { esdRecordInvoice.billingAddress1 = reader[dataMapping.getDataMappingFieldAlias("billingAddress1")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("billingAddress2") && reader[dataMapping.getDataMappingFieldAlias("billingAddress2")] != DBNull.Value) { esdRecordInvoice.billingAddress2 = reader[dataMapping.getDataMappingFieldAlias("billingAddress2")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("billingAddress3") && reader[dataMapping.getDataMappingFieldAlias("billingAddress3")] != DBNull.Value) { esdRecordInvoice.billingAddress3 = reader[dataMapping.getDataMappingFieldAlias("billingAddress3")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("billingCountry") && reader[dataMapping.getDataMappingFieldAlias("billingCountry")] != DBNull.Value) { esdRecordInvoice.billingCountry = reader[dataMapping.getDataMappingFieldAlias("billingCountry")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("billingStateProvince") && reader[dataMapping.getDataMappingFieldAlias("billingStateProvince")] != DBNull.Value) { esdRecordInvoice.billingStateProvince = reader[dataMapping.getDataMappingFieldAlias("billingStateProvince")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("comment") && reader[dataMapping.getDataMappingFieldAlias("comment")] != DBNull.Value) { esdRecordInvoice.comment = reader[dataMapping.getDataMappingFieldAlias("comment")].ToString(); }
                                    // creationDate uses the same two-way handling as invoiceDate:
                                    // DateTime columns become epoch milliseconds and anything else
                                    // is taken as a number.
                                    if (dataMapping.exportFieldMap.ContainsKey("creationDate") && reader[dataMapping.getDataMappingFieldAlias("creationDate")] != DBNull.Value)
                                    {
                                        if (reader[dataMapping.getDataMappingFieldAlias("creationDate")] is DateTime)
                                        {
                                            TimeSpan currentTime = Convert.ToDateTime(reader[dataMapping.getDataMappingFieldAlias("creationDate")]) - Jan1st1970;
                                            esdRecordInvoice.creationDate = (long)currentTime.TotalMilliseconds;
                                        }
                                        else
                                        {
                                            esdRecordInvoice.creationDate = Convert.ToInt64(reader[dataMapping.getDataMappingFieldAlias("creationDate")]);
                                        }
                                    }

                                    // The currency comes from the mapping when it is mapped and
                                    // non-null. Otherwise it falls back to the company ISO
                                    // currency property, so an invoice header always carries some
                                    // currency value.
                                    if (dataMapping.exportFieldMap.ContainsKey("currencyCode") && reader[dataMapping.getDataMappingFieldAlias("currencyCode")] != DBNull.Value)
                                    {
                                        esdRecordInvoice.currencyCode = reader[dataMapping.getDataMappingFieldAlias("currencyCode")].ToString();
                                    }
                                    else
                                    {
                                        // The same CompanyCurrencyISOCode property is used for
                                        // every line currency below, so headers without a mapped
                                        // currency and their lines agree.
                                        esdRecordInvoice.currencyCode = properties.getAdaptorProperty("CompanyCurrencyISOCode");
                                    }

                                    if (dataMapping.exportFieldMap.ContainsKey("customerReference") && reader[dataMapping.getDataMappingFieldAlias("customerReference")] != DBNull.Value) { esdRecordInvoice.customerReference = reader[dataMapping.getDataMappingFieldAlias("customerReference")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("deliveryAddress1") && reader[dataMapping.getDataMappingFieldAlias("deliveryAddress1")] != DBNull.Value) { esdRecordInvoice.deliveryAddress1 = reader[dataMapping.getDataMappingFieldAlias("deliveryAddress1")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("deliveryAddress2") && reader[dataMapping.getDataMappingFieldAlias("deliveryAddress2")] != DBNull.Value) { esdRecordInvoice.deliveryAddress2 = reader[dataMapping.getDataMappingFieldAlias("deliveryAddress2")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("deliveryAddress3") && reader[dataMapping.getDataMappingFieldAlias("deliveryAddress3")] != DBNull.Value) { esdRecordInvoice.deliveryAddress3 = reader[dataMapping.getDataMappingFieldAlias("deliveryAddress3")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("deliveryCountry") && reader[dataMapping.getDataMappingFieldAlias("deliveryCountry")] != DBNull.Value) { esdRecordInvoice.deliveryCountry = reader[dataMapping.getDataMappingFieldAlias("deliveryCountry")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("deliveryStateProvince") && reader[dataMapping.getDataMappingFieldAlias("deliveryStateProvince")] != DBNull.Value) { esdRecordInvoice.deliveryStateProvince = reader[dataMapping.getDataMappingFieldAlias("deliveryStateProvince")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("deliveryContact") && reader[dataMapping.getDataMappingFieldAlias("deliveryContact")] != DBNull.Value) { esdRecordInvoice.deliveryContact = reader[dataMapping.getDataMappingFieldAlias("deliveryContact")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("deliveryOrgName") && reader[dataMapping.getDataMappingFieldAlias("deliveryOrgName")] != DBNull.Value) { esdRecordInvoice.deliveryOrgName = reader[dataMapping.getDataMappingFieldAlias("deliveryOrgName")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("deliveryCountryCodeISO2") && reader[dataMapping.getDataMappingFieldAlias("deliveryCountryCodeISO2")] != DBNull.Value) { esdRecordInvoice.deliveryCountryCodeISO2 = reader[dataMapping.getDataMappingFieldAlias("deliveryCountryCodeISO2")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("deliveryCountryCodeISO3") && reader[dataMapping.getDataMappingFieldAlias("deliveryCountryCodeISO3")] != DBNull.Value) { esdRecordInvoice.deliveryCountryCodeISO3 = reader[dataMapping.getDataMappingFieldAlias("deliveryCountryCodeISO3")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("deliveryPostcode") && reader[dataMapping.getDataMappingFieldAlias("deliveryPostcode")] != DBNull.Value) { esdRecordInvoice.deliveryPostcode = reader[dataMapping.getDataMappingFieldAlias("deliveryPostcode")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("deliveryPurchaseOrderCode") && reader[dataMapping.getDataMappingFieldAlias("deliveryPurchaseOrderCode")] != DBNull.Value) { esdRecordInvoice.deliveryPostcode = reader[dataMapping.getDataMappingFieldAlias("deliveryPurchaseOrderCode")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("billingContact") && reader[dataMapping.getDataMappingFieldAlias("billingContact")] != DBNull.Value) { esdRecordInvoice.billingContact = reader[dataMapping.getDataMappingFieldAlias("billingContact")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("billingOrgName") && reader[dataMapping.getDataMappingFieldAlias("billingOrgName")] != DBNull.Value) { esdRecordInvoice.billingOrgName = reader[dataMapping.getDataMappingFieldAlias("billingOrgName")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("billingCountryCodeISO2") && reader[dataMapping.getDataMappingFieldAlias("billingCountryCodeISO2")] != DBNull.Value) { esdRecordInvoice.billingCountryCodeISO2 = reader[dataMapping.getDataMappingFieldAlias("billingCountryCodeISO2")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("billingCountryCodeISO3") && reader[dataMapping.getDataMappingFieldAlias("billingCountryCodeISO3")] != DBNull.Value) { esdRecordInvoice.billingCountryCodeISO3 = reader[dataMapping.getDataMappingFieldAlias("billingCountryCodeISO3")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("billingPostcode") && reader[dataMapping.getDataMappingFieldAlias("billingPostcode")] != DBNull.Value) { esdRecordInvoice.billingPostcode = reader[dataMapping.getDataMappingFieldAlias("billingPostcode")].ToString(); }

                                    if (dataMapping.exportFieldMap.ContainsKey("expectedDeliveryDate") && reader[dataMapping.getDataMappingFieldAlias("expectedDeliveryDate")] != DBNull.Value)
                                    {
                                        if (reader[dataMapping.getDataMappingFieldAlias("expectedDeliveryDate")] is DateTime)
                                        {
                                            TimeSpan currentTime = Convert.ToDateTime(reader[dataMapping.getDataMappingFieldAlias("expectedDeliveryDate")]) - Jan1st1970;
                                            esdRecordInvoice.expectedDeliveryDate = (long)currentTime.TotalMilliseconds;
                                        }
                                        else
                                        {
                                            esdRecordInvoice.expectedDeliveryDate = Convert.ToInt64(reader[dataMapping.getDataMappingFieldAlias("expectedDeliveryDate")]);
                                        }
                                    }

                                    if (dataMapping.exportFieldMap.ContainsKey("deliveredDate") && reader[dataMapping.getDataMappingFieldAlias("deliveredDate")] != DBNull.Value)
                                    {
                                        if (reader[dataMapping.getDataMappingFieldAlias("deliveredDate")] is DateTime)
                                        {
                                            TimeSpan currentTime = Convert.ToDateTime(reader[dataMapping.getDataMappingFieldAlias("deliveredDate")]) - Jan1st1970;
                                            esdRecordInvoice.deliveredDate = (long)currentTime.TotalMilliseconds;
                                        }
                                        else
                                        {
                                            esdRecordInvoice.deliveredDate = Convert.ToInt64(reader[dataMapping.getDataMappingFieldAlias("deliveredDate")]);
                                        }
                                    }

                                    if (dataMapping.exportFieldMap.ContainsKey("freightCarrierCode") && reader[dataMapping.getDataMappingFieldAlias("freightCarrierCode")] != DBNull.Value) { esdRecordInvoice.freightCarrierCode = reader[dataMapping.getDataMappingFieldAlias("freightCarrierCode")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("freightCarrierName") && reader[dataMapping.getDataMappingFieldAlias("freightCarrierName")] != DBNull.Value) { esdRecordInvoice.freightCarrierName = reader[dataMapping.getDataMappingFieldAlias("freightCarrierName")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("freightSystemRefCode") && reader[dataMapping.getDataMappingFieldAlias("freightSystemRefCode")] != DBNull.Value) { esdRecordInvoice.freightSystemRefCode = reader[dataMapping.getDataMappingFieldAlias("freightSystemRefCode")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("freightCarrierConsignCode") && reader[dataMapping.getDataMappingFieldAlias("freightCarrierConsignCode")] != DBNull.Value) { esdRecordInvoice.freightCarrierConsignCode = reader[dataMapping.getDataMappingFieldAlias("freightCarrierConsignCode")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("freightCarrierTrackingCode") && reader[dataMapping.getDataMappingFieldAlias("freightCarrierTrackingCode")] != DBNull.Value) { esdRecordInvoice.freightCarrierTrackingCode = reader[dataMapping.getDataMappingFieldAlias("freightCarrierTrackingCode")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("freightCarrierServiceCode") && reader[dataMapping.getDataMappingFieldAlias("freightCarrierServiceCode")] != DBNull.Value) { esdRecordInvoice.freightCarrierServiceCode = reader[dataMapping.getDataMappingFieldAlias("freightCarrierServiceCode")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("freightCarrierAccountCode") && reader[dataMapping.getDataMappingFieldAlias("freightCarrierAccountCode")] != DBNull.Value) { esdRecordInvoice.freightCarrierAccountCode = reader[dataMapping.getDataMappingFieldAlias("freightCarrierAccountCode")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("description") && reader[dataMapping.getDataMappingFieldAlias("description")] != DBNull.Value) { esdRecordInvoice.description = reader[dataMapping.getDataMappingFieldAlias("description")].ToString(); }

                                    if (dataMapping.exportFieldMap.ContainsKey("dueDate") && reader[dataMapping.getDataMappingFieldAlias("dueDate")] != DBNull.Value)
                                    {
                                        if (reader[dataMapping.getDataMappingFieldAlias("dueDate")] is DateTime)
                                        {
                                            TimeSpan currentTime = Convert.ToDateTime(reader[dataMapping.getDataMappingFieldAlias("dueDate")]) - Jan1st1970;
                                            esdRecordInvoice.dueDate = (long)currentTime.TotalMilliseconds;
                                        }
                                        else
                                        {
                                            esdRecordInvoice.dueDate = Convert.ToInt64(reader[dataMapping.getDataMappingFieldAlias("dueDate")]);
                                        }
                                    }

                                    if (dataMapping.exportFieldMap.ContainsKey("language") && reader[dataMapping.getDataMappingFieldAlias("language")] != DBNull.Value) { esdRecordInvoice.language = reader[dataMapping.getDataMappingFieldAlias("language")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("locationCode") && reader[dataMapping.getDataMappingFieldAlias("locationCode")] != DBNull.Value) { esdRecordInvoice.locationCode = reader[dataMapping.getDataMappingFieldAlias("locationCode")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("keyLocationID") && reader[dataMapping.getDataMappingFieldAlias("keyLocationID")] != DBNull.Value) { esdRecordInvoice.keyLocationID = reader[dataMapping.getDataMappingFieldAlias("keyLocationID")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("locationLabel") && reader[dataMapping.getDataMappingFieldAlias("locationLabel")] != DBNull.Value) { esdRecordInvoice.locationLabel = reader[dataMapping.getDataMappingFieldAlias("locationLabel")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("locationType") && reader[dataMapping.getDataMappingFieldAlias("locationType")] != DBNull.Value) { esdRecordInvoice.locationType = reader[dataMapping.getDataMappingFieldAlias("locationType")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("salesRepCode") && reader[dataMapping.getDataMappingFieldAlias("salesRepCode")] != DBNull.Value) { esdRecordInvoice.salesRepCode = reader[dataMapping.getDataMappingFieldAlias("salesRepCode")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("salesRepName") && reader[dataMapping.getDataMappingFieldAlias("salesRepName")] != DBNull.Value) { esdRecordInvoice.salesRepName = reader[dataMapping.getDataMappingFieldAlias("salesRepName")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("taxNumber") && reader[dataMapping.getDataMappingFieldAlias("taxNumber")] != DBNull.Value) { esdRecordInvoice.taxNumber = reader[dataMapping.getDataMappingFieldAlias("taxNumber")].ToString(); }
                                    // Convert.ToDecimal accepts numeric columns directly. A string
                                    // column is parsed with the current culture, so a value whose
                                    // decimal separator does not match that culture can misparse
                                    // or throw.
                                    if (dataMapping.exportFieldMap.ContainsKey("taxRate") && reader[dataMapping.getDataMappingFieldAlias("taxRate")] != DBNull.Value) { esdRecordInvoice.taxRate = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("taxRate")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalDiscountsExTax") && reader[dataMapping.getDataMappingFieldAlias("totalDiscountsExTax")] != DBNull.Value) { esdRecordInvoice.totalDiscountsExTax = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("totalDiscountsExTax")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalDiscountsIncTax") && reader[dataMapping.getDataMappingFieldAlias("totalDiscountsIncTax")] != DBNull.Value) { esdRecordInvoice.totalDiscountsIncTax = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("totalDiscountsIncTax")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalExTax") && reader[dataMapping.getDataMappingFieldAlias("totalExTax")] != DBNull.Value) { esdRecordInvoice.totalExTax = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("totalExTax")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalExtraChargesExTax") && reader[dataMapping.getDataMappingFieldAlias("totalExtraChargesExTax")] != DBNull.Value) { esdRecordInvoice.totalExtraChargesExTax = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("totalExtraChargesExTax")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalExtraChargesIncTax") && reader[dataMapping.getDataMappingFieldAlias("totalExtraChargesIncTax")] != DBNull.Value) { esdRecordInvoice.totalExtraChargesIncTax = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("totalExtraChargesIncTax")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalFreightExTax") && reader[dataMapping.getDataMappingFieldAlias("totalFreightExTax")] != DBNull.Value) { esdRecordInvoice.totalFreightExTax = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("totalFreightExTax")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalFreightIncTax") && reader[dataMapping.getDataMappingFieldAlias("totalFreightIncTax")] != DBNull.Value) { esdRecordInvoice.totalFreightIncTax = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("totalFreightIncTax")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalIncTax") && reader[dataMapping.getDataMappingFieldAlias("totalIncTax")] != DBNull.Value) { esdRecordInvoice.totalIncTax = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("totalIncTax")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalLeviesExTax") && reader[dataMapping.getDataMappingFieldAlias("totalLeviesExTax")] != DBNull.Value) { esdRecordInvoice.totalLeviesExTax = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("totalLeviesExTax")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalLeviesIncTax") && reader[dataMapping.getDataMappingFieldAlias("totalLeviesIncTax")] != DBNull.Value) { esdRecordInvoice.totalLeviesIncTax = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("totalLeviesIncTax")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalPaid") && reader[dataMapping.getDataMappingFieldAlias("totalPaid")] != DBNull.Value) { esdRecordInvoice.totalPaid = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("totalPaid")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalQuantity") && reader[dataMapping.getDataMappingFieldAlias("totalQuantity")] != DBNull.Value) { esdRecordInvoice.totalQuantity = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("totalQuantity")]); }
                                    // Mapped totals set here can be replaced for invoices only by
                                    // fields the mapping does not list. The totals query below
                                    // checks the same field map before writing.
                                    if (dataMapping.exportFieldMap.ContainsKey("totalTax") && reader[dataMapping.getDataMappingFieldAlias("totalTax")] != DBNull.Value) { esdRecordInvoice.totalTax = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("totalTax")]); }

                                    // This is a calculated field and therefore may or may not exist in the field mappings.
                                    if (dataMapping.exportFieldMap.ContainsKey("balance") && reader[dataMapping.getDataMappingFieldAlias("balance")] != DBNull.Value) { esdRecordInvoice.balance = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("balance")]); }

                                }
                                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_ORDER_SALE)
                                {
                                    
                                    // The order sale list is created only on this path, unlike the
                                    // invoice list, which exists before the header read.
                                    esdRecordOrderSales = new List<ESDRecordCustomerAccountEnquiryOrderSale>();
                                    esdRecordOrderSale = new ESDRecordCustomerAccountEnquiryOrderSale();
                                    esdRecordOrderSales.Add(esdRecordOrderSale);

                                    if (dataMapping.exportFieldMap.ContainsKey("keyCustomerAccountID") && reader[dataMapping.getDataMappingFieldAlias("keyCustomerAccountID")] != DBNull.Value) { esdRecordOrderSale.keyCustomerAccountID = reader[dataMapping.getDataMappingFieldAlias("keyCustomerAccountID")].ToString(); }
                                    // For order sales the link value also keys the invoice line
                                    // file query, because order sale lines are read from the same
                                    // DEBTORS_INVOICE_LINE_FILE as invoice lines.
                                    if (dataMapping.exportFieldMap.ContainsKey("recordLinkID") && reader[dataMapping.getDataMappingFieldAlias("recordLinkID")] != DBNull.Value) { recordId = reader[dataMapping.getDataMappingFieldAlias("recordLinkID")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("referenceNumber") && reader[dataMapping.getDataMappingFieldAlias("referenceNumber")] != DBNull.Value) { esdRecordOrderSale.referenceNumber = reader[dataMapping.getDataMappingFieldAlias("referenceNumber")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("orderID") && reader[dataMapping.getDataMappingFieldAlias("orderID")] != DBNull.Value) { esdRecordOrderSale.orderID = reader[dataMapping.getDataMappingFieldAlias("orderID")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("referenceType") && reader[dataMapping.getDataMappingFieldAlias("referenceType")] != DBNull.Value) { esdRecordOrderSale.referenceType = reader[dataMapping.getDataMappingFieldAlias("referenceType")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("keyOrderSaleID") && reader[dataMapping.getDataMappingFieldAlias("keyOrderSaleID")] != DBNull.Value) { esdRecordOrderSale.keyOrderSaleID = reader[dataMapping.getDataMappingFieldAlias("keyOrderSaleID")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("referenceKeyID") && reader[dataMapping.getDataMappingFieldAlias("referenceKeyID")] != DBNull.Value) { esdRecordOrderSale.referenceKeyID = reader[dataMapping.getDataMappingFieldAlias("referenceKeyID")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("customerAccountCode") && reader[dataMapping.getDataMappingFieldAlias("customerAccountCode")] != DBNull.Value) { esdRecordOrderSale.customerAccountCode = reader[dataMapping.getDataMappingFieldAlias("customerAccountCode")].ToString(); }

                                    // orderDate uses the same DateTime-or-number conversion as the
                                    // invoice dates.
                                    if (dataMapping.exportFieldMap.ContainsKey("orderDate") && reader[dataMapping.getDataMappingFieldAlias("orderDate")] != DBNull.Value)
                                    {
                                        if (reader[dataMapping.getDataMappingFieldAlias("orderDate")] is DateTime)
                                        {
                                            TimeSpan currentTime = Convert.ToDateTime(reader[dataMapping.getDataMappingFieldAlias("orderDate")]) - Jan1st1970;
                                            esdRecordOrderSale.orderDate = (long)currentTime.TotalMilliseconds;
                                        }
                                        else
                                        {
                                            esdRecordOrderSale.orderDate = Convert.ToInt64(reader[dataMapping.getDataMappingFieldAlias("orderDate")]);
                                        }
                                    }

                                    if (dataMapping.exportFieldMap.ContainsKey("orderNumber") && reader[dataMapping.getDataMappingFieldAlias("orderNumber")] != DBNull.Value) { esdRecordOrderSale.orderNumber = reader[dataMapping.getDataMappingFieldAlias("orderNumber")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("billingAddress1") && reader[dataMapping.getDataMappingFieldAlias("billingAddress1")] != DBNull.Value) { esdRecordOrderSale.billingAddress1 = reader[dataMapping.getDataMappingFieldAlias("billingAddress1")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("billingAddress2") && reader[dataMapping.getDataMappingFieldAlias("billingAddress2")] != DBNull.Value) { esdRecordOrderSale.billingAddress2 = reader[dataMapping.getDataMappingFieldAlias("billingAddress2")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("billingAddress3") && reader[dataMapping.getDataMappingFieldAlias("billingAddress3")] != DBNull.Value) { esdRecordOrderSale.billingAddress3 = reader[dataMapping.getDataMappingFieldAlias("billingAddress3")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("billingCountry") && reader[dataMapping.getDataMappingFieldAlias("billingCountry")] != DBNull.Value) { esdRecordOrderSale.billingCountry = reader[dataMapping.getDataMappingFieldAlias("billingCountry")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("billingStateProvince") && reader[dataMapping.getDataMappingFieldAlias("billingStateProvince")] != DBNull.Value) { esdRecordOrderSale.billingStateProvince = reader[dataMapping.getDataMappingFieldAlias("billingStateProvince")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("comment") && reader[dataMapping.getDataMappingFieldAlias("comment")] != DBNull.Value) { esdRecordOrderSale.comment = reader[dataMapping.getDataMappingFieldAlias("comment")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("creationDate") && reader[dataMapping.getDataMappingFieldAlias("creationDate")] != DBNull.Value)
                                    {
                                        if (reader[dataMapping.getDataMappingFieldAlias("creationDate")] is DateTime)
                                        {
                                            TimeSpan currentTime = Convert.ToDateTime(reader[dataMapping.getDataMappingFieldAlias("creationDate")]) - Jan1st1970;
                                            esdRecordOrderSale.creationDate = (long)currentTime.TotalMilliseconds;
                                        }
                                        else
                                        {
                                            esdRecordOrderSale.creationDate = Convert.ToInt64(reader[dataMapping.getDataMappingFieldAlias("creationDate")]);
                                        }
                                    }

                                    // The same currency fallback as for invoices: a mapped
                                    // non-null value wins, otherwise the company currency property
                                    // is used.
                                    if (dataMapping.exportFieldMap.ContainsKey("currencyCode") && reader[dataMapping.getDataMappingFieldAlias("currencyCode")] != DBNull.Value)
                                    {
                                        esdRecordOrderSale.currencyCode = reader[dataMapping.getDataMappingFieldAlias("currencyCode")].ToString();
                                    }
                                    else
                                    {
                                        esdRecordOrderSale.currencyCode = properties.getAdaptorProperty("CompanyCurrencyISOCode");
                                    }

                                    if (dataMapping.exportFieldMap.ContainsKey("customerReference") && reader[dataMapping.getDataMappingFieldAlias("customerReference")] != DBNull.Value) { esdRecordOrderSale.customerReference = reader[dataMapping.getDataMappingFieldAlias("customerReference")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("deliveryAddress1") && reader[dataMapping.getDataMappingFieldAlias("deliveryAddress1")] != DBNull.Value) { esdRecordOrderSale.deliveryAddress1 = reader[dataMapping.getDataMappingFieldAlias("deliveryAddress1")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("deliveryAddress2") && reader[dataMapping.getDataMappingFieldAlias("deliveryAddress2")] != DBNull.Value) { esdRecordOrderSale.deliveryAddress2 = reader[dataMapping.getDataMappingFieldAlias("deliveryAddress2")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("deliveryAddress3") && reader[dataMapping.getDataMappingFieldAlias("deliveryAddress3")] != DBNull.Value) { esdRecordOrderSale.deliveryAddress3 = reader[dataMapping.getDataMappingFieldAlias("deliveryAddress3")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("deliveryCountry") && reader[dataMapping.getDataMappingFieldAlias("deliveryCountry")] != DBNull.Value) { esdRecordOrderSale.deliveryCountry = reader[dataMapping.getDataMappingFieldAlias("deliveryCountry")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("deliveryStateProvince") && reader[dataMapping.getDataMappingFieldAlias("deliveryStateProvince")] != DBNull.Value) { esdRecordOrderSale.deliveryStateProvince = reader[dataMapping.getDataMappingFieldAlias("deliveryStateProvince")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("deliveryContact") && reader[dataMapping.getDataMappingFieldAlias("deliveryContact")] != DBNull.Value) { esdRecordOrderSale.deliveryContact = reader[dataMapping.getDataMappingFieldAlias("deliveryContact")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("deliveryOrgName") && reader[dataMapping.getDataMappingFieldAlias("deliveryOrgName")] != DBNull.Value) { esdRecordOrderSale.deliveryOrgName = reader[dataMapping.getDataMappingFieldAlias("deliveryOrgName")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("deliveryCountryCodeISO2") && reader[dataMapping.getDataMappingFieldAlias("deliveryCountryCodeISO2")] != DBNull.Value) { esdRecordOrderSale.deliveryCountryCodeISO2 = reader[dataMapping.getDataMappingFieldAlias("deliveryCountryCodeISO2")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("deliveryCountryCodeISO3") && reader[dataMapping.getDataMappingFieldAlias("deliveryCountryCodeISO3")] != DBNull.Value) { esdRecordOrderSale.deliveryCountryCodeISO3 = reader[dataMapping.getDataMappingFieldAlias("deliveryCountryCodeISO3")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("deliveryPostcode") && reader[dataMapping.getDataMappingFieldAlias("deliveryPostcode")] != DBNull.Value) { esdRecordOrderSale.deliveryPostcode = reader[dataMapping.getDataMappingFieldAlias("deliveryPostcode")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("billingContact") && reader[dataMapping.getDataMappingFieldAlias("billingContact")] != DBNull.Value) { esdRecordOrderSale.billingContact = reader[dataMapping.getDataMappingFieldAlias("billingContact")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("billingOrgName") && reader[dataMapping.getDataMappingFieldAlias("billingOrgName")] != DBNull.Value) { esdRecordOrderSale.billingOrgName = reader[dataMapping.getDataMappingFieldAlias("billingOrgName")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("billingCountryCodeISO2") && reader[dataMapping.getDataMappingFieldAlias("billingCountryCodeISO2")] != DBNull.Value) { esdRecordOrderSale.billingCountryCodeISO2 = reader[dataMapping.getDataMappingFieldAlias("billingCountryCodeISO2")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("billingCountryCodeISO3") && reader[dataMapping.getDataMappingFieldAlias("billingCountryCodeISO3")] != DBNull.Value) { esdRecordOrderSale.billingCountryCodeISO3 = reader[dataMapping.getDataMappingFieldAlias("billingCountryCodeISO3")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("billingPostcode") && reader[dataMapping.getDataMappingFieldAlias("billingPostcode")] != DBNull.Value) { esdRecordOrderSale.billingPostcode = reader[dataMapping.getDataMappingFieldAlias("billingPostcode")].ToString(); }

                                    if (dataMapping.exportFieldMap.ContainsKey("expectedDeliveryDate") && reader[dataMapping.getDataMappingFieldAlias("expectedDeliveryDate")] != DBNull.Value)
                                    {
                                        if (reader[dataMapping.getDataMappingFieldAlias("expectedDeliveryDate")] is DateTime)
                                        {
                                            TimeSpan currentTime = Convert.ToDateTime(reader[dataMapping.getDataMappingFieldAlias("expectedDeliveryDate")]) - Jan1st1970;
                                            esdRecordOrderSale.expectedDeliveryDate = (long)currentTime.TotalMilliseconds;
                                        }
                                        else
                                        {
                                            esdRecordOrderSale.expectedDeliveryDate = Convert.ToInt64(reader[dataMapping.getDataMappingFieldAlias("expectedDeliveryDate")]);
                                        }
                                    }

                                    if (dataMapping.exportFieldMap.ContainsKey("deliveredDate") && reader[dataMapping.getDataMappingFieldAlias("deliveredDate")] != DBNull.Value)
                                    {
                                        if (reader[dataMapping.getDataMappingFieldAlias("deliveredDate")] is DateTime)
                                        {
                                            TimeSpan currentTime = Convert.ToDateTime(reader[dataMapping.getDataMappingFieldAlias("deliveredDate")]) - Jan1st1970;
                                            esdRecordOrderSale.deliveredDate = (long)currentTime.TotalMilliseconds;
                                        }
                                        else
                                        {
                                            esdRecordOrderSale.deliveredDate = Convert.ToInt64(reader[dataMapping.getDataMappingFieldAlias("deliveredDate")]);
                                        }
                                    }

                                    if (dataMapping.exportFieldMap.ContainsKey("deliveryPurchaseOrderCode") && reader[dataMapping.getDataMappingFieldAlias("deliveryPurchaseOrderCode")] != DBNull.Value) { esdRecordOrderSale.deliveryPostcode = reader[dataMapping.getDataMappingFieldAlias("deliveryPurchaseOrderCode")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("freightCarrierCode") && reader[dataMapping.getDataMappingFieldAlias("freightCarrierCode")] != DBNull.Value) { esdRecordOrderSale.freightCarrierCode = reader[dataMapping.getDataMappingFieldAlias("freightCarrierCode")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("freightCarrierName") && reader[dataMapping.getDataMappingFieldAlias("freightCarrierName")] != DBNull.Value) { esdRecordOrderSale.freightCarrierName = reader[dataMapping.getDataMappingFieldAlias("freightCarrierName")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("freightSystemRefCode") && reader[dataMapping.getDataMappingFieldAlias("freightSystemRefCode")] != DBNull.Value) { esdRecordOrderSale.freightSystemRefCode = reader[dataMapping.getDataMappingFieldAlias("freightSystemRefCode")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("freightCarrierConsignCode") && reader[dataMapping.getDataMappingFieldAlias("freightCarrierConsignCode")] != DBNull.Value) { esdRecordOrderSale.freightCarrierConsignCode = reader[dataMapping.getDataMappingFieldAlias("freightCarrierConsignCode")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("freightCarrierTrackingCode") && reader[dataMapping.getDataMappingFieldAlias("freightCarrierTrackingCode")] != DBNull.Value) { esdRecordOrderSale.freightCarrierTrackingCode = reader[dataMapping.getDataMappingFieldAlias("freightCarrierTrackingCode")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("freightCarrierServiceCode") && reader[dataMapping.getDataMappingFieldAlias("freightCarrierServiceCode")] != DBNull.Value) { esdRecordOrderSale.freightCarrierServiceCode = reader[dataMapping.getDataMappingFieldAlias("freightCarrierServiceCode")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("freightCarrierAccountCode") && reader[dataMapping.getDataMappingFieldAlias("freightCarrierAccountCode")] != DBNull.Value) { esdRecordOrderSale.freightCarrierAccountCode = reader[dataMapping.getDataMappingFieldAlias("freightCarrierAccountCode")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("description") && reader[dataMapping.getDataMappingFieldAlias("description")] != DBNull.Value) { esdRecordOrderSale.description = reader[dataMapping.getDataMappingFieldAlias("description")].ToString(); }

                                    if (dataMapping.exportFieldMap.ContainsKey("dueDate") && reader[dataMapping.getDataMappingFieldAlias("dueDate")] != DBNull.Value)
                                    {
                                        if (reader[dataMapping.getDataMappingFieldAlias("dueDate")] is DateTime)
                                        {
                                            TimeSpan currentTime = Convert.ToDateTime(reader[dataMapping.getDataMappingFieldAlias("dueDate")]) - Jan1st1970;
                                            esdRecordOrderSale.dueDate = (long)currentTime.TotalMilliseconds;
                                        }
                                        else
                                        {
                                            esdRecordOrderSale.dueDate = Convert.ToInt64(reader[dataMapping.getDataMappingFieldAlias("dueDate")]);
                                        }
                                    }

                                    if (dataMapping.exportFieldMap.ContainsKey("language") && reader[dataMapping.getDataMappingFieldAlias("language")] != DBNull.Value) { esdRecordOrderSale.language = reader[dataMapping.getDataMappingFieldAlias("language")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("locationCode") && reader[dataMapping.getDataMappingFieldAlias("locationCode")] != DBNull.Value) { esdRecordOrderSale.locationCode = reader[dataMapping.getDataMappingFieldAlias("locationCode")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("keyLocationID") && reader[dataMapping.getDataMappingFieldAlias("keyLocationID")] != DBNull.Value) { esdRecordOrderSale.keyLocationID = reader[dataMapping.getDataMappingFieldAlias("keyLocationID")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("locationLabel") && reader[dataMapping.getDataMappingFieldAlias("locationLabel")] != DBNull.Value) { esdRecordOrderSale.locationLabel = reader[dataMapping.getDataMappingFieldAlias("locationLabel")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("locationType") && reader[dataMapping.getDataMappingFieldAlias("locationType")] != DBNull.Value) { esdRecordOrderSale.locationType = reader[dataMapping.getDataMappingFieldAlias("locationType")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("salesRepCode") && reader[dataMapping.getDataMappingFieldAlias("salesRepCode")] != DBNull.Value) { esdRecordOrderSale.salesRepCode = reader[dataMapping.getDataMappingFieldAlias("salesRepCode")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("salesRepName") && reader[dataMapping.getDataMappingFieldAlias("salesRepName")] != DBNull.Value) { esdRecordOrderSale.salesRepName = reader[dataMapping.getDataMappingFieldAlias("salesRepName")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("taxNumber") && reader[dataMapping.getDataMappingFieldAlias("taxNumber")] != DBNull.Value) { esdRecordOrderSale.taxNumber = reader[dataMapping.getDataMappingFieldAlias("taxNumber")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("taxRate") && reader[dataMapping.getDataMappingFieldAlias("taxRate")] != DBNull.Value) { esdRecordOrderSale.taxRate = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("taxRate")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalDiscountsExTax") && reader[dataMapping.getDataMappingFieldAlias("totalDiscountsExTax")] != DBNull.Value) { esdRecordOrderSale.totalDiscountsExTax = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("totalDiscountsExTax")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalDiscountsIncTax") && reader[dataMapping.getDataMappingFieldAlias("totalDiscountsIncTax")] != DBNull.Value) { esdRecordOrderSale.totalDiscountsIncTax = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("totalDiscountsIncTax")]); }
                                    // The header totals set here are the starting point of the
                                    // sums: the order line loop below adds each line's totals onto
                                    // them.
                                    if (dataMapping.exportFieldMap.ContainsKey("totalExTax") && reader[dataMapping.getDataMappingFieldAlias("totalExTax")] != DBNull.Value) { esdRecordOrderSale.totalExTax = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("totalExTax")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalExtraChargesExTax") && reader[dataMapping.getDataMappingFieldAlias("totalExtraChargesExTax")] != DBNull.Value) { esdRecordOrderSale.totalExtraChargesExTax = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("totalExtraChargesExTax")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalExtraChargesIncTax") && reader[dataMapping.getDataMappingFieldAlias("totalExtraChargesIncTax")] != DBNull.Value) { esdRecordOrderSale.totalExtraChargesIncTax = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("totalExtraChargesIncTax")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalFreightExTax") && reader[dataMapping.getDataMappingFieldAlias("totalFreightExTax")] != DBNull.Value) { esdRecordOrderSale.totalFreightExTax = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("totalFreightExTax")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalFreightIncTax") && reader[dataMapping.getDataMappingFieldAlias("totalFreightIncTax")] != DBNull.Value) { esdRecordOrderSale.totalFreightIncTax = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("totalFreightIncTax")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalIncTax") && reader[dataMapping.getDataMappingFieldAlias("totalIncTax")] != DBNull.Value) { esdRecordOrderSale.totalIncTax = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("totalIncTax")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalLeviesExTax") && reader[dataMapping.getDataMappingFieldAlias("totalLeviesExTax")] != DBNull.Value) { esdRecordOrderSale.totalLeviesExTax = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("totalLeviesExTax")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalLeviesIncTax") && reader[dataMapping.getDataMappingFieldAlias("totalLeviesIncTax")] != DBNull.Value) { esdRecordOrderSale.totalLeviesIncTax = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("totalLeviesIncTax")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalPaid") && reader[dataMapping.getDataMappingFieldAlias("totalPaid")] != DBNull.Value) { esdRecordOrderSale.totalPaid = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("totalPaid")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalQuantity") && reader[dataMapping.getDataMappingFieldAlias("totalQuantity")] != DBNull.Value) { esdRecordOrderSale.totalQuantity = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("totalQuantity")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalTax") && reader[dataMapping.getDataMappingFieldAlias("totalTax")] != DBNull.Value) { esdRecordOrderSale.totalTax = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("totalTax")]); }

                                    // This is a calculated field and therefore may or may not exist in the field mappings.
                                    if (dataMapping.exportFieldMap.ContainsKey("balance") && reader[dataMapping.getDataMappingFieldAlias("balance")] != DBNull.Value) { esdRecordOrderSale.balance = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("balance")]); }

                                }
                                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_CREDIT)
                                {

                                    // A credit header gets no company currency fallback in this
                                    // branch. Its totals may also be filled by the transaction
                                    // totals query that follows.
                                    esdRecordCredits = new List<ESDRecordCustomerAccountEnquiryCredit>();
                                    esdRecordCredit = new ESDRecordCustomerAccountEnquiryCredit();
                                    esdRecordCredits.Add(esdRecordCredit);

                                    if (dataMapping.exportFieldMap.ContainsKey("keyCustomerAccountID") && reader[dataMapping.getDataMappingFieldAlias("keyCustomerAccountID")] != DBNull.Value) { esdRecordCredit.keyCustomerAccountID = reader[dataMapping.getDataMappingFieldAlias("keyCustomerAccountID")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("recordLinkID") && reader[dataMapping.getDataMappingFieldAlias("recordLinkID")] != DBNull.Value) { recordId = reader[dataMapping.getDataMappingFieldAlias("recordLinkID")].ToString(); }

                                    // Whatever the mapping sets here, the salesperson join below
                                    // overwrites creditDate and creationDate when it returns a
                                    // row.
                                    if (dataMapping.exportFieldMap.ContainsKey("creditDate") && reader[dataMapping.getDataMappingFieldAlias("creditDate")] != DBNull.Value)
                                    {
                                        if (reader[dataMapping.getDataMappingFieldAlias("creditDate")] is DateTime)
                                        {
                                            TimeSpan currentTime = Convert.ToDateTime(reader[dataMapping.getDataMappingFieldAlias("creditDate")]) - Jan1st1970;
                                            esdRecordCredit.creditDate = (long)currentTime.TotalMilliseconds;
                                        }
                                        else
                                        {
                                            esdRecordCredit.creditDate = Convert.ToInt64(reader[dataMapping.getDataMappingFieldAlias("creditDate")]);
                                        }
                                    }

                                    if (dataMapping.exportFieldMap.ContainsKey("referenceNumber") && reader[dataMapping.getDataMappingFieldAlias("referenceNumber")] != DBNull.Value) { esdRecordCredit.referenceNumber = reader[dataMapping.getDataMappingFieldAlias("referenceNumber")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("creditID") && reader[dataMapping.getDataMappingFieldAlias("creditID")] != DBNull.Value) { esdRecordCredit.creditID = reader[dataMapping.getDataMappingFieldAlias("creditID")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("referenceType") && reader[dataMapping.getDataMappingFieldAlias("referenceType")] != DBNull.Value) { esdRecordCredit.referenceType = reader[dataMapping.getDataMappingFieldAlias("referenceType")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("referenceKeyID") && reader[dataMapping.getDataMappingFieldAlias("referenceKeyID")] != DBNull.Value) { esdRecordCredit.referenceKeyID = reader[dataMapping.getDataMappingFieldAlias("referenceKeyID")].ToString(); }
                                    // appliedAmount from the mapping is kept. The transaction
                                    // totals query fills it from its computed column only when the
                                    // mapping does not list it.
                                    if (dataMapping.exportFieldMap.ContainsKey("appliedAmount") && reader[dataMapping.getDataMappingFieldAlias("appliedAmount")] != DBNull.Value) { esdRecordCredit.appliedAmount = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("appliedAmount")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("customerAccountCode") && reader[dataMapping.getDataMappingFieldAlias("customerAccountCode")] != DBNull.Value) { esdRecordCredit.customerAccountCode = reader[dataMapping.getDataMappingFieldAlias("customerAccountCode")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("creditNumber") && reader[dataMapping.getDataMappingFieldAlias("creditNumber")] != DBNull.Value) { esdRecordCredit.creditNumber = reader[dataMapping.getDataMappingFieldAlias("creditNumber")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("keyCreditID") && reader[dataMapping.getDataMappingFieldAlias("keyCreditID")] != DBNull.Value) { esdRecordCredit.keyCreditID = reader[dataMapping.getDataMappingFieldAlias("keyCreditID")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("billingAddress1") && reader[dataMapping.getDataMappingFieldAlias("billingAddress1")] != DBNull.Value) { esdRecordCredit.billingAddress1 = reader[dataMapping.getDataMappingFieldAlias("billingAddress1")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("billingAddress2") && reader[dataMapping.getDataMappingFieldAlias("billingAddress2")] != DBNull.Value) { esdRecordCredit.billingAddress2 = reader[dataMapping.getDataMappingFieldAlias("billingAddress2")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("billingAddress3") && reader[dataMapping.getDataMappingFieldAlias("billingAddress3")] != DBNull.Value) { esdRecordCredit.billingAddress3 = reader[dataMapping.getDataMappingFieldAlias("billingAddress3")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("billingCountry") && reader[dataMapping.getDataMappingFieldAlias("billingCountry")] != DBNull.Value) { esdRecordCredit.billingCountry = reader[dataMapping.getDataMappingFieldAlias("billingCountry")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("billingStateProvince") && reader[dataMapping.getDataMappingFieldAlias("billingStateProvince")] != DBNull.Value) { esdRecordCredit.billingStateProvince = reader[dataMapping.getDataMappingFieldAlias("billingStateProvince")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("comment") && reader[dataMapping.getDataMappingFieldAlias("comment")] != DBNull.Value) { esdRecordCredit.comment = reader[dataMapping.getDataMappingFieldAlias("comment")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("creationDate") && reader[dataMapping.getDataMappingFieldAlias("creationDate")] != DBNull.Value)
                                    {
                                        if (reader[dataMapping.getDataMappingFieldAlias("creationDate")] is DateTime)
                                        {
                                            TimeSpan currentTime = Convert.ToDateTime(reader[dataMapping.getDataMappingFieldAlias("creationDate")]) - Jan1st1970;
                                            esdRecordCredit.creationDate = (long)currentTime.TotalMilliseconds;
                                        }
                                        else
                                        {
                                            esdRecordCredit.creationDate = Convert.ToInt64(reader[dataMapping.getDataMappingFieldAlias("creationDate")]);
                                        }
                                    }
                                    // Unlike the invoice, order sale and quote branches, an
                                    // unmapped or null currency leaves the credit header's
                                    // currencyCode as it was. Credit lines still receive the
                                    // company currency property.
                                    if (dataMapping.exportFieldMap.ContainsKey("currencyCode") && reader[dataMapping.getDataMappingFieldAlias("currencyCode")] != DBNull.Value) { esdRecordCredit.currencyCode = reader[dataMapping.getDataMappingFieldAlias("currencyCode")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("customerReference") && reader[dataMapping.getDataMappingFieldAlias("customerReference")] != DBNull.Value) { esdRecordCredit.customerReference = reader[dataMapping.getDataMappingFieldAlias("customerReference")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("deliveryAddress1") && reader[dataMapping.getDataMappingFieldAlias("deliveryAddress1")] != DBNull.Value) { esdRecordCredit.deliveryAddress1 = reader[dataMapping.getDataMappingFieldAlias("deliveryAddress1")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("deliveryAddress2") && reader[dataMapping.getDataMappingFieldAlias("deliveryAddress2")] != DBNull.Value) { esdRecordCredit.deliveryAddress2 = reader[dataMapping.getDataMappingFieldAlias("deliveryAddress2")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("deliveryAddress3") && reader[dataMapping.getDataMappingFieldAlias("deliveryAddress3")] != DBNull.Value) { esdRecordCredit.deliveryAddress3 = reader[dataMapping.getDataMappingFieldAlias("deliveryAddress3")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("deliveryCountry") && reader[dataMapping.getDataMappingFieldAlias("deliveryCountry")] != DBNull.Value) { esdRecordCredit.deliveryCountry = reader[dataMapping.getDataMappingFieldAlias("deliveryCountry")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("deliveryStateProvince") && reader[dataMapping.getDataMappingFieldAlias("deliveryStateProvince")] != DBNull.Value) { esdRecordCredit.deliveryStateProvince = reader[dataMapping.getDataMappingFieldAlias("deliveryStateProvince")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("deliveryContact") && reader[dataMapping.getDataMappingFieldAlias("deliveryContact")] != DBNull.Value) { esdRecordCredit.deliveryContact = reader[dataMapping.getDataMappingFieldAlias("deliveryContact")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("deliveryOrgName") && reader[dataMapping.getDataMappingFieldAlias("deliveryOrgName")] != DBNull.Value) { esdRecordCredit.deliveryOrgName = reader[dataMapping.getDataMappingFieldAlias("deliveryOrgName")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("deliveryCountryCodeISO2") && reader[dataMapping.getDataMappingFieldAlias("deliveryCountryCodeISO2")] != DBNull.Value) { esdRecordCredit.deliveryCountryCodeISO2 = reader[dataMapping.getDataMappingFieldAlias("deliveryCountryCodeISO2")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("deliveryCountryCodeISO3") && reader[dataMapping.getDataMappingFieldAlias("deliveryCountryCodeISO3")] != DBNull.Value) { esdRecordCredit.deliveryCountryCodeISO3 = reader[dataMapping.getDataMappingFieldAlias("deliveryCountryCodeISO3")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("deliveryPostcode") && reader[dataMapping.getDataMappingFieldAlias("deliveryPostcode")] != DBNull.Value) { esdRecordCredit.deliveryPostcode = reader[dataMapping.getDataMappingFieldAlias("deliveryPostcode")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("deliveryPurchaseOrderCode") && reader[dataMapping.getDataMappingFieldAlias("deliveryPurchaseOrderCode")] != DBNull.Value) { esdRecordCredit.deliveryPostcode = reader[dataMapping.getDataMappingFieldAlias("deliveryPurchaseOrderCode")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("billingContact") && reader[dataMapping.getDataMappingFieldAlias("billingContact")] != DBNull.Value) { esdRecordCredit.billingContact = reader[dataMapping.getDataMappingFieldAlias("billingContact")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("billingOrgName") && reader[dataMapping.getDataMappingFieldAlias("billingOrgName")] != DBNull.Value) { esdRecordCredit.billingOrgName = reader[dataMapping.getDataMappingFieldAlias("billingOrgName")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("billingCountryCodeISO2") && reader[dataMapping.getDataMappingFieldAlias("billingCountryCodeISO2")] != DBNull.Value) { esdRecordCredit.billingCountryCodeISO2 = reader[dataMapping.getDataMappingFieldAlias("billingCountryCodeISO2")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("billingCountryCodeISO3") && reader[dataMapping.getDataMappingFieldAlias("billingCountryCodeISO3")] != DBNull.Value) { esdRecordCredit.billingCountryCodeISO3 = reader[dataMapping.getDataMappingFieldAlias("billingCountryCodeISO3")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("billingPostcode") && reader[dataMapping.getDataMappingFieldAlias("billingPostcode")] != DBNull.Value) { esdRecordCredit.billingPostcode = reader[dataMapping.getDataMappingFieldAlias("billingPostcode")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("description") && reader[dataMapping.getDataMappingFieldAlias("description")] != DBNull.Value) { esdRecordCredit.description = reader[dataMapping.getDataMappingFieldAlias("description")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("language") && reader[dataMapping.getDataMappingFieldAlias("language")] != DBNull.Value) { esdRecordCredit.language = reader[dataMapping.getDataMappingFieldAlias("language")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("locationCode") && reader[dataMapping.getDataMappingFieldAlias("locationCode")] != DBNull.Value) { esdRecordCredit.locationCode = reader[dataMapping.getDataMappingFieldAlias("locationCode")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("keyLocationID") && reader[dataMapping.getDataMappingFieldAlias("keyLocationID")] != DBNull.Value) { esdRecordCredit.keyLocationID = reader[dataMapping.getDataMappingFieldAlias("keyLocationID")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("locationLabel") && reader[dataMapping.getDataMappingFieldAlias("locationLabel")] != DBNull.Value) { esdRecordCredit.locationLabel = reader[dataMapping.getDataMappingFieldAlias("locationLabel")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("locationType") && reader[dataMapping.getDataMappingFieldAlias("locationType")] != DBNull.Value) { esdRecordCredit.locationType = reader[dataMapping.getDataMappingFieldAlias("locationType")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("salesRepCode") && reader[dataMapping.getDataMappingFieldAlias("salesRepCode")] != DBNull.Value) { esdRecordCredit.salesRepCode = reader[dataMapping.getDataMappingFieldAlias("salesRepCode")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("salesRepName") && reader[dataMapping.getDataMappingFieldAlias("salesRepName")] != DBNull.Value) { esdRecordCredit.salesRepName = reader[dataMapping.getDataMappingFieldAlias("salesRepName")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("taxNumber") && reader[dataMapping.getDataMappingFieldAlias("taxNumber")] != DBNull.Value) { esdRecordCredit.taxNumber = reader[dataMapping.getDataMappingFieldAlias("taxNumber")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("taxRate") && reader[dataMapping.getDataMappingFieldAlias("taxRate")] != DBNull.Value) { esdRecordCredit.taxRate = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("taxRate")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalDiscountsExTax") && reader[dataMapping.getDataMappingFieldAlias("totalDiscountsExTax")] != DBNull.Value) { esdRecordCredit.totalDiscountsExTax = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("totalDiscountsExTax")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalDiscountsIncTax") && reader[dataMapping.getDataMappingFieldAlias("totalDiscountsIncTax")] != DBNull.Value) { esdRecordCredit.totalDiscountsIncTax = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("totalDiscountsIncTax")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalExTax") && reader[dataMapping.getDataMappingFieldAlias("totalExTax")] != DBNull.Value) { esdRecordCredit.totalExTax = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("totalExTax")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalExtraChargesExTax") && reader[dataMapping.getDataMappingFieldAlias("totalExtraChargesExTax")] != DBNull.Value) { esdRecordCredit.totalExtraChargesExTax = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("totalExtraChargesExTax")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalExtraChargesIncTax") && reader[dataMapping.getDataMappingFieldAlias("totalExtraChargesIncTax")] != DBNull.Value) { esdRecordCredit.totalExtraChargesIncTax = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("totalExtraChargesIncTax")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalFreightExTax") && reader[dataMapping.getDataMappingFieldAlias("totalFreightExTax")] != DBNull.Value) { esdRecordCredit.totalFreightExTax = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("totalFreightExTax")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalFreightIncTax") && reader[dataMapping.getDataMappingFieldAlias("totalFreightIncTax")] != DBNull.Value) { esdRecordCredit.totalFreightIncTax = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("totalFreightIncTax")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalIncTax") && reader[dataMapping.getDataMappingFieldAlias("totalIncTax")] != DBNull.Value) { esdRecordCredit.totalIncTax = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("totalIncTax")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalLeviesExTax") && reader[dataMapping.getDataMappingFieldAlias("totalLeviesExTax")] != DBNull.Value) { esdRecordCredit.totalLeviesExTax = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("totalLeviesExTax")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalLeviesIncTax") && reader[dataMapping.getDataMappingFieldAlias("totalLeviesIncTax")] != DBNull.Value) { esdRecordCredit.totalLeviesIncTax = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("totalLeviesIncTax")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalQuantity") && reader[dataMapping.getDataMappingFieldAlias("totalQuantity")] != DBNull.Value) { esdRecordCredit.totalQuantity = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("totalQuantity")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalTax") && reader[dataMapping.getDataMappingFieldAlias("totalTax")] != DBNull.Value) { esdRecordCredit.totalTax = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("totalTax")]); }
                                }
                                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_PAYMENT)
                                {

                                    // The payment record is filled by column position from the
                                    // inline payment query, with no null checks. A database null
                                    // in the date or amount column throws InvalidCastException,
                                    // which the inner catch reports as a processing error.
                                    esdRecordPayments = new List<ESDRecordCustomerAccountEnquiryPayment>();
                                    esdRecordPayment = new ESDRecordCustomerAccountEnquiryPayment();
                                    esdRecordPayments.Add(esdRecordPayment);
                                    // Column 2 is the invoice number column of the payment query.
                                    // It is copied into the key, paymentID and paymentNumber, so
                                    // all three always hold the same value.
                                    esdRecordPayment.keyPaymentID = reader[2].ToString();
                                    esdRecordPayment.paymentID = esdRecordPayment.keyPaymentID;
                                    esdRecordPayment.paymentNumber = esdRecordPayment.paymentID;

                                    // The same epoch conversion as the mapped dates, but with no
                                    // numeric alternative: column 4 must be a date or convertible
                                    // to one.
                                    TimeSpan currentTime = Convert.ToDateTime(reader[4]) - Jan1st1970;
                                    esdRecordPayment.creationDate = (long)currentTime.TotalMilliseconds;
                                    esdRecordPayment.paymentDate = esdRecordPayment.creationDate;
                                    // Column 3 is the cheque column, exposed as the payment's
                                    // reference number.
                                    esdRecordPayment.referenceNumber = reader[3].ToString();
                                    esdRecordPayment.description = reader[5].ToString();
                                    // The amount arrives already negated by the query. For
                                    // example, a stored DTRN_AMT of -250 gives a totalAmount of
                                    // 250.
                                    esdRecordPayment.totalAmount = Convert.ToDecimal(reader[6]);

                                    // Column 8 is the debtor number. It serves as both the
                                    // customer key and the displayed account code.
                                    esdRecordPayment.keyCustomerAccountID = reader[8].ToString();
                                    esdRecordPayment.customerAccountCode = esdRecordPayment.keyCustomerAccountID;
                                    // Payments always take the company currency, because the
                                    // inline query has no currency column.
                                    esdRecordPayment.currencyCode = properties.getAdaptorProperty("CompanyCurrencyISOCode");
                                }
                                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_BACKORDER)
                                {

                                    // The back order list and record are created only once a back
                                    // order header row exists. The line step relies on the record
                                    // being non-null.
                                    esdRecordBackOrders = new List<ESDRecordCustomerAccountEnquiryBackOrder>();
                                    esdRecordBackOrder = new ESDRecordCustomerAccountEnquiryBackOrder();
                                    esdRecordBackOrders.Add(esdRecordBackOrder);

                                    if (dataMapping.exportFieldMap.ContainsKey("keyCustomerAccountID") && reader[dataMapping.getDataMappingFieldAlias("keyCustomerAccountID")] != DBNull.Value) { esdRecordBackOrder.keyCustomerAccountID = reader[dataMapping.getDataMappingFieldAlias("keyCustomerAccountID")].ToString(); }
                                    // recordId becomes the DOL_LINK value matched by the back
                                    // order line query. Without a mapped recordLinkID the line
                                    // query looks for an empty link.
                                    if (dataMapping.exportFieldMap.ContainsKey("recordLinkID") && reader[dataMapping.getDataMappingFieldAlias("recordLinkID")] != DBNull.Value) { recordId = reader[dataMapping.getDataMappingFieldAlias("recordLinkID")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("referenceNumber") && reader[dataMapping.getDataMappingFieldAlias("referenceNumber")] != DBNull.Value) { esdRecordBackOrder.referenceNumber = reader[dataMapping.getDataMappingFieldAlias("referenceNumber")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("backOrderID") && reader[dataMapping.getDataMappingFieldAlias("backOrderID")] != DBNull.Value) { esdRecordBackOrder.backOrderID = reader[dataMapping.getDataMappingFieldAlias("backOrderID")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("referenceType") && reader[dataMapping.getDataMappingFieldAlias("referenceType")] != DBNull.Value) { esdRecordBackOrder.referenceType = reader[dataMapping.getDataMappingFieldAlias("referenceType")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("keyBackOrderID") && reader[dataMapping.getDataMappingFieldAlias("keyBackOrderID")] != DBNull.Value) { esdRecordBackOrder.keyBackOrderID = reader[dataMapping.getDataMappingFieldAlias("keyBackOrderID")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("referenceKeyID") && reader[dataMapping.getDataMappingFieldAlias("referenceKeyID")] != DBNull.Value) { esdRecordBackOrder.referenceKeyID = reader[dataMapping.getDataMappingFieldAlias("referenceKeyID")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("customerAccountCode") && reader[dataMapping.getDataMappingFieldAlias("customerAccountCode")] != DBNull.Value) { esdRecordBackOrder.customerAccountCode = reader[dataMapping.getDataMappingFieldAlias("customerAccountCode")].ToString(); }

                                    // backOrderDate uses the same DateTime-or-number conversion as
                                    // the other mapped dates.
                                    if (dataMapping.exportFieldMap.ContainsKey("backOrderDate") && reader[dataMapping.getDataMappingFieldAlias("backOrderDate")] != DBNull.Value)
                                    {
                                        if (reader[dataMapping.getDataMappingFieldAlias("backOrderDate")] is DateTime)
                                        {
                                            TimeSpan currentTime = Convert.ToDateTime(reader[dataMapping.getDataMappingFieldAlias("backOrderDate")]) - Jan1st1970;
                                            esdRecordBackOrder.backOrderDate = (long)currentTime.TotalMilliseconds;
                                        }
                                        else
                                        {
                                            esdRecordBackOrder.backOrderDate = Convert.ToInt64(reader[dataMapping.getDataMappingFieldAlias("backOrderDate")]);
                                        }
                                    }

                                    if (dataMapping.exportFieldMap.ContainsKey("backOrderNumber") && reader[dataMapping.getDataMappingFieldAlias("backOrderNumber")] != DBNull.Value) { esdRecordBackOrder.backOrderNumber = reader[dataMapping.getDataMappingFieldAlias("backOrderNumber")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("customerReference") && reader[dataMapping.getDataMappingFieldAlias("customerReference")] != DBNull.Value) { esdRecordBackOrder.customerReference = reader[dataMapping.getDataMappingFieldAlias("customerReference")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("billingAddress1") && reader[dataMapping.getDataMappingFieldAlias("billingAddress1")] != DBNull.Value) { esdRecordBackOrder.billingAddress1 = reader[dataMapping.getDataMappingFieldAlias("billingAddress1")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("billingAddress2") && reader[dataMapping.getDataMappingFieldAlias("billingAddress2")] != DBNull.Value) { esdRecordBackOrder.billingAddress2 = reader[dataMapping.getDataMappingFieldAlias("billingAddress2")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("billingAddress3") && reader[dataMapping.getDataMappingFieldAlias("billingAddress3")] != DBNull.Value) { esdRecordBackOrder.billingAddress3 = reader[dataMapping.getDataMappingFieldAlias("billingAddress3")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("billingCountry") && reader[dataMapping.getDataMappingFieldAlias("billingCountry")] != DBNull.Value) { esdRecordBackOrder.billingCountry = reader[dataMapping.getDataMappingFieldAlias("billingCountry")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("billingStateProvince") && reader[dataMapping.getDataMappingFieldAlias("billingStateProvince")] != DBNull.Value) { esdRecordBackOrder.billingStateProvince = reader[dataMapping.getDataMappingFieldAlias("billingStateProvince")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("comment") && reader[dataMapping.getDataMappingFieldAlias("comment")] != DBNull.Value) { esdRecordBackOrder.comment = reader[dataMapping.getDataMappingFieldAlias("comment")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("creationDate") && reader[dataMapping.getDataMappingFieldAlias("creationDate")] != DBNull.Value)
                                    {
                                        if (reader[dataMapping.getDataMappingFieldAlias("creationDate")] is DateTime)
                                        {
                                            TimeSpan currentTime = Convert.ToDateTime(reader[dataMapping.getDataMappingFieldAlias("creationDate")]) - Jan1st1970;
                                            esdRecordBackOrder.creationDate = (long)currentTime.TotalMilliseconds;
                                        }
                                        else
                                        {
                                            esdRecordBackOrder.creationDate = Convert.ToInt64(reader[dataMapping.getDataMappingFieldAlias("creationDate")]);
                                        }
                                    }
                                    // As with credits, an unmapped or null currency leaves the
                                    // back order header currency untouched. Only the lines always
                                    // get the company currency.
                                    if (dataMapping.exportFieldMap.ContainsKey("currencyCode") && reader[dataMapping.getDataMappingFieldAlias("currencyCode")] != DBNull.Value) { esdRecordBackOrder.currencyCode = reader[dataMapping.getDataMappingFieldAlias("currencyCode")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("deliveryAddress1") && reader[dataMapping.getDataMappingFieldAlias("deliveryAddress1")] != DBNull.Value) { esdRecordBackOrder.deliveryAddress1 = reader[dataMapping.getDataMappingFieldAlias("deliveryAddress1")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("deliveryAddress2") && reader[dataMapping.getDataMappingFieldAlias("deliveryAddress2")] != DBNull.Value) { esdRecordBackOrder.deliveryAddress2 = reader[dataMapping.getDataMappingFieldAlias("deliveryAddress2")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("deliveryAddress3") && reader[dataMapping.getDataMappingFieldAlias("deliveryAddress3")] != DBNull.Value) { esdRecordBackOrder.deliveryAddress3 = reader[dataMapping.getDataMappingFieldAlias("deliveryAddress3")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("deliveryCountry") && reader[dataMapping.getDataMappingFieldAlias("deliveryCountry")] != DBNull.Value) { esdRecordBackOrder.deliveryCountry = reader[dataMapping.getDataMappingFieldAlias("deliveryCountry")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("deliveryStateProvince") && reader[dataMapping.getDataMappingFieldAlias("deliveryStateProvince")] != DBNull.Value) { esdRecordBackOrder.deliveryStateProvince = reader[dataMapping.getDataMappingFieldAlias("deliveryStateProvince")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("deliveryContact") && reader[dataMapping.getDataMappingFieldAlias("deliveryContact")] != DBNull.Value) { esdRecordBackOrder.deliveryContact = reader[dataMapping.getDataMappingFieldAlias("deliveryContact")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("deliveryOrgName") && reader[dataMapping.getDataMappingFieldAlias("deliveryOrgName")] != DBNull.Value) { esdRecordBackOrder.deliveryOrgName = reader[dataMapping.getDataMappingFieldAlias("deliveryOrgName")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("deliveryCountryCodeISO2") && reader[dataMapping.getDataMappingFieldAlias("deliveryCountryCodeISO2")] != DBNull.Value) { esdRecordBackOrder.deliveryCountryCodeISO2 = reader[dataMapping.getDataMappingFieldAlias("deliveryCountryCodeISO2")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("deliveryCountryCodeISO3") && reader[dataMapping.getDataMappingFieldAlias("deliveryCountryCodeISO3")] != DBNull.Value) { esdRecordBackOrder.deliveryCountryCodeISO3 = reader[dataMapping.getDataMappingFieldAlias("deliveryCountryCodeISO3")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("deliveryPostcode") && reader[dataMapping.getDataMappingFieldAlias("deliveryPostcode")] != DBNull.Value) { esdRecordBackOrder.deliveryPostcode = reader[dataMapping.getDataMappingFieldAlias("deliveryPostcode")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("deliveryPurchaseOrderCode") && reader[dataMapping.getDataMappingFieldAlias("deliveryPurchaseOrderCode")] != DBNull.Value) { esdRecordBackOrder.deliveryPostcode = reader[dataMapping.getDataMappingFieldAlias("deliveryPurchaseOrderCode")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("billingContact") && reader[dataMapping.getDataMappingFieldAlias("billingContact")] != DBNull.Value) { esdRecordBackOrder.billingContact = reader[dataMapping.getDataMappingFieldAlias("billingContact")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("billingOrgName") && reader[dataMapping.getDataMappingFieldAlias("billingOrgName")] != DBNull.Value) { esdRecordBackOrder.billingOrgName = reader[dataMapping.getDataMappingFieldAlias("billingOrgName")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("billingCountryCodeISO2") && reader[dataMapping.getDataMappingFieldAlias("billingCountryCodeISO2")] != DBNull.Value) { esdRecordBackOrder.billingCountryCodeISO2 = reader[dataMapping.getDataMappingFieldAlias("billingCountryCodeISO2")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("billingCountryCodeISO3") && reader[dataMapping.getDataMappingFieldAlias("billingCountryCodeISO3")] != DBNull.Value) { esdRecordBackOrder.billingCountryCodeISO3 = reader[dataMapping.getDataMappingFieldAlias("billingCountryCodeISO3")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("billingPostcode") && reader[dataMapping.getDataMappingFieldAlias("billingPostcode")] != DBNull.Value) { esdRecordBackOrder.billingPostcode = reader[dataMapping.getDataMappingFieldAlias("billingPostcode")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("description") && reader[dataMapping.getDataMappingFieldAlias("description")] != DBNull.Value) { esdRecordBackOrder.description = reader[dataMapping.getDataMappingFieldAlias("description")].ToString(); }

                                    if (dataMapping.exportFieldMap.ContainsKey("dueDate") && reader[dataMapping.getDataMappingFieldAlias("dueDate")] != DBNull.Value)
                                    {
                                        if (reader[dataMapping.getDataMappingFieldAlias("dueDate")] is DateTime)
                                        {
                                            TimeSpan currentTime = Convert.ToDateTime(reader[dataMapping.getDataMappingFieldAlias("dueDate")]) - Jan1st1970;
                                            esdRecordBackOrder.dueDate = (long)currentTime.TotalMilliseconds;
                                        }
                                        else
                                        {
                                            esdRecordBackOrder.dueDate = Convert.ToInt64(reader[dataMapping.getDataMappingFieldAlias("dueDate")]);
                                        }
                                    }

                                    if (dataMapping.exportFieldMap.ContainsKey("language") && reader[dataMapping.getDataMappingFieldAlias("language")] != DBNull.Value) { esdRecordBackOrder.language = reader[dataMapping.getDataMappingFieldAlias("language")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("locationCode") && reader[dataMapping.getDataMappingFieldAlias("locationCode")] != DBNull.Value) { esdRecordBackOrder.locationCode = reader[dataMapping.getDataMappingFieldAlias("locationCode")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("keyLocationID") && reader[dataMapping.getDataMappingFieldAlias("keyLocationID")] != DBNull.Value) { esdRecordBackOrder.keyLocationID = reader[dataMapping.getDataMappingFieldAlias("keyLocationID")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("locationLabel") && reader[dataMapping.getDataMappingFieldAlias("locationLabel")] != DBNull.Value) { esdRecordBackOrder.locationLabel = reader[dataMapping.getDataMappingFieldAlias("locationLabel")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("locationType") && reader[dataMapping.getDataMappingFieldAlias("locationType")] != DBNull.Value) { esdRecordBackOrder.locationType = reader[dataMapping.getDataMappingFieldAlias("locationType")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("salesRepCode") && reader[dataMapping.getDataMappingFieldAlias("salesRepCode")] != DBNull.Value) { esdRecordBackOrder.salesRepCode = reader[dataMapping.getDataMappingFieldAlias("salesRepCode")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("salesRepName") && reader[dataMapping.getDataMappingFieldAlias("salesRepName")] != DBNull.Value) { esdRecordBackOrder.salesRepName = reader[dataMapping.getDataMappingFieldAlias("salesRepName")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("taxNumber") && reader[dataMapping.getDataMappingFieldAlias("taxNumber")] != DBNull.Value) { esdRecordBackOrder.taxNumber = reader[dataMapping.getDataMappingFieldAlias("taxNumber")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("taxRate") && reader[dataMapping.getDataMappingFieldAlias("taxRate")] != DBNull.Value) { esdRecordBackOrder.taxRate = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("taxRate")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalDiscountsExTax") && reader[dataMapping.getDataMappingFieldAlias("totalDiscountsExTax")] != DBNull.Value) { esdRecordBackOrder.totalDiscountsExTax = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("totalDiscountsExTax")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalDiscountsIncTax") && reader[dataMapping.getDataMappingFieldAlias("totalDiscountsIncTax")] != DBNull.Value) { esdRecordBackOrder.totalDiscountsIncTax = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("totalDiscountsIncTax")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalExTax") && reader[dataMapping.getDataMappingFieldAlias("totalExTax")] != DBNull.Value) { esdRecordBackOrder.totalExTax = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("totalExTax")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalExtraChargesExTax") && reader[dataMapping.getDataMappingFieldAlias("totalExtraChargesExTax")] != DBNull.Value) { esdRecordBackOrder.totalExtraChargesExTax = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("totalExtraChargesExTax")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalExtraChargesIncTax") && reader[dataMapping.getDataMappingFieldAlias("totalExtraChargesIncTax")] != DBNull.Value) { esdRecordBackOrder.totalExtraChargesIncTax = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("totalExtraChargesIncTax")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalFreightExTax") && reader[dataMapping.getDataMappingFieldAlias("totalFreightExTax")] != DBNull.Value) { esdRecordBackOrder.totalFreightExTax = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("totalFreightExTax")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalFreightIncTax") && reader[dataMapping.getDataMappingFieldAlias("totalFreightIncTax")] != DBNull.Value) { esdRecordBackOrder.totalFreightIncTax = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("totalFreightIncTax")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalIncTax") && reader[dataMapping.getDataMappingFieldAlias("totalIncTax")] != DBNull.Value) { esdRecordBackOrder.totalIncTax = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("totalIncTax")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalLeviesExTax") && reader[dataMapping.getDataMappingFieldAlias("totalLeviesExTax")] != DBNull.Value) { esdRecordBackOrder.totalLeviesExTax = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("totalLeviesExTax")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalLeviesIncTax") && reader[dataMapping.getDataMappingFieldAlias("totalLeviesIncTax")] != DBNull.Value) { esdRecordBackOrder.totalLeviesIncTax = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("totalLeviesIncTax")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalPaid") && reader[dataMapping.getDataMappingFieldAlias("totalPaid")] != DBNull.Value) { esdRecordBackOrder.totalPaid = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("totalPaid")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalQuantity") && reader[dataMapping.getDataMappingFieldAlias("totalQuantity")] != DBNull.Value) { esdRecordBackOrder.totalQuantity = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("totalQuantity")]); }
                                    // These mapped totals become the starting point of the back
                                    // order sums: each back order line's totals are added on top
                                    // of them.
                                    if (dataMapping.exportFieldMap.ContainsKey("totalTax") && reader[dataMapping.getDataMappingFieldAlias("totalTax")] != DBNull.Value) { esdRecordBackOrder.totalTax = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("totalTax")]); }

                                    // This is a calculated field and therefore may or may not exist in the field mappings.
                                    if (dataMapping.exportFieldMap.ContainsKey("balance") && reader[dataMapping.getDataMappingFieldAlias("balance")] != DBNull.Value) { esdRecordBackOrder.balance = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("balance")]); }

                                }
                                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_QUOTE)
                                {

                                    // The quote list and record exist only after a quote header
                                    // row is read. The quote line block checks the record for
                                    // null.
                                    esdRecordQuotes = new List<ESDRecordCustomerAccountEnquiryQuote>();
                                    esdRecordQuote = new ESDRecordCustomerAccountEnquiryQuote();
                                    esdRecordQuotes.Add(esdRecordQuote);

                                    if (dataMapping.exportFieldMap.ContainsKey("keyCustomerAccountID") && reader[dataMapping.getDataMappingFieldAlias("keyCustomerAccountID")] != DBNull.Value) { esdRecordQuote.keyCustomerAccountID = reader[dataMapping.getDataMappingFieldAlias("keyCustomerAccountID")].ToString(); }
                                    // For quotes the link value also keys the invoice line file
                                    // query, since quote lines are read from
                                    // DEBTORS_INVOICE_LINE_FILE.
                                    if (dataMapping.exportFieldMap.ContainsKey("recordLinkID") && reader[dataMapping.getDataMappingFieldAlias("recordLinkID")] != DBNull.Value) { recordId = reader[dataMapping.getDataMappingFieldAlias("recordLinkID")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("referenceNumber") && reader[dataMapping.getDataMappingFieldAlias("referenceNumber")] != DBNull.Value) { esdRecordQuote.referenceNumber = reader[dataMapping.getDataMappingFieldAlias("referenceNumber")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("quoteID") && reader[dataMapping.getDataMappingFieldAlias("quoteID")] != DBNull.Value) { esdRecordQuote.quoteID = reader[dataMapping.getDataMappingFieldAlias("quoteID")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("referenceType") && reader[dataMapping.getDataMappingFieldAlias("referenceType")] != DBNull.Value) { esdRecordQuote.referenceType = reader[dataMapping.getDataMappingFieldAlias("referenceType")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("keyQuoteID") && reader[dataMapping.getDataMappingFieldAlias("keyQuoteID")] != DBNull.Value) { esdRecordQuote.keyQuoteID = reader[dataMapping.getDataMappingFieldAlias("keyQuoteID")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("referenceKeyID") && reader[dataMapping.getDataMappingFieldAlias("referenceKeyID")] != DBNull.Value) { esdRecordQuote.referenceKeyID = reader[dataMapping.getDataMappingFieldAlias("referenceKeyID")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("customerAccountCode") && reader[dataMapping.getDataMappingFieldAlias("customerAccountCode")] != DBNull.Value) { esdRecordQuote.customerAccountCode = reader[dataMapping.getDataMappingFieldAlias("customerAccountCode")].ToString(); }

                                    // quoteDate follows the same two-way conversion. A mapped
                                    // numeric value must already be in epoch milliseconds.
                                    if (dataMapping.exportFieldMap.ContainsKey("quoteDate") && reader[dataMapping.getDataMappingFieldAlias("quoteDate")] != DBNull.Value)
                                    {
                                        if (reader[dataMapping.getDataMappingFieldAlias("quoteDate")] is DateTime)
                                        {
                                            TimeSpan currentTime = Convert.ToDateTime(reader[dataMapping.getDataMappingFieldAlias("quoteDate")]) - Jan1st1970;
                                            esdRecordQuote.quoteDate = (long)currentTime.TotalMilliseconds;
                                        }
                                        else
                                        {
                                            esdRecordQuote.quoteDate = Convert.ToInt64(reader[dataMapping.getDataMappingFieldAlias("quoteDate")]);
                                        }
                                    }

                                    if (dataMapping.exportFieldMap.ContainsKey("quoteNumber") && reader[dataMapping.getDataMappingFieldAlias("quoteNumber")] != DBNull.Value) { esdRecordQuote.quoteNumber = reader[dataMapping.getDataMappingFieldAlias("quoteNumber")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("customerReference") && reader[dataMapping.getDataMappingFieldAlias("customerReference")] != DBNull.Value) { esdRecordQuote.customerReference = reader[dataMapping.getDataMappingFieldAlias("customerReference")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("billingAddress1") && reader[dataMapping.getDataMappingFieldAlias("billingAddress1")] != DBNull.Value) { esdRecordQuote.billingAddress1 = reader[dataMapping.getDataMappingFieldAlias("billingAddress1")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("billingAddress2") && reader[dataMapping.getDataMappingFieldAlias("billingAddress2")] != DBNull.Value) { esdRecordQuote.billingAddress2 = reader[dataMapping.getDataMappingFieldAlias("billingAddress2")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("billingAddress3") && reader[dataMapping.getDataMappingFieldAlias("billingAddress3")] != DBNull.Value) { esdRecordQuote.billingAddress3 = reader[dataMapping.getDataMappingFieldAlias("billingAddress3")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("billingCountry") && reader[dataMapping.getDataMappingFieldAlias("billingCountry")] != DBNull.Value) { esdRecordQuote.billingCountry = reader[dataMapping.getDataMappingFieldAlias("billingCountry")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("billingStateProvince") && reader[dataMapping.getDataMappingFieldAlias("billingStateProvince")] != DBNull.Value) { esdRecordQuote.billingStateProvince = reader[dataMapping.getDataMappingFieldAlias("billingStateProvince")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("comment") && reader[dataMapping.getDataMappingFieldAlias("comment")] != DBNull.Value) { esdRecordQuote.comment = reader[dataMapping.getDataMappingFieldAlias("comment")].ToString(); }

                                    if (dataMapping.exportFieldMap.ContainsKey("creationDate") && reader[dataMapping.getDataMappingFieldAlias("creationDate")] != DBNull.Value)
                                    {
                                        if (reader[dataMapping.getDataMappingFieldAlias("creationDate")] is DateTime)
                                        {
                                            TimeSpan currentTime = Convert.ToDateTime(reader[dataMapping.getDataMappingFieldAlias("creationDate")]) - Jan1st1970;
                                            esdRecordQuote.creationDate = (long)currentTime.TotalMilliseconds;
                                        }
                                        else
                                        {
                                            esdRecordQuote.creationDate = Convert.ToInt64(reader[dataMapping.getDataMappingFieldAlias("creationDate")]);
                                        }
                                    }

                                    // Quotes use the same currency fallback as invoices and order
                                    // sales.
                                    if (dataMapping.exportFieldMap.ContainsKey("currencyCode") && reader[dataMapping.getDataMappingFieldAlias("currencyCode")] != DBNull.Value)
                                    {
                                        esdRecordQuote.currencyCode = reader[dataMapping.getDataMappingFieldAlias("currencyCode")].ToString();
                                    }
                                    else
                                    {
                                        esdRecordQuote.currencyCode = properties.getAdaptorProperty("CompanyCurrencyISOCode");
                                    }

                                    if (dataMapping.exportFieldMap.ContainsKey("deliveryAddress1") && reader[dataMapping.getDataMappingFieldAlias("deliveryAddress1")] != DBNull.Value) { esdRecordQuote.deliveryAddress1 = reader[dataMapping.getDataMappingFieldAlias("deliveryAddress1")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("deliveryAddress2") && reader[dataMapping.getDataMappingFieldAlias("deliveryAddress2")] != DBNull.Value) { esdRecordQuote.deliveryAddress2 = reader[dataMapping.getDataMappingFieldAlias("deliveryAddress2")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("deliveryAddress3") && reader[dataMapping.getDataMappingFieldAlias("deliveryAddress3")] != DBNull.Value) { esdRecordQuote.deliveryAddress3 = reader[dataMapping.getDataMappingFieldAlias("deliveryAddress3")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("deliveryCountry") && reader[dataMapping.getDataMappingFieldAlias("deliveryCountry")] != DBNull.Value) { esdRecordQuote.deliveryCountry = reader[dataMapping.getDataMappingFieldAlias("deliveryCountry")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("deliveryStateProvince") && reader[dataMapping.getDataMappingFieldAlias("deliveryStateProvince")] != DBNull.Value) { esdRecordQuote.deliveryStateProvince = reader[dataMapping.getDataMappingFieldAlias("deliveryStateProvince")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("deliveryContact") && reader[dataMapping.getDataMappingFieldAlias("deliveryContact")] != DBNull.Value) { esdRecordQuote.deliveryContact = reader[dataMapping.getDataMappingFieldAlias("deliveryContact")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("deliveryOrgName") && reader[dataMapping.getDataMappingFieldAlias("deliveryOrgName")] != DBNull.Value) { esdRecordQuote.deliveryOrgName = reader[dataMapping.getDataMappingFieldAlias("deliveryOrgName")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("deliveryCountryCodeISO2") && reader[dataMapping.getDataMappingFieldAlias("deliveryCountryCodeISO2")] != DBNull.Value) { esdRecordQuote.deliveryCountryCodeISO2 = reader[dataMapping.getDataMappingFieldAlias("deliveryCountryCodeISO2")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("deliveryCountryCodeISO3") && reader[dataMapping.getDataMappingFieldAlias("deliveryCountryCodeISO3")] != DBNull.Value) { esdRecordQuote.deliveryCountryCodeISO3 = reader[dataMapping.getDataMappingFieldAlias("deliveryCountryCodeISO3")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("deliveryPostcode") && reader[dataMapping.getDataMappingFieldAlias("deliveryPostcode")] != DBNull.Value) { esdRecordQuote.deliveryPostcode = reader[dataMapping.getDataMappingFieldAlias("deliveryPostcode")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("deliveryPurchaseOrderCode") && reader[dataMapping.getDataMappingFieldAlias("deliveryPurchaseOrderCode")] != DBNull.Value) { esdRecordQuote.deliveryPostcode = reader[dataMapping.getDataMappingFieldAlias("deliveryPurchaseOrderCode")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("billingContact") && reader[dataMapping.getDataMappingFieldAlias("billingContact")] != DBNull.Value) { esdRecordQuote.billingContact = reader[dataMapping.getDataMappingFieldAlias("billingContact")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("billingOrgName") && reader[dataMapping.getDataMappingFieldAlias("billingOrgName")] != DBNull.Value) { esdRecordQuote.billingOrgName = reader[dataMapping.getDataMappingFieldAlias("billingOrgName")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("billingCountryCodeISO2") && reader[dataMapping.getDataMappingFieldAlias("billingCountryCodeISO2")] != DBNull.Value) { esdRecordQuote.billingCountryCodeISO2 = reader[dataMapping.getDataMappingFieldAlias("billingCountryCodeISO2")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("billingCountryCodeISO3") && reader[dataMapping.getDataMappingFieldAlias("billingCountryCodeISO3")] != DBNull.Value) { esdRecordQuote.billingCountryCodeISO3 = reader[dataMapping.getDataMappingFieldAlias("billingCountryCodeISO3")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("billingPostcode") && reader[dataMapping.getDataMappingFieldAlias("billingPostcode")] != DBNull.Value) { esdRecordQuote.billingPostcode = reader[dataMapping.getDataMappingFieldAlias("billingPostcode")].ToString(); }

                                    if (dataMapping.exportFieldMap.ContainsKey("expectedDeliveryDate") && reader[dataMapping.getDataMappingFieldAlias("expectedDeliveryDate")] != DBNull.Value)
                                    {
                                        if (reader[dataMapping.getDataMappingFieldAlias("expectedDeliveryDate")] is DateTime)
                                        {
                                            TimeSpan currentTime = Convert.ToDateTime(reader[dataMapping.getDataMappingFieldAlias("expectedDeliveryDate")]) - Jan1st1970;
                                            esdRecordQuote.expectedDeliveryDate = (long)currentTime.TotalMilliseconds;
                                        }
                                        else
                                        {
                                            esdRecordQuote.expectedDeliveryDate = Convert.ToInt64(reader[dataMapping.getDataMappingFieldAlias("expectedDeliveryDate")]);
                                        }
                                    }

                                    if (dataMapping.exportFieldMap.ContainsKey("freightCarrierCode") && reader[dataMapping.getDataMappingFieldAlias("freightCarrierCode")] != DBNull.Value) { esdRecordQuote.freightCarrierCode = reader[dataMapping.getDataMappingFieldAlias("freightCarrierCode")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("freightCarrierName") && reader[dataMapping.getDataMappingFieldAlias("freightCarrierName")] != DBNull.Value) { esdRecordQuote.freightCarrierName = reader[dataMapping.getDataMappingFieldAlias("freightCarrierName")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("freightSystemRefCode") && reader[dataMapping.getDataMappingFieldAlias("freightSystemRefCode")] != DBNull.Value) { esdRecordQuote.freightSystemRefCode = reader[dataMapping.getDataMappingFieldAlias("freightSystemRefCode")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("freightCarrierConsignCode") && reader[dataMapping.getDataMappingFieldAlias("freightCarrierConsignCode")] != DBNull.Value) { esdRecordQuote.freightCarrierConsignCode = reader[dataMapping.getDataMappingFieldAlias("freightCarrierConsignCode")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("freightCarrierTrackingCode") && reader[dataMapping.getDataMappingFieldAlias("freightCarrierTrackingCode")] != DBNull.Value) { esdRecordQuote.freightCarrierTrackingCode = reader[dataMapping.getDataMappingFieldAlias("freightCarrierTrackingCode")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("freightCarrierServiceCode") && reader[dataMapping.getDataMappingFieldAlias("freightCarrierServiceCode")] != DBNull.Value) { esdRecordQuote.freightCarrierServiceCode = reader[dataMapping.getDataMappingFieldAlias("freightCarrierServiceCode")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("freightCarrierAccountCode") && reader[dataMapping.getDataMappingFieldAlias("freightCarrierAccountCode")] != DBNull.Value) { esdRecordQuote.freightCarrierAccountCode = reader[dataMapping.getDataMappingFieldAlias("freightCarrierAccountCode")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("description") && reader[dataMapping.getDataMappingFieldAlias("description")] != DBNull.Value) { esdRecordQuote.description = reader[dataMapping.getDataMappingFieldAlias("description")].ToString(); }

                                    // expiryDate is quote-only and converted the same way as the
                                    // other dates.
                                    if (dataMapping.exportFieldMap.ContainsKey("expiryDate") && reader[dataMapping.getDataMappingFieldAlias("expiryDate")] != DBNull.Value)
                                    {
                                        if (reader[dataMapping.getDataMappingFieldAlias("expiryDate")] is DateTime)
                                        {
                                            TimeSpan currentTime = Convert.ToDateTime(reader[dataMapping.getDataMappingFieldAlias("expiryDate")]) - Jan1st1970;
                                            esdRecordQuote.expiryDate = (long)currentTime.TotalMilliseconds;
                                        }
                                        else
                                        {
                                            esdRecordQuote.expiryDate = Convert.ToInt64(reader[dataMapping.getDataMappingFieldAlias("expiryDate")]);
                                        }
                                    }

                                    if (dataMapping.exportFieldMap.ContainsKey("language") && reader[dataMapping.getDataMappingFieldAlias("language")] != DBNull.Value) { esdRecordQuote.language = reader[dataMapping.getDataMappingFieldAlias("language")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("locationCode") && reader[dataMapping.getDataMappingFieldAlias("locationCode")] != DBNull.Value) { esdRecordQuote.locationCode = reader[dataMapping.getDataMappingFieldAlias("locationCode")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("keyLocationID") && reader[dataMapping.getDataMappingFieldAlias("keyLocationID")] != DBNull.Value) { esdRecordQuote.keyLocationID = reader[dataMapping.getDataMappingFieldAlias("keyLocationID")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("locationLabel") && reader[dataMapping.getDataMappingFieldAlias("locationLabel")] != DBNull.Value) { esdRecordQuote.locationLabel = reader[dataMapping.getDataMappingFieldAlias("locationLabel")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("locationType") && reader[dataMapping.getDataMappingFieldAlias("locationType")] != DBNull.Value) { esdRecordQuote.locationType = reader[dataMapping.getDataMappingFieldAlias("locationType")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("salesRepCode") && reader[dataMapping.getDataMappingFieldAlias("salesRepCode")] != DBNull.Value) { esdRecordQuote.salesRepCode = reader[dataMapping.getDataMappingFieldAlias("salesRepCode")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("salesRepName") && reader[dataMapping.getDataMappingFieldAlias("salesRepName")] != DBNull.Value) { esdRecordQuote.salesRepName = reader[dataMapping.getDataMappingFieldAlias("salesRepName")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("taxNumber") && reader[dataMapping.getDataMappingFieldAlias("taxNumber")] != DBNull.Value) { esdRecordQuote.taxNumber = reader[dataMapping.getDataMappingFieldAlias("taxNumber")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("taxRate") && reader[dataMapping.getDataMappingFieldAlias("taxRate")] != DBNull.Value) { esdRecordQuote.taxRate = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("taxRate")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalDiscountsExTax") && reader[dataMapping.getDataMappingFieldAlias("totalDiscountsExTax")] != DBNull.Value) { esdRecordQuote.totalDiscountsExTax = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("totalDiscountsExTax")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalDiscountsIncTax") && reader[dataMapping.getDataMappingFieldAlias("totalDiscountsIncTax")] != DBNull.Value) { esdRecordQuote.totalDiscountsIncTax = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("totalDiscountsIncTax")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalExTax") && reader[dataMapping.getDataMappingFieldAlias("totalExTax")] != DBNull.Value) { esdRecordQuote.totalExTax = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("totalExTax")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalExtraChargesExTax") && reader[dataMapping.getDataMappingFieldAlias("totalExtraChargesExTax")] != DBNull.Value) { esdRecordQuote.totalExtraChargesExTax = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("totalExtraChargesExTax")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalExtraChargesIncTax") && reader[dataMapping.getDataMappingFieldAlias("totalExtraChargesIncTax")] != DBNull.Value) { esdRecordQuote.totalExtraChargesIncTax = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("totalExtraChargesIncTax")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalFreightExTax") && reader[dataMapping.getDataMappingFieldAlias("totalFreightExTax")] != DBNull.Value) { esdRecordQuote.totalFreightExTax = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("totalFreightExTax")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalFreightIncTax") && reader[dataMapping.getDataMappingFieldAlias("totalFreightIncTax")] != DBNull.Value) { esdRecordQuote.totalFreightIncTax = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("totalFreightIncTax")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalIncTax") && reader[dataMapping.getDataMappingFieldAlias("totalIncTax")] != DBNull.Value) { esdRecordQuote.totalIncTax = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("totalIncTax")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalLeviesExTax") && reader[dataMapping.getDataMappingFieldAlias("totalLeviesExTax")] != DBNull.Value) { esdRecordQuote.totalLeviesExTax = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("totalLeviesExTax")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalLeviesIncTax") && reader[dataMapping.getDataMappingFieldAlias("totalLeviesIncTax")] != DBNull.Value) { esdRecordQuote.totalLeviesIncTax = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("totalLeviesIncTax")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalPaid") && reader[dataMapping.getDataMappingFieldAlias("totalPaid")] != DBNull.Value) { esdRecordQuote.totalPaid = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("totalPaid")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalQuantity") && reader[dataMapping.getDataMappingFieldAlias("totalQuantity")] != DBNull.Value) { esdRecordQuote.totalQuantity = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("totalQuantity")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalTax") && reader[dataMapping.getDataMappingFieldAlias("totalTax")] != DBNull.Value) { esdRecordQuote.totalTax = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("totalTax")]); }

                                    // This is a calculated field and therefore may or may not exist in the field mappings.
                                    if (dataMapping.exportFieldMap.ContainsKey("balance") && reader[dataMapping.getDataMappingFieldAlias("balance")] != DBNull.Value) { esdRecordQuote.balance = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("balance")]); }

                                }

                                // The extra totals step runs only for invoices and credits, and
                                // only here inside the header-row block, so it never runs when no
                                // header was found. It uses the same open connection while the
                                // header reader is still open.
                                if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE || recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_CREDIT)
                                {

                                    // Log the request.
                                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Attempting to obtain additional customer account enquiry " + recordType + " record data from " + CONNECTOR_INTERNAL_NAME + " data source.", "SQL Query: " + sqlQuery2, MessageLogEvent.DEBUG);

                                    // Reassigns the shared command variable. The earlier header
                                    // command stays attached to the still-open header reader.
                                    command = new OdbcCommand(sqlQuery2, connection);
                                    OdbcDataReader extraReader = command.ExecuteReader();

                                    // Only the first row of the UNION is used. If no transaction
                                    // or history row matches, every fallback below is skipped and
                                    // the header keeps only the mapped values.
                                    if (extraReader.Read())
                                    {

                                        // The null check matters because this block is shared with
                                        // credits. Only an invoice record built from a header row
                                        // is touched here.
                                        if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE && esdRecordInvoice != null)
                                        {

                                            // Each fallback applies only when the mapping does not
                                            // list that field, so mapped values always win. Sales
                                            // becomes totalExTax, amount becomes totalIncTax, tax
                                            // becomes totalTax and freight becomes
                                            // totalFreightExTax.
                                            if (!dataMapping.exportFieldMap.ContainsKey("totalExTax")) { esdRecordInvoice.totalExTax = Convert.ToDecimal(extraReader[0]); }
                                            if (!dataMapping.exportFieldMap.ContainsKey("totalIncTax")) { esdRecordInvoice.totalIncTax = Convert.ToDecimal(extraReader[1]); }
                                            if (!dataMapping.exportFieldMap.ContainsKey("totalTax")) { esdRecordInvoice.totalTax = Convert.ToDecimal(extraReader[2]); }
                                            if (!dataMapping.exportFieldMap.ContainsKey("totalFreightExTax")) { esdRecordInvoice.totalFreightExTax = Convert.ToDecimal(extraReader[3]); }
                                            // Because description is unmapped on this path, the
                                            // mapping never assigned it. The blank check therefore
                                            // normally selects column 10, the transaction
                                            // description.
                                            if (!dataMapping.exportFieldMap.ContainsKey("description")) { esdRecordInvoice.description = String.IsNullOrWhiteSpace(esdRecordInvoice.description) ? extraReader[10].ToString() : ""; }
                                            // Column 11 is amount minus AMTPST. For example, an
                                            // amount of 110 with AMTPST 40 gives a balance of 70.
                                            if (!dataMapping.exportFieldMap.ContainsKey("balance")) { esdRecordInvoice.balance = Convert.ToDecimal(extraReader[11]); }


                                            // The five extra charge columns, positions 4 to 8, are
                                            // converted every time, whether or not they are used.
                                            // A database null in any of them throws
                                            // InvalidCastException, which the inner catch reports
                                            // as a processing error.
                                            decimal totalExtraChargesExTax1 = Convert.ToDecimal(extraReader[4]);
                                            decimal totalExtraChargesExTax2 = Convert.ToDecimal(extraReader[5]);
                                            decimal totalExtraChargesExTax3 = Convert.ToDecimal(extraReader[6]);
                                            decimal totalExtraChargesExTax4 = Convert.ToDecimal(extraReader[7]);
                                            decimal totalExtraChargesExTax5 = Convert.ToDecimal(extraReader[8]);

                                            // The header's extra charges become the sum of the
                                            // five columns. For example, 5 + 0 + 2.5 + 0 + 1 gives
                                            // 8.5.
                                            if (dataMapping.exportFieldMap.ContainsKey("totalExtraChargesExTax") && extraReader[dataMapping.getDataMappingFieldAlias("totalExtraChargesExTax")] != DBNull.Value) { esdRecordInvoice.totalExtraChargesExTax = totalExtraChargesExTax1 + totalExtraChargesExTax2 + totalExtraChargesExTax3 + totalExtraChargesExTax4 + totalExtraChargesExTax5; }
                                            if (dataMapping.exportFieldMap.ContainsKey("totalLeviesExTax") && extraReader[dataMapping.getDataMappingFieldAlias("totalLeviesExTax")] != DBNull.Value) { esdRecordInvoice.totalLeviesExTax = Convert.ToDecimal(extraReader[8]); }
                                        }
                                        else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_CREDIT)
                                        {

                                            // Credit fallbacks read the negated totals query by
                                            // position and apply only to unmapped fields. Sales
                                            // becomes totalExTax, negated amount becomes
                                            // totalIncTax, tax becomes totalTax, and column 3
                                            // becomes totalExtraChargesExTax.
                                            if (!dataMapping.exportFieldMap.ContainsKey("totalExTax")) { esdRecordCredit.totalExTax = Convert.ToDecimal(extraReader[0]); }
                                            if (!dataMapping.exportFieldMap.ContainsKey("totalIncTax")) { esdRecordCredit.totalIncTax = Convert.ToDecimal(extraReader[1]); }
                                            if (!dataMapping.exportFieldMap.ContainsKey("totalTax")) { esdRecordCredit.totalTax = Convert.ToDecimal(extraReader[2]); }
                                            if (!dataMapping.exportFieldMap.ContainsKey("totalExtraChargesExTax")) { esdRecordCredit.totalExtraChargesExTax = Convert.ToDecimal(extraReader[3]); }
                                            // Column 11 is (amount minus AMTPST) negated. For
                                            // example, amount -110 and AMTPST -50 give an
                                            // appliedAmount of 60.
                                            if (!dataMapping.exportFieldMap.ContainsKey("appliedAmount")) { esdRecordCredit.appliedAmount = Convert.ToDecimal(extraReader[11]); }

                                            // Looks up the credit's debtor, order number, date,
                                            // salesperson name, tax number and user field in both
                                            // transaction and history files for type '67'. The
                                            // INNER JOIN drops rows whose salesperson has no
                                            // master record; in that case no overrides are
                                            // applied.
                                            string creditSqlQuery = "SELECT DTRN_DBTNO, DTRN_ONO, DTRN_DATE, DTRN_INVNO, SMAN_NAME, DTRN_TAXNO ,DTRN_USER0 FROM DEBTORS_TRANSACTION_FILE INNER JOIN SALEPERSONS_MASTER_FILE ON (DEBTORS_TRANSACTION_FILE.DTRN_SMAN = SALEPERSONS_MASTER_FILE.SMAN_NO) WHERE DTRN_TYPE='67' AND DTRN_INVNO = '" + keyRecordID.Replace("'", "''") + "' UNION SELECT DHIST_DBTNO, DHIST_ONO, DHIST_DATE, DHIST_INVNO, SMAN_NAME, DHIST_TAXNO, DHIST_USER0 FROM DEBTORS_HISTORY_FILE INNER JOIN SALEPERSONS_MASTER_FILE ON (DEBTORS_HISTORY_FILE.DHIST_SMAN = SALEPERSONS_MASTER_FILE.SMAN_NO) WHERE DHIST_TYPE='67' AND DHIST_INVNO = '" + keyRecordID.Replace("'", "''") + "'";

                                            // Log the request.
                                            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Attempting to obtain additional credit customer account enquiry " + recordType + " record data from " + CONNECTOR_INTERNAL_NAME + " data source.", "SQL Query: " + creditSqlQuery, MessageLogEvent.DEBUG);

                                            // A third reader is opened on the same connection
                                            // while the header and totals readers are still open.
                                            OdbcCommand credCommand = new OdbcCommand(creditSqlQuery, connection);
                                            OdbcDataReader credReader = credCommand.ExecuteReader();

                                            // When a row is found, these assignments replace any
                                            // mapped values without checking the field map. The
                                            // salesperson join is the final source for these
                                            // credit header fields.
                                            if (credReader.Read())
                                            {
                                                // Column 0 is the debtor number. It is used for both
                                                // the customer key and the displayed account code.
                                                esdRecordCredit.keyCustomerAccountID = credReader[0].ToString();
                                                esdRecordCredit.customerAccountCode = esdRecordCredit.keyCustomerAccountID;
                                                // Column 1 is the order number column, exposed as
                                                // the credit's reference key.
                                                esdRecordCredit.referenceKeyID = credReader[1].ToString();

                                                // There is no null check here. A null date in this
                                                // row throws InvalidCastException and fails the
                                                // request through the inner catch.
                                                TimeSpan currentTime = Convert.ToDateTime(credReader[2]) - Jan1st1970;
                                                esdRecordCredit.creationDate = (long)currentTime.TotalMilliseconds;
                                                esdRecordCredit.creditDate = esdRecordCredit.creationDate;

                                                // salesRepCode is always cleared to an empty string,
                                                // while the name comes from the salesperson master
                                                // file.
                                                esdRecordCredit.salesRepName = credReader[4].ToString();
                                                esdRecordCredit.salesRepCode = "";
                                                esdRecordCredit.taxNumber = credReader[5].ToString();
                                                // Column 6 is the transaction user field, used as
                                                // the credit number and replacing any mapped
                                                // creditNumber.
                                                esdRecordCredit.creditNumber = credReader[6].ToString();
                                            }
                                        }
                                    }
                                }

                                // Invoices, order sales and quotes share one line query against
                                // the invoice line file. They differ only in how each record type
                                // reads the lines afterwards.
                                if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE || recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_ORDER_SALE || recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_QUOTE)
                                {
                                    // This stays empty unless the optional line code property is
                                    // set, which keeps the column list at exactly fourteen
                                    // columns.
                                    string selectOptLineGrpQuery = "";

                                    if (!String.IsNullOrWhiteSpace(selectOptLineGrp))
                                    {
                                        // For example, a property value DIL_USER2 produces
                                        // ",DIL_USER2 ". That adds a fifteenth column just before
                                        // FROM, which the invoice line loop reads at index 14.
                                        selectOptLineGrpQuery = "," + selectOptLineGrp + " ";
                                    }
                                    // Columns 0 to 13 are fixed in this order, and the optional
                                    // extra column is index 14. Lines are matched by DIL_DIHLINK
                                    // against the escaped recordId, so the result depends on the
                                    // mapping having supplied recordLinkID.
                                    sqlQuery3 = "SELECT DIL_ITMNO, DIL_SEQ, DIL_DES, DIL_QTYORD, DIL_QTYDEL, DIL_QTYBO, DIL_TAXBASE, DIL_ORDERTOTAL, DIL_SELLTOTAL, DIL_USER0, DIL_USER1, DIL_SELL, DIL_TAXP, DIL_TRANTYPE " + selectOptLineGrpQuery + "FROM DEBTORS_INVOICE_LINE_FILE WHERE DIL_DIHLINK = '" + recordId.Replace("'", "''") + "'";
                                }
                                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_BACKORDER)
                                {
                                    // Back order lines come from the order line file linked by
                                    // recordId. Rows with an empty item number are excluded, so
                                    // text-only rows never appear.
                                    sqlQuery3 = "SELECT DOL_ITMNO, DOL_DES, DOL_QTYORD, DOL_ORDERTOTAL, DOL_SELLTOTAL, DOL_TAXBASE, DOL_QTYDEL FROM DEBTORS_ORDERS_LINE_FILE WHERE DOL_LINK = '" + recordId.Replace("'", "''") + "' AND DOL_ITMNO <> ''";
                                }
                                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_CREDIT)
                                {
                                    // Credit lines are found through the invoice header by record
                                    // key and customer, not by recordId. The customer is matched
                                    // against either DIH_DBTNO or DIH_CENTDEBT, and against the
                                    // transaction or history debtor. Blank item numbers are
                                    // excluded. The columns, by position, are item, item
                                    // description, header user field, quantity, tax base, units, a
                                    // computed value, sell total and order total.
                                    sqlQuery3 = "SELECT DIL_ITMNO, ITM_DES, DIH_USER0, DIL_QTYORD, DIL_TAXBASE, ITM_UNITS, DIL_SELLTOTAL - (DIL_TAXBASE * DIL_QTYORD), DIL_SELLTOTAL, DIL_ORDERTOTAL FROM DEBTORS_TRANSACTION_FILE INNER JOIN DEBTORS_INVOICE_HEADER_FILE ON (DEBTORS_TRANSACTION_FILE.DTRN_TYPE = DEBTORS_INVOICE_HEADER_FILE.DIH_TYPE) INNER JOIN DEBTORS_INVOICE_LINE_FILE ON (DEBTORS_INVOICE_LINE_FILE.DIL_DIHLINK = DEBTORS_INVOICE_HEADER_FILE.DIH_LINK) INNER JOIN INVENTORY_MASTER_FILE ON (DEBTORS_INVOICE_LINE_FILE.DIL_ITMNO = INVENTORY_MASTER_FILE.ITM_NO) WHERE DIH_TYPE='67' AND DIH_INVNO = '" + keyRecordID.Replace("'", "''") + "' AND (DIH_DBTNO = '" + keyCustomerAccountID.Replace("'", "''") + "' OR DIH_CENTDEBT='" + keyCustomerAccountID.Replace("'", "''") + "') AND DTRN_DBTNO = '" + keyCustomerAccountID.Replace("'", "''") + "' AND DTRN_INVNO = '" + keyRecordID.Replace("'", "''") + "' AND DIL_ITMNO <> '' UNION SELECT DIL_ITMNO, ITM_DES, DIH_USER0, DIL_QTYORD, DIL_TAXBASE, ITM_UNITS, DIL_SELLTOTAL - (DIL_TAXBASE * DIL_QTYORD), DIL_SELLTOTAL, DIL_ORDERTOTAL FROM DEBTORS_HISTORY_FILE INNER JOIN DEBTORS_INVOICE_HEADER_FILE ON (DEBTORS_HISTORY_FILE.DHIST_TYPE = DEBTORS_INVOICE_HEADER_FILE.DIH_TYPE) INNER JOIN DEBTORS_INVOICE_LINE_FILE ON (DEBTORS_INVOICE_LINE_FILE.DIL_DIHLINK = DEBTORS_INVOICE_HEADER_FILE.DIH_LINK) INNER JOIN INVENTORY_MASTER_FILE ON (DEBTORS_INVOICE_LINE_FILE.DIL_ITMNO = INVENTORY_MASTER_FILE.ITM_NO) WHERE DIH_TYPE='67' AND DIH_INVNO = '" + keyRecordID.Replace("'", "''") + "' AND (DIH_DBTNO = '" + keyCustomerAccountID.Replace("'", "''") + "' OR DIH_CENTDEBT='" + keyCustomerAccountID.Replace("'", "''") + "') AND DHIST_DBTNO = '" + keyCustomerAccountID.Replace("'", "''") + "' AND DHIST_INVNO = '" + keyRecordID.Replace("'", "''") + "' AND DIL_ITMNO <> ''";

                                }
                                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_PAYMENT)
                                {

                                    // This reads the header reader before it is closed below; the
                                    // line query could not be built after the close. The literal
                                    // 'T' or 'H' in column 0 chooses whether related entries are
                                    // sought in the transaction file or the history file.
                                    if (reader[0].ToString() == "T")
                                    {
                                        // Column 1 is the payment's PSTTO value, escaped and
                                        // matched against DTRN_INVNO. Only entries of the four
                                        // listed types are returned, as type, date, amount and
                                        // invoice number, in that order.
                                        sqlQuery3 = "SELECT DTRN_TYPE, DTRN_DATE, DTRN_AMT, DTRN_INVNO FROM DEBTORS_TRANSACTION_FILE WHERE DTRN_INVNO='" + reader[1].ToString().Replace("'", "''") + "' AND DTRN_TYPE IN (72, 73, 80, 83)";

                                    }
                                    else
                                    {
                                        // This is the history-file version of the same lookup,
                                        // with the same four-column order that the payment line
                                        // block reads by position.
                                        sqlQuery3 = "SELECT DHIST_TYPE, DHIST_DATE, DHIST_AMT, DHIST_INVNO FROM DEBTORS_HISTORY_FILE WHERE DHIST_INVNO='" + reader[1].ToString().Replace("'", "''") + "' AND DHIST_TYPE IN (72, 73, 80, 83)";
                                    }
                                }
                            }
                            // The header reader must be closed here, after every read from it,
                            // including the payment row values used just above. The variable is
                            // then reused for the line reader.
                            reader.Close();

                            // An empty sqlQuery3 means no header row was read. The line step is
                            // skipped, no record array is assigned, and the method still reports
                            // success.
                            if (sqlQuery3 != String.Empty)
                            {
                                // Log the request.
                                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Attempting to obtain customer account enquiry " + recordType + " record line data from " + CONNECTOR_INTERNAL_NAME + " data source.", "SQL Query: " + sqlQuery3, MessageLogEvent.DEBUG);

                                // The line query reuses both the command and reader variables on
                                // the same connection.
                                command = new OdbcCommand(sqlQuery3, connection);
                                reader = command.ExecuteReader();

                                // Each record type block reads all line rows, attaches them to the
                                // header record, and only then assigns the record array to the
                                // document. A failure mid-loop therefore leaves the document
                                // without records.
                                if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE && esdRecordInvoice != null)
                                {

                                    List<ESDRecordCustomerAccountEnquiryInvoiceLine> esdRecordInvoiceLines = new List<ESDRecordCustomerAccountEnquiryInvoiceLine>();

                                    // Every line row becomes one line, in the order the database
                                    // returns them, since the query has no ORDER BY.
                                    while (reader.Read())
                                    {

                                        ESDRecordCustomerAccountEnquiryInvoiceLine esdRecordInvoiceLine = new ESDRecordCustomerAccountEnquiryInvoiceLine();
                                        // Invoice lines are read by column name, so these names
                                        // must match the select list of the invoice line query
                                        // above.
                                        esdRecordInvoiceLine.lineItemCode = reader["DIL_ITMNO"].ToString();
                                        // DIL_SEQ is used as both the line ID and the key, so
                                        // lines are identified by sequence rather than by item
                                        // code.
                                        esdRecordInvoiceLine.lineItemID = reader["DIL_SEQ"].ToString();
                                        esdRecordInvoiceLine.keyInvoiceLineID = esdRecordInvoiceLine.lineItemID;
                                        esdRecordInvoiceLine.description = reader["DIL_DES"].ToString();
                                        // The transaction type decides whether the line is an item
                                        // with quantities and prices or a text line.
                                        string recordLineType = reader["DIL_TRANTYPE"].ToString();

                                        // Every invoice line gets the same fixed language
                                        // constant, whether it is an item or a text line.
                                        esdRecordInvoiceLine.language = WebResultConstants.LANG_EN_AU;

                                        // A line whose DIL_TRANTYPE is "84" becomes a text line
                                        // that keeps only code, ID, description and language. All
                                        // other lines get quantities, totals, prices and currency.
                                        if (recordLineType != "84")
                                        {

                                            esdRecordInvoiceLine.lineType = ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_ITEM;
                                            // These conversions have no null checks. A database
                                            // null in a quantity or total column throws
                                            // InvalidCastException and fails the whole request
                                            // through the inner catch.
                                            esdRecordInvoiceLine.quantityOrdered = Convert.ToDecimal(reader["DIL_QTYORD"]);
                                            esdRecordInvoiceLine.quantityDelivered = Convert.ToDecimal(reader["DIL_QTYDEL"]);
                                            esdRecordInvoiceLine.quantityBackordered = Convert.ToDecimal(reader["DIL_QTYBO"]);
                                            esdRecordInvoiceLine.totalPriceExTax = Convert.ToDecimal(reader["DIL_ORDERTOTAL"]);
                                            esdRecordInvoiceLine.totalPriceIncTax = Convert.ToDecimal(reader["DIL_SELLTOTAL"]);
                                            // Line tax is derived, not read. For example, a sell
                                            // total of 110 and an order total of 100 give
                                            // totalPriceTax 10.
                                            esdRecordInvoiceLine.totalPriceTax = esdRecordInvoiceLine.totalPriceIncTax - esdRecordInvoiceLine.totalPriceExTax;

                                            // The line's tax percent is kept both as the reported
                                            // rate and for deriving a missing price when nothing
                                            // was delivered.
                                            decimal lineTaxRatePercent = Convert.ToDecimal(reader["DIL_TAXP"]);
                                            esdRecordInvoiceLine.taxCodeRatePercent = lineTaxRatePercent;

                                            // When goods were delivered, the unknown unit price is
                                            // derived by dividing a line total by the delivered
                                            // quantity. The outer check guarantees that divisor is
                                            // not zero.
                                            if (esdRecordInvoiceLine.quantityDelivered != 0)
                                            {
                                                if (invUnitPriceAsIncTax == "Y")
                                                {
                                                    // With the flag "Y", DIL_TAXBASE is the inc-tax unit
                                                    // price. For example, an order total of 200 with 4
                                                    // delivered gives priceExTax 50, and a tax base of
                                                    // 55 then gives priceTax 5. A zero total gives a
                                                    // zero price.
                                                    esdRecordInvoiceLine.priceIncTax = Convert.ToDecimal(reader["DIL_TAXBASE"]);
                                                    esdRecordInvoiceLine.priceExTax = esdRecordInvoiceLine.totalPriceExTax != 0M ? esdRecordInvoiceLine.totalPriceExTax / esdRecordInvoiceLine.quantityDelivered : esdRecordInvoiceLine.totalPriceExTax;
                                                    esdRecordInvoiceLine.priceTax = esdRecordInvoiceLine.priceIncTax - esdRecordInvoiceLine.priceExTax;
                                                }
                                                else
                                                {
                                                    // Otherwise DIL_TAXBASE is the ex-tax unit price.
                                                    // For example, a sell total of 220 over 4 delivered
                                                    // gives priceIncTax 55, and a tax base of 50 then
                                                    // gives priceTax 5.
                                                    esdRecordInvoiceLine.priceExTax = Convert.ToDecimal(reader["DIL_TAXBASE"]);
                                                    esdRecordInvoiceLine.priceIncTax = esdRecordInvoiceLine.totalPriceIncTax != 0M ? esdRecordInvoiceLine.totalPriceIncTax / esdRecordInvoiceLine.quantityDelivered : esdRecordInvoiceLine.totalPriceIncTax;
                                                    esdRecordInvoiceLine.priceTax = esdRecordInvoiceLine.priceIncTax - esdRecordInvoiceLine.priceExTax;
                                                }
                                            }
                                            else
                                            {
                                                // With nothing delivered, the totals cannot yield a
                                                // unit price, so the unit sell price DIL_SELL is
                                                // used and the other price is derived from the line
                                                // tax percent.
                                                if (invUnitPriceAsIncTax == "Y")
                                                {
                                                    esdRecordInvoiceLine.priceIncTax = Convert.ToDecimal(reader["DIL_SELL"]);
                                                    // For example, DIL_SELL 110 at 10 percent gives 110
                                                    // / 1.1 = 100 ex tax and priceTax 10. A zero sell
                                                    // price skips the division and stays zero.
                                                    esdRecordInvoiceLine.priceExTax = esdRecordInvoiceLine.priceIncTax != 0M ? esdRecordInvoiceLine.priceIncTax / (1M + (lineTaxRatePercent / 100M)) : esdRecordInvoiceLine.priceIncTax;
                                                    esdRecordInvoiceLine.priceTax = esdRecordInvoiceLine.priceIncTax - esdRecordInvoiceLine.priceExTax;

                                                }
                                                else
                                                {
                                                    // For example, DIL_SELL 100 at 10 percent gives 100
                                                    // + 100 × 10 / 100 = 110 inc tax and priceTax 10. A
                                                    // zero sell price stays zero.
                                                    esdRecordInvoiceLine.priceExTax = Convert.ToDecimal(reader["DIL_SELL"]);
                                                    esdRecordInvoiceLine.priceIncTax = esdRecordInvoiceLine.priceExTax != 0M ? esdRecordInvoiceLine.priceExTax + (esdRecordInvoiceLine.priceExTax * lineTaxRatePercent / 100M) : esdRecordInvoiceLine.priceExTax;
                                                    esdRecordInvoiceLine.priceTax = esdRecordInvoiceLine.priceIncTax - esdRecordInvoiceLine.priceExTax;
                                                }
                                            }
                                            
                                            // Only item lines get a currency. Text lines leave
                                            // currencyCode at its default.
                                            esdRecordInvoiceLine.currencyCode = properties.getAdaptorProperty("CompanyCurrencyISOCode");
                                        }
                                        else
                                        {
                                            // Text lines carry no quantities or prices, so they
                                            // add nothing to any total.
                                            esdRecordInvoiceLine.lineType = ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_TEXT;
                                        }

                                        // Index 14 exists only when the optional column was
                                        // appended to the line query. The property check guards
                                        // against reading past the fourteen fixed columns.
                                        if (!String.IsNullOrWhiteSpace(selectOptLineGrp) && reader[14] != DBNull.Value) { esdRecordInvoiceLine.referenceLineCode = reader[14].ToString(); }

                                        esdRecordInvoiceLines.Add(esdRecordInvoiceLine);
                                    }
                                    // Lines are attached only after the loop finishes, so an
                                    // exception on any line leaves the invoice without lines.
                                    esdRecordInvoice.lines = esdRecordInvoiceLines.ToArray();

                                    // This is the only place invoice records reach the document.
                                    // An invoice whose header was read but whose line step did not
                                    // run returns none.
                                    esdDocumentCustomerAccount.invoiceRecords = esdRecordInvoices.ToArray();
                                }
                                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_ORDER_SALE && esdRecordOrderSale != null)
                                {
                                    // Order sale lines come from the same invoice line query, but
                                    // none of them reads the optional line code column.
                                    List<ESDRecordCustomerAccountEnquiryOrderSaleLine> esdRecordOrderSaleLines = new List<ESDRecordCustomerAccountEnquiryOrderSaleLine>();

                                    while (reader.Read())
                                    {

                                        ESDRecordCustomerAccountEnquiryOrderSaleLine esdRecordOrderSaleLine = new ESDRecordCustomerAccountEnquiryOrderSaleLine();
                                        // Every line starts as an item and is switched to text
                                        // below when its transaction type is "84".
                                        esdRecordOrderSaleLine.lineType = ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_ITEM;
                                        esdRecordOrderSaleLine.lineItemCode = reader["DIL_ITMNO"].ToString();
                                        esdRecordOrderSaleLine.lineItemID = reader["DIL_SEQ"].ToString();
                                        esdRecordOrderSaleLine.keyOrderSaleLineID = esdRecordOrderSaleLine.lineItemID;
                                        esdRecordOrderSaleLine.description = reader["DIL_DES"].ToString();

                                        esdRecordOrderSaleLine.language = WebResultConstants.LANG_EN_AU;
                                        string recordLineType = reader["DIL_TRANTYPE"].ToString();

                                        // The same "84" test as for invoice lines. Text lines get
                                        // no quantities, prices or currency and add nothing to the
                                        // header totals.
                                        if (recordLineType != "84")
                                        {
                                            esdRecordOrderSaleLine.quantityOrdered = Convert.ToDecimal(reader["DIL_QTYORD"]);
                                            esdRecordOrderSaleLine.quantityDelivered = Convert.ToDecimal(reader["DIL_QTYDEL"]);
                                            esdRecordOrderSaleLine.quantityBackordered = Convert.ToDecimal(reader["DIL_QTYBO"]);
                                            esdRecordOrderSaleLine.totalPriceExTax = Convert.ToDecimal(reader["DIL_ORDERTOTAL"]);
                                            esdRecordOrderSaleLine.totalPriceIncTax = Convert.ToDecimal(reader["DIL_SELLTOTAL"]);
                                            esdRecordOrderSaleLine.totalPriceTax = esdRecordOrderSaleLine.totalPriceIncTax - esdRecordOrderSaleLine.totalPriceExTax;

                                            // Order sale unit prices always divide by the quantity
                                            // ordered, whatever was delivered. A zero quantity
                                            // ordered raises DivideByZeroException, which the
                                            // inner catch reports as a processing error.
                                            if (invUnitPriceAsIncTax == "Y")
                                            {
                                                esdRecordOrderSaleLine.priceIncTax = Convert.ToDecimal(reader["DIL_TAXBASE"]);
                                                // For example, an order total of 300 with 6 ordered
                                                // gives priceExTax 50, while DIL_TAXBASE is taken as
                                                // the inc-tax unit price.
                                                esdRecordOrderSaleLine.priceExTax = esdRecordOrderSaleLine.totalPriceExTax / esdRecordOrderSaleLine.quantityOrdered;
                                            }
                                            else
                                            {
                                                // For example, DIL_TAXBASE 50 is the ex-tax unit
                                                // price, and a sell total of 330 over 6 ordered
                                                // gives priceIncTax 55.
                                                esdRecordOrderSaleLine.priceExTax = Convert.ToDecimal(reader["DIL_TAXBASE"]);
                                                esdRecordOrderSaleLine.priceIncTax = esdRecordOrderSaleLine.totalPriceIncTax / esdRecordOrderSaleLine.quantityOrdered;
                                            }
                                            // Unit tax is the difference between the two unit
                                            // prices, so in the example above priceTax is 5.
                                            esdRecordOrderSaleLine.priceTax = esdRecordOrderSaleLine.priceIncTax - esdRecordOrderSaleLine.priceExTax;

                                            // Item lines always take the company currency
                                            // property, independent of any currency mapped on the
                                            // header.
                                            esdRecordOrderSaleLine.currencyCode = properties.getAdaptorProperty("CompanyCurrencyISOCode");

                                            // Add header totals.
                                            esdRecordOrderSale.totalExTax += esdRecordOrderSaleLine.totalPriceExTax;
                                            // Line totals add onto whatever the header mapping
                                            // already assigned, starting from zero if it assigned
                                            // nothing. For example, a mapped totalTax of 0 with
                                            // line taxes 10 and 5 ends at 15; a mapped 15 would
                                            // end at 30.
                                            esdRecordOrderSale.totalTax += esdRecordOrderSaleLine.totalPriceTax;
                                            esdRecordOrderSale.totalIncTax += esdRecordOrderSaleLine.totalPriceIncTax;

                                        }
                                        else
                                        {
                                            // Text lines keep their code, ID, description and
                                            // language but skip the header totals.
                                            esdRecordOrderSaleLine.lineType = ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_TEXT;
                                        }

                                        esdRecordOrderSaleLines.Add(esdRecordOrderSaleLine);
                                    }
                                    // The order sale record gets its lines only after the loop.
                                    // The document's order sale array is assigned right after, so
                                    // both are absent if any line fails.
                                    esdRecordOrderSale.lines = esdRecordOrderSaleLines.ToArray();

                                    // This assigns the one-element array built from the list
                                    // created when the header row was read.
                                    esdDocumentCustomerAccount.orderSaleRecords = esdRecordOrderSales.ToArray();
                                }
                                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_CREDIT && esdRecordCredit != null)
                                {
                                    // Credit lines are read by position from the credit line
                                    // query, and every row becomes an item line with no text-line
                                    // test.
                                    List<ESDRecordCustomerAccountEnquiryCreditLine> esdRecordCreditLines = new List<ESDRecordCustomerAccountEnquiryCreditLine>();

                                    while (reader.Read())
                                    {
                                        // The item code fills code, ID and key, so two lines for
                                        // the same item share an ID. The description joins item
                                        // description and header user field, for example "Widget -
                                        // A12". Tax is sell total minus order total, 22 - 20 = 2.
                                        // priceIncTax is sell total over quantity, 22 / 2 = 11, or
                                        // 0 when the quantity is zero or negative.
                                        ESDRecordCustomerAccountEnquiryCreditLine esdRecordCreditLine = new ESDRecordCustomerAccountEnquiryCreditLine
                                        {
                                            lineType = ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_ITEM,
                                            lineItemCode = reader[0].ToString(),
                                            lineItemID = reader[0].ToString(),
                                            keyCreditLineID = reader[0].ToString(),
                                            description = reader[1] + " - " + reader[2],
                                            quantity = Convert.ToDecimal(reader[3]),
                                            priceExTax = Convert.ToDecimal(reader[4]),
                                            unit = reader[5].ToString(),
                                            totalPriceIncTax = Convert.ToDecimal(reader[7]),
                                            totalPriceExTax = Convert.ToDecimal(reader[8]),
                                            totalPriceTax = Convert.ToDecimal(reader[7]) - Convert.ToDecimal(reader[8]),
                                            priceIncTax = Convert.ToDecimal(reader[3]) > 0 ? Convert.ToDecimal(reader[7]) / Convert.ToDecimal(reader[3]) : 0,
                                            currencyCode = properties.getAdaptorProperty("CompanyCurrencyISOCode")
                                        };

                                        esdRecordCreditLines.Add(esdRecordCreditLine);
                                    }
                                    // The lines are attached to the credit record, whose header
                                    // fields were already settled by the mapping, totals and
                                    // salesperson passes.
                                    esdRecordCredit.lines = esdRecordCreditLines.ToArray();

                                    // The credit array reaches the document only after all lines
                                    // converted successfully.
                                    esdDocumentCustomerAccount.creditRecords = esdRecordCredits.ToArray();
                                }
                                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_BACKORDER && esdRecordBackOrder != null)
                                {
                                    // Back order lines are read by name from the order line query.
                                    // Every row becomes an item line, since blank item rows were
                                    // filtered out in SQL.
                                    List<ESDRecordCustomerAccountEnquiryBackOrderLine> esdRecordBackOrderLines = new List<ESDRecordCustomerAccountEnquiryBackOrderLine>();

                                    while (reader.Read())
                                    {
                                        ESDRecordCustomerAccountEnquiryBackOrderLine esdRecordBackOrderLine =
                                            new ESDRecordCustomerAccountEnquiryBackOrderLine();
                                        esdRecordBackOrderLine.lineType = ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_ITEM;
                                        // The item code fills code, ID and key, so repeated items
                                        // on one back order share the same line ID.
                                        esdRecordBackOrderLine.lineItemCode = reader["DOL_ITMNO"].ToString();
                                        esdRecordBackOrderLine.lineItemID = esdRecordBackOrderLine.lineItemCode;
                                        esdRecordBackOrderLine.keyBackOrderLineID = esdRecordBackOrderLine.lineItemCode;
                                        esdRecordBackOrderLine.description = reader["DOL_DES"].ToString();
                                        // Quantities have no null checks, so a null in either
                                        // column fails the request through the inner catch.
                                        esdRecordBackOrderLine.quantityOrdered = Convert.ToDecimal(reader["DOL_QTYORD"]);
                                        esdRecordBackOrderLine.quantityDelivered = Convert.ToDecimal(reader["DOL_QTYDEL"]);
                                        // The backordered quantity is derived rather than read.
                                        // For example, 10 ordered and 4 delivered gives 6.
                                        esdRecordBackOrderLine.quantityBackordered = esdRecordBackOrderLine.quantityOrdered - esdRecordBackOrderLine.quantityDelivered;
                                        esdRecordBackOrderLine.totalPriceExTax = Convert.ToDecimal(reader["DOL_ORDERTOTAL"]);
                                        esdRecordBackOrderLine.totalPriceIncTax = Convert.ToDecimal(reader["DOL_SELLTOTAL"]);
                                        esdRecordBackOrderLine.totalPriceTax = esdRecordBackOrderLine.totalPriceIncTax - esdRecordBackOrderLine.totalPriceExTax;

                                        // With the flag "Y", DOL_TAXBASE is the inc-tax unit price
                                        // and the ex-tax price is the order total over quantity
                                        // ordered. For example, 300 over 6 gives 50. A zero
                                        // quantity ordered raises DivideByZeroException here.
                                        if (invUnitPriceAsIncTax == "Y")
                                        {
                                            esdRecordBackOrderLine.priceIncTax = Convert.ToDecimal(reader["DOL_TAXBASE"]);
                                            esdRecordBackOrderLine.priceExTax = esdRecordBackOrderLine.totalPriceExTax / esdRecordBackOrderLine.quantityOrdered;
                                        }
                                        else
                                        {
                                            // Otherwise the inc-tax price is the sell total over
                                            // quantity ordered, for example 330 over 6 gives 55,
                                            // and DOL_TAXBASE is the ex-tax price. This also
                                            // divides by quantity ordered, so the same zero rule
                                            // applies.
                                            esdRecordBackOrderLine.priceIncTax = esdRecordBackOrderLine.totalPriceIncTax / esdRecordBackOrderLine.quantityOrdered;
                                            esdRecordBackOrderLine.priceExTax = Convert.ToDecimal(reader["DOL_TAXBASE"]);
                                        }

                                        // Unit tax is the difference of the two unit prices, so in
                                        // the examples above it is 5.
                                        esdRecordBackOrderLine.priceTax = esdRecordBackOrderLine.priceIncTax - esdRecordBackOrderLine.priceExTax;

                                        esdRecordBackOrderLine.currencyCode = properties.getAdaptorProperty("CompanyCurrencyISOCode");

                                        // Add header totals.
                                        esdRecordBackOrder.totalExTax += esdRecordBackOrderLine.totalPriceExTax;
                                        // As with order sales, each line's totals are added onto
                                        // the mapped header totals, and every back order line
                                        // contributes because there are no text lines here.
                                        esdRecordBackOrder.totalTax += esdRecordBackOrderLine.totalPriceTax;
                                        esdRecordBackOrder.totalIncTax += esdRecordBackOrderLine.totalPriceIncTax;

                                        esdRecordBackOrderLines.Add(esdRecordBackOrderLine);
                                    }
                                    // The lines are attached and the array is assigned only after
                                    // every row converted, so a failure leaves the document
                                    // without back orders.
                                    esdRecordBackOrder.lines = esdRecordBackOrderLines.ToArray();

                                    esdDocumentCustomerAccount.backOrderRecords = esdRecordBackOrders.ToArray();
                                }
                                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_PAYMENT && esdRecordPayment != null)
                                {

                                    // The payment line list receives at most one entry, because
                                    // only the first row of the line query is read.
                                    List<ESDRecordCustomerAccountEnquiryPaymentLine> esdRecordPaymentLines = new List<ESDRecordCustomerAccountEnquiryPaymentLine>();

                                    // An if rather than a loop: any further related entries
                                    // returned by the query are ignored. With no row, the payment
                                    // is returned with an empty lines array.
                                    if (reader.Read())
                                    {
                                        ESDRecordCustomerAccountEnquiryPaymentLine esdRecordPaymentLine = new ESDRecordCustomerAccountEnquiryPaymentLine();

                                        // The entry type column decides the line type below. It is
                                        // compared as a string, so it must render exactly as the
                                        // listed digits.
                                        string type = reader[0].ToString();

                                        // The line description is the entry's date formatted as
                                        // four-digit year, month and day separated by hyphens. A
                                        // null date throws InvalidCastException and fails the
                                        // request.
                                        esdRecordPaymentLine.description = Convert.ToDateTime(reader[1]).ToString("yyyy-MM-dd");
                                        // The line amount is the raw stored amount. Unlike the
                                        // header amount it is not negated, so a stored -250 stays
                                        // -250 on the line.
                                        esdRecordPaymentLine.amount = Convert.ToDecimal(reader[2]);
                                        esdRecordPaymentLine.currencyCode = properties.getAdaptorProperty("CompanyCurrencyISOCode");
                                        // The line's item code is the related entry's invoice
                                        // number.
                                        esdRecordPaymentLine.lineItemCode = reader[3].ToString();
                                        // Type "73" makes an invoice line. Every other type,
                                        // listed or not, makes an order sale line, because both
                                        // remaining branches assign the same constant.
                                        if (type == "73")
                                        {
                                            esdRecordPaymentLine.lineType = ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_INVOICE;

                                        }
                                        else if (type == "83" || type == "80" || type == "72")
                                        {
                                            esdRecordPaymentLine.lineType = ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_ORDER_SALE;
                                        }
                                        else
                                        {
                                            esdRecordPaymentLine.lineType = ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_ORDER_SALE;
                                        }
                                        esdRecordPaymentLines.Add(esdRecordPaymentLine);
                                    }

                                    // The lines are attached and the payment array is assigned
                                    // even when the line list is empty, so a found payment always
                                    // appears in the document.
                                    esdRecordPayment.lines = esdRecordPaymentLines.ToArray();

                                    esdDocumentCustomerAccount.paymentRecords = esdRecordPayments.ToArray();
                                }
                                // This is an if rather than an else if, but the record type can
                                // match only one block, so at most one line-building block runs
                                // per call.
                                if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_QUOTE && esdRecordQuote != null)
                                {

                                    List<ESDRecordCustomerAccountEnquiryQuoteLine> esdRecordQuoteLines = new List<ESDRecordCustomerAccountEnquiryQuoteLine>();

                                    // Quote lines come from the invoice line query, with the same
                                    // "84" text-line rule as invoices and order sales.
                                    while (reader.Read())
                                    {

                                        ESDRecordCustomerAccountEnquiryQuoteLine esdRecordQuoteLine = new ESDRecordCustomerAccountEnquiryQuoteLine();
                                        esdRecordQuoteLine.lineType = ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_ITEM;
                                        esdRecordQuoteLine.lineItemCode = reader["DIL_ITMNO"].ToString();
                                        esdRecordQuoteLine.lineItemID = reader["DIL_SEQ"].ToString();
                                        esdRecordQuoteLine.keyQuoteLineID = esdRecordQuoteLine.lineItemID;
                                        esdRecordQuoteLine.description = reader["DIL_DES"].ToString();
                                        esdRecordQuoteLine.language = WebResultConstants.LANG_EN_AU;
                                        // The transaction type is read after the common fields, so
                                        // text lines still carry code, ID, description and
                                        // language.
                                        string recordLineType = reader["DIL_TRANTYPE"].ToString();

                                        if (recordLineType != "84")
                                        {
                                            // The quoted quantity comes from DIL_QTYORD. It is
                                            // also the divisor for the derived unit price below.
                                            esdRecordQuoteLine.quantityQuoted = Convert.ToDecimal(reader["DIL_QTYORD"]);
                                            esdRecordQuoteLine.totalPriceExTax = Convert.ToDecimal(reader["DIL_ORDERTOTAL"]);
                                            esdRecordQuoteLine.totalPriceIncTax = Convert.ToDecimal(reader["DIL_SELLTOTAL"]);
                                            esdRecordQuoteLine.totalPriceTax = esdRecordQuoteLine.totalPriceIncTax - esdRecordQuoteLine.totalPriceExTax;

                                            // With the flag "Y", DIL_TAXBASE is the inc-tax unit
                                            // price and the ex-tax price is total over quantity
                                            // quoted. For example, 300 over 6 gives 50. A zero
                                            // quantity quoted raises DivideByZeroException, which
                                            // the inner catch reports as a processing error.
                                            if (invUnitPriceAsIncTax == "Y")
                                            {
                                                esdRecordQuoteLine.priceIncTax = Convert.ToDecimal(reader["DIL_TAXBASE"]);
                                                esdRecordQuoteLine.priceExTax = esdRecordQuoteLine.totalPriceExTax / esdRecordQuoteLine.quantityQuoted;
                                            }
                                            else
                                            {
                                                // Otherwise DIL_TAXBASE is the ex-tax unit price,
                                                // and the inc-tax price is the sell total over
                                                // quantity quoted. For example, 330 over 6 gives 55.
                                                esdRecordQuoteLine.priceExTax = Convert.ToDecimal(reader["DIL_TAXBASE"]);
                                                esdRecordQuoteLine.priceIncTax = esdRecordQuoteLine.totalPriceIncTax / esdRecordQuoteLine.quantityQuoted;
                                            }
                                            // Unit tax is the difference of the two unit prices,
                                            // 55 - 50 = 5 in the example above.
                                            esdRecordQuoteLine.priceTax = esdRecordQuoteLine.priceIncTax - esdRecordQuoteLine.priceExTax;

                                            esdRecordQuoteLine.currencyCode = properties.getAdaptorProperty("CompanyCurrencyISOCode");

                                            // Add header totals.
                                            esdRecordQuote.totalExTax += esdRecordQuoteLine.totalPriceExTax;
                                            // Quote header totals grow by each item line's totals
                                            // on top of any mapped values. For example, two lines
                                            // with totalPriceTax 5 and 3 add 8 to totalTax.
                                            esdRecordQuote.totalTax += esdRecordQuoteLine.totalPriceTax;
                                            esdRecordQuote.totalIncTax += esdRecordQuoteLine.totalPriceIncTax;

                                        }
                                        else
                                        {
                                            // Text quote lines have no quantity, prices or
                                            // currency and leave the header totals unchanged.
                                            esdRecordQuoteLine.lineType = ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_TEXT;
                                        }
                                        esdRecordQuoteLines.Add(esdRecordQuoteLine);
                                    }
                                    // The quote record receives its lines, and the quote array is
                                    // assigned next, both only after every row has converted.
                                    esdRecordQuote.lines = esdRecordQuoteLines.ToArray();

                                    esdDocumentCustomerAccount.quoteRecords = esdRecordQuotes.ToArray();
                                }
                            }

                            // Reached only when the header, totals, credit and line steps all
                            // finished without an exception, including the case where no header
                            // row matched. This flag alone decides the success result at the end.
                            queryResult = true;

                            // Log the request.
                            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Customer Account Enquiry record data obtained from " + CONNECTOR_INTERNAL_NAME + " data source.", sqlQuery + " " + sqlQuery3, MessageLogEvent.DEBUG);

                        }
                        catch (Exception ex)
                        {
                            // Log the exception.
                            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain a custoemr account enquiry record from " + CONNECTOR_INTERNAL_NAME + " data source.", ex.Message + " Query1: " + sqlQuery + " Query2: " + sqlQuery3, MessageLogEvent.ERROR);

                            // Any exception during querying or record building ends here, such as
                            // a missing alias column, a null in an unguarded column, a failed
                            // conversion or a zero divisor. The connection is still closed
                            // afterwards.
                            esdDocumentCustomerAccount.message = "An error occurred whilst trying to obtain a customer account enquiry record from the accounting/ERP system. Either gathering the data has become unresponsive or a data error has occurred. Try requesting the data again or informing us of the issue if it still occurs.";
                            // Set before the Close call that follows. If Close then throws, the
                            // outer catch replaces this status with the connection-missing one.
                            esdDocumentCustomerAccount.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        }
                        // This sits after the inner try/catch, so it runs both after success and
                        // after a handled processing error. An exception from Close goes to the
                        // outer catch.
                        connection.Close();
                    }
                    catch (Exception ex)
                    {
                        // Log the connection/closing exception.
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to " + CONNECTOR_INTERNAL_NAME + " datasource or close its connection.", ex.Message, MessageLogEvent.ERROR);

                        // This covers failures to build or open the connection and failures to
                        // close it. None of the record data gathered so far is reported as success
                        // in this case, because queryResult stays false whenever an exception
                        // reaches the outer catch.
                        esdDocumentCustomerAccount.message = "The customer account enquiry record could not be retrived from the accounting/ERP system due to a connection issue. Please inform us of this issue.";
                        // This status distinguishes connection problems from the processing errors
                        // set in the inner catch.
                        esdDocumentCustomerAccount.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                    }
                }
                else
                {
                    // Log the request.
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Customer account enquiry record cannot be obtained.", "An invalid record type was requested.", MessageLogEvent.ERROR);

                    // Here the record type is valid but its mapping key is absent from
                    // adaptorDataMappingList. The message still calls the record type invalid, so
                    // the log is the only sign that a mapping is missing.
                    esdDocumentCustomerAccount.message = "The customer account enquiry record could not be retrived from the accounting/ERP system since an invalid record type was requested. Please inform us of this issue";
                    // A missing mapping is reported as a connector configuration error, the same
                    // status used for an unknown record type.
                    esdDocumentCustomerAccount.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                }
            }
            else
            {
                // Log the request.
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Customer account enquiry record cannot be obtained.", "An invalid record type was requested.", MessageLogEvent.ERROR);

                // Unknown record types end here without any data source access.
                esdDocumentCustomerAccount.message = "The customer account enquiry record could not be retrived from the accounting/ERP system since an invalid record type was requested. Please inform us of this issue";
                esdDocumentCustomerAccount.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Success overrides any status set earlier. Only the query pass completing sets
            // queryResult, and no failure branch sets it.
            if (queryResult)
            {
                // Attaches the empty configs dictionary created at the start, which stays empty in
                // this method.
                esdDocumentCustomerAccount.configs = configs;
                // An empty result, where no header row matched, also gets RESULT_SUCCESS. Callers
                // tell "not found" from "found" by whether the record array for the requested type
                // is set.
                esdDocumentCustomerAccount.resultStatus = WebResultConstants.RESULT_SUCCESS;
                esdDocumentCustomerAccount.message = "Data successfully obtained.";
            }

            // The document is returned on every path. Callers must read resultStatus to tell
            // success from each failure stage.
            return esdDocumentCustomerAccount;
        }
    }
}
