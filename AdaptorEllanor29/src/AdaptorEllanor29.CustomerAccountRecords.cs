/*
 * Fetches one kind of customer account record (invoices, transactions, order sales, back orders,
 * payments, credits or quotes) from an ODBC accounting data source and maps the rows into an
 * ESDocumentCustomerAccountEnquiry. It first asks getCustomerAccountStatus for the account's
 * payment terms. It then builds one SQL query for the requested type and opens a single
 * connection. For invoices searched by order, a lookup query runs on that connection first. One
 * read loop, branched on recordType again, turns rows into records. Incoming dates are Unix-epoch
 * milliseconds that become SQL clauses through setAccountingRecordDateClause or, for order sales
 * and quotes, in-memory filters; the response starts as an unknown error and is marked successful
 * only after the main read finishes.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Linq;
using EcommerceStandardsDocuments;
using ConnectorLibrary;

namespace AdaptorEllanor29
{
    public partial class AdaptorEllanor29 : Adaptor
    {
        /**
         * First version of method for obtaining account records from a customer account; created specifically for getting invoice records.
         */
        public override ESDocumentCustomerAccountEnquiry getCustomerAccountRecords(string keyCustomerAccountID, string recordType, long beginDate, long endDate, int pageNumber, int numberOfRecords, string outstandingRecords, string searchString, string keyRecordIDs, string searchType)
        {
            // Logs the request at debug level before anything touches the data source, so the
            // account ID appears in the log even when a later step fails.
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get customer account enquiry records for user account ID: " + keyCustomerAccountID + " in " + CONNECTOR_INTERNAL_NAME + ".", "", MessageLogEvent.DEBUG);
            // The response begins as an unknown error. Every path that does not reach the success
            // block at the end either leaves this or replaces it with a more specific error, so a
            // success status is only returned after the main query has completed.
            ESDocumentCustomerAccountEnquiry ecaEnqResponse = new ESDocumentCustomerAccountEnquiry(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain customer account enquiry records from the accounting/ERP system. Please inform us of this issue.", null);

            // Only the list for the requested record type is created; the others stay null. The
            // read loop and the final copy both test for null as well as the type, so rows can
            // only land in the list that was set up.
            List<ESDRecordCustomerAccountEnquiryInvoice> custAcctEnqInvoiceRecords = null;
            ESDRecordCustomerAccountEnquiryInvoice custAcctEnqInvoiceRecord = null;

            List<ESDRecordCustomerAccountEnquiryOrderSale> custAcctEnqOrderSaleLineRecords = null;
            ESDRecordCustomerAccountEnquiryOrderSale custAcctEnqOrderSaleLineRecord = null;

            List<ESDRecordCustomerAccountEnquiryTransaction> custAcctEnqTransactionRecords = null;
            ESDRecordCustomerAccountEnquiryTransaction custAcctEnqTransactionRecord = null;

            List<ESDRecordCustomerAccountEnquiryBackOrder> custAcctEnqBackOrderRecords = null;
            ESDRecordCustomerAccountEnquiryBackOrder custAcctEnqBackOrderRecord = null;

            List<ESDRecordCustomerAccountEnquiryPayment> custAcctEnqPaymentRecords = null;
            ESDRecordCustomerAccountEnquiryPayment custAcctEnqPaymentRecord = null;

            List<ESDRecordCustomerAccountEnquiryCredit> custAcctEnqCreditRecords = null;
            ESDRecordCustomerAccountEnquiryCredit custAcctEnqCreditRecord = null;

            List<ESDRecordCustomerAccountEnquiryQuote> custAcctEnqQuoteRecords = null;
            ESDRecordCustomerAccountEnquiryQuote custAcctEnqQuoteRecord = null;

            // Set only after the main read loop and its trailing steps complete without an
            // exception; it is the single gate for marking the response successful.
            bool dbQuerySuccess = false;
            // Nothing adds entries to this dictionary, so the configs handed back on success is
            // always empty.
            Dictionary<string, string> esdCustomerAccountEnquiryConfigs = new Dictionary<string, string>();

            // Declared outside the try blocks so both error handlers can log the query text that
            // was being built or run.
            string dbQuery = "";
            // Running balance for transaction rows: it starts at the account's closing balance, is
            // walked back one row at a time, and ends as the figure shown on the Start Balance
            // row.
            decimal transAcctRelatedStartBalance = 0;
            bool transAcctRelatedStartBalanceFound = false;

            // Becomes true once the invoice-by-order lookup has opened the connection, telling the
            // main query not to open it a second time; calling Open on an OdbcConnection that is
            // already open throws.
            bool dataConnection = false;

            // With these defaults no due date is calculated, because the invoice branch only calls
            // getAccountRecordTermsDueDate when termsType differs from ACCOUNT_PAYMENT_TERMS_NA.
            string termsValue = "0";
            string termsType = ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_NA;

            // DateTime.MinValue means no bound for the in-memory date filters. These two values
            // are set from beginDate and endDate only for order sales and quotes.
            DateTime beginDateFilter = DateTime.MinValue;
            DateTime endDateFilter = DateTime.MinValue;
            // Unix epoch in UTC, used both to turn incoming millisecond timestamps into DateTime
            // values and to turn database dates back into milliseconds. Subtracting DateTime
            // values ignores their Kind, so a database date one day after the epoch becomes
            // 86400000 whatever the server's time zone.
            DateTime epochCalculationDateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            //First need to determine cust account settlement terms mainly as a calculation for outstanding invoice records (before balance settled) but
            //relevant in cases where due dates need to be determined. The below will not stop execution if it fails. Values will initialise to 0 and ''
            //respectivelky to allow continued execution and just calculate payment due date incorrectly.
            ESDocumentCustomerAccount cusAcct = getCustomerAccountStatus(keyCustomerAccountID, "N", "N", "N");
            // Terms are taken only when the status call succeeds with exactly one account record
            // whose terms type is set. In any other case the defaults above remain and invoice due
            // dates are left unset.
            if (cusAcct.resultStatus == WebResultConstants.RESULT_SUCCESS && cusAcct.dataRecords.Length == 1 && cusAcct.dataRecords[0].termsType != ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_NA)
            {
                // termsValue1 is the only terms value passed on to the due date calculation.
                termsValue = cusAcct.dataRecords[0].termsValue1;
                termsType = cusAcct.dataRecords[0].termsType;
            }

            // Every supported record type is listed here. Any other value, including null, goes to
            // the else branch, which reports an incorrect-configuration error without building a
            // connection.
            if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE ||
                recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_TRANSACTION ||
                recordType == ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_ORDER_SALE ||
                recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_BACKORDER ||
                recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_PAYMENT ||
                recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_CREDIT ||
                recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_QUOTE
                )
            {
                // This outer try catches failures around the query rather than in the row reading.
                // That covers building or opening the connection, the invoice lookup setup, the
                // second status call for transactions and the final Close.
                try
                {
                    // ODBC connection string in DSN form, built from the adaptor's DataSourceName,
                    // DataSourceUser and DataSourcePass properties.
                    string dataSourceLogin = "dsn=" + this.properties.getAdaptorProperty("DataSourceName") + ";UID=" + this.properties.getAdaptorProperty("DataSourceUser") + ";PWD=" + this.properties.getAdaptorProperty("DataSourcePass");

                    // One connection serves both the optional invoice lookup and the main query;
                    // it is opened only once, at whichever of the two comes first.
                    OdbcConnection odbcConnection = new OdbcConnection(dataSourceLogin);

                    // Invoices are read from both DEBTORS_TRANSACTION_FILE and
                    // DEBTORS_HISTORY_FILE, so each filter below is built twice, once per column
                    // prefix.
                    if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE)
                    {

                        // Column positions in the invoice query are fixed: 0 invoice number, 1
                        // order number, 2 date, 3 description, 4 amount, 5 amount minus the AMTPST
                        // column (read as balance), 7 account; 6 is read by its alias dataType. A
                        // plain UNION also drops rows that are identical in every column across
                        // both ledgers.
                        custAcctEnqInvoiceRecords = new List<ESDRecordCustomerAccountEnquiryInvoice>();

                        // Extra WHERE text appended after the customer filter of each ledger
                        // query. Each value either starts with AND or is whatever
                        // setAccountingRecordDateClause returns.
                        string transLedgerAndLineClause = "";
                        string outstandingLedgerAndLineClause = "";

                        //If searchString is not empty, set dates to the same search string.
                        if (!string.IsNullOrWhiteSpace(searchString))
                        {
                            //Now set these two variables depending on searchType.
                            if (!string.IsNullOrWhiteSpace(searchType) && searchType == "referenceRecordID")
                            {
                                // Search by invoice number. Single quotes are doubled for the SQL
                                // literal, so A'B is sent as A''B.
                                transLedgerAndLineClause = " AND DTRN_INVNO = '" + searchString.Replace("'", "''") + "' ";
                                outstandingLedgerAndLineClause = " AND DHIST_INVNO = '" + searchString.Replace("'", "''") + "' ";
                            }
                            else if (!string.IsNullOrWhiteSpace(searchType) &&
                                (searchType == "orderID" || searchType == "referenceNumber"))
                            {
                                //If search type is an OrderID or Reference Number, we need to find all invoices related to the order.
                                //Once we do, add the found ones to the new search Clause.
                                transLedgerAndLineClause = " AND DTRN_INVNO IN ('') ";
                                // Placeholder kept when the lookup finds nothing or fails. The
                                // ledger queries are then limited to an empty invoice number
                                // instead of returning every invoice of the account.
                                outstandingLedgerAndLineClause = " AND DHIST_INVNO IN ('') ";

                                //First need to determine all invoice numbers per order ID.

                                string invoiceQuery = "SELECT DIH_INVNO FROM DEBTORS_INVOICE_HEADER_FILE" +
                                    " WHERE DIH_ORDNO = '" + searchString.Replace("'", "''") + "'" +
                                    " AND DIH_DBTNO='" + keyCustomerAccountID.Replace("'", "''") + "' AND DIH_TYPE='73'";

                                // Finds the invoice numbers in DEBTORS_INVOICE_HEADER_FILE for
                                // this order number and customer, restricted to header type '73'.
                                OdbcCommand invoiceCommand = new OdbcCommand(invoiceQuery, odbcConnection);

                                // The connection is opened here rather than at the main query;
                                // dataConnection, set below, records that it is already open.
                                odbcConnection.Open();
                                try
                                {
                                    var invoiceQueryReader = invoiceCommand.ExecuteReader();
                                    string invoiceNumbersForClause = "";

                                    // Each invoice number is appended with a leading comma, so
                                    // rows 1001 and 1002 give ,'1001','1002'.
                                    while (invoiceQueryReader.Read())
                                    {
                                        invoiceNumbersForClause += ",'" + invoiceQueryReader["DIH_INVNO"].ToString().Replace("'", "''") + "'";
                                    }

                                    // Substring(1) drops the leading comma, giving '1001','1002'
                                    // inside IN ( ). When no row was read the string is empty and
                                    // the placeholder clauses stay.
                                    if (invoiceNumbersForClause.Length > 0)
                                    {
                                        transLedgerAndLineClause = " AND DTRN_INVNO IN (" + invoiceNumbersForClause.Substring(1) + ") ";
                                        outstandingLedgerAndLineClause = " AND DHIST_INVNO IN (" + invoiceNumbersForClause.Substring(1) + ") ";
                                    }

                                    // Logs the found list, still with its leading comma, together
                                    // with the lookup query.
                                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME,
                                        "Completed querying " + CONNECTOR_INTERNAL_NAME + " data source for invoices.",
                                        " Invoices found: " + invoiceNumbersForClause + " Query: " + invoiceQuery, MessageLogEvent.DEBUG);
                                }
                                catch (Exception e1)
                                {
                                    // A lookup failure is logged and marked on the response, but
                                    // execution continues. The main query still runs with the
                                    // placeholder clauses, and if it completes, the success block
                                    // at the end overwrites this status and message.
                                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain account records from " + CONNECTOR_INTERNAL_NAME + " data source.",
                                        e1.Message + " Query: " + invoiceQuery, MessageLogEvent.ERROR);

                                    ecaEnqResponse.message = "An error occurred whilst trying to obtain account records from the accounting system. Either gathering the data has become unresponsive or a data error has occurred. " +
                                        "Try requesting the data again or informing us of the issue if it still occurs.";
                                    ecaEnqResponse.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                }
                                // Set whether or not the lookup succeeded, because in both cases
                                // the connection was opened above.
                                dataConnection = true;
                            }
                            //Else set the transactions logder and outstandings ledger clauses to be the same as the searchString.
                            else
                            {
                                // A missing or unrecognised searchType treats searchString as an
                                // invoice number, the same as referenceRecordID.
                                transLedgerAndLineClause = " AND DTRN_INVNO = '" + searchString.Replace("'", "''") + "' ";
                                outstandingLedgerAndLineClause = " AND DHIST_INVNO = '" + searchString.Replace("'", "''") + "' ";
                            }
                        }
                        else
                        {
                            // Without a search string the filter is a date range on each ledger's
                            // date column. The clause text, and how a beginDate or endDate of 0 is
                            // handled, come from setAccountingRecordDateClause.
                            transLedgerAndLineClause = setAccountingRecordDateClause(beginDate, endDate, "DTRN_DATE");
                            outstandingLedgerAndLineClause = setAccountingRecordDateClause(beginDate, endDate, "DHIST_DATE");
                        }

                        //If an array of key record IDs is sent, used this to filter the search.
                        if (!string.IsNullOrWhiteSpace(keyRecordIDs))
                        {
                            // keyRecordIDs replaces whatever clause was built above, including a
                            // search or date clause, so a list of IDs always takes precedence. A
                            // non-blank string always splits into at least one element, so
                            // Substring(1) below always has a leading comma to drop.
                            string[] keyRecordIDsSplit = keyRecordIDs.Split(',');

                            string outstandingLedgerAndLineRecordIDsClause = "";

                            for (int i = 0; i < keyRecordIDsSplit.Length; i++)
                            {
                                outstandingLedgerAndLineRecordIDsClause += ",'" + keyRecordIDsSplit[i].Replace("'", "''") + "'";
                            }

                            // Example: keyRecordIDs "1001,1002" gives AND DTRN_INVNO IN
                            // ('1001','1002') for the transaction ledger and the same list on
                            // DHIST_INVNO for the history ledger. Values are not trimmed, so a
                            // space after a comma stays part of the ID.
                            transLedgerAndLineClause = " AND DTRN_INVNO IN (" + outstandingLedgerAndLineRecordIDsClause.Substring(1) + ") ";
                            outstandingLedgerAndLineClause = " AND DHIST_INVNO IN (" + outstandingLedgerAndLineRecordIDsClause.Substring(1) + ") ";
                        }

                        //Select invoice records which match the desired search parameters.
                        dbQuery = "SELECT DTRN_INVNO, DTRN_ONO, DTRN_DATE AS date, DTRN_DES, DTRN_AMT, (DTRN_AMT - DTRN_AMTPST), DTRN_TYPE AS dataType, DTRN_DBTNO" +
                            " FROM DEBTORS_TRANSACTION_FILE" +
                            " WHERE DTRN_DBTNO = '" + keyCustomerAccountID.Replace("'", "''") + "'" +
                            transLedgerAndLineClause +
                            "UNION SELECT DHIST_INVNO, DHIST_ONO, DHIST_DATE AS date, DHIST_DES, DHIST_AMT, (DHIST_AMT - DHIST_AMTPST), DHIST_TYPE AS dataType, DHIST_DBTNO" +
                            " FROM DEBTORS_HISTORY_FILE" +
                            " WHERE DHIST_DBTNO = '" + keyCustomerAccountID.Replace("'", "''") + "'" +
                            outstandingLedgerAndLineClause +
                            "ORDER BY date DESC";

                    }
                    else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_TRANSACTION)
                    {
                        // Both ledgers are merged and ordered newest date first; the running
                        // balance in the read loop relies on that order.
                        custAcctEnqTransactionRecords = new List<ESDRecordCustomerAccountEnquiryTransaction>();

                        // Amounts are negated in SQL. Columns are 0 date, 1 description, 2 negated
                        // amount, 3 invoice number, 4 DTRN_PSTTO or DHIST_PSTTO, 5 type.
                        dbQuery = "SELECT DTRN_DATE, DTRN_DES, DTRN_AMT * -1, DTRN_INVNO, DTRN_PSTTO, DTRN_TYPE " +
                            "FROM DEBTORS_TRANSACTION_FILE " +
                            "WHERE DTRN_DBTNO ='" +
                                keyCustomerAccountID.Replace("'", "''") + "' " + setAccountingRecordDateClause(beginDate, endDate, "DTRN_DATE") + " " +
                            "UNION SELECT DHIST_DATE, DHIST_DES, DHIST_AMT * -1, DHIST_INVNO, DHIST_PSTTO, DHIST_TYPE " +
                            "FROM DEBTORS_HISTORY_FILE " +
                            "WHERE DHIST_DBTNO ='" +
                                keyCustomerAccountID.Replace("'", "''") + "' " + setAccountingRecordDateClause(beginDate, endDate, "DHIST_DATE") + " " +
                            "ORDER BY 1 DESC ";

                        //Get closing balance for cust account.
                        ESDocumentCustomerAccount cusAcctTransRelatedStartBalance = getCustomerAccountStatus(keyCustomerAccountID, "N", "N", "N");

                        if (cusAcct.resultStatus == WebResultConstants.RESULT_SUCCESS && cusAcct.dataRecords.Length == 1)
                        {
                            // The account's current balance becomes the starting point of the
                            // running balance that the read loop walks back through the rows.
                            transAcctRelatedStartBalance = cusAcctTransRelatedStartBalance.dataRecords[0].balance;
                            transAcctRelatedStartBalanceFound = true;

                            // A Closing Balance row heads the list, before any dated row, so the
                            // list reads from closing balance down through older entries.
                            custAcctEnqTransactionRecord = new ESDRecordCustomerAccountEnquiryTransaction();
                            custAcctEnqTransactionRecord.description = "Closing Balance";
                            custAcctEnqTransactionRecord.balance = cusAcct.dataRecords[0].balance;
                            custAcctEnqTransactionRecord.language = WebResultConstants.LANG_EN_AU;
                            custAcctEnqTransactionRecords.Add(custAcctEnqTransactionRecord);
                        }
                    }
                    else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_ORDER_SALE)
                    {
                        // This type lists invoice header rows of types '83', '80' and '72' rather
                        // than order lines. The SQL has no date clause, so dates are filtered in
                        // the read loop through beginDateFilter and endDateFilter.
                        custAcctEnqOrderSaleLineRecords = new List<ESDRecordCustomerAccountEnquiryOrderSale>();

                        //Order sale lines does not yet exist in Ellanor. In the meantime orders will be used.
                        dbQuery = "SELECT DIH_HINVNO, DIH_ORDNO, DIH_DATE, WAREH_NAME, SMAN_NAME, DIH_INVNO " +
                            "FROM DEBTORS_INVOICE_HEADER_FILE " +
                            "INNER JOIN SALEPERSONS_MASTER_FILE ON (DIH_SALESMAN = SMAN_NO) " +
                            "INNER JOIN WAREHOUSE_MASTER_FILE ON (DIH_WARENO = WAREH_NO) " +
                            "WHERE DIH_DBTNO='" + keyCustomerAccountID.Replace("'", "''") + "' " +
                            "AND DIH_TYPE " +
                            "IN ('83'," +
                            "'80'," +
                            "'72')";
                    }
                    else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_BACKORDER)
                    {
                        // Back orders come from DEBTORS_ORDER_HEADER_FILE only, ordered newest
                        // first.
                        custAcctEnqBackOrderRecords = new List<ESDRecordCustomerAccountEnquiryBackOrder>();

                        string transLedgerAndLineClause = "";
                        //If searchString is not empty, set dates to the same search string.
                        if (!string.IsNullOrWhiteSpace(searchString))
                        {
                            // A back order search matches DOH_LINK exactly, the same field used as
                            // the back order key in the read loop.
                            transLedgerAndLineClause = " AND DOH_LINK = '" + searchString.Replace("'", "''") + "' ";
                        }
                        else
                        {
                            transLedgerAndLineClause = setAccountingRecordDateClause(beginDate, endDate, "DOH_DATE");
                        }

                        dbQuery = "SELECT DOH_LINK, DOH_BONO, DOH_DATE, DOH_ORDNO" +
                            " FROM DEBTORS_ORDER_HEADER_FILE" +
                            " WHERE DOH_DBTNO = '" + keyCustomerAccountID.Replace("'", "''") + "' " +
                            transLedgerAndLineClause +
                            "ORDER BY DOH_DATE DESC";
                    }
                    else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_PAYMENT)
                    {
                        // Payments are read from both ledgers with amounts negated. SQL returns
                        // every row type and the read loop keeps only type 80 rows. Columns are 0
                        // date, 1 invoice number, 2 cheque, 3 description, 4 negated amount, 5
                        // type.
                        custAcctEnqPaymentRecords = new List<ESDRecordCustomerAccountEnquiryPayment>();

                        string transLedgerAndLineClause = "";
                        string historyLedgerAndLineClause = "";
                        //If searchString is not empty, set dates to the same search string.
                        if (!string.IsNullOrWhiteSpace(searchString))
                        {
                            // A search string matches the invoice number column on both ledgers
                            // exactly.
                            transLedgerAndLineClause = " AND DTRN_INVNO = '" + searchString.Replace("'", "''") + "' ";
                            historyLedgerAndLineClause = " AND DHIST_INVNO = '" + searchString.Replace("'", "''") + "' ";
                        }
                        else
                        {
                            transLedgerAndLineClause = setAccountingRecordDateClause(beginDate, endDate, "DTRN_DATE");
                            historyLedgerAndLineClause = setAccountingRecordDateClause(beginDate, endDate, "DHIST_DATE");
                        }

                        dbQuery = "SELECT DTRN_DATE, DTRN_INVNO, DTRN_CHEQUE, DTRN_DES, DTRN_AMT * -1, DTRN_TYPE" +
                            " FROM DEBTORS_TRANSACTION_FILE" +
                            " WHERE DTRN_DBTNO='" + keyCustomerAccountID.Replace("'", "''") + "' " +
                            transLedgerAndLineClause +
                            "UNION SELECT DHIST_DATE, DHIST_INVNO, DHIST_CHEQUE, DHIST_DES, DHIST_AMT * -1, DHIST_TYPE" +
                            " FROM DEBTORS_HISTORY_FILE" +
                            " WHERE DHIST_DBTNO ='" + keyCustomerAccountID.Replace("'", "''") + "' " +
                            historyLedgerAndLineClause +
                            "ORDER BY 1 DESC";
                    }
                    else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_CREDIT)
                    {
                        // Credits use the same ledger pair. Columns are 0 date, 1 invoice number,
                        // 2 order number, 3 description, 4 negated amount, 5 negated
                        // amount-minus-AMTPST, 6 type; the read loop keeps only type 67 rows.
                        custAcctEnqCreditRecords = new List<ESDRecordCustomerAccountEnquiryCredit>();

                        string transLedgerAndLineClause = "";
                        string historyLedgerAndLineClause = "";
                        //If searchString is not empty, set dates to the same search string.
                        if (!string.IsNullOrWhiteSpace(searchString))
                        {
                            transLedgerAndLineClause = " AND DTRN_INVNO = '" + searchString.Replace("'", "''") + "' ";
                            historyLedgerAndLineClause = " AND DHIST_INVNO = '" + searchString.Replace("'", "''") + "' ";
                        }
                        else
                        {
                            transLedgerAndLineClause = setAccountingRecordDateClause(beginDate, endDate, "DTRN_DATE");
                            historyLedgerAndLineClause = setAccountingRecordDateClause(beginDate, endDate, "DHIST_DATE");
                        }

                        dbQuery = "SELECT DTRN_DATE, DTRN_INVNO, DTRN_ONO, DTRN_DES, DTRN_AMT * -1, (DTRN_AMT - DTRN_AMTPST) * -1, DTRN_TYPE" +
                            " FROM DEBTORS_TRANSACTION_FILE" +
                            " WHERE DTRN_DBTNO='" + keyCustomerAccountID.Replace("'", "''") + "' " +
                            transLedgerAndLineClause +
                            "UNION SELECT DHIST_DATE, DHIST_INVNO, DHIST_ONO, DHIST_DES, DHIST_AMT * -1, (DHIST_AMT - DHIST_AMTPST) * -1, DHIST_TYPE" +
                            " FROM DEBTORS_HISTORY_FILE" +
                            " WHERE DHIST_DBTNO ='" + keyCustomerAccountID.Replace("'", "''") + "' " +
                            historyLedgerAndLineClause +
                            "ORDER BY 1 DESC";
                    }
                    else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_QUOTE)
                    {
                        // Quotes use the same joins as order sales but also select DIH_LINK as the
                        // quote key. The header type comes from
                        // ELLANOR_CUSTOMER_ACCOUNT_RECORD_TYPE_QUOTE, appended to the SQL as it
                        // stands without quotes. The inner joins leave out headers with no
                        // matching salesperson or warehouse row.
                        custAcctEnqQuoteRecords = new List<ESDRecordCustomerAccountEnquiryQuote>();

                        dbQuery = "SELECT DIH_HINVNO, DIH_ORDNO, DIH_DATE, WAREH_NAME, SMAN_NAME, DIH_INVNO, DIH_LINK" +
                            " FROM DEBTORS_INVOICE_HEADER_FILE" +
                            " INNER JOIN SALEPERSONS_MASTER_FILE ON (DIH_SALESMAN = SMAN_NO) " +
                            "INNER JOIN WAREHOUSE_MASTER_FILE ON (DIH_WARENO = WAREH_NO) " +
                            "WHERE DIH_DBTNO='" + keyCustomerAccountID.Replace("'", "''") + "' " +
                            "AND DIH_TYPE = " + ELLANOR_CUSTOMER_ACCOUNT_RECORD_TYPE_QUOTE;
                    }

                    // Only order sales and quotes filter dates in memory, because their SQL has no
                    // date clause. A value of 0 means no bound. Other values are milliseconds
                    // since the epoch, converted to the server's local time before comparison with
                    // database dates; beginDate 86400000 becomes one day after the epoch in UTC,
                    // shown in local time.
                    if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_ORDER_SALE || recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_QUOTE)
                    {
                        if (beginDate != 0 && endDate != 0)
                        {
                            beginDateFilter = epochCalculationDateTime.AddMilliseconds(beginDate).ToLocalTime();
                            endDateFilter = epochCalculationDateTime.AddMilliseconds(endDate).ToLocalTime();
                        }
                        else if (beginDate != 0)
                        {
                            // With only one bound given, the other stays DateTime.MinValue, which
                            // the read loop treats as unset.
                            beginDateFilter = epochCalculationDateTime.AddMilliseconds(beginDate).ToLocalTime();
                        }
                        else if (endDate != 0)
                        {
                            endDateFilter = epochCalculationDateTime.AddMilliseconds(endDate).ToLocalTime();
                        }
                    }

                    // The same command runs for every record type; the loop below tells them apart
                    // by recordType again.
                    OdbcCommand command1 = new OdbcCommand(dbQuery, odbcConnection);
                    //If no existing connection is open, open one.
                    if (!dataConnection)
                    {
                        // Opened here unless the invoice lookup already opened it.
                        odbcConnection.Open();
                    }
                    // Inner try: a failure while reading or mapping any row abandons the whole
                    // result, so no partial list is returned and the response gets a
                    // data-processing error instead.
                    try
                    {
                        var reader1 = command1.ExecuteReader();

                        while (reader1.Read())
                        {
                            // The null check pairs with the list created in the query-building
                            // branch for this type.
                            if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE && custAcctEnqInvoiceRecords != null)
                            {
                                custAcctEnqInvoiceRecord = new ESDRecordCustomerAccountEnquiryInvoice();

                                // The invoice query returns every ledger row of the account. Only
                                // rows whose dataType is the text "73" become invoice records.
                                string debtTransType = reader1["dataType"].ToString();

                                //Need to ignore type 80 records, the ledgers include payment records.
                                if (debtTransType == "73")
                                {
                                    // Invoice and order numbers are trimmed; the account code
                                    // taken from column 7 is not.
                                    custAcctEnqInvoiceRecord.keyInvoiceID = reader1[0].ToString().Trim();
                                    custAcctEnqInvoiceRecord.invoiceID = custAcctEnqInvoiceRecord.keyInvoiceID;
                                    custAcctEnqInvoiceRecord.invoiceNumber = custAcctEnqInvoiceRecord.invoiceID;
                                    custAcctEnqInvoiceRecord.keyCustomerAccountID = reader1[7].ToString();
                                    custAcctEnqInvoiceRecord.customerAccountCode = custAcctEnqInvoiceRecord.keyCustomerAccountID;
                                    custAcctEnqInvoiceRecord.referenceKeyID = reader1[1].ToString().Trim();
                                    custAcctEnqInvoiceRecord.referenceNumber = custAcctEnqInvoiceRecord.referenceKeyID;
                                    custAcctEnqInvoiceRecord.referenceType = ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_ORDER_SALE;

                                    // Database date to epoch milliseconds; a date one day after
                                    // the epoch gives 86400000. The same value fills creationDate
                                    // and invoiceDate.
                                    long newDate = (long)(Convert.ToDateTime(reader1[2]) - epochCalculationDateTime).TotalMilliseconds;
                                    custAcctEnqInvoiceRecord.creationDate = newDate;
                                    custAcctEnqInvoiceRecord.invoiceDate = newDate;
                                    custAcctEnqInvoiceRecord.description = reader1[3].ToString();
                                    // totalIncTax is the full amount, while balance is the amount
                                    // less the AMTPST column of whichever ledger the row came
                                    // from.
                                    custAcctEnqInvoiceRecord.totalIncTax = Convert.ToDecimal(reader1[4]);
                                    custAcctEnqInvoiceRecord.balance = Convert.ToDecimal(reader1[5]);
                                    custAcctEnqInvoiceRecord.language = WebResultConstants.LANG_EN_AU;

                                    // Due dates depend on the terms found at the start; with
                                    // ACCOUNT_PAYMENT_TERMS_NA the record keeps no due date.
                                    if (termsType != ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_NA)
                                    {
                                        try
                                        {
                                            // getAccountRecordTermsDueDate receives the terms and
                                            // the invoice date; a result that is not after
                                            // DateTime.MinValue means no due date. Any exception
                                            // is logged and the invoice is still added, without a
                                            // due date.
                                            DateTime calcDate = getAccountRecordTermsDueDate(termsType, termsValue, Convert.ToDateTime(reader1[2]));

                                            if (calcDate > DateTime.MinValue)
                                            {
                                                newDate = (long)(calcDate - epochCalculationDateTime).TotalMilliseconds;

                                                custAcctEnqInvoiceRecord.dueDate = newDate;
                                            }
                                        }
                                        catch (Exception cae1)
                                        {
                                            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "An error occurred whilst trying to calculate the due date of an customer account invoice. Please notify us of this issue.", "Technical details: " + cae1.Message, MessageLogEvent.ERROR);
                                        }
                                    }

                                    // Only the exact string "true" limits the list to invoices
                                    // with a balance above zero. Any other value, including null,
                                    // keeps every type 73 row.
                                    if (outstandingRecords == "true")
                                    {
                                        if (custAcctEnqInvoiceRecord.balance > 0)
                                        {
                                            custAcctEnqInvoiceRecords.Add(custAcctEnqInvoiceRecord);
                                        }
                                    }
                                    else
                                    {
                                        custAcctEnqInvoiceRecords.Add(custAcctEnqInvoiceRecord);
                                    }
                                }
                            }
                            else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_TRANSACTION && custAcctEnqTransactionRecords != null)
                            {
                                custAcctEnqTransactionRecord = new ESDRecordCustomerAccountEnquiryTransaction();

                                // Column 2 is the negated ledger amount, so a ledger amount of 200
                                // arrives as -200 and is stored as debitAmount. Zero also counts
                                // as a debit, and positive values become creditAmount.
                                decimal newDebitCreditAmount = Convert.ToDecimal(reader1[2]);

                                if (newDebitCreditAmount <= 0)
                                {
                                    custAcctEnqTransactionRecord.debitAmount = newDebitCreditAmount;
                                }
                                else
                                {
                                    custAcctEnqTransactionRecord.creditAmount = newDebitCreditAmount;
                                }

                                //Got to check if debtors  type  value is equal to 73 which is type for invoice, then we must provide data to referenceKeyID and referenceType.
                                if (Convert.ToInt32(reader1[5]) == 73)
                                {
                                    // Rows of type 73 get an invoice reference the caller can
                                    // follow. Other rows keep only the invoice number column as a
                                    // plain referenceNumber.
                                    custAcctEnqTransactionRecord.referenceKeyID = reader1[3].ToString();
                                    custAcctEnqTransactionRecord.referenceType = ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE;
                                    custAcctEnqTransactionRecord.referenceNumber = custAcctEnqTransactionRecord.referenceKeyID;
                                }
                                else
                                {
                                    custAcctEnqTransactionRecord.referenceNumber = reader1[3].ToString();
                                }

                                // The PSTTO column serves as both the transaction ID and its key.
                                custAcctEnqTransactionRecord.transactionID = reader1[4].ToString();
                                custAcctEnqTransactionRecord.keyTransactionID = custAcctEnqTransactionRecord.transactionID;
                                custAcctEnqTransactionRecord.keyCustomerAccountID = keyCustomerAccountID;
                                custAcctEnqTransactionRecord.customerAccountCode = keyCustomerAccountID;

                                long newDate = (long)(Convert.ToDateTime(reader1[0]) - epochCalculationDateTime).TotalMilliseconds;
                                custAcctEnqTransactionRecord.creationDate = newDate;
                                custAcctEnqTransactionRecord.transactionDate = newDate;

                                // A null description is shown as "-".
                                custAcctEnqTransactionRecord.description = reader1[1] == DBNull.Value ? "-" : reader1[1].ToString();

                                // Each row shows the running balance before its own amount is
                                // taken out; the balance then moves back past this row. Example:
                                // closing balance 500 and a ledger amount of 200, read as -200,
                                // show balance 500 and leave 500 - (-200) = 700 for the next,
                                // older row. This holds only because rows come newest first.
                                custAcctEnqTransactionRecord.balance = transAcctRelatedStartBalance;

                                transAcctRelatedStartBalance = transAcctRelatedStartBalance - newDebitCreditAmount;

                                custAcctEnqTransactionRecord.language = WebResultConstants.LANG_EN_AU;

                                custAcctEnqTransactionRecords.Add(custAcctEnqTransactionRecord);

                            }
                            else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_ORDER_SALE && custAcctEnqOrderSaleLineRecords != null)
                            {
                                // With both bounds set, a row is kept only when its date lies
                                // strictly between them, in either order, so swapped bounds still
                                // select the range and dates equal to a bound are dropped. With
                                // one bound set, the row is kept when it is strictly after the
                                // begin bound or strictly before the end bound.
                                DateTime orderDate = Convert.ToDateTime(reader1["DIH_DATE"]);
                                if (beginDateFilter > DateTime.MinValue && endDateFilter > DateTime.MinValue)
                                {
                                    if (!(orderDate > beginDateFilter && orderDate < endDateFilter) &&
                                        !(orderDate > endDateFilter && orderDate < beginDateFilter))
                                    {
                                        continue;
                                    }
                                }
                                else if (!(beginDateFilter > DateTime.MinValue && orderDate > beginDateFilter) &&
                                    !(endDateFilter > DateTime.MinValue && orderDate < endDateFilter))
                                {
                                    continue;
                                }

                                custAcctEnqOrderSaleLineRecord = new ESDRecordCustomerAccountEnquiryOrderSale();

                                // DIH_HINVNO becomes the order's key, ID, number and
                                // referenceKeyID, while the order number column goes into
                                // referenceNumber.
                                custAcctEnqOrderSaleLineRecord.keyOrderSaleID = reader1["DIH_HINVNO"].ToString().Trim();
                                custAcctEnqOrderSaleLineRecord.orderID = custAcctEnqOrderSaleLineRecord.keyOrderSaleID;
                                custAcctEnqOrderSaleLineRecord.orderNumber = custAcctEnqOrderSaleLineRecord.keyOrderSaleID;
                                custAcctEnqOrderSaleLineRecord.referenceKeyID = custAcctEnqOrderSaleLineRecord.keyOrderSaleID;
                                custAcctEnqOrderSaleLineRecord.referenceNumber = reader1["DIH_ORDNO"].ToString().Trim();
                                custAcctEnqOrderSaleLineRecord.referenceType = ESDocumentCustomerAccountEnquiry.RECORD_TYPE_ORDER_SALE;
                                custAcctEnqOrderSaleLineRecord.keyCustomerAccountID = keyCustomerAccountID;
                                custAcctEnqOrderSaleLineRecord.customerAccountCode = keyCustomerAccountID;

                                long newDate = (long)(orderDate - epochCalculationDateTime).TotalMilliseconds;
                                custAcctEnqOrderSaleLineRecord.creationDate = newDate;
                                custAcctEnqOrderSaleLineRecord.orderDate = newDate;

                                // The warehouse name from the join labels the location. A
                                // salesperson name is set only when that column is not null.
                                custAcctEnqOrderSaleLineRecord.locationLabel = reader1["WAREH_NAME"].ToString().Trim();
                                custAcctEnqOrderSaleLineRecord.locationType = WebResultConstants.LOCATION_TYPE_WAREHOUSE;
                                custAcctEnqOrderSaleLineRecord.language = WebResultConstants.LANG_EN_AU;

                                if (reader1["SMAN_NAME"] != DBNull.Value)
                                {
                                    custAcctEnqOrderSaleLineRecord.salesRepName = reader1["SMAN_NAME"].ToString().Trim();
                                }

                                custAcctEnqOrderSaleLineRecords.Add(custAcctEnqOrderSaleLineRecord);
                            }
                            else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_BACKORDER && custAcctEnqBackOrderRecords != null)
                            {
                                // DOH_LINK is the key and ID, DOH_BONO the displayed back order
                                // number, and DOH_ORDNO the referenced sales order.
                                custAcctEnqBackOrderRecord = new ESDRecordCustomerAccountEnquiryBackOrder();

                                custAcctEnqBackOrderRecord.keyBackOrderID = reader1["DOH_LINK"].ToString().Trim();
                                custAcctEnqBackOrderRecord.backOrderID = custAcctEnqBackOrderRecord.keyBackOrderID;

                                custAcctEnqBackOrderRecord.backOrderNumber = reader1["DOH_BONO"].ToString().Trim();
                                custAcctEnqBackOrderRecord.keyCustomerAccountID = keyCustomerAccountID;
                                custAcctEnqBackOrderRecord.customerAccountCode = keyCustomerAccountID;

                                long newDate = (long)(Convert.ToDateTime(reader1["DOH_DATE"]) - epochCalculationDateTime).TotalMilliseconds;
                                custAcctEnqBackOrderRecord.creationDate = newDate;
                                custAcctEnqBackOrderRecord.backOrderDate = newDate;

                                custAcctEnqBackOrderRecord.referenceKeyID = reader1["DOH_ORDNO"].ToString().Trim();
                                custAcctEnqBackOrderRecord.referenceNumber = custAcctEnqBackOrderRecord.referenceKeyID;
                                custAcctEnqBackOrderRecord.referenceType = ESDocumentCustomerAccountEnquiry.RECORD_TYPE_ORDER_SALE;

                                custAcctEnqBackOrderRecord.language = WebResultConstants.LANG_EN_AU;

                                custAcctEnqBackOrderRecords.Add(custAcctEnqBackOrderRecord);
                            }
                            else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_PAYMENT && custAcctEnqPaymentRecords != null)
                            {
                                // The payment query returns all row types; only type 80 rows
                                // become payments and every other row is passed over.
                                if (Convert.ToInt32(reader1[5]) == 80)
                                {
                                    custAcctEnqPaymentRecord = new ESDRecordCustomerAccountEnquiryPayment();

                                    // The invoice number column doubles as the payment ID, number
                                    // and key, and the cheque column becomes referenceNumber.
                                    // totalAmount keeps the sign flip made in SQL.
                                    custAcctEnqPaymentRecord.paymentID = reader1[1].ToString();
                                    custAcctEnqPaymentRecord.paymentNumber = custAcctEnqPaymentRecord.paymentID;
                                    custAcctEnqPaymentRecord.keyPaymentID = custAcctEnqPaymentRecord.paymentID;
                                    custAcctEnqPaymentRecord.keyCustomerAccountID = keyCustomerAccountID;
                                    custAcctEnqPaymentRecord.customerAccountCode = keyCustomerAccountID;

                                    custAcctEnqPaymentRecord.referenceNumber = reader1[2].ToString();

                                    long newDate = (long)(Convert.ToDateTime(reader1[0]) - epochCalculationDateTime).TotalMilliseconds;
                                    custAcctEnqPaymentRecord.creationDate = newDate;
                                    custAcctEnqPaymentRecord.paymentDate = newDate;
                                    custAcctEnqPaymentRecord.description = reader1[3].ToString();

                                    custAcctEnqPaymentRecord.totalAmount = Convert.ToDecimal(reader1[4]);

                                    custAcctEnqPaymentRecord.language = WebResultConstants.LANG_EN_AU;

                                    custAcctEnqPaymentRecords.Add(custAcctEnqPaymentRecord);
                                }

                            }
                            else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_CREDIT && custAcctEnqCreditRecords != null)
                            {
                                // Only type 67 rows become credits; other rows of the account are
                                // passed over.
                                if (Convert.ToInt32(reader1[6]) == 67)
                                {
                                    custAcctEnqCreditRecord = new ESDRecordCustomerAccountEnquiryCredit();

                                    custAcctEnqCreditRecord.creditID = reader1[1].ToString().Trim();
                                    custAcctEnqCreditRecord.keyCreditID = custAcctEnqCreditRecord.creditID;
                                    custAcctEnqCreditRecord.creditNumber = custAcctEnqCreditRecord.creditID;
                                    custAcctEnqCreditRecord.keyCustomerAccountID = keyCustomerAccountID;
                                    custAcctEnqCreditRecord.customerAccountCode = keyCustomerAccountID;
                                    custAcctEnqCreditRecord.referenceNumber = reader1[2].ToString().Trim();
                                    custAcctEnqCreditRecord.description = reader1[3].ToString().Trim();

                                    long newDate = (long)(Convert.ToDateTime(reader1[0]) - epochCalculationDateTime).TotalMilliseconds;
                                    custAcctEnqCreditRecord.creditDate = newDate;
                                    custAcctEnqCreditRecord.creationDate = newDate;

                                    // appliedAmount takes the negated amount-minus-AMTPST column
                                    // and totalIncTax the negated full amount, so both carry the
                                    // sign flip made in SQL.
                                    custAcctEnqCreditRecord.appliedAmount = Convert.ToDecimal(reader1[5]);
                                    custAcctEnqCreditRecord.totalIncTax = Convert.ToDecimal(reader1[4]);

                                    custAcctEnqCreditRecord.language = WebResultConstants.LANG_EN_AU;

                                    custAcctEnqCreditRecords.Add(custAcctEnqCreditRecord);
                                }

                            }
                            else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_QUOTE && custAcctEnqQuoteRecords != null)
                            {
                                // Quote bounds are inclusive. With both set, the date must lie
                                // between begin and end in that order, with no swapping. With one
                                // set, the date must be on or after begin, or on or before end.
                                DateTime quoteDate = Convert.ToDateTime(reader1["DIH_DATE"]);
                                if (beginDateFilter > DateTime.MinValue && endDateFilter > DateTime.MinValue)
                                {
                                    //Not within the start and end dates.
                                    if (!(quoteDate >= beginDateFilter && quoteDate <= endDateFilter))
                                    {
                                        continue;
                                    }
                                }
                                else
                                {
                                    if (!(beginDateFilter > DateTime.MinValue && quoteDate >= beginDateFilter) && !(endDateFilter > DateTime.MinValue && quoteDate <= endDateFilter))
                                    {
                                        continue;
                                    }
                                }

                                custAcctEnqQuoteRecord = new ESDRecordCustomerAccountEnquiryQuote();

                                // DIH_LINK keys the quote and fills its ID, number and
                                // referenceKeyID; the order number goes to referenceNumber with an
                                // order-sale reference type.
                                custAcctEnqQuoteRecord.keyQuoteID = reader1["DIH_LINK"].ToString().Trim();
                                custAcctEnqQuoteRecord.quoteID = custAcctEnqQuoteRecord.keyQuoteID;
                                custAcctEnqQuoteRecord.quoteNumber = custAcctEnqQuoteRecord.keyQuoteID;
                                custAcctEnqQuoteRecord.referenceKeyID = custAcctEnqQuoteRecord.keyQuoteID;
                                custAcctEnqQuoteRecord.referenceNumber = reader1["DIH_ORDNO"].ToString().Trim();
                                custAcctEnqQuoteRecord.referenceType = ESDocumentCustomerAccountEnquiry.RECORD_TYPE_ORDER_SALE;
                                custAcctEnqQuoteRecord.keyCustomerAccountID = keyCustomerAccountID;
                                custAcctEnqQuoteRecord.customerAccountCode = keyCustomerAccountID;

                                long newDate = (long)(quoteDate - epochCalculationDateTime).TotalMilliseconds;
                                custAcctEnqQuoteRecord.creationDate = newDate;
                                custAcctEnqQuoteRecord.quoteDate = newDate;

                                custAcctEnqQuoteRecord.locationLabel = reader1["WAREH_NAME"].ToString().Trim();
                                custAcctEnqQuoteRecord.locationType = WebResultConstants.LOCATION_TYPE_WAREHOUSE;
                                custAcctEnqQuoteRecord.language = WebResultConstants.LANG_EN_AU;

                                if (reader1["SMAN_NAME"] != DBNull.Value)
                                {
                                    custAcctEnqQuoteRecord.salesRepName = reader1["SMAN_NAME"].ToString().Trim();
                                }

                                custAcctEnqQuoteRecords.Add(custAcctEnqQuoteRecord);
                            }
                        }

                        // The reader is closed before the closing row is added and the success
                        // flag is set; the connection itself closes after the inner try.
                        reader1.Close();

                        // After every row has been walked back, the running balance is the balance
                        // before the oldest row returned, and it is added last as the Start
                        // Balance row. In the example above, with no further rows, it shows 700.
                        if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_TRANSACTION)
                        {
                            custAcctEnqTransactionRecord = new ESDRecordCustomerAccountEnquiryTransaction();
                            custAcctEnqTransactionRecord.description = "Start Balance";
                            custAcctEnqTransactionRecord.balance = transAcctRelatedStartBalance;
                            custAcctEnqTransactionRecord.language = WebResultConstants.LANG_EN_AU;
                            custAcctEnqTransactionRecords.Add(custAcctEnqTransactionRecord);
                        }


                        // Reached only if the read loop and the closing steps threw nothing; this
                        // flag, not the current status, decides success below.
                        dbQuerySuccess = true;

                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Customer Account Enquiry records data obtained from " + CONNECTOR_INTERNAL_NAME + " data source.", dbQuery, MessageLogEvent.DEBUG);

                    }
                    catch (Exception e1)
                    {
                        // Row-level failures end here, such as a date or number column that
                        // Convert cannot read. The lists built so far are not copied to the
                        // response because dbQuerySuccess stays false.
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME,
                            "Error whilst trying to obtain customer account enquiry records from " + CONNECTOR_INTERNAL_NAME + " data source.",
                            e1.Message + " Query: " + dbQuery,
                            MessageLogEvent.ERROR);

                        ecaEnqResponse.message = "An error occurred whilst trying to obtain customer account enquiry records from the accounting/ERP system. Either gathering the data has become unresponsive or a data error has occurred. " +
                            "Try requesting the data again or informing us of the issue if it still occurs.";
                        ecaEnqResponse.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }

                    // Reached after both the success path and the data-processing failure path of
                    // the inner try.
                    odbcConnection.Close();
                }
                catch (Exception conne)
                {
                    // Covers connection failures and anything else thrown outside the inner try,
                    // including the invoice lookup's Open and the second status call for
                    // transactions. Its status replaces any error set earlier.
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to " + CONNECTOR_INTERNAL_NAME + " datasource or close its connection.",
                        conne.Message + "\nQuery: " + dbQuery, MessageLogEvent.ERROR);

                    ecaEnqResponse.message = "The customer account enquiry records could not be retrived from the accounting/ERP system due to a connection issue. Please inform us of this issue.";
                    ecaEnqResponse.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }
            }
            else
            {
                // An unrecognised record type is reported as a configuration problem, and no
                // connection is built.
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Customer account enquiry records cannot be obtained.", "An invalid record type was requested.", MessageLogEvent.ERROR);

                ecaEnqResponse.message = "The customer account enquiry records could not be retrived from the accounting/ERP system since an invalid record type was requested. "+
                    "Please inform us of this issue";
                ecaEnqResponse.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Only the list matching recordType is copied into the response, and totalDataRecords
            // is its length. That length comes after the outstanding filter for invoices and
            // includes the Closing and Start Balance rows for transactions.
            if (dbQuerySuccess)
            {
                if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE && custAcctEnqInvoiceRecords != null)
                {
                    ecaEnqResponse.invoiceRecords = custAcctEnqInvoiceRecords.ToArray();
                    ecaEnqResponse.totalDataRecords = ecaEnqResponse.invoiceRecords.Length;
                }
                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_TRANSACTION && custAcctEnqTransactionRecords != null)
                {
                    ecaEnqResponse.transactionRecords = custAcctEnqTransactionRecords.ToArray();
                    ecaEnqResponse.totalDataRecords = ecaEnqResponse.transactionRecords.Length;
                }
                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_ORDER_SALE && custAcctEnqOrderSaleLineRecords != null)
                {
                    ecaEnqResponse.orderSaleRecords = custAcctEnqOrderSaleLineRecords.ToArray();
                    ecaEnqResponse.totalDataRecords = ecaEnqResponse.orderSaleRecords.Length;
                }
                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_BACKORDER && custAcctEnqBackOrderRecords != null)
                {
                    ecaEnqResponse.backOrderRecords = custAcctEnqBackOrderRecords.ToArray();
                    ecaEnqResponse.totalDataRecords = ecaEnqResponse.backOrderRecords.Length;
                }
                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_PAYMENT && custAcctEnqPaymentRecords != null)
                {
                    ecaEnqResponse.paymentRecords = custAcctEnqPaymentRecords.ToArray();
                    ecaEnqResponse.totalDataRecords = ecaEnqResponse.paymentRecords.Length;
                }
                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_CREDIT && custAcctEnqCreditRecords != null)
                {
                    ecaEnqResponse.creditRecords = custAcctEnqCreditRecords.ToArray();
                    ecaEnqResponse.totalDataRecords = ecaEnqResponse.creditRecords.Length;
                }
                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_QUOTE && custAcctEnqQuoteRecords != null)
                {
                    ecaEnqResponse.quoteRecords = custAcctEnqQuoteRecords.ToArray();
                    ecaEnqResponse.totalDataRecords = ecaEnqResponse.quoteRecords.Length;
                }

                // configs is the empty dictionary created at the start.
                ecaEnqResponse.configs = esdCustomerAccountEnquiryConfigs;

                // Success overwrites any error status set earlier in this call, including one from
                // a failed invoice lookup.
                ecaEnqResponse.resultStatus = WebResultConstants.RESULT_SUCCESS;

                ecaEnqResponse.message = "Record data successfully obtained.";
            }

            // Failures caught by the try blocks above are reported through resultStatus and
            // message rather than thrown to the caller.
            return ecaEnqResponse;
        }
    }
}
